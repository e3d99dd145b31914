/*
 * Turns an ordered list of container nodes from a route into calculation intervals: lifting-height
 * intervals for piping, or static-pressure intervals for ducts and their fittings. Both builders
 * look up each node's entity and pick a flow direction from parent links and the first purpose
 * found. They then walk the entities in that order, opening a new interval wherever the pipe, the
 * flow or the branching changes. The pipes or ducts gathered since the last split become the
 * closing interval's SingleIDs. The shorter static-pressure overload first cuts the route at
 * dividing junctions and calls the longer one for each piece, passing the whole route as context.
 * Calc_ExpandNodes grows a node list outward and records visited IDs in a dictionary shared across
 * calls; it stops at junctions, at visited nodes and at branches leading outside a lifting-height
 * set.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Fills set with one or more LiftingHeightInterval objects for the path nodes, adding each
        /// interval to set as soon as it is created. The method returns without changes when nodes
        /// or set is null. database is read for ExternalID before any null check, so it must not be
        /// null.
        /// </summary>
        protected static void Calc_SetLiftingHeightInterval(LiftingHeightSet set,
            Database database,
            List<ContainerNode> nodes,
            bool showRubber)
        {
            if (nodes != null && set != null)
            {
                // The setting chooses between the temperature-dependent pressure loss
                // (get_PressureLossUnit with set.Temperature) and PressureLossUnitHW further down;
                // false is passed as the default, which selects PressureLossUnitHW.
                const string keyUseDW = "StaticSettings.Facility.Calculation.Simulation.UseDW";
                bool useDW = Application.Settings.GetBoolean(keyUseDW, false);
                // The first interval is added before any entity is seen, so set gains at least one
                // interval even when no node yields an entity.
                LiftingHeightInterval interval = new LiftingHeightInterval();
                interval.ExternalID = database.ExternalID;
                set.Add(interval);

                bool reverse = false;
                Purpose purpose = null;
                DbEntities entities = new DbEntities();
                foreach (ContainerNode node in nodes)
                {
                    // Nodes with ID 0 and junction nodes are left out here, unlike in the
                    // static-pressure builder, which keeps junctions.
                    if (node.ID != 0 && !node.Movement.IsJunction())
                    {
                        DbEntity db = database.FindEntity(node.ID);
                        if (db != null)
                        {
                            // Only the first facility entity with an enabled purpose property
                            // decides the purpose for the whole path.
                            if (purpose == null)
                            {
                                FacilityEntity fe = db as FacilityEntity;
                                if (fe != null && fe.EnablePropertyPurpose)
                                {
                                    purpose = fe.GetPurpose();
                                }
                            }
                            entities.Add(db);
                        }
                    }
                }

                // Finds the first adjacent pair linked by a parent reference. If the later node's
                // Parent is the earlier one, the list runs with the tree; if the earlier node's
                // Parent is the later one, it runs against it. If no pair is linked, reverse stays
                // false. Example: for nodes A, B, C where A.Parent is B, the first pair sets
                // reverse to true.
                int n = 0;
                if (0 < nodes.Count - 1)
                {
                    do
                    {
                        if (ReferenceEquals(nodes[n + 1].Parent, nodes[n]))
                        {
                            break;
                        }
                        else if (ReferenceEquals(nodes[n + 1], nodes[n].Parent))
                        {
                            reverse = true;
                            break;
                        }
                        n++;
                    } while (n < nodes.Count - 1);
                }
                // A purpose with reversed flow flips the direction found from the tree, so a
                // reversed list with a reversed purpose ends up not reversed.
                if (purpose != null && purpose.IsFlowReverse())
                {
                    reverse = !reverse;
                }

                // bendRouteIDs is handed to Calc_RemoveBendRoute together with the entity
                // collection. Later it decides whether a pipe's segment is taken from its bend
                // centre points.
                UInt32Collection bendRouteIDs = new UInt32Collection();
                Calc_RemoveBendRoute(ref entities, bendRouteIDs);

                // The entities are copied in the order entities.Values yields them, and the whole
                // list is reversed when reverse is set, so the loop below meets them in the chosen
                // direction.
                List<DbEntity> entityArray = new List<DbEntity>();
                foreach (DbEntity entity in entities.Values)
                {
                    entityArray.Add(entity);
                }
                if (reverse)
                {
                    entityArray.Reverse();
                }

                // hIntervals keeps only the intervals made in this call, so the joint-length pass
                // at the end does not touch intervals that were already in set.
                List<LiftingHeightInterval> hIntervals = new List<LiftingHeightInterval>();
                hIntervals.Add(interval);

                // calcEntities collects the pipes of the interval being built. It is emptied each
                // time an interval is closed, and its contents become that interval's SingleIDs.
                DbEntities calcEntities = new DbEntities();
                foreach (DbEntity tmpDb in entityArray)
                {
                    Pipe pipe = tmpDb as Pipe;
                    if (pipe != null)
                    {
                        // Once the interval has a pipe, a pipe with other parts, or any pipe when
                        // a flow volume is already stored, is tested for a break. The inner test
                        // keeps the same interval when flow volume is near, velocity is the same
                        // and parts match, so only a change of pipe, flow or velocity starts a new
                        // interval.
                        if (interval.PipePartsID != null &&
                            (interval.PipePartsID != pipe.PartsID ||
                             interval.FlowVolume != 0.0))
                        {
                            if (!(Calc.IsNearValue(interval.FlowVolume, pipe.FlowVolume) &&
                                 interval.IsSameVelocity(pipe.FlowVelocity) &&
                                 interval.PipePartsID == pipe.PartsID))
                            {
                                // When the next pipe is smaller, the last joint or valve of the
                                // closing interval moves into the new interval, provided no pipe
                                // or machine comes after it. The IDs are scanned backwards down to
                                // index 1, so the first entry never moves. Example: if the IDs are
                                // pipe, joint, valve, the scan stops at the valve and that result
                                // moves.
                                LiftingHeightResult tmpResult = null;
                                if (interval.PipeSize > pipe.Size.Value1 && 1 < interval.IDs.Count)
                                {
                                    for (int i = interval.IDs.Count - 1; i > 0; i--)
                                    {
                                        uint tmpID = interval.IDs[i];
                                        if (interval.Results.ContainsKey(tmpID))
                                            tmpResult = interval.Results[tmpID];
                                        if (tmpResult.IsJoint() || tmpResult.IsValve())
                                            break;
                                        else if (tmpResult.IsPipe() || tmpResult.IsMachine())
                                        {
                                            tmpResult = null;
                                            break;
                                        }
                                    }
                                }
                                // The chosen fitting is taken out of the old interval here and is
                                // only set into the new interval after the new interval's pipe
                                // data are filled in.
                                if (tmpResult != null) interval.Remove(tmpResult);
                                // Closing the interval: the pipes gathered since the last break
                                // become its SingleIDs, and it is marked as continuing into the
                                // next.
                                interval.SingleIDs.AddRange(
                                    Calc_GetSingleIDs(database, calcEntities));
                                calcEntities.Clear();
                                interval.ConnectedNext = true;

                                // The new interval takes its pipe data from the pipe that caused
                                // the break, and ConnectedBefore links it to the interval just
                                // closed.
                                interval = new LiftingHeightInterval();
                                interval.ExternalID = database.ExternalID;
                                set.Add(interval);
                                hIntervals.Add(interval);
                                interval.ConnectedBefore = true;
                                interval.FlowVolume = pipe.FlowVolume;
                                interval.Velocity = pipe.FlowVelocity;
                                interval.PipePartsID = pipe.PartsID;
                                interval.PipeKind = Calc_GetPipeKind(pipe);
                                if (useDW)
                                {
                                    // Both pressure-loss sources are divided by 1000 before
                                    // storing, e.g. a value of 250 becomes 0.25.
                                    interval.PressureLossUnit = (pipe.get_PressureLossUnit(set.Temperature) / 1000d);
                                }
                                else
                                {
                                    interval.PressureLossUnit = (pipe.PressureLossUnitHW / 1000d);
                                }
                                interval.PipeSize = pipe.Size.Value1;
                                interval.UnfixedSize = pipe.UnfixedSize;
                                interval.PipeName = pipe.PartsName;
                                interval.DisplayRubber = showRubber;
                                if (tmpResult != null) interval.Set(tmpResult);
                            }
                        }
                        else
                        {
                            // Same interval: the first pipe supplies parts, kind, size and name.
                            // Flow volume, velocity and pressure loss are copied from the current
                            // pipe for as long as the interval's flow volume is still 0.
                            if (interval.PipePartsID == null)
                            {
                                interval.PipePartsID = pipe.PartsID;
                                interval.PipeKind = Calc_GetPipeKind(pipe);
                                interval.PipeSize = pipe.Size.Value1;
                                interval.PipeName = pipe.PartsName;
                            }
                            if (interval.FlowVolume == 0.0)
                            {
                                interval.FlowVolume = pipe.FlowVolume;
                                interval.Velocity = pipe.FlowVelocity;
                                if (useDW)
                                {
                                    interval.PressureLossUnit = (pipe.get_PressureLossUnit(set.Temperature) / 1000d);
                                }
                                else
                                {
                                    interval.PressureLossUnit = (pipe.PressureLossUnitHW / 1000d);
                                }
                            }
                            // UnfixedSize and DisplayRubber are overwritten by every pipe, so the
                            // last pipe of the interval decides UnfixedSize.
                            interval.UnfixedSize = pipe.UnfixedSize;
                            interval.DisplayRubber = showRubber;
                        }

                        calcEntities.Add(tmpDb);
                        LiftingHeightResult result = new LiftingHeightResult();
                        result.ID = pipe.ID;
                        result.CalcdPartsID = pipe.PartsID.Clone();
                        // The centre-line length including bends is scaled by 0.001, so 2500
                        // becomes 2.5.
                        result.Length = pipe.BendLengthCenterLines * 0.001d;
                        result.ObjectType = LiftingHeightResult.ResultTypes.Pipe;
                        result.ObjectName = pipe.PartsItemName;
                        Line segment = new Line();
                        // A pipe listed in bendRouteIDs takes its segment from its bend centre
                        // start and end points. Its end node is the container node of the last
                        // pipe in its own bend route IDs. Both kinds of segment are then passed to
                        // Calc_UpdatePointsToJunction with the nodes at their ends.
                        if (bendRouteIDs.Contains(pipe.ID))
                        {
                            segment.S = pipe.BendCenterStartPoint;
                            segment.E = pipe.BendCenterEndPoint;

                            ContainerNode startNode = pipe.GetContainerNode();

                            ContainerNode endNode = null;
                            List<uint> tmpBendRouteIDs = pipe.GetBendRouteIDs();
                            int endIndex = tmpBendRouteIDs.Count - 1;

                            Pipe lastPipe = database.FindEntity(tmpBendRouteIDs[endIndex]) as Pipe;
                            // If the last bend-route entry is not a pipe, endNode stays null when
                            // passed on.
                            if (lastPipe != null)
                            {
                                endNode = lastPipe.GetContainerNode();
                            }
                            Calc_UpdatePointsToJunction(database, startNode, endNode, ref segment);
                        }
                        else
                        {
                            ContainerNode containerNode = pipe.GetContainerNode();
                            segment = containerNode.Movement.GetLine();
                            Calc_UpdatePointsToJunction(database, containerNode, containerNode, ref segment);
                        }
                        // Only the purpose's reversed flow swaps start and end here; the tree
                        // direction held in reverse does not.
                        if (purpose != null && purpose.IsFlowReverse())
                        {
                            result.StartPoint = segment.E;
                            result.EndPoint = segment.S;
                        }
                        else
                        {
                            result.StartPoint = segment.S;
                            result.EndPoint = segment.E;
                        }
                        Box box = new ValleLia.Math.Box();
                        if (pipe.Calc_GetBendBoundingBox(ref box))
                        {
                            result.BoundingBox = box;
                        }
                        else
                        {
                            Box bbox = pipe.GetBoundingBox();
                            result.BoundingBox = bbox;
                        }

                        interval.Set(result);
                    }
                    else
                    {
                        // Other facility entities give a point result, with the same start and end
                        // point. Joint and valve lengths are filled in by the pass after the loop.
                        FacilityEntity entity = tmpDb as FacilityEntity;
                        if (entity != null)
                        {
                            LiftingHeightResult result = new LiftingHeightResult();
                            result.ID = entity.ID;
                            result.CalcdPartsID = entity.PartsID.Clone();
                            // Position and box come from the main entity of the entity's container
                            // node when it can be found, otherwise from the entity itself.
                            // Machines use the centre of their box instead of their base point.
                            uint mainID = entity.GetContainerNode().GetMainNode().ID;
                            FacilityEntity mainEntity = null;
                            if (mainID != entity.ID)
                            {
                                mainEntity = database.FindEntity(mainID) as FacilityEntity;
                            }
                            if (mainEntity == null)
                            {
                                mainEntity = entity;
                            }
                            Point point = mainEntity.BasePoint;
                            Box box = mainEntity.GetBoundingBox();
                            if (mainEntity.IsMachine())
                            {
                                point = box.Median;
                            }
                            result.StartPoint = point;
                            result.EndPoint = point;
                            result.BoundingBox = box;

                            // Machines are tested first; Valve and Joint are then matched by exact
                            // type, so a subclass of either falls to Etc.
                            if (entity.IsMachine())
                            {
                                result.ObjectType = LiftingHeightResult.ResultTypes.Machine;
                                result.ObjectName = "";
                            }
                            else if (entity.GetType() == typeof(Valve))
                            {
                                LiftingHeightResult.ResultKinds objectKind =
                                    LiftingHeightResult.ResultKinds.None;
                                result.ObjectType = LiftingHeightResult.ResultTypes.Valve;
                                result.ObjectName = Calc_GetValveObjectName(entity,
                                    ref objectKind);
                                result.ObjectKind = objectKind;
                            }
                            else if (entity.GetType() == typeof(Joint))
                            {
                                LiftingHeightResult.ResultKinds objectKind =
                                    LiftingHeightResult.ResultKinds.None;
                                result.ObjectType = LiftingHeightResult.ResultTypes.Joint;
                                // Unlike the valve case, joint naming also receives the node list
                                // and the chosen direction.
                                result.ObjectName = Calc_GetJointObjectName(
                                    entity,
                                    nodes,
                                    reverse,
                                    ref objectKind);
                                result.ObjectKind = objectKind;
                            }
                            else
                            {
                                result.ObjectType = LiftingHeightResult.ResultTypes.Etc;
                                result.ObjectName = "";
                            }

                            interval.Set(result);
                        }
                    }
                }

                // Runs after all results are placed, so it is given the whole set with its final
                // intervals, including any intervals set held before this call.
                Calc_AdjustTerminalPointsOnWedge(database, set, nodes, reverse);

                // Joint and valve lengths come from the calculation table, keyed by the interval's
                // pipe kind and size and the fitting's kind. Results with kind None, or in an
                // interval without pipe parts, keep their length.
                foreach (LiftingHeightInterval tmpHInterval in hIntervals)
                {
                    foreach (LiftingHeightResult result in
                        tmpHInterval.Results.Values)
                    {
                        if (!result.IsPipe() && !result.IsMachine() && !result.IsEtc() && result.ObjectKind != LiftingHeightResult.ResultKinds.None && tmpHInterval.PipePartsID != null)
                        {
                            result.Length = Application.CalculationTables.GetJointLength(tmpHInterval.PipeKind, tmpHInterval.PipeSize, result.ObjectKind);
                        }
                    }
                }

                // The interval still open at the end has not been flushed in the loop, so the
                // remaining pipes become its SingleIDs here.
                if (calcEntities.Count > 0 && interval != null)
                {
                    interval.SingleIDs.AddRange(
                        Calc_GetSingleIDs(database, calcEntities));
                }
            }
        }

        /// <summary>
        /// Fills set with StaticPressureInterval objects for one piece of a route. allNodes is the
        /// whole route and is only passed on to Calc_GetStaticPressureResults. Returns without
        /// changes when nodes or set is null.
        /// </summary>
        protected static void Calc_SetStaticPressureInterval(StaticPressureSet set,
            Database database,
            List<ContainerNode> nodes,
            List<ContainerNode> allNodes,
            bool showRubber)
        {
            if (nodes != null && set != null)
            {
                // As in the lifting-height builder, set gains at least one interval before any
                // entity is examined.
                StaticPressureInterval interval = new StaticPressureInterval();
                interval.ExternalID = database.ExternalID;
                set.Add(interval);

                bool reverse = false;
                bool reverseForPurpose = false;
                Purpose purpose = null;
                DbEntities entities = new DbEntities();

                Dictionary<uint, ContainerNode> dNodes = 
                    new Dictionary<uint, ContainerNode>();
                // Junction nodes with an ID are kept here, so dividing fittings reach the loop
                // below.
                foreach (ContainerNode node in nodes)
                {
                    if (node.ID != 0)
                    {
                        dNodes[node.ID] = node;
                        DbEntity db = database.FindEntity(node.ID);
                        if (db != null)
                        {
                            if (purpose == null)
                            {
                                FacilityEntity fe = db as FacilityEntity;
                                if (fe != null && fe.EnablePropertyPurpose)
                                {
                                    purpose = fe.GetPurpose();
                                }
                            }
                            entities.Add(db);
                        }
                    }
                }

                // Same direction test as for lifting height, but a pair with a junction on either
                // side is skipped.
                int n = 0;
                if (0 < nodes.Count - 1)
                {
                    do
                    {
                        if (!nodes[n].Movement.IsJunction() &&
                            !nodes[n + 1].Movement.IsJunction())
                        {
                            if (ReferenceEquals(nodes[n + 1].Parent, nodes[n]))
                            {
                                break;
                            }
                            else if (ReferenceEquals(nodes[n + 1], nodes[n].Parent))
                            {
                                reverse = true;
                                break;
                            }
                        }
                        n++;
                    } while (n < nodes.Count - 1);
                }
                // reverseForPurpose keeps the purpose flip separate from the combined direction;
                // both flags are passed to Calc_GetStaticPressureResults.
                if (purpose != null && purpose.IsFlowReverse())
                {
                        reverse = !reverse;
                        reverseForPurpose = true;
                }

                // Bend-route IDs are not collected here, so null is passed.
                Calc_RemoveBendRoute(ref entities, null);

                List<DbEntity> entityArray = new List<DbEntity>();
                foreach (DbEntity entity in entities.Values)
                {
                    entityArray.Add(entity);
                }
                if (reverse)
                {
                    entityArray.Reverse();
                }

                List<StaticPressureInterval> hIntervals = 
                    new List<StaticPressureInterval>();
                hIntervals.Add(interval);

                DbEntities calcEntities = new DbEntities();
                for (int i = 0; i < entityArray.Count; i++)
                {
                    DbEntity db = entityArray[i];
                    FacilityEntity entity = db as FacilityEntity;

                    if (entity != null)
                    {
                        // A fitting other than a pipe or duct ends the interval after its own
                        // result when it divides the flow. The new interval starts with AirVolume
                        // 0, so the next duct with results sets it.
                        if (!typeof(Pipe).IsInstanceOfType(entity) &&
                            !typeof(Duct).IsInstanceOfType(entity))
                        {
                            StaticPressureResults result =
                                new StaticPressureResults();

                            if (Calc_GetStaticPressureResults(entity,
                                allNodes, reverseForPurpose, reverse, result))
                            {
                                ContainerNode node = entity.GetContainerNode();
                                if (node != null)
                                {
                                    // A chamber divides when DivideSimulation is off and it has at
                                    // least three chained items; any other fitting divides when
                                    // its node has a T, X, W or Y shape. Chambers with
                                    // DivideSimulation set are already cut apart by the overload
                                    // below.
                                    bool divide;
                                    if (typeof(Chamber).IsInstanceOfType(entity))
                                    {
                                        Chamber chamber = entity as Chamber;
                                        divide = !chamber.DivideSimulation &&
                                            entity.ChainedItems != null &&
                                            entity.ChainedItems.Count >= 3;
                                    }
                                    else
                                    {
                                        divide = node.IsShapeT() || 
                                            node.IsShapeX() || 
                                            node.IsShapeW() || 
                                            node.IsShapeY();
                                    }

                                    // The dividing fitting's result stays in the closing interval,
                                    // and the loop moves on to the next entity with a fresh
                                    // interval.
                                    if (divide)
                                    {
                                        interval.Set(result);

                                        interval = new StaticPressureInterval();
                                        interval.ExternalID = database.ExternalID;
                                        set.Add(interval);
                                        hIntervals.Add(interval);

                                        interval.AirVolume = 0;
                                        interval.DisplayRubber = showRubber;

                                        continue;
                                    }

                                    interval.Set(result);
                                }
                            }
                        }
                        else
                        {
                            // A pipe or duct is added to calcEntities only when results are
                            // produced, and the first one with results gives the interval its air
                            // volume.
                            StaticPressureResults result =
                                new StaticPressureResults();

                            if (Calc_GetStaticPressureResults(entity,
                                allNodes, reverseForPurpose, reverse, result))
                            {
                                calcEntities.Add(db);

                                if (interval.AirVolume == 0)
                                {
                                    interval.AirVolume = entity.AirVolume;
                                    interval.DisplayRubber = showRubber;
                                }

                                // A result list containing a divide is cut into runs. After a
                                // divide item, near-zero-length duct items are dropped, and the
                                // next non-divide item starts a new run, so every run except
                                // possibly the last ends in divide items. Example: duct A, divide
                                // X, duct B of length 0, duct C, divide Y, duct E gives runs [A,
                                // X], [C, Y] and [E].
                                if (result.IsContainsDivide() == false)
                                {
                                    interval.Set(result);
                                }
                                else
                                {
                                    StaticPressureResults tmpResult =
                                        result.CloneClearList();
                                    List<StaticPressureResults> rresults =
                                        new List<StaticPressureResults>();

                                    for (int j = 0; j < result.Count; j++)
                                    {
                                        StaticPressureResult tmp =
                                            result.ResultList[j];

                                        if (tmpResult.Count > 0 && tmpResult.ResultList[tmpResult.Count - 1].IsDivide())
                                        {
                                            if (tmp.IsDuct() && Calc.IsNearZero(tmp.Length))
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                if (!tmp.IsDivide())
                                                {
                                                    rresults.Add(tmpResult);
                                                    tmpResult = result.CloneClearList();
                                                }
                                            }
                                        }
                                        tmpResult.Add(tmp);
                                    }
                                    if (tmpResult.Count > 0)
                                    {
                                        rresults.Add(tmpResult);
                                    }

                                    // Each run closes the current interval with ConnectedNext set
                                    // and flushes calcEntities into its SingleIDs. If the last run
                                    // does not end in a divide, that interval stays open for the
                                    // following entities with ConnectedNext cleared. Otherwise the
                                    // same entity is added again, so it also counts in the next
                                    // interval, which is linked by ConnectedBefore and takes the
                                    // air volume of the next run's first item. In the example
                                    // above, [A, X] and [C, Y] close two intervals and [E] stays
                                    // open in a third.
                                    for (int j = 0; j < rresults.Count; j++)
                                    {
                                        interval.Set(rresults[j]);
                                        interval.ConnectedNext = true;
                                        interval.StaticPressureIntervalSingleIDs.AddRange(Calc_GetSingleIDs(database, calcEntities));
                                        calcEntities.Clear();

                                        if (j == rresults.Count - 1)
                                        {
                                            if (rresults[j].ResultList[rresults[j].Count - 1].IsDivide() == false)
                                            {
                                                interval.ConnectedNext = false;
                                                break;
                                            }
                                        }
                                        calcEntities.Add(db);

                                        interval = new StaticPressureInterval();
                                        interval.ExternalID = database.ExternalID;
                                        set.Add(interval);
                                        hIntervals.Add(interval);

                                        interval.ConnectedBefore = true;
                                        if (rresults.Count - 1 > j)
                                        {
                                            interval.AirVolume = rresults[j + 1].ResultList[0].AirVolume;
                                        }
                                        interval.DisplayRubber = showRubber;
                                    }
                                }
                            }
                        }
                    }
                }

                // Fills missing velocities per interval. The first duct velocity seeds the value,
                // then every zero velocity takes the last nonzero velocity met before it. Example:
                // joint 0, duct 5, joint 0, duct 7, joint 0 becomes 5, 5, 5, 7, 7.
                foreach (StaticPressureInterval tmpHInterval in hIntervals)
                {
                    double ductVelocity = 0;

                    List<StaticPressureResult> tmList = tmpHInterval.GetAllResultList();
                    foreach (StaticPressureResult tmpItem in tmList)
                    {
                        if (tmpItem.IsDuct() && ductVelocity == 0)
                        {
                            ductVelocity = tmpItem.Velocity;
                        }
                    }
                    foreach (StaticPressureResult tmpItem in tmList)
                    {
                        if (tmpItem.Velocity != 0)
                        {
                            ductVelocity = tmpItem.Velocity;
                        }
                        else
                        {
                            tmpItem.Velocity = ductVelocity;
                        }
                    }
                }
                // The interval left open at the end receives the remaining collected entities as
                // its SingleIDs.
                if (calcEntities.Count > 0 && interval != null)
                {
                    interval.StaticPressureIntervalSingleIDs.AddRange(
                        Calc_GetSingleIDs(database, calcEntities));
                }
            }
        }

        /// <summary>
        /// Cuts the route at junction nodes whose entity is not a chamber, or is a chamber with
        /// DivideSimulation set, and runs the builder above on each piece with the full route as
        /// allNodes. The junction is added before the test, so it ends the piece before it. A cut
        /// is only made when the piece has more than one node, so a junction at the very start
        /// stays with the nodes that follow it. Example: P1, J, P2, P3 with J dividing gives [P1,
        /// J] and [P2, P3].
        /// </summary>
        protected static void Calc_SetStaticPressureInterval(StaticPressureSet set,
            Database database,
            List<ContainerNode> nodes,
            bool showRubber)
        {
            List<ContainerNode> tmpNodes = new List<ContainerNode>();
            foreach (ContainerNode node in nodes)
            {
                tmpNodes.Add(node);

                if (node.ID != 0 && node.Movement.IsJunction())
                {
                    Chamber chamber = database.FindEntity(node.ID) as Chamber;
                    if (chamber == null || chamber.DivideSimulation)
                    {
                        if (tmpNodes.Count > 1)
                        {
                            Calc_SetStaticPressureInterval(set, database, tmpNodes, nodes, showRubber);
                            tmpNodes.Clear();
                        }
                    }
                }
            }
            // Nodes after the last cut, or the whole route when no cut was made, form the final
            // piece.
            if (tmpNodes.Count > 0)
            {
                Calc_SetStaticPressureInterval(set, database, tmpNodes, nodes, showRubber);
            }
        }

        /// <summary>
        /// Returns the nodes between node1 and node2 as found by GetBetweenNodesWithBox, or null
        /// when either end is null or no list is returned.
        /// </summary>
        protected static List<ContainerNode> Calc_GetIntervalNodes(Database database,
            ContainerNode node1, ContainerNode node2)
        {
            if (node1 != null && node2 != null)
            {
                List<ContainerNode> nodes = node1.GetBetweenNodesWithBox(database, node2);
                if (nodes == null)
                {
                    return null;
                }
                return nodes;
            }
            return null;
        }

        /// <summary>
        /// Widens nodes outward from both ends until a walk reaches a junction, a node already in
        /// exists or a branch leading outside the set's entities. exists is shared across calls:
        /// the walks read it to stop, and every nonzero node ID left in nodes is added to it at the
        /// end.
        /// </summary>
        private static void Calc_ExpandNodes(List<ContainerNode> nodes, LiftingHeightSet set, Dictionary<uint, bool> exists)
        {
            // A lone node with fewer than three neighbours is first given its neighbours not yet
            // in exists: neighbour 0 goes in front and any other goes at the back. This gives the
            // walks below two ends to start from.
            if (nodes.Count == 1 && nodes[0].NodeCount < 3)
            {
                ContainerNode startNode = nodes[0];
                for (int n = 0; n < startNode.NodeCount; n++)
                {
                    if (!exists.ContainsKey(startNode.get_Node(n).ID))
                    {
                        if (n == 0)
                        {
                            nodes.Insert(0, startNode.get_Node(0));
                        }
                        else
                        {
                            nodes.Add(startNode.get_Node(n));
                        }
                    }
                }
            }

            ContainerNode node;
            ContainerNode preNode;
            ContainerNode next;
            ContainerNode backNext;
            // entities holds the IDs of everything already in set; at a branching node a walk only
            // continues into a neighbour listed here.
            Dictionary<uint, bool> entities = set.GetAllEntityIDs();
            if (nodes.Count >= 2)
            {
                node = nodes[0];
                next = nodes[1];
                // first lets the start node pass the exists check even when its ID is already
                // recorded.
                bool first = true;
                bool reachedEnd = false;
                ContainerNode droppedNode = null;
                if (node != null)
                {
                    // Backward walk, where next is the node the walk came from. A node with two
                    // neighbours continues through GetNodeToBranchingNodeOfOtherNodeSide with
                    // next. A branching node continues into its first neighbour other than next
                    // whose ID is in entities. Each visited node is recorded in exists, and each
                    // new node is inserted at the front.
                    do
                    {
                        if (node.Movement.IsJunction() ||
                            (exists.ContainsKey(node.ID) && !first))
                        {
                            break;
                        }
                        first = false;
                        exists[node.ID] = true;
                        backNext = null;
                        if (node.NodeCount == 2)
                        {
                            backNext = node.GetNodeToBranchingNodeOfOtherNodeSide(next);
                        }
                        else if (2 < node.NodeCount)
                        {
                            for (int n = 0; n < node.NodeCount; n++)
                            {
                                if (ReferenceEquals(node.get_Node(n), next) ||
                                    !entities.ContainsKey(node.get_Node(n).ID))
                                {
                                    continue;
                                }
                                backNext = node.get_Node(n);
                                break;
                            }
                        }

                        if (backNext == null)
                        {
                            reachedEnd = true;
                            break;
                        }

                        next = node;
                        node = backNext;
                        // The walk stops without adding the new node when it has just left a wedge
                        // node toward a non-junction, or when the new node was already recorded or
                        // listed.
                        if ((next.IsWedgeNode() && !backNext.Movement.IsJunction()) ||
                            exists.ContainsKey(backNext.ID) || nodes.Contains(backNext))
                        {
                            break;
                        }
                        nodes.Insert(0, backNext);
                    } while (true);
                    // If the walk ended at a branching node with no usable neighbour, that node is
                    // removed from the front, although its ID was already recorded in exists.
                    // droppedNode keeps it for the forward walk.
                    if (reachedEnd && node.NodeCount > 2 && 1 < nodes.Count)
                    {
                        droppedNode = nodes[0];
                        nodes.RemoveAt(0);
                    }
                }

                node = nodes[nodes.Count - 1];
                // With only one node left, the walk came from the dropped end node.
                preNode = 1 < nodes.Count ? nodes[nodes.Count - 2] : droppedNode;
                first = true;
                reachedEnd = false;
                if (node != null)
                {
                    // Forward walk from the last node: mirrors the backward walk but appends, and
                    // it records nothing in exists until the loop at the end.
                    do
                    {
                        if (node.Movement.IsJunction() ||
                            (exists.ContainsKey(node.ID) && !first))
                        {
                            break;
                        }

                        first = false;
                        next = null;
                        if (node.NodeCount == 2)
                        {
                            next = node.GetNodeToBranchingNodeOfOtherNodeSide(preNode);
                        }
                        else if (2 < node.NodeCount)
                        {
                            for (int n = 0; n < node.NodeCount; n++)
                            {
                                if (ReferenceEquals(node.get_Node(n), preNode) ||
                                    !entities.ContainsKey(node.get_Node(n).ID))
                                {
                                    continue;
                                }
                                next = node.get_Node(n);
                                break;
                            }
                        }

                        if (next == null)
                        {
                            reachedEnd = true;
                            break;
                        }

                        preNode = node;
                        node = next;
                        if ((preNode.IsWedgeNode() && !next.Movement.IsJunction()) ||
                            exists.ContainsKey(next.ID) || nodes.Contains(next))
                        {
                            break;
                        }
                        nodes.Add(next);
                    } while (true);
                    // A branching dead end reached by the forward walk is removed from the back in
                    // the same way.
                    if (reachedEnd && node.NodeCount > 2 && 1 < nodes.Count)
                    {
                        nodes.RemoveAt(nodes.Count - 1);
                    }
                }
            }

            // Every nonzero ID left in nodes is recorded, so later calls stop at these nodes.
            foreach (ContainerNode tmpNode in nodes)
            {
                if (tmpNode.ID != 0)
                {
                    exists[tmpNode.ID] = true;
                }
            }
        }
    }
}
