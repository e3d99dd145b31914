/*
 * Answers named measurement queries for a duct as strings, so labels and schedules can read
 * heights, sizes, lengths, areas, slope text, corner and edge points, flow quantities and
 * flow-dependent values. The raw name is first reduced to a bare name for the switch, while
 * bracketed or parenthesised arguments are parsed again from the raw name. The base class is tried
 * first, except for Height names. Values come mostly from chained items 1 and 2 or from items[1]
 * and items[2]. Heights pass through GetReviceHeightFromFloor with a floor name before rounding,
 * and the _Flow names recurse to swap ends.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Duct : FacilityEntity, IShowSectionMark, IRoute, IMeasure, IMeasureWHNotation, IReverse, IModifyOnAxis, IDordeNoExport, IIFCExportInsulationThickness
    {
        #region IMeasureable


        /// <summary>
        /// Resolves a named measurement for labels and schedules. Returns true when the name was
        /// recognised, even where value is left unchanged (for example "UpperPoint1" with no first
        /// item). Returns false for unknown names and for a few heights whose first chained item is
        /// missing.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            // The raw name may carry arguments such as a bracketed ratio or a parenthesised index.
            // The switch matches on the bare name, while the arguments are read again from the raw
            // name.
            string parameterName = StringConvert.GetParameterName(name);
            // This may rewrite parameterName as well as returning a size text. Run it before any
            // comparison below, or the switch sees the unrewritten name.
            string sizetext = GetUnfixedSizeText(ref parameterName);

            // Height names skip the base class so that this class's own bottom-of-duct height
            // always wins over any "Height" the base might also answer.
            if (parameterName != "Height" && parameterName != "Height_Meter")
            {
                // BaseFloorName is checked before the base class so that the duct's own floor name
                // wins over the base class.
                if (parameterName == "BaseFloorName")
                {
                    value = BaseFloorName;
                    return true;
                }
                // Any name the base class handles ends here and never reaches the duct-specific
                // switch below.
                if (base.GetParameter(name, ref value))
                {
                    // The base class receives the raw name, arguments included, not the bare
                    // parameterName used by the switch.
                    return true;
                }
            }

            // Cases that need an argument parse it from name, not from parameterName, so the
            // bracket or parenthesis text must still be present in the raw name.
            switch (parameterName)
            {
                case "Height":
                case "Height_Meter":
                    {
                        // Chained item 1 is the start end of the duct. Without it no height can be
                        // given, and the method returns false.
                        ChainedItem chainItem = get_ChainedItem(1);
                        if (chainItem != null)
                        {
                            Point point = chainItem.CenterPoint;
                            // When an end item exists, the bracket argument t picks a point along
                            // the run. Taking t=0 gives the start centre and t=0.5 the midpoint,
                            // so a sloped duct reports its height at the labelled position.
                            if (get_ChainedItem(2) != null)
                            {
                                // The ratio is read only when both ends exist. With item 2
                                // missing, the start centre is used whatever the bracket says.
                                var t = StringConvert.GetParameterBracketToDouble(name, 0);
                                point = Line.Lerp(chainItem.CenterPoint, get_ChainedItem(2).CenterPoint, t);
                            }
                            // "Height" is the bottom of the outside: the centre minus half the
                            // outside vertical size along the upward normal. With a centre Z of
                            // 2800 and an outside size of 400, this gives 2600 before the floor
                            // correction.
                            var index0 = point - chainItem.UpwardNormal * chainItem.LUOutsideSize * 0.5;
                            // The absolute Z of the bottom point is passed with BaseFloorName to
                            // GetReviceHeightFromFloor, and that result is what gets rounded.
                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName);

                            // The _Meter form rounds in model units first and then scales by
                            // 0.001, so 2600 becomes 2.6.
                            if (parameterName == "Height_Meter")
                            {
                                value = (Calc.RoundEntity(height) * 0.001).ToString();
                                return true;
                            }
                            // The plain form reports the same rounded value in model units, so
                            // 2600 stays 2600.
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }
                        return false;
                    }
                case "Duct_W":
                    // A size text from GetUnfixedSizeText overrides the measured width, so a size
                    // still being edited shows as typed.
                    if (!string.IsNullOrEmpty(sizetext))
                    {
                        // sizetext was produced before the switch by GetUnfixedSizeText. Only when
                        // it is null or empty does the start item's size decide the width.
                        value = sizetext;
                        return true;
                    }
                    else
                    {
                        ChainedItem chainItem = get_ChainedItem(1);
                        if (chainItem != null)
                        {
                            // Falls back to the left-right size of the start item. This is the
                            // nominal size, as opposed to Duct_RealW, which reads Size.
                            value = chainItem.LRSize.ToString();
                            return true;
                        }
                    }
                    // With neither a size text nor a start item, the case breaks and the method
                    // still returns true with value unchanged.
                    break;
                case "Duct_H":
                    if (!string.IsNullOrEmpty(sizetext))
                    {
                        value = sizetext;
                        return true;
                    }
                    else
                    {
                        ChainedItem chainItem = get_ChainedItem(1);
                        if (chainItem != null)
                        {
                            // Duct_H mirrors Duct_W, with LUSize in place of LRSize and the same
                            // size-text override.
                            value = chainItem.LUSize.ToString();
                            return true;
                        }
                    }
                    break;
                // The Real sizes read the Size object directly. When Size is null, the case breaks
                // to the final return true with value unchanged.
                case "Duct_RealW":
                    if (Size != null)
                    {
                        // Value1 of Size is reported as the real width and Value2 as the real
                        // height.
                        value = Size.Value1.ToString();
                        return true;
                    }
                    break;
                case "Duct_RealH":
                    if (Size != null)
                    {
                        value = Size.Value2.ToString();
                        return true;
                    }
                    break;
                case "Duct_VerticalW":
                    {
                        ChainedItem chainItem = get_ChainedItem(1);
                        if (chainItem != null)
                        {
                            // A vertical duct whose normal lies along X has its axes swapped
                            // relative to the sheet. Width and height are exchanged here so the
                            // label matches the drawn view.
                            if (chainItem.Vector.IsParallel(Point.ZVector) && Point.XVector.IsParallel(chainItem.Normal))
                            {
                                value = chainItem.LUSize.ToString();
                                return true;
                            }
                            // Every other orientation, including horizontal ducts, reports LRSize
                            // as the width, just as Duct_W does, but without the size-text
                            // override.
                            value = chainItem.LRSize.ToString();
                            return true;
                        }

                        break;
                    }
                case "Duct_VerticalH":
                    {
                        ChainedItem chainItem = get_ChainedItem(1);
                        if (chainItem != null)
                        {
                            if (chainItem.Vector.IsParallel(Point.ZVector) && Point.XVector.IsParallel(chainItem.Normal))
                            {
                                // The swap mirrors Duct_VerticalW: in that orientation LRSize
                                // becomes the height.
                                value = chainItem.LRSize.ToString();
                                return true;
                            }
                            value = chainItem.LUSize.ToString();
                            return true;
                        }

                        break;
                    }
                case "Slope":
                case "Slope_Duct":
                case "SlopeWithSymbol":
                case "FormatedSlopeWithSymbol":
                    {
                        // An explicitly entered slope takes precedence. The computed slope is used
                        // only when no slope text was entered.
                        var slopeParam = GetInputSlope();
                        // GetSlope(true) is called only when the entered slope text is null or
                        // empty.
                        value = slopeParam;
                        if (string.IsNullOrEmpty(slopeParam))
                        {
                            value = GetSlope(true);
                        }

                        // This is a diagnostic mode only. It appends the start and end centre
                        // heights as " [start～end]" for checking slopes, so labels change when
                        // that debug flag is on.
                        if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("勾配チェック"))
                        {
                            var ci = get_ChainedItem(1);
                            if (ci != null)
                            {
                                var cp = ci.CenterPoint;
                                // This uses BaseFloorName1/BaseFloorName2 per end and the centre
                                // point, not the bottom. The figures differ from "Height".
                                var ch = GetReviceHeightFromFloor(cp.Z, this.BaseFloorName1);
                                var rch = Calc.Round(ch, 0);
                                slopeParam = "～";
                                string v3 = " [";
                                string v2 = value;
                                // With a start height of 2800 and an end height of 2750, the label
                                // becomes the slope text followed by " [2800～2750]". If only one
                                // end exists, only its half of the bracket is appended.
                                value = $"{v2}{v3}{rch.ToString()}{slopeParam}";
                            }
                            ci = get_ChainedItem(2);
                            if (ci != null)
                            {
                                var cp = ci.CenterPoint;
                                var ch = GetReviceHeightFromFloor(cp.Z, this.BaseFloorName1);
                                var rch = Calc.Round(ch, 0);
                                string v2 = "]";
                                string v3 = value;
                                value = $"{v3}{rch.ToString()}{v2}";
                            }
                        }


                        // All four slope names share this one result, so the Formated variants
                        // here return exactly the same text as Slope.
                        return true;
                    }
                case "FormatedSlope":
                    {
                        // Non-sloped routes get an empty string, not "()", so labels can print
                        // this name unconditionally.
                        if (IsSlopeRoute())
                        {
                            string v = null;

                            // The "Slope" case always returns true, so v is set before it is
                            // wrapped in parentheses.
                            GetParameter("Slope", ref v);
                            string v2 = ")";
                            // The slope text is wrapped as "(" + text + ")". On a slope route
                            // whose slope text is empty this still gives "()".
                            value = "(" + v + v2;
                            return true;
                        }
                        value = "";
                        return true;
                    }
                case "DisplayVerticaliSize":
                    value = DisplayVerticaliSize;
                    return true;
                case "Length":
                    // "Length" is an alias of LengthRealLines. Keep both names, because labels may
                    // refer to either.
                    value = LengthRealLines.ToString();
                    return true;
                case "LengthRealLines":
                    value = LengthRealLines.ToString();
                    return true;
                case "LengthCenterLines":
                    // This length comes from LengthRectDuctCenterLinesForAggregate, a separate
                    // property from the real-line length used by Length and LengthRealLines.
                    value = LengthRectDuctCenterLinesForAggregate.ToString();
                    return true;
                // The lengths are held in millimetre-scale model units. Multiplying by 0.001 turns
                // 2500 into 2.5.
                case "LengthRealLines_Meter":
                    value = (LengthRealLines * 0.001).ToString();
                    return true;
                case "LengthCenterLines_Meter":
                    value = (LengthRectDuctCenterLinesForAggregate * 0.001).ToString();
                    return true;
                case "SurfaceAreaReal":
                    // The areas are held in square model units. Dividing by 1,000,000 gives square
                    // metres, so 3,000,000 becomes 3.
                    value = (SurfaceAreaReal / (1000 * 1000)).ToString();
                    return true;
                case "SurfaceAreaCenter":
                    // The centre-line area uses the same 1,000,000 divisor as the real area.
                    value = (SurfaceAreaCenter / (1000 * 1000)).ToString();
                    return true;
                case "PartsSubSetCode":
                    // This case and the ones that follow break instead of returning. They reach
                    // the final return true anyway.
                    value = PartsSubSetCode;
                    break;
                case "PipeName":
                    // A rectangular cardboard duct shows its part name. Other ducts take the
                    // material name from the parts system data.
                    if (IsRectCardboardDuct())
                    {
                        value = PartsName;
                    }
                    else
                    {
                        // For every duct that is not a rectangular cardboard duct, the name is
                        // looked up in the parts system data under the 材料名 key.
                        value = get_PartsSystemData("材料名");
                    }
                    break;
                case "ShowSectionMark":
                    // The mark state is read for base.CurrentViewportID, so the answer can differ
                    // between viewports. It is reported as the text Display or Hide.
                    if (get_ShowSectionMark(base.CurrentViewportID))
                    {
                        value = "Display";
                    }
                    else
                    {
                        value = "Hide";
                    }
                    break;
                case "ConnectPoint":
                    {
                        // The parenthesised argument indexes items directly. An index outside the
                        // items collection is not checked here.
                        Int16 index = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                        value = items[index].Point.ToString();
                        break;
                    }
                case "OnLineTopCenter":
                    {
                        // Each OnLine case reads a bracketed ratio t, passes it straight to the
                        // matching get_ method, and reports that point's ToString text. These
                        // cases always return true.
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLineTopCenter(t).ToString();
                        return true;
                    }
                case "OnLineBottomCenter":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLineBottomCenter(t).ToString();
                        return true;
                    }
                case "OnLineRightCenter":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLineRightCenter(t).ToString();
                        return true;
                    }
                case "OnLineLeftCenter":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLineLeftCenter(t).ToString();
                        return true;
                    }
                case "OnLineTopCenterInsulation":
                    {
                        // The Insulation variants use separate getters, but the ratio is parsed
                        // and the result reported the same way.
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLineTopCenterInsulation(t).ToString();
                        return true;
                    }
                case "OnLineBottomCenterInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLineBottomCenterInsulation(t).ToString();
                        return true;
                    }
                case "OnLineRightCenterInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLineRightCenterInsulation(t).ToString();
                        return true;
                    }
                case "OnLineLeftCenterInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLineLeftCenterInsulation(t).ToString();
                        return true;
                    }
                case "OnLine":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        value = this.get_OnLine(t).ToString();
                        return true;
                    }
                case "OnSingleLine1":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        // Without a container node the case breaks and still returns true, with
                        // value unchanged.
                        var node = GetContainerNode();
                        if (node != null)
                        {
                            // These lines interpolate from the duct's own end point towards the
                            // expanded search line's start, with t as the ratio. "OnSingleLine2"
                            // does the same from the other end towards the line's end.
                            if (items[1] != null)
                            {
                                Line sl = default(Line);
                                GetExpandSearchLine(node, ref sl);
                                var point = Line.Lerp(items[1].Point, sl.S, t);
                                value = point.ToString();
                            }
                            // This returns true even when items[1] is null, in which case value is
                            // left unchanged.
                            return true;
                        }
                    }
                    break;
                case "OnSingleLine2":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        var node = GetContainerNode();
                        if (node != null)
                        {
                            if (items[2] != null)
                            {
                                Line sl = default(Line);
                                GetExpandSearchLine(node, ref sl);
                                var point = Line.Lerp(items[2].Point, sl.E, t);
                                value = point.ToString();
                            }
                            // As with OnSingleLine1, this returns true even when items[2] is null,
                            // leaving value unchanged.
                            return true;
                        }
                    }
                    break;
                case "TopHeight":
                case "TopHeight_Meter":
                    {
                        // TopHeight follows the same steps as Height: interpolate the centre by t
                        // when both ends exist, offset along UpwardNormal, correct against
                        // BaseFloorName, then round.
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {
                            var point = chainitem.CenterPoint;
                            if (get_ChainedItem(2) != null)
                            {
                                var t = StringConvert.GetParameterBracketToDouble(name, 0);
                                point = Line.Lerp(chainitem.CenterPoint, get_ChainedItem(2).CenterPoint, t);
                            }
                            // The top is the centre plus half the outside vertical size.
                            // "BottomHeight" mirrors this by subtracting, and matches "Height".
                            var index0 = point + chainitem.UpwardNormal * chainitem.LUOutsideSize * 0.5;
                            // With a centre Z of 2800 and an outside size of 400, the top is 3000
                            // before the floor correction.
                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName);
                            if (parameterName == "TopHeight_Meter")
                            {
                                // The _Meter form scales the rounded value, so 3000 becomes 3.
                                value = (Calc.RoundEntity(height) * 0.001).ToString();
                                return true;
                            }
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        // Without a start item this case breaks and returns true, whereas Height
                        // returns false in the same situation.
                        break;
                    }
                case "BottomHeight":
                case "BottomHeight_Meter":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {
                            var point = chainitem.CenterPoint;
                            if (get_ChainedItem(2) != null)
                            {
                                var t = StringConvert.GetParameterBracketToDouble(name, 0);
                                point = Line.Lerp(chainitem.CenterPoint, get_ChainedItem(2).CenterPoint, t);
                            }
                            // This computes exactly what Height does. The only difference is that
                            // a missing start item gives true here and false there.
                            var index0 = point - chainitem.UpwardNormal * chainitem.LUOutsideSize * 0.5;
                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName);

                            if (parameterName == "BottomHeight_Meter")
                            {
                                value = (Calc.RoundEntity(height) * 0.001).ToString();
                                return true;
                            }
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "CenterHeight":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {
                            var point = chainitem.CenterPoint;
                            if (get_ChainedItem(2) != null)
                            {
                                var t = StringConvert.GetParameterBracketToDouble(name, 0);
                                point = Line.Lerp(chainitem.CenterPoint, get_ChainedItem(2).CenterPoint, t);
                            }
                            // The centre height takes no size offset, and it has no _Meter form.
                            var height = GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "TopHeightWithInsulation":
                case "TopHeightWithInsulation_Meter":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {

                            var point = chainitem.CenterPoint;
                            if (get_ChainedItem(2) != null)
                            {
                                var t = StringConvert.GetParameterBracketToDouble(name, 0);
                                point = Line.Lerp(chainitem.CenterPoint, get_ChainedItem(2).CenterPoint, t);
                            }
                            // Insulation thickness is added beyond the outside face. With an
                            // outside size of 400 and insulation of 25, the top sits 225 above the
                            // centre.
                            var index0 = point + chainitem.UpwardNormal * (InsulationThickness + chainitem.LUOutsideSize * 0.5);
                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName);
                            if (parameterName == "TopHeightWithInsulation_Meter")
                            {
                                value = (Calc.RoundEntity(height) * 0.001).ToString();
                                return true;
                            }
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }
                    }
                    break;
                case "BottomHeightWithInsulation":
                case "BottomHeightWithInsulation_Meter":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {

                            var point = chainitem.CenterPoint;
                            if (get_ChainedItem(2) != null)
                            {
                                var t = StringConvert.GetParameterBracketToDouble(name, 0);
                                point = Line.Lerp(chainitem.CenterPoint, get_ChainedItem(2).CenterPoint, t);
                            }
                            // This mirrors the insulated top: with an outside size of 400 and
                            // insulation of 25, the bottom lies 225 below the centre.
                            var index0 = point - chainitem.UpwardNormal * (InsulationThickness + chainitem.LUOutsideSize * 0.5);
                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName);

                            if (parameterName == "BottomHeightWithInsulation_Meter")
                            {
                                value = (Calc.RoundEntity(height) * 0.001).ToString();
                                return true;
                            }
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "TopHeight1":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {
                            // The numbered variants use the single end's Point rather than an
                            // interpolated centre. Each is measured against that end's own floor,
                            // BaseFloorName1 or BaseFloorName2.
                            var point0 = chainitem.UpwardNormal * chainitem.LUOutsideSize * 0.5;

                            var index0 = chainitem.Point + point0;

                            // With the end point at Z 2800 and an outside size of 400, TopHeight1
                            // is 3000 before the correction against BaseFloorName1.
                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName1);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "TopHeight2":
                    {
                        // TopHeight2 repeats TopHeight1 on chained item 2 and corrects against
                        // BaseFloorName2.
                        var chainitem = get_ChainedItem(2);
                        if (chainitem != null)
                        {

                            var point0 = chainitem.UpwardNormal * chainitem.LUOutsideSize * 0.5;

                            var index0 = chainitem.Point + point0;

                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName2);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                // "Height1" and "Height2" are aliases of the bottom heights at each end, in
                // keeping with "Height" meaning the bottom.
                case "BottomHeight1":
                case "Height1":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {
                            var point0 = chainitem.UpwardNormal * chainitem.LUOutsideSize * 0.5;

                            // Subtracting gives the bottom at this end: for the same sizes, 2800 -
                            // 200 = 2600.
                            var index0 = chainitem.Point - point0;

                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName1);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "BottomHeight2":
                case "Height2":
                    {
                        var chainitem = get_ChainedItem(2);
                        if (chainitem != null)
                        {
                            var point0 = chainitem.UpwardNormal * chainitem.LUOutsideSize * 0.5;

                            var index0 = chainitem.Point - point0;

                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName2);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "CenterHeight1":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {
                            // No size offset is applied; this is the end point's own Z measured
                            // against BaseFloorName1.
                            var height = GetReviceHeightFromFloor(chainitem.Point.Z, this.BaseFloorName1);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "CenterHeight2":
                    {
                        var chainitem = get_ChainedItem(2);
                        if (chainitem != null)
                        {
                            var height = GetReviceHeightFromFloor(chainitem.Point.Z, this.BaseFloorName2);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "TopHeight1WithInsulation":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {
                            // Insulation is added on top of half the outside size, so an outside
                            // size of 400 with insulation of 25 puts the top 225 above the end
                            // point.
                            var point0 = chainitem.UpwardNormal * (InsulationThickness + chainitem.LUOutsideSize * 0.5);

                            var index0 = chainitem.Point + point0;

                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName1);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "TopHeight2WithInsulation":
                    {
                        var chainitem = get_ChainedItem(2);
                        if (chainitem != null)
                        {

                            var point0 = chainitem.UpwardNormal * (InsulationThickness + chainitem.LUOutsideSize * 0.5);

                            var index0 = chainitem.Point + point0;

                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName2);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "BottomHeight1WithInsulation":
                    {
                        var chainitem = get_ChainedItem(1);
                        if (chainitem != null)
                        {
                            // The insulated bottom subtracts the same 225 for those sizes, again
                            // measured against this end's floor.
                            var point0 = chainitem.UpwardNormal * (InsulationThickness + chainitem.LUOutsideSize * 0.5);

                            var index0 = chainitem.Point - point0;

                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName1);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "BottomHeight2WithInsulation":
                    {
                        var chainitem = get_ChainedItem(2);
                        if (chainitem != null)
                        {
                            var point0 = chainitem.UpwardNormal * (InsulationThickness + chainitem.LUOutsideSize * 0.5);

                            var index0 = chainitem.Point - point0;
                            var height = GetReviceHeightFromFloor(index0.Z, this.BaseFloorName2);
                            value = Calc.RoundEntity(height).ToString();
                            return true;
                        }

                        break;
                    }
                case "BaseFloorName1":
                    value = this.BaseFloorName1;
                    return true;
                case "BaseFloorName2":
                    value = this.BaseFloorName2;
                    return true;
                case "Height1_Flow":
                    // The _Flow names pick an end by airflow. Outside a reversed flow, "…1_Flow"
                    // reports end 2 and "…2_Flow" reports end 1; reversed flow gives the plain
                    // numbering. Keep these pairs in step with the cases they call.
                    if (IsReverseFlowDirection())
                    {
                        // This recursion goes through the whole method again, including the
                        // base-class check, with a name that has no arguments.
                        GetParameter("Height1", ref value);
                    }
                    else
                    {
                        GetParameter("Height2", ref value);
                    }
                    // The _Flow name always reports true, even when the called case returned false
                    // or left value unchanged.
                    return true;
                case "Height2_Flow":
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("Height2", ref value);
                    }
                    else
                    {
                        GetParameter("Height1", ref value);
                    }
                    return true;
                case "TopHeight1_Flow":
                    // The top heights swap their ends in the same way as Height1_Flow and
                    // Height2_Flow.
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("TopHeight1", ref value);
                    }
                    else
                    {
                        GetParameter("TopHeight2", ref value);
                    }
                    return true;
                case "TopHeight2_Flow":
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("TopHeight2", ref value);
                    }
                    else
                    {
                        GetParameter("TopHeight1", ref value);
                    }
                    return true;
                case "BottomHeight1_Flow":
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("BottomHeight1", ref value);
                    }
                    else
                    {
                        GetParameter("BottomHeight2", ref value);
                    }
                    return true;
                case "BottomHeight2_Flow":
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("BottomHeight2", ref value);
                    }
                    else
                    {
                        GetParameter("BottomHeight1", ref value);
                    }
                    return true;
                case "TopHeight1WithInsulation_Flow":
                    // The insulated variants follow the same swap, so every …1_Flow name reports
                    // the same end.
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("TopHeight1WithInsulation", ref value);
                    }
                    else
                    {
                        GetParameter("TopHeight2WithInsulation", ref value);
                    }
                    return true;
                case "TopHeight2WithInsulation_Flow":
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("TopHeight2WithInsulation", ref value);
                    }
                    else
                    {
                        GetParameter("TopHeight1WithInsulation", ref value);
                    }
                    return true;
                case "BottomHeight1WithInsulation_Flow":
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("BottomHeight1WithInsulation", ref value);
                    }
                    else
                    {
                        GetParameter("BottomHeight2WithInsulation", ref value);
                    }
                    return true;
                case "BottomHeight2WithInsulation_Flow":
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("BottomHeight2WithInsulation", ref value);
                    }
                    else
                    {
                        GetParameter("BottomHeight1WithInsulation", ref value);
                    }
                    return true;
                case "BaseFloorName1_Flow":
                    // The floor names swap under the same rule, so a _Flow height and the matching
                    // _Flow floor name always refer to the same end.
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("BaseFloorName1", ref value);
                    }
                    else
                    {
                        GetParameter("BaseFloorName2", ref value);
                    }
                    return true;
                case "BaseFloorName2_Flow":
                    if (IsReverseFlowDirection())
                    {
                        GetParameter("BaseFloorName2", ref value);
                    }
                    else
                    {
                        GetParameter("BaseFloorName1", ref value);
                    }
                    return true;
                case "OldFormatedSize":
                    // OldFormatedSize returns the same FormatedSize text, so both names produce
                    // identical labels.
                    value = FormatedSize;
                    return true;
                case "FormatedSize":
                    value = FormatedSize;
                    return true;
                case "FormatedSizeNoUnit":
                    value = FormatedSizeNoUnit;
                    return true;
                case "FormatedSizeVertical":
                    value = FormatedSizeVertical;
                    return true;
                case "FormatedSizeReverse":
                    value = FormatedSizeReverse;
                    return true;
                case "FormatedSizeNoUnitReverse":
                    value = FormatedSizeNoUnitReverse;
                    return true;
                case "FlowInPoint":
                    {
                        // Both ends must exist. Otherwise value is left unchanged and the method
                        // still returns true.
                        if (items[1] != null && items[2] != null)
                        {
                            var flowInPoint = items[1].Point;
                            var point = base.FindEntity(this.PurposeID) as Purpose;
                            // The flow direction here comes from the purpose entity, not from
                            // IsReverseFlowDirection. Without a purpose, flow runs from item 1 to
                            // item 2.
                            if (point != null && point.IsFlowReverse())
                            {
                                flowInPoint = items[2].Point;
                            }
                            value = flowInPoint.ToString();
                        }
                        break;
                    }
                case "FlowOutPoint":
                    {
                        if (items[1] != null && items[2] != null)
                        {
                            // FlowOutPoint makes the same purpose check as FlowInPoint and takes
                            // the opposite end, so for a given purpose the two always name
                            // different ends.
                            var flowOutPoint = items[2].Point;
                            var point = base.FindEntity(this.PurposeID) as Purpose;
                            if (point != null && point.IsFlowReverse())
                            {
                                flowOutPoint = items[1].Point;
                            }
                            value = flowOutPoint.ToString();
                        }
                        break;
                    }
                case "UpperPoint1":
                    {
                        var ci = items[1];
                        if (ci != null)
                        {
                            // The corner points offset the end point by half the outside width
                            // along YVector and half the outside height along Normal. The four
                            // sign combinations give the four corners. The Upper points use item 1
                            // and the Lower points use item 2.
                            var ny = ci.YVector * Size.WOutside * 0.5 + ci.Normal * Size.HOutside * 0.5 + ci.Point;
                            // With a WOutside of 400 and an HOutside of 300, UpperPoint1 is the
                            // end point moved 200 along YVector and 150 along Normal.
                            value = ny.ToString();
                        }
                        return true;
                    }
                case "UpperPoint2":
                    {
                        var ci = items[1];
                        if (ci != null)
                        {
                            // UpperPoint2 is the corner at +Normal and -YVector.
                            var ny = ci.Normal * Size.HOutside * 0.5 - ci.YVector * Size.WOutside * 0.5;
                            var rp = ci.Point + ny;
                            value = rp.ToString();
                        }


                        return true;
                    }
                case "UpperPoint3":
                    {
                        var ci = items[1];
                        if (ci != null)
                        {
                            // Subtracting both halves gives the corner diagonally opposite
                            // UpperPoint1.
                            var ny = ci.YVector * Size.WOutside * 0.5 +  ci.Normal * Size.HOutside * 0.5;
                            var np =   ci.Point - ny;
                            value = np.ToString();
                        }

                        return true;
                    }
                case "UpperPoint4":
                    {
                        var ci = items[1];
                        if (ci != null)
                        {
                            // UpperPoint4 is the corner at -Normal and +YVector, which completes
                            // the four combinations.
                            var ny = ci.Normal * Size.HOutside * 0.5;
                            var np =   ci.Point - ny;
                            var nz = ci.YVector * Size.WOutside * 0.5;
                            var rp = np + nz;
                            value = rp.ToString();
                        }
                        return true;
                    }
                case "LowerPoint1":
                    {
                        var ci = items[2];
                        if (ci != null)
                        {
                            // LowerPoint1 to LowerPoint4 use the same four sign combinations in
                            // the same order, taken from items[2].
                            var ny = ci.YVector * Size.WOutside * 0.5 +ci.Normal * Size.HOutside * 0.5;

                            var rp = ci.Point + ny;
                            value = rp.ToString();
                        }
                        return true;
                    }
                case "LowerPoint2":
                    {
                        var ci = items[2];
                        if (ci != null)
                        {
                            // The factor -1 flips YVector, giving +Normal and -YVector to match
                            // UpperPoint2.
                            var zp = ci.YVector * Size.WOutside * 0.5 * -1 + ci.Normal * Size.HOutside * 0.5;
                            var ny = ci.Point + zp;
                            value = ny.ToString();
                        }


                        return true;
                    }
                case "LowerPoint3":
                    {
                        var ci = items[2];
                        if (ci != null)
                        {
                            var no = ci.YVector * Size.WOutside * 0.5 * -1 - ci.Normal * Size.HOutside * 0.5;
                            var np = ci.Point + no;
                            value = np.ToString();
                        }

                        return true;
                    }
                case "LowerPoint4":
                    {
                        var ci = items[2];
                        if (ci != null)
                        {
                            var no = ci.YVector * Size.WOutside * 0.5 * 1 - ci.Normal * Size.HOutside * 0.5;
                            var nq = ci.Point + no;
                            value = nq.ToString();
                        }

                        return true;
                    }
                case "RightPointOfUpper":
                    {
                        var ii = items[1];
                        var ic = items[2];
                        if (ii != null && ic != null)
                        {
                            // The "OfUpper" values take the end-2 rectangle's shape and re-centre
                            // it on end 1, so both ends are described with the same section.
                            var r = ic.GetRectangle();
                            r.Center = ii.Point;
                            // Only the centre is replaced, so the size GetRectangle gave end 2 is
                            // reused at end 1.
                            value = r.Right.ToString();
                        }
                        return true;
                    }
                case "TopPointOfUpper":
                    {
                        var ii = items[1];
                        var ic = items[2];
                        if (ii != null && ic != null)
                        {
                            var r = ic.GetRectangle();
                            r.Center = ii.Point;
                            value = r.Top.ToString();
                        }
                        return true;
                    }
                case "LeftPointOfUpper":
                    {
                        var ii = items[1];
                        var ic = items[2];
                        if (ii != null && ic != null)
                        {
                            var r = ic.GetRectangle();
                            r.Center = ii.Point;
                            value = r.Left.ToString();
                        }
                        return true;
                    }
                case "BottomPointOfUpper":
                    {
                        var ii = items[1];
                        var ic = items[2];
                        if (ii != null && ic != null)
                        {
                            var r = ic.GetRectangle();
                            r.Center = ii.Point;
                            value = r.Bottom.ToString();
                        }
                        return true;
                    }
                case "RightPointOfLower":
                    {
                        var ic = items[2];
                        if (ic != null)
                        {
                            // The Lower variants use end 2's rectangle exactly as GetRectangle
                            // returned it, with no re-centring.
                            var r = ic.GetRectangle();
                            value = r.Right.ToString();
                        }
                        return true;
                    }
                case "TopPointOfLower":
                    {
                        var ic = items[2];
                        if (ic != null)
                        {
                            var r = ic.GetRectangle();
                            value = r.Top.ToString();
                        }
                        return true;
                    }
                case "LeftPointOfLower":
                    {
                        var ic = items[2];
                        if (ic != null)
                        {
                            var r = ic.GetRectangle();
                            value = r.Left.ToString();
                        }
                        return true;
                    }
                case "BottomPointOfLower":
                    {
                        var ic = items[2];
                        if (ic != null)
                        {
                            var r = ic.GetRectangle();
                            value = r.Bottom.ToString();
                        }
                        return true;
                    }
                case "OnLineTopOfUpper":
                case "OnLineTopOfUpperInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        var ii = items[1];
                        var ic = items[2];
                        if (ii != null && ic != null)
                        {
                            var r = ic.GetRectangle();
                            if (parameterName == "OnLineTopOfUpperInsulation")
                            {
                                // Insulation widens each side by its thickness on both faces. A
                                // 400×300 section with 25 insulation becomes 450×350.
                                r.Width = r.Width + InsulationThickness * 2;
                                r.Height = r.Height + InsulationThickness * 2;
                            }
                            // Re-centring comes after the widening, so the insulated rectangle is
                            // also centred on end 1.
                            r.Center = ii.Point;
                            // The edge index selects the side: 0 top, 1 left, 2 bottom, 3 right,
                            // going by the case names. t runs from the edge's start (0) to its end
                            // (1).
                            var es = r.get_EdgeLine(0);
                            var es2 = r.get_EdgeLine(0);
                            // es and es2 come from the same edge index, so this is the point at
                            // ratio t from that edge's start to its end; t = 0.5 gives the edge
                            // midpoint.
                            var tp = Line.Lerp(es2.S, es.E, t);
                            value = tp.ToString();
                        }
                        return true;
                    }
                case "OnLineLeftOfUpper":
                case "OnLineLeftOfUpperInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        var ii = items[1];
                        var ic = items[2];
                        if (ii != null && ic != null)
                        {
                            var r = ic.GetRectangle();
                            if (parameterName == "OnLineLeftOfUpperInsulation")
                            {
                                r.Width = r.Width + InsulationThickness * 2;
                                r.Height = r.Height + InsulationThickness * 2;
                            }
                            r.Center = ii.Point;
                            var es = r.get_EdgeLine(1);
                            var es2 = r.get_EdgeLine(1);
                            var tp = Line.Lerp(es2.S, es.E, t);
                            value = tp.ToString();
                        }


                        return true;
                    }
                case "OnLineBottomOfUpper":
                case "OnLineBottomOfUpperInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        var ii = items[1];
                        var ic = items[2];
                        if (ii != null && ic != null)
                        {
                            var r = ic.GetRectangle();
                            if (parameterName == "OnLineBottomOfUpperInsulation")
                            {
                                r.Width = r.Width + InsulationThickness * 2;
                                r.Height = r.Height + InsulationThickness * 2;
                            }
                            r.Center = ii.Point;
                            var es = r.get_EdgeLine(2);
                            var es2 = r.get_EdgeLine(2);
                            var tp = Line.Lerp(es2.S, es.E, t);
                            value = tp.ToString();
                        }
                        return true;
                    }
                case "OnLineRightOfUpper":
                case "OnLineRightOfUpperInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        var ii = items[1];
                        var ic = items[2];
                        if (ii != null && ic != null)
                        {
                            var r = ic.GetRectangle();
                            if (parameterName == "OnLineRightOfUpperInsulation")
                            {
                                r.Width = r.Width + InsulationThickness * 2;
                                r.Height = r.Height + InsulationThickness * 2;
                            }
                            r.Center = ii.Point;
                            var es = r.get_EdgeLine(3);
                            var es2 = r.get_EdgeLine(3);
                            var tp = Line.Lerp(es2.S, es.E, t);
                            value = tp.ToString();
                        }
                        return true;
                    }
                case "OnLineTopOfLower":
                case "OnLineTopOfLowerInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);

                        var ic = items[2];
                        if (ic != null)
                        {
                            var r = ic.GetRectangle();
                            if (parameterName == "OnLineTopOfLowerInsulation")
                            {
                                r.Width = r.Width + InsulationThickness * 2;
                                r.Height = r.Height + InsulationThickness * 2;
                                // For the Lower edges, re-centring happens only in the insulation
                                // branch. The plain branch keeps the rectangle where GetRectangle
                                // placed it.
                                r.Center = ic.Point;
                            }
                            var es = r.get_EdgeLine(0);
                            var es2 = r.get_EdgeLine(0);
                            var tp = Line.Lerp(es2.S, es.E, t);
                            value = tp.ToString();
                        }
                        return true;
                    }
                case "OnLineLeftOfLower":
                case "OnLineLeftOfLowerInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        var ic = items[2];
                        if (ic != null)
                        {
                            var r = ic.GetRectangle();
                            if (parameterName == "OnLineLeftOfLowerInsulation")
                            {
                                r.Width = r.Width + InsulationThickness * 2;
                                r.Height = r.Height + InsulationThickness * 2;
                                r.Center = ic.Point;
                            }
                            var es = r.get_EdgeLine(1);
                            var es2 = r.get_EdgeLine(1);
                            var tp = Line.Lerp(es2.S, es.E, t);
                            value = tp.ToString();
                        }
                        return true;
                    }
                case "OnLineBottomOfLower":
                case "OnLineBottomOfLowerInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);
                        var ic = items[2];
                        if (ic != null)
                        {
                            var r = ic.GetRectangle();
                            if (parameterName == "OnLineBottomOfLowerInsulation")
                            {
                                r.Width = r.Width + InsulationThickness * 2;
                                r.Height = r.Height + InsulationThickness * 2;
                                r.Center = ic.Point;
                            }
                            var es = r.get_EdgeLine(2);
                            var es2 = r.get_EdgeLine(2);
                            var tp = Line.Lerp(es2.S, es.E, t);
                            value = tp.ToString();
                        }
                        return true;
                    }
                case "OnLineRightOfLower":
                case "OnLineRightOfLowerInsulation":
                    {
                        var t = StringConvert.GetParameterBracketToDouble(name, 0);

                        var ic = items[2];
                        if (ic != null)
                        {
                            var r = ic.GetRectangle();
                            if (parameterName == "OnLineRightOfLowerInsulation")
                            {
                                r.Width = r.Width + InsulationThickness * 2;
                                r.Height = r.Height + InsulationThickness * 2;
                                r.Center = ic.Point;
                            }
                            var es = r.get_EdgeLine(3);
                            var es2 = r.get_EdgeLine(3);
                            var tp = Line.Lerp(es2.S, es.E, t);
                            value = tp.ToString();
                        }


                        return true;
                    }
                case "AirVelocity":
                    // The airflow figures are reported through their own ToString, with no unit
                    // conversion in this method.
                    value = AirVelocity.ToString();

                    return true;
                case "AirCircleVelocity":
                    value = AirCircleVelocity.ToString();

                    return true;
                case "ReynoldsNumber":
                    value = ReynoldsNumber.ToString();

                    return true;
                case "FrictionCoefficient":
                    value = FrictionCoefficient.ToString();

                    return true;
                case "PressureLossUnit":
                    value = PressureLossUnit.ToString();
                    return true;

                case "RoughnessDegreeRevice":
                    value = RoughnessDegreeRevice.ToString();
                    return true;
                case "HideMarkScale":
                    // The scale is held as a fraction and reported as a percentage, so 0.5 becomes
                    // "50".
                    value = (HideMarkScale * 100).ToString();
                    return true;
                case "HideMarkHide":
                    // The flag is written as the literal text True or False.
                    value = HideMarkHide ? "True" : "False";

                    return true;
                case "StartPoint":
                    value = StartPoint.ToString();
                    return true;
                case "EndPoint":
                    value = EndPoint.ToString();
                    return true;
                case "T16":
                    // When T16 does not apply, the case returns true with value unchanged, so
                    // labels show whatever value was passed in.
                    if (!IsUseT16())
                    {
                        return true;
                    }
                    // When T16 applies, its flag is reported as the text True or False, like
                    // HideMarkHide.
                    value = T16 ? "True" : "False";

                    return true;
                case "ParentDiffuserID":
                    // Without a following diffuser, value is left unchanged and the call still
                    // counts as handled.
                    var diff = GetNextDiffuser();
                    if (diff == null)
                    {
                        return true;
                    }
                    var id = diff.GetConnectedDiffuserRepresentativeID();
                    value = id.ToString();
                    return true;
                default:
                    // Only here is a name reported as unknown. Every case that breaks falls
                    // through to the final return true.
                    return false;
            }
            return true;
        }
        #endregion
    }
}
