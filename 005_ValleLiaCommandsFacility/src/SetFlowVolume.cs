/*
 * Lets the user pick pipe or duct route ends, diffusers or equipment, writes an input flow (l/min)
 * or air volume (m³/h) onto the entities the picks lead to, and shows the resulting volumes as
 * text rubbers in the view. OnInitialize builds the panel, the primitive rubber and the shared
 * lists; every later pick, panel change or Enter goes through UpdateVolumeData. UpdateVolumeData
 * gathers the picked entities into the entities field and, in setting or clear mode, has
 * SetFlowVolumeEdge walk the container nodes through SetFlowBranch, SetFlowParent and
 * SetInputVolume to write input values. It then passes entities, flowDisps and hideRubberEntIDs to
 * Calc_UpdateVolumeData. ShowRubber rebuilds the text labels from those fields, and SetFlowRubber
 * draws flow marks for the IDs in flowDisps. ductMode is fixed in OnInitialize and decides in
 * every method whether air-volume or flow-volume properties are read and written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
    public partial class SetFlowVolume : Command
    {
        public SetFlowVolume()
            : base()
        {
            ;
        }

        #region メンバー変数

        /// <summary>
        /// コンパネ
        /// </summary>
        private SetFlowVolumePanel panel;

        /// <summary>
        /// 選択エンティティ
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// 流量を表記する対象の配管
        /// </summary>
        private DbEntities entities;

        /// <summary>
        /// ラバー表示文字配列
        /// </summary>
        private List<RubberOfRouteText> rubberItems;

        /// <summary>
        /// ダクトモードかどうか
        /// </summary>
        private bool ductMode;

        /// <summary>
        /// 流量表示を行う配管IDリスト
        /// </summary>
        private List<uint> flowDisps;

        /// <summary>
        /// 流量表示ラバー
        /// </summary>
        private RubberOfPrimitive rubber;

        /// <summary>
        /// 非表示にするラバーのエンティティIDリスト
        /// </summary>
        private Dictionary<uint, uint> hideRubberEntIDs;

        /// <summary>
        /// 範囲選択されたかどうか
        /// </summary>
        private bool selectedByRange;

        #endregion

        #region コマンドステータス
        /// <summary>
        /// コマンドステータス
        /// </summary>
        /// <param name="cmd3">ダクトか配管を示すコマンド。</param>
        /// <param name="selectEntity">選択エンティティ</param>
        /// <param name="status">コマンドステータス</param>
        public static void OnCommandStatus(string cmd3, SelectEntity selectEntity, CommandStatus status)
        {
            //使用可能に設定
            status.Exists = true;
            // The command starts disabled; with a selection it becomes enabled only when some
            // selected facility entity accepts a diffuser air volume or matches the command kind
            // ("Duct" with a duct, "Pipe" with a pipe). With nothing selected it is enabled so the
            // user can pick afterwards.
            status.Enabled = false;

            //選択エンティティあり
            if (selectEntity.Count > 0)
            {
                FacilityEntity ent;
                // Nothing in the loop sets Enabled back to false, so once any entity matches, the
                // result stays true whatever the remaining entities are.
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    ent = selectEntity[i].Entity as FacilityEntity;
                    if (null == ent)
                    {
                        // Non-facility entities in the selection never enable the command.
                        continue;
                    }
                    //装置、制気口の流量入力
                    if (ent.CanSetAirVolumeDiffuser())
                    {
                        status.Enabled = true;
                        // A diffuser or equipment match decides the result at once, so the loop
                        // stops here.
                        break;
                    }
                    //ダクト流量入力
                    //配管流量入力
                    if ((cmd3 == "Duct" && ent.IsDuct()) || (cmd3 == "Pipe" && ent.IsPipe()))
                    {
                        // A pipe or duct match does not break the loop; the later passes can only
                        // confirm the true value.
                        status.Enabled = true;
                    }
                }
            }
            //選択エンティティなし
            else
            {
                //使用可能に設定
                status.Enabled = true;
            }
        }
        #endregion

        #region コマンドイベント
        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">選択エンティティ</param>
        /// <returns>成功したらtrue、失敗したらfalse</returns>

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Keeps the selection set so that OnStart can bind it to SelectItem and so that every
            // UpdateVolumeData call can read the current picks from it.
            this.selectEntity = selectEntity;

            //簡易選択モジュールを使用しない
            selectEntity.EnabledSelectModule = false;

            //オブジェクトスタートフラグON、終了時のEndメッセージ送出しない
            if (selectEntity.Count > 0)
            {
                // With entities already picked when the command starts, ObjectStart makes panel
                // edits preview at once (FlowVolumeChanged) and makes OnEnter end the command
                // after a single update.
                ObjectStart = true;
                EnterByObjectStart = false;
            }

            //ダクトモードかどうかをセット
            if (cmd.Length > 3 && cmd[3] == "Duct")
            {
                // ductMode stays false (pipe mode) unless a fourth command word exists and equals
                // "Duct"; the value is not changed anywhere else, so one run of the command stays
                // in a single mode.
                ductMode = true;
            }

            // One shared primitive rubber holds the flow marks. It is registered once here and
            // later only cleared, refilled and hidden or shown, never removed.
            rubber = new RubberOfPrimitive();
            Color rubberColor = Application.SystemColors.Rubber;
            rubber.SetFixColor(rubberColor);
            rubber.Visible = false;
            AddRubberItem(rubber);

            //コンパネ追加
            panel = new SetFlowVolumePanel(cmd[3], ObjectStart);
            selectEntity.AppendMode = false;
            AddPanel(panel, 10);
            // Panel edits call FlowVolumeChanged, which refreshes the operation message and, when
            // entities are already picked, recomputes the preview.
            panel.FlowVolumeChanged += new EventHandler(FlowVolumeChanged);

            //ラバー文字初期化
            rubberItems = new List<RubberOfRouteText>();
            flowDisps = new List<uint>();
            hideRubberEntIDs = new Dictionary<uint, uint>();

            return true;
        }

        /// <summary>
        /// コマンドスタート
        /// </summary>
        public override void OnStart()
        {
            // A debug switch turns on rubber colouring for rubber entities; it does not change any
            // volume data.
            if (Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }
            // UpdateMessage reads panel.SettingMode and panel.ClearMode, so it depends on the
            // panel that OnInitialize creates.
            UpdateMessage();
            
            //選択セットを紐づける
            SelectItem = selectEntity;
        }

        /// <summary>
        /// コマンド終了
        /// </summary>
        public override void OnEnd()
        {
            // Teardown removes the text rubbers and empties and hides the primitive rubber. The
            // primitive rubber itself stays registered.
            DeleteRubber();
            selectEntity.Clear();
            ClearDummySelectEntity();
            rubber.Visible = false;
            rubber.Clear();
            // GC.KeepAlive keeps this command object reachable up to this point. The same call
            // ends many methods below and does not affect the results.
            GC.KeepAlive(this);

        }

        #region OnModeChanged メソッド

        /// <summary>
        /// モード変更
        /// </summary>
        public override void OnModeChanged()
        {
            // A mode change drops the current picks but leaves the rubbers and the entities field
            // as they are.
            selectEntity.Clear();
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// [Enter]押下
        /// </summary>
        public override void OnEnter()
        {
            //何も選択されていない
            if (selectEntity.Count == 0)
            {
                //コマンド終了
                CommandEnd();
            }
            //選択されている
            else
            {
                //表示等一括更新
                Application.Message.Stock.Clear();
                // The message stock is cleared before and flushed after the update, so the errors
                // that SetFlowVolumeEdge stocks (no end found) are shown once, after the entities
                // are committed. Passing false skips the flow marks here.
                UpdateVolumeData(false);
                // Commits the pending changes. Without this call the next CancelUpdateEntities in
                // UpdateVolumeData would discard them.
                FlushUpdateEntities();
                // The selection is cleared only after the commit; the entities field still holds
                // the committed set, so ShowRubber below can label it.
                selectEntity.Clear();
                Application.Message.Stock.Flush();
                ClearDummySelectEntity();

                //ラバー表示
                ShowRubber();

                //揚程、静圧再計算
                if (!ductMode)
                {
                    // The recalculation runs after the commit so that it sees the newly written
                    // input values: lifting head in pipe mode, static pressure in duct mode.
                    Calc_UpdateLiftingHeight();
                }
                else
                {
                    Calc_UpdateStaticPressure();
                }

                //選択エンティティがない間はコマンド終了しない
                if (ObjectStart)
                {
                    //コマンド終了
                    CommandEnd();
                }
            }
        }

        /// <summary>
        /// [Enter]押下時の稼動状態取得
        /// </summary>
        /// <param name="status">稼動状態格納先</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always available, because with nothing selected it simply ends the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [Back]押下
        /// </summary>
        public override void OnBack()
        {
            // The flow marks are hidden first, because they belong to the state that Undo or the
            // command end is about to leave.
            rubber.Visible = false;
            rubber.Clear();

            //流量を設定した
            if (FlushCount > 0)
            {
                //流量設定の取り消し
                Undo();

                //表示を更新する
                Invalidate();

                //対象取得
                ShowRubber();
            }
            //何も更新していない
            else
            {
                //選択設定が右クリックメニューならば、選択セットに入れなおす→オブジェクト発見できなかったら選択エンティティ復元
                ReSelectOnEnd = true;

                // Nothing was committed, so Back ends the command; ReSelectOnEnd asks for the
                // selection to be restored on the way out.
                CommandEnd();
            }
        }

        /// <summary>
        /// [Back]押下時の稼動状態取得
        /// </summary>
        /// <param name="status">稼動状態格納先</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available: it either undoes a commit or ends the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストフォーム表示
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel gets the same panel instance and the mode, so settings changed
            // there are the ones UpdateVolumeData reads.
            SetFlowVolumeContextPanel contextPanel = new SetFlowVolumeContextPanel(panel, ductMode);

            contextForm.Panel = contextPanel;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティ選択時
        /// </summary>
        /// <param name="entity">選択エンティティ</param>
        /// <returns>選択された場合はtrue、そうでなければfalse</returns>

        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Decides which entities the user may pick. Only facility entities qualify, and
            // equipment and diffusers that accept an air volume are accepted in either mode before
            // any pipe or duct test.
            FacilityEntity ent = entity as FacilityEntity;
            if (null == ent)
            {
                return false;
            }

            if (ent.CanSetAirVolumeDiffuser())
            {
                GC.KeepAlive(this);
                return true;
            }
            //配管モード、配管
            if (!ductMode && ent.IsPipe() == true)
            {
                GC.KeepAlive(this);
                return true;
            }
            else if (ductMode == true && ent.IsDuct() == true)
            {
                //チャンバー
                if (ent.IsChamber() == true && Calc_IsNoDivideChamber(ent) == false)
                {
                    return false;
                }

                if (ent.IsHood())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 選択状態変更処理
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            //パネル入力変更からではない場合
            if (!ObjectStart)
            {
                //流量表示IDリスト初期化
                ClearFlowDisp();

                //表示等一括更新
                Application.Message.Stock.Clear();
                UpdateVolumeData(false);
                FlushUpdateEntities();
                selectEntity.Clear();
                Application.Message.Stock.Flush();
                ClearDummySelectEntity();

                //ラバー表示
                rubber.Visible = false;
                rubber.Clear();
                ShowRubber();

                //流量表示ラバー表示してみる
                SetFlowRubber(flowDisps);

                //揚程、静圧再計算
                if (!ductMode)
                {
                    // Same recalculation as in OnEnter, run after the commit of this pick.
                    Calc_UpdateLiftingHeight();
                }
                else
                {
                    Calc_UpdateStaticPressure();
                }
            }
            else
            {
                // With pre-picked entities this is only a preview: nothing is flushed, and the
                // next UpdateVolumeData cancels it again. Only OnEnter commits.
                UpdateVolumeData(true);
                ShowRubber();
            }

        }

        #endregion

        #region イベント
        /// <summary>
        /// 流量、風量変更
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void FlowVolumeChanged(object sender, EventArgs e)
        {
            //操作メッセージ更新
            UpdateMessage();

            //エンティティ選択既にされていればラバー表示
            if (ObjectStart)
            {
                // A preview is computed only when entities were picked before the command started;
                // otherwise the new value waits for the next pick.
                UpdateVolumeData(true);
                ShowRubber();
            }
        }
        #endregion

        #region ラバー

        /// <summary>
        /// ラバー表示
        /// </summary>
        private void ShowRubber()
        {
            //ラバー文字を削除
            foreach (RubberOfRouteText rubberText in rubberItems)
            {
                // Old labels are unregistered before the list is cleared, so no label outlives a
                // rebuild.
                RemoveRubberItem(rubberText);
            }
            rubberItems.Clear();

            //エンティティが存在する
            if (null != entities)
            {
                //対象のエンティティを追加
                DbEntities ents = new DbEntities();
                // The expanded routes and the picked entities themselves are merged, so a picked
                // entity that is off the expanded routes still gets a chance at a label.
                ents.Add(ExpandEntities(entities));
                ents.Add(entities);

                //追加するエンティティを取得
                DbEntities checkedEntities = new DbEntities();
                // checkedEntities is shared by every GetDisplayRubberEnitity call, so each
                // same-size run gives at most one route entity to label.
                List<FacilityEntity> addEntities = new List<FacilityEntity>();
                foreach (DbEntity ent in ents.Values)
                {
                    FacilityEntity displayEnt = GetDisplayRubberEnitity(ent, checkedEntities);
                    if (null != displayEnt)
                    {
                        // IDs in hideRubberEntIDs, which UpdateVolumeData passed to
                        // Calc_UpdateVolumeData, never get a label.
                        if (hideRubberEntIDs.ContainsKey(displayEnt.ID) == false)
                        {
                            //風量、流量共に0ならば、最後に追加する
                            if (displayEnt.AirVolumeInput == 0 && displayEnt.FlowVolumeInput == 0)
                            {
                                // Entities with both inputs at zero are inserted at the front (so
                                // they come out in reverse order), and entities with an input
                                // value are appended. The labels for input values are therefore
                                // added after the others.
                                addEntities.Insert(0, displayEnt);
                            }
                            else
                            {
                                addEntities.Add(displayEnt);
                            }
                        }
                    }
                }

                //エンティティラバー追加
                foreach (FacilityEntity addEnt in addEntities)
                {
                    AddRubber(addEnt);
                }

                //入力値があるエッジエンティティの取得

                //ターゲットID取得
                List<uint> targetIDs = GetRubberTargetIDs();

                //追加するID
                List<uint> addIDs = new List<uint>();

                //入力値があるエンティティの取得
                foreach (DbEntity edge in ents.Values)
                {
                    //非表示ラバーを除く、入力値が設定されCH以外のエッジエンティティを追加
                    uint edgeID = edge.ID;
                    // The addIDs check keeps an entity that appears twice in ents from being
                    // labelled twice.
                    if (hideRubberEntIDs.ContainsKey(edgeID) == false && targetIDs.Contains(edgeID) == false && addIDs.Contains(edgeID) == false && IsEdgeHaveVolumeInput(edge) == true)
                    {
                        addIDs.Add(edgeID);
                    }
                }
                //入力値が設定されているが上記計算で通常部として拾われなかったエンティティを追加
                foreach (uint addID in addIDs)
                {
                    // AddRubber returns without doing anything when the lookup yields null.
                    FacilityEntity addEnt = (FacilityEntity)FindEntity(addID);
                    AddRubber(addEnt);
                }
            }
        }

        /// <summary>
        /// エンティティのラバー追加
        /// </summary>
        /// <param name="fent">追加するエンティティ</param>
        private void AddRubber(FacilityEntity fent)
        {
            if (null != fent)
            {
                // When there is a current viewport, entities that it does not draw, or that lie in
                // its hidden areas, get no label. Without a viewport these checks are skipped.
                Viewport viewport = CurrentViewport;
                if (null != viewport)
                {
                    if (fent.IsDraw(viewport) == false)
                    {
                        //範囲外ならば表記不要
                        GC.KeepAlive(this);
                        return;
                    }
                    else if (fent.ContainsHideAreas(viewport) == true)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }

                //配管
                RubberOfRouteText rubber;
                // The type tests are exact, so a subclass of Pipe or Duct is not labelled as a
                // pipe or duct and falls through to the diffuser or end-entity branches.
                if (fent.GetType() == typeof(Pipe))
                {
                    rubber = GetPipeRubberItem(fent);
                }
                //ダクト
                else if (fent.GetType() == typeof(Duct))
                {
                    rubber = GetDuctRubberItem(fent);
                }
                //ダクト制気口、装置
                else if (fent.CanSetAirVolumeDiffuser())
                {
                    rubber = GetDiffuserRubberItem(fent);
                }
                else
                {
                    rubber = GetEdgeRubberItem(fent);
                }

                //ラバーが存在したら追加
                if (null != rubber)
                {
                    // Each label is limited to its own target entity and skips the width check
                    // before it is registered.
                    rubber.DrawingTargetIDOnly = true;
                    rubber.NoWidthCheck = true;
                    AddRubberItem(rubber);
                    // Tracking the label in rubberItems lets ShowRubber, DeleteRubber and
                    // GetRubberTargetIDs find it later.
                    rubberItems.Add(rubber);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ラバー削除
        /// </summary>
        private void DeleteRubber()
        {
            // Same removal as at the start of ShowRubber; used when the command ends.
            foreach (RubberOfRouteText rubber in rubberItems)
            {
                RemoveRubberItem(rubber);
            }
            rubberItems.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管ラバーの取得
        /// </summary>
        /// <param name="ent">配管エンティティ</param>
        /// <returns>配管ラバーの取得</returns>
        private RubberOfRouteText GetPipeRubberItem(DbEntity ent)
        {
            // Neck pipes and pipes whose volume in the current mode is zero get no label.
            Pipe pipe = ent as Pipe;
            if (null != pipe && !pipe.IsNeck())
            {
                //モード上で流量、風量0
                if ((ductMode && pipe.AirVolume == 0) || (!ductMode && pipe.FlowVolume == 0))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                //ネック管
                if (pipe.IsNeck())
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // The label is offset by half the pipe's outside diameter, or by half the diameter
                // for round duct sizes; for any other size the offset is 0. Example: an outside
                // diameter of 60.5 gives an offset of 30.25.
                double offsetValue = 0;
                //配管サイズ
                if (pipe.Size.IsPipeType())
                {
                    offsetValue = pipe.Size.Outside * 0.5;
                }
                //丸ダクトサイズ
                else if (pipe.Size.IsCircleDuctType())
                {
                    offsetValue = pipe.Size.Diameter * 0.5;
                }

                //両端点を取得
                Point startPoint = pipe.StartPoint;
                Point endPoint = pipe.EndPoint;

                //入力値が存在する場合のみ、独自表記する
                if ((ductMode && pipe.AirVolumeInput != 0) || (!ductMode && pipe.FlowVolumeInput != 0))
                {
                    //ノード情報取得
                    ContainerNode node = pipe.GetContainerNode();
                    // A pipe without a container node gets no label at all, not even the computed
                    // one.
                    if (null == node)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    //入力値流量方向を反対にするが可能か確認
                    bool isReward = false;
                    bool inputDisp = true;
                    // With no parent, or with an edge or junction as the parent's main node, the
                    // label is placed at the start, from the start point to start + Vector. If the
                    // first branch is an ordinary node (neither edge nor junction), inputDisp
                    // turns false and the normal computed label below is used. Otherwise the label
                    // is placed at the end, from end − Vector to the end point.
                    if (null == node.Parent || node.Parent.GetMainNode().IsEdgeNode() || node.Parent.GetMainNode().IsJunction())
                    {
                        isReward = true;
                    }
                    else if (node.BranchNodeCount != 0 && null != node.Branches[0] && !node.Branches[0].GetMainNode().IsEdgeNode() && !node.Branches[0].GetMainNode().IsJunction())
                    {
                        //両側とも端部、分岐でなければ通常の表記
                        inputDisp = false;
                    }

                    if (inputDisp)
                    {
                        //表記文言
                        string text;
                        if (ductMode)
                        {
                            // "#,##0.#" groups thousands and keeps at most one decimal. Example:
                            // 1234.56 gives "1,234.6" and 0.04 gives "0". Separators follow the
                            // current culture.
                            text = string.Format("{0:#,##0.#} m³/h (入力値)", pipe.AirVolumeInput);
                        }
                        else
                        {
                            text = string.Format("{0:#,##0.#} l/min (入力値)", pipe.FlowVolumeInput);
                        }

                        //ラバー作成
                        RubberOfRouteText rubber;
                        if (!isReward)
                        {
                            Point vector = pipe.Vector;
                            rubber = new RubberOfRouteText(endPoint - vector, endPoint, text);
                        }
                        else
                        {
                            Point vector = pipe.Vector;
                            Point endPoint2 = startPoint + vector;
                            rubber = new RubberOfRouteText(startPoint, endPoint2, text);
                        }
                        rubber.OffsetY = (float)offsetValue;
                        rubber.TargetID = ent.ID;
                        rubber.DispTriangle = true;
                        rubber.ToolTip = true;

                        GC.KeepAlive(this);
                        return rubber;
                    }
                }

                //ベンドの場合はベンド中央から伸ばす
                ContainerNode container = pipe.ContainerNode;
                // For a shape-flexible (bend) container, both ends are pushed outward along the
                // pipe by half the gap between the bend length and the straight distance. Example:
                // start (0,0), end (10,0), BendLength 14 gives extra = 2, so the label runs from
                // (-2,0) to (12,0). A bend length shorter than the distance pulls the ends inward
                // instead.
                if (null != container && container.Movement.IsShapeFlexible())
                {
                    //ベンド長
                    double bendLength = pipe.BendLength;

                    //ベンドを0とした場合の始点終点の始端からの余裕
                    double extra = (bendLength - startPoint.Distance(endPoint)) * 0.5;

                    //移動量
                    Point startVector = endPoint - startPoint;
                    Point unitVector = startVector.UnitVector();
                    Point startMove = unitVector * extra;
                    Point endMove = unitVector * extra;

                    //ベンド部の中央から始点終点を更新する
                    startPoint = startPoint - startMove;
                    endPoint = endPoint + endMove;

                }

                string richText;
                if (ductMode)
                {
                    richText = string.Format("{0:#,##0.#} m³/h", pipe.AirVolume);
                }
                else
                {
                    richText = string.Format("{0:#,##0.#} l/min", pipe.FlowVolume);
                }

                // The normal label spans the (possibly adjusted) start and end points and shows
                // the computed volume of the current mode.
                RubberOfRouteText rubberItem = new RubberOfRouteText(startPoint, endPoint, richText);
                rubberItem.OffsetY = (float)offsetValue;
                rubberItem.TargetID = ent.ID;
                rubberItem.ToolTip = true;
                rubberItem.DispTriangle = true;

                GC.KeepAlive(this);
                return rubberItem;


            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ダクトラバーの取得
        /// </summary>
        /// <param name="ent">ダクトエンティティ</param>
        /// <returns>ダクトラバーの取得</returns>
        private RubberOfRouteText GetDuctRubberItem(DbEntity ent)
        {
            // Duct labels follow the same rules as pipe labels, with an offset of 0 and DuctMode
            // set on the label. Neck ducts and ducts with zero volume in the current mode get no
            // label.
            Duct duct = ent as Duct;
            if (null != duct)
            {
                //風量、流量共に0じゃなければ
                if ((ductMode == false || duct.AirVolume != 0) && (ductMode == true || duct.FlowVolume != 0))
                {

                    //モード上で流量、風量0
                    if ((ductMode && duct.AirVolume == 0) || (!ductMode && duct.FlowVolume == 0))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    //ネック管
                    if (duct.IsNeck())
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    //両端点を取得
                    Point startPoint = duct.StartPoint;
                    Point endPoint = duct.EndPoint;

                    //入力値が存在する場合のみ、独自表記する
                    if ((ductMode && duct.AirVolumeInput != 0) || (!ductMode && duct.FlowVolumeInput != 0))
                    {
                        //ノード情報取得
                        ContainerNode node = duct.GetContainerNode();
                        if (null == node)
                        {
                            GC.KeepAlive(this);
                            return null;
                        }

                        //入力値流量方向を反対にするが可能か確認
                        bool isReward = false;
                        bool inputDisp = true;
                        // The placement choice matches the pipe case: no parent, or an edge or
                        // junction parent, puts the input label at the start; an ordinary node on
                        // both sides falls back to the computed label.
                        if (null == node.Parent || node.Parent.GetMainNode().IsEdgeNode() || node.Parent.GetMainNode().IsJunction())
                        {
                            isReward = true;
                        }
                        else if (node.BranchNodeCount != 0 && null != node.Branches[0] && !node.Branches[0].GetMainNode().IsEdgeNode() && !node.Branches[0].GetMainNode().IsJunction())
                        {
                            //両側とも端部、分岐でなければ通常の表記
                            inputDisp = false;
                        }

                        if (inputDisp)
                        {
                            //表記文言
                            string text;
                            if (ductMode)
                            {
                                text = string.Format("{0:#,##0.#} m³/h (入力値)", duct.AirVolumeInput);
                            }
                            else
                            {
                                text = string.Format("{0:#,##0.#} l/min (入力値)", duct.FlowVolumeInput);
                            }

                            //ラバー作成
                            RubberOfRouteText rubber;
                            if (!isReward)
                            {
                                Point vector = duct.Vector;
                                rubber = new RubberOfRouteText(endPoint - vector, endPoint, text);
                            }
                            else
                            {
                                Point vector = duct.Vector;
                                Point endPoint2 = startPoint + vector;
                                rubber = new RubberOfRouteText(startPoint, endPoint2, text);
                            }
                            // Ducts always use an offset of 0, whatever their size, unlike pipes.
                            rubber.OffsetY = 0;
                            rubber.TargetID = ent.ID;
                            rubber.DuctMode = true;
                            rubber.DispTriangle = true;
                            rubber.ToolTip = true;

                            GC.KeepAlive(this);
                            return rubber;
                        }
                    }

                    string richText;
                    if (ductMode)
                    {
                        richText = string.Format("{0:#,##0.#} m³/h", duct.AirVolume);
                    }
                    else
                    {
                        richText = string.Format("{0:#,##0.#} l/min", duct.FlowVolume);
                    }

                    RubberOfRouteText rubberItem = new RubberOfRouteText(startPoint, endPoint, richText);
                    rubberItem.OffsetY = 0;
                    rubberItem.TargetID = ent.ID;
                    rubberItem.DuctMode = true;
                    rubberItem.ToolTip = true;
                    rubberItem.DispTriangle = true;

                    GC.KeepAlive(this);
                    return rubberItem;

                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 制気口・装置ラバーの取得
        /// </summary>
        /// <param name="ent">エンティティ</param>
        /// <returns>ラバー</returns>
        private RubberOfRouteText GetDiffuserRubberItem(DbEntity ent)
        {
            // Only Diffuser instances get a label here. Equipment that accepts an air volume but
            // is not a Diffuser makes this method return null, so it gets no label through this
            // branch.
            Diffuser diffuser = ent as Diffuser;
            if (null == diffuser)
            {
                return null;
            }

            //座標取得
            Point basePoint = diffuser.BasePoint;

            //入力値が存在する場合のみ、独自表記する
            if ((ductMode && diffuser.AirVolumeInput != 0) || (!ductMode && diffuser.FlowVolumeInput != 0))
            {
                //表記文言
                string text;
                if (ductMode)
                {
                    text = string.Format("{0:#,##0.#} m³/h (入力値)", diffuser.AirVolumeInput);
                }
                else
                {
                    text = string.Format("{0:#,##0.#} l/min (入力値)", diffuser.FlowVolumeInput);
                }

                //ラバー作成
                RubberOfRouteText textItem = new RubberOfRouteText(basePoint, basePoint, text);
                textItem.OffsetY = 0;
                textItem.TargetID = ent.ID;
                textItem.ToolTip = true;

                GC.KeepAlive(this);
                return textItem;
            }
            else if ((ductMode == true && diffuser.AirVolume != 0) || (ductMode == false && diffuser.FlowVolume != 0))
            {
                string richText;
                if (ductMode)
                {
                    richText = string.Format("{0:#,##0.#} m³/h", diffuser.AirVolume);
                }
                else
                {
                    richText = string.Format("{0:#,##0.#} l/min", diffuser.FlowVolume);
                }

                RubberOfRouteText rubberItem = new RubberOfRouteText(basePoint, basePoint, richText);
                rubberItem.OffsetY = 0;
                rubberItem.TargetID = ent.ID;
                rubberItem.ToolTip = true;
                GC.KeepAlive(this);
                return rubberItem;
            }
            return null; ;
        }

        /// <summary>
        /// 枝ラバーの取得
        /// </summary>
        /// <param name="ent">エンティティ</param>
        /// <returns>ラバー</returns>
        private RubberOfRouteText GetEdgeRubberItem(DbEntity ent)
        {
            // Labels other facility entities only when they have exactly one chained item that is
            // not ConnectEnd and are neither equipment nor a hood. Example: three chained items,
            // two with ConnectEnd true, give edgeNum 1 and a label.
            FacilityEntity edge = ent as FacilityEntity;
            if (null == edge)
            {
                return null;
            }

            //座標取得
            Point basePoint = edge.BasePoint;

            //枝端点数取得
            int edgeNum = 0;
            // Every chained item with ConnectEnd false adds one to the count, so an entity with no
            // chained items counts 0 and gets no label.
            foreach (ValleLia.Entities.FacilityItems.ChainedItem item in edge.ChainedItems.Values)
            {
                if (!item.ConnectEnd)
                {
                    edgeNum++;
                }
            }

            //枝端点数1本ならばラバー再設定
            if (edgeNum == 1 && !edge.IsMachine() && !edge.IsHood())
            {
                //入力値が存在する場合のみ、独自表記する
                if ((ductMode && edge.AirVolumeInput != 0) || (!ductMode && edge.FlowVolumeInput != 0))
                {
                    //表記文言
                    string text;
                    if (ductMode)
                    {
                        text = string.Format("{0:#,##0.#} m³/h (入力値)", edge.AirVolumeInput);
                    }
                    else
                    {
                        text = string.Format("{0:#,##0.#} l/min (入力値)", edge.FlowVolumeInput);
                    }

                    //ラバー作成
                    RubberOfRouteText textItem = new RubberOfRouteText(basePoint, basePoint, text);
                    textItem.OffsetY = 0;
                    textItem.TargetID = ent.ID;
                    textItem.ToolTip = true;

                    GC.KeepAlive(this);
                    return textItem;
                }
                else if ((ductMode == true && edge.AirVolume != 0) || (ductMode == false && edge.FlowVolume != 0))
                {
                    string richText;
                    if (ductMode)
                    {
                        richText = string.Format("{0:#,##0.#} m³/h", edge.AirVolume);
                    }
                    else
                    {
                        richText = string.Format("{0:#,##0.#} l/min", edge.FlowVolume);
                    }

                    RubberOfRouteText rubberItem = new RubberOfRouteText(basePoint, basePoint, richText);
                    rubberItem.OffsetY = 0;
                    rubberItem.TargetID = ent.ID;
                    rubberItem.ToolTip = true;
                    GC.KeepAlive(this);
                    return rubberItem;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        #endregion

        #region データ更新

        /// <summary>
        /// The picked entities to work on: a single line stands for the routes it draws in its
        /// viewport; deleted or hidden ones are left out (as the height commands gather them).
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            // The type test is exact, so only plain SingleLine objects are expanded; an ID already
            // collected is skipped before it is looked up, and looked-up entities must be in
            // normal status.
            DbEntities entSet = new DbEntities();
            foreach (SelectedEntity selEnt in selectEntity.Items)
            {
                SingleLine singleLine = selEnt.Entity as SingleLine;
                if (singleLine != null && selEnt.Entity.GetType() == typeof(SingleLine))
                {
                    // The route IDs depend on the viewport the single line was picked in.
                    List<uint> ids = singleLine.GetSingleLineIDs(selEnt.Viewport.ID);
                    if (ids != null)
                    {
                        foreach (uint id in ids)
                        {
                            DbEntity entity = entSet.Contains(id) ? null : FindEntity(id);
                            if (entity != null && entity.IsStatusNormal)
                            {
                                entSet.Add(entity);
                            }
                        }
                    }
                }
                else if (selEnt.Entity.IsStatusNormal)
                {
                    // Other picked entities are added directly when in normal status, with no
                    // duplicate check in this branch.
                    entSet.Add(selEnt.Entity);
                }
            }
            return entSet;
        }

        /// <summary>
        /// データ更新
        /// </summary>
        /// <param name="rubber">流量表示行うかどうか</param>
        private void UpdateVolumeData(bool rubber)
        {
            // Discards uncommitted changes from the previous preview, so repeated previews start
            // from the committed data instead of stacking edits.
            CancelUpdateEntities();

            //エンティティ取得
            entities = GetEntities(selectEntity);
            // Input values are written only in setting or clear mode; in the view-only mode the
            // picked entities are just recalculated.
            if (panel.SettingMode || panel.ClearMode)
            {
                SetFlowVolumeEdge(entities);
            }

            // The mode is passed as 1 for duct and 0 for pipe. flowDisps and hideRubberEntIDs go
            // in here and are read afterwards by SetFlowRubber and ShowRubber.
            Calc_UpdateVolumeData(ductMode ? 1 : 0, entities, flowDisps, hideRubberEntIDs);

            //流量ラバー更新
            if (rubber)
            {
                // Flow marks are redrawn only when the caller asked for them; the committing paths
                // pass false and draw them elsewhere or not at all.
                SetFlowRubber(flowDisps);
            }
        }

        /// <summary>
        /// エッジ流量設定
        /// </summary>
        /// <param name="ents">エンティティコレクション</param>
        private void SetFlowVolumeEdge(DbEntities ents)
        {
            // set records whether any entity received a value; if nothing did, one error is
            // stocked at the end, worded for the mode.
            bool set = false;
            // done collects every ID that an earlier walk already wrote, so a later picked entity
            // that was reached that way is skipped.
            HashSet<uint> done = new HashSet<uint>();
            ContainerNode node;
            foreach (DbEntity ent in ents.Values)
            {
                if (done.Contains(ent.ID))
                {
                    continue;
                }
                FacilityEntity fent = ent as FacilityEntity;
                if (null != fent)
                {
                    node = fent.ContainerNode;
                    // Diffusers and equipment that accept an air volume take the panel value
                    // directly into the input property of the current mode; no route walk is
                    // needed.
                    if (fent.CanSetAirVolumeDiffuser())
                    {
                        if (ductMode)
                        {
                            fent.AirVolumeInput = panel.FlowVolume;
                        }
                        else
                        {
                            fent.FlowVolumeInput = panel.FlowVolume;
                        }
                        set = true;
                        done.Add(fent.ID);
                    }
                    else
                    {
                        //流量を設定するだけならば始端から設定
                        if (!panel.ClearMode && panel.SetFlow && !selectedByRange)
                        {
                            //流量方向は制御ダンパや末端ダンパの付いている配管に流す方向とする
                            Container container = fent.GetContainer();
                            if (node != null && container != null)
                            {
                                SetFlowDirection(container, node);
                            }
                        }
                        //子供に入力槽を設定する
                        var doneList = new HashSet<uint>();
                        // Walks from the entity's node along the branch side and writes the panel
                        // value at the end it finds. A fresh doneList per entity keeps one
                        // entity's walk from blocking another's, while done is only merged on
                        // success.
                        if (SetFlowBranch(node, panel.FlowVolume, doneList))
                        {
                            done.UnionWith(doneList);
                            //末端機器側のコネクタで、ベンドの場合、ベンドの影響を受けない。  配管の終点コネクタ位置に戻すために、  ここで　ベンドの先の配管に入力槽を設定する。
                            List<ContainerNode> bentnesses = fent.GetContainer().GetBendRouteNodes(fent);
                            if (bentnesses != null)
                            {
                                node = bentnesses[0];
                            }

                            // The parent side is cleared only when a real parent exists (a nonzero
                            // ID or a route node on that side).
                            if (node.Parent != null)
                            {
                                if (node.Parent.GetMainNode().ID != 0U || node.Parent.ID != 0U || node.GetRouteNodeOfParentSide() != null)
                                {
                                    Chamber chamber = FindEntity(node.Parent.ID) as Chamber;
                                    // Junction parents are left alone unless they belong to a
                                    // chamber with DivideSimulation on.
                                    if (!node.Parent.GetMainNode().IsJunction() || (chamber != null && chamber.DivideSimulation))
                                    {
                                        doneList.Clear();
                                        // Writing 0 on the parent side also walks that side with
                                        // SetInputVolume; with a zero value it stops at the first
                                        // end or junction, so inputs left upstream by earlier
                                        // settings are reset to 0.
                                        if (SetFlowParent(node, 0, doneList))
                                        {
                                            done.UnionWith(doneList);
                                        }
                                    }
                                }
                            }
                            // Counts as set even if the parent-side clearing found nothing,
                            // because the branch side already received the value.
                            set = true;
                        }
                        //吐き出しの入力
                        else if (!panel.SetFlow)
                        {
                            // The failed branch walk left its visited IDs in doneList; they are
                            // cleared so they do not block the parent walk.
                            doneList.Clear();
                            if (SetFlowParent(node, panel.FlowVolume, doneList))
                            {
                                done.UnionWith(doneList);
                                set = true;
                            }
                        }
                    }
                }
            }

            //設定できなかった場合はエラー
            if (!set)
            {
                if (ductMode)
                {
                    Application.Message.Stock.Error("風量を設定するには、末端側の端部を選択してください");
                }
                else
                {
                    Application.Message.Stock.Error("流量を設定するには、末端側の端部を選択してください");
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 分岐入力槽流量の設定
        /// </summary>
        /// <param name="edgeEnt">入力値を持った末端エンティティ</param>
        /// <param name="ductMode">ダクトかどうか</param>
        /// <param name="rev">逆移動かどうか</param>
        private void SetInputVolume(FacilityEntity edgeEnt, bool ductMode, bool rev)
        {
            // Copies edgeEnt's input value of the current mode onto the route entities next to it:
            // toward the parent (rev false) or toward the first branch (rev true). The walk stops
            // at a node that cannot be passed, at a damper, at a revisited node or at the end of
            // the chain.
            if (edgeEnt == null)
            {
                return;
            }

            ContainerNode node;
            ContainerNode node2;
            ContainerNode routeNode;
            ContainerNodeCollection done = new ContainerNodeCollection();

            //経路取得
            node = edgeEnt.GetContainerNode();
            // Nothing is written unless the entity's node is a route without a wedge node and has
            // a parent, even when walking toward the branch side.
            if (node != null && node.IsRoute() && !node.HaveWedgeNode() && node.Parent != null)
            {
                if (!rev)
                {
                    routeNode = node.Parent;
                }
                else
                {
                    routeNode = node.get_Branch(0);
                }

                //ダクトルートが存在する
                if (routeNode != null)
                {
                    //未処理のノードの間

                    while (!done.Contains(routeNode))
                    {
                        //ルートで無くなったら抜ける
                        if (!routeNode.IsRoute())
                        {
                            if (ductMode)
                            {
                                // In duct mode a non-route node can be passed only if it is a
                                // flexible bend, or a non-junction straight node without a wedge
                                // that is a cut-length node.
                                if (!routeNode.IsShapeFlexibleBendNode() && (routeNode.IsJunction() || !routeNode.IsStraightNode() || routeNode.IsWedgeNode() || !Container.IsCutLengthNode(Database, routeNode)))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                //配管ベンドは通過
                                bool pipeBend = false;
                                // In pipe mode pipe bends are always passed; other non-route nodes
                                // must be non-junction straight joints without a wedge.
                                if (routeNode.IsBendNode())
                                {
                                    FacilityEntity bendFacilityEntity = FindEntity(routeNode.ID) as FacilityEntity;
                                    if (bendFacilityEntity != null && bendFacilityEntity.IsPipeBend())
                                    {
                                        pipeBend = true;
                                    }
                                }
                                if (!pipeBend && (routeNode.IsJunction() || !routeNode.IsStraightNode() || routeNode.IsWedgeNode() || !routeNode.IsJoint()))
                                {
                                    break;
                                }
                            }
                        }

                        //相手方のノードを取得
                        node2 = routeNode.GetNodeToBranchingNodeOfOtherNodeSide(node);

                        //経路を末端から逆トレースして、入力値を設定していく
                        if (routeNode.ID != 0U && routeNode.NodeCount >= 2)
                        {
                            double volume;
                            if (ductMode)
                            {
                                volume = edgeEnt.AirVolumeInput;
                            }
                            else
                            {
                                volume = edgeEnt.FlowVolumeInput;
                            }
                            double value = volume;
                            //相手方のノードが端点、分岐の場合は入力値に0を設定する
                            if (node2 != null)
                            {
                                // The route entity whose far neighbour is an endpoint or a
                                // junction gets 0 instead of the volume. Example: input 120 and
                                // chain A-B-C with a junction beyond C give A = 120, B = 120, C =
                                // 0. With an input of 0 the walk stops there without writing.
                                if (node2.NodeCount == 1 || node2.IsJunction())
                                {
                                    if (volume == 0)
                                    {
                                        break;
                                    }
                                    value = 0;
                                }
                            }
                            FacilityEntity ductent = FindEntity(routeNode.ID) as FacilityEntity;
                            if (ductent != null)
                            {
                                if (ductMode)
                                {
                                    ductent.AirVolumeInput = value;
                                }
                                else
                                {
                                    ductent.FlowVolumeInput = value;
                                }
                            }
                        }


                        //ダンパノードがあれば終了
                        if (routeNode.IsRoute() && routeNode.HaveWedgeNode())
                        {
                            // A route holding a damper (wedge) node keeps the value just written
                            // and ends the walk.
                            break;
                        }
                        // Visited nodes are recorded before stepping, so a loop in the node graph
                        // ends at the while check.
                        done.Add(routeNode);

                        //親ノードを更新
                        node = routeNode;
                        routeNode = node2;
                        if (node2 == null)
                        {
                            break;
                        }
                    }
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region 流量の設定

        /// <summary>
        /// エンティティを全展開する
        /// </summary>
        /// <param name="ents">対象のエンティティ</param>
        /// <returns>全展開されたエンティティコレクション</returns>
        private DbEntities ExpandEntities(DbEntities ents)
        {
            // Groups the entities by container and collects the full route of each: route entities
            // are expanded from themselves, other entities from the first route node among their
            // connections. All route flags (upper, lower, junction, box, machine) are set in the
            // request.
            DbEntities expandEnts = new DbEntities();

            //container単位で分割
            Dictionary<uint, DbEntities> contents = Container.GetContainerEntities(ents);

            //残りのentsを全取得
            foreach (uint containerID in contents.Keys)
            {
                GetRouteArg arg = new GetRouteArg();
                arg.UpperFlag = true;
                arg.LowerFlag = true;
                arg.JunctionFlag = true;
                arg.AddInpreMachine = true;
                arg.BoxFlag = true;
                DbEntities ents2 = new DbEntities();
                foreach (DbEntity ent in contents[containerID].Values)
                {
                    // An entity already collected through an earlier entity's route is not
                    // expanded again.
                    if (ents2.Contains(ent.ID))
                    {
                        continue;
                    }
                    FacilityEntity f_ent = ent as FacilityEntity;
                    if (null != f_ent)
                    {
                        if (f_ent.IsRoute())
                        {
                            ents2.Add(f_ent.GetRouteWithParameter(CurrentViewport, arg));
                            ents2.Add(f_ent);
                        }
                        else
                        {
                            ContainerNode node2 = f_ent.ContainerNode;
                            if (null != node2)
                            {
                                //ルートノードが取れるまで取得
                                ContainerNode node = null;
                                // Tries each connection in order and stops at the first one that
                                // gives a route node; an entity with no route connection adds
                                // nothing.
                                for (int j = 0; null == node && j < node2.NodeCount; j++)
                                {
                                    node = node2.GetRouteNode(j);
                                }
                                if (null != node)
                                {
                                    FacilityEntity expandEnt = FindEntity(node.ID) as FacilityEntity;
                                    if (null != expandEnt)
                                    {
                                        ents2.Add(expandEnt.GetRouteWithParameter(CurrentViewport, arg));
                                        ents2.Add(expandEnt);
                                    }
                                }
                            }
                        }
                    }
                }
                expandEnts.Add(ents2);
            }

            GC.KeepAlive(this);
            return expandEnts;
        }

        /// <summary>
        /// 流量を表示するエンティティを探す
        /// </summary>
        /// <param name="ent">対象のエンティティ</param>
        /// <param name="checkedEntities">確認済みのエンティティ</param>
        /// <returns>流量を表示するエンティティ</returns>
        private FacilityEntity GetDisplayRubberEnitity(DbEntity ent, DbEntities checkedEntities)
        {
            // Chooses the one entity whose label stands for a same-size run. Non-route entities
            // stand for themselves; for a route, the run's end piece is chosen if one exists,
            // otherwise its middle piece. Every route entity it chooses, or passes over in the
            // middle search, is added to checkedEntities, so later calls on the same run return
            // null.
            if (null == ent)
            {
                GC.KeepAlive(this);
                return null;
            }

            //確認済みならば追加しない
            if (checkedEntities.Contains(ent.ID))
            {
                GC.KeepAlive(this);
                return null;
            }

            //FACILITYエンティティではない場合は追加しない
            FacilityEntity fent = ent as FacilityEntity;
            if (null == fent)
            {
                GC.KeepAlive(this);
                return null;
            }

            //ノード取得
            ContainerNode node = fent.ContainerNode;
            if (null == node)
            {
                GC.KeepAlive(this);
                return null;
            }

            //ルートじゃない場合はそのまま
            if (!fent.IsRoute())
            {
                // Non-route entities are returned without being marked as checked.
                GC.KeepAlive(this);
                return fent;
            }
            else
            {
                //コンテナ取得
                Container container = FindEntity(fent.ContainerID) as Container;
                if (null == container)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                //同じサイズノードを取得
                List<ContainerNode> nodes = container.GetSameSizingNodes(node, ductMode);
                if (null == nodes)
                {
                    nodes = new List<ContainerNode>();
                    nodes.Add(node);
                }

                //先端を中心にして表記する
                //先端の取得
                int lineEndCounter = 0;
                int i;
                for (i = 0; i < nodes.Count; i++)
                {
                    //ルートでなければ不明
                    if (!nodes[i].Movement.IsRoute())
                    {
                        // Junctions in the run are marked as checked; when the starting entity
                        // accepts a diffuser air volume, the first such junction entity is
                        // returned as its label target.
                        if(nodes[i].Movement.IsJunction() && nodes[i].ID != 0U)
                        {
                            //分岐を確認済み扱いにする
                            FacilityEntity junctionFent = FindEntity(nodes[i].ID) as FacilityEntity;
                            if (null != junctionFent)
                            {
                                checkedEntities.Add(junctionFent);
                                if(fent.CanSetAirVolumeDiffuser())
                                {
                                    GC.KeepAlive(this);
                                    return junctionFent;
                                }
                            }
                        }
                        continue;
                    }

                    //ルートだったらカウント
                    //発見しなくてもカウント
                    if (nodes[i].ID != 0)
                    {
                        // lineEndCounter counts the run's real route nodes (nonzero ID) up to the
                        // point where the loop stops.
                        lineEndCounter++;
                    }

                    //確認済みならば不明
                    if (checkedEntities.Contains(nodes[i].ID))
                    {
                        continue;
                    }

                    //分岐を持つ
                    if (nodes[i].BranchNodeCount == 0)
                    {
                        continue;
                    }

                    //分岐がすべて端点か切断ならばOK
                    bool haveOther = false;
                    // A node qualifies as the run's end when its first branch leads to a node
                    // without branches and no non-damper branch leads to a node with branches, or
                    // when its parent is an endpoint (parent NodeCount 1).
                    if (nodes[i].get_Branch(0).GetMainNode().BranchNodeCount == 0)
                    {
                        foreach (ContainerNode branch in nodes[i].Branches)
                        {
                            //ダンパはトレースしない
                            if (branch.IsWedgeNode())
                            {
                                continue;
                            }
                            //分岐持ちを発見したらダメ
                            if (branch.GetMainNode().BranchNodeCount > 0)
                            {
                                haveOther = true;
                            }
                        }
                        //切断発見
                        if (haveOther == false)
                        {
                            break;
                        }
                    }
                    //親と親ノードの親が同じならば本管とする
                    if (nodes[i].Parent != null && nodes[i].Parent.NodeCount == 1)
                    {
                        break;
                    }

                }

                //最終までいかなかったら
                if (i < nodes.Count)
                {
                    //表示対象発見
                    FacilityEntity fent2 = FindEntity(nodes[i].ID) as FacilityEntity;
                    if (null != fent2)
                    {
                        checkedEntities.Add(fent2);
                    }

                    GC.KeepAlive(this);
                    return fent2;
                }

                // (n * 0.5 + 0.6) truncated equals n/2 rounded up. Example: n = 1 gives 1, 4 gives
                // 2, 5 gives 3 (3.1 truncated).
                lineEndCounter = (int)(lineEndCounter * 0.5 + 0.6); // 四捨五入

                //表記を行うかどうか探す
                int drawCounter = 0;
                for (int j = 0; j < nodes.Count; j++)
                {
                    //ルートでなければ不明
                    if (!nodes[j].Movement.IsRoute() || nodes[j].ID == 0)
                    {
                        continue;
                    }

                    // Every real route node in the run is marked as checked, whether or not it is
                    // chosen.
                    FacilityEntity returnFent = FindEntity(nodes[j].ID) as FacilityEntity;
                    if (null != returnFent)
                    {
                        checkedEntities.Add(returnFent);
                    }

                    //ルートだったらカウント
                    lineEndCounter--;
                    // The route node at which the countdown reaches 0 is chosen. Example: with
                    // four route nodes the second one is chosen. With no route nodes the starting
                    // entity is returned; a chosen ID that is not found returns null.
                    if (lineEndCounter == 0)
                    {
                        fent = returnFent;
                    }
                }

                GC.KeepAlive(this);
                return fent;
            }
        }

        /// <summary>
        /// 既に存在しているラバーターゲットID
        /// </summary>
        /// <returns>ターゲットID</returns>
        private List<uint> GetRubberTargetIDs()
        {
            //追加済みリストを作る
            List<uint> targetIDs = new List<uint>();
            // Distinct TargetIDs of the current labels, in the order the labels were added.
            uint targetID;
            foreach (RubberOfRouteText rubber in rubberItems)
            {
                targetID = rubber.TargetID;
                if (!targetIDs.Contains(targetID))
                {
                    targetIDs.Add(targetID);
                }
            }
            GC.KeepAlive(this);
            return targetIDs;
        }

        /// <summary>
        /// エッジが入力値を持つか、
        /// </summary>
        /// <param name="ent">エンティティ</param>
        /// <returns>入力値を持つか否か</returns>
        private bool IsEdgeHaveVolumeInput(DbEntity ent)
        {
            //エッジエンティティ用
            FacilityEntity fent = ent as FacilityEntity;
            // True when the entity has a nonzero input in either mode and sits at a route end.
            // That means no parent, or an edge or junction parent, or no first branch, or an edge
            // or junction first branch.
            if (null == fent)
            {
                return false;
            }

            //入力値が設定されていない
            if (fent.AirVolumeInput == 0 && fent.FlowVolumeInput == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            //ノード情報取得
            ContainerNode node = fent.GetContainerNode();

            if (null == node)
            {
                GC.KeepAlive(this);
                return false;
            }

            //入力値流量方向を反対にするが可能か確認
            bool isReward = false;

            if (null == node.Parent || node.Parent.GetMainNode().IsEdgeNode() || node.Parent.GetMainNode().IsJunction())
            {
                isReward = true;
            }
            else if (node.BranchNodeCount == 0 || null == node.Branches[0] || (node.Branches[0].GetMainNode().IsEdgeNode() || node.Branches[0].GetMainNode().IsJunction()))
            {
                // Only a node with ordinary nodes on both sides returns false. This is the same
                // case in which the route label methods skip their input label.
                isReward = true;
            }

            //反対方向が可能であれば、エッジエンティティ用ラバー
            if (isReward)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        #endregion

        #region 流量表示
        /// <summary>
        /// 流量表示をクリア
        /// </summary>
        private void ClearFlowDisp()
        {
            // Pending changes are cancelled as well, because flowDisps describes the result of
            // those changes.
            CancelUpdateEntities();
            flowDisps.Clear();
            GC.KeepAlive(this);
        }

        #endregion

        #region 操作メッセージ
        /// <summary>
        /// 操作メッセージ表示
        /// </summary>
        private void UpdateMessage()
        {
            // SettingMode is checked before ClearMode, so when both are set the setting message is
            // shown.
            if (ductMode)
            {
                if (panel.SettingMode)
                {
                    OperationMessage = "風量を設定する、ダクトルートの末端、もしくはその周辺の配管、または制気口を指定します。";
                    return;
                }
                else if (panel.ClearMode)
                {
                    OperationMessage = "風量の設定を解除する、ダクトルートの末端、もしくはその周辺の配管、または制気口を指定します。";
                    return;
                }
                else
                {
                    OperationMessage = "風量を確認する系統内のダクトを指定します。";
                    return;
                }
            }
            else
            {
                if (panel.SettingMode)
                {
                    OperationMessage = "流量を設定する、配管ルートの末端、もしくはその周辺の配管を指定します。";
                    return;
                }
                else if (panel.ClearMode)
                {
                    OperationMessage = "流量の設定を解除する、配管ルートの末端、もしくはその周辺の配管を指定します。";
                    return;
                }
                else
                {
                    OperationMessage = "流量を確認する系統内の配管を指定します。";
                    return;
                }
            }
        }

        #endregion

        #region 流量の設定

        /// <summary>
        /// 分岐入力槽流量の流行き方向設定
        /// </summary>
        /// <param name="container">コンテナ</param>
        /// <param name="node">ノード下端点</param>
        private void SetFlowDirection(Container container, ContainerNode node)
        {
            if (node != null)
            {
                var nodes = new List<ContainerNode>();

                // Gets the nodes of the route through the given node from GetNodes_BentnessNode.
                // With fewer than two nodes there are no ends to compare and nothing changes.
                nodes = node.GetNodes_BentnessNode();
                if (nodes != null && nodes.Count >= 2)
                {
                    // An end counts here when it is not a junction and has more than two
                    // connections or is a wedge (damper) node.
                    bool getIsWV = (nodes[0].Movement.IsJunction() == false && (nodes[0].NodeCount > 2 || nodes[0].IsWedgeNode()));
                    bool setIsWV = (nodes[nodes.Count - 1].Movement.IsJunction() == false && (nodes[nodes.Count - 1].NodeCount > 2 || nodes[nodes.Count - 1].IsWedgeNode()));

                    // Only when exactly one end counts is the list reordered so that this end
                    // comes first and passed to UnifyRouteContainer; with both or neither, the
                    // route is left as it is.
                    if (getIsWV != setIsWV)
                    {
                        if (setIsWV) { nodes.Reverse(); }
                        container.UnifyRouteContainer(nodes);
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 流量設定ラバー設定
        /// </summary>
        /// <param name="flowDisps">流量表示行うIDリスト</param>
        private void SetFlowRubber(List<uint> flowDisps)
        {
            // Rebuilds the flow marks from scratch. For each route entity listed in flowDisps it
            // draws the primitives that GetFlowDispPrimitive returns along a short segment at the
            // entity's expand point.
            rubber.Clear();

            Dictionary<uint, bool> rubbers = new Dictionary<uint, bool>();
            foreach (uint flowDisp in flowDisps)
            {
                if (!rubbers.ContainsKey(flowDisp))
                {
                    FacilityEntity entity = FindEntity(flowDisp) as FacilityEntity;
                    if (entity != null)
                    {
                        if (entity.IsRoute())
                        {
                            ExpandRouteInfo expandTo = entity.GetExpandRouteInfo();

                            if (expandTo != null)
                            {
                                //適当な長さで線を引く、端点との差分
                                if (expandTo.L < 3)
                                {
                                    expandTo.L = 3;
                                }
                                Point toTopVector = expandTo.UpperVector * expandTo.L / 2;
                                Point toBottomVector = expandTo.UpperVector * expandTo.L / 2;
                                Point aside = expandTo.Point + toTopVector;
                                Point aside2 = expandTo.Point - toBottomVector;

                                //線分作成
                                Line done = new Line(aside2, aside);

                                bool drawOut;
                                // Without a current viewport the entity is treated as not drawn as
                                // a single line.
                                if (CurrentViewport == null)
                                {
                                    drawOut = false;
                                }
                                else
                                {
                                    drawOut = entity.IsSingle(CurrentViewport.ID);
                                }

                                //ラバー描画
                                Primitives.Primitives primitives = entity.GetFlowDispPrimitive(done, CurrentViewport, drawOut);
                                if (primitives != null)
                                {
                                    foreach (Primitives.Primitive primitive in primitives.Values)
                                    {
                                        rubber.TargetEntityID = entity.ID;
                                        rubber.Add(primitive);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The rubber is shown even when no primitive was added.
            rubber.Visible = true;
        }

        /// <summary>
        /// 分岐流量の設定
        /// </summary>
        /// <param name="node">存在ダクトエンティティ</param>
        /// <param name="flowVolume">流量、風量</param>
        /// <param name="exists">分岐発見済み</param>
        /// <returns>成功か否か</returns>
        private bool SetFlowBranch(ContainerNode node, double flowVolume, HashSet<uint> exists)
        {
            //終端エンティティID（node.IDは変わってしまうので保存しておきます。）
            uint entid = 0;
            // entid is nonzero only when the upstream search from this node ends at the node's own
            // entity; a nonzero entid blocks the step into a lone endpoint branch below.
            if (IsEndParentEntity(node))
            {
                entid = node.ID;
            }

            bool b = false;
            if (node != null)
            {
                FacilityEntity nextent = null;
                bool found = false;
                // Walks toward the branch side and writes flowVolume where the walk finds an end.
                // exists records each real node visited, so reaching a node twice ends the walk.
                while (true)
                {
                    if (node.ID != 0)
                    {
                        //分岐毎の判定
                        if (exists.Contains(node.ID))
                        {
                            break;
                        }
                        exists.Add(node.ID);
                    }

                    bool moved = false;
                    // A node is examined as a possible stop when it has branches and either
                    // several of them, or a junction as its single branch, or is itself that
                    // branch's parent.
                    if (node.BranchNodeCount != 0 && (node.BranchNodeCount != 1 || node.get_Branch(0).Movement.IsJunction() || ReferenceEquals(node, node.get_Branch(0).Parent)))
                    {
                        
                        //存在エンティティが語尾
                        if ((node.BranchNodeCount == 1 && null != node.Parent))
                        {
                            //分岐が存在する
                            ContainerNode getnode=null;
                            if (null != node.get_Branch(0))
                            {
                                getnode = node.get_Branch(0);
                            }
                            // The single branch is a stop candidate when it is a junction or a
                            // fixed part (cannot turn, cannot change parts, not a route).
                            if (getnode != null && (getnode.Movement.IsJunction() || (!getnode.Movement.CanTurn() && !getnode.Movement.CanChangeParts() && !getnode.Movement.IsRoute())))
                            {
                                nextent = FindEntity(getnode.ID) as FacilityEntity;
                                if (nextent == null)
                                {
                                    break;
                                }

                                if (!Calc_IsNoDivideChamber(nextent))
                                {
                                    // Chambers for which Calc_IsNoDivideChamber is true are never
                                    // stop targets. Any other entity qualifies unless it is a
                                    // Valve; a Valve qualifies only if it is a sprinkler without
                                    // extended chained items. A qualifying junction, or a
                                    // qualifying part whose ShapeType is not "S", ends the walk.
                                    if (!(nextent.GetType() == typeof(Valve)) || ((nextent.IsPipe_Sprinkler()) && ((nextent.ChainedItems == null) || !nextent.ChainedItems.IsExistExtendChainedItem())))
                                    {
                                        if (getnode.Movement.IsJunction())
                                        {
                                            found = true;
                                            break;
                                        }
                                        string questTess = "S";
                                        if (!(getnode.Movement.ShapeType == questTess))
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                // A junction steps to the connection whose parent it is. If none
                                // has it as parent, node stays unchanged, and when its ID is
                                // nonzero the next pass stops on the exists check.
                                if (node.Movement.IsJunction())
                                {
                                    for (int i = 0; i < node.NodeCount; i++)
                                    {
                                        if (node.get_Node(i).Parent == node)
                                        {
                                            node = node.get_Node(i);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    node = node.get_Branch(0);
                                }
                                moved = true;
                            }
                        }
                        //2口ノードは次へ
                        else if (node.NodeCount == 2)
                        {

                        }
                        //端点子に幽霊ブランチがあり、
                        else if (node.BranchNodeCount >= 1 && null != node.get_Branch(0) && node.Movement.IsRoute() && node.get_Branch(0).NodeCount == 1 && entid == 0)
                        {
                            // A lone endpoint branch beyond a route is stepped into only when
                            // entid is 0.
                            node = node.get_Branch(0);
                            moved = true;
                        }
                        else
                        {
                            // Any other multi-connection node that is not a stop target ends the
                            // walk without a result.
                            break;
                        }
                    }
                    //親ノードIDが０
                    else if ((node.ID == 0) && null != node.Parent && node.Parent.GetMainNode().Movement.IsRoute() && !node.IsWedgeNode())
                    {

                        //発見したので終了
                        FacilityEntity pipe = FindEntity(node.Parent.GetMainNode().ID) as FacilityEntity;
                        if (ductMode)
                        {
                            pipe.AirVolumeInput = flowVolume;
                        }
                        else
                        {
                            pipe.FlowVolumeInput = flowVolume;
                        }
                        b = true;

                        //対象より親がダクトだったら分岐値設定
                        SetInputVolume(pipe, ductMode, false);
                    }
                    //分岐発見
                    else if (node.ID != 0 && node.Movement.IsRoute() == false && node.NodeCount == 1)
                    {
                        var nodevalue = FindEntity(node.ID) as FacilityEntity;
                        // A real non-route node with a single connection receives the value when
                        // it is not a junction, or when Calc_IsNoDivideChamber is true for it.
                        if (Calc_IsNoDivideChamber(nodevalue) || node.Movement.IsJunction() == false)
                        {
                            //発見したので終了
                            if (ductMode)
                            {
                                nodevalue.AirVolumeInput = flowVolume;
                            }
                            else
                            {
                                nodevalue.FlowVolumeInput = flowVolume;
                            }
                            b = true;
                        }
                    }

                    // Without a case-specific step, the default step goes into the first branch,
                    // or for a junction into the connection it is parent of. A null result ends
                    // the walk.
                    if (!moved)
                    {
                        if (node.Movement.IsJunction())
                        {
                            for (int i = 0; i < node.NodeCount; i++)
                            {
                                if (node.get_Node(i).Parent == node)
                                {
                                    node = node.get_Node(i);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            node = node.get_Branch(0);
                        }
                    }

                    if (null == node)
                    {
                        break;
                    }
                }
                //設定対象を発見して終了した場合
                if (found)
                {
                    // An end that accepts a diffuser air volume takes the value itself. Otherwise
                    // the entity of the node where the walk stopped takes it and spreads it toward
                    // the parent.
                    if (nextent.CanSetAirVolumeDiffuser())
                    {
                        if (ductMode)
                        {
                            nextent.AirVolumeInput = flowVolume;
                        }
                        else
                        {
                            nextent.FlowVolumeInput = flowVolume;
                        }
                        b = true;
                    }
                    else
                    {
                        FacilityEntity fent = FindEntity(node.ID) as FacilityEntity;
                        if (fent != null)
                        {
                            if (ductMode)
                            {
                                fent.AirVolumeInput = flowVolume;
                            }
                            else
                            {
                                fent.FlowVolumeInput = flowVolume;
                            }
                            b = true;
                            SetInputVolume(fent, ductMode, false);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// 終端フラグ設定対象のエンティティかどうか
        /// </summary>
        /// <param name="node">ノード</param>
        /// <returns>終端フラグ設定対象のエンティティかどうか</returns>
        private bool IsEndParentEntity(ContainerNode node)
        {
            // True when GetEntityFlowParent, walking upward from node, returns the entity with
            // node's own ID. Null input yields false.
            bool value = false;

            HashSet<uint> exists = new HashSet<uint>();
            FacilityEntity ent = GetEntityFlowParent(node, ref value, exists);
            int setvalue;
            if (ent != null && node.ID == ent.ID)
            {
                setvalue = 1;
            }
            else
            {
                setvalue = 0;
            }
            GC.KeepAlive(this);
            return (setvalue != 0);
        }

        /// <summary>
        /// 上部の入力槽エンティティの取得
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="setInputVolume">入力値エンティティかどうか</param>
        /// <param name="exists">分岐発見済み</param>
        /// <returns>取得したFACILITYエンティティ、取得できなかったらnull</returns>
        private FacilityEntity GetEntityFlowParent(ContainerNode node, ref bool setInputVolume, HashSet<uint> exists)
        {
            // Read-only mirror of SetFlowBranch that walks toward the parent side. setInputVolume
            // tells the caller whether the returned entity is a route piece whose input should
            // also be spread with SetInputVolume.
            setInputVolume = false;
            FacilityEntity nextent1 = null;
            FacilityEntity ent = null;
            if (node != null)
            {
                bool found = false;
                while (true)
                {
                    if (node.ID != 0)
                    {
                        //分岐毎の判定
                        if (exists.Contains(node.ID))
                        {
                            break;
                        }
                        exists.Add(node.ID);
                    }

                    bool moved = false;
                    // At a node without parent: an ID-0 open end with a route node on its branch
                    // side returns that route entity with the flag set; a real non-route single
                    // connection that is not a junction (or that Calc_IsNoDivideChamber accepts)
                    // is returned with the flag cleared. Unless the node is a junction, the
                    // default step then reaches the null parent and ends the loop.
                    if (node.Parent == null)
                    {
                        if (node.ID == 0 && node.get_Branch(0) != null && node.GetRouteNodeOfBranchSide(0) != null)
                        {
                            ent = FindEntity(node.GetRouteNodeOfBranchSide(0).ID) as FacilityEntity;
                            setInputVolume = true;
                        }
                        //分岐発見
                        else if (node.ID != 0 && node.Movement.IsRoute() == false && node.NodeCount == 1)
                        {
                            FacilityEntity nextent = FindEntity(node.ID) as FacilityEntity;
                            if (Calc_IsNoDivideChamber(nextent) || node.Movement.IsJunction() == false)
                            {
                                ent = nextent;
                            }
                        }
                    }
                    else
                    {
                        //存在エンティティが語尾
                        if (node.get_Branch(0) != null && node.NodeCount <= 2)
                        {
                            ContainerNode parent = node.Parent;

                            if (parent != null && (parent.Movement.IsJunction() || (!parent.Movement.CanTurn() && !parent.Movement.CanChangeParts() && !parent.Movement.IsRoute())))
                            {
                                nextent1 = FindEntity(parent.ID) as FacilityEntity;

                                if (nextent1 == null)
                                {
                                    break;
                                }

                                if (!Calc_IsNoDivideChamber(nextent1))
                                {
                                    if (!(nextent1.GetType() == typeof(Valve)) || ((nextent1.IsPipe_Sprinkler()) && ((nextent1.ChainedItems == null) || !nextent1.ChainedItems.IsExistExtendChainedItem())))
                                    {
                                        if (parent.Movement.IsJunction())
                                        {
                                            found = true;
                                            break;
                                        }
                                        string questTess = "S";
                                        if (!(parent.Movement.ShapeType == questTess))
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                // A junction steps to the connection whose first branch is this
                                // junction; other nodes step to their parent.
                                if (node.Movement.IsJunction())
                                {
                                    for (int i = 0; i < node.NodeCount; i++)
                                    {
                                        if (node.get_Node(i).get_Branch(0) == node)
                                        {
                                            node = node.get_Node(i);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    node = node.Parent;
                                }
                                moved = true;
                            }
                        }
                        //2口ノードは次へ
                        else if (node.NodeCount == 2)
                        {
                        }
                        //終端に幽霊ブランチノードがあり
                        else if (null != node.Parent && node.Movement.IsRoute() && node.Parent.NodeCount == 1)
                        {
                            node = node.Parent;
                            moved = true;
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (!moved)
                    {
                        if (node.Movement.IsJunction())
                        {
                            for (int i = 0; i < node.NodeCount; i++)
                            {
                                if (node.get_Node(i).get_Branch(0) == node)
                                {
                                    node = node.get_Node(i);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            node = node.Parent;
                        }
                    }

                    if (null == node)
                    {
                        break;
                    }

                }
                //設定対象を発見して終了した場合
                if (found)
                {
                    if (nextent1.CanSetAirVolumeDiffuser())
                    {
                        ent = nextent1;
                    }
                    else
                    {
                        FacilityEntity fent = FindEntity(node.ID) as FacilityEntity;
                        if (fent != null)
                        {
                            ent = fent;
                            setInputVolume = true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return ent;
        }

        /// <summary>
        /// 分岐入力槽流量の設定
        /// </summary>
        /// <param name="node">存在エンティティ下端点</param>
        /// <param name="flowVolume">流量、風量</param>
        /// <param name="exists">分岐発見済み</param>
        /// <returns>成功か否か</returns>
        private bool SetFlowParent(ContainerNode node, double flowVolume, HashSet<uint> exists)
        {
            // Writes flowVolume into the entity that GetEntityFlowParent finds on the parent side.
            // When that entity is flagged, the value is also spread along its branch side (rev
            // true). Returns false if no entity is found; exists is the caller's doneList and
            // collects every node visited.
            bool b = false;
            bool setInputVolume = false;
            FacilityEntity ent = GetEntityFlowParent(node, ref setInputVolume, exists);
            if (null != ent)
            {
                b = true;
                if (ductMode)
                {
                    ent.AirVolumeInput = flowVolume;
                }
                else
                {
                    ent.FlowVolumeInput = flowVolume;
                }

                //分岐入力槽流量の設定
                if (setInputVolume)
                {
                    //分岐入力値の設定
                    SetInputVolume(ent, ductMode, true);
                }

            }
            return b;
        }
        #endregion
    }
}
