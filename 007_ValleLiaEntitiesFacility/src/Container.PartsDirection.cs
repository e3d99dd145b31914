/*
 * Orients pipe fittings on container nodes and groups pipe entities into levelled systems, all
 * within this part of the Container class. SetPartsDirection may first call
 * RotateJointwithCleanout to turn T-shaped cleanout joints toward their branch route. It then runs
 * a second pass that reverses duct parts or stores work chained items on each main node.
 * GetRootNodes walks the node graph from a start node, fills rootList level by level and records
 * an EdaAttribute per entity in a dictionary keyed by entity ID. GetDirection reads attributes
 * already stored in that dictionary, so a parent's entry must be written before its children are
 * evaluated. The two GetHeaderDirection overloads apply the same Up/Down/Left/Right rules, one to
 * a dictionary keyed by ID strings and one to a pair of vectors.
 */
namespace ValleLia.Entities.Facility
{
    using System;
    using System.Collections.Generic;

    using static ValleLia.Application;
    using ValleLia.Databases;

    using Math = ValleLia.Math;

    using ValleLia.Entities;
    using ValleLia.Entities.FacilityItems;

    /// <summary>
    /// 管路のコンテナクラス
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 継手の方向を設定する。
        /// </summary>
        private void SetPartsDirection(bool defaultSet, bool areaReverseMode, List<ContainerNode> setNodes)
        {
            // The rotation pass runs only when defaultSet is true, and it runs before the
            // direction pass, so the second loop finds the joints already rotated and rebuilt.
            if (defaultSet)
            {
                // ■管理番号方向のノード回転
                foreach (ContainerNode node in setNodes)
                {
                    // A node is rotated only if its movement allows parts to change, it is a main
                    // node and it has a T shape; every other node is left as it is in this pass.
                    if (node.Movement.CanChangeParts())
                    {
                        if (node.IsMainNode())
                        {
                            if (node.IsShapeT())
                            {
                                // The route on the parent side is what RotateJointwithCleanout
                                // measures the branch against; if it is null and the joint list is
                                // non-empty, that call returns true without moving anything.
                                ContainerNode parentroutenode = node.GetRouteNodeOfParentSide();
                                // The bool result is not used here; a joint that cannot be rotated
                                // just keeps its orientation.
                                this.RotateJointwithCleanout(node, parentroutenode);
                            }
                        }
                    }
                }
            }
            // ■本体の方向の設定
            foreach (ContainerNode node in setNodes)
            {
                // The second pass uses the same CanChangeParts and main-node filter on every node
                // in setNodes, whatever the value of defaultSet.
                if (node.Movement.CanChangeParts())
                {
                    if (node.IsMainNode())
                    {
                        // A node with no facility entity is skipped entirely, so its reverse flag
                        // and chained items stay as they were.
                        FacilityEntity fecentity = this.FindFacilityEntity(node);
                        if (fecentity != null)
                        {
                            // There are three outcomes. With defaultSet and a node that is not
                            // both module and route: in reverse area mode with
                            // IsReversDirectionByRoute equal to 0, the chained items are stored;
                            // otherwise the duct part may be reversed and the flag cleared.
                            // Without defaultSet, or for a module-and-route node, the chained
                            // items are stored.
                            if (defaultSet && !IsModuleNodeAndRouteNode(node))
                            {
                                if (areaReverseMode && IsReversDirectionByRoute(node) == 0)
                                {
                                    // Records the entity's current base point and chained items as
                                    // the node's work data, as the final else branch does, instead
                                    // of changing the part.
                                    Math.Point workBasePoint = fecentity.BasePoint;
                                    node.SetWorkChainedItems(workBasePoint, fecentity.ChainedItems);
                                } else
                                {
                                    // An entity that is not DuctParts is never reversed, but it
                                    // still reaches the Movement.Set(false) call below.
                                    DuctParts parts = fecentity as DuctParts;
                                    if (parts != null)
                                    {
                                        // For an S shape with chained items at both index 1 and 2,
                                        // differing ConnectEnd values block the reversal; a
                                        // missing item leaves the flag false.
                                        bool connectEndDiffers = false;
                                        if (node.IsShapeS() && fecentity.get_ChainedItem(1) != null && fecentity.get_ChainedItem(2) != null)
                                        {
                                            connectEndDiffers = fecentity.get_ChainedItem(2).ConnectEnd != fecentity.get_ChainedItem(1).ConnectEnd;
                                        }
                                        // Reversal needs all three: equal or absent connect ends,
                                        // a nonzero IsReversDirection result, and
                                        // IsCubeCylinderHopper returning false.
                                        if (!connectEndDiffers && this.IsReversDirection(node) != 0 && !parts.IsCubeCylinderHopper())
                                        {
                                            // このノードが経路の両端を持つ場合は経路との接続点を始点にする
                                            if (parts.IsReverseRouteEntity() && fecentity.get_ChainedItem(2) != null)
                                            {
                                                // The node is moved to chained item 2's point first,
                                                // then trimmed, and only then is its origin set.
                                                // This makes the origin come from the moved and
                                                // trimmed node before the edge lengths are reversed.
                                                Math.Point setpoint = fecentity.get_ChainedItem(2).Point;
                                                node.Movement.Set(setpoint);
                                                TrimNode(node);
                                                SetOrignPoint(node);
                                            }
                                            // Every reversed part gets its edge lengths swapped,
                                            // whether or not it also moved its start point above.
                                            parts.ReverseEdgeLength();
                                        }
                                    }
                                    // Every node on this path ends with a false reverse flag,
                                    // whether or not its part was reversed.
                                    node.Movement.Set(false);
                                }
                            }
                            else
                            {
                                Math.Point workBasePoint = fecentity.BasePoint;
                                node.SetWorkChainedItems(workBasePoint, fecentity.ChainedItems);
                            }
                        }
                    }
                }
            }
            // Keeps the container reachable by the garbage collector until this point; it changes
            // nothing else.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 掃除口付ジョイントを回転させる
        /// </summary>
        private bool RotateJointwithCleanout(ContainerNode node, ContainerNode parentroutenode)
        {
            // Returns false when the cleanout node list is null or empty. The last entry is
            // treated as the end node, whose route node at index 0 is read below.
            List<ContainerNode> cleanctionNode = GetJointwithCleanoutNodes(node, Database);
            if(cleanctionNode != null)
            {
                if(cleanctionNode.Count > 0)
                {
                    if(parentroutenode != null)
                    {
                        // lastNode's route node and Y vector are captured before any rotation, so
                        // the handle angle reflects the old geometry and can be re-applied to
                        // lastNode after its joint is rebuilt.
                        ContainerNode lastNode = cleanctionNode[cleanctionNode.Count - 1];
                        ContainerNode routeNode = lastNode.GetRouteNode(0);
                        Math.Point lastNodeYVector = lastNode.Movement.YVector;
                        // If lastNode has no route node, handleAngle stays null and no work angle
                        // is set later.
                        double? handleAngle = (routeNode != null) ? Movement.GetHandleAngle(routeNode.Movement.Vector, lastNodeYVector) : (double?)null;
                        ContainerNode branchNode = null;
                        short branchTargetPort = 0;
                        ContainerNode cleanoutnode = null;
                        // 掃除口をはさむ2つのノードを抽出する
                        for (int i = 0; i < cleanctionNode.Count - 1; i++)
                        {
                            // The loop skips the last entry. The first route node that is not the
                            // parent route becomes branchNode, and its port on node is recorded.
                            // Any non-route main node becomes cleanoutnode, and a later one
                            // overwrites an earlier one.
                            if (cleanctionNode[i].Movement.IsRoute())
                            {
                                if (!ReferenceEquals(parentroutenode, cleanctionNode[i]))
                                {
                                    if (branchNode == null)
                                    {
                                        branchNode = cleanctionNode[i];
                                        branchTargetPort = (short)node.GetMainNodePortNoOfNodeSide(branchNode);
                                    }
                                }
                            }
                            else if (cleanctionNode[i].IsMainNode())
                            {
                                cleanoutnode = cleanctionNode[i];
                            }
                        }
                        // With no branch route among the entries, nothing has been moved yet and
                        // false is returned.
                        if (branchNode == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        // The branch is dropped if node does not see it on its branch or parent
                        // side, or if its vector is parallel to the parent route; either case
                        // returns false with no change.
                        if (!node.IsBranchOrParentSide(branchNode))
                        {
                            branchNode = null;
                        }
                        else
                        {
                            Math.Point lineBranchVector = branchNode.Movement.Vector;
                            Math.Point lineRouteVector = parentroutenode.Movement.Vector;
                            if (lineRouteVector.IsParallel(lineBranchVector))
                            {
                                branchNode = null;
                            }
                        }
                        if (branchNode == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        // 掃除口付Tに管路の角度を設定する
                        Math.Point nodePoint = node.Movement.OrignPoint;
                        // Both vectors are taken as seen from node. Their angle is the rotation
                        // unless ShapeType is exactly "T-45" or "T-90", which fix it at 45 or 90
                        // degrees.
                        Math.Point vectorSource = branchNode.GetVector(node);
                        Math.Point vectorCandidacy = parentroutenode.GetVector(node);
                        double rotateangle = Math.Point.Angle(vectorSource, vectorCandidacy);
                        if (node.ShapeType == "T-45")
                        {
                            rotateangle = 45.0;
                        }
                        else if (node.ShapeType == "T-90")
                        {
                           rotateangle = 90.0;
                        } // マトリックスを算出する
                        // Rotates about node's normal. If the rotated branch vector has a positive
                        // component along the parent vector, the angle is turned by another 180
                        // degrees. For example, 90 becomes 270 when a 90-degree turn would point
                        // the branch partly toward the parent route.
                        Math.Matrix m = ValleLia.Math.Matrix.RotationV(node.Movement.Normal, rotateangle);
                        Math.Point tiltVector = vectorSource * m;
                        if (vectorCandidacy.ComponentsOfVector(tiltVector) > 0.0)
                        {
                            m = ValleLia.Math.Matrix.RotationV(node.Movement.Normal, rotateangle + 180.0);
                        }
                        // 掃除口付ジョイントを回転
                        for (int i = 0; i < cleanctionNode.Count; i++)
                        {
                            // Every entry, lastNode included, turns about node's origin with the
                            // same matrix and is marked RemakeMove, so the joint stays rigid while
                            // it rotates.
                            RotateNode(cleanctionNode[i], nodePoint, m);
                            cleanctionNode[i].FlagOr = ContainerNode.WorkFlag.RemakeMove;
                        }
                        // 経路の両端を支管の終端に伸ばす
                        Math.Line setendLine = branchNode.Movement.GetLine();
                        Math.Line endLine = branchNode.Movement.GetLine();
                        branchNode.Movement.Set(endLine.S, setendLine.E);
                        // 掃除口付ジョイントを作り直す
                        this.CreateJoint(node, null, 0, null);
                        if (this.FindFacilityEntity(node) != null)
                        {
                            if (node.GetMainNodePortNoOfNodeSide(branchNode) != branchTargetPort)
                            {	// 3Way側から押さえられている方向が合わない場合同じになるように反転させる
                                // Toggles the reverse flag: true becomes false and false becomes
                                // true.
                                bool reverse;
                                reverse = (node.Movement.ReverseFlag) ? false : true;
                                node.Movement.Set(reverse);
                            }
                        }
                        // 経路と管路の終端を合わせる
                        if (routeNode != null && !ReferenceEquals(routeNode, branchNode) && cleanoutnode != null)
                        {
                            Math.Point zVector = Math.Point.ZVector;
                            Math.Point currentPipe = branchNode.Movement.Vector;
                            // Nothing is moved when the branch pipe is parallel to Z, or when the
                            // route and pipe are parallel in XY; in those cases only the cleanout
                            // joint is rebuilt.
                            if (!currentPipe.IsParallel(zVector))
                            {
                                Math.Point vectorTargetPipe = branchNode.Movement.Vector;
                                Math.Point vectorTaregtRoute = routeNode.Movement.Vector;
                                if (!vectorTaregtRoute.IsParallelXY(vectorTargetPipe))
                                {
                                    // The pipe direction from node is flattened to an XY unit
                                    // vector, and its cross product with Z, normalized, is the
                                    // horizontal right-hand axis used for tilting.
                                    currentPipe = branchNode.GetVector(node);
                                    Math.Point pipeUV = currentPipe.UnitVectorXY();
                                    Math.Point zAxis = Math.Point.ZVector;
                                    Math.Point pipeRightV = Math.Point.Cross(pipeUV, zAxis);
                                    Math.Point pipeRightUV = pipeRightV.UnitVector();
                                    // When Movement.CanTilt rejects the pipe vector, the raw
                                    // vector from node replaces the XY unit vector in the scaling
                                    // below.
                                    if (!Movement.CanTilt(currentPipe))
                                    {
                                        pipeUV = currentPipe;
                                    }
                                    Math.Matrix tiltM = ValleLia.Math.Matrix.RotationV(pipeRightUV, 45.0);
                                    // Two candidates are built: the pipe direction scaled to the
                                    // route's length and tilted +45 and -45 degrees about the
                                    // right axis. For a route of length 100 with a horizontal
                                    // pipe, their Z values are about +70.7 and -70.7.
                                    Math.Point routeVector45 = pipeUV * routeNode.Movement.GetLine().Length() * tiltM;
                                    tiltM = ValleLia.Math.Matrix.RotationV(pipeRightUV, -45.0);
                                    Math.Point routeVectorN45 = pipeUV * routeNode.Movement.GetLine().Length() * tiltM;
                                    Math.Point movep = new Math.Point();
                                    // The candidate with the larger Z becomes the offset; on equal
                                    // Z the +45 candidate is kept.
                                    if (routeVector45.Z < routeVectorN45.Z)
                                    {
                                        movep = routeVectorN45;
                                    }
                                    else
                                    {
                                        movep = routeVector45;
                                    }
                                    // The route is rebuilt from its end when its parent side is at
                                    // lastNode, and from its start otherwise. With E=(0,0,0) and
                                    // movep=(70.7,0,70.7), the route runs from (70.7,0,70.7) to E,
                                    // and lastNode moves to (70.7,0,70.7).
                                    if (routeNode.IsRouteParentSide(lastNode))
                                    {
                                        Math.Line lineoldareaA = routeNode.Movement.GetLine();
                                        Math.Line lineareaA = routeNode.Movement.GetLine();
                                        Math.Point sePointA = lineareaA.E + movep;
                                        routeNode.Movement.Set(sePointA, lineoldareaA.E);
                                        Math.Line lineareaB = routeNode.Movement.GetLine();
                                        Math.Point sePointB = lineareaB.E + movep;
                                        lastNode.Movement.Set(sePointB);
                                    }
                                    else
                                    {
                                        // Mirror case: the route keeps its start S and ends at
                                        // S+movep, and lastNode moves to that same new end point.
                                        Math.Line lineareaA = routeNode.Movement.GetLine();
                                        Math.Point seSPointA = lineareaA.S + movep;
                                        Math.Line lineoldareaA = routeNode.Movement.GetLine();
                                        routeNode.Movement.Set(lineoldareaA.S, seSPointA);
                                        Math.Line lineareaB = routeNode.Movement.GetLine();
                                        Math.Point seSPointB = lineareaB.S + movep;
                                        lastNode.Movement.Set(seSPointB);
                                    }
                                }
                            }
                            // The cleanout part is always rebuilt once this block is reached,
                            // because RemakeUnconditional is set on it first.
                            cleanoutnode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                            this.CreateJoint(cleanoutnode, null, 0, null);
                        }
                        // 掃除口付ジョイントの角度を設定する
                        if (handleAngle.HasValue)
                        {
                            lastNode.SetWorkAngle(handleAngle.Value);
                        }
                        this.CreateJoint(lastNode, null, 0, null);
                        // 接続し直した部分の終端現品を掃除口付ジョイントに合わせて角度付けする
                        FacilityEntity endroutefec = this.FindFacilityEntity(lastNode);
                        if (endroutefec != null)
                        {
                            // Only when the end entity's parts ID passes IsMdJointCo is the end
                            // part turned to match the cleanout joint.
                            if (endroutefec.PartsID.IsMdJointCo())
                            {
                                ChainedItem chaineditem = null;
                                // Finds the first non-route main node among all entries but the
                                // last, rebuilds it and takes its chained item on the port toward
                                // the next entry; i+1 stays in range because the loop stops one
                                // early.
                                for (int i = 0; i < cleanctionNode.Count - 1; i++)
                                {
                                    if (chaineditem != null)
                                    {
                                        break;
                                    }
                                    if (!cleanctionNode[i].IsRoute())
                                    {
                                        if (cleanctionNode[i].IsMainNode())
                                        {
                                            this.CreateJoint(cleanctionNode[i], null, 0, null);
                                            FacilityEntity fec = this.FindFacilityEntity(cleanctionNode[i]);
                                            if (fec != null)
                                            {
                                                chaineditem = fec.GetChainedItem((short)cleanctionNode[i].GetPortNo(cleanctionNode[i + 1]));
                                            }
                                        }
                                    }
                                }
                                // If no entry gave a chained item, node is rebuilt and its item on
                                // the port toward the first entry is used instead.
                                if (chaineditem == null)
                                {
                                    this.CreateJoint(node, null, 0, null);
                                    FacilityEntity fec = this.FindFacilityEntity(node);
                                    if (fec != null)
                                    {
                                        chaineditem = fec.GetChainedItem((short)node.GetPortNo(cleanctionNode[0]));
                                    }
                                }
                                if (chaineditem != null)
                                {
                                    // Aligns the end entity with the chosen chained item; nothing
                                    // is aligned if neither lookup found one.
                                    AgreementRotateCapJoint(chaineditem, endroutefec, lastNode);
                                }
                            }
                        }
                    }
                    // True is returned whenever the list is non-empty and no early false was hit,
                    // including when parentroutenode is null and nothing moved.
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 起点ノードから管路の系統を階層ごとに収集する
        /// </summary>
        /// <param name="startNode">起点ノード</param>
        private int GetRootNodes(ContainerNode startNode, ref List<List<DbEntity>[]> rootList, ref Dictionary<uint, EdaAttribute> EdaAttrDic)
        {
            // numberingNodes is the visited set that stops a node being walked twice across all
            // levels. lastNodeIDArray holds, for each target, the ID of the node it branches from,
            // index-aligned with targetNodes.
            List<ContainerNode> numberingNodes = new List<ContainerNode>();
            List<List<int>> numberingATTFLAGArray;
            // bendRouteIDs gathers every bend-route ID after the first of each entity's list, and
            // entities with those IDs are later skipped. If GetBendRouteIDs returns [10,11,12],
            // entities 11 and 12 are excluded while 10 is kept.
            List<uint> bendRouteIDs = new List<uint>();
            List<uint> lastNodeIDArray = new List<uint>();
            List<DbEntity>[] startEntsArray = new List<DbEntity>[1];
            List<DbEntity> startEnts = new List<DbEntity>();
            int i, j;
            int dataCount = 0;
            // Next BackDataNo for route entities. It starts at 1, and becomes 2 when the start
            // entity is a route and takes 1, so numbers are sequential in visit order.
            int backdataenumber = 1;
            EdaAttribute currentAttr = null;
            ContainerNode prevNode = startNode;
            numberingNodes.Add(startNode);

            // The start entity is recorded only when it is not a later bend member and
            // IsContainPolyPipe accepts it; its attribute has no parent.
            FacilityEntity startfe = FindEntity(startNode.ID) as FacilityEntity;
            if (startfe != null)
            {
                List<uint> startBendIDs = startfe.GetBendRouteIDs();
                if (startBendIDs != null && startBendIDs.Count > 1)
                {
                    startBendIDs.RemoveAt(0);
                    bendRouteIDs.AddRange(startBendIDs);
                }
                if (!bendRouteIDs.Contains(startfe.ID) && IsContainPolyPipe(startfe))
                {
                    startEnts.Add(startfe);
                    EdaAttribute startAttr = new EdaAttribute();
                    startAttr.parent = currentAttr;
                    startAttr.ID = startfe.ID;
                    startAttr.EntDirection = EdaAttribute.EntityDirection.Right;
                    // Route entities get LengthRange 1.0 and the next BackDataNo; all others get
                    // LengthRange 0.0 and no BackDataNo.
                    if (startfe.ContainerNode.Movement.IsRoute())
                    {
                        startAttr.LengthRange = 1.0;
                        startAttr.BackDataNo = 1;
                        backdataenumber = 2;
                    }
                    else
                    {
                        startAttr.LengthRange = 0.0;
                    }
                    EdaAttrDic[startfe.ID] = startAttr;
                    currentAttr = startAttr;
                }
            }
            List<ContainerNode> targetNodes = new List<ContainerNode>();
            // The first level walks from branch 0 until it reaches a junction or a node already
            // visited. Each accepted entity becomes the child of the previous accepted one, so the
            // attributes form one chain.
            ContainerNode nextNode = startNode.get_Branch(0);
            if (nextNode != null)
            {
                while (!nextNode.Movement.IsJunction() && !numberingNodes.Contains(nextNode))
                {
                    numberingNodes.Add(nextNode);
                    FacilityEntity nextNodeEntity = FindEntity(nextNode.ID) as FacilityEntity;
                    if (nextNodeEntity != null && !bendRouteIDs.Contains(nextNodeEntity.ID))
                    {
                        List<uint> nextBendIDs = nextNodeEntity.GetBendRouteIDs();
                        if (nextBendIDs != null && nextBendIDs.Count > 1)
                        {
                            nextBendIDs.RemoveAt(0);
                            bendRouteIDs.AddRange(nextBendIDs);
                        }
                        if (!bendRouteIDs.Contains(nextNodeEntity.ID) && IsContainPolyPipe(nextNodeEntity))
                        {
                            startEnts.Add(nextNodeEntity);
                            EdaAttribute nextAttr = new EdaAttribute();
                            nextAttr.parent = currentAttr;
                            if (currentAttr != null)
                            {
                                currentAttr.branches.Add(nextAttr);
                            }
                            nextAttr.ID = nextNodeEntity.ID;
                            nextAttr.EntDirection = EdaAttribute.EntityDirection.Right;
                            if (nextNodeEntity.ContainerNode.Movement.IsRoute())
                            {
                                nextAttr.LengthRange = 1.0;
                                nextAttr.BackDataNo = backdataenumber;
                                backdataenumber++;
                            }
                            else
                            {
                                nextAttr.LengthRange = 0.0;
                            }
                            EdaAttrDic[nextNodeEntity.ID] = nextAttr;
                            currentAttr = nextAttr;
                        }
                    }
                    int tempCount = targetNodes.Count;
                    ContainerNode currentNode = nextNode;
                    // GetNumberingNodeOfOtherNodeSide gives the next node away from prevNode; a
                    // rise in targetNodes.Count shows it has also added a branching node.
                    nextNode = nextNode.GetNumberingNodeOfOtherNodeSide(prevNode, targetNodes);
                    prevNode = currentNode;
                    // A newly added target is kept only if its entity exists and contains poly
                    // pipe. Its attachment node ID is then recorded, which keeps targetNodes and
                    // lastNodeIDArray the same length.
                    if (tempCount != targetNodes.Count)
                    {
                        // 検出したノードが管路か確認する
                        int number = targetNodes.Count - 1;
                        FacilityEntity checkfe = FindEntity(targetNodes[number].ID) as FacilityEntity;
                        if (checkfe != null)
                        {
                            if (IsContainPolyPipe(checkfe))
                            {
                                lastNodeIDArray.Add(currentNode.ID);
                            }
                            else
                            {
                                targetNodes.RemoveAt(targetNodes.Count - 1);
                            }
                        } else
                        {
                            targetNodes.RemoveAt(targetNodes.Count - 1);
                        }
                    }
                    // A null next node ends the walk, the same way reaching a junction or a
                    // visited node does.
                    if (nextNode == null)
                    {
                        break;
                    }
                }
            }
            numberingATTFLAGArray = new List<List<int>>();
            // If the first walk accepted no entity, -1 is returned and rootList is not touched.
            if (startEnts.Count > 0)
            {
                // rootList's first entry is a one-element array holding the first walk's entities.
                startEntsArray[0] = startEnts;
                rootList.Add(startEntsArray);

                // Targets on the first level are numbered from 1; three targets give [1,2,3].
                List<int> numberingArray = new List<int>();
                for (i = 0; i < targetNodes.Count; i++)
                {
                    numberingArray.Add(i + 1);
                }
                numberingATTFLAGArray.Add(numberingArray); //第1階層に接続するノードは1から始まる番号

                int level = 1;
                // At most three more levels are collected, so rootList gains at most four entries;
                // it stops early when a level finds no targets.
                while (level <= 3 && targetNodes.Count > 0)
                {
                    // One slot per target; slots for targets that were already visited stay null.
                    List<DbEntity>[] ents = new List<DbEntity>[targetNodes.Count];
                    List<ContainerNode> nextNodes = new List<ContainerNode>();
                    List<uint> connectingIDArray = new List<uint>();
                    List<int> array = new List<int>();
                    i = 0;
                    // ターゲットノードを順次取得して調査する
                    foreach (ContainerNode targetNode in targetNodes)
                    {
                        // Each target is walked like the first level, but attributes attach to the
                        // attribute of the node it branches from, and directions come from
                        // GetDirection.
                        ContainerNode prevBranchNode = targetNode;
                        if (!numberingNodes.Contains(targetNode))
                        {
                            uint lastID = 0;
                            List<DbEntity> targetEnts = new List<DbEntity>();
                            numberingNodes.Add(targetNode);
                            FacilityEntity currentNodeEntity = FindEntity(targetNode.ID) as FacilityEntity;
                            if (currentNodeEntity != null && !bendRouteIDs.Contains(currentNodeEntity.ID))
                            {
                                List<uint> targetBendIDs = currentNodeEntity.GetBendRouteIDs();
                                if (targetBendIDs != null && targetBendIDs.Count > 1)
                                {
                                    targetBendIDs.RemoveAt(0);
                                    bendRouteIDs.AddRange(targetBendIDs);
                                }
                                if (!bendRouteIDs.Contains(currentNodeEntity.ID) && IsContainPolyPipe(currentNodeEntity))
                                {
                                    targetEnts.Add(currentNodeEntity);
                                    EdaAttribute targetAttr = new EdaAttribute();
                                    // The attachment node at index i must already have an
                                    // attribute; the dictionary indexer throws if the key is
                                    // missing. Here i counts every target, skipped ones included,
                                    // which keeps it in step with the attachment list.
                                    EdaAttribute connectingAttr = EdaAttrDic[lastNodeIDArray[i]];
                                    targetAttr.parent = connectingAttr;
                                    connectingAttr.branches.Add(targetAttr);
                                    targetAttr.ID = currentNodeEntity.ID;
                                    // The target's own direction is computed with lastID 0, so it
                                    // comes from geometry; if that gives a direction other than
                                    // Non, the entity becomes lastID for the rest of this branch.
                                    targetAttr.EntDirection = GetDirection(targetNode, ref EdaAttrDic, 0, level);
                                    if (currentNodeEntity.ContainerNode.Movement.IsRoute())
                                    {
                                        targetAttr.LengthRange = 1.0;
                                        targetAttr.BackDataNo = backdataenumber;
                                        backdataenumber++;
                                    }
                                    else
                                    {
                                        targetAttr.LengthRange = 0.0;
                                    }
                                    EdaAttrDic[currentNodeEntity.ID] = targetAttr;
                                    if (targetAttr.EntDirection != EdaAttribute.EntityDirection.Non)
                                    {
                                        lastID = currentNodeEntity.ID;
                                    }
                                    // Later entities on this branch chain onto this attribute; if
                                    // the target was not accepted, they chain onto the last
                                    // attribute accepted before it.
                                    currentAttr = targetAttr;
                                }
                            }

                            ContainerNode branchNode = targetNode.get_Branch( 0 );
                            if (branchNode != null)
                            {
                                while (!branchNode.Movement.IsJunction() && !numberingNodes.Contains(branchNode))
                                {
                                    numberingNodes.Add(branchNode);
                                    FacilityEntity branchNodeEntity = FindEntity(branchNode.ID) as FacilityEntity;
                                    if (branchNodeEntity != null && !bendRouteIDs.Contains(branchNodeEntity.ID))
                                    {
                                        List<uint> branchBendIDs = branchNodeEntity.GetBendRouteIDs();
                                        if (branchBendIDs != null && branchBendIDs.Count > 1)
                                        {
                                            branchBendIDs.RemoveAt(0);
                                            bendRouteIDs.AddRange(branchBendIDs);
                                        }
                                        if (!bendRouteIDs.Contains(branchNodeEntity.ID) && IsContainPolyPipe(branchNodeEntity))
                                        {
                                            targetEnts.Add(branchNodeEntity);
                                            EdaAttribute branchAttr = new EdaAttribute();
                                            branchAttr.parent = currentAttr;
                                            if (currentAttr != null)
                                            {
                                                currentAttr.branches.Add(branchAttr);
                                            }
                                            branchAttr.ID = branchNodeEntity.ID;
                                            // Entities further along the branch copy the direction
                                            // stored under lastID once it is set; before that,
                                            // each is computed from geometry.
                                            branchAttr.EntDirection = GetDirection(branchNode, ref EdaAttrDic, lastID, level);
                                            if (branchNodeEntity.ContainerNode.Movement.IsRoute())
                                            {
                                                branchAttr.LengthRange = 1.0;
                                                branchAttr.BackDataNo = backdataenumber;
                                                backdataenumber++;
                                            }
                                            else
                                            {
                                                branchAttr.LengthRange = 0.0;
                                            }
                                            EdaAttrDic[branchNodeEntity.ID] = branchAttr;
                                            // Only the first entity with a direction other than
                                            // Non sets lastID, so all later entities on the branch
                                            // share its direction.
                                            if (lastID == 0 && branchAttr.EntDirection != EdaAttribute.EntityDirection.Non)
                                            {
                                                lastID = branchNodeEntity.ID;
                                            }
                                            currentAttr = branchAttr;
                                        }
                                    }
                                    int tempCount = nextNodes.Count;
                                    ContainerNode currentNode1 = branchNode;
                                    // Nodes found here become the next level's targets. Unlike the
                                    // first level, they are not filtered by IsContainPolyPipe
                                    // before being queued.
                                    branchNode = branchNode.GetNumberingNodeOfOtherNodeSide(prevBranchNode, nextNodes);
                                    prevBranchNode = currentNode1;
                                    if (tempCount != nextNodes.Count)
                                    {
                                        // 次のノードを検出した場合
                                        connectingIDArray.Add(currentNode1.ID);
                                    }
                                    if (branchNode == null)
                                    {
                                        break;
                                    }

                                }
                            }
                            ents[i] = targetEnts;
                            // Each next-level node inherits the number of the target it branched
                            // from. With numbering [1,2,3], two branches found under target 2
                            // append 2,2.
                            List<int> attrarray = numberingATTFLAGArray[level - 1];
                            int attrCount = array.Count;
                            if (attrCount < nextNodes.Count)
                            {
                                for (j = attrCount; j < nextNodes.Count; j++)
                                {
                                    array.Add(attrarray[i]);
                                }
                            }
                            i++;
                            // dataCount counts the targets actually walked at every level; skipped
                            // targets are not counted.
                            dataCount++;
                        }
                        else
                        {
                            // Skipped targets still advance i, so i keeps matching the numbering
                            // array and lastNodeIDArray.
                            i++;
                        }
                    }
                    rootList.Add(ents);
                    numberingATTFLAGArray.Add(array);
                    // The next level's targets and attachment IDs replace the current ones and
                    // stay index-aligned.
                    targetNodes = nextNodes;
                    lastNodeIDArray = connectingIDArray;
                    level++;
                }
                // 流量計算
                  CalcLengthRange(ref rootList, numberingATTFLAGArray, ref EdaAttrDic);
                GC.KeepAlive(this);
                // Returns the number of targets walked, which is 0 when the first walk found no
                // targets.
                return dataCount;
            }
            else
            {
                GC.KeepAlive(this);
                return -1;
            }
        }

        /// <summary>
        /// Returns Up or Down on the first level, and on deeper levels Left or Right worked out
        /// from an ancestor's Up or Down. It returns Non when no junction, attribute or route
        /// ancestor is found.
        /// </summary>
        private EdaAttribute.EntityDirection GetDirection(ContainerNode startNode, ref Dictionary<uint, EdaAttribute> EdaAttrDic, uint lastID, int echelon)
        {
            EdaAttribute.EntityDirection dir = EdaAttribute.EntityDirection.Non;
            // A known lastID short-cuts the work; the dictionary indexer throws
            // KeyNotFoundException if that ID has no entry.
            if (lastID != 0)
            {
                // 前回結果がある場合は、それと同じにする
                dir = EdaAttrDic[lastID].EntDirection;
            }
            else
            {
                // Climbs parents until one has at least two branch nodes, taken as the junction
                // the start node branches from; reaching the top returns Non.
                ContainerNode node = startNode.Parent;
                if (node == null)
                {
                    GC.KeepAlive(this);
                    return EdaAttribute.EntityDirection.Non;
                }
                while(node.BranchNodeCount < 2)
		        {
                    node = node.Parent;
                    if(node==null)
		            {
                        GC.KeepAlive(this);
                        return EdaAttribute.EntityDirection.Non;
                    }
                }
                if (node != null)
                {
                    // The junction entity's attribute is read by indexer, so it must already be
                    // stored by GetRootNodes.
                    FacilityEntity parentEntity = FindEntity(node.ID) as FacilityEntity;
                    EdaAttribute attr = EdaAttrDic[parentEntity.ID];
                    if (attr == null)
                    {
                        GC.KeepAlive(this);
                        return EdaAttribute.EntityDirection.Non;
                    }
                    // The climb continues to the nearest route node, whose vector is compared with
                    // the start node's vector in XY.
                    while (!node.Movement.IsRoute())
                    {
                        node = node.Parent;
                        if (node == null)
                        {
                            break;
                        }
                    }
                    if (node == null)
                    {
                        GC.KeepAlive(this);
                        return EdaAttribute.EntityDirection.Non;
                    }
                    Math.Point vectorA = node.Movement.Vector;
                    Math.Point vectorB = startNode.Movement.Vector;
                    // On the left side, level 1 gives Up; deeper levels map an Up ancestor to Left
                    // and a Down ancestor to Right.
                    if(vectorA.IsLeftVectorXY(vectorB))
                    {
                        if(echelon==1)
                        {
                            dir = EdaAttribute.EntityDirection.Up;
                        }
                        else
                        {
                            // On level 2 the junction's attribute decides. On deeper levels the
                            // climb from the route node goes on until an entity's attribute is Up
                            // or Down, and returns Non if none is found.
                            if(echelon>2)
                            {
                                // 左右出しの場合、直線付随の場合を上（左）がない場合はなくなるまで繰り返しさかのぼる。
                                FacilityEntity entity;
                                while(true)
                                {
                                    entity = FindEntity(node.ID) as FacilityEntity;
                                    if(entity!=null && EdaAttrDic.ContainsKey(entity.ID))
                                    {
                                        attr = EdaAttrDic[entity.ID];
                                        if(attr!=null)
                                        {
                                            EdaAttribute.EntityDirection item = attr.EntDirection;
                                            if (item == EdaAttribute.EntityDirection.Up || item == EdaAttribute.EntityDirection.Down)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    node = node.Parent;
                                    if(node==null)
                                    {
                                        GC.KeepAlive(this);
                                        return EdaAttribute.EntityDirection.Non;
                                    }
                                }
                                if(node==null)
                                {
                                    GC.KeepAlive(this);
                                    return EdaAttribute.EntityDirection.Non;
                                }
                            }
                            // If the chosen attribute is Left, Right or Non, neither case matches
                            // and dir stays Non.
                            switch(attr.EntDirection)
                            {
                                case EdaAttribute.EntityDirection.Up:
                                    dir = EdaAttribute.EntityDirection.Left;
                                    break;
                                case EdaAttribute.EntityDirection.Down:
                                    dir = EdaAttribute.EntityDirection.Right;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Mirror rules for the other side: level 1 gives Down, an Up ancestor
                        // gives Right and a Down ancestor gives Left. For example, at level 3
                        // under a Down ancestor the result is Left.
                        if (echelon == 1)
                        {
                            dir = EdaAttribute.EntityDirection.Down;
                        }
                        else
                        {
                            if (echelon > 2)
                            {
                                // 左右出しの場合、直線付随の場合を上（左）がない場合はなくなるまで繰り返しさかのぼる。
                                FacilityEntity entity;
                                while(true)
                                {
                                    entity = FindEntity(node.ID) as FacilityEntity;
                                    if(entity!=null && EdaAttrDic.ContainsKey(entity.ID))
                                    {
                                        attr = EdaAttrDic[entity.ID];
                                        if(attr!=null)
                                        {
                                            EdaAttribute.EntityDirection item = attr.EntDirection;
                                            if (item == EdaAttribute.EntityDirection.Up || item == EdaAttribute.EntityDirection.Down)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    node = node.Parent;
                                    if(node==null)
                                    {
                                        GC.KeepAlive(this);
                                        return EdaAttribute.EntityDirection.Non;
                                    }
                                }
                                if(node ==null)
                                {
                                    GC.KeepAlive(this);
                                    return EdaAttribute.EntityDirection.Non;
                                }
                            }
                            switch (attr.EntDirection)
                            {
                                case EdaAttribute.EntityDirection.Up:
                                    dir = EdaAttribute.EntityDirection.Right;
                                    break;
                                case EdaAttribute.EntityDirection.Down:
                                    dir = EdaAttribute.EntityDirection.Left;
                                    break;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return dir;
        }
        /// <summary>
        /// 角度から構成部品の種類と経路の位置 をもとに方向フラグをつくる
        /// </summary> 
        private EdaAttribute.EntityDirection GetHeaderDirection(ContainerNode startNode, ref Dictionary<string, EdaAttribute> EdaAttrDic, uint lastID, int echelon)
        {
            // Same rules as GetDirection, but attributes are keyed by the entity ID's string form.
            EdaAttribute.EntityDirection dir = EdaAttribute.EntityDirection.Non;
            if (lastID != 0)
            {
                // 前回結果がある場合は、それと同じにする
                uint ID = lastID;
                dir = EdaAttrDic[ID.ToString()].EntDirection;
            } else if (echelon == 1)
            {
                // On level 1 the direction is copied from the parent-side route node's attribute;
                // a missing route or key leaves Non.
                ContainerNode routenode = startNode.GetRouteNodeOfParentSide();
                if (routenode != null)
                {
                    uint ID = routenode.ID;
                    if(EdaAttrDic.ContainsKey( ID.ToString()))
                    {
                        uint routeID = routenode.ID;
                        dir = EdaAttrDic[routeID.ToString()].EntDirection;
                    }
                }
            }
            else
            {
                ContainerNode node = startNode.Parent;
                if (node == null)
                {
                    GC.KeepAlive(this);
                    return EdaAttribute.EntityDirection.Non;
                }
                while (node.BranchNodeCount < 2)
                {
                    node = node.Parent;
                    if(node==null)
		            {
                        GC.KeepAlive(this);
                        return EdaAttribute.EntityDirection.Non;
                    }
                }
                if(node != null)
                {
                    // The junction's attribute is read by indexer, so its key must exist.
                    uint tempID = (FindEntity(node.ID) as FacilityEntity).ID;
                    EdaAttribute attr = EdaAttrDic[tempID.ToString()];
                    if (attr == null)
                    {
                        GC.KeepAlive(this);
                        return EdaAttribute.EntityDirection.Non;
                    }
                    while (!node.Movement.IsRoute())
                    {
                        node = node.Parent;
                        if(node == null)
                        {
                            break;
                        }
                    }
                    if (node == null)
                    {
                        GC.KeepAlive(this);
                        return EdaAttribute.EntityDirection.Non;
                    }
                    Math.Point vectorA = node.Movement.Vector;
                    Math.Point vectorB = startNode.Movement.Vector;
                    if(vectorA.IsLeftVectorXY(vectorB))
                    {
                        // Starts from the attribute of the first bend-route ID of the route's
                        // entity and follows parent links until it finds Up or Down; Up maps to
                        // Left and Down to Right here. With no Up or Down up the chain, Non is
                        // returned.
                        uint id = (FindEntity(node.ID) as FacilityEntity).GetBendRouteIDs()[0];
                        attr = EdaAttrDic[id.ToString()];
                        while (attr != null)
                        {
                            EdaAttribute.EntityDirection item = attr.EntDirection;
                            if (item == EdaAttribute.EntityDirection.Up || item == EdaAttribute.EntityDirection.Down)
                            {
                                switch(attr.EntDirection)
                                {
                                    case EdaAttribute.EntityDirection.Up:
                                        dir = EdaAttribute.EntityDirection.Left;
                                        break;
                                    case EdaAttribute.EntityDirection.Down:
                                        dir = EdaAttribute.EntityDirection.Right;
                                        break;
                                }
                                break;
                            }
                            attr = attr.parent;
                        }
                    }
                    else
                    {
                        // Mirror case on the other side: the same parent-link climb, but Up maps
                        // to Right and Down to Left.
                        uint ID = (FindEntity(node.ID) as FacilityEntity).GetBendRouteIDs()[0];
                        attr = EdaAttrDic[ID.ToString()];
                        while (attr != null)
                        {
                            EdaAttribute.EntityDirection item = attr.EntDirection;
                            if (item == EdaAttribute.EntityDirection.Up || item == EdaAttribute.EntityDirection.Down)
                            {
                                switch (attr.EntDirection)
                                {
                                    case EdaAttribute.EntityDirection.Up:
                                        dir = EdaAttribute.EntityDirection.Right;
                                        break;
                                    case EdaAttribute.EntityDirection.Down:
                                        dir = EdaAttribute.EntityDirection.Left;
                                        break;
                                }
                                break;
                            }
                            attr = attr.parent;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return dir;
        }
        /// <summary>
        /// 角度から構成部品の種類と経路の位置 をもとに方向フラグをつくる
        /// 　　引数が違うバージョン
        /// </summary>
        private EdaAttribute.EntityDirection GetHeaderDirection(Math.Point Vector1, Math.Point Vector2)
        {
            // Only two results are possible: Up when IsLeftVectorXY holds for Vector1 with
            // Vector2, otherwise Down, matching the level-1 rule in GetDirection.
            EdaAttribute.EntityDirection dir;
            Math.Point vectorA = Vector1;
            if (!vectorA.IsLeftVectorXY(Vector2))
            {
                dir = EdaAttribute.EntityDirection.Down;
            }
            else
            {
                dir = EdaAttribute.EntityDirection.Up;
            }
            GC.KeepAlive(this);
            return dir;
        }
    }
}
