/*
 * Lets the user drag one of the three parts of a circuit-number route text to a new offset, or all
 * three by the same amount. OnInitialize reads the three part positions and a 1-based part number
 * from the arguments and puts a clickable tracker on the chosen part's point. The command then
 * runs in one of two modes, held in SelectItem: picking the destination (selectPoint) or
 * re-picking the base point (selectBasePoint), which a tracker click starts. Each cursor move
 * calls Modify to preview the new offsets, and a confirmed destination flushes them and ends the
 * command.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 回路配管用結線構内表配置文字の部品を移動する
	/// </summary>
	
	public class RouteInfomationSubStringOffsetMove : Command
	{
		#region 定数

		/// <summary>
		/// 配置文字の回路番号の部分文字数
		/// </summary>
		public const int CircuitNumberSubStringCount = 3;

		#endregion

		#region メンバ変数

		/// <summary>
		/// Its IsCommonView choice decides whether Modify writes the all-view offsets or only the
		/// current viewport's offsets.
		/// </summary>
		private RouteInfomationSubStringOffsetMovePanel		panel;
		/// <summary>
		/// Its IsMoveAll check makes Modify shift all three parts instead of only the part picked
		/// by subStringNumber.
		/// </summary>
		private RouteInfomationSubStringOffsetMoveEditPanel	editPanel;

		private SelectEntity		selectEntity;
		private DbEntities			entities;
		private SelectPoint			selectPoint;

		/// <summary>
		/// Reference positions of the three parts, parsed from args[4], args[5] and args[6]; the
		/// entry at subStringNumber - 1 is the base point that every move delta is measured from.
		/// </summary>
		private Point				[]trackerPoints;
		/// <summary>
		/// 1-based part number read from args[7]; every use subtracts one to index trackerPoints,
		/// so only 1 to 3 index the array.
		/// </summary>
		private int					subStringNumber;

		private Tracker           	basePointTracker;
		private SelectPoint       	selectBasePoint;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RouteInfomationSubStringOffsetMove() : base()
		{
		}

		#endregion

		#region イベント処理

		/// <summary>
		/// コマンドの初期化時に呼ばれる
		/// </summary>
		/// <param name="cmd">コマンド文字列</param>
		/// <param name="args">引数配列</param>
		/// <param name="selectEntity">選択図形クラス</param>
		/// <returns>初期化を完成して処理を継続するにはtrue
		///          コマンドで作成する図形の作成を中止するならfalse
		/// </returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Count is 3, so the length check needs at least 8 arguments and the part number comes
			// from args[7].
			const int Count = RouteInfomationSubStringOffsetMove.CircuitNumberSubStringCount;

			this.selectEntity = selectEntity;

			DbEntities entities = selectEntity.GetEntities();
			this.entities = entities;
			if(entities.Count <= 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			if(args.Length < RouteInfomationSubStringOffsetMove.CircuitNumberSubStringCount + 5)
			{
				return false;
			}
			if(args[1] != "TrackerInfo")
			{
				GC.KeepAlive(this);
				return false;
			}
			// int.Parse throws on text that is not an integer instead of returning false.
			this.subStringNumber = int.Parse(args[Count + 4]);

			this.trackerPoints = new Point[RouteInfomationSubStringOffsetMove.CircuitNumberSubStringCount];
			this.trackerPoints[0] = Point.Parse(args[4]);
			this.trackerPoints[1] = Point.Parse(args[5]);
			this.trackerPoints[2] = Point.Parse(args[6]);

			this.selectPoint = new SelectPoint();
			this.selectBasePoint = new SelectPoint();
			this.selectBasePoint.CursorName = "SelectPointMoveBasePoint";

			this.basePointTracker = new Tracker();
			this.basePointTracker.ClientColorNo = SystemColorNo.InactiveCaption;
			this.basePointTracker.CursorName = "MoveBasePoint";
			this.basePointTracker.ToolTipText = "移動元となる基準点を変更します。";
			this.basePointTracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);
			
			// The tracker starts on the chosen part's point; for example a part number of 2 puts
			// it on trackerPoints[1], parsed from args[5].
			this.basePointTracker.Point = this.trackerPoints[this.subStringNumber - 1];

			// The tracker takes its layout and viewport from the first selected entity when that
			// entity has a layout.
			if(this.selectEntity.Count > 0 && this.selectEntity.get_Item(0).Layout != null)
			{
				Layout layout = this.selectEntity.get_Item(0).Layout;
				this.basePointTracker.LayoutID = layout.ID;
				Viewport viewport = this.selectEntity.get_Item(0).Viewport;
				this.basePointTracker.Viewport = viewport;
			}
			base.AddTracker(this.basePointTracker);

			//	パネルの追加
			this.panel = new RouteInfomationSubStringOffsetMovePanel();
			this.panel.RadioChanged += new EventHandler(OnPanelChanged);
			base.AddPanel(this.panel, 20);

			//	編集パネルの追加
			this.editPanel = new RouteInfomationSubStringOffsetMoveEditPanel();
			this.editPanel.CheckedChanged += new EventHandler(OnPanelChanged);
			base.AddPanel(this.editPanel, 20);

			return true;
		}
		/// <summary>
		/// コマンドの開始時に呼ばれる
		/// </summary>
		public override void OnStart()
		{
			base.SelectItem = this.selectPoint;

			// The picked destination is measured against this base point, which
			// OnSelectChangedPoint can replace later.
			this.selectPoint.SetBasePoint(this.trackerPoints[this.subStringNumber - 1]); //移動する部品の構成点の１つを指定

			base.OperationMessage = "変更先の位置を指定します";
		}
		/// <summary>
		/// コマンドの終了時に呼ばれる
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		///  （再）入力モードにする
		/// </summary>
		public override void OnEnter()
		{
		}

		/// <summary>
		///  コマンドが入力中の場合にコマンド入力を中止する際に呼ばれる
		/// </summary>
		/// <param name="status">確認するコマンドステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
			GC.KeepAlive(this);
		}

		/// <summary>
		///  １個前の状態に戻る
		/// </summary>
		public override void OnBack()
		{
			// In destination mode, going back drops the preview and ends the command with
			// ReSelectOnEnd set; in base-point mode it only returns to destination mode and shows
			// the tracker again.
			if(base.SelectItem == this.selectPoint)
			{
				base.CancelUpdateEntities();

				base.ReSelectOnEnd = true;
				base.CommandEnd(); //コマンド終了
			}
			else if(base.SelectItem == this.selectBasePoint)
			{
				base.SelectItem = this.selectPoint;
				Tracker tracker = this.basePointTracker;
				if(tracker != null)
				{
					tracker.Visible = true;
				}
				base.OperationMessage = "変更先の位置を指定します";
			}
		}

		/// <summary>
		/// １個前に戻れるかどうか
		/// </summary>
		/// <param name="status">確認するコマンドステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		///  仮指示位置を変更する
		/// </summary>
		/// <param name="tempItem">選択点</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// The pending update is cancelled on every move, before the preview is rebuilt and
			// whatever the mode; in base-point mode nothing is rebuilt.
			base.CancelUpdateEntities();

			if(base.SelectItem == this.selectPoint)
			{
				Modify(this.entities, tempItem);
			}
		}

		/// <summary>
		///  指示位置がマウスから離れたことを知らせる
		/// </summary>
		public override void OnLeavePoint()
		{
			base.CancelUpdateEntities();
			base.SetRedrawRubber();
		}

		/// <summary>
		/// 選択点が変更された
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			if(base.SelectItem == this.selectPoint)
			{
				// In destination mode a confirmed point keeps the previewed offsets and ends the
				// command.
				base.FlushUpdateEntities();
				base.CommandEnd(); //コマンド終了
			}
			else if(base.SelectItem == this.selectBasePoint && this.selectBasePoint.Count == 1)
			{
				SelectedPoint selectedPoint = this.selectBasePoint[0];
				Tracker tracker = this.basePointTracker;
				if(tracker != null)
				{
					tracker.LayoutID = selectedPoint.Layout.ID;
					this.basePointTracker.Viewport = selectedPoint.Viewport;
					this.basePointTracker.Point = selectedPoint.Point;
					this.basePointTracker.Visible = true;

					// Storing the new base point in trackerPoints means later deltas in Modify are
					// measured from it, not from the parsed argument.
					this.trackerPoints[this.subStringNumber - 1] = selectedPoint.Point;
					this.selectPoint.SetBasePoint(selectedPoint.Point); //移動する部品の構成点の１つを指定

					base.SelectItem = this.selectPoint;
					base.OperationMessage = "変更先の位置を指定します";
				}
			}
		}
		/// <summary>
		/// コンテキストメニューが表示される前
		/// </summary>
		/// <param name="contextForm">コンテキスト呼出し元</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// While the base point is being picked, no context panel is given.
			if(base.SelectItem != this.selectBasePoint)
			{
				RouteInfomationSubStringOffsetMoveContextPanel panel = new RouteInfomationSubStringOffsetMoveContextPanel(this.panel, this.editPanel);
				contextForm.Panel = panel;
			}
			GC.KeepAlive(this);
		}

		#endregion

		#region メソッド

		/// <summary>
		///  部品を移動する
		/// </summary>
		/// <param name="entities">移動する部品</param>
		/// <param name="selectedItem">選択点</param>
		private void Modify(DbEntities entities, SelectedPoint selectedItem)
		{
			// With no current viewport nothing is changed, because per-view offsets are keyed by
			// viewport.ID.
			Viewport viewport = base.CurrentViewport;
			if(viewport != null)
			{
				foreach(DbEntity dbEntity in entities.Values)
				{
					RouteInfomationText routeInfomationText = dbEntity as RouteInfomationText;
					if(routeInfomationText != null)
					{
						// Only route texts that report a circuit-number text are moved; other
						// entities in the selection are skipped.
						if(routeInfomationText.IsCircuitNumberText())
						{
							Point subStringCenterOffset = routeInfomationText.get_SubStringOffset(viewport.ID);
							// Each new offset is the cursor position minus the base point plus the
							// stored offset: base (10,10), cursor (15,12) and stored (1,0) give
							// (6,2).
							Point offset = selectedItem.Point - this.trackerPoints[this.subStringNumber - 1] + subStringCenterOffset;

							subStringCenterOffset = routeInfomationText.get_SubString2Offset(viewport.ID);
							Point offset2 = selectedItem.Point - this.trackerPoints[this.subStringNumber - 1] + subStringCenterOffset;

							// The third part's per-view offset is read and written through the
							// text's indexer, not through a named accessor.
							subStringCenterOffset = routeInfomationText[viewport.ID];
							Point offset3 = selectedItem.Point - this.trackerPoints[this.subStringNumber - 1] + subStringCenterOffset;

							// 全部品更新がONの場合はすべての回路番号文字の移動先を計算する
							if (this.editPanel.IsMoveAll)
							{
								// ビューポート共通のオフセットである場合は、共通のオフセット位置を更新する
								if (this.panel.IsCommonView)
								{
									routeInfomationText.SubStringOffsetAllView = offset;
								}
								else
								{
									routeInfomationText.set_SubStringOffset(viewport.ID, offset);
								}

								// ビューポート共通のオフセットである場合は、共通のオフセット位置を更新する
								if (this.panel.IsCommonView)
								{
									routeInfomationText.SubString2OffsetAllView = offset2;
								}
								else
								{
									routeInfomationText.set_SubString2Offset(viewport.ID, offset2);
								}

								// ビューポート共通のオフセットである場合は、共通のオフセット位置を更新する
								if (this.panel.IsCommonView)
								{
									routeInfomationText.SubString3OffsetAllView = offset3;
								}
								else
								{
									routeInfomationText[viewport.ID] = offset3;
								}
							}
							else
							{
								// Without IsMoveAll, only the part whose number matches
								// subStringNumber is written; a number outside 1 to 3 writes
								// nothing here.
								switch (this.subStringNumber)
								{
									case 1:
										// ビューポート共通のオフセットである場合は、共通のオフセット位置を更新する
										if (this.panel.IsCommonView)
										{
											routeInfomationText.SubStringOffsetAllView = offset;
										}
										else
										{
											routeInfomationText.set_SubStringOffset(viewport.ID, offset);
										}

										break;
									case 2:
										// ビューポート共通のオフセットである場合は、共通のオフセット位置を更新する
										if (this.panel.IsCommonView)
										{
											routeInfomationText.SubString2OffsetAllView = offset2;
										}
										else
										{
											routeInfomationText.set_SubString2Offset(viewport.ID, offset2);
										}
										break;
									case 3:
										// ビューポート共通のオフセットである場合は、共通のオフセット位置を更新する
										if (this.panel.IsCommonView)
										{
											routeInfomationText.SubString3OffsetAllView = offset3;
										}
										else
										{
											routeInfomationText[viewport.ID] = offset3;
										}
										break;
								}
							}
						}
					}
				}
				// The KeepAlive is reached only when a viewport exists.
				GC.KeepAlive(this);
			}
		}

		#endregion

		#region パネルイベント

		/// <summary>
		///  パネルの設定が変更された
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベントハンドラ</param>
		private void OnPanelChanged(object sender, EventArgs e)
		{
			// Either panel's change calls RepeatTemp, so the panel choices take effect without
			// another mouse move.
			base.RepeatTemp();
		}

		#endregion

		#region Tracker

		/// <summary>
		/// 基準点を修正するかどうかをクリックされた時
		/// </summary>
		/// <param name="tracker">押されたトラッカーオブジェクト</param>
		/// <param name="e">発生したマウスクリックイベント</param>
		private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			// Clicking the tracker drops the current preview, clears any earlier base-point pick
			// and hides the tracker until a new base point is chosen or OnBack shows it again.
			this.CancelUpdateEntities();

			this.selectBasePoint.Clear();
			Tracker basePointTracker = this.basePointTracker;
			if(basePointTracker != null)
			{
				basePointTracker.Visible = false;
			}

			base.SelectItem = this.selectBasePoint;
			base.Invalidate();
			base.OperationMessage = "移動元となる基準点を指定します";
		}

		#endregion
	}
}
