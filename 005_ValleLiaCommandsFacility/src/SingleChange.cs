/*
 * Switches facility entities such as pipes between a single-line and a double-line drawing in one
 * of three scopes: the current viewport only, every top-plane viewport, or all viewports.
 * OnInitialize reads the command tokens, or looks at the preselected entities, to set the
 * direction (panel.Single), the scope (modepanel.SingleChangeMode) and resetMode, and it adds the
 * option panels when the user must choose. OnEnter then gathers targets through GetEntities and
 * GetExternalEntities. Local targets are changed through their containers in ChangeEntities.
 * Referenced (external) targets get per-viewport ExternalDoubleSingleStatus entries, which are set
 * to a direction or cleared in reset mode. OnInitialize must run first because it creates the
 * panels and stores the selection that the later handlers read.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility
{
    using Drawing = ValleLia.Drawing;
    using Facility = ValleLia.Entities.Facility;
    using DrawingViewport = ValleLia.Entities.Drawing.Viewport;

    //----------------------------------------------------------------------------
    // 配管の単線/複線表現の変更
    //----------------------------------------------------------------------------

    public class SingleChange : Command
    {
        /// <summary>
        /// Selection handed to OnInitialize. OnEnter reads targets from it and clears it after
        /// every pass, and OnEnd clears it when there was no preselection.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Holds the direction flag (Single true means make single-line) and the IncludeExternal
        /// flag. Both ChangeEntities and the external methods read it at enter time.
        /// </summary>
        private SingleChangePanel panel;
        /// <summary>
        /// Holds the scope (Only, Flat or All), which decides which viewport IDs each change is
        /// applied to.
        /// </summary>
        private SingleChangeModePanel modepanel;
        /// <summary>
        /// Becomes true only when cmd[3] is "Reset". OnEnter then clears external states and skips
        /// local entities entirely.
        /// </summary>
        private bool resetMode = false;



        //----------------------------------------------------------------------------
        // コンストラクタ
        //----------------------------------------------------------------------------

        public SingleChange()
        {
            // Base-class switches set once per instance. OnInitialize does not touch them, so they
            // apply whether the command starts with or without a preselection.
            this.EnabledSelectExternal = true;
            this.EnabledUpdateAutoWiringHiddenLine = true;
        }

        //----------------------------------------------------------------------------
        // コマンド状態
        //----------------------------------------------------------------------------
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Reports the command as present and turns it on in two cases: nothing is selected, so
            // the user can still pick after starting, or at least one selected entity passes
            // IsSelectableEntity. A non-empty selection with no qualifying entity leaves it
            // disabled.
            status.Exists = true;
            status.Enabled = false;

            if (selectEntity.TotalCount >= 1)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (IsSelectableEntity(selectEntity[i].Entity))
                    {
                        status.Enabled = true;
                        return;
                    }
                }
                // Runs only when no local item qualified, because a qualifying local item already
                // returned. One qualifying external item is enough to enable the command.
                for (int i = 0; i < selectEntity.ExternalCount; i++)
                {
                    if (IsSelectableEntity(selectEntity.GetSelectedExternalEntity(i).Entity))
                    {
                        status.Enabled = true;
                        return;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        //----------------------------------------------------------------------------
        // 初期化
        //----------------------------------------------------------------------------
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records whether there was a selection at start. EnterByObjectStart
            // starts false and becomes true only when the caller supplies cmd[3] or args[1], which
            // means the direction or scope came from the command line and not from the panels.
            this.ObjectStart = selectEntity.TotalCount > 0;
            this.EnterByObjectStart = false;
            this.selectEntity = selectEntity;

            this.panel = new SingleChangePanel();
            // Defaults to single, so an unknown cmd[3] token leaves the command in single
            // direction.
            this.panel.Single = true;
            // The two handlers keep the mode panel text and the external picking state in step
            // with user edits on the panel.
            this.panel.DoubleSingleChanged += new EventHandler(this.DoubleSingleChanged);
            this.panel.IncludeExternalChanged += new EventHandler(this.IncludeExternalChanged);
            this.modepanel = new SingleChangeModePanel();
            this.resetMode = false;

            // The direction token is at index 3. For example cmd with four entries whose last is
            // "Double" sets Single false and EnterByObjectStart true. Any other value at index 3
            // still sets EnterByObjectStart true but keeps the default direction.
            if (cmd.Length > 3)
            {
                if (cmd[3] == "Single")
                {
                    this.panel.Single = true;
                }
                else if (cmd[3] == "Double")
                {
                    this.panel.Single = false;
                }
                else if (cmd[3] == "Reset")
                {
                    // Reset leaves Single as it is, because ResetExternalEntities does not read
                    // the direction.
                    this.resetMode = true;
                }
                this.EnterByObjectStart = true;
            }
            else if (this.ObjectStart)
            {
                // 選択要素に複線表示のものがあれば単線化、なければ複線化とする
                List<SelectedEntity> selectedEntities = selectEntity.GetTotalSelectedEntityList();
                // Collects keys that must not decide the direction: each selected SingleLine
                // itself, the on-line entities that GetSingleLineIDs reports as already single in
                // that viewport (keyed by the line's ExternalID), and every selected entity that
                // IsSelectableEntity rejects.
                EntityKeySet excludeKeys = new EntityKeySet();
                foreach (SelectedEntity selected in selectedEntities)
                {
                    DbEntity ent = selected.Entity;
                    // The SingleLine branch adds the on-line IDs under the single line's
                    // ExternalID. The second loop therefore only skips a selected entity whose own
                    // EntityKey matches one of those pairs.
                    Facility.SingleLine singleLine = ent as Facility.SingleLine;
                    if (singleLine == null)
                    {
                        if (!IsSelectableEntity(ent))
                        {
                            excludeKeys.Add(selected.Entity.EntityKey);
                        }
                    }
                    else
                    {
                        excludeKeys.Add(ent.EntityKey);
                        List<uint> ids = this.GetSingleLineIDs(singleLine, selected.Viewport);
                        for (int i = 0; i < ids.Count; i++)
                        {
                            excludeKeys.Add(selected.Entity.ExternalID, ids[i]);
                        }
                    }
                }

                // Stays false unless some remaining FacilityEntity is not single in its viewport.
                // For example, with two selected pipes where one is drawn double, single becomes
                // true and the command makes everything single. If all are single, it stays false
                // and the command makes them double.
                bool single = false;
                foreach (SelectedEntity selected in selectedEntities)
                {
                    if (!excludeKeys.Contains(selected.Entity.EntityKey))
                    {
                        Facility.FacilityEntity entity = selected.Entity as Facility.FacilityEntity;
                        if (entity != null && !this.IsSingle(entity, selected.Viewport))
                        {
                            single = true;
                            break;
                        }
                    }
                }
                this.panel.Single = single;
            }

            // The scope token is at index 1: "All", "Flat" or "Only". An unknown token keeps the
            // panel's current mode but still marks EnterByObjectStart.
            if (args.Length > 1)
            {
                if (args[1] == "All")
                {
                    this.modepanel.SingleChangeMode = SingleChangeModePanel.ChangeMode.All;
                }
                else if (args[1] == "Flat")
                {
                    this.modepanel.SingleChangeMode = SingleChangeModePanel.ChangeMode.Flat;
                }
                else if (args[1] == "Only")
                {
                    this.modepanel.SingleChangeMode = SingleChangeModePanel.ChangeMode.Only;
                }
                this.EnterByObjectStart = true;
            }
            else if (this.ObjectStart)
            {
                // A preselection started without a scope token defaults to the current viewport
                // only. Without a preselection, the mode panel keeps its own initial value.
                this.modepanel.SingleChangeMode = SingleChangeModePanel.ChangeMode.Only;
            }

            // Reset is accepted only with a preselection and explicit tokens. Otherwise
            // OnInitialize returns false and the command does not start.
            if (this.resetMode)
            {
                if (!this.ObjectStart || !this.EnterByObjectStart)
                {
                    return false;
                }
            }

            // The panels are shown only when the user still has to decide: there was no
            // preselection, or there was one but no tokens came with it.
            if (!this.ObjectStart || !this.EnterByObjectStart)
            {
                this.AddPanel(this.panel, 10);
                this.AddPanel(this.modepanel, 10);
            }

            // When only external entities are preselected, IncludeExternal is forced on so OnEnter
            // processes them. SaveParameters is cleared first. If setting IncludeExternal raises
            // IncludeExternalChanged, that handler does nothing here because ObjectStart is true.
            if (this.ObjectStart && this.selectEntity.ExternalCount >= 1 && this.selectEntity.Count == 0)
            {
                this.panel.SaveParameters = false;
                this.panel.IncludeExternal = true;
            }

            return true;
        }

        //----------------------------------------------------------------------------
        // 開始
        //----------------------------------------------------------------------------
        public override void OnStart()
        {
            // A debug switch, looked up by that string, turns on rubber colouring for the rubber
            // entities.
            if (ValleLia.Application.get_Debug("ラバー色表示"))
            {
                this.RubberColorInRubberEntities = true;
            }

            // Binds the stored selection as the pick target and shows the prompt whenever there
            // was no preselection or the caller supplied tokens. A preselection without tokens
            // skips this binding.
            if (!this.ObjectStart || this.EnterByObjectStart)
            {
                this.OperationMessage = "単線/複線の表現を変更する要素を選択します";
                this.SelectItem = this.selectEntity;
            }
        }

        //----------------------------------------------------------------------------
        // 終了
        //----------------------------------------------------------------------------
        public override void OnEnd()
        {
            // A preselection that the command started with is left in place, and only a selection
            // built inside this command is cleared on exit.
            if (!this.ObjectStart)
            {
                this.selectEntity.Clear();
            }
        }

        //----------------------------------------------------------------------------
        // 確定
        //----------------------------------------------------------------------------
        public override void OnEnter()
        {
            // An empty selection ends the command without any change.
            if (this.selectEntity.TotalCount == 0)
            {
                this.CommandEnd();
                return;
            }

            // Called before any change. It pairs with FlushUpdateEntities further down, which runs
            // only when at least one set of entities was actually changed.
            this.CancelUpdateEntities();

            bool changed = false;
            // In reset mode only the external entities are processed, and local selected entities
            // are ignored.
            if (this.resetMode)
            {
                DbEntitiesDictionary externalEntities = this.GetExternalEntities(this.selectEntity);
                if (externalEntities.EntitiesCount >= 1)
                {
                    this.ResetExternalEntities(externalEntities);
                    changed = true;
                }
            }
            else
            {
                // Local targets are always processed in the non-reset path. External ones follow
                // only when the panel's IncludeExternal is on.
                DbEntities entities = this.GetEntities(this.selectEntity);
                if (entities.Count >= 1)
                {
                    this.ChangeEntities(entities);
                    changed = true;
                }

                if (this.panel.IncludeExternal)
                {
                    DbEntitiesDictionary externalEntities = this.GetExternalEntities(this.selectEntity);
                    if (externalEntities.EntitiesCount >= 1)
                    {
                        this.ChangeExternalEntities(externalEntities);
                        changed = true;
                    }
                }
            }

            // A pass that changed nothing skips the flush, so no flush is counted for it. OnBack
            // relies on FlushCount to decide between undo and exit.
            if (changed)
            {
                this.FlushUpdateEntities();
            }

            // The selection is cleared after every pass, so in interactive use the next pick
            // starts fresh.
            this.selectEntity.Clear();

            // With a preselection the command finishes after one pass. Without one, it stays
            // active for further selections.
            if (this.ObjectStart)
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Enter is always available. OnEnter itself ends the command when the selection is empty.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        //----------------------------------------------------------------------------
        // 戻る
        //----------------------------------------------------------------------------
        public override void OnBack()
        {
            // When at least one pass was flushed, Back re-selects the changed entities and then
            // undoes, stepping back one pass. With nothing flushed, Back leaves the command.
            if (this.FlushCount > 0)
            {
                this.OnSelectChangedEntity();
                this.Undo();
            }
            else
            {
                if (this.ObjectStart)
                {
                    // When leaving after a preselected start, this asks that the selection be
                    // restored on exit.
                    this.ReSelectOnEnd = true;
                }
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Back is always available, because both branches of OnBack do something useful.
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// The context form wraps the same two panel instances, so changes made there are the
        /// values OnEnter reads.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            SingleChangeContextPanel contextPanel = new SingleChangeContextPanel(this.panel, this.modepanel);
            contextForm.Panel = contextPanel;
        }

        /// <summary>
        /// A context menu click behaves exactly like pressing enter.
        /// </summary>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        /// <summary>
        /// The pick filter uses the same rule as OnCommandStatus, so only entities that could be
        /// changed can be picked.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            return IsSelectableEntity(entity);
        }

        //----------------------------------------------------------------------------
        // 選択要素から変更対象の要素を獲得する
        //----------------------------------------------------------------------------
        public DbEntities GetEntities(SelectEntity selectEntity)
        {
            // Builds the local target list. A selected SingleLine is not a target itself; it is
            // replaced by its on-line entities that are found, already single in the selected
            // viewport, not showing a single mark, and selectable. Other entities are added only
            // if selectable.
            DbEntities entities = new DbEntities();

            for (int i = 0; i < selectEntity.Count; i++)
            {
                SelectedEntity selected = selectEntity[i];
                DbEntity ent = selected.Entity;
                Facility.SingleLine singleLine = ent as Facility.SingleLine;
                if (singleLine != null)
                {
                    List<uint> ids = this.GetSingleLineIDs(singleLine, selected.Viewport);
                    for (int j = 0; j < ids.Count; j++)
                    {
                        DbEntity target = singleLine.Database.FindEntity(ids[j]);
                        if (target != null && IsSelectableEntity(target))
                        {
                            entities.Add(target);
                        }
                    }
                }
                else if (IsSelectableEntity(ent))
                {
                    entities.Add(selected.Entity);
                }
            }

            return entities;
        }

        //----------------------------------------------------------------------------
        // 選択要素から変更対象の参照要素を獲得する
        //----------------------------------------------------------------------------
        public DbEntitiesDictionary GetExternalEntities(SelectEntity selectEntity)
        {
            // Mirrors GetEntities for the external items, but groups each target under its
            // ExternalID so the external methods can key their states by the referencing database.
            DbEntitiesDictionary entitiesDictionary = new DbEntitiesDictionary();

            for (int i = 0; i < selectEntity.ExternalCount; i++)
            {
                SelectedEntity selected = selectEntity.ExternalItems[i];
                DbEntity ent = selected.Entity;
                Facility.SingleLine singleLine = ent as Facility.SingleLine;
                if (singleLine != null)
                {
                    List<uint> ids = this.GetSingleLineIDs(singleLine, selected.Viewport);
                    for (int j = 0; j < ids.Count; j++)
                    {
                        DbEntity target = singleLine.Database.FindEntity(ids[j]);
                        if (target != null && IsSelectableEntity(target))
                        {
                            entitiesDictionary.Add(target.ExternalID, target);
                        }
                    }
                }
                else if (IsSelectableEntity(ent))
                {
                    DbEntity target = selected.Entity;
                    entitiesDictionary.Add(target.ExternalID, target);
                }
            }

            return entitiesDictionary;
        }

        /// <summary>
        /// Keeps the mode panel wording in line with the chosen direction.
        /// </summary>
        public void DoubleSingleChanged(object sender, EventArgs e)
        {
            this.modepanel.TextChange(this.panel.Single);
        }

        /// <summary>
        /// Applies only in interactive use. Turning IncludeExternal off disables external picking
        /// and drops the external items already picked, so OnEnter cannot process stale external
        /// picks.
        /// </summary>
        public void IncludeExternalChanged(object sender, EventArgs e)
        {
            if (!this.ObjectStart)
            {
                this.selectEntity.EnabledSelectExternal = this.panel.IncludeExternal;
                if (!this.selectEntity.EnabledSelectExternal)
                {
                    this.selectEntity.ClearExternal();
                }
            }
        }

        //--------------------------------------------------------------------------------
        // 単線複線変更可能判定
        //--------------------------------------------------------------------------------
        protected static bool IsSelectableEntity(DbEntity ent)
        {
            // Accepts only a FacilityEntity that is not a unit chart, is either not electric or is
            // an electric pipe or electric cable pipe, and is not steel. For example, a steel
            // entity or any non-facility entity returns false.
            Facility.FacilityEntity entity = ent as Facility.FacilityEntity;

            if (entity != null && !entity.IsUnitChart())
            {
                if (entity.IsElectric() &&
                    (!entity.IsElPipe() && !entity.IsElCablePipe()))
                {
                    return false;
                }
                else if (entity.IsUnitChart())
                {
                    return false;
                }
                else if (entity.IsSteel() == false)     // 架台:常に単線配管
                {
                    return true;
                }
            }
            return false;
        }

        //----------------------------------------------------------------------------
        // 単線複線変更
        //----------------------------------------------------------------------------
        private void ChangeEntities(DbEntities entities)
        {
            // A null or empty list returns without touching any container or viewport.
            if (entities == null || entities.Count < 1)
            {
                return;
            }

            // タイプ別に要素を分ける
            Dictionary<uint, DbEntities> dict = Facility.Container.GetContainerEntities(entities);

            // The dictionary keys are container IDs, looked up as entities. Each group is changed
            // through its container when one is found, and entity by entity otherwise.
            foreach (uint typeId in dict.Keys)
            {
                // 変更コマンド名を設定
                Facility.Container container = this.FindEntity(typeId) as Facility.Container;
                // CommandName is set for the duration of the change and cleared after it, so the
                // container sees the direction name only while this call runs.
                if (container != null)
                {
                    if (this.panel.Single == true)
                    {
                        container.CommandName = "SingleChange";
                    }
                    else
                    {
                        container.CommandName = "DoubleChange";
                    }

                    // フレキ配管を変更対象に含める
                    List<uint> routeIDs = new List<uint>();
                    // Gathers the nonzero, distinct node IDs of the bend routes of each entity in
                    // the group. An entity whose ID is already in the list is not queried again.
                    foreach (DbEntity ent in dict[typeId].Values)
                    {
                        if (!routeIDs.Contains(ent.ID))
                        {
                            List<Facility.ContainerNode> nodes = container.GetBendRouteNodes(ent);
                            if (nodes != null && nodes.Count > 0)
                            {
                                foreach (Facility.ContainerNode node in nodes)
                                {
                                    if (node.ID != 0)
                                    {
                                        if (!routeIDs.Contains(node.ID))
                                        {
                                            routeIDs.Add(node.ID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Adds route nodes that are not in the group yet and that exist. For example,
                    // a straight pipe with a flexible section gets that section added, so both
                    // change together.
                    if (routeIDs != null && routeIDs.Count > 0)
                    {
                        foreach (uint id in routeIDs)
                        {
                            if (!dict[typeId].Contains(id))
                            {
                                DbEntity ent = this.FindEntity(id);
                                if (ent != null)
                                {
                                    dict[typeId].Add(ent);
                                }
                            }
                        }
                    }

                    // Only uses CurrentViewportID. Flat repeats the change for every top-plane
                    // viewport. The remaining All case passes viewport ID 0 to the same container
                    // calls.
                    if (this.modepanel.SingleChangeMode == SingleChangeModePanel.ChangeMode.Only)
                    {
                        // 現在のビューポートのみ変更
                        if (this.panel.Single == true)
                        {
                            container.ChangeSingle(dict[typeId], this.CurrentViewportID);
                        }
                        else
                        {
                            container.ChangeDouble(dict[typeId], this.CurrentViewportID);
                        }
                    }
                    else if (this.modepanel.SingleChangeMode == SingleChangeModePanel.ChangeMode.Flat)
                    {
                        // 平面図を変更
                        if (this.panel.Single == true)
                        {
                            this.ChangeSingleEntityOfContainer(container, dict[typeId]);
                        }
                        else
                        {
                            this.ChangeDoubleEntityOfContainer(container, dict[typeId]);
                        }
                    }
                    else
                    {
                        // 全体を変更
                        if (this.panel.Single == true)
                        {
                            container.ChangeSingle(dict[typeId], 0);
                        }
                        else
                        {
                            container.ChangeDouble(dict[typeId], 0);
                        }
                    }
                    container.CommandName = "";

                }
                else
                {
                    // Without a container, each FacilityEntity is switched individually under the
                    // same three scope rules, and no route nodes are added.
                    foreach (DbEntity ent in dict[typeId].Values)
                    {
                        Facility.FacilityEntity entity = ent as Facility.FacilityEntity;
                        if (entity != null)
                        {
                            if (this.modepanel.SingleChangeMode == SingleChangeModePanel.ChangeMode.Only)
                            {
                                if (this.panel.Single == true)
                                {
                                    entity.SetSingle(this.CurrentViewportID);
                                }
                                else
                                {
                                    entity.SetDouble(this.CurrentViewportID);
                                }
                            }
                            else if (this.modepanel.SingleChangeMode == SingleChangeModePanel.ChangeMode.Flat)
                            {
                                if (this.panel.Single == true)
                                {
                                    this.ChangeSingleEntityOfEntity(entity);
                                }
                                else
                                {
                                    this.ChangeDoubleEntityOfEntity(entity);
                                }
                            }
                            else
                            {
                                if (this.panel.Single == true)
                                {
                                    entity.SetSingle(0);
                                }
                                else
                                {
                                    entity.SetDouble(0);
                                }
                            }
                        }
                    }
                }
            }

            //--------------------------------------------------------------------------
            // 複線の場合のみ複線化後に接続する処理を続けて実施する
            //--------------------------------------------------------------------------
            if (this.panel.Single == false)
            {
                // Runs after every group has been made double, so each container's box connections
                // are redone only once all of its members have their new representation. A
                // single-line change skips this pass.
                foreach (uint typeId in dict.Keys)
                {
                    Facility.Container container = this.FindEntity(typeId) as Facility.Container;
                    if (container != null)
                    {
                        // ヘッダー同士（ヘッダー-フランジ、ヘッダー-直線管本体）の接続を行う
                        container.ChangeDoubleUpdateBoxConnect(dict[typeId]);
                    }                    
                }
            }
        }

        /// <summary>
        /// When no viewport is a top plane, the list is empty and the container is not changed.
        /// </summary>
        private void ChangeSingleEntityOfContainer(Facility.Container container, DbEntities entities)
        {
            foreach (uint viewportId in this.GetPlaneViewportIDs())
            {
                container.ChangeSingle(entities, viewportId);
            }
        }

        /// <summary>
        /// Same loop as the single version but calls ChangeDouble. It is used only in Flat mode.
        /// </summary>
        private void ChangeDoubleEntityOfContainer(Facility.Container container, DbEntities entities)
        {
            foreach (uint viewportId in this.GetPlaneViewportIDs())
            {
                container.ChangeDouble(entities, viewportId);
            }
        }

        /// <summary>
        /// Per-entity variant used in Flat mode when no container was found. Each top-plane
        /// viewport is set in turn.
        /// </summary>
        private void ChangeSingleEntityOfEntity(Facility.FacilityEntity entity)
        {
            foreach (uint viewportId in this.GetPlaneViewportIDs())
            {
                entity.SetSingle(viewportId);
            }
        }

        /// <summary>
        /// Per-entity double-line variant of the loop above.
        /// </summary>
        private void ChangeDoubleEntityOfEntity(Facility.FacilityEntity entity)
        {
            foreach (uint viewportId in this.GetPlaneViewportIDs())
            {
                entity.SetDouble(viewportId);
            }
        }

        /// <summary>
        /// Turns the scope into viewport IDs and dispatches on direction. The states are stored on
        /// viewports, not on the referenced entities.
        /// </summary>
        private void ChangeExternalEntities(DbEntitiesDictionary entitiesDictionary)
        {

            // In Only mode, when there is no current viewport, the code falls back to every
            // viewport, so the change is never applied to an empty set in that mode.
            UInt32Collection viewportIDs = null;
            if (this.modepanel.SingleChangeMode == SingleChangeModePanel.ChangeMode.Only)
            {
                if (this.CurrentViewport != null)
                {
                    viewportIDs = new UInt32Collection();
                    viewportIDs.Add(this.CurrentViewport.ID);
                }
                else
                {
                    viewportIDs = this.GetAllViewportIDs();
                }
            }
            else if (this.modepanel.SingleChangeMode == SingleChangeModePanel.ChangeMode.Flat)
            {
                viewportIDs = this.GetPlaneViewportIDs();
            }
            else
            {
                viewportIDs = this.GetAllViewportIDs();
            }

            if (this.panel.Single == true)
            {
                this.ChangeSingleExternalEntities(entitiesDictionary, viewportIDs);
            }
            else
            {
                this.ChangeDoubleExternalEntities(entitiesDictionary, viewportIDs);
            }
        }

        /// <summary>
        /// Runs in two phases. First it sorts each external target into one of several key sets.
        /// Then, for each viewport, it writes Single states in a fixed order: rigid entries first,
        /// then movable lines, then joints, then on-line entities. Each later step reads the states
        /// written by the earlier ones.
        /// </summary>
        private void ChangeSingleExternalEntities(DbEntitiesDictionary entitiesDictionary, UInt32Collection viewportIDs)
        {
            //-------------------------------------------------
            // 単線化されたフレキと直線管が
            // 接続されていたら
            // フレキと複線表示済みの直線管も単線化する
            //-------------------------------------------------
            // 1.管路上要素一覧を作り
            // 2.複線表示済みの単線で1.に含まれるものがあったら単線化する
            DrawingViewport viewport;
            // Reused for each target and, inside the route branch, overwritten by on-line lookups.
            // The continue after that branch stops the overwritten value from reaching the checks
            // below.
            Facility.FacilityEntity entity;
            Drawing.Viewport toViewport;
            Facility.Container container;
            Facility.ContainerNode node,
                                   branchingNode;
            Facility.FacilityEntity targetEntity;
            Facility.FacilityEntity otherEntity;
            ExternalDoubleSingleStatus externalDoubleSingleStatus;
            // Keys that become Single unconditionally: routes, junctions, entities that cannot
            // move or are sprinkler pipes, and entities with no container node.
            EntityKeySet rigidLines = new EntityKeySet();
            EntityKeySet onLineEntities = new EntityKeySet();
            // On-line entities found through each route's single IDs, excluding entities in the
            // same group and those showing a single mark. They are resolved later only if no state
            // is set yet.
            EntityKeySet allOnLineEntities = new EntityKeySet();
            List<uint> defineNodesOfOtherNodeSide;
            int i,
                j,
                k,
                l;
            bool singleed;
            uint targetID;
            //------------------------------
            // 移動可能な直線管等と、それに接続する管路上要素
            //------------------------------
            EntityKeySet movableLines = new EntityKeySet();
            // Non-display route entities next to movable lines, keyed under the line's ExternalID.
            // They become Single only when every connected node is Single.
            EntityKeySet jointEntities = new EntityKeySet();
            Facility.SingleLine singleLineEntity;
            EntityKey entityKey;

            // 参照を除く（=自身で作っている）全体管路要素のObjectIDを作っておく
            // ルートの場合には自要素の管路一覧を作る
            foreach (DbEntities entities in entitiesDictionary.Values)
            {
                foreach (DbEntity ent in entities)
                {
                    //-------------------------
                    // 管路（管）ならば
                    //　管路に接続する単線要素を延長する
                    // 途中継手はだめ
                    //-------------------------

                    entity = (Facility.FacilityEntity)ent;

                    // A null node means the entity is not in a container. It goes straight to
                    // rigidLines.
                    node = entity.GetContainerNode();

                    if (node != null)
                    {
                        if (node.IsRoute())
                        {
                            entityKey = ent.EntityKey;
                            rigidLines.Add(entityKey);

                            // 管路上要素（管路要素を除く）を追加する
                            for (i = 0; i < node.SingleIDCount; i++)
                            {
                                // 追加が成功しなかった(ObjectIDCollectionに存在したとき)
                                // はスルー
                                if (onLineEntities.Add(ent.ExternalID, node.get_SingleID(i)) == false)
                                    continue;

                                // A single ID that repeats across routes was already handled, so
                                // the Add above returns false and the ID is skipped. IDs that are
                                // not SingleLine entities are also skipped.
                                singleLineEntity = ent.Database.FindEntity(node.get_SingleID(i)) as Facility.SingleLine;
                                if (singleLineEntity == null)
                                    continue;
                                for (j = 0; j < singleLineEntity.OnLineIDs.Count; j++)
                                {
                                    // ベースとなった管路上以外ならば
                                    if (entities.Contains(singleLineEntity.OnLineIDs[j]))
                                        continue;

                                    // Entities already in this group are excluded, since their
                                    // state is set directly as group members.
                                    entity = ent.Database.FindEntity(singleLineEntity.OnLineIDs[j]) as Facility.FacilityEntity;
                                    if (entity == null)
                                        continue;
                                    if (entity.IsShowSingleMark())
                                        continue;
                                    allOnLineEntities.Add(singleLineEntity.ExternalID, singleLineEntity.OnLineIDs[j]);
                                }
                            }
                            continue;
                        }


                        // 短管や直線管
                        if (!node.IsJunction() && node.Movement.CanMove() && !entity.IsPipe_Sprinkler())
                        {
                            // 要素を足す
                            entityKey = ent.EntityKey;
                            // A movable, non-junction, non-sprinkler entity is not forced. Whether
                            // it ends up Single depends on its neighbours in each viewport.
                            movableLines.Add(entityKey);
                            // 管路直上およびその管路に接続された
                            // フレキ等も足す
                            jointEntities.AddRange(ent.ExternalID, GetNearNonDisplayRouteEntityIDs(entity, node));
                        }
                        else
                        {
                            entityKey = ent.EntityKey;
                            rigidLines.Add(entityKey);
                        }
                    }
                    // 管路でない、
                    // 架台要素は複線も許可するので
                    // 全部足す
                    else
                    {
                        entityKey = ent.EntityKey;
                        rigidLines.Add(entityKey);
                    }
                }
            }

            // 単線化して複線を反転させるか調べるviewportを
            // 現在の表示view内の全ての図面view（物理的な）とする。
            foreach (uint viewportId in viewportIDs)
            {
                // Both the drawing viewport from Viewports and the viewport entity must exist.
                // Otherwise that ID is skipped without writing any state.
                toViewport = this.Viewports[viewportId];
                viewport = this.FindEntity(viewportId) as DrawingViewport;
                if (toViewport != null && viewport != null)
                {
                    // The status object is read, updated step by step and then assigned back to
                    // the viewport at the end of this block.
                    externalDoubleSingleStatus = viewport.ExternalDoubleSingleStatus;

                    //------------------------------------
                    // 直線管、機器類
                    //------------------------------------
                    foreach (EntityKey key in rigidLines)
                    {
                        // Rigid entries go first, so the neighbour checks below already see them
                        // as Single.
                        externalDoubleSingleStatus.SetState(key, ExternalDoubleSingleState.Single);
                    }

                    //-------------------
                    // 接続先が全て単線になる
                    // 直線管等は単線に決まる
                    //-------------------
                    foreach (EntityKey key in movableLines)
                    {
                        // A movable line becomes Single only if no neighbour is Double. Neighbours
                        // with no state are tested with IsSingle in this viewport, and missing
                        // neighbours are ignored. For example, neighbours (Single state, unset but
                        // drawn single) give Single, while any neighbour with a Double state
                        // leaves the line's state untouched.
                        entityKey = key;
                        targetEntity = this.FindEntity(key) as Facility.FacilityEntity;
                        container = targetEntity.GetContainer();
                        node = container.GetNode(targetEntity.ID);

                        // The neighbours are the route-side entities: each route of a main node,
                        // or the route-end element reached through the main node.
                        defineNodesOfOtherNodeSide = this.GetNearRouteEntityIDs(targetEntity, node);

                        singleed = true;
                        for (k = 0; k < defineNodesOfOtherNodeSide.Count; k++)
                        {
                            targetID = defineNodesOfOtherNodeSide[k];
                            // 接続要素の場合は分岐ノードの状態を見る
                            if (jointEntities.Contains(entityKey.ExternalID, targetID))
                            {
                                // A joint neighbour that is already Single counts as satisfied.
                                // Otherwise the check moves past the joint to the branching node
                                // on the far side, when there is one with a nonzero ID.
                                if (externalDoubleSingleStatus.IsSingle(entityKey.ExternalID, targetID))
                                    continue;
                                branchingNode = container.GetNode(targetID).GetNodeToBranchingNodeOfOtherNodeSide(node);
                                if (branchingNode != null && branchingNode.ID != 0)
                                    targetID = branchingNode.ID;
                            }

                            if (externalDoubleSingleStatus.IsSingle(entityKey.ExternalID, targetID))
                                continue;
                            if (externalDoubleSingleStatus.IsDouble(entityKey.ExternalID, targetID))
                            {
                                singleed = false;
                                break;
                            }
                            
                            //-------------------------------------------------
                            // 既に単線なら処理する必要はない
                            //-------------------------------------------------
                            otherEntity = targetEntity.Database.FindEntity(targetID) as Facility.FacilityEntity;
                            if (otherEntity == null)
                                continue;
                            if (!IsSingle(otherEntity, toViewport))
                            { 
                                singleed = false;
                                break;
                            }
                        }

                        if (singleed)
                        {
                            externalDoubleSingleStatus.SetState(entityKey, ExternalDoubleSingleState.Single);
                        }
                    }

                    //--------------------------------
                    // 接続先が全て単線ならば
                    // 接続要素も単線に決まる
                    //--------------------------------
                    foreach (EntityKey key in jointEntities)
                    {
                        // Runs after the movable lines, so a joint sees their new states. It
                        // becomes Single only when all of its connected nodes are Single under the
                        // line's ExternalID.
                        entityKey = key;
                        node = (this.FindEntity(key) as Facility.FacilityEntity).GetContainerNode();

                        singleed = true;

                        for (l = 0; l < node.NodeCount; l++)
                        {
                            if (!externalDoubleSingleStatus.IsSingle(entityKey.ExternalID, node.get_Node(l).ID))
                            {
                                singleed = false;
                                break;
                            }
                        }

                        if (singleed)
                        {
                            externalDoubleSingleStatus.SetState(entityKey, ExternalDoubleSingleState.Single);
                        }
                    }

                    //---------------------------------
                    // 延長された管路上要素の単線複線状態を調べる
                    //---------------------------------
                    foreach (EntityKey key in allOnLineEntities)
                    {
                        // On-line entities that already have a state keep it. The others get the
                        // state that IsSingle gives when the viewport's stored states are ignored.
                        if (!externalDoubleSingleStatus.IsUnset(key))
                            continue;
                        //-------------------
                        // 架台フィルタを行う。
                        //-------------------
                        targetEntity = this.FindEntity(key) as Facility.FacilityEntity;
                        // Keys that no longer resolve to a FacilityEntity get no state.
                        if (targetEntity == null)
                            continue;

                        if (this.IsSingle(targetEntity, toViewport, true))
                        {
                            externalDoubleSingleStatus.SetState(key, ExternalDoubleSingleState.Single);
                        }
                        else
                        {
                            externalDoubleSingleStatus.SetState(key, ExternalDoubleSingleState.Double);
                        }

                    }

                    //-------------------------------------
                    // 設定
                    //-------------------------------------
                    viewport.ExternalDoubleSingleStatus = externalDoubleSingleStatus;

                }
            }
        }

        /// <summary>
        /// Mirrors the single-line version with one difference: every route, the nodes from each
        /// route connection toward the main node, and every non-junction pipe become Double
        /// unconditionally. Only the joints depend on their neighbours, becoming Double when all of
        /// them are Double.
        /// </summary>
        private void ChangeDoubleExternalEntities(DbEntitiesDictionary entitiesDictionary, UInt32Collection viewportIDs)
        {
            //-------------------------------------------------
            // 複線化された管路と
            // 接続されている要素も複線化する
            //-------------------------------------------------
            // 1.管路上要素一覧を作り
            // 2.1.に含まれる要素の複線状態を決める
            DrawingViewport viewport;
            // Holds the route entity until the on-line loop overwrites it. The AddRange at the
            // main nodes reads its ExternalID before that loop runs.
            Facility.FacilityEntity entity;
            Drawing.Viewport toViewport;
            Facility.ContainerNode node, pNode;
            Facility.FacilityEntity targetEntity;
            ExternalDoubleSingleStatus externalDoubleSingleStatus;
            EntityKeySet routeLines = new EntityKeySet();
            EntityKeySet onLineEntities = new EntityKeySet();
            EntityKeySet allOnLineEntities = new EntityKeySet();
            List<Facility.ContainerNode> otherSideNodes;
            int i,
                j,
                k,
                l,
                m;
            bool doubled;
            Facility.SingleLine singleLineEntity;
            EntityKey entityKey, 
                entityKey2;
            EntityKeySet jointEntities = new EntityKeySet();

            // 参照を除く（=自身で作っている）全体管路要素のObjectIDを作っておく
            // ルートの場合には自要素の管路一覧を作る
            foreach (DbEntities entities in entitiesDictionary.Values)
            {
                // Each target is cast to FacilityEntity, as in the single version. Only selectable
                // facility entities reach here through GetExternalEntities.
                foreach (DbEntity ent in entities)
                {
                    //-------------------------
                    // 管路（管）ならば
                    //　管路に接続する単線要素を延長する
                    // 途中継手はだめ
                    //-------------------------

                    entity = (Facility.FacilityEntity)ent;

                    // A null node sends the entity straight to routeLines, so non-container
                    // entities are also forced Double.
                    node = entity.GetContainerNode();

                    if (node != null)
                    {
                        // ルート
                        if (node.IsRoute())
                        {
                            entityKey = ent.EntityKey;
                            routeLines.Add(entityKey);

                            // 各接続ノードから基点ノードまでの要素を追加する
                            for (k = 0; k < node.NodeCount; k++)
                            {
                                // The element at index 0 of each list is skipped. Sprinkler pipes
                                // and missing entities are left out of routeLines.
                                otherSideNodes = node.GetNodesToMainNodeOfOtherNodeSide(node.get_Node(k));
                                if (otherSideNodes == null || otherSideNodes.Count < 2)
                                    continue;

                                for (m = 1; m < otherSideNodes.Count; m++)
                                {
                                    pNode = otherSideNodes[m];
                                    targetEntity = ent.Database.FindEntity(pNode.ID) as Facility.FacilityEntity;
                                    if (targetEntity == null)
                                        continue;
                                    if (targetEntity.IsPipe_Sprinkler())
                                        continue;

                                    entityKey2 = targetEntity.EntityKey;
                                    routeLines.Add(entityKey2);

                                    // メインノードならこっち見て来る。
                                    if (pNode.IsMainNode())
                                    {
                                        // The non-display neighbours of a main node become joints
                                        // and wait for their neighbours' states.
                                        jointEntities.AddRange(entity.ExternalID, GetNearNonDisplayRouteEntityIDs(targetEntity, pNode));
                                    }
                                }
                            }



                            // 管路上要素（管路要素を除く）を追加する
                            for (i = 0; i < node.SingleIDCount; i++)
                            {
                                // 追加が成功しなかった(ObjectIDCollectionに存在したとき)
                                // はスルー
                                if (onLineEntities.Add(ent.ExternalID, node.get_SingleID(i)) == false)
                                    continue;

                                // Same deduplication as in the single version: a repeated single
                                // ID is not processed twice.
                                singleLineEntity = ent.Database.FindEntity(node.get_SingleID(i)) as Facility.SingleLine;
                                if (singleLineEntity == null)
                                    continue;
                                for (j = 0; j < singleLineEntity.OnLineIDs.Count; j++)
                                {
                                    // ベースとなった管路上以外ならば
                                    if (entities.Contains(singleLineEntity.OnLineIDs[j]))
                                        continue;

                                    entity = ent.Database.FindEntity(singleLineEntity.OnLineIDs[j]) as Facility.FacilityEntity;
                                    if (entity == null)
                                        continue;
                                    // 閉管、開管以外はスルー
                                    if (entity.IsShowSingleMark())
                                        continue;
                                    allOnLineEntities.Add(singleLineEntity.ExternalID, singleLineEntity.OnLineIDs[j]);
                                }
                            }
                            continue;
                        }


                        // 短管や直線管
                        if (!node.IsJunction() && !entity.IsPipe_Sprinkler())
                        {
                            // 要素を足す
                            entityKey = ent.EntityKey;
                            // Unlike the single version, there is no movement check. Every
                            // non-junction, non-sprinkler pipe is forced Double, and its
                            // non-display neighbours are collected as joints.
                            routeLines.Add(entityKey);
                            // 管路直上およびその管路に接続された
                            // フレキ等も足す
                            jointEntities.AddRange(ent.ExternalID, GetNearNonDisplayRouteEntityIDs(entity, node));
                        }
                        else
                        {
                            entityKey = ent.EntityKey;
                            routeLines.Add(entityKey);
                        }
                    }
                    // 管路でないもの
                    // 全部足す
                    else
                    {
                        entityKey = ent.EntityKey;
                        routeLines.Add(entityKey);
                    }
                }
            }

            // 複線化するか調べるviewportを
            // 現在の表示view内の全ての図面view（物理的な）とする。
            foreach (uint viewportId in viewportIDs)
            {
                // A viewport ID that yields no drawing viewport or no viewport entity is skipped.
                toViewport = this.Viewports[viewportId];
                viewport = this.FindEntity(viewportId) as DrawingViewport;
                if (toViewport != null && viewport != null)
                {
                    // Read, updated and written back per viewport, so each viewport keeps its own
                    // external states.
                    externalDoubleSingleStatus = viewport.ExternalDoubleSingleStatus;

                    //------------------------------------
                    // 配管要素は全て複線とする
                    //------------------------------------
                    foreach (EntityKey key in routeLines)
                    {
                        // These are forced Double before the joint check, so the joints can test
                        // against them.
                        externalDoubleSingleStatus.SetState(key, ExternalDoubleSingleState.Double);
                    }

                    //--------------------------------
                    // 接続先が全て複線ならば
                    // 接続要素も複線に決まる
                    //--------------------------------
                    foreach (EntityKey key in jointEntities)
                    {
                        // A joint becomes Double only when every connected node is Double.
                        // Otherwise its previous state stays.
                        entityKey = key;
                        node = (this.FindEntity(key) as Facility.FacilityEntity).GetContainerNode();

                        doubled = true;

                        for (l = 0; l < node.NodeCount; l++)
                        {
                            if (!externalDoubleSingleStatus.IsDouble(entityKey.ExternalID, node.get_Node(l).ID))
                            {
                                doubled = false;
                                break;
                            }
                        }

                        if (doubled)
                        {
                            externalDoubleSingleStatus.SetState(entityKey, ExternalDoubleSingleState.Double);
                        }
                    }

                    //---------------------------------
                    // 延長された配管要素の単線複線状態を調べる
                    //---------------------------------
                    foreach (EntityKey key in allOnLineEntities)
                    {
                        // As in the single version, only on-line entities with no state are
                        // decided here, using the non-status IsSingle result.
                        if (!externalDoubleSingleStatus.IsUnset(key))
                            continue;
                        targetEntity = this.FindEntity(key) as Facility.FacilityEntity;
                        if (targetEntity == null)
                            continue;

                        if (this.IsSingle(targetEntity, toViewport, true))
                        {
                            externalDoubleSingleStatus.SetState(key, ExternalDoubleSingleState.Single);
                        }
                        else
                        {
                            externalDoubleSingleStatus.SetState(key, ExternalDoubleSingleState.Double);
                        }

                    }

                    //-------------------------------------
                    // 設定
                    //-------------------------------------
                    viewport.ExternalDoubleSingleStatus = externalDoubleSingleStatus;
                }
            }
        }

        /// <summary>
        /// Clears stored external states back toward the placed representation. Rigid entries
        /// become Unset. Join entities follow the Double state of their route side and become Unset
        /// otherwise. Joints become Unset when any connected node is Unset. The steps run in this
        /// order because each one reads the states left by the one before.
        /// </summary>
        private void ResetExternalEntities(DbEntitiesDictionary entitiesDictionary)
        {
            //-------------------------------------------------
            // 管路上要素の単線/複線の表現を
            // 設置時の状態に戻す
            //-------------------------------------------------
            // 1.管路上要素一覧を作り
            // 2.管路上要素を設置時の状態に戻す
            DrawingViewport viewport;
            // Reused across targets, as in the other external methods.
            Facility.FacilityEntity entity;
            Drawing.Viewport toViewport;
            Facility.ContainerNode node, firstNode, mainNode, routeNode, targetNode, pNode;
            Facility.FacilityEntity targetEntity;
            List<Facility.ContainerNode> otherSideNodes;
            ExternalDoubleSingleStatus externalDoubleSingleStatus;
            ExternalDoubleSingleState state;
            EntityKeySet rigidLines = new EntityKeySet();
            EntityKeySet onLineEntities = new EntityKeySet();
            EntityKeySet allJoinEntities = new EntityKeySet();
            EntityKeySet joinEntities = new EntityKeySet();
            int i,
                j,
                k,
                m;
            UInt32Collection viewportIDs = null;
            EntityKey entityKey, entityKey2;

            // 変更するviewportをリストアップ
            if (this.modepanel.SingleChangeMode == SingleChangeModePanel.ChangeMode.Only)
            {
                // Builds the same viewport list as ChangeExternalEntities, including the fallback
                // to all viewports when Only has no current viewport.
                if (this.CurrentViewport != null)
                {
                    viewportIDs = new UInt32Collection();
                    viewportIDs.Add(this.CurrentViewport.ID);
                }
                else
                {
                    viewportIDs = this.GetAllViewportIDs();
                }
            }
            else if (this.modepanel.SingleChangeMode == SingleChangeModePanel.ChangeMode.Flat)
            {
                viewportIDs = this.GetPlaneViewportIDs();
            }
            else
            {
                viewportIDs = this.GetAllViewportIDs();
            }

            // 参照を除く（=自身で作っている）全体管路要素のObjectIDを作っておく
            // ルートの場合には自要素の管路一覧を作る
            foreach (DbEntities entities in entitiesDictionary.Values)
            {
                // Each target is cast to FacilityEntity. GetExternalEntities only passes entities
                // that IsSelectableEntity accepted.
                foreach (DbEntity ent in entities)
                {
                    entity = (Facility.FacilityEntity)ent;

                    node = entity.GetContainerNode();

                    if (node != null)
                    {
                        // ルート
                        if (node.IsRoute())
                        {
                            // Routes themselves are reset to Unset. The entities toward their main
                            // nodes go into allJoinEntities and are decided from their route side.
                            entityKey = ent.EntityKey;
                            rigidLines.Add(entityKey);

                            // 各接続ノードから基点ノードまでの要素を追加する
                            for (k = 0; k < node.NodeCount; k++)
                            {
                                // As in the double version, the element at index 0 of each list is
                                // skipped.
                                otherSideNodes = node.GetNodesToMainNodeOfOtherNodeSide(node.get_Node(k));
                                if (otherSideNodes == null || otherSideNodes.Count < 2)
                                    continue;

                                for (m = 1; m < otherSideNodes.Count; m++)
                                {
                                    pNode = otherSideNodes[m];
                                    targetEntity = ent.Database.FindEntity(pNode.ID) as Facility.FacilityEntity;
                                    if (targetEntity == null)
                                        continue;

                                    // This tests the route node, not pNode, so a junction route
                                    // adds none of its path entities.
                                    if (node.IsJunction())
                                        continue;
                                    if (targetEntity.IsPipe_Sprinkler())
                                        continue;

                                    entityKey2 = targetEntity.EntityKey;
                                    allJoinEntities.Add(entityKey2);

                                    // メインノードならこっち見て来る。
                                    if (pNode.IsMainNode())
                                    {
                                        // Non-display neighbours of main nodes become
                                        // joinEntities. Their Unset state later spreads from
                                        // connected nodes.
                                        joinEntities.AddRange(entity.ExternalID, GetNearNonDisplayRouteEntityIDs(targetEntity, pNode));
                                    }
                                }
                            }



                            // 管路上要素（管路要素を除く）を追加する
                            for (i = 0; i < node.SingleIDCount; i++)
                            {
                                // 追加が成功しなかった(ObjectIDCollectionに存在したとき)
                                // はスルー
                                if (onLineEntities.Add(ent.ExternalID, node.get_SingleID(i)) == false)
                                    continue;

                                // Declared locally here, unlike the other methods. A repeated
                                // single ID was already handled and is skipped by the Add check
                                // above.
                                Facility.SingleLine singleLineEntity = ent.Database.FindEntity(node.get_SingleID(i)) as Facility.SingleLine;
                                if (singleLineEntity == null)
                                    continue;
                                for (j = 0; j < singleLineEntity.OnLineIDs.Count; j++)
                                {
                                    // ベースとなった管路上以外ならば
                                    if (entities.Contains(singleLineEntity.OnLineIDs[j]))
                                        continue;

                                    targetEntity = ent.Database.FindEntity(singleLineEntity.OnLineIDs[j]) as Facility.FacilityEntity;
                                    if (targetEntity == null)
                                        continue;
                                    // 閉管、開管以外はスルー
                                    if (targetEntity.IsShowSingleMark())
                                        continue;
                                    // This branch runs inside the route block, so on-line entities
                                    // found here go to rigidLines and are reset to Unset.
                                    if (node.IsRoute())
                                    {
                                        entityKey2 = targetEntity.EntityKey;
                                        rigidLines.Add(entityKey2);
                                    }
                                    else
                                    {
                                        entityKey2 = targetEntity.EntityKey;
                                        allJoinEntities.Add(entityKey2);
                                    }
                                }
                            }
                            continue;
                        }
                        
                        // 短管や直線管
                        if (!node.IsJunction() && !entity.IsPipe_Sprinkler())
                        {
                            // 要素を足す
                            entityKey = ent.EntityKey;
                            // Non-junction, non-sprinkler pipes are decided from their neighbours.
                            // Junctions and sprinkler pipes are reset unconditionally.
                            allJoinEntities.Add(entityKey);
                            joinEntities.AddRange(ent.ExternalID, GetNearNonDisplayRouteEntityIDs(entity, node));
                        }
                        else
                        {
                            entityKey = ent.EntityKey;
                            rigidLines.Add(entityKey);
                        }
                    }
                    // 架台等
                    else
                    {
                        entityKey = ent.EntityKey;
                        rigidLines.Add(entityKey);
                    }
                }
            }

            // 現在の表示view内の全ての図面view（物理的な）とする。
            foreach (uint viewportId in viewportIDs)
            {
                // Viewports without both a drawing viewport and a viewport entity are skipped.
                toViewport = this.Viewports[viewportId];
                viewport = this.FindEntity(viewportId) as DrawingViewport;
                if (toViewport != null && viewport != null)
                {
                    externalDoubleSingleStatus = viewport.ExternalDoubleSingleStatus;

                    //------------------------------------
                    // 直線管、機器類
                    //------------------------------------
                    foreach (EntityKey key in rigidLines)
                    {
                        // Rigid entries are cleared first, so the join checks below see them as
                        // Unset and not Double.
                        externalDoubleSingleStatus.SetState(key, ExternalDoubleSingleState.Unset);
                    }

                    //-------------------
                    // 直線管等は
                    // 接続先の複線状態に合わせて戻す
                    //-------------------
                    foreach (EntityKey key in allJoinEntities)
                    {
                        // A join entity that is its own main node becomes Double if any route
                        // neighbour outside joinEntities is Double, and Unset otherwise. For
                        // example, routes (Unset, Double) give Double, and routes (Unset, Unset)
                        // give Unset.
                        entityKey = key;
                        firstNode = (this.FindEntity(key) as Facility.FacilityEntity).GetContainerNode();
                        mainNode = firstNode.GetMainNode();

                        // Nodes compare by reference. Only the main node itself takes the
                        // multi-route branch.
                        if (firstNode == mainNode)
                        {
                            state = ExternalDoubleSingleState.Unset;
                            for (i = 0; i < firstNode.NodeCount; i++)
                            {
                                routeNode = firstNode.GetRouteNode(i);
                                if (routeNode == null)
                                    continue;
                                if (joinEntities.Contains(entityKey.ExternalID, routeNode.ID))
                                    continue;
                                if (externalDoubleSingleStatus.IsDouble(entityKey.ExternalID, routeNode.ID))
                                {
                                    state = ExternalDoubleSingleState.Double;
                                    break;
                                }
                            }
                            externalDoubleSingleStatus.SetState(entityKey, state);
                        }
                        else
                        {
                            // A non-main entity follows the last node on its path toward the
                            // route. An empty path, or a last node that is itself a joint, leaves
                            // its state untouched.
                            otherSideNodes = firstNode.GetNodesToRouteNodeOfOtherNodeSide(mainNode);
                            if (otherSideNodes == null || otherSideNodes.Count == 0)
                                continue;
                            // ルート上にある側の要素を獲得
                            targetNode = otherSideNodes[otherSideNodes.Count - 1];
                            // When the route-side node is a joint, its own state may still change
                            // in the loop below, so it is not used here.
                            if (joinEntities.Contains(entityKey.ExternalID, targetNode.ID))
                                continue;
                            if (externalDoubleSingleStatus.IsDouble(entityKey.ExternalID, targetNode.ID))
                            {
                                externalDoubleSingleStatus.SetState(entityKey, ExternalDoubleSingleState.Double);
                            }
                            else
                            {
                                externalDoubleSingleStatus.SetState(entityKey, ExternalDoubleSingleState.Unset);
                            }
                        }
                    }

                    //--------------------------------
                    // 接続先に未設定のものがあれば
                    // 接続要素も未設定に戻す
                    //--------------------------------
                    foreach (EntityKey key in joinEntities)
                    {
                        // Runs last. Any connected node left Unset by the steps above makes the
                        // joint Unset, while joints whose neighbours all have a state keep theirs.
                        entityKey = key;
                        node = (this.FindEntity(key) as Facility.FacilityEntity).GetContainerNode();
                        for (k = 0; k < node.NodeCount; k++)
                        {
                            if (externalDoubleSingleStatus.IsUnset(entityKey.ExternalID, node.get_Node(k).ID))
                            {
                                externalDoubleSingleStatus.SetState(entityKey, ExternalDoubleSingleState.Unset);
                                break;
                            }
                        }
                    }

                    // The changes reach the viewport only through this assignment.
                    viewport.ExternalDoubleSingleStatus = externalDoubleSingleStatus;
                }
            }
        }

        //----------------------------------------------------------------------------
        // 全ビュー上にある各々の図面ビューポートIDを獲得する
        //----------------------------------------------------------------------------
        private UInt32Collection GetAllViewportIDs()
        {
            // Collects the ID of every drawing viewport. Used for All mode and as the Only
            // fallback.
            UInt32Collection IDs = new UInt32Collection();
            foreach (Drawing.Viewport viewport in this.Viewports.Values)
            {
                IDs.Add(viewport.ID);
            }
        
            return IDs;
        }

        //----------------------------------------------------------------------------
        // 全ビュー上にある平面の図面ビューポートIDを獲得する
        //----------------------------------------------------------------------------
        private UInt32Collection GetPlaneViewportIDs()
        {
            // Keeps only viewports whose CommonTopPlane is true. The result can be empty, and then
            // Flat mode changes nothing.
            UInt32Collection IDs = new UInt32Collection();
            foreach (Drawing.Viewport viewport in this.Viewports.Values)
            {
                if (viewport.CommonTopPlane)
                {
                    IDs.Add(viewport.ID);
                }
            }

            return IDs;
        }

        //----------------------------------------------------------------------------
        // 各々のToエンティティが単線複線の判定
        //----------------------------------------------------------------------------
        private bool IsSingle(Facility.FacilityEntity entity, Drawing.Viewport viewport, bool ignoreExternalDoubleSingleStatus)
        {
            // Resolution order: SingleLine entities are always single. A null viewport uses the
            // entity's general state. A viewport bar defers to its base viewport. A local entity
            // uses its state in this viewport. An external entity uses the stored status (unless
            // ignored), then the external base viewport, then the reference viewport from its
            // setting (when nonzero), then the general state.
            if (entity is Facility.SingleLine)
                return true;

            if (viewport == null)
            {
                return entity.IsSingle();
            }

            bool s;
            if (viewport.IsViewportBar)
            {
                uint id = viewport.BaseViewportIDOfViewportBar;
                // Recurses into the bar's base viewport. If that lookup yields null, the call
                // takes the null-viewport branch.
                s = this.IsSingle(entity, this.Viewports[id], ignoreExternalDoubleSingleStatus);
                return s;
            }
            else
            {
                if (!entity.IsExternal)
                {
                    return entity.IsSingle(viewport.ID);
                }

                //-----------------
                // 図面viewが参照要素の単線複線状態を
                // 持っている時はそれに従う
                //------------------
                if (!ignoreExternalDoubleSingleStatus)
                {
                    var eKey = entity.EntityKey;
                    // A stored Single or Double for this key wins. A key with no stored state
                    // falls through to the base or reference viewport.
                    if (viewport.ExternalDoubleSingleStatus.IsSingle(eKey))
                    {
                        return true;
                    }
                    var eKey2 = entity.EntityKey;
                    if (viewport.ExternalDoubleSingleStatus.IsDouble(eKey2))
                    {
                        // 複線に既に状態があるのでこれに従う
                        return false;
                    }
                }

                // 参照元の図面viewportがあればその状態に従う
                var eb = viewport.ExternalBaseViewport;
                if (eb != null)
                {
                    // The external base viewport's ID is used only when it exists. Otherwise the
                    // reference setting is tried.
                    bool r = entity.IsSingle(eb.ID);
                    return r;
                }
                else
                {
                    //-------------------
                    // 参照設定の参照viewportがあればその状態に従う
                    //-------------------
                    var externalSettingItem = entity.ExternalSettingItem;
                    if (externalSettingItem != null)
                    {
                        uint id = externalSettingItem.ReferenceViewportID;
                        if (id != 0)
                        {
                            return entity.IsSingle(id);
                        }
                    }

                    return entity.IsSingle();
                }
            }
        }

        /// <summary>
        /// The default overload honours the viewport's stored external states. The change methods
        /// pass true when they want the underlying state instead.
        /// </summary>
        private bool IsSingle(Facility.FacilityEntity entity, Drawing.Viewport viewport)
        {
            return IsSingle(entity, viewport, false);
        }


        //----------------------------------------------------------------------------
        // 単線に対応する要素の内、Singleのもののみを返す
        //----------------------------------------------------------------------------
        private List<uint> GetSingleLineIDs(Facility.SingleLine entity, Drawing.Viewport viewport)
        {
            // Returns the IDs of this line's on-line entities that exist, are single in the given
            // viewport (or in general when the viewport is null), and are not showing a single
            // mark. Other on-line entities are left out.
            Facility.FacilityEntity targetEntity;
            List<uint> singleLineOnLineIDs = new List<uint>();

            for (int i = 0; i < entity.OnLineIDs.Count; i++)
            {
                targetEntity = entity.Database.FindEntity(entity.OnLineIDs[i]) as Facility.FacilityEntity;
                // 屈曲管、短管、架台...
                if (targetEntity != null &&
                    this.IsSingle(targetEntity, viewport) && 
                    !targetEntity.IsShowSingleMark())
                {
                    singleLineOnLineIDs.Add(targetEntity.ID);
                }
            }
            return singleLineOnLineIDs;
        }

        /// <summary>
        /// For a node that is its own main node, returns the ID of each non-null route node.
        /// Otherwise it walks from the node through its main node toward the route and returns the
        /// last node's ID. A path shorter than two entries returns an empty list.
        /// </summary>
        private List<uint> GetNearRouteEntityIDs(Facility.FacilityEntity entity,
            Facility.ContainerNode node)
        {
            int i;
            Facility.ContainerNode routeNode;
            Facility.ContainerNode node2, targetNode;
            List<Facility.ContainerNode> defineNodesToRouteOfOtherNodeSide;
            List<uint> ids = new List<uint>();

            // 基点ノードならば接続する各ルート
            node2 = node.GetMainNode();
            if (node == node2)
            {
                for (i = 0; i < node.NodeCount; i++)
                {
                    routeNode = node.GetRouteNode(i);
                    if (routeNode == null)
                        continue;
                    ids.Add(routeNode.ID);
                }
            }
            else
            {
                // 基点ノードからルートまでの要素の内、ルート側の要素
                defineNodesToRouteOfOtherNodeSide = node.GetNodesToRouteNodeOfOtherNodeSide(node2);
                if (defineNodesToRouteOfOtherNodeSide == null ||
                    defineNodesToRouteOfOtherNodeSide.Count < 2)
                    return ids;

                var index = defineNodesToRouteOfOtherNodeSide.Count - 1;
                targetNode = defineNodesToRouteOfOtherNodeSide[index];
                if (targetNode != null)
                    ids.Add(targetNode.ID);
            }

            return ids;
        }

        //--------------------------
        // 近接する管路要素の内、表示用でないものを返す
        //--------------------------
        private List<uint> GetNearNonDisplayRouteEntityIDs(Facility.FacilityEntity entity,
            Facility.ContainerNode node)
        {
            // Keeps only candidate IDs that resolve to a FacilityEntity that is not a display
            // primitive, preserving their order. An empty candidate list gives an empty result.
            int i;
            List<uint> candidateObjectIDs = this.GetNearRouteEntityIDs(entity, node);
            Facility.FacilityEntity targetEntity;
            List<uint> ids = new List<uint>();

            for (i = 0; i < candidateObjectIDs.Count; i++)
            {
                targetEntity = entity.Database.FindEntity(candidateObjectIDs[i]) as Facility.FacilityEntity;
                // 屈曲管、短管、架台...
                if (targetEntity != null && !targetEntity.IsDisplayPrimitive())
                {
                    ids.Add(candidateObjectIDs[i]);
                }
            }
            return ids;
        }
    }
}
