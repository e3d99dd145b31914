/*
 * Maps parameter names to and from the properties of a facility entity, passing values as strings.
 * Each Get/SetParameter_ method compares the incoming name against the names it handles and
 * returns true when it handled the name, so a caller can try several of these methods in turn
 * until one claims it. Symbol subscripts, speaker range settings and some symbol-scale debug
 * values are read or written against the entity's current viewport. Electric attributes come
 * either from linked part-information properties or from the entity's own "電気_" properties. The
 * rest of the file holds virtual defaults for insulation display, hide areas, shape checks,
 * static-pressure results and user-part search points.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Drawing;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    ///     Base abstract entity for facilities (設備).
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove,
                                              IRotate,
                                              IScale,
                                              IReverse,
                                              IDeleteRange,
                                              IModifyPieceMove,
                                              IModifyPieceRotate,
                                              IModifyPieceDelete,
                                              IContainerMove,
                                              IRouteInfomation,
                                              IBaseFloorName,
                                              IPrivateViewport,
                                              IElBoard,
                                              ISymbolSubscript,
                                              ISharedViewport
    {
        /// <summary>
        ///     記号スケールによる引出線の基準値パラメータの設定処理
        /// </summary>
        protected bool SetParameter_SymbolSubScript(string name, string value)
        {
            // Six subscript slots are handled, named 1 to 6 and stored at indexes 0 to 5. Text is
            // set per slot only, while size and magnification are set per slot and for
            // CurrentViewportID, so a size set in one viewport does not change the size stored for
            // another.
            if (name == "SymbolSubScriptScaleModePaper")
            {
                // The paper-mode flag and standard scale are entity-wide settings with no slot
                // index or viewport.
                SymbolSubscriptPaperMode = StringConvert.ToBoolean(value);
            }
            else if (name == "SymbolSubScriptStandardScale")
            {
                SymbolSubscriptStandardScale = StringConvert.ToDouble(value);
            }
            else if (name == "SymbolSubScript1")
            {
                set_SymbolSubScriptText(0, value);
            }
            else if (name == "SymbolSubScriptSize1")
            {
                // The size arrives in view terms and is turned into a base size for the current
                // viewport before it is stored, so it passes through GetSymbolSubscriptBaseSize on
                // every write.
                double valueDouble = StringConvert.ToDouble(value);
                valueDouble = GetSymbolSubscriptBaseSize(valueDouble);
                set_SymbolSubScriptSize(0, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScriptMagnification1")
            {
                // Magnification arrives as a percentage and is stored as a ratio: "150" is stored
                // as 1.5 and "100" as 1.0.
                double valueDouble = StringConvert.ToDouble(value) / 100;
                set_SymbolSubScriptMagnification(0, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScript2")
            {
                set_SymbolSubScriptText(1, value);
            }
            else if (name == "SymbolSubScriptSize2")
            {
                double valueDouble = StringConvert.ToDouble(value);
                valueDouble = GetSymbolSubscriptBaseSize(valueDouble);
                set_SymbolSubScriptSize(1, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScriptMagnification2")
            {
                double valueDouble = StringConvert.ToDouble(value) / 100;
                set_SymbolSubScriptMagnification(1, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScript3")
            {
                set_SymbolSubScriptText(2, value);
            }
            else if (name == "SymbolSubScriptSize3")
            {
                double valueDouble = StringConvert.ToDouble(value);
                valueDouble = GetSymbolSubscriptBaseSize(valueDouble);
                set_SymbolSubScriptSize(2, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScriptMagnification3")
            {
                double valueDouble = StringConvert.ToDouble(value) / 100;
                set_SymbolSubScriptMagnification(2, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScript4")
            {
                set_SymbolSubScriptText(3, value);
            }
            else if (name == "SymbolSubScriptSize4")
            {
                double valueDouble = StringConvert.ToDouble(value);
                valueDouble = GetSymbolSubscriptBaseSize(valueDouble);
                set_SymbolSubScriptSize(3, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScriptMagnification4")
            {
                double valueDouble = StringConvert.ToDouble(value) / 100;
                set_SymbolSubScriptMagnification(3, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScript5")
            {
                set_SymbolSubScriptText(4, value);
            }
            else if (name == "SymbolSubScriptSize5")
            {
                double valueDouble = StringConvert.ToDouble(value);
                valueDouble = GetSymbolSubscriptBaseSize(valueDouble);
                set_SymbolSubScriptSize(4, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScriptMagnification5")
            {
                double valueDouble = StringConvert.ToDouble(value) / 100;
                set_SymbolSubScriptMagnification(4, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScript6")
            {
                set_SymbolSubScriptText(5, value);
            }
            else if (name == "SymbolSubScriptSize6")
            {
                double valueDouble = StringConvert.ToDouble(value);
                valueDouble = GetSymbolSubscriptBaseSize(valueDouble);
                set_SymbolSubScriptSize(5, CurrentViewportID, valueDouble);
            }
            else if (name == "SymbolSubScriptMagnification6")
            {
                double valueDouble = StringConvert.ToDouble(value) / 100;
                set_SymbolSubScriptMagnification(5, CurrentViewportID, valueDouble);
            }
            else
            {
                // An unhandled name returns false without touching any state, which lets the
                // caller try the next parameter handler.
                return false;
            }
            // GC.KeepAlive keeps this entity reachable until this point; the same call appears
            // before returns throughout the file.
            System.GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        ///     記号スケールによる引出線の基準用の高さを取得
        /// </summary>
        protected double GetSymbolSubscriptBaseSize(double viewTextSize)
        {
            // Uses CurrentViewport, so the same text size can give a different base size depending
            // on which viewport is current when the value is written.
            double subscriptToBaseSize = GetSymbolSubscriptToBaseSize(viewTextSize, CurrentViewport);
            return subscriptToBaseSize;
        }
        /// <summary>
        ///     分電盤連係情報から取得するパラメータの取得処理
        /// </summary>
        protected bool GetParameter_ElectricAttribute(string name, ref string value, ref bool isFind)
        {
            // isLink and unit are filled by each GetStemLinkPropertyInfo call and decide whether a
            // value comes from the linked part property or from the entity's own property.
            bool isLink = false;
            string unit = string.Empty;

            // isFind is set to true up front and is reset to false only in the final else, so
            // every matched name, including the ElParent* names that return early, reports isFind
            // as true.
            isFind = true;
            if (name == "ElExtraLength")
            {
                //配線余長
                value = GetPropertyValue("電気_配線余長");
            }

            else if (name == "ElLoadCapacityKW")
            {
                //負荷容量[kW]取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    // The unit string can hold several '@'-separated parts, and only the text
                    // after the last '@' is used as the unit; a string with no '@' is used whole.
                    string unitString = unit.Split('@').Last();
                    // The linked value is normalized using the SI prefix of that unit, then
                    // divided by MaxPaperMarkSize. ElLoadCapacityW multiplies its kW source by the
                    // same MaxPaperMarkSize, so the kW and W readings stay consistent with each
                    // other.
                    string str = StemLinkProperties.GetNormalizeValue(GetPropertyValue(link[0], true), StemLinkProperties.GetSIPrefix(unitString));
                    if (!String.IsNullOrEmpty(str))
                    {
                        // Double.Parse runs only on a non-empty normalized string; an empty result
                        // is passed through as the value unchanged.
                        double doubleVal = Double.Parse(str) / MaxPaperMarkSize;
                        value = doubleVal.ToString();
                    }
                    else
                    {
                        value = str;
                    }
                }
                else
                {
                    //負荷容量[kW]
                    value = GetPropertyValue("電気_負荷容量[kW]");
                }
            }
            else if (name == "ElLoadCapacityKW_StemLink")
            {
                // The _StemLink names only report whether the base parameter is linked. They set
                // value to a fixed label when it is linked, and otherwise leave value as the
                // caller passed it while still returning true.
                GetStemLinkPropertyInfo("ElLoadCapacityKW", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElLoadCapacityW")
            {
                //負荷容量[W]取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    string unitString = unit.Split('@').Last();
                    // Unlike the kW branch, the linked W value is returned as normalized, with no
                    // division.
                    value = StemLinkProperties.GetNormalizeValue(GetPropertyValue(link[0], true), StemLinkProperties.GetSIPrefix(unitString));
                }
                else
                {
                    // The unlinked W value is derived from the stored kW property: the kW text is
                    // converted and multiplied by MaxPaperMarkSize, and the intermediate
                    // assignment of kwVal is overwritten.
                    string kwVal = GetPropertyValue("電気_負荷容量[kW]");
                    value = kwVal;
                    double doubleVal = StringConvert.ToDouble(kwVal) * MaxPaperMarkSize;
                    value = doubleVal.ToString();
                }

            }
            else if (name == "ElLoadCapacityW_StemLink")
            {
                //負荷容量[W]取得：部材情報とリンク check
                GetStemLinkPropertyInfo("ElLoadCapacityW", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElLoadCapacityKVA")
            {
                //負荷容量[KVA]取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    string unitString = unit.Split('@').Last();
                    string str = StemLinkProperties.GetNormalizeValue(GetPropertyValue(link[0], true), StemLinkProperties.GetSIPrefix(unitString));
                    if (!String.IsNullOrEmpty(str))
                    {
                        double doubleVal = Double.Parse(str) / MaxPaperMarkSize;
                        value = doubleVal.ToString();
                    }
                    else
                    {
                        value = str;
                    }
                }
                else
                {
                    // There is no separate kVA property, so the unlinked kVA value is the stored
                    // VA property divided by MaxPaperMarkSize.
                    string vaVal = GetPropertyValue("電気_負荷容量[VA]");
                    value = vaVal;
                    double doubleVal = StringConvert.ToDouble(vaVal) / MaxPaperMarkSize;
                    value = doubleVal.ToString();
                }
            }
            else if (name == "ElLoadCapacityKVA_StemLink")
            {
                GetStemLinkPropertyInfo("ElLoadCapacityKVA", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElLoadCapacityVA")
            {
                //負荷容量[VA]取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    string unitString = unit.Split('@').Last();
                    // The linked VA value is normalized and returned as is; the unlinked VA value
                    // is read directly from the "電気_負荷容量[VA]" property.
                    value = StemLinkProperties.GetNormalizeValue(GetPropertyValue(link[0], true), StemLinkProperties.GetSIPrefix(unitString));
                }
                else
                {
                    value = GetPropertyValue("電気_負荷容量[VA]");
                }
            }
            else if (name == "ElLoadCapacityVA_StemLink")
            {
                GetStemLinkPropertyInfo("ElLoadCapacityVA", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElPhase")
            {
                //相取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    // Phase and start method are read as raw linked property text with no unit
                    // normalization, because no unit conversion is applied to them.
                    value = GetPropertyValue(link[0], true);
                }
                else
                {
                    value = GetPropertyValue("電気_相");
                }
            }
            else if (name == "ElPhase_StemLink")
            {
                GetStemLinkPropertyInfo("ElPhase", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElVoltage")
            {
                //電圧取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    string unitString = unit.Split('@').Last();
                    value = StemLinkProperties.GetNormalizeValue(GetPropertyValue(link[0], true), StemLinkProperties.GetSIPrefix(unitString));
                }
                else
                {
                    value = GetPropertyValue("電気_電圧[V]");
                }
            }
            else if (name == "ElVoltage_StemLink")
            {
                GetStemLinkPropertyInfo("ElVoltage", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElOpeRatedCurrent")
            {
                //運転時の定格電流取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    string unitString = unit.Split('@').Last();
                    value = StemLinkProperties.GetNormalizeValue(GetPropertyValue(link[0], true), StemLinkProperties.GetSIPrefix(unitString));
                }
                else
                {
                    value = GetPropertyValue("電気_運転時の定格電流[A]");
                }
            }
            else if (name == "ElOpeRatedCurrent_StemLink")
            {
                GetStemLinkPropertyInfo("ElOpeRatedCurrent", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElOpeMaxCurrent")
            {
                //運転時の最大電流取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    string unitString = unit.Split('@').Last();
                    value = StemLinkProperties.GetNormalizeValue(GetPropertyValue(link[0], true), StemLinkProperties.GetSIPrefix(unitString));
                }
                else
                {
                    value = GetPropertyValue("電気_運転時の最大電流[A]");
                }
            }
            else if (name == "ElOpeMaxCurrent_StemLink")
            {
                GetStemLinkPropertyInfo("ElOpeMaxCurrent", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElConstructionSection")
            {
                //始動方式_工事区分取得
                value = GetPropertyValue("電気_始動方式_工事区分");
            }
            else if (name == "ElStartMethod")
            {
                //始動方式取得：部材情報とリンク check
                List<string> link = GetStemLinkPropertyInfo(name, ref isLink, ref unit);
                if (isLink)
                {
                    value = GetPropertyValue(link[0], true);
                }
                else
                {
                    value = GetPropertyValue("電気_始動方式");
                }
            }
            else if (name == "ElStartMethod_StemLink")
            {
                GetStemLinkPropertyInfo("ElStartMethod", ref isLink, ref unit);
                if (isLink)
                {
                    value = "(部材情報とリンク)";
                }
            }
            else if (name == "ElParentPowerSupplyType")
            {
                // The ElParent* names hand off to the board-management helpers and return their
                // result directly, so value may be left unset when a helper returns false,
                // although isFind is still true.
                return TryGetElBoardManagementParentPowerSupplyType(ref value);
            }
            else if (name == "ElParentPhase")
            {
                return TryGetElBoardManagementParentPhase(ref value);
            }
            else if (name == "ElParentVoltage")
            {
                return TryGetElBoardManagementParentVoltage(ref value);
            }
            else if (name == "ElParentPhaseVoltage")
            {
                return TryGetElBoardManagementParentPhaseVoltage(ref value);
            }
            else if (name != null && name.StartsWith("ElParentBoardManagementSecondaryTable_", StringComparison.Ordinal))
            {
                // Prefix matching is ordinal and skips null names; the prefixed names are resolved
                // by the table helpers below.
                return GetParameter_ElParentBoardManagementSecondaryTable(name, ref value);
            }
            else if (name != null && name.StartsWith("ElBoardManagementPrimaryTable_", StringComparison.Ordinal))
            {
                return GetParameter_ElBoardManagementPrimaryTable(name, ref value);
            }
            else
            {
                isFind = false;
                return false;
            }
            // Reached by every branch that assigns or conditionally assigns value inside this
            // method, including the _StemLink branches when no link exists.
            return true;
        }
        /// <summary>
        ///     親の分電盤管理情報のパラメータを取得する
        /// </summary>
        protected bool GetParameter_ElParentBoardManagementSecondaryTable(string name, ref string value)
        {
            // Both the table-enabled flag and an existing ElectricBoardManagementInfo are needed
            // before the table is built; otherwise the name is reported as not handled.
            if (!EnablePropertyElBoardManagementTable)
            {
                return false;
            }

            if (ElectricBoardManagementInfo == null)
            {
                return false;
            }

            // Dictionary keys carry a header of NameHead plus one separator character. That header
            // is cut off, and the remainder is compared to name by exact ordinal equality,
            // returning the first matching entry.
            var dic = GetElParentBoardManagementSecondaryTableProperty();
            const string NameHead = "ElParentBoardManagementSecondaryTable";
            int ptr = NameHead.Length + 1;
            foreach (string nameRef in dic.Keys)
            {
                // Substring throws if a key is shorter than ptr characters, so every key in the
                // table must be at least that long.
                string keyName = nameRef.Substring(ptr);
                if (name == keyName)
                {
                    value = dic[nameRef];

                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            // No matching key leaves value untouched and returns false.
            return false;
        }
        /// <summary>
        ///     分電盤管理情報_一次側のパラメータを取得する
        /// </summary>
        protected bool GetParameter_ElBoardManagementPrimaryTable(string name, ref string value)
        {
            if (!EnablePropertyElBoardManagementTable)
            {
                return false;
            }

            if (ElectricBoardManagementInfo == null)
            {
                return false;
            }

            // Works the same way as the secondary-table lookup, but uses the primary-table
            // dictionary and the "ElBoardManagementPrimaryTable" header length.
            var dic = GetElBoardManagementPrimaryTableProperty();
            const string NameHead = "ElBoardManagementPrimaryTable";
            int ptr = NameHead.Length + 1;
            foreach (string nameRef in dic.Keys)
            {
                string keyName = nameRef.Substring(ptr);
                if (name == keyName)
                {
                    value = dic[nameRef];

                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        ///     スピーカーから取得する
        /// </summary>
        protected bool GetParameter_Speaker(string name, ref string value)
        {
            if (name == "SpeakerRangeRadius")
            {
                // The radius is stored internally multiplied by MaxPaperMarkSize, as
                // SetParameter_Speaker does, so dividing here returns the same number that was
                // set.
                value = (SpeakerRangeCircleRadius / MaxPaperMarkSize).ToString();
                return true;
            }

            if (name == "ShowSpeakerRange")
            {
                // Range visibility is kept per viewport and read for the current one, while color,
                // width, pattern and paint are entity-wide.
                bool showSpeakerRangeCircle = get_ShowSpeakerRangeCircle(CurrentViewportID);
                value = showSpeakerRangeCircle.ToString();
                return true;
            }

            if (name == "SpeakerRangeColor")
            {
                value = SpeakerRangeCircleColor.ToString();
                return true;
            }

            if (name == "SpeakerRangeWidth")
            {
                value = SpeakerRangeCircleWidth.ToString();
                return true;
            }

            if (name == "SpeakerRangePattern")
            {
                value = SpeakerRangeCirclePattern.ToString();
                return true;
            }

            if (name == "SpeakerRangePaint")
            {
                value = SpeakerRangeCirclePaint.ToString();
                return true;
            }

            // Matched on the parameter name with its bracketed part removed, so names carrying
            // bracketed arguments still reach this branch.
            if (StringConvert.GetParameterName(name) == "OnLineSpeakerCircle")
            {
                Math.Circle circle = new Math.Circle();
                // A point is produced only when a speaker setting exists and can build a circle
                // around BasePoint; in any other case the method falls through and returns false.
                if (speakerSetting != null)
                {
                    Math.Point basePoint = BasePoint;
                    if (speakerSetting.TryGetShape(basePoint, ref circle))
                    {
                        // The first bracketed number in the name is passed to
                        // GetPointInCircumference, and the resulting point is returned in its
                        // ToString form.
                        double doubleValue = StringConvert.GetParameterBracketToDouble(name, 0);
                        Math.Point pointInCircumference = circle.GetPointInCircumference(doubleValue);
                        value = pointInCircumference.ToString();

                        System.GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        ///     スピーカーから設定する
        /// </summary>
        protected bool SetParameter_Speaker(string name, string value)
        {
            bool returnValue;
            if (name == "SpeakerRangeRadius")
            {
                returnValue = true;
                // The stored radius is the given value times MaxPaperMarkSize, the reverse of the
                // division in GetParameter_Speaker.
                SpeakerRangeCircleRadius = StringConvert.ToDouble(value) * MaxPaperMarkSize;
            }
            else
            {
                if (name == "ShowSpeakerRange")
                {
                    returnValue = true;
                    // Visibility is written only for the current viewport; other viewports keep
                    // their own setting.
                    set_ShowSpeakerRangeCircle(CurrentViewportID, StringConvert.ToBoolean(value));
                }
                else
                {
                    if (name == "SpeakerRangeColor")
                    {
                        returnValue = true;
                        // Color, width and pattern are parsed as 16-bit integers, while paint is
                        // parsed into the PaintFlags enum.
                        SpeakerRangeCircleColor = StringConvert.ToInt16(value);
                    }
                    else
                    {
                        if (name == "SpeakerRangeWidth")
                        {
                            returnValue = true;
                            SpeakerRangeCircleWidth = StringConvert.ToInt16(value);
                        }
                        else
                        {
                            if (name == "SpeakerRangePattern")
                            {
                                returnValue = true;
                                SpeakerRangeCirclePattern = StringConvert.ToInt16(value);
                            }
                            else
                            {
                                if (name == "SpeakerRangePaint")
                                {
                                    returnValue = true;
                                    SpeakerRangeCirclePaint = StringConvert.ToEnum<PaintFlags>(value);
                                }
                                else
                                {
                                    // An unmatched name sets no property and returns false, but
                                    // GC.KeepAlive still runs before the return.
                                    returnValue = false;
                                }
                            }
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        ///     デバッグ表示用の記号の倍率から取得する
        /// </summary>
        protected bool GetParameter_SymbolSizeDebug(string name, ref string value)
        {
            // These debug names expose internal scale values as strings in the current culture's
            // number format; any unmatched name returns false.
            if (name == "Debug_SymbolScaleKey")
            {
                value = GetSymbolScaleKey();
                return true;
            }

            if (name == "Debug_SymbolBaseSize")
            {
                double symbolBaseSize = GetSymbolBaseSize();
                value = symbolBaseSize.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SymbolBaseSizeX")
            {
                double symbolBaseSizeX = GetSymbolBaseSizeX();
                value = symbolBaseSizeX.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SymbolBaseSizeY")
            {
                double symbolBaseSizeY = GetSymbolBaseSizeY();
                value = symbolBaseSizeY.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SymbolBaseSizeZ")
            {
                double symbolBaseSizeZ = GetSymbolBaseSizeZ();
                value = symbolBaseSizeZ.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SingleScale")
            {
                double doubleVal = SingleScale;
                value = doubleVal.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SingleScaleX")
            {
                double doubleVal = SingleScaleX;
                value = doubleVal.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SingleScaleY")
            {
                double doubleVal = SingleScaleY;
                value = doubleVal.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SingleScaleZ")
            {
                double doubleVal = SingleScaleZ;
                value = doubleVal.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SymbolRatio")
            {
                // The three ratio values are computed for CurrentViewport, so they change when
                // another viewport becomes current.
                double symbolRatioByViewScale = GetSymbolRatioByViewScale(CurrentViewport);
                value = symbolRatioByViewScale.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SymbolRatioW")
            {
                double symbolRatioByViewScaleW = GetSymbolRatioByViewScaleW(CurrentViewport);
                value = symbolRatioByViewScaleW.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SymbolRatioH")
            {
                double symbolRatioByViewScaleH = GetSymbolRatioByViewScaleH(CurrentViewport);
                value = symbolRatioByViewScaleH.ToString();
                System.GC.KeepAlive(this);

                return true;
            }

            if (name == "Debug_SingleScale_CurrentView")
            {
                // This value comes from the per-viewport get_SingleScale for the current viewport,
                // whereas Debug_SingleScale reads the SingleScale property.
                double singleScale = get_SingleScale(CurrentViewportID);
                value = singleScale.ToString();
                System.GC.KeepAlive(this);
                return true;
            }

            return false;
        }
        /// <summary>
        ///     指定図面表面上に表示される干渉チェック用の非表示範囲を持つオブジェクトを表す値を取得
        /// </summary>
        public virtual bool ContainsHideAreas(IDrawingSurface drawingSurface)
        {
            bool returnValue = false;
            // A null surface, or a null or empty hideViewportIDs list, gives false; in every other
            // case the result is whether the list holds the surface's BaseViewportID.
            if (drawingSurface != null)
            {
                List<uint> list = hideViewportIDs;
                if (list != null && list.Count > 0)
                {
                    returnValue = hideViewportIDs.Contains(drawingSurface.BaseViewportID);
                }
            }

            System.GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        ///     図形が正しいかどうかの確認処理
        /// </summary>
        public virtual bool IsShapeOK()
        {
            // Delegates to the overload with routeConnect set to false, so an override of the
            // overload also changes this method's result.
            return IsShapeOK(false);
        }
        /// <summary>
        ///     Determines whether the shape is ok.
        /// </summary>
        public virtual bool IsShapeOK(bool routeConnect)
        {
            // The base implementation accepts every shape regardless of routeConnect; derived
            // facilities override it to add their own checks.
            return true;
        }

        /// <summary>
        ///     指定図面表面で保温材を表示するかどうかを取得する
        /// </summary>
        public virtual bool IsInsulationDisp(IDrawingSurface drawingSurface)
        {
            // A detail-page viewport that is a viewport bar takes its insulation setting from the
            // base viewport it belongs to, not from its own ID.
            if (drawingSurface.Type == DrawingSurfaceType.DetailPage)
            {
                var viewport = (Viewport) drawingSurface;
                if (viewport.IsViewportBar)
                {
                    System.GC.KeepAlive(this);
                    return IsInsulationDisp(viewport.BaseViewportIDOfViewportBar);
                }
            }

            // Every other surface is looked up by its own ViewportID.
            bool returnValue = IsInsulationDisp(drawingSurface.ViewportID);
            System.GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        ///     指定されたビューポートIDで保温材を表示するかどうかを取得する
        /// </summary>
        public virtual bool IsInsulationDisp(uint viewportID)
        {
            List<uint> list = insulationDispViewportIDs;
            // With no per-viewport entries, the entity-wide default applies: insulation is shown
            // unless InsulationBasicNotDisp is set.
            if (list == null || list.Count == 0)
            {
                System.GC.KeepAlive(this);

                return !InsulationBasicNotDisp;
            }

            // The list holds exceptions to the default. When insulation is shown by default, a
            // listed viewport hides it; when it is hidden by default, a listed viewport shows it.
            // For example, with the default shown and viewport 3 listed, viewport 3 returns false
            // and viewport 4 returns true.
            if (!InsulationBasicNotDisp)
            {
                bool returnValue = !insulationDispViewportIDs.Contains(viewportID);
                System.GC.KeepAlive(this);
                return returnValue;
            }

            {
                bool returnValue = insulationDispViewportIDs.Contains(viewportID);
                System.GC.KeepAlive(this);
                return returnValue;
            }
        }
        /// <summary>
        ///     給排気ダクトなどの風速計算を行うために実装する
        /// </summary>
        public virtual bool GetStaticPressureResults(ValleLia.Entities.Facility.ContainerNode node, ValleLia.Entities.Facility.ContainerNode beforeNode,
            ValleLia.Entities.Facility.ContainerNode nextNode, bool reverseFlow, Tools.StaticPressureResults results)
        {
            // The base facility ignores the node arguments and reverseFlow. It records only its
            // own type, ID, bounding box and a clone of its parts ID, and always returns true.
            const Tools.StaticPressureResults.ObjectTypes TypeFacility =
                Tools.StaticPressureResults.ObjectTypes.Facility;

            results.ObjectType = TypeFacility;
            results.ID = ID;

            results.BoundingBox = GetBoundingBox();

            results.CalcdPartsID = PartsID.Clone();

            // Both rubber points are set to BasePoint, so a facility without its own calculation
            // reports a zero-length segment at its base point.
            Math.Point nextPoint = BasePoint;
            Math.Point beforePoint = BasePoint;
            results.SetRubberPointForNoResult(beforePoint, nextPoint);

            System.GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        ///     ユーザ部材設定画面のサーチポイントを描画する要素を取得する
        /// </summary>
        public virtual Primitives.Primitives GetPrimitivesUserPartsSearchPoints()
        {
            // Returns an empty Primitives collection when the entity has no parts item.
            Primitives.Primitives filteredPrimitives = new Primitives.Primitives();
            PartsItem partsItem = GetPartsItem();
            if (partsItem != null)
            {
                // Only primitives named "(SearchPoint)" are selected from the parts item,
                // evaluated with the entity's ValueParameter.
                string name = "(SearchPoint)";
                string[] nameList = new string[] {name};
                filteredPrimitives = partsItem.GetPrimitives(nameList, ValueParameter);
            }

            System.GC.KeepAlive(this);

            return filteredPrimitives;
        }
    }
}
