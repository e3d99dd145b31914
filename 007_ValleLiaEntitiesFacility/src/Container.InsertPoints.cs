/*
 * Works out insertion points along the duct route held in a container's node tree. The public
 * GetInsertPoints walks the tree breadth-first from its root. It cuts the tree into straight runs
 * of nodes at junctions, wedge nodes, branching nodes and nodes whose entity is missing from the
 * table, then hands each run to the private overload. That overload turns a run into distances
 * along its base direction, split into segments between wedge branch nodes, and maps them to
 * points, optionally doubled either side of the duct centre line. When the base is reversed, it
 * recurses in check mode into branch runs, taken from the shared list of all runs, to shift the
 * spacing of each segment.
 */
namespace ValleLia.Entities.Facility
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 部材のコンテナ
    /// ノード(ツリー構造)を内部に保持する
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region メソッド

        /// <summary>
        /// 経路および横引きダクトの配置点配列を作成する
        /// </summary>
        /// <param name="entities">エンティティテーブル</param>
        /// <param name="nodes">ノードリスト</param>
        /// <param name="insertSettings">配置設定</param>
        /// <param name="allLineNodes">全直線ノードリスト</param>
        /// <param name="checkMode">確認モード</param>
        /// <returns>配置点配列</returns>
        private PointArray GetInsertPoints(DbEntities entities,
                                 List<ContainerNode> nodes,
                                 InsertCreateSettings insertSettings,
                                 List<List<ContainerNode>> allLineNodes,
                                 bool checkMode)
        {
            string debugInfo = string.Empty;

            // 端部"→"から配置点を作成する。
            // 座標値は本部材の中心(中日)とし、特例に中日中央部配置とした場合配置割付計算後に本体の長さを半分にして配置割付を計算する
            if (!insertSettings.IsBaseReverse)
            {
                //  リスト逆順
                List<ContainerNode> copyNodes = new List<ContainerNode>();
                // The reversal works on a copy, so the caller's run list, which is also an element
                // of allLineNodes, keeps its order for later searches and calls.
                copyNodes.AddRange(nodes);
                copyNodes.Reverse();
                nodes = copyNodes;
            }

            ChainedItem startItem = null;
            ChainedItem endItem = null;
            Point firstPoint = new Point();
            Point endPoint = new Point();
            // Fills the start and end chained items and the run's two edge points. The direction
            // flag is passed so the helper sees the run in the order chosen above.
            GetEdgeRouteChainedItem(entities, nodes, insertSettings.IsBaseReverse, ref startItem, ref endItem, ref firstPoint, ref endPoint);
            // If either end item is not found, the run gets no points and null is returned at the
            // end.
            if (startItem != null && endItem != null)
            {
                // 配置タイプ取得
                InsertTarget target = GetInsertTarget(startItem.Size, nodes);
                debugInfo = "Target=";
                Message.Debug("インサート", debugInfo + target.ToString());
                // With flexible duct use switched off, runs of this target type produce no points.
                if (!insertSettings.IsUseFlexibleDuct && target == InsertTarget.FlowControlDeviceForChipreader)
                {
                    // KeepAlive keeps this instance reachable up to each return.
                    GC.KeepAlive(this);
                    return null;
                }

                double dist = default(double);
                Point point1 = new Point();
                Point point2 = new Point();
                // 基点時歯抜け処理
                if (InsertCreateSettings.IsBaseCenterPoint(target))
                {
                    point1 = firstPoint;
                    point2 = endPoint;
                }
                else
                {
                    point1 = startItem.Point;
                    point2 = endItem.Point;
                }

                //  間隔取得
                double interval = insertSettings[target].Pitch;

                // 基点ベクトル
                Point basePoint = -startItem.Vector.UnitVectorXY();

                // 基点間の距離
                double length = (point2 - point1).ComponentsOfVector(basePoint);

                // 始点配置点から配置するための間隔
                if (startItem.ConnectEnd == true)
                {
                    // A run end that is a connection end keeps EdgeDistance from its first point;
                    // any other end keeps JointDistance. The same rule picks distance2 for the far
                    // end.
                    dist = insertSettings[target].EdgeDistance;
                }
                else
                {
                    dist = insertSettings[target].JointDistance;
                }

                // 終点配置点から配置するための距離
                double distance2;
                if (endItem.ConnectEnd == true)
                {
                    distance2 = insertSettings[target].EdgeDistance;
                }
                else
                {
                    distance2 = insertSettings[target].JointDistance;
                }

                //「経路に対して隠ぺい部(か所まで)、中日中央部配置」対応を行う
                //このプロジェクトは全て中日が基点
                //始端側隠ぺい部の設定から計算
                double startOffsetLength = 0.0;
                // Check mode skips the concealed length, so recursive calls made only to find a
                // branch run's first point stay on the bare spacing.
                if (!checkMode)
                {
                    startOffsetLength = GetInsertHideAreaLength(entities, nodes, insertSettings, interval, allLineNodes);
                }

                List<double> list = null;
                ContainerNodeCollection expandBranch = new ContainerNodeCollection();
                //  端部ｼﾝｸﾞﾙ配置分枝部要素が存在する場合
                Dictionary<double, ContainerNode> dic = new Dictionary<double, ContainerNode>();
                // Collects wedge nodes hanging off route nodes, keyed by how far their origin lies
                // from point1 along the base direction. Two wedges at the same distance share a
                // key, so the later one overwrites the earlier in dic, but both stay in
                // expandBranch.
                foreach (ContainerNode item in nodes)
                {
                    if (item.IsRoute() == false)
                        continue;
                    if (item.HaveWedgeNode())
                    {
                        int i = 0;
                        // The loop visits every parent and branch slot of the node through
                        // get_Node.
                        for (i = 0; i < item.ParentNodeCount + item.BranchNodeCount; i++)
                        {
                            if (item.get_Node(i).IsWedgeNode() && item.IsWedgeParentRouteNode(item.get_Node(i)))
                            {
                                expandBranch.Add(item.get_Node(i));
                                var wedgePoint = item.get_Node(i).Movement.OrignPoint - point1;
                                //  楔部要素の始点位置を変位ベクトルで求めて終点位置までの距離を増分に加える
                                var dis = wedgePoint.ComponentsOfVector(basePoint);
                                dic[dis] = item.get_Node(i);
                            }
                        }
                    }
                }

                // 基点毎の移動距離設定
                if (InsertCreateSettings.IsBaseCenterPoint(target))
                {
                    List<double> distlist = new List<double>();
                    foreach (double ddd in dic.Keys)
                    {
                        distlist.Add(ddd);
                    }
                    if (distlist.Count > 0)
                    {
                        // Sorted ascending so the loop below can walk back from the far end,
                        // taking the last wedge first.
                        distlist.Sort();
                        list = new List<double>();

                        double endPos;
                        endPos = length;
                        double dr = 0.0;

                        // The loop runs Count+1 times: one segment from each wedge to the end left
                        // after it, then a final pass at i = -1 from the run start to the first
                        // wedge. For wedges at 2000 and 5000 with length 8000, segments are
                        // 5000+JD..8000, 2000+JD..5000 and dist..2000.
                        for (int i = distlist.Count - 1; i >= -1; i--)
                        {
                            //  終端側
                            var distance = 0.0;
                            //  終端の場合
                            if (i == distlist.Count - 1)
                            {
                                distance = distance2;
                                // The concealed length lies at the far end, which only this
                                // first segment reaches, as in the branch below.
                                dr = startOffsetLength;
                            }
                            else
                            {
                                // Segments that end at a wedge keep JointDistance from it instead
                                // of the run's far-end distance.
                                distance = insertSettings[target].JointDistance;
                            }
                            var startPos = 0.0;
                            if (i >= 0)
                            {
                                startPos = distlist[i] + insertSettings[target].JointDistance;
                            }
                            else
                            {
                                startPos = dist;
                            }

                            // dr carries what the previous segment passed on. It is cleared right
                            // after the call, so it reaches one segment only.
                            List<double> jointList = GetInsertDistanceList(endPos, startPos, distance, interval, insertSettings[target].EdgeDistance, dr);
                            dr = 0.0;
                            if (jointList != null && jointList.Count > 0)
                            {
                                if (i >= 0)
                                {
                                    // Carry to the next segment: the pitch minus the gap from the
                                    // wedge to this segment's first returned distance. With pitch
                                    // 1000, a wedge at 3000 and a first distance of 3600, dr
                                    // becomes 400.
                                    dr = (interval - (jointList[0] - distlist[i]));
                                }
                                list.AddRange(jointList);
                            }
                            // When not reversed, the branch runs are not consulted. The next
                            // segment just ends at this wedge.
                            if (!insertSettings.IsBaseReverse)
                            {
                                if (i >= 0)
                                {
                                    endPos = distlist[i];
                                }
                                else
                                {
                                    dr = startOffsetLength;
                                }
                                continue;
                            }
                            //    隠蔽部ﾃﾞｰﾀは基点から@の前方にあるのでi個目を見つけてその次の@距離(@+JDだった場合)から
                            if (i < 0)
                            {
                                dr = startOffsetLength;
                            }
                            else
                            {
                                // distlist was built from dic's keys, so this lookup finds the
                                // wedge. Its expanded origin and branch route node decide the
                                // carry.
                                if (dic.ContainsKey(distlist[i]))
                                {
                                    ContainerNode referenceNode = null;
                                    var wedgePoint = GetExpandOrignPoint(dic[distlist[i]]);

                                    //  分枝ﾙｰﾄを探して設定
                                    referenceNode = dic[distlist[i]].GetWedgeBranchRouteNode();
                                    if (referenceNode != null)
                                    {
                                        foreach (var eachlines in allLineNodes)
                                        {
                                            if (eachlines.Contains(referenceNode))
                                            {
                                                //  経由必要
                                                var getpointResult = GetInsertPoints(entities, eachlines, insertSettings, allLineNodes, true);
                                                if (getpointResult != null && getpointResult.Count > 0)
                                                {
                                                    //  始点
                                                    Point pp = getpointResult[0];
                                                    //  距離を増分に加える
                                                    var intv = interval - wedgePoint.DistanceXY(pp);
                                                    if (intv > dr)
                                                        dr = intv;
                                                }
                                                // Only the first run that contains the reference
                                                // node is used.
                                                break;
                                            }
                                        }
                                    }
                                }
                                // The next segment ends at this wedge.
                                endPos = distlist[i];
                            }
                        }
                    }
                    else
                    {
                        // Without wedges, the whole length is one segment.
                        list = GetInsertDistanceList(length, dist, distance2, interval, insertSettings[target].EdgeDistance, startOffsetLength);
                    }
                }
                else
                {
                    var toEndPoint = endPoint - endItem.Point;
                    // For other targets, the concealed length is shortened by how far the far edge
                    // point lies beyond the end item along the base direction, and it never drops
                    // below zero. A concealed length of 500 with the edge point 200 further on
                    // leaves 300.
                    startOffsetLength = startOffsetLength - toEndPoint.ComponentsOfVector(basePoint);
                    if (startOffsetLength < 0.0)
                    {
                        startOffsetLength = 0.0;
                    }
                    if (expandBranch.Count > 0)
                    {
                        list = new List<double>();
                        double dr = 0.0;

                        // 基点の各楔部要素から終点までの距離を算出する
                        // 基点から終点までの分枝データの始点位置を取得する
                        ScalarRanges wranges = GetWedgeScalarRanges(expandBranch, point1, basePoint, length);

                        // Ranges are walked from last to first, and each gives one segment from
                        // its Min to its Max.
                        for (int i = wranges.Count - 1; i >= 0; i--)
                        {
                            // 基点から終点までの分枝データのうちの楔付加要素の始点位置を取得する
                            var wedgeRange = wranges[i];

                            //  始端側
                            var startPos = wedgeRange.Min;

                            // Only a first range starting at exactly 0 keeps the run's start
                            // distance; any other range starts JointDistance past its Min.
                            if (i == 0 && startPos == 0.0)
                            {
                                startPos = dist;
                            }
                            else
                            {
                                startPos = insertSettings[target].JointDistance + startPos;
                            }

                            //  終点側からの配置距離
                            var endDist = 0.0;
                            var l = wranges[i];
                            // Only a last range whose Max equals the full length takes the far-end
                            // distance and the concealed length; the match is an exact
                            // floating-point comparison.
                            if (i == wranges.Count - 1 && l.Max == length)
                            {
                                endDist = distance2;
                                dr = startOffsetLength;
                            }
                            else
                            {
                                endDist = insertSettings[target].JointDistance;
                            }

                            // dr is cleared after use, so each carry reaches one segment only.
                            List<double> jointList = GetInsertDistanceList(wranges[i].Max, startPos, endDist, interval, insertSettings[target].EdgeDistance, dr);
                            dr = 0.0;
                            if (jointList != null && jointList.Count > 0)
                            {
                                list.AddRange(jointList);
                                if (i > 0)
                                {
                                    // Carry into the previous range: the pitch minus the gap from
                                    // that range's Max to this segment's first distance.
                                    dr = (interval - (jointList[0] - wranges[i - 1].Max));
                                }
                            }
                            // Branch runs are consulted only when the base is reversed and a
                            // previous range exists, since the carry reads wranges[i - 1].
                            if (i <= 0 || !insertSettings.IsBaseReverse)
                            {
                                continue;
                            }
                            //  分枝部で「中日中央部」かつ「始端"←"」においてl+,JR=が動く。隠蔽は同じ（1づれるため）
                            //  始端配置間隔設定から@距離前後のを拾って差を計算かつ範囲判定
                            foreach (var t in dic.Keys)
                            {
                                // Wedges are kept only between the previous range's Max and this
                                // range's Min. For the last two ranges, the upper limit is the
                                // whole length.
                                if (i < wranges.Count - 2)
                                {
                                    if (t < wranges[i - 1].Max || t > wranges[i].Min)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (t < wranges[i - 1].Max || t > length)
                                    {
                                        continue;
                                    }
                                }
                                //  楔付加要素の基点からの距離が以前に進めた分を加算する
                                var wedgePoint = GetExpandOrignPoint(dic[t]);

                                //  分枝ﾙｰﾄを探して設定
                                ContainerNode referenceNode = dic[t].GetWedgeBranchRouteNode();
                                if (referenceNode != null)
                                {
                                    foreach (var eachlines in allLineNodes)
                                    {
                                        if (eachlines.Contains(referenceNode))
                                        {
                                            //  経由必要
                                            var getpointResult = GetInsertPoints(entities, eachlines, insertSettings, allLineNodes, true);
                                            if (getpointResult != null && getpointResult.Count > 0)
                                            {
                                                //  始点
                                                Point pp = getpointResult[0];
                                                //  距離を増分に加える
                                                var toPoint = wedgePoint - point1;
                                                // The carry also counts how far the wedge lies past
                                                // the previous range's Max. With pitch 1000, the
                                                // branch point 200 from the wedge, the wedge 2600
                                                // along and a previous Max of 2500, the candidate is
                                                // 1000 - (200 + 100) = 700, and the largest
                                                // candidate wins.
                                                var intv = interval - (wedgePoint.DistanceXY(pp) + toPoint.ComponentsOfVector(basePoint) - wranges[i - 1].Max);
                                                if (intv > dr)
                                                    dr = intv;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        list = GetInsertDistanceList(length, dist, distance2, interval, insertSettings[target].EdgeDistance, startOffsetLength);
                    }
                }
                // A run whose segments give no distances produces null, which the caller skips.
                if (list == null || list.Count == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // 始端から基点ベクトルに対して各移動量が進んだ位置に点を配置する
                list.Sort();
                PointArray pointArray = new PointArray();
                foreach (double dd in list)
                {
                    // Each point lies dd along the base direction from point1.
                    Point vec = basePoint * dd;
                    Point point = point1 + vec;

                    pointArray.Add(point);
                }

                // 経路データの配置点がダクトのセンター上以外にある場合中心線上に配置
                // （二つ（上下左右）の配置中心線上になるようそれぞれの半分の配置設定の幅をずらす）
                if (!checkMode)
                {
                    // For targets not placed on a single line, every point is replaced by a pair
                    // either side of the centre line.
                    if (!insertSettings.IsSingleLinePos(target))
                    {
                        var setting = insertSettings[target];
                        // 基点ベクトルに垂直なベクトル
                        Point verticalPoint = basePoint.Vertical();

                        double dd;
                        // Half of the duct dimension across the run is taken: height when the size
                        // is swapped, otherwise width.
                        if (startItem.IsSizeSwap(startItem))
                        {
                            dd = startItem.Size.Height * 0.5;
                        }
                        else
                        {
                            dd = startItem.Size.Width * 0.5;
                        }
                        // 中心から垂直方向にずらす量
                        double d = setting.Offset + dd;
                        PointArray list1 = new PointArray();
                        foreach (Point item in pointArray)
                        {
                            Point toppos = verticalPoint * d;
                            Point top = item + toppos;

                            // Each pair is added with the perpendicular side first and the
                            // opposite side second, so the result holds twice as many points.
                            list1.Add(top);

                            Point topBottomPos = verticalPoint * d;
                            Point bottom = item - topBottomPos;

                            list1.Add(bottom);
                        }

                        // The doubled points are copied into pointArray, which is what is
                        // returned.
                        pointArray.Copy(list1);
                    }
                }

                GC.KeepAlive(this);
                return pointArray;
            }

            GC.KeepAlive(this);
            return null;
        }
        #endregion

        #region 挿入
        /// <summary>
        /// 配置点を取得する
        /// </summary>
        /// <param name="entities">エンティティテーブル</param>
        /// <param name="insertSettings">配置設定</param>
        /// <param name="basePoints">参照用配置点配列</param>
        /// <returns>配置点配列</returns>
        public PointArray GetInsertPoints(DbEntities entities, InsertCreateSettings insertSettings, PointArray basePoints)
        {
            // Stays empty when the root node has no branches. The caller's basePoints receives the
            // first point of every run that produced points.
            PointArray pointArray = new PointArray();

            // キューを作る
            ContainerNodeCollection refNodeList = new ContainerNodeCollection();
            Queue<ContainerNode> nodeQueue = new Queue<ContainerNode>();
            Queue<ContainerNode> refNodeQueue = new Queue<ContainerNode>();

            //  基点ﾉｰﾄﾞを保持する
            ContainerNode accessNode = this.Nodes;
            if (accessNode.Parent != null)
            {
                while (!refNodeList.Contains(accessNode))
                {
                    refNodeList.Add(accessNode);
                    accessNode = accessNode.Parent;
                    if (accessNode.Parent == null)
                    {
                        break;
                    }
                }
            }
            // The root is the reference node for the first run, so that run heads away from it.
            ContainerNode refNode = accessNode;

            // ダクトは分岐持ち
            if (accessNode.BranchNodeCount > 0)
            {
                // Branch 0 is walked straight away; the other branches wait in the queue with the
                // root as their reference node. nodeQueue and refNodeQueue are kept in step, so
                // each dequeue takes a start node and the node it was reached from.
                for (int i = 1; i < accessNode.BranchNodeCount; i++)
                {
                    nodeQueue.Enqueue(accessNode.get_Branch(i));
                    refNodeQueue.Enqueue(accessNode);
                }

                accessNode = accessNode.get_Branch(0);
                // From here on, refNodeList marks visited nodes for the whole walk.
                refNodeList.Clear();

                List<List<ContainerNode>> connectedLines = new List<List<ContainerNode>>();
                // Each pass follows one chain of main-road nodes from the current start, then
                // takes the next queued start.
                while (accessNode != null)
                {
                    if (!refNodeList.Contains(accessNode))
                    {
                        List<ContainerNode> nodelist = new List<ContainerNode>();

                        while (accessNode != null)
                        {
                            //  分岐要素を除外するためにﾉｰﾄﾞの取得要素が分岐要素の場合はnull
                            ContainerNode connectNode = accessNode.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(refNode, true);
                            byte cc;
                            // A node whose ID is not 0 and is missing from the entity table is
                            // flagged; a node with ID 0 is never flagged.
                            if (accessNode.ID != 0 && !entities.Contains(accessNode.ID))
                                cc = 1;
                            else
                                cc = 0;

                            // Once a run has nodes, any of these closes it: a missing entity; a
                            // non-route node that is neither a chip nor movable on the route and
                            // has a non-zero ID; a junction; a visited node; no next node; or a
                            // wedge next node. The closing node becomes the run's last element,
                            // and the next run starts after it.
                            if (nodelist.Count > 0 && (
                                cc == 1 ||
                                (accessNode.IsRoute() == false && accessNode.Movement.IsChip() == false && accessNode.Movement.CanMoveOnRoute() == false && accessNode.ID != 0) ||
                                accessNode.IsJunction() ||
                                refNodeList.Contains(accessNode) ||
                                connectNode == null ||
                                connectNode.IsWedgeNode()))
                            {
                                nodelist.Add(accessNode);
                                connectedLines.Add(nodelist);
                                nodelist = new List<ContainerNode>();
                            }
                            else
                            {
                                //  探索済みの場合は抜ける（シーケンシャルな経路の為終端と思われる）
                                if (refNodeList.Contains(accessNode))
                                {
                                    // A visited node reached while the run is empty ends this
                                    // chain, so shared stretches are not walked twice.
                                    break;
                                }
                                // Flagged nodes are not added as a run's first node, but the walk
                                // still passes through them.
                                if (cc != 1)
                                {
                                    // リストに保存
                                    nodelist.Add(accessNode);
                                    refNodeList.Add(accessNode); // アクセス済として保存

                                    // Reached only with an empty run, so a node with no next node
                                    // forms a run of its own.
                                    if (connectNode == null)
                                    {
                                        connectedLines.Add(nodelist);
                                        nodelist = new List<ContainerNode>();
                                    }
                                }
                            }

                            //    ここから分岐（3方以上未接続枝が存在するところを分岐もしくは接続点として認識・処理）
                            //    分岐先をキューイングする
                            if (accessNode.ParentNodeCount + accessNode.BranchNodeCount > 2 || accessNode.HaveWedgeNode())
                            {
                                // Nodes with more than two neighbours, or with a wedge node, queue
                                // every neighbour except the one walked from and the next one,
                                // using this node as their reference. Visited neighbours may be
                                // queued, but the visited check skips them once dequeued.
                                for (int i = 0; i < accessNode.ParentNodeCount + accessNode.BranchNodeCount; i++)
                                {
                                    if (!object.ReferenceEquals(accessNode.get_Node(i), refNode) &&
                                        !object.ReferenceEquals(accessNode.get_Node(i), connectNode))
                                    {
                                        nodeQueue.Enqueue(accessNode.get_Node(i));
                                        refNodeQueue.Enqueue(accessNode);
                                    }
                                }
                            }

                            // Marked here as well, so closing nodes and flagged nodes also count
                            // as visited.
                            refNodeList.Add(accessNode); // アクセス済として保存

                            // パス構築
                            refNode = accessNode;
                            accessNode = connectNode;
                        }
                    }

                    // キューの長さチェック
                    if (nodeQueue.Count <= 0)
                    {
                        // The walk ends when no queued start remains.
                        break;
                    }

                    accessNode = nodeQueue.Dequeue();
                    refNode = refNodeQueue.Dequeue();
                }

                foreach (List<ContainerNode> item in connectedLines)
                {
                    //全直線ノードで構成される分岐線毎に
                    PointArray result = GetInsertPoints(entities, item, insertSettings, connectedLines, false);

                    if (result != null && result.Count > 0)
                    {
                        pointArray.Add(result);

                        // 参照用配列保存
                        basePoints.Add(result[0]);
                    }
                }

                GC.KeepAlive(this);
                return pointArray;
            }
            GC.KeepAlive(this);
            return pointArray;
        }
        #endregion
    }
}
