using System;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Shading;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives {
  /// <summary>
  /// Keeps a single stored rectangle, ShapeOfLower; every other face is derived from it, so Move
  /// and Rotate act on ShapeOfLower alone, while Scale must also scale each length field to keep
  /// the derived faces in proportion.
  /// </summary>
  [Serializable]
  public class CubeVarious : Primitive {
    // 塗りつぶし
    public short PenColor;        // ペン色
    /// <summary>
    /// Together with PenColor, these pen fields are copied onto every line, hatch and paint item
    /// built below; PenColor is also the fallback source of CGColor when Read finds no stored
    /// colour.
    /// </summary>
    public short PenWidth;        // ペン幅
    public short PenPattern;      // ペンパターン
    public short HatchStyle;      // ハッチング形状
    /// <summary>
    /// Passed with HatchStyle to Application.HatchStyles.GetHatchStyle; a HatchStyle of 0 turns
    /// hatching off in the drawing, hidden-line and explode paths.
    /// </summary>
    public float HatchPitch;      // ハッチングピッチ
    public short HatchWidth;      // ハッチング線幅
    // シェーディング
    public uint CGColor;          // Color
    // 面(Meshの形状を規定する)
    public TypeFlag Type;                    // タイプ
    /// <summary>
    /// The only face stored in full; Read, Write and the parameter methods keep its centre, normal,
    /// vector, width and height under separate keys.
    /// </summary>
    public ValleLia.Math.Rectangle ShapeOfLower;   // 下面の形状
    public double WidthOfUpper;        // 上面の幅
    public double HeightOfUpper;       // 上面の高さ
    /// <summary>
    /// Shift of the upper face along ShapeOfLower.YVector. ShapeOfUpper takes all of it,
    /// ShapeOfBend takes the share DeflectionOfLower / (DeflectionOfLower + DeflectionOfUpper), and
    /// ShapeOfTheta and the bend pivot snap point take half. Reverse negates it when an odd number
    /// of axes is mirrored.
    /// </summary>
    public double OffsetOfYVector;     // Y方向の面ズレ
    /// <summary>
    /// In degrees; ShapeOfUpper turns the lower normal and vector by this angle about -YVector. Its
    /// sign also decides in CreateMeshSideFace whether the inner kind and inner radius go on the
    /// left (zero or positive) or on the right (negative).
    /// </summary>
    public double Theta;               // 傾き角度(度)(符号：上が右に寄る場合を正とする)
    /// <summary>
    /// Distance from the lower pass face to the bend plane along the lower normal; together with
    /// DeflectionOfUpper it sets where the upper face starts and how the bend rectangle's height
    /// and Y shift are split.
    /// </summary>
    public double DeflectionOfLower;   // 下面たわみ量
    /// <summary>
    /// Distance from the bend plane to the upper pass face along the tilted upper normal;
    /// ShapeOfTheta also uses it as its radius.
    /// </summary>
    public double DeflectionOfUpper;   // 上面たわみ量
    /// <summary>
    /// Length of the straight prism that ends at the upper face; ShapeOfPassUpper steps back by it,
    /// and CubeOfUpper is null unless it is above zero.
    /// </summary>
    public double StraightOfUpper;     // 上面の形状に平行部分を作る場合のサイズ
    /// <summary>
    /// Length of the straight prism that starts at the lower face; ShapeOfPassLower steps forward
    /// by it, and CubeOfLower is null unless it is above zero.
    /// </summary>
    public double StraightOfLower;     // 下面の形状に平行部分を作る場合のサイズ
    /// <summary>
    /// Stored as bit 0 of the HideShapeBits byte. When set, the lower outline edges get flag 0 in
    /// the side mesh and the lower face is left out of hatching, painting and shading.
    /// </summary>
    public bool HideShapeOfLower;    // 下面の形状形状を隠す場合True
    /// <summary>
    /// Stored as bit 1 of the HideShapeBits byte; when set, the upper face is dropped in the same
    /// places where HideShapeOfLower drops the lower one.
    /// </summary>
    public bool HideShapeOfUpper;    // 上面の形状形状を隠す場合True


    /// <summary>
    /// Radius for the inner side, passed as curveRadius to GetRidgeArc when that side is curved;
    /// CreateHideMesh reduces it by the gap while the outer radius grows by it.
    /// </summary>
    public double CurveRadiusOfInside;  // R寸法(内側:-)
    /// <summary>
    /// Radius for the outer side. A value not near zero also switches a Straight right side with
    /// non-negative Theta to the cut-corner layout in CreateMeshSideFace.
    /// </summary>
    public double CurveRadiusOfOutside; // R寸法(外側:+)

    /// <summary>
    /// Values 0 to 11 name an inner kind and, where a second kind follows, an outer kind:
    /// CurveCorner decodes to inner Curve and outer Corner, StraightRadiusCurve to inner
    /// StraightRadius and outer Curve, and a single kind means both sides share it. Values from 12
    /// on appear in no switch of this class.
    /// </summary>
    public enum TypeFlag : short {
      Curve = 0, // 曲線
      CurveCorner = 1,// 曲線到隅部
      CurveStraight = 2, // 曲線到平行
      Straight = 3,     // 平行
      StraightCorner = 4, // 平行到隅部
      StraightCurve = 5, // 平行到曲線
      Corner = 6,//隅部
      CornerStraight = 7,//隅部到平行
      CornerCurve = 8,     // 隅部到曲線
      StraightRadius = 9,       // 平行 R収集
      StraightRadiusCorner = 10, // 平行 R収集  到隅部
      StraightRadiusCurve = 11, // 平行 R収集到曲線
      // shape names that 010's entity compares with; no mesh of this part is built for them
      MultiCurve = 12,
      SingleCurve = 13,
      Triangle = 14,
      ParallelTriangle = 15,
      CornerCyllinder = 16,
      FirstStep = 17,
      FortyFive = 18,
      JY = 19,
      LL = 20,
      LR = 21,
      LS = 22,
      None = 23,
      One = 24,
      RL = 25,
      RR = 26,
      RS = 27,
      SL = 28,
      SR = 29,
      SS = 30,
      SideType1 = 31,
      SideType2 = 32,
      Slant = 33,
      Staircase = 34,
      Step = 35,
      StepBottom = 36,
      StraitCurve = 37,
      TruncatedCorner = 38,
      YX = 39,
    }

    /// <summary>
    /// Inner kind, the leading kind of Type. Values with no case here, including every value from
    /// 12 on, read as Curve.
    /// </summary>
    public TypeFlag TypeIn {
      get {
        switch (Type) {
          case TypeFlag.Curve:
          case TypeFlag.CurveCorner:
          case TypeFlag.CurveStraight:
            return TypeFlag.Curve;
          case TypeFlag.Straight:
          case TypeFlag.StraightCorner:
          case TypeFlag.StraightCurve:
            return TypeFlag.Straight;
          case TypeFlag.Corner:
          case TypeFlag.CornerStraight:
          case TypeFlag.CornerCurve:
            return TypeFlag.Corner;
          case TypeFlag.StraightRadius:
          case TypeFlag.StraightRadiusCorner:
          case TypeFlag.StraightRadiusCurve:
            return TypeFlag.StraightRadius;
        }
        return TypeFlag.Curve;
      }
      // Rebuilds Type from the new inner kind and the current outer kind, so the two halves can be
      // set one at a time in either order. Pairs with no case leave Type unchanged: inner Curve,
      // Straight or Corner with outer StraightRadius, inner StraightRadius with outer Straight,
      // and any inner value other than the four handled ones.
      set {
        // Read before Type is overwritten, because TypeOut is itself derived from Type.
        TypeFlag typeOut = TypeOut;
        switch ((short)value) {
          case (short)TypeFlag.Curve:
            switch ((short)typeOut) {
              case ((short)TypeFlag.Curve):
                Type = TypeFlag.Curve;
                break;
              case ((short)TypeFlag.Straight):
                Type = TypeFlag.CurveStraight;
                break;
              case ((short)TypeFlag.Corner):
                Type = TypeFlag.CurveCorner;
                break;
            }
            break;
          case (short)TypeFlag.Straight:
            switch ((short)typeOut) {
              case ((short)TypeFlag.Curve):
                Type = TypeFlag.StraightCurve;
                break;
              case ((short)TypeFlag.Straight):
                Type = TypeFlag.Straight;
                break;
              case ((short)TypeFlag.Corner):
                Type = TypeFlag.StraightCorner;
                break;
            }
            break;
          case (short)TypeFlag.Corner:
            switch ((short)typeOut) {
              case ((short)TypeFlag.Curve):
                Type = TypeFlag.CornerCurve;
                break;
              case ((short)TypeFlag.Straight):
                Type = TypeFlag.CornerStraight;
                break;
              case ((short)TypeFlag.Corner):
                Type = TypeFlag.Corner;
                break;
            }
            break;
          case (short)TypeFlag.StraightRadius:
            switch ((short)typeOut) {
              case ((short)TypeFlag.Curve):
                Type = TypeFlag.StraightRadiusCurve;
                break;
              case ((short)TypeFlag.Corner):
                Type = TypeFlag.StraightRadiusCorner;
                break;
              case ((short)TypeFlag.StraightRadius):
                Type = TypeFlag.StraightRadius;
                break;
            }
            break;
        }
      }
    }
    /// <summary>
    /// Outer kind, the trailing kind of Type, or the whole value when Type is a single kind.
    /// StraightRadius comes only from StraightRadius itself, and unmatched values read as Curve.
    /// </summary>
    public TypeFlag TypeOut {
      get {
        switch (Type) {
          case TypeFlag.Curve:
          case TypeFlag.StraightCurve:
          case TypeFlag.CornerCurve:
          case TypeFlag.StraightRadiusCurve:
            return TypeFlag.Curve;
          case TypeFlag.CurveCorner:
          case TypeFlag.StraightCorner:
          case TypeFlag.Corner:
          case TypeFlag.StraightRadiusCorner:
            return TypeFlag.Corner;
          case TypeFlag.CurveStraight:
          case TypeFlag.Straight:
          case TypeFlag.CornerStraight:
            return TypeFlag.Straight;
          case TypeFlag.StraightRadius:
            return TypeFlag.StraightRadius;
        }
        return TypeFlag.Curve;
      }
      // Rebuilds Type from the current inner kind and the new outer kind. The default branch
      // serves inner Curve and, because TypeIn falls back to Curve, any value outside 0 to 11,
      // which this setter can then turn into a Curve combination.
      set {
        switch (TypeIn) {
          case TypeFlag.Straight:
            switch ((short)value) {
              case ((short)TypeFlag.Curve):
                Type = TypeFlag.StraightCurve;
                break;
              case ((short)TypeFlag.Straight):
                Type = TypeFlag.Straight;
                break;
              case ((short)TypeFlag.Corner):
                Type = TypeFlag.StraightCorner;
                break;
            }
            break;
          case TypeFlag.Corner:
            switch ((short)value) {
              case ((short)TypeFlag.Curve):
                Type = TypeFlag.CornerCurve;
                break;
              case ((short)TypeFlag.Straight):
                Type = TypeFlag.CornerStraight;
                break;
              case ((short)TypeFlag.Corner):
                Type = TypeFlag.Corner;
                break;
            }
            break;
          // With inner StraightRadius only the value StraightRadius is accepted here; setting
          // Curve or Corner leaves Type as it was.
          case TypeFlag.StraightRadius:
            if (value == TypeFlag.StraightRadius) {
              Type = TypeFlag.StraightRadius;
            }
            break;
          default:
            switch ((short)value) {
              case ((short)TypeFlag.Curve):
                Type = TypeFlag.Curve;
                break;
              case ((short)TypeFlag.Straight):
                Type = TypeFlag.CurveStraight;
                break;
              case ((short)TypeFlag.Corner):
                Type = TypeFlag.CurveCorner;
                break;
            }
            break;
        }
      }
    }

    /// <summary>
    /// Lower face moved along its normal by StraightOfLower: the end of the lower straight prism
    /// and the start of the bend. Example: centre (0,0,0), normal (0,0,1) and StraightOfLower 10
    /// give centre (0,0,10) with the same size and axes.
    /// </summary>
    public Math.Rectangle ShapeOfPassLower {
      get {
        Math.Rectangle result = ShapeOfLower;
        result.Center += ShapeOfLower.Normal * StraightOfLower;
        return result;
      }
    }

    /// <summary>変形部分の形状</summary>
    public Math.Rectangle ShapeOfBend {
      // Mid-bend rectangle. Its centre starts at the lower centre moved StraightOfLower +
      // DeflectionOfLower along the lower normal, and its width axis points to a point S: for
      // Theta near zero S lies DeflectionOfLower back along the lower normal from the lower
      // centre, otherwise S comes from GetCrossPoint on the lines through the right corners of the
      // lower and upper faces along their normals. Height and Y shift take the lower share of the
      // change between the faces.
      get {
        Math.Line lineOfBendLeft = new Math.Line();
        //セット
        if (Calc.IsNearValue (0.0, Theta)) {
          // 直線
          lineOfBendLeft.S = ShapeOfLower.Center - (ShapeOfLower.Normal * DeflectionOfLower);
        } else {
          // それ以外
          Math.Line.GetCrossPoint (ShapeOfLower.Right, ShapeOfLower.Right + ShapeOfLower.Normal, ShapeOfUpper.Right, ShapeOfUpper.Right + ShapeOfUpper.Normal, ref lineOfBendLeft);
        }
        // Both deflections together; the lower share DeflectionOfLower / deflection scales the
        // height growth and the Y offset below. Example: lower 20 and upper 30 give a share of
        // 0.4.
        double deflection = DeflectionOfUpper + DeflectionOfLower;
        // Height gained from the lower face to the upper face; negative when the upper face is the
        // shorter one.
        double upperHeight = HeightOfUpper - ShapeOfLower.Height;

        Math.Rectangle result = ShapeOfLower;
        // The matrix from RotationV about -YVector with 90, the same call ShapeOfUpper makes with
        // Theta, turns the new Vector into the new Normal.
        ValleLia.Math.Matrix matRot = Math.Matrix.RotationV(-ShapeOfLower.YVector, 90);
        result.Center += ShapeOfLower.Normal * (StraightOfLower + DeflectionOfLower);
        // Width is twice the distance to S, so S sits where the width axis meets the rectangle's
        // edge on the Vector side.
        result.Width = lineOfBendLeft.S.Distance(result.Center) * 2;
        // Example: lower height 100, HeightOfUpper 160 and a share of 0.4 give 0.4 × 60 + 100 =
        // 124.
        result.Height = DeflectionOfLower / deflection * upperHeight + result.Height;
        // Vector is set before Normal because Normal is derived from it through matRot.
        result.Vector = (lineOfBendLeft.S - result.Center).UnitVector();
        result.Normal = result.Vector * matRot;
        // Example: a share of 0.4 with OffsetOfYVector 50 moves the centre 20 along YVector,
        // placing the bend proportionally between the unshifted lower face and the shifted upper
        // face.
        result.Center += ShapeOfLower.YVector * (DeflectionOfLower / deflection * OffsetOfYVector);
        return result;
      }
    }

    /// <summary>
    /// Upper face moved back along its own normal by StraightOfUpper: where the bend ends and the
    /// upper straight prism begins. With StraightOfUpper 0 its centre equals the ShapeOfUpper
    /// centre, which CreateMeshSideFace detects to skip the upper band.
    /// </summary>
    public Math.Rectangle ShapeOfPassUpper {
      get {
        Math.Rectangle result = ShapeOfUpper;
        result.Center -= ShapeOfUpper.Normal * StraightOfUpper;
        return result;
      }
    }

    /// <summary>
    /// Derived from ShapeOfLower in order: turn normal and vector by Theta about -YVector, step
    /// along the unturned lower normal by StraightOfLower + DeflectionOfLower, step along the
    /// turned normal by StraightOfUpper + DeflectionOfUpper, shift by OffsetOfYVector along
    /// YVector, then take WidthOfUpper and HeightOfUpper. Example with Theta 0 and lengths 10, 20,
    /// 30 and 5: the centre lands 65 along the lower normal.
    /// </summary>
    public Math.Rectangle ShapeOfUpper {
      get {
        ValleLia.Math.Matrix mat = Math.Matrix.RotationV(-ShapeOfLower.YVector, Theta);
        Math.Rectangle result = ShapeOfLower;
        result.Normal *= mat;
        result.Vector *= mat;
        result.Center += ShapeOfLower.Normal * (StraightOfLower + DeflectionOfLower);
        result.Center += result.Normal * (StraightOfUpper + DeflectionOfUpper);
        result.Center += ShapeOfLower.YVector * OffsetOfYVector;
        result.Width = WidthOfUpper;
        result.Height = HeightOfUpper;
        return result;
      }
    }

    /// <summary>
    /// Circle at the bend pivot, the point StraightOfLower + DeflectionOfLower along the lower
    /// normal shifted by half of OffsetOfYVector, with radius DeflectionOfUpper, normal -YVector
    /// and its reference direction toward the upper pass centre. AddSearchPoints snaps to the same
    /// centre point.
    /// </summary>
    public Math.Circle ShapeOfTheta {
      get {
        Math.Circle result = new Math.Circle();
        result.Center = ShapeOfLower.Center;
        result.Center += ShapeOfLower.Normal * StraightOfLower;
        result.Center += ShapeOfLower.Normal * DeflectionOfLower;
        result.Center += ShapeOfLower.YVector * (OffsetOfYVector * 0.5);
        result.Radius = DeflectionOfUpper;
        result.Normal = ShapeOfLower.YVector * -1;
        result.Vector = (ShapeOfPassUpper.Center - result.Center).UnitVector();
        return result;
      }
    }

    /// <summary>
    /// Prism for the upper straight part, based on ShapeOfPassUpper with depth StraightOfUpper, or
    /// null when that length is zero or negative, so callers have to handle null.
    /// </summary>
    public Cube CubeOfUpper {
      get {
        Cube result = null;
        if (0.0 < StraightOfUpper) {
          result = new Cube();
          result.ShapeOfLower = ShapeOfPassUpper;
          result.Depth = StraightOfUpper;
        }
        return result;
      }
    }

    /// <summary>
    /// Prism for the lower straight part, based on ShapeOfLower itself with depth StraightOfLower,
    /// or null when that length is not positive.
    /// </summary>
    public Cube CubeOfLower {
      get {
        Cube result = null;
        if (0.0 < StraightOfLower) {
          result = new Cube();
          result.ShapeOfLower = ShapeOfLower;
          result.Depth = StraightOfLower;
        }
        return result;
      }
    }

    // 遮蔽値
    public new bool NoneShowPartExceptHatch {
      // Re-declared with new only to put one-byte marshalling on the getter's return and the
      // setter's value; both accessors forward to the base member.
      [return: MarshalAs (UnmanagedType.U1)]
      get {
        return base.NoneShowPartExceptHatch;
      }
      [param: MarshalAs (UnmanagedType.U1)]
      set {
        base.NoneShowPartExceptHatch = value;
      }
    }

    // 2D判定
    public override bool Is2D { [return: MarshalAs (UnmanagedType.U1)] get { return false; } }

    #region Function

    /// <summary>
    /// Adds the outline of the side mesh to showItem and its hidden lines to hideItem, either of
    /// which may be null. A null sideFaceMesh is built here and handed back through the ref, so the
    /// caller can reuse it for hatching and painting without a second build. After the polylines
    /// come the hidden face rectangles and, in one case, a line across the lower face.
    /// </summary>
    private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, TypeFlag typeL, TypeFlag typeR,  double theta, Math.Rectangle shapeOfLower,  Math.Rectangle shapeOfPassLower, Math.Rectangle shapeOfBend,  Math.Rectangle shapeOfPassUpper, Math.Rectangle shapeOfUpper, double curveRadiusOfL, double curveRadiusOfR, ref Math.Mesh sideFaceMesh) {
      // Built only when the caller has no mesh yet; the corner outputs of the build are not kept.
      if (sideFaceMesh == null) {
        bool hideShapeOfUpper = HideShapeOfUpper;
        bool hideShapeOfLower = HideShapeOfLower;
        Math.Rectangle hideMeshOfUpper = shapeOfPassUpper;
        Math.Rectangle passInfo = shapeOfPassLower;
        Math.Rectangle shapeOfLock = shapeOfLower;
        // Always the default division, so the mesh matches the ones the hatch and paint paths
        // build with Calc.DefaultDivideSetting when this method has not run.
        DivideSetting defaultDivideSetting = Math.Calc.DefaultDivideSetting;
        int cornerL = 0;
        int cornerR = 0;
        sideFaceMesh = CreateMeshSideFace (defaultDivideSetting, ref cornerL, ref cornerR, typeL, typeR, theta, shapeOfLock, passInfo, shapeOfBend, hideMeshOfUpper, shapeOfUpper, curveRadiusOfL, curveRadiusOfR, hideShapeOfLower, hideShapeOfUpper);
      }
      // Lists are created only for targets that exist, so GetDrawLine receives null for a missing
      // one.
      List<PointFArray> listSideFaceMesh = null;
      List<PointFArray> list = null;
      if (showItem != null) {
        listSideFaceMesh = new List<PointFArray> ();
      }
      if (hideItem != null) {
        list = new List<PointFArray> ();
      }
      sideFaceMesh.GetDrawLine (listSideFaceMesh, list);
      if (showItem != null) {
        showItem.AddPolyline (listSideFaceMesh);
      }
      if (hideItem != null) {
        hideItem.AddPolyline (list);
        // Faces marked hidden are still outlined, but only on hideItem and as rectangles.
        if (HideShapeOfLower) {
          hideItem.AddRectangle (shapeOfLower);
        }
        if (HideShapeOfUpper) {
          hideItem.AddRectangle (shapeOfUpper);
        }
      }
      // The four measures below use Math.Point.Valvavan: the first two compare the left corners of
      // the two pass faces along the lower pass normal and vector, the last two measure each
      // straight prism along its face normal.
      Math.Point v = shapeOfPassLower.Left;
      double normalOffset = Math.Point.Valvavan (shapeOfPassUpper.Left - v, shapeOfPassLower.Normal);
      Math.Point v2 = shapeOfPassLower.Left;
      double widthOffset = Math.Point.Valvavan (shapeOfPassUpper.Left - v2, shapeOfPassLower.Vector);
      double lowerStraight = Math.Point.Valvavan (shapeOfPassLower.Center - shapeOfLower.Center, shapeOfLower.Normal);
      double upperStraight = Math.Point.Valvavan (shapeOfUpper.Center - shapeOfPassUpper.Center, shapeOfUpper.Normal);
      // The extra line is considered only when the left corners of both pass faces agree to within
      // IsNearZero in both measured directions.
      if (Calc.IsNearZero (normalOffset) && Calc.IsNearZero (widthOffset)) {

        Math.Point v3 = new Math.Point ();
        Math.Point v4 = new Math.Point ();

        // Drawn only when the two straight prisms are both absent or both present; when exactly
        // one exists no line is added.
        if (Calc.IsNearZero (lowerStraight) == Calc.IsNearZero (upperStraight)) {
          // v3 and v4 are edges 1 and 2 of the lower face, both moved by lowerStraight along the
          // lower normal so they lie on the lower pass face.
          v = shapeOfLower.Normal * lowerStraight;
          v3 = shapeOfLower.get_Edge (1) + v;
          v2 = shapeOfLower.Normal * lowerStraight;
          v4 = shapeOfLower.get_Edge (2) + v2;
          // Goes to the hidden item when the lower normal points up and the upper normal points
          // down by at least 0.001 in Z; otherwise it is shown, if there is a show target.
          if (shapeOfLower.Normal.Z >= 0.001 && shapeOfUpper.Normal.Z <= -0.001) {
            if (hideItem != null) {
              hideItem.AddLine (v3, v4);
            }
          } else if (showItem != null) {
            showItem.AddLine (v3, v4);
          }
        }
      }
    }

    /// <summary>
    /// Returns distance × cos(d) / sin(d) with d = 90 − angle / 2 degrees, which equals distance ×
    /// tan(angle / 2), the radius of a circle touching both legs of a corner of that angle at
    /// points that far from the corner. Example: angle 90 gives d = 45° and the distance itself;
    /// angle 120 gives d = 30° and about 1.732 × distance. Angles above 180 make d negative and the
    /// result negative.
    /// </summary>
    public static double GetRidgeRadius(double angle, double distance) {
      double d = Angle.ToRadian (90.0 - angle * 0.5);
      double num = System.Math.Cos (d) * distance;
      return num / System.Math.Sin (d);
    }

    /// <summary>
    /// Builds the arc for one side of the bend, the right side when isRight is set, the left
    /// otherwise. The ridge angle is 180 − theta, and the sweep (90 − ridgeAngle / 2) × 2 works out
    /// to theta itself. The radius comes from GetRidgeRadius on the shorter leg from the bend
    /// corner, and a positive curveRadius smaller than that radius replaces it. Example: theta 60
    /// gives ridge angle 120 and sweep 60.
    /// </summary>
    public static Math.Arc GetRidgeArc ([MarshalAs (UnmanagedType.U1)] bool isRight, double theta, double curveRadius, Math.Rectangle shapeOfPassLower, Math.Rectangle shapeOfBend, Math.Rectangle shapeOfPassUpper) {
      double ridgeAngle = 180.0 - theta;
      Math.Arc result = new Math.Arc ();
      if (isRight) {
        result.Normal = -shapeOfBend.YVector;
        result.SweepAngle = (90.0 - ridgeAngle * 0.5) * 2.0;
        // Compares the two legs from the bend corner, to the lower pass corner and to the upper
        // pass corner; the arc is anchored at the end of the shorter one.
        if (shapeOfPassLower.Right.Distance (shapeOfBend.Right) < shapeOfPassUpper.Right.Distance (shapeOfBend.Right)) {
          // Arc starts at the lower pass corner: centre one radius back along the lower pass
          // vector, start angle 0.
          result.Radius = CubeVarious.GetRidgeRadius (ridgeAngle, shapeOfPassLower.Right.Distance (shapeOfBend.Right));
          result.Vector = shapeOfPassLower.Vector;
          Math.Point sVC = result.Vector * result.Radius;
          Math.Point center = shapeOfPassLower.Right - sVC;
          result.Center = center;
          result.StartAngle = 0.0;
        } else {
          // Arc ends at the upper pass corner: the reference vector is the lower pass vector
          // turned by 180 − ridgeAngle, the centre lies one radius back along it, and the start
          // angle 360 − sweep makes the sweep finish at angle 0 on that vector.
          result.Radius = CubeVarious.GetRidgeRadius (ridgeAngle, shapeOfPassUpper.Right.Distance (shapeOfBend.Right));
          Matrix mat = Matrix.RotationV(-shapeOfPassLower.YVector, 180.0 - ridgeAngle);
          result.Vector = shapeOfPassLower.Vector * mat;
          Math.Point sVC = result.Vector * result.Radius;
          Math.Point center = shapeOfPassUpper.Right - sVC;
          result.Center = center;
          result.StartAngle = 360.0 - result.SweepAngle;
        }
      } else {
        // Same construction on the left corners of the pass and bend faces.
        result.Normal = -shapeOfBend.YVector;
        result.SweepAngle = (90.0 - ridgeAngle * 0.5) * 2.0;
        if (shapeOfPassLower.Left.Distance (shapeOfBend.Left) < shapeOfPassUpper.Left.Distance (shapeOfBend.Left)) {
          result.Radius = CubeVarious.GetRidgeRadius (ridgeAngle, shapeOfPassLower.Left.Distance (shapeOfBend.Left));
          result.Vector = shapeOfPassLower.Vector;
          Math.Point sVC = result.Vector * result.Radius;
          Math.Point center = shapeOfPassLower.Left - sVC;
          result.Center = center;
          result.StartAngle = 0.0;
        } else {
          result.Radius = CubeVarious.GetRidgeRadius (ridgeAngle, shapeOfPassUpper.Left.Distance (shapeOfBend.Left));
          Matrix mat = Matrix.RotationV(-shapeOfPassLower.YVector,180.0 - ridgeAngle);
          result.Vector = shapeOfPassLower.Vector * mat;
          Math.Point sVC = result.Vector * result.Radius;
          Math.Point center = shapeOfPassUpper.Left - sVC;
          result.Center = center;
          result.StartAngle = 360.0 - result.SweepAngle;
        }
      }
      // A positive curveRadius smaller than the ridge radius replaces it, and the centre moves
      // along the line toward the arc middle by (ridgeRadius − curveRadius) / cos(sweep / 2).
      // Example: sweep 60, ridge radius 100 and curveRadius 40 give a shift of 60 / 0.866 ≈ 69.3.
      // A curveRadius of zero, or one at least the size of the ridge radius, leaves the arc as
      // built.
      if (0.0 < curveRadius && curveRadius < System.Math.Abs(result.Radius)) {
        // A negative ridge radius, which comes from a negative theta, gives curveRadius the same
        // sign so both terms of the shift agree. Example: theta −60 gives ridge angle 240, d =
        // −30° and a radius of about −1.732 times the leg.
        if (0.0 > result.Radius) {
          curveRadius = -curveRadius;
        }
        double d = Angle.ToRadian (result.SweepAngle * 0.5);
        double ridgeRadius = result.Radius;
        double centerShift = ridgeRadius / System.Math.Cos (d);
        centerShift -= curveRadius / System.Math.Cos (d);
        result.Radius = curveRadius;
        // For a negative radius the centre moves the other way, against the direction to the arc
        // middle.
        if (0.0 < curveRadius) {
          result.Center += (result.Middle - result.Center).UnitVector () * centerShift;
        } else {
          result.Center -= (result.Middle - result.Center).UnitVector () * centerShift;
        }
      }
      return result;
    }

    /// <summary>
    /// Builds the side surface between the lower and upper faces as rings of eight vertices:
    /// position 2i is get_Edge(i) and 2i + 1 the middle of get_EdgeLine(i). Ring 0 is the lower
    /// face, 1 the lower pass face, 2 the upper face, 3 the upper pass face, and rings from 4 on
    /// are sectionCount bend sections, each built from one left and one right point. Quads join
    /// lower to pass lower, pass lower to the first bend ring, each bend ring to the next, the last
    /// bend ring to pass upper, and pass upper to upper. cornerL and cornerR report where a
    /// duplicated corner point sits.
    /// </summary>
    public static Math.Mesh CreateMeshSideFace (DivideSetting divideSetting, ref int cornerL, ref int cornerR, TypeFlag typeIn, TypeFlag typeOut, double theta, Math.Rectangle shapeOfLower, Math.Rectangle shapeOfPassLower, Math.Rectangle shapeOfBend, Math.Rectangle shapeOfPassUpper, Math.Rectangle shapeOfUpper, double curveRadiusOfInside, double curveRadiusOfOutside, [MarshalAs ( UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper) {
      Math.Mesh mesh = new Math.Mesh ();
      try {
        TypeFlag typeFlag;
        TypeFlag typeFlag2;
        double curveRadiusL;
        double curveRadiusR;

        // Non-negative theta puts the inner kind and radius on the left, negative theta on the
        // right. CreateMesh swaps the same way before calling, so along that path a negative theta
        // is swapped twice and the inner kind ends up on the left.
        if (theta >= 0.0) {
          typeFlag = typeIn;
          typeFlag2 = typeOut;
          curveRadiusL = curveRadiusOfInside;
          curveRadiusR = curveRadiusOfOutside;
        } else {
          typeFlag = typeOut;
          typeFlag2 = typeIn;
          curveRadiusL = curveRadiusOfOutside;
          curveRadiusR = curveRadiusOfInside;
        }
        // Every ring has eight vertices, so ring r starts at vertex r × 8, which every face index
        // below relies on.
        int ringSize = 8;
        // Coincident lower and upper centres give an empty mesh with no rings at all.
        if (shapeOfLower.Center.IsNear (shapeOfUpper.Center, 0.0001)) {
          //スピン軸上
          return mesh;
        }

        // Ring numbers are fixed by the order in which vertices are added below; the bend rings
        // therefore begin at vertex 32.
        int lowerPolySetIndex = 0;
        int passLowerPolySetIndex = 1;
        int upperPolySetIndex = 2;
        int passUpperPolySetIndex = 3;
        int bendPolySetIndex = 4;
        for (int i = 0; i < 4; i++) {
          mesh.AddVertex ((PointF)shapeOfLower.get_Edge (i));
          mesh.AddVertex ((PointF)shapeOfLower.get_EdgeLine (i).Middle);
        }
        for (int j = 0; j < 4; j++) {
          mesh.AddVertex ((PointF)shapeOfPassLower.get_Edge (j));
          mesh.AddVertex ((PointF)shapeOfPassLower.get_EdgeLine (j).Middle);
        }
        // With no lower straight prism the lower and pass centres coincide, the band between them
        // is skipped, and the lower outline flags move to the band from the pass face to the first
        // bend ring.
        bool isLowerOnPass = shapeOfLower.Center.IsNear (shapeOfPassLower.Center);
        if (!isLowerOnPass) {
          // The edge on the lower face outline gets flag 1 when the lower normal's Z is zero or
          // more, flag 16 when it is negative, and flag 0 when the lower face is hidden.
          Math.Mesh.FaceEdgeFlags faceEdgeFlags = (Math.Mesh.FaceEdgeFlags)0;
          if (!hideShapeOfLower) {
            if (shapeOfLower.Normal.Z >= 0.0) {
              faceEdgeFlags = (Math.Mesh.FaceEdgeFlags)1;
            } else {
              faceEdgeFlags = (Math.Mesh.FaceEdgeFlags)16;
            }
          }
          for (int k = 0; k < ringSize; k++) {
            // Offset to the next ring position with wrap-around: 1 normally, and −7 at position 7
            // so the last quad links back to position 0.
            int next_Point = k < ringSize - 1 ? 1 : (1 - ringSize);
            // Only bands that start at an even position, a face corner, get flag 1 as their fourth
            // edge flag.
            bool isUp_On_Left = k % 2 == 0;
            int passLowerStart = passLowerPolySetIndex * ringSize;
            int lowerStart = lowerPolySetIndex * ringSize;
            // Quad order runs lower k, lower k + 1, pass k + 1, pass k, so the first edge flag is
            // the one on the lower face outline.
            mesh.AddFace ((short)(lowerStart + k), (short)(lowerStart + next_Point + k), (short)(passLowerStart + next_Point + k), (short)(passLowerStart + k), faceEdgeFlags, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0, isUp_On_Left ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0);
          }
        }

        // Upper rings are added after the lower band faces; faces refer to vertices by index, so
        // only the vertex order decides the ring numbers.
        for (int l = 0; l < 4; l++) {
          mesh.AddVertex ((PointF)shapeOfUpper.get_Edge (l));
          mesh.AddVertex ((PointF)shapeOfUpper.get_EdgeLine (l).Middle);
        }
        for (int m = 0; m < 4; m++) {
          mesh.AddVertex ((PointF)shapeOfPassUpper.get_Edge (m));
          mesh.AddVertex ((PointF)shapeOfPassUpper.get_EdgeLine (m).Middle);
        }
        // Same skip as at the lower end: no upper straight prism means no upper band, and the
        // outline flags move to the last bend band.
        bool isUpperOnPass = shapeOfUpper.Center.IsNear (shapeOfPassUpper.Center);
        if (!isUpperOnPass) {
          Math.Mesh.FaceEdgeFlags faceEdgeFlags2 = (Math.Mesh.FaceEdgeFlags)0;
          if (!hideShapeOfUpper) {
            // Mirrors the lower rule with the sign reversed: flag 1 when the upper normal's Z is
            // zero or less, 16 when it is positive.
            if (shapeOfUpper.Normal.Z <= 0.0) {
              faceEdgeFlags2 = (Math.Mesh.FaceEdgeFlags)1;
            } else {
              faceEdgeFlags2 = (Math.Mesh.FaceEdgeFlags)16;
            }
          }
          for (int n = 0; n < ringSize; n++) {
            int next_Point2 = n < ringSize - 1 ? 1 : (1 - ringSize);
            bool isUp_On_Left2 = n % 2 == 0;
            int upperStart = upperPolySetIndex * ringSize;
            int passUpperStart = passUpperPolySetIndex * ringSize;
            // Quad order starts on the pass upper ring, so the third edge flag is the one on the
            // upper face outline.
            mesh.AddFace ((short)(passUpperStart + n), (short)(passUpperStart + next_Point2 + n), (short)(upperStart + next_Point2 + n), (short)(upperStart + n), (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0, faceEdgeFlags2, isUp_On_Left2 ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0);
          }
        }
        // Signed distance of the upper pass centre from the plane through the lower pass centre
        // with normal YVector, its sign taken from Valvavan of the centre difference with YVector.
        // The bend rings add this shift back gradually.
        double distance = Plane.GetDistance (shapeOfPassLower.Center, shapeOfPassLower.YVector, shapeOfPassUpper.Center);
        if (0.0 > Math.Point.Valvavan (shapeOfPassUpper.Center - shapeOfPassLower.Center, shapeOfPassLower.YVector)) {
          distance *= -1;
        }
        // From here both centres are taken in that plane, so the left and right point lists carry
        // no Y offset; each bend ring adds its share of distance along YVector.
        shapeOfBend.Center = Plane.Project (shapeOfPassLower.Center, shapeOfPassLower.YVector, shapeOfBend.Center);
        shapeOfPassUpper.Center = Plane.Project (shapeOfPassLower.Center, shapeOfPassLower.YVector, shapeOfPassUpper.Center);
        // Height change across the bend; each ring takes its share of it.
        double heightGrowth = shapeOfPassUpper.Height - shapeOfPassLower.Height;
        // The left side is forced to Straight when the bend's left corner lies behind the lower
        // pass corner along the lower pass normal, or the upper pass corner lies behind the bend
        // corner along the upper pass normal.
        bool isBendLeft = 0.0 > Math.Point.Valvavan (shapeOfPassLower.Normal, shapeOfBend.Left - shapeOfPassLower.Left);
        bool isBendLeft2 = 0.0 > Math.Point.Valvavan (shapeOfPassUpper.Normal, shapeOfPassUpper.Left - shapeOfBend.Left);
        bool isStraightLeft = isBendLeft || isBendLeft2;
        if (isStraightLeft) {
          typeFlag = TypeFlag.Straight;
        }
        // Same test on the right corners, forcing the right side to Straight.
        bool isBendRight = 0.0 > Math.Point.Valvavan (shapeOfPassLower.Normal, shapeOfBend.Right - shapeOfPassLower.Right);
        bool isBendRight2 = 0.0 > Math.Point.Valvavan (shapeOfPassUpper.Normal, shapeOfPassUpper.Right - shapeOfBend.Right);
        bool isStraightRight = isBendRight || isBendRight2;
        if (isStraightRight) {
          typeFlag2 = TypeFlag.Straight;
        }

        // sectionCount is the number of bend sections, which is the number of points each side list must
        // end up holding. The value 1 means a single section, as used for a plain corner.
        int sectionCount = 1;
        // Sides that are not curved keep default arcs, which still feed GetDivideCount below when
        // only the other side needs an arc.
        Math.Arc arc = default(Math.Arc);
        Math.Arc arc2 = default(Math.Arc);
        // StraightRadius sides need the arc too, but only its two end points are used.
        if (typeFlag == TypeFlag.Curve || typeFlag == TypeFlag.StraightRadius) {
          arc = CubeVarious.GetRidgeArc (false, theta, curveRadiusL, shapeOfPassLower, shapeOfBend, shapeOfPassUpper);
        }
        if (typeFlag2 == TypeFlag.Curve || typeFlag2 == TypeFlag.StraightRadius) {
          arc2 = CubeVarious.GetRidgeArc (true, theta, curveRadiusR, shapeOfPassLower, shapeOfBend, shapeOfPassUpper);
        }
        // The section count is the larger of the two arcs' division counts plus two. Example:
        // counts 6 and 4 give 8 sections.
        if (typeFlag == TypeFlag.Curve || typeFlag2 == TypeFlag.Curve || typeFlag == TypeFlag.StraightRadius || typeFlag2 == TypeFlag.StraightRadius) {
          int nSubdivs = Calc.GetDivideCount (divideSetting, arc.SweepAngle, arc.Radius);
          int nSubdivs2 = Calc.GetDivideCount (divideSetting, arc2.SweepAngle, arc2.Radius);
          sectionCount = ((nSubdivs > nSubdivs2) ? nSubdivs : nSubdivs2);
          sectionCount = sectionCount + 1;
          sectionCount = sectionCount + 1;
        }
        // baseSectionCount keeps the count before the extra corner section. The corner branches compare
        // against it to know whether a duplicated corner point was asked for.
        int baseSectionCount = sectionCount;

        // A Corner side adds one more section so its corner point can appear twice, giving a band
        // of zero length at the corner; this happens only when a divide setting is given.
        if (divideSetting != null) {
          if (typeFlag == TypeFlag.Corner || typeFlag2 == TypeFlag.Corner) {
            sectionCount = sectionCount + 1;
          }
        }

        // list holds the left points and rightPoints the right points, in order from the lower
        // pass face toward the upper pass face.
        PointArray list = new PointArray ();
        PointArray rightPoints = new PointArray ();
        // −1 means the side has no corner; otherwise the index in the side list just past the
        // corner point, which the band loops compare with band numbers.
        int cornerIndexR = -1;
        int cornerIndexL = -1;

        switch ((short)typeFlag) {
          case ((short)TypeFlag.Curve): {
              // Arc.Divide(n) is relied on to return n + 1 points. Each branch below drops the arc
              // ends that already coincide with a pass face, because those ends are inserted again
              // later. Every branch leaves exactly sectionCount points. Example with both ends
              // coinciding: Divide(sectionCount + 1) gives sectionCount + 2 points, minus 2 leaves sectionCount.
              bool leftStartsOnPass = shapeOfPassLower.Left.IsNear (arc.S);
              bool leftEndsOnPass = shapeOfPassUpper.Left.IsNear (arc.E);

              if (leftStartsOnPass) {
                if (leftEndsOnPass) {
                  list.Add (arc.Divide (sectionCount + 1));
                  list.RemoveAt (0);
                  list.RemoveAt (list.Count - 1);
                } else {
                  list.Add (arc.Divide (sectionCount));
                  list.RemoveAt (0);
                }
              } else if (leftEndsOnPass) {
                list.Add (arc.Divide (sectionCount));
                list.RemoveAt (list.Count - 1);
              } else {
                // Neither end on a pass face: Divide(sectionCount − 1) gives exactly sectionCount
                // points and all are kept.
                list.Add (arc.Divide (sectionCount - 1));
              }
            }
            break;
          case ((short)TypeFlag.Straight):
            // The left list stays empty in this case, because the final step replaces it with the
            // four left face corners whenever the right side is Straight with non-negative theta
            // and a non-zero right radius.
            if (!isStraightLeft && typeFlag2 == TypeFlag.Straight && theta >= 0 && !Calc.IsNearZero (curveRadiusR)) {
              break;
            }
            {
              Math.Line line = new Math.Line (shapeOfPassLower.Left, shapeOfPassUpper.Left);
              // A forced-straight side has no bend of its own but must still supply sectionCount points.
              // It repeats either the first or the last interpolated point, depending on which
              // face the bend edge fell behind. The repeated points give zero-length bands.
              if (isStraightLeft) {
                // Example: sectionCount 3 gives points at 1/4 and 3/4; a bend behind the lower
                // corner yields 1/4, 1/4, 3/4 and otherwise 1/4, 3/4, 3/4.
                double t = sectionCount + 1;
                Math.Point item3 = line.Lerp (1 / t);
                Math.Point item4 = line.Lerp (sectionCount / t);
                if (isBendLeft) {
                  for (int i = 1; i < sectionCount; i++) {
                    list.Add (item3);
                  }
                  list.Add (item4);
                } else {
                  list.Add (item3);
                  for (int repeatEndL = 1; repeatEndL < sectionCount; repeatEndL++) {
                    list.Add (item4);
                  }
                }
              } else {
                // Evenly spaced interior points. Example: sectionCount = 3 gives t = 1/4, 2/4 and 3/4
                // along the edge line.
                for (int sectionL = 0; sectionL < sectionCount; sectionL++) {
                  Math.Point item5 = line.Lerp ((double)(sectionL + 1) / (double)(sectionCount + 1));
                  list.Add (item5);
                }
              }
            }
            break;
          case ((short)TypeFlag.Corner):
            // With no arc on either side the count is one, plus one when the corner is duplicated,
            // so the side is just the bend corner once or twice; cornerL = 1 reports the
            // duplicate.
            if (baseSectionCount == 1) {
              Math.Point item6 = shapeOfBend.Left;
              list.Add (item6);
              cornerIndexL = list.Count;
              if (1 < sectionCount) {
                cornerL = 1;
                Math.Point item7 = shapeOfBend.Left;
                list.Add (item7);
              }
            } else {
              // With arcs on the other side, the points are spread over two legs that meet at the
              // bend corner.
              Math.Line line2 = new Math.Line (shapeOfPassLower.Left, shapeOfBend.Left);
              Math.Line line3 = new Math.Line (shapeOfBend.Left, shapeOfPassUpper.Left);
              // About half the points go on the leg from the lower pass edge to the corner, not
              // counting the leg's ends. Example: sectionCount = 6 gives 3 points, at t = 1/4, 2/4 and
              // 3/4.
              int firstLegCountL = sectionCount / 2;
              for (int j = 0; j < firstLegCountL; j++) {
                Math.Point item8 = line2.Lerp ((double)(j + 1)/ (double)(firstLegCountL+1));
                list.Add (item8);
              }
              // The extra section duplicates the corner point, and cornerL records how many
              // first-leg points come before it.
              if (baseSectionCount < sectionCount) {
                cornerL = firstLegCountL;
                list.Add (line3.S);
              }
              // Index just past the corner; the band loops below flag edges on bands numbered from
              // it.
              cornerIndexL = list.Count;
              // The second leg starts at t = 0, the corner itself, and stops short of the upper
              // pass corner, which is appended later. Example: 3 points give t = 0, 1/3 and 2/3.
              for (int secondLegIndexL = 0; secondLegIndexL < sectionCount - firstLegCountL; secondLegIndexL++) {
                Math.Point item9 = line3.Lerp ((double)secondLegIndexL / (double)(sectionCount - firstLegCountL));
                list.Add (item9);
              }
            }
            break;
          // Only the ends of the arc are used: the first half of the points repeat the arc start
          // and the rest the arc end, so the side steps once between them. Example: sectionCount 5
          // gives start, start, end, end, end.
          case ((short)TypeFlag.StraightRadius):
            {
              Math.Line line7 = new Math.Line (arc.S, arc.E);
              int startCountL = sectionCount / 2;
              for (int k = 0; k < startCountL; k++) {
                list.Add (line7.S);
              }
              for (int l = startCountL; l < sectionCount; l++) {
                list.Add (line7.E);
              }
            }
            break;
        }

        switch ((short)typeFlag2) {
          // Right side built the same way as the left Curve case, with the right pass corners
          // tested against the ends of arc2.
          case ((short)TypeFlag.Curve): {
              bool rightStartsOnPass = shapeOfPassLower.Right.IsNear (arc2.S);
              bool rightEndsOnPass = shapeOfPassUpper.Right.IsNear (arc2.E);
              if (rightStartsOnPass) {
                if (rightEndsOnPass) {
                  rightPoints.Add (arc2.Divide (sectionCount + 1));
                  rightPoints.RemoveAt (0);
                  rightPoints.RemoveAt (rightPoints.Count - 1);
                } else {
                  rightPoints.Add (arc2.Divide (sectionCount));
                  rightPoints.RemoveAt (0);
                }
              } else if (rightEndsOnPass) {
                rightPoints.Add (arc2.Divide (sectionCount));
                rightPoints.RemoveAt (rightPoints.Count - 1);
              } else {
                rightPoints.Add (arc2.Divide (sectionCount - 1));
              }
            }
            break;
          case ((short)TypeFlag.Straight):
            // Cut-corner layout for an unforced right side: the crossing of the lower and upper
            // pass edge lines is moved curveRadiusR toward the right side, and a line through that
            // point parallel to the line between the right pass corners cuts the two right legs.
            // When both cuts exist the right side gets those two points and sectionCount becomes
            // 2, which then also governs the ring loops that follow.
            if (!isStraightRight && theta >= 0 && !Calc.IsNearZero (curveRadiusR)) {
              Math.Line line = new Math.Line (shapeOfPassLower.Right, shapeOfPassLower.Left);
              Math.Line line2 = new Math.Line (shapeOfPassUpper.Right, shapeOfPassUpper.Left);
              Math.Line line3 = new Math.Line ();
              if (line.GetCrossPoint (line2, ref line3)) {
                Math.Line line4 = new Math.Line (shapeOfPassLower.Right, shapeOfPassUpper.Right);
                Math.Line line5 = new Math.Line (shapeOfPassLower.Left, shapeOfPassUpper.Left);
                Math.Point direction = line4.Middle - line5.Middle;
                Math.Point crossPoint = line3.E + (direction.UnitVector () * curveRadiusR);
                Math.Line line6 = new Math.Line ();
                Math.Line line7 = new Math.Line ();
                bool isCrossLower = Math.Line.GetCrossPoint (crossPoint, crossPoint + line4.Vector, shapeOfBend.Right, shapeOfPassLower.Right, ref line6);
                bool isCrossUpper = Math.Line.GetCrossPoint (crossPoint, crossPoint + line4.Vector, shapeOfBend.Right, shapeOfPassUpper.Right, ref line7);
                if (isCrossLower && isCrossUpper) {
                  rightPoints.Add (line6.E);
                  rightPoints.Add (line7.E);
                  sectionCount = 2;
                }
              }
              // When no cut was found the right side falls back to the bend corner, once or twice,
              // like a Corner side with a count of one.
              if (rightPoints.Count == 0) {
                Math.Point right5 = shapeOfBend.Right;
                rightPoints.Add (right5);
                cornerIndexR = rightPoints.Count;
                // Compared with the count before the corner section, so the duplicate appears only
                // when a section was added.
                if (baseSectionCount < sectionCount) {
                  cornerR = 1;
                  Math.Point right6 = shapeOfBend.Right;
                  rightPoints.Add (right6);
                }
              }
            } else {
              // Otherwise the same evenly spaced or repeated points as a left Straight side, along
              // the right pass corners.
              Math.Line line8 = new Math.Line (shapeOfPassLower.Right, shapeOfPassUpper.Right);
              if (isStraightRight) {
                double t = sectionCount + 1;
                Math.Point item10 = line8.Lerp (1 / t);
                Math.Point item11 = line8.Lerp (sectionCount / t);
                if (isBendRight) {
                  for (int repeatStartR = 1; repeatStartR < sectionCount; repeatStartR++) {
                    rightPoints.Add (item10);
                  }
                  rightPoints.Add (item11);
                } else {
                  rightPoints.Add (item10);
                  for (int repeatEndR = 1; repeatEndR < sectionCount; repeatEndR++) {
                    rightPoints.Add (item11);
                  }
                }
              } else {
                for (int sectionR = 0; sectionR < sectionCount; sectionR++) {
                  Math.Point item12 = line8.Lerp ((double)(sectionR + 1) / (double)(sectionCount + 1));
                  rightPoints.Add (item12);
                }
              }
            }
            break;
          case ((short)TypeFlag.Corner):
            // Mirrors the left Corner case on the right corners, filling cornerR and cornerIndexR.
            if (baseSectionCount == 1) {
              Math.Point right3 = shapeOfBend.Right;
              rightPoints.Add (right3);
              cornerIndexR = rightPoints.Count;
              if (1 < sectionCount) {
                cornerR = 1;
                Math.Point right4 = shapeOfBend.Right;
                rightPoints.Add (right4);
              }
            } else {
              Math.Line line9 = new Math.Line (shapeOfPassLower.Right, shapeOfBend.Right);
              Math.Line line10 = new Math.Line (shapeOfBend.Right, shapeOfPassUpper.Right);
              int firstLegCountR = sectionCount / 2;
              for (int m = 0; m < firstLegCountR; m++) {
                Math.Point item13 = line9.Lerp ((double)(m + 1) / (double)(firstLegCountR + 1));
                rightPoints.Add (item13);
              }
              if (baseSectionCount < sectionCount) {
                cornerR = firstLegCountR;
                rightPoints.Add (line10.S);
              }
              cornerIndexR = rightPoints.Count;
              for (int secondLegIndexR = 0; secondLegIndexR < sectionCount - firstLegCountR; secondLegIndexR++) {
                Math.Point item14 = line10.Lerp ((double)secondLegIndexR / (double)(sectionCount - firstLegCountR));
                rightPoints.Add (item14);
              }
            }
            break;
          // Mirrors the left StraightRadius case with the ends of arc2.
          case ((short)TypeFlag.StraightRadius):
            {
              Math.Line line13 = new Math.Line (arc2.S, arc2.E);
              int startCountR = sectionCount / 2;
              for (int n = 0; n < startCountR; n++) {
                rightPoints.Add (line13.S);
              }
              for (int endSectionR = startCountR; endSectionR < sectionCount; endSectionR++) {
                rightPoints.Add (line13.E);
              }
            }
            break;
        }
        // Cut-corner layout: the left list becomes the left corners of the lower, lower pass,
        // upper pass and upper faces, and the right list gains the lower and upper right corners.
        // The first entry of each list serves only as the start of the length sums.
        if (typeFlag2 == TypeFlag.Straight && theta >= 0 && !Calc.IsNearZero(curveRadiusR)) {
          list.Clear();
          list.Add(shapeOfLower.Left);
          list.Add(shapeOfPassLower.Left);
          list.Add(shapeOfPassUpper.Left);
          list.Add(shapeOfUpper.Left);
          rightPoints.Insert(0, shapeOfLower.Right);
          rightPoints.Add(shapeOfUpper.Right);
        } else {
          // Normal case: both lists gain the pass-face points at each end. The loop below reads
          // indices 1 to sectionCount, so the added first point is used only as the start of the length
          // sum.
          list.Insert(0, shapeOfPassLower.Left);
          list.Add(shapeOfPassUpper.Left);
          rightPoints.Insert(0, shapeOfPassLower.Right);
          rightPoints.Add(shapeOfPassUpper.Right);
        }
        // Total polyline lengths turn each point's running length into a fraction from 0 to 1 for
        // the Y shift and the height growth.
        double totalLength = list.GetTotalLength ();
        double totalLength2 = rightPoints.GetTotalLength ();
        double runLengthR = 0.0;
        double runLengthL = 0.0;
        // One ring per section, using point bendIndex + 1 of each side list. Example: right legs
        // of 10, 20, 30 and 40 total 100, so the first ring's right point is at 0.1: it shifts by
        // 0.1 × distance along YVector and takes a half-height of (lower pass height + 0.1 ×
        // heightGrowth) / 2.
        for (int bendIndex = 0; bendIndex < sectionCount; bendIndex++) {
          int next_Point3 = bendIndex + 1;
          Math.Point item15 = rightPoints[next_Point3];
          Math.Point vector = shapeOfPassLower.YVector;
          Math.Point p = rightPoints[bendIndex];
          runLengthR = item15.Distance (p) + runLengthR;
          // A zero total, where all points coincide, skips the shift and keeps the lower pass
          // height.
          if (0.0 < totalLength2) {
            Math.Point vector2 = shapeOfPassLower.YVector;
            double fractionR = runLengthR / totalLength2;
            item15 += vector2 * (fractionR * distance);
            vector *= (shapeOfPassLower.Height + fractionR * heightGrowth) * 0.5;
          } else {
            vector *= shapeOfPassLower.Height * 0.5;
          }
          Math.Point item16 = list[next_Point3];
          Math.Point vector3 = shapeOfPassLower.YVector;
          Math.Point p2 = list[bendIndex];
          runLengthL = item16.Distance (p2) + runLengthL;
          if (0.0 < totalLength) {
            Math.Point vector4 = shapeOfPassLower.YVector;
            double fractionL = runLengthL / totalLength;
            item16 += vector4 * (fractionL * distance);
            vector3 *= (shapeOfPassLower.Height + fractionL * heightGrowth) * 0.5;
          } else {
            vector3 *= shapeOfPassLower.Height * 0.5;
          }
          // Ring order: right point plus half-height, middle, left plus, middle, left minus,
          // middle, right minus, middle, so the four corners land on the even positions as in the
          // other rings.
          mesh.AddVertex((PointF)(item15 + vector));
          mesh.AddVertex((PointF)(new Math.Line(item15 + vector, item16 + vector3).Middle));
          mesh.AddVertex((PointF)(item16 + vector3));
          mesh.AddVertex((PointF)(new Math.Line(item16 + vector3, item16 - vector3).Middle));
          mesh.AddVertex((PointF)(item16 - vector3));
          mesh.AddVertex((PointF)(new Math.Line(item16 - vector3, item15 - vector).Middle));
          mesh.AddVertex((PointF)(item15 - vector));
          mesh.AddVertex((PointF)(new Math.Line(item15 - vector, item15 + vector).Middle));
        }
        // Band from the lower pass ring to the first bend ring.
        int fromRingStart = passLowerPolySetIndex * ringSize;
        int toRingStart = bendPolySetIndex * ringSize;
        for (int lowerPosition = 0; lowerPosition < ringSize; lowerPosition++) {
          Math.Mesh.FaceEdgeFlags faceEdgeFlags3 = (Math.Mesh.FaceEdgeFlags)0;
          // Only when there is no lower straight prism does this band carry the lower outline
          // flags.
          if (!hideShapeOfLower && isLowerOnPass) {
            if (shapeOfLower.Normal.Z >= 0.0) {
              faceEdgeFlags3 = (Math.Mesh.FaceEdgeFlags)1;
            } else {
              faceEdgeFlags3 = (Math.Mesh.FaceEdgeFlags)16;
            }
          }

          // 底面取り込み
          if (shapeOfLower.Normal.Z >= 0.0 && shapeOfLower.Normal.IsNearXY ()) {

            // When the lower normal has Z of zero or more and IsNearXY holds, each test compares
            // the upper face with the lower face along YVector or Vector with a 0.001 margin, and
            // a true test sets flag 16 on the two ring positions it names.
            bool isParallelWithXYLeft = -0.001 > Math.Point.Valvavan (shapeOfLower.YVector, shapeOfUpper.Top - shapeOfLower.Top);
            bool isParallelWithXYRight = 0.001 < Math.Point.Valvavan (shapeOfLower.Vector, shapeOfUpper.Left - shapeOfLower.Left);

            bool isParallelWithXYUp = 0.001 < Math.Point.Valvavan (shapeOfLower.YVector, shapeOfUpper.Bottom - shapeOfLower.Bottom);
            bool isParallelWithXYDown = -0.001 > Math.Point.Valvavan (shapeOfLower.Vector, shapeOfUpper.Right - shapeOfLower.Right);

            if (isParallelWithXYLeft) {
              if (lowerPosition == 0 || lowerPosition == 1) {
                faceEdgeFlags3 = (Math.Mesh.FaceEdgeFlags)16;
              }
            }

            if (isParallelWithXYRight) {
              if (lowerPosition == 2 || lowerPosition == 3) {
                faceEdgeFlags3 = (Math.Mesh.FaceEdgeFlags)16;
              }
            }

            if (isParallelWithXYUp) {
              if (lowerPosition == 4 || lowerPosition == 5) {
                faceEdgeFlags3 = (Math.Mesh.FaceEdgeFlags)16;
              }
            }

            if (isParallelWithXYDown) {
              if (lowerPosition == 6 || lowerPosition == 7) {
                faceEdgeFlags3 = (Math.Mesh.FaceEdgeFlags)16;
              }
            }
          }

          // Wrap offset as in the end bands; next_Point5 is the following ring position.
          int next_Point4 = ((lowerPosition >= ringSize - 1) ? (1 - ringSize) : 1);
          int next_Point5 = next_Point4 + lowerPosition;
          // Positions 0, 1, 4 and 5 get flags 1 and 256 on their two side edges, in an order that
          // alternates between the corner band and the midpoint band.
          if (lowerPosition == 0 || lowerPosition == 1 || lowerPosition == 4 || lowerPosition == 5) {
            Math.Mesh.FaceEdgeFlags faceEdgeFlags4;
            Math.Mesh.FaceEdgeFlags faceEdgeFlags5;
            if (lowerPosition == 0 || lowerPosition == 4) {
              faceEdgeFlags4 = (Math.Mesh.FaceEdgeFlags)1;
              faceEdgeFlags5 = (Math.Mesh.FaceEdgeFlags)256;
            } else {
              faceEdgeFlags4 = (Math.Mesh.FaceEdgeFlags)256;
              faceEdgeFlags5 = (Math.Mesh.FaceEdgeFlags)1;
            }
            mesh.AddFace ((short)(lowerPosition + fromRingStart), (short)(fromRingStart + next_Point5), (short)(toRingStart + next_Point5), (short)(lowerPosition + toRingStart), faceEdgeFlags3, faceEdgeFlags5, (Math.Mesh.FaceEdgeFlags)0, faceEdgeFlags4);
          } else {
            // Positions 2 and 6 get flag 1 on their closing edge, and the positions of a Corner
            // side get flag 1 on the far edge only when sectionCount is 2 or less.
            bool isSide = lowerPosition == 2 || lowerPosition == 6;
            bool isCorner = (typeFlag == TypeFlag.Corner && (lowerPosition == 2 || lowerPosition == 3)) || (typeFlag2 == TypeFlag.Corner && (lowerPosition == 6 || lowerPosition == 7));
            isCorner = sectionCount <= 2 && isCorner;
            mesh.AddFace ((short)(lowerPosition + fromRingStart), (short)(fromRingStart + next_Point5), (short)(toRingStart + next_Point5), (short)(lowerPosition + toRingStart), faceEdgeFlags3, isSide ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1, isCorner ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0, isSide ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0);
          }
        }

        // 本体部分
        for (int next_Section = 0; next_Section < sectionCount - 1; next_Section++) {
          // sectionCount − 1 bands join consecutive bend rings; each quad takes the ring's vertex
          // indices and the same indices plus ringSize on the next ring.
          int sectionStart = (next_Section + bendPolySetIndex) * ringSize;
          for (int ringPosition = 0; ringPosition < ringSize; ringPosition++) {
            int next_Point7 = ((ringPosition >= ringSize - 1) ? (1 - ringSize) : 1);
            int vertexIndex = ringPosition + sectionStart;
            int nextVertexIndex = next_Point7 + ringPosition + sectionStart;
            // Positions 0, 1, 4 and 5 get flag 256 on both ring-direction edges and 1 or 256 on
            // their side edges.
            if (ringPosition == 0 || ringPosition == 1 || ringPosition == 4 || ringPosition == 5) {
              Math.Mesh.FaceEdgeFlags faceEdgeFlags7;
              Math.Mesh.FaceEdgeFlags faceEdgeFlags8;
              if (ringPosition == 0 || ringPosition == 4) {
                faceEdgeFlags7 = (Math.Mesh.FaceEdgeFlags)1;
                faceEdgeFlags8 = (Math.Mesh.FaceEdgeFlags)256;
              } else {
                faceEdgeFlags7 = (Math.Mesh.FaceEdgeFlags)256;
                faceEdgeFlags8 = (Math.Mesh.FaceEdgeFlags)1;
              }
              mesh.AddFace ((short)vertexIndex, (short)nextVertexIndex, (short)(nextVertexIndex + ringSize), (short)(vertexIndex + ringSize), (Math.Mesh.FaceEdgeFlags)256, faceEdgeFlags8, (Math.Mesh.FaceEdgeFlags)256, faceEdgeFlags7);
            } else {
              // Corner flags on the left positions 2 and 3 or the right positions 6 and 7: the
              // start edge when the band number equals the side's corner index, the end edge when
              // it is two below. Example: cornerIndexL 3 flags the start of band 3 and the end of
              // band 1. A corner index of −1 never matches.
              bool isCornerStart = ((ringPosition == 2 || ringPosition == 3) && next_Section == cornerIndexL) || ((ringPosition == 6 || ringPosition == 7) && next_Section == cornerIndexR);
              bool isCornerEnd = ((ringPosition == 2 || ringPosition == 3) && next_Section + 2 == cornerIndexL) || ((ringPosition == 6 || ringPosition == 7) && next_Section + 2 == cornerIndexR);
              bool isSide = ringPosition == 2 || ringPosition == 6;
              mesh.AddFace ((short)vertexIndex, (short)nextVertexIndex, (short)(nextVertexIndex + ringSize), (short)(vertexIndex + ringSize), isCornerStart ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0, isSide ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1, isCornerEnd ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0, isSide ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0);
            }
          }
        }
        // 上の面
        fromRingStart = (sectionCount + bendPolySetIndex - 1) * ringSize;
        // Band from the last bend ring, ring 4 + sectionCount − 1, to the upper pass ring.
        toRingStart = passUpperPolySetIndex * ringSize;
        for (int next_Point8 = 0; next_Point8 < ringSize; next_Point8++) {
          Math.Mesh.FaceEdgeFlags faceEdgeFlags11 = (Math.Mesh.FaceEdgeFlags)0;
          if (!hideShapeOfUpper && isUpperOnPass) {
            if (shapeOfUpper.Normal.Z <= 0.0) {
              faceEdgeFlags11 = (Math.Mesh.FaceEdgeFlags)1;
            } else {
              faceEdgeFlags11 = (Math.Mesh.FaceEdgeFlags)16;
            }
          }

          // 上面取り込み
          if (shapeOfUpper.Normal.Z <= 0.0 && shapeOfUpper.Normal.IsNearXY ()) {

            // Mirrors the lower-face tests with the signs reversed, for an upper normal with Z of
            // zero or less that satisfies IsNearXY.
            bool isParallelWithXYLeft = 0.001 < Math.Point.Valvavan (shapeOfUpper.YVector, shapeOfUpper.Top - shapeOfLower.Top);
            bool isParallelWithXYRight = -0.001 > Math.Point.Valvavan (shapeOfUpper.Vector, shapeOfUpper.Left - shapeOfLower.Left);

            bool isParallelWithXYUp = -0.001 > Math.Point.Valvavan (shapeOfUpper.YVector, shapeOfUpper.Bottom - shapeOfLower.Bottom);
            bool isParallelWithXYDown = 0.001 < Math.Point.Valvavan (shapeOfUpper.Vector, shapeOfUpper.Right - shapeOfLower.Right);

            if (isParallelWithXYLeft) {
              if (next_Point8 == 0 || next_Point8 == 1) {
                faceEdgeFlags11 = (Math.Mesh.FaceEdgeFlags)16;
              }
            }

            if (isParallelWithXYRight) {
              if (next_Point8 == 2 || next_Point8 == 3) {
                faceEdgeFlags11 = (Math.Mesh.FaceEdgeFlags)16;
              }
            }

            if (isParallelWithXYUp) {
              if (next_Point8 == 4 || next_Point8 == 5) {
                faceEdgeFlags11 = (Math.Mesh.FaceEdgeFlags)16;
              }
            }

            if (isParallelWithXYDown) {
              if (next_Point8 == 6 || next_Point8 == 7) {
                faceEdgeFlags11 = (Math.Mesh.FaceEdgeFlags)16;
              }
            }
          }

          int next_Point9 = ((next_Point8 >= ringSize - 1) ? (1 - ringSize) : 1);
          int nextPosition = next_Point9 + next_Point8;
          if (next_Point8 == 0 || next_Point8 == 1 || next_Point8 == 4 || next_Point8 == 5) {
            Math.Mesh.FaceEdgeFlags faceEdgeFlags12;
            Math.Mesh.FaceEdgeFlags faceEdgeFlags13;
            if (next_Point8 == 0 || next_Point8 == 4) {
              faceEdgeFlags12 = (Math.Mesh.FaceEdgeFlags)1;
              faceEdgeFlags13 = (Math.Mesh.FaceEdgeFlags)256;
            } else {
              faceEdgeFlags12 = (Math.Mesh.FaceEdgeFlags)256;
              faceEdgeFlags13 = (Math.Mesh.FaceEdgeFlags)1;
            }
            mesh.AddFace ((short)(next_Point8 + fromRingStart), (short)(fromRingStart + nextPosition), (short)(toRingStart + nextPosition), (short)(next_Point8 + toRingStart), (Math.Mesh.FaceEdgeFlags)0, faceEdgeFlags13, faceEdgeFlags11, faceEdgeFlags12);
          } else {
            // A single-section side whose corner index is 1 also gets flag 1 on the first edge of
            // this band.
            bool isCornerEdge = ((next_Point8 == 2 || next_Point8 == 3) && sectionCount == 1 && cornerIndexL == 1) || ((next_Point8 == 6 || next_Point8 == 7) && sectionCount == 1 && cornerIndexR == 1);
            bool isSide = next_Point8 == 2 || next_Point8 == 6;
            bool isCorner = (typeFlag == TypeFlag.Corner && (next_Point8 == 2 || next_Point8 == 3)) || (typeFlag2 == TypeFlag.Corner && (next_Point8 == 6 || next_Point8 == 7));
            isCorner = sectionCount <= 2 && isCorner;
            mesh.AddFace ((short)(next_Point8 + fromRingStart), (short)(fromRingStart + nextPosition), (short)(toRingStart + nextPosition), (short)(next_Point8 + toRingStart), (isCornerEdge || isCorner) ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0, isSide ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1, faceEdgeFlags11, isSide ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0);
          }
        }
      } catch (Exception ex) {
        // Any exception is reported through Application.Message.Debug and an empty mesh is
        // returned, so callers get a mesh with no vertices rather than a partial one.
        Application.Message.Debug (string.Format ("CubeVarious::CreateMeshSideFaceでエラー!{0}", ex.Message));
        mesh = new Math.Mesh ();
      }
      return mesh;
    }


    /// <summary>
    /// Convenience overload for callers that do not need the corner positions.
    /// </summary>
    public static Math.Mesh CreateMeshSideFace(DivideSetting divideSetting, TypeFlag typeIn, TypeFlag typeOut, double theta, Math.Rectangle shapeOfLower, Math.Rectangle shapeOfPassLower, Math.Rectangle shapeOfBend, Math.Rectangle shapeOfPassUpper, Math.Rectangle shapeOfUpper, double curveRadiusOfInside, double curveRadiusOfOutside, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper) {
      int cornerL = 0;
      int cornerR = 0;
      return CreateMeshSideFace(divideSetting, ref cornerL, ref cornerR, typeIn, typeOut, theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, curveRadiusOfInside, curveRadiusOfOutside, hideShapeOfLower, hideShapeOfUpper);
    }

    #endregion override Function

    #region override Primitive

    /// <summary>
    /// Builds the full closed mesh from this object's own fields: the derived faces plus the inner
    /// and outer kinds, decoded with the same mapping as TypeIn and TypeOut.
    /// </summary>
    public override Math.Mesh CreateMesh (DivideSetting divideSetting) {
      Math.Rectangle shapeOfUpper = ShapeOfUpper;
      Math.Rectangle shapeOfPassUpper = ShapeOfPassUpper;
      Math.Rectangle shapeOfBend = ShapeOfBend;
      Math.Rectangle shapeOfPassLower = ShapeOfPassLower;
      TypeFlag type = Type;
      TypeFlag typeOut;
      switch (type) {
        case TypeFlag.Curve:
        case TypeFlag.StraightCurve:
        case TypeFlag.CornerCurve:
        case TypeFlag.StraightRadiusCurve:
          typeOut = TypeFlag.Curve;
          break;
        case TypeFlag.CurveCorner:
        case TypeFlag.StraightCorner:
        case TypeFlag.Corner:
        case TypeFlag.StraightRadiusCorner:
          typeOut = TypeFlag.Corner;
          break;
        case TypeFlag.CurveStraight:
        case TypeFlag.Straight:
        case TypeFlag.CornerStraight:
          typeOut = TypeFlag.Straight;
          break;
        case TypeFlag.StraightRadius:
          typeOut = TypeFlag.StraightRadius;
          break;
        default:
          typeOut = TypeFlag.Curve;
          break;
      }
      TypeFlag typeIn;
      switch (type) {
        case TypeFlag.Curve:
        case TypeFlag.CurveCorner:
        case TypeFlag.CurveStraight:
          typeIn = TypeFlag.Curve;
          break;
        case TypeFlag.Straight:
        case TypeFlag.StraightCorner:
        case TypeFlag.StraightCurve:
          typeIn = TypeFlag.Straight;
          break;
        case TypeFlag.Corner:
        case TypeFlag.CornerStraight:
        case TypeFlag.CornerCurve:
          typeIn = TypeFlag.Corner;
          break;
        case TypeFlag.StraightRadius:
        case TypeFlag.StraightRadiusCorner:
        case TypeFlag.StraightRadiusCurve:
          typeIn = TypeFlag.StraightRadius;
          break;
        default:
          typeIn = TypeFlag.Curve;
          break;
      }
      return CreateMesh (divideSetting, typeIn, typeOut, Theta, ShapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, CurveRadiusOfInside, CurveRadiusOfOutside, HideShapeOfLower, HideShapeOfUpper);
    }

    /// <summary>
    /// Side faces plus two caps. The side mesh is built with both faces treated as hidden, so no
    /// band edge carries an outline flag, and each cap then takes flag 1 on all four edges unless
    /// its face is hidden.
    /// </summary>
    public static Math.Mesh CreateMesh(DivideSetting divideSetting,TypeFlag typeIn, TypeFlag typeOut, double theta, Math.Rectangle shapeOfLower, Math.Rectangle shapeOfPassLower, Math.Rectangle shapeOfBend, Math.Rectangle shapeOfPassUpper, Math.Rectangle shapeOfUpper, double curveRadiusOfInside, double curveRadiusOfOutside, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper) {
      Math.Mesh mesh;
      double curveRadiusL;
      double curveRadiusR;
      TypeFlag typeFlag;
      TypeFlag typeFlag2;
      if (theta >= 0) {
        typeFlag = typeIn;
        typeFlag2 = typeOut;
        curveRadiusL = curveRadiusOfInside;
        curveRadiusR = curveRadiusOfOutside;
      } else {
        typeFlag = typeOut;
        typeFlag2 = typeIn;
        curveRadiusL = curveRadiusOfOutside;
        curveRadiusR = curveRadiusOfInside;
      }
      int cornerL = 0;
      int cornerR = 0;
      mesh = CreateMeshSideFace (divideSetting, ref cornerL, ref cornerR, typeFlag, typeFlag2, theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, curveRadiusL, curveRadiusR, true, true);

      // 張弦錘の上下の面を作る
      Math.Mesh.FaceEdgeFlags lowerCapFlags = hideShapeOfLower ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1;
      // Lower cap over the ring 0 corner vertices 0, 2, 4 and 6 in reverse order; the upper cap
      // uses the ring 2 corners 16, 18, 20 and 22 in forward order, so the two caps wind
      // oppositely.
      mesh.AddFace (6, 4, 2, 0, lowerCapFlags, lowerCapFlags, lowerCapFlags, lowerCapFlags);
      Math.Mesh.FaceEdgeFlags upperCapFlags = hideShapeOfUpper ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1;
      mesh.AddFace (16, 18, 20, 22, upperCapFlags, upperCapFlags, upperCapFlags, upperCapFlags);
      return mesh;
    }

    /// <summary>
    /// Mesh used for hidden-line removal: a clone moved onto the drawing surface, then grown by
    /// gap. Example: gap 1 turns a 100 × 50 lower face into 102 × 52, pushes it 1 back along its
    /// normal, lengthens both straights by 1, and changes the inner radius by −1 and the outer by
    /// +1. Type, Theta and the hide flags come from this object, and the default division is used.
    /// </summary>
    public Math.Mesh CreateHideMesh(IDrawingSurface drawingSurface, double gap) {
      CubeVarious cubeVarious = Clone() as CubeVarious;
      if (drawingSurface != null) {
        var mat = drawingSurface.TransformMatrix;
        cubeVarious.Rotate(mat);
        cubeVarious.Scale(drawingSurface.TransformScale);
      }
      cubeVarious.ShapeOfLower.Center -= cubeVarious.ShapeOfLower.Normal * gap;
      double sizeGrowth = gap * 2.0;
      cubeVarious.ShapeOfLower.Height = cubeVarious.ShapeOfLower.Height + sizeGrowth;
      cubeVarious.ShapeOfLower.Width = cubeVarious.ShapeOfLower.Width + sizeGrowth;
      cubeVarious.HeightOfUpper = cubeVarious.HeightOfUpper + sizeGrowth;
      cubeVarious.WidthOfUpper = cubeVarious.WidthOfUpper + sizeGrowth;
      cubeVarious.StraightOfLower = cubeVarious.StraightOfLower + gap;
      cubeVarious.StraightOfUpper = cubeVarious.StraightOfUpper + gap;
      cubeVarious.CurveRadiusOfInside = cubeVarious.CurveRadiusOfInside - gap;
      cubeVarious.CurveRadiusOfOutside = cubeVarious.CurveRadiusOfOutside + gap;
      Math.Rectangle shapeOfLower = cubeVarious.ShapeOfLower;
      Math.Rectangle shapeOfPassLower = cubeVarious.ShapeOfPassLower;
      Math.Rectangle shapeOfPassUpper = cubeVarious.ShapeOfPassUpper;
      Math.Rectangle shapeOfUpper = cubeVarious.ShapeOfUpper;
      Math.Rectangle shapeOfBend = cubeVarious.ShapeOfBend;
      double curveRadiusOfInside = cubeVarious.CurveRadiusOfInside;
      double curveRadiusOfOutside = cubeVarious.CurveRadiusOfOutside;
      TypeFlag type = Type;
      TypeFlag typeOut;
      switch (type) {
        case TypeFlag.Curve:
        case TypeFlag.StraightCurve:
        case TypeFlag.CornerCurve:
        case TypeFlag.StraightRadiusCurve:
          typeOut = TypeFlag.Curve;
          break;
        case TypeFlag.CurveCorner:
        case TypeFlag.StraightCorner:
        case TypeFlag.Corner:
        case TypeFlag.StraightRadiusCorner:
          typeOut = TypeFlag.Corner;
          break;
        case TypeFlag.CurveStraight:
        case TypeFlag.Straight:
        case TypeFlag.CornerStraight:
          typeOut = TypeFlag.Straight;
          break;
        case TypeFlag.StraightRadius:
          typeOut = TypeFlag.StraightRadius;
          break;
        default:
          typeOut = TypeFlag.Curve;
          break;
      }
      TypeFlag typeIn;
      switch (type) {
        case TypeFlag.Curve:
        case TypeFlag.CurveCorner:
        case TypeFlag.CurveStraight:
          typeIn = TypeFlag.Curve;
          break;
        case TypeFlag.Straight:
        case TypeFlag.StraightCorner:
        case TypeFlag.StraightCurve:
          typeIn = TypeFlag.Straight;
          break;
        case TypeFlag.Corner:
        case TypeFlag.CornerStraight:
        case TypeFlag.CornerCurve:
          typeIn = TypeFlag.Corner;
          break;
        case TypeFlag.StraightRadius:
        case TypeFlag.StraightRadiusCorner:
        case TypeFlag.StraightRadiusCurve:
          typeIn = TypeFlag.StraightRadius;
          break;
        default:
          typeIn = TypeFlag.Curve;
          break;
      }
      bool hideShapeOfUpper = HideShapeOfUpper;
      bool hideShapeOfLower = HideShapeOfLower;
      double theta = Theta;
      Math.Mesh result = CreateMesh(Math.Calc.DefaultDivideSetting, typeIn, typeOut, theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, curveRadiusOfInside, curveRadiusOfOutside, hideShapeOfLower, hideShapeOfUpper);
      return result;
    }

    /// <summary>
    /// Copy fills the fresh object, so any field added to the class has to be added to Copy for
    /// Clone to carry it.
    /// </summary>
    public override Primitive Clone () {
      CubeVarious cubeVarious = new CubeVarious ();
      cubeVarious.Copy (this);
      return cubeVarious;
    }

    /// <summary>
    /// Base fields are always copied; the fields of this class are copied only when the source is
    /// also a CubeVarious.
    /// </summary>
    public override void Copy (Primitive sourcePrimitive) {
      base.Copy (sourcePrimitive);
      if (sourcePrimitive is CubeVarious cubeVarious) {
        PenColor = cubeVarious.PenColor;
        PenWidth = cubeVarious.PenWidth;
        PenPattern = cubeVarious.PenPattern;
        HatchStyle = cubeVarious.HatchStyle;
        HatchPitch = cubeVarious.HatchPitch;
        HatchWidth = cubeVarious.HatchWidth;
        CGColor = cubeVarious.CGColor;
        Type = cubeVarious.Type;
        ShapeOfLower = cubeVarious.ShapeOfLower;
        WidthOfUpper = cubeVarious.WidthOfUpper;
        HeightOfUpper = cubeVarious.HeightOfUpper;
        OffsetOfYVector = cubeVarious.OffsetOfYVector;
        Theta = cubeVarious.Theta;
        DeflectionOfLower = cubeVarious.DeflectionOfLower;
        DeflectionOfUpper = cubeVarious.DeflectionOfUpper;
        StraightOfLower = cubeVarious.StraightOfLower;
        StraightOfUpper = cubeVarious.StraightOfUpper;
        HideShapeOfLower = cubeVarious.HideShapeOfLower;
        HideShapeOfUpper = cubeVarious.HideShapeOfUpper;
        CurveRadiusOfInside = cubeVarious.CurveRadiusOfInside;
        CurveRadiusOfOutside = cubeVarious.CurveRadiusOfOutside;
      }
    }

    /// <summary>
    /// Fields are read under the key plus a fixed name. When no CGColor is stored, it is taken from
    /// the application colour table at PenColor if that index is valid, and set to 0 otherwise,
    /// which is why PenColor is read first.
    /// </summary>
    public override void Read (DictionaryReader reader, string key) {
      base.Read (reader, key);

      byte b = 0;
      reader.ReadInt16 (key + "PenColor", ref PenColor);
      reader.ReadInt16 (key + "PenWidth", ref PenWidth);
      reader.ReadInt16 (key + "PenPattern", ref PenPattern);
      reader.ReadInt16 (key + "HatchStyle", ref HatchStyle);
      reader.ReadSingle (key + "HatchPitch", ref HatchPitch);
      reader.ReadInt16 (key + "HatchWidth", ref HatchWidth);
      if (!reader.ReadUInt32 (key + "CGColor", ref CGColor)) {
        int penColor = this.PenColor;
        if (Application.Colors.IsEnableIndex (penColor)) {
          int penColor2 = this.PenColor;
          this.CGColor = (uint)Application.Colors[penColor2].Color.ToArgb ();
        } else {
          this.CGColor = 0u;
        }
      }

      // Type and the parts of ShapeOfLower are read straight into the fields by ref.
      reader.ReadEnum (key + "Type", ref Type);
      reader.ReadPoint (key + "Center", ref ShapeOfLower.Center);
      reader.ReadVector (key + "Normal", ref ShapeOfLower.Normal);
      reader.ReadVector (key + "Vector", ref ShapeOfLower.Vector);
      reader.ReadDouble (key + "Width", ref ShapeOfLower.Width);
      reader.ReadDouble (key + "Height", ref ShapeOfLower.Height);
      reader.ReadDouble (key + "WidthOfUpper", ref WidthOfUpper);
      reader.ReadDouble (key + "HeightOfUpper", ref HeightOfUpper);
      reader.ReadDouble (key + "OffsetOfYVector", ref OffsetOfYVector);
      reader.ReadDouble (key + "Theta", ref Theta);
      reader.ReadDouble (key + "DeflectionOfLower", ref DeflectionOfLower);
      reader.ReadDouble (key + "DeflectionOfUpper", ref DeflectionOfUpper);
      reader.ReadDouble (key + "StraightOfLower", ref StraightOfLower);
      reader.ReadDouble (key + "StraightOfUpper", ref StraightOfUpper);
      // The hide flags share one byte, decoded after the last read: bit 0 is the lower face, bit 1
      // the upper. Example: 3 hides both, 2 only the upper.
      reader.ReadByte (key + "HideShapeBits", ref b);
      reader.ReadDouble (key + "CurveRadiusOfInside", ref CurveRadiusOfInside);
      reader.ReadDouble (key + "CurveRadiusOfOutside", ref CurveRadiusOfOutside);

      HideShapeOfLower = (b & 0x1) != 0;
      HideShapeOfUpper = (byte)(b & 0x2) >> 1 != 0;
    }

    /// <summary>
    /// Writes the same keys Read expects, packing the hide flags first: the lower flag sets bit 0
    /// and the upper flag bit 1.
    /// </summary>
    public override void Write (DictionaryWriter writer, string key) {
      base.Write (writer, key);
      byte value = 0;
      value = (HideShapeOfLower ? ((byte)1) : ((byte)0));
      if (HideShapeOfUpper) {
        value = (byte)(value | 2u);
      }

      writer.WriteInt16 (key + "PenColor", PenColor);
      writer.WriteInt16 (key + "PenWidth", PenWidth);
      writer.WriteInt16 (key + "PenPattern", PenPattern);

      writer.WriteInt16 (key + "HatchStyle", HatchStyle);
      writer.WriteSingle (key + "HatchPitch", HatchPitch);
      writer.WriteInt16 (key + "HatchWidth", HatchWidth);

      writer.WriteUInt32 (key + "CGColor", CGColor);

      writer.WriteEnum (key + "Type", Type);
      writer.WritePoint (key + "Center", ShapeOfLower.Center);
      writer.WriteVector (key + "Normal", ShapeOfLower.Normal);
      writer.WriteVector (key + "Vector", ShapeOfLower.Vector);
      double width = ShapeOfLower.Width;
      writer.WriteDouble (key + "Width", width);
      double height = ShapeOfLower.Height;
      writer.WriteDouble (key + "Height", height);
      double widthOfUpper = WidthOfUpper;
      writer.WriteDouble (key + "WidthOfUpper", widthOfUpper);
      double heightOfUpper = HeightOfUpper;
      writer.WriteDouble (key + "HeightOfUpper", heightOfUpper);
      double offsetOfYVector = OffsetOfYVector;
      writer.WriteDouble (key + "OffsetOfYVector", offsetOfYVector);
      double theta = Theta;
      writer.WriteDouble (key + "Theta", theta);
      double deflectionOfLower = DeflectionOfLower;
      writer.WriteDouble (key + "DeflectionOfLower", deflectionOfLower);
      double deflectionOfUpper = DeflectionOfUpper;
      writer.WriteDouble (key + "DeflectionOfUpper", deflectionOfUpper);
      double straightOfLower = StraightOfLower;
      writer.WriteDouble (key + "StraightOfLower", straightOfLower);
      double straightOfUpper = StraightOfUpper;
      writer.WriteDouble (key + "StraightOfUpper", straightOfUpper);
      writer.WriteByte (key + "HideShapeBits", value);
      double curveRadiusOfInside = CurveRadiusOfInside;
      writer.WriteDouble (key + "CurveRadiusOfInside", curveRadiusOfInside);
      double curveRadiusOfOutside = CurveRadiusOfOutside;
      writer.WriteDouble (key + "CurveRadiusOfOutside", curveRadiusOfOutside);
    }

    /// <summary>2D描画アイテムの追加</summary>
    public override void AddDrawItemsToDrawEntity (DrawEntity drawEntity, IDrawingSurface drawingSurface) {
      // One side mesh is shared by the line, hatch and paint steps; whichever step runs first
      // builds it with the default division.
      Math.Mesh mesh = null;
      int cornerL = 0;
      int cornerR = 0;
      // Nothing is added when the surface scale is zero.
      if (drawingSurface.TransformScale != 0) {
        // Works on a clone so the rotation and scaling for the surface leave this object's fields
        // in model coordinates.
        CubeVarious cubeVarious = (CubeVarious)Clone ();
        if (drawingSurface != null) {
          var mat = drawingSurface.TransformMatrix;
          cubeVarious.Rotate (mat);
          cubeVarious.Scale (drawingSurface.TransformScale);
        }
        Math.Rectangle shapeOfLower = cubeVarious.ShapeOfLower;
        Math.Rectangle  shapeOfPassLower = cubeVarious.ShapeOfPassLower;
        Math.Rectangle shapeOfPassUpper = cubeVarious.ShapeOfPassUpper;
        Math.Rectangle shapeOfUpper = cubeVarious.ShapeOfUpper;
        Math.Rectangle shapeOfBend = cubeVarious.ShapeOfBend;
        double curveRadiusOfInside = cubeVarious.CurveRadiusOfInside;
        double curveRadiusOfOutside = cubeVarious.CurveRadiusOfOutside;

        mesh = null;
        GdiItem gdiItem = null;
        GdiItem gdiItem2 = null;
        GdiItem gdiItem3 = null;
        // The visible line item is made unless the part is suppressed, and once hidden-line
        // processing has finished only when hidden lines are off for this part or the part is
        // drawn as hidden.
        if (!NoneShowPart && !NoneShowPartExceptHatch && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)) {
          gdiItem = new GdiItem ();
          gdiItem.Hide = HideShowPart;
          gdiItem.PenColor = PenColor;
          gdiItem.PenWidth = PenWidth;
          gdiItem.PenPattern = PenPattern;
        }
        // The hidden line item always draws its lines as hidden.
        if (!NoneHidePart) {
          gdiItem2 = new GdiItem ();
          gdiItem2.Hide = true;
          gdiItem2.PenColor = PenColor;
          gdiItem2.PenWidth = PenWidth;
          gdiItem2.PenPattern = PenPattern;
        }
        // Inner and outer kinds decoded from Type with the same mapping as TypeIn and TypeOut.
        if (gdiItem != null || gdiItem2 != null) {
          TypeFlag typeFlag;
          TypeFlag typeFlag6;
          switch (Type) {
            case TypeFlag.Curve:
            case TypeFlag.StraightCurve:
            case TypeFlag.CornerCurve:
            case TypeFlag.StraightRadiusCurve:
              typeFlag6 = TypeFlag.Curve;
              break;
            case TypeFlag.CurveCorner:
            case TypeFlag.StraightCorner:
            case TypeFlag.Corner:
            case TypeFlag.StraightRadiusCorner:
              typeFlag6 = TypeFlag.Corner;
              break;
            case TypeFlag.CurveStraight:
            case TypeFlag.Straight:
            case TypeFlag.CornerStraight:
              typeFlag6 = TypeFlag.Straight;
              break;
            case TypeFlag.StraightRadius:
              typeFlag6 = TypeFlag.StraightRadius;
              break;
            default:
              typeFlag6 = TypeFlag.Curve;
              break;
          }
          switch (Type) {
            case TypeFlag.Curve:
            case TypeFlag.CurveCorner:
            case TypeFlag.CurveStraight:
              typeFlag = TypeFlag.Curve;
              break;
            case TypeFlag.Straight:
            case TypeFlag.StraightCorner:
            case TypeFlag.StraightCurve:
              typeFlag = TypeFlag.Straight;
              break;
            case TypeFlag.Corner:
            case TypeFlag.CornerStraight:
            case TypeFlag.CornerCurve:
              typeFlag = TypeFlag.Corner;
              break;
            case TypeFlag.StraightRadius:
            case TypeFlag.StraightRadiusCorner:
            case TypeFlag.StraightRadiusCurve:
              typeFlag = TypeFlag.StraightRadius;
              break;
            default:
              typeFlag = TypeFlag.Curve;
              break;
          }
          // The mesh built here comes back through the ref and is reused by the hatch and paint
          // steps.
          AddDrawItemTo (gdiItem, gdiItem2, typeFlag, typeFlag6, Theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, curveRadiusOfInside, curveRadiusOfOutside, ref mesh);
          if (gdiItem != null) {
            drawEntity.AddGdiItem (gdiItem);
          }
          if (gdiItem2 != null) {
            drawEntity.AddGdiItem (gdiItem2);
          }
        }
        // Hatching covers the lower face only when its normal Z is −0.001 or less, the upper face
        // only when its normal Z is 0.001 or more, and always the side mesh.
        if (!NoneShowPart && HatchStyle != 0) {
          if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart) {
            HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle (HatchStyle, HatchPitch);
            if (hatchStyle != null) {
              gdiItem3 = new GdiItem ();
              gdiItem3.Hide = HideShowPart;
              gdiItem3.PenColor = PenColor;
              gdiItem3.PenWidth = (short)GetDrawingHatchPenWidth (hatchStyle, HatchWidth);
              gdiItem3.PenPattern = 1/*PenPatternNo.Cont*/;
              if (!HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001) {
                gdiItem3.AddHatch (shapeOfLower, hatchStyle);
              }
              if (!HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001) {
                gdiItem3.AddHatch (shapeOfUpper, hatchStyle);
              }
              if (mesh == null) {
                TypeFlag typeFlag;
                TypeFlag typeFlag2;
                switch (Type) {
                  case TypeFlag.Curve:
                  case TypeFlag.StraightCurve:
                  case TypeFlag.CornerCurve:
                  case TypeFlag.StraightRadiusCurve:
                    typeFlag2 = TypeFlag.Curve;
                    break;
                  case TypeFlag.CurveCorner:
                  case TypeFlag.StraightCorner:
                  case TypeFlag.Corner:
                  case TypeFlag.StraightRadiusCorner:
                    typeFlag2 = TypeFlag.Corner;
                    break;
                  case TypeFlag.CurveStraight:
                  case TypeFlag.Straight:
                  case TypeFlag.CornerStraight:
                    typeFlag2 = TypeFlag.Straight;
                    break;
                  case TypeFlag.StraightRadius:
                    typeFlag2 = TypeFlag.StraightRadius;
                    break;
                  default:
                    typeFlag2 = TypeFlag.Curve;
                    break;
                }
                switch (Type) {
                  case TypeFlag.Curve:
                  case TypeFlag.CurveCorner:
                  case TypeFlag.CurveStraight:
                    typeFlag = TypeFlag.Curve;
                    break;
                  case TypeFlag.Straight:
                  case TypeFlag.StraightCorner:
                  case TypeFlag.StraightCurve:
                    typeFlag = TypeFlag.Straight;
                    break;
                  case TypeFlag.Corner:
                  case TypeFlag.CornerStraight:
                  case TypeFlag.CornerCurve:
                    typeFlag = TypeFlag.Corner;
                    break;
                  case TypeFlag.StraightRadius:
                  case TypeFlag.StraightRadiusCorner:
                  case TypeFlag.StraightRadiusCurve:
                    typeFlag = TypeFlag.StraightRadius;
                    break;
                  default:
                    typeFlag = TypeFlag.Curve;
                    break;
                }
                bool hideShapeOfUpper = HideShapeOfUpper;
                bool hideShapeOfLower = HideShapeOfLower;
                double theta = Theta;
                // Built only when the line step did not run, with the same default division.
                mesh = CreateMeshSideFace (Calc.DefaultDivideSetting, ref cornerL, ref cornerR, typeFlag, typeFlag2, theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, curveRadiusOfInside, curveRadiusOfOutside, hideShapeOfLower, hideShapeOfUpper);
              }
              gdiItem3.AddHatch (mesh, hatchStyle);
              drawEntity.AddGdiItem (gdiItem3);
            }
          }
        }
        // Paint uses the same facing tests and the same side mesh as hatching.
        if (ShowPaint && !drawEntity.NonePaint) {
          FillItem fillItem = new FillItem ();
          fillItem.PenColor = PenColor;
          fillItem.Alpha = AlphaPaint;
          fillItem.Always = AlwaysPaint;
          if (!HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001) {
            fillItem.AddRectangle (shapeOfLower);
          }
          if (!HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001) {
            fillItem.AddRectangle (shapeOfUpper);
          }
          if (mesh == null) {
            TypeFlag typeFlag;
            TypeFlag typeFlag7;
            switch (Type) {
              case TypeFlag.Curve:
              case TypeFlag.StraightCurve:
              case TypeFlag.CornerCurve:
              case TypeFlag.StraightRadiusCurve:
                typeFlag7 = TypeFlag.Curve;
                break;
              case TypeFlag.CurveCorner:
              case TypeFlag.StraightCorner:
              case TypeFlag.Corner:
              case TypeFlag.StraightRadiusCorner:
                typeFlag7 = TypeFlag.Corner;
                break;
              case TypeFlag.CurveStraight:
              case TypeFlag.Straight:
              case TypeFlag.CornerStraight:
                typeFlag7 = TypeFlag.Straight;
                break;
              case TypeFlag.StraightRadius:
                typeFlag7 = TypeFlag.StraightRadius;
                break;
              default:
                typeFlag7 = TypeFlag.Curve;
                break;
            }
            switch (Type) {
              case TypeFlag.Curve:
              case TypeFlag.CurveCorner:
              case TypeFlag.CurveStraight:
                typeFlag = TypeFlag.Curve;
                break;
              case TypeFlag.Straight:
              case TypeFlag.StraightCorner:
              case TypeFlag.StraightCurve:
                typeFlag = TypeFlag.Straight;
                break;
              case TypeFlag.Corner:
              case TypeFlag.CornerStraight:
              case TypeFlag.CornerCurve:
                typeFlag = TypeFlag.Corner;
                break;
              case TypeFlag.StraightRadius:
              case TypeFlag.StraightRadiusCorner:
              case TypeFlag.StraightRadiusCurve:
                typeFlag = TypeFlag.StraightRadius;
                break;
              default:
                typeFlag = TypeFlag.Curve;
                break;
            }
            bool hideShapeOfUpper = HideShapeOfUpper;
            bool hideShapeOfLower = HideShapeOfLower;
            double theta = Theta;
            mesh = CreateMeshSideFace (Calc.DefaultDivideSetting, ref cornerL, ref cornerR, typeFlag, typeFlag7, theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, curveRadiusOfInside, curveRadiusOfOutside, hideShapeOfLower, hideShapeOfUpper);
          }
          fillItem.AddMesh (mesh);
          drawEntity.AddFillItem (fillItem);
        }
      }
    }

    /// <summary>非表示アイテムの追加</summary>
    public override void AddHiddenItemsToHiddenEntity (HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
      // Builds one hidden entity item holding this part's line and hatch outlines and the meshes
      // used to hide other parts.
      Math.Mesh mesh = null;
      CubeVarious cubeVarious = (CubeVarious)Clone ();
      if (drawingSurface != null) {
        var mat = drawingSurface.TransformMatrix;
        cubeVarious.Rotate (mat);
        cubeVarious.Scale (drawingSurface.TransformScale);
      }
      Math.Rectangle shapeOfLower = cubeVarious.ShapeOfLower;
      Math.Rectangle shapeOfPassLower = cubeVarious.ShapeOfPassLower;
      Math.Rectangle shapeOfPassUpper = cubeVarious.ShapeOfPassUpper;
      Math.Rectangle shapeOfUpper = cubeVarious.ShapeOfUpper;
      Math.Rectangle shapeOfBend = cubeVarious.ShapeOfBend;
      double curveRadiusOfInside = cubeVarious.CurveRadiusOfInside;
      double curveRadiusOfOutside = cubeVarious.CurveRadiusOfOutside;
      HiddenEntityItem hiddenEntityItem = new HiddenEntityItem ();
      hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
      hiddenEntityItem.HiddenLineInItem = true;
      hiddenEntityItem.Insulation = InsulationMesh;
      hiddenEntityItem.CrossLinePenColor = PenColor;
      hiddenEntityItem.CrossLinePenWidth = PenWidth;
      hiddenEntityItem.CrossLinePenPattern = PenPattern;
      // Lines and hatch are prepared only for a visible part that takes part in hidden-line
      // processing, and only before that processing has finished.
      if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine) {
        mesh = null;
        if (!NoneShowPartExceptHatch) {
          HiddenLine hiddenLine = new HiddenLine ();
          hiddenLine.PenColor = PenColor;
          hiddenLine.PenWidth = PenWidth;
          hiddenLine.PenPattern = PenPattern;
          TypeFlag typeFlag;
          TypeFlag typeFlag2;
          switch (Type) {
            case TypeFlag.Curve:
            case TypeFlag.StraightCurve:
            case TypeFlag.CornerCurve:
            case TypeFlag.StraightRadiusCurve:
              typeFlag2 = TypeFlag.Curve;
              break;
            case TypeFlag.CurveCorner:
            case TypeFlag.StraightCorner:
            case TypeFlag.Corner:
            case TypeFlag.StraightRadiusCorner:
              typeFlag2 = TypeFlag.Corner;
              break;
            case TypeFlag.CurveStraight:
            case TypeFlag.Straight:
            case TypeFlag.CornerStraight:
              typeFlag2 = TypeFlag.Straight;
              break;
            case TypeFlag.StraightRadius:
              typeFlag2 = TypeFlag.StraightRadius;
              break;
            default:
              typeFlag2 = TypeFlag.Curve;
              break;
          }
          switch (Type) {
            case TypeFlag.Curve:
            case TypeFlag.CurveCorner:
            case TypeFlag.CurveStraight:
              typeFlag = TypeFlag.Curve;
              break;
            case TypeFlag.Straight:
            case TypeFlag.StraightCorner:
            case TypeFlag.StraightCurve:
              typeFlag = TypeFlag.Straight;
              break;
            case TypeFlag.Corner:
            case TypeFlag.CornerStraight:
            case TypeFlag.CornerCurve:
              typeFlag = TypeFlag.Corner;
              break;
            case TypeFlag.StraightRadius:
            case TypeFlag.StraightRadiusCorner:
            case TypeFlag.StraightRadiusCurve:
              typeFlag = TypeFlag.StraightRadius;
              break;
            default:
              typeFlag = TypeFlag.Curve;
              break;
          }
          // The lines go to a single hidden-line item; the ref returns the side mesh for the hatch
          // step.
          AddDrawItemTo (hiddenLine, null, typeFlag, typeFlag2, Theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, curveRadiusOfInside, curveRadiusOfOutside, ref mesh);
          hiddenEntityItem.HiddenLines.Add (hiddenLine);
        }
        short hatchStyle = HatchStyle;
        if (hatchStyle != 0) {
          float hatchPitch = HatchPitch;
          HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle (hatchStyle, hatchPitch);
          if (hatchStyle2 != null) {
            HiddenLine hiddenLine2 = new HiddenLine ();
            hiddenLine2.PenColor = PenColor;
            hiddenLine2.PenWidth = (short)GetDrawingHatchPenWidth (hatchStyle2, HatchWidth);
            hiddenLine2.PenPattern = 1/*PenPatternNo.Cont*/;
            if (!HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001) {
              hiddenLine2.AddHatch (shapeOfLower, hatchStyle2);
            }
            if (!HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001) {
              hiddenLine2.AddHatch (shapeOfUpper, hatchStyle2);
            }
            if (mesh == null) {
              TypeFlag typeFlag;
              TypeFlag typeFlag3;
              switch (Type) {
                case TypeFlag.Curve:
                case TypeFlag.StraightCurve:
                case TypeFlag.CornerCurve:
                case TypeFlag.StraightRadiusCurve:
                  typeFlag3 = TypeFlag.Curve;
                  break;
                case TypeFlag.CurveCorner:
                case TypeFlag.StraightCorner:
                case TypeFlag.Corner:
                case TypeFlag.StraightRadiusCorner:
                  typeFlag3 = TypeFlag.Corner;
                  break;
                case TypeFlag.CurveStraight:
                case TypeFlag.Straight:
                case TypeFlag.CornerStraight:
                  typeFlag3 = TypeFlag.Straight;
                  break;
                case TypeFlag.StraightRadius:
                  typeFlag3 = TypeFlag.StraightRadius;
                  break;
                default:
                  typeFlag3 = TypeFlag.Curve;
                  break;
              }
              switch (Type) {
                case TypeFlag.Curve:
                case TypeFlag.CurveCorner:
                case TypeFlag.CurveStraight:
                  typeFlag = TypeFlag.Curve;
                  break;
                case TypeFlag.Straight:
                case TypeFlag.StraightCorner:
                case TypeFlag.StraightCurve:
                  typeFlag = TypeFlag.Straight;
                  break;
                case TypeFlag.Corner:
                case TypeFlag.CornerStraight:
                case TypeFlag.CornerCurve:
                  typeFlag = TypeFlag.Corner;
                  break;
                case TypeFlag.StraightRadius:
                case TypeFlag.StraightRadiusCorner:
                case TypeFlag.StraightRadiusCurve:
                  typeFlag = TypeFlag.StraightRadius;
                  break;
                default:
                  typeFlag = TypeFlag.Curve;
                  break;
              }
              bool hideShapeOfUpper = HideShapeOfUpper;
              bool hideShapeOfLower = HideShapeOfLower;
              double theta = Theta;
              // Built with the overload that drops the corner outputs.
              mesh = CreateMeshSideFace (Calc.DefaultDivideSetting, typeFlag, typeFlag3, theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, curveRadiusOfInside, curveRadiusOfOutside, hideShapeOfLower, hideShapeOfUpper);
            }
            hiddenLine2.AddHatch (mesh, hatchStyle2);
            hiddenEntityItem.HiddenLines.Add (hiddenLine2);
          }
        }
      }
      // The mesh with no gap serves every hide and cross-line list below; the same instance is
      // added to each enabled list.
      Math.Mesh mesh3 = CreateHideMesh (drawingSurface, 0.0);
      // Back faces are deleted and vertices purged before the mesh is handed to the lists.
      mesh3.DeleteBackFace ();
      mesh3.PurgeVertex ();
      if (!HL_NoneHideMesh) {
        hiddenEntityItem.HideMeshes.Add (mesh3);
        if (!HL_NoneGapHideMesh) {
          float gap = hiddenEntity.Gap;
          // The enlarged mesh is made only for a positive gap and only when gap meshes are
          // enabled.
          if (gap > 0f) {
            Math.Mesh mesh4 = CreateHideMesh (drawingSurface, gap);
            mesh4.DeleteBackFace ();
            mesh4.PurgeVertex ();
            hiddenEntityItem.GapHideMeshes.Add (mesh4);
          }
        }
      }
      if (!HL_NoneCrossLineMesh) {
        hiddenEntityItem.CrossLineMeshes.Add (mesh3);
      }
      if (!HL_NoneHideMeshInEntity) {
        hiddenEntityItem.HideMeshesInEntity.Add (mesh3);
      }
      if (!HL_NoneCrossLineMeshInEntity) {
        hiddenEntityItem.CrossLineMeshesInEntity.Add (mesh3);
      }
      hiddenEntity.Add (hiddenEntityItem);
    }

    /// <summary>シェイドアイテムの追加</summary>
    public override void AddShadingItemsToShadingEntity (ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
      // Shading geometry is built only for a visible part.
      if (!NoneShowPart && !NoneShowPartExceptHatch && !HideShowPart) {
        ShadingItem shadingItem = new ShadingItem ();
        shadingItem.Color = CGColor;
        shadingItem.AlphaType = ShadingAlphaType;
        // The lower face is added with its normal reversed, the upper face as it is.
        if (!HideShapeOfLower) {
          Math.Rectangle shape = ShapeOfLower;
          shape.Normal.Reverse ();
          shadingItem.AddPrimitive (shape, createSettings.get_CreateEdgeLine (shadingEntity.MaterialType));
        }
        if (!HideShapeOfUpper) {
          Math.Rectangle shape = ShapeOfUpper;
          shadingItem.AddPrimitive (shape, createSettings.get_CreateEdgeLine (shadingEntity.MaterialType));
        }
        // Shading uses its own division setting, so its ring count can differ from the one in the
        // drawing paths.
        DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
        int out_cornerR = 0;
        int out_cornerL = 0;
        Math.Rectangle shapeOfUpper = ShapeOfUpper;
        Math.Rectangle shapeOfPassUpper = ShapeOfPassUpper;
        Math.Rectangle shapeOfBend = ShapeOfBend;
        Math.Rectangle shapeOfPassLower = ShapeOfPassLower;
        TypeFlag type = Type;
        TypeFlag typeOut;
        switch (type) {
          case TypeFlag.Curve:
          case TypeFlag.StraightCurve:
          case TypeFlag.CornerCurve:
          case TypeFlag.StraightRadiusCurve:
            typeOut = TypeFlag.Curve;
            break;
          case TypeFlag.CurveCorner:
          case TypeFlag.StraightCorner:
          case TypeFlag.Corner:
          case TypeFlag.StraightRadiusCorner:
            typeOut = TypeFlag.Corner;
            break;
          case TypeFlag.CurveStraight:
          case TypeFlag.Straight:
          case TypeFlag.CornerStraight:
            typeOut = TypeFlag.Straight;
            break;
          case TypeFlag.StraightRadius:
            typeOut = TypeFlag.StraightRadius;
            break;
          default:
            typeOut = TypeFlag.Curve;
            break;
        }
        TypeFlag typeIn;
        switch (type) {
          case TypeFlag.Curve:
          case TypeFlag.CurveCorner:
          case TypeFlag.CurveStraight:
            typeIn = TypeFlag.Curve;
            break;
          case TypeFlag.Straight:
          case TypeFlag.StraightCorner:
          case TypeFlag.StraightCurve:
            typeIn = TypeFlag.Straight;
            break;
          case TypeFlag.Corner:
          case TypeFlag.CornerStraight:
          case TypeFlag.CornerCurve:
            typeIn = TypeFlag.Corner;
            break;
          case TypeFlag.StraightRadius:
          case TypeFlag.StraightRadiusCorner:
          case TypeFlag.StraightRadiusCurve:
            typeIn = TypeFlag.StraightRadius;
            break;
          default:
            typeIn = TypeFlag.Curve;
            break;
        }
        Math.Mesh mesh = CreateMeshSideFace (divideSetting, ref out_cornerL, ref out_cornerR, typeIn, typeOut, Theta, ShapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, CurveRadiusOfInside, CurveRadiusOfOutside, HideShapeOfLower, HideShapeOfUpper);
        // Index of the first side vertex in the shading item, added to every vertex number below.
        int vertexNum = shadingItem.VertexCount;
        // Eight mesh vertices per ring; an empty mesh gives zero rings and no side geometry.
        int ringCount = mesh.Vertexs.Count / 8;
        if (ringCount > 0) {

          // Each ring gives four triangles of corner, middle and next corner, for i = 2, 4, 6 and
          // 8; the last one wraps to positions 6, 7, 0. Ring k's shading vertices therefore start
          // at vertexNum + 12 × k.
          for (int k = 0; k < ringCount; k++) {
            int polySetIndex = k * 8;
            int triangleOffset = 0;
            int i = 2;
            do {
              int firstPosition = (i - 2) % 8;
              int middlePosition = (i - 1) % 8;
              int lastPosition = i % 8;
              Math.Point v = Math.Point.Empty;
              // Only the lower and upper face rings get a normal, the direction from the opposite
              // midpoint at position (i + 3) mod 8 to this triangle's middle. Example: i = 2 uses
              // midpoints 5 and 1. The other rings pass Point.Empty.
              if (k == 0 || k == 2) {
                v = (mesh.Vertexs[middlePosition + polySetIndex].Point - mesh.Vertexs[(i + 3) % 8 + polySetIndex].Point);
                v = v.UnitVector();
              }
              Math.Point item = mesh.Vertexs[firstPosition + polySetIndex].Point;
              // All three vertices of a triangle get the same normal v.
              shadingItem.AddVertex (item, v);
              Math.Point item2 = mesh.Vertexs[middlePosition + polySetIndex].Point;
              shadingItem.AddVertex (item2, v);
              Math.Point item3 = mesh.Vertexs[lastPosition + polySetIndex].Point;

              shadingItem.AddVertex (item3, v);
              // Lines go to a following ring only while one exists; triangleOffset steps 0, 3, 6
              // and 9 through the ring's triangles.
              if (createSettings.get_CreateEdgeLine (shadingEntity.MaterialType) && k + 1 < ringCount) {
                int vertexNoA = k * 12 + triangleOffset + vertexNum;
                int vertexNoB = 0;
                // Edge lines join each ring to the ring the surface continues into. Ring 1 (lower
                // pass) jumps 3 rings ahead to the first bend ring 4, which is 36 vertices on.
                // Ring 3 (upper pass) jumps to the last ring, ringCount - 1. All other rings join the
                // next ring, 12 vertices on.
                if (k == 1) {
                  vertexNoB = vertexNoA + 36;
                } else if (k == 3) {
                  vertexNoB = (ringCount - 4) * 12 + vertexNoA;
                } else {
                  vertexNoB = vertexNoA + 12;
                }
                shadingItem.AddLine ((short)vertexNoA, (short)vertexNoB);
              }
              i += 2;
              triangleOffset += 3;
            } while (i < 10);
          }

          // Rebuilds which kind is on the left (typeFlag) and which on the right (typeFlag2): for
          // Theta of zero or more the inner kind is left and the outer right, for negative Theta
          // the reverse, matching CreateMeshSideFace.
          if (createSettings.get_CreateEdgeLine (shadingEntity.MaterialType)) {
            double theta = Theta;
            TypeFlag typeFlag;
            TypeFlag out_typeOutFlag;
            if (theta >= 0) {
              type = Type;
              switch (type) {
                case TypeFlag.Curve:
                case TypeFlag.CurveCorner:
                case TypeFlag.CurveStraight:
                  out_typeOutFlag = TypeFlag.Curve;
                  break;
                case TypeFlag.Straight:
                case TypeFlag.StraightCorner:
                case TypeFlag.StraightCurve:
                  out_typeOutFlag = TypeFlag.Straight;
                  break;
                case TypeFlag.Corner:
                case TypeFlag.CornerStraight:
                case TypeFlag.CornerCurve:
                  out_typeOutFlag = TypeFlag.Corner;
                  break;
                case TypeFlag.StraightRadius:
                case TypeFlag.StraightRadiusCorner:
                case TypeFlag.StraightRadiusCurve:
                  out_typeOutFlag = TypeFlag.StraightRadius;
                  break;
                default:
                  out_typeOutFlag = TypeFlag.Curve;
                  break;
              }
              typeFlag = out_typeOutFlag;
            } else {
              type = Type;
              switch (type) {
                case TypeFlag.Curve:
                case TypeFlag.StraightCurve:
                case TypeFlag.CornerCurve:
                case TypeFlag.StraightRadiusCurve:
                  typeIn = TypeFlag.Curve;
                  break;
                case TypeFlag.CurveCorner:
                case TypeFlag.StraightCorner:
                case TypeFlag.Corner:
                case TypeFlag.StraightRadiusCorner:
                  typeIn = TypeFlag.Corner;
                  break;
                case TypeFlag.CurveStraight:
                case TypeFlag.Straight:
                case TypeFlag.CornerStraight:
                  typeIn = TypeFlag.Straight;
                  break;
                case TypeFlag.StraightRadius:
                  typeIn = TypeFlag.StraightRadius;
                  break;
                default:
                  typeIn = TypeFlag.Curve;
                  break;
              }
              typeFlag = typeIn;
            }
            TypeFlag typeFlag2;
            if (theta < 0) {
              switch (type) {
                case TypeFlag.Curve:
                case TypeFlag.CurveCorner:
                case TypeFlag.CurveStraight:
                  typeOut = TypeFlag.Curve;
                  break;
                case TypeFlag.Straight:
                case TypeFlag.StraightCorner:
                case TypeFlag.StraightCurve:
                  typeOut = TypeFlag.Straight;
                  break;
                case TypeFlag.Corner:
                case TypeFlag.CornerStraight:
                case TypeFlag.CornerCurve:
                  typeOut = TypeFlag.Corner;
                  break;
                case TypeFlag.StraightRadius:
                case TypeFlag.StraightRadiusCorner:
                case TypeFlag.StraightRadiusCurve:
                  typeOut = TypeFlag.StraightRadius;
                  break;
                default:
                  typeOut = TypeFlag.Curve;
                  break;
              }
              typeFlag2 = typeOut;
            } else {
              type = Type;
              switch (type) {
                case TypeFlag.Curve:
                case TypeFlag.StraightCurve:
                case TypeFlag.CornerCurve:
                case TypeFlag.StraightRadiusCurve:
                  typeFlag2 = TypeFlag.Curve;
                  break;
                case TypeFlag.CurveCorner:
                case TypeFlag.StraightCorner:
                case TypeFlag.Corner:
                case TypeFlag.StraightRadiusCorner:
                  typeFlag2 = TypeFlag.Corner;
                  break;
                case TypeFlag.CurveStraight:
                case TypeFlag.Straight:
                case TypeFlag.CornerStraight:
                  typeFlag2 = TypeFlag.Straight;
                  break;
                case TypeFlag.StraightRadius:
                  typeFlag2 = TypeFlag.StraightRadius;
                  break;
                default:
                  typeFlag2 = TypeFlag.Curve;
                  break;
              }
            }
            // Straight on both sides with both radii not near zero: lines between ring positions 2
            // and 4 of ring 1 (vertexNum + 15 to + 17) and of ring 3 (vertexNum + 39 to + 41),
            // plus lines at the fixed indices 48 to 56 and 60 to 68, which are positions 0 and 6
            // of rings 4 and 5 when vertexNum is 0.
            if (typeFlag == TypeFlag.Straight && typeFlag2 == TypeFlag.Straight && !Calc.IsNearZero (CurveRadiusOfInside) && !Calc.IsNearZero (CurveRadiusOfOutside)) {
              int num9 = vertexNum + 15;
              shadingItem.AddLine ((short)num9, (short)(num9 + 2));
              int num10 = vertexNum + 39;
              shadingItem.AddLine ((short)num10, (short)(num10 + 2));
              shadingItem.AddLine (48, 56);
              shadingItem.AddLine (60, 68);
            } else {
              // A Straight left side joins positions 2 and 4 on rings 1 and 3; a left corner
              // instead joins them on ring 4 + cornerL. Example: cornerL 2 gives vertexNum + 75 to
              // + 77.
              if (typeFlag == TypeFlag.Straight) {
                int num8 = vertexNum + 15;
                shadingItem.AddLine ((short)num8, (short)(num8 + 2));
                int num7 = vertexNum + 39;
                shadingItem.AddLine ((short)num7, (short)(num7 + 2));
              } else if (0 < out_cornerL) {
                int num12 = out_cornerL * 12 + vertexNum + 51;
                shadingItem.AddLine ((short)num12, (short)(num12 + 2));
              }

              // A Straight right side joins positions 0 and 6 on rings 1 and 3; a right corner
              // joins them on ring 4 + cornerR. Example: cornerR 1 gives vertexNum + 60 to + 68.
              if (typeFlag2 == TypeFlag.Straight) {
                int num11 = vertexNum + 12;
                shadingItem.AddLine ((short)num11, (short)(num11 + 8));
                int num13 = vertexNum + 36;
                shadingItem.AddLine ((short)num13, (short)(num13 + 8));
              } else if (0 < out_cornerR) {
                int num14 = (out_cornerR + 4) * 12 + vertexNum;
                shadingItem.AddLine ((short)num14, (short)(num14 + 8));
              }
            }
          }
          // Each strip call names the first shading vertex of two rings: ring 0 with ring 1, ring
          // 3 with ring 2, ring 1 with the first bend ring 4, and the last ring with ring 3.
          int v4 = vertexNum + 12;
          shadingItem.AddTriangleStrip ((short)vertexNum, (short)v4, 12, 3);
          int v3 = vertexNum + 36;
          shadingItem.AddTriangleStrip ((short)v3, (short)(vertexNum + 24), 12, 3);

          shadingItem.AddTriangleStrip ((short)v4, (short)(vertexNum + 48), 12, 3);
          shadingItem.AddTriangleStrip ((short)(ringCount * 12 + vertexNum - 12), (short)v3, 12, 3);
          // Number of the last ring; further strips join each bend ring to the next. Example: 8
          // rings give lastRing 7 and strips 4 to 5, 5 to 6 and 6 to 7.
          int lastRing = mesh.Vertexs.Count / 8 - 1;
          if (4 < lastRing) {
            int v = vertexNum + 48;
            for (uint stripsLeft = (uint)(lastRing - 4); stripsLeft > 0; stripsLeft--) {
              int nextRingStart = v + 12;
              shadingItem.AddTriangleStrip ((short)v, (short)nextRingStart, 12, 3);
              v = nextRingStart;
            }
          }
        }
        shadingItem.ReCalcNormal (true);
        shadingEntity.Add (shadingItem);
      }
    }

    /// <summary>2D分解</summary>
    public override PrimitiveList Explode2D (Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
      // Turns the solid into 2D primitives in model coordinates: outline lines, hatch and paint,
      // each made through a PrimitiveCreator and exploded in turn with no envelope data. Nothing
      // is produced when Range.Contains3D of the bounding box returns ContainsRes value 2.
      PrimitiveList result = new PrimitiveList ();
      Box boundingBox = GetBoundingBox ();
      if (explode2DSettings.Range.Contains3D (boundingBox) != (Math.Rectangle.ContainsRes)2) {
        Math.Mesh mesh = null;
        int cornerL = 0;
        int cornerR = 0;
        if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly) {
          if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
            if (!NoneShowPartExceptHatch) {
              PrimitiveCreator lineCreator = new PrimitiveCreator ();
              lineCreator.PenColor = PenColor;
              lineCreator.PenWidth = PenWidth;
              lineCreator.PenPattern = PenPattern;
              Math.Mesh sideFaceMesh = null;
              // The side mesh built here stays in sideFaceMesh, so the hatch step below builds its
              // own.
              AddDrawItemTo (lineCreator, null, TypeIn, TypeOut, Theta, ShapeOfLower, ShapeOfPassLower, ShapeOfBend, ShapeOfPassUpper, ShapeOfUpper, CurveRadiusOfInside, CurveRadiusOfOutside, ref sideFaceMesh);
              // Each line primitive takes this part's hidden-line setting before it is exploded.
              foreach (Primitive primitive in lineCreator.List) {
                primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                result.AddRange (primitive.Explode2D (explode2DSettings, null));
              }
            }
            short hatchStyleNo = HatchStyle;
            if (hatchStyleNo != 0) {
              HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle (hatchStyleNo, HatchPitch);
              if (hatchStyle != null) {
                PrimitiveCreator hatchCreator = new PrimitiveCreator ();
                hatchCreator.PenColor = PenColor;
                hatchCreator.PenWidth = (short)GetDrawingHatchPenWidth (hatchStyle, HatchWidth);
                hatchCreator.PenPattern = 1/*PenPatternNo.Cont*/;
                if (!HideShapeOfLower && ShapeOfLower.Normal.Z <= -0.001) {
                  hatchCreator.AddHatch (ShapeOfLower, hatchStyle);
                }
                if (!HideShapeOfUpper) {
                  Math.Rectangle shapeOfUpper = ShapeOfUpper;
                  if (shapeOfUpper.Normal.Z >= 0.001) {
                    hatchCreator.AddHatch (shapeOfUpper, hatchStyle);
                  }
                }
                if (mesh == null) {
                  mesh = CreateMeshSideFace (Calc.DefaultDivideSetting, ref cornerL, ref cornerR, TypeIn, TypeOut, Theta, ShapeOfLower, ShapeOfPassLower, ShapeOfBend, ShapeOfPassUpper, ShapeOfUpper, CurveRadiusOfInside, CurveRadiusOfOutside, HideShapeOfLower, HideShapeOfUpper);
                }
                hatchCreator.AddHatch (mesh, hatchStyle);
                foreach (Primitive primitive in hatchCreator.List) {
                  primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                  result.AddRange (primitive.Explode2D (explode2DSettings, null));
                }
              }
            }
          }
        }
        // Paint is made when ShowPaint is set and paint is either not suppressed or marked always,
        // except that always-painted parts are skipped in paint-only runs.
        if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint)) {
          PrimitiveCreator paintCreator = new PrimitiveCreator ();
          paintCreator.PenColor = PenColor;
          paintCreator.AlphaPaint = AlphaPaint;
          paintCreator.AlwaysPaint = AlwaysPaint;
          if (!HideShapeOfLower && ShapeOfLower.Normal.Z <= -0.001) {
            paintCreator.AddPaint (ShapeOfLower);
          }
          if (!HideShapeOfUpper) {
            Math.Rectangle shapeOfUpper = ShapeOfUpper;
            if (shapeOfUpper.Normal.Z >= 0.001) {
              paintCreator.AddPaint (shapeOfUpper);
            }
          }
          if (mesh == null) {
            mesh = CreateMeshSideFace (Calc.DefaultDivideSetting, ref cornerL, ref cornerR, TypeIn, TypeOut, Theta, ShapeOfLower, ShapeOfPassLower, ShapeOfBend, ShapeOfPassUpper, ShapeOfUpper, CurveRadiusOfInside, CurveRadiusOfOutside, HideShapeOfLower, HideShapeOfUpper);
          }
          if (mesh != null) {
            paintCreator.AddPaint (mesh);
          }
          foreach (Primitive primitive in paintCreator.List) {
            result.AddRange (primitive.Explode2D (explode2DSettings, null));
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Adds snap points and lines: centre and corners of the lower, upper and both pass faces,
    /// points at the four bend corners, a point derived from Theta, the bend pivot, the outlines of
    /// the lower and upper faces, and lines joining the corners of successive mesh rings.
    /// </summary>
    public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface) {
      Math.Rectangle shapeOfLower = ShapeOfLower;
      Math.Rectangle shapeOfUpper = ShapeOfUpper;
      Math.Rectangle shapeOfPassLower = ShapeOfPassLower;
      Math.Rectangle shapeOfPassUpper = ShapeOfPassUpper;
      Math.Rectangle shapeOfBend = ShapeOfBend;
      // Points are in model coordinates; drawingSurface is passed along with each one.
      searchPoints.AddPrimitivePoint(shapeOfLower.Center, drawingSurface);
      for (int j = 0; j < 4; j++) {
        searchPoints.AddPrimitivePoint(shapeOfLower.get_Edge(j), drawingSurface);
      }
      searchPoints.AddPrimitivePoint(shapeOfUpper.Center, drawingSurface);
      for (int j = 0; j < 4; j++)
      {
        searchPoints.AddPrimitivePoint((shapeOfUpper).get_Edge(j), drawingSurface);
      }
      searchPoints.AddPrimitivePoint(shapeOfPassLower.Center, drawingSurface);
      for (int j = 0; j < 4; j++)
      {
        searchPoints.AddPrimitivePoint((shapeOfPassLower).get_Edge(j), drawingSurface);
      }
      searchPoints.AddPrimitivePoint(shapeOfPassUpper.Center, drawingSurface);
      for (int j = 0; j < 4; j++)
      {
        searchPoints.AddPrimitivePoint((shapeOfPassUpper).get_Edge(j), drawingSurface);
      }

      // Plane coordinates from ToPlane with the lower pass YVector and Vector, used only for the
      // XY distances that set the weights.
      ValleLia.Math.Matrix mat = ValleLia.Math.Matrix.ToPlane(shapeOfPassLower.YVector, shapeOfPassLower.Vector);

      // Share of the left bend path that lies before the bend corner. Example: 30 from the lower
      // pass corner and 70 on to the upper pass corner give 0.3, so the point takes the Bottom
      // point 0.3 of the way from the lower to the upper pass face along YVector, and the bend
      // corner's position along Vector and Normal.
      double weightBottom = (shapeOfPassLower.Left * mat).DistanceXY(shapeOfBend.Left * mat) / ((shapeOfPassUpper.Left * mat).DistanceXY(shapeOfBend.Left * mat) + (shapeOfPassLower.Left * mat).DistanceXY(shapeOfBend.Left * mat));
      Math.Point source = (shapeOfPassLower.YVector * Math.Point.Valvavan(shapeOfPassLower.Bottom + ((shapeOfPassUpper.Bottom - shapeOfPassLower.Bottom) * weightBottom), shapeOfPassLower.YVector));
      double y = Math.Point.Valvavan((shapeOfBend.Left), shapeOfPassLower.Vector);
      double x = Math.Point.Valvavan(shapeOfBend.Left, shapeOfPassLower.Normal);
      Math.Point point = shapeOfPassLower.Normal*x;
      Math.Point point2 = shapeOfPassLower.Vector * y;
      Math.Point item = point2 + source+point;
      searchPoints.AddPrimitivePoint(item, drawingSurface);

      // Same weight as the bottom point, applied to the Top points of the pass faces.
      double weightTop = (shapeOfPassLower.Left * mat).DistanceXY(shapeOfBend.Left * mat) / ((shapeOfPassUpper.Left * mat).DistanceXY(shapeOfBend.Left * mat) + (shapeOfPassLower.Left * mat).DistanceXY(shapeOfBend.Left * mat));
      Math.Point source2 = (shapeOfPassLower.YVector * Math.Point.Valvavan(shapeOfPassLower.Top + ((shapeOfPassUpper.Top - shapeOfPassLower.Top) * weightTop), shapeOfPassLower.YVector));
      double yTop = Math.Point.Valvavan((shapeOfBend.Left), shapeOfPassLower.Vector);
      double xTop = Math.Point.Valvavan(shapeOfBend.Left, shapeOfPassLower.Normal);
      Math.Point point3 = shapeOfPassLower.Normal * xTop;
      Math.Point point4 = shapeOfPassLower.Vector * yTop;
      Math.Point item2 = point4 + source2 + point3;
      searchPoints.AddPrimitivePoint(item2, drawingSurface);

      // The same two points for the right bend corner.
      double weightBottomRight = (shapeOfPassLower.Right * mat).DistanceXY(shapeOfBend.Right * mat) / ((shapeOfPassUpper.Right * mat).DistanceXY(shapeOfBend.Right * mat) + (shapeOfPassLower.Right * mat).DistanceXY(shapeOfBend.Right * mat));
      Math.Point source3 = (shapeOfPassLower.YVector * Math.Point.Valvavan(shapeOfPassLower.Bottom + ((shapeOfPassUpper.Bottom - shapeOfPassLower.Bottom) * weightBottomRight), shapeOfPassLower.YVector));
      double yBottomRight = Math.Point.Valvavan((shapeOfBend.Right), shapeOfPassLower.Vector);
      double xBottomRight = Math.Point.Valvavan(shapeOfBend.Right, shapeOfPassLower.Normal);
      Math.Point point5 = shapeOfPassLower.Normal * xBottomRight;
      Math.Point point6 = shapeOfPassLower.Vector * yBottomRight;
      Math.Point item3 = point6 + source3 + point5;
      searchPoints.AddPrimitivePoint(item3, drawingSurface);

      double weightTopRight = (shapeOfPassLower.Right * mat).DistanceXY(shapeOfBend.Right * mat) / ((shapeOfPassUpper.Right * mat).DistanceXY(shapeOfBend.Right * mat) + (shapeOfPassLower.Right * mat).DistanceXY(shapeOfBend.Right * mat));
      Math.Point source4 = (shapeOfPassLower.YVector * Math.Point.Valvavan(shapeOfPassLower.Top + ((shapeOfPassUpper.Top - shapeOfPassLower.Top) * weightTopRight), shapeOfPassLower.YVector));
      double yTopRight = Math.Point.Valvavan((shapeOfBend.Right), shapeOfPassLower.Vector);
      double xTopRight = Math.Point.Valvavan(shapeOfBend.Right, shapeOfPassLower.Normal);
      Math.Point point7 = shapeOfPassLower.Normal * xTopRight;
      Math.Point point8 = shapeOfPassLower.Vector * yTopRight;
      Math.Point item4 = point8 + source4 + point7;
      searchPoints.AddPrimitivePoint(item4, drawingSurface);

      // Only from 5 degrees of tilt either way, which keeps tan(Theta / 2) away from zero. The
      // point lies DeflectionOfLower / tan(Theta / 2) back along the lower vector from the lower
      // pass centre. Example: Theta 90 and DeflectionOfLower 10 give a shift of 10.
      if (System.Math.Abs(Theta) >= 5.0) {
        Math.Point point9 = shapeOfPassLower.Center;
        double deflectionOfLower = DeflectionOfLower;
        double deflectionShift = (deflectionOfLower / System.Math.Tan(Angle.ToRadian (Theta * 0.5)));
        Math.Point iVC = shapeOfLower.Vector * deflectionShift;
        point9 -= iVC;
        searchPoints.AddPrimitivePoint(point9, drawingSurface);
      }
      // The bend pivot, the same point as the centre of ShapeOfTheta, offered for tilts up to 90
      // degrees either way.
      if (System.Math.Abs(Theta) <= 90.0) {
        Math.Point iVC2 = shapeOfLower.YVector * (OffsetOfYVector * 0.5);
        Math.Point iVC3 = shapeOfLower.Normal * (StraightOfLower + DeflectionOfLower);
        Math.Point item5 = shapeOfLower.Center + iVC3 + iVC2;
        searchPoints.AddPrimitivePoint(item5, drawingSurface);
      }
      // Outlines of the lower and upper faces only; the pass faces add points but no outlines
      // here.
      for (int j = 0; j < 4; j++)
      {
        searchPoints.AddPrimitiveLine((shapeOfLower).get_EdgeLine(j), drawingSurface);
      }
      for (int j = 0; j < 4; j++)
      {
        searchPoints.AddPrimitiveLine((shapeOfUpper).get_EdgeLine(j), drawingSurface);
      }

      PointArray pointArray = new PointArray ();
      int cornerR = 0;
      int cornerL = 0;

      Math.Rectangle shapeOfUpper2 = ShapeOfUpper;
      Math.Rectangle shapeOfPassUpper2 = ShapeOfPassUpper;
      Math.Rectangle shapeOfBend2 = ShapeOfBend;
      Math.Rectangle shapeOfPassLower2 = ShapeOfPassLower;
      TypeFlag type = Type;
      TypeFlag typeOut;
      switch (type) {
        case TypeFlag.Curve:
        case TypeFlag.StraightCurve:
        case TypeFlag.CornerCurve:
        case TypeFlag.StraightRadiusCurve:
          typeOut = TypeFlag.Curve;
          break;
        case TypeFlag.CurveCorner:
        case TypeFlag.StraightCorner:
        case TypeFlag.Corner:
        case TypeFlag.StraightRadiusCorner:
          typeOut = TypeFlag.Corner;
          break;
        case TypeFlag.CurveStraight:
        case TypeFlag.Straight:
        case TypeFlag.CornerStraight:
          typeOut = TypeFlag.Straight;
          break;
        case TypeFlag.StraightRadius:
          typeOut = TypeFlag.StraightRadius;
          break;
        default:
          typeOut = TypeFlag.Curve;
          break;
      }
      TypeFlag typeIn;
      switch (type) {
        case TypeFlag.Curve:
        case TypeFlag.CurveCorner:
        case TypeFlag.CurveStraight:
          typeIn = TypeFlag.Curve;
          break;
        case TypeFlag.Straight:
        case TypeFlag.StraightCorner:
        case TypeFlag.StraightCurve:
          typeIn = TypeFlag.Straight;
          break;
        case TypeFlag.Corner:
        case TypeFlag.CornerStraight:
        case TypeFlag.CornerCurve:
          typeIn = TypeFlag.Corner;
          break;
        case TypeFlag.StraightRadius:
        case TypeFlag.StraightRadiusCorner:
        case TypeFlag.StraightRadiusCurve:
          typeIn = TypeFlag.StraightRadius;
          break;
        default:
          typeIn = TypeFlag.Curve;
          break;
      }
      // Built with the shading division so the points follow the same ring layout as the shading
      // item.
      Math.Mesh mesh = CreateMeshSideFace(Application.ShadingSettings.DivideSetting, ref cornerL, ref cornerR, typeIn, typeOut, Theta, ShapeOfLower, shapeOfPassLower2, shapeOfBend2, shapeOfPassUpper2, shapeOfUpper2, CurveRadiusOfInside, CurveRadiusOfOutside, HideShapeOfLower, HideShapeOfUpper);

      int ringCount = mesh.Vertexs.Count / 8;
      if (ringCount > 0)
      {

        // Copies the shading triangle order into pointArray, 12 points per ring, so the index
        // rules of the shading edge lines apply here unchanged.
        for (int k = 0; k < ringCount; k++)
        {
          int ringStart = k * 8;
          int i = 2;
          do
          {
            int firstPosition = (i - 2) % 8;
            int middlePosition = (i - 1) % 8;
            int lastPosition = i % 8;
            Math.Point item6 = mesh.Vertexs[firstPosition + ringStart].Point;
            pointArray.Add(item6);
            Math.Point item7 = mesh.Vertexs[middlePosition + ringStart].Point;
            pointArray.Add(item7);
            Math.Point item8 = mesh.Vertexs[lastPosition + ringStart].Point;
            pointArray.Add(item8);
            i += 2;
          } while (i < 10);
        }
        for (int a = 0; a < ringCount; a++)
        {
          // Offsets 0, 3, 6 and 9 are the first points of a ring's four triangles, that is ring
          // positions 0, 2, 4 and 6.
          for (int pointOffset = 0; pointOffset < 12; pointOffset += 3)
          {
            if (a + 1 < ringCount)
            {
              int vertexNoA = a * 12 + pointOffset;
              int vertexNoB = 0;
              // Same ring jumps as the shading edge lines: ring 1 to ring 4, ring 3 to the last
              // ring, any other ring to the next.
              if (a == 1)
              {
                vertexNoB = vertexNoA + 36;
              }
              else if (a == 3)
              {
                vertexNoB = (ringCount - 4) * 12 + vertexNoA;
              }
              else
              {
                vertexNoB = vertexNoA + 12;
              }
              Math.Point v2 = pointArray[vertexNoB];
              Math.Point v = pointArray[vertexNoA];
              searchPoints.AddPrimitiveLine(v, v2, drawingSurface);
            }
          }
        }
      }
    }

    /// <summary>図形移動</summary>
    public override void Move (Math.Point vector) {
      // 座標系の中心位置(拾い点位置)を移動
      ShapeOfLower.Move (vector);
    }

    /// <summary>図形回転</summary>
    public override void Rotate (Math.Matrix mat) {
      // 座標系の中心位置(拾い点位置)と方向を回転
      ShapeOfLower.Rotate (mat);
    }

    /// <summary>図形拡大縮小</summary>
    public override void Scale (double scale) {
      // 面の大きさを換算
      ShapeOfLower.Scale (scale);
      // Theta and the face axes are left alone; only lengths scale, and the radii keep their sign.
      WidthOfUpper = WidthOfUpper * scale;
      HeightOfUpper = HeightOfUpper * scale;
      OffsetOfYVector = OffsetOfYVector * scale;
      DeflectionOfLower = DeflectionOfLower * scale;
      DeflectionOfUpper = DeflectionOfUpper * scale;
      StraightOfLower = StraightOfLower * scale;
      StraightOfUpper = StraightOfUpper * scale;
      CurveRadiusOfInside = CurveRadiusOfInside * scale;
      CurveRadiusOfOutside = CurveRadiusOfOutside * scale;
    }

    /// <summary>図形反転</summary>
    public override void Reverse ([MarshalAs(UnmanagedType.U1)] bool x,[MarshalAs(UnmanagedType.U1)] bool y,[MarshalAs(UnmanagedType.U1)] bool z) {
      // 座標系の中心位置を与え法線方向と接線方向を反転
      ShapeOfLower.Reverse (x, y, z);
      // Counts the mirrored axes; an odd count flips which side OffsetOfYVector points to.
      // Example: x and y together cancel out, x alone negates it.
      bool isOddMirror = false;
      isOddMirror = x;
      if (y) {
        isOddMirror = !isOddMirror;
      }
      if (z) {
        isOddMirror = !isOddMirror;
      }
      if (isOddMirror) {
        OffsetOfYVector = -OffsetOfYVector;
      }
    }

    /// <summary>包絡直方体の取得</summary>
    public override ValleLia.Math.Box GetBoundingBox () {
      // Gathers the corners of the lower and upper faces in coordinates of ToPlane(normal, vector)
      // and keeps them in three lists sorted by X, Y and Z; each extent is taken from the first
      // and last entry of its list.
      Math.Matrix mat = ValleLia.Math.Matrix.ToPlane(ShapeOfLower.Normal, ShapeOfLower.Vector);
      PointArray pointArray = new PointArray ();
      PointArray pointArrayY = new PointArray ();
      PointArray pointArrayZ = new PointArray ();
      int polySetIndex = 0;
      /* 2D変換 */
      do {
        Math.Point item2 = (ShapeOfLower.get_Edge (polySetIndex) * mat);
        pointArray.AddXSort (item2);
        pointArrayY.AddYSort (item2);
        pointArrayZ.AddZSort (item2);
        ValleLia.Math.Rectangle shape = ShapeOfUpper;
        item2 = (shape.get_Edge (polySetIndex) * mat);
        pointArray.AddXSort (item2);
        pointArrayY.AddYSort (item2);
        pointArrayZ.AddZSort (item2);
        polySetIndex++;
      } while (polySetIndex < 4);

      double theta = Theta;
      // For tilts beyond 90 degrees either way, the end points from GetCrossPoint on the right and
      // left corner normal lines of the two faces, each drawn 100 long, also go into the Z list.
      if (theta > 90.0 || theta < -90.0) {
        Math.Line line = new Math.Line ();
        Math.Line line2 = new Math.Line ();
        line2 = new Math.Line (ShapeOfLower.Right, ShapeOfLower.Right + (ShapeOfLower.Normal * 100.0));
        if (line2.GetCrossPoint (ShapeOfUpper.Right, ShapeOfUpper.Right + (ShapeOfUpper.Normal * 100.0), ref line)) {
          Math.Point item3 = line.S * mat;
          pointArrayZ.AddZSort (item3);
          item3 = line.E * mat;
          pointArrayZ.AddZSort (item3);
        }
        line2 = new Math.Line (ShapeOfLower.Left, ShapeOfLower.Left + (ShapeOfLower.Normal * 100.0));
        if (line2.GetCrossPoint (ShapeOfUpper.Left, ShapeOfUpper.Left + (ShapeOfUpper.Normal * 100.0), ref line)) {
          Math.Point item3 = line.S * mat;
          pointArrayZ.AddZSort (item3);
          item3 = line.E * mat;
          pointArrayZ.AddZSort (item3);
        }

      }

      Box result = new Box ();
      result.Normal = ShapeOfLower.Normal;
      result.Vector = ShapeOfLower.Vector;
      Math.Point bigPoint = pointArray[0];
      Math.Point smallPoint = pointArray[pointArray.Count - 1];
      result.Width = System.Math.Abs (bigPoint.X - smallPoint.X);
      Math.Point bigPointY = pointArrayY[0];
      Math.Point smallPointY = pointArrayY[pointArrayY.Count - 1];
      result.Height = System.Math.Abs (bigPointY.Y - smallPointY.Y);
      Math.Point bigPointZ = pointArrayZ[0];
      Math.Point smallPointZ = pointArrayZ[pointArrayZ.Count - 1];
      result.Depth = System.Math.Abs (bigPointZ.Z - smallPointZ.Z);
      // The centre starts at lower edge 3, moves along the normal to the first Z entry, then along
      // Vector by half of each X extreme's offset from that edge, which lands midway between the
      // extremes; Y follows the same rule. Example: edge X 0 with extremes 10 and −30 moves it by
      // (10 − 30) / 2 = −10.
      result.Center = ShapeOfLower.get_Edge (3);
      Math.Point point3 = result.Center * mat;
      Math.Point point4 = pointArrayZ[0];
      result.Center += ShapeOfLower.Normal * (point4.Z - point3.Z);
      Math.Point item = pointArray[0];
      double x = point3.X;
      result.Center += ShapeOfLower.Vector * ((item.X - x) * 0.5);
      Math.Point item4 = pointArray[pointArray.Count - 1];
      result.Center += ShapeOfLower.Vector * ((item4.X - x) * 0.5);
      Math.Point item5 = pointArrayY[0];
      Math.Point yVector = ShapeOfLower.YVector;
      double y = point3.Y;
      result.Center += yVector * ((item5.Y - y) * 0.5);
      Math.Point item6 = pointArrayY[pointArrayY.Count - 1];
      result.Center += ShapeOfLower.YVector * ((item6.Y - y) * 0.5);
      return result;
    }

    /// <summary>パラメータ取得</summary>
    public override void GetParameter (string targetName, SettingsProvider parameter) {
      // Publishes every stored field; the lower face size uses the names StartWidth and
      // StartHeight rather than the Width and Height that Read and Write use, and the hide flags
      // go out as separate booleans rather than packed bits.
      parameter.SetValue(targetName + "PenColor", PenColor);
      parameter.SetValue(targetName + "PenWidth", PenWidth);
      parameter.SetValue(targetName + "PenPattern", PenPattern);
      parameter.SetValue(targetName + "HatchStyle", HatchStyle);
      parameter.SetValue(targetName + "HatchPitch", HatchPitch);
      parameter.SetValue(targetName + "HatchWidth", HatchWidth);
      parameter.SetValue(targetName + "CGColor", CGColor);
      parameter.SetValue<TypeFlag>(targetName + "Type", Type);
      parameter.SetValue(targetName + "Center", ShapeOfLower.Center);
      parameter.SetValue(targetName + "Normal", ShapeOfLower.Normal);
      parameter.SetValue(targetName + "Vector", ShapeOfLower.Vector);
      double width = ShapeOfLower.Width;
      parameter.SetValue(targetName + "StartWidth", width);
      double height = ShapeOfLower.Height;
      parameter.SetValue(targetName + "StartHeight", height);
      double widthOfUpper = WidthOfUpper;
      parameter.SetValue(targetName + "WidthOfUpper", widthOfUpper);
      double heightOfUpper = HeightOfUpper;
      parameter.SetValue(targetName + "HeightOfUpper", heightOfUpper);
      double offsetOfYVector = OffsetOfYVector;
      parameter.SetValue(targetName + "OffsetOfYVector", offsetOfYVector);
      double theta = Theta;
      parameter.SetValue(targetName + "Theta", theta);
      double deflectionOfLower = DeflectionOfLower;
      parameter.SetValue(targetName + "DeflectionOfLower", deflectionOfLower);
      double deflectionOfUpper = DeflectionOfUpper;
      parameter.SetValue(targetName + "DeflectionOfUpper", deflectionOfUpper);
      double straightOfLower = StraightOfLower;
      parameter.SetValue(targetName + "StraightOfLower", straightOfLower);
      double straightOfUpper = StraightOfUpper;
      parameter.SetValue(targetName + "StraightOfUpper", straightOfUpper);
      bool hideShapeOfLower = HideShapeOfLower;
      parameter.SetValue(targetName + "HideShapeOfLower", hideShapeOfLower);
      bool hideShapeOfUpper = HideShapeOfUpper;
      parameter.SetValue(targetName + "HideShapeOfUpper", hideShapeOfUpper);
      double curveRadiusOfInside = CurveRadiusOfInside;
      parameter.SetValue(targetName + "CurveRadiusOfInside", curveRadiusOfInside);
      double curveRadiusOfOutside = CurveRadiusOfOutside;
      parameter.SetValue(targetName + "CurveRadiusOfOutside", curveRadiusOfOutside);
    }

    /// <summary>パラメータ設定</summary>
    public override void SetParameter (string targetName, SettingsProvider parameter) {
      // Reads back the names GetParameter publishes, into the same fields.
      parameter.GetValue (targetName + "PenColor", ref PenColor);
      parameter.GetValue (targetName + "PenWidth", ref PenWidth);
      parameter.GetValue (targetName + "PenPattern", ref PenPattern);
      parameter.GetValue (targetName + "HatchStyle", ref HatchStyle);
      parameter.GetValue (targetName + "HatchPitch", ref HatchPitch);
      parameter.GetValue (targetName + "HatchWidth", ref HatchWidth);
      parameter.GetValue (targetName + "CGColor", ref CGColor);
      parameter.GetValue (targetName + "Type", ref Type);
      parameter.GetValue (targetName + "Center", ref ShapeOfLower.Center);
      parameter.GetValue (targetName + "Normal", ref ShapeOfLower.Normal);
      parameter.GetValue (targetName + "Vector", ref ShapeOfLower.Vector);
      parameter.GetValue (targetName + "StartWidth", ref ShapeOfLower.Width);
      parameter.GetValue (targetName + "StartHeight", ref ShapeOfLower.Height);
      parameter.GetValue (targetName + "WidthOfUpper", ref WidthOfUpper);
      parameter.GetValue (targetName + "HeightOfUpper", ref HeightOfUpper);
      parameter.GetValue (targetName + "OffsetOfYVector", ref OffsetOfYVector);
      parameter.GetValue (targetName + "Theta", ref Theta);
      parameter.GetValue (targetName + "DeflectionOfLower", ref DeflectionOfLower);
      parameter.GetValue (targetName + "DeflectionOfUpper", ref DeflectionOfUpper);
      parameter.GetValue (targetName + "StraightOfLower", ref StraightOfLower);
      parameter.GetValue (targetName + "StraightOfUpper", ref StraightOfUpper);
      parameter.GetValue (targetName + "HideShapeOfLower", ref HideShapeOfLower);
      parameter.GetValue (targetName + "HideShapeOfUpper", ref HideShapeOfUpper);
      parameter.GetValue (targetName + "CurveRadiusOfInside", ref CurveRadiusOfInside);
      parameter.GetValue (targetName + "CurveRadiusOfOutside", ref CurveRadiusOfOutside);
    }

    /// <summary>点パラメータ取得(パラメトリック用)</summary>
    public override void GetParametricPointParameter (string targetName, SettingsProvider parameter) {
      // Only the lower centre is offered as the point parameter, the same point GetBasePoint
      // returns.
      parameter.SetValue(targetName + "Center", ShapeOfLower.Center);
    }

    /// <summary>軸パラメータ取得(パラメトリック用)</summary>
    public override void GetParametricAxisParameter (Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter) {
      // The lower face's three axes; GetNearAxis picks which of them matches the requested axis,
      // and each case publishes the lengths measured along that axis.
      Math.Point[] vectorAxis = new Math.Point[]
      {
        ShapeOfLower.Vector,
        ShapeOfLower.YVector,
        ShapeOfLower.Normal,
      };
      switch (GetNearAxis (axis, vectorBaseAxis, vectorAxis)) {
        // Along the width: both widths, the upper deflection and straight length, and both radii.
        case Primitive.ParameterAxis.X:
          {
            double startWidth = ShapeOfLower.Width;
            parameter.SetValue(targetName + "StartWidth", startWidth);
            double widthOfUpper = WidthOfUpper;
            parameter.SetValue(targetName + "WidthOfUpper", widthOfUpper);
            double deflectionOfUpper = DeflectionOfUpper;
            parameter.SetValue(targetName + "DeflectionOfUpper", deflectionOfUpper);
            double straightOfUpper = StraightOfUpper;
            parameter.SetValue(targetName + "StraightOfUpper", straightOfUpper);
            double curveRadiusOfInside = CurveRadiusOfInside;
            parameter.SetValue(targetName + "CurveRadiusOfInside", curveRadiusOfInside);
            double curveRadiusOfOutside = CurveRadiusOfOutside;
            parameter.SetValue(targetName + "CurveRadiusOfOutside", curveRadiusOfOutside);
            break;
          }
        case Primitive.ParameterAxis.Y:
          {
            double startHeight = ShapeOfLower.Height;
            parameter.SetValue(targetName + "StartHeight", startHeight);
            double heightOfUpper = HeightOfUpper;
            parameter.SetValue(targetName + "HeightOfUpper", heightOfUpper);
            double offsetOfYVector = OffsetOfYVector;
            parameter.SetValue(targetName + "OffsetOfYVector", offsetOfYVector);
            break;
          }
        // Along the normal: the lower deflection and the lower straight length.
        case Primitive.ParameterAxis.Z:
          {
            double deflectionOfLower = DeflectionOfLower;
            parameter.SetValue(targetName + "DeflectionOfLower", deflectionOfLower);
            double straightOfLower = StraightOfLower;
            parameter.SetValue(targetName + "StraightOfLower", straightOfLower);
            break;
          }
      }
    }

    /// <summary>要素のペン色を取得</summary>
    public override short GetPenColor () {
      return PenColor;
    }
    /// <summary>要素のペン幅を取得</summary>
    public override short GetPenWidth () {
      return PenWidth;
    }
    /// <summary>要素のペンパターンを取得</summary>
    public override short GetPenPattern () {
      return PenPattern;
    }
    /// <summary>要素のハッチング形状を取得</summary>
    public override short GetHatchStyle () {
      return HatchStyle;
    }
    /// <summary>要素のハッチングピッチを取得</summary>
    public override float GetHatchPitch () {
      return HatchPitch;
    }
    /// <summary>要素のハッチング線幅を取得</summary>
    public override short GetHatchWidth () {
      return HatchWidth;
    }
    /// <summary>要素の陰影色を取得</summary>
    public override uint GetCGColor () {
      return CGColor;
    }
    /// <summary>要素のペン色を設定</summary>
    public override void SetPenColor (short penColor) {
      PenColor = penColor;
    }
    /// <summary>要素のペン幅を設定</summary>
    public override void SetPenWidth (short penWidth) {
      PenWidth = penWidth;
    }
    /// <summary>要素のペンパターンを設定</summary>
    public override void SetPenPattern (short penPattern) {
      PenPattern = penPattern;
    }
    /// <summary>要素のハッチング形状を設定</summary>
    public override void SetHatchStyle (short hatchStyle) {
      HatchStyle = hatchStyle;
    }
    /// <summary>要素のハッチングピッチを設定</summary>
    public override void SetHatchPitch (float hatchPitch) {
      HatchPitch = hatchPitch;
    }
    /// <summary>要素のハッチング線幅を設定</summary>
    public override void SetHatchWidth (short hatchWidth) {
      HatchWidth = hatchWidth;
    }
    /// <summary>要素の陰影色を設定</summary>
    public override void SetCGColor (uint cgColor) {
      CGColor = cgColor;
    }
    /// <summary>IfcSurfaceModelシェイプかを判定</summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsIfcSurfaceModelShape () {
      // True when any side of either face is under 0.1.
      if (ShapeOfLower.Width < 0.1 || ShapeOfLower.Height < 0.1 || WidthOfUpper < 0.1 || HeightOfUpper < 0.1) {
        return true;
      }
      return false;
    }
    /// <summary>アイテムのベースポイントを取得</summary>
    public override Math.Point GetBasePoint () {
      return ShapeOfLower.Center;
    }

    /// <summary>プリミティブが近いかの判定</summary>
    [return: MarshalAs (UnmanagedType.U1)]
    public override bool IsNear (Primitive primitive, double epsilon) {
      // プリミティブが違う
      if (primitive is CubeVarious == false) {
        return false;
      }
      CubeVarious cubeVarious = primitive as CubeVarious;
      // タイプが違う
      if (Type != cubeVarious.Type) {
        return false;
      }
      // 下の面が違う
      if (!ShapeOfLower.IsNear (cubeVarious.ShapeOfLower, 0.001)) {
        // The lower face is compared with a fixed tolerance of 0.001, the scalar fields with
        // epsilon.
        return false;
      }
      // 上面の幅が微小誤差以上に違う
      if (!Math.Calc.IsNearValue (WidthOfUpper, cubeVarious.WidthOfUpper, epsilon)) {
        return false;
      }
      // 上面の高さが微小誤差以上に違う
      if (!Math.Calc.IsNearValue (HeightOfUpper, cubeVarious.HeightOfUpper, epsilon)) {
        return false;
      }
      // Y方向の面ズレが微小誤差以上に違う
      if (!Math.Calc.IsNearValue (OffsetOfYVector, cubeVarious.OffsetOfYVector, epsilon)) {
        return false;
      }
      // 傾き角度(度)(符号：上が右に寄る場合を正とする)が微小誤差以上に違う
      if (!Math.Calc.IsNearValue (Theta, cubeVarious.Theta, epsilon)) {
        return false;
      }
      // 下面たわみ量が微小誤差以上に違う
      if (!Math.Calc.IsNearValue (DeflectionOfLower, cubeVarious.DeflectionOfLower, epsilon)) {
        return false;
      }
      // 上面たわみ量が微小誤差以上に違う
      if (!Math.Calc.IsNearValue (DeflectionOfUpper, cubeVarious.DeflectionOfUpper, epsilon)) {
        return false;
      }
      // 上面の形状に平行部分を作る場合のサイズが微小誤差以上に違う
      if (!Math.Calc.IsNearValue (StraightOfUpper, cubeVarious.StraightOfUpper, epsilon)) {
        return false;
      }
      // 下面の形状に平行部分を作る場合のサイズが微小誤差以上に違う
      if (!Math.Calc.IsNearValue (StraightOfLower, cubeVarious.StraightOfLower, epsilon)) {
        return false;
      }

      // R寸法(内側:-)が微小誤差以上に違う
      switch (Type) {
        // The inner radius counts only when the inner kind is Curve; colours, hatch settings and
        // hide flags are never compared.
        case CubeVarious.TypeFlag.Curve:
        case CubeVarious.TypeFlag.CurveCorner:
        case CubeVarious.TypeFlag.CurveStraight:
          if (!Math.Calc.IsNearValue (CurveRadiusOfInside, cubeVarious.CurveRadiusOfInside, epsilon)) {
            return false;
          }
          break;
      }

      // R寸法(外側:+)が微小誤差以上に違う
      switch (Type) {
        // The outer radius counts only when the outer kind is Curve.
        case CubeVarious.TypeFlag.Curve:
        case CubeVarious.TypeFlag.CornerCurve:
        case CubeVarious.TypeFlag.StraightCurve:
        case CubeVarious.TypeFlag.StraightRadiusCurve:
          if (!Math.Calc.IsNearValue (CurveRadiusOfOutside, cubeVarious.CurveRadiusOfOutside, epsilon)) {
            return false;
          }
          break;
      }
      return true;
    }

    #endregion override Primitive
  }
}
