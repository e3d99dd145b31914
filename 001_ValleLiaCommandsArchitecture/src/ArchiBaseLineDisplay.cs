/*
 * Lets the user choose, for one viewport, whether selected base line and base line arc entities
 * show their shape, their floating state and balloons on each of four sides. If qualifying
 * entities are already selected when the command opens, OnStart reads their flags into a dialog
 * and writes the answers back at once. Otherwise it clears the selection, prompts for a pick and
 * highlights entities with shape and floating both off, and OnEnter then opens the same dialog.
 * Entities of the drawing keep flags on themselves per viewport ID, while external-reference
 * entities keep them in the viewport's ExternalArchiBaseLineSettings keyed by EntityKey. The
 * panel's IncludeExternal option controls whether external entities are collected.
 */
namespace ValleLia.Commands.Architecture {
    using static ValleLia.Application;
    using ValleLia.Commands;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Architecture;
    using ValleLia.Entities.Drawing;
    using ValleLia.Tools;
    using System;
    using System.Windows.Forms;
    using Viewport = ValleLia.Entities.Drawing.Viewport;

    /// <summary>
    /// Command driven by its base class. OnInitialize sets selectEntity, panel, targetViewID and
    /// ObjectStart, and every later handler relies on them. The two tentative-display fields record
    /// what is highlighted so that OnEnd, OnEnter, OnBack and OnCurrentLayoutChanged can undo it.
    /// </summary>
    public class ArchiBaseLineDisplay : Command
    {
        // Fields
        private SelectEntity selectEntity;
        /// <summary>
        /// Entities of the drawing itself that were given TentativeDisplay on some viewport. It is
        /// null when nothing is highlighted, and CancelTentativeDisplayArchiBaseLineEntities clears
        /// these entities and resets the field.
        /// </summary>
        private DbEntities tentativeDisplayEntities;
        /// <summary>
        /// Viewport entities in which at least one external setting had TentativeDisplay set to
        /// true. Cancelling later walks these viewports and resets TentativeDisplay on every
        /// setting they hold.
        /// </summary>
        private DbEntities tentativeDisplayViewports;
        /// <summary>
        /// Viewport ID whose per-view flags are read and written. It stays 0 when OnInitialize
        /// finds no current viewport, and OnEnter refreshes it because the active viewport may
        /// change while the user picks.
        /// </summary>
        private uint targetViewID;
        /// <summary>
        /// Options panel created in OnInitialize. GetSelectArchiBaseLineEntities reads its
        /// IncludeExternal value, and changing that value raises IncludeExternalChanged.
        /// </summary>
        private ArchiBaseLineDisplayPanel panel;

        // Methods
        public ArchiBaseLineDisplay()
        {
            // Allows the base selection mechanism to accept entities from external references.
            // IncludeExternalChanged later narrows the flag on the selection object itself when
            // the user turns the option off.
            base.EnabledSelectExternal = true;
        }

        /// <summary>
        /// Test used for enabling the command. It uses is/as, so subclasses of the two types pass
        /// here, whereas OnSelectingEntity and GetSelectArchiBaseLineEntities compare exact runtime
        /// types.
        /// </summary>
        public static bool IsEnabledSelectingEntity(DbEntity entity)
        {
            return (((entity is ArchiBaseLine) || (entity as ArchiBaseLineArc) != null));
        }

        /// <summary>
        /// Enables the command when nothing is selected, so the user can start it and pick
        /// entities. When a selection exists, at least one local or external selected entity must
        /// qualify. For example, a selection of two non-line entities and no external entities
        /// leaves Enabled false.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;
            if (selectEntity.TotalCount > 0)
            {
                int index;
                // The loop condition includes !status.Enabled, so scanning stops at the first
                // qualifying entity.
                for (index = 0; ((index < selectEntity.Count) && !status.Enabled); index += 1)
                {
                    if (IsEnabledSelectingEntity(selectEntity[index].Entity))
                    {
                        status.Enabled = true;
                    }
                }
                // External entities are scanned only when no local entity qualified, because one
                // match is enough.
                if (!status.Enabled)
                {
                    for (index = 0; ((index < selectEntity.ExternalCount) && !status.Enabled); index += 1)
                    {
                        if (IsEnabledSelectingEntity(selectEntity.GetSelectedExternalEntity(index).Entity))
                        {
                            status.Enabled = true;
                        }
                    }
                }
            }
            else
            {
                // An empty selection (TotalCount 0) still enables the command so that it can run
                // in pick mode.
                status.Enabled = true;
            }
        }

        /// <summary>
        /// Stores the incoming selection, decides between the immediate-dialog path and the pick
        /// path, and builds the panel. It always returns true.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            // ObjectStart becomes true only if something is selected and at least one entity
            // survives the exact-type filter. The panel is still null at this point, so
            // GetSelectArchiBaseLineEntities keeps external entities here regardless of the later
            // panel setting.
            base.ObjectStart = ((selectEntity.TotalCount > 0) && (this.GetSelectArchiBaseLineEntities().Count > 0));
            // 0 serves as the fallback when there is no current viewport. GetShowShapeFlag then
            // finds no Viewport entity for that ID, and external entities keep their default false
            // flags.
            this.targetViewID = 0;
            if (base.CurrentViewport != null)
            {
                this.targetViewID = base.CurrentViewport.ViewportID;
            }
            // The panel is created after ObjectStart is computed, which is why the external filter
            // above saw a null panel.
            this.panel = new ArchiBaseLineDisplayPanel();
            // Subscribes before the panel is added, so changes the user makes while picking reach
            // IncludeExternalChanged.
            this.panel.IncludeExternalChanged += new EventHandler(this.IncludeExternalChanged);
            base.AddPanel(this.panel, 10);
            // When the command starts with external entities preselected, IncludeExternal is
            // forced on so that GetSelectArchiBaseLineEntities in OnStart keeps them.
            // SaveParameters is cleared first, so the forced value is applied with saving turned
            // off. If the setter raises IncludeExternalChanged, the handler does nothing, because
            // ObjectStart is true.
            if (base.ObjectStart && (this.selectEntity.ExternalCount >= 1))
            {
                this.panel.SaveParameters = false;
                this.panel.IncludeExternal = true;
            }
            return true;
        }

        /// <summary>
        /// With ObjectStart set, the command shows the dialog for the preselected entities and
        /// ends, whether or not the user confirms. Otherwise it enters pick mode: it empties the
        /// selection, asks for grid lines and highlights entities that are currently hidden.
        /// </summary>
        public override void OnStart()
        {
            if (base.ObjectStart)
            {
                ArchiBaseLineDisplayDialog form = new ArchiBaseLineDisplayDialog();
                // The dictionary is collected once and used both for reading the initial dialog
                // states and for writing the answers, so the same entity set is read and changed.
                DbEntitiesDictionary selectArchiBaseLineEntities = this.GetSelectArchiBaseLineEntities();
                // These initial values are overwritten by GetShowShapeFlag, which resets them to
                // Unchecked before merging.
                CheckState showShapeState = CheckState.Unchecked;
                CheckState showFloatingState = CheckState.Unchecked;
                // Merges shape and floating flags across all collected entities into tri-state
                // values. Mixed values give Indeterminate.
                this.GetShowShapeFlag(selectArchiBaseLineEntities, this.targetViewID, ref showShapeState, ref showFloatingState);
                form.ShowShapeState = showShapeState;
                form.ShowFloatingState = showFloatingState;
                CheckState showTopBalloonState = CheckState.Unchecked;
                CheckState showBottomBalloonState = CheckState.Unchecked;
                CheckState showLeftBalloonState = CheckState.Unchecked;
                CheckState showRightBalloonState = CheckState.Unchecked;
                // Merges balloon flags separately for top/bottom-oriented and left/right-oriented
                // entities, as seen in targetViewID's viewport.
                this.GetShowBalloonFlag(selectArchiBaseLineEntities, this.targetViewID, ref showTopBalloonState, ref showBottomBalloonState, ref showLeftBalloonState, ref showRightBalloonState);
                form.ShowTopBalloonState = showTopBalloonState;
                form.ShowBottomBalloonState = showBottomBalloonState;
                form.ShowLeftBalloonState = showLeftBalloonState;
                form.ShowRightBalloonState = showRightBalloonState;
                // Changes are written only on OK. Cancelling leaves every entity untouched, and
                // CommandEnd runs in both cases.
                if (ModalDialog.Show(form) == DialogResult.OK)
                {
                    // Indeterminate dialog states are passed through unchanged, and the setters
                    // skip them, so mixed values stay as they were on each entity.
                    this.SetShowShapeFlag(selectArchiBaseLineEntities, this.targetViewID, form.ShowShapeState, form.ShowFloatingState);
                    this.SetShowBalloonFlag(selectArchiBaseLineEntities, this.targetViewID, form.ShowTopBalloonState, form.ShowBottomBalloonState, form.ShowLeftBalloonState, form.ShowRightBalloonState);
                    // Called after both setters, so shape, floating and balloon changes are
                    // flushed together. OnBack tests base.FlushCount to decide whether there is
                    // something to undo.
                    base.FlushUpdateEntities();
                }
                base.CommandEnd();
            }
            else
            {
                // The preselection had no qualifying entities (ObjectStart false), so it is
                // dropped before the selection object is handed to the base for picking.
                this.selectEntity.Clear();
                base.SelectItem = this.selectEntity;
                base.OperationMessage = "Choose grid line";
                // Highlights entities whose shape and floating flags are both off in some viewport
                // of the current layout, so they can still be seen and picked.
                this.TentativeDisplayArchiBaseLineEntities();
            }
        }

        /// <summary>
        /// Removes any highlights left by pick mode. It does nothing when neither tentative-display
        /// collection exists.
        /// </summary>
        public override void OnEnd()
        {
            this.CancelTentativeDisplayArchiBaseLineEntities();
        }

        /// <summary>
        /// Confirms the pick. An empty selection simply ends the command. Otherwise it reuses the
        /// dialog flow of OnStart, on the viewport that is current now.
        /// </summary>
        public override void OnEnter()
        {
            if (this.selectEntity.TotalCount == 0)
            {
                base.CommandEnd();
            }
            else
            {
                // Refreshes the target viewport, because the user may have switched viewports
                // while picking. With no current viewport the value from OnInitialize is kept.
                if (base.CurrentViewport != null)
                {
                    this.targetViewID = base.CurrentViewport.ViewportID;
                }
                ArchiBaseLineDisplayDialog form = new ArchiBaseLineDisplayDialog();
                // Collection applies the panel's IncludeExternal setting at this moment, so
                // external picks are dropped if the option is off.
                DbEntitiesDictionary selectArchiBaseLineEntities = this.GetSelectArchiBaseLineEntities();
                CheckState showShapeState = CheckState.Unchecked;
                CheckState showFloatingState = CheckState.Unchecked;
                this.GetShowShapeFlag(selectArchiBaseLineEntities, this.targetViewID, ref showShapeState, ref showFloatingState);
                form.ShowShapeState = showShapeState;
                form.ShowFloatingState = showFloatingState;
                CheckState showTopBalloonState = CheckState.Unchecked;
                CheckState showBottomBalloonState = CheckState.Unchecked;
                CheckState showLeftBalloonState = CheckState.Unchecked;
                CheckState showRightBalloonState = CheckState.Unchecked;
                this.GetShowBalloonFlag(selectArchiBaseLineEntities, this.targetViewID, ref showTopBalloonState, ref showBottomBalloonState, ref showLeftBalloonState, ref showRightBalloonState);
                form.ShowTopBalloonState = showTopBalloonState;
                form.ShowBottomBalloonState = showBottomBalloonState;
                form.ShowLeftBalloonState = showLeftBalloonState;
                form.ShowRightBalloonState = showRightBalloonState;
                if (ModalDialog.Show(form) == DialogResult.OK)
                {
                    // Highlights are cleared before the new flags are written, so the
                    // tentative-display state is reset on the same entities and settings that the
                    // setters may then change.
                    this.CancelTentativeDisplayArchiBaseLineEntities();
                    this.SetShowShapeFlag(selectArchiBaseLineEntities, this.targetViewID, form.ShowShapeState, form.ShowFloatingState);
                    this.SetShowBalloonFlag(selectArchiBaseLineEntities, this.targetViewID, form.ShowTopBalloonState, form.ShowBottomBalloonState, form.ShowLeftBalloonState, form.ShowRightBalloonState);
                    base.FlushUpdateEntities();
                    // The selection is cleared only after OK, once its entities have been updated.
                    // On cancel it stays as picked, and the command ends either way.
                    this.selectEntity.Clear();
                }
                base.CommandEnd();
            }
        }

        /// <summary>
        /// Enter is always offered. An empty selection is handled inside OnEnter by ending the
        /// command.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Step back. If updates were flushed, the highlights are removed around Undo and rebuilt
        /// afterwards, so they match the restored flags. With nothing flushed, the command ends.
        /// </summary>
        public override void OnBack()
        {
            if (base.FlushCount > 0)
            {
                this.CancelTentativeDisplayArchiBaseLineEntities();
                base.Undo();
                this.TentativeDisplayArchiBaseLineEntities();
            }
            else
            {
                base.CommandEnd();
            }
        }

        /// <summary>
        /// Back is always offered. OnBack decides between undoing and ending.
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Pick filter that accepts only exact ArchiBaseLine or ArchiBaseLineArc instances.
        /// Subclasses and any other entity types return false.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            if ((entity.GetType() != typeof(ArchiBaseLine)) && (entity.GetType() != typeof(ArchiBaseLineArc)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Highlights belong to the viewports of the current layout, so a layout change drops them
        /// and rebuilds them for the new layout's viewports.
        /// </summary>
        public override void OnCurrentLayoutChanged()
        {
            this.CancelTentativeDisplayArchiBaseLineEntities();
            this.TentativeDisplayArchiBaseLineEntities();
        }

        /// <summary>
        /// Merges the per-entity shape and floating flags into one tri-state value each. The first
        /// contributing entity sets Checked or Unchecked, any later disagreement gives
        /// Indeterminate, and Indeterminate is then final. For example, shape flags true, true,
        /// false give Checked, Checked, then Indeterminate. A null or empty dictionary leaves both
        /// states Unchecked.
        /// </summary>
        private void GetShowShapeFlag(DbEntitiesDictionary entitiesDictionary, uint targetViewID, ref CheckState showShapeState, ref CheckState showFloatingState)
        {
            showShapeState = CheckState.Unchecked;
            showFloatingState = CheckState.Unchecked;
            if ((entitiesDictionary != null) && (entitiesDictionary.Count != 0))
            {
                bool shapeStateSet = false;
                bool floatingStateSet = false;
                // Keys are reference IDs: 0 holds the drawing's own entities, and other keys hold
                // external entities, as GetSelectArchiBaseLineEntities groups them.
                foreach (uint referenceId in entitiesDictionary.Keys)
                {
                    foreach (DbEntity entity1 in entitiesDictionary[referenceId].Values)
                    {
                        bool showShape = false;
                        bool showFloating = false;
                        // Locals start false, and the per-entity getter may leave them untouched,
                        // for example for an external entity whose viewport cannot be found. In
                        // that case false is what gets merged.
                        bool isBaseLine = this.GetShowShapeFlag(entity1, targetViewID, ref showShape, ref showFloating);
                        // isBaseLine is false for entities of other types, which then leave the
                        // merged state unchanged.
                        if ((showShapeState != CheckState.Indeterminate) && isBaseLine)
                        {
                            if (shapeStateSet)
                            {
                                if ((showShape && (showShapeState == CheckState.Unchecked)) || (!showShape && (showShapeState == CheckState.Checked)))
                                {
                                    showShapeState = CheckState.Indeterminate;
                                }
                            }
                            else
                            {
                                showShapeState = (showShape ? CheckState.Checked : CheckState.Unchecked);
                            }
                            // shapeStateSet records that some entity has already set showShapeState.
                            // Without it, the first entity would be compared against the initial
                            // Unchecked and could wrongly turn the state Indeterminate.
                            shapeStateSet = true;
                        }
                        // Floating is merged independently of shape, so one can be Indeterminate
                        // while the other is Checked.
                        if ((showFloatingState != CheckState.Indeterminate) && isBaseLine)
                        {
                            if (floatingStateSet)
                            {
                                if ((showFloating && (showFloatingState == CheckState.Unchecked)) || (!showFloating && (showFloatingState == CheckState.Checked)))
                                {
                                    showFloatingState = CheckState.Indeterminate;
                                }
                            }
                            else
                            {
                                showFloatingState = (showFloating ? CheckState.Checked : CheckState.Unchecked);
                            }
                            floatingStateSet = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one entity's shape and floating flags for a viewport ID. It returns true for
        /// either supported type, even if the external viewport lookup fails, and then leaves the
        /// ref values as the caller set them. Other types return false.
        /// </summary>
        private bool GetShowShapeFlag(DbEntity entity, uint targetViewID, ref bool showShapeState, ref bool showFloatingState)
        {
            if (entity != null)
            {
                if ((entity as ArchiBaseLine) != null)
                {
                    // External entities have no per-view flags of their own. Their values live in
                    // the target viewport's ExternalArchiBaseLineSettings under the entity's key.
                    if (((ArchiBaseLine) entity).IsExternal)
                    {
                        // FindEntity plus an as-cast yields null when the ID does not belong to a
                        // Viewport entity, for example the fallback ID 0. The flags are then left
                        // untouched.
                        Viewport viewport1 = base.FindEntity(targetViewID) as Viewport;
                        if (viewport1 != null)
                        {
                            ExternalArchiBaseLineSettings settings1 = viewport1.ExternalArchiBaseLineSettings;
                            EntityKey key1 = entity.EntityKey;
                            ExternalArchiBaseLineSetting item = settings1[key1];
                            if (item == null)
                            {
                                // When no stored setting exists, a default one supplies the
                                // values. It is only read here; the setters are what add it to the
                                // viewport's settings.
                                item = ((ArchiBaseLine) entity).CreateDefautExternalArchiBaseLineSetting();
                            }
                            showFloatingState = item.ShowFloating;
                            showShapeState = item.ShowShape;
                        }
                    }
                    else
                    {
                        // Drawing-owned lines keep flags per viewport ID through these accessor
                        // methods.
                        showFloatingState = ((ArchiBaseLine) entity).get_ShowFloating(targetViewID);
                        showShapeState = ((ArchiBaseLine) entity).get_ShowShape(targetViewID);
                    }
                    return true;
                }
                // Arc branch, with the same logic as the line branch above.
                if ((entity as ArchiBaseLineArc) != null)
                {
                    if (((ArchiBaseLineArc) entity).IsExternal)
                    {
                        Viewport viewport2 = base.FindEntity(targetViewID) as Viewport;
                        if (viewport2 != null)
                        {
                            ExternalArchiBaseLineSettings settings2 = viewport2.ExternalArchiBaseLineSettings;
                            EntityKey key2 = entity.EntityKey;
                            ExternalArchiBaseLineSetting setting2 = settings2[key2];
                            if (setting2 == null)
                            {
                                setting2 = ((ArchiBaseLineArc) entity).CreateDefautExternalArchiBaseLineSetting();
                            }
                            showFloatingState = setting2.ShowFloating;
                            showShapeState = setting2.ShowShape;
                        }
                    }
                    else
                    {
                        showFloatingState = ((ArchiBaseLineArc) entity).get_ShowFloating(targetViewID);
                        showShapeState = ((ArchiBaseLineArc) entity).get_ShowShape(targetViewID);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the same pair of tri-state values to every collected entity. A null or empty
        /// dictionary changes nothing.
        /// </summary>
        private void SetShowShapeFlag(DbEntitiesDictionary entitiesDictionary, uint targetViewID, CheckState showShapeState, CheckState showFloatingState)
        {
            if ((entitiesDictionary != null) && (entitiesDictionary.Count != 0))
            {
                foreach (uint referenceId in entitiesDictionary.Keys)
                {
                    foreach (DbEntity entity1 in entitiesDictionary[referenceId].Values)
                    {
                        this.SetShowShapeFlag(entity1, targetViewID, showShapeState, showFloatingState);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one entity's shape and floating flags. Checked writes true, Unchecked writes
        /// false, and Indeterminate leaves the current value. For example, shape Indeterminate with
        /// floating Checked sets only ShowFloating to true. For external entities, a missing
        /// viewport means nothing is written.
        /// </summary>
        private void SetShowShapeFlag(DbEntity entity, uint targetViewID, CheckState showShapeState, CheckState showFloatingState)
        {
            if (entity != null)
            {
                if ((entity as ArchiBaseLine) != null)
                {
                    if (((ArchiBaseLine) entity).IsExternal)
                    {
                        Viewport viewport1 = base.FindEntity(targetViewID) as Viewport;
                        if (viewport1 != null)
                        {
                            ExternalArchiBaseLineSettings settings1 = viewport1.ExternalArchiBaseLineSettings;
                            EntityKey key1 = entity.EntityKey;
                            ExternalArchiBaseLineSetting item = settings1[key1];
                            if (item == null)
                            {
                                // Creating a default here means the first change to an external
                                // entity gives it a stored setting, starting from default values.
                                item = ((ArchiBaseLine) entity).CreateDefautExternalArchiBaseLineSetting();
                            }
                            if (showShapeState == CheckState.Checked)
                            {
                                item.ShowShape = true;
                            }
                            else if (showShapeState == CheckState.Unchecked)
                            {
                                item.ShowShape = false;
                            }
                            if (showFloatingState == CheckState.Checked)
                            {
                                item.ShowFloating = true;
                            }
                            else if (showFloatingState == CheckState.Unchecked)
                            {
                                item.ShowFloating = false;
                            }
                            EntityKey key = entity.EntityKey;
                            // The setting is added under the entity's key, so a newly created
                            // default is stored. The collection is then assigned back through the
                            // viewport property, so the viewport receives the updated settings.
                            settings1.Add(key, item);
                            viewport1.ExternalArchiBaseLineSettings = settings1;
                        }
                    }
                    else
                    {
                        // Drawing-owned line: flags are set directly on the entity for the target
                        // viewport ID.
                        if (showShapeState == CheckState.Checked)
                        {
                            ((ArchiBaseLine) entity).set_ShowShape(targetViewID, true);
                        }
                        else if (showShapeState == CheckState.Unchecked)
                        {
                            ((ArchiBaseLine) entity).set_ShowShape(targetViewID, false);
                        }
                        if (showFloatingState == CheckState.Checked)
                        {
                            ((ArchiBaseLine) entity).set_ShowFloating(targetViewID, true);
                        }
                        else if (showFloatingState == CheckState.Unchecked)
                        {
                            ((ArchiBaseLine) entity).set_ShowFloating(targetViewID, false);
                        }
                    }
                }
                else if ((entity as ArchiBaseLineArc) != null)
                {
                    // Arc branch, with the same logic as the line branch above.
                    if (((ArchiBaseLineArc) entity).IsExternal)
                    {
                        Viewport viewport2 = base.FindEntity(targetViewID) as Viewport;
                        if (viewport2 != null)
                        {
                            ExternalArchiBaseLineSettings settings2 = viewport2.ExternalArchiBaseLineSettings;
                            EntityKey key2 = entity.EntityKey;
                            ExternalArchiBaseLineSetting setting2 = settings2[key2];
                            if (setting2 == null)
                            {
                                setting2 = ((ArchiBaseLineArc) entity).CreateDefautExternalArchiBaseLineSetting();
                            }
                            if (showShapeState == CheckState.Checked)
                            {
                                setting2.ShowShape = true;
                            }
                            else if (showShapeState == CheckState.Unchecked)
                            {
                                setting2.ShowShape = false;
                            }
                            if (showFloatingState == CheckState.Checked)
                            {
                                setting2.ShowFloating = true;
                            }
                            else if (showFloatingState == CheckState.Unchecked)
                            {
                                setting2.ShowFloating = false;
                            }
                            EntityKey key3 = entity.EntityKey;
                            settings2.Add(key3, setting2);
                            viewport2.ExternalArchiBaseLineSettings = settings2;
                        }
                    }
                    else
                    {
                        // Drawing-owned arc: Indeterminate again skips the write.
                        if (showShapeState == CheckState.Checked)
                        {
                            ((ArchiBaseLineArc) entity).set_ShowShape(targetViewID, true);
                        }
                        else if (showShapeState == CheckState.Unchecked)
                        {
                            ((ArchiBaseLineArc) entity).set_ShowShape(targetViewID, false);
                        }
                        if (showFloatingState == CheckState.Checked)
                        {
                            ((ArchiBaseLineArc) entity).set_ShowFloating(targetViewID, true);
                        }
                        else if (showFloatingState == CheckState.Unchecked)
                        {
                            ((ArchiBaseLineArc) entity).set_ShowFloating(targetViewID, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges balloon flags into four tri-state values. Each entity feeds either the top/bottom
        /// pair or the left/right pair, depending on its orientation in the viewport. For example,
        /// a top/bottom line with top on and bottom off, plus a left/right line with left on, gives
        /// Top Checked, Bottom Unchecked, Left Checked and Right Unchecked. A pair that no entity
        /// feeds stays Unchecked.
        /// </summary>
        private void GetShowBalloonFlag(DbEntitiesDictionary entitiesDictionary, uint targetViewID, ref CheckState showTopBalloonState, ref CheckState showBottomBalloonState, ref CheckState showLeftBalloonState, ref CheckState showRightBalloonState)
        {
            showTopBalloonState = CheckState.Unchecked;
            showBottomBalloonState = CheckState.Unchecked;
            showLeftBalloonState = CheckState.Unchecked;
            showRightBalloonState = CheckState.Unchecked;
            if ((entitiesDictionary != null) && (entitiesDictionary.Count != 0))
            {
                bool topStateSet = false;
                bool bottomStateSet = false;
                bool leftStateSet = false;
                bool rightStateSet = false;
                foreach (uint referenceId in entitiesDictionary.Keys)
                {
                    foreach (DbEntity entity1 in entitiesDictionary[referenceId].Values)
                    {
                        bool showTop = false;
                        bool showBottom = false;
                        bool showLeft = false;
                        bool showRight = false;
                        // Defaults to false, so an entity whose orientation is not set by the
                        // getter (an external entity with no viewport) is merged into the
                        // left/right pair.
                        bool isTopBottom = false;
                        bool isBaseLine = this.GetShowBalloonFlag(entity1, targetViewID, ref showTop, ref showBottom, ref showLeft, ref showRight, ref isTopBottom);
                        // Entities of one orientation never touch the other pair's states. This
                        // matches SetShowBalloonFlag, which writes only the pair matching each
                        // entity's orientation.
                        if (isTopBottom)
                        {
                            if ((showTopBalloonState != CheckState.Indeterminate) && isBaseLine)
                            {
                                if (topStateSet)
                                {
                                    if ((showTop && (showTopBalloonState == CheckState.Unchecked)) || (!showTop && (showTopBalloonState == CheckState.Checked)))
                                    {
                                        showTopBalloonState = CheckState.Indeterminate;
                                    }
                                }
                                else
                                {
                                    showTopBalloonState = (showTop ? CheckState.Checked : CheckState.Unchecked);
                                }
                                topStateSet = true;
                            }
                            if ((showBottomBalloonState != CheckState.Indeterminate) && isBaseLine)
                            {
                                if (bottomStateSet)
                                {
                                    if ((showBottom && (showBottomBalloonState == CheckState.Unchecked)) || (!showBottom && (showBottomBalloonState == CheckState.Checked)))
                                    {
                                        showBottomBalloonState = CheckState.Indeterminate;
                                    }
                                }
                                else
                                {
                                    showBottomBalloonState = (showBottom ? CheckState.Checked : CheckState.Unchecked);
                                }
                                bottomStateSet = true;
                            }
                        }
                        else
                        {
                            // Left/right pair, merged with the same first-sets,
                            // disagreement-gives-Indeterminate rule.
                            if ((showLeftBalloonState != CheckState.Indeterminate) && isBaseLine)
                            {
                                if (leftStateSet)
                                {
                                    if ((showLeft && (showLeftBalloonState == CheckState.Unchecked)) || (!showLeft && (showLeftBalloonState == CheckState.Checked)))
                                    {
                                        showLeftBalloonState = CheckState.Indeterminate;
                                    }
                                }
                                else
                                {
                                    showLeftBalloonState = (showLeft ? CheckState.Checked : CheckState.Unchecked);
                                }
                                leftStateSet = true;
                            }
                            if ((showRightBalloonState != CheckState.Indeterminate) && isBaseLine)
                            {
                                if (rightStateSet)
                                {
                                    if ((showRight && (showRightBalloonState == CheckState.Unchecked)) || (!showRight && (showRightBalloonState == CheckState.Checked)))
                                    {
                                        showRightBalloonState = CheckState.Indeterminate;
                                    }
                                }
                                else
                                {
                                    showRightBalloonState = (showRight ? CheckState.Checked : CheckState.Unchecked);
                                }
                                rightStateSet = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps one entity's two stored balloon flags onto screen sides for a viewport.
        /// Drawing-owned entities map Balloon1 to top or left and Balloon2 to bottom or right.
        /// External entities store S and E flags, and isReversed from GetShapeVector swaps them.
        /// For example, an external top/bottom line with S true, E false and isReversed true gives
        /// top false and bottom true.
        /// </summary>
        private bool GetShowBalloonFlag(DbEntity entity, uint targetViewID, ref bool showTopBalloonState, ref bool showBottomBalloonState, ref bool showLeftBalloonState, ref bool showRightBalloonState, ref bool isTopBottom)
        {
            // Drawing surface for the target ID. It is passed to IsTopBottom and GetShapeVector,
            // which decide orientation and direction in that view.
            IDrawingSurface viewport = base.Viewports[targetViewID];
            if (entity != null)
            {
                if ((entity as ArchiBaseLine) != null)
                {
                    if (((ArchiBaseLine) entity).IsExternal)
                    {
                        Viewport viewport1 = base.FindEntity(targetViewID) as Viewport;
                        if (viewport1 != null)
                        {
                            ExternalArchiBaseLineSettings settings1 = viewport1.ExternalArchiBaseLineSettings;
                            EntityKey key1 = entity.EntityKey;
                            ExternalArchiBaseLineSetting item = settings1[key1];
                            if (item == null)
                            {
                                item = ((ArchiBaseLine) entity).CreateDefautExternalArchiBaseLineSetting();
                            }
                            // GetShapeVector is called here only to fill isReversed, which decides
                            // whether the S flag or the E flag faces top or left.
                            bool isReversed = false;
                            ((ArchiBaseLine) entity).GetShapeVector(viewport, ref isReversed);
                            bool topBottom = ((ArchiBaseLine) entity).IsTopBottom(viewport);
                            // Reported to the caller so it knows which pair of merged states this
                            // entity feeds.
                            isTopBottom = topBottom;
                            if (topBottom)
                            {
                                showTopBalloonState = isReversed ? item.ShowBalloonE : item.ShowBalloonS;
                                showBottomBalloonState = isReversed ? item.ShowBalloonS : item.ShowBalloonE;
                                showLeftBalloonState = false;
                                showRightBalloonState = false;
                            }
                            else
                            {
                                showTopBalloonState = false;
                                showBottomBalloonState = false;
                                showLeftBalloonState = isReversed ? item.ShowBalloonE : item.ShowBalloonS;
                                showRightBalloonState = isReversed ? item.ShowBalloonS : item.ShowBalloonE;
                            }
                        }
                        else
                        {
                            // With no Viewport entity for the ID, all sides read false and
                            // isTopBottom keeps the caller's false, yet the method still returns
                            // true. The entity therefore contributes Unchecked to the left/right
                            // pair.
                            showTopBalloonState = false;
                            showBottomBalloonState = false;
                            showLeftBalloonState = false;
                            showRightBalloonState = false;
                        }
                    }
                    else
                    {
                        // Drawing-owned line: no reversal is applied. Balloon1 and Balloon2 map
                        // straight to the first and second side of the pair.
                        bool topBottom = ((ArchiBaseLine) entity).IsTopBottom(viewport);
                        isTopBottom = topBottom;
                        if (topBottom)
                        {
                            showTopBalloonState = ((ArchiBaseLine) entity).get_ShowBalloon1(targetViewID);
                            showBottomBalloonState = ((ArchiBaseLine) entity).get_ShowBalloon2(targetViewID);
                            showLeftBalloonState = false;
                            showRightBalloonState = false;
                        }
                        else
                        {
                            showTopBalloonState = false;
                            showBottomBalloonState = false;
                            showLeftBalloonState = ((ArchiBaseLine) entity).get_ShowBalloon1(targetViewID);
                            showRightBalloonState = ((ArchiBaseLine) entity).get_ShowBalloon2(targetViewID);
                        }
                    }
                    return true;
                }
                // Arc branch, mirroring the line branch with the same S/E swapping.
                if ((entity as ArchiBaseLineArc) != null)
                {
                    if (((ArchiBaseLineArc) entity).IsExternal)
                    {
                        Viewport viewport2 = base.FindEntity(targetViewID) as Viewport;
                        if (viewport2 != null)
                        {
                            ExternalArchiBaseLineSettings settings2 = viewport2.ExternalArchiBaseLineSettings;
                            EntityKey key2 = entity.EntityKey;
                            ExternalArchiBaseLineSetting setting2 = settings2[key2];
                            if (setting2 == null)
                            {
                                setting2 = ((ArchiBaseLineArc) entity).CreateDefautExternalArchiBaseLineSetting();
                            }
                            bool isReversed = false;
                            ((ArchiBaseLineArc) entity).GetShapeVector(viewport, ref isReversed);
                            bool topBottom = ((ArchiBaseLineArc) entity).IsTopBottom(viewport);
                            isTopBottom = topBottom;
                            if (topBottom)
                            {
                                showTopBalloonState = isReversed ? setting2.ShowBalloonE : setting2.ShowBalloonS;
                                showBottomBalloonState = isReversed ? setting2.ShowBalloonS : setting2.ShowBalloonE;
                                showLeftBalloonState = false;
                                showRightBalloonState = false;
                            }
                            else
                            {
                                showTopBalloonState = false;
                                showBottomBalloonState = false;
                                showLeftBalloonState = isReversed ? setting2.ShowBalloonE : setting2.ShowBalloonS;
                                showRightBalloonState = isReversed ? setting2.ShowBalloonS : setting2.ShowBalloonE;
                            }
                        }
                        else
                        {
                            showTopBalloonState = false;
                            showBottomBalloonState = false;
                            showLeftBalloonState = false;
                            showRightBalloonState = false;
                        }
                    }
                    else
                    {
                        bool topBottom = ((ArchiBaseLineArc) entity).IsTopBottom(viewport);
                        isTopBottom = topBottom;
                        if (topBottom)
                        {
                            showTopBalloonState = ((ArchiBaseLineArc) entity).get_ShowBalloon1(targetViewID);
                            showBottomBalloonState = ((ArchiBaseLineArc) entity).get_ShowBalloon2(targetViewID);
                            showLeftBalloonState = false;
                            showRightBalloonState = false;
                        }
                        else
                        {
                            showTopBalloonState = false;
                            showBottomBalloonState = false;
                            showLeftBalloonState = ((ArchiBaseLineArc) entity).get_ShowBalloon1(targetViewID);
                            showRightBalloonState = ((ArchiBaseLineArc) entity).get_ShowBalloon2(targetViewID);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the four dialog states to every collected entity. Each entity uses only the pair
        /// that matches its own orientation.
        /// </summary>
        private void SetShowBalloonFlag(DbEntitiesDictionary entitiesDictionary, uint targetViewID, CheckState showTopBalloonState, CheckState showBottomBalloonState, CheckState showLeftBalloonState, CheckState showRightBalloonState)
        {
            if ((entitiesDictionary != null) && (entitiesDictionary.Count != 0))
            {
                foreach (uint referenceId in entitiesDictionary.Keys)
                {
                    foreach (DbEntity entity1 in entitiesDictionary[referenceId].Values)
                    {
                        this.SetShowBalloonFlag(entity1, targetViewID, showTopBalloonState, showBottomBalloonState, showLeftBalloonState, showRightBalloonState);
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of the balloon getter. For the entity's orientation, it turns Checked or
        /// Unchecked side states into stored flags, swapping S and E for reversed external
        /// entities, while Indeterminate leaves a flag untouched. For example, a reversed external
        /// top/bottom line with Top Checked gets ShowBalloonE true. States of the other pair are
        /// ignored for this entity.
        /// </summary>
        private void SetShowBalloonFlag(DbEntity entity, uint targetViewID, CheckState showTopBalloonState, CheckState showBottomBalloonState, CheckState showLeftBalloonState, CheckState showRightBalloonState)
        {
            IDrawingSurface viewport = base.Viewports[targetViewID];
            if (entity != null)
            {
                ArchiBaseLine line = entity as ArchiBaseLine;
                if (line != null)
                {
                    if (line.IsExternal)
                    {
                        Viewport viewport1 = base.FindEntity(targetViewID) as Viewport;
                        if (viewport1 != null)
                        {
                            ExternalArchiBaseLineSettings settings1 = viewport1.ExternalArchiBaseLineSettings;
                            EntityKey key1 = entity.EntityKey;
                            ExternalArchiBaseLineSetting item = settings1[key1];
                            if (item == null)
                            {
                                // The default setting gives external entities without stored
                                // values a base, so unchanged sides keep default values when the
                                // setting is added below.
                                item = line.CreateDefautExternalArchiBaseLineSetting();
                            }
                            // Recomputed in this viewport so that the side-to-flag mapping matches
                            // the one the getter used to fill the dialog.
                            bool isReversed = false;
                            line.GetShapeVector(viewport, ref isReversed);
                            // Top/bottom orientation: top maps to S (or E when reversed), and
                            // bottom to the other flag.
                            if (line.IsTopBottom(viewport))
                            {
                                if (showTopBalloonState == CheckState.Checked)
                                {
                                    if (isReversed)
                                    {
                                        item.ShowBalloonE = true;
                                    }
                                    else
                                    {
                                        item.ShowBalloonS = true;
                                    }
                                }
                                else if (showTopBalloonState == CheckState.Unchecked)
                                {
                                    if (isReversed)
                                    {
                                        item.ShowBalloonE = false;
                                    }
                                    else
                                    {
                                        item.ShowBalloonS = false;
                                    }
                                }
                                if (showBottomBalloonState == CheckState.Checked)
                                {
                                    if (isReversed)
                                    {
                                        item.ShowBalloonS = true;
                                    }
                                    else
                                    {
                                        item.ShowBalloonE = true;
                                    }
                                }
                                else if (showBottomBalloonState == CheckState.Unchecked)
                                {
                                    if (isReversed)
                                    {
                                        item.ShowBalloonS = false;
                                    }
                                    else
                                    {
                                        item.ShowBalloonE = false;
                                    }
                                }
                            }
                            else
                            {
                                // Left/right orientation: left takes the same flag top would, and
                                // right the same flag bottom would.
                                if (showLeftBalloonState == CheckState.Checked)
                                {
                                    if (isReversed)
                                    {
                                        item.ShowBalloonE = true;
                                    }
                                    else
                                    {
                                        item.ShowBalloonS = true;
                                    }
                                }
                                else if (showLeftBalloonState == CheckState.Unchecked)
                                {
                                    if (isReversed)
                                    {
                                        item.ShowBalloonE = false;
                                    }
                                    else
                                    {
                                        item.ShowBalloonS = false;
                                    }
                                }
                                if (showRightBalloonState == CheckState.Checked)
                                {
                                    if (isReversed)
                                    {
                                        item.ShowBalloonS = true;
                                    }
                                    else
                                    {
                                        item.ShowBalloonE = true;
                                    }
                                }
                                else if (showRightBalloonState == CheckState.Unchecked)
                                {
                                    if (isReversed)
                                    {
                                        item.ShowBalloonS = false;
                                    }
                                    else
                                    {
                                        item.ShowBalloonE = false;
                                    }
                                }
                            }
                            // Stores the possibly new setting under the entity's key, then assigns
                            // the collection back so the viewport holds the change.
                            EntityKey key2 = entity.EntityKey;
                            settings1.Add(key2, item);
                            viewport1.ExternalArchiBaseLineSettings = settings1;
                        }
                    }
                    else if (line.IsTopBottom(viewport))
                    {
                        if (showTopBalloonState == CheckState.Checked)
                        {
                            line.set_ShowBalloon1(targetViewID, true);
                        }
                        else if (showTopBalloonState == CheckState.Unchecked)
                        {
                            line.set_ShowBalloon1(targetViewID, false);
                        }
                        if (showBottomBalloonState == CheckState.Checked)
                        {
                            line.set_ShowBalloon2(targetViewID, true);
                        }
                        else if (showBottomBalloonState == CheckState.Unchecked)
                        {
                            line.set_ShowBalloon2(targetViewID, false);
                        }
                    }
                    else
                    {
                        // Left/right drawing-owned line: Balloon1 is left and Balloon2 is right.
                        if (showLeftBalloonState == CheckState.Checked)
                        {
                            line.set_ShowBalloon1(targetViewID, true);
                        }
                        else if (showLeftBalloonState == CheckState.Unchecked)
                        {
                            line.set_ShowBalloon1(targetViewID, false);
                        }
                        if (showRightBalloonState == CheckState.Checked)
                        {
                            line.set_ShowBalloon2(targetViewID, true);
                        }
                        else if (showRightBalloonState == CheckState.Unchecked)
                        {
                            line.set_ShowBalloon2(targetViewID, false);
                        }
                    }
                }
                else
                {
                    // Arc branch, with the same mapping as the line branch above.
                    ArchiBaseLineArc arc = entity as ArchiBaseLineArc;
                    if (arc != null)
                    {
                        if (arc.IsExternal)
                        {
                            Viewport viewport2 = base.FindEntity(targetViewID) as Viewport;
                            if (viewport2 != null)
                            {
                                ExternalArchiBaseLineSettings settings2 = viewport2.ExternalArchiBaseLineSettings;
                                EntityKey key3 = entity.EntityKey;
                                ExternalArchiBaseLineSetting setting2 = settings2[key3];
                                if (setting2 == null)
                                {
                                    setting2 = arc.CreateDefautExternalArchiBaseLineSetting();
                                }
                                bool isReversed = false;
                                arc.GetShapeVector(viewport, ref isReversed);
                                if (arc.IsTopBottom(viewport))
                                {
                                    if (showTopBalloonState == CheckState.Checked)
                                    {
                                        if (isReversed)
                                        {
                                            setting2.ShowBalloonE = true;
                                        }
                                        else
                                        {
                                            setting2.ShowBalloonS = true;
                                        }
                                    }
                                    else if (showTopBalloonState == CheckState.Unchecked)
                                    {
                                        if (isReversed)
                                        {
                                            setting2.ShowBalloonE = false;
                                        }
                                        else
                                        {
                                            setting2.ShowBalloonS = false;
                                        }
                                    }
                                    if (showBottomBalloonState == CheckState.Checked)
                                    {
                                        if (isReversed)
                                        {
                                            setting2.ShowBalloonS = true;
                                        }
                                        else
                                        {
                                            setting2.ShowBalloonE = true;
                                        }
                                    }
                                    else if (showBottomBalloonState == CheckState.Unchecked)
                                    {
                                        if (isReversed)
                                        {
                                            setting2.ShowBalloonS = false;
                                        }
                                        else
                                        {
                                            setting2.ShowBalloonE = false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (showLeftBalloonState == CheckState.Checked)
                                    {
                                        if (isReversed)
                                        {
                                            setting2.ShowBalloonE = true;
                                        }
                                        else
                                        {
                                            setting2.ShowBalloonS = true;
                                        }
                                    }
                                    else if (showLeftBalloonState == CheckState.Unchecked)
                                    {
                                        if (isReversed)
                                        {
                                            setting2.ShowBalloonE = false;
                                        }
                                        else
                                        {
                                            setting2.ShowBalloonS = false;
                                        }
                                    }
                                    if (showRightBalloonState == CheckState.Checked)
                                    {
                                        if (isReversed)
                                        {
                                            setting2.ShowBalloonS = true;
                                        }
                                        else
                                        {
                                            setting2.ShowBalloonE = true;
                                        }
                                    }
                                    else if (showRightBalloonState == CheckState.Unchecked)
                                    {
                                        if (isReversed)
                                        {
                                            setting2.ShowBalloonS = false;
                                        }
                                        else
                                        {
                                            setting2.ShowBalloonE = false;
                                        }
                                    }
                                }
                                EntityKey key4 = entity.EntityKey;
                                settings2.Add(key4, setting2);
                                viewport2.ExternalArchiBaseLineSettings = settings2;
                            }
                        }
                        else if (arc.IsTopBottom(viewport))
                        {
                            if (showTopBalloonState == CheckState.Checked)
                            {
                                arc.set_ShowBalloon1(targetViewID, true);
                            }
                            else if (showTopBalloonState == CheckState.Unchecked)
                            {
                                arc.set_ShowBalloon1(targetViewID, false);
                            }
                            if (showBottomBalloonState == CheckState.Checked)
                            {
                                arc.set_ShowBalloon2(targetViewID, true);
                            }
                            else if (showBottomBalloonState == CheckState.Unchecked)
                            {
                                arc.set_ShowBalloon2(targetViewID, false);
                            }
                        }
                        else
                        {
                            // Left/right drawing-owned arc: Balloon1 is left and Balloon2 is
                            // right.
                            if (showLeftBalloonState == CheckState.Checked)
                            {
                                arc.set_ShowBalloon1(targetViewID, true);
                            }
                            else if (showLeftBalloonState == CheckState.Unchecked)
                            {
                                arc.set_ShowBalloon1(targetViewID, false);
                            }
                            if (showRightBalloonState == CheckState.Checked)
                            {
                                arc.set_ShowBalloon2(targetViewID, true);
                            }
                            else if (showRightBalloonState == CheckState.Unchecked)
                            {
                                arc.set_ShowBalloon2(targetViewID, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the working set from the whole selection, local and external, grouped by
        /// reference ID. Only exact ArchiBaseLine or ArchiBaseLineArc instances are kept, so
        /// subclasses and other entities drop out. The result is always a new dictionary, possibly
        /// empty.
        /// </summary>
        private DbEntitiesDictionary GetSelectArchiBaseLineEntities()
        {
            DbEntitiesDictionary dictionary1 = new DbEntitiesDictionary();
            DbEntitiesDictionary totalEntities = this.selectEntity.GetTotalEntities();
            foreach (uint referenceId in totalEntities.Keys)
            {
                // Reference 0 (the drawing's own entities) is always kept. Other references are
                // skipped only when the panel exists and IncludeExternal is false. With a null
                // panel, as during OnInitialize, the ?? true keeps them.
                if ((referenceId != 0) && (!(this.panel?.IncludeExternal ?? true)))
                {
                    continue;
                }
                foreach (DbEntity item in totalEntities[referenceId].Values)
                {
                    if ((item.GetType() == typeof(ArchiBaseLine)) || (item.GetType() == typeof(ArchiBaseLineArc)))
                    {
                        dictionary1.Add(referenceId, item);
                    }
                }
            }
            return dictionary1;
        }

        /// <summary>
        /// For every viewport of the current layout, marks entities whose shape and floating flags
        /// are both off there. Drawing-owned entities get TentativeDisplay on that surface, while
        /// external ones get the flag on their stored viewport setting. Both groups are recorded in
        /// fields for later cancelling, and the layout is redrawn only if something was marked.
        /// Without a current layout, nothing happens and the fields are left as they were.
        /// </summary>
        private void TentativeDisplayArchiBaseLineEntities()
        {
            if (base.CurrentLayout != null)
            {
                // New collections replace the fields, so the collections built on an earlier call
                // are no longer reachable from the command.
                DbEntities entities = this.tentativeDisplayEntities = new DbEntities();
                DbEntities entities2 = this.tentativeDisplayViewports = new DbEntities();
                int index = 0;
                while (index < base.CurrentLayout.ViewportList.Count)
                {
                    ValleLia.Drawing.Viewport surface = base.CurrentLayout.ViewportList[index];
                    // On a null entry in the viewport list the method returns at once. Collections
                    // already filled stay in the fields, and no redraw is requested.
                    if (surface == null)
                    {
                        return;
                    }
                    // Every drawing entity is tested against each viewport, so one entity can be
                    // tentatively displayed on several surfaces.
                    foreach (DbEntity item in base.Entities)
                    {
                        if ((item.GetType() == typeof(ArchiBaseLine)) || (item.GetType() == typeof(ArchiBaseLineArc)))
                        {
                            bool showShape = false;
                            bool showFloating = false;
                            // GetShowShapeFlag returns false for other types, and both flags must
                            // be off. An external viewport that cannot be found also leaves both
                            // false, so such an entity also passes.
                            if (this.GetShowShapeFlag(item, surface.ID, ref showShape, ref showFloating) && !showShape && !showFloating)
                            {
                                ArchiBaseLine entity1 = item as ArchiBaseLine;
                                if (entity1 != null)
                                {
                                    entity1.TentativeDisplay(surface);
                                    // The Contains check records each entity once, even when it is
                                    // marked in several viewports. Cancelling then clears it once.
                                    if (!entities.Contains(item.ID))
                                    {
                                        entities.Add(item);
                                    }
                                }
                                else
                                {
                                    ArchiBaseLineArc arc1 = item as ArchiBaseLineArc;
                                    if (arc1 != null)
                                    {
                                        arc1.TentativeDisplay(surface);
                                        if (!entities.Contains(item.ID))
                                        {
                                            entities.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // External entities are handled through this viewport's settings collection,
                    // which is read once and assigned back after all references are scanned.
                    Viewport entity = base.FindEntity(surface.ID) as Viewport;
                    if (entity != null)
                    {
                        ExternalArchiBaseLineSettings settings1 = entity.ExternalArchiBaseLineSettings;
                        // Walks every loaded external reference database, and every base line
                        // entity in it, for this viewport.
                        foreach (ValleLia.Databases.ExternalReferenceDatabases.Item reference in base.ExternalReferenceDatabases)
                        {
                            foreach (DbEntity item in reference.Database.Entities)
                            {
                                if ((item.GetType() == typeof(ArchiBaseLine)) || (item.GetType() == typeof(ArchiBaseLineArc)))
                                {
                                    bool showShape = false;
                                    bool showFloating = false;
                                    if (this.GetShowShapeFlag(item, surface.ID, ref showShape, ref showFloating) && !showShape && !showFloating)
                                    {
                                        EntityKey key1 = item.EntityKey;
                                        ExternalArchiBaseLineSetting setting2 = settings1[key1];
                                        // Only external entities that already have a stored
                                        // setting can be marked. One that reads as hidden through
                                        // its default setting is not highlighted, because no
                                        // setting exists to flag.
                                        if (setting2 != null)
                                        {
                                            setting2.TentativeDisplay = true;
                                            if (!entities2.Contains(entity.ID))
                                            {
                                                entities2.Add(entity);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Assigned back so the TentativeDisplay changes made above reach the
                        // viewport.
                        entity.ExternalArchiBaseLineSettings = settings1;
                    }
                    index += 1;
                }
                // With nothing marked, both fields are set back to null. Cancelling then finds
                // nothing to clear and skips the extra redraw.
                if ((this.tentativeDisplayEntities.Count > 0) || (this.tentativeDisplayViewports.Count > 0))
                {
                    base.SetRedrawLayout(base.CurrentLayoutID);
                }
                else
                {
                    this.tentativeDisplayEntities = null;
                    this.tentativeDisplayViewports = null;
                }
            }
        }

        /// <summary>
        /// Undoes TentativeDisplayArchiBaseLineEntities. It clears the tentative display on each
        /// recorded line or arc, resets TentativeDisplay on every external setting of each recorded
        /// viewport, redraws the layout and nulls both fields. Calling it again afterwards does
        /// nothing.
        /// </summary>
        private void CancelTentativeDisplayArchiBaseLineEntities()
        {
            DbEntities entities1 = this.tentativeDisplayEntities;
            if ((entities1 != null) || (this.tentativeDisplayViewports != null))
            {
                foreach (DbEntity item in entities1.Values)
                {
                    ArchiBaseLine line1 = item as ArchiBaseLine;
                    if (line1 != null)
                    {
                        line1.ClearTentativeDisplay();
                    }
                    else
                    {
                        ArchiBaseLineArc arc1 = item as ArchiBaseLineArc;
                        if (arc1 != null)
                        {
                            arc1.ClearTentativeDisplay();
                        }
                    }
                }
                foreach (DbEntity entity1 in this.tentativeDisplayViewports.Values)
                {
                    Viewport viewport1 = entity1 as Viewport;
                    if (viewport1 != null)
                    {
                        ExternalArchiBaseLineSettings settings1 = viewport1.ExternalArchiBaseLineSettings;
                        // Every key in the viewport's settings is reset, not only those this
                        // command flagged. All settings in a recorded viewport end up with
                        // TentativeDisplay false.
                        foreach (EntityKey key1 in settings1.Keys)
                        {
                            settings1[key1].TentativeDisplay = false;
                        }
                        // Assigned back so the reset flags reach the viewport.
                        viewport1.ExternalArchiBaseLineSettings = settings1;
                    }
                }
                // Redraw is requested once, after both kinds of highlight are removed.
                base.SetRedrawLayout(base.CurrentLayoutID);
                this.tentativeDisplayEntities = null;
                this.tentativeDisplayViewports = null;
            }
        }

        /// <summary>
        /// Keeps the pick-mode selection in line with the panel's IncludeExternal option. When the
        /// option is turned off, external entities already picked are cleared. While ObjectStart is
        /// true the handler does nothing, because the working set was already fixed in OnInitialize
        /// and OnStart.
        /// </summary>
        private void IncludeExternalChanged(object sender, EventArgs e)
        {
            if (!base.ObjectStart)
            {
                this.selectEntity.EnabledSelectExternal = this.panel.IncludeExternal;
                if (!this.selectEntity.EnabledSelectExternal)
                {
                    this.selectEntity.ClearExternal();
                }
            }
        }
    }
}
