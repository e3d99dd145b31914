/*
 * Lets the user frame a box-shaped range over the InfiPoints project's point data and turns it
 * into up to six orthographic images placed in the drawing as one group. An outer cube rubber band
 * holds the range. An optional inner cube, inset by six margins from the direction panel, sets
 * each image's cut-off, and a cross point marks the middle of the outer cube. Clicking a handle
 * saves the current sizes in the backup fields, records the operation in backupValueName and hands
 * input to a point, axis or angle selector. Move callbacks reshape the cubes, leave callbacks
 * restore them from the backups, and select callbacks commit the change and mark the images stale.
 * Enter rebuilds stale images and keeps them, while ending any other way undoes the images still
 * held in entities.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Primitives;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Entities.General;
using static ValleLia.Application;

using Point = ValleLia.Math.Point;
using View = ValleLia.Math.View;
using Cube = ValleLia.Primitives.Cube;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 調査するインフィポイントの範囲を作成する
    /// </summary>
    public class InfiPointsImageCreate : Command
    {
        /// <summary>
        /// Set in OnInitialize when the second argument is exactly "InfiPointsSetting". The margins
        /// then cannot be edited, and OnStart calls OnEnter right after building, so the images
        /// made there are kept and the command ends without user edits.
        /// </summary>
        private bool fromInfipointsSetting;

        /// <summary>
        /// トラッカーを表示しているビューポート
        /// </summary>
        private Viewport trackerViewport = null;

        /// <summary>
        /// 出力対象図形
        /// </summary>
        private DbEntities entities = null;

        /// <summary>
        /// 図形の再作成が必要かどうかの状態
        /// </summary>
        private bool updateImage = false;

        /// <summary>
        /// イベントハンドラ処理を行わない状態かどうかのフラグ
        /// </summary>
        private bool skipEvent;

        /// <summary>
        /// 位置の変更操作を行う事が出来る図形
        /// </summary>
        private SelectPoint selectPoint = null;

        /// <summary>
        /// 方向と距離の変更操作を行う事が出来る図形
        /// </summary>
        private SelectVectorOnAxis selectVector = null;

        /// <summary>
        /// 回転の変更操作を行う事が出来る図形
        /// </summary>
        private SelectAngleOnPlane selectAngle = null;

        /// <summary>
        /// 高さ設定に関わる部分を表示するパネル
        /// </summary>
        private InfiPointsImageCreateHeightPanel heightPanel = null;

        /// <summary>
        /// 方向の設定に関わる部分を表示するパネル
        /// </summary>
        private InfiPointsImageCreateDirectionPanel directionPanel = null;

        /// <summary>
        /// ラバーバンド
        /// </summary>
        private RubberOfPrimitive rubber = null;

        /// <summary>
        /// 外側の範囲を表示するラバーバンド
        /// </summary>
        private Cube rubberCube = null;

        /// <summary>
        /// 位置参照点を表示するラバーバンド
        /// </summary>
        private ValleLia.Primitives.Point rubberPoint = null;

        /// <summary>
        /// 内部の範囲を表示するラバーバンド
        /// </summary>
        private RubberOfPrimitive innerRubber = null;

        /// <summary>
        /// 内部の範囲を表示するラバーバンド
        /// </summary>
        private Cube rubberInnerCube = null;

        /// <summary>
        /// 操作の基準値、対象(寸法を表す)の操作前の値
        /// </summary>
        private double backupValue = 0.0;

        /// <summary>
        /// 操作の基準値、対象(位置を表す)の操作前の値
        /// </summary>
        private Point backupPoint;

        /// <summary>
        /// 操作の基準値、対象(寸法を表す)の操作前の値
        /// </summary>
        private double backupInnerValue = 0.0;

        /// <summary>
        /// 操作の基準位置、対象(位置を表す)の操作前の値
        /// </summary>
        private Point backupInnerPoint;
        
        /// <summary>
        /// 回転の操作で使う(Innerの)回転前の位置
        /// </summary>
        private Point backupInnerPointRotate;

        /// <summary>
        /// 値の種類判別用の名前
        /// </summary>
        private string backupValueName;

        /// <summary>
        /// レイヤーの初期値
        /// </summary>
        private const string LayerInitialKey = "図形\\2D図形\\";

        /// <summary>
        /// 最小のラバーサイズ
        /// </summary>
        private const int MinRubberSize = 100;

        /// <summary>
        /// 初期距離
        /// </summary>
        private const int InitialDistance = 1000;

        //-------------------------------------------------------------------------------------
        /// <summary>
		/// コンストラクタ
		/// </summary>
        public InfiPointsImageCreate()
        {
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// ラバーの横幅の最小値
        /// </summary>
        private double MinRubberWidthIncludeInnerRubber
        {
            // Smallest outer width that still leaves the inner cube at least MinRubberSize wide
            // between the left and right margins; with the default margins this is 1000 + 1000 +
            // 100 = 2100. Outer width drags below it are ignored while margins are enabled.
            get
            {
                double w = this.directionPanel.LeftDistance + this.directionPanel.RightDistance + MinRubberSize;
                GC.KeepAlive(this);
                return w;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// ラバーの高さの最小値
        /// </summary>
        private double MinRubberHeightIncludeInnerRubber
        {
            // Smallest outer height that leaves MinRubberSize for the inner cube between the top
            // and bottom margins, 2100 with the defaults; used by the Top and Bottom drags and by
            // directionPanel_DirectionChanged.
            get
            {
                double h = this.directionPanel.BottomDistance + this.directionPanel.TopDistance + MinRubberSize;
                GC.KeepAlive(this);
                return h;
            }
        }
        
        //-------------------------------------------------------------------------------------
        /// <summary>
        /// ラバーの奥行きの最小値
        /// </summary>
        private double MinRubberDepthIncludeInnerRubber
        {
            // Smallest outer depth that leaves MinRubberSize between the lower and upper margins,
            // 2100 with the defaults; heightPanel_HeightChanged raises the depth to this value
            // when margins are enabled.
            get
            {
                double d = this.directionPanel.LowerDistance + this.directionPanel.UpperDistance + MinRubberSize;
                GC.KeepAlive(this);
                return d;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 右側に指定できる最大の範囲
        /// </summary>
        private double MaxRightDistance
        {
            // Largest right margin that keeps the inner width at least MinRubberSize: outer width
            // minus left margin minus 100, e.g. 10000 - 1000 - 100 = 8900. OnMoveVectorOnAxis also
            // uses it as the cap on the inner width while the InnerRight edge is dragged.
            get
            {
                double d = this.rubberCube.ShapeOfLower.Width - this.directionPanel.LeftDistance - MinRubberSize;
                GC.KeepAlive(this);
                return d;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 左側に指定できる最大の範囲
        /// </summary>
        private double MaxLeftDistance
        {
            // Largest left margin, outer width minus the right margin minus 100; it also caps the
            // inner width during an InnerLeft drag.
            get
            {
                double d = this.rubberCube.ShapeOfLower.Width - this.directionPanel.RightDistance - MinRubberSize;
                GC.KeepAlive(this);
                return d;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 上側に指定できる最大の範囲
        /// </summary>
        private double MaxTopDistance
        {
            // Largest top margin, outer height minus the bottom margin minus 100; it also caps the
            // inner height during an InnerBottom drag.
            get
            {
                double d = this.rubberCube.ShapeOfLower.Height - this.directionPanel.BottomDistance - MinRubberSize;
                GC.KeepAlive(this);
                return d;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 下側に指定できる最大の範囲
        /// </summary>
        private double MaxBottomDistance
        {
            // Largest bottom margin, outer height minus the top margin minus 100; it also caps the
            // inner height during an InnerTop drag.
            get
            {
                double d = this.rubberCube.ShapeOfLower.Height - this.directionPanel.TopDistance - MinRubberSize;
                GC.KeepAlive(this);
                return d;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 上方面方向に指定できる最大の範囲
        /// </summary>
        private double MaxUpperDistance
        {
            // Largest upper margin, outer depth minus the lower margin minus 100, e.g. 3000 - 1000
            // - 100 = 1900; it also caps the inner depth during an InnerUpper drag.
            get
            {
                double d = this.rubberCube.Depth - this.directionPanel.LowerDistance - MinRubberSize;
                GC.KeepAlive(this);
                return d;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 下方面方向に指定できる最大の範囲
        /// </summary>
        private double MaxLowerDistance
        {
            // Largest lower margin, outer depth minus the upper margin minus 100; it also caps the
            // inner depth during an InnerLower drag.
            get
            {
                double d = this.rubberCube.Depth - this.directionPanel.UpperDistance - MinRubberSize;
                GC.KeepAlive(this);
                return d;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
		/// コマンドの有効無効状態を取得
		/// </summary>
		public static void OnCommandStatus(
            string[] cmd,
            string[] args,                  // 0:InfiPoints, 1:ImageCreate
            Databases.Database database,
            SelectEntity selectEntity,
            CommandStatus status)
        {
			// Enabled only while the database has a shading document with an InfiPoints project,
			// the same condition OnStart checks before it builds anything.
			status.Enabled = database.ShadingDocument != null && database.ShadingDocument.InfiPointsProject != null;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// コマンド開始前の条件テストや、選択状態図形のチェックなど初期化処理を行う。
		/// </summary>
		public override bool OnInitialize(
			string[] cmd,
			string[] args,			// 0:InfiPoints, 1:ImageCreate
			SelectEntity selectEntity)
		{
            // Without the add-in an error is shown and false is returned, so no panels or
            // selectors are created.
            if(!Info.InfiPointsAddin)
            {
                Application.Message.Error("Please add the add-in.");
                GC.KeepAlive(this);
                return false;
            }

            // Any preselected entities are dropped, because the command works only on its own
            // rubber bands and images.
            selectEntity.Clear();

            // Only the two-argument form whose second argument is "InfiPointsSetting" selects the
            // automatic path. Every other argument list runs the interactive command.
            fromInfipointsSetting = args.Length == 2 && args[1] == "InfiPointsSetting";
            // Held true until OnStart has built the rubbers and images, so layer and direction
            // events raised during setup do not mark the images stale.
            this.skipEvent = true;

            // The three selectors are created once and reused. TrackerClickedEvent assigns one of
            // them to SelectItem depending on the handle clicked: point for Move, angle for
            // Rotate, and axis for every edge or face handle.
            this.selectPoint = new SelectPoint();
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.ClickMove;

            this.selectVector = new SelectVectorOnAxis();

            this.selectAngle = new SelectAngleOnPlane();

            // 標準レイヤー
            this.AddLayerPanel(LayerPanelValueType.TopOnly, LayerInitialKey);

            // 高さ設定パネル
            this.heightPanel = new InfiPointsImageCreateHeightPanel(this.FloorHeightSetting);
            // Height edits resize the outer cube's base and depth, the viewport bar button shows
            // the images already created, and the update button rebuilds the images at once
            // without waiting for Enter.
            this.heightPanel.HeightChanged += new EventHandler(heightPanel_HeightChanged);
            this.heightPanel.ViewportBarButtonClick += new EventHandler(heightPanel_ViewportBarButtonClick);
            this.heightPanel.UpdateImageButtonClick += new EventHandler(heightPanel_UpdateImageButtonClick);
            this.AddPanel(this.heightPanel, 20);

            // 方向設定パネル
            this.directionPanel = new InfiPointsImageCreateDirectionPanel();
            // The checkbox event turns the inner cube on or off. Each of the six distance events
            // clamps its own margin and reshapes the inner cube so that one face stays fixed.
            this.directionPanel.DirectionValueBoxChanged += new EventHandler(directionPanel_DirectionChanged);
            this.directionPanel.UpperDistanceChanged += new EventHandler(this.directionPanel_UpperDistanceChanged);
            this.directionPanel.LowerDistanceChanged += new EventHandler(this.directionPanel_LowerDistanceChanged);
            this.directionPanel.TopDistanceChanged += new EventHandler(this.directionPanel_TopDistanceChanged);
            this.directionPanel.BottomDistanceChanged += new EventHandler(this.directionPanel_BottomDistanceChanged);
            this.directionPanel.RightDistanceChanged += new EventHandler(this.directionPanel_RightDistanceChanged);
            this.directionPanel.LeftDistanceChanged += new EventHandler(this.directionPanel_LeftDistanceChanged);
            // All six margins start at InitialDistance. SetRubberInnerCube reads them in OnStart
            // to place the inner cube, so they must be set before the command starts.
            this.directionPanel.SetDistance(InitialDistance, InitialDistance, InitialDistance, InitialDistance, InitialDistance, InitialDistance);
            this.AddPanel(this.directionPanel, 20);

            if(this.fromInfipointsSetting)
            {
                // In the automatic path, disabling the distances also hides the inner band, leaves
                // out the inner handles, and makes every image cut-off half of its view's extent.
                this.directionPanel.EnabledDistance = false;
            }

            GC.KeepAlive(this);
            return true;
		}

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // Nothing is built without an open InfiPoints project; the command ends instead.
            if(this.ShadingDocument != null && this.ShadingDocument.InfiPointsProject != null)
            {
                Point minPoint = default(Point);
                Point maxPoint = default(Point);
                // GetRange fills the minimum and maximum corners of the project's range. When it
                // reports failure there is nothing to frame and the command ends.
                if(!this.ShadingDocument.InfiPointsProject.GetRange(ref minPoint, ref maxPoint))
                {
                    this.CommandEnd();
                }
                else
                {
                    // Both corners are rounded before they size the cubes, so the initial extents
                    // and the heights shown in the panel come from the rounded values.
                    minPoint.Round(0);
                    maxPoint.Round(0);

                    // 初期化
                    this.SetLayerInitial(LayerInitialKey);

                    // ラバーバンド生成
                    this.rubber = new RubberOfPrimitive();
                    // The outer rubber carries both the cube and the cross point, so both are
                    // drawn with the same fixed colour and a screen pen width of 2.
                    this.rubber.Visible = true;
                    this.rubber.FixRubberPenWidthOfScreen = 2;
                    Color fixColor = Application.SystemColors.InfipointsImageRubber;
                    this.rubber.SetFixColor(fixColor);        
                    this.rubberCube = new Cube();
                    this.rubberPoint = new ValleLia.Primitives.Point();
                    this.rubberPoint.Type = PointMark.Type.Cross;
                    this.rubber.Add(this.rubberCube);
                    this.rubber.Add(this.rubberPoint);
                    this.AddRubberItem(this.rubber);
                    // SetRubberCube must run before SetRubberPoint and SetRubberInnerCube, because
                    // both of them read the outer cube's size, center and orientation.
                    this.SetRubberCube(minPoint, maxPoint);
                    this.SetRubberPoint();

                    // 内部ラバーバンド生成
                    this.innerRubber = new RubberOfPrimitive();
                    // The inner band is a separate rubber so directionPanel_DirectionChanged can
                    // hide it alone through its Visible flag.
                    this.innerRubber.Visible = true;
                    this.innerRubber.FixRubberPenWidthOfScreen = 2;
                    Color fixInnerColor = Application.SystemColors.InfipointsImageInnerRubber;
                    this.innerRubber.SetFixColor(fixInnerColor);
                    this.rubberInnerCube = new Cube();
                    this.innerRubber.Add(this.rubberInnerCube);
                    this.AddRubberItem(this.innerRubber);
                    // The inner cube is inset from the outer one by the six panel margins, which
                    // start at 1000 each.
                    this.SetRubberInnerCube(minPoint, maxPoint);

                    // イメージの方向設定が無効になっているかの確認
                    this.directionPanel_DirectionChanged(null, null);

                    // イメージ図形の作成
                    this.CreateImageEntities();

                    // 通常処理開始
                    this.skipEvent = false;

                    // トラッカー表示用
                    this.trackerViewport = this.CurrentViewport;
                    // Handles start in the current viewport. OnMouseMove later moves them to
                    // whichever viewport the cursor enters.
                    this.CreateTrackers();

                    // 高さ設定パネルを更新
                    this.UpdateHeightPanel(true);

                    // SelectItem is still null here, so the idle instruction is shown.
                    this.SetOperationMessage();

                    if(this.fromInfipointsSetting)
                    {
                        // With nothing selected, Enter keeps the images just built, because
                        // updateImage was not set during setup, and then ends the command.
                        this.OnEnter();
                    }
                }
            }
            else
            {
                this.CommandEnd();
            }
        }

		//-------------------------------------------------------------------------------------
        /// <summary>
        /// コマンド終了
        /// </summary>
        public override void OnEnd()
        {
            // 図面に出力する図形を作成していたら、作成した図形を破棄する
            if(this.entities != null)
            {
                // Entities still referenced here were never accepted with Enter, so Undo rolls
                // back the images this command created.
                this.Undo();
            }
        }

        //-------------------------------------------------------------------------------------
		/// <summary>
		/// マウス右下のキーを押した場合
		/// </summary>
		public override void OnEnter() 
		{
            // 図形が選択されていない場合のみ特別処理
            if(this.SelectItem == null)
            {
                // Edits since the last build left the images stale. They are rebuilt first so the
                // kept images match the final range.
                if(this.updateImage)
                {
                    UpdateImageEntities();
                }

                // 強制終了に入る前に図面に出力する図形の生成が終了していれば、Undo対象となる図形の生成を終了させておく
                this.entities = null;

                // With entities cleared above, OnEnd has nothing to undo and the images stay in
                // the drawing.
                this.CommandEnd();
            }
		}

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// マウス右下のキーを押した場合
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered only when no handle drag is in progress; during a drag OnEnter
            // would do nothing anyway.
            byte bEnabled = SelectItem == null ? (byte)1 : (byte)0;
            status.Enabled = bEnabled != 0;
            GC.KeepAlive(this);
        }

        //-------------------------------------------------------------------------------------
		/// <summary>
		/// マウス右下のダイアログボタンを押した場合
		/// </summary>
		public override void OnBack()
        {
            // Back first cancels an active drag and restores the cubes from the backups. Only a
            // Back with nothing selected ends the command, which then undoes any images not yet
            // accepted.
            if(this.SelectItem != null)
            {
                this.CancelSelectItem(true);
            }
            else
            {
                this.CommandEnd();
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// マウス右下のダイアログボタンを押した場合
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available, because it either cancels a drag or ends the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

		//-------------------------------------------------------------------------------------
        /// <summary>
		/// 図面でマウスを動かした場合
		/// </summary>
		public override void OnMouseMove(
			ValleLia.Drawing.DrawingPanel drawingPanel,
			System.Drawing.Point point) 
		{
			// Layouts is indexed by the drawing panel's layout id. A missing layout leaves the
			// handles where they are.
			Layout layout = this.Layouts[drawingPanel.LayoutID];
			if(layout != null)
			{
				// 座標を画面から用紙に変更
                System.Drawing.PointF pf = drawingPanel.PointToPaper(point);

				// マウスカーソル位置のビューポートを取得
				Viewport viewport = layout.FindViewport(pf);
				// Handles are rebuilt only when the cursor crosses into a different viewport, so
				// moving within one viewport does not recreate them on every mouse event.
				if(viewport != null && this.trackerViewport != viewport)
				{
					this.trackerViewport = viewport;
					this.CreateTrackers();
				}					
			}
		}

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 位置の操作を行った場合
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The offset between the two centers is taken before the outer cube moves, so the
            // inner cube keeps its relative position. For example, outer (5000,3000,0) and inner
            // (5000,3000,1000) give (0,0,-1000); moving to (8000,3000,0) puts the inner center at
            // (8000,3000,1000).
            Point vector = this.rubberCube.ShapeOfLower.Center - this.rubberInnerCube.ShapeOfLower.Center;
            this.rubberCube.ShapeOfLower.Center = tempItem.Point;
            Point basePoint2 = tempItem.Point - vector;
            this.rubberInnerCube.ShapeOfLower.Center = basePoint2;
            this.SetRubberPoint();
            // The picked point's Z becomes the cube's base height, so the height panel is
            // refreshed while keeping the floor names already shown.
            this.UpdateHeightPanel(false);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 位置を操作せずに描画処理が終了した場合
        /// </summary>
        public override void OnLeavePoint()
        {
            // The point drag ended without a pick, so both centers go back to the values saved
            // when the Move handle was clicked.
            this.RestoreCube();
            this.SetRubberPoint();
            this.UpdateHeightPanel(false);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 位置設定操作を終えた時の処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Only the first picked point is used. With no point, the selection stays active.
            if(this.selectPoint.Count > 0)
            {
                this.OnMovePoint(this.selectPoint[0]);
                // EndSelectItem clears backupValueName, so a later RestoreCube no longer undoes
                // this move.
                this.EndSelectItem();
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 方向と距離の操作を行った場合
        /// </summary>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // The drag value is the signed distance along the handle's outward axis. It is clamped
            // so the saved extent plus the change never goes below zero: width 10000 dragged
            // -12000 gives backup -10000 and size 0, which the MinRubberSize check below rejects.
            double distance = tempItem.Value;
            double backup = this.backupValue + distance < 0.0 ? -backupValue : distance;
            // Inner handles clamp against the inner cube's saved extent instead of the outer one,
            // and their result replaces the outer-based value.
            if(this.backupValueName.StartsWith("Inner"))
            {
                distance = tempItem.Value;
                double innerBackup = this.backupInnerValue + distance < 0.0 ? -this.backupInnerValue : distance;
                backup = innerBackup;
            }

            double size = backupValue + backup;
            // size is the proposed new extent of whichever cube owns the dragged handle: outer
            // extent plus change, or inner extent plus change.
            if(this.backupValueName.StartsWith("Inner"))
            {
                size = this.backupInnerValue + backup;
            }
            // Anything below MinRubberSize is ignored, leaving the cubes as the previous move
            // event left them.
            if(size >= MinRubberSize)
            {
                // Right edge: the outer center shifts by half the change along Vector, so the left
                // face stays put. For example, width 10000 dragged +500 becomes 10500 with the
                // center 250 further along Vector.
                if(this.backupValueName == "Right")
                {
                    // While the inner cube is active, the outer width may not drop below the
                    // margins plus 100. The move event is skipped rather than clamped.
                    if(directionPanel.EnabledDistance && size < this.MinRubberWidthIncludeInnerRubber)
                    {
                        return;
                    }

                    this.rubberCube.ShapeOfLower.Width = size;
                    Point vector1 = rubberCube.ShapeOfLower.Vector * (backup * 0.5);
                    Point point = this.backupPoint + vector1;
                    this.rubberCube.ShapeOfLower.Center = point;
                    // The inner width follows as outer width minus both margins. The inner center
                    // moves by half the difference from its current width, not the saved one:
                    // 10500 - 1000 - 1000 = 8500 from 8000 shifts it 250 along Vector.
                    double oldWidth = this.rubberInnerCube.ShapeOfLower.Width;
                    double rightDistance = size - this.directionPanel.RightDistance;
                    double width = rightDistance - this.directionPanel.LeftDistance;
                    this.rubberInnerCube.ShapeOfLower.Width = width;
                    Cube cube = this.rubberInnerCube;
                    Point vector2 = cube.ShapeOfLower.Vector * ((cube.ShapeOfLower.Width - oldWidth) * 0.5);
                    Point basePoint = this.rubberInnerCube.ShapeOfLower.Center + vector2;
                    this.rubberInnerCube.ShapeOfLower.Center = basePoint;
                }
                else if(backupValueName == "Top")
                {
                    // Top edge: same scheme along YVector. The outer face on the -YVector side
                    // stays fixed while the height grows.
                    if(directionPanel.EnabledDistance && size < this.MinRubberHeightIncludeInnerRubber)
                    {
                        return;
                    }
                    this.rubberCube.ShapeOfLower.Height = size;
                    Point vector1 = this.rubberCube.ShapeOfLower.YVector * (backup * 0.5);
                    Point point = this.backupPoint + vector1;
                    this.rubberCube.ShapeOfLower.Center = point;
                    // The inner height tracks the outer height minus the top and bottom margins.
                    // Its center shifts with it so both margins keep their values.
                    double oldHeight = this.rubberInnerCube.ShapeOfLower.Height;
                    double topDistance = size - this.directionPanel.TopDistance;
                    double height = topDistance - this.directionPanel.BottomDistance;
                    this.rubberInnerCube.ShapeOfLower.Height = height;
                    Point vector2 = this.rubberInnerCube.ShapeOfLower.YVector * ((this.rubberInnerCube.ShapeOfLower.Height - oldHeight) * 0.5);
                    Point basePoint = this.rubberInnerCube.ShapeOfLower.Center + vector2;
                    this.rubberInnerCube.ShapeOfLower.Center = basePoint;
                }
                else if(backupValueName == "Left")
                {
                    // Left edge mirrors Right: the center moves along -Vector so the right face
                    // stays fixed.
                    if(directionPanel.EnabledDistance && size < this.MinRubberWidthIncludeInnerRubber)
                    {
                        return;
                    }

                    this.rubberCube.ShapeOfLower.Width = size;
                    Point vector1 = - this.rubberCube.ShapeOfLower.Vector * (backup * 0.5);
                    Point point = this.backupPoint + vector1;
                    this.rubberCube.ShapeOfLower.Center = point;
                    double oldWidth = this.rubberInnerCube.ShapeOfLower.Width;
                    double rightDistance = size - this.directionPanel.RightDistance;
                    double width = rightDistance - this.directionPanel.LeftDistance;
                    this.rubberInnerCube.ShapeOfLower.Width = width;
                    // The negated Vector moves the inner center toward the left side by half the
                    // inner width change.
                    Point vector2 = -this.rubberInnerCube.ShapeOfLower.Vector * ((this.rubberInnerCube.ShapeOfLower.Width - oldWidth) * 0.5);
                    Point basePoint = this.rubberInnerCube.ShapeOfLower.Center + vector2;
                    this.rubberInnerCube.ShapeOfLower.Center = basePoint;
                }
                else if(backupValueName == "Bottom")
                {
                    // Bottom edge mirrors Top along -YVector, keeping the outer face on the
                    // +YVector side fixed.
                    if(directionPanel.EnabledDistance && size < this.MinRubberHeightIncludeInnerRubber)
                    {
                        return;
                    }

                    this.rubberCube.ShapeOfLower.Height = size;
                    Point vector1 = -this.rubberCube.ShapeOfLower.YVector * (backup * 0.5);
                    Point point = this.backupPoint + vector1;
                    this.rubberCube.ShapeOfLower.Center = point;
                    double oldHeight = this.rubberInnerCube.ShapeOfLower.Height;
                    double topDistance = size - this.directionPanel.TopDistance;
                    double height = topDistance - this.directionPanel.BottomDistance;
                    this.rubberInnerCube.ShapeOfLower.Height = height;
                    Point vector2 = -this.rubberInnerCube.ShapeOfLower.YVector * ((this.rubberInnerCube.ShapeOfLower.Height - oldHeight) * 0.5);
                    Point basePoint = this.rubberInnerCube.ShapeOfLower.Center + vector2;
                    this.rubberInnerCube.ShapeOfLower.Center = basePoint;
                }
                else if(backupValueName == "Lower")
                {
                    // Lower face: the cube's base is its lower face, so the center moves the full
                    // change along -Normal, not half, and the upper face stays fixed. For example,
                    // depth 3000 dragged down 500 gives depth 3500 with the base 500 lower.
                    if(directionPanel.EnabledDistance && size < this.MinRubberDepthIncludeInnerRubber)
                    {
                        return;
                    }

                    this.rubberCube.Depth = size;
                    Point vector1 = - this.rubberCube.ShapeOfLower.Normal * backup;
                    Point point = this.backupPoint + vector1;
                    this.rubberCube.ShapeOfLower.Center = point;
                    // The inner depth is the outer depth minus both vertical margins. The inner
                    // base moves down by the depth gain, so the inner top keeps its height.
                    double oldDepth = this.rubberInnerCube.Depth;
                    double lowerDistance = size - this.directionPanel.LowerDistance;
                    double depth = lowerDistance - this.directionPanel.UpperDistance;
                    this.rubberInnerCube.Depth = depth;
                    Point vector2 = - this.rubberInnerCube.ShapeOfLower.Normal * (this.rubberInnerCube.Depth - oldDepth);
                    Point basePoint = this.rubberInnerCube.ShapeOfLower.Center + vector2;
                    this.rubberInnerCube.ShapeOfLower.Center = basePoint;
                }
                else if(backupValueName == "Upper")
                {
                    // Upper face: only the depth changes, because the base on the lower face does
                    // not move when the top is dragged.
                    if(directionPanel.EnabledDistance && size < this.MinRubberDepthIncludeInnerRubber)
                    {
                        return;
                    }

                    this.rubberCube.Depth = size;
                    double lowerDistance = size - this.directionPanel.LowerDistance;
                    double depth = lowerDistance - this.directionPanel.UpperDistance;
                    // The inner depth absorbs the same change while its base stays, so the lower
                    // margin is unchanged.
                    this.rubberInnerCube.Depth = depth;
                }
                else if(this.backupValueName == "InnerRight")
                {
                    // Inner right edge: the inner width is capped at MaxRightDistance, and backup
                    // is recomputed so the center shift matches the capped width. With outer width
                    // 10000 and left margin 1000 the cap is 8900, so a drag from 8000 toward 9500
                    // stops at 8900 with backup 900.
                    if(size > this.MaxRightDistance)
                    {
                        size = this.MaxRightDistance;
                        backup = size - this.backupInnerValue;
                    }
                    // The outer cube is untouched. The inner center moves half the change from its
                    // saved position, so the inner face on the -Vector side stays fixed.
                    this.rubberInnerCube.ShapeOfLower.Width = size;
                    Point vector = this.rubberInnerCube.ShapeOfLower.Vector * (backup * 0.5);
                    Point point = this.backupInnerPoint + vector;
                    this.rubberInnerCube.ShapeOfLower.Center = point;
                }
                else if(this.backupValueName == "InnerTop")
                {
                    // Inner top edge: the cap is MaxBottomDistance, the outer height minus
                    // TopDistance minus 100. The inner face on the -YVector side stays fixed.
                    if(size > this.MaxBottomDistance)
                    {
                        size = this.MaxBottomDistance;
                        backup = size - this.backupInnerValue;
                    }
                    this.rubberInnerCube.ShapeOfLower.Height = size;
                    Point vector = this.rubberInnerCube.ShapeOfLower.YVector * (backup * 0.5);
                    Point point = this.backupInnerPoint + vector;
                    this.rubberInnerCube.ShapeOfLower.Center = point;
                }
                else if(this.backupValueName == "InnerLeft")
                {
                    // Inner left edge mirrors InnerRight. It is capped by MaxLeftDistance and
                    // keeps the inner face on the +Vector side fixed.
                    if(size > this.MaxLeftDistance)
                    {
                        size = this.MaxLeftDistance;
                        backup = size - this.backupInnerValue;
                    }
                    this.rubberInnerCube.ShapeOfLower.Width = size;
                    Point vector = - this.rubberInnerCube.ShapeOfLower.Vector * (backup * 0.5);
                    Point point = this.backupInnerPoint + vector;
                    this.rubberInnerCube.ShapeOfLower.Center = point;
                }
                else if(this.backupValueName == "InnerBottom")
                {
                    // Inner bottom edge: the cap is MaxTopDistance, the outer height minus
                    // BottomDistance minus 100, and the inner face on the +YVector side stays
                    // fixed.
                    if(size > this.MaxTopDistance)
                    {
                        size = this.MaxTopDistance;
                        backup = size - this.backupInnerValue;
                    }
                    this.rubberInnerCube.ShapeOfLower.Height = size;
                    Point vector = - this.rubberInnerCube.ShapeOfLower.YVector * (backup * 0.5);
                    Point point = this.backupInnerPoint + vector;
                    this.rubberInnerCube.ShapeOfLower.Center = point;
                }
                else if(this.backupValueName == "InnerLower")
                {
                    // Inner lower face: the inner base moves the full change along -Normal so the
                    // inner top stays, with the depth capped by MaxLowerDistance.
                    if(size > this.MaxLowerDistance)
                    {
                        size = this.MaxLowerDistance;
                        backup = size - this.backupInnerValue;
                    }
                    this.rubberInnerCube.Depth = size;
                    Point vector = - this.rubberInnerCube.ShapeOfLower.Normal * backup;
                    Point point = this.backupInnerPoint + vector;
                    this.rubberInnerCube.ShapeOfLower.Center = point;
                }
                else if(this.backupValueName == "InnerUpper")
                {
                    // Inner upper face: only the depth changes and the base stays, so the capped
                    // size is applied without a center shift.
                    if(size > this.MaxUpperDistance)
                    {
                        size = this.MaxUpperDistance;
                    }
                    this.rubberInnerCube.Depth = size;
                }
                // The cross point and height panel follow every accepted move event so the display
                // tracks the drag.
                this.SetRubberPoint();
                this.UpdateHeightPanel(false);
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 方向と距離を操作せずに描画処理が終了した場合
        /// </summary>
        public override void OnLeaveVectorOnAxis()
        {
            // Leaving the axis drag without a pick undoes the live changes using the values saved
            // at the click.
            this.RestoreCube();
            this.SetRubberPoint();
            this.UpdateHeightPanel(false);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 方向と距離の操作を終えた時の処理
        /// </summary>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            // The final value goes through the same path as a live move, then inner-edge results
            // are written back into the panel margins. UpdateDirectionPanel must run before
            // EndSelectItem, which clears the backupValueName it switches on.
            this.OnMoveVectorOnAxis(item);
            this.UpdateDirectionPanel();
            this.EndSelectItem();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 回転の操作を行った場合
        /// </summary>
        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
        {
            // In Rotate mode backupPoint holds the outer Vector saved at the click. Each event
            // starts from it and rotates by the selector's angle, so the angle is measured from
            // the orientation at the click.
            this.rubberCube.ShapeOfLower.Vector = this.backupPoint;
            this.rubberCube.ShapeOfLower.Vector.RotateZ(tempItem.Angle);
            this.rubberInnerCube.ShapeOfLower.Vector = this.backupPoint;
            this.rubberInnerCube.ShapeOfLower.Vector.RotateZ(tempItem.Angle);

            // The inner center is placed by rotating its saved offset from the outer center by the
            // same angle, so the inner cube turns about the outer center.
            Point onPlanePoint = this.backupInnerPointRotate;
            onPlanePoint.RotateZ(tempItem.Angle);
            Point basePoint = this.rubberCube.ShapeOfLower.Center - onPlanePoint;
            this.rubberInnerCube.ShapeOfLower.Center = basePoint;
            this.SetRubberPoint();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 回転を操作せずに描画処理が終了した場合
        /// </summary>
        public override void OnLeaveAngleOnPlane()
        {
            // Restoring puts back both Vectors and the inner center saved when the Rotate handle
            // was clicked.
            this.RestoreCube();
            this.SetRubberPoint();
            this.UpdateHeightPanel(false);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 回転の操作を終えた時の処理
        /// </summary>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
        {
            // The final angle goes through the same path as a live move before the drag ends and
            // the images are marked stale.
            this.OnMoveAngleOnPlane(item);
            this.EndSelectItem();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// コンテキストフォームが表示された時の処理
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets new panels initialised from the live ones. Their distance
            // events go to the same handlers, which read and clamp this.directionPanel.
            ContextPanel contextPanel = new ContextPanel();
            InfiPointsImageCreateHeightPanel heightPanel = new InfiPointsImageCreateHeightPanel(FloorHeightSetting);
            heightPanel.InitContextPanel(this.heightPanel);
            contextPanel.AddControl(heightPanel);
            contextPanel.AddSeparator();
            InfiPointsImageCreateDirectionPanel directionPanel = new InfiPointsImageCreateDirectionPanel();
            directionPanel.InitContextPanel(this.directionPanel);
            directionPanel.UpperDistanceChanged += this.directionPanel_UpperDistanceChanged;
            directionPanel.LowerDistanceChanged += this.directionPanel_LowerDistanceChanged;
            directionPanel.TopDistanceChanged += this.directionPanel_TopDistanceChanged;
            directionPanel.BottomDistanceChanged += this.directionPanel_BottomDistanceChanged;
            directionPanel.RightDistanceChanged += this.directionPanel_RightDistanceChanged;
            directionPanel.LeftDistanceChanged += this.directionPanel_LeftDistanceChanged;
            contextPanel.AddControl(directionPanel);
            contextForm.Panel = contextPanel;
            GC.KeepAlive(this);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// レイヤーパネルのレイヤーが変更された時の処理
        /// </summary>
        public override void OnLayerChanged()
        {
            // Layer changes raised while skipEvent is true are ignored. Others only mark the
            // images stale for the next Enter or update click.
            if(this.skipEvent == false)
            {
                this.updateImage = true;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// トラッカーを更新する時の処理
        /// </summary>
        public override void OnUpdateTracker()
        {
            this.CreateTrackers();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面に表示する外側の範囲をラバーバンドに設定する
        /// </summary>
        private void SetRubberCube(Point minPoint, Point maxPoint)
        {
            // The base Z is the minimum corner's Z, because the cube grows upward from its lower
            // face by Depth. For example, min (0,0,0) and max (10000,6000,3000) give center
            // (5000,3000,0), width 10000, height 6000 and depth 3000.
            double basePointZ = minPoint.Z;

            this.rubberCube.Depth = maxPoint.Z - basePointZ;
            // The outer cube starts axis-aligned with Normal +Z and Vector +X, so Width is
            // measured along X and Height along Y.
            this.rubberCube.ShapeOfLower.Normal = Point.ZVector;
            this.rubberCube.ShapeOfLower.Vector = Point.XVector;
            this.rubberCube.ShapeOfLower.Center = (maxPoint + minPoint) / 2.0;
            // The midpoint's Z is replaced by the base, so the center sits on the lower face
            // rather than halfway up.
            this.rubberCube.ShapeOfLower.Center.Z = basePointZ;
            this.rubberCube.ShapeOfLower.Width = maxPoint.X - minPoint.X;
            this.rubberCube.ShapeOfLower.Height = maxPoint.Y - minPoint.Y;

            // 再描画要求
            this.SetRedrawRubber();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面に表示する内側の範囲をラバーバンドに設定する
        /// </summary>
        private void SetRubberInnerCube(Point minPoint, Point maxPoint)
        {
            double basePointZ = minPoint.Z;

            // The inner depth is the outer depth minus both vertical margins: 3000 - 1000 - 1000 =
            // 1000 with the defaults. When the margins use up the whole depth, both the depth and
            // the lift fall back to MinRubberSize.
            double bottomDistance = this.rubberCube.Depth - this.directionPanel.UpperDistance - this.directionPanel.LowerDistance;
            double downDistance = this.directionPanel.LowerDistance;
            if(bottomDistance <= 0.0)
            {
                bottomDistance = MinRubberSize;
                downDistance = MinRubberSize;
            }
            this.rubberInnerCube.Depth = bottomDistance;
            // Orientation and XY position are copied from the outer cube; only the Z is lifted by
            // the lower margin.
            this.rubberInnerCube.ShapeOfLower.Normal = this.rubberCube.ShapeOfLower.Normal;
            this.rubberInnerCube.ShapeOfLower.Vector = this.rubberCube.ShapeOfLower.Vector;
            this.rubberInnerCube.ShapeOfLower.Center = this.rubberCube.ShapeOfLower.Center;
            this.rubberInnerCube.ShapeOfLower.Center.Z += downDistance;
            // The inner width is the outer width minus the side margins, e.g. 10000 - 2000 = 8000,
            // and falls back to MinRubberSize when it is not positive. The height is computed the
            // same way below.
            double width = this.rubberCube.ShapeOfLower.Width - this.directionPanel.RightDistance - this.directionPanel.LeftDistance;
            if(width <= 0.0)
            {
                width = MinRubberSize;
            }
            this.rubberInnerCube.ShapeOfLower.Width = width;
            double height = this.rubberCube.ShapeOfLower.Height - this.directionPanel.TopDistance - this.directionPanel.BottomDistance;
            if(height <= 0.0)
            {
                height = MinRubberSize;
            }
            this.rubberInnerCube.ShapeOfLower.Height = height;

            // 再描画要求
            this.SetRedrawRubber();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面に表示する高さ位置をラバーバンドに設定する
        /// </summary>
        private void SetRubberPoint()
        {
            // The cross point marks the middle of the outer cube: the lower-face center plus half
            // the depth along Normal. With base Z 0 and depth 3000 it sits at Z 1500.
            Cube cube = this.rubberCube;
            Point vector = cube.ShapeOfLower.Normal * (cube.Depth * 0.5);
            Point point = this.rubberCube.ShapeOfLower.Center + vector;
            this.rubberPoint.Location = point;

            // 再描画要求
            this.SetRedrawRubber();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面に表示するイメージの図形を作成する
        /// </summary>
        private void CreateImageEntities()
        {
            // A rebuild first clears the reference and relies on Undo to remove the previous set
            // of images before building new ones.
            if(this.entities != null)
            {
                // 以前の図形を破棄
                this.entities = null;
                this.Undo();
            }

            // Progress is advanced after each of the six views with (i + 1) * 16, giving 16, 32,
            // and so on up to 96.
            Application.ProgressBar.Start(false, "Creating images", 0, MinRubberSize, 1, 5);

            double distance = 0.0;
            double cutOff = 0.0;
            ValleLia.Entities.General.Image image = null;
            double width = 0.0;
            double height = 0.0;
            double visualAngle = 0.0;
            double angle = 0.0;
            Point center;
            // baseAngle is the negated XY angle of the cube's Vector. Every view's visual angle is
            // derived from it, so the images turn with the rotated cube.
            double baseAngle = -this.rubberCube.ShapeOfLower.Vector.AngleXY();
            // The new collection holds only the images built in this pass. CreateImageEntities and
            // OnEnd test it to know whether there is something to undo.
            this.entities = new DbEntities();
            // Six views: i = 0 and 1 are based on the lower and upper faces, and 2 to 5 on the
            // Top, Left, Bottom and Right points of the lower face raised to half the depth.
            for(int i = 0; i < 6; i++)
            {
                Point basePoint = Point.Empty;
                Point normal = Point.Empty;
                Point vector = Point.Empty;
                switch(i)
                {
                    // Lower face view: the image lies on the base with the cube's Normal. The
                    // cut-off is half the depth, or with margins the depth minus LowerDistance:
                    // depth 3000 gives 1500 or 3000 - 1000 = 2000.
                    case 0:
                    {
                        Cube cube = this.rubberCube;
                        basePoint = cube.ShapeOfLower.Center;
                        normal = cube.ShapeOfLower.Normal;
                        vector = cube.ShapeOfLower.Vector;
                        width = cube.ShapeOfLower.Width;
                        height = cube.ShapeOfLower.Height;
                        distance = cube.Depth;
                        visualAngle = baseAngle;
                        angle = 0.0;
                        cutOff = distance * 0.5;
                        if(this.directionPanel.EnabledDistance)
                        {
                            cutOff = distance - this.directionPanel.LowerDistance;
                        }
                        break;
                    }
                    // Upper face view: the base is the lower center moved a full depth along
                    // Normal, and the normal is reversed. Angle 180 and UpperDistance replace the
                    // lower-face values.
                    case 1:
                    {
                        Cube cube = this.rubberCube;
                        Point position = cube.ShapeOfLower.Normal * cube.Depth;
                        basePoint = this.rubberCube.ShapeOfLower.Center + position; // 上方から撮影するのでcubeのTopにあたる
                        normal = -this.rubberCube.ShapeOfLower.Normal;
                        cube = this.rubberCube;
                        vector = cube.ShapeOfLower.Vector;
                        width = cube.ShapeOfLower.Width;
                        height = cube.ShapeOfLower.Height;
                        distance = cube.Depth;
                        visualAngle = baseAngle;
                        angle = 180.0;
                        cutOff = distance * 0.5;
                        if(this.directionPanel.EnabledDistance) {
                            cutOff = distance - this.directionPanel.UpperDistance; }
                        break;
                    }
                    // Top side view: the normal points along -YVector, and the image spans width
                    // by depth. The outer height is the distance, and BottomDistance sets the
                    // cut-off when margins are enabled.
                    case 2:
                    {
                        Cube cube = this.rubberCube;
                        Point position = cube.ShapeOfLower.Normal * (cube.Depth * 0.5);
                        basePoint = this.rubberCube.ShapeOfLower.Top + position;
                        normal = -this.rubberCube.ShapeOfLower.YVector;
                        cube = this.rubberCube;
                        vector = cube.ShapeOfLower.Vector;
                        width = cube.ShapeOfLower.Width;
                        height = cube.Depth;
                        distance = cube.ShapeOfLower.Height;
                        visualAngle = baseAngle;
                        angle = 90.0;
                        cutOff = distance * 0.5;
                        if(this.directionPanel.EnabledDistance) {
                            cutOff = distance - this.directionPanel.BottomDistance; }
                        break;
                    }
                    // Left side view: the normal is +Vector and the image spans height by depth
                    // along YVector. The outer width is the distance, and the visual angle is
                    // turned -90 from baseAngle.
                    case 3:
                    {
                        Cube cube = this.rubberCube;
                        Point position = cube.ShapeOfLower.Normal * (cube.Depth * 0.5);
                        basePoint = this.rubberCube.ShapeOfLower.Left + position;
                        cube = this.rubberCube;
                        normal = cube.ShapeOfLower.Vector;
                        vector = cube.ShapeOfLower.YVector;
                        width = cube.ShapeOfLower.Height;
                        height = cube.Depth;
                        distance = cube.ShapeOfLower.Width;
                        visualAngle = baseAngle - 90.0;
                        angle = 90.0;
                        cutOff = distance * 0.5;
                        if(this.directionPanel.EnabledDistance) {
                            cutOff = distance - this.directionPanel.LeftDistance; }
                        break;
                    }
                    // Bottom side view: the normal is +YVector and the image vector is reversed.
                    // The visual angle is +180 from baseAngle, and TopDistance sets the cut-off.
                    case 4:
                    {
                        Cube cube = this.rubberCube;
                        Point position = cube.ShapeOfLower.Normal * (cube.Depth * 0.5);
                        basePoint = this.rubberCube.ShapeOfLower.Bottom + position;
                        normal = this.rubberCube.ShapeOfLower.YVector;
                        vector = -this.rubberCube.ShapeOfLower.Vector;
                        cube = this.rubberCube;
                        width = cube.ShapeOfLower.Width;
                        height = cube.Depth;
                        distance = cube.ShapeOfLower.Height;
                        visualAngle = baseAngle + 180.0;
                        angle = 90.0;
                        cutOff = distance * 0.5;
                        if(this.directionPanel.EnabledDistance) {
                            cutOff = distance - this.directionPanel.TopDistance; }
                        break;
                    }
                    // Right side view: normal and vector are both reversed relative to the Left
                    // case. The visual angle is +90 from baseAngle, and RightDistance sets the
                    // cut-off.
                    case 5:
                    {
                        Cube cube = this.rubberCube;
                        Point position = cube.ShapeOfLower.Normal * (cube.Depth * 0.5);
                        basePoint = this.rubberCube.ShapeOfLower.Right + position;
                        normal = -this.rubberCube.ShapeOfLower.Vector;
                        vector = -this.rubberCube.ShapeOfLower.YVector;
                        cube = this.rubberCube;
                        width = cube.ShapeOfLower.Height;
                        height = cube.Depth;
                        distance = cube.ShapeOfLower.Width;
                        visualAngle = baseAngle + 90.0;
                        angle = 90.0;
                        cutOff = distance * 0.5;
                        if(this.directionPanel.EnabledDistance) {
                            cutOff = distance - this.directionPanel.RightDistance; 
                        }
                        break;
                    }
                }

                // The center passed to the image query is the base moved the full distance along
                // the normal, which lands on the opposite side of the cube. In view 0 with depth
                // 3000 it is the upper-face center.
                Point offset = normal * distance;
                center = basePoint + offset;
                System.Drawing.Image bitmap = this.ShadingDocument.InfiPointsProject.GetOrthoImage(center, visualAngle, angle, width, height, cutOff, 1e+08, 2000);
                // A null bitmap skips this view without adding an entity; the progress bar still
                // advances.
                if (bitmap != null)
                {
                    // Each image is placed at the view's basePoint with its normal and vector,
                    // sized to the view's width and height, and put on the layer id from the layer
                    // panel.
                    image = (ValleLia.Entities.General.Image)this.CreateEntity(typeof(ValleLia.Entities.General.Image));
                    image.Bitmap = bitmap;
                    image.LayerID = this.GetLayerID();
                    image.Normal = normal;
                    image.Vector = vector;
                    image.BasePoint = basePoint;
                    image.Width = width;
                    image.Height = height;
                    image.HideBack = true;
                    entities.Add(image);
                }

                Application.ProgressBar.Set((i + 1) * 16);
            }

            Application.ProgressBar.End();

            // Any images found are grouped and flushed as one update. With none, the pending
            // update is cancelled and entities is reset, so Enter and OnEnd have nothing to keep
            // or undo.
            if(this.entities.Count > 0)
            {
                this.Grouping(this.entities);
                this.FlushUpdateEntities();
            }
            else
            {
                this.CancelUpdateEntities();
                this.entities = null;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面に表示するイメージの図形を更新する
        /// </summary>
        private void UpdateImageEntities()
        {
            // An active drag is cancelled first, so the images are built from the restored,
            // committed cube sizes.
            this.CancelSelectItem(true);
            // The project may have closed since OnStart. In that case the stale flag stays set and
            // an error is shown.
            if(this.ShadingDocument != null && this.ShadingDocument.InfiPointsProject != null)
            {
                this.CreateImageEntities();
                this.updateImage = false;
            }
            else
            {
                Application.MessageBox.ShowError("The image cannot be updated because the CG window is not displayed.", this.Name);
            }
            GC.KeepAlive(this);
        }
        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 高さ設定パネルを更新する
        /// </summary>
        private void UpdateHeightPanel(bool resetFloor)
        {
            string floorName1 = null; double height1 = 0.0;
            string floorName2 = null; double height2 = 0.0;
            // With resetFloor true, FloorHeightSetting picks a floor name and relative height for
            // both the base Z and the top Z. With false, the floor names already shown are kept
            // and only the relative heights are recomputed against them.
            if(resetFloor)
            {
                // The base is the lower face's Z, and the top is that Z plus the depth, e.g. 0 and
                // 3000.
                double min = this.rubberCube.ShapeOfLower.Center.Z;
                this.FloorHeightSetting.GetReviceHeight(min, ref floorName1, ref height1);
                Cube cube = this.rubberCube;
                double max = cube.ShapeOfLower.Center.Z + cube.Depth;
                this.FloorHeightSetting.GetReviceHeight(max, ref floorName2, ref height2);
            }
            else
            {
                floorName1 = heightPanel.FloorName1;
                floorName2 = heightPanel.FloorName2;
                double min = this.rubberCube.ShapeOfLower.Center.Z;
                height1 = this.FloorHeightSetting.GetReviceHeightFromFloor(min, floorName1);
                Cube cube = this.rubberCube;
                double max = cube.ShapeOfLower.Center.Z + cube.Depth;
                height2 = this.FloorHeightSetting.GetReviceHeightFromFloor(max, floorName2);
            }
            // Both floor and height pairs are written together, so the panel always shows the base
            // and top of the same cube state.
            heightPanel.SetHeight(floorName1, height1, floorName2, height2);
            GC.KeepAlive(this);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 方向ボックスを更新する
        /// </summary>
        private void UpdateDirectionPanel()
        {
            // Converts an inner-edge drag back into a panel margin. The margin on the dragged side
            // is the outer extent minus the inner extent minus the opposite margin: outer 10000,
            // inner 8500 and left 1000 give a right margin of 500. Outer-edge, Move and Rotate
            // drags leave the panel unchanged.
            if(this.backupValueName == "InnerRight")
            {
                double rightDistance = this.rubberCube.ShapeOfLower.Width - this.rubberInnerCube.ShapeOfLower.Width - this.directionPanel.LeftDistance;
                this.directionPanel.RightDistance = rightDistance;
            }
            else if(this.backupValueName == "InnerLeft")
            {
                double leftDistance = this.rubberCube.ShapeOfLower.Width - this.rubberInnerCube.ShapeOfLower.Width - this.directionPanel.RightDistance;
                this.directionPanel.LeftDistance = leftDistance;
            }
            else if(this.backupValueName == "InnerTop")
            {
                // Dragging the inner Top edge writes BottomDistance, the margin this code keeps on
                // the +YVector side. InnerBottom writes TopDistance, matching the caps used in
                // OnMoveVectorOnAxis.
                double topDistance = this.rubberCube.ShapeOfLower.Height - this.rubberInnerCube.ShapeOfLower.Height - this.directionPanel.TopDistance;
                this.directionPanel.BottomDistance = topDistance;
            }
            else if(this.backupValueName == "InnerBottom")
            {
                double bottomDistance = this.rubberCube.ShapeOfLower.Height - this.rubberInnerCube.ShapeOfLower.Height - this.directionPanel.BottomDistance;
                this.directionPanel.TopDistance = bottomDistance;
            }
            else if(this.backupValueName == "InnerUpper")
            {
                // The two vertical margins sum to the outer depth minus the inner depth, so the
                // dragged side gets that sum minus the other margin, e.g. 3000 - 800 - 1000 =
                // 1200.
                double upperDistance = this.rubberCube.Depth - this.rubberInnerCube.Depth;
                double lowerDistance = upperDistance - this.directionPanel.LowerDistance;
                this.directionPanel.UpperDistance = lowerDistance;
            }
            else if(this.backupValueName == "InnerLower")
            {
                double lowerDistance = this.rubberCube.Depth - this.rubberInnerCube.Depth;
                double upperDistance = lowerDistance - this.directionPanel.UpperDistance;
                this.directionPanel.LowerDistance = upperDistance;
            }

            GC.KeepAlive(this);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// キューブ内の操作による図面表示用図形に対する影響を解除する
        /// </summary>
        private void RestoreCube()
        {
            // Restores exactly what the matching TrackerClickedEvent branch saved. An empty name,
            // as set by EndSelectItem, restores nothing.
            if(this.backupValueName == "Right" || this.backupValueName == "Left")
            {
                this.rubberCube.ShapeOfLower.Width = this.backupValue;
                this.rubberCube.ShapeOfLower.Center = this.backupPoint;
                this.rubberInnerCube.ShapeOfLower.Width = this.backupInnerValue;
                this.rubberInnerCube.ShapeOfLower.Center = this.backupInnerPoint;
            }
            else if(this.backupValueName == "Top" || this.backupValueName == "Bottom")
            {
                this.rubberCube.ShapeOfLower.Height = this.backupValue;
                this.rubberCube.ShapeOfLower.Center = this.backupPoint;
                this.rubberInnerCube.ShapeOfLower.Height = this.backupInnerValue;
                this.rubberInnerCube.ShapeOfLower.Center = this.backupInnerPoint;
            }
            else if(this.backupValueName == "Lower" || this.backupValueName == "Upper")
            {
                this.rubberCube.Depth = this.backupValue;
                this.rubberCube.ShapeOfLower.Center = this.backupPoint;
                this.rubberInnerCube.Depth = this.backupInnerValue;
                this.rubberInnerCube.ShapeOfLower.Center = this.backupInnerPoint;
            }
            else if(this.backupValueName == "Move")
            {
                this.rubberCube.ShapeOfLower.Center = this.backupPoint;
                this.rubberInnerCube.ShapeOfLower.Center = this.backupInnerPoint;
            }
            else if(this.backupValueName == "Rotate")
            {
                // In Rotate mode backupPoint holds the outer Vector, so both cubes get that
                // direction back and the inner center returns to its saved position.
                this.rubberCube.ShapeOfLower.Vector = this.backupPoint;
                this.rubberInnerCube.ShapeOfLower.Vector = this.backupPoint;
                this.rubberInnerCube.ShapeOfLower.Center = this.backupInnerPoint;
            }
            else if(this.backupValueName == "InnerRight" || this.backupValueName == "InnerLeft")
            {
                // Inner drags saved only inner values, so the outer cube is left alone.
                this.rubberInnerCube.ShapeOfLower.Width = this.backupInnerValue;
                this.rubberInnerCube.ShapeOfLower.Center = this.backupInnerPoint;
            }
            else if(this.backupValueName == "InnerTop" || this.backupValueName == "InnerBottom")
            {
                this.rubberInnerCube.ShapeOfLower.Height = this.backupInnerValue;
                this.rubberInnerCube.ShapeOfLower.Center = this.backupInnerPoint;
            }
            else if(this.backupValueName == "InnerLower" || this.backupValueName == "InnerUpper")
            {
                this.rubberInnerCube.Depth = this.backupInnerValue;
                this.rubberInnerCube.ShapeOfLower.Center = this.backupInnerPoint;
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面の操作による変更が図面表示用図形に反映された後、表示の終了処理を行う
        /// </summary>
        private void EndSelectItem()
        {
            // Committing clears the backup name so later restores do nothing. The handles are
            // rebuilt at the new positions and the images are marked stale.
            this.SelectItem = null;
            this.backupValueName = "";
            this.CreateTrackers();
            this.SetOperationMessage();
            this.updateImage = true;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面の操作の途中で操作を終了した時の表示の終了処理を行う
        /// </summary>
        private void CancelSelectItem(bool resetHeightPanel)
        {
            // 図面の操作中かどうかの確認
            if(this.SelectItem != null)
            {
                // Only acts while a drag is active: the selection is dropped, the cubes go back to
                // the saved values, and the handles and message are rebuilt.
                this.SelectItem = null;
                this.RestoreCube();
                this.SetRubberPoint();
                // Handlers reacting to panel edits pass false, so the panel's fresh values are not
                // overwritten with heights recomputed from the restored cube.
                if(resetHeightPanel)
                {
                    this.UpdateHeightPanel(false);
                }
                this.CreateTrackers();
                this.SetOperationMessage();
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// コマンドのメッセージを設定する
        /// 図面の操作中及び通常時で表示のメッセージを切り替える
        /// </summary>
        private void SetOperationMessage()
        {
            // The message follows SelectItem: the general instruction when idle, and the pick
            // prompt while a handle drag is active.
            if(this.SelectItem == null)
            {
                this.OperationMessage = "Use the handles to change the range and select \"Decision (Enter)\" with right click.";
            }
            else
            {
                this.OperationMessage = "Specify the position to change.";
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面の表示用図形の範囲の大きさを変更するためのトラッカーを作成する
        /// </summary>
        private Tracker CreateBaseTracker()
        {
            // Every handle lives in the current tracker viewport and reports clicks to
            // TrackerClickedEvent, which tells the handles apart only by Name.
            Tracker tracker = new Tracker();
            tracker.LayoutID = this.trackerViewport.LayoutID;
            tracker.Viewport = this.trackerViewport;
            tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);

            AddTracker(tracker);

            return tracker;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面の表示用図形の範囲の大きさを変更するためのトラッカーを作成する
        /// </summary>
        private Tracker CreateSideTracker()
        {
            // Side handles share colour, cursor and tool tip; callers set only Name and Point.
            Tracker tracker = CreateBaseTracker();
            tracker.ToolTipText = "Move side.";
            tracker.ClientColorNo = SystemColorNo.PlanSideTracker;
            tracker.CursorName = "ModifyOnAxis";

            return tracker;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面の表示用図形の範囲の大きさを変更するためのトラッカーを作成する
        /// </summary>
        private void CreateCubeTrackers()
        {
            // The four edge handles sit on the lower face's Right, Top, Left and Bottom points.
            // Lower is at its center and Upper a full depth above it along Normal.
            Tracker tracker = this.CreateSideTracker();
            tracker.Name = "Right";
            tracker.Point = rubberCube.ShapeOfLower.Right;

            tracker = this.CreateSideTracker();
            tracker.Name = "Top";
            tracker.Point = rubberCube.ShapeOfLower.Top;

            tracker = this.CreateSideTracker();
            tracker.Name = "Left";
            tracker.Point = rubberCube.ShapeOfLower.Left;

            tracker = this.CreateSideTracker();
            tracker.Name = "Bottom";
            tracker.Point = rubberCube.ShapeOfLower.Bottom;

            tracker = this.CreateSideTracker();
            tracker.Name = "Lower";
            tracker.Point = rubberCube.ShapeOfLower.Center;

            tracker = this.CreateSideTracker();
            tracker.Name = "Upper";
            Cube cube = this.rubberCube;
            Point vector = cube.ShapeOfLower.Normal * cube.Depth;
            Point point = rubberCube.ShapeOfLower.Center + vector;
            tracker.Point = point;

            // プレビューで移動と回転の処理の追加
            if(this.trackerViewport.BasePlane == View.Plane.None)
            {
                // Move and Rotate handles appear only in a viewport whose BasePlane is None. Both
                // are click-mode handles placed at the outer center.
                tracker = this.CreateBaseTracker();
                tracker.Name = "Move";
                tracker.Point = this.rubberCube.ShapeOfLower.Center;
                tracker.ClientColorNo = SystemColorNo.PlanFloorTracker;
                tracker.CursorName = "Move";
                tracker.ToolTipText = "Movement of range";
                tracker.Mode = TrackerMode.Click;

                tracker = this.CreateBaseTracker();
                tracker.Name = "Rotate";
                tracker.Point = this.rubberCube.ShapeOfLower.Center;
                tracker.Type = TrackerType.Cross;
                tracker.ClientColorNo = SystemColorNo.PlanAngleTracker;
                tracker.CursorName = "Rotate";
                tracker.ToolTipText = "Rotate the range.";
                tracker.Mode = TrackerMode.Click;

                // The Rotate handle is offset 24 in the screen direction of the cube's YVector,
                // found by transforming YVector with the viewport matrix; without it the handle
                // would sit on Move. An angle of 90 gives offset (0,24), stored as Width 0 and
                // Height -24 because Y is negated.
                Matrix matrix = this.trackerViewport.TransformMatrix;
                Point yVector = this.rubberCube.ShapeOfLower.YVector * matrix;
                double angle = yVector.AngleXY();
                Point offset = new Point(24, 0, 0);
                offset.RotateZ(angle);
                offset.Round(0);
                tracker.Offset.Width = (int)offset.X;
                tracker.Offset.Height = (int)(-offset.Y);
            }
            GC.KeepAlive(this);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面の表示用図形の範囲の大きさを変更するためのトラッカーを作成する
        /// </summary>
        private void CreateInnerCubeTrackers()
        {
            // Inner handles use the same layout on the inner cube, with names that the Inner
            // branches of TrackerClickedEvent, OnMoveVectorOnAxis, UpdateDirectionPanel and
            // RestoreCube match exactly.
            Tracker tracker = this.CreateSideTracker();
            tracker.Name = "InnerRight";
            tracker.Point = rubberInnerCube.ShapeOfLower.Right;

            tracker = this.CreateSideTracker();
            tracker.Name = "InnerTop";
            tracker.Point = rubberInnerCube.ShapeOfLower.Top;

            tracker = this.CreateSideTracker();
            tracker.Name = "InnerLeft";
            tracker.Point = rubberInnerCube.ShapeOfLower.Left;

            tracker = this.CreateSideTracker();
            tracker.Name = "InnerBottom";
            tracker.Point = rubberInnerCube.ShapeOfLower.Bottom;

            tracker = this.CreateSideTracker();
            tracker.Name = "InnerLower";
            tracker.Point = rubberInnerCube.ShapeOfLower.Center;

            tracker = this.CreateSideTracker();
            tracker.Name = "InnerUpper";
            Cube cube = this.rubberInnerCube;
            Point vector = cube.ShapeOfLower.Normal * cube.Depth;
            Point point = rubberInnerCube.ShapeOfLower.Center + vector;
            tracker.Point = point;
            GC.KeepAlive(this);
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面の表示用図形の範囲の大きさを変更するためのトラッカー群を作成する
        /// </summary>
        private void CreateTrackers()
        {
            // All handles are removed first, so each call replaces the previous set. With no
            // viewport none are created, and inner handles exist only while margins are enabled.
            this.ClearTracker();
            if(trackerViewport != null)
            {
                if(this.directionPanel.EnabledDistance)
                {
                    this.CreateInnerCubeTrackers();
                }

                this.CreateCubeTrackers();
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 図面の表示用図形の範囲の大きさを変更するためのトラッカーをクリックした時の処理
        /// </summary>
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Each branch saves the cubes' extent and center before the drag so RestoreCube can
            // undo it. It then sets the axis selector on the dragged face, pointing outward, so
            // positive values grow the cube.
            if(tracker.Name == "Right")
            {
                this.backupValueName = tracker.Name;
                Cube cube = this.rubberCube;
                this.backupValue = cube.ShapeOfLower.Width;
                this.backupPoint = cube.ShapeOfLower.Center;
                cube = this.rubberInnerCube;
                this.backupInnerValue = cube.ShapeOfLower.Width;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                this.selectVector.SetAxis(DrawingMode.Model, this.rubberCube.ShapeOfLower.Right, this.rubberCube.ShapeOfLower.Vector);
            }
            else if(tracker.Name == "Top")
            {
                this.backupValueName = tracker.Name;
                Cube cube = this.rubberCube;
                this.backupValue = cube.ShapeOfLower.Height;
                this.backupPoint = cube.ShapeOfLower.Center;
                cube = this.rubberInnerCube;
                this.backupInnerValue = cube.ShapeOfLower.Height;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                Point vector = this.rubberCube.ShapeOfLower.YVector;
                Point basePoint = this.rubberCube.ShapeOfLower.Top;
                this.selectVector.SetAxis(DrawingMode.Model, basePoint, vector);
            }
            else if(tracker.Name == "Left")
            {
                this.backupValueName = tracker.Name;
                Cube cube = this.rubberCube;
                this.backupValue = cube.ShapeOfLower.Width;
                this.backupPoint = cube.ShapeOfLower.Center;
                cube = this.rubberInnerCube;
                this.backupInnerValue = cube.ShapeOfLower.Width;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                Point vector = -this.rubberCube.ShapeOfLower.Vector;
                Point basePoint = this.rubberCube.ShapeOfLower.Left;
                this.selectVector.SetAxis(DrawingMode.Model, basePoint, vector);
            }
            else if(tracker.Name == "Bottom")
            {
                this.backupValueName = tracker.Name;
                Cube cube = this.rubberCube;
                this.backupValue = cube.ShapeOfLower.Height;
                this.backupPoint = cube.ShapeOfLower.Center;
                cube = this.rubberInnerCube;
                this.backupInnerValue = cube.ShapeOfLower.Height;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                Point vector = -this.rubberCube.ShapeOfLower.YVector;
                Point basePoint = this.rubberCube.ShapeOfLower.Bottom;
                this.selectVector.SetAxis(DrawingMode.Model, basePoint, vector);
            }
            else if(tracker.Name == "Lower")
            {
                this.backupValueName = tracker.Name;
                Cube cube = this.rubberCube;
                this.backupValue = cube.Depth;
                this.backupPoint = cube.ShapeOfLower.Center;
                cube = this.rubberInnerCube;
                this.backupInnerValue = cube.Depth;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                Point normal = -this.rubberCube.ShapeOfLower.Normal;
                this.selectVector.SetAxis(DrawingMode.Model, this.rubberCube.ShapeOfLower.Center, normal);
            }
            else if(tracker.Name == "Upper")
            {
                this.backupValueName = tracker.Name;
                Cube cube = this.rubberCube;
                this.backupValue = cube.Depth;
                this.backupPoint = cube.ShapeOfLower.Center;
                cube = this.rubberInnerCube;
                this.backupInnerValue = cube.Depth;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                cube = this.rubberCube;
                Point position = cube.ShapeOfLower.Normal * cube.Depth;
                Point basePoint = this.rubberCube.ShapeOfLower.Center + position;
                this.selectVector.SetAxis(DrawingMode.Model, basePoint, this.rubberCube.ShapeOfLower.Normal);
            }
            else if(tracker.Name == "Move")
            {
                // Move saves both centers and zeroes the extents. The point selector starts from
                // the outer center.
                this.backupValueName = tracker.Name;
                this.backupValue = 0;
                this.backupPoint = this.rubberCube.ShapeOfLower.Center;
                this.backupInnerValue = 0;
                this.backupInnerPoint = this.rubberInnerCube.ShapeOfLower.Center;

                // 位置設定に切り替え
                this.selectPoint.Clear();
                this.SelectItem = this.selectPoint;
                this.selectPoint.SetBasePoint(this.rubberCube.ShapeOfLower.Center);
            }
            else if(tracker.Name == "Rotate")
            {
                // Rotate stores the outer Vector in backupPoint and the offset from the inner to
                // the outer center, which OnMoveAngleOnPlane rotates. The angle selector is set on
                // the outer center with the cube's Normal and YVector.
                this.backupValueName = tracker.Name;
                this.backupValue = 0;
                this.backupPoint = this.rubberCube.ShapeOfLower.Vector;
                this.backupInnerPoint = this.rubberInnerCube.ShapeOfLower.Center;
                this.backupInnerPointRotate = this.rubberCube.ShapeOfLower.Center - this.rubberInnerCube.ShapeOfLower.Center;

                // 回転設定に切り替え
                this.SelectItem = this.selectAngle;
                Point vector = this.rubberCube.ShapeOfLower.YVector;
                Cube cube = this.rubberCube;
                this.selectAngle.SetPlane(DrawingMode.Model, cube.ShapeOfLower.Center, cube.ShapeOfLower.Normal, vector, 0.0, SelectAngleOnPlane.AngleRangeMode.None);
            }
            else if(tracker.Name == "InnerRight")
            {
                // Inner handles save only the inner cube's extent and center; the outer cube's
                // backups are not touched.
                this.backupValueName = tracker.Name;
                Cube cube = rubberInnerCube;
                this.backupInnerValue = cube.ShapeOfLower.Width;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                this.selectVector.SetAxis(DrawingMode.Model, this.rubberInnerCube.ShapeOfLower.Right, this.rubberInnerCube.ShapeOfLower.Vector);
            }
            else if(tracker.Name == "InnerTop")
            {
                this.backupValueName = tracker.Name;
                Cube cube = rubberInnerCube;
                this.backupInnerValue = cube.ShapeOfLower.Height;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                Point vector = this.rubberInnerCube.ShapeOfLower.YVector;
                Point basePoint = this.rubberInnerCube.ShapeOfLower.Top;
                this.selectVector.SetAxis(DrawingMode.Model, basePoint, vector);
            }
            else if(tracker.Name == "InnerLeft")
            {
                this.backupValueName = tracker.Name;
                Cube cube = rubberInnerCube;
                this.backupInnerValue = cube.ShapeOfLower.Width;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                Point vector = -this.rubberInnerCube.ShapeOfLower.Vector;
                Point basePoint = this.rubberInnerCube.ShapeOfLower.Left;
                this.selectVector.SetAxis(DrawingMode.Model, basePoint, vector);
            }
            else if(tracker.Name == "InnerBottom")
            {
                this.backupValueName = tracker.Name;
                Cube cube = rubberInnerCube;
                this.backupInnerValue = cube.ShapeOfLower.Height;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                Point vector = -this.rubberInnerCube.ShapeOfLower.YVector;
                Point basePoint = this.rubberInnerCube.ShapeOfLower.Bottom;
                this.selectVector.SetAxis(DrawingMode.Model, basePoint, vector);
            }
            else if(tracker.Name == "InnerLower")
            {
                this.backupValueName = tracker.Name;
                Cube cube = rubberInnerCube;
                this.backupInnerValue = cube.Depth;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                Point normal = -this.rubberInnerCube.ShapeOfLower.Normal;
                this.selectVector.SetAxis(DrawingMode.Model, this.rubberInnerCube.ShapeOfLower.Center, normal);
            }
            else if(tracker.Name == "InnerUpper")
            {
                this.backupValueName = tracker.Name;
                Cube cube = rubberInnerCube;
                this.backupInnerValue = cube.Depth;
                this.backupInnerPoint = cube.ShapeOfLower.Center;

                this.SelectItem = this.selectVector;
                cube = rubberInnerCube;
                Point position = cube.ShapeOfLower.Normal * cube.Depth;
                Point basePoint = rubberInnerCube.ShapeOfLower.Center + position;
                this.selectVector.SetAxis(DrawingMode.Model, basePoint, this.rubberInnerCube.ShapeOfLower.Normal);
            }
            else
            {
                // Unknown names leave the handles and message as they are.
                GC.KeepAlive(this);
                return;
            }

            // トラッカーの削除とコマンド操作メッセージの変更
            this.ClearTracker();
            // Handles are cleared for the duration of the drag and come back from EndSelectItem or
            // CancelSelectItem.
            this.SetOperationMessage();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 高さ設定パネルの高さの値に変更があった場合
        /// </summary>
        void heightPanel_HeightChanged(object sender, EventArgs e)
        {
            // Any drag is cancelled without refreshing the height panel, which already holds the
            // new values.
            this.CancelSelectItem(false);

            // Absolute Z values come from each floor name plus its relative height. If the top
            // lies below the base they are swapped: 2000 and 500 give base 500 and distance 1500.
            double min = this.FloorHeightSetting.GetHeight(this.heightPanel.FloorName1, heightPanel.Height1);
            double max = this.FloorHeightSetting.GetHeight(this.heightPanel.FloorName2, heightPanel.Height2);
            double basePointZ = min;
            double distance = max - min;
            if (distance < 0.0)
            {
                distance = -distance;
                basePointZ = max;
            }

            // The depth is raised to MinRubberSize, or with margins to their sum plus 100, so the
            // 1500 above becomes 2100 with the default margins.
            if(!this.directionPanel.EnabledDistance)
            {
                if (distance < MinRubberSize)
                {
                    distance = MinRubberSize;
                }
            }
            else
            {
                if(distance < this.MinRubberDepthIncludeInnerRubber)
                {
                    distance = this.MinRubberDepthIncludeInnerRubber;
                }
            }

            this.rubberCube.Depth = distance;
            this.rubberCube.ShapeOfLower.Center.Z = basePointZ;

            // The inner depth and base follow the margins. With depth 2100 and the defaults, the
            // inner depth is 100 and its base sits 1000 above the outer base.
            if(this.directionPanel.EnabledDistance)
            {
                double bottomDistance = this.rubberCube.Depth - this.directionPanel.UpperDistance - this.directionPanel.LowerDistance;
                this.rubberInnerCube.Depth = bottomDistance;
                double z = this.rubberCube.ShapeOfLower.Center.Z + this.directionPanel.LowerDistance;
                this.rubberInnerCube.ShapeOfLower.Center.Z = z;
            }

            this.SetRubberPoint();
            // Handles are rebuilt because the Lower, Upper and inner handles depend on the new
            // base and depth.
            this.CreateTrackers();
            this.updateImage = true;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// ビューポートバータブボタンが押された場合
        /// 指定した視点位置に移動する
        /// </summary>
        void heightPanel_ViewportBarButtonClick(object sender, EventArgs e)
        {
            // There is nothing to show until images exist.
            if(this.entities != null)
            {
                int no = this.CurrentViewportBarNo;

                Point target = Point.Empty;
                // The camera view starts as (0, 90, 0). When the tracker viewport already has
                // elevation 90, the elevation is set to 0 instead.
                View cameraView = new View(0.0, 90.0, 0.0);

                Viewport viewport = this.trackerViewport;
                if(viewport != null)
                {
                    View view = viewport.View;
                    if(view.Elevation == 90.0)
                    {
                        cameraView.Elevation = 0.0;
                    }
                }
                target = Point.Empty;
                Viewport referenceViewport = this.trackerViewport;
                // The viewport bar is filled from the ids of the created images, using the tracker
                // viewport as reference.
                this.ShowViewportBar(no, this.entities.GetIDs(), null, referenceViewport, cameraView, target, 0.02, null, false);
                GC.KeepAlive(this);
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 画像(CGの画像とは限らない)の更新ボタンがクリックされた場合
        /// </summary>
        private void heightPanel_UpdateImageButtonClick(object sender, EventArgs e)
        {
            // Rebuilds immediately instead of waiting for Enter, and clears the stale flag when it
            // succeeds.
            this.UpdateImageEntities();
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 方向設定チェックボックスの値に変更があった場合
        /// </summary>
        void directionPanel_DirectionChanged(object sender, EventArgs e)
        {
            // Does nothing before OnStart builds the rubbers. OnStart calls it once with null
            // arguments to apply the checkbox state.
            if(this.innerRubber != null)
            {
                this.CancelSelectItem(false);
                // Disabled margins hide the inner band, and CreateTrackers below then leaves out
                // the inner handles.
                if(!this.directionPanel.EnabledDistance)
                {
                    this.innerRubber.Visible = false;
                }
                else
                {
                    // Cubeが取得可能の領域よりは必ず大きくなるので家それら下の値ならどんな値でも構わない
                    Cube cube = this.rubberCube;
                    double depth = cube.Depth;
                    // Outer extents too small for the margins are raised to the margin sum plus
                    // 100, and the inner extent on that axis is set to MinRubberSize. For example,
                    // width 1500 with the defaults becomes 2100 with an inner width of 100.
                    if(depth < MinRubberDepthIncludeInnerRubber)
                    {
                        this.rubberCube.Depth = MinRubberDepthIncludeInnerRubber;
                        this.rubberInnerCube.Depth = MinRubberSize;
                    }

                    cube = this.rubberCube;
                    double width = cube.ShapeOfLower.Width;
                    if(width < MinRubberWidthIncludeInnerRubber)
                    {
                        this.rubberCube.ShapeOfLower.Width = this.MinRubberWidthIncludeInnerRubber;
                        this.rubberInnerCube.ShapeOfLower.Width = MinRubberSize;
                    }

                    cube = this.rubberCube;
                    double height = cube.ShapeOfLower.Height;
                    if(height < MinRubberHeightIncludeInnerRubber)
                    {
                        this.rubberCube.ShapeOfLower.Height = this.MinRubberHeightIncludeInnerRubber;
                        this.rubberInnerCube.ShapeOfLower.Height = MinRubberSize;
                    }

                    this.innerRubber.Visible = true;
                }

                this.SetRubberPoint();
                this.CreateTrackers();
                // The initial call from OnStart runs while skipEvent is true and does not mark the
                // images stale.
                if(this.skipEvent == false)
                {
                    this.updateImage = true;
                }
            }
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 水平面から上方向距離の値に変更があった場合
        /// </summary>
        private void directionPanel_UpperDistanceChanged(object sender, EventArgs e)
        {
            // The upper margin is clamped to MinRubberSize..MaxUpperDistance, then the inner depth
            // is recomputed. The inner base stays, so only the inner top moves: depth 3000, lower
            // 1000 and upper 1500 give an inner depth of 500.
            this.CancelSelectItem(false);
            if(this.directionPanel.UpperDistance < MinRubberSize)
            {
                this.directionPanel.UpperDistance = MinRubberSize;
            }
            double upperDistance = this.directionPanel.UpperDistance;
            if(upperDistance > this.MaxUpperDistance)
            {
                this.directionPanel.UpperDistance = this.MaxUpperDistance;
            }
            double upperDistance2 = this.rubberCube.Depth - this.directionPanel.UpperDistance;
            double otherDistance = upperDistance2 - this.directionPanel.LowerDistance;
            this.rubberInnerCube.Depth = otherDistance;

            this.SetRubberPoint();
            this.CreateTrackers();
            this.updateImage = true;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 水平面から下方向距離の値に変更があった場合
        /// </summary>
        private void directionPanel_LowerDistanceChanged(object sender, EventArgs e)
        {
            // The lower margin is clamped the same way. The inner base moves against the depth
            // change along Normal so the inner top stays: lower 1000 to 1500 takes the inner depth
            // from 1000 to 500 and lifts the base 500.
            this.CancelSelectItem(false);
            if(this.directionPanel.LowerDistance < MinRubberSize)
            {
                this.directionPanel.LowerDistance = MinRubberSize;
            }
            double lowerDistance = this.directionPanel.LowerDistance;
            if(lowerDistance > this.MaxLowerDistance)
            {
                this.directionPanel.LowerDistance = this.MaxLowerDistance;
            }

            Point anchorPoint = this.rubberInnerCube.ShapeOfLower.Center;
            double oldDepth = this.rubberInnerCube.Depth;
            double depth = this.rubberCube.Depth;
            double upperDistance = depth - this.directionPanel.UpperDistance;
            double lowerDistance2 = upperDistance - this.directionPanel.LowerDistance;
            this.rubberInnerCube.Depth = lowerDistance2;
            Point position = -this.rubberInnerCube.ShapeOfLower.Normal * (this.rubberInnerCube.Depth - oldDepth);
            Point basePoint = anchorPoint + position;
            this.rubberInnerCube.ShapeOfLower.Center = basePoint;

            this.SetRubberPoint();
            this.CreateTrackers();
            this.updateImage = true;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 前面から上方向距離の値に変更があった場合
        /// </summary>
        private void directionPanel_TopDistanceChanged(object sender, EventArgs e)
        {
            // The top margin is clamped to MinRubberSize..MaxTopDistance. The center moves along
            // -YVector by half the height change, so the inner face on the +YVector side stays:
            // 1000 to 1500 takes the height from 4000 to 3500 and shifts the center 250 toward
            // +YVector.
            this.CancelSelectItem(false);
            if(this.directionPanel.TopDistance < MinRubberSize)
            {
                this.directionPanel.TopDistance = MinRubberSize;
            }
            double topDistance = this.directionPanel.TopDistance;
            if(topDistance > this.MaxTopDistance)
            {
                this.directionPanel.TopDistance = this.MaxTopDistance;
            }
            Point anchorPoint = this.rubberInnerCube.ShapeOfLower.Center;
            double oldHeight = this.rubberInnerCube.ShapeOfLower.Height;
            double height = this.rubberCube.ShapeOfLower.Height;
            double topDistance2 = height - this.directionPanel.TopDistance;
            double bottomDistance = topDistance2 - this.directionPanel.BottomDistance;
            this.rubberInnerCube.ShapeOfLower.Height = bottomDistance;
            Point vector = -this.rubberInnerCube.ShapeOfLower.YVector * ((this.rubberInnerCube.ShapeOfLower.Height - oldHeight) * 0.5);
            Point basePoint = anchorPoint + vector;
            this.rubberInnerCube.ShapeOfLower.Center = basePoint;

            this.SetRubberPoint();
            this.CreateTrackers();
            this.updateImage = true;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 前面から下方向距離の値に変更があった場合
        /// </summary>
        private void directionPanel_BottomDistanceChanged(object sender, EventArgs e)
        {
            // Bottom margin: same computation with +YVector, so the inner face on the -YVector
            // side stays and the +YVector face moves.
            this.CancelSelectItem(false);
            if(this.directionPanel.BottomDistance < MinRubberSize)
            {
                this.directionPanel.BottomDistance = MinRubberSize;
            }
            double bottomDistance = this.directionPanel.BottomDistance;
            if(bottomDistance > this.MaxBottomDistance)
            {
                this.directionPanel.BottomDistance = this.MaxBottomDistance;
            }

            Point anchorPoint = this.rubberInnerCube.ShapeOfLower.Center;
            double oldHeight = this.rubberInnerCube.ShapeOfLower.Height;
            double height = this.rubberCube.ShapeOfLower.Height;
            double topDistance = height - this.directionPanel.TopDistance;
            double bottomDistance2 = topDistance - this.directionPanel.BottomDistance;
            this.rubberInnerCube.ShapeOfLower.Height = bottomDistance2;
            Point vector = this.rubberInnerCube.ShapeOfLower.YVector * ((this.rubberInnerCube.ShapeOfLower.Height - oldHeight) * 0.5);
            Point basePoint = anchorPoint + vector;
            this.rubberInnerCube.ShapeOfLower.Center = basePoint;

            this.SetRubberPoint();
            this.CreateTrackers();
            this.updateImage = true;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 右側から右方向距離の値に変更があった場合
        /// </summary>
        private void directionPanel_RightDistanceChanged(object sender, EventArgs e)
        {
            // The right margin is clamped to MinRubberSize..MaxRightDistance. The center moves
            // along Vector by half the width change, so the inner left face stays: width 10000
            // with margins 1000 and 1500 gives inner width 7500, 500 narrower, with the center 250
            // toward -Vector.
            this.CancelSelectItem(false);
            if(this.directionPanel.RightDistance < MinRubberSize)
            {
                this.directionPanel.RightDistance = MinRubberSize;
            }
            double rightDistance = this.directionPanel.RightDistance;
            if(rightDistance > this.MaxRightDistance)
            {
                this.directionPanel.RightDistance = this.MaxRightDistance;
            }

            Point anchorPoint = rubberInnerCube.ShapeOfLower.Center;
            double oldWidth = rubberInnerCube.ShapeOfLower.Width;
            double width = this.rubberCube.ShapeOfLower.Width;
            double rightDistance2 = width - this.directionPanel.RightDistance;
            double leftDistance = rightDistance2 - this.directionPanel.LeftDistance;
            this.rubberInnerCube.ShapeOfLower.Width = leftDistance;
            Cube cube = this.rubberInnerCube;
            Point vector = cube.ShapeOfLower.Vector * ((cube.ShapeOfLower.Width - oldWidth) * 0.5);
            Point basePoint = anchorPoint + vector;
            this.rubberInnerCube.ShapeOfLower.Center = basePoint;

            this.SetRubberPoint();
            this.CreateTrackers();
            this.updateImage = true;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// 左側から左方向距離の値に変更があった場合
        /// </summary>
        private void directionPanel_LeftDistanceChanged(object sender, EventArgs e)
        {
            // Left margin mirrors Right along -Vector, keeping the inner face on the +Vector side
            // fixed.
            this.CancelSelectItem(false);
            if(this.directionPanel.LeftDistance < MinRubberSize)
            {
                this.directionPanel.LeftDistance = MinRubberSize;
            }
            double leftDistance = this.directionPanel.LeftDistance;
            if(leftDistance > MaxLeftDistance)
            {
                this.directionPanel.LeftDistance = MaxLeftDistance;
            }
            Point anchorPoint = this.rubberInnerCube.ShapeOfLower.Center;
            double oldWidth = this.rubberInnerCube.ShapeOfLower.Width;
            double width = this.rubberCube.ShapeOfLower.Width;
            double rightDistance = width - this.directionPanel.RightDistance;
            double leftDistance2 = rightDistance - this.directionPanel.LeftDistance;
            this.rubberInnerCube.ShapeOfLower.Width = leftDistance2;
            Point vector = -this.rubberInnerCube.ShapeOfLower.Vector * ((this.rubberInnerCube.ShapeOfLower.Width - oldWidth) * 0.5);
            Point basePoint = anchorPoint + vector;
            this.rubberInnerCube.ShapeOfLower.Center = basePoint;

            this.SetRubberPoint();
            this.CreateTrackers();
            this.updateImage = true;
        }
    }
}
