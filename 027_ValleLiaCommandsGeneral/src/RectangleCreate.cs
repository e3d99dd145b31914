/*
 * Draws a 2D rectangle entity from picked points in one of three ways chosen on
 * RectangleCreatePanel: two opposite corners (0), center then corner (1), or a single center point
 * sized by the panel's width and height (2). Each pointer move rebuilds a preview rectangle, held
 * in the entity field, through one of the two CreateRectangle overloads. A completed pick checks
 * the parameters, then either commits with FlushUpdateEntities or reports errors and cancels. Mode
 * changes, leaving the point and switching the method all cancel the preview and reset picking.
 * OnInitialize must run before OnStart, which hooks events on the panel it creates.
 */
using System;
using System.Collections.Specialized;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

using Rectangle = ValleLia.Entities.General.Rectangle;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 矩形作図コマンドクラス
    /// </summary>
    public class RectangleCreate : Command
    {
        /// <summary>
        /// Layer key prefix passed both to the layer panel created in OnInitialize and to
        /// SetLayerInitial in OnStart, so both use the same entry.
        /// </summary>
        private const string LayerInitialKey = "図形\\2D図形\\";

        //
        // メンバー変数
        //
        //
        /// <summary>
        /// 図形選択アイテム
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// パネル
        /// </summary>
        private RectangleCreatePanel panel;
        /// <summary>
        /// 矩形
        /// </summary>
        private Rectangle entity;
        /// <summary>
        /// 作図区分
        /// </summary>
        private int processingType;

        //
        // メソッド
        //
        //
        /// <summary>
        /// Constructor
        /// </summary>
        public RectangleCreate()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="args">Arguments</param>
        /// <param name="selectEntity">Select entity</param>
        /// <returns>Processing success status</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any entities already selected are cleared; this command works only from picked
            // points.
            selectEntity.Clear();

            // コマンドパネル作成
            panel = new RectangleCreatePanel();

            AddLayerPanel(LayerPanelValueType.DesignLayer, LayerInitialKey);
            // DesignPanel, added here, supplies the pen colour, width, pattern and paint that
            // CreateRectangle copies onto each rectangle.
            AddDesignPanel(DesignPanelValueType.WithSolidPaint);
            AddPanel(panel, 20);

            AddHeightPanel("Figure2D");

            // 図形選択アイテム
            selectPoint = new SelectPoint
            {
                CheckLayerAndBaseFloor = true,
            };

            return true;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            // パネルイベントフック
            panel.RadioChanged += new EventHandler(RadioChanged);

            // マウス位置ガイド
            SetOperationMessage();

            // 図形選択アイテム
            SelectItem = selectPoint;

            string state = "X,Y";
            selectPoint.Panel.AnglePitch = state;

            SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
            selectPoint.Clear();
        }

        /// <summary>
        /// モードが変更された
        /// </summary>
        public override void OnModeChanged()
        {
            // Any mode change restarts picking from scratch: points are cleared, the base point is
            // reset, and an unfinished preview is cancelled so it does not stay in the drawing.
            selectPoint.Clear();
            selectPoint.SetBasePoint();

            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Enter key pressed at point selecting
        /// </summary>
        public override void OnEnter()
        {
            SelectPoint sp = selectPoint;
            // Enter ends the command only while point picking is active and no point has been
            // picked yet; OnEnterStatus repeats this test so the key is enabled in exactly the
            // same case.
            if ((SelectItem == sp) &&
                (sp.Count == 0))
            {
                // コマンド終了
                CommandEnd();
            }
        }

        /// <summary>
        /// Enter key pressed at point selecting status
        /// </summary>
        /// <param name="status">Status</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;
            SelectPoint sp = selectPoint;
            if ((SelectItem == sp) &&
                (sp.Count == 0))
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// Back key pressed at point selecting
        /// </summary>
        public override void OnBack()
        {
            // While FlushCount is above zero, Back undoes the last step and drops the preview
            // reference; at zero it ends the command instead, so OnBackStatus can enable Back
            // unconditionally.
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

        /// <summary>
        /// Back key pressed at point selecting status
        /// </summary>
        /// <param name="status">Status</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// 点が移動した
        /// </summary>
        /// <param name="tempItem">仮想点画面座標一時アイテム</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Modes 0 and 1 can preview only once the first point exists, stretching from it to
            // the cursor; mode 2 needs no prior pick and previews a panel-sized rectangle centered
            // on the cursor.
            switch (panel.ProssessType)
            {
                case 0:
                case 1:
                    if (selectPoint.Count >= 1)
                    {
                        CreateRectangle(selectPoint[0], tempItem);
                        Invalidate();
                    }
                    break;
                case 2:
                    CreateRectangle(tempItem);
                    Invalidate();
                    break;
            }
        }

        /// <summary>
        /// 点選択が放れた
        /// </summary>
        public override void OnLeavePoint()
        {
            // When the pointer leaves point picking, the preview is cancelled and redrawn away;
            // the picked points stay as they are.
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 点が選択された
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Runs after each pick; the number of picked points decides whether to finish a
            // rectangle, set a base point, or reset.
            switch (panel.ProssessType)
            {
                case 0:
                case 1:
                    if (selectPoint.Count >= 2)
                    {
                        // Second pick: the final rectangle is built from both points, validated by
                        // CheckParameters, then either committed or reported and cancelled;
                        // picking restarts afterwards, so the command keeps running for the next
                        // rectangle.
                        CreateRectangle(selectPoint[0], selectPoint[1]);

                        StringCollection errList = new StringCollection();

                        if (entity.CheckParameters(errList))
                        {
                            // 実更新
                            FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(errList);

                            CancelUpdateEntities();
                        }

                        Invalidate();

                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();

                    }
                    else if (selectPoint.Count == 1)
                    {
                        // After the first pick, that point becomes the base point for the next
                        // pick.
                        Point point = selectPoint[0].Point;

                        selectPoint.SetBasePoint(point);
                    }
                    else
                    {
                        // No points picked: any preview is cancelled and the base point is reset.
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        selectPoint.SetBasePoint();
                    }
                    break;
                case 2:
                    // In mode 2 a single pick completes the rectangle at that center, using the
                    // width and height from the panel.
                    if (selectPoint.Count == 1)
                    {
                        CreateRectangle(selectPoint[0]);

                        StringCollection errList = new StringCollection();

                        if (entity.CheckParameters(errList))
                        {
                            // 実更新
                            FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(errList);

                            CancelUpdateEntities();
                        }

                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;
            }

            // The prompt is refreshed last so it matches the point count left by the branches
            // above.
            SetOperationMessage();
        }

        /// <summary>
        /// Called when contextForm is displayed
        /// </summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets its own RectangleCreatePanel copied from the command's panel;
            // InitContextPanel links the copy back so edits made there are forwarded to the
            // command's panel.
            ContextPanel contextPanel = new ContextPanel();

            RectangleCreatePanel control = new RectangleCreatePanel();
            control.InitContextPanel(panel);

            contextPanel.AddControl(control);
            AddHeightPanelToContextPanel(contextPanel);

            contextForm.Panel = contextPanel;
        }

        /// <summary>
        /// 矩形作成
        /// </summary>
        private void CreateRectangle(SelectedPoint centerPoint)
        {
            // The preview entity is created once and reused on every pointer move until it is
            // committed or cancelled and the field is set back to null.
            if (entity == null)
            {
                entity = CreateEntity(typeof(Rectangle)) as Rectangle;
            }

            entity.SetCommonMode(centerPoint.Layout,
                                 centerPoint.Viewport,
                                 DesignPanel.ModelMode,
                                 centerPoint.BaseFloor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            // The plane comes from the picked point's Normal and Vector, the point itself becomes
            // BasePoint, and the size comes from the panel, not from any pick.
            Point m = centerPoint.Normal;
            Point v = centerPoint.Vector;

            entity.Normal = m;
            entity.Vector = v;
            entity.BasePoint = centerPoint.Point;

            entity.Height = panel.Height;
            entity.Width = panel.Width;
        }

        private void CreateRectangle(SelectedPoint p1, SelectedPoint p2)
        {
            if (entity == null)
            {
                entity = CreateEntity(typeof(Rectangle)) as Rectangle;
            }

            // Layout, viewport and base floor come from the second point, so the latest pick or
            // cursor position decides the drawing context.
            entity.SetCommonMode(p2.Layout,
                                 p2.Viewport,
                                 DesignPanel.ModelMode,
                                 p2.BaseFloor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            Point m = p2.Normal;
            Point v = p2.Vector;

            entity.Normal = m;
            entity.Vector = v;

            // Both points are converted into coordinates on the plane given by p2's normal and
            // vector, so the X and Y differences below are measured along the rectangle's own axes
            // rather than the world axes.
            Matrix ToPlaneMatrix = Matrix.ToPlane(m, v);
            Point point1 = p1.Point * ToPlaneMatrix;
            Point point2 = p2.Point * ToPlaneMatrix;
            Point point3 = p2.Point * ToPlaneMatrix;
            point1.Z = point3.Z;
            Point point4 = p2.Point * ToPlaneMatrix;
            point2.Z = point4.Z;

            if (panel.ProssessType == 0)
            {
                // Mode 0, two opposite corners: BasePoint is the world midpoint and each side is
                // the absolute difference. Example: plane points (0,0) and (300,200) give width
                // 300 and height 200.
                Point centerPoint = (p1.Point + p2.Point) * 0.5;
                entity.BasePoint = centerPoint;

                double xWidth = System.Math.Abs(point1.X - point2.X);
                entity.Width = xWidth;

                double yWidth = System.Math.Abs(point1.Y - point2.Y);
                entity.Height = yWidth;
            }
            else
            {
                // Mode 1, center then corner: the first point is the center, so each side is twice
                // the distance to the corner. Example: center (0,0) and corner (150,-100) give
                // width 300 and height 200.
                entity.BasePoint = p1.Point;

                double xWidth = System.Math.Abs(point1.X - point2.X) * 2.0;
                entity.Width = xWidth;

                double yWidth = System.Math.Abs(point1.Y - point2.Y) * 2.0;
                entity.Height = yWidth;
            }

            Viewport viewport = p2.Viewport;
            // HeightFromZero takes the second point's Z only when there is a viewport with
            // EnabledPointReviseHeight set and the point has a non-empty base floor.
            if ((viewport != null) &&
                (viewport.EnabledPointReviseHeight == true) &&
                (string.IsNullOrEmpty(p2.BaseFloor) == false))
            {
                entity.HeightFromZero = p2.Point.Z;
            }
        }

        /// <summary>
        /// 作図方法の変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioChanged(object sender, EventArgs e)
        {
            // Switching the drawing method discards picked points and any preview, because a pick
            // means something different in each mode.
            SetOperationMessage();

            selectPoint.Clear();
            selectPoint.SetBasePoint();

            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// オペレーションメッセージ設定
        /// </summary>
        private void SetOperationMessage()
        {
            // The prompt depends on the mode and the pick count: mode 0 asks for a corner, then
            // the opposite corner; mode 1 asks for the center, then a corner; mode 2 always asks
            // for the center.
            switch (panel.ProssessType)
            {
                case 0:
                    {
                        OperationMessage = selectPoint.Count switch
                        {
                            1 => "対角にあたる､もう一方の頂点を指定します",
                            _ => "矩形の頂点を指定します",
                        };
                    }
                    break;
                case 1:
                    {
                        OperationMessage = selectPoint.Count switch
                        {
                            1 => "矩形の頂点を指定します",
                            _ => "矩形の中心点を指定します",
                        };
                    }
                    break;
                default:
                    OperationMessage = "矩形の中心点を指定します";
                    break;
            }
        }
    }
}
