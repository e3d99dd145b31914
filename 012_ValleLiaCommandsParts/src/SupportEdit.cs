/*
 * Runs an interactive command that edits placed supports. The user selects supports, clicks a
 * tracker and picks a target point; all selected supports then move by the same vector, and a new
 * support can be generated beyond the outermost selected support on each route. Each selection
 * change groups the supports by route set, checks each group, and records each group's end
 * supports and the neighbor position beyond them for that generation step. While a point is being
 * picked, every cursor move cancels the pending updates and rebuilds the preview; a confirmed
 * point or a panel button commits the updates with FlushUpdateEntities, reports reselection
 * failures and clears the selection. The shared Arg object is refilled from a chosen support
 * before each change, and it feeds the parts dialog, EditSupport and the generated supports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Keeps two selections: editSelectEntity holds the supports being edited and carries their
	/// trackers, while selectPoint holds the picked target point. Assigning SelectItem switches
	/// between them and so sets the input mode. OnSelectChangedEntity rebuilds the four check flags
	/// and the per-group lists, and CreateAutoSupport reads them. When all checks pass, index i in
	/// selectedEntitiesInRoute, lastSupportInSelectedEntitiesInRoute and
	/// neighborLastSupportEntityInRoute refers to the same route group. The bool dictionary keys
	/// are directions measured against the route axis of that group's reference support.
	/// </summary>
	public class SupportEdit : SupportCommonCommand
	{
		/// <summary>
		/// 支持部材画面
		/// </summary>
		private SupportEditPartsPanel supportEditPartsPanel;
		/// <summary>
		/// 支持自動配置機能画面
		/// </summary>
		private SupportCommonModePanel supportCommonModePanel;

		/// <summary>
		/// 支持部材選択とトラッカーした支持部材
		/// </summary>
		private SelectEntity editSelectEntity;
		/// <summary>
		/// 支持部材一時選択点
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// 選択経路list (経路中間で幹線が分かれるのを想定)
		/// </summary>
		private System.Collections.Generic.List<ValleLia.Databases.DbEntities> selectedEntitiesInRoute;

		/// <summary>
		/// 選択支持隣接配置可能フラグ
		/// </summary>
		private bool isAllSupportNeighbor;
		/// <summary>
		/// 選択支持同一免震タイプフラグ
		/// </summary>
		private bool isSameAntiseismicType;
		/// <summary>
		/// 選択支持同一経路関連付けフラグ
		/// </summary>
		private bool isSupportSameRoute;
		/// <summary>
		/// 支持CreateSystem機能使用可能フラグ
		/// </summary>
		private bool canUseSupportCreateSystem;

		/// <summary>
		/// 選択した経路i内にある選択した支持の配列
		/// </summary>
		private System.Collections.Generic.List<System.Collections.Generic.Dictionary<bool, Support>> lastSupportInSelectedEntitiesInRoute;

		/// <summary>
		/// 支持部材選択した経路i内にある一番奥の支持部材の次の支持位置情報
		/// </summary>
		private System.Collections.Generic.List<
			System.Collections.Generic.Dictionary<bool, NeighborLastSupportEntityInfo>
			> neighborLastSupportEntityInRoute;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SupportEdit() : base()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="cmd">コマンド処理コード</param>
		/// <param name="args">コマンドライン引数</param>
		/// <param name="selectEntity">支持部材一時選択エンティティ</param>
		/// <returns>true:正常完了 / false:異常終了</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The incoming selection is emptied before the base initializes, so the command starts
			// with nothing preselected. The supports being edited are collected in the separate
			// editSelectEntity created below.
			selectEntity.Clear();

			base.OnInitialize(cmd, args, selectEntity);

			// 支持部材画面を生成
			this.supportEditPartsPanel = new SupportEditPartsPanel();
			// The context form wires the same two handlers in OnShownContextForm, so the panel
			// buttons and the context buttons behave identically.
			this.supportEditPartsPanel.SupportEditPartsPanelChangeSupportFlatButtonClick +=
				new EventHandler(this.SupportEditPartsPanelChangeSupportFlatButtonClickEvent);
			this.supportEditPartsPanel.SupportEditPartsPanelSteelReselectionFlatButtonClick +=
				new EventHandler(this.SupportEditPartsPanelSteelReselectionFlatButtonClickEvent);
			base.AddPanel(supportEditPartsPanel, 20);

			// 支持自動配置機能画面を生成
			this.supportCommonModePanel = new SupportCommonModePanel(args[0], false, true);
			// The mode panel is keyed by the first command-line argument, so args must hold at
			// least one element. It supplies the AutoCreateSupport and Reselection switches that
			// the point and button handlers read.
			base.AddPanel(this.supportCommonModePanel, 20);

			// 支持部材の選択生成
			this.editSelectEntity = new SelectEntity();
			this.selectPoint = new SelectPoint();

			// Both selections are set to interactive mode before OnStart hands editSelectEntity to
			// the base as the active SelectItem.
			this.editSelectEntity.SelectMode = SelectEntity.SelectModeFlags.Interactive;
			this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Interactive;

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override void OnStart()
		{
			// Frame sticker state is prepared before any StickerToFrame call made by moves, edits
			// or reselection in this command.
			InitializeFrameSticker();

			// Arg loads its stored parameters here. CreateSupportCommandArg later overwrites its
			// key, class, tab and parts parameters from a chosen support.
			this.Arg.AcquireParameters();
			base.SelectItem = this.editSelectEntity;
			base.OperationMessage = "編集する支持部材を選択してください";
		}

		/// <summary>
		/// 終了
		/// </summary>
		public override void OnEnd()
		{
			// ClearControl resets the rubber bands, both selections, the trackers and the panel
			// buttons before SelectItem is released.
			ClearControl();

			base.SelectItem = null;
			base.OnEnd();
		}

		/// <summary>
		/// 決定
		/// </summary>
		public override void OnEnter()
		{
			// Enter calls CommandEnd without flushing anything here; the point handler and the
			// button handlers flush their own updates.
			base.CommandEnd();
		}

		/// <summary>
		/// 決定ステータス
		/// </summary>
		/// <param name="status">コマンドステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻る
		/// </summary>
		public override void OnBack()
		{
			// Back works in three stages. While a target point is being picked, it drops the
			// pending preview and returns to support selection with trackers and rubber bands
			// rebuilt. Otherwise, if something has already been flushed, it undoes that step and
			// redraws. With nothing flushed, it discards pending updates and ends the command.
			var selectPoint = this.selectPoint;
			if (base.SelectItem == selectPoint)
			{
				selectPoint.Clear();
				this.selectPoint.SetBasePoint();
				base.SelectItem = this.editSelectEntity;

				base.CancelUpdateEntities();
				// Reselection failures belong to the cancelled preview, so they are cleared
				// together with it.
				this.reselectionFailedEntityIDs.Clear();

				CreateTrackers();

				base.ClearRubberItem();
				SetRubberDistanceAllSupportEntities();
				SetRubberWeightAllSupportEntities();

				base.OperationMessage = "編集する支持部材を選択してください";
			}
			else if (base.FlushCount > 0)
			{
				// After the undo, the trackers and rubber bands are rebuilt so that they match the
				// restored supports.
				base.Undo();

				CreateTrackers();

				base.ClearRubberItem();
				SetRubberDistanceAllSupportEntities();
				SetRubberWeightAllSupportEntities();

				base.OperationMessage = "編集する支持部材を選択してください";
			}
			else
			{
				// Pending updates are cancelled before CommandEnd, so nothing unflushed survives
				// the end of the command.
				base.CancelUpdateEntities();
				this.reselectionFailedEntityIDs.Clear();
				base.SelectItem = null;

				base.CommandEnd();
			}
		}

		/// <summary>
		/// 戻るステータス
		/// </summary>
		/// <param name="status">コマンドステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// モードチェンジ
		/// </summary>
		public override void OnModeChanged()
		{
			// A mode change drops the pending preview, empties both selections and returns the
			// point selection to its base state.
			base.ClearRubberItem();

			base.CancelUpdateEntities();
			this.reselectionFailedEntityIDs.Clear();

			this.editSelectEntity.Clear();
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();

			base.Invalidate();
		}

		/// <summary>
		/// ラバーバンド移動
		/// </summary>
		/// <param name="tempItem">移動先点選択</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Runs for each cursor move while picking. The previous preview's pending updates are
			// cancelled first, so each call rebuilds the preview instead of stacking onto the last
			// one.
			base.ClearRubberItem();

			base.CancelUpdateEntities();
			this.reselectionFailedEntityIDs.Clear();

			Point moveVector;
			Point basePoint = this.selectPoint.GetBasePoint();
			// The move vector runs from the clicked tracker's point to the cursor. For example, a
			// tracker at (1000,0,0) and a cursor at (1500,0,0) give (500,0,0), which
			// CreateAutoSupport applies to every selected support.
			moveVector = tempItem.Point - basePoint;

			CreateAutoSupport(moveVector);
		}

		/// <summary>
		/// ラバーバンド移動終了
		/// </summary>
		public override void OnLeavePoint()
		{
			// Leaving the drawing area discards the preview, so the supports show their committed
			// state again.
			base.ClearRubberItem();

			base.CancelUpdateEntities();
			this.reselectionFailedEntityIDs.Clear();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 点選択変更
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// A confirmed point rebuilds the edit once more from the committed state and then
			// commits it with FlushUpdateEntities.
			base.CancelUpdateEntities();
			this.reselectionFailedEntityIDs.Clear();

			// With no picked point there is nothing to apply; the pending updates were already
			// cancelled above, and point picking stays active.
			if (this.selectPoint.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			Point moveVector;
			Point basePoint = this.selectPoint.GetBasePoint();
			moveVector = this.selectPoint[0].Point - basePoint;

			CreateAutoSupport(moveVector);

			// With Reselection on, every selected support is reselected even when the vector was
			// zero and CreateAutoSupport did nothing. Their neighbors are then reselected as well.
			if (this.supportCommonModePanel.Reselection)
			{
				// 編集で移動無しでも全支持部材を再選定する
				ReselectionAllSelectedSupport();

				// 編集する支持部材の隣接支持部材を再選定する
				SupportNeighborReselection(this.editSelectEntity.GetEntities());
			}
			// The reselection error message is set after the flush. ClearControl then empties the
			// selection, and input returns to picking supports.
			base.FlushUpdateEntities();
			SetErrorMessageOfReselection();

			ClearControl();

			base.SelectItem = this.editSelectEntity;
			base.OperationMessage = "編集する支持部材を選択してください";
		}

		/// <summary>
		/// エンティティ選択中
		/// </summary>
		/// <param name="dbentity">支持部材エンティティ</param>
		/// <returns>判定結果</returns>
		public override bool OnSelectingEntity(DbEntity dbentity)
		{
			// The exact type comparison admits only entities whose runtime type is Support itself,
			// not types derived from it. The Support casts elsewhere in this class rely on this
			// filter.
			bool check = dbentity.GetType() == typeof(Support);

			GC.KeepAlive(this);

			return check;
		}

		/// <summary>
		/// エンティティ選択変更
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// The parts-panel buttons are enabled exactly when at least one support is selected.
			this.supportEditPartsPanel.ButtonEnabled = 0 < this.editSelectEntity.Count ? true : false;

			CreateTrackers();
			base.ClearRubberItem();
			SetRubberDistanceAllSupportEntities();
			SetRubberWeightAllSupportEntities();

			// The try block returns as soon as one check fails for any route group; the finally
			// still sets the panel, so auto creation is offered only when all four flags hold.
			// After a failed check, the direction and neighbor lists keep values from an earlier
			// selection, but CreateAutoSupport reads them only after the same four flags pass.
			try
			{
				// 選択した経路問わず経路リストを作成
				CreateSelectedEntitiesInRoute();

				// 選択した支持部材の機能確認
				foreach (DbEntities selectedEntities in this.selectedEntitiesInRoute)
				{
					// 選択支持同一免震タイプ確認
					this.isSameAntiseismicType = CheckSameAntiseismicType(selectedEntities);
					// The checks stop at the first failing one, so later flags keep their earlier
					// values. The AND in the finally is false all the same.
					if (!this.isSameAntiseismicType)
					{
						return;
					}
					// 選択支持隣接配置可能確認
					this.isAllSupportNeighbor = CheckAllSupportNeighbor(selectedEntities);
					if (!this.isAllSupportNeighbor)
					{
						return;
					}
					// 選択支持同一経路関連付け確認
					this.isSupportSameRoute = CheckSupportSameRoute(selectedEntities);
					if (!this.isSupportSameRoute)
					{
						return;
					}
					// 支持CreateSystem機能使用可能確認
					this.canUseSupportCreateSystem = CheckCanUseSupportCreateSystem(selectedEntities);
					if (!this.canUseSupportCreateSystem)
					{
						return;
					}
				}
				// Reached only when every group passed all four checks. For each group, the loop
				// below finds the selected support at each end of the group along its route.
				this.lastSupportInSelectedEntitiesInRoute = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<bool, Support>>();
				foreach (DbEntities selectedEntities in this.selectedEntitiesInRoute)
				{
					// The group's own IDs are handed to each neighbor search as FinishEntityIDs.
					ValleLia.Tools.UInt32Collection ids = new ValleLia.Tools.UInt32Collection();
					ids.AddRange(selectedEntities.ToIDArray());
					System.Collections.Generic.Dictionary<bool, Support> lastSupports =
						new System.Collections.Generic.Dictionary<bool, Support>();

					Point routeDirection = new Point();
					// 経路直方向の選択経路エンティティの終端支持部材を記録
					foreach (DbEntity supportEntity in selectedEntities)
					{
						Support support = supportEntity as Support;
						System.Diagnostics.Debug.Assert(support != null);

						ValleLia.Primitives.XYZAxisAndSize supportRoute;
						supportRoute = support.GetSupportRoutePrimitive();

						if (supportRoute == null)
						{
							continue;
						}

						bool isSameDirection;

						// The first support with a route primitive sets the reference direction.
						// Later supports are keyed relative to it, so supports whose route axis is
						// reversed on the same route still land under the matching direction key.
						// Supports without a route primitive are skipped entirely.
						if (routeDirection.IsEmpty())
						{
							routeDirection = supportRoute.XVector;
							isSameDirection = true;
						}
						else
						{
							isSameDirection =
								routeDirection.IsSameDirection(
									supportRoute.XVector);
						}

						FindSupportNeighborArg arg =
							new FindSupportNeighborArg();
						arg.SleeveEntitiesByRoute =
							this.supportNeighborSleeveEntitiesByRoute;
						// ExceedToEdge is set only for this end detection; the neighbor searches
						// in the other methods leave it unset.
						arg.ExceedToEdge = true;
						arg.FinishEntityIDs = ids;

						SupportNeighborInfo supportNeighborInfoStart =
							support.FindSupportNeighborInfo(true,
							arg);
						SupportNeighborInfo supportNeighborInfoEnd =
							support.FindSupportNeighborInfo(false,
							arg);

						// 経路の終端支持部材 = 支持部材隣接情報終端にエラーなし
						// 先端支持位置が末端エッジ点かを判定

						bool bundaryFind = false;
						// A support counts as last on its start side when no terminal found in
						// that direction ends at a BoundaryEdgePoint on another entity, that is,
						// an EdgeEntityID that is non-zero and not the support's own ID. The start
						// side is stored under isSameDirection.
						foreach (var supportNeighborTerminal in supportNeighborInfoStart.SupportNeighborTerminals.Values)
						{
							var count =
								supportNeighborTerminal.PassedRouteItems.Count
								- 1;
							if (supportNeighborTerminal.PassedRouteItems[count].EdgeE
								== SupportNeighborRouteEdge.BoundaryEdgePoint
								&& (supportNeighborTerminal.EdgeEntityID != 0)
								&& (supportNeighborTerminal.EdgeEntityID != support.ID))
							{
								bundaryFind = true;
								break;
							}
						}

						if (!bundaryFind)
						{
							// ContainsKey keeps the first support found for each key, so later
							// candidates for the same side are ignored.
							if (!lastSupports.ContainsKey(isSameDirection))
							{
								lastSupports[isSameDirection] = support;
							}
						}

						bool bundaryFindEnd = false;
						foreach (var supportNeighborTerminal in supportNeighborInfoEnd.SupportNeighborTerminals.Values)
						{
							var count =
								  supportNeighborTerminal.PassedRouteItems.Count
								  - 1;
							if (supportNeighborTerminal.PassedRouteItems[count].EdgeE
								== SupportNeighborRouteEdge.BoundaryEdgePoint
								&& (supportNeighborTerminal.EdgeEntityID != 0)
								&& (supportNeighborTerminal.EdgeEntityID
									!= support.ID))
							{
								bundaryFindEnd = true;
								break;
							}
						}
						// The end side is stored under the opposite key, so one support can fill
						// both keys when it is the only candidate, as a single selected support
						// does.
						if (!bundaryFindEnd)
						{
							if (!lastSupports.ContainsKey(!isSameDirection))
							{
								lastSupports[(!isSameDirection)] = support;
							}
						}
					}
					// Each group gets one dictionary. A key is missing when no support qualified
					// for that side, and CreateAutoSupport then skips that direction.
					this.lastSupportInSelectedEntitiesInRoute.Add(lastSupports);
				}

				// 支持間隔を条件を満たすかを確認して、隣接支持部材を記録
				this.neighborLastSupportEntityInRoute =
					CheckIntervalConditionAndGetNeighborLastSupportEntity();
			}
			finally
			{
				// 支持自動配置機能が使用可能かを判定
				this.supportCommonModePanel.AutoCreateSupportEnabled =
					this.isSameAntiseismicType && this.isAllSupportNeighbor &&
					this.isSupportSameRoute && this.canUseSupportCreateSystem;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンテキストフォーム表示
		/// </summary>
		/// <param name="contextForm">コンテキストフォーム</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form offers the same two actions as the parts panel and wires the same
			// handlers.
			ContextPanel contextPanel = new ContextPanel();

			string changeSupportFlatButton = "支持の変更";
			contextPanel.AddButton(changeSupportFlatButton,
				new System.EventHandler(this.SupportEditPartsPanelChangeSupportFlatButtonClickEvent));
			string ReselectionFlatButton = "鋼材の再選定";
			contextPanel.AddButton(ReselectionFlatButton,
				new System.EventHandler(this.SupportEditPartsPanelSteelReselectionFlatButtonClickEvent));

			// A separate mode panel with the same key is built for the context form and
			// initialized from the main panel.
			SupportCommonModePanel panel =
				new SupportCommonModePanel(
					this.supportCommonModePanel.Key, false, true);
			panel.InitContextPanel(this.supportCommonModePanel);

			contextPanel.AddControl(panel);
			contextForm.Panel = contextPanel;
			GC.KeepAlive(this);
		}

		#region SupportSelection

		/// <summary>
		/// 支持選定用引数取得
		/// </summary>
		/// <param name="lastSelectedSupportEntity">最奥支持</param>
		/// <returns>支持生成引数</returns>
		private SupportCommandArg CreateSupportCommandArg(
			ValleLia.Entities.Facility.Support lastSelectedSupportEntity)
		{
			// Fills the shared Arg from the given support and returns it. When the support yields
			// no key, it returns null and leaves Arg as it was. Every caller in this class ignores
			// the return value and reads this.Arg directly.
			string key =
				GetSupportCommandArgKey(lastSelectedSupportEntity);

			if (string.IsNullOrEmpty(key))
			{
				GC.KeepAlive(this);
				return null;
			}

			string partsReverse =
				lastSelectedSupportEntity.GetParameter("PartsReverse");
			this.Arg.Key = key;
			this.Arg.AntiseismicClass =
				lastSelectedSupportEntity.AntiseismicClass;
			this.Arg.SupportTab =
				GetSupportTabGroup(lastSelectedSupportEntity);

			string useOwnWeight = "UseOwnWeight";
			this.Arg.SetPartsParameters(
				useOwnWeight, lastSelectedSupportEntity.UseOwnWeight);

			string reverseAxis = "ReverseAxis";
			this.Arg.SetPartsParameters(
				reverseAxis, StringConvert.ToBoolean(partsReverse));

			// AllowHeight is set to the same fixed value on every call, whichever support is
			// given.
			this.Arg.SetPartsParameters(
				"AllowHeight", 10000.0);

			// Only non-empty selection parameter values are copied, so an empty current value
			// leaves the Arg's stored value for that key unchanged.
			foreach (ValleLia.Tools.SupportSelectionParameter supportSelectionParameter in lastSelectedSupportEntity.GetSupportSelectionParameters(this.supportNeighborSleeveEntitiesByRoute))
			{
				string newValue =
					lastSelectedSupportEntity.GetSupportSelectionParameter(
					supportSelectionParameter.Key);

				if (string.IsNullOrEmpty(newValue))
				{
					continue;
				}

				this.Arg.SetPartsParameters(
					supportSelectionParameter.Key, newValue);
			}

			GC.KeepAlive(this);
			return this.Arg;
		}
		#endregion

		#region SupportTabGroup
		/// <summary>
		/// 支持部材の種類取得
		/// </summary>
		/// <param name="supportEntity">選択した支持部材エンティティ</param>
		/// <returns>支持部材の種類</returns>
		private SupportCommandArg.SupportTabGroup GetSupportTabGroup(Support supportEntity)
		{
			SupportCommandArg.SupportTabGroup supportTabGroup;
			// Maps the two flags to four tab groups. A support of a vertical route gets a
			// ...ForPipe group, any other gets a ...ForRectDuct group, and the antiseismic flag
			// chooses between the antiseismic and the plain variant.
			if (supportEntity.IsAntiseismicSupport)
			{
				SupportCommandArg.SupportTabGroup antiseismicSupportTabGroup =
					supportEntity.IsSupportForVerticalRoute
					? SupportCommandArg.SupportTabGroup.
					  AntiseismicSupportForPipe
					: SupportCommandArg.SupportTabGroup.
					  AntiseismicSupportForRectDuct;
				supportTabGroup = antiseismicSupportTabGroup;
			}
			else
			{
				SupportCommandArg.SupportTabGroup nonAntiseismicSupportTabGroup =
					supportEntity.IsSupportForVerticalRoute
					? SupportCommandArg.SupportTabGroup.SupportForPipe
					: SupportCommandArg.SupportTabGroup.SupportForRectDuct;
				supportTabGroup = nonAntiseismicSupportTabGroup;
			}

			GC.KeepAlive(this);
			return supportTabGroup;
		}
		#endregion

		#region Tracker

		/// <summary>
		/// トラッカー生成
		/// </summary>
		private void CreateTrackers()
		{
			// Existing trackers are cleared first, so a call made after the selection was emptied,
			// as in ClearControl, leaves no trackers at all. Each selected support gets one
			// tracker at its base point.
			ClearTracker();
			ValleLia.Drawing.Tracker tracker;
			ValleLia.Drawing.Trackers trackers = new ValleLia.Drawing.Trackers();
			foreach (SelectedEntity selectedEntity in this.editSelectEntity.Items)
			{
				// トラッカーを生成
				tracker = new ValleLia.Drawing.Tracker();
				tracker.LayoutID = selectedEntity.Layout.LayoutID;
				tracker.ClientColorNo = SystemColorNo.SupportTrackerPoint;
				tracker.Viewport = selectedEntity.Viewport;
				// トラッカーの座標を算出
				Point trackerPoint = selectedEntity.Entity.GetBasePoint();
				tracker.Point = trackerPoint;
				tracker.ToolTipText = "支持部材を移動します。";

				// クリックしたらイベント発生するよう設定
				tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
				trackers.Add(tracker);
			}
			// トラッカーを登録
			base.AddTrackers(trackers);
			base.Invalidate();
		}

		/// <summary>
		/// トラッカークリックイベント
		/// </summary>
		/// <param name="tracker">トラッカー情報</param>
		/// <param name="e">トラッカーイベント引数</param>
		private void TrackerClickedEvent(ValleLia.Drawing.Tracker tracker, ValleLia.Drawing.TrackerEventArgs e)
		{
			// Clicking a tracker hides all trackers and switches input to point picking, with the
			// clicked support's base point as the base point. The selection is not narrowed, so
			// all selected supports move by the same vector.
			ClearTracker();

			SelectItem = this.selectPoint;
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint(tracker.Point);
			base.OperationMessage = "移動する位置を指定してください";
		}

		#endregion

		#region RubberDistanceAllSupportEntities

		/// <summary>
		/// ラバーバンドで選択した全支持部材の隣接距離を表示
		/// </summary>
		private void SetRubberDistanceAllSupportEntities()
		{
			// Neighbor distances for every selected support, in both directions, are gathered into
			// shared collections and drawn in a single call with the weight arguments left empty.
			System.Collections.Generic.Dictionary<uint,
				System.Collections.Generic.List<System.Tuple<ValleLia.Tools.EntityKey, uint, ContainerNode>>> rubberRouteNodesOfRouteDic =
				new System.Collections.Generic.Dictionary<uint,
					System.Collections.Generic.List<System.Tuple<ValleLia.Tools.EntityKey, uint, ContainerNode>>>();
			System.Collections.Generic.Dictionary<ContainerNode,
				System.Tuple<bool, Point>> rubberRouteTextOfRoutePointDic =
				new System.Collections.Generic.Dictionary<
					ContainerNode, System.Tuple<bool, Point>>();
			System.Collections.Generic.List<ValleLia.Drawing.RubberOfRouteText> rubberOfRouteTexts =
				new System.Collections.Generic.List<ValleLia.Drawing.RubberOfRouteText>();
			System.Collections.Generic.List<ValleLia.Databases.PartsAlignmentInfo> partsAlignmentInfos =
				new System.Collections.Generic.List<ValleLia.Databases.PartsAlignmentInfo>();
			System.Collections.Generic.List<ValleLia.Databases.PartsAlignmentInfo> weightPartsAlignmentInfos =
				new System.Collections.Generic.List<ValleLia.Databases.PartsAlignmentInfo>();

			foreach (SelectedEntity selectedEntity in editSelectEntity.Items)
			{
				// 選択した支持部材を検査
				Support support = selectedEntity.Entity as Support;
				System.Diagnostics.Debug.Assert(support != null);

				// 両方向の隣接支持部材情報を取得
				FindSupportNeighborArg arg =
							new FindSupportNeighborArg();
				arg.SleeveEntitiesByRoute =
					this.supportNeighborSleeveEntitiesByRoute;
				// Unlike the searches in OnSelectChangedEntity, this search sets
				// UseLinkedRouteEntitiesReplaced and gives no finish IDs.
				arg.UseLinkedRouteEntitiesReplaced = true;
				SupportNeighborInfo supportNeighborInfoStart =
					support.FindSupportNeighborInfo(false,
					arg);
				SupportNeighborInfo supportNeighborInfoEnd =
					support.FindSupportNeighborInfo(true,
					arg);

				this.CreateRubberDistance(rubberRouteNodesOfRouteDic, rubberRouteTextOfRoutePointDic,
					rubberOfRouteTexts, partsAlignmentInfos, support, supportNeighborInfoStart, base.CurrentViewport);

				this.CreateRubberDistance(rubberRouteNodesOfRouteDic, rubberRouteTextOfRoutePointDic,
					rubberOfRouteTexts, partsAlignmentInfos, support, supportNeighborInfoEnd, base.CurrentViewport);
			}

			// ラバーバンド部分を表示。
			this.DrawRubberWeightAndDistance(rubberRouteTextOfRoutePointDic, null, rubberOfRouteTexts,
				partsAlignmentInfos, weightPartsAlignmentInfos, base.CurrentViewport);
		}
		#endregion RubberDistanceAllSupportEntities

		#region RubberWeightAllSupportEntities

		/// <summary>
		/// ラバーバンドで選択した全支持部材の可搬重量一覧表を表示
		/// </summary>
		private void SetRubberWeightAllSupportEntities()
		{
			// Builds the weight texts for all selected supports and draws them in one call with
			// the distance arguments left empty.
			System.Collections.Generic.List<ValleLia.Drawing.RubberOfRouteText> rubberWeightTexts =
				new System.Collections.Generic.List<ValleLia.Drawing.RubberOfRouteText>();
			System.Collections.Generic.List<ValleLia.Databases.PartsAlignmentInfo> partsAlignmentInfos =
				new System.Collections.Generic.List<ValleLia.Databases.PartsAlignmentInfo>();
			System.Collections.Generic.List<ValleLia.Databases.PartsAlignmentInfo> weightPartsAlignmentInfos =
				new System.Collections.Generic.List<ValleLia.Databases.PartsAlignmentInfo>();

			foreach (SelectedEntity selectedEntity in editSelectEntity.Items)
			{
				// 選択した支持部材を検査
				Support support = selectedEntity.Entity as Support;
				System.Diagnostics.Debug.Assert(support != null);

				this.CreateRubberWeight(rubberWeightTexts, partsAlignmentInfos, weightPartsAlignmentInfos,
					support, base.CurrentViewport);
			}

			this.DrawRubberWeightAndDistance(null, rubberWeightTexts, null,
				partsAlignmentInfos, weightPartsAlignmentInfos, base.CurrentViewport);
		}
		#endregion RubberWeightAllSupportEntities

		#region ManipulateSupportEntities

		/// <summary>
		/// 支持部材の移動
		/// </summary>
		/// <param name="moveVector">移動ベクトル</param>
		private void MoveAllSupportEntities(Point moveVector)
		{
			// Each support moves by the same vector. All supports except steel brackets and
			// vertical duct brackets are then stuck to the building frame again at their new
			// position; the returned stickArch is not used further.
			foreach (SelectedEntity selectedEntity in editSelectEntity.Items)
			{
				Support support = selectedEntity.Entity as Support;
				System.Diagnostics.Debug.Assert(support != null);

				support.MoveSupport(moveVector);

				// 関連付けを見て向き付ける
				SupportFrameSticker.Architectures stickArch =
					SupportFrameSticker.Architectures.None;
				if (!support.IsSupportSteelBracket &&
					!support.IsSupportSteelVerticalBracketForDuct)
				{
					this.StickerToFrame(support, true, ref stickArch);
				}
			}
		}
		#endregion

		#region Routes

		/// <summary>
		/// Groups the selection by route set. If any selected support links to a number of routes
		/// other than one, the whole selection becomes a single group and grouping stops. Otherwise
		/// each support joins the first existing group whose route set contains its linked route,
		/// or starts a new group keyed by that route set.
		/// </summary>
		private void CreateSelectedEntitiesInRoute()
		{
			this.selectedEntitiesInRoute =
				new System.Collections.Generic.List<ValleLia.Databases.DbEntities>();

			// 経路が1本でない支持部材があれば、選択全体を一つの経路として扱う
			foreach (SelectedEntity selectedEntity in this.editSelectEntity.Items)
			{
				Support support = selectedEntity.Entity as Support;
				System.Diagnostics.Debug.Assert(support != null);

				if (support.GetLinkedRouteEntities().Count == 1)
				{
					continue;
				}

				this.selectedEntitiesInRoute.Add(this.editSelectEntity.GetEntities());
				GC.KeepAlive(this);
				return;
			}

			// 経路を拾う
			System.Collections.Generic.Dictionary<ValleLia.Databases.DbEntities, ValleLia.Databases.DbEntities> containRouteDic = new System.Collections.Generic.Dictionary<ValleLia.Databases.DbEntities, ValleLia.Databases.DbEntities>();
			foreach (SelectedEntity selectedEntity in this.editSelectEntity.Items)
			{
				Support entity = selectedEntity.Entity as Support;

				// 支持にリンクしている経路を調べ。
				foreach (ValleLia.Entities.Facility.FacilityEntity
					linkedRouteEntity in entity.GetLinkedRouteEntities())
				{
					// 経路IDが既存の経路リストに含まれていれば、その経路リストに追加
					ValleLia.Databases.DbEntities dbentities = GetRoutesOfLine(linkedRouteEntity);
					// A route that resolves to no route entities is skipped, so a support whose
					// only route yields nothing ends up in no group.
					if (dbentities == null)
					{
						continue;
					}
					bool check = false;
					foreach (ValleLia.Databases.DbEntities keyRoutes in
						containRouteDic.Keys)
					{
						if (!keyRoutes.Contains(linkedRouteEntity.ID))
						{
							continue;
						}

						containRouteDic[keyRoutes].Add(entity);
						check = true;
						break;
					}
					if (check)
					{
						continue;
					}
					// 入っていなければ追加
					containRouteDic[dbentities] = new ValleLia.Databases.DbEntities();
					containRouteDic[dbentities].Add(entity);
				}
			}

			// リストに変換
			foreach (ValleLia.Databases.DbEntities key in
				containRouteDic.Keys)
			{
				this.selectedEntitiesInRoute.Add(containRouteDic[key]);
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region CheckSelectedSupportEntity

		/// <summary>
		/// 選択した支持部材が同一免震タイプだが確認
		/// </summary>
		/// <param name="entities">選択した支持部材List</param>
		/// <returns>判定結果</returns>
		private bool CheckSameAntiseismicType(ValleLia.Databases.DbEntities entities)
		{
			// An empty group fails. Otherwise the support first in ID order sets the baseline, and
			// any support whose IsAntiseismicSupport differs from it fails the group.
			if (entities.Count <= 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 先頭の免震形状を確認
			Support baselineSupportEntity =
				entities[entities.ToIDArray()[0]] as Support;

			System.Diagnostics.Debug.Assert(baselineSupportEntity != null);

			bool baselineIsAntiseismicSupport = baselineSupportEntity.IsAntiseismicSupport;

			foreach (var support in entities)
			{
				Support supportEntity = support as Support;
				System.Diagnostics.Debug.Assert(supportEntity != null);

				if (baselineIsAntiseismicSupport != supportEntity.IsAntiseismicSupport)
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 選択した支持部材が隣接支持部材なが確認
		/// </summary>
		/// <param name="entities">選択した支持部材List</param>
		/// <returns>判定結果</returns>
		private bool CheckAllSupportNeighbor(ValleLia.Databases.DbEntities entities)
		{
			// Counts the support ends that have no selected support as a neighbor: a side counts
			// when none of its terminals' EdgeEntityIDs is in the group. A contiguous run counts
			// only its two outer ends. For example, A-B-C selected in a row gives 0 for B and 1
			// each for A and C, a total of 2, so true. Selecting A and C with B unselected between
			// them gives 2 each, a total of 4, so false. A single support gives 2.
			int noNeighborEndCount = 0;

			ValleLia.Tools.UInt32Collection finishEntityIDs =
				new ValleLia.Tools.UInt32Collection();
			finishEntityIDs.AddRange(entities.ToIDArray());

			foreach (var support in entities)
			{
				Support supportEntity = support as Support;
				System.Diagnostics.Debug.Assert(supportEntity != null);

				bool startEntityFind = false;
				// This search uses the overload that takes the sleeve table directly, without a
				// FindSupportNeighborArg.
				foreach (var supportNeighborTerminal in supportEntity.FindSupportNeighborInfo(false, this.supportNeighborSleeveEntitiesByRoute).SupportNeighborTerminals.Values)
				{
					if (finishEntityIDs.Contains(supportNeighborTerminal.EdgeEntityID))
					{
						startEntityFind = true;
						break;
					}
				}
				if (!startEntityFind)
				{
					noNeighborEndCount++;
				}

				bool endEntityFind = false;
				foreach (var supportNeighborTerminal in supportEntity.FindSupportNeighborInfo(true, this.supportNeighborSleeveEntitiesByRoute).SupportNeighborTerminals.Values)
				{
					if (finishEntityIDs.Contains(supportNeighborTerminal.EdgeEntityID))
					{
						endEntityFind = true;
						break;
					}
				}
				if (!endEntityFind)
				{
					noNeighborEndCount++;
				}
			}

			GC.KeepAlive(this);
			return 2 < noNeighborEndCount ? false : true;
		}

		/// <summary>
		/// 経路を取得
		/// </summary>
		/// <param name="linkedRouteEntity">支持にリンクした経路エンティティ</param>
		/// <returns>経路List</returns>
		private ValleLia.Databases.DbEntities GetRoutesOfLine(ValleLia.Entities.Facility.FacilityEntity linkedRouteEntity)
		{
			// Collects the route entities among the line's parallel and branching container nodes.
			// It returns null, not an empty set, when the input is null or no node resolves to a
			// route, and every caller skips that null.
			if (linkedRouteEntity == null)
			{
				return null;
			}

			ValleLia.Databases.DbEntities result = null;

			// 対象線のコンテナノードの同Z値continerNodeを取得。
			foreach (ValleLia.Entities.Facility.ContainerNode containerNode in
				linkedRouteEntity.GetContainerNode().GetNodes_ParallelNodeWithBranchingNode())
			{
				// 対象continerNodeのEntityを取得(Facilityでキャストできれば、PartsEntityではなく、継承元のPathEntityの経路線のはず)
				ValleLia.Entities.Facility.FacilityEntity f =
					base.FindEntity(containerNode.ID) as ValleLia.Entities.Facility.FacilityEntity;

				// 継承元で経路ではなかった場合から除く
				if (f == null || !f.IsRoute())
				{
					continue;
				}

				// エンティティListに追加
				if (result == null)
				{
					result = new ValleLia.Databases.DbEntities();
				}
				result.Add(f);
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 選択した支持部材が同一経路に関連付けだが確認
		/// </summary>
		/// <param name="entities">選択した支持部材List</param>
		/// <returns>判定結果</returns>
		private bool CheckSupportSameRoute(ValleLia.Databases.DbEntities entities)
		{
			// The support first in ID order is the reference, and each of its linked routes maps
			// to that route's set. Every other support must link to the same number of routes, and
			// each of its route IDs must lie in one of those sets. Example: the reference links to
			// route 10 with the set {10, 11}. A support on 11 passes, a support on 20 fails, and a
			// support linked to both 10 and 20 fails the count check.
			if (entities.Count <= 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 選択した支持部材から経路を拾う
			System.Collections.Generic.Dictionary<uint, ValleLia.Databases.DbEntities> linkedRouteById =
				new System.Collections.Generic.Dictionary<uint, ValleLia.Databases.DbEntities>();
			uint[] supportIDArray = entities.ToIDArray();
			Support lastSelectedSupportEntity =
				entities[supportIDArray[0]] as Support;
			System.Diagnostics.Debug.Assert(lastSelectedSupportEntity != null);

			foreach (ValleLia.Entities.Facility.FacilityEntity linkedRouteEntity in
				lastSelectedSupportEntity.GetLinkedRouteEntities())
			{
				ValleLia.Databases.DbEntities routeEntities =
					GetRoutesOfLine(linkedRouteEntity);

				if (routeEntities == null)
				{
					continue;
				}

				linkedRouteById[linkedRouteEntity.ID] = routeEntities;
			}

			// 経路同士の比較
			for (int i = 1; i < entities.Count; i++)
			{
				Support supportEntity =
					entities[supportIDArray[i]] as Support;

				System.Diagnostics.Debug.Assert(supportEntity != null);

				ValleLia.Databases.DbEntities linkedRouteEntities =
					supportEntity.GetLinkedRouteEntities();

				// The count is compared with the reference routes that resolved to a set. A
				// reference route with no set lowers the expected count.
				if (linkedRouteEntities.Count
					!= linkedRouteById.Keys.Count)
				{
					GC.KeepAlive(this);
					return false;
				}

				System.Collections.Generic.List<uint> checkedId =
					new System.Collections.Generic.List<uint>();
				foreach (uint id in linkedRouteEntities.ToIDArray())
				{
					bool found = false;
					foreach (uint firstSelectedRouteId in
						linkedRouteById.Keys)
					{
						if (checkedId.Contains(firstSelectedRouteId))
						{
							continue;
						}
						if (!linkedRouteById[firstSelectedRouteId].Contains(id))
						{
							continue;
						}
						found = true;
						break;
					}
					if (!found)
					{
						GC.KeepAlive(this);
						return false;
					}
					checkedId.Add(id);
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 支持CreateSystem機能使用可能が確認
		/// </summary>
		/// <param name="entities">選択した支持部材List</param>
		/// <returns>判定結果</returns>
		private bool CheckCanUseSupportCreateSystem(
			ValleLia.Databases.DbEntities entities)
		{
			// An empty group fails. Otherwise every support's command key must be accepted by
			// Support.CanUseSupportCreateSystem.
			if (entities.Count <= 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			foreach (var support in entities)
			{
				Support supportEntity = support as Support;

				System.Diagnostics.Debug.Assert(supportEntity != null);

				if ((!Support.CanUseSupportCreateSystem(
					this.GetSupportCommandArgKey(supportEntity))))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			GC.KeepAlive(this);
			return true;
		}
		#endregion

		#region SupportEndition

		/// <summary>
		/// 支持自動生成時、挿入図生成確認
		/// </summary>
		/// <param name="support">支持部材</param>
		/// <returns>判定結果</returns>
		private bool CheckAutoCreateInsert(ValleLia.Entities.Facility.Support support)
		{
			// A generated support receives inserts only when the end support it copies from has at
			// least one linked insert.
			bool result = support.GetLinkedInsertEntities().Count > 0;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 支持自動生成時、Uボルト生成確認
		/// </summary>
		/// <param name="support">支持部材</param>
		/// <returns>判定結果</returns>
		private bool CheckAutoCreateUBolt(ValleLia.Entities.Facility.Support support)
		{
			// True as soon as one linked ID resolves to a UBolt; a null link list means false.
			System.Collections.Generic.List<uint> linkList = support.GetLinkedList();
			if (linkList == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			foreach (uint id in linkList)
			{
				if (base.FindEntity(id) is UBolt)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 図挿入削除
		/// </summary>
		/// <param name="support">支持部材</param>
		private void DeleteInsert(Support support)
		{
			// Deletes every linked entity that is an Insert; a null link list leaves everything
			// unchanged.
			System.Collections.Generic.List<uint> linkList =
				support.GetLinkedList();

			if (linkList == null)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (uint id in linkList)
			{
				if (base.FindEntity(id) is Insert insertEntity)
				{
					insertEntity.Delete();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Uボルト削除
		/// </summary>
		/// <param name="support">支持部材</param>
		private void DeleteUBolt(Support support)
		{
			// Deletes every linked entity that is a UBolt, in the same way as DeleteInsert.
			System.Collections.Generic.List<uint> linkList =
				support.GetLinkedList();

			if (linkList == null)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (uint id in linkList)
			{
				if (base.FindEntity(id) is UBolt uboltEntity)
				{
					uboltEntity.Delete();
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// The support interval allowed on the route the support sits on: the route's vertical
		/// interval for a support of a vertical route, else its horizontal one, the antiseismic
		/// value for an antiseismic support. 0 when the route is no facility entity of the drawing.
		/// </summary>
		private double GetSupportInterval(
			Support support,
			uint routeID,
			ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge edgeE,
			System.Collections.Generic.List<
				ValleLia.Entities.FacilityItems.SupportNeighborRouteItem>
				routeItems)
		{
			// The antiseismic choice uses IsEnabledAntiseismicSupport. A result of 0 makes any
			// positive neighbor distance exceed the interval in
			// CheckIntervalConditionAndGetNeighborLastSupportEntity, which disables that side.
			FacilityEntity route = base.FindEntity(routeID) as FacilityEntity;
			if (route == null)
			{
				return 0.0;
			}
			bool isSeismic = support.IsEnabledAntiseismicSupport;
			return support.IsSupportForVerticalRoute ? route.GetSupportIntervalV(isSeismic) : route.GetSupportIntervalH(isSeismic);
		}

		/// <summary>
		/// 支持部材の隣接支持情報を整理
		/// </summary>
		/// <param name="isVerticalRoute">垂直経路</param>
		/// <param name="supportNeighborRouteItem">経路情報</param>
		/// <param name="routeItems">距離確認する隣接支持位置データ</param>
		private NeighborIntervalInfo GetNeighborInterval(
			bool isVerticalRoute,
			ValleLia.Entities.FacilityItems.SupportNeighborRouteItem supportNeighborRouteItem,
			System.Collections.Generic.List<
				ValleLia.Entities.FacilityItems.SupportNeighborRouteItem>
				routeItems)
		{
			// Vertical routes are measured with Distance, other routes with DistanceXY. When the
			// first item ends at a ConnectionNode, routeItems are summed from the start up to the
			// first item that ends elsewhere, and that item supplies the entity, edge, route and
			// end point. Example: horizontal items ending Connection 500, Connection 700 and
			// Boundary 300 give 1500 with the third item's data. If every item ends at a
			// connection, the sum is returned with entity ID 0, edge None and route 0.
			double routeDistance = 0.0;
			uint routeEntityID = 0;
			ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge routeEdgeE =
				ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge.None;
			uint routeID = 0;
			ValleLia.Math.Point edgePoint = new ValleLia.Math.Point();

			if (isVerticalRoute)
			{
				if (supportNeighborRouteItem.EdgeE ==
					ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge.
						ConnectionNode)
				{
					foreach (ValleLia.Entities.FacilityItems.
								SupportNeighborRouteItem
									supportNeighborRouteItemNext in routeItems)
					{
						routeDistance +=
							supportNeighborRouteItemNext.Distance;

						// 次に エッジに位置する経路が出るまで距離を加算
						if (supportNeighborRouteItemNext.EdgeE ==
							ValleLia.Entities.FacilityItems.
								SupportNeighborRouteEdge.ConnectionNode)
						{
							continue;
						}
						routeEntityID = supportNeighborRouteItemNext.EntityIDE;
						routeEdgeE = supportNeighborRouteItemNext.EdgeE;
						routeID = supportNeighborRouteItemNext.RouteID;
						edgePoint = supportNeighborRouteItemNext.E;
						break;
					}
				}
				else
				{
					routeDistance = supportNeighborRouteItem.Distance;
					routeEntityID = supportNeighborRouteItem.EntityIDE;
					routeEdgeE = supportNeighborRouteItem.EdgeE;
					routeID = supportNeighborRouteItem.RouteID;
					edgePoint = supportNeighborRouteItem.E;
				}
			}
			else
			{
				if (supportNeighborRouteItem.EdgeE ==
					ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge.
						ConnectionNode)
				{
					foreach (ValleLia.Entities.FacilityItems.
								SupportNeighborRouteItem
									supportNeighborRouteItemNext in routeItems)
					{
						routeDistance +=
							supportNeighborRouteItemNext.DistanceXY;

						// 次に エッジに位置する経路が出るまで距離を加算
						if (supportNeighborRouteItemNext.EdgeE ==
							ValleLia.Entities.FacilityItems.
								SupportNeighborRouteEdge.ConnectionNode)
						{
							continue;
						}
						routeEntityID = supportNeighborRouteItemNext.EntityIDE;
						routeEdgeE = supportNeighborRouteItemNext.EdgeE;
						routeID = supportNeighborRouteItemNext.RouteID;
						edgePoint = supportNeighborRouteItemNext.E;
						break;
					}
				}
				else
				{
					routeDistance =
						supportNeighborRouteItem.DistanceXY;
					routeEntityID = supportNeighborRouteItem.EntityIDE;
					routeEdgeE = supportNeighborRouteItem.EdgeE;
					routeID = supportNeighborRouteItem.RouteID;
					edgePoint = supportNeighborRouteItem.E;
				}
			}
			GC.KeepAlive(this);
			return new NeighborIntervalInfo(routeDistance, routeEntityID, routeEdgeE, routeID, edgePoint);
		}

		/// <summary>
		/// 支持間隔を条件を満たすかを確認して、隣接支持部材を取得
		/// </summary>
		/// <returns>条件を満たす隣接支持部材</returns>
		private System.Collections.Generic.List<
			System.Collections.Generic.Dictionary<bool, NeighborLastSupportEntityInfo>
			>
			CheckIntervalConditionAndGetNeighborLastSupportEntity()
		{
			// For each group and each direction key that has a recorded end support, searches
			// neighbors from that end support. Every terminal's distance must stay within the
			// allowed interval, and a single one over it disables the key. Otherwise the farthest
			// terminal is kept, with the allowed interval stored as its Distance. The first
			// support of the group serves as the reference for direction.
			System.Collections.Generic.List<
				System.Collections.Generic.Dictionary<bool, NeighborLastSupportEntityInfo>> ret =
				new System.Collections.Generic.List<System.Collections.Generic.Dictionary<bool, NeighborLastSupportEntityInfo>>();

			for (int i = 0; i < this.lastSupportInSelectedEntitiesInRoute.Count; i++)
			{
				System.Collections.Generic.Dictionary<bool, Support> LastSupportInSelectedEntitiesInRoute =
					this.lastSupportInSelectedEntitiesInRoute[i];

				System.Collections.Generic.List<bool> boolList
					= new System.Collections.Generic.List<bool>();
				boolList.Add(true);
				boolList.Add(false);

				Dictionary<bool, NeighborLastSupportEntityInfo> saveLastSupports = new Dictionary<bool, NeighborLastSupportEntityInfo>();
				foreach (bool keyBool in boolList)
				{
					if (LastSupportInSelectedEntitiesInRoute.ContainsKey(keyBool))
					{
						// 一番奥にある選択した支持部材
						var enumerator = this.selectedEntitiesInRoute[i].GetEnumerator();
						if (enumerator.MoveNext())
						{
							Support selectedLastSupport =
								enumerator.Current as Support;
							System.Diagnostics.Debug.Assert(
								selectedLastSupport != null);

							// 経路上の最後の支持部材
							Support lastSupport =
								LastSupportInSelectedEntitiesInRoute[keyBool];

							System.Diagnostics.Debug.Assert(
								lastSupport != null);

							// 一番奥の方の選択した支持部材
							XYZAxisAndSize selectedLastSupportRoutePrimitive =
								selectedLastSupport.GetSupportRoutePrimitive();

							// 経路上の最後の支持部材
							XYZAxisAndSize lastSupportRoutePrimitive =
								lastSupport.GetSupportRoutePrimitive();

							if (selectedLastSupportRoutePrimitive != null
								&& lastSupportRoutePrimitive != null)
							{
								// This flag is true when the two route axes are not aligned, and
								// in that case the key is inverted to get the search direction.
								// For example, key true with reversed axes searches with false.
								bool isSameDirection =
									!selectedLastSupportRoutePrimitive.XVector.
									IsSameDirection(
									lastSupportRoutePrimitive.XVector);

								double neighborInterval = 0.0;
								NeighborLastSupportEntityInfo neighborInfo = new NeighborLastSupportEntityInfo();
								bool isDirectionReverse =
									isSameDirection ? !keyBool : keyBool;

								// 支持部材隣接情報を取得
								SupportNeighborInfo supportNeighborInfo =
									lastSupport.FindSupportNeighborInfo(
									isDirectionReverse,
									this.supportNeighborSleeveEntitiesByRoute);

								foreach (var supportNeighborTerminal in
									supportNeighborInfo.SupportNeighborTerminals.Values)
								{
									// 選択した支持部材から見て、最後の支持部材を見て条件を確認。
									ValleLia.Entities.FacilityItems.SupportNeighborRouteItem supportNeighborRouteItem =
										supportNeighborTerminal.PassedRouteItems[0];

									// 所属経路の自支持部材位置を取得。
									double supportRouteSupportInterval =
										GetSupportInterval(
											lastSupport,
											supportNeighborRouteItem.RouteID,
											supportNeighborRouteItem.EdgeE,
											supportNeighborInfo.RouteItems);

									// 最後の支持部材から隣接支持部材情報を取得
									NeighborIntervalInfo neighborIntervalInfo =
										this.GetNeighborInterval(
											lastSupport.
											IsSupportForVerticalRoute,
											supportNeighborRouteItem,
											supportNeighborInfo.RouteItems);

									// 支持間隔を超えていれば条件を満たさない
									if (neighborIntervalInfo.Distance >
										supportRouteSupportInterval)
									{
										// One terminal beyond the interval disables this key and
										// ends the scan; the stored info then has Enabled false
										// and no entity.
										neighborInfo = new NeighborLastSupportEntityInfo();
										break;
									}

									// 最も遠い隣接支持位置を記録
									if (neighborIntervalInfo.Distance >=
										neighborInterval)
									{
										// Ties on distance go to the later terminal because of >=.
										// Example: with an allowed interval of 2000 and terminals
										// at 1200 and 1800, both are within 2000 and the 1800 one
										// is kept with Distance 2000. CreateAutoSupport uses that
										// 2000 as the offset from the kept edge point.
										neighborInterval =
											neighborIntervalInfo.Distance;

										Point edgePoint =
											neighborIntervalInfo.EdgePoint;

										neighborInfo =
											new NeighborLastSupportEntityInfo(
												true,
												base.FindEntity(
													neighborIntervalInfo.
														EntityID),
												supportRouteSupportInterval,
												neighborIntervalInfo.RouteID,
												edgePoint, 
												neighborIntervalInfo.EdgeE);
									}
								}

								// The key is stored only when both supports have route primitives;
								// otherwise it stays missing and CreateAutoSupport skips that
								// direction.
								saveLastSupports[keyBool] = neighborInfo;
							}
						}
					}
				}
				// One dictionary is added per group, including empty ones, so the indices stay
				// aligned with lastSupportInSelectedEntitiesInRoute.
				ret.Add(saveLastSupports);
			}
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// 経路情報Dic作成
		/// </summary>
		/// <param name="supportEntity">支持部材</param>
		private void CreateRouteDic(Support supportEntity)
		{
			// RouteDic is cleared and refilled for one support: each linked facility route maps to
			// the facility entities of its route set, and routes without a set get no entry.
			// CreateAutoSupport rebuilds it for the end support right before calling
			// CreateSupportSystem.
			RouteDic.Clear();
			// 支持部材にリンクしている経路ごとに経路リストを収集
			foreach (var linkedRouteEntity in supportEntity.GetLinkedRouteEntities())
			{
				// linkedRouteEntityが設備エンティティでなければ、continue;
				if (!(linkedRouteEntity is ValleLia.Entities.Facility.FacilityEntity strRouteEntity))
				{
					continue;
				}
				System.Collections.Generic.List<ValleLia.Entities.Facility.FacilityEntity> routeEntities = new System.Collections.Generic.List<ValleLia.Entities.Facility.FacilityEntity>();

				// 経路リストを取得。
				ValleLia.Databases.DbEntities entities =
					GetRoutesOfLine(strRouteEntity);
				if (entities != null)
				{
					foreach (var item in entities)
					{
						if (!(item is ValleLia.Entities.Facility.FacilityEntity strEntity))
						{
							continue;
						}
						routeEntities.Add(strEntity);
					}

					RouteDic.Add(strRouteEntity.ID, routeEntities);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 自動配置の支持へ渡す保温モード生成
		/// </summary>
		/// <param name="isAutoCreateUBolt">Uボルトを生成するかどうか</param>
		/// <returns>保温モード</returns>
		private CommandCommon.SupportInsulationMode GetInsulationModeForAutoSupport(bool isAutoCreateUBolt)
		{
			// Creating U-bolts forces Uncontrolled. Otherwise the parts-panel insulation setting
			// chooses Reference when checked and Manual when not.
			if (isAutoCreateUBolt)
			{
				return CommandCommon.SupportInsulationMode.Uncontrolled;
			}

			string key =
				"Cmd.Parts.SupportCreatePartsPanel.UseInsulationThicknessChecked";
			if (ValleLia.Application.Parameters.GetBoolean(key, false))
			{
				GC.KeepAlive(this);
				return CommandCommon.SupportInsulationMode.Reference;
			}

			return CommandCommon.SupportInsulationMode.Manual;
		}

		/// <summary>
		/// 支持自動作成（CreateSupportSystemを使用）
		/// </summary>
		/// <param name="moveVector">移動ベクトル</param>
		private void CreateAutoSupport(Point moveVector)
		{
			// A zero or near-zero vector does nothing, so clicking back at the tracker point
			// leaves the supports in place.
			if (moveVector.IsEmpty() || moveVector.IsNear())
			{
				GC.KeepAlive(this);
				return;
			}

			// Arg is first filled from the last selected support. Each route group below refills
			// it from its own end support.
			if (editSelectEntity.Count > 0)
			{
				Support lastSelectedSupportEntity =
					editSelectEntity[(editSelectEntity.Count - 1)].Entity as
					Support;

				CreateSupportCommandArg(lastSelectedSupportEntity);
			}

			// 部材を動かす
			this.MoveAllSupportEntities(moveVector);

			// The supports move before the auto-creation checks, so moving works even when
			// creation is switched off or a selection check failed. The finally block redraws the
			// distance rubber bands in every case.
			try
			{
				// 支持部材を自動作成しない場合 / 選択制約を満たしていない場合
				if (!this.supportCommonModePanel.AutoCreateSupport ||
					!this.isSameAntiseismicType ||
					!this.isSupportSameRoute || !this.isAllSupportNeighbor ||
					!this.canUseSupportCreateSystem)
				{
					GC.KeepAlive(this);
					return;
				}

				// 生成した支持部材IDごとの経路ID
				System.Collections.Generic.
					Dictionary<uint, ValleLia.Tools.UInt32Collection>
					routeIDsOfSupports =
					new System.Collections.Generic.Dictionary<
					uint,
					ValleLia.Tools.UInt32Collection>();

				for (int i = 0;
					i < this.lastSupportInSelectedEntitiesInRoute.Count; i++)
				{
					System.Collections.Generic.
						Dictionary<bool, Support>
						lastSupportInSelectedEntitiesInRoute =
						this.lastSupportInSelectedEntitiesInRoute[i];

					var enumerator = this.selectedEntitiesInRoute[i].GetEnumerator();
					if (!enumerator.MoveNext())
					{
						continue;
					}

					Support selectedSupport =
						enumerator.Current as Support;
					System.Diagnostics.Debug.Assert(selectedSupport != null);
					ValleLia.Primitives.XYZAxisAndSize supportRoute =
						selectedSupport.GetSupportRoutePrimitive();

					if (supportRoute == null)
					{
						continue;
					}
					// 経路直方向と、Moveベクトルの比較
					bool isSameDirection = Point.Valvavan(moveVector, supportRoute.XVector) > 0.0;

					// The sign of Point.Valvavan for the move vector and the group's reference
					// route axis, computed just above, chooses the direction key, and with it
					// which recorded end support is extended.
					System.Collections.Generic.
						Dictionary<bool, NeighborLastSupportEntityInfo>
						neighborLastSupports =
						this.neighborLastSupportEntityInRoute[i];

					if (!lastSupportInSelectedEntitiesInRoute.ContainsKey(isSameDirection))
					{
						continue;
					}
					Support lastSupportEntity =
						lastSupportInSelectedEntitiesInRoute[
							isSameDirection
						];
					if (lastSupportEntity == null)
					{
						continue;
					}

					this.CreateSupportCommandArg(lastSupportEntity);

					if (neighborLastSupports.ContainsKey(isSameDirection))
					{
						if (neighborLastSupports[isSameDirection] != null && neighborLastSupports[isSameDirection].Enabled)
						{
							// The end support's normal and vector give the section axis shared by
							// every support generated for this group.
							ValleLia.Math.Matrix sectionAxis =
								ValleLia.Math.Matrix.FromPlane(
								lastSupportEntity.Normal,
								lastSupportEntity.Vector);

							// 生成
							ValleLia.Databases.DbEntities entities =
										new ValleLia.Databases.DbEntities();

							Support neighborSupport =
								neighborLastSupports[isSameDirection].Entity as Support;
							// The insert and U-bolt flags come from the end support, so generated
							// supports receive them only when it has them.
							bool isAutoCreateInsert = this.CheckAutoCreateInsert(lastSupportEntity);
							bool isAutoCreateUBolt = this.CheckAutoCreateUBolt(lastSupportEntity);

							bool midPointCreated = false;
							// 隣接支持部材がなければ端点を基準に生成する。
							if (neighborSupport == null)
							{
								// With no neighbor support, a new support is placed relative to
								// the recorded edge point. unitDirction follows the reference axis
								// and is reversed for the false key.
								Point edgePoint =
									neighborLastSupports[isSameDirection].EdgePoint;

								// 経路方向に従って方向設定
								Point unitDirction =
									supportRoute.XVector;
								if (!isSameDirection)
								{
									unitDirction.Reverse();
								}

								// For edges other than a terminal edge, the neighbor search is
								// rerun after the move. If it still yields an enabled result with
								// the same neighbor entity (both none, or the same ID), this group
								// is skipped and nothing is generated for it.
								if (neighborLastSupports[isSameDirection].EdgeE != ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge.TerminalEdgePoint)
								{
									// 隣接支持部材情報が変わっていなければ生成しない
									var lastSupportInfo = CheckIntervalConditionAndGetNeighborLastSupportEntity()[i];
									if (lastSupportInfo.ContainsKey(isSameDirection)
										&& lastSupportInfo[isSameDirection] != null
										&& lastSupportInfo[isSameDirection].Enabled)
									{
										if (((neighborLastSupports[isSameDirection].Entity == null) && (lastSupportInfo[isSameDirection].Entity == null))
											|| ((neighborLastSupports[isSameDirection].Entity != null) && (lastSupportInfo[isSameDirection].Entity != null) &&
											(neighborLastSupports[isSameDirection].Entity.ID == lastSupportInfo[isSameDirection].Entity.ID))
											)
										{
											// This continue skips only this route group. Route
											// groups after this one are still processed in this
											// call.
											continue;
										}
									}

									// 端点から支持間隔の位置に支持部材を生成する。
									Point basePoint =
										unitDirction *
										neighborLastSupports[
											isSameDirection]
												.Distance;
									// Example: edge point (5000,0,0), unit direction (1,0,0) and
									// Distance 2000 place the new support at (7000,0,0) on the
									// recorded route. Its route IDs are kept in routeIDsOfSupports
									// for the later reselection.
									ValleLia.Tools.UInt32Collection supportRouteIdList = null;
									Point supportLoc = edgePoint + basePoint;

									neighborSupport =
										base.CreateSupport(
											neighborLastSupports[
											isSameDirection].RouteID,
											supportLoc,
											sectionAxis,
											this.GetInsulationModeForAutoSupport(
											isAutoCreateUBolt),
											ref supportRouteIdList);
									entities.Add(neighborSupport);
									routeIDsOfSupports[neighborSupport.ID] = supportRouteIdList;
								}
								else
								{
									// 方向ベクトルを逆にして端点の内側に仮の支持部材を生成する。
									unitDirction.Reverse();
									// At a terminal edge, a helper support is placed at the edge
									// point plus the reversed direction times 1 and flagged
									// midPointCreated. It serves only as an anchor for
									// CreateSupportSystem and is deleted afterwards.
									Point basePoint = unitDirction * 1;
									Point supportLoc = edgePoint + basePoint;

									neighborSupport =
										base.CreateSupport(
											neighborLastSupports[
											isSameDirection].RouteID,
											supportLoc,
											sectionAxis,
											this.GetInsulationModeForAutoSupport(
											false));
									midPointCreated = true;
								}
							}

							// RouteDic is rebuilt for the end support before the supports are
							// created.
							this.CreateRouteDic(lastSupportEntity);

							// 免震支持であるかどうか
							bool isAntiseismicClass =
								lastSupportEntity.
										AntiseismicClass ==
								ValleLia.Tools.
									SupportSelectionAntiseismicClass.
									None
									? false
									: true;

							// 垂直配管であるかどうか
							bool isVerticalRoute =
								lastSupportEntity.IsSupportForVerticalRoute;

							// 末端支持であるかどうか
							bool isSupportTerminal =
								lastSupportEntity.
									GetLinkedRouteEntities().
									Count == 1
								? true
								: false;

							// 支持を作成して、配列に渡す
							foreach (uint supportRouteId in
								neighborSupport.GetLinkedRouteEntities().ToIDArray())
							{
								// CreateSupportSystem runs once for each route linked to the
								// neighbor or helper support, with both supports passed.
								// !isSupportTerminal is true when the end support links to more
								// than one route.
								ValleLia.Databases.DbEntities createdSupports =
									base.CreateSupportSystem(
										neighborSupport,
										lastSupportEntity,
										supportRouteId,
										sectionAxis,
										this.GetInsulationModeForAutoSupport(isAutoCreateUBolt),
										isAntiseismicClass,
										isVerticalRoute,
										!isSupportTerminal,
										this.supportNeighborSleeveEntitiesByRoute,
										routeIDsOfSupports);

								// 生成支持配列に登録
								entities.Add(createdSupports);
							}

							// 仮に生成した支持部材は削除
							if (midPointCreated)
							{
								// The helper support is deleted after generation, so only the
								// supports returned by CreateSupportSystem remain.
								neighborSupport.Delete();
							}

							// 属性値の継承
							this.CopySupportEntityProperty(
								lastSupportEntity, entities,
								isAutoCreateInsert,
								isAutoCreateUBolt, routeIDsOfSupports);

							// The exemption rule runs last, on the full set of generated supports
							// after they received the end support's properties.
							this.DeleteSupportsByExemptionRule(
								entities);
						}
					}
				}
			}
			finally
			{
				// Runs even after the early return above, so the moved supports always show
				// current neighbor distances.
				this.SetRubberDistanceAllSupportEntities();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択支持を参照して、自動生成
		/// </summary>
		/// <param name="srcSupportEntity">参考支持部材</param>
		/// <param name="dstEntities">支持List</param>
		/// <param name="isAutoCreateInsert">自動図挿入するかどうか</param>
		/// <param name="isAutoCreateUBolt">自動Uボルト生成するかどうか</param>
		/// <param name="routeIDsOfSupports">支持部材IDごとの経路ID</param>
		private void CopySupportEntityProperty(
			Support srcSupportEntity,
			ValleLia.Databases.DbEntities dstEntities,
			bool isAutoCreateInsert, bool isAutoCreateUBolt,
			System.Collections.Generic.Dictionary<uint, ValleLia.Tools.UInt32Collection> routeIDsOfSupports)
		{
			// Only Support entries of dstEntities are processed. Each one receives the source's
			// layer, pen and paint, its selection parameters except weights, and a frame stick.
			// When SizeCheck is stored as false, each is also reselected against its recorded
			// route IDs.
			ValleLia.Tools.UInt32Collection supporteRouteList = null;
			foreach (ValleLia.Databases.DbEntity dst in dstEntities)
			{
				// 支持部材を検査
				if (!(dst is Support dstEntity))
				{
					continue;
				}

				// 色とかつける
				dstEntity.LayerID = srcSupportEntity.LayerID;
				dstEntity.PenColor = srcSupportEntity.PenColor;
				dstEntity.PenWidth = srcSupportEntity.PenWidth;
				dstEntity.PenPattern = srcSupportEntity.PenPattern;
				dstEntity.Paint = srcSupportEntity.Paint;

				foreach (ValleLia.Tools.SupportSelectionParameter selectionParameter in srcSupportEntity.GetSupportSelectionParametersNoWeight())
				{
					bool sizeCheck = false;
					// Material_a:Type is copied only when SizeCheck is true or absent from Arg.
					if (Arg.TryGetValue("SizeCheck", ref sizeCheck))
					{
						if (!sizeCheck)
						{
							if (selectionParameter.Key.Equals("Material_a:Type"))
							{
								continue;
							}
						}
					}
					if (!(dstEntity.IsSupportSteelBracket || dstEntity.IsSupportSteelVerticalBracketForDuct
						  || dstEntity.IsSupportSteelOneVerticalMember || dstEntity.IsSupportSteelOneVerticalMemberToBeam))
					{
						dstEntity.SetSupportSelectionParameter(
							selectionParameter.Key,
							selectionParameter.Value);
					}
					else
					{
						// Brackets and one-vertical-member types keep their own Length_w, Length_h
						// and Length_d; all other parameters are copied.
						if (selectionParameter.Key.Equals("Length_w") || selectionParameter.Key.Equals("Length_h")
							|| selectionParameter.Key.Equals("Length_d")
							)
						{
							continue;
						}
						dstEntity.SetSupportSelectionParameter(
							selectionParameter.Key,
							selectionParameter.Value);
					}
				}

				SupportFrameSticker.Architectures stickArch =
					SupportFrameSticker.Architectures.None;

				StickerToFrame(dstEntity, true, ref stickArch);

				// サイズチェックしない場合は再選定
				bool sizeCheckJudge = false;
				if (Arg.TryGetValue("SizeCheck", ref sizeCheckJudge))
				{
					if (!sizeCheckJudge)
					{
						supporteRouteList = null;

						// A support without recorded route IDs is reselected with an empty route
						// list.
						if (!routeIDsOfSupports.TryGetValue(dst.ID, out supporteRouteList))
						{
							supporteRouteList = new ValleLia.Tools.UInt32Collection();
						}
						var senderSleeveInfos = this.supportNeighborSleeveEntitiesByRoute;

						bool reselection =
							dstEntity.Reselection(senderSleeveInfos, this.GetFitInslationFlagsForUrethane(supporteRouteList, this.GetInsulationModeForAutoSupport(isAutoCreateUBolt)));

						if (!reselection)
						{
							// A failed reselection is recorded, and SetErrorMessageOfReselection
							// reports it after the flush.
							this.reselectionFailedEntityIDs.Add(dstEntity.ID);
						}
						// 鋼製ブラケット、垂直ブラケット（ダクト用）以外の処理
						if (!dstEntity.IsSupportForVerticalRoute && dstEntity.IsNeedMoveBasePointWhenSteelSizeChanged)
						{
							StickerToFrame(dstEntity, true, ref stickArch);
						}
					}
				}

				// 挿入図を生成
				if (isAutoCreateInsert)
				{
					// The insert is placed using the frame result returned by StickerToFrame
					// above.
					this.CreateInsert(dstEntity, stickArch);
				}

				// uボルトを生成
				if (isAutoCreateUBolt)
				{
					// U-bolts are created first, then their attributes are taken from the source
					// support's U-bolts on the same pipe route.
					this.CreateUBolts(dstEntity, false);
					this.CopyUBoltEntityProperty(srcSupportEntity, dstEntity);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 生成したuボルトに、同じ経路を通る参照支持部材のuボルトの属性を引き継ぐ。
		/// </summary>
		/// <param name="srcEntity">参照支持部材</param>
		/// <param name="dstEntity">生成支持部材</param>
		private void CopyUBoltEntityProperty(
			Support srcEntity,
			Support dstEntity)
		{
			// Matches U-bolts by pipe route. Each source U-bolt's pass-route link resolves to a
			// route set, and every destination U-bolt whose pass route lies in one of those sets
			// gets that source U-bolt's pen and paint. Destination U-bolts on routes no source
			// U-bolt passes keep their own attributes; if several sets contain the route, the last
			// one enumerated wins.
			ValleLia.Entities.Facility.UBolt srcUbolt;
			ValleLia.Entities.Facility.UBolt dstUbolt;

			// 参照支持部材の Uボルトを配管経路線で探す。
			System.Collections.Generic.List<uint> srcLinkList =
				srcEntity.GetLinkedList();

			System.Collections.Generic.List<uint> dstLinkList =
				dstEntity.GetLinkedList();

			if ((srcLinkList == null) || (dstLinkList == null))
			{
				GC.KeepAlive(this);
				return;
			}

			// エンティティと線路線の属性を紐づける
			Dictionary<ValleLia.Databases.DbEntities, ValleLia.Entities.Facility.UBolt> uboltsOfPipeRoutes =
				new Dictionary<DbEntities, UBolt>();
			foreach (uint id in srcLinkList)
			{
				srcUbolt = base.FindEntity(id) as UBolt;
				if (srcUbolt == null)
				{
					continue;
				}
				DbEntity linkEntity = srcUbolt.GetLinkEntity(
					"UBoltPassRouteEntityLink");

				if (linkEntity == null)
				{
					continue;
				}
				DbEntities routes = GetRoutesOfLine(linkEntity as
					FacilityEntity);
				if (routes == null)
				{
					continue;
				}
				uboltsOfPipeRoutes[routes] = srcUbolt;
			}

			// 末端に生成した支持部材にリンクしているuボルトを探す
			foreach (uint id in dstLinkList)
			{
				dstUbolt = base.FindEntity(id) as UBolt;
				if (dstUbolt == null)
				{
					continue;
				}
				DbEntity linkEntity = dstUbolt.GetLinkEntity(
					"UBoltPassRouteEntityLink");

				if (linkEntity is null)
				{
					continue;
				}
				foreach (var pair in uboltsOfPipeRoutes)
				{
					if (!(pair.Key.Contains(linkEntity.ID)))
					{
						continue;
					}
					srcUbolt = uboltsOfPipeRoutes[pair.Key];
					dstUbolt.PenColor = srcUbolt.PenColor;
					dstUbolt.PenWidth = srcUbolt.PenWidth;
					dstUbolt.PenPattern = srcUbolt.PenPattern;
					dstUbolt.Paint = srcUbolt.Paint;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 支持編集
		/// </summary>
		/// <param name="supportEntity">支持部材</param>
		/// <param name="supportRouteList">支持が紐づけた経路ID</param>
		/// <param name="routeID">紐づける経路ID</param>
		/// <param name="createPoint">作成する経路点</param>
		private void EditSupport(Support supportEntity,
			ValleLia.Tools.UInt32Collection supportRouteList,
			uint routeID, Point createPoint)
		{
			// Rebuilds one support from Arg after the parts dialog, and changes nothing when there
			// is no parts item. The support takes the part type, IDs and class, loses its inserts
			// and U-bolts, and takes Arg's stored values. It is then relinked, fitted, stuck to
			// the frame and optionally reselected, and finally gets inserts and U-bolts according
			// to the parts-panel settings.
			ValleLia.Databases.PartsItem partsItem = this.Arg.GetPartsItem();
			if (partsItem == null)
			{
				GC.KeepAlive(this);
				return;
			}

			// 支持情報設定
			supportEntity.EntityTypeName =
				partsItem.ParentFolder.EntityTypeName;
			supportEntity.SetPartsID(
				partsItem.PartsID, partsItem.SheetRevisionID);
			supportEntity.AntiseismicClass = this.Arg.AntiseismicClass;

			// 図挿入、Uボルトを削除
			this.DeleteInsert(supportEntity);
			this.DeleteUBolt(supportEntity);

			// 覚えた値を反映
			if (supportEntity.IsAntiseismicSupport)
			{
				// UseOwnWeight is applied only to antiseismic supports, judged after the new class
				// was set above.
				bool useOwnWeight = false;
				if (this.Arg.TryGetValue("UseOwnWeight", ref useOwnWeight))
				{
					supportEntity.UseOwnWeight = useOwnWeight;
				}
			}
			bool reverse = false;
			if (this.Arg.TryGetValue("ReverseAxis", ref reverse))
			{
				string partsReverse = "PartsReverse";
				supportEntity.SetParameter(partsReverse, reverse.ToString());
			}

			System.Collections.Generic.List<ValleLia.Tools.SupportSelectionParameter> supportSelectionParameters = supportEntity.GetSupportSelectionParameters(this.supportNeighborSleeveEntitiesByRoute);
			foreach (ValleLia.Tools.SupportSelectionParameter supportSelectionParameter in supportSelectionParameters)
			{
				bool sizeCheck = false;
				if (Arg.TryGetValue("SizeCheck", ref sizeCheck))
				{
					if (!sizeCheck)
					{
						if (supportSelectionParameter.Key.Equals("Material_a:Type"))
						{
							continue;
						}
					}
				}
				// An empty value in Arg leaves the support's current value for that key unchanged.
				string newValue =
					this.Arg.GetPartsParameters(
					supportSelectionParameter.Key, "");
				if (string.IsNullOrEmpty(newValue))
				{
					continue;
				}
				supportEntity.SetSupportSelectionParameter(
					supportSelectionParameter.Key, newValue);
			}


			// 配管支持に付与されていた不要なパッキン板は消す。
			if (Arg.Key.Equals("SupportSteelCounter"))
			{
				// Only the SupportSteelCounter key resets the plate size to zero.
				supportEntity.SetPlateSizeZero();
			}

			// 設定しなおすタイミングで、リンクを削除する。
			supportEntity.DeleteSupportRouteEntityLink();

			// Uボルトまで同時作成するか
			string uboltButtonKey =
				"Cmd.Parts.SupportCreatePartsPanel.UBoltButtonChecked";
			bool isAutoCreateUBolt =
				ValleLia.Application.Parameters.GetBoolean(
				uboltButtonKey, false);
			CommandCommon.SupportInsulationMode insulationMode =
				this.GetInsulationModeForAutoSupport(isAutoCreateUBolt);

			// 経路リンクする
			if (routeID != 0)
			{
				// 支持のBasePoint
				Point supportBasePoint = Point.Empty;

				// The old route link was dropped above; a support that had no linked routes
				// (routeID 0) stays unlinked. SupportLinkRoute receives Point.Empty as the base
				// point and every route the support had before the edit.
				SupportLinkRoute(supportEntity, routeID,
					supportRouteList,
					supportBasePoint, insulationMode);
			}

			// Width fitting applies only when IsRouteFit is stored as false and the support is not
			// a bracket type.
			if ((!this.Arg.GetPartsParametersBoolean("IsRouteFit", true))
				&& !(supportEntity.IsSupportSteelBracket || supportEntity.IsSupportSteelVerticalBracketForDuct))
			{
				supportEntity.FitSupportRouteSizeSteelW(
					this.Arg.GetPartsParametersDouble("Width", 0));
			}
			SupportFrameSticker.Architectures stickArch =
				SupportFrameSticker.Architectures.None;
			// 付着をなどで移動させずに位置調整
			StickerToFrame(supportEntity, true, ref stickArch);

			bool sizeCheckJudge = false;
			if (Arg.TryGetValue("SizeCheck", ref sizeCheckJudge))
			{
				if (!sizeCheckJudge)
				{
					// 設定を見て再選定
					var sleeveEntityInfos = this.supportNeighborSleeveEntitiesByRoute;
					// Reselection runs only when SizeCheck is stored as false, and a failure is
					// recorded for the error message.
					bool reselection =
							supportEntity.Reselection(sleeveEntityInfos, this.GetFitInslationFlagsForUrethane(supportRouteList, insulationMode));

					// 結果が良くなかった場合は、再選定失敗として記録
					if (!reselection)
					{
						this.reselectionFailedEntityIDs.Add(
							supportEntity.ID);
					}
					// 様々な処理で移動した可能性があるので一応再調整
					if (!supportEntity.IsSupportForVerticalRoute && supportEntity.IsNeedMoveBasePointWhenSteelSizeChanged)
					{
						// Frameは更新される
						StickerToFrame(supportEntity, true, ref stickArch);
					}
				}
			}
			// 挿入があるかないかで生成を選択

			string insertButtonKey =
				"Cmd.Parts.SupportCreatePartsPanel.InsertButtonChecked";
			// The parts-panel insert setting decides whether the insert is recreated or removed.
			if (ValleLia.Application.Parameters.GetBoolean(
				insertButtonKey, false))
			{
				this.CreateInsert(supportEntity, stickArch);
			}
			else
			{
				this.DeleteInsert(supportEntity);
			}

			// U-bolts are created or removed only for supports with IsLinkWithUbolt.
			if (supportEntity.IsLinkWithUbolt)
			{
				// Uボルトを持っているなら
				if (isAutoCreateUBolt)
				{
					this.CreateUBolts(supportEntity, false);
				}
				else
				{
					this.DeleteUBolt(supportEntity);
				}
			}
		}

		/// <summary>
		/// 選択された全支持部材を再選定
		/// </summary>
		private void ReselectionAllSelectedSupport()
		{
			// Each selected support is stuck to the frame, reselected and stuck again when its
			// steel size change requires it. A support that had inserts gets them deleted and
			// recreated with the new frame result.
			ValleLia.Databases.DbEntities linkInsertList;

			foreach (SelectedEntity selectedEntity in
				this.editSelectEntity.Items)
			{
				Support supportEntity = selectedEntity.Entity as Support;

				System.Diagnostics.Debug.Assert(supportEntity != null);

				// 部材を直す
				SupportFrameSticker.Architectures stickArch =
					SupportFrameSticker.Architectures.None;
				this.StickerToFrame(supportEntity, true, ref stickArch);

				bool reselectionCheck = supportEntity.Reselection(this.supportNeighborSleeveEntitiesByRoute);

				if (!reselectionCheck)
				{
					this.reselectionFailedEntityIDs.Add(
						supportEntity.ID);
				}
				// 鋼製ブラケット、垂直ブラケット（ダクト用）以外の処理
				if (!supportEntity.IsSupportForVerticalRoute && supportEntity.IsNeedMoveBasePointWhenSteelSizeChanged)
				{
					StickerToFrame(supportEntity, true, ref stickArch);
				}

				// 支持再選定の際、支持部材に取り込まれていた図の再生成
				linkInsertList = supportEntity.GetLinkedInsertEntities();
				// Inserts are regenerated only for supports that had at least one.
				if (linkInsertList.Count >= 1)
				{
					base.DeleteEntities(linkInsertList);
					CreateInsert(supportEntity, stickArch, true);
				}
			}
		}

		/// <summary>
		/// 選択とラバーバンドを初期状態に戻す
		/// </summary>
		private void ClearControl()
		{
			// Resets the command to picking supports. Because the selection is emptied before
			// CreateTrackers, that call leaves no trackers.
			base.ClearRubberItem();
			this.editSelectEntity.Clear();
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			CreateTrackers();
			// Auto creation is offered again and the parts buttons are disabled, matching an empty
			// selection.
			this.supportCommonModePanel.AutoCreateSupportEnabled = true;
			this.supportEditPartsPanel.ButtonEnabled = false;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 編集機能画面ボタン押下し支持を変更イベント
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">支持部材編集画面ボタン押下し支持を変更イベント受信</param>
		public void SupportEditPartsPanelChangeSupportFlatButtonClickEvent(
			object sender, System.EventArgs e)
		{
			// With nothing selected, the button does nothing.
			if (editSelectEntity.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// 支持情報取得
			int selectedEntityCount = editSelectEntity.Count - 1;
			Support lastSelectedSupportEntity = editSelectEntity[selectedEntityCount].Entity as Support;
			System.Diagnostics.Debug.Assert(lastSelectedSupportEntity != null);


			// The pending preview is dropped before the dialog, so the edit starts from committed
			// state.
			base.CancelUpdateEntities();
			this.reselectionFailedEntityIDs.Clear();

			this.CreateSupportCommandArg(lastSelectedSupportEntity);
			// The dialog edits the Arg filled from the last selected support. Cancelling it
			// returns and leaves the selection and trackers as they are.
			if (ModalDialog.Show(new SupportCreatePartsDialog(this.Arg, base.Database.Settings), "Cmd.Parts.SupportCreatePartsDialog.Size") != DialogResult.OK)
			{
				return;
			}

			foreach (SelectedEntity selectedEntity in
				this.editSelectEntity.Items)
			{
				ValleLia.Entities.Facility.Support supportEntity =
					selectedEntity.Entity as ValleLia.Entities.Facility.Support;
				System.Diagnostics.Debug.Assert(supportEntity != null);

				ValleLia.Tools.UInt32Collection supportRouteList =
					new ValleLia.Tools.UInt32Collection();
				supportRouteList.AddRange(
					supportEntity.GetLinkedRouteEntities().ToIDArray());
				uint routeID;

				if (supportRouteList.Count > 0)
				{
					// The first linked route is used for relinking; a support without linked
					// routes gets 0 and stays unlinked.
					routeID = supportRouteList.ToArray()[0];
				}
				else
				{
					routeID = 0;
				}

				Point createPoint = supportEntity.BasePoint;

				this.EditSupport(supportEntity, supportRouteList,
					routeID, createPoint);
			}

			// 支持を編集する時、支持隣接する支持に変更をかける可能性があるので隣接支持を見て再選定
			if (this.supportCommonModePanel.Reselection)
			{
				// Neighbor reselection runs only when the mode panel's Reselection switch is on.
				this.SupportNeighborReselection(
					this.editSelectEntity.GetEntities());
			}
			// All edits are committed together in one flush, followed by the error message and the
			// reset to support picking.
			base.FlushUpdateEntities();
			this.SetErrorMessageOfReselection();

			base.Invalidate();
			ClearControl();

			// 一つ前の状態に戻る
			base.SelectItem = this.editSelectEntity;
		}

		/// <summary>
		/// 編集機能画面鋼材の再選定ボタン押下しイベント
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">支持部材編集画面鋼材の再選定ボタン押下しイベント受信</param>
		public void SupportEditPartsPanelSteelReselectionFlatButtonClickEvent(
			object sender, System.EventArgs e)
		{
			// ここの場合は隣接する支持部材を見ない
			this.ReselectionAllSelectedSupport();

			base.FlushUpdateEntities();
			this.SetErrorMessageOfReselection();
			ClearControl();

			// 一つ前の状態に戻る
			base.SelectItem = this.editSelectEntity;
		}

		/// <summary>
		/// 支持部材作成と関連情報格納クラス
		/// </summary>
		private class NeighborLastSupportEntityInfo
		{
			/// <summary>
			/// Distance holds the allowed support interval, not the measured neighbor distance.
			/// EdgePoint and EdgeE describe where the kept neighbor search ended. Entity is
			/// whatever FindEntity returns for that end entity's ID; CreateAutoSupport treats
			/// anything that is not a Support as no neighbor.
			/// </summary>
			private bool enabled;
			private ValleLia.Databases.DbEntity entity;
			private double distance;
			private uint routeID;
			private Point edgePoint;
			private ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge edgeE;

			public NeighborLastSupportEntityInfo(
				bool enabled,
				ValleLia.Databases.DbEntity entity,
				double distance,
				uint routeID, Point edgePoint, 
				ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge edgeE)
			{
				this.enabled = enabled;
				this.entity = entity;
				this.distance = distance;
				this.routeID = routeID;
				this.edgePoint = edgePoint;
				this.edgeE = edgeE;
			}

			public NeighborLastSupportEntityInfo()
			{
				// An instance from this constructor reports Enabled false, Entity null, Distance 0
				// and RouteID 0 through the fields' default values. CreateAutoSupport skips any
				// key whose info is not Enabled.
				Point edgePoint = Point.Empty;
				new NeighborLastSupportEntityInfo(
						false,
						null,
						0.0,
						0,
						edgePoint,
						ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge.None);
				GC.KeepAlive(this);
			}

			public bool Enabled
			{
				get
				{
					return this.enabled;
				}
			}

			public ValleLia.Databases.DbEntity Entity
			{
				get
				{
					return this.entity;
				}
			}

			public double Distance
			{
				get
				{
					return this.distance;
				}
			}

			public uint RouteID
			{
				get
				{
					return this.routeID;
				}
			}

			/// <summary>
			/// 端点の支持部材位置
			/// </summary>
			public Point EdgePoint
			{
				get
				{
					return this.edgePoint;
				}
			}

			/// <summary>
			/// 端点の属性
			/// </summary>
			public ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge EdgeE
			{
				get
				{
					return this.edgeE;
				}
			}
		}

		/// <summary>
		/// 支持部材作成と関連情報格納クラス
		/// </summary>
		private class NeighborIntervalInfo
		{
			/// <summary>
			/// Holds one result of GetNeighborInterval. EntityID is the end entity of the item
			/// where the measurement stopped, or 0 when the items held only connection nodes.
			/// </summary>
			private double distance;
			private uint entityID;
			private ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge edgeE;
			private uint routeID;
			private Point edgePoint;

			public NeighborIntervalInfo(
				double distance,
				uint entityID,
				ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge edgeE,
				uint routeID,
				Point edgePoint)
			{
				this.distance = distance;
				this.entityID = entityID;
				this.edgeE = edgeE;
				this.routeID = routeID;
				this.edgePoint = edgePoint;
			}

			/// <summary>
			/// 距離
			/// </summary>
			public double Distance
			{
				get
				{
					return this.distance;
				}
			}

			/// <summary>
			/// 支持部材ID
			/// </summary>
			public uint EntityID
			{
				get
				{
					return this.entityID;
				}
			}

			/// <summary>
			/// 支持の隣接支持部材が存在する属性
			/// </summary>
			public ValleLia.Entities.FacilityItems.SupportNeighborRouteEdge EdgeE
			{
				get
				{
					return this.edgeE;
				}
			}

			/// <summary>
			/// 支持の隣接支持部材が存在する経路ID
			/// </summary>
			public uint RouteID
			{
				get
				{
					return this.routeID;
				}
			}

			/// <summary>
			/// 支持の隣接支持部材が存在する支持部材位置
			/// </summary>
			public Point EdgePoint
			{
				get
				{
					return this.edgePoint;
				}
			}
		}
	}
}
