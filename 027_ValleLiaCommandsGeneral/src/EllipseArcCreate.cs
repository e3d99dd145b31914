/*
 * Builds an elliptical arc interactively, either from one click that uses the panel's radii, slope
 * and angles, or from successive picks of center, x radius point, y radius point and start point
 * followed by a sweep angle. Each pick updates `selectPoint`; `OnSelectChangedPoint` then sets the
 * next base point or hands over to `selectAngleOnPlane`. While the cursor moves, `SetEntity` or
 * `SetEntityOnePoint` rebuilds the shared `entity` preview. That preview is flushed after
 * `CheckParameters` passes and cancelled otherwise. Mode changes, radio changes and leaving a
 * selector all cancel any preview and reset point selection.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using EllipseArc = ValleLia.Entities.General.EllipseArc;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    public class EllipseArcCreate : Command
    {
        SelectPoint selectPoint;
        SelectAngleOnPlane selectAngleOnPlane;
        EllipseArcCreatePanel panel;
        EllipseArc entity;
        /// <summary>
        /// One key serves both the layer panel and the initial layer setting, so the two stay in
        /// step.
        /// </summary>
        const string LayerInitialKey = "図形\\2D図形\\";

        /// <summary>
        /// Clears any preselection and adds the layer, design, arc and height panels before any
        /// picking starts.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            panel = new EllipseArcCreatePanel();
            AddLayerPanel(LayerPanelValueType.NotCreateNew, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.Color, true, true, true, false, true);
            AddPanel(panel, 20);
            AddHeightPanel("Figure2D");
            // Points are checked against layer and base floor.
            selectPoint = new SelectPoint {CheckLayerAndBaseFloor = true};
            selectAngleOnPlane = new SelectAngleOnPlane();
            return true;
        }

        /// <summary>
        /// `RadioChanged` is subscribed here rather than at initialization, so panel changes only
        /// reset picking once the command is running.
        /// </summary>
        public override void OnStart()
        {
            panel.RadioChanged += RadioChanged;
            SetOperationMessage();
            SelectItem = selectPoint;
            SetLayerInitial(LayerInitialKey);
        }

        public override void OnEnd()
        {
            selectPoint.Clear();
        }

        /// <summary>
        /// Discards every picked point and any uncommitted preview, returning to the first pick.
        /// </summary>
        public override void OnModeChanged()
        {
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SelectItem = selectPoint;
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Enter ends the command only when point picking is active and nothing is picked yet;
        /// otherwise it is ignored.
        /// </summary>
        public override void OnEnter()
        {
            if (SelectItem == selectPoint && selectPoint.Count == 0)
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// Mirrors `OnEnter`, so Enter is enabled only in the state where it would end the command.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;
            if (SelectItem == selectPoint && selectPoint.Count == 0)
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// In radio type 2, and at the point stage in other types, Back undoes the last committed
        /// arc if one was flushed, or otherwise ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (panel.RadioType == 2)
            {
                if (FlushCount > 0)
                {
                    Undo();
                    entity = null;
                }
                else
                {
                    CommandEnd();
                }
            }
            else
            {
                // At the angle stage, Back returns to point picking and drops the last point (the
                // start point). Rerunning the selection handler restores that stage's base point
                // and prompt.
                if (SelectItem == selectAngleOnPlane)
                {
                    SelectItem = selectPoint;
                    selectPoint.Back();
                    OnSelectChangedPoint();
                }
                else
                {
                    if (FlushCount > 0)
                    {
                        Undo();
                        entity = null;
                    }
                    else
                    {
                        CommandEnd();
                    }
                }
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// In radio type 1 the cursor previews a whole arc until the single point is picked. In
        /// other types, picked points are indexed center, x radius point, y radius point, start
        /// point, and the cursor stands in for the next one.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (panel.RadioType == 1)
            {
                if (selectPoint.Count == 0)
                {
                    SetEntityOnePoint(tempItem);
                    Invalidate();
                }
            }
            else
            {
                if (selectPoint.Count >= 1)
                {
                    var centerPoint = selectPoint[0];
                    var yRadiusPoint = selectPoint[2];
                    var xRadiusPoint = selectPoint[1];
                    var startPoint = selectPoint[3];

                    if (selectPoint.Count == 1)
                    {
                        SetEntity(centerPoint, tempItem, yRadiusPoint, startPoint);
                        string point = "15";
                        selectPoint.Panel.AnglePitch = point;
                        Invalidate();
                    }
                    else if (selectPoint.Count == 2)
                    {
                        SetEntity(centerPoint, xRadiusPoint, tempItem, startPoint);
                        ref readonly Point r = ref (selectPoint[1]).Vector;
                        Matrix planeMatrix = Matrix.ToPlane((selectPoint[1]).Normal, r);
                        Point sLp = (selectPoint[0]).Point * planeMatrix;
                        Point yP = (selectPoint[1]).Point * planeMatrix;
                        Invalidate();
                    }
                    else if (selectPoint.Count == 3)
                    {
                        SetEntity(centerPoint, xRadiusPoint, yRadiusPoint, tempItem);
                        string point = "15";
                        selectPoint.Panel.AnglePitch = point;
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Leaving point picking removes the uncommitted preview so no stray arc remains drawn.
        /// </summary>
        public override void OnLeavePoint()
        {
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Runs after each point pick. In radio type 1 the first point commits an arc at once and
        /// resets for the next one. In other types the number of picked points decides the next
        /// base point or the switch to angle picking.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (panel.RadioType == 1)
            {
                if (selectPoint.Count == 1)
                {
                    SetEntityOnePoint(selectPoint[0]);
                    var stringCollection = new System.Collections.Specialized.StringCollection();
                    // Invalid parameters are reported and the arc is cancelled instead of flushed;
                    // either way picking restarts.
                    if (entity.CheckParameters(stringCollection))
                    {
                        FlushUpdateEntities();
                    }
                    else
                    {
                        Message.Error(stringCollection);
                        CancelUpdateEntities();
                    }
                    entity = null;
                    selectPoint.Clear();
                    selectPoint.SetBasePoint();
                }
            }
            else
            {
                if (selectPoint.Count != 1 && selectPoint.Count != 3)
                {
                    // After the x radius point, the unit vector pointing from that point toward
                    // the center is rotated 90 about the viewport normal, or about Z when there is
                    // no viewport. This guides the y radius pick perpendicular to the x radius.
                    if (selectPoint.Count == 2)
                    {
                        Point vector;
                        var basePoint = selectPoint[1];
                        Point sub = selectPoint[0].Point - basePoint.Point;
                        Point hub = sub.UnitVector();
                        vector = default;
                        if ((selectPoint[1]).Viewport != null)
                        {
                            Matrix matrix = Matrix.RotationV(selectPoint[1].Viewport.Normal, 90);
                            vector = hub * matrix;
                        }
                        else
                        {
                            Matrix matrix = Matrix.RotationV(Point.ZVector, 90);
                            vector = hub * matrix;
                        }

                        Point bp = selectPoint[0].Point;
                        selectPoint.SetBasePoint(bp, vector);
                    }
                    else if (selectPoint.Count == 4)
                    {
                        // After the start point, the center-to-start offset is taken into the
                        // start point's plane. Its XY angle becomes the starting angle for sweep
                        // picking, limited to 0 to 360.
                        Point holeSize = selectPoint[0].Point;
                        Point sub = selectPoint[3].Point - holeSize;
                        Point getLayerName = selectPoint[3].Vector;
                        Matrix planeMatrix = Matrix.ToPlane(selectPoint[3].Normal, getLayerName);
                        sub *= planeMatrix;
                        var angle = sub.AngleXY();
                        var vector = selectPoint[3].Vector;
                        selectAngleOnPlane.SetPlane(DrawingMode, selectPoint[0].Point, selectPoint[3].Normal, vector, angle, SelectAngleOnPlane.AngleRangeMode.C0To360);
                        SelectItem = selectAngleOnPlane;
                    }
                    else
                    {
                        // Any other count, including zero, drops the preview and clears the base
                        // point.
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }

                        selectPoint.SetBasePoint();
                    }
                }
                else
                {
                    // With one or three points picked, the next pick is measured from the center.
                    selectPoint.SetBasePoint((selectPoint[0]).Point);
                }
            }

            SetOperationMessage();
        }

        /// <summary>
        /// All four locals refer to the same `selectPoint`, so the arguments are simply points 0 to
        /// 3 in pick order plus the moving angle.
        /// </summary>
        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
        {
            var centerPoint = selectPoint;
            var xRadiusPoint = selectPoint;
            var yRadiusPoint = selectPoint;
            var startPoint = selectPoint;
            SetEntity(startPoint[0], xRadiusPoint[1], yRadiusPoint[2], centerPoint[3], tempItem);
            Invalidate();
        }

        public override void OnLeaveAngleOnPlane()
        {
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// The final sweep pick commits or rejects the arc, then returns to point picking for a new
        /// arc.
        /// </summary>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
        {
            var stringCollection = new System.Collections.Specialized.StringCollection();
            if (entity.CheckParameters(stringCollection))
            {
                FlushUpdateEntities();
            }
            else
            {
                Message.Error(stringCollection);
                CancelUpdateEntities();
            }
            entity = null;
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SelectItem = selectPoint;
            SetOperationMessage();
        }

        /// <summary>
        /// The context panel gets its own arc panel, initialized from the main `panel`, plus a
        /// height panel.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            var contextRibbon = new ContextPanel();
            var control = new EllipseArcCreatePanel();
            control.InitContextPanel(panel);
            contextRibbon.AddControl(control);
            AddHeightPanelToContextPanel(contextRibbon);
            contextForm.Panel = contextRibbon;
        }

        /// <summary>
        /// Only radio type 0 varies the prompt by the number of points picked; every other type,
        /// and type 0 outside counts 1 to 4, shows the center prompt.
        /// </summary>
        void SetOperationMessage()
        {
            if (panel.RadioType == 0)
            {
                if (selectPoint.Count == 1)
                {
                    OperationMessage = "楕円弧の円周上の位置を指定します。これは横半径になります";
                }
                else if (selectPoint.Count == 2)
                {
                    OperationMessage = "90°直行する方向で、楕円弧の円周上の位置をもう1ヶ所、指定します。これは縦半径になります";
                }
                else if (selectPoint.Count == 3)
                {
                    OperationMessage = "楕円弧の始点を指定します";
                }
                else if (selectPoint.Count == 4)
                {
                    OperationMessage = "楕円弧の終点を指定します";
                }
                else
                {
                    OperationMessage = "楕円弧の中心点を指定します";
                }
            }
            else
            {
                OperationMessage = "楕円弧の中心点を指定します";
            }
        }

        /// <summary>
        /// Switching drawing method restarts picking from scratch and cancels any preview, because
        /// stored points belong to the old method.
        /// </summary>
        void RadioChanged(object sender, System.EventArgs e)
        {
            SetOperationMessage();
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SelectItem = selectPoint;
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Builds the arc in the plane of `basePoint`. That is the start point if given, else the y
        /// radius point, else the x radius point. Center and x radius point are flattened onto that
        /// point's plane height. RadiusX is their XY distance and `Vector` the unit direction
        /// between them. For example, center (0,0) and x point (3,4) give RadiusX 5 and vector
        /// (0.6,0.8). RadiusY equals RadiusX unless a y radius point is given.
        /// </summary>
        void SetEntity(SelectedPoint centerPoint, SelectedPoint xRadiusPoint, SelectedPoint yRadiusPoint, SelectedPoint startPoint = null, SelectedAngleOnPlane angle = null)
        {
            var basePoint = startPoint;
            if (startPoint == null)
            {
                basePoint = yRadiusPoint;
                if (yRadiusPoint == null)
                {
                    basePoint = xRadiusPoint;
                }
            }

            // The entity is created once and reused while the preview is live, so repeated cursor
            // moves update one preview object.
            if (entity == null)
            {
                entity = (EllipseArc) CreateEntity(typeof(EllipseArc));
            }
            string r = basePoint.BaseFloor;
            Viewport viewport = basePoint.Viewport;
            Layout layout = basePoint.Layout;
            entity.SetCommonMode(layout, viewport, DesignPanel.ModelMode, r);
            Point normal = basePoint.Normal;
            Point vector = basePoint.Vector;
            entity.Normal = normal;
            Matrix t1 = Matrix.ToPlane(normal, vector);
            Matrix t2 = Matrix.FromPlane(normal, vector);
            Point p1 = centerPoint.Point * t1;
            Point p2 = xRadiusPoint.Point * t1;
            p1.Z = (basePoint.Point * t1).Z;
            p2.Z = (basePoint.Point * t1).Z;
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.BasePoint = p1;
            Point sub = p2 - p1;
            Point unitVector = sub.UnitVector();
            entity.Vector = unitVector;
            entity.RadiusX = p1.DistanceXY(p2);
            entity.RadiusY = p1.DistanceXY(p2);
            entity.StartAngle = 0;
            entity.EndAngle = 360;
            // The sweep start is measured from the arc's own x direction. For example, a pick
            // StartAngle of 100 with vector angle 30 gives 70. A positive angle of 40 then yields
            // start 70 and sweep 40. An angle of -40 yields start 30 and sweep 40, so the stored
            // sweep is never negative.
            if (angle != null)
            {
                if (angle.Angle < 0)
                {
                    Point v = entity.Vector;
                    var startAngle = selectAngleOnPlane.StartAngle;
                    var startFromVector = startAngle - v.AngleXY();
                    entity.StartAngle = angle.Angle + startFromVector;
                    entity.SweepAngle = angle.Angle * -1;
                }
                else
                {
                    Point v = entity.Vector;
                    var startAngle = selectAngleOnPlane.StartAngle;
                    var startFromVector = startAngle - v.AngleXY();
                    entity.StartAngle = startFromVector;
                    entity.SweepAngle = angle.Angle;
                }
            }

            // RadiusY becomes the value `Line.Distance` returns for the y point against the
            // center-to-x-radius line, all in plane coordinates.
            if (yRadiusPoint != null)
            {
                Point p3 = yRadiusPoint.Point * t1;
                Point p4 = (basePoint.Point * t1);
                p3.Z = p4.Z;
                entity.RadiusY = ValleLia.Math.Line.Distance(p1, p2, p3);
            }

            // Base point and vector are mapped back out of the plane. The base point is then
            // shifted by the gap between the picked center and its flattened copy mapped back,
            // which undoes the height change made above.
            Point p5 = entity.BasePoint * t2;
            entity.BasePoint = p5;
            Point v1 = entity.Vector * t2;
            entity.Vector = v1;
            p1 *= t2;
            Point sub2 = centerPoint.Point - p1;
            Point sum = entity.BasePoint + sub2;
            entity.BasePoint = sum;
            Viewport viewport2 = basePoint.Viewport;
            // Height from zero is taken from the base point only when the viewport revises point
            // heights and a base floor name is set.
            if (viewport2 != null && viewport2.EnabledPointReviseHeight)
            {
                var baseFloorName = basePoint.BaseFloor;
                if (!string.IsNullOrEmpty(baseFloorName))
                {
                    entity.HeightFromZero = basePoint.Point.Z;
                }
            }
        }

        /// <summary>
        /// One-click arc: the center comes from the pick. Radii, start and end angles come from the
        /// panel, and the pick direction is rotated by the panel's slope about the normal.
        /// </summary>
        void SetEntityOnePoint(SelectedPoint centerPoint)
        {
            if (entity == null)
            {
                entity = (EllipseArc) CreateEntity(typeof(EllipseArc));
            }
            string r = centerPoint.BaseFloor;
            Viewport viewport = centerPoint.Viewport;
            Layout layout = centerPoint.Layout;
            entity.SetCommonMode(layout, viewport, DesignPanel.ModelMode, r);
            entity.Normal = centerPoint.Normal;
            entity.Vector = centerPoint.Vector;
            Point p = entity.Vector * Matrix.RotationV(entity.Normal, panel.Slope);
            entity.Vector = p;
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.BasePoint = centerPoint.Point;
            entity.RadiusX = panel.RadiusX;
            entity.RadiusY = panel.RadiusY;
            entity.StartAngle = panel.StartAngle;
            entity.EndAngle = panel.EndAngle;
        }
    }
}
