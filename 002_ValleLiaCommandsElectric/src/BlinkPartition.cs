/*
 * Runs an interactive command that writes a "BlinkPartition" parameter string onto selectable
 * facility entities and shows each entity's current value as on-screen rubber text. Edits from the
 * panel or the context form go through UpdateSelectedEntitiesFromPanel, which writes the panel
 * value onto every selected entity and then rebuilds the rubber through ShowRubber, AddRubbers and
 * AddRubber. A second SelectEntity, switched in by SpuitMode, collects partition strings from
 * picked entities (external ones included) into the panel. The previous value and selection are
 * held in backup fields and restored when that mode ends. OnEnter checks parameters, may create a
 * BlinkPartitionText annotation for the last selected entity, commits with FlushUpdateEntities and
 * can step the name to the next entry of its partition list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Electric {
    /// <summary>
    /// Command whose state changes between the main selection and the spuit selection by swapping
    /// which SelectEntity is assigned to SelectItem.
    /// </summary>
    public class BlinkPartition : Command {
        /// <summary>
        /// Main selection that receives the panel value; it is kept to entities passing
        /// IsSelectableEntity and works in part select mode.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Alternate selection made the active SelectItem during spuit mode; it can pick external
        /// entities but not by range.
        /// </summary>
        private SelectEntity spuitSelectEntity;
        private BlinkPartitionPanel panel;
        /// <summary>
        /// Rubber texts currently added to the view, kept so ClearRubber can remove each one again.
        /// </summary>
        private List<RubberOfText> rubberItems;
        /// <summary>
        /// Entities that AddRubber found with a non-empty partition, recorded even when they are
        /// not drawn; cleared together with the rubber.
        /// </summary>
        private List<DbEntity> luminaireEntities;
        /// <summary>
        /// Partition name lists keyed by partition type index; GetNewName reads keys 0 through 6
        /// and steps within one list.
        /// </summary>
        private Dictionary<int, List<string>> partitionList;
        /// <summary>
        /// Panel value saved on entering spuit mode, put back when spuit mode is cancelled or ends
        /// with an empty result.
        /// </summary>
        private string backupBlinkPartition;
        /// <summary>
        /// Selected entities saved on entering spuit mode and added back to selectEntity when it
        /// ends.
        /// </summary>
        private DbEntities backupSelectedEntities;
        /// <summary>
        /// True until the first spuit selection change, so that first pick replaces the panel value
        /// instead of merging with its order.
        /// </summary>
        private bool isFirstSelectOnSpuit;
        public BlinkPartition() {
        }

        /// <summary>
        /// Enables the command when nothing is preselected, so entities can be picked later, or
        /// when at least one preselected entity is selectable; it is disabled only when every
        /// preselected entity fails IsSelectableEntity.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status) {
            status.Exists = true;
            if (selectEntity.Count == 0) {
                status.Enabled = true;
                return;
            }
            for (int i = 0; i < selectEntity.Count; i++) {
                if (IsSelectableEntity(selectEntity[i].Entity)) {
                    status.Enabled = true;
                    return;
                }
            }
            status.Enabled = false;
        }
        /// <summary>
        /// Lists are created here because ClearRubber and AddRubber use them from OnStart onward.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            this.rubberItems = new List<RubberOfText>();
            this.luminaireEntities = new List<DbEntity>();
            this.selectEntity = selectEntity;
            this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.Part;
            // spuit mode
            this.spuitSelectEntity = new SelectEntity();
            this.spuitSelectEntity.SelectMode = SelectEntity.SelectModeFlags.Part;
            this.spuitSelectEntity.EnabledSelectExternal = true;
            this.spuitSelectEntity.EnabledSelectRange = false;
            this.spuitSelectEntity.CursorName = "Dropper";
            // panel
            this.partitionList = this.SetPanelBlinkPartitionComboBox();
            this.panel = new BlinkPartitionPanel(this.partitionList);
            this.AddPanel(this.panel, 20);
            this.panel.ParamChanged += this.OnParamChanged;
            this.panel.CountUpClick += this.OnCountUpClick;
            this.panel.CountDownClick += this.OnCountDownClick;
            this.panel.SpuitButtonClick += this.OnSpuitButtonClick;
            // select entity
            for (int i = selectEntity.Count - 1; i >= 0; --i) {
                DbEntity ent = selectEntity[i].Entity;
                if (!IsSelectableEntity(ent)) {
                    selectEntity.Remove(ent.ID);
                }
            }
            // sel
            if (this.selectEntity.Count > 0) {
                this.ObjectStart = true;
                this.EnterByObjectStart = false;
            }
            return true;
        }
        public override void OnStart() {
            string bp = null;
            this.SelectItem = this.selectEntity;
            // EntitySelect
            if (this.ObjectStart) {
                // Only the last selected entity's stored partition is used to preset the panel's
                // partition type.
                FacilityEntity fent = this.selectEntity[this.selectEntity.Count - 1].Entity as FacilityEntity;
                if (fent != null) {
                    // bp starts empty and is filled by reference, so an entity without the
                    // parameter leaves the panel unchanged.
                    bp = "";
                    fent.GetParameter("BlinkPartition", ref bp);
                    if (!string.IsNullOrEmpty(bp)) {
                        this.panel.SetPartitionTypeFromBlinkPartition(bp);
                    }
                }
            }
            // rubber
            this.UpdateSelectedEntitiesFromPanel();
            // guide
            this.SetOperationMessage();
        }
        /// <summary>
        /// Removes all rubber and empties both selections; GC.KeepAlive keeps this instance
        /// reachable until this point.
        /// </summary>
        public override void OnEnd() {
            this.ClearRubber();
            this.selectEntity.Clear();
            this.spuitSelectEntity.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// In spuit mode Back leaves it as a cancel, so the value saved on entry is put back.
        /// </summary>
        public override void OnBack() {
            SelectEntity spuitBackupItem = this.spuitSelectEntity;
            if (this.SelectItem == spuitBackupItem) {
                // redo select entity
                this.SpuitMode(false, true);
            }
            else {
                // Outside spuit mode any uncommitted parameter changes are discarded first; then
                // the command ends, or the last commit is undone if earlier commits exist.
                this.CancelUpdateEntities();
                if (this.ObjectStart) {
                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
                else if (this.FlushCount == 0) {
                    // no effect
                    this.CommandEnd();
                }
                else {
                    this.Undo();
                    this.ShowRubber(false);
                }
            }
        }
        public override void OnBackStatus(ValleLia.Tools.CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// In spuit mode Enter accepts the collected value; it is kept unless it is empty.
        /// </summary>
        public override void OnEnter() {
            SelectEntity spuitBackupItem = this.spuitSelectEntity;
            if (this.SelectItem == spuitBackupItem) {
                this.SpuitMode(false, false);
            }
            else {
                // An empty selection on Enter ends the command.
                if (this.selectEntity.Count == 0) {
                    this.CommandEnd();
                }
                else {
                    StringCollection resultCheckList = new StringCollection();
                    int cnt = this.selectEntity.Count;
                    // Every selected entity must pass CheckParameters; the first failure shows the
                    // collected messages, discards pending changes, redraws the rubber and keeps
                    // the command running.
                    for (int i = 0; i < cnt; ++i) {
                        if (!this.selectEntity[i].Entity.CheckParameters(resultCheckList)) {
                            Message.Error(resultCheckList);
                            this.CancelUpdateEntities();
                            this.ShowRubber(false);
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                    // With IsNoPrint set, an annotation is created for the last selected entity
                    // only.
                    if (this.panel.IsNoPrint) {
                        // Create text
                        int lastIndex = this.selectEntity.Items.Count - 1;
                        if (lastIndex >= 0) {
                            this.CreateBlinkPartitionText(this.selectEntity.Items[lastIndex].Entity);
                        }
                    }
                    this.FlushUpdateEntities();
                    // The selection is cleared after the commit, so later panel changes do not
                    // reach the entities just committed.
                    this.selectEntity.Clear();
                    // Name Automatic CountUp
                    if (this.panel.IsAutoCountUp) {
                        this.panel.BlinkPartition = this.GetNewName(this.panel.BlinkPartition, true);
                    }
                    // An object start allows only one commit.
                    if (this.ObjectStart) {
                        this.CommandEnd();
                    }
                }
            }
        }
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Filters candidates during picking with the same rule as IsSelectableEntity.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity) {
            bool ret = IsSelectableEntity(entity);
            GC.KeepAlive(this);
            return ret;
        }
        public override void OnSelectChangedEntity() {
            SelectEntity spuitBackupItem = this.spuitSelectEntity;
            if (this.SelectItem == spuitBackupItem) {
                // Collects the distinct partition strings of the picked entities, own ones first
                // and then each external database, in first-seen order.
                List<string> list = new List<string>();
                this.GetBlinkPartitionsText(this.spuitSelectEntity.GetEntities(), list);
                foreach (DbEntities ents in this.spuitSelectEntity.GetExternalEntities().Values) {
                    this.GetBlinkPartitionsText(ents, list);
                }
                if (list.Count > 0) {
                    List<string> resList = new List<string>();
                    // After the first pick, strings already in the panel keep their panel order
                    // and new ones are appended; for example, panel "B,A" and picked "A","C","B"
                    // give "B,A,C". On the first pick the result is simply "A,C,B".
                    if (!this.isFirstSelectOnSpuit) {
                        // panel
                        string[] panelList = this.panel.BlinkPartition.Split(',');
                        for (int i = 0; i < panelList.Length; i++) {
                            string text = panelList[i];
                            if (list.Contains(text)) {
                                resList.Add(text);
                                // Remove drops only the first match, so a string listed twice in
                                // the panel is taken once.
                                list.Remove(text);
                            }
                        }
                    }
                    resList.AddRange(list);
                    string newBlinkPartition = String.Join(",", resList);
                    // The panel text is set through the WithoutEvent setter, and SpuitMode writes
                    // it onto the entities when the mode ends.
                    this.panel.SetBlinkPartitionWithoutEvent(newBlinkPartition);
                    this.isFirstSelectOnSpuit = false;
                }
                else {
                    // When the picked entities have no partitions, the panel is cleared.
                    this.panel.SetBlinkPartitionWithoutEvent("");
                }
            }
            else {
                // A changed main selection drops uncommitted changes and writes the current panel
                // value onto the new selection.
                this.CancelUpdateEntities();
                this.UpdateSelectedEntitiesFromPanel();
            }
        }
        /// <summary>
        /// Builds a fresh context panel from the current panel state each time the form is shown.
        /// Its changes are copied back by OnParamChangedFromContext, and it shares the count and
        /// spuit handlers with the panel.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm) {
            BlinkPartitionContext context = new BlinkPartitionContext(this.partitionList);
            context.IsAutoCountUp = this.panel.IsAutoCountUp;
            context.IsNoPrint = this.panel.IsNoPrint;
            context.PartitionTypeIndex = this.panel.PartitionTypeIndex;
            context.BlinkPartition = this.panel.BlinkPartition;
            context.SpuitChecked = this.panel.SpuitChecked;
            context.ParamChanged += this.OnParamChangedFromContext;
            context.CountUpClick += this.OnCountUpClick;
            context.CountDownClick += this.OnCountDownClick;
            context.SpuitButtonClick += this.OnSpuitButtonClick;
            contextForm.Panel = context;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Only facility entities that report IsBlinkPartitionEntity can be selected.
        /// </summary>
        private static bool IsSelectableEntity(DbEntity entity) {
            FacilityEntity fent = entity as FacilityEntity;
            if (fent == null) {
                return false;
            }
            if (fent.IsBlinkPartitionEntity()) {
                return true;
            }
            return false;
        }
        private void OnParamChanged(object sender, EventArgs e) {
            this.UpdateSelectedEntitiesFromPanel();
        }
        /// <summary>
        /// Copies the context values into the panel; SpuitChecked is not copied back here but by
        /// OnSpuitButtonClick.
        /// </summary>
        private void OnParamChangedFromContext(object sender, EventArgs e) {
            BlinkPartitionContext context = sender as BlinkPartitionContext;
            if (context != null) {
                this.panel.IsAutoCountUp = context.IsAutoCountUp;
                this.panel.IsNoPrint = context.IsNoPrint;
                this.panel.PartitionTypeIndex = context.PartitionTypeIndex;
                this.panel.BlinkPartition = context.BlinkPartition;
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Steps the panel value up its list and mirrors the result into the context when the click
        /// came from it.
        /// </summary>
        private void OnCountUpClick(object sender, EventArgs e) {
            this.panel.BlinkPartition = this.GetNewName(this.panel.BlinkPartition, true);
            BlinkPartitionContext context = sender as BlinkPartitionContext;
            if (context != null) {
                context.BlinkPartition = this.panel.BlinkPartition;
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Same as OnCountUpClick, but steps down the list.
        /// </summary>
        private void OnCountDownClick(object sender, EventArgs e) {
            this.panel.BlinkPartition = this.GetNewName(this.panel.BlinkPartition, false);
            BlinkPartitionContext context = sender as BlinkPartitionContext;
            if (context != null) {
                context.BlinkPartition = this.panel.BlinkPartition;
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Enters spuit mode when the main selection is active, otherwise leaves it and keeps the
        /// collected value.
        /// </summary>
        private void OnSpuitButtonClick(object sender, EventArgs e) {
            BlinkPartitionContext context = sender as BlinkPartitionContext;
            if (context != null) {
                context.SpuitChecked = this.panel.SpuitChecked;
            }
            this.SpuitMode(this.SelectItem == this.selectEntity, false);
        }
        /// <summary>
        /// Chooses the guidance text by whether the spuit selection is the active one.
        /// </summary>
        private void SetOperationMessage()
        {
            SelectEntity spuitBackupItem = this.spuitSelectEntity;
            if (this.SelectItem == spuitBackupItem)
            {
                // spuit on SelectEntity
                this.OperationMessage = "Choose element to get blinking section and select \"Decision (Enter)\" with right click.";
            }
            else
            {
                this.OperationMessage = "Choose element you want to set blinking section.";
            }
        }
        /// <summary>
        /// Writes the panel value onto every selectable selected entity, then rebuilds the rubber
        /// from the drawing's own entities.
        /// </summary>
        private void UpdateSelectedEntitiesFromPanel() {
            // SelectedEntity
            for (int i = 0; i < this.selectEntity.Count; ++i) {
                DbEntity entity = this.selectEntity[i].Entity;
                if (IsSelectableEntity(entity)) {
                    string key = "BlinkPartition";
                    entity.SetParameter(key, this.panel.BlinkPartition);
                }
            }
            // rubber
            this.ShowRubber(false);
        }
        /// <summary>
        /// Rubber is always rebuilt from scratch; external reference databases are added only when
        /// isExternal is true, as in spuit mode, before the current drawing's entities.
        /// </summary>
        private void ShowRubber(bool isExternal) {
            this.ClearRubber();
            if (isExternal) {
                foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases) {
                    DbEntities ents = item.Database.FindEntities();
                    this.AddRubbers(ents);
                }
            }
            DbEntities entities = this.FindEntities();
            this.AddRubbers(entities);
            this.Invalidate();
        }
        /// <summary>
        /// Only selectable entities whose BlinkPartition parameter exists and is non-empty get a
        /// rubber text.
        /// </summary>
        private void AddRubbers(DbEntities entities) {
            if (entities != null) {
                string tmp = null;
                foreach (DbEntity ent in entities.Values) {
                    if (IsSelectableEntity(ent)) {
                        tmp = null;
                        if (ent.GetParameter("BlinkPartition", ref tmp)) {
                            if (!string.IsNullOrEmpty(tmp)) {
                                this.AddRubber(ent);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Needs a current viewport and layout, otherwise nothing happens. The entity is recorded
        /// before the visibility test, so hidden entities are recorded but get no text.
        /// </summary>
        private void AddRubber(DbEntity ent) {
            string partition = null;
            if (this.CurrentViewport != null && this.CurrentLayout != null) {
                partition = "";
                ent.GetParameter("BlinkPartition", ref partition);
                if (string.IsNullOrEmpty(partition)) {
                    GC.KeepAlive(this);
                    return;
                }
                this.luminaireEntities.Add(ent);
                // External entities use IsDrawForExternal for the visibility check and own
                // entities use IsDraw.
                if (ent.IsExternal) {
                    if (!ent.IsDrawForExternal(this.CurrentViewport)) {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else {
                    if (!ent.IsDraw(this.CurrentViewport)) {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                // Shows the partition string centered at the point from
                // GetBlinkPartitionRubberPoint in the current layout and viewport, and keeps the
                // text for ClearRubber.
                RubberOfText rubberOfText = new RubberOfText();
                Point point = this.GetBlinkPartitionRubberPoint(this.CurrentViewport, ent);
                rubberOfText.Text = partition;
                rubberOfText.ModelPoint = point;
                rubberOfText.OffsetX = 0;
                rubberOfText.OffsetY = 0;
                rubberOfText.Alignment = System.Drawing.StringAlignment.Center;
                rubberOfText.LayoutID = this.CurrentLayout.ID;
                rubberOfText.Viewport = this.CurrentViewport;
                this.AddRubberItem(rubberOfText);
                this.rubberItems.Add(rubberOfText);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Removes every rubber text added by AddRubber and forgets the recorded entities.
        /// </summary>
        private void ClearRubber() {
            foreach (var item in this.rubberItems) {
                this.RemoveRubberItem(item);
            }
            this.rubberItems.Clear();
            this.luminaireEntities.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Appends each partition string from GetBlinkPartitions of facility entities when it is
        /// not in the list yet; a null argument does nothing.
        /// </summary>
        private void GetBlinkPartitionsText(DbEntities entities, List<string> list) {
            if (entities != null && list != null) {
                foreach (DbEntity item in entities) {
                    FacilityEntity fent = item as FacilityEntity;
                    if (fent == null) {
                        continue;
                    }
                    string[] partitions = fent.GetBlinkPartitions();
                    for (int i = 0;i < partitions.Length; ++i) {
                        string text = partitions[i];
                        if (!list.Contains(text)) {
                            list.Add(text);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Carries placement and format data from SetBlinkPartitionRouteInfomationTextCreateArg to
        /// CreateBlinkPartitionText. Defaults are centered alignment, X direction, Z normal and
        /// parallel angle mode.
        /// </summary>
        public class BlinkPartitionTextCreateArg {
            public string StringFormat;
            public Point Offset;
            public Point Vector;
            public Point Normal;
            public string FormatType;
            public Alignment BaseAlignment;
            public bool Tentative;
            public RouteInfomationText.BaseAngleModeType BaseAngleMode;

            public BlinkPartitionTextCreateArg() {
                this.StringFormat = "";
                this.BaseAlignment = Alignment.Center;
                this.FormatType = "";
                this.Vector = Point.XVector;
                this.Normal = Point.ZVector;
                this.Tentative = false;
                this.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Parallel;
            }
        }
        /// <summary>
        /// Creates a BlinkPartitionText linked to the entity by a lead line. Nothing is made
        /// without a viewport and layout, for a non-facility entity, for an empty partition, or
        /// when the placement cannot be computed.
        /// </summary>
        private void CreateBlinkPartitionText(DbEntity ent) {
            string bp = null;

            if (ent != null && this.CurrentViewport != null && this.CurrentLayout != null) {
                FacilityEntity fent = ent as FacilityEntity;
                if (fent != null) {
                    bp = "";
                    fent.GetParameter("BlinkPartition", ref bp);
                    if (string.IsNullOrEmpty(bp)) {
                        GC.KeepAlive(this);
                        return;
                    }
                    BlinkPartitionTextCreateArg routeInfomationTextCreateArg = new BlinkPartitionTextCreateArg();
                    if (this.SetBlinkPartitionRouteInfomationTextCreateArg(fent, this.CurrentViewport, routeInfomationTextCreateArg)) {
                        // Create pipe route infomation text
                        BlinkPartitionText blinkPartitionText = (BlinkPartitionText)this.CreateEntity(typeof(BlinkPartitionText));
                        blinkPartitionText.SetCommonMode(this.CurrentLayout, this.CurrentViewport, ModelMode.ModelToPaper);
                        // The format type "BlinkPartition" selects the settings prefix; if loading
                        // under it fails, the application default format whose index is stored in
                        // settings, default 0, is used instead.
                        string ItemName = "Cmd.TextCreatePanelFormat." + routeInfomationTextCreateArg.FormatType + ".";
                        TextFormatSetting textFormatSetting = new TextFormatSetting();
                        if (!textFormatSetting.Load(ItemName, this.Settings)) {
                            string indexKey = "Default.TextFormatSettings.Index.RouteInfomation";
                            int formatIndex = Application.Settings.GetInt32(indexKey, 0);
                            string key = ".";
                            string prefix = "Default.TextFormatSettings.";
                            textFormatSetting.Load(prefix + formatIndex + key, Application.Settings);
                        }
                        string standardScaleKey = "StandardScale";
                        // A stored value of -1.0 means not set. Then the scale is the inverse of
                        // the viewport's TransformScale (for example 0.01 gives 100), else of the
                        // owner surface's, else 1.0.
                        double standardScale = this.Settings.GetDouble(ItemName + standardScaleKey, -1.0);
                        if (standardScale == -1.0) {
                            if (this.CurrentViewport != null && this.CurrentViewport.TransformScale != 0.0) {
                                blinkPartitionText.StandardScale = 1.0 / this.CurrentViewport.TransformScale;
                            }
                            else if (blinkPartitionText.OwnerDrawingSurface != null && blinkPartitionText.OwnerDrawingSurface.TransformScale != 0.0) {
                                blinkPartitionText.StandardScale = 1.0 / blinkPartitionText.OwnerDrawingSurface.TransformScale;
                            }
                            else {
                                blinkPartitionText.StandardScale = 1.0;
                            }
                        }
                        else {
                            blinkPartitionText.StandardScale = standardScale;
                        }
                        blinkPartitionText.FontName = textFormatSetting.FamilyName;
                        blinkPartitionText.Bold = textFormatSetting.Bold;
                        blinkPartitionText.Italic = textFormatSetting.Italic;
                        blinkPartitionText.Size = textFormatSetting.TextSize;
                        blinkPartitionText.FontRatio = textFormatSetting.Magnification;
                        blinkPartitionText.CharVacancy = textFormatSetting.Space;
                        blinkPartitionText.LineVacancy = textFormatSetting.LineSpace;
                        blinkPartitionText.HorizontalMargin = textFormatSetting.LeftRightMargin;
                        blinkPartitionText.VerticalMargin = textFormatSetting.TopBottomMargin;
                        blinkPartitionText.AutoResizeOfOffset = false;
                        string backgroundKey = "Background";
                        blinkPartitionText.Background = this.Settings.GetBoolean(ItemName + backgroundKey, false);
                        blinkPartitionText.TextType = DrawingType.Normal;
                        blinkPartitionText.OriginFormat = routeInfomationTextCreateArg.StringFormat;
                        // Layer and pen are copied from the entity so the annotation matches it.
                        blinkPartitionText.LayerID = fent.LayerID;
                        blinkPartitionText.PenColor = fent.PenColor;
                        blinkPartitionText.PenWidth = fent.PenWidth;
                        blinkPartitionText.PenPattern = fent.PenPattern;
                        blinkPartitionText.Tentative = routeInfomationTextCreateArg.Tentative;
                        blinkPartitionText.Normal = routeInfomationTextCreateArg.Normal;
                        blinkPartitionText.Vector = routeInfomationTextCreateArg.Vector;
                        // The lead line ties the text to the entity's base point through its
                        // external and own IDs.
                        blinkPartitionText.AddLeadLineEntity(fent.ExternalID, fent.ID, fent.BasePoint);
                        blinkPartitionText.Offset = routeInfomationTextCreateArg.Offset;
                        blinkPartitionText.BaseAlignment = routeInfomationTextCreateArg.BaseAlignment;

                        // BlinkPartition
                        string parameterName = "CmdPanel.Facility.RouteInfomationTextCreateBlinkPartitionPanel.ExtendedDecoration";
                        blinkPartitionText.ExtendedDecorationForBlinkPartition = Parameters.GetEnum<BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition>(parameterName, BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.CrossLine);
                        if (blinkPartitionText.ExtendedDecorationForBlinkPartition == BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.Circle || blinkPartitionText.ExtendedDecorationForBlinkPartition == BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.Diamond) {
                            string diameterParameterName = "CmdPanel.Facility.RouteInfomationTextCreateBlinkPartitionPanel." + blinkPartitionText.ExtendedDecorationForBlinkPartition.ToString() + ".Diameter";
                            blinkPartitionText.ExtendedDecorationSize = Parameters.GetDouble(diameterParameterName, 6.0);
                        }
                    }
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Finds where to put the annotation: from the entity's box center toward its rubber point,
        /// measured in view coordinates. A null viewport uses identity matrices and scale 1.
        /// </summary>
        private bool SetBlinkPartitionRouteInfomationTextCreateArg(FacilityEntity fent, Viewport viewport, BlinkPartitionTextCreateArg arg) {
            // Exec viewport
            Matrix transformMatrix = Matrix.Identity;
            Matrix transformReverseMatrix = Matrix.Identity;
            double viewportScale = 1.0;
            if (viewport != null) {
                transformMatrix = viewport.TransformMatrix;
                transformReverseMatrix = viewport.TransformReverseMatrix;
                viewportScale = viewport.Scale;
            }

            // For a Stem the box is widened by the bounding boxes of the primitives it produces
            // for this viewport.
            Box box = fent.GetBoundingBox();
            if (fent is Stem) {
                var prms = ((Stem)fent).GetPrimitives(viewport);
                foreach (var prm in prms.Values) {
                    Box pbox = prm.GetBoundingBox();
                    box.ExpandArea(pbox.GetEdges());
                }
            }
            // rubber

            Point rubper = this.GetBlinkPartitionRubberPoint(viewport, fent) * transformMatrix;
            rubper.Z = 0;
            rubper.Round(1);

            Point p1 = box.Center * transformMatrix;
            p1.Z = 0;
            p1.Round(1);

            // angle
            Point vector = rubper - p1;
            // Coinciding points give no direction, so the Y vector is used; otherwise the unit
            // direction is mapped back to model space.
            if (rubper.IsNearXY(p1)) {
                vector = Point.YVector;
            }
            else {
                vector = vector.UnitVector();
            }
            vector *= transformReverseMatrix;
            vector.Round();

            // A near-zero depth is replaced with 0.001 so the box is not flat when GetCrossPoints
            // runs.
            if (Calc.IsNearZero(box.Depth)) {
                box.Depth = 0.001;
            }
            PointArray points = box.GetCrossPoints(box.Center, vector);
            // The line through the center must cross the box exactly twice; otherwise no text is
            // created.
            if (points.Count != 2) {
                GC.KeepAlive(this);
                return false;
            }

            #region BlinkPartition
            // Offset
            Point offset = new Point();

            // Takes the crossing on the side the direction points to and adds 3 divided by the
            // viewport scale beyond it; for example, scale 2 puts the text 1.5 units past the box
            // edge.
            if ((points[0] - box.Center).ComponentsOfVector(vector) >= 0) {
                Point offsetBase = vector * (3.0 / viewportScale);
                offset = points[0] - box.Center + offsetBase;
            }
            else {
                Point offsetBase = vector * (3.0 / viewportScale);
                offset = points[1] - box.Center + offsetBase;
            }

            // stamp direction
            Alignment textPosition = Alignment.Left;
            // Alignment follows the on-screen angle: near 90 gives Top, near 270 gives Bottom, 0
            // to 90 or 270 to 360 gives Left, and angles between give Right. For example, 45 gives
            // Left and 180 gives Right.
            double textAngle = Angle.Revise360((vector * transformMatrix).AngleXY());
            if (Angle.IsNear(textAngle, 90)) {
                textPosition = Alignment.Top;
            }
            else if (Angle.IsNear(textAngle, 270)) {
                textPosition = Alignment.Bottom;
            }
            else if (textAngle >= -0.001 && textAngle < 90.001 || textAngle > 269.999 && textAngle <= 360.001) {
                textPosition = Alignment.Left;
            }
            else if (textAngle > 90 && textAngle < 270) {
                textPosition = Alignment.Right;
            }
            arg.Offset = offset;
            // Normal and X direction are mapped back through the reverse matrix so the text lies
            // flat and horizontal in the view.
            Point normal = Point.ZVector * transformReverseMatrix;
            arg.Normal = normal;
            Point vector2 = Point.XVector * transformReverseMatrix;
            arg.Vector = vector2;
            arg.BaseAlignment = textPosition;
            // FormatType picks the settings prefix in CreateBlinkPartitionText, and the text is
            // marked tentative.
            arg.FormatType = "BlinkPartition";
            string text = "{#/Link#}";
            arg.StringFormat = "{#Link#}:{#EntityID/#}:ElAppliances.BlinkPartition::" + "Blinking section" + text;
            arg.Tentative = true;
            GC.KeepAlive(this);
            return true;
            #endregion
        }
        /// <summary>
        /// The current value is read from panel.BlinkPartition, and upper is only returned when no
        /// step is possible. Pass j 0 checks the current type's list and pass j 1 the other six.
        /// Every key 0 through 6 must exist in partitionList because the dictionary indexer is
        /// used.
        /// </summary>
        private string GetNewName(string upper, bool up) {
            int ptType;
            List<string> list;
            for (int j = 0; j < 2; j++) {
                for (int i = 0; i < 7; i++) {
                    if ((j == 0) ? (i != this.panel.PartitionTypeIndex) : (i == this.panel.PartitionTypeIndex)) {
                        continue;
                    }
                    ptType = i;
                    list = this.partitionList[ptType];
                    // An empty panel value returns the first entry of the current type's list.
                    if ((ptType == this.panel.PartitionTypeIndex) && String.IsNullOrEmpty(this.panel.BlinkPartition)) {
                        string text = list[0];
                        GC.KeepAlive(this);
                        return text;
                    }
                    if (!String.IsNullOrEmpty(this.panel.BlinkPartition)) {
                        int ind = list.IndexOf(this.panel.BlinkPartition);
                        if (ind != -1) {
                            // There is no wrap-around: with list "1","2","3", stepping up from "3"
                            // or down from "1" returns upper unchanged.
                            if (ind == (list.Count - 1) && up || ind == 0 && !up) {
                                return upper;
                            }
                            // Otherwise the neighbor in the first list containing the value is
                            // returned; a value found in no list leaves upper unchanged.
                            if (ind < list.Count) {
                                if (up) {
                                    string text = list[ind + 1];
                                    GC.KeepAlive(this);
                                    return text;
                                }
                                else {
                                    string text = list[ind - 1];
                                    GC.KeepAlive(this);
                                    return text;
                                }
                            }
                            else {
                                return upper;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return upper;
        }
        /// <summary>
        /// Loads the grouped name lists that are shared by the panel, the context form and
        /// GetNewName.
        /// </summary>
        private Dictionary<int, List<string>> SetPanelBlinkPartitionComboBox() {
            Dictionary<int, List<string>> res;

            res = StringConvert.GetStringListBySpecificGroup();
            GC.KeepAlive(this);

            return res;
        }
        /// <summary>
        /// Switches between spuit mode and the main selection; isBegin enters spuit mode and
        /// isCancelEnd marks a Back exit.
        /// </summary>
        private void SpuitMode(bool isBegin, bool isCancelEnd) {

            this.CancelSpuit();
            if (isBegin) {
                this.panel.SpuitChecked = true;
                // On entry the panel value and the selection are saved, the panel is cleared,
                // rubber including external entities is shown, and the main selection is emptied
                // after its copy is taken.
                this.backupBlinkPartition = this.panel.BlinkPartition;
                this.panel.SetBlinkPartitionWithoutEvent("");
                this.backupSelectedEntities = this.selectEntity.GetEntities();
                this.isFirstSelectOnSpuit = true;
                this.ShowRubber(true);
                this.SelectItem = this.spuitSelectEntity;
                this.selectEntity.Clear();
                ValleLia.Application.MainForm.FocusToActiveDrawingPanel(true);
            }
            else {
                this.panel.SpuitChecked = false;
                this.ClearRubber();
                this.SelectItem = this.selectEntity;
                this.spuitSelectEntity.Clear();
                // The saved selection is restored before UpdateSelectedEntitiesFromPanel so that
                // the final value, either collected or restored, is written onto those entities.
                this.selectEntity.Add(this.backupSelectedEntities);
                if (isCancelEnd || string.IsNullOrEmpty(this.panel.BlinkPartition)) {
                    this.panel.BlinkPartition = this.backupBlinkPartition;
                }
                // Update SelectedEntity
                this.UpdateSelectedEntitiesFromPanel();
            }
            this.SetOperationMessage();
        }
    }
}
