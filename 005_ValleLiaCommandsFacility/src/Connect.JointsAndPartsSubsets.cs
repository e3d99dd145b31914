/*
 * Connects drawing entities for the Connect command and looks up the parts subsets that the
 * connections use. ConnectDiffusersToRectDuct ties each diffuser to the nearest rectangular duct
 * through a new Container, and keeps the "AutomaticDivisionDuct" drawing setting switched off
 * until every connection is made. JointToRouteEntity and SingleToDoubleRouteEntity change the two
 * entities passed by ref into the entities that a connection should actually attach to, and return
 * false when no such pair is found. The Get*PartsSubsetID helpers load the PartsSubSetOrder from
 * DocumentSettings and pick a subset by category name. The circle-duct and sprinkler-flex helpers
 * create and register a new subset when none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Architecture;
using ValleLia.Commands.Parts;

// ReSharper disable once CheckNamespace
namespace ValleLia.Commands.Facility
{
    public partial class Connect : FacilityCommand
    {
        /// <summary>
        /// Returns false only if a container fails to be created, and then pending entity updates
        /// are cancelled. Diffusers with no chained item 1, or with no reachable duct, are skipped
        /// without failing the call.
        /// </summary>
        private bool ConnectDiffusersToRectDuct(DbEntities diffusers, DbEntities rectducts)
        {
            // The user's value is read before being overwritten so that both exit paths can
            // restore it. A missing setting reads as true.
            var automaticDivision = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
            // Division is held off while the containers are built one by one, and is then run once
            // over all of them after the loop.
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);

            // Collects the source entity of each successful connection, used after the loop to
            // find the containers to divide.
            var containers = new DbEntities();

            foreach (Diffuser diffuser in diffusers.Values)
            {
                // Port 1 of the diffuser is the end that gets connected. Its point is the start of
                // the new container's path.
                var item = diffuser.get_ChainedItem(1);

                if (item == null) continue;

                // Nearest-candidate search: joint is the chosen duct, minDisL its distance, and
                // mlp the hit point on its surface.
                Duct joint = null;
                var minDisL = double.MaxValue;
                Point mlp = new Point();

                foreach (Duct rect in rectducts.Values)
                {
                    // Ducts that already share the diffuser's container are excluded, so a
                    // diffuser is never joined into its own container.
                    if (rect == null || diffuser.ContainerID == rect.ContainerID) continue;
                    var inSidePoint = new Point();
                    // inSidePoint receives the point on the duct surface that matches the chained
                    // item, and is used only when the test succeeds.
                    if (rect.IsInSideDuctSurfaceToChainedItem(item, ref inSidePoint))
                    {
                        var disL = item.Point.Distance(inSidePoint);
                        // A strict improvement is required, so on equal distances the duct met
                        // first wins. For example, hits at 300 and 120 choose the second duct,
                        // while two hits at 120 keep the first.
                        if (minDisL <= disL) continue;
                        joint = rect;
                        minDisL = disL;
                        mlp = inSidePoint;
                    }
                }

                if (joint == null)
                    continue;

                // The duct is the "from" side on port 0 and the diffuser is the "to" side on port
                // 1.
                var container = CreateEntity(typeof(Container)) as Container;
                FacilityEntity fromEntity = joint;
                FacilityEntity toEntity = diffuser;
                short fromPortNo = 0;
                short toPortNo = 1;
                // These values are passed by ref, so the entities and port numbers used from here
                // on are the ones SetContainerAttribute leaves. When it returns false, the
                // diffuser is skipped.
                if (SetContainerAttribute(container, ref fromEntity, ref toEntity, ref fromPortNo, ref toPortNo) == false)
                    continue;

                // 既存接続
                var existConnectItems = new List<ContainerNode>();
                // Before connecting, any route already attached to an extended port of the
                // diffuser is collected, so it can be separated from its container.
                var existConnectNode = diffuser.GetContainerNode();
                if (existConnectNode != null)
                {
                    foreach (var cn in diffuser.ChainedItems.Values)
                    {
                        if (cn.IsExtend() == false)
                            continue;

                        // Only nodes on the port side of an extended chained item that are routes
                        // count as existing connections.
                        var node = existConnectNode.GetNodeOfPortNoSide(cn.No);
                        if (node == null || !node.IsRoute())
                        {
                            continue;
                        }

                        existConnectItems.Add(node);
                    }
                }

                foreach (var cn in existConnectItems)
                {
                    // Port numbers are read relative to the diffuser's node, then narrowed to
                    // short for get_ChainedItem.
                    var containerPortNo = cn.GetPortNo(existConnectNode);

                    var containerEntity = FindEntity(cn.ID) as FacilityEntity;
                    if (containerEntity == null)
                    {
                        continue;
                    }

                    var containerPort = (short)containerPortNo;

                    // If an existing connect exists then separate this container.
                    if (containerEntity.get_ChainedItem(containerPort) == null)
                    {
                        continue;
                    }

                    // Separation uses the container that owns the existing route entity. When that
                    // entity has no container, nothing is done.
                    var existConnect = containerEntity.get_ChainedItem(containerPort);
                    var containerEx = containerEntity.GetContainer();
                    containerEx?.SeparateContainer(containerEntity, existConnect);
                }
                // マニュアル
                var arg = GetCreateContainerArg(item);

                // Saddles are enabled at both the base and the top of the container made for the
                // diffuser.
                arg.UseSaddle = true;
                arg.TopUseSaddle = true;


                // When the diffuser's chained item is not a rectangular-duct size, the container
                // takes the subset chosen by GetSpiralPartsSubsetID instead of the one set
                // earlier.
                if (item.Size.IsRectDuctType() == false)
                {
                    container.CommonAttribute.PartsSubSetID = GetSpiralPartsSubsetID();
                }

                // The path has two points, running from the diffuser's port point to the hit point
                // on the duct surface.
                var hp = new PointArray();
                hp.Add(item.Point);
                hp.Add(mlp);

                container.CommandName = "Cmd.Facility.Connect";

                var cIDList = new List<uint>();
                // Copied into a local because CreateContainer takes it by ref and may change it.
                uint toEntityID = toEntity.ID;

                // On any failure the whole call stops, so containers made for earlier diffusers in
                // this call are covered by the CancelUpdateEntities below.
                if (container.CreateContainer(arg, hp, ref toEntityID, ref toPortNo,
                    fromEntity.ID, fromPortNo, cIDList) == false)
                {
                    // The setting is restored here as well as at the normal exit, so a failure
                    // never leaves automatic division turned off.
                    DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", automaticDivision);
                    CancelUpdateEntities();
                    return false;
                }

                // The flag is cleared only after the container has been created.
                diffuser.IsManualDiffuserWithBox = false;

                // fromEntity is the value left by SetContainerAttribute, which may differ from the
                // duct chosen as joint.
                containers.Add(fromEntity);
            }

            // Restored before division runs, so the original value is back in place whichever
            // branch follows.
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", automaticDivision);

            // Division runs only when at least one connection was made and the user had automatic
            // division on.
            if (containers.Count > 0 && automaticDivision)
            {
                // Maps each container ID to its entities. Containers whose IDs no longer resolve
                // to a Container are skipped.
                var containerData = Container.GetContainerEntities(containers);
                foreach (var cid in containerData.Keys)
                {
                    if (FindEntity(cid) is Container container)
                    {
                        container.DivisionToConstantLengthContainer(containerData[cid]);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Exactly one of the two entities must be a route, otherwise the method returns false. The
        /// route side is kept, and the non-route side is replaced by the entity at the route
        /// junction that leads back to the route. Returns false and leaves both refs unchanged when
        /// no such entity is found.
        /// </summary>
        private bool JointToRouteEntity(ref DbEntity dbEntity0, ref DbEntity dbEntity1)
        {
            var entity0 = dbEntity0 as FacilityEntity;
            var entity1 = dbEntity1 as FacilityEntity;

            if (entity0 == null || entity1 == null)
            {
                return false;
            }

            if (entity0.IsRoute() == entity1.IsRoute())
            {
                return false;
            }

            // baseNode comes from the non-route entity's container tree, and baseID is the ID of
            // the route entity being searched for.
            ContainerNode baseNode; uint baseID;

            if (!entity0.IsRoute())
            {
                baseNode = entity0.GetContainerNode();
                baseID = entity1.ID;
            }
            else
            {
                baseNode = entity1.GetContainerNode();
                baseID = entity0.ID;
            }

            // A zero ID is treated as having no route to search for.
            if (baseNode == null || baseID == 0)
            {
                return false;
            }

            DbEntity baseEntity = null;

            // Each node index yields a path toward a route node. The outer and inner loops stop as
            // soon as a base entity has been accepted.
            for (var i = 0; i < baseNode.NodeCount; i++)
            {
                if (baseEntity != null) break;

                var nodes = baseNode.GetNodesToRouteNode(i);
                // A path needs at least two nodes, so the route node at its end has a neighbour on
                // the path.
                if (nodes == null || nodes.Count <= 1)
                {
                    continue;
                }

                var connectNode = nodes[nodes.Count - 1];
                if (!connectNode.Movement.IsRoute())
                {
                    continue;
                }

                // The back branch is the side of the route node that leads away from the path. If
                // the path came through the parent, that side is branch 0. If it came through
                // branch 0, that side is the parent.
                ContainerNode backBranchNode = null;
                if (nodes.Contains(connectNode.Parent))
                {
                    backBranchNode = connectNode.get_Branch(0);
                }
                else if (nodes.Contains(connectNode.get_Branch(0)))
                {
                    backBranchNode = connectNode.Parent;
                }

                if (backBranchNode == null) continue;

                // The search continues from the main node of that branch, not the branch node
                // itself.
                backBranchNode = backBranchNode.GetMainNode();

                for (var j = 0; j < backBranchNode.NodeCount; j++)
                {
                    if (baseEntity != null) break;

                    var nds = backBranchNode.GetNodesToRouteNode(j);
                    if (nds == null || nds.Count <= 1)
                    {
                        continue;
                    }

                    for (var k = 0; k < nds.Count; k++)
                    {
                        if (baseEntity != null) break;

                        // A match means the route entity lies behind this junction, so the
                        // junction's own entity becomes the candidate.
                        if (nds[k].ID != baseID)
                        {
                            continue;
                        }

                        baseEntity = FindEntity(connectNode.ID);

                        var d = baseEntity as FacilityEntity;
                        // Display primitives, or entities that are not facility entities, are
                        // rejected and the search continues with the next node.
                        if (d == null || d.IsDisplayPrimitive())
                        {
                            baseEntity = null;
                        }
                    }
                }
            }

            if (baseEntity == null)
            {
                return false;
            }

            // Only the non-route side is replaced, which keeps the route entity that was passed
            // in.
            if (!entity0.IsRoute())
            {
                dbEntity0 = baseEntity;
            }
            else
            {
                dbEntity1 = baseEntity;
            }

            return true;
        }

        /// <summary>
        /// Replaces SingleLine entities with the double-route entities they map to, so the
        /// connection is made between real routes. Returns true when both refs end up non-null, so
        /// an input that no branch changes stays as it was. Returns false outright when both
        /// crossing points lie strictly inside their lines.
        /// </summary>
        private bool SingleToDoubleRouteEntity(ref DbEntity dbEntity0, ref DbEntity dbEntity1)
        {
            var entity0 = dbEntity0 as FacilityEntity;
            var entity1 = dbEntity1 as FacilityEntity;

            if (entity0 == null || entity1 == null)
            {
                return false;
            }

            var single0 = dbEntity0 as SingleLine;
            var single1 = dbEntity1 as SingleLine;

            if (single0 != null)
            {
                if (single1 != null)
                {
                    // Both single lines must carry on-line IDs. If either does not, both refs are
                    // left unchanged.
                    if (single0.OnLineIDs != null && single0.OnLineIDs.Count > 0 &&
                        single1.OnLineIDs != null && single1.OnLineIDs.Count > 0)
                    {
                        var end0 = single0.EndPoint;
                        var start0 = single0.StartPoint;
                        var line0 = new Line(start0, end0);
                        var end1 = single1.EndPoint;
                        var start1 = single1.StartPoint;
                        var line1 = new Line(start1, end1);
                        var cross = new Line();

                        // GetRouteCrossPoint fills cross with S on or near line0 and E on or near
                        // line1. When it reports no crossing, the pair of endpoints closest to
                        // each other decides which end's double route is used.
                        if (!Container.GetRouteCrossPoint(line0, line1, ref cross))
                        {
                            var dS0S1 = line0.S.Distance(line1.S);
                            var dS0E1 = line0.S.Distance(line1.E);
                            var dE0S1 = line0.E.Distance(line1.S);
                            var dE0E1 = line0.E.Distance(line1.E);

                            // Ties are settled by the order of these tests. For example, S0–S1 =
                            // 50 with all other pairs larger picks the start ends of both lines,
                            // so GetDoubleRoute(true) is called for both.
                            if (dS0S1 <= dS0E1 && dS0S1 <= dE0S1 && dS0S1 <= dE0E1)
                            {
                                dbEntity0 = single0.GetDoubleRoute(true);
                                dbEntity1 = single1.GetDoubleRoute(true);
                            }
                            else if (dS0E1 <= dS0S1 && dS0E1 <= dE0S1 && dS0E1 <= dE0E1)
                            {
                                dbEntity0 = single0.GetDoubleRoute(true);
                                dbEntity1 = single1.GetDoubleRoute(false);
                            }
                            else if (dE0S1 <= dS0S1 && dE0S1 <= dS0E1 && dE0S1 <= dE0E1)
                            {
                                dbEntity0 = single0.GetDoubleRoute(false);
                                dbEntity1 = single1.GetDoubleRoute(true);
                            }
                            else
                            {
                                dbEntity0 = single0.GetDoubleRoute(false);
                                dbEntity1 = single1.GetDoubleRoute(false);
                            }
                        }
                        else
                        {
                            // A crossing counts as "on line" only when it lies strictly between
                            // the ends and is not near either one.
                            var s0OnLine = line0.IsOnLine(cross.S) && !line0.S.IsNear(cross.S) && !line0.E.IsNear(cross.S);
                            var e1OnLine = line1.IsOnLine(cross.E) && !line1.S.IsNear(cross.E) && !line1.E.IsNear(cross.E);

                            // If the crossing is interior on both lines the pair is rejected. An
                            // interior crossing takes the route entity at that point, and an end
                            // crossing takes the route entity nearest to it.
                            if (s0OnLine)
                            {
                                if (e1OnLine)
                                {
                                    return false;
                                }

                                dbEntity0 = single0.GetOnLinePointRouteEntity(cross.S);
                                dbEntity1 = single1.GetNearBasePointRouteEntity(cross.E);
                            }
                            else
                            {
                                dbEntity0 = single0.GetNearBasePointRouteEntity(cross.S);
                                if (e1OnLine)
                                {
                                    dbEntity1 = single1.GetOnLinePointRouteEntity(cross.E);
                                }
                                else
                                {
                                    dbEntity1 = single1.GetNearBasePointRouteEntity(cross.E);
                                }
                            }
                        }
                    }
                }
                else if (entity1.IsRoute())
                {
                    var containerNode = entity1.GetContainerNode();
                    if (single0.OnLineIDs != null && single0.OnLineIDs.Count > 0 && containerNode != null)
                    {
                        var end = single0.EndPoint;
                        var start = single0.StartPoint;
                        var single2 = new Line(start, end);
                        // The route's line comes from the movement of its container node, so a
                        // route with no container node leaves both refs unchanged.
                        var line = containerNode.Movement.GetLine();
                        var cross2 = new Line();

                        if (!Container.GetRouteCrossPoint(single2, line, ref cross2))
                        {
                            var dS0S1 = single2.S.Distance(line.S);
                            var dS0E1 = single2.S.Distance(line.E);
                            var dE0S1 = single2.E.Distance(line.S);
                            var dE0E1 = single2.E.Distance(line.E);

                            // Start ends of the single line (S0–S1, S0–E1) choose
                            // GetDoubleRoute(true), and end ends (E0–S1, E0–E1) choose false.
                            if (dS0S1 <= dS0E1 && dS0S1 <= dE0S1 && dS0S1 <= dE0E1)
                            {
                                dbEntity0 = single0.GetDoubleRoute(true);
                            }
                            else if (dS0E1 <= dS0S1 && dS0E1 <= dE0S1 && dS0E1 <= dE0E1)
                            {
                                dbEntity0 = single0.GetDoubleRoute(true);
                            }
                            else if (dE0S1 <= dS0S1 && dE0S1 <= dS0E1 && dE0S1 <= dE0E1)
                            {
                                dbEntity0 = single0.GetDoubleRoute(false);
                            }
                            else
                            {
                                dbEntity0 = single0.GetDoubleRoute(false);
                            }
                        }
                        else
                        {
                            var s0OnLine = single2.IsOnLine(cross2.S) && !single2.S.IsNear(cross2.S) && !single2.E.IsNear(cross2.S);
                            var e1OnLine = line.IsOnLine(cross2.E) && !line.S.IsNear(cross2.E) && !line.E.IsNear(cross2.E);

                            // The route's interior test affects only the rejection case. Otherwise
                            // the choice depends only on where the crossing falls on the single
                            // line.
                            if (s0OnLine)
                            {
                                if (e1OnLine)
                                {
                                    return false;
                                }

                                dbEntity0 = single0.GetOnLinePointRouteEntity(cross2.S);
                            }
                            else
                            {
                                dbEntity0 = single0.GetNearBasePointRouteEntity(cross2.S);
                            }
                        }
                    }
                }
                else if (single0.OnLineIDs != null && single0.OnLineIDs.Count > 0)
                {
                    var edgeEntity0 = single0.GetEdgeRouteEntity();

                    dbEntity0 = edgeEntity0;

                    if (edgeEntity0 == null)
                    {
                        var end = single0.EndPoint;
                        var start = single0.StartPoint;
                        var single = new Line(start, end);
                        var center = entity1.BasePoint;
                        // Otherwise entity1's base point is projected onto the single line. For
                        // S(0,0), E(1000,0) and base (300,200) the projection is (300,0), dS = 300
                        // and dE = 700, so fromNearS stays true.
                        var project = single.Project(center);

                        if (single.IsOnLine(project) && !single.S.IsNear(project) && !single.E.IsNear(project))
                        {
                            var fromNearS = true;
                            var dS = single.S - project;
                            var dE = single.E - project;

                            // Equal distances keep fromNearS true.
                            if (dS.Length() > dE.Length())
                            {
                                fromNearS = false;
                            }

                            dbEntity0 = single0.GetDoubleRoute(fromNearS);
                        }
                        else
                        {
                            // A projection outside the line, or at one of its ends, takes the
                            // route entity nearest to that point.
                            dbEntity0 = single0.GetNearBasePointRouteEntity(project);
                        }
                    }
                }
            }
            else if (single1 != null && entity0.IsRoute())
            {
                var containerNode = entity0.GetContainerNode();
                if (single1.OnLineIDs != null && single1.OnLineIDs.Count > 0 && containerNode != null)
                {
                    var line = containerNode.Movement.GetLine();
                    var end = single1.EndPoint;
                    var start = single1.StartPoint;
                    var single = new Line(start, end);
                    var cross = new Line();

                    if (!Container.GetRouteCrossPoint(line, single, ref cross))
                    {
                        var dS0S1 = line.S.Distance(single.S);
                        var dS0E1 = line.S.Distance(single.E);
                        var dE0S1 = line.E.Distance(single.S);
                        var dE0E1 = line.E.Distance(single.E);

                        // Here the choice for single1 follows which end of single1 is nearer: S1
                        // pairs (S0–S1, E0–S1) give true, and E1 pairs give false.
                        if (dS0S1 <= dS0E1 && dS0S1 <= dE0S1 && dS0S1 <= dE0E1)
                        {
                            dbEntity1 = single1.GetDoubleRoute(true);
                        }
                        else if (dS0E1 <= dS0S1 && dS0E1 <= dE0S1 && dS0E1 <= dE0E1)
                        {
                            dbEntity1 = single1.GetDoubleRoute(false);
                        }
                        else if (dE0S1 <= dS0S1 && dE0S1 <= dS0E1 && dE0S1 <= dE0E1)
                        {
                            dbEntity1 = single1.GetDoubleRoute(true);
                        }
                        else
                        {
                            dbEntity1 = single1.GetDoubleRoute(false);
                        }
                    }
                    else
                    {
                        var e0OnLine = line.IsOnLine(cross.S) && !line.S.IsNear(cross.S) && !line.E.IsNear(cross.S);
                        var s1OnLine = single.IsOnLine(cross.E) && !single.S.IsNear(cross.E) && !single.E.IsNear(cross.E);

                        // Both crossings interior means the pair is rejected. Otherwise an
                        // interior crossing on single1 takes the on-line route entity, and every
                        // other case takes the one nearest the crossing.
                        if (e0OnLine && s1OnLine)
                        {
                            return false;
                        }

                        if (!e0OnLine && s1OnLine)
                        {
                            dbEntity1 = single1.GetOnLinePointRouteEntity(cross.E);
                        }
                        else
                        {
                            dbEntity1 = single1.GetNearBasePointRouteEntity(cross.E);
                        }
                    }
                }
            }
            else if (single1 != null && single1.OnLineIDs != null && single1.OnLineIDs.Count > 0)
            {
                var edgeEntity1 = single1.GetEdgeRouteEntity();

                dbEntity1 = edgeEntity1;

                if (edgeEntity1 == null)
                {
                    var end = single1.EndPoint;
                    var start = single1.StartPoint;
                    var single = new Line(start, end);
                    var center = entity0.BasePoint;
                    var project = single.Project(center);

                    if (single.IsOnLine(project) && !single.S.IsNear(project) && !single.E.IsNear(project))
                    {
                        var fromNearS = true;
                        var dS = single.S - project;
                        var dE = single.E - project;

                        if (dS.Length() > dE.Length())
                        {
                            fromNearS = false;
                        }

                        dbEntity1 = single1.GetDoubleRoute(fromNearS);
                    }
                    else
                    {
                        dbEntity1 = single1.GetNearBasePointRouteEntity(project);
                    }
                }
            }

            return dbEntity0 != null && dbEntity1 != null;
        }

        /// <summary>
        /// Same lookup as GetSpiralPartsSubsetID for the same category name, but with 2 as the last
        /// argument instead of 1.
        /// </summary>
        private uint GetFlexiblePartsSubsetID()
        {
            // The order is loaded fresh from DocumentSettings on each call, so no state is kept
            // between calls.
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "スパイラルダクト系", 2);
        }

        private uint GetSpiralPartsSubsetID()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "スパイラルダクト系", 1);
        }

        private uint GetCircleDuctPartsSubsetID()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            // A result of 0 means no match, and in that case a new subset is created and
            // registered.
            var id = Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "円形ダクト系", 0);
            if (id != 0)
            {
                return id;
            }

            return CreateCircleDuctSubSet();
        }

        /// <summary>
        /// Creates a circle-duct subset whose name is derived against the existing subsets, then
        /// appends that name to the saved order so later lookups can find it.
        /// </summary>
        private uint CreateCircleDuctSubSet()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            var partsSubSet = FindEntities(typeof(PartsSubSet));
            var circleDuctSubSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
            circleDuctSubSet.CreateCircleDuctPartsSubSet(circleDuctSubSet.GetCircleDuctPartsSubSetName(partsSubSet));
            partsSubSetOrder.Add(circleDuctSubSet.Name);
            // Saving writes the order back to DocumentSettings. Without it the new subset would
            // not appear in the order that later lookups load.
            partsSubSetOrder.Save(DocumentSettings);
            return circleDuctSubSet.ID;
        }

        private uint GetVinylDuctPartsSubsetID()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "ビニル管（ダクト）系", 0);
        }

        private uint GetRectanglePartsSubsetID()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "矩形ダクト系", 0);
        }

        private uint GetCardboardRectanglePartsSubsetID()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "矩形ダンボールダクト系", 0);
        }

        private uint GetRefrigerantPipe2PartsSubsetID()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "冷媒ペア管系", 0);
        }

        private uint GetRefrigerantPipe3PartsSubsetID()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "冷媒トリプル管系", 0);
        }

        private uint GetPipePartsSubsetID()
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            // An empty category string is passed with 0.
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, "", 0);
        }

        /// <summary>
        /// Same lookup with a category supplied by the caller.
        /// </summary>
        private uint GetElPartsSubsetID(string elCategory)
        {
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, elCategory, 0);
        }

        /// <summary>
        /// The folder ID comes from application settings, with the default shown when none is set.
        /// A subset is matched by the sprinkler-flex route parts ID for the given language, and one
        /// is created when none matches.
        /// </summary>
        private uint GetSprinklerFlexPartsSubsetID(SpotPartsTreeLanguage language)
        {
            var folderID = ValleLia.Application.Settings.GetString("StaticSettings.Facility.ConnectSprinklerPipeFolderID", "101");
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);

            // PartsSubsetから見つける。
            var partsSubSet = FindEntities(typeof(PartsSubSet));
            // Only subsets for the requested language are searched.
            var subsets = Container.FindPartsSubSetEntities(language, partsSubSet);
            var subSetID = Container.GetSubsetToRoutePartsID(subsets, partsSubSetOrder, PartsID.GetSprinklerFlexFolderPartsID(folderID).GetPartsIDByLanguage(language));
            if (subSetID != 0)
            {
                return subSetID;
            }

            // 無い場合は作成する。
            return CreateSprinklerFlexSubSet(language, folderID);
        }

        /// <summary>
        /// Builds a subset from the sprinkler-flex folder parts and the bend folder parts for the
        /// language. Returns 0 when the folder yields no pipe parts, so callers must treat 0 as
        /// "cannot connect".
        /// </summary>
        private uint CreateSprinklerFlexSubSet(SpotPartsTreeLanguage language, string folderID)
        {
            var newSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
            newSet.CreatePartsSubSet(PartsID.GetSprinklerFlexFolderPartsID(folderID).GetPartsIDByLanguage(language), PartsID.GetBendFolderPartsID().GetPartsIDByLanguage(language));
            if (newSet.IsEmptyPipeParts())
            {
                // 空の時は閉じて削除してこのfolderIDでは接続出来ないとする。
                newSet.Delete();
                return 0;
            }

            // Base name used when the first pipe has no name. The first pipe's name overrides it
            // when present.
            var default接続口の名前 = "スプリンクラーフレキ";
            if (newSet.Pipes != null && newSet.Pipes.Count > 0 &&
                !string.IsNullOrEmpty(newSet.Pipes[0].Name))
            {
                default接続口の名前 = newSet.Pipes[0].Name;
            }

            var partsSubSet = FindEntities(typeof(PartsSubSet));
            // The name is derived against the existing subsets, which are fetched after the new
            // one was created, before it is appended to the saved order.
            newSet.Name = newSet.GetPartsSubSetName(default接続口の名前, partsSubSet);
            var partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);
            partsSubSetOrder.Add(newSet.Name);
            partsSubSetOrder.Save(DocumentSettings);
            return newSet.ID;
        }
    }
}
