/*
 * Runs an interactive facility command that picks a route, then two positions on it, and changes
 * the route height between those positions by a relative offset, to an absolute height, or by
 * tilting it. Picking entities moves SelectItem from selectEntity to selectPoint. While the first
 * point is fixed, each mouse move rolls back the previous preview and reruns AdjustEntity with the
 * cursor as the second point. The second pick runs it for real, flushes the edits and recalculates
 * dependent data. The entities field holds the expanded route group; route selection, point
 * snapping and the height dropper all read it, and it is reset to null after each completed
 * adjustment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Switches SelectItem between two selection objects: selectEntity while choosing the route and
    /// selectPoint for the two positions. ObjectStart records whether entities were already
    /// selected when the command began, and that changes how Back, Enter and completion behave.
    /// </summary>
    public class AdjustHeight2Points : FacilityCommand
    {
        /// <summary>
        /// Source of every height parameter AdjustEntity reads: relative or absolute mode, height
        /// and height base, slant, fixed bend angle, sleeve expansion, the base floor and the
        /// dropper state.
        /// </summary>
        private AdjustHeight2PointsPanel panel;
        /// <summary>
        /// Mode panel whose MachineSeparate option is passed to TiltContainer; the same instance is
        /// shown again inside the context panel.
        /// </summary>
        private SelectFacilityModePanel fModepanel;
        private SelectEntity selectEntity;
        /// <summary>
        /// Route group of the current selection, expanded through SingleLine IDs and straight
        /// portions by UpdateSelected. It is null before a route is picked and after each completed
        /// adjustment. AdjustEntity splits it per container, and the dropper refuses to sample any
        /// entity in it.
        /// </summary>
        private ValleLia.Databases.DbEntities entities;
        /// <summary>
        /// Point selection whose item 0 is the fixed first position and item 1 the second position.
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 施設：ルート高さの調整-2点セット
        /// 2点を指定して高さを変更する
        /// </summary>
        public AdjustHeight2Points()
        {
        }

        /// <summary>
        /// コマンド状態の更新
        /// </summary>
        /// <param name="selectEntity">選択された要素の情報</param>
        /// <param name="status">コマンドステータス</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The command is always listed but starts disabled. It is enabled when nothing is
            // selected, because the route is then picked inside the command, or when a selected
            // facility entity is a route that is not a unit chart.
            status.Exists = true;
            status.Enabled = false;
            //何も選択されていないか、ルートの選択のみ抽出する
            if (selectEntity.Count > 0)
            {
                // One qualifying route is enough, so the loop stops at the first match; other
                // selected entities that are not routes do not disable the command.
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity route = selectEntity[i].Entity as FacilityEntity;
                    if (route != null && !route.IsUnitChart() && route.IsRoute())
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="cmd">入力したコマンド名</param>
        /// <param name="args">入力した引数</param>
        /// <param name="selectEntity">選択された要素</param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart is true when entities were selected before the command started. OnEnd
            // then keeps that selection, and both OnBack and the completed adjustment end the
            // command instead of returning to route picking.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;

            this.selectEntity = selectEntity;
            selectEntity.AppendMode = false;//追加選択モード設定
            selectEntity.EnabledSelectRange = false;//範囲選択しない
            selectEntity.EnabledSelectGroup = false;//ルートのみを選択する

            // The panel receives the floor height settings so it can offer base floors; its change
            // event refreshes the preview, and its dropper button toggles height sampling.
            panel = new AdjustHeight2PointsPanel(FloorHeightSetting, Settings);
            panel.Panel_Changed += this.Panel_Changed;
            panel.SpuitButtonClick += this.SpuitButtonClick;

            fModepanel = new SelectFacilityModePanel(true);
            fModepanel.ShowExpandEntity = false;

            AddPanel(panel, 10);
            AddPanel(fModepanel, 10);

            //始点位置の選択
            selectPoint = new SelectPoint();
            // Only top height positions are offered when the two points are picked.
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.Top;//高さ上位置のみ選択する

            GC.KeepAlive(this);
            return true;
        }


        /// <summary>
        /// 開始処理
        /// </summary>
        public override void OnStart()
        {
            // A debug switch makes rubber entities show their own colours during the preview.
            if(ValleLia.Application.get_Debug("ラバー色表示"))
            {
                this.RubberColorInRubberEntities = true;
            }
            this.OperationMessage = "ルートを選択します";

            //要素選択状態
            SelectItem = selectEntity;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public override void OnEnd()
        {
            // Point picks are always discarded; the entity selection is cleared only when the
            // command started without a preselection, so a selection made beforehand survives the
            // command.
            selectPoint.Clear();
            if (!ObjectStart) selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モード変更
        /// </summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>
        /// 入力操作
        /// </summary>
        public override void OnEnter()
        {
            //要素が選択されていない
            SelectEntity SelectEntity = selectEntity;
            // Enter ends the command only while route picking is active and nothing has been
            // picked; at any other stage it does nothing here.
            if (SelectItem == SelectEntity && SelectEntity.Count == 0)
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// 入力操作可否
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            var SelectEntity = selectEntity;
            // Mirrors the test in OnEnter, so Enter is offered exactly when it would end the
            // command.
            bool enabled = SelectItem == SelectEntity && SelectEntity.Count == 0;
            status.Enabled = enabled;

            GC.KeepAlive(this);
        }


        /// <summary>
        /// 戻る処理
        /// </summary>
        public override void OnBack()
        {
            // The preview edits made by OnMovePoint are rolled back before any state change, so
            // Back never leaves a half-applied height behind.
            CancelUpdateEntities();

            if (!ObjectStart)
            {
                //終了点位置選択中は要素を選び直す。
                SelectPoint SelectPoint = selectPoint;
                // While the second position is being picked, Back drops both the points and the
                // route selection and returns to route picking instead of ending the command.
                if (SelectItem == SelectPoint)
                {
                    selectPoint.Clear();
                    selectEntity.Clear();
                    SelectItem = selectEntity;
                    OperationMessage = "ルートを選択します";
                }
                //始点位置選択中・要素未選択のときはコマンドを終了する
                else
                {
                    // FlushCount > 0 means at least one adjustment has been committed, so Back
                    // undoes the last one; only when nothing has been committed does Back end the
                    // command.
                    if (FlushCount > 0)
                    {
                        Undo();
                    }
                    else
                    {
                        CommandEnd();
                    }
                }
            }
            //オブジェクト指定時は予め選択された要素に始点位置又は終点位置のいずれかを指定した状態から
            //高さ調整するルートの位置の指定する状態に戻る
            else
            {
                //始点・終点指定中に、始点に戻って取り消す
                if (FlushCount > 0)
                {
                    // With a preselected route, Back undoes a committed adjustment if there is
                    // one, and otherwise ends the command.
                    Undo();
                }
                //始点指定前に戻る場合はコマンド終了
                else
                {
                    CommandEnd();
                }
            }
        }

        /// <summary>
        /// 戻る可否
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available because every branch of OnBack has an action: reset, undo
            // or end.
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストフォーム表示
        /// </summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel wraps the same panel and mode-panel instances, so settings changed
            // in the context form reach AdjustEntity directly; its dropper button is wired to the
            // same handler.
            AdjustHeight2PointsContextPanel panel = new AdjustHeight2PointsContextPanel(this.panel, this.fModepanel);
            panel.SpuitButtonClick += this.SpuitButtonClick;

            contextForm.Panel = panel;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストフォームのメニューがクリックされた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 要素選択時
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
        {
            // Any facility entity that is not a unit chart can be picked, not only routes;
            // GetAdjustPoint later skips members that are not routes when snapping.
            FacilityEntity fentity = entity as FacilityEntity;
            if (fentity != null && !fentity.IsUnitChart())
            {
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 選択された要素が変更された時
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Runs on every selection change; an empty selection leaves the command in route
            // picking with the previous state untouched.
            if(selectEntity.Count > 0)
            {
                //一つの要素を指示した時、ルートの場合は直線部分を指定したものと見做します
                entities = GetEntities(selectEntity);
                // UpdateSelected recomputes entities itself, so the group assigned above is
                // replaced by the expanded group that also includes the straight portions.
                UpdateSelected();

                OperationMessage = "分割するルート上の位置を指定します。";
                // Handing SelectItem to selectPoint routes mouse input to point picking; from here
                // OnMovePoint and OnSelectChangedPoint drive the command.
                SelectItem = selectPoint;
            }
        }

        /// <summary>
        /// ルート上の位置を選択中の場合
        /// </summary>
        /// <param name="tempItem">選択中の点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The preview runs only between the first and second pick: the first point stays fixed
            // and the cursor stands in as the second point.
            if (selectPoint.Count == 1)
            {
                // Each move first rolls back the previous preview, so heights are always computed
                // from the committed route and offsets never accumulate across mouse moves.
                CancelUpdateEntities();
                if (!AdjustEntity(selectPoint[0], tempItem))
                {
                    // A failed attempt may already have divided the container, so its partial
                    // edits are rolled back again.
                    CancelUpdateEntities();
                }

            }

        }

        /// <summary>
        /// ルート上の位置が選択された場合
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // The last preview is dropped so that the final adjustment starts from the committed
            // state.
            CancelUpdateEntities();

            if (selectPoint.Count == 0)
            {
                OperationMessage = "分割するルート上の位置を指定します。";
            }
            //一つ目の点位置を指定後に二つ目の点位置を指定する
            else if (selectPoint.Count == 1)
            {
                OperationMessage = GetOperationMessage();
            }
            else
            {
                // sel and sel2 refer to the same SelectPoint; index 0 is the first pick and index
                // 1 the second. More than two points are never used.
                SelectPoint sel = selectPoint;
                SelectPoint sel2 = selectPoint;
                if (AdjustEntity(sel[0], sel2[1]))
                {
                    // Only a successful adjustment is committed. Volume data for the group is
                    // recalculated before the flush, and lifting height and static pressure after
                    // it.
                    Calc_UpdateVolumeData(2,entities);
                    FlushUpdateEntities();
                    Calc_UpdateLiftingHeight();
                    Calc_UpdateStaticPressure();
                }
                else
                {
                    CancelUpdateEntities();
                }

                // Whatever the outcome, the command returns to route picking with empty selections
                // and a null group, so the next route starts fresh.
                selectEntity.Clear();
                selectPoint.Clear();
                entities = null;

                OperationMessage = "ルートを選択します";
                SelectItem = selectEntity;

                //コマンドが要素を選択した状態から開始した場合はコマンドを終了する
                if (ObjectStart)
                {
                    // With a preselected route the command performs one adjustment and then ends.
                    CommandEnd();
                }

            }

        }
        #region スポイト動作
        /// <summary>
        /// 要素の高さをスポイトで取得する場合の検証を行います。
        /// （１）要素から取得する
        /// （２）ステータス編集を許可する
        /// （３）選択している要素及びルートのメタルダクト部分から取得しない
        /// </summary>
        /// <param name="key">処理を識別するキー</param>
        /// <param name="entity">対象要素</param>
        /// <returns>trueの場合、対象とした要素から取得します。</returns>
        public override bool OnSpuitingEntityHeight(string key, ValleLia.Databases.DbEntity entity)
        {
            // Only dropper requests started by SpuitButtonClick under this key are handled; any
            // other key yields false. Members of the stored route group are refused so the route
            // cannot sample its own height.
            if (key == "Command.AdjustHeight.SpuitEntityHeight")
            {
                //選択された要素及び同一線上にあるメタルダクトの設備要素は対象にしない
                if (entities != null && entities.Contains(entity.ID))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // The current selection is expanded again because the entities field is null
                // before a route is picked and after a completed adjustment.
                var ents = GetEntities(selectEntity);
                if (ents != null && ents.Contains(entity.ID))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Among the remaining entities, only those whose height is based on a floor level
                // are accepted; OnSpuitedEntityHeight then maps that floor name to the panel's
                // floor number.
                if (entity.EnabledBaseFloor)
                { //床レベルから高さを取得しているかチェック
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// スポイト取得が出来たとき
        /// 取得した値をパネルに設定する。
        /// </summary>
        /// <param name="key">処理を識別するキー</param>
        /// <param name="baseFloorName">要素の基準とした床レベルの名前</param>
        /// <param name="height">合わせる高さ</param>
        public override void OnSpuitedEntityHeight(string key, string baseFloorName, double height)
        {
            if (key == "Command.AdjustHeight.SpuitEntityHeight")
            {
                //要素のレベルに合わせる　床名に対応したインデックスをパネルに設定
                if (FloorHeightSetting.Contains(baseFloorName))
                {
                    var FloorCount = FloorHeightSetting.FloorCount;
                    var OrderIndex = FloorHeightSetting.GetOrderIndex(baseFloorName) + 1;
                    // The panel numbers floors in reverse of the settings order. With FloorCount 5
                    // and GetOrderIndex 0, OrderIndex is 1 and BaseFloorNo is 4; the floor at
                    // order index 4 becomes 0.
                    var BaseFloorNo = FloorCount - OrderIndex;
                    panel.BaseFloorNo = BaseFloorNo;
                }
                // The height is applied even when the floor name is not in the settings; in that
                // case the panel keeps its previous base floor.
                panel.HeightValue = height;
                // Sampling is one-shot: the panel's dropper state is switched off after each
                // result.
                panel.SetSpuitEntityHight(false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// スポイト操作が失敗したとき
        /// </summary>
        /// <param name="key">処理を識別するキー</param>
        public override void OnCancelSpuitEntityHeight(string key)
        {
            // A cancelled pick only resets the panel's dropper state; the height values stay as
            // they were.
            panel.SetSpuitEntityHight(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 高さ調整値が変更された場合
        /// </summary>
        /// <param name="sender">イベントの送り主</param>
        /// <param name="e">イベント</param>
        public void Panel_Changed(object sender, EventArgs e)
        {
            SelectPoint SelectPoint = selectPoint;
            if (SelectPoint != null)
            {
                SelectPoint sel = SelectPoint;
                // The preview is refreshed only while point picking is active with the first point
                // fixed. The prompt is rebuilt because it depends on the slant setting, and
                // RepeatTemp is invoked after it.
                if (SelectItem == sel && sel.Count == 1)
                {
                    OperationMessage = GetOperationMessage();
                    RepeatTemp();
                }
            }
            // Any panel change cancels a dropper pick that is in progress.
            CancelSpuit();
        }

        /// <summary>
        /// 現在の高さに合わせるボタンが押下されたとき
        /// </summary>
        /// <param name="sender">送り主</param>
        /// <param name="e">イベント</param>
        public void SpuitButtonClick(object sender, EventArgs e)
        {
            // Works as a toggle. The first click starts sampling under the key checked by the
            // dropper callbacks; a second click only switches the panel state off, without calling
            // CancelSpuit.
            if (!panel.IsSpuitEntityHeight)
            {
                StartSpuitEntityHeight("Command.AdjustHeight.SpuitEntityHeight",
                                        "高さを取得する要素を選択します。",
                                        "Dropper");
                panel.SetSpuitEntityHight(true);
            }
            else
            {
                panel.SetSpuitEntityHight(false);
            }
            GC.KeepAlive(this);
        }
        #endregion
        /// <summary>
        /// ルート全体の余長を含めた要素郡を取得する
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private ValleLia.Databases.DbEntities GetEntities(ValleLia.Databases.DbEntity entity, uint id)
        {
            // Returns null for a null entity or a zero viewport ID; otherwise it returns a new
            // collection, which may be empty.
            if (entity != null && id != 0)
            {
                ValleLia.Databases.DbEntities ents = new ValleLia.Databases.DbEntities();
                // This is an exact type test. Only SingleLine itself, not derived types, is
                // expanded to its related IDs for the given viewport; any other entity stands for
                // itself.
                if (entity.GetType() == typeof(SingleLine))
                {
                    var ids = ((SingleLine)entity).GetSingleLineIDs(id);
                    if (ids != null)
                    {
                        foreach (var item in ids)
                        {
                            // Duplicate IDs are skipped, and IDs that FindEntity cannot resolve
                            // are dropped.
                            if (!ents.Contains(item))
                            {
                                var ent = FindEntity(item);
                                if (ent != null)
                                {
                                    ents.Add(ent);
                                }
                            }
                        }
                    }
                }
                else
                {
                    ents.Add(entity);
                }
                GC.KeepAlive(this);
                return ents;
            }
            return null;
        }

        /// <summary>
        /// ルート全体の余長を含めた要素郡を取得する
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        private ValleLia.Databases.DbEntities GetEntities(SelectEntity selectEntity)
        {
            // Unlike the overload above, this never returns null: an empty selection yields an
            // empty collection. Each SingleLine is expanded with the viewport it was picked in.
            var result = new ValleLia.Databases.DbEntities();
            foreach (SelectedEntity item in selectEntity.Items)
            {
                var entity = item.Entity;
                if (entity.GetType() == typeof(SingleLine))
                {
                    var ids = ((SingleLine)entity).GetSingleLineIDs(item.Viewport.ID);
                    if (ids != null)
                    {
                        foreach (var id in ids)
                        {
                            if (!result.Contains(id))
                            {
                                var ent = FindEntity(id);
                                if (ent != null)
                                {
                                    result.Add(ent);
                                }
                            }
                        }
                    }
                }
                else
                {
                    result.Add(item.Entity);
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定した位置に高さを設定する
        /// </summary>
        /// <param name="selectedPoint">始点位置(すでに最近接点を計算してる場合は最近接点を入れる)</param>
        /// <param name="tempItem">終点位置(すでに最近接点を計算してる場合は最近接点を入れる)</param>
        /// <returns></returns>
        private bool AdjustEntity(SelectedPoint selectedPoint, SelectedPoint tempItem)
        {
            //分割後の始点側・終点側の要素
            ValleLia.Databases.DbEntity newRouteEntity1 = null;
            // DivideContainer updates these by ref. They become the route entities at the two
            // split positions and the container nodes created there, and those nodes bound the
            // stretch that moves.
            ValleLia.Databases.DbEntity newRouteEntity2 = null;
            //分割位置のノード
            ContainerNode newerRoute1 = null;
            ContainerNode newerRoute2 = null;

            // Returns false without touching anything when either point or the second point's
            // viewport is missing; a missing first-point viewport makes GetAdjustPoint fail
            // instead.
            if (selectedPoint != null && tempItem != null && tempItem.Viewport != null)
            {
                //指定した位置を通過する要素をリストアップ
                ValleLia.Math.Point selectpoint = new ValleLia.Math.Point();
                ValleLia.Math.Point updatePoint = new ValleLia.Math.Point();

                //関連するルート上の要素
                ValleLia.Databases.DbEntities relateEntities = null;

                //添線を配置しているルートリストアップ
                List<ValleLia.Databases.DbEntity> routes = null;

                CommandCommon.FindSleeveInfos sleeveInfos = null;

                // With sleeve expansion on, every entity implementing IMoveSleeveWithRoute is
                // collected once up front, so the sleeves of the moved stretch can be found per
                // container and moved after the loop.
                if (panel.IsSleeveExpand)
                {
                    //添線を配置しているルートをリストアップ
                    sleeveInfos = new CommandCommon.FindSleeveInfos();
                    routes = new List<ValleLia.Databases.DbEntity>();
                    foreach (ValleLia.Databases.DbEntity entity in FindEntities())
                    {
                        if (entity is IMoveSleeveWithRoute)
                        {
                            routes.Add(entity);
                        }
                    }
                }
                string key;
                // The five automatic flange settings are read with their defaults so they can be
                // written back after DivideContainer, which runs with all of them switched off.
                bool defAutoEditFlenge = DrawingSettings.GetBoolean(key = "StaticSettings.Facility.AutomaticEditFlange", false);
                bool defAutoBusduct = DrawingSettings.GetBoolean(key = "StaticSettings.Facility.AutomaticEditBusDuctFlange", true);
                bool defAutoElrack = DrawingSettings.GetBoolean(key = "StaticSettings.Facility.AutomaticEditElRackFlange", true);
                bool defAutoElDuct = DrawingSettings.GetBoolean(key = "StaticSettings.Facility.AutomaticEditElDuctFlange", true);
                bool defAutoRaceway = DrawingSettings.GetBoolean(key = "StaticSettings.Facility.AutomaticEditElRacewayFlange", true);
                // The group is split per container ID, and each container is divided and moved
                // independently with its own subset of entities.
                var dicEntities = Container.GetContainerEntities(entities);
                //ルート更新
                foreach (uint key4 in dicEntities.Keys)
                {
                    Container container = FindEntity(key4) as Container;
                    if (container != null)
                    {
                        ValleLia.Databases.DbEntities ents = dicEntities[key4];
                        // Both points are resolved on this container's subset only; if either pick
                        // lies on no route of the subset, the container is skipped.
                        selectpoint = new ValleLia.Math.Point();
                        FacilityEntity route = null;
                        //一つ目の点位置を取得
                        if (GetAdjustPoint(selectedPoint, ents, ref route, ref selectpoint))
                        {
                            updatePoint = new ValleLia.Math.Point();
                            FacilityEntity route2 = null;
                            if (GetAdjustPoint(tempItem, ents, ref route2, ref updatePoint))
                            {
                                //２つの点位置が同じ（マウスで動かしてない）ときは高さは調整しない
                                if (!selectpoint.IsNearXY(updatePoint))
                                {
                                    //高さ設定方法
                                    double z;
                                    // floorName stays empty in relative mode, and the SetFloor
                                    // overloads return early on an empty name, so relative moves
                                    // keep the existing floor names.
                                    string floorName = "";
                                    if (panel.RelativeMode)
                                    {
                                        //相対的で指定する
                                        //移動量の設定
                                        z = panel.RelativeHeight;
                                    }
                                    else
                                    {
                                        //通り芯の高さを基準に移動量の設定
                                        ///選択始点の高さと、変更後状態の始点の高さを相対移動で高さを加減する
                                        double d1 = updatePoint.Z;//２点目として指定した高さ
                                        double tenkadalist = panel.Height - d1;//調整した高さの通り芯高さ用調整値
                                        // In absolute mode the terms cancel: adjustment = d1 -
                                        // selectpoint.Z + (Height - d1) = Height - selectpoint.Z.
                                        // For example, Height 3000, first Z 2500 and second Z 2700
                                        // give tenkadalist 300 and adjustment 500.
                                        double adjustment = d1 - selectpoint.Z + tenkadalist;//調整用移動距離
                                        // GetAdjustPoint returns true only with a route set, so
                                        // route2 is non-null here and the route's height base for
                                        // panel.HeightBase is always added.
                                        if (route2 != null)
                                        {
                                            adjustment = GetRouteHeightBase(route2, panel.HeightBase) + adjustment;
                                        }
                                        // z is the offset for the relative move and the rise used
                                        // for the slant grade; the absolute flat move below reads
                                        // panel.Height directly.
                                        z = adjustment;
                                        floorName = panel.BaseFloorName;
                                    }

                                    //要素の追加などは行わない
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditFlange", false);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditBusDuctFlange", false);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditElRackFlange", false);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditElDuctFlange", false);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditElRacewayFlange", false);
                                    newRouteEntity1 = route;//選択始点の要素
                                    newRouteEntity2 = route2;//選択終点の要素
                                    newerRoute1 = null;
                                    newerRoute2 = null;
                                    // Divides the container at the two positions, passing the
                                    // picked routes in and receiving the split entities and
                                    // boundary nodes back through the ref arguments.
                                    container.DivideContainer(ents, selectpoint, updatePoint, ref newRouteEntity1, ref newRouteEntity2, ref newerRoute1, ref newerRoute2);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditFlange", defAutoEditFlenge);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditBusDuctFlange", defAutoBusduct);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditElRackFlange", defAutoElrack);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditElDuctFlange", defAutoElDuct);
                                    DrawingSettings.set_Boolean(key = "StaticSettings.Facility.AutomaticEditElRacewayFlange", defAutoRaceway);

                                    // Without both split entities the adjustment fails; the caller
                                    // then rolls back whatever the split already changed.
                                    if (newRouteEntity1 == null || newRouteEntity2 == null)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    var fRoute1 = (FacilityEntity)newRouteEntity1;
                                    var fRoute2 = (FacilityEntity)newRouteEntity2;
                                    // The nodes between the two split nodes form the stretch to
                                    // move; an empty result fails the adjustment.
                                    var nodes = newerRoute1.GetBetweenNodes(Database, newerRoute2);
                                    if (nodes == null || nodes.Count == 0)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }

                                    //ルート全体を移動する
                                    double slantGrade = 0;
                                    // Slanting requires a nonzero grade and is refused when any
                                    // node of the stretch has a module around it. These checks run
                                    // before the boundary nodes are removed, so the boundary nodes
                                    // are included.
                                    if (panel.IsSlanted)
                                    {
                                        slantGrade = GetSlantGrade(nodes, z);

                                        if (ValleLia.Math.Calc.IsNearZero(slantGrade))
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                        //選択されたルート郡に近接しているモジュールが存在した場合は移動しない
                                        foreach (ContainerNode node in nodes)
                                        {
                                            if (container.IsModuleAroundEntity(node.ID))
                                            {
                                                GC.KeepAlive(this);
                                                return false;
                                            }
                                        }
                                    }

                                    //分割位置のノードは移動しない
                                    nodes.Remove(newerRoute1);
                                    nodes.Remove(newerRoute2);

                                    relateEntities = new ValleLia.Databases.DbEntities();
                                    container.GetNodesEntities(nodes, ref relateEntities);

                                    //添線の配置要素の移動
                                    if(sleeveInfos != null)
                                    {
                                        // Sleeves on the entities about to move are recorded now,
                                        // before any move, and are moved once after the container
                                        // loop.
                                        FindSleeveEntitiesByRoutes(routes, relateEntities, false, sleeveInfos);
                                    }

                                    if (panel.IsSlanted)
                                    {
                                        //傾ける
                                        container.TiltContainer(relateEntities, slantGrade, selectpoint, null, fModepanel.MachineSeparate, true);

                                        //指示終点が指示始点を含むルートに存在しているかで階床を設定する
                                        bool routeInclude = CheckRouteInclude(fRoute2, selectpoint, updatePoint);
                                        SetFloor(relateEntities, routeInclude, container, floorName);
                                    }
                                    else
                                    {
                                        //相対移動
                                        double angle = 0;
                                        // The bend angle is passed only when the panel fixes it;
                                        // otherwise it is 0.
                                        if (panel.IsFixedBendAngle)
                                        {
                                            angle = panel.BendAngle;
                                        }

                                        // The moved set is replaced by the result of
                                        // FindModuleEntities before either kind of move.
                                        relateEntities = base.FindModuleEntities(relateEntities);
                                        if (panel.RelativeMode)
                                        {
                                            ValleLia.Entities.MoveArg zMoveArg = new ValleLia.Entities.MoveArg();

                                            // Only Z changes. Each entity implementing IMove is
                                            // moved by (0, 0, z) directly, and then the container
                                            // is moved with the same vector under this command's
                                            // name.
                                            ValleLia.Math.Point point = new ValleLia.Math.Point(0.0, 0.0, z);

                                            zMoveArg.MoveVector = point;

                                            foreach (ValleLia.Databases.DbEntity entity in relateEntities.Values)
                                            {
                                                ValleLia.Entities.IMove imove = entity as ValleLia.Entities.IMove;
                                                if (imove != null)
                                                {
                                                    imove.Move(zMoveArg);//要素を移動する
                                                }
                                            }
                                            container.CommandName = "Cmd.Facility.AdjustHeight";
                                            container.MoveContainer(relateEntities, zMoveArg.MoveVector, null, false, false, false, false, angle, false, false, false, false);
                                        }
                                        else
                                        {
                                            //絶対指定で上位置・下位置で指定した高さに合わせる
                                            container.FlatHeight(relateEntities, panel.HeightBase, panel.Height, false, false, angle, false);
                                            //絶対値を設定した時もこっち
                                            SetFloor(relateEntities, container, panel.Height, floorName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if(sleeveInfos != null)
                {
                    //添線の配置要素の移動
                    var moveVector = ValleLia.Math.Point.ZVector;
                    // Sleeves recorded for all containers are moved once, with Point.ZVector as
                    // the move vector.
                    MoveSleeveEntitiesByRoutes(sleeveInfos, moveVector);
                }
                GC.KeepAlive(this);
                // True is returned even when no container was processed or when the two points
                // coincided in XY; OnSelectChangedPoint then flushes and recalculates anyway.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定始終点前後のルートを発見して階床指定を適用
        /// </summary>
        /// <param name="ents">変更要素</param>
        /// <param name="container">コンテナ</param>
        /// <param name="height">傾斜を含めたZ値</param>
        /// <param name="floorName">床名</param>
        private void SetFloor(ValleLia.Databases.DbEntities ents, Container container, double height, string floorName)
        {
            // Does nothing without a container, without entities or with an empty floor name. Only
            // the entities of nodes that GetChangeFloorNodes reports for the given height receive
            // the new name.
            if (container != null)
            {
                if (ents == null || ents.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (string.IsNullOrEmpty(floorName))
                {
                    GC.KeepAlive(this);
                    return;
                }
                List<ContainerNode> changeFloorNode = container.GetChangeFloorNodes(ents, height);
                //床指定の変更があれば、床名を変更する
                if (changeFloorNode != null && changeFloorNode.Count > 0)
                {
                    ValleLia.Databases.DbEntities newEntities = null;
                    container.GetNodesEntities(changeFloorNode, ref newEntities);
                    SetFloor(newEntities, floorName);
                }
            }
        }

        /// <summary>
        /// ルートの要素の床名を指定した場所に設定する
        /// </summary>
        /// <param name="ents"></param>
        /// <param name="floorName"></param>
        private void SetFloor(ValleLia.Databases.DbEntities ents, string floorName)
        {
            // Only facility entities with IsStatusEnable set are renamed; null or empty input
            // changes nothing.
            if (ents != null && ents.Count > 0)
            {
                foreach (ValleLia.Databases.DbEntity entity in ents.Values)
                {
                    FacilityEntity fentity = entity as FacilityEntity;
                    if (fentity != null && fentity.IsStatusEnable)
                    {
                        fentity.BaseFloorName = floorName;
                    }
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Gives the floor name to the run reached from node on one side. The lower flag selects
        /// the lower side, otherwise the upper side, and junctions are followed, including movable
        /// ones. An empty name or a null node changes nothing.
        /// </summary>
        private void SetFloor(ContainerNode node, bool lower, Container container, string floorName)
        {
            if (container != null)
            {
                if(string.IsNullOrEmpty(floorName))
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (node != null)
                {
                    GetRouteArg zArg = new GetRouteArg();
                    zArg.LowerFlag = lower;
                    zArg.UpperFlag = !lower;
                    zArg.JunctionFlag = true;
                    zArg.AcrossMovableJunction = true;
                    var nodes = container.GetNodesWithParameter(zArg, node);
                    if (nodes != null && nodes.Count > 0)
                    {
                        // Bend nodes of the node's entity are added when missing, so bends beside
                        // the run receive the same floor name.
                        var bends = container.GetBendRouteNodes(FindEntity(node.ID));
                        if (bends != null && bends.Count > 0)
                        {
                            foreach (var item in bends)
                            {
                                if (!nodes.Contains(item))
                                {
                                    nodes.Add(item);
                                }
                            }
                        }
                        ValleLia.Databases.DbEntities ents = container.GetNodesEntities(nodes);
                        SetFloor(ents, floorName);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 余長を含めた要素郡の床名を指定した場所に設定する
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="lower"></param>
        /// <param name="container"></param>
        /// <param name="floorName"></param>
        private void SetFloor(ValleLia.Databases.DbEntities entities, bool lower, Container container, string floorName)
        {
            // For each entity's container node, steps to a neighbouring branch and the straight
            // run beyond it, then hands the resulting node to the node overload above. Entities
            // without a node are skipped.
            if (container != null)
            {
                if (entities == null || entities.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                foreach (var item in entities.Values)
                {
                    ContainerNode node = container.Nodes.Find(item.ID);
                    if (node != null)
                    {
                        ///選択された要素のノードから、
                        ///指定した側の分岐線を取得する
                        ContainerNode branch = null;
                        // On the lower side the parent is used, or branch 0 for a node without a
                        // parent. On the upper side branch 0 is used when a parent exists,
                        // otherwise branch 1. So a root node uses branch 0 below and branch 1
                        // above.
                        if (lower)
                        {
                            if (node.Parent != null)
                            {
                                branch = node.Parent;
                            }
                            else
                            {
                                branch = node.get_Branch(0);
                            }
                        }
                        else
                        {
                            if (node.Parent != null)
                            {
                                branch = node.get_Branch(0);
                            }
                            else
                            {
                                branch = node.get_Branch(1);
                            }
                        }
                        if (branch != null)
                        {
                            //分岐線から指示した位置に存在する実体配管ルートのノードを取得する
                            var straightNodes = branch.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(node);
                            if (straightNodes != null && straightNodes.Count > 0)
                            {
                                // Scanning from the end takes the last route node in the list; if
                                // none is a route, the scan finishes with node set to the first
                                // entry.
                                for (int i = straightNodes.Count - 1; i >= 0; --i)
                                {
                                    if (straightNodes[i].Movement.IsRoute())
                                    {
                                        node = straightNodes[i];
                                        break;
                                    }
                                    else
                                    {
                                        node = straightNodes[i];
                                    }
                                }
                            }
                            else
                            {
                                // With no straight nodes, the branch itself becomes the starting
                                // node.
                                node = branch;
                            }
                        }
                        // Also runs when no branch was found, in which case it starts from the
                        // entity's own node.
                        SetFloor(node, lower, container, floorName);
                    }
                }
            }
        }

        /// <summary>
        /// 選択された要素を更新する
        /// </summary>
        private void UpdateSelected()
        {
            //選択要素の変更
            entities = GetEntities(selectEntity);

            //ハイライト表示する選択された要素
            ValleLia.Databases.DbEntities entities2 = new ValleLia.Databases.DbEntities();
            // Relies on at least one selected item, since every straight portion is taken in the
            // viewport of selectEntity[0]; OnSelectChangedEntity calls this only with a non-empty
            // selection.
            foreach (ValleLia.Databases.DbEntity entity in entities.Values)
            {
                FacilityEntity fentity = entity as FacilityEntity;
                if (fentity != null)
                {
                    entities2.Add(fentity.GetRouteStraight(selectEntity[0].Viewport, true));
                }
            }
            foreach (ValleLia.Databases.DbEntity entity in entities2.Values)
            {
                uint viewportID = selectEntity[0].Viewport.ID;
                //上で取り出した直線部分から、元の要素郡（余長含めて）を取得する
                entities.Add( GetEntities(entity, viewportID) );
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 始点の位置となるルート上の位置を取得
        /// </summary>
        /// <param name="p1">始点の位置</param>
        /// <param name="dicEntities"></param>
        /// <param name="adjustEntity">始点のルート</param>
        /// <param name="point">始点の位置</param>
        /// <returns></returns>
        private bool GetAdjustPoint(SelectedPoint p1, ValleLia.Databases.DbEntities dicEntities, ref FacilityEntity adjustEntity, ref ValleLia.Math.Point point)
        {
            // Requires the pick, its viewport and a non-empty group. Otherwise it returns false
            // and leaves adjustEntity and point unchanged.
            if (p1 != null && p1.Viewport != null && dicEntities != null && dicEntities.Count > 0)
            {
                //指定位置を通常座標に変換
                ValleLia.Math.Point pp1 = p1.Viewport.PointToPaper(p1.Point);
                // first marks that no candidate has been accepted yet, and d holds the paper XY
                // distance of the best candidate so far.
                bool first = true;
                //距離
                double d = 0.0;
                // Resetting adjustEntity means a false result later is signalled by it staying
                // null.
                adjustEntity = null;

                //要素データ取得
                foreach (ValleLia.Databases.DbEntity entity in dicEntities.Values)
                {
                    FacilityEntity route = entity as FacilityEntity;

                    //ルートの場合
                    if (route != null && route.IsRoute())
                    {
                        //線要素
                        ContainerNode node = route.GetContainerNode();
                        if (node != null)
                        {
                            //候補値用
                            ValleLia.Math.Line line2;
                            double t;
                            ValleLia.Math.Point v;
                            ValleLia.Math.Point e;
                            //始点、終点の整理
                            var line = node.Movement.GetLine();
                            ValleLia.Math.Point ps1 = p1.Viewport.PointToPaper(line.E);
                            ValleLia.Math.Point ps2 = p1.Viewport.PointToPaper(line.S);
                            // line2 is the route line in paper coordinates, running from start to
                            // end, so a ratio measured on it can be applied to the model line
                            // below.
                            line2 = new ValleLia.Math.Line(ps2, ps1);

                            //点が始点に近接しているか
                            if (line2.S.IsNearXY(pp1))
                            {
                                // Picks within XY tolerance of either end snap to t 0 or 1. Other
                                // picks use the XY projection ratio, and a ratio outside 0..1
                                // means the pick is beyond this line, which is then skipped.
                                t = 0;
                            }
                            //点が終点に近接しているか
                            else if (line2.E.IsNearXY(pp1))
                            {
                                t = 1;
                            }
                            //始点終点に近接していない
                            else
                            {
                                //始点、終点の割合を取得
                                t = line2.GetProjectInterpolaterXY(pp1);
                                if (t < 0 || t > 1) continue;
                            }
                            //割合で伸ばした線で伸ばした距離
                            v = (line.E - line.S) * t;
                            //指定位置の補正
                            e = line.S + v;
                            // The model point keeps the line's Z at that ratio: for a line from
                            // (0,0,2000) to (1000,0,3000) and t 0.25, e is (250,0,2250). Its paper
                            // image p2 is compared with the pick.
                            ValleLia.Math.Point p2 = p1.Viewport.PointToPaper(e);

                            //指定位置から最近接の近さを比べる
                            if (first)
                            {
                                point = e;
                                d = p2.DistanceXY(pp1);
                                first = false;
                                adjustEntity = route;
                            }
                            //距離がより近い場合または要素が一つの場合
                            else if (pp1.DistanceXY(p2) < d || entities.Count == 1)
                            {
                                // The nearest candidate wins. In addition, while the entities
                                // field holds exactly one entity, each later candidate replaces
                                // the previous one regardless of distance.
                                point = e;
                                d = p2.DistanceXY(pp1);
                                adjustEntity = route;
                            }
                        }
                    }
                }
                //候補地に該当する候補がない
                if (adjustEntity != null)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 指示終点が指示始点を含むルートに存在しているかチェックする。
        /// </summary>
        /// <param name="route">指示始点を含む要素</param>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns></returns>
        private bool CheckRouteInclude(FacilityEntity route, ValleLia.Math.Point s, ValleLia.Math.Point e)
        {
            if(route == null)
            {
                return false;
            }
            // Uses the route's ContainerNode property; a null route or a null node gives false.
            ContainerNode node = route.ContainerNode;
            if (node == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            var line = node.Movement.GetLine();
            // Both points are projected onto the model line as ratios, without the XY restriction
            // used in GetAdjustPoint, and then ordered so that sv is not greater than ev.
            double sv = line.GetProjectInterpolater(s);
            double ev = line.GetProjectInterpolater(e);

            if (sv > ev)
            {
                var tmp = sv;
                sv = ev;
                ev = tmp;
            }

            // True only when the points reach both ends within 0.001. For example, sv -0.2 and ev
            // 1.3 give true, while sv 0.1 and ev 0.9 give false.
            if (sv <= 0.001 && ev >= 0.999)
            {
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;


        }

        /// <summary>
        /// 高さ方向に傾斜を得る
        /// </summary>
        /// <param name="nodes">始終点間の配置要素</param>
        /// <param name="heightDiff">高さの差分（高さ変更時は調整後の高さ）</param>
        /// <returns></returns>
        private double GetSlantGrade(List<ContainerNode> nodes, double heightDiff)
        {
            // Needs at least three nodes and a nonzero height difference. Otherwise, or when any
            // node is a junction, the grade is 0, which AdjustEntity treats as a failure.
            if (nodes.Count >= 3 && !ValleLia.Math.Calc.IsNearZero(heightDiff))
            {
                double sum = 0;
                double length = 0;

                for (int i = 0; i < nodes.Count; i++)
                {
                    ContainerNode node = nodes[i];
                    if (node.IsJunction()) return default;

                    if (node.IsRoute())
                    {
                        ValleLia.Math.Line line = node.Movement.GetLine();
                        // Only route nodes add length, and only their XY length, so the grade is
                        // rise over horizontal run.
                        length = (line.LengthXY()) + length;
                    }
                }

                //この値が傾きの値に当たる
                sum = (heightDiff / length);
                //終点が上の想定なので、始点のほうが上だったら、傾きの値を逆にする。
                if (!nodes[0].IsBranchSide(nodes[1]))
                {
                    // For example, a rise of 100 over route lengths 2000 and 3000 gives 0.02. The
                    // grade is negated when nodes[1] is not on the branch side of nodes[0], so the
                    // sign follows the direction from the first node.
                    sum = -sum;
                }
                GC.KeepAlive(this);
                return sum;
            }
            GC.KeepAlive(this);
            return 0;
        }

        private string GetOperationMessage()
        {
            // The prompt for the second point depends on the slant setting; Panel_Changed calls
            // this again so that toggling slant updates the message during picking.
            if (panel.IsSlanted)
            {
                GC.KeepAlive(this);
                return "高さを変更するルート上の位置を指定します。";
            }
            else
            {
                GC.KeepAlive(this);
                return "高さ変更を終了するルート上の位置を指定します。";
            }
        }
    }
}
