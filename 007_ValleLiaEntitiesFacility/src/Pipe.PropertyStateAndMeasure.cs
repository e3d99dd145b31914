/*
 * Decides how editable each property of a pipe route is, reports the measure IDs it offers, remaps
 * the viewport IDs that show its section mark when entities are copied or replaced, and works out
 * its drawing range. GetPropertyState starts from the base state and applies overrides that depend
 * on the route kind, the size list, whether the route is flat or vertical, the flow direction and
 * the insulation thickness. Any property in the Parts group that ends up ReadOnly is then handed
 * to the base class's external-parts lookup. ReplacedEntityID rebuilds the pipeSectionMarkViews
 * list from a replacement dictionary. GetDrawRange falls back to a straight line between
 * StartPoint and EndPoint when the base range is empty.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Shading;
using System.Linq;
using System.Security.Cryptography;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配管クラス
	/// </summary>
    public partial class Pipe : FacilityEntity
        , IModifyOnAxis
        , IRoute
        , IRotate
        , IReverse
        , IShowSectionMark
        , IDordeNoExport
        , IIFCExportInsulationThickness
    {
        /// <summary>
        /// 指定されたプロパティ名称のプロパティの状態を取得する。
        /// </summary>
        /// <param name="propertyID">プロパティのIDを指定する。</param>
        /// <returns>プロパティの状態を返す。</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // For a route that is not flat, Route.Height is returned as Normal at once, so none of
            // the later overrides apply to it, including the external-parts lookup at the end.
            if (!IsFlatRoute() && propertyID == "Route.Height")
            {
                // Keeps this instance reachable until this point before the early return.
                GC.KeepAlive(this);
                return PropertyState.Normal; 
            }
            // For unit-chart items and pipes, total weight and unit weight start as ReadOnly.
            // Every other property, and every other kind of route, starts from the state the base
            // class reports.
            PropertyState ret = IsUnitChart() || IsPipe() ? (propertyID == "Parts.重量[kg]" ? PropertyState.ReadOnly :
                          propertyID == "Parts.ParameterWithUnit_単位重量[kg/m]" ? PropertyState.ReadOnly : base.GetPropertyState(propertyID)) : base.GetPropertyState(propertyID);
            // This runs after the line above, so for ducts, electrical pipes and cable pipes the
            // unit weight is always turned back to Normal.
            if(propertyID == "Parts.ParameterWithUnit_単位重量[kg/m]"
                && (IsDuct()
                || IsElPipe()
                || IsElCablePipe()))
            {
                ret = PropertyState.Normal;
            }
            // The checks below only narrow a Normal state. A state from the base class that is not
            // Normal goes straight to the Parts check at the end.
            if (ret == PropertyState.Normal)
            {
				string sizeCategory = "サイズ種類";
                // The size list is looked up by the value of the サイズ種類 property. When no list is
                // found, the standard size property stays Route.PipeSize and the PropertyName2 to
                // PropertyName5 checks are skipped.
                Tools.SizeList sl = Application.SizeTable.get_SizeLists(this.GetPropertyValue(sizeCategory));

                string stdSizeStr = "Route.PipeSize";
                bool defaultWH = false;

                if (sl != null)
                {
					// Route.RefrigerantSize is ReadOnly for refrigerant pipes and Normal
					// otherwise. The matching chain below can still change it.
					if (propertyID == "Route.RefrigerantSize")
					{
						ret = IsRefrigerantPipe() ? PropertyState.ReadOnly : PropertyState.Normal;
					}
					// The standard size property comes from the size list. For example, if
					// PropertyName1 is "Diameter", the property checked below is "Route.Diameter".
					stdSizeStr = "Route." + sl.PropertyName1;

					// For refrigerant size lists of category 2 or 3, the default-WH flag is taken
					// from Size and Route.PipeDefaultWH is locked.
					if (Entities.FacilityItems.Size.IsRefrigerantPipe2Category(sl.Name) ||
						Size.IsRefrigerantPipe3Category(sl.Name))
					{
						defaultWH = this.Size.RefrigerantDefaultWH;
						ret = propertyID == "Route.PipeDefaultWH" ? PropertyState.ReadOnly : ret;
					}
                }

                // An else-if chain in which only the first matching property ID takes effect. It
                // locks the size fields named by the size list, computed lengths, fabrication
                // numbering, aggregation options and similar derived values.
                if (propertyID == stdSizeStr)
                    ret = PropertyState.ReadOnly;
                else if (sl != null && !string.IsNullOrEmpty(sl.PropertyName2) && propertyID == "Route." + sl.PropertyName2)
                    ret = PropertyState.ReadOnly;
                else if (sl != null && !string.IsNullOrEmpty(sl.PropertyName3) && propertyID == "Route." + sl.PropertyName3)
                    ret = (defaultWH && String.IsNullOrEmpty(sl.PropertyName5) ? PropertyState.ReadOnly : PropertyState.ReadOnly);
                else if (sl != null && !string.IsNullOrEmpty(sl.PropertyName4) && propertyID == "Route." + sl.PropertyName4)
                    ret = (defaultWH ? PropertyState.ReadOnly : PropertyState.ReadOnly);
                else if (sl != null && !string.IsNullOrEmpty(sl.PropertyName5) && propertyID == "Route." + sl.PropertyName5)
                    ret = (defaultWH ? PropertyState.ReadOnly : PropertyState.ReadOnly);
                else if (propertyID == "Route.Slope")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.Slope_Duct")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "PartsSubSet.PipeName")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "PartsSubSet.PartsSubSetCode")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Parts.CableOutSize")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "FormatedString.FormatedSize")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.LengthRealLines")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.LengthCenterLines")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.ModuleLengthCenterLines")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.BendPartLengthRealLines")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.BendPartLengthCenterLines")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.ModuleBendPartLengthCenterLines")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Route.FakedLengthRealLines")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Insulation.InsulationThickness" && InsulationFlag)
                {
                    // Insulation thickness is locked only when InsulationFlag is set and IsNewhope
                    // is true. Otherwise ret stays as it was.
                    if ((this).IsNewhope())
                    {
                        ret = PropertyState.ReadOnly;
                    }
                }
                else if (propertyID == "Aggregate.NonAggregateOption")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Aggregate.OptionNames")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Aggregate.Options")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Parts.DrawingNote")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingIndividualName")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingIndividualNumber")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingFabricateName")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingFabricateNumber")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingUnitName")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingUnitNumber")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingPrefabName")
                    ret = PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingPrefabNumber")
                    ret = PropertyState.ReadOnly;
                else if (ret == PropertyState.Normal)
                {
                    // Handles any other property that is still Normal. A flat route whose chained
                    // items at ends 1 and 2 are missing or not cell-connected locks its top and
                    // bottom heights.
                    if (IsFlatRoute()
                        && (get_ChainedItem(1) == null || !get_ChainedItem(1).IsCellConnectType())
                        && (get_ChainedItem(2) == null || !get_ChainedItem(2).IsCellConnectType()))
                    {
                        ret = propertyID == "Route.TopHeight" ? PropertyState.ReadOnly :
                              propertyID == "Route.BottomHeight" ? PropertyState.ReadOnly : ret;
                        // The heights that include insulation are locked only when the insulation
                        // thickness is not near zero.
                        if (!Calc.IsNearZero(this.InsulationThickness))
                        {
                            ret = propertyID == "Route.TopHeightWithInsulation" ? PropertyState.ReadOnly :
                                  propertyID == "Route.BottomHeightWithInsulation" ? PropertyState.ReadOnly : ret;
                        }
                    }
                    else
                    {
                        // For a sloped route, or one with a cell-connected end, the flow-based
                        // heights are handled here. Which chained end is checked first depends on
                        // IsReverseFlowDirection.
                        if (propertyID == "Route.Height1_Flow")
                        {
                            if (IsReverseFlowDirection())
                            {
                                if (get_ChainedItem(1) != null && get_ChainedItem(1).ConnectEnd)
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                                else
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                            }
                            else
                            {
                                if (get_ChainedItem(2) != null && get_ChainedItem(2).ConnectEnd)
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                                else
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                            }
                        }
                        else if (propertyID == "Route.Height2_Flow")
                        {
                            if (IsReverseFlowDirection())
                            {
                                if (get_ChainedItem(2) != null && get_ChainedItem(2).ConnectEnd)
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                                else
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                            }
                            else
                            {
                                if (get_ChainedItem(1) != null && get_ChainedItem(1).ConnectEnd)
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                                else
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                            }
                        }

                        // On routes that are not vertical, the per-end shift states below can
                        // overwrite what was set just above for Height1_Flow and Height2_Flow.
                        if (!IsVerticalRoute())
                        {
                            PropertyState shiftPropState2 = PropertyState.ReadOnly;
                            PropertyState shiftPropState1 = PropertyState.ReadOnly;
                            // A movable Port1 edge sets shiftPropState2, and a movable Port2 edge
                            // sets shiftPropState1.
                            if (IsRouteEdgeMove(PortNumber.Port1))
                            {
                                shiftPropState2 = PropertyState.ReadOnly;
                            }
                            if (IsRouteEdgeMove(PortNumber.Port2))
                            {
                                shiftPropState1 = PropertyState.ReadOnly;
                            }

                            // Without reverse flow the two states are swapped. The *1_Flow
                            // properties then take the Port2 result and the *2_Flow properties
                            // take the Port1 result; with reverse flow the mapping is the other
                            // way round.
                            if (!IsReverseFlowDirection())
                            {
                                Calc.Swap(ref shiftPropState2, ref shiftPropState1);
                            }
                            if (propertyID == "Route.TopHeight1_Flow")
                            {
                                ret = shiftPropState2;
                            }
                            else if (propertyID == "Route.TopHeight2_Flow")
                            {
                                ret = shiftPropState1;
                            }
                            else if (propertyID == "Route.BottomHeight1_Flow")
                            {
                                ret = shiftPropState2;
                            }
                            else if (propertyID == "Route.BottomHeight2_Flow")
                            {
                                ret = shiftPropState1;
                            }
                            else if (propertyID == "Route.Height1_Flow")
                            {
                                ret = shiftPropState2;
                            }
                            else if (propertyID == "Route.Height2_Flow")
                            {
                                ret = shiftPropState1;
                            }

                            // The flow-based heights that include insulation are locked only when
                            // there is a non-zero insulation thickness.
                            if (!Calc.IsNearZero(this.InsulationThickness))
                            {
                                if (propertyID == "Route.TopHeight1WithInsulation_Flow")
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                                else if (propertyID == "Route.TopHeight2WithInsulation_Flow")
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                                else if (propertyID == "Route.BottomHeight1WithInsulation_Flow")
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                                else if (propertyID == "Route.BottomHeight2WithInsulation_Flow")
                                {
                                    ret = PropertyState.ReadOnly;
                                }
                            }
                        }
                    }
                }

                // These assignments come after the whole chain, so within the Normal block the
                // section-mark and calculation result properties are ReadOnly whatever an earlier
                // branch decided.
                ret = propertyID == "Route.ShowSectionMark" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.FlowVolume" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.FlowVelocity" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.AirVolume" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.AirVelocity" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.FlowVolumeDistribution" ? PropertyState.ReadOnly : ret;

                ret = propertyID == "Calculation.ReynoldsNumber" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.FrictionCoefficient" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.PressureLossUnit" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.PressureLossUnitHW" ? PropertyState.ReadOnly : ret;
                ret = propertyID == "Calculation.RoughnessDegreeRevice" ? PropertyState.ReadOnly : ret;

                ret = propertyID == "Identification.ParentDiffuserID" ? PropertyState.ReadOnly : ret;

                // Refrigerant size order is always locked once this block is reached.
                if (propertyID == "Route.RefrigerantSizeOrder")
                {
                    ret = PropertyState.ReadOnly;
                }
            }
            // Any ReadOnly property in the Parts group is passed to the base external-parts lookup
            // with ReadOnly as the default, and the state it returns replaces ret. This includes
            // the weight properties locked at the start.
            if (ret == PropertyState.ReadOnly && propertyID.StartsWith("Parts."))
			{
                ret = base.GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);
            }
				
            return ret;
        }

		/// <summary>
		/// 引数argの条件に当てはまるFacilityEntity配下のDrawEntityの識別IDを返す。
		/// </summary>
		/// <param name="arg">識別IDを特定するための条件を指定する。</param>
		/// <remarks>配下のDrawEntityを１つだけ持つようなFacilityEntityでオーバーライドする必要はない。</remarks>
		/// <returns>識別IDのコレクションを返す。</returns>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            // A pipe offers the single measure ID Line.OnLine, and arg is not consulted.
            StringCollection ret = new StringCollection();
            ret.Add("Line." + "OnLine");
			GC.KeepAlive(this);
            return ret;
        }

		/// <summary>
		/// エンティティ窓Id、ルートIDの置き換え作業を行う。
		/// </summary>
		/// <remarks>エンティティ窓ID、ルートIDを保持するプロパティを持つ場合はオーバーライドする必要がある。</remarks>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			// The base replacement runs first. Backup is then taken before pipeSectionMarkViews is
			// changed.
			base.ReplacedEntityID(info);

            this.Backup();

            // 断面表示窓識別ID
            List<uint> sectionMarkViews = new List<uint>();
            bool isSourceViewportApply = false;
            if (this.pipeSectionMarkViews != null && this.pipeSectionMarkViews.Count > 0)
            {
                foreach (var item in this.pipeSectionMarkViews)
                {
                    // Records whether the viewport being copied was one of the viewports showing
                    // the section mark.
                    if (item == info.CopyViewportID)
                    {
                        // コピーしている元窓の断面がある場合
                        isSourceViewportApply = true;
                    }
                    if (info.Dictionary.ContainsKey(item))
                    {
                        sectionMarkViews.Add(info.Dictionary[item]);
                    }
                }
            }

            // A CopyViewportID of 0 means no viewport is being copied, so the list is only
            // remapped.
            if (info.CopyViewportID != 0)
            {
                // Example: views [5], CopyViewportID 5, Dictionary {5→9} and ViewportSameNameIDs
                // [9, 12] give the list [9, 12]. Zero IDs and duplicates are skipped.
                if (isSourceViewportApply)
                {
                    // コピーしている元窓の断面がある場合、
                    // コピー先の「同一窓名のエンティティ窓」で置き換える
                    foreach (uint otheAnnoID in info.ViewportSameNameIDs)
                    {
                        if (otheAnnoID == 0 || sectionMarkViews.Contains(otheAnnoID))
                        {
                            continue;
                        }
                        sectionMarkViews.Add(otheAnnoID);
                    }
                }
                else
                {
                    // 置き換え対象に　コピーしている元窓の断面がない場合
                    // 旧エンティティ窓IDを取り除く
                    foreach (uint otheAnnoID in info.ViewportSameNameIDs)
                    {
                        // If the copied viewport did not show the section, same-name viewport IDs
                        // that the remapping produced are removed again, skipping zeros.
                        if (otheAnnoID == 0 || !sectionMarkViews.Contains(otheAnnoID))
                        {
                            continue;
                        }
                        sectionMarkViews.Remove(otheAnnoID);
                    }
                }
            }
            // The field is replaced as a whole, so the old list is not modified.
            this.pipeSectionMarkViews = sectionMarkViews;
        }

		/// <summary>
		/// DrawEntityの描画範囲を取得する。
		/// </summary>
		/// <param name="drawingSurface">描画範囲を求める描画面を指定する。</param>
		/// <returns>描画範囲を返す。</returns>
		public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			// The base range is treated as empty when both its width and height are negative.
			System.Drawing.RectangleF ret = base.GetDrawRange(drawingSurface);
			if (ret.Width < 0 && ret.Height < 0)
			{
				// When there are no hide areas, the range of a temporary line from StartPoint to
				// EndPoint is used instead. Otherwise the empty base range is returned.
				if (ContainsHideAreas(drawingSurface) == false)
				{
					ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
					line.Shape.S = StartPoint;
					line.Shape.E = EndPoint;
					ret = line.GetDrawRange(drawingSurface);
				}
			}
			// Keeps this instance reachable until the range has been computed.
			GC.KeepAlive(this);
			return ret;
		}

	}

}
