/*
 * Places single point markers, one pick at a time. One pending entity is created on the first
 * cursor move. Each later move updates it in place with the pick's layout, viewport, base floor
 * and position, the pen settings, and the mark shape chosen in the panel. A pick validates that
 * entity with CheckParameters, then either commits it or shows the errors and discards it. Either
 * way the field is cleared, so the next move starts a new entity.
 */
using System;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    public class PointCreate : Command
    {
        private SelectPoint selectPoint;
        /// <summary>
        /// The current preview entity; null means nothing is pending, which OnModeChanged,
        /// OnLeavePoint and OnSelectChangedPoint check before cancelling.
        /// </summary>
        private Entities.General.Point entity;
        private PointCreatePanel panel;
        /// <summary>
        /// The same key feeds both the layer panel and SetLayerInitial in OnStart.
        /// </summary>
        private const string LayerInitialKey = "図形\\2D図形\\";

        public PointCreate()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            this.panel = new PointCreatePanel();
            this.AddLayerPanel(LayerPanelValueType.Editable, LayerInitialKey);
            this.AddDesignPanel(DesignPanelValueType.ForByLayer, true, true, true, false, true);
            this.AddPanel(panel, 20);
            this.AddHeightPanel("Figure2D");

            SelectPoint sp = new SelectPoint();
            selectPoint = sp;
            sp.CheckLayerAndBaseFloor = true;
            return (true);
        }

        public override void OnStart()
        {
            this.OperationMessage = "点を配置する位置を指定します";
            this.SelectItem = selectPoint;
            this.SetLayerInitial(LayerInitialKey);
        }

        public override void OnEnd()
        {
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
            this.selectPoint.Clear();
            if (this.entity != null)
            {
                this.CancelUpdateEntities();
                entity = null;
                this.Invalidate();
            }
        }

        public override void OnEnter()
        {
            this.CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // The pending reference is dropped first, so the next move creates a fresh entity
            // whichever branch runs.
            this.entity = null;
            if (this.FlushCount > 0)
            {
                this.Undo();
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
        /// <summary>
        /// OnMovePointイベント
        /// </summary>
        /// <param name="tempItem">選択点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // CreatePoint reads tempItem's position, viewport and base floor directly, so a pick
            // item is required here.
            this.CreatePoint(tempItem);
            this.Invalidate();
        }
        /// <summary>
        /// OnLeavePointイベント
        /// </summary>
        public override void OnLeavePoint()
        {
            if (this.entity != null)
            {
                this.CancelUpdateEntities();
                entity = null;
                this.Invalidate();
            }
        }
        /// <summary>
        /// OnSelectChangedPointイベント
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (this.selectPoint.Count >= 1)
            {
                this.CreatePoint(selectPoint[0]);
                StringCollection errs = new StringCollection();
                // When the parameters are invalid, the errors are reported and the pending point
                // is discarded instead of committed.
                if (this.entity.CheckParameters(errs))
                {
                    this.FlushUpdateEntities();
                }
                else
                {
                    Message.Error(errs);
                    this.CancelUpdateEntities();
                }
                this.Invalidate();
                // Clearing the entity and the selection keeps the command running for the next
                // point.
                entity = null;
                selectPoint.Clear();
            }
            else
            {
                if (this.entity != null)
                {
                    this.CancelUpdateEntities();
                    entity = null;
                    this.Invalidate();
                }
            }

        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel panel = new ContextPanel();
            PointCreatePanel lnPanel = new PointCreatePanel();
            lnPanel.InitContextPanel(this.panel);
            panel.AddControl(lnPanel);
            this.AddHeightPanelToContextPanel(panel);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }

        #region プライベート メソッド

        private void CreatePoint(SelectedPoint p1)
        {
            // The entity is created once and then reused, so moving the cursor updates one pending
            // point instead of creating a new one each time.
            if (entity == null)
            {
                entity = (Entities.General.Point)this.CreateEntity(typeof(Entities.General.Point));
            }
            Layout layout;
            Viewport viewport;
            string baseFlor = p1.BaseFloor;
            viewport = p1.Viewport;
            layout = p1.Layout;
            entity.SetCommonMode(layout, viewport, DesignPanel.ModelMode, baseFlor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Location = p1.Point;
            // Indices 0 to 5 map to the combo items of PointCreatePanel in the same order. Any
            // other index, such as -1 with no selection, leaves the previous Type in place.
            switch (panel.KindsOfPoint)
            {
                case 0:
                    entity.Type = PointMark.Type.Valvavan;
                    break;
                case 1:
                    entity.Type = PointMark.Type.Round;
                    break;
                case 2:
                    entity.Type = PointMark.Type.Rectangle;
                    break;
                case 3:
                    entity.Type = PointMark.Type.Cross;
                    break;
                case 4:
                    entity.Type = PointMark.Type.Plus;
                    break;
                case 5:
                    entity.Type = PointMark.Type.CirclePlus;
                    break;
            }
            GC.KeepAlive(this);
        }
        #endregion
    }
}
