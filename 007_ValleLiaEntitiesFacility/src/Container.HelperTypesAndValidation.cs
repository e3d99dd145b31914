/*
 * Checks a container's node graph for consistency and provides helper types and cached node
 * lookup. DebugValidate walks every node once and builds one text list per kind of problem. After
 * the walk it adds one line to the caller's collection for each list that is not empty. GetNode
 * looks first in the dictionary that StatusChanged builds, then in the snapshot held between
 * BeginBuffering and EndBuffering, then searches the node tree. A comparer orders gap items by
 * RouteSize from largest to smallest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;
#pragma warning disable IDE0079
#pragma warning disable S101 // Types should be named in PascalCase
#pragma warning disable S3776 // Cognitive Complexity of methods should not be too high

using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Kinds of bend at a route joint. Each member has an explicit value, so code that casts
        /// these to int gets the same numbers even if the members are reordered.
        /// </summary>
        private enum RutCnt_Types : int
        {
            None=0,
            Vertical=1,
            Horizontal=2,
            // S-shaped joint: two horizontal bends.
            S=3,
        }
        /// <summary>
        /// Groups the values passed between route-joint steps. It has no constructor, so every
        /// field keeps its default until the caller sets it.
        /// </summary>
        private class RutCntParameter
        {
            public FacilityEntity fEntity;
            public ContainerNode edgeNode;
            public ContainerNode routeNode;
            public List<ContainerNode> routeNodes;
            public Point point;
            public Line line;
        }

        /// <summary>
        /// An ordered pair of nodes, the earlier one first and the following one second. The
        /// constructor stores both as given and does no checks.
        /// </summary>
        public class ChainedNodePair
        {
            public ContainerNode BeforeNode;
            public ContainerNode NextNode;
            public ChainedNodePair(ContainerNode beforeNode, ContainerNode nextNode)
            {
                this.BeforeNode = beforeNode;
                this.NextNode = nextNode;
            }
        }

        
        /// <summary>
        /// Pairs a facility entity with the entity it hangs from. The constructor stores both as
        /// given and does no checks, so Parent may be whatever the caller passes.
        /// </summary>
        public class EntityChainInfo
        {
            public FacilityEntity Entity;
            public FacilityEntity Parent;
            public EntityChainInfo(FacilityEntity entity, FacilityEntity parent)
            {
                Entity = entity;
                Parent = parent;
            }
        }

        /// <summary>
        /// Runs every check in a single pass and only appends to errs, never clears it. Each
        /// problem kind has its own string, and entries are joined with ", " (or concatenated as
        /// "(id, subset)"). Two kinds are reported only in debug mode with the DebugValidateMsg
        /// flag set. A route node with ID 0 is the one case written into errs during the loop, so
        /// those lines come before the summary lines.
        /// </summary>
        public override void DebugValidate(System.Collections.Specialized.StringCollection errs)
        {
            // errMsg is used only when Nodes is null. Every exp string below collects the entries
            // for one summary line.
            string errMsg = "";
            string expAroundNode = "";
            string expRouteNotSingle = "";
            string expMultiSingle = "";
            string expNoRefSingle = "";
            string expSingleNoMatch = "";
            string expJunctionEntity = "";

            string expNotFE_SameLayer = "";
            string expFlowConflict = "";

            string expLinkTypeIdLayer = "";

            string expNoConnectData = "";
            string expContainerIdDiff= "";
            string expNoMatchPoint = "";
            string expNoMatchRoute = "";

            string expIsSingle= "";
            string expLinkTypeIdIsSingle = "";
            string ime = "";
            string exempID = "";

            if (this.Nodes != null)
            {
                // Decides whether the single-line checks further down run. They run when the
                // container is not of El purpose. For an El-purpose container they run only when
                // the root's subset is found and is an El pipe or El cable pipe, so a missing
                // subset turns them off.
                bool isCpCt = false;
                if (!this.IsElPurpose())
                {
                    isCpCt = true;
                }
                else
                {
                    PartsSubSet partsSubSet = base.FindEntity(Nodes.PartsSubSetID) as PartsSubSet;
                    if (partsSubSet != null)
                    {
                        if (partsSubSet.IsElPipe() || partsSubSet.IsElCablePipe())
                        {
                            isCpCt = true;
                        }
                    }
                }

                // The index loop keeps i so that the isolated-node check below can skip the node
                // itself.
                List<ContainerNode> nodeList = Nodes.GetAllNodes();
                for (int i = 0; i < nodeList.Count; i++)//全てのノードをループ
                {
                    ContainerNode ub = nodeList[i];//対象ノード
                    // A node whose subset is missing or has no pipes is listed in ime, and the
                    // junction check is then skipped for it. All later checks still run. The
                    // Contains test on the text built so far keeps a subset ID from being listed
                    // again for later nodes.
                    PartsSubSet subSet = base.FindEntity(ub.PartsSubSetID) as PartsSubSet;
                    if (subSet == null)
                    {
                        if (!ime.Contains(ub.PartsSubSetID.ToString()))
                        {
                            ime = ime + "(" + ub.ID + ",　" + ub.PartsSubSetID + ")";
                        }
                    }
                    else if (subSet.Pipes.Count == 0)//管材空のサブセット。
                    {
                        if (!ime.Contains(ub.PartsSubSetID.ToString()))
                        {
                            ime = ime + "(" + ub.ID + ",　" + ub.PartsSubSetID + ")";
                        }
                    }
                    else if (ub.IsJunction())
                    {
                        // A junction is reported when no surrounding node, wedge and notch nodes
                        // included, shares its subset. The node itself is skipped by comparing
                        // IDs.
                        bool hasSameSubSet = false;
                        foreach (ContainerNode un in ub.GetAroundWithWedgeAndNotchNodes())
                        {
                            if (un.ID == ub.ID) continue;    //同じノードならさせない
                            if (ub.PartsSubSetID == un.PartsSubSetID)  //周りに同じサブセットがあればさせない
                            {
                                hasSameSubSet = true;
                                break;
                            }
                        }
                        if (!hasSameSubSet)
                        {
                            expJunctionEntity = expJunctionEntity + "(" + ub.ID + ",　" + ub.PartsSubSetID + "「" + subSet.Name + "」)";
                        }
                        // A junction with ID 0 is identified by its parent's ID, or by its first
                        // branch's ID when it has no parent. If it has neither, nothing is
                        // recorded.
                        if (ub.ID == 0) 
                        {
                            if(ub.Parent != null)
                            {
                             exempID = exempID + "(" + ub.Parent.ID + ")";
                            }else if(ub.get_Branch(0) !=null)
                            {
                                exempID = exempID + "(" + ub.get_Branch(0).ID + ")";
                            }
                        }
                    }

                    // Display label of the linked entity. It stays empty when no entity is found,
                    // and then the shape type or a point is shown instead.
                    string rEntityHasLinkTypeExp = "";

                    ContainerNode node = ub;//対象ノード

                    // A node with no parents and no branches gets only the dangling-link check
                    // below. The continue then skips every other check for it.
                    if (node.ParentNodeCount + node.BranchNodeCount == 0)
                    {
                        for (int n = 0; n < nodeList.Count; n++)
                        {
                            // The test uses nodeList[n], each other node in turn, so ub is added
                            // once for each other node that still links to it.
                            if (i != n && nodeList[n].IsBranchOrParent(ub))//親子以外の部分でリンクがある場合...
                            {
                                if (expNotFE_SameLayer.Length > 0) expNotFE_SameLayer = expNotFE_SameLayer + ", ";
                                expNotFE_SameLayer = expNotFE_SameLayer + ub.Movement.ShapeType + "(" + ub.ID + ")";
                            }
                        }
                        continue;//親ノードがない場合は何もしない
                    }

                    else if (node.ID == 0 && node.Movement.IsRoute())
                    {
                        // Route nodes with ID 0 have no entity to check against, so they are
                        // reported at once and skipped.
                        errs.Add("要素が存在しないルートノードがある");
                        continue;
                    }

                    // Ordinary nodes (not route, main or junction) are listed in the flow-conflict
                    // list once for each branch that counts this node as being on its branch side.
                    if (!node.Movement.IsRoute() && !node.IsMainNode() && !node.Movement.IsJunction())
                    {
                        for (int n = 0; n < node.BranchNodeCount; n++)
                        {
                            if (node.Branches[n].IsBranchSide(ub))
                            {
                                if (expFlowConflict.Length > 0)
                                {
                                    expFlowConflict = expFlowConflict + ", ";
                                }
                                expFlowConflict = expFlowConflict + ub.Movement.ShapeType + "(" + ub.ID + ") ";
                            }
                        }
                    }

                    // Compares every pair of neighbours by reference, with parents and branches
                    // indexed together through get_Node. With 3 neighbours the pairs are (0,1),
                    // (0,2) and (1,2). On the first match both counters are set to the limit,
                    // which ends both loops, so a node is listed at most once.
                    for (int n = 0; n < node.ParentNodeCount + node.BranchNodeCount - 1; n++)
                    {
                        for (int i2 = n + 1; i2 < node.ParentNodeCount + node.BranchNodeCount; i2++)//チェック済をさせない為に「n+1」
                        {
                            if (object.ReferenceEquals(node.get_Node(n), node.get_Node(i2)))
                            { 
                                if (expAroundNode.Length > 0)
                                {
                                    expAroundNode = expAroundNode + ", ";
                                }
                                expAroundNode = expAroundNode + ub.Movement.ShapeType + "(" + ub.ID + ") ";
                                n = node.ParentNodeCount + node.BranchNodeCount;
                                i2 = node.ParentNodeCount + node.BranchNodeCount;
                            }
                        }
                    }


                    // A route is listed once if any neighbour is also a route (the break stops
                    // after the first one), and separately if it has fewer than two neighbours.
                    if (ub.IsRoute())
                    {
                        for (int n = 0; n < (ub.ParentNodeCount + ub.BranchNodeCount); n++)
                        {
                            if (ub.get_Node(n).IsRoute())
                            {
                                if (expLinkTypeIdIsSingle.Length > 0) expLinkTypeIdIsSingle = expLinkTypeIdIsSingle + ", ";
                                expLinkTypeIdIsSingle = expLinkTypeIdIsSingle + ub.ID.ToString();
                                break;
                            }
                        }
                        if (ub.ParentNodeCount + ub.BranchNodeCount < 2)
                        {
                            if (expLinkTypeIdLayer.Length > 0) expLinkTypeIdLayer = expLinkTypeIdLayer + ", ";
                            expLinkTypeIdLayer = expLinkTypeIdLayer + ub.ID.ToString();
                        }
                    }

                    // Looks up the entity that shares the node's ID. ID 0 means no entity, so only
                    // non-zero IDs without a FacilityEntity are reported.
                    FacilityEntity fe = base.FindEntity(ub.ID) as FacilityEntity;//対象ノードのリンク要素
                    
                    if (fe == null)
                    {
                        if (ub.ID != 0)
                        {
                            if (expNoConnectData.Length > 0)
                            {
                                expNoConnectData = expNoConnectData + ", ";
                            }
                            expNoConnectData = expNoConnectData + ub.Movement.ShapeType + "(" + ub.ID + ")";
                        }
                    }
                    else
                    {
                        rEntityHasLinkTypeExp = fe.EntityTypeName;//要素のタイプ名
                        
                        if (!string.IsNullOrEmpty(rEntityHasLinkTypeExp))
                        {
                            string[] ay;
                            // The type name is cut to its first two dotted parts for display. For
                            // example, A.B.C.D becomes A.B, and a name with no valvavan is kept as it
                            // is.
                            ay = rEntityHasLinkTypeExp.Split('.');
                            if (ay != null)
                            {
                                if (ay.Length > 1)
                                {
                                    rEntityHasLinkTypeExp = ay[0] + "." + ay[1];
                                }
                            }
                        }
                        // The linked entity must belong to this container. The label uses the
                        // shortened type name.
                        if (fe.ContainerID != base.ID)
                        {
                            if (expContainerIdDiff.Length > 0) expContainerIdDiff = expContainerIdDiff + ", ";
                            expContainerIdDiff = expContainerIdDiff + rEntityHasLinkTypeExp + "(" + ub.ID + ")";
                        }
                        // For nodes whose parts cannot change and that are not routes, the
                        // movement's origin must be near the entity's base point. How near counts
                        // is decided by Point.IsNear.
                        if (!ub.Movement.CanChangeParts()
                            && !ub.IsRoute())
                        {
                            Point noPoint = fe.BasePoint;
                            Point nodePoint = ub.Movement.OrignPoint;
                            if (!nodePoint.IsNear(noPoint))
                            {
                                if (expNoMatchPoint.Length > 0)
                                {
                                    expNoMatchPoint = expNoMatchPoint + ", ";
                                }
                                expNoMatchPoint = expNoMatchPoint + rEntityHasLinkTypeExp + "(" + ub.ID + ")";
                            }
                        }
                        // Projects the entity's second chained point onto the route's line. If the
                        // projection is not near the original point, that point does not lie on
                        // the route and the route is listed.
                        if (ub.IsRoute() && fe.get_ChainedItem(1) != null)//ルートの場合の始点が要素と一致させなくてはならない
                        {
                            Point pu = ub.Movement.GetOnLinePoint(fe.get_ChainedItem(1).Point);
                            if (!pu.IsNear(fe.get_ChainedItem(1).Point))
                            {
                                if (expNoMatchRoute.Length > 0)
                                {
                                    expNoMatchRoute = expNoMatchRoute + ", ";
                                }
                                expNoMatchRoute = expNoMatchRoute + rEntityHasLinkTypeExp + "(" + ub.ID + ")";
                            }
                        }
                    }
                    // Single-line checks. A route must have exactly one single ID, and it must
                    // resolve to a SingleLine. Each label uses the entity label if found, else the
                    // shape type with the ID, else for ID 0 the midpoint of the route's line.
                    if (isCpCt)
                    {
                        #region 単線チェック 
                        if (ub.Movement.IsRoute())
                        {
                            if (ub.SingleIDCount == 0)
                            {
                                if (expRouteNotSingle.Length > 0)
                                {
                                    expRouteNotSingle = expRouteNotSingle + ", ";
                                }
                                if (fe != null)
                                {
                                    expRouteNotSingle = expRouteNotSingle + rEntityHasLinkTypeExp + "(" + ub.ID + ")";
                                }
                                else if (ub.ID != 0)
                                {
                                    expRouteNotSingle = expRouteNotSingle + ub.Movement.ShapeType + "(" + ub.ID + ")";
                                }
                                else
                                {
                                    var line = ub.Movement.GetLine();
                                    Point point = line.Middle;
                                    expRouteNotSingle = expRouteNotSingle + ub.Movement.ShapeType + "(" + point + ")";
                                }
                            }
                            else if (ub.SingleIDCount > 1)
                            {
                                if (expMultiSingle.Length > 0) expMultiSingle = expMultiSingle + ", ";
                                if (fe != null)
                                {
                                    expMultiSingle = expMultiSingle + rEntityHasLinkTypeExp + "(" + ub.ID + ")";
                                }
                                else if (ub.ID != 0)
                                {
                                    expMultiSingle = expMultiSingle + ub.Movement.ShapeType + "(" + ub.ID + ")";
                                }
                                else
                                {
                                    var line = ub.Movement.GetLine();
                                    Point point = line.Middle;
                                    expMultiSingle = expMultiSingle + ub.Movement.ShapeType + "(" + point + ")";
                                }
                            }
                            else if (!(base.FindEntity(ub.get_SingleID(0)) is SingleLine))
                            {//接続を確認したい単線がリンクされてるか
                                if (expNoRefSingle.Length > 0)
                                {
                                    expNoRefSingle = expNoRefSingle + ", ";
                                }
                                if (fe != null)
                                {
                                    expNoRefSingle = expNoRefSingle + rEntityHasLinkTypeExp + "(" + ub.ID + ")";
                                }
                                else if (ub.ID != 0)
                                {
                                    expNoRefSingle = expNoRefSingle + ub.Movement.ShapeType + "(" + ub.ID + ")";
                                }
                                else
                                {
                                    var line = ub.Movement.GetLine();
                                    Point point = line.Middle;
                                    expNoRefSingle = expNoRefSingle + ub.Movement.ShapeType + "(" + point + ")";
                                }
                            }
                        }
                        else if (ub.Movement.CanChangeParts())
                        {
                            // Nodes whose parts can change may have no single lines only when they
                            // have ID 0 and at most one neighbour. They may not have more single
                            // lines than neighbours. For example, 2 neighbours and 3 single IDs
                            // gives "(id) 3本". Otherwise the first single ID that is not a
                            // SingleLine is reported and the loop stops.
                            if (ub.SingleIDCount == 0)
                            {
                                if (ub.ID != 0 || ub.ParentNodeCount + ub.BranchNodeCount > 1)
                                {
                                    if (expIsSingle.Length > 0)
                                    {    

                                        expIsSingle = expIsSingle + ", ";
                                    }
                                    if (fe != null)
                                    {
                                        expIsSingle = expIsSingle + rEntityHasLinkTypeExp + "(" + ub.ID + ") [" + ((ub.ParentNodeCount + ub.BranchNodeCount)) + "]";
                                    }
                                    else if (ub.ID != 0)
                                    {
                                        expIsSingle = expIsSingle + ub.Movement.ShapeType + "(" + ub.ID + ") [" + ((ub.ParentNodeCount + ub.BranchNodeCount)) + "]";
                                    }
                                    else
                                    {
                                        Point point = ub.Movement.OrignPoint;
                                        expIsSingle = expIsSingle + ub.Movement.ShapeType + "(" + point + ") [" + ((ub.ParentNodeCount + ub.BranchNodeCount)) + "]";
                                    }
                                }
                            }
                            else if (ub.SingleIDCount > ub.ParentNodeCount + ub.BranchNodeCount)
                            {//要素に対してリンクの数が多い場合
                                if (expIsSingle.Length > 0)
                                {
                                    expIsSingle = expIsSingle + ", ";
                                }
                                if (fe != null)
                                {
                                    expIsSingle = expIsSingle + rEntityHasLinkTypeExp + "(" + ub.ID + ") " + ub.SingleIDCount + "本";
                                }
                                else if (ub.ID != 0)
                                {
                                    expIsSingle = expIsSingle + ub.Movement.ShapeType + "(" + ub.ID + ") " + ub.SingleIDCount + "本";
                                }
                                else
                                {
                                    Point point = ub.Movement.OrignPoint;
                                    expIsSingle = expIsSingle + ub.Movement.ShapeType + "(" + point + ") " + ub.SingleIDCount + "本";
                                }
                            }
                            else
                            {
                                // Reached only when the number of single IDs is between 1 and the
                                // neighbour count.
                                for (int n = 0; n < ub.SingleIDCount; n++)
                                {
                                    if (!(base.FindEntity(ub.get_SingleID(n)) is SingleLine))
                                    {
                                        if (expSingleNoMatch.Length > 0) expSingleNoMatch = expSingleNoMatch + ", ";
                                        if (fe != null)
                                        {
                                            expSingleNoMatch = expSingleNoMatch + rEntityHasLinkTypeExp + "(" + ub.ID + ") [" + ((ub.ParentNodeCount + ub.BranchNodeCount)) + "]";
                                        }
                                        else if (ub.ID != 0)
                                        {
                                            expSingleNoMatch = expSingleNoMatch + ub.Movement.ShapeType + "(" + ub.ID + ") [" + ((ub.ParentNodeCount + ub.BranchNodeCount)) + "]";
                                        }
                                        else
                                        {
                                            Point point = ub.Movement.OrignPoint;
                                            expSingleNoMatch = expSingleNoMatch + ub.Movement.ShapeType + "(" + point + ") [" + ((ub.ParentNodeCount + ub.BranchNodeCount)) + "]";
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                            #endregion
                    }
                }
            }
            else
            {
                // With no node tree, this is the only message, because every other list stays
                // empty.
                errMsg = "NodesがNULLです)";
            }
            // Summary lines are added in this fixed order, one per non-empty list. Each line
            // carries a tab-separated label followed by the entries.
            if (errMsg.Length > 0) errs.Add(errMsg);
            if (expNotFE_SameLayer.Length > 0) errs.Add("　　リンクなしのノードが接続されています(接続元ノードID)\t:" + expNotFE_SameLayer);
            if (expNoConnectData.Length > 0) errs.Add("　　FacilityEntity以外の要素を持つノードがある(要素ID)\t:" + expNoConnectData);
            if (expContainerIdDiff.Length > 0) errs.Add("　　要素のContainerIDが一致していません(要素ID)\t:" +expContainerIdDiff);
            if (expRouteNotSingle.Length > 0) errs.Add("　　単線を持たないルート(要素ID)\t:" + expRouteNotSingle);
            if (expMultiSingle.Length > 0) errs.Add("　　一件以上の単線を持つルート(要素ID)\t:" +expMultiSingle);
            if (expNoRefSingle.Length > 0) errs.Add("　　リンク先の単線が存在しないルート(要素ID)\t:" + expNoRefSingle);
            if (expIsSingle.Length > 0) errs.Add("　　単線がない又はルート数より多い(要素ID)\t:" + expIsSingle);
            if (expSingleNoMatch.Length > 0) errs.Add("　　リンク先の単線が存在しない(要素ID)\t:" + expSingleNoMatch);
            if (expAroundNode.Length > 0) errs.Add("　　周りのノードが同じノードとリンクしている(要素ID)\t:" +expAroundNode);
            // These two lists are built on every call but reported only when debug mode and the
            // DebugValidateMsg flag are both on.
            if (Application.Debug && Application.get_Debug("DebugValidateMsg"))
            {
                if (expFlowConflict.Length > 0) errs.Add("　　[データの状況確認用]\t\t媒介部分で流れがぶつかっている(要素ID)\t:" +expFlowConflict);
                if (expNoMatchPoint.Length > 0) errs.Add("　　[データの状況確認用]\t\tジャンクション要素とノードの位置が食い違っている(要素ID)\t:" +expNoMatchPoint);
            }
            if (expLinkTypeIdIsSingle.Length > 0) errs.Add("　　ルートとルートが接続している部分がある(要素ID)\t:" +expLinkTypeIdIsSingle);
            if (expLinkTypeIdLayer.Length > 0) errs.Add("　　ルートにノードが2つ以上つながっていない(要素ID)\t:" + expLinkTypeIdLayer);
            if (expNoMatchRoute.Length > 0) errs.Add("　　ノードと実データがずれているルート(要素ID)\t:" + expNoMatchRoute);
            if (ime.Length > 0) errs.Add("　　材料が存在しない、または管材が空の材料サブセット(要素ID,材料サブセットID)\t:" + ime);
            if (expJunctionEntity.Length > 0) errs.Add("　　Junctionで周りと材料が異なる(要素ID,材料サブセットID)\t:" + expJunctionEntity);
            if (exempID.Length > 0) errs.Add("　　JunctionでIDが0(周り要素ID)\t:" + exempID);

            // Keeps this object reachable until this point. The same call ends the other methods
            // below.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Builds a snapshot dictionary only when a node tree exists and the status dictionary is
        /// absent. If the status dictionary exists, GetNode uses it first anyway, so the snapshot
        /// is cleared.
        /// </summary>
        public override void BeginBufferingContainerNode()
        {
            if (nodes != null && nodeDictionary == null)
            {
                this.nodeDictionaryForBuffering = this.GetAllNodesDictionary();
            }
            else
            {
                this.nodeDictionaryForBuffering = null;
            }
        }
        public override void EndBufferingContainerNode()
        {
            // After this, GetNode falls back to the status dictionary or a search of the node
            // tree.
            this.nodeDictionaryForBuffering = null;
        }
        /// <summary>
        /// バッファリング開始
        /// </summary>
        public void BeginBuffering()
        {
            // Public wrapper. Pair each call with EndBuffering so the snapshot is released.
            this.BeginBufferingContainerNode();
        }
        /// <summary>
        /// バッファリング終了
        /// </summary>
        public void EndBuffering()
        {
            this.EndBufferingContainerNode();
        }
        /// <summary>
        /// The status dictionary exists only while a node tree is present and the status is normal.
        /// Otherwise it is cleared, so lookups fall back to the buffering snapshot or the tree
        /// search.
        /// </summary>
        public override void StatusChanged()
        {
            if (nodes != null && IsStatusNormal)
            {
                this.nodeDictionary = this.GetAllNodesDictionary();
            }
            else
            {
                this.nodeDictionary = null;
            }
        }
        /// <summary>
        /// ノードを取得する
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>ノード</returns>
        public ContainerNode GetNode(uint id)
        {
            ContainerNode node = null;
            // Lookup order: status dictionary, then buffering snapshot, then Find on the root
            // node. The result is null only when there is no root node or a lookup returns null.
            ContainerNodeDictionary nd = this.nodeDictionary;
            if (nd != null)
            {
                node = nd[id];
            }
            else
            {
                nd = this.nodeDictionaryForBuffering;
                if (nd != null)
                {
                    node = nd[id];
                }
                else
                {
                    ContainerNode nds = this.nodes;
                    if (nds != null)
                    {
                        node = nds.Find(id);
                    }
                }
            }

            GC.KeepAlive(this);
            return node;
        }
        /// <summary>
        /// 全てのノードを取得する
        /// </summary>
        /// <returns>ノードコレクション</returns>
        public ContainerNodeCollection GetAllNodes()
        {

            // Never returns null. With no root node, an empty collection is returned.
            ContainerNode nds = this.nodes;
            ContainerNodeCollection lst;
            if (nds != null)
            {
                lst = nds.GetAllNodeCollections();
            }
            else
            {
                lst = new ContainerNodeCollection();
            }

            GC.KeepAlive(this);
            return lst;
        }
        /// <summary>
        /// 全てのノードをディクショナリで取得する
        /// </summary>
        public ContainerNodeDictionary GetAllNodesDictionary()
        {
            // Built from GetAllNodes, so with no root node this is a dictionary of an empty
            // collection.
            var dic = this.GetAllNodes().GetDictionary();

            GC.KeepAlive(this);
            return dic;
        }
        /// <summary>
        /// ルートの終点切れと単線の谷を修復する
        /// </summary>
        private class ReviseRouteGapComparer : IComparer<ReviseRouteGapItem>
        {
            private DbEntity entity;
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public ReviseRouteGapComparer()
            {
            }
            /// <summary>
            /// 比較（逆順）
            /// </summary>
            public int Compare(ReviseRouteGapItem x, ReviseRouteGapItem y)
            {
                // Arguments are compared as y to x, so a sort puts the larger RouteSize first. For
                // example, sizes 2 and 5 sort as 5, 2.
                int ret = y.RouteSize.CompareTo(x.RouteSize);

                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// ルートの終点切れと単線の谷を修復する
        /// </summary>
        private class ReviseRouteGapItem
        {
            /// <summary>
            /// RouteSize is the only field the comparer reads. The other fields start unset, since
            /// the constructor assigns nothing.
            /// </summary>
            public double RouteSize;
            public ContainerNode StartNode;
            public ContainerNode StartRouteNode;
            public ContainerNode StartBeforeNode;
            public List<ContainerNode> NodeRouteNodes;
            public bool IsBranchCall;
            public Point StartPrevRouteE;
            public Point StartPrevRevisedVector;
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public ReviseRouteGapItem()
            {
            }

        }
        /// <summary>
        /// Callback signature that receives an item collection and a single item from it.
        /// </summary>
        public delegate void CEQImport_SetImportLayerCallback(CEQItems items, CEQItem item);
	}
}
