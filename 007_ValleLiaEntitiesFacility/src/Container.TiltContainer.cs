/*
 * Extends the container with two editing jobs on its node graph: building routes from a
 * selection's unconnected chained items, and tilting selected routes to a slope.
 * AddRouteEntitiesByReverse first gathers the route IDs that lie on the selected lines, then
 * creates a route from every open chained item of each qualifying node, rebuilds joints and
 * returns the new entities along with the input ones. The TiltContainer overloads all feed the
 * eight-parameter version. That version enlarges the set of nodes to tilt, tilts it around a
 * reference node, then realigns, notches, trims, reverses and deletes nodes, regenerates parts and
 * corrects cell pipe heights. GetTiltDistance turns two picked screen points into a signed XY
 * distance along selected routes, which a caller can use before tilting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValleLia.Math;
using System.ComponentModel;

using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using Size = ValleLia.Entities.FacilityItems.Size;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 機器配置物
    /// </summary> 
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {

        #region ルートエンティティ取得


        /// <summary>
        /// 未接続のチェインアイテムからルートを作成し、作成したエンティティを加えて返します
        /// </summary>
        public DbEntities AddRouteEntitiesByReverse( DbEntities ents)
        {
            // The result holds every input entity plus each chain entity created below; when the
            // input is null it is returned empty.
            DbEntities entities = new DbEntities();

            if (ents == null) return entities;
            entities.Add(ents);
            
            ContainerNode node;

            #region ルート基準点を収集


            // IDs of route entities that lie on any selected SingleLine, each kept once. A route
            // outside the selection still counts as anchored if its ID is here.
            List<uint> centerList = new List<uint>();

            foreach (DbEntity entitie in ents.Values)
            {
                if (entitie is SingleLine == false) continue;

                SingleLine line = (SingleLine)entitie;
                if (line.OnLineIDs == null) continue;

                foreach (uint id in line.OnLineIDs)
                {
                    if (centerList.Contains(id) == true) continue;

                    // The as-cast turns entities that are not FacilityEntity into null, so they
                    // are ignored, as are entities that are not routes.
                    FacilityEntity fent = FindEntity(id) as FacilityEntity;
                    if (fent != null && fent.IsRoute() == true) centerList.Add(id);
                }
            }//////
            #endregion/////


            PartsSubSet partsSubSet = null;

            foreach (DbEntity entitie in ents.Values)
            {
                // Only non-route nodes that have a facility shape, can change parts and have
                // flexible movement are handled; every other entity is skipped without change.
                node = GetNode(entitie.ID);

                FacilityEntity shape = entitie as FacilityEntity;
                if (shape == null
                    || node == null
                    || node.IsRoute() == true
                    || node.Movement.CanChangeParts() == false
                    || node.Movement.IsFlexible() == false) continue;

                // Stays true only while each attached route node is either in the selection or in
                // the anchored list. For example, a node whose two routes are one selected route
                // and one unselected, unanchored route gets false and is skipped.
                bool isCentor = true;

                ContainerNode parentRouteNode;
                // Parent and branch routes share one index range, so i runs over their combined
                // count when passed to GetRouteNode.
                for ( int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    if( isCentor == false) break;

                    parentRouteNode = node.GetRouteNode(i);
                    if (parentRouteNode != null && ents.Contains(parentRouteNode.ID) == false)
                    {
                        isCentor = centerList.Contains(parentRouteNode.ID) && isCentor;
                    }
                }
                if (isCentor == false) continue;

                // Only shapes that have chained items and at least one of them still unconnected
                // get new routes.
                if (shape.ChainedItems != null && shape.ChainedItems.Count != 0 && shape.ChainedItems.IsAllConnect() == false)
                {
                    
                    // Chained items are numbered from 1, so the bound is Count + 1. With three
                    // items, i takes 1, 2 and 3.
                    for (int i = 1; i < (shape.ChainedItems.Count + 1); i++)
                    {
                        ChainedItem aitem = shape.get_ChainedItem(( short)i);
                        // Items with no open end are skipped. A flange shape fails this test for
                        // every item, so it never gets a route.
                        if (aitem == null
                            || aitem.ConnectEnd == false
                            || shape.IsFlange() == true) continue;

                        // On B-shaped nodes, chained item number 1 is never given a route.
                        if (node.IsShapeB() == true && aitem.No == 1) continue;

                        // Cube cylinder canvas and hopper shapes, and raceway or busduct shapes on
                        // X-shaped nodes, are also left without routes.
                        if (shape.IsCubeCylinderCanvas() == true
                            || shape.IsCubeCylinderHopper() == true
                            || (shape.IsElLaceway() == true && node.IsShapeX() == true)
                            || (shape.IsElBusduct() == true && node.IsShapeX() == true)) continue;
                        
                        // Backup runs before each route is added, so it is repeated once per
                        // created route rather than once per call.
                        Backup();


                        // The new route node starts at this chained item. WorkID records which
                        // shape it was made for.
                        ContainerNode newNode = AddRouteNode_ChainedItem(node, aitem);

                        newNode.WorkID = shape.ID;

                        // The previous parts subset is passed back in, so one lookup result can
                        // carry across items and nodes.
                        partsSubSet = FindPartsSubSet(node, partsSubSet);
                        bool routeFlag = false;
                        // CreateMvRoute returns the chain entity for the route, or null. routeFlag
                        // is not read afterwards.
                        FacilityEntity chain = CreateMvRoute(newNode, partsSubSet, null, ref routeFlag);

                        // The main node on the far end of the new route also gets its joint
                        // rebuilt and its work data cleared.
                        ContainerNode parent = newNode.GetMainNodeOfOtherMainNodeSide(node);
                        if( parent != null)
                        {
                            CreateJoint(parent, null, 0, null);
                            parent.ClearWorkData();
                        }
                        newNode.ClearWorkData();
                        // The new node is marked RemakeDelete through FlagOr after its work data
                        // is cleared, so the mark is not wiped by ClearWorkData.
                        newNode.FlagOr = ContainerNode.WorkFlag.RemakeDelete;

                        if (chain != null) entities.Add(chain);

                    }
                    // The direction is recorded before the joint is rebuilt. If the rebuild turns
                    // it sideways or backwards, ReverseFlag is toggled and the joint is rebuilt
                    // again. For example, a base of (1,0,0) and a result of (-1,0,0) are parallel,
                    // but their component is -1, so the node is flipped.
                    Point basePoint = node.Movement.Vector;
                    CreateJoint(node, null, 0, null);

                    Point afterPoint = node.Movement.Vector;
                    
                    if (afterPoint.IsParallel(basePoint) == false || afterPoint.ComponentsOfVector(basePoint) <= 0)
                    {
                        node.Movement.Set(node.Movement.ReverseFlag == false);
                        CreateJoint(node, null, 0, null);
                    }
                }
                
                // Work data is cleared for every node that passed the first filter, whether or not
                // routes were made for it.
                node.ClearWorkData();
            }

            // KeepAlive keeps this container reachable until the method returns.
            System.GC.KeepAlive(this);
            return entities;
        }

        #endregion/////




        #region コンテナ傾斜


        /// <summary>
        /// コンテナを傾斜させます
        /// </summary>
        /// <returns>処理に成功したかどうか</returns>
        public bool TiltContainer(
            DbEntities entities,
            double grade,
            Point referencePosition,
            Dictionary<uint, double> gradeList,
            bool separateFlag,
            bool isAdjustHeight2Points)
        {
            // Uses the reference point's Z as the height, with gradeHeightMode off.
            return TiltContainer(
                entities,
                grade,
                referencePosition,
                referencePosition.Z,
                false,
                gradeList,
                separateFlag,
                isAdjustHeight2Points);
        }


        /// <summary>
        /// コンテナを傾斜させます
        /// </summary>
        /// <returns>処理に成功したかどうか</returns>
        public bool TiltContainer(
            DbEntities entities,
            double grade,
            Point referencePosition,
            Dictionary<uint, double> gradeList,
            bool separateFlag)
        {
            // Uses the reference point's Z as the height, with gradeHeightMode off and
            // separateFlag also serving as isAdjustHeight2Points.
            return TiltContainer(
                entities,
                grade,
                referencePosition,
                referencePosition.Z,
                false,
                gradeList,
                separateFlag,
                separateFlag);
        }


        /// <summary>
        /// コンテナを傾斜させます
        /// </summary>
        /// <returns>処理に成功したかどうか</returns>
        public bool TiltContainer(
            DbEntities entities,
            double grade,
            Point referencePosition,
            double height,
            bool gradeHeightMode,
            Dictionary<uint, double> gradeList,
            bool separateFlag,
            bool isAdjustHeight2Points)
        {
            // Backup runs before any node is changed. It has already run when a missing reference
            // node makes the method return false.
            Backup();

            //傾斜対象のリストを作ります
            List<ContainerNode> tiltList = ToNodeList(entities);


           // コンテナノードのリスト
            List<ContainerNode> lastPartsEliminationRouteList = new List<ContainerNode>();
            List<ContainerNode> mustEliminateRouteList = new List<ContainerNode>();
            
            // ここでルートの基準点対応
            foreach (ContainerNode node in tiltList)
            {
                // The first pass looks only at route nodes. It can add nodes on neighbouring
                // parallel routes, and it can rewrite the node's entry in gradeList.
                if (node.Movement.IsRoute() == true)
                {
                    // boss begins as the main node on the parent side. After the first of the two
                    // loop passes it is replaced by the main node on the branch side.
                    ContainerNode boss = node.GetMainNodeOfParentSide();
                    bool isDefineGradeListFlag = false;
                    if (IsModuleNodeAndRouteNode(boss) == true)
                    {
                        isDefineGradeListFlag = true;
                    }
                    if (mustEliminateRouteList.Contains(boss) == false && TrimNode_CanTiltJunction(boss, true) == true)
                    {
                        mustEliminateRouteList.Add(boss);
                    }

                    // loopCount goes 2, then 1, so the body runs once for the parent-side boss and
                    // once for the branch-side boss.
                    for (uint loopCount = 2; loopCount > 0; loopCount--)
                    {
                        // The boss must not be an end node with a single route, and its parts must
                        // be changeable.
                        if (boss != null 
                            && boss.ParentNodeCount + boss.BranchNodeCount != 1
                            && boss.Movement.CanChangeParts() == true)
                        {
                            // A route running parallel to this node through the boss is considered
                            // only if it is not already selected and IsZeroRoute holds for it.
                            ContainerNode reference = GetRouteNode_ParalleVector(boss, node);
                            if (reference != null 
                                && tiltList.Contains(reference) == false
                                && IsZeroRoute(reference) == true)
                            {
                                // The path from that route to its main nodes must have more than
                                // two entries. It matches only when the boss is at one end and the
                                // other end is a C-shape with changeable parts.
                                List<ContainerNode> list = reference.GetNodes_ToMainNode();
                                if (list != null && list.Count > 2)
                                {
                                    bool isMatch;
                                    if (list[0] == boss)
                                    {
                                        isMatch = list[list.Count - 1].ShapeType == "C"
                                            && list[list.Count - 1].Movement.CanChangeParts() == true;
                                    }
                                    else if (list[list.Count - 1] == boss)
                                    {
                                        isMatch = list[0].ShapeType == "C"
                                            && list[0].Movement.CanChangeParts() == true;
                                    }
                                    else
                                    {
                                        isMatch = false;
                                    }
                                    

                                    if (isMatch == true)
                                    {
                                        // Every node on a matching path that is not yet in the
                                        // tilt list is queued once, to be tilted as well.
                                        foreach (ContainerNode befor in list)
                                        {
                                            if(tiltList.Contains(befor) == false
                                                && lastPartsEliminationRouteList.Contains(befor) == false)
                                            {
                                                lastPartsEliminationRouteList.Add(befor);
                                            }
                                            
                                        }
                                    }
                                }
                            }
                        }//////
                        

                        boss = node.GetMainNodeOfBranchSide();
                        if (IsModuleNodeAndRouteNode(boss) == true)
                        {
                            isDefineGradeListFlag = true;
                        }
                        if (mustEliminateRouteList.Contains(boss) == false && TrimNode_CanTiltJunction(boss, true) == true)
                        {
                            mustEliminateRouteList.Add(boss);
                        }

                    }//////

                    // The entry is rewritten only when a boss on either side is a module-and-route
                    // node and gradeList already has this node's ID. The new value is the node's
                    // current slope, Z over XY length. For example, a vector of (3,4,0.5) gives
                    // 0.5 / 5 = 0.1. Vertical or zero-length XY vectors give 0.
                    if (isDefineGradeListFlag == true && gradeList != null && gradeList.ContainsKey(node.ID))
                    {
                        double gradeListkey = node.Movement.Vector.LengthXY();
                        if (node.Movement.IsVertical() == false
                            && Calc.IsNearZero(gradeListkey) == false)
                        {
                            gradeList[node.ID] = node.Movement.Vector.Z / gradeListkey;
                        }
                        else
                        {
                            gradeList[node.ID] = 0;
                        }
                    }
                }

            }//////

            // The queued nodes are added only after the loop, because adding to tiltList while it
            // is being enumerated would throw.
            tiltList.AddRange(lastPartsEliminationRouteList);


            //傾斜の基準となるコンテナノード
            ContainerNode node2 = null;
            // Picks the node that contains the reference position. When none is found, nothing is
            // tilted and false is returned.
            if (GetTiltReferencePosition(tiltList, referencePosition, ref node2) == false) return false;
            


            //傾斜を基準位置にもとづいて傾けていきます
            List<ContainerNode> twoPointsMoveList = null;
            // The list exists only when two-point height adjustment is requested. When it is null,
            // no node counts as two-point in the steps below.
            if(isAdjustHeight2Points ==true)
            {
                twoPointsMoveList = new List<ContainerNode>();
            }
            TiltNodes(node2, referencePosition, grade, tiltList, height, gradeHeightMode, gradeList, twoPointsMoveList);



            //ノッチとパレットを取得します
            List<ContainerNode> createNodes = Nodes.GetAllNodes();
            List<ContainerNode> trimList = new List<ContainerNode>();

            if (createNodes != null && createNodes.Count > 0)
            {

                // Non-route main nodes with changeable parts, more than one route and a matching
                // step shape are collected here. The notch-tilting step below skips them.
                List<ContainerNode> directionList = new List<ContainerNode>();
                foreach (ContainerNode node in createNodes)
                {
                    if (node.Movement.IsRoute() == false
                        && node.IsNone() == false
                        && node.Movement.CanChangeParts() == true 
                        && node.IsMainNode() == true 
                        && node.ParentNodeCount + node.BranchNodeCount != 1 
                        && node.IsShapeMatchStep() == true) //オブジェクトコンテナ対策
                    {
                        directionList.Add(node);
                    }
                
                }//////





                foreach (ContainerNode node in createNodes)
                {
                    bool isTwoPoints = false;
                    if (twoPointsMoveList != null)
                    {
                        isTwoPoints = twoPointsMoveList.Contains(node);
                    }

                    // Realigns non-route main nodes with changeable parts whose entity has more
                    // chained items than connected routes and no extended chained item.
                    if (node.Movement.IsRoute() == false
                        && node.Movement.CanChangeParts() == true
                        && node.IsNone() == false
                        && node.GetMainNode() == node)
                    {
                        FacilityEntity chain = FindFacilityEntity(node);
                        if(chain != null)
                        {
                            int routeCount = node.ParentNodeCount + node.BranchNodeCount;
                            if (chain.ChainedItems.Count > routeCount
                                && chain.ChainedItems.IsExistExtendChainedItem() == false)
                            {
                                bool isExit = false;
                                // Looks at routes in index order. Only a path that ends in a
                                // non-vertical route and leaves the node through port 1 or 2 is
                                // used; a port of 3, for example, is ignored.
                                for (int j = 0; j < node.ParentNodeCount + node.BranchNodeCount; j++)
                                {
                                    if (isExit) break;

                                    List<ContainerNode> nodeLlist = node.GetNodesToRouteNode(j);
                                    if (nodeLlist != null 
                                        && nodeLlist.Count > 1
                                        && nodeLlist[nodeLlist.Count - 1].Movement.IsVertical() == false )
                                    {
                                        int direcion = (nodeLlist[0].GetPortNo(nodeLlist[1]));
                                        if (direcion == 1 || direcion == 2)
                                        {
                                            ChainedItem chainedItem = chain.get_ChainedItem((short)direcion);
                                            if (chainedItem != null)
                                            {
                                                // The rotation turns the chained item's vector onto
                                                // the direction of the last route, and the node is
                                                // rotated about its own origin. isExit then stops
                                                // the loop, so each node is rotated at most once.
                                                Matrix matrixForChainedItem = GetMatrixforChainedItem(
                                                                                nodeLlist[(nodeLlist.Count - 2)].GetVectorOfRouteNodeSide(
                                                                                                                    nodeLlist[(nodeLlist.Count - 1)])
                                                                                , chainedItem.Vector);

                                                Point baseOrign = node.Movement.OrignPoint;

                                                RotateNode(node, baseOrign, matrixForChainedItem);
                                                
                                                isExit = true;
                                                continue;
                                            }
                                        }
                                    }                                                

                                }
                            }
                        }
                    }
                    

                    //ジャンクションの修正
                    if (node.IsNone() == false)
                    {
                        // Every node that is not None gets its junction adjusted, including route
                        // nodes.
                        TiltJunction(node);
                    }



                    //ノッチを描きます
                    if (node.Movement.IsRoute() == false
                        && node.IsNone() == false
                        && node.GetMainNode() == node
                        && node.ParentNodeCount + node.BranchNodeCount != 1
                        || (isTwoPoints == true && separateFlag == false))
                    {
                        // Route tilting is skipped for two-point nodes when not separating; those
                        // nodes go straight to the origin update below.
                        if (isTwoPoints == false || separateFlag == true)
                        {
                            if (directionList.Contains(node) == false)//1115Add
                            {
                                //establish facility.spのテンプレートファイルのワークBreak(STRのみ)を含むルートは傾けない
                                if (node.Movement.ShapeType != "S(H)" || IsMatchChainedItem(node, null) == false)
                                {
                                    // For each route whose last node cannot tilt, the node is
                                    // added once to trimList. If that route's vector is not near
                                    // the XY plane, the node is also brought onto it.
                                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                                    {
                                        List<ContainerNode> drawList = node.GetNodesToRouteNode(i);
                                        if (drawList != null
                                            && drawList.Count > 1
                                            && CanTilt(drawList[(drawList.Count - 1)]) == false)
                                        {
                                            if (trimList.Contains(node) == false) trimList.Add(node);

                                            Point vector = drawList[(drawList.Count - 1)].Movement.Vector;
                                            if (vector.IsNearXY() == false)
                                            {
                                                if (node.IsWedgeNode() == true)
                                                {
                                                    ///Wedgeはルート歪み原因になるため処置
                                                    Point prev = node.Movement.OrignPoint;
                                                    Line line2 = drawList[(drawList.Count - 1)].Movement.GetLine();
                                                    // A wedge node is not tilted. Instead its origin is
                                                    // projected onto the route line, and the node is
                                                    // marked RemakePoint by assignment rather than by
                                                    // FlagOr.
                                                    Point trimPoint = line2.Project(prev);
                                                    node.Movement.Set(trimPoint);
                                                    node.Flag = ContainerNode.WorkFlag.RemakePoint;
                                                }
                                                else
                                                {
                                                    TiltNode(drawList[(drawList.Count - 1)], node);
                                                }
                                            }
                                        }

                                    }//////
                                }

                            }
                        }


                        // Runs for nodes marked for point remake, which includes wedge nodes just
                        // moved, and for two-point nodes while not separating.
                        if (node.IsOnRemakePoint() == true || (isTwoPoints == true && separateFlag == false))
                        {
                            //分割時に面ぶつかりエラーが起きないように対策 拡張ワーク増加対策
                            bool isPre = false;
                            FacilityEntity shape = null;
                            // isPre is checked only for nodes that can change parts but cannot
                            // turn. shape stays null for every other node.
                            if (node.Movement.CanChangeParts() == true && node.Movement.CanTurn() == false)
                            {//プレマ機対策
                                shape = FindFacilityEntity(node);
                                if (shape != null)
                                {
                                    isPre = shape.IsInpreMachine();
                                }
                            }
                            
                            // When separating, fixed-part or pre-machine nodes lose their notch.
                            // Because shape is found only for nodes with changeable parts, the ID
                            // zeroing below can happen only when isPre is true and the node has a
                            // single route.
                            if (separateFlag == true && (node.Movement.CanChangeParts() == false || isPre == true))
                            {//プレマ対策 separateFlag == trueのみ動作
                                RemoveNotch(node);

                                //ボイドノードを消す分割時に使用
                                if (node.ParentNodeCount + node.BranchNodeCount == 1 && shape != null)
                                {
                                    node.ID = 0;
                                    shape.ContainerID = 0;
                                }
                            }
                            else if (IsModuleNodeAndRouteNode(node) == false)
                            {
                                //モジュールの基準点移動をする1116 Add
                                Point unit = Point.ZVector;
                                // Other nodes that are not module-and-route nodes have their
                                // origin list replaced, using SetDrop for the node and the Z unit
                                // vector.
                                ReplaceOrignPoint_List(node, SetDrop(node),
                                                        unit, null, true, false, false, 0, false, ValleLia.Application.PlanMode);
                            }
                        }
                    }

                    //ドアノブも傾ける
                    if( node.Movement.IsRoute() == false
                        && node.Movement.CanChangeParts() == false
                        && isTwoPoints == true && separateFlag == true)
                    {
                        Chamber chain = FindFacilityEntity(node) as Chamber;
                        if (chain != null)
                        {
                            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                            {
                                List<ContainerNode> nodeLlist = node.GetNodesToRouteNode(i);
                                if (nodeLlist != null && nodeLlist.Count > 1)
                                {
                                    ChainedItem item = chain.GetChainedItem((short)node.GetPortNo(nodeLlist[1]));
                                    if (item != null)
                                    {
                                        // Each route is trimmed at the chained item point of the
                                        // port it leaves from. The chained item found at the new
                                        // route end with the same vector then takes over the old
                                        // item's number.
                                        TrimNode(nodeLlist[(nodeLlist.Count - 1)], nodeLlist[(nodeLlist.Count - 2)], item.Point);
                                        
                                        Point pt = nodeLlist[(nodeLlist.Count - 1)].GetRoutePointOfNodeSide(nodeLlist[(nodeLlist.Count - 2)]);
                                        ChainedItem newItem = chain.GetChainedItem(pt, item.Vector);
                                        if (newItem != null)
                                        {
                                            newItem.No = item.No;
                                            chain.UpdateChainedItem(newItem); 
                                        }
                                    }
                                }
                            }
                        }
                    }//////
                    
                }//////


                //邪魔なノードを削除する
                if (trimList != null)
                {
                    // trimList is never null here. The three loops below are separate passes, so
                    // every node is trimmed before any attached route is reversed, and all
                    // reversals finish before any deletion.
                    if(trimList.Count >0)
                    {
                        foreach (ContainerNode con in trimList)
                        {
                            //削ってもまだ面ぶつかりするノードがある
                            TrimNode(con);
                        }
                    }
                }

                if (trimList != null)
                {
                    if (trimList.Count > 0)
                    {
                        foreach (ContainerNode node in trimList)
                        {//ルート入口ノードを消去します。オープンルートは消去しない
                            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                            {
                                ContainerNode parent = node.GetRouteNode(i);
                                if (parent != null)
                                {
                                    ReverseNode(parent);
                                }
                            }
                        }
                    }
                }
                if (trimList != null)
                {
                    if (trimList.Count > 0)
                    {
                        foreach (ContainerNode node in trimList)
                        {//ルートが消えました。ルートを作れないノードを消去します。
                            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                            {
                                ContainerNode parent = node.GetRouteNode(i);
                                if (parent != null)
                                {
                                    // Each trimmed node tries its attached routes in order and
                                    // stops at the first route for which DeleteNode succeeds.
                                    if (DeleteNode(node, parent, false) == true) break;
                                }
                            }
                        }
                    }
                }
                
            }

            // Parts are regenerated once, after all node edits, even when there were no nodes to
            // process.
            CreateParts(0, null);
            SeparateCreateParts();
            //傾けた後にセル底の配管高さを修正します

            if (createNodes != null && createNodes.Count > 0)
            {
                // For fixed-part non-route nodes that are Cells, the real bottom pipe height is
                // recomputed after parts are rebuilt. This happens only when a bottom pipe is
                // found at a Z clearly above 0. For example, dis 500 and CellStep 150 give 350.
                foreach (ContainerNode node in createNodes)
                {
                    if (node.Movement.IsRoute() == false
                        && node.Movement.CanChangeParts() == false
                        )
                    {
                        Cell chain = FindEntity(node.ID) as Cell;
                        if (chain != null)
                        {
                            double dis = 0;
                            Point pt = new Point();
                            if (chain.ChainedItems.GetBottomPipeHeight(ref dis, ref pt) == true)
                            {
                                double h = pt.Z;
                                if (h > 0 && Calc.IsNearZero(h) == false)
                                {
                                    dis = dis - chain.CellStep;
                                    chain.CellBottomRealPipeHeight = dis;//計算し直し
                                }
                            }
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);
            // Once a reference node has been found, the result is always true.
            return true;
        }


        /// <summary>
        /// コンテナを傾斜させます
        /// </summary>
        /// <returns>処理に成功したかどうか</returns>
        public bool TiltContainer(
            DbEntities entities,
            double grade,
            Point referencePosition,
            double height,
            Dictionary<uint, double> gradeList,
            bool separateFlag)
        {
            // This overload passes an explicit height with gradeHeightMode on, and separateFlag
            // also serves as isAdjustHeight2Points.
            bool isAdjustHeight2Points = separateFlag;
            return TiltContainer(
                entities,
                grade,
                referencePosition,
                height,
                true,
                gradeList,
                separateFlag,
                isAdjustHeight2Points);
        }


        /// <summary>
        /// 2点を結んだ時のコンテナの長さを取得する
        /// </summary>
        /// <returns>処理に成功したかどうか</returns>
        public bool GetTiltDistance(
            DbEntities entities,
            Viewport viewport,
            Point selPoint1,
            Point selPoint2,
            ref uint baseID,
            ref Point basePoint,
            ref Point basePoint2,
            ref double pointDistanceLength,
            ref int errMsgNo)
        {
            //初期化
            errMsgNo = 0;

            if (entities == null || entities.Count == 0)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            
            // Only selected entities that resolve to route nodes take part. With none, the method
            // returns false.
            List<ContainerNode> tiltList = new List<ContainerNode>();

            foreach (DbEntity entitie in entities.Values)
            {
                ContainerNode node = GetNode(entitie.ID);
                if (node != null && node.IsRoute() == true)
                {
                    tiltList.Add(node);
                }
            }

            if (tiltList.Count == 0)
            {
                System.GC.KeepAlive(this);
                return false;
            }


            // Each pick is matched to the nearest selected route node, and each location is the
            // pick projected onto that node's line.
            ContainerNode node1 = GetNearPointRouteNode(tiltList, viewport, selPoint1);
            ContainerNode node2 = GetNearPointRouteNode(tiltList, viewport, selPoint2);
            if (node1 != null && node2 != null)
            {
                Line line1 = node1.Movement.GetLine();
                Point location1 = GetOnLinePoint(line1, viewport, selPoint1);

                Line line2 = node2.Movement.GetLine();
                Point location2 = GetOnLinePoint(line2, viewport, selPoint2);

                ContainerNode node3 = null;
                // Each location must resolve back to the same node it was projected from;
                // otherwise the picks are rejected.
                if (GetTiltReferencePosition(tiltList, location1, ref node3) == false || node3 != node1)
                {
                    return false;
                }
                node3 = null;
                if (GetTiltReferencePosition(tiltList, location2, ref node3) == false || node3 != node2)
                {
                    return false;
                }

                // On a single route the XY distance is signed by the route direction. For example,
                // with a vector of (1,0,0), from x=10 to x=4 gives -6.
                if (node1 == node2)
                {
                    pointDistanceLength = location1.DistanceXY(location2);
                        
                    Point vec = node1.Movement.Vector;
                    Point lenVec = location2 - location1;

                    if (lenVec.ComponentsOfVector(vec) < 0)
                    {
                        pointDistanceLength = -(pointDistanceLength);
                    }
                }
                else
                {
                    // Across routes, the branch side is tried first and gives a positive distance:
                    // from the node's branch-side end to location1, plus the path distance. If
                    // that fails, the parent side gives the same sum negated.
                    double dist = 0;

                    ContainerNodeCollection nodeList = new ContainerNodeCollection();
                    if (GetDistanceXYRouteToRoute(node1, node1.GetMainNodeOfBranchSide(), node2, location2, nodeList, ref dist) == true)
                    {
                        Point prev = node1.GetRoutePointOfNodeSide(node1.GetMainNodeOfBranchSide());
                        pointDistanceLength =( prev.DistanceXY(location1) + dist);

                    }
                    else
                    {
                        ContainerNodeCollection nodeList2 = new ContainerNodeCollection();
                        

                        if (GetDistanceXYRouteToRoute(node1, node1.GetMainNodeOfParentSide(), node2, location2, nodeList2, ref dist) == false)
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }

                        Point prev = node1.GetRoutePointOfNodeSide(node1.GetMainNodeOfParentSide());
                        pointDistanceLength = -(prev.DistanceXY(location1) + dist);

                    }
                }
                    
                baseID = node1.ID;
                basePoint = location1;
                basePoint2 = location2;
                    
                // Walks node1's main road toward the parent, then toward its first branch.
                // errMsgNo becomes 1 if node2 is on neither side, or 2 if it is there but an
                // unselected route comes first. The result is still true.
                if(node1 != node2)
                {
                    bool isCompleteFlag = false;
                    List<ContainerNode> allTiltLIst = new List<ContainerNode>();
                    List<ContainerNode> nodeList1 = node1.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(node1.Parent);
                    for (uint i = 2; i > 0; i--)
                    {
                        if(nodeList1.Contains(node2) == true)
                        {
                            isCompleteFlag = true;
                        }

                        for (int j = 0; j < nodeList1.Count; j++)
                        {
                            if (nodeList1[j].IsRoute() == false) continue;
                            // Collection on each side stops at the first route node that is not in
                            // the selection.
                            if (tiltList.Contains(nodeList1[j]) == false) break;

                            allTiltLIst.Add(nodeList1[j]);
                        }
                        nodeList1 = node1.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(node1.get_Branch(0));
                    }
                    bool isEnableAll = allTiltLIst.Contains(node2);

                    if (isCompleteFlag == false)
                    {
                        errMsgNo = 1;
                    }
                    else if(isEnableAll == false)
                    {
                        errMsgNo = 2;
                    }

                    
                }
                System.GC.KeepAlive(this);
                return true;
            }
            // Reached when either pick finds no nearby route node. The outputs are left unchanged.
            return false;
        }

        #endregion/////



    }
}
