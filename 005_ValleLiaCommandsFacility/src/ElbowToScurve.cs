/*
 * Converts duct fittings inside facility containers: two elbows into an S-curve, several elbows or
 * hoppers into one, one elbow or hopper into several, and an S-curve back into elbows.
 * OnInitialize picks the mode from the fourth command token and, for the two splitting modes, adds
 * a panel whose changes re-run the split without committing it. OnStart runs the other modes at
 * once and then commits or cancels, while the splitting modes stay open until OnEnter commits a
 * final run. The static OnCommandStatus enables the command only when the selection holds the
 * fitting kinds and counts the mode needs. In every mode the selection is expanded by GetEntities,
 * filtered by a Get* helper, grouped by container, and the geometry change itself is left to
 * Container methods.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Commands.Parts;

namespace ValleLia.Commands.Facility
{
    public class ElbowToScurve : Command
    {
        private SelectEntity selectEntity;
        /// <summary>
        /// Exists only in the ElbowToElbows and HopperToHoppers modes; otherwise it is null. Its
        /// DivCount, DivAngle and Reverse values are read on every run of the splitting
        /// conversions.
        /// </summary>
        private ElbowToScurvePanel elbowToElbowsPanel;
        /// <summary>
        /// ElbowsToScurve and ElbowsToScurve2 share the default branch of OnStart. The spiral path
        /// and the true flag passed to Container.ElbowToScurve apply only to ElbowsToScurve.
        /// </summary>
        public enum ElbowToScurveEditType { ElbowsToScurve, ElbowsToScurve2, ElbowsToElbow, HoppersToHopper, ElbowToElbows, HopperToHoppers, ScurveToElbows };
        private ElbowToScurveEditType editType = ElbowToScurveEditType.ElbowsToScurve;
        /// <summary>
        /// Returns false on an empty selection, so the command does not start. A missing fourth
        /// token, or one that matches no check below, leaves the mode at ElbowsToScurve. Note that
        /// the token "Scurve2" maps to ElbowsToScurve2.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            if (selectEntity.Count == 0)
                return false;

            // Resetting before the checks means an earlier initialization cannot leave a mode
            // behind when the token is absent.
            editType = ElbowToScurveEditType.ElbowsToScurve;
            if (cmd.Length >= 4 && cmd[3] == "Scurve2")
                editType = ElbowToScurveEditType.ElbowsToScurve2;
            if (cmd.Length >= 4 && cmd[3] == "ElbowsToElbow")
                editType = ElbowToScurveEditType.ElbowsToElbow;
            if (cmd.Length >= 4 && cmd[3] == "ElbowToElbows")
                editType = ElbowToScurveEditType.ElbowToElbows;
            if (cmd.Length >= 4 && cmd[3] == "HopperToHoppers")
                editType = ElbowToScurveEditType.HopperToHoppers;
            if (cmd.Length >= 4 && cmd[3] == "HoppersToHopper")
                editType = ElbowToScurveEditType.HoppersToHopper;
            if (cmd.Length >= 4 && cmd[3] == "ScurveToElbows")
                editType = ElbowToScurveEditType.ScurveToElbows;

            // Cleared so that OnShownContextForm and the split methods see no panel in the modes
            // that do not use one.
            elbowToElbowsPanel = null;
            if (editType == ElbowToScurveEditType.ElbowToElbows ||
                editType == ElbowToScurveEditType.HopperToHoppers)
            {
                // The constructor flag is true for elbows and false for hoppers.
                // OnShownContextForm passes the same flag when it builds its copy.
                elbowToElbowsPanel = new ElbowToScurvePanel(editType == ElbowToScurveEditType.ElbowToElbows);
                AddPanel(elbowToElbowsPanel, 20);
                elbowToElbowsPanel.OnPanelChanged += OnPanelChanged;
                // Reverse can be offered only when every selected elbow has equal sizes at both
                // ends (see IsSizeEqualsElbowOnly).
                if (editType == ElbowToScurveEditType.ElbowToElbows)
                    elbowToElbowsPanel.ReverseCheckBoxEnabled = IsSizeEqualsElbowOnly();
            }
            return true;
        }

        public override void OnStart()
        {
            if (ValleLia.Application.get_Debug("ラバー色表示"))
                RubberColorInRubberEntities = true;

            // Decides at the end whether pending entity updates are flushed or cancelled.
            bool isChanged = false;
            switch (editType)
            {
                case ElbowToScurveEditType.ElbowsToElbow:
                    isChanged = ElbowsToElbow();
                    break;

                case ElbowToScurveEditType.HoppersToHopper:
                    isChanged = HoppersToHopper();
                    break;

                case ElbowToScurveEditType.ScurveToElbows:
                    isChanged = ScurveToElbows();
                    break;

                // The splitting modes make a first run with the panel's current values through
                // OnPanelChanged. They return without CommandEnd, so the command stays open until
                // OnEnter or OnBack.
                case ElbowToScurveEditType.ElbowToElbows:
                case ElbowToScurveEditType.HopperToHoppers:
                    OnPanelChanged(null, null);
                    return;

                default:
                    {
                        // The branches are tried in this order: exactly two rectangular elbows
                        // from one container, then exactly two spiral L-elbows, then two El bus
                        // duct joiners. For example, two rectangular elbows plus one spiral elbow
                        // fail the first two tests, because the spiral count is 1, and fall
                        // through to the bus duct test.
                        DbEntities entities = GetEntities(selectEntity);
                        DbEntities elbows = GetElbow(entities, true);
                        DbEntities spiralElbows = GetSpiralElbow(entities);
                        DbEntities elBusDuctJoiners = GetElBusDuctJoiner(entities);
                        if (elbows.Count == 2 && spiralElbows.Count == 0)
                        {
                            Container container = GetContainer(elbows);
                            if (container != null)
                                isChanged = container.ElbowToScurve(elbows, editType == ElbowToScurveEditType.ElbowsToScurve);
                        }
                        else if (elbows.Count == 0 && spiralElbows.Count == 2)
                        {
                            // In ElbowsToScurve2 a pair of spiral elbows is matched here, but
                            // nothing is converted, so isChanged stays false and the updates are
                            // cancelled.
                            if (editType == ElbowToScurveEditType.ElbowsToScurve)
                            {
                                Container container = GetContainer(spiralElbows);
                                if (container != null)
                                    isChanged = container.ElbowToScurveForSpiral(spiralElbows);
                            }
                        }
                        else if (elBusDuctJoiners.Count == 2)
                        {
                            Container container = GetContainer(elBusDuctJoiners);
                            if (container != null)
                                isChanged = container.ElbowToScurveForElBusDuct(elBusDuctJoiners);
                        }
                    }
                    break;
            }
            // The message stock is flushed whatever the result, before the commit-or-cancel
            // decision.
            ValleLia.Application.Message.Stock.Flush();
            if (isChanged)
            {
                // Static pressure is recalculated only after a real change has been committed.
                // When nothing changed, the pending updates are discarded instead.
                FlushUpdateEntities();
                Calc_UpdateStaticPressure();
            }else
                CancelUpdateEntities();
            CommandEnd();
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
        }

        /// <summary>
        /// Pending updates from the panel runs are cancelled first, so the final conversion starts
        /// from the unmodified entities rather than stacking on the last run. Modes other than the
        /// two splitting ones just end here.
        /// </summary>
        public override void OnEnter()
        {
            bool isChanged = false;
            CancelUpdateEntities();
            switch (editType)
            {
                case ElbowToScurveEditType.ElbowToElbows:
                case ElbowToScurveEditType.HopperToHoppers:
                    if(editType == ElbowToScurveEditType.ElbowToElbows)
                        isChanged = ElbowToElbows();
                    else
                        isChanged = HopperToHoppers();
                    ValleLia.Application.Message.Stock.Flush();
                    if (isChanged)
                    {
                        FlushUpdateEntities();
                        Calc_UpdateStaticPressure();
                    }
                    else
                        CancelUpdateEntities();
                    break;
            }
            CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
        }
        /// <summary>
        /// Ends the command without the final conversion that OnEnter performs.
        /// </summary>
        public override void OnBack()
        {
            CommandEnd();
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Exists is always set to true; Enabled stays false unless a database is present and the
        /// selection passes the check for cmd3. The cmd3 strings are the same ones OnInitialize
        /// reads. ElbowsToElbow needs at least two elbows, while HoppersToHopper accepts a single
        /// hopper at this stage.
        /// </summary>
        public static void OnCommandStatus(Database database, string cmd3, SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (database == null)
                return;

            // Reads the selection's own entity list directly, without the SingleLine expansion
            // done by the private GetEntities helper.
            DbEntities dbEntities = selectEntity.GetEntities();
            if (cmd3 == "ElbowToElbows")
            {
                // sameContainer is false, so elbows from any container count toward enabling the
                // command.
                DbEntities elbows = GetElbow(dbEntities, false);
                if (elbows.Count > 0)
                    status.Enabled = IsValidElbow(elbows, true, 0, database);
            }
            else if (cmd3 == "ElbowsToElbow")
            {
                DbEntities elbows = GetElbow(dbEntities, false);
                if (elbows.Count > 1)
                {
                    // The tracker entity's ID, or 0 when there is none, tells IsValidElbow which
                    // container to test.
                    uint trackerID = 0;
                    if (selectEntity.TrackerParam.Entity != null)
                        trackerID = selectEntity.TrackerParam.Entity.ID;
                    status.Enabled = IsValidElbow(elbows, false, trackerID, database);
                }
            }
            else if (cmd3 == "HopperToHoppers")
            {
                DbEntities hoppers = GetHopper(dbEntities);
                if (hoppers.Count > 0)
                    status.Enabled = IsValidHopper(hoppers, true, 0, database);
            }
            else if (cmd3 == "HoppersToHopper")
            {
                DbEntities hoppers = GetHopper(dbEntities);
                if (hoppers.Count > 0)
                {
                    uint trackerID = 0;
                    if (selectEntity.TrackerParam.Entity != null)
                        trackerID = selectEntity.TrackerParam.Entity.ID;
                    status.Enabled = IsValidHopper(hoppers, false, trackerID, database);
                }
            }
            else if (cmd3 == "ScurveToElbows")
            {
                DbEntities entities = GetScurve(dbEntities);
                if (entities.Count > 0)
                    status.Enabled = IsValidScurve(entities);
            }
            else
            {
                // Scurve2 requires exactly two elbows and neither spiral elbows nor bus duct
                // joiners. The default mode mirrors the branch order used in OnStart, checking
                // only that the connecting route is valid.
                DbEntities elbows = GetElbow(dbEntities, true);
                DbEntities spiralElbows = GetSpiralElbow(dbEntities);
                DbEntities elBusDuctJoiners = GetElBusDuctJoiner(dbEntities);
                if (cmd3 == "Scurve2")
                {
                    if (elbows.Count == 2 && spiralElbows.Count == 0 && elBusDuctJoiners.Count == 0)
                        status.Enabled = IsValidRoute(dbEntities, elbows, database);
                }else
                {
                    if (elbows.Count == 2 && spiralElbows.Count == 0)
                        status.Enabled = IsValidRoute(dbEntities, elbows, database);
                    else if (elbows.Count == 0 && spiralElbows.Count == 2)
                        status.Enabled = IsValidRoute(dbEntities, spiralElbows, database);
                    else if (elBusDuctJoiners.Count == 2)
                        status.Enabled = IsValidRoute(dbEntities, elBusDuctJoiners, database);
                }
            }
        }

        /// <summary>
        /// Starts by discarding the previous run's updates. On success it returns and leaves the
        /// new updates pending for OnEnter. On failure it cancels again, so a run that changed some
        /// containers but not others leaves nothing behind. Both arguments are ignored, which is
        /// why OnStart can pass null.
        /// </summary>
        private void OnPanelChanged(object sender, EventArgs e)
        {
            CancelUpdateEntities();
            switch (editType)
            {
                case ElbowToScurveEditType.HopperToHoppers:
                    if (HopperToHoppers())
                        return;
                    break;
                case ElbowToScurveEditType.ElbowToElbows:
                    if (ElbowToElbows())
                        return;
                    break;
            }
            CancelUpdateEntities();
        }

        /// <summary>
        /// S-curves are grouped by container and converted one container at a time. A failing
        /// container sets the result to false, but the remaining containers are still processed.
        /// IDs that do not resolve to a Container are skipped without affecting the result, and an
        /// empty selection returns true.
        /// </summary>
        private bool ScurveToElbows()
        {
            bool result = true;

            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(GetScurve(GetEntities(selectEntity)));
            foreach (uint containerID in containerEntities.Keys)
            {
                if (FindEntity(containerID) is Container container)
                {
                    if (!container.ScurveToElbows(containerEntities[containerID]))
                        result = false;
                }
            }
            return result;
        }

        private bool HopperToHoppers()
        {
            bool result = true;

            // Hoppers are grouped by container here, because GetHopper does not limit them to one
            // container.
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(GetHopper(GetEntities(selectEntity)));
            foreach (uint containerID in containerEntities.Keys)
            {
                if (FindEntity(containerID) is Container container)
                {
                    ElbowToScurvePanel panel = elbowToElbowsPanel;
                    // When no panel exists, no container is changed and the result stays true.
                    if (panel != null)
                    {
                        // The cast drops any fractional part of the division count.
                        int divCount = (int)panel.DivCount;
                        if (!container.HopperToHoppers(
                            containerEntities[containerID], divCount))
                            result = false;
                    }
                }
            }
            return result;
        }

        private bool ElbowToElbows()
        {
            bool result = true;

            // Elbows come from every container (sameContainer false), and each container is split
            // with the same panel settings.
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(GetElbow(GetEntities(selectEntity), false));
            foreach (uint containerID in containerEntities.Keys)
            {
                if (FindEntity(containerID) is Container container)
                {
                    ElbowToScurvePanel panel = elbowToElbowsPanel;
                    if (panel != null)
                    {
                        double divAngle = panel.DivAngle;
                        int divCount = (int)elbowToElbowsPanel.DivCount;
                        bool reverse = elbowToElbowsPanel.Reverse;
                        if (!container.ElbowToElbows(
                            containerEntities[containerID], divAngle, divCount, reverse))
                            result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The true flag routes to Container.ElbowsToElbow; HoppersToHopper passes false to reach
        /// Container.HoppersToHopper.
        /// </summary>
        private bool ElbowsToElbow()
        {
            return DuctJointsToDuctJoint(GetElbow(GetEntities(selectEntity), false), true);
        }

        private bool HoppersToHopper()
        {
            return DuctJointsToDuctJoint(GetHopper(GetEntities(selectEntity)), false);
        }

        /// <summary>
        /// At most one container is processed, because the loop breaks after the first container it
        /// does not skip. If the tracker entity is among the joints, containers without it are
        /// skipped, so the tracker's container is chosen. For example, with joints in containers A
        /// and B and the tracker in B, A is skipped and B is merged. Without a tracker the first
        /// key in dictionary order is used. An empty joint set returns true.
        /// </summary>
        private bool DuctJointsToDuctJoint(DbEntities ductJoints, bool isElbow)
        {
            bool result = true;

            uint trackerID = 0;
            if (selectEntity.TrackerParam.Entity != null)
                trackerID = selectEntity.TrackerParam.Entity.ID;

            bool isTrackID = ductJoints.Contains(trackerID);
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(ductJoints);
            foreach (uint containerID in containerEntities.Keys)
            {
                if (isTrackID && !containerEntities[containerID].Contains(trackerID))
                    continue;
                if (FindEntity(containerID) is Container container)
                {
                    if (!isElbow)
                    {
                        if (!container.HoppersToHopper(containerEntities[containerID], trackerID))
                            result = false;
                    }else
                        if (!container.ElbowsToElbow(containerEntities[containerID], trackerID))
                            result = false;
                }
                break;
            }
            return result;
        }

        /// <summary>
        /// Each selected SingleLine is replaced by the entities whose IDs it reports for the
        /// viewport it was picked in. IDs that are already collected are skipped. Entities that are
        /// not SingleLines are added directly, without a duplicate check.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities entities = new DbEntities();
            foreach (SelectedEntity selectedEntity in selectEntity.Items)
            {
                DbEntity entity = selectedEntity.Entity;
                if (entity is SingleLine singleLine)
                {
                    List<uint> ids = singleLine.GetSingleLineIDs(selectedEntity.Viewport.ID);
                    if(ids != null)
                    {
                        foreach (uint id in ids)
                        {
                            if (entities.Contains(id))
                                continue;
                            if(FindEntity(id) is DbEntity entity1)
                                entities.Add(entity1);
                        }
                    }

                }else
                    entities.Add(entity);

            }
            return entities;
        }

        /// <summary>
        /// Returns the container of the first facility entity whose ContainerID resolves, or null.
        /// The Get* helpers used before it keep entities from one container, so the first match
        /// stands for all of them.
        /// </summary>
        private Container GetContainer(DbEntities entities)
        {
            foreach (DbEntity entity in entities)
            {
                if (entity is FacilityEntity facilityEntity &&
                    FindEntity(facilityEntity.ContainerID) is Container container)
                    return container;
            }
            return null;
        }

        /// <summary>
        /// Keeps elbows that have a container and that the container accepts through
        /// IsRectDuctBetweenElbowContainer. The first accepted elbow fixes containerID. With
        /// sameContainer true, later elbows must share it; with false, all are kept. For example,
        /// elbows in containers 5, 5 and 7 yield two elbows with true and three with false.
        /// </summary>
        private static DbEntities GetElbow(DbEntities entities, bool sameContainer)
        {
            DbEntities elbows = new DbEntities();
            uint containerID = 0;
            foreach (DbEntity entity in entities)
            {
                if (!(entity is FacilityEntity facilityEntity && facilityEntity.EntityTypeName == "Facility.DuctJoint.Elbow"))
                    continue;
                if (facilityEntity.ContainerID == 0)
                    continue;
                if (!(facilityEntity.GetContainer() is Container container))
                    continue;
                if (!container.IsRectDuctBetweenElbowContainer(entity.ID))
                    continue;
                if (elbows.Count == 0)
                {
                    elbows.Add(facilityEntity);
                    containerID = facilityEntity.ContainerID;
                }else if(facilityEntity.ContainerID == containerID || !sameContainer)
                    elbows.Add(facilityEntity);
            }
            return elbows;
        }

        /// <summary>
        /// Accepts spiral duct joints from a spiral parts sheet whose shape type starts with "L-".
        /// Unlike GetElbow, the container is never resolved here, and only the first elbow's
        /// container ID is kept.
        /// </summary>
        private static DbEntities GetSpiralElbow(DbEntities entities)
        {
            DbEntities elbows = new DbEntities();
            uint containerID = 0;
            foreach (DbEntity entity in entities)
            {
                if (!(entity is FacilityEntity facilityEntity && facilityEntity.EntityTypeName == "Facility.Joint.SpiralDuctJoint"))
                    continue;
                if (!facilityEntity.PartsID.IsSpiralPartsSheet())
                    continue;
                if (!facilityEntity.PartsShapeType.StartsWith("L-"))
                    continue;
                if (facilityEntity.ContainerID == 0)
                    continue;
                if (elbows.Count == 0)
                {
                    elbows.Add(facilityEntity);
                    containerID = facilityEntity.ContainerID;
                }else if(facilityEntity.ContainerID == containerID)
                    elbows.Add(facilityEntity);
            }
            return elbows;
        }

        /// <summary>
        /// Uses the same filter pattern as GetSpiralElbow, applied to bus duct joints from the El
        /// bus duct joiner parts sheet. Only joints in the first accepted one's container are kept.
        /// </summary>
        private static DbEntities GetElBusDuctJoiner(DbEntities entities)
        {
            DbEntities elbows = new DbEntities();
            uint containerID = 0;
            foreach (DbEntity entity in entities)
            {
                if (!(entity is FacilityEntity facilityEntity && facilityEntity.EntityTypeName == "Facility.RectJoint.BusductJoint"))
                    continue;
                if (!facilityEntity.PartsID.IsElBusDuctJoinerSolvoRioPartsSheet())
                    continue;
                if (!facilityEntity.PartsShapeType.StartsWith("L-"))
                    continue;
                if (facilityEntity.ContainerID == 0)
                    continue;
                if (elbows.Count == 0)
                {
                    elbows.Add(facilityEntity);
                    containerID = facilityEntity.ContainerID;
                }else if(facilityEntity.ContainerID == containerID)
                    elbows.Add(facilityEntity);
            }
            return elbows;
        }

        /// <summary>
        /// Applies the same container checks as GetElbow but has no single-container rule; callers
        /// group the result by container afterwards.
        /// </summary>
        private static DbEntities GetHopper(DbEntities entities)
        {
            DbEntities hoppers = new DbEntities();
            foreach (DbEntity entity in entities)
            {
                if (!(entity is FacilityEntity facilityEntity))
                    continue;
                if (!facilityEntity.IsHopper())
                    continue;
                if (facilityEntity.ContainerID == 0)
                    continue;
                if (!(facilityEntity.GetContainer() is Container container))
                    continue;
                if (!container.IsRectDuctBetweenElbowContainer(entity.ID))
                    continue;
                hoppers.Add(facilityEntity);
            }
            return hoppers;
        }

        /// <summary>
        /// Requires only an S-curve with a nonzero container ID; whether it can be split is checked
        /// later by IsValidScurve.
        /// </summary>
        private static DbEntities GetScurve(DbEntities entities)
        {
            DbEntities scurves = new DbEntities();
            foreach (DbEntity entity in entities)
            {
                if (!(entity is FacilityEntity facilityEntity))
                    continue;
                if (!facilityEntity.IsScurve())
                    continue;
                if (facilityEntity.ContainerID == 0)
                    continue;
                scurves.Add(facilityEntity);
            }
            return scurves;
        }

        /// <summary>
        /// Collects the route entities in the selection, expanding a SingleLine route into the
        /// route entities on its line. No route means the selected fittings are valid on their own.
        /// Exactly one route is valid only when its parent-side and branch-side main nodes are both
        /// among the given fittings. For example, two elbows plus the duct between them pass, while
        /// adding a second duct fails.
        /// </summary>
        private static bool IsValidRoute(DbEntities entities, DbEntities elbows, Database database)
        {
            if (database == null)
                return false;
            DbEntities routes = new DbEntities();
            foreach (DbEntity entity in entities)
            {
                if (!(entity is FacilityEntity facilityEntity))
                    continue;
                if (facilityEntity.IsRoute())
                {
                    if(entity is SingleLine singleLine)
                    {
                        foreach (uint id in singleLine.OnLineIDs)
                        {
                            if (!(database.FindEntity(id) is FacilityEntity facilityEntity2))
                                continue;
                            if (!facilityEntity2.IsRoute())
                                continue;
                            routes.Add(facilityEntity2);
                        }
                    }else
                        routes.Add(entity);
                }
            }
            // Two or more collected routes skip both checks and reach the final false.
            if (routes.Count == 0)
                return true;
            if (routes.Count == 1)
            {
                foreach (DbEntity entity in routes)
                {
                    if (!(entity is FacilityEntity facilityEntity))
                        continue;
                    if (!(database.FindEntity(facilityEntity.ContainerID) is Container container))
                        continue;
                    ContainerNode node = container.GetNode(entity.ID);
                    if (node == null)
                        continue;
                    if (node.GetMainNodeOfParentSide() == null)
                        continue;
                    if (!elbows.Contains(node.GetMainNodeOfParentSide().ID))
                        continue;
                    if (node.GetMainNodeOfBranchSide() == null)
                        continue;
                    if (!elbows.Contains(node.GetMainNodeOfBranchSide().ID))
                        continue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For splitting, every DuctJoint must have a container and pass
        /// CanDividAndJoinElbow(true); any other entity is ignored. For merging, only one container
        /// is tested: the tracker's container if the tracker is among the elbows, otherwise the
        /// first one that resolves in the database.
        /// </summary>
        private static bool IsValidElbow(DbEntities elbows, bool isDivid, uint trackerID, Database database)
        {
            if (database == null)
                return false;

            if (isDivid)
            {
                foreach (DbEntity entity in elbows)
                {
                    if (!(entity is DuctJoint elbow))
                        continue;
                    if (elbow.ContainerID == 0)
                        return false;
                    if (!elbow.CanDividAndJoinElbow(true))
                        return false;
                }
                return true;
            }

            bool isTrackID = elbows.Contains(trackerID);
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(elbows);
            foreach (uint containerID in containerEntities.Keys)
            {
                if (isTrackID && !containerEntities[containerID].Contains(trackerID))
                    continue;
                if (!(database.FindEntity(containerID) is Container container))
                    continue;

                return container.IsNearDuctJointContainer(containerEntities[containerID], trackerID);
            }
            return false;
        }

        /// <summary>
        /// Every DuctJoint must have a container and allow CanDividScurve. An empty set returns
        /// true, but the caller only calls this when at least one S-curve is present.
        /// </summary>
        private static bool IsValidScurve(DbEntities scurves)
        {
            foreach (DbEntity entity in scurves)
            {
                if (!(entity is DuctJoint scurve))
                    continue;
                if (scurve.ContainerID == 0)
                    return false;
                if (!scurve.CanDividScurve())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Follows IsValidElbow, but uses CanDividAndJoinHopper for splitting. There is no null
        /// check on the database here; its only caller has already returned when the database is
        /// null.
        /// </summary>
        private static bool IsValidHopper(DbEntities hoppers, bool isDivid, uint trackerID, Database database)
        {
            if (isDivid)
            {
                foreach (DbEntity entity in hoppers)
                {
                    if (!(entity is DuctJoint hopper))
                        continue;
                    if (hopper.ContainerID == 0)
                        return false;
                    if (!hopper.CanDividAndJoinHopper())
                        return false;
                }
                return true;
            }

            bool isTrackID = hoppers.Contains(trackerID);
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(hoppers);
            foreach (uint containerID in containerEntities.Keys)
            {
                if (isTrackID && !containerEntities[containerID].Contains(trackerID))
                    continue;
                if (!(database.FindEntity(containerID) is Container container))
                    continue;

                return container.IsNearDuctJointContainer(containerEntities[containerID], trackerID);
            }
            return false;
        }

        /// <summary>
        /// Builds a new panel initialized from the live one, including whether Reverse is enabled,
        /// and shows it in the context form. In the modes without a panel, the context form gets an
        /// empty ContextPanel.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel contextPanel = new ContextPanel();
            if (elbowToElbowsPanel != null)
            {
                ElbowToScurvePanel panel = new ElbowToScurvePanel(editType == ElbowToScurveEditType.ElbowToElbows);
                panel.InitContextPanel(elbowToElbowsPanel);
                panel.ReverseCheckBoxEnabled = elbowToElbowsPanel.ReverseCheckBoxEnabled;
                contextPanel.AddControl(panel);
            }
            contextForm.Panel = contextPanel;
        }

        /// <summary>
        /// Returns false as soon as a selected entry is not an elbow, lacks chained item 1 or 2, or
        /// has end sizes that differ by the document's size table. An empty selection returns true.
        /// </summary>
        private bool IsSizeEqualsElbowOnly()
        {
            foreach (DbEntity entity in GetElbow(GetEntities(selectEntity), false))
            {
                if (!(entity is DuctJoint elbow && elbow.IsElbow()))
                    return false;
                if (!(elbow.get_ChainedItem(1) is ChainedItem item1))
                    return false;
                if (!(elbow.get_ChainedItem(2) is ChainedItem item2))
                    return false;
                if (!item1.Size.IsEquals(item2.Size, Size.GetSizeTable(DocumentSettings)))
                    return false;
            }
            return true;
        }
    }
}
