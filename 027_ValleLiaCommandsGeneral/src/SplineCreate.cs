/*
 * Lets the user draw a spline through points picked one at a time. OnInitialize must run first: it
 * creates the point picker and the option panel, which OnStart then hands to the framework as the
 * active selector. Each pick, hover or option change calls SetEntity, which rebuilds one reusable
 * preview spline from every picked point. OnEnter commits that spline, discards it, or ends the
 * command, depending on how many points exist. The panel's Closed flag sets both the spline's
 * closure and whether the design panel allows paint.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    public class SplineCreate : Command
    {
        /// <summary>
        /// Picked points in order; its base point is moved to the last pick, so each new pick is
        /// taken relative to it.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Pending preview spline; null means nothing is pending, and it is reset after every
        /// commit or cancel so the next pick starts a new spline.
        /// </summary>
        private Spline entity;
        private PolylineCreatePanel panel;
        private const string LayerInitialKey = "図形\\2D図形\\";

        public SplineCreate()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        { //OK
            selectEntity.Clear();
            selectPoint = new SelectPoint();
            selectPoint.CheckLayerAndBaseFloor = true;
            panel = new PolylineCreatePanel();
            panel.PanelChanged += new EventHandler(PanelChanged);

            AddLayerPanel(LayerPanelValueType.Ok, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.All);
            AddPanel(panel, 20);
            AddHeightPanel("Figure2D");
            if (DesignPanel != null)
            {
                // Paint is enabled only while Closed is set; PanelChanged keeps this in sync
                // later.
                DesignPanel.EnabledPaint = panel.Closed;
            }
            GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        { //OK
            OperationMessage = "スプラインが通過する位置を３点以上､指定します";
            SelectItem = selectPoint;
            SetLayerInitial(LayerInitialKey);
        }

        public override void OnEnd()
        { //OK
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        public override void OnModeChanged() //ModelModeがChange
        { //OK
            selectPoint.Clear();
            // A mode change drops all picks and any uncommitted preview.
            selectPoint.SetBasePoint();

            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        public override void OnEnter()
        { //OK
            // Two or more picks are committed without the hover point; for example, three picks
            // give a spline through exactly those three points. A single pick is discarded, and no
            // picks ends the command.
            if (selectPoint.Count >= 2)
            {
                SetEntity(null);
                FlushUpdateEntities();
                selectPoint.Clear();
                selectPoint.SetBasePoint();
                entity = null;
            }
            else if (selectPoint.Count > 0)
            {
                CancelUpdateEntities();
                selectPoint.Clear();
                selectPoint.SetBasePoint();
                entity = null;
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        { //OK
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnBack()
        { //OK
            // FlushCount above zero means this command has committed at least one spline, so Back
            // undoes the latest instead of exiting.
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        { //OK
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnShownContextForm(ContextForm contextForm)
        { //OK
            var panel1 = new ContextPanel();
            var panel2 = new PolylineCreatePanel();
            // The context form gets its own panel, initialised from the command's main panel.
            panel2.InitContextPanel(panel);
            panel1.AddControl(panel2);
            AddHeightPanelToContextPanel(panel1);
            contextForm.Panel = panel1;
            GC.KeepAlive(this);
        }

        public void ClickContextMenuItem(object sender, EventArgs e) //右クリック
        { //OK
            OnEnter();
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        { //移動点 OK
            // No preview before the first pick; after that, the hover point is shown as a
            // provisional last point.
            if (selectPoint.Count > 0)
            {
                SetEntity(tempItem);
                Invalidate();
            }
        }

        public override void OnLeavePoint()
        { //Leave from Point OK
            if (selectPoint.Count > 0)
            {
                SetEntity(null);
                Invalidate();
            }
        }

        public override void OnSelectChangedPoint()
        { //選択点が変わった OK
            // When every pick has been removed, the preview is cancelled and the base point is
            // reset.
            if (selectPoint.Count == 0)
            {
                if (entity != null)
                {
                    CancelUpdateEntities();
                    entity = null;
                    Invalidate();
                }
                selectPoint.SetBasePoint();
            }
            else
            {
                SetEntity(null);
                Invalidate();
                // Otherwise the last pick becomes the base point; with three picks, n is 2.
                int n = selectPoint.Count - 1;
                ref readonly Point p1 = ref selectPoint[n].Point;
                selectPoint.SetBasePoint(p1);
            }
            GC.KeepAlive(this);
        }

        public void SetEntity(SelectedPoint tempPoint)
        { //OK
            var p1 = selectPoint[0];
            // Nothing is built when no first pick exists.
            if (p1 == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (entity == null)
            { //**未登録
                // Created once, then reused and overwritten on every call.
                entity = (Spline)CreateEntity(typeof(Spline));
            }

            var baseFloor = p1.BaseFloor;
            var vpt = p1.Viewport;
            var layout = p1.Layout;
            // Mode, layout, viewport and base floor come only from the first pick, so all later
            // points share its context.
            entity.SetCommonMode(layout, vpt, DesignPanel.ModelMode, baseFloor);

            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;
            entity.Closed = panel.Closed;
            // Clearing first stops repeated calls from stacking duplicate points.
            entity.ClearPoints();
            entity.Add(p1.Point);
            for (int i = 1; i < selectPoint.Count; i++)
            {
                ref readonly Point p = ref selectPoint[i].Point;
                entity.Add(p);
            }
            if (tempPoint != null)
            {
                // The hover point is always appended last, after all picks.
                entity.Add(tempPoint.Point);
            }
            GC.KeepAlive(this);
        }

        private void PanelChanged(object sender, EventArgs e)
        { //OK
            if (DesignPanel != null)
            {
                DesignPanel.EnabledPaint = panel.Closed;
            }
            // The preview is rebuilt only when RepeatTemp returns false.
            if (!RepeatTemp())
            {
                SetEntity(null);
                Invalidate();
            }
        }
    }
}
