/*
 * Runs an interactive edit on one selected zone, a closed polygon of vertices with a height. It
 * can move an edge, split an edge, add, move or delete vertices, reshape a corner, switch a corner
 * between sharp and arc and change the arc radius, split the zone in two, or join it with another
 * zone. It starts in one of two ways. A tracker launch (cmd has more than three elements) fixes
 * the mode from cmd[3] and the vertex from args[3], and most handlers then end the command after
 * one edit. A panel launch lets ZoneEditPanel switch modes and rebuilds the trackers after each
 * edit. Clicking a tracker sets moveIndex and makes a point or axis picker active. The OnMove
 * handlers draw a preview, and the OnSelect handlers apply the edit, check it with CheckEditZone,
 * and then flush or cancel it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// スペースの編集コマンドクラス
    /// </summary>
    public class ZoneEdit : PointsEditCommand
    {
        //======================================================================
        #region メンバ変数
        /// <summary>
        /// スペース(スペースの変更を表示するためのエンティティ)
        /// </summary>
        private Zone entity;

        /// <summary>
        /// 編集内容を指定するパネル
        /// </summary>
        private ZoneEditPanel panel;

        /// <summary>
        /// スペースの辺の移動方法を指定するパネル
        /// </summary>
        private ZoneMoveLinePanel moveLinePanel;

        /// <summary>
        /// スペースの角の変形方法を指定するパネル
        /// </summary>
        private ZoneModifyEdgePanel modifyEdgePanel;

        /// <summary>
        /// トラッカーによる編集であるかどうか。
        /// </summary>
        private bool isTrackerStart;

        /// <summary>
        /// 移動する点、変形する点のインデックス。
        /// </summary>
        private int moveIndex;

        /// <summary>
        /// 移動するベクトル。
        /// </summary>
        private Point moveVector;

        /// <summary>
        /// 編集するトラッカーのインデックス
        /// </summary>
        private int trackerIndex;

        /// <summary>
        /// 分割する辺、頂点のインデックス(２頂点の場合は要素数２のリストになる)。
        /// </summary>
        private List<int> divideIndex;

        /// <summary>
        /// 編集するスペースの編集方法。
        /// </summary>
        private ZoneEditPanel.ZoneEditType trackerEditType;

        /// <summary>
        /// 辺を分割するスペースの辺に垂直な点。
        /// </summary>
        private PointArray dividePoints;

        /// <summary>
        /// 追加する点の数。
        /// </summary>
        private int addPointCount;

        /// <summary>
        /// 中心点を通る移動のチェックボックスの表示 true:表示 false:非表示
        /// </summary>
        private bool isShowKeepAngle;

        /// <summary>
        /// 中心点を通る移動のチェックボックスの表示 true:表示 false:非表示
        /// </summary>
        private bool isShowKeepEdge;

        // 選択
        /// <summary>
        /// 結合するスペースの選択。
        /// </summary>
        private SelectEntity editselectEntity;

        /// <summary>
        /// スペースの選択を行います。
        /// </summary>
        private SelectEntity selectEntities;

        /// <summary>
        /// 点の指定をします。
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 頂点の指定をします。
        /// </summary>
        private SelectPoint selectPointAdd;

        /// <summary>
        /// スペースの辺の移動値の指定をします。
        /// </summary>
        private SelectVectorOnAxis selectVectorOnAxis;

        // ラバー
        /// <summary>
        /// 分割線を表示するラバー
        /// </summary>
        private RubberOfLine rubberLineItem;

        /// <summary>
        /// 分割点を表示するラバー
        /// </summary>
        private RubberOfPrimitive rubberPointItem;
        #endregion

        /// <summary>
        /// ZoneEditクラスのインスタンスを初期化します。
        /// </summary>
        public ZoneEdit()
        {
            // Set in the constructor, so the setting is already in place before OnInitialize or
            // any edit runs.
            this.DelayUpdateEntityTree = true;
        }

        #region 開始処理
        /// <summary>
        /// コマンドが実行可能かどうかを設定します。
        /// </summary>
        /// <param name="selectEntity">選択したエンティティ</param>
        /// <param name="status">コマンドの状態</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Starts out disabled. It is enabled only when exactly one item is selected, that item
            // has a viewport, the item is a Zone, and the zone's normal is near the view normal.
            status.Enabled = false;
            // The Viewport null test comes before the viewport normal is read at the comparison
            // below, so a selection without a viewport leaves the command disabled instead of
            // failing.
            if (selectEntity.Count == 1 && selectEntity[0].Viewport != null)
            {
                Zone zone = selectEntity[0].Entity as Zone;
                if (zone != null)
                {
                    // スペースの法線とビューの法線が同じ場合のみ編集できる
                    Point zoneNormal = zone.Normal;
                    Point viewNormal = selectEntity[0].Viewport.Normal;
                    // IsNear compares the two normal vectors. A zone seen edge-on or from another
                    // direction keeps the command disabled.
                    if (viewNormal.IsNear(zoneNormal))
                    {
                        status.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// コマンドの開始処理を行います。
        /// </summary>
        /// <param name="cmd">実行された短縮コマンド</param>
        /// <param name="args">引数の配列</param>
        /// <param name="selectEntity">選択したエンティティ</param>
        /// <returns>true:開始 false:ｷｬﾝｾﾙ</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Exactly one selected entity is required; returning false cancels the command before
            // any picker or panel is created.
            if (selectEntity.Count != 1)
            {
                return false;
            }
            Zone zoneentity = selectEntity[0].Entity as Zone;
            // entity is assigned before the null test, so when the selection is not a Zone, the
            // field is null but the command has already been cancelled by the return below.
            this.entity = zoneentity;

            if (zoneentity == null)
            {
                return false;
            }

            // 選択フィルタを設定 
            this.selectEntities = selectEntity;
            // Two separate point pickers are kept. selectPoint takes a single target point, used
            // for moving an edge by a point, moving a vertex or reshaping a corner. selectPointAdd
            // collects a list of points, used for adding vertices or placing split points on an
            // edge.
            this.selectPoint = new SelectPoint();
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Near;
            this.selectPointAdd = new SelectPoint();
            this.selectPointAdd.SelectMode = SelectPoint.SelectModeFlags.Near;
            string text = "15";
            string key = "Cmd.Common.AddPoint";
            // Gives the multi-point picker a parameter panel keyed by the given message key, with
            // the given default text and sizes.
            this.selectPointAdd.Panel.SetParameterKey(key, false, true, 10, 10, text);
            // The axis picker supplies a signed distance along a fixed direction. It is used for
            // moving an edge along its normal, changing a bend radius, and the split-and-move
            // mode.
            this.selectVectorOnAxis = new SelectVectorOnAxis();
            // The entity picker is used only in Combi mode, to choose the second zone to join.
            // OnSelectingEntity filters which zones it accepts.
            this.editselectEntity = new SelectEntity();
            this.editselectEntity.SelectMode = SelectEntity.SelectModeFlags.Near;

            //分割
            this.divideIndex = new List<int>();

            // Starts with the original selection as the active picker; OnStart then clears it.
            this.SelectItem = this.selectEntities;

            // A cmd array longer than three elements is treated as a tracker launch. In that case
            // cmd[3] names the tracker action and args[3] carries the vertex or edge index.
            bool isFromTracker = this.CheckCmdStart(cmd);
            this.isTrackerStart = isFromTracker;
            if (isFromTracker)
            {
                // A side move needs args[4], which is why args must have more than four elements.
                // The text "True" or "False" chooses between a move along the edge normal with an
                // option panel and a move by a free point. Any other text leaves trackerEditType
                // at its default value.
                if (cmd[3] == "ZoneMoveSide")
                {
                    if (args.Length > 4)
                    {
                        // The index is parsed as an unsigned number and then cast to int, so it is
                        // the vertex where the edge starts.
                        this.trackerIndex = (int)StringConvert.ToUInt32(args[3]);
                        if (args[4] == "True")//keepAngle true 
                        {
                            // With "True", isShowKeepAngle is false and no move panel is created.
                            // OnStart then uses MoveLineEdgeEvent, where the user places the start
                            // vertex by a point.
                            this.trackerEditType = ZoneEditPanel.ZoneEditType.MoveLine;
                            this.isShowKeepAngle = false;
                        }
                        else if (args[4] == "False") //keepAngle false
                        {
                            this.trackerEditType = ZoneEditPanel.ZoneEditType.MoveLine;
                            // With "False", a ZoneMoveLinePanel is added. Its IsKeepAngle value is
                            // read by MoveLineEntity during the axis preview and when the edit is
                            // applied. isShowKeepAngle also lets the context menu show a copy of
                            // that panel.
                            this.isShowKeepAngle = true;
                            ZoneMoveLinePanel panel = new ZoneMoveLinePanel();
                            this.moveLinePanel = panel;
                            this.AddPanel(panel, 10);
                        }
                    }
                }
                else if (cmd[3] == "ZoneModifyEdge")
                {
                    // Corner reshaping reads args[3] without checking the length first. It creates
                    // the reshape panel and subscribes both of its events, so changing an option
                    // replays the preview through RepeatTemp.
                    this.trackerIndex = (int)StringConvert.ToUInt32(args[3]);
                    this.trackerEditType = ZoneEditPanel.ZoneEditType.ModifyEdge;
                    this.isShowKeepEdge = true;
                    this.modifyEdgePanel = new ZoneModifyEdgePanel();
                    this.modifyEdgePanel.KeepAngleCheckedEvent += new EventHandler(this.KeepAngleChecked);
                    this.modifyEdgePanel.ModifyEditType += new EventHandler(this.ModifyTypeChanged);
                    this.AddPanel(this.modifyEdgePanel, 10);
                }
                else if (cmd[3] == "ZoneDivideSide")
                {
                    if (args.Length > 3)
                    {
                        // The split-side, split-and-move and bend launches record only the index
                        // and mode. Each of them checks the args length first, so a short args
                        // array leaves the mode unset.
                        this.trackerIndex = (int)StringConvert.ToUInt32(args[3]);
                        this.trackerEditType = ZoneEditPanel.ZoneEditType.DivideLine;
                    }
                }
                else if (cmd[3] == "ZoneDivideSideMove")
                {
                    if (args.Length > 3)
                    {
                        this.trackerIndex = (int)StringConvert.ToUInt32(args[3]);
                        this.trackerEditType = ZoneEditPanel.ZoneEditType.DivideLineMove;
                    }
                }
                else if (cmd[3] == "ZoneBend")
                {
                    if (args.Length > 3)
                    {
                        this.trackerIndex = (int)StringConvert.ToUInt32(args[3]);
                        this.trackerEditType = ZoneEditPanel.ZoneEditType.Curve;
                    }
                }
            }
            else
            {
                // Only the panel launch creates ZoneEditPanel, so this.panel is null on the
                // tracker path. That is why so many handlers test isTrackerStart before reading
                // panel.EditType.
                ZoneEditPanel panel2 = new ZoneEditPanel();
                this.panel = panel2;
                this.AddPanel(panel2, 10);
                // PanelChanged lets the user switch modes during the command; PanelChangedEvent
                // abandons any pending pick and rebuilds the trackers.
                this.panel.PanelChanged += new EventHandler(this.PanelChangedEvent);
            }
            // A tracker launch with an unknown action name still returns true.
            return true;
        }

        /// <summary>
        /// コマンドの処理を開始時の処理を設定。
        /// </summary>
        public override void OnStart()
        {
            // No picker is active at first. On the tracker path a picker is set at once by the
            // event method chosen below. On the panel path the user must click a tracker first.
            this.SelectItem = null;
            if (isTrackerStart)//トラッカーによる処理だった場合
            {
                if (entity != null )//エンティティがある場合
                {
                    //スペースの点座標(Zは高さ)
                    PointArray points = new PointArray();
                    for (int i = 0; i < entity.Vertex.Count; i++)
                    {
                        points.Add(new Point(entity.Vertex[i].X, entity.Vertex[i].Y, entity.Height));
                    }
                    // The tracker path skips the tracker display and goes straight to the picker
                    // for the launched mode, with moveIndex taken from trackerIndex.
                    switch (this.trackerEditType)
                    {
                        //辺の移動 
                        case ZoneEditPanel.ZoneEditType.MoveLine:
                            this.moveIndex = trackerIndex;
                            if (isShowKeepAngle)
                            {
                                // isShowKeepAngle true gives a move along the edge normal on an
                                // axis. False gives a move by a free point from the start vertex.
                                this.MoveLineCenterEvent(trackerIndex);
                            }
                            else
                            {
                                this.MoveLineEdgeEvent(trackerIndex);
                            }
                            break;
                        //辺の分割
                        case ZoneEditPanel.ZoneEditType.DivideLine:
                            this.moveIndex = trackerIndex;
                            // Both split modes begin the same way, by picking points on the edge.
                            // In the split-and-move mode, OnSelectChangedPointDivideLineMove later
                            // switches to an axis pick once two points exist.
                            this.DivideLineEvent();
                            break;
                        // 辺の法線方向に移動しながら辺を分割
                        case ZoneEditPanel.ZoneEditType.DivideLineMove:
                            this.moveIndex = trackerIndex;
                            this.DivideLineEvent();
                            break;
                        //円弧と角
                        case ZoneEditPanel.ZoneEditType.Curve:
                            this.moveIndex = trackerIndex;
                            PointArray arcCenters = new PointArray();//円弧の中心点
                            PointArray trackerPoints = new PointArray();//トラッカーの点座標
                            // The bend picker is set only when GetArcTrackerData succeeds.
                            // Otherwise the command stays open with no picker active.
                            if (entity.GetArcTrackerData(arcCenters, trackerPoints))
                            {
                                this.BendRadiusEvent(this.moveIndex, arcCenters, trackerPoints);
                            }
                            break;
                        //角の変形       
                        case ZoneEditPanel.ZoneEditType.ModifyEdge:
                            int index = trackerIndex;
                            this.moveIndex = index;
                            // Corner reshaping uses a point pick from the chosen vertex; the
                            // reshape panel was already created in OnInitialize.
                            this.ModifyEdgeEvent(index);
                            break;
                    }             
                }
            }
            else//編集コマンドから処理を開始した場合
            {
                // On the panel path, the option panel for the current mode is shown, reusing an
                // instance that already exists. Combi makes the entity picker active so that
                // clicking a zone starts the join.
                switch (this.panel.EditType)
                {
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                        if (this.moveLinePanel == null)
                        {
                            this.moveLinePanel = new ZoneMoveLinePanel();
                        }
                        this.AddPanel(this.moveLinePanel, 10);
                        break;
                    case ZoneEditPanel.ZoneEditType.ModifyEdge:
                        if (this.modifyEdgePanel == null)
                        {
                            this.modifyEdgePanel = new ZoneModifyEdgePanel();
                            this.modifyEdgePanel.KeepAngleCheckedEvent += new EventHandler(this.KeepAngleChecked);
                            this.modifyEdgePanel.ModifyEditType += new EventHandler(this.ModifyTypeChanged);
                        }
                        this.AddPanel(this.modifyEdgePanel, 10);
                        break;
                    case ZoneEditPanel.ZoneEditType.Combi:
                        this.SelectItem = this.editselectEntity;
                        break;
                }
                // Builds the handles for the current mode; nothing can be edited on this path
                // until one of them is clicked.
                this.CreateTrackers();
            }
        }

        /// <summary>
        /// 選択情報が確定したときの処理を行います。
        /// </summary>
        public override void OnEnter()
        {
            // On the tracker path, Enter always finishes the command, through the CommandEnd call
            // after the switch.
            if (this.isTrackerStart)
            {
                switch (this.trackerEditType)
                {
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                    case ZoneEditPanel.ZoneEditType.ModifyEdge:
                    case ZoneEditPanel.ZoneEditType.DivideLineMove:
                        // Edits in these modes were already flushed by the select handlers when
                        // they were applied, so Enter only discards a preview that may still be on
                        // screen.
                        this.CancelUpdateEntities();
                        break;
                    // 辺の分割
                    case ZoneEditPanel.ZoneEditType.DivideLine:
                        // 最後の点と現在選択されている点が近かったら削除します。
                        this.dividePoints.RemoveNearPoint(true);
                        {
                            //分割する辺の向きを統一
                            int index = this.entity.CorrectIndex(moveIndex + 1);
                            int baseindex = this.moveIndex;
                            // The edge direction runs from vertex moveIndex to the next vertex.
                            // Sorting dividePoints in ascending order along this direction lets
                            // the loop below insert them one after another and keep them in edge
                            // order. Example: on an edge from (0,0) to (10,0), picks made at x=7
                            // and then x=3 are inserted as 3 and then 7.
                            Point2D vector = this.entity.Vertex[index] - this.entity.Vertex[baseindex];
                            Point2D vector2 = vector.UnitVector();
                            Point point = vector2;
                            this.entity.Vertex.IsClockwise();
                            //辺の分割になる点を移動方向のベクトルに対して昇順に並び替え。
                            this.dividePoints.Sort(point);
                        }

                        // If no split point is left after near points are removed, nothing is
                        // inserted and the preview is dropped.
                        if (this.dividePoints.Count > 0)
                        {
                            // 辺上に垂直に追加
                            int insertIndex = this.moveIndex;
                            for (int i = 0; i < this.dividePoints.Count; i++)
                            {
                                // insertIndex is raised before each insert, so the first point
                                // lands directly after the start vertex and each following point
                                // lands after the one before it. Example: with moveIndex 2 and two
                                // points, the inserts go to 3 and 4.
                                insertIndex++;
                                Point point2 = this.dividePoints[i];
                                this.entity.InsertPoint(insertIndex, point2, 0.0);
                            }

                            // Commits the inserted vertices as one update; the referencing zone
                            // views are then redrawn.
                            this.FlushUpdateEntities();

                            // 参考スペースを再描画する
                            this.RedrawRefZoneEntity();
                        }
                        else
                        {
                            this.CancelUpdateEntities();
                        }
                        break;
                }
                // Ends the tracker-launched command, whether the split was committed or cancelled.
                this.CommandEnd();
                return;
            }
            // 編集選択されていてないときは選択情報をｸﾘｱ
            if (this.SelectItem != null && this.panel.EditType != ZoneEditPanel.ZoneEditType.Combi)
            {
                // 移動する線分、頂点の固定
                switch (this.panel.EditType)
                {
                    // Panel path: while a picker other than the Combi entity picker is active,
                    // Enter ends only the current operation and the command stays open. When no
                    // picker is active, or in Combi mode, Enter ends the command.
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                    case ZoneEditPanel.ZoneEditType.ModifyEdge:
                        // In these modes the edit was committed when the point was picked, so only
                        // the preview is dropped here.
                        this.CancelUpdateEntities();
                        break;
                    // 辺の分割
                    case ZoneEditPanel.ZoneEditType.DivideLine:
                        // 最後の点と現在選択されている点が近かったら削除します。
                        this.dividePoints.RemoveNearPoint(true);
                        {
                            //分割する辺の向きを統一
                            int index = this.entity.CorrectIndex(moveIndex + 1);
                            int baseindex = this.moveIndex;
                            Point2D vector2D =  this.entity.Vertex[index] - this.entity.Vertex[baseindex];
                            Point2D vector2D2 = vector2D.UnitVector();
                            Point point = vector2D2;
                            //辺の分割になる点を移動方向のベクトルに対して昇順に並び替え。
                            this.dividePoints.Sort(point);
                        }

                        if (this.dividePoints.Count > 0)
                        {
                            // 辺上に垂直に追加
                            int insertIndex = this.moveIndex;
                            for (int i = 0; i < this.dividePoints.Count; i++)
                            {
                                insertIndex++;
                                Point point2 = this.dividePoints[i];
                                this.entity.InsertPoint(insertIndex, point2, 0.0);
                            }

                            this.FlushUpdateEntities();

                            // 参考スペースを再描画する
                            this.RedrawRefZoneEntity();
                        }
                        else
                        {
                            this.CancelUpdateEntities();
                        }
                        // ラバーの固定
                        this.ClearDivideLineRubber();
                        // Hides both split rubbers, so no projection line or cross marks are left
                        // after the split.
                        this.ClearCrossRubber();
                        break;
                    case ZoneEditPanel.ZoneEditType.AddPoint:
                        // Each added vertex was flushed as it was picked in OnSelectChangedPoint,
                        // so Enter only drops the preview vertex under the cursor.
                        this.CancelUpdateEntities();
                        break;
                }
                this.SelectItem = null;
                // Returns to the tracker step of the same mode, so the user can start another
                // edit.
                this.CreateTrackers();
                return;
            }
            // 編集選択されていたら編集終了
            this.CommandEnd();
        }

        /// <summary>
        /// 状態の設定をする処理を行います。
        /// </summary>
        /// <params name="status">コマンドの状態</params>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always allowed on the tracker path. On the panel path it is disabled in
            // Divide mode whenever divideIndex holds a vertex, that is, between the first and
            // second vertex picks.
            status.Enabled = true;
            if (!this.isTrackerStart)
            {
                // 編集モードが分割モードでかつ、分割辺、分割頂点の選択がされていかったら確定が無効になる
                if (this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide && this.divideIndex.Count > 0)
                {
                    status.Enabled = false;
                }
            }
        }

        /// <summary>
        /// コマンドを１つ前のコマンドの状態に戻します。
        /// </summary>
        public override void OnBack()
        {
            if (this.isTrackerStart)
            {
                // In the split-and-move mode during the axis step, Back goes back to the point
                // step instead of ending the command.
                if (this.trackerEditType == ZoneEditPanel.ZoneEditType.DivideLineMove)
                {
                    if (this.SelectItem == selectVectorOnAxis)
                    {
                        this.CancelUpdateEntities();
                        this.SelectItem = this.selectPointAdd;
                        // Removes the last picked point and its projected split point, so the two
                        // lists stay the same length. The axis step is reached only when two split
                        // points exist, so both lists hold entries here.
                        int lastindex = this.selectPointAdd.Count - 1;
                        this.selectPointAdd.Items.RemoveAt(lastindex);
                        int dividelastindex = this.dividePoints.Count - 1;
                        this.dividePoints.RemoveAt(dividelastindex);
                        this.ClearDivideLineRubber();
                        // Redraws the cross marks for the points that remain, now that the
                        // projection line is hidden.
                        this.CreateCrossRubber(this.dividePoints);
                        return;
                    }
                }
            }
            // 下記以外は１つ前に戻る
            if (this.SelectItem != this.selectPoint && this.SelectItem != this.selectPointAdd && this.SelectItem != this.selectVectorOnAxis)
            {
                // When no picker is active, Back undoes the last committed edit if any exist. On
                // the panel path the trackers are rebuilt. On the tracker path the command stays
                // open after the undo.
                if (base.FlushCount > 0)
                {
                    this.Undo();
                    if (!this.isTrackerStart)
                    {
                        this.CreateTrackers();
                        return;
                    }
                }
                else
                {
                    // In Divide mode with only the first vertex picked, Back forgets that vertex
                    // and its rubber line instead of ending the command.
                    if (!this.isTrackerStart && this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide && this.divideIndex.Count == 1)
                    {
                        this.divideIndex.Clear();
                        this.rubberLineItem.Clear();
                        this.SetRedrawRubber();
                        this.CreateTrackers();
                        return;
                    }
                    // With nothing to undo and no pending pick, Back ends the command.
                    this.CommandEnd();
                    return;
                }
            }
            else
            {
                // While a picker is active, Back abandons that picking step. It drops the preview
                // and the split rubbers, then returns to the trackers on the panel path or ends
                // the command on the tracker path.
                this.CancelUpdateEntities();
                this.SelectItem = null;
                this.ClearDivideLineRubber();
                this.ClearCrossRubber();
                if (!this.isTrackerStart)
                {
                    this.CreateTrackers();
                    return;
                }
                this.CommandEnd();
            }
        }

        /// <summary>
        /// コマンドを１つ前のコマンドの状態に戻すことが可能か設定します。
        /// </summary>
        /// <params name="status">コマンドの状態</params>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always offered; OnBack decides what it actually does.
            status.Enabled = true;
        }
        #endregion
        #region ポイント指示がされたときの処理
        /// <summary>
        /// ポイント指示での移動、変更されたとき
        /// </summary>
        /// <param name="tempItem">マウス位置が記録されたオブジェクト</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (isTrackerStart)
            {
                // Each mouse move first undoes the previous temporary change, so every preview is
                // built from the committed shape and previews never build on each other.
                base.CancelUpdateEntities();
                int index;//インデックスの値渡し用
                switch (this.trackerEditType)
                {
                    //辺の移動
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                        {
                            int index2 = this.moveIndex;
                            // The move vector runs from the start vertex of the edge to the
                            // cursor. Example: vertex (0,0) and cursor (3,4) give (3,4).
                            this.moveVector = tempItem.Point - (Point)this.entity.Vertex[index2];

                            index = this.moveIndex;
                            //辺の移動処理を行う
                            this.entity.MoveLineByPoint(ref index, this.moveVector);
                            break;
                        }
                    //辺の分割
                    case ZoneEditPanel.ZoneEditType.DivideLine:
                        {
                            //ラバー削除
                            this.rubberPointItem.Clear();
                            //点の移動位置の座標を取得するための変数
                            Point project = default(Point);
                            //ラバー取得
                            if (this.CreateDivideLineRubber(tempItem, ref project))
                            {
                                //交点ラバー生成
                                this.CreateCrossRubber(this.dividePoints, true, project);
                            }
                            else
                            {
                                // CreateDivideLineRubber projects the cursor onto the edge. When
                                // the foot of the projection lies within the edge, a live cross is
                                // added at that foot. Otherwise only the crosses for points
                                // already placed are drawn.
                                this.CreateCrossRubber(this.dividePoints);
                            }
                            break;
                        }
                    // 辺の法線方向に移動しながら辺を分割
                    case ZoneEditPanel.ZoneEditType.DivideLineMove:
                        // The split-and-move mode previews split points only while points are
                        // being picked. During the axis step, its preview comes from
                        // OnMoveVectorOnAxis.
                        if (SelectItem == selectPointAdd)
                        {
                            //ラバー削除
                            this.rubberPointItem.Clear();
                            //ラバー取得
                            Point project = default(Point);
                            if (this.CreateDivideLineRubber(tempItem, ref project))
                            {
                                //交点ラバー生成
                                this.CreateCrossRubber(this.dividePoints, true, project);
                            }
                            else
                            {
                                this.CreateCrossRubber(this.dividePoints);
                            }
                        }
                        break;
                    //  角の変形
                    case ZoneEditPanel.ZoneEditType.ModifyEdge:
                        {
                            int index3 = this.moveIndex;
                            this.moveVector = (Point)tempItem.Point - (Point)this.entity.Vertex[index3];
                            index = this.moveIndex;
                            // The reshape uses the keep-angle option and the edit type (as an int)
                            // from the reshape panel, so changing those options changes the
                            // preview. KeepAngleChecked and ModifyTypeChanged replay it at once.
                            this.entity.ModifyEdgeEntity(ref index, this.moveVector, this.modifyEdgePanel.IsKeepAngle, (int)this.modifyEdgePanel.EditType);//角の変形処理
                            break;
                        }
                }
                this.Invalidate();
                return;
            }
            // The panel path runs the same preview but also handles adding and moving vertices;
            // any preview from the previous frame is dropped first.
            this.CancelUpdateEntities();
            switch (this.panel.EditType)
            {
                // 辺の移動
                case ZoneEditPanel.ZoneEditType.MoveLine:
                    {
                        int index5 = this.moveIndex;
                        this.moveVector = (Point)tempItem.Point - (Point)this.entity.Vertex[index5];
                        index5 = this.moveIndex;
                        this.entity.MoveLineByPoint(ref index5, this.moveVector);
                        break;
                    }
                // 辺の分割
                case ZoneEditPanel.ZoneEditType.DivideLine:
                    {
                        //ラバー削除
                        this.rubberPointItem.Clear();
                        //点の移動位置の座標を取得するための変数
                        Point project = default(Point);
                        //ラバー取得
                        if (this.CreateDivideLineRubber(tempItem, ref project))
                        {
                            //交点ラバー生成
                            this.CreateCrossRubber(this.dividePoints, true, project);
                        }
                        else
                        {
                            this.CreateCrossRubber(this.dividePoints);
                        }
                        break;
                    }
                // 頂点の追加
                case ZoneEditPanel.ZoneEditType.AddPoint:
                    // A temporary vertex is inserted right after moveIndex at the cursor. The
                    // cancel at the start of the next frame removes it again.
                    this.entity.InsertPoint(this.moveIndex + 1, tempItem.Point, 0.0);
                    break;
                // 頂点の移動
                case ZoneEditPanel.ZoneEditType.MovePoint:
                    // Moves vertex moveIndex itself to the cursor; the next frame's cancel
                    // restores it.
                    this.entity.SetPoint(this.moveIndex, tempItem.Point);
                    break;
                // 角の変形
                case ZoneEditPanel.ZoneEditType.ModifyEdge:
                    {
                        int index6 = this.moveIndex;
                        this.moveVector = (Point)tempItem.Point - (Point)this.entity.Vertex[index6];
                        index6 = this.moveIndex;
                        this.entity.ModifyEdgeEntity(ref index6, this.moveVector, this.modifyEdgePanel.IsKeepAngle, (int)this.modifyEdgePanel.EditType);
                        break;
                    }
            }
            this.Invalidate();
        }

        /// <summary>
        /// ポイント指示から抜けたとき
        /// </summary>
        public override void OnLeavePoint()
        {
            // Leaving point input drops the preview. In split mode the projection line is hidden
            // and only the crosses for committed points are redrawn, which removes the live cross.
            this.CancelUpdateEntities();

            if (this.isTrackerStart)
            {
                switch (this.trackerEditType)
                {
                    // 辺の分割時の分割位置の計算ラインを削除する
                    case ZoneEditPanel.ZoneEditType.DivideLine:
                        this.ClearDivideLineRubber();
                        this.CreateCrossRubber(this.dividePoints);
                        break;
                }
                return;
            }
            // 辺の分割時の分割位置の計算ラインを削除する
            if (this.panel.EditType == ZoneEditPanel.ZoneEditType.DivideLine)
            {
                // On the panel path, only DivideLine mode has rubbers that need tidying when the
                // cursor leaves.
                this.ClearDivideLineRubber();
                this.CreateCrossRubber(this.dividePoints);
            }
        }
        /// <summary>
        /// ポイント選択で選択データが変更された
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Runs when the pick list changes, either by adding a point or by removing one through
            // Back. Any preview is dropped before the edit is applied for real.
            this.CancelUpdateEntities();
            if (this.isTrackerStart)
            {
                switch (this.trackerEditType)
                {
                    // 辺の移動
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                        // An empty pick list means every pick was taken back; the picker is reset
                        // to its base point and waits for a new pick.
                        if (this.selectPoint.Count == 0)
                        {
                            this.Invalidate();
                            this.selectPoint.Clear();
                            this.selectPoint.SetBasePoint();
                            return;
                        }
                        {
                            int index1 = this.moveIndex;
                            Point val = (Point)this.entity.Vertex[index1];
                            index1 = this.selectPoint.Count - 1;
                            // The move vector runs from the start vertex of the edge to the last
                            // picked point, the same rule the preview uses.
                            Point point = (Point)this.selectPoint[index1].Point - val;
                            this.moveVector = point;
                            // Here moveIndex is passed by ref, so the index the move reports is
                            // kept. The edit is committed only if the move succeeds and
                            // CheckEditZone accepts the result; CheckEditZone cancels the edit and
                            // shows the error itself.
                            if (this.entity.MoveLineByPoint(ref this.moveIndex, this.moveVector) && CheckEditZone(this.trackerEditType))
                            {
                                this.FlushUpdateEntities();
                                this.RedrawRefZoneEntity();
                            }
                            this.SelectItem = null;
                            // A tracker launch ends after one applied move, whether or not it was
                            // committed.
                            this.CommandEnd();
                            break;
                        }
                    // 辺の法線方向に移動しながら辺を分割
                    case ZoneEditPanel.ZoneEditType.DivideLineMove:
                        {
                            OnSelectChangedPointDivideLineMove();
                        }
                        break;
                    //辺の分割
                    case ZoneEditPanel.ZoneEditType.DivideLine:
                        if (this.selectPointAdd.Count == 0)
                        {
                            this.Invalidate();
                            this.selectPointAdd.Clear();
                            this.selectPointAdd.SetBasePoint();
                            this.dividePoints.Clear();
                            this.ClearDivideLineRubber();
                            this.ClearCrossRubber();
                            return;
                        }

                        // Keeps dividePoints in step with the pick list. If picks were taken back,
                        // the last split point is dropped. If a pick was added, it is projected
                        // onto the edge, and a pick whose projection falls off the edge is
                        // withdrawn with Back. Example: two points are placed and a third pick
                        // lands beside the edge, so the pick is withdrawn and both lists still
                        // hold two entries.
                        if (this.dividePoints.Count > this.selectPointAdd.Count)
                        {
                            this.ClearDivideLineRubber();
                            int index4 = this.dividePoints.Count - 1;
                            this.dividePoints.RemoveAt(index4);
                        }
                        else if (this.dividePoints.Count < this.selectPointAdd.Count)
                        {
                            Point project = default(Point);
                            int index5 = this.selectPointAdd.Count - 1;
                            if (this.CreateDivideLineRubber(this.selectPointAdd[index5], ref project))
                            {
                                this.dividePoints.Add(project);
                            }
                            else
                            {
                                this.selectPointAdd.Back();
                            }

                        }
                        // Redraws the crosses for all points placed so far, without the live
                        // cross.
                        this.CreateCrossRubber(this.dividePoints);




                        break;
                    // 角の変形
                    case ZoneEditPanel.ZoneEditType.ModifyEdge:
                        if (this.selectPoint.Count == 0)
                        {
                            this.Invalidate();
                            this.selectPoint.Clear();
                            this.selectPoint.SetBasePoint();
                            return;
                        }
                        {
                            int index2 = this.moveIndex;
                            Point val = (Point)this.entity.Vertex[index2];
                            index2 = this.selectPoint.Count - 1;
                            this.moveVector = (Point)this.selectPoint[index2].Point - (Point)val;
                            // The reshape is applied with the reshape panel's options, and it is
                            // committed only if the reshape succeeds and CheckEditZone accepts it.
                            if (this.entity.ModifyEdgeEntity(ref this.moveIndex, this.moveVector, this.modifyEdgePanel.IsKeepAngle, (int)this.modifyEdgePanel.EditType) && this.CheckEditZone(this.trackerEditType))
                            {
                                this.FlushUpdateEntities();
                                this.RedrawRefZoneEntity();
                            }
                            this.SelectItem = null; // もう一度角の変形をするためにSelectItemを消しておく
                            this.CommandEnd();
                            break;
                        }
                }
                return;
            }
            // 辺の移動
            switch (this.panel.EditType)
            {
                // Panel-path edge move: the same rule as the tracker path, except that the
                // trackers are rebuilt afterwards instead of the command ending.
                case ZoneEditPanel.ZoneEditType.MoveLine:
                    if (this.selectPoint.Count == 0)
                    {
                        this.Invalidate();
                        this.selectPoint.Clear();
                        this.selectPoint.SetBasePoint();
                        return;
                    }
                    {
                        int index3 = this.moveIndex;
                        Point val = (Point)this.entity.Vertex[index3];
                        index3 = this.selectPoint.Count - 1;
                        Point point = (Point)this.selectPoint[index3].Point - (Point)val;
                        this.moveVector = point;
                        if (this.entity.MoveLineByPoint(ref this.moveIndex, this.moveVector) && CheckEditZone(this.panel.EditType))
                        {
                            this.FlushUpdateEntities();
                            this.RedrawRefZoneEntity();
                        }
                        this.SelectItem = null;
                        CreateTrackers();
                        break;
                    }
                // 辺の分割
                case ZoneEditPanel.ZoneEditType.DivideLine:
                    // Panel-path edge split: the same synchronisation between the pick list and
                    // dividePoints as on the tracker path.
                    if (this.selectPointAdd.Count == 0)
                    {
                        this.Invalidate();
                        this.selectPointAdd.Clear();
                        this.selectPointAdd.SetBasePoint();
                        this.dividePoints.Clear();
                        this.ClearDivideLineRubber();
                        this.ClearCrossRubber();
                        return;
                    }

                    if (this.dividePoints.Count > this.selectPointAdd.Count)
                    {
                        this.ClearDivideLineRubber();
                        int index4 = this.dividePoints.Count - 1;
                        this.dividePoints.RemoveAt(index4);
                    }
                    else if (this.dividePoints.Count < this.selectPointAdd.Count)
                    {
                        Point project = default(Point);
                        int index5 = this.selectPointAdd.Count - 1;
                        if (this.CreateDivideLineRubber(this.selectPointAdd[index5], ref project))
                        {
                            this.dividePoints.Add(project);
                        }
                        else
                        {
                            this.selectPointAdd.Back();
                        }

                    }
                    this.CreateCrossRubber(this.dividePoints);

                    break;
                // 角の変形
                case ZoneEditPanel.ZoneEditType.ModifyEdge:
                    if (this.selectPoint.Count == 0)
                    {
                        this.Invalidate();
                        this.selectPoint.Clear();
                        this.selectPoint.SetBasePoint();
                        return;
                    }
                    {
                        int index2 = this.moveIndex;
                        Point val = (Point)this.entity.Vertex[index2];
                        index2 = this.selectPoint.Count - 1;
                        this.moveVector = (Point)this.selectPoint[index2].Point - (Point)val;
                        if (this.entity.ModifyEdgeEntity(ref this.moveIndex, this.moveVector, this.modifyEdgePanel.IsKeepAngle, (int)this.modifyEdgePanel.EditType) && this.CheckEditZone(this.panel.EditType))
                        {
                            this.FlushUpdateEntities();
                            this.RedrawRefZoneEntity();
                        }
                        this.SelectItem = null;
                        CreateTrackers();
                        break;
                    }
                // 頂点の追加
                case ZoneEditPanel.ZoneEditType.AddPoint:
                    this.CancelUpdateEntities();
                    // addPointCount counts the vertices inserted after moveIndex so far. If it
                    // differs from the pick count minus one, a pick was taken back and the vertex
                    // at moveIndex+1 is deleted. Otherwise the newest pick is inserted at
                    // moveIndex+1. Example: the first pick (count 1, counter 0) inserts and the
                    // counter becomes 1. A second pick inserts and the counter becomes 2. Back
                    // (count 1, counter 2) deletes and the counter becomes 1.
                    if (this.addPointCount != this.selectPointAdd.Count - 1)
                    {
                        this.entity.DeletePoint(this.moveIndex + 1);
                        this.addPointCount--;
                    }
                    else
                    {
                        int index6 = this.selectPointAdd.Count - 1;
                        Point point2 = (Point)this.selectPointAdd[index6].Point;
                        this.entity.InsertPoint(this.moveIndex + 1, point2, 0.0);
                        this.addPointCount++;
                    }
                    // Each added or removed vertex is checked and flushed as its own step, so
                    // vertices are committed one pick at a time.
                    if (this.CheckEditZone(this.panel.EditType))
                    {
                        this.FlushUpdateEntities();
                        this.RedrawRefZoneEntity();
                    }
                    break;
                // 頂点の移動
                case ZoneEditPanel.ZoneEditType.MovePoint:
                    this.CancelUpdateEntities();
                    if (this.selectPoint.Count == 0)
                    {
                        this.Invalidate();
                        this.selectPoint.Clear();
                        this.selectPoint.SetBasePoint();
                        return;
                    }
                    {
                        int index7 = this.selectPoint.Count - 1;
                        Point point3 = (Point)this.selectPoint[index7].Point;
                        // Moves vertex moveIndex to the last picked point. CheckEditZone then
                        // merges it with a neighbour it landed on, or rejects the edit.
                        this.entity.SetPoint(this.moveIndex, point3);
                        if (this.CheckEditZone(this.panel.EditType))
                        {
                            this.FlushUpdateEntities();
                            this.RedrawRefZoneEntity();
                        }
                        this.SelectItem = null;
                        this.CreateTrackers();
                        break;
                    }
            }
        }
        #endregion

        #region 移動方向の値が指示されたときの処理
        /// <summary>
        /// 移動ベクトル指示の値が変更された時の処理
        /// </summary>
        /// <param name="tempItem">矢印で指定された値</param>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // The axis preview uses tempItem.Value, the signed distance along the axis set up by
            // MoveLineCenterEvent or BendRadiusEvent.
            if (this.isTrackerStart)
            {
                switch (this.trackerEditType)
                {
                    // 辺の移動
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                        this.CancelUpdateEntities();
                        {
                            int index = this.moveIndex;
                            double value = tempItem.Value;
                            // Moves the edge along moveVector, the normal set by
                            // MoveLineCenterEvent, by the given distance, using the keep-angle
                            // choice from the move panel.
                            this.entity.MoveLineEntity(ref index, this.moveVector, value, this.moveLinePanel.IsKeepAngle);
                        }
                        break;
                    // 曲がりの半径
                    case ZoneEditPanel.ZoneEditType.Curve:
                        this.CancelUpdateEntities();
                        // Changes the bend radius at vertex moveIndex to the value read from the
                        // axis.
                        this.entity.BendRadiusChangeEntity(this.moveIndex, tempItem.Value);
                        break;
                    // 辺の法線方向に移動しながら辺を分割
                    case ZoneEditPanel.ZoneEditType.DivideLineMove:
                        // デカー矢印が移動するマウスに追従する
                        CancelUpdateEntities();
                        // Each frame inserts the split points again and moves the segment between
                        // them. The cancel at the start of the next frame removes all of it.
                        this.DivideLineMove(tempItem);
                        break;

                }
                return;
            }
            // The panel path offers only edge moves and bend radius on an axis; split-and-move
            // exists only as a tracker launch.
            switch (this.panel.EditType)
            {
                // 辺の移動
                case ZoneEditPanel.ZoneEditType.MoveLine:
                    this.CancelUpdateEntities();
                    {
                        int index2 = this.moveIndex;
                        double value2 = tempItem.Value;
                        this.entity.MoveLineEntity(ref index2, this.moveVector, value2, this.moveLinePanel.IsKeepAngle);
                    }
                    break;
                // 曲がりの半径
                case ZoneEditPanel.ZoneEditType.Curve:
                    this.CancelUpdateEntities();
                    this.entity.BendRadiusChangeEntity(this.moveIndex, tempItem.Value);
                    break;
            }
        }

        /// <summary>
        /// 移動ベクトル指示がからぬけた状態での処理
        /// </summary>
        public override void OnLeaveVectorOnAxis()
        {
            // Leaving the axis input drops whatever preview was on screen.
            this.CancelUpdateEntities();
        }

        /// <summary>
        /// トラッカー指示での移動、変更されたとき
        /// </summary>
        /// <param name="tempItem">ベクトル指示で指定された値</param>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // The preview is cancelled first and the edit is then applied once with the final
            // value, so it is not added on top of the preview.
            this.CancelUpdateEntities();
            if (this.isTrackerStart)
            {
                switch (this.trackerEditType)
                {
                    // 辺の移動
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                        {
                            double val = tempItem.Value;
                            // moveIndex is passed by ref, so the near-point cleanup in
                            // CheckEditZone works with the index the move reports.
                            this.entity.MoveLineEntity(ref this.moveIndex, this.moveVector, val, this.moveLinePanel.IsKeepAngle);
                            if (this.CheckEditZone(this.trackerEditType))
                            {
                                this.FlushUpdateEntities();
                                this.RedrawRefZoneEntity();
                            }
                            break;
                        }
                    // 曲がりの半径
                    case ZoneEditPanel.ZoneEditType.Curve:
                        this.entity.BendRadiusChangeEntity(this.moveIndex, tempItem.Value);
                        if (this.CheckEditZone(this.trackerEditType))
                        {
                            this.FlushUpdateEntities();
                            this.RedrawRefZoneEntity();
                        }
                        break;
                    // 辺の分割
                    case ZoneEditPanel.ZoneEditType.DivideLineMove:
                        // Commits only when split points existed and were inserted and moved; with
                        // no points nothing is changed.
                        if (this.DivideLineMove(tempItem))
                        {
                            if (this.CheckEditZone(this.trackerEditType))
                            {
                                this.FlushUpdateEntities();
                                this.RedrawRefZoneEntity();
                            }
                        }
                        break;

                }
                this.SelectItem = null;
                if (this.isTrackerStart)
                {
                    // Inside this branch isTrackerStart holds, so the command ends after the
                    // single axis edit.
                    this.CommandEnd();
                    return;
                }
                this.CreateTrackers();
                return;
            }
            // Panel path: the same commit rules for edge moves and bend radius, after which the
            // trackers are rebuilt for another edit.
            switch (this.panel.EditType)
            {
                // 辺の移動
                case ZoneEditPanel.ZoneEditType.MoveLine:
                    {
                        double value = tempItem.Value;
                        this.entity.MoveLineEntity(ref this.moveIndex, this.moveVector, value, this.moveLinePanel.IsKeepAngle);
                        if (this.CheckEditZone(this.trackerEditType))
                        {
                            this.FlushUpdateEntities();
                            this.RedrawRefZoneEntity();
                        }
                        break;
                    }
                // 曲がりの半径
                case ZoneEditPanel.ZoneEditType.Curve:
                    this.entity.BendRadiusChangeEntity(this.moveIndex, tempItem.Value);
                    if (this.CheckEditZone(this.trackerEditType))
                    {
                        this.FlushUpdateEntities();
                        this.RedrawRefZoneEntity();
                    }
                    break;
            }
            this.SelectItem = null;
            if (this.isTrackerStart)
            {
                this.CommandEnd();
                return;
            }
            this.CreateTrackers();
        }
        #endregion

        #region 線分分割のラバー処理
        /// <summary>
        /// マウスが移動した時の処理を行います。
        /// </summary>
        /// <param name="drawingPanel">ドローイング表示パネル</param>
        /// <param name="point">マウスのモニタ座標</param>
        public override void OnMouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // In Divide mode after the first vertex pick, the end of the rubber line follows the
            // mouse, converted from screen coordinates to paper coordinates.
            if (this.divideIndex.Count > 0 && this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide)
            {
                Point pt = (Point)drawingPanel.PointToPaper(point);
                this.rubberLineItem.E = pt;
                this.rubberLineItem.Visible = true;
                this.SetRedrawRubber();
            }
        }

        /// <summary>
        /// マウスがDrawingPanelコントロールからはずれた時の処理を行います。
        /// </summary>
        /// <param name="drawingPanel">ドローイング表示パネル</param>
        public override void OnMouseLeave(DrawingPanel drawingPanel)
        {
            // Hides the Divide rubber line while the mouse is outside the drawing panel.
            if (this.divideIndex.Count > 0 && this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide)
            {
                this.rubberLineItem.Visible = false;
                this.SetRedrawRubber();
            }
        }
        #endregion

        #region 選択処理
        /// <summary>
        /// エンティティの選択中に使われるフィルタのメソッド
        /// </summary>
        /// <param name="dbentity">選択したエンティティ</param>
        /// <returns>true:選択できる false:選択できない</returns>
        public override bool OnSelectingEntity(DbEntity dbentity)
        {
            // The filter for the zone to join. It accepts only a Zone other than the one being
            // edited, and both must be of the same kind: both rooms, both board territories, or
            // both neither. Example: a room with another room is accepted, while a room with a
            // plain zone is rejected.
            Zone zoneentity = dbentity as Zone;
            if (zoneentity != null)
            {
                if (this.entity.ID != zoneentity.ID)
                {
                    if (this.entity.IsRoom && zoneentity.IsRoom)
                    {
                        return true;
                    }
                    if (this.entity.IsBoardTerritory && zoneentity.IsBoardTerritory)
                    {
                        return true;
                    }
                    if (!this.entity.IsRoom && !this.entity.IsBoardTerritory && !zoneentity.IsRoom && !zoneentity.IsBoardTerritory)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 選択状態が変更された時の処理を行います。
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            //結合するスペースが選択されていたら結合する
            if (this.editselectEntity.Count == 1 && this.SpaceCombi())
            {
                // Joins only when exactly one zone was picked and SpaceCombi accepts the result.
                // SpaceCombi cancels the edit and shows the error itself.
                this.FlushUpdateEntities();
                this.RedrawRefZoneEntity();
            }
            // The pick is cleared after every attempt, so another zone can be picked to join next.
            this.editselectEntity.Clear();
        }
        #endregion

        #region トラッカーの処理
        /// <summary>
        /// トラッカーにマウスポインタが入った時の処理を行います。
        /// </summary>
        /// <param name="tracker">トラッカー</param>
        public override void OnTrackerMouseEnter(Tracker tracker)
        {
            // 線分分割の時は仮想線分の最終点でマウスの交点を変更する。
            if ((this.divideIndex.Count > 0) && (this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide))
            {
                // While the Divide rubber line is pending, hovering over a tracker snaps the
                // line's end to that tracker. The point is converted through the tracker's
                // viewport when it has one.
                if (tracker.Viewport != null)
                {
                    Point viewPoint = tracker.Viewport.PointToPaper(tracker.Point);
                    this.rubberLineItem.E = viewPoint;
                }
                else
                {
                    this.rubberLineItem.E = tracker.Point;
                }

                this.rubberLineItem.Visible = true;
                this.SetRedrawRubber();
            }
        }


        /// <summary>
        /// 右クリックしコマンド入力できるメニューが表示された時の処理
        /// </summary>
        /// <param name="contextForm">右クリックメニューを表示するパネル</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The tracker path shows a context panel only for modes with options: a copy of the
            // move panel or the reshape panel, set up from the live panel. The reshape copy is
            // wired to the same handlers, so changes made there reach the live panel and the
            // preview.
            if (this.isTrackerStart)
            {
                switch (this.trackerEditType)
                {
                    // 辺の移動
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                        if (this.isShowKeepAngle)
                        {
                            ZoneMoveLinePanel panel = new ZoneMoveLinePanel();
                            panel.InitContextPanel(this.moveLinePanel);
                            contextForm.Panel = panel;
                        }
                        break;
                    // 角の変形
                    case ZoneEditPanel.ZoneEditType.ModifyEdge:
                        if (this.isShowKeepEdge)
                        {
                            ZoneModifyEdgePanel panel = new ZoneModifyEdgePanel();
                            panel.InitContextPanel(this.modifyEdgePanel);
                            panel.KeepAngleCheckedEvent += new EventHandler(this.KeepAngleChecked);
                            panel.ModifyEditType += new EventHandler(this.ModifyTypeChanged);
                            contextForm.Panel = panel;
                        }
                        break;
                }
                return;
            }
            // 編集コンテキスト
            ContextPanel contextPanel = new ContextPanel();
            {
                // The panel path shows one toggle button for each edit mode, with the current mode
                // checked; each click is sent to ZoneEditPanel.OnContextMenuClicked.
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.MoveLine);
                string name = "MoveLine";
                string message = "Cmd.General.ZoneEdit.MoveLine";
                string text = "辺の移動";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }
            {
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.DivideLine);
                string name = "DivideLine";
                string message = "Cmd.General.ZoneEdit.DivideLine";
                string text = "辺の分割";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }
            {
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.ModifyEdge);
                string name = "ModifyEdge";
                string message = "Cmd.General.ZoneEdit.ModifyEdge";
                string text = "角の変形";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }
            {
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.AddPoint);
                string name = "AddPoint";
                string message = "Cmd.General.ZoneEdit.AddPoint";
                string text = "頂点の追加";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }
            {
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.MovePoint);
                string name = "MovePoint";
                string message = "Cmd.General.ZoneEdit.MovePoint";
                string text = "頂点の移動";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }
            {
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.DeletePoint);
                string name = "DeletePoint";
                string message = "Cmd.General.ZoneEdit.DeletePoint";
                string text = "頂点の削除";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }
            {
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.Curve);
                string name = "Curve";
                string message = "Cmd.General.ZoneEdit.Curve";
                string text = "曲線の編集";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }
            {
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide);
                string name = "Divide";
                string message = "Cmd.General.ZoneEdit.Divide";
                string text = "分割";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }
            {
                bool value = (this.panel.EditType == ZoneEditPanel.ZoneEditType.Combi);
                string name = "Combi";
                string message = "Cmd.General.ZoneEdit.Combi";
                string text = "結合";
                contextPanel.AddButton(text, message, name, true, value, new EventHandler(this.panel.OnContextMenuClicked));
            }

            // After the mode buttons, a copy of the current mode's option panel is added, but only
            // if that live panel exists.
            if (this.panel.EditType == ZoneEditPanel.ZoneEditType.MoveLine)
            {
                if (this.moveLinePanel != null)
                {
                    contextPanel.AddSeparator();
                    ZoneMoveLinePanel panel = new ZoneMoveLinePanel();
                    panel.InitContextPanel(this.moveLinePanel);
                    contextPanel.AddControl(panel);
                }
            }
            else if (this.panel.EditType == ZoneEditPanel.ZoneEditType.ModifyEdge)
            {
                if (this.modifyEdgePanel != null)
                {
                    contextPanel.AddSeparator();
                    ZoneModifyEdgePanel panel = new ZoneModifyEdgePanel();
                    panel.InitContextPanel(this.modifyEdgePanel);
                    panel.KeepAngleCheckedEvent += new EventHandler(this.KeepAngleChecked);
                    panel.ModifyEditType += new EventHandler(this.ModifyTypeChanged);
                    contextPanel.AddControl(panel);
                }
            }
            contextForm.Panel = contextPanel;
        }
        #endregion

        #region ポイント選択の処理

        /// <summary>
        /// 点データの挿入する。
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="point">末端位置</param>
        /// <param name="radius">曲線や円弧の半径</param>
        public override void InsertPoint(int index, Point point, double radius)
        {
            // The base points-edit command calls this to insert into the zone being edited; the
            // radius is stored with the new vertex.
            this.entity.InsertPoint(index, point, radius);
        }
        /// <summary>
        /// 点データの削除
        /// </summary>
        /// <param name="entity">スペース</param>
        /// <param name="index">頂点のインデックス</param>
        public override void DeletePoint(DbEntity entity, int index)
        {
            // Deletes from the given entity only when it is a Zone; any other entity is ignored.
            Zone zone = entity as Zone;
            if (zone != null)
            {
                zone.DeletePoint(index);
            }
        }

        /// <summary>
        /// 点データの取得
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>点リスト</returns>
        public override PointArray GetPoints(DbEntity entity)
        {
            // Returns null for an entity that is not a Zone, otherwise the zone's own point list.
            Zone zone = entity as Zone;
            if (zone == null)
            {
                return null;
            }
            return zone.GetPoints();
        }
        #endregion

        #region スペース結合
        /// <summary>
        /// スペースの結合処理の後に行います。
        /// </summary>
        public override void AfterCombination()
        {
            // スペースの結合処理で重複した端点を削除する処理を行います。
            this.entity.RemoveContinueNearPoint();
        }
        #endregion

        #region スペース結合・カーブ再設定
        /// <summary>
        /// 曲線の再設定
        /// </summary>
        /// <param name="entityPoint1">一つ目のスペースの頂点</param>
        /// <param name="entityPoint2">もう一つのスペース頂点</param>
        /// <param name="combPoint1">結合先のスペース頂点</param>
        /// <param name="combPoint2">結合先のスペース頂点</param>
        public override void ResetCurve(int entityPoint1, int entityPoint2, int combPoint1, int combPoint2)
        {

            // The second zone is the one picked for the join. Setting the four vertices at the
            // join to a radius of 0 makes them sharp corners on both zones before they are
            // combined.
            Zone entity = this.editselectEntity[0].Entity as Zone;

            if (entity == null)
            {
                return;
            }
            this.entity.set_MaxRadius(entityPoint1, 0.0);
            this.entity.set_MaxRadius(entityPoint2, 0.0);
            entity.set_MaxRadius(combPoint1, 0.0);
            entity.set_MaxRadius(combPoint2, 0.0);


        }

        /// <summary>
        /// 曲線データの取得
        /// </summary>
        /// <returns>曲線データ</returns>
        public override List<double> GetRadius()
        {
            // Returns one MaxRadius for each vertex of the picked zone, where 0 marks a sharp
            // corner, or null if the pick is not a Zone.
            List<double> list = new List<double>();
            Zone entity = this.editselectEntity[0].Entity as Zone;
            if (entity == null)
            {
                return null;
            }
            for (int i = 0; i < entity.VertexCount; i++)
            {
                list.Add(entity.get_MaxRadius(i));
            }
            return list;
        }
        #endregion

        //======================================================================
        #region トラッカー編集の処理

        /// <summary>
        /// トラッカーをクリック、またはクリックしたときの処理。
        /// </summary>
        /// <param name="tracker">クリックしたトラッカー</param>
        /// <param name="e">クリックした場所</param>
        public void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Tracker names carry the vertex index as their first parameter in parentheses; that
            // index becomes moveIndex for every mode.
            int index = StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            this.moveIndex = index;
            //辺の移動
            switch (this.panel.EditType)
            {
                case ZoneEditPanel.ZoneEditType.MoveLine:
                    // In MoveLine mode, edge-midpoint trackers (named with PassCenterPoints) move
                    // the edge along its normal on an axis. Vertex triangle trackers move it by a
                    // free point.
                    if (tracker.Name.StartsWith("PassCenterPoint"))
                    {
                        this.MoveLineCenterEvent(index);
                    }
                    else
                    {
                        this.MoveLineEdgeEvent(index);
                    }
                    break;
                //角の変形
                case ZoneEditPanel.ZoneEditType.ModifyEdge:
                    this.ModifyEdgeEvent(index);
                    break;
                //辺の分割
                case ZoneEditPanel.ZoneEditType.DivideLine:
                    this.DivideLineEvent();
                    break;
                //頂点の追加
                case ZoneEditPanel.ZoneEditType.AddPoint:
                    this.entity.CorrectIndex(index + 1);
                    // Starts a new add session: the counter used by OnSelectChangedPoint is reset
                    // and the picker is based at the clicked edge's midpoint.
                    this.addPointCount = 0;
                    this.ClearTracker();
                    this.SelectItem = this.selectPointAdd;
                    this.selectPointAdd.Clear();
                    this.selectPointAdd.SetBasePoint(tracker.Point);
                    this.SetOperationMessage();
                    break;
                //頂点の削除
                case ZoneEditPanel.ZoneEditType.DeletePoint:
                    // A zone keeps at least three vertices, so deletion is refused at three or
                    // fewer. After a deletion, moveIndex becomes the previous index, passed
                    // through CorrectIndex.
                    if (this.entity.Vertex.Count > 3)
                    {
                        this.entity.DeletePoint(this.moveIndex);
                        this.moveIndex = this.entity.CorrectIndex(this.moveIndex - 1);
                        if (this.CheckEditZone(this.panel.EditType))
                        {
                            this.FlushUpdateEntities();
                            this.RedrawRefZoneEntity();
                        }
                    }
                    else
                    {
                        //スペースの頂点数を３点より少なくすることはできません
                        Message.Error("スペースの頂点数を３点より少なくすることはできません。");
                    }
                    // Trackers are rebuilt whether the vertex was deleted or refused, so they
                    // match the current vertex list.
                    CreateTrackers();
                    break;
                //頂点の移動
                case ZoneEditPanel.ZoneEditType.MovePoint:
                    this.ClearTracker();
                    this.SelectItem = this.selectPoint;
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint(tracker.Point);
                    this.SetOperationMessage();
                    break;
                //角、円弧の切り替え
                case ZoneEditPanel.ZoneEditType.Curve:
                    // CurveEvent toggles between sharp corner and arc at this vertex, or starts a
                    // radius change when an arc handle was clicked.
                    this.CurveEvent(index, tracker.Point);
                    break;
                //分割
                case ZoneEditPanel.ZoneEditType.Divide:
                    // Records the vertex first; DivideEvent then either waits for a second vertex
                    // or splits using both.
                    this.divideIndex.Add(index);
                    this.DivideEvent(tracker);
                    break;
            }
        }

        /// <summary>
        /// スペースの編集処理のタイプが変更されたとき
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        public void PanelChangedEvent(object sender, EventArgs e)
        {
            // Switching modes in the middle of a pick abandons it: the picker is cleared, the
            // preview is dropped and the split rubbers are hidden.
            if (this.SelectItem == this.selectPoint || this.SelectItem == this.selectPointAdd || this.SelectItem == this.selectVectorOnAxis)
            {
                this.SelectItem = null;
                this.CancelUpdateEntities();
                this.CreateTrackers();
                this.ClearDivideLineRubber();
                this.ClearCrossRubber();
            }
            // 分割を選んでいるか分割辺の仮想線分の選択がされていたら解除
            if (this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide || this.divideIndex.Count > 0)
            {
                this.SelectItem = null;
                this.CancelUpdateEntities();
                this.CreateTrackers();
                RubberOfLine line = this.rubberLineItem;
                if (line != null)
                {
                    line.Visible = false;
                    this.rubberLineItem.Clear();
                    this.SetRedrawRubber();
                }
                // 分割点のクリア。
                this.divideIndex.Clear();
            }

            // Only the option panel for the new mode is kept. The other panel is removed and set
            // to null, which the null checks in OnStart and OnShownContextForm rely on.
            switch (this.panel.EditType)
            {
                case ZoneEditPanel.ZoneEditType.MoveLine:
                    if (this.moveLinePanel == null)
                    {
                        this.moveLinePanel = new ZoneMoveLinePanel();
                        this.AddPanel(this.moveLinePanel, 10);
                    }
                    // 角の変形のパネルが生成されていたら削除する
                    if (this.modifyEdgePanel != null)
                    {
                        this.RemovePanel(this.modifyEdgePanel);
                        this.modifyEdgePanel = null;
                    }
                    break;
                case ZoneEditPanel.ZoneEditType.ModifyEdge:
                    if (this.modifyEdgePanel == null)
                    {
                        this.modifyEdgePanel = new ZoneModifyEdgePanel();
                        this.modifyEdgePanel.KeepAngleCheckedEvent += new EventHandler(this.KeepAngleChecked);
                        this.modifyEdgePanel.ModifyEditType += new EventHandler(this.ModifyTypeChanged);
                        this.AddPanel(this.modifyEdgePanel, 10);
                    }
                    // 辺の移動のパネルが生成されていたら削除する
                    if (this.moveLinePanel != null)
                    {
                        this.RemovePanel(this.moveLinePanel);
                        this.moveLinePanel = null;
                    }
                    break;
                default:
                    // 辺の移動のパネルが生成されていたら削除する
                    if (this.moveLinePanel != null)
                    {
                        this.RemovePanel(this.moveLinePanel);
                        this.moveLinePanel = null;
                    }
                    // 角の変形のパネルが生成されていたら削除する
                    if (this.modifyEdgePanel != null)
                    {
                        this.RemovePanel(this.modifyEdgePanel);
                        this.modifyEdgePanel = null;
                    }
                    break;
            }
            // Combi mode makes an empty entity picker active, so the next zone clicked is offered
            // for joining.
            if (this.panel.EditType == ZoneEditPanel.ZoneEditType.Combi)
            {
                this.editselectEntity.Clear();
                this.SelectItem = this.editselectEntity;
            }
            this.CreateTrackers();
        }

        /// <summary>
        /// スペース編集パネルで移動方法、変更方法が変更された時の処理
        /// </summary>
        /// <param name="sender">移動方法、変更方法のパネル</param>
        /// <param name="e">イベント引数</param>
        public void KeepAngleChecked(object sender, EventArgs e)
        {
            // Replays the current preview so it reflects the changed option at once.
            this.RepeatTemp();
        }

        /// <summary>
        /// スペース編集パネルで変更方法が変更された時の処理
        /// </summary>
        /// <param name="sender">移動方法、変更方法のパネル</param>
        /// <param name="e">イベント引数</param>
        public void ModifyTypeChanged(object sender, EventArgs e)
        {
            // The sender may be the context-menu copy of the panel. Its edit type is copied into
            // the live panel because the preview and the apply steps read only
            // modifyEdgePanel.EditType.
            ZoneModifyEdgePanel panel = sender as ZoneModifyEdgePanel;
            if (panel != null)
            {
                if (this.modifyEdgePanel.EditType != panel.EditType)
                {
                    this.modifyEdgePanel.EditType = panel.EditType;
                }
                this.RepeatTemp();
            }
        }
        /// <summary>
        /// スペースの編集タイプにあわせたトラッカーを生成する
        /// </summary>
        private void CreateTrackers()
        {
            // Builds a new tracker set for the current panel mode. Each tracker's Clicked handler
            // is TrackerClickedEvent, which reads the vertex index back from the tracker name.
            Trackers trackers = new Trackers();
            switch (this.panel.EditType)
            {
                // 辺の移動
                case ZoneEditPanel.ZoneEditType.MoveLine:
                    // One square handle per edge, at the edge midpoint. Example: an edge from
                    // (0,0) to (10,0) gets a handle at (5,0).
                    for (int i = 0; i < this.entity.VertexCount; i++)
                    {
                        // 移動の始点と終点のINDEXを求める。
                        int baseIndex = this.entity.CorrectIndex(i + 1);

                        // 辺の正方移動ハンドル
                        TrackerOnLine onLine = new TrackerOnLine();
                        onLine.StartPoint = this.entity.Vertex[i];
                        onLine.EndPoint = this.entity.Vertex[baseIndex];
                        onLine.LayoutID = this.selectEntities[0].Layout.LayoutID;
                        onLine.Name = PrmName.get_PassCenterPoints(i);
                        onLine.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
                        onLine.ToolTipText = "辺を移動します。";
                        onLine.ClientColorNo = SystemColorNo.RefrectLine;
                        onLine.Type = TrackerType.Square;				// 正方
                        onLine.Viewport = this.selectEntities[0].Viewport;
                        Point point = (Point)((this.entity.Vertex[i] + this.entity.Vertex[baseIndex]) * 0.5);
                        onLine.Point = point;
                        trackers.Add(onLine);
                    }
                    // 外角が0度もしくは180度のときはトラッカーを出さない。
                    for (int i = 0; i < this.entity.VertexCount; i++)
                    {
                        Tracker tracker = new Tracker();
                        tracker.LayoutID = this.selectEntities[0].Layout.LayoutID;
                        tracker.Name = PrmName.get_PassPoints(i);
                        tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
                        tracker.ToolTipText = "辺を移動します。";
                        tracker.ClientColorNo = SystemColorNo.RefrectLine;
                        tracker.Viewport = selectEntities[0].Viewport;
                        tracker.Type = TrackerType.Triangle;
                        // Vertex triangles are left out where the vertex angle is near 0 or 180
                        // degrees, since such a vertex has no corner to grab.
                        if (!Calc.IsNearValue(this.entity.get_Angle(i), 0) && !Calc.IsNearValue(this.entity.get_Angle(i), 180))
                        {
                            Point point = (Point)this.entity.Vertex[i];
                            tracker.Point = point;
                            trackers.Add(tracker);
                        }
                    }


                    break;
                // 角の変形
                case ZoneEditPanel.ZoneEditType.ModifyEdge:
                    for (int i = 0; i < this.entity.VertexCount; i++)
                    {
                        // 曲がりが無ければトラッカーを表示
                        if (this.entity.get_MaxRadius(i) == 0.0)
                        {
                            Tracker tracker = new Tracker();
                            tracker.LayoutID = this.selectEntities[0].Layout.LayoutID;
                            tracker.Name = PrmName.get_PassPoints(i);
                            tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
                            tracker.ToolTipText = "角を変形します。";
                            tracker.ClientColorNo = SystemColorNo.RefrectZone;
                            tracker.Viewport = selectEntities[0].Viewport;
                            tracker.Type = TrackerType.Triangle;
                            if (!Calc.IsNearValue(this.entity.get_Angle(i), 0) && !Calc.IsNearValue(this.entity.get_Angle(i), 180))
                            {
                                Point point = (Point)this.entity.Vertex[i];
                                tracker.Point = point;
                                trackers.Add(tracker);
                            }
                        }
                    }
                    break;
                // 曲線の編集
                case ZoneEditPanel.ZoneEditType.Curve:
                    // 頂点のトラッカー
                    for (int i = 0; i < this.entity.VertexCount; i++)
                    {
                        // 円弧へ変更するトラッカー生成
                        Tracker tracker = new Tracker();
                        // Every vertex gets a toggle handle, whose tooltip offers to make it sharp
                        // when a radius is set and to make it an arc otherwise.
                        tracker.LayoutID = this.selectEntities[0].Layout.LayoutID;
                        tracker.Name = PrmName.get_PassPoints(i);
                        tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
                        if (this.entity.get_MaxRadius(i) != 0.0)
                        {
                            tracker.ToolTipText = "頂点を角にします。";
                        }
                        else
                        {
                            tracker.ToolTipText = "頂点を円弧にします。";
                        }
                        tracker.ClientColorNo = SystemColorNo.RefrectLine2;
                        tracker.Viewport = selectEntities[0].Viewport;
                        Point point = (Point)this.entity.Vertex[i];
                        tracker.Point = point;
                        trackers.Add(tracker);
                    }

                    // スペース編集曲がり半径用トラッカー
                    {
                        PointArray trackerPoints = new PointArray();
                        PointArray arcCenters = new PointArray();
                        // Extra radius handles go at trackerPoints[j] for each vertex that has an
                        // arc; trackerPoints is indexed by vertex.
                        if (this.entity.GetArcTrackerData(arcCenters, trackerPoints))
                        {
                            for (int j = 0; j < this.entity.VertexCount; j++)
                            {
                                if (this.entity.get_MaxRadius(j) != 0.0)
                                {
                                    Tracker tracker2 = new Tracker();
                                    tracker2.LayoutID = this.selectEntities[0].Layout.LayoutID;
                                    tracker2.Name = PrmName.get_PassPoints(j);
                                    tracker2.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
                                    tracker2.ToolTipText = "曲がりの半径を変更します。";
                                    tracker2.ClientColorNo = SystemColorNo.RefrectLine3;
                                    tracker2.Viewport = selectEntities[0].Viewport;
                                    tracker2.Point = trackerPoints[j];
                                    trackers.Add(tracker2);
                                }
                            }
                        }
                    }
                    break;
                default:
                    // 点を選択
                    for (int i = 0; i < this.entity.VertexCount; i++)
                    {

                        Tracker tracker;

                        // Edge-based modes use TrackerOnLine spanning the edge; vertex-based modes
                        // use a plain tracker.
                        if (this.panel.EditType == ZoneEditPanel.ZoneEditType.DivideLine || this.panel.EditType == ZoneEditPanel.ZoneEditType.AddPoint)
                        {
                            // ラインの作成
                            int baseIndex = this.entity.CorrectIndex(i + 1);
                            TrackerOnLine onLine = new TrackerOnLine();
                            onLine.StartPoint = this.entity.Vertex[i];
                            onLine.EndPoint = this.entity.Vertex[baseIndex];
                            tracker = onLine;
                        }
                        else
                        {
                            // その他
                            tracker = new Tracker();
                        }

                        if (this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide)
                        {
                            // In Divide mode the first picked vertex's tracker is hidden, so the
                            // same vertex cannot be picked twice.
                            if (this.divideIndex.Count > 0 && this.divideIndex[0] == i)
                            {
                                tracker.Visible = false;
                            }
                        }
                        tracker.LayoutID = this.selectEntities[0].Layout.LayoutID;
                        tracker.Name = PrmName.get_PassPoints(i);
                        tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
                        Point point = default(Point);

                        int baseIndex2 = this.entity.CorrectIndex(i + 1);
                        if (this.panel.EditType == ZoneEditPanel.ZoneEditType.DivideLine)
                        {
                            tracker.ToolTipText = "辺を分割します。";
                            tracker.ClientColorNo = SystemColorNo.RefrectZone;
                            // Edge modes place the handle at the edge midpoint; the vertex modes
                            // below place it on the vertex itself.
                            point = ((this.entity.Vertex[i] + this.entity.Vertex[baseIndex2]) * 0.5);
                        }
                        else if (this.panel.EditType == ZoneEditPanel.ZoneEditType.AddPoint)
                        {
                            tracker.ToolTipText = "頂点を追加します。";
                            tracker.ClientColorNo = SystemColorNo.RefrectLine;
                            point = ((this.entity.Vertex[i] + this.entity.Vertex[baseIndex2]) * 0.5);
                        }
                        else if (this.panel.EditType == ZoneEditPanel.ZoneEditType.DeletePoint)
                        {
                            tracker.ToolTipText = "頂点を削除します。";
                            tracker.ClientColorNo = SystemColorNo.RefrectBox;
                            point = this.entity.Vertex[i];
                        }
                        else if (this.panel.EditType == ZoneEditPanel.ZoneEditType.MovePoint)
                        {
                            tracker.ToolTipText = "頂点を移動します。";
                            tracker.ClientColorNo = SystemColorNo.RefrectZone;
                            point = this.entity.Vertex[i];
                        }
                        else if (this.panel.EditType == ZoneEditPanel.ZoneEditType.Divide)
                        {
                            tracker.ToolTipText = "頂点を分割します。";
                            tracker.ClientColorNo = SystemColorNo.RefrectZone;
                            point = this.entity.Vertex[i];
                        }

                        tracker.Viewport = selectEntities[0].Viewport;
                        tracker.Point = point;
                        trackers.Add(tracker);
                    }
                    break;
            }

            // Old trackers are always cleared; in Combi mode none are added because that mode
            // picks a whole zone.
            this.ClearTracker();
            if (this.panel.EditType != ZoneEditPanel.ZoneEditType.Combi)
            {
                this.AddTrackers(trackers);
            }
            this.Invalidate();
            this.SetOperationMessage();
        }
        #endregion
        //======================================================================

        /// <summary>
        /// スペースの編集方法に合わせたガイダンスメッセージを出力します。
        /// </summary>
        private void SetOperationMessage()
        {
            // With no picker active, the prompt tells the user which handle to click for the
            // panel's mode.
            if (this.SelectItem == null)
            {
                switch (panel.EditType)
                {
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                        base.OperationMessage = "移動する辺、頂点を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.DivideLine:
                        base.OperationMessage = "分割する辺を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.AddPoint:
                        base.OperationMessage = "頂点を追加する辺を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.DeletePoint:
                        base.OperationMessage = "削除する頂点を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.MovePoint:
                        base.OperationMessage = "移動する頂点を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.Curve:
                        base.OperationMessage = "円弧と角を切り替える頂点を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.ModifyEdge:
                        base.OperationMessage = "変形する頂点を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.DivideLineMove:
                        break;
                    case ZoneEditPanel.ZoneEditType.Divide:
                        base.OperationMessage = "分割する2点の頂点を指定します。";
                        break;
                    case ZoneEditPanel.ZoneEditType.Combi:
                        base.OperationMessage = "結合するスペースを選択します。";
                        break;
                }
            }
            else
            {
                // With a picker active, the prompt tells the user what to pick. The tracker path
                // takes the mode from trackerEditType because panel is null there.
                ZoneEditPanel.ZoneEditType editType;
                // トラッカーからはtrackerEditType パネルからはpanel.EditType
                if (this.isTrackerStart)
                {
                    editType = this.trackerEditType;
                }
                else
                {
                    editType = this.panel.EditType;
                }

                switch (editType)
                {
                    case ZoneEditPanel.ZoneEditType.MoveLine:
                        base.OperationMessage = "移動先を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.DivideLine:
                        base.OperationMessage = "分割する位置を指定して、右クリックの「確定(Enter)」を選択します。";
                        break;
                    case ZoneEditPanel.ZoneEditType.DivideLineMove:
                        // The split-and-move mode has two steps, so its prompt depends on whether
                        // the point picker or the axis picker is active.
                        if (this.SelectItem == selectPointAdd)
                        {
                            base.OperationMessage = "へこませる辺上の２点を指定します。";
                        }
                        else if (this.SelectItem == selectVectorOnAxis)
                        {
                            base.OperationMessage = "辺の移動先を指定します。";
                        }
                        break;
                    case ZoneEditPanel.ZoneEditType.ModifyEdge:
                        base.OperationMessage = "変形する頂点を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.AddPoint:
                        base.OperationMessage = "頂点の位置を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.MovePoint:
                        base.OperationMessage = "移動先を指定します";
                        break;
                    case ZoneEditPanel.ZoneEditType.Divide:
                        base.OperationMessage = "分割する2点の頂点を指定します。";
                        break;
                    case ZoneEditPanel.ZoneEditType.Combi:
                        base.OperationMessage = "結合するスペースを選択します。";
                        break;
                }
            }
        }

        /// <summary>
        /// コマンド開始された方法を判定する
        /// </summary>
        /// <returns>true:TRUE false:FALSE</returns>
        private bool CheckCmdStart(string[] cmd)
        {
            // More than three command elements means a tracker launch. Example: a four-element cmd
            // gives true, and OnInitialize then reads cmd[3].
            bool fromTracker = false;
            if (cmd.Length > 3)
            {
                fromTracker = true;
            }
            return fromTracker;
        }


        /// <summary>
        /// 線分分割のポイント指示で壁を選択した
        /// </summary>
        private void OnSelectChangedPointDivideLineMove()
        {
            // Runs the same synchronisation between the pick list and dividePoints as the
            // DivideLine case, but when exactly two split points exist it moves on to the axis
            // step.
            if (this.isTrackerStart)
            {
                if (this.SelectItem == this.selectPointAdd)
                {
                    if (this.selectPointAdd.Count == 0)
                    {
                        // An empty pick list resets both the picker and the split points, and
                        // hides both rubbers.
                        this.Invalidate();
                        this.selectPointAdd.Clear();
                        this.selectPointAdd.SetBasePoint();
                        this.dividePoints.Clear();
                        this.ClearDivideLineRubber();
                        this.ClearCrossRubber();
                        return;
                    }

                    if (this.selectPointAdd.Count >= 1)
                    {
                        // Fewer picks than split points means a pick was taken back, so the last
                        // split point is dropped.
                        if (this.dividePoints.Count > this.selectPointAdd.Count)
                        {
                            this.ClearDivideLineRubber();
                            int index = this.dividePoints.Count - 1;
                            this.dividePoints.RemoveAt(index);
                        }
                        else if (this.dividePoints.Count < this.selectPointAdd.Count)
                        {
                            // 色付ラバーの取得
                            Point project = default(Point);
                            int index = this.selectPointAdd.Count - 1;
                            // The newest pick is projected onto the edge; if the projection falls
                            // outside the edge, the pick is withdrawn.
                            if (this.CreateDivideLineRubber(this.selectPointAdd[index], ref project))

                            {
                                this.dividePoints.Add(project);
                            }
                            else
                            {
                                this.selectPointAdd.Back();
                            }
                        }
                        this.CreateCrossRubber(this.dividePoints);
                        if (this.dividePoints.Count == 2)
                        {
                            this.ClearDivideLineRubber();
                            // With two split points, the axis step starts along the edge normal;
                            // DivideLineMove later moves the segment between the two inserted
                            // vertices.
                            this.MoveLineCenterEvent(this.moveIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// トラッカーで辺をクリックし中心点を通る移動が行われたときの移動パネルの表示する移動位置選択仕様の変更
        /// </summary>
        /// <param name="index">インデックス</param>
        private void MoveLineCenterEvent(int index)
        {
            //中心点を通る移動
            this.isShowKeepAngle = true;
            // The edge runs from vertex index to the next vertex as given by CorrectIndex.
            int index2 = this.entity.CorrectIndex(index + 1);
            Point val = (Point)this.entity.Vertex[index];
            Point val3 = (Point)this.entity.Vertex[index2];
            Math.Line line = new Math.Line(val3, val);
            Point startPoint = line.Vector;
            // Rotating the edge direction by 90 degrees about Z gives the edge normal, which
            // becomes the move axis.
            startPoint.RotateZ(90.0);
            Point midVal = (Point)((val + val3) * 0.5);
            // The normal is flipped for clockwise vertex order, so the axis keeps the same side of
            // the zone whichever way the vertices run.
            if (this.entity.Vertex.IsClockwise())
            {
                startPoint = -startPoint;
            }
            // moveVector keeps the axis direction; MoveLineEntity and DivideLineMove read it when
            // the edge is moved by a distance.
            this.moveVector = startPoint;

            this.ClearTracker();
            this.SelectItem = this.selectVectorOnAxis;
            // The axis is anchored at the edge midpoint, in model drawing mode.
            this.selectVectorOnAxis.SetAxis(DrawingMode.Model, midVal, startPoint);
            this.SetOperationMessage();
        }

        /// <summary>
        /// トラッカーで辺をクリックし辺上を通る移動が行われたときの移動パネルの表示する移動位置選択仕様の変更
        /// </summary>
        /// <param name="index">インデックス</param>
        private void MoveLineEdgeEvent(int index)
        {
            //辺上を通る移動
            this.isShowKeepAngle = false;

            // Point-based edge move: the picker is based at the edge's start vertex, and
            // OnMovePoint measures the move from that same vertex.
            this.ClearTracker();
            this.SelectItem = this.selectPoint;
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint((Point)this.entity.Vertex[index]);
            this.SetOperationMessage();

        }

        /// <summary>
        /// トラッカーで辺をクリックし辺の分割が行われたときの分割位置選択の仕様の設定
        /// </summary>
        private void DivideLineEvent()
        {
            // The rubber line is created and registered once and then reused; the later methods
            // only change its ends and visibility.
            if (this.rubberLineItem == null)
            {
                this.rubberLineItem = new RubberOfLine();
                uint layoutid = this.selectEntities[0].Layout.LayoutID;
                this.rubberLineItem.LayoutID = layoutid;
                this.AddRubberItem(this.rubberLineItem);
            }
            if (this.rubberPointItem == null)
            {
                // The cross-mark rubber is likewise created once and rebuilt in place by
                // CreateCrossRubber.
                rubberPointItem = new RubberOfPrimitive();
                this.rubberPointItem.LayoutID = 0;
                this.AddRubberItem(this.rubberPointItem);
            }
            this.rubberLineItem.Visible = true;
            this.rubberPointItem.Visible = true;
            // Each split session starts with a new, empty list of split points.
            this.dividePoints = new PointArray();
            this.ClearTracker();
            this.SelectItem = this.selectPointAdd;
            this.selectPointAdd.Clear();
            this.SetOperationMessage();
        }

        /// <summary>
        /// トラッカーをクリックし角と角円弧を切り替える処理
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="point">トラッカーの座標</param>
        private void CurveEvent(int index, Point point)
        {
            //曲がりの計算できなくなる場合は元の形状を還元する
            PointArray trackerPoints = new PointArray();
            PointArray arcCenters = new PointArray();
            // GetArcTrackerData fills both arrays; whether it succeeded decides whether an arc
            // handle can be matched.
            bool hasArcData = this.entity.GetArcTrackerData(trackerPoints, arcCenters);
            if (this.entity.get_MaxRadius(index) != 0.0)
            {
                if (hasArcData)
                {
                    // トラッカーの中心点と移動点が同じトラッカーの場合のみ曲がりを調整できるようにする
                    for (int i = 0; i < arcCenters.Count; i++)
                    {
                        // Clicking the handle that matches an arc center starts a radius change.
                        // Clicking any other point on an arc vertex turns it back into a sharp
                        // corner.
                        Point point2 = arcCenters[i];
                        if (point2.IsNear(point))
                        {
                            this.BendRadiusEvent(index, trackerPoints, arcCenters);
                            return;
                        }
                    }
                }
                // 円弧から角に変更
                this.entity.set_MaxRadius(index, 0.0);
                // The changed shape is checked for crossing edges, reversal and opening problems
                // in that order. The first failure cancels the change and shows its message;
                // otherwise the change is committed.
                if (this.entity.IsCrossArea())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの辺の一部が他の辺と交差するため、移動させることはできません。");
                }
                else if (this.entity.IsZoneReverse())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの一部が反転するため、移動させることはできません。");
                }
                else if (this.entity.IsOpeningEditError())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースを分割することはできません。");
                }
                else
                {
                    this.FlushUpdateEntities();
                    this.RedrawRefZoneEntity();
                }
                this.CreateTrackers();
                return;
            }
            else
            {
                // 角から円弧に変更
                int index3 = this.entity.CorrectIndex(index - 1);
                int index4 = this.entity.CorrectIndex(index + 1);
                Point2D vector = this.entity.Vertex[index4] - this.entity.Vertex[index];
                Point2D vector2 = this.entity.Vertex[index3] - this.entity.Vertex[index];
                // a is half of the shorter edge next to the vertex, and half the angle between the
                // edges sets the radius as tan(half angle) times a. Example: edges of 10 and 6
                // give a = 3. If the corner measures 90 degrees and ReviseHalf180 leaves 45
                // unchanged, tan 45 = 1 gives a radius of 3.
                double a = System.Math.Min(this.entity.Vertex[index3].Distance(this.entity.Vertex[index]), this.entity.Vertex[index4].Distance(this.entity.Vertex[index])) * 0.5;
                double angle = vector2.Angle(vector) * 0.5;
                double radius = System.Math.Tan(Angle.ToRadian(Angle.ReviseHalf180(angle))) * a;
                this.entity.set_MaxRadius(index, radius);
                // Openings that the new arc leaves outside the zone are removed before the checks.
                this.entity.RemoveOutsideOpenings();
                if (this.entity.IsCrossArea())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの辺の一部が他の辺と交差するため、移動させることはできません。");
                }
                else if (this.entity.IsZoneReverse())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの一部が反転するため、移動させることはできません。");
                }
                else if (this.entity.IsOpeningEditError())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースを分割することはできません。");
                }
                else
                {
                    this.FlushUpdateEntities();
                    this.RedrawRefZoneEntity();
                }
                this.CreateTrackers();
            }
        }

        /// <summary>
        /// トラッカーで角をクリックし角の変形が行われたときの変更方法パネルを出現させる処理
        /// </summary>
        /// <param name="index">インデックス</param>
        private void ModifyEdgeEvent(int index)
        {
            //スペースの角の変形で変形方法の表示
            this.isShowKeepEdge = true;

            // Corner reshaping uses a point pick based at the chosen vertex; the reshape itself
            // comes from OnMovePoint and OnSelectChangedPoint.
            this.ClearTracker();
            this.SelectItem = this.selectPoint;
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint((Point)this.entity.Vertex[index]);
            this.SetOperationMessage();
        }

        /// <summary>
        /// トラッカーをクリックしスペースの分割が行われたときの処理
        /// </summary>
        /// <param name="tracker">クリックした辺</param>
        private void DivideEvent(Tracker tracker)
        {
            // A split needs more than three vertices; otherwise the pick is discarded and the
            // error is shown.
            if (this.entity.VertexCount <= 3)
            {
                //スペースの頂点数を３点より少なくすることはできません
                Message.Error("スペースの頂点数を３点より少なくすることはできません。");
                this.CancelUpdateEntities();
                this.divideIndex.Clear();
                return;
            }
            else
            {
                RubberOfLine line;
                // With two vertices picked, the split runs only when they are not neighbours.
                if (this.divideIndex.Count > 1)
                {
                    // 選んだ分割辺の前後が選択した辺の辺の前または後ろがでないかどうか
                    int nextVertex = 0;
                    // nextVertex is the vertex after the second pick and previousVertex the one before it, both
                    // wrapping around. Example: with 6 vertices and a second pick of 5, nextVertex = 0
                    // and previousVertex = 4.
                    if (this.divideIndex[1] == (this.entity.VertexCount - 1))
                    {
                        nextVertex = 0;
                    }
                    else
                    {
                        nextVertex = this.divideIndex[1] + 1;
                    }
                    int previousVertex = 0;
                    if (this.divideIndex[1] == 0)
                    {
                        previousVertex = this.entity.VertexCount - 1;
                    }
                    else
                    {
                        previousVertex = this.divideIndex[1] - 1;
                    }

                    // Neighbouring vertices are rejected because a split between them cuts off
                    // nothing. Example: with 6 vertices and a first pick of 2, a second pick of 3
                    // has 2 as its previous vertex and is refused. A second pick of 5 has
                    // neighbours 0 and 4, so it is accepted.
                    if ((nextVertex != this.divideIndex[0]) && ((previousVertex) != this.divideIndex[0]))
                    {
                        // 隣接していなければ分割する
                        if (this.SpaceDivide())
                        {
                            this.FlushUpdateEntities();
                            this.RedrawRefZoneEntity();
                        }
                    }
                    else
                    {
                        // 1つ前に戻る
                        Message.Error("1点目と隣接する点で分割することはできません。");
                        this.divideIndex.Clear();
                        this.CancelUpdateEntities();
                    }

                    // ラインの削除
                    this.rubberLineItem.Clear();
                    this.SetRedrawRubber();
                    // 分割辺開始頂点情報クリア
                    this.divideIndex.Clear();
                }
                else
                {
                    // 1点目の選択
                    if (this.rubberLineItem == null)
                    {
                        line = new RubberOfLine();
                        this.rubberLineItem = line;
                        this.AddRubberItem(line);
                    }
                    this.rubberLineItem.Visible = true;
                    // 線分分割ラバー(1回目は位置指定がマウス移動になるので初期位置を設定しておく)
                    if (tracker.Viewport != null)
                    {
                        // First pick: the rubber line starts at the picked vertex's upper pass
                        // point, converted to paper through the tracker's viewport when there is
                        // one. OnMouseMove then drives its end.
                        Point midPoint = this.entity.get_PassPointOfUpper(divideIndex[0]);
                        Point sPoint = tracker.Viewport.PointToPaper(midPoint);
                        this.rubberLineItem.S = sPoint;
                    }
                    else
                    {
                        Point point = this.entity.get_PassPointOfUpper(divideIndex[0]);
                        this.rubberLineItem.S = point;
                    }
                    this.rubberLineItem.LayoutID = tracker.LayoutID;
                }
                // Rebuilding the trackers hides the first picked vertex.
                this.CreateTrackers();

            }
        }

        

        /// <summary>
        /// スペースの分割を行います。
        /// </summary>
        /// <returns>true:TRUE false:FALSE</returns>
        private bool SpaceDivide()
        {
            // 元のスペースの測定図形を取得する。
            MeasureLinkItems measureLinkItems = this.entity.GetMeasureLinkItems();

            // 分割したスペースをを作成する。
            Zone zone = (Zone)base.CreateEntity(this.entity);

            // Sorting makes startP the lower index and endP the higher one, which the keep and
            // delete rules below rely on.
            this.divideIndex.Sort();
            int startP = this.divideIndex[0];
            int endP = this.divideIndex[1];
            // The two split vertices become sharp corners on the edited zone, and likewise on the
            // new zone below.
            this.entity.set_MaxRadius(startP, 0.0);
            this.entity.set_MaxRadius(endP, 0.0);

            // 分割点を後ろから順に並べる
            List<int> list = new List<int>();
            // The edited zone keeps vertices startP through endP. The others are deleted from the
            // highest index down, so each deletion leaves the lower indexes in place. Example:
            // with 6 vertices and picks 1 and 4, it deletes 5 and then 0 and keeps 1, 2, 3, 4.
            for (int i = 0; i < this.entity.VertexCount; i++)
            {
                if ((i < startP) || (i > endP))
                {
                    list.Add(i);
                }
            }
            list.Sort();
            list.Reverse();
            // 後ろから削除する。
            for (int j = 0; j < list.Count; j++)
            {
                this.entity.DeletePoint(list[j]);
            }

            this.entity.RemoveContinueNearPoint();
            this.entity.RemoveOutsideOpenings();

            zone.set_MaxRadius(startP, 0.0);
            zone.set_MaxRadius(endP, 0.0);
            // The new zone, created from the edited one and treated here with the same vertex
            // indexes, keeps the opposite part: it deletes only the indexes strictly between
            // startP and endP. Example: with picks 1 and 4 it deletes 3 and then 2, keeping 0, 1,
            // 4, 5.
            List<int> innerIndices = new List<int>();
            for (int k = 0; k < zone.VertexCount; k++)
            {
                if (k > startP && k < endP)
                {
                    innerIndices.Add(k);
                }
            }
            innerIndices.Sort();
            innerIndices.Reverse();
            // 後ろから削除する。
            for (int l = 0; l < innerIndices.Count; l++)
            {
                zone.DeletePoint(innerIndices[l]);
            }
            zone.RemoveContinueNearPoint();
            zone.RemoveOutsideOpenings();
            // 分割したパラメータ情報をクリアーする
            this.divideIndex.Clear();

            // 1つ目のスペースの測定図形を更新する
            MeasureLinkItems items = this.entity.UpdateMeasureLinkItems(measureLinkItems);

            // 2つ目のスペースに引き継ぐ
            zone.UpdateMeasureLinkItems(items);

            // 分割後の頂点が3点以上ある場合
            if (this.entity.VertexCount >= 3 && zone.VertexCount >= 3)
            {
                // 辺と辺が交わらない場合
                if (!this.entity.IsCrossArea() && !zone.IsCrossArea())
                {
                    // 後ろから削除してスペースが反転しない場合
                    if (!this.entity.IsZoneReverse() && !zone.IsZoneReverse())
                    {
                        // 元のスペースの回り方が同じでない場合
                        if (this.entity.Vertex.IsClockwise() != zone.Vertex.IsClockwise())
                        {
                            // スペースの外側で分割すると全く別の時計回りなので
                            this.CancelUpdateEntities();
                            // When the two parts end up with opposite vertex order, the split is
                            // rejected with its own error.
                            Message.Error("スペースの外側を分割することはできません。");
                            return false;
                        }
                        else
                        {
                            // CG表面を表示した時に同じように見えるように曲がりが残っている場合はを再計算
                            zone.ResetCGPointOfView();
                            // Both parts are valid; the new zone's CG view data is recomputed and
                            // the caller commits the split.
                            return true;
                        }
                    }
                    else
                    {
                        this.CancelUpdateEntities();
                        Message.Error("スペースの一部が反転するため、分割することはできません。");
                        return false;
                    }
                }
                else
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの辺の一部が他の辺と交差するため、分割することはできません。");
                    return false;
                }
            }
            else
            {
                // 分割後の頂点が2点以下になる場合
                this.CancelUpdateEntities();
                Message.Error("スペースの頂点数を３点より少なくすることはできません。");
            }

            return false;
        }

        /// <summary>
        /// スペースの結合を行います。
        /// </summary>
        /// <returns>true:TRUE false:FALSE</returns>
        private bool SpaceCombi()
        {
            // The zone to join comes from the Combi picker; if the pick is not a Zone, nothing is
            // joined.
            Zone entity = this.editselectEntity[0].Entity as Zone;
            if (entity == null)
            {
                return false;
            }
            double form1Bottom = this.entity.BasePointOfLower.Z;
            double form1Top = this.entity.BasePointOfUpper.Z;
            double form2Bottom = entity.BasePointOfLower.Z;
            double form2Top = entity.BasePointOfUpper.Z;

            bool sameHeights;
            // The bottom and top heights of the two zones are compared after Calc.Round with 0
            // digits; any difference asks the user first.
            sameHeights = Calc.Round(form1Bottom, 0) == Calc.Round(form2Bottom, 0) && Calc.Round(form1Top, 0) == Calc.Round(form2Top, 0);

            if (!sameHeights)
            {
                string caption = "確認";

                // The question shows both zones' height ranges, and answering No cancels the join
                // before anything changes.
                if (MessageBox.ShowQuestionYesNo(string.Format("高さが異なるスペースを結合してもよろしいですか？\r\n{0}~{1}\r\n{2}~{3}", this.entity.FloorBottomHeightString, this.entity.FloorTopHeightString, entity.FloorBottomHeightString, entity.FloorTopHeightString), caption) == System.Windows.Forms.DialogResult.No)
                {
                    return false;
                }
            }
            // スペースの結合
            base.CombinationEntity(this.entity, entity, true);

            // 開口を引き継ぐ(干渉の計算はここでする)
            this.entity.ImportOpenings(entity);

            // After combining and importing openings, the joined zone must have at least three
            // vertices, no crossing edges and no reversal; any failure cancels the join.
            if (this.entity.VertexCount < 3)
            {
                this.CancelUpdateEntities();
                Message.Error("スペースの頂点数を３点より少なくすることはできません。");
                return false;
            }
            if (this.entity.IsCrossArea())
            {
                this.CancelUpdateEntities();
                Message.Error("スペースの辺の一部が他の辺と交差するため、結合することはできません。");
                return false;
            }
            if (this.entity.IsZoneReverse())
            {
                this.CancelUpdateEntities();
                Message.Error("スペースの一部が反転するため、結合することはできません。");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 辺分割の仮想線分ラバー作成処理
        /// </summary>
        /// <param name="selectedItem">マウスが移動しているとき座標</param>
        /// <param name="point">辺上の下ろした垂直点</param>
        /// <returns>true:TRUE false:FALSE</returns>
        private bool CreateDivideLineRubber(SelectedPoint selectedItem, ref Point point)
        {
            Point perpendicular;
            Point originPoint = selectedItem.Point;
            // トラッカーの分割線の始点終点情報
            int nextIndex = this.entity.CorrectIndex(this.moveIndex + 1);
            int index = this.moveIndex;
            Point point3 = (Point)this.entity.Vertex[index];
             Point point4 = (Point)this.entity.Vertex[nextIndex];
             // The cursor is projected onto the line through the edge. The projection counts as a
             // split position only when IsOnLine places it within the edge's bounds.
             perpendicular = Math.Line.Project(point3, point4, originPoint);
             if (Math.Line.IsOnLine(point3, point4, perpendicular))
             {
                 // DrawMode座標に変換したラバー
                 if (this.selectEntities[0].Viewport != null)
                 {
                     // With a viewport, both ends of the rubber line are converted to paper
                     // coordinates; without one, the points are used as they are.
                     Point point5 = this.selectEntities[0].Viewport.PointToPaper(originPoint);
                     this.rubberLineItem.S = point5;
                     Point point6 = this.selectEntities[0].Viewport.PointToPaper(perpendicular);
                     this.rubberLineItem.E = point6;
                 }
                 else
                 {
                     // 直投影
                     this.rubberLineItem.S = originPoint;
                     this.rubberLineItem.E = perpendicular;
                 }
                 this.rubberLineItem.Visible = true;
                 // point receives the projection whether it succeeds or not; callers use it only
                 // when true is returned.
                 point = perpendicular;

                 return true;
             }
             this.rubberLineItem.Visible = false;
             point = perpendicular;

            return false;
        }

        /// <summary>
        /// 辺分割の仮想線分ラバー消去処理
        /// </summary>
        private void ClearDivideLineRubber()
        {
            // The rubber is created only when splitting starts, so the null check lets this be
            // called from any mode.
            RubberOfLine line = this.rubberLineItem;
            if (line != null)
            {
                line.Visible = false;
                this.SetRedrawRubber();
            }
        }

        /// <summary>
        /// 辺分割の辺上の座標のラバー作成処理
        /// </summary>
        /// <param name="points">ラバー使用する座標リスト</param>
        /// <param name="IsOnMove">移動中の点を表示するかどうか</param>
        /// <param name="project">移動中の点</param>
        private void CreateCrossRubber(PointArray points, bool IsOnMove, Point project)
        {
            // The cross marks are rebuilt from scratch on each call: one per placed point, plus
            // the live cursor projection when IsOnMove is set.
            this.rubberPointItem.Clear();
            for (int i = 0; i < points.Count; i++)
            {

                Primitives.Point item = new Primitives.Point();
                item.PenColor = 1003;
                item.PenPattern = 1;
                item.PenWidth = 1;
                Point point = points[i];
                item.Location = point;
                item.Type = PointMark.Type.Cross;
                this.rubberPointItem.Add(item);

            }
            if (IsOnMove)
            {
                Primitives.Point item2 = new Primitives.Point();
                item2.PenColor = 1003;
                item2.PenPattern = 1;
                item2.PenWidth = 1;
                item2.Location = project;
                item2.Type = PointMark.Type.Cross;
                this.rubberPointItem.Add(item2);
            }

            // The rubber is shown only when it holds at least one cross.
            this.rubberPointItem.Visible = (this.rubberPointItem.Count >= 1 ? true : false);
            this.SetRedrawRubber();
        }


        /// <summary>
        /// スペース分割の辺上の座標のラバー作成処理
        /// </summary>
        /// <param name="points">ラバー使用する座標リスト</param>
        private void CreateCrossRubber(PointArray points)
        {
            // The shorter overload draws only the placed points; the empty point is passed but not
            // drawn because IsOnMove is false.
            Point project = Point.Empty;
            CreateCrossRubber(points, false, project);
        }

        /// <summary>
        /// 辺分割の辺上の座標のラバー消去処理
        /// </summary>
        private void ClearCrossRubber()
        {
            // Like the line rubber, the cross rubber may not exist yet, hence the null check
            // before hiding and emptying it.
            RubberOfPrimitive point = this.rubberPointItem;
            if (point != null)
            {
                point.Visible = false;
                this.rubberPointItem.Clear();
                this.SetRedrawRubber();
            }
        }
        /// <summary>
        /// 辺分割値指示決定時の辺分割処理
        /// </summary>
        /// <returns>true:TRUE false:FALSE</returns>
        private bool DivideLine()
        {
            // 最後の点と現在選択されている点が近かったら削除します。
            this.dividePoints.RemoveNearPoint(true);
            {
                //分割する辺の向きを統一
                int edgeEndIndex = this.entity.CorrectIndex(moveIndex + 1);
                int baseindex = this.moveIndex;
                Point2D vector = this.entity.Vertex[edgeEndIndex] - this.entity.Vertex[baseindex];
                Point2D vector2 = vector.UnitVector();
                Point point = vector2;
                this.entity.Vertex.IsClockwise();

                //辺の分割になる点を移動方向のベクトルに対して昇順に並び替え。
                this.dividePoints.Sort(point);
            }

            // Inserts the sorted split points after moveIndex, in the same way as the Enter
            // handler, but does not flush, so the caller can move them and decide whether to
            // commit.
            if (this.dividePoints.Count > 0)
            {
                int insertIndex = this.moveIndex;
                // 分割線上に垂直に座標を追加し分割する
                for (int i = 0; i < this.dividePoints.Count; i++)
                {
                    insertIndex++;
                    Point point2 = this.dividePoints[i];
                    this.entity.InsertPoint(insertIndex, point2, 0.0);
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// 線分分割の辺の移動
        /// </summary>
        /// <param name="tempItem">トラッカーの移動情報</param>
        /// <returns>true:TRUE false:FALSE</returns>
        private bool DivideLineMove(SelectedVectorOnAxis tempItem)
        {
            // Without any split points there is nothing to move, and false tells
            // OnSelectVectorOnAxis to commit nothing.
            if (!DivideLine())
            {
                return false;
            }

            {
                // The edge that starts at the first inserted vertex is moved along moveVector by
                // the axis value, without keeping angles. Example: with moveIndex 2 and two points
                // inserted at 3 and 4, the segment from 3 to 4 is pushed in or out.
                int startIndex = this.moveIndex + 1;
                this.entity.MoveLineEntity(ref startIndex, this.moveVector, tempItem.Value, false);
            }
            return true;
        }
        /// <summary>
        /// 角を円弧へ変換する処理
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="arcCenters">円弧の中心点</param>
        /// <param name="trackerPoints">トラッカーの座標</param>
        private void BendRadiusEvent(int index, PointArray arcCenters, PointArray trackerPoints)
        {
            // 交点から円弧の中心点へのベクトル
            Point startPoint = arcCenters[index];
            // The axis runs from the arc center toward its handle point, as a unit vector,
            // anchored at the handle.
            Point p = trackerPoints[index];
            Point val = (Point)(p - startPoint);
            Point point = val.UnitVector();
            this.moveVector = point;
            // A tracker launch shows no trackers, so only the panel path needs to clear them.
            if (!this.isTrackerStart)
            {
                this.ClearTracker();
            }
            this.SelectItem = this.selectVectorOnAxis;
            this.selectVectorOnAxis.SetAxis(DrawingMode.Model, p, point);
            this.SetOperationMessage();
        }

        /// <summary>
        /// 辺の近い点を削除する
        /// </summary>
        /// <returns>TRUE FALSE</returns>
        private bool RemoveNearZonePoints()
        {
            // After an edge moved along its normal, vertices the edge landed on are merged.
            // Whenever a deletion happens at an index below moveIndex, moveIndex is lowered by one
            // so it still names the moved edge.
            int endIndex = this.entity.CorrectIndex(this.moveIndex + 1);
            int index2 = this.entity.CorrectIndex(endIndex + 1);

            {
                Point val = (Point)this.entity.Vertex[index2];
                Point point = (Point)this.entity.Vertex[endIndex];
                // The vertex after the edge's end is deleted if it now sits on that end.
                if (point.IsNear(val))
                {
                    if (this.entity.DeletePoint(index2))
                    {
                        int oldMoveIndex = this.moveIndex;
                        if (oldMoveIndex > index2)
                        {
                            this.moveIndex = oldMoveIndex - 1;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            int index = this.entity.CorrectIndex(this.moveIndex - 1);
            Point point2 = (Point)this.entity.Vertex[index];
            Point point4 = (Point)this.entity.Vertex[this.moveIndex];
            // The vertex before the edge's start is deleted if it now sits on that start.
            if (point4.IsNear(point2))
            {
                if (this.entity.DeletePoint(index))
                {
                    int oldMoveIndex = this.moveIndex;
                    if (oldMoveIndex > index)
                    {
                        this.moveIndex = oldMoveIndex - 1;
                    }
                }
                else
                {
                    return false;
                }
            }
            {
                int movedEndIndex = this.entity.CorrectIndex(this.moveIndex + 1);
                int index3 = this.entity.CorrectIndex(movedEndIndex + 1);
                int beforeStartIndex = this.entity.CorrectIndex(this.moveIndex - 1);
                // 移動する辺の向き
                Point2D vector = this.entity.Vertex[movedEndIndex] - this.entity.Vertex[this.moveIndex];
                Point2D vector2 = vector.UnitVector();
                Point point7 = vector2;
                // 次の辺の向き
                Point2D vector3 = this.entity.Vertex[index3] - this.entity.Vertex[movedEndIndex];
                Point2D vector4 = vector3.UnitVector();
                Point point3 = vector4;
                // 前の辺の向き
                Point2D vector5 = this.entity.Vertex[this.moveIndex] - this.entity.Vertex[beforeStartIndex];
                Point2D vector6 = vector5.UnitVector();
                Point point5 = vector6;

                // If the moved edge runs straight on into the next edge, its end vertex is
                // redundant and is deleted.
                if (point7.IsParallelXY(point3))
                {
                    if (this.entity.DeletePoint(movedEndIndex))
                    {
                        int oldMoveIndex = this.moveIndex;
                        if (oldMoveIndex > movedEndIndex)
                        {
                            this.moveIndex = oldMoveIndex - 1;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                // If the previous edge runs straight into the moved edge, the start vertex is
                // deleted and moveIndex steps back to the vertex before it.
                if (point7.IsParallelXY(point5))
                {
                    if (this.entity.DeletePoint(this.moveIndex))
                    {
                        this.moveIndex = this.entity.CorrectIndex(this.moveIndex - 1);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// スペースの辺の始点終点のインデックスが無いか確認し指定したインデックス位置から前後を一つ一つ辿ってインデックスの値の前後を確認し重複があれば削除する
        /// </summary>
        /// <returns>true:TRUE false:FALSE</returns>
        private bool RemoveNearZoneEdgePoints()
        {
            // After a point-based move, a reshape or a delete, up to four pairs of touching
            // vertices around the edited edge are merged: after the end, before the start, end
            // with start, and start with the previous vertex. Each deletion below moveIndex lowers
            // it by one.
            int endIndex = this.entity.CorrectIndex(this.moveIndex + 1);
            int index3 = this.entity.CorrectIndex(endIndex + 1);
            {
                Point val = (Point)this.entity.Vertex[index3];
                Point point = (Point)this.entity.Vertex[endIndex];
                if (point.IsNear(val))
                {
                    if (this.entity.DeletePoint(index3))
                    {
                        int oldMoveIndex = this.moveIndex;
                        if (oldMoveIndex > index3)
                        {
                            this.moveIndex = oldMoveIndex - 1;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            int index = this.entity.CorrectIndex(this.moveIndex - 1);
            int index2 = this.entity.CorrectIndex(index - 1);
            {
                Point val2 = (Point)this.entity.Vertex[index2];
                Point point2 = (Point)this.entity.Vertex[index];
                if (point2.IsNear(val2))
                {
                    if (this.entity.DeletePoint(index))
                    {
                        int oldMoveIndex = this.moveIndex;
                        if (oldMoveIndex > index)
                        {
                            this.moveIndex = oldMoveIndex - 1;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            int movedEndIndex = this.entity.CorrectIndex(this.moveIndex + 1);
            {
                Point val3 = (Point)this.entity.Vertex[movedEndIndex];
                Point point3 = (Point)this.entity.Vertex[this.moveIndex];
                if (point3.IsNear(val3))
                {
                    if (this.entity.DeletePoint(movedEndIndex))
                    {
                        int oldMoveIndex = this.moveIndex;
                        if (oldMoveIndex > movedEndIndex)
                        {
                            this.moveIndex = oldMoveIndex - 1;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            {
                int index4 = this.entity.CorrectIndex(this.moveIndex - 1);
                Point val4 = (Point)this.entity.Vertex[index4];
                Point point4 = (Point)this.entity.Vertex[this.moveIndex];
                if (point4.IsNear(val4))
                {
                    if (this.entity.DeletePoint(index4))
                    {
                        int oldMoveIndex = this.moveIndex;
                        if (oldMoveIndex > index4)
                        {
                            this.moveIndex = oldMoveIndex - 1;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// スペースの角が無いか探し無ければ指定したインデックス位置から前後を一つ一つ辿ってインデックスの位置を確認し重複があれば削除する
        /// </summary>
        /// <returns>true:TRUE false:FALSE</returns>
        private bool RemoveNearZoneCornerPoints()
        {
            // Vertex moves only: the last picked point is compared with the vertex before and the
            // vertex after moveIndex.
            int previousIndex = this.entity.CorrectIndex(this.moveIndex - 1);
            int index3 = this.entity.CorrectIndex(this.moveIndex + 1);
            Point val = (Point)this.entity.Vertex[previousIndex];
            Point val2 = (Point)this.entity.Vertex[index3];
            Point selected = this.selectPoint[this.selectPoint.Count - 1].Point;
            // 指定した点が前後の頂点に近くなければ何もしない
            if (!selected.IsNear(val) && !selected.IsNear(val2))
            {
                return true;
            }
            // Merging would leave fewer than three vertices, so false reports it and CheckEditZone
            // cancels the move.
            if (this.entity.VertexCount <= 3)
            {
                return false;
            }
            Point val4 = (Point)this.entity.Vertex[this.moveIndex];
            if (val4.IsNear(val))
            {
                if (!this.entity.DeletePoint(previousIndex))
                {
                    return false;
                }
                if (this.moveIndex > previousIndex)
                {
                    // The previous vertex is removed, so the moved vertex shifts down into its
                    // index. Example: with moveIndex 4 and previousIndex 3, deleting 3 leaves the
                    // moved vertex at 3.
                    this.moveIndex = previousIndex;
                }
                return true;
            }
            if (val4.IsNear(val2))
            {
                if (this.entity.DeletePoint(index3))
                {
                    if (this.moveIndex > index3)
                    {
                        this.moveIndex = index3;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 処理毎のスペースの座標の近接と交差と反転の処理
        /// </summary>
        /// <param name="trackerEditType">編集タイプ</param>
        /// <returns>true:TRUE false:False</returns>
        private bool CheckEditZone(ZoneEditPanel.ZoneEditType trackerEditType)
        {
            // Edge moves clean up by the rule that matches how they were made: along the normal on
            // an axis, or by a free point.
            if (trackerEditType == ZoneEditPanel.ZoneEditType.MoveLine)
            {
                if (this.SelectItem == this.selectVectorOnAxis)
                {
                    // 辺の近い点を削除する
                    if (!this.RemoveNearZonePoints())
                    {
                        this.CancelUpdateEntities();
                        Message.Error("スペースの頂点数を３点より少なくすることはできません。");
                        return false;
                    }
                }
                else
                {
                    // フェース上で移動したら逐次探索で近接している点を見つけ削除する。
                    if (!this.RemoveNearZoneEdgePoints())
                    {
                        this.CancelUpdateEntities();
                        Message.Error("スペースの頂点数を３点より少なくすることはできません。");
                        return false;
                    }
                }
            }
            else if (trackerEditType == ZoneEditPanel.ZoneEditType.MovePoint)
            {
                // 頂点の移動の時に近くに点があったら削除する。
                if (!this.RemoveNearZoneCornerPoints())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの頂点数を３点より少なくすることはできません。");
                    return false;
                }
            }
            else if (trackerEditType == ZoneEditPanel.ZoneEditType.ModifyEdge || trackerEditType == ZoneEditPanel.ZoneEditType.DeletePoint)
            {
                // 近くに点があったら削除する。
                if (!this.RemoveNearZoneEdgePoints())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの頂点数を３点より少なくすることはできません。");
                    return false;
                }
            }
            else if (trackerEditType == ZoneEditPanel.ZoneEditType.DivideLineMove)
            {
                // 辺の近い点を削除する
                if (!this.RemoveNearZonePoints())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの頂点数を３点より少なくすることはできません。");
                    return false;
                }
            }

            // 接点チェック
            if (trackerEditType == ZoneEditPanel.ZoneEditType.MoveLine || trackerEditType == ZoneEditPanel.ZoneEditType.MovePoint || trackerEditType == ZoneEditPanel.ZoneEditType.ModifyEdge || trackerEditType == ZoneEditPanel.ZoneEditType.DivideLineMove || trackerEditType == ZoneEditPanel.ZoneEditType.DeletePoint || trackerEditType == ZoneEditPanel.ZoneEditType.Curve || trackerEditType == ZoneEditPanel.ZoneEditType.AddPoint)
            {
                // 辺が交わらないかをチェック
                if (this.entity.IsCrossArea())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの辺の一部が他の辺と交差するため、移動させることはできません。");
                    return false;
                }
                // 図形が反転するかどうかを調べる。
                if (this.entity.IsZoneReverse())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースの一部が反転するため、移動させることはできません。");
                    return false;
                }
                // 図形の回り方が違う場合線分上の点が削除される可能性がるためチェック
                if (this.entity.IsOpeningEditError())
                {
                    this.CancelUpdateEntities();
                    Message.Error("スペースを分割することはできません。");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// スペースを編集中に参照するスペースを再描画する
        /// </summary>
        private void RedrawRefZoneEntity()
        {
            // The referencing zone views are redrawn only in zone or board-territory check mode.
            if (base.CheckModeSetting.IsZoneCheckMode() || base.CheckModeSetting.IsBoardTerritoryCheckMode())
            {
                base.SetUpdateDrawEntity();
                base.SetUpdateShadingEntity();
            }
        }
    }
}
