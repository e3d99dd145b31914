/*
 * Places fire-compartment penetration symbols and penetration processing where pipe, duct,
 * collecting-pipe or electric routes cross fire compartments. The Start button or an enabled Enter
 * calls StartAutoCreteFireCompartmentPenetration, which loads settings and damper data and runs
 * OnStartFireCompartmentPartsAutoCreate. That run resets itemIDs, itemsBase, itemsTarget and
 * donePoint, gathers entities from the whole drawing, the current view or the selection, and lets
 * SetPenetrationEntity sort them into routes and compartments. Each route–compartment pair goes to
 * CreateFireCompartmentParts, which finds the crossing points and, for each point, resolves
 * structure data and the matching setting. Swapping SelectItem to selectRooms lets rooms be picked
 * for the exclude-room dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 対象図形から防火区画貫通部を自動作図するコマンドです。
	/// </summary>
	public class FireCompartmentPartsCreateAutoDrawing : Command
	{
      /// <summary>
      /// 外部基準線を選択対象に含むか
      /// </summary>
      private bool checkExternal;
      /// <summary>
      /// 図形選択クラスです。
      /// </summary>
      private SelectEntity selectEntities;
      /// <summary>
      /// 室選択クラスです。
      /// </summary>
      private SelectEntity selectRooms;
      /// <summary>
      /// 作成した防火区画貫通部情報の図形ID,外部図形IDです。
      /// </summary>
      private UInt32Collection2Keys itemIDs;
      /// <summary>
      /// 配管,ダクト情報リストです
      /// </summary>
      private List<PenetrationEntity> itemsBase;
      /// <summary>
      /// 防火区画情報リストです。
      /// </summary>
      private List<PenetrationEntity> itemsTarget;
      /// <summary>
      /// 作成した防火区画貫通部の座標リストです。
      /// </summary>
      private List<Point> donePoint;
      /// <summary>
      /// 防火区画貫通部の設定値を保持するクラスです
      /// </summary>
      private FireCompartmentPenetrationSettings fireCompartmentPenetrationSettings;
      /// <summary>
      /// ダクトのダンパデータリストです
      /// </summary>
      private DuctCtrlDamperDataList damperDataList;
      /// <summary>
      /// コマンドパネルです
      /// </summary>
      private FireCompartmentPartsCreateAutoDrawingPanel fireCompartmentPartsCreateAutoDrawingPanel;
      /// <summary>
      /// コマンドパネルです
      /// </summary>
      private FireCompartmentPartsCreateAutoDrawingMethodPanel fireCompartmentPartsCreateAutoDrawingMethodPanel;
      /// <summary>
      /// 除外室名リストダイアログです
      /// </summary>
      private FireCompartmentExcludeRoomListDialog fireCompartmentExcludeRoomListDialog;

		/// <summary>
		/// 対象図形から防火防煙区画貫通部を自動作図するクラスのインスタンスを初期化します。
		/// </summary>
		public FireCompartmentPartsCreateAutoDrawing()
		{
         // The command itself accepts external-reference entities, while checkExternal starts
         // false and is read from the saved parameter in OnStart and again at the start of every
         // run, so the constructor value never reaches a run.
         EnabledSelectExternal = true;
         checkExternal = false;
		}

      /// <summary>
      /// [開始]ボタンをクリックした時の処理です。
      /// </summary>
      public void OnButtonStart_Click(object sender, EventArgs e)
      {
         // The exclude-room dialog is opened before placement when the saved parameter (default
         // true) asks for it, so the room list the duct processing reads from settings can be
         // reviewed first.
         if (IsDispExcludeRoomListOnStart())
         {
            OnButtonDispExcludeRoomList_Click(null, null);
         }
         // In whole-drawing or current-view mode this call also ends the command; in selection
         // mode the command stays open for another pick.
         StartAutoCreteFireCompartmentPenetration();
      }

      /// <summary>
      /// [範囲]ラジオボタンでいずれかが変更された時の処理
      /// </summary>
      public void OnRadioButton_Changed(object sender, EventArgs e)
      {
         // SetOperationMessage does more than change text: in whole-drawing or view mode it also
         // empties selectEntities, because those modes ignore any picked entities.
         SetOperationMessage();
      }

      /// <summary>
      /// [外部基準線を選択対象に含む]チェックボックスをクリックした時の処理です。
      /// </summary>
      public void External_CheckedChanged(object sender, EventArgs e)
      {
         // The value comes from the saved parameter (default true), not from a control, so the
         // panel must have written the parameter before raising this event.
         checkExternal = IsExternal();
         selectEntities.EnabledSelectExternal = checkExternal;
         // When external picking is turned off, external entities already picked are dropped so
         // they cannot be processed by a later run.
         if (!selectEntities.EnabledSelectExternal)
         {
            selectEntities.ClearExternal();
         }
         // ClearExternal may have reduced the picked count to zero, so the Start button state is
         // worked out again here.
         fireCompartmentPartsCreateAutoDrawingPanel.SetButtonEnable(IsEnableEnter());
	  }

      /// <summary>
      /// [防火設備を自動作図する室リスト]ボタンをクリックした時の処理です。
      /// </summary>
      public void OnButtonDispExcludeRoomList_Click(object sender, EventArgs e)
      {
         // GetRooms(false) gives every room in the drawing and its external references;
         // GetRooms(true) gives only rooms drawn in the current viewport. A new dialog is built on
         // each click and kept in the field so OnBack and SetSelectedRoomsToExcludeRooms can show
         // it again.
         fireCompartmentExcludeRoomListDialog = new FireCompartmentExcludeRoomListDialog(GetRooms(false),GetRooms(true));
         fireCompartmentExcludeRoomListDialog.SelectRoomClicked += OnFireCompartmentExcludeRoomListDialog_SelectRoomClicked;
         ModalDialog.Show(fireCompartmentExcludeRoomListDialog, "Cmd.Architecture.FireCompartmentPartsCreateAutoDrawing.FireCompartmentExcludeRoomListDialog");
	  }

      /// <summary>
      /// [防火設備を自動作図する室リスト]ダイアログで[室を選択]ボタンをクリックした時の処理です。
      /// </summary>
      public void OnFireCompartmentExcludeRoomListDialog_SelectRoomClicked(object sender, EventArgs e)
      {
         // Making selectRooms the active selector switches OnSelectingEntity to accept only rooms
         // and makes Enter and Back take their room branches.
         SelectItem = selectRooms;
         SetOperationMessage();
      }

      #region Commandベースのメソッド

      /// <summary>
      /// コマンドの起動時に呼ばれます。
      /// </summary>
      public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
      {
         // 図面の入力を行ないます。
         this.selectEntities = selectEntity;
         // Picking works on database entities; OnSelectingEntity narrows what may be picked.
         this.selectEntities.SelectMode = SelectEntity.SelectModeFlags.DbEntity;

         // Rooms are collected in their own selector so that picking rooms never disturbs the
         // route and compartment picks held in selectEntities.
         this.selectRooms = new SelectEntity();
         this.selectRooms.SelectMode = SelectEntity.SelectModeFlags.DbEntity;
         // External rooms can always be picked, whatever the external checkbox says.
         selectRooms.EnabledSelectExternal = true;

         // The main panel's Start button, range radio buttons and external checkbox are routed to
         // the handlers above.
         fireCompartmentPartsCreateAutoDrawingPanel = new FireCompartmentPartsCreateAutoDrawingPanel();
         fireCompartmentPartsCreateAutoDrawingPanel.OnButtonStart_Click += OnButtonStart_Click;
         fireCompartmentPartsCreateAutoDrawingPanel.OnRadioButton_Changed += OnRadioButton_Changed;
         fireCompartmentPartsCreateAutoDrawingPanel.External_CheckedChanged += External_CheckedChanged;
         fireCompartmentPartsCreateAutoDrawingMethodPanel = new FireCompartmentPartsCreateAutoDrawingMethodPanel();
         fireCompartmentPartsCreateAutoDrawingMethodPanel.OnButtonDispExcludeRoomList_Click += OnButtonDispExcludeRoomList_Click;
         // The design panel supplies the colour, width, pattern and paint that
         // CreateFireCompartmentParts copies onto every new symbol.
         AddDesignPanel(DesignPanelValueType.Paint, true, true, true, true, false);
         AddPanel(fireCompartmentPartsCreateAutoDrawingPanel, 20);
         AddPanel(fireCompartmentPartsCreateAutoDrawingMethodPanel, 20);
         return true;
      }

      /// <summary>
      /// コマンドの開始時に呼ばれます。
      /// </summary>
      public override void OnStart()
      {
         // [外部基準線を選択対象に含む]の判定を行ないます。
         this.checkExternal = IsExternal();

         // With the parameter off, external entities carried into the command are removed before
         // picking starts.
         if (!checkExternal)
         {
            selectEntities.ClearExternal();
         }
         // Entities picked before the command started count as a selection, so IsSizeTypeSelected
         // is set here as well as in OnSelectChangedEntity.
         if (selectEntities.Count + selectEntities.ExternalCount > 0)
         {
            fireCompartmentPartsCreateAutoDrawingPanel.IsSizeTypeSelected = true;
         }

         selectEntities.EnabledSelectExternal = checkExternal;
         // selectEntities becomes the active selector; the Enter, Back and selecting handlers
         // branch on which selector is active.
         SelectItem = selectEntities;

         // Called once by hand so the Start button state matches any entities picked before the
         // command started.
         OnSelectChangedEntity();
         SetOperationMessage();
      }

      /// <summary>
      /// コマンド終了時に呼ばれます。
      /// </summary>
      public override void OnEnd()
      {
         // Both selectors are emptied so no picks survive into the next use of the command.
         selectEntities.Clear();
         selectRooms.Clear();
      }

      /// <summary>
      /// [Enter]キーが押された時にコマンドから呼びだされます。
      /// </summary>
      public override void OnEnter()
      {
         // In entity mode Enter acts like the Start button but only when IsEnableEnter allows it;
         // in room mode it hands the picked rooms to the exclude-room dialog.
         if (SelectItem == selectEntities)
         {
            if (IsEnableEnter())
            {
               if (IsDispExcludeRoomListOnStart())
               {
                  OnButtonDispExcludeRoomList_Click(null, null);
               }
               StartAutoCreteFireCompartmentPenetration();
            }
         }
         else if (SelectItem == selectRooms)
         {
            SetSelectedRoomsToExcludeRooms();
         }
      }

      /// <summary>
      /// [Enter]キーが押される前にコマンドから呼びだされます。
      /// </summary>
      public override void OnEnterStatus(CommandStatus status)
      {
         // The Enter state mirrors OnEnter: gated by IsEnableEnter while picking entities, always
         // enabled while picking rooms.
         if (SelectItem == selectEntities)
         {
            status.Enabled = IsEnableEnter();
         }
         else
         {
            status.Enabled = true;
         }
      }

      /// <summary>
      /// [戻る]キーが押された時にコマンドから呼びだされます。
      /// </summary>
      public override void OnBack()
      {
         if (SelectItem == selectEntities)
         {
            // When a run has been flushed, Back undoes the last flushed change first; with nothing
            // flushed it ends the command.
            if (FlushCount > 0)
            {
               Undo();
            }
            else
            {
               CommandEnd();
            }
         }
         else
         {
            // Back from room picking discards the room picks, returns to entity picking and
            // reopens the dialog if one was built.
            selectRooms.Clear();
            SelectItem = selectEntities;
            SetOperationMessage();
            if (fireCompartmentExcludeRoomListDialog != null)
            {
               fireCompartmentExcludeRoomListDialog.ShowDialog();
            }
         }
      }

      /// <summary>
      /// [戻る]キーが押される前にコマンドから呼びだされます。
      /// </summary>
      public override void OnBackStatus(CommandStatus status)
      {
         status.Enabled = true;
      }

      /// <summary>
      /// 図形を選択中に呼ばれます。
      /// </summary>
      public override bool OnSelectingEntity(DbEntity dbEntity)
      {
         // While picking entities, only routes accepted by IsSelectableRoute or exact
         // FireCompartment entities can be picked.
         if (SelectItem == selectEntities)
         {
            // 対象図形の配管・ダクト・電気配線及び防火区画が選択可能とします。
            if (!IsSelectableRoute(dbEntity) && !IsFireCompartment(dbEntity))
            {
               return false;
            }
            return true;
         }
         else
         {
            // While picking rooms, only zones whose IsRoom is true can be picked.
            return IsRoom(dbEntity);
         }
      }

      /// <summary>
      /// 図形選択の確定が変更された時に呼ばれます。
      /// </summary>
      public override void OnSelectChangedEntity()
      {
         // The size-type flag is set only in whole-drawing or view mode and only while something
         // is picked; it is never cleared here.
         if (fireCompartmentPartsCreateAutoDrawingPanel.IsAll || fireCompartmentPartsCreateAutoDrawingPanel.IsView)
         {
            if (selectEntities.Count + selectEntities.ExternalCount > 0)
            {
               fireCompartmentPartsCreateAutoDrawingPanel.IsSizeTypeSelected = true;
            }
         }

         fireCompartmentPartsCreateAutoDrawingPanel.SetButtonEnable(IsEnableEnter());
	  }

      #endregion

      #region IDに紐づく、図形
        /// <summary>
        /// 外部基準線を選択に含むチェック要否を返します。
        /// </summary>
        /// <returns>外部基準線を選択対象に含むチェック要否</returns>
        static private bool IsExternal()
        {
            // The saved parameter defaults to true when it has never been stored.
            string value = "CmdPanel.FireComPartmentCreateDlg.CheckExternal";
            return Application.Parameters.GetBoolean(value, true);
        }
        /// <summary>
        /// 開始時に除外室名リストダイアログを表示するか要否を返します。
        /// </summary>
        /// <returns>開始時に除外室名リストダイアログを表示するか要否</returns>
        static private bool IsDispExcludeRoomListOnStart()
        {
            // Defaults to true, so the dialog appears on the first run unless the parameter has
            // been stored as false.
            string value = "CmdPanel.FireComPartmentCreateDlg.CheckDispExcludeRoomList";
            return Application.Parameters.GetBoolean(value, true);
        }

	      /// <summary>
      /// 対象図形の選択が可能な図形かを返します。
      /// </summary>
      /// <param name="dbEntity">図形</param>
      static private bool IsSelectableRoute(DbEntity dbEntity)
      {
         // Anything that is not a FacilityEntity is rejected first, so the later checks can call
         // facility members.
         FacilityEntity facilityEntity = dbEntity as FacilityEntity;
         if (facilityEntity == null)
         {
            return false;
         }

         // Chips, end-of-use items, wire symbols and wires are rejected before the kind test, so
         // an electric wire fails even if IsElectric would accept it.
         if (facilityEntity.IsChip())
         {
            return false;
         }
         if (facilityEntity.IsEndOfUse() || facilityEntity.IsElectricWireSymbol() || facilityEntity.IsElectricWire())
         {
            return false;
         }
         // Only pipes, ducts, electric items and collecting pipes pass.
         return facilityEntity.IsPipe() || facilityEntity.IsDuct() || facilityEntity.IsElectric() || facilityEntity.IsCollectingPipe();
      }

      /// <summary>
      /// 対象図形の選択が可能な防火区画かを返します。
      /// </summary>
      /// <param name="dbEntity">図形</param>
      static private bool IsFireCompartment(DbEntity dbEntity)
      {
         // The exact type is compared, so a subclass of FireCompartment is not accepted.
         return dbEntity.GetType() == typeof(FireCompartment);
      }

      /// <summary>
      /// 図形が室かを返します。
      /// </summary>
      /// <param name="dbEntity">図形</param>
      static private bool IsRoom(DbEntity dbEntity)
      {
         return dbEntity is Zone zone && zone.IsRoom;
      }
      #endregion

      #region 共通メソッド
      /// <summary>
      /// 作成に使う図形かを返します: a facility entity (routes are sorted out later) or a fire
      /// compartment; anything else is skipped before it is registered.
      /// </summary>
      /// <param name="entity">図形</param>
      static private bool CheckCategory(Entity entity)
      {
         // IsSelectableRoute is applied later to each route found from the entity, so a facility
         // entity that passes here may still yield no route.
         return entity is FacilityEntity || CheckCategoryTargetWithBaseType(entity);
      }

      /// <summary>
      /// 防火区画であるかを返します。
      /// </summary>
      /// <param name="entity">図形</param>
      static private bool CheckCategoryTargetWithBaseType(Entity entity)
      {
         // Both the category and the type string must match; this check is used for entities from
         // the drawing and from external references alike.
         if (entity.EntityCategoryType != EntityInfo.CategoryTypes.Architecture)
         {
            return false;
         }

         const string FireCompartment = "Architecture.FireCompartment.FireCompartment";
         return entity.EntityType == FireCompartment;
      }

      /// <summary>
      /// [開始]ボタンが使用可能かを返します。
      /// </summary>
      private bool IsEnableEnter()
      {
         // Whole-drawing and view modes are always enabled, whatever is picked. In selection mode
         // external picks only count when checkExternal is true: with 0 local and 2 external picks
         // and checkExternal false, the button is disabled.
         if (fireCompartmentPartsCreateAutoDrawingPanel.IsAll || fireCompartmentPartsCreateAutoDrawingPanel.IsView)
         {
            return true;
         }
         if (checkExternal)
         {
            bool result = (selectEntities.Count + selectEntities.ExternalCount) > 0;
            GC.KeepAlive(this);
            return result;
         }
         bool result1 = selectEntities.Count > 0;
         GC.KeepAlive(this);
         return result1;
      }

      /// <summary>
      /// 指定した場所にすでに防火区画貫通部情報があるかを返します。
      /// </summary>
      /// <param name="point">座標</param>
      /// <param name="parts">防火区画貫通部情報</param>
      private bool IsFireCompartmentPartsAlreadyExist(Point point, Tuple<string, string, string> parts)
      {
         // A symbol counts as existing when its Type and CertificationNumber match Item2 and Item3
         // of the setting and it contains the point; Item1 is not compared. The drawing is
         // searched first, then each external reference database.
         foreach (FireCompartmentParts fcp in this.get_Entities(typeof(FireCompartmentParts)))
         {
            if (fcp.Type == parts.Item2 && fcp.CertificationNumber == parts.Item3)
            {
               if (fcp.IsInSidePoint(point))
               {
                  return true;
               }
            }
         }

         foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
         {
            foreach (FireCompartmentParts fcp in item.Database.get_Entities(typeof(FireCompartmentParts)))
            {
               if (fcp.Type == parts.Item2 && fcp.CertificationNumber == parts.Item3)
               {
                  if (fcp.IsInSidePoint(point))
                  {
                     return true;
                  }
               }
            }
         }

         return false;
      }

      /// <summary>
      /// 処理内容メッセージの表示を行ないます。
      /// </summary>
      private void SetOperationMessage()
      {
         // Whole-drawing and view modes discard the current pick because they gather their own
         // entities in OnStartFireCompartmentPartsAutoCreate.
         if (SelectItem == selectEntities)
         {
            if (fireCompartmentPartsCreateAutoDrawingPanel.IsAll || fireCompartmentPartsCreateAutoDrawingPanel.IsView)
            {
               selectEntities.Clear();

               if (fireCompartmentPartsCreateAutoDrawingPanel.IsAll)
               {
                  OperationMessage = "Press the Start button to automatically place fire compartment penetrations throughout the drawing";
               }
               else
               {
                  OperationMessage = "Press the Start button to automatically place the fire compartment penetration in the current view";
               }
            }
            else
            {
               OperationMessage = "Select the piping / duct / electricity route and fire protection section, and click the [Start] button. Automatically place fire compartment penetrations within selected elements";
            }
         }
         else
         {
            // Shown while selectRooms is the active selector.
            OperationMessage = "Select a room to exclude damper insertion";
         }
      }
      #endregion

      #region 配管・ダクト・電気配線と防火区画の交点を取得するメソッド
      /// <summary>
      /// すべての単線ルートまたは集合配管も含めて取得したリストを返します
      /// </summary>
      /// <param name="facilityEntity">図形</param>
      /// <returns>リスト</returns>
      private List<FacilityEntity> GetConnectedRouteEntities(FacilityEntity facilityEntity)
      {
         // An empty list is returned for a null entity or one without a container node, so callers
         // need no null checks.
         List<FacilityEntity> entities = new List<FacilityEntity>();

         if (facilityEntity == null)
         {
            return entities;
         }

         ContainerNode containerNode = facilityEntity.GetContainerNode();
         if (containerNode == null)
         {
            GC.KeepAlive(this);
            return entities;
         }

         // A route node or a collecting pipe is returned on its own; any other node is expanded
         // into its route children.
         if (containerNode.IsRoute())
         {
            entities.Add(facilityEntity);
         }
         // このIFに入るのは主管の可能性あり
         else if (facilityEntity.IsCollectingPipe())
         {
            entities.Add(facilityEntity);
         }
         else
         {
            // Each child route node is resolved to its entity with FindEntity; missing nodes and
            // non-facility entities are skipped, so the list may be shorter than NodeCount.
            for (int index = 0; index < containerNode.NodeCount; index++)
            {
               ContainerNode myContainerNode = containerNode.GetRouteNode(index);
               if (myContainerNode == null)
               {
                  continue;
               }

               FacilityEntity childFacilityEntity = FindEntity(myContainerNode.ID) as FacilityEntity;
               if (childFacilityEntity == null)
               {
                  continue;
               }

               entities.Add(childFacilityEntity);
            }
         }

         GC.KeepAlive(this);
         return entities;
      }
      #endregion

      #region 配管・ダクト・電気配線と防火区画の座標リストを配列毎のリストから取得するメソッド
      /// <summary>
      /// 下記の条件下でリスト取得に使用する情報をItemsに取得するメソッド
      /// ・配管・ダクト・電気配線と防火区画座標のペアに対して１つの座標を取得する
      /// </summary>
      /// <param name="entity">図形</param>
      private void SetPenetrationEntity(Entity entity)
      {
         // Null and out-of-category entities are dropped before registration, so they never reach
         // itemIDs.
         if (entity == null)
         {
            return;
         }

         if (!CheckCategory(entity))
         {
            GC.KeepAlive(this);
            return;
         }

         // The same entity can arrive more than once, for example through several single lines
         // sharing it; itemIDs keys on ExternalID and ID so each is handled once per run.
         if (itemIDs.Contains(entity.ExternalID, entity.ID))
         {
            // すでに登録されています
            GC.KeepAlive(this);
            return;
         }

         // Registration happens before any work, so an entity that yields no route is still not
         // handled a second time.
         itemIDs.Add(entity.ExternalID, entity.ID);

         // 対象図形の場合
         if (entity is FacilityEntity facilityEntity)
         {
            #region 作成に使用する情報の取得
            // Children from GetConnectedRouteEntities are checked again because expansion can
            // return chips, end-of-use items or wires.
            foreach (FacilityEntity routeEntity in GetConnectedRouteEntities(facilityEntity))
            {
               if (!IsSelectableRoute(routeEntity))
               {
                  // 選択対象ではない図形
                  continue;
               }

               ContainerNode containerNode = routeEntity.GetContainerNode();
               if (containerNode == null)
               {
                  continue;
               }

               FacilityEntity mainNode = null;
               Line crossLine = Line.Empty;

               // For a collecting pipe ports 1 to 4 are tried in order. A port counts only if the
               // line from its point to BasePoint is parallel to Normal, the port side has a route
               // node, and that line crosses a fire compartment. The first port that passes wins:
               // if ports 1 and 3 both pass, only port 1 is used.
               if (routeEntity.IsCollectingPipe())
               {
                  bool found = false;
                  for (short portNo = 1; portNo < 5; portNo++)
                  {
                     ValleLia.Entities.FacilityItems.ChainedItem item = routeEntity.ChainedItems[portNo];
                     if (item == null)
                     {
                        continue;
                     }

                     Point basePoint = routeEntity.BasePoint;
                     Line baseLine = new Line(item.Point, basePoint);
                     crossLine = baseLine;
                     Point vector = routeEntity.Normal;
                     Point lineVector = crossLine.Vector;
                     if (!lineVector.IsParallel(vector))
                     {
                        // 鉛直ではない支管はダンパがあり得ないので処理しない
                        continue;
                     }

                     ContainerNode mainContainerNode = routeEntity.GetContainerNode();
                     if (mainContainerNode == null)
                     {
                        continue;
                     }

                     ContainerNode branchContainerNode = mainContainerNode.GetRouteNodeOfPortNoSide(portNo);
                     if (branchContainerNode == null)
                     {
                        continue;
                     }

                     if (!routeEntity.GetFireCompartmentCrossLines(crossLine.S, crossLine.E, checkExternal))
                     {
                        // 交点が存在しないので処理しない
                        continue;
                     }

                     // The branch entity on that port becomes the RouteEntity of the record, which
                     // CreateFireCompartmentParts falls back to for target info and the pipe test.
                     mainNode = FindEntity(branchContainerNode.ID) as FacilityEntity;
                     found = true;
                     break;
                  }

                  // A collecting pipe with no passing port adds nothing.
                  if (!found)
                  {
                     // 防火区画と交差する支管がないので処理しない
                     continue;
                  }
               }
               else
               {
                  // Other routes use the line of their container node's movement as the crossing
                  // line.
                  Movement movement = containerNode.Movement;
                  crossLine = movement.GetLine();

                  // Only routes that cross at least one fire compartment are kept; the crossing
                  // points themselves are worked out again later.
                  if (!routeEntity.GetFireCompartmentCrossLines(crossLine.S, crossLine.E, checkExternal))
                  {
                     // 交点が存在しないので処理しない
                     continue;
                  }
               }

               // Entity is the route and RouteEntity is the branch found above, or null for
               // anything but a collecting pipe; the cross line is stored for
               // CreateFireCompartmentParts.
               PenetrationEntity penetrationEntity = new PenetrationEntity(routeEntity, mainNode);
               penetrationEntity.CrossLine = crossLine;
               // Contains uses the overridden Equals, so a route reached from several picked
               // entities is stored once, keeping the first cross line.
               if (!itemsBase.Contains(penetrationEntity))
               {
                  itemsBase.Add(penetrationEntity);
               }
            }
            #endregion
			}
         // 防火区画の場合
         else if (CheckCategoryTargetWithBaseType(entity))
         {
            #region 作成に使用する情報の取得
            // Fire compartments carry no route or cross line; only their entity is used, and
            // Equals keeps each compartment once.
            PenetrationEntity penetrationEntity = new PenetrationEntity(entity);
            if (!itemsTarget.Contains(penetrationEntity))
            {
               itemsTarget.Add(penetrationEntity);
            }
            #endregion
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 引数で与えられた図形リストの座標リストを取得する配管・ダクト・電気配線の図形情報をItemsに取得するメソッド
      /// </summary>
      /// <param name="dbEntities">図形リスト</param>
      private void SetPenetrationEntity(DbEntities dbEntities)
      {
         // The clip rectangle is used only in view mode; in other modes it stays empty and is
         // never checked.
         System.Drawing.RectangleF clipRectangle = new System.Drawing.RectangleF();
         bool clipView = fireCompartmentPartsCreateAutoDrawingPanel.IsView;

         Viewport currentViewport = CurrentViewport;
         if (clipView && currentViewport != null)
         {
            // The viewport range is shifted back by the viewport offset: a range starting at X 100
            // with offset X 30 gives a clip X of 70.
            clipRectangle = currentViewport.Range;
            clipRectangle.X -= (float)currentViewport.Offset.X;
            clipRectangle.Y -= (float)currentViewport.Offset.Y;
         }

         foreach (DbEntity item in dbEntities.Values)
         {
            // Each entity gets its own copy, so the shift for one external reference does not
            // carry over to the next entity.
            System.Drawing.RectangleF checkBoundingRectangle = clipRectangle;

            Entity entity = item as Entity;
            CommonEntity commonEntity = item as CommonEntity;
            if (entity == null)
            {
               continue;
            }
            // 他モデル他ビューポート上の図形を除外
            if (commonEntity != null && !(commonEntity.IsModel && string.IsNullOrEmpty(commonEntity.ViewportName)))
            {
               continue;
            }

            if (clipView && currentViewport != null)
            {
               DrawEntity drawEntity = null;
               // ExternalID 0 marks an entity of the drawing itself; others are looked up in the
               // draw list of their external reference.
               if (entity.ExternalID == 0)
               {
                  drawEntity = currentViewport.DrawEntities[entity.ID];
               }
               else
               {
                  // The external draw lists are scanned for the one whose setting ID equals the
                  // entity's ExternalID; if none matches, drawEntity stays null and the entity is
                  // skipped.
                  int count = 0;
                  if (count < currentViewport.ExternalDrawEntitiesList.Count)
                  {
                     do
                     {
                        ExternalDrawEntities externalDrawEntities = currentViewport.ExternalDrawEntitiesList[count];
                        if (externalDrawEntities == null || externalDrawEntities.SettingItem.ID != entity.ExternalID)
                        {
                           count++;
                        }
                        else
                        {
                           drawEntity = externalDrawEntities.DrawEntities[entity.ID];
                           ExternalReferenceSetting.Item settingItem = externalDrawEntities.SettingItem;
                           // The clip is moved again by the external base point in paper space
                           // less the viewport offset: with a paper X of 50 and offset X 30, a
                           // clip X of 70 becomes 50.
                           Point clipOffset = currentViewport.PointToPaper(settingItem.BasePoint) - currentViewport.Offset;
                           checkBoundingRectangle.X -= (float)clipOffset.X;
                           checkBoundingRectangle.Y -= (float)clipOffset.Y;
                           break;
                        }
                     }
                     while (count < currentViewport.ExternalDrawEntitiesList.Count);
                  }
               }

               // Because && binds tighter than ||, the three search flags are tested only when the
               // interference setting's Layer is on; otherwise an entity is skipped only if it has
               // no draw entity, is not drawn in the viewport or misses the clip rectangle.
               if (drawEntity == null || !entity.IsDraw(currentViewport) || Application.InterferenceSettings.Layer && (drawEntity.Entity.NotSearch || !drawEntity.Entity.IsStatusSearch || !drawEntity.DrawLayer.Search) || !drawEntity.Intersects(checkBoundingRectangle, 0f))
               {
                  continue;
               }
            }

            // A single line is not registered itself; each entity listed in OnLineIDs is found in
            // the single line's own database and registered, and the view check applied only to
            // the single line.
            if (item is SingleLine singleLine)
            {
               List<uint>.Enumerator enumerator1 = singleLine.OnLineIDs.GetEnumerator();
               if (enumerator1.MoveNext())
               {
                  do
                  {
                     uint current = enumerator1.Current;
                     Entity onLineEntity = (singleLine.Database.FindEntity(current)) as Entity;
                     SetPenetrationEntity(onLineEntity);
                  }
                  while (enumerator1.MoveNext());
               }
            }
            else
            {
               SetPenetrationEntity(entity);
            }
         }
      }
      #endregion

      #region 作成に使用する情報

      #region 配管・ダクト・電気配線単線ルート、防火区画
      /// <summary>
      /// Wraps either a route or a fire compartment for the run lists; two records are equal when
      /// their entities share both ID and ExternalID.
      /// </summary>
      private class PenetrationEntity
      {
         #region 共通データ
         public Entity Entity;
         #endregion

         #region 配管・ダクトデータ
         /// <summary>
         /// 配管・ダクト・電気配線属性名取得用
         /// </summary>
         public Entity RouteEntity;
         /// <summary>
         /// 交点計算用
         /// </summary>
         public Line CrossLine;
         #endregion

         #region メソッド
         /// <summary>
         /// Used for routes; RouteEntity may be null.
         /// </summary>
         public PenetrationEntity(Entity entity, Entity routeEntity)
         {
            Entity = entity;
            RouteEntity = routeEntity;
            CrossLine = Line.Empty;
            GC.KeepAlive(this);
         }

         /// <summary>
         /// Used for fire compartments; RouteEntity stays null.
         /// </summary>
         public PenetrationEntity(Entity entity)
         {
            Entity = entity;
            CrossLine = Line.Empty;
            GC.KeepAlive(this);
         }

         public override bool Equals(object obj)
         {
            if (obj == null)
            {
               return false;
            }

            if (!(obj is PenetrationEntity penetration))
            {
               return false;
            }

            // Both IDs must match, so an entity with the same ID in another database is treated as
            // a different record.
            uint id = penetration.Entity.ID;
            if (Entity.ID != id)
            {
               GC.KeepAlive(this);
               return false;
            }

            uint eID = penetration.Entity.ExternalID;
            if (Entity.ExternalID != eID)
            {
               GC.KeepAlive(this);
               return false;
            }

            return true;
         }
         #endregion
      }
      #endregion

      #region 防火区画貫通部作成関連情報
      /// <summary>
      /// 防火区画貫通部作成関連情報（一箇所）
      /// </summary>
      private class PenetrationResultInOnePlace
      {
         /// <summary>
         /// All flags start false and are set only by the per-point CreateFireCompartmentParts; the
         /// pair-level caller counts a place when either of the first two is true.
         /// </summary>
         public bool FireCompartmentPartsCreate;						    // 防火区画貫通部図形を作成
         public bool FireCompartmentPenetrationCreate;				    // 貫通部に使用の図形を作成
         public bool DamperCreateFailed;						            // ダンパの追加失敗
         public bool ChangePartsSubsetFailed;					          // 部材サブセット変更失敗

         /// <summary>
         /// 作成に使用する情報
         /// </summary>
         public PenetrationResultInOnePlace()
         {
            FireCompartmentPartsCreate = false;
            FireCompartmentPenetrationCreate = false;
            DamperCreateFailed = false;
            ChangePartsSubsetFailed = false;
         }
      }
      /// <summary>
      /// 配管・ダクト・電気配線属性の防火区画貫通部作成関連情報
      /// </summary>
      private class PenetrationResult
      {
         /// <summary>
         /// Counts for one route–compartment pair; OnStartFireCompartmentPartsAutoCreate adds them
         /// up over all pairs.
         /// </summary>
         public int PenetrationCount;						                 // 防火区画貫通部追加箇所数
         public int DamperCreateFailedCount;				                 // ダンパの追加失敗数
         public int ChangePartsSubsetFailedCount;                       // 部材サブセット変更失敗数

         /// <summary>
         /// 作成に使用する情報
         /// </summary>
         public PenetrationResult()
         {
            PenetrationCount = 0;
            DamperCreateFailedCount = 0;
            ChangePartsSubsetFailedCount = 0;
         }
      }
      #endregion

      #endregion
      #region 防火区画貫通部の作成

      /// <summary>
      /// 防火区画貫通部図形を作成します。（１箇所に防火区画貫通部図形を作成）
      /// </summary>
      /// <param name="point">防火区画貫通部図形を作成する座標</param>
      /// <param name="routeItem">配管・ダクト・電気配線単線ルート</param>
      /// <param name="fireCompartment">防火区画</param>
      /// <returns>一箇所での作成関連情報</returns>
      private PenetrationResultInOnePlace CreateFireCompartmentParts(Point point, PenetrationEntity routeItem, FireCompartment fireCompartment)
      {
         // Every early exit returns the all-false result, which the caller counts as nothing made.
         FireCompartmentPartsCreateAutoDrawing.PenetrationResultInOnePlace resultInOnePlace = new FireCompartmentPartsCreateAutoDrawing.PenetrationResultInOnePlace();
         FacilityEntity facilityEntity = routeItem.Entity as FacilityEntity;
         if (facilityEntity == null)
         {
			return resultInOnePlace;
		 }

         #region 防火区画貫通部属性の作成と追加、部材サブセットの変更
         FacilityEntity routeFacilityEntity = null;
         // Target info comes from the route itself. If there is none and the route is not a duct,
         // the branch stored in RouteEntity is tried; without either nothing is made. A duct
         // without target info goes on to the duct checks, which may find it on a neighbouring
         // element.
         FireCompartmentPenetrationItem.TargetInfo targetInfo = facilityEntity.GetFireCompartmentPenetrationTargetInfo();
         if (targetInfo == null && !facilityEntity.IsDuct())
         {
            routeFacilityEntity = routeItem.RouteEntity as FacilityEntity;
            if (routeFacilityEntity == null)
            {
               GC.KeepAlive(this);
               return resultInOnePlace;
            }
            targetInfo = routeFacilityEntity.GetFireCompartmentPenetrationTargetInfo();
            if (targetInfo == null)
            {
               GC.KeepAlive(this);
               return resultInOnePlace;
            }
         }

         // The container is needed for the duct and pipe penetration calls near the end.
         Container facilityContainer = facilityEntity.GetContainer();
         if (facilityContainer == null)
         {
            GC.KeepAlive(this);
            return resultInOnePlace;
         }

         // This flag is passed to FireCompartmentPenetrationForDuct; it is set when the duct
         // itself has T16 set or when the point lies on a neighbouring T16 element.
         bool withGravLvRectDuctArrangementType = false;
         if (facilityEntity.IsDuct())
         {
            ContainerNode containerNode = facilityEntity.GetContainerNode();
            #region 主管に存在しない場合の判別
            if (facilityEntity.T16)
            {
               // ダクトエルボ
               withGravLvRectDuctArrangementType = true;
            }
            else if (containerNode != null)
            {
               Movement movement = containerNode.Movement;
               Line movementLine = movement.GetLine();
               // primeLine starts as the whole movement line and is narrowed to the segment
               // between chained items 1 and 2 projected onto it when both exist.
               Line primeLine = movementLine;

               ValleLia.Entities.FacilityItems.ChainedItem item1 = facilityEntity.GetChainedItem(1);
               ValleLia.Entities.FacilityItems.ChainedItem item2 = facilityEntity.GetChainedItem(2);
               if (item1 != null && item2 != null)
               {
                  // 着点・始点を本管の線分上に投影
                  Point start = movementLine.Project(item1.Point);
                  Point end = movementLine.Project(item2.Point);
                  Line line = new Line(start, end);
                  primeLine = line;
               }

               // 作成地点がダクトの線分上にない、または線分の端点にある場合
               if (!primeLine.IsOnLine(point) || primeLine.S.IsNear(point) || primeLine.E.IsNear(point))
               {
                  // 主管、支管で主体の図形を判断する
                  FacilityEntity mainAntiFEntity, branchAntiFEntity;
                  // The neighbours on the parent side and the branch side of this node are both
                  // looked up in the duct's container.
                  mainAntiFEntity = facilityContainer.FindFacilityEntity(containerNode.GetMainNodeOfParentSide());		// 主管
                  branchAntiFEntity = facilityContainer.FindFacilityEntity(containerNode.GetMainNodeOfBranchSide());		// 支管

                  Line parentLine = new Line();
                  Line branchLine = new Line();

                  #region 主管属性がショートパイプ、エルボ、Ｓカーブから有効な始終点間距離の取得
                  // ショートパイプ、エルボ、Ｓカーブの場合
                  if (mainAntiFEntity != null && (mainAntiFEntity is ShortPipe || mainAntiFEntity.IsElbow() || mainAntiFEntity.IsScurve()))
                  {
                     #region ダクトエルボ形態の場合（端部形状１の形態で）
                     if (mainAntiFEntity.T16)	// ダクトエルボ
                     {
                        // 主管属性の着点・始点
                        ValleLia.Entities.FacilityItems.ChainedItem mainItem1 = mainAntiFEntity.GetChainedItem(1);
                        ValleLia.Entities.FacilityItems.ChainedItem mainItem2 = mainAntiFEntity.GetChainedItem(2);
                        if (mainItem1 != null && mainItem2 != null)
                        {
                           // 着点・始点を本管の線分上に投影
                           Point start = movementLine.Project(mainItem1.Point);
                           Point end = movementLine.Project(mainItem2.Point);
                           Line line = new Line(start, end);

                           parentLine = line;
                        }
                     }
                     #endregion
                  }
                  #endregion

                  #region 支管属性がショートパイプ、エルボ、Ｓカーブから有効な始終点間距離の取得
                  // ショートパイプ、エルボ、Ｓカーブの場合
                  if (branchAntiFEntity != null && (branchAntiFEntity is ShortPipe || branchAntiFEntity.IsElbow() || branchAntiFEntity.IsScurve()))
                  {
                     #region ダクトエルボ形態の場合（端部形状２の形態で）
                     if (branchAntiFEntity.T16)	// ダクトエルボ
                     {
                        ValleLia.Entities.FacilityItems.ChainedItem branchItem1 = branchAntiFEntity.GetChainedItem(1);
                        ValleLia.Entities.FacilityItems.ChainedItem branchItem2 = branchAntiFEntity.GetChainedItem(2);
                        if (branchItem1 != null && branchItem2 != null)
                        {
                           Point start = movementLine.Project(branchItem1.Point);
                           Point end = movementLine.Project(branchItem2.Point);
                           Line line = new Line(start, end);

                           branchLine = line;
                        }
                     }
                     #endregion
                  }
                  #endregion

                  // 作成地点が主管側または支管側のダクトエルボの線分上にあるか
                  if ((!parentLine.IsEmpty && parentLine.IsOnLine(point)) || (!branchLine.IsEmpty && branchLine.IsOnLine(point)))
                  {
                     withGravLvRectDuctArrangementType = true;
                     if (!parentLine.IsEmpty && parentLine.IsOnLine(point))
                     {
                        targetInfo = mainAntiFEntity.GetFireCompartmentPenetrationTargetInfo();
                     }
                     else
                     {
                        targetInfo = branchAntiFEntity.GetFireCompartmentPenetrationTargetInfo();
                     }
                  }
               }
            }
            // A duct that found target info nowhere produces nothing.
            if (targetInfo == null)
            {
               GC.KeepAlive(this);
               return resultInOnePlace;
            }
            #endregion
         }

         // 防火区画貫通部属性の作成
         targetInfo.CompartmentType = new FireCompartmentType(fireCompartment.DivisionTypeName, fireCompartment.DivisionName);
         // For walls the beam search runs first and may switch TargetStructure to Beam; the wall
         // material is looked up only when no beam or beam-like zone holds the point. Other
         // structures get floor material and thickness. This must finish before the settings
         // lookup, which reads targetInfo.
         if (targetInfo.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Wall)
         {
            if (!SetBeamMaterial(point, targetInfo, fireCompartment))
            {
               SetWallMaterial(point, targetInfo);
            }
         }
         else
         {
            SetFloorMaterialAndThickness(point, targetInfo);
         }
         // A null result means no setting matches this target, so neither a symbol nor penetration
         // processing is made.
         FireCompartmentPenetrationItem.PenetrationInfo penetrationInfo = fireCompartmentPenetrationSettings.Get(targetInfo);

         // 防火区画貫通部図形の作成
         if (penetrationInfo == null)
         {
            GC.KeepAlive(this);
            return resultInOnePlace;
         }

         // The symbol is made only when the setting names a Type and no symbol with the same Type
         // and certification number already contains the point, so running the command again does
         // not stack symbols.
         if (!string.IsNullOrEmpty(penetrationInfo.Parts.Item2))
         {
            if (!IsFireCompartmentPartsAlreadyExist(point, penetrationInfo.Parts))
            {
               FireCompartmentParts fireCompartmentParts = CreateEntity(typeof(FireCompartmentParts)) as FireCompartmentParts;

               // 色と線の太さ、線種、優先表示
               fireCompartmentParts.PenColor = DesignPanel.Color;
               fireCompartmentParts.PenWidth = DesignPanel.Width;
               fireCompartmentParts.PenPattern = DesignPanel.Pattern;
               // 塗りつぶしが指定されている場合、境界線も強制する
               if (DesignPanel.Paint == PaintFlags.Enabled)
               {
                  fireCompartmentParts.Paint = PaintFlags.Force;
               }
               else
               {
                  fireCompartmentParts.Paint = DesignPanel.Paint;
               }
               // 図形のサイズは前回の設定値
               const string Size = "Cmd.Architecture.FireCompartmentPartsCreatePanel.SymbolSize";
               // The size reuses the saved value of the manual placement panel, with 5 when none
               // is stored.
               fireCompartmentParts.SymbolSize = Parameters.GetDouble(Size, 5);

               fireCompartmentParts.Classification = penetrationInfo.Parts.Item1;
               fireCompartmentParts.Type = penetrationInfo.Parts.Item2;
               fireCompartmentParts.CertificationNumber = penetrationInfo.Parts.Item3;
               fireCompartmentParts.Height = 100;
               fireCompartmentParts.Width = 100;
               fireCompartmentParts.BasePoint = point;
               // The symbol's Vector is perpendicular to the route's Normal, and its Normal is the
               // route's Normal.
               Point vector = facilityEntity.Normal;
               fireCompartmentParts.Vector = vector.Vertical();
               Point normal = facilityEntity.Normal;
               fireCompartmentParts.Normal = normal;
               fireCompartmentParts.Shape = FireCompartmentParts.ShapeType.Hexagon;

               // 準規定階 属性値は配管・ダクト・電気配線
               string baseFloor;
               // A floor-type compartment gives its own base floor; any other compartment takes
               // the route's base floor.
               if (fireCompartment.Type == FireCompartment.FireRetardingType.Floor)
               {
                  baseFloor = fireCompartment.BaseFloor;
               }
               else
               {
                  baseFloor = facilityEntity.BaseFloor;
               }
               fireCompartmentParts.BaseFloor = baseFloor;
               // The layer is looked up by name each time a symbol is made.
               fireCompartmentParts.LayerID = GetLayerID("Penetration of fire protection compartment");
               // The flag is set only once the symbol is fully set up, so the place counts even if
               // no penetration processing follows.
               resultInOnePlace.FireCompartmentPartsCreate = true;
            }
         }

         // 防火区画貫通部の作成
         if (facilityEntity.IsDuct())
         {
            // The damper named in the setting is looked up; when it is not in the list, type index
            // 0 is passed. The exclude-room names are read from settings again on every duct call.
            DuctCtrlDamperData damperData = this.damperDataList.GetData(penetrationInfo.Damper);
            int damperType;
            if (damperData != null)
            {
               damperType = damperData.TypeIndex;
            }
            else
            {
               damperType = 0;
            }
            // The duct call returns whether processing was made and reports a failed damper
            // insertion through DamperCreateFailed.
            resultInOnePlace.FireCompartmentPenetrationCreate = facilityContainer.FireCompartmentPenetrationForDuct(facilityEntity.ID, point, penetrationInfo, damperType, ref resultInOnePlace.DamperCreateFailed, withGravLvRectDuctArrangementType, GetExcludeRoomNames());
         }
         else if (facilityEntity.IsPipe() || (routeFacilityEntity != null && routeFacilityEntity.IsPipe()))
         {
            resultInOnePlace.FireCompartmentPenetrationCreate = facilityContainer.FireCompartmentPenetrationForPipe(facilityEntity.ID, point, penetrationInfo, ref resultInOnePlace.ChangePartsSubsetFailed);
         }
         #endregion
         GC.KeepAlive(this);
			return resultInOnePlace;
		}

      /// <summary>
      /// 防火区画貫通部図形を作成します。（配管・ダクト・電気配線単線ルート属性の交点を取得し、配管・ダクト・電気配線と防火区画の作図に作成関連情報を返す。）
      /// </summary>
      /// <param name="routeItem">配管・ダクト・電気配線単線ルート属性</param>
      /// <param name="targetItem">防火区画属性</param>
      private PenetrationResult CreateFireCompartmentParts(PenetrationEntity routeItem, PenetrationEntity targetItem)
      {
         // Works out where one route crosses one compartment and processes each new crossing
         // point; every early exit returns zero counts.
         FireCompartmentPartsCreateAutoDrawing.PenetrationResult result = new FireCompartmentPartsCreateAutoDrawing.PenetrationResult();
         if (routeItem != null && targetItem != null)
         {
            FacilityEntity facilityEntity = routeItem.Entity as FacilityEntity;
            if (facilityEntity == null)
            {
               return result;
            }

            // Routes from external references are never processed; external compartments can still
            // be crossed by local routes.
            if (facilityEntity.IsExternal)
            {
               // 外部参照側は計算対象外です。
               GC.KeepAlive(this);
               return result;
            }

            // 接続点「１」にサイズが設定されているか
            ValleLia.Entities.FacilityItems.ChainedItem chainedItem1 = facilityEntity.get_ChainedItem(1);
            // Only routes whose first chained item has a size are processed; this also makes the
            // size tests below safe to call.
            if (chainedItem1 != null && chainedItem1.Size != null)
            {
               ContainerNode containerNode = facilityEntity.GetContainerNode();
               if (containerNode == null)
               {
                 GC.KeepAlive(this);
                 return result;
               }

               FireCompartment fireCompartment = targetItem.Entity as FireCompartment;
               if (fireCompartment == null)
               {
                  return result;
               }

               List<DbEntity> dbEntities = new List<DbEntity>();
               List<PointArray> pts = new List<PointArray>();
               // Crossings are worked out again from the stored cross line, filling two parallel
               // lists: dbEntities holds crossed entities and pts their points, so the index of
               // this compartment picks its point array.
               facilityEntity.GetFireCompartmentCrossLines(routeItem.CrossLine.S, routeItem.CrossLine.E, checkExternal, null, dbEntities, pts);
               int pos = dbEntities.IndexOf(fireCompartment);
               if (pos != -1 && pts.Count > pos)
               {
                  PointArray pointArray = pts[pos];
                  // Points of an external compartment are moved by its external base point before
                  // use.
                  if (fireCompartment.IsExternal)
                  {
                     Point baseExternalPoint = fireCompartment.ExternalBasePoint;
                     pointArray.Move(baseExternalPoint);
                  }

                  foreach (Point point in pointArray)
                  {
                     // donePoint is shared by every pair in the run, so a point handled for one
                     // route or compartment is skipped for all others.
                     if (donePoint.Contains(point))
                     {
                        // すでに作成しています。
                        continue;
                     }

                     FireCompartmentPartsCreateAutoDrawing.PenetrationResultInOnePlace resultInOnePlace = null;
                     // 作成先が貫通部の条件を満たす配管・ダクト・電気配線属性の場合
                     if (facilityEntity.GetType() == typeof(Pipe) ||
                         (facilityEntity.GetType() == typeof(t16) && !((t16)facilityEntity).get_ChainedItem(1).Size.IsRectDuctType()) ||
                         (facilityEntity.GetType() == typeof(ShortPipe) && !((ShortPipe)facilityEntity).get_ChainedItem(1).Size.IsRectDuctType()) ||
                         facilityEntity.IsCollectingPipe() ||
                         facilityEntity.GetType() == typeof(Duct) ||
                         facilityEntity.GetType() == typeof(ElRack) ||
                         (facilityEntity.GetType() == typeof(t16) && ((t16)facilityEntity).get_ChainedItem(1).Size.IsRectDuctType()) ||
                         (facilityEntity.GetType() == typeof(ShortPipe) && ((ShortPipe)facilityEntity).get_ChainedItem(1).Size.IsRectDuctType()))
                     {
                        resultInOnePlace = CreateFireCompartmentParts(point, routeItem, fireCompartment);
                     }
                     else
                     {
                        continue;
                     }

                     // The point is recorded even when nothing was made, so later pairs do not
                     // retry it.
                     donePoint.Add(point);

                     // 作成に使用する情報
                     if (resultInOnePlace.FireCompartmentPartsCreate || resultInOnePlace.FireCompartmentPenetrationCreate)
                     {
                        result.PenetrationCount++;
                     }
                     if (resultInOnePlace.DamperCreateFailed)
                     {
                        result.DamperCreateFailedCount++;
                     }
                     if (resultInOnePlace.ChangePartsSubsetFailed)
                     {
                        result.ChangePartsSubsetFailedCount++;
                     }
                  }

                  GC.KeepAlive(this);
                  return result;
               }
               GC.KeepAlive(this);
               return result;
            }
            GC.KeepAlive(this);
            return result;
         }
         return result;
      }

      /// <summary>
      /// 防火区画貫通部の作成を開始します
      /// </summary>
      private void StartAutoCreteFireCompartmentPenetration()
      {
         // 外部基準線を選択対象に含むか
         checkExternal = IsExternal();

         // 防火区画貫通部の設定
         this.fireCompartmentPenetrationSettings = new FireCompartmentPenetrationSettings();
         // Settings and damper data are loaded fresh each run, so changes made in the dialogs
         // apply at once.
         this.fireCompartmentPenetrationSettings.Load(Application.Settings);

         // ダクトのダンパデータリスト
         this.damperDataList = new DuctCtrlDamperDataList();
         this.damperDataList.Load(Application.SpotPartsTreeDefaultLanguage);

         this.OnStartFireCompartmentPartsAutoCreate();

         // 図形の更新を行ないます。
         this.FlushUpdateEntities();
         
         //再描画を行ないます。
         this.SetRedrawRubber();

         // 図面全体または現在の表示が対象の場合はコマンドを終了する
         if (fireCompartmentPartsCreateAutoDrawingPanel.IsAll || fireCompartmentPartsCreateAutoDrawingPanel.IsView)
         {
            this.CommandEnd();
         }
         else
         {
            fireCompartmentPartsCreateAutoDrawingPanel.SetButtonEnable(IsEnableEnter());
         }
      }

      /// <summary>
      /// 防火区画貫通部のオートドローイングを開始します
      /// </summary>
      private void OnStartFireCompartmentPartsAutoCreate()
      {
         // The counters live outside the try so the finally block can still report damper and
         // material failures after an exception.
         int penetrationCount = 0;
         int dampercreateFailedCount = 0;
         int changePartsSubsetFailedCount = 0;
         try
         {
            // All per-run state is rebuilt here, so nothing from an earlier run affects this one.
            this.itemIDs = new UInt32Collection2Keys();
            this.itemsTarget = new List<PenetrationEntity>();       // 防火区画情報リスト
            this.itemsBase = new List<PenetrationEntity>();         // 配管、ダクト情報リスト
            this.donePoint = new List<Point>();

            List<DbEntities> checkEntities = new List<DbEntities>();
            // 範囲の指定によって対象図形を取得
            if (fireCompartmentPartsCreateAutoDrawingPanel.IsAll || fireCompartmentPartsCreateAutoDrawingPanel.IsView)
            {
               checkEntities.Add(this.FindEntities());
               if (checkExternal)
               {
                  foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
                  {
                     checkEntities.Add(item.Database.FindEntities());
                  }
               }
            }
            else
            {
               checkEntities.Add(this.selectEntities.GetEntities());
               if (checkExternal)
               {
                  // Selection mode takes the picked local entities and, when external picking is
                  // on, the picks of each external reference that is still loaded, matched by
                  // setting ID.
                  Dictionary<uint, DbEntities> dictionary = this.selectEntities.GetExternalEntities();
                  foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
                  {
                     if (dictionary.ContainsKey(item.SettingItem.ID))
                     {
                        checkEntities.Add(dictionary[item.SettingItem.ID]);
                     }
                  }
               }
            }

            for (int index = 0; index < checkEntities.Count; index++)
            {
               SetPenetrationEntity(checkEntities[index]);
            }

            // The selection is cleared after gathering, so the next pick in selection mode starts
            // empty.
            this.selectEntities.Clear();

            // 防火区画貫通部の追加
            if (itemsBase.Count > 0)
            {
               // Every route is tried against every compartment: 3 routes and 2 compartments give
               // 6 calls. Each route slot is set to null once its compartments are done.
               for (int baseIndex = 0; baseIndex < itemsBase.Count; baseIndex++)
               {
                  for (int targetIndex = 0; targetIndex < itemsTarget.Count; targetIndex++)
                  {
                     PenetrationResult result = CreateFireCompartmentParts(itemsBase[baseIndex], itemsTarget[targetIndex]);
                     penetrationCount += result.PenetrationCount;
                     dampercreateFailedCount += result.DamperCreateFailedCount;
                     changePartsSubsetFailedCount += result.ChangePartsSubsetFailedCount;
                  }
                  itemsBase[baseIndex] = null;
               }
            }

            // The message counts places where a symbol or penetration processing was made, added
            // up over all pairs.
            MessageBox.ShowInformation(string.Format("Penetration processing was performed at {0} places.", penetrationCount), "Automatic placement of fire protection compartment penetration");
         }
         catch (Exception)
         {
            // Any exception cancels the pending entity updates and shows an error instead of the
            // count message.
            this.CancelUpdateEntities();
            Message.Error("Failed to automatically place the fire protection compartment penetration.");
         }
         finally
         {
            if (dampercreateFailedCount > 0)
            {
               Message.Error(string.Format("Could not insert {0} dampers.", dampercreateFailedCount));
            }
            if (changePartsSubsetFailedCount > 0)
            {
               Message.Error(string.Format("Failed to change material in {0} piping module.", changePartsSubsetFailedCount));
            }
         }
      }
      #endregion
      #region 室に関するメソッド
      /// <summary>
      /// 選択している室を除外室名リストに反映します。
      /// </summary>
      private void SetSelectedRoomsToExcludeRooms()
      {
         // Only acts when the dialog has been built; otherwise Enter in room mode does nothing.
         if (fireCompartmentExcludeRoomListDialog != null)
         {
            List<string> selectedRoomName = new List<string>();
            // Names of room zones are taken from local and external picks alike; a name picked
            // twice is added twice.
            foreach (DbEntities entities in selectRooms.GetTotalEntities().Values)
            {
               foreach (DbEntity dbEntity in entities)
               {
                  Zone zone = dbEntity as Zone;
                  if (zone != null && zone.IsRoom)
                  {
                     selectedRoomName.Add(zone.GetZoneName());
                  }
               }
            }

            // Room picking ends here: the picks are cleared and entity picking resumes before the
            // dialog is shown again with the names.
            selectRooms.Clear();
            SelectItem = selectEntities;
            SetOperationMessage();

            fireCompartmentExcludeRoomListDialog.SetList(selectedRoomName);
            fireCompartmentExcludeRoomListDialog.ShowDialog();
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 対象図形で使用可能な室を取得します
      /// </summary>
      /// <param name="currentView">選択可能範囲</param>
      private List<Zone> GetRooms(bool currentView)
      {
         List<Zone> result = new List<Zone>();

         // 基となる図形データをリストに格納する
         #region 基となる図形データをリストに格納
         foreach (DbEntity item in FindEntities(typeof(Zone)))
         {
            result.Add(item as Zone);
         }

         foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
         {
            foreach (DbEntity item2 in item.Database.FindEntities(typeof(Zone)))
            {
               result.Add(item2 as Zone);
            }
         }
         #endregion

         List<Zone> removeResult = new List<Zone>();

         foreach (Zone zone in result)
         {
            // Zones that are not rooms are never returned.
            if (!zone.IsRoom)
            {
               continue;
            }

            // 表示のみの場合
            if (currentView && CurrentViewport != null)
            {
               // 条件が揃っているかを判断する

               #region 条件が揃っているかを判断
               DrawEntity drawEntity = null;

               // The clip rectangle is rebuilt for every zone, so the external shift applied below
               // never builds up across zones.
               System.Drawing.RectangleF clipRectangle = CurrentViewport.Range;
               clipRectangle.X -= (float)CurrentViewport.Offset.X;
               clipRectangle.Y -= (float)CurrentViewport.Offset.Y;
               if (zone.ExternalID == 0)
               {
                  drawEntity = CurrentViewport.DrawEntities[zone.ID];
               }
               else
               {
                  // Viewを1つずつなめて、基となる図形と外部基準線が一致しているかを判断する
                  int result2 = 0;
                  // The same draw-list search as in SetPenetrationEntity: a zone whose external
                  // reference is not found keeps a null draw entity and is left out.
                  if (result2 < CurrentViewport.ExternalDrawEntitiesList.Count)
                  {
                     do
                     {
                        ExternalDrawEntities externalDrawEntities = CurrentViewport.ExternalDrawEntitiesList[result2];
                        if (externalDrawEntities == null || externalDrawEntities.SettingItem.ID != zone.ExternalID)
                        {
                           result2++;
                        }
                        else
                        {
                           drawEntity = externalDrawEntities.DrawEntities[zone.ID];
                           ExternalReferenceSetting.Item settingItem = externalDrawEntities.SettingItem;
                           Point clipOffset = CurrentViewport.PointToPaper(settingItem.BasePoint) - CurrentViewport.Offset;
                           clipRectangle.X -= (float)clipOffset.X;
                           clipRectangle.Y -= (float)clipOffset.Y;
                           break;
                        }
                     }
                     while (result2 < CurrentViewport.ExternalDrawEntitiesList.Count);
                  }
               }
               #endregion

               // 条件を満たさない場合は対象外とする
               if (drawEntity == null || !drawEntity.Intersects(clipRectangle, 0f))
               {
                  continue;
               }
            }
            // The returned list holds the rooms that passed every check.
            removeResult.Add(zone);
         }

         GC.KeepAlive(this);
         return removeResult;
      }
      #endregion

      #region 防火区画の壁材料、床材料・床厚さ、梁材料の設置
      /// <summary>
      /// 図形から防火防煙区画貫通部属性[貫通対象情報]の[壁材料]を設定します。 
      /// </summary>
      /// <param name="point">防火区画貫通部属性の図形点</param>
      /// <param name="targetInfo">防火区画貫通部属性の[貫通対象情報]</param>
      private void SetWallMaterial(Point point, FireCompartmentPenetrationItem.TargetInfo targetInfo)
      {
         #region 図面全体を対象に防火区画貫通部属性の[貫通対象情報]を設定します
         // Stays "All" when no wall holds the point. The search order is drawing walls, external
         // walls with their boxes moved by the external base point, drawing IFC wall meshes, then
         // external IFC wall meshes; the first box holding the point wins.
         targetInfo.StructureMaterial = "All";

         foreach (AWall aWall in this.get_Entities(typeof(AWall)))
         {
            // A wall without a material name is skipped even if its box holds the point.
            if (!string.IsNullOrEmpty(aWall.WallMaterialName))
            {
               Box boundingBox = aWall.GetBoundingBox();
               if (boundingBox.Contains(point))
               {
                  targetInfo.StructureMaterial = aWall.WallMaterialName;
                  GC.KeepAlive(this);
                  return;
               }
            }
         }

         foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
         {
            foreach (AWall aWall in item.Database.get_Entities(typeof(AWall)))
            {
               if (!string.IsNullOrEmpty(aWall.WallMaterialName))
               {
                  Box boundingBox = aWall.GetBoundingBox();
                  Point basePoint = aWall.ExternalBasePoint;
                  boundingBox.Move(basePoint);
                  if (boundingBox.Contains(point))
                  {
                     targetInfo.StructureMaterial = aWall.WallMaterialName;
                     GC.KeepAlive(this);
                     return;
                  }
               }
            }
         }

         foreach (PolygonMesh polygonMesh in this.get_Entities(typeof(PolygonMesh)))
         {
            IfcInformation ifcInformation = polygonMesh.GetIfcInformation();
            if (ifcInformation == null)
            {
               continue;
            }

            // Only meshes whose latest IFC class is IfcWallStandardCase or IfcWall are treated as
            // walls.
            if (ifcInformation.EntityClassIDOfLatestVersion != "IfcWallStandardCase" && ifcInformation.EntityClassIDOfLatestVersion != "IfcWall")
            {
               continue;
            }

            Box boundingBox2 = polygonMesh.GetBoundingBox();
            if (!string.IsNullOrEmpty(polygonMesh.WallMaterialName) && boundingBox2.Contains(point))
            {
               targetInfo.StructureMaterial = polygonMesh.WallMaterialName;
               GC.KeepAlive(this);
               return;
            }
         }

         foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
         {
            foreach (PolygonMesh polygonMesh in item.Database.get_Entities(typeof(PolygonMesh)))
            {
               IfcInformation ifcInformation2 = polygonMesh.GetIfcInformation();
               if (ifcInformation2 == null)
               {
                  continue;
               }

               if (ifcInformation2.EntityClassIDOfLatestVersion != "IfcWallStandardCase" && ifcInformation2.EntityClassIDOfLatestVersion != "IfcWall")
               {
                  continue;
               }

               Box boundingBox3 = polygonMesh.GetBoundingBox();
               Point basePoint2 = polygonMesh.ExternalBasePoint;
               boundingBox3.Move(basePoint2);
               if (!string.IsNullOrEmpty(polygonMesh.WallMaterialName) && boundingBox3.Contains(point))
               {
                  targetInfo.StructureMaterial = polygonMesh.WallMaterialName;
                  GC.KeepAlive(this);
                  return;
               }
            }
         }
         #endregion
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 図形から防火防煙区画貫通部属性[貫通対象情報]の[床材料]・[床厚さ]を設定します。 
      /// </summary>
      /// <param name="point">防火区画貫通部属性の図形点</param>
      /// <param name="targetInfo">防火区画貫通部属性の[貫通対象情報]</param>
      private void SetFloorMaterialAndThickness(Point point, FireCompartmentPenetrationItem.TargetInfo targetInfo)
      {
         #region 図面全体を対象に防火区画貫通部属性の[貫通対象情報]を設定します。
         // Stays "All" with thickness 0 when no floor holds the point; the search order matches
         // SetWallMaterial.
         targetInfo.StructureMaterial = "All";
         targetInfo.FloorThickness = 0;

         foreach (AFloor aFloor in this.get_Entities(typeof(AFloor)))
         {
            Box boundingBox = aFloor.GetBoundingBox();
            if (boundingBox.Contains(point))
            {
               // An AFloor holding the point ends the search even with an empty material name, and
               // its slab thickness is always copied.
               if (!string.IsNullOrEmpty(aFloor.FloorMaterialName))
               {
                  targetInfo.StructureMaterial = aFloor.FloorMaterialName;
               }
               targetInfo.FloorThickness = aFloor.ThicknessOfSlab;
               GC.KeepAlive(this);
               return;
            }
         }

         foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
         {
            foreach (AFloor aFloor in item.Database.get_Entities(typeof(AFloor)))
            {
               Box boundingBox2 = aFloor.GetBoundingBox();
               Point basePoint = aFloor.ExternalBasePoint;
               boundingBox2.Move(basePoint);
               if (boundingBox2.Contains(point))
               {
                  if (!string.IsNullOrEmpty(aFloor.FloorMaterialName))
                  {
                     targetInfo.StructureMaterial = aFloor.FloorMaterialName;
                  }
                  targetInfo.FloorThickness = aFloor.ThicknessOfSlab;
                  GC.KeepAlive(this);
                  return;
               }
            }
         }

         foreach (PolygonMesh polygonMesh in this.get_Entities(typeof(PolygonMesh)))
         {
            IfcInformation ifcInformation = polygonMesh.GetIfcInformation();
            if (ifcInformation == null)
            {
               continue;
            }
            // IFC slab meshes give only a material; the floor thickness stays 0 for them.
            if (!ifcInformation.IsIfcSlab())
            {
               continue;
            }

            Box boundingBox3 = polygonMesh.GetBoundingBox();
            if (boundingBox3.Contains(point))
            {
               if (!string.IsNullOrEmpty(polygonMesh.FloorMaterialName))
               {
                  targetInfo.StructureMaterial = polygonMesh.FloorMaterialName;
               }
               GC.KeepAlive(this);
               return;
            }
         }

         foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
         {
            foreach (PolygonMesh polygonMesh in item.Database.get_Entities(typeof(PolygonMesh)))
            {
               IfcInformation ifcInformation2 = polygonMesh.GetIfcInformation();
               if (ifcInformation2 == null)
               {
                  continue;
               }
               if (!ifcInformation2.IsIfcSlab())
               {
                  continue;
               }

               Box boundingBox4 = polygonMesh.GetBoundingBox();
               Point basePoint2 = polygonMesh.ExternalBasePoint;
               boundingBox4.Move(basePoint2);
               if (boundingBox4.Contains(point))
               {
                  if (!string.IsNullOrEmpty(polygonMesh.FloorMaterialName))
                  {
                     targetInfo.StructureMaterial = polygonMesh.FloorMaterialName;
                  }
                  GC.KeepAlive(this);
                  return;
               }
            }
         }
         #endregion
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 図形から防火防煙区画貫通部属性[貫通対象情報]の[梁材料]を設定します。 
      /// </summary>
      /// <param name="point">防火区画貫通部属性の図形点</param>
      /// <param name="targetInfo">防火区画貫通部属性の[貫通対象情報]</param>
      /// <returns>梁または壁であるか</returns>
      private bool SetBeamMaterial(Point point, FireCompartmentPenetrationItem.TargetInfo targetInfo, FireCompartment fireCompartment)
      {
         #region 図面全体を対象に防火区画貫通部属性の[貫通対象情報]を設定します。
         // Stays "All" unless a real beam holds the point; hits found through walls or IFC meshes
         // change TargetStructure but not the material.
         targetInfo.StructureMaterial = "All";

         // Drawing beams are searched first, then beams of each external reference with boxes
         // moved by the external base point.
         foreach (ABeam aBeam in this.get_Entities(typeof(ABeam)))
         {
            Box boundingBox = aBeam.GetBoundingBox();
            if (boundingBox.Contains(point))
            {
               // An H beam is given the steel-beam material, and every other beam type is given
               // the RC material.
               if (aBeam.Type == ABeam.BeamType.H)
               {
                  targetInfo.StructureMaterial = "H steel beam";
               }
               else
               {
                  targetInfo.StructureMaterial = "RC Beam";
               }
               targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
               GC.KeepAlive(this);
               return true;
            }
         }

         foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
         {
            foreach (ABeam aBeam in item.Database.get_Entities(typeof(ABeam)))
            {
               Box boundingBox2 = aBeam.GetBoundingBox();
               Point basePoint = aBeam.ExternalBasePoint;
               boundingBox2.Move(basePoint);
               if (boundingBox2.Contains(point))
               {
                  if (aBeam.Type == ABeam.BeamType.H)
                  {
                     targetInfo.StructureMaterial = "H steel beam";
                  }
                  else
                  {
                     targetInfo.StructureMaterial = "RC Beam";
                  }
                  targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                  GC.KeepAlive(this);
                  return true;
               }
            }
         }
         #region 梁や壁の判定（防火区画の寸法が基線上にある場合）
         // Walls are also tested for a zone above them that counts as a beam, built from the wall
         // box and the compartment Depth.
         foreach (AWall aWall in this.get_Entities(typeof(AWall)))
         {
            Box boundingBox = aWall.GetBoundingBox();
            Box endCourt = boundingBox;
            Box aFireCompartBox = boundingBox;
            // For a wall with no opening and near-zero depth offset, the box height becomes
            // compartment Depth minus box height, raised by half of wall Depth plus that height:
            // with Depth and box height both 200 and compartment Depth 500, the box is 300 high
            // and starts at the wall top.
            if (!aWall.IsExistOpening() && Calc.IsNearZero(aWall.OffsetOfDepth))
            {
               // 壁の中央を軸に左右対称になる防火区画と仮定
               aFireCompartBox.Height = fireCompartment.Depth - endCourt.Height;
               Point addPointBH = Point.ZVector * ((aWall.Depth + aFireCompartBox.Height) * 0.5);
               aFireCompartBox.Center = endCourt.Center + addPointBH;
               if (aFireCompartBox.Contains(point))
               {
                  targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                  GC.KeepAlive(this);
                  return true;
               }
               // Such a wall is not tested further; the search moves to the next wall.
               continue;
            }

            // Otherwise the box is compartment Depth high and raised by half of that, so it spans
            // from the wall centre up: with Depth 500, from the centre to 500 above it.
            aFireCompartBox.Height = fireCompartment.Depth;
            Point addPointH = Point.ZVector * aFireCompartBox.Height / 2;
            Point addPointC = endCourt.Center + addPointH;
            aFireCompartBox.Center = addPointC;
            // 防火区画が最底部を厚み起算点とした防火区画の高さ
            if (aFireCompartBox.Contains(point))
            {
               // 作成基準点が開いている箇所にないか判定
               if (aWall.GetWallPolyface().Count > 0)
               {
                  // A point inside the first polyface by AlternateContains stops the whole search
                  // with false, so the caller then looks up the wall material.
                  if (aWall.GetWallPolyface()[0].AlternateContains(point))
                  {
                     GC.KeepAlive(this);
                     return false;
                  }
                  targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                  GC.KeepAlive(this);
                  return true;
               }
            }
         }

         foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
         {
            foreach (AWall aWall2 in item.Database.get_Entities(typeof(AWall)))
            {
               Box boundingBox2 = aWall2.GetBoundingBox();
               Point basePoint2 = aWall2.ExternalBasePoint;
               boundingBox2.Move(basePoint2);
               Box endCourt = boundingBox2;
               Box aFireCompartBox = boundingBox2;
               // External walls follow the same two cases after their box is moved by the external
               // base point.
               if (!aWall2.IsExistOpening() && Calc.IsNearZero(aWall2.OffsetOfDepth))
               {
                  aFireCompartBox.Height = fireCompartment.Depth - endCourt.Height;
                  Point addPointBH = Point.ZVector * ((aWall2.Depth + aFireCompartBox.Height) * 0.5);
                  aFireCompartBox.Center = endCourt.Center + addPointBH;
                  if (aFireCompartBox.Contains(point))
                  {
                     targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                     GC.KeepAlive(this);
                     return true;
                  }
                  continue;
               }

               aFireCompartBox.Height = fireCompartment.Depth;
               Point addPointH = Point.ZVector * aFireCompartBox.Height / 2;
               Point addPointC = endCourt.Center + addPointH;
               aFireCompartBox.Center = addPointC;

               if (aFireCompartBox.Contains(point))
               {
                  // 作成基準点が開いている箇所にないか判定
                  if (aWall2.GetWallPolyface().Count > 0)
                  {
                     if (aWall2.GetWallPolyface()[0].AlternateContains(point))
                     {
                        GC.KeepAlive(this);
                        return false;
                     }
                     targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                     GC.KeepAlive(this);
                     return true;
                  }
               }
            }
         }

         foreach (PolygonMesh polygonMesh in this.get_Entities(typeof(PolygonMesh)))
         {
            IfcInformation ifcInformation = polygonMesh.GetIfcInformation();
            if (ifcInformation == null)
            {
               continue;
            }

            Box boundingBox2 = polygonMesh.GetBoundingBox();
            // An IFC beam mesh whose box holds the point marks the target as Beam.
            if (polygonMesh.IsIfcBeam())
            {
               if (boundingBox2.Contains(point))
               {
                  targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                  GC.KeepAlive(this);
                  return true;
               }
            }
            else
            {
               if (ifcInformation.EntityClassIDOfLatestVersion != "IfcWallStandardCase" && ifcInformation.EntityClassIDOfLatestVersion != "IfcWall")
               {
                  continue;
               }

               Box endCourt = boundingBox2;
               Box aFireCompartBox = boundingBox2;
               // For an IFC wall mesh the box depth becomes compartment Depth minus box depth and
               // the centre is raised by the full box depth: a box 200 deep with compartment Depth
               // 500 becomes 300 deep with its centre moved 200 along Z.
               aFireCompartBox.Depth = fireCompartment.Depth - endCourt.Depth;
               Point addPointBH = Point.ZVector * endCourt.Depth;
               aFireCompartBox.Center = endCourt.Center + addPointBH;
               if (aFireCompartBox.Contains(point))
               {
                  targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                  GC.KeepAlive(this);
                  return true;
               }
            }
         }

         foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
         {
            foreach (PolygonMesh polygonMesh in item.Database.get_Entities(typeof(PolygonMesh)))
            {
               IfcInformation ifcInformation2 = polygonMesh.GetIfcInformation();
               if (ifcInformation2 == null)
               {
                  continue;
               }

               // External meshes are tested the same way after their box is moved by the external
               // base point.
               Box boundingBox3 = polygonMesh.GetBoundingBox();
               Point basePoint = polygonMesh.ExternalBasePoint;
               boundingBox3.Move(basePoint);

               if (polygonMesh.IsIfcBeam())
               {
                  if (boundingBox3.Contains(point))
                  {
                     targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                     GC.KeepAlive(this);
                     return true;
                  }
               }
               else
               {
                  if (ifcInformation2.EntityClassIDOfLatestVersion != "IfcWallStandardCase" && ifcInformation2.EntityClassIDOfLatestVersion != "IfcWall")
                  {
                     continue;
                  }

                  Box endCourt = boundingBox3;
                  Box aFireComopartBox = boundingBox3;
                  aFireComopartBox.Depth = fireCompartment.Depth - endCourt.Depth;
                  Point addPointBH = Point.ZVector * endCourt.Depth;
                  aFireComopartBox.Center = endCourt.Center + addPointBH;
                  if (aFireComopartBox.Contains(point))
                  {
                     targetInfo.TargetStructure = FireCompartmentPenetrationItem.TargetStructures.Beam;
                     GC.KeepAlive(this);
                     return true;
                  }
               }
            }
         }
         #endregion
         #endregion
         // False means nothing beam-like holds the point, so the caller sets the wall material
         // instead.
         GC.KeepAlive(this);
         return false;
      }

      #endregion

      /// <summary>
      /// 除外室名リストを返します。
      /// </summary>
      /// <returns>除外室名リスト</returns>
      private List<string> GetExcludeRoomNames()
      {
         // ダンパを作成しない室名リスト
         List<string> excludeRoomNames = new List<string>();
         // The saved count defaults to 0, giving an empty list. With a count of 3, keys ending in
         // RoomName.0, RoomName.1 and RoomName.2 are read; empty names are left out.
         const string Count = "Cmd.Architecture.FireCompartmentExcludeRoomListDialog.Count";
         int num = Application.Settings.GetInt32(Count, 0);
         for (int index = 0; index < num; index++)
         {
            string defaultValue = "";
            const string Item = "Cmd.Architecture.FireCompartmentExcludeRoomListDialog.RoomName.";
            string text = Application.Settings.GetString(Item + index, defaultValue);
            if (!string.IsNullOrEmpty(text))
            {
               excludeRoomNames.Add(text);
            }
         }
         GC.KeepAlive(this);
         return excludeRoomNames;
      }
	}
}
