/*
 * Changes one named parameter on every selected entity that implements IMachineParamChange, driven
 * by a drag along an axis that starts at a base point. OnInitialize reads the parameter name, base
 * point, axis vector, layout ID and viewport ID from args and places a tracker at the base point.
 * OnStart then makes the axis selector active. Each move re-applies the parameter as a preview,
 * and a final pick commits it and ends the command. Clicking the tracker switches to point
 * selection to choose a new base point. Picking exactly one point rebuilds the axis there and
 * returns to dragging.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    public class MachineParamChange : Command
    {
        /// <summary>
        /// Active while the value is being dragged along the axis; it is rebuilt by SetAxis
        /// whenever the base point changes.
        /// </summary>
        private SelectVectorOnAxis selectVectorOnAxis;
        private SelectEntity selectEntity;
        /// <summary>
        /// Active only after the tracker is clicked; its single picked point becomes the new base
        /// point.
        /// </summary>
        private SelectPoint selectPoint;

        private Tracker basePointTracker;

        /// <summary>
        /// Selection captured at initialization; every preview and the final commit apply to these
        /// same entities.
        /// </summary>
        private DbEntities entities;

        private string name;
        /// <summary>
        /// Axis origin: starts as the point parsed from args[3] and is replaced by each newly
        /// picked point.
        /// </summary>
        private Point basePoint;
        private Point basePoint_Edge;
        private Point basePoint_Center;
        private Point vector;
        /// <summary>
        /// Added to the dragged value in Modify; it stays 0.0 here, so a drag value of 120 sends
        /// 120.
        /// </summary>
        private double baseValue;

        private bool enableIsCenter;

        private bool backupBasePointIsCenter;

        private static bool StaticIsCenter = false;

        private bool canMiddleMode = false;

        public MachineParamChange()
        {
            EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoEnvelopeInEdit = true;
        }

        /// <summary>
        /// Needs a non-empty selection, at least seven args and args[1] equal to "TrackerInfo",
        /// otherwise returns false; args[0] is not read.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            DbEntities entities = selectEntity.GetEntities();
            this.entities = entities;
            if (entities.Count <= 0)
                return false;
            if (args.Length < 7)
                return false;
            if (!(args[1] == "TrackerInfo"))
                return false;
            this.name = args[2];
            this.basePoint_Edge = ValleLia.Math.Point.Parse(args[3]);
            this.basePoint_Center = this.basePoint_Edge;
            this.canMiddleMode = false;
            this.vector = ValleLia.Math.Point.Parse(args[4]);
            this.baseValue = 0.0;
            uint layoutID = StringConvert.ToUInt32(args[5]);
            uint viewportID = StringConvert.ToUInt32(args[6]);
            // A viewport ID of 0 leaves the tracker without a viewport (null); any other ID is
            // looked up in Viewports.
            Viewport viewport = viewportID != 0U ? this.Viewports[viewportID] : (Viewport)null;
            this.basePoint = this.basePoint_Edge;
            Tracker tracker = new Tracker();
            this.basePointTracker = tracker;
            tracker.ClientColorNo = SystemColorNo.DrawingCursor1;
            this.basePointTracker.CursorName = "MoveBasePoint";
            this.basePointTracker.ToolTipText = "変形元となる基準点を変更します。";
            this.basePointTracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
            this.basePointTracker.LayoutID = layoutID;
            this.basePointTracker.Viewport = viewport;
            this.basePointTracker.Point = this.basePoint;
            this.AddTracker(this.basePointTracker);
            this.selectVectorOnAxis = new SelectVectorOnAxis();
            SelectPoint selectPoint = new SelectPoint();
            this.selectPoint = selectPoint;
            ((SelectPointBase)selectPoint).CursorName = "SelectPointMoveBasePoint";
            return true;
        }

        public override void OnStart()
        {
            // SelectItem must be assigned before SetOperationMessage, because the message is
            // chosen by comparing SelectItem with the two selectors.
            this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
            this.SelectItem = (SelectItem)this.selectVectorOnAxis;
            this.SetOperationMessage();
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
        }

        /// <summary>
        /// Enter is disabled, so the command ends only through an axis pick or Back.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status) => status.Enabled = false;

        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status) => status.Enabled = true;

        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // Pending changes are cancelled before Modify, so each drag position is applied fresh
            // rather than on top of the previous preview.
            this.CancelUpdateEntities();
            this.Modify(this.entities, tempItem);
            this.SetRedrawRubber();
        }

        public override void OnLeaveVectorOnAxis()
        {
            this.CancelUpdateEntities();
            this.SetRedrawRubber();
        }

        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            // Commits the last previewed change before ending.
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        public override void OnSelectChangedPoint()
        {
            // Any count other than exactly one point is ignored, and point selection stays active.
            if (this.selectPoint.Count != 1)
                return;
            SelectedPoint selectedPoint = this.selectPoint[0];
            Tracker basePointTracker = this.basePointTracker;
            if (basePointTracker != null)
            {
                basePointTracker.LayoutID = selectedPoint.Layout.ID;
                this.basePointTracker.Viewport = selectedPoint.Viewport;
                this.basePointTracker.Point = selectedPoint.Point;
                this.basePointTracker.Visible = true;
            }
            this.basePoint = selectedPoint.Point;
            // Keeps the original direction and only moves the axis origin to the picked point.
            this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
            this.SelectItem = (SelectItem)this.selectVectorOnAxis;
            this.SetOperationMessage();
        }

        private void Modify(DbEntities entities, SelectedVectorOnAxis selectedItem)
        {
            ModifyOnAxisArg arg = new ModifyOnAxisArg();
            arg.Name = this.name;
            arg.Value = selectedItem.Value + this.baseValue;
            // Always false in this command.
            arg.basePointIsCenter = false;
            foreach (DbEntity entity in entities.Values)
            {
                // Entities that do not implement the interface are skipped silently.
                IMachineParamChange machineParamChange = entity as IMachineParamChange;
                if (machineParamChange != null)
                    machineParamChange.MachineParamChange(arg);
            }
        }

        private void SetOperationMessage()
        {
            // If neither selector is active, the current message is left unchanged.
            if (this.SelectItem == this.selectVectorOnAxis)
                this.OperationMessage = "変更先の位置を指定します";
            else if (this.SelectItem == this.selectPoint)
                this.OperationMessage = "変更元となる基準点を指定します";
        }

        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Clearing first makes the Count == 1 check in OnSelectChangedPoint react only to the
            // new pick.
            this.selectPoint.Clear();
            this.SelectItem = (SelectItem)this.selectPoint;
            Tracker basePointTracker = this.basePointTracker;
            if (basePointTracker != null)
                basePointTracker.Visible = false;
            // Restores the entities before re-picking, so the next drag starts from their restored
            // state.
            this.RestoreUpdateEntities();
            this.SetOperationMessage();
        }
    }
}
