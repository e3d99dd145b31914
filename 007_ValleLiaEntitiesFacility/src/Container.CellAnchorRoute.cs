/*
 * Chooses, for a cell in the container's node tree, the non-vertical route that serves as its
 * anchor, and the XY point where anchoring starts; it also answers several other route queries.
 * GetCellAnchorRoute picks the parts-cell or free-size variant by cell kind. Both variants append
 * matching routes and their chained items in pairs to caller-owned lists and return an index into
 * those lists, with -1 and 100 as special results. The free-size variant takes its starting route
 * from GetCellEdgeMoveNode, which callers can also use directly. The other methods find the route
 * nearest a point in a plane, combine hidden-viewport IDs across connected slots, replace a parts
 * ID's sheet ID with the one from a subset's first joint, build rotation matrices that align a
 * fitting's chained-item vectors with a route, and list the module IDs in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備コンテナクラスを表したクラスです。
    /// </summary>
    /// <remarks>
    /// コンテナは主に、設置するオブジェクトを示す機器部と接続関係を作る配管部のツリーで構成されています。
    /// </remarks>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 指定した機器形状のアンカー経路検索
        /// </summary>
        /// <param name="partsCellNode">機器形状ノード</param>
        /// <param name="partsCellEntity">機器形状オブジェクト</param>
        /// <param name="deleteNodes">除外するルートエンティティ</param>
        /// <param name="tiltnodes">傾斜ルートエンティティ</param>
        /// <param name="edgeItems">傾斜ルートエンティティに接続する接続機器エンティティ</param>
        /// <param name="crossPointXY">傾斜ルート境界線交点点</param>
        public int GetPartsCellAnchorRoute(ContainerNode partsCellNode, FacilityEntity partsCellEntity, ContainerNodeCollection deleteNodes, List<ContainerNode> tiltnodes, List<ChainedItem> edgeItems, ref Point crossPointXY)
        {
            // Result index into tiltnodes. It stays -1 until an outbound port 1 on a non-vertical
            // route sets it, or becomes 100 when port 1 flows out but has no such route. Indexes
            // also count any entries tiltnodes already held when the method was called.
            int retval = -1;
            ContainerNode node;
            ChainedItem sitem;

            //正面のノードに傾斜ルート検索
            if (partsCellNode.Parent != null)
            {
                // The parent-side route is skipped when deleteNodes lists it; a null deleteNodes
                // excludes nothing.
                if (deleteNodes == null || deleteNodes.Contains(partsCellNode.Parent) == false)
                {
                    int portno = partsCellNode.GetPortNo(partsCellNode.Parent);
                    // The port number is narrowed to short. If no chained item sits on that port,
                    // the parent side adds nothing and cannot affect retval.
                    sitem = partsCellEntity.GetChainedItem((short)portno);
                    if (sitem != null)
                    {
                        node = partsCellNode.GetRouteNodeOfParentSide();
                        // Only existing non-vertical routes are collected. A vertical or missing
                        // route falls through to the port-1 check in the else branch.
                        if (node != null && !node.IsVerticalVector())
                        {
                            // The count is read before Add, so it equals the index the new entry
                            // is about to get, e.g. 0 for an empty list. An outbound port 1
                            // therefore marks its own route as the result.
                            if (sitem.No == 1 && sitem.Flow == ChainedItem.FlowDirection.OUT)
                                retval = tiltnodes.Count;
                            tiltnodes.Add(partsCellNode.Parent);
                            // The chained item's point and vector are overwritten from the route
                            // geometry. When the cell is on the route's parent side they become
                            // the line start and the forward vector; otherwise they become the
                            // line end and the negated vector. The stored vector therefore runs S
                            // toward E in the first case and E toward S in the second.
                            if (node.IsRouteParentSide(partsCellNode))
                            {
                                sitem.Point = node.Movement.GetLine().S;
                                sitem.Vector = node.Movement.Vector;
                            }
                            else
                            {
                                sitem.Point = node.Movement.GetLine().E;
                                sitem.Vector = -node.Movement.Vector;
                            }
                            // tiltnodes and edgeItems always grow together here, so index ix in
                            // one matches index ix in the other. The downward fallback loop below
                            // relies on this pairing.
                            edgeItems.Add(sitem);
                        }
                        else if (sitem.No == 1)
                        {
                            // 100 is a marker far outside normal list sizes: port 1 flows out but
                            // has no usable non-vertical route. An inbound port 1 leaves retval as
                            // it was.
                            retval = sitem.Flow == ChainedItem.FlowDirection.OUT ? 100 : retval;
                        }
                    }
                }
            }

            //側面のノードに傾斜ルート検索
            for (int ix = 0; ix < partsCellNode.BranchNodeCount; ix++)
            {
                // Branch slots go through the same steps as the parent side. Entries are therefore
                // ordered parent first, then branches by index, and a later outbound port 1
                // replaces an earlier result.
                if (deleteNodes == null || deleteNodes.Contains(partsCellNode.get_Branch(ix)) == false)
                {
                    int portno = partsCellNode.GetPortNo(partsCellNode.get_Branch(ix));
                    sitem = partsCellEntity.GetChainedItem((short)portno);
                    if (sitem != null)
                    {
                        node = partsCellNode.GetRouteNodeOfBranchSide(ix);
                        if (node != null && !node.IsVerticalVector())
                        {
                            if (sitem.No == 1 && sitem.Flow == ChainedItem.FlowDirection.OUT)
                                retval = tiltnodes.Count;
                            tiltnodes.Add(partsCellNode.get_Branch(ix));
                            if (node.IsRouteParentSide(partsCellNode))
                            {
                                sitem.Point = node.Movement.GetLine().S;
                                sitem.Vector = node.Movement.Vector;
                            }
                            else
                            {
                                sitem.Point = node.Movement.GetLine().E;
                                sitem.Vector = -node.Movement.Vector;
                            }
                            edgeItems.Add(sitem);
                        }
                        else if (sitem.No == 1)
                        {
                            retval = sitem.Flow == ChainedItem.FlowDirection.OUT ? 100 : retval;
                        }
                    }
                }
            }

            //接続配管がない場合、下りがあえば、それ
            for (int ix = 0; ix < tiltnodes.Count; ix++)
            {
                // Fallback when no port-1 rule set a result: take the first collected entry whose
                // stored vector points downward (Z below 0). Once retval is set, later entries no
                // longer match.
                if (retval < 0)
                {
                    if (edgeItems[ix].Vector.Z < 0.0)
                        retval = ix;
                }
            }

            // With no match at all, index 0 is used. A marker of 100 is left unchanged.
            retval = retval >= 0 ? retval : 0;

            // This block is skipped when tiltnodes is empty, or for 100 unless the list holds more
            // than 100 entries. In that case crossPointXY keeps the caller's value.
            if (retval < tiltnodes.Count)
            {
                int parallel = -1;
                int nonparallel = -1;
                node = tiltnodes[retval];
                Point vector;
                Point origin = partsCellNode.Movement.OrignPoint;
                Line line = node.Movement.GetLowerLine();
                Point pointA = line.ProjectXY(origin);
                // The default crossing point is the cell origin projected in XY onto the anchor
                // route's lower line.
                crossPointXY = pointA;
                for (int ix = 0; ix < tiltnodes.Count; ix++)
                {
                    // Every other collected route is compared with the anchor's direction and
                    // sorted into one parallel candidate and one non-parallel candidate. The first
                    // route of each kind is kept until another one replaces it.
                    if (ix != retval)
                    {
                        vector = node.Movement.Vector;
                        if (tiltnodes[ix].Movement.Vector.IsParallelXY(vector))
                        {
                            if (parallel < 0)
                                parallel = ix;
                            else
                            {
                                // Each parallel candidate is scored by projecting the anchor
                                // line's start in XY onto the candidate's lower line and measuring
                                // the XY distance back to that start. A smaller score replaces the
                                // current candidate, e.g. 150 against 300; a tie keeps the earlier
                                // route.
                                Line line2 = node.Movement.GetLine();
                                Line p   = node.Movement.GetLine();
                                Line line3 = tiltnodes[parallel].Movement.GetLowerLine();
                                Point source1 = line3.ProjectXY(p.S);
                                double currentDistance = source1.DistanceXY(line2.S);
                                Line line4 = node.Movement.GetLine();
                                Line inputLine = node.Movement.GetLine();
                                Line line5 = tiltnodes[ix].Movement.GetLowerLine();
                                Point source2 = line5.ProjectXY(inputLine.S);
                                double candidateDistance = source2.DistanceXY(line4.S);
                                if (currentDistance > candidateDistance)
                                    parallel = ix;
                            }
                        }
                        else if (nonparallel < 0)
                            nonparallel = ix;
                        else
                        {
                            // Non-parallel candidates are ranked by |valvavan| of XY unit vectors
                            // against the anchor. A smaller value means closer to perpendicular.
                            // For example, 0 at 90° beats 0.5 at 60°.
                            Point currentVector = tiltnodes[nonparallel].Movement.Vector;
                            Point point = currentVector.UnitVectorXY();
                            vector = node.Movement.Vector;
                            Point unitVector = vector.UnitVectorXY();
                            double currentValvavan = System.Math.Abs(unitVector.ComponentsOfVector(point));
                            Point inputVector = tiltnodes[ix].Movement.Vector;
                            Point vector1 = inputVector.UnitVectorXY();
                            vector = node.Movement.Vector;
                            Point unitVector1 = vector.UnitVectorXY();
                            double candidateValvavan = System.Math.Abs(unitVector1.ComponentsOfVector(vector1));
                            if (currentValvavan < candidateValvavan)
                                nonparallel = ix;
                        }
                    }
                }
                // When a non-parallel route was found, crossPointXY moves to the XY intersection
                // of its lower line with the anchor's lower line. If GetCrossPointXY reports no
                // intersection, the projected origin stays.
                if (nonparallel >= 0)
                {
                    Point point = new Point();
                    Line inputLine = tiltnodes[nonparallel].Movement.GetLowerLine();
                    Line line2 = node.Movement.GetLowerLine();
                    if (line2.GetCrossPointXY(inputLine, ref point))
                        crossPointXY = point;
                }

                // This boolean parameter defaults to false. When it is set, the returned index
                // changes from the anchor to the parallel candidate, or else to the non-parallel
                // one, or else stays as it is. crossPointXY, already computed from the anchor, is
                // not recomputed.
                string str = "SpotPartsHeightPanel.PartsCellBase.IsUpstreamSide";
                if (Parameters.GetBoolean(str, false))
                {
                    if (parallel >= 0)
                        retval = parallel;
                    else
                        retval = nonparallel >= 0 ? nonparallel : retval;
                }
            }

            // Keeps this container reachable by the garbage collector at least until this point.
            GC.KeepAlive(this);
            return retval;
        }

        /// <summary>
        /// 指定した機器形状のアンカー経路検索
        /// </summary>
        /// <param name="partsCellNode">機器形状ノード</param>
        /// <param name="partsCellEntity">機器形状オブジェクト</param>
        /// <param name="tiltnodes">傾斜ルートエンティティ</param>
        /// <param name="edgeItems">傾斜ルートエンティティに接続する接続機器エンティティ</param>
        /// <returns>検索した傾斜ルート番号</returns>
        public int GetPartsCellAnchorRoute(ContainerNode partsCellNode, FacilityEntity partsCellEntity, List<ContainerNode> tiltnodes, List<ChainedItem> edgeItems)
        {
            // Convenience overload: nothing is excluded, and the crossing point goes into a local
            // value that is then dropped.
            Point point = new Point();
            return GetPartsCellAnchorRoute(partsCellNode, partsCellEntity, (ContainerNodeCollection)null, tiltnodes, edgeItems, ref point);
        }

        /// <summary>
        /// 指定したフリーサイズ配管形状のアンカー経路検索
        /// </summary>
        /// <param name="partsCellNode">配管形状ノード</param>
        /// <param name="partsCellEntity">配管形状オブジェクト</param>
        /// <param name="deleteNodes">除外するルートエンティティ</param>
        /// <param name="tiltnodes">傾斜ルートエンティティ</param>
        /// <param name="edgeItems">傾斜ルートエンティティに接続する接続機器エンティティ</param>
        /// <param name="crossPointXY">傾斜ルート境界線交点点</param>
        public int GetFreeSizeCellAnchorRoute(ContainerNode partsCellNode, FacilityEntity partsCellEntity, ContainerNodeCollection deleteNodes, List<ContainerNode> tiltnodes, List<ChainedItem> edgeItems, ref Point crossPointXY)
        {
            // Stays -1 in three cases: GetCellEdgeMoveNode finds no route, the route is listed in
            // deleteNodes, or a non-vertical route has no chained item on its port.
            int retval = -1;
            ContainerNode node;
            ContainerNode crossNode;

            //接続配管のノードに傾斜ルート検索
            node = GetCellEdgeMoveNode(partsCellEntity);
            // The anchor route comes from GetCellEdgeMoveNode, not from the cell's parent or
            // branch slots directly.
            if (node != null)
            {
                //「除外するルートエンティティ」に無ければ傾斜ルート検索
                if (deleteNodes == null || deleteNodes.Contains(node) == false)
                {
                    // A non-vertical anchor is added as the first new entry. A vertical anchor
                    // sets 100 and adds nothing to the lists, but the crossing search below still
                    // runs against its lower line.
                    if (!node.IsVerticalVector())
                    {
                        int portno = partsCellNode.GetPortNo(node);
                        ChainedItem chained = partsCellEntity.GetChainedItem((short)portno);
                        if (chained == null)
                        {
                            GC.KeepAlive(this);
                            return retval;
                        }
                        else
                        {
                            // 0 matches the anchor's index only when tiltnodes starts empty.
                            retval = 0;
                            tiltnodes.Add(node);
                            edgeItems.Add(chained);

                            //アンカー検索始点座標（配管形状の原点をルートに投影した座標）
                            Point vectorCellCenter = partsCellNode.Movement.OrignPoint;
                            crossPointXY = node.Movement.GetLowerLine().ProjectXY(vectorCellCenter);
                        }
                    }
                    else
                    {
                        retval = 100;
                    }

                    //アンカー検索終点座標（接続ルートと交差するルートの交点）
                    crossNode = null;
                    // Every parent and branch slot is scanned through GetRouteNode. A slot whose
                    // route is the anchor itself, compared by reference, is ignored.
                    for (int j = 0; j < partsCellNode.ParentNodeCount + partsCellNode.BranchNodeCount; j++)
                    {
                        //比較中の水平ルートが、アンカー検索に使われた水平ルートか
                        ContainerNode compNode = partsCellNode.GetRouteNode(j);

                        if (!object.ReferenceEquals(compNode, node))
                        {
                            // Other non-vertical routes join the lists when they have a chained
                            // item. The else branch sets 100 whenever any other slot has a null or
                            // vertical route, even after a horizontal anchor produced 0.
                            if (compNode != null && !compNode.IsVerticalVector())
                            {
                                int n = partsCellNode.GetPortNo(compNode);
                                ChainedItem cc = partsCellEntity.GetChainedItem((short)n);
                                if (cc == null)
                                {
                                    // Routes with no chained item on their port are left out of
                                    // both lists and do not compete for crossNode.
                                    continue;
                                }
                                else
                                {
                                    // Every other qualifying route is appended whether or not it
                                    // is parallel to the anchor. Only non-parallel routes go on to
                                    // compete for crossNode.
                                    tiltnodes.Add(compNode);
                                    edgeItems.Add(cc);

                                    //比較中の水平ルートのベクトル方向と、アンカー検索に使われた水平ルートとそのベクトルが平行ならば比較しない。
                                    Point vec1 = node.Movement.Vector;
                                    Point vec2 = compNode.Movement.Vector;
                                    if (vec2.IsParallelXY(vec1))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        if (crossNode == null)
                                        {
                                            crossNode = compNode;
                                        }
                                        else
                                        {
                                            Point vec11 = crossNode.Movement.Vector;
                                            Point vUnitA1 = vec11.UnitVectorXY();
                                            Point vec22 = node.Movement.Vector;
                                            Point vUnitBA1 = vec22.UnitVectorXY();
                                            // Same perpendicularity ranking as for parts cells:
                                            // keep the route whose XY direction has the smaller
                                            // |valvavan| with the anchor.
                                            double dangle1 = System.Math.Abs(vUnitBA1.ComponentsOfVector(vUnitA1));

                                            Point vec21 = compNode.Movement.Vector;
                                            Point vUnitA2 = vec21.UnitVectorXY();
                                            Point vec12 = node.Movement.Vector;
                                            Point vUnitBA2 = vec12.UnitVectorXY();
                                            double dangle2 = System.Math.Abs(vUnitBA2.ComponentsOfVector(vUnitA2));
                                            if (dangle1 < dangle2)
                                                crossNode = compNode;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                retval = 100;
                            }
                        }
                    }
                    // crossPointXY moves to the XY intersection of the anchor's lower line with
                    // crossNode's lower line, when both exist. Otherwise it keeps the projected
                    // origin, or the caller's value when the anchor was vertical.
                    if (crossNode != null)
                    {
                        Point param1 = new Point();
                        Line param2 = crossNode.Movement.GetLowerLine();
                        Line lineToCheck = node.Movement.GetLowerLine();
                        if (lineToCheck.GetCrossPointXY(param2, ref param1))
                            crossPointXY = param1;
                    }
                }
            }

            GC.KeepAlive(this);
            return retval;
        }

        /// <summary>
        /// 機器形状
        /// </summary>
        public int GetCellAnchorRoute(ContainerNode partsCellNode, FacilityEntity partsCellEntity, ContainerNodeCollection deleteNodes, List<ContainerNode> tiltnodes, List<ChainedItem> edgeItems, ref Point crossPointXY)
        {
            // Parts cells are tested first. A cell that is neither kind gets -1, and the lists and
            // crossPointXY are left untouched.
            if (partsCellEntity.IsPipe_PartsCell() == true)
            {
                GC.KeepAlive(this);
                return GetPartsCellAnchorRoute(partsCellNode, partsCellEntity, deleteNodes, tiltnodes, edgeItems, ref crossPointXY);
            }
            else if (partsCellEntity.IsPipe_FreeSizeCell() == true)
            {
                GC.KeepAlive(this);
                return GetFreeSizeCellAnchorRoute(partsCellNode, partsCellEntity, deleteNodes, tiltnodes, edgeItems, ref crossPointXY);
            }
            return -1;
        }

        /// <summary>
        /// 指定したUCSで座標に最も近いルートを検索
        /// </summary>
        /// <param name="routeList">検索したいルート</param>
        /// <param name="planeNormal">平面の法線ベクトル</param>
        /// <param name="planeVector">平面の指標ベクトル</param>
        /// <param name="findPoint">検索したい座標</param>
        /// <param name="isVertical">検索するルートの方向</param>
        /// <param name="retFindRouteID">検索した配管ID</param>
        /// <param name="retMinLength">点から配管までの距離</param>
        /// <param name="retOnPoint">配管上の検索した点から垂線を下した交点</param>
        /// <param name="retJointID">配管の要素（ContainerNodeType.Joint)</param>
        public bool GetClosestPointRouteEntity(List<FacilityEntity> routeList, Point planeNormal, Point planeVector, Point findPoint, bool isVertical, ref uint retFindRouteID, ref double retMinLength, ref Point retOnPoint, ref uint retJointID)
        {
            // Best match within routeList. Starting dLen at 0 does no harm, because the first hit
            // is taken through the feFind null test.
            FacilityEntity feFind = null;
            Point OnPoint = new Point();
            double dLen = 0.0f;
            List<ContainerNode> nodeFind = null;
            uint jointID = 0;
            // findPoint and each foot point are mapped into the plane given by the normal and
            // reference vector. Distances are then measured in that plane's XY.
            Matrix tran = Matrix.ToPlane(planeNormal, planeVector);
            Point p = findPoint * tran;

            for (int j = 0; j < routeList.Count; j++)
            {
                ContainerNode node = GetNode(routeList[j].ID);
                // Only routes whose verticality matches isVertical are considered. Entries whose
                // ID has no node are skipped.
                if (node != null && isVertical == node.IsVerticalVector())
                {
                    Point FindPoint;

                    // Vertical routes use a full 3D projection onto the lower line. Horizontal
                    // routes use an XY projection, turned into an interpolation parameter and
                    // Lerped back onto the line, so the foot point keeps the line's own Z.
                    if (isVertical)
                    {
                        FindPoint = findPoint;
                        Line baseLine = node.Movement.GetLowerLine();
                        FindPoint = baseLine.Project(FindPoint);
                    }
                    else
                    {
                        FindPoint = new Point();
                        Line baseLine = node.Movement.GetLowerLine();
                        Point project = baseLine.ProjectXY(findPoint);
                        double dInter = baseLine.GetProjectInterpolaterXY(project);
                        FindPoint = baseLine.Lerp(dInter);
                    }

                    // A route counts only if the foot point lies on it or at one of its ends. A
                    // projection that lands beyond the route is dropped.
                    if (node.Movement.IsOnLine(FindPoint) || node.Movement.IsOnLowerPoint(FindPoint) || node.Movement.IsOnUpperPoint(FindPoint))
                    {
                        Point v = FindPoint * tran;

                        double dTemp = v.DistanceXY(p);

                        // The comparison is strict, so on equal distance the earlier route in
                        // routeList is kept.
                        if (feFind == null || (dLen > dTemp))
                        {
                            feFind = routeList[j];
                            dLen = dTemp;
                            OnPoint = FindPoint;
                        }
                    }
                }
            }

            if (feFind != null)
            {
                // The joint lookup runs only for routes with chained items on both ports 1 and 2,
                // using the segment between their points, and only when IsOnLineExclusionEdge is
                // false for the found point. Whichever end is nearer then selects which port
                // side's nodes are fetched.
                if (feFind.get_ChainedItem(1) != null &&
                    feFind.get_ChainedItem(2) != null)
                {
                    Line l = new Line(feFind.get_ChainedItem(1).Point, feFind.get_ChainedItem(2).Point);

                    if (!l.IsOnLineExclusionEdge(OnPoint))
                    {
                        ContainerNode n = GetNode(feFind.ID);

                        //配管端から検索した場合、始点と終点はどちらか?
                        if (l.S.Distance(OnPoint) < l.E.Distance(OnPoint))
                            nodeFind = n.GetNodesOfPortNoSide(1);
                        else
                            nodeFind = n.GetNodesOfPortNoSide(2);
                    }
                }

                if (nodeFind != null)
                {
                    if (nodeFind.Count > 1)
                    {
                        //固定エルボを踏んでいる場合のチェック
                        nodeFind.Reverse();
                        // After the reversal, every element except the last is scanned and the
                        // last nonzero ID wins. Example: [A(5), B(0), C(7)] reverses to [C, B, A];
                        // j runs over 0 and 1, so jointID becomes 7. A list of one node leaves
                        // jointID 0.
                        for (int j = 0; j < nodeFind.Count - 1; j++)
                        {
                            if (nodeFind[j].ID != 0)
                                jointID = nodeFind[j].ID;
                        }
                    }
                }

                // The ref outputs are compared with the values passed in, so repeated calls over
                // several route lists keep the nearest route overall. A retFindRouteID of 0 means
                // nothing has been found yet. The method returns true whether or not a route
                // matched.
                if (retFindRouteID==0 || retMinLength> dLen)
                {
                    retFindRouteID = feFind.ID;
                    retMinLength = dLen;
                    retOnPoint = OnPoint;
                    retJointID = jointID;
                }
            }
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// ノードの親と分岐分を含めてルートノードに接続している非表示機器IDを取得
        /// </summary>
        public List<uint> GetHideViewportIDs(ContainerNode node,ContainerNode beforRouteNode)
        {
            List<uint> ret = new List<uint>();

            if (node != null && !node.IsRoute())
            {
                // Only non-route nodes get an answer; a null node or a route node gets an empty
                // list. When FindFacilityEntity finds nothing, the IDs come from
                // GetRouteHideViewportIDs over the directly attached nodes (askRouteNode false),
                // keeping only IDs shared by all of them (hideAllID true).
                FacilityEntity fentity = this.FindFacilityEntity(node);

                //1) フリーサイズ配管の場合
                if (fentity != null)
                {
                    // A node backed by a facility entity returns its own hidden IDs gathered into
                    // a new list, and no neighbours are searched.
                    foreach (uint id in fentity.HideViewportIDs)
                        ret.Add(id);

                    GC.KeepAlive(this);

                    return ret;
                }

                //2) フリーサイズ配管以外の機器の場合
                return GetRouteHideViewportIDs(node, beforRouteNode, false, true);
            }

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// ルート「node」に接続している非表示機器IDを取得
        /// </summary>
        public List<uint> GetHideViewportIDs(ContainerNode node)
        {
            // Overload with no returned-from route, so no slot is skipped.
            return GetHideViewportIDs(node,null);
        }
        /// <summary>
        /// ルート「node」に接続している非表示機器IDを取得
        /// </summary>
        /// <param name="node">接続ノード</param>
        /// <param name="beforRouteNode">再帰検索されたルートらから戻って来る時のそのルート（戻ってきたルートの、隣は検索しない。）</param>
        /// <param name="askRouteNode">「node」のルート系を検索するなら　true　直接「node」を検索するなら　false</param>
        /// <param name="hideAllID">機器or配管の非表示IDをすべて取得したい（直線ルートはtrueにして実行）</param>
        public List<uint> GetRouteHideViewportIDs(ContainerNode node, ContainerNode beforRouteNode, bool askRouteNode,bool hideAllID)
        {
            if ( node != null && !node.IsRoute())
            {
                List<uint> ret = new List<uint>();

                // Slots are parents first, then branches. Slot 0 seeds the result; later slots
                // either intersect with it (hideAllID) or add to it without duplicates.
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    ContainerNode target;
                    // askRouteNode chooses between the route reached through slot i and the node
                    // attached directly to slot i.
                    if ( askRouteNode ) target = node.GetRouteNode(i);
                    else                target = node.get_Node(i);

                    if (target != null )
                    {
                        //戻ってきたルートではないか
                        if (beforRouteNode == null || !object.ReferenceEquals(beforRouteNode, node.GetRouteNode(i)) )
                        {
                            // The skip test always compares beforRouteNode with slot i's route
                            // node, even when target is the directly attached node.
                            List<uint> ids = new List<uint>();
                            FacilityEntity fent = this.FindFacilityEntity(target);
                            // Hidden IDs come from the target's facility entity when it has one.
                            // Otherwise ids stays an empty list.
                            if (fent != null)
                                ids = fent.HideViewportIDs;

                            //1) ルートの場合の非表示機器取得
                            if (target.IsRoute())
                            {
                                //機器向かいにフリーサイズ配管があるかもしれない為、フリーサイズ配管の始点座標が属している形状を取得
                                if ( ids == null || ids.Count==0)
                                {
                                    // フリーサイズ配管のアンカー
                                    if (fent == null) // ルート自身が配管 
                                    {
                                        // A route with no IDs of its own and no entity uses its
                                        // work hidden IDs.
                                        ids = target.GetWorkHideViewportIDs();
                                    }
                                    else
                                    {
                                        // A route that has an entity but no IDs uses the
                                        // hidden-area IDs at the point of the chained item on its
                                        // port facing node. If that port has no item, ids stays
                                        // empty.
                                        short port = (short)target.GetRouteNodePortNoOfNodeSide(node);
                                        if (fent.get_ChainedItem(port) != null)
                                        {
                                            ids = fent.GetHideAreaIDs(fent.get_ChainedItem(port).Point,true);
                                        }
                                    }
                                }
                            }

                            // リストを追加する
                            if (i == 0)
                            {
                                // If slot 0 is null or skipped, ret stays empty, and in
                                // intersection mode no later slot can add to it.
                                if ( ids != null && ids.Count > 0)
                                {
                                    foreach (uint id in ids)
                                        ret.Add(id);
                                }
                            }
                            else if (hideAllID)
                            {
                                // 接続ルートに共通する非表示機器だけを残す
                                for (int j = 0; j <ret.Count; j++)
                                {
                                    // Intersection in place. RemoveAt shifts later entries down,
                                    // so j steps back to recheck the same index. Example: ret
                                    // [3,5,8] with ids [5,8] removes 3 at j=0, rechecks index 0,
                                    // and ends as [5,8].
                                    if ( ids == null || !ids.Contains( ret[j]))
                                    {
                                        ret.RemoveAt( j );
                                        j += -1;
                                    }
                                }
                            }
                            else
                            { // 接続ルートの非表示機器を重複なく追加する
                                if (ids != null && ids.Count > 0)
                                {
                                    for (int j = 0; j < ids.Count; j++)
                                    {
                                        // Union mode appends only IDs not already present, in
                                        // first-seen order.
                                        if (!ret.Contains(ids[j]))
                                            ret.Add(ids[j]);
                                    }
                                }
                            }
                        }
                    }
                }

                GC.KeepAlive(this);

                return ret;
            }

            GC.KeepAlive(this);

            return new List<uint>();
        }

        /// <summary>
        /// 機器の始点一番下の高さにある分岐配管を取得する
        /// </summary>
        public ContainerNode GetCellEdgeMoveNode(FacilityEntity cellEntity, bool isPipeLength, ref bool rev, ref bool isVerticalRoute)
        {
            // A null entity, or an ID with no node, returns null before rev and isVerticalRoute
            // are reset. Those refs then keep the caller's values.
            if (cellEntity == null)
                return null;

            //機器ノードを取得する
            ContainerNode node = GetNode(cellEntity.ID);
            if (node == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            isVerticalRoute = false;
            rev = false;

            // For parts cells, the first OUT chained item in the order ChainedItems.Values yields
            // decides the result, and the method returns there even if the result is null. Cells
            // with no OUT item fall through to the parent and branch search below.
            if (cellEntity.IsPipe_PartsCell() == true)
            {
                //出口
                foreach (ChainedItem cc in cellEntity.ChainedItems.Values)
                {

                    //配管引き込み系の機器形状アンカー
                    if (cc != null && ChainedItem.FlowDirection.OUT == cc.Flow)
                    {
                        ContainerNode nodeResult = node.GetRouteNodeOfPortNoSide(cc.No);
                        if (nodeResult != null)
                        {
                            // A non-vertical route, or any route when isPipeLength is set, is
                            // returned as is. rev is set when the cell lies on that route's parent
                            // side.
                            if (nodeResult.IsVerticalVector() == false || isPipeLength)
                            {
                                if (nodeResult.IsRouteParentSide(node))
                                    rev = true;
                            }
                            else
                            {
                                //前のルートが垂直ではない配管
                                List<ContainerNode> startnodes = nodeResult.GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide(node);
                                // For a vertical route, the nodes from
                                // GetNodes_StraightNodeToBranchingNodeOfOtherNodeSide are used.
                                // From the last of them, if it is not a route, the first attached
                                // non-vertical route outside that list is taken; rev is judged
                                // against that last node, and isVerticalRoute reports this detour.
                                // A null or empty list leaves the vertical route as the result.
                                if (startnodes != null)
                                {
                                    if (startnodes.Count > 0)
                                    {
                                        // nodeResult is cleared first, so when no horizontal route
                                        // is found the method returns null rather than the
                                        // vertical route.
                                        nodeResult = null;
                                        ContainerNode startnode = startnodes[startnodes.Count - 1];
                                        if (startnode.IsRoute() == false)
                                        {
                                            //配管始点系
                                            for (int i = 0; i < startnode.ParentNodeCount + startnode.BranchNodeCount; i++)
                                            {
                                                if (nodeResult != null)
                                                    break;

                                                //接続が水平ルートかどうか
                                                if ((!startnodes.Contains(startnode.GetRouteNode(i)))
                                                    && (startnode.GetRouteNode(i) != null)
                                                    && (startnode.GetRouteNode(i).IsVerticalVector() == false))
                                                    nodeResult = startnode.GetRouteNode(i);
                                            }
                                        }

                                        if (nodeResult != null)
                                        {
                                            if (nodeResult.IsRouteParentSide(startnode))
                                                rev = true;
                                            isVerticalRoute = true;
                                        }
                                    }
                                }
                            }
                        }

                        GC.KeepAlive(this);
                        return nodeResult;
                    }
                }
            }

            //parent側
            ContainerNode nodeHigh = node.Parent;
            // The parent counts only when it reports this node as its branch through IsBranch.
            if (nodeHigh != null)
            {
                if (nodeHigh.IsBranch(node) == false)
                {
                    nodeHigh = null;
                }
            }

            //branch側
            ContainerNode nodeLow = null;
            for (int i = 0; i < node.BranchNodeCount; i++)
            {
                ContainerNode sider = node.get_Branch(i);

                //下向きの分岐かどうか
                if (sider.IsBranch(node) == true)
                {
                    // Branches count when IsBranch(node) holds for them. Among those, the one
                    // whose line end has the lowest Z is kept, and ties keep the earlier branch.
                    if (nodeLow == null)
                    {
                        nodeLow = sider;
                    }
                    else
                    {
                        //終点が一番低いルートを選ぶ
                        Line slineLow = sider.Movement.GetLine();
                        Line slineHigh = nodeLow.Movement.GetLine();
                        if (slineLow.E.Z < slineHigh.E.Z)
                            nodeLow = sider;
                    }
                }
            }

            //parent側と下向きの分岐を判定
            if (nodeHigh == null)
            {
                if (nodeLow == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else
                    return nodeLow;
            }
            else
            {
                if (nodeLow == null)
                {
                    return nodeHigh;
                }
                else
                {
                    Line slineLow = nodeLow.Movement.GetLine();
                    Line slineHigh = nodeHigh.Movement.GetLine();
                    // Between the parent and the lowest branch, the lower line-end Z wins; equal Z
                    // picks the parent. Example: parent end at Z 3.0 and branch end at Z 2.5
                    // returns the branch.
                    if (slineLow.E.Z < slineHigh.E.Z)
                    {
                        GC.KeepAlive(this);
                        return nodeLow;
                    }
                    else
                        return nodeHigh;
                }
            }
        }

        /// <summary>
        /// 機器の始点一番下の高さにある分岐配管を取得する
        /// </summary>
        public ContainerNode GetCellEdgeMoveNode(FacilityEntity cellEntity)
        {
            // Convenience overload: isPipeLength is false, and the rev and direction flags are
            // dropped.
            bool rev =  false;
            bool isVerticalRoute = false;
            return GetCellEdgeMoveNode(cellEntity, false, ref rev, ref isVerticalRoute);
        }

        /// <summary>
        /// パーツ構成器具拡張の配管棚受の配管に使用しているサブセットの原寸図IDを変更したパーツIDを作成する
        /// </summary>
        public Tools.PartsID GetPartsIDForChangeSubsetSheetID(FacilityEntity facilityEntity, PartsSubSet subset)
        {
            // A missing link anywhere along the chain returns null: the entity, its PartsID, the
            // subset, its joints, the joint group, or the group's first entry.
            if (facilityEntity != null)
                if (facilityEntity.PartsID != null)
                    if (subset != null)
                        if (subset.Joints != null && subset.Joints.Count > 0)
                        {
                            // 先頭継手の原寸図IDで変更する
                            ValleLia.Databases.PartsJointGroup modJoint = subset.Joints[0].GetJointGroup(true);
                            if (modJoint != null)
                            {
                                if (modJoint[0] != null)
                                {
                                    // The result is a Clone() of the entity's PartsID, with
                                    // SheetID taken from the first entry of the first joint's
                                    // group.
                                    Tools.PartsID newID = facilityEntity.PartsID.Clone();
                                    newID.SheetID = modJoint[0].SheetID;

                                    GC.KeepAlive(this);
                                    return newID;
                                }
                            }
                        }

            return null;
        }

        /// <summary>
        /// パーツ構成器具拡張の配管棚受の配管に使用しているサブセットの原寸図IDを変更したパーツIDを作成する
        /// </summary>
        public string GetPartsPathForChangeSubsetSheetID(string partsPath, PartsSubSet subset)
        {
            // The path is parsed into a PartsID. An empty parse, or any missing subset, joint or
            // group entry, returns the original path.
            Tools.PartsID partsID = new Tools.PartsID(partsPath);

            if (partsID.IsEmpty() == false)
                if (subset != null)
                    if (subset.Joints != null && subset.Joints.Count > 0)
                    {
                        // 先頭継手の原寸図IDで変更する
                        ValleLia.Databases.PartsJointGroup modJoint = subset.Joints[0].GetJointGroup(true);
                        if (modJoint != null)
                        {
                            if (modJoint[0] != null)
                            {
                                partsID.SheetID = modJoint[0].SheetID;

                                // When the parsed ID has no item part, the folder-level form is
                                // returned; otherwise the full ID is returned.
                                if (partsID.IsEmptyItemID())
                                {
                                    string s = partsID.FolderFullID;
                                    GC.KeepAlive(this);
                                    return s;
                                }
                                else
                                {
                                    string s = partsID.FullID;
                                    GC.KeepAlive(this);
                                    return s;
                                }
                            }
                        }
                    }

            GC.KeepAlive(this);
            return partsPath;
        }

        /// <summary>
        /// 機器と配管（配管要素のままでよいのか）が固定エルボのままで、回転されようとしている為、正しい方向の回転行列を取得する
        /// </summary>
        public Matrix GetRotateMatrixToRouteVector(ContainerNode node, FacilityEntity junctionEntity)
        {
            // dAngle starts at 360, meaning no match. Only a strictly smaller angle from some
            // route side replaces the identity. Ties keep the first route, and vertical route
            // sides, which come back with 360, can never win.
            Matrix ret = Matrix.Identity;
            double dAngle = 360;

            for (int ix = 0; ix < node.ParentNodeCount + node.BranchNodeCount; ix++)
            {
                ContainerNode rnode = node.GetRouteNode(ix);
                if (rnode != null)
                {
                    Point pntVecs = node.GetVectorOfRouteNodeSide(rnode);
                    Point pnttmp = Point.ZVector;
                    double tmpAng = 0;
                    Matrix mat = Matrix.Identity;

                    // Called with an identity matrix, the world Z axis and xy mode, so every
                    // comparison is done in plain XY.
                    Matrix rot = GetMatrixNearChainedItemToVector(junctionEntity, pntVecs, mat, pnttmp,true, ref tmpAng);

                    if (dAngle > tmpAng)
                    {
                        dAngle = tmpAng;
                        ret = rot;
                    }
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 機器の固定継手等の向きと配管の向きが固定エルボを挟んで、逆向きになっていたら向きを合わせる回転行列を返す。
        /// </summary>
        public Matrix GetRotateMatrixToRouteVector(FacilityEntity junctionEntity, Point routeVector, ValleLia.Drawing.Viewport viewport)
        {
            // Entities for which IsMoveByRoute is false always get the identity matrix.
            if (!junctionEntity.IsMoveByRoute())
            {
                GC.KeepAlive(this);
                return Matrix.Identity;
            }

            Matrix mat = viewport.TransformMatrix;

            // The axis is the viewport normal mapped through the viewport transform. Because xy is
            // false, the rotation comes from GetMatrixforChainedItem.
            Point zVec = viewport.Normal * mat;
            mat = viewport.TransformMatrix;
            double dAngleMin = 0;
            Matrix ret = GetMatrixNearChainedItemToVector(junctionEntity, routeVector, mat, zVec, false, ref dAngleMin);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 機器の固定継手等の向きとベクトルが固定エルボを挟んで、逆向きになっていたら向きを合わせる回転行列を返す。
        /// </summary>
        public Matrix GetMatrixNearChainedItemToVector(FacilityEntity fEntity, Point vector, Matrix mat, Point zVector, bool xy, ref double minAngle)
        {
            // minAngle also serves as an output: 360 means no usable chained item, 0 means an item
            // was already parallel.
            minAngle = 360;
            // In xy mode, a vector along the axis has no XY direction to align with, so the
            // identity is returned and minAngle stays 360.
            if (xy)
                if (zVector.IsParallel(vector))
                {
                    GC.KeepAlive(this);
                    return Matrix.Identity;
                }

            // The vector is mapped through mat and reduced to an XY unit vector before the items
            // are compared with it.
            Point v = vector * mat;
            v = v.UnitVectorXY();

            Point vRet = new Point(0, 0, 0);
            foreach (ChainedItem citem in fEntity.ChainedItems.Values)
            {
                // The parallel test uses the raw, untransformed vectors. Any item already parallel
                // ends the search at once with the identity and an angle of 0.
                if (vector.IsParallel(citem.Vector))
                {
                    minAngle = 0;
                    GC.KeepAlive(this);
                    return Matrix.Identity;
                }
                if (xy)
                    if (zVector.IsParallel(citem.Vector))
                        continue;

                Point pRout = citem.Vector * mat;
                pRout = pRout.UnitVectorXY();
                Point temp = Point.Cross(v, pRout);
                Point p = temp.UnitVector();
                // Only items whose normalized cross product with v is parallel to zVector are
                // compared. Items skipped here never affect minAngle or vRet.
                if (zVector.IsParallel(p))
                {
                    double dAngPlus = v.AngleXY(pRout);
                    Point p2 = -pRout;
                    double dAngMinus = v.AngleXY(p2);

                    // Each item is tried in both senses, and the nearer sense is kept together
                    // with its sign. Example: 150° to the item and 30° to its reverse records the
                    // negated item vector at 30°.
                    if (dAngPlus < dAngMinus)
                    {
                        if (dAngPlus < minAngle)
                        {
                            vRet = citem.Vector;
                            minAngle = dAngPlus;
                        }
                    }
                    else
                    {
                        if (dAngMinus < minAngle)
                        {
                            vRet = -citem.Vector;
                            minAngle = dAngMinus;
                        }
                    }
                }
            }

            if (minAngle < 360)
            {
                Matrix rot1;
                Matrix rot2;

                //入力ルートベクトルを固定継手等の向きに合わせる回転行列を返す。
                if (xy)
                {
                    Point p2 = vRet * mat;
                    p2 = p2.UnitVectorXY();

                    // Two rotations about zVector, by plus and minus the angle, are applied to the
                    // chosen direction, and each result is measured by its component along v. If
                    // both components are positive the larger one wins; if only the first is
                    // positive, rot1 wins; otherwise rot2 is returned, e.g. dComp1 0.9 and dComp2
                    // 0.2 picks rot1.
                    double dRotAngle = Point.Angle(v, p2);
                    rot1 = Matrix.RotationV(zVector, dRotAngle);
                    rot2 = Matrix.RotationV(zVector, -dRotAngle);

                    Point v1 = p2 * rot1;
                    Point vRotUnit1 = v1.UnitVectorXY();
                    double dComp1 = v.ComponentsOfVector(vRotUnit1);

                    Point v2 = p2 * rot2;
                    Point vRotUnit2 = v2.UnitVectorXY();
                    double dComp2 = v.ComponentsOfVector(vRotUnit2);

                    //入力ルートベクトルに近い向きで、回す大きさが小さい方を取得する
                    if (dComp1 > 0)
                    {
                        if (dComp2 > 0)
                        {
                            if (dComp1 > dComp2)
                            {
                                GC.KeepAlive(this);
                                return rot1;
                            }
                            else
                            {
                                return rot2;
                            }
                        }
                        else
                        {
                            return rot1;
                        }
                    }
                    else
                    {
                        return rot2;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return GetMatrixforChainedItem(vector, vRet);
                }
            }

            GC.KeepAlive(this);
            return Matrix.Identity;
        }

        /// <summary>
        /// 現在接続しているモジュール番号配列を取得する
        /// </summary>
        public List<uint> GetModuleIDs()
        {
            List<uint> lstIDs = new List<uint>();
            FacilityEntity entity;

            // IDs are collected in GetAllNodes order. Nodes with ID 0, nodes without an entity,
            // module ID 0 and repeated module IDs are skipped, so each nonzero module appears
            // once.
            foreach (ContainerNode node in this.GetAllNodes())
            {
                if (node.ID == 0)
                    continue;

                entity = this.FindFacilityEntity(node);
                if (entity == null)
                    continue;

                if (entity.ModuleID == 0)
                    continue;

                if (lstIDs.Contains(entity.ModuleID))
                    continue;

                lstIDs.Add(entity.ModuleID);
            }

            GC.KeepAlive(this);
            return lstIDs;
        }
    }
}
