/*
 * Works out lengths, flow and pressure-loss values, weights and export option strings for a pipe
 * or duct entity. The straight-length getters measure between the Points or CenterPoints of
 * chained items 1 and 2, or walk the container-node graph so that an end can move to a flange
 * port, an S item's port or a header projection. The bend-length getters share one order: a
 * nonzero unit-chart value from the fabrication settings comes first, then a calculation over
 * GetBendRouteEntities(), then a flexible-length correction for flexible duct or sprinkler flex,
 * and the public wrappers return FakedLengthLines instead whenever HaveFakedLength() is true.
 * InnerDiameter feeds FlowVelocity and AirVelocity, and these feed ReynoldsNumber,
 * FrictionCoefficient and the pressure-loss getters through Application.CalculationTables.
 * OptionNames and Options build comma-joined lists from the same three sources in the same order,
 * padding with empty strings so their entries line up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security;
using System.Xml.Serialization;
using System.Linq;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Shading;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using FablicateSettings = ValleLia.Tools.SettingsProvider;

namespace ValleLia.Entities.Facility
{
    // 通常配管 2004/08/02
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        #region ブロック作成系

        /// <summary>
        /// Straight distance between the Points of chained items 1 and 2; it is 0 when either item
        /// is missing. For example, points (0,0,0) and (3,4,0) give 5.
        /// </summary>
        public double LengthChainedItems
        {
            get
            {
                double length = 0;
                if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
                {
                    Point p0 = get_ChainedItem(2).Point;
                    length = (get_ChainedItem(1).Point.Distance(p0));
                }
                // GC.KeepAlive(this) keeps this object reachable until after its chained items
                // have been read; the same call appears before most returns below.
                GC.KeepAlive(this);
                return length;
            }
        }

        /// <summary>
        /// Same as LengthChainedItems, but it measures between the CenterPoints of items 1 and 2
        /// instead of their Points.
        /// </summary>
        public double LengthChainedItemsByCenterLine
        {
            get
            {
                double length = 0;
                if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
                {
                    Point p0 = get_ChainedItem(2).CenterPoint;
                    length = (get_ChainedItem(1).CenterPoint.Distance(p0));
                }
                GC.KeepAlive(this);
                return length;
            }
        }

        /// <summary>
        /// When end 1 reports it can connect to end 2, this is the point-to-point distance;
        /// otherwise it falls back to LengthRealLines_NoFake. It is 0 when either chained item is
        /// missing.
        /// </summary>
        public double LengthChainedItemsByConnectType
        {
            get
            {
                double length = 0;
                if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
                {

                    if (get_ChainedItem(1).canConnect(get_ChainedItem(2)))
                    {
                        Point p0 = get_ChainedItem(2).Point;
                        length = (get_ChainedItem(1).Point.Distance(p0));
                    }
                    else
                    {
                        length = LengthRealLines_NoFake;
                    }
                }
                return length;
            }
        }

        /// <summary>
        /// Starts from the node's movement line and moves each end independently. An end goes to
        /// port 2 of a neighbouring flange; failing that, to the matching port of a neighbouring
        /// proxy S item; otherwise to GetCenterLinesNoFakePoint. The parent side sets the start and
        /// branch 0 sets the end. With no container node, it uses the centre-point distance of
        /// items 1 and 2.
        /// </summary>
        public double LengthCenterLines_NoFakeWithoutPacking
        {
            get
            {
                ContainerNode thisnode = GetContainerNode();
                if (thisnode != null)
                {
                    // Only S and E of this line are replaced below, so the result is the distance
                    // between the two adjusted ends. An end that no rule touches keeps the
                    // movement line's own value.
                    Line line = thisnode.Movement.GetLine();

                    // 2009/10/30 追加 前後がフランジならば、段取り線をフランジ接続点とする
                    bool startSet = false;
                    ContainerNode parentnode = thisnode.Parent;
                    if (parentnode != null)
                    {
                        parentnode = parentnode.GetMainNode();
                        if (parentnode != null)
                        {
                            // The flange rule applies only when the neighbour's main node has
                            // exactly one link in total (parents plus branches) and a positive ID
                            // that FindEntity can resolve.
                            if (parentnode.ParentNodeCount + parentnode.BranchNodeCount == 1 && parentnode.ID > 0)
                            {
                                FacilityEntity et = FindEntity(parentnode.ID) as FacilityEntity;
                                if (et != null)
                                {
                                    if (et.IsFlange() && et.get_ChainedItem(2) != null)
                                    {
                                        // Port 2 of the flange is taken as the start, whichever
                                        // side of the flange this pipe is on.
                                        line.S = et.get_ChainedItem(2).Point;
                                        startSet = true;
                                    }
                                }
                            }

                        }
                    }

                    // Reached when no flange end was found; parentnode is null here if thisnode
                    // has no Parent, so it is checked before use.
                    if (!startSet && parentnode != null && parentnode.Movement.IsProxy())
                    {
                        if (parentnode.ShapeType == "S")
                        {
                            // Sアイテムの時はPointを交差部にして、繋がっていた交差部のPointを向こう側の開始点のPointに設定する
                            if (parentnode.ID > 0)
                            {
                                // Picks the S item's port that faces this pipe: 1 when the S
                                // item's port-1 route node is this very node (a reference
                                // comparison), otherwise 2.
                                short no = (short)(object.ReferenceEquals(parentnode.GetRouteNodeOfPortNoSide(1), thisnode) ? 1 : 2);

                                FacilityEntity etk = FindEntity(parentnode.ID) as FacilityEntity;
                                if (etk != null)
                                {
                                    if (etk.get_ChainedItem(no) != null)
                                    {
                                        line.S = etk.get_ChainedItem(no).Point;
                                    }
                                }
                                // startSet becomes true whenever the S item has a positive ID,
                                // even if the entity or its port is not found. In that case the
                                // start keeps the movement line's value and the fallback below is
                                // skipped.
                                startSet = true;
                            }
                        }
                    }

                    // parentnode may be null here when this node has no Parent; it is passed to
                    // GetCenterLinesNoFakePoint as it is.
                    if (!startSet)
                    {
                        // 2007/11/01 追加
                        line.S = GetCenterLinesNoFakePoint(parentnode, line.S);
                    }

                    bool endSet = false;
                    // Branch 0 is treated as the far end; only this branch is examined for the end
                    // point.
                    ContainerNode childnode = thisnode.get_Branch(0);
                    if (childnode != null)
                    {
                        childnode = childnode.GetMainNode();
                        if (childnode != null)
                        {
                            if (childnode.ParentNodeCount + childnode.BranchNodeCount == 1 && childnode.ID > 0)
                            {
                                FacilityEntity et = FindEntity(childnode.ID) as FacilityEntity;
                                if (et != null)
                                {
                                    if (et.IsFlange() && et.get_ChainedItem(2) != null)
                                    {
                                        line.E = et.get_ChainedItem(2).Point;
                                        endSet = true;
                                    }
                                }
                            }

                        }
                    }

                    // Mirrors the start-side logic for the far end; childnode is null here if
                    // there is no branch 0, so it is checked before use.
                    if (!endSet && childnode != null && childnode.Movement.IsProxy())
                    {
                        if (childnode.ShapeType == "S")
                        {
                            // Sアイテムの時はPointを交差部にして、繋がっていた交差部のPointを向こう側の開始点のPointに設定する
                            if (childnode.ID > 0)
                            {
                                short no = (short)(object.ReferenceEquals(childnode.GetRouteNodeOfPortNoSide(1), thisnode) ? 1 : 2);

                                FacilityEntity etk = FindEntity(childnode.ID) as FacilityEntity;
                                if (etk != null)
                                {
                                    if (etk.get_ChainedItem(no) != null)
                                    {
                                        line.E = etk.get_ChainedItem(no).Point;
                                    }
                                }
                                // As on the start side, endSet is set once the S item has a
                                // positive ID, whether or not its port point was applied.
                                endSet = true;
                            }
                        }
                    }

                    // childnode may be null when there is no branch 0, and the helper receives it
                    // as it is.
                    if (!endSet)
                    {
                        //2007/11/01 追加 ポイントでなくセンター点に変更
                        line.E = GetCenterLinesNoFakePoint(childnode, line.E);
                    }

                    double length = line.Length();

                    GC.KeepAlive(this);
                    return length;
                }
                else
                {
                    // Without a container node there is no route to walk, so only the centre
                    // points of the two chained items are used.
                    if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
                    {
                        //2008/05/01 ポイントでなくセンターポイントに変更
                        Point e = get_ChainedItem(2).CenterPoint;
                        Point s = get_ChainedItem(1).CenterPoint;
                        double val = s.Distance(e);
                        GC.KeepAlive(this);
                        return val;
                    }
                }
                GC.KeepAlive(this);
                // Reached only when there is no container node and a chained item is missing.
                return 0;
            }
        }

        /// <summary>
        /// Takes the node list from this node toward the main node on each side, and moves an end
        /// to port 2 of the first flange found. If no flange is found and the last node in the list
        /// is a poly header, the end is moved with Plane.Project instead. The branch-0 side adjusts
        /// line.S and the parent side adjusts line.E. Without a container node, it returns the
        /// centre-point distance.
        /// </summary>
        public double LengthCenterLines_NoFakeToFlange
        {
            get
            {
                ContainerNode thisnode = GetContainerNode();
                if (thisnode != null)
                {
                    Line line = thisnode.Movement.GetLine();

                    {
                        // The node list runs from this side toward the main node on the branch-0
                        // side; the loop begins at index 1, so the entry at index 0 is never
                        // tested as a flange.
                        List<ContainerNode> childnodes = thisnode.GetNodesToMainNodeOfOtherNodeSide(thisnode.get_Branch(0));
                        if (childnodes != null)
                        {
                            bool found = false;
                            for (int i = 1; i < childnodes.Count; i++)
                            {
                                FacilityEntity f = FindEntity(childnodes[i].ID) as FacilityEntity;
                                if (f != null)
                                {
                                    if (f.IsFlange() == true && f.get_ChainedItem(2) != null)
                                    {
                                        line.S = f.get_ChainedItem(2).Point;

                                        // Only the nearest flange along the list is used; found
                                        // stops both the scan and the header fallback.
                                        found = true;
                                        break;
                                    }
                                }
                            }

                            if (!found)
                            {
                                // フランジが見つからなかったので、ヘッダーの芯を探す
                                ContainerNode cn = childnodes[childnodes.Count - 1];
                                if (cn != null)
                                {
                                    FacilityEntity f = FindEntity(cn.ID) as FacilityEntity;
                                    if (f != null)
                                    {
                                        if (f.IsPolyHeader())
                                        {
                                            Point v = Vector;
                                            // Plane.Project receives the header's BasePoint, this
                                            // pipe's Vector and the current start, and its result
                                            // becomes the new start.
                                            Point p = Plane.Project(f.BasePoint, v, line.S);
                                            line.S = p;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // 回り込み
                    // 2007/08/20 ノードリストに変更
                    {
                        // The same search runs on the parent side, but here the result replaces
                        // line.E.
                        List<ContainerNode> parentnodes = thisnode.GetNodesToMainNodeOfOtherNodeSide(thisnode.Parent);
                        if (parentnodes != null)
                        {
                            bool found = false;
                            for (int i = 1; i < parentnodes.Count; i++)
                            {
                                FacilityEntity f = FindEntity(parentnodes[i].ID) as FacilityEntity;
                                if (f != null)
                                {
                                    if (f.IsFlange() == true && f.get_ChainedItem(2) != null)
                                    {
                                        line.E = f.get_ChainedItem(2).Point;

                                        found = true;
                                        break;
                                    }
                                }
                            }

                            // Mirrors the branch-0 fallback: the last parent-side node, if it is a
                            // poly header, sets the end through Plane.Project.
                            if (!found)
                            {
                                // フランジが見つからなかったので、ヘッダーの芯を探す
                                ContainerNode cn = parentnodes[parentnodes.Count - 1];
                                if (cn != null)
                                {
                                    FacilityEntity f = FindEntity(cn.ID) as FacilityEntity;
                                    if (f != null)
                                    {
                                        if (f.IsPolyHeader())
                                        {
                                            Point v = Vector; 
                                            Point p = Plane.Project(f.BasePoint, v, line.E);
                                            line.E = p;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    GC.KeepAlive(this);
                    // The length is taken after both sides have had a chance to move their ends;
                    // an end with no flange or header keeps the movement line's value.
                    return line.Length();
                }
                else
                {
                    if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
                    {
                        //2008/05/01 ポイントでなくセンターポイントに変更
                        Point e = get_ChainedItem(2).CenterPoint;
                        Point s = get_ChainedItem(1).CenterPoint;
                        double val = s.Distance(e);
                        GC.KeepAlive(this);
                        return val;
                    }
                }
                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// Unlike the other bend getters, this one skips the faked length, the unit-chart value and
        /// the flexible correction, and passes the route entities straight to
        /// GetBendLengthRealLines.
        /// </summary>
        public double BendLength
        {
            get
            {
                return GetBendLengthRealLines(GetBendRouteEntities());
            }
        }

        /// <summary>
        /// A faked length, when present, replaces the computed real-line bend length completely.
        /// </summary>
        public double BendLengthRealLines
        {
            get
            {
                if (HaveFakedLength() == true)
                {
                    return FakedLengthLines;
                }

                return BendLengthRealLines_NoFake;

            }
        }

        /// <summary>
        /// Same faked-length override, in front of the centre-line calculation.
        /// </summary>
        public double BendLengthCenterLines
        {
            get
            {
                if (HaveFakedLength() == true)
                {
                    return FakedLengthLines;
                }

                return BendLengthCenterLines_NoFake;
            }
        }

        /// <summary>
        /// Same override, in front of the module variant of the centre-line length.
        /// </summary>
        public double ModuleBendLengthCenterLines
        {
            get
            {
                if (HaveFakedLength() == true)
                {
                    return FakedLengthLines;
                }

                return ModuleBendLengthCenterLines_NoFake;
            }
        }

        /// <summary>
        /// Never consults the faked length; it returns the calculated centre-line value even when a
        /// fake is set.
        /// </summary>
        public double BendLengthCenterLinesWithoutFakedLength
        {
            get
            {
                return BendLengthCenterLines_NoFakeWithoutFakedLength;
            }
        }

        /// <summary>
        /// Faked length first, then the centre-line length that excludes packing.
        /// </summary>
        public double BendLengthCenterLinesWithoutPacking
        {
            get
            {
                if ( HaveFakedLength() == true )
                {
                    return FakedLengthLines;
                }
                return BendLengthCenterLines_NoFakeWithoutPacking;
            }
        }


        /// <summary>
        /// Faked length first, then the centre-line length measured to flanges.
        /// </summary>
        public double BendLengthCenterLinesToFlange
        {
            get
            {
                if (HaveFakedLength() == true)
                {
                    return FakedLengthLines;
                }
                return BendLengthCenterLines_NoFakeToFlange;
            }
        }

        public double BendLengthRealLines_NoFake
        {
            get
            {
                // The fabrication settings table is read on each call; it is consulted only when
                // IsUnitChart() is true and the table exists.
                FablicateSettings table = FablicateSettings;

                if (IsUnitChart() && table != null)
                {
                    // A stored value of 0, or a missing key (default 0), means the setting is
                    // absent, and the route calculation runs instead.
                    double length = table.GetDouble("BendLengthRealLines", 0);
                    if (length != 0)
                    {
                        GC.KeepAlive(this);
                        return length;
                    }
                }
                
                double val = GetBendLengthRealLines( GetBendRouteEntities() );
                if ( IsFlexibleDuct() || PartsID.IsSprinklerFlex() ) // 2014/03/20 スプリンクラー用のフレックス対応
                {
                    // For flexible duct or sprinkler flex, the computed value is passed through
                    // ReviceFlexibleLength. A unit-chart value returns earlier and is not
                    // corrected.
                    val = ReviceFlexibleLength( val );
                }

                return val;

            }
        }

        public double BendLengthCenterLines_NoFakeWithoutFakedLength
        {
            get
            {
                FablicateSettings table = FablicateSettings;

                if (IsUnitChart() && table != null)
                {
                    // Shares the "BendLengthCenterLines" key with the other centre-line getters
                    // below, so one unit-chart setting overrides all of them.
                    double length = table.GetDouble("BendLengthCenterLines", 0);
                    if (length != 0)
                    {
                        GC.KeepAlive(this);
                        return length;
                    }
                }
                // The route calculation is GetBendLengthCenterLinesWithoutFakedLength, which
                // differs from the plain centre-line getter below.
                double val = GetBendLengthCenterLinesWithoutFakedLength( GetBendRouteEntities() );

                if (IsFlexibleDuct() || PartsID.IsSprinklerFlex()) // 2014/03/20 スプリンクラー用のフレックス対応
                {
                    val = ReviceFlexibleLength(val);
                }

                return val;
            }
        }

        public double BendLengthCenterLines_NoFake
        {
            get
            {
                FablicateSettings table = FablicateSettings;

                if (IsUnitChart() && table != null)
                {
                    double length = table.GetDouble("BendLengthCenterLines", 0);
                    if (length != 0)
                    {
                        GC.KeepAlive(this);
                        return length;
                    }
                }
                
                // Plain centre-line bend length over the bend route entities, then the flexible
                // correction.
                double val = GetBendLengthCenterLines(GetBendRouteEntities());

                if (IsFlexibleDuct() || PartsID.IsSprinklerFlex()) // 2014/03/20 スプリンクラー用のフレックス対応
                {
                    val = ReviceFlexibleLength(val);
                }
                return val;
            }
        }

        public double ModuleBendLengthCenterLines_NoFake
        {
            get
            {
                FablicateSettings table = FablicateSettings;

                if (IsUnitChart() && table != null)
                {
                    double length = table.GetDouble("BendLengthCenterLines", 0);
                    if (length != 0)
                    {
                        GC.KeepAlive(this);
                        return length;
                    }
                }

                // Differs from BendLengthCenterLines_NoFake only in the extra true argument passed
                // to GetBendLengthCenterLines.
                double val = GetBendLengthCenterLines(GetBendRouteEntities(), true);

                if (IsFlexibleDuct() || PartsID.IsSprinklerFlex()) // 2014/03/20 スプリンクラー用のフレックス対応
                {
                    val = ReviceFlexibleLength(val);
                }
                return val;
            }
        }

        public double BendLengthCenterLines_NoFakeWithoutPacking
        {
            get
            {
                FablicateSettings table = FablicateSettings;

                if (IsUnitChart() && table != null)
                {
                    double length = table.GetDouble("BendLengthCenterLines", 0);
                    if (length != 0)
                    {
                        GC.KeepAlive(this);
                        return length;
                    }
                }

                // Same pattern as above, with the calculation that leaves packing out.
                double val = GetBendLengthCenterLinesWithoutPacking(GetBendRouteEntities());

                if (IsFlexibleDuct() || PartsID.IsSprinklerFlex()) // 2014/03/20 スプリンクラー用のフレックス対応
                {
                    val = ReviceFlexibleLength(val);
                }

                return val;
            }
        }

        public double BendLengthCenterLines_NoFakeToFlange
        {
            get
            {
                FablicateSettings table = FablicateSettings;

                if (IsUnitChart() && table != null)
                {
                    double length = table.GetDouble("BendLengthCenterLines", 0);
                    if (length != 0)
                    {
                        GC.KeepAlive(this);
                        return length;
                    }
                }
                
                // Same pattern as above, with the calculation measured to flanges.
                double val = GetBendLengthCenterLinesToFlange(GetBendRouteEntities());

                if (IsFlexibleDuct() || PartsID.IsSprinklerFlex()) // 2014/03/20 スプリンクラー用のフレックス対応
                {
                    val = ReviceFlexibleLength(val);
                }

                return val;
            }
        }


        /// <summary>
        /// セルと共有するパイプの時の長さ
        /// </summary>
        public double CellLength
        {
            // For an end whose connect type is a cell, it swaps that end for the cell's own
            // chained item at the port leading to this node, and subtracts the cell's
            // CellSideThick. The result is the horizontal distance between the two ends, minus
            // those thicknesses. For example, cell ports at x=0 and x=1000 with side thickness 50
            // each give 1000 - 50 - 50 = 900. It returns 0 without a container node or without
            // both chained items.
            get
            {
                ContainerNode thisnode = GetContainerNode();
                double add = 0;
                if (thisnode != null)
                {
                    ChainedItem item1 = get_ChainedItem(1);
                    ChainedItem item2 = get_ChainedItem(2);
                    if (item1 != null && item2 != null)
                    {
                        if ( item1.IsCellConnectType() )
                        {
                            if (thisnode.Parent != null)
                            {
                                // GetPortNo gives the parent's port number that leads to this
                                // node; only positive numbers lead to the swap.
                                short no = (short)thisnode.Parent.GetPortNo(thisnode);
                                if (no > 0)
                                {
                                    FacilityEntity f = FindEntity(thisnode.Parent.ID) as FacilityEntity;
                                    if (f is Cell)
                                    {
                                        if (f.ChainedItems.ContainsKey(no))
                                        {
                                            // This is an assignment rather than a subtraction,
                                            // because add is still 0 at this point; the end-2 side
                                            // below uses -= so the two thicknesses add up.
                                            add = -((Cell)f).CellSideThick;
                                            item1 = f.get_ChainedItem(no);
                                        }
                                    }
                                }
                            }
                        }
                        if (item2.IsCellConnectType())
                        {
                            if (thisnode.get_Branch(0) != null)
                            {
                                short no = (short)thisnode.get_Branch(0).GetPortNo(thisnode);
                                if (no > 0)
                                {
                                    FacilityEntity f = FindEntity(thisnode.get_Branch(0).ID) as FacilityEntity;
                                    if (f is Cell)
                                    {
                                        if (f.ChainedItems.ContainsKey(no))
                                        {
                                            add -= ((Cell)f).CellSideThick;
                                            item2 = f.get_ChainedItem(no);
                                        }
                                    }
                                }
                            }
                        }

                        // DistanceXY measures in the XY plane only, so any height difference
                        // between the ends does not count.
                        add += item1.Point.DistanceXY( item2.Point );
                    }
                }
                GC.KeepAlive(this);
                return add;
            }
        }



        #endregion

        /// <summary>
        /// スプレコ対応2013/08/17
        /// </summary>
        public double NewhopeSwelLength
        {
            get
            {
                // When IsNewhope() is true, it is the insulation thickness plus the collar length;
                // otherwise it is 0.
                if (IsNewhope())
                {
                    return InsulationThickness + NewHopeCollarLength;
                }
                return 0;
            }
        }

        /// <summary>
        /// 2012/02/17 追加 非集計オプション対応
        /// </summary>
        public override bool NonAggregateOption
        {
            get
            {
                // When the application's PolykanOption is off, the getter reports true whatever is
                // stored in nonAggregateOption.
                if (!ValleLia.Application.Info.PolykanOption)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return nonAggregateOption;
            }
            set
            {
                // Backup() is called before the field changes, and only when the value actually
                // differs.
                if (nonAggregateOption != value)
                {
                    Backup();
                    nonAggregateOption = value;
                }
            }
        }


        // 2012/03/23 SocietyItem OptionName 追加
        /// <summary>
        /// 2012/03/23 SocietyItem OptionName 追加
        /// </summary>
        public override string OptionNames
        {
            // Builds the name column in three blocks: exchange-name option names, sleeve entries,
            // and destination option names. Each block is padded so it has as many entries as the
            // matching block of Options. The two getters must keep this same block order so that
            // their comma-separated entries correspond.
            get
            {
                string optionName = "";

                List<string> ret = new List<string>();

                // label.TEXTでのOption出力の設定
                ExchangeNameSettings setting = new ExchangeNameSettings();
                // The exchange-name settings are rebuilt from DocumentSettings on every call;
                // nothing is cached between calls.
                setting.LoadPipe(DocumentSettings);

                ExchangeNameSetting exchange = setting.GetPipeExchangeName(PartsID.FullID);

                // 接続している求安項目のOptionがあれば追加
                // 経済事項の先頭に単管引きオプション
                if (exchange != null)
                {
                    if (exchange.NamesOfOption.Count >= 1)
                    {
                        ret.AddRange(exchange.NamesOfOption);
                    }

                    // 接続口が多い時は空文字を追加していく
                    int lack = exchange.Options.Count - exchange.NamesOfOption.Count;
                    if (lack > 0)
                    {
                        for (int i = lack; i > 0; i--)
                        {
                            ret.Add("");
                        }
                    }
                }

                // さやの単管引前処理に変更
                Purpose p = GetPurpose();

                if (p != null)
                {
                    // purpose Type 名称にて是正
                    if (p.PurposeType == "給水" || p.PurposeType == "給湯(往)" || p.PurposeType == "給湯(還)")
                    {
                        SayaPipeSettings sayas = new SayaPipeSettings() ;
                        sayas.Load(DocumentSettings);
                        if (sayas.Output == true)
                        {
                            SayaPipeSetting saya;
                            // The first purpose type looks up its sleeve setting with the indexer;
                            // the other two use get_Hots.
                            if (p.PurposeType == "給水")
                            {
                                saya = sayas[PartsID];
                            }
                            else
                            {
                                saya = sayas.get_Hots(PartsID);
                            }

                            string exname = null;
                            string fullid = null;
                            string sizename = null;
                            // A sleeve entry needs a sleeve setting, a successful name exchange
                            // for its option ID, and a real bend length that exceeds the setting's
                            // Subtractions by more than 0.001. BendLengthRealLines returns the
                            // faked length when one is set.
                            if ( saya != null && GetExchangedName(saya.SayaOptionID, setting, ref exname, ref fullid, ref sizename) && ((BendLengthRealLines - saya.Subtractions) > 0.001) )
                            {
                                ret.Add(exname);
                                // Two copies of the name are added unless IsSkipPolyCeilingCap()
                                // is true, in which case only one is added; Options follows the
                                // same rule.
                                if (IsSkipPolyCeilingCap() == false) // ポリ対象除外時はジョイントさやのジョイント分を消却 2013/09/07
                                {
                                    // 2012/02/25 製品群やさやのジョイントを作る
                                    ret.Add(exname); // 上部
                                }
                            }
                        }
                    }
                }

                // 継手オプション名称部規格名称
                if (IsDestinationOptionsEnable() == true)
                {
                    // 継手設定の取得
                    DestinationData d = GetDestinationData();

                    // 新設定
                    if (d != null)
                    {
                        IList<string> names = d.OptionNames;
                        IList<string> eoptions = d.Options;
                        if (names.Count >= 1)
                        {
                            ret.AddRange(names);
                        }

                        // 接続口が多い時は空文字を追加していく
                        int lack = eoptions.Count - names.Count;
                        if (lack > 0)
                        {
                            for (int j = lack; j > 0; j--)
                            {
                                ret.Add("");
                            }
                        }
                    }
                }

                // Entries are joined with commas; empty padding entries show up as consecutive
                // commas, and an empty list gives an empty string.
                optionName = string.Join(",", ret);

                GC.KeepAlive(this);
                return optionName;
            }
        }

        // 2012/03/23 SocietyItem Option 追加
        /// <summary>
        /// 2012/03/23 SocietyItem Option 追加
        /// </summary>
        public override string Options
        {
            // Mirrors OptionNames block for block, but adds option values instead of names, and
            // pads up to the name counts.
            get
            {
                string optionName = "";
                // 入力された値をそのまま吐き出します

                List<string> ret = new List<string>();

                // label.TEXTでのOption出力の設定
                ExchangeNameSettings setting = new ExchangeNameSettings();
                setting.LoadPipe(DocumentSettings);

                ExchangeNameSetting exchange = setting.GetPipeExchangeName(PartsID.FullID);

                // 接続している求安項目のOptionがあれば追加
                // 経済事項の先頭に単管引きオプション
                if (exchange != null)
                {
                    if (exchange.Options.Count >= 1)
                    {
                        ret.AddRange(exchange.Options);
                    }

                    // 接続口が多い時は空文字を追加していく
                    int lack = exchange.NamesOfOption.Count - exchange.Options.Count;
                    if (lack > 0)
                    {
                        for (int i = lack; i > 0; i--)
                        {
                            ret.Add("");
                        }
                    }
                }

                // 2012/02/25 さやのジョイント
                // さやの単管引前処理に変更
                Purpose p = GetPurpose();

                if (p != null)
                {
                    // purpose Type 名称にて是正
                    if ( p.PurposeType == "給水" || p.PurposeType == "給湯(往)" || p.PurposeType == "給湯(還)" )
                    {
                        SayaPipeSettings sayas = new SayaPipeSettings();
                        sayas.Load(DocumentSettings);
                        if (sayas.Output == true)
                        {
                            SayaPipeSetting saya;
                            if (p.PurposeType == "給水")
                            {
                                saya = sayas[PartsID];
                            }
                            else
                            {
                                saya = sayas.get_Hots(PartsID);
                            }

                            string fullid = null;
                            string sizename = null;
                            string exname = null;
                            // Uses the same conditions as OptionNames, so both getters add the
                            // same number of sleeve entries.
                            if (saya != null && GetExchangedName(saya.SayaOptionID, setting, ref fullid, ref sizename, ref exname) && ((BendLengthRealLines - saya.Subtractions) > 0.001))
                            {
                                ret.Add(exname);
                                if (IsSkipPolyCeilingCap() == false) // ポリ対象除外時はジョイントさやのジョイント分を消却 2013/09/07
                                {
                                    // 2012/02/25 製品群やさやのジョイントを作る
                                    ret.Add(exname); // 上部
                                }
                            }
                        }
                    }
                }


                // 継手オプション名称部規格名称
                // 2012/02/25 追加 縁番号
                if (IsDestinationOptionsEnable() == true)
                {
                    // 継手設定の取得
                    DestinationData d = GetDestinationData(); 

                    // 新設定
                    if (d != null)
                    {
                        IList<string> names = d.OptionNames;
                        IList<string> eoptions = d.Options;
                        if (eoptions.Count >= 1)
                        {
                            ret.AddRange(eoptions);
                        }

                        // 接続口が多い時は空文字を追加していく
                        int lack = names.Count - eoptions.Count;
                        if (lack > 0)
                        {
                            for (int j = lack; j > 0; j--)
                            {
                                ret.Add("");
                            }
                        }
                    }
                }

                optionName = string.Join(",", ret);

                GC.KeepAlive(this);
                return optionName;
            }
        }

        #region ハイドプロパティ
        /// <summary>
        /// Any stored value of 0 or below reads as 1, so the scale never comes out as zero or
        /// negative.
        /// </summary>
        public double HideMarkScale
        {
            get
            {
                double val = this.hideMarkScale;
                if (val <= 0)
                {
                    return 1;
                }
                return val;
            }
            set
            {
                // A non-positive value is turned into 1 before it is compared.
                if (value <= 0)
                {
                    value = 1;
                }
                // The comparison is against the getter, not the field. Setting 1 while the field
                // holds 0 therefore counts as no change: no Backup is made and the field stays 0.
                if (value != HideMarkScale)
                {
                    Backup();
                    this.hideMarkScale = value;
                }
            }
        }

        public bool HideMarkHide
        {
            get
            {
                return this.hideMarkHide;
            }
            set
            {
                // Backup() runs only when the flag actually changes.
                if (this.hideMarkHide != value)
                {
                    Backup();
                    this.hideMarkHide = value;
                }
            }
        }
        #endregion

        //2008/09/07 <参照用一覧>再利用
        public string RefrigerantSizeName
        {
            get
            {
                // An unfixed size returns "未" before the size itself is looked at.
                if (UnfixedSize)
                {
                    return "未";
                }
                if (Size == null)
                {
                    return " ";
                }

                // Two-category sizes are matched by gas and liquid inside sizes; three-category
                // sizes also use Gas2Inside. When there is no match, or the size is neither
                // category, a single space is returned.
                if (Size.IsRefrigerantPipe2Category())
                {
                    int i = this.RefrigerantSizeSetting.IndexOf(Size.GasInside, Size.LiquidInside);
                    if (i >= 0)
                    {
                        string val = RefrigerantSizeSetting.get_NameText(i);
                        GC.KeepAlive(this);
                        return val;
                    }
                }
                else if (Size.IsRefrigerantPipe3Category())
                {
                    int i = this.RefrigerantSizeSetting.IndexOf(Size.GasInside, Size.Gas2Inside, Size.LiquidInside);
                    if (i >= 0)
                    {
                        string val = RefrigerantSizeSetting.get_NameText(i);
                        GC.KeepAlive(this);
                        return val;
                    }
                }
                GC.KeepAlive(this);
                return " "; 
            }
        }

        //2008/09/07 <参照用>SizeValuePair
        public string SettingRefrigerantSize
        {
            get
            {
                // Returns an empty string for a null size or an uncategorised size, whereas
                // RefrigerantSizeName returns a space.
                if (Size == null)
                {
                    return "";
                }

                if (Size.IsRefrigerantPipe2Category())
                {
                    int i = this.RefrigerantSizeSetting.IndexOf(Size.GasInside, Size.LiquidInside);
                    if (i >= 0)
                    {
                        // When the table has the size, the result is the bracketed name text
                        // followed by that entry's size text.
                        string val = RefrigerantSizeSetting.get_NameTextWithParenthesis(i) + RefrigerantSizeSetting.get_SizeText(i);
                        GC.KeepAlive(this);
                        return val;
                    }
                    // When the table has no matching entry, the sizes are formatted directly as a
                    // pair instead of falling through to an empty string.
                    string val2 = RefrigerantSizeSetting.GetSizeTextPair(Size.GasInside, Size.LiquidInside);
                    GC.KeepAlive(this);
                    return val2;
                }
                else if (Size.IsRefrigerantPipe3Category())
                {
                    int i = this.RefrigerantSizeSetting.IndexOf(Size.GasInside, Size.Gas2Inside, Size.LiquidInside);
                    if (i >= 0)
                    {
                        string val = RefrigerantSizeSetting.get_NameTextWithParenthesis(i) + RefrigerantSizeSetting.get_SizeText(i);
                        GC.KeepAlive(this);
                        return val;
                    }
                    // The three-category fallback formats all three inside sizes as a triple.
                    string val3 = RefrigerantSizeSetting.GetSizeTextTriple(Size.GasInside, Size.Gas2Inside, Size.LiquidInside);
                    GC.KeepAlive(this);
                    return val3;
                }
                GC.KeepAlive(this);
                return ""; 
            }
        }

        public double InnerDiameter //単位ｍ
        {
            get
            {
                string sv = null;
                double val = 0;

                // The property value is preferred; an absent property leaves val at 0.
                if (TryGetPropertyValue("内径", ref sv))
                {
                    val = StringConvert.ToDouble(sv);
                }

                // 未定の時も対象
                if (val == 0 && get_ChainedItem(1) != null && get_ChainedItem(1).Size != null)
                {
                    // 2014/08/12
                    // ダクトの系路用ＹＭＦでは絶対粗度が４分岐更新したサイズの値になり
                    // 圧力損失計算のiniファイル側のイコールが効かないので内外径で合わせる
                    val = get_ChainedItem(1).Size.Value1;
                }

                GC.KeepAlive(this);
                // Scales by 0.001 into metres. For example, a value of 27.6 becomes 0.0276.
                return val * 0.001; //(メートルに単位変換)
            }
        }

        //2005/08/23 配管流速[m/s]を求める
        public double FlowVelocity
        {
            get
            {
                // Unfixed sizes give 0 before any diameter is read.
                if (UnfixedSize)
                {
                    return 0;
                }

                double InnerDia_m = this.InnerDiameter; //単位はメートル

                if (InnerDia_m == 0)
                {
                    return 0; // 除算エラー回避
                }

                //配管断面積；π×D^2/4
                double section, ret;
                // Area is πD²/4. For example, D = 0.05 m gives about 0.0019635 m².
                section = InnerDia_m * InnerDia_m * 0.25 * System.Math.PI;

                try
                {
                    //配管流速；V=Q/A
                    // 流量の単位は[l/min],[m^3]換算[*1E-3],[s]換算[/60],配管断面積[m^2]をで[除]
                    ret = FlowVolume * 0.001 / 60 / section;
                }
                catch (System.Exception)
                {
                    // Any exception raised while computing, for example from the FlowVolume
                    // getter, is turned into a velocity of 0.
                    ret = 0;
                }
                return ret;
            }
        }

        // 2009/09/14 追加
        // ダクト計算用に分岐割りで風速を求める
        public double AirVelocity
        {
            get
            {
                if (UnfixedSize)
                {
                    return 0;
                }

                double InnerDia_m = this.InnerDiameter; //単位はメートル

                if (InnerDia_m == 0)
                {
                    return 0; // 除算エラー回避
                }

                //配管断面積；π×D^2/4
                double section, ret;
                section = InnerDia_m * InnerDia_m * 0.25 * System.Math.PI;

                try
                {
                    //配管風速；V=Q/A
                    // 風量の単位は[m^3/h],[s]換算[/3600],配管断面積[m^2]をで[除]
                    ret = this.AirVolume/ 3600 / section;
                }
                catch (System.Exception)
                {
                    ret = 0;
                }
                return ret;
            }
        }



        // 2013/08/31 追加
        public double ReynoldsNumber
        {
            get
            {
                if ( IsDuct() )
                {
                    // Ducts use air velocity and diameter only; no fluid temperature is involved.
                    double val = Application.CalculationTables.GetReynoldsNumberDuct(AirVelocity, InnerDiameter);
                    GC.KeepAlive(this);
                    return val;
                }

                // 流体温度で変動するので考慮する
                // IniDocStaticSettings.Facility.Calculation.temperature追加
                string key = @"StaticSettings.Facility.Calculation.Temperature";
                // For pipes, the fluid temperature comes from document settings, and is 20 when
                // the key is absent.
                double val2 = Settings.GetDouble(key, 20);
                double ret = Application.CalculationTables.GetReynoldsNumberPipe(FlowVelocity, InnerDiameter, val2);

                GC.KeepAlive(this);
                return ret;
            }
        }

        // 2013/08/31 追加
        public double FrictionCoefficient
        {
            get
            {
                string sv = null;
                double val = 0;
                // The roughness is read from a named property; when it is absent or parses to 0,
                // the coefficient is 0 and ReynoldsNumber is not evaluated.
                if (TryGetPropertyValue("絶対粗度", ref sv))
                { //"RoughnessDegree" header = "絶対粗度"
                    val = StringConvert.ToDouble(sv);
                }

                if (val == 0)
                {
                    GC.KeepAlive(this);
                    return 0;
                }

                double friction = Application.CalculationTables.GetFrictionCoefficient(val, InnerDiameter, ReynoldsNumber);

                GC.KeepAlive(this);
                return friction;
            }
        }


        // 2013/08/31 HW法追加
        // 温度追加
        public double get_PressureLossUnit( double temperature )
        {
            // Unlike PressureLossUnit, this method takes the temperature from the caller. The duct
            // branch ignores the temperature.
            if (UnfixedSize)
            {
                return 0;
            }

            if ( IsDuct() )
            {
                // The duct formula uses the friction coefficient, diameter, air velocity and the
                // raw RoughnessDegree.
                double val = Application.CalculationTables.GetPressureLossUnitDuct(FrictionCoefficient, InnerDiameter, AirVelocity, RoughnessDegree);
                GC.KeepAlive(this);
                return val;
            }

            double val2 = Application.CalculationTables.GetPressureLossUnitPipe(FrictionCoefficient, InnerDiameter, FlowVelocity, temperature);
            GC.KeepAlive(this);
            return val2;

        }
        
        
        // 2013/08/31 HW法追加
        public double PressureLossUnit
        {
            get
            {
                // Same calculation as get_PressureLossUnit, but the pipe temperature is read from
                // settings (default 20).
                if (UnfixedSize)
                {
                    return 0;
                }

                if (IsDuct())
                {
                    double val1 = Application.CalculationTables.GetPressureLossUnitDuct(FrictionCoefficient, InnerDiameter, AirVelocity, RoughnessDegree);
                    GC.KeepAlive(this);
                    return val1;
                }

                // 流体温度[度]で変動するので考慮する
                // IniDocStaticSettings.Facility.Calculation.temperature追加
                string key = @"StaticSettings.Facility.Calculation.Temperature";
                double val = Settings.GetDouble(key, 20);
                double ret = Application.CalculationTables.GetPressureLossUnitPipe(FrictionCoefficient, InnerDiameter, FlowVelocity, val);

                GC.KeepAlive(this);
                return ret;

            }
        }

        // 2013/08/31 追加
        public double PressureLossUnitHW
        {
            get
            {
                if (UnfixedSize)
                {
                    return 0;
                }


                // This method returns 0 for ducts; only pipes are calculated.
                if (IsDuct())
                {
                    return 0;
                }

                // The flow-coefficient property is read as text and defaults to "130" when it is
                // absent.
                double FlowCoefficient = StringConvert.ToDouble(GetPropertyValue("流量係数", "130"));

                // The flow volume is passed as it is, with no unit conversion, unlike
                // FlowVelocity.
                double ret = Application.CalculationTables.GetPressureLossUnitPipeHW(FlowCoefficient, InnerDiameter, FlowVolume);

                GC.KeepAlive(this);
                return ret;

            }
        }


        // 2013/08/31 追加 IODでセットされた値をそのまま使います
        public double RoughnessDegree
        {
            get
            {
                // Reads the same roughness property as FrictionCoefficient, through
                // GetPropertyValue instead of TryGetPropertyValue.
                double ret = StringConvert.ToDouble(GetPropertyValue("絶対粗度"));
                GC.KeepAlive(this);
                return ret;

            }
        }

        // 2013/10/26
        public double RoughnessDegreeRevice
        {
            get
            {
                // Passes the raw roughness, the air velocity, and the inner diameter multiplied by
                // MaxPaperMarkSize to the tables.
                return Application.CalculationTables.GetRoughnessDegreeRevice( RoughnessDegree, AirVelocity, (InnerDiameter * MaxPaperMarkSize));
            }
        }

        //2010/07/08 ダクト　追加
        // 流れ方向を空気の方向に合わせる
        // この情報から矢印を表示している
        public override Entities.FacilityItems.ChainedItem.FlowDirection get_ChainedItemFlowDirection(int portNo)
        {
            {
                bool a = false; // 地点番号2を使う
                // Port 2 starts as OUT and any other port as IN; a purpose that reports
                // IsFlowReverse() swaps them. For example, port 1 with a reversed purpose gives
                // OUT.
                if (portNo == 2)
                {
                    a = true;
                }

                Purpose p = GetPurpose();
                if (p != null && p.IsFlowReverse())
                {
                    a = !a;
                }

                if (a)
                {
                    GC.KeepAlive(this);
                    return ValleLia.Entities.FacilityItems.ChainedItem.FlowDirection.OUT;
                }
                else
                {
                    return ValleLia.Entities.FacilityItems.ChainedItem.FlowDirection.IN;
                }
            }
        }


        // 2013/09/06 追加 WEIGHT 合計
        public double UnitWeightFullWater
        {
            get
            {
                // Non-pipes, pipes without a purpose, and purposes whose list item is missing or
                // has IsInnerWeight false all return the plain UnitWeight.
                if ( !IsPipe() )
                {
                    return UnitWeight; // 断熱置きなし
                }

                Purpose purpose = GetPurpose();
                if ( purpose == null )
                {
                    return UnitWeight;
                }
                PurposeItem item = ValleLia.Application.PurposeList.GetPurposeItem( purpose.Kind, purpose.PurposeType );
                if ( item == null )
                {
                    GC.KeepAlive(this);
                    return UnitWeight;
                }
                if ( !( item.IsInnerWeight ) )
                {
                    return UnitWeight;
                }
                string k2 = "FluidWeightSettings.WaterDensity";
                // The water density defaults to 0 when the setting is missing, and then nothing is
                // added.
                double baread =  Settings.GetDouble( k2, 0 );
                double r = (InnerDiameter * 0.5);

                // Adds the bore area times the density. For example, D = 0.05 gives r = 0.025 and
                // an area of about 0.0019635, and a density of 1000 adds about 1.96.
                return UnitWeight + (r * r * System.Math.PI * baread);
            }
        }

        // 2013/11/01 エクスポート用
        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                // This type always reports a Cross cut type for viewport clipping.
                return ViewportClip.CutTypes.Cross;
            }
        }

        /// <summary>
        /// 2013/10/9 新設定出来るように
        /// ある方向限定の長さ
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public double GetLength(ContainerNode node)
        {
            // A null node falls back to this entity's own container node before the end points are
            // read.
            if ( node == null )
            {
                node = GetContainerNode();
            }

            // Distance between the start and end points that GetStartPoint and GetEndPoint give
            // for the chosen node.
            double length = GetEndPoint(node).Distance( GetStartPoint(node) );

            GC.KeepAlive(this);
            return length;
        }

        /// <summary>
        /// 偽装と座標補正をつけない実線の長さ
        /// </summary>
        /// <param name="node">nullの時はgetnode</param>
        /// <returns>長さ</returns>
        public double GetLengthRealLines(ContainerNode node)
        {
            FablicateSettings table = FablicateSettings;

            if ( IsUnitChart() && table != null)
            {
                // Here the unit-chart value (key "BendPartLengthRealLines") is checked before the
                // faked length, which is the reverse of the bend wrappers above.
                double length = table.GetDouble("BendPartLengthRealLines", 0);
                if (length != 0)
                {
                    GC.KeepAlive(this);
                    return length;
                }
            }

            if (HaveFakedLength() == true)
            {
                return FakedLengthLines;
            }

            if (node == null)
            {
                node = GetContainerNode();
            }

            // バルブ用 2011/06/23
            if (!IsDisplayPrimitive() && IsBothConnect(node))
            {
                // An entity that is not displayed as a primitive and has both ends connected
                // counts as length 0.
                return 0;
            }

            return GetLength(node);
        }
    }
}
