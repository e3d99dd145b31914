/*
 * Splits selected electrical wires at a picked point, and provides a small options panel that
 * mirrors a DivideBranchPanel's branch/connector choice and its two flags. The panel copies the
 * ribbon panel's values when it is built and writes each later change back through its
 * CheckedChanged handlers. The command shares one SelectEntity and one SelectPoint across two
 * phases. First wires are chosen, or taken from a preselection, which is recorded as ObjectStart.
 * Enter then switches to point picking. Pointer moves divide as a preview with a cross marker, and
 * a confirmed pick divides again and then calls FlushUpdateEntities.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
namespace ValleLia.Commands.Electric
{
    public class DivideBranchContextPanel : UserControl
    {
        ValleLia.Forms.Controls.FlatRadioButton branchRadioButton;
        ValleLia.Forms.Controls.FlatRadioButton connectorRadioButton;
        System.Windows.Forms.CheckBox straddleEndOfUseCheckBox;
        System.Windows.Forms.CheckBox reverseCheckBox;
        System.ComponentModel.Container components;
        /// <summary>
        /// Ribbon panel whose option values this control mirrors and writes back to from every
        /// CheckedChanged handler.
        /// </summary>
        DivideBranchPanel ribbonPanel;

        public DivideBranchContextPanel(DivideBranchPanel panel)
        {
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                // Must be assigned before the three property sets below, because each set can
                // raise a CheckedChanged handler that dereferences ribbonPanel.
                this.ribbonPanel = panel;
                this.IsConnectorMode = panel.IsConnectorMode;
                this.IsReverse = panel.IsReverse;
                this.IsStraddleEndOfUse = panel.IsStraddleEndOfUse;
                // Needed explicitly: the radio handlers only run when a value changes, so in the
                // default branch mode no event would set the check boxes' Enabled state.
                this.SetControlEnabled();
                this.Text = "Method";
            }
            catch
            {
                // Releases the partly built control before rethrowing, so a failed construction
                // does not leave it undisposed.
                Dispose();
                throw;
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DivideBranchContextPanel));
            this.branchRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
            this.connectorRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
            this.straddleEndOfUseCheckBox = new System.Windows.Forms.CheckBox();
            this.reverseCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // branchRadioButton
            // 
            resources.ApplyResources(this.branchRadioButton, "branchRadioButton");
            this.branchRadioButton.ButtonImageKey = "Cmd.Electric.DivideBranch.Branch";
            this.branchRadioButton.Checked = true;
            this.branchRadioButton.LargeImage = true;
            this.branchRadioButton.Name = "branchRadioButton";
            this.branchRadioButton.ShowImage = true;
            this.branchRadioButton.TabStop = true;
            this.branchRadioButton.Vertical = true;
            this.branchRadioButton.CheckedChanged += new System.EventHandler(this.BranchRadioButton_CheckedChanged);
            // 
            // connectorRadioButton
            // 
            resources.ApplyResources(this.connectorRadioButton, "connectorRadioButton");
            this.connectorRadioButton.ButtonImageKey = "Cmd.Electric.DivideBranch.Connector";
            this.connectorRadioButton.LargeImage = true;
            this.connectorRadioButton.Name = "connectorRadioButton";
            this.connectorRadioButton.ShowImage = true;
            this.connectorRadioButton.Vertical = true;
            this.connectorRadioButton.CheckedChanged += new System.EventHandler(this.ConnectorRadioButton_CheckedChanged);
            // 
            // straddleEndOfUseCheckBox
            // 
            resources.ApplyResources(this.straddleEndOfUseCheckBox, "straddleEndOfUseCheckBox");
            this.straddleEndOfUseCheckBox.Name = "straddleEndOfUseCheckBox";
            this.straddleEndOfUseCheckBox.UseVisualStyleBackColor = true;
            this.straddleEndOfUseCheckBox.CheckedChanged += new System.EventHandler(this.StraddleEndOfUseCheckBox_CheckedChanged);
            // 
            // reverseCheckBox
            // 
            resources.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
            this.reverseCheckBox.Name = "reverseCheckBox";
            this.reverseCheckBox.UseVisualStyleBackColor = true;
            this.reverseCheckBox.CheckedChanged += new System.EventHandler(this.ReverseCheckBox_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.straddleEndOfUseCheckBox);
            this.Controls.Add(this.reverseCheckBox);
            this.Controls.Add(this.branchRadioButton);
            this.Controls.Add(this.connectorRadioButton);
            this.Name = "DivideBranchContextPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// True when the connector radio button is checked; the setter writes both buttons so that
        /// exactly one reflects the chosen mode.
        /// </summary>
        public Boolean IsConnectorMode
        {
            get
            {
                Boolean v = connectorRadioButton.Checked;
                GC.KeepAlive(this);
                return v;
            }
            set
            {
                this.connectorRadioButton.Checked = value;
                // Each of these two assignments can raise a CheckedChanged handler. The handlers
                // read connectorRadioButton.Checked, which is already set, so ribbonPanel receives
                // the new mode.
                this.branchRadioButton.Checked = !value;
                GC.KeepAlive(this);
            }
        }

        public Boolean IsReverse
        {
            get
            {
                Boolean v = this.reverseCheckBox.Checked;
                GC.KeepAlive(this);
                return v;
            }
            set
            {
                this.reverseCheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public Boolean IsStraddleEndOfUse
        {
            get
            {
                Boolean v = this.straddleEndOfUseCheckBox.Checked;
                GC.KeepAlive(this);
                return v;
            }
            set
            {
                this.straddleEndOfUseCheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reverse and straddle options apply only in branch mode; switching to connector mode
        /// disables both while keeping their checked values.
        /// </summary>
        private void SetControlEnabled()
        {
            this.reverseCheckBox.Enabled = this.branchRadioButton.Checked;
            this.straddleEndOfUseCheckBox.Enabled = this.branchRadioButton.Checked;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Both radio handlers push the same derived value, so whichever button fires first,
        /// ribbonPanel ends with the connector button's state.
        /// </summary>
        private void ConnectorRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ribbonPanel.IsConnectorMode = this.IsConnectorMode;
            this.SetControlEnabled();
        }

        private void BranchRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ribbonPanel.IsConnectorMode = this.IsConnectorMode;
            this.SetControlEnabled();
        }

        private void ReverseCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ribbonPanel.IsReverse = this.IsReverse;
            GC.KeepAlive(this);
        }

        private void StraddleEndOfUseCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ribbonPanel.IsStraddleEndOfUse = this.IsStraddleEndOfUse;
            GC.KeepAlive(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
    /// <summary>
    /// Command with two phases. Wires are selected in the first phase; in the second, a point is
    /// picked and each selected wire is divided where the point projects onto it.
    /// </summary>
    public class DivideOnePoint : ValleLia.Commands.Command
    {
        /// <summary>
        /// Shared wire selection; it stays the active SelectItem until Enter moves the command to
        /// point picking.
        /// </summary>
        SelectEntity selectEntity;
        DbEntities entities;
        SelectPoint selectPoint;
        /// <summary>
        /// Preview group holding only rubberPoint; it is hidden before every new preview and shown
        /// again by SetRubberPoint.
        /// </summary>
        ValleLia.Drawing.RubberOfPrimitive rubberItem;
        ValleLia.Primitives.Point rubberPoint;
        public DivideOnePoint()
        {
            this.EnabledUpdateAutoWiringHiddenLine = true;
            this.EnabledUpdateAutoWiringHiddenLineInEdit = true;
        }
        /// <summary>
        /// The command is enabled when nothing is selected, so wires can be chosen afterwards, or
        /// when at least one selected entity is exactly an ElectricWire. A non-empty selection
        /// without any wire disables it.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (CheckEntity(selectEntity[i].Entity))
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
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records a preselection; it later decides whether a pick ends the
            // command, whether Back ends it, and whether OnEnd clears the selection.
            bool objectStart = selectEntity.Count > 0;
            this.ObjectStart = objectStart;
            this.selectEntity = selectEntity;
            this.selectPoint = new SelectPoint();
            this.rubberItem = new ValleLia.Drawing.RubberOfPrimitive();
            Color rubberColor = ValleLia.Application.SystemColors.Rubber;
            rubberItem.SetFixColor(rubberColor);
            this.rubberPoint = new ValleLia.Primitives.Point();
            this.rubberPoint.PenColor = 7;
            this.rubberPoint.PenPattern = 1;
            this.rubberPoint.PenWidth = 1;
            // The pen values are fixed numbers; the cross mark is the only shape drawn in the
            // preview.
            this.rubberPoint.Type = ValleLia.Drawing.PointMark.Type.Cross;
            rubberItem.Add(this.rubberPoint);
            GC.KeepAlive(this);
            return true;
        }
        public override void OnStart()
        {
            AddRubberItem(rubberItem);
            this.OperationMessage = "Choose electrical wire to divide, and choose \"decision\" (Enter) of clicking right button";
            this.SelectItem = this.selectEntity;
        }
        public override void OnEnd()
        {
            // Only a selection the command built itself is cleared, so a preselection survives the
            // command.
            if (!ObjectStart)
            {
                this.selectEntity.Clear();
            }
            this.rubberItem.Visible = false;
            // Discards any pending preview division that is still outstanding when the command
            // ends.
            this.CancelUpdateEntities();
        }
        public override void OnModeChanged()
        {
            this.selectEntity.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Enter acts only in the wire phase. With wires selected it moves to point picking, using
        /// AutoWiring snapping in schematic mode and Vertical otherwise. With no wires selected it
        /// ends the command, unless the command was preselected and nothing has been flushed yet.
        /// </summary>
        public override void OnEnter()
        {
            SelectEntity selectEntity = this.selectEntity;
            if (this.SelectItem == selectEntity)
            {
                if (selectEntity.Count > 0)
                {
                    this.entities = this.selectEntity.GetEntities();
                    if (this.DrawingMode == DrawingMode.Schematic)
                    {
                        this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.AutoWiring;
                    }
                    else
                    {
                        this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Vertical;
                    }
                    this.OperationMessage = "Specify position to divide";
                    this.SelectItem = this.selectPoint;
                }
                else if (!this.ObjectStart || this.FlushCount > 0)
                {
                    CommandEnd();
                }
            }
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            SelectEntity selectEntity = this.selectEntity;
            status.Enabled = this.SelectItem == selectEntity;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// In the point phase, a preselected command ends with ReSelectOnEnd, and otherwise returns
        /// to wire selection. In the wire phase it undoes the last flushed division, or ends the
        /// command if nothing has been flushed.
        /// </summary>
        public override void OnBack()
        {
            SelectPoint selectPoint = this.selectPoint;
            if (this.SelectItem == selectPoint)
            {
                if (ObjectStart)
                {
                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
                else
                {
                    this.SelectItem = this.selectEntity;
                    this.rubberItem.Visible = false;
                    this.OperationMessage = "Choose electrical wire to divide, and choose \"decision\" (Enter) of clicking right button";
                }
            }
            else if (this.FlushCount > 0)
            {
                Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        public override Boolean OnSelectingEntity(DbEntity entity)
        {
            bool result = CheckEntity(entity);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Preview path: the previous preview is hidden and CancelUpdateEntities is called before
        /// DisplayOrDivide runs with doDivide false.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            this.rubberItem.Visible = false;
            this.CancelUpdateEntities();
            DisplayOrDivide(tempItem, false);
        }
        public override void OnLeavePoint()
        {
            this.rubberItem.Visible = false;
            this.CancelUpdateEntities();
        }
        /// <summary>
        /// Only the most recent picked point is used. After a successful divide, SelectItem is set
        /// to null before FlushUpdateEntities runs, and then the command goes back to wire
        /// selection.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (this.selectPoint.Count >= 1)
            {
                this.rubberItem.Visible = false;
                this.CancelUpdateEntities();
                int lastIndex = this.selectPoint.Count - 1;
                if (DisplayOrDivide(this.selectPoint[lastIndex], true))
                {
                    this.selectPoint.Clear();
                    this.SelectItem = null;
                    this.FlushUpdateEntities();
                    this.OperationMessage = "Choose electrical wire to divide, and choose \"decision\" (Enter) of clicking right button";
                    this.selectEntity.Clear();
                    this.SelectItem = this.selectEntity;
                }
                // A preselected command ends after one pick, whether or not the divide succeeded.
                if (ObjectStart)
                {
                    CommandEnd();
                }
            }
        }
        /// <summary>
        /// Tries every selected ElectricWire and returns true only when doDivide is set and at
        /// least one wire accepted the point. Example: three wires that fail, succeed and fail give
        /// false, true, true, so the method returns true.
        /// </summary>
        public Boolean DisplayOrDivide(SelectedPoint p, Boolean doDivide)
        {
            bool result = false;
            int i;
            int count = this.selectEntity.Count;
            for (i = 0; i < count; i++)
            {
                Type ty = this.selectEntity[i].Entity.GetType();
                if (ty == typeof(ElectricWire))
                {
                    // The wire call comes before the || so every wire is still processed after an
                    // earlier success; entries of other types leave result unchanged.
                    if (DealWithWireOfFreeType(p, this.selectEntity[i], doDivide)
                        || result == true)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            if (doDivide && result)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Projects the picked point onto the wire to get a distance along it. It returns false
        /// without dividing when the projection fails.
        /// </summary>
        public Boolean DealWithWireOfFreeType(SelectedPoint p, SelectedEntity selectEntity, Boolean doDivide)
        {
            ElectricWire w = selectEntity.Entity as ElectricWire;
            double distance = 0;
            if (!w.GetPointsProjectInterpolater(p.Viewport, p.Point
                , true, ref distance, true))
            {
                GC.KeepAlive(this);
                return false;
            }
            ValleLia.Math.Point dp;
            // Only the preview path computes the interpolated point at that distance and moves the
            // cross marker there.
            if (!doDivide)
            {
                int index = 0;
                ValleLia.Math.Point lerpPoint = default(ValleLia.Math.Point);
                dp = w.PointsLerp(p.Viewport, distance, true, ref lerpPoint, ref index);
                SetRubberPoint(p, dp);
            }
            // Divide runs in both modes. On the preview path, CancelUpdateEntities is called
            // before the next DisplayOrDivide, in OnLeavePoint and in OnEnd.
            w.Divide(distance, false, true);
            return true;
        }
        /// <summary>
        /// Converts the point with the viewport's PointToPaper when the pick came through a
        /// viewport, and uses it unchanged otherwise. It then shows the marker on the pick's
        /// layout.
        /// </summary>
        public void SetRubberPoint(SelectedPoint p, ValleLia.Math.Point dp)
        {
            if (p.Viewport != null)
            {
                ValleLia.Math.Point pp = p.Viewport.PointToPaper(dp);
                this.rubberPoint.Location = pp;
            }
            else
            {
                this.rubberPoint.Location = dp;
            }
            this.rubberItem.LayoutID = p.Layout.ID;
            this.rubberItem.Visible = true;
        }
        /// <summary>
        /// Compares the exact runtime type, so subclasses of ElectricWire are rejected, as is null.
        /// </summary>
        static Boolean CheckEntity(DbEntity entity)
        {
            if (entity == null)
            {
                return false;
            }
            Type ty = entity.GetType();
            if (ty == typeof(ElectricWire))
            {
                return true;
            }
            return false;
        }
    }
}
