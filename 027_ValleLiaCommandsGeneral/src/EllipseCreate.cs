/*
 * Runs an interactive command that draws a flat ellipse in one of four modes chosen on
 * EllipseCreatePanel: a center followed by two radius points, a single center with radii and slope
 * typed into the panel, or two opposite corners of a rectangle that the ellipse either touches on
 * its sides (circumscribed) or passes through at its corners (inscribed). OnInitialize builds the
 * panels and the SelectPoint picker, and OnStart hooks the panel's RadioChanged event and installs
 * the picker. From then on, OnMovePoint rebuilds a preview ellipse in the entity field and
 * OnSelectChangedPoint reacts as each point is fixed. When a mode has all its points, the preview
 * is checked with CheckParameters and either flushed into the drawing or reported and cancelled.
 * Then entity is set back to null and the picker is reset, so the next ellipse starts fresh. A
 * mode change, a point leave or a radio switch discards any pending preview in the same way.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using Ellipse = ValleLia.Entities.General.Ellipse;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    public class EllipseCreate : Command
    {
        /// <summary>
        /// selectPoint collects the fixed points for the current ellipse in pick order. Index 0 is
        /// the center in radius and one-point modes and the first corner in the rectangle modes.
        /// </summary>
        private SelectPoint selectPoint;
        private EllipseCreatePanel panel;
        /// <summary>
        /// entity is the preview ellipse. The SetEntity methods create it on first use and then
        /// update it in place. It is set back to null after every flush, cancel, undo or discard,
        /// so the next build creates a new entity.
        /// </summary>
        private Ellipse entity;
        private Point viewZV;

        /// <summary>現在のレイヤーの初期パスキー</summary>
        private const string LayerInitialKey = "図形\\2D図形\\";

        public EllipseCreate()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Clears any entities that were already selected when the command was invoked, because
            // this command works only from picked points.
            selectEntity.Clear();

            panel = new EllipseCreatePanel();
            AddLayerPanel(LayerPanelValueType.Select, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.Select);
            AddPanel(panel, 20);
            AddHeightPanel("Figure2D");

            // Every pick made through this picker has CheckLayerAndBaseFloor turned on. The
            // callbacks read the picked points back by index.
            selectPoint = new SelectPoint()
            {
                CheckLayerAndBaseFloor = true
            };

            return true;
        }

        /// <summary>コマンドの開始時に呼び出されます</summary>
        public override void OnStart()
        {
            // panel is created in OnInitialize, so OnInitialize has to run before OnStart, or this
            // subscription would dereference null.
            panel.RadioChanged += RadioChanged;
            // 操作メッセージ
            SetOperationMessage();
            // OnEnter and OnEnterStatus compare SelectItem against selectPoint to decide whether
            // Enter may end the command.
            SelectItem = selectPoint;
            SetLayerInitial(LayerInitialKey);
        }

        /// <summary>コマンドの終了時に呼び出されます</summary>
        public override void OnEnd()
        {
            selectPoint.Clear();
            GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
        }

        /// <summary>入力方式の変更処理を行います</summary>
        public override void OnModeChanged()
        {
            // A mode change drops every picked point and resets the base point, so picking
            // restarts at the first point of the current mode.
            selectPoint.Clear();
            selectPoint.SetBasePoint();

            // プレビューを削除する
            if (entity != null)
            {
                // The preview is cancelled, then forgotten, then the view is redrawn without it.
                // The same three steps recur in OnLeavePoint, RadioChanged and the fallback
                // branches of OnSelectChangedPoint.
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>[Enter]キーが押された時に呼び出されます</summary>
        public override void OnEnter()
        {
            SelectPoint tempItem = selectPoint;
            // Enter ends the command only when the picker is active and holds no points. While
            // points are pending, Enter does nothing.
            if (SelectItem == tempItem && tempItem.Count == 0)
            {
                CommandEnd();
            }
        }

        /// <summary>独自定義の[Enter]キーのできるかチェックする時に呼び出されます</summary>
        /// <param name="status">独自定義の[Enter]キー可/不可フラグ</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter starts out disabled and is enabled only under the same condition that OnEnter
            // checks, so the reported state always matches what OnEnter will do.
            status.Enabled = false;
            SelectPoint tempItem = selectPoint;
            if (SelectItem == tempItem && tempItem.Count == 0)
            {
                status.Enabled = true;
            }
            GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
        }

        /// <summary>[ESC]キーが押された時に呼び出されます</summary>
        public override void OnBack()
        {
            // While FlushCount is positive, Esc undoes the last step and clears entity, so no
            // reference to the undone ellipse remains. Only at zero does Esc end the command.
            if (FlushCount > 0)
            {
                // １回前の状態にするアンドゥ
                Undo();
                entity = null;
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>独自定義の[ESC]キーのできるかチェックする時に呼び出されます</summary>
        /// <param name="status">独自定義の[ESC]キー可/不可フラグ</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Esc is always enabled, because OnBack always has an action: either undo or end the
            // command.
            status.Enabled = true;
            GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
        }

        /// <summary>移動した点を処理します</summary>
        /// <param name="tempItem">テンポラリーポイントの選択項目</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            Viewport viewport = tempItem.Viewport;
            if (viewport != null)
            {
                viewZV = viewport.Normal;
            }
            // RadioType selects the mode: 0 is radius, 1 is one-point, 2 is circumscribed
            // rectangle and 3 is inscribed rectangle. Each case previews only at the point count
            // where the moving point is the next point that mode needs.
            switch (panel.RadioType)
            {
                //ラジアス
                case 0:
                    // In radius mode the preview starts once the center is fixed. The second slot
                    // is tested for null to tell whether the moving point stands for the X-radius
                    // point or the Y-radius point.
                    if (selectPoint.Count >= 1)
                    {
                        SelectedPoint selectPoint1 = selectPoint[0];
                        SelectedPoint selectPoint2  = selectPoint[1];
                        if (selectPoint2 == null)
                        {
                            // With only the center fixed, the moving point acts as the X-radius
                            // point and no Y point is passed, so SetEntity previews a circle of
                            // that radius.
                            SetEntity(selectPoint1, tempItem, null);
                        }
                        else
                        {
                            // With the center and the X point fixed, the moving point supplies the
                            // Y radius.
                            SetEntity(selectPoint1, selectPoint2, tempItem);
                        }
                        Invalidate();
                    }
                    break;
                //１点定義
                case 1:
                    // One-point mode previews at the cursor only while nothing is fixed, because
                    // its single pick commits at once in OnSelectChangedPoint.
                    if (selectPoint.Count == 0)
                    {
                        SetEntityOnePoint(tempItem);
                        Invalidate();
                    }
                    break;
                //(長方形)外接
                case 2:
                    if (selectPoint.Count == 1)
                    {
                        // The rectangle modes preview from the fixed first corner to the moving
                        // point as the opposite corner. true selects circumscribed sizing here,
                        // and false in mode 3 selects inscribed sizing.
                        SetEntityRectangle(selectPoint[0], tempItem, true);
                        Invalidate();
                    }
                    break;
                //(長方形)内接
                case 3:
                    if (selectPoint.Count == 1)
                    {
                        SetEntityRectangle(selectPoint[0], tempItem, false);
                        Invalidate();
                    }
                    break;
            }
        }

        /// <summary>点の選択解除された時に処理します</summary>
        public override void OnLeavePoint()
        {
            // プレビューを削除する
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>選択点が決定された時に呼び出されます</summary>
        public override void OnSelectChangedPoint()
        {
            // 入力方式を取得する
            int selectType = panel.RadioType;
            // Each mode commits when its last point arrives. Earlier counts only reconfigure the
            // picker, and any other count falls through to discarding the preview.
            switch (selectType)
            {
                //ラジアス
                case 0:
                    // Three points complete a radius-mode ellipse. It is rebuilt from the fixed
                    // points, validated, and then either flushed or reported and cancelled.
                    if (selectPoint.Count == 3)
                    {
                        SetEntity(selectPoint[0], selectPoint[1], selectPoint[2]);
                        StringCollection errs = new StringCollection();
                        if (entity.CheckParameters(errs))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            ValleLia.Application.Message.Error(errs);
                            CancelUpdateEntities();
                        }
                        // Whatever the outcome, entity is released and the picker is cleared and
                        // set back to pitch "15", so the next ellipse starts again from its
                        // center.
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                        selectPoint.Panel.AnglePitch = "15";
                    }
                    else if (selectPoint.Count == 1)
                    {
                        Point basePoint = selectPoint[0].Point;
                        // The picked center becomes the base point for the X-radius pick, with
                        // pitch "15".
                        selectPoint.SetBasePoint(basePoint);
                        selectPoint.Panel.AnglePitch = "15";
                    }
                    else if (selectPoint.Count == 2)
                    {
                        Point tempVector = selectPoint[1].Point;
                        // setVector is the unit direction from the X-radius point back to the
                        // center. Rotating it 90° about the point's viewport normal, or about the
                        // global Z axis when the point has no viewport, gives the direction
                        // offered for the Y-radius pick. For example, center (0,0,0) and X point
                        // (10,0,0) give setVector (-1,0,0), and the rotated vector lies along the
                        // Y axis.
                        Point setVector = (selectPoint[0].Point - tempVector).UnitVector();
                        Point drawingVector = new Point();
                        if (selectPoint[1].Viewport != null)
                        {
                            Matrix rotMtx = Matrix.RotationV(selectPoint[1].Viewport.Normal, 90);
                            drawingVector = setVector * rotMtx;
                        }
                        else
                        {
                            Matrix rotMtx = Matrix.RotationV(Point.ZVector, 90);
                            drawingVector = setVector * rotMtx;
                        }
                        Point basePoint1 = selectPoint[0].Point;
                        // The center stays the base point, now paired with the perpendicular
                        // direction.
                        selectPoint.SetBasePoint(basePoint1, drawingVector);
                        Point selectedVector = selectPoint[1].Vector;
                        Matrix toPlaneMtx = Matrix.ToPlane(selectPoint[1].Normal, selectedVector);
                        Point point1 = selectPoint[0].Point * toPlaneMtx;
                        Point point2 = selectPoint[1].Point * toPlaneMtx;
                    }
                    else
                    {
                        // プレビューを削除する
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        // For this fallback count the preview is dropped and the base point reset.
                        // Unlike the rectangle-mode fallbacks, the picked points are not cleared
                        // here.
                        selectPoint.SetBasePoint();
                    }
                    break;
                //１点定義
                case 1:
                    if (selectPoint.Count == 1)
                    {
                        // One-point mode commits on its first pick, taking the radii and slope
                        // from the panel.
                        SetEntityOnePoint(selectPoint[0]);
                        StringCollection errs = new StringCollection();
                        if (entity.CheckParameters(errs))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            ValleLia.Application.Message.Error(errs);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;
                //(長方形)外接
                case 2:
                    if (selectPoint.Count == 2)
                    {
                        // Two corners complete a rectangle mode, followed by the same validate,
                        // then flush or cancel, sequence as radius mode.
                        SelectPoint tempPoins = selectPoint;
                        SetEntityRectangle(selectPoint[0], tempPoins[1], true);
                        StringCollection errs = new StringCollection();
                        if (entity.CheckParameters(errs))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            ValleLia.Application.Message.Error(errs);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        Point basePoint = selectPoint[0].Point;
                        // The first corner becomes the base point for the opposite corner, with
                        // pitch "X,Y".
                        selectPoint.SetBasePoint(basePoint);
                        selectPoint.Panel.AnglePitch = "X,Y";
                    }
                    else
                    {
                        // プレビューを削除する
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;
                //(長方形)内接
                case 3:
                    if (selectPoint.Count == 2)
                    {
                        SelectPoint tempPoins = selectPoint;
                        SetEntityRectangle(selectPoint[0], tempPoins[1], false);
                        StringCollection errs = new StringCollection();
                        if (entity.CheckParameters(errs))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            ValleLia.Application.Message.Error(errs);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        Point basePoint = selectPoint[0].Point;
                        selectPoint.SetBasePoint(basePoint);
                        selectPoint.Panel.AnglePitch = "X,Y";
                    }
                    else
                    {
                        // プレビューを削除する
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;
            }
            // 操作メッセージ
            SetOperationMessage();
        }

        /// <summary>指定コンテキストフォーム表示時に呼ばれます</summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets its own EllipseCreatePanel, filled from the live panel through
            // InitContextPanel, plus the height panel.
            ContextPanel contextPanel = new ContextPanel();
            EllipseCreatePanel contextFormPanel = new EllipseCreatePanel();
            contextFormPanel.InitContextPanel(panel);
            contextPanel.AddControl(contextFormPanel);
            AddHeightPanelToContextPanel(contextPanel);
            contextForm.Panel = contextPanel;
            GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
        }

        /// <summary>操作メッセージをセットします</summary>
        private void SetOperationMessage()
        {
            // 作図方法
            if (panel.RadioType == 0)
            {
                // ラジアス
                if (selectPoint.Count == 1)
                {
                    // The prompt names the next point expected. With one point fixed it asks for
                    // the X-radius point, with two for the Y-radius point at a right angle, and
                    // otherwise for the center.
                    OperationMessage = "楕円の円周上の位置を指定します。これは横半径になります";
                }
                else if (selectPoint.Count == 2)
                {
                    OperationMessage = "90°直行する方向で、楕円の円周上の位置をもう1ヶ所、指定します。これは縦半径になります";
                }
                else
                {
                    OperationMessage = "楕円の中心点を指定します";
                }
            }
            else if (panel.RadioType == 1)
            {
                // １点定義
                OperationMessage = "楕円の中心点を指定します";
            }
            else if (panel.RadioType == 2)
            {
                // 外接(長方形を考えた場合、楕円は長方形に接する)
                if (selectPoint.Count == 1)
                {
                    // The rectangle prompts ask for the second corner once one corner is fixed,
                    // and for the first corner otherwise. The final else covers mode 3 and any
                    // other RadioType value.
                    OperationMessage = "楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";
                }
                else
                {
                    OperationMessage = "楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";
                }
            }
            else
            {
                // 内接(長方形を考えた場合、楕円は長方形に内接する)
                if (selectPoint.Count == 1)
                {
                    OperationMessage = "楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";
                }
                else
                {
                    OperationMessage = "楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";
                }
            }
        }

        /// <summary>ラジオボタンの選択が変更された時に呼び出されます</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">イベント引数</param>
        void RadioChanged(object sender, EventArgs e)
        {
            // Mode 0 gets pitch "15" and modes 2 and 3 get "X,Y". Mode 1 leaves the current pitch
            // as it is.
            if (panel.RadioType == 0)
            {
                // ラジアス
                selectPoint.Panel.AnglePitch = "15";
            }
            else if (panel.RadioType == 2 || panel.RadioType == 3)
            {
                // 外接(長方形を考えた場合、楕円は長方形に接する)
                // 内接(長方形を考えた場合、楕円は長方形に内接する)
                selectPoint.Panel.AnglePitch = "X,Y";
            }
            // 操作メッセージ
            SetOperationMessage();
            // 点の選択解除
            selectPoint.Clear();
            // Switching mode clears every picked point, so a half-entered ellipse from the
            // previous mode is discarded along with its preview.
            selectPoint.SetBasePoint();

            // プレビューを削除する
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        // ラジアス
        private void SetEntity(SelectedPoint centerPoint, SelectedPoint xRadiusPoint, SelectedPoint yRadiusPoint)
        {
            // tempZPoint is the latest point in play: the Y-radius point when one is given,
            // otherwise the X-radius point. Its layout, viewport, normal, vector, plane height and
            // base floor define the ellipse.
            SelectedPoint tempZPoint = yRadiusPoint;
            if (yRadiusPoint == null)
            {
                tempZPoint = xRadiusPoint;
            }
            if (entity == null)
            {
                // The entity is created only once per ellipse and then updated in place on each
                // move until it is flushed or cancelled.
                entity = (Ellipse)CreateEntity(typeof(Ellipse));
            }

            entity.SetCommonMode(tempZPoint.Layout, tempZPoint.Viewport, DesignPanel.ModelMode, tempZPoint.BaseFloor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            // 座標を平面状態にする為のマトリクス
            Matrix toPlaneMtx = Matrix.ToPlane(tempZPoint.Normal, tempZPoint.Vector);
            
            // 法線・方向の座標を３次元に戻す為のマトリクスです。
            Matrix toXYZMtx = Matrix.FromPlane(tempZPoint.Normal, tempZPoint.Vector);

            // 平面状態にする
            Point startPoint = centerPoint.Point * toPlaneMtx;
            // The center and the X point are projected into tempZPoint's plane, and both are given
            // that point's plane Z, so the radius below is measured within that plane.
            Point secondPoint = xRadiusPoint.Point * toPlaneMtx;
            startPoint.Z = (tempZPoint.Point * toPlaneMtx).Z;
            secondPoint.Z = (tempZPoint.Point * toPlaneMtx).Z;

            entity.Normal = tempZPoint.Normal;
            // The in-plane direction from the center to the X point becomes the ellipse's X
            // direction. For example, center (0,0) and X point (30,40) give Vector (0.6,0.8) and
            // RadiusX 50.
            Point tempVec = secondPoint - startPoint;
            Point vec = tempVec.UnitVector();
            entity.Vector = vec;
            entity.BasePoint = startPoint;

            entity.RadiusX = startPoint.Distance(secondPoint);
            // RadiusY starts out equal to RadiusX, so without a Y point the result is a circle.
            entity.RadiusY = startPoint.Distance(secondPoint);
            if (yRadiusPoint != null)
            {
                Point yPoint = yRadiusPoint.Point * toPlaneMtx;
                yPoint.Z = (tempZPoint.Point * toPlaneMtx).Z;
                // With a Y point, RadiusY is Line.Distance of the projected Y point against the
                // center and the X point, at the same plane height.
                entity.RadiusY = Line.Distance(startPoint, secondPoint, yPoint);
            }

            // ３次元の状態に戻します
            Point pt = entity.BasePoint;
            // FromPlane maps the base point and the vector back to 3D coordinates.
            pt *= toXYZMtx;
            entity.BasePoint = pt;

            Point vt = entity.Vector;
            vt *= toXYZMtx;
            entity.Vector = vt;

            startPoint *= toXYZMtx;
            // The difference between the original center and its flattened, restored copy is added
            // to the base point. This carries back the offset that was removed when its Z was
            // overwritten with tempZPoint's plane height.
            Point tempVec3 = centerPoint.Point - startPoint;
            Point pt3 = entity.BasePoint + tempVec3;
            entity.BasePoint = pt3;

            // 作図平面を設定する
            Viewport viewport = tempZPoint.Viewport;
            // When the viewport revises point heights and the point has a non-empty base floor,
            // the point's Z is stored as HeightFromZero.
            if (viewport != null && viewport.EnabledPointReviseHeight && !String.IsNullOrEmpty(tempZPoint.BaseFloor))
            {
                entity.HeightFromZero = tempZPoint.Point.Z;
            }
            GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
        }

        // １点定義
        private void SetEntityOnePoint(SelectedPoint centerPoint)
        {
            if (entity == null)
            {
                entity = (Ellipse)CreateEntity(typeof(Ellipse));
            }

            entity.SetCommonMode(centerPoint.Layout, centerPoint.Viewport, DesignPanel.ModelMode, centerPoint.BaseFloor);
            entity.Normal = centerPoint.Normal;
            // The ellipse lies in the center point's plane. Its X direction is the point's vector
            // rotated about the normal by panel.Slope.
            entity.Vector = centerPoint.Vector;
            Matrix rotMtx = Matrix.RotationV(entity.Normal, panel.Slope);
            Point vctr = entity.Vector * rotMtx;
            entity.Vector = vctr;

            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            // The center is used exactly as picked, without plane projection, and both radii come
            // straight from the panel.
            entity.BasePoint = centerPoint.Point;
            entity.RadiusX = panel.RadiusX;
            entity.RadiusY = panel.RadiusY;
            GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
        }

        // 外接内接
        private void SetEntityRectangle(SelectedPoint cornerPoint1, SelectedPoint cornerPoint2, bool circumscribed)
        {
            if (entity == null)
            {
                entity = (Ellipse)CreateEntity(typeof(Ellipse));
            }

            // The second corner supplies the layout, viewport, plane and base floor, the same role
            // tempZPoint plays in radius mode.
            entity.SetCommonMode(cornerPoint2.Layout, cornerPoint2.Viewport, DesignPanel.ModelMode, cornerPoint2.BaseFloor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;
            
            // 座標を平面状態にする為のマトリクス
            Matrix toPlaneMtx = Matrix.ToPlane(cornerPoint2.Normal, cornerPoint2.Vector);

            // 法線・方向の座標を３次元に戻す為のマトリクスです。
            Matrix toXYZMtx = Matrix.FromPlane(cornerPoint2.Normal, cornerPoint2.Vector);

            // 平面状態にする
            Point startPoint = cornerPoint1.Point * toPlaneMtx;
            Point secondPoint = cornerPoint2.Point * toPlaneMtx;
            // Both corners are given the second corner's plane Z, so the rectangle is read within
            // that plane.
            startPoint.Z = (cornerPoint2.Point * toPlaneMtx).Z;
            secondPoint.Z = (cornerPoint2.Point * toPlaneMtx).Z;

            entity.Normal = cornerPoint2.Normal;
            // The X direction follows the second corner's vector, so the rectangle's width and
            // height are taken along the plane's X and Y axes.
            entity.Vector = cornerPoint2.Vector;

            // The base point is the midpoint of the two corners in plane coordinates.
            Point tempVec = (startPoint + secondPoint) / 2;
            entity.BasePoint = tempVec;
            const double secondSectionAngle = System.Math.PI / 4;
            if (circumscribed)
            {
                // Circumscribed sizing uses half the rectangle's width and height as the radii, so
                // the ellipse touches each side. Corners (0,0) and (40,20) give RadiusX 20 and
                // RadiusY 10.
                double xRadius = System.Math.Abs(startPoint.X - secondPoint.X) * 0.5;
                entity.RadiusX = xRadius;
                double yRadius = System.Math.Abs(startPoint.Y - secondPoint.Y) * 0.5;
                entity.RadiusY = yRadius;
            }
            else
            {
                double xRadius = System.Math.Abs(startPoint.X - secondPoint.X) * 0.5;
                double yRadius = System.Math.Abs(startPoint.Y - secondPoint.Y) * 0.5;
                // Inscribed sizing divides by sin 45°, which scales each half-side by √2, and
                // RadiusY keeps the same ratio. This puts the rectangle's corners on the ellipse,
                // since (x/√2x)²+(y/√2y)²=1. Corners (0,0) and (40,20) give RadiusX ≈ 28.28 and
                // RadiusY ≈ 14.14.
                double sinXRadius = xRadius / System.Math.Sin(secondSectionAngle);
                entity.RadiusX = sinXRadius;
                double sinYRadius = entity.RadiusX * yRadius / xRadius;
                entity.RadiusY = sinYRadius;
            }

            // ３次元の状態に戻します
            Point pt = entity.BasePoint;
            pt *= toXYZMtx;
            entity.BasePoint = pt;

            startPoint *= toXYZMtx;
            // As in SetEntity, the offset lost by flattening the first corner is added back to the
            // base point.
            Point tempVec3 = cornerPoint1.Point - startPoint;
            Point pt3 = entity.BasePoint + tempVec3;
            entity.BasePoint = pt3;

            // 作図平面を設定する
            Viewport viewport = cornerPoint2.Viewport;
            if (viewport != null && viewport.EnabledPointReviseHeight && !String.IsNullOrEmpty(cornerPoint2.BaseFloor))
            {
                entity.HeightFromZero = cornerPoint2.Point.Z;
            }
            GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
        }
    }
}
