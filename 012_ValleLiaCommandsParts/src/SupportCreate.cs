/*
 * Runs the interactive command that places supports on selected pipe, duct and electrical routes.
 * Route picks go to selectEntity, where OnSelectingEntity filters them and OnSelectChangedEntity
 * expands them into RouteDic and selectedEntities. OnEnter then switches to point picking in
 * selectPoint, where the type panel chooses Single (one support per click), System (start and end
 * points with supports between) or Range (two rectangle corners). OnMovePoint previews with the
 * same creation methods and cancels the preview on the next move, while OnSelectChangedPoint
 * places for real and flushes or cancels the pending entities. Every creation call uses
 * rotateMatrix.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Primitives = ValleLia.Primitives;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

//支持配置

namespace ValleLia.Commands.Parts
{
    public partial class SupportCreate : SupportCommonCommand
    {
        /// <summary>
        /// Keyed by the ID of each route the user picked; each value is the full set returned by
        /// GetExpandRoute, including routes not drawn in the view. The joint-aware
        /// CreateSupportSystem searches these sets for one that holds both its start and end
        /// routes.
        /// </summary>
        private Dictionary<uint, DbEntities> selectedEntities;

        //配置コンテキスト回転用の行列
        private Matrix rotateMatrix;

        /// <summary>
        /// CreateType chooses the Single, System or Range branch in every point callback.
        /// RecreateStandardSupport and RecreateAntiseismicSupport decide which existing supports a
        /// System placement deletes first.
        /// </summary>
        private SupportCreateTypePanel supportCreateTypePanel;              //支持作図種別
        /// <summary>
        /// UpdateParameters is called before each selection and preview step so Arg holds the
        /// chosen parts. UseInsulationThicknessChecked feeds GetInsulationMode.
        /// </summary>
        private SupportCreatePartsPanel supportCreatePartsPanel;            //部材パネル
        /// <summary>
        /// Its UBoltChecked, InsertChecked and Reselection flags decide what each creation path
        /// adds after the supports are placed.
        /// </summary>
        private SupportCommonModePanel2 supportCommonModePanel;             //作図モードパネル
        /// <summary>
        /// Set to null each time the context form opens and created again only during point
        /// picking. The rotate handlers read it, and they are attached only when it exists.
        /// </summary>
        private SpotPartsRotateControlPlane contextControlRotate;           //配置部材の回転コンテキスト

        //コマンド選択関連
        private SelectEntity selectEntity;
        /// <summary>
        /// Each pick is resolved to a route by GetEntityBySelectedPoint. System and Range read the
        /// first pick back as selectPoint[0] until the second pick arrives.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Copy of the last cursor position from OnMovePoint, or null after a pick, a leave or a
        /// stage reset. ResetContextRotateSetMatrix uses its viewport axes when it is set.
        /// </summary>
        private SelectedPoint cmdSelectedPoint;

        /// <summary>
        /// Used both by the layer panel added in OnInitialize and by the initial layer applied in
        /// OnStart.
        /// </summary>
        private const string LayerInitialKey = @"機器器具\支持の配置\支持金物";

        /// <summary>
        /// All setup happens in OnInitialize, not here.
        /// </summary>
        public SupportCreate()
        {

        }

        /// <summary>
        /// Builds both selectors and all panels before the command starts. Later callbacks compare
        /// base.SelectItem against these selector instances, so the selectors must exist before the
        /// stages switch. Returns true so the command runs.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Clears the selection passed in by the caller. This command keeps its own
            // selectEntity field from here on.
            selectEntity.Clear();

            //回転行列の初期化
            Matrix s = Matrix.Identity;
            this.rotateMatrix = s;

            //桿選択初期化
            this.selectEntity = new SelectEntity();
            // The NoCreate and NoAttachRoute flags restrict route picking. Turning off
            // EnabledSelectModule keeps module picks out of the route list.
            this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.NoCreate | SelectEntity.SelectModeFlags.NoAttachRoute;
            this.selectEntity.EnabledSelectModule = false;

            //点選択初期化
            selectPoint = new SelectPoint();
            // Point picks are checked against layer and base floor and are taken on the current
            // plane and floor.
            selectPoint.CheckLayerAndBaseFloor = true;
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.UseCurrentPlane | SelectPoint.SelectModeFlags.UseCurrentFloor;
            //初期設定角度の取得
            string key = @"Cmd.Parts.SupportCreate";
            string parameterSubKey = @"45";
            // Stores the point panel settings under this command key with sub key 45. The flags
            // and the two 10 values are passed unchanged.
            selectPoint.Panel.SetParameterKey(key, true, true, 10, 10, parameterSubKey);

            //配置コマンドのイニシャライゼーション
            base.OnInitialize(cmd, args, selectEntity);

            //レイヤパネル
            AddLayerPanel(LayerPanelValueType.Standard, LayerInitialKey, 1);

            //設計条件パネル
            AddDesignPanel(DesignPanelValueType.AutoDisplaySetPipeFluidKind, true, true, true, true, false);

            //支持作図種別パネル
            Arg.AcquireParameters();
            supportCreateTypePanel = new SupportCreateTypePanel();
            supportCreateTypePanel.SetPanelDesign(Arg);
            // A change of creation type resets the picked points through
            // SupportCreateTypePanelChangedEvent.
            supportCreateTypePanel.SupportCreateTypePanelChanged += SupportCreateTypePanelChangedEvent;
            AddPanel(supportCreateTypePanel, 20);

            //支持作図の制限部材パネル
            supportCreatePartsPanel = new SupportCreatePartsPanel(Arg);
            // This button opens the same parts dialog as the parts change entry in the context
            // menu.
            supportCreatePartsPanel.SupportCreatePartsPanelPartsSelectFlatButtonClick += SupportCreatePartsPanelPartsSelectFlatButtonClickEvent;
            AddPanel(supportCreatePartsPanel, 20);

            //作図モードパネル
            supportCommonModePanel = new SupportCommonModePanel2(args[0]);
            AddPanel(supportCommonModePanel, 20);
            // A mode change only redraws the preview through RepeatTemp.
            supportCommonModePanel.ParamChanged += SupportCommonModePanelModeChanged;

            // Created here and emptied again on every route selection change.
            selectedEntities = new Dictionary<uint, DbEntities>();

            // Sets the rotation to identity again after the panels are added, so each run starts
            // unrotated.
            Matrix m = Matrix.Identity;
            this.rotateMatrix = m;

            // Keeps this instance reachable up to this point. The same call appears before many
            // returns in this file.
            System.GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            // Applies the layer stored under LayerInitialKey before the frame sticker is
            // initialized.
            base.SetLayerInitial(LayerInitialKey);

            //配置コマンド開始時に配置するステッカーがある場合は初期化する
            InitializeFrameSticker();

            //桿選択から始める
            base.SelectItem = selectEntity;

            //操作メッセージ
            SetOperationMessage();
        }

        /// <summary>
        /// Clears the route highlights and both selectors, then writes the panel values back into
        /// Arg before the base cleanup runs.
        /// </summary>
        public override void OnEnd()
        {
            //標準オーバーライドに加え、見えている桿の表示を消す
            base.ClearDummySelectEntity();

            selectEntity.Clear();
            selectPoint.Clear();

            // Saves the Arg values so the next run starts with the same parts and settings.
            Arg.UpdateParameters();

            //標準オーバーライドする
            base.OnEnd();
        }

        /// <summary>
        /// Enter toggles between the two stages. From route picking it moves to point picking, or
        /// ends the command when no route was accepted. From point picking it discards all route
        /// data, previews and pending entities and returns to route picking.
        /// </summary>
        public override void OnEnter()
        {
            if (base.SelectItem == selectEntity)
            {
                //桿選択から点
                if (this.RouteDic.Count == 0)
                {
                    // RouteDic is filled only by OnSelectChangedEntity, so an empty map means no
                    // usable route was picked.
                    base.CommandEnd();
                }
                else
                {
                    base.SelectItem = selectPoint;
                }
            }
            else if (base.SelectItem == selectPoint)
            {
                cmdSelectedPoint = null;

                //点選択から桿
                selectEntity.Clear();
                selectPoint.Clear();

                // Resets the base point so route picking does not start from a reference point
                // left by earlier placements.
                selectPoint.SetBasePoint();

                //表示していた桿情報を消す
                this.RouteDic.Clear();
                this.ClearDummySelectEntity();
                this.ClearRubberItem();
                // Cancels pending preview entities and clears the list of supports whose
                // reselection failed, because both belong to the routes being discarded.
                base.CancelUpdateEntities();
                this.reselectionFailedEntityIDs.Clear();

                base.SelectItem = selectEntity;
            }

            //操作メッセージ
            SetOperationMessage();
        }

        /// <summary>
        /// Enter is always enabled.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// When FlushCount is zero, Back steps back one stage: in route picking it ends the
        /// command, and in point picking it does the same reset as OnEnter. Otherwise it undoes the
        /// last flushed placement and resets the base point without changing stage.
        /// </summary>
        public override void OnBack()
        {
            if (base.FlushCount == 0)
            {
                if (base.SelectItem == selectEntity)
                {
                    base.CommandEnd();
                }
                else if (base.SelectItem == selectPoint)
                {
                    cmdSelectedPoint = null;

                    //点選択から桿
                    selectEntity.Clear();
                    selectPoint.Clear();
                    selectPoint.SetBasePoint();

                    //表示していた桿情報を消す
                    this.RouteDic.Clear();
                    this.ClearDummySelectEntity();
                    this.ClearRubberItem();
                    base.CancelUpdateEntities();
                    this.reselectionFailedEntityIDs.Clear();

                    base.SelectItem = selectEntity;
                }
            }
            else
            {
                // After the undo, SetBasePoint drops the reference point that came from the undone
                // placement.
                base.Undo();

                selectPoint.SetBasePoint();
            }

            //操作メッセージ
            SetOperationMessage();
        }

        /// <summary>
        /// Back is always enabled, like Enter.
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears highlights, rubber preview and pending entities. Unlike OnEnter it keeps RouteDic
        /// and the current stage.
        /// </summary>
        public override void OnModeChanged()
        {
            base.ClearDummySelectEntity();
            base.ClearRubberItem();
            base.CancelUpdateEntities();
            this.reselectionFailedEntityIDs.Clear();

            SetOperationMessage();
        }

        /// <summary>
        /// Rebuilds the right-click panel each time it opens. It always adds a parts change button
        /// and a copy of the mode panel. It adds a width panel only for multi-route parts, a
        /// reverse-axis checkbox only when Arg holds ReverseAxis, and the rotate control only
        /// during point picking.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            contextControlRotate = null;

            var pnl = new ContextPanel();
            string cmd;

            cmd = "部材の変更";
            pnl.AddButton(cmd, new System.EventHandler(SupportCreatePartsPanelPartsSelectFlatButtonClickEvent));

            var pi = Arg.GetPartsItem();
            // When Arg has no parts item, or the item is not multi-route, the width panel is left
            // out.
            if (pi != null && pi.IsSupportMultiRoute())
            {
                var ctl = new SupportCreateWidthPanel(Arg, false);
                ctl.AcquireParameters();
                ctl.ParamChanged += SupportCreateWidthPanelParameterChanged;
                pnl.AddControl(ctl);
            }

            bool reverseAxisCanUse = false;
            // TryGetValue both tests for the key and loads its value as the checkbox's starting
            // state. When the key is missing, no checkbox is added.
            if (Arg.TryGetValue(@"ReverseAxis", ref reverseAxisCanUse))
            {
                cmd = "刃の向きを反転する";
                pnl.AddCheckBox(cmd, reverseAxisCanUse, ReverseAxisCheckedChanged);
            }

            //作図コマンド
            var commonModePanel = new SupportCommonModePanel2(supportCommonModePanel.Key);
            // The context copy starts from the main mode panel's values and uses the same change
            // handler, so a change in either panel redraws the preview.
            commonModePanel.InitContextPanel(supportCommonModePanel);
            commonModePanel.ParamChanged += SupportCommonModePanelModeChanged;
            pnl.AddControl(commonModePanel);

            //部材回転
            if (base.SelectItem == selectPoint)
            {
                // Rotation only matters while a support preview follows the cursor, which happens
                // only in point picking.
                var par = new SpotPartsRotateControlPlane();
                contextControlRotate = par;
                par.InitPanel(false, false);
                contextControlRotate.ParameterSubKey = "SupportCreate";
                // The pitch default of 180 is passed to the control unchanged.
                contextControlRotate.PitchDefault = 180;
                // Loads the current rotateMatrix and the last cursor's view axes into the control
                // before its handlers are attached.
                ResetContextRotateSetMatrix();
                contextControlRotate.ExistResetEvent = true;
                contextControlRotate.ButtonClickEvent += ContextRotateClick;
                contextControlRotate.ButtonResetClickEvent += ContextRotateResetClick;
                pnl.AddControl(par);
            }

            contextForm.Panel = pnl;

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Accepts a picked entity only if it is a route facility entity whose kind is enabled in
        /// the parts folder, belongs to the same category as the last picked route, and is not
        /// already inside a selected expanded route. Any failed check returns false and rejects the
        /// pick.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity dbentity)
        {
            // Refreshes Arg from the parts panel first, because CanRouteSupport reads the parts
            // folder through Arg.
            supportCreatePartsPanel.UpdateParameters();

            FacilityEntity ent = dbentity as FacilityEntity;
            if (ent == null)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            //2重線に統一
            if (!ent.IsRoute())
            {
                System.GC.KeepAlive(this);
                return false;
            }

            //桿が配置コマンドの条件を満たしているかチェックする
            if (!CanRouteSupport(ent))
            {
                return false;
            }

            //同じ種類の経路か
            if (!IsSameEntitySelected(ent))
            {
                return false;
            }

            //選択済みの経路に含まれていないか
            return !ContainsSelectRoute(ent);
        }

        /// <summary>
        /// Rebuilds RouteDic and selectedEntities from scratch on every selection change and checks
        /// each item again. Items that fail are removed from the selection afterwards, so the
        /// selection and both maps stay consistent.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            RouteDic.Clear();
            selectedEntities.Clear();
            base.ClearDummySelectEntity();

            var removeIDs = new List<uint>();
            foreach (var item in selectEntity.Items)
            {
                FacilityEntity ent = item.Entity as FacilityEntity;
                // Items are checked again because picks made earlier may no longer qualify.
                // ContainsSelectRoute here only sees routes added earlier in this loop, so a pick
                // that lies inside an earlier pick's expanded route is dropped.
                if (ent == null || !ent.IsRoute() || !IsSameEntitySelected(ent) || ContainsSelectRoute(ent))
                {
                    removeIDs.Add(item.Entity.ID);
                    continue;
                }

                // Expands the picked route into its connected entities. The second argument is
                // true for System and Range and false for Single. A null result drops the pick.
                DbEntities entities = GetExpandRoute(ent, supportCreateTypePanel.CreateType != SupportCreateTypePanel.SupportCreateType.Single);
                if (entities == null)
                {
                    removeIDs.Add(item.Entity.ID);
                    continue;
                }

                //ダミー選択桿に追加
                base.AddDummySelectEntity(entities);

                //経路情報を作成
                var infos = new List<ValleLia.Entities.Facility.FacilityEntity>();
                foreach (var dbentity in entities.Values)
                {
                    // Only routes drawn in the picked route's viewport go into RouteDic, while
                    // selectedEntities keeps the whole expanded set. Point resolution and Range
                    // placement therefore work on visible routes only.
                    ValleLia.Entities.Facility.FacilityEntity route = dbentity as ValleLia.Entities.Facility.FacilityEntity;

                    //表示されている桿に絞るのでView制限を入れる
                    if (route != null && route.IsRoute() && route.IsDraw(ent.CurrentViewport))
                    {
                        infos.Add(route);
                    }
                }

                // Prevents a duplicate-key exception if the same entity ID appears twice in the
                // selection.
                if (!RouteDic.ContainsKey(ent.ID))

                    RouteDic.Add(ent.ID, infos);


                if (!selectedEntities.ContainsKey(ent.ID))

                    this.selectedEntities.Add(ent.ID, entities);
            }

            // Removal waits until after the loop so the selection is not changed while its Items
            // are being enumerated.
            foreach (var id in removeIDs)
            {
                selectEntity.Remove(id);
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the preview for the cursor position. It first cancels the previous preview, then
        /// builds supports and rubber items with the same methods used for real placement. Entities
        /// left pending by a successful preview are cancelled on the next move, leave or pick.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            //マウス位置の保存
            var movePoint = new SelectedPoint();
            // The copy outlives tempItem, so the rotate control can still read the cursor's
            // viewport after this callback.
            cmdSelectedPoint = movePoint;
            movePoint.Copy(tempItem);

            //配置部材の選択と登録
            supportCreatePartsPanel.UpdateParameters();

            //前回配置プレビューを消去
            base.CancelUpdateEntities();
            reselectionFailedEntityIDs.Clear();
            base.ClearRubberItem();

            //ラバーオブジェクトを無効にするため
            selectPoint.SelectByEnter = false;

            //同じビューポートの点が取得できる場合のみ
            if (CanSelectView(tempItem))
            {
                // CreateRubberDistance fills this map with neighbour data per end node, and
                // DrawRubberWeightAndDistance reads it. The lists below are shared between the
                // weight, distance and drawing calls in the same way.
                Dictionary<ContainerNode, Tuple<bool, Point>> neighborSupportEntityAndPointByEndNode = new Dictionary<ContainerNode, Tuple<bool, Point>>();
                var rubberWeightItems = new List<RubberOfRouteText>();
                var rubberDistanceItems = new List<RubberOfRouteText>();
                var supportAlignmentInfos = new List<PartsAlignmentInfo>();
                var routeAlignmentInfos = new List<PartsAlignmentInfo>();

                switch (this.supportCreateTypePanel.CreateType)
                {
                    case SupportCreateTypePanel.SupportCreateType.Single:
                        {
                            //種類(単独配置)

                            //マウスカーソル位置の桿と支持配置位置Pを取得
                            uint joint = 0;
                            var sPointOuter = new Point();
                            // Projects the cursor onto the selected route under it and returns
                            // that route, or searches by position when the cursor is not over one.
                            DbEntity targetEnt = GetEntityBySelectedPoint(tempItem, ref sPointOuter, ref joint);
                            // When no selected, enabled route is found, the support is previewed
                            // at the raw cursor point through the two-argument CreateSupport, with
                            // no weight or distance rubber.
                            if (CanCreateSupport(targetEnt))
                            {
                                //支持金物を配置する
                                var supportRubber = CreateSupportSingle(targetEnt.ID, sPointOuter);

                                //重量割り出しを作成する
                                CreateRubberWeightWithNeighborSupport(rubberWeightItems, supportAlignmentInfos,
                                    routeAlignmentInfos, supportRubber, tempItem.Viewport);

                                //支持距離割り出しを作成する
                                CreateRubberDistance(RubberDistanceMode.Auto, null, neighborSupportEntityAndPointByEndNode, rubberDistanceItems,
                                    supportAlignmentInfos, supportRubber, tempItem.Viewport);

                                //支持重量割り出しと支持距離割り出しをラバー表示する
                                DrawRubberWeightAndDistance(neighborSupportEntityAndPointByEndNode, rubberWeightItems, rubberDistanceItems,
                                    supportAlignmentInfos, routeAlignmentInfos, tempItem.Viewport);
                            }
                            else
                            {
                                //通常どおり配置する
                                CreateSupport(tempItem.Point, rotateMatrix);
                            }
                            break;
                        }
                    case SupportCreateTypePanel.SupportCreateType.System:
                        //種類(システム配置)
                        {
                            uint joint = 0;
                            var p = new Point();
                            DbEntity targetEnt = GetEntityBySelectedPoint(tempItem, ref p, ref joint);
                            // The System preview needs the start pick stored already. The start
                            // pick is resolved again on every move, and both routes must lie in
                            // the same RouteDic list.
                            if (CanCreateSupport(targetEnt) && this.selectPoint.Count == 1)
                            {
                                uint startJoint = 0;
                                var startPoint = new Point();
                                DbEntity startEnt = GetEntityBySelectedPoint(this.selectPoint[0], ref startPoint, ref startJoint);
                                if (this.ContainsFirstSelectRoute(startEnt, targetEnt)
                                    && !CreateSupportSystem(startEnt.ID, startJoint, startPoint, targetEnt.ID, joint, p,
                                    true))
                                {
                                    // Cancels whatever the failed attempt left pending, so no
                                    // partial system stays on screen.
                                    base.CancelUpdateEntities();
                                    reselectionFailedEntityIDs.Clear();
                                }
                            }
                            break;
                        }
                    case SupportCreateTypePanel.SupportCreateType.Range:
                        {
                            //矩形で囲った範囲
                            if (this.selectPoint.Count == 1)
                            {
                                // The cursor acts as the second corner, so the rectangle follows
                                // the mouse until the second pick.
                                Rectangle rect = this.GetRectangle(this.selectPoint[0], tempItem);

                                //矩形の表示
                                SetRubberRectangle(rect);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Decides whether a click is accepted. The view must match the route kind, Single and
        /// System need a selected enabled route under the point, and System's second pick must lie
        /// in the same selected route list as the first. Range accepts any point in a suitable
        /// view.
        /// </summary>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            //サポート対象か
            if (!CanSelectView(tempItem))
            {
                return false;
            }

            //選択された部材を取得
            supportCreatePartsPanel.UpdateParameters();

            switch (this.supportCreateTypePanel.CreateType)
            {
                case SupportCreateTypePanel.SupportCreateType.Single:
                    {
                        if (!CanCreateSupport(GetEntityBySelectedPoint(tempItem)))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        break;
                    }

                case SupportCreateTypePanel.SupportCreateType.System:
                    {
                        DbEntity val = GetEntityBySelectedPoint(tempItem);
                        if (!CanCreateSupport(val))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        if (this.selectPoint.Count == 1)
                        {
                            SelectedPoint selectedPoint = this.selectPoint[0];
                            if (!this.ContainsFirstSelectRoute(this.GetEntityBySelectedPoint(selectedPoint), this.GetEntityBySelectedPoint(tempItem)))
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                        }

                        break;
                    }

                case SupportCreateTypePanel.SupportCreateType.Range:
                    {
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Runs when the cursor leaves. It drops the stored cursor copy and the whole preview.
        /// </summary>
        public override void OnLeavePoint()
        {
            cmdSelectedPoint = null;

            //前回配置プレビューを消去
            base.CancelUpdateEntities();
            reselectionFailedEntityIDs.Clear();
            base.ClearRubberItem();
        }

        /// <summary>
        /// Places for real once enough points are picked: one for Single, two for System and Range.
        /// Successful results are flushed, failed ones cancelled, and the picks are cleared for the
        /// next placement.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            //配置部材の選択と登録
            supportCreatePartsPanel.UpdateParameters();

            cmdSelectedPoint = null;

            //前回配置プレビューを消去
            base.CancelUpdateEntities();
            reselectionFailedEntityIDs.Clear();
            base.ClearRubberItem();

            switch (this.supportCreateTypePanel.CreateType)
            {
                case SupportCreateTypePanel.SupportCreateType.Single:
                    {
                        if (this.selectPoint.Count == 1)
                        {
                            var p = new Point();
                            uint joint = 0;
                            Databases.DbEntity entity = GetEntityBySelectedPoint(selectPoint[0], ref p, ref joint);

                            //支持金物を配置し、配置された支持を取得
                            Support support = CreateSupportSingle(entity.ID, p);
                            if (support != null)
                            {
                                // Flushes only when CheckLayerIDAndFloor returns 0 for the new
                                // support's layer and floor. Any other result cancels it. After a
                                // flush, the placed point becomes the base point for the next
                                // pick.
                                if (CheckLayerIDAndFloor(support.LayerID, support.BaseFloor) == 0)
                                {
                                    base.FlushUpdateEntities();

                                    SetErrorMessageOfReselection();

                                    //今回の配置点を基点にする
                                    this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
                                }
                                else
                                {
                                    base.CancelUpdateEntities();
                                    this.reselectionFailedEntityIDs.Clear();
                                }
                            }
                            else
                            {
                                // 配置する対象ではありませんでした
                                base.CancelUpdateEntities();
                                this.reselectionFailedEntityIDs.Clear();
                            }
                            // Clearing after every Single placement keeps Count at 0 or 1, so each
                            // click places one support.
                            selectPoint.Clear();

                            //暴発防止の為、ここでセットすることにした。
                            selectPoint.SelectByEnter = false;

                        }

                        break;
                    }

                case SupportCreateTypePanel.SupportCreateType.System:
                    {
                        if (this.selectPoint.Count == 2)
                        {
                            ValleLia.Math.Point sPointOuter = new Point();
                            uint sJoint = 0;
                            Databases.DbEntity startEnt = GetEntityBySelectedPoint(this.selectPoint[0], ref sPointOuter, ref sJoint);
                            ValleLia.Math.Point ePointOuter = new Point();
                            uint eJoint = 0;
                            Databases.DbEntity endEnt = GetEntityBySelectedPoint(this.selectPoint[1], ref ePointOuter, ref eJoint);

                            // With isRubber false, CreateSupportSystem runs the layer and floor
                            // check and may show the exemption message.
                            if (CreateSupportSystem(startEnt.ID, sJoint, sPointOuter, endEnt.ID, eJoint, ePointOuter,
                                false))
                            {
                                base.FlushUpdateEntities();

                                SetErrorMessageOfReselection();

                            }
                            else
                            {
                                // 条件不足です
                                base.CancelUpdateEntities();
                                reselectionFailedEntityIDs.Clear();
                            }

                            this.selectPoint.Clear();

                            //暴発防止の為、ここでセットすることにした。
                            selectPoint.SelectByEnter = false;
                        }

                        break;
                    }

                case SupportCreateTypePanel.SupportCreateType.Range:
                    {
                        if (this.selectPoint.Count == 2)
                        {
                            //選択された2点で、支持を配置する
                            this.BeginBufferingOfContainer();

                            // The first pick is also the reference point for ordering the created
                            // supports by distance.
                            var rect = this.GetRectangle(this.selectPoint[0], this.selectPoint[1]);

                            if (this.CreateSupportRange(rect, this.selectPoint[0].Point, false))
                            {
                                base.FlushUpdateEntities();

                                SetErrorMessageOfReselection();
                            }
                            else
                            {
                                base.CancelUpdateEntities();
                                reselectionFailedEntityIDs.Clear();
                            }

                            // Container buffering, begun before the range placement, is ended
                            // whether the placement succeeded or not.
                            this.EndBufferingOfContainer();

                            this.selectPoint.Clear();
                        }

                        break;
                    }
            }

            //操作方法の変更
            SetOperationMessage();
        }

        //支持作図種別パネルの変更
        //配置方式変更
        public void SupportCreateTypePanelChangedEvent(object sender, EventArgs e)
        {
            //配置プレビューを消去
            if (base.FlushCount > 0)
            {
                // Pending entities are cancelled only when FlushCount is above zero. The rubber
                // preview is always cleared.
                base.CancelUpdateEntities();
                reselectionFailedEntityIDs.Clear();
            }
            base.ClearRubberItem();

            //始点の保存を初期化する

            selectPoint.Clear();
            // Forgets the picked points, so a half-finished System or Range pick does not carry
            // over into the new type.
            selectPoint.SetBasePoint();

            //操作メッセージ
            SetOperationMessage();
        }

        //支持配置部材の選択
        public void SupportCreatePartsPanelPartsSelectFlatButtonClickEvent(object sender, EventArgs e)
        {
            // Writes the mode panel values into Arg before the dialog reads Arg.
            supportCommonModePanel.UpdateParameters();

            //【部材を選択】クリックでダイアログが返ってきたときに、OKなら新しく選択した部材で支持パネルの表示を変更する
            if (ModalDialog.Show(new SupportCreatePartsDialog(Arg, base.Database.Settings), "Cmd.Parts.SupportCreatePartsDialog.Size") == DialogResult.OK)
            {
                // On OK, both panels reload from Arg and the type panel is laid out again from
                // Arg. On any other result nothing changes.
                supportCreatePartsPanel.AcquireParameters();

                supportCommonModePanel.AcquireParameters();

                //支持作図種別パネルに適用
                supportCreateTypePanel.SetPanelDesign(Arg);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Redraws the preview so a mode change shows at once.
        /// </summary>
        public void SupportCommonModePanelModeChanged(object sender, EventArgs e)
        {
            //ラバーの再表示
            base.RepeatTemp();
        }

        /// <summary>
        /// Handles width changes from the context panel. The panel writes its values into Arg
        /// before the preview is redrawn.
        /// </summary>
        public void SupportCreateWidthPanelParameterChanged(object sender, EventArgs e)
        {
            if (sender is SupportCreateWidthPanel ctl)
            {
                ctl.UpdateParameters();

                //ラバーの再表示
                base.RepeatTemp();
            }
        }

        /// <summary>
        /// Stores the checkbox state as the ReverseAxis parts parameter, which sets the checkbox
        /// the next time the context panel opens, and redraws the preview.
        /// </summary>
        private void ReverseAxisCheckedChanged(object sender, EventArgs e)
        {
            if (sender is CheckBox ctl)
            {
                string key = @"ReverseAxis";
                Arg.SetPartsParameters(key, ctl.Checked);

                base.RepeatTemp();
            }
        }

        /// <summary>
        /// Uses the plane matrix chosen in the rotate control as the rotation for every later
        /// preview and placement.
        /// </summary>
        private void ContextRotateClick(object sender, EventArgs e)
        {
            var m = contextControlRotate.PlaneMatrix;
            rotateMatrix = m;
            base.RepeatTemp();
        }

        /// <summary>
        /// Returns to identity rotation and sends it back to the control so both agree.
        /// </summary>
        private void ContextRotateResetClick(object sender, EventArgs e)
        {
            var m = Matrix.Identity;
            rotateMatrix = m;
            ResetContextRotateSetMatrix();
            base.RepeatTemp();
        }

        /// <summary>
        /// When no cursor position is stored, the world X and Z axes are used as the view vector
        /// and normal.
        /// </summary>
        private void ResetContextRotateSetMatrix()
        {
            Point v = Point.XVector;
            Point n = Point.ZVector;
            if (cmdSelectedPoint != null)
            {
                v = cmdSelectedPoint.Viewport.Vector;
                n = cmdSelectedPoint.Viewport.Normal;
            }

            contextControlRotate.SetMatrix(v, n, this.rotateMatrix);

            GC.KeepAlive(this);
        }

        //操作メッセージ

        private void SetOperationMessage()
        {
            // Chooses the prompt from the stage and, for System and Range, from how many points
            // are already picked. After a second pick the selection is cleared, so the count is
            // back to 0 and the first prompt returns.
            if (base.SelectItem == selectEntity)
            {
                //桿作図メッセージ
                base.OperationMessage = "支持を配置するルートを選択して、右クリックの｢確定（Enter）｣を選択します";
            }
            else if (base.SelectItem == selectPoint)
            {
                switch (this.supportCreateTypePanel.CreateType)
                {
                    case SupportCreateTypePanel.SupportCreateType.Single:
                        {
                            base.OperationMessage = "配置する位置を指定します";

                            break;
                        }
                    case SupportCreateTypePanel.SupportCreateType.System:
                        {
                            if (this.selectPoint.Count == 0)
                            {
                                base.OperationMessage = "支持を配置する始点を指定します";
                            }
                            else if (this.selectPoint.Count == 1)
                            {
                                base.OperationMessage = "支持を配置する終点を指定します。始点で指定した系統を座標指定してください";
                            }
                            break;
                        }

                    case SupportCreateTypePanel.SupportCreateType.Range:
                        {
                            if (this.selectPoint.Count == 0)
                            {
                                base.OperationMessage = "支持を配置する範囲の対角点になる位置を２箇所、指定します。";
                            }
                            else if (this.selectPoint.Count == 1)
                            {
                                base.OperationMessage = "対角にあたる､もう一方の頂点を指定します";
                            }

                            break;
                        }
                }
            }
        }

        //選択ユーティリティ系
        //CAD選択情報(SelectedPoint)から、桿情報を取得する
        private DbEntity GetEntityBySelectedPoint(SelectedPoint selectedPoint, ref Point routeOnPoint, ref uint jointID)
        {
            // Both outputs are reset first, so a caller gets Point.Empty and joint 0 when nothing
            // is found.
            routeOnPoint = Point.Empty;
            jointID = 0;

            FacilityEntity ent = (selectedPoint.Entity as FacilityEntity);      //桿情報

            //①桿からの情報を利用する場合
            if (ent != null)
            {
                // A picked route whose vertical flag differs from Arg.IsVertical is treated like a
                // background pick, so the position search below is used instead.
                if (ent.IsRoute() && Arg.IsVertical == ent.IsVerticalRoute())
                {
                    // Replaces the picked route with the matching selected route found by ID. The
                    // result may be null.
                    ent = FindSelectedRouteByID(ent.ID);
                }
                else
                {
                    ent = null;
                }
            }

            if (ent != null)
            {
                // Chained item 1 gives the geometry the click is projected onto. Without it the
                // result is null, and the position search is not tried either.
                if (ent.get_ChainedItem(1) != null)
                {
                    //経路上の投影点を配置点にする
                    var p = ent.get_ChainedItem(1).Project(selectedPoint.Point);
                    routeOnPoint = p;
                }
                else
                {
                    ent = null;
                }
            }

            //②バックグラウンドから選ぶ場合
            else
            {
                //ビューの方向から算出する
                Math.Point normal = selectedPoint.Normal;
                Math.Point vector = selectedPoint.Vector;
                Viewport v = selectedPoint.Viewport;
                if (v != null)
                {
                    // With a viewport, the search axes are its Z and X axes mapped back through
                    // the reverse transform. Without one, the point's own normal and vector are
                    // kept.
                    var reverseMatrix = v.TransformReverseMatrix;
                    normal = ValleLia.Math.Point.ZVector * reverseMatrix;
                    var matrix = selectedPoint.Viewport.TransformReverseMatrix;
                    vector = ValleLia.Math.Point.XVector * matrix;
                }

                // Only this position search can set jointID. A nonzero joint therefore reaches
                // callers only when the click was not on a usable route entity.
                ent = FindSelectedRouteByPoint(normal, vector, selectedPoint.Point, ref routeOnPoint, ref jointID);
            }

            System.GC.KeepAlive(this);
            return ent;
        }

        //CAD選択情報(SelectedPoint)から、桿情報を取得する
        private DbEntity GetEntityBySelectedPoint(SelectedPoint tempItem)
        {
            // Overload for callers that need only the entity. The projected point and joint are
            // dropped.
            uint useless = 0;
            Math.Point useless2 = new Point();
            return GetEntityBySelectedPoint(tempItem, ref useless2, ref useless);
        }

        //種別(単独配置)の時もシステムの場合も同じ条件にする
        private bool CanCreateSupport(DbEntity dbEntity)
        {
            // Used for both Single and System. The entity must be a route, lie in a selected
            // expanded route, match Arg's vertical setting and pass CanRouteSupport. Null or
            // non-facility input gives false.
            var ent = dbEntity as FacilityEntity;
            if (ent == null)
            {
                return false;
            }

            //2重線に統一
            if (!ent.IsRoute())
            {
                System.GC.KeepAlive(this);
                return false;
            }

            //選択された経路に含まれているかどうか
            if (!ContainsSelectRoute(ent))
            {
                return false;
            }

            //縦管と横管の区別が一致しない場合は、選択できない。
            if (Arg.IsVertical != ent.IsVerticalRoute())
            {
                System.GC.KeepAlive(this);
                return false;
            }

            return CanRouteSupport(ent);
        }

        //選択された経路に含まれているかどうか
        private bool ContainsSelectRoute(FacilityEntity routeEntity)
        {
            // Compares IDs across every RouteDic list. An empty map always gives false.
            foreach (var infos in RouteDic.Values)
            {
                foreach (var entity in infos)
                {
                    if (routeEntity.ID == entity.ID)
                    {
                        System.GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }

        //View制限 縦管は断面、横管は平面
        private bool CanSelectView(SelectedPoint selectedPoint)
        {
            // Vertical routes can only be placed in section views, horizontal ones only in plane
            // views.
            if (Arg.IsVertical)
                return selectedPoint.Viewport.IsSectionView;
            else
                return selectedPoint.Viewport.IsPlaneView;
        }

        //配置コマンドの対象となる部材か
        private bool CanRouteSupport(FacilityEntity routeEntity)
        {
            //2重線桿が配置コマンドの条件を満たしているかチェックする
            if (routeEntity is SingleLine)
            {
                // A single-line route is checked through its double-line route.
                routeEntity = ((SingleLine)routeEntity).GetDoubleRoute();
            }

            // Each route kind maps to one parts folder flag. Flexible, polygon cardboard, circle
            // and pipe ducts all use IsEnabledSupportSpiralDuct, and unknown kinds return false.
            // The first matching test decides, so the order of the checks matters for a route that
            // passes more than one.
            PartsFolder pf = Arg.GetPartsFolder();

            if (routeEntity.IsPipe())
            {
                return pf.IsEnabledSupportPipe;
            }
            else if (routeEntity.IsRectDuct())
            {
                return pf.IsEnabledSupportRectDuct;
            }
            else if (routeEntity.IsSpiralDuct())
            {
                return pf.IsEnabledSupportSpiralDuct;
            }
            else if (routeEntity.IsFlexibleDuct())
            {
                return pf.IsEnabledSupportSpiralDuct;
            }
            else if (routeEntity.IsPolygonCardboardDuct())
            {
                return pf.IsEnabledSupportSpiralDuct;
            }
            else if (routeEntity.IsCircleDuct())
            {
                return pf.IsEnabledSupportSpiralDuct;
            }
            else if (routeEntity.IsPipeDuct())
            {
                return pf.IsEnabledSupportSpiralDuct;
            }
            else if (routeEntity.IsElPipe())
            {
                return pf.IsEnabledSupportElPipe;
            }
            else if (routeEntity.IsElRack())
            {
                return pf.IsEnabledSupportElRack;
            }
            else if (routeEntity.IsElDuct())
            {
                return pf.IsEnabledSupportElDuct;
            }
            else if (routeEntity.IsElLaceway())
            {
                return pf.IsEnabledSupportRaceway;
            }
            else if (routeEntity.IsElBusduct())
            {
                return pf.IsEnabledSupportBusduct;
            }
            else if (routeEntity.IsElCablePipe())
            {
                return pf.IsEnabledSupportCable;
            }
            else
            {
                return false;
            }
        }

        //同じ種類の桿か
        private bool IsSameEntitySelected(FacilityEntity routeEntity)
        {
            //まだ何も選ばれていない
            if (selectEntity.Count == 0)
            {
                // With an empty selection, any route is accepted as the first pick.
                System.GC.KeepAlive(this);
                return true;
            }

            // Only the most recent selected route is compared, so each new pick must match the
            // category of the last one.
            int lastIndex = selectEntity.Count - 1;

            //桿選択リストの末尾に登録された情報を取得し、
            FacilityEntity lastRouteEntity = (FacilityEntity)(selectEntity[lastIndex].Entity);

            //単線を選択していたら、２重線桿で判定
            if (routeEntity is SingleLine)
            {
                // Both sides become double-line routes before the comparison, so a single-line
                // pick matches its double-line category.
                routeEntity = ((SingleLine)routeEntity).GetDoubleRoute();
            }
            if (lastRouteEntity is SingleLine)
            {
                lastRouteEntity = ((SingleLine)lastRouteEntity).GetDoubleRoute();
            }

            //管の場合
            if (routeEntity.IsPipe())
            {
                //同一経路判定
                return lastRouteEntity.IsPipe();
            }

            //角ダクトの場合
            if (routeEntity.IsRectDuct())
            {
                //同一経路判定
                return lastRouteEntity.IsRectDuct();
            }

            //丸ダクトの場合
            if (routeEntity.IsSpiralDuct() ||
                routeEntity.IsFlexibleDuct() ||
                routeEntity.IsPolygonCardboardDuct() ||
                routeEntity.IsCircleDuct() ||
                routeEntity.IsPipeDuct())
            {
                //同一経路判定
                return lastRouteEntity.IsSpiralDuct() ||
                       lastRouteEntity.IsFlexibleDuct() ||
                       lastRouteEntity.IsPolygonCardboardDuct() ||
                       lastRouteEntity.IsCircleDuct() ||
                       lastRouteEntity.IsPipeDuct();
            }

            //電気配管の場合
            if (routeEntity.IsElPipe())
            {
                //同一経路判定
                return lastRouteEntity.IsElPipe();
            }

            //電気ラックの場合
            if (routeEntity.IsElRack())
            {
                //同一経路判定
                return lastRouteEntity.IsElRack();
            }

            //電気ダクトの場合
            if (routeEntity.IsElDuct())
            {
                //同一経路判定
                return lastRouteEntity.IsElDuct();
            }

            //電気レースウェイの場合
            if (routeEntity.IsElLaceway())
            {
                //同一経路判定
                return lastRouteEntity.IsElLaceway();
            }

            //電気バスダクトの場合
            if (routeEntity.IsElBusduct())
            {
                //同一経路判定
                return lastRouteEntity.IsElBusduct();
            }

            //電気ケーブル類の場合
            if (routeEntity.IsElCablePipe())
            {
                //同一経路判定
                return lastRouteEntity.IsElCablePipe();
            }

            // Route kinds outside these categories never match.
            System.GC.KeepAlive(this);
            return false;
        }

        //firstEntityとsecondEntityが同じ選択経路に含まれているか
        private bool ContainsFirstSelectRoute(Databases.DbEntity firstEntity, Databases.DbEntity secondEntity)
        {
            // True only when both entities are routes and one RouteDic list contains both. This
            // keeps System's two picks on a single selected route.
            var entity = firstEntity as FacilityEntity;
            if (entity == null)
            {
                return false;
            }

            //2重線に統一
            if (!entity.IsRoute())
            {
                System.GC.KeepAlive(this);
                return false;
            }

            var entity2 = secondEntity as FacilityEntity;
            if (entity2 == null)
            {
                return false;
            }

            //2重線に統一
            if (!entity2.IsRoute())
            {
                System.GC.KeepAlive(this);
                return false;
            }

            //同一の経路から選択されているかどうか
            foreach (var infos in RouteDic.Values)
            {
                // List.Contains is checked against the same list for both entities, so they must
                // share a list, not just appear in different ones.
                if (infos.Contains(entity) && infos.Contains(entity2))
                {
                    System.GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        //支持とともに作図する断熱材の扱いを取得する
        protected CommandCommon.SupportInsulationMode GetInsulationMode()
        {
            //Ｕボルトを生成するパターン
            if (supportCommonModePanel.UBoltChecked)
            {
                // U-bolt mode takes priority over the parts thickness setting. With neither
                // checked, insulation is not considered.
                return CommandCommon.SupportInsulationMode.UseUBoltTitle;
            }
            else
            {
                //部材に記憶された厚みを使う
                if (supportCreatePartsPanel.UseInsulationThicknessChecked)
                {
                    return CommandCommon.SupportInsulationMode.UsePartsThickness;
                }

                //断熱材を考慮しないパターン
                else
                {
                    return CommandCommon.SupportInsulationMode.None;
                }
            }
        }

        //支持単独の配置
        protected Support CreateSupportSingle(uint routeID, Point createPoint)
        {
            //■配置
            var insertMode = GetInsulationMode();
            // CreateSupport fills this with neighbour IDs, which are later passed to
            // GetFitInslationFlagsForUrethane during reselection.
            UInt32Collection urePipeNeighborIDs = null;
            // A null result means no support was placed, and the method returns null, which both
            // callers treat as nothing to keep.
            var src = CreateSupport(routeID, createPoint, rotateMatrix, insertMode, ref urePipeNeighborIDs);
            if (src == null)
            {
                return null;
            }

            DeleteSupport(src);

            // StickerToFrame reports the architecture through sa, and CreateInsert uses that value
            // later.
            SupportFrameSticker.Architectures sa = SupportFrameSticker.Architectures.None;
            StickerToFrame(src, false, ref sa);

            //支持の再選定
            bool sizeCheck = false;
            // Reselection runs only when Arg holds SizeCheck and its value is false. If the key is
            // missing, no reselection is done here.
            if (Arg.TryGetValue(@"SizeCheck", ref sizeCheck) && !sizeCheck)
            {
                if (src.Reselection(supportNeighborSleeveEntitiesByRoute, GetFitInslationFlagsForUrethane(urePipeNeighborIDs, insertMode)))
                {
                    // After a successful reselection, the frame is placed again only for supports
                    // on non-vertical routes whose base point moves with a steel size change,
                    // using the same sa.
                    if (!src.IsSupportForVerticalRoute && src.IsNeedMoveBasePointWhenSteelSizeChanged)
                    {
                        // 支持再選定後、形状を配置し直す。
                        StickerToFrame(src, false, ref sa);
                    }
                }
                else
                {
                    // 再選定失敗
                    reselectionFailedEntityIDs.Add(src.ID);
                }
            }

            //近傍支持の再選定
            if (supportCommonModePanel.Reselection)
            {
                // Neighbouring supports are reselected before inserts and U-bolts are added.
                SupportNeighborReselection(src);
            }

            //インサートの作図処理
            if (supportCommonModePanel.InsertChecked)
            {
                CreateInsert(src, sa);
            }

            //Ｕボルトを生成するパターン
            if (supportCommonModePanel.UBoltChecked)
            {
                CreateUBolts(src, true);
            }

            return src;

        }

        //支持システム配置
        protected bool CreateSupportSystem(uint startRouteID, Point startPoint, uint endID, Point endPoint, bool isRubber)
        {
            //■配置
            UInt32Collection urePipeNeighborIDs1 = null;
            UInt32Collection urePipeNeighborIDs2 = null;
            // Holds each support's neighbour IDs by support ID, so reselection can look them up
            // later. Supports without an entry get an empty collection.
            Dictionary<uint, UInt32Collection> urePipeNeighborIDsByEntID = new Dictionary<uint, UInt32Collection>();
            DbEntities entities = new DbEntities();

            // The start support must exist and actually support the start route. Otherwise false
            // is returned without trying the end.
            var src1 = CreateSupport(startRouteID, startPoint, rotateMatrix, GetInsulationMode(), ref urePipeNeighborIDs1);
            if (src1 != null && IsSupporting(src1, startRouteID))
            {
                // The end support passes the same check, and only when both pass are they added to
                // entities.
                var src2 = CreateSupport(endID, endPoint, rotateMatrix, GetInsulationMode(), ref urePipeNeighborIDs2);
                if (src2 != null && IsSupporting(src2, endID))
                {
                    //始点と終点の支持を登録する
                    entities.Add(src1);
                    urePipeNeighborIDsByEntID[src1.ID] = urePipeNeighborIDs1;

                    entities.Add(src2);
                    urePipeNeighborIDsByEntID[src2.ID] = urePipeNeighborIDs2;

                    DeleteSupports(entities);

                    var recreateStandardSupport = supportCreateTypePanel.RecreateStandardSupport;
                    var recreateAntiseismicSupport = supportCreateTypePanel.RecreateAntiseismicSupport;
                    if (recreateStandardSupport || recreateAntiseismicSupport)
                    {
                        var deleteEntities = new DbEntities();

                        //標準または耐震支持の再配置
                        var collectMode = FindSupportNeighborCollectMode.Standard;

                        if (recreateStandardSupport)
                        {
                            // The collect mode follows the two flags. Both set gives
                            // EqualOfSuport, only standard gives HorizontalStandardOnly, and only
                            // antiseismic gives HorizontalAntiseismicOnly.
                            collectMode = recreateAntiseismicSupport ? FindSupportNeighborCollectMode.EqualOfSuport : FindSupportNeighborCollectMode.HorizontalStandardOnly;
                        }
                        else
                        {
                            collectMode = recreateAntiseismicSupport ? FindSupportNeighborCollectMode.HorizontalAntiseismicOnly : collectMode;
                        }

                        var ids = new ValleLia.Tools.UInt32Collection();
                        // The two new supports are passed as FinishEntityIDs for the neighbour
                        // search.
                        ids.Add(src1.ID);
                        ids.Add(src2.ID);

                        var arg = new FindSupportNeighborArg();
                        arg.ExceedToEdge = true;
                        arg.CollectMode = collectMode;
                        arg.FinishEntityIDs = ids;
                        arg.SleeveEntitiesByRoute = supportNeighborSleeveEntitiesByRoute;

                        // Runs at most twice: first with forWeight false, then once more with
                        // forWeight true if no matching path was found.
                        bool forWeight = false;
                        while (true)
                        {
                            bool found = false;
                            foreach (var info in src1.FindSupportNeighborInfo(forWeight, arg).SupportNeighborTerminals.Values)
                            {
                                // A matching terminal has no external ID, ends at src2, and its
                                // passed route items start on the start route and end on the end
                                // route. Only the first such terminal is used.
                                if (info.EdgeExternalID == 0 && info.EdgeEntityID == src2.ID &&
                                    info.PassedRouteItems.Count != 0 &&
                                    info.PassedRouteItems[0].RouteID == startRouteID &&
                                    info.PassedRouteItems[info.PassedRouteItems.Count - 1].RouteID == endID)
                                {
                                    foreach (var pri in info.PassedRouteItems)
                                    {
                                        // Skips items whose end is not a support, has no ID, is
                                        // src2 itself, or is already queued for deletion.
                                        if (pri.EdgeE != SupportNeighborRouteEdge.Support || pri.EntityIDE == 0 || pri.EntityIDE == src2.ID || deleteEntities.Contains(pri.EntityIDE))
                                        {
                                            continue;
                                        }

                                        var s = FindEntity(pri.EntityIDE) as Support;
                                        if (s != null)
                                        {
                                            // Standard supports are queued only when
                                            // RecreateStandardSupport is set, antiseismic ones
                                            // only when RecreateAntiseismicSupport is set.
                                            if ((recreateStandardSupport || s.IsAntiseismicSupport)
                                                && (recreateAntiseismicSupport || !s.IsAntiseismicSupport))
                                            {
                                                deleteEntities.Add(s);
                                            }
                                        }
                                    }

                                    found = true;
                                    break;
                                }
                            }

                            if (found || forWeight)
                            {
                                break;
                            }

                            forWeight = true;
                        }

                        DeleteEntities(deleteEntities);
                    }

                    // The base overload creates the supports between src1 and src2. They join
                    // entities, so all supports are handled together from here on.
                    var createdSupports = CreateSupportSystem(src1, src2, startRouteID, endID, rotateMatrix, GetInsulationMode(),
                        Arg.IsAntiseismicSupport, Arg.IsVertical, Arg.IsEnabledSupportMultiRoute,
                        supportNeighborSleeveEntitiesByRoute, urePipeNeighborIDsByEntID);

                    entities.Add(createdSupports);

                    // Architecture per support ID, recorded right after each frame sticker. A
                    // support missing from this map later gets None.
                    Dictionary<uint, SupportFrameSticker.Architectures> saByEntIndex = new Dictionary<uint, SupportFrameSticker.Architectures>();
                    foreach (Support support in entities)
                    {
                        var sa = SupportFrameSticker.Architectures.None;
                        StickerToFrame(support, false, ref sa);
                        if (!saByEntIndex.ContainsKey(support.ID))
                        {
                            saByEntIndex.Add(support.ID, sa);
                        }
                    }

                    // The result only decides whether the exemption message is shown at the end.
                    bool isDeletedExemptionRuleSupport = DeleteSupportsByExemptionRule(entities);

                    DeleteSupports(entities);

                    // 近傍支持の再選定
                    if (supportCommonModePanel.Reselection)
                    {
                        SupportNeighborReselection(entities);
                    }

                    // Unlike Single placement, a missing SizeCheck key counts as false here, so
                    // reselection runs.
                    var sizeCheck = Arg.GetPartsParametersBoolean(@"SizeCheck", false);
                    // For a real placement, the first support on a refused layer or floor makes
                    // the method return false, and OnSelectChangedPoint then cancels everything
                    // pending. The preview skips this check.
                    foreach (Support support in entities)
                    {
                        // レイヤ管理で配置禁止なら中断
                        if (!isRubber && CheckLayerIDAndFloor(support.LayerID, support.BaseFloor) != 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        // 支持の再選定
                        if (!sizeCheck)
                        {
                            UInt32Collection ids = null;
                            if (!urePipeNeighborIDsByEntID.TryGetValue(support.ID, out ids))
                            {
                                ids = new UInt32Collection();
                            }

                            if (!support.Reselection(supportNeighborSleeveEntitiesByRoute, GetFitInslationFlagsForUrethane(ids, GetInsulationMode())))
                            {
                                // 再選定失敗
                                reselectionFailedEntityIDs.Add(support.ID);
                            }
                        }

                        var sa = SupportFrameSticker.Architectures.None;
                        if (saByEntIndex.ContainsKey(support.ID))
                        {
                            sa = saByEntIndex[support.ID];
                        }

                        //インサートの作図処理
                        if (supportCommonModePanel.InsertChecked)
                        {
                            CreateInsert(support, sa);
                        }

                        //Ｕボルトを生成するパターン
                        if (supportCommonModePanel.UBoltChecked)
                        {
                            CreateUBolts(support, true);
                        }
                    }

                    if (!isRubber && isDeletedExemptionRuleSupport)
                    {
                        // Shown only for real placements in which the exemption rules removed
                        // supports.
                        Application.Message.Information("耐震支持(横引き)の除外条件を適用しました。", true);
                    }

                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        //支持システム配置
        //startRouteID...始点の経路
        //startJointID...始点のジョイント
        //startPoint...始点の配置座標
        //endRouteID...終点の経路
        //endJointID...終点のジョイント
        //endPoint...終点の配置座標
        //isRubber...ラバー表示用か
        protected bool CreateSupportSystem(uint startRouteID, uint startJointID, Point startPoint, uint endRouteID, uint endJointID, Point endPoint, bool isRubber)
        {
            //間隔取得
            var isVertical = Arg.IsVertical;
            var isAntiseismic = Arg.IsAntiseismicSupport;
            var isMulti = Arg.IsEnabledSupportMultiRoute;

            // 始点と終点を含む選択経路を取得
            DbEntities ents = null;
            // Finds the expanded selection that holds both routes. GetNextRouteID searches only
            // inside it, and without one no placement happens.
            foreach (var ent in selectedEntities.Values)
            {
                if (ent.Contains(startRouteID) && ent.Contains(endRouteID))
                {
                    ents = ent;
                    break;
                }
            }
            if (ents == null)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            //ジョイントが選ばれたときはジョイント、そうでなければ経路
            uint startRouteID2 = startJointID == 0 ? startRouteID : startJointID;
            // When a joint was picked, its ID is the reference for the other end's neighbour
            // search. Otherwise the route ID is used.
            uint endRouteID2 = endJointID == 0 ? endRouteID : endJointID;

            //始点調整
            var sPoint = startPoint;
            var ePoint = endPoint;

            if (startJointID != 0)
            {
                //ジョイントの場合

                //始点間隔
                double sInterval;
                Line line = default(Line);
                // At a joint, the support moves onto the next route from the joint toward
                // endRouteID2, at the joint interval from that line's start.
                uint baseID = GetNextRouteID(startJointID, endRouteID2, ents, ref line);
                if (baseID == 0)
                {
                    return false;
                }

                // Vertical runs use the full 3D length, horizontal ones the XY length. A near-zero
                // length stops the placement.
                var baseLength = isVertical ? line.Length() : line.LengthXY();
                if (Calc.IsNearZero(baseLength))
                {
                    System.GC.KeepAlive(this);
                    return false;
                }

                //ジョイント間隔の取得
                if (!isVertical)
                {
                    // Horizontal runs try the joint interval first. Vertical runs go straight to
                    // the route interval, and a zero route interval stops the placement.
                    sInterval = base.GetJointInterval(baseID, isAntiseismic, !isMulti);
                }
                else
                {
                    sInterval = 0;
                }

                //ジョイント間隔が無い場合は経路間隔
                if (sInterval == 0)
                {
                    sInterval = base.GetRouteInterval(baseID, isAntiseismic, isVertical, !isMulti);
                    if (sInterval == 0)
                    {
                        return false;
                    }
                }

                // An interval longer than the line puts the support at the middle. For a line of
                // 2000, an interval of 1500 gives fraction 0.75, but 2500 becomes 1000 and the
                // fraction is 0.5.
                if (sInterval > baseLength)
                {
                    sInterval = baseLength * 0.5;
                }

                //配置点
                startRouteID2 = baseID;
                // Lerp takes a fraction of the line, so the interval is divided by the same length
                // it was compared with.
                sPoint = line.Lerp(sInterval / baseLength);
            }

            //終点調整
            if (endJointID != 0)
            {
                //ジョイントの場合

                //終点間隔
                double eInterval;
                Line nextLine = default(Line);
                // The end side searches from the end joint toward the start route as already
                // adjusted, so the start adjustment must run first.
                uint nextBaseID = GetNextRouteID(endJointID, startRouteID2, ents, ref nextLine);
                if (nextBaseID == 0)
                {
                    return false;
                }

                var baseLength2 = isVertical ? nextLine.Length() : nextLine.LengthXY();
                if (Calc.IsNearZero(baseLength2))
                {
                    System.GC.KeepAlive(this);
                    return false;
                }

                //ジョイント間隔の取得
                if (!isVertical)
                {
                    eInterval = base.GetJointInterval(nextBaseID, isAntiseismic, !isMulti);
                }
                else
                {
                    eInterval = 0;
                }

                //ジョイント間隔が無い場合は経路間隔
                if (eInterval == 0)
                {
                    eInterval = base.GetRouteInterval(nextBaseID, isAntiseismic, isVertical, !isMulti);
                    if (eInterval == 0)
                    {
                        return false;
                    }
                }

                // The same cap as on the start side: an interval longer than the line puts the
                // point at the middle.
                if (eInterval > baseLength2)
                {
                    eInterval = baseLength2 * 0.5;
                }

                //配置点
                endRouteID2 = nextBaseID;
                ePoint = nextLine.Lerp(eInterval / baseLength2);
            }

            System.GC.KeepAlive(this);
            // Hands the adjusted routes and points to the five-argument overload, which creates
            // and checks the supports.
            return CreateSupportSystem(startRouteID2, sPoint, endRouteID2, ePoint, isRubber);
        }

        //指定された支持が指定経路を支えているか
        protected bool IsSupporting(Support support, uint routeID)
        {
            // True only if the support's linked route list is non-empty and contains routeID.
            var ents = support.GetLinkedRouteEntities();
            if (ents != null && ents.Count != 0)
            {
                return ents.Contains(routeID);
            }

            System.GC.KeepAlive(this);
            return false;
        }

        //開始IDと終了IDから、開始側の次の経路IDを返す。
        //経路がない場合は0を返す
        protected uint GetNextRouteID(uint startID, uint endID, DbEntities entities, ref Line routeLine)
        {
            // Returns 0 when either entity is missing, the first has no container, or the
            // container finds no next route. Only a nonzero result sets routeLine.
            uint routeID = 0;

            FacilityEntity route1 = FindEntity(startID) as FacilityEntity;
            FacilityEntity route2 = FindEntity(endID) as FacilityEntity;

            if (route1 != null && route2 != null)
            {
                Container cont = route1.GetContainer();
                if (cont == null)
                {
                    GC.KeepAlive(this);
                    return 0;
                }

                int facilitySide = 0;
                FacilityEntity qual = cont.GetNextRouteEntity(route1, route2, entities, ref facilitySide);
                if (qual == null)
                {
                    GC.KeepAlive(this);
                    return 0;
                }

                // Rectangular duct sizes use the line through chained items 1 and 2. Other sizes
                // use the route centre line.
                if (qual.Size.IsRectDuctType())
                {
                    Point p2 = qual.get_ChainedItem(2).Point;
                    Point p1 = qual.get_ChainedItem(1).Point;
                    Line line = new Line(p1, p2);
                    routeLine = line;
                }
                else
                {
                    //中心線を取得する
                    Line line = qual.GetRouteCenterLine();
                    routeLine = line;
                }

                //終点側の場合は向きを反転する
                if (facilitySide == 2)
                {
                    // When facilitySide is 2, the line is swapped, which flips the end that the
                    // callers' Lerp fraction counts from.
                    routeLine.Swap();
                }

                routeID = qual.ID;

                GC.KeepAlive(this);
                return routeID;
            }

            return 0;
        }

        //範囲配置: supports where the selected routes cross the rectangle's edges and near the
        //route ends inside it; true when any support stands there. isRubber asks for the preview
        //only, which places the same supports (the caller cancels them).
        protected bool CreateSupportRange(Rectangle rectangle, Point p, bool isRubber)
        {
            // Both passes always run, and the result is true when together they return at least
            // one support.
            DbEntities crossSupports = CreateSupportRange_CrossPoint(rectangle, p);
            DbEntities edgeSupports = CreateSupportRange_EdgePoint(rectangle, p);
            System.GC.KeepAlive(this);
            return crossSupports.Count + edgeSupports.Count > 0;
        }

        //矩形と経路の交点に支持を配置する
        private DbEntities CreateSupportRange_CrossPoint(Rectangle rectangle, Point p)
        {
            List<ValleLia.Entities.Facility.FacilityEntity> cRouteInfos = new List<ValleLia.Entities.Facility.FacilityEntity>();
            List<Line> cRouteLines = new List<Line>();
            List<Point> cRouteOnPoints = new List<Point>();
            List<double> cRouteOnPointsDistance = new List<double>();

            // The antiseismic flag decides which existing supports FindSupports may match.
            var cSupport = Arg.IsAntiseismicSupport;

            PointArray passPointArray = new PointArray();
            List<Point> routeOnPoints = new List<Point>();
            List<double> routeOnPointsDistance = new List<double>();

            //支持配置する範囲の平面に投影
            Point projectedPoint = rectangle.Project(p);

            // Each route line in every RouteDic list is intersected with the rectangle. The
            // scratch lists are cleared for each route.
            foreach (var info1 in RouteDic.Values)
            {
                foreach (var info2 in info1)
                {
                    passPointArray.Clear();
                    routeOnPoints.Clear();
                    routeOnPointsDistance.Clear();

                    //経路の中心線を取得し
                    Line routeLine = info2.GetRouteCenterLine();

                    //交差判定
                    Rectangle.ContainsRes res = rectangle.Intersect3D(routeLine, passPointArray);
                    // Only InLine and Outside results are used. A three-point result has one
                    // crossing at index 1, a four-point result two crossings at indices 1 and 2,
                    // and other counts add nothing.
                    if (res == Rectangle.ContainsRes.InLine || res == Rectangle.ContainsRes.Outside)
                    {
                        if (passPointArray.Count == 3)
                        {
                            //交点が一つの場合
                            var routeOnPoint = passPointArray[1];
                            routeOnPoints.Add(routeOnPoint);

                            var routeOnPoint2 = passPointArray[1];
                            // The distance is measured in XY from the first pick projected onto
                            // the rectangle's plane.
                            routeOnPointsDistance.Add(routeOnPoint2.DistanceXY(projectedPoint));
                        }
                        else if (passPointArray.Count == 4)
                        {
                            //交点が二つの場合
                            //開始点
                            var routeOnPoint = passPointArray[1];
                            routeOnPoints.Add(routeOnPoint);

                            var routeOnPoint2 = passPointArray[1];
                            routeOnPointsDistance.Add(routeOnPoint2.DistanceXY(projectedPoint));

                            //終了点
                            routeOnPoint = passPointArray[2];
                            routeOnPoints.Add(routeOnPoint);

                            routeOnPoint2 = passPointArray[2];
                            routeOnPointsDistance.Add(routeOnPoint2.DistanceXY(projectedPoint));
                        }

                        //距離の小さい順に格納する
                        for (int i = 0; i < routeOnPoints.Count; i++)
                        {
                            // Insertion keeps the four parallel lists sorted by distance. A new
                            // point goes before the first entry with a larger distance, so equal
                            // distances keep arrival order; with 100 and 300 stored, 200 goes to
                            // index 1.
                            int index = cRouteInfos.Count;
                            for (int j = 0; j < cRouteInfos.Count; j++)
                            {
                                if (cRouteOnPointsDistance[j] > routeOnPointsDistance[i])
                                {
                                    index = j;
                                    break;
                                }
                            }

                            cRouteInfos.Insert(index, info2);
                            cRouteLines.Insert(index, routeLine);

                            var routeOnPoint = routeOnPoints[i];

                            //交点Ｐをリストに格納する
                            cRouteOnPoints.Insert(index, routeOnPoint);
                            cRouteOnPointsDistance.Insert(index, routeOnPointsDistance[i]);
                        }
                    }
                }
            }

            DbEntities newEnts = new DbEntities();

            // Supports are then handled nearest first.
            for (int i = 0; i < cRouteInfos.Count; i++)
            {
                var route = cRouteInfos[i];
                var startPoint = cRouteLines[i].S;
                var endPoint = cRouteLines[i].E;
                var supportPoint = cRouteOnPoints[i];
                Support support = null;

                //今回配置済みの支持が既にあればそれを使う
                foreach (var support2 in FindSupports(route, startPoint, endPoint, supportPoint, cSupport))
                {
                    // Only a support at this point that was already added earlier in this same
                    // pass is reused. Existing supports not in newEnts are passed over.
                    if (!newEnts.Contains(support2.ID))
                    {
                        continue;
                    }

                    support = support2;
                    break;
                }

                //支持が無かったら作って配置する
                if (support == null)
                {
                    // A new support that cannot be created, or does not hold the route, ends the
                    // pass with null.
                    support = CreateSupport(route.ID, supportPoint, rotateMatrix, GetInsulationMode());
                    if (support == null || !IsSupporting(support, route.ID))
                    {
                        System.GC.KeepAlive(this);
                        return null;
                    }
                }

                //配置済みチェック
                if (!newEnts.Contains(support.ID))
                {
                    // newEnts holds each support once, even when two crossings share it.
                    newEnts.Add(support);
                }
            }

            System.GC.KeepAlive(this);
            return newEnts;
        }

        //矩形内の経路端点付近に支持を配置する
        private DbEntities CreateSupportRange_EdgePoint(Rectangle rectangle, Point p)
        {
            List<FacilityEntity> cRouteInfos = new List<FacilityEntity>();
            List<Line> cRouteLines = new List<Line>();
            List<Point> cRouteOnPoints = new List<Point>();
            List<double> cRouteOnPointsDistance = new List<double>();

            var cSupport = Arg.IsAntiseismicSupport;
            var isMulti = Arg.IsEnabledSupportMultiRoute;

            //支持配置する範囲の平面に投影
            Point projectedPoint = rectangle.Project(p);

            // Takes the first route of each RouteDic list as the seed set for the terminal search.
            // Empty lists are skipped.
            var sasInfo = new DbEntities();
            foreach (var info2 in RouteDic.Values)
            {
                if (info2.Count < 1)
                {
                    continue;
                }
                sasInfo.Add(info2[0]);
            }

            //経路の端点アイテムを取得
            var terminalItems = SupportNeighborInfo.FindTerminalRouteItems(Database, sasInfo, false, CurrentViewport);
            foreach (var eri in terminalItems)
            {
                // The line runs from the item's E to its S, so Lerp fractions count from E.
                Point ePoint = eri.S;
                Point sPoint = eri.E;

                Line comL = new Line(sPoint, ePoint);

                //矩形との判定
                Rectangle.ContainsRes res = rectangle.Contains3D(comL);
                // Only items whose segment gives InLine or Outside from Contains3D are considered.
                // A near-zero XY length is skipped.
                if (res == Rectangle.ContainsRes.InLine || res == Rectangle.ContainsRes.Outside)
                {
                    double dis = comL.LengthXY();
                    if (Calc.IsNearZero(dis))
                    {
                        continue;
                    }

                    double interval;

                    // The edge kind at E picks the interval: an end uses the edge interval, and a
                    // joint or crossing uses the joint interval. Other kinds are skipped.
                    if (eri.EdgeE == SupportNeighborRouteEdge.StartOrEnd)
                    {
                        //終端の支持間隔
                        interval = base.GetEdgeInterval(eri.RouteID, cSupport, !isMulti);

                    }
                    else if (eri.EdgeE == SupportNeighborRouteEdge.Joint)
                    {
                        //継手の支持間隔
                        interval = base.GetJointInterval(eri.RouteID, cSupport, !isMulti);

                    }
                    else if (eri.EdgeE == SupportNeighborRouteEdge.Cross)
                    {
                        //交差の支持間隔
                        interval = base.GetJointInterval(eri.RouteID, cSupport, !isMulti);

                    }
                    else
                    {
                        continue;
                    }

                    //間隔が取得出来なかった場合は、経路の支持間隔を用いる
                    if (interval == 0)
                    {
                        // When that interval is 0, the route interval is tried, and 0 again skips
                        // the item.
                        interval = base.GetRouteInterval(eri.RouteID, cSupport, false, !isMulti);
                        if (interval == 0)
                        {
                            continue;
                        }
                    }

                    double lerp;
                    // The support sits at the interval from E when that is clearly shorter than
                    // the segment, otherwise at the middle. With length 3000, an interval of 1000
                    // gives a fraction of about 0.333, while 3000 or 4000 give 0.5.
                    if (interval < dis && !Calc.IsNearValue(interval, dis))
                    {
                        lerp = interval / dis;
                    }
                    else
                    {
                        //それ以外は経路の中央に配置する
                        lerp = 0.5;
                    }

                    Point eriPoint = comL.Lerp(lerp);

                    Rectangle.ContainsRes res2 = rectangle.Contains3D(eriPoint);
                    // The computed point must pass the rectangle test as well, so an item whose
                    // point falls outside the range adds nothing.
                    if (res2 == Rectangle.ContainsRes.InLine || res2 == Rectangle.ContainsRes.Outside)
                    {
                        var route = FindEntity(eri.RouteID) as FacilityEntity;
                        if (route == null)
                        {
                            continue;
                        }

                        var r = eriPoint.DistanceXY(projectedPoint);

                        //距離の小さい順に格納する
                        var index = cRouteInfos.Count;
                        // Same ordering rule as the crossing pass: a new entry goes before the
                        // first larger distance.
                        for (var i = 0; i < cRouteInfos.Count; i++)
                        {
                            if (cRouteOnPointsDistance[i] <= r)
                            {
                                continue;
                            }

                            index = i;
                            break;
                        }

                        cRouteInfos.Insert(index, route);
                        cRouteLines.Insert(index, comL);
                        cRouteOnPoints.Insert(index, eriPoint);
                        cRouteOnPointsDistance.Insert(index, r);
                    }
                }
            }

            DbEntities newEnts = new DbEntities();

            for (var i = 0; i < cRouteInfos.Count; i++)
            {
                var route = cRouteInfos[i];
                var startPoint = cRouteLines[i].S;
                var endPoint = cRouteLines[i].E;
                var supportPoint = cRouteOnPoints[i];
                // Reuses the first existing support of the right kind at or before the point,
                // nearest the line start. Otherwise a new one is created, and a failed creation
                // only skips this item.
                var supports = FindEdgeSupports(route, startPoint, endPoint, supportPoint, cSupport);

                //支持が無かったら作って配置する
                Support support;
                if (supports.Count >= 1)
                {
                    support = supports[0];
                }
                else
                {
                    support = CreateSupport(route.ID, supportPoint, rotateMatrix, GetInsulationMode());
                    if (support == null)
                    {
                        continue;
                    }
                }

                //配置済みチェック
                if (!newEnts.Contains(support.ID))
                {
                    newEnts.Add(support);
                }
            }

            System.GC.KeepAlive(this);
            return newEnts;
        }

        //範囲指定の矩形をラバー表示する
        private void SetRubberRectangle(Rectangle rectangle)
        {
            // Builds a thick dashed rubber rectangle in the system rubber colour and adds it to
            // the preview, which ClearRubberItem removes on the next move.
            var line = new RubberOfPrimitive();

            System.Drawing.Color c = Application.SystemColors.Rubber;
            line.SetFixColor(c);

            line.LayoutID = 0;
            line.Visible = true;

            var prim = new Primitives.Rectangle();
            prim.PenColor = PenColor.ColorNoneChange;
            prim.PenWidth = PenWidth.ThickLinesWidth;
            prim.PenPattern = PenPattern.DashedLine1;

            //矩形を設定
            prim.Shape = rectangle;
            line.Add(prim);

            base.AddRubberItem(line);
        }

        //対角線になる２点から矩形を算出する
        private Rectangle GetRectangle(SelectedPoint p1, SelectedPoint p2)
        {
            Rectangle rect = new Rectangle();

            // The orientation comes from the second point. Both points are mapped into that plane
            // to get the sizes; plane coordinates (100, 50) and (400, 250) give width 300 and
            // height 200.
            rect.Normal = p2.Normal;
            rect.Vector = p2.Vector;

            //矩形の平面の行列
            Matrix matrix = Matrix.ToPlane(rect.Normal, rect.Vector);

            Point tmp = p1.Point * matrix;
            Point tmp2 = p2.Point * matrix;

            //矩形サイズ
            rect.Width = System.Math.Abs(tmp.X - tmp2.X);
            rect.Height = System.Math.Abs(tmp.Y - tmp2.Y);

            //矩形の中心点
            if (!p2.Viewport.PointReviseOnPaper)
            {
                // Unless the viewport revises points on paper, both points are projected onto the
                // plane through the origin with the viewport's base plane normal before the
                // midpoint is taken. Otherwise the raw midpoint is used.
                var projectPoint1 = Plane.Project(Point.Empty, p2.Viewport.BasePlaneNormal, p1.Point);
                var projectPoint2 = Plane.Project(Point.Empty, p2.Viewport.BasePlaneNormal, p2.Point);
                var center = (projectPoint1 + projectPoint2) * 0.5;
                rect.Center = center;
            }
            else
            {
                var center = (p1.Point + p2.Point) * 0.5;
                rect.Center = center;
            }

            System.GC.KeepAlive(this);
            return rect;
        }

        //指定された経路に繋がっている支持のうち、配置点にあるものを取得する
        private List<Support> FindSupports(FacilityEntity route, Point s, Point e, Point supportPoint, bool antiseismicSupport)
        {
            List<Support> supports = new List<Support>();

            // Only supports linked to the route are candidates. With no links, the result is an
            // empty list.
            var links = route.GetLinkedList();
            if (links != null && links.Count != 0)
            {
                foreach (var id in links)
                {
                    var support = FindEntity(id) as Support;
                    if (support == null)
                    {
                        continue;
                    }

                    //種別判定
                    if (antiseismicSupport)
                    {
                        //対象は耐震支持
                        if (!support.IsAntiseismicSupport)
                        {
                            // Antiseismic placement matches only antiseismic supports. Standard
                            // placement matches every support except antiseismic ones that use own
                            // weight.
                            continue;
                        }
                    }
                    else
                    {
                        if (support.IsAntiseismicSupport)
                        {
                            if (support.UseOwnWeight)
                            {
                                continue;
                            }
                        }
                    }

                    //配置点にあるか
                    Point p = default(Point);
                    if (support.TryGetSupportRoutePoint(route, ref p))
                    {
                        // A support counts only if its point on this route is near the requested
                        // point.
                        if (p.IsNear(supportPoint))
                        {
                            supports.Add(support);
                        }
                    }
                }

                System.GC.KeepAlive(this);
                return supports;
            }

            System.GC.KeepAlive(this);
            return supports;
        }

        //指定された経路に繋がっている支持のうち、配置点より始点側にあるものを近い順に取得する
        private List<Support> FindEdgeSupports(FacilityEntity route, Point s, Point e, Point supportPoint, bool antiseismicSupport)
        {
            List<Support> supports = new List<Support>();

            var links = route.GetLinkedList();
            if (links != null && links.Count != 0)
            {
                // The placement point's position along s to e as an interpolation value. Each
                // support's point is measured on the same scale.
                var distance = ValleLia.Math.Line.GetProjectInterpolater(s, e, supportPoint);

                var distanceList = new List<double>();
                foreach (var id in links)
                {
                    var support = FindEntity(id) as Support;
                    if (support == null)
                    {
                        continue;
                    }

                    //種別判定
                    if (antiseismicSupport)
                    {
                        //対象は耐震支持
                        if (!support.IsAntiseismicSupport)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (support.IsAntiseismicSupport)
                        {
                            if (support.UseOwnWeight)
                            {
                                continue;
                            }
                        }
                    }

                    Point p = default(Point);
                    if (support.TryGetSupportRoutePoint(route, ref p))
                    {
                        var iterpolate = ValleLia.Math.Line.GetProjectInterpolater(s, e, p);
                        // Supports past the placement point are skipped, but one at nearly the
                        // same value is kept.
                        if (iterpolate >= distance && !Calc.IsNearValue(iterpolate, distance))
                        {
                            continue;
                        }

                        //距離の小さい順に格納する
                        var index = distanceList.Count;
                        // Kept in ascending interpolation order, so index 0 is the one nearest s.
                        // Equal values keep arrival order.
                        for (int i = 0; i < distanceList.Count; i++)
                        {
                            if (distanceList[i] <= iterpolate)
                            {
                                continue;
                            }

                            index = i;
                            break;
                        }

                        supports.Insert(index, support);
                        distanceList.Insert(index, iterpolate);
                    }
                }

                System.GC.KeepAlive(this);
                return supports;
            }

            System.GC.KeepAlive(this);
            return supports;
        }
    }
}
