/*
 * Places a spot part, such as a cell or manhole fitting, onto a container node and brings the
 * surrounding pipe network into line with it. A typical placement deletes and rebuilds the node's
 * entity, clones the added entity, rotates the clone toward the route and shifts it to the node,
 * and matches its connection vectors to the neighbouring routes to fill the node's port numbers.
 * It then either builds work chained items or creates joints and notches, copies attributes, and
 * decides whether the route run must be reversed. The rest of the file walks the route graph: it
 * finds a straight run of routes starting from a gripped route, tests whether a vertical run is a
 * shaft, and recursively writes branch directions. State is shared through each node's Flag,
 * Movement, ID, PortNo and work chained items, so a step depends on the flags and IDs that earlier
 * steps left on the node.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {

        /// <summary>
        /// 4D流量計算 フリーサイズ桝配管設定パラメーターを取得します。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="addEntity"></param>
        /// <returns></returns>
        private SettingsProvider AddSpot_GetFreeSizeCellWorkDuctParameter(FacilityEntity addEntity , ContainerNode node)
        {
            // Builds a new SettingsProvider from the added entity: the box height, vector and
            // normal come from the entity itself, and eleven cell values are copied from
            // GetSpotPartsParameters under the same key names with an "AddSpot_" prefix. The
            // values are passed on as they are, with no conversion or check here.
            SettingsProvider spotSetings;
            SettingsProvider partsSetings;
            ContainerNode.WorkFlag workFlag;
            // A node whose movement cannot change parts is rebuilt first. Its entity is deleted
            // with its flag kept, then its movement is reassigned and it is trimmed. Only then are
            // the parameters read.
            if (!node.Movement.CanChangeParts())
            {
                workFlag = node.Flag;
                DeleteEntity(node, true);
                node.Flag = workFlag;
                SetNodeMovement(node);
                TrimNode(node);
            }
            partsSetings = addEntity.GetSpotPartsParameters();
            spotSetings = new SettingsProvider();
            // Only the Z coordinate of the base point is stored as the height; for example, a base
            // point (10, 20, 350) gives "350".
            spotSetings["AddSpot_BoxHeigh"] = addEntity.BasePoint.Z.ToString();
            spotSetings["AddSpot_BoxVector"] = addEntity.Vector.ToString();
            spotSetings["AddSpot_BoxNormal"] = addEntity.Normal.ToString();
            spotSetings["AddSpot_CellKind"] = partsSetings["CellKind"];
            spotSetings["AddSpot_CellName"] = partsSetings["CellName"];
            spotSetings["AddSpot_CellSize"] = partsSetings["CellSize"];
            spotSetings["AddSpot_CellDepth"] = partsSetings["CellDepth"];
            spotSetings["AddSpot_CellManholeName"] = partsSetings["CellManholeName"];
            spotSetings["AddSpot_CellSideThick"] = partsSetings["CellSideThick"];
            spotSetings["AddSpot_CellSideNeck"] = partsSetings["CellSideNeck"];
            spotSetings["AddSpot_CellDepthThick"] = partsSetings["CellDepthThick"];
            spotSetings["AddSpot_CellMudThick"] = partsSetings["CellMudThick"];
            spotSetings["AddSpot_CellManholeSize"] = partsSetings["CellManholeSize"];
            spotSetings["AddSpot_CellSlopDepth"] = partsSetings["CellSlopDepth"];

            // GC.KeepAlive keeps this Container reachable up to this point; the same call appears
            // before most returns in this file.
            GC.KeepAlive(this);
            return spotSetings;
        }

        /// <summary>
        /// 4D流量計算 桝配管 接続点の向きを整える
        /// </summary>
        /// <returns>配置に問題がない場合は true が返る。問題がある場合は false が返る。</returns>
        private bool AddSpot_PartsCell(
            ContainerNode node,
            FacilityEntity addEntity,
            IDrawingSurface drawingSurface)
        {

            // Result: false when the clone matches no neighbouring route, or when the drawing
            // surface's viewport is missing; otherwise true once the node and the fixed fittings
            // are realigned. The node is always deleted and rebuilt before the clone is made, so a
            // false result still leaves a rebuilt node.
            ContainerNode pipeNode;
            string value;
            string settings = null;
            FacilityEntity parentEntity;
            FacilityEntity cloneAddEntity;
            System.Collections.IEnumerator enumpipeNode;
            Viewport viewport;
            // A cell parent's cross point becomes the node origin before the node is rebuilt.
            RemoveNotch(node);
            parentEntity = FindFacilityEntity(node);
            if (parentEntity != null && parentEntity.IsPipe_PartsCell())
            {
                settings = null;
                // GetParameter returns false when the parent has no "CellCrossPoint", and in that
                // case the node origin stays where it was.
                if (parentEntity.GetParameter("CellCrossPoint", ref settings))
                {
                    Point basePoint = Point.Parse(settings);
                    node.Movement.Set(basePoint);
                }
            }
            // The flag is saved before DeleteEntity and put back afterwards, so the node's work
            // state carries over the deletion. The same pattern is used in the free-size parameter
            // method.
            ContainerNode.WorkFlag tempFlag = node.Flag;
            DeleteEntity(node, true);
            node.Flag = tempFlag;
            SetNodeMovement(node);
            TrimNode(node);
            // TrimNode runs both before and after SetOrignPoint, so the node is trimmed against
            // its movement and then again against the updated origin.
            SetOrignPoint(node);
            TrimNode(node);


            // The clone is rotated and moved in AddSpot_PartsCellClone before the check. The check
            // then fills node.PortNo and clears the connect ends that matched, so it needs the
            // clone's final orientation.
            cloneAddEntity = AddSpot_PartsCellClone(node, addEntity);
            if(!AddSpot_PartsCellConnectionCheck(node, cloneAddEntity))
            {
                return false;
            }
            // The node takes the clone's ID, so later lookups by node.ID find the clone.
            node.ID = cloneAddEntity.ID;
            // A "動作タイプ" property swaps the movement object, and "形状タイプ" is then set on the
            // resulting movement. Reversing these two would apply the shape type to a movement
            // that is about to be replaced.
            value = cloneAddEntity.GetPropertyValue("動作タイプ");
            if (value != (string)null)
            {
                ReplaceMovement(node, value);
            }
            value = cloneAddEntity.GetPropertyValue("形状タイプ");
            if (value != (string)null)
            {

                node.Movement.Set(value);
            }
            TrimNode(node);
            // The viewport is looked up by the surface's ViewportID. When it is null the method
            // returns false, but by then the node already carries the clone's ID and movement.
            viewport = base.Database.Viewports[drawingSurface.ViewportID];
            if (viewport == null)
            {
                GC.KeepAlive(this);
                return false;
            }
           
            // The placed node itself is realigned to the X vector, while the loop below realigns
            // fixed fittings to the Z vector; both use 180.
            Point X = Point.XVector;
            ReplaceOrignPointAndRecoverRouteToJunction(node, X, viewport, 180);
            // The loop covers every node in the container, not only the nodes connected to the
            // placed node.
            enumpipeNode = GetAllNodes().GetEnumerator();
            try
            {
                while (enumpipeNode.MoveNext())
                {
                    Line pplLine;
                    Point Y;
                    pipeNode = (ContainerNode)enumpipeNode.Current;
                    // Fixed fittings are re-aligned to Z. Non-tilting routes of zero length are
                    // removed so no empty segment stays at the cell.
                    if ((!pipeNode.IsNone()) && (!pipeNode.IsRoute()) && (!pipeNode.Movement.CanChangeParts()))
                    {
                        Y = Point.ZVector;
                        ReplaceOrignPointAndRecoverRouteToJunction(pipeNode, Y, viewport, 180);
                    }
                    else if ((!pipeNode.IsNone()) && (pipeNode.IsRoute()) && (!CanTilt(pipeNode)))
                    {
                        pplLine = pipeNode.Movement.GetLine();
                        // A route counts as empty when Calc.IsNearZero accepts its line length.
                        // The deletion also needs a main node on the parent side, because that
                        // node is the first argument to DeleteNode.
                        if (Calc.IsNearZero(pplLine.Length()) && pipeNode.GetMainNodeOfParentSide() != null)
                        {
                            DeleteNode(pipeNode.GetMainNodeOfParentSide(), pipeNode, false);
                        }
                    }
                }
            }
            finally
            {
                // Written out by hand to match foreach, which disposes the enumerator when it
                // implements IDisposable.
                IDisposable disposable = enumpipeNode as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 4D流量計算 桝配管 接続点がある場合は true を返す
        /// </summary>
        /// <param name="node"></param>
        /// <param name="copyAddEntity"></param>
        /// <returns>配置に問題がない場合は true が返る。問題がある場合は false が返る。</returns>
        private bool AddSpot_PartsCellConnectionCheck(
            ContainerNode node,
            FacilityEntity copyAddEntity)
        {

            // Each neighbouring route gives its direction toward this node with the tilt removed.
            // The clone's chained items are searched for that vector, and the first match becomes
            // the port number. That port is also marked with SetConnectEnd(..., false), which
            // reverses the true that AddSpot_PartsCellClone set.
            ContainerNode routeNode;
            List<short> ic;
            int i;
            List<short> ret = null;
            bool bRet = false;
            // The parent side is tried first, and node.PortNo.Parent is written only when a match
            // exists.
            ContainerNode h1 = node.GetRouteNodeOfParentSide();
            if (h1 != null)
            {
                Point parentvector = h1.GetRemoveTiltVector(node);
                ret = copyAddEntity.ChainedItems.FindVectors(parentvector);
                if (ret != null && ret.Count > 0)
                {
                    node.PortNo.Parent = ret[0];
                    copyAddEntity.SetConnectEnd(ret[0], false);
                    bRet = true;
                }
            }
            // Branches are appended in index order: a non-null route adds the first matching port,
            // or 0 when nothing matches, and a null route adds nothing. For example, branch 0
            // matching port 2 and branch 1 matching nothing gives Branches [2, 0]. The list is
            // only appended to here, never cleared.
            i = 0;
            // The do-while sits behind this count test, so its body runs only when there is at
            // least one branch.
            if (0 < node.BranchNodeCount)
            {
                do
                {
                    routeNode = node.GetRouteNodeOfBranchSide(i);
                    if (routeNode != null)
                    {
                        Point branchvector;
                        branchvector = routeNode.GetRemoveTiltVector(node);
                        ic = copyAddEntity.ChainedItems.FindVectors(branchvector);
                        if (ic != null && ic.Count > 0)
                        {
                            node.PortNo.Branches.Add(ic[0]);
                            copyAddEntity.SetConnectEnd(ic[0], false);
                            bRet = true;
                        }
                        else
                        {
                            node.PortNo.Branches.Add(0);
                        }
                    }
                    i = i + 1;
                } while (i < node.BranchNodeCount);
            }
            GC.KeepAlive(this);
            // One match on any side is enough for true; for example, no parent match but one
            // branch match still returns true.
            return bRet;
        }

        /// <summary>
        /// 4D流量計算 桝配管 フリーサイズ桝配管を標準桝配管に矯正する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="addEntity"></param>
        /// <returns></returns>
        private FacilityEntity AddSpot_PartsCellClone(ContainerNode node , FacilityEntity addEntity)
        {
            // The working copy comes from CreateFacilityEntity, so the rotation and move below
            // change only the clone and leave addEntity as it was.
            FacilityEntity cloneAddEntity;
            RotateArg rotateArg;
            string strFreeManhole = null;

            cloneAddEntity = CreateFacilityEntity(addEntity);
            if (addEntity.IsDesignSymbol())
            {
                cloneAddEntity.ClearDesignSymbol();
            }
            // Every connection end of the clone starts marked true here, and the connection check
            // later sets each matched port back to false.
            cloneAddEntity.SetConnectEnd(true);
            cloneAddEntity.PurposeID = node.PurposeID;

            // 管口回転
            rotateArg = new RotateArg();
            {
                // The rotation pivots on the clone's own base point, so the base point stays fixed
                // and only the ports turn toward the route vector.
                rotateArg.BasePoint = cloneAddEntity.BasePoint;
                rotateArg.RotateMatrix = GetRotateMatrixToRouteVector(node, cloneAddEntity);
                cloneAddEntity.Rotate(rotateArg);
            }
            // フリーマンホール調整
            strFreeManhole = null;
            if (cloneAddEntity.GetParameter("CellCrossPoint", ref strFreeManhole))
            {
                Point crossPoint = Point.Parse(strFreeManhole);
                // Example: a node origin of (1000, 500, 0) and a cross point of (800, 500, -300)
                // give a move of (200, 0, 300). Z is then zeroed, so the cell shifts 200 along X
                // and keeps its height.
                Point currentMoveVec = node.Movement.OrignPoint - crossPoint;
                // Only the horizontal offset is applied, so the cell keeps its own height.
                currentMoveVec.Z = 0;
                Point newBase = cloneAddEntity.BasePoint + currentMoveVec;
                cloneAddEntity.BasePoint = newBase;
            }
            // パーツアライメント情報設定
            PartsAlignmentInfo info = cloneAddEntity.PartsAlignmentInfo;
            // The clone's alignment info is written into the node's movement. The node then
            // carries the alignment of the clone, not that of addEntity.
            node.Movement.Set(info);

            GC.KeepAlive(this);
            return cloneAddEntity;
            
        }

        /// <summary>
        /// 4D流量計算 作業用ファイルアタッチメントを設定する
        /// </summary>
        /// <param name="node"></param>
        /// <param name="addEntity"></param>
        /// <param name="angle">ポリヘッダーの場合は、角度を指定。それ以外は、0</param>
        private void AddSpot_SetNodeWorkChainedItemsAndAngleToPolyHeader(
                ContainerNode node,
                FacilityEntity addEntity,
                double angle
            )
        {

            // The chained items are worked on in a separate ChainedItems filled by Copy, so
            // addEntity.ChainedItems is not the object passed to SetCenterPoint. The node's work
            // items are then built from that set around the entity's base point.
            short chainNo;
            ChainedItems chainedItems = new ChainedItems();
            chainedItems.Copy(addEntity.ChainedItems);
            Point basePoint = addEntity.BasePoint;
            chainedItems.SetCenterPoint(basePoint); // 中心点を基点にセットする
            basePoint = addEntity.BasePoint;
            node.SetWorkChainedItems(basePoint, chainedItems);
            // The count test needs more than two work items. With two or fewer, nothing is trimmed
            // and no angle is set.
            if (node.WorkChainedItems != null && node.WorkChainedItems.Count > 2)
            {
                chainNo = 3;
                // Removal starts at key 3 and goes on through consecutive keys, stopping at the
                // first missing key or at 20. For example, keys 1 to 5 leave 1 and 2, while keys
                // 1, 2, 3 and 5 leave 1, 2 and 5. If key 3 is absent, nothing is removed.
                if (node.WorkChainedItems.ContainsKey(3))
                {
                    // ３を超えるものを削除する。
                    while (chainNo < 20)
                    {
                        node.WorkChainedItems.Remove(chainNo);
                        chainNo = (short)(chainNo + 1);
                        if (!node.WorkChainedItems.ContainsKey(chainNo))
                        {
                            break;
                        }
                    };
                }
                // The angle is applied only on this path, that is, only when there were more than
                // two work items; for an ordinary part it is 0 by the parameter's contract.
                node.SetWorkAngle(angle);
            }
            GC.KeepAlive(this);
            return;

        }

        /// <summary>
        /// 4D流量計算クラス  ワークの作成タイプがＬの場合、S以上に補正する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="addEntity"></param>
        /// <param name="facilityEntity"></param>
        private void AddSpot_SetNodeWorkShapeTypeLToS(ContainerNode node , FacilityEntity addEntity, FacilityEntity facilityEntity)
        {
            // Only an L-shaped node with exactly two connections, and a part with a non-empty
            // "ソケットの許容角度", can have its work shape type replaced. The limit is twice that socket
            // allowance.
            string shapeType;
            double tiltAngle;
            double tiltMaxAngle;
            string tiltMaxAngleStr;

            if (node.IsShapeL() && (node.ParentNodeCount + node.BranchNodeCount == 2))
            {
                tiltMaxAngleStr = addEntity.GetPropertyValue("ソケットの許容角度");
                if (!string.IsNullOrEmpty(tiltMaxAngleStr))
                {
                    // For example, an allowance of "5" gives a limit of 10 degrees.
                    tiltMaxAngle = StringConvert.ToDouble(tiltMaxAngleStr) * 2;
                    Point nv = node.GetVectorOfRouteNodeSide(node.GetRouteNode(1));
                    Point pv = node.GetVectorOfRouteNodeSide(node.GetRouteNode(0));
                    // This measures the bend from straight: opposite vectors at 180 degrees give
                    // 0.
                    tiltAngle = System.Math.Abs(180 - Angle.Revise360(pv.Angle(nv)));
                    // Example: pv and nv at 172 degrees give a tilt of 8, which is under a 10
                    // degree limit, so the shape type is taken from facilityEntity. A tilt equal
                    // to the limit also passes, by way of Angle.IsNear.
                    if (tiltAngle < tiltMaxAngle || Angle.IsNear(tiltMaxAngle, tiltAngle))
                    {
                        shapeType = facilityEntity.GetShapeType(node);
                        // Only "S" or a type beginning with "L" is written to the work shape type;
                        // any other result leaves the node's work shape type unchanged.
                        if (shapeType == "S" ||
                            shapeType.StartsWith("L"))
                        {
                            node.GetWorkShapeType();
                            node.SetWorkShapeType(shapeType);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 4D流量計算クラス  ワークチェンドアイテムを作成する
        /// </summary>
        /// <param name="node"></param>
        /// <param name="addEntity"></param>
        /// <returns></returns>
        private bool AddSpot_SetNodeWorkChainedItems(
                ContainerNode node,
                FacilityEntity addEntity    
            )
        {
            // Return values: a wedge node returns false straight away. Otherwise the parts system
            // value "動作タイプ" is read, with an empty string when it is missing. "Notch" and
            // "Junction" both return false; only the remaining types build work chained items and
            // return true.
            string workCreateType = null;
            if (!(node.IsWedgeNode()))
            {
                workCreateType = "";
                if (!(addEntity.GetPartsSystemData("動作タイプ", ref workCreateType)))
                {
                    workCreateType = "";
                }
                if (workCreateType == "Notch")
                {
                    // The movement flag is true only for a flanged pipe subset with exactly one
                    // connection; the byte is just that condition as 1 or 0.
                    byte bSingle_FlangedPipeSubset = (byte)((IsFlangedPipeSubset(node) && (node.ParentNodeCount + node.BranchNodeCount == 1)) ? 1 : 0);
                    node.Movement.Set(bSingle_FlangedPipeSubset != 0);
                }
                else if (workCreateType == "Junction")
                {
                    // なんもしない。
                }
                else
                {
                    // A single-ended S part gets its items tilted toward the parent vector,
                    // limited by TiltMax, which defaults to 2.
                    if ((node.ParentNodeCount + node.BranchNodeCount == 1) && (addEntity.PartsShapeType == "S"))
                    {
                        Point parentVector;
                        Point zeroBasePoint;
                        parentVector = node.GetVectorOfRouteNodeSide(node.GetRouteNode(0));
                        zeroBasePoint = addEntity.BasePoint;
                        // The tilt limit comes from the setting "StaticSettings.Facility.TiltMax",
                        // or 2 when that setting is absent. The items are tilted toward the vector
                        // of route node 0, the only connection.
                        node.SetWorkChainedItems(zeroBasePoint, addEntity.ChainedItems, parentVector, Settings.GetDouble("StaticSettings.Facility.TiltMax", 2));
                    }
                    else
                    {
                        Point basePoint = addEntity.BasePoint;
                        node.SetWorkChainedItems(basePoint, addEntity.ChainedItems);
                    }
                    GC.KeepAlive(this); 
                    return true; // １本立配管、パーツ配管。
                }
            }
            // This line is reached for wedge nodes and for the Notch and Junction types, none of
            // which set work chained items here.
            return false;
        }


        /// <summary>
        /// 4D流量計算クラス  ジョイント配管、ノッチ配管を作成する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="spot3Points">３点指示の拡大縮小</param>
        /// <summary>
        /// 追加配置した部品（addEntity）の属性（画層・ペン・保温・プロパティなど）を、ノードに作った要素に引き継ぐ。
        /// 要素ができなかったときはノードを元の位置に戻して false。端に差し込む部品のパスがあれば addNotchToEdge を立てる。
        /// </summary>
        private bool AddSpot_CopyAttributesOriginalEntityToNewEntity(ContainerNode node, FacilityEntity newEntity, FacilityEntity addEntity, string notchPath, Point originalPoint, ref bool addNotchToEdge)
        {
            // With a null node or addEntity, nothing is changed, and addNotchToEdge keeps its
            // value.
            if (node == null || addEntity == null)
            {
                return false;
            }
            if (newEntity == null)
            {
                // When no new entity was made, the origin is reset to originalPoint only if it has
                // moved from it; a nearby origin is left alone.
                if (!node.Movement.OrignPoint.IsNear(originalPoint))
                {
                    node.Movement.Set(originalPoint);
                }
                GC.KeepAlive(this);
                return false;
            }
            SetCommonAttribute(newEntity, addEntity);
            newEntity.PurposeID = node.PurposeID;
            // addNotchToEdge is written only on the success path; the false returns above leave
            // the caller's value unchanged.
            addNotchToEdge = !string.IsNullOrEmpty(notchPath);
            GC.KeepAlive(this);
            return true;
        }

        private FacilityEntity AddSpot_CreateJointAndNotch(ContainerNode node, bool sizeFix, bool spot3Points, bool setWorkChainedItems, ChainedItem routeChainedItem)
        {
            // The flag is assigned rather than OR'd, so any earlier work flags are dropped;
            // Spot3Points is then OR'd onto RemakeAttribute.
            node.Flag = ContainerNode.WorkFlag.RemakeAttribute;
            if (spot3Points)
            {
                node.FlagOr = ContainerNode.WorkFlag.Spot3Points;
            }

            // ジョイント配管を作成する処理
            FacilityEntity creatEntity = null;
            // When PartsSubSetID does not resolve to a PartsSubSet, nothing is built. The return
            // value is still looked up by node.ID below.
            PartsSubSet partsSubset = base.FindEntity(node.PartsSubSetID) as PartsSubSet;
            if (partsSubset != null)
            {
                string strFullPath;
                ContainerNode majorNode;
                strFullPath = node.GetWorkFullPath(true);
                majorNode = node.GetMainNode();
                // When the node is not its own main node, the main node is rebuilt instead.
                // strFullPath is dropped, so the node's work paths end up cleared and are not
                // restored.
                if (!ReferenceEquals(majorNode, node))
                {
                    majorNode.Flag = ContainerNode.WorkFlag.Remake;
                    CreateJointAndNotch(majorNode, partsSubset, 0, null);
                    strFullPath = null;
                }
                else
                {
                    // Trial join for a single-ended node whose size is not fixed: the work data is
                    // saved first so it can be rolled back if the new joint's original connection
                    // has no duct matching routeChainedItem.
                    if (!sizeFix && routeChainedItem != null && setWorkChainedItems && (node.ParentNodeCount + node.BranchNodeCount == 1))
                    {
                        ContainerNode tempNode = new ContainerNode(node);
                        tempNode.CopyWorkData(node);
                        creatEntity = CreateJoint(node, partsSubset, 0, null);
                        // The trial joint is rejected when its chained items report an original
                        // connection and FindChainedItem_SameCircleDucts, using the document's
                        // size table, returns a negative index for routeChainedItem.
                        if (creatEntity != null && creatEntity.ChainedItems != null && creatEntity.ChainedItems.IsOriginalConnect() && creatEntity.ChainedItems.FindChainedItem_SameCircleDucts(routeChainedItem, Size.GetSizeTable(this.DocumentSettings)) < 0)
                        {
                            // Rollback: the saved work data is restored, the trial entity is
                            // deleted, and the node ID and work chained items are cleared.
                            node.CopyWorkData(tempNode);
                            creatEntity.Delete();
                            node.ID = 0;
                            node.WorkChainedItems.Clear();
                        }
                        else
                        {
                            node.Flag = ContainerNode.WorkFlag.Remake;
                        }
                    }
                    // This runs after a possible rollback as well. A node that can change parts is
                    // rebuilt with the subset even when its ID was just reset to 0.
                    if (node.Movement.CanChangeParts())
                    {
                        CreateJointAndNotch(node, partsSubset, 0, null);
                    }
                }
                // Whichever branch ran, the node ends with the flag set to Remake alone and its
                // work paths cleared.
                node.Flag = ContainerNode.WorkFlag.Remake; // default = Remake 
                node.ClearWorkPaths();
                // The path read before the rebuild is put back after ClearWorkPaths; a null or
                // empty path is skipped.
                if (!string.IsNullOrEmpty(strFullPath))
                {
                    node.SetWorkFullPath(strFullPath);
                }
            }
            // The result is looked up again by node.ID, so it reflects the entity left after a
            // rollback or rebuild, or null.
            creatEntity = FindFacilityEntity(node.ID);
            GC.KeepAlive(this);
            return creatEntity;
        }

        /// <summary>
        /// 4D流量計算クラス　元配管に合わせるため、逆根回しする。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="spotEntity"></param>
        private bool AddSpot_ReversedRootToMatchOriginalEntity(ContainerNode node, FacilityEntity spotEntity, FacilityEntity addEntity)
        {
            // Return value: bReverse, meaning the placed part should face the other way. This is
            // not a report of whether the route was reversed. The route run is reversed only when
            // the nonzero result of IsReversDirection disagrees with bReverse and the node can
            // change parts.
            bool bReverse;
            List<ContainerNode> updateList;
            int pos;
            ContainerNode targetNode;
            ContainerNode otherNode;
            int iReverseDirection;
            Purpose purpose;
            string strData = null;

            updateList = null;
            bReverse = false;
            if (spotEntity != null)
            {
                // The type test is exact, so a subclass of AirVolume takes the other branches.
                if (spotEntity.GetType() == typeof(AirVolume))
                {
                    purpose = spotEntity.GetPurpose();
                    if (purpose != null)
                    {
                        // An AirVolume is reversed when its display flag and its purpose's flow
                        // direction disagree.
                        byte bFlowReserver = (byte)((spotEntity.ReverseFlowDirectionDisplay) ? 1 : 0);
                        if (bFlowReserver != (byte)((purpose.IsFlowReverse()) ? 1 : 0))
                        {
                            bReverse = true;
                        }
                    }
                }
                else if (node.IsWedgeNode())
                {
                    // The wedge-node bump hopper test applies only to entities that are not
                    // exactly AirVolume.
                    if (spotEntity.IsBumpHopper() || spotEntity.IsCubeCylinderBumpHopper())
                    {
                        Point cellPoint0;
                        Point cellPoint1;
                        bool equals = false;
                        if (addEntity.get_ChainedItem(1) != null && spotEntity.get_ChainedItem(1) != null) // 接続点のＹベクトルで向きを判定する。
                        {
                            cellPoint0 = spotEntity.get_ChainedItem(1).YVector;
                            cellPoint1 = addEntity.get_ChainedItem(1).YVector;
                            // For bump hoppers on a wedge node, the same-direction Y vector on
                            // connection point 1 means the new part faces the opposite way, so a
                            // reverse is needed.
                            if (cellPoint1.IsParallel(cellPoint0, ref equals))
                            {
                                if (equals)
                                {
                                    bReverse = true;
                                }
                            }
                        }
                    }
                }
                // Example: a display flag of true with a purpose that is not flow-reversed sets
                // bReverse to true, and a PartsReverse of "True" then turns it back to false.
                if (spotEntity.GetType() == typeof(AirVolume))
                {
                    strData = null;
                    if (addEntity.GetParameter("PartsReverse", ref strData) && StringConvert.ToBoolean(strData))
                    {
                        // PartsReverse set to true flips the result found so far.
                        bReverse = (byte)((bReverse) ? 0 : 1) != 0;
                    }
                }
            }

            iReverseDirection = IsReversDirection(node, spotEntity);
            // Example: IsReversDirection returning 0 with bReverse false means nothing happens,
            // while a nonzero result with bReverse false starts the reverse.
            if ((0 != iReverseDirection) != bReverse)
            {
                if (node.Movement.CanChangeParts())
                {
                    targetNode = null;

                    // Positions 0 up to ParentNodeCount + BranchNodeCount - 1 cover every
                    // connection of the node through get_Node.
                    for (pos = 0; pos < node.ParentNodeCount + node.BranchNodeCount; pos++)
                    {
                        List<ContainerNode> parents;
                        parents = node.get_Node(pos).GetNodesToRouteNodeOfOtherNodeSide(node);
                        // The search looks for a connected run that leaves this node through port
                        // 1; its last node is where the reverse starts.
                        if (parents != null && parents.Count > 1 && parents[0].GetPortNo(parents[1]) == 1)
                        {
                            targetNode = parents[parents.Count - 1];
                            break;
                        }
                    }
                    if (targetNode != null)
                    {
                        otherNode = targetNode.FindEndNodeOfBranchSide();
                        if (otherNode != null)
                        {
                            updateList = null;
                            // CanReverseParentNodes both decides whether the reverse can go ahead
                            // and fills updateList with the nodes that need rebuilding;
                            // iReverseDirection is passed through to it.
                            if (CanReverseParentNodes(otherNode, null, iReverseDirection, ref updateList))
                            {
                                if (updateList != null && updateList.Count > 0)
                                {
                                    // The node being placed is rebuilt separately below, so it is
                                    // taken out of the list before the wedge nodes are added.
                                    updateList.Remove(node);
                                    updateList.AddRange(GetWedgeList(updateList));
                                    SetWorkChainedItems(updateList);
                                    SetRemakeFlag(updateList, ContainerNode.WorkFlag.RemakeUnconditional);
                                }

                                // Movement is set to false before the reverse and the joint
                                // rebuild; CreateJointAndNotch is called with a null parts subset.
                                node.Movement.Set(false);
                                // The reverse starts from the end node on the branch side of
                                // targetNode and works back through its parents.
                                otherNode.RecursionReverseRouteOfParent(null);
                                PartsSubSet partsSubset = null;
                                CreateJointAndNotch(node, partsSubset, 0, null);
                                node.Flag = ContainerNode.WorkFlag.Remake;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return bReverse;
        }
        /// <summary>
        /// つかんだ配管から、連続した配管の基点となる配管ノードと、その隣の配管ノードを得る
        /// </summary>
        /// <param name="routeID">つかんだ配管のＩＤ</param>
        /// <param name="retNode"></param>
        /// <param name="retRoutenode"></param>
        /// <returns></returns>
        private bool FindUnifyRouteEntity(uint routeID, ref ContainerNode retNode, ref ContainerNode retRoutenode)
        {
            // Result: retNode is the node that starts the unified run and retRoutenode is the node
            // next to it. False is returned when the ID is unknown, the node is not a route, the
            // run has fewer than three nodes, or neither end qualifies.
            List<ContainerNode> updateList;
            int i, ii, i2, iii;
            ContainerNode node;
            uint upwardLoopCount;
            uint downwardLoopCount;
            ContainerNode downRoute;
            ContainerNode upRoute;
            bool bResult;
            Point nextPoint;

            node = GetNode(routeID); // つかんだ配管ノードを得る
            if (node == null)
            {
                return false;
            }
            // The outputs are cleared only after the gripped node is found; when GetNode returns
            // null, the caller's values are left as they were.
            retNode = null;
            retRoutenode = null;

            if (node.Movement.IsRoute())
            {
                // The gripped route's vector is the reference: later routes must be parallel to
                // it, or vertical and not a shaft, to stay in the run.
                nextPoint = node.Movement.Vector;

                updateList = node.GetNodes_MainRoadNodeWithBranchingNode();

                // Two passes with a reverse between them: each pass trims the list on the far side
                // of the gripped node, so after both passes it is trimmed on both sides and is
                // back in its first order.
                upwardLoopCount = 2;
                do
                {
                    // updateList[0] is read before Count is checked, so an empty list throws here.
                    if (updateList[0].Movement.IsRoute() && updateList.Count > 0)
                    {
                        if (updateList.Count > 1)
                        {
                            // The head of the list is extended by at most one node beyond the
                            // current first node, and only when that node is a fitting that cannot
                            // change parts.
                            downRoute = updateList[0].GetNodeToBranchingNodeOfOtherNodeSide(updateList[1]);
                        }
                        else
                        {
                            downRoute = updateList[0].get_Branch(0);
                        }
                        if (downRoute != null)
                        {
                            if (!downRoute.Movement.CanChangeParts())
                            {
                                updateList.Insert(0, downRoute);
                            }
                        }

                    }

                    // A second extension is allowed when the head is still not a main node, which
                    // can add one more fixed fitting.
                    if (!updateList[0].IsMainNode() && updateList.Count > 1)
                    {
                        downRoute = updateList[0].GetNodeToBranchingNodeOfOtherNodeSide(updateList[1]);
                        if (downRoute != null)
                        {
                            if (!downRoute.Movement.CanChangeParts())
                            {
                                updateList.Insert(0, downRoute);
                            }
                        }
                    }
                    for (i = 0; i < updateList.Count; i++)
                    {
                        if (updateList[i].ID == routeID)
                        {
                            break;
                        }
                    }
                    // When the gripped ID is not in the list, i equals Count, so this pass trims
                    // nothing but still reverses the list.
                    if (i < updateList.Count)  // つかんだ配管ノードが見つかった
                    {
                        ii = i;
                        i2 = i + 1;
                        if (i2 < updateList.Count)
                        {
                            // iii stays one position ahead of i2, so the search for the closing
                            // main node starts just after the current route.
                            iii = i2 + 1;
                            do
                            {
                                if (updateList[i2].Movement.IsRoute()) // 配管か？
                                {
                                    Point currentVector = updateList[i2].Movement.Vector;
                                    // A route that turns away from the gripped route's vector ends
                                    // the run unless it is vertical and not a shaft; a vertical
                                    // shaft section always ends it.
                                    if (!nextPoint.IsParallel(currentVector))
                                    {
                                        Point zvector;
                                        Point baseVector;
                                        zvector = Point.ZVector;
                                        baseVector = updateList[i2].Movement.Vector;
                                        if (!zvector.IsParallel(baseVector) || IsShaftVerticalNode(updateList[i2], 4000))
                                        {
                                            break;
                                        }
                                    }
                                    if (node.PurposeID != updateList[i2].PurposeID)
                                    {
                                        break; // 用途が異なる時はループを抜ける。
                                    }
                                    // ii moves to the next main node after this route, so trimming
                                    // keeps the joint that closes the run.
                                    for (int mainIndex = iii; mainIndex < updateList.Count; mainIndex++)
                                    {
                                        ii = mainIndex;
                                        if (updateList[mainIndex].IsMainNode())
                                        {
                                            break;
                                        }
                                    }
                                }
                                else if (updateList[i2].IsMainNode())
                                {
                                    // Example: [R0 gripped, J1 main with 2 connections, R2
                                    // parallel, J3 main with 3 connections, R4]. J1 sets ii=1, R2
                                    // moves ii to J3 at 3, and J3's three connections stop the
                                    // scan, so R4 is removed and the tee stays at the end.
                                    ii = i2;
                                    downRoute = updateList[i2];
                                    if (downRoute.ParentNodeCount + downRoute.BranchNodeCount > 2)
                                    {
                                        break;
                                    }
                                    if (node.PurposeID != updateList[i2].PurposeID)
                                    {
                                        break; // 用途が異なる場合は、ループを抜ける
                                    }
                                }
                                i2 = i2 + 1;
                                iii = iii + 1;
                            } while (i2 < updateList.Count);


                            // Everything after index ii is removed; when ii is still i, the list
                            // is left as it is.
                            if (ii > i)
                            {
                                // Trimming removes only entries after ii, so the gripped node and
                                // everything before it are kept on this pass.
                                while ((ii + 1) < updateList.Count)
                                {
                                    updateList.RemoveAt(ii + 1);
                                };
                            }
                        }
                    }
                    updateList.Reverse();
                    upwardLoopCount = upwardLoopCount - 1;
                } while (upwardLoopCount > 0);

                // At least three nodes are needed so that updateList[1] exists and the run has an
                // inner node. The end that is a single-ended node, or whose main node is a fitting
                // that cannot change parts, is chosen as the start; otherwise the end must be a
                // vertical shaft.
                if (updateList != null && updateList.Count > 2)
                {
                    downwardLoopCount = 2;
                    do
                    {
                        bResult = true;
                        node = updateList[0];
                        // A single-ended node qualifies straight away. Any other end qualifies
                        // when its main node is a fitting that cannot change parts, and failing
                        // that only when it is a vertical shaft.
                        if (node.ParentNodeCount + node.BranchNodeCount != 1)
                        {
                            upRoute = updateList[0].GetMainNode();
                            if (upRoute == null || upRoute.Movement.IsRoute() || upRoute.Movement.CanChangeParts())
                            {
                                bResult = IsShaftVerticalNode(updateList[0], 4000); // 縦配管ならば true
                            }
                        }
                        if (bResult)
                        {
                            // The first end that qualifies is taken as the start, with its
                            // neighbour as the route node.
                            if (retNode == null)
                            {
                                retNode = updateList[0];
                                retRoutenode = updateList[1];
                            }
                            else
                            {
                                // When both ends qualify, the second end is used only if the
                                // gripped route is the parent of the node after it in the current
                                // order.
                                for (ii = 0; ii < updateList.Count; ii++)
                                {
                                    if (updateList[ii].ID == routeID && (ii + 1) < updateList.Count)
                                    {
                                        if (updateList[ii].IsParent(updateList[ii + 1]))
                                        {
                                            retNode = updateList[0];
                                            retRoutenode = updateList[1];
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        updateList.Reverse();
                        downwardLoopCount = downwardLoopCount - 1;
                    } while (downwardLoopCount > 0);
                }
            }
            if (retNode == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 縦配管のシャフト部かどうか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool IsShaftVerticalNode(ContainerNode node, double maxLength)
        {

            // Result: true when the vertical straight run through node has route lengths summing
            // to more than maxLength and contains at least one fitting with more than two
            // connections. A route node is used itself only when it is vertical; a fitting is
            // mapped to its route parallel to Z.
            List<ContainerNode> updateList;
            int i;
            ContainerNode node2 = null;
            bool bJoint;
            double totalLength = 0.0;
            ContainerNode temp;

            if (node == null)
            {
                return false;
            }
            if (node.Movement.IsRoute())
            {
                Point currentVector;
                currentVector = node.Movement.Vector;
                {
                    Point zvector = Point.ZVector;
                    if (zvector.IsParallel(currentVector)) // 同じ向きならば、true
                    {
                        node2 = node;
                    }
                }
            }
            else
            {
                Point vector = Point.ZVector;
                node2 = node.GetParallelRouteNode(vector);
            }

            if (node2 != null)
            {
                updateList = node2.GetStraight();
                Line con;
                totalLength = 0.0; // 長さ
                bJoint = false; // 分岐が付いているか
                // Routes add their line length and fittings only feed the branch test. For
                // example, 2500 and 2000 with a tee give 4500, which is over 4000, so the result
                // is true; the same run with no tee gives false.
                for (i = 0; i < updateList.Count; i++)
                {
                    if (updateList[i].Movement.IsRoute())
                    {
                        con = updateList[i].Movement.GetLine();
                        totalLength = con.Length() + totalLength;
                    }
                    else
                    {
                        temp = updateList[i];
                        bool v;
                        // Once a branch is found, bJoint stays true for the rest of the run.
                        if (temp.ParentNodeCount + temp.BranchNodeCount > 2)
                        {
                            v = true;
                        }
                        else
                        {
                            v = bJoint;
                        }
                        bJoint = v;
                    }
                }
                // The length test is strict, so a run of exactly maxLength is not a shaft.
                if ((totalLength > maxLength) && bJoint) // 縦垂れ流し配管を誤認識しないように条件に長さの判定を入れた。
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 縦配管のシャフト部かどうか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool IsShaftVerticalNode(ContainerNode node)
        {
            // This overload always passes 4000, the same limit used explicitly at the call sites
            // in this file.
            return IsShaftVerticalNode(node, 4000);
        }

        /// <summary>
        /// 4D流量計算クラス  配管の向きを設定する。
        /// </summary>
        private bool SetBranchNodes(ContainerNode targetNode, ContainerNode newParent, List<ContainerNode> setNodes, bool defaultSet, bool allRoute, bool purposeCheck)
        {
            // Walks from targetNode down through its branches with newParent as the node it was
            // reached from. It reverses branch routes toward the new parent, rewrites "Direction"
            // on branch entities and sets remake flags. The setNodes list persists across the
            // recursion. A false from any level stops the whole walk and is passed up, and a true
            // from a shaft test ends only the current level.
            int i, ii;
            List<ContainerNode> updateList;
            FacilityEntity parent;
            List<ContainerNode> updateList2;

            ContainerNode oldChild = null;
            ContainerNode WGOldchild;
            string current = null;
            Point vector;
            string stData;
            Point currentVector;
            Point zvector;
            bool direction;

            Point nVector;
            Point currentVector2;
            FacilityEntity parentEntity = null;
            FacilityEntity chamferEntity = null;

            if (targetNode != null)
            {
                // Only routes, changeable fittings, poly header parts and chamber parts are
                // visited; any other node returns true untouched.
                if (targetNode.Movement.IsRoute() || targetNode.Movement.CanChangeParts() || IsPolyHeaderParts(targetNode, ref parentEntity) || IsChamberParts(targetNode, ref chamferEntity))
                {
                    // setNodes marks nodes already visited; checking it before adding keeps the
                    // recursion from looping on a closed route.
                    if (!(setNodes.Contains(targetNode)))
                    {
                        WGOldchild = null;
                        oldChild = targetNode.GetWedgeBranchRouteNode(ref WGOldchild);
                        if (oldChild != null)
                        {
                            // If the wedge branch side already points at newParent, nothing is
                            // reversed; the result is false only when allRoute is set, which makes
                            // the caller's loop stop.
                            if (ReferenceEquals(oldChild, newParent) || ((WGOldchild != null) && (ReferenceEquals(WGOldchild, newParent))))
                            {
                                GC.KeepAlive(this);
                                return (byte)((allRoute) ? 0 : 1) != 0;
                            }
                        }
                        setNodes.Add(targetNode);
                        // Branch 0 is recursed first and without the purpose check; the remaining
                        // branches get their Direction parameter written and are filtered by
                        // purpose.
                        if (targetNode.ReverseRouteOfBranch(newParent) && (targetNode.BranchNodeCount != 1))
                        {
                            // Given the outer test (BranchNodeCount != 1), this returns true only
                            // for a node with no branches.
                            if (targetNode.BranchNodeCount <= 1)
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                            // A vertical shaft reached through a main node stops the walk when
                            // allRoute is set and the far route of the connected run is not
                            // vertical, so the direction setting does not spread past the shaft.
                            if (!(targetNode.get_Branch(0).Movement.IsRoute()) && (targetNode.get_Branch(0).IsMainNode()) && IsShaftVerticalNode(targetNode.get_Branch(0)))
                            {

                                updateList2 = targetNode.GetNodesToRouteNodeOfOtherNodeSide(targetNode.get_Branch(0)); // 物理的に繋がっているノード達を得る
                                {
                                    if ((updateList2 != null) && (updateList2.Count > 1) && (allRoute))
                                    {
                                        nVector = Point.ZVector;
                                        currentVector2 = updateList2[updateList2.Count - 1].Movement.Vector;
                                        {
                                            if (!currentVector2.IsParallel(nVector))
                                            {
                                                GC.KeepAlive(this);
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                            // A false from branch 0 returns at once, so the later branches are not
                            // visited.
                            if (!(SetBranchNodes(targetNode.get_Branch(0), targetNode, setNodes, defaultSet, allRoute, purposeCheck)))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            for (i = 1; i < targetNode.BranchNodeCount; i++)
                            {
                                if (targetNode.get_Branch(i) == null)
                                {
                                    continue;
                                }
                                // With purposeCheck off, every non-null branch is processed; with
                                // it on, only branches with the same PurposeID are.
                                if (!(purposeCheck) || (targetNode.PurposeID == targetNode.get_Branch(i).PurposeID))
                                {
                                    if (!(targetNode.get_Branch(i).Movement.IsRoute()) && (targetNode.get_Branch(i).IsMainNode()) && IsShaftVerticalNode(targetNode.get_Branch(i)))
                                    {
                                        updateList = targetNode.GetNodesToRouteNodeOfOtherNodeSide(targetNode.get_Branch(i)); // 物理的に繋がっているノード達を得る
                                        {
                                            if ((updateList != null) && (updateList.Count > 1) && (allRoute))
                                            {
                                                vector = Point.ZVector;
                                                currentVector = updateList[updateList.Count - 1].Movement.Vector;
                                                {
                                                    if (!currentVector.IsParallel(vector))
                                                    {
                                                        GC.KeepAlive(this);
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    parent = FindFacilityEntity(targetNode.get_Branch(i));
                                    if (parent != null)
                                    {
                                        // direction starts as false, so a branch entity with no
                                        // stored Direction is written as False even when
                                        // defaultSet is off.
                                        direction = false;
                                        if (!defaultSet) // パーツの向きのデータを取得する
                                        {
                                            current = null;
                                            if (parent.GetParameter("Direction", ref current))
                                            {
                                                // Without defaultSet the stored Direction is
                                                // flipped, e.g. "True" becomes False; with
                                                // defaultSet it is always written as False.
                                                direction = !StringConvert.ToBoolean(current);
                                            }
                                        }
                                        stData = direction.ToString();
                                        parent.SetParameter("Direction", stData);

                                        // A remake is forced for every branch when allRoute is
                                        // false, and otherwise only when the new direction is
                                        // true.
                                        if (!(allRoute) || direction)
                                        {
                                            targetNode.get_Branch(i).FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                        }
                                    }
                                    if (!(SetBranchNodes(targetNode.get_Branch(i), targetNode, setNodes, defaultSet, allRoute, purposeCheck)))
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                            }
                            GC.KeepAlive(this);
                            return true;
                        }
                        else
                        {
                            // When the branch is not reversed, or exactly one branch remains,
                            // every branch is walked the same way with no Direction update.
                            for (ii = 0; ii < targetNode.BranchNodeCount; ii++)
                            {
                                if (targetNode.get_Branch(ii) == null)
                                {
                                    continue;
                                }
                                if (!(purposeCheck) || (targetNode.PurposeID == targetNode.get_Branch(ii).PurposeID))
                                {
                                    if (!(targetNode.get_Branch(ii).Movement.IsRoute()) && (targetNode.get_Branch(ii).IsMainNode()) && IsShaftVerticalNode(targetNode.get_Branch(ii)))
                                    {
                                        updateList = targetNode.GetNodesToRouteNodeOfOtherNodeSide(targetNode.get_Branch(ii)); // 物理的に繋がっているノード達を得る
                                        {
                                            if ((updateList != null) && (updateList.Count > 1) && (allRoute))
                                            {
                                                zvector = Point.ZVector;
                                                currentVector = updateList[updateList.Count - 1].Movement.Vector;
                                                {
                                                    if (!currentVector.IsParallel(zvector))
                                                    {
                                                        GC.KeepAlive(this);
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (!(SetBranchNodes(targetNode.get_Branch(ii), targetNode, setNodes, defaultSet, allRoute, purposeCheck)))
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }

            // A null or ineligible targetNode counts as success, so it never stops the caller's
            // recursion.
            return true;
        }
    
        /// <summary>
        /// 4D流量計算クラス  配管の向きを設定する。
        /// </summary>
        private bool SetBranchNodes(ContainerNode targetNode, ContainerNode newParent, List<ContainerNode> setNodes, bool defaultSet, bool allRoute)
        {
            // This overload always turns the purpose check on, so branches with a different
            // PurposeID are skipped.
            return SetBranchNodes(targetNode, newParent, setNodes, defaultSet, allRoute, true);
        }
    }
}
