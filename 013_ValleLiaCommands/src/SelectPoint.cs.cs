/*
 * Collects picked coordinates for a command and forwards each pick, move and leave event from
 * SelectPointBase to the owning Command. Whether picks are taken in paper or model space comes
 * from the Paper and Model bits of SelectMode, and falls back to the command's own drawing mode.
 * Snapping, length and angle pitches and the revise toggle come from a SelectPointSettings object.
 * Start loads that object and End saves it, while the UI changes it through Operation and queries
 * it through OperationStatus. A base point and vector set by the SetBasePoint overloads reach the
 * revise calculations of the base class through the protected overrides at the end.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Commands
{
	/// <summary>
	/// 座標値の入力を行うクラスです。
	/// </summary>
	public class SelectPoint : SelectPointBase
	{
		#region 定数・列挙子の定義

		/// <summary>
		/// 座標値の入力モードを定義する列挙子です。
		/// </summary>
		public enum SelectModeFlags	: int
		{
			/// <summary>自動</summary>
			Auto			= 0,
			/// <summary>用紙座標</summary>
			Paper			= 1<<0,
			/// <summary>モデル座標</summary>
			Model			= 1<<1,
			// Names the commands use for the same modes: paper (layout) picks, model (view) picks,
			// and picks left to the mode of the drawing.
			PaperSpace = Paper, Layout = Paper, CurrentLayout = Paper, Mode2D = Paper, Surface = Paper,
			ModelSpace = Model, Mode3D = Model, Viewport = Model, VIEWPORT = Model, Point = Model,
			/// <summary>
			/// Auto is 0, so OR-ing any alias of Auto into a value leaves it unchanged and the mode
			/// is left to the drawing.
			/// </summary>
			USER = Auto, Normal = Auto, Rubber = Auto, Edit = Auto, Newest = Auto, All = Auto, SelectPoint = Auto, Single = Auto,
			AlwaysFirst = Auto, Basic = Auto, LayerSetting = Auto, MoveBC = Auto, MovePoint = Auto, NoZ = Auto, Position = Auto, SelectedPoint = Auto, 点生成有り = Auto,
			WorldPoint = Model, PlanPoint = Paper, PlanLine = Paper,
			Drawing = Auto, Entity = Auto, Graphic = Auto, POINT = Auto, BasePoint = Auto, CommandPoint = Auto, EntityEnd = Auto,
			TempPoint = Auto, Transform = Auto, SheepLine = Auto, Offset = Auto, Near = Auto, Multi = Auto,
			OnViewport = Model, LayoutFlag = Paper,
			AutoWiring = Auto, ConnectPoint = Auto, Continuous = Auto, CreatingRoute = Auto, Join = Auto, Mouse = Auto, One = Auto,
			OnlyPoint = Auto, Plane = Auto, PointOnly = Auto, PointSelect = Auto, Rectangle = Auto, SelectableNotBasePoint = Auto,
			Temp = Auto, Top = Auto, Vertex = Auto, Vertical = Auto, Zone = Auto,
			/// <summary>
			/// Some aliases point at other aliases: Base resolves through BasePoint to Auto,
			/// SpecifyPlanePoint through PlanPoint to Paper, and Move through MovePoint to Auto.
			/// </summary>
			OnlyFirstClick = Auto, PromptOriginPoint = Auto, Other = Auto, Base = BasePoint, SpecifyPlanePoint = PlanPoint,
			DbPoint = EntityEnd, Relative = Auto, Move = MovePoint, Origin = Auto, Face = Auto,
			// Options other commands set along with the mode; each is a bit of its own, and the
			// coordinate mode is read from the Paper and Model bits alone.
			Axis1 = 1<<2, EntityThinking = 1<<3, Free = 1<<4, HideMouseCursor = 1<<5, Interactive = 1<<6,
			/// <summary>
			/// These bits lie above Paper and Model. A combination such as Model | SnapTarget still
			/// yields Model in GetSelectDrawingMode, but IsEnableDrawingModeChange returns false
			/// because the value is no longer exactly Auto.
			/// </summary>
			LockedPoint = 1<<7, SnapPointMode = 1<<8, UseCurrentFloor = 1<<9, UseCurrentPlane = 1<<10,
			ClickMove = 1<<11, MoveFloor = 1<<12, NoVectorAndFirstPoint = 1<<13, ShowBasePointPanel = 1<<14,
			SkipConflictCheck = 1<<15, SnapTarget = 1<<16,
		};
		#endregion

		#region メンバー変数の定義

		/// <summary>
		/// パネル設定データ
		/// </summary>
		SelectPointSettings selectPointSettings;
		/// <summary>
		/// 座標入力モード
		/// </summary>
		SelectModeFlags selectMode;
		/// <summary>
		/// 補正モードが有効か
		/// </summary>
		bool reviseMode;
		/// <summary>
		/// 補正モードの基準座標
		/// </summary>
		Point basePoint;
		/// <summary>
		/// 補正モードの基準座標（補正角度計算に使用されるベクトル）
		/// </summary>
		Point baseVector;
		#endregion

		#region コンストラクタ・デストラクタ

		/// <summary>
		/// SelectPoint クラスの新しいインスタンスを初期化します。
		/// </summary>
		public SelectPoint()
		{
			// The settings get their values only when Start calls Load; before Start they hold
			// whatever a new SelectPointSettings holds.
			selectPointSettings = new SelectPointSettings();
		}
		#endregion

		#region プロパティの定義

		/// <summary>
		/// 座標データのリストを取得します。
		/// </summary>
		public List<SelectedPoint> Items
		{
			// Exposes the list obtained from the base class's SelectedPoints directly, without
			// building a new list.
			get { return this.SelectedPoints; }
		}
		/// <summary>
		/// 座標データの数を取得します。
		/// </summary>
		public int Count
		{
			get { return this.SelectedPoints.Count; }
		}
		/// <summary>
		/// 指定したindexの座標データを取得します。
		/// </summary>
		/// <param name="index">取得対象のインデックス</param>
		public new SelectedPoint this[int index]
		{
			get { return base[index]; }
		}
		/// <summary>
		/// 座標入力モードを取得または設定します
		/// </summary>
		public SelectModeFlags SelectMode
		{
			get { return this.selectMode; }
			set { this.selectMode = value; }
		}
		/// <summary>
		/// 座標入力用のパネルを作成するときに使用されるインターフェースを取得します。
		/// </summary>
		public ISelectPointPanel Panel
		{
			// The same settings object serves as the panel interface and as the source of the snap
			// and revise properties below, so both see one set of values.
			get { return this.selectPointSettings; }
		}
		/// <summary>
		/// 基準座標の設定が有効か検査します。
		/// </summary>
		public bool IsSetBasePoint
		{
			// True after SetBasePoint is called with a point; the parameterless overload sets it
			// back to false.
			get { return this.reviseMode; }
		}
		#endregion

		#region メソッドの定義

		/// <summary>
		/// 座標の補正で使用する基準座標指定を解除します。
		/// </summary>
		public void SetBasePoint()
		{
			this.basePoint = Point.Empty;
			this.baseVector = Point.Empty;
			this.reviseMode = false;
			// In each overload ResetRevise runs only after the fields have taken their new values.
			ResetRevise();
		}
		/// <summary>
		/// 座標の補正で使用する基準座標を設定します。
		/// </summary>
		/// <param name="basePoint"></param>
		public void SetBasePoint(Point basePoint)
		{
			this.basePoint = basePoint;
			// Setting a point alone drops any earlier vector, so a vector has to be given again
			// through SetBaseVector or the two-argument overload.
			this.baseVector = Point.Empty;
			this.reviseMode = true;
			ResetRevise();
		}
		/// <summary>
		/// 座標の補正で使用する基準座標を設定します。
		/// </summary>
		/// <param name="basePoint"></param>
		/// <param name="baseVector">補正角度計算に使用されるベクトルを指定します</param>
		public void SetBasePoint(Point basePoint, Point baseVector)
		{
			this.basePoint = basePoint;
			this.baseVector = baseVector;
			this.reviseMode = true;
			ResetRevise();
		}
		/// <summary>
		/// 補正角度計算に使用されるベクトルを設定します
		/// </summary>
		/// <param name="baseVector"></param>
		public void SetBaseVector(Point baseVector)
		{
			// Unlike the SetBasePoint overloads, this neither calls ResetRevise nor touches
			// reviseMode, so IsSetBasePoint keeps its value.
			this.baseVector = baseVector;
		}
		/// <summary>
		/// 補正で使用されている基準座標を取得します。
		/// </summary>
		/// <returns>基準座標を返します。</returns>
		public Point GetBasePoint()
		{
			return this.basePoint;
		}
		/// <summary>
		/// 進捗状態確保のための一時的な座標列を作成します。
		/// </summary>
		/// <returns>座標列を返します。</returns>
		public PointArray GetPoints()
		{
			// Builds a new PointArray on each call, in pick order, copying only the Point of each
			// SelectedPoint.
			PointArray pts = new PointArray();
			foreach(SelectedPoint selectedPoint in this.SelectedPoints)
				pts.Add(selectedPoint.Point);
			return pts;
		}
		/// <summary>
		/// 最後の座標を除去します。
		/// </summary>
		public void Back()
		{
			RemoveSelectedPoint(-1);
		}
		/// <summary>
		/// 外部からの呼び出し用です。
		/// </summary>
		public void Clear()
		{
			ClearSelectedPoint();
		}
		/// <summary>
		/// 補正モードが有効か検査します。
		/// </summary>
		/// <returns>有効な場合は true、無効な場合は false</returns>
		public bool GetReviseMode()
		{
			// Reads the ReviseMode property, so the answer includes the Ctrl-key inversion in
			// force at the moment of the call.
			return ReviseMode;
		}
		#endregion

		#region イベントハンドラの定義

		/// <summary>
		/// 点指定イベントの割り込み処理
		/// </summary>
		/// <param name="tempItem"></param>
		/// <returns></returns>
		protected override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			// The command's answer is handed back to the base class unchanged.
			return this.Command.OnSelectingPoint(tempItem);
		}
		/// <summary>
		/// 点確定イベントの割り込み処理
		/// </summary>
		protected override void OnSelectChangedPoint()
		{
			this.Command.OnSelectChangedPoint();
		}
		/// <summary>
		/// 点移動イベントの割り込み処理
		/// </summary>
		/// <param name="tempItem"></param>
		protected override void OnMovePoint(SelectedPoint tempItem)
		{
			this.Command.OnMovePoint(tempItem);
		}
		/// <summary>
		/// 点離脱イベントの割り込み処理
		/// </summary>
		protected override void OnLeavePoint()
		{
			this.Command.OnLeavePoint();
		}
		/// <summary>
		/// モード変更の可、不可を返します
		/// </summary>
		/// <returns></returns>
		internal override bool IsEnableDrawingModeChange()
		{
			// Only the exact value Auto (0) allows the drawing mode to change. Any option bit such
			// as Free makes this false, even when neither Paper nor Model is set.
			return (this.selectMode == SelectModeFlags.Auto);
		}
		/// <summary>
		/// モード入力の場合に使用される入力モードを返します
		/// </summary>
		/// <returns></returns>
		internal override DrawingMode GetSelectDrawingMode()
		{
			// The mask keeps only the mode bits. Model | SnapTarget gives Model and returns
			// DrawingMode.Model. Paper | Model matches neither case and, like Auto, falls to the
			// command's current mode.
			switch (this.selectMode & (SelectModeFlags.Paper | SelectModeFlags.Model))
			{
				case SelectModeFlags.Paper:
					return DrawingMode.PaperMode;
				case SelectModeFlags.Model:
					return DrawingMode.Model;
				default:
					return this.Command.DrawingMode;
			}
		}
		#endregion
		#region DrawingPanel（描画コントロール）イベントの割り込み

		/// <summary>
		/// コマンド開始メッセージが送られてきます。
		/// </summary>
		internal override void Start()
		{
			//使用変数の初期化
			base.Start();
			//ＵＩ値の取得
			this.selectPointSettings.Load();

			((Document)this.Command.Document).ShowSelectPointPanel();
		}
		/// <summary>
		/// コマンド終了メッセージが送られます。
		/// </summary>
		internal override void End()
		{
			// Saving pairs with the Load in Start and runs after base.End has finished.
			base.End();

			//ＵＩ値の保存
			this.selectPointSettings.Save();
		}
		/// <summary>
		/// コマンドがアクティベイトしていることを通知します。
		/// </summary>
		internal override void Activated()
		{
			// Shows the select-point panel again after base.Activated, as Start does.
			base.Activated ();

			((Document)this.Command.Document).ShowSelectPointPanel();
		}
		/// <summary>
		/// 座標入力モードが変更されたときに送られます
		/// </summary>
		internal override void ModeChanged()
		{
			base.ModeChanged();
		}
		#endregion

		#region ユーザーインターフェースのサポート

		/// <summary>
		/// ボタン などのユーザーインターフェースから入力を受け取ります
		/// </summary>
		/// <param name="operation">入力操作名</param>
		/// <param name="value">入力値</param>
		internal override void Operation(string operation, string value)
		{
			if (operation == "Revise")
			{
				// Revise and Search each flip their stored flag, and value is ignored for both.
				bool ck = !this.selectPointSettings.Revise;
				this.selectPointSettings.SetRevise(ck);
			}
			else if (operation == "Search")
			{
				bool ck = !this.selectPointSettings.Search;
				this.selectPointSettings.SetSearch(ck);
			}
			else if (operation == "LengthPitch")
			{
				// The pitch is passed together with the mode that picks currently resolve to, so
				// in paper mode the same string sets the paper pitch and otherwise the model
				// pitch.
				double d = StringConvert.ToDouble(value);
				this.selectPointSettings.SetLengthPitch(this.GetSelectDrawingMode(), d);
			}
			else if (operation == "AnglePitch")
			{
				// Only the exact string X,Y sets the XY flag passed to SetAnglePitch. Any other
				// string clears it, and value is converted to a number in both cases.
				string aXY = "X,Y";
				double d = StringConvert.ToDouble(value);
				this.selectPointSettings.SetAnglePitch((value == aXY), d);
			}
			else if (operation == "LengthPitchList")
			{
				//入力なし
			}
			else if (operation == "AnglePitchList")
			{
				//入力なし
			}
			else
				base.Operation(operation, value);
		}
		/// <summary>
		/// ボタン などのユーザーインターフェースの状態を問い合わせます
		/// </summary>
		/// <param name="operation">入力操作名</param>
		/// <param name="status">Command Status</param>
		internal override void OperationStatus(string operation, CommandStatus status)
		{
			if (operation == "Revise")
			{
				status.Enabled = true;
				// Checked follows ReviseMode, so while Ctrl is held the toggle shows the opposite
				// of the stored setting.
				status.Checked = ReviseMode;
			}
			else if (operation == "Search")
			{
				status.Enabled = true;
				status.Checked = SnapMode;
			}
			else if (operation == "LengthPitch")
			{
				status.Enabled = true;
				// Shows the pitch for the mode that GetSelectDrawingMode resolves at the time of
				// the query.
				double d = this.selectPointSettings.GetLengthPitch(GetSelectDrawingMode());
				status.Value = d.ToString();
			}
			else if (operation == "AnglePitch")
			{
				status.Enabled = true;
				status.Value = this.selectPointSettings.AnglePitch;
			}
			else if (operation == "LengthPitchList")
			{
				status.Enabled = true;
				// Names the pitch list to offer: the paper list in paper mode and the model list
				// for every other mode.
				if (GetSelectDrawingMode() == DrawingMode.PaperMode)
					status.Value = "RevisePitchPaper";
				else
					status.Value = "RevisePitchModel";
			}
			else if (operation == "AnglePitchList")
			{
				status.Enabled = true;
				status.Value = "ReviseAngleXY";
			}
			else
				base.OperationStatus(operation, status);
		}

		#endregion

		#region プロパティの取得
#pragma warning disable 1591

		protected override bool SnapMode
		{
			get { return this.selectPointSettings.Search; }
		}
		protected override bool HoldViewportMode
		{
			get { return this.HoldMode; }
		}
		protected override bool ReviseMode
		{
			// Ctrl inverts the stored revise setting for as long as it is held. With Revise on and
			// Ctrl down, this reads false.
			get { return (Application.ModifierKeys.Ctrl ? (!this.selectPointSettings.Revise) : this.selectPointSettings.Revise); }
		}
		protected override bool HoldMode
		{
			// Shift alone decides hold mode, and HoldViewportMode returns this same value.
			get { return Application.ModifierKeys.Shift; }
		}
		protected override bool XYReviseMode
		{
			get { return (this.selectPointSettings.AnglePitchIsXY); }
		}
		protected override bool EnabledReviseBasePoint
		{
			// Set only by the SetBasePoint overloads that take a point.
			get { return this.reviseMode; }
		}
		protected override Point ReviseBasePoint
		{
			get { return this.basePoint; }
		}
		protected override Point ReviseBaseVector
		{
			get { return this.baseVector; }
		}
		protected override double ReviseAnglePitch
		{
			get { return this.selectPointSettings.AnglePitchValue; }
		}
		protected override double ReviseLengthPitch
		{
			// Resolved again on every read, so a change of drawing mode changes which stored pitch
			// is returned.
			get { return this.selectPointSettings.GetLengthPitch(GetSelectDrawingMode()); }
		}
		protected override bool EnabledReviseBaseAngle
		{
			get { return this.selectPointSettings.EnabledBaseAngle; }
		}
		protected override double ReviseBaseAngle
		{
			get { return this.selectPointSettings.BaseAngle; }
		}
#pragma warning restore 1591
		#endregion
	}
}
