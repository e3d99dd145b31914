/*
 * Adjusts a container's node network after an edit. It queues replacement elbow shapes and joint
 * parameters for two-way bends, and copies entity connection data into node work state. It lines
 * fittings up so their connection points meet without a step, and places fitting origins on the
 * crossing of the route lines around them. It then moves or trims route ends to match. Routes are
 * trimmed or moved at the end facing a given node: end 1 when that node is the route's parent, end
 * 2 otherwise. Results are recorded on the nodes as work paths, work parameters and work flags
 * such as RemakeShape, RemakePoint and RemakeUnconditional.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Text;

namespace ValleLia.Entities.Facility
{

    /// <summary>
    /// 配線パレットの製品用のクラスを表します。
    /// </summary>
    public partial class Container : SystemEntity, ValleLia.Entities.IMove, ValleLia.Entities.IFireCompartmentRoute
    {
        /// <summary>
        /// Queues a replacement elbow shape for a bend node that has exactly two connections and is
        /// not a wedge node. The shape string comes from a settings key chosen by whether the node
        /// is flat and whether its shape type starts with "L-90" or only "L". GetTypeChangePath
        /// splits that string into shape type, parts path and joint parameters. When commandChack
        /// is true, nothing is done while the current command is Cmd.Facility.PipingCreate.
        /// </summary>
        private void SetElTypeChangePath(ContainerNode pathnode,PartsID chackPartsFullID,bool commandChack)
        {
            if (pathnode != null && pathnode.ParentNodeCount + pathnode.BranchNodeCount == 2 && !pathnode.IsWedgeNode())
            {
                if((!commandChack || !IsEqualCommandName("Cmd.Facility.PipingCreate")))
                {
                    bool r = false;
                    // Path and type start empty, so a shape type matching neither prefix leaves r
                    // false and nothing is queued.
                    string shapePath = "";
                    string shapeType = "";
                    SettingsProvider ductJointData = null;

                    if (this.IsFlatNode(pathnode))
                    {
                        // "L-90" is tested before "L" because every "L-90" type also starts with
                        // "L".
                        if (pathnode.ShapeType.StartsWith("L-90"))
                        {
                            r = this.GetTypeChangePath(Application.Settings.GetString("StaticSettings.ElectricType_L-90", ""), ref shapeType, ref shapePath, ref ductJointData);
                        }
                        else if (pathnode.ShapeType.StartsWith("L"))
                        {
                            r = this.GetTypeChangePath(Application.Settings.GetString("StaticSettings.ElectricType_L", ""), ref shapeType, ref shapePath, ref ductJointData);
                        }
                    }
                    else if (pathnode.ShapeType.StartsWith("L-90"))
                    {
                        // For non-flat nodes the setting falls back to "L|" followed by the elbow
                        // folder ID of the electric rack fittings. An unset vertical key therefore
                        // still yields a type and a path.
                        r = this.GetTypeChangePath(Application.Settings.GetString("StaticSettings.ElectricType_L-90.Vertical", "L|" + PartsID.GetElRackFittingElbowFolderPartsID().FolderFullID), ref shapeType, ref shapePath, ref ductJointData);
                    }
                    else if (pathnode.ShapeType.StartsWith("L"))
                    {
                        r = this.GetTypeChangePath(Application.Settings.GetString("StaticSettings.ElectricType_L.Vertical", "L|" + PartsID.GetElRackFittingElbowFolderPartsID().FolderFullID), ref shapeType, ref shapePath, ref ductJointData);
                    }

                    // With a parts ID to compare, no shape is queued. The method returns when the
                    // ID does not start with the computed path; otherwise it clears path and type,
                    // so SetTypeChangePath applies only the joint parameters. An empty computed
                    // path is a prefix of every ID, so it always reaches the clearing step.
                    if (chackPartsFullID != null && !chackPartsFullID.IsEmpty())
                    {
                        if (!chackPartsFullID.FullID.StartsWith(shapePath))
                        {
                            return;
                        }
                        shapePath = "";
                        shapeType = "";
                    }

                    if (r)
                    {
                        // For electric rack subsets the path keeps its folder but takes the sheet
                        // ID of the subset's first joint folder, so the new elbow shares the sheet
                        // of the existing joints.
                        PartsSubSet partsSubSetNode=this.FindPartsSubSet(pathnode.PartsSubSetID);

                        if(partsSubSetNode != null && partsSubSetNode.IsElRack())
                        {
                            PartsID jointPartsFullID = new PartsID(partsSubSetNode.GetJointFolderFullID(0));

                            if (jointPartsFullID != null && !jointPartsFullID.IsEmpty())
                            {
                                PartsID newPartsFullID = new PartsID(shapePath);

                                if (newPartsFullID != null && !newPartsFullID.IsEmpty())
                                {
                                    newPartsFullID.SheetID = jointPartsFullID.SheetID;
                                    shapePath = newPartsFullID.FolderFullID;
                                }
                            }
                        }

                        this.SetTypeChangePath(pathnode, shapeType, shapePath, ductJointData);
                    }
                }
            }
        }

        private void SetElTypeChangePath(ContainerNode pathnode)
        {
            // No parts ID to compare against: the elbow path is always queued.
            this.SetElTypeChangePath(pathnode, null, true);
        }

        /// <summary>
        /// Keeps the command check on. With a non-empty parts ID only joint parameters can be
        /// queued: a path that is not a prefix of the ID ends the call, and one that is gets
        /// cleared.
        /// </summary>
        private void SetElTypeChangePath(ContainerNode pathnode, PartsID chackPartsFullID)
        {
            this.SetElTypeChangePath(pathnode, chackPartsFullID, true);
        }

        /// <summary>
        /// Records the queued change on the node. A non-empty path first has its language switched
        /// to that of the subset's first joint. It then replaces the node's work path and shape
        /// type, and RemakeShape is assigned through Flag rather than ORed in. Joint parameters are
        /// added with FlagOr as RemakePoint. An empty path leaves the shape data untouched, and
        /// null or empty parameters leave the point data untouched.
        /// </summary>
        private void SetTypeChangePath(ContainerNode pathnode, string shapeType, string shapePath, SettingsProvider ductJointData)
        {
            if (pathnode != null)
            {
                if (!string.IsNullOrEmpty(shapePath))
                {
                    {//部品構成で言語の変更
                        PartsID partsid = new PartsID(shapePath);

                        if (this.FindEntity(pathnode.PartsSubSetID) is PartsSubSet partsSubSetNode && partsSubSetNode.Joints.Count > 0 &&
                            (partsid != null && !partsid.IsEmpty()))
                        {
                            partsid = PartsIDToLanguage(partsid, partsSubSetNode.Joints[0].Language);
                            shapePath = partsid.FolderFullID;
                        }
                    }
                    pathnode.Flag = ContainerNode.WorkFlag.RemakeShape;
                    if (pathnode.WorkPath != null)
                    {
                        pathnode.WorkPath.Clear();
                    }
                    pathnode.SetWorkPath(shapePath);
                    if (pathnode.WorkShapeType != null)
                    {
                        pathnode.WorkShapeType.Clear();
                    }
                    pathnode.SetWorkShapeType(shapeType);
                }
                if (ductJointData != null && ductJointData.Count > 0)
                {
                    pathnode.FlagOr = ContainerNode.WorkFlag.RemakePoint;
                    pathnode.WorkDuctParameter = ductJointData;
                }

                // GC.KeepAlive(this) only keeps this container reachable up to this call and does
                // not touch node data. The same call closes most branches of the methods here.
                GC.KeepAlive(this);
            }

        }

        /// <summary>
        /// Applies the single-node overload to each node. A null or empty list does nothing.
        /// </summary>
        private void SetWorkChainedItems(List<ContainerNode> nodelist)
        {
            if(nodelist != null && nodelist.Count > 0)
            {
                foreach(ContainerNode n in nodelist)
                {
                    this.SetWorkChainedItems(n);
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Copies an entity's base point and chained items into the work state of a non-route main
        /// node, so later steps work from the entity's connection data. Straight joints, whose
        /// shape type starts with "S", are skipped when their chained item 1 is a rubber-band or
        /// mechanical connection and either of the two named properties equals the literal tested
        /// below. For wedge nodes backed by a DuctJoint, the Direction parameter is also copied
        /// into WorkDuctParameter, which is created when absent.
        /// </summary>
        private void SetWorkChainedItems(ContainerNode node)
        {
            if(node != null && !node.Movement.IsRoute() && node.IsMainNode())
            {
                FacilityEntity entity = this.FindFacilityEntity(node);

                if(entity != null)
                {
                    if (entity is Joint)
                    {
                        if (node.ShapeType.StartsWith("S"))
                        {
                            ChainedItem item = entity.get_ChainedItem(1);

                            if(item != null)
                            {
                                if(item.IsRubberbandConnectType()||item.IsMechanicalConnectType())
                                {
                                    string  strvalue = null;

                                    // strvalue is reused. When the first property exists but holds
                                    // another value, the second property is read into the same
                                    // variable. The || short-circuits, so a match on the first
                                    // property stops the check there.
                                    if ((entity.TryGetPropertyValue("貫通①", ref strvalue) && strvalue == "あり") || (entity.TryGetPropertyValue("貫通②", ref strvalue) && strvalue == "あり"))
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    // Reached for every entity not skipped above, including entities that are not
                    // joints.
                    Point point = entity.BasePoint;

                    node.SetWorkChainedItems(point, entity.ChainedItems);

                    if(node.IsWedgeNode())
                    {
                        if(entity is DuctJoint djoint)
                        {
                            string strvalue = null;
                            string name;

                            if(djoint.GetParameter("Direction",ref strvalue))
                            {
                                // WorkDuctParameter may already hold entries, for example joint
                                // data set by SetTypeChangePath; only the Direction entry is
                                // written here.
                                if(node.WorkDuctParameter == null)
                                {
                                    node.WorkDuctParameter = new SettingsProvider();
                                }

                                name = "Direction";

                                node.WorkDuctParameter[name] = strvalue;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ORs the given flag into every node of the list, so flags already set are kept. A null or
        /// empty list changes nothing.
        /// </summary>
        private void SetRemakeFlag(List<ContainerNode> nodelist, ContainerNode.WorkFlag workFlag)
        {
            if (nodelist != null && nodelist.Count > 0)
            {
                foreach (ContainerNode node in nodelist)
                {
                    node.FlagOr = workFlag;
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        #region 継手の段差移動


        /// <summary>
        /// 台系統の路線の先端にある配線類をデータにある継手の接続点に段差がないように移動します。
        /// 接続情報はTrimedにあることを期待します。
        /// </summary>
        /// <param name="node">"node"に接続する路線から続くノードの継手点まで移動します。</param>
        private void MoveNotchNodeToMainNode(ContainerNode node)
        {
            //割り切って一次的に考える、の構えで。
            if (0 < node.ParentNodeCount + node.BranchNodeCount)
            {
                List<ContainerNode> nodes;

                // Each connection index yields one chain toward a route node. The chain's last
                // entry is dropped before aligning, so only the nodes in front of it move. A chain
                // of three, for example, leaves two nodes and one aligned pair; a chain of two
                // leaves a single node, and MoveNotchNode finds no pair to align.
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    nodes = node.GetNodesToRouteNode(i);

                    if(nodes!=null && nodes.Count > 1)
                    {
                        nodes.RemoveAt(nodes.Count-1);
                        this.MoveNotchNode(nodes);
                    }
                }
            }
        }

        /// <summary>
        /// 節がないように移動します。
        /// </summary>
        /// <param name="nodes">	
        /// ル－トとそれに繋がる配線類のノードリスト
        /// 最後に段差を移動する配線類のノードです</param>
        private void MoveNotchNode(List<ContainerNode> nodes)
        {
            
            // Walks from the first node to the last, so each node is moved against a predecessor
            // that has already been placed. Processing the pairs in another order could shift a
            // node after its successor had been matched to it.
            for (int i = 0; i < nodes.Count - 1; i++)
            {
                short parentPortNo = (short)nodes[i].GetPortNo(nodes[i + 1]);
                ChainedItem parentchainedItem;
                parentchainedItem = this.GetChainedItem(nodes[i].ID, parentPortNo);

                // When the parent has no chained item on the port toward the next node, or its ID
                // is 0, its origin is used as its connection point.
                if (parentchainedItem == null || nodes[i].ID == 0)
                {
                    parentchainedItem = new ChainedItem();
                    parentchainedItem.Point = nodes[i].Movement.OrignPoint;
                }

                short branchPortNo = (short)nodes[i+1].GetPortNo(nodes[i]);
                ChainedItem branchchainedItem;
                branchchainedItem = this.GetChainedItem(nodes[i+1].ID, branchPortNo);
                Point point = Point.Empty;

                if (branchchainedItem!= null)
                {
                    // The offset is how far the child's port must travel to meet the parent's
                    // port. With the parent port at (10,0,0) and the child port at (8,0,0), the
                    // child moves by (2,0,0). When the child has no chained item on that port, the
                    // offset stays Point.Empty.
                    point = parentchainedItem.Point - branchchainedItem.Point;
                }

                // Offsets within IsNear tolerance are ignored, so pairs that already meet are not
                // moved.
                if (!point.IsNear())
                {
                    MoveNode(nodes[i + 1], point);
                }
            }

            GC.KeepAlive(this);
        }

        #endregion


        #region ノードの原点移動


        /// <summary>
        /// Measures how far SetOrignPoint would move the node's origin in edge mode, with tilt
        /// check and with module routes only. It then puts the origin back and returns that
        /// displacement. Only the origin is restored; flags and route trims made by SetOrignPoint
        /// along the way stay on the nodes.
        /// </summary>
        private Point GetModuleOrignPoint(ContainerNode node)
        {
            Point point = node.Movement.OrignPoint;

            SetOrignPoint(node, true, true, true);

            Point ret= node.Movement.OrignPoint - point;

            node.Movement.Set(point);

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 溝系統の配線類の路線位置を求めます。
        /// </summary>
        private bool SetOrignPoint(ContainerNode node, ContainerNode parentRoutenode, ContainerNode branchRoutenode,bool tiltCheck)
        {
            // Runs only for a non-route node between two route nodes. For each route, the upper
            // vector line is used when the route's first branch has this node as its main node,
            // and the lower one otherwise. On the parent side the upper vector is negated or the
            // lower line swapped; the branch route's line and vector are used as returned. Returns
            // true only when the origin is set to the route crossing.
            if(node != null && !node.Movement.IsRoute() 
                && parentRoutenode != null && parentRoutenode.Movement.IsRoute() 
                && branchRoutenode != null && branchRoutenode.Movement.IsRoute())
            {
                Point parentVector;
                Point branchVector;

                Line parentLine = new Line();
                Line branchLine = new Line();
                Line routeLine = new Line();

                if(parentRoutenode.get_Branch(0) != null && ReferenceEquals(parentRoutenode.get_Branch(0).GetMainNode(), node))
                {
                    parentLine = parentRoutenode.Movement.GetUpperVectorLine();
                    parentVector = -parentRoutenode.Movement.UpperVector;
                }
                else
                {
                    parentLine = parentRoutenode.Movement.GetLowerVectorLine();
                    parentLine.Swap();
                    parentVector = parentRoutenode.Movement.LowerVector;
                }

                if (branchRoutenode.get_Branch(0) != null &&ReferenceEquals(branchRoutenode.get_Branch(0).GetMainNode(), node))
                {
                    branchLine = branchRoutenode.Movement.GetUpperVectorLine();
                    branchVector = branchRoutenode.Movement.UpperVector;
                }
                else
                {
                    branchLine = branchRoutenode.Movement.GetLowerVectorLine();
                    branchVector = branchRoutenode.Movement.LowerVector;
                }
                // RemakePoint is ORed in before the crossing test, so the node is flagged even
                // when the crossing fails and the origin falls back to the parent line's end.
                node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
                if (GetRouteCrossPoint(parentLine.S,parentLine.E,tiltCheck, branchLine.S, branchLine.E, tiltCheck, ref routeLine))
                {
                    bool next = false;

                    // A crossing that shrinks to one point needs a direction check. vec1 runs from
                    // the crossing toward the parent line's end and vec2 toward the branch line's
                    // start. Each falls back to its route's own vector when that end lies on the
                    // crossing.
                    if (routeLine.E.IsNear(routeLine.S))
                    {
                        Point vec1 = parentVector;

                        if(!parentLine.E.IsNear(routeLine.E))
                        {
                            vec1 = (parentLine.E - routeLine.E).UnitVector();
                        }

                        Point vec2 = branchVector;

                        if (!branchLine.S.IsNear(routeLine.S))
                        {
                            vec2 = (branchLine.S - routeLine.S).UnitVector();
                        }
                        double angle = Point.Angle(vec1, vec2);

                        // An angle near zero, within a tolerance of 2, means both routes leave the
                        // crossing in the same direction. The branch route is then trimmed to the
                        // crossing and back to its own line start. If the branch route is not
                        // inverted, the parent route is trimmed the same way to the crossing and
                        // its line end. Either route being inverted sets next, which keeps the
                        // node off the crossing.
                        if (Angle.IsNear(angle, 0.0, 2))
                        {
                            TrimNode(branchRoutenode, node, routeLine.S);

                            next = !branchRoutenode.Movement.IsInversion() ? next : true;

                            TrimNode(branchRoutenode, node, branchLine.S);

                            if (!next)
                            {
                                TrimNode(parentRoutenode, node, routeLine.S);

                                next = !parentRoutenode.Movement.IsInversion() ? next : true;

                                TrimNode(parentRoutenode, node, parentLine.E);
                            }
                        }
                    }

                    // next stays false unless an inverted route was met, so normally the node is
                    // placed at the crossing start and true is returned.
                    if (!next)
                    {
                        node.Movement.Set(routeLine.S);

                        GC.KeepAlive(this);
                        return true;
                    }
                }

                // Reached when the lines do not cross or an inverted route was met. The node is
                // left on the parent line's end, and false lets the calling loop try further
                // branch routes.
                node.Movement.Set(parentLine.E);

                GC.KeepAlive(this);
                return false;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// nodeの原点を配線類の路線の中心線に向かっていちばん近い継手の位置に移動する
        /// </summary>
        /// <param name="node">原点を移動するノード</param>
        /// <param name="edgeMode">原点を路線の端線上に移動する場合はtrue、そうでないときはfalse</param>
        private void SetOrignPoint(ContainerNode node,bool edgeMode, bool tiltCheck, bool isModuleOnly)
        {
            // Moves only non-route nodes that cannot follow, are their own main node and can
            // change parts; route nodes, follower nodes and nodes with fixed parts keep their
            // origins. With isModuleOnly, candidate routes must pass IsModuleRouteNode. tiltCheck
            // is passed through to the crossing calculation.
            if (node != null)
            {
                if (node.Movement.IsRoute())
                {
                    //引数で与えたノードは路線ノードなので、路線ノードで関心していることは何もない。
                }
                else if (!node.Movement.CanFollow() && ReferenceEquals(node.GetMainNode(), node))
                {
                    if(!node.Movement.CanChangeParts())
                    {
                        //強制的に原点を移動させるノードでない。
                    }
                    else
                    {
                        List<ContainerNode> nodes;

                        // A node with a single connection sits at the end of a run. In edge mode
                        // it takes the path from its neighbour to the route on the far side. If
                        // the first entry's port toward the second matches that entry's shape
                        // type, the node moves to the point GetRouteNodePoint gives for the last
                        // two entries. Outside edge mode it does not move.
                        if (node.ParentNodeCount + node.BranchNodeCount == 1)
                        {
                            //路線ノードに直近した溝系統の種類がが付属物だけの場合
                            if (edgeMode)
                            {
                                nodes = null;

                                // The parent side is preferred; the first branch is used only when
                                // there is no parent.
                                if(node.Parent != null)
                                {
                                    nodes = node.Parent.GetNodesToRouteNodeOfOtherNodeSide(node);
                                }
                                else if(node.get_Branch(0) != null)
                                {
                                    nodes = node.get_Branch(0).GetNodesToRouteNodeOfOtherNodeSide(node);
                                }

                                if(nodes != null && nodes.Count > 1)
                                {
                                    if (!isModuleOnly || IsModuleRouteNode(nodes[nodes.Count - 1]))
                                    {
                                        int jointportno = (short)nodes[0].GetPortNo(nodes[1]);

                                        if (nodes[0].IsMatchPortNoForShapeType((short)jointportno))
                                        {
                                            int branchindex = nodes.Count - 1;
                                            int parentindex = nodes.Count - 2;

                                            Point p = this.GetRouteNodePoint(nodes[parentindex], nodes[branchindex]);

                                            node.Movement.Set(p);
                                        }
                                    }
                                }
                            }
                            
                            GC.KeepAlive(this);
                        }
                        else
                        {
                            ContainerNode parentRoutenode;
                            ContainerNode branchRoutenode;

                            ContainerNode wedgeParentnode = null;
                            ContainerNode wedgeBranchnode = null;

                            // Wedge nodes already know their parent and branch routes and go
                            // straight to the crossing calculation. Other nodes collect candidate
                            // routes through ports whose number matches their shape type.
                            parentRoutenode = node.GetWedgeParentRouteNode();
                            branchRoutenode = node.GetWedgeBranchRouteNode();

                            if (parentRoutenode != null && branchRoutenode != null)
                            {
                                if (!isModuleOnly || IsModuleRouteNode(branchRoutenode))
                                {
                                    this.SetOrignPoint(node, parentRoutenode, branchRoutenode, tiltCheck);
                                }
                            }
                            else
                            {
                                if (node.Parent != null && node.IsMatchPortNoForShapeType((short)node.GetPortNo(node.Parent)))
                                {
                                    if (!isModuleOnly || IsModuleRouteNode(node.GetRouteNodeOfParentSide()))
                                    {
                                        wedgeParentnode = node.GetRouteNodeOfParentSide();
                                    }
                                }

                                // The first matching route, from the parent side or else from a
                                // branch, becomes wedgeParentnode, and each later match overwrites
                                // wedgeBranchnode. A crossing is tried after every branch, and the
                                // method returns on the first success. While a candidate is still
                                // null the attempt returns false without moving anything. Example:
                                // a tee whose parent port does not match but whose branches 0 and
                                // 1 do fails after branch 0 and is placed after branch 1.
                                for (int i = 0; i < node.BranchNodeCount; i++)
                                {
                                    if (node.IsMatchPortNoForShapeType((short)node.GetPortNo(node.get_Branch(i))))
                                    {
                                        if (!isModuleOnly || IsModuleRouteNode(node.GetRouteNodeOfBranchSide(i)))
                                        {
                                            if (wedgeParentnode == null)
                                            {
                                                wedgeParentnode = node.GetRouteNodeOfBranchSide(i);
                                            }
                                            else
                                            {
                                                wedgeBranchnode = node.GetRouteNodeOfBranchSide(i);
                                            }
                                        }
                                    }

                                    if (SetOrignPoint(node, wedgeParentnode, wedgeBranchnode, tiltCheck))
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Same placement with every route allowed, not only module routes.
        /// </summary>
        private void SetOrignPoint(ContainerNode node, bool edgeMode, bool tiltCheck)
        {
            this.SetOrignPoint(node, edgeMode, tiltCheck,false);
        }

        /// <summary>
        /// Uses edge mode.
        /// </summary>
        private void SetOrignPoint(ContainerNode node, bool tiltCheck)
        {
            this.SetOrignPoint(node, true, tiltCheck);
        }

        /// <summary>
        /// Uses edge mode with tilt check; this is the form used after route ends have moved, as in
        /// RouteEdgeMove.
        /// </summary>
        private void SetOrignPoint(ContainerNode node)
        {
            this.SetOrignPoint(node, true, true);
        }

        /// <summary>
        /// Shifts a vertical route sideways so it stands where the horizontal routes at its two
        /// ends cross. Every non-vertical route around the main node on its parent side is paired
        /// with every one around the main node on its branch side. The first pair whose upper
        /// vector lines cross decides the move. The offset runs from the route line's start to the
        /// crossing with Z set to zero, so the route keeps its height. Returns false when no pair
        /// crosses or the node is not a vertical route.
        /// </summary>
        private bool SetOrignPointByVerticalRoute(ContainerNode verticalRoutenode)
        {
            if(verticalRoutenode != null && verticalRoutenode.IsRoute() && verticalRoutenode.Movement.IsVertical()) 
            {
                ContainerNode parentRoutenode;
                ContainerNode branchRoutenode;

                parentRoutenode = verticalRoutenode.GetMainNodeOfParentSide();

                branchRoutenode = verticalRoutenode.GetMainNodeOfBranchSide();

                if (parentRoutenode != null && branchRoutenode != null)
                {
                    ContainerNode n1;
                    ContainerNode n2;

                    for (int i = 0; i < parentRoutenode.ParentNodeCount+parentRoutenode.BranchNodeCount; i++)
                    {
                        n1 = parentRoutenode.GetRouteNode(i);

                        if (n1 != null && !n1.Movement.IsVertical())
                        {
                            Line line1 = n1.Movement.GetUpperVectorLine();

                            for (int j = 0; j < branchRoutenode.ParentNodeCount + branchRoutenode.BranchNodeCount; j++)
                            {
                                n2 = branchRoutenode.GetRouteNode(j);

                                if (n2 != null && !n2.Movement.IsVertical())
                                {
                                    Line line2 = n2.Movement.GetUpperVectorLine();
                                    Line crosslin=default(Line);
                                    
                                    if (GetRouteCrossPoint(line1.S,line1.E,true,line2.S,line2.E,true, ref crosslin))
                                    {
                                        Line routelin = verticalRoutenode.Movement.GetLine();

                                        Point p = crosslin.S - routelin.S;
                                        p.Z = 0;

                                        MoveNode(verticalRoutenode, p);

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            else
            {
                GC.KeepAlive(this);
            }

            return false;
        }

        /// <summary>
        /// nodeがroutenodeの親ならばroutenodeのparentを　そうでなければroutenodeのBranchを　movePointだけ移動します
        /// </summary>
        private void EdgeMove(ContainerNode routenode, ContainerNode node, Point movePoint)
        {
            // Movement.EdgeMove takes 1 for the route's parent end and 2 for its branch end, the
            // same numbering Trim uses; movePoint is passed unchanged.
            if(routenode != null && node != null)
            { 
                if (routenode.IsParent(node))
                {
                    routenode.Movement.EdgeMove(1, movePoint);
                }
                else
                {
                    routenode.Movement.EdgeMove(2, movePoint);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// wedgenodeがnodeの親ならばnode.GetParentRouteNodeのparentを　そうでなければnode.GetParentRouteNodeのBranchを
        /// node.Movement.OrignPoint だけ移動します
        /// 
        /// すなわち、routenodeの移動前のBranchまたはparentから_Movement.LowerVector = node.Movement.LowerVectorの向きを決めて、移動後の線の方向を変える前にTrimする
        /// </summary>
        private void EdgeMove(ContainerNode node)
        {
            if(node != null)
            {
                List<ContainerNode> nodes;

                // Each connection yields a chain that ends at a route node. That route's end
                // facing the second-to-last entry is moved to this node's origin: end 1 when that
                // entry is the route's parent, 2 otherwise. Chains of one entry have no route end
                // to move.
                for (int j = 0; j < node.ParentNodeCount + node.BranchNodeCount; j++)
                {
                    nodes = node.get_Node(j).GetNodesToRouteNodeOfOtherNodeSide(node);

                    if (nodes != null && nodes.Count>1)
                    {
                        int parentindex = nodes.Count - 2;
                        int branchindex = nodes.Count - 1;

                        if (nodes[branchindex].IsParent(nodes[parentindex]))
                        {
                            Point movePoint = node.Movement.OrignPoint;
                            nodes[nodes.Count - 1].Movement.EdgeMove(1, movePoint);
                        }
                        else
                        {
                            Point movePoint = node.Movement.OrignPoint;
                            nodes[nodes.Count - 1].Movement.EdgeMove(2, movePoint);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// nodelistの最初の2ノード(parent)、(branch) (に最終の1ノード)は路線ノードのリストで　parentがBranch[0],branchが親
        /// さらに最後のノード(node)はnodelist[0](の親　に Branch)に含まれる。最後から2つめのBranch[0]か親を　parent　を移動して　nodelistをトリムする。
        /// 
        /// nodelist[nodelist.Count-3] ->(nodelist.Count-2]) -> (nodelist.Count-1])　--> nodelist[nodelist.Count-2])のEdgeMove
        /// 
        /// 原点移動をして、他方向にEdgeMove
        /// </summary>
        private void RouteEdgeMove(List<ContainerNode> nodeliet, Point movePoint)
        {
            // Moves the end of the route at the tail of nodeliet to movePoint and realigns the run
            // that GetNextNodes_ToCutLengthNode returns for that route and its neighbour. The run
            // is walked from its last entry backwards: every node gets RemakeUnconditional and its
            // wedge nodes are gathered. The first route met fixes a reference point, and each
            // later non-route main node is projected onto the line from that point to movePoint.
            // Gathered wedge nodes are placed and trimmed last.
            if(nodeliet != null)
            {
                if (nodeliet.Count > 1)
                {
                    List<ContainerNode> nodes;

                    List<ContainerNode> wedgeNodes = new List<ContainerNode>();

                    nodes = this.GetNextNodes_ToCutLengthNode(nodeliet[nodeliet.Count - 1], nodeliet[nodeliet.Count - 2]);

                    if (nodes != null && nodes.Count > 1)
                    {
                        bool useChainPoint = false;

                        Point existingParentRouteStartPoint = default(Point);

                        for (int i = nodes.Count - 1; i >= 0;　i--)
                        {
                            nodes[i].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

                            wedgeNodes.AddRange(GetWedgeList(nodes[i], false));

                            if (!useChainPoint)
                            {
                                if (nodes[i].Movement.IsRoute())
                                {
                                    // When the next node is a wedge whose parent route is another
                                    // node, this route is trimmed where its lower edge line
                                    // crosses that parent route's lower edge line, at the end
                                    // facing the wedge.
                                    if(nodes[i+1].IsWedgeNode())
                                    {
                                        ContainerNode parentroutenode = nodes[i + 1].GetWedgeParentRouteNode();

                                        if(!ReferenceEquals(nodes[i], parentroutenode))
                                        {
                                            Line f1 = nodes[i].Movement.GetLowerVectorLine();//親側の路線端線
                                            Line f2 = parentroutenode.Movement.GetLowerVectorLine();//親側の路線端線

                                            Line crossline=default(Line);

                                            if (GetRouteCrossPoint(f1.S,f1.E,f2.S,f2.E, ref crossline))
                                            {
                                                if (nodes[i].IsParent(nodes[i + 1]))
                                                {
                                                    nodes[i].Movement.Trim(1, crossline.S);
                                                }
                                                else
                                                {
                                                    nodes[i].Movement.Trim(2, crossline.S);
                                                }
                                            }
                                        }
                                    }
                                    else 
                                    {
                                        FacilityEntity coveringEntity = null;

                                        // Otherwise, if the next node is smaller cell parts with a
                                        // covering entity, a line is built through that entity's
                                        // chained item on the port toward this route, one XY unit
                                        // along its direction. If movePoint is off that line in
                                        // XY, this route's end moves to the next node's origin
                                        // projected onto the line, at the chained item's height.
                                        if (this.IsSmallerCellParts(nodes[i+1],ref coveringEntity) && coveringEntity != null)
                                        {
                                            short portno = (short)nodes[i + 1].GetPortNo(nodes[i]);

                                            ChainedItem coveChainedItem;

                                            coveChainedItem = coveringEntity.get_ChainedItem(portno);

                                            if (coveChainedItem != null)
                                            {
                                                Point v = coveChainedItem.Vector.UnitVectorXY();

                                                Point coverpoint = coveChainedItem.Point + v;

                                                Line coverline = new Line(coveChainedItem.Point, coverpoint);

                                                if(!Calc.IsNearZero(coverline.DistanceXY(movePoint))) {
                                                    //新しいParentのノードの路線の移動前のほうの線

                                                    Point orignPoint = nodes[i + 1].Movement.OrignPoint;

                                                    existingParentRouteStartPoint = coverline.Project(orignPoint);

                                                    existingParentRouteStartPoint.Z = coveChainedItem.Point.Z;

                                                    this.EdgeMove(nodes[i], nodes[i + 1], existingParentRouteStartPoint);
                                                }
                                            }
                                        }
                                    }

                                    //次のノード(nodes[i+1])の方向を求める
                                    if (nodes[i].IsParent(nodes[i+1]))
                                    {
                                        Line line = nodes[i].Movement.GetLine();//親側の路線線
                                        existingParentRouteStartPoint = line.S;
                                    }
                                    else
                                    {
                                        Line line = nodes[i].Movement.GetLine();//親側の路線線
                                        existingParentRouteStartPoint = line.E;
                                    }

                                    useChainPoint = true;
                                }
                            }
                            else
                            {
                                if (!nodes[i].Movement.IsRoute() && nodes[i].IsMainNode())
                                {
                                    Point orignPoint = nodes[i].Movement.OrignPoint;

                                    // Example: with the reference point at (0,0,0), movePoint at
                                    // (10,0,0) and an origin at (4,2,0), start is about (4,0,0).
                                    // The neighbouring route ends and the node itself all move
                                    // there.
                                    Point start = Line.Project(existingParentRouteStartPoint, movePoint, orignPoint);

                                    if (i > 0)
                                    {
                                        //新しい台系統路線から節までのノードを新しい台系統と同じ方向に移動する
                                        EdgeMove(nodes[i - 1], nodes[i], start);
                                    }
                                    if (i < nodes.Count - 1)
                                    {
                                        EdgeMove(nodes[i + 1], nodes[i], start);
                                    }
                                    nodes[i].Movement.Set(start);
                                }
                            }
                        }
                    }

                    // The tail route's own end goes to movePoint only after the run has been
                    // realigned. The wedge nodes are placed and trimmed after that, so they work
                    // against the moved route ends.
                    EdgeMove(nodeliet[nodeliet.Count-1],nodeliet[nodeliet.Count - 2], movePoint);

                    for (int j = 0; j < wedgeNodes.Count; j++)
                    {
                        this.SetOrignPoint(wedgeNodes[j]);

                        this.TrimNode(wedgeNodes[j]);
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Finds the connection of node's main node that leads to routenode and moves that route's
        /// end through the list overload. If no connection leads there, the list stays empty and
        /// nothing happens. When the route is flexible, the main nodes on both sides are then
        /// placed and trimmed again, and the one on the far side also gets RemakeUnconditional.
        /// </summary>
        private void RouteEdgeMove(ContainerNode routenode, ContainerNode node, Point movePoint)
        {
            if(routenode != null && node != null)
            {
                List<ContainerNode> nodes;

                ContainerNode n1 = node.GetMainNode();

                nodes=new List<ContainerNode>();

                for (int j = 0; j < n1.ParentNodeCount + n1.BranchNodeCount; j++)
                {
                    ContainerNode n2 = n1.GetRouteNode(j);

                    if (n2 != null)
                    {
                        if (ReferenceEquals(n2, routenode))
                        {
                            nodes = n1.get_Node(j).GetNodesToRouteNodeOfOtherNodeSide(n1);
                            break;
                        }
                    }
                }

                if (nodes != null && nodes.Count>=2)
                {
                    this.RouteEdgeMove(nodes, movePoint);

                    if(!nodes[nodes.Count-1].Movement.IsFlexible())
                    {
                        GC.KeepAlive(this);
                    }
                    else
                    {
                        SetOrignPoint(nodes[0]);

                        this.TrimNode(nodes[0]);

                        List<ContainerNode> wedgelist;

                        int parentindex = nodes.Count - 2;
                        int branchindex = nodes.Count-1;

                        // The last entry of wedgelist is the node on the route's other side that
                        // is placed and trimmed here.
                        wedgelist = nodes[branchindex].GetNodesToMainNodeOfOtherNodeSide(nodes[parentindex]);

                        if(wedgelist!=null && wedgelist.Count> 1)
                        {
                            SetOrignPoint(wedgelist[wedgelist.Count - 1]);

                            this.TrimNode(wedgelist[wedgelist.Count - 1]);
                            wedgelist[wedgelist.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }

                        GC.KeepAlive(this);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        #endregion

        #region トリム

        /// <summary>
        /// node方向route継手から別の継手側の継手(継手群はchainedItemsを含む)の方向を求めて　TrimNodeをする
        /// </summary>
        private void TrimNode(ContainerNode routenode,ContainerNode node, Point point, Point vector)
        {
            // Trims only a trimmable route against a node that cannot be trimmed.
            // GetNodeOfNodeSide gives the route's neighbour on node's side, and IsParent on it
            // picks end 1 or 2. Both the point and the direction vector go to Movement.Trim, and
            // the route is flagged RemakeUnconditional.
            if (node != null && routenode != null)
            {
                if (routenode.Movement.CanTrim() && !node.Movement.CanTrim())
                {
                    if (routenode.IsParent(routenode.GetNodeOfNodeSide(node)))
                    {
                        routenode.Movement.Trim(1, point,vector);
                    }
                    else
                    {
                        routenode.Movement.Trim(2, point, vector);
                    }

                    routenode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// node方向route継手から別の継手側の継手(継手群はchainedItemsを含む)の方向を求めて　TrimNodeをする
        /// </summary>
        private void TrimNode(ContainerNode routenode, ContainerNode node, Point point)
        {
            // This overload checks only the route, not node. The trim point is projected in XY
            // onto the route's line. A zero-length line is first lengthened by the route's
            // movement vector to give it a direction, and a line with no XY extent, such as a
            // vertical route, uses the point as given. Example: on a line from (0,0) to (10,0), a
            // point at (4,3) trims at about (4,0).
            if (node != null && routenode != null)
            {
                if (!routenode.Movement.CanTrim())
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Point vector = point;

                    Line line = routenode.Movement.GetLine();

                    if(line.S.IsNear(line.E))
                    {
                        Point vec = routenode.Movement.Vector;
                        line.E += vec;
                    }

                    Point vec1 = line.Vector;

                    if (!vec1.IsNearXY())
                    {
                        vector = line.ProjectXY(point);
                    }

                    if (routenode.IsParent(routenode.GetNodeOfNodeSide(node)))
                    {
                        routenode.Movement.Trim(1, vector);
                    }
                    else
                    {
                        routenode.Movement.Trim(2, vector);
                    }

                    routenode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// node方向route継手から別の継手側の継手(継手群はchainedItemsを含む)の方向を求めて　TrimNodeをする
        /// </summary>
        /// <param name="node"></param>
        /// <param name="entity"></param>
        /// <param name="flexible">柔軟性があったらtrue</param>
        private void TrimNode(ContainerNode node,FacilityEntity entity, bool flexible)
        {
            // With an entity that has chained items, a non-trimmable junction node goes to
            // TrimNode_Junction and any other non-trimmable node to the two-argument overload; a
            // trimmable or null node is left alone. Without an entity, or with one that has no
            // chained items, the two-argument overload is called directly.
            if (entity != null && entity.ChainedItems.Count > 0)
            {
                if (node != null && !node.Movement.CanTrim())
                {
                    if(node.Movement.IsJunction())
                    {
                        this.TrimNode_Junction(node, entity, flexible);
                    }
                    else
                    {
                        this.TrimNode(node, flexible);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            else
            {
                this.TrimNode(node, flexible);
            }
        }
        /// <summary>
        /// Same with flexible false.
        /// </summary>
        private void TrimNode(ContainerNode node, FacilityEntity entity)
        {
            this.TrimNode(node, entity,false);
        }

        /// <summary>
        /// node方向route継手から別の継手側の継手(継手群はchainedItemsを含む)の方向を求めて　TrimNodeをする
        /// </summary>
        /// <param name="flexible">柔軟性があったらtrue</param>
        private void TrimNode(ContainerNode node, bool flexible)
        {
            // Handles only non-trimmable nodes. A node that cannot change parts goes to
            // TrimNode_Junction with no entity. Otherwise only a main node is handled: a wedge
            // node trims just its branch route to its origin, and other nodes trim the parent-side
            // route and then each trimmable branch route.
            if (node != null && !node.Movement.CanTrim())
            {
                if(node.Movement.CanChangeParts())
                {
                    ContainerNode mainnode = node.GetMainNode();

                    if (!ReferenceEquals(node, mainnode))
                    {
                        GC.KeepAlive(this);
                    }
                    else
                    {
                        ContainerNode branchrouteNode;
                        ContainerNode parentRouteNode;

                        Point point = node.Movement.OrignPoint;

                        branchrouteNode = node.GetWedgeBranchRouteNode();

                        if (branchrouteNode != null)
                        {
                            TrimNode(branchrouteNode, node, point);
                        }
                        else
                        {
                            parentRouteNode = node.GetRouteNodeOfParentSide();
                            if (parentRouteNode != null && parentRouteNode.Movement.CanTrim())
                            {
                                TrimNode(parentRouteNode, node, point);
                            }

                            for (int i = 0; i < node.BranchNodeCount; i++)
                            {
                                branchrouteNode = node.GetRouteNodeOfBranchSide(i);

                                if (branchrouteNode != null && branchrouteNode.Movement.CanTrim())
                                {
                                    // For a flexible fitting with at least three connections, a
                                    // branch route neither parallel nor perpendicular to the
                                    // parent route is trimmed at the crossing of the two lower
                                    // edge lines instead of at the origin. continue skips the
                                    // origin trim, so if the lines do not cross that branch stays
                                    // untrimmed. Example: a 45° branch off a straight run ends on
                                    // the crossing, while a 90° branch ends at the origin.
                                    if (parentRouteNode != null && node.ParentNodeCount + node.BranchNodeCount >= 3 && node.Movement.IsFlexible())
                                    {
                                        Point vector2 = branchrouteNode.Movement.Vector;

                                        Point vector = parentRouteNode.Movement.Vector;

                                        if (!vector.IsParallel(vector2))
                                        {
                                            Point vector1 = branchrouteNode.Movement.Vector;

                                            Point vector3 = parentRouteNode.Movement.Vector;

                                            if (!vector3.IsVertical(vector1))
                                            {
                                                Line f1 = parentRouteNode.Movement.GetLowerVectorLine();
                                                Line f2 = branchrouteNode.Movement.GetLowerVectorLine();
                                                Line crossline=default(Line);

                                                if (GetRouteCrossPoint(f1.S,f1.E,true, f2.S,f2.E,true, ref crossline))
                                                {
                                                    TrimNode(branchrouteNode, node, crossline.E);
                                                }
                                                continue;
                                            }
                                        }

                                        TrimNode(branchrouteNode, node, point);
                                    }
                                    else
                                    {
                                        // Without a parent-side route, or for a node that is not a
                                        // flexible fitting with three or more connections, this
                                        // branch route becomes parentRouteNode. A later branch is
                                        // then compared against it when the three-way flexible
                                        // case applies.
                                        parentRouteNode = branchrouteNode;

                                        TrimNode(branchrouteNode, node, point);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    this.TrimNode_Junction(node,null ,flexible);
                }
            }
            else
            { 
                GC.KeepAlive(this); 
            }
        }

        /// <summary>
        /// Trims with flexible false.
        /// </summary>
        private void TrimNode(ContainerNode node)
        {
            this.TrimNode(node,false);
        }

        #endregion

    }
}
