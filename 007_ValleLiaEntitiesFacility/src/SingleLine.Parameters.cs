/*
 * Exposes a single-line route to the string-keyed parameter system. GetParameter reads values by
 * name, SetParameter writes them, and GetPropertyIDs decides which property IDs a property panel
 * lists for this line. Many names are not held by the line itself but are delegated to the first
 * route entity returned by GetFirstRoute; others come from the line's own heights, floor names,
 * flow figures and lengths. Writes not handled locally are fanned out to the route entities listed
 * in OnLineIDs inside the owning Container, each changed route is flagged, and Backup runs once.
 * Names handled by neither this class nor its routes fall through to the FacilityEntity base
 * implementation.
 */
namespace ValleLia.Entities.Facility;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

/// <summary>
/// 単線配管
/// </summary>
public partial class SingleLine : FacilityEntity, IRoute
{
    /// <summary>
    /// Resolves one named parameter into value by testing the name against a fixed if/else chain,
    /// returning true when a value was produced. Branches that find no route, or whose route
    /// rejects the name, drop out of the chain to base.GetParameter. Some branches
    /// (ShowSectionMark, T16, the SingleSize names) return their own result directly and never
    /// reach the base class.
    /// </summary>
    public override bool GetParameter(string name, ref string value)
    {
        bool retVal = false;
        // Parts-subset names are answered by the first route only. If there is no route, or the
        // route does not know the name, control continues to the base class.
        if (name == "PartsSubSet" || name == "PartsSubSetPipe" || name == "PartsSubSetDuct" || name == "PartsSubSetElPipe" || name == "PartsSubSetElCablePipeName" || name == "PartsSubSetElCableWiringMaterialID" || name == "PartsSubSetElBusduct" || name == "PartsSubSetElRack")
        {
            FacilityEntity? route = GetFirstRoute();

            if (route != null && route.GetParameter(name, ref value))
            {
                retVal = true;

                return retVal;
            }
        }
        else if (name == "PurposeMarkDisp")
        {
            // The flag is read from IsMarkHide for CurrentViewportID, so the same line can report
            // different values in different viewports. SetParameter compares against the same
            // IsMarkHide value when writing.
            value = IsMarkHide(CurrentViewportID).ToString();
            retVal = true;

            return retVal;
        }
        else if (name == "Duct_W")
        {
            FacilityEntity? route = GetFirstRoute();

            // Width is only delegated when the first route has a Size; otherwise the name goes on
            // to the base class.
            if (route != null && route.Size != null)
            {
                return route.GetParameter(name, ref value);
            }
        }
        else if (name == "Duct_H")
        {
            FacilityEntity? route = GetFirstRoute();

            if (route != null && route.Size != null)
            {
                return route.GetParameter(name, ref value);
            }
        }
        else if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name) || name == "PipeDefaultWH" || name == "PipeDefaultDiameter")
        {
            FacilityEntity? route = GetFirstRoute();

            if (route != null && route.Size != null)
            {
                return route.GetParameter(name, ref value);
            }
        }
        else if (name == "InsulationThickness")
        {
            // Preset to "0" so a line without routes still reports a thickness, and this branch
            // returns true in either case.
            value = "0";
            FacilityEntity? route = GetFirstRoute();

            if (route != null)
            {
                value = route.InsulationThickness.ToString();
            }

            return true;
        }
        else if (name == "InsulationDisp")
        {
            value = "0";
            FacilityEntity? route = GetFirstRoute();

            if (route != null)
            {
                value = route.InsulationDisp.ToString();
            }

            return true;
        }
        else if (name == "Slope")
        {
            value = Slope;
            return true;
        }
        else if (name == "OldFormatedSize")
        {
            // The old and the current name both return the same FormatedSize string.
            value = FormatedSize;
            return true;
        }
        else if (name == "FormatedSize")
        {
            value = FormatedSize;
            return true;
        }
        else if (name == "Length" || name == "LengthRealLines")
        {
            // LengthRealLines is served by the same Length value; center-line length is a separate
            // property.
            value = Length.ToString();
            return true;
        }
        else if (name == "LengthCenterLines")
        {
            value = LengthCenterLines.ToString();
            return true;
        }
        else if (name == "FakedLengthRealLines")
        {
            // The faked length comes from GetFakedLength and can be overwritten through
            // SetParameter with the same name.
            double l = GetFakedLength();
            value = l.ToString();
            return true;
        }
        else if (name == "Height")
        {
            double h = Calc.RoundEntity(Height);
            value = h.ToString();
            return true;
        }
        else if (name == "Height_Meter")
        {
            // The rounded height is scaled by 0.001, so a rounded height of 2500 is reported as
            // 2.5.
            double h = Calc.RoundEntity(Height) * 0.001;
            value = h.ToString();
            return true;
        }
        else if (name == "Height1" || name == "Height1_Flow")
        {
            // Each _Flow name is an alias for the plain height name. GetPropertyIDs lists the
            // _Flow forms when the two ends of the line differ.
            value = Calc.RoundEntity(Height1).ToString();
            return true;
        }
        else if (name == "Height2" || name == "Height2_Flow")
        {
            value = Calc.RoundEntity(Height2).ToString();
            return true;
        }
        else if (name == "TopHeight1" || name == "TopHeight1_Flow")
        {
            value = Calc.RoundEntity(TopHeight1).ToString();
            return true;
        }
        else if (name == "TopHeight2" || name == "TopHeight2_Flow")
        {
            value = Calc.RoundEntity(TopHeight2).ToString();
            return true;
        }
        else if (name == "BottomHeight1" || name == "BottomHeight1_Flow")
        {
            value = Calc.RoundEntity(BottomHeight1).ToString();
            return true;
        }
        else if (name == "BottomHeight2" || name == "BottomHeight2_Flow")
        {
            value = Calc.RoundEntity(BottomHeight2).ToString();
            return true;
        }
        else if (name == "BaseFloorName")
        {
            value = BaseFloorName;
            return true;
        }
        else if (name == "BaseFloorName1" || name == "BaseFloorName1_Flow")
        {
            value = BaseFloorName1;
            return true;
        }
        else if (name == "BaseFloorName2" || name == "BaseFloorName2_Flow")
        {
            value = BaseFloorName2;
            return true;
        }
        else if (name == "FlowVolume")
        {
            value = FlowVolume.ToString();
            return true;
        }
        else if (name == "AirVolume")
        {
            value = AirVolume.ToString();
            return true;
        }
        else if (name == "FlowVelocity")
        {
            value = FlowVelocity.ToString();
            return true;
        }
        else if (name == "AirVelocity")
        {
            value = AirVelocity.ToString();
            return true;
        }
        else if (name == "PressureLossUnit")
        {
            value = PressureLossUnit.ToString();
            return true;
        }
        else if (name == "PressureLossUnitHW")
        {
            value = PressureLossUnitHW.ToString();
            return true;
        }
        else if (name == "FlowVolumeDistribution")
        {
            // Stored as a fraction and reported as a percentage: a stored 0.25 is returned as
            // "25". SetParameter divides by 100 to reverse this.
            value = (FlowVolumeDistribution * 100).ToString();
            return true;
        }
        else if (name == "SizeForTooltip")
        {
            // OnLineIDs設定されていないときは、
            // 表示なし
            if (OnLineIDs != null)
            {
                // Returns FormatedSize as soon as any OnLineIDs entry resolves to a route with
                // both chained items set. If no entry qualifies, or OnLineIDs is null, control
                // falls through to the base class.
                for (int i = 0; i < OnLineIDs.Count; i++)
                {
                    FacilityEntity? r = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    // In debug mode, each entry that is missing or is a route without both chained
                    // items is reported through the debug message channel.
                    if (Application.Debug)
                    {
                        if ((r == null) ||
                            (r.IsRoute() && ((r.get_ChainedItem(2) == null) || (r.get_ChainedItem(1)) == null)))
                        {
                            Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。a(ID =" + OnLineIDs[i].ToString() + ")");
                        }
                    }

                    if (r != null && r.IsRoute() &&
                        r.get_ChainedItem(2) != null && r.get_ChainedItem(1) != null)
                    {
                        return GetParameter("FormatedSize", ref value);
                    }
                }
            }

            // OnLineIDsのアイテムがすべてnullの場合には、
            // 表示なしとする
        }
        else if (name == "ShowSectionMark")
        {
            if (OnLineIDs != null)
            {
                // Value is reset only when OnLineIDs exists. Every route's answer must agree: if
                // routes give "True" and "True", the result is "True" with true; if they give
                // "True" and then "False", the method returns false at once. An empty answer from
                // a later route also counts as a mismatch.
                value = "";
                for (int i = 0; i < OnLineIDs.Count; i++)
                {
                    FacilityEntity? r = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (r != null)
                    {
                        string? v = null;
                        if (r.IsRoute() && r.GetParameter(name, ref v))
                        {
                            if (value == "")
                            {
                                value = v;
                            }
                            else if (value != v)
                            {
                                return false;
                            }

                            retVal = true;
                        }
                    }
                }
            }

            return retVal;
        }
        else if (name == "SingleScale")
        {
            // Scale is expressed as a percentage, and anything below 1 is shown as 0. For example,
            // a scale of 0.005 gives 0.5, which is reported as "0".
            double d = GetSingleScale(CurrentViewport) * 100;
            if (d < 1)
                d = 0;
            value = d.ToString();
            return true;
        }
        else if (name == "SingleSizeVerticalPipe" ||
                name == "SingleSizeVerticalDuctW" ||
                name == "SingleSizeVerticalDuctH")
        {
            // Defaults to "0", and the route's own result is returned without any base-class
            // fallback.
            value = "0";
            FacilityEntity? route = GetFirstRoute();
            if (route != null)
            {
                retVal = route.GetParameter(name, ref value);
            }

            return retVal;
        }
        else if (name == "HideMarkScale" || name == "HideMarkHide")
        {
            // Preset to "100". The branch returns only if the route accepts the name; otherwise
            // the name continues to the base class.
            value = "100";
            FacilityEntity? route = GetFirstRoute();
            if (route != null)
            {
                retVal = route.GetParameter(name, ref value);
                if (retVal)
                    return retVal;
            }
        }
        else if (name.StartsWith("CustomProperty_"))
        {
            // Each prefixed name family is resolved by its own helper, and these branches always
            // return true.
            value = GetCustomPropertyValue(name);
            return true;
        }
        else if (name.StartsWith("ZoneProperty_"))
        {
            value = GetZonePropertyValue(name);
            return true;
        }
        else if (name.StartsWith("EntityTreeProperty_"))
        {
            value = GetEntityTreePropertyValue(name);
            return true;
        }
        else if (name == "Vector")
        {
            value = Vector.ToString();
            return true;
        }
        else if (name == "NonAggregateOption")
        {
            value = NonAggregateOptionString;

            return true;
        }
        else if (name == "OptionNames")
        {
            value = OptionNames;

            return true;
        }
        else if (name == "Options")
        {
            value = Options;

            return true;
        }
        else if (name == "RefrigerantSize")
        {
            FacilityEntity? route = GetFirstRoute();

            // The refrigerant size is only available when the first route has a Size and is a
            // Pipe. Any other route falls through to the base class.
            if (route != null && route.Size != null)
            {
                if (route is Pipe pipe)
                {
                    return pipe.GetParameterForRefrigerantSize(ref value);
                }
            }
        }
        else if (name == "RefrigerantSizeOrder")
        {
            // Reports whether the gas size is listed first, as configured in
            // RefrigerantSizeSetting.
            value = RefrigerantSizeSetting.IsGasSizeFirst().ToString();

            return true;
        }
        else if (name == "CableOutSize")
        {
            FacilityEntity? route = GetFirstRoute();
            if (route != null && route.Size != null)
            {
                // The cable out size is the first route's Size.Diameter.
                value = route.Size.Diameter.ToString();
                return true;
            }
        }
        else if (name == "ParentDiffuserID")
        {
            FacilityEntity? route = GetFirstRoute();
            // Only applies when the first route is a neck with a following diffuser. The ID
            // reported is the representative ID of that diffuser's connected group.
            if (route != null && route.IsNeck())
            {
                Diffuser diffuser = route.GetNextDiffuser();
                if (diffuser != null)
                {
                    value = diffuser.GetConnectedDiffuserRepresentativeID().ToString();
                    return true;
                }
            }
        }
        else if (name == "TargetRooms")
        {
            FacilityEntity? route = GetFirstRoute();

            if (route != null)
            {
                return route.GetParameter(name, ref value);
            }
        }
        else if (name == "T16")
        {
            // An empty target list returns false without consulting the base class.
            FacilityEntity[] comp = GetT16TargetFacilityEntityList().ToArray();
            if (comp.Length == 0)
            {
                return false;
            }

            bool first = false;
            string str = null;

            // Collects the common T16 value of all targets. For example, True, True, True gives
            // "True", while True, True, False gives "" because the loop stops at the first
            // difference.
            foreach (FacilityEntity r in comp)
            {
                if (!first)
                {
                    first = true;
                    str = r.T16.ToString();
                }
                else if (str != r.T16.ToString())
                {
                    str = "";
                    break;
                }
            }

            value = str;
            return true;
        }

        // Reached by every branch that did not return, including ones whose route lookup failed.
        if (base.GetParameter(name, ref value))
        {
            return true;
        }

        return retVal;
    }

    /// <summary>
    /// Writes one named parameter. Some names are stored locally and return at once.
    /// NonAggregateOption, and RefrigerantSize when the first route is not a suitable pipe,
    /// continue on. Those names, and all unhandled names, are then fanned out to the routes in
    /// OnLineIDs, checked for Purpose, and finally passed to the base class.
    /// </summary>
    public override bool SetParameter(string name, string value)
    {
        bool retVal = false;

        if (name == "PenWidth")
        {
            // The same name writes a different field depending on CenterLineMode: center-line mode
            // writes PenWidth, otherwise SinglePenWidth is written. PenPattern below works the
            // same way.
            if (CenterLineMode)
            {
                PenWidth = StringConvert.ToInt16(value);
            }
            else
            {
                SinglePenWidth = StringConvert.ToInt16(value);
            }

            return true;
        }
        if (name == "PenPattern")
        {
            if (CenterLineMode)
            {
                PenPattern = StringConvert.ToInt16(value);
            }
            else
            {
                SinglePenPattern = StringConvert.ToInt16(value);
            }

            return true;
        }
        if (name == "PurposeMarkDisp")
        {
            bool v = StringConvert.ToBoolean(value);
            // Changes state only when the requested value differs from IsMarkHide. The current
            // viewport is then removed from the hidden list if present, or added if not. The
            // branch returns true even when nothing changed.
            if (IsMarkHide(CurrentViewportID) != v)
            {
                if (markHideViewIDs != null && markHideViewIDs.Contains(CurrentViewportID))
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
        else if (name == "Height1" || name == "Height1_Flow")
        {
            Height1 = StringConvert.ToDouble(value);
            return true;
        }
        else if (name == "Height2" || name == "Height2_Flow")
        {
            Height2 = StringConvert.ToDouble(value);

            return true;
        }
        else if (name == "TopHeight1" || name == "TopHeight1_Flow")
        {
            TopHeight1 = StringConvert.ToDouble(value);
            return true;
        }
        else if (name == "TopHeight2" || name == "TopHeight2_Flow")
        {
            TopHeight2 = StringConvert.ToDouble(value);
            return true;
        }
        else if (name == "BottomHeight1" || name == "BottomHeight1_Flow")
        {
            BottomHeight1 = StringConvert.ToDouble(value);
            return true;
        }
        else if (name == "BottomHeight2" || name == "BottomHeight2_Flow")
        {
            BottomHeight2 = StringConvert.ToDouble(value);
            return true;
        }
        else if (name == "BaseFloorName1" || name == "BaseFloorName1_Flow")
        {
            BaseFloorName1 = value;
            return true;
        }
        else if (name == "BaseFloorName2" || name == "BaseFloorName2_Flow")
        {
            BaseFloorName2 = value;
            return true;
        }
        else if (name == "FakedLengthRealLines")
        {
            double l = StringConvert.ToDouble(value);
            SetFakedLength(l);
            return true;
        }
        else if (name == "FlowVolumeDistribution")
        {
            // The value arrives as a percentage and is stored as a fraction, so "25" becomes 0.25.
            FlowVolumeDistribution = StringConvert.ToDouble(value) / 100;
            return true;
        }
        else if (name == "NonAggregateOption")
        {
            // There is no return here, so the value is also offered to the routes and to the base
            // class.
            NonAggregateOptionString = value;
        }
        else if (name == "RefrigerantSize")
        {
            FacilityEntity? route = GetFirstRoute();

            if (route != null && route.Size != null)
            {
                if (route is Pipe pipe)
                {
                    return pipe.SetParameterForRefrigerantSize(value);
                }
            }
        }
        else if (name == "T16")
        {
            // Writes the same parsed flag to every target, then calls DummyEdit once. An empty
            // target list returns false and skips the base class.
            FacilityEntity[] comp = GetT16TargetFacilityEntityList().ToArray();
            if (comp.Length == 0)
            {
                return false;
            }

            bool val = StringConvert.ToBoolean(value);

            foreach (FacilityEntity r in comp)
            {
                r.T16 = val;
            }

            DummyEdit();

            return true;
        }

        // Fan-out only happens when OnLineIDs is set and the ContainerID resolves to a Container.
        if (OnLineIDs != null)
        {
            if (FindEntity(ContainerID) is Container cont)
            {
                // The work flag depends only on the parameter name and is recorded for each route
                // that accepts the value.
                ContainerNode.WorkFlag workFlag = GetContainerNodeWorkFlag(name);
                // fromJ and toJ end up as the first and last indexes that resolve to routes. For
                // example, with five IDs where routes sit at indexes 1 and 3, fromJ is 1 and toJ
                // is 3. Index 2 is then also offered the value if it resolves to any
                // FacilityEntity, route or not.
                int fromJ = -1;
                int toJ = OnLineIDs.Count - 1;
                bool saved = false;
                // The alignment of the first route becomes the reference for detecting turned
                // segments.
                Point firstYVec = new Point(0, 0, 0);
                Point firstNormal = new Point(0, 0, 0);
                for (int i = 0; i < OnLineIDs.Count; i++)
                {
                    FacilityEntity r = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (r != null && r.IsRoute())
                    {
                        if (fromJ < 0)
                        {
                            fromJ = i;
                            firstYVec = r.PartsAlignmentInfo.YVector;
                            firstNormal = r.PartsAlignmentInfo.Normal;
                        }
                        toJ = i;
                    }
                }

                if (fromJ >= 0)
                {
                    for (int j = 0; j < OnLineIDs.Count; j++)
                    {
                        if (j >= fromJ && j <= toJ)
                        {
                            string valueName = name;
                            if (FindEntity(OnLineIDs[j]) is FacilityEntity route)
                            {
                                // 前後で配置が上方向と左右方向で入れ替る場合に幅と高さを入れ替える(FDF-193959)
                                PartsAlignmentInfo partsAlignmentInfo = route.PartsAlignmentInfo;
                                Point vec = partsAlignmentInfo.YVector;
                                // When both the Y vector and the normal of a segment are not
                                // parallel to the first route's, Duct_W and Duct_H are swapped.
                                // This way, setting Duct_W to 400 writes Duct_H as 400 on a
                                // segment that is rotated against the first one.
                                if (!firstYVec.IsParallel(vec))
                                {
                                    if (!firstNormal.IsParallel(route.PartsAlignmentInfo.Normal))
                                    {
                                        if (name == "Duct_W")
                                        {
                                            valueName = "Duct_H";
                                        }
                                        else if (name == "Duct_H")
                                        {
                                            valueName = "Duct_W";
                                        }
                                    }
                                }

                                // Only segments that accept the value are flagged in the container
                                // and count toward the true result.
                                if (route.SetParameter(valueName, value))
                                {
                                    cont.SetWorkFlag(workFlag, route.ID);
                                    retVal = true;
                                    saved = true;
                                }
                            }
                        }
                    }

                    // A single Backup runs after the loop, and only if at least one segment
                    // changed.
                    if (saved)
                    {
                        Backup();
                    }
                }
            }
        }
        // Purpose is parsed into PurposeID and then still handed to the base class.
        if (name == "Purpose")
        {
            PurposeID = StringConvert.ToUInt32(value);
            retVal = true;
        }

        // Every name that did not return earlier reaches the base class, including names already
        // written to the routes.
        if (base.SetParameter(name, value))
        {
            return true;
        }

        return retVal;
    }

    /// <summary>
    /// Starts from the base list, removes hatch, paint, normal and parts-ID entries, and adds
    /// entries chosen by route kind, end heights, size table, viewport state and settings. The
    /// result is merged with external parts property IDs before it is returned.
    /// </summary>
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
        StringCollection propertyIDs = base.GetPropertyIDs(arg);
        propertyIDs.Remove("Design.HatchStyleType");
        propertyIDs.Remove("Design.HatchPitch");
        propertyIDs.Remove("Design.HatchWidth");
        propertyIDs.Remove("Design.Paint");
        propertyIDs.Remove("Geometry.Normal");
        propertyIDs.Remove("Identification.PartsID");
        propertyIDs.Remove("Identification.PartsIDWithoutGUID");

        propertyIDs.Add("SingleMark.PurposeMarkDisp");

        // 勾配は配管限定？
        if (IsPipe() || IsDuct())
        {
            propertyIDs.Add("Route.Slope");
        }

        // When the two end heights differ, or either chained end is a cell-connect type, the
        // single Route.Height is replaced by per-end _Flow heights.
        if (!Calc.IsNearValue(Height1, Height2) ||
            (GetChainedItem1()?.IsCellConnectType() ?? false) ||
            (GetChainedItem2()?.IsCellConnectType() ?? false))
        {
            propertyIDs.Remove("Route.Height");

            // Floor names are split per end only when the first and last routes are different
            // entities.
            if (GetFirstRoute() != null && GetLastRoute() != null && GetFirstRoute().ID != GetLastRoute().ID)
            {
                propertyIDs.Remove("Route.BaseFloorName");
                propertyIDs.Add("Route.BaseFloorName1_Flow");
                propertyIDs.Add("Route.BaseFloorName2_Flow");
            }
            propertyIDs.Add("Route.Height1_Flow");
            propertyIDs.Add("Route.Height2_Flow");

            // Top and bottom heights are added only for non-electric lines whose first chained
            // item's vector is not parallel to the Z axis.
            if (!IsElectric() && GetChainedItem1() != null)
            {
                Point gVector = Point.ZVector;
                if (!GetChainedItem1().Vector.IsParallel(gVector))
                {
                    propertyIDs.Add("Route.TopHeight1_Flow");
                    propertyIDs.Add("Route.TopHeight2_Flow");
                    propertyIDs.Add("Route.BottomHeight1_Flow");
                    propertyIDs.Add("Route.BottomHeight2_Flow");
                }
            }
        }

        FacilityEntity fr = GetFirstRoute();
        if (fr != null)
        {
            // The exact type is compared, so only a Duct itself, not a derived type, gets the
            // width and height entries.
            if (fr.GetType() == typeof(Duct))
            {
                propertyIDs.Add("Route.Duct_W");
                propertyIDs.Add("Route.Duct_H");
            }
            else if (fr.IsElCablePipe())
            {
                propertyIDs.Add("Parts.CableOutSize");
            }
            else
            {
                string category = "サイズ種類";
                // The size list is looked up by the first route's size-type property value. The
                // property names it defines are then added, up to five of them.
                SizeList sizeList = Application.SizeTable.get_SizeLists(fr.GetPropertyValue(category));
                if (sizeList != null)
                {
                    if (!string.IsNullOrEmpty(sizeList.PropertyName1))
                    {
                        // 冷媒配管の場合は冷媒サイズも表示
                        if (IsRefrigerantPipe())
                        {
                            propertyIDs.Add("Route.RefrigerantSize");
                            propertyIDs.Add("Route.RefrigerantSizeOrder");
                        }

                        propertyIDs.Add("Route." + sizeList.PropertyName1);

                        if (!string.IsNullOrEmpty(sizeList.PropertyName2))
                        {
                            propertyIDs.Add("Route." + sizeList.PropertyName2);
                        }

                        if (!string.IsNullOrEmpty(sizeList.PropertyName3))
                        {
                            // For unfixed sizes, certain secondary dimension names are left out of
                            // the list; fixed sizes list every defined name.
                            if (fr.UnfixedSize)
                            {
                                if (sizeList.PropertyName3 != "Pipe_2W" && sizeList.PropertyName3 != "Pipe_1Diameter")
                                {
                                    propertyIDs.Add("Route." + sizeList.PropertyName3);
                                }
                            }
                            else
                            {
                                propertyIDs.Add("Route." + sizeList.PropertyName3);
                            }
                        }

                        if (!string.IsNullOrEmpty(sizeList.PropertyName4))
                        {
                            if (fr.UnfixedSize)
                            {
                                if (sizeList.PropertyName4 != "Pipe_2H" && sizeList.PropertyName4 != "Pipe_3W")
                                {
                                    propertyIDs.Add("Route." + sizeList.PropertyName4);
                                }
                            }
                            else
                            {
                                propertyIDs.Add("Route." + sizeList.PropertyName4);
                            }
                        }

                        if (!string.IsNullOrEmpty(sizeList.PropertyName5))
                        {
                            if (fr.UnfixedSize)
                            {
                                if (sizeList.PropertyName5 != "Pipe_3H")
                                {
                                    propertyIDs.Add("Route." + sizeList.PropertyName5);
                                }
                            }
                            else
                            {
                                propertyIDs.Add("Route." + sizeList.PropertyName5);
                            }
                        }

                        // The default width and height entry is listed only for the two- and
                        // three-size refrigerant categories when the size is fixed.
                        if ((FacilityItems.Size.IsRefrigerantPipe2Category(sizeList.Name) || FacilityItems.Size.IsRefrigerantPipe3Category(sizeList.Name)) && (fr.UnfixedSize == false))
                        {
                            propertyIDs.Add("Route.PipeDefaultWH");
                        }
                    }
                }
                else
                {
                    // Without a size list, only the generic PipeSize entry is offered.
                    propertyIDs.Add("Route.PipeSize");
                }
            }

            if (fr.IsNeck() && fr.GetNextDiffuser() != null)
            {
                propertyIDs.Add("Identification.ParentDiffuserID");
            }
        }

        // Insulation thickness is listed only for ducts with InsulationFlag set.
        if (InsulationFlag && IsDuct())
        {
            propertyIDs.Add("Insulation.InsulationThickness");
        }

        propertyIDs.Add("FormatedString.FormatedSize");
        propertyIDs.Add("Route.ShowSectionMark");
        propertyIDs.Add("Route.LengthRealLines");
        propertyIDs.Add("Route.LengthCenterLines");

        if (HaveFakedLength())
        {
            propertyIDs.Add("Route.FakedLengthRealLines");
        }

        if (HaveHideArea(CurrentViewportID))
        {
            propertyIDs.Add("SingleMark.HideMarkScale");
            propertyIDs.Add("SingleMark.HideMarkHide");
        }

        // 風量は全プロジェクトで表示
        if (IsDuct())
        {
            propertyIDs.Add("Calculation.AirVolume");
            propertyIDs.Add("Calculation.AirVelocity");
        }
        // 流量は全プロジェクトで表示
        else if (IsPipe())
        {
            propertyIDs.Add("Calculation.FlowVolume");
            propertyIDs.Add("Calculation.FlowVelocity");
        }

        // 圧力損失は全プロジェクトで表示
        if (!IsElectric())
        {
            if (IsPipe())
            {
                string DW_SettingKey = "StaticSettings.Facility.Calculation.Sizing.UseDW";
                // The setting defaults to true, so pipes show PressureLossUnit unless the setting
                // is turned off; non-pipe lines always show PressureLossUnitHW.
                bool use_DW = Application.Settings.GetBoolean(DW_SettingKey, true);
                if (use_DW)
                {
                    propertyIDs.Add("Calculation.PressureLossUnit");
                }
                else
                {
                    propertyIDs.Add("Calculation.PressureLossUnitHW");
                }
            }
            else
            {
                propertyIDs.Add("Calculation.PressureLossUnitHW");
            }
            propertyIDs.Add("Calculation.FlowVolumeDistribution");
        }

        // 外部パーツで非集計部品オプションが設定されているならプロパティ表示させる
        if (Application.Info.PolykanOption && IsPipe() && EnableAggregate)
        {
            if (!NonAggregate || arg.IgnoreNonAggregate)
            {
                propertyIDs.Add("Aggregate.NonAggregateOption");
                propertyIDs.Add("Aggregate.OptionNames");
                propertyIDs.Add("Aggregate.Options");
            }

        }

        return base.UnionExternalPartsPropertyIDs(propertyIDs);
    }

    /// <summary>
    /// Pattern-number replacement is intentionally a no-op for this type.
    /// </summary>
    public override void ReplacedPatternNo(Int16Dictionary patternNoDictionary)
    {
    }
}
