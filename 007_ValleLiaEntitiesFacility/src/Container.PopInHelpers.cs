/*
 * Container helpers that rework duct and pipe routes after the drawing palette is chosen. They
 * resize every route that shares a key route's size, settle connect-joint parts and wedge nodes
 * when a duct is popped into piping, and collect and pin end nodes. They also delete or rebuild
 * routes that have only one free end, and match cardboard-duct or refrigerant-pipe sizes to
 * changed parts subsets. Methods that rebuild parts call Backup before changing nodes, set work
 * values and WorkFlag bits on ContainerNode objects, move or TrimNode end nodes, and then call
 * CreateParts once. Nodes are reached from routes through GetNode, GetMainNodeOfParentSide and
 * GetMainNodeOfBranchSide, and entities from nodes through FindEntity or FindFacilityEntity.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナ構造体
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region 配管作図時のパレット作成以降の処理

        #region ダクトのようなサイズで配管を行う場合、作図中にダクトの同一サイズをまとめて修正する処理

        /// <summary>
        /// ダクトのようなサイズで配管を行う場合、作図中にダクトの同一サイズをまとめて修正する処理
        /// </summary>
        /// <param name="keyRouteNode">キールートノード</param>
        /// <param name="sizeRouteNode">サイズを変更するルートノード</param>
        /// <param name="edgeNodes">同一サイズで指定された図面の端の枝ノードのリスト</param>
        /// <param name="sizeChengeRouteEntities">サイズ変更するルートエンティティ情報</param>
        public bool ResizeRoutes_SameSizeAsReferenceRoute(ContainerNode keyRouteNode, ContainerNode sizeRouteNode,
            List<ContainerNode> edgeNodes, DbEntities sizeChengeRouteEntities)
        {
            // 端のノードの位置の点が、ルートの端点にいないかどうかのリスト
            List<bool> isNodeOnKeyRouteLine = new List<bool>();

            // 端のノードの位置
            List<Point> edgeNodePoints = new List<Point>();

            // Each edge node's origin and a flag are stored in the same order as edgeNodes. The
            // restore loop at the end reads both lists by the same index, so they must stay
            // parallel to edgeNodes.
            foreach (ContainerNode edgeNode in edgeNodes)
            {
                // 座標リストに格納
                edgeNodePoints.Add(edgeNode.Movement.OrignPoint);

                // When GetRouteNode(0).IsParentSide(edgeNode) holds, the origin is compared with
                // the start point S of that route's line; otherwise it is compared with the end
                // point E. A true entry means the origin is not near that end. Every edge node is
                // expected to have a route at index 0.
                if (edgeNode.GetRouteNode(0).IsParentSide(edgeNode))
                {
                    Line routeLine = edgeNode.GetRouteNode(0).Movement.GetLine();
                    isNodeOnKeyRouteLine.Add(!edgeNode.Movement.OrignPoint.IsNear(routeLine.S));
                }
                else
                {
                    Line routeLine = edgeNode.GetRouteNode(0).Movement.GetLine();
                    isNodeOnKeyRouteLine.Add(!edgeNode.Movement.OrignPoint.IsNear(routeLine.E));
                }
            }

            // キールートの要素を変更する準備
            Size routeSize = GetRouteEntitySize(sizeRouteNode);
            // routeSize is the size taken from sizeRouteNode, and keyRouteSize is the key route's
            // current size. If either size or the key route's parts subset is null, nothing is
            // changed and false is returned.
            Size keyRouteSize = GetRouteEntitySize(keyRouteNode);
            PartsSubSet keyRoutePartsSubSet = FindEntity(keyRouteNode.PartsSubSetID) as PartsSubSet;

            if (routeSize != null && keyRouteSize != null && keyRoutePartsSubSet != null)
            {
                // キールートの要素状態の変更
                if (!ExchangeSizeByRoutePartsSubSet(routeSize, keyRouteSize, keyRoutePartsSubSet))
                {
                    // A failed subset exchange returns before Backup, so no node has been flagged
                    // or moved at that point.
                    return false;
                }

                // Backup runs only after the subset exchange succeeded, and before any node flag
                // or position below is changed.
                Backup();

                ContainerNodeCollection cloneRouteNodes = new ContainerNodeCollection();

                // 図面にある全てのルートを調べる
                foreach (ContainerNode node in GetAllNodes())
                {
                    // A candidate must be a route and must be listed in sizeChengeRouteEntities.
                    // Its branch-side and parent-side main nodes, where present, must both allow
                    // CanChangeParts.
                    if (!node.IsRoute())
                    {
                        continue;
                    }

                    // 同サイズとして指定されていなければ対象外
                    if (!sizeChengeRouteEntities.Contains(node.ID))
                    {
                        continue;
                    }

                    // 枝側ができない場合はできない
                    if (node.GetMainNodeOfBranchSide() != null &&
                        !node.GetMainNodeOfBranchSide().Movement.CanChangeParts())
                    {
                        continue;
                    }

                    // 親側ができない場合はできない
                    if (node.GetMainNodeOfParentSide() != null &&
                        !node.GetMainNodeOfParentSide().Movement.CanChangeParts())
                    {
                        continue;
                    }

                    Size size = GetRouteEntitySize(node);

                    // Equality is judged by Size.IsEquals using the size table from
                    // DocumentSettings, against the key route's size before the change.
                    if (size != null && size.IsEquals(keyRouteSize, Size.GetSizeTable(DocumentSettings)))
                    {
                        // Matching IDs are removed from the caller's sizeChengeRouteEntities.
                        // After the call that collection holds only the listed IDs that were not
                        // taken here, including routes skipped because a neighbour could not
                        // change parts.
                        sizeChengeRouteEntities.Remove(node.ID);
                        cloneRouteNodes.Add(node);

                        // 枝側のルートあり
                        if (node.GetMainNodeOfBranchSide() != null)
                        {
                            // The main nodes on both sides of a collected route are marked
                            // RemakeUnconditional before the CreateParts calls below.
                            node.GetMainNodeOfBranchSide().FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }

                        // 親側のルートあり
                        if (node.GetMainNodeOfParentSide() != null)
                        {
                            node.GetMainNodeOfParentSide().FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                    }
                }

                // 修正ルートを格納
                List<ContainerNode> workNodes = new List<ContainerNode>();

                // サイズ変更
                SetWorkSizeNodes(cloneRouteNodes, routeSize, workNodes);

                // SetWorkSizeNodes gives the collected routes routeSize and fills workNodes. Only
                // the work nodes whose Movement allows CanChangeParts are marked RemakeSize.
                foreach (ContainerNode workNode in workNodes)
                {
                    if (workNode.Movement.CanChangeParts())
                    {
                        workNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                    }
                }

                // 端のノードをナッチの位置にして、折り曲げがずれないようにする
                foreach (ContainerNode edgeNode in edgeNodes)
                {
                    // Chained item 1 is used before the rebuild and chained item 2 after it. An
                    // edge node whose entity or chained item is missing stays where it is.
                    if (edgeNode.Movement.IsNotch())
                    {
                        FacilityEntity edgeEntity = FindFacilityEntity(edgeNode);

                        if (edgeEntity != null && edgeEntity.get_ChainedItem(1) != null)
                        {
                            edgeNode.Movement.Set(edgeEntity.get_ChainedItem(1).Point);
                            TrimNode(edgeNode);
                        }
                    }
                }

                // CreateParts runs between EditingModuleAllEntity(true) and
                // EditingModuleAllEntity(false). The second notch pass has to come after this
                // rebuild, because it looks up each edge entity again and reads its chained item
                // 2.
                EditingModuleAllEntity(true);
                CreateParts(0u, null);
                EditingModuleAllEntity(false);

                // 端のノードを反対側のナッチの位置にして、折り曲げがずれないようにする
                foreach (ContainerNode edgeNode in edgeNodes)
                {
                    if (edgeNode.Movement.IsNotch())
                    {
                        FacilityEntity edgeEntity = FindFacilityEntity(edgeNode);

                        if (edgeEntity != null && edgeEntity.get_ChainedItem(2) != null)
                        {
                            edgeNode.Movement.Set(edgeEntity.get_ChainedItem(2).Point);
                            TrimNode(edgeNode);
                        }
                    }
                }

                // 端のノードの位置を戻す
                for (int i = 0; i < edgeNodes.Count; ++i)
                {
                    // Only edge nodes whose origin was away from the route end get their saved
                    // origin back. Nodes that sat on the end keep the point from the second pass.
                    // No CreateParts follows these moves in this method.
                    if (isNodeOnKeyRouteLine[i])
                    {
                        edgeNodes[i].Movement.Set(edgeNodePoints[i]);
                    }
                }

                // リソース保護
                System.GC.KeepAlive(this);
                // True means the subset exchange succeeded, even when no route matched the key
                // size.
                return true;
            }

            // 要素置き換え無し
            // リソース保護
            System.GC.KeepAlive(this);
            return false;
        }
        #endregion

        #region 配管からダクト挿入用の処理

        /// <summary>
        /// コンテナ内での、配管からダクトを挿入するときの、ダクトの部材の整理
        /// </summary>
        /// <param name="routePartsSubSet">ダクトになる部材の部材セット</param>
        /// <param name="minEdgePartsSubSet">ダクト部材セットに繋がる部材の部材セット</param>
        /// <param name="connectNode">ダクトになるコネクトノード</param>
        /// <param name="fullPath">変更後の部材フルパス</param>
        /// <param name="shapeType">変更後の部材の形状タイプ</param>
        /// <param name="ductjointParameters">ダクトジョイントのパラメータ</param>
        public void PopInContainer_AdjustmentDuctParts(PartsSubSet routePartsSubSet, PartsSubSet minEdgePartsSubSet,
            ContainerNode connectNode, ref string fullPath, string shapeType, SettingsProvider ductjointParameters)
        {
            // Pipe-duct to pipe-duct and spira to spira pairs need no adjustment, so fullPath and
            // connectNode are left untouched.
            if ((routePartsSubSet.IsPipeDuct() && minEdgePartsSubSet.IsPipeDuct()) ||
                (routePartsSubSet.IsSpiraDuct() && minEdgePartsSubSet.IsSpiraDuct()))
            {
                System.GC.KeepAlive(this);
                return;
            }
            else if ((routePartsSubSet.IsRectMetalDuct() && minEdgePartsSubSet.IsRectMetalDuct()) ||
                (routePartsSubSet.IsRectCardboardDuct() && minEdgePartsSubSet.IsRectCardboardDuct()) ||
                (routePartsSubSet.IsCircleDuct() && minEdgePartsSubSet.IsCircleDuct()) ||
                (routePartsSubSet.IsRectMetalDuct() && minEdgePartsSubSet.IsSpiraDuct()))
            {
                // This branch covers matching rectangular metal, rectangular cardboard or circle
                // ducts, and a rectangular metal route meeting a spira part. A null or empty
                // fullPath does nothing. Otherwise the folder is the text before the last
                // backslash, so A\B\C gives A\B. fullPath must contain a backslash, because
                // LastIndexOf otherwise returns -1 and Substring throws.
                if (!string.IsNullOrEmpty(fullPath))
                {
                    // フォルダパスに変更
                    string folderPath = fullPath.Substring(0, fullPath.LastIndexOf("\\"));
                    // Because fullPath is a ref parameter, the caller's value is null from here on
                    // in this branch.
                    fullPath = null;
                    connectNode.SetWorkPath(folderPath);
                    connectNode.SetWorkShapeType(shapeType);
                    connectNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

                    // CreateJoint builds the joint from the work path and shape just set. The
                    // later steps run only if the result's PartsFolderFullID equals folderPath.
                    // Otherwise the work values and the RemakeUnconditional flag set above stay as
                    // they are.
                    FacilityEntity newEntity = CreateJoint(connectNode);

                    // ジョイント要素ができたら
                    DuctParts ductParts = newEntity as DuctParts;

                    if (newEntity != null &&
                        newEntity.PartsFolderFullID == folderPath)
                    {
                        // 部材リソースがセットできていたら

                        // ダクトになる部材の部材セット
                        if (connectNode.PartsSubSetID != minEdgePartsSubSet.ID)
                        {
                            // ダクトになる部材の部材セットとダクトの部材セットが違う場合はサブセットを変更したフォルダパスを求める
                            // 部材置き換え
                            // ルートがメタルダクトでバートが薄板スパイラルダクトの場合は、フォルダ名置き換えはしない。
                            if (!(routePartsSubSet.IsRectMetalDuct() &&
                                minEdgePartsSubSet.IsSpiraDuct()))
                            {
                                // When the connect node's subset differs from minEdgePartsSubSet,
                                // the folder is recomputed for the connect node's own subset. A
                                // rectangular metal route meeting a spira part keeps the folder
                                // unchanged.
                                folderPath = GetPartsPathForChangeSubsetSheetID(folderPath, FindPartsSubSet(connectNode.PartsSubSetID));
                            }
                        }

                        // The work path and shape are set again so that a recomputed folder takes
                        // effect. Duct joint parameters are attached only when the created joint
                        // is DuctParts and parameters were given.
                        connectNode.SetWorkPath(folderPath);
                        connectNode.SetWorkShapeType(shapeType);

                        // ダクトの接続点だったら
                        if (ductParts != null && ductjointParameters != null)
                        {
                            // ダクトジョイント接続アイテムにパラメータをセット
                            connectNode.WorkDuctParameter = ductjointParameters;
                        }
                    }
                }
            }
            else if (routePartsSubSet.IsDuct() && minEdgePartsSubSet.IsDuct() &&
                connectNode.PartsSubSetID != minEdgePartsSubSet.ID)
            {
                // ダクトに繋がっているダクトがダクト部材の部材セットと違っていたら

                // コネクト部材を削除
                fullPath = null;
                // Both are ducts but in different subsets, so the connect part is deleted and the
                // caller's fullPath is cleared.
                DeleteEntity(connectNode);
                // Flag is assigned outright here, rather than through the FlagOr used in the other
                // branches.
                connectNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
            }

            // リソース保護
            System.GC.KeepAlive(this);
        }

        #endregion

        #region 配管からダクト挿入用の処理(オーバーラップ判定処理)
        /// <summary>
        /// コンテナ内での、配管からダクトを挿入するときの、オーバーラップのルートがダクトルートかどうかを判定し、オーバーラップルートがダクトルートなら
        /// ダクトのオーバーラップルートをできるよう、ダクトルート情報をスワップするかどうかを判定するメソッド
        /// </summary>
        /// <param name="case1ConnectNode">コネクトノード</param>
        /// <param name="case1EdaRouteNode">枝ルートノード</param>
        /// <param name="case1DirectionRouteNode">方向ルートノード</param>
        /// <param name="case1DivideRouteNode">分岐ルートノード</param>
        /// <param name="case1OverLapRouteNode">オーバーラップルートノード</param>
        /// <param name="connectNode">ダクトの場合のコネクトノード</param>
        /// <param name="edaRouteNode">ダクトの場合の枝ルートノード</param>
        /// <param name="directionRouteNode">ダクトの場合の方向ルートノード</param>
        /// <param name="divideRouteNode">ダクトの場合の分岐ルートノード</param>
        /// <param name="overLapRouteNode">ダクトの場合のオーバーラップルートノード</param>
        /// <returns>オーバーラップしている場合はtrue</returns>
        public bool PopInContainer_IsOverLapCheck(ref ContainerNode case1ConnectNode, ref ContainerNode case1EdaRouteNode,
                    ref ContainerNode case1DirectionRouteNode, ref ContainerNode case1DivideRouteNode, ref ContainerNode case1OverLapRouteNode,
                    ref ContainerNode connectNode, ref ContainerNode edaRouteNode, ref ContainerNode directionRouteNode, ref ContainerNode divideRouteNode,
                    ref ContainerNode overLapRouteNode)
        {
            // Two candidate sets are compared: the case1 parameters and the duct parameters.
            // Through the ref parameters, nodes may be exchanged within each set and between the
            // sets.
            bool bIsOverLap = false;
            bool bIsSwap = false;
            bool b1IsDivideDir;
            bool b2IsDivideDir;

            #region オーバーラップの検査処理

            // b1IsDivideDir and b2IsDivideDir first mean that the set's direction route is its
            // overlap route. They are reused further down for the divide route.
            if (case1OverLapRouteNode != null &&
                object.ReferenceEquals(case1DirectionRouteNode, case1OverLapRouteNode))
            {
                b1IsDivideDir = true;
            }
            else
            {
                b1IsDivideDir = false;
            }

            if (overLapRouteNode != null &&
                object.ReferenceEquals(directionRouteNode, overLapRouteNode))
            {
                b2IsDivideDir = true;
            }
            else
            {
                b2IsDivideDir = false;
            }

            // Priority runs set 1 direction, then set 2 direction, then either divide route.
            // Example: if only directionRouteNode equals overLapRouteNode, the result is true and
            // bIsSwap moves the second set into the case1 parameters.
            if (b1IsDivideDir)
            {
                bIsOverLap = true;
            }
            else if (b2IsDivideDir)
            {
                bIsOverLap = true;
                bIsSwap = true;
            }
            else
            {
                // Neither direction route overlaps, so the divide routes are tested in the same
                // way.
                if (case1OverLapRouteNode != null &&
                    object.ReferenceEquals(case1DivideRouteNode, case1OverLapRouteNode))
                {
                    b1IsDivideDir = true;
                }
                else
                {
                    b1IsDivideDir = false;
                }

                if (overLapRouteNode != null &&
                    object.ReferenceEquals(divideRouteNode, overLapRouteNode))
                {
                    b2IsDivideDir = true;
                }
                else
                {
                    b2IsDivideDir = false;
                }

                if (b1IsDivideDir || b2IsDivideDir)
                {
                    bIsOverLap = true;

                    #region 分岐ルートを変更

                    // A divide-route overlap exchanges divide and direction in both sets. The
                    // overlapping route is then held as the direction route, as in the first two
                    // cases.
                    SwapNode(ref case1DivideRouteNode, ref case1DirectionRouteNode);
                    SwapNode(ref divideRouteNode, ref directionRouteNode);
                    #endregion

                    // The sets are also exchanged only when set 1 did not match, so set 1 wins
                    // when both match. Example: b1 false and b2 true give bIsSwap true.
                    bIsSwap = !b1IsDivideDir;
                }
            }

            #endregion

            // All five pairs are exchanged together so each set's nodes stay together. Whenever
            // true is returned, the case1 direction route is the case1 overlap route.
            if (bIsSwap)
            {
                SwapNode(ref case1OverLapRouteNode, ref overLapRouteNode);
                SwapNode(ref case1ConnectNode, ref connectNode);
                SwapNode(ref case1EdaRouteNode, ref edaRouteNode);
                SwapNode(ref case1DirectionRouteNode, ref directionRouteNode);
                SwapNode(ref case1DivideRouteNode, ref divideRouteNode);
            }

            // False means no direction or divide route of either set equals its overlap route, and
            // in that case no parameter was changed.
            return bIsOverLap;
        }

        #endregion

        #region 配管からダクト挿入用の処理(入側楔の傾斜が入側の真後ろにある場合の、入側楔の挿入側のダクトバンドに含まれている出側楔の先端のサイズを調整する処理)
        /// <summary>
        /// コンテナでの、配管からダクトを挿入するときにある特殊な形状になる場合の、コネクトノードのコネクトジョイントのサイズを調整することを行う
        /// </summary>
        /// <param name="connectNode">配管とダクトを繋げるコネクトノード</param>
        public void PopInContainer_TrimWedgeEdgeRoute(ContainerNode connectNode)
        {
            // ダクトの入側楔の傾斜ルートが配管にはめられる場合、ダクトバンドのサイズを制限する処理
            ContainerNode wedgeBranchRouteNode = connectNode.GetWedgeBranchRouteNode();

            // Nothing happens when connectNode has no wedge branch route.
            if (wedgeBranchRouteNode != null)
            {
                // The candidate end is the node reached from the wedge branch route toward its
                // branching node, on the side away from connectNode.
                ContainerNode connectJointWedgeBranchRouteParentNode = wedgeBranchRouteNode.GetNodeToBranchingNodeOfOtherNodeSide(connectNode);

                // The candidate qualifies only with ID 0 and exactly one parent-or-branch
                // neighbour, so no other route hangs off it.
                if (connectJointWedgeBranchRouteParentNode != null &&
                    connectJointWedgeBranchRouteParentNode.ID == 0 && // 起点は引ける
                    connectJointWedgeBranchRouteParentNode.ParentNodeCount + connectJointWedgeBranchRouteParentNode.BranchNodeCount == 1
                    // 子ルートがない
                    )
                {
                    // 下処理

                    Joint connectJoint = this.FindEntity(connectNode.ID) as Joint;

                    // ダクトの入側楔ノードの配管をFindEntity
                    FacilityEntity parentEntity = FindFacilityEntity(wedgeBranchRouteNode);

                    // A joint is created only when the wedge branch entity exists, is a pipe or
                    // connectNode already has a Joint, and is a route for which IsDisplayPrimitive
                    // is false.
                    if (parentEntity != null)
                    {
                        // パイプか、コネクトジョイントがあったら
                        if (parentEntity.IsPipe() || connectJoint != null)
                        {
                            // 図面の端部ノードをコネクトジョイントの停止点に移動する

                            if (parentEntity.IsRoute() && !parentEntity.IsDisplayPrimitive())
                            {
                                // ルートで表示させないプリミティブではないことを確認

                                // 入側楔の傾斜ノードを継続させるためにコネクトジョイントを作る
                                FacilityEntity newEntity = CreateJoint(connectNode);

                                // The end node moves to chained item 2 of the new joint and is
                                // trimmed. Neither Backup nor CreateParts is called around this
                                // move.
                                if (newEntity != null && newEntity.get_ChainedItem(2) != null)
                                {
                                    // ノードをジョイントの停止点に移動する
                                    connectJointWedgeBranchRouteParentNode.Movement.Set(newEntity.get_ChainedItem(2).Point);
                                    TrimNode(connectJointWedgeBranchRouteParentNode);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 配管からダクト挿入用の処理(入側楔の傾斜が傾斜のちょうど反対にあって、親ルートと子ルートが同じ始点を持つ場合に当たったら入側を出側にスワップして親ルートを新規で追加する処理)
        /// <summary>
        /// コンテナでの、配管からダクトを挿入するときにある特殊な形状になる場合の、楔の挿入ノードを反対方向に向かせる
        /// </summary>
        /// <param name="connectNode">配管とダクトを繋げるコネクトノード</param>
        public void PopInContainer_RevrseWedgeNode(ContainerNode connectNode, Point backUpVector, Point backUpYVector)
        {
            // The empty branches act as filters. Nothing changes unless connectNode's entity is a
            // DuctJoint that is a bump hopper or cube cylinder bump hopper and a wedge parent
            // route exists.
            DuctJoint ductJoint = this.FindEntity(connectNode.ID) as DuctJoint;

            if (ductJoint == null)
            {
            }
            else if (!ductJoint.IsBumpHopper() && !ductJoint.IsCubeCylinderBumpHopper())
            {
            }
            else if (connectNode.GetWedgeParentRouteNode() == null)
            {
            }
            else
            {
                // ダクト楔を逆にする
                if (connectNode.Movement.Vector.IsSameDirection(backUpVector))
                {
                    // The node is flipped only when its Vector points the same way as backUpVector
                    // while its YVector points opposite to backUpYVector.
                    Point reverseUpBackUpYVector = -backUpYVector;

                    if (connectNode.Movement.YVector.IsSameDirection(reverseUpBackUpYVector))
                    {
                        // The byte is 1 when ReverseFlag is false, so Movement.Set receives the
                        // negation of the current ReverseFlag.
                        byte flag = !connectNode.Movement.ReverseFlag ? (byte)1 : (byte)0;
                        connectNode.Movement.Set(flag != 0);
                    }
                }

            }

            // リソース保護
            System.GC.KeepAlive(this);
        }

        #endregion

        #endregion

        #region 配管作図のパレット決定まで以外の処理

        #region 配管から全ての端の枝ノードで一定の状況の枝ノードの情報を配列に追加


        /// <summary>
        /// 配管から全ての端の枝ノードで一定の状況の枝ノードの情報を配列に追加する
        /// </summary>
        /// <param name="entities">配管エンティティ配列</param>
        /// <param name="notchMode">ノッチの処理</param>
        /// <param name="nodeDictionary">ノード連想配列</param>
        /// <returns>端の枝ノードリスト</returns>
        public List<ContainerNode> GetPopInContainerEgdeNodes(DbEntities entities, int notchMode, ContainerNodeDictionary nodeDictionary)
        {
            // 配列に端の枝ノードで一定の状況の枝ノードのリストを返す

            #region 変数宣言

            // リストを継続する枝ノード
            List<ContainerNode> resizeNodes = new List<ContainerNode>();

            // 対象になる配管ノード
            ContainerNode connectNode = null;

            // 端の枝ノード
            ContainerNode edgeNode = null;

            // 対象ダクトエンティティ
            FacilityEntity ductEntity = null;

            // 調べる端の数
            uint nodeCount;

            #endregion

            // A null collection yields an empty list, with no notch moves and no CreateParts, even
            // in mode 2.
            if (entities == null)
            {
                return resizeNodes;
            }

            // Only undeleted FacilityEntity routes are examined; other entries in the collection
            // are ignored.
            foreach (DbEntity ductEntitySelectedEntity in entities.Values)
            {
                // ルートなら
                if (ductEntitySelectedEntity is FacilityEntity ductEntity_ &&
                    ductEntity_.IsRoute() &&
                    !(ductEntity_.IsStatusDelete))
                {
                    // ルートだったら

                    connectNode = null;

                    // The dictionary lookup is tried first. GetNode is the fallback when no
                    // dictionary was given or the lookup yields null, and an entity with no node
                    // is skipped.
                    if (nodeDictionary != null)
                    {
                        connectNode = nodeDictionary[ductEntity_.ID];
                    }

                    if (connectNode == null)
                    {
                        connectNode = GetNode(ductEntity_.ID);

                        if (connectNode == null)
                        {
                            // ルートが存在しなければ
                            continue;
                        }
                    }

                    if (connectNode.IsRoute())
                    {
                        // ルートだったら

                        edgeNode = connectNode.GetMainNodeOfParentSide();
                        // The do-while with nodeCount 2 runs exactly twice: first for the
                        // parent-side main node, then for the branch-side main node fetched at the
                        // end of the first pass. The fetch after the second pass is not used.
                        nodeCount = 2;
                        do
                        {

                            // notchMode 1 pins a notched edge to chained item 2, and notchMode 2
                            // pins it to chained item 1 and clears its flag. Any other value, such
                            // as the 0 used by the overloads, only collects. Every node passing
                            // IsPopInContainerEdgeNode is added in every mode.
                            if (IsPopInContainerEdgeNode(edgeNode))
                            {
                                // コンテナノッチ処理の判定が可能だったら

                                if (notchMode == 1)
                                {
                                    // 補正が掛かる予定場合の

                                    // ノッチだったら
                                    if (edgeNode.Movement.IsNotch())
                                    {
                                        // Backup runs once per notched edge node here, not once
                                        // per call.
                                        Backup();
                                        ductEntity = FindFacilityEntity(edgeNode);

                                        if (ductEntity != null &&
                                            ductEntity.get_ChainedItem(2) != null)
                                        {
                                            // ノードの位置をナッチの位置にセットして、モジュールに当たる境界値の配管ノードが存在しない場合の補正をとめる
                                            edgeNode.Movement.Set(ductEntity.get_ChainedItem(2).Point);
                                            TrimNode(edgeNode);
                                        }
                                    }
                                }
                                else if (notchMode == 2)
                                {
                                    // 補正が無い場合

                                    // ノッチだったら
                                    if (edgeNode.Movement.IsNotch())
                                    {
                                        // Mode 2 uses chained item 1, the opposite point to mode
                                        // 1. A missing entity or item leaves the node unmoved but
                                        // still collected.
                                        Backup();
                                        ductEntity = FindFacilityEntity(edgeNode);

                                        if (ductEntity != null &&
                                            ductEntity.get_ChainedItem(1) != null)
                                        {
                                            // ノードの位置をナッチの位置にセットして、モジュールに当たる境界値の配管ノードが存在しない場合の補正をとめる
                                            edgeNode.Movement.Set(ductEntity.get_ChainedItem(1).Point);
                                            TrimNode(edgeNode);
                                            // The flag is reset to None after the trim, so this
                                            // node carries no work flag into the CreateParts at
                                            // the end.
                                            edgeNode.Flag = ContainerNode.WorkFlag.None;
                                        }
                                    }
                                }

                                // 端の枝ノードを配列に格納
                                resizeNodes.Add(edgeNode);
                            }

                            edgeNode = connectNode.GetMainNodeOfBranchSide();
                        } while (--nodeCount > 0);
                    }
                }
            }

            // Only mode 2 rebuilds parts here. Mode 1 moves nodes without calling CreateParts in
            // this method.
            if (notchMode == 2)
            {
                this.CreateParts(0u, null);
            }


            return resizeNodes;
        }

        /// <summary>
        /// 配管から全ての端の枝ノードで一定の状況の枝ノードの情報を配列に追加する(オーバーロード)
        /// </summary>
        /// <param name="entities">配管エンティティ配列</param>
        /// <returns>端の枝ノードリスト</returns>
        public List<ContainerNode> GetPopInContainerEgdeNodes(DbEntities entities, int notchMode)
        {
            // No dictionary is passed, so every node comes from GetNode.
            return this.GetPopInContainerEgdeNodes(entities, notchMode, null);
        }

        /// <summary>
        /// 配管から全ての端の枝ノードで一定の状況の枝ノードの情報を配列に追加する(オーバーロード)
        /// </summary>
        /// <param name="entities">配管エンティティ配列</param>
        /// <returns>端の枝ノードリスト</returns>
        public List<ContainerNode> GetPopInContainerEgdeNodes(DbEntities entities)
        {
            // Mode 0 collects edge nodes without moving any and without CreateParts.
            return this.GetPopInContainerEgdeNodes(entities, 0);
        }

        /// <summary>
        /// 配管から全ての端の枝ノードで一定の状況の枝ノードの情報を配列に追加する(オーバーロード)
        /// </summary>
        /// <param name="entities">配管エンティティ配列</param>
        /// <param name="nodeDictionary">ノード連想配列</param>
        /// <returns>端の枝ノードリスト</returns>
        public List<ContainerNode> GetPopInContainerEgdeNodes(DbEntities entities, ContainerNodeDictionary nodeDictionary)
        {
            // Mode 0 collects edge nodes and uses the given dictionary for node lookups.
            return this.GetPopInContainerEgdeNodes(entities, 0, nodeDictionary);
        }
        #endregion

        #region 逆流ルートのルート情報を削除
        /// <summary>
        /// 逆流ルートのルートエンティティを削除
        /// </summary>
        /// <param name="entities">ルートエンティティ配列</param>
        public void DeleteDuctReverseRouteEntity(DbEntities entities)
        {
            // 逆流ルートを削除する

            #region 変数宣言

            // 対象ルート一時保存配管DB
            DbEntities routeEntities = null;

            // 削除した部材のDB
            DbEntities deletedEntities = null;

            // サブセットルートエレメントID
            List<uint> subSetRouteElementIDs = null;

            // 基催検索コンテナエレメント
            ContainerNode routeNode = null;

            // エレメント数
            int intEdgeNode;

            // 親ルートノードリスト
            List<ContainerNode> parentNodes;

            // 子ルートノードリスト
            List<ContainerNode> childNodes;

            // 親側最後のノード
            ContainerNode parentLast;

            // 子側最後のノード
            ContainerNode childLast;

            #endregion

            // A null collection returns at once, before GC.KeepAlive.
            if (entities == null)
            {
                // ヌルなら

                return;
            }
            else
            {

                // 作成エレメントの判定用動的DBオブジェクト
                routeEntities = new DbEntities();

                foreach (DbEntity entity in entities.Values)
                {
                    // Entities with no node, or whose node is not a route, are ignored.
                    routeNode = GetNode(entity.ID);

                    if (routeNode == null ||
                        !routeNode.IsRoute())
                    {
                        continue;
                    }

                    // 端にあるか数える
                    intEdgeNode = 0;
                    // intEdgeNode counts the free ends of this route. A side counts when its path
                    // to the main node has exactly two nodes and the last one has ID 0 and a
                    // single parent-or-branch neighbour. Only routes with exactly one free end are
                    // gathered; routes with none or two are kept.
                    parentNodes = routeNode.GetNodesToMainNodeOfParentSide();

                    if (parentNodes != null &&
                        parentNodes.Count == 2)
                    {
                        parentLast = parentNodes[parentNodes.Count - 1];

                        if (parentLast.ParentNodeCount + parentLast.BranchNodeCount == 1)
                        {
                            if (parentNodes[parentNodes.Count - 1].ID == 0)
                            {
                                ++intEdgeNode;
                            }
                        }
                    }

                    childNodes = routeNode.GetNodesToMainNodeOfBranchSide();

                    if (childNodes != null &&
                        childNodes.Count == 2)
                    {
                        childLast = childNodes[childNodes.Count - 1];

                        // The branch side applies the same test in one combined condition.
                        if (childLast.ParentNodeCount + childLast.BranchNodeCount == 1 &&
                            childNodes[childNodes.Count - 1].ID == 0)
                        {
                            ++intEdgeNode;
                        }
                    }

                    // 片側だけが端にある
                    if (intEdgeNode == 1)
                    {
                        // オブジェクトにルートエレメントを設定
                        routeEntities.Add(entity);
                    }
                }

                // With no route gathered, nothing is deleted.
                if (routeEntities.Count == 0)
                {
                    // 逆流ルートがなければ
                    System.GC.KeepAlive(this);
                    return;
                }
                else
                {
                    // 逆流ルートがあったら

                    // 部材を削除する
                    subSetRouteElementIDs = null;
                    deletedEntities = null;
                    // DeletePart first removes the parts of the gathered routes with
                    // DeleteMode.Off, and then each gathered route entity is deleted itself.
                    this.DeletePart(routeEntities, ref deletedEntities, DeleteMode.Off, ref subSetRouteElementIDs);

                    // ルートを削除する
                    foreach (DbEntity routeEntitiesValue in routeEntities.Values)
                    {
                        routeEntitiesValue.Delete();
                    }
                }
            }

            System.GC.KeepAlive(this);
        }
        #endregion

        #region 逆流ルートから適切なルートを生成する

        /// <summary>
        /// 逆流ルートのルートエンティティから適切なルートを生成する
        /// </summary>
        /// <param name="entities">ルートエンティティ配列</param>
        public DbEntities AddRouteEntityByDuctReverseRouteEntity(DbEntities entities)
        {
            #region 変数宣言

            // 対象エンティティ
            FacilityEntity ductEntity = null;

            // 基催検索コンテナエレメント
            ContainerNode routeNode = null;

            // エレメントノードパス
            string parentConnectNodePath = null;

            // エレメントノードシェイプ
            string parentConnectNodeShapeType = null;

            // チェインエレメント
            ChainedItem movedConnectNodeElementPtrs = null;

            // チェインエレメント用配列
            ChainedItems childConnectNodeElementPtrs = null;

            // 接続ノード
            ContainerNode edgeNode = null;

            // 端のノードの位置と投影した位置
            Point movedDuctEntitySelectedBranchNodePoint;
            Point movedDuctEntitySelectedBranchNodeOrignPoint;

            SettingsProvider parentDuctJointParameter = null;

            #endregion

            // A null collection, a collection holding any undeleted non-duct route, and a call
            // that adds no node all return a new empty DbEntities, never null.
            if (entities == null)
            {
                return new DbEntities();
            }

            // 追加した配管を格納しておくリスト
            List<ContainerNode> edgeNodeConnectJoint = new List<ContainerNode>();

            // 調べる端の数
            uint nodeCount;

            // This pass rejects the whole call before Backup or any node change happens.
            foreach (DbEntity entity in entities.Values)
            {
                FacilityEntity checkEntity = entity as FacilityEntity;

                if (checkEntity != null &&
                    checkEntity.IsRoute() &&
                    !(checkEntity.IsStatusDelete) &&
                    !checkEntity.IsDuct())
                {
                    System.GC.KeepAlive(this);
                    return new DbEntities();
                }
            }

            foreach (DbEntity entity in entities.Values)
            {
                FacilityEntity ductEntitySelectedEntity = entity as FacilityEntity;

                if (ductEntitySelectedEntity != null &&
                    ductEntitySelectedEntity.IsRoute() &&
                    !(ductEntitySelectedEntity.IsStatusDelete))
                {
                    // Any non-duct route makes the whole call return an empty collection, before
                    // any route is added.
                    if (!ductEntitySelectedEntity.IsDuct())
                    {
                        // ダクトではなかったら

                        System.GC.KeepAlive(this);
                        return new DbEntities();
                    }

                    // Each duct route's two ends are visited by the same two-pass do-while as in
                    // GetPopInContainerEgdeNodes: parent side first, then branch side.
                    routeNode = GetNode(ductEntitySelectedEntity.ID);

                    if (routeNode != null && routeNode.IsRoute())
                    {
                        // ルートだったら

                        edgeNode = routeNode.GetMainNodeOfParentSide();
                        nodeCount = 2;
                        do
                        {
                            // An end is rebuilt only when it passes IsPopInContainerEdgeNode, is
                            // not a notch, is not shape B and cannot turn.
                            if (IsPopInContainerEdgeNode(edgeNode) &&
                                !edgeNode.Movement.IsNotch() &&
                                !edgeNode.IsShapeB() &&
                                !edgeNode.Movement.CanTurn()
                                )
                            {
                                // Port 1 on the edge node's first neighbour selects chained item
                                // 2, and any other port selects item 1. A missing chained item
                                // skips this end.
                                if (edgeNode.GetPortNo(edgeNode.get_Node(0)) == 1)
                                {
                                    movedConnectNodeElementPtrs = GetChainedItem(edgeNode.ID, 2);
                                }
                                else
                                {
                                    movedConnectNodeElementPtrs = GetChainedItem(edgeNode.ID, 1);
                                }

                                if (movedConnectNodeElementPtrs != null)
                                {
                                    // 逆流ダクトの配管の情報を取得する
                                    {
                                        // Backup runs for each qualifying end. The entity's path,
                                        // shape and chained items become the node's work values
                                        // only when both path and shape are non-empty.
                                        Backup();
                                        parentConnectNodePath = null;
                                        parentConnectNodeShapeType = null;
                                        childConnectNodeElementPtrs = null;
                                        parentDuctJointParameter = null;

                                        GetEntityAttribute(edgeNode, ref parentConnectNodePath, ref parentConnectNodeShapeType, ref childConnectNodeElementPtrs, ref parentDuctJointParameter);

                                        if (!string.IsNullOrEmpty(parentConnectNodePath) &&
                                            !string.IsNullOrEmpty(parentConnectNodeShapeType))
                                        {
                                            edgeNode.SetWorkFullPath(parentConnectNodePath);
                                            edgeNode.SetWorkShapeType(parentConnectNodeShapeType);
                                            edgeNode.SetWorkChainedItems(childConnectNodeElementPtrs);
                                        }
                                    }

                                    // 垂線の足の座標を取得する
                                    movedDuctEntitySelectedBranchNodeOrignPoint = edgeNode.Movement.OrignPoint;

                                    movedDuctEntitySelectedBranchNodePoint = movedConnectNodeElementPtrs.Project(movedDuctEntitySelectedBranchNodeOrignPoint);

                                    #region 算出した座標にルートをもつノードを配管新規作成

                                    // The projected point, together with the chained item's own
                                    // point and size, is handed to AddEdgeNodeRoute. A null result
                                    // adds nothing to the list.
                                    ContainerNode newNode = AddEdgeNodeRoute(edgeNode, movedDuctEntitySelectedBranchNodePoint,
                                        movedConnectNodeElementPtrs.Point, true, movedConnectNodeElementPtrs.Size);

                                    #endregion

                                    // 配管を親子に繋げたらリストに格納
                                    if (newNode != null)
                                    {
                                        edgeNodeConnectJoint.Add(newNode);
                                    }
                                }
                            }

                            edgeNode = routeNode.GetMainNodeOfBranchSide();
                        } while (--nodeCount > 0);
                    }
                }
            }

            // 配管を調整する処理
            if (edgeNodeConnectJoint.Count == 0)
            {
                // When no node was added, no parts are rebuilt and an empty result is returned.
                System.GC.KeepAlive(this);
                return new DbEntities();
            }

            // 変更した部材を作る
            CreateParts(0u, null);

            // 作成エレメントの判定用動的DBオブジェクト
            DbEntities results = new DbEntities();

            // 作成した要素を格納する
            foreach (ContainerNode routeEdgeNodeConnectJoint in edgeNodeConnectJoint)
            {
                // After one CreateParts for all ends, the entity of each new node's route at index
                // 0 is returned. A node whose route or entity is missing contributes nothing.
                ContainerNode routeEdgeNodeConnectJointNode = routeEdgeNodeConnectJoint.GetRouteNode(0);

                if (routeEdgeNodeConnectJointNode != null)
                {
                    // 配管ノードがあったら

                    ductEntity = FindFacilityEntity(routeEdgeNodeConnectJointNode);

                    if (ductEntity != null)
                    {
                        // ダクトがあったら

                        // 作成した要素を格納する
                        results.Add(ductEntity);
                    }
                }
            }

            // リソース保護
            System.GC.KeepAlive(this);
            return results;
        }
        #endregion

        #region ダクトの場合は、削除する要素をそのまま削除できるので、置き換える配管をすべて伸ばす処理
        /// <summary>
        /// 変更で伸びている要素を考慮して、全体の図面の要素を置換する要素のみ伸ばす処理
        /// </summary>
        /// <param name="entities">置き換える要素エンティティ配列</param>
        /// <returns>置換できる要素のみのエンティティが入った配列</returns>
        public DbEntities GetCatDeleteEntitiesAndSpotToNode(DbEntities entities)
        {
            // GetCatDeleteEntities fills nodes through ref. When nodes stays null, the result is
            // returned without Backup or CreateParts.
            List<ContainerNode> nodes = null;
            DbEntities result = GetCatDeleteEntities(entities, ref nodes);

            if (nodes != null)
            {
                Backup();

                foreach (ContainerNode node in nodes)
                {
                    // Spot nodes have their movement reset through SetNodeMovement and are marked
                    // RemakeAttribute. CreateParts runs whenever the node list exists, even if no
                    // node was a spot.
                    if (node.Movement.IsSpot())
                    {
                        // 伸ばした配管をもとに戻す
                        SetNodeMovement(node);
                        node.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                    }
                }

                // ダクト継続で延びた間の部材を再度作成する
                CreateParts(0u, null);
            }

            // The result from GetCatDeleteEntities is returned unchanged, whether or not nodes
            // were reset.
            return result;
        }
        #endregion

        #region 部材セットを変更したら、そのサイズに合わせてサイズを変更をかける
        /// <summary>
        /// 部材セットを変更したら、そのサイズに合わせてサイズを変更をかける処理
        /// </summary>
        /// <param name="subSetIDs">変更した部材セットのID</param>
        public void SetCardboardDuctOrRefrigerantPipeOutSizeContainer(HashSet<uint> subSetIDs)
        {
            ValleLia.Entities.FacilityItems.Size size;
            PartsSubSet subSet;
            FacilityEntity UFOCatcherEntity;
            bool bIsChangeBackup = false;
            Point moveVector;
            ContainerNode node;
            FacilityEntity parentEntity;

            // 移動するエンティティのIDリスト
            List<uint> moveEntityIDs;

            ValleLia.Entities.FacilityItems.Size newSize;

            // allNodes is fetched once and reused by both passes below. subSetIDs must not be
            // null, since Contains is called on it for every node.
            ContainerNodeCollection allNodes = this.GetAllNodes();

            foreach (ContainerNode connectNode in allNodes)
            {
                // Only route nodes in a changed subset, whose entity and subset are both found,
                // are considered.
                if (!subSetIDs.Contains(connectNode.PartsSubSetID))
                {
                    continue;
                }
                if (!connectNode.IsRoute())
                {
                    continue;
                }

                UFOCatcherEntity = FindFacilityEntity(connectNode);

                if (UFOCatcherEntity == null)
                {
                    continue;
                }

                // 部材セットを取得
                subSet = FindPartsSubSet(connectNode.PartsSubSetID);

                if (subSet == null)
                {
                    continue;
                }

                // サイズ変更後
                newSize = new ValleLia.Entities.FacilityItems.Size();
                // Two copies of the entity size are taken: newSize is rewritten from the subset,
                // and size keeps the old values for comparison.
                newSize.Copy(UFOCatcherEntity.Size);

                // 変更前
                size = new ValleLia.Entities.FacilityItems.Size();
                size.Copy(UFOCatcherEntity.Size);

                if (subSet.IsRefrigerantPipe())
                {
                    // 冷媒配管だったら

                    PartsSubSet.GetPipeSize(GetPartsItem(UFOCatcherEntity.PartsID), newSize);
                    // A refrigerant pipe takes the pipe size of its parts item, then the subset's
                    // out size is applied. A size unchanged under IsEqualsRefrigerantPipeSize
                    // skips the node.
                    subSet.UpdateRefrigerantPipeOutSize(newSize);

                    if (size.IsEqualsRefrigerantPipeSize(newSize))
                    {
                        continue;
                    }

                    // bIsChangeBackup makes Backup run at most once per call, on the first node
                    // that changes. It also decides whether CreateParts runs after the loop.
                    if (!bIsChangeBackup)
                    {
                        Backup();
                        bIsChangeBackup = true;
                    }

                    connectNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    // The node is marked for an unconditional remake, the nodes around it get
                    // SetRemakeFlag_AroundNode, and the new size becomes its work size.
                    connectNode.SetRemakeFlag_AroundNode((ContainerNode.WorkFlag)1);
                    connectNode.SetWorkSize(newSize);
                }
                else
                {
                    // 変更する
                    subSet.UpdatePolygonCardboardDuctOutSize(GetPartsItem(UFOCatcherEntity.PartsID), newSize);
                    // Other subsets update newSize for polygon cardboard and rectangular ducts.
                    // Only a change in width marks the node, since the test below looks at width
                    // alone.
                    subSet.UpdateRectDuctOutsize(newSize);


                    // ダクトの中心が変更されたら配管をオフセットしてサイズの形状に合わさらせる
                    double moveToSizeDeviation = (size.Width - newSize.Width) * 0.5;

                    // moveToSizeDeviation is half the width change. A width going from 400 to 300
                    // gives 50, and from 300 to 400 gives -50.
                    if (!Calc.IsNearZero(moveToSizeDeviation))
                    {
                        // 変更した値に二つの値にずれがあったら

                        if (!bIsChangeBackup)
                        {
                            Backup();
                            bIsChangeBackup = true;
                        }

                        connectNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        connectNode.SetRemakeFlag_AroundNode((ContainerNode.WorkFlag)1);
                        connectNode.SetWorkSize(newSize);

                        if (newSize.IsRectDuctType())
                        {
                            // ダクトの形状が矩形だったら

                            // 配管のベクトルが水平でなかったら
                            Point vector = connectNode.Movement.Vector;

                            // For a rectangular size on a route whose Vector fails IsNearXY, the
                            // node is moved by minus ZVector times the deviation, so a deviation
                            // of 50 moves it by -50 times ZVector.
                            if (!vector.IsNearXY())
                            {
                                Point ductOutVector;

                                Point ductChangeOutOffsetVector = Point.ZVector * moveToSizeDeviation;
                                ductOutVector = -ductChangeOutOffsetVector;
                                MoveNode(connectNode, ductOutVector);
                            }
                        }
                    }
                }

            }

            // Parts are rebuilt only if some node changed; the box pass below runs either way.
            if (bIsChangeBackup)
            {
                CreateParts(0u, null);
            }

            // 段ボールのチャンバーやダクトボックスの位置を調整する
            moveEntityIDs = new List<uint>();

            foreach (ContainerNode node_ in allNodes)
            {
                node = node_;

                // The second pass gathers box nodes with a nonzero ID whose entity is a cardboard
                // chamber or cardboard duct box.
                if (node.ID == 0)
                {
                    continue;
                }

                if (!node.IsBoxNode())
                {
                    continue;
                }

                parentEntity = FindFacilityEntity(node);

                if (parentEntity == null)
                {
                    continue;
                }

                if (!parentEntity.IsCardboardChamber() &&
                    !parentEntity.IsCardboardDuctBox())
                {
                    continue;
                }

                moveEntityIDs.Add(node.ID);

            }

            // リストの数だけ移動値をもって図面に反映させる
            if (0 < moveEntityIDs.Count)
            {
                // All gathered IDs go to MoveContainer in one call with a (0, 0, 0) vector. With
                // none gathered, MoveContainer is not called.
                moveVector = new Point(0, 0, 0);
                MoveContainer(moveEntityIDs, moveVector);
            }

            System.GC.KeepAlive(this);
            return;
        }
        #endregion

        #region 入れ替え
        /// <summary>
        /// ルートを上流側の中間ジョイントに枝として追加する
        /// </summary>
        /// <param name="routeEnt">対象ルートエンティティ</param>
        /// <param name="verticalRouteLine">追加するルートの線分</param>
        /// <returns>処理できたらtrue、対象ノードがないか移動できなかったらfalse</returns>
        public bool AddVerticalRoute(FacilityEntity routeEnt, Line verticalRouteLine)
        {
            // GetStraightRouteNodes yields the node chain for routeEnt. A null or empty chain
            // returns false.
            List<ContainerNode> nodes_ = GetStraightRouteNodes(routeEnt);

            if (nodes_ != null &&
                0 < nodes_.Count)
            {
                // ルートに関係している上流側のノード
                List<ContainerNode> parentBranchNodes = new List<ContainerNode>();

                // ルートに関係している操作対象ノードのリスト
                List<ContainerNode> operationNodes = new List<ContainerNode>();

                int i;
                int k;

                // 枝ノードを作る
                if (nodes_.Count == 1)
                {
                    // With a single route node, its parent-side and branch-side main nodes are the
                    // two ends, and the route is the operation node for both. A single node that
                    // is not a route leaves both lists empty, so false is returned.
                    if (nodes_[0].IsRoute())
                    {
                        parentBranchNodes.Add(nodes_[0].GetMainNodeOfParentSide());
                        parentBranchNodes.Add(nodes_[0].GetMainNodeOfBranchSide());
                        operationNodes.Add(nodes_[0]);
                        operationNodes.Add(nodes_[0]);
                    }
                }
                else
                {
                    // 先頭側と末尾側から一つずつ調べる
                    uint nodesSortCount = 2;
                    // The first pass finds the first route from the front; the list is then
                    // reversed, so the second pass finds it from the back. The node before the
                    // route is its end. When the route is first, the main node of its branching
                    // node toward the next node is used instead. The two Reverse calls leave
                    // nodes_ in its first order.
                    do
                    {
                        int routeIndex = -1;

                        for (i = 0; i < nodes_.Count; ++i)
                        {
                            if (nodes_[i].IsRoute())
                            {
                                routeIndex = i;
                                break;
                            }
                        }

                        if (0 <= routeIndex)
                        {
                            if (routeIndex > 0)
                            {
                                parentBranchNodes.Add(nodes_[routeIndex - 1]);
                            }
                            else
                            {
                                // 幹ノードがなかったら次のノードとの分岐ノードを求める
                                int t = routeIndex + 1;

                                if (t < nodes_.Count)
                                {
                                    ContainerNode branchingNode = nodes_[routeIndex].GetNodeToBranchingNodeOfOtherNodeSide(nodes_[t]);

                                    if (branchingNode != null)
                                    {
                                        parentBranchNodes.Add(branchingNode.GetMainNode());
                                    }
                                }
                            }

                            // 操作するノードのリストにルートノードを追加
                            operationNodes.Add(nodes_[routeIndex]);
                        }

                        nodes_.Reverse();
                    } while (--nodesSortCount > 0);
                }

                // Every pass that finds a route adds an operation node but may add no end. So when
                // two ends are present, both passes added both, and parentBranchNodes[i] matches
                // operationNodes[i].
                if (parentBranchNodes.Count != 2)
                {
                    System.GC.KeepAlive(this);
                    return false;
                }

                // 上流側のノード間の線分
                Line branchLine = new Line(parentBranchNodes[0].Movement.OrignPoint, parentBranchNodes[1].Movement.OrignPoint);

                // The ends of verticalRouteLine, S and then E, are tested in turn against the line
                // between the two upstream nodes. branchLine is built once, before the loop.
                Point s1 = verticalRouteLine.S;
                bool bIsFirstChange = false;

                for (k = 0; k < 2; ++k)
                {
                    if (!branchLine.IsOnLine(s1))
                    {
                        if (bIsFirstChange == false)
                        {
                            Backup();
                        }

                        // 近い側のノードを動かす
                        int index;

                        // The nearer upstream node is moved. With S at distance 2 from s1 and E at
                        // distance 5, index 0 is chosen; equal distances pick index 1.
                        if (branchLine.S.Distance(s1) < branchLine.E.Distance(s1))
                        {
                            index = 0;
                        }
                        else
                        {
                            index = 1;
                        }

                        // Backup has already run before this check, even when it fails on the
                        // first end.
                        if (!parentBranchNodes[index].Movement.CanChangeParts())
                        {
                            // If the nearer node cannot change parts, false is returned, and ends
                            // already moved stay moved with their parts rebuilt.
                            if (bIsFirstChange)
                            {
                                CreateParts(0u, null);
                            }

                            System.GC.KeepAlive(this);
                            return false;
                        }

                        bIsFirstChange = true;

                        ContainerNode node1 = parentBranchNodes[index];
                        // A node with ID 0 and a single neighbour is moved straight onto s1,
                        // trimmed and given RemakeUnconditional. Any other node goes to
                        // BetweenNodeToPoint with its matching operation node.
                        bool isLessNode0 = node1.ParentNodeCount + node1.BranchNodeCount == 1;
                        bool isLessNode1 = parentBranchNodes[index].ID == 0;

                        if (isLessNode0 && isLessNode1)
                        {
                            // 最上流、最下流のルートに追加しようとしている場合、処理を分ける

                            // 座標は単純に始点・終点にもつように追加すればよい。
                            parentBranchNodes[index].Movement.Set(s1);

                            // ノードが干渉している他のノードを折り曲げる
                            TrimNode(parentBranchNodes[index]);

                            parentBranchNodes[index].Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                        else
                        {
                            // 枝ルートとノードが干渉する場合

                            BetweenNodeToPoint(parentBranchNodes[index], s1, operationNodes[index]);
                        }
                    }

                    // The second pass tests the end point E of verticalRouteLine.
                    s1 = verticalRouteLine.E;
                }

                // Parts are rebuilt only when a node moved. True is also returned when both ends
                // already lay on branchLine and nothing changed.
                if (bIsFirstChange)
                {
                    CreateParts(0u, null);
                }

                return true;
            }

            System.GC.KeepAlive(this);
            return false;
        }

        #endregion

        #endregion
    }
}
