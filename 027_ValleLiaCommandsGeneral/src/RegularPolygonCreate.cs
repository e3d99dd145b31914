/*
 * Runs the interactive command that draws a regular polygon. OnInitialize builds the layer,
 * design, argument and height panels and a point selector, and OnStart hooks the panel's method
 * change and makes that selector active. On each cursor move a preview RegularPolygon is rebuilt
 * in the entity field, either from a picked center plus the cursor (panel RadioType1 0) or from
 * the cursor alone, using the panel radius and angle (RadioType1 1). A confirming pick checks the
 * entity with CheckParameters, then flushes or cancels it and resets the selector for the next
 * polygon. Every discard path cancels pending updates, nulls the field and invalidates, in that
 * order.
 */
using System;
using System.Collections.Specialized;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 正多角形作図コマンドクラス
    /// </summary>
    public class RegularPolygonCreate : Command
    {
        #region 変数

        /// <summary>
        /// Collects the picked points: in two-point mode index 0 is the center and index 1 the
        /// second point, in one-point mode index 0 is the center.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Polygon being previewed or committed; null whenever no pending entity exists, which is
        /// what the discard paths test before cancelling.
        /// </summary>
        private RegularPolygon entity;
        /// <summary>
        /// Argument panel read on every preview for method, corners, radius and angle; created in
        /// OnInitialize, so OnStart and the move handlers depend on that having run first.
        /// </summary>
        private RegularPolygonCreatePanel panel;
        /// <summary>
        /// Prefix passed both to AddLayerPanel and to SetLayerInitial, so the layer combo and the
        /// initial layer share one key.
        /// </summary>
        private const string LayerInitialKey = "図形\\2D図形\\";

        #endregion

        #region メソッド

        /// <summary>
        /// コマンドの初期化と作図操作オブジェクトの取得を行う
        /// 初期化に失敗した場合はコマンド処理は実行されない
        /// </summary>
        /// <param name="cmd">コマンド文字列</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">編集対象図形</param>
        /// <returns>初期化成功の有無</returns>
        public override bool OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            // 選択図形をクリアしておく
            selectEntity.Clear();

            // レイヤコンボを追加
            this.AddLayerPanel(LayerPanelValueType.LayerName, LayerInitialKey);
            // 作成高さコンボを追加
            this.AddDesignPanel(DesignPanelValueType.HeightID);
            // コマンド引数パネルを追加
            panel = new RegularPolygonCreatePanel();
            // Registers the panel the command reads from; OnShownContextForm later mirrors its
            // values into a second instance.
            this.AddPanel(panel, 20);
            // 高さ参照パネルを追加
            this.AddHeightPanel("Figure2D");

            // 作図操作オブジェクトを作成
            this.selectPoint = new SelectPoint();
            // Sets the selector's CheckLayerAndBaseFloor flag before it becomes the active
            // SelectItem in OnStart.
            selectPoint.CheckLayerAndBaseFloor = true;

            return true;
        }

        /// <summary>
        /// コマンド開始時の1回のみ呼び出される
        /// </summary>
        public override void OnStart()
        {
            // Subscribed here rather than in OnInitialize; the handler resets any half-finished
            // pick when the drawing method changes.
            panel.RadioChanged += new EventHandler(RadioChanged);

            SetOperationMessage();
            SelectItem = selectPoint;
            base.SetLayerInitial(RegularPolygonCreate.LayerInitialKey);
        }

        /// <summary>
        /// コマンド終了時に1回だけ呼ばれる
        /// </summary>
        public override void OnEnd()
        {
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドモードが変更されたときに呼ばれる
        /// </summary>
        public override void OnModeChanged()
        {
            // Clearing points and the base point puts both methods back at their first pick.
            selectPoint.Clear();          // 作図途中だったら作図操作初期化
            selectPoint.SetBasePoint();

            if (entity != null)
            {
                this.CancelUpdateEntities();      // 作図中の図形をキャンセル
                entity = null;
                Invalidate();                   // ラバーバンド消去のため
            }
        }

        /// <summary>
        /// コンテキスト[確定]アクション
        /// </summary>
        public override void OnEnter()
        {
            // Enter only ends the command when the point selector is active and nothing has been
            // picked yet; with a pick in progress it does nothing.
            SelectPoint sp = selectPoint;

            if ((object)SelectItem == (object)sp && sp.Count == 0)
            {
                this.CommandEnd();       // 何も指定されていなければコマンドを抜ける
            }
        }

        /// <summary>
        /// [確定]アクション（[選択]メニュー、ツールバーの[完了]、[ESC]キー）の可否
        /// </summary>
        public override void OnEnterStatus(Tools.CommandStatus status)
        {
            // Mirrors OnEnter: enabled only in the same state in which OnEnter would end the
            // command.
            status.Enabled = false;

            SelectPoint sp = selectPoint;

            if ((object)SelectItem == (object)sp && sp.Count == 0)
            {
                status.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [戻る]アクション
        /// </summary>
        public override void OnBack()
        {
            // FlushCount counts committed polygons; each Back undoes one, and once none remain
            // Back ends the command.
            if (this.FlushCount > 0)
            {
                this.Undo();             // アンドゥバッファに何かあれば戻す
                entity = null;              // 内部で生成したオブジェクトは取り消す
            }
            else
            {
                this.CommandEnd();     // アンドゥバッファに要素がなければ終了
            }
        }

        /// <summary>
        /// [戻る]アクション（[選択]メニュー、ツールバーの[戻る]、[Z/BackSpace]キー）の可否
        /// </summary>
        public override void OnBackStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 点選択中の移動イベント
        /// </summary>
        /// <param name="tempItem">選択点情報</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Two-point mode previews only after the center is picked; one-point mode previews
            // only before any pick, since its single pick commits immediately.
            if (panel.RadioType1 == 0)
            {
                // 作図方法1:２点を指定して作図
                if (selectPoint.Count >= 1)
                {
                    // Center comes from the stored pick and the second point from the cursor, so
                    // the preview follows the mouse.
                    CreateRegularPolygon(selectPoint[0], tempItem);
                    Invalidate();
                }
                else if (entity != null)
                {
                    this.CancelUpdateEntities();
                    entity = null;
                    Invalidate();
                }
            }
            else if (panel.RadioType1 == 1)
            {
                // 作図方法2:１点を指定して作図
                if (selectPoint.Count == 0)
                {
                    // The cursor acts as the center; size and rotation come from the panel.
                    CreateRegularPolygon(tempItem);
                    Invalidate();
                }
                else if (entity != null)
                {
                    this.CancelUpdateEntities();
                    entity = null;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// 点選択から抜けた時の処理
        /// </summary>
        public override void OnLeavePoint()
        {
            // Drops the preview when point selection is left, so no rubber band stays on screen.
            if (entity != null)
            {
                this.CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 点選択中の確定イベント
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (panel.RadioType1 == 0)
            {
                // Two points complete the polygon; a single point only fixes the center.
                if (selectPoint.Count >= 2)
                {
                    CreateRegularPolygon(selectPoint[0], selectPoint[1]);
                    StringCollection errorMessages = new StringCollection();
                    // Invalid parameters are reported and the pending entity is discarded;
                    // otherwise it is committed and adds to FlushCount for OnBack.
                    if (entity.CheckParameters(errorMessages) == false)
                    {
                        Application.Message.Error(errorMessages);
                        this.CancelUpdateEntities();
                    }
                    else
                    {
                        this.FlushUpdateEntities();
                    }

                    Invalidate();
                    entity = null;
                    selectPoint.Clear();
                    selectPoint.SetBasePoint();
                }
                else if (selectPoint.Count == 1)
                {
                    // Makes the picked center the selector's base point for the next pick.
                    selectPoint.SetBasePoint(selectPoint[0].Point);
                }
                else
                {
                    if (entity != null)
                    {
                        this.CancelUpdateEntities();
                        entity = null;
                        Invalidate();
                    }
                    selectPoint.SetBasePoint();
                }
            }
            else if (panel.RadioType1 == 1 && selectPoint.Count == 1)
            {
                CreateRegularPolygon(selectPoint[0]);
                StringCollection errorMessages = new StringCollection();
                if (entity.CheckParameters(errorMessages) == false)
                {
                    Application.Message.Error(errorMessages);
                    this.CancelUpdateEntities();
                }
                else
                {
                    this.FlushUpdateEntities();
                }

                entity = null;
                selectPoint.Clear();
                selectPoint.SetBasePoint();
            }

            // Refreshed after every pick, because the prompt depends on how many points are held.
            SetOperationMessage();
        }

        /// <summary>
        /// コンテキストフォームが表示される前に呼ばれる
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel contextPanel = new ContextPanel();
            // A second panel instance is built for the context form; InitContextPanel copies the
            // main panel's values and links it back so its edits flow to the main panel.
            RegularPolygonCreatePanel regularPolygonCreatePanel = new RegularPolygonCreatePanel();
            regularPolygonCreatePanel.InitContextPanel(panel);
            contextPanel.AddControl(regularPolygonCreatePanel);

            this.AddHeightPanelToContextPanel(contextPanel);

            contextForm.Panel = contextPanel;
            GC.KeepAlive(this);
        }

        #region 補助メソッド

        /// <summary>
        /// 状況表示欄にメッセージを表示する
        /// </summary>
        private void SetOperationMessage()
        {
            // With RadioType1 0 the prompt after the center depends on RadioType2: 0 asks for a
            // vertex, 1 asks for an edge position; in every other state it asks for the center.
            if (panel.RadioType1 == 0 && panel.RadioType2 == 0)
            {
                if (selectPoint.Count == 1)
                {
                    this.OperationMessage = "正多角形の頂点を指定します";
                }
                else
                {
                    this.OperationMessage = "正多角形の中心点を指定します";
                }
            }
            else if (panel.RadioType1 == 1)
            {
                this.OperationMessage = "正多角形の中心点を指定します";
            }
            else if (panel.RadioType1 == 0 && panel.RadioType2 == 1)
            {
                if (selectPoint.Count == 1)
                {
                    this.OperationMessage = "正多角形の辺の位置を指定します";
                }
                else
                {
                    this.OperationMessage = "正多角形の中心点を指定します";
                }
            }
        }

        /// <summary>
        /// 作図方法の変更イベントハンドラ
        /// </summary>
        private void RadioChanged(object sender, EventArgs e)
        {
            // Prompt is set before clearing, so it reads with a zero point count at that moment.
            SetOperationMessage();
            selectPoint.Clear();
            selectPoint.SetBasePoint();

            if (entity != null)
            {
                this.CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// 作図方法2:一点を指定した場合
        /// </summary>
        private void CreateRegularPolygon(SelectedPoint p1)
        {
            if (entity == null)
            {
                entity = (RegularPolygon)CreateEntity(typeof(RegularPolygon));
            }
            // Mode, plane and base floor all come from the single pick.
            String baseFloor = p1.BaseFloor;
            Viewport viewport = p1.Viewport;
            Layout layout = p1.Layout;
            entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode, baseFloor);		// 作図モードの設定
            Point normal = p1.Normal;
            Point vector = p1.Vector;
            entity.Normal = normal;
            entity.Vector = vector;
            Matrix.ToPlane(normal, vector);
            Matrix.FromPlane(normal, vector);
            // Rotates the reference vector about the normal by the panel angle, e.g. 90 with the
            // default setting.
            Matrix rot = Matrix.RotationV(entity.Normal, this.panel.Angle);
            Point len2 = entity.Vector * rot;
            entity.Vector = len2;
            entity.LayerID = GetLayerID();	// Layerの設定
            entity.PenColor = this.DesignPanel.Color;	// 入力コントロールから色を取得してEntityにセット
            entity.PenWidth = this.DesignPanel.Width;	// 入力コントロールから線幅を取得してEntityにセット
            entity.PenPattern = this.DesignPanel.Pattern;	// 入力コントロールから線種を取得してEntityにセット
            entity.Paint = this.DesignPanel.Paint;
            entity.BasePoint = p1.Point;
            entity.Corners = this.panel.CornersValidated;
            double radius;
            // RadioType2 0 uses the entered value directly as the circumradius. Otherwise the
            // value is the center-to-edge distance and becomes the circumradius by dividing by
            // cos(180°/n); e.g. n 6 and 1000 gives 1000 / cos 30° ≈ 1154.7.
            if (panel.RadioType2 == 0)
            {
                radius = this.panel.Radius;
            }
            else
            {
                double angle = 180.0 / this.panel.CornersValidated;
                double radian = Angle.ToRadian(angle);
                double distance = this.panel.Radius;
                radius = distance / System.Math.Cos(radian);
            }
            entity.Radius = radius;
        }

        /// <summary>
        /// 作図方法1:二点を指定した場合
        /// </summary>
        private void CreateRegularPolygon(SelectedPoint p1, SelectedPoint p2)
        {
            if (entity == null)
            {
                entity = (RegularPolygon)CreateEntity(typeof(RegularPolygon));
            }
            Point point;
            Point destination;
            Matrix matrix;
            Point point1 = p1.Point;
            Point point2 = p2.Point;
            // The drawing plane, view and base floor come from the second point, not the center.
            String baseFloor = p2.BaseFloor;
            Viewport viewport = p2.Viewport;
            Layout layout = p2.Layout;
            entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode, baseFloor);		// 作図モードの設定
            Point normal = p2.Normal;
            Point vector = p2.Vector;
            entity.Normal = normal;
            entity.Vector = vector;
            Matrix matrix1 = Matrix.ToPlane(normal, vector);
            Matrix.FromPlane(normal, vector);
            // Both points are taken into plane coordinates, so AngleXY and DistanceXY below
            // measure within the drawing plane.
            destination = point1 * matrix1;
            point = point2 * matrix1;
            Point destination1 = point2 * matrix1;
            destination.Z = destination1.Z;
            Point destination2 = point2 * matrix1;
            point.Z = destination2.Z;
            entity.LayerID = GetLayerID();	// Layerの設定
            entity.PenColor = this.DesignPanel.Color;	// 入力コントロールから色を取得してEntityにセット
            entity.PenWidth = this.DesignPanel.Width;	// 入力コントロールから線幅を取得してEntityにセット
            entity.PenPattern = this.DesignPanel.Pattern;	// 入力コントロールから線種を取得してEntityにセット
            entity.Paint = this.DesignPanel.Paint;
            entity.BasePoint = p1.Point;
            entity.Corners = this.panel.CornersValidated;
            // RadioType2 0 puts a vertex at the second point: the vector is turned toward it and
            // the radius equals the in-plane distance.
            if (panel.RadioType2 == 0)
            {
                Point point3 = point - destination;
                matrix = Matrix.RotationV(entity.Normal, point3.AngleXY());
                Point normal2 = entity.Vector * matrix;
                entity.Vector = normal2;
                entity.Radius = destination.DistanceXY(point);
            }
            else
            {
                // RadioType2 1 makes the second point an edge position: the vector turns a further
                // 180°/n and the distance is divided by cos(180°/n); e.g. n 4 and distance 100
                // gives a 45° extra turn and a radius of about 141.4.
                Point point4 = point - destination;
                Point normal3 = entity.Normal;
                double angle = 180.0 / this.panel.CornersValidated;
                matrix = Matrix.RotationV(normal3, point4.AngleXY() + angle);
                Point vector1 = entity.Vector * matrix;
                entity.Vector = vector1;
                double angle1 = 180.0 / this.panel.CornersValidated;
                double radius = destination.DistanceXY(point) / System.Math.Cos(Angle.ToRadian(angle1));
                entity.Radius = radius;
            }
            var viewport1 = p2.Viewport;
            // Height is taken from the second point's Z only when its viewport revises point
            // height and a base floor name is present.
            if (viewport1 != null && viewport1.EnabledPointReviseHeight && !string.IsNullOrEmpty(p2.BaseFloor))
            {
                entity.HeightFromZero = p2.Point.Z;
            }
        }
        #endregion

        #endregion
    }
}
