/*
 * Turns the named parameters of an electrical rack or busduct route entity into strings and back,
 * and lists the property IDs the entity exposes. GetParameter asks the base class first and only
 * then matches the name against its own cases. Most of those cases read geometry from chained
 * items 1 and 2, or from a busduct cube displaced along one of them. The _Flow names call
 * GetParameter again and choose end 1 or end 2 from IsReverseFlowDirection. SetParameter lets the
 * base store a value first and, for size names, copies RackWidth and RackHeight into both chained
 * items. GetPropertyIDs builds its list from the route shape and EntityType.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility {
  public partial class ElRack : ElRackParts,
                                IModifyOnAxis, IRoute, IMeasureWHNotation, IDordeNoExport {

    #region メソッド

    /// <summary>
    /// パラメータを取得する
    /// </summary>
    /// <param name="name">名前</param>
    /// <param name="value">値</param>
    /// <returns>成功?</returns>
    /// <remarks>返回参数</remarks>
    public override bool GetParameter(string name, ref string value) {
      // Returns true when the base class or one of the cases below produced a value. Returns false
      // when no case matches or a busduct or size lookup cannot be made. str and str2 are used
      // only by the BusductAppellation case.
      string parameterName = "";
      string str = null;
      string str2 = null;
      // The base class gets the first chance, so any name it recognises never reaches these cases,
      // and its result takes precedence over a same-named case here.
      if (!base.GetParameter(name, ref value)) {
        //インデックスを取得
        parameterName = StringConvert.GetParameterName(name);

        // All three aliases produce the same RackLength figure.
        if (parameterName == "LengthRealLines" || parameterName == "RackLength" || parameterName == "Length") {
          //ラックの全体の長さ
          value = this.RackLength.ToString();

        }
        //全長（芯線）
        else if (parameterName == "LengthCenterLines") {
          value = this.LengthCenterLines.ToString();
        }
        else if (parameterName == "OnLineTopCenter") {
          // The factor is parsed from the bracket part of the full name, not from parameterName,
          // with 0 passed as the parser's second argument. It is then handed to the helper for
          // that face.
          double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
          Point onLinePoint = get_OnLineTopCenter(lerp);
          value = onLinePoint.ToString();
        }
        else if (parameterName == "OnLineBottomCenter") {
          double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
          Point onLinePoint = get_OnLineBottomCenter(lerp);
          value = onLinePoint.ToString();
        }
        else if (parameterName == "OnLineRightCenter") {
          double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
          Point onLinePoint = get_OnLineRightCenter(lerp);
          value = onLinePoint.ToString();
        }
        else if (parameterName == "OnLineLeftCenter") {
          double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
          Point onLinePoint = get_OnLineLeftCenter(lerp);
          value = onLinePoint.ToString();

        }
        //線の中心の線の点
        else if (parameterName == "OnLine") {
          double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
          // The entity's indexer maps the factor to a point on the route. FlowInPoint and
          // FlowOutPoint below are this same lookup fixed at 0.0 and 1.0.
          Point onLinePoint = this[lerp];
          value = onLinePoint.ToString();
        }
        else if (parameterName == "OnLineRightCenter1") {
          // Each busduct face case follows one recipe: take the base cube, build a line from a
          // chained item using the cube's depth, displace the cube along that line, then read one
          // face line or corner from the displaced cube. The cases differ only in the face helper
          // and in whether item 1 or item 2 supplies the line.
          Cube cube = GetBusductBaseCube();
          // A missing base cube or a missing chained item 1 makes the method report failure and
          // leaves value as the caller passed it.
          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Line onLine = GetOnLineRightCenter(displacedCube);
            Double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
            // The factor is applied to the face line of the displaced cube, not to the route line
            // used by the OnLine case.
            Point onLinePoint = onLine.Lerp(lerp);
            value = onLinePoint.ToString();
          }
          else {
            return false;
          }

        }
        else if (parameterName == "OnLineLeftCenter1") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Line onLine = GetOnLineLeftCenter(displacedCube);
            Double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
            Point onLinePoint = onLine.Lerp(lerp);
            value = onLinePoint.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "RightTopPointOfLower1") {
          // The corner cases return a single point from the displaced cube and never parse a
          // bracket factor, so any bracket in the name has no effect.
          Cube cube = GetBusductBaseCube();

          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetRightTopPointOfLower(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }

        }
        else if (parameterName == "RightBottomPointOfLower1") {
          Cube cube = GetBusductBaseCube();

          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetRightBottomPointOfLower(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "LeftTopPointOfLower1") {
          Cube cube = GetBusductBaseCube();

          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetLeftTopPointOfLower(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "LeftBottomPointOfLower1") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetLeftBottomPointOfLower(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "RightTopPointOfUpper1") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetRightTopPointOfUpper(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "RightBottomPointOfUpper1") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetRightBottomPointOfUpper(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "LeftTopPointOfUpper1") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetLeftTopPointOfUpper(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "LeftBottomPointOfUpper1") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(1) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(1), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetLeftBottomPointOfUpper(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "OnLineRightCenter2") {
          // The suffix 2 variants repeat the suffix 1 recipe with chained item 2 supplying the
          // displacement line. They fail when item 2 is absent, even if item 1 exists.
          Cube cube = GetBusductBaseCube();

          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Line onLine = GetOnLineRightCenter(displacedCube);
            Double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
            Point onLinePoint = onLine.Lerp(lerp);
            value = onLinePoint.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "OnLineLeftCenter2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Line onLine = GetOnLineLeftCenter(displacedCube);
            Double lerp = StringConvert.GetParameterBracketToDouble(name, 0);
            Point onLinePoint = onLine.Lerp(lerp);
            value = onLinePoint.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "RightTopPointOfLower2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetRightTopPointOfLower(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }

        }
        else if (parameterName == "RightBottomPointOfLower2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetRightBottomPointOfLower(displacedCube);

            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "LeftTopPointOfLower2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetLeftTopPointOfLower(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "LeftBottomPointOfLower2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetLeftBottomPointOfLower(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "RightTopPointOfUpper2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetRightTopPointOfUpper(displacedCube);

            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "RightBottomPointOfUpper2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetRightBottomPointOfUpper(displacedCube);
            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "LeftTopPointOfUpper2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetLeftTopPointOfUpper(displacedCube);

            value = point.ToString();
          }
          else {
            return false;
          }
        }
        else if (parameterName == "LeftBottomPointOfUpper2") {
          Cube cube = GetBusductBaseCube();
          if (cube != null && get_ChainedItem(2) != null) {
            Double depth = cube.Depth;
            Line line = GetBusductCubeLine(get_ChainedItem(2), depth);
            Cube displacedCube = GetCubePrimitivesBusduct(cube, line, false, false);
            Point point = GetLeftBottomPointOfUpper(displacedCube);

            value = point.ToString();
          }
          else {
            return false;
          }
        }
        //高さ端１
        else if (parameterName == "Height1" || parameterName == "BottomHeight1" || name == "BottomHeight1WithInsulation") {
          double v = Calc.RoundEntity(get_FloorBottomHeight(1));
          value = v.ToString();
        }
        //高さ端２
        else if (parameterName == "Height2" || parameterName == "BottomHeight2" || name == "BottomHeight2WithInsulation") {
          double v = Calc.RoundEntity(get_FloorBottomHeight(2));
          value = v.ToString();
        }
        //トップ高さ端１
        else if (parameterName == "TopHeight1" || name == "TopHeight1WithInsulation") {
          // Same pattern for the top at end 1. The insulation name again shares the plain value.
          double v = Calc.RoundEntity(get_FloorTopHeight(1));
          value = v.ToString();
        }
        //トップ高さ端２
        else if (parameterName == "TopHeight2" || name == "TopHeight2WithInsulation") {
          double v = Calc.RoundEntity(get_FloorTopHeight(2));
          value = v.ToString();
        }
        //中心の高さ端1
        else if (parameterName == "CenterHeight1") {
          // Center heights have no insulation alias and are rounded the same way as the top and
          // bottom heights.
          double v = Calc.RoundEntity(get_FloorCenterHeight(1));
          value = v.ToString();
        }
        //中心の高さ端2
        else if (parameterName == "CenterHeight2") {
          double v = Calc.RoundEntity(get_FloorCenterHeight(2));
          value = v.ToString();
        }
        //基準面の名称１
        else if (parameterName == "BaseFloorName1") {
          // The stored floor name is returned as is. A null name becomes a null value.
          value = this.BaseFloorName1;
        }
        //基準面の名称２
        else if (parameterName == "BaseFloorName2") {
          value = this.BaseFloorName2;
        }
        else if (parameterName == "BusductSideCoverVector") {
          // The value is cast through Int16 to the BusductSideCoverVectors enum, so ToString gives
          // the member name. SetParameter parses that same text back with ToEnum.
          Int16 vector = (Int16)BusductSideCoverVector;
          value = ((ElRack.BusductSideCoverVectors)vector).ToString();
        }
        else if (parameterName == "BusductSideCoverWidth") {
          Double width = this.BusductSideCoverWidth;
          value = width.ToString();
        }
        else if (parameterName == "BusductDuctCaseWidth") {
          Double width = this.BusductDuctCaseWidth;
          value = width.ToString();
        }
        else if (parameterName == "BusductIsTerminalFlange") {
          Boolean v = this.BusductIsTerminalFlange;
          value = v.ToString();
        }
        else if (parameterName == "FlowInPoint") {
          // The start and end of the route are the indexer at 0.0 and 1.0, the same lookup the
          // OnLine case uses with a parsed factor.
          Point v = this[0.0];
          value = v.ToString();
        }
        else if (parameterName == "FlowOutPoint") {
          Point v = this[1.0];
          value = v.ToString();
        }
        //高さ
        else if (parameterName == "Height" || parameterName == "Height_Meter") {
          // With only item 1, the height is measured at its center point. When item 2 also exists,
          // the bracket factor interpolates between the two center points, so 0 gives end 1 and 1
          // gives end 2.
          ChainedItem item1 = get_ChainedItem(1);
          // If chained item 1 is absent, no value is written, yet the method still returns true at
          // its end.
          if (item1 != null) {
            Point point = item1.CenterPoint;
            if (get_ChainedItem(2) != null) {

              double lerp = StringConvert.GetParameterBracketToDouble(name, 0);

              Point onEndXZ = get_ChainedItem(2).CenterPoint;
              point = Line.Lerp(item1.CenterPoint, onEndXZ, lerp);
            }
            // Half the outside size along the upward normal moves the center to the lower edge.
            // For example, a center at Z 3000 with normal (0,0,1) and LUOutsideSize 200 gives an
            // offset of 100 and a lower point at Z 2900.
            Point normal = item1.UpwardNormal * item1.LUOutsideSize * 0.5;

            Point point2 = point - normal;

            // Z is converted to a height above BaseFloorName. The _Meter variant rounds first and
            // then scales by 0.001, so 2900 becomes 2.9 when that conversion leaves it unchanged.
            double heightFromFloor = GetReviceHeightFromFloor(point2.Z, BaseFloorName);
            if (parameterName == "Height_Meter") {
              Double v = Calc.RoundEntity(heightFromFloor) * 0.001;
              value = v.ToString();
            }
            else {
              Double v = Calc.RoundEntity(heightFromFloor);
              value = v.ToString();
            }
          }
        }
        //トップ全長（芯線）
        else if (parameterName == "TopHeight" || parameterName == "TopHeight_Meter") {
          // Same steps as Height, except the half-size offset is added to reach the upper edge.
          // With the numbers above, that is Z 3100.
          ChainedItem item1 = get_ChainedItem(1);
          if (item1 != null) {
            Point point = item1.CenterPoint;
            if (get_ChainedItem(2) != null) {

              double lerp = StringConvert.GetParameterBracketToDouble(name, 0);

              Point onEndXZ = get_ChainedItem(2).CenterPoint;
              point = Line.Lerp(item1.CenterPoint, onEndXZ, lerp);
            }
            Point normal = item1.UpwardNormal * item1.LUOutsideSize * 0.5;

            Point point2 = point + normal;

            double heightFromFloor = GetReviceHeightFromFloor(point2.Z, BaseFloorName);
            if (parameterName == "TopHeight_Meter") {
              Double v = Calc.RoundEntity(heightFromFloor) * 0.001;
              value = v.ToString();
            }
            else {
              Double v = Calc.RoundEntity(heightFromFloor);
              value = v.ToString();
            }
          }
        }
        //ボトム全長（芯線）
        else if (parameterName == "BottomHeight" || parameterName == "BottomHeight_Meter") {
          // This case repeats the Height computation step for step, so BottomHeight and Height
          // return the same number for the same factor.
          ChainedItem item1 = get_ChainedItem(1);
          if (item1 != null) {
            Point point = item1.CenterPoint;
            if (get_ChainedItem(2) != null) {

              Double lerp = StringConvert.GetParameterBracketToDouble(name, 0);

              Point onEndXZ = get_ChainedItem(2).CenterPoint;
              point = Line.Lerp(item1.CenterPoint, onEndXZ, lerp);
            }
            Point normal = item1.UpwardNormal * item1.LUOutsideSize * 0.5;

            Point point2 = point - normal;

            double heightFromFloor = GetReviceHeightFromFloor(point2.Z, BaseFloorName);
            if (parameterName == "BottomHeight_Meter") {
              Double v = Calc.RoundEntity(heightFromFloor) * 0.001;
              value = v.ToString();
            }
            else {
              Double v = Calc.RoundEntity(heightFromFloor);
              value = v.ToString();
            }
          }
        }

        //高さ位置1　流れの順
        else if (name == "Height1_Flow") {
          // The _Flow names remap the ends. With reverse flow the numbered end is kept; otherwise
          // it is swapped, so Height1_Flow reads Height2 on a route not flagged as reversed. The
          // success result of the inner call is discarded, and this call returns true either way.
          if (IsReverseFlowDirection()) {
            this.GetParameter("Height1", ref value);
          }
          else {
            this.GetParameter("Height2", ref value);
          }
        }

        //高さ位置2　流れの順
        else if (name == "Height2_Flow") {
          if (IsReverseFlowDirection()) {
            this.GetParameter("Height2", ref value);
          }
          else {
            this.GetParameter("Height1", ref value);
          }
        }

        //トップ高さ位置1　流れの順
        else if (name == "TopHeight1_Flow") {
          // Top heights follow the same swap rule as the plain heights, so a pair of _Flow top and
          // bottom values always refers to the same physical end.
          if (IsReverseFlowDirection()) {
            this.GetParameter("TopHeight1", ref value);
          }
          else {
            this.GetParameter("TopHeight2", ref value);
          }
        }

        //トップ高さ位置2　流れの順
        else if (name == "TopHeight2_Flow") {
          if (IsReverseFlowDirection()) {
            this.GetParameter("TopHeight2", ref value);
          }
          else {
            this.GetParameter("TopHeight1", ref value);
          }
        }
        //底辺高さ位置1　流れの順
        else if (name == "BottomHeight1_Flow") {
          if (IsReverseFlowDirection()) {
            this.GetParameter("BottomHeight1", ref value);
          }
          else {
            this.GetParameter("BottomHeight2", ref value);
          }
        }

        //底辺高さ位置2　流れの順
        else if (name == "BottomHeight2_Flow") {
          if (IsReverseFlowDirection()) {
            this.GetParameter("BottomHeight2", ref value);
          }
          else {
            this.GetParameter("BottomHeight1", ref value);
          }
        }

        //トップ高さ位置1　流れの順 保温考慮有り
        else if (name == "TopHeight1WithInsulation_Flow") {
          // The insulation variants recurse with the full WithInsulation names, which reach the
          // floor-height cases above through their full-name comparison.
          if (IsReverseFlowDirection()) {
            this.GetParameter("TopHeight1WithInsulation", ref value);
          }
          else {
            this.GetParameter("TopHeight2WithInsulation", ref value);
          }
        }

        //トップ高さ位置2　流れの順 保温考慮有り
        else if (name == "TopHeight2WithInsulation_Flow") {
          if (IsReverseFlowDirection()) {
            this.GetParameter("TopHeight2WithInsulation", ref value);
          }
          else {
            this.GetParameter("TopHeight1WithInsulation", ref value);
          }
        }
        //底辺高さ位置1　流れの順 保温考慮有り
        else if (name == "BottomHeight1WithInsulation_Flow") {
          if (IsReverseFlowDirection()) {
            this.GetParameter("BottomHeight1WithInsulation", ref value);
          }
          else {
            this.GetParameter("BottomHeight2WithInsulation", ref value);
          }
        }

        //底辺高さ位置2　流れの順 保温考慮有り
        else if (name == "BottomHeight2WithInsulation_Flow") {
          if (IsReverseFlowDirection()) {
            this.GetParameter("BottomHeight2WithInsulation", ref value);
          }
          else {
            this.GetParameter("BottomHeight1WithInsulation", ref value);
          }
        }
        //基準面名称1　流れの順
        else if (name == "BaseFloorName1_Flow") {
          // Floor names follow the same swap rule, so a height and its floor name read through
          // _Flow names stay paired on one end.
          if (IsReverseFlowDirection()) {
            this.GetParameter("BaseFloorName1", ref value);
          }
          else {
            this.GetParameter("BaseFloorName2", ref value);
          }
        }

        //基準面名称2　流れの順
        else if (name == "BaseFloorName2_Flow") {
          if (IsReverseFlowDirection()) {
            this.GetParameter("BaseFloorName2", ref value);
          }
          else {
            this.GetParameter("BaseFloorName1", ref value);
          }
        }

        else if (name == "BothSidesRack") {
          // IsBothSides is written as True or False, the text SetParameter reads back with
          // ToBoolean.
          Boolean r = IsBothSides;
          value = (r).ToString();
        }
        //バスダクト用サイズ呼称名称
        else if (name == "BusductAppellation") {
          // Fixed-size busducts use FormatedSize directly. Otherwise width and height are fetched
          // through nested GetParameter calls, with the base class tried first, and joined as
          // width×height; for example, 300 and 100 give 300×100. If either lookup fails, the whole
          // call fails.
          if (IsElFixSizeBusduct()) {
            value = FormatedSize;
          }
          else {
            string result2;
            string str1 = "";
            str = str1;
            str2 = str1;
            if (GetParameter("ElRackW", ref str) && GetParameter("ElRackH", ref str2)) {
              result2 = str + "×";
              value = result2 + str2;
            }
            else {
              // GC.KeepAlive only keeps this instance reachable up to this call and does not
              // change the returned result.
              GC.KeepAlive(this);
              return false;
            }
          }

        }
        //上面表示点１
        else if (name == "UpperPoint1") {
          // The upper display points are returned in Point.ToString form, with no rounding.
          value = UpperPoint1.ToString();
        }
        //上面表示点２
        else if (name == "UpperPoint2") {
          value = UpperPoint2.ToString();
        }
        //上面表示点３
        else if (name == "UpperPoint3") {
          value = UpperPoint3.ToString();
        }
        //上面表示点４
        else if (name == "UpperPoint4") {
          value = UpperPoint4.ToString();
        }
        else {
          // A name matched neither here nor by the base reports false and leaves value as the
          // caller passed it.
          GC.KeepAlive(this);
          return false;
        }
      }

      // Reached after a base success and after every matched case that did not return false,
      // including cases that wrote nothing.
      return true;
    }

    /// <summary>
    /// パラメータを設定する
    /// </summary>
    /// <param name="name">名前</param>
    /// <param name="value">値</param>
    /// <returns>成功?</returns>
    public override bool SetParameter(string name, string value) {
      // The base stores the value first. The size resync runs only when the base accepts the name,
      // and the names handled in the else branches are tried only when the base rejects it.
      if (base.SetParameter(name, value)) {
        //ケーブルラック, ラック
        string rackWName = "ElRackW";
        // These defaults apply when no size list exists for the part's size kind.
        string rackHName = "ElRackH";

        //Parameter
        // ケーブルラック
        SizeList rackSizeList =
          Application.SizeTable.get_SizeLists(base.get_PartsSystemData("サイズ種類"));
        // A size list for the part's size kind supplies its own width and height property names.
        // The literal ElRack names are still matched below, so either spelling triggers the
        // resync.
        if (null != rackSizeList) {
          rackWName = rackSizeList.PropertyName1;
          rackHName = rackSizeList.PropertyName2;
        }

        // A size name may carry suffix 1 or 2 for an end, but any of them resizes both ends alike.
        if (name == "ElBusductSize" ||
            name == rackWName || name == rackWName + "1" || name == rackWName + "2" ||
            name == rackHName || name == rackHName + "1" || name == rackHName + "2" ||
            name == "ElRackW" || name == "ElRackW1" || name == "ElRackW2" ||
            name == "ElRackH" || name == "ElRackH1" || name == "ElRackH2") {
          // Both chained items get the rack's current height and width, so after a size change the
          // two ends have equal outside sizes. Both items are then passed to Set in the order 1,
          // 2.
          items[1].Size.HOutside = RackHeight;
          items[2].Size.HOutside = RackHeight;
          items[1].Size.WOutside = RackWidth;
          items[2].Size.WOutside = RackWidth;
          ChainedItems chainedItem = items;
          Set(chainedItem[1], chainedItem[2]);
        }
      }
      //ラックの全体の長さ
      else if (name == "RackLength") {
      }
      //バスダクト独自の属性
      //バスダクトの両サイドのカバー
      else if (name == "BusductSideCoverVector") {
        // The text must name a BusductSideCoverVectors member, matching what GetParameter writes.
        BusductSideCoverVector = StringConvert.ToEnum<ElRack.BusductSideCoverVectors>(value);
      }
      else if (name == "BusductSideCoverWidth") {
        Double v = StringConvert.ToDouble(value);
        this.BusductSideCoverWidth = v;
      }
      else if (name == "BusductDuctCaseWidth") {
        Double v = StringConvert.ToDouble(value);
        this.BusductDuctCaseWidth = v;
      }
      else if (name == "BusductIsTerminalFlange") {
        Boolean v = StringConvert.ToBoolean(value);
        this.BusductIsTerminalFlange = v;
      }
      else if (name == "BothSidesRack") {
        Boolean v = StringConvert.ToBoolean(value);
        this.IsBothSides = v;
      }
      else {
        // Names rejected by the base and not handled here report false.
        GC.KeepAlive(this);
        return false;
      }

      // Returns true for any name the base accepted, even when it is not a size name.
      return true;
    }

    /// <summary>
    /// プロパティ ID の配列を取得します
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
      // Starts from the base list, adds and removes IDs, and finally merges the result with the
      // external parts IDs.
      StringCollection collection = base.GetPropertyIDs(arg);

      //芯線基準
      collection.Add("Route.LengthCenterLines");
      // The three length IDs are always added, matching the aliases GetParameter answers for
      // RackLength and LengthCenterLines.
      collection.Add("Route.LengthRealLines");
      collection.Add("Route.RackLength");

      // Flat routes expose one top and one bottom height. Other routes drop Route.Height and
      // expose per-end heights in flow order instead. StringCollection.Remove does nothing when
      // the ID is absent.
      if (IsFlatRoute()) {
        //上端高さ
        collection.Add("Route.TopHeight");

        collection.Add("Route.BottomHeight");
      }
      else {
        collection.Remove("Route.Height");

        //高さ位置
        collection.Add("Route.Height1_Flow");
        collection.Add("Route.Height2_Flow");
        // Vertical routes get only the plain per-end heights, without the per-end top and bottom
        // IDs.
        if (!IsVerticalRoute()) {
          collection.Add("Route.TopHeight1_Flow");
          collection.Add("Route.TopHeight2_Flow");

          collection.Add("Route.BottomHeight1_Flow");
          collection.Add("Route.BottomHeight2_Flow");
        }
      }
      string key = "Facility.ElRack.Busduct";
      // For busducts, side cover and case width are listed only when the size is not fixed. The
      // terminal flange ID is always added, and the two flange part IDs are removed.
      if (base.EntityType == key) {
        if (!IsElFixSizeBusduct()) {
          collection.Add("Route.BusductSideCoverVector");
          collection.Add("Route.BusductSideCoverWidth");
          collection.Add("Route.BusductDuctCaseWidth");
        }
        collection.Add("Fabricate.BusductIsTerminalFlange");

        collection.Remove("Parts.フランジ厚み");

        collection.Remove("Parts.フランジ幅");
      }

      string str2 = "Facility.ElRack.Rack";
      // Only the Rack entity type lists the both-sides flag that GetParameter and SetParameter
      // handle.
      if (base.EntityType == str2) {
        collection.Add("Route.BothSidesRack");
      }
      GC.KeepAlive(this);
      // The union with external parts IDs is the final step, so IDs removed above can come back
      // only through that merge.
      return this.UnionExternalPartsPropertyIDs(collection);
    }

    #endregion
  }
}
