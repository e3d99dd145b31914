/*
 * Answers a named-parameter query for a facility entity: it writes the result as text into `value`
 * and returns true when the name was recognised. The lookup runs in a fixed order. First come a
 * few special cases keyed on the unit-stripped name: chained insert lengths, cut length, coil
 * length and plate thickness. Then the light-distribution, stem-code, symbol-subscript and speaker
 * helpers run, then the base class. Next is a long else-if chain that dispatches on the bare
 * parameter name or on the raw name. Only names nothing so far has answered reach the
 * electric-attribute dictionary and, when the all-properties option is on, the `Symbol_` and
 * `Debug_` lookups. Several branches call `GetParameter` recursively with a composed name, so they
 * depend on the whole chain, including the base class.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using PartsID = ValleLia.Tools.PartsID;

namespace ValleLia.Entities.Facility
{
    using ObjectID = UInt32;
    using ItemNo = Int16;

    [Serializable]
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale,
        IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete,
        IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript,
        ISharedViewport
    {
        /// <summary>
        /// Returns true when some step recognised the name, even if that step left `value`
        /// unchanged. Returns false when a branch refuses the name outright or nothing matches.
        /// Earlier steps win: a name answered by the opening special cases or by
        /// `base.GetParameter` never reaches the big dispatch below. Many branches return false
        /// directly, which also skips the electric-attribute and debug lookups at the end.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            // The opening special cases compare this unit-stripped form. Later branches compare
            // either `name` itself or the bare name from `StringConvert.GetParameterName`.
            string unitlessName = PartsEntity.GetParameterNameWithoutUnit(name);

            // 接続位置 展開 ;
            if (this.IsSettingsCustomInsertLength())
            {
                // The insert-length lookup needs custom insert lengths to be enabled and a
                // non-null chained list. If any condition fails, or the custom length cannot be
                // read, control falls through to the later handlers instead of returning false.
                if (this.ChainedItems != null)
                {
                    if (unitlessName != null)
                    {
                        // This prefix test is only a quick filter; the exact match happens per
                        // chained item in the loop below.
                        if (unitlessName.StartsWith(ConnectLength) || unitlessName.StartsWith(ConnectLength2))
                        {
                            int i = 0;
                            bool found = false;
                            // The scan covers at most 20 chained items, bounded both by
                            // `ChainedItems.Count` and by the 20-entry limit. After a `break`, `i`
                            // holds the zero-based index of the match.
                            for (i = 0; (i < ChainedItems.Count) && (i < 20); i++)
                            {
                                // Chained items are addressed by one-based item number, so
                                // zero-based loop index `i` maps to item `i + 1`.
                                var chainedItem = this.get_ChainedItem((short)(i + 1));
                                // Rectangular-duct and refrigerant-pipe connections never take
                                // part here, so a name aimed at such an item is never found.
                                if ((chainedItem != null) &&
                                    (!chainedItem.Size.IsRectDuctType()) && (!chainedItem.Size.IsRefrigerantPipeType()))
                                {
                                    // An indexed name matches only at the position whose
                                    // `ChainNumbers` suffix it carries. For example, the third
                                    // eligible slot, with `i` = 2, matches `ConnectLength +
                                    // ChainNumbers[2]`.
                                    if (unitlessName == (ConnectLength + ChainNumbers[i]))
                                    {
                                        found = true;
                                        break;
                                    }
                                    else if ((unitlessName == (ConnectLength2 + ChainNumbers[i]))
                                        || (unitlessName == ConnectLength) || (unitlessName == ConnectLength2))
                                    {
                                        // A bare `ConnectLength` or `ConnectLength2` with no
                                        // suffix matches the first eligible item. Item 1 answers
                                        // unless it is a rectangular duct or refrigerant pipe, or
                                        // is missing.
                                        found = true;
                                        break;
                                    }
                                }
                            }

                            // `i` is reused as the item index, so the custom length is read for
                            // the same one-based item number the loop matched.
                            double insertLength = 0;
                            if (found && this.GetCustomInsertLength((short)(i + 1), ref insertLength))
                            {
                                value = insertLength.ToString();
                                // `GC.KeepAlive(this)` keeps this instance reachable until this
                                // point in the method. It appears before most returns that follow
                                // helper calls.
                                GC.KeepAlive(this);
                                return (true);
                            }
                        }
                    }
                }
            }

            // 定尺長さ
            if (unitlessName == "定尺長さ")
            {
                // Route pipes read the cut length from the global cut-length settings. Every other
                // entity derives it from its parts subset.
                if (this.IsRoute() && this.IsPipe())
                {
                    // 現状はルート管回りのみ　
                    var cutLength = Application.CutLengthSettings.get_Length(PartsID.FullID);

                    // A stored cut length of zero or less is treated as unset. The method then
                    // does not return, and later handlers such as the base class get a chance to
                    // answer the same name.
                    if (cutLength > 0)
                    {
                        value = cutLength.ToString();
                        GC.KeepAlive(this);
                        return (true);
                    }
                }
                else
                {
                    // The subset path needs a subset whose first pipe reports `IsGetCutLength`.
                    // When that holds, it always returns true, even if the computed length is 0.
                    var partsSubSet = GetPartsSubSet();
                    if ((partsSubSet != null) && (partsSubSet.Pipes.Count > 0) && (partsSubSet.Pipes[0].IsGetCutLength()))
                    {
                        // `GetDuctCutLength(0, 0)` yields the subset's general cut length. That
                        // result is then passed as the fallback when the first chained item's size
                        // is looked up.
                        double noCutLength = partsSubSet.GetDuctCutLength(0, 0);
                        if (this.get_ChainedItem(1) != null)
                        {
                            // When the entity has a first chained item, the size-specific cut
                            // length replaces the general one. The general value only survives as
                            // the fallback argument.
                            noCutLength = partsSubSet.GetDuctCutLength(this.get_ChainedItem(1).Size, noCutLength);
                        }
                        value = noCutLength.ToString();
                        GC.KeepAlive(this);
                        return (true);
                    }
                }
            }

            // コイル長さ
            if (unitlessName == "コイル長さ")
            {
                if (this.IsRoute() && this.IsPipe())
                {
                    // Coil length also applies only to route pipes, using the option cut-length
                    // key instead of the full parts ID.
                    var key = this.GetOptionCutLengthKey();
                    var coilLength = Application.CutLengthSettings.get_Length(key);
                    if (coilLength > 0)
                    {
                        // The stored coil length is scaled by 0.001, so a stored 25000 is reported
                        // as 25. A stored value of zero or less falls through without returning.
                        value = ((double)(coilLength * 0.001)).ToString();
                        GC.KeepAlive(this);
                        return (true);
                    }
                }
            }

            // 板厚
            if (unitlessName == "板厚")
            {
                // Plate thickness is answered for every entity without any type check, so the base
                // class never sees this name.
                double thklen = this.GetDuctThickness();
                value = thklen.ToString();
                GC.KeepAlive(this);
                return (true);
            }

            // The light-distribution helper runs before the stem code and before the base class,
            // so it can claim any name it recognises.
            if (this.GetParameter_LightDistributionData(name, ref value))
            {
                return (true);
            }

            // 部材コード
            if (name == "PartsStemCode")
            {
                // ユーザー部材で指定している場合はそちらを優先
                if (base.GetParameter(name, ref value) && !string.IsNullOrEmpty(value))
                {
                    GC.KeepAlive(this);
                    return (true);
                }

                // ユーザー部材概要の採番のされていない部材を取得
                value = Application.StemTable.GetLastCategoryNameWithCode(this.GetStemCodeNoDivide());
                // When neither the user part nor the stem table supplies a code, this still
                // returns true with whatever `GetLastCategoryNameWithCode` produced.
                GC.KeepAlive(this);
                return (true);
            }
            // The symbol-subscript and speaker helpers run before `base.GetParameter`. The base
            // class is consulted before the large dispatch below, so it shadows every name in that
            // chain that it also handles.
            if (this.GetParameter_SymbolSubScript(name, ref value))
            {
                return true;
            }
            if (this.GetParameter_Speaker(name, ref value))
            {
                return true;
            }
            // Any name the base class answers ends here. Only names it rejects go on to the
            // entity-specific branches that follow.
            if (base.GetParameter(name, ref value))
            {
                return (true);
            }
            // Starts out true. Only the final `else` and an out-of-range `CableName` clear it.
            // Every other matched branch that does not return directly is reported as handled,
            // even if it left `value` as passed in.
            bool isHandled = true;
            // Dispatch uses the bare name. Branches that need arguments, such as item numbers in
            // parentheses or lengths and points in brackets, read them back from the full `name`.
            string parameterName = StringConvert.GetParameterName(name);
            if (parameterName == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                // Symbols report the single-line pen width and other entities report the
                // double-line width. `parameterName` is reused as a scratch string here, which is
                // harmless because dispatch is already decided.
                if (this.IsSymbol)
                {
                    parameterName = this.SinglePenWidth.ToString();
                }
                else
                {
                    parameterName = this.PenWidth.ToString();
                }
                value = parameterName;
            }
            else if (parameterName == "PenPattern")
            {
                // This follows the same symbol versus non-symbol choice as `PenWidth`, applied to
                // pen pattern.
                if (this.IsSymbol)
                {
                    parameterName = this.SinglePenPattern.ToString();
                }
                else
                {
                    parameterName = this.PenPattern.ToString();
                }
                value = parameterName;
            }
            else if (parameterName == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (parameterName == "DoublePenWidth")
            {
                // `DoublePenWidth` and `DoublePenPattern` always read the plain `PenWidth` and
                // `PenPattern` properties, whatever `IsSymbol` says.
                value = this.PenWidth.ToString();
            }
            else if (parameterName == "DoublePenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (parameterName == "SinglePenWidth")
            {
                value = this.SinglePenWidth.ToString();
            }
            else if (parameterName == "SinglePenPattern")
            {
                value = this.SinglePenPattern.ToString();
            }
            else if (parameterName == "LayerSinglePenWidth")
            {
                value = this.LayerSinglePenWidth.ToString();
            }
            else if (parameterName == "LayerSinglePenPattern")
            {
                value = this.LayerSinglePenPattern.ToString();
            }
            else if (parameterName == "FlowDisp")
            {
                value = this.FlowDisp.ToString();
            }
            else if (parameterName == "SharedViewportNamesText")
            {
                value = this.SharedViewportNamesText;
            }
            else if (parameterName == "ConnectPoint")
            {
                // The item number comes from the first parenthesised argument of the full name and
                // is converted to a 16-bit item number before the point is queried.
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                value = get_ConnectPoint(iItemNo).ToString();
            }
            else if (parameterName == "LeftTopPoint")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                value = get_LeftTopPoint(iItemNo).ToString();
            }
            else if (parameterName == "RightTopPoint")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                value = get_RightTopPoint(iItemNo).ToString();
            }
            else if (parameterName == "LeftBottomPoint")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                value = get_LeftBottomPoint(iItemNo).ToString();
            }
            else if (parameterName == "RightBottomPoint")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                value = get_RightBottomPoint(iItemNo).ToString();
            }
            else if (parameterName == "OnLineTop")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                // The `OnLine*` queries take two arguments: the item number in parentheses and a
                // length from the first bracketed argument.
                var length = StringConvert.GetParameterBracketToDouble(name, 0);
                value = get_OnLineTop(iItemNo, length).ToString();
            }
            else if (parameterName == "OnLineBottom")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                var length = StringConvert.GetParameterBracketToDouble(name, 0);
                value = get_OnLineBottom(iItemNo, length).ToString();
            }
            else if (parameterName == "OnLineLeft")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                var length = StringConvert.GetParameterBracketToDouble(name, 0);
                value = get_OnLineLeft(iItemNo, length).ToString();
            }
            else if (parameterName == "OnLineRight")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                var length = StringConvert.GetParameterBracketToDouble(name, 0);
                value = get_OnLineRight(iItemNo, length).ToString();
            }
            else if (parameterName == "SymbolPassPoint" || parameterName == "SymbolConnectPoint")
            {
                var localPoint = Point.Parse(StringConvert.GetParameterBracket(name, 0));
                // A point given in the entity's local frame is converted to world coordinates. X
                // runs along `Vector`, Y along `YVector` and Z along `Normal`, offset by
                // `BasePoint`. For example, local (10, 0, 5) becomes `BasePoint + 10·Vector +
                // 5·Normal`.
                value = (this.Vector * localPoint.X + this.YVector * localPoint.Y + this.Normal * localPoint.Z + this.BasePoint).ToString();
            }
            else if (parameterName == "CenterLineExtendPoint")
            {
                ItemNo iItemNo = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                value = this.get_CenterLineExtendPoint(iItemNo).ToString();
            }
            else if (parameterName == "AutoInsulation") {
                value = this.IsAutoInsulation.ToString();
            }
            else if (parameterName == "Insulation") {
                value = this.IsInsulation.ToString();
            }
            else if (parameterName == "InsulationThickness") {
                value = this.InsulationThickness.ToString();
            }
            else if (parameterName == "InsulationDisp") {
                value = this.InsulationDisp.ToString();
            }
            // System用符番
            else if ((parameterName != null) && (parameterName.StartsWith("SystemPurpose")))
            {
                // Stripping the leading "System" turns `SystemPurposeMark` into `PurposeMark`. The
                // recursive call then answers it through the full chain, including the base class
                // and the purpose branches further down.
                string prefix = "System";

                string valueStr = null;
                // The recursion passes the bare name, so any parenthesised or bracketed arguments
                // in the original name are not forwarded. A failed or empty lookup yields an empty
                // string, and this branch still counts as handled.
                if (GetParameter(parameterName.Substring(prefix.Length), ref valueStr))
                {
                    if (!string.IsNullOrEmpty(valueStr))
                    {
                        value = valueStr;
                    }
                    else
                    {
                        value = "";
                    }
                }
                else
                {
                    value = "";
                }
            }
            else if (parameterName == "Purpose" ||
                parameterName == "PurposePipe" || parameterName == "PurposeDuct" ||
                parameterName == "PurposeElRack" || parameterName == "PurposeElDuct" ||
                parameterName == "PurposeElLaceway" || parameterName == "PurposeElBusduct" ||
                parameterName == "PurposeElCablePipe" || parameterName == "PurposeElPipe")
            {
                // A purpose ID of 0 means no purpose is assigned and is shown as an empty string.
                // Every listed purpose variant returns the same ID.
                if (this.purposeID != 0)
                {
                    value = this.purposeID.ToString();
                }
                else
                {
                    value = "";
                }
            }
            // 属性の系統記号
            else if (parameterName == "PurposeMark")
            {
                var purpose = GetPurpose();
                if (purpose != null)
                {
                    // The mark is prefixed to show its kind. A quoted code becomes `Code:` plus
                    // the note text code; otherwise it becomes `CodePartsPath:` plus the parts
                    // path.
                    if (purpose.QuoteCode)
                    {
                        value = "Code:" + purpose.GetNoteTextCode();
                    }
                    else
                    {
                        value = "CodePartsPath:" + purpose.CodePartsPath;
                    }
                }
                else
                {
                    value = "";
                }
            }
            else if (parameterName == "PurposeCode")
            {
                value = GetPurposeCode();
            }
            else if (parameterName == "PurposeName")
            {
                value = GetPurposeName();
            }
            else if (parameterName == "PurposeType")
            {
                // The purpose type is shown only when `IsUpPurposeLayer` is true and is otherwise
                // blank.
                if (IsUpPurposeLayer())
                {
                    value = GetPurposeType();

                    // Duct boxes, chambers and necks whose container is a diffuser-to-box-only
                    // container get a blank purpose type even when the layer check passed.
                    if (this.IsDuctBox() || this.IsChamber() || IsNeck())
                    {
                        Container container = GetContainer(); // diffuserのコンテナを取得
                        if ((container != null) && (container.IsDiffuserToBoxOnlyContainer()))// diffuserの場合は空白にす
                        {
                            value = "";
                        }
                    }
                }
                else
                {
                    value = "";
                }
            }
            // PartsSubSet用符番
            else if (parameterName == "PartsSubSet" ||
                name == "PartsSubSetPipe" || name == "PartsSubSetDuct" ||
                name == "PartsSubSetElPipe" || name == "PartsSubSetElBusduct" ||
                name == "PartsSubSetElRack")
            {
                // The bare `PartsSubSet` name or one of the listed exact full names reports the
                // containing node's subset ID. A missing container node gives an empty string.
                var container = this.GetContainerNode();
                if (container != null)
                {
                    value = container.PartsSubSetID.ToString();
                }
                else
                {
                    value = "";
                }
            }
            // 属性の部材グループ欄
            else if (parameterName == "PartsSubSetElCablePipeName")
            {
                value = this.GetPartsSubSetElCablePipeName();
            }
            else if (parameterName == "PartsSubSetName")
            {
                value = this.GetPartsSubSetName();
            }
            else if (name == "PartsSubSetElCableWiringMaterialID")
            {
                value = this.GetCableWiringMaterialID().ToString();
            }
            else if (name == "PartsSubSetElCableWiringMaterialName")
            {
                value = this.GetCableWiringMaterialName();
            }
            else if (parameterName == "BaseFloorName")
            {
                value = this.BaseFloorName;
            }
            else if (parameterName == "IsShaft")
            {
                value = this.IsShaft.ToString();
            }
            else if (parameterName == "Destination")
            {
                value = this.Destination;
            }
            else if (name == "Height")
            {
                // `Height` reports the relative height after `Calc.RoundEntity`. `Height_Meter`
                // scales that same rounded value by 0.001, so 2500 becomes 2.5.
                value = ValleLia.Math.Calc.RoundEntity(RelativeHeight).ToString();
            }
            else if (name == "Height_Meter")
            {
                value = (ValleLia.Math.Calc.RoundEntity(RelativeHeight) * 0.001).ToString();
            }
            else if (parameterName == "DoubleSingle")
            {
                // The single/double state is read for the current viewport only.
                value = this.IsSingle(CurrentViewportID ).ToString();
            }
            else if (parameterName != null && parameterName.StartsWith("Systematic", StringComparison.Ordinal))
            {
                // Every bare name starting with "Systematic" enters this block. An unlisted one
                // leaves `value` unchanged yet still counts as handled.
                if(parameterName == "SystematicName")
                {
                    value = this.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.NoSet);
                }
                else if (parameterName == "SystematicName_Name")
                {
                    value = get_SystematicName_Name(YFabricateData.NumberingTypeFlag.NoSet);
                }
                else if (parameterName == "SystematicName_Number")
                {
                    value = get_SystematicName_Number(YFabricateData.NumberingTypeFlag.NoSet);
                }
                else if (parameterName == "SystematicSubCode")
                {
                    value = get_SystematicSubCode(YFabricateData.NumberingTypeFlag.NoSet);
                }
                else if (parameterName == "SystematicNumber")
                {
                    value = get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet).ToString();
                }
                else if (parameterName == "SystematicJointNumber")
                {
                    // A joint number of 0 or less is shown as empty rather than as a number.
                    if (get_SystematicJointNumber(YFabricateData.NumberingTypeFlag.NoSet) > 0)
                    {
                        value = get_SystematicJointNumber(YFabricateData.NumberingTypeFlag.NoSet).ToString();
                    }
                    else
                    {
                        value = "";
                    }
                }
                else if (parameterName == "SystematicNumberingTypeName")
                {
                    // This reports the display name of the numbering type for the unset numbering
                    // flag, converted through `YFabricateData.GetNumberingTypeName`.
                    value = YFabricateData.GetNumberingTypeName(get_YSystematicNumberingType(YFabricateData.NumberingTypeFlag.NoSet));
                }
                else if (parameterName == "SystematicNamePipeGroup")
                {
                    // The pipe-group and pipe-single variants repeat the name and number lookups
                    // with a specific numbering flag instead of `NoSet`.
                    value = get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.PipeGroup);
                }
                else if (parameterName == "SystematicNumberPipeGroup")
                {
                    value = get_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeGroup).ToString();
                }
                else if (parameterName == "SystematicNamePipeSingle")
                {
                    value = get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.PipeSingle);
                }
                else if (parameterName == "SystematicNumberPipeSingle")
                {
                    value = get_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeSingle).ToString();
                }
            }
            else if (parameterName != null && parameterName.StartsWith("Numbering", StringComparison.Ordinal) && GetFabricateNumberingParameter(parameterName, ref value))
            {
                // The fabrication numbering's values (FacilityEntity.FabricateNumbering.cs).
            }
            else if (parameterName == "DuctPressure")
            {
                // A `Numbering*` name that `GetFabricateNumberingParameter` rejects does not stop
                // at the branch above, because the call is part of its condition. It keeps testing
                // the later branches and normally ends in the final `else` as unhandled. Here a
                // missing parts subset leaves `value` unchanged, but the name still counts as
                // handled.
                var partsSubSet = this.GetPartsSubSet();
                if (partsSubSet != null)
                {
                    value = partsSubSet.GetDuctPressure();
                }
            }
            else if (parameterName == "DuctMethod")
            {
                // Cardboard ducts take their method from the parts subset. Other ducts need
                // duct-fabrication properties enabled.
                if (this.IsCardboardDuct())
                {
                    // 段ボールダクト部材 (部材グループも参照）
                    var partsSubSet = this.GetPartsSubSet();
                    if (partsSubSet != null)
                    {
                        value = partsSubSet.GetDuctMethod();
                    }
                }
                else if (this.EnablePropertyDuctFabricate)
                {
                    value = this.GetFabricateDuctMethodValue();
                }
                else
                {
                    // Returning false here bypasses both the electric-attribute lookup and the
                    // debug lookup at the end.
                    return false;
                }
            }
            else if (parameterName == "DuctThickness")
            {
                // Thickness, seam, seal and rib values are offered only when duct-fabrication
                // properties are enabled and the duct is not cardboard; otherwise the name is
                // refused.
                if (this.EnablePropertyDuctFabricate && (this.IsCardboardDuct() == false))
                {
                    value = this.GetFabricateDuctThicknessValue();
                }
                else
                {
                    return false;
                }
            }
            else if (parameterName != null && parameterName.StartsWith("DuctSeam", StringComparison.Ordinal))
            {
                // An unlisted `DuctSeam*` name that passes the gate leaves `value` unchanged and
                // still counts as handled.
                if (this.EnablePropertyDuctFabricate && (this.IsCardboardDuct() == false))
                {
                    if (parameterName == "DuctSeam")
                    {
                        value = this.GetFabricateDuctSeamValue();
                    }
                    else if (parameterName == "DuctSeamAuto")
                    {
                        string tempValue = null;
                        // `*Auto` names depend on whether an individual override exists. With one,
                        // `value` is left exactly as the caller passed it and `tempValue` is
                        // discarded. Without one, the setting-dependent placeholder text is
                        // returned.
                        if (this.TryGetOverWriteMethod(FabricateDuctMethodChange.Items.Seam, ref tempValue))
                        {
                            // 個別指示を優先
                        }
                        else
                        {
                            // This placeholder is returned only when no individual override was
                            // found for the seam.
                            value = "(設定に依存)";
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (parameterName != null && parameterName.StartsWith("DuctSeal", StringComparison.Ordinal))
            {
                if (this.EnablePropertyDuctFabricate && (this.IsCardboardDuct() == false))
                {
                    if (parameterName == "DuctSeal")
                    {
                        value = this.GetFabricateDuctSealValue();
                    }
                    else if (parameterName == "DuctSealAuto")
                    {
                        string tempValue = null;
                        if (this.TryGetOverWriteMethod(FabricateDuctMethodChange.Items.Seal, ref tempValue))
                        {
                            // 個別指示を優先
                        }
                        else
                        {
                            value = "(設定に依存)";
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (parameterName != null && parameterName.StartsWith("DuctReinforcing", StringComparison.Ordinal))
            {
                // Ribs use the same fabrication and non-cardboard gate as seam and seal.
                // Horizontal and vertical reinforcing are gated only by
                // `EnablePropertyDuctFabricateReinforcingHV`, with no cardboard check.
                if (parameterName.StartsWith("DuctReinforcingRib", StringComparison.Ordinal))
                {
                    if (this.EnablePropertyDuctFabricate && (this.IsCardboardDuct() == false))
                    {
                        if (parameterName == "DuctReinforcingRib")
                        {
                            value = this.GetFabricateDuctReinforcingRibValue();
                        }
                        else if (parameterName == "DuctReinforcingRibAuto")
                        {
                            string tempValue = null;
                            if (this.TryGetOverWriteMethod(FabricateDuctMethodChange.Items.ReinforcingRib, ref tempValue))
                            {
                                // 個別指示を優先
                            }
                            else
                            {
                                value = "(設定に依存)";
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (parameterName.StartsWith("DuctReinforcingHorizontal", StringComparison.Ordinal))
                {
                    // The horizontal and vertical branches mirror the rib branch: the plain name
                    // gives the fabricate value and `*Auto` reports override state. Any other
                    // suffix leaves `value` unchanged.
                    if (this.EnablePropertyDuctFabricateReinforcingHV)
                    {
                        if (parameterName == "DuctReinforcingHorizontal")
                        {
                            value = this.GetFabricateDuctReinforcingHorizontalValue();
                        }
                        else if (parameterName == "DuctReinforcingHorizontalAuto")
                        {
                            string tempValue = null;
                            if (this.TryGetOverWriteMethod(FabricateDuctMethodChange.Items.ReinforcingHorizontal, ref tempValue))
                            {
                                // 個別指示を優先
                            }
                            else
                            {
                                value = "(設定に依存)";
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (parameterName.StartsWith("DuctReinforcingVertical", StringComparison.Ordinal))
                {
                    if (this.EnablePropertyDuctFabricateReinforcingHV)
                    {
                        if (parameterName == "DuctReinforcingVertical")
                        {
                            value = this.GetFabricateDuctReinforcingVerticalValue();
                        }
                        else if (parameterName == "DuctReinforcingVerticalAuto")
                        {
                            string tempValue = null;
                            if (this.TryGetOverWriteMethod(FabricateDuctMethodChange.Items.ReinforcingVertical, ref tempValue))
                            {
                                // 個別指示を優先
                            }
                            else
                            {
                                value = "(設定に依存)";
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (parameterName != null && parameterName.StartsWith("DuctOpeningOffset", StringComparison.Ordinal))
            {
                // Each offset has its own flag. W and H need
                // `EnablePropertyDuctFabricateOpeningWH`, D needs
                // `EnablePropertyDuctFabricateOpeningD`, and a disabled flag refuses the name.
                if (parameterName == "DuctOpeningOffsetW")
                {
                    if (this.EnablePropertyDuctFabricateOpeningWH)
                    {
                        value = this.GetFabricateDuctOpeningOffsetWValue();
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (parameterName == "DuctOpeningOffsetH")
                {
                    if (this.EnablePropertyDuctFabricateOpeningWH)
                    {
                        value = this.GetFabricateDuctOpeningOffsetHValue();
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (parameterName == "DuctOpeningOffsetD")
                {
                    if (this.EnablePropertyDuctFabricateOpeningD)
                    {
                        value = this.GetFabricateDuctOpeningOffsetDValue();
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (parameterName == "DuctOpeningOffsetAuto")
                {
                    if (this.EnablePropertyDuctFabricateOpening)
                    {
                        string opPramName;
                        // The override is looked up under "W" when W/H openings are enabled and
                        // under "D" otherwise, so a W/H opening never checks a D override.
                        if (this.EnablePropertyDuctFabricateOpeningWH)
                        {
                            opPramName = "W";
                        }
                        else
                        {
                            opPramName = "D";
                        }
                        string tempValue = null;
                        if (this.TryGetOverWriteMethod(FabricateDuctMethodChange.Items.Opening, opPramName, ref tempValue))
                        {
                            // 個別指示を優先
                        }
                        else
                        {
                            value = "(設定に依存)";
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            // ダクト、パイプの工法用
            else if (parameterName != null && parameterName.StartsWith("ProcessingMethod", StringComparison.Ordinal))
            {
                if (parameterName == "ProcessingMethodS")
                {
                    ValleLia.Entities.Facility.PartsSubSetPipeJoiningMethod methodProcessing = null;
                    // `ProcessingMethodS` reads the joining method from
                    // `GetPartsSubSetPipeJoiningMethodP` and `ProcessingMethodE` from
                    // `GetPartsSubSetPipeJoiningMethodB`. Both translate the stored processing
                    // method into a display name through the same value list.
                    if (this.GetPartsSubSetPipeJoiningMethodP(ref methodProcessing))
                    {
                        if (methodProcessing != null)
                        {
                            // The value list is looked up by this key on every call. A missing
                            // list leaves `value` untouched so the default below can apply.
                            string list = "ChainedProcessingMethod.Pipe";
                            var valueList = ValleLia.Application.ValueLists[list];
                            if (valueList != null)
                            {
                                value = valueList.get_NameOfValue(methodProcessing.ProcessingMethod);
                            }
                        }
                    }
                    // The default applies only if `value` is still null or empty. A non-empty
                    // string passed in by the caller survives a failed lookup.
                    if (string.IsNullOrEmpty(value))
                    {
                        value = "切放し"; // 切放し
                    }
                }
                else if (parameterName == "ProcessingMethodE")
                {
                    ValleLia.Entities.Facility.PartsSubSetPipeJoiningMethod methodProcessing = null;
                    // This is the same lookup as the S side, using the `B` joining method.
                    if (this.GetPartsSubSetPipeJoiningMethodB(ref methodProcessing))
                    {
                        if (methodProcessing != null)
                        {
                            string list = "ChainedProcessingMethod.Pipe";
                            var valueList = ValleLia.Application.ValueLists[list];
                            if (valueList != null)
                            {
                                value = valueList.get_NameOfValue(methodProcessing.ProcessingMethod);
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        value = "切放し"; // 切放し
                    }
                }
            }
            // ダクト、パイプの接合方法用
            else if (parameterName != null && parameterName.StartsWith("JoiningMethod", StringComparison.Ordinal))
            {
                if (parameterName == "JoiningMethodS")
                {
                    ValleLia.Entities.Facility.PartsSubSetPipeJoiningMethod methodChangeE = null;
                    // `JoiningMethodS`/`E` use the same P/B split as the processing method but
                    // translate `PipeConstruction` through the pipe connect-type list. They have
                    // no default, so a failed lookup leaves `value` as passed in.
                    if (this.GetPartsSubSetPipeJoiningMethodP(ref methodChangeE))
                    {
                        if (methodChangeE != null)
                        {
                            var valueList = ValleLia.Application.PartAttributeJudgeTable.GetPipeConnectTypeList();
                            if (valueList != null)
                            {
                                value = valueList.get_NameOfValue(methodChangeE.PipeConstruction);
                            }
                        }
                    }
                }
                else if (parameterName == "JoiningMethodE")
                {
                    ValleLia.Entities.Facility.PartsSubSetPipeJoiningMethod methodChangeE = null;
                    if (this.GetPartsSubSetPipeJoiningMethodB(ref methodChangeE))
                    {
                        if (methodChangeE != null)
                        {
                            var valueList = ValleLia.Application.PartAttributeJudgeTable.GetPipeConnectTypeList();
                            if (valueList != null)
                            {
                                value = valueList.get_NameOfValue(methodChangeE.PipeConstruction);
                            }
                        }
                    }
                }
            }
            else if (parameterName == "MethodWeld")
            {
                value = this.ShowMethodWeld;
            }
            else if (parameterName == "MethodFlare")
            {
                value = this.ShowMethodFlare;
            }
            else if (parameterName == "MethodGrooving")
            {
                value = this.ShowMethodGrooving;
            }
            else if (parameterName == "MethodExpansion")
            {
                value = this.ShowMethodExpansion;
            }
            else if (parameterName == "MethodClincher")
            {
                value = this.ShowMethodClincher;
            }
            else if (parameterName == "MethodBend")
            {
                value = this.ShowMethodBend;
            }
            else if (parameterName == "MethodBurring")
            {
                value = this.ShowMethodBurring;
            }
            // フロー機器の計算風量の基準値
            else if (parameterName == "FlowVolume")
            {
                // `FlowVolume` is the reference value for a flow device's calculated volume, and
                // `AirVolume` below is the calculated value itself.
                value = this.FlowVolume.ToString();
            }
            // フロー機器の計算風量の値
            else if (parameterName == "AirVolume")
            {
                value = this.AirVolume.ToString();
            }
            // フロー機器の分配比率用
            else if (parameterName == "FlowVolumeDistribution")
            {
                // The distribution ratio is stored as a fraction and reported as a percentage, so
                // 0.25 is shown as 25.
                value = (this.FlowVolumeDistribution * 100).ToString();
            }
            else if (parameterName == "FlowVolumeInput")
            {
                value = this.FlowVolumeInput.ToString();
            }
            else if (parameterName == "AirVolumeInput")
            {
                value = this.AirVolumeInput.ToString();
            }
            else if (parameterName == "FlowVolumeSetSide" || parameterName == "AirVolumeSetSide")
            {
                // Both names report the set side as the name of the `ChainedItem.FlowDirection`
                // enum member that the stored value maps to.
                value = ((ChainedItem.FlowDirection)this.CalcVolumeSetSide).ToString();
            }
            else if (parameterName == "AutoDistributeFlowVolume" || parameterName == "AutoDistributeAirVolume")
            {
                // Flow-volume and air-volume spellings share one flag, so the two names always
                // give the same answer.
                value = this.AutoDistributeCalcVolume.ToString();
            }
            else if (name == "AppellationBackup")
            {
                value = this.AppellationBackup;

            }
            else if (name == "FabricateSizeText")
            {
                value = GetFabricateSizeText();
            }
            else if (name == "FabricateMainSizeText")
            {
                // This reports the size text with unit for item 1. If that text is empty, it falls
                // back to the parts item name.
                string sizeText = this.GetSizeTextWithUnit(1);
                value = sizeText;
                if (string.IsNullOrEmpty(sizeText))
                {
                    value = this.PartsItemName;
                }
            }
            else if (name == "SingleScale")
            {
                // The per-viewport single scale is turned into a percentage and multiplied by the
                // mark interpolation factor. With auto interpolation, anything under 1 becomes 0.
                // For example, 0.005 × 100 = 0.5 is reported as 0.
                double scale = this.get_SingleScale(CurrentViewportID) * 100;
                scale *= GetPropertyMarkInterpolater(this.CurrentViewport);
                if (this.IsAutoInterpolateMark() && scale < 1)
                {
                    scale = 0;
                }
                value = scale.ToString();
            }
            else if (name == "SingleSize")
            {
                double scale = this.GetPropertyMarkInterpolater(this.CurrentViewport);
                // When auto interpolation hides the mark at this scale, "0" is reported. Otherwise
                // the size is multiplied by the interpolation factor. The sibling size branches
                // below follow the same rule.
                if (IsAutoInterpolateMark() && IsHideMarkScale(this.CurrentViewport, scale))
                {
                    value = "0";
                }
                else
                {
                    value = (this.SingleSize * scale).ToString();
                }
            }
            else if (name == "SingleSizeVerticalPipe")
            {
                double scale = this.GetPropertyMarkInterpolater(this.CurrentViewport);
                if (IsAutoInterpolateMark() && IsHideMarkScale(this.CurrentViewport, scale))
                {
                    value = "0";
                }
                else
                {
                    value = (this.SingleSizeVerticalPipe * scale).ToString();
                }
            }
            else if (name == "SingleSizeVerticalDuctW")
            {
                double scale = this.GetPropertyMarkInterpolater(this.CurrentViewport);
                if (IsAutoInterpolateMark() && IsHideMarkScale(this.CurrentViewport, scale))
                {
                    value = "0";
                }
                else
                {
                    value = (this.SingleSizeVerticalDuctW * scale).ToString();
                }
            }
            else if (name == "SingleSizeVerticalDuctH")
            {
                double scale = this.GetPropertyMarkInterpolater(this.CurrentViewport);
                if (IsAutoInterpolateMark() && IsHideMarkScale(this.CurrentViewport, scale))
                {
                    value = "0";
                }
                else
                {
                    value = (this.SingleSizeVerticalDuctH * scale).ToString();
                }
            }
            else if (name == "SingleSizeW")
            {
                double scale = this.GetPropertyMarkInterpolater(this.CurrentViewport);
                if (IsAutoInterpolateMark() && IsHideMarkScale(this.CurrentViewport, scale))
                {
                    value = "0";
                }
                else
                {
                    value = (this.SingleSizeW * scale).ToString();
                }
            }
            else if (name == "SingleSizeH")
            {
                double scale = this.GetPropertyMarkInterpolater(this.CurrentViewport);
                if (IsAutoInterpolateMark() && IsHideMarkScale(this.CurrentViewport, scale))
                {
                    value = "0";
                }
                else
                {
                    value = (this.SingleSizeH * scale).ToString();
                }
            }
            else if (name == "SymbolRatio")
            {
                // The symbol ratio is the product of the per-viewport single scale and the
                // entity's own `SingleScale`.
                double symbolRatio = this.get_SingleScale(CurrentViewportID) * this.SingleScale;

                // In paper mode the ratio is also multiplied by the view-scale factor. The result
                // is rounded to 4 decimals and then shown as a percentage, so 0.12345 becomes
                // 0.1235, reported as about 12.35.
                if (this.SinglePaperMode)
                {
                    double viewScale = this.GetSymbolRatioByViewScale(this.CurrentViewport) * symbolRatio;
                    value = (Calc.Round(viewScale, 4) * 100).ToString();
                }
                else
                {
                    value = (Calc.Round(symbolRatio, 4) * 100).ToString();
                }
            }
            else if (name == "SymbolRatioW")
            {
                // The W and H ratios insert `SingleScaleW` or `SingleScaleH` into the same product
                // and use the matching view-scale factor in paper mode.
                double singleScale = this.SingleScaleW * this.SingleScale;
                double symbolRatio = this.get_SingleScale(CurrentViewportID) * singleScale;

                if (this.SinglePaperMode)
                {
                    double viewScale = this.GetSymbolRatioByViewScaleW(this.CurrentViewport) * symbolRatio;
                    value = (Calc.Round(viewScale, 4) * 100).ToString();
                }
                else
                {
                    value = (Calc.Round(symbolRatio, 4) * 100).ToString();
                }
            }
            else if (name == "SymbolRatioH")
            {
                double singleScale = this.SingleScaleH * this.SingleScale;
                double symbolRatio = this.get_SingleScale(CurrentViewportID) * singleScale;

                if (this.SinglePaperMode)
                {
                    double viewScale = this.GetSymbolRatioByViewScaleH(this.CurrentViewport) * symbolRatio;
                    value = (Calc.Round(viewScale, 4) * 100).ToString();
                }
                else
                {
                    value = (Calc.Round(symbolRatio, 4) * 100).ToString();
                }
            }
            else if (name == "SingleHide")
            {
                value = this.get_SingleHide(CurrentViewportID).ToString();
            }
            else if (name == "FlangeType")
            {
                // The flange type and beam display level are read for the current viewport and
                // reported as enum member names.
                value = ((FlangeTypeFlag)this.get_FlangeType(CurrentViewportID)).ToString();
            }
            else if (name == "ElBeamType")
            {
                value = ((DisplayLevelFlag)this.get_DisplayLevel(CurrentViewportID)).ToString();
            }
            //chainedEntity
            else if (name != null && name.StartsWith("ChainedSize", StringComparison.Ordinal) && this.ChainedItems != null)
            {
                // This branch is reached only when `ChainedItems` is non-null. Items are looked up
                // in the property item list, zero-based, rather than through `ChainedItems`.
                List<ChainedItem> chainedItems = this.GetPropertyChainedItems();
                // The name is expected to have at least three underscore-separated parts. For
                // example, `ChainedSize_2_DuctW` gives temp[1] = "2", selecting the second
                // property item, and temp[2] = "DuctW" as the field.
                string[] temp = name.Split('_');
                // The one-based number from the name becomes a zero-based index. 0, negatives or
                // numbers past the end select no item, and then `value` stays as passed in while
                // the name still counts as handled.
                Int16 num = (Int16)(StringConvert.ToInt16(temp[1]) - 1);
                ChainedItem chainedItem = null;
                if ((num >= 0) && (num < chainedItems.Count))
                {
                    chainedItem = chainedItems[num];
                }
                if (chainedItem != null)
                {
                    if (chainedItem.Size != null)
                    {
                        // Purpose and Insert are answered only for machines; for any other entity
                        // they are refused with false.
                        if (temp[2] == "Purpose")
                        {
                            if (!this.IsMachine())
                            {
                                return (false);
                            }

                            // Extended connections show an empty purpose instead of their display
                            // purpose name.
                            if (chainedItem.IsExtend())
                            {
                                value = "";
                            }
                            else
                            {
                                value = chainedItem.GetDisplayPurposeName();
                            }
                        }
                        else if (temp[2] == "Insert")
                        {
                            if (!this.IsMachine())
                            {
                                return (false);
                            }

                            // Only an insert type of "メス" has a non-zero insert value. Every other
                            // insert type reports "0".
                            if (chainedItem.InsertTypeName == "メス")
                            {
                                // This is an exact type test, so subclasses of `UserPart` take the
                                // other path. User parts report the stored insert length directly.
                                if (this.GetType() == typeof(UserPart))
                                {
                                    value = chainedItem.InsertLength.ToString();
                                }
                                else
                                {
                                    ItemNo insertNo = chainedItem.No;
                                    if (insertNo > 0)
                                    {
                                        // This re-enters `GetParameter` with the "差込み代" name built
                                        // from the item's number, using the `ChainNumbers` suffix
                                        // at index `No − 1`. The return value is ignored, so
                                        // `value` stays as passed in if nothing answers that name.
                                        GetParameter("差込み代" + ChainNumbers[insertNo - 1], ref value);
                                    }
                                    else
                                    {
                                        value = "0";
                                    }
                                }
                            }
                            else
                            {
                                value = "0";
                            }
                        }
                        else
                        {
                            // Other fields are chosen by size type. Refrigerant pipes expose gas
                            // and liquid, rectangular ducts W and H, three-line refrigerant
                            // gas-in, gas-out and liquid, and any other type its first size value.
                            // An unmatched field for a known type leaves `value` unchanged.
                            switch (chainedItem.Size.Type)
                            {
                                case SizeType.RefrigerantPipe:
                                    if (temp[2] == "Ref2Gas")
                                    {
                                        value = chainedItem.Size.GasInside.ToString();
                                    }
                                    else if (temp[2] == "Ref2Liq")
                                    {
                                        value = chainedItem.Size.LiquidInside.ToString();
                                    }
                                    break;
                                case SizeType.RectDuct:
                                    if (temp[2] == "DuctW")
                                    {
                                        value = chainedItem.Size.W.ToString();
                                    }
                                    else if (temp[2] == "DuctH")
                                    {
                                        value = chainedItem.Size.H.ToString();
                                    }
                                    break;
                                case SizeType.RefrigerantPipe3:
                                    if (temp[2] == "Ref3GasIn")
                                    {
                                        value = chainedItem.Size.GasInside.ToString();
                                    }
                                    else if (temp[2] == "Ref3GasOut")
                                    {
                                        value = chainedItem.Size.Gas2Inside.ToString();
                                    }
                                    else if (temp[2] == "Ref3Liq")
                                    {
                                        value = chainedItem.Size.LiquidInside.ToString();
                                    }
                                    break;
                                default:
                                    value = chainedItem.Size.Value1.ToString();
                                    break;
                            }
                        }
                    }
                }
            }
            else if (name == "ChainedItemCount")
            {
                // This counts the same property item list that the `ChainedSize_*` indices
                // address.
                value = this.GetPropertyChainedItems().Count.ToString();
            }
            else if (name == "NonPropertyItem_ConnectionProperties")
            {
                // Refused when chained properties are disabled. Otherwise it returns the chained
                // GUIDs joined by commas, or an empty string when there are none.
                if (this.EnablePropertyChained == false)
                {
                    return false;
                }

                var chainedGUIDs = this.GetPropertyChainedGUID();
                value = "";
                // The separator is added only once `value` is non-empty, so no leading comma
                // appears. Any empty GUID strings are absorbed without a separator.
                foreach (string chainedGUID in chainedGUIDs)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        value = chainedGUID;
                    }
                    else
                    {
                        value = value + "," + chainedGUID;
                    }
                }
            }
            // 端点フランジ寸法
            else if (parameterName == "TopEdgePoint" || parameterName == "LeftEdgePoint" ||
                parameterName == "BottomEdgePoint" || parameterName == "RightEdgePoint")
            {
                // The item number comes from the parenthesised argument of the full name and
                // indexes `ChainedItems` directly. A null item refuses the name with false.
                int itemNo = StringConvert.GetParameterParenthesisToInt(name, 0);
                ChainedItem structItem = ChainedItems[(Int16)itemNo];
                if (structItem != null)
                {
                    // `GetRectangle` yields the connection's edge rectangle, and the requested
                    // side is reported from its `Top`, `Left`, `Bottom` or `Right` value.
                    var edgeRectangle = structItem.GetRectangle();
                    if (parameterName == "TopEdgePoint")
                    {
                        value = edgeRectangle.Top.ToString();
                    }
                    else if (parameterName == "LeftEdgePoint")
                    {
                        value = edgeRectangle.Left.ToString();
                    }
                    else if (parameterName == "BottomEdgePoint")
                    {
                        value = edgeRectangle.Bottom.ToString();
                    }
                    else if (parameterName == "RightEdgePoint")
                    {
                        value = edgeRectangle.Right.ToString();
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return (false);
                }
            }
            else if (parameterName == "RightTopFlangePoint" || parameterName == "LeftTopFlangePoint" ||
                    parameterName == "LeftBottomFlangePoint" || parameterName == "RightBottomFlangePoint")
            {
                int itemNo = StringConvert.GetParameterParenthesisToInt(name, 0);
                ChainedItem structItem = this.ChainedItems[(short)itemNo];
                Rectangle structRectangle = new Rectangle();
                // If `Flange.GetFlangeRectangle` cannot produce a flange rectangle for the item,
                // the name is refused.
                if (Flange.GetFlangeRectangle(this, structItem, ref structRectangle) == true)
                {
                    if (parameterName == "RightTopFlangePoint")
                    {
                        // The corner indices follow this mapping: edge 0 is right-top, 1 left-top,
                        // 2 left-bottom and 3 right-bottom.
                        value = structRectangle.get_Edge(0).ToString();
                    }
                    else if (parameterName == "LeftTopFlangePoint")
                    {
                        value = structRectangle.get_Edge(1).ToString();
                    }
                    else if (parameterName == "LeftBottomFlangePoint")
                    {
                        value = structRectangle.get_Edge(2).ToString();
                    }
                    else if (parameterName == "RightBottomFlangePoint")
                    {
                        value = structRectangle.get_Edge(3).ToString();
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return (false);
                }
            }
            else if (parameterName == "TopFlangePoint" || parameterName == "LeftFlangePoint" ||
            parameterName == "BottomFlangePoint" || parameterName == "RightFlangePoint")
            {
                // This reads the same flange rectangle as the corner branch but reports side
                // values instead of corners.
                int itemNo = StringConvert.GetParameterParenthesisToInt(name, 0);
                ChainedItem structItem = this.ChainedItems[(short)itemNo];
                Rectangle structRectangle = new Rectangle();
                if (Flange.GetFlangeRectangle(this, structItem, ref structRectangle) == true)
                {
                    if (parameterName == "TopFlangePoint")
                    {
                        value = structRectangle.Top.ToString();
                    }
                    else if (parameterName == "LeftFlangePoint")
                    {
                        value = structRectangle.Left.ToString();
                    }
                    else if (parameterName == "BottomFlangePoint")
                    {
                        value = structRectangle.Bottom.ToString();
                    }
                    else if (parameterName == "RightFlangePoint")
                    {
                        value = structRectangle.Right.ToString();
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return (false);
                }
            }
            else if (parameterName == "PartsID")
            {
                // `PartsID` gives the full ID. `PartsIDWithoutGUID` gives the same ID in its form
                // without the GUID part.
                value = this.PartsID.FullID;
            }
            else if (parameterName == "PartsIDWithoutGUID")
            {
                value = this.PartsID.FullIDWithoutGUID;
            }
            // 設計記号になっている場合はその番号
            else if (parameterName == "DesignSymbolID")
            {
                value =this.DesignSymbolPartsID;
            }
            // 設計記号になっている場合は、その製品ID
            else if (parameterName == "DesignSymbolIDWithoutGUID")
            {
                // Design symbols report their design-symbol product ID, parsed into a `PartsID`
                // and stripped of its GUID. Other entities report their own ID without the GUID.
                if (this.IsDesignSymbol())
                {
                    var partsID = new ValleLia.Tools.PartsID(this.DesignSymbolPartsID);
                    value = partsID.FullIDWithoutGUID;
                }
                else
                {
                    value = this.PartsID.FullIDWithoutGUID;
                }
            }
            // 設計記号になっている場合はその製品が参照している改訂番号
            else if (parameterName == "DesignSymbolRevisionID")
            {
                value = this.DesignSymbolPartsRevID;
            }
            // 各部材がパーツプレートの場合、自身にあたる部材表現がパーツプレートして送られているか
            else if (parameterName == "RebroGenuine")
            {
                value = this.RebroGenuine.ToString();
            }
            // 組み込み先の仕様表示 (分電盤番号)
            else if (parameterName == "EntityTreeBoardName")
            {
                // Refused unless the parent-board property is enabled. A board answers with its
                // own name through the base class's result; anything else reports its parent
                // board's name.
                if (EnablePropertyElParentBoard)
                {
                    if (this.IsElBoard())
                    {
                        return base.GetParameter("名称", ref value);
                    }
                    else
                    {
                        value = this.ElParentBoardName;
                    }
                }
                else
                {
                    return false;
                }
            }
            // 組み込み先の仕様表示 (分電盤番号2)
            else if (parameterName == "BoardName")
            {
                value = this.ElParentBoardName;
            }
            // 組み込み先の仕様表示 (分電盤番号3)
            else if (parameterName == "HasBoardName")
            {
                // The parent board name is empty when there is no circuit-number info or the info
                // carries no name.
                string elParentBoardName = string.Empty;
                {
                    ElectricCircuitNumberInfoEx elParentInfoEx = this.elCircuitNumberInfo;
                    if (elParentInfoEx != null)
                    {
                        elParentBoardName = elParentInfoEx.ParentBoardName;
                    }
                }

                // "True" is reported when no parent board name was found and "False" when one
                // exists.
                if (string.IsNullOrEmpty(elParentBoardName))
                {
                    value = "True";
                }
                else
                {
                    value = "False";
                }
            }
            // 組み込み先の仕様表示 (回路種類)
            else if (parameterName == "CircuitType")
            {
                // The stored circuit type is cast to `ElectricCircuitType` and reported by member
                // name.
                value = ((ElectricCircuitType)this.ElCircuitType).ToString();
            }
            // 組み込み先の仕様表示 (回路番号)
            else if (parameterName == "CircuitNumberName")
            {
                value = this.ElCircuitNumberName;
            }
            else if (parameterName == "CircuitNumberSubScript")
            {
                value = this.ElCircuitNumberSubScript;
            }
            else if (parameterName == "CircuitNumberSubScript2")
            {
                value = this.ElCircuitNumberSubScript2;
            }
            else if (parameterName == "CircuitNumberSubScript3")
            {
                value = this.ElCircuitNumberSubScript3;
            }
            else if (parameterName == "BoardNameOfBoard" || parameterName == "MainLineNumberName")
            {
                // `BoardNameOfBoard` and `MainLineNumberName` both report the parent main-line
                // number ID.
                value = this.ElParentMainLineNumberID.ToString();
            }
            else if (name == "ConnectMainLine")
            {
                value = this.ConnectElParentMainLine.ToString();
            }
            // ダクトアプリケーション
            else if (name == "AppellationDuct")
            {
                // `AppellationDuct` and `AppellationNeck` go through the parts-ID language
                // translation with the parameter name itself as the key.
                value = this.GetPartsIDLanguageTranslateText("AppellationDuct");
            }
            // ネックアプリケーション
            else if (name == "AppellationNeck")
            {
                value = this.GetPartsIDLanguageTranslateText("AppellationNeck");
            }
            else if (name == "BlinkPartition")
            {
                // Only blink-partition entities answer, from the `ElAppliances.BlinkPartition`
                // property with an empty default; all others refuse the name.
                if (IsBlinkPartitionEntity())
                {
                    value = this.GetPropertyValue("ElAppliances.BlinkPartition", "");
                    return (true);
                }
                return (false);
            }
            else if (name == "SingleID")
            {
                // This returns directly instead of going through `isHandled`, with the same
                // outcome.
                value = this.SingleIDForProperty;
                return (true);
            }
            else if(name == "BendTypeRouteID")
            {
                // The route ID is reported only when `TryGetBendTypeRouteID` succeeds; otherwise
                // the name is refused.
                ObjectID routeID = 0;
                if (this.TryGetBendTypeRouteID(ref routeID))
                {
                    value = routeID.ToString();
                    GC.KeepAlive(this);
                    return (true);
                }
                else
                {
                    return (false);
                }
            }
            // 対象室数
            else if (name == "TargetRooms")
            {
                // Target rooms always count as handled, whatever `GetTargetRooms` returns.
                value = GetTargetRooms();
                return (true);
            }
            else if (name == "TargetRoomsAuto")
            {
                // This reads the raw stored `targetRooms` field. When it is empty, the
                // room-dependent placeholder is shown; when it is set, an empty string is shown.
                if (string.IsNullOrEmpty(targetRooms))
                {
                    value = "(対象室に依存)";
                }
                else
                {
                    value = "";
                }
                GC.KeepAlive(this);
                return (true);
            }
            // ケーブル名1-30
            else if (name != null && name.StartsWith("CableName", StringComparison.Ordinal))
            {
                // The suffix after `CableName` is the one-based cable index, so `CableName3` names
                // the third of this entity's cables.
                var myCables = GetMyCables();
                int number = StringConvert.ToInt32(name.Substring("CableName".Length));
                // Each cable's material name is found through the article-mark material
                // candidates.
                if ((number > 0) && (number <= myCables.Count))
                {
                    value = this.ArticleMarkSetting.MaterialCandidate.FindInfo(myCables[number - 1]).MaterialName;
                    GC.KeepAlive(this);
                    return (true);
                }
                // An out-of-range cable number is not treated as handled, so the name goes on to
                // the electric-attribute lookup below.
                isHandled = false;
            }
            // 全ケーブル名
            else if (name == "AllCableName")
            {
                // All cable material names are joined with "、", adding the separator only after
                // the first name. With no cables, an empty string is still returned as handled.
                value = "";
                foreach (ObjectID cable in GetMyCables())
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        value += "、";
                    }

                    value += this.ArticleMarkSetting.MaterialCandidate.FindInfo(cable).MaterialName;
                }
                GC.KeepAlive(this);
                return (true);
            }
            else
            {
                // Names no branch recognised leave `isHandled` false and go on to the
                // dictionary-defined electric attributes.
                isHandled = false;
            }

            // Every matched branch that did not return on its own ends here as true.
            if (isHandled)
            {
                return (true);
            }

                // 親分電盤端数号、開閉器、モータ性能や必要ケーブルサイズ等の辞書で定義されたエンティティ特有の情報
            {
                bool hasParameter = false;
                // The electric-attribute result is used only when `hasParameter` says the
                // dictionary defines the name. Otherwise the optional lookups below still run.
                bool result = GetParameter_ElectricAttribute(name, ref value, ref hasParameter);
                if (hasParameter)
                {
                    return result;
                }
            }

            // These extra lookups run only when the option to show all parts properties is on.
            if (ValleLia.Application.PartsOptionSettings.ShowAllPartsProperties)
            {
                // `Symbol_` can appear anywhere in the name. Every occurrence is removed, units
                // are stripped, and the rest is looked up on the symbol's parts item, whose result
                // is returned as is.
                if (name.Contains("Symbol_"))
                {
                    var partsItem = this.GetSymbolPartsItem();
                    if (partsItem != null)
                    {
                        name = name.Replace("Symbol_", "");
                        string nameWithoutUnit = PartsEntity.GetParameterNameWithoutUnit(name);
                        var result = partsItem.TryGetPropertyValue(nameWithoutUnit, ref value);
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                else if (name.StartsWith("Debug_", StringComparison.Ordinal))
                {
                    // Debug names are answered only when the symbol-size debug helper accepts
                    // them; otherwise the method falls through to false.
                    if (this.GetParameter_SymbolSizeDebug(name, ref value))
                    {
                        return (true);
                    }
                }
            }
            // This is reached when no handler recognised the name. `value` may still hold whatever
            // earlier helpers left in it.
            return (false);
        }
    }
}
