/*
 * Saves a flexible pipe's state to a named-key writer and exposes its values through a
 * string-named parameter interface for reading and editing. Write saves the base entity first,
 * then size, lengths, hide areas, vertices, mark offsets, mark visibility and purpose mark points
 * in a fixed order. GetParameter answers Height and BaseFloorName before the base class, then
 * tries the base, then checks names one after another; the `_Flow` names call back into
 * GetParameter with an end-specific name chosen by flow direction. SetParameter changes size by
 * looking up a pipe part with the changed size and switching PartsID. GetPropertyIDs builds the
 * list of property names offered for this pipe.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// フレキシブル管
    /// </summary>
    public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
    {
        /// <summary>
        /// Writes the base entity first, then this class's fields in a fixed order. Each optional
        /// member first writes a boolean flag under its own name. When the flag is true, indexed
        /// entries follow, and a count is written after the entries under the name plus "Count".
        /// Example: two hide areas give HideAreasKey.0 and HideAreasKey.1, values under the
        /// prefixes "HideAreas.0." and "HideAreas.1.", and then HideAreasCount = 2. A reader has to
        /// check the flag before it looks for entries or a count.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            if (this.size != null)
            {
                writer.WriteBoolean("Size", true);
                // The size object writes its own fields, each under the "Size." prefix.
                this.size.Write(writer, "Size.");
            }
            else
            {
                writer.WriteBoolean("Size", false);
            }

            // Both lengths are computed from the current geometry at save time, so the saved
            // numbers match the shape as it stands when Write runs.
            writer.WriteDouble("LengthCenterLines", GetCenterLength());
            writer.WriteDouble("LengthRealLines", GetRealLength());

            if (this.hideAreas != null)
            {
                writer.WriteBoolean("HideAreas", true);
                // One running index numbers each key entry and its value entry in the order the
                // dictionary lists its keys, so key N and value N always belong together.
                int index = 0;
                foreach (uint key in this.hideAreas.Keys)
                {
                    writer.WriteID("HideAreasKey." + index, key);
                    hideAreas[key].Write(writer, "HideAreas." + index + ".");
                    ++index;
                }
                writer.WriteInt32("HideAreasCount", index);
            }
            else
            {
                writer.WriteBoolean("HideAreas", false);
            }

            if (this.vertexs != null)
            {
                writer.WriteBoolean("Vertexs", true);
                // Vertices are saved in list order, so index N in the output is position N in the
                // vertex list.
                for (int index = 0; index < vertexs.Count; ++index)
                {
                    vertexs[index].Write(writer, "Vertexs." + index + ".");
                }
                writer.WriteInt32("VertexsCount", vertexs.Count);
            }
            else
            {
                writer.WriteBoolean("Vertexs", false);
            }

            writer.WriteDouble("StraightLengthS", straightLengthS);
            writer.WriteDouble("StraightLengthE", straightLengthE);
            writer.WriteBoolean("CodePartsPathMode", codePartsPathMode);
            writer.WriteString("Code", code);
            if (this.singleMarkOffsets != null)
            {
                writer.WriteBoolean("SingleMarkOffsets", true);
                int index = 0;
                foreach (uint key in this.singleMarkOffsets.Keys)
                {
                    writer.WriteID("SingleMarkOffsetsKey." + index, key);
                    // Each offset value is a single point, saved directly under the same index as
                    // its key.
                    Point value = singleMarkOffsets[key];
                    writer.WritePoint("SingleMarkOffsets." + index, value);
                    ++index;
                }
                writer.WriteInt32("SingleMarkOffsetsCount", index);
            }
            else
            {
                writer.WriteBoolean("SingleMarkOffsets", false);
            }

            writer.WriteDouble("Direction", direction);
            writer.WriteBoolean("MarkHide", markHide);
            // This list holds the viewport IDs in which the purpose mark is hidden. SetParameter's
            // PurposeMarkDisp branch adds IDs to it and removes IDs from it.
            if (this.markHideViewIDs != null)
            {
                writer.WriteBoolean("MarkHideViewIDs", true);
                for (int index = 0; index < markHideViewIDs.Count; ++index)
                {
                    writer.WriteID("MarkHideViewIDs." + index, markHideViewIDs[index]);
                }
                writer.WriteInt32("MarkHideViewIDsCount", markHideViewIDs.Count);
            }
            else
            {
                writer.WriteBoolean("MarkHideViewIDs", false);
            }

            if (this.purposeMarkPoints != null)
            {
                writer.WriteBoolean("PurposeMarkPoints", true);
                int index = 0;
                foreach (uint key in this.purposeMarkPoints.Keys)
                {
                    // Values that are not a PointArray are skipped, with neither key nor points
                    // written, but the index still advances. Example: with three keys where the
                    // middle value is not a PointArray, entries 0 and 2 are written and
                    // PurposeMarkPointsCount is 3, so a reader must allow for missing indices.
                    PointArray value = purposeMarkPoints[key] as PointArray;
                    if (value != null)
                    {
                        writer.WriteID("PurposeMarkPointsKey." + index, key);
                        // Each array writes its own point count before its points, so every array
                        // can be read back at its own length.
                        writer.WriteInt32("PurposeMarkPoints." + index + ".Count", value.Count);
                        for (int pindex = 0; pindex < value.Count; ++pindex)
                        {
                            Point point = value[pindex];
                            writer.WritePoint("PurposeMarkPoints." + index + "." + pindex, point);
                        }
                    }
                    ++index;
                }
                writer.WriteInt32("PurposeMarkPointsCount", index);
            }
            else
            {
                writer.WriteBoolean("PurposeMarkPoints", false);
            }
            // Keeps this object reachable until every write above has finished.
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Returns true when the name is handled and puts the result into value. Height and
        /// BaseFloorName are answered before the base class, so they take precedence over any base
        /// handling of those names. Every other name reaches this class's checks only if the base
        /// class declines it. A name that matches nothing here returns false. Many height branches
        /// return true without touching value when the chained end item is missing, so the caller
        /// gets whatever value it passed in.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if (name == "Height")
            {
                // Like the other height branches, chained item 1 is read only after a presence
                // check.
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                // The height is the Z of chained item 1's centre, passed with BaseFloorName to
                // GetReviceHeightFromFloor and then rounded with Calc.RoundEntity before being
                // turned into text.
                var pt = get_ChainedItem(1).CenterPoint;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(pt.Z, BaseFloorName));

                value = height.ToString();
                GC.KeepAlive(this);
                return true;
            }
            else if (name == "BaseFloorName")
            {
                // Returns the floor name as stored, with no conversion.
                value = BaseFloorName; 
                return true;
            }

            if (base.GetParameter(name, ref value)) return true;

            // The branches for parameters that carry parenthesised or bracketed arguments compare
            // against this stripped name. Plain names are compared in full against name.
            string parameterName = StringConvert.GetParameterName(name);

            if (name == "Pipe_Gas")
            {
                // Pipe_Gas and Pipe_Liquid read the gas and liquid fields of the current Size.
                // SetParameter changes these fields only by switching to a matching part.
                value = Size.GasInside.ToString();
            }
            else if (name == "Pipe_Liquid")
            {
                value = Size.LiquidInside.ToString();
            }
            else if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name))
            {
                // Any name that the application size table knows as a property name reads Value1,
                // the same as PipeSize, so size-list-specific names all map to this one field.
                value = Size.Value1.ToString();
            }
            else if (name == "PartsSubSetCode")
            {
                // Reads the property under the same key that SetParameter writes for
                // PartsSubSetCode, so the two calls round-trip the value.
                value = GetPropertyValue("略号");
            }
            else if (name == "PipeName")
            {
                value = GetPropertyValue("名称");
            }
            else if (parameterName == "ConnectPoint")
            {
                // The index is parsed from the first parenthesised argument and selects the
                // connection item whose point is returned.
                int index = StringConvert.ToInt16(
                    StringConvert.GetParameterParenthesis(name, 0));
                value = items[index].Point.ToString();
            }
            else if (parameterName == "StartPoint")
            {
                value = StartPoint.ToString();
            }
            else if (parameterName == "EndPoint")
            {
                value = EndPoint.ToString();
            }
            else if (parameterName == "OnLine")
            {
                // OnLine takes an item index from parentheses and a factor from brackets, and both
                // are passed to get_OnLinePoint.
                int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                double factor = StringConvert.GetParameterBracketToDouble(name, 0);
                value = get_OnLinePoint(index, factor).ToString();
            }
            else if (name == "TopHeight")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                // The top lies half of Size.Value2 along chained item 1's upward normal. Example:
                // with Value2 = 100, a normal of (0,0,1) and a centre Z of 2000, the top Z is 2050
                // before the floor-relative conversion.
                Point offset =
                    get_ChainedItem(1).UpwardNormal *
                    Size.Value2 * 0.5;
                Point top =
                    get_ChainedItem(1).CenterPoint + offset;
                double height =
                    Calc.RoundEntity(GetReviceHeightFromFloor(top.Z, BaseFloorName));
                value = height.ToString();
            }
            else if (name == "BottomHeight")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                Point offset =
                    get_ChainedItem(1).UpwardNormal *
                    Size.Value2 * 0.5;
                // The bottom uses the same offset as TopHeight but subtracts it. With the numbers
                // from the TopHeight example, the bottom Z is 1950.
                Point bottom =
                    get_ChainedItem(1).CenterPoint - offset;
                double height =
                    Calc.RoundEntity(GetReviceHeightFromFloor(bottom.Z, BaseFloorName));
                value = height.ToString();
            }
            else if (name == "CenterHeight")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                // This is the same calculation as Height. It runs only if the base class did not
                // claim CenterHeight, whereas Height is answered before the base is asked.
                Point center =
                    get_ChainedItem(1).CenterPoint;
                double height =
                    Calc.RoundEntity(GetReviceHeightFromFloor(center.Z, BaseFloorName));
                value = height.ToString();
            }
            else if (name == "TopHeightWithInsulation")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                // The insulation thickness is added to the half height. Example: with Value2 = 100
                // and InsulationThickness = 20, the offset is 70 along the normal.
                Point offset =
                    get_ChainedItem(1).UpwardNormal *
                    (InsulationThickness + Size.Value2 * 0.5);
                Point top =
                    get_ChainedItem(1).CenterPoint + offset;
                double height =
                    Calc.RoundEntity(GetReviceHeightFromFloor(top.Z, BaseFloorName));
                value = height.ToString();
            }
            else if (name == "BottomHeightWithInsulation")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                Point offset =
                    get_ChainedItem(1).UpwardNormal *
                    (InsulationThickness + Size.Value2 * 0.5);
                Point bottom =
                    get_ChainedItem(1).CenterPoint - offset;
                double height =
                    Calc.RoundEntity(GetReviceHeightFromFloor(bottom.Z, BaseFloorName));
                value = height.ToString();
            }
            else if (name == "PurposeMarkDisp")
            {
                // The value is IsMarkHide's result for the current viewport. SetParameter compares
                // the requested value against the same call, so the two stay consistent.
                bool toShow = IsMarkHide(this.CurrentViewportID);
                value = toShow.ToString();
            }
            else if (name == "Height1")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                // The numbered variants measure from one end each: suffix 1 uses chained item 1
                // with BaseFloorName1, and suffix 2 uses chained item 2 with BaseFloorName2. Each
                // returns early if its own item is missing.
                var pt = get_ChainedItem(1).CenterPoint;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(pt.Z, BaseFloorName1));

                value = height.ToString();
            }
            else if (name == "Height2")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(2)) return true;

                var pt = get_ChainedItem(2).CenterPoint;
                // End 2 is measured against BaseFloorName2, so the two ends can report heights
                // against different floors.
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(pt.Z, BaseFloorName2));

                value = height.ToString();
            }
            else if (name == "TopHeight1")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                var offset = get_ChainedItem(1).UpwardNormal * Size.Value2 * 0.5;
                var top = get_ChainedItem(1).CenterPoint + offset;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(top.Z, BaseFloorName1));
                value = height.ToString();
            }
            else if (name == "TopHeight2")
            {
                // Like the sibling branches, this one reads chained item 2 only after a presence
                // check.
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(2)) return true;

                var offset = get_ChainedItem(2).UpwardNormal * Size.Value2 * 0.5;
                var top = get_ChainedItem(2).CenterPoint + offset;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(top.Z, BaseFloorName2));
                value = height.ToString();
            }
            else if (name == "BottomHeight1")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                var offset = get_ChainedItem(1).UpwardNormal * Size.Value2 * 0.5;
                var bottom = get_ChainedItem(1).CenterPoint - offset;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(bottom.Z, BaseFloorName1));

                value = height.ToString();
            }
            else if (name == "BottomHeight2")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(2)) return true;

                // The half-height offset comes from Size.Value2 at both ends, so this subtraction
                // mirrors TopHeight2.
                var offset = get_ChainedItem(2).UpwardNormal * Size.Value2 * 0.5;
                var bottom = get_ChainedItem(2).CenterPoint - offset;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(bottom.Z, BaseFloorName2));

                value = height.ToString();
            }
            else if (name == "CenterHeight1")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                var pt = get_ChainedItem(1).CenterPoint;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(pt.Z, BaseFloorName1));
                value = height.ToString();
            }
            else if (name == "CenterHeight2")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(2)) return true;

                var pt = get_ChainedItem(2).CenterPoint;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(pt.Z, BaseFloorName2));

                value = height.ToString();
            }
            else if (name == "TopHeight1WithInsulation")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                var offset = get_ChainedItem(1).UpwardNormal * (InsulationThickness + Size.Value2 * 0.5);
                var top = get_ChainedItem(1).CenterPoint + offset;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(top.Z, BaseFloorName1));

                value = height.ToString();
            }
            else if (name == "TopHeight2WithInsulation")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(2)) return true;

                var offset = get_ChainedItem(2).UpwardNormal * (InsulationThickness + Size.Value2 * 0.5);
                var top = get_ChainedItem(2).CenterPoint + offset;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(top.Z, BaseFloorName2));

                value = height.ToString();
            }
            else if (name == "BottomHeight1WithInsulation")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(1)) return true;

                var offset = get_ChainedItem(1).UpwardNormal * (InsulationThickness + Size.Value2 * 0.5);
                var bottom = get_ChainedItem(1).CenterPoint - offset;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(bottom.Z, BaseFloorName1));
                value = height.ToString();
            }
            else if (name == "BottomHeight2WithInsulation")
            {
                if (ChainedItems == null) return true;
                if (!ChainedItems.ContainsKey(2)) return true;

                // The same insulated offset as TopHeight2WithInsulation, subtracted from end 2's
                // centre.
                var offset = get_ChainedItem(2).UpwardNormal * (InsulationThickness + Size.Value2 * 0.5);
                var bottom = get_ChainedItem(2).CenterPoint - offset;
                var height = Calc.RoundEntity(GetReviceHeightFromFloor(bottom.Z, BaseFloorName2));

                value = height.ToString();
            }
            else if (parameterName == "Length")
            {
                // Each length is taken from its property at the time of the call.
                var length = Length;
                value = length.ToString();
            }
            else if (parameterName == "LengthCenterLines")
            {
                var length = LengthCenterLines;
                value = length.ToString();
            }
            else if (parameterName == "LengthRealLines")
            {
                var length = LengthRealLines;
                value = length.ToString();
            }
            else if (parameterName == "BaseFloorName1")
            {
                // The per-end floor names are the values that the BaseFloorName _Flow names pick
                // between.
                value = BaseFloorName1;
            }
            else if (parameterName == "BaseFloorName2")
            {
                value = BaseFloorName2;
            }
            else if (name == "Height1_Flow")
            {   
                // Each `_Flow` name maps onto an end-specific name. When IsReverseFlowDirection is
                // true, the numbers are kept; otherwise they are swapped. Example: Height1_Flow
                // with normal direction returns Height2. The nested GetParameter call goes through
                // the base class first, and its return value is ignored. This branch always ends
                // in true, even when the target left value unchanged because its end item was
                // missing.
                if(IsReverseFlowDirection())
                    GetParameter("Height1", ref value);  
                else
                    GetParameter("Height2", ref value);
            }
            else if (name == "Height2_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("Height2", ref value);
                else
                    GetParameter("Height1", ref value);
            }
            else if (name == "TopHeight1_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("TopHeight1", ref value);
                else
                    GetParameter("TopHeight2", ref value);
            }
            else if (name == "TopHeight2_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("TopHeight2", ref value);
                else
                    GetParameter("TopHeight1", ref value);
            }
            else if (name == "BottomHeight1_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("BottomHeight1", ref value);
                else
                    GetParameter("BottomHeight2", ref value);
            }
            else if (name == "BottomHeight2_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("BottomHeight2", ref value);
                else
                    GetParameter("BottomHeight1", ref value);
            }

            else if (name == "TopHeight1WithInsulation_Flow")
            {
                // The insulated `_Flow` names swap ends the same way as the plain height names
                // above.
                if (IsReverseFlowDirection())
                    GetParameter("TopHeight1WithInsulation", ref value);
                else
                    GetParameter("TopHeight2WithInsulation", ref value);
            }
            else if (name == "TopHeight2WithInsulation_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("TopHeight2WithInsulation", ref value);
                else
                    GetParameter("TopHeight1WithInsulation", ref value);
            }
            else if (name == "BottomHeight1WithInsulation_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("BottomHeight1WithInsulation", ref value);
                else
                    GetParameter("BottomHeight2WithInsulation", ref value);
            }
            else if (name == "BottomHeight2WithInsulation_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("BottomHeight2WithInsulation", ref value);
                else
                    GetParameter("BottomHeight1WithInsulation", ref value);
            }
            else if (name == "BaseFloorName1_Flow")
            {
                // Floor names follow the same swap, so a `_Flow` height and its `_Flow` floor name
                // refer to the same end.
                if (IsReverseFlowDirection())
                    GetParameter("BaseFloorName1", ref value);
                else
                    GetParameter("BaseFloorName2", ref value);
            }
            else if (name == "BaseFloorName2_Flow")
            {
                if (IsReverseFlowDirection())
                    GetParameter("BaseFloorName2", ref value);
                else
                    GetParameter("BaseFloorName1", ref value);
            }
            else if (parameterName == "OldFormatedSize")
            {
                // The old and current names both return the same formatted size text.
                value = FormatedSize;
            }
            else if (parameterName == "FormatedSize")
            {
                value = FormatedSize;
            }
            else if (parameterName == "MaxRadius")
            {
                var val = this.MaxRadius;
                // A zero MaxRadius gives an empty string, while a zero MaxRadiusSingle below gives
                // null, so callers see two different "unset" results.
                value = val != 0.0 ? val.ToString() : "";
            }
            else if (parameterName == "MaxRadiusSingle")
            {
                var val = this.MaxRadiusSingle;
                value = val != 0.0 ? val.ToString() : null;
            }
            else if (name == "Count")
            {
                int count = VertexCount;
                value = count.ToString();
            }
            else if (parameterName == "FlowInPoint")
            {
                // The start point is used unless the entity found by PurposeID is a Purpose that
                // reports reverse flow, in which case the end point is used. If no Purpose is
                // found, the start point is kept.
                Point ptStart = StartPoint;
                Purpose targetPurpose = FindEntity(PurposeID) as Purpose;
                if (targetPurpose != null && targetPurpose.IsFlowReverse()) ptStart = EndPoint;
                value = ptStart.ToString();
            }
            else if (parameterName == "FlowOutPoint")
            {
                // This mirrors FlowInPoint: the end point is used unless the Purpose reports
                // reverse flow.
                Point ptEnd = EndPoint;
                Purpose targetPurpose = FindEntity(PurposeID) as Purpose;
                if (targetPurpose != null && targetPurpose.IsFlowReverse()) ptEnd = StartPoint;
                value = ptEnd.ToString();
            }
            else if (parameterName == "AirVelocity")
            {
                double airVelocity = AirVelocity;
                value = airVelocity.ToString();
            }
            else if (parameterName == "AirCircleVelocity")
            {
                // AirCircleVelocity reads the same AirVelocity value as AirVelocity.
                double airVelocity = AirVelocity;
                value = airVelocity.ToString();
            }
            else if (parameterName == "ReynoldsNumber")
            {
                // Each calculated value is read from its property when requested and is not cached
                // here.
                double reynoldsNumber = ReynoldsNumber;
                value = reynoldsNumber.ToString();
            }
            else if (parameterName == "FrictionCoefficient")
            {
                double frictionCoefficient = FrictionCoefficient;
                value = frictionCoefficient.ToString();
            }
            else if (parameterName == "PressureLossUnit")
            {
                double pressureLoss = PressureLossUnit;
                value = pressureLoss.ToString();
            }
            else
            {
                // Two bracketed numbers are parsed before the name is checked. Only OnLineRidge
                // uses them, and any other name gets false.
                double firstIndex = StringConvert.GetParameterBracketToDouble(name, 0);
                double secondIndex = StringConvert.GetParameterBracketToDouble(name, 1);

                if (parameterName == "OnLineRidge")
                {
                    Point pt = get_OnLineRidge(firstIndex, secondIndex);
                    value = pt.ToString();
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // Every branch that falls through to here counts as handled, including the `_Flow`
            // branches whose nested call may have found nothing.
            return true;
        }

        /// <summary>
        /// The base class is tried first, and nothing below runs when it handles the name. The
        /// handled flag decides the return value, so a branch that leaves it false reports the name
        /// as unhandled even after reaching its code.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
                return true;

            bool handled = false;
            if (name == "Pipe_Gas")
            {
                // A value that parses to near zero is ignored, and handled stays false, so the
                // method returns false. Any other value sets handled to true even if no matching
                // part is found.
                double dValue = StringConvert.ToDouble(value);
                // zero以外が設定された場合
                if (!Calc.IsNearZero(dValue))
                {
                    handled = true;

                    // A copy of the current size is changed in one field and then used as the
                    // search key, so every other size field must still match the part that is
                    // found.
                    var newSize = new Size();
                    newSize.Copy(this.Size);
                    newSize.GasInside = StringConvert.ToDouble(value);

                    PartsID partsID = null;
                    PartsSubSet subSet = GetPartsSubSet();
                    if (subSet != null)
                    {
                        // The search uses the current part folder, so a new size can only switch
                        // to a pipe part within the same folder.
                        partsID = subSet.FindPipe(new PartsID(PartsFolderFullID), newSize);
                    }

                    
                    if (partsID != null && !partsID.IsEmpty())
                    {
                        handled = true;
                        // Both end items are taken before PartsID changes and are passed to
                        // ChainedItems.Update afterwards, so the items chained before the swap are
                        // the ones updated after it.
                        var startItem = get_ChainedItem(1);
                        var endItem = get_ChainedItem(2);

                        PartsID = partsID;
                        
                        ChainedItems.Update(startItem);
                        ChainedItems.Update(endItem);

                        // パーツからのパイプのサイズ設定（たとえば6分角に6分丸が来たら、どこかでnullにしておかないとだめだから。）
                        SetPartsSystemData_Size();  
                    }
                }
            }
            else if (name == "Pipe_Liquid")
            {
                // This follows the same steps as Pipe_Gas, but varies the liquid field of the
                // size.
                double dValue = StringConvert.ToDouble(value);
                // zero以外が設定された場合
                if (!Calc.IsNearZero(dValue))
                {
                    handled = true;

                    var newSize = new Size();
                    newSize.Copy(this.Size);
                    newSize.LiquidInside = StringConvert.ToDouble(value);

                    PartsID partsID = null;
                    PartsSubSet subSet = GetPartsSubSet();
                    if (subSet != null)
                    {
                        partsID = subSet.FindPipe(new PartsID(PartsFolderFullID), newSize);
                    }

                    if (partsID != null && !partsID.IsEmpty())
                    {
                        handled = true;
                        var startItem = get_ChainedItem(1);
                        var endItem = get_ChainedItem(2);

                        PartsID = partsID;
                        
                        ChainedItems.Update(startItem);
                        ChainedItems.Update(endItem);

                        // パーツからのパイプのサイズ設定（たとえば6分角に6分丸が来たら、どこかでnullにしておかないとだめだから。）
                        SetPartsSystemData_Size();  
                    }
                }
            }
            else if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name))
            {
                // Unlike Pipe_Gas and Pipe_Liquid, this branch reports handled in every case,
                // including a zero value and a failed part search.
                double dValue = StringConvert.ToDouble(value);
                // zero以外が設定された場合
                if (!Calc.IsNearZero(dValue))
                {
                    var newSize = new Size();
                    newSize.Copy(this.Size);
                    // Value1 is the field that GetParameter returns for PipeSize and for
                    // size-table property names.
                    newSize.Value1 = StringConvert.ToDouble(value);

                    PartsID partsID = null;
                    PartsSubSet subSet = GetPartsSubSet();
                    if (subSet != null)
                    {
                        partsID = subSet.FindPipe(new PartsID(PartsFolderFullID), newSize);
                    }

                    if (partsID != null && !partsID.IsEmpty())
                    {
                        var startItem = get_ChainedItem(1);
                        var endItem = get_ChainedItem(2);

                        PartsID = partsID;

                        ChainedItems.Update(startItem);
                        ChainedItems.Update(endItem);

                        // パーツからのパイプのサイズ設定（たとえば6分角に6分丸が来たら、どこかでnullにしておかないとだめだから。）
                        SetPartsSystemData_Size();   
                    }                    
                }
                handled = true; //　寸法がなければなにしないのでtrue　nullの場合以外はここまで来なさそう。
            }
            else if (name == "PurposeMarkDisp")
            {
                // If the requested state differs from the current one, the current viewport's ID
                // is toggled in markHideViewIDs: it is removed if present and added otherwise.
                // This branch returns true directly and skips the closing GC.KeepAlive.
                bool toShow = StringConvert.ToBoolean(value);
                bool showed = IsMarkHide(this.CurrentViewportID);
                if (showed != toShow)
                {
                    if (this.markHideViewIDs != null && this.markHideViewIDs.Contains(this.CurrentViewportID))
                    {
                        RemoveHideMarkView(CurrentViewportID);
                    }
                    else
                    {
                        AddHideMarkView(CurrentViewportID);
                    }
                }
                return true;
            }
            else if (name == "PartsSubSetCode")
            {
                // Writes to the same property keys that GetParameter reads for PartsSubSetCode and
                // PipeName.
                SetPropertyValue("略号", value);
                handled = true; //　すべてtrue
            }
            else if (name == "PipeName")
            {
                SetPropertyValue("名称", value);
                handled = true;
            }
            else if (name == "MaxRadius")
            {
                // The value is stored as parsed, and zero is accepted. GetParameter then shows
                // zero as empty text for MaxRadius and as null for MaxRadiusSingle.
                this.MaxRadius = StringConvert.ToDouble(value);
                handled = true;
            }
            else if (name == "MaxRadiusSingle")
            {
                this.MaxRadiusSingle = StringConvert.ToDouble(value);
                handled = true;
            }
            GC.KeepAlive(this);
            return handled;
        }


        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Entries take the form category.name and are added to the base list, so the base
            // list's order comes first.
            StringCollection collection = base.GetPropertyIDs(arg);

            string strTag = "サイズ種類";
            // The size type property selects a size list from the application table. When a list
            // is found, its property names become the size entries in place of Route.PipeSize.
            string strType = GetPropertyValue(strTag);
            SizeList sizeList = Application.SizeTable.get_SizeLists(strType);
            if (sizeList != null)
            {
                collection.Add("Route." + sizeList.PropertyName1);
                // ボルト系のサイズが参照できるようにスタティック変数SizeDictionary専用で
                if(!string.IsNullOrEmpty(sizeList.PropertyName2))
                {
                    // The second size property name is added only when the list defines one.
                    collection.Add("Route." + sizeList.PropertyName2);
                }                
            }
            else
            {
                collection.Add("Route.PipeSize");
            }

            collection.Add("PartsSubSet.PartsSubSetCode");
            collection.Add("PartsSubSet.PipeName");

            collection.Add("FormatedString.FormatedSize");
            collection.Add("SingleMark.PurposeMarkDisp");

            // Only the `_Flow` forms of the end heights are listed, so the user sees heights
            // ordered by flow rather than by end number.
            collection.Add("Route.Height1_Flow");
            collection.Add("Route.Height2_Flow");

            collection.Remove("Route.Height");  // フレキシブル管はHeightはiPropertyだからでてこないようにする

            collection.Add("Route.TopHeight1_Flow");
            collection.Add("Route.TopHeight2_Flow");

            collection.Add("Route.BottomHeight1_Flow");
            collection.Add("Route.BottomHeight2_Flow");

            collection.Add("Route.LengthRealLines");
            collection.Add("Route.LengthCenterLines");

            // 保温厚さがあれば
            if (!Calc.IsNearZero(InsulationThickness))
            {
                // The insulated `_Flow` heights are listed only when the insulation thickness is
                // non-zero, although GetParameter answers them either way.
                collection.Add("Route.TopHeight1WithInsulation_Flow");
                collection.Add("Route.TopHeight2WithInsulation_Flow");

                collection.Add("Route.BottomHeight1WithInsulation_Flow");
                collection.Add("Route.BottomHeight2WithInsulation_Flow");
            }
            if(!IsRefrigerantPipe())
            {
                // MaxRadius is hidden for refrigerant pipes, while MaxRadiusSingle is listed for
                // every pipe.
                collection.Add("Route.MaxRadius");
            }
            collection.Add("Route.MaxRadiusSingle");
            if(IsRefrigerantPipe()) // 冷媒配管なら
            {
                // Refrigerant pipes drop the DoubleSingle mark entry that the base list may
                // contain.
                collection.Remove("SingleMark.DoubleSingle");
            }

            // フレキ専用
            if (Application.Debug && Application.get_Debug("フレキのデバッグ"))
            {
                // The vertex count is offered only when the application is in debug mode and the
                // flexible pipe debug switch is also on.
                collection.Add("Shape.Count");
            }

            // 計算式エリア
            collection.Add("Calculation.AirVolume"); 
            // AirVelocity and PressureLossUnit are always listed, while the two intermediate
            // values below are listed only under a separate debug switch. That check does not
            // require Application.Debug, unlike the check for Shape.Count.
            collection.Add("Calculation.AirVelocity");
            if (Application.get_Debug("計算"))
            {
                collection.Add("Calculation.ReynoldsNumber");
                collection.Add("Calculation.FrictionCoefficient");
            }
            collection.Add("Calculation.PressureLossUnit");

            GC.KeepAlive(this);

            // The finished list is returned after passing through
            // base.UnionExternalPartsPropertyIDs.
            return base.UnionExternalPartsPropertyIDs(collection);
        }
    }   // end of class
}   // end of namespace
