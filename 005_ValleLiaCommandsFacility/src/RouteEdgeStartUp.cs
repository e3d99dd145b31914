/*
 * Raises the free end of a picked pipe route vertically to a destination height and attaches a
 * destination to the new riser. OnInitialize loads a private copy of the destination settings and
 * docks the panel that supplies the destination and height. Each Enter runs a fixed sequence:
 * SetStartUpEntities collects the picked pipes and their pick points, and RouteEdgeStartUpEntities
 * chooses one route end per pipe and removes parts connected there. It then builds a two-point
 * path from that end up to the panel height plus the floor level and asks the container to create
 * the riser. After that, updates are flushed, the two recalculations run and the selection is
 * cleared. Back undoes flushed steps one at a time and ends the command once none remain.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.Windows.Forms;

using ValleLia;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管端部立ち上げコマンド
    /// </summary>
    public class RouteEdgeStartUp : Command
    {
        /// <summary>
        /// Selection handed over in OnInitialize; it is cleared on start, on end, on mode change
        /// and after each Enter, so every Enter works only on the latest pick.
        /// </summary>
        private SelectEntity selectEntity = null;
        /// <summary>
        /// Pipes gathered by SetStartUpEntities and rebuilt on each Enter; kept index-aligned with
        /// selectPaperPointArr.
        /// </summary>
        private DbEntities entities = null;
        /// <summary>
        /// Paper-space pick points, one per entry added to entities and in the same order, so
        /// RouteEdgeStartUpEntities can find a pipe's pick point by its position.
        /// </summary>
        private PointArray selectPaperPointArr = null;
        /// <summary>
        /// Starts as a fresh Viewport and is replaced in OnEnter by the first selected item's
        /// viewport when it has one; every RouteEdgeItem uses it for model and paper conversion.
        /// </summary>
        private Viewport viewport = null;

        /// <summary>
        /// Private copy of the application destination settings with joint names exchanged; it
        /// stays null when the option flag is off, and OnEnter then ends the command.
        /// </summary>
        private DestinationSettings destinationSettings = null;

        /// <summary>
        /// Docked panel that supplies the destination height and the selected destination value.
        /// </summary>
        private RouteEdgeStartUpPanel panel = null;
        /// <summary>
        /// Shown when no destination settings exist, or when at least one pipe in a run had no
        /// usable destination.
        /// </summary>
        private string noDestinationErrorMessage = "行き先設定がありません。端部の立ち上げコマンドを使用するには､[設定]-[ポリ管]-[行き先]に情報を追加してください。";

        #region RouteEdgeItemクラス
        /// <summary>
        /// One candidate route end: its node, its point in model space, the end number (1 for the
        /// first pass point, 2 for the last, 0 when unset) and whether it lies on a vertical run.
        /// </summary>
        private class RouteEdgeItem
        {
            public uint ID = 0;
            public ContainerNode Node = new ContainerNode();
            public Point Point = Point.Empty;
            public short No = 0;
            public Viewport Viewport = new Viewport();
            public bool IsVertical = false;

            /// <summary>
            /// 紙座標
            /// </summary>
            public Point PaperPoint
            {
                // Converts the stored model point to paper space; without a viewport the model
                // point is returned unchanged.
                get
                {
                    Viewport viewport = this.Viewport;
                    if (viewport != null)
                    {
                        Point point = viewport.PointToPaper(this.Point);
                        return point;
                    }
                    return this.Point;
                }
                // Inverse of the getter, so a paper point assigned here is stored as a model point
                // and reads back through the same viewport.
                set
                {
                    Viewport viewport = this.Viewport;
                    if (viewport != null)
                    {
                        Point point = viewport.PointToModel(value);
                        this.Point = point;
                    }
                    else
                    {
                        this.Point = value;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RouteEdgeStartUp()
        {
        }

        /// <summary>
        /// The command is always listed, but it is disabled while a selection already exists when
        /// it is invoked.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = true;
            if (selectEntity.Count > 0)
            {
                status.Enabled = false;
            }
        }
        /// <summary>
        /// Fails before the selection or panel is touched when destination settings cannot be
        /// loaded, so nothing needs undoing.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.EnterByObjectStart = false;
            if(!this.LoadDestinationSetting())
            {
                return false;
            }
            this.selectEntity = selectEntity;
            // Starts from an empty selection in single mode; a single picked SingleLine can still
            // expand to several pipes in SetStartUpEntities.
            this.selectEntity.Clear();
            this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.Single;
            this.panel = new RouteEdgeStartUpPanel();
            this.panel.DestinationSettings = this.destinationSettings;
            this.AddPanel(this.panel, PanelType.Docked);
            // Placeholder only; OnEnter swaps in the picked item's viewport.
            this.viewport = new Viewport();
            return true;
        }
        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
            {
                // Enabled only when the application's debug flag with that name is set.
                this.RubberColorInRubberEntities = true;
            }
            this.OperationMessage = "端部を立ち上げる配管を選択します";
            this.SelectItem = this.selectEntity;
        }
        /// <summary>
        /// The null check matters because OnInitialize can return before selectEntity is assigned.
        /// </summary>
        public override void OnEnd()
        {
            SelectEntity selectEntity = this.selectEntity;
            if (selectEntity != null)
            {
                selectEntity.Clear();
            }
            GC.KeepAlive(this);
        }
        public override void OnModeChanged()
        {
            this.selectEntity.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The order matters: entities are collected, containers are edited, then updates are
        /// flushed before the two recalculations, so the recalculations see the new risers. Enter
        /// with no pick or no settings ends the command.
        /// </summary>
        public override void OnEnter()
        {
            if(this.selectEntity.Count > 0 && this.destinationSettings != null && this.destinationSettings.Count > 0)
            {
                // Keeps the previous viewport when the pick has none.
                if(this.selectEntity[0].Viewport != null)
                {
                    this.viewport = this.selectEntity[0].Viewport;
                }
                // Rebuilds entities and pick points from the current selection before any
                // container is changed.
                this.SetStartUpEntities(this.selectEntity);
                this.RouteEdgeStartUpEntities();
                this.FlushUpdateEntities();
                this.Calc_UpdateLiftingHeight();
                this.Calc_UpdateStaticPressure();
                this.selectEntity.Clear();
            }
            else
            {
                this.CommandEnd();
            }
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Each successful Enter flushes once, so Back steps back through those flushes before it
        /// ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel is built around the docked panel, so both show the same choices.
            RouteEdgeStartUpContextPanel wPanel = new RouteEdgeStartUpContextPanel(this.panel);
            contextForm.Panel = wPanel;
            GC.KeepAlive(this);
        }
        public override bool OnSelectingEntity(DbEntity entity)
        {
            bool ret = IsSelectableEntity(entity);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// A new pick discards any updates still pending from the previous one.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            this.CancelUpdateEntities();
        }
        /// <summary>
        /// Reloads destination settings after the options change; if none remain the command ends,
        /// otherwise the panel receives the new copy and resets its choice.
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            if(!this.LoadDestinationSetting())
            {
                this.CommandEnd();
            }
            else
            {
                this.panel.DestinationSettings = this.destinationSettings;
                this.panel.ResetDestinationSetting();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns true without touching destinationSettings when the option flag is off. With the
        /// flag on it copies the application settings first, so ExchangeName never changes the
        /// shared instance, and it fails with the error message when the result is empty.
        /// </summary>
        private bool LoadDestinationSetting()
        {
            bool ret = true;
            if (Application.Info.PolykanOption)
            {
                this.destinationSettings = new DestinationSettings();
                this.destinationSettings.Copy(Application.DestinationSettings);
                ExchangeNameSettings joint = new ExchangeNameSettings();
                joint.LoadJoint(this.DocumentSettings);
                this.destinationSettings.ExchangeName(joint);
                if (this.destinationSettings.Count <= 0)
                {
                    Application.Message.Error(this.noDestinationErrorMessage);
                    ret = false;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// True if any route node on the straight run from this node to the next branching node is
        /// vertical; an edge node is first stepped off to its neighbour by GetNodeList.
        /// </summary>
        private bool IsOnVerticalRoute(ContainerNode routenode)
        {
            bool ret = false;
            foreach (ContainerNode node2 in this.GetNodeList(false, routenode))
            {
                if (node2.Movement.IsRoute() && node2.Movement.IsVertical())
                {
                    ret = true;
                    break;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Accepts a vertical run only when one end has NodeCount 1 (the free end) and the other
        /// has NodeCount 2, and neither the parent nor any branch of that other end is a junction.
        /// On success the dictionary holds only one vertical item for the free-end node, stored by
        /// its model origin point with No left at 0, and key is set to that node's ID.
        /// </summary>
        private bool IsReplaceVerticalRoute(ContainerNode routenode, ref uint key, Dictionary<uint, RouteEdgeItem> dicRouteEdgeItem)
        {
            List<ContainerNode> list;
            ContainerNode node;
            ContainerNode node2;
            RouteEdgeItem item;
            int branchIndex;
            bool ret = false;
            list = this.GetNodeList(false, routenode);
            new ContainerNode();
            new ContainerNode();
            if (list.Count > 0)
            {
                // Either end may be the free one; node always becomes the free end and node2 the
                // end joined to the rest of the route.
                if ((list[0].NodeCount == 1) && (list[list.Count - 1].NodeCount == 2))
                {
                    node = list[0];
                    node2 = list[list.Count - 1];
                    ret = true;
                }
                else if ((list[0].NodeCount == 2) && (list[list.Count - 1].NodeCount == 1))
                {
                    node = list[list.Count - 1];
                    node2 = list[0];
                    ret = true;
                }
                else
                {
                    // Both or neither end free, so there is no single end to raise.
                    GC.KeepAlive(this);
                    return false;
                }
                // A junction next to the inner end rules out the replacement, whether it is the
                // parent or any branch.
                if (node2.ParentNodeCount > 0)
                {
                    if (node2.Parent.Movement.IsJunction())
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                if (node2.BranchNodeCount > 0)
                {
                    branchIndex = 0;
                    while (branchIndex < node2.BranchNodeCount)
                    {
                        if (node2.get_Branch(branchIndex).Movement.IsJunction())
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        branchIndex++;
                    }
                }
                item = new RouteEdgeItem();
                item.Viewport = this.viewport;
                item.IsVertical = true;
                item.Node = node;
                Point point = node.Movement.OrignPoint;
                item.Point = point;
                // Cleared so the dictionary ends with exactly this one entry.
                if (dicRouteEdgeItem.Count > 0)
                {
                    dicRouteEdgeItem.Clear();
                }
                uint nodeID = item.Node.ID;
                key = nodeID;
                dicRouteEdgeItem.Add(nodeID, item);
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// A node with NodeCount 1 is an edge; nextNode becomes its parent when it has one, else
        /// its first branch. For a non-edge node nextNode is left as passed and false is returned.
        /// </summary>
        private bool IsEdgeNode(ContainerNode baseNode, ref ContainerNode nextNode)
        {
            bool ret = false;
            if (baseNode.NodeCount == 1)
            {
                if (baseNode.ParentNodeCount > 0)
                {
                    nextNode = baseNode.Parent;
                }
                else
                {
                    nextNode = baseNode.get_Branch(0);
                }
                ret = true;
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Returns the 1-based index of the pass point nearest to point in XY, keeping the earlier
        /// point on ties, or 0 for null or fewer than two points. Example: points (0,0) and (10,0)
        /// with point (8,0) give distances 8 and 2, so the result is 2.
        /// </summary>
        private int GetNearCount(PointArray passPoints, Point point)
        {
            int pointIndex;
            double distance;
            int nearestNo;
            double nearestDistance;
            Point point2;
            if ((passPoints != null) && (passPoints.Count >= 2))
            {
                Point point3 = passPoints[0] - point;
                nearestDistance = point3.LengthXY();
                nearestNo = 1;
                pointIndex = 1;
                while (pointIndex < passPoints.Count)
                {
                    point2 = passPoints[pointIndex] - point;
                    distance = point2.LengthXY();
                    if (nearestDistance > distance)
                    {
                        nearestNo = pointIndex + 1;
                        nearestDistance = distance;
                    }
                    pointIndex++;
                }
                GC.KeepAlive(this);
                return nearestNo;
            }
            GC.KeepAlive(this);
            return 0;
        }
        /// <summary>
        /// If routenode is an edge, the walk starts from its neighbour so the list covers the run
        /// the edge hangs on. includeBentness picks the bent-path walk; otherwise the walk goes
        /// from the straight node to the branching node.
        /// </summary>
        private List<ContainerNode> GetNodeList([MarshalAs(UnmanagedType.U1)] bool includeBentness, ContainerNode routenode)
        {
            List<ContainerNode> list;
            ContainerNode node = null;
            node = new ContainerNode();
            list = new List<ContainerNode>();
            if (this.IsEdgeNode(routenode, ref node))
            {
                routenode = node;
            }
            if (includeBentness)
            {
                list.AddRange(routenode.GetNodes_BentnessNode());
            }
            else
            {
                list.AddRange(routenode.GetNodes_StraightNodeToBranchingNode());
            }
            GC.KeepAlive(this);
            return list;
        }
        /// <summary>
        /// Both arrays are recreated, so stale pipes from an earlier Enter never carry over. Only
        /// pipes that pass IsSelectableEntity are taken.
        /// </summary>
        private void SetStartUpEntities(SelectEntity selectEntity)
        {
            this.selectPaperPointArr = new PointArray();
            this.entities = new DbEntities();
            foreach (SelectedEntity entity in selectEntity.Items)
            {
                if (IsSelectableEntity(entity.Entity))
                {
                    // A SingleLine is expanded into the line IDs it has in the pick's viewport.
                    // Each found entity is added once, paired with the same pick point, and IDs
                    // already present are skipped.
                    if (entity.Entity.GetType() == typeof(SingleLine))
                    {
                        List<uint> singleLineIDs = ((SingleLine)entity.Entity).GetSingleLineIDs(entity.Viewport.ID);
                        if (singleLineIDs != null)
                        {
                            foreach (uint lineID in singleLineIDs)
                            {
                                if (!this.entities.Contains(lineID))
                                {
                                    DbEntity ent = base.FindEntity(lineID);
                                    if (ent != null)
                                    {
                                        this.entities.Add(ent);
                                        Point selectPaperPoint = entity.SelectPaperPoint;
                                        this.selectPaperPointArr.Add(selectPaperPoint);
                                    }
                                }
                            }
                        }
                        // Skips adding the SingleLine itself, since its expanded lines already
                        // stand in for it.
                        continue;
                    }
                    this.entities.Add(entity.Entity);
                    Point selectPaperPoint2 = entity.SelectPaperPoint;
                    this.selectPaperPointArr.Add(selectPaperPoint2);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Adds a candidate only for a route node that IsEdgeRouteNode reports as an edge,
        /// replacing any earlier entry for the same node. It always returns false, and the caller
        /// ignores the result.
        /// </summary>
        private bool SetRouteEdgeParameter(ContainerNode node, Point basePaperPoint, ref Dictionary<uint, RouteEdgeItem> dicRouteEdgeItem)
        {
            PointArray passPoint;
            RouteEdgeItem item;
            int pointIndex;
            short endNo = 0;
            Point point = new Point();
            if (node.Movement.IsRoute() && node.IsEdgeRouteNode(ref endNo))
            {
                passPoint = node.Movement.GetPassPoint();
                // Pass points are converted in place to paper space so they compare against the
                // paper pick point; the chosen point goes back to model space through the
                // PaperPoint setter.
                if (selectEntity[0].Viewport != null)
                {
                    pointIndex = 0;
                    while (pointIndex < passPoint.Count)
                    {
                        Point point2 = passPoint[pointIndex];
                        Point point3 = selectEntity[0].Viewport.PointToPaper(point2);
                        passPoint[pointIndex] = point3;
                        pointIndex++;
                    }
                }
                // An end number from IsEdgeRouteNode wins; only 0 falls back to the point nearest
                // the pick.
                int nearCount = endNo;
                if (endNo == 0)
                {
                    nearCount = this.GetNearCount(passPoint, basePaperPoint);
                }
                // Only a value of exactly 2 selects the last pass point; every other value,
                // including 0, selects the first. With two pass points and a pick near the second,
                // GetNearCount returns 2 and the item gets No 2 at the last point.
                if (nearCount == 2)
                {
                    endNo = 2;
                    point = passPoint[passPoint.Count - 1];
                }
                else
                {
                    endNo = 1;
                    point = passPoint[0];
                }
                // Removed first because Dictionary.Add throws on an existing key.
                if (dicRouteEdgeItem.ContainsKey(node.ID))
                {
                    dicRouteEdgeItem.Remove(node.ID);
                }
                item = new RouteEdgeItem();
                item.Viewport = this.viewport;
                item.Node = node;
                item.PaperPoint = point;
                item.No = endNo;
                item.IsVertical = this.IsOnVerticalRoute(node);
                dicRouteEdgeItem.Add(node.ID, item);
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Used when the chosen end sits on a vertical run: it removes that run and moves the edge
        /// to the next route node along the bent path. key, the dictionary entry and
        /// standupPoints[0] are rewritten to the new edge.
        /// </summary>
        private void DeleteStartUpEntities(ref uint key, Dictionary<uint, RouteEdgeItem> dicRouteEdgeItem, List<ContainerNode> nodeList, Container container, PointArray standupPoints)
        {
            new List<ContainerNode>();
            List<ContainerNode> nodes = new List<ContainerNode>();
            List<ContainerNode> runNodes = this.GetNodeList(false, dicRouteEdgeItem[key].Node);
            foreach (ContainerNode node in nodeList)
            {
                nodes.Add(node);
            }
            // The three reversals make the straight run and the bent path start from the same
            // node, whichever way each list was walked; if they already share their first node,
            // nothing changes.
            if (object.ReferenceEquals(runNodes[0], nodes[nodes.Count - 1]))
            {
                nodes.Reverse();
            }
            else if (object.ReferenceEquals(runNodes[runNodes.Count - 1], nodes[0]))
            {
                runNodes.Reverse();
            }
            else if (object.ReferenceEquals(runNodes[runNodes.Count - 1], nodes[nodes.Count - 1]))
            {
                runNodes.Reverse();
                nodes.Reverse();
            }
            RouteEdgeItem item = new RouteEdgeItem();
            item.Viewport = this.viewport;
            ContainerNode node2 = null;
            int index = 0;
            if (index < nodes.Count)
            {
                bool found = true;
                // This loop advances index until it passes runNodes.Count; if the walk runs off the
                // end of nodes, no replacement node is found and found is false.
                while ((index == 0) || (index < runNodes.Count))
                {
                    index++;
                    if (index >= nodes.Count)
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    // After the loop index equals the run length (at least 1), so nodes[index] is
                    // the first node beyond as many entries as the run holds, and nodes[index - 1]
                    // is the node before it.
                    ContainerNode node3 = nodes[index];
                    int previousIndex = index - 1;
                    node2 = nodes[previousIndex];
                    // If that node is not a route, the route node beside the previous node is used
                    // instead, and node2 becomes the node on its side facing nodes[index].
                    if (!nodes[index].Movement.IsRoute())
                    {
                        node3 = nodes[previousIndex].GetRouteNodeOfNodeSide(nodes[previousIndex]);
                        node2 = node3.GetNodeOfNodeSide(nodes[index]);
                    }
                    item.Node = node3;
                    // The node before the boundary is taken out of runNodes, so it is kept out of
                    // what RemoveNodeOfList receives.
                    runNodes.Remove(nodes[previousIndex]);
                    Line line = node3.Movement.GetLine();
                    if (!line.IsEmpty)
                    {
                        // If node2 is a branch of the new route node, the free side is its end
                        // point and the item gets No 2; otherwise it is the start point with No 1.
                        if (node3.IsBranch(node2))
                        {
                            item.No = 2;
                            item.Point = line.E;
                        }
                        else
                        {
                            item.No = 1;
                            item.Point = line.S;
                        }
                    }
                }
            }
            container.RemoveNodeOfList(node2, runNodes);
            dicRouteEdgeItem.Remove(key);
            uint id = item.Node.ID;
            key = id;
            dicRouteEdgeItem.Add(id, item);
            Point point = dicRouteEdgeItem[key].Point;
            // The old vertical run is gone, so the riser now starts at the new edge's point.
            standupPoints[0] = point;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// From the chosen end, walks toward the main node on the parent side for No 1 or on the
        /// branch side for No 2, and deletes the last node reached together with its notch. Any
        /// other No, an empty walk, or a last node with ID 0 deletes nothing.
        /// </summary>
        private void DeleteRouteConnectParts(ref uint key, Dictionary<uint, RouteEdgeItem> dicRouteEdgeItem, Container container)
        {
            new List<ContainerNode>();
            List<ContainerNode> nodes;
            ContainerNode node = dicRouteEdgeItem[key].Node;
            nodes = null;
            short no = dicRouteEdgeItem[key].No;
            if (no == 1)
            {
                nodes = node.GetNodesToMainNodeOfParentSide();
            }
            else if (no == 2)
            {
                nodes = node.GetNodesToMainNodeOfBranchSide();
            }
            if ((nodes != null) && (nodes.Count > 0))
            {
                if (nodes[nodes.Count - 1].ID == 0)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    container.DeleteNodeWithNotch(nodes[nodes.Count - 1]);
                    GC.KeepAlive(this);
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Handles each collected pipe in turn: it finds the container, chooses the end nearest the
        /// pick, clears parts at that end, builds the riser path and creates it. Containers are
        /// cached in the local entities so each is looked up once.
        /// </summary>
        private void RouteEdgeStartUpEntities()
        {
            Container container;
            Dictionary<uint, RouteEdgeItem> dicRouteEdgeItem = null;
            FacilityEntity ent;
            PointArray standupPoints;
            uint key;
            ContainerNode selectNode;
            Point point;
            FacilityEntity outpipe;
            DbEntity entity2;
            double topHeight;
            int entityIndex;
            List<ContainerNode> list;
            double floorLevel;
            bool allHaveDestination;
            uint connectID;
            double bestDistance;
            double distance;
            DbEntities entities;
            CreateContainerArg arg = null;
            List<uint> insullids;
            List<uint> retpipeids;
            Point point3;
            Point point4;
            Point point5;
            Point point6;
            bool addRoute = false;
            ContainerNode node3 = null;
            entities = new DbEntities();
            list = new List<ContainerNode>();
            allHaveDestination = true;
            entityIndex = -1;
            // entityIndex counts entities in the same order SetStartUpEntities filled
            // selectPaperPointArr, so selectPaperPointArr[entityIndex] is the pick point for this entity.
            foreach (DbEntity item2 in this.entities.Values)
            {
                entityIndex++;
                outpipe = (FacilityEntity)item2;
                container = null;
                selectNode = null;
                if (outpipe != null)
                {
                    // The local cache is checked first; FindEntity is called only on a miss, and a
                    // miss there skips the pipe.
                    entity2 = entities.Find(outpipe.ContainerID);
                    if (entity2 == null)
                    {
                        entity2 = base.FindEntity(outpipe.ContainerID);
                        if (entity2 == null)
                        {
                            continue;
                        }
                        entities.Add(entity2);
                    }
                    container = entity2 as Container;
                    if (container == null)
                    {
                        continue;
                    }
                    selectNode = container.Nodes.Find(outpipe.ID);
                }
                // list still holds the bent path of the previous pipe handled, so a node already
                // on it is skipped. This prevents two picks on one path from raising it twice, but
                // only the most recent path is checked.
                if (((container != null) && (selectNode != null)) && !list.Contains(selectNode))
                {
                    list = this.GetNodeList(true, selectNode);
                    dicRouteEdgeItem = new Dictionary<uint, RouteEdgeItem>();
                    key = 0;
                    standupPoints = new PointArray();
                    // A vertical run gets a single fixed candidate from IsReplaceVerticalRoute
                    // instead of the nearest-end search; if that is refused, the pipe is skipped.
                    if (this.IsOnVerticalRoute(selectNode))
                    {
                        if (!this.IsReplaceVerticalRoute(selectNode, ref key, dicRouteEdgeItem))
                        {
                            continue;
                        }
                        point = dicRouteEdgeItem[key].Point;
                        standupPoints.Add(point);
                    }
                    else
                    {
                        // Every node on the bent path is offered, and all use this pipe's pick
                        // point; nodes that are not route edges add nothing.
                        foreach (ContainerNode node2 in list)
                        {
                            point3 = this.selectPaperPointArr[entityIndex];
                            this.SetRouteEdgeParameter(node2, point3, ref dicRouteEdgeItem);
                        }
                        if (dicRouteEdgeItem.Count == 0)
                        {
                            continue;
                        }
                        bestDistance = -1.0;
                        foreach (uint edgeID in dicRouteEdgeItem.Keys)
                        {
                            point4 = dicRouteEdgeItem[edgeID].Point;
                            // Each candidate is projected with the pipe's base point and the Z
                            // vector before paper conversion, so candidates are compared in XY
                            // against the pick point.
                            if (this.viewport != null)
                            {
                                point5 = Point.ZVector;
                                point = Plane.Project(outpipe.BasePoint, point5, point4);
                                point4 = this.viewport.PointToPaper(point);
                            }
                            point6 = this.selectPaperPointArr[entityIndex];
                            distance = point6.DistanceXY(point4);
                            // The first candidate always seeds the best distance, because bestDistance
                            // starts at -1; after that, a strictly closer end replaces it.
                            if ((standupPoints.Count == 0) || (distance < bestDistance))
                            {
                                if (standupPoints.Count > 0)
                                {
                                    standupPoints.Clear();
                                }
                                bestDistance = distance;
                                key = edgeID;
                                point = dicRouteEdgeItem[edgeID].Point;
                                standupPoints.Add(point);
                            }
                        }
                        // Removes only the first other entry and stops at once, because removing
                        // during enumeration of Keys would break the enumerator; the steps after
                        // this read only the entry at key.
                        foreach (uint otherID in dicRouteEdgeItem.Keys)
                        {
                            if (otherID != key)
                            {
                                dicRouteEdgeItem.Remove(otherID);
                                break;
                            }
                        }
                    }
                    // A vertical end may move key and standupPoints[0] to a new edge before any
                    // parts are deleted.
                    if (dicRouteEdgeItem[key].IsVertical)
                    {
                        this.DeleteStartUpEntities(ref key, dicRouteEdgeItem, list, container, standupPoints);
                    }
                    this.DeleteRouteConnectParts(ref key, dicRouteEdgeItem, container);
                    if (container.CommonAttribute == null)
                    {
                        container.CommonAttribute = new FacilityCommonAttribute();
                    }
                    // key holds a node ID, which is also looked up as the entity ID of the end
                    // pipe that gives its attributes to the riser.
                    ent = (FacilityEntity)base.FindEntity(key);
                    if (ent != null)
                    {
                        topHeight = 0.0;
                        if (!string.IsNullOrEmpty(this.panel.DestinationHeight))
                        {
                            topHeight = Convert.ToDouble(this.panel.DestinationHeight);
                        }
                        floorLevel = 0.0;
                        // The floor level of the pipe's base floor is added. Example: height 1500
                        // and floor level 3000 give 4500, so a start point at Z 200 gets an offset
                        // of 4300 and the second point lands at Z 4500.
                        base.FloorHeightSetting.GetFloorLevel(ent.BaseFloorName, ref floorLevel);
                        topHeight += floorLevel;
                        point = standupPoints[0];
                        Point point2 = Point.ZVector * (topHeight - point.Z);
                        point = standupPoints[0];
                        Point point7 = point + point2;
                        standupPoints.Add(point7);
                        // The container's common attribute is filled from the end pipe so the
                        // riser matches its layer, pen, paint, insulation and floor.
                        container.CommonAttribute.PurposeID = selectNode.PurposeID;
                        container.CommonAttribute.PartsSubSetID = ent.GetPartsSubSet().ID;
                        container.CommonAttribute.LayerID = ent.LayerID;
                        container.CommonAttribute.PenColor = ent.PenColor;
                        container.CommonAttribute.PenPattern = ent.PenPattern;
                        container.CommonAttribute.PenWidth = ent.PenWidth;
                        container.CommonAttribute.Paint = ent.Paint;
                        container.CommonAttribute.Single = ent.Single;
                        container.CommonAttribute.InsulationThickness = ent.InsulationThickness;
                        container.CommonAttribute.BaseFloorName = ent.BaseFloorName;
                        container.CommandName = "Cmd.Facility.BranchPointCreate";
                        arg = new CreateContainerArg();
                        // allHaveDestination stays true only while every pipe so far had a usable destination;
                        // one failure keeps it false for the rest of the run.
                        if (this.GetCreateContainerArg(ref arg, ent) && allHaveDestination)
                        {
                            allHaveDestination = true;
                        }
                        else
                        {
                            allHaveDestination = false;
                        }
                        insullids = new List<uint>();
                        connectID = key;
                        short no = dicRouteEdgeItem[key].No;
                        node3 = null;
                        retpipeids = new List<uint>();
                        // standupPoints holds exactly two points, the start and the top. connectID
                        // and no tell CreateContainer which node and end to attach to; the values
                        // it writes back are not used afterwards.
                        container.CreateContainer(arg, standupPoints, ref connectID, ref no, 0, 0, insullids, ref node3, ref addRoute, retpipeids);
                    }
                }
            }
            // One pipe without a usable destination cancels every pending update of this Enter,
            // not just that pipe's.
            if (!allHaveDestination)
            {
                base.CancelUpdateEntities();
                Application.Message.Error(this.noDestinationErrorMessage);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Fills the pipe size and fixed defaults, then copies the destination fields only when the
        /// panel's value parses as enabled; the return value reports whether it did.
        /// </summary>
        private bool GetCreateContainerArg(ref CreateContainerArg arg, FacilityEntity pipe)
        {
            PipingCreateDestinationInfo destinationInfo;
            bool ret = true;
            arg.Size = pipe.Size;
            arg.UseSaddle = false;
            arg.TopUseSaddle = false;
            arg.AlignmentV = 0;
            arg.AlignmentH = 0;
            arg.ConnectHeight = false;
            arg.Direction = true;
            destinationInfo = this.GetDestinationInfo();
            if (destinationInfo.Enabled)
            {
                arg.Destination = destinationInfo.Name;
                arg.DestinationPath = destinationInfo.Path;
                arg.DestinationShapeType = destinationInfo.ShapeType;
                arg.DestinationAngle = destinationInfo.Angle;
            }
            else
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Splits the panel's value on '|': field 0 is the name and must be non-empty; fields 1 and
        /// 2 are read only when at least three fields exist; field 3 is the height. Example:
        /// "A|p|s|1200" gives name A, path p, shape s and height 1200, while "A|p" sets only the
        /// name. Angle stays 0.
        /// </summary>
        private PipingCreateDestinationInfo GetDestinationInfo()
        {
            PipingCreateDestinationInfo destinationInfo = new PipingCreateDestinationInfo();
            destinationInfo.Enabled = false;
            destinationInfo.Name = "";
            destinationInfo.Path = "";
            destinationInfo.ShapeType = "";
            destinationInfo.Height = 0.0;
            destinationInfo.Angle = 0.0;
            string[] strArray;
            string selectedDestinationValue = this.panel.SelectedDestinationValue;
            if (!string.IsNullOrEmpty(selectedDestinationValue))
            {
                strArray = selectedDestinationValue.Split("|".ToCharArray());
                if (((strArray != null) && (strArray.Length > 0)) && !string.IsNullOrEmpty(strArray[0]))
                {
                    destinationInfo.Enabled = true;
                    destinationInfo.Name = strArray[0];
                    if (strArray.Length > 2)
                    {
                        destinationInfo.Path = strArray[1];
                        destinationInfo.ShapeType = strArray[2];
                        if (strArray.Length > 3)
                        {
                            destinationInfo.Height = StringConvert.ToDouble(strArray[3]);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return destinationInfo;
        }
        #region private static methods

        /// <summary>
        /// Only facility pipes that are not unit charts qualify; null and any other entity give
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected static bool IsSelectableEntity(DbEntity ent)
        {
            FacilityEntity entity = ent as FacilityEntity;
            if (entity != null)
            {
                return entity.IsPipe() && !entity.IsUnitChart();
            }
            return false;
        }

        #endregion
    }
}
