#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;
using ValleLia.Drawing;

using ValleLia;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;

using Angle = ValleLia.Math.Angle;
using Plane = ValleLia.Math.Plane;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using PointF = ValleLia.Math.PointF;
using Timer = System.Windows.Forms.Timer;
using Control = System.Windows.Forms.Control;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using System.Linq;
using SpreadsheetGear;
using Rectangle = System.Drawing.Rectangle;
using ShadingSettings = ValleLia.Tools.ShadingSettings;
#endregion
namespace ValleLia.Shading
{
	/// <summary>
	/// ShadingPanel control.
	/// </summary>
	public partial class ShadingPanel : UserControl, IMouseEnterPanel
	{
		public const float LayerOpacityLapTime = 5f;

		#region Private Fields
		private readonly float PixelToMm;

		/// <summary>
		/// 移動開始する点の情報
		/// </summary>
		private SearchCrossPointInfo searchCrossPointInfo;
		/// <summary>
		/// 移動開始する点の情報表示するか
		/// </summary>
		private bool showSearchCrossPointInfo;
		/// <summary>
		/// 移動する対象の部品ID
		/// </summary>
		private UInt32Collection moveEntityIDs;

		private EntityKeys selectEntityKeys;
		private EndSelectEntityEventHandler endSelectEntityEventHandler;

		private Point actionStartPoint;
		private Point moveSpeed;
		private ShadingView sweepPoint;
		private DateTime lastTime;
		private Timer timerAction;
		private ShadingView DragStartView;
		private Point DragStartLocation;
		private PointF DragStartPoint;
		private float DragStartDistance;
		private bool enableWheelDistance;
		private bool nonWheelDistance;
		private float wheelDistance;
		private Point wheelDistancePoint;

		private ShadingPanel.ActionTypes actionType;

		private ShadingDocument shadingDocument;
		#region マウスのダブルクリック・ジェスチャー対応変数・メソッド
		/// <summary>左ボタンクリック後、ダブルクリックとするか判断する時間を計る為のタイマ</summary>
		private Timer leftButtonClickedTimer;
		/// <summary>右ボタンクリック後、ダブルクリックとするか判断する時間を計る為のタイマ</summary>
		private Timer rightButtonClickedTimer;

		// マウスのダブルクリック対応暫定処置
		/// <summary>マウスダウンイベントが発生したマウスカーソルの位置</summary>
		private Point mouseDownLocation;
		/// <summary>マウスダウンイベントが発生したマウスボタンの種類</summary>
		private MouseButtons mouseDownButton;

		// マウスのジェスチャー対応暫定処置
		/// <summary>マウスダウンイベント後に、ジェスチャーが発生していたらtrueになるフラグ</summary>
		private bool gestureEvent;
		/// <summary>マウスダウンイベント位置からのズーム方向とズーム量指定。-0なら縮小、+0なら拡大</summary>
		private int gestureZoomArgument;
		/// <summary>マウスダウンイベント位置からのズーム位置</summary>
		private Point gestureZoomLocation;
		/// <summary>マウスダウンイベントが押されていたとき、ドラッグイベントが発生したときのマウスボタンの種類</summary>
		private MouseButtons gesturePanButton;

		/// <summary>
		/// 左ボタンをクリックし、このタイマを起動した時の状態が
		/// 前バージョン(version 6.0未満)のマウスイベント処理によるもの(true)か
		/// 新バージョン(version 6.0以上)のマウスイベント処理によるもの(false)かを示すフラグ
		/// </summary>
		private bool leftButtonTimerStartIsLegacyEvent;

		/// <summary>左ボタンクリック後、leftButtonClickedTimerが終了したかを示すフラグ</summary>
		private bool leftButtonClicked;
		/// <summary>右ボタンクリック後、rightButtonClickedTimerが終了したかを示すフラグ</summary>
		private bool rightButtonClicked;
		#endregion

		#region 断面図用変数
		/// <summary>
		/// 断面図のアイコン表示フラグ
		/// trueで表示、falseで非表示
		/// </summary>
		private bool showCutPlaneIcon;
		/// <summary>
		/// 断面図のアイコン
		/// 表示状態が一定時間続くと見えなくなるようにするタイマを設定
		/// 毎回設定し直す必要があるので、ShowCutPlaneIconFlagをfalseの時に
		/// 終了どうにかしてタイマがリセットされるようにする
		/// </summary>
		private Timer hideCutPlaneIconTimer;
		/// <summary>選択している断面図の番号</summary>
		private int selectCutPlaneIndex;
		/// <summary>編集中の断面図の番号</summary>
		private int editCutPlaneIndex;
		/// <summary>選択している断面図の位置</summary>
		private PointF selectCutPlanePoint;
		/// <summary>選択している断面図の法線ベクトル</summary>
		private PointF selectCutPlaneNormal;

		/// <summary>
		/// 現在、切断面図として表示しているレイヤを重複形状で表示するか
		/// 1なら重複表示する
		/// CutPlaneRotateModeに合わせて、変更する
		/// </summary>
		private int enableCutPlane;
		#endregion

		/// <summary>
		/// マウスダウン時の測定機能関連キー押下の有無を記憶したもの
		/// </summary>
		private Keys measureProcessKeyInMouseDown;
		/// <summary>
		/// マウスダウン時の位置
		/// </summary>
		private Point measureProcessKeyPointInMouseDown;

		/// <summary>
		/// 断面図回転モード
		/// KeepXY：表示レイヤのXYを固定して、拡大縮小・回転行わない
		/// ResizeCutPlane：表示レイヤのXYを切断面図の範囲で拡大縮小する
		/// RotateCutPlane：表示レイヤのXYを切断面図の範囲で回転する
		/// </summary>
		private int cutPlaneRotateMode;
		#region 移動用変数
		private MoveEntityManager moveEntityManager;
		#endregion

		#region 画面キャプチャ用変数
		private Bitmap paintImageForProgress;
		#endregion

		#region ベンチマーク用変数
		/// <summary>ベンチマークを実行している最中かを示す値</summary>
		private bool benchmark;
		/// <summary>ベンチマークの開始時間</summary>
		private DateTime benchmarkStartTime;
		/// <summary>ベンチマーク中のフレーム数</summary>
		private int benchmarkFrameCount;
		#endregion
		private Timer infiPointsCompleteDrawTimer;

		private DirectX.IDevice device;
		private SearchCrossPointInfo selectInfo;
		private string selectInfoText;
		private Point selectInfoPoint;
		private bool isRenderOnlySceneCommentTargets;
		private bool highlightSceneCommentTargets;
		private SceneCommentTargets sceneCommentTargets;
		private CelestialSphereInfo celestialSphereInfo;
		private MarkupItems markupItems;
		private MarkupMode markupMode;
		private MarkupItem tempMarkupItem;
		private bool visibleTempMarkupItem;
		private System.Drawing.PointF lastMarkupPoint;
		private Rectangle selectMarkupRange;
		private Point selectMarkupPoint;
		private ShadingPanel.SelectMarkupItemStatus selectMarkupItemStatus;
		private System.Drawing.PointF markupMovePoint;
		private MarkupRotateInfo markupRotateInfo;
		private MarkupModifyInfo markupModifyInfo;
		private MouseEventArgs markupLastMouseEventArgs;
		private string markupTrackerName;
		private double markupHoldAngle;
		private double markupHoldAngle3D;
		private bool markupHoldAngleZ;
		private bool markupMouseRightDown;
		private ShadingMarkupContextForm markupContextForm;
		private bool isMarkupMouseUpAfterMouseDown;
		private bool isMarkupMouseDownBeforeMouseUp;
		private bool highlightPartsOutlineTargets;
		#endregion
		#region Public Fields
		public float Dpi;
		public bool IsInterference = false;
		public bool IsSweepBtnClick = false;
        public bool IsSetRotate = false;
		public List<MovieFrame> MovieFrames;
		public bool FirstMovieFrame;
		public float MoviePositonTime;
		public bool MovieSleep;
		public MoviePlayInfo MovieNextScene;
		public bool SkipRedrawAndEventInView;
		public ShadingForm ShadingForm;
		#endregion
		/// <summary>
		/// ShadingForm.C#から実行する用
		/// フォームが終了したことを知らせる。意味のある場所での書き込み禁止
		/// </summary>
		public bool ShadingFormClosed;

		public EventHandler ActionTypeChanged;

		#region Ctor
		/// <summary>
		/// ShadingPanel object constructor.
		/// </summary>
		public ShadingPanel()
		{
			bool success = false;
			try
			{
				this.IsInterference = false;
				// DPI is read once, here. PixelToMm is readonly, so a later DPI change is not
				// picked up. dpiX / 25.4 is pixels per millimetre, about 3.78 at 96 dpi.
				using (Graphics g = this.CreateGraphics())
				{
					float dpiX = g.DpiX;
					this.Dpi = dpiX;
					this.PixelToMm = dpiX / 25.4f;
				}
				// Fallback depth in mm for GetMouseLocation until a hovered point supplies one.
				this.DragStartDistance = 5000f;
				Timer timer = new Timer();
				this.timerAction = timer;
				// A 10 ms tick drives continuous view changes while an action runs.
				timer.Interval = 10;
				this.timerAction.Tick += new EventHandler(this.ChangeViewEvent);
				Timer timer1 = new Timer();
				this.leftButtonClickedTimer = timer1;
				// 300 ms is the window for telling a single click from a double click. The right
				// button uses the same value.
				timer1.Interval = 300;
				this.leftButtonClickedTimer.Tick += new EventHandler(this.LeftButtonClicked);
				Timer timer2 = new Timer();
				this.rightButtonClickedTimer = timer2;
				timer2.Interval = 300;
				this.rightButtonClickedTimer.Tick += new EventHandler(this.RightButtonClicked);
				Timer timer3 = new Timer();
				this.infiPointsCompleteDrawTimer = timer3;
				// Fires 500 ms after being started, to run InfiPointsCompleteDraw.
				timer3.Interval = 500;
				this.infiPointsCompleteDrawTimer.Tick += new EventHandler(this.InfiPointsCompleteDraw);
				Timer timer4 = new Timer();
				this.hideCutPlaneIconTimer = timer4;
				// The cut plane icon hides 2 seconds after it is shown.
				timer4.Interval = 2000;
				this.hideCutPlaneIconTimer.Tick += new EventHandler(this.HideCutPlaneIcon);
				// -1 means no cut plane is selected.
				this.selectCutPlaneIndex = -1;
				this.measureProcessKeyInMouseDown = Keys.None;
				success = true;
			}
			finally
			{
				// If construction fails partway, the partly built control is disposed rather than
				// left half-initialized.
				if (!success)
					base.Dispose(true);
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Each timer may still be null if construction failed before it was created. The rendering
		/// device is released last.
		/// </summary>
		private void CleanupTimers()
		{
			Timer t1 = this.timerAction;
			if (t1 != null) t1.Dispose();

			Timer t2 = this.rightButtonClickedTimer;
			if (t2 != null) t2.Dispose();

			Timer t3 = this.leftButtonClickedTimer;
			if (t3 != null) t3.Dispose();

			Timer t4 = this.infiPointsCompleteDrawTimer;
			if (t4 != null) t4.Dispose();

			this.ReleaseDevice();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the current shading document.
		/// </summary>
		public ShadingDocument ShadingDocument
		{
			get { return this.shadingDocument; }
			set
			{
				if (this.shadingDocument != value)
				{
					// Selection keys belong to the current document, so any selection ends before
					// the swap.
					if (this.SelectEntityMode)
						EndSelectEntity(true);
					HideMarkupItem();
					// A measure key remembered from a mouse down must not carry over to another
					// document.
					measureProcessKeyInMouseDown = Keys.None;
					this.shadingDocument = value;
					this.InvalidateAndRedraw();
				}
			}
		}

		public ShadingView View
		{
			get
			{
				ShadingDocument sd = this.shadingDocument;
				// With no document, every camera property returns its default: an empty view, zero
				// angles, zero distance and an empty position.
				if (sd == null)
				{
					return default(ShadingView);
				}
				return sd.View;
			}
			set
			{
				if (this.shadingDocument != null)
				{
					// For an unchanged view, nothing is redrawn and no events fire.
					if (this.shadingDocument.View == value)
						GC.KeepAlive(this);
					else
					{
						// While the markup panel itself is changing the viewpoint, its items stay
						// shown.
						if (this.ShadingForm?.MarkupPanel == null || !this.ShadingForm.MarkupPanel.ViewPointChange)
							HideMarkupItem();

						measureProcessKeyInMouseDown = Keys.None;

						// Stores the view only, with no redraw, no change events and no markup
						// panel update.
						if (this.SkipRedrawAndEventInView)
						{
							this.shadingDocument.View = value;
						}
						else
						{
							bool positionChange = false;
							bool updateShading = false;

							ShadingDocument doc = this.shadingDocument;
							float direction = value.Direction;
							if (doc.View.Direction != direction
								|| doc.View.Elevation != value.Elevation
								|| doc.View.Position != value.Position)
								positionChange = true;
							// These comparisons must run before the new view is stored, because
							// they read the old one.
							bool viewElevationChanged = (doc.View.Elevation != value.Elevation);
							bool viewPositionZChanged = (doc.View.Position.Z != value.Position.Z);
							bool viewDirectionAngleChanged = (doc.View.Direction != direction);
							// IsNear is used instead of equality, so a tiny position drift does
							// not clear the celestial sphere.
							updateShading = !doc.View.Position.IsNear(value.Position);

							this.shadingDocument.View = value;

							if (positionChange)
							{
								InvalidateAndRedraw();
								// The drawing window is redrawn as well, so it can show the new
								// shading position.
								if (Application.StaticSettings.ShowShadingPosition)
								{
									this.shadingDocument.Document.SetRedrawWindow();
									this.shadingDocument.Document.ActiveDrawingPanel?.Update();
								}
							}

							if (viewElevationChanged)
								this.ViewElevationChanged?.Invoke(this, null);
							if (viewPositionZChanged)
								this.ViewPositionZChanged?.Invoke(this, null);
							if (viewDirectionAngleChanged)
								this.ViewDirectionAngleChanged?.Invoke(this, null);

							if (this.ShadingForm?.MarkupPanel != null)
							{
								this.ShadingForm.MarkupPanel.SetViewPointInfo(value);
							}
							if (updateShading)
							{
								// The celestial sphere is cleared only when no markup scene is
								// active.
								if ((this.ShadingForm != null) && (this.ShadingForm.MarkupScene == null))
								{
									this.CelestialSphereInfo = null;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the absolut number of elevation. (Default value is 0)
		/// </summary>
		/// <remarks>
		/// elevation indicates the angle of the Z-axis direction of the position.
		/// The unit is radian.
		/// </remarks>
		public float Elevation
		{
			get
			{
				ShadingDocument sd = this.shadingDocument;
				if (sd == null)
				{
					return 0f;
				}
				return sd.View.Elevation;
			}
		}

		/// <summary>
		/// Gets the absolut number of direction. (Default value is 0)
		/// </summary>
		/// <remarks>
		/// direction shows the angle of the XY direction of the position.
		/// The unit is radian.
		/// </remarks>
		public float Direction
		{
			get
			{
				ShadingDocument sd = this.shadingDocument;
				if (sd == null)
				{
					return 0f;
				}
				return sd.View.Direction;
			}
		}

		/// <summary>
		/// Gets the absolut number of position. (Default value is (0, 0))
		/// </summary>
		/// <remarks>
		/// The unit is mm.
		/// </remarks>
		public PointF Position
		{
			get
			{
				if (this.shadingDocument == null)
				{
					PointF p = PointF.Empty;
					GC.KeepAlive(this);
					return p;
				}
				GC.KeepAlive(this);
				return this.shadingDocument.View.Position;
			}
		}

		/// <summary>
		/// Gets the absolut number of distance. (Default value is 0)
		/// </summary>
		/// <remarks>
		/// The unit is mm.
		/// </remarks>
		public float Distance
		{
			get
			{
				ShadingDocument sd = this.shadingDocument;
				if (sd == null)
				{
					return 0f;
				}
				return sd.View.Distance;
			}
		}

		/// <summary>
		/// Gets or sets the action of walking through.
		/// </summary>
		public ShadingPanel.ActionTypes ActionType
		{
			get { return this.actionType; }
			set
			{
				// Raises ActionTypeChanged with a null sender on every set, even when the value is
				// unchanged.
				this.actionType = value;
				ActionTypeChanged?.Invoke(null, null);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Gets the value showing the action being executed.
		/// </summary>
		public bool WorkingAction
		{
			get
			{
				// Any action type other than None counts as a running action.
				return (this.ActionType != ShadingPanel.ActionTypes.None);
			}
		}

		/// <summary>
		/// Gets the value showing the mouse drag distance about action.
		/// </summary>
		public Point MoveSpeed
		{
			get
			{
				Point moveSpeed = new Point(0, 0);
				if (this.ActionType == ShadingPanel.ActionTypes.MoviePlay)
				{
					// Movie playback uses a fixed unit speed, independent of the mouse.
					moveSpeed.X = 1;
					moveSpeed.Y = 1;
				}
				else if ((this.ActionType == ShadingPanel.ActionTypes.MouseLDown) || (this.ActionType == ShadingPanel.ActionTypes.MouseRDown))
				{
					// While a mouse button is held, the speed is the live offset from where the
					// action began. Y is reversed so that dragging up is positive.
					Point pClient = this.PointToClient(MousePosition);
					moveSpeed.X = (pClient.X - this.actionStartPoint.X);
					Point p = MousePosition;
					Point p2 = this.PointToClient(p);
					moveSpeed.Y = (this.actionStartPoint.Y - p2.Y);
				}
				else
				{
					moveSpeed = this.moveSpeed;
					if ((this.ActionType == ShadingPanel.ActionTypes.BtnRotate) || (this.ActionType == ShadingPanel.ActionTypes.BtnWalk) || (this.ActionType == ShadingPanel.ActionTypes.BtnMove))
					{
						// Button-driven speeds decay toward zero by 5 per read on each axis and
						// never cross it: 12 becomes 7, and -3 becomes 0. Point is a struct, so
						// only the returned copy changes.
						if (moveSpeed.X <= 0)
						{
							moveSpeed.X += 5;
							if (moveSpeed.X > 0) moveSpeed.X = 0;
						}
						else
						{
							moveSpeed.X -= 5;
							if (moveSpeed.X < 0) moveSpeed.X = 0;
						}

						if (moveSpeed.Y <= 0)
						{
							moveSpeed.Y += 5;
							if (moveSpeed.Y > 0) moveSpeed.Y = 0;
						}
						else
						{
							moveSpeed.Y -= 5;
							if (moveSpeed.Y < 0) moveSpeed.Y = 0;
						}
					}
				}
				GC.KeepAlive(this);
				return moveSpeed;
			}
			set
			{
				this.moveSpeed = value;
			}
		}

		public bool LockedViewByMarkup
		{
			get
			{
				MarkupMode m = this.markupMode;
				switch (m)
				{
					// Only None and SelectEntities leave the view free. Any other markup mode
					// locks it unless the markup panel reports a view, viewpoint or 360-image
					// change.
					case ValleLia.Shading.MarkupMode.None:
						return false;
					case ValleLia.Shading.MarkupMode.SelectEntities:
						return false;
					default:
						if ((this.ShadingForm.MarkupPanel.ViewChange == false) &&
							(this.ShadingForm.MarkupPanel.ViewPointChange == false) &&
							(this.ShadingForm.MarkupPanel.ViewImage360Change == false))
						{
							return true;
						}
						GC.KeepAlive(this);
						return false;
				}
			}
		}
		/// <summary>
		/// Gets the value showing it is being used by Markup.
		/// </summary>
		public bool MouseEventToMarkup
		{
			get
			{
				// Markup receives mouse events only while it has the view locked.
				if (this.LockedViewByMarkup == false)
					return false;

				// With the left button, Measure and Spuit hand the mouse event back to the panel
				// instead of markup.
				if (this.mouseDownButton == MouseButtons.Left)
				{
					MarkupMode m = this.markupMode;
					switch (m)
					{
						case ValleLia.Shading.MarkupMode.Measure:
						case ValleLia.Shading.MarkupMode.Spuit:
							return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Gets the value showing the mouse hover location information.
		/// </summary>
		public SearchCrossPointInfo SearchCrossPointInfo
		{
			get { return this.searchCrossPointInfo; }
		}

		/// <summary>
		/// Gets the value showing the mouse hover location information.
		/// </summary>
		public bool ShowSearchCrossPointInfo
		{
			get { return this.showSearchCrossPointInfo; }
		}

		/// <summary>
		/// Gets the value showing the dragging cross point ID (PartEntity ID).
		/// </summary>
		public UInt32Collection MoveEntityIDs
		{
			get { return this.moveEntityIDs; }
		}

		/// <summary>
		/// Gets the value whether to display the cut plane icon
		/// false is hidden, true to display
		/// </summary>
		public bool ShowCutPlaneIcon
		{
			get { return this.showCutPlaneIcon; }
		}

		/// <summary>
		/// Gets the value of the selected cutting plane.
		/// If no selection index -1 is set.
		/// </summary>
		public int SelectCutPlaneIndex
		{
			get
			{
				return this.selectCutPlaneIndex;
			}
		}

		/// <summary>
		/// Gets the value of Cutting Plane being edited.
		/// If not editing index -1 is set.
		/// </summary>
		public int EditCutPlaneIndex
		{
			get
			{
				return this.editCutPlaneIndex;
			}
		}

		/// <summary>
		/// Gets the center position of the selected cutting plane
		/// </summary>
		public PointF SelectCutPlanePoint
		{
			get
			{
				return this.selectCutPlanePoint;
			}
		}

		/// <summary>
		/// 選択している断面図の法線ベクトルを取得
		/// 画面奥向きが負
		/// </summary>
		public PointF SelectCutPlaneNormal
		{
			get
			{
				return this.selectCutPlaneNormal;
			}
		}

		/// <summary>
		/// Gets whether the current layers shown as cut planes should be displayed as duplicates
		/// True if overlaid
		/// Change according to CutPlaneRotateMode
		/// </summary>
		public bool EnableCutPlane
		{
			get
			{
				// Any nonzero value counts as enabled.
				return (this.enableCutPlane != 0);
			}
		}


		public MoveEntityManager MoveEntityManager
		{
			get { return this.moveEntityManager; }
		}

		public bool Benchmark
		{
			get { return this.benchmark; }
		}
		public int BenchmarkFrameCount
		{
			get { return this.benchmarkFrameCount; }
			set { this.benchmarkFrameCount = value; }
		}

		/// <summary>
		/// 図形選択処理が可能な状態かを返す。
		/// </summary>
		public bool EnablStartSelectEntity
		{
			get
			{
				// Selection can start only outside markup, measure and move modes.
				if (this.markupMode == ValleLia.Shading.MarkupMode.None &&
					!this.MeasureMode &&
					!this.MoveEntityMode)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 図形選択処理を行なっているかを返す（必ずしもSelectModeフラグだけではない）
		/// </summary>
		public bool SelectEntityMode
		{
			get
			{
				// Selection is in progress exactly while keys are held, not only while a select
				// flag is set.
				return !(this.selectEntityKeys == null);
			}
		}

		/// <summary>
		/// 図形選択処理結果の図形キーを返す
		/// </summary>
		public EntityKeys SelectEntityKeys
		{
			get
			{
				return this.selectEntityKeys;
			}
		}
		public bool SelectMode       //選択モード（選択枠が表示されていて、マウス右ボタンでズームインまたはズームアウトをするかどうか）を返す
		{
			get
			{
				if (this.ShadingForm == null)
				{
					return false;
				}
				bool selectMode = this.ShadingForm.SelectMode;
				GC.KeepAlive(this);
				return selectMode;
			}
			set
			{
				if (this.ShadingForm != null)
				{
					this.ShadingForm.SelectMode = value;
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 選択モードの操作関連を行える状態かを返す。
		/// </summary>
		public bool EnableSelectMode
		{
			get
			{
				// Select-mode operations are blocked while moving, measuring or selecting
				// entities.
				if (!this.MoveEntityMode &&
					!this.MeasureMode &&
					!this.SelectEntityMode)
				{
					return true;
				}
				return false;
			}
		}

		private bool IsAlphaModeAlpha
		{
			get
			{
				bool isAlphaMode =
					(Application.ShadingSettings.AlphaMode == ShadingSettings.AlphaModes.Alpha);
				GC.KeepAlive(this);
				return isAlphaMode;
			}
		}

		private bool IsAlphaModeSolid
		{
			get
			{
				bool isAlphaMode =
					(Application.ShadingSettings.AlphaMode == ShadingSettings.AlphaModes.Solid);
				GC.KeepAlive(this);
				return isAlphaMode;
			}
		}

		private bool IsAlphaModeHide
		{
			get
			{
				bool isAlphaMode =
					(Application.ShadingSettings.AlphaMode == ShadingSettings.AlphaModes.Hide);
				GC.KeepAlive(this);
				return isAlphaMode;
			}
		}

		private float BtnLength
		{
			get
			{
				float btnLength = Application.ShadingSettings.BtnLength;
				GC.KeepAlive(this);
				return btnLength;
			}
		}

		private float BtnAngle
		{
			get
			{
				float btnAngle = Application.ShadingSettings.BtnAngle;
				GC.KeepAlive(this);
				return btnAngle;
			}
		}
		private float MovieLength
		{
			get
			{
				float movieLength = Application.ShadingSettings.MovieLength;
				GC.KeepAlive(this);
				return movieLength;
			}
		}

		private float MovieAngle
		{
			get
			{
				float movieAngle = Application.ShadingSettings.MovieAngle;
				GC.KeepAlive(this);
				return movieAngle;
			}
		}

		private double SweepDistance
		{
			get
			{
				double movieAngle = Application.ShadingSettings.SweepDistance;
				GC.KeepAlive(this);
				return movieAngle;
			}
		}

		private float Speed
		{
			get
			{
				float speed = Application.ShadingSettings.Speed;
				GC.KeepAlive(this);
				return speed;
			}
		}

		private bool MeasureMode
		{
			get
			{
				if (this.ShadingForm == null)
				{
					return false;
				}
				bool measureMode = this.ShadingForm.MeasureMode;
				GC.KeepAlive(this);
				return measureMode;
			}
			set
			{
				if (this.ShadingForm != null)
				{
					this.ShadingForm.MeasureMode = value;
					GC.KeepAlive(this);
				}
			}
		}

		private bool MoveEntityMode
		{
			get
			{
				// Move mode lasts as long as a manager exists.
				return !(this.moveEntityManager == null);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Occurs when the elevation changes.
		/// </summary>
		public event EventHandler ViewElevationChanged;
		public event EventHandler ViewPositionZChanged;
		public event EventHandler ViewDirectionAngleChanged;

		/// <summary>
		/// Occurs when the document changes.
		/// </summary>
		public event EventHandler DocumentChanged;

		/// <summary>
		/// パネル上でマウスのクリックイベントが発生した事を通知
		/// </summary>
		public event EventHandler PanelMouseClick;

		/// <summary>
		/// コンテキストメニュー表示前に、発生するイベント
		/// </summary>
		public event EventHandler PanelContextMenuShow;

		/// <summary>
		/// Point of distance from the absolute length of the position on the 3D-Point in the view.
		/// </summary>
		public ValleLia.Math.Point GetPoint(Point p, float distance, ShadingView view)
		{
			// Converts a screen pixel into an eye-relative 3D point at the given depth. Half the
			// vertical field of view sets the scale: with 60°, distance 1000 and a 600-pixel-high
			// panel, tan(30°)·1000/300 gives about 1.92 mm per pixel. The width uses the same
			// scale, so pixels stay square.
			double num = Angle.ToRadian(this.shadingDocument.Settings.FieldOfViewY * 0.5);
			double pixToLen = (System.Math.Tan(num) * (double)distance) / ((double)base.Height * 0.5);
			ValleLia.Math.Point point = new ValleLia.Math.Point();
			point.X = ((double)p.X - ((double)base.Width * 0.5)) * pixToLen;
			// Screen Y grows downward, so it is negated to point up in view space.
			point.Y = -((double)p.Y - ((double)base.Height * 0.5)) * pixToLen;
			// Before rotation the camera looks along negative Z, so the point sits straight ahead
			// at the given depth.
			point.Z = -distance;
			// Elevation is applied before direction, turning the view-space point into world
			// orientation. The result is not offset by view.Position, so callers add it
			// themselves.
			point.RotateX(view.Elevation);
			point.RotateZ(-view.Direction);
			GC.KeepAlive(this);
			return point;
		}

		/// <summary>
		/// Gets the ray from the eyepoint to the target point on form.
		/// </summary>
		/// <param name="p">Target point.</param>
		/// <returns>View ray.</returns>
		public ValleLia.Math.Point GetRay(Point p)
		{
			// ZFar only serves as a depth here. Normalizing removes it, leaving a unit direction
			// from the eye through the pixel.
			ValleLia.Math.Point mouthVector = this.GetPoint(p, this.shadingDocument.Settings.ZFar, this.View);
			mouthVector.Normalize();
			GC.KeepAlive(this);
			return mouthVector;
		}

		/// <summary>
		/// Gets the mouse location at the given start point.
		/// </summary>
		/// <param name="location">Mouse location.</param>
		/// <param name="startLocation">Start location.</param>
		/// <param name="startView">Start view at the gvien location.</param>
		/// <returns>Mouse location at the gvien start location.</returns>
		public PointF GetMouseLocation(Point location, PointF startLocation, ShadingView startView)
		{
			// The start point's depth is measured along SkyZVector from the start position. The
			// mouse point then lands in the same depth plane as the point the drag began on.
			float distance = (float)Plane.GetDistance(startView.Position, startView.SkyZVector, startLocation);
			ShadingView view = this.View;
			// Orientation comes from the current view, while the origin is the start view's
			// position.
			PointF result = (PointF)(this.GetPoint(location, distance, view) + startView.Position);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Gets the mouse location by the current view.
		/// </summary>
		/// <param name="location">Mouse location</param>
		/// <returns>Mouse location</returns>
		public PointF GetMouseLocation(Point location)
		{
			SearchCrossPointInfo info = this.searchCrossPointInfo;
			if (info != null)
			{
				// A hovered hit wins. Its depth is stored so later moves over empty space keep
				// projecting at that depth.
				ValleLia.Math.Point p = info.CenterPoint;
				this.DragStartDistance = (float)Plane.GetDistance(this.View.Position, this.View.SkyZVector, p);
				GC.KeepAlive(this);
				return this.searchCrossPointInfo.CenterPoint;
			}
			else
			{
				ShadingView view = this.View;
				ShadingView view1 = this.View;
				// Without a hit, the last stored depth is used. Before any hit this is the 5000 mm
				// set in the constructor.
				PointF result = (PointF)(this.GetPoint(location, this.DragStartDistance, view1) + view.Position);
				GC.KeepAlive(this);
				return result;
			}
		}
		#endregion
	}
}
