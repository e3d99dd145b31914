/*
 * Derives three results for a facility entity from its chained items and its node graph: an
 * automatic insulation thickness, its center line, and insert lengths where it meets neighbours.
 * Center line methods start from the port 1 to port 2 line. They move each end by walking past
 * non-route nodes and wedges to the next real entity, then project the point back onto a line
 * through port 1 along Vector. The T16 variant also splits the line wherever the T16 state of
 * passed entities changes. It fills separate centerLines and t16Lines lists through shared ref
 * state. Insert lengths come from a settings table or from part properties.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity :
        PartsEntity,
        IMove,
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
        /// Returns the stored insulationThickness unless both insulation and auto insulation are
        /// enabled, and also when purpose is null. Otherwise the thickness is derived from chained
        /// item sizes through the Purpose's duct or pipe tables.
        /// </summary>
        public double GetAutoInsulationThickness(Purpose purpose)
        {
            if (this.EnablePropertyInsulation && EnablePropertyAutoInsulation)
            {
                if (purpose == null)
                    return this.insulationThickness;

                // A purpose not flagged IsAddThermalInsulationThickness yields zero insulation
                // even with auto insulation on.
                if (!purpose.IsAddThermalInsulationThickness)
                    return 0;

                double autoInsulationSize;
                double autoInsulationThickness;

                ChainedItems tempChainedItems = ChainedItems.Clone();

                // T16-T18対応↓
                if (this is SingleLine)
                {
                    SingleLine singleLine = this as SingleLine;
                    // For a SingleLine whose GetDoubleRoute returns an entity, that entity's
                    // chained items supply the sizes instead of this entity's own.
                    FacilityEntity doubleLine = singleLine.GetDoubleRoute();
                    if (doubleLine != null)
                        tempChainedItems = doubleLine.ChainedItems.Clone();
                }
                // T16-T18対応↑

                if (tempChainedItems != null && tempChainedItems.Count > 0)
                {
                    autoInsulationSize = 0;
                    bool isDuctInsulation = false;
                    // Bump hoppers and cube-cylinder bump hoppers take their size from chained
                    // item 1 alone. Every other type scans all chained items.
                    bool isBumpHopper = IsBumpHopper( EntityTypeName );
                    bool isCubeCylinerBumpHopper = IsCubeCylinderBumpHopper( EntityTypeName );

                    if (isBumpHopper == false && isCubeCylinerBumpHopper == false )
                    {
                        bool isCubeCylinerHopper = IsCubeCylinderHopper( EntityTypeName );

                        // For a cube-cylinder hopper, the last rectangular-duct item visited sets
                        // the size and forces duct insulation. For other types the largest
                        // GetPurposeAutoInsulationSize wins, and the duct flag follows that item;
                        // ties keep the earlier item. Example: pipe 50, then rect duct 200, then
                        // pipe 100 gives size 200 with duct insulation.
                        foreach (ChainedItem ChainedItem in tempChainedItems.Dictionary.Values)
                        {
                            Size size = ChainedItem.Size;
                            if (size != null)
                            {
                                if ( isCubeCylinerHopper )
                                {
                                    double value = size.GetPurposeAutoInsulationSize();

                                    if ( ChainedItem.Size.IsRectDuctType() )
                                    {
                                        autoInsulationSize = value;
                                        isDuctInsulation = true;
                                    }
                                }
                                else
                                {
                                    double value = size.GetPurposeAutoInsulationSize();
                                    if (autoInsulationSize < value)
                                    {
                                        autoInsulationSize = value;
                                        isDuctInsulation = ChainedItem.Size.IsRectDuctType();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without chained item 1 the stored thickness is returned. A plain bump
                        // hopper is treated as duct insulation and a cube-cylinder bump hopper as
                        // pipe insulation.
                        if (tempChainedItems.ContainsKey(1) == false)
                            return this.insulationThickness;

                        autoInsulationSize = tempChainedItems[1].Size.GetPurposeAutoInsulationSize();
                        isDuctInsulation = isBumpHopper;
                    }

                    // The chosen size goes to the duct or pipe table. If no item had a non-null
                    // Size, the size is still 0 and is passed on as is.
                    if (isDuctInsulation)
                    {
                        autoInsulationThickness = purpose.GetDuctThermalInsulationThickness(autoInsulationSize);
                        return autoInsulationThickness;
                    }

                    autoInsulationThickness = purpose.GetPipeThermalInsulationThickness(autoInsulationSize);
                    return autoInsulationThickness;
                }

                // A null or empty chained item set falls back to the stored thickness.
                return this.insulationThickness;
            }
            else
            {
                return this.insulationThickness;
            }
        }


        public double GetAutoInsulationThickness()
        {
            // If purposeID does not resolve to a Purpose, null is passed on, so the stored
            // thickness is returned whenever auto insulation is on.
            Purpose purpose = FindEntity(this.purposeID) as Purpose;
            return GetAutoInsulationThickness(purpose);
        }


        /// <summary>
        /// Replaces this entity's per-id flange types and display levels with new dictionaries
        /// filled from fEntity's entries. Backup runs before any field changes. A null source
        /// dictionary leaves the target null, and the target's previous entries are always
        /// discarded.
        /// </summary>
        public void CopyEachViewProperties(FacilityEntity fEntity)
        {
            this.Backup();

            this.flangeTypes = null;
            if (fEntity.flangeTypes != null)
            {
                this.flangeTypes = new Dictionary<uint, FlangeTypeFlag>();
                foreach (uint id in fEntity.flangeTypes.Keys)
                    this.flangeTypes[id] = fEntity.flangeTypes[id];
            }

            this.displayLevels = null;
            if (fEntity.displayLevels != null)
            {
                this.displayLevels = new Dictionary<uint, DisplayLevelFlag>();
                foreach (uint id in fEntity.displayLevels.Keys)
                    this.displayLevels[id] = fEntity.displayLevels[id];
            }
        }


        /// <summary>
        /// 芯々を取得
        /// </summary>
        /// <returns></returns>
        public Line GetRouteCenterLine()
        {
            // ルートの時
            if (this.GetChainedItem(1) != null &&
                this.GetChainedItem(2) != null)
            {
                // 芯片の座標を取得
                Line centerLine = new Line(this.GetChainedItem(1).Point, this.GetChainedItem(2).Point);

                // [芯] 始端高さ算出用の直線を作成
                Point vector = this.Vector;
                // hLine runs from port 1 along Vector. Both adjusted ends are projected onto it,
                // so the returned line stays on that line even when a neighbour's point lies off
                // it.
                Point sPoint = GetChainedItem(1).Point + vector;
                Line hLine = new Line(GetChainedItem(1).Point, sPoint);

                // 設備情報取得
                ContainerNode containerNode = GetContainerNode();
                // Without a container node, the raw port 1 to port 2 line is returned unchanged.
                if (containerNode != null)
                {
                    // [芯] 始端での芯片の座標を取得(入口と出口で異なる座標になる場合があるため場合わけ)
                    Point sHPoint = GetRouteCenterLinePoint(centerLine.S, containerNode, GetPortNode(1, containerNode));
                    Point sPointA = hLine.Project(sHPoint);
                    centerLine.S = sPointA;

                    // [芯] 終端での芯片の座標を取得(入口と出口で異なる座標になる場合があるため場合わけ)
                    Point ePoint = GetRouteCenterLinePoint(centerLine.E, containerNode, GetPortNode(2, containerNode));
                    Point ePointA = hLine.Project(ePoint);
                    centerLine.E = ePointA;
                }

                return centerLine;
            }
            else
            {
                // 点芯で返す
                Point point = BasePoint;

                // Entities lacking chained item 1 or 2 get a zero-length line at BasePoint.
                Line line = new Line(point, point);
                return line;
            }
        }

        /// <summary>
        /// 看板マジック避けできている芯を返す
        /// </summary>
        /// <param name="point"></param>
        /// <param name="node"></param>
        /// <param name="nodeNext"></param>
        /// <returns></returns>
        public Point GetRouteCenterLinePoint(Point point, ContainerNode node, ContainerNode nodeNext)
        {
            // With no neighbour node the point comes back unchanged. Otherwise the neighbour is
            // chosen in three steps. First it skips non-route, non-main nodes. Next it steps
            // across a wedge onto a route behind it. Finally it derives the point from what kind
            // of entity that neighbour is.
            if (nodeNext == null)
                return point;

            FacilityEntity fEntity;
            short myPortNo;

            // ノンコネクトの場合は、次のノードをずらして対応
            if (nodeNext.ID != 0u)
            {
                // Advances node and nodeNext together while nodeNext is neither a route movement
                // nor a main node. It stops before a route node, at a dead end, or after landing
                // on a node with ID 0.
                while (nodeNext.Movement.IsRoute() == false &&
                       nodeNext.IsMainNode() == false)
                {
                    ContainerNode nodeNext2 = nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node);
                    if (nodeNext2 == null || nodeNext2.Movement.IsRoute())
                        break;
                    node = nodeNext;
                    nodeNext = nodeNext2;
                    if (nodeNext2.ID == 0u)
                        break;
                }
            }

            // ウェッジの場合は、延長線上の材料もとめるため、次のノードをずらして対応
            if (nodeNext.IsWedgeNode())
            {
                // Moves past the wedge only when the node beyond it is a route; otherwise the
                // wedge itself remains the neighbour.
                ContainerNode nodeNextTemp = nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node);
                if (nodeNextTemp != null && nodeNextTemp.Movement.IsRoute())
                {
                    node = nodeNext;
                    nodeNext = nodeNextTemp;
                }
            }

            if (nodeNext.IsBoxNode() == false)
            {
                // Box nodes and ids that FindFacilityEntity cannot resolve skip this
                // classification. Only the cardboard duct case below can then move the point.
                if ((fEntity = FindFacilityEntity(nodeNext.ID)) != null)
                {
                    if (fEntity.IsMachine())
                    {
                        // マシンの時
                        if (node.IsRoute() == false)
                        {
                            // For a machine reached from a non-route node, the point is taken from
                            // the machine's chained item at the port facing node.
                            short portNo = (short)nodeNext.GetPortNo(node);
                            ChainedItem chainedItem = fEntity.GetChainedItem(portNo);
                            if (chainedItem != null)
                            {
                                Point basePoint = fEntity.Vector;
                                Point point2 = fEntity.GetChainedItem(portNo).Point + basePoint;
                                Line line = new Line(fEntity.GetChainedItem(portNo).Point, point2);
                                point = line.Project(chainedItem.Point);
                            }
                        }
                    }
                    else if (fEntity.IsRoute())
                    {
                        // 前のノードのルートの芯片を取得
                        Point basePoint2 = fEntity.Vector;
                        Point point2 = fEntity.GetChainedItem(1).Point + basePoint2;
                        Line line2 = new Line(fEntity.GetChainedItem(1).Point, point2);

                        Point basePoint3 = this.Vector;
                        Point point3 = GetChainedItem(2).Point + basePoint3;
                        Line line3 = new Line(GetChainedItem(1).Point, point3);

                        Line line = new Line();
                        if (line3.GetCrossPoint(line2, ref line))
                            point = line.S;
                    }
                    else
                    {
                        // コネクトラインの時は、看板マジック座標で対応
                        if (fEntity.IsConnectingDuct() == false)
                            point = fEntity.CenterLinePoint;
                    }
                }
            }
            else
            {
                // When the neighbour is a box node, only rect or polygon cardboard ducts move the
                // end, from the facing port's point along its Vector by InsertLength. Example:
                // port point (0,0,0), Vector (1,0,0) and InsertLength 30 give (30,0,0). A port
                // number of 0 keeps the point.
                if (this.IsRectCardboardDuct() || this.IsPolygonCardboardDuct())
                {
                    // ボックスダクトの時
                    myPortNo = (short)node.GetPortNo(nodeNext);
                    if (myPortNo != 0)
                    {
                        double insertLength = this.GetChainedItem(myPortNo).InsertLength;
                        Point vector = GetChainedItem(myPortNo).Vector * insertLength;
                        point = this.GetChainedItem(myPortNo).Point + vector;
                    }
                }
            }

            return point;
        }

        /// <summary>
        /// Produces this entity's center line split by T16 state. Each end is adjusted by
        /// GetRouteCenterLinePointWithT16, which may itself add segments for T16 changes met on the
        /// way. The main line then goes to t16Lines when IsT16Route reports the route as T16, else
        /// to centerLines.
        /// </summary>
        public void GetRouteCenterLineWithT16(ref List<Line> centerLines, ref List<Line> t16Lines)
        {
            if (centerLines == null)
                centerLines = new List<Line>();

            if (t16Lines == null)
                t16Lines = new List<Line>();

            // Both lists are created when null and always cleared, so nothing from an earlier call
            // remains.
            centerLines.Clear();
            t16Lines.Clear();

            ContainerNode containerNode = GetContainerNode();
            if (containerNode != null && GetChainedItem(1) != null && GetChainedItem(2) != null)
            {
                // 設備情報取得
                List<ContainerNode> beforeNodes = containerNode.GetNodesToMainNodeOfParentSide();
                List<ContainerNode> afterNodes = containerNode.GetNodesToMainNodeOfBranchSide();
                // routeT16 is computed from the nodes out to the main node on each side. It seeds
                // the T16 state that both end walks start from.
                bool routeT16 = IsT16Route(beforeNodes, afterNodes);

                // 芯片の座標を取得
                Line centerLine = new Line(GetChainedItem(1).Point, this.GetChainedItem(2).Point);

                // [芯] 始端高さ算出用の直線を作成
                Point vector = this.Vector;
                Point sPoint = GetChainedItem(1).Point + vector;
                Line hLine = new Line(GetChainedItem(1).Point, sPoint);

                Point baseVector;
                // baseVector sets the direction every emitted line is oriented against. A
                // zero-length port 1 to port 2 line falls back to the entity's Vector.
                if (centerLine.IsZeroLength() == false)
                {
                    baseVector = centerLine.Vector;
                }
                else
                {
                    baseVector = this.Vector;
                }

                // [芯] 始端での芯片の座標を取得(入口と出口で異なる座標になる場合があるため場合わけ)
                Point sPoint2 = GetRouteCenterLinePointWithT16(baseVector, hLine, centerLine.S, containerNode, GetPortNode(1, containerNode), routeT16, ref centerLines, ref t16Lines);
                // Each adjusted end is projected onto hLine, the line through port 1 along Vector.
                Point sPoint3 = hLine.Project(sPoint2);
                centerLine.S = sPoint3;

                // [芯] 終端での芯片の座標を取得(入口と出口で異なる座標になる場合があるため場合わけ)
                Point ePoint2 = GetRouteCenterLinePointWithT16(baseVector, hLine, centerLine.E, containerNode, GetPortNode(2, containerNode), routeT16, ref centerLines, ref t16Lines);
                Point ePoint3 = hLine.Project(ePoint2);
                centerLine.E = ePoint3;

                Point vector5 = centerLine.Vector;
                // A negative Point.Valvavan against baseVector swaps the line's ends. The same
                // check is applied to every line this method and its helpers add.
                if (Point.Valvavan(baseVector, vector5) < 0)
                    centerLine.Swap();

                if (routeT16)
                    t16Lines.Add(centerLine);
                else
                    centerLines.Add(centerLine);
            }
            else
            {
                // Without a container node or without ports 1 and 2, a zero-length line at
                // BasePoint is added. It goes to t16Lines only when IsUseT16 and T16 are both
                // true, else to centerLines.
                if (IsUseT16() && T16)
                {
                    // 点芯で返す
                    Point point = BasePoint;

                    Line line2 = new Line(point, point);
                    t16Lines.Add(line2);
                }
                else
                {
                    // 点芯で返す
                    Point point = BasePoint;

                    Line line2 = new Line(point, point);
                    centerLines.Add(line2);
                }
            }
        }

        /// <summary>
        /// 看板マジック避け＆T16-T18対応しているルートの芯を求める
        /// </summary>
        /// <param name="point"></param>
        /// <param name="node"></param>
        /// <param name="nodeNext"></param>
        /// <returns></returns>
        private Point GetRouteCenterLinePointWithT16(Point baseVector, Line linePro, Point point, ContainerNode node, ContainerNode nodeNext, bool routeT16, ref List<Line> centerLines, ref List<Line> t16Lines)
        {
            // Runs the same neighbour walk as GetRouteCenterLinePoint, but also tracks the T16
            // state of entities passed over. newLine holds a pending segment once a T16 change is
            // found, and newLineStart marks it as open. It is flushed at the end, or by the
            // ForOthers helper, into the list matching beforeT16.
            if (nodeNext == null)
                return point;

            FacilityEntity fEntity, fEntity2;
            ContainerNode nodeNext2;
            bool newLineStart = false;
            Line newLine = new Line();

            // ノンコネクトの場合は、次のノードをずらして対応
            bool beforeT16 = routeT16;
            // beforeT16 starts from the route's own state and flips as entities with a different
            // T16 are passed.
            if (nodeNext.ID != 0u)
            {
                while (nodeNext.Movement.IsRoute() == false &&
                       nodeNext.IsMainNode() == false)
                {
                    nodeNext2 = nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node);
                    if (nodeNext2 == null || nodeNext2.Movement.IsRoute())
                        break;

                    // Nodes with ID 0 or a notch movement are not checked for T16. When a passed
                    // entity uses T16 and differs from the current state, the state changes and a
                    // segment opens. It starts at the entity's facing port and ends at its other
                    // port when that port exists.
                    if (nodeNext2.ID != 0 &&
                        nodeNext2.Movement.IsNotch() == false)
                    {
                        fEntity2 = FindFacilityEntity(nodeNext2.ID);
                        if (fEntity2 != null && fEntity2.IsUseT16() == true &&
                            beforeT16 != fEntity2.T16)
                        {
                            // 変わり目のT16-T18の判断
                            beforeT16 = fEntity2.T16;

                            short portNo = (short)nodeNext2.GetPortNo(nodeNext);
                            if (fEntity2.GetChainedItem(portNo) != null)
                            {
                                // A chip movement supplies its OrignPoint as the segment start
                                // instead of the entity's port point.
                                if (nodeNext.Movement.IsChip())
                                {
                                    point = nodeNext.Movement.OrignPoint;
                                }
                                else
                                {
                                    point = fEntity2.GetChainedItem(portNo).Point;
                                }
                                newLine.S = point;
                                newLine.E = point;

                                // 引き出し口のT-Wを使用する
                                short otherPortNo = portNo == 1 ? (short)2 : (short)1;
                                if (fEntity2.GetChainedItem(otherPortNo) != null)
                                    newLine.E = fEntity2.GetChainedItem(otherPortNo).Point;

                                newLineStart = true;
                            }
                        }
                    }

                    node = nodeNext;
                    nodeNext = nodeNext2;
                    if (nodeNext2.ID == 0u)
                        break;
                }
            }

            // ウェッジの場合は、延長線上の材料もとめるため、次のノードをずらして対応
            if (nodeNext.IsWedgeNode())
            {
                ContainerNode nodeNextTemp = nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node);
                if (nodeNextTemp != null && nodeNextTemp.Movement.IsRoute())
                {
                    node = nodeNext;
                    nodeNext = nodeNextTemp;
                }
            }

            // The neighbour is classified as in GetRouteCenterLinePoint. Where a segment is open,
            // the derived point closes that segment instead of moving the returned end.
            if (nodeNext.IsBoxNode() == false)
            {
                if ((fEntity = FindFacilityEntity(nodeNext.ID)) != null)
                {
                    if (fEntity.IsMachine())
                    {
                        // マシンの時
                        if (node.IsRoute() == false)
                        {
                            short portNo = (short)nodeNext.GetPortNo(node);
                            ChainedItem chainedItem = fEntity.GetChainedItem(portNo);
                            if (chainedItem != null)
                            {
                                Point basePoint = fEntity.Vector;
                                Point point2 = fEntity.GetChainedItem(portNo).Point + basePoint;
                                Line line = new Line(fEntity.GetChainedItem(portNo).Point, point2);
                                point = line.Project(chainedItem.Point);
                            }
                        }
                    }
                    else if (fEntity.IsRoute())
                    {
                        // 前のノードのルートの芯片を取得
                        Point basePoint2 = fEntity.Vector;
                        Point point2 = fEntity.GetChainedItem(1).Point + basePoint2;
                        Line centerLine2 = new Line(fEntity.GetChainedItem(1).Point, point2);

                        Point basePoint3 = this.Vector;
                        Point point3 = GetChainedItem(2).Point + basePoint3;
                        Line centerLine3 = new Line(GetChainedItem(1).Point, point3);

                        Line newCenterLine = new Line();
                        // If the cross point is found while a segment is open, it becomes that
                        // segment's end and the returned point is left as is.
                        if (centerLine3.GetCrossPoint(centerLine2, ref newCenterLine))
                        {
                            if (newLineStart)
                            {
                                newLine.E = newCenterLine.S;
                            }
                            else
                            {
                                point = newCenterLine.S;
                            }
                        }
                    }
                    else
                    {
                        // A rect duct meeting an S-curve, S-curve2 or dodge beam emits that
                        // neighbour's chain of center lines directly. It returns this entity's
                        // facing port point, or the chip origin, without any T16 split. If that
                        // chain cannot be built, an exception is thrown.
                        if (IsRectDuct())
                        {
                            if ( fEntity.IsScurve() || fEntity.IsScurve2() || fEntity.IsDodgeBeam() )
                            {
                                // タイコ、Ｓ管同士、タイコ、梁巻きと接続する際はタイコ、Ｓ管、梁巻きの芯々を返す。。
                                if (GetRouteCenterLinePointWithT16ForRecutDuctNextSCurveOrSCurve2OrDodgeBeam(baseVector, nodeNext, ref centerLines, ref t16Lines))
                                {
                                    if (node.Movement.IsChip())
                                    {
                                        point = node.Movement.OrignPoint;
                                    }
                                    else
                                    {
                                        short portNo2 = (short)node.GetPortNo(nodeNext);
                                        point = GetChainedItem(portNo2).Point;
                                    }

                                    // タイコ、Ｓ管同士、タイコ、梁巻きとの接続の場合はT16-T18で区切る判定をしない
                                    return point;
                                }
                                else
                                {
                                    throw new Exception("[GetRouteCenterLinePointWithT16]S管,タイコ,梁巻きと接続する角ダクトの芯々の取得ができません");  
                                }
                            }
                        }

                        // コネクトラインの時は、看板マジック座標で対応&T16-T18対応
                        if (fEntity.IsConnectingDuct() == false)
                            point = GetRouteCenterLinePointWithT16ForOthers(point, baseVector, linePro, node, nodeNext, fEntity, ref beforeT16, ref newLineStart, ref newLine, ref centerLines, ref t16Lines);
                    }
                }
            }

            // A segment still open here is projected onto linePro, oriented against baseVector and
            // filed under the current beforeT16 state.
            if (newLineStart)
            {
                // T16-T18の線を別のリストに格納
                newLine.S = linePro.Project(newLine.S);
                newLine.E = linePro.Project(newLine.E);
                Point vector5 = newLine.Vector;
                if (Point.Valvavan(baseVector, vector5) < 0)
                    newLine.Swap();

                if (beforeT16)
                    t16Lines.Add(newLine);
                else
                    centerLines.Add(newLine);
            }

            return point;
        }

        /// <summary>
        /// 角ダクト～S管,タイコの場合の芯々を求める
        /// </summary>
        /// <param name="baseVector"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool GetRouteCenterLinePointWithT16ForRecutDuctNextSCurveOrSCurve2OrDodgeBeam(Point baseVector, ContainerNode node, ref List<Line> centerLines, ref List<Line> t16Lines)
        {
            // 芯点を取得する
            PointArray centerLinesPoints = this.GetAggregateCenterLinesPointsForNextScurveScurve2DodgeBeam(node);
            // Turns the neighbour's aggregate center points into consecutive segments, so n points
            // give n-1 lines; for example A, B, C give A-B and B-C. Each segment is oriented
            // against baseVector, and all go to t16Lines or centerLines by the neighbour's T16. An
            // empty point set returns false, which the caller turns into an exception.
            if (centerLinesPoints.Count == 0)
                return false;

            // 芯線を作成する
            List<Line> lines = new List<Line>();

            for (int i = 0; i < centerLinesPoints.Count; ++i)
            {
                if (i != 0)
                {
                    Line centerLine = new Line(centerLinesPoints[i - 1], centerLinesPoints[i]);
                    Point vector5 = centerLine.Vector;
                    if (Point.Valvavan(baseVector, vector5) < 0)
                        centerLine.Swap();
                    lines.Add(centerLine);
                }
            }

            // T16-T18の線を別のリストに格納
            if (this.FindFacilityEntity(node.ID).T16)
                t16Lines.AddRange(lines);
            else
                centerLines.AddRange(lines);


            return true;
        }

        /// <summary>
        /// その他の材料と接続する場合の芯片を求める
        /// </summary>
        /// <param name="point"></param>
        /// <param name="node"></param>
        /// <param name="nodeNext"></param>
        /// <returns></returns>
        private Point GetRouteCenterLinePointWithT16ForOthers(Point point, Point baseVector, Line linePro, ContainerNode node, ContainerNode nodeNext,
                                                              FacilityEntity fEntity, ref bool beforeT16, ref bool newLineStart, ref Line newLine,
                                                              ref List<Line> centerLines, ref List<Line> t16Lines)
        {
            // If the neighbour does not use T16, or its T16 matches the current state, its
            // CenterLinePoint ends the open segment. When no segment is open, CenterLinePoint
            // becomes the returned point instead.
            Point point2 = point;

            if (fEntity.IsUseT16())
            {
                if (beforeT16 == fEntity.T16)
                {
                    if (newLineStart)
                    {
                        newLine.E = fEntity.CenterLinePoint;
                    }
                    else
                    {
                        point2 = fEntity.CenterLinePoint;
                    }
                }
                else
                {
                    // T16-T18切り替わりの処理
                    Point centerLinePoint = new Point();
                    // On a T16 change, the boundary is the chip origin, the neighbour's facing
                    // port point, or its BasePoint when that port has no chained item. An open
                    // segment is closed at the boundary, projected, oriented and filed under the
                    // old state. Then the state flips and a new segment from the boundary to the
                    // neighbour's CenterLinePoint opens for the caller to flush. With no open
                    // segment, the boundary becomes the returned point.
                    if (node.Movement.IsChip())
                    {
                        centerLinePoint = node.Movement.OrignPoint;
                    }
                    else
                    {
                        short portNo = (short)nodeNext.GetPortNo(node);
                        if (fEntity.GetChainedItem(portNo) != null)
                            centerLinePoint = fEntity.GetChainedItem(portNo).Point;
                        else
                            centerLinePoint = fEntity.BasePoint;
                    }

                    if (newLineStart)
                    {
                        newLine.E = centerLinePoint;
                    }
                    else
                    {
                        point2 = centerLinePoint;
                    }

                    if (newLineStart)
                    {
                        // T16-T18の線を別のリストに格納
                        newLine.S = linePro.Project(newLine.S);
                        newLine.E = linePro.Project(newLine.E);
                        Point vector5 = newLine.Vector;
                        if (Point.Valvavan(baseVector, vector5) < 0)
                            newLine.Swap();

                        if (beforeT16)
                            t16Lines.Add(newLine);
                        else
                            centerLines.Add(newLine);
                    }

                    // 次の線を作成
                    // 始点用のラインを作成
                    beforeT16 = beforeT16 == false;
                    newLineStart = true;
                    newLine.S = centerLinePoint;
                    newLine.E = fEntity.CenterLinePoint;
                }
            }
            else
            {
                if (newLineStart)
                {
                    newLine.E = fEntity.CenterLinePoint;
                }
                else
                {
                    point2 = fEntity.CenterLinePoint;
                }
            }

            return point2;
        }


        /// <summary>
        /// タイコ、S管同士接続時の次の芯片集合を返す
        /// </summary>
        /// <param name="scurveScurve2DodgeBeamNode"></param>
        /// <returns></returns>
        public virtual PointArray GetAggregateCenterLinesPointsForNextScurveScurve2DodgeBeam(ContainerNode scurveScurve2DodgeBeamNode)
        {
            // The base implementation returns an empty set, which makes the rect-duct case in
            // GetRouteCenterLinePointWithT16 throw unless an override supplies points.
            PointArray centerLines = new PointArray();
            return centerLines;
        }


        /// <summary>
        /// Reads the insert length for chain numbers 1 to 20 from the part's properties, first with
        /// the ConnectLength key suffixed by ChainNumbers[chainNo - 1]. Out-of-range numbers, a
        /// null part or empty values give 0.0.
        /// </summary>
        public static double GetInsertLength(short chainNo, PartsItem partsItem)
        {
            if (0 < chainNo && chainNo <= 20 && partsItem != null)
            {
                string value;

                // ・コネクト種別＋番号
                value = partsItem.GetPropertyValue(FacilityEntity.ConnectLength + ChainNumbers[chainNo - 1]);

                // The numbered key takes precedence, and the plain ConnectLength key serves as a
                // default shared by all chains.
                if (string.IsNullOrEmpty(value))
                    // ・コネクト種別
                    value = partsItem.GetPropertyValue(FacilityEntity.ConnectLength);

                if (!string.IsNullOrEmpty(value))
                    return StringConvert.ToDouble(value);

                return 0.0;
            }

            return 0.0;
        }


        /// <summary>
        /// Computes the insert length contributed by neiborNode as seen from beforeNode. Null
        /// nodes, a neighbour with ID 0, no facing port or an unresolved entity all give 0.0.
        /// </summary>
        protected double GetInsertLength(ContainerNode myNode, ContainerNode beforeNode, ContainerNode neiborNode)
        {
            FacilityEntity fEntity;
            double length;
            short otherPortNo;
            string value = null;
            int otherNo;

            if (myNode != null)
            {
                if (neiborNode != null && neiborNode.ID != 0u)
                {
                    otherNo = neiborNode.GetPortNo(beforeNode);
                    if (otherNo > 0)
                    {
                        fEntity = this.FindEntity(neiborNode.ID) as FacilityEntity;
                        if (fEntity != null)
                        {
                            // length starts at 0.0, so for a route neighbour the result is just
                            // that route's GetInsertLength(int) at the facing port.
                            length = 0.0;

                            // マシンの時
                            if (fEntity.IsRoute() == false)
                            {
                                otherPortNo = (short)otherNo;
                                if (fEntity.GetChainedItem(otherPortNo) != null)
                                {
                                    // The settings table is keyed by both parts folder ids, the
                                    // connect and insert type names and size Value1. When it has
                                    // no entry, the neighbour part's own properties for that port
                                    // are read instead.
                                    if (!Application.PipeInsertLengthSettings.GetInsertLength(fEntity.PartsFolderFullID, this.PartsFolderFullID, fEntity.GetChainedItem(otherPortNo).ConnectTypeName + "(" + fEntity.GetChainedItem(otherPortNo).InsertTypeName + ")", fEntity.GetChainedItem(otherPortNo).Size.Value1, ref length))
                                        length = GetInsertLength(otherPortNo, fEntity.GetPartsItem());

                                    // ルーズ対応追加↓
                                    // ルーズ図形の時
                                    Joint joint = fEntity as Joint;
                                    if (joint != null)
                                    {
                                        // 差込み代からルーズ図形の補正値を差し引く
                                        if (Application.Settings.GetBoolean("StaticSettings.Facility.LooseFlangeConstantThickness", true))
                                            length = length - joint.GetLooseFlangeCorrectionFactor();
                                    }
                                    // ルーズ対応追加↑

                                    if (fEntity.GetChainedItem(otherPortNo).InsertTypeName == "オス")
                                        length = length * -1;

                                    // 貫通の時は、その先の接続点までの長さ分足す
                                    value = null;
                                    // An 'オス' port has already made the length negative. If the
                                    // part data for '貫通' plus the port's chain number is 'あり', the
                                    // insert length one node further out is added recursively,
                                    // measured from the neighbour. Example: -20 here plus 15
                                    // beyond gives -5.
                                    if (otherNo < 20 && fEntity.GetPartsSystemData("貫通" + ChainNumbers[otherNo - 1], ref value))
                                    {
                                        if (value == "あり")
                                        {
                                            ContainerNode nextNode = neiborNode.GetNodeToBranchingNodeOfOtherNodeSide(beforeNode);
                                            if (nextNode != null)
                                                length = this.GetInsertLength(myNode, neiborNode, nextNode) + length;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // ルートの時
                                length = fEntity.GetInsertLength(otherNo) + length;
                            }

                            return length;
                        }
                    }
                }
            }
            return 0.0;
        }


        /// <summary>
        /// 【仕様】差込み量の算出
        /// </summary>
        /// <param name="myPortNo"></param>
        /// <returns></returns>
        public double GetInsertLength(int myPortNo)
        {
            // Returns this route's insert length at port 1 or 2. The value comes from part data
            // '差込み代' with ChainNumbers[1] appended, else plain '差込み代', else 0.0. It is returned
            // only for an end whose pipe-end flag ('管端図形①' or '管端図形②') survives the adjustments
            // below. Non-routes and other port numbers give 0.0.
            double length;
            string value = null;
            bool isStart, isEnd;

            if (this.IsRoute())
            {
                ChainedItem chainedItem1, chainedItem2;
                chainedItem1 = GetChainedItem(1);
                chainedItem2 = GetChainedItem(2);

                if (chainedItem1 != null && chainedItem2 != null)
                {
                    length = 0.0;

                    // 差込み代を求める
                    value = null;
                    if (GetPartsSystemData("差込み代" + ChainNumbers[1], ref value))
                    {
                        length = StringConvert.ToDouble(value);
                    }
                    else
                    {
                        if (GetPartsSystemData("差込み代", ref value))
                            length = StringConvert.ToDouble(value);
                        else
                            return 0.0;
                    }

                    // A zero or negative length skips every end check and returns 0.0.
                    if (length > 0.0)
                    {
                        isStart = false;
                        isEnd = false;

                        if (GetPartsSystemData("管端図形①", ref value))
                            isStart = StringConvert.ToBoolean(value);

                        if (GetPartsSystemData("管端図形②", ref value))
                            isEnd = StringConvert.ToBoolean(value);

                        // Insert types only override the flags when the two ends differ: 'オス'
                        // clears an end and 'メス' sets it. If both ends then agree, one is flipped
                        // so only one end keeps the length. Example: start true, end false, both
                        // items 'メス' gives both true, then start is cleared, so only port 2
                        // returns the length.
                        if (isStart != isEnd)
                        {
                            isStart = chainedItem1.InsertTypeName == "オス" ? false : isStart;
                            isEnd = chainedItem2.InsertTypeName == "オス" ? false : isEnd;
                            isStart = chainedItem1.InsertTypeName == "メス" ? true : isStart;
                            isEnd = chainedItem2.InsertTypeName == "メス" ? true : isEnd;
                            if (isStart == isEnd)
                            {
                                if (isStart == true)
                                {
                                    // メスがメスに接続する
                                    // 挿し込み代を無効に
                                    if (chainedItem2.InsertTypeName == "メス")
                                        isStart = false;
                                    else
                                        isEnd = false;
                                }
                                else
                                {
                                    // オスがオスに接続している
                                    if (chainedItem1.InsertTypeName == "オス")
                                        isEnd = true;
                                    else
                                        isStart = true;
                                }
                            }
                        }

                        // Separate-point connect types clear their end unless ConnectEnd is set,
                        // overriding the earlier steps.
                        if (chainedItem1.IsSeparatePointConnectType())
                        {
                            isStart = chainedItem1.ConnectEnd == false ? false : isStart;
                        }

                        if (chainedItem2.IsSeparatePointConnectType())
                        {
                            isEnd = chainedItem2.ConnectEnd == false ? false : isEnd;
                        }

                        // Port 1 uses the start flag and port 2 the end flag.
                        if (myPortNo == 1)
                        {
                            if (isStart)
                                return length;
                        }
                        else if (myPortNo == 2 && isEnd)
                        {
                            return length;
                        }
                    }
                }
            }

            return 0.0;
        }


        /// <summary>
        /// 【仕様】差込み量の算出
        /// </summary>
        /// <param name="myNode"></param>
        /// <param name="neiborNode"></param>
        /// <returns></returns>
        public double GetInsertLength(ContainerNode myNode, ContainerNode neiborNode)
        {
            // Works like the three-node overload for a direct neighbour, but with no route or
            // machine split, no sign change for 'オス' and no pass-through walk. An unresolved port
            // or entity gives 0.0.
            if (myNode != null)
            {
                if (neiborNode != null && neiborNode.ID != 0u)
                {
                    FacilityEntity fEntity;
                    short otherPortNo;
                    double length;

                    int otherNo = neiborNode.GetPortNo(myNode);
                    if (otherNo > 0)
                    {
                        fEntity = this.FindEntity(neiborNode.ID) as FacilityEntity;
                        if (fEntity != null)
                        {
                            otherPortNo = (short)otherNo;
                            if (fEntity.GetChainedItem(otherPortNo) != null)
                            {
                                length = 0.0;
                                if (!Application.PipeInsertLengthSettings.GetInsertLength(fEntity.PartsFolderFullID, this.PartsFolderFullID, fEntity.GetChainedItem(otherPortNo).ConnectTypeName + "(" + fEntity.GetChainedItem(otherPortNo).InsertTypeName + ")", fEntity.GetChainedItem(otherPortNo).Size.Value1, ref length))
                                    length = GetInsertLength(otherPortNo, fEntity.GetPartsItem());

                                // ルーズ対応追加↓
                                // ルーズ図形の時
                                Joint joint = fEntity as Joint;
                                if (joint != null)
                                {
                                    // 差込み代からルーズ図形の補正値を差し引く
                                    if (Application.Settings.GetBoolean("StaticSettings.Facility.LooseFlangeConstantThickness", true))
                                        length = length - joint.GetLooseFlangeCorrectionFactor();
                                }
                                // ルーズ対応追加↑

                                return length;
                            }
                        }
                    }
                }
            }
            return 0.0;
        }

        /// <summary>
        /// Decides whether a tracker is created at port no, and only routes qualify. Ports with
        /// ConnectEnd set never get one, and extended ports always do. Otherwise the main node on
        /// that side must be a junction whose entity is a design symbol and reports a negative port
        /// number toward this node. Port 2 looks at the branch side, and every other number at the
        /// parent side.
        /// </summary>
        public bool IsCreatePipingTracker(int no)
        {
            if (IsRoute() == false)
                return false;

            ChainedItem chainedItem = GetChainedItem((short)no);
            if (chainedItem != null)
            {
                // 挿し込みコネクトの場合は、作成しない。
                if (chainedItem.ConnectEnd == true)
                    return false;

                if (chainedItem.IsExtend())
                {
                    return true;
                }

                ContainerNode containerNode = GetContainerNode();
                if (containerNode != null)
                {
                    // チェックしているポートに繋がっているノードのメイン側を取得
                    ContainerNode nodeNext;
                    if (no == 1)
                        nodeNext = containerNode.GetMainNodeOfParentSide();
                    else if (no == 2)
                        nodeNext = containerNode.GetMainNodeOfBranchSide();
                    else
                        nodeNext = containerNode.GetMainNodeOfParentSide();

                    // A junction main node that does not resolve to a FacilityEntity gives false.
                    if (nodeNext != null && nodeNext.Movement.IsJunction())
                    {
                        FacilityEntity fEntity = this.FindEntity(nodeNext.ID) as FacilityEntity;
                        if (fEntity != null)
                        {
                            if (nodeNext.GetMainNodePortNoOfNodeSide(containerNode) < 0 &&
                                fEntity.IsDesignSymbol() == true)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
