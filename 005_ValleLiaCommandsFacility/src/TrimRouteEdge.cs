/*
 * Trims the free end of pipe, duct and cable-rack runs in two steps. The user first picks runs and
 * presses Enter, then gives either a point or a reference line, depending on the panel's PointBase
 * checkbox. SetTrimEntities turns the picks into the entities list and a matching list of
 * paper-space pick points. When a node does not report which end it is, GetNearCount uses the pick
 * point to choose the front or back end. In point mode each mouse move rebuilds a preview through
 * TrimRouteEdgePointBase and a click commits it; in line mode one picked line drives
 * TrimRouteEdgeLineBase, which is committed at once. After a commit the command ends if it began
 * with a preselection, and otherwise returns to run picking.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    // ****************************************************************************************************
    // TrimRouteEdge
    // ****************************************************************************************************
    /// <summary>
    /// RouteEdgeトリミングコマンド
    /// </summary>
    public class TrimRouteEdge : Command
    {
        // ************************************************************
        // フィールドの定義
        // ************************************************************
        /// <summary>
        /// 端部となるoo配管・oo配管の選択機能
        /// </summary>
        private SelectEntity selectEntity = null;
        /// <summary>
        /// 端部となるoo配管・oo配管
        /// </summary>
        private DbEntities entities = null;
        /// <summary>
        /// 切り除く位置座標の選択機能
        /// </summary>
        private SelectPoint selectPoint = null;
        /// <summary>
        /// 切り除くラインの選択機能
        /// </summary>
        private SelectLine selectLine = null;
        /// <summary>
        /// 端部となるoo配管・oo配管の座標配列
        /// </summary>
        private PointArray selectPaperPointArr = null;
        /// <summary>
        /// コンテキストパネル
        /// </summary>
        private TrimRouteEdgePanel panel = null;

        // ************************************************************
        // コンストラクタ
        // ************************************************************
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TrimRouteEdge()
			: base()
        {
        }

        // ************************************************************
        // メソッド
        // ************************************************************
        /// <summary>
        /// チェックボックス状態の変更時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckChanged(object sender, EventArgs e)
        {
            // The toggle only acts once the runs are chosen. While SelectItem is still the run
            // picker, nothing is switched here, because OnEnter reads PointBase itself when it
            // advances.
            SelectEntity selectEntity = this.selectEntity;
            if (this.SelectItem != selectEntity)
            {
                // Discards any preview trim built in the old mode before the other picker is
                // activated.
                this.CancelUpdateEntities();
                if (panel.PointBase)
                {
                    this.SelectItem = this.selectPoint;
                    OperationMessage = "座標を指定します";
                }
                else
                {
                    // Both the point and line selections are emptied before the line picker
                    // becomes active, so the line step starts with no line chosen.
                    this.selectPoint.Clear();
                    this.selectLine.Clear();
                    this.SelectItem = this.selectLine;
                    OperationMessage = "基準とする直線を指定します";
                }

            }
        }

        /// <summary>
        /// トリミング対象の要素と選択位置を設定する
        /// </summary>
        /// <param name="selectEntity">選択されている要素</param>
        private void SetTrimEntities(SelectEntity selectEntity)
        {
            // Both lists are rebuilt from scratch on every Enter and filled in step. The n-th
            // entity's pick point is the n-th entry, which the trim loops rely on when they index
            // by selectStringIndex.
            this.selectPaperPointArr = new PointArray();

            this.entities = new DbEntities();

            foreach (SelectedEntity se in selectEntity.Items)
            {
                // A SingleLine pick is expanded into the route entities it stands for in the
                // viewport it was picked in. Each route accepted from it gets that same pick
                // point.
                if (se.Entity.GetType() == typeof(SingleLine))
                {
                    List<UInt32> sids = ((SingleLine)se.Entity).GetSingleLineIDs(se.Viewport.ID);
                    // A null ID list adds nothing for this pick.
                    if (sids != null)
                    {
                        foreach (UInt32 id in sids)
                        {
                            // Skips IDs already gathered, so a route reached through two
                            // SingleLine picks is trimmed once and keeps the pick point of the
                            // first.
                            if (!this.entities.Contains(id))
                            {
                                DbEntity entity = this.FindEntity(id);
                                FacilityEntity w = entity as FacilityEntity;
                                // Only route entities that are not unit charts are kept. This is
                                // the same test that OnSelectingEntity and OnCommandStatus apply.
                                if ((w != null) && w.IsRoute() && !w.IsUnitChart())
                                {
                                    this.entities.Add(entity);
                                    Point selectPaperPoint = se.SelectPaperPoint;
                                    this.selectPaperPointArr.Add(selectPaperPoint);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Picks that are not SingleLine are added as they are. During run picking,
                    // OnSelectingEntity has already limited them to routes that are not unit
                    // charts.
                    this.entities.Add(se.Entity);
                    Point selectPaperPoint = se.SelectPaperPoint;
                    this.selectPaperPointArr.Add(selectPaperPoint);
                }
            }
        }

        /// <summary>
        /// 選択位置に最も近い線分から、前側・後側のどちらの端部かを判定する
        /// </summary>
        /// <param name="passPoints">通過点の座標配列</param>
        /// <param name="point">選択位置</param>
        /// <returns>前側：1、後側：2、判定できない場合：0</returns>
        int GetNearCount(PointArray passPoints, Point point)
        {
            // Fewer than two pass points give no segment, so 0 is returned. Callers treat any
            // result other than 2 as the front end.
            if ((passPoints != null) && (passPoints.Count >= 2))
            {
                double nearLength;
                int nearCount = 0;

                // Starts from segment 0, with the distance to the first pass point as the best so
                // far. If the last point is nearer, or the pick lies practically on the first
                // point, it switches to the last segment, index Count-2, and the distance to the
                // last point.
                nearLength = (passPoints[0] - point).Length();
                if ((nearLength > (passPoints[passPoints.Count - 1] - point).Length()) || Calc.IsNearZero(nearLength))
                {
                    nearCount = passPoints.Count - 2;
                    nearLength = (passPoints[passPoints.Count - 1] - point).Length();
                }
                int start = 0;
                // Scans every segment. Only segments where the pick projects past the start and up
                // to the end (interpolater in (0,1]) are candidates, and the smallest
                // perpendicular distance wins. A near-zero best distance does not block a later
                // segment from replacing it.
                while (start < passPoints.Count - 1)
                {
                    Point edgePoint2 = passPoints[start + 1];
                    Point projectPont = Line.Project(passPoints[start], edgePoint2, point);
                    double dlt = Line.GetProjectInterpolater(passPoints[start], passPoints[start + 1], projectPont);
                    if (dlt > 0.0 && dlt <= 1.0)
                    {
                        Point p2 = passPoints[start + 1];
                        double dist = Line.Distance(passPoints[start], p2, point);
                        if (nearLength > dist || Calc.IsNearZero(nearLength))
                        {
                            nearCount = start;
                            nearLength = dist;
                        }
                    }
                    ++start;
                }
                // 中間点判定
                double num = (double)passPoints.Count;
                double tot = num * 0.5;
                // An odd point count has an even number of segments and no single middle segment.
                // Example: 5 points give tot = 2.5 (Floor gives 2), so
                // segments 0 to 1 count as front and 2 to 3 as back.
                if (System.Math.Round(tot) != tot)
                {
                    // 中間
                    double val = (double)nearCount;
                    // Floor(tot) - 1 is the last front segment index; any higher index belongs to
                    // the back half.
                    if ((System.Math.Floor(tot) - 1.0) < val)
                    {
                        // 後側
                        return 2;
                    }
                    else
                    {
                        // 前側
                        return 1;
                    }
                }
                else 
                {
                    // Even point count. With 6 points tot = 3: segments 0 and 1 are front, segment
                    // 4 is back, and segments 2 and 3 go to the midpoint test below. With 2 points
                    // the single segment 0 always reaches that test.
                    double val = (double)nearCount;
                    // 偶数
                    if (System.Math.Round(tot) - 1.0 > val)
                    {
                        // 前側
                        return 1;
                    }
                    else if (System.Math.Round(tot) < val)
                    {
                        // 後側
                        return 2;
                    }
                    else
                    {
                        // 中間
                        Point p2 = passPoints[nearCount + 1];
                        // For a middle segment, the side of its midpoint that the pick projects
                        // onto decides: above 0.5 is the back half, 0.5 or less the front.
                        if (Line.GetProjectInterpolater(passPoints[nearCount], p2, point) > 0.5)
                        {
                            // 後側
                            return 2;
                        }
                        else
                        {
                            // 前側
                            return 1;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// コマンドの実行状態を取得する
        /// </summary>
        /// <remarks>図面の状態や選択状況によってコマンドの実行状態を判定するためオーバーライドしてください</remarks>
        /// <param name="selectEntity">図面上で選択された要素</param>
        /// <param name="status">コマンドの実行状態</param>
        public new static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {

            // Exists is always set. The command is enabled with no selection, when runs are picked
            // inside the command, or when at least one selected entity is a route that is not a
            // unit chart.
            status.Exists = true;
            status.Enabled = false;

            if (selectEntity.Count == 0)
            {
                status.Enabled = true;
                return;
            }

            // Stops at the first qualifying entity. Other selected entities that do not qualify do
            // not disable the command.
            for (int i = 0; i < selectEntity.Count; ++i)
            {
                FacilityEntity w = selectEntity[i].Entity as FacilityEntity;
                if ((w != null) && w.IsRoute() && !w.IsUnitChart())
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        // ************************************************************
        // Commandで定義すべきメソッド一覧(コマンド起動時に１回だけ呼び出される)
        // ************************************************************
        /// <summary>
        /// コマンドの初期化処理
        /// </summary>
        /// <remarks>
        /// この処理に失敗した場合でもUndo状態を保存してください。
        /// </remarks>
        /// <param name="cmd">処理中のコマンド文字列から生成される引数配列</param>
        /// <param name="args">コマンドエージェントに渡される引数配列</param>
        /// <param name="selectEntity">選択されている要素</param>
        /// <returns>継続の場合はtrue、実行しない場合はfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 要素選択後のオブジェクトスタートチェック
            ObjectStart = (selectEntity.Count > 0) ? true : false;

            // コンテキストパネルの作成
            panel = new TrimRouteEdgePanel();
            AddPanel(panel, 20);

            // 選択機能
            selectPoint = new SelectPoint();
            selectLine = new SelectLine();
            // The selection passed in is kept and reused as the run picker. When it is non-empty
            // it set ObjectStart above, and OnStart then consumes it through OnEnter.
            this.selectEntity = selectEntity;
            return true;
        }

        /// <summary>
        /// 始動時の処理
        /// </summary>
        public override void OnStart()
        {
            //***デバッグ用
            if (Application.get_Debug("ラバー色表示")) RubberColorInRubberEntities = true;
            //***デバッグ用

            // チェックボックス
            panel.CheckChanged += new EventHandler(this.CheckChanged);
            // Picking begins with the runs; Enter moves on to the point or line step, and a
            // preselection moves on at once.
            this.SelectItem = this.selectEntity;

            OperationMessage = "トリミングする配管・ダクト・ケーブルラック等を指定します";
            if (ObjectStart)
            {
                this.OnEnter();
            }
        }

        /// <summary>
        /// 他メソッドのイベントで使用する座標を指定中の処理
        /// </summary>
        /// <param name="tempItem">指定中の座標</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Each mouse move rebuilds the preview. TrimRouteEdgePointBase first cancels the
            // pending updates from the previous move, then trims again at the current point;
            // Invalidate redraws the result.
            TrimRouteEdgePointBase(tempItem);

            this.Invalidate();
        }

        /// <summary>
        /// 他メソッドのイベントで使用する座標を指定中の処理を停止した時の処理
        /// </summary>
        public override void OnLeavePoint()
        {
            // Leaving the point step drops the preview, so the runs are drawn untrimmed again.
            CancelUpdateEntities();

            this.Invalidate();
        }

        /// <summary>
        /// 他メソッドのイベントで使用する座標が選択された時の処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Commits the pending trims from the last OnMovePoint, then reruns the lifting-height
            // and static-pressure calculations, in that order.
            this.FlushUpdateEntities();
            this.Calc_UpdateLiftingHeight();
            this.Calc_UpdateStaticPressure();

            selectPoint.Clear();

            // オブジェクトスタートの場合
            if (ObjectStart)
            {
                // 汎用のコマンドエンド処理
                CommandEnd();
            }
            else
            {
                // Without a preselection the command loops: the run picks are cleared and picking
                // starts over for the next trim.
                selectEntity.Clear();
                this.SelectItem = this.selectEntity;
                OperationMessage = "トリミングする配管・ダクト・ケーブルラック等を指定します";
            }
        }

        /// <summary>
        /// 他メソッドのイベントで使用するラインが選択された時の処理
        /// </summary>
        public override void OnSelectChangedLine()
        {
            // Trimming starts only when exactly one line is picked. This mode has no preview; the
            // trim is built and committed in one go.
            if (this.selectLine.Count == 1)
            {
                this.TrimRouteEdgeLineBase();
                this.FlushUpdateEntities();
                this.Calc_UpdateLiftingHeight();
                this.Calc_UpdateStaticPressure();

                // オブジェクトスタートの場合
                if (ObjectStart)
                {
                    // 汎用のコマンドエンド処理
                    CommandEnd();
                }
                else
                {
                    // Both the line and the run picks are cleared, so the next cycle starts from
                    // empty.
                    selectLine.Clear();
                    selectEntity.Clear();
                    this.SelectItem = this.selectEntity;
                    OperationMessage = "トリミングする配管・ダクト・ケーブルラック等を指定します";
                }
            }
        }

        /// <summary>
        /// 要素が選択された時の処理（エンティティは１つ）
        /// </summary>
        /// <param name="entity">選択済みの要素</param>
        /// <returns>選択可能な場合はtrue,不可能な場合はfalse</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            SelectEntity selectEntity = this.selectEntity;
            // Entities are accepted only during the run-picking step, so clicks made during the
            // point or line step cannot add runs.
            if (this.SelectItem == selectEntity)
            {
                FacilityEntity w = entity as FacilityEntity;
                if ((w != null) && w.IsRoute() && !w.IsUnitChart())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 要素が選択された時の処理
        /// </summary>
        public override void OnSelectChangedEntity()
        {
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public override void OnEnd()
        {
            // Leaves the line and run selections empty when the command finishes.
            selectLine.Clear();
            selectEntity.Clear();
        }

        /// <summary>
        /// リターンキーが入力された時の処理
        /// </summary>
        public override void OnEnter()
        {
            // Enter with no runs chosen ends the command. Otherwise it advances only from the
            // run-picking step, so Enter pressed in the point or line step does nothing.
            if (this.selectEntity.Count > 0)
            {
                SelectEntity selectEntity = this.selectEntity;
                if (this.SelectItem == selectEntity)
                {
                    // The trim list is built before the picker changes, because both trim methods
                    // read entities and selectPaperPointArr.
                    SetTrimEntities(selectEntity);
                    if (panel.PointBase)
                    {
                        this.SelectItem = this.selectPoint;
                        OperationMessage = "座標を指定します";
                    }
                    else
                    {
                        this.SelectItem = this.selectLine;
                        OperationMessage = "基準とする直線を指定します";
                    }
                }
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// リターンキー入力可能がを判定する処理
        /// </summary>
        /// <param name="status">リターンキーの入力可否</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is disabled when the command started from a preselection, because OnStart has
            // already advanced past the Enter step.
            status.Enabled = (!ObjectStart);
        }

        /// <summary>
        /// Escキーが入力された時の処理
        /// </summary>
        public override void OnBack()
        {
            // Any pending preview is discarded first, whichever branch Esc then takes.
            this.CancelUpdateEntities();

            if (ObjectStart)
            {
                // With a preselection, Esc ends the command and asks for the selection to be
                // restored.
                this.ReSelectOnEnd = true;
                CommandEnd();
            }
            else if (this.SelectItem == this.selectPoint || this.SelectItem == this.selectLine)
            {
                // From the point or line step, Esc returns to run picking without clearing the
                // chosen runs.
                this.SelectItem = this.selectEntity;
                OperationMessage = "トリミングする配管・ダクト・ケーブルラック等を指定します";
            }
            else
            {
                // In run picking, Esc undoes the last committed trim when FlushCount shows
                // committed changes, and ends the command otherwise.
                if (this.FlushCount > 0)
                {
                    this.Undo();
                }
                else
                {
                    CommandEnd();
                }
            }
        }

        /// <summary>
        /// Escキー入力可否を判定する処理
        /// </summary>
        /// <param name="status">Escキーの入力可否</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// オプションパネルが表示された時の処理
        /// </summary>
        /// <param name="contextForm">オプションフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets a new panel initialized from the live panel, not the live
            // panel itself.
            TrimRouteEdgePanel srcPanel = new TrimRouteEdgePanel();
            srcPanel.InitContextPanel(panel);
            contextForm.Panel = srcPanel;
        }

        /// <summary>
        /// 基準とする直線でRouteEdgeをトリムする
        /// </summary>
        public void TrimRouteEdgeLineBase()
        {
            PointArray passPointBuff;
            Point sectionPointBuff;
            Point edgePointBuff;
            Point referencePoint;
            Point trimEdgeFixPoint;
            // Handle is declared once, passed by ref to IsEdgeRouteNode and then set to 1 (front)
            // or 2 (back). Its value therefore carries from one loop pass into the next call.
            short Handle = new short();

            // The picked line's S and E define the cutting line. They are moved into paper space
            // when the line was picked in a viewport, so they match the converted pass points
            // below.
            referencePoint = this.selectLine[0].Line.S;
            trimEdgeFixPoint = this.selectLine[0].Line.E;
            if (this.selectLine[0].Viewport != null)
            {
                referencePoint = this.selectLine[0].Viewport.PointToPaper(referencePoint);
                trimEdgeFixPoint = this.selectLine[0].Viewport.PointToPaper(trimEdgeFixPoint);
            }

            // containers caches each container that has been looked up. passedContainers holds the
            // nodes already handled, so several picks on the same run lead to a single trim.
            DbEntities containers = new DbEntities();
            List<ContainerNode> passedContainers = new List<ContainerNode>();
            bool destroyeRemainFlag = true;
            // Counts up once per entity, including skipped ones, so it always indexes the matching
            // pick point in selectPaperPointArr.
            int selectStringIndex = -1;

            //メインループ
            foreach (DbEntity ent in this.entities.Values)
            {
                selectStringIndex++;

                FacilityEntity curFacilityEntity = (FacilityEntity)ent;
                Container curContainer = null;
                ContainerNode selectedNode = null;
                if (curFacilityEntity != null)
                {
                    DbEntity container = containers.Find(curFacilityEntity.ContainerID);
                    if (container == null)
                    {
                        container = this.FindEntity(curFacilityEntity.ContainerID);
                        if (container == null)
                        {
                            // An entity whose container cannot be found, or whose container is not
                            // a Container, is skipped.
                            continue;
                        }
                        else
                        {
                            containers.Add(container);
                        }
                    }
                    curContainer = container as Container;
                    if (curContainer == null)
                    {
                        continue;
                    }
                    selectedNode = curContainer.Nodes.Find(curFacilityEntity.ID);
                }

                if (curContainer != null && selectedNode != null)
                {
                    // Only edge route nodes are trimmed. The straight and branching nodes reached
                    // from one are marked as handled for the rest of the loop.
                    if (selectedNode.IsEdgeRouteNode(ref Handle) && !passedContainers.Contains(selectedNode))
                    {
                        passedContainers.AddRange(selectedNode.GetNodes_StraightNodeWithBranchingNode());

                        passPointBuff = selectedNode.Movement.GetPassPoint();
                        // At least two pass points are needed to form an end segment.
                        if (passPointBuff != null && passPointBuff.Count > 1)
                        {
                            // 座標系を変換
                            for (int i = 0; i < passPointBuff.Count; ++i)
                            {
                                // All pass points are converted with the first selected item's
                                // viewport, whichever viewport the current entity was picked in.
                                if (this.selectEntity[0].Viewport != null)
                                {
                                    Point modelPoint = passPointBuff[i];
                                    Point paperPoint = this.selectEntity[0].Viewport.PointToPaper(modelPoint);
                                    passPointBuff[i] = paperPoint;
                                }
                            }

                            int valvavan;
                            // When the node leaves Handle at 0, the end is chosen from this
                            // entity's pick point through GetNearCount; a result of 0 falls to the
                            // front end below.
                            if (Handle == 0)
                            {
                                valvavan = this.GetNearCount(passPointBuff, this.selectPaperPointArr[selectStringIndex]);
                            }
                            else
                            {
                                valvavan = Handle;
                            }
                            // Back end: the segment from the second-to-last to the last pass
                            // point. Front end: the segment from pass point 0 to pass point 1.
                            if (valvavan == 2)
                            {
                                Handle = 2;
                                sectionPointBuff = passPointBuff[passPointBuff.Count - 2];
                                edgePointBuff = passPointBuff[passPointBuff.Count - 1];
                            }
                            else
                            {
                                Handle = 1;
                                sectionPointBuff = passPointBuff[0];
                                edgePointBuff = passPointBuff[1];
                            }
                            Point cutLineRtn = default(Point);
                            // Finds where the line of the end segment crosses the cutting line in
                            // XY. If they do not cross, this entity is left untrimmed and the loop
                            // moves on.
                            if (Line.GetCrossPointXY(sectionPointBuff, edgePointBuff, referencePoint, trimEdgeFixPoint, ref cutLineRtn))
                            {
                                //切断位置の比率を取得
                                double offsetRate = Line.GetProjectInterpolaterXY(sectionPointBuff, edgePointBuff, cutLineRtn);

                                // The ratio was measured in paper space. The segment ends are
                                // mapped back to model space and the same ratio is applied there,
                                // which gives the cut point in model coordinates.
                                if (this.selectEntity[0].Viewport != null)
                                {
                                    sectionPointBuff = this.selectEntity[0].Viewport.PointToModel(sectionPointBuff);
                                    edgePointBuff = this.selectEntity[0].Viewport.PointToModel(edgePointBuff);
                                }
                                Point trimmingPoint = Line.Lerp(sectionPointBuff, edgePointBuff, offsetRate);

                                // A false result from TrimContainer stops the loop. Trims already
                                // made to earlier entities stay pending until the cancel below.
                                destroyeRemainFlag = curContainer.TrimContainer(ent, Handle, trimmingPoint);
                                if (!destroyeRemainFlag)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // トリミングに失敗した場合
            if (!destroyeRemainFlag)
            {
                // One failure cancels every pending update, so a failed call leaves no partial
                // trims behind.
                this.CancelUpdateEntities();
                Application.Message.Stock.Error("トリミングできません");
            }
        }

        /// <summary>
        /// 指定した座標でRouteEdgeをトリムする
        /// </summary>
        /// <param name="sp">指定中の座標</param>
        public void TrimRouteEdgePointBase(SelectedPoint sp)
        {
            Point selpoint;
            short Handle = new short();

            // This runs on every mouse move, so the previous preview is dropped before the trims
            // are recalculated.
            this.CancelUpdateEntities();
            selpoint = sp.Point;
            // The cursor point is taken into paper space with the first selection's viewport, the
            // same space the pass points are converted into.
            if (this.selectEntity[0].Viewport != null)
            {
                selpoint = this.selectEntity[0].Viewport.PointToPaper(selpoint);
            }
            DbEntities containers = new DbEntities();
            List<ContainerNode> passedContainers = new List<ContainerNode>();
            bool destroyeRemainFlag = true;
            int selectStringIndex = -1;
            //メインループ
            foreach (DbEntity ent in this.entities.Values)
            {
                selectStringIndex++;

                FacilityEntity curFacilityEntity = (FacilityEntity)ent;
                Container curContainer = null;
                ContainerNode selectedNode = null;
                if (curFacilityEntity != null)
                {
                    DbEntity container = containers.Find(curFacilityEntity.ContainerID);
                    if (container == null)
                    {
                        container = this.FindEntity(curFacilityEntity.ContainerID);
                        if (container == null)
                        {
                            continue;
                        }
                        else
                        {
                            containers.Add(container);
                        }
                    }
                    curContainer = container as Container;
                    if (curContainer == null)
                    {
                        continue;
                    }
                    selectedNode = curContainer.Nodes.Find(curFacilityEntity.ID);
                }

                if (curContainer != null && selectedNode != null)
                {
                    // Uses the same container lookup, edge check and end choice as
                    // TrimRouteEdgeLineBase; only the cutting line is built differently.
                    if (selectedNode.IsEdgeRouteNode(ref Handle) && !passedContainers.Contains(selectedNode))
                    {
                        passedContainers.AddRange(selectedNode.GetNodes_StraightNodeWithBranchingNode());

                        PointArray passPointBuff = selectedNode.Movement.GetPassPoint();
                        if (passPointBuff != null && passPointBuff.Count > 1)
                        {
                            // 座標系を変換
                            for (int i = 0; i < passPointBuff.Count; ++i)
                            {
                                if (this.selectEntity[0].Viewport != null)
                                {
                                    Point modelPoint = passPointBuff[i];
                                    Point paperPoint = this.selectEntity[0].Viewport.PointToPaper(modelPoint);
                                    passPointBuff[i] = paperPoint;
                                }
                            }
                            int valvavan;
                            if (Handle == 0)
                            {
                                valvavan = this.GetNearCount(passPointBuff, this.selectPaperPointArr[selectStringIndex]);
                            }
                            else
                            {
                                valvavan = Handle;
                            }
                            Point sectionPointBuff;
                            Point referencePoint;
                            if (valvavan == 2)
                            {
                                Handle = 2;
                                sectionPointBuff = passPointBuff[passPointBuff.Count - 2];
                                referencePoint = passPointBuff[passPointBuff.Count - 1];
                            }
                            else
                            {
                                Handle = 1;
                                sectionPointBuff = passPointBuff[0];
                                referencePoint = passPointBuff[1];
                            }
                            // 端部の線分に直交する方向
                            Matrix rotation90 = Matrix.RotationV(Point.ZVector, 90);
                            // The cutting line runs through the cursor, perpendicular to the end
                            // segment. Example: a front segment from (0,0) to (10,0) with the
                            // cursor at (3,5). The unit vector is (-1,0), which rotates to (0,±1),
                            // so the second point is (3,5±1) and the crossing lands at (3,0).
                            Point orthogonal = ((sectionPointBuff - referencePoint).UnitVector() * rotation90);
                            // 指定位置から直交方向にずらした位置のポイント
                            Point orthogonalPoint = (selpoint + orthogonal);
                            //切り除く位置
                            Point cutLineRtn = default(Point);
                            // If no crossing is found, this entity is skipped and the loop
                            // continues.
                            if (Line.GetCrossPointXY(sectionPointBuff, referencePoint, selpoint, orthogonalPoint, ref cutLineRtn))
                            {
                                //切断位置の比率を取得
                                double offsetRate = Line.GetProjectInterpolaterXY(sectionPointBuff, referencePoint, cutLineRtn);

                                if (this.selectEntity[0].Viewport != null)
                                {
                                    sectionPointBuff = this.selectEntity[0].Viewport.PointToModel(sectionPointBuff);
                                    referencePoint = this.selectEntity[0].Viewport.PointToModel(referencePoint);
                                }
                                Point trimmingPoint = Line.Lerp(sectionPointBuff, referencePoint, offsetRate);
                                // The result of TrimContainer is handled the same way as in the
                                // line-based trim: false stops the loop.
                                destroyeRemainFlag = curContainer.TrimContainer(ent, Handle, trimmingPoint);
                                if (!destroyeRemainFlag)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // トリミングに失敗した場合
            if (!destroyeRemainFlag)
            {
                // One failure cancels the whole preview and reports an error; OnSelectChangedPoint
                // then has nothing pending to commit.
                this.CancelUpdateEntities();
                Application.Message.Stock.Error("トリミングできません");
            }
        }

        /// <summary>
        /// トリミング位置の判定
        /// </summary>
        /// <param name="arg">補間値</param>
        /// <returns>0より大きく1以下の場合は2、それ以外は1</returns>
        public short TrimmingLine(double arg)
        {
            // Example: 0.5 or 1 gives 2, while 0, -0.2 or 1.2 give 1.
            if(arg > 1 || arg <= 0)
            {
                return 1;
            }
            else 
            {
                return 2;
            }
        }
    }
}
