/*
 * Runs an interactive split command for route entities such as pipes, ducts and cable racks. The
 * user first selects route entities, then picks division points, and each confirmed set of points
 * splits the containers that own those entities. OnInitialize reads the pre-selection and optional
 * restart arguments. OnEnter and OnBack move between an entity-selection phase and a
 * point-selection phase by swapping SelectItem between selectEntity and selectPoint. OnMovePoint
 * shows a preview split that CancelUpdateEntities discards before each new move, while
 * OnSelectChangedPoint performs the real split, flushes it and records the new entity IDs and
 * division points. When a restart command name was passed in, CreateCommandKeyFotDivideOfRoute
 * packs the layout, viewport, affected entity IDs and all division points into a pipe-separated
 * key, which is issued after the command ends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ValleLia;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Commands.Facility;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 分割コマンドクラス
	/// </summary>
	public class Divide : Command
	{
        #region 部材選択クラス
        /// <summary>
        /// 部材選択クラス
        /// </summary>
        private SelectEntity selectEntity;
        #endregion


        #region 対象部材リスト型
        /// <summary>
        /// 対象部材リスト型
        /// </summary>
        private DbEntities entities;
        #endregion


        #region 位置選択クラス
        /// <summary>
        /// 位置選択クラス
        /// </summary>
        private SelectPoint selectPoint;
        #endregion


        #region 複数分割フラグ
        /// <summary>
        /// 複数分割フラグ
        /// </summary>
        private bool plurality;
        #endregion


        #region セパレートデバックフラグ
        /// <summary>
        /// セパレートデバックフラグ
        /// </summary>
        private bool debugSeparate;
        #endregion


        #region 再スタート用_Spliteコマンド
        /// <summary>
        /// 再スタート用_Spliteコマンド
        /// </summary>
        private string reStartCommand;
        #endregion


        #region 新規配管ID
        /// <summary>
        /// 新規配管ID
        /// </summary>
        private UInt32Collection divideNewEntityID;
        #endregion


        #region 最終レイアウトID
        /// <summary>
        /// 最終レイアウトID
        /// </summary>
        private uint lastLayoutID;
        #endregion


        #region 最終ビューポートID
        /// <summary>
        /// 最終ビューポートID
        /// </summary>
        private uint lastViewportID;
        #endregion


        #region 位置選択レイアウトID
        /// <summary>
        /// 位置選択レイアウトID
        /// </summary>
        private uint lastSelectPointLayoutID;
        #endregion


        #region [位置選択ビューポートID
        /// <summary>
        /// [位置選択ビューポートID
        /// </summary>
        private uint lastSelectPointViewportID;
        #endregion


        #region 選択部材情報
        /// <summary>
        /// 選択部材情報
        /// </summary>
        private List<uint> entityInfos;
        #endregion


        #region 線分割点配列
        /// <summary>
        /// 線分割点配列
        /// </summary>
        private PointArray dividePoints;
        #endregion


        #region 最終線分割点配列
        /// <summary>
        /// 最終線分割点配列
        /// </summary>
        private PointArray lastdividePoints;
        #endregion


        #region 分割毎の線分割点数
        /// <summary>
        /// 分割毎の線分割点数
        /// </summary>
        private List<int> dividePointCounts = new List<int>();
        #endregion


        #region マウス検索点
        /// <summary>
        /// マウス検索点
        /// </summary>
        private Point mouseSearchPoint;
        #endregion


        #region 変更部材選択フラグ
        /// <summary>
        /// 変更部材選択フラグ
        /// </summary>
        private bool selectedPartsJustForChange;
        #endregion



        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Divide()
		{
		}
		#endregion


        #region コマンドステータス
        /// <summary>
        /// コマンドステータス
        /// </summary>
        /// <param name="selectEntity">選択部材</param>
        /// <param name="status">コマンドステータス</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Exists is always set, while Enabled starts false and is raised only by the checks
            // below.
            status.Exists = true;
            status.Enabled = false;

            // With no pre-selection the command is enabled so that entities can be picked
            // interactively. With a pre-selection it is enabled only when at least one item is a
            // FacilityEntity that is a route and not a unit chart. Example: two non-facility items
            // plus one route pipe enable it, while a selection of unit-chart entities only leaves
            // it disabled.
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity entity = selectEntity.get_Item(i).Entity as FacilityEntity;
                    if (entity != null)
                    {
                        // This is the same acceptance test as OnSelectingEntity, so the enabled
                        // state matches what the selection phase would accept.
                        if (!entity.IsUnitChart() && entity.IsRoute())
                        {
                            status.Enabled = true;
                            // One qualifying entity is enough, so the remaining items are not
                            // checked.
                            break;
                        }
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }
        #endregion


        #region 初期化
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">部材選択</param>
        /// <returns>成功:true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            int i;
            int length;
            SelectPoint selectPoint;
            uint info;
            Point point;

            // ObjectStart records whether entities were already selected when the command started.
            // OnEnter, OnBack, OnEnd and OnSelectChangedPoint branch on it to decide between
            // ending the command and returning to the selection phase.
            ObjectStart = selectEntity.Count > 0 ? true : false;
            this.selectEntity = selectEntity;

            // Division points are collected by mouse into this SelectPoint. It becomes the active
            // SelectItem only after OnEnter ends the entity phase.
            selectPoint = new SelectPoint();
            this.selectPoint = selectPoint;
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.Mouse;
            this.debugSeparate = false;
            // Multiple splits are enabled here, so after each split the command stays in the point
            // phase instead of ending or returning to selection.
            this.plurality = true;

            // Separate mode takes effect only when cmd has a fourth element equal to "Separate"
            // and the application is in debug mode. Otherwise DivideEntitie calls DivideContainer.
            if (cmd.Length > 3)
            {
                if ("Separate" == cmd[3])
                {
                    if (Application.Debug)
                    {
                        this.debugSeparate = true;
                    }
                }
            }            

            // Restart arguments are read only when there are at least eight of them and args[1] is
            // "ReCommand". In that case args[2] is the command to restart, args[3] and args[4] are
            // the fallback layout and viewport IDs, args[5] is the search point and args[6] is the
            // number of entity IDs that follow.
            if (args.Length > 7)
            {
                if ("ReCommand" == args[1])
                {
                    this.reStartCommand = args[2];
                    this.lastLayoutID = ValleLia.Math.StringConvert.ToUInt32(args[3]);
                    this.lastViewportID = ValleLia.Math.StringConvert.ToUInt32(args[4]);
                    point = ValleLia.Math.Point.Parse(args[5]);
                    this.mouseSearchPoint = point;

                    // The count is read as unsigned and cast to int. The loop below stops at the
                    // end of args, so a count larger than the supplied IDs reads only what exists.
                    // Example: with args of length 10 and a count of 5, only args[7] to args[9]
                    // are read, giving three IDs.
                    length = (int)ValleLia.Math.StringConvert.ToUInt32(args[6]);

                    this.entityInfos = new List<uint>();
                    for (i = 7; i < length + 7; i++)
                    {
                        if (i >= args.Length)
                        {
                            break;
                        }
                        info = ValleLia.Math.StringConvert.ToUInt32(args[i]);
                        entityInfos.Add(info);
                    }

                    // The optional flag sits directly after the ID list, at index 7 + count. If
                    // args ends there, the field keeps its default of false.
                    if (args.Length > 7 + length)
                    {
                        this.selectedPartsJustForChange = ValleLia.Math.StringConvert.ToBoolean(args[7 + length]);
                    }

                    // dividePoints and lastdividePoints are created only on this restart path and
                    // stay null elsewhere. OnSelectChangedPoint and OnBack check dividePoints for
                    // null before recording or trimming points.
                    dividePoints = new PointArray();
                    lastdividePoints = new PointArray();
                }
            }

            // Zero means that no division point has been picked yet.
            // CreateCommandKeyFotDivideOfRoute then falls back to the current layout and viewport,
            // and after that to the IDs supplied in the arguments.
            this.lastSelectPointLayoutID = 0;
            this.lastSelectPointViewportID = 0;

            return true;
        }
        #endregion


        #region コマンド開始
        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // ラバーの色を分かりやすくしてみる
            if (Application.get_Debug("ラバー色表示"))
            {
                // ラバーの色をオブジェクト色にする
                RubberColorInRubberEntities = true;
            }

            // The command begins in the entity-selection phase, and OnEnter switches to point
            // selection once entities are chosen.
            OperationMessage = "分割する配管、ダクト･ケーブルラック等を選択します";
            this.SelectItem = (SelectItem)this.selectEntity;
        }
        #endregion


        #region コマンド破棄
        /// <summary>
        /// コマンド破棄
        /// </summary>
        public override void OnEnd()
        {
            // Discards any preview output that OnMovePoint left pending.
            CancelUpdateEntities();

            // A selection supplied from outside is left intact when the command ends; only a
            // selection made inside this command is cleared.
            if (!ObjectStart)
            {
                selectEntity.Clear();
            }

            selectPoint.Clear();

            // Keeps this instance reachable until this point of the method.
            GC.KeepAlive(this);
        }
        #endregion


        #region 位置移動
        /// <summary>
        /// 位置移動
        /// </summary>
        /// <param name="tempItem">移動位置</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // In debug mode, the "ラバーOFF" setting turns the live preview off entirely.
            if (Application.Debug)
            {
                if (Application.get_Debug("ラバーOFF"))
                {
                    GC.KeepAlive(this);
                    return;
                }                
            }

            // The previous preview is cancelled first, so only one preview split exists at a time.
            // The hovered point is passed as tempItem with isSetNewID false, so preview results
            // never reach divideNewEntityID.
            CancelUpdateEntities();
            DivideEntities(tempItem, false);
        }
        #endregion


        #region 位置を離れる
        /// <summary>
        /// 位置を離れる
        /// </summary>
        public override void OnLeavePoint()
        {
            // ラバー表示してたら更新をキャンセルする
            CancelUpdateEntities();

            // Redraws after the preview is discarded, so no preview remains on screen once the
            // cursor leaves.
            Invalidate();
        }
        #endregion


        #region 位置変更
        /// <summary>
        /// 位置変更
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // The real split runs only once at least one point has been confirmed.
            if ( selectPoint.Count > 0)
            {
                // すでにインスタンスあるか、無い場合にインスタンス作成
                if (divideNewEntityID == null)
                {
                    // The collection is created here, before DivideEntities runs with isSetNewID
                    // true, because DivideEntitie records new IDs only when it is non-null. From
                    // then on it accumulates the IDs from every split of the command.
                    this.divideNewEntityID = new UInt32Collection();
                }

                // 位置のレイアウトID退避
                if (selectPoint[selectPoint.Count - 1].Layout != null)
                {
                    // The layout and viewport of the last confirmed point are kept for the restart
                    // key. A point without a layout or viewport leaves the earlier value in place.
                    lastSelectPointLayoutID = selectPoint[selectPoint.Count - 1].Layout.ID;
                }

                // 位置のビューポートID退避
                if (selectPoint[selectPoint.Count - 1].Viewport != null)
                {
                    lastSelectPointViewportID = selectPoint[selectPoint.Count - 1].Viewport.ID;
                }

                // The pending preview must be cancelled before the real split, otherwise the split
                // would be applied on top of the preview changes. The call that follows passes
                // null as tempItem, so only the confirmed points are used.
                CancelUpdateEntities();

                // 分割処理を実行
                DivideEntities(null, true);

                // Commits the split. Each flush is one step that OnBack can revert with Undo while
                // FlushCount is positive.
                FlushUpdateEntities();

                // 計算による制約サポートのための更新処理
                Calc_UpdateLiftingHeight(); // 揚水量による制約をサポートを更新
                // Both constraint updates run after the flush, so they work on the split entities.
                Calc_UpdateStaticPressure(); // 静圧による制約をサポートを更新

                Invalidate();

                // On the restart path only, the points confirmed for this split are appended to
                // dividePoints and their number is pushed onto dividePointCounts. This lets OnBack
                // remove exactly this split's points. Example: confirming two points now, after an
                // earlier single-point split, gives dividePointCounts [1, 2].
                if (dividePoints != null)
                {
                    lastdividePoints.Clear();

                    for (int i = 0; i < selectPoint.Count; i++)
                    {
                        lastdividePoints.Add(selectPoint[i].Point);
                    }

                    dividePoints.Add(lastdividePoints);
                    dividePointCounts.Add(lastdividePoints.Count);
                }

                // Clearing the points makes the next click start a new split rather than extend
                // this one.
                selectPoint.Clear();

                // When only one split is allowed, a pre-selected command ends after the split,
                // while an interactive one returns to the entity-selection phase.
                if (!plurality)  // 複数分割フラグがfalse
                {
                    if (ObjectStart)  //　もともと選択済みだったら
                    {
                        CommandEnd();
                    }
                    else  //　もともと部材選択なしだったら
                    {
                        entities = null;

                        selectEntity.Clear();
                        SelectItem = (SelectItem)selectEntity;
                        OperationMessage = "分割する配管、ダクト･ケーブルラック等を選択します";
                    }
                }
            }
        }
        #endregion


        #region 部材の選択確認
        /// <summary>
        /// 部材の選択確認
        /// </summary>
        /// <param name="entity">部材インスタンス</param>
        /// <returns>成功:true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // During selection, only route FacilityEntity items that are not unit charts are
            // accepted, matching the enable test in OnCommandStatus.
            FacilityEntity fEntity = entity as FacilityEntity;
            if (fEntity != null)
            {
                if (!fEntity.IsUnitChart() && fEntity.IsRoute())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        #endregion


        #region コンテクストフォーム表示確認
        /// <summary>
        /// コンテクストフォーム表示確認
        /// </summary>
        /// <param name="contextForm">コンテクストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        #endregion



        #region [Enter]キー入力終了
        /// <summary>
        /// [Enter]キー入力終了
        /// </summary>
        public override void OnEnter()
        {
            // Drops any preview before the phase changes or the command ends.
            CancelUpdateEntities();

            // SelectItem shows which phase is active: selectEntity while choosing entities,
            // selectPoint while choosing division points.
            if (SelectItem == selectEntity)  // 部材選択
            {
                if (selectEntity.Count == 0)  // 部材未選択
                {
                    CommandEnd();
                }
                else
                {
                    // The selection is resolved once by GetEntities into the entities to split,
                    // grouped per container, and every later split in this phase uses that list.
                    // The layout and viewport IDs are reset so that the restart key reflects only
                    // points picked from here on.
                    entities = GetEntities(selectEntity);

                    OperationMessage = "分割位置を指定します";
                    lastSelectPointLayoutID = 0;
                    lastSelectPointViewportID = 0;
                    SelectItem = (SelectItem)this.selectPoint;
                }
            }
            else if (SelectItem == selectPoint)  // 位置指定
            {
                // After a pre-selected start, Enter finishes the command. After an interactive
                // start, it returns to entity selection so that another set can be split.
                if (ObjectStart)  //部材選択済みだったら
                {
                    string key = reStartCommand;
                    if (!string.IsNullOrEmpty(key))
                    {
                        // The restart key must be built before CommandEnd, because it reads the
                        // recorded points and IDs and refills selectEntity with the entity nearest
                        // the search point. OnEnd leaves selectEntity intact when ObjectStart is
                        // true, so that reselection survives.
                        key = CreateCommandKeyFotDivideOfRoute(reStartCommand);

                        ReSelectOnEnd = true;
                    }

                    CommandEnd();

                    // 主配の新規追加時だったら再スタートをかける
                    if (!string.IsNullOrEmpty(reStartCommand))
                    {
                        // The restart command is issued only after this command has ended.
                        Application.MainForm.OnCommand(key);
                    }
                }
                else
                {
                    // Clearing entities and the selection returns the command to the entity phase
                    // with a fresh selection.
                    entities = null;

                    selectEntity.Clear();
                    SelectItem = (SelectItem)selectEntity;
                    OperationMessage = "分割する配管、ダクト･ケーブルラック等を選択します";
                }
            }
            else  // その他
            {
                CommandEnd();
            }
        }
        #endregion


        #region [Enter]キー入力終了の確認
        /// <summary>
        /// [Enter]キー入力終了の確認
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
        }
        #endregion


        #region [ESC]キー入力キャンセル
        /// <summary>
        /// [ESC]キー入力キャンセル
        /// </summary>
        public override void OnBack()
        {
            // Escape steps back one level. Which level depends on plurality, ObjectStart,
            // FlushCount and the active phase.
            CancelUpdateEntities();

            if (!plurality)  // 複数分割フラグがfalse
            {
                if (ObjectStart)  //　もともと選択済みだったら
                {
                    // With single splitting and a pre-selected start, Escape ends the command with
                    // ReSelectOnEnd set.
                    this.ReSelectOnEnd = true;
                    CommandEnd();
                }
                else if (FlushCount > 0)
                {
                    Undo();
                }
                else
                {
                    CommandEnd();
                }
            }
            else  // 複数分割フラグがtrue
            {
                if (ObjectStart)  //　もともと選択済みだったら
                {
                    // 最後の位置選択を戻す
                    if (FlushCount > 0)
                    {
                        // Reverts the most recently flushed split.
                        Undo();

                        // Example: dividePoints holding three points with dividePointCounts [2, 1]
                        // loses its last point, leaving two points and counts [2]. When no counts
                        // are recorded, nothing is trimmed.
                        if (dividePoints != null && dividePointCounts.Count > 0)
                        {
                            // The loop removes only the divide points recorded by the last split,
                            // since only one split is undone.
                            int removeCount = dividePointCounts[dividePointCounts.Count - 1];
                            dividePointCounts.RemoveAt(dividePointCounts.Count - 1);
                            // The loop stops early if fewer points remain than the recorded count,
                            // so it never goes below index 0.
                            for (int i = dividePoints.Count - 1; i >= 0 && removeCount > 0; i--, removeCount--)
                            {
                                dividePoints.RemoveAt(i);
                            }
                        }
                    }
                    // 主配の新規追加時だったら再スタートをかける
                    else
                    {
                        // With nothing left to undo, Escape finishes the command. As in OnEnter,
                        // the restart key is built before CommandEnd and issued after it.
                        // ReSelectOnEnd is set here even when there is no restart command.
                        string key = reStartCommand;
                        if (!string.IsNullOrEmpty(key))
                        {
                            key = CreateCommandKeyFotDivideOfRoute(reStartCommand);                            
                        }

                        ReSelectOnEnd = true;
                        CommandEnd();

                        if (!string.IsNullOrEmpty(reStartCommand))
                        {
                            Application.MainForm.OnCommand(key);
                        }
                    }
                }
                else
                {
                    // After an interactive start, Escape in the point phase returns to entity
                    // selection. In the entity phase it undoes the last split if there is one, and
                    // otherwise ends the command.
                    if (SelectItem == selectPoint)  // 位置指定
                    {
                        entities = null;

                        selectEntity.Clear();
                        SelectItem = (SelectItem)selectEntity;
                        OperationMessage = "分割する配管、ダクト･ケーブルラック等を選択します";
                    }
                    else
                    {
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
            }
        }
        #endregion


        #region [ESC]キー入力キャンセルの確認
        /// <summary>
        /// [ESC]キー入力キャンセルの確認
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Escape is always available for this command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        #endregion

        

        #region 分割処理
        /// <summary>
        /// 分割処理
        /// </summary>
        /// <param name="tempItem">位置</param>
        /// <param name="isSetNewID">新規配管ID設定フラグ</param>
        private void DivideEntities(SelectedPoint tempItem, [MarshalAs(UnmanagedType.U1)] bool isSetNewID)
        {
            int i;
            // The hovered point, if any, comes first, followed by every confirmed point in the
            // order it was confirmed.
            PointArray points = new PointArray();
            Viewport viewport = null;            

            // 位置取得
            if (tempItem != null)
            {
                points.Add(tempItem.Point);
                viewport = tempItem.Viewport;
            }
            // The viewport used is that of the last confirmed point when one exists, otherwise
            // that of the hovered point. A null viewport makes DivideEntitie do nothing.
            if (selectPoint.Count > 0)
            {
                for (i = 0; i < selectPoint.Count; i++)
                {
                    points.Add(selectPoint[i].Point);
                    viewport = selectPoint[i].Viewport;
                }
            }

            DivideEntitie(viewport, points, isSetNewID);
        }
        #endregion       


        #region 分割処理詳細
        /// <summary>
        /// 分割処理詳細
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <param name="points">位置リスト</param>
        /// <param name="isSetNewID">新規配管ID設定フラグ</param>
        private void DivideEntitie(Viewport viewport, PointArray points, [MarshalAs(UnmanagedType.U1)] bool isSetNewID)
        {
            // Nothing is split unless there is at least one point, a viewport and a non-empty
            // entity list. entities stays null before OnEnter and is reset to null on return to
            // selection, so mouse moves at those times have no effect.
            if (points != null && points.Count != 0)
            {
                if (viewport != null)
                {
                    if (entities != null && entities.Count > 0)
                    {
                        Container container;
                        uint id;
                        // Entities are grouped by the ID of their owning container, so each
                        // container splits all of its entities in one call with the same points.
                        Dictionary<UInt32, DbEntities> lines = Container.GetContainerEntities(this.entities);
                        foreach (KeyValuePair<UInt32, DbEntities> keyValue in lines)
                        {
                            id = keyValue.Key;
                            // IDs that no longer resolve to a Container are skipped.
                            container = FindEntity(id) as Container;
                            if (container != null)
                            {
                                // 分割位置をセットして配管分割
                                UInt32Collection result = new UInt32Collection();

                                // The debug flag set in OnInitialize selects SeparateContainer;
                                // normally DivideContainer is called. Both calls receive the
                                // result collection for the new IDs.
                                if (this.debugSeparate)
                                {
                                    container.SeparateContainer(lines[id], viewport, points, result);
                                }
                                else
                                {
                                    container.DivideContainer(lines[id], viewport, points, result);
                                }

                                // Only real splits record IDs into divideNewEntityID, without
                                // duplicates, for the restart key; previews pass false. Example: a
                                // result of {12, 15} with 12 already stored adds only 15.
                                if (isSetNewID)
                                {
                                    if (divideNewEntityID != null)
                                    {
                                        if (result.Count > 0)
                                        {
                                            foreach (uint ID in result)
                                            {
                                                if (!divideNewEntityID.Contains(ID))
                                                {
                                                    divideNewEntityID.Add(ID);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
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


        #region 対象部材リスト取得
        /// <summary>
        /// 対象部材リスト取得
        /// </summary>
        /// <param name="selectEntity">部材選択</param>
        /// <returns>対象部材リスト</returns>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities entities;
            Container container;
            DbEntity dbEntity;
            List<uint> ids;
            DbEntities splited;

            // The list is built in two passes. The first flattens the selection into entities, and
            // the second replaces each container's group with the entities that container reports
            // for dividing.
            entities = new DbEntities();
            foreach (SelectedEntity selectedEntity in selectEntity.Items)
            {
                // Only the exact SingleLine type is expanded, through the IDs it reports for the
                // selection's viewport, and IDs that are already listed or cannot be found are
                // skipped. Any other entity, including a SingleLine subclass, is added as it is,
                // without a duplicate check.
                if (selectedEntity.Entity.GetType() == typeof(SingleLine))
                {
                    ids = ((SingleLine)selectedEntity.Entity).GetSingleLineIDs(selectedEntity.Viewport.ID);
                    if (ids != null)
                    {
                        foreach (uint value in ids)
                        {
                            if (!entities.Contains(value))
                            {
                                dbEntity = FindEntity(value);
                                if (dbEntity != null)
                                {
                                    entities.Add(dbEntity);
                                }
                            }
                        }
                    }
                }
                else
                {
                    entities.Add(selectedEntity.Entity);
                }
            }

            if (entities != null && entities.Count > 0)
            {
                // The flat list is grouped per container and then refilled from each container's
                // GetDivideContainerEntities, so the result can differ from the raw selection.
                // Groups whose container ID does not resolve are dropped.
                Dictionary<UInt32, DbEntities> lines = Container.GetContainerEntities(entities);
                entities.Clear();
                foreach (UInt32 value in lines.Keys)
                {
                    container = FindEntity(value) as Container;
                    if (container != null)
                    {
                        splited = container.GetDivideContainerEntities(lines[value]);
                        entities.Add(splited);
                    }
                }
            }

            GC.KeepAlive(this);

            return entities;
        }
        #endregion


        #region コマンド生成
        /// <summary>
        /// コマンド生成
        /// </summary>
        /// <param name="commandName">コマンド名</param>
        /// <returns>コマンド</returns>
        private string CreateCommandKeyFotDivideOfRoute(string commandName)
        {
            // Builds a pipe-separated key with these fields in order: command name, "ReCommand",
            // layout ID, viewport ID, search point, ID count, each ID, the selection flag,
            // "DividePoints", point count and each point. Example: two IDs and one point give
            // name|ReCommand|L|V|P|2|a|b|False|DividePoints|1|pt.
            commandName += "|" + "ReCommand";

            Layout layout;
            Viewport viewport;
            UInt32Collection ids;
            List<int> idsValue;
            uint ID;
            double length1, length2;
            FacilityEntity entity;
            ContainerNode node;
            Point onPoint;
            List<ContainerNode> containerNodes;
            int nodeID1;
            List<List<ContainerNode>> splitNodes;
            Line line3;
            List<ContainerNode> nodes;
            List<ContainerNode> nodes1, nodes2;
            List<int> intersections;
            DbEntity dbEntity;
            ExpandRouteArg expRouArg;
            DbEntities entities;

            Point refPoint, vec;
            double length;
            
            #region レイアウト、ビューポートID取得
            // 位置のレイアウトID取得
            layout = Layouts[lastSelectPointLayoutID];
            // The layout is the first non-null lookup in this order: the last confirmed point's
            // layout, the current layout, then the layout ID passed in the restart arguments.
            if (layout == null)
            {
                layout = Layouts[CurrentLayoutID];
            }
            if (layout == null)
            {
                layout = Layouts[this.lastLayoutID];
            }
            commandName += "|" + layout.ID;

            // 位置のビューポートID取得
            viewport = Viewports[lastSelectPointViewportID];
            // The viewport falls back in the same order as the layout.
            if(viewport == null)
            {
                viewport = Viewports[CurrentViewportID];
            }
            if (viewport == null)
            {
                viewport = Viewports[this.lastViewportID];
            }
            commandName += "|" + viewport.ID;
            #endregion


            // ids gathers the entities to reselect in the restarted command. It stays empty when
            // no split produced new IDs, which puts a count of 0 in the key.
            ids = new UInt32Collection();
            // 既存の主配管があったら
            if (divideNewEntityID != null && divideNewEntityID.Count > 0)
            {
                idsValue = new List<int>();

                // 変更主配管の新規追加分
                foreach (uint value in divideNewEntityID)
                {
                    // The candidates are the IDs created by the splits, followed by the IDs from
                    // the restart arguments. entityInfos is set whenever reStartCommand is, and
                    // both callers call this method only when reStartCommand is non-empty.
                    idsValue.Add((int)value);
                }

                // 分割対象部材を足して行く
                for (int i = 0; i < entityInfos.Count; i++)
                {
                    idsValue.Add((int)entityInfos[i]);
                }

                // done holds the IDs already covered, whether processed directly or as part of a
                // node run below, so entities on the same route line are handled only once.
                UInt32Collection done = new UInt32Collection();
                for (int i = 0; i < idsValue.Count; i++)
                {
                    if (done.Contains((uint)idsValue[i]))
                    {
                        continue;
                    }

                    // 部材インスタンスの探索
                    entity = FindEntity((uint)idsValue[i]) as FacilityEntity;

                    // An ID that no longer resolves to a FacilityEntity is still written into the
                    // key as it is.
                    if (entity == null)
                    {
                        if (!ids.Contains((uint)idsValue[i]))
                        {
                            ids.Add((uint)idsValue[i]);
                        }
                        continue;
                    }

                    // ルートの場合
                    if (entity.IsRoute())
                    {
                        // Only route entities inside a container whose node movement is exactly
                        // MvRoute are expanded; other route entities add nothing to ids.
                        if (entity.GetContainer() != null)
                        {
                            // 単線要素のノード取得
                            node = entity.GetContainerNode();

                            if (node != null && node.Movement.GetType() == typeof(MvRoute))
                            {
                                intersections = new List<int>();

                                // 同一次数（ツリーのさく上にいない）小系統も含める
                                if (this.reStartCommand.StartsWith("Cmd.Facility.SizeChange"))
                                {
                                    // For a SizeChange restart, nodes are limited to those on the
                                    // expanded route (searched upward with upper and lower
                                    // included) plus the entity itself, and zero-ID nodes are
                                    // dropped. A null expansion skips this ID entirely.
                                    expRouArg = new ExpandRouteArg();
                                    expRouArg.Mode = ExpandRouteMode.Upward;
                                    expRouArg.Upper = true;
                                    expRouArg.Lower = true;
                                    expRouArg.Viewport = viewport;
                                    entities = entity.GetExpandRoute(expRouArg);

                                    if (entities != null)
                                    {
                                        containerNodes = new List<ContainerNode>();

                                        // 下位ノードを取得する/離散除去
                                        List<ContainerNode> nodes1_t = node.GetNodes_ParallelNodeToBranchingNode();
                                        for (int n = 0; n < nodes1_t.Count; n++)
                                        {
                                            if(nodes1_t[n].ID == 0)
                                            { continue; }

                                            if (entities.Contains(nodes1_t[n].ID) || (idsValue[i] == nodes1_t[n].ID))
                                            {
                                                containerNodes.Add(nodes1_t[n]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    // 下位ノードを取得する
                                    containerNodes = node.GetNodes_ParallelNodeToBranchingNode();
                                }

                                // 分割位置にライン上にあるノードを取得
                                for (int l = 0; l < containerNodes.Count; l++)
                                {
                                    // Zero-ID nodes never become split boundaries.
                                    if (containerNodes[l].ID == 0)
                                    {
                                        continue;                                        
                                    }

                                    // この時点で専有面積小さい系統のIDが入っている
                                    Line lineA = containerNodes[l].Movement.GetLine();

                                    // A node is a split boundary when some division point,
                                    // projected onto the node's movement with the viewport
                                    // transform, lies on its line near its start. The last node
                                    // also counts when a point lands near its end. The boundaries
                                    // are stored as node indexes in containerNodes order.
                                    for (int j = 0; j < this.dividePoints.Count; j++)
                                    {
                                        // 座標値はかまぼこラインにある
                                        Matrix matrix = viewport.TransformMatrix;
                                        Point pt = this.dividePoints[j];
                                        onPoint = containerNodes[l].Movement.GetOnLinePoint(pt, matrix);

                                        if (lineA.IsOnLine(onPoint) && lineA.S.IsNear(onPoint))
                                        {
                                            intersections.Add(l);
                                            break;
                                        }
                                        if (l == containerNodes.Count - 1 && lineA.E.IsNear(onPoint))
                                        {
                                            intersections.Add(l);
                                        }
                                    }
                                }

                                // <分割線番号、ノード番号>
                                splitNodes = new List<List<ContainerNode>>();
                                // Cuts containerNodes into runs at each boundary index. Example:
                                // seven nodes with boundaries [2, 5] give the runs 0–1, 2–4 and
                                // 5–6. With no boundary, no runs are made and this entity adds
                                // nothing.
                                for (int j = 0; j < intersections.Count; j++)
                                {
                                    nodes1 = new List<ContainerNode>();
                                    nodeID1 = 0;
                                    if (j != 0)
                                    {
                                        nodeID1 = intersections[j - 1];
                                    }
                                    for (int l = nodeID1; l < intersections[j]; l++)
                                    {
                                        nodes1.Add(containerNodes[l]);
                                    }
                                    splitNodes.Add(nodes1);

                                    if (j == intersections.Count - 1)
                                    {
                                        nodes1 = new List<ContainerNode>();
                                        nodeID1 = intersections[j];
                                        for (int l = nodeID1; l < containerNodes.Count; l++)
                                        {
                                            nodes1.Add(containerNodes[l]);
                                        }
                                        splitNodes.Add(nodes1);
                                    }
                                }

                                // 分割対象と同じ線上の線分ID
                                List<UInt32> editLines;
                                editLines = new List<UInt32>();
                                // Every node in a run, including zero-ID nodes, is marked done so
                                // that later candidates on the same line are skipped. Only
                                // non-zero nodes are considered for the representative.
                                for (int j = 0; j < splitNodes.Count; j++)
                                {
                                    nodes = new List<ContainerNode>();
                                    nodes2 = splitNodes[j];
                                    for (int l = 0; l < nodes2.Count; l++)
                                    {
                                        if (!done.Contains(nodes2[l].ID))
                                        {
                                            done.Add(nodes2[l].ID);
                                        }
                                        if (nodes2[l].ID != 0)
                                        {
                                            nodes.Add(nodes2[l]);
                                        }
                                    }                                    

                                    // 小さい専有面積のIDが下にあるので
                                    // マウス中点に一番近いgetbaspointで
                                    // ID比較する方法だと先頭位置だけがレイアウトに反映する
                                    if (nodes.Count > 0)
                                    {
                                        // One representative ID is chosen per run, near the middle
                                        // of the run. The endpoints of the first route node and of
                                        // the last other route node are collected and sorted along
                                        // the first line's direction, and half of their total
                                        // length is then spent walking the nodes in order.
                                        int firstIndex = -1;
                                        PointArray points1 = new PointArray();

                                        for (int l = 0; l < nodes.Count; l++)
                                        {
                                            if (!nodes[l].IsRoute())
                                            {
                                                continue;
                                            }

                                            Line line2 = nodes[l].Movement.GetLine();
                                            points1.Add(line2.S);
                                            points1.Add(line2.E);
                                            firstIndex = l;
                                            break;
                                        }

                                        // The second pair of endpoints comes from the last route
                                        // node found by scanning backwards, skipping the one
                                        // already used. A run with a single route node therefore
                                        // contributes only that node's endpoints.
                                        for (int l = nodes.Count - 1; l >= 0; l--)
                                        {
                                            if(firstIndex != -1 && l == firstIndex)
                                            {
                                                continue;
                                            }

                                            if (!nodes[l].IsRoute())
                                            {
                                                continue;
                                            }

                                            line3 = nodes[l].Movement.GetLine();
                                            points1.Add(line3.S);
                                            points1.Add(line3.E);
                                            break;
                                        }

                                        if (points1.Count > 1)
                                        {
                                            refPoint = points1[0];
                                            vec = points1[1] - refPoint;
                                            Point unitVec = vec.UnitVector();
                                            points1.Sort(unitVec);
                                            // Example: nodes of lengths 2, 3 and 4 in a straight
                                            // row span 9, so half is 4.5. Subtracting 2 leaves
                                            // 2.5, and subtracting 3 leaves -0.5, so the second
                                            // node is picked. If no node brings the remainder to
                                            // zero or below, the run adds nothing.
                                            length = points1.GetTotalLength() * 0.5f;

                                            for (int l = 0; l < nodes.Count; l++)
                                            {
                                                if (nodes[l].ID != 0)
                                                {
                                                    Line lineb = nodes[l].Movement.GetLine();
                                                    length -= lineb.Length();
                                                    if (length <= 0f || Calc.IsNearZero(length))
                                                    {
                                                        editLines.Add(nodes[l].ID);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // When the run has no route node, points1 is empty and
                                            // the first non-zero node is taken instead.
                                            editLines.Add(nodes[0].ID);
                                        }
                                    }
                                }

                                // The representatives are merged into ids without duplicates.
                                for (int j = 0; j < editLines.Count; j++)
                                {
                                    if (!ids.Contains(editLines[j]))
                                    {
                                        ids.Add(editLines[j]);
                                    }
                                }
                            }
                        }
                    }
                    else if(!ids.Contains((uint)idsValue[i]))
                    {
                        // A non-route entity is kept directly and marked done.
                        if (!done.Contains((uint)idsValue[i]))
                        {
                            done.Add((uint)idsValue[i]);
                        }

                        ids.Add((uint)idsValue[i]);
                    }
                }
            }


            // 枝管面積で変える(分割で該当の配管が選択部材リストに入らない問題の対策)
            string str = "|";
            // The search point from the restart arguments is written back unchanged, so the
            // restarted command can use it again.
            commandName += str + mouseSearchPoint.ToString();
            // 個数
            str = "|";
            commandName += str + ids.Count;
            // それぞれのID
            foreach (uint id in ids)
            {
                commandName += "|" + id;
            }

            // The flag read after the ID list in OnInitialize is passed through in the form
            // bool.ToString produces.
            bool selectedOnlySystem = selectedPartsJustForChange;
            str = "|";
            commandName += str + selectedOnlySystem.ToString();
            // ここまで
            
            commandName += "|" + "DividePoints";
            // All division points recorded on the restart path are appended in the order they were
            // confirmed. dividePoints exists here because it is created together with
            // reStartCommand.
            str = "|";
            commandName += str + dividePoints.Count;
            for (int i = 0; i < dividePoints.Count; i++)
            {
                Point pt = dividePoints[i];
                str = "|";
                commandName += str + pt.ToString();
            }
            

            // Picks the ID whose entity base point is closest to the search point. ID 0 marks that
            // nothing has been picked yet, so the first entity that resolves is always taken
            // first. Example: base-point distances of 5, 2 and 3 pick the second entity.
            ID = 0;
            length1 = 0;
            foreach (uint value in ids)
            {
                dbEntity = FindEntity(value);
                if (dbEntity == null)
                {
                    continue;
                }

                refPoint = dbEntity.GetBasePoint() - this.mouseSearchPoint;
                length2 = refPoint.Length();
                if ((ID == 0 || length1 > length2))
                {
                    ID = value;
                    length1 = length2;
                }
            }

            // If a nearest entity exists, the selection is replaced by that single entity in the
            // chosen layout and viewport, so the restarted command begins with it selected.
            dbEntity = FindEntity(ID);
            if (dbEntity != null)
            {
                // 選択部材クリア
                this.selectEntity.Clear();
                entities = new DbEntities();
                entities.Add(dbEntity);
                this.selectEntity.Add(entities, layout, viewport);
            }            

            GC.KeepAlive(this);
            // The key is returned so that the caller can pass it to MainForm.OnCommand after
            // CommandEnd.
            return commandName;
        }
        #endregion
    }
}
