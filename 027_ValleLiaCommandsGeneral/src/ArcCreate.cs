/*
 * Draws an arc in one of four ways chosen by the panel's RadioType. Mode 0 takes a center, then a
 * radius point, then a sweep angle from the angle picker. Mode 1 takes a start point, an end point
 * and a point the arc passes through. Modes 2 and 3 take a single click and read the radius and
 * start/end angles from the panel. Cursor events rebuild one pending Arc, held in entity, through
 * the SetEntity helpers. Selection events either move to the next step (new base point or the
 * angle picker) or check the arc with CheckParameters and then flush or cancel it. After a flush,
 * cancel or undo, entity is set back to null so the next CreateEntity starts a fresh arc.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Message = ValleLia.Application.Message;
using CommandStatus = ValleLia.Tools.CommandStatus;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Matrix = ValleLia.Math.Matrix;
using Angle = ValleLia.Math.Angle;
using Plane = ValleLia.Math.Plane;
using Arc = ValleLia.Entities.General.Arc;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 円弧を作成します
    /// </summary>
    public class ArcCreate : Command
    {
        /// <summary>
        /// 位置設定
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 角度設定
        /// </summary>
        private SelectAngleOnPlane selectAngleOnPlane;

        /// <summary>
        /// パラメータ設定
        /// </summary>
        ArcCreatePanel panel;

        /// <summary>
        /// 作成データ
        /// </summary>
        Arc entity;

        /// <summary>
        /// レイヤの初期値
        /// </summary>
        const string LayerInitialKey = "図形\\2D図形\\";

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンド情報</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">選択図形情報</param>
        /// <returns>成功:true/失敗:false</returns>
        public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
        {
            // 選択図形を解除
            selectEntity.Clear();

            //レイヤー設定欄を追加
            AddLayerPanel(LayerPanelValueType.LayerID, LayerInitialKey);

            // 図面設定欄を追加
            AddDesignPanel(DesignPanelValueType.ColorWidthPattern, true, true, true, false, true);

            // 作図設定を追加
            {
                // The panel supplies RadioType, Radius, StartAngle and EndAngle, which every
                // handler below reads on each event to decide the mode. It must exist before
                // OnStart subscribes to its RadioChanged event.
                panel = new ArcCreatePanel();
                AddPanel(panel, 20);
            }

            // 高さ設定ボタンを追加
            AddHeightPanel("Figure2D");

            // 位置設定
            {
                // One SelectPoint is shared by all modes, and its Count is the step counter that
                // the handlers switch on.
                selectPoint = new SelectPoint();
                selectPoint.CheckLayerAndBaseFloor = true;
            }

            // 角度設定
            selectAngleOnPlane = new SelectAngleOnPlane();

            return true;
        }

        /// <summary>
        /// 開始時
        /// </summary>
        public override void OnStart()
        {
            // レイヤー設定欄初期化
            SetLayerInitial( LayerInitialKey);             // 編集レイヤ

            // Subscribing here means a mode switch in the middle of input runs RadioChanged, so a
            // half-built arc from one mode never carries into another.
            panel.RadioChanged += RadioChanged;

            SetOperationMessage();
            // Input always begins with point picking; only mode 0 later hands input to the angle
            // picker.
            SelectItem = selectPoint;
        }

        /// <summary>
        /// 終了時
        /// </summary>
        public override void OnEnd()
        {
            // Points picked so far are discarded when the command ends.
            selectPoint.Clear();
            GC.KeepAlive( this);
        }

        /// <summary>
        /// モード変更時
        /// </summary>
        public override void OnModeChanged()
        {
            // A drawing-mode change restarts input from the first point and withdraws any
            // unflushed preview, because that preview was built with SetCommonMode values taken
            // under the earlier mode.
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
        /// 閉じるボタンの処理
        /// </summary>
        public override void OnEnter()
        {
            // 閉じる
            SelectPoint pointItem = selectPoint;
            // Enter closes the command only while point picking has no points yet. Once a point is
            // in, or while the angle picker is active, Enter does nothing here.
            if (SelectItem == pointItem && pointItem.Count == 0)
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// 閉じるボタンの処理
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // The enabled state repeats the condition in OnEnter, so the button is enabled only
            // when pressing it would close the command.
            status.Enabled = false;
            SelectPoint pointItem = selectPoint;
            if (SelectItem == pointItem && pointItem.Count == 0)
            {
                status.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 戻るボタン
        /// </summary>
        public override void OnBack()
        {
            // Modes 1 to 3 have no per-point step back. Back undoes the last committed arc if any
            // have been flushed, and otherwise ends the command.
            switch (panel.RadioType)
            {
                case 1:
                case 2:
                case 3:
                    if (FlushCount > 0)
                    {                          // 更新
                        Undo();
                        // The reference is dropped after Undo so that a later move creates a new
                        // Arc instead of reusing the old one.
                        entity = null;
                    }
                    else
                    {
                        CommandEnd();
                    }
                    break;

                default:
                    SelectAngleOnPlane angleItem = selectAngleOnPlane;
                    // In mode 0, Back during the angle step returns to point picking and removes
                    // the last point. It then reruns OnSelectChangedPoint so the base point and
                    // message match the points that remain.
                    if (SelectItem == angleItem)
                    {   // 角度指示
                        SelectItem = selectPoint;
                        selectPoint.Back();
                        OnSelectChangedPoint();
                    }
                    else if (FlushCount > 0)
                    {         // 更新
                        Undo();
                        entity = null;
                    }
                    else
                    {
                        CommandEnd();
                    }
                    break;
            }
        }

        /// <summary>
        /// ひとつ前へ戻る状態を設定
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// カーソル位置が変更された時
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Previews depend on the mode. Modes 2 and 3 show the arc under the cursor before any
            // click. Mode 1 needs the start point first. Mode 0 previews only between the center
            // click and the radius click.
            switch (panel.RadioType)
            {
                case 2:
                    if (selectPoint.Count == 0)
                    {
                        SetEntityOnePoint( tempItem);
                        Invalidate();
                    }
                    break;

                case 3:
                    if (selectPoint.Count == 0)
                    {
                        SetEntityOnePoint( tempItem);
                        Invalidate();
                    }
                    break;

                case 1:
                    if (selectPoint.Count >= 1)
                    {
                        // With one stored point the cursor acts as both end and pass point, and
                        // with two it acts as the pass point.
                        SetEntityPassPoint( tempItem);
                        Invalidate();
                    }
                    break;

                default:
                    if (selectPoint.Count == 1)
                    {
                        // In this step the preview is a full circle whose radius is the projected
                        // distance from the center to the cursor.
                        SetEntity( tempItem);
                        Invalidate();
                    }
                    break;
            }
        }

        /// <summary>
        /// 位置選択モード時にカーソルが外部に出たまま戻ってこない状態でボタンが押されたとき
        /// </summary>
        public override void OnLeavePoint()
        {
            // When the cursor has left the view, the preview is withdrawn rather than committed.
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 位置が選択された時
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            System.Collections.Specialized.StringCollection message;

            switch (panel.RadioType)
            {
                // Mode 2 finishes on one click: the click becomes the center, and radius and
                // angles come from the panel.
                case 2:
                    if (selectPoint.Count == 1)
                    {
                        // 位置情報を図形に設定
                        SetEntityOnePoint( selectPoint[0]);

                        // チェック結果の取得
                        message = new System.Collections.Specialized.StringCollection();
                        // CheckParameters fills the collection with reasons when the arc is
                        // rejected. A rejected arc is reported as an error and cancelled, never
                        // flushed.
                        if (entity.CheckParameters( message))
                        {
                            FlushUpdateEntities();                 //  更新
                        }
                        else
                        {
                            Message.Error(message);
                            CancelUpdateEntities();                //  更新キャンセル
                        }

                        // 次回作成のために作成情報を解除
                        entity = null;
                        // Clearing the points and resetting the base point returns to the first
                        // step, so the next arc can be placed at once in the same mode.
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;

                // Mode 3 follows the same flow as mode 2. The difference is inside
                // SetEntityOnePoint, which treats the click as the meeting point of the end
                // tangents and derives the center from it.
                case 3:
                    if (selectPoint.Count == 1)
                    {
                        // 位置情報を図形に設定
                        SetEntityOnePoint( selectPoint[0]);

                        // チェック結果の取得
                        message = new System.Collections.Specialized.StringCollection();
                        if (entity.CheckParameters( message))
                        {
                            FlushUpdateEntities();                 //  更新
                        }
                        else
                        {
                            Message.Error(message);
                            CancelUpdateEntities();                //  更新キャンセル
                        }

                        // 次回作成のために作成情報を解除
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;

                case 1:
                    // Mode 1 commits on the third point. SetEntityPassPoint is passed null so only
                    // the stored start, end and pass points shape the arc.
                    if (selectPoint.Count >= 3)
                    {
                        // 位置情報を図形に設定
                        SetEntityPassPoint( null);
                        Invalidate();

                        // チェック結果の取得
                        message = new System.Collections.Specialized.StringCollection();
                        if (entity.CheckParameters( message))
                        {
                            FlushUpdateEntities();                 //  更新
                        }
                        else
                        {
                            Message.Error(message);
                            CancelUpdateEntities();                //  更新キャンセル
                        }

                        // 次回作成のために作成情報を解除
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        {
                            Point dp = selectPoint[0].Point;
                            // The start point becomes the base point for picking the end.
                            selectPoint.SetBasePoint( dp);
                        }
                    }
                    else if (selectPoint.Count == 2)
                    {
                        // With start and end picked, the base point moves to their midpoint; start
                        // (0,0) and end (10,0) give (5,0).
                        Point p = (selectPoint[0].Point + selectPoint[1].Point) * 0.5;
                        selectPoint.SetBasePoint( p);
                    }
                    else
                    {
                        // With no points left, any leftover preview is cancelled and the base
                        // point reset.
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        selectPoint.SetBasePoint();
                    }
                    break;

                default:
                    if (selectPoint.Count == 1)
                    {
                        // The center becomes the base point for the radius pick.
                        Point dp = selectPoint[0].Point;
                        selectPoint.SetBasePoint( dp);
                    }
                    else if (selectPoint.Count == 2)
                    {
                        Point dp = selectPoint[0].Point;
                        // The center-to-point vector is moved into the plane given by the second
                        // point's Normal and Vector. Its XY angle becomes the start angle for the
                        // picker, which is set on that plane at the center, limited to 360
                        // degrees, and then takes over input.
                        Point dv = (selectPoint[1].Point - dp);
                        Matrix m = Matrix.ToPlane(selectPoint[1].Normal, selectPoint[1].Vector);
                        dv.op_MultiplicationAssignment(m);
                        double angle = dv.AngleXY();

                        selectAngleOnPlane.SetPlane(DrawingMode, dp, selectPoint[1].Normal, selectPoint[1].Vector, angle, SelectAngleOnPlane.AngleRangeMode.Max360);
                        SelectItem = selectAngleOnPlane;
                    }
                    else
                    {
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        selectPoint.SetBasePoint();
                    }
                    break;
            }

            // The prompt is refreshed after every branch because it depends on both RadioType and
            // the new point count.
            SetOperationMessage();
        }

        /// <summary>
        /// カーソル位置が変更された時
        /// </summary>
        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
        {
            // Each angle move rebuilds the same pending Arc with the new sweep.
            SetEntity( tempItem);
            Invalidate();
        }

        /// <summary>
        /// 角度選択モード時にカーソルが外部に出たまま戻ってこない状態でボタンが押されたとき
        /// </summary>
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
        /// 回転角度をマウスで指定した時
        /// </summary>
        /// <param name="item">指定角度情報</param>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
        {
            // チェック結果の取得
            System.Collections.Specialized.StringCollection message = new System.Collections.Specialized.StringCollection();
            // The arc checked here is the one last built by OnMoveAngleOnPlane. Afterwards input
            // returns to point picking, so the next arc starts again from its center.
            if (entity.CheckParameters( message))
            {
                FlushUpdateEntities();                 //  更新
            }
            else
            {
                Message.Error(message);
                CancelUpdateEntities();                //  更新キャンセル
            }

            // 次回作成のために作成情報を解除
            entity = null;
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SelectItem = selectPoint;
            SetOperationMessage();
        }

        /// <summary>
        /// コマンドパネルの編集を前回も維持した状態で補助画面を表示する時
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets a new ArcCreatePanel filled from the command panel by
            // InitContextPanel, plus the height controls; the handlers keep reading the panel
            // field.
            ContextPanel contextPanel = new ContextPanel();
            ArcCreatePanel p = new ArcCreatePanel();
            p.InitContextPanel(panel);
            contextPanel.AddControl(p);

            AddHeightPanelToContextPanel(contextPanel);

            contextForm.Panel = contextPanel;
            GC.KeepAlive(this);
        }

        #region 内部処理

        /// <summary>
        /// 二次元図形のうち円弧のポジションと半径をセットする
        /// </summary>
        /// <param name="tempAngle">角度選択モード時の現在のカーソル角度</param>
        private void SetEntity(SelectedAngleOnPlane tempAngle)
        {
            // Both center and radius point are needed; with fewer, the call returns without
            // touching entity.
            if (selectPoint.Count < 2)
            {
                GC.KeepAlive(this);
                return;
            }

            // 円弧の中心座標
            SelectedPoint centerpoint = selectPoint[0];

            // 円弧の半径を定義するカーソル座標
            SelectedPoint bendpoint = selectPoint[1];

            // 円弧描画データの作成または取得
            if (entity == null)
            {
                // The Arc is created once and then updated in place on every move until it is
                // flushed or cancelled.
                entity = (Arc)CreateEntity(typeof(Arc));
            }

            // 円弧描画の垂直というのはビューポート画面の垂直というのを基準としたいので…
            var viewvector = Point.ZVector;
            var view = bendpoint.Viewport;
            if (view is not null)
            {
                viewvector = view.Normal;
            }

            // 半径はカーソル位置と中心点の距離であるが、カーソルが円とは異なる平面位置にある場合は、
            // 円の平面上の位置に改めなければいけない。
            var cursor = Plane.Project(centerpoint.Point, bendpoint.Normal, bendpoint.Point, viewvector);

            // レイヤとベースフロアは、とりあえずは選択した二次元図形と同じにする。
            // このベースフロアは高さを調整するために必要なので省略してはいけない。
            var basefloor = bendpoint.BaseFloor;
            var viewport = bendpoint.Viewport;
            var layout = bendpoint.Layout;

            // 平面図形共通要素を登録する
            entity!.SetCommonMode(layout, viewport, DesignPanel!.ModelMode, basefloor);
            entity!.LayerID = GetLayerID();     //  編集中のレイヤで固定する
            entity!.PenColor = DesignPanel!.Color;
            entity!.PenWidth = DesignPanel!.Width;
            entity!.PenPattern = DesignPanel!.Pattern;

            // 三次元図形<平面図形<円弧　の順に伝播する設定を行う
            entity!.Normal = bendpoint.Normal;
            entity!.Vector = bendpoint.Vector;
            entity!.CenterPoint = centerpoint.Point;

            // 半径と角度を決定する。
            // 角度が負の場合は開始角度をずらして正の振り角にする。
            entity!.Radius = centerpoint.Point.Distance(cursor);
            // A negative picker angle is stored as a positive sweep by moving the start back. For
            // start 30 and angle -50, the arc gets start -20 and sweep 50, which covers the same
            // span.
            if (tempAngle.Angle < 0)
            {
                var sweep = tempAngle.Angle;
                var start = selectAngleOnPlane!.StartAngle + sweep;
                entity!.StartAngle = start;
                entity!.SweepAngle = tempAngle.Angle * -1;
            }
            else
            {
                entity!.StartAngle = selectAngleOnPlane!.StartAngle;
                entity!.SweepAngle = tempAngle.Angle;
            }

            // ビューポートの高さ補正対象の場合は高さを設定する
            view = bendpoint.Viewport;
            // Height is taken from the radius point's Z only when the viewport corrects point
            // heights and a base floor is named.
            if (view is not null && view.EnabledPointReviseHeight && !string.IsNullOrEmpty(bendpoint.BaseFloor))
            {
                entity!.HeightFromZero = bendpoint.Point.Z;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開始位置と半径をパネル状態に応じて作成円弧に設定する
        /// </summary>
        /// <param name="tempPoint">作成中の開始位置</param>
        private void SetEntity(SelectedPoint tempPoint)
        {
            // Only the center is required here; the cursor supplies the radius.
            if (selectPoint.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // 円の中心座標
            SelectedPoint centerpoint = selectPoint[0];

            // 円描画データの作成または取得
            if (entity == null)
            {
                entity = (Arc)CreateEntity(typeof(Arc));
            }

            // 作成中の対象の垂直を画面垂直を基準にしたい。
            var viewvector = Point.ZVector;
            var view = tempPoint.Viewport;
            if (view is not null)
            {
                viewvector = view.Normal;
            }

            // 半径はカーソル位置と中心点の距離であるが、カーソルが円とは異なる平面位置にある場合は、
            // 円の平面上の位置に改めなければいけない。
            var cursor = Plane.Project(centerpoint.Point, tempPoint.Normal, tempPoint.Point, viewvector);

            // レイヤとベースフロアは、とりあえずは選択した二次元図形と同じにする。
            // このベースフロアは高さを調整するために必要なので省略してはいけない。
            var basefloor = tempPoint.BaseFloor;
            var viewport = tempPoint.Viewport;
            var layout = tempPoint.Layout;

            // 平面図形共通要素を登録する
            entity!.SetCommonMode(layout, viewport, DesignPanel!.ModelMode, basefloor);
            entity!.LayerID = GetLayerID();     //  編集中のレイヤで固定する
            entity!.PenColor = DesignPanel!.Color;
            entity!.PenWidth = DesignPanel!.Width;
            entity!.PenPattern = DesignPanel!.Pattern;

            // 三次元図形<平面図形<円弧　の順に伝播する設定を行う
            entity!.Normal = tempPoint.Normal;
            entity!.Vector = tempPoint.Vector;
            entity!.CenterPoint = centerpoint.Point;
            entity!.Radius = centerpoint.Point.Distance(cursor);
            // Start 0 and sweep 360 make the mode 0 preview a full circle until the angle step.
            entity!.StartAngle = 0;
            entity!.SweepAngle = 360;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 中心点の位置だけをパネル状態に応じて作成円弧に設定する
        /// </summary>
        /// <param name="tempPoint">作成中の開始位置</param>
        private void SetEntityOnePoint(SelectedPoint tempPoint)
        {
            // 通常円の描画データの作成または取得
            if (entity == null)
            {
                // Used by modes 2 and 3: only the position comes from the point, while radius and
                // angles come from the panel.
                entity = (Arc)CreateEntity(typeof(Arc));
            }

            if (panel.RadioType == 3)
            {
                // Both angles are brought into 0 to 360, and the end is pushed past the start so
                // the span runs counterclockwise. Start 300 and end 60 become 300 and 420, a 120
                // degree span.
                var start = Angle.Revise360(panel.StartAngle);       // ０〜360　の範囲の始点角度
                var end = Angle.Revise360(panel.EndAngle);           // 終点角度
                if (start > end)
                {
                    end += 360;
                }

                // bend is half the span, the angle between the bisector and each end radius; the
                // 300 to 420 span gives 60.
                var bend = (end - start) * 0.5;         // 折曲げ角

                Point vector = tempPoint.Vector;
                Point normal = tempPoint.Normal;

                // それぞれの方向への変換マトリックス群
                var topoint = Matrix.ToPlane(normal, vector);
                var frompoint = Matrix.FromPlane(normal, vector);

                // それぞれの平面座標系に変換
                var center = (start + end) * 0.5;
                // The mid angle, as the bisector direction in radians; 300 to 420 gives 360
                // degrees.
                center = Angle.ToRadian(center);
                var point = tempPoint.Point;
                double distance;
                // The end tangents meet at r / cos(bend) from the center along the bisector. For 0
                // to 90 with r 10, bend 45 gives about 14.14, so the center lands 10 left and 10
                // below the click. At bend 90 the tangents are parallel, so the radius is used;
                // above 90 the meeting point lies on the far side and the distance is negated.
                if (Angle.IsNear(bend, 90))
                {
                    // 直角なので余弦はゼロとなってしまう
                    distance = panel.Radius;
                }
                else if (bend > 90)
                {
                    // 入力半径が弦の幅となってしまう
                    var d = panel.Radius;
                    distance = System.Math.Abs(d / System.Math.Cos(Angle.ToRadian(bend))) * -1;
                }
                else
                {
                    // 入力半径を半径に調整する
                    var d = panel.Radius;
                    distance = System.Math.Abs(d / System.Math.Cos(Angle.ToRadian(bend)));
                }
                // Working in plane coordinates lets the offset be applied to X and Y alone;
                // frompoint maps the result back.
                point.op_MultiplicationAssignment(topoint);

                // それぞれの平面座標系に変換
                var x = System.Math.Cos(center) * distance;
                point.X -= x;
                var y = System.Math.Sin(center) * distance;
                point.Y -= y;

                // 戻して
                point.op_MultiplicationAssignment(frompoint);

                entity.CenterPoint = point;
            }
            else
            {
                // In mode 2 the click is the center itself.
                entity.CenterPoint = tempPoint.Point;
            }

            // レイヤとベースフロアは、とりあえずは選択した二次元図形と同じにする。
            // このベースフロアは高さを調整するために必要なので省略してはいけない。
            var basefloor = tempPoint.BaseFloor;
            var viewport = tempPoint.Viewport;
            var layout = tempPoint.Layout;

            // 平面図形共通要素を登録する
            entity!.SetCommonMode(layout, viewport, DesignPanel!.ModelMode, basefloor);
            entity!.LayerID = GetLayerID();     //  編集中のレイヤで固定する
            entity!.PenColor = DesignPanel!.Color;
            entity!.PenWidth = DesignPanel!.Width;
            entity!.PenPattern = DesignPanel!.Pattern;

            // 三次元図形<平面図形<円弧　の順に伝播する設定を行う
            entity!.Normal = tempPoint.Normal;
            entity!.Vector = tempPoint.Vector;
            // The raw panel angles are stored here; the revised values above are used only to
            // place the center.
            entity!.Radius = panel.Radius;
            entity!.StartAngle = panel.StartAngle;
            entity!.EndAngle = panel.EndAngle;

            // ビューポートの高さ補正対象の場合は高さを設定する
            var view = tempPoint.Viewport;
            if (view is not null && view.EnabledPointReviseHeight && !string.IsNullOrEmpty(tempPoint.BaseFloor))
            {
                entity!.HeightFromZero = tempPoint.Point.Z;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 通過点の位置をパネル状態に応じて作成円弧に設定する
        /// </summary>
        /// <param name="tempPoint">作成中の通過位置</param>
        private void SetEntityPassPoint(SelectedPoint? tempPoint)
        {
            SelectedPoint startpoint = selectPoint[0];

            // 終点がまだない状態
            SelectedPoint endpoint = selectPoint[1];          

            // 通過点がまだない状態
            SelectedPoint passpoint = selectPoint[2];         

            // No start point means there is nothing to build.
            if (selectPoint.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // With one stored point the cursor stands in for both end and pass, which leads to the
            // full-circle branch below; without a cursor nothing is drawn.
            if (selectPoint.Count == 1)
            {
                if (tempPoint == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                endpoint = tempPoint;
                passpoint = tempPoint;
            }
            else if (selectPoint.Count == 2)
            {
                // With two stored points and no cursor, the end doubles as the pass point and
                // again yields the full circle. With three or more, tempPoint is not used.
                if (tempPoint == null)
                {
                    passpoint = endpoint;
                }
                else
                {
                    passpoint = tempPoint;
                }
            }

            // 円弧描画データの作成または取得
            if (entity == null)
            {
                entity = (Arc)CreateEntity(typeof(Arc));
            }

            // 作成中の対象の垂直を画面垂直を基準にしたい。
            var viewvector = Point.ZVector;
            // The pass point supplies the view, layer context and plane for the arc.
            var view = passpoint.Viewport;
            if (view is not null)
            {
                viewvector = view.Normal;
            }

            // レイヤとベースフロアは、とりあえずは選択した二次元図形と同じにする。
            // このベースフロアは高さを調整するために必要なので省略してはいけない。
            var basefloor = passpoint.BaseFloor;
            var viewport = passpoint.Viewport;
            var layout = passpoint.Layout;

            // 平面図形共通要素を登録する
            entity!.SetCommonMode(layout, viewport, DesignPanel!.ModelMode, basefloor);
            entity!.LayerID = GetLayerID();             // 編集中のレイヤで固定する
            entity!.PenColor = DesignPanel!.Color;
            entity!.PenWidth = DesignPanel!.Width;
            entity!.PenPattern = DesignPanel!.Pattern;

            // 三次元図形<平面図形<円弧　の順に伝播する設定を行う
            entity!.Normal = passpoint.Normal;
            entity!.Vector = passpoint.Vector;

            // Start (0,0) and end (10,0) give center (5,0) and radius 5.
            if (endpoint == passpoint)
            {
                // 終点と通過点が等しい場合は開始点と終点の中点を中心とした
                // 全周の円を作る
                var center = Plane.Project(startpoint.Point, passpoint.Normal, endpoint.Point);
                center = (startpoint.Point + center)*0.5;
                entity.CenterPoint = center;
                entity.Radius = entity.CenterPoint.Distance(startpoint.Point);
                entity.StartAngle = 0;
                entity.SweepAngle = 360;
            }
            else
            {
                // 中心点を求める
                var center = GetCenter(passpoint.Normal, passpoint.Vector, startpoint.Point, endpoint.Point, passpoint.Point);
                entity.CenterPoint = center;

                // 半径を求める
                entity.Radius = entity.CenterPoint.Distance(startpoint.Point);

                // 開始点と終点の角度を求める
                var startangle = GetAngle(passpoint.Normal, passpoint.Vector, entity.CenterPoint, startpoint.Point);
                var endangle = GetAngle(passpoint.Normal, passpoint.Vector, entity.CenterPoint, endpoint.Point);

                // 通過点の角度を求める
                var passangle = GetAngle(passpoint.Normal, passpoint.Vector, entity.CenterPoint, passpoint.Point);

                // それぞれが２９０°か３０かという判定ができないので求めた角度を３６０でリバイスしてから
                // ０から３６０に収まるようにできる角度のそれぞれ相互の大きさという形にして判定する
                var sp = Angle.Revise360(startangle);
                var ep = Angle.Revise360(endangle);
                var pp = Angle.Revise360(passangle);
                if (sp > ep)
                    ep += 360;

                if (sp > pp)
                    pp += 360;

                // 角度の大きさを求めて通過点が含まれる範囲から円弧を作る
                if (ep > pp)
                {
                    entity.StartAngle = startangle;
                    entity.EndAngle = endangle;
                }
                else
                {
                    entity.StartAngle = endangle;
                    entity.EndAngle = startangle;
                }
            }

            // ビューポートの高さ補正対象の場合は高さを設定する
            view = passpoint.Viewport;
            if (view is not null && view.EnabledPointReviseHeight && !string.IsNullOrEmpty(passpoint.BaseFloor))
            {
                entity!.HeightFromZero = passpoint.Point.Z;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外周点のx.y軸の回転角度を求める
        /// </summary>
        /// <param name="normal">作成中の領域作成借りの中心が属する平面の法線ベクトル</param>
        /// <param name="vector">作成中の領域作成借りの中心が属する平面のベクトル</param>
        /// <param name="base">作成中の点</param>
        /// <param name="point">作成された点</param>
        /// <returns>回転角度</returns>
        private double GetAngle(Point normal, Point vector, Point @base, Point point)
        {
            // The direction from base to point is measured as an XY angle after both are moved
            // into the plane given by normal and vector.
            Matrix matrix = Matrix.ToPlane(normal, vector);
            @base.op_MultiplicationAssignment(matrix);
            point.op_MultiplicationAssignment(matrix);
            Point direction = point - @base;
            double angle = direction.AngleXY();
            GC.KeepAlive(this);
            return angle;
        }

        /// <summary>
        /// XY平面で指定した三点の中心を求める
        /// </summary>
        /// <param name="normal">作成中の領域作成借りの中心が属する平面の法線ベクトル</param>
        /// <param name="vector">作成中の領域作成借りの中心が属する平面のベクトル</param>
        /// <param name="start">開始点</param>
        /// <param name="end">終了点</param>
        /// <param name="pass">描写点</param>
        /// <returns>中心点</returns>
        private Point GetCenter(Point normal, Point vector, Point start, Point end, Point pass)
        {
            Matrix matrixtoplane = Matrix.ToPlane(normal, vector);
            Matrix matrixfromplane = Matrix.FromPlane(normal, vector);
            start.op_MultiplicationAssignment(matrixtoplane);
            end.op_MultiplicationAssignment(matrixtoplane);
            pass.op_MultiplicationAssignment(matrixtoplane);
            // All three points are forced to the start's plane height so the XY construction below
            // works on one flat plane.
            double distance = start.Z;
            end.Z = distance;
            pass.Z = distance;
            var line = default(Line);
            var line2 = default(Line);
            // Each line starts at a chord midpoint and runs along the chord turned by RotateZ(90).
            // This gives the perpendicular bisectors of start-pass and end-pass, whose crossing is
            // the circle center. Start (0,0), pass (10,0) and end (0,10) cross at (5,5).
            Point mid1 = (start + pass) * 0.5;
            line.S = mid1;
            Point dir1 = start - pass;
            line.E = dir1;
            line.E.RotateZ(90);
            // The line stores an end point rather than a direction, so the turned chord is offset
            // by the midpoint.
            line.E.op_AdditionAssignment(line.S);
            Point mid2 = (end + pass) * 0.5;
            line2.S = mid2;
            Point dir2 = end - pass;
            line2.E = dir2;
            line2.E.RotateZ(90);
            line2.E.op_AdditionAssignment(line2.S);
            Point result = default(Point);
            // When GetCrossPointXY reports no crossing, as with three points in a line, the
            // midpoint of start and end becomes the center.
            if (line.GetCrossPointXY(line2.S, line2.E, ref result))
            {
                result.Z = start.Z;
            }
            else
            {
                result = (start + end) * 0.5;
            }
            // The center is mapped back from plane coordinates to model coordinates.
            result.op_MultiplicationAssignment(matrixfromplane);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// オペレーションメッセージを設定する
        /// </summary>
        private void SetOperationMessage()
        {
            // The prompt follows the same RadioType and Count pairs that the handlers switch on.
            // Modes 2 and 3 need no count check because they finish on a single click.
            if (panel.RadioType == 0)
            {
                if (selectPoint.Count == 1)
                {
                    OperationMessage = "円弧の始点を指定します";
                }
                else if (selectPoint.Count == 2)
                {
                    OperationMessage = "円弧の終点を指定します";
                }
                else
                {
                    OperationMessage = "円弧の中心点を指定します";
                }
            }
            else if (panel.RadioType == 1)
            {
                if (selectPoint.Count == 1)
                {
                    OperationMessage = "円周上の位置をもう一ヶ所､指定します。これは円弧の終点になります";
                }
                else if (selectPoint.Count == 2)
                {
                    OperationMessage = "円弧が通過する位置を指定します";
                }
                else
                {
                    OperationMessage = "円周上の位置を指定します。これは円弧の始点になります";
                }
            }
            else if (panel.RadioType == 2)
            {
                OperationMessage = "円弧の中心点を指定します";
            }
            else
            {
                OperationMessage = "接線の交点にあたる位置を指定します";
            }
        }

        /// <summary>
        /// ラジオボタンがかわった時
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">引数</param>
        private void RadioChanged(object? sender, EventArgs e)
        {
            // A mode change restarts input from the first point and withdraws any preview built
            // under the previous mode.
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SelectItem = selectPoint;
            SetOperationMessage();
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }
        #endregion
    }
}
