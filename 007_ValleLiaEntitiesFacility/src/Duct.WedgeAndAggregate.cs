/*
 * Computes per-branch airflow along a duct, decides whether section marks are shown, and builds
 * quantity-aggregation records for the partial Duct class. GetWedgedList projects each wedge
 * branch onto the duct's centre line and turns the duct's AirVolume into running before/after
 * volumes at each branch, using the GetAirVelocity overload that takes a node pair. The two
 * GetAggregatePipeDivideData overloads split the route centre lines by nested aggregate zones and
 * add lengths or surface areas into each zone's Sum. GetCommonAggregateDataPipeDuct fills the
 * fields shared by the neck and cardboard-duct record builders, which then add their own values.
 * Most methods call GC.KeepAlive(this) before returning, so this instance stays reachable until
 * that point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        #region Private methods
        /// <summary>
        /// Builds one CalcWedgeData per distinct branch position along this duct's line, ordered
        /// from the line start when reverseFlow is false and from the line end when it is true.
        /// Each entry carries the volume before and after the branch and the distance from the
        /// previous entry, or from the line start or end for the first entry.
        /// </summary>
        private List<CalcWedgeData> GetWedgedList(ContainerNode myNode, bool reverseFlow)
        {
            Purpose purpose = null;

            //純空気量
            double sumVolume;
            Purpose purpose2;
            double branchAirVolume;

            // Keyed by the projection parameter of each branch onto the line, so Values always
            // come out in ascending position and branches at the same position share one entry.
            SortedList<double, CalcWedgeData> sortedCalcWedgeData;

            //空気量を算出。
            Line line = myNode.Movement.GetLine();
            double length = line.Length();
            sortedCalcWedgeData = new SortedList<double, CalcWedgeData>();
            // Parent and branch nodes share one index range in get_Node, so every neighbour is
            // visited once.
            for (int index = 0; index < (myNode.ParentNodeCount + myNode.BranchNodeCount); index++)
            {
                ContainerNode childNode = myNode.get_Node(index);
                if (childNode.IsWedgeNode() && myNode.IsWedgeParentRouteNode(childNode))
                {
                    ContainerNode wedgeBranchRouteNode = childNode.GetMainNode().GetWedgeBranchRouteNode();
                    bool reverseBranch = false;
                    if (wedgeBranchRouteNode != null)
                    {
                        // A branch counts as reversed when its wedge branch route is hung from a
                        // different main node than the wedge itself; its volume is then stored
                        // with a negative sign.
                        reverseBranch = !ReferenceEquals(wedgeBranchRouteNode.Parent.GetMainNode(), childNode.GetMainNode());
                    }
                    // Air volume measurement ports are skipped and never create an entry.
                    if ((FindEntity(childNode.ID) is FacilityEntity facilityEntity) && facilityEntity.IsAirVolumeMeasurementPort())
                    {
                        // 純空気量にカウントしない。
                        continue;
                    }
                    Point story = childNode.Movement.OrignPoint;
                    // The parameter along the line is later multiplied by the line length to give
                    // the entry's Length; for example, 0.25 on a 4000-long line gives 1000.
                    double lineInterpolater = line.GetProjectInterpolater(story);
                    branchAirVolume = 0;
                    // Only the ref value is used here: the overload fills branchAirVolume with the
                    // flow taken by this branch.
                    GetAirVelocity(myNode, childNode, false, ref branchAirVolume);
                    if (!sortedCalcWedgeData.ContainsKey(lineInterpolater))
                    {
                        CalcWedgeData calcWedgeData = new CalcWedgeData();
                        calcWedgeData.Nodes.Add(childNode);
                        if (reverseBranch)
                        {
                            calcWedgeData.BranchVolume = -branchAirVolume;
                        }
                        else
                        {
                            calcWedgeData.BranchVolume = branchAirVolume;
                        }
                        calcWedgeData.Length = lineInterpolater * length;
                        sortedCalcWedgeData.Add(lineInterpolater, calcWedgeData);
                    }
                    else
                    {
                        // Branches meeting at the same position merge. Reversed ones subtract. For
                        // smoke exhaust the largest volume wins instead of the sum, and otherwise
                        // the volumes add.
                        if (reverseBranch)
                        {
                            sortedCalcWedgeData[lineInterpolater].BranchVolume -= branchAirVolume;
                        }
                        else
                        {
                            purpose = GetPurpose();
                            if ((purpose != null) && purpose.IsSmokeExhaust())
                            {
                                if (branchAirVolume > sortedCalcWedgeData[lineInterpolater].BranchVolume)
                                {
                                    sortedCalcWedgeData[lineInterpolater].BranchVolume = branchAirVolume;
                                }
                            }
                            else
                            {
                                sortedCalcWedgeData[lineInterpolater].BranchVolume += branchAirVolume;
                            }
                        }
                        sortedCalcWedgeData[lineInterpolater].Nodes.Add(childNode);
                    }
                }
            }
            List<CalcWedgeData> list = new List<CalcWedgeData>();
            //空気量を算出しおわり
            //-- 純空気量を求める
            sumVolume = AirVolume;
            // length is reused as the previous entry's position, starting at 0 for forward flow
            // and at the full line length for reverse flow.
            length = 0;
            if (!reverseFlow)
            {
                //純空気量を求める(1/2)
                foreach (CalcWedgeData data in sortedCalcWedgeData.Values)
                {
                    // In forward flow, negative (reversed) branches add air that enters along the
                    // duct. Adding them lowers the starting volume so the running total matches
                    // AirVolume after they join.
                    if (data.BranchVolume < 0)
                    {
                        sumVolume = data.BranchVolume + sumVolume;
                    }
                }
            }
            else
            {
                length = myNode.Movement.GetLine().Length();
                foreach (CalcWedgeData value in sortedCalcWedgeData.Values)
                {
                    if (value.BranchVolume > 0)
                    {
                        // In reverse flow the walk starts at the far end, so every positive branch
                        // is removed first and then added back one by one.
                        sumVolume -= value.BranchVolume;
                    }
                }
            }
            if (!reverseFlow)
            {
                // Forward walk, e.g. AirVolume 1000 with branches of 300 at Length 1000 and 200 at
                // Length 2000: the first entry gets Before 1000, Next 700, Distance 1000, and the
                // second gets Before 700, Next 500, Distance 1000.
                foreach (CalcWedgeData calcWedgeData2 in sortedCalcWedgeData.Values)
                {
                    calcWedgeData2.BeforeVolume = sumVolume;
                    sumVolume -= calcWedgeData2.BranchVolume;
                    calcWedgeData2.NextVolume = sumVolume;
                    double tempLength = calcWedgeData2.Length;
                    calcWedgeData2.Distance = tempLength - length;
                    length = tempLength;
                    list.Add(calcWedgeData2);
                }
            }
            else
            {
                List<CalcWedgeData> tempList = new List<CalcWedgeData>();
                foreach (CalcWedgeData item in sortedCalcWedgeData.Values)
                {
                    tempList.Add(item);
                }
                // SortedList values cannot be walked backwards directly, so they are copied and
                // reversed to go from the line end to the start.
                tempList.Reverse();
                foreach (CalcWedgeData calcWedgeData2 in tempList)
                {
                    // Reverse walk with the same numbers on a 4000-long line: the start is 500.
                    // The entry at 2000 gets Before 500, Next 700, Distance 2000, and the entry at
                    // 1000 gets Before 700, Next 1000, Distance 1000.
                    calcWedgeData2.BeforeVolume = sumVolume;
                    sumVolume = calcWedgeData2.BranchVolume + sumVolume;
                    calcWedgeData2.NextVolume = sumVolume;
                    double tempLength = calcWedgeData2.Length;
                    calcWedgeData2.Distance = length - tempLength;
                    length = tempLength;
                    list.Add(calcWedgeData2);
                }
            }

            // 排煙始まり終わりの各ダクトの全体の空気量を決定する。
            purpose2 = GetPurpose();
            // For reverse-flow smoke exhaust, no entry's volumes may drop below the airflow of the
            // entity beyond port 2, or below any larger branch met earlier in the walk.
            if (reverseFlow && (purpose2 != null) && purpose2.IsSmokeExhaust())
            {
                ContainerNode sideNode2 = myNode.GetNodeOfPortNoSide(2);
                if (sideNode2 != null)
                {
                    // Unnamed nodes (ID 0) are stepped through along their first branch until a
                    // node with an entity, or one with no branches, is reached.
                    while ((sideNode2 != null) && (sideNode2.ID == 0) && (sideNode2.BranchNodeCount > 0))
                    {
                        sideNode2 = sideNode2.get_Branch(0);
                    }
                    if (sideNode2 != null)
                    {
                        double tempValue = 0;
                        if (FindEntity(sideNode2.ID) is FacilityEntity entity)
                        {
                            tempValue = entity.AirVolume;
                        }
                        // tempValue is a running maximum: Before is raised to it, then it is
                        // raised to this branch's volume, and Next is raised to the result.
                        foreach (CalcWedgeData item in list)
                        {
                            if (item.BeforeVolume < tempValue)
                            {
                                item.BeforeVolume = tempValue;
                            }
                            branchAirVolume = item.BranchVolume;
                            if (tempValue < branchAirVolume)
                            {
                                tempValue = branchAirVolume;
                            }
                            if (item.NextVolume < tempValue)
                            {
                                item.NextVolume = tempValue;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Divides the air volume by 3600 and then by the duct's cross-sectional area. It returns 0
        /// when the size is unfixed, missing, or a zero diameter.
        /// </summary>
        private double GetAirVelocity(double airVolume, bool useCircleSize)
        {
            // 寸法が未定の場合
            if (UnfixedSize)
            {
                return 0;
            }
            double radius;
            if (Size == null)
            {
                return 0;
            }
            if (useCircleSize)   // 円形ダクトの場合
            {
                double diameter = Diameter;
                if (diameter == 0)
                {
                    return 0;
                }
                // Circle area is d²·π/4. The local name radius actually holds an area, not a
                // radius.
                radius = diameter * diameter * 0.25 * System.Math.PI;
            }
            else
            {
                // Rectangular width and height are scaled by 0.001 before being multiplied. For
                // example, a 500 by 250 size gives an area of 0.125, and an airVolume of 3600 then
                // gives 1 / 0.125 = 8.
                double ductWidth = Size.W * 0.001;
                double ductHeight = Size.H * 0.001;
                radius = ductHeight * ductWidth;
            }
            try
            {
                //そこから風速を算出する。
                double result = (airVolume / 3600.0) / radius;
                GC.KeepAlive(this);
                return result;
            }
            catch (Exception)
            {
                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// Returns the entity at the wedge's branch route node. It returns null when the wedge has
        /// no such node or no entity is found for it.
        /// </summary>
        private FacilityEntity GetWedgeBranchRoute(ContainerNode wedgeNode)
        {
            ContainerNode myNode = wedgeNode.GetWedgeBranchRouteNode();
            if (myNode != null)
            {
                FacilityEntity entity = FindEntity(myNode.ID) as FacilityEntity;
                GC.KeepAlive(this);
                return entity;
            }
            GC.KeepAlive(this);
            return null;
        }


        /// <summary>
        /// Handles the case where neighbouredNode is an unnamed wedge whose branch route is node.
        /// It then writes to point the projection, onto the wedge's parent route line, of this
        /// duct's connection point on the port facing the wedge. In every other case it returns
        /// false and leaves point unchanged.
        /// </summary>
        private bool TryGetPointIfWedgeBranchRoute(ContainerNode node, ContainerNode neighbouredNode, ref Point point)
        {
            if ((neighbouredNode != null) && ((neighbouredNode.ID == 0) && (neighbouredNode.IsWedgeNode() && ReferenceEquals(node, neighbouredNode.GetWedgeBranchRouteNode()))))
            {
                ContainerNode wedgeParentRouteNode = neighbouredNode.GetWedgeParentRouteNode();
                if (wedgeParentRouteNode == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                int portNo = node.GetPortNo(neighbouredNode);
                Point point2 = get_ChainedItem((short)portNo).Point;
                Point point3 = wedgeParentRouteNode.Movement.GetLine().Project(point2);
                point = point3;
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Returns whether a section mark is drawn at item's end, and sets hide when nothing
        /// visible lies beyond it. A null item gives false, and an item connected at its end always
        /// shows the mark.
        /// </summary>
        private bool IsDispSectionMark(IDrawingSurface drawingSurface, ChainedItem item, ref bool hide)
        {
            ContainerNode nextNode;
            ContainerNode previousNode;
            ContainerNode parentNode = null;
            Duct sectionDuct = null;
            List<ContainerNode> exitNodeCheckList;
            List<bool> drawStateList = new List<bool>();
            hide = false;
            if (item == null)
            {
                return false;
            }
            previousNode = null;
            if (item.ConnectEnd)
            {
                return true;
            }
            nextNode = ContainerNode;
            if (nextNode != null)
            {
                // Port 2 looks back through the parent and other ports look through branch 0;
                // these define the direction the walk starts in.
                if (item.No == 2)
                {
                    previousNode = nextNode.Parent;
                }
                else
                {
                    previousNode = nextNode.get_Branch(0);
                }
            }
            // Nodes already passed are recorded so the straight walk stops if it loops back on
            // itself.
            exitNodeCheckList = new List<ContainerNode>();
            exitNodeCheckList.Add(previousNode);
            if (nextNode != null)
            {
                while ((previousNode != null)
                    && ((parentNode = nextNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(previousNode)) != null)
                    && !exitNodeCheckList.Contains(nextNode))
                {
                    exitNodeCheckList.Add(nextNode);
                    previousNode = nextNode;
                    nextNode = parentNode;
                    // The walk stops at the first route entity that is a Duct; pipes and other
                    // route entities are passed over.
                    if ((parentNode.ID != 0) && parentNode.Movement.IsRoute())
                    {
                        DbEntity entity = FindEntity(parentNode.ID);
                        if ((entity != null) && !(entity is Pipe))
                        {
                            sectionDuct = entity as Duct;
                            if (sectionDuct != null)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        ContainerNode exitNode;
                        // Unnamed wedge nodes are judged by their parent route's entity. The drawn
                        // state of each fitting passed is recorded for the hide decision.
                        if ((parentNode.ID == 0) && parentNode.IsWedgeNode())
                        {
                            exitNode = parentNode.GetWedgeParentRouteNode();
                        }
                        else
                        {
                            exitNode = parentNode;
                        }
                        DbEntity entity = FindEntity(exitNode.ID);
                        if (entity != null)
                        {
                            drawStateList.Add(entity.IsDraw(drawingSurface));
                        }
                    }
                }
                if (sectionDuct != null)
                {
                    if (((FacilityEntity)sectionDuct).IsDraw(drawingSurface) && sectionDuct.get_ShowSectionMark(drawingSurface.BaseViewportID))
                    {
                        // When the next duct is drawn, shows its own section mark, and its first
                        // chained item is missing or fully overlaps this item under the current
                        // size table, that duct supplies the mark and this one does not.
                        if (sectionDuct.get_ChainedItem(1) == null ||
                            sectionDuct.get_ChainedItem(1).
                                IsLapOver_Full(item, Size.GetSizeTable(DocumentSettings)))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    // If neither the passed fittings nor the next duct are drawn, hide starts
                    // true. The walk then continues beyond that duct and clears hide at the first
                    // drawn entity it meets.
                    if (!drawStateList.Contains(true) && !((FacilityEntity)sectionDuct).IsDraw(drawingSurface))
                    {
                        hide = true;
                        do
                        {
                            ContainerNode exitNode;
                            if (previousNode == null)
                            {
                                break;
                            }
                            parentNode = parentNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(previousNode);
                            if ((parentNode == null) || exitNodeCheckList.Contains(nextNode))
                            {
                                break;
                            }
                            exitNodeCheckList.Add(nextNode);
                            previousNode = nextNode;
                            nextNode = parentNode;
                            if ((parentNode.ID == 0) && parentNode.IsWedgeNode())
                            {
                                exitNode = parentNode.GetWedgeParentRouteNode();
                            }
                            else
                            {
                                exitNode = parentNode;
                            }
                            DbEntity exitEntity = FindEntity(exitNode.ID);
                            if ((exitEntity != null) && exitEntity.IsDraw(drawingSurface))
                            {
                                hide = false;
                                break;
                            }
                        } while (true);
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // Without a following duct, hide is set only when fittings were passed and none of
            // them is drawn; with no fittings recorded it stays false.
            if (drawStateList.Count > 0)
            {
                hide = !drawStateList.Contains(true);
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// True when the real length is shorter than the configured minimum, which defaults to 200.
        /// The 0.001 margin means a length of 150 is short, but 199.9995 is not, because 200 is not
        /// greater than 200.0005.
        /// </summary>
        private bool IsMinimumLengthDuct()
        {
            string minLengthString = "StaticSettings.Facility.DuctMinimumLength";
            double ductMinimumLength = DrawingSettings.GetDouble(minLengthString, 200);
            GC.KeepAlive(this);
            // ダクトの距離が指定よりも短い場合は、trueを返す。
            if (ductMinimumLength > (LengthRealLines + 0.001))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only on plan views for a neck whose two ends are both unconnected and whose second
        /// item's direction is parallel to the view's Z axis. The view Z axis is obtained by
        /// mapping the world Z vector through the reverse transform.
        /// </summary>
        private bool IsVerticalNeck(IDrawingSurface drawingSurface, ChainedItem item1, ChainedItem item2)
        {
            if ((drawingSurface.Type == DrawingSurfaceType.Plan) && (IsNeck() && !item1.ConnectEnd) && !item2.ConnectEnd)
            {
                Matrix matrix = drawingSurface.TransformReverseMatrix;
                Point point = Point.ZVector * matrix;
                if (item2.Vector.IsParallel(point))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recursive step of zone aggregation. Level index of the zone narrows line to the parts
        /// lying in the zone value for that key, and each part is passed to the next level. At the
        /// last level, the amount is added to zone.Sum and, for PropertySaveZone, a detail record
        /// is stored.
        /// </summary>
        private void GetAggregatePipeDivideData(bool isLengthCenterDuct, Line line, bool isStart, bool isEnd, AggregateZone zone, int index, ZoneLinesCache zoneLinesCache, bool isContainExternal)
        {
            PropertySaveZoneData data;
            ZoneLines zoneInnerLines;
            double distance;
            string tempZoneKey = zone[index];
            PropertySaveZone tempZone;
            Point start, end;
            double value = 0, crossOverLength;
            string zoneName = zone[tempZoneKey];
            // Inner lines are cached by zone key and segment endpoints, so repeated segments
            // across zones are clipped only once.
            if (zoneLinesCache != null)
            {
                zoneInnerLines = zoneLinesCache.Find(tempZoneKey, line.S, line.E);
                if (zoneInnerLines == null)
                {
                    zoneInnerLines = GetZoneInnerLinesWithOutsideLine(tempZoneKey, line.S, line.E, isContainExternal);
                    zoneLinesCache.Add(tempZoneKey, line.S, line.E, zoneInnerLines);
                }
            }
            else
            {
                zoneInnerLines = GetZoneInnerLinesWithOutsideLine(tempZoneKey, line.S, line.E, isContainExternal);
            }
            Purpose purpose = GetPurpose();
            foreach (ZoneLine zoneLine in zoneInnerLines)
            {
                // A part matches when its zone name equals this zone's value for the key; two
                // empty names also count as a match.
                if (((string.IsNullOrEmpty(zoneLine.ZoneName) && string.IsNullOrEmpty(zoneName))) || (zoneLine.ZoneName == zoneName))
                {
                    // isStart and isEnd stay true only while every level's part still touches the
                    // segment's start or end. They are handed down through the recursion.
                    isStart = isStart && ValleLia.Math.Calc.IsNearZero(zoneLine.DistanceS);

                    distance = zoneLine.DistanceE;
                    isEnd = isEnd && ValleLia.Math.Calc.IsNearValue(distance, line.Length());

                    if (index == (zone.Count - 1))
                    {
                        tempZone = zone as PropertySaveZone;
                        data = null;
                        if (tempZone != null)
                        {
                            data = new PropertySaveZoneData();
                        }
                        bool skipRealLength = false;
                        // Centre length is the part's own length. Surface area is (2·H·L + 2·W·L)
                        // / 1000000, so a 400 by 200 duct with L 1000 gives 1.2.
                        if (isLengthCenterDuct || (data != null))
                        {
                            value = zoneLine.Line.Length();
                            if (data != null)
                            {
                                data.StartPoint = zoneLine.Line.S;
                                data.EndPoint = zoneLine.Line.E;
                                data.CenterLength = value;
                                crossOverLength = Size.W * value * 2;
                                data.RectDuctSurfaceAreaCenter = (Size.H * value * 2 + crossOverLength) / 1000000;
                            }
                            // Without a detail record, centre-length mode keeps value as the
                            // centre length. In every other case value is replaced by the real
                            // length below.
                            if (isLengthCenterDuct && (data == null))
                            {
                                // 芯々長のみで、追加のデータがない時は実長を求めない。
                                skipRealLength = true;
                            }
                        }
                        if (!skipRealLength)
                        {
                            // Real length maps the duct's actual start and end points, swapped for
                            // reversed flow to match the route direction, onto this part. Each end
                            // of the part is moved to the duct end whose projection falls on it,
                            // and the part counts as empty when the two do not overlap.
                            Line crossLine = new Line(zoneLine.Line.S, zoneLine.Line.E);
                            Line overLine = crossLine;
                            end = EndPoint;
                            start = StartPoint;
                            Line lines = new Line(start, end);
                            if ((purpose != null) && purpose.IsFlowReverse())
                            {
                                lines.Swap();
                            }
                            Point cp1 = overLine.Project(lines.S);
                            Point cp2 = overLine.Project(lines.E);
                            if (Line.IsCrossOverLine(overLine.S, overLine.E, cp1, cp2))
                            {
                                if (overLine.IsOnLine(cp1))
                                {
                                    overLine.S = lines.S;
                                }
                                if (overLine.IsOnLine(cp2))
                                {
                                    overLine.E = lines.E;
                                }
                            }
                            else
                            {
                                overLine = Line.Empty;
                            }
                            value = overLine.Length();
                            if (data != null)
                            {
                                data.RealLength = value;
                                crossOverLength = Size.W * value * 2;
                                data.RectDuctSurfaceAreaReal = (Size.H * value * 2 + crossOverLength) / 1000000;
                            }
                        }
                        // ダンボールの場合は、面積ではなく長さをカウントしている。
                        if (IsRectCardboardDuct())
                        {
                            zone.Sum += value;
                        }
                        else
                        {
                            double crossSectionLength = Size.W * value;
                            double crossSectionLength2 = (Size.H * value + crossSectionLength) * 2;
                            zone.Sum += crossSectionLength2;
                        }
                        // data is always non-null when tempZone is, and a record is kept only if
                        // its centre or real length is non-zero.
                        if ((tempZone != null) && !(ValleLia.Math.Calc.IsNearZero(data.CenterLength) && ValleLia.Math.Calc.IsNearZero(data.RealLength)))
                        {
                            tempZone.Add(data);
                        }
                    }
                    else
                    {
                        GetAggregatePipeDivideData(isLengthCenterDuct, zoneLine.Line, isStart, isEnd, zone, index + 1, zoneLinesCache, isContainExternal);
                    }
                }
                else
                {
                    zone.Sum += 0;
                }
            }
        }

        /// <summary>
        /// Runs the zone recursion over the route centre lines in two passes sharing one cache. The
        /// first pass uses the cross lines for zones not marked AggregateZoneT16, and the second
        /// uses the over lines for zones that are.
        /// </summary>
        private void GetAggregatePipeDivideData(bool isLengthCenterDuct, AggregateZones zones, bool isContainExternal)
        {
            List<Line> crossLines = null;
            List<Line> overLines = null;
            GetRouteCenterLineWithT16(ref crossLines, ref overLines);
            List<Line> lineList;
            ZoneLinesCache zoneLinesCache = new ZoneLinesCache();
            Purpose purpose = GetPurpose();
            lineList = crossLines;
            for (int i = 0; i < 2; i++)
            {
                foreach (Line item1 in lineList)
                {
                    Line line = item1;
                    // Lines are swapped for reversed-flow purposes so zone parts and real-length
                    // projections run in flow direction.
                    if ((purpose != null) && purpose.IsFlowReverse())
                    {
                        line.Swap();
                    }
                    foreach (AggregateZone zone in zones)
                    {
                        if (zone.AggregateZoneT16 != (i == 1))
                        {
                            continue;
                        }

                        GetAggregatePipeDivideData(isLengthCenterDuct, line, true, true, zone, 0, zoneLinesCache, isContainExternal);
                    }
                }
                lineList = overLines;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Fills the fields every duct aggregation record shares. With no purpose, the two display
        /// fields read 未設定, PurposeKey is empty and PurposeOrder is 0.
        /// </summary>
        private AggregateDataPipeDuct GetCommonAggregateDataPipeDuct()
        {
            AggregateDataPipeDuct tempValue = new AggregateDataPipeDuct();
            tempValue.GroupKey = AggregateGroupKey;
            tempValue.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
            ValleLia.Drawing.Layer tempLayer = FindLayer(LayerID);
            string layer = string.Empty;
            if (tempLayer != null)
            {
                layer = tempLayer.Name;
            }
            tempValue.Layer = layer;
            tempValue.Floor = BaseFloorAggregate;
            Purpose purpose = GetPurpose();
            string tempPurpose;
            if (purpose == null)
            {
                tempPurpose = "未設定";
            }
            else
            {
                tempPurpose = purpose.DisplayPurposeType;
            }
            tempValue.SystemPurpose = tempPurpose;
            if (purpose == null)
            {
                tempPurpose = "未設定";
            }
            else
            {
                tempPurpose = purpose.Name;
            }
            tempValue.Purpose = tempPurpose;
            if (purpose == null)
            {
                tempPurpose = "";
            }
            else
            {
                const string key = "|";
                // PurposeKey joins the category and purpose type with a vertical bar, the same
                // pair used for the sort order lookup.
                tempPurpose = purpose.Category + key + purpose.PurposeType;
            }
            tempValue.PurposeKey = tempPurpose;
            int tempInteger;
            if (purpose == null)
            {
                tempInteger = 0;
            }
            else
            {
                tempInteger = ValleLia.Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
            }
            tempValue.PurposeOrder = tempInteger;
            tempValue.Item = AggregateItem;
            tempValue.Size = AggregateSize;
            tempValue.FullID = PartsID.FullID;
            tempValue.Insulation = GetAggregateInsulation();
            GC.KeepAlive(this);
            return tempValue;
        }
        /// <summary>
        /// A neck is counted as one piece, so the single record carries Value 1 plus the
        /// custom-property zone data.
        /// </summary>
        private AggregateData[] GetAggregateDatasOfNeck(AggregateArg arg)
        {
            AggregateDataPipeDuct tempValue = GetCommonAggregateDataPipeDuct();
            SetAggregateCustomPropertyZoneData(arg, tempValue);
            tempValue.Thickness = GetDuctThickness();
            tempValue.Value = 1;
            AggregateData[] tempArray = new AggregateData[] { tempValue };
            GC.KeepAlive(this);
            return tempArray;
        }
        /// <summary>
        /// Builds cardboard duct records, with material fixed to ダンボールダクト and custom properties
        /// copied for settings that apply to this entity type. The amounts are lengths, not areas.
        /// </summary>
        private AggregateData[] GetAggregateDatasOfRectCardboardDuct(AggregateArg arg, AggregateZones zones)
        {
            AggregateDataPipeDuct tempValue = GetCommonAggregateDataPipeDuct();
            tempValue.Thickness = GetDuctThickness();
            tempValue.DuctSize = FormatedSize;
            tempValue.Construction = this.get_PartsSystemData("材料名");
            string PipeMaterial = "ダンボールダクト";
            // 材質区分
            tempValue.PipeMaterial = PipeMaterial;
            //-- パーツシステムデータプロパティを追加する。
            foreach (CustomPropertySetting setting in CustomPropertySettings)
            {
                // Only settings registered for this entity type are copied, keyed by their unique
                // key.
                if (setting.ContainsEntityType(EntityType))
                {
                    tempValue.set_CustomProperty(setting.UniqueKey, get_CustomProperty(setting.CategoryKey, setting.PropertyName));
                }
            }
            //-- パーツシステムデータプロパティを追加した。

            //-- ゾーン集計データを作る
            if ((zones != null) && zones.Count > 0)
            {
                //-- 参照用データを作る
                Line line = GetRouteCenterLine();
                Purpose purpose = GetPurpose();
                if ((purpose == null) || !purpose.IsFlowReverse())
                {
                }
                else
                {
                    line.Swap();
                }
                ZoneLinesCache zoneLinesCache = new ZoneLinesCache();
                foreach (AggregateZone zone in zones)
                {
                    // Every zone starts at level 0 with the whole centre line. Because this is a
                    // cardboard duct, each Sum grows by length.
                    GetAggregatePipeDivideData(arg.IsLengthCenterSpiral, line, true, true, zone, 0, zoneLinesCache, arg.IsContainExternal);
                }
                //-- 参照用データを作った
                List<AggregateData> list = new List<AggregateData>();
                foreach (AggregateZone zone in zones)
                {
                    // Each zone with a non-zero Sum becomes its own record: a copy of the common
                    // data plus every zone key value, with Value set to the Sum. If all sums are
                    // zero, the result is an empty array.
                    if (!ValleLia.Math.Calc.IsNearZero(zone.Sum))
                    {
                        AggregateDataPipeDuct tempPipe;
                        tempPipe = new AggregateDataPipeDuct();
                        tempPipe.Copy(tempValue);
                        for (int index = 0; index < zone.Count; index++)
                        {
                            string zoneKey = zone[index];
                            tempPipe.set_ZoneProperty(zoneKey, zone[zoneKey]);
                        }
                        tempPipe.Value = zone.Sum;
                        list.Add(tempPipe);
                    }
                }
                AggregateData[] tempArray = list.ToArray();
                GC.KeepAlive(this);
                return tempArray;
            }
            // Without zones a single record holds the centre or real length, chosen by arg.
            if (arg.IsLengthCenterSpiral)
            {
                tempValue.Value = LengthCenterLines;
            }
            else
            {
                tempValue.Value = LengthRealLines;
            }
            // A zero length gives null unless the aggregation is for properties, in which case the
            // zero record is still returned.
            if (ValleLia.Math.Calc.IsNearZero(tempValue.Value) && (!arg.IsProperty))
            {
                GC.KeepAlive(this);
                return null;
            }
            else
            {
                List<AggregateData> list = new List<AggregateData>();
                list.Add(tempValue);
                AggregateData[] tempArray = list.ToArray();
                GC.KeepAlive(this);
                return tempArray;
            }
        }
        #endregion
    }
}
