/*
 * Builds a linear dimension (a Measure entity) between two picked points, with a continuous mode
 * in which each end point becomes the start of the next dimension. The panel class holds the
 * continuous checkbox, keeps its value in a static field across command runs, and can be cloned
 * into the context form, where it pushes changes back to the main panel. The command sets up its
 * panels in OnInitialize. OnMovePoint then rebuilds a preview entity from basePoint to the hovered
 * point, and OnSelectChangedPoint commits it with FlushUpdateEntities once CheckEntity accepts it.
 * The setBasePoint flag records whether a start point is held, and Enter, Back and mode changes
 * reset it. The dropper handlers copy text and style settings from an existing Measure or
 * AngleMeasure into the panels.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Entities.General.Line;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Option panel with a single checkbox for continuous mode; the command uses one instance
    /// itself and builds further copies for the context form, linked back through contextRibbon.
    /// </summary>
    public class Measure2PointsCreatePanel : UserControl, ICommandChildPanel
    {
        private CheckBox checkBoxContinuous;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set only on context-form copies, so that their checkbox changes are forwarded to the
        /// panel they were built from.
        /// </summary>
        private Measure2PointsCreatePanel contextRibbon = null;
        /// <summary>
        /// Static, so the continuous choice outlives a single command run; UpdateParameters writes
        /// it and AcquireParameters reads it back.
        /// </summary>
        private static bool continuousBackup = false;

        public Measure2PointsCreatePanel()
        {
            // Stays false if InitializeComponent or the font setup throws, so the finally block
            // disposes the half-built control before the exception propagates.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "Drawing method";
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Measure2PointsCreatePanel));
            this.checkBoxContinuous = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxContinuous
            // 
            resources.ApplyResources(this.checkBoxContinuous, "checkBoxContinuous");
            this.checkBoxContinuous.Name = "checkBoxContinuous";
            this.checkBoxContinuous.UseVisualStyleBackColor = true;
            this.checkBoxContinuous.CheckedChanged += new System.EventHandler(this.checkBoxContinuous_CheckedChanged);
            // 
            // Measure2PointsCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxContinuous);
            this.Name = "Measure2PointsCreatePanel";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Reads and writes the checkbox directly, so the command sees a toggle at once on its next
        /// Enter or point selection.
        /// </summary>
        public bool Continuous
        {
            get
            {
                return this.checkBoxContinuous.Checked;
            }
            set
            {
                this.checkBoxContinuous.Checked = value;
            }
        }

        /// <summary>
        /// Restores the last saved continuous choice into the checkbox.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.checkBoxContinuous.Checked = Measure2PointsCreatePanel.continuousBackup;
        }

        /// <summary>
        /// Saves the checkbox into the static backup so the next panel instance starts with the
        /// same choice.
        /// </summary>
        public virtual void UpdateParameters()
        {
            Measure2PointsCreatePanel.continuousBackup = this.checkBoxContinuous.Checked;
        }

        /// <summary>
        /// Copies the main panel's checkbox state, fixes this copy at 80x22 for the context form,
        /// and then stores the source panel so later toggles here are mirrored back.
        /// </summary>
        public void InitContextPanel(Measure2PointsCreatePanel control)
        {
            this.checkBoxContinuous.Checked = control.checkBoxContinuous.Checked;
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.Size = new System.Drawing.Size(80, 22);
            this.ResumeLayout(false);
            this.contextRibbon = control;
        }

        /// <summary>
        /// On a context copy, the new state is written to the main panel's checkbox, which raises
        /// that panel's own handler; on the main panel, CommandOperation.RepeatTemp is called.
        /// </summary>
        private void checkBoxContinuous_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.checkBoxContinuous.Checked = checkBoxContinuous.Checked;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Disposes the designer container only if one was created.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // During finalization only the base cleanup runs, and managed components are left
            // alone.
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                this.DisposeComponents();
            }
            finally
            {
                // Runs in finally so the base control is disposed even if disposing the components
                // throws.
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// Command that places two-point dimensions, driven by the host through the On… overrides.
    /// </summary>
    public class Measure2PointsCreate : Command
    {
        private SelectPoint selectPoint;
        /// <summary>
        /// Copy of the most recent second point; SetPanelData reads its viewport to work out an
        /// automatic scale.
        /// </summary>
        private SelectedPoint cmdSelectedPoint;
        private MeasureCreatePanelTextFormat panelFormat;
        private Measure2PointsCreatePanel panelType;
        private MeasureCreatePanelStyle panelStyle;
        /// <summary>
        /// Start point of the dimension being built; it is meaningful only while setBasePoint is
        /// true.
        /// </summary>
        private SelectedPoint basePoint;
        private bool setBasePoint;
        /// <summary>
        /// Preview entity being built for the current point pair; it is cleared after each commit
        /// so the next move creates a new Measure.
        /// </summary>
        private Measure entity;
        /// <summary>
        /// Previously committed dimension in continuous mode, used to link neighbouring parallel
        /// dimensions; it is reset whenever the chain is broken.
        /// </summary>
        private Measure lastEntity;
        private string spuitKey;
        private DesignSubPanelMeasure designSubPanelMeasure = null;

        public Measure2PointsCreate() : base()
        {
        }

        /// <summary>
        /// Clears any incoming selection and builds the panels. panelStyle receives panelFormat, so
        /// the format panel has to exist first. The text color comes from the stored parameter,
        /// with 0 as its default.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();

            this.panelFormat = new MeasureCreatePanelTextFormat(this);
            this.panelFormat.VisibleWHCheck = true;

            this.panelType = new Measure2PointsCreatePanel();

            this.panelStyle = new MeasureCreatePanelStyle(this.panelFormat, this);

            this.AddLayerPanel(LayerPanelValueType.Measure, "寸法線");

            this.designSubPanelMeasure = new DesignSubPanelMeasure();
            this.designSubPanelMeasure.TextColors = this.Colors;
            this.designSubPanelMeasure.TextColor = Parameters.GetInt16(
                "MeasureCreate.TextColor", 0);

            this.AddDesignPanel(
            null,
            this.designSubPanelMeasure,
            DesignPanelValueType.TextColor, true, true, true, false, true);

            // Panels are added in this order: continuous option, text format, style.
            this.AddPanel(this.panelType, 20);
            this.AddPanel(this.panelFormat, 20);
            this.AddPanel(this.panelStyle, 20);

            this.panelFormat.TextSettingSpuitClicked += new System.EventHandler(this.OnTextSettingSpuitClicked);
            this.panelFormat.StyleDialogBeforeCreate += new System.EventHandler(this.OnStyleDialogBeforeCreate);

            this.selectPoint = new SelectPoint();
            this.selectPoint.Panel.SetParameterKey(
                "Cmd.General.MeasureCreate", false, true, 10, 10, "90.0");
            // Gives link points priority when the selection tool searches for snap points.
            this.selectPoint.PriorityPointType = SelectSearchPointItem.PriorityPointTypes.Link;
            return true;
        }

        public override void OnStart()
        {
            this.SelectItem = this.selectPoint;

            // A design color of 0 makes the measure sub-panel show the layer color instead.
            if (this.DesignPanel.Color == 0)
            {
                this.designSubPanelMeasure.EntityColor = this.DesignPanel.LayerColor;
            }
            else
            {
                this.designSubPanelMeasure.EntityColor = this.DesignPanel.Color;
            }

            this.SetOperationMessage();
        }

        public override void OnEnd()
        {
            this.selectPoint.Clear();
        }

        public override void OnModeChanged()
        {
            this.panelFormat.OnModeChanged();

            // A mode change drops every pick and any half-built dimension, so the command returns
            // to waiting for a start point.
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            this.setBasePoint = false;
            this.lastEntity = null;

            if (this.entity != null)
            {
                CancelUpdateEntities();
                this.entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// In continuous mode, Enter with a start point held drops the chain and starts a new one
        /// without leaving the command; without a start point it ends the command. In single mode,
        /// Enter ends the command only when no start point is held, and otherwise does nothing.
        /// </summary>
        public override void OnEnter()
        {
            if (this.panelType.Continuous)
            {
                if (this.setBasePoint)
                {
                    CancelUpdateEntities();
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    this.setBasePoint = false;
                    this.entity = null;
                    this.lastEntity = null;
                    Invalidate();
                    this.SetOperationMessage();

                }
                else
                {
                    base.CommandEnd();
                }

            }
            else
            {
                if (!this.setBasePoint)
                {
                    base.CommandEnd();
                }
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // For example, a held start point with continuous off disables Enter, which matches
            // OnEnter doing nothing in that case.
            status.Enabled = (!this.setBasePoint || this.panelType.Continuous);
        }

        /// <summary>
        /// Discards the preview. If anything has been flushed, the last committed step is undone
        /// and a new start point is awaited; otherwise the command ends and asks for reselection.
        /// </summary>
        public override void OnBack()
        {
            CancelUpdateEntities();
            this.entity = null;
            // Cleared so that a continuous chain does not link to a dimension that is about to be
            // undone.
            this.lastEntity = null;

            if (FlushCount > 0)
            {
                this.selectPoint.SetBasePoint();
                this.setBasePoint = false;
                base.Undo();
            }
            else
            {
                ReSelectOnEnd = true;
                base.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// The context form gets fresh panel copies initialised from the live panels rather than
        /// the live panels themselves.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel controlSet = new ContextPanel();

            Measure2PointsCreatePanel type = new Measure2PointsCreatePanel();
            type.InitContextPanel(this.panelType);
            controlSet.AddControl(type);

            controlSet.AddSeparator();

            MeasureCreateContext measure = new MeasureCreateContext(this);
            measure.InitContextPanel(this.panelFormat, this.panelStyle);

            // Sizes the format and style context panel for this two-point command.
            measure.ResizeToNoSumMeasure();

            controlSet.AddControl(measure);

            contextForm.Panel = controlSet;
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The preview is rebuilt on every move, but only once a start point is held; SetEntity
            // reuses the existing preview entity.
            if (this.setBasePoint)
            {
                SetEntity(this.basePoint, tempItem);
                AddLinkEntity(this.basePoint, tempItem);
                Invalidate();
            }
        }

        public override void OnLeavePoint()
        {
            // Removes the preview when the cursor leaves, so nothing stale is drawn.
            if (this.entity != null)
            {
                this.CancelUpdateEntities();
                this.entity = null;
                Invalidate();
            }
        }

        public override void OnSelectChangedPoint()
        {
            if (this.setBasePoint)
            {
                // The newest pick is the end point of the dimension to commit.
                if (selectPoint.Count > 0)
                {
                    SelectedPoint sp = selectPoint[selectPoint.Count - 1];

                    SetEntity(basePoint, sp);

                    // A failed check, such as two picks on the same spot giving zero length,
                    // discards the pending update instead of flushing it.
                    if (CheckEntity() == true)
                    {
                        AddLinkEntity(this.basePoint, sp);

                        // Links are made only between parallel successive dimensions, so that a
                        // run along one direction forms a connected chain.
                        if (this.panelType.Continuous == true && this.lastEntity != null)
                        {
                            Point e1Vec = this.entity.Vector;
                            Point e0Vec = this.lastEntity.Vector;
                            if (e0Vec.IsParallel(e1Vec) == true)
                            {
                                this.lastEntity.AddLink_NeighborMeasure1(
                                    this.entity, "MeasurePoint0");
                                this.entity.AddLink_NeighborMeasure0(
                                    this.lastEntity, "MeasurePoint1");
                            }
                        }
                        // Runs for every committed dimension, whether or not neighbour links were
                        // added just before.
                        entity.UpdateNeighborLink();

                        Invalidate();
                        // Commits the dimension as its own step, which is what OnBack later counts
                        // through FlushCount.
                        FlushUpdateEntities();

                        if (this.panelType.Continuous)
                        {
                            this.lastEntity = entity;
                        }
                    }
                    else
                    {
                        CancelUpdateEntities();
                    }
                }
                else if (this.entity != null)
                {
                    CancelUpdateEntities();
                }
            }

            // In continuous mode the last pick always becomes the next start point, and an empty
            // pick list returns to waiting for a start point.
            if (this.panelType.Continuous)
            {
                if (this.selectPoint.Count > 0)
                {
                    this.setBasePoint = true;
                    SelectedPoint sp = this.selectPoint[this.selectPoint.Count - 1];
                    this.basePoint = sp;
                    this.selectPoint.SetBasePoint(sp.Point);
                }
                else if (this.selectPoint.Count == 0)
                {
                    this.setBasePoint = false;
                    this.selectPoint.SetBasePoint();
                }

                // Keeps only the newest pick: with two picks, the one at index 0 is removed,
                // leaving the current base point alone in the list.
                if (this.selectPoint.Count > 1)
                {
                    this.selectPoint.Items.RemoveAt(this.selectPoint.Count - 2);
                }
            }
            else
            {
                // In single mode the first pick sets the start point. The second pick, made while
                // a base point is held, falls to the else branch, which clears everything so the
                // next pick starts a new dimension.
                if (selectPoint.Count == 1 && this.setBasePoint == false)
                {
                    this.setBasePoint = true;
                    SelectedPoint sp = selectPoint[0];
                    this.basePoint = sp;
                    selectPoint.SetBasePoint(sp.Point);
                }
                else
                {
                    this.setBasePoint = false;
                    this.selectPoint.SetBasePoint();

                    selectPoint.Clear();
                }
            }
            // Detaches the committed or rejected entity so the next OnMovePoint creates a new one
            // rather than editing it.
            this.entity = null;

            SetOperationMessage();
        }

        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // The dropper accepts only linear or angle dimensions as a source.
            if ((entity is Measure) ||
               (entity is AngleMeasure))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// For the TextSetting key, copies font settings and then style settings from the picked
        /// dimension. Each setting object is read from the panel, changed, and assigned back to the
        /// panel property. For an AngleMeasure, ShowZero and ShowComma are not copied and keep
        /// their current panel values.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if (key == "TextSetting")
            {
                Measure measure = entity as Measure;
                if (measure != null)
                {
                    TextFormatSetting format = this.panelFormat.Format;
                    format.FamilyName = measure.FontName;
                    format.TextSize = measure.FontSize;
                    format.Magnification = measure.FontRatio;
                    format.Bold = measure.Bold;
                    format.Italic = measure.Italic;
                    format.Space = measure.CharVacancy;
                    format.TopBottomMargin = measure.VerticalMargin;
                    this.panelFormat.Format = format;

                    this.panelFormat.Background = measure.Background;
                    this.panelFormat.StandardScale = measure.StandardScale;
                    this.panelFormat.Billboard = measure.Billboard;
                }
                else
                {
                    AngleMeasure angleMeasure = entity as AngleMeasure;
                    if (angleMeasure != null)
                    {
                        TextFormatSetting format = this.panelFormat.Format;
                        format.FamilyName = angleMeasure.FontName;
                        format.TextSize = angleMeasure.FontSize;
                        format.Magnification = angleMeasure.FontRatio;
                        format.Bold = angleMeasure.Bold;
                        format.Italic = angleMeasure.Italic;
                        format.Space = angleMeasure.CharVacancy;
                        format.TopBottomMargin = angleMeasure.VerticalMargin;
                        this.panelFormat.Format = format;

                        this.panelFormat.Background = angleMeasure.Background;
                        this.panelFormat.StandardScale = angleMeasure.StandardScale;
                        this.panelFormat.Billboard = angleMeasure.Billboard;
                    }
                }
                if (measure != null)
                {
                    MeasureStyleSetting style = this.panelStyle.Style;
                    style.ArrowType1 = ((EdgeMark.Type)measure.ArrowTypeS).ToString();
                    style.ArrowType2 = ((EdgeMark.Type)measure.ArrowTypeE).ToString();
                    style.ArrowLength = Calc.Round(measure.ArrowL);
                    style.ArrowWidth = Calc.Round(measure.ArrowW);
                    style.ArrowDiameter = Calc.Round(measure.ArrowD);
                    style.DigitNumber = measure.DigitNumber;
                    style.ShowZero = measure.TextShowZero;
                    // The entity stores a comma-off flag, so it is inverted into the style's
                    // show-comma option.
                    style.ShowComma = (!measure.TextCommaOff);
                    style.Offset = measure.Offset;
                    style.Gap = measure.Gap;
                    this.panelStyle.Style = style;
                    this.panelFormat.MeasureStyle = style;
                }
                else
                {
                    AngleMeasure angleMeasure = entity as AngleMeasure;
                    if (angleMeasure != null)
                    {
                        MeasureStyleSetting style = this.panelStyle.Style;
                        style.ArrowType1 = ((EdgeMark.Type)angleMeasure.ArrowTypeS).ToString();
                        style.ArrowType2 = ((EdgeMark.Type)angleMeasure.ArrowTypeE).ToString();
                        style.ArrowLength = Calc.Round(angleMeasure.ArrowL);
                        style.ArrowWidth = Calc.Round(angleMeasure.ArrowW);
                        style.ArrowDiameter = Calc.Round(angleMeasure.ArrowD);
                        style.DigitNumber = angleMeasure.DigitNumber;
                        style.Offset = angleMeasure.Offset;
                        style.Gap = angleMeasure.Gap;
                        this.panelStyle.Style = style;
                        this.panelFormat.MeasureStyle = style;
                    }
                }
            }

            // The dropper button is unchecked after any pick, whatever the key or entity type.
            this.panelFormat.TextSettingSpuitChecked = false;
        }

        public override void OnCancelSpuitEntity(string key)
        {
            this.panelFormat.TextSettingSpuitChecked = false;
        }

        public override void OnOptionSettingsChanged()
        {
            MeasureCreatePanelStyle mps = this.panelStyle;
            // The style panel exists only after OnInitialize, hence the null check.
            if (mps != null)
            {
                mps.OnOptionSettingsChanged();
            }
        }

        /// <summary>
        /// Fills the preview entity from the two points and the current panel values. For a=(0,0,0)
        /// and b=(3,4,0), the center is (1.5,2,0), the length 5 and the vector (0.6,0.8,0).
        /// </summary>
        private void SetEntity(SelectedPoint p1, SelectedPoint p2)
        {
            if (p2 != null)
            {
                SelectedPoint selectedPoint = new SelectedPoint();
                // Remembers a copy of the end point for the automatic scale in SetPanelData.
                this.cmdSelectedPoint = selectedPoint;
                selectedPoint.Copy(p2);
            }
            if (this.entity == null)
            {
                this.entity = (Measure)this.CreateEntity(typeof(Measure));
            }
            this.entity.HideDrag0 = true;
            this.entity.HideDrag1 = true;
            this.entity.SetCommonMode(p2.Layout, p2.Viewport, this.DesignPanel.ModelMode);
            Point a = p1.Point;
            Point b = p2.Point;
            this.entity.Normal = p2.Normal;
            this.entity.LayerID = this.GetLayerID();
            this.entity.PenColor = this.DesignPanel.Color;
            this.entity.PenWidth = this.DesignPanel.Width;
            this.entity.PenPattern = this.DesignPanel.Pattern;
            Point center = Math.Line.Lerp(a, b, 0.5);
            this.entity.Center = center;
            this.entity.Length = b.Distance(a);
            this.entity.Vector = (b - a).UnitVector();

            Point n0 = this.entity.Normal;
            Point vec = this.entity.Vector;
            // A normal parallel to the dimension direction cannot define the plane the dimension
            // lies in, so the normal is replaced with the end point's vector.
            if (vec.IsParallel(n0))
            {
                this.entity.Normal = p2.Vector;
            }
            this.SetPanelData();
        }

        private void SetOperationMessage()
        {
            // The message tells the user which of the two points is being asked for next.
            if (this.setBasePoint)
            {
                this.OperationMessage =
                    "Specify end point of dimension." +
                    "  Make revision of angle of dimension by coordinate revision (Ctrl key) of ribbon [specify coordinates], and keep on pushing Shift key to fix temporarily";
            }
            else
            {
                this.OperationMessage = "Specify start point of dimension";
            }
        }

        /// <summary>
        /// Copies panel settings into the entity and returns false if the entity or a settings
        /// object is missing. Callers here ignore the return value.
        /// </summary>
        private bool SetPanelData()
        {
            if (this.entity == null)
            {
                return false;
            }
            // A negative panel scale means automatic: the scale is the reciprocal of the picked
            // viewport's scale, then of the drawing surface's scale, and 1 if both are missing or
            // zero. For example, a TransformScale of 0.01 gives 100.
            if (this.panelFormat.StandardScale < 0.0)
            {
                if (this.cmdSelectedPoint != null && this.cmdSelectedPoint.Viewport != null &&
                    this.cmdSelectedPoint.Viewport.TransformScale != 0.0)
                {
                    this.entity.StandardScale = 1.0 / this.cmdSelectedPoint.Viewport.TransformScale;
                }
                else if (this.entity.OwnerDrawingSurface != null &&
                    this.entity.OwnerDrawingSurface.TransformScale != 0.0)
                {
                    this.entity.StandardScale = 1.0 / this.entity.OwnerDrawingSurface.TransformScale;
                }
                else
                {
                    this.entity.StandardScale = 1.0;
                }
            }
            else
            {
                this.entity.StandardScale = this.panelFormat.StandardScale;
            }
            this.entity.Background = this.panelFormat.Background;
            TextFormatSetting format = this.panelFormat.Format;
            if (format == null)
            {
                return false;
            }
            this.entity.FontSize = format.TextSize;
            this.entity.FontRatio = format.Magnification;
            this.entity.FontName = format.FamilyName;
            this.entity.Bold = format.Bold;
            this.entity.Italic = format.Italic;
            this.entity.TextColor = this.designSubPanelMeasure.TextColor;
            this.entity.VerticalMargin = format.TopBottomMargin;
            this.entity.CharVacancy = format.Space;

            MeasureStyleSetting style = this.panelStyle.Style;
            if (style == null)
            {
                return false;
            }
            this.entity.ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>(style.ArrowType1);
            this.entity.ArrowTypeE = StringConvert.ToEnum<EdgeMark.Type>(style.ArrowType2);

            this.entity.ArrowL = (float)style.ArrowLength;
            this.entity.ArrowW = (float)style.ArrowWidth;
            this.entity.ArrowD = (float)style.ArrowDiameter;
            // New dimensions always start with zero gap and offset, whatever the style panel
            // holds.
            this.entity.Gap = 0.0;
            this.entity.Offset = 0.0;
            this.entity.DigitNumber = style.DigitNumber;
            this.entity.TextShowZero = style.ShowZero;
            this.entity.TextCommaOff = (!style.ShowComma);
            // ビルボードの設定
            this.entity.Billboard = this.panelFormat.Billboard;

            // The panel's base position says where the text sits relative to the line, so the
            // anchor is inverted: text above the line is aligned by its bottom edge.
            switch (this.panelFormat.MeasureStyle.BasePosition)
            {
                case MeasureStyleSetting.Alignment.Top:
                    this.entity.TextAlignment = Drawing.Text.Alignment.Bottom;
                    break;
                case MeasureStyleSetting.Alignment.Center:
                    this.entity.TextAlignment = Drawing.Text.Alignment.Center;
                    break;
                case MeasureStyleSetting.Alignment.Bottom:
                default:
                    this.entity.TextAlignment = Drawing.Text.Alignment.Top;
                    break;

            }
            return true;
        }

        /// <summary>
        /// Rejects a missing entity or a near-zero length without a message. Other parameter errors
        /// are shown to the user before returning false.
        /// </summary>
        private bool CheckEntity()
        {
            if (this.entity == null)
            {
                return false;
            }
            if (Calc.IsNearZero(this.entity.Length) == true)
            {
                return false;
            }
            
            StringCollection strings = new StringCollection();
            if (this.entity.CheckParameters(strings) == false)
            {
                Message.Error(strings);
                return false;
            }
            return true;
        }

        private void AddLinkEntity(SelectedPoint p1, SelectedPoint p2)
        {
            if (this.entity != null)
            {
                // The start point links to the picked entity's property only if linking is on and
                // both the entity and the property name are present; otherwise any start link is
                // cleared.
                if (this.panelStyle.LinkEntity == true && p1.Entity != null &&
                    string.IsNullOrEmpty(p1.PropertyName) == false)
                {
                    this.entity.AddLink_DragPoint0(p1.Entity, p1.PropertyName);
                }
                else
                {
                    this.entity.AddLink_DragPoint0(null, null);
                }
                if (this.panelStyle.LinkEntity == true && p2.Entity != null &&
                    string.IsNullOrEmpty(p2.PropertyName) == false)
                {
                    this.entity.AddLink_DragPoint1(p2.Entity, p2.PropertyName);
                }
                // When both a direct entity and a search entity are present, the search link is
                // applied second and replaces the direct one. The end link is cleared only when
                // neither is usable.
                if (this.panelStyle.LinkEntity == true && p2.SearchEntity != null &&
                    string.IsNullOrEmpty(p2.SearchPropertyName) == false)
                {
                    this.entity.AddLink_DragPoint1(p2.SearchEntity, p2.SearchPropertyName);
                }
                else if (this.panelStyle.LinkEntity != true || p2.Entity == null ||
                    string.IsNullOrEmpty(p2.PropertyName) == true)
                {
                    this.entity.AddLink_DragPoint1(null, null);
                }
                // The WH settings are taken from the format panel only when linking is on;
                // otherwise WH mode is switched off.
                if (this.panelStyle.LinkEntity == true)
                {
                    this.entity.WordwrapInWH = this.panelFormat.WordwrapInWH;
                    this.entity.LineVacancyInWH = this.panelFormat.LineVacancyInWH;
                    this.entity.BasePositionInWHWordwrap = this.panelFormat.BasePositionWH;
                    if (this.panelFormat.WHChecked == true)
                    {
                        this.entity.WHMode = true;
                        this.entity.UpdateWHInformation();
                    }
                    else
                    {
                        this.entity.WHMode = false;
                    }
                }
                else
                {
                    this.entity.WHMode = false;
                }
            }
        }

        private void OnTextSettingSpuitClicked(object sender, System.EventArgs e)
        {
            // A second click while the same dropper is active cancels it; otherwise the click
            // starts picking a source dimension and checks the button.
            this.spuitKey = "TextSetting";
            if (IsSpuiting() && this.spuitKey == this.GetSpuitKey())
            {
                CancelSpuit();
                this.panelFormat.TextSettingSpuitChecked = false;
            }
            else
            {
                StartSpuit(this.spuitKey,
        "Choose a dimension referring to a format, a style",
                 "Dropper");

                this.panelFormat.TextSettingSpuitChecked = true;
            }
        }

        private void OnStyleDialogBeforeCreate(object sender, System.EventArgs e)
        {
            // Tells the format panel whether the command is in paper mode before the style dialog
            // is created.
            bool paperMode = (this.SelectDrawingMode ==
                DrawingMode.Paper);

            // 寸法書式パネルの図面モードと用紙モードをセット
            this.panelFormat.PaperMode = paperMode;
        }
    }
}
