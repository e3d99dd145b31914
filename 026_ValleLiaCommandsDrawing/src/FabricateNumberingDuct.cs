/*
 * The command assigns a system name and a running number to ducts and duct fittings, in one of
 * three modes: one entity per pick, every eligible entity on the route between two picked
 * entities, or every node that a container's NumberingAll returns for one picked entity.
 * OnInitialize builds both panels and fills datas, a SystematicsDuct cache built from the entities
 * already numbered in the drawing. Each pick passes the IsNumberingEnable filter and then goes to
 * OnSelectChangedEntity, which calls a SetNumber overload. The edits are then either flushed, or
 * cancelled and followed by a rebuild of the cache, the panel list and the labels. Labels are
 * "name-number" rubber texts kept in rubberItems, and ShowRubber rebuilds all of them after every
 * commit, undo or panel edit.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 配管編番印刷クラス
    /// </summary>
    public class FabricateNumberingDuct : Command
    {
        /// <summary>
        /// Cache of numbered entities grouped by system name and number. CreateSystematics refills
        /// this one instance, and the panel receives it in its constructor and through
        /// SetSystematics. SetNumber reads it through Find and GetSameShape and adds every entity
        /// it numbers to it.
        /// </summary>
        public SystematicsDuct datas;

        /// <summary>
        /// UIパネルクラス
        /// </summary>
        private FabricateNumberingDuctPanel panel;

        /// <summary>
        /// UIターゲットパネルクラス
        /// </summary>
        private FabricateNumberingDuctTargetPanel panelTarget;

        /// <summary>
        /// アイテム選択オブジェクト
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// ラバーアイテム
        /// </summary>
        private List<RubberOfRouteText> rubberItems;

        /// <summary>
        /// DctoryList
        /// 編番対象配管種類
        /// </summary>
        private List<string> numberingDuctTypes;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FabricateNumberingDuct()
        {
        }

        /// <summary>
        /// コマンド初期処理
        /// </summary>
        /// <param name="cmd">コマンド名配列</param>
        /// <param name="args">コマンド構文配列</param>
        /// <param name="selectEntity">初期選択オブジェクト</param>
        /// <returns>true:成功 flase:失敗</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The incoming selection is discarded, because picks are collected in the command's
            // own selectEntity, created below.
            selectEntity.Clear();

            // 編番対象配管種類を取得
            this.numberingDuctTypes = Application.EntityInfos.GetNumberingDuctTypes();

            // datas must exist before CreateSystematics fills it and before the panel is built
            // around it.
            this.datas = new SystematicsDuct();

            // 配管情報の生成
            this.CreateSystematics();

            // The panel is given the same datas instance that this command keeps rebuilding.
            this.panel = new FabricateNumberingDuctPanel(this.datas);
            this.panelTarget = new FabricateNumberingDuctTargetPanel();
            // Edits made in the panel's system list come back through UpdateSystematics, which
            // writes them onto the entities.
            this.panel.UpdateSystematics += this.UpdateSystematics;

            // Changing the target mode clears the current picks, so a half-finished two-point pick
            // is not carried into another mode.
            this.panelTarget.RadioChanged += this.RadioChanged;

            this.AddPanel(this.panelTarget, 10);
            this.AddPanel(this.panel, 10);

            // 範囲選択禁止
            this.selectEntity = new SelectEntity();
            // Range and group selection are turned off so that each pick adds exactly one entry,
            // which matches the indexed reads selectEntity[0] and selectEntity[1] in
            // OnSelectChangedEntity.
            this.selectEntity.EnabledSelectRange = false;
            this.selectEntity.EnabledSelectGroup = false;
            this.selectEntity.EnabledMiniBar = false;

            // ラバー生成
            this.rubberItems = new List<RubberOfRouteText>();

            // Initialization always reports success.
            return true;
        }

        /// <summary>
        /// コマンド開始時処理
        /// </summary>
        public override void OnStart()
        {
            // 編番番号参照
            this.ShowRubber();

            this.OperationMessage = "指定要编号的风管";

            // The labels for existing numbers are already shown by the time the command's
            // selection object is handed over as SelectItem.
            this.SelectItem = this.selectEntity;
        }

        /// <summary>
        /// コマンド終了時処理
        /// </summary>
        public override void OnEnd()
        {
            // 編番番号表示削除
            this.DeleteRubber();

            // DummySelectEntityクリア
            this.ClearDummySelectEntity();

            // 現在選択オブジェクトを初期化する
            this.selectEntity.Clear();
        }

        /// <summary>
        /// コーマンド アクティブモード変更
        /// 2D⇔3D変更時・アクティブシェイプ変更時に使用
        /// </summary>
        public override void OnModeChanged()
        {
            // A first point picked before a 2D/3D or active-shape change is dropped instead of
            // being paired with a pick made after it.
            this.selectEntity.Clear();
        }

        /// <summary>
        /// Ender入力時処理
        /// </summary>
        public override void OnEnter()
        {
            // コマンド終了
            this.CommandEnd();
        }

        #region Enter Status

        /// <summary>
        /// Enter is always available and simply ends the command.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // 選択状態に関係なく常に enabled
            status.Enabled = true;
        }

        #endregion

        /// <summary>
        /// Back入力時処理
        /// </summary>
        public override void OnBack()
        {
            // 1つ前の状態に戻る、使用できるか否か
            if (this.FlushCount > 0)
            {
                // 1つ前の状態に戻す
                this.Undo();
                // After the undo, the labels, the cache and the panel list are all rebuilt from
                // the restored drawing, because entity numbers may have changed.
                this.Invalidate();

                // 番号表示の表示
                this.ShowRubber();

                this.CreateSystematics();

                // The panel is refreshed only after the cache has been rebuilt, so it shows the
                // restored numbers.
                this.panel.SetSystematics(this.datas);
            }
            else
            {
                // コマンドは継続、再度初めから
                this.ReSelectOnEnd = true;

                // コマンド終了
                this.CommandEnd();
            }
        }

        #region Back Status

        /// <summary>
        /// Back is always available. When there is nothing left to undo, it ends the command with
        /// ReSelectOnEnd set instead of undoing.
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            // 選択状態に関係なく常に enabled
            status.Enabled = true;
        }

        #endregion

        #region ContextPanel

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel is built around the two live panels, not copies of them.
            FabricateNumberingDuctContextPanel panel =
                new FabricateNumberingDuctContextPanel(this.panel, this.panelTarget);

            contextForm.Panel = panel;
        }

        #endregion

        /// <summary>
        /// 配管番号付与処理フィルタリング
        /// </summary>
        /// <param name="entity">指定オブジェクト</param>
        /// <returns>true:成功 false:失敗(フィルターアウト)</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Anything that is not a FacilityEntity is rejected. Other entities get the same
            // eligibility test that SetNumber's callers later apply to each route member.
            if (!(entity is FacilityEntity))
            {
                return false;
            }

            return this.IsNumberingEnable(entity);
        }

        /// <summary>
        /// 配管番号付与処理
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // 配管番号付与したか否か
            bool setNumbered = false;

            // The panel number before this pick, put back if the pick is rolled back.
            short systematicNumber = this.panel.SystematicNumber;

            // With an empty selection nothing is numbered, so setNumbered stays false and the
            // rollback branch below still runs.
            if (this.selectEntity.Count > 0)
            {
                // Messages left over from earlier picks are cleared, so the flush below reports
                // only this pick.
                Message.Stock.Clear();

                // The target panel selects one of three modes: two-point route, single entity, or
                // otherwise the whole container run.
                if (this.panelTarget.IsArea())
                {
                    // 2点指定

                    if (this.selectEntity.Count <= 1)
                    {
                        // Only the first of the two points has been picked. The method returns
                        // before the flush, the cancel and the selection clear, so that pick stays
                        // selected until the second one arrives.
                        return;
                    }

                    // 配管番号付与
                    if (this.SetNumber(
                        this.selectEntity[0].Entity,
                        this.selectEntity[1].Entity,
                        this.selectEntity[1].Viewport))
                    {
                        this.panel.SetComboBox();
                        setNumbered = true;
                    }
                }
                else if (this.panelTarget.IsSingle())
                {
                    // A fresh duplicate-tracking set for this single numbering call.
                    DbEntities countUpEntities = new DbEntities();
                    if (this.SetNumber(this.selectEntity[0].Entity, countUpEntities, true))
                    {
                        this.panel.SetComboBox();
                        setNumbered = true;
                    }
                }
                else
                {
                    // In whole-run mode only the first picked entity is used.
                    if (this.SetNumberAll(this.selectEntity[0].Entity))
                    {
                        this.panel.SetComboBox();
                        setNumbered = true;
                    }
                }
            }

            // The flush runs on both success and failure, so the errors written by SetNumber reach
            // the user.
            Message.Stock.Flush();

            if (setNumbered)
            {
                // Keeps every entity edit made during this pick.
                this.FlushUpdateEntities();

                this.ShowRubber();
            }
            else
            {
                // Discards all entity edits from this pick, including ones made before a later
                // failure. For example, in two-point mode, if the third route member fails, the
                // two members already numbered lose their numbers again.
                this.CancelUpdateEntities();

                // The cached systematics, the panel list and the labels are rebuilt from the
                // restored drawing, and the panel number goes back to its value before the pick.
                this.CreateSystematics();

                this.panel.SystematicsUpdate();

                // SetNumber may already have advanced the panel number. For example, the panel was
                // at 5, two entities took 5 and 6, a third failed, and the counter at 7 returns to
                // 5.
                this.panel.SystematicNumber = systematicNumber;

                this.ShowRubber();
            }

            // The selection is cleared after every completed pick, so the next pick starts a new
            // operation.
            this.selectEntity.Clear();
        }

        /// <summary>
        /// 配管番号付与処理
        /// </summary>
        /// <param name="entityS">始点オブジェクト</param>
        /// <param name="entityE">終点オブジェクト</param>
        /// <param name="viewport">指定ビューポート</param>
        /// <returns>true:成功 false:失敗</returns>
        private bool SetNumber(DbEntity entityS, DbEntity entityE, Viewport viewport)
        {
            // The name is checked before the route is collected or cleared, so a missing name
            // changes nothing.
            if (string.IsNullOrEmpty(this.panel.SystematicName))
            {
                Message.Stock.Error("请输入系统名。");

                return false;
            }

            FacilityEntity facS = entityS as FacilityEntity;
            FacilityEntity facE = entityE as FacilityEntity;

            if (facS != null && facE != null)
            {
                // The route is taken in the viewport of the second pick.
                DbEntities entities = facS.GetRouteBetween(facE, viewport);

                // One duplicate set is shared by the start entity, the route members and the end
                // entity, so an entity that is both an endpoint and a route member is numbered
                // once.
                DbEntities countUpEntities = new DbEntities();

                // In overwrite mode, existing numbers on the route and on both endpoints are
                // cleared first, so they can be renumbered in sequence.
                if (this.panel.OverWrite)
                {
                    // 上書きモードの場合、選択中の配管要素の配管番号をクリアを行う

                    foreach (DbEntity ent in entities.Values)
                    {
                        if (this.IsNumberingEnable(ent))
                        {
                            FacilityEntity fac = ent as FacilityEntity;

                            if (fac != null)
                            {
                                fac.ClearFabricate(false);
                            }
                        }
                    }

                    if (this.IsNumberingEnable(facS))
                    {
                        facS.ClearFabricate(false);
                    }

                    if (this.IsNumberingEnable(facE))
                    {
                        facE.ClearFabricate(false);
                    }

                    // The cache is rebuilt after clearing so that Find and GetSameShape no longer
                    // see the numbers just removed.
                    this.CreateSystematics();
                }

                // The order is start, then route members, then end, so the numbers rise from start
                // to end. For example, with the panel at 1 and no shape reuse, the start gets 1,
                // two route members get 2 and 3, and the end gets 4. The first failure returns at
                // once and leaves the rest unnumbered.
                if (this.IsNumberingEnable(facS) && !this.SetNumber(facS, countUpEntities, true))
                {

                    return false;
                }

                if (entities != null)
                {
                    foreach (DbEntity ent in entities.Values)
                    {
                        if (this.IsNumberingEnable(ent) && !this.SetNumber(ent, countUpEntities, true))
                        {
                            return false;
                        }
                    }
                }

                if (this.IsNumberingEnable(facE) && !this.SetNumber(facE, countUpEntities, true))
                {
                    return false;
                }

                return true;
            }
                
            // If either pick is not a FacilityEntity, nothing is numbered.
            return false;
        }

        /// <summary>
        /// 配管番号付与処理
        /// </summary>
        /// <param name="entity">指定オブジェクト</param>
        /// <param name="setNumberEntities">配管番号設定済み配列</param>
        /// <param name="countUp">カウントアップ </param>
        /// <returns>true:成功 false:失敗 指定オブジェクト</returns>
        private bool SetNumber(DbEntity entity, DbEntities setNumberEntities, bool countUp)
        {
            // Without a duplicate set the entity cannot be tracked, so the call fails.
            if (setNumberEntities == null)
            {
                return false;
            }

            // 同じ配管を複数処理しない
            if (setNumberEntities.Contains(entity.ID))
            {
                // An entity already handled in this operation counts as success but is left
                // untouched, so the panel counter does not advance for it again.
                return true;
            }
            else
            {
                // The entity is recorded before the checks below, so it counts as handled for this
                // set even if a check then fails.
                setNumberEntities.Add(entity);
            }
            
            if (string.IsNullOrEmpty(this.panel.SystematicName))
            {
                Message.Stock.Error("请输入系统名。");

                return false;
            }

            FacilityEntity fac = entity as FacilityEntity;

            if (fac == null)
            {
                return false;
            }

            // 指定した配管が編番済みの場合、無視する
            if (!this.panel.OverWrite && fac.FablicateDuctUnit && !string.IsNullOrEmpty(fac.SystematicName))
            {
                // Without overwrite, an entity that already has both the fabrication flag and a
                // system name is rejected.
                Message.Stock.Error("指定了编过号的配管，无法覆盖。");

                return false;
            }

            // 配管が他の系統に配置されている場合、リストから外す
            if (!string.IsNullOrEmpty(fac.SystematicName))
            {
                // An entity that already belongs to a system is taken out of the cache under its
                // old name and number, and its numbering is cleared, before it is placed in the
                // new group.
                this.datas.Remove(fac.SystematicName, fac.SystematicNumber, fac.ID);
                fac.ClearFabricate(false);
            }

            // 同じ系統・同じ編番を探す
            FabricateDuct fd = this.datas.Find(this.panel.SystematicName, this.panel.SystematicNumber);
            if (fd != null)
            {
                // 同じ系統に加工内容の違うものが入っていたらエラー
                if (!(fd.IsSameShape(fac.GetFabricateDuctUnit()) && fd.IsSameMethod(fac)))
                {
                    // The number is already in use by an entity with a different shape or
                    // fabrication method, so this entity cannot share it.
                    Message.Stock.Error("相同系统中存在编号内容不同的配管，请指定其他编号。");
                    return false;
                }
            }

            // A local copy, because GetSameShape may replace it through ref with the number of a
            // matching group.
            short systematicNumber = this.panel.SystematicNumber;

            // 同じ加工内容の場合は同じ編番を付与する
            if (this.panel.Overlap)
            {
                // With Overlap on, an entity that matches an existing group in this system can
                // take that group's number instead of the panel's.
                this.datas.GetSameShape(fac, this.panel.SystematicName, ref systematicNumber);
            }

            // 配管情報の更新
            fac.SystematicName = this.panel.SystematicName;
            fac.SystematicNumber = systematicNumber;
            fac.FablicateDuctUnit = true;
            // Registering the entity at once lets later entities in the same pick find it through
            // Find and GetSameShape.
            this.datas.Add(fac);

            // ラバーアイテム追加
            this.AddRubber(fac);

            // The counter advances only when the entity received the panel's number. For example,
            // with the panel at 7 and GetSameShape returning 3, the entity gets 3, the panel stays
            // at 7, and an information message is queued instead.
            if (countUp)
            {
                if (fac.SystematicNumber == this.panel.SystematicNumber)
                {
                    this.panel.Increment();
                }
                else if (this.panel.Overlap)
                {
                    Message.Stock.Information("系统中发现了加工内容相同的对象，修改成相同编号。");
                }
            }

            return true;
        }

        /// <summary>
        /// 配管番号付与処理
        /// </summary>
        /// <param name="entity">指定オブジェクト</param>
        /// <returns>true:成功 false:失敗 指定オブジェクト</returns>
        private bool SetNumberAll(DbEntity entity)
        {
            if (string.IsNullOrEmpty(this.panel.SystematicName))
            {
                Message.Stock.Error("请输入系统名。");

                return false;
            }

            if (entity == null)
            {
                return false;
            }

            FacilityEntity fac = entity as FacilityEntity;
            if (fac == null)
            {
                return false;
            }

            // An entity that belongs to no container is numbered on its own, as in single mode.
            if (fac.ContainerID == 0)
            {
                DbEntities countUpEntities = new DbEntities();

                return this.SetNumber(entity, countUpEntities, true);
            }

            // The container must exist and must list this entity as one of its nodes. Otherwise
            // nothing is numbered.
            Container container = this.FindEntity(fac.ContainerID) as Container;
            if (container != null && container.Nodes.Find(fac.ID) != null)
            {
                // 上書きモードの場合、指定対象中の配管要素の編番をクリアする
                if (this.panel.OverWrite)
                {
                    // In overwrite mode, the route is collected in both directions, with boxes and
                    // without junctions, so that the numbers on it can be cleared before
                    // renumbering.
                    DbEntities entities = fac.GetRouteWithParameter(
                        this.CurrentViewport, new GetRouteArg()
                        {
                            UpperFlag = true,
                            LowerFlag = true,
                            JunctionFlag = false,
                            BoxFlag = true,
                        });

                    if (this.IsNumberingEnable(fac))
                    {
                        fac.ClearFabricate(false);
                    }

                    foreach (DbEntity ent in entities.Values)
                    {
                        FacilityEntity entFac = ent as FacilityEntity;
                        if (entFac == null)
                        {
                            continue;
                        }

                        if (this.IsNumberingEnable(entFac))
                        {
                            entFac.ClearFabricate(false);
                        }
                    }

                    // The cache is rebuilt so that the cleared numbers no longer count as in use.
                    this.CreateSystematics();
                }

                List<ContainerNode> numberingList = null;
                // NumberingAll fills numberingList with the nodes to number. If it returns false,
                // no entity is numbered.
                if (container.NumberingAll(fac, ref numberingList, false, false))
                {
                    // The order of the list decides the order of the numbers.
                    this.SetNumberAll_Normal(numberingList);

                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// 配管番号付与処理 通常付与呼び出し
        /// </summary>
        /// <param name="numberingList">配管番号付与リスト</param>
        /// <returns>true:成功 false:失敗</returns>
        private bool SetNumberAll_Normal(List<ContainerNode> numberingList)
        {
            if (numberingList == null)
            {
                return false;
            }

            DbEntities countUpEntities = new DbEntities();

            // 配管番号付与されているリストを先に作成し、同じ配管を複数回付与しない
            foreach (ContainerNode node in numberingList)
            {
                // A node with ID 0 has no entity to number.
                if (node.ID == 0)
                {
                    continue;
                }

                // Nodes whose entity cannot be found, or that fail the eligibility test, are
                // skipped.
                DbEntity ent = this.FindEntity(node.ID);
                if (ent != null && this.IsNumberingEnable(ent))
                {
                    // A failure on one node does not stop the loop or the result, so this method
                    // returns true whenever the list is not null. The shared set keeps a node that
                    // appears twice from being numbered twice.
                    this.SetNumber(ent, countUpEntities, true);
                }
            }

            return true;
        }

        #region 内部関数

        /// <summary>
        /// RadioButtonSelect変更
        /// </summary>
        /// <param name="sender">指定オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void RadioChanged(object sender, System.EventArgs e)
        {
            // Same effect as the mode-change handler: pending picks are dropped.
            this.selectEntity.Clear();
        }

        /// <summary>
        /// 配管編番付与可否 判定
        /// </summary>
        /// <param name="entity">指定オブジェクト</param>
        /// <returns>true:付与可能 false:付与不可能</returns>
        private bool IsNumberingEnable(DbEntity entity)
        {
            // The tests run in order, and the first one that fails rejects the entity. Only
            // facility entities can be numbered.
            if (entity is FacilityEntity fac)
            {
                // 配管
                if (fac.IsPipe()
                    // 電線管
                    || fac.IsElectric()
                    // 円形ダクトパーツ類
                    || fac.IsCircleDuctParts()
                    // フレキシブル継
                    || fac.IsFlexibleDuct())
                {
                    return false;
                }

                // ルートの場合、長さ０・反転ＯＮは対象外
                if (fac.IsRoute())
                {
                    if (fac.IsRouteZeroLength())
                    {
                        return false;
                    }

                    // This is an exact type comparison, so the inversion test applies only to Duct
                    // itself and not to its subclasses.
                    if (fac.GetType() == typeof(Duct) && ((Duct)fac).IsInversionRoute())
                    {
                        return false;
                    }
                }

                // 一点指定の場合は、対象外
                if (!this.panelTarget.IsSingle())
                {
                    // 対象外のエンティティ情報の判定
                    if (!this.IsNumberingByEntityMask(fac))
                    {
                        // Outside single mode, the entity must also be one of the types ticked in
                        // the target panel.
                        return false;
                    }
                }

                // 非表示設定のものは対象外
                if (this.CurrentViewport != null && fac.canSingleDepiction(this.CurrentViewport))
                {
                    // This test runs only when there is a current viewport.
                    return false;
                }

                // エッジフランジ・エッジワイヤー・ダンパー・風量表示・短管・消音エルボ・サイレンサーは、
                // 長方形ダクトに接続されていない場合は対象外
                if ((fac.IsEdgeFlange()
                    || fac.IsEdgeWovenWire()
                    || fac.GetType() == typeof(Damper)
                    || fac.GetType() == typeof(AirVolume)
                    || fac.GetType() == typeof(ShortPipe)
                    || fac.GetType() == typeof(SilentElbow)
                    || fac.GetType() == typeof(Silencer))
                    && (fac.ChainedItem1 == null || fac.ChainedItem1.Size.IsRectDuctType() == false))
                {
                    // 接続部材がないもの・長方形ダクト以外は対象としない
                    return false;
                }

                // 自在吹出口は、円はずす
                if (fac.EntityType == "Facility.Canvas.Canvas")
                {
                    // A Canvas is checked by its extended type, and because of the else below,
                    // other canvases skip the numberingDuctTypes list.
                    if (((Canvas)fac).GetEntityTypeEx() == "Facility.Canvas.CircleCanvas")
                    {
                        return false;
                    }
                }
                // ファイル定義無い時は中止する
                else if (!this.numberingDuctTypes.Contains(fac.EntityType))
                {
                    // Every other entity type must appear in the list read from EntityInfos in
                    // OnInitialize.
                    return false;
                }

                // 上書き設定が無い時は、既に設定されている編番をそのまま使う
                if (!this.panel.OverWrite)
                {
                    // Without overwrite, entities that already carry a system name are filtered
                    // out here, before SetNumber is called.
                    if (!string.IsNullOrEmpty(fac.SystematicName))
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 配管情報を生成する
        /// </summary>
        private void CreateSystematics()
        {
            // The drawing is queried through datas' own callback first, then the cache is emptied
            // and refilled with the result.
            DbEntities facilityEntities =
                this.FindEntities(this.datas.FindEntitiesCallbackNumberinged);
            this.datas.Clear();
            this.datas.Add(facilityEntities);
        }

        /// <summary>
        /// パネルから渡された Systematics で配管情報を更新する
        /// </summary>
        /// <param name="sms">SystematicsDuct オブジェクト</param>
        private void UpdateSystematics(SystematicsDuct sms)
        {
            // A null set from the panel is ignored.
            if (sms == null)
            {
                return;
            }

            bool updated = false;

            foreach (SystematicDuct sm in sms.SystematicsDic.Values)
            {
                foreach (FabricateDuct fd in sm.GetList())
                {
                    // Only groups or entries flagged Update are applied. A Delete flag on either
                    // the group or the entry clears the entity's numbering. Otherwise the entity
                    // takes the entry's name and number.
                    if (sm.Update || fd.Update)
                    {
                        foreach (FacilityEntity fac in fd.Entities)
                        {
                            // 変更あり
                            updated = true;

                            if (!sm.Delete && !fd.Delete)
                            {
                                fac.SystematicName = fd.Name;
                                fac.SystematicNumber = fd.Number;
                                fac.FablicateDuctUnit = true;
                            }
                            else
                            {
                                fac.ClearFabricate();
                            }
                        }
                    }
                }
            }

            // Nothing is committed or refreshed unless at least one entity was touched.
            if (updated)
            {
                this.FlushUpdateEntities();

                this.CreateSystematics();

                // 配管編番更新
                this.panel.SetSystematics(this.datas);

                // 配管番号更新
                this.ShowRubber();
            }
        }

        #endregion

        #region 配管番号表示

        /// <summary>
        /// 配管番号表示
        /// </summary>
        private void ShowRubber()
        {
            // All tracked labels are removed before new ones are added, so repeated calls never
            // leave duplicates.
            foreach (RubberOfRouteText rubber in this.rubberItems)
            {
                this.RemoveRubberItem(rubber);
            }

            this.rubberItems.Clear();

            // Without a current viewport, every label is removed and none is added.
            if (this.CurrentViewport != null)
            {
                DbEntities entities = this.FindEntities(this.datas.FindEntitiesCallbackNumberinged);

                foreach (DbEntity ent in entities.Values)
                {
                    // Only entities drawn in the current viewport get a label.
                    if (ent.IsDraw(this.CurrentViewport))
                    {
                        this.AddRubber(ent);
                    }
                }
            }
        }

        /// <summary>
        /// 配管番号追加
        /// </summary>
        /// <param name="ent">指定オブジェクト</param>
        private void AddRubber(DbEntity ent)
        {
            if (ent != null)
            {
                RubberOfRouteText rubber;

                // The exact Duct type gets a label along its own axis. Every other entity,
                // including Duct subclasses, gets the facility label.
                if (ent.GetType() == typeof(Duct))
                {
                    rubber = this.GetDuctRubberItem(ent);
                }
                else
                {
                    rubber = this.GetFacilityRubberItem(ent);
                }

                // A null label, for a hidden or unnumbered entity, is neither added nor tracked.
                if (rubber != null)
                {
                    this.AddRubberItem(rubber);

                    this.rubberItems.Add(rubber);
                }
            }
        }

        /// <summary>
        /// 配管番号削除
        /// </summary>
        private void DeleteRubber()
        {
            // Used on command end. Every label this command added is removed.
            foreach (RubberOfRouteText rubber in this.rubberItems)
            {
                this.RemoveRubberItem(rubber);
            }

            this.rubberItems.Clear();
        }

        /// <summary>
        /// ダクトの配管番号取得
        /// </summary>
        /// <param name="ent">指定オブジェクト</param>
        /// <returns>成功:配管番号追加情報 失敗:null</returns>
        private RubberOfRouteText GetDuctRubberItem(DbEntity ent)
        {
            Duct duct = ent as Duct;
            // A duct needs only a system name to get a label. Unlike the facility label, the
            // FablicateDuctUnit flag is not checked.
            if (duct != null && !string.IsNullOrEmpty(duct.SystematicName))
            {
                if (duct.ContainsHideAreas(this.CurrentViewport))
                {
                    return null;
                }

                var sp = duct.StartPoint;
                var ep = duct.EndPoint;
                // The label runs from start point to end point with the text name-number. For
                // example, name SA and number 3 give SA-3.
                var rt = new RubberOfRouteText(sp, ep, duct.SystematicName + "-" + duct.SystematicNumber)
                {
                    DuctMode = true,
                    TargetID = ent.ID,
                    DrawingTargetIDOnly = true,
                    DispTriangle = true,
                };
                return rt;
            }

            return null;
        }

        /// <summary>
        /// 非ダクトの配管番号取得
        /// </summary>
        /// <param name="ent">指定オブジェクト</param>
        /// <returns>成功:配管番号追加情報 失敗:null</returns>
        private RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
        {
            FacilityEntity fac = ent as FacilityEntity;
            // A facility entity needs both the fabrication flag and a system name to get a label.
            if (fac != null && fac.FablicateDuctUnit && !string.IsNullOrEmpty(fac.SystematicName))
            {
                if (this.CurrentViewport != null && fac.ContainsHideAreas(this.CurrentViewport))
                {
                    return null;
                }

                // Starting ep at sp makes a zero-length span, which the IsNear test below replaces
                // with a span around the route base point.
                var sp = fac.BasePoint;
                var ep = sp;

                var vs = fac.Vector;

                if (fac.ChainedItem1 != null)
                {
                    // The label follows the reverse of the first connected item's direction. If a
                    // second connected item is not parallel to it, as at a bend or branch, the
                    // label falls back to the X axis, mapped back through the viewport.
                    vs = -fac.ChainedItem1.Vector;
                    if (fac.ChainedItem2 != null && !fac.ChainedItem2.Vector.IsParallel(vs))
                    {
                        vs = Point.XVector;
                        if (this.CurrentViewport != null)
                        {
                            vs *= this.CurrentViewport.TransformReverseMatrix;
                        }
                    }
                }
                else if (fac.IsChamber() || fac.IsDuctBox())
                {
                    // Chambers and duct boxes with no connection also use the X axis, mapped
                    // through the viewport when there is one.
                    vs = Point.XVector;
                    if (this.CurrentViewport != null)
                    {
                        vs *= this.CurrentViewport.TransformReverseMatrix;
                    }
                }

                if (sp.IsNear(ep))
                {
                    var routePoint = fac.GetRouteInfomationBasePoint(true);

                    // The span reaches 10 times vs each side of the route base point. For example,
                    // with vs = (1,0,0) and the route point at x=100, the label runs from x=90 to
                    // x=110.
                    sp = routePoint - (vs * 10);
                    ep = routePoint + (vs * 10);
                }

                var rt = new RubberOfRouteText(sp, ep, fac.SystematicName + "-" + fac.SystematicNumber)
                {
                    DuctMode = true,
                    TargetID = ent.ID,
                    DrawingTargetIDOnly = true,
                    NoWidthCheck = true,
                };
                return rt;
            }

            return null;
        }

        /// <summary>
        /// 指定オブジェクトが配管番号付与対象であるか
        /// </summary>
        /// <param name="ent">指定オブジェクト</param>
        /// <returns>true:対象 false:対象外</returns>
        private bool IsNumberingByEntityMask(DbEntity ent)
        {
            // A Canvas is matched against the panel's type list by its extended type, and every
            // other entity by its EntityType.
            if (ent.EntityType == "Facility.Canvas.Canvas")
            {
                Canvas canvas = (Canvas)ent;

                return this.panelTarget.EntityTypes.Contains(canvas.GetEntityTypeEx());
            }
            else
            {
                return this.panelTarget.EntityTypes.Contains(ent.EntityType);
            }
        }


        #endregion
    }
}
