/*
 * Supplies a pipe's drawing primitives, the part IDs its cover areas use, and its hover tool-tip
 * text. The shorter GetPrimitives overloads each fill in default arguments and pass them on until
 * the five-argument version is reached. The tool tip is assembled from property texts looked up by
 * key in Application.PropertyInfos: a name line, then floor and height (one pair for flat routes,
 * start and end pairs otherwise), then length, fabrication and added text. Aggregation is enabled
 * for every pipe, grouped by GetAggregateGroupKey.
 */
using System;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Entities.Facility
{
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {

        //----------------
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode, bool clipCheck,
                                                 ref bool clipped)
        {
            // Passes false for the extra flag of the five-argument overload, so callers of this
            // signature can never set it.
            return GetPrimitives(drawingSurface, ref thisNode, clipCheck, ref clipped, false);
        }
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode)
        {
            // Clip checking is off here, so the clipped result held in dummy is discarded; callers
            // that need it must use the longer overload.
            bool dummy = false;
            return GetPrimitives(drawingSurface, ref thisNode, false, ref dummy);
        }
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // A null node is passed by reference, and any node the callee assigns to it is
            // dropped.
            ContainerNode dummy = null;
            return GetPrimitives(drawingSurface, ref dummy);
        }

        //----------------
        public override void UseParts(StringCollection partsNames)
        {
            base.UseParts(partsNames);

            // When the cover list is null or empty, only the parts added by the base class are
            // reported.
            if (coverList != null && coverList.Count != 0)
            {
                foreach (CoverArea coverArea in coverList.Covers)
                {
                    if (coverArea.partsID != null)
                    {
                        // The Contains check keeps each full ID once even when several covers
                        // share a part; covers with no partsID add nothing.
                        if (!partsNames.Contains(coverArea.partsID.FullID)) partsNames.Add(coverArea.partsID.FullID);
                    }
                }
                // GC.KeepAlive keeps this object reachable until this point in both branches.
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        //----------------
        public override string ToolTipMessage
        {
            get
            {
                string toolTipMessage = "";

                // Entity text is built outside plan mode, or in plan mode only for electric pipes;
                // otherwise only the extended-info section below can appear.
                if ((!Application.PlanMode || IsElectric()))
                {
                    PropertyInfo p;
                    string temp;

                    // Cable pipes start with the entity name and the wiring material on a second
                    // line if it is not empty; thin and thick electric pipes get no name line at
                    // all.
                    if (IsElCablePipe())
                    {
                        toolTipMessage = EntityName;

                        temp = GetCableWiringMaterialName();

                        if (!string.IsNullOrEmpty(temp))
                            toolTipMessage += "\n" + temp;

                        toolTipMessage += "\n";
                    }
                    else if (!IsElPipeThin() && !IsElPipeThick())
                    {
                        p = Application.PropertyInfos["PartsSubSet.PipeName"];

                        toolTipMessage += GetPropertyText(p);

                        toolTipMessage += "\n";
                    }

                    if (IsFlatRoute())
                    {

                        p = Application.PropertyInfos["Route.BaseFloorName"];

                        toolTipMessage += GetPropertyText(p);

                        p = Application.PropertyInfos["Route.Height"];
                        // Zero and positive heights get a leading plus sign, so a height of 0
                        // reads as "+0".
                        temp = GetPropertyText(p).Replace("mm", "");
                        if (StringConvert.ToDouble(temp) >= 0)
                        {
                            toolTipMessage += "+" + temp;
                        }
                        else
                        {
                            toolTipMessage += temp;
                        }
                    }
                    else
                    {
                        p = Application.PropertyInfos["Route.BaseFloorName1"];

                        string baseFloorName1 = GetPropertyText(p);

                        toolTipMessage += baseFloorName1;

                        p = Application.PropertyInfos["Route.Height1"];
                        // With " mm" removed, a start height of "1200 mm" becomes "+1200～", where
                        // "～" separates the start point from the end point.
                        temp = GetPropertyText(p).Replace(" mm", "");
                        if (StringConvert.ToDouble(temp) >= 0)
                        {
                            toolTipMessage += "+" + temp + "～";
                        }
                        else
                        {
                            toolTipMessage += temp + "～";
                        }

                        p = Application.PropertyInfos["Route.BaseFloorName2"];

                        temp = GetPropertyText(p);

                        // The end floor name is written only when it differs from the start floor,
                        // so a route on one floor reads like "1F+1200～+2400".
                        if (temp != baseFloorName1)
                        {
                            toolTipMessage += temp;
                        }

                        p = Application.PropertyInfos["Route.Height2"];
                        temp = GetPropertyText(p).Replace(" mm", "");
                        if (StringConvert.ToDouble(temp) >= 0)
                        {
                            toolTipMessage += "+" + temp;
                        }
                        else
                        {
                            toolTipMessage += temp;
                        }

                        // Vertical routes omit the slope, which would otherwise follow in
                        // parentheses.
                        if (!IsVerticalRoute())
                        {
                            p = Application.PropertyInfos["Route.Slope"];
                            toolTipMessage += "(" + GetPropertyText(p) + ") ";
                        }
                    }


                    p = Application.PropertyInfos["Route.LengthRealLines"];
                    // The length is formatted with the "b0" argument and preceded by a space.
                    temp = " " + GetPropertyText(p, "b0");

                    toolTipMessage += temp;


                    toolTipMessage += GetFabricateToolTipText();
                    toolTipMessage += GetAddToolTipMessage();
                }

                // This section is appended regardless of plan mode, so it can be the only content
                // of the tool tip.
                if (Application.PartsOptionSettings.ExtendedInfoToolTip)
                {
                    toolTipMessage += GetDebugToolTipMessage();

                    if (CoverList != null)
                    {
                        toolTipMessage += "\nCoverList -------------------------------------";
                        for (int i = 0; i < CoverList.Count; i++)
                        {
                            // Each cover is preceded by its index on a new line, e.g. "[0]".
                            toolTipMessage += "\n[" + i + "]";
                            toolTipMessage += CoverList[i].ToString();
                        }
                    }
                }

                GC.KeepAlive(this);
                return toolTipMessage;
            }
        }

        //----------------
        public override bool HideAppellationInToolTipText
        {
            get
            {
                // Matches the tool-tip branch that starts cable pipe text with EntityName.
                return IsElCablePipe();
            }
        }

        /// <summary>
        /// 集計対象
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                // Every pipe is counted, whatever its kind.
                return true;
            }

        }
        public override string AggregateGroupKey
        {
            get
            {
                // The key is recomputed on each read rather than stored.
                return GetAggregateGroupKey();
            }
        }

    }
}
