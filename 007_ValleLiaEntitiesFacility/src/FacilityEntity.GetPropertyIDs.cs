/*
 * Builds the ordered list of property IDs that a facility part exposes. It starts from the base
 * class list and appends keys of the form "Category.Name" according to the part's
 * EnablePropertyXxx flags and IsXxx type checks. Most regions are independent gates that append a
 * fixed group of keys, so the final order follows the order of the regions here. A few keys are
 * derived from state: counts give numbered keys, symbol-part metadata gives one key per property,
 * and light-distribution data inserts image keys ahead of any existing "ImageProperty." entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 施設用の図形部品です
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        #region パーツID（文字列）
        /// <summary>
        /// 表示するプロパティIDの一覧を取得します
        /// </summary>
        /// <returns></returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The base class supplies the starting list, and every key below is appended or
            // inserted into it. Callers therefore get the base keys first, followed by the
            // facility-specific ones in the order of the regions below.
            var pids = base.GetPropertyIDs(arg);

            #region 塗りつぶし

            // The pen colour and CG colour are added for every facility entity, while pen width
            // and pattern are added only for symbols.
            pids.Add("Design.PenColor");

            if (IsSymbol)
            {
                pids.Add("Design.PenWidth");
                pids.Add("Design.PenPattern");
            }

            pids.Add("Design.CGColor");

            #endregion

            #region （単線表示）線種、（単線表示）線柄

            // When double/single display is enabled, width and pattern keys are added separately
            // for the double, single and layer-single cases. Otherwise only the plain pen width
            // and pattern are added.
            if (EnablePropertyDesignDoubleSingle)
            {
                pids.Add("Design.DoublePenWidth");
                pids.Add("Design.DoublePenPattern");
                pids.Add("Design.SinglePenWidth");
                pids.Add("Design.SinglePenPattern");

                pids.Add("Design.LayerSinglePenWidth");
                pids.Add("Design.LayerSinglePenPattern");
            }
            else
            {
                pids.Add("Design.PenWidth");
                pids.Add("Design.PenPattern");
            }

            #region （共有ビューポート用）対象ビューポート・ビュー名称紐付け
            // The shared-viewport key is nested in the line-style region, but it depends only on
            // its own flag.
            if (this.EnabledSharedViewportNames)
            {
                pids.Add("Common.SharedViewportNamesText");
            }
            #endregion

            #endregion
            #region 保温

            if (EnablePropertyInsulation)
            {
                // The auto-insulation key depends on both flags, while the three insulation keys
                // need only EnablePropertyInsulation.
                if (EnablePropertyAutoInsulation)
                {
                    pids.Add("Insulation.AutoInsulation");
                }

                pids.Add("Insulation.Insulation");
                pids.Add("Insulation.InsulationThickness");
                pids.Add("Insulation.InsulationDisp");
            }

            #endregion

            // The container ID is read once here and used below only to gate the parts-subset
            // keys.
            var cid = this.ContainerID;

            #region 目的系

            string pp;

            if (EnablePropertyPurpose)
            {
                // The purpose type string is appended to both keys, so a purpose type of "X"
                // produces "Purpose.SystemPurposeX" and "Purpose.PurposeX".
                pp = GetPurposeType();

                pids.Add("Purpose.SystemPurpose" + pp);
                pids.Add("Purpose.Purpose" + pp);
            }

            // PurposeType is added even when EnablePropertyPurpose is false.
            pids.Add("Purpose.PurposeType");

            if (EnablePropertyDestination)
            {
                pids.Add("Purpose.Destination");
            }

            // A parts-subset key needs a positive container ID as well as the flag. The else-if
            // chain stops at the first predicate that matches, so a part that passes both the duct
            // and pipe checks gets only the duct key. Electrical pipe and cable-pipe keys are
            // skipped for electrical boxes.
            if(cid > 0 && EnablePropertyPartsSubSet)
            {
                if(IsDuctPurpose())
                {
                    pids.Add("PartsSubSet.PartsSubSetDuct");
                }
                else if(IsPipePurpose())
                {
                    pids.Add("PartsSubSet.PartsSubSetPipe");
                }
                else if(IsElPipe() && IsElBox() == false)
                {
                    pids.Add("PartsSubSet.PartsSubSetElPipe");
                }
                else if(IsElBusduct())
                {
                    pids.Add("PartsSubSet.PartsSubSetElBusduct");
                }
                else if(IsElRack())
                {
                    pids.Add("PartsSubSet.PartsSubSetElRack");
                }
                else if(IsElCablePipe() && IsElBox() == false)
                {
                    // The cable-pipe case is the only branch that adds two keys: a name and a
                    // wiring material ID.
                    pids.Add("PartsSubSet.PartsSubSetElCablePipeName");
                    pids.Add("PartsSubSet.PartsSubSetElCableWiringMaterialID");
                }
            }

            #endregion

            #region シンボルのスケール

            // Single-mark keys are skipped for unit charts. SingleSize, or its W/H pair, needs
            // both SingleScale and SingleSize to be enabled, and the axis flag picks between one
            // combined size key and separate width and height keys.
            if (EnablePropertyDoubleSingle && !IsUnitChart())
            {
                pids.Add("SingleMark.DoubleSingle");

                if (EnablePropertySingleScale)
                {
                    pids.Add("SingleMark.SingleScale");

                    if (EnablePropertySingleSize)
                    {
                        if(EnablePropertySingleSizeAxis)
                        {
                            pids.Add("SingleMark.SingleSizeW");
                            pids.Add("SingleMark.SingleSizeH");
                        }
                        else
                        {
                            pids.Add("SingleMark.SingleSize");
                        }
                    }
                }

                // The vertical-pipe size takes precedence. The vertical-duct W/H keys appear only
                // when the vertical-pipe flag is off.
                if (EnablePropertySingleSizeVerticalPipe)
                {
                    pids.Add("SingleMark.SingleSizeVerticalPipe");
                }
                else if (EnablePropertySingleSizeVerticalDuct)
                {
                    pids.Add("SingleMark.SingleSizeVerticalDuctW");
                    pids.Add("SingleMark.SingleSizeVerticalDuctH");
                }
                #region （単線表示）表示/非表示
                if (this.EnablePropertySingleHide)
                {
                    pids.Add("SingleMark.SingleHide");
                }
                #endregion


            }

            #endregion

            #region （単線表示）単線ID

            // The single-line ID key sits outside the double/single region, so it can appear even
            // on unit charts.
            if(EnablePropertySingleID)
            {
                pids.Add("Identification.SingleID");
            }
            #endregion

            #region フランジの種類

            if (EnablePropertyFlangeType)
            {
                pids.Add("Route.FlangeType");
            }

            #endregion

            #region 表示レベル

            // The display-level flag adds the Route.ElBeamType key.
            if(EnablePropertyDisplayLevel)
            {
                pids.Add("Route.ElBeamType");
            }

            #endregion

            #region 流向記号の方向

            // The volume-set-side key is chosen by part kind: flow volume for pipes and air volume
            // for ducts. A part that is neither gets only FlowDisp.
            if(EnablePropertyFlowDisp)
            {
                pids.Add("Route.FlowDisp");

                if (IsPipe() == true)
                {
                    pids.Add("Calculation.FlowVolumeSetSide");
                }
                else if (IsDuct() == true)
                {
                    pids.Add("Calculation.AirVolumeSetSide");
                }
            }
            #endregion

            // The base floor name and height are added for every facility entity.
            pids.Add("Route.BaseFloorName");

            pids.Add("Route.Height");

            #region 系統名・系統番号

            // The NoSet systematic name must be non-empty before any of the main systematic keys
            // are shown. The number and joint number keys are then added only when their values
            // are zero or more, so a negative value hides that key.
            if (!string.IsNullOrEmpty(get_YSystematicName(YFabricateData.NumberingTypeFlag.NoSet)))
            {
                if (IsPipe() == true)
                {
                    // The numbering-type name is offered only for pipes within the NoSet
                    // systematic group.
                    pids.Add("Fabricate.SystematicNumberingTypeName");
                }

                pids.Add("Fabricate.SystematicName");
                pids.Add("Fabricate.SystematicName_Name");
                pids.Add("Fabricate.SystematicName_Number");

                if (get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet) >= 0)
                {
                    pids.Add("Fabricate.SystematicNumber");
                }

                if (get_SystematicJointNumber(YFabricateData.NumberingTypeFlag.NoSet) >= 0)
                {
                    pids.Add("Fabricate.SystematicJointNumber");
                }
            }
            #region PipeGroup
            // The PipeGroup and PipeSingle numbering types follow the same pattern as NoSet: a
            // non-empty name adds the name key, and a non-negative number adds the number key.
            if (!string.IsNullOrEmpty(get_YSystematicName(YFabricateData.NumberingTypeFlag.PipeGroup)))
            {
                pids.Add("Fabricate.SystematicNamePipeGroup");
                if (get_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeGroup) >= 0)
                {
                    pids.Add("Fabricate.SystematicNumberPipeGroup");
                }
            }
            #endregion

            #region PipeSingle
            if (!string.IsNullOrEmpty(get_YSystematicName(YFabricateData.NumberingTypeFlag.PipeSingle)))
            {
                pids.Add("Fabricate.SystematicNamePipeSingle");
                if (get_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeSingle) >= 0)
                {
                    pids.Add("Fabricate.SystematicNumberPipeSingle");
                }
            }
            #endregion
            #endregion


            #region ダクト加工

            // Cardboard ducts get only pressure and method. The thickness, seam, rib and seal
            // keys, each paired with its Auto key, are added only for other ducts.
            if (EnablePropertyDuctFabricate)
            {
                pids.Add("Fabricate.DuctPressure");
                pids.Add("Fabricate.DuctMethod");
                // 段ボールの制限を付ける
                if (!IsCardboardDuct())
                {
                    pids.Add("Fabricate.DuctThickness");
                    pids.Add("Fabricate.DuctSeam");
                    pids.Add("Fabricate.DuctSeamAuto");
                    pids.Add("Fabricate.DuctReinforcingRib");
                    pids.Add("Fabricate.DuctReinforcingRibAuto");
                    pids.Add("Fabricate.DuctSeal");
                    pids.Add("Fabricate.DuctSealAuto");
                }
            }

            #endregion

            #region ダクト加工_補強の縦横
            // The horizontal and vertical reinforcing keys are controlled by their own flag,
            // independently of the general duct fabrication flag above.
            if (EnablePropertyDuctFabricateReinforcingHV)
            {
                pids.Add("Fabricate.DuctReinforcingHorizontal");
                pids.Add("Fabricate.DuctReinforcingHorizontalAuto");
                pids.Add("Fabricate.DuctReinforcingVertical");
                pids.Add("Fabricate.DuctReinforcingVerticalAuto");
            }
            #endregion

            #region ダクト加工_ダクト用途区分

            if (EnablePropertyDuctFabricateOpening)
            {
                // The opening offset is shown either as separate W and H keys or as a single D
                // key, and the Auto key is added in both cases.
                if (EnablePropertyDuctFabricateOpeningWH)
                {
                    pids.Add("Fabricate.DuctOpeningOffsetW");
                    pids.Add("Fabricate.DuctOpeningOffsetH");
                }
                else
                {
                    pids.Add("Fabricate.DuctOpeningOffsetD");
                }
                pids.Add("Fabricate.DuctOpeningOffsetAuto");
            }

            #endregion

            #region 配管加工


            // Processing and joining methods are listed for the start (S) and end (E) of the pipe.
            if (EnablePropertyPipeFabricate)
            {
                pids.Add("Fabricate.ProcessingMethodS");
                pids.Add("Fabricate.JoiningMethodS");
                pids.Add("Fabricate.ProcessingMethodE");
                pids.Add("Fabricate.JoiningMethodE");
            }

            #endregion

            #region その他プロパティの表示

            // The seven fabrication method keys are added together whenever CheckFabricateDB
            // returns true.
            if(CheckFabricateDB())
            {
                pids.Add("Fabricate.MethodWeld");
                pids.Add("Fabricate.MethodFlare");
                pids.Add("Fabricate.MethodGrooving");
                pids.Add("Fabricate.MethodExpansion");
                pids.Add("Fabricate.MethodClincher");
                pids.Add("Fabricate.MethodBend");
                pids.Add("Fabricate.MethodBurring");
            }
            #endregion

            #region （部材・設置記号ID）製番号＋共通ID、共通ID
            if(EnablePropertyPartsID)
            {
                pids.Add("Identification.PartsID");
                pids.Add("Identification.PartsIDWithoutGUID");
            }

            // Every non-route part gets the design-symbol ID without GUID, even if it is not a
            // design symbol.
            if(IsRoute() == false)
            {
                pids.Add("Identification.DesignSymbolIDWithoutGUID");
            }
            #endregion


            #region 設計記号ID、リビジョンID

            // The revision ID key is added only for design symbols that have a non-empty
            // DesignSymbolPartsRevID.
            if (IsDesignSymbol())
            {
                pids.Add("Identification.DesignSymbolID");

                if (!string.IsNullOrEmpty(DesignSymbolPartsRevID))
                {
                    pids.Add("Identification.DesignSymbolRevisionID");
                }
            }

            // This identification key appears only when the application runs in debug mode.
            if (ValleLia.Application.Debug)
            {
                pids.Add("Identification.RebroGenuine");
            }
            #endregion

            #region プロパティ

            if (this.EnablePropertyElParentBoard)
            {
                // Boards get main-line connection keys, and the board name and main-line number
                // name are added only when ConnectElParentMainLine is set. Non-board parts get the
                // parent-board circuit keys instead.
                if (this.IsElBoard())
                {
                    // 親盤
                    pids.Add("ElParentBoard.ConnectMainLine");
                    if (this.ConnectElParentMainLine)
                    {
                        pids.Add("ElParentBoard.BoardNameOfBoard");
                        pids.Add("ElParentBoard.MainLineNumberName");
                    }

                }
                else
                {
                    pids.Add("ElParentBoard.BoardName");
                    pids.Add("ElParentBoard.HasBoardName");
                    pids.Add("ElParentBoard.CircuitType");
                    pids.Add("ElParentBoard.CircuitNumberName");
                    pids.Add("ElParentBoard.CircuitNumberSubScript");
                    pids.Add("ElParentBoard.CircuitNumberSubScript2");
                    pids.Add("ElParentBoard.CircuitNumberSubScript3");
                }
            }

            if (this.EnablePropertyElBoardManagementTable)
            {
                if (this.IsElBoard())
                {

                    pids.Add("ElBoardManagementPrimaryTable.ElParentPowerSupplyType");
                    pids.Add("ElBoardManagementPrimaryTable.ElParentPhase");
                    pids.Add("ElBoardManagementPrimaryTable.ElParentVoltage");
                    pids.Add("ElBoardManagementPrimaryTable.ElParentPhaseVoltage");
                    // The primary-table keys come from the keys of the collection that
                    // GetElBoardManagementPrimaryTableProperty returns, after the four fixed
                    // parent-supply keys.
                    foreach (var key in this.GetElBoardManagementPrimaryTableProperty().Keys)
                    {
                        pids.Add(key);
                    }


                }
                // The secondary-table keys are added for boards and non-boards alike, as long as
                // the management-table flag is set.
                foreach (var key in this.GetElParentBoardManagementSecondaryTableProperty().Keys)
                {
                    pids.Add(key);
                }


            }

            #region （サブスクリプト）自由記入プロパティ
            if (this.SymbolSubScriptCount > 0)
            {
                pids.Add("SingleMark.SymbolSubScriptScaleModePaper");
                // The standard-scale key is offered only when subscripts are not in paper mode.
                if(!SymbolSubscriptPaperMode)
                {
                    pids.Add("SingleMark.SymbolSubScriptStandardScale");
                }


                // Indices run from 1 to SymbolSubScriptCount inclusive. With a count of 2, the
                // keys are SymbolSubScript1, SymbolSubScriptSize1, SymbolSubScriptMagnification1,
                // then the same three keys for 2. The Size keys are omitted when IsExternal is
                // true.
                for (int i = 1; i <= this.SymbolSubScriptCount; i++)
                {
                    pids.Add($"SingleMark.SymbolSubScript{i}");

                    if (!IsExternal)
                    {
                        pids.Add($"SingleMark.SymbolSubScriptSize{i}");
                    }

                    pids.Add($"SingleMark.SymbolSubScriptMagnification{i}");
                }
            }
            #endregion

            #region 電気機器属性
            if (this.EnabledPropertyElectricAttribute)
            {
                pids.Add("ElAppliances.ElExtraLength");

                // The stored flag is read through the base class with "FALSE" as the default, so
                // if it is absent the VA keys are shown instead of the kVA keys. Each capacity key
                // is paired with its _StemLink key.
                if(StringConvert.ToBoolean(base.GetPropertyValue("UseElLoadCapacityKVA", "FALSE")))
                {
                    pids.Add("ElAppliances.ElLoadCapacityKVA");
                    pids.Add("ElAppliances.ElLoadCapacityKVA_StemLink");
                }
                else
                {
                    pids.Add("ElAppliances.ElLoadCapacityVA");
                    pids.Add("ElAppliances.ElLoadCapacityVA_StemLink");
                }
                // The same pattern applies to the wattage keys: W when UseElLoadCapacityW is true,
                // otherwise kW.
                if(StringConvert.ToBoolean(base.GetPropertyValue("UseElLoadCapacityW", "FALSE")))
                {
                    pids.Add("ElAppliances.ElLoadCapacityW");
                    pids.Add("ElAppliances.ElLoadCapacityW_StemLink");
                }
                else
                {
                    pids.Add("ElAppliances.ElLoadCapacityKW");
                    pids.Add("ElAppliances.ElLoadCapacityKW_StemLink");
                }


                pids.Add("ElAppliances.ElPhase");
                pids.Add("ElAppliances.ElPhase_StemLink");
                pids.Add("ElAppliances.ElVoltage");
                pids.Add("ElAppliances.ElVoltage_StemLink");
                pids.Add("ElAppliances.ElOpeRatedCurrent");
                pids.Add("ElAppliances.ElOpeRatedCurrent_StemLink");
                pids.Add("ElAppliances.ElOpeMaxCurrent");
                pids.Add("ElAppliances.ElOpeMaxCurrent_StemLink");
                pids.Add("ElAppliances.ElConstructionSection");

                pids.Add("ElAppliances.ElStartMethod");
                pids.Add("ElAppliances.ElStartMethod_StemLink");
            }
            #endregion
            #region 照度分布図バインド
            // The helper adds its own light-distribution keys to pids first. The image keys below
            // are handled separately because their position in the list matters.
            this.GetPropertyIDs_LightDistributionData(pids);
            var _fpLdData = this.GetLightDistributionData();
            if (_fpLdData != null)
            {
                var l_FpsIms = new List<string> { };
                // The DXF file name enables the planner and planner-drawing keys, and the JPG file
                // name enables the picture key.
                if (!string.IsNullOrEmpty(_fpLdData.DxfFilename))
                {
                    l_FpsIms.Add("ImageProperty.FigureLuminousPlanner");
                    l_FpsIms.Add("ImageProperty.FigureLuminousPlannerDrawing");
                }

                if (!string.IsNullOrEmpty(_fpLdData.JpgFilename))
                {
                    l_FpsIms.Add("ImageProperty.FigureLuminousPlannerPicture");
                }

                if (l_FpsIms.Count > 0)
                {
                    var l_nSxIm = 0;
                    // The loop finds the index of the first key that starts with "ImageProperty.".
                    // If no key matches, the index ends equal to pids.Count.
                    for (; l_nSxIm < pids.Count; l_nSxIm++)
                    {
                        if (pids[l_nSxIm].StartsWith("ImageProperty."))
                            break;
                    }
                    // Inserting at the same index in reverse order keeps the new keys in list
                    // order, in front of the first existing image key. For example, [A,
                    // ImageProperty.X] with new keys [P, Q] becomes [A, P, Q, ImageProperty.X].
                    // With no existing image key, the new keys are appended at the end.
                    if (l_nSxIm < pids.Count)
                        for (int i = l_FpsIms.Count - 1; i >= 0; i--)
                        {
                            pids.Insert(l_nSxIm, l_FpsIms[i]);
                        }
                    else pids.AddRange(l_FpsIms.ToArray());
                }
            }
            #endregion

            #region 音響スピーカー可視域表示
            // Speakers get six keys for their coverage range: radius, visibility, colour, line
            // width, pattern and fill.
            if (this.IsSpeaker())
            {
                pids.Add("SpeakerRange.SpeakerRangeRadius");
                pids.Add("SpeakerRange.ShowSpeakerRange");
                pids.Add("SpeakerRange.SpeakerRangeColor");
                pids.Add("SpeakerRange.SpeakerRangeWidth");
                pids.Add("SpeakerRange.SpeakerRangePattern");
                pids.Add("SpeakerRange.SpeakerRangePaint");
            }
            #endregion

            #region スラブ・シャフト    
            // The shaft key is shown only when EnabledShaft is set.
            if (this.EnabledShaft)
            {
                pids.Add("Route.IsShaft");
            }
            #endregion
            #endregion
            #region プロパティ：連結
            if (EnablePropertyChained)
            {
                pids.Add("Chained.ChainedItemCount");

                // Each chained item gets a 1-based prefix, so the first item uses
                // "Chained.ChainedSize_1_". The size type picks the suffixes: two refrigerant
                // keys, duct W/H, or three keys for three-pipe refrigerant. Any other type falls
                // back to a single Pipe or Duct key, depending on IsPipeCategory.
                var u_sizes = this.GetPropertyChainedItems();
                for (int i = 0; i < u_sizes.Count; i++)
                {
                    var l_size = u_sizes[i];
                    var l_pkkey = "Chained.ChainedSize_" + (i + 1) + "_";

                    switch (l_size.Size.Type)
                    {
                        case SizeType.RefrigerantPipe:
                            pids.Add(l_pkkey + "Ref2Gas");
                            pids.Add(l_pkkey + "Ref2Liq");
                            break;
                        case SizeType.RectDuct:
                            pids.Add(l_pkkey + "DuctW");
                            pids.Add(l_pkkey + "DuctH");
                            break;
                        case SizeType.RefrigerantPipe3:
                            pids.Add(l_pkkey + "Ref3GasIn");
                            pids.Add(l_pkkey + "Ref3GasOut");
                            pids.Add(l_pkkey + "Ref3Liq");
                            break;
                        default:
                            if (l_size.Size.IsPipeCategory())
                            {
                                pids.Add(l_pkkey + "Pipe");
                            }
                            else
                            {
                                pids.Add(l_pkkey + "Duct");
                            }
                            break;
                    }
                    // For machines, every chained item gets a Purpose key. The Insert key is added
                    // only when the item's InsertTypeName equals the literal "メス".
                    if (IsMachine())
                    {
                        pids.Add(l_pkkey + "Purpose");
                        if (l_size.InsertTypeName == "メス")
                        {
                            pids.Add(l_pkkey + "Insert");
                        }
                    }

                }
            }
            #endregion
            //行き先は要らない
            pids.Remove("Parts.行き先");
            // The T16 key is added after the removal above, so that removal does not affect it.
            if (IsUseT16())
            {
                pids.Add("Duct.T16");
            }
            // The comparison with false lets this block run unless the setting is false.
            if (ValleLia.Application.PartsOptionSettings.ShowAllPartsProperties != false)
            {
                var psbp = this.GetSymbolPartsItem();
                if (psbp != null)
                {
                    var l_pDbgIdx = 0;
                    // Keys whose type is neither Table nor Picture are added right away as
                    // "SymbolParts_Debug.Symbol_" plus the key, and the loop moves to the next
                    // key. Only Table and Picture keys reach the code-name and unit handling
                    // below.
                    foreach (string key in psbp.GetPropertyKeys())
                    {
                        var _pkt = psbp.GetPropertyType(key);
                        switch (_pkt)
                        {
                            case PartsDataTypes.Table:
                            case PartsDataTypes.Picture:
                                break;
                            default:
                                pids.Add("SymbolParts_Debug.Symbol_" + key);
                                continue;
                        }

                        if (key == "PartsCode" || key == "PartsSubCode" || key == "名称" || key == "型番")
                        {
                            // For Machine and UserPart folders, these four code/name keys are
                            // inserted at the front of the list. The index increases after each
                            // insert, so they stay in encounter order ahead of all other keys.
                            if (psbp.ParentFolder.ClassName == "Machine" || psbp.ParentFolder.ClassName == "UserPart")
                            {
                                pids.Insert(l_pDbgIdx++, "SymbolParts_Debug." + key);
                                continue;
                            }
                        }


                        var _pku = psbp.GetPropertyUnit(key);
                        var l_pkey = key;
                        // If the property has a unit, it is folded into the key. For example, key
                        // "K" with unit "mm" becomes
                        // "SymbolParts_Debug.Symbol_ParameterWithUnit_K[mm]".
                        if (!string.IsNullOrEmpty(_pku))
                        {
                            l_pkey = "ParameterWithUnit_" + key + "[" + _pku + "]";
                        }
                        pids.Add("SymbolParts_Debug.Symbol_" + l_pkey);
                    }
                }
            }
            #region ブリンクン

            if (IsBlinkPartitionEntity())
            {
                pids.Add("ElAppliances.BlinkPartition");
            }
            #endregion

            #region ケーブル名称

            if (this.EnablePropertyCableName)
            {
                // A null cable list adds nothing. A list of three cables adds Cable.CableName1 to
                // Cable.CableName3.
                var l_rCabLists = GetMyCables();
                if (l_rCabLists != null)
                    for (int i = 1; i <= l_rCabLists.Count; i++)
                    {
                        pids.Add($"Cable.CableName{i}");
                    }
            }
            #endregion

            #region 配管屈曲:配管IDプロパティ追加
            uint l_BendTypeRouteID = 0;
            // The route ID that is returned is not used here. Only the success result decides
            // whether the bend-type route ID key is shown.
            if (this.TryGetBendTypeRouteID(ref l_BendTypeRouteID) == true)
            {
                pids.Add("Identification.BendTypeRouteID");
            }
            #endregion
            #region 対象室リスト
            // The target-room list and its Auto toggle are added together.
            if (this.IsEnableTargetRooms())
            {
                pids.Add("Zone.TargetRooms");
                pids.Add("Zone.TargetRoomsAuto");

            }
            #endregion
            #region デバッグ用

            if (ValleLia.Application.Debug)
            {
                pids.Add("SymbolSize_Debug.Debug_SymbolScaleKey");
                pids.Add("SymbolSize_Debug.Debug_SymbolBaseSize");
                pids.Add("SymbolSize_Debug.Debug_SymbolBaseSizeX");
                pids.Add("SymbolSize_Debug.Debug_SymbolBaseSizeY");
                pids.Add("SymbolSize_Debug.Debug_SymbolBaseSizeZ");
                pids.Add("SymbolSize_Debug.Debug_SingleScale");
                pids.Add("SymbolSize_Debug.Debug_SingleScaleX");
                pids.Add("SymbolSize_Debug.Debug_SingleScaleY");
                pids.Add("SymbolSize_Debug.Debug_SingleScaleZ");
                // In debug mode, the symbol ratio is shown as W/H keys or as a single key,
                // following the same axis flag that chooses the single-size keys above.
                if (this.EnablePropertySingleSizeAxis)
                {
                    pids.Add("SymbolSize_Debug.Debug_SymbolRatioW");
                    pids.Add("SymbolSize_Debug.Debug_SymbolRatioH");
                }
                else
                {
                    pids.Add("SymbolSize_Debug.Debug_SymbolRatio");
                }
                pids.Add("SymbolSize_Debug.Debug_SingleScale_CurrentView");
            }

            #endregion
            // GC.KeepAlive keeps this instance reachable until this point, so the garbage
            // collector cannot reclaim it while the list is still being built.
            GC.KeepAlive(this);
            return pids;
        }
        #endregion
    }
}
