/*
 * Sets or clears a faked length on pipe routes and bends, and the panel's SettingMode chooses
 * which. When entities are already selected at initialization, the command runs in ObjectStart
 * mode: it works on that selection and ends after one Enter; otherwise it keeps taking picks. Each
 * selection change rebuilds the entities field through GetEntities, highlights it as a dummy
 * selection and, in setting mode, shows the common bend length on the panel. OnEnter applies Set
 * to that field, flushes, and then empties both the field and the highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Shading;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Commands;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Facility
{
    public class SetFakedLength : Command
    {
        private SetFakedLengthPanel panel;
        private SelectEntity selectEntity;
        private Databases.DbEntities entities;

        public SetFakedLength()
        {
        }

        /// <summary>
        /// The command is enabled when nothing is selected, so the user can pick afterwards, or
        /// when at least one selected facility entity is a pipe that is a route or a bend. A
        /// selection holding none of these leaves it disabled.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, Tools.CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;

            if (selectEntity.Count > 0)
            {
                Entities.Facility.FacilityEntity entity;
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    entity = selectEntity[i].Entity as Entities.Facility.FacilityEntity;

                    if (entity != null && entity.IsPipe())
                    {
                        if (entity.IsRoute() || entity.IsPipeBend())
                        {
                            status.Enabled = true;
                        }
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            // A non-empty selection switches on ObjectStart. OnStart uses it to skip interactive
            // picking, and OnEnter and OnBack use it to decide when the command ends.
            if (selectEntity.Count > 0)
            {
                ObjectStart = true;
                EnterByObjectStart = false;
            }

            panel = new SetFakedLengthPanel(ObjectStart);
            AddPanel(panel, 10);

            // Mode or value changes on the panel come back through FakedLengthChanged, which
            // refreshes the message and the shown length.
            panel.FakedLengthChanged += FakedLengthChanged;

            GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
                RubberColorInRubberEntities = true;

            UpdateMessage();

            var entities = GetEntities(selectEntity);
            this.entities = entities;

            SetPanelAndDummySelect(entities);
            // In ObjectStart mode the preselected entities are the only target, so no pick target
            // is set.
            if (!ObjectStart)
                SelectItem = selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
            base.ClearDummySelectEntity();
        }

        public override void OnModeChanged()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            // Pressing Enter with an empty selection finishes the command without applying
            // anything.
            if (selectEntity.Count == 0)
            {
                CommandEnd();
                return;
            }

            Set(entities);
            FlushUpdateEntities();

            // Passing null clears the highlight and, in setting mode, disables the panel's length
            // and blanks its text before the next pick.
            entities = null;

            SetPanelAndDummySelect(entities);
            selectEntity.Clear();

            if (ObjectStart)
                CommandEnd();
        }

        public override void OnEnterStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // Back undoes the last flushed change while any exist. With nothing left to undo, it
            // ends an interactive run, and in ObjectStart mode it does nothing.
            if (FlushCount > 0)
                Undo();
            else
            {
                if (ObjectStart == false)
                    CommandEnd();
            }
        }

        public override void OnBackStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            var panel = new SetFakedLengthContextPanel(this.panel);
            contextForm.Panel = panel;

            GC.KeepAlive(this);
        }

        public override bool OnSelectingEntity(Databases.DbEntity entity)
        {
            var fentity = entity as FacilityEntity;
            if (fentity == null)
                return false;

            // This is the same filter as in OnCommandStatus, applied to each pick: only route or
            // bend pipes join the selection.
            if (fentity.IsPipe())
            {
                if (fentity.IsRoute() || fentity.IsPipeBend())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        public override void OnSelectChangedEntity()
        {
            var entities = GetEntities(selectEntity);
            this.entities = entities;

            SetPanelAndDummySelect(entities);
        }

        private void FakedLengthChanged(object sender, EventArgs e)
        {
            string length = null;
            UpdateMessage();

            // The shown length is recomputed only in setting mode; in clear mode the panel's
            // length is left as it is.
            if (panel.SettingMode)
            {
                length = "";
                panel.EnabledLength = IsEnabledLength(entities, out length);
                panel.FakedLengthString = length;
            }

            GC.KeepAlive(this);
        }

        private void SetPanelAndDummySelect(Databases.DbEntities entities)
        {
            string length;

            base.ClearDummySelectEntity();
            base.AddDummySelectEntity(entities);

            if (panel.SettingMode)
            {
                length = "";
                panel.EnabledLength = IsEnabledLength(entities, out length);
                panel.FakedLengthString = length;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns whether any pipe in the set belongs to a bend route. It writes to length the
        /// Calc.Round bend length shared by all such routes, or an empty string when they differ.
        /// For example, routes of 150 and 150 give "150" and true, while 150 then 200 give "" and
        /// true, with the loop stopping at the mismatch.
        /// </summary>
        private bool IsEnabledLength(Databases.DbEntities entities, out string length)
        {
            length = "";
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            Entities.Facility.Pipe pipe;
            Databases.DbEntities br;
            Databases.DbEntities done
                = new Databases.DbEntities();

            bool noValue = false;
            double len;

            foreach (var entity in entities.Values)
            {
                pipe = entity as Entities.Facility.Pipe;
                if (pipe == null)
                    continue;

                // done holds every entity of each bend route already measured, so a route is
                // counted once however many of its pipes are in the set.
                if (done.Contains(pipe.ID))
                    continue;

                br = pipe.GetBendRouteEntities();
                if (br == null || br.Count <= 0)
                    continue;

                done.Add(br);

                len = Calc.Round(pipe.BendLengthRealLines);
                // noValue turns true at the first measured route, and that route's string becomes
                // the reference the later routes are compared with.
                if (noValue == false)
                {
                    noValue = true;
                    length = len.ToString();
                    continue;
                }

                if (length != len.ToString())
                {
                    length = "";
                    break;
                }
            }

            GC.KeepAlive(this);
            return noValue;
        }

        private void Set(Databases.DbEntities entities)
        {
            // Setting mode needs a non-negative length and non-empty text before anything changes;
            // clear mode ignores the panel value.
            if (panel.SettingMode && (panel.FakedLength < 0 || string.IsNullOrEmpty(panel.FakedLengthString)))
            {
                GC.KeepAlive(this);
                return;
            }

            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            Entities.Facility.Pipe pipe;
            foreach (var entity in entities.Values)
            {
                // Only the Pipe entities of the expanded set are changed, and anything else in it
                // is skipped.
                pipe = entity as Entities.Facility.Pipe;
                if (pipe == null)
                    continue;

                if (panel.SettingMode)
                {
                    pipe.SetFakedLength(panel.FakedLength);
                    if (Application.Debug && Application.get_Debug("ラバー色表示"))
                        pipe.PenColor = 1;
                }
                else
                {
                    pipe.ClearFakedLength();
                    if (Application.Debug && Application.get_Debug("ラバー色表示"))
                        pipe.PenColor = 0;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the working set from the selection. A SingleLine pick is replaced by the entities
        /// behind the IDs it returns for its viewport, skipping duplicates and any entity whose
        /// status is not normal. Other picks are added directly when their status is normal. The
        /// result is then widened to whole bend routes.
        /// </summary>
        private Databases.DbEntities GetEntities(SelectEntity selectEntity)
        {
            Databases.DbEntities entities = null;

            entities = new Databases.DbEntities();
            Databases.DbEntity entity;
            uint id;
            List<uint> ids;
            foreach (var sen in selectEntity.Items)
            {
                if (sen.Entity.GetType() == typeof(SingleLine))
                {
                    ids = ((SingleLine)sen.Entity).GetSingleLineIDs(sen.Viewport.ID);

                    if (ids != null)
                    {
                        foreach (var value in ids)
                        {
                            id = value;

                            if (entities.Contains(id) == false)
                            {
                                entity = FindEntity(id);
                                if (entity != null && entity.IsStatusNormal == true)
                                    entities.Add(entity);
                            }
                        }
                    }
                }
                else if (sen.Entity.IsStatusNormal == true)
                {
                    entities.Add(sen.Entity);
                }
            }

            GetBendRouteEntities(ref entities);

            return entities;
        }

        /// <summary>
        /// Widens entities in place. The set is grouped by container, and for each container found,
        /// every member contributes the IDs of its bend-route nodes plus the non-zero single IDs of
        /// route nodes. Zero IDs and repeats are skipped, and a member whose ID was already
        /// gathered is not traced again. Only IDs that FindEntity resolves and that are not yet in
        /// the set get added.
        /// </summary>
        private void GetBendRouteEntities(ref Databases.DbEntities entities)
        {
            Dictionary<uint, Databases.DbEntities> containers
                = Container.GetContainerEntities(entities);

            Entities.Facility.Container container;
            List<uint> ids;
            List<Entities.Facility.ContainerNode> nodes;
            foreach (var value in containers.Keys)
            {
                container = FindEntity(value) as Entities.Facility.Container;
                if (container == null)
                    continue;

                ids = new List<uint>();
                foreach (var entity in containers[value].Values)
                {
                    if (ids.Contains(entity.ID))
                        continue;

                    nodes = container.GetBendRouteNodes(entity);
                    if (nodes == null || nodes.Count <= 0)
                        continue;

                    foreach (var node in nodes)
                    {
                        if (node.Movement.IsRoute() && node.SingleIDCount > 0)
                        {
                            for (int i = 0; i < node.SingleIDCount; i++)
                            {
                                if (node.get_SingleID(i) != 0 && !ids.Contains(node.get_SingleID(i)))
                                    ids.Add(node.get_SingleID(i));
                            }
                        }

                        if (node.ID != 0 && !ids.Contains(node.ID))
                            ids.Add(node.ID);
                    }
                }

                if (ids != null && ids.Count > 0)
                {
                    foreach (var id in ids)
                    {
                        if (entities.Contains(id))
                            continue;

                        var entity = FindEntity(id);
                        if (entity != null)
                            entities.Add(entity);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        private void UpdateMessage()
        {
            // The prompt follows the panel's mode, so it is refreshed on start and on every panel
            // change.
            if (panel.SettingMode)
                OperationMessage = "入れ寸を設定する、配管を指定します。";
            else
                OperationMessage = "入れ寸を解除する、配管を指定します。";
        }
    }
}
