/*
 * Finds, for a pipe or a nipple, the fittings joined on each side, the joining methods from the
 * parts subset, the pipe and direction matrix on each side, and further entities reachable past
 * those fittings; it also clears fabricate data and texts. For a Pipe, GetJoints takes the
 * neighbour node on each side, collects fittings from that node's main node list, then walks on
 * with GetOverJoints or GetOverJointsForSpiralDuctFabricate. For a nipple it calls GetJoints on
 * the adjacent route entity and keeps one side of that answer. ClearFabricate uses
 * DeleteFabricateText for linked texts and recurses into matching neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 施設要素クラス
    /// </summary>
    abstract public partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        //-- IFacilityEntity Member
        #region IFacilityEntity Member

        /// <summary>
        /// 加工情報の接続関係を取得する
        /// </summary>
        /// <param name="beforeJoints">接続項目１</param>
        /// <param name="nextJoints">接続項目２</param>
        /// <param name="jMethodP">部材加工情報１</param>
        /// <param name="jMethodB">部材加工情報２</param>
        /// <param name="beforePipe">配管取得１</param>
        /// <param name="nextPipe">配管取得２</param>
        /// <param name="numberingType">連番の指定内容</param>
        /// <returns>true=正常、false=異常</returns>
        public bool GetJoints(ref List<FacilityEntity> beforeJoints, ref List<FacilityEntity> nextJoints, ref PartsSubSetPipeJoiningMethod jMethodP, ref PartsSubSetPipeJoiningMethod jMethodB, ref FacilityEntity beforePipe, ref FacilityEntity nextPipe, ref Matrix beforePipeMat, ref Matrix nextPipeMat, ref List<FacilityEntity> beforeOverJoints, ref List<FacilityEntity> nextOverJoints, YFabricateData.NumberingTypeFlag numberingType, bool isSpiralDuctFabricate)
        {
            // The caller's lists are replaced with fresh ones on every call, so results never
            // accumulate across calls.
            beforeJoints = new List<FacilityEntity>();
            nextJoints = new List<FacilityEntity>();

            beforeOverJoints = new List<FacilityEntity>();
            nextOverJoints = new List<FacilityEntity>();
            // These defaults are what the caller sees when GetJoints returns false, on any path.
            // jMethodP, jMethodB and both matrices are left untouched on the path for entities
            // that are neither a Pipe nor a nipple.
            beforePipe = this;
            nextPipe = this;

            //-- 配管
            if (this.GetType() == typeof(Pipe))
            {
                //-- 配管
                ContainerNode baseNode;
                PartsSubSet subSet;
                int i;

                //-- ノードを取得
                baseNode = this.GetContainerNode();
                // A pipe with no container node returns false with empty lists and both pipes set
                // to this.
                if (baseNode == null)
                {
                    return false;
                }

                //-- 参照すべきサブセットを取得する
                subSet = this.FindEntity(baseNode.PartsSubSetID) as PartsSubSet;

                //-- 接続先をさがす
                short bPort = 0;
                short nPort = 0;
                jMethodP = null;
                jMethodB = null;

                Matrix matrix = ((Pipe)this).GetFablicateBaseMatrix();
                beforePipeMat = matrix;
                nextPipeMat = beforePipeMat;

                // Default neighbours: the parent node is the before side and the first branch is
                // the after side. next and next2 are the nodes whose port numbers are looked up on
                // those neighbours.
                ContainerNode next = baseNode;
                ContainerNode before = baseNode.Parent;
                ContainerNode next2 = baseNode;
                ContainerNode before2 = baseNode.get_Branch(0);

                beforePipe = null;
                nextPipe = null;

                // The bend group is used only when it has more than two nodes and both its first
                // and last nodes are route nodes. Otherwise the plain parent and first branch stay
                // as the neighbours.
                List<ContainerNode> nodes = baseNode.GetNodes_BendNode();
                if (nodes != null)
                {
                    if (nodes.Count > 2)
                    {
                        if (nodes[0].Movement.IsRoute() && nodes[nodes.Count - 1].Movement.IsRoute())
                        {
                            // The group's end nodes replace baseNode. The before and after
                            // neighbours become the nodes beyond each end, on the side away from
                            // the group's inner nodes (nodes[1] and nodes[Count - 2]).
                            next = nodes[0];
                            next2 = nodes[nodes.Count - 1];

                            //今回はPipeBendを参考にしない

                            before = next.GetNodeToBranchingNodeOfOtherNodeSide(nodes[1]);
                            before2 = next2.GetNodeToBranchingNodeOfOtherNodeSide(nodes[nodes.Count - 2]);

                            //今回はPipeのグループ化がほとんど縦方向なので開始と終了のPipeBendだけを参考にする

                            DbEntity fEntity = this.FindEntity(next.ID);
                            // The entities on the first and last group nodes become beforePipe and
                            // nextPipe. If one is missing, or is not a FacilityEntity, the
                            // fallback below sets it back to this.
                            if (fEntity != null)
                            {
                                beforePipe = fEntity as FacilityEntity;
                            }
                            fEntity = this.FindEntity(next2.ID);
                            if (fEntity != null)
                            {
                                nextPipe = fEntity as FacilityEntity;
                            }

                            //-- 方向
                            Point vector = nodes[0].Movement.Vector;
                            // The frame starts as the first node's direction and Y direction. The
                            // loop turns it one route node at a time so that it ends up following
                            // the last route node in the group.
                            Point yVector = nodes[0].Movement.YVector;

                            // Each route node in the group rotates vector and yVector about the
                            // cross product of vector and that node's direction, turned by
                            // the angle between them.
                            for (i = 1; i < nodes.Count; i++)
                            {
                                if (nodes[i].Movement.IsRoute())
                                {
                                    // When vector already lies along that direction, no
                                    // rotation is applied.
                                    double num = vector.Angle(nodes[i].Movement.Vector);
                                    if (num > 0)
                                    {
                                        // For example, a vector of (1,0,0) and a node direction of
                                        // (0,1,0) give a right angle. Their cross product is along
                                        // Z, so both axes are turned a right angle about Z.
                                        // Non-route nodes in the group are skipped.
                                        Point cross = Point.Cross(vector, nodes[i].Movement.Vector);
                                        Point point = cross.UnitVector();
                                        Matrix r = Matrix.RotationV(point, num);

                                        vector *= r;
                                        yVector *= r;
                                    }
                                }
                            }

                            // nextPipeMat is built from the turned frame. beforePipeMat keeps the
                            // base matrix of this pipe.
                            Matrix m = Matrix.ToPlane(vector, yVector);
                            nextPipeMat = m;
                        }
                    }

                }
                // When no bend group applies, or an end entity was not found, the pipe itself
                // stands for that side.
                if (beforePipe == null)
                {
                    beforePipe = this;
                }
                if (nextPipe == null)
                {
                    nextPipe = this;
                }


                // The name and number of the last fitting found on the before side feed that
                // side's over-joint walk. If no fitting is found, the empty name and -1 are passed
                // on as they are.
                string sysName = "";
                short sysNo = -1;
                FacilityEntity entity = null;

                // 前取得
                if (before != null)
                {
                    // The port number is read on the neighbour node, for its connection to next.
                    // Later it indexes get_ChainedItem on the first collected fitting.
                    bPort = (short)before.GetPortNo(next);

                    List<ContainerNode> list = null;
                    // The list filled by GetMainNode is walked only when the call returns
                    // non-null. Nodes with ID 0 carry no entity and are skipped.
                    if (before.GetMainNode(ref list) != null)
                    {
                        for (i = 0; i < list.Count; ++i)
                        {
                            if (list[i].ID != 0)
                            {
                                entity = FindEntity(list[i].ID) as FacilityEntity;
                                // Pipes are never collected as joints. Any other entity found on
                                // the neighbour's main nodes is a candidate.
                                if (entity != null && entity.GetType() != typeof(Pipe))
                                {
                                    // A nipple is kept only when it is the first fitting collected
                                    // on this side, or in spiral-duct mode. For example, list
                                    // [valve, nipple] keeps just the valve in normal mode, while
                                    // [nipple, valve] keeps both.
                                    if (entity.IsNipple() && beforeJoints.Count != 0)
                                    {
                                        if (isSpiralDuctFabricate && entity.IsNipple())
                                        {
                                            beforeJoints.Add(entity);
                                        }
                                    }
                                    else
                                    {
                                        beforeJoints.Add(entity);
                                    }
                                    // This is taken from every accepted entity, including a nipple
                                    // that was skipped, so the last non-pipe entity in the list
                                    // decides the name and number.
                                    sysName = entity.get_SystematicNameAndSubCode(numberingType);
                                    sysNo = entity.get_YSystematicNumber(numberingType);
                                }
                            }
                        }
                    }

                    // before2 is passed as the node to walk away from, so the walk starting at
                    // baseNode runs toward the before side.
                    if (!isSpiralDuctFabricate)
                    {
                        this.GetOverJoints(baseNode, before2, ref beforeJoints, ref beforeOverJoints, sysName, sysNo, numberingType);
                    }
                    else
                    {
                        this.GetOverJointsForSpiralDuctFabricate(baseNode, before2, ref beforeJoints, ref beforeOverJoints, sysName, sysNo, numberingType);
                    }
                }

                // 後取得
                if (before2 != null)
                {
                    // Reset so the after side does not inherit the before side's name and number
                    // when its list holds no fittings.
                    sysName = "";
                    sysNo = -1;

                    // As on the before side, the port is read on the neighbour node for its
                    // connection to next2.
                    nPort = (short)before2.GetPortNo(next2);

                    List<ContainerNode> list = null;
                    if (before2.GetMainNode(ref list) != null)
                    {
                        for (i = 0; i < list.Count; ++i)
                        {
                            if (list[i].ID != 0)
                            {
                                entity = FindEntity(list[i].ID) as FacilityEntity;
                                if (entity != null && entity.GetType() != typeof(Pipe))
                                {
                                    // As on the before side, a nipple is kept only when it is the
                                    // first fitting on this side, or in spiral-duct mode.
                                    if (entity.IsNipple() && nextJoints.Count != 0)
                                    {
                                        if (isSpiralDuctFabricate && entity.IsNipple())
                                        {
                                            nextJoints.Add(entity);
                                        }
                                    }
                                    else
                                    {
                                        nextJoints.Add(entity);
                                    }
                                    sysName = entity.get_SystematicNameAndSubCode(numberingType);
                                    sysNo = entity.get_YSystematicNumber(numberingType);
                                }
                            }
                        }
                    }

                    if (!isSpiralDuctFabricate)
                    {
                        // before is the node to walk away from, so this walk runs toward the after
                        // side.
                        this.GetOverJoints(baseNode, before, ref nextJoints, ref nextOverJoints, sysName, sysNo, numberingType);
                    }
                    else
                    {
                        this.GetOverJointsForSpiralDuctFabricate(baseNode, before, ref nextJoints, ref nextOverJoints, sysName, sysNo, numberingType);
                    }
                }

                // 結果取得
                if (subSet != null && subSet.Pipes.Count > 0)
                {
                    // 前.
                    if (bPort != 0 && beforeJoints.Count > 0 && beforeJoints[0].get_ChainedItem(bPort) != null)
                    {
                        // 選択リストの一番目のアイテムに繋がっているかな（案件穴１４３）
                        int index = 0;
                        // When the first joint is a chip and another joint follows, the method is
                        // read from the second joint instead. A single chip falls back to index 0.
                        bool isChip = beforeJoints[0].IsChip();
                        if (isChip)
                        {
                            index = beforeJoints.Count > 1 ? 1 : index;
                        }
                        // This first lookup uses bPort on the chosen joint. For a chip that is
                        // followed by another joint, it is replaced below whenever that joint has
                        // a container node.
                        jMethodP = subSet.GetJoiningMethodWithParts(beforeJoints[index].get_ChainedItem(bPort), null);
                        if (isChip && beforeJoints.Count > 1)
                        {
                            // The port is recomputed on the second joint's node, for its
                            // connection to the chip's node. That is the port where the chip meets
                            // the second joint.
                            ContainerNode containerNodeForBefore = beforeJoints[index].GetContainerNode();
                            if (containerNodeForBefore != null)
                            {
                                short indexInBefore = (short)containerNodeForBefore.GetPortNo(beforeJoints[0].GetContainerNode());
                                jMethodP = subSet.GetJoiningMethodWithParts(beforeJoints[index].get_ChainedItem(indexInBefore), null);
                            }
                        }
                        // A null method is only logged. The method still returns true, with
                        // jMethodP null.
                        if (jMethodP == null)
                        {
                            ValleLia.Application.Message.Debug("加工", "材料から加工情報が得られませんでした。(PipeID=" + this.ID.ToString() + ")");
                        }
                    }
                    else
                    {
                        // No usable port is logged only when fittings exist. With an empty list, a
                        // zero port is expected.
                        if (beforeJoints.Count != 0)
                        {
                            ValleLia.Application.Message.Debug("加工", "加工情報を得るための接続口が見つかりませんでした。(PipeID=" + this.ID.ToString() + " , PortNoP=" + bPort.ToString() + ")");
                        }
                    }

                    // 後.
                    if (nPort != 0 && nextJoints.Count > 0 && nextJoints[0].get_ChainedItem(nPort) != null)
                    {
                        // 選択リストの一番目のアイテムに繋がっているかな（案件穴１４３）
                        int index = 0;
                        // Same chip rule as the before side, using nPort and nextJoints to give
                        // jMethodB.
                        bool isChip = nextJoints[0].IsChip();
                        if (isChip)
                        {
                            index = nextJoints.Count > 1 ? 1 : index;
                        }
                        jMethodB = subSet.GetJoiningMethodWithParts(nextJoints[index].get_ChainedItem(nPort), null);
                        if (isChip && nextJoints.Count > 1)
                        {
                            ContainerNode containerNodeForBefore = nextJoints[index].GetContainerNode();
                            if (containerNodeForBefore != null)
                            {
                                short indexInBefore = (short)containerNodeForBefore.GetPortNo(nextJoints[0].GetContainerNode());
                                jMethodB = subSet.GetJoiningMethodWithParts(nextJoints[index].get_ChainedItem(indexInBefore), null);
                            }
                        }
                        if (jMethodB == null)
                        {
                            ValleLia.Application.Message.Debug("加工", "材料から加工情報が得られませんでした。(PipeID=" + this.ID.ToString() + ")");
                        }
                    }
                    else
                    {
                        if (nextJoints.Count != 0)
                        {
                            ValleLia.Application.Message.Debug("加工", "加工情報を得るための接続口が見つかりませんでした。(PipeID=" + this.ID.ToString() + " , PortNoB=" + nPort.ToString() + ")");
                        }
                    }


                }
                else
                {
                    // Without a subset, or with a subset that has no pipes, both methods stay
                    // null, but the joint lists are still returned.
                    ValleLia.Application.Message.Debug("加工", "加工情報を得るための材料サブセットが見つかりませんでした。(PipeID=" + this.ID.ToString() + ")");
                }
            }
            else if (this.IsNipple() == true)
            {
                //-- ニップル

                // 取付配管のノードを取得
                ContainerNode baseNode = this.GetContainerNode();
                // A nipple uses its own container node. Without one it returns false, like a pipe.
                if (baseNode == null)
                {
                    return false;
                }

                //-- 参照すべきサブセットを取得する
                PartsSubSet subSet = this.FindEntity(baseNode.PartsSubSetID) as PartsSubSet;

                //-- 接続先をさがす
                short bPort = 0;
                short nPort = 0;
                jMethodP = null;
                jMethodB = null;

                //-- RotationNodeをさがす
                FacilityEntity rEntity;
                List<FacilityEntity> rJoints;
                List<FacilityEntity> rNextJoints;
                List<FacilityEntity> rOverJoints;
                List<FacilityEntity> rNextOverJoints;

                // Both matrices are the same plane built from this node's direction and Y
                // direction. No bend group turning applies to a nipple.
                Point vector = baseNode.Movement.YVector;

                    Matrix m=Matrix.ToPlane(baseNode.Movement.Vector, vector);

                    beforePipeMat = m;
                    nextPipeMat = beforePipeMat;
                    

                // The before side is filled only when a route node exists on the parent side.
                // Otherwise beforeJoints stays empty and beforePipe stays this.
                if (baseNode.GetRouteNodeOfParentSide() != null)
                {
                    bPort = (short)baseNode.GetPortNo(baseNode.Parent);
                    // A notch node next to the nipple is taken directly as the joint on this side.
                    if (baseNode.Parent.Movement.IsNotch() && baseNode.Parent.ID != 0)
                    {
                        // A notch node next to the nipple is taken directly as its before joint,
                        // without asking the route.
                        rEntity = FindEntity(baseNode.Parent.ID) as FacilityEntity;
                        if (rEntity != null)
                        {
                            beforeJoints.Add(rEntity);
                        }
                    }
                    else
                    {
                        // Otherwise the route entity on the parent side is asked for its own
                        // joints, with the same numbering type and spiral-duct flag. Its matrices
                        // and methods are discarded.
                        rEntity = FindEntity(baseNode.GetRouteNodeOfParentSide().ID) as FacilityEntity;
                        if (rEntity != null)
                        {
                            rJoints = null;
                            rNextJoints = null;
                            rOverJoints = null;
                            rNextOverJoints = null;
                            PartsSubSetPipeJoiningMethod rJMethodP = null;
                            PartsSubSetPipeJoiningMethod rJMethodB = null;
                            FacilityEntity rBeforePipe = null;
                            FacilityEntity rNextPipe = null;
                            Matrix rBeforeMat = default(Matrix);
                            Matrix rNextMat = default(Matrix);

                            // When the nested call returns false, the before side keeps its empty
                            // list and this as the pipe.
                            if (rEntity.GetJoints(ref rJoints, ref rNextJoints, ref rJMethodP, ref rJMethodB, ref rBeforePipe, ref rNextPipe, ref rBeforeMat, ref rNextMat, ref rOverJoints, ref rNextOverJoints, numberingType, isSpiralDuctFabricate))
                            {
                                int ii = rJoints.Count - 1;
                                // If this nipple is the last of the route's before joints, the
                                // nipple lies on the route's before side, so the route's after
                                // side results become this side's. Otherwise the route's before
                                // side results are used.
                                if (ii >= 0 && rJoints[ii].ID == this.ID)
                                {
                                    //存在する
                                    beforeJoints = rNextJoints;
                                    beforePipe = rNextPipe;

                                    beforeOverJoints = rNextOverJoints;

                                }else{
                                    //これしかない場合
                                    beforeJoints = rJoints;
                                    beforePipe = rBeforePipe;

                                    beforeOverJoints = rOverJoints;
                                }
                            }
                        }
                    }
                }
                // The after side mirrors the before side, using the first branch instead of the
                // parent.
                if (baseNode.GetRouteNodeOfBranchSide(0) != null)
                {
                    // nPort is the nipple node's port toward its first branch.
                    nPort = (short)baseNode.GetPortNo(baseNode.get_Branch(0));
                    if (baseNode.get_Branch(0).Movement.IsNotch() && baseNode.get_Branch(0).ID != 0)
                    {
                        rEntity = FindEntity(baseNode.get_Branch(0).ID) as FacilityEntity;
                        if (rEntity != null)
                        {
                            nextJoints.Add(rEntity);
                        }
                    }
                    else
                    {
                        rEntity = FindEntity(baseNode.GetRouteNodeOfBranchSide(0).ID) as FacilityEntity;
                        if (rEntity != null)
                        {
                            rJoints = null;
                            rNextJoints = null;
                            rOverJoints = null;
                            rNextOverJoints = null;
                            PartsSubSetPipeJoiningMethod rJMethodP = null;
                            PartsSubSetPipeJoiningMethod rJMethodB = null;
                            FacilityEntity rBeforePipe = null;
                            FacilityEntity rNextPipe = null;
                            Matrix rBeforeMat = default(Matrix);
                            Matrix rNextMat = default(Matrix);

                            if (rEntity.GetJoints(ref rJoints, ref rNextJoints, ref rJMethodP, ref rJMethodB, ref rBeforePipe, ref rNextPipe, ref rBeforeMat, ref rNextMat, ref rOverJoints, ref rNextOverJoints, numberingType, isSpiralDuctFabricate))
                            {
                                // The same last-joint test decides which side of the route's
                                // answer fills nextJoints and nextPipe.
                                int ii = rJoints.Count - 1;
                                if (ii >= 0 && rJoints[ii].ID == this.ID)
                                {
                                    //存在する
                                    nextJoints = rNextJoints;
                                    nextPipe = rNextPipe;

                                    nextOverJoints = rNextOverJoints;

                                }
                                else
                                {
                                    //これしかない場合
                                    nextJoints = rJoints;
                                    // When the nipple is not the route's last before joint, the
                                    // route's before pipe becomes this nipple's next pipe.
                                    nextPipe = rBeforePipe;

                                    nextOverJoints = rOverJoints;
                                }
                            }
                        }
                    }
                }

                // 結果取得
                if (subSet != null)
                {
                    // For a nipple, the joining methods come from its own chained items at its
                    // ports. Each method is looked up only when its port is non-zero and the
                    // subset has pipes.
                    if (subSet.Pipes.Count > 0 && bPort != 0)
                    {
                        jMethodP = subSet.GetJoiningMethodWithParts(this.get_ChainedItem(bPort), null);
                    }
                    if (subSet.Pipes.Count > 0 && nPort != 0)
                    {
                        jMethodB = subSet.GetJoiningMethodWithParts(this.get_ChainedItem(nPort), null);
                    }
                }
            }
            else
            {
                // Entities that are neither a Pipe nor a nipple return false with only the default
                // lists and pipes set.
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 加工情報の接続関係を取得する
        /// </summary>
        /// <param name="beforeJoints">接続項目１</param>
        /// <param name="nextJoints">接続項目２</param>
        /// <param name="jMethodP">部材加工情報１</param>
        /// <param name="jMethodB">部材加工情報２</param>
        /// <param name="beforePipe">配管取得１</param>
        /// <param name="nextPipe">配管取得２</param>
        /// <param name="numberingType">連番の指定内容</param>
        /// <returns>true=正常、false=異常</returns>
        public bool GetJoints(ref List<FacilityEntity> beforeJoints, ref List<FacilityEntity> nextJoints, ref PartsSubSetPipeJoiningMethod jMethodP, ref PartsSubSetPipeJoiningMethod jMethodB, ref FacilityEntity beforePipe, ref FacilityEntity nextPipe, ref Matrix beforePipeMat, ref Matrix nextPipeMat, ref List<FacilityEntity> beforeOverJoints, ref List<FacilityEntity> nextOverJoints, YFabricateData.NumberingTypeFlag numberingType)
        {
            // Forwards with spiral-duct mode off.
            return GetJoints(ref beforeJoints, ref nextJoints, ref jMethodP, ref jMethodB, ref beforePipe, ref nextPipe, ref beforePipeMat, ref nextPipeMat, ref beforeOverJoints, ref nextOverJoints, numberingType, false);
        }

        /// <summary>
        /// 加工情報の接続関係を取得する
        /// </summary>
        /// <param name="beforeJoints">接続項目１</param>
        /// <param name="nextJoints">接続項目２</param>
        /// <param name="beforeOverJoints">飛び越し項目１</param>
        /// <param name="nextOverJoints">飛び越し項目２</param>
        /// <param name="numberingType">連番の指定内容</param>
        /// <returns>true=正常、false=異常</returns>
        public bool GetJoints(ref List<FacilityEntity> beforeJoints, ref List<FacilityEntity> nextJoints, ref List<FacilityEntity> beforeOverJoints, ref List<FacilityEntity> nextOverJoints, YFabricateData.NumberingTypeFlag numberingType)
        {
            // The joining methods, pipes and matrices are computed but discarded. Only the four
            // lists reach the caller.
            PartsSubSetPipeJoiningMethod jMethodP = null;
            PartsSubSetPipeJoiningMethod jMethodB = null;
            FacilityEntity beforePipe = null;
            FacilityEntity nextPipe = null;
            Matrix nextMatrix = default(Matrix);
            Matrix beforeMatrix = default(Matrix);

            // This list-only overload always runs in spiral-duct mode.
            return GetJoints(ref beforeJoints, ref nextJoints, ref jMethodP, ref jMethodB, ref beforePipe, ref nextPipe, ref beforeMatrix, ref nextMatrix, ref beforeOverJoints, ref nextOverJoints, numberingType, true);
        }

        /// <summary>
        /// Walks node by node from node, away from jnode, until a route Pipe longer than 0.001 is
        /// met or no further node exists. Notch entities are held in temp and are moved into
        /// overJoints only when a later entity with the same name and number is found. For example,
        /// the sequence notch N1, valve V (matching), notch N2, long pipe gives [N1, V], and N2 is
        /// dropped.
        /// </summary>
        private void GetOverJoints(ContainerNode node, ContainerNode jnode, ref List<FacilityEntity> joints, ref List<FacilityEntity> overJoints, string systematicName, short systematicNumber, YFabricateData.NumberingTypeFlag numberingType)
        {
            List<FacilityEntity> temp = new List<FacilityEntity>();
            FacilityEntity entity;
            // The first step leaves node on the side away from jnode. Each later step leaves cnode
            // on the side away from the node just left (hnode).
            ContainerNode cnode = node.GetNodeToBranchingNodeOfOtherNodeSide(jnode);
            ContainerNode hnode = node;
            // Visited nodes. The walk stops when it comes back to a node it has already seen,
            // which prevents endless loops on closed routes.
            ContainerNodeCollection nds = new ContainerNodeCollection();
            if (cnode != null)
            {
                while (!nds.Contains(cnode))
                {
                    nds.Add(cnode);

                    // A node with ID 0 has no entity and is only stepped over.
                    if (cnode.ID == 0)
                    {
                        node = cnode;
                        cnode = cnode.GetNodeToBranchingNodeOfOtherNodeSide(hnode);
                        hnode = node;
                    }
                    else
                    {
                        entity = this.FindEntity(cnode.ID) as FacilityEntity;
                        // Entities already in joints, and nodes whose entity is missing, are
                        // passed over while the walk continues.
                        if (entity != null && joints.Contains(entity) == false)
                        {
                            //-- チェックする要素が見つかった
                            if (cnode.Movement.IsRoute() && cnode.ID != 0)
                            {
                                //-- 経路要素
                                Pipe MidPipe = this.FindEntity(cnode.ID) as Pipe;
                                // A route entity that is not a Pipe, or a Pipe whose real length
                                // is 0.001 or less, does not stop the walk.
                                if (MidPipe != null && MidPipe.LengthRealLines_NoFake > 0.001)
                                {
                                    break;
                                }
                            }
                            else if (cnode.Movement.IsNotch())
                            {
                                //-- 中折れ
                                temp.Add(entity);
                            }
                            else if (systematicName == entity.get_SystematicNameAndSubCode(numberingType) && systematicNumber == entity.get_YSystematicNumber(numberingType))
                            {
                                //-- 同じ加工単位上の機器
                                if (temp.Count > 0)
                                {
                                    // Notches found before a matching entity lie between it and
                                    // the joints, so they are added ahead of it.
                                    overJoints.AddRange(temp);
                                    temp.Clear();
                                }
                                overJoints.Add(entity);
                            }
                        }
                        // Entities with a different name or number are passed over without
                        // stopping the walk.
                        node = cnode;
                        cnode = cnode.GetNodeToBranchingNodeOfOtherNodeSide(hnode);
                        hnode = node;
                    }

                    // The walk also ends when the route has no further node.
                    if (cnode == null)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Explores the routes leading away from node, not only a single line. Each walk goes node
        /// by node as in GetOverJoints, with more stopping rules. When a walk stops, its end node
        /// goes onto the nodes stack. The stack's first unvisited neighbour starts the next walk,
        /// and a node with none is popped. temp is kept across walks, so a notch found in one walk
        /// can be moved into overJoints by a match found in a later walk.
        /// </summary>
        private void GetOverJointsForSpiralDuctFabricate(ContainerNode node, ContainerNode jnode, ref List<FacilityEntity> joints, ref List<FacilityEntity> overJoints, string systematicName, short systematicNumber, YFabricateData.NumberingTypeFlag numberingType)
        {
            // Stack of nodes where walks ended, used to choose the next walk's start.
            List<ContainerNode> nodes = new List<ContainerNode>();
            List<FacilityEntity> temp = new List<FacilityEntity>();
            FacilityEntity entity;

            ContainerNodeCollection nds = new ContainerNodeCollection();
            // The start node is marked as visited, so the search never goes back through it.
            nds.Add(node);

            ContainerNode cnode = node.GetNodeToBranchingNodeOfOtherNodeSide(jnode);
            ContainerNode hnode = node;
            // Each pass runs one walk and then picks the next start. The loop ends when no node on
            // the stack has an unvisited neighbour.
            while (true)
            {
                while (cnode != null)
                {
                    // Reaching a visited node ends only this walk, not the whole search.
                    if (nds.Contains(cnode))
                    {
                        break;
                    }
                    nds.Add(cnode);
                    // When this entity is a spiral duct, a junction node ends the walk. It is
                    // marked visited, so later walks do not pass through it either.
                    if (this.IsSpiralDuct() && cnode.IsJunction())
                    {
                        break;
                    }
                    if (cnode.ID != 0)
                    {
                        entity = this.FindEntity(cnode.ID) as FacilityEntity;
                        if (entity != null && joints.Contains(entity) == false)
                        {
                            //-- チェックする要素が見つかった
                            if (cnode.Movement.IsRoute() && cnode.ID != 0)
                            {
                                //--- 経路要素
                                Pipe MidPipe = this.FindEntity(cnode.ID) as Pipe;
                                // A route Pipe ends the walk only when it is longer than 0.001.
                                if (MidPipe != null)
                                {
                                    if (MidPipe.LengthRealLines_NoFake > 0.001)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // A route entity that is not a Pipe ends the walk unless it is
                                    // a spiral duct or a flexible duct, which are walked through.
                                    if (entity.EntityType != "Facility.Pipe.SpiralDuct" && entity.EntityType != "Facility.Pipe.FlexibleDuct")
                                    {
                                        break;
                                    }
                                }
                            }
                            else if (cnode.Movement.IsNotch())
                            {
                                //--- 中折れ
                                temp.Add(entity);
                            }
                            else if (systematicName == entity.get_SystematicNameAndSubCode(numberingType) && systematicNumber == entity.get_YSystematicNumber(numberingType))
                            {
                                //--- 同じ加工単位上の機器
                                if (temp.Count > 0)
                                {
                                    overJoints.AddRange(temp);
                                    temp.Clear();
                                }
                                overJoints.Add(entity);
                            }
                            else
                            {
                                // Any other entity with a different name or number ends the walk.
                                // If its PartsShapeType starts with "B", it and any held notches
                                // are still added before the walk stops.
                                if (entity.PartsShapeType.StartsWith("B"))
                                {
                                    if (temp.Count > 0)
                                    {
                                        overJoints.AddRange(temp);
                                        temp.Clear();
                                    }
                                    overJoints.Add(entity);
                                }
                                break;
                            }
                        }
                    }

                    // The step happens only for nodes not stopped above, so after a break hnode is
                    // still the node before the stopping node.
                    node = cnode;
                    cnode = cnode.GetNodeToBranchingNodeOfOtherNodeSide(hnode);
                    hnode = node;
                }

                // hnode is where this walk ended, or the start node if the first step found
                // nothing new. It is pushed once and searched for an unvisited neighbour.
                if (hnode != null)
                {
                    cnode = null;
                    if (!nodes.Contains(hnode))
                    {
                        nodes.Add(hnode);
                    }
                    do
                    {
                        // Neighbours are indexed over parents and branches together, and the first
                        // one not yet visited is taken.
                        for (int i = 0; i < hnode.ParentNodeCount + hnode.BranchNodeCount; ++i)
                        {
                            if (!nds.Contains(hnode.get_Node(i)))
                            {
                                cnode = hnode.get_Node(i);
                                break;
                            }
                        }
                        // A node with no unvisited neighbour is popped, and the node pushed before
                        // it is tried next.
                        if (cnode == null)
                        {
                            nodes.Remove(hnode);
                            hnode = null;
                            if (nodes.Count > 0)
                            {
                                hnode = nodes[nodes.Count - 1];
                            }
                        }
                        else
                        {
                            break;
                        }
                    } while (hnode != null);
                }
                // An empty stack means every reachable branch has been tried, so the search ends.
                if (cnode == null)
                {
                    break;
                }

                if (nds.Contains(cnode))
                {
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 加工情報を取得する。（前）
        /// </summary>
        /// <param name="jMethod">部材加工情報</param>
        /// <returns>true=正常、false=異常</returns>
        public bool GetPartsSubSetPipeJoiningMethodP(ref PartsSubSetPipeJoiningMethod jMethod)
        {
            // jMethod is nulled first, so a false result always leaves it null.
            jMethod = null;
            if (ContainerID == 0)
            {
                return false;
            }
            else
            {
                Container cont = GetContainer();
                if (cont == null)
                {
                    return false;
                }
                // The container looks the method up. true selects the before side, and
                // GetPartsSubSetPipeJoiningMethodB passes false for the after side.
                return cont.GetPartsSubSetPipeJoiningMethod(true, this, ref jMethod);
            }
        }

        /// <summary>
        /// 加工情報を取得する。（後）
        /// </summary>
        /// <param name="jMethod">部材加工情報</param>
        /// <returns>true=正常、false=異常（取得できなくても正常）</returns>
        public bool GetPartsSubSetPipeJoiningMethodB(ref PartsSubSetPipeJoiningMethod jMethod)
        {
            // Same checks as the before-side lookup: no container ID, or no container found, gives
            // false and null.
            jMethod = null;
            if (ContainerID == 0)
            {
                return false;
            }
            Container cont = GetContainer();
            if (cont == null)
            {
                return false;
            }
            return cont.GetPartsSubSetPipeJoiningMethod(false, this, ref jMethod);
        }

        #endregion

        #region private method

        /// <summary>
        /// 生成された加工情報表記文字だけを削除
        /// </summary>
        /// <param name="numberingType">連番の指定内容</param>
        /// <returns>削除したエンテティィのリスト</returns>
        public List<uint> DeleteFabricateText(YFabricateData.NumberingTypeFlag numberingType)
        {
            // 周辺の加工情報表記文字（ref LinkList）削除
            List<uint> deleteList = this.GetLinkedList();
            
            // Only IDs that were actually deleted are added. The list is returned empty rather
            // than null when nothing is linked.
            List<uint> list = new List<uint>(); // 削除したエンテティィのリスト

            if (deleteList == null)
            {
                return list;
            }
            foreach (uint id in deleteList)
            {
                RouteInfomationText ri = FindEntity(id) as RouteInfomationText;
                if (ri != null)
                {
                    if (ri.IsFabricateText() == true)
                    {

                        //#40176：加工図を作成後、操作で移動したり再加工しても、削除したい加工情報テキストが残っている
                        //          （表記内容：加工単位名番号サブコード）対応
                        //---------------------------------------------------------------------
                        if (!string.IsNullOrEmpty(ri.OriginFormat))
                        {
                            // Filtering applies only to texts with an OriginFormat. A fabricate
                            // text with an empty format is always deleted.
                            bool isDelete = true;
                            // For PipeSingle, only texts whose format holds a PipeSingle name or
                            // number field are deleted. PipeGroup works the same way with its
                            // group fields.
                            if (numberingType == YFabricateData.NumberingTypeFlag.PipeSingle)
                            {
                                if ((ri.OriginFormat.Contains(":Fabricate.SystematicNamePipeSingle")==false)&&(ri.OriginFormat.Contains(":Fabricate.SystematicNumberPipeSingle")==false))
                                {
                                    continue;
                                    
                                }
                                    
                            }
                            else if (numberingType == YFabricateData.NumberingTypeFlag.PipeGroup)
                            {
                                if ((ri.OriginFormat.Contains(":Fabricate.SystematicNamePipeGroup") == false) && (ri.OriginFormat.Contains(":Fabricate.SystematicNumberPipeGroup") == false))
                                {
                                    continue;

                                }
                            }
                            else
                            {

                                // For any other numbering type, a text holding a PipeSingle or
                                // PipeGroup field is kept. Only texts with neither field are
                                // deleted.
                                if ((ri.OriginFormat.Contains(":Fabricate.SystematicNamePipeSingle") == true) || (ri.OriginFormat.Contains(":Fabricate.SystematicNumberPipeSingle") == true))
                                {
                                    //singleの表記は削除しない
                                    isDelete = false;
                                }
                                if ((ri.OriginFormat.Contains(":Fabricate.SystematicNamePipeGroup") == true) || (ri.OriginFormat.Contains(":Fabricate.SystematicNumberPipeGroup") == true))
                                {
                                    //groupの表記は削除しない
                                    isDelete = false;
                                }
                                
                                if (isDelete == false)
                                {
                                    continue;
                                }
                            }
                        }
                        //---------------------------------------------------------------------


                        ri.Delete();
                        // The ID is recorded after Delete so that callers can gather every removed
                        // text.
                        list.Add(id);
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 加工情報データを削除する。
        /// </summary>
        /// <param name="numberingType">連番の指定内容</param>
        /// <param name="textDelete">加工情報表記文字を削除するか</param>
        /// <returns>削除したエンテティィのリスト</returns>
        public List<uint> ClearFabricate(YFabricateData.NumberingTypeFlag numberingType, bool textDelete)
        {
            // The name and number are read before any removal, and neighbours at the flexible duct
            // ends are matched against them.
            string target = this.get_SystematicNameAndSubCode(numberingType);
            short tNum = this.get_SystematicNumber(numberingType);

            // This stays null when textDelete is false, and is returned as null in that case.
            List<uint> list = null;

            // 周辺の加工情報表記文字（ref LinkList）削除
            if (textDelete == true)
            {
                list = DeleteFabricateText(numberingType);
            }

            // Backup is called before this entity's fabricate data is removed.
            this.Backup();

            // 加工情報データを削除する
            RemoveFabricateData(numberingType);

            //-- 弁継手用の加工単位名・番号をクリア
            IYFabricateListUpForValveJoint eValve = this as IYFabricateListUpForValveJoint;
            // Valve joint fields are cleared only for numbering types other than PipeGroup and
            // PipeSingle.
            if (eValve != null)
            {
                if (numberingType != YFabricateData.NumberingTypeFlag.PipeGroup && numberingType != YFabricateData.NumberingTypeFlag.PipeSingle)
                {
                    eValve.YSystematicNameForValveJoint = string.Empty;
                    eValve.YSystematicNumberForValveJoint = -1;
                }
            }

            //---連続
            //-- Routeかつそれが曲管だったら
            if (this.IsFlexibleDuct() || EntityType == "Facility.PipeBend.FlexibleDuctBend")
            {

                List<ContainerNode> drawNodes = null;
                // The entities in this bend route group. Neighbours that belong to the group are
                // excluded from the end check below.
                DbEntities drawEntities = GetBendRouteEntities();
                //-- CAD上のルートとして登録されているすべての要素を取得

                Container cont = null;
                // The container is looked up only for a positive ContainerID. Without it,
                // drawNodes stays null and the end check is skipped.
                if (ContainerID > 0)
                {
                    cont = FindEntity(ContainerID) as Container;
                }
                if (cont != null)
                {
                    drawNodes = cont.GetBendRouteNodes(this);
                }
                if (drawNodes != null)
                {

                    //-- そのルートの始点と終点の接続している機器
                    int i = 0;
                    int ii = 0;
                    int j = 0;
                    FacilityEntity entity;
                    ContainerNode tempNode;
                    do
                    {
                        // The loop runs at most twice: the first pass checks drawNodes[0] and the
                        // second checks the last node. For example, with 5 nodes it checks indices
                        // 0 and 4.
                        ii = i;
                        if (i != 0)
                        {
                            ii = drawNodes.Count - 1;
                            // A single-node group is checked once only, since its first and last
                            // nodes are the same.
                            if (drawNodes.Count == 1)
                            {
                                break;
                            }
                        }
                        if (drawNodes.Count == 0)
                        {
                            break;
                        }
                        tempNode = drawNodes[ii];
                        if (tempNode.Parent != null)
                        {
                            // Only neighbours outside the group, with a non-zero ID, are
                            // candidates.
                            if (tempNode.Parent.ID != 0 && !drawEntities.Contains(tempNode.Parent.ID))
                            {
                                entity = FindEntity(tempNode.Parent.ID) as FacilityEntity;
                                if (entity != null)
                                {
                                    if ((entity.get_SystematicNameAndSubCode(numberingType) == target) && (entity.get_SystematicNumber(numberingType) == tNum))
                                    {
                                        // A neighbour sharing this entity's name and number is
                                        // cleared recursively, and its texts are always deleted.
                                        // The IDs returned by this call are not merged into list.
                                        entity.ClearFabricate(numberingType, true);
                                    }
                                }
                            }
                        }
                        // Every branch of the end node is checked the same way as the parent.
                        for (j = 0; j < tempNode.BranchNodeCount; ++j)
                        {
                            if (tempNode.get_Branch(j).ID != 0 && !drawEntities.Contains(tempNode.get_Branch(j).ID))
                            {
                                entity = FindEntity(tempNode.get_Branch(j).ID) as FacilityEntity;
                                if (entity != null)
                                {
                                    if ((entity.get_SystematicNameAndSubCode(numberingType) == target) && (entity.get_SystematicNumber(numberingType) == tNum))
                                    {
                                        entity.ClearFabricate(numberingType, true);
                                    }
                                }
                            }
                        }
                        i++;
                    } while (i < 2);

                }
            }
            //--
            if (this.IsRoute() || this.GetType() == typeof(PipeBend))
            {
                // グループ内の加工情報データ
                DbEntities sendEntities;
                // For a route or a PipeBend, every entity in the bend route group has its data
                // removed, and its texts removed as well when textDelete is set.
                sendEntities = this.GetBendRouteEntities();
                if (sendEntities != null && sendEntities.Count > 0)
                {
                    foreach (DbEntity ent in sendEntities.Values)
                    {
                        FacilityEntity fEntity = ent as FacilityEntity;
                        if (fEntity != null)
                        {
                            List<uint> tempList = null;
                            // Texts are deleted only when textDelete is set, so list is non-null
                            // whenever tempList is non-null.
                            if (textDelete == true)
                            {
                                tempList = fEntity.DeleteFabricateText(numberingType);
                            }

                            fEntity.RemoveFabricateData(numberingType);
                            if (tempList != null)
                            {
                                for (int i = 0; i < tempList.Count; ++i)
                                {
                                    if (!list.Contains(tempList[i]))
                                    {
                                        list.Add(tempList[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            // Holds the IDs of deleted texts, or null when textDelete was false.
            return list;
        }

        #endregion
    }
}
