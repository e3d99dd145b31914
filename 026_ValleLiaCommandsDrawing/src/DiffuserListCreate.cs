/*
 * Runs an interactive drawing command that gathers Diffuser entities, groups them into table
 * entities and places those tables stacked downward from a picked base point. Control moves from
 * the diffuser selection stage (selectEntities) to the point stage (selectPoint). OnMovePoint
 * rebuilds a preview on each cursor move, and OnSelectChangedPoint checks and commits that
 * preview, then returns to selection for another list. entity1list holds DiffuserList1 tables for
 * list types 0 and 2, and entity2list holds DiffuserList2 tables for types 1 and 3; each chart
 * builder cancels and clears the other list, so at most one is filled at a time. Before grouping,
 * diffusers are sorted with CompareList, which ranks by purpose type and then by CompareSub's kind
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Application;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Architecture;
using System.Collections.Specialized;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Per-run state lives in the fields below and is reset by OnBack, OnLeavePoint, the panel
    /// handlers and each commit in OnSelectChangedPoint, so a non-empty table list always means an
    /// uncommitted preview exists in the drawing.
    /// </summary>
    public class DiffuserListCreate : Command
    {

        #region メンバ変数

        /// <summary>
        /// 基点指定
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 複数選択
        /// </summary>
        private SelectEntity? selectEntities;

        /// <summary>
        /// オプション用パネル
        /// </summary>
        private DiffuserListCreatePanel? panel = null;

        /// <summary>
        /// DiffuserList1 tables for list types 0 and 2. They are cleared after every commit, on
        /// back, on leave and whenever entity2list is built, so a filled list always stands for a
        /// live preview.
        /// </summary>
        private List<DiffuserList1> entity1list = new List<DiffuserList1>();

        /// <summary>
        /// DiffuserList2 tables for list types 1 and 3. CreateChart1 and CreateChart2 keep this
        /// list and entity1list exclusive by cancelling and clearing the other one.
        /// </summary>
        private List<DiffuserList2> entity2list = new List<DiffuserList2>();

        /// <summary>
        /// The last point reported by OnMovePoint. It is null after the cursor leaves, after OnBack
        /// in the point stage and after a commit; the list type and manual input handlers rebuild
        /// the preview only while it is set.
        /// </summary>
        private SelectedPoint? selectedPointTmp;

        /// <summary>
        /// 入力値
        /// </summary>
        private string familyName = "";
        /// <summary>
        /// Cell text size, set to 3.5 in OnInitialize. It is also the base of the left and right
        /// cell margin computed in both chart builders.
        /// </summary>
        private double fontSize = 0.0;
        /// <summary>
        /// Text magnification copied into the cell text setting of every new table.
        /// </summary>
        private double magnification = 0.0;

        /// <summary>
        /// Gap added below each table before the next one is placed; both CreateChart1 and
        /// CreateChart2 use it when stacking.
        /// </summary>
        private double chart1Space = 0.0;

        /// <summary>
        /// The same key is passed to AddLayerPanel in OnInitialize and to SetLayerInitial in
        /// OnStart, so the layer panel and the initial layer use one entry.
        /// </summary>
        private const string LayerInitialKey = @"図形\表\";

        #endregion

        #region メソッド（static）

        /// <summary>
        /// Enables the command when nothing is preselected, or when at least one preselected item
        /// is a Diffuser or a type derived from it (the check uses is). A preselection without any
        /// Diffuser disables it; the loop stops at the first match.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;
            if(selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; ++i)
                {
                    if (selectEntity[i].Entity is Diffuser)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                // An empty preselection is allowed because OnStart then opens the diffuser
                // selection stage.
                status.Enabled = true;
            }
        }

        #endregion

        #region イベントハンドラ

        #endregion

        #region メソッド（Commandを継承）

        /// <summary>
        /// コマンド開始時
        /// </summary>
        /// <param name="cmd">呼出されたコマンドの配列（複数入力される場合）</param>
        /// <param name="args">呼出されたコマンドに付随していた引数の配列（スペース区切りの2番目以降の文字列）</param>
        /// <param name="selectEntity">前選択された図形群</param>
        /// <returns>初期化処理を終了していい場合はtrueを指定する</returns>
       public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
       {
            // Defaults for the cell text setting built in both chart builders; they are fixed here
            // and not read from the option panel.
            this.familyName = "HGPｺﾞｼｯｸM";
            this.fontSize = 3.5;
            this.magnification = 0.8;

            // The stacking gap starts at 3.0 for every run.
            this.chart1Space = 3.0;

            // The preselected set becomes the selection object for the whole run: it is the
            // SelectItem of the selection stage and the source of diffusers in both chart
            // builders.
            this.selectEntities = selectEntity;

            // 使用する共通パネルを登録する
            this.AddLayerPanel(ValleLia.Commands.LayerPanelValueType.VisibleLayer, DiffuserListCreate.LayerInitialKey);
            // Registers the shared design panel; its Color, Width, Pattern and ModelMode are read
            // by the chart builders when tables are created or placed.
            this.AddDesignPanel(ValleLia.Commands.DesignPanelValueType.All, true, true, true, false, true);

            // オプション用のパネルを登録しておく
            this.panel = new DiffuserListCreatePanel();
            // The three handlers rebuild or edit the preview when panel options change, relying on
            // entity1list, entity2list and selectedPointTmp staying in step.
            this.panel.ListTypeChanged += new EventHandler(OnListTypeChanged);
            this.panel.RoomNameChanged += new EventHandler(OnRoomNameChanged);
            this.panel.ManualInputChanged += new EventHandler(OnManualInputChanged);
            // Adds the option panel whose ListType, RoomName and AutoInputOfRoomName drive every
            // chart build.
            this.AddPanel(panel, 20);

            // 他に調整することがなかったら最後に呼ぶコード
            this.selectPoint = new SelectPoint();
            this.selectPoint.CheckLayerAndBaseFloor = true;
            // No point has been hovered yet, so the panel handlers have nothing to rebuild until
            // OnMovePoint runs.
            this.selectedPointTmp = null;

            return true;
       }

        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // Applies the layer entry registered in OnInitialize before any table is built.
            base.SetLayerInitial(DiffuserListCreate.LayerInitialKey);

            // With no preselection the command starts by asking for diffusers; with a preselection
            // it goes straight to placing the list.
            if (this.selectEntities!.Count == 0)
            {
                this.OperationMessage = @"リストに追加する制気口を選択します";
                this.SelectItem = this.selectEntities;
            }
            else
            {
                this.OperationMessage = @"制気口リストを配置する位置を指定します";
                this.SelectItem = this.selectPoint;
            }
        }

        /// <summary>
        /// コマンド終了時
        /// </summary>
        public override void OnEnd()
        {
            // Both selection objects are emptied so no picked diffusers or points remain after the
            // command ends.
            this.selectEntities!.Clear();
            this.selectPoint.Clear();

            // 他に調整することがなかったら最後に書いておくコード
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ドキュメントが変更された
        /// </summary>
        public override void OnModeChanged()
       {
       }

        /// <summary>
        /// コマンド操作中にENTER、右クリックした場合の処理
        /// 確定操作と解釈されることが多い
        /// </summary>
        public override void OnEnter()
        {
            // Enter in the selection stage confirms the picked diffusers; in the point stage it
            // ends the command.
            if(this.SelectItem == this.selectEntities)
            {
                // Enter with no diffusers selected ends the command, since there is nothing to
                // list.
                if (this.selectEntities!.Count == 0) this.CommandEnd();
                else
                {
                    this.OperationMessage = @"制気口リストを配置する位置を指定します";
                    // Switching SelectItem to selectPoint starts the point stage, in which
                    // OnMovePoint builds previews.
                    this.SelectItem = this.selectPoint;
                }
            }
            else this.CommandEnd();
        }

        /// <summary>
        /// Commandステータスをセットする前に呼ばれる
        /// </summary>
        /// <param name="status">ステータス構造体</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            // 他に調整することがなかったら最後に書いておくコード
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンド操作中に戻るの処理
        /// </summary>
        public override void OnBack()
        {
            // Back in the point stage discards the preview and returns to diffuser selection while
            // keeping the picked diffusers.
            if(this.SelectItem == this.selectPoint)
            {
                // The uncommitted tables are cancelled before the lists are cleared, so no preview
                // stays in the drawing.
                this.CancelUpdateEntities();
                this.entity1list.Clear();
                this.entity2list.Clear();
                this.Invalidate();
                this.OperationMessage = @"リストに追加する制気口を選択します";
                this.SelectItem = this.selectEntities;
                // Clearing the hovered point keeps the panel handlers from rebuilding a preview
                // while back in selection.
                this.selectedPointTmp = null;
            }
            else if(this.FlushCount > 0)
            {
                // In the selection stage, Back undoes the last committed list when this run has
                // flushed at least one.
                this.Undo();
            }
            else
            {
                // With nothing flushed, Back ends the command after dropping any table references.
                this.entity1list.Clear();
                this.entity2list.Clear();
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Commandステータスをセットする前に呼ばれる
        /// </summary>
        /// <param name="status">ステータス構造体</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            // 他に調整することがなかったら最後に書いておくコード
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形選択中
        /// </summary>
        /// <param name="entity">検出された図形、なければnull</param>
        /// <returns>選択対象になる場合はtrue、フィードバック表示だけの場合はfalse</returns>
        public override bool OnSelectingEntity(DbEntity? entity)
        {
            // Null means nothing is under the cursor, so nothing is offered for selection.
            if (entity == null) return false;
            // The check matches the exact type, so types derived from Diffuser cannot be picked.
            // This matches the filter in the chart builders, while OnCommandStatus accepts derived
            // types.
            if (entity.GetType() != typeof(Diffuser)) return false;

            // 他に調整することがなかったら最後に書いておくコード
            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 図形が選択された
        /// </summary>
        public override void OnSelectChangedEntity()
        {

        }

        /// <summary>
        /// 編集基準点を移動中
        /// </summary>
        /// <param name="tempItem">現在フォーカスされている選択可能項目、選択中なら検出された基準点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Stored so OnListTypeChanged and OnManualInputChanged can rebuild the preview at the
            // same point without waiting for another cursor move.
            this.selectedPointTmp = tempItem;

            // Types 0 and 2 use DiffuserList1 and types 1 and 3 use DiffuserList2; the builders
            // set NoBox when ListType is above 1. After the first move the builders only
            // reposition the existing tables, because they create tables only while their list is
            // empty.
            switch(this.panel!.ListType)
            {
                case 0:
                    {
                        if (this.CreateChart1(tempItem) == false) this.CancelUpdateEntities();
                    }
                    break;
                case 1:
                    {
                        if (this.CreateChart2(tempItem) == false) this.CancelUpdateEntities();
                    }
                    break;
                case 2:
                    {
                        if (this.CreateChart1(tempItem) == false) this.CancelUpdateEntities();
                    }
                    break;
                case 3:
                    {
                        if(this.CreateChart2(tempItem) == false) this.CancelUpdateEntities();
                    }
                    break;
            }

            // Redraws so the moved or rebuilt preview shows.
            this.Invalidate();
        }

        /// <summary>
        /// 編集基準点を移動中止
        /// </summary>
        public override void OnLeavePoint()
        {
            // The cursor left the point stage, so the stored point no longer applies.
            this.selectedPointTmp = null;

            // Any preview is cancelled and the lists cleared, so the next move builds the tables
            // afresh.
            if (this.entity1list.Count > 0 || this.entity2list.Count > 0)
            {
                this.CancelUpdateEntities();
                this.entity1list.Clear();
                this.entity2list.Clear();
                this.Invalidate();
            }

        }

        /// <summary>
        /// 編集基準点が選択された
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // A base point was picked: build the tables there, check each one, then commit or
            // discard. In both cases the command goes back to an empty selection stage for the
            // next list.
            if (this.selectPoint.Count >= 1)
            {
                // One message collection is shared by all CheckParameters calls in this pick. The
                // first table that fails stops the loop, shows the gathered messages and cancels
                // the whole preview, so tables are never committed only in part.
                StringCollection list = new StringCollection();
                switch (this.panel!.ListType)
                {
                    // Type 0 builds DiffuserList1 tables; CreateChart1 sets NoBox to false for it.
                    case 0:
                        {
                            if(this.CreateChart1(this.selectPoint[0]) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                            else
                            {
                                bool checkOk = true;
                                for(int i = 0; i < this.entity1list.Count; ++i)
                                {
                                    if(this.entity1list[i].CheckParameters(list) == false)
                                    {
                                        Message.Error(list);
                                        this.CancelUpdateEntities();
                                        checkOk = false;
                                        break;
                                    }
                                }
                                // Flush runs only when every table passed. With zero tables the
                                // loop is skipped, so the flush still runs.
                                if (checkOk) this.FlushUpdateEntities();
                            }
                        }
                        break;
                    // Type 1 follows the same check-then-commit steps with DiffuserList2 tables.
                    case 1:
                        {
                            if(this.CreateChart2(this.selectPoint[0]) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                            else
                            {
                                bool checkOk = true;
                                for (int i = 0; i < this.entity2list.Count; ++i)
                                {
                                    if (this.entity2list[i].CheckParameters(list) == false)
                                    {
                                        Message.Error(list);
                                        this.CancelUpdateEntities();
                                        checkOk = false;
                                        break;
                                    }
                                }
                                if (checkOk) this.FlushUpdateEntities();
                            }
                        }
                        break;
                    // Type 2 repeats case 0; only NoBox differs, and CreateChart1 sets it to true
                    // from ListType.
                    case 2:
                        {
                            if (this.CreateChart1(this.selectPoint[0]) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                            else
                            {
                                bool checkOk = true;
                                for (int i = 0; i < this.entity1list.Count; ++i)
                                {
                                    if (this.entity1list[i].CheckParameters(list) == false)
                                    {
                                        Message.Error(list);
                                        this.CancelUpdateEntities();
                                        checkOk = false;
                                        break;
                                    }
                                }
                                if (checkOk) this.FlushUpdateEntities();
                            }
                        }
                        break;
                    // Type 3 repeats case 1 with NoBox set to true inside CreateChart2.
                    case 3:
                        {
                            if (this.CreateChart2(this.selectPoint[0]) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                            else
                            {
                                bool checkOk = true;
                                for (int i = 0; i < this.entity2list.Count; ++i)
                                {
                                    if (this.entity2list[i].CheckParameters(list) == false)
                                    {
                                        Message.Error(list);
                                        this.CancelUpdateEntities();
                                        checkOk = false;
                                        break;
                                    }
                                }
                                if (checkOk) this.FlushUpdateEntities();
                            }
                        }
                        break;
                }

                // Redraws after the commit or cancel above.
                this.Invalidate();

                // The lists are cleared after the commit so the next pick starts a fresh build.
                // Flushed tables stay in the drawing because they were committed, not cancelled.
                this.entity1list.Clear();
                this.entity2list.Clear();
                this.selectPoint.Clear();
                // The selection is emptied and made the target again, so a following Enter with
                // nothing picked ends the command.
                this.selectEntities!.Clear();
                this.SelectItem = this.selectEntities;
                this.OperationMessage = @"リストに追加する制気口を選択します";
                this.selectedPointTmp = null;
                // Called after every pick, whether the checks passed or failed.
                this.panel.RoomNameSave();
            }
            else
            {
                // The point count dropped to zero, so any leftover preview is removed.
                if (this.entity1list.Count > 0 || this.entity2list.Count > 0)
                {
                    this.CancelUpdateEntities();
                    this.entity1list.Clear();
                    this.entity2list.Clear();
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// コンテキストフォームが表示された
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel is set up from the live option panel, so both share the same
            // option state.
            DiffuserListCreateContext panel = new DiffuserListCreateContext();
            panel.InitContextPanel(this.panel!);
            contextForm.Panel = panel;

            // 他に調整することがなかったら最後に書いておくコード
            System.GC.KeepAlive(this);
        }

        #endregion

        #region メソッド（Command専用）

        /// <summary>
        /// 制気口の並びを決める比較処理
        /// </summary>
        /// <param name="output1">1番目の制気口</param>
        /// <param name="output2">2番目の制気口</param>
        /// <returns>output1がoutput2と比べて大きい場合（後に持って行きたい場合）は+の値</returns>
        public static int CompareList(DbEntity? output1, DbEntity? output2)
        {
            // Null sorts before non-null, and two nulls are equal.
            if (output1 == null)
            {
                return (output2 == null ? 0 : -1);
            }
            else if (output2 == null)
            {
                return 1;
            }

            // Non-Diffuser entities sort before Diffusers, and two non-Diffusers are equal.
            if ((output1 is Diffuser) == false)
            {
                return (output2 is Diffuser ? -1 : 0);
            }
            else if ((output2 is Diffuser) == false)
            {
                return 1;
            }

            Diffuser diffuser1 = (Diffuser)output1;
            Diffuser diffuser2 = (Diffuser)output2;

            Purpose? purpose1 = diffuser1.GetPurpose();
            Purpose? purpose2 = diffuser2.GetPurpose();

            // A diffuser whose own purpose is unset borrows the purpose of its connected box, when
            // it has one.
            if (IsUnsetTypePurpose(purpose1))
            {
                Chamber? chamber = diffuser1.GetConnectedBox();
                if (chamber != null)
                {
                    purpose1 = chamber.GetPurpose();
                }
            }

            // The same fallback to the connected box is applied to the second diffuser.
            if (IsUnsetTypePurpose(purpose2))
            {
                Chamber? chamber = diffuser2.GetConnectedBox();
                if (chamber != null)
                {
                    purpose2 = chamber.GetPurpose();
                }
            }

            // A diffuser still without a usable purpose sorts after every diffuser that has one;
            // two such diffusers are ordered by kind through CompareSub.
            bool purpose1Unset = IsUnsetTypePurpose(purpose1);
            bool purpose2Unset = IsUnsetTypePurpose(purpose2);

            if(purpose1Unset)
            {
                if(purpose2Unset)
                {
                    return CompareSub(diffuser1, diffuser2);
                }
                else
                {
                    return 1;
                }
            }
            else if(purpose2Unset)
            {
                return -1;
            }

            // Equal purpose types fall through to the kind order, so the list groups diffusers by
            // purpose first and by kind second.
            if (purpose1!.PurposeType == purpose2!.PurposeType)
            {
                return CompareSub(diffuser1, diffuser2);
            }

            // The five strings rank in the order they are tested. typeGiki and typeKyuki hold the
            // same string, so either name matches the first rank.
            string typeGiki = "給気";
            string typeGaiki = "外気";
            string typeKanki = "還気";
            string typeHaiki = "排気";
            string typeHaien = "排煙";
            string typeKyuki = "給気";

            // The first-ranked type comes before any different type.
            if (purpose1.PurposeType == typeGiki)
            {
                return -1;
            }
            else if (purpose1.PurposeType == typeGaiki)
            {
                // Example: when purpose1 has the second-ranked type and purpose2 the first, the
                // result is 1 and purpose1 moves after; against any other type the result is -1.
                return (purpose2.PurposeType == typeKyuki ? 1 : -1);
            }
            else if (purpose1.PurposeType == typeKanki)
            {
                // Each later rank returns 1 only against the ranks tested above it and -1
                // otherwise, so it comes before the lower ranks and before unlisted types.
                return (purpose2.PurposeType == typeKyuki || purpose2.PurposeType == typeGaiki ? 1 : -1);
            }
            else if (purpose1.PurposeType == typeHaiki)
            {
                return (purpose2.PurposeType == typeKyuki || purpose2.PurposeType == typeGaiki || purpose2.PurposeType == typeKanki ? 1 : -1);
            }
            else if (purpose1.PurposeType == typeHaien)
            {
                return (purpose2.PurposeType == typeKyuki || purpose2.PurposeType == typeGaiki || purpose2.PurposeType == typeKanki || purpose2.PurposeType == typeHaiki ? 1 : -1);
            }
            else if (purpose2.PurposeType == typeKyuki || purpose2.PurposeType == typeGaiki || purpose2.PurposeType == typeKanki
            || purpose2.PurposeType == typeHaiki || purpose2.PurposeType == typeHaien)
            {
                // When purpose1 has an unlisted type it goes after any of the five listed types.
                return 1;
            }

            // Two different unlisted purpose types both return -1 here.
            return -1;
        }

        /// <summary>
        /// 制気口の種類による並び順の比較処理
        /// </summary>
        /// <param name="fentity1">1番目の吹出し口</param>
        /// <param name="fentity2">2番目の吹出し口</param>
        /// <returns>同じ型式の場合は0、fentity1を後に持って行きたい場合は+の値</returns>
        public static int CompareSub(Diffuser fentity1, Diffuser fentity2)
        {
            // The same type name and the same parts folder mean the same kind, so the two keep
            // their relative order.
            if(fentity1.EntityTypeName == fentity2.EntityTypeName && fentity1.PartsFolderID == fentity2.PartsFolderID)
            {
                return 0;
            }

            // The nested tests rank kinds in this order: IsAnemo or IsAnemo2, IsPan or IsPan2, a
            // linear in a BL folder, a linear in a CL folder, register, IsNozzle, IsPanker,
            // IsBendcap, IsWeatherCover, gallery, smoke, IsHood, and then everything else. Each
            // branch returns 1 when fentity2 has an earlier kind and -1 otherwise.
            if(fentity1.IsAnemo() == false && fentity1.IsAnemo2() == false)
            {
                if(fentity1.IsPan() == false && fentity1.IsPan2() == false)
                {
                    // A linear counts as the third rank only when its parts folder passes
                    // IsDiffuserBLFolderID.
                    if((fentity1.IsLinear() || fentity1.IsLinear2()) && PartsID.IsDiffuserBLFolderID(fentity1.PartsFolderID))
                    {
                        if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2())
                        {
                            return 1;
                        }
                        return -1;
                    }
                    else if ((fentity1.IsLinear() || fentity1.IsLinear2()) && PartsID.IsDiffuserCLFolderID(fentity1.PartsFolderID))
                    {
                        // A CL-folder linear goes after anemos, pans and BL-folder linears, and
                        // before every other kind.
                        if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || (fentity2.IsLinear() || fentity2.IsLinear2()) && PartsID.IsDiffuserBLFolderID(fentity2.PartsFolderID))
                        {
                            return 1;
                        }
                        return -1;
                    }
                    else if(fentity1.IsRegister() == false && fentity1.IsRegister2() == false)
                    {
                        if(fentity1.IsNozzle())
                        {
                            // A nozzle goes after anemos, pans, linears of any folder and
                            // registers.
                            if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() 
                            || fentity2.IsLinear2() || fentity2.IsRegister() || fentity2.IsRegister2())
                            {
                                return 1;
                            }
                            return -1;
                        }
                        else if(fentity1.IsPanker())
                        {
                            // A Panker goes after every kind the nozzle branch lists, and after
                            // nozzles as well.
                            if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() 
                            || fentity2.IsLinear2() || fentity2.IsRegister() || fentity2.IsRegister2() || fentity2.IsNozzle())
                            {
                                return 1;
                            }
                            return -1;
                        }
                        else if(fentity1.IsBendcap())
                        {
                            // A Bendcap also goes after Pankers.
                            if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() 
                            || fentity2.IsLinear2() || fentity2.IsRegister() || fentity2.IsRegister2() || fentity2.IsNozzle() || fentity2.IsPanker())
                            {
                                return 1;
                            }
                            return -1;
                        }
                        else if(fentity1.IsWeatherCover())
                        {
                            // A weather cover also goes after Bendcaps.
                            if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() 
                            || fentity2.IsLinear2() || fentity2.IsRegister() || fentity2.IsRegister2() || fentity2.IsNozzle() || fentity2.IsPanker() || fentity2.IsBendcap())
                            {
                                return 1;
                            }
                            return -1;
                        }
                        else if(fentity1.IsGallery() == false && fentity1.IsGallery2() == false)
                        {
                            // A diffuser that is not a gallery, smoke or hood kind goes after all
                            // listed kinds, smoke and hood included.
                            if(fentity1.IsSmoke() == false && fentity1.IsSmoke2() == false && fentity1.IsHood() == false)
                            {
                                if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() || fentity2.IsLinear2() || fentity2.IsRegister() || fentity2.IsRegister2() || fentity2.IsNozzle() || fentity2.IsPanker() || fentity2.IsBendcap() || fentity2.IsWeatherCover() || fentity2.IsGallery() || fentity2.IsGallery2() || fentity2.IsSmoke() || fentity2.IsSmoke2() || fentity2.IsHood())
                                {
                                    return 1;
                                }
                                return -1;
                            }
                            else if(fentity1.IsSmoke() || fentity1.IsSmoke2())
                            {
                                // A smoke kind goes after every kind up to gallery, so it stays
                                // before hoods and the unlisted kinds.
                                if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() || fentity2.IsLinear2() || fentity2.IsRegister() || fentity2.IsRegister2() || fentity2.IsNozzle() || fentity2.IsPanker() || fentity2.IsBendcap() || fentity2.IsWeatherCover() || fentity2.IsGallery() || fentity2.IsGallery2())
                                {
                                    return 1;
                                }
                                return -1;
                            }
                            else
                            {
                                // What is left here is a hood: it goes after smoke kinds and
                                // before the unlisted kinds.
                                if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() || fentity2.IsLinear2() || fentity2.IsRegister() || fentity2.IsRegister2() || fentity2.IsNozzle() || fentity2.IsPanker() || fentity2.IsBendcap() || fentity2.IsWeatherCover() || fentity2.IsGallery() || fentity2.IsGallery2() || fentity2.IsSmoke() || fentity2.IsSmoke2())
                                {
                                    return 1;
                                }
                                return -1;
                            }
                        }
                        else
                        {
                            // A gallery goes after every kind from anemo through weather cover.
                            if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() || fentity2.IsLinear2() || fentity2.IsRegister() || fentity2.IsRegister2() || fentity2.IsNozzle() || fentity2.IsPanker() || fentity2.IsBendcap() || fentity2.IsWeatherCover())
                            {
                                return 1;
                            }
                            return -1;
                        }
                    }
                    else
                    {
                        // A register goes after anemos, pans and any linear; this linear test is
                        // not limited to the BL or CL folders.
                        if (fentity2.IsAnemo() || fentity2.IsAnemo2() || fentity2.IsPan() || fentity2.IsPan2() || fentity2.IsLinear() || fentity2.IsLinear2())
                        {
                            return 1;
                        }
                        return -1;
                    }
                }
                else
                {
                    // Example: with fentity1 a Pan and fentity2 an Anemo, this branch returns 1,
                    // so the Anemo is listed first.
                    if (fentity2.IsAnemo() || fentity2.IsAnemo2())
                    {
                        return 1;
                    }
                    return -1;
                }
            }
            // fentity1 has the anemo kind and comes first against anything that differs in type
            // name or folder, another anemo kind included.
            return -1;
        }

        /// <summary>
        /// チャートを作る
        /// </summary>
        /// <param name="p1">基準点</param>
        /// <returns>終了可能かどうか</returns>
        private bool CreateChart1(SelectedPoint p1)
        {
            // Moving from type 1 or 3 to 0 or 2 cancels the DiffuserList2 preview first, keeping
            // the two lists exclusive.
            if(this.entity2list.Count > 0)
            {
                this.CancelUpdateEntities();
                this.entity2list.Clear();
                this.Invalidate();
            }

            // Tables are built only once per preview. Later calls, such as each cursor move, skip
            // to the placement loop below and only move the existing tables.
            if (this.entity1list.Count == 0)
            {
                List<DbEntity> srcList = new List<DbEntity>();
                // Only values of exactly the Diffuser type are taken; null values are skipped.
                foreach (DbEntity entity in this.selectEntities!.GetEntities().Values)
                {
                    if(entity != null)
                    {
                        if (entity.GetType() == typeof(Diffuser))
                        {
                            srcList.Add(entity);
                        }
                    }
                }

                // Sorting first means tables are created in the order their first diffuser
                // appears, and each table receives its diffusers in CompareList order.
                srcList.Sort(new Comparison<DbEntity>(CompareList));

                for(int i = 0; i < srcList.Count; ++i)
                {
                    DbEntity entity = srcList[i];
                    int n;
                    // Looks for the first table whose ContainsSameDiffuser accepts this diffuser
                    // under the current room name mode. After a break, n is that table's index;
                    // otherwise n equals Count, which is the index the new table gets from the Add
                    // below.
                    for (n = 0; n < this.entity1list.Count; ++n)
                    {
                        if (this.entity1list[n].ContainsSameDiffuser(entity, this.panel!.AutoInputOfRoomName) == true)
                        {
                            break;
                        }
                    }
                    if (n < this.entity1list.Count)
                    {
                        // A matching table absorbs the diffuser, and no new table is made.
                        this.entity1list[n].AddDiffuser(entity);
                        continue;
                    }
                    // CreateEntity makes the table entity; the cast assumes it returns a
                    // DiffuserList1.
                    this.entity1list.Add((DiffuserList1)(this.CreateEntity(typeof(DiffuserList1))!));
                    // NoBox is true for list types 2 and 3. It is set again in the placement loop
                    // so a later type change is reflected.
                    this.entity1list[n].NoBox = (this.panel!.ListType > 1 ? true : false);
                    // For DiffuserList1 the pen comes from the design panel only when the table is
                    // created; the placement loop does not refresh it.
                    this.entity1list[n].PenColor = this.DesignPanel!.Color;
                    this.entity1list[n].PenWidth = this.DesignPanel.Width;
                    this.entity1list[n].PenPattern = this.DesignPanel.Pattern;
                    this.entity1list[n].AutoInputOfRoomName = this.panel.AutoInputOfRoomName;

                    ChartForm chartFormWk1 = this.entity1list[n].ChartForm;
                    // Scaling is turned on before the cell style is filled in; the form is written
                    // back to the table below.
                    chartFormWk1.Scaling = true;

                    // The cell text uses the defaults from OnInitialize with centred alignment, no
                    // bold or italic, and zero line and character spacing.
                    ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
                    setting.FamilyName = this.familyName;
                    setting.Size = this.fontSize;
                    setting.Bold = false;
                    setting.Italic = false;
                    setting.LineSpace = 0.0;
                    setting.Magnification = this.magnification;
                    setting.Space = 0.0;
                    setting.Position = ValleLia.Drawing.Text.Alignment.Center;
                    // Index 0 is used for the text colour and for the border pen colour, width and
                    // pattern, and all four sides get the same border style.
                    chartFormWk1.DefaultCellStyle.TextColorNo = 0;
                    chartFormWk1.DefaultCellStyle.TextSetting = setting;
                    chartFormWk1.DefaultCellStyle.AutoBreak = false;
                    // Text does not wrap and is shrunk to fit its cell instead.
                    chartFormWk1.DefaultCellStyle.ShrinkToFit = true;

                    ChartLineStyle borderStyle = new ChartLineStyle();
                    borderStyle.PenColorNo = 0;
                    borderStyle.PenWidthNo = 0;
                    borderStyle.PenPatternNo = 0;
                    chartFormWk1.DefaultCellStyle.SetBorder(ChartBorderType.Left, borderStyle);
                    chartFormWk1.DefaultCellStyle.SetBorder(ChartBorderType.Right, borderStyle);
                    chartFormWk1.DefaultCellStyle.SetBorder(ChartBorderType.Top, borderStyle);
                    chartFormWk1.DefaultCellStyle.SetBorder(ChartBorderType.Bottom, borderStyle);

                    // Example with fontSize 3.5: 3.5 / 1.41421356 is about 2.475, minus 3.5 * 0.5
                    // = 1.75 leaves about 0.725, which Calc.RoundUp takes with argument 1 before
                    // it becomes both side margins.
                    double height = setting.Size;
                    double margin = Calc.RoundUp(height / (double)1.41421356 - height * 0.5, 1);
                    chartFormWk1.DefaultCellStyle.MarginLeft = margin;
                    chartFormWk1.DefaultCellStyle.MarginRight = margin;

                    // The edited ChartForm is assigned back so the table uses the new style.
                    this.entity1list[n].ChartForm = chartFormWk1;

                    // In automatic mode the room name is read from this first diffuser through
                    // that parameter key; in manual mode the panel text is used for every table.
                    String roomName = "";
                    if (panel.AutoInputOfRoomName == true)
                    {
                        entity.GetParameter("DependZoneProperty____ROOM___", ref roomName);
                    }
                    else
                    {
                        roomName = panel.RoomName;
                    }
                    // CreateChart runs before the first AddDiffuser, so the chart exists when the
                    // diffuser is added.
                    this.entity1list[n].CreateChart(roomName);

                    this.entity1list[n].AddDiffuser(entity);
                }
            }

            // Stacks the tables downward. top is the running offset, grown by each table's Height
            // plus chart1Space.
            double top = 0.0;
            for(int i = 0; i < this.entity1list.Count; ++i)
            {
                DiffuserList1 entityWk1 = this.entity1list[i];

                // Reapplied on every call so a list type change between 0 and 2 updates tables
                // that already exist.
                entityWk1.NoBox = (this.panel!.ListType > 1 ? true : false);

                Viewport viewport = p1.Viewport;
                Layout layout = p1.Layout;

                // Layout, viewport and model mode come from the picked point and the design panel
                // on every call, so the tables follow the view under the cursor.
                entityWk1.SetCommonMode(layout, viewport, this.DesignPanel!.ModelMode);
                entityWk1.LayerID = this.GetLayerID();

                entityWk1.AutoInputOfRoomName = this.panel!.AutoInputOfRoomName;

                // Without a viewport the table is oriented to the X axis with Z as its normal.
                if (p1.Viewport != null)
                {
                    entityWk1.Vector = p1.Viewport.Vector;
                    entityWk1.Normal = p1.Viewport.Normal;
                }
                else
                {
                    entityWk1.Vector = Point.XVector;
                    entityWk1.Normal = Point.ZVector;
                }

                // The offset is divided by the viewport's TransformScale; without a viewport the
                // scale is 1, so the offset is used as is.
                double viewScaleWk1 = 1;
                if (p1.Viewport != null)
                {
                    viewScaleWk1 = p1.Viewport.TransformScale;
                }

                Matrix mtxToPlaneWk1 = new Matrix();
                Matrix mtxFromPlaneWk1 = new Matrix();
                if (p1.Viewport != null)
                {
                    mtxToPlaneWk1 = Matrix.ToPlane(p1.Viewport.Normal, p1.Viewport.Vector);
                    mtxFromPlaneWk1 = Matrix.FromPlane(p1.Viewport.Normal, p1.Viewport.Vector);
                }
                else
                {
                    mtxToPlaneWk1 = Matrix.ToPlane(Point.ZVector, Point.XVector);
                    mtxFromPlaneWk1 = Matrix.FromPlane(Point.ZVector, Point.XVector);
                }
                // The pick point is moved into the view plane, shifted along that plane's Y and
                // moved back, so stacking follows the view's orientation. Example with scale 1,
                // first table Height 20 and chart1Space 3.0: table 0 sits at the pick point and
                // table 1 is 23 lower.
                Point basePos = p1.Point * mtxToPlaneWk1;
                basePos.Y = basePos.Y - top / viewScaleWk1;
                basePos = basePos * mtxFromPlaneWk1;
                entityWk1.BasePoint = basePos;

                // The next table starts below this table's height plus the gap.
                top = entityWk1.Height + top;
                top = this.chart1Space + top;
            }

            return true;
        }

        /// <summary>
        /// チャートを作る
        /// </summary>
        /// <param name="p1">基準点</param>
        /// <returns>終了可能かどうか</returns>
        private bool CreateChart2(SelectedPoint p1)
        {
            // Moving from type 0 or 2 to 1 or 3 cancels the DiffuserList1 preview first, keeping
            // the two lists exclusive.
            if(this.entity1list.Count > 0)
            {
                this.CancelUpdateEntities();
                this.entity1list.Clear();
                this.Invalidate();
            }

            // Tables are built only while the list is empty; later calls only reposition them.
            if (this.entity2list.Count == 0)
            {
                List<DbEntity> srcList = new List<DbEntity>();
                // Only values of exactly the Diffuser type are taken; null values are skipped.
                foreach (DbEntity entity in this.selectEntities!.GetEntities().Values)
                {
                    if (entity != null)
                    {
                        if (entity.GetType() == typeof(Diffuser))
                        {
                            srcList.Add(entity);
                        }
                    }
                }

                // Diffusers are sorted with the same comparison as CreateChart1 before grouping.
                srcList.Sort(new Comparison<DbEntity>(CompareList));

                for (int i = 0; i < srcList.Count; ++i)
                {
                    DbEntity entity = srcList[i];
                    int n;
                    bool createNew = false;
                    DiffuserList2? entity2 = null;
                    // In automatic room name mode, each diffuser after the first joins the table
                    // whose RoomName equals its parameter value, or starts a new table when none
                    // matches.
                    if (i > 0 && this.panel!.AutoInputOfRoomName == true)
                    {
                        string roomName = "";
                        entity.GetParameter("DependZoneProperty____ROOM___", ref roomName);
                        for(n = 0; n < this.entity2list.Count; ++n)
                        {
                            if(this.entity2list[n].RoomName == roomName)
                            {
                                break;
                            }
                        }
                        // n reaching Count means no table has that room name yet.
                        if(n >= this.entity2list.Count)
                        {
                            createNew = true;
                        }
                        else
                        {
                            entity2 = this.entity2list[n];
                        }
                    }
                    else if (i > 0 && this.entity2list.Count > 0)
                    {
                        // In manual mode every diffuser after the first goes into the single first
                        // table, so only one DiffuserList2 is made.
                        entity2 = this.entity2list[0];
                    }
                    else
                    {
                        // The first diffuser always starts a new table.
                        createNew = true;
                    }
                    if (createNew == true)
                    {
                        // The new table's index is the current Count, taken before the Add.
                        n = this.entity2list.Count;
                        entity2 = (DiffuserList2)(this.CreateEntity(typeof(DiffuserList2))!);
                        this.entity2list.Add(entity2);
                        // NoBox is true for list type 3 and false for type 1.
                        this.entity2list[n].NoBox = (this.panel!.ListType > 1 ? true : false);
                        this.entity2list[n].AutoInputOfRoomName = this.panel.AutoInputOfRoomName;

                        ChartForm chartFormWk2 = this.entity2list[n].ChartForm;
                        chartFormWk2.Scaling = true;

                        // The cell style repeats CreateChart1's: centred text from the
                        // OnInitialize defaults, index 0 borders on all sides and no wrapping.
                        ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
                        setting.FamilyName = this.familyName;
                        setting.Size = this.fontSize;
                        setting.Bold = false;
                        setting.Italic = false;
                        setting.LineSpace = 0.0;
                        setting.Magnification = this.magnification;
                        setting.Space = 0.0;
                        setting.Position = ValleLia.Drawing.Text.Alignment.Center;
                        chartFormWk2.DefaultCellStyle.TextColorNo = 0;
                        chartFormWk2.DefaultCellStyle.TextSetting = setting;
                        chartFormWk2.DefaultCellStyle.AutoBreak = false;
                        chartFormWk2.DefaultCellStyle.ShrinkToFit = true;

                        ChartLineStyle borderStyle = new ChartLineStyle();
                        borderStyle.PenColorNo = 0;
                        borderStyle.PenWidthNo = 0;
                        borderStyle.PenPatternNo = 0;
                        chartFormWk2.DefaultCellStyle.SetBorder(ChartBorderType.Left, borderStyle);
                        chartFormWk2.DefaultCellStyle.SetBorder(ChartBorderType.Right, borderStyle);
                        chartFormWk2.DefaultCellStyle.SetBorder(ChartBorderType.Top, borderStyle);
                        chartFormWk2.DefaultCellStyle.SetBorder(ChartBorderType.Bottom, borderStyle);

                        // The side margin uses the same formula as CreateChart1, giving about
                        // 0.725 before rounding for size 3.5.
                        double height = setting.Size;
                        double margin = Calc.RoundUp(height / (double)1.41421356 - height * 0.5, 1);
                        chartFormWk2.DefaultCellStyle.MarginLeft = margin;
                        chartFormWk2.DefaultCellStyle.MarginRight = margin;

                        this.entity2list[n].ChartForm = chartFormWk2;

                        // The table's room name comes from the first diffuser's parameter in
                        // automatic mode, or from the panel text in manual mode.
                        String roomName = "";
                        if (panel.AutoInputOfRoomName == true)
                        {
                            entity.GetParameter("DependZoneProperty____ROOM___", ref roomName);
                        }
                        else
                        {
                            roomName = panel.RoomName;
                        }
                        // CreateChart runs before the diffuser is added below.
                        this.entity2list[n].CreateChart(roomName);
                    }

                    if(entity2 != null)
                    {
                        // The diffuser is added to the table matched or created above.
                        entity2.AddDiffuser(entity);
                    }
                }
            }

            // The stacking here matches CreateChart1 and uses the same chart1Space gap.
            double top = 0.0;
            for(int i = 0; i < this.entity2list.Count; ++i)
            {
                DiffuserList2 entityWk = this.entity2list[i];

                entityWk.NoBox = (this.panel!.ListType > 1 ? true : false);

                Viewport viewport = p1.Viewport;
                Layout layout = p1.Layout;

                entityWk.SetCommonMode(layout, viewport, this.DesignPanel!.ModelMode);
                entityWk.LayerID = this.GetLayerID();

                // Unlike CreateChart1, the pen is reapplied from the design panel on every
                // placement call, so design changes show on the next cursor move.
                entityWk.PenColor = this.DesignPanel!.Color;
                entityWk.PenWidth = this.DesignPanel.Width;
                entityWk.PenPattern = this.DesignPanel.Pattern;

                entityWk.AutoInputOfRoomName = this.panel!.AutoInputOfRoomName;

                // Without a viewport the table is oriented to the X axis with Z as its normal.
                if (p1.Viewport != null)
                {
                    entityWk.Vector = p1.Viewport.Vector;
                    entityWk.Normal = p1.Viewport.Normal;
                }
                else
                {
                    entityWk.Vector = Point.XVector;
                    entityWk.Normal = Point.ZVector;
                }

                // The offset is divided by the viewport scale, defaulting to 1 without a viewport.
                double viewScaleWk1 = 1;
                if (p1.Viewport != null)
                {
                    viewScaleWk1 = p1.Viewport.TransformScale;
                }
                Matrix mtxToPlaneWk1 = new Matrix();
                Matrix mtxFromPlaneWk1 = new Matrix();
                if (p1.Viewport != null)
                {
                    mtxToPlaneWk1 = Matrix.ToPlane(p1.Viewport.Normal, p1.Viewport.Vector);
                    mtxFromPlaneWk1 = Matrix.FromPlane(p1.Viewport.Normal, p1.Viewport.Vector);
                }
                else
                {
                    mtxToPlaneWk1 = Matrix.ToPlane(Point.ZVector, Point.XVector);
                    mtxFromPlaneWk1 = Matrix.FromPlane(Point.ZVector, Point.XVector);
                }
                // The table is shifted down along the view plane's Y by the accumulated offset, as
                // in CreateChart1.
                Point basePos = p1.Point * mtxToPlaneWk1;
                basePos.Y = basePos.Y - top / viewScaleWk1;
                basePos = basePos * mtxFromPlaneWk1;
                entityWk.BasePoint = basePos;

                // The next table starts below this table's height plus chart1Space.
                top = entityWk.Height + top;
                top = this.chart1Space + top;
            }

            return true;
        }

        /// <summary>
        /// 用途が未設定かどうか
        /// </summary>
        /// <param name="purpose">処理すべき用途</param>
        /// <returns>用途がない場合はtrue</returns>
        private static bool IsUnsetTypePurpose(Purpose? purpose)
        {
            // A missing purpose counts as unset.
            if(purpose == null)
            {
                return true;
            }
            // A purpose whose note text code is "?" also counts as unset, which sends CompareList
            // to the connected box's purpose.
            return (purpose.GetNoteTextCode() == "?");
        }

        /// <summary>
        /// オプションの制気口リストの表示形式選択が変更されたたとき
        /// </summary>
        private void OnListTypeChanged(object? sender, EventArgs e)
        {
            // A new list type needs the other table class or NoBox value, so the preview is
            // discarded first.
            if(this.entity1list.Count > 0 || this.entity2list.Count > 0)
            {
                this.CancelUpdateEntities();
                this.entity1list.Clear();
                this.entity2list.Clear();
                this.Invalidate();
            }

            switch (this.panel!.ListType)
            {
                case 0:
                    {
                        // The preview is rebuilt only while a point is hovered. The second
                        // CreateChart1 call finds entity1list filled, so it skips building and
                        // repeats only the placement.
                        if(this.selectedPointTmp != null)
                        {
                            if (this.CreateChart1(this.selectedPointTmp) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                            else
                            {
                                if (this.CreateChart1(this.selectedPointTmp) == false)
                                {
                                    this.CancelUpdateEntities();
                                }
                            }
                        }
                    }
                    break;
                case 1:
                    {
                        // Type 1 rebuilds DiffuserList2 tables at the hovered point with a single
                        // call.
                        if(this.selectedPointTmp != null)
                        {
                            if (this.CreateChart2(this.selectedPointTmp) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        if (this.selectedPointTmp != null)
                        {
                            // Type 2 follows case 0, and the repeated call again only re-places
                            // the tables.
                            if (this.CreateChart1(this.selectedPointTmp) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                            else
                            {
                                if (this.CreateChart1(this.selectedPointTmp) == false)
                                {
                                    this.CancelUpdateEntities();
                                }
                            }
                        }
                    }
                    break;
                case 3:
                    {
                        if(this.selectedPointTmp != null)
                        {
                            // Type 3 rebuilds DiffuserList2 tables with NoBox set.
                            if (this.CreateChart2(this.selectedPointTmp) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                        }
                    }
                    break;
            }
            // Redraws whether or not a rebuild happened, so the discarded preview disappears.
            this.Invalidate();

        }

        /// <summary>
        /// オプションの室名の入力が変更されたたとき
        /// </summary>
        private void OnRoomNameChanged(object? sender, EventArgs e)
        {
            // Room name edits are written straight into the preview tables without rebuilding
            // them, so grouping stays as it was built.
            switch (this.panel!.ListType)
            {
                case 1:
                case 3:
                    {
                        // For types 1 and 3 every DiffuserList2 gets the panel text, even when
                        // tables were grouped by room.
                        if(this.entity2list != null)
                        {
                            for (int i = 0; i < this.entity2list.Count; ++i)
                            {
                                this.entity2list[i].RoomName = this.panel!.RoomName;
                            }
                        }
                        this.Invalidate();
                    }
                    break;
                case 0:
                case 2:
                    {
                        // For types 0 and 2 every DiffuserList1 gets the same panel text.
                        if(this.entity1list.Count > 0)
                        {
                            for(int i = 0; i < this.entity1list.Count; ++i)
                            {
                                this.entity1list[i].RoomName = this.panel!.RoomName;
                            }
                        }
                        this.Invalidate();
                    }
                    break;
            }
        }

        /// <summary>
        /// オプションの室名入力が手動になる切替が変更されたたとき
        /// </summary>
        private void OnManualInputChanged(object? sender, EventArgs e)
        {
            // Switching between automatic and manual room naming changes how diffusers are
            // grouped, so the preview is discarded before it is rebuilt.
            if (this.entity1list.Count > 0 || this.entity2list.Count > 0)
            {
                this.CancelUpdateEntities();
                this.entity1list.Clear();
                this.entity2list.Clear();
                this.Invalidate();
            }

            switch (this.panel!.ListType)
            {
                case 0:
                    {
                        // As in OnListTypeChanged, the rebuild happens only while a point is
                        // hovered, and the second call only re-places the tables.
                        if(this.selectedPointTmp != null)
                        {
                            if (this.CreateChart1(this.selectedPointTmp) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                            else
                            {
                                if (this.CreateChart1(this.selectedPointTmp) == false)
                                {
                                    this.CancelUpdateEntities();
                                }
                            }
                        }
                    }
                    break;
                case 1:
                    {
                        if (this.selectedPointTmp != null)
                        {
                            // Type 1 regroups DiffuserList2 tables under the new room name mode.
                            if (this.CreateChart2(this.selectedPointTmp) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        if (this.selectedPointTmp != null)
                        {
                            // Type 2 rebuilds like case 0, with NoBox set inside CreateChart1.
                            if (this.CreateChart1(this.selectedPointTmp) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                            else
                            {
                                if (this.CreateChart1(this.selectedPointTmp) == false)
                                {
                                    this.CancelUpdateEntities();
                                }
                            }
                        }
                    }
                    break;
                case 3:
                    {
                        if (this.selectedPointTmp != null)
                        {
                            // Type 3 regroups DiffuserList2 tables with NoBox set.
                            if (this.CreateChart2(this.selectedPointTmp) == false)
                            {
                                this.CancelUpdateEntities();
                            }
                        }
                    }
                    break;
            }
            // Redraws so the discarded or rebuilt preview shows.
            this.Invalidate();
        }
        #endregion
    }
}
