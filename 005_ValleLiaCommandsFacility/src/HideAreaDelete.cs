/*
 * A command that removes hidden-area settings for one viewport from facility entities and from
 * connected facility entities that are also hidden there. If entities are already selected when it
 * starts, it processes them at once and ends. Otherwise it asks the user to select items and
 * processes each new selection as it arrives, clearing the selection afterwards, until Enter or
 * Back ends it. GetEntities builds the working set: it expands SingleLine items to their linked
 * entities, then walks each entity's container-node tree to gather neighbours that are hidden in
 * the same viewport. Exec then clears the hide data, redraws, and flushes the updates. The
 * viewport used is always that of the last selected item.
 */
namespace ValleLia.Commands.Facility
{
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class HideAreaDelete : Command
    {
        private SelectEntity selectEntity;
        private DbEntities entities;
        
        private uint viewportID;
        /// <summary>
        /// Viewport of the last selected item, or 0 when that item has no viewport. Exec changes
        /// nothing while this is 0.
        /// </summary>
        private uint lastSelectedViewportID;
        /// <summary>
        /// True only when the command started with a preselection. It makes Exec end the command
        /// after its single run.
        /// </summary>
        private bool commandEndFlag;

        public HideAreaDelete()
        {
        }


        /// <summary>
        /// Enabled when nothing is preselected, or when at least one selected item is a
        /// FacilityEntity that is not a unit chart. A selection made up only of unit charts leaves
        /// the command disabled.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int entityIndex = 0; entityIndex < selectEntity.Count; entityIndex++)
                {
                    FacilityEntity entity = selectEntity[entityIndex].Entity as FacilityEntity;
                    if ((entity != null) && !entity.IsUnitChart())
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

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            // With no preselection, no working set is built here. It is built later, in
            // OnSelectChangedEntity, once the user picks items.
            if (selectEntity.Count <= 0)
            {
                this.commandEndFlag = false;
                return true;
            }
            this.commandEndFlag = true;
            Viewport viewport = selectEntity[selectEntity.Count - 1].Viewport;
            if (viewport != null)
            {
                this.lastSelectedViewportID = viewport.ID;
            }
            else
            {
                this.lastSelectedViewportID = 0;
            }
            this.entities = this.GetEntities(selectEntity, this.lastSelectedViewportID);
            return true;
        }

        public override void OnStart()
        {
            if (ValleLia.Application.get_Debug("ラバー色表示"))
            {
                this.RubberColorInRubberEntities = true;
            }
            // Interactive mode: selectEntity becomes the command's selection set, so the user's
            // picks arrive through OnSelectChangedEntity.
            if (!this.commandEndFlag)
            {
                base.OperationMessage = "範囲の省略を解除する配管・ダクト･ケーブルラック等を選択します";
                base.SelectItem = this.selectEntity;
                return;
            }
            this.Exec();
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
            base.CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered only when the command is not running on a preselection and nothing
            // is waiting in the selection.
            status.Enabled = !ObjectStart && (this.selectEntity.Count == 0);
            System.GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // Pending updates are cancelled first. After that, Back ends the command when it
            // started on a preselection or when nothing has been flushed; otherwise it calls
            // base.Undo and stays active.
            base.CancelUpdateEntities();
            if (ObjectStart)
            {
                ReSelectOnEnd = true;
                base.CommandEnd();
                return;
            }
            if (base.FlushCount <= 0)
            {
                base.CommandEnd();
                return;
            }
            base.Undo();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            System.GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
        {
            // Uses the same test as OnCommandStatus, so only facility entities that are not unit
            // charts can be picked.
            FacilityEntity entity2 = entity as FacilityEntity;
            if ((entity2 == null) || entity2.IsUnitChart())
            {
                return false;
            }
            System.GC.KeepAlive(this);
            return true;
        }

        public override void OnSelectChangedEntity()
        {
            if (selectEntity.Count > 0)
            {
                int lastIndex = this.selectEntity.Count - 1;
                Viewport viewport = this.selectEntity[lastIndex].Viewport;
                if (viewport != null)
                {
                    this.lastSelectedViewportID = viewport.ID;
                }
                else
                {
                    this.lastSelectedViewportID = 0;
                }
                this.entities = this.GetEntities(this.selectEntity, this.lastSelectedViewportID);
                this.Exec();
                // The selection is cleared after each run, so the next pick starts from an empty
                // set and already processed items are not passed in again.
                this.selectEntity.Clear();
            }
            System.GC.KeepAlive(this);
        }

        

        private DbEntities GetEntities(SelectEntity selectEntity, uint viewid)
        {
            DbEntities entities = new DbEntities();
            foreach (SelectedEntity entity in selectEntity.Items)
            {
                // This is an exact type comparison, so a subclass of SingleLine goes to the plain
                // Add branch and its linked IDs are not collected.
                if (entity.Entity.GetType() == typeof(SingleLine))
                {
                    entities.Add(entity.Entity);
                    // This uses the item's own viewport, not viewid; a SingleLine with a null
                    // Viewport falls back to ID 0.
                    List<uint> list = ((SingleLine)entity.Entity).GetSingleLineIDs((entity.Viewport != null) ? entity.Viewport.ID : 0);
                    if (list != null)
                    {
                        foreach (uint entityID in list)
                        {
                            // A linked ID is looked up only if it is not already in the set. IDs
                            // that FindEntity cannot resolve are skipped.
                            if (!entities.Contains(entityID))
                            {
                                ValleLia.Databases.DbEntity entity2 = base.FindEntity(entityID);
                                if (entity2 != null)
                                {
                                    entities.Add(entity2);
                                }
                            }
                        }
                    }
                }
                else
                {
                    entities.Add(entity.Entity);
                }
            }
            // Second pass. An entity is expanded only if no earlier expansion already reached it,
            // so a connected tree reached from one entity is not walked again from another. The
            // results are merged into the main set at the end.
            DbEntities entities2 = new DbEntities();
            foreach (ValleLia.Databases.DbEntity entity3 in entities.Values)
            {
                if (!entities2.Contains(entity3.ID))
                {
                    DbEntities entities3 = this.ExtendHideEntities(entity3, viewid);
                    if (entities3 != null)
                    {
                        entities2.Add(entities3);
                    }
                }
            }
            entities.Add(entities2);
            System.GC.KeepAlive(this);
            return entities;
        }

        private void Exec()
        {
            // With viewport ID 0, nothing is changed, but a preselected run still ends the command
            // below.
            if (this.lastSelectedViewportID != 0)
            {
                ValleLia.Entities.Facility.FacilityEntity facilityEntity;
                foreach (ValleLia.Databases.DbEntity current in this.entities.Values)
                {
                    facilityEntity = (current as ValleLia.Entities.Facility.FacilityEntity);
                    if (facilityEntity != null)
                    {
                        facilityEntity.HideViewportIDRemove(this.lastSelectedViewportID);
                        // The viewport is removed from the entity's hide list for every facility
                        // entity, while the hide area itself is cleared only for entities where
                        // CanHideAreas returns true.
                        if (facilityEntity.CanHideAreas())
                        {
                            facilityEntity.ClearHideArea(this.lastSelectedViewportID);
                        }
                        facilityEntity.RedrawSingleLine();
                    }
                }
                // Updates are flushed once per run, after every entity has been changed, and the
                // view is then invalidated.
                base.FlushUpdateEntities();
                base.Invalidate();
            }
            if (this.commandEndFlag)
            {
                base.CommandEnd();
            }
        }

        /// <summary>
        /// Recursive walk over the container-node graph. A node whose ID resolves to a facility
        /// entity that is not hidden in the viewport stops the walk there, so neither its parent
        /// nor its branches are visited. Nodes with ID 0, or whose entity is not a facility entity,
        /// are passed through. For a chain A-B-C in which B is not hidden, a walk starting next to
        /// A stops at B and never adds C. The before argument keeps the walk from stepping straight
        /// back to the node it came from.
        /// </summary>
        private void ExtendHideEntities(ValleLia.Entities.Facility.ContainerNode node, ValleLia.Entities.Facility.ContainerNode before, ValleLia.Databases.DbEntities ents, uint viewid)
        {
            ValleLia.Databases.DbEntity entity;
            ValleLia.Entities.Facility.FacilityEntity fent;
            int branchIndex;
            if (node.ID > 0)
            {
                entity = base.FindEntity(node.ID);
                fent = (entity as ValleLia.Entities.Facility.FacilityEntity);
                if (fent != null)
                {
                    if (!this.IsHideEntity(fent, viewid))
                    {
                        System.GC.KeepAlive(this);
                        return;
                    }
                    ents.Add(fent);
                }
            }
            // The parent is visited unless the walk just came from it or its ID is already in the
            // result set. Branches are checked the same way below.
            if ((node.Parent != null) && ((node.Parent != before) && !ents.Contains(node.Parent.ID)))
            {
                this.ExtendHideEntities(node.Parent, node, ents, viewid);
            }
            branchIndex = 0;
            if (0 < node.BranchNodeCount)
            {
                do
                {
                    if ((node.get_Branch(branchIndex) != before) && !ents.Contains(node.get_Branch(branchIndex).ID))
                    {
                        this.ExtendHideEntities(node.get_Branch(branchIndex), node, ents, viewid);
                    }
                    branchIndex++;
                }
                while (branchIndex < node.BranchNodeCount);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns null when the entity is not a facility entity, is not hidden in the viewport, or
        /// has no container node. The starting entity is not itself added to the result, because
        /// the walk begins at its parent and branches; GetEntities already holds it.
        /// </summary>
        private DbEntities ExtendHideEntities(ValleLia.Databases.DbEntity entity, uint viewid)
        {
            DbEntities entities = new DbEntities();
            ValleLia.Entities.Facility.FacilityEntity entity2 = entity as ValleLia.Entities.Facility.FacilityEntity;
            if (entity2 == null)
            {
                return null;
            }
            if (!this.IsHideEntity(entity2, viewid))
            {
                return null;
            }
            ValleLia.Entities.Facility.ContainerNode containerNode = entity2.GetContainerNode();
            if (containerNode == null)
            {
                System.GC.KeepAlive(this);
                return null;
            }
            if (containerNode.Parent != null)
            {
                this.ExtendHideEntities(containerNode.Parent, containerNode, entities, viewid);
            }
            int branchIndex = 0;
            if (0 < containerNode.BranchNodeCount)
            {
                do
                {
                    this.ExtendHideEntities(containerNode.get_Branch(branchIndex), containerNode, entities, viewid);
                    branchIndex++;
                }
                while (branchIndex < containerNode.BranchNodeCount);
            }
            System.GC.KeepAlive(this);
            return entities;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool IsHideEntity(ValleLia.Entities.Facility.FacilityEntity fent, uint viewid)
        {
            if ((fent != null) && (viewid != 0))
            {
                if (fent.ContainsHideAreas(base.Database.Viewports[viewid]))
                {
                    System.GC.KeepAlive(this);
                    return true;
                }
                int hasHideArea = (fent.CanHideAreas() && ((fent.HideAreas != null) && fent.HideAreas.ContainsKey(viewid))) ? 1 : 0;
                System.GC.KeepAlive(this);
                return hasHideArea != 0;
            }
            return false;
        }
    }
}
