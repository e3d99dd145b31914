/*
 * Runs an interactive wiring-management command. A dialog collects the wire settings, and when it
 * returns Retry the command switches to input in the drawing: picking start or end entities or
 * points, editing a wire's route step by step, or previewing routes. When that input is done the
 * dialog is reopened. Route editing works on editingVirtualWire, whose entries are addressed as
 * routes at odd indexes with separator entries at even indexes, and edits push a clone onto
 * backupEditingVirtualWires first so that Back and Cancel can roll them back. The action field
 * records the current input step, and the framework callbacks branch on it; trackers, rubber bands
 * and temporary preview entities show the route. A route lookup by layer and by container is built
 * on first use and serves the nearest-route and shortest-path queries.
 */
#region using 句

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using ElectricMainLineManagementInfo = ValleLia.Tools.ElectricMainLineManagementInfo;
using ElectricWireManagementInfos = ValleLia.Tools.ElectricWireManagementInfos;

#endregion

namespace ValleLia.Commands.Electric {
	/// <summary>
	/// 配線管理
	/// </summary>
	public partial class ElectricWireManagement : Command {
		#region コマンドアクション
		/// <summary>
		/// 配線管理 情報クラス
		/// </summary>
		private class RouteSearchItem {
			#region プロパティ

			/// <summary>
			/// The route entity this item stands for; LayerID, ContainerID and both keys below read
			/// from it, so it must be set before any of them is used. RouteLine is the line taken
			/// from the container node's movement when the lookup was built, and the nearest-route
			/// distance tests measure against it.
			/// </summary>
			public FacilityEntity Route;
			public Line RouteLine;
			public string Floor;
			public bool IsShaft;

			/// <summary>
			/// The key properties pair ExternalID with the layer or container ID, so items from the
			/// current drawing and from each external reference land in separate buckets even when
			/// their raw IDs coincide.
			/// </summary>
			public uint LayerID {
				get {
					var retv = this.Route.LayerID;
					GC.KeepAlive(this);
					return retv;
				}
			}

			public uint ContainerID {
				get {
					var retv = this.Route.ContainerID;
					GC.KeepAlive(this);
					return retv;
				}
			}

			public EntityKey LayerKey {
				get {
					var retv = new EntityKey(this.Route.ExternalID, this.Route.LayerID);
					GC.KeepAlive(this);
					return retv;
				}
			}

			public EntityKey ContainerKey {
				get {
					var retv = new EntityKey(this.Route.ExternalID, this.Route.ContainerID);
					GC.KeepAlive(this);
					return retv;
				}
			}
			
			#endregion
		}
		#endregion
		#region 全般メソッド
		/// <summary>
		/// OnInitialize メソッド
		///  コマンドの初期化
		/// </summary>
		/// <param name="cmd">コマンド配列</param>
		/// <param name="args">追加パラメータ配列</param>
		/// <param name="selectEntity">立上り時点で選択された図形を格納したオブジェクトの参照</param>
		/// <returns>実行するコマンド</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ValleLia.Tools.SelectEntity.Clear")]
		public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity) {

			// 立上り時点で選択済の図形が存在する場合はクリアしておく
			selectEntity.Clear();

			// 要素を選択の生成
			this.selectPoint = new SelectPoint();
			// Every picker is set to Join mode. selectPoint collects coordinates for start and end
			// points and for route segments, selectEntity picks a single start entity or route
			// elements, and selectMultiEntity picks the end entities; each input step swaps
			// SelectItem between these instances instead of creating new ones.
			this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Join;

			this.selectEntity = new SelectEntity();
			this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.Join;
			// selectEntity may pick from external references, but range and group picking are
			// turned off; selectMultiEntity below only enables external items and keeps its other
			// defaults.
			this.selectEntity.EnabledSelectExternal = true;
			this.selectEntity.EnabledSelectRange = false;
			this.selectEntity.EnabledSelectGroup = false;

			this.selectMultiEntity = new SelectEntity();
			this.selectMultiEntity.SelectMode = SelectEntity.SelectModeFlags.Join;
			this.selectMultiEntity.EnabledSelectExternal = true;

			// selectTracker becomes SelectItem for the remove and convert tracker actions, where
			// handles are chosen by click or by rectangle.
			this.selectTracker = new SelectTracker();

			// ラバーバンドの作成
			this.selectPointRubber = new RubberOfPrimitive();
			// Three rubber bands live for the whole command: point input, the connections of a
			// dragged route end, and the route drawing. They start hidden, and each Set method
			// makes its own band visible again.
			this.selectPointRubber.Visible = false;

			this.editPointRubber = new RubberOfPrimitive();
			this.editPointRubber.Visible = false;

			this.routesRubber = new RubberOfPrimitive();
			this.routesRubber.Visible = false;

			// ラバーバンドの追加
			AddRubberItem(this.selectPointRubber);
			AddRubberItem(this.editPointRubber);
			AddRubberItem(this.routesRubber);

			// 内部項目の初期化
			this.dialog = null;
			// Both dialogs and the route panel are created on demand; null here tells ShowDialog,
			// ShowRouteDialog and StartSelectRouteMode to build them on first use.
			this.routeDialog = null;
			this.panel = null;

			// 追加パラメータの取得
			this.startupMode = args.Length >= 2 ? StringConvert.ToEnum<ElectricWireManagementStartupMode>(args[1]) : ElectricWireManagementStartupMode.Default;
			// args[1], when present, picks the startup mode that ShowDialog uses to open the
			// dialog in main-line or wire mode; with fewer than two arguments the default is kept.
			// The action starts as None, so OnCancel and OnBack treat the command as idle until
			// the dialog requests input.
			this.action = ElectricWireManagementAction.None;

			// The backup stack and the edited wire stay empty until route selection mode begins. A
			// non-null editingVirtualWire is the test IsSelectRouteMode uses, and an
			// editingRouteIndex of -1 means no wire entry is targeted.
			this.backupEditingVirtualWires = new Stack<IEditableVirtualElectricWire>();
			this.editingVirtualWire = null;
			this.editingRouteIndex = -1;
			this.editingFromRouteDialog = false;

			this.isRightAngleRouting = false;

			return true;
		}

		/// <summary>
		/// OnStart メソッド
		///  コマンド開始処理
		/// </summary>
		public override void OnStart() {

			// ダイアログ（モードレス）表示
			this.ShowDialog();
		}
			
		/// <summary>
		/// OnEnd メソッド
		///  コマンド終了処理
		/// </summary>
		public override void OnEnd() {

			// 各種モードの終了
			this.EndPreviewMode();
			// Preview is ended first because EndPreviewMode only undoes the preview entities while
			// action is still PreviewRoute; clearing the action before it would leave those
			// entities in the drawing.
			this.EndSelectRouteMode();

			// 要求・指示・選択のクリア
			this.ClearCommandAction();
			// The action and the picks are cleared after the modes end, so no picker stays active
			// as SelectItem.
			this.ClearSelectItems();

			// ラバーバンドのクリア
			this.ClearSelectPointRubber();
			// All three bands are emptied and hidden; ClearRoutesRubber also drops the dummy
			// selection highlights shown for element routes.
			this.ClearEditPointRubber();
			this.ClearRoutesRubber();
		}
		/// <summary>
		/// OnCancel メソッド
		/// コマンドの終了
		/// </summary>
		/// <returns>譲るかどうかを表す値。true = 譲る、false = 譲らない</returns>
		public override Boolean OnCancel() {

			// ルート編集ダイアログから呼び出されている場合
			if (this.editingFromRouteDialog) {
				// ルート編集ダイアログを表示し、キャンセル
				this.ShowRouteDialog();
				// Escape during a pick that the route edit dialog requested goes back to that
				// dialog. Returning false keeps the cancel here rather than yielding it, so the
				// command stays alive.
				return false;
			}

			// 要求・指示が存在する場合
			if (this.action != ElectricWireManagementAction.None) {
				// ルート選択をキャンセルして、要求・指示をクリア後、ダイアログを表示
				this.CancelSelectRoute();
				// With an input step active, Escape discards every route edit made since route
				// selection began (CancelSelectRoute pops the backup stack down to its oldest
				// entry) and returns to the main dialog.
				this.ShowDialog();
				return false;
			}

			// Only when no step is active is the cancel yielded.
			return true;
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		public override void OnBackStatus(CommandStatus status) {

			// 操作が可能
			status.Enabled = true;
			// Back is always offered; OnBack decides what it does from the current action.
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Back restarts the current route step, leaves preview, or undoes the last route edit. For
		/// the add and edit actions listed first it only restarts selection, which drops the
		/// current picks without changing the wire.
		/// </summary>
		public override void OnBack() {
			switch (this.action) {
				case ElectricWireManagementAction.AddRouteEntity:
				case ElectricWireManagementAction.AddRoutePoint:
				case ElectricWireManagementAction.EditRouteEntity:
				case ElectricWireManagementAction.EditRoutePoint:
				case ElectricWireManagementAction.EditRouteStartPoint:
				case ElectricWireManagementAction.EditRouteEndPoint:
				case ElectricWireManagementAction.SwapRouteSecondTracker:
					// ルート選択を開始
					this.StartSelectRouteAction();
					break;

				// A preview started from route selection mode goes back to route selection.
				// Preview is switched off first because StartSelectRouteAction would otherwise
				// start preview again from the panel setting.
				case ElectricWireManagementAction.PreviewRoute:

					// ルート選択モードの場合
					if (this.IsSelectRouteMode()) {
						// ルートのプレビュー表示をオフにして、ルート選択を開始
						this.SwitchPreviewRoutesOff();
						this.StartSelectRouteAction();
						break;
					}

					// ダイアログを表示
					this.ShowDialog();
					break;
				// Any other action, the tracker steps included, undoes one step.
				// RestoreSelectRoute pops only the newest backup, and SwitchAddModeIfEmptyRoutes
				// moves the panel to an add mode if that left no valid route. Without a backup,
				// Back returns to the dialog.
				default:

					// 元の既配線状態に復帰できる状態の場合
					if (this.IsRestorableSelectRoute()) {
						// 元の既配線状態に復帰して、ルート選択を開始
						this.RestoreSelectRoute();
						this.SwitchAddModeIfEmptyRoutes();
						this.StartSelectRouteAction();
						break;}

					// ダイアログを表示
					this.ShowDialog();
					break;
			}
		}

		/// <summary>
		/// Tells the framework whether Enter may confirm the current step; OnEnter is written
		/// against these same conditions.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status) {
			switch (this.action) {
				case ElectricWireManagementAction.SelectEntities:
					status.Enabled = this.selectMultiEntity.TotalCount >= 1 ? true : false;
					break;
				case ElectricWireManagementAction.AddRouteEntity:
				case ElectricWireManagementAction.EditRouteEntity:
					status.Enabled = this.selectEntity.TotalCount >= 1 ? true : false;
					break;
				case ElectricWireManagementAction.AddRouteEntityWithTracker:
					status.Enabled = true;
					break;
				case ElectricWireManagementAction.AddRoutePoint:
				case ElectricWireManagementAction.EditRoutePoint:
					status.Enabled = this.selectPoint.Count >= 2 ? true : false;
					break;
				case ElectricWireManagementAction.AddRoutePointWithTracker:
					// For point input with handles, Enter with no points commits the wire and
					// returns to the dialog, and Enter with two or more points adds the segments.
					// A single point is refused because one point forms no segment.
					status.Enabled = this.selectPoint.Count == 0 || this.selectPoint.Count >= 2 ? true : false;
					break;
				case ElectricWireManagementAction.SelectPoint:
				case ElectricWireManagementAction.SelectEntity:
				case ElectricWireManagementAction.EditRouteStartPoint:
				case ElectricWireManagementAction.EditRouteEndPoint:
				// These steps finish by picking, not by Enter.
				case ElectricWireManagementAction.SwapRouteSecondTracker:
					// Enter による確定はできない
					status.Enabled = false;
					break;
				default:
					status.Enabled = true;
					break;
			}
			GC.KeepAlive(this);
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		public override void OnEnter() {

			// 要求・指示の種類毎に分岐
			switch (this.action) {
				// The end entities go to the dialog in selection order, because GetEntities sorts
				// by SelectNo, and then the dialog is reopened.
				case ElectricWireManagementAction.SelectEntities:

					// 電線種別の終点要素にダイアログで通知
					this.dialog.SetSelectedEntities(this.GetEntities(this.selectMultiEntity));

					// ダイアログを表示
					this.ShowDialog();
					break;
				// Enter with nothing picked means the user has finished adding, so the wire is
				// committed to the dialog and the dialog is shown again. With elements picked, a
				// backup is pushed before AddRouteEntity so that Back can undo this insertion.
				case ElectricWireManagementAction.AddRouteEntity:
				case ElectricWireManagementAction.AddRouteEntityWithTracker:
					// 要素が選択された場合
					if (this.selectEntity.TotalCount >= 1) {

						// 編集中のインデックスの前後の座標から、選択した要素をルート経路上の順序に整列
						List<FacilityEntity> addEntities;
						Point addRoutePoint = new Point();
						// Elements are chained along the path before they are inserted. If a point
						// before the insertion index exists, the chain is grown from it.
						// Otherwise, if a following point exists, the chain is grown from that
						// point and then reversed so that it ends beside it. With neither point,
						// sorting starts from the first group's base point.
						if (this.TryGetPrevPoint(this.editingRouteIndex, ref addRoutePoint)) {
							addEntities = this.GetSortedEntities(this.selectEntity, addRoutePoint, false);
						} else if (this.TryGetNextPoint(this.editingRouteIndex, ref addRoutePoint)) {
							addEntities = this.GetSortedEntities(this.selectEntity, addRoutePoint, true);
						} else {
							addEntities = this.GetSortedEntities(this.selectEntity);
						}

						// ルート選択のバックアップを作成
						this.BackupSelectRoute();

						// 編集中のインデックスにルートを追加
						this.AddRouteEntity(this.editingRouteIndex, addEntities);

						// ルート選択を開始
						this.StartSelectRouteAction();

					// 要素が選択されていない場合
					} else {

						// ルート選択を確定して、ダイアログを表示
						this.CommitSelectRoute();
						this.ShowDialog();
					}
					break;
				// Two points are needed because segments are built from consecutive picks; with
				// fewer, Enter means finish and commit.
				case ElectricWireManagementAction.AddRoutePoint:
				case ElectricWireManagementAction.AddRoutePointWithTracker:

					// 2 点以上の座標が入力された場合
					if (this.selectPoint.Count >= 2) {

						// ルート選択のバックアップを作成
						this.BackupSelectRoute();

						// 編集中のインデックスにルートを追加
						this.AddRoutePoint(this.editingRouteIndex, this.GetPoints(this.selectPoint, null));

						// ルート選択を開始
						this.StartSelectRouteAction();

					// 座標が入力されていない場合
					} else {

						// ルート選択を確定して、ダイアログを表示
						this.CommitSelectRoute();
						this.ShowDialog();
					}
					break;
				// An edit replaces the entry at editingRouteIndex with the first sorted element
				// and inserts the rest after it, using the same ordering rules as adding. There is
				// no empty check here because OnEnterStatus only enables Enter for this action
				// when at least one element is picked.
				case ElectricWireManagementAction.EditRouteEntity:

					// 編集中インデックスの前後の座標から、選択した要素をルート経路上の順序に整列
					Point editRoutePoint = new Point();
					List<FacilityEntity> editEntities;
					if (this.TryGetPrevPoint(this.editingRouteIndex, ref editRoutePoint)) {
						editEntities = this.GetSortedEntities(this.selectEntity, editRoutePoint, false);
					} else if (this.TryGetNextPoint(this.editingRouteIndex, ref editRoutePoint)) {
						editEntities = this.GetSortedEntities(this.selectEntity, editRoutePoint, true);
					} else {
						editEntities = this.GetSortedEntities(this.selectEntity);
					}

					// ルート選択のバックアップを作成
					this.BackupSelectRoute();

					// 編集中のインデックスのルートを編集
					this.EditRouteEntity(this.editingRouteIndex, editEntities);

					// ルート選択を開始
					this.StartSelectRouteAction();
					break;
				// The picked points replace the route at the edited index; EditRoutePoint ignores
				// fewer than two points, and OnEnterStatus already requires two.
				case ElectricWireManagementAction.EditRoutePoint:

					// ルート選択のバックアップを作成
					this.BackupSelectRoute();
					int editRoutePointIndex = this.editingRouteIndex;

					// 編集中のインデックスのルートを編集
					this.EditRoutePoint(editRoutePointIndex, this.GetPoints(this.selectPoint, null));

					// ルート選択を開始
					this.StartSelectRouteAction();
					break;
				// For tracker steps and the idle state, Enter commits the edited wire to the
				// dialog and reopens it.
				default:

					// ルート選択を確定して、ダイアログを表示
					this.CommitSelectRoute();
					this.ShowDialog();
					break;
			}
		}
		#endregion
		#region ユーザーコントロール
		/// <summary>
		/// OnShownContextForm メソッド
		///  コンテキストフォームの表示が完了するときに呼び出されるメソッド。
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm) {

			// ルート編集ダイアログから呼び出されていない場合
			if (!this.editingFromRouteDialog) {
				// コンテキストフォームのパネルにルート選択パネルを設定する
				switch (this.action) {
					// When the framework shows its context form during route work, a second
					// selection panel is placed on it. It starts with the main panel's mode, and
					// its events copy mode and preview changes back onto this.panel. this.panel
					// exists here because these actions are only set in route selection mode.
					// Picks requested by the route edit dialog get no context panel.
					case ElectricWireManagementAction.AddRouteEntity:
					case ElectricWireManagementAction.AddRouteEntityWithTracker:
					case ElectricWireManagementAction.AddRoutePoint:
					case ElectricWireManagementAction.AddRoutePointWithTracker:
					case ElectricWireManagementAction.EditRouteTracker:
					case ElectricWireManagementAction.EditRouteEntity:
					case ElectricWireManagementAction.EditRoutePoint:
					case ElectricWireManagementAction.EditRouteStartPoint:
					case ElectricWireManagementAction.EditRouteEndPoint:
					case ElectricWireManagementAction.RemoveRouteTracker:
					case ElectricWireManagementAction.SwapRouteFirstTracker:
					case ElectricWireManagementAction.SwapRouteSecondTracker:
					case ElectricWireManagementAction.ConvertRouteTracker:
						// ルート選択パネル作成
						var panel = new ElectricWireManagementSelectRoutePanel();

						// コンテキストフォームのレイアウトに応じて、ルート選択パネルのレイアウトを設定
						panel.InitContextLayout();

						// 現在のモードを設定
						panel.Mode = this.panel.Mode;

						// モードが変更された場合のイベントハンドラ設定
						// ルートのプレビューの値が変更された場合のイベントハンドラ設定
						// ルート表示ボタンが押下された場合のイベントハンドラ設定
						// 戻るボタンが押下された場合のイベントハンドラ設定
						panel.ModeChanged += this.SelectRouteModeContextChanged;
						panel.PreviewRoutesChanged += this.PreviewRoutesChangedContextChanged;
						panel.ShowRoutesButtonClicked += this.ShowRoutesButtonClicked;
						panel.ReturnButtonClicked += this.ReturnButtonClicked;

						// コンテキストフォームにルート選択パネルを設定
						contextForm.Panel = panel;
						break;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion
		#region 入力時の処理
		/// <summary>
		/// OnMovePoint メソッド
		///  座標位置にマウスカーソルを移動したときに呼び出されるメソッド
		/// </summary>
		/// <param name="tempItem">座標位置を一時的に取得した SelectedPoint</param>
		public override void OnMovePoint(SelectedPoint tempItem) {

			// 要求・指示の種類毎に分岐
			switch (this.action) {
				// Point input draws the polyline from the picked points through the cursor,
				// including route-following detours from GetPoints; before the first pick nothing
				// is drawn.
				case ElectricWireManagementAction.AddRoutePoint:
				case ElectricWireManagementAction.AddRoutePointWithTracker:

					// 少なくとも 1 個以上のポイントが選択された場合
					if (this.selectPoint.Count >= 1) {

						// 現在までに入力された点列とテンポラリ要素から計算される点列をラバーバンド表示する
						this.SetSelectPointRubber(this.GetPoints(this.selectPoint, tempItem));

					// 座標が入力されていない場合
					} else {

						// ラバーバンド表示をクリアする
						this.ClearSelectPointRubber();
					}
					break;
				case ElectricWireManagementAction.EditRouteStartPoint:
				// While a route end is being moved, lines run from the cursor to the far ends of
				// the edited route, and of its neighbours at index ± 2, that shared the original
				// point. The base point is that original end, stored by SetBasePoint when the edit
				// step started.
				case ElectricWireManagementAction.EditRouteEndPoint: {
					// 基点の座標を取得
					Point basePoint = this.selectPoint.GetBasePoint();

					// テンポラリ要素による編集ポイントとそれ以外のポイントをラバーバンドに表示の設定
					this.SetEditPointRubber(tempItem.Point, this.GetEditOtherPoints(this.editingRouteIndex, basePoint));
				}
				break;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// OnLeavePoint メソッド
		///  座標位置からマウスカーソルが離れたときに呼び出されるメソッド
		/// </summary>
		public override void OnLeavePoint() {

			// 要求・指示の種類毎に分岐
			switch (this.action) {
				// When the cursor leaves, the band keeps only the confirmed picks; with fewer than
				// two there is no segment to show.
				case ElectricWireManagementAction.AddRoutePoint:
				case ElectricWireManagementAction.AddRoutePointWithTracker:

					// 2 点以上の座標が入力された場合
					if (this.selectPoint.Count >= 2) {

						// 現在までに入力された点列から計算される点列をラバーバンド表示する
						this.SetSelectPointRubber(this.GetPoints(this.selectPoint, null));

					// それ以外の場合
					} else {

						// ラバーバンド表示をクリアする
						this.ClearSelectPointRubber();
					}
					break;
				case ElectricWireManagementAction.EditRouteStartPoint:
				case ElectricWireManagementAction.EditRouteEndPoint:

					// テンポラリ要素による編集ポイントとそれ以外のポイントをラバーバンド表示をクリア
					this.ClearEditPointRubber();
					break;
			}
		}

		/// <summary>
		/// OnSelectChangedPoint メソッド
		///  座標位置を確定する毎に呼び出されるメソッド
		/// </summary>
		public override void OnSelectChangedPoint() {
			// 要求・指示の種類毎に分岐
			switch (this.action) {
				// The first picked point goes to the dialog together with whether it snapped onto
				// an electric route element. The dialog is then reopened at once, so this step
				// takes exactly one point.
				case ElectricWireManagementAction.SelectPoint:

					// 座標が入力された場合
					if (this.selectPoint.Count >= 1) {
						// 指定点を設定（始点／終点要素にダイアログで通知する）
						DbEntity entity = this.selectPoint[0].SearchEntity;
						this.dialog.SetSelectedPoint(this.selectPoint[0].Point, IsElectricRoute(entity));

						// ダイアログを表示
						this.ShowDialog();
					}
					break;
				// Point route input only redraws here; the segments are added on Enter.
				case ElectricWireManagementAction.AddRoutePoint:
				case ElectricWireManagementAction.AddRoutePointWithTracker:
				case ElectricWireManagementAction.EditRoutePoint: {

					// 2 点以上の座標が入力された場合
					if (this.selectPoint.Count >= 2) {

						// 入力された点列から計算される点列をラバーバンド表示する
						PointArray points = this.GetPoints(this.selectPoint, null);
						this.SetSelectPointRubber(points);
					}
				}
				break;
				// Picking the destination finishes a start-point edit at once. One backup is
				// pushed, the start and any neighbour ends at the old position move, and route
				// selection restarts in the current panel mode.
				case ElectricWireManagementAction.EditRouteStartPoint: {

					// ルート選択のバックアップを作成
					this.BackupSelectRoute();
					// 入力された座標でルートの始点を編集
					Point editStartPoint = this.selectPoint[0].Point;
					this.EditRouteStartPoint(this.editingRouteIndex, editStartPoint);

					this.StartSelectRouteAction();
				}
				break;
				case ElectricWireManagementAction.EditRouteEndPoint:

					// ルート選択のバックアップを作成
					this.BackupSelectRoute();
					// 入力された座標でルートの終点を編集
					Point editEndPoint = this.selectPoint[0].Point;
					this.EditRouteEndPoint(this.editingRouteIndex, editEndPoint);

					this.StartSelectRouteAction();
					break;
			}
		}

		/// <summary>
		/// OnSelectingEntity メソッド
		///  図形を選択する際に呼び出されるメソッド
		/// </summary>
		/// <param name="entity">DbEntity</param>
		/// <returns>選択可能かを表す値。true = 選択可能、false = 選択不可</returns>
		public override Boolean OnSelectingEntity(DbEntity entity) {

			// 要求・指示の種類毎に分岐
			switch (this.action) {
				// Filters what may be picked. Start and end entities must be equipment or wire
				// symbols other than machine foundations, and route steps accept only electric
				// route facility entities. Outside these actions nothing can be picked.
				case ElectricWireManagementAction.SelectEntity:
				case ElectricWireManagementAction.SelectEntities:

					// 配線の始点／終点となる機器などの図形が選択された場合はtrue、そうでない場合はfalseを返す
					return IsElectricEdgeEntity(entity);
				case ElectricWireManagementAction.AddRouteEntity:
				case ElectricWireManagementAction.AddRouteEntityWithTracker:
				case ElectricWireManagementAction.EditRouteEntity:

					// 配線管理の経路要素であるかを返す
					return IsElectricRoute(entity);
			}
			return false;
		}

		/// <summary>
		/// OnSelectChangedEntity メソッド
		///  図形の選択が変更されたときに呼び出されるメソッド
		/// </summary>
		public override void OnSelectChangedEntity() {
			// 要求・指示の種類毎に分岐
			switch (this.action) {
				// A start entity from the current drawing takes precedence over one from an
				// external reference. The dialog is reopened even when nothing was picked, in
				// which case it receives no entity.
				case ElectricWireManagementAction.SelectEntity:

					// 選択した図形がある場合
					if (this.selectEntity.Count >= 1) {
						DbEntity entity = this.selectEntity.Items[0].Entity;
						this.dialog.SetSelectedEntity(entity as FacilityEntity);

					// 外部参照の図形がある場合
					} else if (this.selectEntity.ExternalCount >= 1) {
						DbEntity entity = this.selectEntity.ExternalItems[0].Entity;
						this.dialog.SetSelectedEntity(entity as FacilityEntity);
					}

					// ダイアログを表示
					this.ShowDialog();
					break;
			}
		}
		#endregion

		#region トラッカー入力時の処理
		/// <summary>
		/// OnSelectTracker メソッド
		/// トラッカーが選択された際に呼び出されるメソッド
		/// </summary>
		/// <param name="item">選択されたトラッカーを取得した SelectedTracker</param>
		public override void OnSelectTracker(SelectedTracker item) {
			// 要求・指示の種類毎に分岐
			switch (this.action) {
				// A rectangle can hit several delete handles at once, and handle names are wire
				// indexes. Sorting them and deleting from the largest keeps the smaller indexes
				// valid, because each RemoveRoute takes out two entries. Example: with handles 1
				// and 5, entries 6 and 5 go first and index 1 still points at the same route. One
				// backup covers the whole batch.
				case ElectricWireManagementAction.RemoveRouteTracker:

					// トラッカーの名前からインデックス配列にする
					int[] indexes = new int[item.Count];
					for (int i = 0; i < indexes.Length; i++) {
						int name = StringConvert.ToInt32(item[i].Name);
						indexes[i] = name;
					}

					// インデックス配列のソート
					Array.Sort(indexes);

					// ルート選択のバックアップを作成
					this.BackupSelectRoute();

					// インデックスの大きい方から 1 ルートずつ削除
					for (int i = indexes.Length - 1; i >= 0; i--) {
						this.RemoveRoute(indexes[i]);
					}

					// ルート選択が空の場合は、追加モードに切り替える
					this.SwitchAddModeIfEmptyRoutes();

					// ルート選択を開始
					this.StartSelectRouteAction();
					break;
				// Conversion does not change the number of entries, so the handles can be
				// processed in any order, and one backup lets a single Back undo the whole batch.
				case ElectricWireManagementAction.ConvertRouteTracker:

					// ルート選択のバックアップを作成
					this.BackupSelectRoute();

					// トラッカーからインデックスを取得して 1 ルートずつ形式変更
					for (int i = 0; i < item.Count; i++) {
						int index = StringConvert.ToInt32(item[i].Name);
						this.ConvertRoute(index);
					}

					// ルート選択を開始
					this.StartSelectRouteAction();
					break;
			}
		}
		#endregion

		#region 入力後の処理
		/// <summary>
		/// OnCurrentViewportChanged メソッド
		///  ビューポートを切替えた際に呼び出されるメソッド
		/// </summary>
		public override void OnCurrentViewportChanged() {

			// ルート選択のトラッカー更新
			this.UpdateSelectRouteTrackers();
		}
		#endregion

		#region ダイアログ（モードレス）
		/// <summary>
		/// ダイアログ（モードレス）の表示
		/// </summary>
		private void ShowDialog() {

			// ルートプレビュー表示のモードがあれば終了する
			this.EndPreviewMode();

			// ルート選択のモードがあれば終了する
			this.EndSelectRouteMode();

			// 要求・指示を指示なしにして、現在の選択状態のクリアする
			this.ClearCommandAction();
			// Every return to the dialog first ends preview and route mode, drops the action and
			// all picks, and hides all bands, so no drawing input stays active while the dialog is
			// up. Ending route mode cancels uncommitted route edits, so callers that want to keep
			// them call CommitSelectRoute before coming here.
			this.ClearSelectItems();

			// ラバーバンドの表示をクリアする
			this.ClearSelectPointRubber();
			this.ClearEditPointRubber();
			this.ClearRoutesRubber();

			// ダイアログが表示されていない場合
			ElectricWireManagementDialog dialog;
			// The dialog is created once and kept in this.dialog, so its state survives each round
			// trip to the drawing. On creation, the circuit type setting is built from the
			// ExtendedDecoration value list and loaded from the document settings under the given
			// key prefix, and every list the dialog needs is filled.
			if (this.dialog == null) {

				// 電線の種別管理の描画種別一覧を、文書の描画種別一覧から作成
				ValueList valueList = Application.ValueLists["ExtendedDecoration"];
				ElectricCircuitTypeSetting circuitTypeSetting = new ElectricCircuitTypeSetting(valueList);

				// 電線の種別管理を読み込む
				String settingStr = "ElectricCircuitTypeSetting.";
				circuitTypeSetting.Load(this.DocumentSettings, settingStr);

				// ダイアログのインスタンスを作成
				dialog = new ElectricWireManagementDialog(this);
				this.dialog = dialog;

				// 配線管理ダイアログの初期化
				// 電線の種別管理
				// 階高設定
				// 符号設定
				// 区画設定
				// 電気盤Type設定
				// 電気盤管理情報
				// 幹線管理情報
				// 配線管理情報群
				// 色一覧
				// 線種一覧
				// 線幅一覧
				// 使われている画層の名前一覧
				// 画層グループの名前一覧
				// 電線用途管理一覧
				// 部品詳細の対応表
				// 画層一覧
				// 電気盤一覧
				dialog.CircuitTypeSetting = circuitTypeSetting;
				dialog.FloorHeightSetting = this.FloorHeightSetting;
				dialog.ArticleMarkSetting = this.ArticleMarkSetting;
				dialog.ConstructDivisionSetting = this.ConstructDivisionSetting;
				dialog.BoardTypeSetting = this.ElectricBoardTypeSetting;
				dialog.BoardManagementInfo = this.ElectricBoardManagementInfo;
				dialog.MainLineManagementInfo = this.GetElectricMainLineManagementInfo();
				dialog.WireManagementInfos = this.GetElectricWireManagementInfos();
				dialog.Colors = this.Colors;
				dialog.Patterns = this.Patterns;
				dialog.Widths = this.Widths;
				dialog.UsedLayerNames = this.Layers.GetLayerNames();
				dialog.LayerGroupNames = this.GetLayerGroups().GetGroupNameList();
				dialog.Purposes = this.GetElWirePurposes();
				dialog.PartsSubSetDictionary = this.GetPartsSubSetDictionary();
				dialog.ElWireLayers = this.GetElWireLayers();
				dialog.ElBoards = this.GetElBoards();

				// 追加パラメータに応じて動作
				switch (this.startupMode) {
					// The startup mode only sets the dialog's initial mode at creation; reopening
					// reuses the existing dialog as it is.
					case ElectricWireManagementStartupMode.MainLine:
						dialog.MainLineMode = true;
						break;
					case ElectricWireManagementStartupMode.Wire:
						dialog.WireMode = true;
						break;
					default:
						break;
				}

			// ダイアログが表示されている場合
			} else {
				dialog = this.dialog;
			}

			// ダイアログを表示
			DialogResult result = Application.ModalDialog.Show(dialog, "Cmd.Electric.ElectricWireManagementDialog", true);

			// ダイアログで図面から指示する操作が選択された場合
			if (result == DialogResult.Retry) {

				// ダイアログのユーザーアクション毎に分岐
				switch (dialog.CurrentAction) {
					// Retry means the dialog asked for input in the drawing. Each case sets the
					// picker, the prompt and the action that the input callbacks branch on, and
					// those callbacks reopen the dialog when the input is done. Both start-entity
					// requests use the same single-entity action.
					case ElectricWireManagementDialogAction.SelectingAddRouteEntity:

						// 始点要素の指示を開始
						this.SelectItem = this.selectEntity;
						this.OperationMessage = "Select an element such as a board to be the start point.";
						this.action = ElectricWireManagementAction.SelectEntity;
						break;
					case ElectricWireManagementDialogAction.SelectingEditRouteEntity:

						// 始点要素の指示を開始
						this.SelectItem = this.selectEntity;
						this.OperationMessage = "Select an element such as a board to be the start point.";
						this.action = ElectricWireManagementAction.SelectEntity;
						break;
					case ElectricWireManagementDialogAction.SelectingEndEntities:

						// 終点要素の指示を開始
						this.SelectItem = this.selectMultiEntity;
						this.OperationMessage = "Choose element which be end point like board or equipment.";
						this.action = ElectricWireManagementAction.SelectEntities;
						break;
					case ElectricWireManagementDialogAction.SelectingStartPoint:

						// 始点座標の指示を開始
						this.SelectItem = this.selectPoint;
						this.OperationMessage = "Specify the coordinates of the start point.";
						this.action = ElectricWireManagementAction.SelectPoint;
						break;
					case ElectricWireManagementDialogAction.SelectingEndPoint:

						// 終点座標の指示を開始
						this.SelectItem = this.selectPoint;
						this.OperationMessage = "Specify the coordinates of the end point.";
						this.action = ElectricWireManagementAction.SelectPoint;
						break;
					case ElectricWireManagementDialogAction.SelectRouteEntityAndPoint:

						// ルートの選択を開始
						this.StartSelectRouteMode();
						break;
					case ElectricWireManagementDialogAction.PreviewCircuitDivision:

						// ルートのプレビュー表示を開始
						this.StartPreviewMode();
						break;
					// Any other Retry request cancels pending entity updates and ends the command.
					default:

						// アクティブなコマンドのキャンセルを行って、終了
						this.CancelUpdateEntities();
						this.CommandEnd();
						break;
				}
			} else {
				// ダイアログで OK が押下された場合
				if (result == DialogResult.OK) {

					// ダイアログの下書画層をデザインに反映する
					dialog.CommitDraftLayers(this.GetLayerID);

					// 幹線管理情報／配線管理情報を反映する
					this.UpdateElectricMainLineManagementInfo(dialog.MainLineManagementInfo);
					this.UpdateElectricWireManagementInfos(dialog.WireManagementInfos);

					// ダイアログの変更をコマンドに反映
					this.FlushUpdateEntities();

				// ダイアログで キャンセル が押下された場合
				} else {
					// アクティブなコマンドのキャンセルを行う
					this.CancelUpdateEntities();
				}
				// OK writes the draft layers, the main-line info and the wire infos into the
				// drawing and then flushes; any other result cancels the pending updates. Both
				// paths end the command, and the board management command is started afterwards if
				// the dialog asked for it.
				this.CommandEnd();

				// ダイアログで 盤管理 が選択された場合はコマンドを起動する
				if (dialog.CurrentAction == ElectricWireManagementDialogAction.LaunchBoardManagement) {
					String cmd = "Cmd.Electric.BoardManagement";
					Application.MainForm.OnCommand(cmd);
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
		#region ルート編集ダイアログ
		/// <summary>
		/// ルート編集ダイアログの表示
		/// </summary>
		private void ShowRouteDialog() {

			// ルートプレビュー表示のモードがあれば終了する
			this.EndPreviewMode();

			// ルート選択のアクションがあれば終了する
			this.EndSelectRouteAction();

			// ルート編集ダイアログが表示されていない場合
			ElectricWireManagementRouteDialog routeDialog;
			// The route edit dialog is also created once. A backup is pushed only when it is
			// opened fresh, not when it is shown again after a pick it requested, so closing it
			// without changes can restore the state from before it opened.
			if (this.routeDialog == null) {

				// ルート編集ダイアログのインスタンスを作成
				routeDialog = new ElectricWireManagementRouteDialog(this);
				this.routeDialog = routeDialog;
				routeDialog.ConstructDivisionSetting = this.ConstructDivisionSetting;

			// ルート編集ダイアログが表示されている場合
			} else {
				routeDialog = this.routeDialog;
			}

			// ダイアログから呼び出されていない場合
			if (!this.editingFromRouteDialog) {
				// ルート選択のバックアップを作成
				this.BackupSelectRoute();
			}
			// The flag is cleared before the dialog is shown, and it is set again below only for
			// the four pick requests, so other outcomes behave as normal route selection.
			this.editingFromRouteDialog = false;

			// ルート選択のパネルを表示する
			this.ShowSelectRoutePanel();

			// ルート編集ダイアログに編集中のルート経路を設定
			routeDialog.VirtualWire = this.editingVirtualWire;

			// ダイアログを表示
			DialogResult result = Application.ModalDialog.Show(routeDialog, "Cmd.Electric.ElectricWireManagementRouteDialog", true);

			// 編集中のルート経路を取得
			this.editingVirtualWire = routeDialog.VirtualWire;

			// ルート編集ダイアログで図面から指示する操作が選択された場合
			if (result == DialogResult.Retry) {

				// ルート編集ダイアログのユーザーアクション毎に分岐
				switch (routeDialog.CurrentAction) {
					// For each pick request the flag is set before the step starts. While it is
					// set, BackupSelectRoute and RestoreSelectRoute do nothing, and
					// StartSelectRouteAction returns to this dialog instead of resuming the panel
					// mode. The panel is hidden during the pick, and ShowSelectRoutePanel shows it
					// again on return.
					case ElectricWireManagementDialogAction.SelectingAddRouteEntity:

						// ルート編集ダイアログから呼び出されるフラグをオンにして、ルート選択のパネルを一時的に非表示
						// ルート要素を追加コマンドのアクション開始
						this.editingFromRouteDialog = true;
						this.HideSelectRoutePanel();
						this.StartAddRouteEntityAction(routeDialog.SelectedIndex, false);
						break;
					case ElectricWireManagementDialogAction.SelectingEditRouteEntity:

						// ルート編集ダイアログから呼び出されるフラグをオンにして、ルート選択のパネルを一時的に非表示
						// ルート要素を編集コマンドのアクション開始
						this.editingFromRouteDialog = true;
						this.HideSelectRoutePanel();
						this.StartEditRouteEntityAction(routeDialog.SelectedIndex);
						break;
					case ElectricWireManagementDialogAction.SelectingAddRoutePoint:

						// ルート編集ダイアログから呼び出されるフラグをオンにして、ルート選択のパネルを一時的に非表示
						// ルート座標を追加コマンドのアクション開始
						this.editingFromRouteDialog = true;
						this.HideSelectRoutePanel();
						this.StartAddRoutePointAction(routeDialog.SelectedIndex, false);
						break;
					case ElectricWireManagementDialogAction.SelectingEditRoutePoint:

						// ルート編集ダイアログから呼び出されるフラグをオンにして、ルート選択のパネルを一時的に非表示
						// ルート座標を編集コマンドのアクション開始
						this.editingFromRouteDialog = true;
						this.HideSelectRoutePanel();
						this.StartEditRoutePointAction(routeDialog.SelectedIndex);
						break;
					// Any other Retry request resumes route selection. For other results, a
					// changed wire is kept; an unchanged one pops the backup pushed when the
					// dialog opened, so a visit that changed nothing leaves no entry on the stack.
					default:

						// ルート選択を開始
						this.StartSelectRouteAction();
						break;
				}
			// それ以外の場合
			} else {

				// ルートがダーティの場合
				if (this.IsDirtySelectRoute()) {
					// ルート選択が空の場合は、追加モードに切り替える
					this.SwitchAddModeIfEmptyRoutes();
				} else {
					// ダーティでない場合は、バックアップから復元
					this.RestoreSelectRoute();
				}

				// ルート選択を開始
				this.StartSelectRouteAction();
			}
		}
		#endregion
		#region 配線管理
		#region 設定

		/// <summary>
		/// 配線管理の経路要素かを判定する
		/// </summary>
		/// <param name="entity">DbEntity</param>
		/// <returns>配線管理の要素かどうかを表す値。true = 配線管理の要素、false = 配線管理の要素でない</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private static Boolean IsElectricRoute(DbEntity entity) {
			// A route element must be a facility entity that is both electric and a route; any
			// other entity, or null, gives false because the cast yields null.
			FacilityEntity fEnt = entity as FacilityEntity;

			// 図形が Facility.FacilityEntity ではない場合
			if (fEnt == null) {
				// 図形は配線管理の要素でないため値を返す
				return false;
			}

			// 電気設備の要素でない場合
			if (!fEnt.IsElectric()) {
				// Facility.FacilityEntity は配線管理の要素でないため値を返す
				return false;
			}

			// 経路の要素でない場合
			if (!fEnt.IsRoute()) {
				// Facility.FacilityEntity は配線管理の要素でないため値を返す
				return false;
			}

			// Facility.FacilityEntity は配線管理の要素であるため値を返す
			return true;
		}

		/// <summary>
		/// 配線管理の始点／終点要素とする図形かを判定する
		/// </summary>
		/// <param name="entity">DbEntity</param>
		/// <returns>始点／終点要素かどうかを表す値。true = 始点／終点要素、false = 始点／終点要素でない</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private static Boolean IsElectricEdgeEntity(DbEntity entity) {
			// Start and end candidates are equipment or electric wire symbols, excluding the
			// machine foundation entity type.
			var fEnt = entity as FacilityEntity;

			// 図形が Facility.FacilityEntity ではない場合
			if (fEnt == null) {
				// 図形は配線管理の要素でないため値を返す
				return false;
			}

			// 機器でも電線シンボルでもない場合
			if (!fEnt.IsEquipment() && !fEnt.IsElectricWireSymbol()) {
				// 始点／終点要素でないため値を返す
				return false;
			}

			// 機械基礎は始点／終点要素としない
			const string machineFoundationName = "Facility.MachineFoundation";
			return fEnt.EntityType != machineFoundationName;
		}

		/// <summary>
		/// GetEntities（図形）
		///  配線管理 で図形の選択状態から引き渡すリストへ変換するメソッド
		/// </summary>
		/// <param name="selectEntity">選択の図形</param>
		/// <returns>配線管理 引渡す Facility.FacilityEntity のリスト</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private List<FacilityEntity> GetEntities(SelectEntity selectEntity) {

			// 選択の図形から整列済の図形の配列を取得して、順番に処理
			List<FacilityEntity> retv = new List<FacilityEntity>();
			// Items from the current drawing and from external references are merged and ordered
			// by SelectNo. Non-facility entities are dropped, so the result can be shorter than
			// TotalCount.
			SelectedEntity[] selecteds = GetSortedItems(selectEntity);
			for (int i = 0; i < selecteds.Length; i++) {
				FacilityEntity entity = selecteds[i].Entity as FacilityEntity;
				// FacilityEntity ではない場合はスキップ
				if (entity == null) {
					continue;
				}

				// 選択の図形を配線管理 引渡すリストに追加
				retv.Add(entity);
			}
			GC.KeepAlive(this);
			return retv;
		}

		/// <summary>
		/// GetSortedEntities（図形，点）
		///  選択された要素を指定点からの経路順に整列させるメソッド
		/// </summary>
		/// <param name="selectEntity">選択の図形</param>
		/// <param name="p">整列の起点とする座標</param>
		/// <param name="reverse">逆方向かどうか</param>
		/// <returns>配線管理 経路に沿った順に並んだ Facility.FacilityEntity のリスト</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private List<FacilityEntity> GetSortedEntities(SelectEntity selectEntity, Point p, Boolean reverse) {
			// 要素が 1 個以下の場合
			if (selectEntity.TotalCount <= 1) {
				// Facility.FacilityEntity のリスト をそのまま返して処理を終了
				return this.GetEntities(selectEntity);
			}

			// 選択の図形を選択単位ごとのグループに分ける
			ValleLia.Tools.Lookup<int, FacilityEntity> groups = new ValleLia.Tools.Lookup<int, FacilityEntity>();
			// Picks are grouped so that each group is chained on its own. An item picked one by
			// one joins the group of the most recent pick that was not one by one. Any other pick,
			// or a one-by-one pick before any group exists, starts a group keyed by its own
			// SelectNo.
			var dLastGroupID = -1;

			// 選択の図形から整列済の図形の配列を取得して、順番に処理
			SelectedEntity[] selecteds = GetSortedItems(selectEntity);
			for (int i = 0; i < selecteds.Length; i++) {
				var item = selecteds[i];
				FacilityEntity entity = item.Entity as FacilityEntity;

				// FacilityEntity の場合
				if (entity != null) {
					// 1 つずつ選択された要素の場合は直前のグループに属させる
					if (item.Method == SelectedEntity.SelectMethod.OneByOne && dLastGroupID >= 0) {
						groups.Add(dLastGroupID, entity);
					// それ以外の場合は別のグループを生成
					} else {
						groups.Add(item.SelectNo, entity);
						dLastGroupID = item.SelectNo;
					}
				}
			}

			// 最短経路により整列した要素のリスト
			List<FacilityEntity> retv = new List<FacilityEntity>();

			var lkeys = groups.GetSortedKeys();
			// tempPoint carries the end of the chain across groups, so each group starts where the
			// previous group's chain stopped.
			Point tempPoint = p;
			for (var li = 0; li < lkeys.Length; li++) {
				// グループの要素と経路線分を取得
				var key = lkeys[li];
				List<FacilityEntity> nestedentities = new List<FacilityEntity>(groups.get_Values(key));
				List<Line> tempLines = new List<Line>(nestedentities.Count);

				for (int nei = 0; nei < nestedentities.Count; nei++) {
					Line line = this.GetRouteLine(nestedentities[nei]);

					tempLines.Add(line);
				}

				List<FacilityEntity> nestedSortedEntities = new List<FacilityEntity>();

				// テンポラリ配線要素の配列が空になるまでループ
				if (tempLines.Count >= 1) {
					do {

						// Greedy nearest neighbour: each pass takes the remaining line whose start
						// or end lies closest to tempPoint, and the chain continues from that
						// line's other end. Example: from (0,0) with A running (5,0)→(10,0) and B
						// running (20,0)→(10,0), A's start at distance 5 wins and tempPoint
						// becomes (10,0); then B's end at distance 0 wins, and tempPoint becomes
						// (20,0). Result: A, B. Ties keep the earlier line.
						var nearIndex = -1;
						Boolean isReverse = false;
						double dNear = Double.PositiveInfinity;
						for (int i = 0; i < tempLines.Count; i++) {
							// テンポラリ配線要素の始点側の距離が最短値より小さかった場合
							Line tempLine = tempLines[i];
							var dForward = tempPoint.Distance(tempLine.S);
							if (dForward < dNear) {
								nearIndex = i;
								isReverse = false;
								dNear = dForward;
							}

							// テンポラリ配線要素の終点側の距離が最短値より小さかった場合
							Line tempLine2 = tempLines[i];
							var dReverse = tempPoint.Distance(tempLine2.E);
							if (dReverse < dNear) {
								nearIndex = i;
								isReverse = true;
								dNear = dReverse;
							}
						}

						// 最短の配線要素を経路順に格納する
						nestedSortedEntities.Add(nestedentities[nearIndex]);

						// 次の起点を求めて、選んだ配線要素を除く
						Point t;
						if (isReverse) {
							Line selectLine = tempLines[nearIndex];
							t = selectLine.S;
						} else {
							Line selectLine = tempLines[nearIndex];
							t = selectLine.E;
						}
						tempPoint = t;
						nestedentities.RemoveAt(nearIndex);
						tempLines.RemoveAt(nearIndex);

					} while (tempLines.Count >= 1);
				}

				// 整列した順番で、Facility.FacilityEntity のリストに格納
				retv.AddRange(nestedSortedEntities);
			}

			// 逆方向の場合は経路順を反転
			if (reverse) {
				// Reversing turns a chain grown outward from the following point into one that
				// runs toward it.
				retv.Reverse();
			}

			GC.KeepAlive(this);
			return retv;
		}

		/// <summary>
		/// GetSortedEntities（図形）
		///  選択された要素を最初の要素の基点からの経路順に整列させるメソッド
		/// </summary>
		/// <param name="selectEntity">選択の図形</param>
		/// <returns>配線管理 経路に沿った順に並んだ Facility.FacilityEntity のリスト</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private List<FacilityEntity> GetSortedEntities(SelectEntity selectEntity) {

			// 要素が 1 個以下の場合
			if (selectEntity.TotalCount <= 1) {
				// Facility.FacilityEntity のリスト をそのまま返して処理を終了
				return this.GetEntities(selectEntity);
			}

			// 選択の図形を選択単位ごとのグループに分ける
			ValleLia.Tools.Lookup<int, FacilityEntity> groups = new ValleLia.Tools.Lookup<int, FacilityEntity>();
			// Unlike the overload above, group keys are doubled. A pick with SelectNo n uses key
			// 2n, and the one-by-one picks after it go into key 2n + 1, so they form their own
			// group sorted right after group 2n instead of joining it. Example: a rectangle pick
			// with SelectNo 3 uses key 6, and two later one-by-one picks both use key 7.
			var dLastGroupID = -1;

			// 選択の図形から整列済の図形の配列を取得して、順番に処理
			SelectedEntity[] selecteds = GetSortedItems(selectEntity);
			for (int i = 0; i < selecteds.Length; i++) {
				var item = selecteds[i];
				FacilityEntity entity = item.Entity as FacilityEntity;

				// FacilityEntity の場合
				if (entity != null) {
					// 1 つずつ選択された要素の場合は直前のグループに属させる
					if (item.Method == SelectedEntity.SelectMethod.OneByOne && dLastGroupID >= 0) {
						groups.Add(dLastGroupID, entity);
					// それ以外の場合は別のグループを生成
					} else {
						groups.Add(item.SelectNo * 2, entity);
						dLastGroupID = item.SelectNo * 2 + 1;
					}
				}
			}

			// 最短経路により整列した要素のリスト
			List<FacilityEntity> retv = new List<FacilityEntity>();

			var lkeys = groups.GetSortedKeys();
			// With no reference point, chaining starts at the base point of the first entity in
			// the first sorted group.
			Point tempPoint = groups.get_FirstValue(lkeys[0]).BasePoint;
			for (var li = 0; li < lkeys.Length; li++) {
				// グループの要素と経路線分を取得
				var key = lkeys[li];
				List<FacilityEntity> nestedentities = new List<FacilityEntity>(groups.get_Values(key));
				List<Line> tempLines = new List<Line>(nestedentities.Count);

				for (int nei = 0; nei < nestedentities.Count; nei++) {
					Line line = this.GetRouteLine(nestedentities[nei]);

					tempLines.Add(line);
				}

				List<FacilityEntity> nestedSortedEntities = new List<FacilityEntity>();

				// テンポラリ配線要素の配列が空になるまでループ
				if (tempLines.Count >= 1) {
					// Same greedy chaining as the other overload, without a final reversal.
					do {

						var nearIndex = -1;
						Boolean isReverse = false;
						double dNear = Double.PositiveInfinity;
						for (int i = 0; i < tempLines.Count; i++) {
							Line tempLine = tempLines[i];
							var dForward = tempPoint.Distance(tempLine.S);
							if (dForward < dNear) {
								nearIndex = i;
								isReverse = false;
								dNear = dForward;
							}

							Line tempLine2 = tempLines[i];
							var dReverse = tempPoint.Distance(tempLine2.E);
							if (dReverse < dNear) {
								nearIndex = i;
								isReverse = true;
								dNear = dReverse;
							}
						}

						// 最短の配線要素を経路順に格納する
						nestedSortedEntities.Add(nestedentities[nearIndex]);

						// 次の起点を求めて、選んだ配線要素を除く
						Point t;
						if (isReverse) {
							Line selectLine = tempLines[nearIndex];
							t = selectLine.S;
						} else {
							Line selectLine = tempLines[nearIndex];
							t = selectLine.E;
						}
						tempPoint = t;
						nestedentities.RemoveAt(nearIndex);
						tempLines.RemoveAt(nearIndex);

					} while (tempLines.Count >= 1);
				}

				// 整列した順番で、Facility.FacilityEntity のリストに格納
				retv.AddRange(nestedSortedEntities);
			}

			GC.KeepAlive(this);
			return retv;
		}
		#endregion
		/// <summary>
		/// Normal and external picks are combined so that both count in the ordering. LINQ OrderBy
		/// is stable, so items with equal SelectNo keep internal-before-external order.
		/// </summary>
		private static SelectedEntity[] GetSortedItems(SelectEntity select) {

			// 通常の要素と外部参照の要素をまとめる
			var lists = new List<SelectedEntity>(select.TotalCount);
			lists.AddRange(select.Items);
			lists.AddRange(select.ExternalItems);

			// 選択番号順にソートした配列
			return lists.OrderBy(GetSortedNo).ToArray();
		}

		/// <summary>
		/// GetSortedNo
		///  整列に使う選択番号を取得するメソッド
		/// </summary>
		private static int GetSortedNo(SelectedEntity selected) {
			return selected.SelectNo;
		}

		/// <summary>
		/// GetPoints（座標，座標）
		///  2 点間にある配線管理の経路要素を元に折れ線を作成するメソッド
		/// </summary>
		/// <param name="p1">始点</param>
		/// <param name="p2">終点</param>
		/// <returns>折れ線の座標配列</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private PointArray GetPoints(SelectedPoint p1, SelectedPoint p2) {

			// 座標配列の作成
			PointArray points = new PointArray();

			// 始点が配線管理の FacilityEntity の場合
			FacilityEntity startEntity = null;
			// Only a pick that snapped onto an electric route element can take part in a detour; a
			// pick on anything else, or on nothing, leaves its entity null.
			if (IsElectricRoute(p1.SearchEntity)) {
				startEntity = p1.SearchEntity as FacilityEntity;
			}

			// 終点が配線管理の FacilityEntity の場合
			FacilityEntity endEntity = null;
			if (IsElectricRoute(p2.SearchEntity)) {
				endEntity = p2.SearchEntity as FacilityEntity;
			}

			// 始点終点ともに配線管理の FacilityEntity で 始点終点が同じ図形でない かつ ExternalID が同じ かつ 配置場所の ContainerID が同じ場合
			if (startEntity != null && endEntity != null && startEntity != endEntity && startEntity.ExternalID == endEntity.ExternalID && startEntity.ContainerID == endEntity.ContainerID) {
				// A detour is built only when both picks lie on different route elements in the
				// same external database and the same container. Otherwise the array stays empty
				// and only the cleanup below runs, so the caller gets a straight segment.
				List<Line> lines = new List<Line>();

				// 始点要素で経路線分の作成
				Line line = this.GetRouteLine(startEntity);
				lines.Add(line);

				// 始点要素と終点要素の間にある図形を順に処理
				foreach (DbEntity between in startEntity.GetRouteBetween(endEntity, p2.Viewport)) {

					// 取得した図形が配線管理でない場合はスキップ
					if (!IsElectricRoute(between)) {
						continue;
					}

					// 取得した図形が FacilityEntity ではない場合はスキップ
					var fEnt = between as FacilityEntity;
					if (fEnt == null) {
						continue;
					}

					// 取得した図形が SingleLine であった場合はスキップ
					if (fEnt is SingleLine) {
						// SingleLine elements between the two picks are skipped, as are entities
						// that are not route elements.
						continue;
					}

					// FacilityEntityで経路線分の作成
					line = this.GetRouteLine(fEnt);
					lines.Add(line);
				}

				// 終点要素で経路線分の作成
				line = this.GetRouteLine(endEntity);
				lines.Add(line);

				// 経路線分の向きを順に揃える
				Point t = p1.Point;
				// Each line is flipped if that makes the path shorter. d0 is the cost of keeping
				// it (current point to its start, plus its end to the nearer end of the next
				// line), and d1 is the cost of flipping it. Example: current point (0,0), line
				// (10,0)→(0,0), next line (10,5)→(20,5): d0 = 10 + about 11.18 and d1 = 0 + 5, so
				// the line becomes (0,0)→(10,0) and the current point moves to (10,0).
				for (int i = 0; i < lines.Count; i++) {
					double d0, d1;
					Line current = lines[i];
					if (i + 1 != lines.Count) {
						// 順方向と逆方向で、次の経路線分までの距離を比べる
						Line next = lines[i + 1];
						double d0v1 = current.E.Distance(next.S) + t.Distance(current.S);
						double d0v2 = current.E.Distance(next.E) + t.Distance(current.S);
						double d1v1 = current.S.Distance(next.S) + t.Distance(current.E);
						double d1v2 = current.S.Distance(next.E) + t.Distance(current.E);
						d0 = System.Math.Min(d0v1, d0v2);
						d1 = System.Math.Min(d1v1, d1v2);

					// 最後の経路線分の場合
					} else {
						// The last line has no successor, so only the distance from the current
						// point to each of its ends decides.
						d0 = t.Distance(current.S);
						d1 = t.Distance(current.E);
					}

					// 逆方向の方が近い場合は経路線分の始点終点を反転
					if (d0 > d1) {
						lines[i] = new Line(current.E, current.S);
					}
					t = lines[i].E;
				}

				// 始点座標と終点座標を経路線分上に投影して、最初と最後の経路線分を置き換える
				if (lines.Count >= 1) {
					// The first line is cut to start at the start pick's projection and the last
					// to end at the end pick's projection, which trims the parts of the end
					// elements that lie beyond the picks.
					Line first = lines[0];
					lines[0] = new Line(first.Project(p1.Point), first.E);
					Line last = lines[lines.Count - 1];
					lines[lines.Count - 1] = new Line(last.S, last.Project(p2.Point));
				}

				// 経路線分配列の始点終点を座標配列の順番で格納
				for (int i = 0; i < lines.Count; i++) {
					// Both ends of every line are added, and coincident joints are merged by
					// RemoveNearPoint below.
					points.Add(lines[i].S);
					points.Add(lines[i].E);
				}
			}
			// 近接した座標と直線上の座標を除く
			points.RemoveNearPoint(false);
			// Points on straight runs are dropped, and points matching p1 or p2 are removed
			// because the caller adds the picked points itself.
			points.RemoveOnLinePoint();

			// 始点と同座標の座標は削除する
			if (points.Count >= 1) {
				Point firstPoint = points[0];
				if (firstPoint.IsNear(p1.Point)) {
					points.RemoveAt(0);
				}
			}

			// 終点と同座標の座標は削除する
			if (points.Count >= 1) {
				Point lastPoint = points[points.Count - 1];
				if (lastPoint.IsNear(p2.Point)) {
					points.RemoveAt(points.Count - 1);
				}
			}
			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// GetPoints（座標選択，テンポラリ座標）
		///  選択された座標列とテンポラリ座標から折れ線を作成するメソッド
		/// </summary>
		/// <param name="selectPoint">座標の選択</param>
		/// <param name="tempPoint">テンポラリ</param>
		/// <returns>折れ線の座標配列</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private PointArray GetPoints(SelectPoint selectPoint, SelectedPoint tempPoint) {
			// 座標配列の作成
			PointArray points = new PointArray();

			// 選択された座標を座標配列に格納
			for (int i = 0; i < selectPoint.Count; i++) {
				// For each pick after the first, the detour from the previous pick is inserted
				// before the pick itself, so the array reads pick, detour, pick, detour, pick.
				if (i != 0) {
					points.Add(this.GetPoints(selectPoint[i - 1], selectPoint[i]));
				}
				Point p = selectPoint[i].Point;
				points.Add(p);
			}

			// テンポラリ要素が指定された場合
			if (tempPoint != null) {
				// 最後の選択座標からテンポラリ要素までの経路を座標配列に格納
				if (selectPoint.Count >= 1) {
					// With a cursor point, the detour to it and the cursor position are appended;
					// OnMovePoint uses this for the live preview.
					points.Add(this.GetPoints(selectPoint[selectPoint.Count - 1], tempPoint));
				}

				// テンポラリ要素からのポイントを座標配列に格納
				points.Add(tempPoint.Point);
			}

			// 座標配列の近接したポイントを除く
			points.RemoveNearPoint(false);
			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// GetRouteLine
		///  Facility.FacilityEntity の経路の線分を取得するメソッド
		/// </summary>
		/// <param name="entity">Facility.FacilityEntity</param>
		/// <returns>Facility.FacilityEntity の経路から作成した線分</returns>
		private Line GetRouteLine(FacilityEntity entity) {

			// 図形が指定されていない場合は空の線分
			if (entity == null) {
				// A null entity yields Line.Empty instead of failing.
				var retv = Line.Empty;
				GC.KeepAlive(this);
				return retv;
			}

			// 図形の経路の中心線を取得
			Line line = entity.GetRouteCenterLine();

			// 外部参照要素ならば相対座標から実座標に変換
			if (entity.IsExternal) {
				// The centre line of an external entity is moved by its external base point, so it
				// can be compared with lines from the current drawing.
				Point t = entity.ExternalBasePoint;
				line.Move(t);
			}
			GC.KeepAlive(this);
			return line;
		}
		#region ルート選択／共用
		/// <summary>
		/// 始点の経路要素から終点に最も近い経路要素までの最短ルートを取得するメソッド
		/// </summary>
		/// <param name="s">始点 Facility.FacilityEntity</param>
		/// <param name="e">終点 座標</param>
		/// <param name="eLayerKeys">終点 Layer</param>
		/// <param name="eFloor">終点 Floor</param>
		/// <returns>最短経路線 Facility.FacilityEntity の配列</returns>
		public List<FacilityEntity> GetNearestRouteEntities(FacilityEntity s, Point e, EntityKeys eLayerKeys, String eFloor) {
			// 終点に最も近い経路要素を取得
			var eRoute = GetNearestRouteByLayer(e, eLayerKeys, eFloor);
			// The end is resolved to the nearest route item on the given layers, preferring the
			// given floor; when there is none, there is no path.
			if (eRoute == null){
				return null;
			}

			// 始点と終点のルート要素が同じ場所に存在する場合
			if (s.ExternalID == eRoute.ExternalID && s.ContainerID == eRoute.ContainerID) {

				// 間の経路要素を返す
				return GetBetweenRouteEntities(s, eRoute);
			}

			// 始点側と終点側のルート要素が最も近いペアを取得
			EntityKey eContainerKey = new EntityKey(eRoute.ExternalID, eRoute.ContainerID);
			EntityKey sContainerKey = new EntityKey(s.ExternalID, s.ContainerID);
			var tuple = this.GetNearestRoutePair(sContainerKey, eContainerKey);
			if (tuple == null) {
				GC.KeepAlive(this);
				return null;
			}

			// ペアそれぞれから始点終点に向かう経路を結合する
			var betweenEntities1 = this.GetBetweenRouteEntities(s, tuple.Item1);
			var betweenEntities2 = this.GetBetweenRouteEntities(tuple.Item2, eRoute);
			if (betweenEntities1 != null && betweenEntities2 != null) {
				var betweenEntities = new List<FacilityEntity>();
				betweenEntities.AddRange(betweenEntities1);
				betweenEntities.AddRange(betweenEntities2);
				GC.KeepAlive(this);
				return betweenEntities;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 始点に最も近い経路要素から終点に最も近い経路要素までの最短ルートを取得するメソッド
		/// </summary>
		/// <param name="s">始点 座標</param>
		/// <param name="sLayerKeys">始点 Layer</param>
		/// <param name="sFloor">始点 Floor</param>
		/// <param name="e">終点 座標</param>
		/// <param name="eLayerKeys">終点 Layer</param>
		/// <param name="eFloor">終点 Floor</param>
		/// <returns>最短経路線 Facility.FacilityEntity の配列</returns>
		public List<FacilityEntity> GetNearestRouteEntities(Point s, EntityKeys sLayerKeys, String sFloor, Point e, EntityKeys eLayerKeys, String eFloor) {
			// 始点に最も近い経路要素がないとき
			FacilityEntity sRoute = this.GetNearestRouteByLayer(s, sLayerKeys, sFloor);
			// The start point is resolved in the same way as the end point, and then the entity
			// overload finishes the path.
			if (sRoute == null) {
				return null;
			}

			// 始点の経路要素から終点までの最短ルートを取得
			return this.GetNearestRouteEntities(sRoute, e, eLayerKeys, eFloor);
		}

		/// <summary>
		/// 同じ配置場所にある 2 つの経路要素の間の経路要素を取得するメソッド
		/// </summary>
		/// <param name="s">始点 Facility.FacilityEntity </param>
		/// <param name="e">終点 Facility.FacilityEntity </param>
		/// <returns>始点と終点の間の経路 Facility.FacilityEntity の配列</returns>
		public List<FacilityEntity> GetBetweenRouteEntities(FacilityEntity s, FacilityEntity e) {
			// 始点と終点が同じ配置場所に配置されている場合
			if (s.ExternalID == e.ExternalID && s.ContainerID == e.ContainerID && s.ContainerID != 0) {

				// 始点の配置場所を取得できないとき
				Container container = s.GetContainer();
				// This only works inside one container with a non-zero ID; anything else returns
				// null. Null also comes back when either node is missing or no between-nodes are
				// found, while an empty list means nodes were found but none of them is an
				// electric route element.
				if (container == null) {
					GC.KeepAlive(this);
					return null;
				}

				// 始点と終点の間のノードから経路要素を探す
				ContainerNode sNode = container.GetNode(s.ID);
				ContainerNode eNode = container.GetNode(e.ID);
				if (sNode != null && eNode != null) {
					List<ContainerNode> betweenNodes = sNode.GetBetweenNodes(eNode);
					if (betweenNodes != null && betweenNodes.Count != 0) {
						List<FacilityEntity> fEnts = new List<FacilityEntity>();
						foreach (var node in betweenNodes) {
							// Non-route between-nodes are skipped, and each route node is looked
							// up by the container's external ID and the node's ID.
							if (node.IsRoute()) {
								var nodeEntity = this.FindEntity(container.ExternalID, node.ID) as FacilityEntity;
								if (nodeEntity != null && IsElectricRoute(nodeEntity)) {
									fEnts.Add(nodeEntity);
								}
							}
						}
						GC.KeepAlive(this);
						return fEnts;
					}
					GC.KeepAlive(this);
					return null;
				}
				GC.KeepAlive(this);
				return null;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// The lookup is built on first use by InitializeRouteSearchItems and reused afterwards.
		/// The items of all given layers are concatenated lazily, so GetNearestRoute scans them all
		/// in one pass, and layers without items are skipped.
		/// </summary>
		private FacilityEntity GetNearestRouteByLayer(Point p, EntityKeys layerKeys, String floor) {
			if (this.routeSearchItemsByLayer == null) {
				this.InitializeRouteSearchItems();
			}

			// 指定画層にある配線管理経路を列挙
			var items = Enumerable.Empty<RouteSearchItem>();
			for (int i = 0; i < layerKeys.Count; i++) {
				var key = layerKeys[i];
				var tmpls = this.routeSearchItemsByLayer.GetValuesOrDefault(key);
				if (tmpls != null) {
					items = items.Concat(tmpls);
				}
			}

			var retv = this.GetNearestRoute(items, p, floor);
			GC.KeepAlive(this);
			return retv;
		}

		/// <summary>
		/// Single-layer variant; null when the layer holds no electric route items.
		/// </summary>
		private FacilityEntity GetNearestRouteByLayer(Point p, EntityKey layerKey, String floor) {
			if (this.routeSearchItemsByLayer == null) {
				this.InitializeRouteSearchItems();
			}

			// 指定画層にある配線管理経路を取得
			var items = this.routeSearchItemsByLayer.GetValuesOrDefault(layerKey);
			if (items == null) {
				GC.KeepAlive(this);
				return null;
			}

			// 配線管理経路から最短要素を取得
			return this.GetNearestRoute(items, p, floor);
		}

		/// <summary>
		/// Same as the layer variant, but keyed by container.
		/// </summary>
		private FacilityEntity GetNearestRouteByContainer(Point p, EntityKey containerKey, String floor) {
			if (this.routeSearchItemsByContainer == null) {
				this.InitializeRouteSearchItems();
			}

			// 指定配置場所にある配線管理経路を取得
			var items = this.routeSearchItemsByContainer.GetValuesOrDefault(containerKey);
			if (items == null) {
				GC.KeepAlive(this);
				return null;
			}

			// 配線管理経路から最短要素を取得
			return this.GetNearestRoute(items, p, floor);
		}

		/// <summary>
		/// Three candidates are tracked: the nearest non-shaft item, the nearest non-shaft item on
		/// the given floor, and the nearest shaft item. Each distance runs from p to its projection
		/// onto the item's route line segment.
		/// </summary>
		private FacilityEntity GetNearestRoute(IEnumerable<RouteSearchItem> items, Point p, String floor) {

			// 配線管理経路から最短要素を探す
			double dNear = Double.PositiveInfinity;
			RouteSearchItem nearItem = null;
			double dNearByFloor = Double.PositiveInfinity;
			RouteSearchItem nearItemByFloor = null;
			double dNearInShaft = Double.PositiveInfinity;
			RouteSearchItem nearItemInShaft = null;
			double dDist;
			foreach (var item in items) {
				var proj = item.RouteLine.ProjectOnSegment(p);
				dDist = proj.Distance(p);

				// 見つかった要素が竪穴の場合
				if (item.IsShaft) {
					if (dDist < dNearInShaft) {
						nearItemInShaft = item;
						dNearInShaft = dDist;
					}
				} else {
					if (dDist < dNear) {
						nearItem = item;
						dNear = dDist;
					}

					// 同じフロアに見つかった場合
					if (floor != null && item.Floor == floor) {
						if (dDist < dNearByFloor) {
							nearItemByFloor = item;
							dNearByFloor = dDist;
						}
					}
				}
			}

			// 同じフロアに見つかっている場合はそれで確定
			if (nearItemByFloor != null) {
				// Priority: a same-floor item wins at any distance. Otherwise a shaft item wins
				// only when it is strictly nearer than the best non-shaft item, and otherwise the
				// nearest non-shaft item is used. Example: a same-floor item at 300, an
				// other-floor item at 100 and a shaft at 40 give the same-floor item; without it,
				// the shaft wins. A null floor matches no item, and an empty input returns null.
				GC.KeepAlive(this);
				return nearItemByFloor.Route;
			}
			// 竪穴の要素の方が近い場合
			if (dNearInShaft < dNear) {
				return nearItemInShaft.Route;}
			// そうでなければ最寄に見つかっている要素で確定する
			if (nearItem != null) {
				return nearItem.Route;
			}
			return null;
		}

		private Tuple<FacilityEntity, FacilityEntity> GetNearestRoutePair(IEnumerable<RouteSearchItem> items1, IEnumerable<RouteSearchItem> items2) {

			double dNear = Double.PositiveInfinity;
			RouteSearchItem route1 = null;
			RouteSearchItem route2 = null;
			foreach (var item1 in items1) {

				foreach (var item2 in items2) {
					// Every pair is tested, so the cost grows with the product of the two counts.
					// Because the comparison is strict, the first pair found at the minimum
					// distance is kept.
					double dDist = item1.RouteLine.Distance(item2.RouteLine);
					if (dDist < dNear) {
						route1 = item1;
						route2 = item2;
						dNear = dDist;
					}
				}
			}

			if (route1 != null && route2 != null) {
				var retv = Tuple.Create(route1.Route, route2.Route);
				GC.KeepAlive(this);
				return retv;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Null when either container has no electric route items.
		/// </summary>
		private Tuple<FacilityEntity, FacilityEntity> GetNearestRoutePair(EntityKey containerKey1, EntityKey containerKey2) {

			if (this.routeSearchItemsByContainer == null) {
				this.InitializeRouteSearchItems();
			}

			// 1 つ目の配置場所にある配線管理経路
			var items1 = this.routeSearchItemsByContainer.GetValuesOrDefault(containerKey1);
			if (items1 == null) {
				GC.KeepAlive(this);
				return null;
			}

			// 2 つ目の配置場所にある配線管理経路
			var items2 = this.routeSearchItemsByContainer.GetValuesOrDefault(containerKey2);
			if (items2 == null) {
				GC.KeepAlive(this);
				return null;
			}

			return this.GetNearestRoutePair(items1, items2);
		}

		/// <summary>
		/// 終点ごとの経路で共通する部分の末尾のインデックスと、分岐する座標を取得
		/// </summary>
		/// <param name="routeEntitiesList">終点ごとの経路を格納した Facility.FacilityEntity のリストのリスト</param>
		/// <param name="startPoint">始点</param>
		/// <param name="endPoints">終点の配列</param>
		/// <param name="commonPoint">分岐する座標</param>
		/// <param name="divide">共通の経路線分を途中で分割したかどうか</param>
		/// <returns>共通する経路の末尾のインデックス</returns>
		public int GetCommonRoutesIndex(List<List<FacilityEntity>> routeEntitiesList, Point startPoint, PointArray endPoints, ref Point commonPoint, ref Boolean divide) {
			// 共通する経路の末尾のインデックスを取得
			int commonIndex = this.GetCommonRoutesIndex(routeEntitiesList);
			// A negative index means there is no shared prefix, or fewer than two routes.
			// commonPoint then falls back to the start point and divide is cleared.
			if (commonIndex < 0) {
				commonPoint = startPoint;
				divide = false;
				return commonIndex;
			}

			// 共通する経路の経路線分を作成
			Line[] lines = new Line[commonIndex + 1];
			// The lines for the shared elements are taken from the first route, since all routes
			// hold the same entities up to commonIndex.
			for (int i = 0; i <= commonIndex; i++) {
				lines[i] = this.GetRouteLine(routeEntitiesList[0][i]);
			}

			// 次の経路線分までの距離で経路線分の向きを揃える
			Point t = startPoint;
			for (int i = 0; i < commonIndex; i++) {
				// Each shared line before the last is flipped when its reverse direction joins the
				// next line more cheaply, using the same cost formula as GetPoints with t as the
				// reference point.
				double d0v1 = lines[i].E.Distance(lines[i + 1].S) + t.Distance(lines[i].S);
				double d0v2 = lines[i].E.Distance(lines[i + 1].E) + t.Distance(lines[i].S);
				double d1v1 = lines[i].S.Distance(lines[i + 1].S) + t.Distance(lines[i].E);
				double d1v2 = lines[i].S.Distance(lines[i + 1].E) + t.Distance(lines[i].E);
				if (System.Math.Min(d0v1, d0v2) > System.Math.Min(d1v1, d1v2)) {
					lines[i].Swap();
				}
			}

			// 最後の共通経路線分は、終点群までの距離で向きを揃える
			double dForward = 0.0;
			double dReverse = 0.0;
			// The last shared line has no shared successor, so its direction is chosen by summing,
			// over all end points, the cost of running start-to-end versus end-to-start toward
			// each of them.
			for (int i = 0; i < endPoints.Count; i++) {
				dForward += t.Distance(lines[commonIndex].S) + lines[commonIndex].E.Distance(endPoints[i]);
				dReverse += t.Distance(lines[commonIndex].E) + lines[commonIndex].S.Distance(endPoints[i]);
			}
			if (dForward > dReverse) {
				lines[commonIndex].Swap();
			}

			// 終点ごとの分岐位置で、共通する最後の経路線分を短くする
			Line commonLine = lines[commonIndex];
			int nextIndex = commonIndex + 1;
			for (int i = 0; i < routeEntitiesList.Count; i++) {
				Point p;
				if (routeEntitiesList[i].Count > nextIndex) {
					// 分岐先の経路線分との交点
					Line branchLine = this.GetRouteLine(routeEntitiesList[i][nextIndex]);
					Line cross = new Line();
					if (!branchLine.GetCrossPoint(commonLine, ref cross)) {
						continue;
					}
					p = cross.E;
				} else {
					// 終点を経路線分に投影した点
					p = commonLine.Project(endPoints[i]);
				}

				// A branch at the line's current end changes nothing, and a branch lying on the
				// line pulls the end back to it, so after all routes the line ends at the earliest
				// branch. A branch at the line's start collapses it to zero length and stops the
				// loop. divide is only ever set to true here, so when no branch cuts the line it
				// keeps the caller's value.
				if (!commonLine.E.IsNear(p) && commonLine.IsOnLine(p)) {
					divide = true;

					// 始点で分岐する場合は長さ 0 の線分にして終了
					if (commonLine.S.IsNear(p)) {
						commonLine = new Line(commonLine.S, commonLine.S);
						break;
					}
					commonLine = new Line(commonLine.S, p);
				}
			}

			// commonPoint is where the routes part: the end of the possibly shortened last shared
			// line.
			commonPoint = commonLine.E;
			GC.KeepAlive(this);
			return commonIndex;
		}

		/// <summary>
		/// 終点ごとの経路で共通する部分の末尾のインデックスを取得
		/// </summary>
		/// <param name="routeEntitiesList">終点ごとの経路を格納した Facility.FacilityEntity のリストのリスト</param>
		/// <returns>共通する経路の末尾のインデックス</returns>
		public int GetCommonRoutesIndex(List<List<FacilityEntity>> routeEntitiesList) {
			// Fewer than two routes have nothing to share, so -1 is returned.
			if (routeEntitiesList.Count <= 1) {
				GC.KeepAlive(this);
				return -1;
			}

			// 最も短い経路の要素数
			int minIndex = routeEntitiesList[0].Count;
			for (int i = 1; i < routeEntitiesList.Count; i++) {
				minIndex = System.Math.Min(routeEntitiesList[i].Count, minIndex);
			}

			// 先頭から順に、すべての経路で同じ要素かを調べる
			for (int i = 0; i < minIndex; i++) {
				// Entries are compared position by position up to the shortest route's length, and
				// the index before the first mismatch is returned. Example: [A,B,C] and [A,B,D]
				// give 1; [A,B] and [A,B,C] also give 1, since the shorter route is fully shared;
				// routes that differ in their first element give -1.
				FacilityEntity rtEnt = routeEntitiesList[0][i];

				for (int j = 1; j < routeEntitiesList.Count; j++) {
					if (routeEntitiesList[j][i] != rtEnt) {
						GC.KeepAlive(this);
						return i - 1;
					}
				}
			}
			return minIndex - 1;
		}

		/// <summary>
		/// 経路を分割するインデックスを取得
		/// </summary>
		/// <param name="routeEntities">経路を格納した Facility.FacilityEntity のリスト</param>
		/// <returns>分割するインデックス。見つからない場合は -1</returns>
		public int SeparateRoutesIndex(List<FacilityEntity> routeEntities) {
			// At least one entity is expected; element 0 supplies the reference layer, container
			// and node. The result is the first index where the path should be split.
			var layerID = routeEntities[0].LayerID;

			// 最初の経路要素のノードを基準とする
			var container = routeEntities[0].GetContainer();
			// container is passed by reference to GetContainerNode and may be replaced by it; the
			// later checks read container.ID and container.ExternalID from whatever it then holds.
			ContainerNode parentNode = routeEntities[0].GetContainerNode(ref container);
			// The reference orientation: a later element whose movement differs in being vertical
			// forces a split at that element.
			Boolean isVertical = parentNode.Movement.IsVertical();
			var firstIndex = -1;
			var sameLayerIndex = -1;
			for (int i = 1; i < routeEntities.Count; i++) {
				// 配置場所が異なる場合は分割
				FacilityEntity entity = routeEntities[i];
				// An element in another container or another external database splits the path at
				// once.
				if (entity.ContainerID != container.ID || entity.ExternalID != container.ExternalID) {
					GC.KeepAlive(this);
					return i;
				}

				var targetNode = entity.GetContainerNode(ref container);

				// ルートの配置方向が違っていたら分割
				if (targetNode.Movement.IsVertical() != isVertical) {
					GC.KeepAlive(this);
					return i;
				}

				// 基準側または分岐側にある最初の周辺ノードを調べる
				foreach (var node in targetNode.GetAroundMainNodeWithWedgeNodes()) {
					// Only the first around-node on the branch or parent side is examined, since
					// the loop breaks after it. A junction there splits the path at once, and a
					// joint with three or more nodes, or of shape B, is remembered as the first
					// branch candidate.
					if (!node.IsBranchOrParentSide(parentNode)) {
						continue;
					}

					// ジャンクションで繋がっている場合は分割
					if (node.IsJunction()) {
						GC.KeepAlive(this);
						return i;
					}

					// 初めての分岐の候補
					if (firstIndex < 0 && node.IsJoint()) {
						if (node.NodeCount >= 3 || node.IsShapeB()) {
							firstIndex = i;
						}
					}
					break;
				}

				// 画層が同じ候補
				if (sameLayerIndex < 0) {
					// The first later element on element 0's layer is kept as a fallback split
					// point.
					if (entity.LayerID == layerID) {
						sameLayerIndex = i;
					}
				}
			}

			// 分岐がある部分があった場合
			if (firstIndex >= 0) {
				// An immediate split anywhere in the list returns before the candidates are
				// considered. After that the first branch candidate wins, then the first
				// same-layer element, and otherwise -1.
				GC.KeepAlive(this);
				return firstIndex;
			}

			// 画層が同じ要素が見つかった場合
			if (sameLayerIndex >= 0) {
				return sameLayerIndex;
			}

			return -1;
		}

		private void InitializeRouteSearchItems(Database database) {

			// 図面データベースの配置場所のノードを順に処理する
			foreach (Container container in database.get_Entities(typeof(Container))) {
				// Every container node that is a route and resolves to an electric route entity in
				// this database becomes one item, stored under both its layer key and its
				// container key, so layer and container queries share the same objects.
				foreach (ContainerNode containerNode in container.GetAllNodes()) {
					if (!containerNode.IsRoute()){
						continue;
					}

					FacilityEntity fEntity = database.FindEntity(containerNode.ID) as FacilityEntity;
					if (fEntity == null){
						continue;
					}

					if (!IsElectricRoute(fEntity)) {
						continue;
					}

					// 見つかった要素を記録
					RouteSearchItem item = new RouteSearchItem();
					item.Route = fEntity;
					var line = containerNode.Movement.GetLine();
					item.RouteLine = line;
					// The floor and shaft flags are captured here and drive the priority rules in
					// GetNearestRoute.
					item.Floor = fEntity.BaseFloorName;
					item.IsShaft = fEntity.IsShaft;

					var layerKey = item.LayerKey;
					this.routeSearchItemsByLayer.Add(layerKey, item);

					var containerKey = item.ContainerKey;
					this.routeSearchItemsByContainer.Add(containerKey, item);
				}
			}
			GC.KeepAlive(this);
		}

		private void InitializeRouteSearchItems() {
			// Both lookups are recreated and filled from the current drawing and then from each
			// external reference database, so all of them are searched together.
			this.routeSearchItemsByLayer = new ValleLia.Tools.Lookup<EntityKey, RouteSearchItem>();
			this.routeSearchItemsByContainer = new ValleLia.Tools.Lookup<EntityKey, RouteSearchItem>();

			// 現在の図面から探す
			this.InitializeRouteSearchItems(this.Database);

			// 外部参照のデータベースから探す
			foreach (ExternalReferenceDatabases.Item xItem in this.Database.ExternalReferenceDatabases) {
				this.InitializeRouteSearchItems(xItem.Database);
			}
			GC.KeepAlive(this);
		}
		#endregion
		#endregion
		#region ルート選択
		/// <summary>
		/// ルート選択 のコマンドのアクションをクリアする
		/// </summary>
		private void ClearCommandAction() {

			// アクションの記録をクリアする
			this.action = ElectricWireManagementAction.None;

			// 活性化している SelectItem を解除する
			this.SelectItem = null;

			// 活性化している OperationMessage を解除する
			this.OperationMessage = "";
		}

		/// <summary>
		/// ルート選択 の現在の選択状態をクリアする
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ValleLia.Tools.Choice.ClearAdditionalPoint")]
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ValleLia.Tools.Choice.SetBasePoint")]
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void ClearSelectItems() {

			// 要素を選択（終点座標／経路座標）の選択状態をクリアする
			this.selectPoint.Clear();
			// Besides the picks, the additional snap points and the base point are reset; the
			// start and end point edit steps set them, and they would otherwise carry over into
			// the next step.
			this.selectPoint.ClearAdditionalPoint();
			this.selectPoint.SetBasePoint();

			// 要素を選択（始点要素）の選択状態をクリアする
			this.selectEntity.Clear();

			// 要素を選択（終点要素）の選択状態をクリアする
			this.selectMultiEntity.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ルート選択のモード開始
		/// </summary>
		private void StartSelectRouteMode() {

			// ルート選択のモードでない場合
			if (!this.IsSelectRouteMode()) {
				// パネルのインスタンスを作成
				this.panel = new ElectricWireManagementSelectRoutePanel();
				// The panel's mode and preview events restart the current route step, and its two
				// buttons open the route edit dialog or commit the wire and return to the dialog.
				this.panel.ModeChanged += this.SelectRouteModeChanged;
				this.panel.PreviewRoutesChanged += this.PreviewRoutesChanged;
				this.panel.ShowRoutesButtonClicked += this.ShowRoutesButtonClicked;
				this.panel.ReturnButtonClicked += this.ReturnButtonClicked;

				// コマンドにパネルを追加する
				this.AddPanel(this.panel);

				// バックアップをクリアして、ダイアログから編集中のルート経路を取得
				this.backupEditingVirtualWires.Clear();
				// Assigning editingVirtualWire is what switches IsSelectRouteMode on; the dialog
				// also fills isRightAngleRouting through the ref argument.
				this.editingVirtualWire = this.dialog.GetEditingVirtualWire(ref this.isRightAngleRouting);

				// ルート選択がすべて空の場合は、追加モードに切り替える
				this.SwitchAddModeIfEmptyRoutes();

				// ルート選択を開始する
				this.StartSelectRouteAction();
			}
		}

		/// <summary>
		/// ルート選択のモード終了
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ValleLia.Application.Command.RemovePanel")]
		private void EndSelectRouteMode() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択を終了
				this.EndSelectRouteAction();

				// ルート選択をキャンセル
				this.CancelSelectRoute();

				// コマンドからパネルを除去し、パネルのインスタンスを解放
				this.RemovePanel(this.panel);
				// The panel is removed from the command before it is disposed. Setting
				// editingVirtualWire to null below is what ends route selection mode.
				if (this.panel != null) { this.panel.Dispose(); }
				this.panel = null;

				// 編集中のルート経路に対するバックアップをクリア
				this.backupEditingVirtualWires.Clear();
				this.editingVirtualWire = null;
			}
		}

		/// <summary>
		/// ルート選択のモードであるかを判定
		/// </summary>
		/// <returns>ルート選択のモードかどうかを表す値。true = ルート選択のモード、false = ルート選択のモードでない</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private Boolean IsSelectRouteMode() {
			// Route selection mode is defined only by an edited wire being present; almost every
			// route method checks this first and does nothing outside the mode.
			return this.editingVirtualWire != null;
		}

		/// <summary>
		/// ルート選択のパネルを表示
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ValleLia.Application.Command.VisiblePanel")]
		private void ShowSelectRoutePanel() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// パネルを表示
				this.VisiblePanel(this.panel, true);
			}
		}

		/// <summary>
		/// ルート選択のパネルを非表示
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ValleLia.Application.Command.VisiblePanel")]
		private void HideSelectRoutePanel() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// パネルを非表示
				this.VisiblePanel(this.panel, false);
			}
		}

		/// <summary>
		/// ルート選択の確定
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void CommitSelectRoute() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ダイアログの編集中のルート経路を更新
				this.dialog.SetEditingVirtualWire(this.editingVirtualWire);

				// 編集中のルート経路に対するバックアップをクリア
				this.backupEditingVirtualWires.Clear();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート選択のキャンセル
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void CancelSelectRoute() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {

				// バックアップがある場合
				if (this.backupEditingVirtualWires.Count >= 1) {
					// Popping until the stack is empty leaves editingVirtualWire at the oldest
					// backup: the state before the first edit since the mode started or since the
					// last commit, because CommitSelectRoute empties the stack.
					do {

						// 編集中のルート経路を一番古い値まで巻き戻す
						this.editingVirtualWire = this.backupEditingVirtualWires.Pop();
					} while (this.backupEditingVirtualWires.Count >= 1);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート選択のバックアップを作成
		/// </summary>
		private void BackupSelectRoute() {

			// ルート選択のモードである かつ ルート編集ダイアログから呼び出されていない場合
			if (this.IsSelectRouteMode() && !this.editingFromRouteDialog) {

				// 編集中のルート経路のバックアップをスタック
				this.backupEditingVirtualWires.Push(this.editingVirtualWire.Clone());
				// No backup is pushed during a pick requested by the route edit dialog, because
				// that dialog already pushed one when it opened.
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート選択のバックアップを復元
		/// </summary>
		private void RestoreSelectRoute() {

			// ルート選択のモードである かつ ルート編集ダイアログから呼び出されていない場合
			if (this.IsSelectRouteMode() && !this.editingFromRouteDialog) {
				// 最新のバックアップを取り出す
				if (this.backupEditingVirtualWires.Count >= 1) {
					// Only the newest backup is popped, which undoes one step; with an empty stack
					// nothing changes.
					this.editingVirtualWire = this.backupEditingVirtualWires.Pop();
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// True only when one step can be undone: in route mode, not during a route dialog pick,
		/// and with a backup on the stack.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private Boolean IsRestorableSelectRoute() {

			// ルート選択のモードでない場合
			if (!this.IsSelectRouteMode()) {
				return false;
			}

			// ルート編集ダイアログから呼び出されている場合
			if (this.editingFromRouteDialog) {
				return false;
			}
			var retv = this.backupEditingVirtualWires.Count >= 1;
			GC.KeepAlive(this);
			return retv;
		}

		/// <summary>
		/// Dirty means the wire differs, by Equals, from the newest backup. Outside the mode,
		/// during route dialog picks, or with no backup, the wire is not dirty.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private Boolean IsDirtySelectRoute() {

			// ルート選択のモードでない場合
			if (!this.IsSelectRouteMode()) {
				return false;
			}

			// ルート編集ダイアログから呼び出されている場合
			if (this.editingFromRouteDialog) {
				return false;
			}

			// バックアップがない場合
			if (this.backupEditingVirtualWires.Count == 0) {
				GC.KeepAlive(this);
				return false;
			}

			// 最新のバックアップと同じ場合
			if (this.editingVirtualWire.Equals(this.backupEditingVirtualWires.Peek())){
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// ルート選択が空の場合は、追加モードに切り替える
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void SwitchAddModeIfEmptyRoutes() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択が空の場合
				if (this.IsEmptyRoutes(this.editingVirtualWire)) {

					// 「追加：要素選択」のモード または 「追加：座標入力」のモード でない場合
					switch (this.panel.Mode) {
						// An empty wire can only grow, so any mode other than the two add modes is
						// switched to adding elements.
						case ElectricWireManagementMode.AddRouteEntity:
						case ElectricWireManagementMode.AddRoutePoint:
							break;
						default:
							this.panel.Mode = ElectricWireManagementMode.AddRouteEntity;
							break;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルートのプレビュー表示をオフ
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void SwitchPreviewRoutesOff() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				this.panel.PreviewRoutes = false;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート要素を追加
		/// </summary>
		private void AddRouteEntity(int index, List<FacilityEntity> entities) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// Each element takes two entries, a route and a separator, so insert positions
				// step by 2. Example: index 3 with three elements inserts at 3, 5 and 7.
				for (int i = 0, j = index; i < entities.Count; i++, j += 2) {
					this.AddRouteEntity(j, entities[i]);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート要素を追加
		/// </summary>
		private void AddRouteEntity(int index, FacilityEntity entity) {
			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				uint constructionID;

				// 追加するインデックスが 1 以上の場合は、直前のルートの工事区分を使う
				if (index >= 1) {
					// The new route takes the construction ID of the entry just before it; at
					// index 0 it takes that of the entry currently at 0, so the wire must already
					// have an entry there.
					constructionID = this.editingVirtualWire[index - 1].ConstructionID;

				// 追加するインデックスが 0 の場合
				} else {
					constructionID = this.editingVirtualWire[index].ConstructionID;
				}

				// ルート要素を挿入
				EntityKey t = entity.EntityKey;
				// The separator inserted right after the route keeps routes on odd indexes when
				// index is odd.
				this.editingVirtualWire.InsertRoute(index, constructionID, t);

				// 続けて区切りのルートを挿入
				this.editingVirtualWire.InsertRoute(index + 1, constructionID);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート座標を追加
		/// </summary>
		private void AddRoutePoint(int index, PointArray points) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// N points give N - 1 segments, each from one point to the next, placed two
				// entries apart. Example: points a, b, c at index 1 give a–b at 1 and b–c at 3.
				for (int i = 0, j = index; i < points.Count - 1; i++, j += 2) {
					Point p1;
					Point p2 = points[i + 1];
					p1 = points[i];
					this.AddRoutePoint(j, p1, p2);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート座標を追加
		/// </summary>
		private void AddRoutePoint(int index, Point s, Point e) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				uint constructionID;

				// 追加するインデックスが 1 以上の場合は、直前のルートの工事区分を使う
				if (index >= 1) {
					// The construction ID rule is the same as for element routes.
					constructionID = this.editingVirtualWire[index - 1].ConstructionID;
				// 追加するインデックスが 0 の場合
				} else {
					constructionID = this.editingVirtualWire[index].ConstructionID;
				}

				// 始点座標と終点座標のルートを挿入
				this.editingVirtualWire.InsertRoute(index, constructionID, s, e);

				// 続けて区切りのルートを挿入
				this.editingVirtualWire.InsertRoute(index + 1, constructionID);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート要素を編集
		/// </summary>
		private void EditRouteEntity(int index, List<FacilityEntity> entities) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// An empty list leaves the wire unchanged.
				if (entities.Count <= 0) {
					GC.KeepAlive(this);
					return;
				}

				// 編集中インデックスが配線の経路線の中にある場合
				if (index < this.editingVirtualWire.RouteCount) {
					// ルート要素を編集
					this.EditRouteEntity(index, entities[0]);

				// 編集中インデックスが配線の経路線の末尾の場合
				} else {
					// ルート要素を追加
					this.AddRouteEntity(index, entities[0]);
				}

				// 残りのルート要素を追加
				for (int i = 1, j = index + 2; i < entities.Count; i++, j += 2) {
					// The first element replaces the edited route, or is appended when the index
					// lies past the end; the rest are inserted after it two entries apart, so one
					// edited route can become several.
					this.AddRouteEntity(j, entities[i]);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート要素を編集
		/// </summary>
		private void EditRouteEntity(int index, FacilityEntity entity) {
			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {

				// 配線の経路を取得して、要素を設定
				IEditableVirtualElectricWireRoute route = this.editingVirtualWire[index];
				// Switching the entry to an element clears its stored points, so IsEntityRoute and
				// IsEnableRoute treat it as an element route.
				route.ExternalID = entity.ExternalID;
				route.EntityID = entity.ID;
				route.StartPoint = null;
				route.EndPoint = null;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート座標を編集
		/// </summary>
		private void EditRoutePoint(int index, PointArray points) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				if (points.Count <= 1) {
					GC.KeepAlive(this);
					return;
				}

				// 編集中インデックスが配線の経路線の中にある場合
				if (index < this.editingVirtualWire.RouteCount) {
					Point s;
					// The first two points replace or append the edited route, and every later
					// consecutive pair is inserted after it. Fewer than two points change nothing.
					Point e = points[1];
					s = points[0];

					// ルート座標を編集
					this.EditRoutePoint(index, s, e);

				// 編集中インデックスが配線の経路線の末尾の場合
				} else {
					Point e1 = points[1];
					Point s1 = points[0];

					// ルート座標を追加
					this.AddRoutePoint(index, s1, e1);
				}

				// 残りのルート座標を追加
				for (int i = 1, j = index + 2; i < points.Count - 1; i++, j += 2) {
					Point e = points[i + 1];
					Point s = points[i];

					this.AddRoutePoint(j, s, e);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート座標を編集
		/// </summary>
		private void EditRoutePoint(int index, Point s, Point e) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {

				// 配線の経路を取得して、座標を設定
				IEditableVirtualElectricWireRoute route = this.editingVirtualWire[index];
				// Zero IDs mark the entry as a coordinate route; IsEnableRoute then only checks
				// that both of its points are set.
				route.ExternalID = 0;
				route.EntityID = 0;
				route.StartPoint = s;
				route.EndPoint = e;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート座標を編集（始点）
		/// </summary>
		private void EditRouteStartPoint(int index, Point point) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// 編集中の経路の始点を変更
				IEditableVirtualElectricWireRoute route = this.editingVirtualWire[index];
				// The old start is kept so that neighbouring routes which touched it can follow.
				// The entry becomes a coordinate route, and a missing end is set to the new start,
				// which gives a zero-length segment.
				Point? oldPoint = route.StartPoint;
				route.ExternalID = 0;
				route.EntityID = 0;
				route.StartPoint = point;
				route.EndPoint = route.EndPoint ?? point;

				// 変更前の始点がない場合は終了
				if (!oldPoint.HasValue) {
					GC.KeepAlive(this);
					return;
				}

				// 前の経路を編集
				int prevIndex = index - 2;
				// Neighbouring routes lie two entries away. Any of their ends near the old point
				// moves to the new point, and that neighbour becomes a coordinate route, so the
				// joints stay connected. When there was no old start, there is nothing to follow.
				if (prevIndex >= 0) {
					IEditableVirtualElectricWireRoute prevRoute = this.editingVirtualWire[prevIndex];
					if (prevRoute.StartPoint.HasValue && prevRoute.StartPoint.Value.IsNear(oldPoint.Value)) {
						prevRoute.ExternalID = 0;
						prevRoute.EntityID = 0;
						prevRoute.StartPoint = point;
						prevRoute.EndPoint = prevRoute.EndPoint ?? point;
					}
					if (prevRoute.EndPoint.HasValue && prevRoute.EndPoint.Value.IsNear(oldPoint.Value)) {
						prevRoute.ExternalID = 0;
						prevRoute.EntityID = 0;
						prevRoute.StartPoint = prevRoute.StartPoint ?? point;
						prevRoute.EndPoint = point;
					}
				}
				// 次の経路を編集
				int nextIndex = index + 2;
				if (nextIndex < this.editingVirtualWire.RouteCount) {
					IEditableVirtualElectricWireRoute nextRoute = this.editingVirtualWire[nextIndex];
					if (nextRoute.StartPoint.HasValue && nextRoute.StartPoint.Value.IsNear(oldPoint.Value)) {
						nextRoute.ExternalID = 0;
						nextRoute.EntityID = 0;
						nextRoute.StartPoint = point;
						nextRoute.EndPoint = nextRoute.EndPoint ?? point;
					}
					if (nextRoute.EndPoint.HasValue && nextRoute.EndPoint.Value.IsNear(oldPoint.Value)) {
						nextRoute.ExternalID = 0;
						nextRoute.EntityID = 0;
						nextRoute.StartPoint = nextRoute.StartPoint ?? point;
						nextRoute.EndPoint = point;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート座標を編集（終点）
		/// </summary>
		private void EditRouteEndPoint(int index, Point point) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// 編集中の経路の終点を変更
				IEditableVirtualElectricWireRoute route = this.editingVirtualWire[index];
				// Mirror of the start-point edit: a missing start is filled with the new end, and
				// neighbours at index ± 2 with an end near the old end point follow it.
				Point? oldPoint = route.EndPoint;
				route.ExternalID = 0;
				route.EntityID = 0;
				route.StartPoint = route.StartPoint ?? point;
				route.EndPoint = point;

				// 変更前の終点がない場合は終了
				if (!oldPoint.HasValue) {
					GC.KeepAlive(this);
					return;
				}

				// 前の経路を編集
				int prevIndex = index - 2;
				if (prevIndex >= 0) {
					IEditableVirtualElectricWireRoute prevRoute = this.editingVirtualWire[prevIndex];
					if (prevRoute.StartPoint.HasValue && prevRoute.StartPoint.Value.IsNear(oldPoint.Value)) {
						prevRoute.ExternalID = 0;
						prevRoute.EntityID = 0;
						prevRoute.StartPoint = point;
						prevRoute.EndPoint = prevRoute.EndPoint ?? point;
					}
					if (prevRoute.EndPoint.HasValue && prevRoute.EndPoint.Value.IsNear(oldPoint.Value)) {
						prevRoute.ExternalID = 0;
						prevRoute.EntityID = 0;
						prevRoute.StartPoint = prevRoute.StartPoint ?? point;
						prevRoute.EndPoint = point;
					}
				}
				// 次の経路を編集
				int nextIndex = index + 2;
				if (nextIndex < this.editingVirtualWire.RouteCount) {
					IEditableVirtualElectricWireRoute nextRoute = this.editingVirtualWire[nextIndex];
					if (nextRoute.StartPoint.HasValue && nextRoute.StartPoint.Value.IsNear(oldPoint.Value)) {
						nextRoute.ExternalID = 0;
						nextRoute.EntityID = 0;
						nextRoute.StartPoint = point;
						nextRoute.EndPoint = nextRoute.EndPoint ?? point;
					}
					if (nextRoute.EndPoint.HasValue && nextRoute.EndPoint.Value.IsNear(oldPoint.Value)) {
						nextRoute.ExternalID = 0;
						nextRoute.EntityID = 0;
						nextRoute.StartPoint = nextRoute.StartPoint ?? point;
						nextRoute.EndPoint = point;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルートを削除
		/// </summary>
		private void RemoveRoute(int index) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {

				// index の 1 個後（区切りのルート）を削除
				this.editingVirtualWire.RemoveRoute(index + 1);

				// index のルートを削除
				this.editingVirtualWire.RemoveRoute(index);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルートを入替
		/// </summary>
		private void SwapRoute(int index1, int index2) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {

				// 2 つのルートを入れ替える
				this.editingVirtualWire.SwapRoute(index1, index2);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルートの形式変更
		/// </summary>
		private void ConvertRoute(int index) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Line[] routeLines = this.Document.GetVirtualElectricWireRouteLines(0, virtualWire, true);
				int count = routeLines.Length;

				// 経路の数が 0 本の場合
				if (count == 0) {
					GC.KeepAlive(this);
					return;
				}

				int num = index / 2;

				// index から求めた経路線分の番号が 経路の数より小さい場合
				if (num < count) {

					// 配線の経路を取得して、経路線分の始点終点に設定
					IEditableVirtualElectricWireRoute route = this.editingVirtualWire[index];
					// The element reference is dropped and replaced by that line's end points,
					// which turns an element route into a coordinate route along the same line.
					// Indexes beyond the line count are ignored.
					route.ExternalID = 0;
					route.EntityID = 0;
					route.StartPoint = routeLines[num].S;
					route.EndPoint = routeLines[num].E;
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 有効なルートかの判定
		/// </summary>
		/// <param name="virtualWire">配線の経路線</param>
		/// <param name="index">index</param>
		/// <returns>有効なルートかどうかを表す値。true = 座標または配線管理の要素が設定されている、false = そうでない場合</returns>
		private Boolean IsEnableRoute(IVirtualElectricWire virtualWire, int index) {
			if (virtualWire == null) {
				return false;
			}

			// Out-of-range indexes and a null wire give false.
			if (index >= 0 && index < virtualWire.RouteCount) {
				IVirtualElectricWireRoute route = virtualWire[index];
				// A route is valid when both of its points are set, or when its referenced entity
				// still exists and is an electric route element. A zero entity ID with incomplete
				// points is invalid.
				if (route.StartPoint.HasValue && route.EndPoint.HasValue) {
					GC.KeepAlive(this);
					return true;
				}
				if (route.EntityID == 0) {
					GC.KeepAlive(this);
					return false;
				}
				EntityKey key = route.EntityKey;
				var retv = IsElectricRoute(FindEntity(key));
				GC.KeepAlive(this);
				return retv;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 要素のルートかの判定
		/// </summary>
		/// <param name="virtualWire">配線の経路線</param>
		/// <param name="index">index</param>
		/// <returns>要素のルートかどうかを表す値。true = 配線管理の要素が設定されている、false = そうでない場合</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private Boolean IsEntityRoute(IVirtualElectricWire virtualWire, int index) {
			// True only for an entry referencing an existing electric route element; its points
			// are ignored.
			if (virtualWire == null) {
				return false;
			}

			if (index >= 0 && index < virtualWire.RouteCount) {
				IVirtualElectricWireRoute route = virtualWire[index];
				if (route.EntityID == 0) {
					GC.KeepAlive(this);
					return false;
				}
				EntityKey key = route.EntityKey;
				var retv = IsElectricRoute(FindEntity(key));
				GC.KeepAlive(this);
				return retv;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 座標のルートかの判定
		/// </summary>
		/// <param name="virtualWire">配線の経路線</param>
		/// <param name="index">index</param>
		/// <returns>座標のルートかどうかを表す値。true = 始点終点の座標が設定されている、false = そうでない場合</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private Boolean IsPointRoute(IVirtualElectricWire virtualWire, int index) {
			// True when both points are set, whatever the entity ID.
			if (virtualWire == null) {
				return false;
			}

			if (index >= 0 && index < virtualWire.RouteCount) {
				IVirtualElectricWireRoute route = virtualWire[index];
				if (route.StartPoint.HasValue && route.EndPoint.HasValue) {
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// ルートがすべて空か判定
		/// </summary>
		/// <param name="virtualWire">配線の経路線</param>
		/// <returns>ルートがすべて空かどうかを表す値。true = ルートがすべて空、false = そうでない場合</returns>
		private Boolean IsEmptyRoutes(IVirtualElectricWire virtualWire) {
			if (virtualWire == null) {
				return true;
			}

			// Only odd indexes are checked, since routes sit there and separators at even indexes.
			for (int i = 1; i < virtualWire.RouteCount; i += 2) {
				if (this.IsEnableRoute(virtualWire, i)) {
					return false;
				}
			}
			return true;
		}
		#endregion
		#region コントロール・トラッカー・ラバーバンド生成

		/// <summary>
		/// TryGetPrevPoint メソッド
		///  指定インデックスの手前の座標の取得を試みるメソッド
		/// </summary>
		/// <param name="index">ルートのIndex</param>
		/// <param name="p">取得した座標</param>
		/// <returns>座標を取得したかどうかを表す値。true = 座標を取得、false = 座標を取得できない</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private Boolean TryGetPrevPoint(int index, ref Point p) {

			// ルート選択のモードでない場合
			if (!this.IsSelectRouteMode()) {
				return false;
			}

			// 先頭の場合は配線の始点
			int nCount;
			Line[] routeLines;
			int routeIndex = index / 2;
			if (routeIndex <= 0) {
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Boolean retv2 = this.Document.TryGetVirtualElectricWireStartPoint(0, virtualWire, ref p);
				GC.KeepAlive(this);
				return retv2;
			}
			IEditableVirtualElectricWire routeWire = this.editingVirtualWire;
			routeLines = this.Document.GetVirtualElectricWireRouteLines(0, routeWire, false);
			nCount = routeLines.Length;
			if (nCount == 0) {
				GC.KeepAlive(this);
				return false;
			}
			if (routeIndex < nCount) {
				p = routeLines[routeIndex - 1].E;
			} else {
				p = routeLines[nCount - 1].E;
			}
			return true;
		}

		/// <summary>
		/// TryGetNextPoint メソッド
		///  指定インデックスの後ろの座標の取得を試みるメソッド
		/// </summary>
		/// <param name="index">ルートのIndex</param>
		/// <param name="p">取得した座標</param>
		/// <returns>座標を取得したかどうかを表す値。true = 座標を取得、false = 座標を取得できない</returns>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private Boolean TryGetNextPoint(Int32 index, ref Point p) {

			// ルート選択のモードでない場合
			if (!this.IsSelectRouteMode()) {
				return false;
			}

			// 末尾の場合は配線の終点
			Line[] routeLines;
			var routeIndex = index / 2;
			if (routeIndex >= this.editingVirtualWire.RouteCount / 2 - 1) {
				IEditableVirtualElectricWire endWire = this.editingVirtualWire;
				Boolean retv2 = this.Document.TryGetVirtualElectricWireEndPoint(0, endWire, ref p);
				GC.KeepAlive(this);
				return retv2;
			}
			IEditableVirtualElectricWire routeWire = this.editingVirtualWire;
			routeLines = this.Document.GetVirtualElectricWireRouteLines(0, routeWire, false);
			if (routeLines.Length == 0) {
				GC.KeepAlive(this);
				return false;
			}
			// A negative route number falls back to the start of the first line.
			if (routeIndex >= 0) {
				p = routeLines[routeIndex + 1].S;
			} else {
				p = routeLines[0].S;
			}
			return true;
		}

		/// <summary>
		/// For the edited route and its neighbours at index ± 2, collects the opposite end of each
		/// route that has an end near point; these are the points the moved end stays connected to.
		/// </summary>
		private PointArray GetEditOtherPoints(int index, Point point) {
			PointArray points = new PointArray();

			// 編集中インデックスの経路で、指定座標と反対側の座標を取得
			IEditableVirtualElectricWireRoute route = this.editingVirtualWire[index];
			if (route.StartPoint.HasValue && route.StartPoint.Value.IsNear(point) && route.EndPoint.HasValue) {
				points.Add(route.EndPoint.Value);
			} else if (route.EndPoint.HasValue && route.EndPoint.Value.IsNear(point) && route.StartPoint.HasValue) {
				points.Add(route.StartPoint.Value);
			}

			// 前の経路で、指定座標と反対側の座標を取得
			int prevIndex = index - 2;
			if (prevIndex >= 0) {
				IEditableVirtualElectricWireRoute prevRoute = this.editingVirtualWire[prevIndex];
				if (prevRoute.StartPoint.HasValue && prevRoute.StartPoint.Value.IsNear(point) && prevRoute.EndPoint.HasValue) {
					points.Add(prevRoute.EndPoint.Value);
				} else if (prevRoute.EndPoint.HasValue && prevRoute.EndPoint.Value.IsNear(point) && prevRoute.StartPoint.HasValue) {
					points.Add(prevRoute.StartPoint.Value);
				}
			}

			// 次の経路で、指定座標と反対側の座標を取得
			int nextIndex = index + 2;
			if (nextIndex < this.editingVirtualWire.RouteCount) {
				IEditableVirtualElectricWireRoute nextRoute = this.editingVirtualWire[nextIndex];
				if (nextRoute.StartPoint.HasValue && nextRoute.StartPoint.Value.IsNear(point) && nextRoute.EndPoint.HasValue) {
					points.Add(nextRoute.EndPoint.Value);
				} else if (nextRoute.EndPoint.HasValue && nextRoute.EndPoint.Value.IsNear(point) && nextRoute.StartPoint.HasValue) {
					points.Add(nextRoute.StartPoint.Value);
				}
			}
			GC.KeepAlive(this);
			return points;
		}
		#endregion
		#region トラッカー・ラバーバンド・ルート作成

		/// <summary>
		/// ルート選択のアクション開始
		/// </summary>
		private void StartSelectRouteAction() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルートプレビュー表示のモードがあれば終了する
				this.EndPreviewMode();

				// ルート選択のアクションがあれば終了する
				this.EndSelectRouteAction();

				// ルート編集ダイアログから呼び出されている場合
				if (this.editingFromRouteDialog) {

					// ルート編集ダイアログを表示
					this.ShowRouteDialog();
				// ルートのプレビューが ON の場合
				} else if (this.panel.PreviewRoutes) {

					// ルートプレビュー表示のモードを開始
					this.StartPreviewMode();

				// それ以外の場合
				} else {

					// ルート選択のパネルのモードによって処理を選択
					switch (this.panel.Mode) {
						// StartSelectRouteAction is the hub that every edit returns to. It ends
						// preview and the current step, goes back to the route edit dialog when
						// the pick came from there, starts preview when the panel asks for it, and
						// otherwise starts the step for the panel mode. The add modes append at
						// the end of the wire, with handles to move the insertion point.
						case ElectricWireManagementMode.AddRouteEntity:

							// ルートに要素を追加するアクションを開始
							this.StartAddRouteEntityAction(true);
							break;
						case ElectricWireManagementMode.AddRoutePoint:

							// ルートに座標を追加するアクションを開始
							this.StartAddRoutePointAction(true);
							break;
						case ElectricWireManagementMode.EditRoute:

							// ルートを編集するトラッカーアクションを開始
							this.StartEditRouteTrackerAction();
							break;
						case ElectricWireManagementMode.RemoveRoute:

							// ルートを削除するトラッカーアクションを開始
							this.StartRemoveRouteTrackerAction();
							break;
						case ElectricWireManagementMode.SwapRoute:

							// 入替1番目のルートを選択するトラッカーアクションを開始
							this.StartSwapRouteFirstTrackerAction();
							break;
						case ElectricWireManagementMode.ConvertRoute:

							// ルートを形式変更するトラッカーアクションを開始
							this.StartConvertRouteTrackerAction();
							break;
					}

					// ルート選択のトラッカー更新
					this.UpdateSelectRouteTrackers();

					// ルート選択のラバーバンドを更新
					this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
				}
			}
		}

		/// <summary>
		/// ルートに要素を追加する際のアクション開始
		/// </summary>
		private void StartAddRouteEntityAction(int index, Boolean withTracker) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを指定したインデックスに置き換える
				// 経路要素を指示
				// メッセージ
				this.action = withTracker ? ElectricWireManagementAction.AddRouteEntityWithTracker : ElectricWireManagementAction.AddRouteEntity;
				// editingRouteIndex is the wire index where new routes will be inserted; the add
				// trackers and OnEnter read it.
				this.editingRouteIndex = index;
				this.SelectItem = this.selectEntity;
				this.OperationMessage = withTracker ? "Select the cable rack etc. that will be the way along the way. Selecting the handle allows you to change the additional position." : "Select the cable rack etc. that will be the way along the way.";

				// トラッカーとラバーバンドを設定
				this.UpdateSelectRouteTrackers();
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// ルートに要素を追加する際のアクション開始
		/// </summary>
		private void StartAddRouteEntityAction(Boolean withTracker) {
			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// Appending uses RouteCount as the index, which places the new route after the
				// last entry.
				this.StartAddRouteEntityAction(this.editingVirtualWire.RouteCount, withTracker);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルートに座標を追加する際のアクション開始
		/// </summary>
		private void StartAddRoutePointAction(Int32 index, Boolean withTracker) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを指定したインデックスに置き換える
				// 経路座標を指示
				// メッセージ
				this.action = withTracker ? ElectricWireManagementAction.AddRoutePointWithTracker : ElectricWireManagementAction.AddRoutePoint;
				this.editingRouteIndex = index;
				this.SelectItem = this.selectPoint;
				this.OperationMessage = withTracker ? "Select two points that will be on the way. Selecting the handle allows you to change the additional position." : "Select two points that will be on the way.";

				// 配線の通過点を付加ポイントに追加して、トラッカーとラバーバンドを設定
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Boolean rightAngle = this.isRightAngleRouting;
				// The wire's current pass points are offered as additional snap points, so new
				// segments can start on the existing path.
				this.selectPoint.AddAdditionalPoint(this.Document.GetVirtualElectricWirePassPoints(0, virtualWire, rightAngle, true));
				this.UpdateSelectRouteTrackers();
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// ルートに座標を追加する際のアクション開始
		/// </summary>
		private void StartAddRoutePointAction(Boolean withTracker) {
			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				this.StartAddRoutePointAction(this.editingVirtualWire.RouteCount, withTracker);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルートを編集するトラッカーアクション開始
		/// </summary>
		private void StartEditRouteTrackerAction() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを -1 にする
				// トラッカーを指示
				// メッセージ
				this.action = ElectricWireManagementAction.EditRouteTracker;
				// No index is targeted until a handle is clicked; the handlers then start the
				// element or point edit for the clicked route.
				this.editingRouteIndex = -1;
				this.SelectItem = null;
				this.OperationMessage = "Specify the handle of the element to modify. Or specify the handle of the coordinate position to modify.";

				// トラッカーとラバーバンドを設定
				this.UpdateSelectRouteTrackers();
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// ルート要素を編集する際のアクション開始
		/// </summary>
		private void StartEditRouteEntityAction(Int32 index) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを指示したインデックスに置き換える
				// 経路要素を指示
				// メッセージ
				this.action = ElectricWireManagementAction.EditRouteEntity;
				this.editingRouteIndex = index;
				this.SelectItem = this.selectEntity;
				this.OperationMessage = "Select the cable rack etc. that will be the way along the way.";

				// トラッカーとラバーバンドを設定
				this.UpdateSelectRouteTrackers();
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// ルート座標を編集する際のアクション開始
		/// </summary>
		private void StartEditRoutePointAction(Int32 index) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを指示したインデックスに置き換える
				// 経路座標を指示
				// メッセージ
				this.action = ElectricWireManagementAction.EditRoutePoint;
				// Unlike the other starters, this one rebuilds no trackers; EndSelectRouteAction
				// has already cleared them.
				this.editingRouteIndex = index;
				this.SelectItem = this.selectPoint;
				this.OperationMessage = "Select two points that will be on the way.";

				// ラバーバンドを設定
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// 座標を編集する際のアクション開始（始点）
		/// </summary>
		private void StartEditRouteStartPointAction(Int32 index) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを指示したインデックスに置き換える
				// 移動先の座標を指示
				// メッセージ
				this.action = ElectricWireManagementAction.EditRouteStartPoint;
				this.editingRouteIndex = index;
				this.SelectItem = this.selectPoint;
				this.OperationMessage = "Specify the destination coordinates.";

				// 編集中の始点を基点に設定
				Point sp = this.editingVirtualWire[this.editingRouteIndex].StartPoint.Value;
				// The current start becomes the base point, with the direction toward the end, and
				// OnMovePoint reads it back to find the connected ends. Both points are set here,
				// because start and end handles are only made for coordinate routes.
				Point direction = this.editingVirtualWire[this.editingRouteIndex].EndPoint.Value - sp;
				this.selectPoint.SetBasePoint(sp, direction);

				// 配線の通過点を付加ポイントに追加
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Boolean rightAngle = this.isRightAngleRouting;
				this.selectPoint.AddAdditionalPoint(this.Document.GetVirtualElectricWirePassPoints(0, virtualWire, rightAngle, true));

				// ラバーバンドを設定
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// 座標を編集する際のアクション開始（終点）
		/// </summary>
		private void StartEditRouteEndPointAction(Int32 index) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを指示したインデックスに置き換える
				// 移動先の座標を指示
				// メッセージ
				this.action = ElectricWireManagementAction.EditRouteEndPoint;
				this.editingRouteIndex = index;
				this.SelectItem = this.selectPoint;
				this.OperationMessage = "Specify the destination coordinates.";

				// 編集中の終点を基点に設定
				Point sp = this.editingVirtualWire[this.editingRouteIndex].StartPoint.Value;
				// For the end edit, the base point is the current end and the direction points
				// back toward the start.
				Point basePoint = this.editingVirtualWire[this.editingRouteIndex].EndPoint.Value;
				Point direction = sp - basePoint;
				this.selectPoint.SetBasePoint(basePoint, direction);

				// 配線の通過点を付加ポイントに追加
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Boolean rightAngle = this.isRightAngleRouting;
				this.selectPoint.AddAdditionalPoint(this.Document.GetVirtualElectricWirePassPoints(0, virtualWire, rightAngle, true));

				// ラバーバンドを設定
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// ルートを削除するトラッカーアクションを開始
		/// </summary>
		private void StartRemoveRouteTrackerAction() {
			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを -1 にする
				// 矩形選択のモードでトラッカーを指示
				// メッセージ
				this.action = ElectricWireManagementAction.RemoveRouteTracker;
				this.editingRouteIndex = -1;
				// selectTracker lets several handles be picked by click or rectangle, and
				// OnSelectTracker then processes them together.
				this.SelectItem = this.selectTracker;
				this.OperationMessage = "Click or use a rectangular selection to specify the path handles to delete";

				// トラッカーとラバーバンドを設定
				this.UpdateSelectRouteTrackers();
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// 入替 1 番目のルートを選択するトラッカーアクションを開始
		/// </summary>
		private void StartSwapRouteFirstTrackerAction() {
			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを -1 にする
				// トラッカーを指示
				// メッセージ
				this.action = ElectricWireManagementAction.SwapRouteFirstTracker;
				// Swapping takes two clicks: this step records nothing, and the first click passes
				// its index on to the second step.
				this.editingRouteIndex = -1;
				this.SelectItem = null;
				this.OperationMessage = "Specify the handle for the first path to swap.";

				// トラッカーとラバーバンドを設定
				this.UpdateSelectRouteTrackers();
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// 入替 2 番目のルートを選択するトラッカーアクションを開始
		/// </summary>
		private void StartSwapRouteSecondTrackerAction(int index) {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを 1 番目のインデックスに置き換える
				// トラッカー
				// メッセージ
				this.action = ElectricWireManagementAction.SwapRouteSecondTracker;
				// editingRouteIndex holds the first pick, so the second step's trackers can leave
				// it out and the click handler can swap the two routes.
				this.editingRouteIndex = index;
				this.SelectItem = null;
				this.OperationMessage = "Specify the handle for the second path to swap.";

				// トラッカーとラバーバンドを設定
				this.UpdateSelectRouteTrackers();
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// ルートを形式変更するトラッカーアクションを開始
		/// </summary>
		private void StartConvertRouteTrackerAction() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// ルート選択のアクションを終了
				this.EndSelectRouteAction();

				// コマンドアクションのクラスメンバを設定
				// 編集中インデックスを -1 にする
				// 矩形選択のモードでトラッカーを指示
				// メッセージ
				this.action = ElectricWireManagementAction.ConvertRouteTracker;
				this.editingRouteIndex = -1;
				this.SelectItem = this.selectTracker;
				this.OperationMessage = "Click or use a rectangular selection to specify the path handles to convert to coordinates.";

				// トラッカーとラバーバンドを設定
				this.UpdateSelectRouteTrackers();
				this.SetRoutesRubber(this.editingVirtualWire, this.isRightAngleRouting);
			}
		}

		/// <summary>
		/// ルート選択のアクション終了
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ValleLia.Application.Command.ClearTracker")]
		private void EndSelectRouteAction() {
			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// 編集中インデックスをクリア
				this.editingRouteIndex = -1;
				
				// コマンドのアクションをクリアする
				// 現在の選択状態をクリアする
				// 設定済のトラッカーをクリアする
				// 座標選択のラバーバンドをクリアする
				// 座標編集のラバーバンドをクリアする
				// ルート経路のラバーバンドをクリアする
				this.ClearCommandAction();
				// Clears everything the current step set up: the index, action, picks, trackers
				// and bands. Every starter calls this first so that steps never stack.
				this.ClearSelectItems();
				base.ClearTracker();
				this.ClearSelectPointRubber();
				this.ClearEditPointRubber();
				this.ClearRoutesRubber();
			}
		}

		/// <summary>
		/// ルート選択のトラッカー更新
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ValleLia.Application.Command.ClearTracker")]
		private void UpdateSelectRouteTrackers() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				// 設定済のトラッカーをクリアする
				base.ClearTracker();

				// コマンドの要求・指示の種類で場合分け
				switch (this.action) {
					// Trackers are rebuilt from scratch for the current action; actions not listed
					// here get none.
					case ElectricWireManagementAction.AddRouteEntityWithTracker:

						// ルート要素追加のトラッカーを設定
						this.SetAddRouteEntityTrackers();
						break;
					case ElectricWireManagementAction.AddRoutePointWithTracker:

						// ルート座標追加のトラッカーを設定
						this.SetAddRoutePointTrackers();
						break;
					case ElectricWireManagementAction.EditRouteTracker:

						// ルート編集のトラッカーを設定
						this.SetEditRouteTrackers();
						break;
					case ElectricWireManagementAction.RemoveRouteTracker:

						// ルート削除のトラッカーを設定
						this.SetRemoveRouteTrackers();
						break;
					case ElectricWireManagementAction.SwapRouteFirstTracker:

						// ルート入替 1 番目のトラッカーを設定
						this.SetSwapRouteFirstTrackers();
						break;
					case ElectricWireManagementAction.SwapRouteSecondTracker:

						// ルート入替 2 番目のトラッカーを設定
						this.SetSwapRouteSecondTrackers();
						break;
					case ElectricWireManagementAction.ConvertRouteTracker:

						// ルート形式変更のトラッカーを設定
						this.SetConvertRouteTrackers();
						break;
				}
			}
		}

		/// <summary>
		/// ルート要素追加のトラッカーを設定
		/// </summary>
		private void SetAddRouteEntityTrackers() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				Tracker tracker;
				Tracker tracker2;

				// 経路線を取得する
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				// The route lines are requested from the document for the edited wire, and line i
				// is paired with wire index 2i + 1.
				Line[] lines = this.Document.GetVirtualElectricWireRouteLines(0, virtualWire, true);
				if (lines.Length == 0) {
					GC.KeepAlive(this);
					return;
				}

				// クリック時のイベントハンドラの生成
				var eh = new TrackerEventHandler(this.AddRouteEntityTrackerClicked);

				// 経路線分ごとにトラッカーを作成
				for (int i = 0, j = 1; i < lines.Length; i++, j += 2) {
					// Each valid route gets an insert handle at its start, named j (insert before
					// it), and one at its end, named j + 2 (insert after it). Handles equal to the
					// current insertion index are left out, so the chosen position shows no
					// handle. Adjacent routes share an index, so their facing handles select the
					// same position.
					if (this.IsEnableRoute(this.editingVirtualWire, j)) {
						// 経路の前が編集中インデックスでない場合に、追加位置のトラッカーを作成する
						if (j != this.editingRouteIndex) {
							tracker2 = new Tracker();
							var key2 = j;
							tracker2.Name = key2.ToString();
							tracker2.Type = TrackerType.Indexed;
							tracker2.ClientColorNo = SystemColorNo.ElCircuit1;
							tracker2.LayoutID = this.CurrentLayoutID;
							tracker2.Viewport = this.CurrentViewport;
							tracker2.Point = lines[i].S;
							tracker2.Alignment = TrackerAlignment.None;
							tracker2.ToolTipText = string.Format("Add element ({0})", i + 1);
							tracker2.Clicked += eh;
							base.AddTracker(tracker2);
						}

						// 経路の後ろが編集中インデックスでない場合に、追加位置のトラッカーを作成する
						if (j + 2 != this.editingRouteIndex) {
							tracker = new Tracker();
							var key = j + 2;
							tracker.Name = key.ToString();
							tracker.Type = TrackerType.Indexed;
							tracker.ClientColorNo = SystemColorNo.ElCircuit1;
							tracker.LayoutID = this.CurrentLayoutID;
							tracker.Viewport = this.CurrentViewport;
							tracker.Point = lines[i].E;
							tracker.Alignment = TrackerAlignment.None;
							tracker.ToolTipText = string.Format("Add element ({0})", i + 2);
							tracker.Clicked += eh;
							base.AddTracker(tracker);
						}
					}
				}
			}
		}

		/// <summary>
		/// ルート座標追加のトラッカーを設定
		/// </summary>
		private void SetAddRoutePointTrackers() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				Tracker tracker;
				Tracker tracker2;

				// 経路線を取得する
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Line[] lines = this.Document.GetVirtualElectricWireRouteLines(0, virtualWire, true);
				if (lines.Length == 0) {
					GC.KeepAlive(this);
					return;
				}

				// クリック時のイベントハンドラの生成
				var eh = new TrackerEventHandler(this.AddRoutePointTrackerClicked);

				// 経路線分ごとにトラッカーを作成
				for (int i = 0, j = 1; i < lines.Length; i++, j += 2) {
					// Same layout as the element insert handles, but wired to the point-insert
					// handler.
					if (this.IsEnableRoute(this.editingVirtualWire, j)) {
						// 経路の前が編集中インデックスでない場合に、追加位置のトラッカーを作成する
						if (j != this.editingRouteIndex) {
							tracker2 = new Tracker();
							var key2 = j;
							tracker2.Name = key2.ToString();
							tracker2.Type = TrackerType.Indexed;
							tracker2.ClientColorNo = SystemColorNo.ElCircuit1;
							tracker2.LayoutID = this.CurrentLayoutID;
							tracker2.Viewport = this.CurrentViewport;
							tracker2.Point = lines[i].S;
							tracker2.Alignment = TrackerAlignment.None;
							tracker2.ToolTipText = string.Format("Add coordinates ({0})", i + 1);
							tracker2.Clicked += eh;
							base.AddTracker(tracker2);
						}

						// 経路の後ろが編集中インデックスでない場合に、追加位置のトラッカーを作成する
						if (j + 2 != this.editingRouteIndex) {
							tracker = new Tracker();
							var key = j + 2;
							tracker.Name = key.ToString();
							tracker.Type = TrackerType.Indexed;
							tracker.ClientColorNo = SystemColorNo.ElCircuit1;
							tracker.LayoutID = this.CurrentLayoutID;
							tracker.Viewport = this.CurrentViewport;
							tracker.Point = lines[i].E;
							tracker.Alignment = TrackerAlignment.None;
							tracker.ToolTipText = string.Format("Add coordinates ({0})", i + 2);
							tracker.Clicked += eh;
							base.AddTracker(tracker);
						}
					}
				}
			}
		}

		/// <summary>
		/// ルート削除のトラッカーを設定
		/// </summary>
		private void SetRemoveRouteTrackers() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				Tracker tracker;

				// 経路線を取得する
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Line[] lines = this.Document.GetVirtualElectricWireRouteLines(0, virtualWire, true);
				if (lines.Length == 0) {
					GC.KeepAlive(this);
					return;
				}

				// クリック時のイベントハンドラの生成
				var eh = new TrackerEventHandler(this.RemoveRouteTrackerClicked);

				// 経路線分ごとにトラッカーを作成
				for (int i = 0, j = 1; i < lines.Length; i++, j += 2) {
					// One delete handle per valid route, centred on its line.
					if (this.IsEnableRoute(this.editingVirtualWire, j)) {
						// 経路線分の中点に削除用のトラッカーを作成する
						tracker = new Tracker();
						var key = j;
						tracker.Name = key.ToString();
						tracker.Type = TrackerType.Indexed;
						tracker.ClientColorNo = SystemColorNo.ErEdit;
						tracker.LayoutID = this.CurrentLayoutID;
						tracker.Viewport = this.CurrentViewport;
						Point middle = lines[i].Middle;
						tracker.Point = middle;
						tracker.Alignment = TrackerAlignment.Center;
						tracker.ToolTipText = string.Format("Delete route ({0})", i + 1);
						tracker.Clicked += eh;
						base.AddTracker(tracker);
					}
				}
			}
		}

		/// <summary>
		/// ルート編集のトラッカーを設定
		/// </summary>
		private void SetEditRouteTrackers() {
			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				Tracker tracker;
				Tracker tracker2;
				Tracker tracker3;

				// 経路線を取得する
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Line[] lines = this.Document.GetVirtualElectricWireRouteLines(0, virtualWire, true);
				if (lines.Length == 0) {
					GC.KeepAlive(this);
					return;
				}

				// クリック時のイベントハンドラの生成
				// 要素の編集、始点の編集、終点の編集
				var entityHandler = new TrackerEventHandler(this.EditRouteEntityTrackerClicked);
				var startPointHandler = new TrackerEventHandler(this.EditRouteStartPointTrackerClicked);
				var endPointHandler = new TrackerEventHandler(this.EditRouteEndPointTrackerClicked);

				// 経路線分ごとにトラッカーを作成
				for (int i = 0, j = 1; i < lines.Length; i++, j += 2) {
					// Element routes get one handle at the midpoint, for picking a replacement
					// element; coordinate routes get a handle at each end, for moving that end.
					if (this.IsEntityRoute(this.editingVirtualWire, j)) {
						// 経路線分の中点に要素編集用のトラッカーを作成する
						tracker = new Tracker();
						var key = j;
						tracker.Name = key.ToString();
						tracker.Type = TrackerType.Indexed;
						tracker.ClientColorNo = SystemColorNo.ErEdit2;
						tracker.LayoutID = this.CurrentLayoutID;
						tracker.Viewport = this.CurrentViewport;
						Point middle = lines[i].Middle;
						tracker.Point = middle;
						tracker.Alignment = TrackerAlignment.Center;
						tracker.ToolTipText = string.Format("Modify element ({0})", i + 1);
						tracker.Clicked += entityHandler;
						base.AddTracker(tracker);

					// 座標のルートの場合
					} else if (this.IsPointRoute(this.editingVirtualWire, j)) {

						// 始点座標から終点座標への向きを取得
						Point sp = this.editingVirtualWire[j].StartPoint.Value;
						// The stored start-to-end direction is compared with the drawn line's
						// vector. When Point.Valvavan of the two is negative the drawn line runs
						// the other way, so the handlers are swapped: the handle at the drawn
						// start then edits the stored end, and the other handle edits the stored
						// start.
						Point direction = this.editingVirtualWire[j].EndPoint.Value - sp;

						// 経路線分と向きが逆かどうか
						Boolean reversed = Point.Valvavan(lines[i].Vector, direction) < 0;

						// 経路線分の始点のトラッカー
						// 向きが逆の場合は終点の編集、そうでない場合は始点の編集とする
						tracker2 = new Tracker();
						var key2 = j;
						tracker2.Name = key2.ToString();
						tracker2.Type = TrackerType.Indexed;
						tracker2.ClientColorNo = SystemColorNo.ErEdit2;
						tracker2.LayoutID = this.CurrentLayoutID;
						tracker2.Viewport = this.CurrentViewport;
						tracker2.Point = lines[i].S;
						tracker2.Alignment = TrackerAlignment.None;
						tracker2.ToolTipText = string.Format("Modify start point  ({0})", i + 1);
						tracker2.Clicked += reversed ? endPointHandler : startPointHandler;
						base.AddTracker(tracker2);

						// 経路線分の終点のトラッカー
						// 向きが逆の場合は始点の編集、そうでない場合は終点の編集とする
						tracker3 = new Tracker();
						var key3 = j;
						tracker3.Name = key3.ToString();
						tracker3.Type = TrackerType.Indexed;
						tracker3.ClientColorNo = SystemColorNo.ErEdit2;
						tracker3.LayoutID = this.CurrentLayoutID;
						tracker3.Viewport = this.CurrentViewport;
						tracker3.Point = lines[i].E;
						tracker3.Alignment = TrackerAlignment.None;
						tracker3.ToolTipText = string.Format("Modify end point ({0})", i + 1);
						tracker3.Clicked += reversed ? startPointHandler : endPointHandler;
						base.AddTracker(tracker3);
					}
				}
			}
		}

		/// <summary>
		/// ルート入替 1 番目のトラッカーを設定
		/// </summary>
		private void SetSwapRouteFirstTrackers() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				Tracker tracker;

				// 経路線を取得する
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Line[] lines = this.Document.GetVirtualElectricWireRouteLines(0, virtualWire, true);
				if (lines.Length == 0) {
					GC.KeepAlive(this);
					return;
				}

				// クリック時のイベントハンドラの生成
				var eh = new TrackerEventHandler(this.SwapRouteFirstTrackerClicked);

				// 経路線分ごとにトラッカーを作成
				for (int i = 0, j = 1; i < lines.Length; i++, j += 2) {
					if (this.IsEnableRoute(this.editingVirtualWire, j)) {
						// 経路線分の中点に入替用のトラッカーを作成する
						tracker = new Tracker();
						var key = j;
						tracker.Name = key.ToString();
						// Swap handles use the Replace2nd tracker type at the midpoint of each
						// valid route.
						tracker.Type = TrackerType.Replace2nd;
						tracker.ClientColorNo = SystemColorNo.ErEdit2;
						tracker.LayoutID = this.CurrentLayoutID;
						tracker.Viewport = this.CurrentViewport;
						Point middle = lines[i].Middle;
						tracker.Point = middle;
						tracker.Alignment = TrackerAlignment.Center;
						tracker.ToolTipText = string.Format("Swap route ({0})", i + 1);
						tracker.Clicked += eh;
						base.AddTracker(tracker);
					}
				}
			}
		}

		/// <summary>
		/// ルート入替 2 番目のトラッカーを設定
		/// </summary>
		private void SetSwapRouteSecondTrackers() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				Tracker tracker;

				// 経路線を取得する
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Line[] lines = this.Document.GetVirtualElectricWireRouteLines(0, virtualWire, true);
				if (lines.Length == 0) {
					GC.KeepAlive(this);
					return;
				}

				// クリック時のイベントハンドラの生成
				var eh = new TrackerEventHandler(this.SwapRouteSecondTrackerClicked);

				// 経路線分ごとにトラッカーを作成
				for (int i = 0, j = 1; i < lines.Length; i++, j += 2) {

					// 1 番目と同じルートでない かつ 有効なルートの場合に入替用のトラッカーを作成する
					if (j != this.editingRouteIndex && this.IsEnableRoute(this.editingVirtualWire, j)) {

						// The route picked first is left out.
						tracker = new Tracker();
						var key = j;
						tracker.Name = key.ToString();
						tracker.Type = TrackerType.Replace2nd;
						tracker.ClientColorNo = SystemColorNo.ErEdit2;
						tracker.LayoutID = this.CurrentLayoutID;
						tracker.Viewport = this.CurrentViewport;
						Point middle = lines[i].Middle;
						tracker.Point = middle;
						tracker.Alignment = TrackerAlignment.Center;
						tracker.ToolTipText = string.Format("Swap route ({0})", i + 1);
						tracker.Clicked += eh;
						base.AddTracker(tracker);
					}
				}
			}
		}

		/// <summary>
		/// ルート形式変更のトラッカーを設定
		/// </summary>
		private void SetConvertRouteTrackers() {

			// ルート選択のモードである場合
			if (this.IsSelectRouteMode()) {
				Tracker tracker;

				// 経路線を取得する
				IEditableVirtualElectricWire virtualWire = this.editingVirtualWire;
				Line[] lines = this.Document.GetVirtualElectricWireRouteLines(0, virtualWire, true);
				if (lines.Length == 0) {
					GC.KeepAlive(this);
					return;
				}

				// クリック時のイベントハンドラの生成
				var eh = new TrackerEventHandler(this.ConvertRouteTrackerClicked);

				// 経路線分ごとにトラッカーを作成
				for (int i = 0, j = 1; i < lines.Length; i++, j += 2) {
					// Only element routes can be converted, since coordinate routes already hold
					// points.
					if (this.IsEntityRoute(this.editingVirtualWire, j)) {
						// 要素のルートの場合に形式変更用のトラッカーを作成する
						tracker = new Tracker();
						var key = j;
						tracker.Name = key.ToString();
						tracker.Type = TrackerType.Replace2nd;
						tracker.ClientColorNo = SystemColorNo.ErOthers;
						tracker.LayoutID = this.CurrentLayoutID;
						tracker.Viewport = this.CurrentViewport;
						Point middle = lines[i].Middle;
						tracker.Point = middle;
						tracker.Alignment = TrackerAlignment.Center;
						tracker.ToolTipText = string.Format("Convert to coordinates ({0})", i + 1);
						tracker.Clicked += eh;
						base.AddTracker(tracker);
					}
				}
			}
		}
		#endregion
		#region トラッカーのイベントメソッド
		/// <summary>
		/// ルート要素追加のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		private void AddRouteEntityTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			// Clicking an insert handle only moves the insertion index, and rebuilding the
			// trackers hides the handle for the new position and shows the previous one again.
			// Clicks are acted on only while the matching action is set.
			if (this.action == ElectricWireManagementAction.AddRouteEntityWithTracker) {
				this.editingRouteIndex = StringConvert.ToInt32(tracker.Name);	
				this.UpdateSelectRouteTrackers();
			}
		}

		/// <summary>
		/// ルート座標追加のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		private void AddRoutePointTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			if (this.action == ElectricWireManagementAction.AddRoutePointWithTracker) {
				this.editingRouteIndex = StringConvert.ToInt32(tracker.Name);
				this.UpdateSelectRouteTrackers();
			}
		}

		/// <summary>
		/// ルート要素編集のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void EditRouteEntityTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			// Each edit handle passes the route index from its name to the matching edit step.
			if (this.action == ElectricWireManagementAction.EditRouteTracker) {
				this.StartEditRouteEntityAction(StringConvert.ToInt32(tracker.Name));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート始点編集のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void EditRouteStartPointTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			if (this.action == ElectricWireManagementAction.EditRouteTracker) {
				this.StartEditRouteStartPointAction(StringConvert.ToInt32(tracker.Name));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート終点編集のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void EditRouteEndPointTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			if (this.action == ElectricWireManagementAction.EditRouteTracker) {
				this.StartEditRouteEndPointAction(StringConvert.ToInt32(tracker.Name));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート削除のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		private void RemoveRouteTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			if (this.action == ElectricWireManagementAction.RemoveRouteTracker) {
				// A backup is pushed before a single delete so that Back restores it. RemoveRoute
				// takes out the separator after the route first and then the route itself, so both
				// removals use indexes that are still valid.
				this.BackupSelectRoute();
				this.RemoveRoute(StringConvert.ToInt32(tracker.Name));

				// ルート選択が空の場合は、追加モードに切り替える
				this.SwitchAddModeIfEmptyRoutes();
				this.StartSelectRouteAction();
			}
		}

		/// <summary>
		/// ルート入替 1 番目のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.GC.KeepAlive(System.Object)")]
		private void SwapRouteFirstTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			if (this.action == ElectricWireManagementAction.SwapRouteFirstTracker) {
				this.StartSwapRouteSecondTrackerAction(StringConvert.ToInt32(tracker.Name));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルート入替 2 番目のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		private void SwapRouteSecondTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			// The first index was stored in editingRouteIndex by the first step, and one backup
			// covers the swap.
			if (this.action == ElectricWireManagementAction.SwapRouteSecondTracker) {
				this.BackupSelectRoute();
				var first = this.editingRouteIndex;
				this.SwapRoute(first, StringConvert.ToInt32(tracker.Name));
				this.StartSelectRouteAction();
			}
		}

		/// <summary>
		/// ルート形式変更のトラッカーがクリックされた
		/// </summary>
		/// <param name="tracker">クリックしたトラッカー</param>
		/// <param name="e">TrackerEventArgs</param>
		private void ConvertRouteTrackerClicked(Tracker tracker, TrackerEventArgs e) {
			// Converts the single clicked route, with a backup for Back.
			if (this.action == ElectricWireManagementAction.ConvertRouteTracker) {
				this.BackupSelectRoute();
				this.ConvertRoute(StringConvert.ToInt32(tracker.Name));
				this.StartSelectRouteAction();
			}
		}
		#endregion
		#region コントロール内でルート選択
		/// <summary>
		/// SelectRouteModeChanged イベントハンドラ
		/// </summary>
		private void SelectRouteModeChanged(Object sender, EventArgs e) {
			// Mode and preview changes on the panel both rerun StartSelectRouteAction, which reads
			// the new panel values.
			this.StartSelectRouteAction();
		}

		/// <summary>
		/// PreviewRoutesChanged イベントハンドラ
		/// </summary>
		private void PreviewRoutesChanged(Object sender, EventArgs e) {
			this.StartSelectRouteAction();
		}

		/// <summary>
		/// SelectRouteModeContextChanged イベントハンドラ
		/// </summary>
		private void SelectRouteModeContextChanged(Object sender, EventArgs e) {

			// コンテキストフォームのパネルの場合
			var p = sender as ElectricWireManagementSelectRoutePanel;
			// Changes on the context form's panel are copied onto the main panel, whose values
			// drive the behaviour.
			if (p != null) {
				// ルート選択のパネルのモードを更新
				this.panel.Mode = p.Mode;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// PreviewRoutesChangedContextChanged イベントハンドラ
		/// </summary>
		private void PreviewRoutesChangedContextChanged(Object sender, EventArgs e) {

			// コンテキストフォームのパネルの場合
			var p = sender as ElectricWireManagementSelectRoutePanel;
			if (p != null) {

				// ルート選択のパネルのルートのプレビュー表示状態を更新
				this.panel.PreviewRoutes = p.PreviewRoutes;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ShowRoutesButtonClicked イベントハンドラ
		/// </summary>
		private void ShowRoutesButtonClicked(Object sender, EventArgs e) {
			// コンテキストフォームを閉じる
			this.CloseContextForm();

			// ルート編集ダイアログを表示
			this.ShowRouteDialog();
		}

		/// <summary>
		/// ReturnButtonClicked イベントハンドラ
		/// </summary>
		private void ReturnButtonClicked(Object sender, EventArgs e) {
			// コンテキストフォームを閉じる
			this.CloseContextForm();

			// 編集中のルート経路を確定
			this.CommitSelectRoute();

			// ダイアログを表示
			this.ShowDialog();
		}
		#endregion
		#region ラバーバンド生成

		/// <summary>
		/// 座標選択中のラバーバンドを生成
		/// </summary>
		/// <param name="points">選択された配線経路座標リスト</param>
		private void SetSelectPointRubber(PointArray points) {

			// 座標を選択（配線経路座標）のラバーバンドをクリア
			this.selectPointRubber.Clear();

			// 選択済の座標から折れ線を作成
			Polyline polyline = new Polyline();
			// The point band is one open polyline drawn with pen colour 1003, pattern 1 and width
			// 1, the same pen the route lines use.
			polyline.PenColor = 1003;
			polyline.PenPattern = 1;
			polyline.PenWidth = 1;
			polyline.Points.Add(points);
			polyline.Closed = false;

			// 座標を選択（配線経路座標）のラバーバンドに折れ線を追加
			this.selectPointRubber.Add(polyline);
			this.selectPointRubber.Visible = true;
		}

		/// <summary>
		/// 選択中のポイントラバーバンドをクリア
		/// </summary>
		private void ClearSelectPointRubber() {

			// 配線経路座標ラバーバンドをクリア
			this.selectPointRubber.Clear();

			// 配線経路座標ラバーバンドを非表示
			this.selectPointRubber.Visible = false;
		}

		/// <summary>
		/// 座標編集中のポイントラバーバンドを生成
		/// </summary>
		/// <param name="point">編集中の座標</param>
		/// <param name="otherPoints">編集中の座標とつながる座標リスト</param>
		private void SetEditPointRubber(Point point, PointArray otherPoints) {

			// 配線経路座標を表示するラバーバンドのクリア
			this.editPointRubber.Clear();

			// 編集中の座標とつながる座標への線
			for (int i = 0; i < otherPoints.Count; i++) {
				Point p = otherPoints[i];
				// Connected points that coincide with the cursor are skipped, so no zero-length
				// lines are drawn.
				if (!p.IsNear(point)) {
					ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
					line.PenColor = 1003;
					line.PenPattern = 1;
					line.PenWidth = 1;
					Point p2 = otherPoints[i];
					Line lineShape = new Line(point, p2);
					line.Shape = lineShape;
					this.editPointRubber.Add(line);
				}
			}
			this.editPointRubber.Visible = true;
		}

		/// <summary>
		/// 編集中のポイントラバーバンドをクリア
		/// </summary>
		private void ClearEditPointRubber() {

			// 配線経路座標ラバーバンドをクリア
			this.editPointRubber.Clear();

			// 配線経路座標ラバーバンドを非表示
			this.editPointRubber.Visible = false;
		}

		/// <summary>
		/// 配線の経路線のラバーバンドを設定します。
		/// </summary>
		private void SetRoutesRubber(IVirtualElectricWire virtualWire, Boolean rightAngle) {
			// ルート経路のラバーバンドをクリア
			this.routesRubber.Clear();

			// ルート経路の要素を追加する
			IVirtualElectricWireRoute route;
			// Each odd entry is drawn by its kind: element routes that still resolve to electric
			// route elements are highlighted as dummy selections, and coordinate routes with both
			// points become lines. The computed path is drawn over both.
			for (int i = 1; i < virtualWire.RouteCount; i += 2) {
				route = virtualWire[i];

				// ルートが要素の場合は、選択表示
				if (route.EntityID != 0) {
					var ekey = route.EntityKey;
					if (IsElectricRoute(this.FindEntity(ekey))) {
						base.AddDummySelectEntity(route.ExternalID, route.EntityID);
					}
				// ルートが座標の場合は、線を表示
				} else {
					if (route.StartPoint.HasValue && route.EndPoint.HasValue) {
						Point e = route.EndPoint.Value;
						Point s = route.StartPoint.Value;
						this.SetRouteLineRubber(s, e);
					}
				}
			}
			this.SetRoutePathRubber(virtualWire, rightAngle);
		}

		private void SetRoutePathRubber(IVirtualElectricWire virtualWire, Boolean rightAngle) {
			// 配線の通過点を取得
			PointArray points = this.Document.GetVirtualElectricWirePassPoints(0, virtualWire, rightAngle, false);
			// Fewer than two pass points form no segment, so no path is drawn.
			if (points.Count < 2) {
				GC.KeepAlive(this);
				return;
			}

			Boolean debug = Application.get_Debug("配線管理");

			// ラバーバンド色設定
			short color = virtualWire.PreviewColor;
			// A preview colour of zero or less falls back to colour 2.
			color = (color > 0) ? color : (short)2;

			Point p = points[0];
			this.SetRouteSphereRubber(p, color, debug, false);
			// Every mod-th pass point is treated as the end of a route: block n maps to wire index
			// 2n - 1. Example with mod 3: point 3 belongs to route 1 at index 1, and point 6 to
			// route 2 at index 3. Right-angle routing uses blocks of 4.
			int mod = rightAngle ? 4 : 3;

			for (int i = 1; i < points.Count; i++) {
				Point last = points[i - 1];
				Point npoint = points[i];
				Boolean isRoute;

				// 経路の区間で、ルートが設定されているか
				if (i % mod == 0) {
					var route = (i / mod) * 2 - 1;
					isRoute = this.IsEnableRoute(virtualWire, route);
				} else {
					isRoute = false;
				}

				// 前の座標と同じでない場合
				if (!npoint.IsNear(last)) {

					// 経路の円柱と球を表示
					var highlight = debug && isRoute;
					// Repeated points draw nothing. In debug mode, the segment that ends a valid
					// route is drawn in colour 1003 instead of the preview colour.
					this.SetRouteCylinderRubber(last, npoint, color, debug, highlight);
					this.SetRouteSphereRubber(npoint, color, debug, false);
				}

				// ルートの番号を表示
				if (isRoute) {
					// The route number is drawn at the midpoint of the segment that ends the
					// route, and only for valid routes.
					var number = i / mod;
					Point middle = (last + npoint) / 2.0;
					this.SetRouteTextRubber(middle, number.ToString());
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ルート経路線のラバーバンドを作成
		/// </summary>
		/// <param name="s">始点</param>
		/// <param name="e">終点</param>
		private void SetRouteLineRubber(Point s, Point e) {
			// 2 点で線を作成
			ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
			// Coordinate routes are drawn as plain lines with the shared rubber pen.
			line.PenColor = 1003;
			line.PenPattern = 1;
			line.PenWidth = 1;
			Line lineShape = new Line(s, e);
			line.Shape = lineShape;
			this.routesRubber.Add(line);
			this.routesRubber.Visible = true;
		}

		/// <summary>
		/// ルート文字列のラバーバンドを作成
		/// </summary>
		/// <param name="p">位置</param>
		/// <param name="s">文字列</param>
		private void SetRouteTextRubber(Point p, string s) {

			// 文字設定
			ValleLia.Drawing.Text.Setting tSetting = new ValleLia.Drawing.Text.Setting();
			// Bold text of size 150 with scaling and a background, bottom-aligned at p and laid
			// along X in the XY plane.
			tSetting.FamilyName = "Microsoft Sans Serif";
			tSetting.Position = ValleLia.Drawing.Text.Alignment.Bottom;
			tSetting.Scaling = true;
			tSetting.Size = 150.0;
			tSetting.Magnification = 1.0;
			tSetting.Bold = true;
			tSetting.String = s;

			// 文字の作成
			ValleLia.Primitives.Text text = new ValleLia.Primitives.Text();
			text.PenColor = 1003;
			text.PenPattern = 1;
			text.PenWidth = 1;
			Point vector = Point.XVector;
			text.Vector = vector;
			Point normal = Point.ZVector;
			text.Normal = normal;
			text.Point = p;
			text.StandardScale = 1.0;
			text.Background = true;
			text.TypeOfText = ValleLia.Primitives.Text.DrawingType.Text;
			text.Setting = tSetting;
			this.routesRubber.Add(text);
			this.routesRubber.Visible = true;
		}

		/// <summary>
		/// 経路の球と円柱の半径。A highlighted piece (in debug mode, the segment that closes a
		/// route; the caller decides) is drawn in the route rubber colour 1003 instead of the
		/// wire's preview colour.
		/// </summary>
		private const double RoutePreviewRadius = 25.0;

		private static short GetRoutePreviewColor(short color, Boolean highlight) {
			return highlight ? (short)1003 : color;
		}

		/// <summary>
		/// 経路の通過点の球のラバーバンドを作成
		/// </summary>
		private void SetRouteSphereRubber(Point p, short color, Boolean debug, Boolean highlight) {
			ValleLia.Primitives.Sphere sphere = new ValleLia.Primitives.Sphere();
			// The colour comes from GetRoutePreviewColor, and the radius is the shared
			// RoutePreviewRadius.
			sphere.PenColor = GetRoutePreviewColor(color, highlight);
			sphere.PenPattern = 1;
			sphere.PenWidth = 1;
			sphere.Shape.Center = p;
			sphere.Shape.Normal = Point.ZVector;
			sphere.Shape.Vector = Point.XVector;
			sphere.Shape.Radius = RoutePreviewRadius;
			this.routesRubber.Add(sphere);
			this.routesRubber.Visible = true;
		}

		/// <summary>
		/// 経路の区間の円柱のラバーバンドを作成（s から e へ）
		/// </summary>
		private void SetRouteCylinderRubber(Point s, Point e, short color, Boolean debug, Boolean highlight) {
			ValleLia.Primitives.Cylinder cylinder = new ValleLia.Primitives.Cylinder();
			cylinder.PenColor = GetRoutePreviewColor(color, highlight);
			cylinder.PenPattern = 1;
			cylinder.PenWidth = 1;
			// The cylinder's axis runs from s to e, its depth is their distance, and its lower
			// face sits at s. Both callers skip coincident s and e, so the axis always has a
			// length.
			Point normal = (e - s).UnitVector();
			cylinder.ShapeOfLower.Center = s;
			cylinder.ShapeOfLower.Normal = normal;
			cylinder.ShapeOfLower.Vector = GetRoutePreviewVector(normal);
			cylinder.ShapeOfLower.Radius = RoutePreviewRadius;
			cylinder.Depth = s.Distance(e);
			this.routesRubber.Add(cylinder);
			this.routesRubber.Visible = true;
		}

		/// <summary>
		/// A unit vector square to the axis: the X axis, or the Y axis for a piece along X.
		/// </summary>
		private static Point GetRoutePreviewVector(Point normal) {
			// A reference axis that is not parallel to the cylinder axis is chosen and crossed
			// with it to get a perpendicular unit vector. Example: axis Z uses X, and Z × X = Y;
			// axis X uses Y, and X × Y = Z.
			Point axis = Point.XVector.IsParallel(normal) ? Point.YVector : Point.XVector;
			return Point.Cross(normal, axis).UnitVector();
		}

		/// <summary>
		/// プレビューの通過点の球（図面に作るプレビュー要素）
		/// </summary>
		private void CreatePreviewSphere(Point p, short color, Boolean debug, Boolean highlight) {
			// Unlike the band shapes, these are real entities created in the drawing on layer 0,
			// with a shading colour looked up from the pen colour; EndPreviewMode removes them
			// again with Undo.
			var sphere = (ValleLia.Entities.General.Sphere)this.CreateEntity(typeof(ValleLia.Entities.General.Sphere));
			sphere.LayerID = 0;
			sphere.PenColor = GetRoutePreviewColor(color, highlight);
			sphere.CGColor = (UInt32)Application.ColorSettings.ShadingColors[sphere.PenColor].Color.ToArgb();
			sphere.PenPattern = 1;
			sphere.PenWidth = 1;
			sphere.CenterPoint = p;
			sphere.Radius = RoutePreviewRadius;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// プレビューの区間の円柱（s から e へ、図面に作るプレビュー要素）
		/// </summary>
		private void CreatePreviewCylinder(Point s, Point e, short color, Boolean debug, Boolean highlight) {
			var cylinder = (ValleLia.Entities.General.Cylinder)this.CreateEntity(typeof(ValleLia.Entities.General.Cylinder));
			cylinder.LayerID = 0;
			cylinder.PenColor = GetRoutePreviewColor(color, highlight);
			cylinder.CGColor = (UInt32)Application.ColorSettings.ShadingColors[cylinder.PenColor].Color.ToArgb();
			cylinder.PenPattern = 1;
			cylinder.PenWidth = 1;
			Point normal = (e - s).UnitVector();
			cylinder.Normal = normal;
			cylinder.Vector = GetRoutePreviewVector(normal);
			cylinder.Radius = RoutePreviewRadius;
			cylinder.Depth = s.Distance(e);
			cylinder.CenterPointOfLower = s;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ルート経路のラバーバンドをクリア
		/// </summary>
		private void ClearRoutesRubber() {
			this.routesRubber.Clear();
			this.routesRubber.Visible = false;
			this.ClearDummySelectEntityWithExternal();
		}
		#endregion
		#region ルートプレビュー
		/// <summary>
		/// ルート線のプレビュー表示を開始
		/// </summary>
		private void StartPreviewMode() {
			// The preview entities are created and flushed here, and EndPreviewMode removes them
			// with Undo while the action is still PreviewRoute.
			base.SelectItem = null;
			base.OperationMessage = "Can check the trace of the set wire.";
			this.action = ElectricWireManagementAction.PreviewRoute;

			// ルート線のプレビューを作成
			this.CreatePreviewEntities();
			this.FlushUpdateEntities();
		}

		/// <summary>
		/// ルート線のプレビュー表示を終了
		/// </summary>
		private void EndPreviewMode() {
			// ルート線のプレビューモードがあれば終了する
			if (this.action == ElectricWireManagementAction.PreviewRoute) {
				// Acts only while preview is the current action; the action is cleared before
				// Undo, so a second call does nothing.
				this.ClearCommandAction();
				this.Undo();
			}

		}

		/// <summary>
		/// ルート線のプレビューを作成
		/// </summary>
		private void CreatePreviewEntities() {
			int nIndex;
			PointArray points;
			PreviewVirtualWire vWire;
			short color;
			Boolean debug, showIndex, rightAngle;
			int mod;
			Point p, last, npoint, middle;
			Boolean isRoute;

			// Outside route mode, every wire the dialog supplies is previewed; in route mode, only
			// the edited wire. Route numbers appear only when at most one wire is shown.
			var vWires = this.GetPreviewVirtualWires();
			var count = vWires.Length;

			// プレビューする配線が 1 本の場合はルートの番号を表示する
			showIndex = count <= 1;
			for (nIndex = 0; nIndex < count; nIndex++) {

				vWire = vWires[nIndex];
				rightAngle = vWire.RightAngle;
				IVirtualElectricWire wire = vWire.Wire;

				// 配線の通過点を求める
				points = this.Document.GetVirtualElectricWirePassPoints(0, wire, rightAngle, false);
				// Wires with fewer than two pass points are skipped.
				if (points.Count < 2) {
					continue;
				}

				debug = Application.get_Debug("配線管理");

				// プレビュー色の設定
				color = vWire.Wire.PreviewColor;
				color = (color > 0) ? color : (short)2;

				// 始点の球を作成
				p = points[0];
				this.CreatePreviewSphere(p, color, debug, false);

				mod = vWire.RightAngle ? 4 : 3;
				for (int i = 1; i < points.Count; i++) {

					// 前の座標と同じでない場合は円柱と球を作成
					last = points[i - 1];
					npoint = points[i];
					if (!npoint.IsNear(last)) {
						// In debug mode, every mod-th segment is highlighted; the route numbers
						// below are added only for valid routes.
						Boolean highlight = debug && (i % mod == 0);
						this.CreatePreviewCylinder(last, npoint, color, debug, highlight);
						this.CreatePreviewSphere(npoint, color, debug, false);
					}

					// ルートの番号を表示
					if (showIndex) {
						if (i % mod == 0) {
							var number = i / mod;
							// Block n maps to wire index 2n - 1, as in SetRoutePathRubber.
							isRoute = this.IsEnableRoute(vWire.Wire, number * 2 - 1);
						} else {
							isRoute = false;
						}

						if (isRoute) {
							var number = i / mod;
							middle = (last + npoint) / 2.0;
							this.CreatePreviewText(middle, number.ToString(), 10);
						}
					}
				}

				// プレビュー文字列がある場合
				if (!String.IsNullOrEmpty(vWire.Wire.PreviewText)) {

					// 配線の終点に文字を出力
					Point end = points.LastPoint;
					// The wire's preview text is placed at its last pass point, in colour 10.
					this.CreatePreviewText(end, vWire.Wire.PreviewText, 10);
				}
			}

			GC.KeepAlive(this);
		}

		private void CreatePreviewText(Point p, String s, short color) {
			// プレビュー用の文字
			ValleLia.Entities.General.Text text = (ValleLia.Entities.General.Text)this.CreateEntity(typeof(ValleLia.Entities.General.Text));
			text.LayerID = 0;
			text.PenColor = color;
			// The shading colour is looked up from the pen colour in the application colour
			// settings.
			text.CGColor = (UInt32)Application.ColorSettings.ShadingColors[color].Color.ToArgb();
			text.PenPattern = 1;
			text.PenWidth = 1;
			text.FontName = "Microsoft Sans Serif";
			Point xvector = Point.XVector;
			text.Vector = xvector;
			Point zvector = Point.ZVector;
			text.Normal = zvector;
			text.BasePoint = p;
			text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;
			text.StandardScale = 1;
			text.Size = 150;
			text.FontRatio = 1;
			text.Bold = true;
			text.Background = true;
			text.TextType = ValleLia.Primitives.Text.DrawingType.Text;
			text.StringFormat = s;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// プレビューする配線の取得
		/// </summary>
		private PreviewVirtualWire[] GetPreviewVirtualWires() {
			// ルート選択のモードでない場合は、ダイアログから取得
			if (!this.IsSelectRouteMode()) {
				var retv = this.dialog.GetPreviewVirtualWires();
				GC.KeepAlive(this);
				return retv;
			}

			// ルート選択のモードの場合は、編集中のルート経路
			PreviewVirtualWire vWire = new PreviewVirtualWire();
			// The edited wire is wrapped together with the current right-angle flag.
			vWire.Wire = this.editingVirtualWire;
			vWire.RightAngle = this.isRightAngleRouting;
			return new PreviewVirtualWire[] { vWire };
		}

		#endregion
		#region 幹線管理情報／配線管理情報の取得
		/// <summary>
		/// 幹線管理情報の取得
		/// </summary>
		private ElectricMainLineManagementInfo GetElectricMainLineManagementInfo() {
			// The main-line info is read from, and written back to, a dedicated drawing entity.
			var retv = this.GetElectricMainLineManagementInfoEntity().GetElectricMainLineManagementInfo();
			GC.KeepAlive(this);
			return retv;
		}

		/// <summary>
		/// 幹線管理情報の更新
		/// </summary>
		private void UpdateElectricMainLineManagementInfo(ElectricMainLineManagementInfo info) {
			this.GetElectricMainLineManagementInfoEntity().SetElectricMainLineManagementInfo(info);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 配線管理情報群の更新 (幹線管理情報の更新と同じく、図面のエンティティに設定する)
		/// </summary>
		private void UpdateElectricWireManagementInfos(ElectricWireManagementInfos infos) {
			// The wire infos are stored in their own drawing entity, in the same way as the
			// main-line info.
			this.GetElectricWireManagementInfosEntity().Set(infos);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 配線管理情報群の取得
		/// </summary>
		private ElectricWireManagementInfos GetElectricWireManagementInfos() {
			var retv = this.GetElectricWireManagementInfosEntity().Get();
			// routeKeys is refreshed from the loaded infos every time they are read.
			this.routeKeys = retv.GetAllRouteKeys();
			GC.KeepAlive(this);
			return retv;
		}
		#endregion
		#region 電線用途一覧の取得
		/// <summary>
		/// 電線用途一覧の取得
		/// </summary>
		private List<Purpose> GetElWirePurposes() {
			// Only electric wire purposes are kept, in the order GetSortedPurposes gives.
			var purposes = this.GetSortedPurposes();

			// 電線用途のみを抽出
			var ret = new List<Purpose>();
			foreach (Purpose purpose in purposes) {
				if (purpose.IsElWire()) {
					ret.Add(purpose);
				}

			}
			GC.KeepAlive(this);
			return ret;
		}
		#endregion
		#region 部品詳細との対応表の取得
		/// <summary>
		/// 部品詳細との対応表の取得
		/// </summary>
		private Dictionary<uint, PartsSubSet> GetPartsSubSetDictionary() {
			DbEntities col = this.FindEntities(typeof(PartsSubSet));

			var ret = new Dictionary<uint, PartsSubSet>();
			foreach (PartsSubSet subSet in col.Values) {
				// The dictionary is keyed by ID; if two subsets share an ID, the later one
				// replaces the earlier.
				ret[subSet.ID] = subSet;
			}
			GC.KeepAlive(this);
			return ret;
		}
		#endregion
		#region 画層一覧の取得
		/// <summary>
		/// 電線用途の画層一覧の取得
		/// </summary>
		internal List<Layer> GetElWireLayers() {
			DbEntities tempPurposes = this.FindEntities(typeof(Purpose));
			DbEntities purposes = new DbEntities();
			foreach (Purpose tempPurpose in tempPurposes) {
				if (tempPurpose.IsElWire()) {
					purposes.Add(tempPurpose);
				}
			}

			// 画層一覧を画層名で整列して作成
			var layers = new List<Layer>();
			foreach (var layer in this.Layers.LayerCollection) {
				// A layer is listed when its purpose is an electric wire purpose; the list is then
				// sorted by name with string.Compare, which uses the current culture.
				if (purposes.Contains(layer.PurposeID)) {
					layers.Add(layer);
				}
			}
			layers.Sort((a, b) => string.Compare(a.Name, b.Name));
			GC.KeepAlive(this);
			return layers;
		}
		#endregion
		#region 電気盤一覧の取得
		/// <summary>
		/// 電気盤一覧の取得
		/// </summary>
		private List<FacilityEntity> GetElBoards() {
			var retv = new List<FacilityEntity>();

			foreach (DbEntity dbEntity in this.Database.get_Entities(typeof(FacilityEntity))) {
				var entity = dbEntity as FacilityEntity;
				// Boards without a name are left out. Boards from external references are added
				// after the current drawing's boards, and the sort below orders them all together.
				if (entity != null && entity.IsElBoard() && !string.IsNullOrEmpty(entity.ElBoardName)) {
					retv.Add(entity);
				}
			}
			foreach (ExternalReferenceDatabases.Item xItem in this.ExternalReferenceDatabases) {
				foreach (DbEntity dbEntity in xItem.Database.get_Entities(typeof(FacilityEntity))) {
					var entity = dbEntity as FacilityEntity;
					if (entity != null && entity.IsElBoard() && !string.IsNullOrEmpty(entity.ElBoardName)) {
						retv.Add(entity);
					}
				}
			}
			retv.Sort(CompareElBoard);
			GC.KeepAlive(this);
			return retv;
		}

		/// <summary>
		/// Boards with the same name are ordered by EntityKey, so equal names still get a fixed
		/// order.
		/// </summary>
		private static int CompareElBoard(FacilityEntity fEnt1, FacilityEntity fEnt2) {
			var vlv = String.Compare(fEnt1.ElBoardName, fEnt2.ElBoardName);
			if (vlv != 0) {
				return vlv;
			}

			var vln = fEnt2.EntityKey;
			var vll = fEnt1.EntityKey;
			vlv = vll.CompareTo(vln);
			return vlv;
		}
		#endregion
		#region フィールド

		// 要素を選択
		private SelectPoint selectPoint;
		/// <summary>
		/// selectEntity picks a single start entity or route elements; selectMultiEntity picks the
		/// end entities.
		/// </summary>
		private SelectEntity selectEntity;
		private SelectEntity selectMultiEntity;

		// トラッカー
		private SelectTracker selectTracker;

		// ラバーバンド
		private RubberOfPrimitive selectPointRubber;
		/// <summary>
		/// editPointRubber shows the connections of a moved route end; routesRubber draws the
		/// edited wire's routes and path.
		/// </summary>
		private RubberOfPrimitive editPointRubber;
		private RubberOfPrimitive routesRubber;

		// コマンドのダイアログ
		private ElectricWireManagementDialog dialog;
		/// <summary>
		/// Both dialogs are created on first use and reused; the panel exists only in route
		/// selection mode.
		/// </summary>
		private ElectricWireManagementRouteDialog routeDialog;
		private ElectricWireManagementSelectRoutePanel panel;
		private ElectricWireManagementStartupMode startupMode;
		/// <summary>
		/// The current input step; most callbacks branch on it.
		/// </summary>
		private ElectricWireManagementAction action;

		// 編集中のルート経路
		private Stack<IEditableVirtualElectricWire> backupEditingVirtualWires;
		/// <summary>
		/// Non-null only in route selection mode. It holds the wire being edited, and backups of
		/// its earlier states sit on backupEditingVirtualWires with the newest on top.
		/// </summary>
		private IEditableVirtualElectricWire editingVirtualWire;
		/// <summary>
		/// The wire index targeted by the current step, or -1.
		/// </summary>
		private int editingRouteIndex;
		/// <summary>
		/// Set while a pick requested by the route edit dialog is in progress; backups are
		/// suspended, and finished steps return to that dialog.
		/// </summary>
		private Boolean editingFromRouteDialog;

		// 始点終点間を直角に配線するかどうか
		private Boolean isRightAngleRouting;

		// 配線管理経路の検索用
		private ValleLia.Tools.Lookup<EntityKey, RouteSearchItem> routeSearchItemsByLayer;
		/// <summary>
		/// Both lookups are filled together on the first query by InitializeRouteSearchItems and
		/// share the same items.
		/// </summary>
		private ValleLia.Tools.Lookup<EntityKey, RouteSearchItem> routeSearchItemsByContainer;
		/// <summary>
		/// Route keys of all wire infos, refreshed whenever the infos are read.
		/// </summary>
		private EntityKeySet routeKeys;
		#endregion
	}
}
