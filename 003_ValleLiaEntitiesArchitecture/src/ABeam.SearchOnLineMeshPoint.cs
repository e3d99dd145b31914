/*
 * Supplies private helpers for the beam entity plus one public override. A long string-matching
 * routine reports whether a parameter name belongs to the on-line cover mesh point family and, on
 * a match, fills the value from a two-argument overload of the same name. Clamping helpers raise a
 * proposed thickness or back width to a floor computed from the beam's type, web and flange
 * thicknesses, length and back offset. Level-text helpers take property texts from the
 * application's property table, strip the mm unit and prefix non-negative values with a plus sign.
 * Those signed values are then built into top and bottom level labels, in single or range form
 * depending on the beam's arc and slope shape.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;

namespace ValleLia.Entities.Architecture {
  /// <summary>梁を表すクラス</summary>
  public partial class ABeam : ArchitectureEntity,
    IMove,
    IRotate,
    IScale,
    IReverse,
    ICreatePrimitiveList,
    IMeasure,
    IModifyOnAxis,
    IModifyAngle,
    IModifyTilt,
    IRoute,
    IRouteInfomation,
    IFrameRoute,
    IFrameArcRoute,
    IBaseFloorName,
    IBeamPenetrationAreaTarget,
    IBeamNumber,
    IBeamUnderDistance,
    IFireCompartmentArchitecture {

    #region メソッド

    /// <summary>
    /// Returns true when prmName matches a recognised name in either of the two chains below. On a
    /// match, value is overwritten by the string overload; for any other name, value keeps whatever
    /// the caller passed in and false is returned. The name argument is only passed through to the
    /// overload.
    /// </summary>
    private bool GetParameterOfSerchOnLineMeshPoint(string name, string prmName, ref string value) {
      // Each flag starts true and is cleared only by the final else of its chain, so it ends true
      // exactly when its chain matched.
      bool isGivenName = true;
      bool isGivenName2 = true;
      // Every branch in this chain makes the same call, so matching the literal names only decides
      // whether the first flag survives. The == comparison is case-sensitive and needs an exact
      // match; a null prmName matches nothing and gives false.
      if (prmName == "OnLineCoverRightTopOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopBreadthOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopWeb") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopBreadthOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomBreadthOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomWeb") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomBreadthOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopBreadthOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopWeb") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomBreadthOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomWeb") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomBreadthOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverTopWebOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverBottomWebOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTop") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottom") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTop") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottom") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverTopOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverBottomOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverTopOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverTopWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverTopOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverTopOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverBottomOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverBottomOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverBottomWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverBottomOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverBottomRight") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverBottomLeft") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else {
        // Reached for any name outside the first list, including names that the second chain will
        // still accept.
        isGivenName = false;
      }

      // This chain runs after the first whatever its result. Every name here contains Straight,
      // Level or Middle and no name in the first list does, so the lists are disjoint and the
      // overload is called at most once per prmName.
      if (prmName == "OnLineCoverRightTopStraightOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopStraightOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopStraightWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopStraightOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopStraightOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraightOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraightOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraightWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraightOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraightOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopStraightThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopStraightBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopStraightThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightStraightOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraightThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraightBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraightThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevelOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevelOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevelWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevelOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevelOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevelOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevelOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevelWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevelOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevelOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevelThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevelBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevelThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightLevelOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevelThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevelBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevelThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopStraight") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomStraight") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightTopLevel") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverRightBottomLevel") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraightThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraightBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraightThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftStraightOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraightThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraightBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraightThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraightOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraightOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraightWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraightOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraightOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraightOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraightOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraightWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraightOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraightOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevelThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevelBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevelThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftLevelOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevelThicknessOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevelBreadthOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevelThicknessOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevelOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevelOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevelWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevelOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevelOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevelOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevelOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevelWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevelOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevelOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopStraight") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomStraight") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftTopLevel") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverLeftBottomLevel") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleTopOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleTopOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleTopWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleTopOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleTopOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleBottomOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleBottomOfLowerIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleBottomWebOfLower") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleBottomOfUpperIn") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else if (prmName == "OnLineCoverMiddleBottomOfUpper") {
        value = GetParameterOfSerchOnLineMeshPoint(name, prmName);
      } else {
        // Cleared for any name outside the second list.
        isGivenName2 = false;
      }

      // False only when neither chain matched; a match in either list alone is enough for true.
      if (!isGivenName && !isGivenName2) {
        return false;
      }

      // A true result means value was replaced, so callers can use the flag to tell an updated
      // value from an untouched one.
      return true;
    }

    /// <summary>計算された値に応じて調整された厚さを取得</summary>
    /// <param name="breadth">厚さ</param>
    /// <returns>調整された厚さ</returns>
    private double GetModifyBreadth(double breadth) {
      // The limit comes from the beam's type and web thickness, not from the input, so the same
      // beam always clamps against the same floor.
      double limitBreadth = GetModifyBreadthLimit();

      //限界値以下になっていた場合は限界値に設定
      if (breadth < limitBreadth) {
        // Raised to the limit only when strictly below it, so a breadth equal to the limit is
        // returned unchanged. Example: an H-type beam with WebThickness 9 gives limit 9.01, so 5
        // becomes 9.01 and 12 stays 12.
        breadth = limitBreadth;
      }

      return breadth;
    }

    /// <summary>計算された値に応じて調整されたなり幅を取得</summary>
    /// <param name="back">なり幅</param>
    /// <returns>調整されたなり幅</returns>
    private double GetModifyBack(double back) {
      // Same clamp as GetModifyBreadth, but against the back limit, which depends on flange
      // thickness and the beam's slope rather than on the web.
      double limitBack = GetModifyBackLimit();

      //限界値以下になっていた場合は限界値に設定
      if (back < limitBack) {
        // Only values strictly below the limit are replaced; with a limit of 20.01, an input of 18
        // returns 20.01 and 25 returns 25.
        back = limitBack;
      }

      return back;
    }

    /// <summary>調整された厚み限界値を取得</summary>
    /// <returns>調整された厚み限界値</returns>
    private double GetModifyBreadthLimit() {
      // Stays 0 for every type other than HType, so those beams get a limit of just the 0.01
      // margin.
      double breadthLimit = 0;

      if (this.Type == BeamType.HType) {
        breadthLimit = this.WebThickness;
      }

      // The 0.01 margin keeps the limit strictly above the web thickness, so a clamped breadth
      // never equals the web thickness exactly.
      return breadthLimit + 0.01;
    }

    /// <summary>調整されたなり幅限界値を取得</summary>
    /// <returns>調整されたなり幅限界値</returns>
    private double GetModifyBackLimit() {
      // Starts at 0 so that non-H types, which skip the block below, end with a limit of 0.01.
      double backLimit = 0;

      if (this.Type == BeamType.HType) {
        // H型鋼の場合は
        // なり幅限界値 ＝ フランジ×2 ÷ sin(atan(梁の長さ/上下のせの差))
        // (上下のせの差が0の場合、またはsinが0に近い場合はフランジ×2)

        backLimit = this.FlangeThickness * 2;
        // A zero OffsetOfBack keeps flange×2 directly. Because Abs is taken, upward and downward
        // offsets of the same size give the same limit.
        if (this.OffsetOfBack != 0) {
          // Example: FlangeThickness 6, Length 3 and OffsetOfBack 4 give atan(0.75), whose sine is
          // 0.6, so the limit is 12 / 0.6 = 20, returned as 20.01.
          double sinValue;
          //梁の傾き
          double tangent = System.Math.Atan(this.Length / System.Math.Abs(this.OffsetOfBack));
          //sin(梁の傾き)
          sinValue = System.Math.Sin(tangent);

          // For a positive Length, sin(atan(L/|d|)) equals L/√(L²+d²), which lies between 0 and 1,
          // so the division enlarges the limit as the slope steepens. When Calc.IsNearZero judges
          // the sine near zero, the division is skipped and the limit stays at flange×2.
          if (!Calc.IsNearZero(sinValue)) {
            backLimit = backLimit / sinValue;
          }
        }
      }

      // GC.KeepAlive keeps this instance reachable for the garbage collector up to this point; the
      // other helpers below make the same call before each return.
      GC.KeepAlive(this);
      // The 0.01 margin is added for every beam type, so the back limit is never exactly flange×2
      // or its sloped value.
      return backLimit + 0.01;

    }

    /// <summary>耐火被覆寸法線を削除する</summary>
    private void ResistCoverDeleteLinkageItem() {

      //このエンティティに関連付けられている寸法線を削除
      foreach (MeasureLinkItem item in this.GetMeasureLinkItems()) {
        // Only link items whose Parameter1 passes the resist-cover name check are touched; other
        // measure links on this beam are left in place.
        if (this.CheckMeasureResistCoverName(item.Parameter1) == true) {
          // The link holds only the measure's ID, so the measure entity is looked up; a link whose
          // measure can no longer be found is skipped and no exception is thrown here.
          DbEntity measure = this.FindEntity(item.MeasureID);
          if (measure != null) {
            // Deletion is done on the measure entity and keyed by the link item's Name; this beam
            // itself is not modified by the call.
            measure.DeleteLinkageItem(item.Name);
          }
        }
      }

      // Keeps this beam reachable until the loop over its link items and the FindEntity lookups
      // have finished.
      GC.KeepAlive(this);
    }


    /// <summary>梁天端レベルの符号付きの文字列を取得</summary>
    /// <returns>符号付きの文字列</returns>
    private string GetTopHeightText() {

      // Range form is used only for a straight sloped beam; an arc beam, even if sloped, and a
      // level beam both get the single TopHeight value.
      if (this.IsShapeArc() == false && this.IsShapeSloped() == true) {
        // Both names are property IDs that GetValueWithSign resolves through the application
        // property table.
        string prmName3 = "Route.TopHeightLower";
        string prmName2 = "Route.TopHeightUpper";

        // Upper value comes first, so a beam whose top runs from +2800 to +2650 yields
        // "+2800～+2650".
        var text
          = string.Format("{0}～{1}", this.GetValueWithSign(prmName2), this.GetValueWithSign(prmName3));

        GC.KeepAlive((object)this);
        return text;

      } else {

        // Covers both arc beams and unsloped straight beams.
        GC.KeepAlive((object)this);
        return this.GetValueWithSign("Route.TopHeight");

      }

    }

    /// <summary>梁下レベルの符号付きの文字列を取得</summary>
    /// <param name="strFloorName">階名</param>
    /// <returns>梁下レベルの文字列</returns>
    private string GetBottomHeightText(string strFloorName) {

      // H型鋼で耐火被覆ありの場合は(梁下{階}{値} 耐火被覆XXmm含む)
      // 弧梁でなく傾斜している場合は(梁下{階}{上側}～{下側})
      // それ以外の場合は(梁下{階}{値})で表示。
      string result;
      // The resist-cover test comes first, so an H-type beam with cover uses this branch whether
      // or not it is an arc. Within it, the slope test alone chooses the range form.
      if (this.IsShapeHType() && this.IsResistCover) {

        string leftResult;
        if (this.IsShapeSloped() == true) {
          string prmName3 = "Route.BottomHeightOfBeamLowerResistCover";
          string prmName2 = "Route.BottomHeightOfBeamUpperResistCover";

          // Same upper～lower order as the top text, using the bottom heights that include the
          // cover.
          leftResult = string.Format("{0}～{1}", GetValueWithSign(prmName2), GetValueWithSign(prmName3));

        } else {

          // A level covered beam shows one bottom height that includes the cover.
          leftResult = GetValueWithSign("Route.BottomHeightResistCover");
        }

        // ResistCoverThickness is formatted by string.Format's default conversion with mm
        // appended. With floor text F, value +2500 and thickness 20, the label reads "(梁下F+2500
        // 耐火被覆20mm含む)".
        result = string.Format("(梁下{0}{1} 耐火被覆{2}mm含む)"
          , strFloorName, leftResult, ResistCoverThickness);

        GC.KeepAlive((object)this);
        return result;

      } else if (this.IsShapeArc() == false && this.IsShapeSloped() == true) {

        // Without cover, a straight sloped beam shows its upper and lower bottom heights as a
        // range, upper first.
        string prmName3 = "Route.BottomHeightOfBeamLower";
        string prmName2 = "Route.BottomHeightOfBeamUpper";

        var leftResult
        = string.Format("{0}～{1}", GetValueWithSign(prmName2), GetValueWithSign(prmName3));

        // The floor name is placed directly before the value with no separator, as in the covered
        // form.
        result = string.Format("(梁下{0}{1})"
        , strFloorName, leftResult);

      } else {

        // Arc beams and level beams without the covered H-type case fall here and show a single
        // bottom height.
        result = string.Format("(梁下{0}{1})"
         , strFloorName, GetValueWithSign("Route.BottomHeight"));
      }

      GC.KeepAlive((object)this);
      return result;

    }

    /// <summary>プロパティ値取得（符号付き）</summary>
    /// <param name="propertyID">プロパティＩＤ</param>
    /// <returns>0以上の場合は"+"を付けた文字列</returns>
    private string GetValueWithSign(string propertyID) {
      string search;
      string replace;
      // 単位表記のmmを取り除く
      var propertyInfo = ValleLia.Application.PropertyInfos[propertyID];

      // Every occurrence of mm is removed before parsing, so "-150mm" becomes "-150" and "2500mm"
      // becomes "2500".
      replace = "";
      search = "mm";

      // The property description is fetched from the application-wide PropertyInfos table by ID,
      // and this beam's display text for it is taken through GetPropertyText.
      var value = this.GetPropertyText(propertyInfo).Replace(search, replace);

      // Zero counts as non-negative, so "0" becomes "+0". Negative values already carry their own
      // minus sign and are returned as they are.
      if (StringConvert.ToDouble(value) >= 0) {

        // The plus sign is prefixed to the unit-stripped text, not to a reformatted number, so the
        // original digits and decimals are kept.
        var result = "+" + value;
        GC.KeepAlive((object)this);
        return result;

      }

      GC.KeepAlive((object)this);
      return value;

    }



    /// <summary>要素の自動外形データを取得する</summary>
    /// <param name="viewport">ビューポート</param>
    /// <param name="entity">要素</param>
    /// <param name="clipCheck">クリッピングするかどうかのフラグ</param>
    /// <param name="envelopeData">出力先</param>
    public override void GetAutoEnvelopeData(Viewport viewport, ArchitectureEntity entity, bool clipCheck, EnvelopeData envelopeData) {
      // Forwards to the five-argument overload with false as its last argument, so every caller of
      // this override gets that overload's false path.
      this.GetAutoEnvelopeData(viewport, entity, clipCheck, envelopeData, false);
    }

    #endregion

  }
}
