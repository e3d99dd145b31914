using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// Command that edits the additional characters of a symbol
    /// </summary>
    public partial class SymbolSubScriptEdit : Command
    {
        /// <summary>Maximum number of additional characters (6)</summary>
        private const int maxSubScriptCount = 6;
        /// <summary>Selected entities</summary>
        private SelectEntity cmdSelectEntity = null;
        /// <summary>Panel used by this command</summary>
        private SymbolSubScriptEditPanel panel;
        /// <summary>Text format panel used by this command</summary>
        private SymbolSubScriptEditTextFormatPanel formatPanel;
        /// <summary>Display text edit dialog</summary>
        private SymbolSubScriptEditDialog textEditDialog;
        /// <summary>Names of the trackers that were selected</summary>
        private List<string> selectTrackerNames;
        /// <summary>Whether a tracker has been selected</summary>
        private bool trackerClicked;
        /// <summary>Whether to skip the processing of events</summary>
        private bool skipEvent;

        #region Initialization and termination
        /// <summary>
        /// Initializes a new instance of the symbol additional character edit command
        /// </summary>
        public SymbolSubScriptEdit()
            : base()
        {
        }

        /// <summary>
        /// Determines whether the command can be started
        /// </summary>
        /// <param name="selectEntity">Selected entities</param>
        /// <param name="status">Command status</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Enabled only when every selected entity is a facility entity that is single in its
            // current viewport and can hold extra text, and the tracker entity has at least one
            // item; an empty selection disables it.
            status.Enabled = true;

            if (selectEntity.Count == 0) 
            {
                status.Enabled = false;
                return;
            }
            for (int i = 0; i < selectEntity.Count; i++)
            {
                FacilityEntity facEnt = selectEntity[i].Entity as FacilityEntity;
                if (facEnt == null)
                {
                    status.Enabled = false;
                    return;
                }
                else if (facEnt.IsElBox())
                {
                    // A box entity counts only if it is an electrical design symbol, and it skips
                    // the EnableSubscript check that the other branches apply.
                    if (!facEnt.IsElectricDesignSymbol() || !facEnt.IsSingle(facEnt.CurrentViewportID))
                    {
                        status.Enabled = false;
                        return;
                    }
                }
                else if (!facEnt.IsSingle(facEnt.CurrentViewportID))
                {
                    status.Enabled = false;
                    return;
                }
                else if (!facEnt.EnableSubscript())
                {
                    status.Enabled = false;
                    return;
                }
            }

            // The markers and the values in the panels come from the tracker entity, so it must
            // have at least one item.
            FacilityEntity facilityEntity = selectEntity.TrackerParam.Entity as FacilityEntity;
            if (facilityEntity == null || facilityEntity.SymbolSubScriptCount == 0)
            {
                status.Enabled = false;
            }
        }

        /// <summary>
        /// Initialization method called when the command starts
        /// </summary>
        /// <param name="cmd">Command array</param>
        /// <param name="args">Argument array</param>
        /// <param name="selectEntity">Selected entities</param>
        /// <returns><see langword="true"/> if initialization succeeded; otherwise <see langword="false"/></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.cmdSelectEntity = selectEntity;

            this.SelectItem = new SelectTracker();

            this.selectTrackerNames = new List<string>();

            // Create the panels.
            //
            this.panel = new SymbolSubScriptEditPanel();    // Panel.
            this.panel.ParamChanged += this.OnParamChanged;

            this.formatPanel = new SymbolSubScriptEditTextFormatPanel(this.Settings);     // Format panel
            this.formatPanel.TextFormatSpuitButtonClick += this.OnTextFormatSpuitButtonClick;
            this.formatPanel.ParamChanged += this.OnParamChanged;

            // Display text edit dialog
            this.textEditDialog = new SymbolSubScriptEditDialog();
            this.textEditDialog.TextChanged += this.TextEditDialogTextChanged;
            this.textEditDialog.Closed += this.TextEditDialogClosed;

            // Place the dialog over the drawing panel of the last selected entity
            DrawingPanel drawingPanel;
            // The last selected entity's drawing panel is used; a missing or hidden one falls back
            // to the current drawing panel.
            drawingPanel = this.cmdSelectEntity[this.cmdSelectEntity.Count - 1].DrawingPanel;
            if ((drawingPanel == null) || !drawingPanel.Visible)
            {
                drawingPanel = this.CurrentDrawingPanel;
            }

            System.Drawing.Point tempLocation;
            System.Drawing.Point pt;
            tempLocation = drawingPanel.Location;
            // The dialog is made to cover the whole drawing panel, and the text box is then placed
            // inside it by TextEditDialogSetPosition.
            pt = drawingPanel.PointToScreen(tempLocation);
            this.textEditDialog.Location = pt;      //Display Location
            System.Drawing.Size tempSize;
            tempSize = drawingPanel.Size;
            this.textEditDialog.Size = tempSize;    //Size Display

            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// Method called when the command starts
        /// </summary>
        public override void OnStart()
        {
            FacilityEntity facilityEntity = this.cmdSelectEntity.TrackerParam.Entity as FacilityEntity;
            if (facilityEntity != null)
            {
                // With a single item no marker is needed, so name "0" is recorded directly because
                // TextEditDialogSetPosition reads selectTrackerNames[0].
                if(facilityEntity.SymbolSubScriptCount == 1)// Only one additional character: edit it directly
                {
                    this.selectTrackerNames.Add("0");
                    this.EditStart(0);
                }
                else
                {
                    this.CreateTrackers();
                }
            }
        }

        /// <summary>
        /// Method called when the command ends
        /// </summary>
        public override void OnEnd()
        {
            SymbolSubScriptEditDialog dlg = this.textEditDialog;
            if (dlg != null)
            {
                // Cancel the display text dialog if it is still shown
                dlg.DialogResult = DialogResult.Cancel;
                this.textEditDialog.Close();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Method called when the input is confirmed
        /// </summary>
        public override void OnEnter()
        {
            // Before a marker is picked there is no open dialog to confirm, so enter just ends the
            // command.
            if (this.trackerClicked)
            {
                // Closing with OK raises TextEditDialogClosed, which applies the edit and ends the
                // command.
                this.textEditDialog.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.textEditDialog.Close();
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Method that determines the status of the enter operation
        /// </summary>
        /// <param name="status">Command status</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Method called when the context form is shown
        /// </summary>
        /// <param name="contextForm">Context form</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            if (this.trackerClicked)
            {
                SymbolSubScriptEditContextPanel panel = new SymbolSubScriptEditContextPanel(
                    this.panel,
                    this.formatPanel);
                panel.TextFormatSpuitButtonClick += this.OnTextFormatSpuitButtonClick;
                panel.ParamChanged += this.OnParamChanged;
                contextForm.Panel = panel;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Starts editing after trackers are selected
        /// </summary>
        /// <param name="item">Selected trackers</param>
        public override void OnSelectTracker(SelectedTracker item)
        {
            // Names are the item indexes as text, set in CreateTrackers.
            this.selectTrackerNames.Clear();
            for (int i = 0; i < item.Count; i++)
                this.selectTrackerNames.Add(item[i].Name);

            // Only the first picked marker's index drives the loaded values; every picked name is
            // kept so the loop in EditStart can compare all of them across the selection.
            this.EditStart(StringConvert.ToInt32(item[0].Name));
            this.ClearTracker();
        }

        /// <summary>
        /// Method called while an entity is being picked for the format dropper
        /// </summary>
        /// <param name="key">Dropper key</param>
        /// <param name="entity">Entity being picked</param>
        /// <returns>Whether the format can be taken from the entity</returns>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // Plain text can always give a format; a facility entity only when it is single in its
            // viewport and has at least one item.
            if (entity is Text)
                return true;

            FacilityEntity fe = entity as FacilityEntity;
            if (fe != null && fe.IsSingle(entity.CurrentViewportID) && fe.SymbolSubScriptCount >= 1)
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Method called after an entity has been picked for the format dropper
        /// </summary>
        /// <param name="key">Dropper key</param>
        /// <param name="entity">Picked entity</param>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            bool doSpuit = false;

            if (typeof(Text).IsInstanceOfType(entity))
            {
                Text text = (Text)entity;
                TextFormatSetting format = this.formatPanel.TextFormat;
                format.FamilyName = text.FontName; //font
                format.TextSize = text.Size;   //character size
                format.Magnification = text.FontRatio; //character magnification
                format.Bold = text.Bold; //bold
                format.Italic = text.Italic; //italic
                format.Space = text.CharVacancy; //character spacing
                format.LineSpace = text.LineVacancy; //line spacing
                format.LeftRightMargin = text.HorizontalMargin; //Horizontal margin
                format.TopBottomMargin = text.VerticalMargin;   //vertical margin
                this.formatPanel.Background = text.Background; //the background
                this.formatPanel.BaseAlignment = text.BaseAlignment;//base point
                this.formatPanel.StandardScale = text.StandardScale;// standard scale

                // The billboard flag is kept apart from TextFormat, so it is set on the panel
                // directly.
                Boolean billboard = text.TextType == Primitives.Text.DrawingType.Billboarding;
                this.formatPanel.Billboard = billboard;

                // TextFormat is assigned back last so the panel gets all the copied values at
                // once.
                this.formatPanel.TextFormat = format;

                doSpuit = true;
            }

            // Viewport 0 is used when there is no current viewport.
            const UInt32 DefaultViewportID = 0;

            FacilityEntity fe = entity as FacilityEntity;
            if (typeof(FacilityEntity).IsInstanceOfType(entity))
            {
                fe = (FacilityEntity)entity;
            }

            if (fe != null && fe.IsSingle(entity.CurrentViewportID) && fe.SymbolSubScriptCount >= 1)
            {
                fe = (FacilityEntity)entity;
                UInt32 viewportID = DefaultViewportID;
                IDrawingSurface viewport = this.CurrentViewport;
                if (viewport != null)
                {
                    viewportID = viewport.ViewportID;
                }

                // The format is always copied from the first item of the picked symbol, whichever
                // item is being edited.
                Primitives.Text spPrimitive = fe.get_SymbolSubScriptPrimitive(0);

                TextFormatSetting formatStp = this.formatPanel.TextFormat;
                formatStp.FamilyName = spPrimitive.Setting.FamilyName; //font
                // Unlike EditStart, the size here is not multiplied by the primitive's standard
                // scale.
                formatStp.TextSize = fe.GetSymbolSubscriptToViewSize(fe.get_SymbolSubScriptSize(0, viewportID), viewport); //character size
                formatStp.Magnification = fe.get_SymbolSubScriptMagnification(0, viewportID);//character magnification
                formatStp.Bold = spPrimitive.Setting.Bold; //bold
                formatStp.Italic = spPrimitive.Setting.Italic; //italic
                formatStp.Space = spPrimitive.Setting.Space; //character spacing
                formatStp.LineSpace = spPrimitive.Setting.LineSpace; //line spacing
                formatStp.LeftRightMargin = spPrimitive.Setting.LeftRightMargin; //Horizontal margin
                formatStp.TopBottomMargin = spPrimitive.Setting.TopBottomMargin;   //vertical margin
                this.formatPanel.Background = spPrimitive.Background; //the background
                this.formatPanel.BaseAlignment = spPrimitive.Setting.Position;//base point
                this.formatPanel.StandardScale = fe.SymbolSubscriptStandardScale;// standard scale

                Boolean billboard = fe.get_SymbolSubScriptBillboard(0) == Primitives.Text.DrawingType.Billboarding;
                this.formatPanel.Billboard = billboard;

                this.formatPanel.TextFormat = formatStp;

                doSpuit = true;
            }
            if (doSpuit)
            {
                // The dropper button is unchecked only when a format was actually copied.
                this.formatPanel.TextFormatSpuitButtonChecked = false;

            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Method called when the format dropper is cancelled
        /// </summary>
        /// <param name="key">Dropper key</param>
        public override void OnCancelSpuitEntity(string key)
        {
            this.formatPanel.TextFormatSpuitButtonChecked = false;

            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// Method called when the current layout has changed
        /// </summary>
        public override void OnCurrentLayoutChanged()
        {
            SymbolSubScriptEditDialog dlg = this.textEditDialog;
            if (dlg != null && dlg.Visible)
            {
                // A visible dialog is confirmed as if enter were pressed, because its screen
                // position belongs to the layout being left.
                this.OnEnter();
            }
        }

        /// <summary>
        /// Creates the trackers
        /// </summary>
        private void CreateTrackers()
        {
            this.ClearTracker();

            Trackers trackers = new Trackers();
            Tracker tracker;

            FacilityEntity fe = this.cmdSelectEntity.TrackerParam.Entity as FacilityEntity;
            if (fe != null)
            {
                for (int i = 0; i < fe.SymbolSubScriptCount; i++)
                {
                    tracker = new Tracker();
                    tracker.LayoutID = this.cmdSelectEntity.TrackerParam.Layout.LayoutID;
                    // The index is stored as text in the name; the click handlers parse it back
                    // with StringConvert.ToInt32.
                    tracker.Name = i.ToString();
                    tracker.Clicked += this.TrackerClickedEvent;
                    // The tooltip counts from one, so index 0 shows as "(1)".
                    tracker.ToolTipText = string.Format("Edit additional character ({0}).", i + 1);
                    tracker.ClientColorNo = SystemColorNo.SymbolSubScript;

                    tracker.Viewport = this.cmdSelectEntity.TrackerParam.Viewport;

                    Math.Point pt = fe.GetSymbolSubScriptPoint(i, this.CurrentViewport);
                    tracker.Point = pt;

                    trackers.Add(tracker);
                }
            }
            this.AddTrackers(trackers);

            this.Invalidate();

            // The markers need no list of their own, because the click handlers clear them once an
            // item is picked.
            this.OperationMessage = "Select additional character to be edited.";
        }

        /// <summary>
        /// Tracker clicked event handler
        /// </summary>
        /// <param name="tracker">Tracker object</param>
        /// <param name="e">Event data</param>
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            this.selectTrackerNames.Clear();
            this.selectTrackerNames.Add(tracker.Name);

            this.EditStart(StringConvert.ToInt32(tracker.Name));
            this.ClearTracker();
        }

        ///<summary>
        /// Starts editing
        ///</summary>
        ///<remarks>
        /// Called at start or when trackers are selected.
        ///</remarks>
        private void EditStart(int editSubscriptIndex)
        {
            FacilityEntity fe = this.cmdSelectEntity.TrackerParam.Entity as FacilityEntity;
            if (fe != null)
            {
                this.AddPanel(this.panel, 20);
                this.AddPanel(this.formatPanel, 20);

                // Filling the panels below raises ParamChanged and the dialog's TextChanged; with
                // the flag set those handlers do not call EditSubScript, so loading the current
                // values never writes back to the entity.
                this.skipEvent = true;

                this.panel.SubScriptText = fe.get_SymbolSubScriptText(editSubscriptIndex);

                UInt32 viewportID = 0;
                IDrawingSurface viewport = this.CurrentViewport;
                if (viewport != null)
                {
                    viewportID = viewport.ViewportID;
                }

                Primitives.Text subScriptPrimitive = fe.get_SymbolSubScriptPrimitive(editSubscriptIndex);

                TextFormatSetting format = this.formatPanel.TextFormat;
                format.FamilyName = subScriptPrimitive.Setting.FamilyName; //font

                // Character size takes the standard scale of the additional character into account
                double standardScale = 0;
                // A standard scale of zero, or a missing primitive, leaves the stored size
                // unchanged; for example size 2.5 with scale 2 becomes 5 before conversion to view
                // size.
                if (fe.get_SymbolSubScriptPrimitive(editSubscriptIndex) != null)
                {
                    standardScale = fe.get_SymbolSubScriptPrimitive(editSubscriptIndex).StandardScale;
                }
                double subscriptText = fe.get_SymbolSubScriptSize(editSubscriptIndex, viewportID);
                if (standardScale != 0)
                {
                    subscriptText *= standardScale;
                }

                format.TextSize = fe.GetSymbolSubscriptToViewSize(subscriptText, viewport); //character size
                format.Magnification = fe.get_SymbolSubScriptMagnification(editSubscriptIndex, viewportID);//character magnification
                format.Bold = subScriptPrimitive.Setting.Bold; //bold
                format.Italic = subScriptPrimitive.Setting.Italic; //italic
                format.Space = subScriptPrimitive.Setting.Space; //character spacing
                format.LineSpace = subScriptPrimitive.Setting.LineSpace; //line spacing
                format.LeftRightMargin = subScriptPrimitive.Setting.LeftRightMargin; //Horizontal margin
                format.TopBottomMargin = subScriptPrimitive.Setting.TopBottomMargin;   //vertical margin
                this.formatPanel.Background = subScriptPrimitive.Background; //the background
                this.formatPanel.StandardScale = fe.SymbolSubscriptStandardScale;// standard scale
                this.formatPanel.BaseAlignment = subScriptPrimitive.Setting.Position;//base point

                Boolean billboard = fe.get_SymbolSubScriptBillboard(editSubscriptIndex) == Primitives.Text.DrawingType.Billboarding;
                this.formatPanel.Billboard = billboard;

                this.formatPanel.TextFormat = format;

                // Mark values that differ between the selected entities as undecided
                for (int i = 0; i < this.cmdSelectEntity.Count; i++)
                {
                    // Stops early once text, size and standard scale are all undecided, since no
                    // further entity can change the result.
                    if (this.panel.UndecidedSubScriptText && this.formatPanel.UndecidedTextSize && this.formatPanel.UndecidedStandardScale)
                    {
                        break;
                    }

                    FacilityEntity other = this.cmdSelectEntity[i].Entity as FacilityEntity;
                    // Entities with too few items to hold this index are left out of the
                    // comparison.
                    if (other == null || other.SymbolSubScriptCount <= editSubscriptIndex)
                    {
                        continue;
                    }

                    for (int j = 0; j < this.selectTrackerNames.Count; j++)
                    {
                        int trackerIndex = StringConvert.ToInt32(this.selectTrackerNames[j]);
                        if (other.SymbolSubScriptCount <= trackerIndex)
                        {
                            continue;
                        }
                        if (this.panel.SubScriptText != other.get_SymbolSubScriptText(trackerIndex))
                        {
                            this.panel.UndecidedSubScriptText = true;
                        }
                        if (!this.formatPanel.UndecidedTextSize)
                        {
                            double otherSize = this.GetScaledSubscriptViewSize(other, trackerIndex, viewportID, viewport);
                            if (format.TextSize != otherSize)
                            {
                                this.formatPanel.UndecidedTextSize = true;
                            }
                        }
                    }

                    // The tracker entity itself is skipped here, since the panel values were just
                    // read from it.
                    if (fe.ID != other.ID)
                    {
                        if (editSubscriptIndex < other.SymbolSubScriptCount)
                        {
                            if (this.panel.SubScriptText != other.get_SymbolSubScriptText(editSubscriptIndex))
                            {
                                this.panel.UndecidedSubScriptText = true;
                            }
                            if (!this.formatPanel.UndecidedTextSize)
                            {
                                double otherSize = this.GetScaledSubscriptViewSize(other, editSubscriptIndex, viewportID, viewport);
                                if (format.TextSize != otherSize)
                                {
                                    this.formatPanel.UndecidedTextSize = true;
                                }
                            }
                        }
                        if (!this.formatPanel.UndecidedStandardScale)
                        {
                            // Standard scale is compared for the whole entity, not per item.
                            if (this.formatPanel.StandardScale != other.SymbolSubscriptStandardScale)
                            {
                                this.formatPanel.UndecidedStandardScale = true;
                            }
                        }
                    }
                }

                this.textEditDialog.SubScriptText = this.panel.SubScriptText;
                this.TextEditDialogSetPosition();
                // The main form owns the dialog, so it stays in front of the drawing; all text is
                // selected so typing replaces it.
                this.textEditDialog.Show(Application.MainForm);
                this.textEditDialog.SetTextBoxSelectAll();

                // From here on, enter closes the dialog with OK, and the context form shows the
                // edit panel instead of ending the command.
                this.trackerClicked = true;

                // Cleared only after every panel value and the dialog text are set, so later
                // changes by the user are applied.
                this.skipEvent = false;

                this.OperationMessage = "Confirm the contents of additional character, and enter.";
            }
        }

        /// <summary>
        /// Writes the panel values into the picked items (selectTrackerNames) of every selected
        /// facility entity: the reverse of EditStart. Values shown as undecided (text, size,
        /// standard scale) are left as each entity has them. The updates are flushed by the caller.
        /// </summary>
        private void EditSubScript()
        {
            UInt32 viewportID = 0;
            IDrawingSurface viewport = this.CurrentViewport;
            if (viewport != null)
            {
                viewportID = viewport.ViewportID;
            }
            TextFormatSetting format = this.formatPanel.TextFormat;
            Primitives.Text.DrawingType drawingType = this.formatPanel.Billboard ? Primitives.Text.DrawingType.Billboarding : Primitives.Text.DrawingType.Plane;

            for (int i = 0; i < this.cmdSelectEntity.Count; i++)
            {
                FacilityEntity fe = this.cmdSelectEntity[i].Entity as FacilityEntity;
                if (fe == null)
                {
                    continue;
                }
                if (!this.formatPanel.UndecidedStandardScale)
                {
                    fe.SymbolSubscriptStandardScale = this.formatPanel.StandardScale;
                }
                for (int j = 0; j < this.selectTrackerNames.Count; j++)
                {
                    int index = StringConvert.ToInt32(this.selectTrackerNames[j]);
                    if (index < 0 || fe.SymbolSubScriptCount <= index)
                    {
                        continue;
                    }
                    if (!this.panel.UndecidedSubScriptText)
                    {
                        fe.set_SymbolSubScriptText(index, this.panel.SubScriptText);
                    }
                    if (!this.formatPanel.UndecidedTextSize)
                    {
                        // EditStart shows the stored size times the item's standard scale in view
                        // size; the same steps are undone here.
                        double size = fe.GetSymbolSubscriptToBaseSize(format.TextSize, viewport);
                        Primitives.Text primitive = fe.get_SymbolSubScriptPrimitive(index);
                        if (primitive != null && primitive.StandardScale != 0)
                        {
                            size /= primitive.StandardScale;
                        }
                        fe.set_SymbolSubScriptSize(index, viewportID, size);
                    }
                    fe.set_SymbolSubScriptFamilyName(index, format.FamilyName);
                    fe.set_SymbolSubScriptMagnification(index, viewportID, format.Magnification);
                    fe.set_SymbolSubScriptBold(index, format.Bold);
                    fe.set_SymbolSubScriptItalic(index, format.Italic);
                    fe.set_SymbolSubScriptSpace(index, format.Space);
                    fe.set_SymbolSubScriptLineSpace(index, format.LineSpace);
                    fe.set_SymbolSubScriptLeftRightMargin(index, format.LeftRightMargin);
                    fe.set_SymbolSubScriptTopBottomMargin(index, format.TopBottomMargin);
                    fe.set_SymbolSubScriptBackground(index, this.formatPanel.Background);
                    fe.set_SymbolSubScriptBaseAlignment(index, this.formatPanel.BaseAlignment);
                    fe.set_SymbolSubScriptBillboard(index, drawingType);
                }
            }
        }

        /// <summary>
        /// Gets the view size of an additional character with its standard scale applied
        /// </summary>
        private double GetScaledSubscriptViewSize(FacilityEntity entity, int index, UInt32 viewportID, IDrawingSurface viewport)
        {
            double size = entity.get_SymbolSubScriptSize(index, viewportID);
            Primitives.Text primitive = entity.get_SymbolSubScriptPrimitive(index);
            if (primitive != null && primitive.StandardScale != 0)
            {
                size *= primitive.StandardScale;
            }
            return entity.GetSymbolSubscriptToViewSize(size, viewport);
        }

        /// <summary>
        /// Panel value changed event handler
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event data</param>
        private void OnParamChanged(object sender, EventArgs e)
        {
            // Each change made by the user is written to the entities at once; EditStart sets
            // skipEvent while it loads values.
            if (!this.skipEvent)
            {
                this.EditSubScript();
            }
        }

        /// <summary>
        /// Text format dropper button click event handler
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event data</param>
        private void OnTextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            string spuitKey = "SymbolSubScriptEdit.TextSetting";
            // A second click with the same dropper active cancels it, so the button works as a
            // toggle.
            if (this.IsSpuiting() && spuitKey == this.GetSpuitKey())
            {
                this.CancelSpuit();
                this.formatPanel.TextFormatSpuitButtonChecked = false;
            }
            else
            {
                this.StartSpuit(
                   spuitKey,

                    "Select characters that refer to the format, or single line symbols", "Dropper");

                this.formatPanel.TextFormatSpuitButtonChecked = true;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Display text edit dialog text changed event handler
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event data</param>
        private void TextEditDialogTextChanged(object sender, EventArgs e)
        {
            if (!this.skipEvent)
            {
                // The dialog text goes into the panel; the panel's ParamChanged then applies it.
                this.panel.SubScriptText = this.textEditDialog.SubScriptText;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Display text edit dialog closed event handler
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event data</param>
        private void TextEditDialogClosed(object sender, EventArgs e)
        {
            // Runs for both OK and Cancel, so the last panel values are written each time; only OK
            // flushes the updated entities.
            this.EditSubScript();

            if (this.textEditDialog.DialogResult == DialogResult.OK)
            {
                this.FlushUpdateEntities();
            }

            // Clear the selection.
            //
            this.cmdSelectEntity.Clear();

            // Set to null before CommandEnd so OnEnd finds no dialog and does not set Cancel and
            // close it a second time.
            this.textEditDialog = null;

            this.CommandEnd();
        }

        /// <summary>
        /// Sets the position of the text box in the display text edit dialog
        /// </summary>
        /// <remarks>
        /// The text box is placed at the additional character's point according to its base alignment.
        /// </remarks>
        private void TextEditDialogSetPosition()
        {

            FacilityEntity fe = this.cmdSelectEntity.TrackerParam.Entity as FacilityEntity;
            if (fe == null)
            {
                GC.KeepAlive(this);
                return;
            }

            Viewport viewport = this.cmdSelectEntity.TrackerParam.Viewport;
            // The position follows the first picked item, and the point is moved from the viewport
            // to paper coordinates before it is converted to window and screen points.
            Math.Point pt = fe.GetSymbolSubScriptPoint(
                                StringConvert.ToInt32(this.selectTrackerNames[0]),
                                viewport
                                );
            if (viewport != null)
            {
                pt = viewport.PointToPaper(pt);
            }


            DrawingPanel dp;
            dp = this.cmdSelectEntity[this.cmdSelectEntity.Count - 1].DrawingPanel;
            if ((dp == null) || !dp.Visible)
            {
                dp = this.CurrentDrawingPanel;
            }

            System.Drawing.PointF carePoint = (System.Drawing.PointF)pt;
            System.Drawing.Point cpLocate = dp.PointToWindow(carePoint);
            System.Drawing.Point tempLocation = dp.PointToScreen(cpLocate);
            // The text box corner is moved so the item's point falls at the base point; for
            // example with a centre base and a 100 pixel wide box, X moves 50 to the left.
            switch (this.formatPanel.BaseAlignment)
            {
                case Alignment.LeftBottom:
                case Alignment.Left:
                case Alignment.LeftTop:
                    this.textEditDialog.SetTextBoxAlignment(System.Windows.Forms.HorizontalAlignment.Left);
                    break;
                case Alignment.Bottom:
                case Alignment.Center:
                case Alignment.Top:
                    this.textEditDialog.SetTextBoxAlignment(System.Windows.Forms.HorizontalAlignment.Center);
                    int midFontLength = this.textEditDialog.TextBoxSize.Width / 2;
                    tempLocation.X = tempLocation.X - midFontLength;
                    break;
                case Alignment.RightBottom:
                case Alignment.Right:
                case Alignment.RightTop:
                    this.textEditDialog.SetTextBoxAlignment(System.Windows.Forms.HorizontalAlignment.Right);
                    tempLocation.X = tempLocation.X - this.textEditDialog.TextBoxSize.Width;
                    break;
            }
            // Bottom bases move the box up by its full height and centre bases by half; top bases
            // need no move.
            switch (this.formatPanel.BaseAlignment)
            {
                case Alignment.LeftBottom:
                case Alignment.Bottom:
                case Alignment.RightBottom:
                    tempLocation.Y = tempLocation.Y - this.textEditDialog.TextBoxSize.Height;//bottom base point
                    break;
                case Alignment.Left:
                case Alignment.Center:
                case Alignment.Right:
                    int midFontLength = this.textEditDialog.TextBoxSize.Height / 2;
                    tempLocation.Y = tempLocation.Y - midFontLength;
                    break;
                case Alignment.LeftTop:
                case Alignment.Top:
                case Alignment.RightTop:
                    break;
            }

            this.textEditDialog.SetTextBoxPos(tempLocation);

            GC.KeepAlive(this);
        }
    }
}
