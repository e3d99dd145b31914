/*
 * Rotates the selected marker-shaped entities about a base point. The rotation is previewed on
 * every angle move and committed when an angle is picked or Enter is pressed. OnInitialize filters
 * the selection, builds the rotate panel and, when a facility route is selected, the facility mode
 * panel. With "TrackerInfo" arguments it also reads the centre and start angle up front and places
 * two trackers that let the user move them. SetSelectItem is the state switch between point
 * picking (selectPoint), angle picking (selectAngle) and numeric input (SelectItem null).
 * OnMoveAngle gathers the entity set and hands it to RotateEntities through GetRotateArg, while
 * ok_Switch and ok_RotateArg remember the last argument that rotated the containers successfully
 * so a failed container rotation can fall back to it.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// One instance carries the whole interactive session, so the fields below hold state that
    /// several event handlers read and reset in turn.
    /// </summary>
    public class Rotate : Reproduce
    {
        private SelectEntity selectEntity;
        private SelectPoint selectPoint;
        private SelectAngle selectAngle;
        private SelectFacilityModePanel facilityModePanel;
        private RotatePanel rotatePanel;
        /// <summary>
        /// Set only in OnInitialize when the arguments carry "TrackerInfo". In this mode the centre
        /// is already known, and selectPoint is used only after one of the two trackers is clicked.
        /// </summary>
        private bool trackerMode;
        /// <summary>
        /// At most one of this flag and startAngleChangeTrackerMode is true at a time. The click
        /// handlers set them, and OnSelectChangedPoint reads them to decide what a picked point
        /// means.
        /// </summary>
        private bool centerChangeTrackerMode;
        private bool startAngleChangeTrackerMode;
        private bool soloRotate;
        private Viewport viewport;
        /// <summary>
        /// Centre of rotation. It comes from the tracker arguments or from the picked point, and a
        /// centre tracker pick replaces it.
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// Centre read from the tracker arguments; it is not changed when the centre tracker moves
        /// basePoint.
        /// </summary>
        private Point basePointFirst;
        /// <summary>
        /// Start direction in the paper plane. It is read from args[5], recomputed from the tracker
        /// positions after a start-angle pick, or taken from selectAngle.StartAngle on the first
        /// angle step after a line pick.
        /// </summary>
        private double baseAngle;
        private Point offsetOfBase;
        private Tracker centerChangeTracker;
        private Tracker startAngleChangeTracker;
        /// <summary>
        /// Taken from args[6]. When non-zero, GetEntities rotates only this entity instead of the
        /// selection, and the solo-rotate option is hidden.
        /// </summary>
        private uint trackerID;
        /// <summary>
        /// Becomes true once RotateEntities has rotated the containers without failure, with
        /// ok_RotateArg holding a copy of that argument. Both are cleared whenever the centre,
        /// start angle, angle or expand mode changes, so an argument built for an older setup is
        /// never replayed.
        /// </summary>
        private bool ok_Switch;
        private RotateArg ok_RotateArg;
        /// <summary>
        /// Last ExpandEntity value seen by OnMoveAngle and UpdateDummySelect; a difference means
        /// the entity set has to be rebuilt.
        /// </summary>
        private bool selectedOnly;
        /// <summary>
        /// True only when a facility route was selected and the facility panel was added. It
        /// decides whether the context panel shows that panel and hides solo rotate.
        /// </summary>
        private bool addFacilityModePanel;
        private bool copyMode;
        /// <summary>
        /// Set when the centre is picked while numeric input is on, so Back from the numeric step
        /// returns to point picking instead of only leaving input mode.
        /// </summary>
        private bool baseBack;
        /// <summary>
        /// Set by RotateEntities after the container path finishes; a commit then also calls
        /// Calc_UpdateLiftingHeight and Calc_UpdateStaticPressure.
        /// </summary>
        private bool rotatedContainer;
        /// <summary>
        /// Extra rotation taken from a line pick (OnSpuitedLine). Identity means no line pick is
        /// active. Any other value enables Enter at angle 0 and shifts the start angle used by the
        /// trackers and selectAngle.
        /// </summary>
        private Matrix rotateMatrixWithEntityToLine;
        private double rotateAngleWithEntityToLine;
        /// <summary>
        /// Set by a line pick and consumed once by SetSelectItem to re-aim selectAngle.
        /// </summary>
        private bool startAngleRotate;
        /// <summary>
        /// Lets SetSelectItem copy selectAngle.StartAngle into baseAngle only the first time after
        /// a line pick. Back from the angle step sets it again.
        /// </summary>
        private bool firstAngleRotate;

        public Rotate()
        {
            this.EnabledUpdateAutoEnvelope = true;
            this.EnabledUpdateAutoWiringHiddenLine = true;
            this.EnabledChangeFlag = true;
        }

        /// <summary>
        /// The command is offered only while at least one entity is selected.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = (selectEntity.Count > 0);
        }

        /// <summary>
        /// Returns false, so the command does not start, when no marker-shaped entity is selected
        /// or a tracker viewport ID is not found. Everything the later handlers rely on, including
        /// the panels, selectors and rubber item, is created here.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {

            // Entities that are not IMarker with IsMarkerShape set are removed from the selection.
            // Their IDs are gathered first and removed afterwards, because the collection is being
            // enumerated.
            UInt32Collection unrotateMarkerIDs = new UInt32Collection();
            foreach (var selectedEntity in selectEntity.Items)
            {
                var entity = selectedEntity.Entity as Entities.IMarker;
                if (entity == null || entity.IsMarkerShape == false)
                {
                    unrotateMarkerIDs.Add(selectedEntity.Entity.ID);
                }
            }
            selectEntity.Remove(unrotateMarkerIDs);
            this.ObjectStart = (selectEntity.Count > 0);
            if (this.ObjectStart == false)
                return false;

            this.rotatedContainer = false;

            this.selectEntity = selectEntity;

            // Panel events feed back into SetSelectItem and OnMoveAngle: InputModeChanged,
            // AngleChanged, ValueChanged, CopyModeChanged and the rotate-by-line button.
            this.rotatePanel = new RotatePanel();
            this.AddPanel(this.rotatePanel, 10);
            this.rotatePanel.InputModeChanged += InputModeChanged;
            this.rotatePanel.AngleChanged += AngleChanged;
            this.rotatePanel.ValueChanged += ValueChanged;
            this.rotatePanel.CopyModeChanged += CopyModeChanged;
            this.rotatePanel.ButtonRotateByLineClickEvent += RotateByLineClick;

            // The facility panel is always created, because ExpandEntity is read by OnMoveAngle
            // and UpdateDummySelect even when the panel is never added.
            this.facilityModePanel = new SelectFacilityModePanel(true);
            this.facilityModePanel.ShowMachineSeparate = false;

            this.trackerID = 0;

            this.addFacilityModePanel = false;
            if (this.IsSelectedFacilityRoute(this.selectEntity.GetEntities()))
            {
                this.AddPanel(this.facilityModePanel, 10);
                // If the panel is not already expanded, its initial ExpandEntity value is derived
                // from IsPanalChecked before SaveExpand records it.
                if (!this.facilityModePanel.ExpandEntity && this.ObjectStart)
                {
                    this.facilityModePanel.ExpandEntity = this.IsPanalChecked(this.selectEntity.GetEntities());
                }
                this.facilityModePanel.SaveExpand();
                this.addFacilityModePanel = true;
            }

            // The tracker layout needs at least six arguments: args[2] is the layout ID, args[3]
            // the viewport ID (0 means no viewport), args[4] the base point, args[5] the base
            // angle, and the optional args[6] a single entity ID.
            if (args.Length > 5 && args[1] == "TrackerInfo")
            {
                this.trackerMode = true;

                UInt32 layoutID = StringConvert.ToUInt32(args[2]);
                UInt32 viewportID = StringConvert.ToUInt32(args[3]);
                this.basePoint = Point.Parse(args[4]);
                this.basePointFirst = Point.Parse(args[4]);
                this.baseAngle = StringConvert.ToDouble(args[5]);
                if (args.Length > 6)
                {
                    this.trackerID = StringConvert.ToUInt32(args[6]);
                }

                // this.viewport is assigned before the null check, so an unknown non-zero viewport
                // ID ends initialisation with false and leaves viewport null.
                if (viewportID != 0)
                {
                    Viewport viewport = this.Viewports[viewportID];
                    this.viewport = viewport;
                    if (viewport == null) return false;
                }
                else
                {
                    this.viewport = null;
                }

                // The centre tracker sits on basePoint, and clicking it sends the next point pick
                // to CenterChangeTrackerClicked's mode.
                var centerChangeTracker = new Tracker();
                this.centerChangeTracker = centerChangeTracker;
                centerChangeTracker.ClientColorNo = SystemColorNo.TrackerBasePoint;
                centerChangeTracker.CursorName = "MoveBasePoint";
                centerChangeTracker.ToolTipText = "回転の中心位置を変更します。";
                centerChangeTracker.Clicked += new TrackerEventHandler(this.CenterChangeTrackerClicked);
                centerChangeTracker.LayoutID = layoutID;
                centerChangeTracker.Viewport = this.viewport;
                centerChangeTracker.Point = this.basePoint;

                // The start-angle tracker sits at basePoint plus a fixed-length ray in the start
                // direction, so its position relative to the centre encodes baseAngle.
                var startAngleChangeTracker = new Tracker();
                this.startAngleChangeTracker = startAngleChangeTracker;
                startAngleChangeTracker.Type = TrackerType.RotateBasePoint;
                startAngleChangeTracker.ClientColorNo = SystemColorNo.TrackerBasePoint;
                startAngleChangeTracker.CursorName = "MoveBasePoint";
                startAngleChangeTracker.ToolTipText = "回転の開始角度を変更します。";
                startAngleChangeTracker.Clicked += new TrackerEventHandler(this.StartAngleChangeTrackerClicked);
                startAngleChangeTracker.LayoutID = layoutID;
                startAngleChangeTracker.Viewport = this.viewport;
                Point v = this.GetStartAngleChangeTrackerVector(this.viewport);
                Point pos = this.basePoint + v;
                startAngleChangeTracker.Point = pos;

                this.AddTracker(centerChangeTracker);
                this.AddTracker(startAngleChangeTracker);
            }

            // The fourth command token "Copy" switches to copy mode, where originals stay in place
            // and rotated copies are made.
            if (cmd.Length > 3 && cmd[3] == "Copy")
            {
                this.copyMode = true;
            }

            // The point selector mode depends on whether the drawing is in model or paper mode.
            this.selectPoint = new SelectPoint();
            if (this.DrawingMode == DrawingMode.Model)
            {
                this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Edit;
            }
            else
            {
                this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Newest;
            }
            this.selectAngle = new SelectAngle();

            // No container rotation has succeeded yet, so there is nothing to fall back to.
            this.ok_Switch = false;
            this.ok_RotateArg = null;

            this.facilityModePanel.Panel_Changed += new EventHandler(this.FacilityModeChanged);

            // Solo rotate (turning each entity about its own "BasePoint") is hidden when facility
            // routes are selected, when copying, or when a single tracker entity is rotated.
            if (this.addFacilityModePanel || this.copyMode || this.trackerID != 0)
            {
                this.rotatePanel.SoloRotateVisible = false;
            }
            // The design-symbol option appears only when a design symbol that is not a pre-machine
            // item is selected and the command is not copying.
            this.rotatePanel.DesignSymbolModeVisible = (this.IsSelectedDesignSymbol(this.selectEntity.GetEntities()) && !this.copyMode);
            this.rotatePanel.InitPanel(copyMode);

            // Rubber outline for the preview. In paper mode it is placed on the tracker's layout
            // if there is one, otherwise on the current layout. It stays hidden until OnMoveAngle
            // shows it.
            this.rubberOutSideItem = new RubberOfPrimitive();
            this.rubberOutSideItem.SetFixColor(Application.SystemColors.Rubber);
            if (base.DrawingMode == DrawingMode.Paper)
            {
                if (this.selectEntity.TrackerParam.Layout != null)
                {
                    Layout pickLayout = this.selectEntity.TrackerParam.Layout;
                    this.rubberOutSideItem.LayoutID = pickLayout.ID;
                }
                else
                {
                    this.rubberOutSideItem.LayoutID = this.CurrentLayoutID;
                }
            }
            this.AddRubberItem(this.rubberOutSideItem);
            this.rubberOutSideItem.Visible = false;

            // No line pick has happened yet, so the extra rotation is identity and the first angle
            // step will copy the start angle.
            this.rotateMatrixWithEntityToLine = Matrix.Identity;
            this.rotateAngleWithEntityToLine = 0;
            this.startAngleRotate = false;
            this.firstAngleRotate = true;

            return true;
        }

        /// <summary>
        /// The rubber colour debug switch is read once here. The command then begins at the
        /// entity-selection step.
        /// </summary>
        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
            {
                this.RubberColorInRubberEntities = true;
            }

            base.SelectItem = this.selectEntity;
            this.UpdateOperationMessage();
        }

        /// <summary>
        /// Removes the dummy selection and rubber items so nothing remains on screen after the
        /// command ends.
        /// </summary>
        public override void OnEnd()
        {
            this.ClearDummySelectEntity();
            this.rubberOutSideItem.Clear();
        }

        /// <summary>
        /// Enter means different things at each step. In the entity step with a non-empty
        /// selection, it builds the entity set and moves on through SetSelectItem. In the numeric
        /// step (SelectItem null), it commits and ends. In the angle step, it commits angle 0 only
        /// when a line pick has left a non-identity rotation.
        /// </summary>
        public override void OnEnter()
        {
            if (base.SelectItem == this.selectEntity)
            {
                if (this.selectEntity.Count > 0)
                {
                    // GetEntities reads selectEntity[0], which the Count check above guarantees.
                    // The set is built once here and reused by every preview.
                    this.entities = this.GetEntities(this.selectEntity);
                    this.BeginBufferingOfContainer();
                    // The original outside box and dummy selection are made inside one container
                    // buffering bracket; UpdateDummySelect is told not to open its own.
                    this.SetOriginalOutsideBox(this.entities, false);
                    this.UpdateDummySelect(true, false);
                    this.EndBufferingOfContainer();

                    this.SetSelectItem();
                    return;
                }
            }

            if (base.SelectItem == null)
            {
                // The preview is run again from the panel angle before flushing, so the committed
                // state matches the current input even if no move event came after the last edit.
                if (!this.outsideBox.IsEmpty()) this.OnMoveAngle(null);
                Application.Message.Stock.Flush();
                this.FlushUpdateEntities();
                if (this.rotatedContainer)
                {
                    // Lifting height and static pressure are recalculated only when the container
                    // path of RotateEntities ran to the end.
                    this.Calc_UpdateLiftingHeight();
                    this.Calc_UpdateStaticPressure();
                }
                base.CommandEnd();
            }
            else if (base.SelectItem == this.selectAngle)
            {
                Matrix m = Matrix.Identity;
                // A tolerance of 0.001 treats nearly-identity matrices as "no line pick". Without
                // a line pick, Enter in the angle step does nothing.
                if (this.rotateMatrixWithEntityToLine.IsEqual(m, 0.001) == false)
                {
                    SelectedAngle angle = selectAngle.GetTempItem(0);
                    this.OnMoveAngle(angle);
                    this.OnSelectAngle(angle);
                }
            }
        }

        /// <summary>
        /// Mirrors OnEnter: Enter is disabled while picking a point, and in the angle step it is
        /// enabled only under the same line-pick test.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            if (base.SelectItem == this.selectEntity)
            {
                status.Enabled = true;
            }
            else if (base.SelectItem == this.selectPoint)
            {
                status.Enabled = false;
            }
            else if (base.SelectItem == this.selectAngle)
            {
                Matrix m = Matrix.Identity;
                status.Enabled = !(this.rotateMatrixWithEntityToLine.IsEqual(m, 0.001));
            }
            else if (base.SelectItem == null)
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// Back steps one state up the flow. In tracker mode it cancels a tracker pick, leaves
        /// numeric input, or ends the command from the angle step. Otherwise it leaves numeric
        /// input first, undoes the centre pick, or ends from the point step. ReSelectOnEnd is set
        /// whenever Back ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (this.trackerMode == true)
            {
                if (base.SelectItem == this.selectPoint)
                {
                    // Cancelling a tracker pick restores the previous angle or numeric step
                    // without changing basePoint or baseAngle.
                    this.centerChangeTrackerMode = false;
                    this.startAngleChangeTrackerMode = false;
                    this.SetSelectItem();
                }
                else if (base.SelectItem == this.selectAngle)
                {
                    this.ReSelectOnEnd = true;
                    base.CommandEnd();
                }
                else if (base.SelectItem == null)
                {
                    this.rotatePanel.InputMode = false;
                    this.rotatePanel.Angle = 0;
                    this.SetSelectItem();
                }
            }
            else
            {
                if (base.SelectItem == this.selectPoint)
                {
                    if (this.rotatePanel.InputMode == true)
                    {
                        this.rotatePanel.InputMode = false;
                        this.rotatePanel.Angle = 0;
                    }
                    else
                    {
                        this.ReSelectOnEnd = true;
                        base.CommandEnd();
                    }
                }
                else if (base.SelectItem == this.selectAngle)
                {
                    // Solo rotate uses each entity's own base point, so there is no picked centre
                    // to step back to, and Back ends the command.
                    if (this.rotatePanel.SoloRotate)
                    {
                        this.ReSelectOnEnd = true;
                        base.CommandEnd();
                    }
                    else
                    {
                        // Returning to point picking drops any line-pick rotation and re-arms
                        // firstAngleRotate. It also clears the picked point, so SetSelectItem sees
                        // Count 0 and selects selectPoint.
                        Matrix m = Matrix.Identity;
                        this.rotateMatrixWithEntityToLine = m;
                        this.rotateAngleWithEntityToLine = 0;
                        this.firstAngleRotate = true;

                        this.CancelUpdateEntities();
                        this.rubberOutSideItem.Visible = false;
                        this.selectPoint.Clear();
                        this.SetSelectItem();
                    }
                }
                else if (base.SelectItem == null)
                {
                    // baseBack means the centre was picked while numeric input was on. Back
                    // therefore undoes that pick instead of only leaving input mode.
                    if (this.baseBack)
                    {
                        this.baseBack = false;
                        this.CancelUpdateEntities();
                        this.rubberOutSideItem.Visible = false;
                        this.selectPoint.Clear();
                        this.SetSelectItem();
                    }
                    else
                    {
                        this.rotatePanel.InputMode = false;
                        this.rotatePanel.Angle = 0;
                        this.SetSelectItem();
                    }
                }
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// The context panel is not offered while a tracker-driven point pick is in progress
        /// (selectPoint active with trackers present). The facility panel is passed only if it was
        /// added during initialisation.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            if (base.SelectItem != this.selectPoint || this.centerChangeTracker == null)
            {
                RotateContextPanel panel = new RotateContextPanel();
                SelectFacilityModePanel modePanel;
                if (this.addFacilityModePanel)
                    modePanel = this.facilityModePanel;
                else
                    modePanel = null;
                panel.InitPanel(this.rotatePanel, modePanel, this.trackerMode);
                panel.CenterChangeClick += CenterChangeClick;
                panel.StartAngleChangeClick += StartAngleChangeClick;

                contextForm.Panel = panel;
            }
        }

        /// <summary>
        /// Picking the centre draws no preview.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
        }

        public override void OnLeavePoint()
        {
        }

        /// <summary>
        /// A picked point is the new centre, the new start-angle direction, or, outside tracker
        /// mode, the first centre. Every case resets ok_Switch and ok_RotateArg because the
        /// geometry the saved argument was built for has changed.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (this.selectPoint.Count > 0)
            {
                SelectedPoint selectPoint = this.selectPoint[0];

                if (this.centerChangeTrackerMode)
                {
                    // Both trackers follow the new centre. The start tracker keeps its ray from
                    // GetStartAngleChangeTrackerVector, so the start direction is unchanged.
                    this.centerChangeTracker.LayoutID = selectPoint.Layout.ID;
                    this.centerChangeTracker.Viewport = selectPoint.Viewport;
                    this.centerChangeTracker.Point = selectPoint.Point;

                    this.startAngleChangeTracker.LayoutID = selectPoint.Layout.ID;
                    this.startAngleChangeTracker.Viewport = selectPoint.Viewport;
                    Point v = this.GetStartAngleChangeTrackerVector(selectPoint.Viewport);
                    Point pos = selectPoint.Point + v;
                    this.startAngleChangeTracker.Point = pos;

                    Point dd = selectPoint.Point - this.basePointFirst;
                    Point d = dd.UnitVector() * selectPoint.Point.Distance(this.basePointFirst);
                    this.offsetOfBase = d;

                    this.basePoint = selectPoint.Point;
                    this.viewport = selectPoint.Viewport;
                    this.centerChangeTrackerMode = false;
                    this.SetSelectItem();
                    this.ok_Switch = false;
                    this.ok_RotateArg = null;
                }
                else if (this.startAngleChangeTrackerMode)
                {
                    // A new start direction replaces any line-pick rotation, so the extra matrix
                    // and angle go back to identity and zero.
                    Matrix m = Matrix.Identity;
                    this.rotateMatrixWithEntityToLine = m;
                    this.rotateAngleWithEntityToLine = 0;

                    this.startAngleChangeTracker.LayoutID = selectPoint.Layout.ID;
                    this.startAngleChangeTracker.Viewport = selectPoint.Viewport;
                    this.startAngleChangeTracker.Point = selectPoint.Point;

                    this.centerChangeTracker.LayoutID = selectPoint.Layout.ID;
                    this.centerChangeTracker.Viewport = selectPoint.Viewport;
                    this.centerChangeTracker.Point = this.basePoint;

                    // baseAngle is measured in paper coordinates as the direction from the centre
                    // tracker to the start tracker. For example, a start tracker straight to the
                    // right of the centre gives the angle of vector (d, 0), which is zero.
                    Point n = (Point)startAngleChangeTracker.PaperPoint;
                    Point p = (Point)centerChangeTracker.PaperPoint;

                    this.baseAngle = (n - p).AngleXY();
                    this.viewport = selectPoint.Viewport;
                    this.startAngleChangeTrackerMode = false;
                    this.SetSelectItem();
                    this.ok_Switch = false;
                    this.ok_RotateArg = null;
                }
                else if (this.trackerMode == false)
                {
                    // Outside tracker mode the first picked point simply becomes the centre, and
                    // SetSelectItem moves on to the angle or numeric step.
                    this.basePoint = selectPoint.Point;
                    this.viewport = selectPoint.Viewport;
                    if (this.rotatePanel.InputMode)
                    {
                        this.baseBack = true;
                    }
                    this.SetSelectItem();
                    this.ok_Switch = false;
                    this.ok_RotateArg = null;
                }
            }
        }

        /// <summary>
        /// Builds the live preview for one angle. A null tempItem means "use the panel angle",
        /// which is how the commit paths and the numeric step call it. Every call first cancels the
        /// previous update and clears the rubber, so each preview rotates from the unrotated state
        /// rather than adding to the last one.
        /// </summary>
        public override void OnMoveAngle(SelectedAngle tempItem)
        {
            if (Application.Debug)
            {
                // The "ラバーOFF" debug switch disables the preview entirely.
                if (Application.get_Debug("ラバーOFF"))
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            SelectedAngle angle = tempItem;
            if (tempItem == null)
            {
                angle = this.selectAngle.GetTempItem(this.rotatePanel.Angle);
            }
            this.CancelUpdateEntities();
            this.rubberOutSideItem.Clear();
            this.rubberOutSideItem.Visible = true;
            DbEntities ents = null;
            if (this.copyMode == false)
            {
                ents = this.entities;

                // A change of ExpandEntity since the last call changes the entity set, so the
                // saved successful container argument is discarded.
                bool said = this.selectedOnly;
                this.selectedOnly = this.facilityModePanel.ExpandEntity;
                if (said != this.selectedOnly)
                {
                    this.ok_Switch = false;
                    this.ok_RotateArg = null;
                }

                // On ordinary mouse moves with an original outside box, the stored set is reused.
                // For a null tempItem, for solo rotate, or when there is no box, the expanded,
                // junction and module entities are rebuilt inside a buffering bracket.
                if (this.rotatePanel.SoloRotate == false && tempItem != null && this.originalOutsideBox.IsEmpty() == false)
                {
                    this.SetOutsideBox(ents);
                }
                else
                {
                    this.BeginBufferingOfContainer();
                    if (this.facilityModePanel.ExpandEntity == false)
                    {
                        ents = this.ExpandEntities(this.entities);
                    }
                    else
                    {
                        ents = this.entities;
                    }
                    // Junction entities are added only when there is a current viewport and solo
                    // rotate is off, the same rule UpdateDummySelect uses.
                    if (this.CurrentViewport != null && this.rotatePanel.SoloRotate == false)
                    {
                        ents = this.GetEntitiesByJunction(ents, this.CurrentViewport);
                    }
                    ents = this.FindModuleEntities(ents);
                    this.EndBufferingOfContainer();

                    this.SetOutsideBox(null);
                }
                this.RotateEntities(ents, angle);
            }
            else
            {
                // In copy mode the originals are not rotated, and selectedOnly is updated without
                // resetting the saved argument.
                this.selectedOnly = this.facilityModePanel.ExpandEntity;

                ents = this.entities;
                if (this.rotatePanel.SoloRotate == false && tempItem != null && this.originalOutsideBox.IsEmpty() == false)
                {
                    this.SetOutsideBox(ents);
                }
                else
                {
                    this.BeginBufferingOfContainer();
                    if (this.facilityModePanel.ExpandEntity == false)
                    {
                        ents = this.ExpandEntities(this.entities);
                    }
                    else
                    {
                        ents = this.entities;
                    }
                    if (this.CurrentViewport != null && this.rotatePanel.SoloRotate == false)
                    {
                        ents = this.GetEntitiesByJunction(ents, this.CurrentViewport);
                    }
                    ents = this.FindModuleEntities(ents);
                    this.EndBufferingOfContainer();

                    this.SetOutsideBox(null);
                }

                // Each pass copies the previous pass's newEntities and rotates the copies by the
                // same angle. With CopyCount 3 and an angle of 30, the copies therefore end up 30,
                // 60 and 90 from the originals.
                for (int i = 0; i < this.rotatePanel.CopyCount; i++)
                {
                    this.DoCopy(ents, angle.BasePoint, null, null);
                    this.CopyRotateEntities(this.newEntities, angle);
                    ents = this.newEntities;
                }
            }
            // The panel angle is kept in step with the previewed angle, so Enter and Back see the
            // value last shown.
            this.rotatePanel.Angle = angle.Angle;
        }

        /// <summary>
        /// When the cursor leaves the angle step, the preview is undone and the panel angle returns
        /// to 0.
        /// </summary>
        public override void OnLeaveAngle()
        {
            this.CancelUpdateEntities();
            this.rubberOutSideItem.Visible = false;
            this.rotatePanel.Angle = 0;
        }

        /// <summary>
        /// Commits the picked angle and always ends the command. An angle of 0 with no line-pick
        /// rotation only cancels the preview, so nothing changes.
        /// </summary>
        public override void OnSelectAngle(SelectedAngle item)
        {
            this.ok_Switch = false;
            this.ok_RotateArg = null;
            this.rubberOutSideItem.Visible = false;
            if (item.Angle == 0)
            {
                Matrix m = Matrix.Identity;
                if (this.rotateMatrixWithEntityToLine.IsEqual(m, 0.001))
                {
                    this.CancelUpdateEntities();
                }
                else
                {
                    // With angle 0 but a line-pick rotation, the commit runs like a non-zero
                    // angle: the preview is refreshed, messages and updates are flushed, and
                    // container values are recalculated.
                    if (!this.outsideBox.IsEmpty())
                        this.OnMoveAngle(null);
                    Application.Message.Stock.Flush();
                    this.FlushUpdateEntities();
                    if (this.rotatedContainer)
                    {
                        this.Calc_UpdateLiftingHeight();
                        this.Calc_UpdateStaticPressure();
                    }
                }
            }
            else
            {
                if (!this.outsideBox.IsEmpty())
                    this.OnMoveAngle(null);
                Application.Message.Stock.Flush();
                this.FlushUpdateEntities();
                if (this.rotatedContainer)
                {
                    this.Calc_UpdateLiftingHeight();
                    this.Calc_UpdateStaticPressure();
                }
            }
            this.selectPoint.Clear();
            base.CommandEnd();
        }

        /// <summary>
        /// Entity picking during the command accepts only marker-shaped entities, the same rule
        /// OnInitialize applies to the starting selection.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            var mk = entity as Entities.IMarker;
            if (mk != null && mk.IsMarkerShape == true)
            {
                return base.OnSelectingEntity(entity);
            }
            else
            {
                return false;
            }
        }

        public override void OnSelectChangedEntity()
        {
        }

        /// <summary>
        /// In the numeric step there is no mouse movement to drive the preview, so a drawing plane
        /// change previews again from the panel angle.
        /// </summary>
        public override void OnDrawingPlaneChanged(UInt32 id)
        {
            if (this.rotatePanel.InputMode == true && base.SelectItem == null)
            {
                SelectAngle m = this.selectAngle;
                this.OnMoveAngle(m.GetTempItem(this.rotatePanel.Angle));
            }
        }

        /// <summary>
        /// Toggles the facility panel's ExpandEntity, which changes which related entities are
        /// included in the next rebuild.
        /// </summary>
        public override void OnChangeFlag()
        {
            var modePanel = this.facilityModePanel;
            if (modePanel != null)
            {
                this.facilityModePanel.ExpandEntity = !modePanel.ExpandEntity;
            }
        }

        /// <summary>
        /// Rotate-by-line: computes the angle that turns the tracker parameter entity onto the
        /// picked line. A result of 0 leaves every state unchanged apart from the cancelled
        /// preview.
        /// </summary>
        public override void OnSpuitedLine(string key, SelectedLine item)
        {
            this.CancelUpdateEntities();

            Line line = item.Line;
            Viewport viewport = item.Viewport;

            this.rotateAngleWithEntityToLine = this.GetRotateAngleWithEntityToLine(this.selectEntity.TrackerParam.Entity, line, viewport);
            if (rotateAngleWithEntityToLine != 0)
            {
                // In copy mode the line angle is split across AngleCount steps. For example, 90
                // with AngleCount 3 becomes 30 per copy.
                if (this.copyMode)
                {
                    var angleCount = this.rotatePanel.AngleCount;
                    this.rotateAngleWithEntityToLine = this.rotateAngleWithEntityToLine / angleCount;
                }

                // The start tracker is moved to show the new start direction, which now includes
                // the line angle.
                if (this.startAngleChangeTracker != null)
                {
                    Point v = this.GetStartAngleChangeTrackerVector(item.Viewport);
                    Point pos = this.basePoint + v;

                    this.startAngleChangeTracker.Point = pos;
                }

                SelectedAngle tempAngle = this.selectAngle.GetTempItem(rotateAngleWithEntityToLine);
                // The stored matrix turns about the normal of the angle selector's plane. Its
                // being non-identity is what OnEnter, OnEnterStatus and OnSelectAngle test.
                Matrix m = Matrix.RotationV(tempAngle.Normal, tempAngle.Angle);
                this.rotateMatrixWithEntityToLine = m;

                this.startAngleRotate = true;

                // In the numeric step the panel angle is zeroed while input mode is switched off
                // and on again. Otherwise the angle is zeroed and SetSelectItem re-aims
                // selectAngle using startAngleRotate.
                if (this.rotatePanel.InputMode == true)
                {
                    this.rotatePanel.InputMode = false;
                    this.rotatePanel.Angle = 0;
                    this.rotatePanel.InputMode = true;
                }
                else
                {
                    this.rotatePanel.Angle = 0;
                    this.SetSelectItem();
                }
                // A zero-angle preview is drawn right away so the result of the line pick is
                // visible before any further input.
                SelectedAngle angle = this.selectAngle.GetTempItem(0);
                this.OnMoveAngle(angle);
            }
        }

        public override void OnCancelSpuitLine(string key)
        {
        }

        /// <summary>
        /// Returns the offset from the centre to the start-angle tracker. It is the X unit vector
        /// turned by the line angle plus baseAngle and scaled to 20. With a viewport it is
        /// converted to model space and divided by the viewport scale.
        /// </summary>
        private Point GetStartAngleChangeTrackerVector(Viewport viewport)
        {
            Point v = Point.XVector;
            v.RotateZ(this.rotateAngleWithEntityToLine + this.baseAngle);
            v *= 20;
            if (viewport != null)
            {
                v = viewport.VectorToModel(v);
                v /= viewport.Scale;
            }
            return v;
        }

        /// <summary>
        /// Starts a centre pick. The preview is hidden and point picking begins with its own cursor
        /// and message. Both trackers are hidden until OnSelectChangedPoint places them again.
        /// </summary>
        private void CenterChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            this.CancelUpdateEntities();
            this.rubberOutSideItem.Visible = false;

            this.centerChangeTrackerMode = true;
            this.startAngleChangeTrackerMode = false;
            this.selectPoint.Clear();
            this.selectPoint.CursorName = "SelectPointMoveBasePoint";
            base.SelectItem = this.selectPoint;
            base.OperationMessage = "回転の中心位置を指定します";
            this.centerChangeTracker.Visible = false;
            this.startAngleChangeTracker.Visible = false;
        }

        /// <summary>
        /// Starts a start-angle pick. Only the start tracker is hidden, so the centre tracker stays
        /// visible as the reference point.
        /// </summary>
        private void StartAngleChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            this.CancelUpdateEntities();
            this.rubberOutSideItem.Visible = false;

            this.startAngleChangeTrackerMode = true;
            this.centerChangeTrackerMode = false;
            this.selectPoint.Clear();
            this.selectPoint.CursorName = "SelectPointRotateBasePoint";
            base.SelectItem = this.selectPoint;
            base.OperationMessage = "回転の開始角度を指定します";
            this.startAngleChangeTracker.Visible = false;
        }

        /// <summary>
        /// The context menu entry toggles: a second click while a centre pick is active cancels it
        /// and returns to the previous step.
        /// </summary>
        private void CenterChangeClick(object sender, EventArgs e)
        {
            if (this.centerChangeTrackerMode)
            {
                this.centerChangeTrackerMode = false;
                this.SetSelectItem();
            }
            else
            {
                this.CenterChangeTrackerClicked(null, null);
            }
        }

        /// <summary>
        /// Same toggle behaviour as CenterChangeClick, for the start-angle pick.
        /// </summary>
        private void StartAngleChangeClick(object sender, EventArgs e)
        {
            if (this.startAngleChangeTrackerMode)
            {
                this.startAngleChangeTrackerMode = false;
                this.SetSelectItem();
            }
            else
            {
                this.StartAngleChangeTrackerClicked(null, null);
            }
        }

        /// <summary>
        /// Applies one rotation argument to a set. With solo rotate off, every enabled entity turns
        /// about arg.BasePoint and each container is then rotated as a whole. With solo rotate on,
        /// each entity turns about its own "BasePoint" parameter. Both paths end with wire, fixture
        /// and measure updates, unless a container rotation fails first.
        /// </summary>
        private void RotateEntities(RotateArg arg)
        {
            // Cleared first so that only a container path that finishes reports rotatedContainer
            // as true.
            this.rotatedContainer = false;

            DbEntities ents = arg.Entities;
            if(this.rotatePanel.DesignSymbolMode)
            {
                arg.RotateDesignSymbolChainedItem = true;

            }


            // SetFreeChainedItemVector is called on the set before any entity is rotated.
            this.SetFreeChainedItemVector(ents);


            if (this.rotatePanel.SoloRotate == false)
            {
                #region containerProcess

                Container.GetContainerEntities(ents);
                arg.IsSoloRotate = false;
                // Disabled entities and entities without IRotate are skipped.
                foreach (var e in ents.Values)
                {
                    if (e.IsStatusEnable)
                    {
                        ValleLia.Entities.IRotate entity = e as ValleLia.Entities.IRotate;
                        if (entity != null)
                        {
                            entity.Rotate(arg);
                        }
                    }
                }

                Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(ents);
                foreach (uint id in containers.Keys)
                {
                    Container containerLink = this.FindEntity(id) as Container;
                    if (containerLink != null)
                    {
                        // If a container rejects the rotation, the preview is cancelled. When an
                        // earlier argument succeeded, it is applied again so the preview stays at
                        // the last accepted angle instead of disappearing.
                        if (containerLink.RotateContainer(containers[id], arg, this.viewport, false) == false)
                        {
                            this.CancelUpdateEntities();
                            this.rubberOutSideItem.Visible = false;
                            if (!this.ok_Switch) return;
                            RotateArg arg2 = this.ok_RotateArg as RotateArg;
                            if (arg2 != null)
                            {
                                this.RotateEntities(arg2);
                            }
                            return;
                        }
                    }
                }
                // The saved copy carries the matrix, base point, angle and entity set, but not
                // TextLock or the solo and design-symbol flags.
                this.ok_Switch = true;
                var rotateArg = new RotateArg();
                this.ok_RotateArg = rotateArg;
                rotateArg.RotateMatrix = arg.RotateMatrix;
                rotateArg.BasePoint = arg.BasePoint;
                rotateArg.RotateAngle = arg.RotateAngle;
                rotateArg.Entities = arg.Entities;

                this.rotatedContainer = true;
                #endregion
            }
            else
            {
                // Only entities that have a "BasePoint" parameter are turned, each about that
                // point. arg.BasePoint is overwritten for every entity, so arg ends up holding the
                // last one.
                foreach (var c in ents.Values)
                {
                    if (!c.IsStatusDelete)
                    {
                        ValleLia.Entities.IRotate e = c as ValleLia.Entities.IRotate;
                        if (e != null)
                        {
                            string parValue = null;
                            if (c.GetParameter("BasePoint", ref parValue))
                            {
                                Point bp = Point.Parse(parValue);
                                arg.BasePoint = bp;
                                arg.IsSoloRotate = true;
                                e.Rotate(arg);

                                FacilityEntity eqptParent = c as FacilityEntity;
                                // A facility entity inside a container takes its junction
                                // entities, vertical route and module entities with it, each
                                // turned about the same base point. The container is then rotated
                                // for that group.
                                if (eqptParent != null && eqptParent.ContainerID != 0)
                                {
                                    Container container = this.FindEntity(eqptParent.ContainerID) as Container;
                                    if (container != null)
                                    {
                                        DbEntities ents2 = new DbEntities();
                                        ents2.Add(c);

                                        ents2 = container.GetEntitiesByJunction(ents2, Point.Empty, true);
                                        ents2.Add(container.GetJunctionVerticalRoute(ents2, this.viewport, !this.rotatePanel.DesignSymbolMode));

                                        ents2 = this.FindModuleEntities(ents2);

                                        foreach (var e2 in ents2.Values)
                                        {
                                            if (e2.IsStatusEnable)
                                            {
                                                if (c.ID != e2.ID)
                                                {
                                                    ValleLia.Entities.IRotate e3 = e2 as ValleLia.Entities.IRotate;
                                                    if (e3 != null)
                                                    {
                                                        e3.Rotate(arg);
                                                    }
                                                }
                                            }
                                        }

                                        // A failed container rotation in solo mode cancels the
                                        // whole preview and skips the follow-up updates below,
                                        // with no fallback argument.
                                        if (container.RotateContainer(ents2, arg, this.viewport, false) == false)
                                        {
                                            this.CancelUpdateEntities();
                                            GC.KeepAlive(this);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            {
                DbEntities noJunctionrouteEntities = ents;
                bool opposite = false;
                // If the rotation tilts the Z axis or flips it, wires are given an empty set
                // instead of the rotated one for updating delete linkage.
                if (Point.ZVector.IsParallel(Point.ZVector * arg.RotateMatrix, ref opposite) == false || opposite)
                {
                    noJunctionrouteEntities = new DbEntities();
                }
                foreach (DbEntity connectedEntity in ents.Values)
                {
                    ElWire wire = connectedEntity as ElWire;
                    if (wire != null)
                    {
                        wire.UpdateHiddenLineMarks();
                    }
                    ElectricWire eWire = connectedEntity as ElectricWire;
                    if (eWire != null)
                    {
                        eWire.UpdateHiddenLineMarks();
                        eWire.UpdateDeleteLinkageItem(noJunctionrouteEntities);
                    }
                }
                // 建具の属性更新
                foreach (DbEntity connectedEntity in ents.Values)
                {
                    // Each Fixture in the set re-attaches to its parent wall after the rotation.
                    Fixture fixture = connectedEntity as Fixture;
                    if (fixture != null)
                    {
                        fixture.AttachToParentWall();
                    }
                }
                // 寸法情報更新
                foreach (DbEntity connectedEntity in ents.Values)
                {
                    // A measure keeps a DragPoint link only if the linked entity was rotated with
                    // it. For example, a measure whose DragPoint1 points at an entity outside the
                    // set loses that link and recalculates its width and height information.
                    ValleLia.Entities.General.Measure measure = connectedEntity as ValleLia.Entities.General.Measure;
                    if (measure != null)
                    {
                        var li = measure.GetLinkageItem("DragPoint0");
                        if (li != null)
                        {
                            if (ents.Contains(li.ID) == false)
                            {
                                measure.DeleteLinkageItem("DragPoint0");
                                measure.UpdateWHInformation();
                            }
                        }
                        var li2 = measure.GetLinkageItem("DragPoint1");
                        if (li2 != null)
                        {
                            if (ents.Contains(li2.ID) == false)
                            {
                                measure.DeleteLinkageItem("DragPoint1");
                                measure.UpdateWHInformation();
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds one entity to ents. A SingleLine of exactly that type is replaced by the entities
        /// its IDs name for the viewport; IDs already present or not found are skipped, and a null
        /// ID list adds nothing.
        /// </summary>
        private void GetEntities(DbEntity entity, UInt32 viewportID, ref DbEntities ents)
        {
            if (entity != null)
            {
                if (entity.GetType() == typeof(SingleLine))
                {
                    List<uint> IDs = ((SingleLine)entity).GetSingleLineIDs(viewportID);
                    if (IDs == null) { GC.KeepAlive(this); return; }
                    foreach (var id in IDs)
                    {
                        if (!ents.Contains(id))
                        {
                            DbEntity ent = this.FindEntity(id);
                            if (ent != null)
                            {
                                ents.Add(ent);
                            }
                        }
                    }
                }
                else
                {
                    ents.Add(entity);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the set to rotate. The viewport ID is taken from the first selected item when it
        /// has one, otherwise from the current viewport. A non-zero trackerID replaces the
        /// selection with that single entity.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities ents = null;
            UInt32 viewportID = this.CurrentViewportID;
            if (selectEntity[0] != null)
            {
                if (selectEntity[0].Viewport != null)
                {
                    viewportID = selectEntity[0].Viewport.ID;
                }
            }

            ents = new DbEntities();
            if (this.trackerID == 0)
            {
                foreach (SelectedEntity item in selectEntity.Items)
                {
                    // this.viewport is overwritten for every item, so the last selected item's
                    // viewport is the one kept.
                    this.viewport = item.Viewport;
                    GetEntities(item.Entity, viewportID, ref ents);
                }
            }
            else
            {
                DbEntity entity = this.FindEntity(this.trackerID);
                GetEntities(entity, viewportID, ref ents);
            }

            // Fixtures belonging to selected walls are added so they turn with the wall. Their IDs
            // are gathered first because ents cannot change while it is being enumerated.
            List<UInt32> ids = new List<uint>();
            foreach (var e in ents.Values)
            {
                AWall wall = e as AWall;
                if (wall != null)
                {
                    DbEntities f = wall.GetFixtureEntities();
                    if (f != null)
                    {
                        foreach (DbEntity fixt in f.Values)
                        {
                            if (!ents.Contains(fixt.ID))
                            {
                                ids.Add(fixt.ID);
                            }
                        }
                    }
                }
            }
            foreach (var id in ids)
            {
                ents.Add(this.FindEntity(id));
            }

            // Linked BeamPenetrationArea entities are added as well.
            this.AddLinkedEntitiesByType(ents, typeof(BeamPenetrationArea));

            GC.KeepAlive(this);

            return ents;

        }

        /// <summary>
        /// Adds route nodes parallel to the first route facility entity found in this.entities, not
        /// in the argument, along with their vertical route nodes. Without a viewport, a route
        /// entity, a route movement on its container node, or any nodes found, the input set is
        /// returned unchanged.
        /// </summary>
        private DbEntities ExpandEntities(DbEntities entities)
        {
            if (this.viewport == null) return entities;

            FacilityEntity w = null;
            foreach (DbEntity entity in this.entities.Values)
            {
                FacilityEntity fe = entity as FacilityEntity;
                if (fe != null && fe.IsRoute() == true)
                {
                    w = fe;
                    break;
                }
            }
            if (w == null)
            {
                GC.KeepAlive(this);
                return entities;
            }
            var node = w.GetContainerNode();
            if (node != null && node.Movement.IsRoute())
            {
                Line line = node.Movement.GetLine();
                List<ContainerNode> nodes = new List<ContainerNode>();

                // The route line's vector is transformed into paper space before the parallel
                // nodes are searched.
                Matrix m = this.viewport.ToPaperMatrix;
                Matrix m1 = this.viewport.ToPaperMatrix;
                Point w1 = line.Vector * m1;
                node.GetNodes_ParallelNodeWithVerticalRouteNode(w1, m, ref nodes, true);

                if (nodes != null && nodes.Count > 0)
                {
                    DbEntities sels = new DbEntities();
                    sels.Add(entities);
                    foreach (ContainerNode n in nodes)
                    {
                        // Nodes with ID 0, nodes already in the set, entities not found, and
                        // pre-machine facility entities are not added.
                        if (n.ID != 0 && !sels.Contains(n.ID))
                        {
                            DbEntity node2entity = this.FindEntity(n.ID);
                            if (node2entity != null)
                            {
                                FacilityEntity fac = node2entity as FacilityEntity;
                                if (fac == null || fac.IsInpreMachine() == false)
                                {
                                    sels.Add(node2entity);
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return sels;
                }

                GC.KeepAlive(this);
                return entities;
            }
            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// Returns the input plus, for each container holding some of it, the junction entities and
        /// their vertical routes. A container ID that does not resolve to a Container contributes
        /// its own group unchanged.
        /// </summary>
        private DbEntities GetEntitiesByJunction(DbEntities entities, Viewport viewport)
        {
            DbEntities ents = new DbEntities();
            ents.Add(entities);
            Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(entities);
            foreach (uint id in containers.Keys)
            {
                Container container = this.FindEntity(id) as Container;
                if (container != null)
                {
                    DbEntities ents2 = container.GetEntitiesByJunction(containers[id], Point.Empty, true);
                    ents.Add(container.GetJunctionVerticalRoute(ents2, viewport, !this.rotatePanel.DesignSymbolMode));
                }
                else
                {
                    ents.Add(containers[id]);
                }
            }

            GC.KeepAlive(this);
            return ents;
        }

        /// <summary>
        /// True as soon as any entity is a facility route; false for null or when none is found.
        /// </summary>
        private bool IsSelectedFacilityRoute(DbEntities ents)
        {
            if (ents != null)
            {
                foreach (var e in ents.Values)
                {
                    FacilityEntity fe = e as FacilityEntity;
                    if (fe != null)
                    {
                        if (fe.IsRoute() == true)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the initial ExpandEntity. Null gives true, and zero or one entity gives false. The
        /// scan stays true when the first entity is not in a container, or when a later entity
        /// shares the first one's container before an uncontained entity appears. A true result is
        /// then kept only if the distinct module IDs are more than one or are exactly {0}.
        /// </summary>
        private bool IsPanalChecked(DbEntities ents)
        {
            if (ents != null)
            {
                if (ents.Count > 1)
                {
                    List<UInt32> moduleIDs = new List<uint>();
                    foreach (var e in ents.Values)
                    {
                        FacilityEntity fe = e as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.ContainerID != 0 && !moduleIDs.Contains(fe.ModuleID))
                                moduleIDs.Add(fe.ModuleID);
                        }
                    }
                    var flag = true;
                    var i = 0;
                    foreach (var e in ents.Values)
                    {
                        FacilityEntity fe = e as FacilityEntity;
                        if (fe == null || fe.ContainerID == 0)
                        {
                            break;
                        }
                        if (i != 0)
                        {
                            // ContainerID is compared after an int cast against the first entity's
                            // container, which is stored in i.
                            if ((int)fe.ContainerID == i)
                            {
                                flag = true;
                                break;
                            }
                        }
                        else
                        {
                            i = (int)fe.ContainerID;
                            flag = false;
                        }
                    }

                    // Example: two entities in container 5 with modules 7 and 8 give {7, 8}, so
                    // the result is true. With modules 7 and 7 the set is {7} and the result is
                    // false. With modules 0 and 0 the set is {0} and the result stays true.
                    if (flag && (moduleIDs.Count != 1 || !moduleIDs.Contains(0)))
                    {
                        flag = (moduleIDs.Count > 1);
                    }

                    GC.KeepAlive(this);
                    return flag;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True if any facility entity is a design symbol that is not a pre-machine item; false for
        /// null or none.
        /// </summary>
        private bool IsSelectedDesignSymbol(DbEntities ents)
        {
            if (ents != null)
            {
                foreach (var e in ents.Values)
                {
                    FacilityEntity fe = e as FacilityEntity;
                    if (fe != null)
                    {
                        if (fe.IsDesignSymbol() == true && fe.IsInpreMachine() == false)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses the active selector from trackerMode, InputMode and whether a centre has been
        /// picked. It also aims selectAngle and updates the rotate-by-line button and the operation
        /// message.
        /// </summary>
        private void SetSelectItem()
        {
            if (this.trackerMode)
            {
                // In tracker mode with numeric input, the angle is typed rather than dragged, so
                // the start tracker is hidden and the preview is drawn at once from the panel
                // angle.
                if (rotatePanel.InputMode == true)
                {
                    centerChangeTracker.Visible = true;
                    startAngleChangeTracker.Visible = false;
                    // In tracker mode selectAngle starts from baseAngle plus any line-pick angle,
                    // measured in the paper plane.
                    selectAngle.SetViewportByPaperAngle(viewport, this.basePoint, this.rotateAngleWithEntityToLine + this.baseAngle, SelectAngle.AngleRangeMode.None);
                    this.rotatePanel.RotateByLineButtonEnabled = true;
                    base.SelectItem = null;
                    var angle = this.selectAngle;
                    this.OnMoveAngle(angle.GetTempItem(this.rotatePanel.Angle));
                }
                else
                {
                    centerChangeTracker.Visible = true;
                    startAngleChangeTracker.Visible = true;
                    selectAngle.SetViewportByPaperAngle(viewport, this.basePoint, this.rotateAngleWithEntityToLine + this.baseAngle, SelectAngle.AngleRangeMode.None);
                    this.rotatePanel.RotateByLineButtonEnabled = true;
                    base.SelectItem = this.selectAngle;
                }
            }
            else
            {
                if (this.rotatePanel.InputMode == true)
                {
                    // Without a centre, rotate-by-line is disabled, because a line pick needs
                    // basePoint.
                    if (this.selectPoint.Count == 0)
                    {
                        base.SelectItem = this.selectPoint;
                        this.rotatePanel.RotateByLineButtonEnabled = false;
                    }
                    else
                    {
                        selectAngle.SetViewport(viewport, this.basePoint, SelectAngle.AngleRangeMode.None);
                        base.SelectItem = null;
                        this.rotatePanel.RotateByLineButtonEnabled = true;
                        SelectAngle angle = this.selectAngle;
                        this.OnMoveAngle(angle.GetTempItem(this.rotatePanel.Angle));
                    }
                }
                else
                {
                    if (this.selectPoint.Count == 0)
                    {
                        base.SelectItem = this.selectPoint;
                        this.rotatePanel.RotateByLineButtonEnabled = false;
                    }
                    else
                    {
                        SelectAngle angle = this.selectAngle;
                        // The first entry into the angle step only aims the selector at the
                        // centre. Later calls while already in that step re-aim it, and only after
                        // a line pick.
                        if (base.SelectItem != angle)
                        {
                            angle.SetViewport(viewport, this.basePoint, SelectAngle.AngleRangeMode.None);
                            base.SelectItem = this.selectAngle;
                            this.rotatePanel.RotateByLineButtonEnabled = true;
                        }
                        else
                        {
                            angle = this.selectAngle;
                            if (base.SelectItem == angle)
                            {
                                // Runs once per line pick, and not while the selector is picking
                                // its own start angle. baseAngle is copied from StartAngle only on
                                // the first of these since the last reset.
                                if (this.startAngleRotate == true && angle.IsSelectStartAngleMode() == false)
                                {
                                    if (this.firstAngleRotate)
                                    {
                                        this.baseAngle = this.selectAngle.StartAngle;
                                        this.firstAngleRotate = false;
                                    }
                                    var angle2 = this.rotateAngleWithEntityToLine + this.baseAngle;
                                    // Copy type 0 undoes the split made in OnSpuitedLine. For
                                    // example, a 90 line angle with AngleCount 3 is stored as 30,
                                    // and the start direction becomes StartAngle + 90.
                                    if (this.copyMode && this.rotatePanel.CopyType == 0)
                                    {
                                        var a3 = this.rotatePanel.AngleCount;
                                        var a1 = this.rotateAngleWithEntityToLine * a3;
                                        angle2 = this.selectAngle.StartAngle + a1;
                                    }
                                    selectAngle.SetViewportByPaperAngle(viewport, this.basePoint, angle2, SelectAngle.AngleRangeMode.None);
                                    this.rotatePanel.RotateByLineButtonEnabled = true;
                                    this.startAngleRotate = false;
                                }
                            }
                        }
                    }
                }
            }
            this.UpdateOperationMessage();
        }

        /// <summary>
        /// Sets the step's prompt from the active selector; any other selector leaves the message
        /// unchanged.
        /// </summary>
        private void UpdateOperationMessage()
        {
            if (base.SelectItem == this.selectEntity)
            {
                base.OperationMessage = "回転する要素を選択します";
            }
            else if (base.SelectItem == this.selectAngle)
            {
                base.OperationMessage = "回転角を指定します。回転角を数値で指定する場合はリボンの[角度]を入力します";
            }
            else if (base.SelectItem == this.selectPoint)
            {
                base.OperationMessage = "回転の中心位置を指定します";
            }
            else if (base.SelectItem == null)
            {
                base.OperationMessage = "リボンの[角度]を入力し確定(Enter)します";
            }
        }

        /// <summary>
        /// Rebuilds the dummy selection from the same expanded, junction and module set that
        /// OnMoveAngle uses, plus single entities. It runs only when forced or when ExpandEntity
        /// differs from selectedOnly. Pass buffering as false when the caller already has a
        /// buffering bracket open.
        /// </summary>
        private void UpdateDummySelect(bool refresh, bool buffering)
        {
            if (this.entities != null)
            {
                if (refresh || this.selectedOnly != this.facilityModePanel.ExpandEntity)
                {
                    if (buffering)
                    {
                        this.BeginBufferingOfContainer();
                    }

                    DbEntities ents;
                    if (this.facilityModePanel.ExpandEntity == false)
                    {
                        ents = this.ExpandEntities(this.entities);
                    }
                    else
                    {
                        ents = this.entities;
                    }
                    if (this.CurrentViewport != null && this.rotatePanel.SoloRotate == false)
                    {
                        ents = this.GetEntitiesByJunction(ents, this.CurrentViewport);
                    }
                    ents = this.FindModuleEntities(ents);

                    this.ClearDummySelectEntity();
                    this.AddDummySelectEntity(ents);
                    this.AddDummySelectEntity(this.GetSingleEntities(ents));

                    if (buffering)
                    {
                        this.EndBufferingOfContainer();
                    }
                }
            }
        }

        /// <summary>
        /// Switching numeric input on or off drops the preview and lets SetSelectItem choose the
        /// new step.
        /// </summary>
        private void InputModeChanged(object sender, EventArgs e)
        {
            this.CancelUpdateEntities();
            this.rubberOutSideItem.Visible = false;
            this.SetSelectItem();
        }

        /// <summary>
        /// The panel angle drives the preview only in the numeric step; in the angle step the mouse
        /// does.
        /// </summary>
        private void AngleChanged(object sender, EventArgs e)
        {
            if (base.SelectItem == null)
            {
                SelectAngle angle = this.selectAngle;
                this.OnMoveAngle(angle.GetTempItem(this.rotatePanel.Angle));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Any other panel value change restarts the step. Outside numeric input, RepeatTemp is
        /// also called.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            this.CancelUpdateEntities();
            this.rubberOutSideItem.Visible = false;
            this.SetSelectItem();
            if (this.rotatePanel.InputMode == false)
            {
                this.RepeatTemp();
            }
        }

        /// <summary>
        /// Rescales the line-pick angle when the copy type changes. Type 0 divides by CopyCount and
        /// other types multiply by it, so 90 with CopyCount 3 becomes 30 and switching back returns
        /// 90. The matrix is rebuilt about the viewport normal, so nothing happens without a
        /// viewport.
        /// </summary>
        private void CopyModeChanged(object sender, EventArgs e)
        {
            if (this.viewport != null)
            {
                if (this.rotatePanel.CopyType == 0)
                {
                    this.rotateAngleWithEntityToLine = this.rotateAngleWithEntityToLine / this.rotatePanel.CopyCount;
                }
                else
                {
                    this.rotateAngleWithEntityToLine = this.rotateAngleWithEntityToLine * this.rotatePanel.CopyCount;
                }
                Matrix m = Matrix.RotationV(this.viewport.Normal, this.rotateAngleWithEntityToLine);
                this.rotateMatrixWithEntityToLine = m;

                this.ValueChanged(sender, e);
            }
        }

        /// <summary>
        /// A facility mode change first rebuilds the dummy selection inside its own buffering
        /// bracket. It then previews again in the numeric step, or calls RepeatTemp otherwise.
        /// </summary>
        private void FacilityModeChanged(object sender, EventArgs e)
        {
            this.UpdateDummySelect(false, true);
            if (this.rotatePanel.InputMode == true)
            {
                if (base.SelectItem == null)
                {
                    var angle = this.selectAngle;
                    this.OnMoveAngle(angle.GetTempItem(this.rotatePanel.Angle));
                }
            }
            else
            {
                this.RepeatTemp();
            }
        }

        /// <summary>
        /// Starts a line pick under this key; the picked line arrives in OnSpuitedLine.
        /// </summary>
        private void RotateByLineClick(object sender, EventArgs e)
        {
            base.StartSpuitLine("Command.Rotate.SpuitLine");
        }

        /// <summary>
        /// Turns the entities by the picked angle about its base point, around the normal of the
        /// plane it was picked on.
        /// </summary>
        private void RotateEntities(DbEntities ents, SelectedAngle angle)
        {
            this.RotateEntities(this.GetRotateArg(ents, angle));
        }

        /// <summary>
        /// Turns copies just made by the picked angle, as RotateEntities does the originals.
        /// </summary>
        private void CopyRotateEntities(DbEntities ents, SelectedAngle angle)
        {
            this.RotateEntities(this.GetRotateArg(ents, angle));
        }

        /// <summary>
        /// A new argument is built on every call, so the argument saved in ok_RotateArg is never
        /// changed by later previews. The matrix turns by angle.Angle about angle.Normal, and
        /// TextLock is read from the panel at call time.
        /// </summary>
        private RotateArg GetRotateArg(DbEntities ents, SelectedAngle angle)
        {
            var arg = new RotateArg();
            arg.RotateAngle = angle.Angle;
            arg.BasePoint = angle.BasePoint;
            arg.RotateMatrix = Matrix.RotationV(angle.Normal, angle.Angle);
            arg.TextLock = this.rotatePanel.TextLock;
            arg.Entities = ents;
            return arg;
        }
    }
}
