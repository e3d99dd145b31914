/*
 * Lets the user reshape one selected machine foundation outline by moving an edge, adding,
 * deleting or moving a vertex, with the mode taken from MachineFoundationEditPanel. CreateTrackers
 * reads the foundation's indexed pass points and puts one clickable tracker per point, and
 * TrackerClickedEvent turns a click into either an immediate delete or a follow-up pick with
 * selectPoint, selectPointAdd or selectVectorOnAxis. The OnMove handlers preview the change on the
 * entity. The OnSelect handlers validate it with CheckEditMachineFoundation, then either flush it
 * or cancel it, and rebuild the trackers. moveIndex, moveVector and tempEntityPoints carry the
 * clicked index, edge direction and point snapshot from the click to those handlers.
 */
using System;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Commands.Parts;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
    public class MachineFoundationEdit : Command
    {
        private SelectEntity selectEntity;
        private SelectPoint selectPoint;
        private SelectPoint selectPointAdd;
        private SelectVectorOnAxis selectVectorOnAxis;
        private MachineFoundationEditPanel panel;
        /// <summary>
        /// Index of the clicked tracker, which is the start vertex of an edge in MoveLine mode, or
        /// the vertex being moved, added or deleted.
        /// </summary>
        private int moveIndex;
        /// <summary>
        /// Unit direction, perpendicular to the clicked edge in the foundation's plane, along which
        /// MoveLine drags the edge.
        /// </summary>
        private Point moveVector;
        /// <summary>
        /// Snapshot of the upper pass points taken when a MoveLine tracker is clicked; every drag
        /// offset is applied to this snapshot, so moves do not accumulate.
        /// </summary>
        private PointArray tempEntityPoints;



        /// <summary>
        /// Reads the lower pass points by index from 0 until GetParameter fails, then builds one
        /// tracker per point and replaces all current trackers. With no points the old trackers are
        /// still cleared and the view redrawn.
        /// </summary>
        protected void CreateTrackers()
        {
            Tracker tracker;
            int move_index;
            MachineFoundation machineFoundation;
            Trackers newTrackers;
            int next;
            Point point;
            string cpy = null;

            machineFoundation = this.selectEntity[0].Entity as MachineFoundation;
            if (machineFoundation == null)
                return;

            PointArray points = new PointArray();
            cpy = null;
            int i = 0;
            // Indexed parameters must be contiguous: reading stops at the first missing index, so
            // later points after a gap are ignored.
            if (machineFoundation.GetParameter(PrmName.get_PassPointsOfLower(0), ref cpy))
            {
                do
                {
                    point = Point.Parse(cpy);
                    points.Add(point);
                    i++;
                }
                while (machineFoundation.GetParameter(PrmName.get_PassPointsOfLower(i), ref cpy));
            }
            newTrackers = new Trackers();
            move_index = 0;
            if (0 < points.Count)
            {
                do
                {
                    tracker = new Tracker();
                    tracker.LayoutID = this.selectEntity[0].Layout.LayoutID;
                    // The tracker's index is stored in its cursor name, and TrackerClickedEvent
                    // reads it back from there.
                    tracker.CursorName = PrmName.get_PassPoints(move_index);
                    tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);
                    Point midpoint1 = default(Point);
                    if (this.panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.MoveLine)
                    {
                        // The last point pairs with the first, closing the outline; with 4 points,
                        // tracker 3 covers the edge 3→0.
                        if (move_index >= points.Count - 1)
                        {
                            next = 0;
                        }
                        else
                        {
                            next = move_index + 1;
                        }
                        tracker.ToolTipText = "辺を移動します。";
                        tracker.ClientColorNo = SystemColorNo.Tracker;
                        Point _point = points[next];
                        // Edge trackers sit at the edge midpoint, e.g. (0,0) and (10,0) give
                        // (5,0).
                        midpoint1 = (points[move_index] + _point) * 0.5;
                    }
                    else if (panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.AddPoint)
                    {
                        if (move_index >= points.Count - 1)
                        {
                            next = 0;
                        }
                        else
                        {
                            next = move_index + 1;
                        }
                        tracker.ToolTipText = "頂点を追加します。";
                        tracker.ClientColorNo = SystemColorNo.TrackerAddPoint;
                        Point _point1 = points[next];
                        midpoint1 = (points[move_index] + _point1) * 0.5;
                    }
                    else if (panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.DeletePoint)
                    {
                        tracker.ToolTipText = "頂点を削除します。";
                        tracker.ClientColorNo = SystemColorNo.TrackerDeletePoint;
                        // Vertex modes place the tracker on the vertex itself.
                        midpoint1 = points[move_index];
                    }
                    else if (panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.MovePoint)
                    {
                        tracker.ToolTipText = "頂点を移動します。";
                        tracker.ClientColorNo = SystemColorNo.Tracker;
                        midpoint1 = points[move_index];
                    }
                    tracker.Viewport = this.selectEntity[0].Viewport;
                    tracker.Point = midpoint1;
                    newTrackers.Add(tracker);
                    move_index++;
                }
                while (move_index < points.Count);
            }
            base.ClearTracker();
            base.AddTrackers(newTrackers);
            base.Invalidate();
        }



        /// <summary>
        /// Each context-menu handler switches the mode, drops any pick in progress and its pending
        /// changes, then rebuilds trackers and the prompt for the new mode.
        /// </summary>
        protected void ClickContextMenuItemMoveLine(object sender, EventArgs e)
        {
            panel.EditType = MachineFoundationEditPanel.MachineFoundationEditType.MoveLine;
            base.SelectItem = null;
            base.CancelUpdateEntities();
            this.CreateTrackers();
            this.SetOperationMessage();
        }


        protected void ClickContextMenuItemAdd(object sender, EventArgs e)
        {
            panel.EditType = MachineFoundationEditPanel.MachineFoundationEditType.AddPoint;
            base.SelectItem = null;
            base.CancelUpdateEntities();
            this.CreateTrackers();
            this.SetOperationMessage();
        }


        protected void ClickContextMenuItemDelete(object sender, EventArgs e)
        {
            panel.EditType = MachineFoundationEditPanel.MachineFoundationEditType.DeletePoint;
            base.SelectItem = null;
            base.CancelUpdateEntities();
            this.CreateTrackers();
            this.SetOperationMessage();
        }


        protected void ClickContextMenuItemMove(object sender, EventArgs e)
        {
            panel.EditType = MachineFoundationEditPanel.MachineFoundationEditType.MovePoint;
            base.SelectItem = null;
            base.CancelUpdateEntities();
            this.CreateTrackers();
            this.SetOperationMessage();
        }


        protected void SetOperationMessage()
        {
            switch (panel.EditType)
            {
                case MachineFoundationEditPanel.MachineFoundationEditType.MoveLine:
                    base.OperationMessage = "移動する辺を指定します";
                    break;
                case MachineFoundationEditPanel.MachineFoundationEditType.AddPoint:
                    base.OperationMessage = "追加する辺上の頂点を指定します";
                    break;
                case MachineFoundationEditPanel.MachineFoundationEditType.DeletePoint:
                    base.OperationMessage = "削除する頂点を指定します";
                    break;
                case MachineFoundationEditPanel.MachineFoundationEditType.MovePoint:
                    base.OperationMessage = "移動する頂点を指定します";
                    break;
            }
        }


        /// <summary>
        /// Enables the command only for a single selected MachineFoundation shown in a viewport
        /// whose normal IsNear the entity's normal.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;
            if (selectEntity.Count == 1 && selectEntity[0].Viewport != null)
            {
                MachineFoundation machineFoundation = selectEntity[0].Entity as MachineFoundation;
                if (machineFoundation != null)
                {
                    Point tempVector1 = machineFoundation.Normal;
                    Point tempVector2 = selectEntity[0].Viewport.Normal;
                    if (tempVector2.IsNear(tempVector1))
                    {
                        status.Enabled = true;
                    }
                }
            }
        }


        /// <summary>
        /// Dispatches a tracker click by mode. Delete acts at once and commits or rolls back; the
        /// other modes clear the trackers and hand control to a point or axis picker, whose
        /// callbacks finish the edit.
        /// </summary>
        public void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            MachineFoundation machineFoundation;
            int move_index;
            int next;
            int next2;
            Point point2;
            Point point3;
            string cpy = null;
            machineFoundation = this.selectEntity[0].Entity as MachineFoundation;
            if (machineFoundation == null)
                return;

            move_index = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);
            moveIndex = move_index;
            Point2D point5;
            if (panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.MoveLine)
            {
                // The snapshot is refilled from the upper pass points, which OnMoveVectorOnAxis
                // later copies and offsets.
                this.tempEntityPoints.Clear();
                cpy = null;
                int i = 0;
                Point point1;
                if (machineFoundation.GetParameter(PrmName.get_PassPointsOfUpper(0), ref cpy))
                {
                    do
                    {
                        point1 = Point.Parse(cpy);
                        this.tempEntityPoints.Add(point1);
                        i++;
                    }
                    while (machineFoundation.GetParameter(PrmName.get_PassPointsOfUpper(i), ref cpy));
                }
                // Wrap-around uses the vertex count, so the last edge runs from the final vertex
                // back to vertex 0.
                if (move_index >= machineFoundation.Vertexs.Count - 1)
                {
                    next2 = 0;
                }
                else
                {
                    next2 = move_index + 1;
                }
                point3 = tempEntityPoints[move_index];
                Point centerPoint = tempEntityPoints[next2];
                Line line = new Line(centerPoint, point3);
                // The edge direction runs from the next point to the clicked one; it is flattened
                // to a unit XY vector and turned 90° about the foundation normal to give the drag
                // axis.
                this.moveVector = line.Vector;
                this.moveVector = this.moveVector.UnitVectorXY();
                Point tempNormal = machineFoundation.Normal;
                this.moveVector.RotateV(tempNormal, 90d);
                point2 = (point3 + centerPoint) * 0.5;
                base.ClearTracker();
                base.SelectItem = this.selectVectorOnAxis;
                // The axis is anchored at the edge midpoint so the drag value is measured from
                // there.
                this.selectVectorOnAxis.SetAxis(DrawingMode.Model, point2, this.moveVector);
            }
            else if (panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.AddPoint)
            {
                if (move_index >= machineFoundation.Vertexs.Count - 1)
                {
                    next = 0;
                }
                else
                {
                    next = move_index + 1;
                }
                Point2D point6 = machineFoundation[next];
                // A new vertex is inserted at the midpoint of the clicked edge, in the entity's 2D
                // vertex coordinates.
                point5 = (machineFoundation[move_index] + point6) * 0.5;
                machineFoundation.InsertVertex(move_index + 1, point5);
                // After inserting at move_index + 1 the new vertex sits one place after the
                // clicked index, so moveIndex is bumped so OnMovePoint moves the inserted vertex,
                // not its neighbour; clicking edge 2 inserts at 3 and moveIndex becomes 3.
                moveIndex++;
                base.ClearTracker();
                base.SelectItem = this.selectPointAdd;
                this.selectPointAdd.Clear();
                this.selectPointAdd.SetBasePoint(tracker.Point);
            }
            else if (panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.DeletePoint)
            {
                machineFoundation.RemoveVertex(moveIndex);
                // The base point is recentred before validation, the same as after point and edge
                // moves.
                machineFoundation.SetBasePointToCenter();
                if (this.CheckEditMachineFoundation())
                {
                    base.FlushUpdateEntities();
                }
                else
                {
                    base.CancelUpdateEntities();
                }
                this.CreateTrackers();
            }
            else if (panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.MovePoint)
            {
                base.ClearTracker();
                base.SelectItem = this.selectPoint;
                this.selectPoint.Clear();
                this.selectPoint.SetBasePoint(tracker.Point);
            }
        }


        /// <summary>
        /// Switching mode on the panel while a pick is in progress abandons that pick and its
        /// pending changes before the trackers are rebuilt for the new mode.
        /// </summary>
        public void PanelChangedEvent(object sender, EventArgs e)
        {
            if (base.SelectItem == this.selectPoint ||
                base.SelectItem == this.selectPointAdd ||
                base.SelectItem == this.selectVectorOnAxis)
            {
                base.CancelUpdateEntities();
                base.SelectItem = null;
            }
            this.CreateTrackers();
            SetOperationMessage();
        }


        /// <summary>
        /// Builds a four-button context panel, marking the button for the current mode as selected;
        /// each button calls the matching ClickContextMenuItem handler.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel panel = new ContextPanel();
            bool isCurrentType = this.panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.MoveLine;
            string btn_1 = "辺の移動";
            panel.AddButton(btn_1, null, null, true, isCurrentType, new EventHandler(ClickContextMenuItemMoveLine));
            isCurrentType = (this.panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.AddPoint);
            string btn_2 = "頂点の追加";
            panel.AddButton(btn_2, null, null, true, isCurrentType, new EventHandler(ClickContextMenuItemAdd));
            isCurrentType = (this.panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.MovePoint);
            string btn_3 = "頂点の移動";
            panel.AddButton(btn_3, null, null, true, isCurrentType, new EventHandler(ClickContextMenuItemMove));
            isCurrentType = (this.panel.EditType == MachineFoundationEditPanel.MachineFoundationEditType.DeletePoint);
            string btn_4 = "頂点の削除";
            panel.AddButton(btn_4, null, null, true, isCurrentType, new EventHandler(ClickContextMenuItemDelete));
            contextForm.Panel = panel;
        }


        /// <summary>
        /// Validates the edited outline in order: vertex count, self-crossing, then reversal. The
        /// first failure cancels pending updates, shows an error and returns false; a missing
        /// entity returns false with no message.
        /// </summary>
        private bool CheckEditMachineFoundation()
        {
            MachineFoundation machineFoundation = this.selectEntity[0].Entity as MachineFoundation;
            if (machineFoundation == null)
                return false;

            if (machineFoundation.IsNGVertexCount())
            {
                base.CancelUpdateEntities();
                Message.Error("機械基礎の頂点数を２個以下にすることは出来ません。");
                return false;
            }
            if (machineFoundation.Vertexs.Count < 3)
            {
                base.CancelUpdateEntities();
                Message.Error("機械基礎の頂点数を２個以下にすることは出来ません。");
                return false;
            }
            //偏光チェックと自己交差チェックを行う
            if (machineFoundation.IsCrossArea())
            {
                base.CancelUpdateEntities();
                Message.Error("機械基礎の辺の一部が他の辺と交差するため、移動させることはできません。");
                return false;
            }
            if (machineFoundation.IsReverseArea())
            {
                base.CancelUpdateEntities();
                Message.Error("機械基礎の一部が反転するため、移動させることはできません。");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Refuses any selection other than exactly one entity; otherwise creates the mode panel
        /// and the three pickers and subscribes to mode changes. selectPointAdd gets its own
        /// parameter key so adding a vertex has separate settings from moving one.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (selectEntity.Count != 1)
                return false;

            this.selectEntity = selectEntity;

            panel = new MachineFoundationEditPanel();
            base.AddPanel(panel, 10);
            selectPoint = new SelectPoint();
            SelectPoint selectPoint2 = new SelectPoint();
            this.selectPointAdd = selectPoint2;
            string apoint = "Cmd.Common.AddPoint";
            string apoint_value = "15";
            selectPoint2.Panel.SetParameterKey(apoint, false, true, 10d, 10d, apoint_value);
            this.selectVectorOnAxis = new SelectVectorOnAxis();
            base.SelectItem = this.selectEntity;
            this.tempEntityPoints = new PointArray();
            panel.PanelChanged += new EventHandler(PanelChangedEvent);

            return true;
        }


        /// <summary>
        /// Clears the entity selection step so the user starts by clicking trackers.
        /// </summary>
        public override void OnStart()
        {
            base.SelectItem = null;
            this.CreateTrackers();
            this.SetOperationMessage();
        }


        public override void OnEnter()
        {
            base.CommandEnd();
        }


        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }


        /// <summary>
        /// Back works in stages. During a pick it abandons the pick and returns to the trackers.
        /// With nothing flushed it ends the command. Otherwise it undoes the last flushed edit and
        /// rebuilds the trackers.
        /// </summary>
        public override void OnBack()
        {
            if (base.SelectItem == this.selectPoint ||
                base.SelectItem == this.selectPointAdd ||
                base.SelectItem == this.selectVectorOnAxis)
            {
                base.CancelUpdateEntities();
                base.SelectItem = null;
                this.CreateTrackers();
                return;
            }
            if (base.FlushCount == 0)
            {
                base.CommandEnd();
                return;
            }
            base.Undo();
            this.CreateTrackers();
        }


        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }


        /// <summary>
        /// Live preview while moving a vertex: the cursor point is projected onto the foundation's
        /// plane through BasePoint, taken relative to BasePoint and converted to 2D. X uses
        /// Point.Valvavan with Vector and Y uses it with YVector; the result is rounded and written
        /// to vertex moveIndex.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            MachineFoundation machineFoundation = this.selectEntity[0].Entity as MachineFoundation;
            if (machineFoundation == null)
                return;

            Point bpoint = machineFoundation.BasePoint;
            Point term = Plane.Project(bpoint, machineFoundation.Normal, tempItem.Point, tempItem.Normal) - bpoint;
            Point2D vertex = default(Point2D);
            vertex.X = Point.Valvavan(machineFoundation.Vector, term);
            vertex.Y = Point.Valvavan(machineFoundation.YVector, term);
            vertex.Round();
            machineFoundation[this.moveIndex] = vertex;
            base.Invalidate();
        }


        /// <summary>
        /// Finishes a vertex move or add: a valid outline is recentred and flushed, an invalid one
        /// cancelled, and the user is returned to tracker picking.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            MachineFoundation machineFoundation = this.selectEntity[0].Entity as MachineFoundation;
            if (machineFoundation == null)
                return;

            //偏光チェックと自己交差チェックを行う
            if (CheckEditMachineFoundation())
            {
                machineFoundation.SetBasePointToCenter();
                base.FlushUpdateEntities();
            }
            else
            {
                base.CancelUpdateEntities();
            }
            base.SelectItem = null;
            CreateTrackers();
        }


        /// <summary>
        /// Live preview of an edge move: both edge endpoints from the snapshot are shifted by
        /// moveVector times the dragged value, and the whole outline is replaced. For example, a
        /// value of 5 moves both endpoints 5 units along the perpendicular.
        /// </summary>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            MachineFoundation machineFoundation = this.selectEntity[0].Entity as MachineFoundation;
            if (machineFoundation == null)
                return;

            PointArray points = new PointArray();
            int index = moveIndex;
            int next;
            if (index >= machineFoundation.Vertexs.Count - 1)
            {
                next = 0;
            }
            else
            {
                next = index + 1;
            }
            points.Add(this.tempEntityPoints);
            points[index] = points[index] + (this.moveVector * tempItem.Value);
            Point point = points[index];
            point.Round();
            points[next] = points[next] + (this.moveVector * tempItem.Value);
            Point point2 = points[next];
            point2.Round();
            // Pending updates are cancelled before SetPoints on each drag step.
            base.CancelUpdateEntities();
            machineFoundation.SetPoints(points);
        }


        /// <summary>
        /// Finishes an edge move with the same validate, commit or cancel, and tracker rebuild
        /// sequence as OnSelectChangedPoint.
        /// </summary>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            MachineFoundation machineFoundation = this.selectEntity[0].Entity as MachineFoundation;
            if (machineFoundation == null)
                return;

            //偏光チェックと自己交差チェックを行う
            if (CheckEditMachineFoundation())
            {
                machineFoundation.SetBasePointToCenter();
                base.FlushUpdateEntities();
            }
            else
            {
                base.CancelUpdateEntities();
            }
            base.SelectItem = null;
            CreateTrackers();
        }


    }
}
