/*
** 配管・ダクト等接続処理クラス
*/
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 配管・ダクト等の接続コマンドを表します。
	/// </summary>
	/// <exclude/>
	public class RouteConnect : FacilityCommand
	{
		// 配管・ダクト等接続操作パネル1
		private RouteConnectPanel panel;

		// 配管・ダクト等接続操作パネル2
		private RouteConnectPanel2 panel2;

		// 配管・ダクト等選択オブジェクト
		private SelectEntity cmdSelectEntity;

		// 接続の種類リストが設定済かどうか
		private bool setTypeList = false;

		// 配管・ダクト等接続元オリジナル[1]
		private FacilityEntity origiEntity1 = null;

		// 配管・ダクト等接続元オリジナル[2]
		private FacilityEntity origiEntity2 = null;

		// 配管・ダクト等接続元[1]
		private FacilityEntity fEntity1 = null;

		// 配管・ダクト等接続元[2]
		private FacilityEntity fEntity2 = null;

		// 配管・ダクト等接続元選択座標[1]
		private Point selectPoint1 = Point.Empty;

		// 配管・ダクト等接続元選択座標[2]
		private Point selectPoint2 = Point.Empty;

		// 法線
		private Point normal;

		/// <summary>
		/// クラスの新しいインスタンスを初期化します。
		/// </summary>
		public RouteConnect()
		{
			// Turning this on lets the selection include entities from external references;
			// OnSelectingEntity then allows at most one external entity in the selection.
			this.EnabledSelectExternal = true;
		}

		/// <summary>
		/// 配管・ダクト等の接続における接続の種類リストボタンが押されたときに呼ばれます。
		/// </summary>
		/// <param name="sender">イベント発行するオブジェクト</param>
		/// <param name="e">イベント情報</param>
		public void OnTypeChanged( object sender, EventArgs e )
		{
			// ラバー表示中・表示された座標リスト等をクリア
			this.CancelUpdateEntities();

			// オブジェクト有効かチェック
			RouteConnectInfo connectInfo = sender as RouteConnectInfo;
			// A sender that is not a RouteConnectInfo only clears the preview. Otherwise
			// ConnectEntity runs for real (isCheck false), but its result stays pending: the next
			// handler starts with CancelUpdateEntities, and only OnEnterButton flushes.
			if( connectInfo != null )
			{
				// 配管・ダクト間の接続(群)を実施する
				if( ! this.ConnectEntity(connectInfo, false) )
				{
					// ラバー表示中・表示された座標リスト等をクリア
					CancelUpdateEntities();
				}
			}
			else
			{
				// ラバー表示中・表示された座標リスト等をクリア
				CancelUpdateEntities();
			}
		}

		/// <summary>
		/// 配管・ダクト等の接続において接続完了ボタンが押されたときに呼ばれます。
		/// </summary>
		/// <param name="sender">イベント発行するオブジェクト</param>
		/// <param name="e">イベント情報</param>
		public void OnEnterButton( object sender, EventArgs e )
		{
			// ラバー表示中・表示された座標リスト等をクリア
			this.CancelUpdateEntities();

			// オブジェクト有効かチェック
			RouteConnectInfo info = sender as RouteConnectInfo;

			// 配管・ダクト等の結合を行う
			if( ! this.ConnectEntity(info, false) )
			{
				// On failure the pending updates are cancelled rather than flushed, so nothing
				// from this attempt is kept. The selection and list below are cleared in both
				// outcomes.
				ValleLia.Application.Message.Error("結合に失敗しました。");

				// ラバー表示中・表示された座標リスト等をクリア
				this.CancelUpdateEntities();
			}
			else
			{
				// 容積計算用データをクリア、分岐数更新
				if( this.cmdSelectEntity != null )
				{
					// Volume data is updated from the current selection before
					// FlushUpdateEntities. Lifting height and static pressure are recalculated
					// only after the flush.
					this.Calc_UpdateVolumeData(2, this.cmdSelectEntity.GetEntities());
				}
				// バッファに保持するエンティティ一覧を一時確定
				this.FlushUpdateEntities();

				// 揚程計算
				this.Calc_UpdateLiftingHeight();

				// 静圧
				this.Calc_UpdateStaticPressure();
			}

			// 選択情報をクリア
			this.cmdSelectEntity.Clear();
			// 経路接続情報クリア
			this.panel.SetRouteConnectInfos(null);
			// 接続の種類リストを未設定とする
			this.setTypeList = false;

			// ID指定で起動した場合は選択済のため完了とする
			if( this.ObjectStart )
			{
				// A launch with entities already selected has nothing left to pick after one
				// connection, so it ends here. An interactive launch continues with an empty
				// selection for the next two picks.
				this.CommandEnd();
			}
		}

		/// <summary>
		/// 接続設定情報が変更されたときに呼ばれます。
		/// </summary>
		/// <param name="sender">イベント発行するオブジェクト</param>
		/// <param name="e">イベント情報</param>
		public void OnSettingChanged( object sender, EventArgs e )
		{
			// The list is rebuilt only while one is shown. It reuses the normal, entities and
			// points that OnSelectChangedEntity stored in the fields, so changing a panel2 setting
			// re-filters the candidates without reselecting.
			if( this.setTypeList )
			{
				// 接続の種類リストを設定する		
				SetConnectTypeList(this.normal, this.origiEntity1 ,this.fEntity1, this.selectPoint1, this.origiEntity2 ,this.fEntity2, this.selectPoint2);
			}
		}

		/// <summary>
		/// 接続について逆方向のチェックボックスが変更されたときに呼ばれます。
		/// </summary>
		/// <param name="sender">イベント発行するオブジェクト</param>
		/// <param name="e">イベント情報</param>
		public void OnReverseChanged( object sender, EventArgs e )
		{
			// 接続の種類リストを未設定とする
			this.setTypeList = false;

			// 選択モード変更
			this.OnSelectChangedEntity();
		}

		/// <summary>
		/// 引数付で、コマンドを起動した時の初期化処理。
		/// </summary>
		/// <param name="cmd">コマンド情報</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">選択済のエンティティ</param>
		/// <returns></returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// 配管・ダクト等の接続『操作パネル1』の表示
			panel = new RouteConnectPanel();
			// OnTypeChanged and OnEnterButton cast the sender to RouteConnectInfo, so these panel
			// events are expected to pass the chosen info as sender.
			panel.TypeChanged += new EventHandler(this.OnTypeChanged);
			panel.EnterButton += new EventHandler(this.OnEnterButton);
			// 配管・ダクト等接続操作パネル1追加
			base.AddPanel(panel, 10);

			// 配管・ダクト等の接続『操作パネル2』の表示
			panel2 = new RouteConnectPanel2();
			panel2.SettingChanged += new EventHandler(this.OnSettingChanged);
			panel2.ReverseChanged += new EventHandler(this.OnReverseChanged);

			// cmdにて起動されているか
			if(cmd.Length > 3)
			{
				// A fourth command part forces the panel2 mode. An unrecognised value, or fewer
				// than three parts, leaves panel2 in the mode it was constructed with.
				if(cmd[3] == "Pipe")
				{
					panel2.ToPipeMode();
				}
				else if(cmd[3] == "Duct")
				{
					panel2.ToDuctMode(true, true);
				}
				else if(cmd[3] == "Electric")
				{
					panel2.ToElectricMode();
				}
			}
			else if(cmd.Length == 3)
			{
				// selectEntityの中身を見ていく
				if(selectEntity.TotalCount == 0)
				{
					// With exactly three command parts the mode follows the first selected entity,
					// and an empty selection defaults to pipe mode. selectEntity[0].Entity is
					// expected to be a FacilityEntity here.
					panel2.ToPipeMode();
				}
				else
				{
					FacilityEntity entity = selectEntity[0].Entity as FacilityEntity;
					if(entity.IsPipe())
					{
						panel2.ToPipeMode();
					}
					else if(entity.IsDuct())
					{
						panel2.ToDuctMode(true, true);
					}
					else if(entity.IsElectric())
					{
						panel2.ToElectricMode();
					}
				}
			}
			// 配管・ダクト等の接続『操作パネル2』を追加
			base.AddPanel(panel2, 10);

			// ID指定で起動された場合
			this.ObjectStart = (selectEntity.TotalCount > 0) ? true : false;
			// ObjectStart marks a launch with entities already selected. It makes OnEnd keep the
			// selection, OnBack end the command, OnEnterButton end after one connection, and
			// OnEnterStatus disable Start.
			this.EnterByObjectStart = false;

			// 選択オブジェクト
			this.cmdSelectEntity = selectEntity;

			// 選択数を１つに限定する（選択するのは２回だが）
			selectEntity.SetSingleSelect();

			// GC.KeepAlive only keeps this command instance reachable up to the call. It does not
			// affect the value returned.
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// このコマンドの[開始]ボタンが押されたときに呼ばれます。
		/// </summary>
		public override void OnStart()
		{
			// ラバー色表示設定
			if( ValleLia.Application.get_Debug("ラバー色表示") )
			{
				// This only applies when the named debug setting is on.
				this.RubberColorInRubberEntities = true;
			}

			// ID指定で起動で、かつ選択範囲指定なら結合しない
			if( this.ObjectStart
					&& this.cmdSelectEntity.TotalCount > 0
					&& this.cmdSelectEntity[0].Method == SelectedEntity.SelectMethod.Window )
			{
				// '結合で範囲選択は使用できません。
				ValleLia.Application.Message.Error("結合で範囲選択は使用できません。");
				// A window pick supplies no single entity with its own pick point, which
				// GetSelectEntity needs, so the command reports the error and ends.
				this.CommandEnd();
			}
			else
			{
				// 最初の２つを選択したら、
				// 三つ目以降を、選択状態から外す
				while( this.cmdSelectEntity.Count > 2 )
				{
					// Index 2 is removed until two entries remain. With four picks, the third and
					// then the fourth are dropped, and the first two are kept.
					DbEntity dbEntity = this.cmdSelectEntity[2].Entity;
					this.cmdSelectEntity.Remove( dbEntity.ID );
				}

				// 外部参照の処理
				int i = ( this.cmdSelectEntity.Count == 1 ) ? 1 : 0;
				while( i < this.cmdSelectEntity.ExternalCount )
				{
					DbEntity dbEntity0 = this.cmdSelectEntity[ i ].Entity;
					DbEntity dbEntity1 = this.cmdSelectEntity[ i ].Entity;
					this.cmdSelectEntity.Remove(dbEntity1.ExternalID, dbEntity0.ID);
				}

				// 選択オブジェクトを引き継ぐ
				if( ! this.ObjectStart )
				{
					// Only an interactive launch hands cmdSelectEntity over as SelectItem. A
					// launch with preselected entities keeps working on cmdSelectEntity alone.
					this.SelectItem = this.cmdSelectEntity;
				}
				
				// ２つ目を選択したら、２つの接続・結合情報を取得する
				this.OnSelectChangedEntity();
			}
		}

		/// <summary>
		/// このコマンドの[終了]ボタンが押されたときに呼ばれます。
		/// </summary>
		public override void OnEnd()
		{
			// After a launch with preselected entities, the selection is left as it was when the
			// command ends.
			if( ! this.ObjectStart )
			{
				this.cmdSelectEntity.Clear();
			}

			GC.KeepAlive( this );
		}

		/// <summary>
		/// 「選択系コマンド」において、「選択完了」または「前回の選択」を行った際に発生するイベント。
		/// </summary>
		public override void OnEnter()
		{
			// １つも選択されていなかったら何もしない
			if( this.cmdSelectEntity.Count == 0 )
			{
				// 配管・ダクト等の接続を終了
				this.CommandEnd();
			}
		}

		/// <summary>
		/// 「操作パネル」の「開始」ボタンを「有効」または「無効」に設定する。
		/// </summary>
		/// <param name="status"></param>
		public override void OnEnterStatus( CommandStatus status )
		{
			// 選択エンティティが無い場合有効にする
			// ただし、起動要因が特定エンティティが対象の場合は無効とする
			status.Enabled = ( ! this.ObjectStart && this.cmdSelectEntity.TotalCount == 0 ) ? true : false;

			// Start is enabled only for an interactive launch with nothing selected. For example,
			// after one pick TotalCount is 1, so Start turns off.
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 配管・ダクト等の接続において前ボタンが押されたときに呼ばれます。
		/// </summary>
		public override void OnBack()
		{
			// ラバー表示中・表示された座標リスト等をクリア
			this.CancelUpdateEntities();

			// ID指定で起動された場合はコマンド終了
			if( this.ObjectStart )
			{
				// ReSelectOnEnd is set only on this path, just before a launch with preselected
				// entities ends.
				this.ReSelectOnEnd = true;
				this.CommandEnd();
			}
			else
			{
				// バッファに保持している0番目のエンティティがあれば、それを元に戻す
				if( FlushCount > 0 )
				{
					// While FlushCount is above zero, Back undoes flushed work instead of ending.
					// Once nothing is flushed, Back ends the command.
					Undo();
				}
				else
				{
					this.CommandEnd();
				}
			}
		}

		/// <summary>
		/// 「操作パネル」の「前へ」ボタンを「有効」または「無効」に設定する。
		/// </summary>
		/// <param name="status"></param>
		public override void OnBackStatus( CommandStatus status )
		{
			// Back is always enabled, because it either undoes or ends the command.
			status.Enabled = true;

			GC.KeepAlive( this );
		}

		/// <summary>
		/// サブパネル[補助要素数値入力・軸変更]が表示されたときに発生する。
		/// </summary>
		/// <param name="contextForm"></param>
		public override void OnShownContextForm( ContextForm contextForm )
		{
			// The context panel receives panel2, the same panel that ConnectEntity reads hopper
			// and S-curve lengths from.
			RouteConnectContextPanel panel = new RouteConnectContextPanel(this.panel2);
			contextForm.Panel = panel;

			GC.KeepAlive( this );
		}

		/// <summary>
		/// レイアウト上のエンティティが選択されたときに呼ばれます。
		/// </summary>
		/// <param name="entity">選択されたエンティティ</param>
		/// <returns>
		/// 選択してよければ true、選択させたくなければ false を返します。
		/// </returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// 選択して良いものをチェック
			if( this.cmdSelectEntity != null && ! this.cmdSelectEntity.ContainsEntity( entity.ID ) )
			{
				// ２つ選択していたら、2つ以上選択しない
				if( this.cmdSelectEntity.TotalCount >= 2 )
				{
					// A new entity is refused once two are already selected. An entity already in
					// the selection skips this limit and goes to the checks below.
					GC.KeepAlive( this );
					return false;
				}
			}

			// 外部参照は１つまでしか選択しない
			if( this.cmdSelectEntity != null && this.cmdSelectEntity.ExternalCount == 1 && entity.IsExternal )
			{
				// A second external-reference entity is refused, whatever the other counts are.
				GC.KeepAlive( this );
				return false;
			}

			// 配管・ダクトに限定する
			bool retCheck = CheckEntityType(entity);

			GC.KeepAlive( this );
			// When the count limits pass, the answer comes from CheckEntityType alone.
			return retCheck;
		}

		
		/// <summary>
		/// エンティティの選択により起動するコマンド。
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// 操作パネルにメッセージを表示する
			this.OperationMessage = "2本の配管・ダクト･ケーブルラック等を選択してください";

			// ラバー表示中・表示された座標リスト等をクリア
			this.CancelUpdateEntities();

			// 逆方向・グループ１のみのチェックボックスは有効にする
			this.panel2.EnabledReverse = true;

			// ２つ選択されていなかったら項目をクリアする
			if( this.cmdSelectEntity.TotalCount < 2 )
			{
				// With fewer than two picks, a list already shown is cleared. The flag is reset so
				// the next complete pair builds a fresh list.
				if( this.setTypeList )
				{
					this.panel.SetRouteConnectInfos( null );
				}
				this.setTypeList = false;
			}
			// ２つ選択されていた、かつ、コマンド終了ボタンを押していなかったら
			else if( GetSelectEntity(ref this.origiEntity1, ref this.selectPoint1, ref this.origiEntity2, ref this.selectPoint2) )
			{
				// 外部参照の場合は逆方向を使用不可能にする
				// (間違って戻すコマンドを実行しても、戻されないようにする)
				if( ! this.origiEntity1.IsExternal && ! this.origiEntity2.IsExternal )
				{
					// Reverse is allowed only when neither of the resolved entities comes from an
					// external reference.
					this.panel2.EnabledReverse = true;
				}
				else
				{
					this.panel2.EnabledReverse = false;
				}

				// 一時的に保持する配管・ダクト等をエンティティ取得から取得する
				FacilityEntity fEntity1 = this.origiEntity1;
				// The fEntity fields start as the entities resolved by GetSelectEntity. GetChainNo
				// and GetContainer may replace them through ref, while the origiEntity fields keep
				// the resolved ones for group lookup.
				this.fEntity1 = fEntity1;
				this.fEntity2 = this.origiEntity2;

				// Zero means no chained item is chosen. It stays zero when both entities are local
				// routes, and GetContainer then returns the route's own container without reading
				// an item.
				short chainedItemNo1 = 0;
				short chainedItemNo2 = 0;

				// 配管/ダクト以外のアイテムが含まれる場合旧ロジックを使用する
				//（外部参照から選択した場合を除く）
				if( ! fEntity1.IsRoute() || ! this.fEntity2.IsRoute()
						|| this.fEntity1.IsExternal || this.fEntity2.IsExternal )
				{
					// チェインアイテムを取得する
					if( ! this.GetChainNo(ref this.fEntity1, ref this.fEntity2, ref chainedItemNo1, ref chainedItemNo2) )
					{
						// When no chained-item pair matches, an empty list is shown and marked as
						// set, so the panel shows no types instead of a stale list.
						RouteConnectInfo[] connectInfos = new RouteConnectInfo[0];
						this.panel.SetRouteConnectInfos(connectInfos);

						// 接続の種類リストを設定済とする
						this.setTypeList = true;
						return;
					}

					// 選択点を取得する
					ChainedItem chainedItem1 = this.fEntity1.get_ChainedItem( chainedItemNo1 );
					if( chainedItem1 != null )
					{
						// The chained item's point replaces the pick point. A route without that
						// item keeps its pick point, but a non-route without it stops here with
						// setTypeList unchanged.
						this.selectPoint1 = chainedItem1.Point;
					}
					else if( ! this.fEntity1.IsRoute() )
					{
						GC.KeepAlive( this );
						return;
					}

					// 選択点を取得する
					ChainedItem chainedItem2 = this.fEntity2.get_ChainedItem( chainedItemNo2 );
					if( chainedItem2 != null )
					{
						this.selectPoint2 = chainedItem2.Point;
					}
					else if( ! this.fEntity2.IsRoute() )
					{
						GC.KeepAlive( this );
						return;
					}
				}

				// 配管・ダクト等(容器)が取得できなかったら処理しない
				Container container = this.GetContainer(ref this.fEntity1, chainedItemNo1, this.fEntity2);
				// Each GetContainer call may swap the field for a route built at the connection
				// point. The second call is passed the already swapped fEntity1 as its partner.
				if( container == null )
				{
					this.CancelUpdateEntities();

					RouteConnectInfo[] connectInfos = new RouteConnectInfo[0];
					this.panel.SetRouteConnectInfos(connectInfos);

					// 接続の種類リストを設定済とする
					this.setTypeList = true;
					return;
				}
				// 配管・ダクト等(容器)が取得できなかったら処理しない
				container = this.GetContainer(ref this.fEntity2, chainedItemNo2, this.fEntity1);
				if( container == null )
				{
					this.CancelUpdateEntities();

					RouteConnectInfo[] connectInfos = new RouteConnectInfo[0];
					this.panel.SetRouteConnectInfos(connectInfos);

					// 接続の種類リストを設定済とする
					this.setTypeList = true;
					return;
				}

				SelectedEntity selected = null;
				// The second pick supplies the viewport. With one normal pick plus one external
				// pick, the first entry is used instead, and with neither an empty list is shown.
				if( this.cmdSelectEntity.Count >= 2 )
				{
					selected = this.cmdSelectEntity[1];
				}
				else if( this.cmdSelectEntity.ExternalCount == 1 )
				{
					selected = this.cmdSelectEntity[0];
				}

				if( selected == null )
				{
					this.CancelUpdateEntities();

					RouteConnectInfo[] connectInfos = new RouteConnectInfo[0];
					this.panel.SetRouteConnectInfos(connectInfos);

					// 接続の種類リストを設定済とする
					this.setTypeList = true;
					return;
				}

				// 法線を取得する
				Point vector = this.GetStandardNormalForElRack(this.fEntity1, this.fEntity2, selected.Viewport);
				// The normal is stored in a field so that OnSettingChanged can rebuild the list on
				// the same plane later.
				this.normal = vector;
				Point v0 = Point.XVector;
				Point v1 = Point.YVector;
				Point v2 = Point.ZVector;

				// いずれの軸にも平行でない場合はZ方向とする
				if( ! this.normal.IsParallel(v0)
						&& ! this.normal.IsParallel(v1) 
						&& ! this.normal.IsParallel(v2) )
				{
					// For example, a normal of (1,1,0) is parallel to no axis, so Z is used
					// instead; (0,1,0) is kept.
					this.normal = Point.ZVector;
				}

				// 接続の種類リストが未設定なら設定する
				// 取得できなかったら選択をクリアする
				if( ! this.setTypeList && ! this.SetConnectTypeList(this.normal, this.origiEntity1, this.fEntity1, this.selectPoint1, this.origiEntity2, this.fEntity2, this.selectPoint2) )
				{
					// 設定が取得できなかったら配管・ダクト等をクリアして初期から操作してもらう
					this.cmdSelectEntity.Clear();
					// If the list cannot be built, the whole selection is cleared so the user
					// starts over from the first pick. When a list is already set, the build is
					// skipped and the else branch runs.
					this.setTypeList = false;
				}
				else
				{
					// 接続の種類リストを設定済とする
					this.setTypeList = true;

					// 操作パネルにメッセージを表示する
					this.OperationMessage = "結合方法を選択してください";

				}
			}
		}

		/// <summary>
		/// 配管・ダクト等の接続の種類リストを設定する。
		/// </summary>
		/// <param name="normal">法線</param>
		/// <param name="origiEntity1">配管・ダクト等::接続対象オリジナル1</param>
		/// <param name="fEntity1">配管・ダクト等::接続対象1</param>
		/// <param name="selectPoint1">選択座標</param>
		/// <param name="origiEntity2">配管・ダクト等::接続対象オリジナル2</param>
		/// <param name="fEntity2">配管・ダクト等::接続対象2</param>
		/// <param name="selectPoint2">選択座標</param>
		/// <returns>接続の種類リストが取得できたら true</returns>
		private bool SetConnectTypeList(Point normal, FacilityEntity origiEntity1 ,FacilityEntity fEntity1, Point selectPoint1, FacilityEntity origiEntity2 ,FacilityEntity fEntity2, Point selectPoint2)
		{
			ContainerNode node1 = fEntity1.ContainerNode;
			ContainerNode node2 = fEntity2.ContainerNode;
			// Both entities need a container node. Without either one, no list is built, the panel
			// is left untouched and false is returned.
			if( node1 == null || node2 == null )
			{
				GC.KeepAlive(this);
				return false;
			}

			// splitType names the geometric case: VV, S, O, P, X, T, L or V, with .Plane or
			// .Height appended where the code adds it. If it stays empty, no connection types are
			// looked up.
			string splitType = "";

			// 配管・ダクト等の位置関係を角度(点)、垂直配管・ダクトにより２次元化し
			// 配管・ダクトの位置関係から取得可能な配管・ダクトの接続情報を取得する
			bool isCross = false;

			Line retLine = new Line();

			// 配管・ダクトを延長するか、配管・ダクトの中心軸をとる
			Line line1 = node1.GetLineByExpandStraightRoutes();
			// The expanded centre lines drive all of the geometry below. Either line may come back
			// as a single point.
			Line line2 = node2.GetLineByExpandStraightRoutes();

			// 座標が一点で、配管・ダクトの長さが取得できない場合
			if( line1.IsZeroLength() )
			{
				// A single-point line is given direction from the node's movement vector. For
				// example, start (0,0,0) with vector (0,0,1) gets end (0,0,1), so the parallel and
				// projection tests have a direction to work with.
				Point nomalPoint = node1.Movement.Vector;
				Point endPoint = line1.S + nomalPoint;
				line1.E = endPoint;
			}

			if( line2.IsZeroLength() )
			{
				Point nomalPoint = node2.Movement.Vector;
				Point endPoint = line2.S + nomalPoint;
				line2.E = endPoint;
			}

			/*
			 * 法線に垂直な平面上の２配管・ダクトの状態を判断する
			 */
			Plane xyPlane = new Plane();
			// The plane passes through line1's start with the chosen normal. Projecting both lines
			// onto it removes the difference along the normal, so offset lines can be compared as
			// 2D lines.
			xyPlane.Point = line1.S;
			xyPlane.Normal = normal;

			// 平面に投影する
			var e1v = xyPlane.Project( line1.E );
			var s1v = xyPlane.Project( line1.S );
			Line l1xy = new Line(s1v, e1v);

			// 平面に投影する
			var e2v = xyPlane.Project( line2.E );
			var s2v = xyPlane.Project( line2.S );
			Line l2xy = new Line(s2v, e2v);

			Point v = line1.Vector;
			// A line parallel to the normal counts as vertical. Both vertical gives VV.Plane.
			// Exactly one vertical falls to the V case, which needs GetCrossPoint to succeed.
			bool isVertical1 = v.IsParallel( normal );
			v = line2.Vector;
			bool isVertical2 = v.IsParallel( normal );

			if( isVertical1 && isVertical2 )
			{
				// 垂直方向の配管・ダクトの並び
				splitType = "VV.Plane";
			}
			else if( ! isVertical1 && ! isVertical2 )
			{
				// With neither line vertical, the projected directions are compared. Parallel
				// directions lead to S, O or P, and non-parallel ones to X, T or L.
				Point vector1 = l1xy.Vector; 
				Point vector2 = l2xy.Vector;
				if( vector1.IsParallel(vector2) )
				{
					// 中心線だけで判断できる場合は、判断する
					if( Calc.IsNearZero(line1.Distance(line2.S)) )
					{
						// If line2's start lies on line1 (distance near zero), the two centre
						// lines are collinear and no projection is needed.
						splitType = "S.Plane";	// 同一線上(平面接続型)
					}
					// 平面からの各座標の距離を調べる
					else if( Calc.IsNearValue(xyPlane.GetDistance( line1.S ), xyPlane.GetDistance( line2.S )) )
					{
						// 配管・ダクト2の端点を配管・ダクト1の線上に投影する
						line2.S = line1.Project(line2.S);
						line2.E = line1.Project(line2.E);

						if( line1.IsCrossOverLine( line2 ) )
						{
							splitType = "O.Plane";	// 同じ方向に伸ばしていると重なる(平面接続型)
						}
						else
						{
							splitType = "P.Plane";	// 同じ方向に伸ばしていても重ならない(平面接続型)
						}
					}
					else
					{
						// ダクトの範囲内なら平面接続型とする
						short dtype = 0;
						// At different heights, dtype records whether either duct's section range
						// covers the other line. It only decides between O.Plane and O.Height
						// below, and the as Duct casts yield null for entities that are not ducts.
						if( Container.RutCnt_IsDuctRange(fEntity1 as Duct, line2) 
								|| Container.RutCnt_IsDuctRange(fEntity2 as Duct, line1) )
						{
							dtype = 1;	// ダクト
						}
						else
						{
							dtype = 0;
						}

						// 配管・ダクトの座標を平面に投影する
						Line line1XY = line1;
						line1XY.S = xyPlane.Project(line1XY.S);
						line1XY.E = xyPlane.Project(line1XY.E);

						Line line2XY = line2;
						line2XY.S = xyPlane.Project(line2XY.S);
						line2XY.E = xyPlane.Project(line2XY.E);

						// 配管・ダクトの距離チェック
						if( Calc.IsNearZero(line1XY.Distance(line2XY.S)) )
						{
							// After projection a near-zero distance means the lines line up when
							// seen along the normal and differ only in height, which gives
							// S.Height.
							splitType = "S.Height";	// 同一線上(高さ方向接続型)
						}
						else
						{
							// 配管・ダクト2の端点を配管・ダクト1の線上に投影する
							line2XY.S = line1XY.Project(line2XY.S);
							line2XY.E = line1XY.Project(line2XY.E);
									
							// Following the O and P labels, projected spans of 0–10 and 5–15 would
							// give O, and 0–10 and 12–20 would give P.
							if( line1XY.IsCrossOverLine(line2XY) )
							{
								if( dtype == 1 )
								{
									splitType = "O.Plane";	// 同じ方向に伸ばしていると重なる(平面接続型)
								}
								else
								{
									splitType = "O.Height";	// 同じ方向に伸ばしていると重なる(高さ方向接続型)
								}
							}
							else
							{
								splitType = "P.Height";	// 同じ方向に伸ばしていても重ならない(高さ方向接続型)
							}
						}
					}
				}
				else
				{
					// 平行でない接続
					bool isPosible1 = ValleLia.Entities.FacilityItems.Movement.CanTilt(line1.Vector);
					bool isPosible2 = ValleLia.Entities.FacilityItems.Movement.CanTilt(line2.Vector);
					bool retGet = false;

					if( isPosible1 && isPosible2 )
					{
						Point pointXY = new Point();
						retGet = line1.GetCrossPointXY(line2, ref pointXY);

						double interpo = line1.GetProjectInterpolaterXY(pointXY);
						Point S = line1.Lerp(interpo);
						retLine.S = S;

						interpo = line2.GetProjectInterpolaterXY(pointXY);
						Point E = line2.Lerp(interpo);
						retLine.E = E;
					}
					else
					{
						retGet = line1.GetCrossPoint(line2, ref retLine);
					}

					if(retGet == true)
					{
						// The case follows where the crossing falls. Inside both lines and away
						// from all four ends gives X. Inside line1 only gives T with isCross set,
						// inside line2 only gives T, and anything else gives L.
						if(line1.IsOnLine(retLine.S)
								&& ! retLine.S.IsNear(line1.S)
								&& ! retLine.S.IsNear(line1.E)
								&& line2.IsOnLine(retLine.E)
								&& ! retLine.E.IsNear(line2.S)
								&& ! retLine.E.IsNear(line2.E) )
						{
							// X字型
							splitType = "X";
						}
						else if( line1.IsOnLine(retLine.S)
									&& ! line1.S.IsNear( retLine.S )
									&& ! line1.E.IsNear( retLine.S ) )
						{
							isCross = true;

							// T字型
							splitType = "T";
						}
						else if( line2.IsOnLine(retLine.E) 
									&& ! line2.S.IsNear( retLine.E )
									&& ! line2.E.IsNear( retLine.E ) )
						{
							// T字型
							splitType = "T";
						}
						else
						{
							// L字型
							splitType = "L";
						}
				
						// For example, crossing points 0.05 apart are not near at the 0.02
						// tolerance, so L becomes L.Height, while points within 0.02 always give
						// .Plane. With a gap, X and T keep .Plane when either duct's range covers
						// the other line.
						if( ! retLine.S.IsNear(retLine.E, 0.02)
								&& ( splitType == "L"
									|| ( ! Container.RutCnt_IsDuctRange(fEntity1 as Duct, line2) 
										&& ! Container.RutCnt_IsDuctRange(fEntity2 as Duct, line1) ) ) )
						{
							splitType += ".Height";
						}
						else
						{
							splitType += ".Plane";
						}
					}
				}
			}
			else if( line1.GetCrossPoint(line2, ref retLine) )
			{
				// 片方が垂直方向の配管・ダクト
				splitType = "V";

				// 交点が離れている場合は垂直方向の配管・ダクトの範囲かで判断する
				if( ! retLine.S.IsNear(retLine.E) )
				{
					// This is the V case. If the crossing points are apart, .Plane is chosen when
					// the crossing lies inside the vertical duct's box (line1 is tested against
					// retLine.E, line2 against retLine.S), and .Height otherwise.
					Point lineLV = line1.Vector;
					Point lineVV = line2.Vector;

					// 垂直方向に向いているかつ配管・ダクトの範囲だったら
					if( lineLV.IsParallel(normal) && this.IsVDuctRange(line1, fEntity1, retLine.E) )
					{
						splitType += ".Plane";
					}
					// 垂直方向に向いているかつダクトの範囲だったら
					else if( lineVV.IsParallel(normal) && this.IsVDuctRange(line2, fEntity2, retLine.S) )
					{
						splitType += ".Plane";
					}
					else
					{
						splitType += ".Height";
					}
				}
				else
				{
					splitType += ".Plane";
				}

				// isCross is true when the crossing lies on line1. This reverses which entity
				// supplies group1 below.
				isCross = line1.IsOnLine(retLine.S);
			}

			// 配管・ダクトの接続種類の一覧を更新
			RouteConnectInfo[] infos = null;

			if( ! string.IsNullOrEmpty(splitType) )
			{
				// 交差する側を入れ替えてグループを取得する
				FacilityEntity targetEntity = null;
				// The entity on which the crossing lies becomes the target. For example, a T whose
				// crossing is inside line1 takes group1 from fEntity2 and group2 from fEntity1.
				FacilityEntity originEntity = null;
				if( isCross )
				{
					originEntity = fEntity2;
					targetEntity = fEntity1;
				}
				else
				{
					originEntity = fEntity1;
					targetEntity = fEntity2;
				}

				// 最初に取得エンティティの仕様情報を取得する
				string group1 = GetConnectGroupID(originEntity);

				// その後にターゲットエンティティの仕様情報を取得する
				string group2 = GetConnectGroupID(targetEntity);

				// 取得するエンティティが外部参照の場合は外部参照からグループデータを取得する
				if( origiEntity1 != null && origiEntity1.IsExternal == true && origiEntity1.IsRoute() == true )
				{
					// For an external route, the group comes from the originally picked entity
					// rather than from fEntity, which GetContainer may have replaced. isCross
					// chooses the slot in the same way as above.
					if(isCross == false )
					{
						group1 = GetConnectGroupID(origiEntity1);
					}
					else
					{
						group2 = GetConnectGroupID(origiEntity1);
					}
				}

				if( origiEntity2 != null && origiEntity2.IsExternal == true && origiEntity2.IsRoute() == true )
				{
					if(isCross == false )
					{
						group2 = GetConnectGroupID(origiEntity2);
					}
					else
					{
						group1 = GetConnectGroupID(origiEntity2);
					}
				}

				// 配管・ダクト等：で接続・結合する配管・ダクトの種類・方法を定義した情報
				infos = ValleLia.Application.RouteConnectInfos.GetRouteConnectInfos(group1, group2, splitType);

				// ラバー表示中・表示された座標リスト等をクリア
				this.CancelUpdateEntities();

				// 実施できない接続・結合を外す
				if( infos != null )
				{
					// 実施可能な接続リスト
					List<RouteConnectInfo> okInfos = new List<RouteConnectInfo>();

					// Each candidate is trial-run with ConnectEntity in check mode and kept only
					// if it succeeds. Under the debug setting, failing candidates are kept with a
					// leading ×. Pending updates are cleared after every trial so that trials do
					// not accumulate.
					for( int i = 0; i < infos.Length; i++ )
					{
						RouteConnectInfo info = infos[i];

						// 接続をチェックする
						if( this.ConnectEntity(info, true) )
						{
							okInfos.Add(info);
						}
						// 接続ができない要因をデバッグできるようにデバッグ設定が有効なら残す
						else if( ValleLia.Application.Debug 
								 && ValleLia.Application.get_Debug("結合コマンドのデバッグ"))
						{
							// 接続できないことをボタン名で示す
							if(!info.BtnText.StartsWith("×"))
							{
								// The StartsWith test keeps a single mark even if an info already
								// carries one when the list is rebuilt.
								info.BtnText = "×" + info.BtnText;
							}
							okInfos.Add(info);
						}

						// ラバー表示中・表示された座標リスト等をクリア
						this.CancelUpdateEntities();
					}
					// A null result from the lookup stays null and makes the method return false.
					// An empty filtered array still counts as success.
					infos = okInfos.ToArray();
				}

				// 配管・ダクト等：で接続・結合する配管・ダクトの種類・方法を定義した情報
				this.panel.SetRouteConnectInfos(infos);
			}

			// モードを切り分ける
			if( fEntity1.IsDuct() || fEntity2.IsDuct() )
			{
				// For ducts with known sizes on a straight layout (S or P), equal sizes show the
				// hopper length and differing sizes show the S-curve length. Other layouts show
				// neither.
				bool hopperVisible = false;	// ホッパー長表示する
				bool scurveVisible = false;	// Ｓ字型丸ダクト長表示する

				// 結合方法が直線上の場合はサイズによって表示を切り替える
				if( fEntity1.Size != null && fEntity2.Size != null )
				{
					if( splitType == "S.Plane" || splitType == "S.Height" 
							|| splitType == "P.Plane" || splitType == "P.Height" )
					{
						if( fEntity1.Size.IsEquals(fEntity2.Size, ValleLia.Entities.FacilityItems.Size.GetSizeTable(base.DocumentSettings)) )
						{
							// 太さに違いがない
							hopperVisible = true;
						}
						else
						{
							// サイズが異なる
							scurveVisible = true;
						}
					}
				}

				// A circle duct on either side selects circle-duct mode, and the two visibility
				// flags are then not used.
				if( fEntity1.EntityType == "Facility.Pipe.CircleDuct"
					||  fEntity2.EntityType == "Facility.Pipe.CircleDuct" )
				{
					this.panel2.ToCircleDuctMode();
				}
				else
				{
					// 通常処理
					this.panel2.ToDuctMode(scurveVisible, hopperVisible);
				}
			}
			else
			{
				this.panel2.ToPipeMode();
			}

			// ラバー表示中・表示された座標リスト等をクリア
			this.CancelUpdateEntities();

			// Returns true whenever a list was fetched, even if every candidate was filtered out.
			// An empty splitType always returns false.
			return (infos != null);
		}

		/// <summary>
		/// 配管・ダクトの結合情報グループIDを取得する。
		/// </summary>
		/// <param name="fEntity">fEntity</param>
		/// <returns>結合情報グループID</returns>
		string GetConnectGroupID(FacilityEntity fEntity)
		{
			// 最初に取得エンティティの仕様情報を取得する
			string group = "";
			if( fEntity != null )
			{
				// The group is the second valvavan-separated part of EntityType. Ducts and pipe-class
				// ducts use the third part or a more specific kind.
				string[] etype = fEntity.EntityType.Split('.');
				// For example, "Facility.Pipe.CircleDuct" first gives "Pipe", and a duct that is
				// not flexible is then regrouped as "CircleDuct". Under "Duct" the third part
				// becomes the group, except that RectCardboardDuct stays "Duct". A type with one
				// part leaves the group empty.
				if( etype != null && 2 <= etype.Length )
				{
					group = etype[1];
					if( group == "Duct" )
					{
						// ダンボールダクト以外はエンティティ種別をグループとする
						if( etype[2] == "RectCardboardDuct" )
						{
							group = "Duct";

						}
						else
						{
							group = etype[2];
						}
					}
					else if( group == "Pipe" )
					{
						// Under "Pipe", ducts map to the flexible, circle or spiral group, and
						// electric pipes map to their own groups. A plain pipe keeps "Pipe".
						if( fEntity.IsDuct() )
						{
							// フレキダクト
							if(fEntity.IsFlexibleDuct())
							{
								group = "ShapeFlexibleDuct";
							}
							//丸ダクトのとき
							else if( 0 < etype.Length && etype[2] == "CircleDuct")
							{
								group = "CircleDuct";
							}
							else
							{
								// スパイラルダクト
								group = "Spiral";
							}
						}
						else if( fEntity.IsElPipe() )
						{
							// 電線管
							group = "ElPipe";
						}
						else if( fEntity.IsElCablePipe() )
						{
							// ケーブル配管
							group = "ElCablePipe";
						}
					}
					else if( group == "ElRack" )
					{
						// 電気ダクト
						if( fEntity.IsElDuct() )
						{
							// Under "ElRack", the three electric kinds tested here get their own
							// group, and any other rack keeps "ElRack".
							group = "ElDuct";
						}
						// 電気バスダクト
						else if( fEntity.IsElBusduct() )
						{
							group = "ElBusduct";
						}
						// 電気レースウェイ
						else if( fEntity.IsElLaceway() )
						{
							group = "ElLaceway";
						}
					}
				}
			}

			GC.KeepAlive(this);
			return group;
		}


		/// <summary>
		/// 選択中の配管・ダクト等を接続する。
		/// </summary>
		/// <param name="info">配管・ダクト等：で接続・結合する配管・ダクトの種類・方法を定義した情報</param>
		/// <param name="isCheck">チェックのみ行うか</param>
		private bool ConnectEntity(RouteConnectInfo info, bool isCheck)
		{
			FacilityEntity targetEntity = null;
			FacilityEntity originEntity = null;
			// Both the trial checks and the real connection resolve the pair again from the
			// selection, repeating the steps of OnSelectChangedEntity. They do not rely on the
			// fields stored there.
			if( this.cmdSelectEntity.TotalCount < 2 )	// 選択エンティティの対象数(配管・ダクトが少ない)
			{
				GC.KeepAlive(this);
				return false;
			}

			Point selectPoint0 = Point.Empty;
			Point selectPoint1 = Point.Empty;
			if( ! this.GetSelectEntity(ref originEntity, ref selectPoint0, ref targetEntity, ref selectPoint1) )
			{
				return false;
			}

			// The two GetContainer calls below run even when isCheck is true. Each can create a
			// container and replace the local variable with the route built at the connection
			// point.
			FacilityEntity fEntity1 = originEntity;
			FacilityEntity fEntity2 = targetEntity;

			// The external flag is taken before GetContainer swaps the entities, so it describes
			// the picked pair even if the replacements are local.
			short chainedItemNo1 = 0;
			short chainedItemNo2 = 0;

			// 外部参照が含まれるか
			bool isTargetExternal = fEntity1.IsExternal || fEntity2.IsExternal;

			// 配管/ダクト以外のアイテムが含まれる場合旧ロジックを使用する
			//（外部参照から選択した場合を除く）
			if( ! fEntity1.IsRoute() || ! fEntity2.IsRoute()
					|| fEntity1.IsExternal || fEntity2.IsExternal )
			{
				if( ! this.GetChainNo(ref fEntity1, ref fEntity2, ref chainedItemNo1, ref chainedItemNo2) )
				{
					return false;
				}

				// 選択点を取得する
				ChainedItem chainedItem1 = fEntity1.get_ChainedItem( chainedItemNo1 );
				if( chainedItem1 != null )
				{
					selectPoint0 = chainedItem1.Point;
				}
				else if( ! fEntity1.IsRoute() )
				{
					GC.KeepAlive(this);
					return false;
				}

				// 選択点を取得する
				ChainedItem chainedItem2 = fEntity2.get_ChainedItem( chainedItemNo2 );
				if( chainedItem2 != null )
				{
					selectPoint1 = chainedItem2.Point;
				}
				else if( ! fEntity2.IsRoute() )
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			// 接続対象1の配管・ダクト等を設定
			if( this.GetContainer(ref fEntity1, chainedItemNo1, fEntity2) == null )
			{
				return false;
			}
			// 接続対象2の配管・ダクト等を設定
			if( this.GetContainer(ref fEntity2, chainedItemNo2, fEntity1) == null )
			{
				return false;
			}

			// 外部参照時に自己位置を確定させたエンティティを引き渡す
			return this.ConnectEntity(info, fEntity1, selectPoint0, fEntity2, selectPoint1, isCheck, isTargetExternal);
		}

		/// <summary>
		/// 指定の配管・ダクト等を接続する。
		/// </summary>
		/// <returns>接続できたら true</returns>
		private bool ConnectEntity(RouteConnectInfo info, FacilityEntity fEntity1, Point selectPoint1, FacilityEntity fEntity2, Point selectPoint2, bool isCheck, bool isTargetExternal)
		{
			if( info != null )
			{
				if( fEntity1 != null && fEntity2 != null )
				{

					// ホッパー長を設定する
					if( info.GroupId == "CircleDuct.CircleDuct" )
					{
						// The hopper, S-curve and flexible-subset values are written onto the info
						// object before every attempt. Trials and the real connection therefore
						// use the current panel2 settings.
						info.HopperLength = this.panel2.CircleHopperLength;
					}
					else
					{
						info.HopperLength = this.panel2.HopperLength;
					}

					// S字丸ダクトで計算時に利用する値を設定する
					info.ScurveLength = this.panel2.ScurveLength;

					// フレキ系中間サブセットIDを取得する
					if( info.FlexType.Contains("ARUMI") )
					{
						// A FlexType containing "ARUMI" or "NEWHOPE" picks the matching flexible
						// subset search. Anything else sets the ID to zero.
						info.FlexibleSubsetID = GetArumiFlexiblePartsSubsetID();
					}
					else if( info.FlexType.Contains("NEWHOPE") )
					{
						info.FlexibleSubsetID = GetNewhopeFlexiblePartsSubsetID();
					}
					else
					{
						info.FlexibleSubsetID = 0;
					}

					SelectedEntity selected = null;
					if( this.cmdSelectEntity.Count >= 2 )
					{
						selected = this.cmdSelectEntity[1];
					}
					else if( this.cmdSelectEntity.ExternalCount == 1 )
					{
						selected = this.cmdSelectEntity[0];
					}

					if( selected == null )
					{
						GC.KeepAlive(this);
						return false;
					}

					// 法線を取得する
					Plane plane = new Plane();
					// The plane passes through the second pick point, with the same normal rule as
					// OnSelectChangedEntity, so trials and the final connection use the
					// orientation the list was built on.
					plane.Point = selected.SelectPoint;
					Point vector = this.GetStandardNormalForElRack(fEntity1, fEntity2, selected.Viewport);
					plane.Normal = vector;

					Point v0 = Point.XVector;
					Point v1 = Point.YVector;
					Point v2 = Point.ZVector;

					// いずれの軸にも平行でない場合はZ方向とする
					if( ! plane.Normal.IsParallel(v0) 
							&& ! plane.Normal.IsParallel(v1)
							&& ! plane.Normal.IsParallel(v2) )
					{
						plane.Normal = Point.ZVector;
					}

					// 配管・ダクトの垂直方向(押出方向)方向を指定して配管・ダクトを接続、結合する
					bool ret = false;

					// 配管/ダクトのコンテナが取得できていたら接続を行う
					Container container = fEntity1.GetContainer();
					// The connection always runs through fEntity1's container. If fEntity1 has
					// none, the result is false.
					if( container != null )
					{
						// isCheck and isTargetExternal are passed through unchanged, together with
						// both entities and their points.
						ret = container.RutCnt_Connect(isCheck, isTargetExternal, plane, info, selectPoint1, selectPoint2, fEntity1, fEntity2);
					}

					GC.KeepAlive(this);
					return ret;
				}
			}

			return false;
		}

		/// <summary>
		/// エンティティを配管・ダクト等にキャストする（取得不可能な場合は指定タイプに対処）
		/// </summary>
		/// <param name="dbEntity">dbEntity</param>
		/// <returns>配管・ダクト等にキャストしたエンティティ</returns>
		private FacilityEntity CastRouteEntity(DbEntity dbEntity)
		{
			FacilityEntity target = dbEntity as FacilityEntity;


			// 単線エンティティを発見した場合は、接続している配管・ダクトとする
			FacilityEntity route = null;
			SingleLine singleRoute = dbEntity as SingleLine;
			if( singleRoute != null )
			{
				target = null;

				foreach( uint onId in singleRoute.OnLineIDs )
				{
					route = FindEntity( onId ) as FacilityEntity;
					if( CheckEntityType(route) )
					{
						target = route;
						break;
					}
				}
			}

			GC.KeepAlive( this );
			return target;
		}


		/// <summary>
		/// 単一配管・ダクトから配管・ダクト間の配管・ダクトに変換する
		/// </summary>
		/// <param name="dbEntity0">dbEntity0</param>
		/// <param name="dbEntity1">dbEntity1</param>
		/// <returns>変換後の配管・ダクトが取得できたら true</returns>
		private bool SingleToDoubleRouteEntity(ref DbEntity dbEntity0, ref DbEntity dbEntity1)
		{
			FacilityEntity fEntity0 = dbEntity0 as FacilityEntity;
			FacilityEntity fEntity1 = dbEntity1 as FacilityEntity;
			// Both entities must be FacilityEntity. An entry that is not a SingleLine, or whose
			// OnLineIDs list is empty, is left as it is; the result is true only if both refs end
			// up non-null.
			if( fEntity0 == null || fEntity1 == null )
			{
				return false;
			}

			SingleLine route0 = dbEntity0 as SingleLine;
			SingleLine route1 = dbEntity1 as SingleLine;
			// 接続相手が一本配管・ダクトだったら距離が近い方を接続点にする
			if(route0 != null)
			{
				// When both are single lines, parallel lines (GetRouteCrossPoint false) are
				// matched by their nearest end pair, and crossing lines use where the crossing
				// falls.
				if(route1 != null)
				{
					if( route0.OnLineIDs != null && 0 < route0.OnLineIDs.Count
							&& route1.OnLineIDs != null && 0 < route1.OnLineIDs.Count)
					{
						// 配管・ダクトの両端点を取得する
						Point e0 = route0.EndPoint;
						Point s0 = route0.StartPoint;
						Line l0 = new Line(s0, e0);

						Point e1 = route1.EndPoint;
						Point s1 = route1.StartPoint;
						Line l1 = new Line(s1, e1);

						Line retLine = new Line();
						if( ! Container.GetRouteCrossPoint(l0, l1, ref retLine) )	// false:平行線
						{
							double length1_ss = l0.S.Distance(l1.S);
							double length1_se = l0.S.Distance(l1.E);
							double length1_es = l0.E.Distance(l1.S);
							double length1_ee = l0.E.Distance(l1.E);

							// For example, l0 from (0,0,0) to (10,0,0) and l1 from (12,0,0) to
							// (20,0,0) give ss=12, se=20, es=2 and ee=10. es is smallest, so
							// route0 uses GetDoubleRoute(false) and route1 uses (true). Ties go to
							// the earlier test.
							if( length1_ss <= length1_se
									&& length1_ss <= length1_es
									&& length1_ss <= length1_ee)
							{
								dbEntity0 = route0.GetDoubleRoute(true);
								dbEntity1 = route1.GetDoubleRoute(true);
							}
							else if( length1_se <= length1_ss
									 && length1_se <= length1_es
									 && length1_se <= length1_ee)
							{
								dbEntity0 = route0.GetDoubleRoute(true);
								dbEntity1 = route1.GetDoubleRoute(false);
							}
							else if( length1_es <= length1_ss
									 && length1_es <= length1_se
									 && length1_es <= length1_ee)
							{
								dbEntity0 = route0.GetDoubleRoute(false);
								dbEntity1 = route1.GetDoubleRoute(true);
							}
							else
							{
								dbEntity0 = route0.GetDoubleRoute(false);
								dbEntity1 = route1.GetDoubleRoute(false);
							}

						}
						else // 配管・ダクトが交わる場合
						{
							// 接続点と配管・ダクト方向から接続するエンドポイントを決める
							bool dstGet0 = l0.IsOnLine(retLine.S);
							bool dstGet1 = l1.IsOnLine(retLine.E);

							// A crossing inside both lines leaves no end to choose, so false is
							// returned. A crossing inside one line takes that line's route at the
							// point, and the other line takes the route nearest the crossing.
							if( dstGet0 )
							{
								if( dstGet1 )
								{
									GC.KeepAlive( this );
									return false;
								}
								dbEntity0 = route0.GetOnLinePointRouteEntity(retLine.S);
								dbEntity1 = route1.GetNearBasePointRouteEntity(retLine.E);
							}
							else
							{
								dbEntity0 = route0.GetNearBasePointRouteEntity(retLine.S);

								if( dstGet1 )
								{
									dbEntity1 = route1.GetOnLinePointRouteEntity(retLine.E);
								}
								else
								{
									dbEntity1 = route1.GetNearBasePointRouteEntity(retLine.E);
								}
							}
						}
					}
				}
				else if(fEntity1.IsRoute())
				{
					// For a single line against a route, the route's movement line stands in as
					// the partner line. Only dbEntity0 is replaced.
					ContainerNode otherNode = fEntity1.GetContainerNode();
					if(route0.OnLineIDs != null && 0 < route0.OnLineIDs.Count && otherNode != null)
					{
						// 配管・ダクトの両端点を取得する
						Point e0 = route0.EndPoint;
						Point s0 = route0.StartPoint;
						Line l0 = new Line(s0, e0);

						Line l1 = otherNode.Movement.GetLine();

						Line retLine = new Line();
						if( ! Container.GetRouteCrossPoint(l0, l1, ref retLine) )	// false:平行線
						{
							double length0_s = l0.S.Distance(l1.S);
							double length0_e = l0.S.Distance(l1.E);
							double length1_s = l0.E.Distance(l1.S);
							double length1_e = l0.E.Distance(l1.E);

							if( length0_s <= length0_e
									&& length0_s <= length1_s
									&& length0_s <= length1_e)
							{
								dbEntity0 = route0.GetDoubleRoute(true);
							}
							else if( length0_e <= length0_s
									 && length0_e <= length1_s
									 && length0_e <= length1_e)
							{
								dbEntity0 = route0.GetDoubleRoute(true);
							}
							else if( length1_s <= length0_s
									 && length1_s <= length0_e
									 && length1_s <= length1_e)
							{
								dbEntity0 = route0.GetDoubleRoute(false);
							}
							else
							{
								dbEntity0 = route0.GetDoubleRoute(false);
							}
						}
						else // 配管・ダクトが交わる場合
						{
							// 接続点と配管・ダクト方向から接続するエンドポイントを決める
							bool dstGet0 = l0.IsOnLine(retLine.S);
							bool dstGet1 = l1.IsOnLine(retLine.E);

							if( dstGet0 )
							{
								if( dstGet1 )
								{
									GC.KeepAlive( this );
									return false;
								}
								dbEntity0 = route0.GetOnLinePointRouteEntity(retLine.S);
							}
							else
							{
								dbEntity0 = route0.GetNearBasePointRouteEntity(retLine.S);
							}
						}
					}
				}
				else
				{
					// For a single line against equipment, the equipment base point is projected
					// onto the line. A foot beyond the line picks the route at the nearer end, and
					// a foot on the line returns false.
					if(route0.OnLineIDs != null && 0 < route0.OnLineIDs.Count)
					{
						// 機器と配管・ダクトだったら機器の基点から線分への垂線で判断する
						Point basePoint = fEntity1.BasePoint;
						Line line = new Line(route0.StartPoint, route0.EndPoint);

						// 垂線で交わる座標
						Point project = line.Project(basePoint);

						// 垂線で交わる座標が配管・ダクトの外なら近い端点側を使う
						if( ! line.IsOnLine(project) )
						{
							dbEntity0 = route0.GetNearBasePointRouteEntity(project);
						}
						else
						{
							GC.KeepAlive( this );
							return false;
						}
					}
				}
			}
			else if(route1 != null)
			{
				// These are the same cases with the single line second, so only dbEntity1 is
				// replaced.
				if(fEntity0.IsRoute())
				{
					ContainerNode otherNode = fEntity0.GetContainerNode();
					if(route1.OnLineIDs != null && 0 < route1.OnLineIDs.Count && otherNode != null)
					{
						// 配管・ダクトの両端点を取得する
						Point e1 = route1.EndPoint;
						Point s1 = route1.StartPoint;

						Line l0 = otherNode.Movement.GetLine();
						Line l1 = new Line(s1, e1);

						Line retLine = new Line();
						if( ! Container.GetRouteCrossPoint(l0, l1, ref retLine) )	// false:平行線
						{
							double length0_s = l0.S.Distance( l1.S );
							double length0_e = l0.S.Distance( l1.E );
							double length1_s = l0.E.Distance( l1.S );
							double length1_e = l0.E.Distance( l1.E );
							if(length0_s <= length0_e
									&& length0_s <= length1_s
									&& length0_s <= length1_e)
							{
								dbEntity1 = route1.GetDoubleRoute(true);
							}
							else if( length0_e <= length0_s
									 && length0_e <= length1_s
									 && length0_e <= length1_e )
							{
								dbEntity1 = route1.GetDoubleRoute(false);
							}
							else if( length1_s <= length0_s
									 && length1_s <= length0_e
									 && length1_s <= length1_e )
							{
								dbEntity1 = route1.GetDoubleRoute(true);
							}
							else
							{
								dbEntity1 = route1.GetDoubleRoute(false);
							}
						}
						else // 配管・ダクトが交わる場合
						{
							// 接続点と配管・ダクト方向から接続するエンドポイントを決める
							bool dstGet0 = l0.IsOnLine(retLine.S);
							bool dstGet1 = l1.IsOnLine(retLine.E);

							if( dstGet0 )
							{
								if( dstGet1 )
								{
									GC.KeepAlive( this );
									return false;
								}
								dbEntity1 = route1.GetNearBasePointRouteEntity(retLine.E);
							}
							else if( dstGet1 )
							{
								dbEntity1 = route1.GetOnLinePointRouteEntity(retLine.E);
							}
							else
							{
								dbEntity1 = route1.GetNearBasePointRouteEntity(retLine.E);
							}
						}
					}
				}
				else
				{
					if(route1.OnLineIDs != null && 0 < route1.OnLineIDs.Count)
					{
						// 配管・ダクトの両端点を取得する
						Point e1 = route1.EndPoint;
						Point s1 = route1.StartPoint;
						Line l1 = new Line(s1, e1);

						Point position = fEntity0.BasePoint;
						Point project = l1.Project(position);
						if( ! l1.IsOnLine(project) )
						{
							// 垂線で交わる座標が配管・ダクトの外なら近い端点側を使う
							dbEntity1 = route1.GetNearBasePointRouteEntity(project);
						}
						else
						{
							GC.KeepAlive( this );
							return false;
						}
					}
				}
			}

			// 配管・ダクトを取得できたかどうか
			if( dbEntity0 != null && dbEntity1 != null )
			{
				// 配管・ダクトは変換できた
				return true;
			}

			// 配管・ダクトを変換できなかった
			return false;
		}

		/// <summary>
		/// 配管・ダクト等の接続点側の配管・ダクトを取得する。
		/// また、所属Containerを取得する。
		/// </summary>
		/// <param name="targetEntity">配管・ダクト等</param>
		/// <param name="chainedItemNo">chainedItemNo</param>
		/// <param name="subEntity">接続相手</param>
		/// <returns>所属Container</returns>
		private Container GetContainer(ref FacilityEntity targetEntity, short chainedItemNo, FacilityEntity subEntity)
		{
			Container container = null;		// 取得対象Container

			PartsSubSet subset = null;
			Purpose purpose = null;
			Layer layer = null;

			// 接続対象を引き継ぐ
			FacilityEntity pipeEntity = targetEntity;

			// With either entity null, null is returned and targetEntity is left unchanged.
			if( pipeEntity != null && subEntity != null )
			{
				DbEntity dbEntity = subEntity;

				// 外部参照の場合は例外として処理をする
				if( pipeEntity.IsExternal == true && dbEntity.IsExternal == false )
				{
					// An external target with a local partner is rebuilt through a substitute
					// entity rather than through its own container.
					GC.KeepAlive( this );
					return this.GetContainerForExternalReference(ref targetEntity, chainedItemNo, subEntity);
				}
				// 配管・ダクトの場合は所属Containerをそのまま返す
				else if( targetEntity.IsRoute() == true )
				{
					// A route already has a container, found by ContainerID. The result is null if
					// that ID does not resolve to a Container.
					container = FindEntity( targetEntity.ContainerID ) as Container;
					GC.KeepAlive( this );
					return container;
				}

				ChainedItem item = targetEntity.GetChainedItem(chainedItemNo);
				// For equipment, only a chained item that is a connection end qualifies. Otherwise
				// null is returned and targetEntity is unchanged.
				if( item != null && item.ConnectEnd== true )
				{
					// 太さの入れ替えのフラグがたっていたら太さを入れ替えたデータとして処理をする
					if(item.IsSizeSwap())
					{
						// The swapped size is stored on the item before the item's size is used
						// for the new segment.
						item.Size = item.SwapRectDuctSize();
					}

					// 所属コンテナを探し出す
					container = FindEntity( targetEntity.ContainerID ) as Container;
					if( container == null )
					{
						// With no existing container, layer, purpose and subset come from
						// GetLayerPurposeSubset. If that fails, null is returned before any
						// container is created.
						layer = null;
						purpose = null;
						subset = null;

						// 継ぎ手を作るのに必要な情報を取得する
						if( this.GetLayerPurposeSubset(targetEntity, chainedItemNo, ref layer, ref purpose, ref subset) == false )
						{
							return null;
						}

						// Containerが取得できなかったので生成する
						container = (Container)CreateEntity(typeof(Container));
						if( container.CommonAttribute == null )
						{
							container.CommonAttribute = new FacilityCommonAttribute();
						}
						container.CommonAttribute.LayerID = (layer.ID);
						container.CommonAttribute.PurposeID = (purpose.ID);
						container.CommonAttribute.PartsSubSetID = (subset.ID);
					}
					else
					{
						// 接続対象を引き継ぐ
						FacilityEntity pipe = pipeEntity;
						// An existing container must hold the target as a node. Purpose and subset
						// then come from that node, and the layer comes from the target.
						ContainerNode node = container.Nodes.Find( pipe.ID );
						if( node == null )
						{
							GC.KeepAlive( this );
							return null;
						}

						// Containerの属性を設定する
						if( container.CommonAttribute == null )
						{
							container.CommonAttribute = new FacilityCommonAttribute();
						}
						container.CommonAttribute.PurposeID = node.PurposeID;
						container.CommonAttribute.PartsSubSetID = node.PartsSubSetID;
						container.CommonAttribute.LayerID = (targetEntity.LayerID);
					}

					// 接続点から伸ばす配管・ダクトの座標を作成する
					{
						Point setVector = Point.Empty;
						PointArray points = new PointArray();

						Point center = item.CenterPoint;
						points.Add( center );
						// The new segment starts at the item's centre point. A zero-length item
						// gets a second point 50 item vectors away: point (0,0,0) with vector
						// (1,0,0) gives (50,0,0). Otherwise the item point itself is the second
						// point.
						if ( Calc.IsNearZero(item.Length) )
						{
							setVector = -( item.Vector * 50);
							Point setPoint = item.Point - setVector;
							points.Add( setPoint );
						}
						else
						{
							points.Add( item.Point );
						}

						// コンテナの作成と、接続の構造体定義を行う
						CreateContainerArg createContainerArg = new CreateContainerArg();
						// Drawing attributes are copied from the target. The single-line flag is
						// then refined from the second pick's viewport, or from the first pick's
						// when only one is selected.
						container.CommonAttribute.PenColor = (targetEntity.PenColor);
						container.CommonAttribute.PenPattern = (targetEntity.PenPattern);
						container.CommonAttribute.PenWidth = (targetEntity.PenWidth);
						container.CommonAttribute.Paint = (targetEntity.Paint);
						container.CommonAttribute.Single = (targetEntity.IsSingle());

						// 選択したビューポートでの単線表示かを取得する
						if(this.cmdSelectEntity.Count == 1)
						{
							uint viewportId = this.cmdSelectEntity[0].Viewport.ID;
							byte isSingle = (byte)(targetEntity.IsSingle(viewportId)? 1 : 0);
							container.CommonAttribute.Single = (isSingle != 0);
						}
						else if(this.cmdSelectEntity.Count > 1)
						{
							uint vid = this.cmdSelectEntity[1].Viewport.ID;
							byte isSingle = (byte)(targetEntity.IsSingle(vid)? 1 : 0);
							container.CommonAttribute.Single = (isSingle != 0);
						}
						// 建物階層名を設定する
						container.CommonAttribute.BaseFloorName = targetEntity.BaseFloorName;

						// The remaining arguments are fixed: no saddles, zero alignment, height
						// connection and direction on, and no shape path.
						createContainerArg.Size = (item).Size;

						//サドル利用フラグ
						createContainerArg.UseSaddle = false;

						// 上面サドル利用フラグ
						createContainerArg.TopUseSaddle = false;

						// 配置基準
						createContainerArg.AlignmentV = 0;
						createContainerArg.AlignmentH = 0;

						// 高さ調整を行うか
						createContainerArg.ConnectHeight = true;

						// 方向指定
						createContainerArg.Direction = true;

						// 形状パス
						createContainerArg.ShapePath = "";

						// 作成処理で使用するID一覧
						List<uint> pipeIDList = new List<uint>();

						// 作成されたContainerNode
						ContainerNode cnode = null;

						// 作成処理で使用するID一覧
						List<uint> bypassIds = new List<uint> ();

						bool isDuctAdd = false;

						// 接続対象を引き継ぐ
						FacilityEntity pipe = pipeEntity;
						uint targetId = pipe.ID;

						// コンテナを作成する
						if( container.CreateContainer(createContainerArg, points, ref targetId, ref chainedItemNo, 0, 0, pipeIDList, ref cnode, ref isDuctAdd, bypassIds) 
								&& cnode.IsEdgeNode() )
						{
							// Containerの作成が成功したので、座標を移動する
							container.MoveContainer(cnode, setVector);

							// 作られたContainerNodeを元に実物の配管・ダクト等を取得する
							ContainerNode riverNode = cnode.get_Node(0);
							// Creation must succeed and yield an edge node. The container is then
							// moved by setVector, which is assigned only for a zero-length item,
							// and the first child node's entity becomes the new target.
							if(riverNode != null)
							{
								FacilityEntity retEntity = FindEntity(riverNode.ID) as FacilityEntity;
								if( retEntity != null )
								{
									targetEntity = retEntity;

									GC.KeepAlive( this );
									return container;
								}
							}
						}

						// Any failure from here returns null without replacing targetEntity.
						return null;
					}
				}

				GC.KeepAlive( this );
				return null;
			}

			return null;
		}

		/// <summary>
		/// 外部参照の配管・ダクト等を取得する時用。
		/// </summary>
		/// <param name="targetEntity">配管・ダクト等</param>
		/// <param name="chainedItemNo">chainedItemNo</param>
		/// <param name="subEntity">接続相手</param>
		/// <returns>作成したContainer</returns>
		private Container GetContainerForExternalReference(ref FacilityEntity targetEntity, short chainedItemNo, FacilityEntity subEntity)
		{
			if( targetEntity != null && subEntity != null )
			{
				// サブの接続箇所も取得する
				Container sub = null;
				// The local partner must belong to a container. Its node supplies purpose and
				// subset for the new one.
				ContainerNode subNode = subEntity.GetContainerNode(ref sub);
				if(sub == null || subNode == null)
				{
					GC.KeepAlive( this );
					return null;
				}

				// コンテナの作成と、接続の構造体定義を行う
				CreateContainerArg arg = new CreateContainerArg();

				// コンテナの作成
				Container container = (Container)CreateEntity(typeof(Container));
				// A new container is created on every call, before the item and substitute checks
				// below.
				if( container == null )
				{
					GC.KeepAlive( this );
					return null;
				}

				// 接続点を取得する
				ChainedItem item2 = targetEntity.GetChainedItem(chainedItemNo);
				if( item2 == null )
				{
					GC.KeepAlive( this );
					return null;
				}

				// 接続端でなければ接続端とする
				if( ! item2.ConnectEnd )
				{
					// 外部参照先の属性から接続端にしてよいかを判断する
					if( ! IsExternalSkipConnectEnd(targetEntity, item2.No) )
					{
						// A non-end item becomes a connection end only if IsExternalSkipConnectEnd
						// allows it. Otherwise null is returned.
						return null;
					}
					item2.ConnectEnd = true;
				}

				// 太さの入れ替えのフラグがたっていたら太さを入れ替えたデータとして処理をする
				if(item2.IsSizeSwap())
				{
					item2.Size = item2.SwapRectDuctSize();
				}

				// 外部参照の代替エンティティを作成する
				FacilityEntity mergeEntity = this.CreateExternalReferenceSubstituteEntity(targetEntity, item2.Point, item2.Vector, item2.Normal);
				// The substitute stands in for the external part at the item's point, vector and
				// normal. It is deleted again after creation, whether creation succeeded or not.
				if( mergeEntity == null )
				{
					return null;
				}

				// 外部参照の起点分を移動する
				Point basePoint = targetEntity.ExternalBasePoint;
				// Adding ExternalBasePoint applies the same offset that GetChainNo adds when
				// comparing external points.
				item2.Point += (basePoint);

				if( targetEntity.IsPacking() )
				{
					// A packed part gets a suffix on its connection type name. An
					// electric-category size with an empty name gets a single space, so the name
					// is not empty.
					item2.ConnectTypeName = item2.ConnectTypeName + "(パッキン不要)";
				}
				if( item2.Size.IsElCategory() && string.IsNullOrEmpty(item2.ConnectTypeName) )
				{
					item2.ConnectTypeName = " ";
				}

				// 接続点番号を1に変更する
				item2.No = 1;
				// The item becomes chained item 1 with zero length. This matches chainedItemNo2 =
				// 1, which is passed to CreateContainer.
				item2.Length = 0;

				// 特徴点情報を更新する
				mergeEntity.UpdateChainedItem( item2 );

				// 接続対象を引き継ぐ
				FacilityEntity pipe2 = mergeEntity;
				uint targetId = pipe2.ID;

				short chainedItemNo2 = 1;

				// 接続相手の属性を引き継ぐ
				if( container.CommonAttribute == null )
				{
					container.CommonAttribute = new FacilityCommonAttribute();
				}
				container.CommonAttribute.PurposeID = subNode.PurposeID;
				container.CommonAttribute.PartsSubSetID = subNode.PartsSubSetID;

				// 接続相手のサブセットがサイズ区分と異なる場合はサイズ区分に合ったサブセットを使用する
				PartsSubSet subset = FindEntity(subNode.PartsSubSetID) as PartsSubSet;
				// If the partner's duct subset does not fit the item's size category, a subset for
				// that category is looked up. If nothing is found, the partner's subset ID is
				// kept.
				if( subset != null && subset.IsDuct() && ! subset.IsEqualsSizeCategory(item2.Size.Category) )
				{
					if( item2.Size.IsRectMetalDuctCategory() )
					{
						subset = FindEntity(this.GetRectanglePartsSubsetID()) as PartsSubSet;
					}
					else if( item2.Size.IsRectCardboardDuctCategory() )
					{
						subset = FindEntity(this.GetCardboardRectanglePartsSubsetID()) as PartsSubSet;
					}
					else if( item2.Size.IsSpiralDuctCategory() )
					{
						subset = FindEntity(this.GetSpiralPartsSubsetID()) as PartsSubSet;
					}
					else if( item2.Size.IsCircleDuctCategory() )
					{
						subset = FindEntity(this.GetCircleDuctPartsSubsetID()) as PartsSubSet;
					}
					else if( item2.Size.IsPolygonCardboardDuctCategory() )
					{
						subset = FindEntity(this.GetCardboardPolygonPartsSubsetID()) as PartsSubSet;
					}
					else if( item2.Size.IsVinylDuctCategory() )
					{
						subset = FindEntity(this.GetVinylDuctPartsSubsetID()) as PartsSubSet;
					}

					if( subset != null )
					{
						container.CommonAttribute.PartsSubSetID = subset.ID;
					}
				}
				// Layer and drawing attributes come from the partner, and AttributeCopyID records
				// the partner's ID.
				container.CommonAttribute.LayerID = subEntity.LayerID;
				container.CommonAttribute.PenColor = subEntity.PenColor;
				container.CommonAttribute.PenPattern = subEntity.PenPattern;
				container.CommonAttribute.PenWidth = subEntity.PenWidth;
				container.CommonAttribute.Paint = subEntity.Paint;
				container.CommonAttribute.Single = subEntity.IsSingle();
				if( this.cmdSelectEntity.Count >= 1 )
				{
					// Here the first pick's viewport refines the single-line flag, whereas
					// GetContainer prefers the second pick's.
					byte isSingle = (byte)(subEntity.IsSingle(this.cmdSelectEntity[0].Viewport.ID) ? 1 : 0);
					container.CommonAttribute.Single = (isSingle != 0);
				}
				container.CommonAttribute.BaseFloorName = subEntity.BaseFloorName;
				container.CommonAttribute.AttributeCopyID = subEntity.ID;

				// 配管・ダクトの種類を設定する
				arg.Size = item2.Size;

				//サドル利用フラグ
				arg.UseSaddle = false;

				// 上面サドル利用フラグ
				arg.TopUseSaddle = false;

				// 配置基準
				arg.AlignmentV = 0;
				arg.AlignmentH = 0;

				// 高さ調整を行うか
				arg.ConnectHeight = true;

				// 方向指定
				arg.Direction = true;

				// 形状パス
				arg.ShapePath = "";

				PointArray points = new PointArray();
				points.Add(item2.Point);

				// The segment runs from the item point to 50 item vectors ahead. For example,
				// (0,0,0) with vector (0,1,0) runs to (0,50,0).
				Point v = item2.Vector * 50;
				Point p = item2.Point + v;

				points.Add(p);

				// 作成処理で使用するID一覧
				List<uint> pipeIDList = new List<uint>();

				// 作成されたContainerNode
				ContainerNode createNode = null;

				// 作成処理で使用するID一覧
				List<uint> bypassIds = new List<uint> ();
				bool isDuctAdd = false;

				bool retStatus = false;
				retStatus = container.CreateContainer(arg, points, ref targetId, ref chainedItemNo2, 0, 0, pipeIDList, ref createNode, ref isDuctAdd, bypassIds);
				// Flange correction runs only after a successful creation. The substitute is
				// deleted in both outcomes before targetId is read.
				if( retStatus )
				{
					// 外部参照との接続部のフランジを補正する
					container.ConnectionCorrectionForExternalReferencesForFlange(mergeEntity.ID);
				}

				// 代替エンティティを削除する
				DbEntities eraseEntity = new DbEntities();
				eraseEntity.Add(mergeEntity);
				DeleteEntities(eraseEntity, DeleteMode.RouteOnly);

				if( retStatus )
				{
					// 作られた配管・ダクト等を取得する
					FacilityEntity retEntity = FindEntity(targetId) as FacilityEntity;
					// CreateContainer updates targetId through ref, and the entity it names
					// becomes the new target.
					if( retEntity != null )
					{
						targetEntity = retEntity;

						return container;
					}
				}

				return null;
			}

			return null;
		}

		/// <summary>
		/// 接続処理に必要なChainedItemNoを取得する。
		/// </summary>
		/// <param name="facilityEntity0">配管・ダクト等</param>
		/// <param name="facilityEntity1">配管・ダクト等</param>
		/// <param name="no0">アイテムNo</param>
		/// <param name="no1">アイテムNo</param>
		/// <returns>取得できたら true</returns>
		private bool GetChainNo(ref FacilityEntity facilityEntity0, ref FacilityEntity facilityEntity1, ref short no0, ref short no1)
		{
			// Both entities need chained items. Items are read by number from 1 to Count.
			FacilityEntity target = facilityEntity0;
			FacilityEntity origine = facilityEntity1;

			// 配管・ダクトの要素がなかったら用済み
			if( target.ChainedItems == null || target.ChainedItems.Count == 0
					|| origine.ChainedItems == null || origine.ChainedItems.Count == 0 )
			{
				GC.KeepAlive( this );
				return false;
			}

			// 置き換え先の配管・ダクト等
			FacilityEntity resultSub = null;
			FacilityEntity resultRoute = null;

			// 置き換え先の配管・ダクトの情報
			uint replaceId0 = 0;
			short replaceNo0 = 0;
			uint replaceId1 = 0;
			short replaceNo1 = 0;

			// 取得対象の配管・ダクト等のContainerNodeを取得する
			ContainerNode containerImaginary0 = target.GetContainerNode();
			// 接続相手の配管・ダクト等のContainerNodeを取得する
			ContainerNode containerImaginary1 = origine.GetContainerNode();

			// 接続可能なチェインアイテムの組み合わせを保持する
			List< KeyValuePair<short, short> > matchs = new List< KeyValuePair<short, short> >();
			// Every item pair is a candidate, except when a non-end item in a container has no
			// replacement route, or when both items carry purpose names that differ. An empty
			// purpose name matches any other.
			for(int i = 1; i <= target.ChainedItems.Count; i++)
			{
				short no = (short)(i);
				ChainedItem item0 = target.get_ChainedItem(no);
				if(item0 != null)
				{
					// 接続端でない場合は置き換えできる配管・ダクトがあるかチェック
					if(!item0.ConnectEnd && containerImaginary0 != null)
					{
						Point nodePoint0 = new Point();
						// The replacement outputs only serve as a test here. The actual
						// replacement happens after the nearest pair is chosen.
						if(!target.GetReplaceRouteEntity(item0.No, ref replaceId0, ref replaceNo0, ref nodePoint0))
						{
							// 結合チェックのリストから外す
							continue;
						}
					}
					// 接続相手の配管・ダクトのチェインアイテムループ
					if(origine.ChainedItems != null && 0 < origine.ChainedItems.Count)
					{
						for(int j = 1; j <= origine.ChainedItems.Count; j++)
						{
							short no2 = (short)(j);
							ChainedItem item1 = origine.get_ChainedItem(no2);
							if(item1 != null)
							{
								if(!item1.ConnectEnd && containerImaginary1 != null)
								{
									// 結合チェックのリストから外す
									Point nodePoint1 = new Point();
									if(!origine.GetReplaceRouteEntity(item1.No, ref replaceId1, ref replaceNo1, ref nodePoint1))
									{
										continue;
									}
								}
								// 用途が異なるものは比較しない
								if( ! string.IsNullOrEmpty(item0.PurposeName) 
										&& ! string.IsNullOrEmpty(item1.PurposeName) 
										&& item0.PurposeName != item1.PurposeName )
								{
									continue;
								}
								// 指定条件を満たしたアイテムグループを保持する
								matchs.Add( new KeyValuePair<short, short>(no, no2) );
							}
						}
					}
				}
			}

			// 一致した配管・ダクト同士の方向チェック
			for(int i = 0; i < matchs.Count; i++)
			{
				ChainedItem item0 = target.get_ChainedItem(matchs[i].Key);
				ChainedItem item1 = null;
				if(matchs[i].Value < 0 && item0 != null)
				{
					// 近い端点を取り出す
					item1 = origine.GetChainedItem(item0.Point, -item0.Vector);
				}
				else
				{
					item1 = origine.get_ChainedItem(matchs[i].Value);
				}
	
				if( item0 != null && item1 != null )
				{
					// A pair is kept only if the offset between the two points does not point
					// against item0's vector and its reverse does not point against item1's. For
					// example, with zero base points, item0 at (0,0,0) facing (1,0,0) and item1 at
					// (5,0,0) facing (-1,0,0) give 5 and 5, so the pair stays.
					Point v0 = item1.Point + origine.ExternalBasePoint - item0.Point + target.ExternalBasePoint;
					if(item0.Vector.ComponentsOfVector(v0) < 0)
					{
						// 方向が違っていたらリストから外す
						matchs.RemoveAt(i);
						// RemoveAt is followed by i--, so the entry that slides into slot i is not
						// skipped.
						i--;
					}
					else
					{
						Point move = -v0;
						if(item1.Vector.ComponentsOfVector(move) < 0)
						{
							// 方向が違っていたらリストから外す
							matchs.RemoveAt(i);
							i--;
						}
					}
				}
				else
				{
					// チェインアイテムが取得できない
					matchs.RemoveAt(i);
					i--;
				}
			}

			// 配管と終端器具の組み合わせの場合は既定の接続点とする
			if( matchs.Count == 0 )
			{
				// With no pair left, an entity of exact type Pipe facing a Diffuser that has item
				// 1 still succeeds, with no0 = 0 and no1 = 1. Any other combination fails.
				if(typeof(Pipe) == target.GetType()
						&& typeof(Diffuser) == origine.GetType()
						&& origine.get_ChainedItem(1) != null )
				{
					no0 = 0;
					no1 = 1;

					GC.KeepAlive( this );
					return true;
				}

				return false;
			}

			// 一番近い配管・ダクト同士を取得する
			double length = Double.MaxValue;
			// The closest pair of points wins. For example, distances 30, 12 and 12 pick the first
			// 12, because only a strictly smaller value replaces the best.
			foreach( KeyValuePair<short, short> pair in matchs )
			{
				ChainedItem item0 = target.get_ChainedItem(pair.Key);
				ChainedItem item1;
				if(pair.Value < 0 && item0 != null)
				{
					// 近い端点を取り出す
					item1 = origine.GetChainedItem(item0.Point, item0.Vector);
				}
				else
				{
					item1 = origine.get_ChainedItem(pair.Value);
				}

				if( item0 != null && item1 != null )
				{
					// 配管・ダクトの接続座標を取得する
					Point ep = item1.Point + origine.ExternalBasePoint;
					Point sp = item0.Point + target.ExternalBasePoint;
					var l3 = sp.Distance(ep);
					if( l3 < length ) 
					{
						no0 = pair.Key;
						no1 = pair.Value;
						length = l3;
					}
				}
			}

			// 接続点に置き換えできる配管・ダクトがあれば置き換える
			ChainedItem ChainedItemR = target.get_ChainedItem(no0);
			ChainedItem ChainedItemS = origine.get_ChainedItem(no1);

			if( ChainedItemR != null && ChainedItemS != null)
			{
				// A chosen non-end item on a local entity is replaced by its replacement route and
				// that route's item number.
				if(!ChainedItemR.ConnectEnd && !target.IsExternal)
				{
					resultSub = null;
					short chainedItemNoSub = 0;
					Point nodePointSub = new Point();
					if(target.GetReplaceRouteEntity(ChainedItemR.No, ref resultSub, ref chainedItemNoSub, ref nodePointSub) )
					{
						facilityEntity0 = resultSub;
						no0 = chainedItemNoSub;
					}
				}

				if(!ChainedItemS.ConnectEnd && !origine.IsExternal)
				{
					resultRoute = null;
					short chainedItemNoRoute = 0;
					Point nodePointRoute = new Point();
					if( origine.GetReplaceRouteEntity(ChainedItemS.No, ref resultRoute, ref chainedItemNoRoute, ref nodePointRoute) )
					{
						facilityEntity1 = resultRoute;
						no1 = chainedItemNoRoute;
					}
				}

				// 1つ目だけが置き換わった場合は順番を入れ替える
				if(facilityEntity0.ID != target.ID
						&& facilityEntity1.ID == origine.ID)
				{
					// no0, no1を入れ替える
					short tmpNo = no1;
					// If only the first entity was replaced, the pair is reversed so the
					// replacement comes second. For example, target A replaced by route R gives
					// (origine, R), with the numbers swapped to match.
					facilityEntity1 = facilityEntity0;
					no1 = no0;
					facilityEntity0 = origine;
					no0 = tmpNo;
				}
			}

			GC.KeepAlive( this );
			return true;
		}

		/// <summary>
		/// 選択されたエンティティを処理できるものに変更して取得する。
		/// </summary>
		/// <param name="fEntity1">fEntity1</param>
		/// <param name="selectPoint1">選択点</param>
		/// <param name="fEntity2">fEntity2</param>
		/// <param name="selectPoint2">選択点</param>
		private bool GetSelectEntity(ref FacilityEntity fEntity1, ref Point selectPoint1, ref FacilityEntity fEntity2, ref Point selectPoint2)
		{
			// 2点目の情報を取得する
			SelectedEntity selected = null;
			// The second entry supplies one side, or entry 0 does when there is one normal pick
			// plus one external pick. Entry 0 supplies the other side.
			if( this.cmdSelectEntity.Count >= 2 )
			{
				selected = this.cmdSelectEntity[1];
			}
			else if( this.cmdSelectEntity.ExternalCount == 1 )
			{
				selected = this.cmdSelectEntity[0];
			}

			if( selected == null )
			{
				GC.KeepAlive( this );
				return false;
			}

			DbEntity temp1 = null;
			DbEntity temp2 = null;
			// Reverse makes the second pick entity 1.
			if( this.panel2.Reverse == true )
			{
				temp1 = selected.Entity as FacilityEntity;
				selectPoint1 = selected.SelectPoint;
				temp2 = this.cmdSelectEntity[0].Entity as FacilityEntity;
				selectPoint2 = this.cmdSelectEntity[0].SelectPoint;
			}
			else
			{
				temp1 = this.cmdSelectEntity[0].Entity as FacilityEntity;
				selectPoint1 = this.cmdSelectEntity[0].SelectPoint;
				temp2 = selected.Entity as FacilityEntity;
				selectPoint2 = selected.SelectPoint;
			}

			// 取得対象外のエンティティを取得対象のエンティティ取得値に置き換える
			this.SingleToDoubleRouteEntity(ref temp1, ref temp2);

			// The conversion's boolean result is ignored. Success is judged only by both refs
			// being non-null after it.
			if( temp1 != null && temp2 != null )
			{
				fEntity1 = temp1 as FacilityEntity;
				fEntity2 = temp2 as FacilityEntity;

				// 外部参照またはコンテナに属さない側を2つ目とする
				bool isSwap = false;
				// An external first entity is moved second, which requires the local one to have a
				// container; otherwise false is returned. An entity without a container is also
				// moved behind one that has a container.
				if( fEntity1.IsExternal && ! fEntity2.IsExternal )
				{
					if( fEntity2.ContainerID == 0 )
					{
						GC.KeepAlive( this );
						return false;
					}
					isSwap = true;
				}
				else if( fEntity1.ContainerID == 0 && fEntity2.ContainerID != 0 )
				{
					isSwap = true;
				}

				if( isSwap )
				{
					// Each pick point moves with its entity in the swap.
					FacilityEntity tmpEntity = fEntity1;
					Point tmpPoint = selectPoint1;
					fEntity1 = fEntity2;
					fEntity2 = tmpEntity;
					selectPoint1 = selectPoint2;
					selectPoint2 = tmpPoint;
				}

				GC.KeepAlive( this );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 選択対象が取得できるかを判断する。
		/// </summary>
		/// <param name="dbEntity">dbEntity</param>
		/// <returns>選択対象が取得できるかを判断する</returns>
		private static bool CheckEntityType(DbEntity dbEntity)
		{
			// The checks run in order. Modules and neck joints are refused first, routes are
			// accepted, and then anything that is not a junction is accepted. Junctions pass only
			// as a Diffuser with IsNozzle, IsPanker or IsBendcap true, and non-facility entities
			// are refused.
			FacilityEntity fEntity = dbEntity as FacilityEntity;
			if(fEntity != null)
			{
				// エンティティがモジュールの場合は接続選択から除外する
				if(fEntity.IsModule)
				{
					return false;
				}

				// ネック継ぎが選択できてしまうので除外
				if(fEntity.IsNeck())
				{
					// 使えない
					return false;
				}

				// 配管・ダクトは接続対象とする
				if(fEntity.IsRoute())
				{
					return true;
				}

				// ジャンクション以外は接続対象とする
				if( fEntity.PartsShapeType != "J" 
						&& ! fEntity.IsEqualsPartsData("動作タイプ", "Junction") )
				{
					return true;
				}

				// ジャンクションはノズル・パンカ・めくら蓋のみ接続対象とする
				Diffuser diffuser = dbEntity as Diffuser;
				if(diffuser == null)
				{
					return false;
				}

				if( diffuser.IsNozzle() || diffuser.IsPanker() || diffuser.IsBendcap() )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// コマンドの状態を設定する。
		/// </summary>
		/// <param name="selectEntity">選択済のエンティティ</param>
		/// <param name="status">コマンド状態パラメータ</param>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			// 選択情報がなかったら有効にする
			if(selectEntity.TotalCount == 0)
			{
				// This is static, so availability is judged from a selection alone. No selection
				// enables the command for interactive picking.
				status.Enabled = true;
			}
			else
			{
				// 配管・ダクト同士の接続をチェックする
				if(selectEntity.Count == 2 
						|| (selectEntity.Count == 1 && selectEntity.ExternalCount == 1) )
				{
					// 窓ピックの場合は接続できない
					if(selectEntity[0].Method == SelectedEntity.SelectMethod.Window)
					{
						// Only two picks, or one normal plus one external pick, are judged; any
						// other count disables the command. A window pick disables it here.
						status.Enabled = false;
						return;
					}

					// 0番目
					FacilityEntity f1 = selectEntity[0].Entity as FacilityEntity;

					// 1番目
					FacilityEntity f2;
					if( selectEntity.ExternalCount == 1 )
					{
						f2 = selectEntity.GetSelectedExternalEntity(0).Entity as FacilityEntity;
					}
					else
					{
						f2 = selectEntity[1].Entity as FacilityEntity;
					}

					// 接続対象のエンティティかチェックする
					if( CheckEntityType(f1) && CheckEntityType(f2) )
					{
						// 要素の同じ者同士しか接続できない
						if( (f1.IsPipe() && f2.IsPipe() )
								|| (f1.IsDuct() && f2.IsDuct() )
								|| (f1.IsElectric() && f2.IsElectric()) )
						{
							// Both entities must pass CheckEntityType and be of one family: pipe,
							// duct or electric. If CheckEntityType fails, status is left as it
							// was.
							status.Enabled = true;
						}
						else
						{
							status.Enabled = false;
						}
					}
				}
				else
				{
					status.Enabled = false;
				}
			}
		}

		/// <summary>
		/// フレキ系中間サブセットを取得する。
		/// </summary>
		private uint GetFlexiblePartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "スパイラルダクト系", 2);
		}


		/// <summary>
		/// スパイラルダクトのサブセットを取得する。
		/// </summary>
		private uint GetSpiralPartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			// Each getter loads the document's subset order and asks GetSubsetToSizeCategory for a
			// named category with an index. The two flexible getters below use this same category
			// with indexes 4 and 3.
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "スパイラルダクト系", 1);
		}


		/// <summary>
		/// 円形ダクトのサブセットを取得する。
		/// </summary>
		private uint GetCircleDuctPartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "円形ダクト系", 0);
		}


		/// <summary>
		/// ビニルダクトのサブセットを取得する。
		/// </summary>
		private uint GetVinylDuctPartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "ビニル管（ダクト）系", 0);
		}


		/// <summary>
		/// 矩形ダクトのサブセットを取得する。
		/// </summary>
		private uint GetRectanglePartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "矩形ダクト系", 0);
		}


		/// <summary>
		/// 矩形ダンボールダクトのサブセットを取得する。
		/// </summary>
		private uint GetCardboardRectanglePartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "矩形ダンボールダクト系", 0);
		}


		/// <summary>
		/// 多角形ダンボールダクトのサブセットを取得する。
		/// </summary>
		private uint GetCardboardPolygonPartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "多角形ダンボールダクト系", 0);
		}


		/// <summary>
		/// 冷媒２管のサブセットを取得する。
		/// </summary>
		private uint GetRefrigerantPipe2PartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "冷媒ペア管系", 0);
		}


		/// <summary>
		/// 冷媒３管のサブセットを取得する。
		/// </summary>
		private uint GetRefrigerantPipe3PartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "冷媒トリプル管系", 0);
		}


		/// <summary>
		/// 配管のサブセットを取得する。
		/// </summary>
		private uint GetPipePartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "", 0);
		}

		/// <summary>
		/// アルミフレキ中間サブセットを取得する。
		/// </summary>
		private uint GetArumiFlexiblePartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			// ConnectEntity uses this one when FlexType contains "ARUMI".
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "スパイラルダクト系", 4);
		}

		/// <summary>
		/// ニューホープフレキ中間サブセットを取得する。
		/// </summary>
		private uint GetNewhopeFlexiblePartsSubsetID()
		{
			PartsSubSetOrder po = new PartsSubSetOrder();
			po.Load(this.DocumentSettings);
			// ConnectEntity uses this one when FlexType contains "NEWHOPE".
			return Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), po, "スパイラルダクト系", 3);
		}

		/// <summary>
		/// ケーブルラック等の接続に使う法線方向を取得する。
		/// </summary>
		/// <param name="fentity1">配管・ダクト等1</param>
		/// <param name="fentity2">配管・ダクト等2</param>
		/// <param name="viewport">ビューポート</param>
		private Point GetStandardNormalForElRack(FacilityEntity fentity1, FacilityEntity fentity2, ValleLia.Drawing.Viewport viewport)
		{
			// 両方がケーブルラック等でチェインアイテムが作成されていた場合
			if( fentity1.IsElRack() && fentity2.IsElRack()
				&& fentity1.ChainedItems[1] != null && fentity2.ChainedItems[1] != null 
				)
			{
				// 断面の短辺方向を法線とする
				Point fentity1Vector = Point.Empty;
				Point fentity2Vector = Point.Empty;

				// For example, LUSize 400 with LRSize 100 picks LRVector, and equal sizes also
				// pick LRVector. The rack vector is returned only when both racks give parallel
				// vectors.
				if(fentity1.ChainedItems[1].LUSize >= fentity1.ChainedItems[1].LRSize)
				{
					fentity1Vector = fentity1.ChainedItems[1].LRVector;
				}
				else
				{
					fentity1Vector = fentity1.ChainedItems[1].LUVector;
				}

				if(fentity2.ChainedItems[1].LUSize >= fentity2.ChainedItems[1].LRSize)
				{
					fentity2Vector = fentity2.ChainedItems[1].LRVector;
				}
				else
				{
					fentity2Vector = fentity2.ChainedItems[1].LUVector;
				}

				if( fentity1Vector.IsParallel(fentity2Vector) == true )
				{
					GC.KeepAlive( this );
					return fentity1Vector;
				}
			}

			// The fallback is the viewport normal, which callers replace with Z when it is
			// parallel to no axis.
			Point standardVector = viewport.Normal;
			GC.KeepAlive( this );
			return standardVector;
		}

		/// <summary>
		/// 交点が垂直方向のダクトの範囲内かをチェックする
		/// </summary>
		private bool IsVDuctRange(Line line, FacilityEntity fEntity, Point cross)
		{
			Duct vduct = fEntity as Duct;
			if(vduct != null && vduct.get_ChainedItem(1) != null)
			{
				// The box is centred on line.S and oriented by the duct's Vector and YVector. Its
				// width and height come from item 1's size and its depth from the line length. A
				// fEntity that is not a Duct, or has no item 1, returns false.
				Box vBox = new Box();
				vBox.Normal = vduct.Vector;
				vBox.Vector = vduct.YVector;
				vBox.Center = line.S;
				vBox.Width = vduct.ChainedItems[1].Size.W;
				vBox.Height = vduct.ChainedItems[1].Size.H;
				vBox.Depth = line.Length();
				bool retVal = vBox.Contains( cross );

				GC.KeepAlive( this );
				return retVal;
			}

			GC.KeepAlive( this );
			return false;
		}
	}
}
