/*
 * Replaces shapes on the duct route graph in three ways: it merges two elbow bus-duct joints into
 * a single offset joint, turns S-curves into 90° or 45° elbows, and replaces the edge-protected
 * end of a straight duct with a box or plate chamber. Each operation finds its nodes with GetNode
 * or FindFacilityEntity and takes a backup. It then edits ContainerNode links, positions, work
 * paths and work flags, and finishes with CreateParts(0, null) to rebuild parts from the flagged
 * nodes. A refused change posts an error through Application.Message.Stock or sets errMsg and
 * returns false, and most exits call GC.KeepAlive(this) first.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Entities.Facility
{
    // ========================================================================
    // 種　別：ｸﾗｽ
    // 処理概要：
    // 　・Container ｸﾗｽ
    // 　・ｺﾝﾃﾅ
    // ========================================================================
    /// <summary>
    /// ｺﾝﾃﾅｸﾗｽ
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {

        /// <summary>
        /// ELバスダクトのジョイントを自由継手に切り替える
        /// </summary>
        /// <param name="entities">対象データ</param>
        /// <returns>true:作成成功,false:作成失敗</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool ElbowToScurveForElBusDuct(
            ValleLia.Databases.DbEntities entities)
        {
            // 変更検出用バックアップを作成する。
            Backup();

            // Each node is paired with the entity it came from (A with selAEntity, B with
            // selBEntity). The later swap and part checks depend on the pairs staying aligned.
            ContainerNode neckNodeA = null;     //該当ジョイント
            FacilityEntity selAEntity = null;
            ContainerNode neckNodeB = null;     //該当ジョイント
            FacilityEntity selBEntity = null;

            // All entities passed in are scanned. Only bus duct joints whose part ID passes the
            // sheet check and whose shape type starts with "L-" count as elbow joints.
            foreach (ValleLia.Databases.DbEntity dbEntity in entities)
            {
                // Entries that are not FacilityEntity become null here and are skipped by the type
                // check below.
                FacilityEntity retEntity = dbEntity as FacilityEntity;

                //該当ジョイントを保存
                if (retEntity != null &&
                     retEntity.EntityTypeName == "Facility.RectJoint.BusductJoint")
                {


                    //エルボ付きジョイントを保存
                    if (retEntity.PartsID.IsElBusDuctJoinerKyodoKyTecPartsSheet() && retEntity.PartsShapeType.StartsWith("L-"))
                    {
                        // A joint with no node in this container is ignored and does not count
                        // toward the two slots.
                        ContainerNode elbowJoint = this.GetNode(retEntity.ID);

                        if (elbowJoint != null)
                        {
                            // Only the first two elbow joints are taken; a third clears both
                            // nodes, so the method then reports that the elbow cannot be
                            // identified.
                            if (selAEntity == null)
                            {
                                selAEntity = retEntity;
                                neckNodeA = elbowJoint;
                            }
                            else if (selBEntity == null)
                            {
                                selBEntity = retEntity;
                                neckNodeB = elbowJoint;
                            }
                            else
                            {
                                //３つ以上ある場合は特定できない
                                neckNodeA = null;
                                neckNodeB = null;

                                // Leaving the loop with both nodes null makes the check below
                                // fail, so three or more elbows give the same error as fewer than
                                // two.
                                break;
                            }

                        }

                    }

                }

            }

            // This is true only when exactly two elbow joints were found. Zero, one, or three or
            // more all lead to the "cannot identify" error at the end.
            if (neckNodeA != null && neckNodeB != null)
            {

                // The VL joint is kept in slot A so that in the VL+HL case neckNodeA, the node
                // that receives the new offset joint, is the VL side.
                if (selBEntity.PartsID.IsElBusDuctJoinerKyodoKyTecVL() && selAEntity.PartsID.IsElBusDuctJoinerKyodoKyTecHL())
                {
                    // VLが手前になるよう入れ替える。
                    FacilityEntity ent1 = selAEntity;
                    // The entity and its node are swapped together. After this, in the mixed case
                    // selAEntity is always the VL joint.
                    ContainerNode n1 = neckNodeA;
                    selAEntity = selBEntity;
                    neckNodeA = neckNodeB;
                    selBEntity = ent1;
                    neckNodeB = n1;
                }

                //曲がり前のノードリストを作る
                List<ContainerNode> nodeList = null;

                //直結曲がりエルボ（ジョイント間削除対象ダクトが存在するか調べる）
                bool isforwardOfNeckNodeA = false;
                // The index covers every neighbour slot of neckNodeA, parents and branches
                // together, as get_Node numbers them.
                for (int snindex = 0; snindex < (neckNodeA.ParentNodeCount + neckNodeA.BranchNodeCount); snindex++)
                {
                    ContainerNode stnode = neckNodeA.get_Node(snindex);
                    if (stnode != null)
                    {
                        // This collects the straight run from stnode going away from neckNodeA.
                        // The run that contains neckNodeB is the stretch between the two joints,
                        // and it becomes nodeList.
                        var nextnodes = stnode.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(neckNodeA);
                        if (nextnodes.Contains(neckNodeB))
                        {
                            // This records whether the between-joints run leaves neckNodeA on its
                            // branch side. It is used later only to decide whether to negate the
                            // VL normal in the mixed case.
                            isforwardOfNeckNodeA = neckNodeA.IsBranchSide(stnode);
                            nodeList = nextnodes;
                            break;
                        }

                    }
                }

                // If no path from neckNodeA reaches neckNodeB, nodeList stays null and the error
                // branch below is taken. The second condition can only be true when nodeList was
                // also set, since both are assigned together.
                if (nodeList != null || isforwardOfNeckNodeA == true)
                {

                    //間のエルボを削除
                    foreach (ContainerNode node in nodeList)
                    {

                        // 該当ジョイント以外の要素をチェック
                        if (node != neckNodeB)
                        {
                            // Plain route nodes without a wedge are removed with the elbows and
                            // need no check; any other node between the joints must be movable on
                            // the route, or the whole change is refused.
                            if ((node.IsRoute())
                                && (node.HaveWedgeNode() == false))
                            {
                                continue;
                            }

                            // Any other node between the joints must pass CanMoveOnRouteM, because
                            // it will be merged away. When one fails, nothing but the backup has
                            // changed yet.
                            if (node.Movement.CanMoveOnRouteM() != true)
                            {
                                //メッセージ表記
                                Application.Message.Stock.Error("エルボ間に削除できない要素があります");

                                // GC.KeepAlive keeps this container reachable until the return.
                                // The same call comes before every early return in this file.
                                GC.KeepAlive(this);

                                return false;
                            }

                        }

                    }

                }
                else
                {
                    //メッセージ表記
                    Application.Message.Stock.Error("エルボ間に削除できない要素があります");

                    GC.KeepAlive(this);

                    return false;
                }


                // refA is the outer reference of neckNodeA, that is, the port on the side away
                // from the other joint. Its Point and Vector define the first duct line for the
                // offset measurement.
                ValleLia.Entities.FacilityItems.ChainedItem refA = null;          // 参考位置

                //ジョイント間以外の側のダクトを基準にする
                for (int snindex = 0; snindex < (neckNodeA.ParentNodeCount + neckNodeA.BranchNodeCount); snindex++)
                {
                    ContainerNode stnode = neckNodeA.get_Node(snindex);
                    if (stnode != null)
                    {
                        var nextnodes = stnode.GetNodesToRouteNodeOfOtherNodeSide(neckNodeA);
                        // nextnodes[1] is the first node past stnode; if it lies in nodeList this
                        // side runs between the two joints, so only the outer side is used as the
                        // reference duct. Index 1 assumes the list holds at least two nodes.
                        if (!nodeList.Contains(nextnodes[1]))
                        {
                            // ind points at the last node of the outer run; the part type of that
                            // node decides whether refA is recorded.
                            int ind = nextnodes.Count - 1;
                            // A reference position is recorded only when the far end of the outer
                            // run is not a rectangular duct; otherwise refA stays null and no part
                            // is chosen.
                            if ((FindEntity(nextnodes[ind].PartsSubSetID) as PartsSubSet) is PartsSubSet ps && !ps.IsRectDuct())
                            {
                                // refA is the chained item for the connection between neckNodeA
                                // and stnode, the neighbour on the outer side.
                                refA = GetChainedItem(neckNodeA, stnode);
                            }

                            break;
                        }
                    }
                }

                // refB is found the same way from the neckNodeB side and is used as the second
                // duct line.
                ValleLia.Entities.FacilityItems.ChainedItem refB = null;          // 参考位置

                // This loop covers the same neighbour slots as the loop for neckNodeA, but for
                // neckNodeB.
                for (int snindex = 0; snindex < (neckNodeB.ParentNodeCount + neckNodeB.BranchNodeCount); snindex++)
                {
                    ContainerNode stnode = neckNodeB.get_Node(snindex);
                    if (stnode != null)
                    {
                        var nextnodes = stnode.GetNodesToRouteNodeOfOtherNodeSide(neckNodeB);
                        // Same reference search as for neckNodeA, from the neckNodeB side.
                        if (!nodeList.Contains(nextnodes[1]))
                        {
                            // This is the same last-node rule as on the A side. A rectangular duct
                            // at the far end leaves refB null, and that refuses the change later.
                            int ind = nextnodes.Count - 1;
                            if ((FindEntity(nextnodes[ind].PartsSubSetID) as PartsSubSet) is PartsSubSet ps && !ps.IsRectDuct())
                            {
                                refB = GetChainedItem(neckNodeB, stnode);
                            }

                            break;
                        }
                    }
                }

                // The merge below needs both a non-zero Ecc and a part ID. Each joint-pair case
                // sets them, and any case that does not match leaves Ecc at 0 and partsID2 at
                // null.
                double Ecc = 0;
                ValleLia.Tools.PartsID partsID2 = null;
                // Both reference positions are needed to measure the eccentricity; if either is
                // missing Ecc stays 0 and the change is refused below.
                if (refA != null && refB != null)
                {
                    // VL+VL case: part "115" on selAEntity's sheet is used only when the two
                    // reference vectors are parallel and point the same way (isSameJ). Opposite or
                    // skewed directions leave partsID2 null.
                    if (selAEntity.PartsID.IsElBusDuctJoinerKyodoKyTecVL() && selBEntity.PartsID.IsElBusDuctJoinerKyodoKyTecVL())
                    {
                        //①VLジョイント＋VLジョイント
                        bool isSameJ = false;

                        //90°以外のパターンも考慮
                        if (refA.Vector.IsParallel(refB.Vector, ref isSameJ) == true && isSameJ == true)
                        {
                            {
                                string partsid = "115";

                                // The new part ID keeps selAEntity's sheet and replaces only the
                                // part number.
                                partsID2 = new ValleLia.Tools.PartsID(selAEntity.PartsID.SheetID, partsid);

                                //ダクト２の座標をダクト１の直線に射影
                                ValleLia.Math.Point prjB = refA.Project(refB.Point);

                                // Ecc is the perpendicular offset between the two parallel duct
                                // lines. For example, refA on the X axis and refB at (0, 300, 0)
                                // gives Ecc = 300.
                                Ecc = refB.Point.Distance(prjB);
                            }
                        }
                    }
                    else if (selAEntity.PartsID.IsElBusDuctJoinerKyodoKyTecHL() && selBEntity.PartsID.IsElBusDuctJoinerKyodoKyTecHL())
                    {
                        //②HLジョイント＋HLジョイント
                        bool isSameJ = false;
                        // HL+HL case: the rule is the same as VL+VL but with part "116". Ecc is
                        // again the distance from refB's point to refA's line.
                        ValleLia.Math.Point prjB;
                        //90°以外のパターンも考慮
                        if (refA.Vector.IsParallel(refB.Vector, ref isSameJ) == true && isSameJ == true)
                        {
                            string partsid = "116";

                            partsID2 = new ValleLia.Tools.PartsID(selAEntity.PartsID.SheetID, partsid);

                            //ダクト２の座標をダクト１の直線に射影
                            prjB = refA.Project(refB.Point);

                            Ecc = refB.Point.Distance(prjB);
                        }
                    }
                    else if ((selAEntity.PartsID.IsElBusDuctJoinerKyodoKyTecVL() && selBEntity.PartsID.IsElBusDuctJoinerKyodoKyTecHL()) ||
                             (selBEntity.PartsID.IsElBusDuctJoinerKyodoKyTecVL() && selAEntity.PartsID.IsElBusDuctJoinerKyodoKyTecHL()))
                    {
                        //③VLジョイント＋HLジョイント

                        // 片方がVL型方の場合
                        // ベクトルと法線を作成

                        ValleLia.Math.Point TommyA = new ValleLia.Math.Point();
                        // In the mixed case TommyA is the VL joint's normal and TommyB is the
                        // reference vector of the other side. Because of the earlier swap, the
                        // first branch is the one used.
                        ValleLia.Math.Point TommyB = new ValleLia.Math.Point();

                        if (selAEntity.PartsID.IsElBusDuctJoinerKyodoKyTecVL() == true)
                        {
                            // TommyA is assigned the normal object itself here, not a new point.
                            TommyA = selAEntity.Normal;
                            TommyB = refB.Vector;
                        }

                        else
                        {
                            TommyA = selBEntity.Normal;
                            TommyB = refA.Vector;

                        }

                        // 必要ならば、反転させます
                        if (isforwardOfNeckNodeA != true)
                        {

                            // When the between-joints run is not on neckNodeA's branch side,
                            // TommyA is negated before the comparison. This turns a "102" result
                            // into "103" and a "103" result into "102".
                            TommyA.op_MultiplicationAssignment(-1);

                        }

                        // isRep receives from IsParallel whether the two parallel vectors point
                        // the same way.
                        bool isRep = false;

                        // Same direction selects the "102" joint and opposite direction selects
                        // "103". If the vectors are not parallel, partsID2 stays null and the
                        // change is refused.
                        if (TommyA.IsParallel(TommyB, ref isRep) == true)
                        {
                            if (isRep == true)
                            {
                                // "102" is used when the VL normal (after any negation) and the
                                // other reference vector point the same way.
                                string partsid = "102";

                                partsID2 = new ValleLia.Tools.PartsID(selAEntity.PartsID.SheetID, partsid);

                            }
                            else
                            {
                                // "103" is used when they are parallel but point in opposite
                                // directions.
                                string partsid = "103";


                                partsID2 = new ValleLia.Tools.PartsID(selAEntity.PartsID.SheetID, partsid);
                            }
                        }


                        //ダクト２の座標を平面に射影して偏心距離を求める

                        ValleLia.Math.Point newPoint = ValleLia.Math.Point.Cross(refA.Vector, refB.Vector);

                        // The cross product of the two duct directions is normal to both lines,
                        // and v is its unit length form. The plane through refA.Point with normal
                        // v contains refA's line and is parallel to refB's line.
                        ValleLia.Math.Point v = newPoint.UnitVector();

                        // PV is refB.Point projected onto that plane, so the distance below is the
                        // gap between the two lines along v. Example: refA along X through the
                        // origin and refB along Y through (0,0,200) give v = Z, PV = (0,0,0) and
                        // Ecc = 200.
                        ValleLia.Math.Point PV = ValleLia.Math.Plane.Project(refA.Point, v, refB.Point);

                        // This Ecc is computed even when the vectors were not parallel and
                        // partsID2 stayed null. The check below still refuses that case.
                        Ecc = refB.Point.Distance(PV);

                    }
                }

                // A zero offset or an unresolved part cannot form an offset joint, so the graph is
                // left untouched unless both are valid.
                if (ValleLia.Math.Calc.IsNearZero(Ecc) != true && partsID2 != null)
                {
                    // All nodes between the joints, including neckNodeB, are merged into
                    // neckNodeA, which becomes the single offset joint.
                    foreach (ContainerNode node in nodeList)
                    {
                        // nodeList includes neckNodeB, so after this loop neckNodeA stands alone
                        // where both elbows and the duct between them were.
                        RemoveNode(neckNodeA, node);

                    }

                    //ダクトに設定
                    ValleLia.Tools.SettingsProvider parameter = new ValleLia.Tools.SettingsProvider();
                    // The offset is passed as a string in the default ToString format. Example:
                    // Ecc 300 is stored as "300", and 300.5 is stored as "300.5".
                    parameter.set_String("パラメータＸ", Ecc.ToString());
                    // The work path points neckNodeA at the folder of the chosen part, so
                    // CreateJoint builds that part instead of the old elbow.
                    neckNodeA.SetWorkPath(partsID2.FolderFullID);
                    neckNodeA.WorkDuctParameter = parameter;
                    // FlagOr adds RemakeShape to the node's existing flags rather than replacing
                    // them.
                    neckNodeA.FlagOr = ContainerNode.WorkFlag.RemakeShape;

                    // CreateJoint uses the work path and parameter set above. It has to run before
                    // the entity lookup so that the lookup finds the new joint.
                    CreateJoint(neckNodeA, null);

                    //偏心距離が最小値と一致する場合はパラメータを再設定する
                    FacilityEntity target = this.FindFacilityEntity(neckNodeA);
                    // If no entity is found for neckNodeA, the minimum-value adjustment is skipped
                    // and the rebuild still goes ahead.
                    if (target != null)
                    {
                        // When Ecc equals the part's minimum eccentricity, the parameter is set to
                        // Ecc+1 and then back to Ecc. This makes the value a change that the part
                        // re-evaluates. Both values are written with default ToString formatting,
                        // so they match the stored string only when formatted the same way.
                        if (target.get_PartsSystemData("偏心距離の最小値") == Ecc.ToString())
                        {
                            // This sets the value one unit higher and then back to Ecc. For
                            // example, with Ecc 100 and a stored minimum "100", the value goes to
                            // "101" and then to "100".
                            target.SetParameter("パラメータＸ", (Ecc + 1).ToString());
                            target.SetParameter("パラメータＸ", Ecc.ToString());
                        }
                    }

                    // The flag is raised again after CreateJoint so that CreateParts rebuilds the
                    // joint with the new parameter.
                    neckNodeA.FlagOr = ContainerNode.WorkFlag.Remake;
                    // CreateParts rebuilds every flagged node. True is returned without checking
                    // its outcome.
                    this.CreateParts(0, null);

                    return true;
                }
                else
                {
                    // メッセージ
                    Application.Message.Stock.Error("部材を変更できませんでした。");
                    // This is reached when the offset is near zero, the part could not be chosen,
                    // or a reference position was missing. The graph is unchanged apart from the
                    // backup.
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                //メッセージ表記
                Application.Message.Stock.Error("変更するエルボが特定できません");

                // This exit covers the cases where zero, one, or three or more elbow joints were
                // found.
                GC.KeepAlive(this);


                return false;
            }
        }


        /// <summary>
        /// 選択要素の曲り形態を、Sカーブから90°エルボに切り替えます。
        /// </summary>
        /// <param name="entities">対象データ</param>
        /// <returns>true:作成成功,false:作成失敗</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool ScurveToElbow(ValleLia.Databases.DbEntities entities)
        {
            // 変更検出用バックアップを作成する。
            this.Backup();

            // Each selected S-curve is handled on its own. A missing node, a branched node or a
            // missing end item skips that entity without a message.
            foreach (ValleLia.Databases.DbEntity dbEntity in entities.Values)
            {
                // Entries that are not FacilityEntity become null and are ignored.
                FacilityEntity retEntity = dbEntity as FacilityEntity;
                if (retEntity != null)
                {
                    // SカーブとSカーブ２、２点選択のみ処理を実行
                    if (retEntity.IsScurve() || retEntity.IsScurve2())
                    {
                        {
                            // 曲がりContainerNodeを取得
                            ContainerNode node = this.GetNode(retEntity.ID);
                            // Only S-curves that link exactly two nodes are converted; branched
                            // nodes are skipped.
                            if ((node != null) && (node.ParentNodeCount + node.BranchNodeCount == 2))
                            {

                                //切り欠きを削除し
                                this.RemoveNotch(node);

                                //ダクトに設定
                                Math.Point prjB = new Math.Point();

                                // parentNode comes from branch side 0 and childNode from the
                                // parent side. The names are then used as they stand for the trims
                                // below.
                                ContainerNode parentNode = node.GetRouteNodeOfBranchSide(0);
                                ContainerNode childNode = node.GetRouteNodeOfParentSide();

                                // If there is no parent-side route, branch 0 serves as the child
                                // and branch 1 as the parent. If branch 0 is also missing, this
                                // entity is skipped.
                                if (childNode == null)
                                {
                                    childNode = parentNode;
                                    // With no parent side, branch 1 becomes parentNode. If branch
                                    // 1 is also missing, the entity is left alone by the
                                    // parentNode check below.
                                    parentNode = node.GetRouteNodeOfBranchSide(1);

                                    if (childNode == null)
                                    {
                                        continue;
                                    }
                                }

                                if (parentNode != null)
                                {
                                    //エルボ化前のダクト１のDB情報を保持する。 M側になるように入れ替え
                                    ValleLia.Entities.FacilityItems.ChainedItem ChBefDuct1 = retEntity.get_ChainedItem(1);
                                    ValleLia.Entities.FacilityItems.ChainedItem ChBefDuct2 = retEntity.get_ChainedItem(2);

                                    // When the node's parent port is not 1, the chained items are
                                    // swapped so that Duct1 is always the M side.
                                    if (node.PortNo.Parent != 1 && ChBefDuct1 != null && ChBefDuct2 != null)
                                    {
                                        ChBefDuct1.Swap(ChBefDuct2);
                                    }


                                    //サイズがnullで発生するエラーの回避
                                    if (ChBefDuct1 != null && ChBefDuct2 != null)
                                    {

                                        // With either size missing, no geometry can be computed
                                        // and the S-curve is left as it is.
                                        if (ChBefDuct1.Size != null && ChBefDuct2.Size != null)
                                        {
                                            // 曲がりContainerNodeを取得
                                            ValleLia.Math.Point getVec = ChBefDuct1.Vector * (ChBefDuct1.Size.W / 2);
                                            // The first corner lies on Duct1's line, set back by
                                            // half its width. Example: Point (1000,0,0), Vector
                                            // (1,0,0) and W 400 give getVec (200,0,0) and a corner
                                            // at (800,0,0).
                                            ValleLia.Math.Point childNodepoint = ChBefDuct1.Point - getVec;
                                            //ダクト２の座標をダクト１の直線に射影
                                            prjB = ChBefDuct2.Project(childNodepoint);

                                            //コンテナノードを切る
                                            node.Flag = ContainerNode.WorkFlag.RemakeShape;

                                            // The S-curve node itself moves to the first corner
                                            // before the trims use it.
                                            node.Movement.Set(childNodepoint);

                                            // The child side is trimmed to the corner first, then
                                            // the parent side to the projected point, so the new
                                            // middle node spans the two corners.
                                            this.TrimNode(childNode, node, childNodepoint);
                                            // コンテナノードを分割し、次のコンテナノードを取得する
                                            this.TrimNode(parentNode, node, prjB);

                                            //新規ノードを作成
                                            ContainerNode newNode2;

                                            // BetweenNode inserts newNode2 between node and
                                            // parentNode to carry the second corner.
                                            newNode2 = BetweenNode(node, parentNode, null);
                                            //newNode2のコンテナノードの始点と終点を変更

                                            newNode2.Movement.Set(node.Movement.ReverseFlag);

                                            ContainerNode routeNode2;

                                            // routeNode2 is the route node between the two corner
                                            // nodes. It is rotated together with them.
                                            routeNode2 = this.GetBetweenRouteNode(node, newNode2);

                                            // Joints are built on both corner nodes before
                                            // SetBackNode and the rotation work on them.
                                            CreateJoint(node);
                                            CreateJoint(newNode2);

                                            //90°を基本とする
                                            double ANG45 = 90;

                                            ValleLia.Math.Point forChkPoint;

                                            // The point returned by SetBackNode is only tested
                                            // with IsNear(). A true result keeps 90°.
                                            forChkPoint = this.SetBackNode(routeNode2, newNode2, true);

                                            #region "バックノードが同一線上にない場合には45°"
                                            // If the back node does not fall back on the same
                                            // line, 90° cannot be reached, and the run is rotated
                                            // by 45° instead.
                                            if (forChkPoint.IsNear() == false)
                                            {
                                                ANG45 = 45;

                                            }
                                            #endregion

                                            //回転対象ノード
                                            List<ContainerNode> directly = new List<ContainerNode>();
                                            // node, routeNode2 and newNode2 are passed as one
                                            // group, with newNode2 also given as its own argument.
                                            directly.Add(node);
                                            directly.Add(routeNode2);
                                            directly.Add(newNode2);

                                            //回転させる
                                            Rotate45Node(node, directly, newNode2, ANG45, true);

                                        }

                                    }
                                }

                            }
                        }
                    }
                }

            }

            //部材作成
            this.CreateParts(0, null);

            // True is returned whenever the loop finishes, even if no selected entity was an
            // S-curve that could be converted.
            return true;
        }



        /// <summary>
        /// 単外部ダクトを鏡板ボックス（羽子板ボックス）に置き替える
        /// もしくは点検口ボックスを羽子板ボックスに置き替えます
        /// </summary>
        /// <param name="entity">選択要素</param>
        /// <param name="isBox">true:ボックス,false:羽子板</param>
        /// <param name="selectPoint">選択座標</param>
        /// <param name="errMsg">エラーメッセージ</param>
        /// <param name="newContainers">新規のコンテナのみ</param>
        /// <returns>true:正常終了,false:異常終了</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool EdgeRectDuctToBox(ValleLia.Databases.DbEntity entity, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isBox, ValleLia.Math.Point selectPoint, ref string errMsg, ref ValleLia.Databases.DbEntities newContainers)
        {
            // Both output arguments are reset on entry. Every false return therefore leaves
            // newContainers empty, and errMsg is set only in the short-duct case.
            errMsg = "";
            newContainers = new ValleLia.Databases.DbEntities();

            //全ノードを取得
            ContainerNodeCollection allMoveNodes = this.GetAllNodes();

            // A selection that is not a FacilityEntity returns false without any message.
            FacilityEntity SelectedEntity = entity as FacilityEntity;
            if (SelectedEntity == null)
            {
                return false;
            }

            // Only a route node can be replaced. A non-route node, or no node, falls through to
            // the final false.
            ContainerNode selectExpand = this.GetNode(SelectedEntity.ID);
            if (selectExpand != null)
            {
                if (selectExpand.IsRoute())
                {
                    //単外部ダクトの場合
                    double airVolumeInput = SelectedEntity.AirVolumeInput;
                    // l1 is the selected duct's line. Its ends are later straightened and its
                    // start is shifted back by the box length, and the wedges are then tested
                    // against it.
                    ValleLia.Math.Line l1 = selectExpand.Movement.GetLine();

                    // The chain's first and last entries are treated below as its two end nodes,
                    // and the route nodes between them as the duct.
                    List<ContainerNode> startNodes = this.GetNodes_ToCutLengthNode(selectExpand);
                    // At least three nodes are needed: two end nodes and the route between them.
                    if (startNodes != null && 3 <= startNodes.Count)
                    {
                        // routeCount decides whether the ends are oriented before the search loop.
                        int routeCount = 0;
                        for (int index = 0; index < startNodes.Count; index++)
                        {
                            if (startNodes[index].IsRoute())
                            {
                                routeCount++;
                            }
                        }
                        // count counts passes of the search loop. Starting at 0 allows two
                        // orientations, and starting at 1 allows one.
                        int count = 0;
                        // With exactly one route, the ends are oriented so the edge-protection end
                        // comes first. If both ends are edge-protected, the end nearer the click
                        // comes first. count=1 then allows only one pass of the loop below.
                        if (1 == routeCount)
                        {
                            //選択したダクトと辺りのサイズが違う場合置き替えるダクトの座標を間違うため補正
                            FacilityEntity ent1 = this.FindFacilityEntity(startNodes[0]);
                            // Example: for the chain [A, R, B] where A is neither a flange nor a
                            // woven-wire end, the list becomes [B, R, A].
                            if (ent1 != null && (!(ent1.IsEdgeFlange() || ent1.IsEdgeWovenWire())))
                            {
                                //辺保護はＳ端側
                                startNodes.Reverse();
                            }
                            else
                            {
                                FacilityEntity ent2 = this.FindFacilityEntity(startNodes[startNodes.Count - 1]);
                                // A last end with no entity is treated here the same as an
                                // edge-protected one, so the click distance decides the order.
                                if ((ent2 == null || (ent2.IsEdgeFlange() || ent2.IsEdgeWovenWire())))
                                {
                                    //クリックした側を始端にする
                                    ValleLia.Math.Point p1 = startNodes[0].Movement.OrignPoint;
                                    ValleLia.Math.Point p2 = startNodes[startNodes.Count - 1].Movement.OrignPoint;
                                    // If the first end is farther from the click than the last,
                                    // the list is reversed so that the clicked end comes first.
                                    if (p1.Distance(selectPoint) > p2.Distance(selectPoint))
                                    {
                                        startNodes.Reverse();
                                    }
                                }
                            }
                            count = 1;
                        }

                        ContainerNode stNode = null;
                        ContainerNode edNode = null;
                        bool isFound = false;
                        // At most two orientations are tried (or one, when count is already 1).
                        // The chain is accepted only when its first route node is the selected
                        // duct.
                        for (; ; )
                        {
                            // stNode is the chain's first end and edNode is the first route node
                            // counted from that end.
                            stNode = startNodes[0];
                            edNode = null;
                            for (int index = 0; index < startNodes.Count; index++)
                            {
                                if (startNodes[index].IsRoute())
                                {
                                    edNode = startNodes[index];
                                    break;
                                }
                            }

                            // The match is by ID between the selected entity and edNode.
                            if (edNode != null && entity.ID == edNode.ID)
                            {
                                isFound = true;
                                break;
                            }
                            else
                            {
                                // Reversing before the next pass tries the chain from the other
                                // end. After two failed passes the list is back in its original
                                // order.
                                startNodes.Reverse();
                            }

                            // If no pass matches, isFound stays false and the line is not
                            // straightened. The code after the loop still runs with stNode and
                            // edNode from the last pass.
                            count++;
                            if (2 <= count)
                            {
                                break;
                            }
                        }

                        if (isFound)
                        {
                            //経路上で部材の付け替えをすると、世代情報の関係で削除しきれないコンテナができてしまうので
                            //削除する予定のコンテナを一直線にしておく
                            ValleLia.Math.Point ptST = startNodes[0].Movement.OrignPoint;
                            ValleLia.Math.Line l2 = selectExpand.Movement.GetLine();
                            ValleLia.Math.Point newSt1 = l2.Project(ptST);
                            l1.S = newSt1;

                            ValleLia.Math.Point ptED = startNodes[startNodes.Count - 1].Movement.OrignPoint;
                            ValleLia.Math.Line l3 = selectExpand.Movement.GetLine();
                            ValleLia.Math.Point newEd2 = l3.Project(ptED);
                            l1.E = newEd2;
                        }

                        //経路上のウェッジノードを取得
                        List<ContainerNode> nds = new List<ContainerNode>();
                        // Wedges are collected from every route node of the chain before any edit,
                        // so the later loop still sees wedges whose route changes.
                        for (int index = 0; index < startNodes.Count; index++)
                        {
                            if (startNodes[index].IsRoute())
                            {
                                nds.AddRange(this.GetWedgeList(startNodes[index], false));
                            }
                        }


                        if (stNode != null && edNode != null)
                        {
                            //始端・終端のフレキを取得
                            FacilityEntity avoidSt = this.FindFacilityEntity(stNode);
                            // With no entity on the start end, the edge-protection check is
                            // skipped and the selected duct's air volume is kept.
                            if (avoidSt != null)
                            {
                                // Only edge-flange or woven-wire ends can be replaced; any other
                                // start end aborts without changes.
                                if (!(avoidSt.IsEdgeFlange() || avoidSt.IsEdgeWovenWire()))
                                {
                                    GC.KeepAlive(this);
                                    return false;    //辺保護以外は実行対象外。
                                }

                                //風量を引き継ぐ
                                airVolumeInput = avoidSt.AirVolumeInput;
                            }

                            // The end route must have an entity, because its port supplies the
                            // size and direction of the new part.
                            FacilityEntity avoidEd = this.FindFacilityEntity(edNode);
                            if (avoidEd == null)
                            {
                                return false;
                            }

                            //終点側の端部のジョイントを取得します。
                            ChainedItem chainedItem = avoidEd.GetChainedItem((short)edNode.GetRouteNodePortNoOfNodeSide(stNode));
                            if (chainedItem == null)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }

                            //鉛直方向以外の場合、法線を上向きに補正
                            ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
                            // For non-vertical ducts the normal is made to point upward. If it was
                            // horizontal, the Y vector is used and W and H are swapped to match.
                            if (!(chainedItem.Vector.IsParallel(zVector)))
                            {
                                ValleLia.Math.Point zv = ValleLia.Math.Point.ZVector;
                                // A normal that is perpendicular to Z is swapped for the Y vector,
                                // with W and H swapped to match. The sign check below then makes
                                // it point upward.
                                if (zv.IsVertical(chainedItem.Normal))
                                {
                                    ValleLia.Math.Point th = chainedItem.YVector;
                                    chainedItem.Normal = th;
                                    chainedItem.Size.SwapWHSize();
                                }

                                ValleLia.Math.Point zv1 = ValleLia.Math.Point.ZVector;
                                // rs is the normal's component along Z. Example: a normal of
                                // (0,0,-1) gives rs = -1 and is flipped to (0,0,1).
                                double rs = chainedItem.Normal.ComponentsOfVector(zv1);
                                if (0 > rs)
                                {
                                    chainedItem.Normal.op_MultiplicationAssignment(-1);
                                }
                            }

                            SettingsProvider parameter = new SettingsProvider();
                            ValleLia.Math.Point pt1 = new ValleLia.Math.Point(0, 0, 0);
                            // Width and height come from the port size after any swap made above.
                            double width = chainedItem.Size.W;
                            double height = chainedItem.Size.H;
                            // For non-rectangular (round) sizes Value1 is used as both width and
                            // height.
                            if (!chainedItem.Size.IsRectDuctType())
                            {
                                width = chainedItem.Size.Value1;
                                height = chainedItem.Size.Value1;
                            }

                            ValleLia.Tools.PartsID myPartsID = null;
                            double backLength = 0;

                            //点検口か判定
                            if (!isBox)
                            {
                                // The plate part ID comes from the duct-connecting folder and is
                                // converted to the selected entity's language.
                                myPartsID = ValleLia.Tools.PartsID.GetDuctConnectingDuctFolderPartsID();
                                myPartsID = this.PartsIDToLanguage(myPartsID, SelectedEntity.GetPartsIDLanguage());

                                //羽子板ボックス作成
                                double wd1 = width + 50;
                                double wd2 = wd1 + 200;
                                parameter.set_Double("WidthSize", wd2);
                                parameter.set_Double("HeightSize", wd1);
                                parameter.set_Double("DepthSize", height);
                                parameter.set_Double("WidthSize2", wd1);
                                parameter.set_Double("Duct_W", width);
                                parameter.set_Double("Duct_H", height);
                                parameter.set_Double("OffsetY", 0);
                                parameter.set_Double("OffsetZ", 0);

                                ValleLia.Math.Point point = chainedItem.Normal * (height * 0.5);
                                pt1.op_SubtractionAssignment(point);

                                // wd1*0.5 + 100 equals wd2/2, so the placement point is moved back
                                // by half the plate length and down by half the height. Example:
                                // 275 along the duct and 100 along the normal for height 200.
                                ValleLia.Math.Point point2 = chainedItem.Vector * (wd1 * 0.5 + 100);
                                pt1.op_SubtractionAssignment(point2);

                                // The duct is shortened by the full plate length, for example 550.
                                backLength = wd2;
                            }
                            else
                            {
                                // The box part ID comes from the duct-box folder and is converted
                                // to the selected entity's language.
                                myPartsID = ValleLia.Tools.PartsID.GetDuctBoxFolderPartsID();
                                myPartsID = this.PartsIDToLanguage(myPartsID, SelectedEntity.GetPartsIDLanguage());
                                //ダクトボックス作成
                                double wd1 = width + 50;
                                parameter.set_Double("WidthSize", wd1);
                                parameter.set_Double("HeightSize", wd1);

                                double wd2 = height + 50;
                                parameter.set_Double("DepthSize", wd2);

                                ValleLia.Math.Point point1 = chainedItem.Vector * ((wd1) * 0.5);
                                pt1.op_SubtractionAssignment(point1);

                                ValleLia.Math.Point point2 = chainedItem.Normal * ((wd2) * 0.5);
                                pt1.op_SubtractionAssignment(point2);

                                // The duct is shortened by the box width, for example 350.
                                backLength = wd1;
                            }

                            //排煙ボックス用の断熱情報を設定する
                            SettingsProvider st1 = Diffuser.GetInsulationParametersForAddSmokeBox();
                            // Missing keys fall back to no insulation type and a thickness of 25.
                            parameter.set_Boolean("InsulationType", st1.GetBoolean("InsulationType", false));
                            parameter.set_Double("InsulationThickness", st1.GetDouble("InsulationThickness", 25));

                            ValleLia.Databases.PartsAlignmentInfo spotAsset = new ValleLia.Databases.PartsAlignmentInfo();
                            //スポットオブジェクト作成
                            spotAsset.Point = (chainedItem.Point + pt1);
                            spotAsset.Vector = chainedItem.Vector;
                            spotAsset.Normal = chainedItem.Normal;

                            // The duct start is moved back by the box length. If the start reaches
                            // the end or reverses direction, the duct is too short and the error
                            // message below is returned.
                            ValleLia.Math.Point vet1 = l1.Vector;
                            // S1 is the new duct start. Example: port point (0,0,0), vector
                            // (1,0,0) and backLength 550 give S1 (-550,0,0).
                            ValleLia.Math.Point ptl1 = chainedItem.Vector * (backLength);
                            ValleLia.Math.Point S1 = chainedItem.Point - ptl1;
                            l1.S = S1;//ボックス・羽子板の長さ分、始点をずらす
                            // If the new start coincides with the end, or the line direction
                            // flips, the duct is too short and the code drops to the error
                            // message.
                            if (!l1.S.IsNear(l1.E))
                            {
                                if (vet1.IsSameDirection(l1.Vector))
                                {
                                    ValleLia.Tools.PartsID partsForEdgeRoute = myPartsID;
                                    // The folder is looked up by the sheet and folder IDs of the
                                    // chosen part. A missing folder returns false with no message.
                                    ValleLia.Databases.PartsFolder folder = base.GetPartsFolder(partsForEdgeRoute.SheetID, partsForEdgeRoute.FolderID);
                                    if (folder == null)
                                    {
                                        return false;
                                    }

                                    SettingsProvider para = parameter;
                                    double width1 = para.GetDouble("WidthSize", 0);
                                    double Height1 = para.GetDouble("HeightSize", 0);
                                    double dep1 = para.GetDouble("DepthSize", 0);
                                    // The three sizes are read back from the parameter, and a
                                    // missing key gives 0. Plates and boxes both fill all three
                                    // keys above.
                                    double[] optionvalues = new double[] { width1, Height1, dep1 };
                                    // The part lookup must match all three dimensions exactly; no
                                    // matching size aborts before the backup and any edit.
                                    ValleLia.Databases.PartsItem partsItem = folder.FindPartsItem(optionvalues);
                                    if (partsItem == null)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    // 変更検出用バックアップを作成する。
                                    this.Backup();

                                    // From here on, the backup exists. A result that is not a
                                    // Chamber still returns false.
                                    Chamber chamber = this.CreateFacilityEntity(folder) as Chamber;
                                    if (chamber == null)
                                    {
                                        return false;
                                    }

                                    // The chamber takes the found part and its placement, and its
                                    // layer, purpose, floor, single flag and paint come from the
                                    // selected duct.
                                    chamber.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
                                    chamber.PartsAlignmentInfo = spotAsset;
                                    chamber.SetSpotPartsParameters(parameter, false);
                                    chamber.LayerID = SelectedEntity.LayerID;
                                    chamber.PurposeID = SelectedEntity.PurposeID;
                                    chamber.BaseFloorName = SelectedEntity.BaseFloorName;
                                    chamber.Single = (SelectedEntity.IsSingle());
                                    // The air volume is the start end's value, or the selected
                                    // duct's if the start end has no entity.
                                    chamber.AirVolumeInput = (airVolumeInput);
                                    chamber.Paint = (SelectedEntity.Paint);

                                    // The start node's entity is deleted and the node becomes a
                                    // junction carrying the chamber ID, so the route now ends at
                                    // the box.
                                    this.RemoveNotch(stNode);
                                    // The start end's entity is deleted, but its node is kept so
                                    // the route stays linked to it.
                                    this.DeleteEntity(stNode, true);

                                    // The node becomes a junction and its ID is reassigned below,
                                    // so this node now stands for the chamber.
                                    stNode.Movement.Set("J");
                                    this.SetMovement(stNode, "Junction");


                                    stNode.ID = (chamber.ID);
                                    stNode.Movement.Set(spotAsset);

                                    if (!isBox)
                                    {

                                        // A plate always connects through its port 1, whichever
                                        // side of stNode edNode is on.
                                        if ((stNode.IsParentSide(edNode)))
                                        {
                                            stNode.PortNo.Parent = 1;

                                        }
                                        else if ((stNode.IsBranchSide(edNode)))
                                        {
                                            stNode.PortNo.Branches.Add(1);
                                        }
                                        // SetConnectEnd(1, false) is called on port 1, the same
                                        // port the node uses.
                                        chamber.SetConnectEnd(1, false);
                                    }
                                    else
                                    {
                                        //ボックスの場合は接続先をダクト側に作成する
                                        ValleLia.Math.Point vector = -spotAsset.Vector;
                                        // A box gets a new port at the shifted duct start, facing
                                        // back into the duct, with the duct size and normal copied
                                        // over. A plate uses fixed port 1.
                                        short chainIndex3 = chamber.FindAndCreateChainedItem(S1, vector);
                                        ChainedItem ci3 = chamber.GetChainedItem(chainIndex3);
                                        if (ci3 != null)
                                        {
                                            //サイズ・法線を合わせる
                                            ci3.Size.Copy(chainedItem.Size);
                                            // The normal is copied only when the new port's normal
                                            // is not already parallel to the duct's normal.
                                            if (!ci3.Normal.IsParallel(chainedItem.Normal))
                                            {
                                                ci3.Normal = chainedItem.Normal;
                                            }
                                            chamber.UpdateChainedItem(ci3);
                                        }

                                        if ((stNode.IsParentSide(edNode)))
                                        {
                                            // The new port number goes on the parent slot or is
                                            // added to the branch ports, depending on which side
                                            // of stNode edNode lies.
                                            stNode.PortNo.Parent = chainIndex3;

                                        }
                                        else if ((stNode.IsBranchSide(edNode)))
                                        {

                                            stNode.PortNo.Branches.Add(chainIndex3);
                                        }
                                    }
                                    // The origin is set and the junction node trimmed after the
                                    // port numbers are assigned.
                                    this.SetOrignPoint(stNode);
                                    this.TrimNode(stNode);

                                    // RemakeUnconditional makes the shortened duct rebuild at its
                                    // new length.
                                    edNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                                    foreach (ContainerNode wedge in nds)
                                    {
                                        // Each wedge origin is projected onto the shortened line.
                                        // Only wedges whose projection falls off that line are
                                        // moved.
                                        ValleLia.Math.Point prjpt = wedge.Movement.OrignPoint;
                                        ValleLia.Math.Point nearpt = l1.Project(prjpt);
                                        // Wedges that fall outside the shortened duct line are
                                        // moved off it. If one leads to a neck that the chamber
                                        // can take, it is reconnected directly to the chamber.
                                        if ((!(l1.IsOnLine(nearpt))))
                                        {

                                            ContainerNode wpn = wedge.GetWedgeParentRouteNode();

                                            if (wpn != null)
                                            {
                                                ContainerNode wbn = wedge.GetWedgeBranchRouteNode();
                                                if (wbn != null)
                                                {
                                                    if (this.IsNeck(wbn))
                                                    {
                                                        FacilityEntity ent = this.FindFacilityEntity(wbn);
                                                        if (ent != null)
                                                        {
                                                            ChainedItem ch1 = ent.GetChainedItem((short)wbn.GetRouteNodePortNoOfNodeSide(wedge));

                                                            if (ch1 != null)
                                                            {
                                                                // The neck port's vector is negated before its
                                                                // rectangle is taken for the neck search on the
                                                                // chamber.
                                                                ch1.Vector.op_MultiplicationAssignment(-1);

                                                                ValleLia.Math.Rectangle r1 = ch1.GetRectangle();
                                                                // When a chamber neck matching the rectangle is
                                                                // found or created, its port index links the neck to
                                                                // the chamber.
                                                                short chainIndex2 = chamber.FindAndCreateChainedItemByNeck(r1);
                                                                // A negative index means a new neck port was created
                                                                // on the chamber. The diffuser's insulation is then
                                                                // carried over and the chamber air volume is
                                                                // cleared.
                                                                if (0 > chainIndex2)
                                                                {
                                                                    ContainerNode duct1 = wbn.GetMainNodeOfOtherMainNodeSide(wedge);
                                                                    Diffuser d1 = this.FindFacilityEntity(duct1) as Diffuser;
                                                                    if (d1 != null)
                                                                    {
                                                                        SettingsProvider st;
                                                                        bool bl1 = false;
                                                                        double dl1 = 0;
                                                                        st = d1.GetBoxParametersForAddBox(ref bl1, ref dl1);
                                                                        if (st != null && chamber.EnablePropertyInsulation)
                                                                        {
                                                                            //制気口のボックスパラメータから断熱情報を引き継ぐ
                                                                            chamber.InsulationType = st.GetBoolean("InsulationType", false);
                                                                            chamber.InsulationThickness = st.GetDouble("InsulationThickness", 25);

                                                                            // Example: a thickness of 25 sets IsInsulation to
                                                                            // true, and a thickness of 0 sets it to false.
                                                                            chamber.IsInsulation = (0 < chamber.InsulationThickness) ? true : false;
                                                                        }
                                                                        // The air volume is cleared only when a diffuser is
                                                                        // found behind the neck.
                                                                        chamber.AirVolumeInput = 0;
                                                                    }

                                                                    // The wedge is cut from both sides, deleted and
                                                                    // unlinked before the neck is reattached to the
                                                                    // chamber.
                                                                    wpn.ReplaceOfNodeSide(wedge, null);
                                                                    wbn.ReplaceOfNodeSide(wedge, null);
                                                                    this.DeleteEntity(wedge, true);
                                                                    wedge.LinkageClear();
                                                                    // If the deleted wedge was the container's root
                                                                    // node, the end node becomes the new root.
                                                                    if (this.Nodes == wedge)
                                                                    {
                                                                        this.Nodes = edNode;
                                                                    }

                                                                    // The link direction follows wbn: with no parent it
                                                                    // becomes a branch of stNode, otherwise stNode
                                                                    // becomes a branch of wbn.
                                                                    if (wbn.Parent == null)
                                                                    {
                                                                        stNode.AddBranch(wbn);
                                                                    }
                                                                    else
                                                                    {
                                                                        wbn.AddBranch(stNode);
                                                                    }

                                                                    // The neck's port index is stored on whichever side
                                                                    // of stNode wbn now sits.
                                                                    if (stNode.IsParentSide(wbn))
                                                                    {
                                                                        stNode.PortNo.Parent = chainIndex2;

                                                                    }
                                                                    else if (stNode.IsBranchSide(wbn))
                                                                    {
                                                                        stNode.PortNo.Branches.Add(chainIndex2);
                                                                    }

                                                                    // Both neighbours are flagged so their parts rebuild
                                                                    // around the new connection.
                                                                    wbn.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                                                                    wpn.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                                                                    // continue skips the plain-node conversion below for
                                                                    // wedges attached to the chamber.
                                                                    continue;
                                                                }
                                                            }
                                                        }

                                                    }

                                                    // Wedges not moved onto the chamber are cut from
                                                    // their parent route and turned back into plain
                                                    // nodes.
                                                    wpn.ReplaceOfNodeSide(wedge, null);
                                                    // Only the parent side is cut. The wedge's link to
                                                    // wbn is kept while it becomes a plain "C" node.
                                                    wedge.ReplaceOfNodeSide(wpn, null);
                                                    this.DeleteEntity(wedge, true);

                                                    string kind = "C";
                                                    wedge.Movement.Set(kind);
                                                    this.SetMovement(wedge, "Node");

                                                    // Both neighbours are flagged so their parts rebuild
                                                    // without the wedge.
                                                    wbn.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                                                    wpn.Flag = ContainerNode.WorkFlag.RemakeUnconditional;

                                                }

                                            }

                                        }

                                    }

                                    // The remaining nodes are split off into new containers, which
                                    // are returned to the caller.
                                    newContainers = SeparateContainer(allMoveNodes, selectExpand);
                                    // allMoveNodes was taken before any edit, so the split
                                    // compares the graph from before the change with the graph
                                    // after it.
                                    this.CreateParts(0, null);

                                    return true;
                                }

                            }

                            // This is the only place errMsg is filled. It is reached when the
                            // shortened line collapses or reverses.
                            errMsg = "ダクトが短いためボックス・羽子板を作成できません。";
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            // This is reached for a non-route selection, a node that is not found, or a chain
            // shorter than three nodes.
            GC.KeepAlive(this);
            return false;

        }



    }
}
