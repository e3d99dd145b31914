/*
 * Creates a triangular face from three picked points, previewing it as the pointer moves. After
 * the first pick the base point moves there with a 15 angle pitch, and after the second it moves
 * to the midpoint of the two picks along their direction. On the third pick the face is validated
 * and then either flushed or cancelled with an error, and picking restarts for the next triangle.
 * SetEntity creates or updates the single preview entity from the picks plus the hover point,
 * taking layer and pen settings from the panels.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    public class TriangleFaceCreate : Command
    {
        private SelectPoint selectPoint;
        private TriangleFace entity;
        private SelectedPoint tempSelectedPoint;

        /// <summary>
        /// Key shared by the layer panel setup and SetLayerInitial, so both use the same initial
        /// layer entry.
        /// </summary>
        private const string LayerInitialKey = "図形\\2D図形\\";

        public TriangleFaceCreate()
        {
        }

        #region Command Method

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any incoming selection is cleared because the command only creates new geometry.
            selectEntity.Clear();
            AddLayerPanel(LayerPanelValueType.Foreground, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.Z);
            selectPoint = new SelectPoint() { CheckLayerAndBaseFloor = true, SelectMode = SelectPoint.SelectModeFlags.ShowBasePointPanel };
            tempSelectedPoint = null;
            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "三角形の頂点を３ヶ所､指定します";
            SelectItem = selectPoint;
            SetLayerInitial(LayerInitialKey);
        }

        public override void OnEnd()
        {
            selectPoint.Clear();
        }

        public override void OnModeChanged()
        {
            // A mode change resets the picks and the base point and drops any preview, so no
            // preview outlives the mode.
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        {
            this.tempSelectedPoint = tempItem;
            SetEntity(tempItem);
            Invalidate();
        }

        public override void OnLeavePoint()
        {
            // The preview is dropped when the pointer leaves, and the next move creates a new one.
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        public override void OnSelectChangedPoint()
        {
            if (selectPoint.Count == 1)
            {
                Math.Point p = selectPoint[0].Point;
                selectPoint.SetBasePoint(p);
                string angle = "15";
                this.selectPoint.Panel.AnglePitch = angle;
            }
            else if (selectPoint.Count == 3)
            {
                // With a null hover point the face is built from the three picks only.
                SetEntity(null);

                StringCollection sc = new StringCollection();

                // CheckParameters fills sc with messages when the face is invalid, and those
                // messages are shown to the user.
                bool result = this.entity.CheckParameters(sc);
                if (result)
                {
                    FlushUpdateEntities();
                }
                else
                {
                    ValleLia.Application.Message.Error(sc);
                    CancelUpdateEntities();
                }
                // The entity and picks are reset, but the command keeps running so another
                // triangle can be drawn.
                entity = null;
                selectPoint.SetBasePoint();
                selectPoint.Clear();
            }
            else if (selectPoint.Count == 2)
            {
                ValleLia.Math.Point p = selectPoint[0].Point;
                ValleLia.Math.Point vector = selectPoint[1].Point - p;

                // For picks (0,0) and (4,2) the base point goes to (2,1) with direction vector
                // (4,2).
                ValleLia.Math.Point center = (selectPoint[0].Point + selectPoint[1].Point) / 2.0;
                selectPoint.SetBasePoint(center, vector);

                string angle = "X,Y";
                this.selectPoint.Panel.AnglePitch = angle;
            }
            else
            {
                // With no picks left, any preview is cancelled and the base point is cleared.
                if (entity != null)
                {
                    CancelUpdateEntities();
                    entity = null;
                    Invalidate();
                }
                selectPoint.SetBasePoint();
            }
        }

        public override void OnEnter()
        {
            // Enter ends the command only while picking is active and nothing is picked; otherwise
            // it does nothing.
            if (this.SelectItem == this.selectPoint && this.selectPoint.Count == 0)
            {
                CommandEnd();
            }
        }

        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = false;
            if (this.SelectItem == this.selectPoint && this.selectPoint.Count == 0)
            {
                status.Enabled = true;
            }
        }

        public override void OnBack()
        {
            // 途中なら戻す
            if (FlushCount > 0)
            {
                // FlushCount above zero means a face has already been flushed in this command, so
                // Back calls Undo instead of ending.
                Undo();
                this.entity = null;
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

        #endregion

        #region Method
        private void SetEntity(SelectedPoint tempPoint)
        {
            // Without any pick or hover point there is nothing to draw.
            if (selectPoint.Count <= 0 && tempPoint == null)
            {
                return;
            }

            // 仮作成
            if (this.entity == null)
            {
                // Created once and reused for every preview until it is flushed or cancelled.
                this.entity = (TriangleFace)CreateEntity(typeof(TriangleFace));
            }

            // 同一面上
            SelectedPoint sp;
            // Before the first pick, the hover point supplies the layout and viewport; after it,
            // the first pick does.
            if (selectPoint[0] == null)
            {
                sp = tempPoint;
            }
            else
            {
                sp = selectPoint[0];
            }
            Layout layout = sp.Layout;
            Viewport viewport = sp.Viewport;
            entity.SetCommonMode(layout, viewport, DesignPanel.ModelMode);

            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            // 座標データ
            List<SelectedPoint> list = new List<SelectedPoint>();

            for (int i = 0; i < selectPoint.Count; i++)
            {
                list.Add(selectPoint[i]);
            }

            if (tempPoint != null)
            {
                list.Add(tempPoint);
            }

            if (list.Count < 3)
            {
                // Missing corners repeat the first point: one pick plus a hover point gives [p0,
                // hover, p0], and a hover point alone gives three copies of it.
                do
                {
                   list.Add(list[0]);
                }
                while (list.Count < 3);
            }

            // The normal and vector of the face come from the first point only.
            Math.Point p3 = list[2].Point, p2 = list[1].Point, p1 = list[0].Point, normal = list[0].Normal, vector = list[0].Vector;
            entity.SetPoint(vector, normal, p1, p2, p3);
        }
        #endregion
    }
}
