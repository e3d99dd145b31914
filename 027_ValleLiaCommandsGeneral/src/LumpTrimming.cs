/*
 * Trims a batch of linear entities (lines, arrowed lines, polylines, Xlines and interim lines) in
 * one step against a single base, which is either a picked point or a picked straight line. The
 * user first selects the entities and confirms with Enter. OnEnter then snapshots the entities
 * together with the paper point at which each one was picked, and switches the active selection
 * item to a point or a line according to the panel. While the base is hovered, OnMovePoint or
 * OnMoveLine recomputes every trim as a preview, OnLeavePoint or OnLeaveLine cancels it, and
 * OnSelectChangedPoint or OnSelectChangedLine flushes it. ObjectStart is set when entities were
 * preselected, and it decides whether the command ends after one trim or returns to entity
 * selection for another batch.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 一括トリミング
    /// </summary>
    public class LumpTrimming : Command
    {
        /// <summary>
        /// このコマンドの作用を受けるもの
        /// </summary>
        private SelectEntity selectEntity = null;

        /// <summary>
        /// トリミングする線
        /// </summary>
        private DbEntities entities;

        /// <summary>
        /// ポイント選択
        /// </summary>
        private SelectPoint selectPoint = null;

        /// <summary>
        /// ライン選択
        /// </summary>
        private SelectLine selectLine = null;

        /// <summary>
        /// 紙面座標
        /// </summary>
        private PointArray selectPaperPointArr;

        /// <summary>
        /// コマンドのパネル
        /// </summary>
        private LumpTrimmingPanel panel = null;

        /// <summary>
        /// 初期化
        /// </summary>
        public LumpTrimming() : base()
        {
        }

        /// <summary>
        /// Handles the panel toggle between point base and line base. SelectItem equals
        /// selectEntity only before Enter, so the toggle does nothing while entities are still
        /// being chosen. After Enter it swaps the active selector, so the next hover uses the new
        /// base type. Only the line branch clears both selectors before switching.
        /// </summary>
        private void CheckChanged(object sender, EventArgs e)
        {
            if (SelectItem != selectEntity)
            {
                // Withdraws any preview trim built under the previous base before the selector
                // changes.
                CancelUpdateEntities();

                if (panel.PointBase)
                {
                    SelectItem = selectPoint;
                    OperationMessage = "基準点を指定します";
                }
                else
                {
                    selectPoint.Clear();
                    selectLine.Clear();
                    SelectItem = selectLine;
                    OperationMessage = "基準とする直線を選択します";
                }
            }
        }

        /// <summary>
        /// コマンドステータス
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The command is enabled when nothing is preselected, so the user can select inside
            // the command. Otherwise the result depends on the first preselected entity of a
            // trimmable type.
            status.Enabled = false;

            if (0 == selectEntity.Count)
            {
                status.Enabled = true;
            }
            else
            {
                int i;
                // Finds the index of the first entity whose exact runtime type is one of the five
                // trimmable types. Because the comparison uses exact types, subclasses of these
                // types do not match.
                for (i = 0; i < selectEntity.Count; i++)
                {
                    if (typeof(Line) == selectEntity[i].Entity.GetType() ||
                        typeof(LineArrowed) == selectEntity[i].Entity.GetType() ||
                        typeof(Polyline) == selectEntity[i].Entity.GetType() ||
                        typeof(Xline) == selectEntity[i].Entity.GetType() ||
                        typeof(InterimLine) == selectEntity[i].Entity.GetType())
                    {
                        break;
                    }
                }

                // i equals Count when no trimmable type was found, which leaves the command
                // disabled. Only that first match is examined. For example, if the first trimmable
                // entity is a cross-line InterimLine, the command is disabled even when later
                // entries are plain lines.
                if (selectEntity.Count != i)
                {
                    if (typeof(InterimLine) == selectEntity[i].Entity.GetType() &&
                        (selectEntity[i].Entity as InterimLine).IsCrossLine)
                    {
                        status.Enabled = false;
                    }
                    else
                    {
                        status.Enabled = true;
                    }
                }
            }
        }


        #region コマンドの初期化です

        /// <summary>
        /// コマンドを初期化
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 事前選択有り時点採用無し
            ObjectStart = selectEntity.Count > 0;

            // パネルの初期化
            panel = new LumpTrimmingPanel();
            AddPanel(panel, 20);

            // 選択アイテム
            selectPoint = new SelectPoint();
            selectLine = new SelectLine();

            // 操作対象
            this.selectEntity = selectEntity;

            return true;
        }

        /// <summary>
        /// コマンドを開始
        /// </summary>
        public override void OnStart()
        {
            // イベントの初期化
            panel.CheckChanged += CheckChanged;

            // トリミングする直線選択
            SelectItem = selectEntity;
            // Entity selection is the first stage. OnEnter, OnEnterStatus, OnBack and CheckChanged
            // all test whether SelectItem still equals selectEntity to know the command is in this
            // stage.
            OperationMessage = "トリミングする直線を選択して、右クリックの｢確定（Enter）｣を選択します";
        }
        /// <summary>
        /// コマンドを終了
        /// </summary>
        public override void OnEnd()
        {
            // A preselection supplied by the caller is left in place. A selection made inside the
            // command is cleared when it ends.
            if (!ObjectStart)
            {
                selectEntity.Clear();
            }

            // GC.KeepAlive(this) only keeps this instance reachable up to this call; it changes no
            // state.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// コマンドを変更した
        /// </summary>
        public override void OnModeChanged()
        {
            // Any mode change drops the current selection, including a preselection.
            selectEntity.Clear();

            GC.KeepAlive(this);
        }


        /// <summary>
        /// Enter入力があった
        /// </summary>
        public override void OnEnter()
        {
            // Enter acts only during entity selection, which matches OnEnterStatus. In the point
            // and line stages it is ignored.
            if (SelectItem == selectEntity)
            {
                // If nothing is selected, Enter ends the command instead of moving to the base
                // stage.
                if (selectEntity.Count > 0)
                {
                    // entities and selectPaperPointArr are built from the same selectEntity at the
                    // same moment. The trim loops walk entities.Values and index the paper points
                    // with a running counter, so both collections must keep the same order and
                    // count.
                    entities = selectEntity.GetEntities();

                    // 紙面座標
                    selectPaperPointArr = new PointArray();
                    for (int i = 0; i < selectEntity.Count; i++)
                    {
                        ValleLia.Math.Point selectPaperPoint = selectEntity[i].SelectPaperPoint;
                        selectPaperPointArr.Add(selectPaperPoint);
                    }


                    // The base selectors are set to model or paper picking to follow the current
                    // DrawingMode.
                    if (DrawingMode == DrawingMode.Model)
                    {
                        selectPoint.SelectMode = SelectPoint.SelectModeFlags.Model;
                        selectLine.SelectMode = SelectLine.SelectModeFlags.Model;
                    }
                    else
                    {
                        selectPoint.SelectMode = SelectPoint.SelectModeFlags.Paper;
                        selectLine.SelectMode = SelectLine.SelectModeFlags.Paper;
                    }

                    // The panel setting at this moment chooses the first base type; CheckChanged
                    // can swap it later.
                    if (panel.PointBase)
                    {
                        SelectItem = selectPoint;
                        OperationMessage = "基準点を指定します";
                    }
                    else
                    {
                        SelectItem = selectLine;
                        OperationMessage = "基準とする直線を選択します";
                    }
                }
                else
                {
                    CommandEnd();
                }
            }
        }
        /// <summary>
        /// Enterが使えるかのステータス
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // The confirm action is offered only while entities are being selected.
            status.Enabled = (SelectItem == selectEntity);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 右クリックのBackがあった
        /// </summary>
        public override void OnBack()
        {
            // Cancels any hovering preview before Back either changes stage or undoes a trim.
            CancelUpdateEntities();

            // In the entity stage, Back calls Undo while FlushCount is above zero, and ends the
            // command once it is zero.
            if (SelectItem != selectPoint &&
                SelectItem != selectLine)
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
            else
            {
                // In the base stage, a preselected run sets ReSelectOnEnd and ends. Otherwise the
                // command returns to entity selection. selectEntity is not cleared here, so the
                // entities already chosen stay selected.
                if (ObjectStart)
                {
                    ReSelectOnEnd = true;
                    SelectItem = selectEntity;
                    CommandEnd();
                }
                else
                {
                    SelectItem = selectEntity;
                    OperationMessage = "トリミングする直線を選択して、右クリックの｢確定（Enter）｣を選択します";
                }
            }
        }
        /// <summary>
        /// 右クリックのBackが使えるか
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always enabled, because every stage has a Back action.
            status.Enabled = true;

            GC.KeepAlive(this);
        }


        /// <summary>
        /// 右クリックメニューが表示された
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // 右クリックメニューへの表示
            LumpTrimmingPanel right = new LumpTrimmingPanel();
            // The context menu gets a fresh panel that InitContextPanel initialises from the
            // command's own panel.
            right.InitContextPanel(panel);
            contextForm.Panel = right;

            GC.KeepAlive(this);
        }
        #endregion


        #region 線を選択します

        /// <summary>
        /// エンティティが選択された開始
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Acts as the selection filter. It accepts, by exact runtime type, the same five types
            // that OnCommandStatus looks for, so entities picked inside the command fall into one
            // of the trim branches.
            if (typeof(Line) == entity.GetType() ||
                typeof(LineArrowed) == entity.GetType() ||
                typeof(Polyline) == entity.GetType() ||
                typeof(Xline) == entity.GetType() ||
                typeof(InterimLine) == entity.GetType())
            {
                // 暫定線の場合（どちらでも良い）
                if (typeof(InterimLine) == entity.GetType() &&
                    (entity as InterimLine).IsCrossLine)
                {

                    GC.KeepAlive(this);
                    // Cross-line interim lines are refused even though their type is otherwise
                    // accepted.
                    return false;
                }
                return true;
            }

            // Any other runtime type is refused.
            return false;
        }

        /// <summary>
        /// エンティティの選択が終わった
        /// </summary>
        public override void OnSelectChangedEntity()
        {
        }

        #endregion


        #region 点を選択します

        /// <summary>
        /// ポイントがTempで動いた
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // LumpTrimmingPointBase starts with CancelUpdateEntities, so each hover position is
            // applied after the previous preview has been cancelled.
            LumpTrimmingPointBase(tempItem);

            // Requests a redraw so the recomputed preview is shown.
            Invalidate();
        }

        /// <summary>
        /// ポイントがTempで離れた
        /// </summary>
        public override void OnLeavePoint()
        {
            // Moving off every candidate point withdraws the preview.
            CancelUpdateEntities();

            Invalidate();
        }

        /// <summary>
        /// ポイントの選択が終わった変化した
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Commits the trims built by the last hover as the result of this base pick.
            FlushUpdateEntities();

            selectPoint.Clear();

            // A preselected run trims once and ends. Otherwise the selection is cleared and the
            // command starts over at entity selection for another batch.
            if (ObjectStart)
            {
                CommandEnd();
            }
            else
            {
                selectEntity.Clear();
                SelectItem = selectEntity;
                OperationMessage = "トリミングする直線を選択して、右クリックの｢確定（Enter）｣を選択します";
            }
        }

        #endregion


        #region ラインを選択します

        /// <summary>
        /// ラインがTempで動いた
        /// </summary>
        public override void OnMoveLine(SelectedLine tempItem)
        {
            // Uses the same preview flow as OnMovePoint, with the hovered line as the base.
            LumpTrimmingLineBase(tempItem);

            Invalidate();
        }

        /// <summary>
        /// ラインがTempで離れた
        /// </summary>
        public override void OnLeaveLine()
        {
            CancelUpdateEntities();

            Invalidate();
        }

        /// <summary>
        /// ラインの選択が終わった変化した
        /// </summary>
        public override void OnSelectChangedLine()
        {
            // Commits, then either ends or restarts, exactly as OnSelectChangedPoint does.
            FlushUpdateEntities();

            selectLine.Clear();

            if (ObjectStart)
            {
                CommandEnd();
            }
            else
            {
                selectEntity.Clear();
                SelectItem = selectEntity;
                OperationMessage = "トリミングする直線を選択して、右クリックの｢確定（Enter）｣を選択します";
            }
        }


        /// <summary>
        /// トリミング　4通りのトリミング方式
        /// </summary>
        public void LumpTrimmingLineBase(SelectedLine sl)
        {
            // Trims each snapshotted entity at its crossing with the base line sl. When sl has a
            // viewport, entity points and the base line are converted with
            // sl.Viewport.PointToPaper and the crossing is found there. The crossing is expressed
            // as a parameter t along the entity, and t is then applied with Lerp to the entity's
            // ends converted back to model space. The side that is cut depends on where each
            // entity was picked and on ReverseMode. When GetCrossPointXY returns false, that
            // entity is skipped.
            CancelUpdateEntities();

            Point dp0 = new Point();
            Point dp1 = new Point();
            Point p2 = new Point();
            Point p3 = new Point();
            // i indexes selectPaperPointArr. It advances once per entity, including entities of
            // unhandled types, so it stays aligned with the snapshot order.
            int i = 0;

            #region 基準線の座標取得

            // 仮ラインの始点終点
            Point ls = sl.Line.S;
            Point le = sl.Line.E;
            // Without a viewport, the base line is used in the coordinates it was picked in.
            if (sl.Viewport != null)
            {
                ls = sl.Viewport.PointToPaper(ls);
                le = sl.Viewport.PointToPaper(le);
            }
            #endregion

            foreach (DbEntity item in this.entities.Values)
            {
                #region 直線
                if (item.GetType() == typeof(Line) ||
                    item.GetType() == typeof(LineArrowed))
                {
                    Line line = item as Line;
                    dp0 = line.StartPoint;
                    dp1 = line.EndPoint;

                    if (sl.Viewport != null)
                    {
                        dp0 = sl.Viewport.PointToPaper(dp0);
                        dp1 = sl.Viewport.PointToPaper(dp1);
                    }

                    if (ValleLia.Math.Line.GetCrossPointXY(dp0, dp1, ls, le, ref p2) == true)
                    {
                        double tmpLength = 0;
                        // tmpLength is set to 1 to make TrimmingLine move the end point, or left
                        // at 0 to move the start point. The end nearer the pick point is cut away
                        // unless ReverseMode flips the choice. Example: a line from (0,0) to
                        // (10,0), picked at (8,0), with a base line at x = 5. The start is 8 away
                        // and the end 2 away, so without ReverseMode tmpLength = 1 and the line
                        // becomes (0,0) to (5,0).
                        if (dp0.DistanceXY(selectPaperPointArr[i]) > dp1.DistanceXY(selectPaperPointArr[i]))
                        {
                            if (!panel.ReverseMode)
                            {
                                tmpLength = 1;
                            }
                        }
                        else
                        {
                            if (panel.ReverseMode)
                            {
                                tmpLength = 1;
                            }
                        }

                        // 直線の交点を出す
                        double t = ValleLia.Math.Line.GetProjectInterpolaterXY(dp0, dp1, p2);

                        if (sl.Viewport != null)
                        {
                            dp0 = sl.Viewport.PointToModel(dp0);
                            dp1 = sl.Viewport.PointToModel(dp1);
                        }

                        // t was measured in paper space. Applying it to the model-space ends gives
                        // the crossing in the entity's own coordinates, which is what TrimmingLine
                        // receives; in the example above, t = 0.5 and p3 = (5,0).
                        p3 = ValleLia.Math.Line.Lerp(dp0, dp1, t);

                        // 線をトリミングする
                        TrimmingLine(dp0, dp1, p3, tmpLength, line);

                    }
                }
                #endregion

                #region ポリライン
                else if (item.GetType() == typeof(Polyline))
                {
                    Polyline polyline = item as Polyline;
                    int count = polyline.Points.Count;

                    // ポリラインの点数が２点未満だとスルー
                    if (count >= 2)
                    {
                        Point sp = new Point();
                        Point ep = new Point();
                        Point sp2 = new Point();
                        Point ep2 = new Point();

                        // Only the first segment (points 0 to 1) and the last segment (last point
                        // back toward the second-to-last) are used, so interior vertices are never
                        // moved. With exactly two points, both segments are the same span, taken
                        // in opposite directions.
                        sp = polyline.Points[0];
                        ep = polyline.Points[1];
                        sp2 = polyline.Points[count - 1];
                        ep2 = polyline.Points[count - 2];


                        if (sl.Viewport != null)
                        {
                            sp = sl.Viewport.PointToPaper(sp);
                            ep = sl.Viewport.PointToPaper(ep);
                            sp2 = sl.Viewport.PointToPaper(sp2);
                            ep2 = sl.Viewport.PointToPaper(ep2);
                        }

                        // The start is trimmed when the pick lies nearer the first vertex than the
                        // last, and the end otherwise; ReverseMode swaps the two. Example:
                        // vertices (0,0), (4,0), (4,6) picked at (1,0). The first vertex is 1 away
                        // and the last about 6.7 away, so without ReverseMode the first segment is
                        // intersected with the base and the crossing becomes StartPoint.
                        if (panel.ReverseMode ^ (sp.DistanceXY(selectPaperPointArr[i]) < sp2.DistanceXY(selectPaperPointArr[i])))
                        {
                            // If the chosen end segment does not cross the base, the polyline is
                            // left unchanged, even when another segment would cross it.
                            if (ValleLia.Math.Line.GetCrossPointXY(sp, ep, ls, le, ref p2) == true)
                            {
                                // 直線の交点を出す
                                double t = ValleLia.Math.Line.GetProjectInterpolaterXY(sp, ep, p2);

                                // 長さを決める
                                ValleLia.Math.Line.Distance(ls, le, sp);

                                if (sl.Viewport != null)
                                {
                                    sp = sl.Viewport.PointToModel(sp);
                                    ep = sl.Viewport.PointToModel(ep);
                                }

                                p3 = ValleLia.Math.Line.Lerp(sp, ep, t);

                                polyline.StartPoint = p3;
                            }
                        }
                        else
                        {
                            if (ValleLia.Math.Line.GetCrossPointXY(sp2, ep2, ls, le, ref p2) == true)
                            {
                                // 直線の交点を出す
                                double t = ValleLia.Math.Line.GetProjectInterpolaterXY(sp2, ep2, p2);

                                // 長さを決める
                                ValleLia.Math.Line.Distance(ls, le, sp2);

                                if (sl.Viewport != null)
                                {
                                    sp2 = sl.Viewport.PointToModel(sp2);
                                    ep2 = sl.Viewport.PointToModel(ep2);
                                }

                                p3 = ValleLia.Math.Line.Lerp(sp2, ep2, t);

                                polyline.EndPoint = p3;
                            }
                        }
                    }
                }
                #endregion

                #region Xline
                else if (item.GetType() == typeof(Xline))
                {
                    Xline xline = item as Xline;
                    dp0 = xline.StartPoint;
                    dp1 = xline.Vector;
                    // The Xline is represented by its start and start + Vector, so its crossing
                    // and t are computed as for a two-point line.
                    Point dp2 = xline.StartPoint + dp1;

                    if (sl.Viewport != null)
                    {
                        dp0 = sl.Viewport.PointToPaper(dp0);
                        dp2 = sl.Viewport.PointToPaper(dp2);
                    }

                    if (ValleLia.Math.Line.GetCrossPointXY(dp0, dp2, ls, le, ref p2) == true)
                    {
                        // u and v give the direction from the start toward the pick point. For a
                        // two-way Xline, epTrimming is set when that direction is closer to Vector
                        // than to -Vector, meaning the pick lies on the Vector side. For a one-way
                        // Xline, epTrimming stays false at this point.
                        Point u = selectPaperPointArr[i] - dp0;
                        Point v = u.UnitVectorXY();
                        bool epTrimming = false;

                        // 両端矢印なので、計算時は要考慮
                        if (xline.IsBoth)
                        {
                            Point tmp = xline.Vector;
                            Point tmp2 = -xline.Vector;

                            if (v.DistanceXY(tmp) < v.DistanceXY(tmp2))
                            {
                                epTrimming = true;
                            }
                        }

                        // ReverseMode inverts whichever side was chosen.
                        epTrimming = panel.ReverseMode ^ epTrimming;

                        // 直線の交点を出す
                        double t = ValleLia.Math.Line.GetProjectInterpolaterXY(dp0, dp2, p2);

                        if (sl.Viewport != null)
                        {
                            dp0 = sl.Viewport.PointToModel(dp0);
                            dp2 = sl.Viewport.PointToModel(dp2);
                        }

                        p3 = ValleLia.Math.Line.Lerp(dp0, dp2, t);

                        // Xlineをトリミングする
                        TrimmingXline(dp0, dp2, p3, epTrimming, xline);
                    }
                }
                #endregion

                #region 暫定線
                else if (item.GetType() == typeof(InterimLine))
                {
                    InterimLine interimLine = item as InterimLine;
                    // An indefinite interim line is treated like an Xline, with start + Vector as
                    // its second point. Any other style uses its real end point.
                    bool indefinite = (interimLine.Style == InterimLine.StyleFlags.Indefinite) ? true : false;

                    dp0 = interimLine.StartPoint;
                    dp1 = indefinite ? interimLine.StartPoint + interimLine.Vector : interimLine.EndPoint;

                    if (sl.Viewport != null)
                    {
                        dp0 = sl.Viewport.PointToPaper(dp0);
                        dp1 = sl.Viewport.PointToPaper(dp1);
                    }

                    if (ValleLia.Math.Line.GetCrossPointXY(dp0, dp1, ls, le, ref p2) == true)
                    {
                        // For an indefinite line the side test mirrors the Xline one and honours
                        // IsBoth. For a finite line, epTrimming is set when the pick is nearer the
                        // end point, as for plain lines.
                        Point u = selectPaperPointArr[i] - dp0;
                        Point v = u.UnitVectorXY();
                        bool epTrimming = false;

                        // 両端矢印なので、計算時は要考慮
                        if (indefinite)
                        {
                            if (interimLine.IsBoth)
                            {
                                Point tmp = interimLine.Vector;
                                Point tmp2 = -interimLine.Vector;

                                if (v.DistanceXY(tmp) < v.DistanceXY(tmp2))
                                {
                                    epTrimming = true;
                                }
                            }
                        }
                        else if (dp0.Distance(selectPaperPointArr[i]) > dp1.Distance(selectPaperPointArr[i]))
                        {
                            epTrimming = true;
                        }

                        epTrimming = panel.ReverseMode ^ epTrimming;

                        // 直線の交点を出す
                        double t = ValleLia.Math.Line.GetProjectInterpolaterXY(dp0, dp1, p2);

                        if (sl.Viewport != null)
                        {
                            dp0 = sl.Viewport.PointToModel(dp0);
                            dp1 = sl.Viewport.PointToModel(dp1);
                        }

                        p3 = ValleLia.Math.Line.Lerp(dp0, dp1, t);

                        // InterimLineをトリミングする
                        TrimmingInterimLine(dp0, dp1, p3, epTrimming, interimLine);
                    }
                }
                #endregion

                i++;
            }
        }

        /// <summary>
        /// トリミング　4通りのトリミング方式
        /// </summary>
        public void LumpTrimmingPointBase(SelectedPoint sp)
        {
            // Point-base variant. The base for each entity is the perpendicular to that entity
            // through the picked point sp, so each entity is cut at the foot of the perpendicular.
            // The point is converted to paper space with the first selected entity's viewport, and
            // that one viewport is used for every entity. Side rules, t reuse and the i alignment
            // with selectPaperPointArr are the same as in LumpTrimmingLineBase.
            CancelUpdateEntities();

            Point dp0 = new Point();
            Point dp1 = new Point();
            Point dp2;
            Point p2 = new Point();
            Point p3 = new Point();
            int i = 0;

            dp2 = sp.Point;

            // selectEntity[0] is read here and in every branch, so a non-empty selection is
            // required. OnEnter switches to point selection only when the selection is non-empty.
            if (selectEntity[0].Viewport != null)
            {
                dp2 = selectEntity[0].Viewport.PointToPaper(dp2);
            }


            foreach (DbEntity item in this.entities.Values)
            {
                #region 直線
                if (item.GetType() == typeof(Line) ||
                    item.GetType() == typeof(LineArrowed))
                {
                    Line line = item as Line;
                    dp0 = line.StartPoint;
                    dp1 = line.EndPoint;

                    // The base direction is the entity direction rotated 90 degrees about Z, so
                    // dp2 to p2 is a unit-length perpendicular through the picked point. Example:
                    // a line from (0,0) to (10,0) picked at (3,4). The perpendicular through (3,4)
                    // meets the line at (3,0) whichever sense the rotation has.
                    Matrix sp0 = Matrix.RotationV(Point.ZVector, 90);
                    Point sp1 = (dp0 - dp1).UnitVector() * sp0;
                    p2 = dp2 + sp1;

                    // With a viewport, the ends are re-read from the line in paper space. The
                    // perpendicular is rebuilt about the viewport normal mapped into paper space,
                    // replacing the model-space one computed above.
                    if (selectEntity[0].Viewport != null)
                    {
                        dp0 = selectEntity[0].Viewport.PointToPaper(line.StartPoint);
                        dp1 = selectEntity[0].Viewport.PointToPaper(line.EndPoint);

                        Point n = selectEntity[0].Viewport.VectorToPaper(selectEntity[0].Viewport.Normal);
                        Matrix m = Matrix.RotationV(n, 90);
                        Point sp2 = (dp0 - dp1).UnitVector() * m;
                        p2 = dp2 + sp2;
                    }

                    if (ValleLia.Math.Line.GetCrossPointXY(dp0, dp1, dp2, p2, ref p3) == true)
                    {
                        double tmpLength = 0;
                        // Same side rule and tmpLength meaning as in LumpTrimmingLineBase.
                        if (dp0.Distance(selectPaperPointArr[i]) > dp1.Distance(selectPaperPointArr[i]))
                        {
                            if (!panel.ReverseMode)
                            {
                                tmpLength = 1;
                            }
                        }
                        else
                        {
                            if (panel.ReverseMode)
                            {
                                tmpLength = 1;
                            }
                        }

                        // 直線の交点を出す
                        double t = ValleLia.Math.Line.GetProjectInterpolaterXY(dp0, dp1, p3);

                        if (selectEntity[0].Viewport != null)
                        {
                            dp0 = selectEntity[0].Viewport.PointToModel(dp0);
                            dp1 = selectEntity[0].Viewport.PointToModel(dp1);
                        }

                        p2 = ValleLia.Math.Line.Lerp(dp0, dp1, t);

                        // 線をトリミングする
                        TrimmingLine(dp0, dp1, p2, tmpLength, line);

                    }
                }
                #endregion

                #region ポリライン
                else if (item.GetType() == typeof(Polyline))
                {
                    Polyline polyline = item as Polyline;
                    int count = polyline.Points.Count;

                    // ポリラインの点数が２点未満だとスルー
                    if (count >= 2)
                    {
                        Point ps = new Point();
                        Point ep = new Point();
                        Point sp2 = new Point();
                        Point ep2 = new Point();
                        Point ip = new Point();
                        Point ep3 = new Point();
                        Matrix tmp;

                        ps = polyline.Points[0];
                        ep = polyline.Points[1];
                        sp2 = polyline.Points[count - 1];
                        ep2 = polyline.Points[count - 2];

                        // Separate perpendiculars through the picked point are built for the first
                        // segment (ending at ep3) and the last segment (ending at p2).
                        tmp = Matrix.RotationV(Point.ZVector, 90);
                        ip = (ps - ep).UnitVector() * tmp;
                        ep3 = dp2 + ip;

                        tmp = Matrix.RotationV(Point.ZVector, 90);
                        ip = (sp2 - ep2).UnitVector() * tmp;
                        p2 = dp2 + ip;


                        // In a viewport, both perpendiculars are rebuilt in paper space about the
                        // mapped viewport normal.
                        if (selectEntity[0].Viewport != null)
                        {
                            ps = selectEntity[0].Viewport.PointToPaper(ps);
                            ep = selectEntity[0].Viewport.PointToPaper(ep);
                            sp2 = selectEntity[0].Viewport.PointToPaper(sp2);
                            ep2 = selectEntity[0].Viewport.PointToPaper(ep2);

                            Point n = selectEntity[0].Viewport.VectorToPaper(selectEntity[0].Viewport.Normal);

                            Matrix m = Matrix.RotationV(n, 90);
                            ip = (ps - ep).UnitVector() * m;
                            ep3 = dp2 + ip;

                            Matrix m2 = Matrix.RotationV(n, 90);
                            ip = (sp2 - ep2).UnitVector() * m2;
                            p2 = dp2 + ip;
                        }

                        // Same end choice as in LumpTrimmingLineBase: the end nearer the pick is
                        // trimmed unless ReverseMode swaps it.
                        if (panel.ReverseMode ^ (ps.DistanceXY(selectPaperPointArr[i]) < sp2.DistanceXY(selectPaperPointArr[i])))
                        {
                            if (ValleLia.Math.Line.GetCrossPointXY(ps, ep, dp2, ep3, ref p3) == true)
                            {
                                // 直線の交点を出す
                                double t = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, ep, p3);

                                // 長さを決める
                                ValleLia.Math.Line.Distance(dp2, ep3, ps);

                                if (selectEntity[0].Viewport != null)
                                {
                                    ps = selectEntity[0].Viewport.PointToModel(ps);
                                    ep = selectEntity[0].Viewport.PointToModel(ep);
                                }

                                p2 = ValleLia.Math.Line.Lerp(ps, ep, t);

                                polyline.StartPoint = p2;
                            }
                        }
                        else
                        {
                            if (ValleLia.Math.Line.GetCrossPointXY(sp2, ep2, dp2, p2, ref p3) == true)
                            {
                                // 直線の交点を出す
                                double t = ValleLia.Math.Line.GetProjectInterpolaterXY(sp2, ep2, p3);

                                // 長さを決める
                                ValleLia.Math.Line.Distance(dp2, p2, sp2);

                                if (selectEntity[0].Viewport != null)
                                {
                                    sp2 = selectEntity[0].Viewport.PointToModel(sp2);
                                    ep2 = selectEntity[0].Viewport.PointToModel(ep2);
                                }

                                p2 = ValleLia.Math.Line.Lerp(sp2, ep2, t);

                                polyline.EndPoint = p2;
                            }
                        }
                    }
                }
                #endregion

                #region Xline
                else if (item.GetType() == typeof(Xline))
                {
                    Xline xline = item as Xline;
                    dp0 = xline.StartPoint;
                    dp1 = xline.Vector;
                    Point dp3 = xline.StartPoint + dp1;
                    // n defaults to the Z axis and is replaced by the viewport normal in paper
                    // space, so one rotation serves both cases.
                    Point n = Point.ZVector;

                    if (selectEntity[0].Viewport != null)
                    {
                        dp0 = selectEntity[0].Viewport.PointToPaper(dp0);
                        dp3 = selectEntity[0].Viewport.PointToPaper(dp3);

                        n = selectEntity[0].Viewport.VectorToPaper(selectEntity[0].Viewport.Normal);
                    }

                    Matrix m = Matrix.RotationV(n, 90);
                    Point sp0 = (dp0 - dp3).UnitVector() * m;
                    p2 = dp2 + sp0;

                    if (ValleLia.Math.Line.GetCrossPointXY(dp0, dp3, dp2, p2, ref p3) == true)
                    {
                        // Same side test for two-way Xlines as in LumpTrimmingLineBase, followed
                        // by the ReverseMode inversion.
                        Point u = selectPaperPointArr[i] - dp0;
                        Point v = u.UnitVectorXY();
                        bool epTrimming = false;

                        // 両端矢印なので、計算時は要考慮
                        if (xline.IsBoth)
                        {
                            Point wrk1 = xline.Vector;
                            Point wrk2 = -xline.Vector;

                            if (v.DistanceXY(wrk1) < v.DistanceXY(wrk2))
                            {
                                epTrimming = true;
                            }
                        }

                        epTrimming = panel.ReverseMode ^ epTrimming;

                        // 直線の交点を出す
                        double t = ValleLia.Math.Line.GetProjectInterpolaterXY(dp0, dp3, p3);

                        if (selectEntity[0].Viewport != null)
                        {
                            dp0 = selectEntity[0].Viewport.PointToModel(dp0);
                            dp3 = selectEntity[0].Viewport.PointToModel(dp3);
                        }

                        p2 = ValleLia.Math.Line.Lerp(dp0, dp3, t);

                        // Xlineをトリミングする
                        TrimmingXline(dp0, dp3, p2, epTrimming, xline);
                    }
                }
                #endregion

                #region 暫定線
                else if (item.GetType() == typeof(InterimLine))
                {
                    InterimLine interimLine = item as InterimLine;
                    bool indefinite = (interimLine.Style == InterimLine.StyleFlags.Indefinite) ? true : false;

                    dp0 = interimLine.StartPoint;
                    dp1 = indefinite ? interimLine.StartPoint + interimLine.Vector : interimLine.EndPoint;
                    // As for Xlines, n is the Z axis unless a viewport supplies its normal in
                    // paper space.
                    Point n = Point.ZVector;

                    if (selectEntity[0].Viewport != null)
                    {
                        dp0 = selectEntity[0].Viewport.PointToPaper(dp0);
                        dp1 = selectEntity[0].Viewport.PointToPaper(dp1);

                        n = selectEntity[0].Viewport.VectorToPaper(selectEntity[0].Viewport.Normal);
                    }


                    Matrix m = Matrix.RotationV(n, 90);
                    Point sp0 = (dp0 - dp1).UnitVector() * m;
                    p2 = dp2 + sp0;

                    if (ValleLia.Math.Line.GetCrossPointXY(dp0, dp1, dp2, p2, ref p3) == true)
                    {
                        // Side test as in LumpTrimmingLineBase: IsBoth for indefinite lines, the
                        // nearer end for finite ones.
                        Point u = selectPaperPointArr[i] - dp0;
                        Point v = u.UnitVectorXY();
                        bool epTrimming = false;

                        // 両端矢印なので、計算時は要考慮
                        if (indefinite)
                        {
                            if (interimLine.IsBoth)
                            {
                                Point wrk1 = interimLine.Vector;
                                Point wrk2 = -interimLine.Vector;

                                if (v.DistanceXY(wrk1) < v.DistanceXY(wrk2))
                                {
                                    epTrimming = true;
                                }
                            }
                        }
                        else if (dp0.Distance(selectPaperPointArr[i]) > dp1.Distance(selectPaperPointArr[i]))
                        {
                            epTrimming = true;
                        }

                        epTrimming = panel.ReverseMode ^ epTrimming;

                        // 直線の交点を出す
                        double t = ValleLia.Math.Line.GetProjectInterpolaterXY(dp0, dp1, p3);

                        if (selectEntity[0].Viewport != null)
                        {
                            dp0 = selectEntity[0].Viewport.PointToModel(dp0);
                            dp1 = selectEntity[0].Viewport.PointToModel(dp1);
                        }

                        p2 = ValleLia.Math.Line.Lerp(dp0, dp1, t);

                        // InterimLineをトリミングする
                        TrimmingInterimLine(dp0, dp1, p2, epTrimming, interimLine);
                    }
                }
                #endregion

                i++;
            }
        }

        /// <summary>
        /// 線トリミング
        /// </summary>
        public void TrimmingLine(Point sp, Point ep, Point cross, double arg, Line Line)
        {
            // 引数に応じてトリミング
            if (!(arg > 1 || arg <= 0))
            {
                // arg in the range (0, 1] keeps the start and moves the end to cross; any other
                // value, such as the 0 passed by the trim loops, keeps the end and moves the
                // start. Length is then set to the length of the kept part. Example: start (0,0),
                // cross (5,0) and arg 1 give EndPoint (5,0) and Length 5.
                Line.EndPoint = cross;
                Line.Length = sp.Distance(cross);
            }
            else
            {
                // Example: ends (0,0) and (10,0), cross (5,0), arg 0. StartPoint becomes (5,0) and
                // Length is 5.
                Line.StartPoint = cross;
                Line.Length = ep.Distance(cross);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// xlineトリミング
        /// </summary>
        public void TrimmingXline(Point sp, Point ep, Point cross, bool epTrimming, Xline Xline)
        {
            // 引数に応じてトリミング
            if (epTrimming)
            {
                // Cutting the Vector side of a two-way Xline leaves a one-way ray that starts at
                // cross and points along the reversed Vector. Example: start (0,0), Vector (1,0),
                // cross (2,0) gives a start of (2,0) and Vector (-1,0).
                if (Xline.IsBoth)
                {
                    Xline.IsBoth = false;

                    Point point1 = -Xline.Vector;
                    Xline.Vector = point1;

                    Xline.StartPoint = cross;
                }

                else
                {
                    // A one-way Xline cut on its Vector side is replaced by a new Line from the
                    // Xline's start to cross. The new Line takes over the Xline's common members,
                    // and the Xline is deleted.
                    Line line = CreateEntity(typeof(Line)) as Line;
                    line.CopyCommonMember(Xline);

                    Point tmp = Xline.StartPoint;
                    line.StartPoint = tmp;
                    line.EndPoint = cross;
                    Xline.Delete();
                }
            }
            else
            {
                // In every other case the ray keeps its Vector and restarts at cross, and a
                // two-way Xline becomes one-way. With start (0,0), Vector (1,0) and cross (2,0),
                // only the part from (2,0) onward along +x remains.
                Xline.IsBoth = false;
                Xline.StartPoint = cross;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 暫定線トリミング
        /// </summary>
        public void TrimmingInterimLine(Point sp, Point ep, Point cross, bool epTrimming, InterimLine InterimLine)
        {
            // 引数に応じてトリミング
            if (InterimLine.Style == InterimLine.StyleFlags.Indefinite)
            {
                // Indefinite interim lines follow the Xline rules, with one difference: a one-way
                // line cut on its Vector side stays the same object instead of being replaced.
                if (epTrimming)
                {
                    if (InterimLine.IsBoth)
                    {
                        InterimLine.IsBoth = false;

                        Point point1 = -InterimLine.Vector;
                        InterimLine.Vector = point1;

                        InterimLine.StartPoint = cross;
                    }
                    else
                    {
                        // The line keeps its start, ends at cross, and switches to the Definition
                        // style, so later trims take the finite branch below.
                        InterimLine.EndPoint = cross;
                        InterimLine.Style = InterimLine.StyleFlags.Definition;
                    }
                }
                else
                {
                    InterimLine.IsBoth = false;
                    InterimLine.StartPoint = cross;
                }
            }
            else
            {
                // A finite interim line simply moves the chosen end to cross.
                if (epTrimming)
                {
                    InterimLine.EndPoint = cross;
                }
                else
                {
                    InterimLine.StartPoint = cross;
                }
            }

            GC.KeepAlive(this);
        }

        #endregion

    }
}
