/*
 * Implements an interactive command that resets the routes of selected facility entities. Only
 * entities that belong to a container and are routes but not electric can be picked. The selection
 * passed to OnInitialize is shared by every handler. Each selection change redraws the rubber
 * display as dummy selections of every node entity in the affected containers. Enter resets each
 * affected container using the panel's three check boxes, recalculates volume, lifting height and
 * static pressure, then clears the selection. Back cancels pending updates, then either undoes the
 * last flushed update or ends the command.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    public class Reset : Command
    {
        /// <summary>
        /// Shared selection set: SetRubber and ResetRoute read it, and OnEnter and OnEnd clear it.
        /// </summary>
        private SelectEntity selectEntity = null;
        /// <summary>
        /// Its three check states decide what ResetContainer resets and whether Enter is accepted
        /// at all.
        /// </summary>
        private ResetPanel panel = null;

        /// <summary>
        /// The command is enabled when nothing is selected, because entities can be picked later.
        /// With a selection, at least one entity must pass the same test OnSelectingEntity uses, so
        /// a selection of only electric entities leaves it disabled.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity,CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity fe = selectEntity[i].Entity as FacilityEntity;
                    if (fe != null && fe.ContainerID > 0 && fe.IsRoute() && !fe.IsElectric())
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        public override bool OnInitialize(string[] cmd,string[] args, SelectEntity selectEntity)
        {
            // True when the command starts with a preselection; OnEnter then ends the command
            // after one update instead of waiting for more picks.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;
            this.selectEntity = selectEntity;
            ResetPanel p = new ResetPanel();
            panel = p;
            AddPanel(p, 20);
            return true;
        }

        public override void OnStart()
        {
            // A debug switch turns on colouring of the rubber entities.
            if (Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }
            OperationMessage = "設定内容を参照して更新する配管・ダクトを指定します";
            // Handing the shared set to the base class means the user's picks accumulate in
            // selectEntity.
            SelectItem = this.selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
            ClearRubber();
        }

        public override void OnEnter()
        {
            if (selectEntity.Count > 0)
            {
                // With all three boxes unchecked there is nothing to reset, so the selection is
                // kept and the user can tick a box and press Enter again.
                if (!panel.BendRadiusChecked && !panel.PackingChecked && !panel.CutLengthChecked)
                {
                    Application.Message.Error("ひとつ以上の更新内容にチェックを入れてください");
                    System.GC.KeepAlive(this);
                    return;
                }
                // Containers are reset before the volume data is recalculated and the updates are
                // flushed; lifting height and static pressure are recalculated only after that.
                ResetRoute();
                Calc_UpdateVolumeData(2, selectEntity.GetEntities());
                FlushUpdateEntities();
                ClearRubber();
                Invalidate();
                Calc_UpdateLiftingHeight();
                Calc_UpdateStaticPressure();
                selectEntity.Clear();
                // A preselected run ends here; otherwise the cleared selection lets the user pick
                // the next set.
                if (ObjectStart)
                {
                    CommandEnd();
                }
            }
            else
            {
                // Pressing Enter with nothing selected finishes the command.
                CommandEnd();
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            System.GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            CancelUpdateEntities();
            // FlushCount above zero means an update was committed, so Back undoes it rather than
            // leaving.
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            System.GC.KeepAlive(this);
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            FacilityEntity fe = entity as FacilityEntity;
            // An entity qualifies only if it is a FacilityEntity in a container (ContainerID > 0),
            // is a route and is not electric.
            if (fe != null && fe.ContainerID > 0 && fe.IsRoute() && !fe.IsElectric())
            {
                System.GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        public override void OnSelectChangedEntity()
        {
            // The display is rebuilt from scratch so that containers no longer selected drop out.
            ClearRubber();
            SetRubber();
        }

        private void SetRubber()
        {
            if (this.selectEntity.Count == 0)
            {
                System.GC.KeepAlive(this);
                return;
            }
            uint id;
            DbEntity r;
            DbEntity rr;
            int i;
            ContainerNode n;
            DbEntities dummyEntities = new DbEntities();
            Container container;
            // The keys are container IDs, so two selected entities in the same container visit it
            // once.
            foreach (uint containerID in Container.GetContainerEntities(this.selectEntity.GetEntities()).Keys)
            {
                container = FindEntity(containerID) as Container;
                if (container != null)
                {
                    ContainerNodeCollection nodes = container.GetAllNodes();
                    if (nodes != null && nodes.Count > 0)
                    {
                        foreach (ContainerNode node in nodes)
                        {
                            n = node;
                            // A zero ID, an ID already collected, or an ID FindEntity cannot
                            // resolve adds nothing.
                            if (n.ID != 0 && !dummyEntities.Contains(n.ID))
                            {
                                r = FindEntity(n.ID);
                                if (r != null)
                                {
                                    dummyEntities.Add(r);
                                }
                            }
                            // A node's single IDs are collected with the same rules as the node's
                            // own ID.
                            for (i = 0; i < n.SingleIDCount; i++)
                            {
                                id = n.get_SingleID(i);
                                if (id != 0 && !dummyEntities.Contains(id))
                                {
                                    rr = FindEntity(id);
                                    if (rr != null)
                                    {
                                        dummyEntities.Add(rr);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (dummyEntities.Count > 0)
            {
                AddDummySelectEntity(dummyEntities);
            }
        }

        private void ClearRubber()
        {
            ClearDummySelectEntity();
        }

        private void ResetRoute()
        {
            // Each container is visited once. The panel flags are read inside the loop, but they
            // have the same values for every container.
            foreach (uint containerID in Container.GetContainerEntities(selectEntity.GetEntities()).Keys)
            {
                Container container = FindEntity(containerID) as Container;
                if (container != null)
                {
                    bool size = panel.BendRadiusChecked;
                    bool packing = panel.PackingChecked;
                    bool cut = panel.CutLengthChecked;
                    container.ResetContainer(size, packing, cut);
                }
            }
            System.GC.KeepAlive(this);
        }
    }
}
