/*
 * Moves the repeated parts of a container to evenly spaced targets inside a rectangle. Rows are
 * placed along its height and the columns of each row along its width. Surplus rows or columns are
 * gathered into a returned entity set, and one row or column is copied when more targets are
 * requested than exist. RealignmentPartsContainer splits the entities with DivisionLevel and sorts
 * the groups along the rectangle's axes. It then collects surplus rows (step 0, via
 * RealignmentPartsContainerStep0), moves and copies rows (step 1), or trims, moves and copies
 * columns (step 2), and finally re-separates the container. GetNodesRealignmentPartsFirstLevel and
 * IsRealignmentPartsValidSecondLevel run the same splitting without moving anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナー
    /// </summary>
    public partial class Container : SystemEntity
    {
        /// <summary>
        /// 設備を配置しなおす
        /// </summary>
        /// <param name="entities">図形の集合</param>
        /// <param name="viewport">ビューポート</param>
        /// <param name="widthCount">幅の配置数</param>
        /// <param name="heightCount">高さの配置数</param>
        /// <param name="inputRectangle">枠</param>
        /// <param name="step">処理段階</param>
        public DbEntities RealignmentPartsContainer(DbEntities entities,
                                                    Viewport viewport,
                                                    int widthCount,
                                                    int heightCount,
                                                    Rectangle inputRectangle,
                                                    int step)
        {
            // DivisionLevel fills these lists. Below, crossJunctions, haveJunctions and level2 are
            // read with the same row index and swapped together, so they have to stay the same
            // length and describe the same row at each index. Each crossJunctions entry is a row
            // whose elements are treated as its columns.
            List<List<ContainerNode>> level1 = null;
            List<List<ContainerNode>> haveJunctions = null;
            List<List<ContainerNode>> level2 = null;
            List<List<ContainerNode>> crossJunctions = null;
            ContainerNodeCollection allLevelContainerNodes = null;
            allLevelContainerNodes = new ContainerNodeCollection();
            level1 = new List<List<ContainerNode>>();
            haveJunctions = new List<List<ContainerNode>>();
            level2 = new List<List<ContainerNode>>();
            crossJunctions = new List<List<ContainerNode>>();
            // Receives from DivisionLevel the direction the node rows run in. It decides below
            // whether the frame's width and height, and the two counts, must be swapped.
            Point nodeVector = new Point();
            // When the entities cannot be split into levels, null is returned before anything is
            // sorted, backed up or moved.
            if (!DivisionLevel(entities,
                               inputRectangle.Normal,
                               ref level1,
                               ref haveJunctions,
                               ref level2,
                               ref crossJunctions,
                               ref allLevelContainerNodes,
                               ref nodeVector))
            {
                return null;
            }
            // Builds, for each first-level group, a copy trimmed from its end back to its last
            // route node. A group with no route node becomes empty. Example: [a, r, b, c] with
            // only r a route gives [a, r]. Step 2 moves, copies and collects these trimmed groups,
            // and step 0 collects them for rows that share a position.
            List<List<ContainerNode>> level2_1Nodess = new List<List<ContainerNode>>();
            for (int i = 0; i < level1.Count; ++i)
            {
                List<ContainerNode> tmp = new List<ContainerNode>();
                tmp.AddRange(level1[i]);
                if (tmp.Count > 0)
                {
                    // The count check after RemoveAt ends the loop before tmp[tmp.Count - 1] is
                    // read on an empty list.
                    while (!tmp[tmp.Count - 1].IsRoute())
                    {
                        tmp.RemoveAt(tmp.Count - 1);
                        if (tmp.Count == 0)
                        {
                            break;
                        }
                    }
                }
                level2_1Nodess.Add(tmp);
            }
            List<ContainerNode> tmpNodes = null;
            List<ContainerNode> tempNodes = null;
            List<ContainerNode> routeNodes = null;
            List<ContainerNode> tempNodes2 = null;
            List<ContainerNode> partNodes = null;
            Dictionary<ContainerNode, ContainerNode> containerNodes = null;
            FacilityEntity tempEntity = null;
            Point pos1 = new Point();
            Point nodeVector1 = new Point();
            Point ve1 = new Point();
            Point ve2 = new Point();
            double pos2_1 = 0d;
            Point pos3 = new Point();
            Point ve3 = new Point();
            double pos4 = 0d;
            Point nodeVector4 = new Point();
            Point ve4 = new Point();
            Point pos5 = new Point();
            int copynumber = 0;
            DbEntities entitiesRet = null;
            ContainerNode enode1;
            Point pos;
            Point nodeVector6;
            DbEntities delEntities = null;
            DbEntities tempEntities = null;
            // tmpRect is the working frame. Its Vector is the width direction and its YVector the
            // height direction, and every target position below is measured from its LeftTop edge.
            Rectangle tmpRect = inputRectangle;
            // If the frame's width direction does not run along the node rows, the frame takes the
            // node direction and its sides are swapped. The two counts are swapped as well, so
            // each count stays with the same physical side. Example: a 200 by 100 frame with 3
            // across and 2 down becomes 100 by 200 with 2 across and 3 down.
            if (tmpRect.Vector.IsParallel(nodeVector)==false)
            {
                tmpRect.Vector = nodeVector;
                Calc.Swap(ref tmpRect.Width, ref tmpRect.Height);
                int tempCount = widthCount;
                widthCount=heightCount;
                heightCount=tempCount;
            }
            // On a side of near-zero length all targets coincide, so a non-zero count on that side
            // is reduced to 1. When both sides are near zero, step 0 passes a height count of 0,
            // which makes RealignmentPartsContainerStep0 collect every row. Any other step returns
            // null.
            if (Calc.IsNearZero(tmpRect.Width))
            {
                if (Calc.IsNearZero(tmpRect.Height))
                {
                    if (step == 0)
                    {
                        GC.KeepAlive(this);
                        return this.RealignmentPartsContainerStep0(level1,
                                                                   level2_1Nodess,
                                                                   haveJunctions,
                                                                   crossJunctions,
                                                                   level2,
                                                                   0);
                    }
                    return null;
                }
                else if (widthCount != 0)
                {
                    widthCount = 1;
                }
            }
            else if (Calc.IsNearZero(tmpRect.Height))
            {
                if (heightCount != 0)
                {
                    heightCount = 1;
                }
            }
            // For step 2, the columns of each row are exchange-sorted by the component of their
            // origin points along tmpRect.Vector, in ascending order. Example: components 30, 10
            // and 20 end as 10, 20 and 30, so column 0 is the lowest along the width direction.
            if (step == 2)
            {
                if (widthCount > 0)
                {
                    for (int i = 0; i < crossJunctions.Count; i++)
                    {
                        tempNodes = crossJunctions[i];
                        for (int n = 0; n < tempNodes.Count - 1; n++)
                        {
                            for (int m = n + 1; m < tempNodes.Count; m++)
                            {
                                Point pt1 = tempNodes[n].Movement.OrignPoint;
                                Point pt2 = tempNodes[m].Movement.OrignPoint - pt1;
                                // A negative component means node m lies before node n along the
                                // width direction, so the two change places.
                                if (pt2.ComponentsOfVector(tmpRect.Vector) < 0)
                                {
                                    enode1 = tempNodes[m];
                                    tempNodes[m] = tempNodes[n];
                                    tempNodes[n] = enode1;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // For steps 0 and 1, rows are sorted by the component of their first junction's
                // origin along YVector, in ascending order. haveJunctions and level2 are swapped
                // with crossJunctions so the parallel lists stay aligned.
                if (heightCount > 0)
                {
                    for (int n = 0; n < crossJunctions.Count - 1; n++)
                    {
                        for (int m = n + 1; m < crossJunctions.Count; m++)
                        {
                            Point pt1 = tmpRect.YVector;
                            Point pt2 = crossJunctions[n][0].Movement.OrignPoint;
                            Point pt3 = crossJunctions[m][0].Movement.OrignPoint - pt2;
                            if (pt3.ComponentsOfVector(pt1) < 0)
                            {
                                tempNodes = crossJunctions[m];
                                crossJunctions[m] = crossJunctions[n];
                                crossJunctions[n] = tempNodes;
                                tempNodes = haveJunctions[m];
                                haveJunctions[m] = haveJunctions[n];
                                haveJunctions[n] = tempNodes;
                                tempNodes = level2[m];
                                level2[m] = level2[n];
                                level2[n] = tempNodes;
                            }
                        }
                        // After row n is placed, a later row whose level2 group contains row n's
                        // first level2 node is pulled into the next slot by advancing n. This
                        // makes rows that share that node adjacent, and the advanced n also
                        // shortens the outer loop.
                        for (int m = n + 1; m < crossJunctions.Count; m++)
                        {
                            if (level2[m].Contains(level2[n][0]))
                            {
                                ++n;
                                if (n != m)
                                {
                                    tempNodes = crossJunctions[m];
                                    crossJunctions[m] = crossJunctions[n];
                                    crossJunctions[n] = tempNodes;
                                    tempNodes = haveJunctions[m];
                                    haveJunctions[m] = haveJunctions[n];
                                    haveJunctions[n] = tempNodes;
                                    tempNodes = level2[m];
                                    level2[m] = level2[n];
                                    level2[n] = tempNodes;
                                }
                            }
                        }
                    }
                }
            }
            // Runs after sorting and before any node is copied, moved or cleared below.
            base.Backup();

            // Collects copies that were moved directly rather than connected to existing nodes.
            // They are added to the node set again just before the container is separated at the
            // end.
            List<ContainerNode> capNodes = new List<ContainerNode>();
            // For steps 0 and 2 this set receives the entities of the surplus rows or columns. For
            // steps other than 0, 1 and 2 it stays empty.
            entitiesRet = new DbEntities();
            if (step == 0)
            {
                if (heightCount > 0)
                {
                    // Step 0 only collects surplus rows; no node is moved and widthCount plays no
                    // part.
                    entitiesRet = this.RealignmentPartsContainerStep0(level1, level2_1Nodess, haveJunctions, crossJunctions, level2, heightCount);
                }
            }
            else if (step == 1)//縦配置数指定して、分割する。
            {
                if (heightCount > 0)
                {
                    // Cap nodes of the whole node set are added first, so the ClearFabricate pass
                    // below reaches their entities too.
                    allLevelContainerNodes.Add(this.GetCapNodes(allLevelContainerNodes));
                    foreach (DbEntity item in GetNodesEntities(allLevelContainerNodes).Values)
                    {
                        tempEntity = item as FacilityEntity;
                        if (tempEntity != null)
                        {
                            tempEntity.ClearFabricate();
                        }
                    }
                    // specialIndex marks the row to copy when more rows are requested than exist.
                    // It is row 0 when there is one row, otherwise row 1, or row 0 again when row
                    // 1's level2 group contains row 0's first node. It stays -1 when no copy is
                    // needed.
                    int specialIndex = -1;
                    if (heightCount > crossJunctions.Count)
                    {
                        if (crossJunctions.Count == 1)
                        {
                            specialIndex = 0;
                        }
                        else if (crossJunctions.Count > 1)
                        {
                            specialIndex = 1;
                            if (level2[1].Contains(level2[0][0]))
                            {
                                specialIndex = 0;
                            }
                        }
                    }
                    // Removes from each level2 group the end nodes of certain route chains. The
                    // chain must be longer than one node, its end must be able to change parts and
                    // belong to the group, and GetRouteNode_OtherRouteNode must find another route
                    // node whose parallel-with-branching list starts and ends on a non-route main
                    // node. The removals are gathered in tmpNodes and applied after the scan,
                    // because changing level2[i] inside its foreach would throw.
                    for (int i = 0; i < level2.Count; i++)
                    {
                        tmpNodes = new List<ContainerNode>();
                        foreach (ContainerNode item in level2[i])
                        {
                            if (item.IsRoute())
                            {
                                tempNodes = item.GetNodesToMainNodeOfParentSide();
                                // Two passes: the first examines the chain toward the parent side,
                                // and then the branch-side chain replaces it for the second pass.
                                for (int u = 0; u <= 2 - 1; ++u)
                                {
                                    if (tempNodes != null && tempNodes.Count > 1 && tempNodes[tempNodes.Count - 1].Movement.CanChangeParts())
                                    {
                                        int ta = tempNodes.Count - 1;
                                        if (level2[i].Contains(tempNodes[ta]))
                                        {
                                            ta = tempNodes.Count - 1;
                                            enode1 = GetRouteNode_OtherRouteNode(tempNodes[ta], allLevelContainerNodes);
                                            if (enode1 != null)
                                            {
                                                List<ContainerNode> ns = enode1.GetNodes_ParallelNodeWithBranchingNode();
                                                if (ns != null)
                                                {
                                                    if (ns.Count > 0)
                                                    {
                                                        if (ns[0].IsRoute() == false && ns[0].IsMainNode() == true)
                                                        {
                                                            if (ns[ns.Count - 1].IsRoute() == false && ns[ns.Count - 1].IsMainNode() == true)
                                                            {
                                                                tmpNodes.Add(tempNodes[tempNodes.Count - 1]);
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    tempNodes = item.GetNodesToMainNodeOfBranchSide();
                                }
                            }
                        }
                        if (tmpNodes.Count > 0)
                        {
                            foreach (ContainerNode item in tmpNodes)
                            {
                                level2[i].Remove(item);
                            }
                        }
                    }
                    // pos4 is the step between row targets. With one row it is half the height, so
                    // that row goes to the middle. Otherwise it is 0 for the first target and set
                    // right after.
                    pos4 = 0;
                    if (heightCount == 1)//縦
                    {
                        pos4 = tmpRect.Height * 0.5;
                    }
                    pos1 = tmpRect.get_Edge(RectEdge.LeftTop);//高さブロックの開始位置
                    int addCount = 0;
                    // Each pass places one row at the next target. addCount counts copies made so
                    // far, and copynumber = n - addCount maps the target back to an original row,
                    // so after a copy the same original row takes the next target. The loop ends
                    // when no original row is left.
                    for (int n = 0; n < heightCount; n = n + 1)
                    {
                        if (n >= crossJunctions.Count + addCount)
                        {
                            break;
                        }
                        // Advances pos1 to this row's target. Example: Height 100 and heightCount
                        // 3 add 0 on the first pass, then pos4 becomes 50, so targets lie at 0, 50
                        // and 100 along YVector from LeftTop.
                        ve4 = tmpRect.YVector * pos4;
                        pos1 = pos1 + ve4;
                        if (n == 0)
                        {
                            if (heightCount > 1)
                            {
                                pos4 = tmpRect.Height / (heightCount - 1);
                            }
                        }
                        nodeVector4 = tmpRect.YVector;
                        copynumber = n - addCount;
                        // The row's first junction origin is the reference point. pos2_1 is the
                        // component along YVector of the gap from that origin to the target, and
                        // ve4 is the resulting move. Example: origin at 30 and target at 50 give a
                        // component of 20.
                        pos3 = crossJunctions[copynumber][0].Movement.OrignPoint;
                        pos5 = pos1 - pos3;
                        pos2_1 = pos5.ComponentsOfVector(nodeVector4);
                        ve4 = tmpRect.YVector * pos2_1;
                        // tempNodes starts as this row's level2 group and gains the route chains
                        // whose end node can change parts. tmpNodes collects those end nodes that
                        // reach another route node; they are the candidates a copy is connected
                        // to.
                        tmpNodes = new List<ContainerNode>();
                        tempNodes = new List<ContainerNode>();
                        tempNodes.AddRange(level2[copynumber]);
                        foreach (ContainerNode item in level2[copynumber])
                        {
                            if (item.IsRoute())
                            {
                                routeNodes = item.GetNodesToMainNodeOfParentSide();
                                for(int u = 0; u <= 2 - 1; ++u)
                                {
                                    if (routeNodes != null && routeNodes.Count > 1 && routeNodes[routeNodes.Count - 1].Movement.CanChangeParts())
                                    {
                                        if (tempNodes.Contains(routeNodes[routeNodes.Count - 1]) == false)
                                        {
                                            tempNodes = ContainsCombineNodes(tempNodes, routeNodes);
                                        }
                                        // An end node is listed once even when it is reached from
                                        // both the parent and the branch side.
                                        if (tmpNodes.Contains(routeNodes[routeNodes.Count - 1]) == false)
                                        {
                                            int ti = routeNodes.Count - 1;
                                            if (GetRouteNode_OtherRouteNode(routeNodes[ti], allLevelContainerNodes) != null)
                                            {
                                                tmpNodes.Add(routeNodes[routeNodes.Count - 1]);
                                            }
                                        }
                                    }
                                    routeNodes = item.GetNodesToMainNodeOfBranchSide();
                                }
                            }
                        }

                        // routeNodes keeps the candidates that lie outside this row's level2
                        // group. If there are none, all candidates are used.
                        routeNodes = new List<ContainerNode>();
                        for (int nodeIndex = 0; nodeIndex < tmpNodes.Count; nodeIndex++)
                        {
                            if (!level2[copynumber].Contains(tmpNodes[nodeIndex]))
                            {
                                routeNodes.Add(tmpNodes[nodeIndex]);
                            }
                        }
                        if (routeNodes.Count == 0)
                        {
                            if (tmpNodes.Count > 0)
                            {
                                routeNodes = tmpNodes;
                            }
                        }
                        // From here tmpNodes is non-null only when the next row shares this row's
                        // first level2 node. In that case it holds the next row's first-level
                        // nodes that are not in tempNodes, and the two rows are moved as a pair.
                        tmpNodes = null;
                        if (copynumber + 1 < level2.Count)
                        {
                            // Rows sharing this node were made adjacent by the sort, so only the
                            // row at copynumber + 1 has to be checked.
                            if (level2[copynumber + 1].Contains(level2[copynumber][0]))//横幅位置が同じか？
                            {
                                for (int v = 0; v < crossJunctions[copynumber + 1].Count; v++)
                                {
                                    for (int t = 0; t < level1.Count; t++)
                                    {
                                        // Nodes of a first-level group that holds one of these
                                        // junctions are dropped from routeNodes, so the candidates
                                        // exclude nodes of the groups being moved. After each
                                        // RemoveAt the index steps back so the following element
                                        // is not skipped.
                                        if (level1[t].Contains(crossJunctions[copynumber + 1][v]))
                                        {
                                            for (int x = 0; x < routeNodes.Count; x++)
                                            {
                                                if (level1[t].Contains(routeNodes[x]))
                                                {
                                                    routeNodes.RemoveAt(x);
                                                    x = x - 1;
                                                }
                                            }
                                            for (int x = 0; x < level1[t].Count; x++)
                                            {
                                                if (!tempNodes.Contains(level1[t][x]))
                                                {
                                                    if (tmpNodes == null)
                                                    {
                                                        tmpNodes = new List<ContainerNode>();
                                                    }
                                                    tmpNodes.Add(level1[t][x]);
                                                }
                                            }
                                        }
                                    }

                                }
                                // When the paired row is the one to copy and exactly one more
                                // target is needed, the pairing is dropped, and the row is handled
                                // alone so the copy fills a single target.
                                if (heightCount > crossJunctions.Count + addCount)
                                {
                                    if (copynumber == specialIndex)
                                    {
                                        if (heightCount <= (crossJunctions.Count + addCount) + 1)
                                        {
                                            tmpNodes = null;
                                        }
                                    }
                                }
                            }
                        }
                        // tempNode2 gathers the first-level groups of this row's own junctions
                        // that are not already in tempNodes. Those groups are also removed from
                        // routeNodes.
                        List<ContainerNode> tempNode2 = null;
                        for (int v = 0; v < crossJunctions[copynumber].Count; v++)
                        {
                            for (int t = 0; t < level1.Count; t++)
                            {
                                if (level1[t].Contains(crossJunctions[copynumber][v]))
                                {
                                    for (int x = 0; x < routeNodes.Count; x++)
                                    {
                                        if (level1[t].Contains(routeNodes[x]))
                                        {
                                            routeNodes.RemoveAt(x);
                                            x = x - 1;
                                        }
                                    }
                                    for (int x = 0; x < level1[t].Count; x++)
                                    {
                                        if (!tempNodes.Contains(level1[t][x]))
                                        {
                                            if (tempNode2 == null)
                                            {
                                                tempNode2 = new List<ContainerNode>();
                                            }
                                            tempNode2.Add(level1[t][x]);
                                        }
                                    }
                                }
                            }

                        }
                        ve1 = new Point();
                        ve2 = new Point();
                        #region 複写対象
                        // For a pair, the shared part moves to the midpoint between the two
                        // targets. ve1 keeps this row's own offset for tempNode2. pos1 moves half
                        // a step to set ve4 against the start of the first level2 node's line,
                        // then another half step to set ve2 for the next row's junctions. Example:
                        // targets 0 and 50 put the shared part at 25.
                        if (tmpNodes != null)
                        {
                            #region 横方向カット位置を記録
                            ve1 = ve4;
                            ve3 = tmpRect.YVector * pos4 * 0.5;
                            pos1 = pos1 + ve3;
                            nodeVector1 = tmpRect.YVector;
                            Line line = level2[copynumber][0].Movement.GetLine();
                            pos5 = pos1 - line.S;
                            pos2_1 = pos5.ComponentsOfVector(nodeVector1);
                            ve4 = tmpRect.YVector * pos2_1;
                            #endregion
                            ve3 = tmpRect.YVector * pos4 * 0.5;
                            pos1 = pos1 + ve3;

                            nodeVector1 = tmpRect.YVector;
                            // Here copynumber + 1 exists because pairing requires the row after
                            // this one.
                            pos3 = crossJunctions[copynumber + 1][0].Movement.OrignPoint;
                            pos5 = pos1 - pos3;
                            pos2_1 = pos5.ComponentsOfVector(nodeVector1);
                            ve2 = tmpRect.YVector * pos2_1;
                        }
                        else
                        {
                            // A single row moves as one piece, so its own junction groups join
                            // tempNodes and get the same offset ve4.
                            tempNodes = ContainsCombineNodes(tempNodes, tempNode2);
                            tempNode2 = null;
                        }
                        #endregion
                        //切置する長さを取得
                        tempNodes = ContainsCombineNodes(tempNodes, GetCutLengthNodes(tempNodes));
                        if (tempNode2 != null)
                        {
                            tempNode2 = ContainsCombineNodes(tempNode2, GetCapNodes(tempNode2));
                        }
                        if (tmpNodes != null)
                        {
                            tmpNodes = ContainsCombineNodes(tmpNodes, GetCapNodes(tmpNodes));
                        }
                        // A copy is made only for the row at specialIndex, and only while targets
                        // remain beyond the original rows plus the copies already made.
                        if (heightCount > crossJunctions.Count + addCount)
                        {
                            if (copynumber == specialIndex)
                            {
                                // Here GetCapNodes is called with true, unlike the other cap
                                // lookups, before the set is copied.
                                tempNodes = ContainsCombineNodes(tempNodes, GetCapNodes(tempNodes, true));
                                containerNodes = new Dictionary<ContainerNode, ContainerNode>();//コピー対象の図形と新図形をキーと値として記録する辞書
                                List<ContainerNode> copyNodes = new List<ContainerNode>();
                                List<ContainerNode> copyNodes2 = null;
                                List<ContainerNode> copyNodes3 = null;
                                entities.Add(PartCopy(containerNodes, tempNodes, copyNodes));//コピーした図形を容器に記録
                                // A copy that fills a target raises addCount. The copy of
                                // tempNode2 travels with the copied tempNodes and does not count
                                // separately.
                                addCount = addCount + 1;
                                if (tempNode2 != null)
                                {
                                    copyNodes2 = new List<ContainerNode>();
                                    entities.Add(PartCopy(containerNodes, tempNode2, copyNodes2));//コピーした図形を容器に記録
                                }
                                if (tmpNodes != null)
                                {
                                    copyNodes3 = new List<ContainerNode>();
                                    entities.Add(PartCopy(containerNodes, tmpNodes, copyNodes3));//コピーした図形を容器に記録
                                    addCount = addCount + 1;
                                }
                                //容器の中の新図形に繋がっていない端子を他の新図形に繋がっている端子を着せ替える。
                                PartCopyExchangeNodeLink(containerNodes, copyNodes);
                                //下地の付近と一番下にある新図形の端子を繋ぐ
                                if (ConnectCopyNodes(routeNodes, copyNodes))
                                {
                                    // When the copies connect to the candidate nodes, they replace
                                    // the original sets in the common move below. The original row
                                    // is then placed at a later target on a following pass,
                                    // because addCount keeps copynumber unchanged.
                                    tempNodes = copyNodes;
                                    tempNode2 = copyNodes2;
                                    tmpNodes = copyNodes3;
                                }
                                else
                                {
                                    // When the copies do not connect, they are moved here by ve4,
                                    // ve1 and ve2 and kept in capNodes for the final separation.
                                    // Their changeable ends are then re-based and trimmed.
                                    // Clearing the three sets afterwards skips the common move for
                                    // this pass.
                                    if (copyNodes != null)
                                    {
                                        MoveNode(copyNodes, ve4);
                                        capNodes.AddRange(copyNodes);
                                    }
                                    if (copyNodes2 != null)
                                    {
                                        MoveNode(copyNodes2, ve1);
                                        capNodes.AddRange(copyNodes2);
                                    }
                                    if (copyNodes3 != null)
                                    {
                                        // The copied pair fills two targets, so n advances an
                                        // extra step.
                                        n = n + 1;
                                        MoveNode(copyNodes3, ve2);
                                        capNodes.AddRange(copyNodes3);
                                    }
                                    if (copyNodes != null)
                                    {
                                        copyNodes3 = new List<ContainerNode>();
                                        for (int copyNodeIndex = 0; copyNodeIndex < copyNodes.Count; copyNodeIndex++)
                                        {
                                            if (copyNodes[copyNodeIndex].IsRoute())
                                            {
                                                // Branch slots from index 1 onward are taken, and
                                                // empty slots are skipped.
                                                for (int br = 1; br < copyNodes[copyNodeIndex].BranchNodeCount; br++)
                                                {
                                                    if (copyNodes[copyNodeIndex].get_Branch(br) != null)
                                                    {
                                                        copyNodes3.Add(copyNodes[copyNodeIndex].get_Branch(br));
                                                    }
                                                }
                                            }
                                            else if (copyNodes[copyNodeIndex].IsMainNode())
                                            {
                                                if (copyNodes[copyNodeIndex].Movement.CanChangeParts())
                                                {
                                                    copyNodes3.Add(copyNodes[copyNodeIndex]);
                                                }
                                            }
                                        }
                                        // copyNodes3 is reused here for the ends to adjust, after
                                        // its moved copies were already added to capNodes.
                                        foreach (ContainerNode item1 in copyNodes3)
                                        {
                                            SetOrignPoint(item1);
                                            TrimNode(item1);
                                        }
                                    }
                                    tempNodes = null;
                                    tempNode2 = null;
                                    tmpNodes = null;
                                }
                            }
                            else
                            {
                                // A row that is not copied only gains its cap nodes before it is
                                // moved.
                                tempNodes = ContainsCombineNodes(tempNodes, this.GetCapNodes(tempNodes));
                            }

                        }
                        else
                        {
                            tempNodes = ContainsCombineNodes(tempNodes, this.GetCapNodes(tempNodes));
                        }
                        // delEntities holds the entities of the moving nodes and is used only to
                        // build the selection groups.
                        delEntities = new DbEntities();
                        if (tempNodes != null)
                        {
                            GetNodesEntities(tempNodes, ref delEntities);
                            pos = Point.Empty;
                            // The selection is built from the entities before their nodes move.
                            // After the moves, each group is passed to MoveSelectionGroups with an
                            // empty position and vector.
                            System.Collections.Generic.List<SelectionNodes> selectionNodesList = MakeSelectionNodes(delEntities, SelectionCode.MainEntities | SelectionCode.SubEntitiesOfEntities | SelectionCode.ConnectEntities | SelectionCode.Select, pos);
                            MoveNode(tempNodes, ve4);
                            if (tempNode2 != null)
                            {
                                MoveNode(tempNode2, ve1);
                            }
                            if (tmpNodes != null)
                            {
                                // A paired row fills two targets, so the next pass skips one.
                                n = n + 1;
                                MoveNode(tmpNodes, ve2);
                            }
                            foreach (SelectionNodes item in selectionNodesList)
                            {
                                nodeVector6 = Point.Empty;
                                pos = Point.Empty;
                                MoveSelectionGroups(item, pos, nodeVector6, viewport, false, false, false, 0d, false, true, true);
                            }
                            // CreateParts(0, null) runs once for each row moved by this common
                            // block, after its selection groups are processed.
                            CreateParts(0, null);
                        }
                    }
                }
            }
            else if (step == 2)
            {
                // Step 2 first trims rows that have more columns than widthCount by removing the
                // column at index 1, count - widthCount times. Since widthCount is at least 1
                // here, such a row has at least two columns. Example: 5 columns and widthCount 3
                // remove the original columns 1 and 2, keeping 0, 3 and 4. The trimmed first-level
                // groups of each removed column, with their caps, go into entitiesRet.
                if (widthCount > 0)
                {
                    if (crossJunctions.Count > 0)
                    {
                        for (int i = 0; i < crossJunctions.Count; i = i + 1)
                        {
                            tempNodes = crossJunctions[i];
                            if (widthCount < tempNodes.Count)
                            {
                                int count3 = tempNodes.Count - widthCount;
                                if (0 < count3)
                                {
                                    int cc3 = count3;
                                    do
                                    {
                                        partNodes = new List<ContainerNode>();
                                        for (int n1 = 0; n1 < level1.Count; ++n1)
                                        {
                                            // Every first-level group holding the removed column's
                                            // node contributes its trimmed copy from
                                            // level2_1Nodess.
                                            if (level1[n1].Contains(tempNodes[1]))
                                            {
                                                partNodes = ContainsCombineNodes(partNodes, level2_1Nodess[n1]);
                                            }
                                        }
                                        partNodes = ContainsCombineNodes(partNodes, GetCapNodes(partNodes));
                                        GetNodesEntities(partNodes, ref entitiesRet);
                                        tempNodes.RemoveAt(1);
                                        cc3 = cc3 - 1;
                                    } while (0 < cc3);
                                }
                            }
                        }
                    }
                }
                // Each row then places its columns along tmpRect.Vector the way step 1 places
                // rows. copyIndex marks the column to copy when more columns are requested than
                // the row has: column 0 for a single column, otherwise column 1. It stays -1
                // otherwise.
                for (int i = 0; i < crossJunctions.Count; ++i)
                {
                    tempNodes = crossJunctions[i];
                    int copyIndex = -1;
                    if (widthCount > tempNodes.Count)
                    {
                        if (tempNodes.Count == 1)
                        {
                            copyIndex = 0;
                        }
                        else if (tempNodes.Count > 1)
                        {
                            copyIndex = 1;
                        }
                    }
                    // Column targets are half the width for one column, otherwise LeftTop + Vector
                    // × k × Width / (widthCount - 1). Example: Width 90 and widthCount 4 give
                    // targets at 0, 30, 60 and 90.
                    pos4 = 0;
                    if (widthCount == 1)
                    {
                        pos4 = tmpRect.Width * 0.5;
                    }
                    pos1 = tmpRect.get_Edge(RectEdge.LeftTop);
                    int addCount = 0;
                    // m counts placed columns, and copynumber = m - addCount maps it back to an
                    // original column, so after a copy the same original column fills the next
                    // target. The loop stops when originals run out or widthCount targets are
                    // filled.
                    for (int n = 0, m = 0; n < widthCount; n = n + 1)
                    {
                        if (m >= crossJunctions[i].Count + addCount)
                        {
                            break;
                        }
                        ve1 = tmpRect.Vector * pos4;
                        pos1 = pos1 + ve1;
                        pos4=m == 0 && widthCount > 1
                        ? tmpRect.Width / ((double)widthCount - 1)
                        : pos4;
                        copynumber = m - addCount;
                        pos = crossJunctions[i][copynumber].Movement.OrignPoint;
                        nodeVector6 = pos1 - pos;
                        pos2_1 = nodeVector6.ComponentsOfVector(tmpRect.Vector);
                        ve1 = tmpRect.Vector * pos2_1;
                        partNodes = new List<ContainerNode>();
                        tempNodes = new List<ContainerNode>();
                        // The moving set is built from the trimmed group of each first-level group
                        // holding this column's node. When that trimmed group has two or more
                        // nodes, the chain from its last node away from the second-last one is
                        // added too. The end of that chain goes into tempNodes as a point the copy
                        // is connected to.
                        for (int n1 = 0; n1 < level1.Count; ++n1)
                        {
                            if (level1[n1].Contains(crossJunctions[i][copynumber]))
                            {
                                partNodes = ContainsCombineNodes(partNodes, level2_1Nodess[n1]);

                                tempNodes2 = null;
                                if (level2_1Nodess[n1].Count > 1)
                                {
                                    int secondLastIndex = level2_1Nodess[n1].Count - 2;
                                    int lastIndex = level2_1Nodess[n1].Count - 1;
                                    tempNodes2 = level2_1Nodess[n1][lastIndex].GetNodesToMainNodeOfOtherNodeSide(level2_1Nodess[n1][secondLastIndex]);
                                }
                                if (tempNodes2 != null)
                                {
                                    if (tempNodes2.Count > 1)
                                    {
                                        partNodes = ContainsCombineNodes(partNodes, tempNodes2);
                                        tempNodes.Add(tempNodes2[tempNodes2.Count - 1]);
                                    }
                                }
                            }
                        }
                        // Mirrors the copy in step 1: the column is copied with its caps
                        // (GetCapNodes with true), relinked by PartCopyExchangeNodeLink, and
                        // addCount is raised.
                        if (widthCount > crossJunctions[i].Count + addCount)
                        {
                            if (copynumber == copyIndex)
                            {
                                partNodes = ContainsCombineNodes(partNodes, this.GetCapNodes(partNodes, true));
                                tempNodes2 = new List<ContainerNode>();
                                containerNodes = new Dictionary<ContainerNode, ContainerNode>();
                                entities.Add(this.PartCopy(containerNodes, partNodes, tempNodes2));
                                PartCopyExchangeNodeLink(containerNodes, tempNodes2);
                                addCount = addCount + 1;
                                // If the copy connects, it is moved here and ve1 is cleared, so
                                // MoveEntities below receives an empty vector. Otherwise the copy
                                // goes into capNodes, and partNodes becomes null so the original
                                // column waits for the next target.
                                if (ConnectCopyNodes(tempNodes, tempNodes2))
                                {
                                    this.MoveNode(tempNodes2, ve1);
                                    partNodes = tempNodes2;
                                    ve1 = Point.Empty;
                                }
                                else
                                {
                                    capNodes.AddRange(tempNodes2);
                                    this.MoveNode(tempNodes2, ve1);
                                    partNodes = null;
                                }
                            }
                            else
                            {
                                partNodes = this.ContainsCombineNodes(partNodes, this.GetCapNodes(partNodes));
                            }
                        }
                        else
                        {
                            partNodes = this.ContainsCombineNodes(partNodes, this.GetCapNodes(partNodes));
                        }
                        if (partNodes != null)
                        {
                            delEntities = new DbEntities();
                            GetNodesEntities(partNodes, ref delEntities);
                            // Moves the entities of the chosen nodes by ve1 along tmpRect.Vector.
                            this.MoveEntities(delEntities, null, null, ve1, viewport, false, true);
                        }
                        CreateParts(0, null);
                        // m and n rise together, so this check ends the loop at the same point as
                        // the for condition.
                        m = m + 1;
                        if (m >= widthCount)
                        {
                            break;
                        }
                    }
                }
            }

            // After all moves, the nodes are separated again. The directly moved copies in
            // capNodes are merged in first so SeparateContainer also covers them.
            allLevelContainerNodes = SeparateNodes();
            allLevelContainerNodes = ContainsCombineNodes(allLevelContainerNodes, capNodes);
            tempEntities = this.SeparateContainer(allLevelContainerNodes, this.Nodes);

            // Step 1 returns the separation result. Steps 0 and 2 return the collected entities,
            // and any other step returns an empty set.
            if (step == 1)
            {
                return tempEntities;
            }
            else
            {
                return entitiesRet;
            }


        }
        /// <summary>
        /// 方２度集配栓要素を配置しなおす
        /// </summary>
        /// <param name="level1Nodess">第１階層のノード集合リスト</param>
        /// <param name="deletelevel1">経路までの第１階層のノード集合リスト</param>
        /// <param name="level2Nodess">第２階層のノード集合リスト</param>
        /// <param name="haveJunctions">第１階層のノードで構成しているリスト集合</param>
        /// <param name="deletelevel2">削除対象を求める第２階層のノード集合リスト</param>
        /// <param name="heightCount">高さブロック数</param>
        public DbEntities RealignmentPartsContainerStep0(List<List<ContainerNode>> level1Nodess,
                                                         List<List<ContainerNode>> deletelevel1,
                                                         List<List<ContainerNode>> level2Nodess,
                                                         List<List<ContainerNode>> haveJunctions,
                                                         List<List<ContainerNode>> deletelevel2,
                                                         int heightCount)
        {
            List<ContainerNode> tmpNodes = null;
            int specialIndex = -1;
            DbEntities entities = null;
            int removeIndex = 0;
            int n = 0;
            uint pass = 0;
            ContainerNode enode1 = null;
            entities = new DbEntities();
            // Rows are collected only when there are more of them than heightCount; otherwise an
            // empty DbEntities is returned. From RealignmentPartsContainer the arguments arrive
            // as: its trimmed groups into deletelevel1, its haveJunctions into level2Nodess, its
            // crossJunctions into haveJunctions, and its level2 into deletelevel2. These lists
            // share row indexes.
            if (haveJunctions.Count > heightCount)//横繋がり集合数が縦配置数を超え
            {
                List<ContainerNode> nodes = new List<ContainerNode>();
                int scount = haveJunctions.Count - heightCount;//削除数を記録
                // Removal starts at row 1 when two or more rows exist, otherwise at row 0.
                // Example: 4 rows and heightCount 2 give two passes, the first removing row 1.
                removeIndex = 1;
                if (1 < haveJunctions.Count)
                {
                    removeIndex = 1;
                }
                else
                {
                    removeIndex = 0;
                }
                specialIndex = -1;
                if (0 < scount)
                {
                    // Each pass removes one row from all three parallel lists, so the indexes of
                    // later rows shift down by one.
                    int cc = scount;
                    do
                    {
                        nodes = new List<ContainerNode>();
                        nodes.AddRange(deletelevel2[removeIndex]);
                        for (int targetIndex = 0; targetIndex < deletelevel2.Count; ++targetIndex)
                        {
                            if (targetIndex != removeIndex)
                            {
                                // If another row's deletelevel2 group contains this row's first
                                // node, the two rows share a position. This row's level2 nodes are
                                // then not collected, and specialIndex records the partner, the
                                // last match counting.
                                if (deletelevel2[targetIndex].Contains(deletelevel2[removeIndex][0]))//横幅位置が同じ
                                {
                                    nodes.Clear();
                                    specialIndex = targetIndex;
                                }
                            }
                        }
                        // For a row that shares nothing, each route chain (parent side, then
                        // branch side) is collected with the level2 nodes when its end node has
                        // exactly one link and can change parts.
                        if (nodes.Count > 0)
                        {
                            foreach (ContainerNode item in deletelevel2[removeIndex])
                            {
                                if (item.IsRoute())
                                {
                                    tmpNodes = item.GetNodesToMainNodeOfParentSide();
                                    for (pass = 2; pass > 0; --pass)
                                    {
                                        if (tmpNodes != null)
                                        {
                                            if (tmpNodes.Count > 1)
                                            {
                                                enode1 = tmpNodes[tmpNodes.Count - 1];
                                                if (enode1.ParentNodeCount + enode1.BranchNodeCount == 1)
                                                {
                                                    if (tmpNodes[tmpNodes.Count - 1].Movement.CanChangeParts())
                                                    {
                                                        this.ContainsAddRangeNodes(nodes, tmpNodes);
                                                    }
                                                }
                                            }
                                        }
                                        tmpNodes = item.GetNodesToMainNodeOfBranchSide();
                                    }
                                }
                            }
                        }
                        // The first-level groups holding this row's junction nodes are collected.
                        // Only their parts up to the last route node are taken when the row shares
                        // a position, and the whole groups otherwise.
                        for (int junctionIndex = 0; junctionIndex < haveJunctions[removeIndex].Count; junctionIndex++)
                        {
                            for (n = 0; n < level1Nodess.Count; ++n)
                            {
                                if (level1Nodess[n].Contains(haveJunctions[removeIndex][junctionIndex]))
                                {
                                    if (specialIndex >= 0)
                                    {
                                        this.ContainsAddRangeNodes(nodes, deletelevel1[n]);
                                    }
                                    else
                                    {
                                        this.ContainsAddRangeNodes(nodes, level1Nodess[n]);
                                    }
                                }
                            }
                        }
                        // The partner's index drops by one when it comes after the row that is
                        // about to be removed.
                        if (specialIndex > removeIndex)
                        {
                            specialIndex = specialIndex - 1;
                        }
                        // Cap nodes of everything collected are added before the entities are
                        // gathered.
                        this.ContainsAddRangeNodes(nodes, this.GetCapNodes(nodes));
                        GetNodesEntities(nodes, ref entities);
                        deletelevel2.RemoveAt(removeIndex);
                        level2Nodess.RemoveAt(removeIndex);
                        haveJunctions.RemoveAt(removeIndex);
                        // The next pass removes the partner row when there was one, so rows
                        // sharing a position are removed together. Otherwise it returns to row 1,
                        // or to row 0 when one row is left.
                        if (specialIndex >= 0)
                        {
                            removeIndex = specialIndex;
                            specialIndex = -1;
                        }
                        else
                        {
                            removeIndex = 1;
                            if (1 < haveJunctions.Count)
                            {
                                removeIndex = 1;
                            }
                            else
                            {
                                removeIndex = 0;
                            }
                        }
                        cc = cc - 1;
                    } while (0 < cc);
                }
            }
            GC.KeepAlive(this);
            return entities;
        }
        /// <summary>
        /// 構成する図形ができる一番目の階層のノードを取得
        /// </summary>
        /// <param name="entities">図形集合</param>
        public List<ContainerNode> GetNodesRealignmentPartsFirstLevel(DbEntities entities)
        {
            List<List<ContainerNode>> level1 = null;
            ContainerNodeCollection allLevelContainerNodes = null;
            allLevelContainerNodes = new ContainerNodeCollection();
            level1 = new List<List<ContainerNode>>();
            // Returns null when the first-level split fails.
            if(!DivisionFirstLevel(entities, ref level1, ref allLevelContainerNodes, true))
            {
                return null;
            }
            List<ContainerNode> retNodes = null;
            // The first group qualifies when its last node has exactly one link or cannot change
            // parts. The list returned is level1[0] itself, so later groups are appended to that
            // same list.
            if (level1.Count>0)
            {
                int lastIndex = level1[0].Count - 1;
                ContainerNode enode1 = level1[0][lastIndex];
                if (enode1.ParentNodeCount + enode1.BranchNodeCount == 1 || !level1[0][lastIndex].Movement.CanChangeParts())
                {
                    retNodes = level1[0];
                }
            }
            if (retNodes != null)
            {
                // A single group is returned as it is when there are fewer than three entities.
                if (level1.Count == 1 && entities.Count < 3)
                {
                    GC.KeepAlive(this);
                    return retNodes;
                }
                // With exactly one entity and several groups, each further group is appended only
                // while its last node has one link or cannot change parts. The first group that
                // fails makes the result null. Any other case, such as one group with three or
                // more entities, also returns null.
                if (entities.Count == 1 && level1.Count > 1)
                {
                    for (int i = 1; i < level1.Count; ++i)
                    {
                        int lastIndex = level1[i].Count - 1;
                        ContainerNode enode1 = level1[i][lastIndex];
                        if (!(enode1.ParentNodeCount + enode1.BranchNodeCount == 1))
                        {
                            if (level1[i][lastIndex].Movement.CanChangeParts())
                            {
                                retNodes = null;
                                break;
                            }
                        }
                        this.ContainsAddRangeNodes(retNodes, level1[i]);
                    }
                }
                else
                {
                    retNodes = null;
                }
            }
            GC.KeepAlive(this);
            return retNodes;
        }

        /// <summary>
        /// 配置できる状態なのか？
        /// </summary>
        /// <param name="entities">図形の集合</param>
        /// <param name="area">枠</param>
        /// <param name="retNodes">２次分割後にできた図形集合</param>
        /// <param name="rectangleVector">角対象の矩形の方向</param>
        public bool IsRealignmentPartsValidSecondLevel(DbEntities entities, Rectangle area, List<ContainerNode> retNodes, ref Point rectangleVector)
        {
            ContainerNodeCollection allLevelContainerNodes = null;
            allLevelContainerNodes = new ContainerNodeCollection();
            List<List<ContainerNode>> level1 = null;
            // The split lists are local and discarded; only rectangleVector and the nodes appended
            // to retNodes leave this method.
            var level2 = new List<List<ContainerNode>>();
            List<List<ContainerNode>> crossJunctions = null;
            List<List<ContainerNode>> haveJunctions = null;
            level1 = new List<List<ContainerNode>>();
            crossJunctions = new List<List<ContainerNode>>();
            haveJunctions = new List<List<ContainerNode>>();
            if (DivisionLevel(entities, area.Normal, ref level1, ref crossJunctions, ref level2, ref haveJunctions, ref allLevelContainerNodes, ref rectangleVector))
            {
                // The split is accepted only when the area's normal is vertical to the node
                // direction from DivisionLevel. In that case every node of the split is appended
                // to retNodes, when one is given, and true is returned.
                if (area.Normal.IsVertical(rectangleVector))
                {
                    if (retNodes != null)
                    {
                        if (allLevelContainerNodes != null)
                        {
                            foreach (ContainerNode item in allLevelContainerNodes)
                            {
                                retNodes.Add(item);
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
    }
}
