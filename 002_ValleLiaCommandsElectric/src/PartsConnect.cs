/*
 * Builds a preview of electric wires between the facility parts the user selects, and commits it
 * when the user enters. Each selection change runs ChangePanelIfStraightOrder and then
 * CreateEntity. CreateEntity groups parts by rotation angle and symbol parts path, sorts their
 * base points into rows and columns on the drawing plane, deletes wires already joining parts of a
 * line, and links neighbouring parts with new wires. Valid wires get circuit number rubber and
 * port trackers; clicking a tracker stores a port name in portNameDict and rebuilds the preview.
 * Panel edits, eyedropper picks and article mark dialogs all feed back through CreateEntity.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 配線作成機能を実現します
    /// </summary>
    public partial class PartsConnect : ElectricCommand
    {
        /// <summary>
        /// Wiringコマンドの選択方向を指定するための<see cref="PartsConnectDirectionPanel"/> の参照を取得、設定します。
        /// </summary>
        private PartsConnectDirectionPanel panelDirection;

        /// <summary>
        /// Wiringコマンドの電線線種を指定するための<see cref="WiringCreatePanel"/> の参照を取得、設定します。
        /// </summary>
        private WiringCreatePanel panel;

        /// <summary>
        /// 電線記号を指定するための<see cref="WiringCreateArticleMarkPanel"/> の参照を取得、設定します。
        /// </summary>
        private WiringCreateArticleMarkPanel panelArticleMark;

        /// <summary>
        /// 工事詳細指定ための<see cref="ArticleMarkDetailPanel"/> の参照を取得、設定します。
        /// </summary>
        private ArticleMarkDetailPanel panelArticleMarkDetail;

        /// <summary>
        /// 工事管理分類の指定するための<see cref="WiringCreateConstructDivisionPanel"/> の参照を取得、設定します。
        /// </summary>
        private WiringCreateConstructDivisionPanel panelConstructDivision;

        /// <summary>
        /// 作成する配線の高さを指定するための<see cref="WiringCreateHeightPanel"/> の参照を取得、設定します。
        /// </summary>
        private WiringCreateHeightPanel panelHeight;

        /// <summary>
        /// 配線を作成する元のパーツ選択結果を保持する<see cref="SelectEntity"/> の参照を取得、設定します。
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// 選択されたポート名を保持します。
        /// Key=Parts Group Key ,Value=Port名
        /// </summary>
        private Dictionary<string, string> portNameDict;

        /////////////////////////////////////////////////////////////////////////////////
        // 構築

        /// <summary>
        /// <see cref="PartsConnect"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public PartsConnect()
        {
            // Holds port choices made by clicking trackers. ChangeTrackerClicked adds entries
            // under keys built by CreateGroupingKey, so a choice applies to any part with the same
            // symbol parts path and a near-equal rotation angle. GetConnectPort and
            // GetConnectedPortName read the entries back.
            this.portNameDict = new Dictionary<string, string>();

            this.EnabledUpdateAutoWiringHiddenLine = true;
            this.EnabledUpdateAutoWiringHiddenLineInCreate = true;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // コマンドイベント

        /// <summary>
        /// コマンドが実行される時に発生するイベントです。
        /// </summary>
        public override void OnStart()
        {
            // OnParamChanged and OnHeightTypeChanged test SelectItem before rebuilding, so panel
            // changes do nothing until selectEntity has been handed over here.
            this.SelectItem = this.selectEntity;

            this.OperationMessage = "Select the symbols, equipment, and user parts to connect the wires.";
        }

        /// <summary>
        /// Commnadがキャンセルされる時に発生するイベントです。
        /// </summary>
        public override void OnEnd()
        {
            // When the command was started from an existing selection (ObjectStart), that
            // selection is left as it was; otherwise the parts picked inside the command are
            // dropped on cancel.
            if (!ObjectStart)
            {
                this.selectEntity.Clear();
            }
        }

        /// <summary>
        ///  Commandの戻るボタンが押された状態をチェックする前で発生するイベントです。
        /// </summary>
        /// <param name="status">YourCommandがEnableならtrue、DisableならFalseをStatus.Enabledに入れるだけ</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always enabled; OnBack decides by state what it actually does.
            status.Enabled = true;
        }

        /// <summary>
        /// Commandの戻るボタンが押された時に発生するイベントです。
        /// </summary>
        public override void OnBack()
        {
            // The unflushed preview is discarded first, so each branch below starts without
            // temporary wires.
            this.CancelUpdateEntities();

            // If the command was started from a selection, back sets ReSelectOnEnd and ends the
            // command.
            if (this.ObjectStart)
            {
                //選択物で開始された場合↓
                this.ReSelectOnEnd = true;

                this.CommandEnd();
            }
            else if (this.FlushCount > 0)
            {
                // If at least one flush has been done, back undoes the last committed wiring and
                // reloads the setting panels instead of leaving the command.
                bool isChecked;
                ArticleMarkDetail detail;

                // Detail and its check state are captured before Undo because
                // OnArticleMarkChanged, called below, overwrites Detail with the mark's default
                // and unchecks IsCheckedDetail whenever the mark exists. Restoring them afterwards
                // keeps the user's detail input.
                detail = this.panelArticleMarkDetail.Detail.Clone();
                isChecked = this.panelArticleMarkDetail.IsCheckedDetail;
                this.Undo();
                // After Undo, the command's ConstructDivisionSetting and ArticleMarkSetting may
                // differ from what the panels show. Clones of both are pushed back into the panels
                // before the mark-dependent state is recomputed.
                this.panelConstructDivision.SetConstructDivisionSetting(this.ConstructDivisionSetting.Clone());
                this.panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
                this.OnArticleMarkChanged(null, null);

                //電線記号の詳細を保持していたならそれも戻します。
                if (isChecked)
                {
                    this.panelArticleMarkDetail.IsCheckedDetail = isChecked;
                    this.panelArticleMarkDetail.Detail = detail;
                    this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                }
            }
            else
            {
                //コマンドを抜ける⇒選択物のとりやめとほぼ同義
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Commandの中に入る前の状態を厳しくチェックする前で発生するイベントです。
        /// </summary>
        /// <param name="status">YourCommandがEnableならtrue、DisableならFalseをStatus.Enabledに入れるだけ</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Commandの中に入った時に発生するイベントです。
        /// </summary>
        public override void OnEnter()
        {
            // Enter commits the preview built by CreateEntity. Rubber text is cleared first in
            // every case, even when the command ends for lack of a selection.
            this.ClearRubberItem();

            //選択なしで、開始できる機能ではないので注意
            if (this.selectEntity.Count == 0)
            {
                // With nothing selected there is no preview to commit, so enter simply leaves the
                // command.
                this.CommandEnd();
                return;
            }

            string floorName;

            // floorName stays empty unless the height panel is in floor mode. CheckLayerIDAndFloor
            // reports failure with a non-zero result; the early return then keeps the preview and
            // the selection, so the user can change the panel and enter again.
            floorName = "";

            if (this.panelHeight.IsFloor)
            {
                floorName = this.panelHeight.FloorName;
            }

            if (this.CheckLayerIDAndFloor(floorName) != 0)
            {
                return;
            }

            // The preview wires are flushed and the port trackers removed only after the check
            // passes, so a failed check commits nothing.
            this.FlushUpdateEntities();

            this.ClearTracker();

            // When started from a selection, one commit ends the command. Otherwise the selection
            // is cleared, so the next set of parts can be picked in the same command.
            if (this.ObjectStart)
            {
                //選択物から開始したのなら、完了したらこのコマンドも終了してしまいます。
                this.CommandEnd();
            }
            else
            {
                //選択し直します。
                this.selectEntity.Clear();
            }

        }

        /// <summary>
        /// 選択が変更された後で発生するイベントです。
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // ChangePanelIfStraightOrder must run before CreateEntity because it may set
            // panelDirection.IsHorizontal. GetXYPointsAndEntities reads that value to decide
            // whether rows or columns are wired.
            this.ClearRubberItem();

            this.ChangePanelIfStraightOrder();

            // 配線を作成します。
            this.CreateEntity();

        }

        /// <summary>
        /// レイヤが変更された後で発生するイベントです。
        /// </summary>
        public override void OnLayerChanged()
        {
            // 描画途中データの状態を表示し直します。
            this.OnParamChanged(null, null);
        }

        /// <summary>
        /// ContextForm.Shownタイミングで呼び出されます。
        /// </summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            WiringCreateContext panel;

            // The command's own panel objects are passed in together with the command itself. The
            // handlers wired below route configure, add-setting, copy-and-add and parameter-change
            // events back into this class.
            panel = new WiringCreateContext(
                this.panel,
                this.panelArticleMark,
                this.panelArticleMarkDetail,
                this.panelConstructDivision,
                this.panelHeight,
                this.panelDirection,
                this,
                true );

            panel.ConfigureClick += new EventHandler(this.OnArticleMarkConfigureClicked);
            panel.DropDownAddSettingClickedEvent += new EventHandler(this.OnAddSettingButtonClicked);
            panel.DropDownCopyAndAddSettingClickedEvent += new EventHandler(this.OnCopyAndAddSettingButtonClicked);
            panel.ParamChanged += new EventHandler(this.OnParamChanged);

            contextForm.Panel = panel;
        }

        /// <summary>
        /// スポイト実行中、エンティティの選択時に発生するイベントです。
        /// </summary>
        /// <param name="key">現在のスポイト用キー名</param>
        /// <param name="entity">選択したエンティティ</param>
        /// <returns>スポイト対象のエンティティならtrue、そうでなければfalse</returns>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // The eyedropper can pick only two kinds of entity: any ElectricWire, and a Machine
            // for which IsElectricWireSymbol is true. Everything else returns false.
            if (entity is ElectricWire)
            {
                return true;
            }

            if (entity is Machine && (entity as Machine).IsElectricWireSymbol())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// スポイト実行中、エンティティが選択された後で発生するイベントです。
        /// </summary>
        /// <param name="key">現在のスポイト用キー名</param>
        /// <param name="entity">選択したエンティティ</param>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            List<ReferenceParameter> refs;
            List<string> keys;

            // 参照装置編集ダイアログのコマンド名を設定します。
            this.SetElectrricCommandName("WiringCreate.");

            // 参照装置の入力値情報を作成し、設定します。
            refs = this.CreateReferenceParameter(entity, this.panelArticleMark.SpuitCheckKeys);

            // Only when the dialog closes with OK is the Check flag of each entry in refs used to
            // apply values. In every outcome, the eyedropper button is released at the end.
            if (Application.ModalDialog.Show(new ReferenceEntityParameterDialog("WiringCreate.", this.Colors, this.Widths, this.Patterns, refs)) == DialogResult.OK)
            {
                // keys collects every ticked Key1, including keys the switch does not handle. It
                // replaces SpuitCheckKeys, which is passed to CreateReferenceParameter at the next
                // pick.
                keys = new List<string>();

                // データ設定を行います。
                foreach (ReferenceParameter reference in refs)
                {
                    if (reference.Check)
                    {
                        // Each case converts ParamValue from text with StringConvert and writes it
                        // to the panel field of the same meaning. Keys without a case are ignored
                        // here.
                        switch (reference.Key1)
                        {
                            // レイヤID
                            case "LayerID": this.SetLayer(StringConvert.ToUInt32(reference.ParamValue)); break;

                            // 盤名称
                            case "BoardName": this.panel.BoardName = reference.ParamValue; break;

                            // 回路番号名称
                            case "CircuitNumberName": this.panel.CircuitNumberName = reference.ParamValue; break;

                            // 回路番号添字1
                            case "CircuitNumberSubScript": this.panel.CircuitNumberSubScript = reference.ParamValue; break;

                            // 回路番号添字2
                            case "CircuitNumberSubScript2": this.panel.CircuitNumberSubScript2 = reference.ParamValue; break;

                            // 回路番号添字3
                            case "CircuitNumberSubScript3": this.panel.CircuitNumberSubScript3 = reference.ParamValue; break;

                            // 回路種類
                            case "CircuitType": this.panel.CircuitType = StringConvert.ToEnum<ElectricCircuitType>(reference.ParamValue); break;

                            // 配線曲線の通常曲率
                            case "BendRadius": this.panel.BendRadius = StringConvert.ToDouble(reference.ParamValue); break;

                            // 工事管理オーバーライド
                            case "ConstructDivisionID":
                                // Applying a construct division also switches the override on.
                                // AddArticleMarkSetting, for example, then passes this ID to its
                                // dialog instead of the mark's own ConstructionID.
                                this.panelConstructDivision.OverrideConstructDivision = true;
                                this.panelConstructDivision.ConstructDivisionID = StringConvert.ToUInt32(reference.ParamValue);
                                break;

                            // 高さ指定
                            case "BaseFloorName":
                                // A copied floor name only matters in floor mode, so IsFloor is
                                // set as well. OnEnter passes this FloorName to
                                // CheckLayerIDAndFloor.
                                this.panelHeight.IsFloor = true;
                                this.panelHeight.FloorName = reference.ParamValue;
                                break;

                            // 配記号指定
                            case "ArticleMarkInfoID":
                                // An ID of 0 means the picked wire has no article mark, so the
                                // mark is unchecked and the current ID is left alone. Any other ID
                                // is selected and checked. In both cases the material name in the
                                // detail panel is refreshed from the mark state.
                                if (StringConvert.ToUInt32(reference.ParamValue) == 0U)
                                {
                                    this.panelArticleMark.MarkChecked = false;
                                }
                                else
                                {
                                    this.panelArticleMark.ArticleMarkID = StringConvert.ToUInt32(reference.ParamValue);
                                    this.panelArticleMark.MarkChecked = true;
                                }

                                this.SetArticleDetailPanelMaterialName();
                                break;

                            // 工事詳細 空配出フラグ
                            case "ArticleMarkEmptyPlumbing":
                                // Each detail key ticks IsCheckedDetail, so the copied value is
                                // used instead of the mark's default detail. It then refreshes
                                // which detail controls are enabled.
                                this.panelArticleMarkDetail.IsCheckedDetail = true;
                                this.panelArticleMarkDetail.IsCheckedEmptyFlag = StringConvert.ToBoolean(reference.ParamValue);
                                this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                                break;

                            // 工事詳細 幹線
                            case "ArticleMarkPowerLines":
                                this.panelArticleMarkDetail.IsCheckedDetail = true;
                                this.panelArticleMarkDetail.PowerLines = reference.ParamValue;
                                this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                                break;

                            // 工事詳細 管路
                            case "ArticleMarkEarthLines":
                                this.panelArticleMarkDetail.IsCheckedDetail = true;
                                this.panelArticleMarkDetail.EarthLines = reference.ParamValue;
                                this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                                break;

                            // 工事詳細 添字
                            case "ArticleMarkSubscript":
                                this.panelArticleMarkDetail.IsCheckedDetail = true;
                                this.panelArticleMarkDetail.SubScript = reference.ParamValue;
                                this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                                break;
                        }

                        keys.Add(reference.Key1);
                    }
                }

                this.panelArticleMark.SpuitCheckKeys = keys;
            }

            // スポイト実行の解除
            this.panelArticleMark.SpuitButtonChecked = false;
        }

        /// <summary>
        /// スポイトコマンドがキャンセルされた場合に発生するイベントです。
        /// </summary>
        /// <param name="key">スポイトコマンド名</param>
        public override void OnCancelSpuitEntity(string key)
        {
            // スポイト実行の解除
            this.panelArticleMark.SpuitButtonChecked = false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // Event関係
        /// <summary>
        /// デザインパネル項目の変更時に発生するイベントです。
        /// </summary>
        /// <param name="type">変更種別</param>
        public override void OnDesignChanged(DesignPanel.DesignItemType type)
        {
            // 配線の色のみ変更出来ます。
            if (type == DesignPanel.DesignItemType.Color)
            {
                // Only a colour change rebuilds the preview; width and pattern changes leave the
                // current wires as they are.
                this.CreateEntity();
            }
        }

        /// <summary>
        /// Commandイベントの中でCommandStatusEventが必要になるものが、staticメソッドを利用して実装されています。
        /// </summary>
        /// <param name="selectEntity">配線を作成する元のパーツ選択結果を保持する<see cref="SelectEntity"/>.</param>
        /// <param name="status">ベースの <see cref="CommandStatus"/> イベント情報.</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // 選択なし処理
            if (selectEntity.Count == 0)
            {
                // An empty selection keeps the command enabled, so it can be started first and
                // parts picked afterwards, as OnEnter and CreateEntity expect.
                status.Enabled = true;
                return;
            }

            // The command is enabled as soon as one selected entity passes IsAcceptableEntity, and
            // disabled only when none does. For example, a plain line plus one part with an
            // electric design symbol gives true.
            for (int i = 0; i < selectEntity.Count; i++)
            {
                ValleLia.Drawing.Viewport viewport;

                viewport = selectEntity[0].Viewport;

                if (PartsConnect.IsAcceptableEntity(selectEntity[i].Entity, viewport))
                {
                    status.Enabled = true;
                    return;
                }
            }

            status.Enabled = false;
        }

        /// <summary>
        /// Wiringコマンドで受け付けるEntityかを判断します。
        /// </summary>
        /// <param name="entity">選択物</param>
        /// <param name="viewport"></param>
        /// <returns></returns>
        private static bool IsAcceptableEntity(DbEntity entity, ValleLia.Drawing.Viewport viewport)
        {
            FacilityEntity fent;

            // Only facility entities can be wired; anything else, null included, returns false.
            fent = entity as FacilityEntity;
            if (fent == null)
            {
                return false;
            }

            // 電線記号が設定されている場合
            if (fent.IsElectricDesignSymbol())
            {
                // A part with an electric design symbol is accepted whatever the electric option
                // or mode.
                return true;
            }

            // デザインサポートの結線対象かどうか
            if (AggregateInfos.IsElectricGroupKey(fent.AggregateGroupKey))
            {
                // Parts whose aggregate group key is an electric group key are accepted as
                // connection targets too.
                return true;
            }

            // 以下はＹＡＯフラグがON時に限定
            if (Application.Info.ElectricOption || Application.ElectricMode)
            {
                // Parts that only show a single connect port count only while the electric option
                // or electric mode is on. With both off they fall through to false.
                if (fent.IsShowSingleConnectPortForElectricMode())
                {
                    // 配線との結線対象
                    return true;
                }
            }

            return false;
        }


        /////////////////////////////////////////////////////////////////////////////////
        // サワル
        /// <summary>
        /// 2つ選択の決定した後に縦横どちらが優先かを設定します
        /// </summary>
        private void ChangePanelIfStraightOrder()
        {
            // Decides the wiring direction from the layout of the selected parts. If all base
            // points lie on one straight line, IsHorizontal is set by whether that line runs along
            // the drawing plane's X or Y vector. For example, points (0,0), (500,0) and (900,0)
            // with an X-running plane vector set IsHorizontal to true. A diagonal line or a
            // scattered set leaves the panel unchanged.
            int pointCount;
            Point[] points;
            Point vector;
            bool calculateFirst;

            pointCount = 0;
            points = new Point[2];
            vector = new Point();
            calculateFirst = false;

            // points gathers the first two distinct base points; later parts are only checked
            // against the line through those two.
            foreach (SelectedEntity sel in this.selectEntity.Items)
            {
                FacilityEntity fent;

                fent = sel.Entity as FacilityEntity;

                if (fent == null)
                {
                    continue;
                }

                if (pointCount < 2)
                {
                    if (pointCount == 1)
                    {
                        // A second part at the same spot as the first would give a zero direction,
                        // so it is skipped and the next part is tried.
                        if (points[0].IsNear(fent.BasePoint))
                        {
                            continue;
                        }
                    }

                    points[pointCount] = fent.BasePoint;
                    pointCount++;
                }
                else
                {
                    Point targetvec;

                    // pointCount stays at 2 in this branch, so the direction is always taken from
                    // the same two points. calculateFirst records that it has been computed.
                    if (pointCount == 2)
                    {
                        vector = points[1] - points[0];
                        calculateFirst = true;
                    }

                    targetvec = (fent.BasePoint) - points[0];

                    // Any part off the line (its direction from the first point is not parallel in
                    // XY) ends the method with the panel untouched, since no single straight order
                    // exists.
                    if (!vector.IsParallelXY(targetvec))
                    {
                        return;
                    }
                }
            }

            // With only one distinct point there is no direction, and nothing changes.
            if (pointCount >= 2)
            {
                Point dpvec;
                Point dnyvec;

                if (!calculateFirst)
                {
                    vector = points[1] - points[0];
                }

                // If neither plane vector is parallel to the line (a diagonal), IsHorizontal keeps
                // the value the user set.
                dpvec = this.CurrentViewport.DrawingPlaneVector;
                if (dpvec.IsParallelXY(vector))
                {
                    this.panelDirection.IsHorizontal = true;
                }
                else
                {
                    dnyvec = this.CurrentViewport.DrawingPlaneYVector;
                    if (dnyvec.IsParallelXY(vector))
                    {
                        this.panelDirection.IsHorizontal = false;
                    }
                }
            }
        }

        /// <summary>
        /// パーツを Layout/Floor/透視図 に応じてグループ分けします
        /// </summary>
        /// <param name="viewport">選択物の描画 <see cref="Viewport" /></param>
        /// <param name="entities">選択物<see cref="DbEntities" />.</param>
        /// <returns>キーが Layout/Floor/透視図 のグループ化されたエンティティ<see cref="Entity" /></returns>
        private Dictionary<string, DbEntities> GroupingEntities(ValleLia.Drawing.Viewport viewport, DbEntities entities)
        {
            // Splits the selected parts into groups with equal rotation angle and symbol parts
            // path. Each part is compared with the existing group keys through IsEqualGroupingKey,
            // so angles within Calc.IsNearValue join one group, and that group keeps the first key
            // seen. For example, three parts of one path at angles 0, 0 and π/2 give two groups,
            // with two members and one. A null viewport or a null or empty collection yields an
            // empty dictionary, and non-facility entities are left out.
            Dictionary<string, DbEntities> dic;

            dic = new Dictionary<string, DbEntities>();

            if (viewport != null && entities != null && entities.Count != 0)
            {
                //グル―ピング計算
                foreach (DbEntity ent in entities)
                {
                    FacilityEntity fent;
                    string key;
                    string hitkey;

                    fent = ent as FacilityEntity;
                    if (fent == null)
                    {
                        continue;
                    }

                    key = this.CreateGroupingKey(viewport, fent);
                    hitkey = null;

                    // 登録されているカテゴリで検索
                    foreach (string item in dic.Keys)
                    {
                        if (this.IsEqualGroupingKey(key, item))
                        {
                            hitkey = item;
                            break;
                        }
                    }

                    // ヒットしなかったら新規カテゴリ作成
                    if ((string.IsNullOrEmpty(hitkey)))
                    {
                        // With no match, the part opens a new group under its own key.
                        dic.Add(key, new DbEntities());
                        hitkey = key;
                    }

                    // 該当カテゴリに追加します
                    dic[hitkey].Add(ent);
                }
            }

            return dic;
        }

        /// <summary>
        /// KeyとEntityの関連付けを移動します
        /// </summary>
        /// <param name="newGroupEntities">新しいキーで登録するコレクション</param>
        /// <param name="fent">check</param>
        /// <param name="groupEntities">移動したエンティティを探す対象のコレクション</param>
        private void MoveGroupingEntities(Dictionary<string, DbEntities> newGroupEntities, FacilityEntity fent, Dictionary<string, DbEntities> groupEntities)
        {
            // Moves fent from the first group of groupEntities that holds its ID into
            // newGroupEntities, under the same key, and creates that entry when needed. The part
            // is removed from the source, so a second call for the same part finds nothing. Each
            // part therefore lands once, even when it is the end of two wires.
            string targetKey;

            // Check排除
            foreach (string key in groupEntities.Keys)
            {
                if (groupEntities[key].Contains(fent.ID))
                {
                    targetKey = key;

                    groupEntities[key].Remove(fent.ID);

                    if (!newGroupEntities.ContainsKey(targetKey))
                    {
                        newGroupEntities.Add(targetKey, new DbEntities());
                    }

                    newGroupEntities[targetKey].Add(fent);
                    break;
                }
            }
        }

        /// <summary>
        /// 配線のポインタ配列と束ねる配線のコレクションを作る
        /// </summary>
        /// <param name="viewport">選択物の描画 <see cref="Viewport" /></param>
        /// <param name="entities">選択物<see cref="DbEntities" />.</param>
        /// <param name="area"><see cref="Rectangle"/>.</param>
        /// <param name="lineEnts">The line ents.</param>
        /// <param name="lineEntsWithSamePoint"></param>
        /// <param name="baseEnts"></param>
        private bool GetXYPointsAndEntities(
            ValleLia.Drawing.Viewport viewport,
            DbEntities entities,
            ref ValleLia.Math.Rectangle area,
            List<DbEntities> lineEnts,
            List<DbEntities> lineEntsWithSamePoint,
            DbEntities baseEnts)
        {
            // Sorts parts into rows and columns of the drawing plane and measures the area they
            // cover. xPoints and yPoints hold each part's position along the X and Y vectors in
            // ascending order. Parts sharing an X position collect in the matching entry of
            // yLineEnts (a column), and parts sharing a Y position collect in xLineEnts (a row).
            // Returns false, with all outputs untouched, when no facility entity is given.
            PointArray xPoints;
            PointArray yPoints;

            xPoints = new PointArray();
            yPoints = new PointArray();

            // X配線のDbEntity作成
            List<DbEntities> xLineEnts;
            List<DbEntities> yLineEnts;

            Plane dpnormal;
            Plane dpy;
            Plane dpz;
            Point drawingPlaneNormal;
            Point drawingPlaneVector;
            Point drawingPlaneY;

            drawingPlaneNormal = viewport.DrawingPlaneNormal;
            dpnormal = new Plane();
            dpnormal.Normal = drawingPlaneNormal;

            drawingPlaneY = viewport.DrawingPlaneYVector;
            dpy = new Plane();
            dpy.Normal = drawingPlaneY;

            drawingPlaneVector = viewport.DrawingPlaneVector;
            dpz = new Plane();
            dpz.Normal = drawingPlaneVector;

            xLineEnts = new List<DbEntities>();
            yLineEnts = new List<DbEntities>();

            // X,Y配置のポイントを求める
            foreach (DbEntity entity in entities.Values)
            {
                FacilityEntity fent;

                fent = entity as FacilityEntity;
                
                if(fent == null) continue;

                Point mypoint;
                Point myny;
                Point projectpoint;

                // Projecting the base point onto the plane normal to the Y vector, then onto the
                // plane normal to the drawing plane normal, leaves only its position along the X
                // vector. All parts in one column therefore give the same projectpoint.
                myny = dpy.Project(fent.BasePoint);
                projectpoint = dpnormal.Project(myny);

                Point dSorce;

                // The same two steps with the X vector instead leave only the position along Y,
                // which places the part in a row.
                dSorce = dpz.Project(fent.BasePoint);

                drawingPlaneVector = viewport.DrawingPlaneVector;
                // yLineEnts goes with the X positions because parts with equal X form a column.
                // Columns end up in ascending X order, and the rows in xLineEnts end up in
                // ascending Y order.
                this.SetPointArrayByOrder(entity, xPoints, projectpoint, drawingPlaneVector, viewport.Scale, yLineEnts);

                mypoint = dpnormal.Project(dSorce);

                drawingPlaneY = viewport.DrawingPlaneYVector;
                this.SetPointArrayByOrder(entity, yPoints, mypoint, drawingPlaneY, viewport.Scale, xLineEnts);
            }

            if (xPoints.Count != 0 && yPoints.Count != 0)
            {
                //ソートした配線リストを取得する
                if (lineEnts != null)
                {
                    // In horizontal mode each row becomes one wiring line, ordered by column. A
                    // row's base entity is the one at the first position of its ID array, so
                    // baseEnts gains one entry per row, in the same order as the lines
                    // SortLineEnts writes to lineEnts.
                    if (this.panelDirection.IsHorizontal)
                    {
                        if (baseEnts != null)
                        {
                            foreach (DbEntities item in xLineEnts)
                            {
                                uint[] ids;

                                // 基準となるところを求めます
                                ids = item.ToIDArray();
                                baseEnts.Add(item[ids[0]]);
                            }
                        }

                        SortLineEnts(lineEnts, lineEntsWithSamePoint, xLineEnts, yLineEnts);
                    }
                    else
                    {
                        //逆順にしてにしまう
                        xLineEnts.Reverse();

                        // In vertical mode the rows have just been reversed, so each column is
                        // ordered from highest Y to lowest. Every column becomes one wiring line,
                        // and its base entity is the one at the last position of its ID array.
                        if (baseEnts != null)
                        {
                            foreach (DbEntities item in yLineEnts)
                            {
                                uint[] ids;

                                // 基準となるところを求めます
                                ids = item.ToIDArray();
                                baseEnts.Add(item[ids[ids.Length - 1]]);
                            }
                        }

                        SortLineEnts(lineEnts, lineEntsWithSamePoint, yLineEnts, xLineEnts);
                    }
                }

                // 自動計算出来ない要素をここで求める
                area.Vector = viewport.DrawingPlaneVector;
                // Width and Height are the spans from the first to the last sorted position along
                // the X and Y vectors, so they are never negative. For example, X positions 100
                // and 700 give a width of 600.
                area.Normal = viewport.DrawingPlaneNormal;

                Point dvector;
                Point xv;

                dvector = viewport.DrawingPlaneVector;
                xv = xPoints[0];
                Point xw;
                xw = xPoints[xPoints.Count - 1] - xv;
                area.Width = xw.ComponentsOfVector(dvector);

                Point dynormal;
                Point yv;

                dynormal = viewport.DrawingPlaneYVector;
                yv = yPoints[0];
                Point yw;
                yw = yPoints[yPoints.Count - 1] - yv;
                area.Height = yw.ComponentsOfVector(dynormal);

                Point dv;
                Plane zPlane;

                // Projecting the first Y position onto the plane normal to X through the first X
                // position gives the corner (first X, first Y). The same with the last positions
                // gives the opposite corner, and center is their midpoint. For X 100 to 700 and Y
                // 0 to 400, that is (400, 200) on the plane.
                zPlane = new Plane();
                zPlane.Normal = area.Vector;

                Point xa;

                xa = xPoints[0];
                zPlane.Point = xa;

                Point ya;
                Point zv;

                ya = yPoints[0];
                zv = zPlane.Project(ya);

                Point xb;

                xb = xPoints[xPoints.Count - 1];

                zPlane.Point = xb;
                Point yb;

                yb = yPoints[yPoints.Count - 1];
                dv = zPlane.Project(yb);
                Point center;
                center = (zv + dv) * 0.5;

                area.Center = center;

                return true;
            }

            return false;
        }

        /// <summary>
        /// PointArrayに点情報を作成し、同じ点上にパーツがある場合lineEntsにDbEntityを加えます
        /// </summary>
        /// <param name="entity">DbEntity.</param>
        /// <param name="points">点情報配列.</param>
        /// <param name="point">点情報配列に作成する点.</param>
        /// <param name="vector"><see cref="Plane"/>.</param>
        /// <param name="scale">スケール.</param>
        /// <param name="lineEnts">targetのポインタ配列上にあるパーツ配列.</param>
        private void SetPointArrayByOrder(DbEntity entity, PointArray points, Point point, Point vector, double scale, List<DbEntities> lineEnts)
        {
            // Adds point to the sorted array, or adds entity to the line of an existing point. An
            // exact match, or a point within 1/scale of an existing one, reuses that index; at
            // scale 0.5 the tolerance is 2, so positions 10 and 11.5 share a line. Otherwise a new
            // line is inserted before the first existing point that lies ahead of it along vector.
            // This keeps points and lineEnts ascending and aligned index for index.
            int index;

            // 点が同じ位置にないか検索する
            index = points.IndexOf(point);

            // 点情報配列に同じ点がなければ追加する
            if (index < 0)
            {
                //筋上に配線がないのか調査
                int ix;

                // 点情報配列に近い点があるか検索する
                //ムシの良い処理にしています
                foreach (Point item in points)
                {
                    int ofset;

                    ofset = 1;

                    if (!Calc.IsNearValue((point - item).Length(), ofset / scale) && !((point - item).Length() < (ofset / scale)))
                    {
                        continue;
                    }

                    // The stored point replaces the new one, so the IndexOf below finds it and the
                    // entity joins that line.
                    point = item;
                    break;
                }

                ix = points.IndexOf(point);
                if (ix < 0)
                {
                    // 同じ筋の配線を宣言
                    DbEntities newLine;

                    newLine = new DbEntities();
                    newLine.Add(entity);

                    for (int i = 0; i < points.Count; i++)
                    {
                        Point viewpoint;

                        viewpoint = points[i];

                        // A negative component means the new point lies before points[i] along
                        // vector. With points 0 and 200, a new point at 100 gives 100 and then
                        // -100, so it is inserted at index 1.
                        if ((point - viewpoint).ComponentsOfVector(vector) < 0)
                        {
                            // vecの方向に対して配線がどの位置にあるか調べる
                            ix = i;
                            break;
                        }
                    }

                    // ix stays -1 when no existing point lies ahead, and the new line is appended
                    // at the end.
                    if (ix >= 0)
                    {
                        // 他と重複していないので、vecの方向に対して配線がどの位置にあるかすでに調べた配列の途中に挿入
                        points.Insert(ix, point);
                        lineEnts.Insert(ix, newLine);
                    }
                    else
                    {
                        // 他と重複していないので、すでに調べた配列の末尾に追加
                        points.Add(point);
                        lineEnts.Add(newLine);
                    }
                }
                else
                {
                    // 同じ筋の配線を宣言
                    lineEnts[ix].Add(entity);
                }
            }
            else
            {
                // 同じ筋の配線を宣言
                lineEnts[index].Add(entity);
            }
        }

        /// <summary>
        /// 束ねる配線の順を整える
        /// </summary>
        /// <param name="lineEnts">ソートしたEntityが格納されるリスト</param>
        /// <param name="lineEntsWithSamePoint"></param>
        /// <param name="sortingLineEnts">targetのポインタ配列上にあるパーツ配列</param>
        /// <param name="baseLineEnts">sortingLineEntsの比較対象となるパーツ配列</param>
        private void SortLineEnts(List<DbEntities> lineEnts, List<DbEntities> lineEntsWithSamePoint, List<DbEntities> sortingLineEnts, List<DbEntities> baseLineEnts)
        {
            // Rebuilds lineEnts, and lineEntsWithSamePoint when given, with one entry per line of
            // sortingLineEnts. Within a line, members are ordered by the index of the baseLineEnts
            // line that holds them. Members sharing that index, such as parts stacked at one spot
            // on different floors, are reduced to one for wiring, while all of them go to
            // lineEntsWithSamePoint.
            lineEnts.Clear();

            if (lineEntsWithSamePoint != null)
            {
                lineEntsWithSamePoint.Clear();
            }

            foreach (DbEntities parent in sortingLineEnts)
            {
                SortedList<int, DbEntities> list;

                // targetのポインタ配列上にあるパーツ配列から順にベースとなるパーツ配列に同じのものがないか調べます
                list = new SortedList<int, DbEntities>();
                foreach (DbEntity child in parent)
                {
                    for (int i = 0; i < baseLineEnts.Count; i++)
                    {
                        // 調べるパーツ配列からベースとなるパーツ配列に同じのものがあれば記録する
                        //index同じものをグループ化出来る
                        if (baseLineEnts[i].Contains(child.ID))
                        {
                            if (list.ContainsKey(i))
                            {
                                list[i].Add(child);
                            }
                            else
                            {
                                DbEntities newLine;

                                newLine = new DbEntities();
                                newLine.Add(child);
                                list.Add(i, newLine);
                            }

                            break;
                        }
                    }
                }

                // 調べたパーツ配列から結線開始フロアを基準として束ねる配線を整理して新しいパーツ配列に格納する
                string floorName;
                DbEntities entity;
                DbEntities lineEntsWithSamePointEntity;

                // floorName carries from one spot to the next along the line, so for a stack the
                // part on the same floor as the previous choice is wired. For example, a single
                // part on 2F followed by a stack on 1F and 2F picks the 2F part.
                floorName = null;
                entity = new DbEntities();
                lineEntsWithSamePointEntity = new DbEntities();

                foreach (DbEntities list0 in list.Values)
                {
                    if (list0.Count == 1)
                    {
                        // 配線が１つの場合
                        System.Collections.IEnumerator enumerator;

                        enumerator = list0.GetEnumerator();
                        enumerator.MoveNext();

                        FacilityEntity fent;

                        fent = enumerator.Current as FacilityEntity;
                        if (fent != null)
                        {
                            floorName = fent.BaseFloorName;
                            entity.Add(fent);
                            lineEntsWithSamePointEntity.Add(fent);
                        }
                    }
                    else
                    {
                        // 結線開始の配管を基準とした配線を検索する
                        FacilityEntity lowstFEnt;
                        FacilityEntity buse;

                        lowstFEnt = null;
                        buse = null;

                        foreach (DbEntity item in list0.Values)
                        {
                            FacilityEntity fent;

                            fent = item as FacilityEntity;
                            if (fent == null)
                            {
                                continue;
                            }

                            // lowstFEnt keeps the first facility entity of the stack as a
                            // fallback. While no floor is known yet, the first entity also becomes
                            // buse and sets the floor.
                            if(lowstFEnt == null)
                            {
                                // 結線開始の配管が見つからない時後で使う
                                lowstFEnt = fent;
                            }

                            if (buse == null)
                            {
                                if (string.IsNullOrEmpty(floorName))
                                {
                                    // 結線開始の配管が見つからない時後で使う
                                    floorName = fent.BaseFloorName;
                                    buse = fent;
                                }
                                else if (floorName == fent.BaseFloorName)
                                {
                                    // 結線開始の配管基準所見つけて次にLowstパーツを探す
                                    buse = fent;
                                }
                            }

                            lineEntsWithSamePointEntity.Add(fent);
                        }

                        if (buse != null)
                        {
                            // 結線開始の配管で見つかったので新しい配線に格納してリストに追加する
                            entity.Add(buse);
                        }
                        else
                        {
                            // If no part of the stack is on the current floor, the first one is
                            // wired and its floor becomes the one that later spots follow.
                            if (lowstFEnt != null)
                            {
                                // 結線開始の配管が見つからないので最初に見つかったパーツを使う
                                entity.Add(lowstFEnt);
                                floorName = lowstFEnt.BaseFloorName;
                            }
                        }
                    }
                }

                // One entry per sorted line is added even when it is empty, which keeps lineEnts
                // aligned with the baseEnts built in GetXYPointsAndEntities.
                lineEnts.Add(entity);

                if(lineEntsWithSamePoint != null)
                {
                    lineEntsWithSamePoint.Add(lineEntsWithSamePointEntity);
                }

            }
        }


        /////////////////////////////////////////////////////////////////////////////////
        // 作って


        /// <summary>
        /// タッチされているところに配線を作ります
        /// </summary>
        private void CreateEntity()
        {
            // 編集中の配線表示は一旦消します
            this.CancelUpdateEntities();

            // 表示中のトラッカーを消す
            this.ClearTracker();

            // 選択要素でデータ送りする
            if (this.selectEntity.Count == 0)
            {
                // An empty selection leaves nothing on screen, since the preview and trackers were
                // cleared just above.
                return;
            }

            // Layoutを取得します
            Layout selectLayout;
            ValleLia.Drawing.Viewport viewport;

            // The layout and viewport of the first selected item are used for all parts, including
            // the per-line work below.
            selectLayout = this.selectEntity[0].Layout;
            viewport = this.selectEntity[0].Viewport;

            Point normal;
            Point vector;

            normal = viewport.Normal;
            vector = Point.ZVector;

            // When the viewport normal and the Z vector satisfy IsVertical, the method returns
            // with the preview cleared and no wires or trackers.
            if (normal.IsVertical(vector))
            {
                // ビューポートがZの時はAutoWiringしない
                return;
            }

            // 3つのレイヤを混在している場合、グループ化する
            Dictionary<string, DbEntities> groupEntities = this.GroupingEntities(viewport, this.selectEntity.GetEntities());

            // Rows and columns are computed over all groups together. groupEntities is kept to
            // find, after wiring, which group each wired part came from.
            DbEntities groupingForWiringLongest = new DbEntities();
            foreach (DbEntities item in groupEntities.Values)
            {
                groupingForWiringLongest.Add(item);
            }

            // X/Y軸方向で筋になっているパーツ配列とポインタ配列をそれぞれ作ります。

            List<DbEntities> xLineEnts;
            List<DbEntities> yLineEnts;
            DbEntities baseEnts;

            xLineEnts = new List<DbEntities>();
            yLineEnts = new List<DbEntities>();
            baseEnts = new DbEntities();

            ValleLia.Math.Rectangle rangArea = new ValleLia.Math.Rectangle();

            // lineEnts here receives the sorted wiring lines, and lineEntsWithSamePoint receives,
            // per line, every part including stacked ones. baseEnts gets one base part per line.
            if (!this.GetXYPointsAndEntities(viewport, groupingForWiringLongest, ref rangArea, xLineEnts, yLineEnts, baseEnts))
            {
                return;
            }

            // Existing wires joining two parts of the same line are deleted before new wires are
            // made; a line with fewer than two parts is left alone.
            foreach (DbEntities item in yLineEnts)
            {
                // 2つ未満なら同線上にパーツがないと判断，配線を作りません
                if (item.Count < 2)
                {
                    continue;
                }

                this.RemoveElectricWire(viewport, item);
            }

            // 配線エンティティの参照を保持するコレクションを作成する
            DbEntities hitEntities;

            hitEntities = new DbEntities();

            // 作成した配線と、配線したパーツのグループを保持する
            Dictionary<string, DbEntities> groupingCheckDuplicateEntities;
            DbEntities list;

            groupingCheckDuplicateEntities = new Dictionary<string, DbEntities>();
            list = new DbEntities();

            // 配線を作成します
            int baseIndex;

            baseIndex = 0;

            // baseIndex must advance for every line, skipped ones included, because baseEnts holds
            // exactly one base part per line in the same order.
            foreach (DbEntities item in xLineEnts)
            {
                // 2つ未満なら同線上にパーツがないと判断，配線を作りません
                if (item.Count < 2)
                {
                    baseIndex++;
                    continue;
                }

                // 要素数取得
                int arrayLength;
                uint[] ids;

                arrayLength = item.Count;

                // 配線配列格納
                Layout layout;

                layout = this.selectEntity[0].Layout;
                viewport = this.selectEntity[0].Viewport;

                // 配線作成
                ids = item.ToIDArray();

                // Neighbours in the sorted line are joined in pairs: parts A, B and C give wires A
                // to B and B to C.
                for (int xc = 0; xc < arrayLength - 1; xc++)
                {
                    FacilityEntity start;
                    FacilityEntity end;

                    start = item[ids[xc]] as FacilityEntity;
                    end = item[ids[xc + 1]] as FacilityEntity;

                    if (start == null || end == null)
                    {
                        continue;
                    }

                    ElectricWire wire;
                    uint[] baseIds;

                    baseIds = baseEnts.ToIDArray();

                    // The line's base part is passed with each pair. A null result means no wire
                    // is made for this pair.
                    wire = this.CreateEntity(layout, viewport, start, end, baseEnts[baseIds[baseIndex]] as FacilityEntity);

                    if (wire != null)
                    {
                        // 配線の回路番号をオートで作る
                        System.Collections.IEnumerator wireset;

                        // Every entity returned by SetAutoCircuitNumber is collected once by ID,
                        // so its circuit number rubber is drawn only once below.
                        wireset = this.SetAutoCircuitNumber(wire).GetEnumerator();
                        while (wireset.MoveNext())
                        {
                            DbEntity entity;

                            entity = (DbEntity)wireset.Current;

                            if (!hitEntities.Contains(entity.ID))
                            {
                                hitEntities.Add(entity);
                            }
                        }

                        // 有効な配線ならリストに登録しておく
                        StringCollection messages;

                        messages = new StringCollection();
                        // A wire that passes CheckParameters is kept, and both its end parts are
                        // moved into groupingCheckDuplicateEntities. A failing wire reports its
                        // messages and calls CancelUpdateEntities, as at the start of this method,
                        // while the loop goes on with the remaining pairs.
                        if (wire.CheckParameters(messages))
                        {
                            list.Add(wire);
                            this.MoveGroupingEntities(groupingCheckDuplicateEntities, start, groupEntities);
                            this.MoveGroupingEntities(groupingCheckDuplicateEntities, end, groupEntities);
                        }
                        else
                        {
                            Application.Message.Error(messages);
                            this.CancelUpdateEntities();
                        }
                    }

                }

                baseIndex++;
            }

            // With no valid wire, no circuit number rubber and no port trackers are shown.
            if (list.Count == 0)
            {
                return;
            }

            // 回路番号用のラバーを作る（このコマンド時は仮更新データが無いので）
            foreach (DbEntity entity in hitEntities)
            {
                // 回路番号を表示
                ElectricWire wire = entity as ElectricWire;
                if (wire != null)
                {
                    this.ShowRubberOfCircuitNumber(wire);
                }
            }

            // グーピングした配線のうち上下線を調べます
            foreach (DbEntities vall in groupingCheckDuplicateEntities.Values)
            {
                // For each group of wired parts the area is measured again, with null lists so
                // only rangArea is filled. A group without facility entities is skipped.
                if (!this.GetXYPointsAndEntities(viewport, vall, ref rangArea, null, null, null))
                {
                    continue;
                }

                // With the debug switch on, the measured area and its edge 0 are drawn as a
                // rectangle and a plus mark, on the current layer and with the design panel's pen.
                if (Application.get_Debug("PartsConnect.VisibleRect"))
                {
                    // テスト用に検出された部品の輪郭を表示
                    ValleLia.Entities.General.Rectangle rectangle;
                    rectangle = (ValleLia.Entities.General.Rectangle)this.CreateEntity(typeof(ValleLia.Entities.General.Rectangle));
                    rectangle.Normal = rangArea.Normal;
                    rectangle.Vector = rangArea.Vector;
                    rectangle.BasePoint = rangArea.Center;
                    rectangle.Height = rangArea.Height;
                    rectangle.Width = rangArea.Width;
                    rectangle.PenColor = this.DesignPanel.Color;
                    rectangle.PenWidth = this.DesignPanel.Width;
                    rectangle.PenPattern = this.DesignPanel.Pattern;
                    rectangle.LayerID = this.GetLayerID();

                    ValleLia.Entities.General.Point spot;

                    spot = (ValleLia.Entities.General.Point)this.CreateEntity(typeof(ValleLia.Entities.General.Point));
                    spot.Location = rangArea.get_Edge(0);
                    spot.Type = global::ValleLia.Drawing.PointMark.Type.Plus;
                    spot.PenColor = this.DesignPanel.Color;
                    spot.PenWidth = this.DesignPanel.Width;
                    spot.PenPattern = this.DesignPanel.Pattern;
                    spot.LayerID = this.GetLayerID();
                }

                double distance;
                FacilityEntity baseEntity;

                // A distance of -1 marks that no candidate has been seen yet. The part whose base
                // point is nearest in XY to edge 0 of the area gets the port trackers.
                distance = -1;
                baseEntity = null;

                foreach (DbEntity ent in vall)
                {
                    FacilityEntity fent;

                    fent = ent as FacilityEntity;

                    if (fent == null)
                    {
                        continue;
                    }

                    Point vertex = rangArea.get_Edge(0);
                    Point basePoint;

                    basePoint = fent.BasePoint;
                    double result = basePoint.DistanceXY(vertex);

                    if (distance < 0 || distance > result)
                    {
                        distance = result;
                        baseEntity = fent;
                    }
                }

                // 端子ポートを描画する
                this.ShowConnectPortTrackers(baseEntity, selectLayout, viewport, list);
            }
        }



        /// <summary>
        /// 回路番号用のラバーを作る（このコマンド時は仮更新データが無いので）
        /// </summary>
        /// <param name="entity">配線</param>
        private void ShowRubberOfCircuitNumber (ElectricWire entity)
        {
            // 回路番号を表示
            if (this.CurrentViewport != null && entity != null)
            {
                {
                    // Draws the circuit number label of a wire as rubber text in the current
                    // viewport. With no viewport, no wire, or fewer than two display points,
                    // nothing is added.
                    PointArray dpoints;
                    string lines1;

                    dpoints = entity.GetDisplayPoints(this.CurrentViewport);
                    if (dpoints.Count < 2)
                    {
                        return;
                    }

                    PointArray displayPoints;
                    Point displayStart;
                    Point displayEnd;

                    displayPoints = entity.GetDisplayPoints(this.CurrentViewport);

                    displayStart = new Point();
                    displayEnd = new Point();

                    // On a four-point display path the label sits on the middle segment (points 1
                    // to 2); any other path uses its last segment.
                    if (displayPoints.Count == 4)
                    {
                        displayStart = displayPoints[1];
                        displayEnd = displayPoints[2];
                    }
                    else
                    {
                        displayStart = displayPoints[displayPoints.Count - 2];
                        displayEnd = displayPoints[displayPoints.Count - 1];
                    }

                    string boardName;
                    string circuitNumberName;
                    string subscript1;
                    string subscript2;
                    string subscript3;

                    boardName = entity.BoardName;
                    circuitNumberName = entity.CircuitNumberName;
                    subscript1 = entity.CircuitNumberSubScript;
                    subscript2 = entity.CircuitNumberSubScript2;
                    subscript3 = entity.CircuitNumberSubScript3;

                    // The label is the board name, a line break, then the circuit number name with
                    // the non-empty subscripts in one bracket pair, separated by spaces. For
                    // example, board P1, name L1 and subscripts a, empty, c give P1, a newline,
                    // then L1[a c]. Subscripts are ignored when the name is empty.
                    lines1 = "";

                    if (!string.IsNullOrEmpty(boardName))
                    {
                        lines1 += boardName;
                    }

                    if (!string.IsNullOrEmpty(circuitNumberName))
                    {
                        if (!string.IsNullOrEmpty(lines1))
                        {
                            lines1 += "\r\n";
                        }

                        lines1 += circuitNumberName;

                        int scriptCount;

                        scriptCount = 0;

                        if (!string.IsNullOrEmpty(subscript1))
                        {
                            lines1 += "[" + subscript1;
                            scriptCount = 1;
                        }

                        if (!string.IsNullOrEmpty(subscript2))
                        {
                            if (scriptCount > 0)
                            {
                                lines1 += " " + subscript2;
                            }
                            else
                            {
                                lines1 += "[" + subscript2;
                            }

                            scriptCount++;
                        }

                        if (!string.IsNullOrEmpty(subscript3))
                        {
                            if (scriptCount > 0)
                            {
                                lines1 += " " + subscript3;
                            }
                            else
                            {
                                lines1 += "[" + subscript3;
                            }

                            scriptCount++;
                        }

                        // The closing bracket is added only when some subscript opened one.
                        if (scriptCount > 0)
                        {
                            lines1 += "]";
                        }
                    }

                    RubberOfElectricTexts rubber;

                    rubber = new ValleLia.Drawing.RubberOfElectricTexts();

                    rubber.AddTextItem(this.CurrentViewport.ID, lines1, displayStart, displayEnd);

                    // ラバー追加
                    this.AddRubberItem(rubber);
                }
            }
        }

        /// <summary>
        /// 重複した配線を削除する
        /// </summary>
        /// <param name="viewport">選択物の描画 <see cref="Viewport" /></param>
        /// <param name="ents"><see cref="DbEntities" />.</param>
        private void RemoveElectricWire(ValleLia.Drawing.Viewport viewport, DbEntities ents)
        {
            // Deletes wires that already join two parts of ents. normalPorts records each wire ID
            // the first time a part links to it; when another part links to the same wire, that
            // wire is queued for deletion. For example, if parts A and B both link to W1, W1 is
            // deleted, while a wire linked only to A stays. Only wires drawn in the viewport with
            // both WireStartPoint and WireEndPoint linkage items count.
            List<uint> ids;
            DbEntities delEntities;
            Dictionary<uint, FacilityEntity> normalPorts;

            delEntities = new DbEntities();

            // Dictionary = Key => Link先EntityID,Value => リンク元のEntity
            normalPorts = new Dictionary<uint, FacilityEntity>();

            // ネットリスト入力確認
            foreach (DbEntity ent in ents)
            {
                FacilityEntity fent;

                fent = ent as FacilityEntity;
                if (fent == null)
                {
                    continue;
                }

                //fent.GetLinkedList = 結線しているとこのリスト
                ids = fent.GetLinkedList();
                if (ids == null)
                {
                    continue;
                }

                uint id;

                foreach (uint item in ids)
                {
                    id = item;

                    ElectricWire wire;

                    wire = this.FindEntity(id) as ElectricWire;
                    if (wire != null && wire.IsDraw(viewport))
                    {
                        // ここまでに同じ配線のつり合い点が無いか調べる
                        LinkageItem start;
                        LinkageItem end;

                        // 配線の始点で記録
                        start = wire.GetLinkageItem("WireStartPoint");

                        // 配線の終点で記録
                        end = wire.GetLinkageItem("WireEndPoint");

                        // 始点、終点の両方があればすでに自動結線されている
                        if (start != null && end != null)
                        {
                            // 既に自動配線されている、というデータを格納しておく
                            if (normalPorts.ContainsKey(id))
                            {
                                delEntities.Add(wire);
                            }
                            else
                            {
                                normalPorts.Add(id, fent);
                            }
                        }
                    }
                }
            }

            foreach (DbEntity ent in delEntities)
            {
                ent.Delete();
            }

            // Rubber is cleared here too; CreateEntity draws circuit number rubber again only for
            // the wires it creates.
            this.ClearRubberItem();
        }

        /////////////////////////////////////////////////////////////////////////////////
        // Tracker関係
        /// <summary>
        /// 配線と管路構築時に必要な接続ポートをPiciking用点を取得します
        /// </summary>
        /// <param name="viewport">The current drawing <see cref="Viewport"/>.</param>
        /// <param name="fent">check.</param>
        /// <param name="portinfo">ポート名/点<see cref="KeyValuePair"/>.</param>
        /// <returns>取得できた場合true。取得できなければfalse.</returns>
        private bool GetConnectPort(ValleLia.Drawing.Viewport viewport, FacilityEntity fent, ref KeyValuePair<string, Point> portinfo)
        {
            // Picks the port a wire should attach to on fent, and returns it as
            // SymbolConnectPoint(name) with its point. A name stored in portNameDict under a
            // matching grouping key wins. Otherwise the port at the base point in XY is used, and
            // failing that the first port listed. Returns false, with portinfo unchanged, when
            // viewport or fent is null or the part has no wire ports.
            if (viewport != null && fent != null)
            {
                string dname;
                string name;
                Point dp;
                Point p;
                string someKey;
                string keyName;

                Dictionary<string, Point> ports = fent.GetElectricWirePort(viewport);
                name = null;
                p = new Point();

                //一時的ストアした位置情報に近いポートを探します
                someKey = this.CreateGroupingKey(viewport, fent);
                keyName = null;

                foreach (string item in this.portNameDict.Keys)
                {
                    if (this.IsEqualGroupingKey(someKey, item))
                    {
                        keyName = item;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(keyName))
                {
                    dname = this.portNameDict[keyName];

                    foreach (string item in ports.Keys)
                    {
                        if (item == dname)
                        {
                            name = item;
                            p = ports[item];
                            break;
                        }
                    }
                }

                // 一時的ストアした位置情報に近いポートを取得できなかったら、最初のポートでも取得しておいて
                if (string.IsNullOrEmpty(name))
                {
                    // 一時的にストアした名前で見つからない場合
                    foreach (string item in ports.Keys)
                    {
                        // The first port is kept as a fallback while the loop keeps looking for a
                        // port at the base point.
                        if (string.IsNullOrEmpty(name))
                        {
                            // データが無い時ダミーとして取得しておく
                            name = item;
                            p = ports[item];
                        }

                        Point basePoint;

                        basePoint = fent.BasePoint;
                        dp = ports[item];
                        if (dp.IsNearXY(basePoint))
                        {
                            name = item;
                            p = ports[item];
                            break;
                        }
                    }
                }

                // データがあるかどうかに関係なく、データが格納されているので取得する
                if (!string.IsNullOrEmpty(name))
                {
                    KeyValuePair<string, Point> item;
                    item = new KeyValuePair<string, Point>(string.Format("SymbolConnectPoint({0})", name), p);
                    portinfo = item;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 端子ポートを描画する
        /// </summary>
        /// <param name="fentity">基本となる特定のパーツ配列</param>
        /// <param name="layout">配置情報</param>
        /// <param name="viewport">描画位置</param>
        /// <param name="elEnts">ポインタDbEntity</param>
        private void ShowConnectPortTrackers(FacilityEntity fentity, Layout layout, ValleLia.Drawing.Viewport viewport, DbEntities elEnts)
        {
            // Adds a clickable round tracker for every wire port of fentity except the one a wire
            // already uses, so the user can move the connection to another port. Nothing is shown
            // when any argument is null. When no connected port is found, every port gets a
            // tracker.
            if (fentity != null && layout != null && viewport != null && elEnts != null)
            {
                string connectedPortName;
                Dictionary<string, Point> basePorts;

                // 端子ポートを描画する
                // 配線結線Portが無い場合はそもそも結線されないので描けない
                connectedPortName = this.GetConnectedPortName(fentity, elEnts);

                // 基点となるパーツから配線Portを取得
                basePorts = fentity.GetElectricWirePort(viewport);

                foreach (string portName in basePorts.Keys)
                {
                    // 結線に使用しているイメージトラッカーは追加しない
                    if (portName == connectedPortName)
                    {
                        continue;
                    }

                    Tracker tracker0;

                    tracker0 = new Tracker();
                    tracker0.Type = TrackerType.Round;

                    tracker0.ClientColorNo = SystemColorNo.Electric;

                    string endstr;
                    string midstr;
                    string firststr;

                    endstr = "]";
                    midstr = "][";
                    firststr = "ModifyPoint[";

                    // The name encodes the entity and the port; for example, entity 42 and port P2
                    // give ModifyPoint[42][P2].
                    tracker0.Name = firststr + fentity.ID + midstr + portName + endstr;
                    tracker0.LayoutID = layout.ID;
                    tracker0.Viewport = viewport;

                    Point pointSource;

                    pointSource = basePorts[portName];
                    tracker0.Point = pointSource;
                    tracker0.Clicked += new TrackerEventHandler(this.ChangeTrackerClicked);

                    this.AddTracker(tracker0);
                }
            }
        }

        /// <summary>
        /// 位置情報変更用コンバータ
        /// </summary>
        /// <param name="tracker">トラッカー/<see cref="Tracker"/></param>
        /// <param name="e">EventArg/<see cref="TrackerEventArgs"/></param>
        private void ChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // Stores the clicked port as the preferred port for every part sharing the clicked
            // part's grouping key, then rebuilds the whole preview. The old trackers are removed
            // at once, and CreateEntity adds a fresh set.
            this.ClearTracker();

            string targetKey;
            string key1;
            string portName;
            uint id;
            FacilityEntity fent;

            // Bracket 0 of the tracker name holds the entity ID and bracket 1 holds the port name,
            // in the order ShowConnectPortTrackers writes them.
            id = (uint)StringConvert.GetParameterBracketToInt(tracker.Name, 0);
            fent = this.FindEntity(id) as FacilityEntity;
            if (fent != null)
            {
                // 一時的に記録する
                key1 = this.CreateGroupingKey(tracker.Viewport, fent);
                portName = StringConvert.GetParameterBracket(tracker.Name, 1);
                targetKey = null;

                foreach (string item in this.portNameDict.Keys)
                {
                    if (this.IsEqualGroupingKey(key1, item))
                    {
                        targetKey = item;
                        break;
                    }
                }

                // An existing key that compares equal is overwritten, so each group keeps one
                // entry even when the angles differ slightly.
                if (!string.IsNullOrEmpty(targetKey))
                {
                    this.portNameDict[targetKey] = portName;
                }
                else
                {
                    this.portNameDict.Add(key1, portName);
                }
            }

            // The preview is rebuilt even when the entity is no longer found.
            this.CreateEntity();
            this.Invalidate();
        }

        /// <summary>
        /// 端子ポートを描画するかどうかを判定する
        /// </summary>
        /// <param name="fentity">基本となる特定のパーツ配列</param>
        /// <param name="elEnts">ポインタDbEntity</param>
        /// <returns>接続する配線が存在するPort名</returns>
        private string GetConnectedPortName(FacilityEntity fentity, DbEntities elEnts)
        {
            string key;
            List<uint> ids;

            // Finds which port of fentity a wire in elEnts uses. It first checks portNameDict with
            // the symbol parts path as an exact key. It then looks on each wire that is both
            // linked from the part and present in elEnts for the linkage item carrying the part's
            // own ID, and returns that item's Parameter1. Null means no port is known.
            key = fentity.GetSymbolPartsPath();

            if (this.portNameDict.ContainsKey(key))
            {
                return this.portNameDict[key];
            }

            // userパーツ部品に接続しているイメージ部品が配線配列に存在するか検索する
            ids = fentity.GetLinkedList();
            if (ids == null)
            {
                return null;
            }

            foreach (uint id in ids)
            {
                if (!elEnts.Contains(id))
                {
                    continue;
                }

                //配線に位置情報が保存されているのが前提条件
                foreach (LinkageItem item in elEnts[id].GetLinkageItems())
                {
                    if (item.ID == fentity.ID)
                    {
                        return item.Parameter1;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 配線のアルゴリズム作成時にグループ化するためのキーを作る
        /// </summary>
        /// <param name="viewport">描画情報</param>
        /// <param name="fent">エンティティ選択物</param>
        /// <returns>グループ化キー</returns>
        private string CreateGroupingKey(ValleLia.Drawing.Viewport viewport, FacilityEntity fent)
        {
            string format;
            string partsPath;
            Point vector;

            // The key is the XY angle between the drawing plane vector and the part's vector in G
            // format, then a bar, then the symbol parts path. For example, angle 0 and path A give
            // 0|A.
            partsPath = fent.GetSymbolPartsPath();

            // 回転角
            vector = fent.Vector;

            double angle;

            angle = viewport.DrawingPlaneVector.AngleXY(vector);

            // フォーマット作成
            format = angle.ToString("G") + "|" + partsPath;

            return format;
        }

        /// <summary>
        /// グループ化キー比較処理
        /// </summary>
        /// <param name="key1">配線のアルゴリズム作成時にグループ化するためのキー</param>
        /// <param name="key2">配線のアルゴリズム作成時にグループ化するためのキー</param>
        /// <returns>同じ位置</returns>
        private bool IsEqualGroupingKey(string key1, string key2)
        {
            // Keys match when both parse, the angles are near-equal by Calc.IsNearValue, and the
            // paths are equal. A key that fails to parse never matches, not even itself.
            string partsPath1 = null;
            string partsPath2 = null;

            double angle1;
            double angle2;

            // 指定したパラメータを解析する
            if (!this.TryParseKey(key1, out partsPath1, out angle1))
            {
                return false;
            }

            // 指定したパラメータを解析する
            if (!this.TryParseKey(key2, out partsPath2, out angle2))
            {
                return false;
            }

            //回転角が同じで同じパーツを結線するときに使う
            if (Calc.IsNearValue(angle1, angle2) && partsPath1 == partsPath2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指定したパラメータを解析する
        /// </summary>
        /// <param name="key">指定現在位置の指定したグループ化キー</param>
        /// <param name="partsPath">指定現在位置の指定したユーザーパーツ名</param>
        /// <param name="angleXY">指定現在位置の角のある指定したゼロ</param>
        /// <returns>Result.</returns>
        private bool TryParseKey(string key, out string partsPath, out double angleXY)
        {
            // keyの形式は「回転角 + "|" + DrawingPartsの形状情報パス」
            // のように構成しています。ここでは分割して情報を取得します。
            partsPath = null;

            int index;

            angleXY = 0.0;

            // Only the first bar splits the key, so a path containing a bar stays whole; for
            // example, 1.5|A|B gives angle 1.5 and path A|B. ToString("G") in CreateGroupingKey
            // and double.TryParse here both use the current culture.
            index = key.IndexOf("|");
            if (index < 0)
            {
                return false;
            }

            string dAName;

            dAName = key.Substring(0, index);
            if (!double.TryParse(dAName, out angleXY))
            {
                return false;
            }

            partsPath = key.Substring(index + 1);

            return true;
        }




        /////////////////////////////////////////////////////////////////////////////////
        // PanelとかListとか

        /// <summary>
        /// Commandが内包する「電線記号パネル」の内容を更新します。
        /// ARTICLEMARKSETTINGコマンドで更新された内容と一致させます。
        /// </summary>
        private void UpdateArticleMarkSetting()
        {
            ValleLia.Entities.Facility.ArticleMarkSetting setting;
            // ArticleMarkSettingPanelに現在の設定情報を通して内容を更新させます。
            this.panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting;
            this.panelArticleMark.MarkComboBoxReNew(this, null);

            // 更新中の配線表示は一旦消します
            this.CancelUpdateEntities();
            // ArticleMarkSettingCommandのEntityにも設定情報を適用し、更新します。
            setting = this.FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
            // The preview was cancelled before the setting entity changed, so the
            // FlushUpdateEntities that follows runs without the preview wires.
            setting.Set(this.ArticleMarkSetting);

            this.FlushUpdateEntities();
        }


        /// <summary>
        /// 工事詳細パネルの型式(IndoorName)を設定します
        /// </summary>
        private void SetArticleDetailPanelMaterialName()
        {
            int usePanelFlag;

            // The material name is the Name of the selected mark's info only when a non-zero mark
            // ID is checked and Infos has it; in every other case it is cleared to an empty
            // string.
            if (this.panelArticleMark.ArticleMarkID != 0 && this.panelArticleMark.MarkChecked)
            {
                usePanelFlag = 0;
            }
            else
            {
                usePanelFlag = 1;
            }

            if (usePanelFlag == 0)
            {
                WiringCreateArticleMarkPanel item;

                item = this.panelArticleMark;

                if (this.ArticleMarkSetting.Infos[item.ArticleMarkID] != null)
                {
                    WiringCreateArticleMarkPanel articlePanel;

                    articlePanel = this.panelArticleMark;
                    this.panelArticleMarkDetail.MaterialName = this.ArticleMarkSetting.Infos[articlePanel.ArticleMarkID].Name;
                }
                else
                {
                    this.panelArticleMarkDetail.MaterialName = "";
                }
            }
            else
            {
                this.panelArticleMarkDetail.MaterialName = "";
            }
        }

        /// <summary>
        /// パネル入力情報が変わった時の処理
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void OnParamChanged(object sender, EventArgs e)
        {
            // 選択されているならば
            if (this.SelectItem != null)
            {
                // Without SelectItem nothing is rebuilt. With it, the preview is rebuilt and the
                // view redrawn.
                this.CreateEntity();

                this.Invalidate();
            }
        }

        /// <summary>
        /// 電線記号コンボボックスの指定ページ表示ボタンが押された時の処理
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void OnArticleMarkConfigureClicked(object sender, EventArgs e)
        {
            // The preview is cancelled before the configure dialog opens and rebuilt after it
            // closes, whatever the result.
            this.CancelUpdateEntities();

            uint groupID;
            uint markID;

            // groupID and markID start as the panel's current choice and come back as the choice
            // made in the dialog.
            groupID = this.panelArticleMark.ArticleGroupID;
            markID = this.panelArticleMark.ArticleMarkID;

            // 配記号編集ダイアログ入力洗濯データを取得する。
            // 配記号設定画面を呼び出す
            if (this.ArticleMarkSettingConfigure(ValleLia.Application.MainForm, ref groupID, ref markID) == DialogResult.OK)
            {
                // On OK, the panels get clones of the updated settings and the returned IDs, and
                // so does the context when the sender is a WiringCreateContext.
                // OnArticleMarkChanged then resets the construct division and detail defaults for
                // that mark.
                this.panelConstructDivision.SetConstructDivisionSetting(this.ConstructDivisionSetting.Clone());
                this.panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
                this.panelArticleMark.ArticleGroupID = groupID;
                this.panelArticleMark.ArticleMarkID = markID;

                this.OnArticleMarkChanged(null, null);

                WiringCreateContext context;

                context = sender as WiringCreateContext;
                
                if(context != null)
                {
                    context.SetConstructDivisionSetting(this.ConstructDivisionSetting.Clone());
                    context.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
                    context.ArticleGroupID = groupID;
                    context.ArticleMarkID = markID;
                }

            }

            this.CreateEntity();

            this.Invalidate();

        }


        /// <summary>
        /// スポイトボタンが押された時の処理
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void OnSpuitButtonClicked(object sender, EventArgs e)
        {
            // Toggles the eyedropper. A pressed button cancels it and is released. Otherwise
            // picking starts with the prompt, and the button stays pressed until OnSpuitedEntity
            // or OnCancelSpuitEntity releases it.
            if (this.panelArticleMark.SpuitButtonChecked)
            {
                this.CancelSpuit();

                // 自動解除用
                this.panelArticleMark.SpuitButtonChecked = false;
            }
            else
            {
                // 開始
                this.StartSpuit("Choose electrical wire to refer to");

                // ボタン確定
                this.panelArticleMark.SpuitButtonChecked = true;
            }
        }

        /// <summary>
        /// 工事区分チェックボタンが押されたら、工事管理入力可否判定を行います
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void OnCategoryChecked(object sender, EventArgs e)
        {
            // 工事詳細入力可否判定
            int useInputFlag;

            // Detail input is open only when a non-zero mark is checked and the setting has infos;
            // then the construct division is not forced and the detail panel is enabled.
            // Otherwise, for example with the mark unchecked, the construct division is forced and
            // the detail panel is disabled. b is 1 exactly when forceSelect is false.
            if (this.panelArticleMark.ArticleMarkID != 0 &&
                this.panelArticleMark.MarkChecked && this.ArticleMarkSetting.Infos.Count != 0)
            {
                useInputFlag = 0;
            }
            else
            {
                useInputFlag = 1;
            }

            // 配記号と連携して強制選択するか
            bool forceSelect;

            forceSelect = (useInputFlag != 0) ? true : false;
            this.panelConstructDivision.ForceSelectConstructDivision = forceSelect;

            byte b;

            b = (byte)(!forceSelect ? 1 : 0);
            this.panelArticleMarkDetail.Enabled = b != 0;
            
            // 機器からの指定が環境してたらパネルに反映する
            // 型式が設定されている場合
            this.SetArticleDetailPanelMaterialName();
        }

        /// <summary>
        /// 配記号コンボボックスのインデックスが変更された時、入力可能に可否判定を行います
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void OnArticleMarkChanged(object sender, EventArgs e)
        {
            // 選択したIDを取得し、配線記号情報から配記号データを取得する
            uint id;
            ArticleMarkInfo item;

            // Applies the same gate as OnCategoryChecked, then loads the defaults of the selected
            // mark.
            id = this.panelArticleMark.ArticleMarkID;

            // 工事詳細入力可否判定
            int useInputFlag;

            if (id != 0 && this.panelArticleMark.MarkChecked && this.ArticleMarkSetting.Infos.Count != 0)
            {
                useInputFlag = 0;
            }
            else
            {
                useInputFlag = 1;
            }

            // 配記号と連携して強制選択するか
            bool forceSelect;

            forceSelect = (useInputFlag != 0) ? true : false;
            this.panelConstructDivision.ForceSelectConstructDivision = forceSelect;

            byte b;

            b = (byte)(!forceSelect ? 1 : 0);
            this.panelArticleMarkDetail.Enabled = b != 0;

            // When Infos has the ID, the mark's construction ID and detail become the default
            // values and the detail becomes the current one. IsCheckedDetail is cleared so the
            // mark's own detail is in force. An unknown ID leaves all of these as they were.
            item = this.ArticleMarkSetting.Infos[id];

            if (item != null)
            {
                // 工事管理分類をデフォルトの値にします
                this.panelConstructDivision.DefaultConstructDivisionID = item.ConstructionID;

                // 工事詳細パネルをセットアップし、入力可否判定を行います。
                this.panelArticleMarkDetail.Detail = item.Detail;
                this.panelArticleMarkDetail.IsCheckedDetail = false;
                this.panelArticleMarkDetail.UpdateDetailPanelEnable();
                
                // 工事詳細をデフォルトの値にします
                this.panelArticleMarkDetail.DefaultDetail = item.Detail;
            }

            // 機器からの指定が環境してたらパネルに反映する
            this.SetArticleDetailPanelMaterialName();
        }


        /// <summary>
        /// 工事管理コンボボックスのインデックスが変更された時、工事管理入力可否判定を行います
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void OnConstructDivisionChanged(object sender, EventArgs e)
        {
            // 工事管理変更時 ： 結線設定での強制設定値をこのパネルに反映させます。
            this.panelHeight.ConstructDivisionID = this.panelConstructDivision.ConstructDivisionID;
        }


        /// <summary>
        /// 配線の高さパネルで室指定した場合、過去の点取りをリバースするようにします。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void OnHeightTypeChanged(object sender, EventArgs e)
        {
            // Nothing happens without a selection. In room mode the selection is re-selected
            // before the rebuild; then OnSelectChangedEntity re-evaluates the direction and
            // rebuilds the preview.
            if (this.SelectItem != null)
            {
                if (this.panelHeight.IsRoom)
                {
                    // 選択解除直後状態では、リバース機能働かず、余計な配線消せなかったので追加
                    this.selectEntity.ReSelecting();
                }

                // 選択の変更時に行う処理
                this.OnSelectChangedEntity();
            }
        }

        /// <summary>
        /// 電線記号の設定項目追加ボタンが押された時の処理
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void OnAddSettingButtonClicked(object sender, EventArgs e)
        {
            // Adds a mark with an empty name and no materials, built from the current detail and
            // construct division.
            this.AddArticleMarkSetting(sender, false);
        }

        /// <summary>
        /// 電線記号の設定項目追加ボタンが押された時の処理
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void OnCopyAndAddSettingButtonClicked(object sender, EventArgs e)
        {
            // Adds a mark that starts from the current mark's name and material IDs.
            this.AddArticleMarkSetting(sender, true);
        }

        /// <summary>
        /// 電線記号の設定を追加する
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="isCopy">現在地使用して登録するか</param>
        private void AddArticleMarkSetting(object sender, bool isCopy)
        {
            ValleLia.Tools.ArticleMarkSetting newSetting;
            ArticleMarkInfo item;

            // The temporary entry is added to newSetting, a clone that is given to the dialog. The
            // command's own ArticleMarkSetting changes only through InsertInfo after OK.
            newSetting = this.ArticleMarkSetting.Clone();

            // 現在選択値のPathを元に仮インデックス作る
            // 選択中の電線記号のPathを取得する。

            item = newSetting.Infos[this.panelArticleMark.ArticleMarkID];

            // If the selected mark is not in the setting, nothing is added and no dialog opens.
            if (item == null)
            {
                return;
            }

            // パネルから工事詳細を取得する
            ArticleMarkDetail currentDetail = this.panelArticleMarkDetail.Detail;

            string name;
            List<uint> materialIDs;

            name = "";
            materialIDs = new List<uint>();

            // Copy mode starts from the current mark's name and material IDs, and plain add starts
            // empty. Both take the detail from the detail panel and the construct division ID from
            // its panel.
            if (isCopy)
            {
                // 仮登録用のインデックス作る
                name = item.Name;
                materialIDs = item.MaterialIDs;
            }

            uint index;

            index = newSetting.AddInfo(
                this.panelArticleMark.ArticleGroupID,
                name,
                currentDetail.PowerLines,
                currentDetail.EarthLines,
                currentDetail.EmptyPlumbing,
                currentDetail.Subscript,
                this.panelConstructDivision.ConstructDivisionID,
                materialIDs);

            // 使用中の配線を探す。
            DbEntities dbents;
            ValleLia.Tools.UInt32Collection useAddIndex;

            Dictionary<uint, DbEntities> elecWires;
            dbents = null;
            // Indices of marks that still have wires in use are collected and passed to the
            // dialog; indices whose collection is empty are left out.
            elecWires = this.GetUsingSubsetEnts(ref dbents);
            useAddIndex = new ValleLia.Tools.UInt32Collection();

            foreach (uint arrayInx in elecWires.Keys)
            {
                if (elecWires[arrayInx].Count > 0)
                {
                    // 配線が無いものは除く
                    useAddIndex.Add(arrayInx);
                }
            }

            // 仮登録用のインデックスを現在値として渡す作る
            ValleLia.Tools.UInt32Collection nowIndex;

            nowIndex = new ValleLia.Tools.UInt32Collection();
            nowIndex.Add(index);

            // 電線記号編集ダイアログ初期化
            ArticleMarkSettingEditDialog dialog;

            // nowIndex holds only the temporary entry, which makes it the dialog's current item.
            dialog = new ArticleMarkSettingEditDialog(false, newSetting, nowIndex, this.panelArticleMark.ArticleGroupID, useAddIndex);

            dialog.CustomPatterns = this.Patterns.CustomPatterns;
            dialog.ConstructDivisionSetting = this.ConstructDivisionSetting;

            // 工事管理をデフォルトの値にします
            if (this.panelConstructDivision.OverrideConstructDivision)
            {
                // 工事管理オーバーライド時はオーバーライド値
                dialog.ConstructionID = this.panelConstructDivision.ConstructDivisionID;
            }
            else
            {
                // Without the override, the selected mark's own construction ID is the dialog
                // default; with the override, the panel's ID is used.
                dialog.ConstructionID = item.ConstructionID;
            }

            // サイズ
            string fullKey;
            fullKey = "Cmd.Electric.ArticleMarkSettingPanel.EditDialog.Size";
            // The window size is restored from this key before the dialog is shown, and saved
            // after it closes whether or not it was accepted.
            Application.Parameters.GetWindowSize(fullKey, dialog);

            // ダイアログ表示
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                List<uint> dailogmaterialIDs;

                dailogmaterialIDs = dialog.GetCurrentMaterialIDs();

                // OK時の処理
                // ダイアログの結果を元に電線記号の設定内容を更新する

                uint newGroupID;

                // The group is looked up by name. A result of 0 for a group the dialog marks as
                // new creates that group.
                newGroupID = this.ArticleMarkSetting.Groups.Find(dialog.GroupName);

                if (newGroupID == 0 && dialog.IsNewGroup())
                {
                    newGroupID = this.ArticleMarkSetting.AddGroup(dialog.GroupName);
                }

                // 配記号表の何個目に挿入するのか求める
                uint hairetsu;

                // hairetsu counts Order entries up to and including the current mark, which gives
                // the position right after it. For example, Order 5, 8, 12 with current mark 8
                // gives 2, and a mark not in the group gives 3, the end.
                hairetsu = 0;

                foreach (uint hairetuItem in this.ArticleMarkSetting.Groups[newGroupID].Order)
                {
                    hairetsu++;

                    if (hairetuItem == this.panelArticleMark.ArticleMarkID)
                    {
                        break;
                    }
                }

                // 求めたリスト場位置で更新する
                uint myInx;

                myInx = this.ArticleMarkSetting.InsertInfo(
                    hairetsu,
                    newGroupID,
                    dialog.Name,
                    dialog.PowerLines,
                    dialog.EarthLines,
                    dialog.EmptyPlumbing,
                    dialog.Subscript,
                    dialog.ConstructionID,
                    dailogmaterialIDs);

                // The setting is pushed to the panel and the drawing first. Then the new entry is
                // selected, and its detail is unchecked so the mark's own detail applies.
                this.UpdateArticleMarkSetting();

                // 更新結果のIndex番号で現在値を設定する
                this.panelArticleMark.ArticleGroupID = newGroupID;
                this.panelArticleMark.ArticleMarkID = myInx;

                // 工事詳細のチェックを外す
                this.panelArticleMarkDetail.IsCheckedDetail = false;
                this.panelArticleMarkDetail.UpdateDetailPanelEnable();

                // sender parameter を変更する
                WiringCreateContext context;

                // A WiringCreateContext sender receives the updated setting and IDs, then
                // refreshes its setting buttons.
                context = sender as WiringCreateContext;

                if (context != null)
                {
                    // 工事設定するごとに、プロパティを更新をかけます。
                    context.ArticleMarkSetting = this.ArticleMarkSetting;
                    context.ArticleGroupID = newGroupID;
                    context.ArticleMarkID = myInx;
                    context.UpdateDetailBySettingButtons(true);
                }
            }

            // サイズ保存
            Application.Parameters.SetWindowSize(fullKey, dialog);
        }
    }
}
