/*
 * Lets the user place connecting-port entities interactively, either with one click or with a
 * click pair that fixes position and direction. Mouse movement builds a preview entity through
 * CreatePoint. OnSelectChangedPoint then commits that preview with FlushUpdateEntities when
 * CheckEntity passes, or drops it with CancelUpdateEntities. The entity field holds the pending
 * preview and is nulled after every commit or cancel, so the next CreatePoint starts a fresh
 * entity. The side panel supplies the port number, length and modes. Its counter is incremented
 * after each placement attempt and decremented when OnBack undoes one.
 */
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    public class ConnectingPortCreate : Command
    {
        /// <summary>
        /// Supplies the duct mode, length, single mode and running port number that are copied into
        /// each entity.
        /// </summary>
        private ConnectingPortCreatePanel panel;

        private SelectPoint selectPoint;
        /// <summary>
        /// Preview entity under construction; it is null when nothing is pending.
        /// </summary>
        private ConnectingPort entity;

        private const string LayerInitialKey = "機器器具\\接続口、有意点\\";

        public ConnectingPortCreate()
        {
        }
        public override bool OnInitialize(string[] cmd,
            string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            panel = new ConnectingPortCreatePanel();

            AddLayerPanel(LayerPanelValueType.Edit, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.PointMark,
                true, true, true, false, true);

            // These are the default pen values; CreatePoint copies the current DesignPanel values
            // onto every entity it builds.
            DesignPanel.Color = 40;
            DesignPanel.Width = 2;
            DesignPanel.Pattern = 0;
            AddPanel(panel, 20);

            selectPoint = new SelectPoint();
            return true;
        }
        public override void OnStart()
        {
            OperationMessage = "接続口の位置、向きを指定します";
            SelectItem = selectPoint;
            SetLayerInitial(LayerInitialKey);
        }
        public override void OnEnd()
        {
            selectPoint.Clear();
        }

        public override void OnModeChanged()
        {
            selectPoint.Clear();
            selectPoint.SetBasePoint();

            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;

                Invalidate();
            }
        }

        public override void OnEnter()
        {
            CommandEnd();
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter ends the command, so it is offered only when no point is half-selected.
            status.Enabled = selectPoint.Count == 0;
        }
        public override void OnBack()
        {
            entity = null;

            // FlushCount > 0 means at least one port was committed in this command, so back undoes
            // the latest one and steps the panel number back; otherwise back leaves the command.
            if (FlushCount > 0)
            {
                Undo();
                entity = null;

                panel.Decrement();
            }
            else
            {
                CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            CreatePoint(tempItem);

            Invalidate();
        }
        public override void OnLeavePoint()
        {
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;

                Invalidate();
            }
        }
        public override void OnSelectChangedPoint()
        {
            // With two points, the first fixes the position and the second the direction, e.g.
            // first (0,0,0) and second (3,4,0) give Vector (0.6,0.8,0).
            if (selectPoint.Count >= 2)
            {
                CreatePoint(selectPoint[1]);

                if (CheckEntity())
                {
                    FlushUpdateEntities();
                }
                else
                {
                    CancelUpdateEntities();
                }

                Invalidate();

                entity = null;
                selectPoint.Clear();
                panel.Increment();
                selectPoint.SetBasePoint();
            }
            else if (selectPoint.Count == 1)
            {
                // Single mode commits on one click. CreatePoint gets the first selected point
                // itself and returns at its IsNear check, so an existing preview keeps the
                // position and orientation set by the last OnMovePoint.
                if (panel.SingleMode)
                {
                    CreatePoint(selectPoint[0]);

                    if (CheckEntity())
                    {
                        FlushUpdateEntities();
                    }
                    else
                    {
                        CancelUpdateEntities();
                    }

                    Invalidate();

                    entity = null;
                    selectPoint.Clear();
                    panel.Increment();
                    selectPoint.SetBasePoint();
                }
                else
                {
                    // Otherwise the first point becomes the base point while the second point is
                    // picked.
                    var last = selectPoint.Count - 1;
                    ref readonly var p = ref selectPoint[last].Point;
                    selectPoint.SetBasePoint(p);
                }
            }
            else
            {
                selectPoint.SetBasePoint();

                if (entity != null)
                {
                    CancelUpdateEntities();
                    entity = null;

                    Invalidate();
                }
            }
        }
        public override void OnLayerChanged()
        {
            // Port numbering restarts whenever the layer changes.
            panel.ResetNo();
        }

        private void CreatePoint(SelectedPoint point)
        {
            if (entity == null)
            {
                entity = (ConnectingPort)CreateEntity(
                    typeof(ConnectingPort));
            }

            Point p = default, v = default, yv = default;
            // With no point fixed, the preview follows the cursor with the default orientation:
            // Vector along +Y and YVector along -X.
            if (selectPoint.Count == 0)
            {
                p = point.Point;
                v = Point.YVector;
                yv = -Point.XVector;
            }
            else
            {
                p = selectPoint[0].Point;

                ref readonly var b = ref selectPoint[0].Point;

                // A cursor on the first point would give no direction, so the method returns and
                // the entity keeps its previous values.
                if (point.Point.IsNear(b)) return;

                ref readonly var a = ref selectPoint[0].Point;
                var d = point.Point - a;
                v = d.UnitVector();
                var vp = point.Viewport;
                // Without a viewport YVector can't be derived, and the entity stays as last set.
                if (vp == null) return;

                var m = vp.ToPaperMatrix;
                // YVector is derived in paper space: a direction parallel to Z falls back to -X;
                // any other direction is flattened onto the XY plane, turned 90 degrees about Z,
                // normalized and mapped back to model space.
                yv = v * m;

                var zv = Point.ZVector;
                if (yv.IsParallel(zv))
                {
                    yv = -Point.XVector;
                }
                else
                {
                    yv.Z = 0;
                    yv.RotateZ(90f);
                    yv = yv.UnitVector();
                    var mt = point.Viewport.ToModelMatrix;
                    yv *= mt;
                }
            }

            var view = point.Viewport;
            var layout = point.Layout;
            entity.SetCommonMode(layout, view, DesignPanel.ModelMode);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;

            entity.Point = p;
            entity.Vector = v;
            entity.YVector = yv;
            entity.DuctMode = panel.DuctMode;
            entity.PointType = PointMark.Type.Vertex;
            entity.Length = panel.Length;
            entity.ConnectingPortNo = panel.No;
            entity.SingleMode = panel.SingleMode;
        }

        private bool CheckEntity()
        {
            // Numbers below 1 and zero-length directions are rejected, so such a placement is
            // cancelled rather than flushed.
            if (entity.ConnectingPortNo < 1) return false;
            var v = entity.Vector;
            if (Calc.IsNearZero(v.Length())) return false;
            return true;
        }
    }
}
