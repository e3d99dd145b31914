/*
 * Recomputes the simulation interval sets stored for lifting height (pipes) and static pressure
 * (ducts) against the current routing model, and refreshes the simulation panel when a changed
 * system is on display. Calc_UpdateSimulationPanel picks the kinds to update from the CalcType
 * flags. Each static updater walks the document's sorted systems and builds a new set with the
 * matching GetNew method. It compares that set with the stored one, writes back only the sets that
 * differ, and records their IDs to decide whether the panel list must be redrawn. Each GetNew
 * method divides a working copy, resolves every interval into a node run, expands and merges
 * adjacent runs, and builds the intervals again. It then restores user input and, when the
 * interval count is unchanged, the per-interval panel flags.
 */
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Primitives;
using System.Collections.Generic;
using ValleLia.Web;
using System.Linq;
using System;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        //持ち上げ高さの更新
        protected void Calc_UpdateLiftingHeight()
        {//シミュレーションパネルがあるか
            // The instance wrapper only forwards when the database has a panel; the static
            // overload repeats the null check, so this guard just avoids the call.
            if (this.database.SimulationPanel != null)
            {Calc_UpdateLiftingHeight(this.database, this.database.SimulationPanel);}
        }
        //静圧の更新
        protected void Calc_UpdateStaticPressure()
        {//シミュレーションパネルがあるか
            if (this.database.SimulationPanel != null)
            {Calc_UpdateStaticPressure(this.database, this.database.SimulationPanel);}
        }
        // 持ち上げ高さの更新
        public static void Calc_UpdateLiftingHeight(ValleLia.Databases.Database database, SimulationPanel simulationPanel)
        {
            // With a null panel nothing is recomputed at all, so the sets stored in the database
            // are left as they are even though they do not depend on the panel.
            if (simulationPanel != null)
            {
                // The as-cast returns null both when the document is absent and when it has
                // another type; in either case the method ends without touching the panel,
                // including its combo box.
                SimulationDocumentLiftingHeight liftingHeightDocument = database.get_SimulationDocument(SimulationClassification.LiftingHeight) as SimulationDocumentLiftingHeight;
                if (liftingHeightDocument != null)
                {
                    // Collects the IDs of systems whose set actually changed; it is consulted only
                    // afterwards, to decide whether the visible list needs a redraw.
                    HashSet<uint> hashSet = new HashSet<uint>();
                    foreach (SimulationSystem simulationSystem in liftingHeightDocument.GetSortedSystems())
                    {
                        // Only SimulationSystemLiftingHeight systems carry a set; any other system
                        // leaves looper null and is skipped. The clone means the stored set is
                        // never modified during the rebuild, only replaced by SetLiftingHeightSet.
                        LiftingHeightSet looper = null;
                        if (typeof(SimulationSystemLiftingHeight).IsInstanceOfType(simulationSystem))
                        {
                            looper = ((SimulationSystemLiftingHeight)simulationSystem).GetLiftingHeightSet().Clone();
                        }
                        if (looper != null)
                        {
                            LiftingHeightSet liftingHeightSet = Command.Calc_UpdateStaticPressure_GetNewLiftingHeightSet(database, looper);
                            // Equals decides whether anything changed; an unchanged system keeps
                            // its existing set object and its ID stays out of hashSet.
                            if (!looper.Equals(liftingHeightSet))
                            {
                                if (typeof(SimulationSystemLiftingHeight).IsInstanceOfType(simulationSystem))
                                {
                                    ((SimulationSystemLiftingHeight)simulationSystem).SetLiftingHeightSet(liftingHeightSet);
                                }
                                hashSet.Add(simulationSystem.ID);
                            }
                        }
                    }
                    // The list is redrawn only when the panel is currently showing lifting height;
                    // updates for a hidden classification change data but not the view.
                    if (simulationPanel.SelectedSimulationClassification == SimulationClassification.LiftingHeight)
                    {
                        // With a group selected, the first changed member triggers the redraw and
                        // break stops further ones. Example: group holds systems 3, 5 and 7 and
                        // hashSet is {5, 9}; system 5 matches, so the panel redraws once.
                        if (liftingHeightDocument.IsSelectedSystemGroup)
                        {
                            foreach (SimulationSystem simulationSystem2 in liftingHeightDocument.GetSystemsInGroup(liftingHeightDocument.SelectedSystemGroup.ID))
                            {
                                if (hashSet.Contains(simulationSystem2.ID))
                                {
                                    simulationPanel.SimulationClearRubber();
                                    simulationPanel.SimulationUpdateList();
                                    break;
                                }
                            }
                        }
                        else if (liftingHeightDocument.SelectedSystem != null && hashSet.Contains(liftingHeightDocument.SelectedSystem.ID))
                        {
                            simulationPanel.SimulationClearRubber();
                            simulationPanel.SimulationUpdateList();
                        }
                    }
                    // The combo box is refreshed whenever the document exists, whether or not any
                    // set changed.
                    simulationPanel.SimulationSetComboBox();
                }
            }
        }

        // 静圧の更新
        /// <summary>
        /// The static pressure counterpart of Calc_UpdateLiftingHeight: each system's static
        /// pressure set is rebuilt against the current routes and written back where it changed;
        /// the panel's list is refreshed when a changed system is shown.
        /// </summary>
        public static void Calc_UpdateStaticPressure(ValleLia.Databases.Database database, SimulationPanel simulationPanel)
        {
            if (simulationPanel != null)
            {
                SimulationDocumentStaticPressure staticPressureDocument = database.get_SimulationDocument(SimulationClassification.StaticPressure) as SimulationDocumentStaticPressure;
                if (staticPressureDocument != null)
                {
                    HashSet<uint> hashSet = new HashSet<uint>();
                    foreach (SimulationSystem simulationSystem in staticPressureDocument.GetSortedSystems())
                    {
                        // Unlike the lifting height path, the stored set is not cloned here;
                        // Calc_UpdateStaticPressure_GetNewPressureSet clones it as its first step,
                        // so the stored set is still untouched until SetStaticPressureSet.
                        SimulationSystemStaticPressure staticPressureSystem = simulationSystem as SimulationSystemStaticPressure;
                        StaticPressureSet looper = staticPressureSystem != null ? staticPressureSystem.GetStaticPressureSet() : null;
                        if (looper != null)
                        {
                            StaticPressureSet staticPressureSet = Command.Calc_UpdateStaticPressure_GetNewPressureSet(database, looper);
                            if (!looper.Equals(staticPressureSet))
                            {
                                // staticPressureSystem cannot be null here, because looper is only
                                // non-null when the cast succeeded.
                                staticPressureSystem.SetStaticPressureSet(staticPressureSet);
                                hashSet.Add(simulationSystem.ID);
                            }
                        }
                    }
                    if (simulationPanel.SelectedSimulationClassification == SimulationClassification.StaticPressure)
                    {
                        // SelectedSystemGroup is dereferenced only under IsSelectedSystemGroup, so
                        // that flag must imply a group is set.
                        if (staticPressureDocument.IsSelectedSystemGroup)
                        {
                            foreach (SimulationSystem simulationSystem2 in staticPressureDocument.GetSystemsInGroup(staticPressureDocument.SelectedSystemGroup.ID))
                            {
                                if (hashSet.Contains(simulationSystem2.ID))
                                {
                                    simulationPanel.SimulationClearRubber();
                                    simulationPanel.SimulationUpdateList();
                                    break;
                                }
                            }
                        }
                        else if (staticPressureDocument.SelectedSystem != null && hashSet.Contains(staticPressureDocument.SelectedSystem.ID))
                        {
                            simulationPanel.SimulationClearRubber();
                            simulationPanel.SimulationUpdateList();
                        }
                    }
                    // As in the lifting height path, the combo box is refreshed whenever the
                    // document exists, whether or not any set changed.
                    simulationPanel.SimulationSetComboBox();
                }
            }
        }

        //新しい静圧セットの取得
        private static StaticPressureSet Calc_UpdateStaticPressure_GetNewPressureSet(ValleLia.Databases.Database database, StaticPressureSet originSet)
        {
            // staticPressureSet is the working copy that gets divided and consumed; origin keeps
            // the pre-division intervals for restoring panel flags at the end; destination
            // receives the rebuilt intervals.
            StaticPressureSet staticPressureSet = originSet.Clone();
            StaticPressureSet origin = staticPressureSet.Clone();
            StaticPressureSet destination = new StaticPressureSet();
            // destination starts as a new set filled by CopyNoIntervals from the working copy; its
            // intervals are added later, one per merged segment, by
            // Calc_SetStaticPressureInterval.
            destination.CopyNoIntervals(staticPressureSet);
            // Division runs after origin was cloned, so origin.IntervalCount is the count before
            // division; the flag restore at the end compares against that count.
            Command.Calc_CheckAndDivideStaticPressureSet(database, staticPressureSet);
            // These three lists run in parallel: index i holds a segment's nodes, its rubber flag
            // and the database it came from. Every merge below removes the same index from all
            // three to keep them aligned.
            List<List<ContainerNode>> list = new List<List<ContainerNode>>();
            List<bool> rubberFlags = new List<bool>();
            List<ValleLia.Databases.Database> segmentDatabases = new List<ValleLia.Databases.Database>();
            for (int i = 0; i < staticPressureSet.IntervalCount; i++)
            {
                StaticPressureInterval staticPressureInterval = staticPressureSet.get_Interval(i);
                ValleLia.Databases.Database database2;
                // An ExternalID of 0 means the interval belongs to the host database; otherwise
                // the referenced database is looked up, and an interval whose reference is not
                // found produces no segment.
                if (staticPressureInterval.ExternalID == 0U)
                {
                    database2 = database;
                }
                else
                {
                    ValleLia.Databases.ExternalReferenceDatabases.Item item = database.ExternalReferenceDatabases.Find(staticPressureInterval.ExternalID);
                    if (item == null)
                    {continue;}
                    database2 = item.Database;
                }
                FacilityEntity facilityEntity = null;
                FacilityEntity facilityEntity2 = null;
                // Scans the IDs from the front for the first one that resolves to a
                // FacilityEntity; missing IDs and non-facility entities are passed over. Example:
                // IDs [10, 11, 12] with 10 deleted gives entity 11 as the start.
                int j = 0;
                if (0 < staticPressureInterval.IDs.Count)
                {
                    do
                    {
                        facilityEntity = (database2.FindEntity(staticPressureInterval.IDs[j]) as FacilityEntity);
                        if (facilityEntity != null)
                        {break;}
                        j++;
                    } while (j < staticPressureInterval.IDs.Count);
                }
                // Same scan from the back for the end entity. If no ID resolves, both stay null
                // and the interval is dropped; with only one resolvable ID, start and end are the
                // same entity.
                int k = staticPressureInterval.IDs.Count - 1;
                if (k >= 0)
                {
                    do
                    {
                        facilityEntity2 = (database2.FindEntity(staticPressureInterval.IDs[k]) as FacilityEntity);
                        if (facilityEntity2 != null)
                        {break;}
                        k--;
                    } while (k >= 0);
                }
                if (facilityEntity != null && facilityEntity2 != null)
                {
                    ContainerNode containerNode = facilityEntity.ContainerNode;
                    ContainerNode containerNode2 = facilityEntity2.ContainerNode;
                    if (containerNode != null && containerNode2 != null)
                    {
                        // The node run between the two ends is found with the interval's IDs as a
                        // guide; a null result drops the interval, so list can end up shorter than
                        // the interval count.
                        List<ContainerNode> segmentNodes = containerNode.GetBetweenNodesWithBox(database2, containerNode2, staticPressureInterval.IDs);
                        if (segmentNodes != null)
                        {
                            list.Add(segmentNodes);
                            rubberFlags.Add(staticPressureInterval.DisplayRubber);
                            segmentDatabases.Add(database2);
                        }
                    }
                }
            }
            // Keys pair the segment database's ExternalID with the node ID, so equal IDs from
            // different databases stay distinct; nodes with ID 0 are left out. The map is complete
            // before any expansion, so each Calc_ExpandNodes call sees the nodes of every segment,
            // not only its own.
            Dictionary<EntityKey, bool> dictionary = new Dictionary<EntityKey, bool>();
            for (int l = 0; l < list.Count; l++)
            {
                for (int m = 0; m < list[l].Count; m++)
                {
                    if (list[l][m].ID != 0U)
                    {
                        EntityKey key = new EntityKey(segmentDatabases[l].ExternalID, list[l][m].ID);
                        dictionary[key] = true;
                    }
                }
            }
            for (int n = 0; n < list.Count; n++)
            {
                Calc_ExpandNodes(segmentDatabases[n], list[n], dictionary);
            }
            // Port nodes are added only after expansion, because the ends inspected there are the
            // ends that expansion produced.
            Command.Calc_UpdateStaticPressure_GetNewPressureSet_ExpandNodesAfterFollow(segmentDatabases, list);
            // list.Count - 1 is re-read on every pass, so the bound shrinks as segments merge;
            // with zero or one segment the loop does not run.
            for (int segmentIndex = 0; segmentIndex < list.Count - 1; segmentIndex++)
            {
                ContainerNode lastNode = list[segmentIndex][list[segmentIndex].Count - 1];
                // A junction at either facing end blocks merging unless it resolves to a Chamber
                // whose DivideSimulation is false; non-chamber junctions and dividing chambers
                // keep the segments apart.
                if (lastNode.Movement.IsJunction())
                {
                    Chamber chamber = segmentDatabases[segmentIndex].FindEntity(lastNode.ID) as Chamber;
                    if (chamber == null || chamber.DivideSimulation)
                    {continue;}
                }
                ContainerNode firstNode = list[segmentIndex + 1][0];
                if (firstNode.Movement.IsJunction())
                {
                    // The chamber is looked up in the database of segment segmentIndex, not segmentIndex + 1. This
                    // only matters when the two segments come from different referenced databases.
                    Chamber chamber2 = segmentDatabases[segmentIndex].FindEntity(firstNode.ID) as Chamber;
                    if (chamber2 == null || chamber2.DivideSimulation)
                    {continue;}
                }
                // Adjacent segments are merged only when their facing ends connect directly. The
                // segmentIndex-- step re-tests the merged segment against the segment that now follows it,
                // so a run of connected segments collapses into one in a single pass.
                if (lastNode.IsBranchOrParentSide(firstNode))
                {
                    list[segmentIndex].AddRange(list[segmentIndex + 1]);
                    list.RemoveAt(segmentIndex + 1);
                    // A merged segment shows rubber if either part did, and the flag of the
                    // removed part is dropped with it.
                    if (rubberFlags[segmentIndex] || rubberFlags[segmentIndex + 1])
                    {rubberFlags[segmentIndex] = true;}
                    rubberFlags.RemoveAt(segmentIndex + 1);
                    segmentDatabases.RemoveAt(segmentIndex + 1);
                    segmentIndex--;
                }
                else if (object.ReferenceEquals(lastNode, firstNode))
                {
                    list[segmentIndex + 1].RemoveAt(0);
                    list[segmentIndex].AddRange(list[segmentIndex + 1]);
                    list.RemoveAt(segmentIndex + 1);
                    if (rubberFlags[segmentIndex] || rubberFlags[segmentIndex + 1])
                    {rubberFlags[segmentIndex] = true;}
                    rubberFlags.RemoveAt(segmentIndex + 1);
                    segmentDatabases.RemoveAt(segmentIndex + 1);
                    segmentIndex--;
                }
                else if (list[segmentIndex].Count >= 3 && list[segmentIndex + 1].Count >= 3 && list[segmentIndex][list[segmentIndex].Count - 2].ID == list[segmentIndex + 1][1].ID)
                {
                    list[segmentIndex + 1].RemoveRange(0, 3);
                    list[segmentIndex].AddRange(list[segmentIndex + 1]);
                    list.RemoveAt(segmentIndex + 1);
                    if (rubberFlags[segmentIndex] || rubberFlags[segmentIndex + 1])
                    {rubberFlags[segmentIndex] = true;}
                    rubberFlags.RemoveAt(segmentIndex + 1);
                    segmentDatabases.RemoveAt(segmentIndex + 1);
                    segmentIndex--;
                }
            }
            // The flattened list is built after all merges and handed to every interval, so each
            // interval is built with the whole route in view.
            List<ContainerNode> allNodes = new List<ContainerNode>();
            foreach (List<ContainerNode> collection in list)
            {
                allNodes.AddRange(collection);
            }
            for (int intervalIndex = 0; intervalIndex < list.Count; intervalIndex++)
            {
                Calc_SetStaticPressureInterval(destination, segmentDatabases[intervalIndex], list[intervalIndex], allNodes, rubberFlags[intervalIndex]);
            }
            // User input is taken from the divided working copy, not from origin, so it is matched
            // against the intervals as they stood after division.
            destination.KeepUserInput(staticPressureSet);
            // Panel flags are restored by position only when the counts match. Example: origin
            // with 3 intervals and destination with 2 after a merge skips the copy, so destination
            // keeps the OR-ed rubber flags from the merge.
            if (origin.IntervalCount == destination.IntervalCount)
            {
                for (int originIndex = 0; originIndex < origin.IntervalCount; originIndex++)
                {
                    StaticPressureInterval interval = origin.get_Interval(originIndex);
                    StaticPressureInterval interval2 = destination.get_Interval(originIndex);
                    interval2.PanelCollapse = interval.PanelCollapse;
                    interval2.DisplayRubber = interval.DisplayRubber;
                }
            }
            return destination;
        }
        // 各区間の両端の経路に接続された未登録のポートノードを区間に追加する
        private static void Calc_UpdateStaticPressure_GetNewPressureSet_ExpandNodesAfterFollow(List<ValleLia.Databases.Database> databaseList, List<List<ContainerNode>> nodesList)
        {
            // Only segments whose end node is a route can gain a port node. The start takes port 1
            // and the end takes port 2, swapped when the route's purpose reverses the flow.
            for (int i = 0; i < nodesList.Count; i++)
            {
                List<ContainerNode> list = nodesList[i];
                if (list.Count != 0)
                {
                    if (list[0].IsRoute())
                    {
                        bool firstReversed = false;
                        // A PurposeID of 0 or a purpose that does not resolve counts as normal
                        // flow direction.
                        if (list[0].PurposeID != 0U)
                        {
                            Purpose purpose = databaseList[i].FindEntity(list[0].PurposeID) as Purpose;
                            if (purpose != null)
                            {
                                firstReversed = purpose.IsFlowReverse();
                            }
                        }
                        FacilityEntity facilityEntity = databaseList[i].FindEntity(list[0].ID) as FacilityEntity;
                        ContainerNode containerNode;
                        if (firstReversed)
                        {
                            containerNode = facilityEntity.GetPortNode(2);
                        }
                        else
                        {
                            containerNode = facilityEntity.GetPortNode(1);
                        }
                        // Only port nodes with ID 0 are added, that is nodes that are not entities
                        // themselves. Shape B ports are added at any segment end, shape C only at
                        // the start of the first segment.
                        if (containerNode != null && containerNode.ID == 0U)
                        {
                            if (containerNode.IsShapeB() || (i == 0 && containerNode.IsShapeC()))
                            {
                                list.Insert(0, containerNode);
                            }
                        }
                    }
                    // A one-node segment has the same route node at both ends, so it can gain a
                    // port on each side; the front insert does not change which node is last.
                    ContainerNode containerNode2 = list[list.Count - 1];
                    if (containerNode2.IsRoute())
                    {
                        bool lastReversed = false;
                        if (containerNode2.PurposeID != 0U)
                        {
                            Purpose purpose2 = databaseList[i].FindEntity(containerNode2.PurposeID) as Purpose;
                            if (purpose2 != null)
                            {
                                lastReversed = purpose2.IsFlowReverse();
                            }
                        }
                        FacilityEntity facilityEntity2 = databaseList[i].FindEntity(containerNode2.ID) as FacilityEntity;
                        ContainerNode containerNode3;
                        if (lastReversed)
                        {
                            containerNode3 = facilityEntity2.GetPortNode(1);
                        }
                        else
                        {
                            containerNode3 = facilityEntity2.GetPortNode(2);
                        }
                        if (containerNode3 != null && containerNode3.ID == 0U)
                        {
                            // Mirrors the start rule: a shape C port is added only at the end of
                            // the last segment.
                            if (containerNode3.IsShapeB() || (i == nodesList.Count - 1 && containerNode3.IsShapeC()))
                            {
                                list.Add(containerNode3);
                            }
                        }
                    }
                }
            }
        }

        //持ち上げ高さ変更部分の計算更新
        private static ValleLia.Tools.LiftingHeightSet Calc_UpdateStaticPressure_GetNewLiftingHeightSet(ValleLia.Databases.Database database, ValleLia.Tools.LiftingHeightSet originSet)
        {
            // Follows the static pressure rebuild with these differences:
            // Calc_CheckAndDivideLiftionHeightSet divides the set, and GetBetweenNodes takes no
            // database. There is no port-node step, and no flattened node list is passed to the
            // interval builder.
            ValleLia.Tools.LiftingHeightSet liftingHeightSet = originSet.Clone();
            ValleLia.Tools.LiftingHeightSet origin = liftingHeightSet.Clone();
            ValleLia.Tools.LiftingHeightSet destination = new ValleLia.Tools.LiftingHeightSet();
            destination.CopyNoIntervals(liftingHeightSet);
            Command.Calc_CheckAndDivideLiftionHeightSet(database, liftingHeightSet);
            List<List<ContainerNode>> list = new List<List<ContainerNode>>();
            List<bool> rubberFlags = new List<bool>();
            List<ValleLia.Databases.Database> segmentDatabases = new List<ValleLia.Databases.Database>();
            for (int i = 0; i < liftingHeightSet.IntervalCount; i++)
            {
                LiftingHeightInterval liftingHeightInterval = liftingHeightSet.get_Interval(i);
                ValleLia.Databases.Database database2;
                if (liftingHeightInterval.ExternalID == 0U)
                {
                    database2 = database;
                }
                else
                {
                    ValleLia.Databases.ExternalReferenceDatabases.Item item = database.ExternalReferenceDatabases.Find(liftingHeightInterval.ExternalID);
                    if (item == null)
                    {continue;}
                    database2 = item.Database;
                }
                FacilityEntity facilityEntity = null;
                FacilityEntity facilityEntity2 = null;
                int j = 0;
                if (0 < liftingHeightInterval.IDs.Count)
                {
                    do
                    {
                        facilityEntity = (database2.FindEntity(liftingHeightInterval.IDs[j]) as FacilityEntity);
                        if (facilityEntity != null)
                        {break;}
                        j++;
                    } while (j < liftingHeightInterval.IDs.Count);
                }
                int k = liftingHeightInterval.IDs.Count - 1;
                if (k >= 0)
                {
                    do
                    {
                        facilityEntity2 = (database2.FindEntity(liftingHeightInterval.IDs[k]) as FacilityEntity);
                        if (facilityEntity2 != null)
                        {break;}
                        k--;
                    } while (k >= 0);
                }
                if (facilityEntity != null && facilityEntity2 != null)
                {
                    ContainerNode containerNode = facilityEntity.ContainerNode;
                    ContainerNode containerNode2 = facilityEntity2.ContainerNode;
                    if (containerNode != null && containerNode2 != null)
                    {
                        // Unlike the static pressure path, the run is found without the database
                        // argument, using only the end nodes and the interval's IDs.
                        List<ContainerNode> segmentNodes = containerNode.GetBetweenNodes(containerNode2, liftingHeightInterval.IDs);
                        if (segmentNodes != null)
                        {
                            list.Add(segmentNodes);
                            rubberFlags.Add(liftingHeightInterval.DisplayRubber);
                            segmentDatabases.Add(database2);
                        }
                    }
                }
            }
            // As in the static pressure path, the key set covers every segment before any
            // expansion, and nodes with ID 0 are excluded.
            Dictionary<EntityKey, bool> dictionary = new Dictionary<EntityKey, bool>();
            for (int l = 0; l < list.Count; l++)
            {
                for (int m = 0; m < list[l].Count; m++)
                {
                    if (list[l][m].ID != 0U)
                    {
                        EntityKey key = new EntityKey(segmentDatabases[l].ExternalID, list[l][m].ID);
                        dictionary[key] = true;
                    }
                }
            }
            for (int n = 0; n < list.Count; n++)
            {
                Calc_ExpandNodes(segmentDatabases[n], list[n], dictionary);
            }
            for (int segmentIndex = 0; segmentIndex < list.Count - 1; segmentIndex++)
            {
                // Segments merge only when neither facing end is a junction; there is no chamber
                // exception here, so any junction keeps segments apart.
                if (!list[segmentIndex][list[segmentIndex].Count - 1].Movement.IsJunction() && !list[segmentIndex + 1][0].Movement.IsJunction())
                {
                    // The segmentIndex-- after each merge re-tests the grown segment against its
                    // new neighbour, so a run of connected segments collapses in one pass.
                    if (list[segmentIndex][list[segmentIndex].Count - 1].IsBranchOrParentSide(list[segmentIndex + 1][0]))
                    {
                        list[segmentIndex].AddRange(list[segmentIndex + 1]);
                        list.RemoveAt(segmentIndex + 1);
                        if (rubberFlags[segmentIndex] || rubberFlags[segmentIndex + 1])
                        {rubberFlags[segmentIndex] = true;}
                        rubberFlags.RemoveAt(segmentIndex + 1);
                        segmentDatabases.RemoveAt(segmentIndex + 1);
                        segmentIndex--;
                    }
                    else if (object.ReferenceEquals(list[segmentIndex][list[segmentIndex].Count - 1], list[segmentIndex + 1][0]))
                    {
                        list[segmentIndex + 1].RemoveAt(0);
                        list[segmentIndex].AddRange(list[segmentIndex + 1]);
                        list.RemoveAt(segmentIndex + 1);
                        if (rubberFlags[segmentIndex] || rubberFlags[segmentIndex + 1])
                        {rubberFlags[segmentIndex] = true;}
                        rubberFlags.RemoveAt(segmentIndex + 1);
                        segmentDatabases.RemoveAt(segmentIndex + 1);
                        segmentIndex--;
                    }
                }
            }
            // One interval is built per remaining segment, so destination.IntervalCount equals the
            // number of segments left after merging.
            for (int intervalIndex = 0; intervalIndex < list.Count; intervalIndex++)
            {
                Calc_SetLiftingHeightInterval(destination, segmentDatabases[intervalIndex], list[intervalIndex], rubberFlags[intervalIndex]);
            }
            // User input and, when counts match, panel flags are carried over exactly as in the
            // static pressure rebuild.
            destination.KeepUserInput(liftingHeightSet);
            if (origin.IntervalCount == destination.IntervalCount)
            {
                for (int originIndex = 0; originIndex < origin.IntervalCount; originIndex++)
                {
                    ValleLia.Tools.LiftingHeightInterval liftingHeightInterval2 = origin.get_Interval(originIndex);
                    ValleLia.Tools.LiftingHeightInterval interval = destination.get_Interval(originIndex);
                    interval.PanelCollapse = liftingHeightInterval2.PanelCollapse;
                    interval.DisplayRubber = liftingHeightInterval2.DisplayRubber;
                }
            }
            return destination;
        }
        /// <summary>
        /// CalcType is a flag set: with both Pipe and Duct set, lifting height is updated first and
        /// static pressure second, and with neither set nothing happens.
        /// </summary>
        protected void Calc_UpdateSimulationPanel(Command.CalcType type)
        {
            if (type.HasFlag(Command.CalcType.Pipe))//配管の計算か
            {
                this.Calc_UpdateLiftingHeight();
            }
            if (type.HasFlag(Command.CalcType.Duct))//ダクトの計算か
            {
                this.Calc_UpdateStaticPressure();
            }
        }
    }
}
