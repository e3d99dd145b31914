/*
 * Lets the user pick an entity, then a base position and a viewing direction, and opens the
 * shading view looking from there. OnInitialize and OnStart set up entity selection, point
 * selection and a hidden arrow rubber. OnSelectChangedEntity turns the pick into the base position
 * pointShow and switches to point selection with a tracker. OnMovePoint redraws the arrow through
 * RobotShow, and the next picked point is turned into a distance and angle for ShadingPanelShow.
 * pointShow and rubber.Visible are the shared state: visible means "pick direction", hidden (after
 * a tracker click) means "pick a new base position".
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using Cylinder = ValleLia.Primitives.Cylinder;
using CylinderLean = ValleLia.Primitives.CylinderLean;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 視点からの画面表示
    /// </summary>
    public class ShadingFormOpen : Command
    {
        /// <summary>
        /// Own copy of the panel; ShadingPanelShow reads its Angle, IsDown and IsCurrentViewport
        /// options from here.
        /// </summary>
        private ShadingFormOpenPanel panel;
        private SelectEntity cmdSelectEntity;
        private SelectPoint cmdSelectPoint;
        private RubberOfPrimitive rubber;
        private Cylinder rubberLine;
        private CylinderLean rubberArrow;
        /// <summary>
        /// Base position of the view, shared by selection, tracker, rubber and the final view
        /// position.
        /// </summary>
        private Point pointShow;
        /// <summary>
        /// インスタンスの初期化
        /// </summary>
        public ShadingFormOpen()
        {
            // Lets external reference entities be picked too, which OnSelectChangedEntity reads
            // through ExternalCount.
            this.EnabledSelectExternal = true;
        }
        /// <summary>
        /// トラッカーのクリックイベント
        /// </summary>
        /// <param name="tracker">トラッカー</param>
        /// <param name="e">クリック位置</param>
        public void OnTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            //基準位置の選択操作の開始
            this.OperationMessage = "基準位置を指定します";
            // SetBasePoint with no arguments drops the previous base, and hiding the rubber makes
            // the next pick in OnSelectChangedPoint relocate pointShow instead of finishing the
            // command.
            this.cmdSelectPoint.Clear();
            this.cmdSelectPoint.SetBasePoint();
            this.rubber.Visible = false;
            this.ClearTracker();
        }
        /// <summary>
        /// コマンド処理の初期設定
        /// </summary>
        /// <param name="cmd">コマンドナンバー</param>
        /// <param name="args">コマンド起動時のパラメータ</param>
        /// <param name="selectEntity">Entity選択</param>
        /// <returns>結果</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // True when entities were already selected at launch, local or external; OnBack then
            // ends with ReSelectOnEnd instead of returning to entity selection.
            ObjectStart = selectEntity.Count + selectEntity.ExternalCount > 0;

            //コンテキストパネル
            this.panel = new ShadingFormOpenPanel();
            this.AddPanel(panel, 10);
            //開始時のEntity選択コンポーネント
            this.cmdSelectEntity = selectEntity;
            // Only a single plain pick is wanted, since OnSelectChangedEntity uses just the first
            // selected entity.
            selectEntity.EnabledSelectRange = false;
            selectEntity.EnabledSelectGroup = false;
            selectEntity.AppendMode = false;

            /*点の選択コンポーネント*/
            this.cmdSelectPoint = new SelectPoint();

            return true;
        }
        /// <summary>
        /// 開始処理　要素選択
        /// </summary>
        public override void OnStart()
        {
            //操作メッセージの設定
            this.OperationMessage = "要素を選択します";
            //プロパティーページに設定する選択オブジェクト
            this.SelectItem = this.cmdSelectEntity;

            // Shaft of the direction arrow, a cylinder of radius 100; RobotShow places and sizes
            // it.
            this.rubberLine = new Cylinder
            {
                PenColor = (short)SystemColorNo.Rubber,
                PenPattern = SytemPenPatternNo.Pattern1,
                PenWidth = SystemPenWidthNo.Pen1,
                Paint = PaintFlags.JustOnOff
            };
            this.rubberLine.ShapeOfLower.Radius = 100;
            // Arrow head: with a lower radius of 0.001 and an upper radius of 200 it is a cone
            // whose tip RobotShow puts on pointShow.
            this.rubberArrow = new CylinderLean
            {
                PenColor = (short)SystemColorNo.Rubber,
                PenPattern = SytemPenPatternNo.Pattern1,
                PenWidth = SystemPenWidthNo.Pen1,
                Paint = PaintFlags.JustOnOff
            };
            this.rubberArrow.RadiusOfUpper = 200;
            this.rubberArrow.ShapeOfLower.Radius = 0.001;

            // Stays hidden until a base position exists; its visibility is the mode flag checked
            // by OnSelectChangedPoint, OnMovePoint and OnBack.
            this.rubber = new RubberOfPrimitive();
            this.rubber.Visible = false;
            System.Drawing.Color color = Application.SystemColors.Rubber;
            this.rubber.SetFixColor(color);

            this.rubber.Add(this.rubberLine);
            this.rubber.Add(this.rubberArrow);
            this.AddRubberItem(this.rubber);
        }
        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
            this.rubber.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 要素が選択された
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Local selections take priority; an external entity is used only when no local one is
            // selected.
            SelectedEntity s = null;
            //外部参照も取得
            if (this.cmdSelectEntity.Count > 0)
                s = this.cmdSelectEntity[0];
            else if (this.cmdSelectEntity.ExternalCount > 0)
                s = this.cmdSelectEntity.GetSelectedExternalEntity(0);
            if (s == null)
            {
                GC.KeepAlive(this);
                return;
            }
            //設備のベースポイントを原点にスクリーンを表示
            if (!(s.Entity is Entity entity))
            {
                // A selection that is not an Entity is discarded, leaving the command in entity
                // selection.
                this.cmdSelectEntity.Clear();
                GC.KeepAlive(this);
                return;
            }
            //選択位置
            this.pointShow = s.SelectPoint;
            //ビューポート取得
            Viewport viewport;
            //視線方向を求める
            Point normalEye = Point.ZVector;
            // Without a viewport the view normal stays the Z vector.
            viewport = s.Viewport;
            if (viewport != null)
            {
                normalEye = viewport.Normal;
            }
            //外部参照の位置を求める
            Point entityPoint = entity.BasePoint;
            // External entities keep their base point relative to the reference, so the
            // reference's base point is added to get the drawing position.
            if (entity.IsExternal)
            {
                Point externalPoint = entity.ExternalBasePoint;
                entityPoint += externalPoint;
            }
            //投射面に投射します
            Point projectBase = Plane.Project(entityPoint, normalEye, this.pointShow);
            this.pointShow = projectBase;
            //基準位置の設定
            this.cmdSelectPoint.Clear();
            this.SelectItem = this.cmdSelectPoint;
            this.OperationMessage = "視点方向を指定します";
            this.ShowBasePointTracker();
        }
        /// <summary>
        /// Enter 実行
        /// </summary>
        public override void OnEnter()
        {
            //Entityの選択
            if (this.SelectItem == this.cmdSelectEntity)
            {
                // Enter only ends the command, and only while nothing is selected.
                int count = this.cmdSelectEntity.ExternalCount;
                if (this.cmdSelectEntity.Count + count == 0)
                {
                    this.CommandEnd();
                }
            }
        }
        /// <summary>
        /// Enter 使用可否テスト
        /// </summary>
        /// <param name="status">判定パラメータ</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            //Entityの選択
            if (this.SelectItem == this.cmdSelectEntity)
            {
                int count = this.cmdSelectEntity.ExternalCount;
                // Enter is offered only in entity selection with an empty selection, matching what
                // OnEnter can do.
                status.Enabled = this.cmdSelectEntity.Count + count == 0;
            }
            else
                status.Enabled = false;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Escキーにより実行される
        /// </summary>
        public override void OnBack()
        {
            //基点の選択
            if (this.SelectItem == this.cmdSelectPoint)
            {
                // Rubber visible means the direction is being picked; with a preselected launch
                // the command restarts from scratch.
                if (this.ObjectStart == true && this.rubber.Visible == true)
                {
                    this.ReSelectOnEnd = true;          //修正終了 最初から
                    this.CommandEnd();
                }
                else if (this.rubber.Visible == true)
                {
                    //操作メッセージの設定
                    this.OperationMessage = "要素を選択します";
                    this.cmdSelectEntity.Clear();
                    //プロパティーページに設定する選択オブジェクト
                    this.SelectItem = this.cmdSelectEntity;
                    this.rubber.Visible = false;
                    this.ClearTracker();
                }
                else
                {
                    // Rubber hidden means a tracker click was pending, so Esc restores the current
                    // base position and tracker.
                    this.OperationMessage = "視点方向を指定します";
                    this.ShowBasePointTracker();
                }
            }
            else
            {
                // In entity selection Esc ends the command.
                this.CommandEnd();
            }
        }
        /// <summary>
        /// Escキーの使用可否テスト
        /// </summary>
        /// <param name="status">判定パラメータ</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 点が選択された
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // A cleared selection raises this event too; nothing is done until a point exists.
            if (this.cmdSelectPoint.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            if (this.rubber.Visible)
            {
                //終了
                Point vectorXY = this.cmdSelectPoint[0].Point - this.pointShow;
                //点と点の角度
                Point unit = vectorXY.UnitVector();
                double angle = unit.AngleXY();
                double distance = this.cmdSelectPoint[0].Point.DistanceXY(this.pointShow);
                ShadingPanelShow(distance, angle);
                this.CommandEnd();
            }
            else
            {
                // Rubber hidden means this pick is a new base position, after which a direction
                // pick follows.
                this.pointShow = this.cmdSelectPoint[0].Point;

                this.rubber.Visible = true;
                //点の選択コンポーネント / 視線方向指定
                this.cmdSelectPoint.Clear();
                Point normalSelect = Point.ZVector;

                this.cmdSelectPoint.SetBasePoint(this.pointShow, normalSelect);
                this.OperationMessage = "視点方向を指定します";

                this.ShowBasePointTracker();
            }
        }
        /// <summary>
        /// コンテキストパネル 表示
        /// </summary>
        /// <param name="contextForm">コンテキストパネル</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // A fresh panel is built each time and initialized from the stored one, so settings
            // carry over.
            ShadingFormOpenPanel panel = new ShadingFormOpenPanel();
            panel.InitContextPanel(this.panel);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 点の移動
        /// </summary>
        /// <param name="tempItem">選択中の点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (this.rubber.Visible)
            {
                // Same derivation as in OnSelectChangedPoint, so the preview matches the final
                // view.
                Point vectorXY = tempItem.Point - this.pointShow;
                //点と点の角度
                Point unit = vectorXY.UnitVector();
                double angle = unit.AngleXY();
                double distance = tempItem.Point.DistanceXY(this.pointShow);
                this.RobotShow(distance, angle);
            }
        }
        /// <summary>
        /// Draws an arrow of total length distance pointing from the cursor toward pointShow: the
        /// cone covers the first 30 % from pointShow and the shaft the remaining 70 %. For distance
        /// 1000 the cone spans 0 to 300 and the shaft 300 to 1000.
        /// </summary>
        private void RobotShow(double distance, double angle)
        {
            Point temp = Point.XVector;
            Point unitZ = Point.ZVector;
            // X unit vector turned about Z by angle gives the horizontal direction toward the
            // cursor.
            temp.RotateV(unitZ, angle);
            //ベース
            var point = temp * distance * 0.3;
            var temp1 = this.pointShow + point;
            this.rubberLine.ShapeOfLower.Center = temp1;
            this.rubberLine.ShapeOfLower.Normal = temp;
            Point normalZ = Point.ZVector;
            this.rubberLine.ShapeOfLower.Vector = normalZ;
            this.rubberLine.Depth = distance * 0.7;
            //矢印
            this.rubberArrow.ShapeOfLower.Center = this.pointShow;
            this.rubberArrow.ShapeOfLower.Normal = temp;
            Point normalZ1 = Point.ZVector;
            this.rubberArrow.ShapeOfLower.Vector = normalZ1;
            this.rubberArrow.Depth = distance * 0.3;
        }
        private void ShadingPanelShow(double distance, double angle)
        {
            // Opens the shading form through the main form's command before the view is built.
            string funcName = "Main.ShadingForm";
            //パネル開始
            Application.MainForm.OnCommand(funcName);

            //ビュー情報
            ShadingView view = new ShadingView();
            PointF temp1 = (PointF)pointShow;
            view.Position = temp1;
            // Direction is offset from the picked angle, e.g. angle 0 gives -90.
            view.Direction = (float)(-(angle + 90));
            double elevation;
            // Panel angle tilts the view down or up from 90, e.g. Angle 30 gives 60 when IsDown
            // and 120 otherwise.
            if (this.panel.IsDown)
                elevation = 90 - this.panel.Angle;
            else
                elevation = this.panel.Angle + 90;
            view.Elevation = (float)elevation;

            // The view is moved by -distance on its third axis after direction and elevation are
            // set.
            view.Move(0, 0, (float)-distance);
            if (this.ShadingDocument != null)
            {
                // Existing cut planes are removed so the new view is not clipped by them.
                this.ShadingDocument.CutPlanes.Clear();
                this.ShadingDocument.UpdateCutPlaneFlag();
            }
            if (this.panel.IsCurrentViewport)
            {
                // Fits against the current viewport's ID when chosen; otherwise ID 0 is passed.
                this.ShadingPanelEntityFit(view, this.CurrentViewportID);
            }
            else
            {
                this.ShadingPanelEntityFit(view, 0u);
            }
        }
        private void ShowBasePointTracker()
        {
            //基準位置のトラッカー
            Point normal = Point.ZVector;
            // Point selection is anchored at pointShow so the direction pick works relative to it.
            this.cmdSelectPoint.SetBasePoint(this.pointShow, normal);
            Tracker tracker;
            this.ClearTracker();
            //基準位置のトラッカーを作成
            Trackers trackers = new Trackers();
            tracker = new Tracker();
            tracker.LayoutID = this.CurrentLayout.LayoutID;
            tracker.CursorName = "BasePoint";
            // Clicking the tracker starts choosing a new base position through OnTrackerClicked.
            tracker.Clicked += new TrackerEventHandler(OnTrackerClicked);
            tracker.ToolTipText = "表示位置の変更";
            tracker.ClientColorNo = SystemColorNo.Origin;
            tracker.Viewport = this.CurrentViewport;
            tracker.Point = pointShow;
            trackers.Add(tracker);
            this.AddTrackers(trackers);
            this.Invalidate();

            // Collapses the arrow to zero length at pointShow until OnMovePoint supplies a cursor
            // position.
            this.RobotShow(0, 0);

            this.rubber.Visible = true;
        }
    }
}
