/*
 * Trims or extends two straight entities (lines, arrowed lines, polylines, Xlines and interim
 * lines) so that they meet where they cross in XY. The framework calls OnInitialize and then
 * OnStart. OnSelectingEntity filters each pick, and once the shared selection holds two entries,
 * OnSelectChangedEntity runs TrimmingEntities between CancelUpdateEntities and
 * FlushUpdateEntities. When the picks came through a viewport, TrimmingEntities works in paper
 * coordinates: it reduces each entity to a two-point line, intersects the two lines and decides
 * which end of each to move. It then asks the overridable GetTrimmingOffset for a pull-back
 * distance and hands each entity to a type-specific Trimming method, which maps back to model
 * space and edits it. Back calls Undo while FlushCount is positive, Enter ends only when nothing
 * is picked, and a command started on a preselection ends after one trim.
 */
using System;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General {
    /// <summary>
    /// トリミング
    /// </summary>
    public class Trimming : Command {
        public enum TrimmingMode {
            Normal,  // 通常
            Radius,  // 半径指定
            Length,  // 長さ指定
        }
        #region メンバ変数
        /// <summary>
        /// Selection set given to OnInitialize and also assigned to SelectItem in OnStart.
        /// TrimmingEntities reads entries 0 and 1 (Entity, Viewport, SelectPaperPoint, Method), and
        /// the paths that finish a pair, change mode or end a self-made selection clear it.
        /// </summary>
        protected SelectEntity selectEntity;
        protected TrimmingMode trimmingMode;
        protected double trimmingLength;
        protected double crossOffset;
        #endregion
        #region 生成、消滅
        public Trimming() : base() {}
        #endregion
        #region Command メソッドのオーバーライド
        #region コマンドイベントのオーバーライド
        /// <summary>
        /// Static enabling test against the current selection. The command is enabled with an empty
        /// selection, where picks come later, or with exactly two entities. Each of the two must be
        /// exactly one of the five line types and must not be an InterimLine flagged IsCrossLine.
        /// One entity, three or more, any other type, or a cross-line interim line leaves it
        /// disabled.
        /// </summary>
        static public void OnCommandStatus(SelectEntity selectEntity, CommandStatus status) {
            status.Enabled = false;
            // GetType() equality is exact, so a class derived from one of these five types fails
            // the test; OnSelectingEntity applies the same rule to each pick.
            if ((selectEntity.Count <= 0)
                || ((selectEntity.Count == 2)
                    && ((selectEntity[0].Entity.GetType() == typeof(Line))
                        || (selectEntity[0].Entity.GetType() == typeof(LineArrowed))
                        || (selectEntity[0].Entity.GetType() == typeof(Polyline))
                        || (selectEntity[0].Entity.GetType() == typeof(Xline))
                        || (selectEntity[0].Entity.GetType() == typeof(InterimLine)))
                    && ((selectEntity[1].Entity.GetType() == typeof(Line))
                        || (selectEntity[1].Entity.GetType() == typeof(LineArrowed))
                        || (selectEntity[1].Entity.GetType() == typeof(Polyline))
                        || (selectEntity[1].Entity.GetType() == typeof(Xline))
                        || (selectEntity[1].Entity.GetType() == typeof(InterimLine)))
                    && !((selectEntity[0].Entity.GetType() == typeof(InterimLine))
                        && ((InterimLine)selectEntity[0].Entity).IsCrossLine)
                    && !((selectEntity[1].Entity.GetType() == typeof(InterimLine))
                        && ((InterimLine)selectEntity[1].Entity).IsCrossLine))) {
                status.Enabled = true;
            }
        }
        #endregion
        #region コマンド初期化・開始・終了イベントのオーバーライド
        /// <summary>
        /// コマンド初期化イベント
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            // ObjectStart records whether entities were preselected. If so, OnSelectChangedEntity
            // ends the command after one trim and OnEnd leaves the selection alone; otherwise the
            // command keeps trimming pair after pair.
            this.ObjectStart = (0 != selectEntity.Count);
            this.selectEntity = selectEntity;
            return true;
        }
        /// <summary>
        /// コマンド開始イベント
        /// </summary>
        public override void OnStart() {
            OperationMessage = "フィレットする直線を２本選択します";
            // Assigns the shared set as SelectItem, the same collection OnSelectChangedEntity
            // counts and TrimmingEntities reads.
            this.SelectItem = this.selectEntity;
        }
        /// <summary>
        /// コマンド終了イベント
        /// </summary>
        public override void OnEnd() {
            // Only a selection gathered by this command itself is cleared; a preselection passed
            // in at OnInitialize is left as it was.
            if (!this.ObjectStart) {
                this.selectEntity.Clear();
            }
            GC.KeepAlive(this);
        }
        #endregion
        #region モードイベントのオーバーライド
        /// <summary>
        /// モード変更イベント
        /// </summary>
        public override void OnModeChanged() {
            // Dropping any half-made pair on a mode change means the next two picks always form a
            // fresh pair.
            selectEntity.Clear();
            GC.KeepAlive(this);
        }
        #endregion
        #region Enter イベントのオーバーライド
        /// <summary>
        /// Enterキーイベント
        /// </summary>
        public override void OnEnter() {
            // With one entity already picked, Enter does nothing, so a pending first pick must be
            // completed or backed out; OnEnterStatus reports the same condition.
            if (selectEntity.Count == 0) {
                this.CommandEnd();
            }
        }
        /// <summary>
        /// Enter イベントから呼ばれるコマンド状態更新イベント
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status) {
            status.Enabled = (selectEntity.Count == 0) ? true : false;
            GC.KeepAlive(this);
        }
        #endregion
        #region Back イベントのオーバーライド
        /// <summary>
        /// Backキーイベント
        /// </summary>
        public override void OnBack() {
            // When FlushCount is positive, Back calls Undo; otherwise it ends the command.
            // OnBackStatus keeps Back enabled in both cases.
            if (this.FlushCount > 0) {
                this.Undo();
            } else {
                this.CommandEnd();
            }
        }
        /// <summary>
        /// Back イベントから呼ばれるコマンド状態更新イベント
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        #endregion
        #region 選択イベントのオーバーライド
        /// <summary>
        /// 選択イベント
        /// </summary>
        public override void OnSelectChangedEntity() {
            // Runs on every selection change, but the trim waits for the second entity. Example:
            // the first pick gives Count 1 and nothing happens; the second gives Count 2, the pair
            // is trimmed and then cleared, so the next pick starts a new pair.
            if (selectEntity.Count > 1) {
                // TrimmingEntities edits entities between these two calls; its early returns (no
                // crossing, fewer than two polyline vertices, unsupported polyline case) reach the
                // flush without any edit.
                CancelUpdateEntities();
                TrimmingEntities();
                FlushUpdateEntities();
                selectEntity.Clear();
                // A preselected pair is used once, so the command ends; without preselection it
                // waits for another pair.
                if (this.ObjectStart) {
                    this.CommandEnd();
                }
            }
        }
        #endregion
        #region チェックイベントのオーバーライド
        /// <summary>
        /// 選択チェックイベント
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity) {
            // Pick filter, where returning false rejects the entity. The type test is exact,
            // matching OnCommandStatus, so only these five classes pass.
            if ((entity.GetType() != typeof(Line))
                && (entity.GetType() != typeof(LineArrowed))
                && (entity.GetType() != typeof(Polyline))
                && (entity.GetType() != typeof(Xline))
                && (entity.GetType() != typeof(InterimLine))) {
                return (false);
            }
            // Cross-line interim lines pass the type test but are refused here, as in
            // OnCommandStatus.
            if ((entity.GetType() == typeof(InterimLine))
                && ((InterimLine)entity).IsCrossLine) {
                GC.KeepAlive(this);
                return (false);
            }
            return (true);
        }
        #endregion
        #endregion
        #region トリミングの仮想関数
        /// <summary>
        /// Hook for the distance by which each trimmed end is pulled back from the crossing; it is
        /// in paper units when a viewport is involved. It receives both reduced lines, each ordered
        /// from its kept side toward its moving end, plus the crossing. The base returns 0, so ends
        /// land on the crossing. The Trimming methods divide the value by viewport.TransformScale,
        /// so 2 at scale 0.5 becomes 4 model units.
        /// </summary>
        protected virtual double GetTrimmingOffset(Point sp1, Point ep1, Point sp2, Point ep2, Point cross, Viewport viewport, SelectEntity selectEntity) {
            return (0);
        }
        #endregion
        #region トリミング処理
        /// <summary>
        /// トリミング処理
        /// </summary>
        protected void TrimmingEntities() {
            int i;
            // The second pick's viewport is used for both entities. When it is null, every
            // calculation stays in model coordinates; otherwise geometry is converted to paper
            // space to match SelectPaperPoint.
            ValleLia.Drawing.Viewport viewport = this.selectEntity[1].Viewport;
            bool[] isFarDistance = new bool[2];
            Point[] passPoint = new Point[2];
            Point[] selectPoint = new Point[2];
            Point[] selectPaperPoints = new Point[2];
            i = 0;
            // First pass: reduce each entity to two points on its carrier line, passPoint and
            // selectPoint. isFarDistance[i] starts true, meaning the points follow the entity's
            // own start-to-end order; only a polyline whose last segment is nearer the pick sets
            // it false.
            do {        // パラメータの作成
                isFarDistance[i] = true;
                Point selPoint, eqPoint;
                Point selectPaperPoint = this.selectEntity[i].SelectPaperPoint;
                selectPaperPoints[i] = selectPaperPoint;
                // Line and LineArrowed supply their start and end points directly, converted to
                // paper when a viewport exists.
                if (this.selectEntity[i].Entity.GetType() == typeof(Line)) {
                    Line line1 = (Line)(this.selectEntity[i].Entity);
                    eqPoint = line1.StartPoint;
                    passPoint[i] = eqPoint;
                    selPoint = line1.EndPoint;
                    selectPoint[i] = selPoint;
                    if (viewport != null) {
                        eqPoint = viewport.PointToPaper(passPoint[i]);
                        passPoint[i] = eqPoint;
                        selPoint = viewport.PointToPaper(selectPoint[i]);
                        selectPoint[i] = selPoint;
                    }
                } else if (this.selectEntity[i].Entity.GetType() == typeof(LineArrowed)) {
                    LineArrowed linearrowed1 = (LineArrowed)(this.selectEntity[i].Entity);
                    eqPoint = linearrowed1.StartPoint;
                    passPoint[i] = eqPoint;
                    selPoint = linearrowed1.EndPoint;
                    selectPoint[i] = selPoint;
                    if (viewport != null) {
                        eqPoint = viewport.PointToPaper(passPoint[i]);
                        passPoint[i] = eqPoint;
                        selPoint = viewport.PointToPaper(selectPoint[i]);
                        selectPoint[i] = selPoint;
                    }
                } else if (this.selectEntity[i].Entity.GetType() == typeof(Xline)) {
                    // An Xline has no end point, so its second point is StartPoint + Vector, which
                    // is enough to fix its direction for the crossing.
                    Xline xline1 = (Xline)(this.selectEntity[i].Entity);
                    eqPoint = xline1.StartPoint;
                    passPoint[i] = eqPoint;
                    Point vector = xline1.Vector;
                    selPoint = xline1.StartPoint + vector;
                    selectPoint[i] = selPoint;
                    if (viewport != null) {
                        eqPoint = viewport.PointToPaper(passPoint[i]);
                        passPoint[i] = eqPoint;
                        selPoint = viewport.PointToPaper(selectPoint[i]);
                        selectPoint[i] = selPoint;
                    }
                } else if (this.selectEntity[i].Entity.GetType() == typeof(InterimLine)) {
                    InterimLine interimLine1 = (InterimLine)(this.selectEntity[i].Entity);
                    // An infinite interim line is reduced like an Xline, a finite one like a Line.
                    if (interimLine1.Style == InterimLine.StyleFlags.Infinite) {
                        eqPoint = interimLine1.StartPoint;
                        passPoint[i] = eqPoint;
                        Point vector = interimLine1.Vector;
                        selPoint = interimLine1.StartPoint + vector;
                        selectPoint[i] = selPoint;
                        if (viewport != null) {
                            eqPoint = viewport.PointToPaper(passPoint[i]);
                            passPoint[i] = eqPoint;
                            selPoint = viewport.PointToPaper(selectPoint[i]);
                            selectPoint[i] = selPoint;
                        }
                    } else {
                        eqPoint = interimLine1.StartPoint;
                        passPoint[i] = eqPoint;
                        selPoint = interimLine1.EndPoint;
                        selectPoint[i] = selPoint;
                        if (viewport != null) {
                            eqPoint = viewport.PointToPaper(passPoint[i]);
                            passPoint[i] = eqPoint;
                            selPoint = viewport.PointToPaper(selectPoint[i]);
                            selectPoint[i] = selPoint;
                        }
                    }
                } else if (this.selectEntity[i].Entity.GetType() == typeof(Polyline)) {
                    Polyline polyLine1 = (Polyline)(this.selectEntity[i].Entity);
                    // A polyline is represented by its first segment. With fewer than two vertices
                    // there is no line, so the method returns before anything is edited.
                    if (polyLine1.Count >= 2) {
                        eqPoint = polyLine1.get_PassPoint(0);
                        passPoint[i] = eqPoint;
                        selPoint = polyLine1.get_PassPoint(1);
                        selectPoint[i] = selPoint;
                        if (viewport != null) {
                            eqPoint = viewport.PointToPaper(passPoint[i]);
                            passPoint[i] = eqPoint;
                            selPoint = viewport.PointToPaper(selectPoint[i]);
                            selectPoint[i] = selPoint;
                        }
                        // With three or more vertices, the last segment is a candidate too, and
                        // whichever of the two lies nearer the pick wins. Example: vertices
                        // (0,0),(10,0),(10,10) and pick (10,6). The first segment's distance is 6
                        // and the last's is 0, so the last segment is used with passPoint (10,10),
                        // selectPoint (10,0) and isFarDistance false.
                        if (polyLine1.Count > 2) {
                            selPoint = polyLine1.get_PassPoint(polyLine1.Count - 1);
                            Point point = polyLine1.get_PassPoint(polyLine1.Count - 2);
                            if (viewport != null) {
                                selPoint = viewport.PointToPaper(selPoint);
                                point = viewport.PointToPaper(point);
                            }
                            double distance0 = ValleLia.Math.Line.DistanceXY(passPoint[i], selectPoint[i], selectPaperPoints[i]);
                            double distance1 = ValleLia.Math.Line.DistanceXY(selPoint, point, selectPaperPoints[i]);
                            // Equal distances keep the first segment.
                            if (distance0 > distance1) {
                                isFarDistance[i] = false;
                                passPoint[i] = selPoint;
                                selectPoint[i] = point;
                            }
                        }
                    } else {
                        GC.KeepAlive(this);
                        return;
                    }
                } else {
                    GC.KeepAlive(this);
                    return;
                }
            } while (++i < 2);
            Point crossPoint = new Point();
            // The crossing is taken in XY between the carrier lines, not the segments, so it may
            // lie beyond an end, which then gets extended. When GetCrossPointXY returns false,
            // nothing is edited.
            if (!ValleLia.Math.Line.GetCrossPointXY(passPoint[0], selectPoint[0], passPoint[1], selectPoint[1], ref crossPoint)) {
                GC.KeepAlive(this);
                return;
            }
            bool[] isCrossEnd = new bool[2];
            double[] distance = new double[2];
            double[] projInter = new double[2];
            i = 0;
            do {        // 始点終点の区別（交点～片始点間の距離を算出し、大きな方を終点と判定
                // Second pass. isCrossEnd[i] true moves the entity's end side to the crossing and
                // keeps its start side; false moves the start side. projInter is the crossing's
                // parameter along passPoint→selectPoint (0 at passPoint, 1 at selectPoint).
                // distance is the pick's parameter along passPoint→crossing, so a value above 1
                // puts the pick beyond the crossing.
                distance[i] = ValleLia.Math.Line.GetProjectInterpolaterXY(passPoint[i], crossPoint, selectPaperPoints[i]);
                projInter[i] = ValleLia.Math.Line.GetProjectInterpolaterXY(passPoint[i], selectPoint[i], crossPoint);
                if ((this.selectEntity[i].Entity.GetType() == typeof(Line)) 
                    || (this.selectEntity[i].Entity.GetType() == typeof(LineArrowed))) {
                    // SelectMethod.Start with the crossing inside the segment keeps the longer
                    // piece. A crossing at 0.3 gives false, so the start moves and 0.3..1 remains;
                    // at 0.7 the end moves instead.
                    if (this.selectEntity[i].Method == SelectedEntity.SelectMethod.Start) {
                        double pos = projInter[i];
                        if ((pos > 0) && (pos < 1)) {
                            if (pos < 0.5) {
                                isCrossEnd[i] = false;
                            } else {
                                isCrossEnd[i] = true;
                            }
                            continue;
                        }
                    }
                    {
                        // A crossing before the start (pos <= 0) extends the start, and one past
                        // the end extends the end. Inside the segment, the side holding the pick
                        // is kept. Example: line (0,0)-(10,0), crossing at x=4, pick at x=7: pos
                        // is 0.4 and distance is 7/4 = 1.75 > 1, so the start moves to x=4 and
                        // 4..10 remains.
                        double pos = projInter[i];
                        if (pos <= 0) {
                            isCrossEnd[i] = false;
                        } else if (pos >= 1) {
                            isCrossEnd[i] = true;
                        } else if (distance[i] > 1) {
                            isCrossEnd[i] = false;
                        } else {
                            isCrossEnd[i] = true;
                        }
                    }
                } else if (this.selectEntity[i].Entity.GetType() == typeof(Xline)) {
                    Xline xline1 = (Xline)(this.selectEntity[i].Entity);
                    // An Xline picked with SelectMethod.Start always has its start moved.
                    if (this.selectEntity[i].Method == SelectedEntity.SelectMethod.Start) {
                        isCrossEnd[i] = false;
                    } else {
                        // Otherwise, the unit direction u from the crossing to the pick is
                        // compared with +Vector and -Vector. Because |u-v| < |u+v| exactly when
                        // u·v > 0, a pick on the Vector side gives false, which moves the start to
                        // the crossing and keeps the forward part.
                        Point para1 = selectPaperPoints[i] - crossPoint;
                        Point paraU1 = para1.UnitVectorXY();
                        Point vec1;
                        if (viewport != null) {
                            vec1 = xline1.Vector;
                            vec1 = viewport.VectorToPaper(vec1);
                        } else {
                            vec1 = xline1.Vector;
                        }
                        Point vec2 = -vec1;
                        double dist0 = paraU1.DistanceXY(vec1);
                        double dist1 = paraU1.DistanceXY(vec2);
                        if (dist0 < dist1) {
                            isCrossEnd[i] = false;
                        } else {
                            isCrossEnd[i] = true;
                        }
                    }
                } else if (this.selectEntity[i].Entity.GetType() == typeof(InterimLine)) {
                    InterimLine interimLine1 = (InterimLine)(this.selectEntity[i].Entity);
                    if (this.selectEntity[i].Method == SelectedEntity.SelectMethod.Start) {
                        if (interimLine1.Style == InterimLine.StyleFlags.Infinite) {
                            isCrossEnd[i] = false;
                        } else {
                            // For a finite interim line picked by Start, the end farther from the
                            // crossing is kept. A crossing 8 from the start and 2 from the end
                            // gives true, so the end moves.
                            if (crossPoint.DistanceXY(passPoint[i]) > crossPoint.DistanceXY(selectPoint[i])) {
                                isCrossEnd[i] = true;
                            } else {
                                isCrossEnd[i] = false;
                            }
                        }
                    } else {
                        Point para1 = selectPaperPoints[i] - crossPoint;
                        Point paraU1 = para1.UnitVectorXY();
                        if (interimLine1.Style == InterimLine.StyleFlags.Infinite) {
                            Point vec1;
                            if (viewport != null) {
                                vec1 = interimLine1.Vector;
                                vec1 = viewport.VectorToPaper(vec1);
                            } else {
                                vec1 = interimLine1.Vector;
                            }
                            Point vec2 = -vec1;
                            double dist0 = paraU1.DistanceXY(vec1);
                            double dist1 = paraU1.DistanceXY(vec2);
                            if (dist0 < dist1) {
                                isCrossEnd[i] = false;
                            } else {
                                isCrossEnd[i] = true;
                            }
                        } else {
                            // A finite interim line uses its unit start-to-end direction in place
                            // of Vector; the side test is the same as for infinite lines.
                            Point vec1;
                            if (viewport != null) {
                                vec1 = interimLine1.StartPoint;
                                vec1 = viewport.PointToPaper(vec1);
                                Point endPoint = interimLine1.EndPoint;
                                vec1 = viewport.PointToPaper(endPoint) - vec1;
                                vec1 = vec1.UnitVectorXY();
                            } else {
                                vec1 = interimLine1.StartPoint;
                                vec1 = interimLine1.EndPoint - vec1;
                                vec1 = vec1.UnitVectorXY();
                            }
                            Point vec2 = -vec1;
                            double dist0 = paraU1.DistanceXY(vec1);
                            double dist1 = paraU1.DistanceXY(vec2);
                            if (dist0 < dist1) {
                                isCrossEnd[i] = false;
                            } else {
                                isCrossEnd[i] = true;
                            }
                        }
                    }
                } else if (this.selectEntity[i].Entity.GetType() == typeof(Polyline)) {
                    Polyline polyLine1 = (Polyline)(this.selectEntity[i].Entity);
                    // A multi-vertex polyline whose crossing falls past the inner vertex of the
                    // chosen end segment is left alone. This return comes before any entity is
                    // edited, because edits happen only in the final loop.
                    if ((polyLine1.Count > 2) && (projInter[i] > 1)) {
                        return;
                    } else {
                        // Copies of the vertices are moved to paper space so that lengths compare
                        // with the paper crossing; the polyline itself is not changed here.
                        PointArray pointArray1 = new PointArray();
                        pointArray1.Add(polyLine1.Points);
                        if (viewport != null) {
                            int j = 0;
                            if (0 < pointArray1.Count) {
                                do {
                                    Point pt0 = pointArray1[j];
                                    Point pt1 = viewport.PointToPaper(pt0);
                                    pointArray1[j] = pt1;
                                } while (++j < pointArray1.Count);
                            }
                        }
                        // isFarDistance true means the first segment, with the same rules as a
                        // Line. For SelectMethod.Start inside the segment, the test weighs vertex
                        // 0 to the crossing against the crossing to vertex 1 plus every later
                        // segment, and the shorter side is removed.
                        if (isFarDistance[i]) {
                            if (this.selectEntity[i].Method == SelectedEntity.SelectMethod.Start) {
                                double pos = projInter[i];
                                if ((pos > 0) && (pos < 1)) {
                                    double startDist = new ValleLia.Math.Line(pointArray1[0], crossPoint).Length();
                                    double endDist = new ValleLia.Math.Line(crossPoint, pointArray1[1]).Length();
                                    int j = 1;
                                    if (1 < (pointArray1.Count - 1)) {
                                        do {
                                            Point pt1 = pointArray1[j + 1];
                                            Point pt0 = pointArray1[j];
                                            endDist += new ValleLia.Math.Line(pt0, pt1).Length();
                                        } while (++j < (pointArray1.Count - 1));
                                    }
                                    if (startDist < endDist) {
                                        isCrossEnd[i] = false;
                                        continue;
                                    }
                                    isCrossEnd[i] = true;
                                    continue;
                                }
                            }
                            {
                                double pos = projInter[i];
                                if (pos <= 0) {
                                    isCrossEnd[i] = false;
                                } else if (pos >= 1) {
                                    isCrossEnd[i] = true;
                                } else if (distance[i] > 1) {
                                    isCrossEnd[i] = false;
                                } else {
                                    isCrossEnd[i] = true;
                                }
                            }
                        } else {
                            // For the last segment, passPoint is the last vertex, so the meaning
                            // flips and true moves the polyline's end. The Start case weighs the
                            // last vertex to the crossing against the crossing back through every
                            // earlier vertex to vertex 0.
                            if (this.selectEntity[i].Method == SelectedEntity.SelectMethod.Start) {
                                double pos = projInter[i];
                                if ((pos > 0) && (pos < 1)) {
                                    double startDist = new ValleLia.Math.Line(pointArray1[pointArray1.Count - 1], crossPoint).Length();
                                    double endDist = new ValleLia.Math.Line(crossPoint,pointArray1[pointArray1.Count - 2]).Length();
                                    int j = pointArray1.Count - 2;
                                    if (j > 0) {
                                        do {
                                            Point pt1 = pointArray1[j - 1];
                                            Point pt0 = pointArray1[j];
                                            endDist += new ValleLia.Math.Line(pt0,pt1).Length();
                                        } while (--j > 0);
                                    }
                                    if (startDist < endDist) {
                                        isCrossEnd[i] = true;
                                        continue;
                                    }
                                    isCrossEnd[i] = false;
                                    continue;
                                }
                            }
                            {
                                // Same rule as for a Line with the results inverted, because pos
                                // runs from the last vertex toward the second to last.
                                double pos = projInter[i];
                                if (pos <= 0) {
                                    isCrossEnd[i] = true;
                                } else if (pos >= 1) {
                                    isCrossEnd[i] = false;
                                } else if (distance[i] > 1) {
                                    isCrossEnd[i] = true;
                                } else {
                                    isCrossEnd[i] = false;
                                }
                            }
                        }
                    }
                }
            } while (++i < 2);
            Point crossStartPoint = new Point();
            Point crossEndPoint = new Point();
            Point useStartPoint = new Point();
            Point useEndPoint = new Point();
            // Orders each reduced line from its kept side to the side being moved, which is the
            // order GetTrimmingOffset receives. A plain entity with isCrossEnd true keeps (pass,
            // select), and false swaps them. For a last-segment polyline, where isFarDistance is
            // false, the test flips, so isCrossEnd true gives (second to last, last vertex).
            if (isCrossEnd[0] == isFarDistance[0]) {
                crossStartPoint = passPoint[0];
                crossEndPoint = selectPoint[0];
            } else {
                crossStartPoint = selectPoint[0];
                crossEndPoint = passPoint[0];
            }
            if (isCrossEnd[1] == isFarDistance[1]) {
                useStartPoint = passPoint[1];
                useEndPoint = selectPoint[1];
            } else {
                useStartPoint = selectPoint[1];
                useEndPoint = passPoint[1];
            }
            // The offset is computed once for the pair, so both entities are pulled back by the
            // same amount.
            double trimmingOffset = GetTrimmingOffset(crossStartPoint, crossEndPoint, useStartPoint, useEndPoint, crossPoint, viewport, selectEntity);
            i = 0;
            // Third pass: each entity is edited in model space by the method for its type; only
            // this loop changes entities.
            do {
                if (this.selectEntity[i].Entity.GetType() == typeof(Line)) {
                    Line line1 = (Line)(this.selectEntity[i].Entity);
                    TrimmingLine(line1, viewport, crossPoint, isCrossEnd[i], trimmingOffset);
                } else if (this.selectEntity[i].Entity.GetType() == typeof(LineArrowed)) {
                    LineArrowed linearrowed1 = (LineArrowed)(this.selectEntity[i].Entity);
                    TrimmingLineArrowed(linearrowed1, viewport, crossPoint, isCrossEnd[i], trimmingOffset);
                } else if (this.selectEntity[i].Entity.GetType() == typeof(Xline)) {
                    Xline xline1 = (Xline)(this.selectEntity[i].Entity);
                    TrimmingXline(xline1, viewport, crossPoint, isCrossEnd[i], trimmingOffset);
                } else if (this.selectEntity[i].Entity.GetType() == typeof(InterimLine)) {
                    InterimLine interim1 = (InterimLine)(this.selectEntity[i].Entity);
                    TrimmingInterimLine(interim1, viewport, crossPoint, isCrossEnd[i], trimmingOffset);
                } else if (this.selectEntity[i].Entity.GetType() == typeof(Polyline)) {
                    Polyline polyLine1 = (Polyline)(this.selectEntity[i].Entity);
                    if ((polyLine1.Count > 2) && (projInter[i] > 1)) {
                        return;
                    } else {
                        if (isFarDistance[i]) {
                            // isFarDistance chooses whether the polyline's first or last segment
                            // is trimmed; i ^ 1 maps 0 to 1 and 1 to 0 to pass the other entity's
                            // flag.
                            TrimmingStartOfLines(polyLine1, viewport, crossPoint, isCrossEnd[i], isFarDistance[i ^ 1], trimmingOffset);
                        } else {
                            TrimmingEndOfLines(polyLine1, viewport, crossPoint, isCrossEnd[i], isFarDistance[i ^ 1], trimmingOffset);
                        }
                    }
                }
            } while (++i < 2);
        }
        #endregion
        #region トリミング処理
        /// <summary>
        /// 直線のトリミング処理
        /// </summary>
        /// <param name="line"></param>
        /// <param name="viewport"></param>
        /// <param name="crossPoint"></param>
        /// <param name="isCrossEnd"></param>
        /// <param name="trimmingOffset"></param>
        protected void TrimmingLine(Line line, Viewport viewport, Point crossPoint, bool isCrossEnd, double trimmingOffset) {
            // lineVector becomes the normal of a plane through the line, and obj2Dir is the
            // direction passed to Plane.Project for the new end. Without a viewport both stay Z,
            // giving a plane of normal Z through StartPoint.
            Point lineVector = Point.ZVector;
            Point lineDir = line.Vector;
            Point obj2Dir = ValleLia.Math.Point.ZVector;
            Point crosPoint = crossPoint;
            double offset = trimmingOffset;
            if (viewport != null) {
                Point viewVector = viewport.Vector;
                // The plane normal is the cross product of the line with the view direction. A
                // line parallel to the view would make that product degenerate, so the view's Y
                // axis is used instead.
                if (lineDir.IsParallel(viewVector)) {
                    Point viewYVector = viewport.YVector;
                    lineVector = Point.Cross(line.Vector, viewYVector);
                } else {
                    Point viewVecter = viewport.Vector;
                    lineVector = Point.Cross(line.Vector,viewVecter);
                }
                // The direction is unitized in paper XY and mapped back to model space, so the
                // offset scaled by TransformScale corresponds to the paper distance given. The
                // paper crossing is likewise mapped back to model coordinates.
                obj2Dir = viewport.Normal;
                Point pPoint = viewport.VectorToPaper(lineDir);
                lineDir = pPoint.UnitVectorXY();
                crosPoint = viewport.PointToModel(crossPoint);
                offset = trimmingOffset / viewport.TransformScale;
                lineDir = viewport.VectorToModel(lineDir);
            }
            // The target point is projected onto the plane through StartPoint with obj2Dir, which
            // ties the new end to the line's plane rather than to the raw mapped crossing.
            Plane plane = new Plane();
            Point plPoint = line.StartPoint;
            plane.Point = plPoint;
            plane.Normal = lineVector;
            // Moving the end subtracts lineDir*offset and moving the start adds it; with the base
            // offset 0 either lands on the projected crossing.
            if (isCrossEnd) {
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint - tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                line.EndPoint = proPoint;
            } else {
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint + tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                line.StartPoint = proPoint;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 矢付き直線のトリミング処理
        /// </summary>
        /// <param name="linearrowed"></param>
        /// <param name="viewport"></param>
        /// <param name="crossPoint"></param>
        /// <param name="isCrossEnd"></param>
        /// <param name="trimmingOffset"></param>
        protected void TrimmingLineArrowed(LineArrowed linearrowed, Viewport viewport, Point crossPoint, bool isCrossEnd, double trimmingOffset) {
            Point lineVector = Point.ZVector;
            Point lineDir = linearrowed.Vector;
            Point obj2Dir = ValleLia.Math.Point.ZVector;
            Point crosPoint = crossPoint;
            double offset = trimmingOffset;
            if (viewport != null) {
                Point viewVector = viewport.Vector;
                if (lineDir.IsParallel(viewVector)) {
                    Point viewYVector = viewport.YVector;
                    lineVector = Point.Cross(linearrowed.Vector, viewYVector);
                } else {
                    Point viewVecter = viewport.Vector;
                    lineVector = Point.Cross(linearrowed.Vector,viewVecter);
                }
                obj2Dir = viewport.Normal;
                Point pPoint = viewport.VectorToPaper(lineDir);
                lineDir = pPoint.UnitVectorXY();
                crosPoint = viewport.PointToModel(crossPoint);
                offset = trimmingOffset / viewport.TransformScale;
                lineDir = viewport.VectorToModel(lineDir);
            }
            Plane plane = new Plane();
            Point plPoint = linearrowed.StartPoint;
            plane.Point = plPoint;
            plane.Normal = lineVector;
            if (isCrossEnd) {
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint - tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                linearrowed.EndPoint = proPoint;
                // The arrow mark on the trimmed end is removed; the other end keeps its arrow.
                linearrowed.ArrowTypeE = EdgeMark.Type.None;
            } else {
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint + tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                linearrowed.StartPoint = proPoint;
                linearrowed.ArrowTypeS = EdgeMark.Type.None;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// XLineのトリミング処理
        /// </summary>
        /// <param name="xline"></param>
        /// <param name="viewport"></param>
        /// <param name="crossPoint"></param>
        /// <param name="isCrossEnd"></param>
        /// <param name="trimmingOffset"></param>
        protected void TrimmingXline(Xline xline,  Viewport viewport, Point crossPoint, bool isCrossEnd, double trimmingOffset) {
            Point lineVector = Point.ZVector;
            Point lineDir = xline.Vector;
            Point obj2Dir = ValleLia.Math.Point.ZVector;
            Point crosPoint = crossPoint;
            double offset = trimmingOffset;
            if (viewport != null) {
                Point viewVector = viewport.Vector;
                if (lineDir.IsParallel(viewVector)) {
                    Point viewYVector = viewport.YVector;
                    lineVector = Point.Cross(xline.Vector, viewYVector);
                } else {
                    Point viewVecter = viewport.Vector;
                    lineVector = Point.Cross(xline.Vector,viewVecter);
                }
                obj2Dir = viewport.Normal;
                Point pPoint = viewport.VectorToPaper(lineDir);
                lineDir = pPoint.UnitVectorXY();
                crosPoint = viewport.PointToModel(crossPoint);
                offset = trimmingOffset / viewport.TransformScale;
                lineDir = viewport.VectorToModel(lineDir);
            }
            Plane plane = new Plane();
            Point plPoint = xline.StartPoint;
            plane.Point = plPoint;
            plane.Normal = lineVector;
            if (isCrossEnd) {
                // For an Xline flagged IsBoth, moving its end keeps the side opposite Vector. The
                // start goes to the crossing and Vector is reversed, leaving a one-way Xline
                // pointing back over the kept part.
                if (xline.IsBoth) {
                    Point tVector = lineDir * offset;
                    Point movePoint = crosPoint - tVector;
                    Point proPoint = plane.Project(movePoint, obj2Dir);
                    xline.StartPoint = proPoint;
                    Point startVector = xline.Vector * -1.0;
                    xline.Vector = startVector;
                    xline.IsBoth = false;
                } else {
                    // A one-way Xline whose forward part is cut becomes finite. A new Line copies
                    // its common members and runs from the Xline's StartPoint to the crossing, and
                    // then the Xline is deleted.
                    Line line = (Line)CreateEntity(typeof(Line));
                    line.CopyCommonMember(xline);
                    Point xlineStartPoint = xline.StartPoint;
                    line.StartPoint = xlineStartPoint;
                    Point tVector = lineDir * offset;
                    Point movePoint = crosPoint - tVector;
                    Point proPoint = plane.Project(movePoint, obj2Dir);
                    line.EndPoint = proPoint;
                    xline.Delete();
                }
            } else {
                // Keeping the forward side moves the start to the crossing and clears IsBoth, so a
                // two-way Xline becomes one-way.
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint + tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                xline.StartPoint = proPoint;
                xline.IsBoth = false;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// InterimLineのトリミング処理
        /// </summary>
        /// <param name="interimline"></param>
        /// <param name="viewport"></param>
        /// <param name="crossPoint"></param>
        /// <param name="isCrossEnd"></param>
        /// <param name="trimmingOffset"></param>
        protected void TrimmingInterimLine(InterimLine interimline, Viewport viewport, Point crossPoint, bool isCrossEnd, double trimmingOffset) {
            Point lineVector = Point.ZVector;
            Point lineDir = interimline.Vector;
            Point obj2Dir = ValleLia.Math.Point.ZVector;
            Point crosPoint = crossPoint;
            double offset = trimmingOffset;
            if (viewport != null) {
                Point viewVector = viewport.Vector;
                if (lineDir.IsParallel(viewVector)) {
                    Point viewYVector = viewport.YVector;
                    lineVector = Point.Cross(interimline.Vector, viewYVector);
                } else {
                    Point viewVecter = viewport.Vector;
                    lineVector = Point.Cross(interimline.Vector,viewVecter);
                }
                obj2Dir = viewport.Normal;
                Point pPoint = viewport.VectorToPaper(lineDir);
                lineDir = pPoint.UnitVectorXY();
                crosPoint = viewport.PointToModel(crossPoint);
                offset = trimmingOffset / viewport.TransformScale;
                lineDir = viewport.VectorToModel(lineDir);
            }
            Plane plane = new Plane();
            Point plPoint = interimline.StartPoint;
            plane.Point = plPoint;
            plane.Normal = lineVector;
            // Infinite interim lines follow the Xline rules, except that a cut one-way line is
            // switched to Finite in place rather than replaced; finite ones behave like a Line.
            if (interimline.Style == InterimLine.StyleFlags.Infinite) {
                if (isCrossEnd) {
                    if (interimline.IsBoth) {
                        Point tVector = lineDir * offset;
                        Point movePoint = crosPoint - tVector;
                        Point proPoint = plane.Project(movePoint, obj2Dir);
                        interimline.StartPoint = proPoint;
                        Point startVector = interimline.Vector * -1.0;
                        interimline.Vector = startVector;
                        interimline.IsBoth = false;
                    } else {
                        interimline.Style = InterimLine.StyleFlags.Finite;
                        Point tVector = lineDir * offset;
                        Point movePoint = crosPoint - tVector;
                        Point proPoint = plane.Project(movePoint, obj2Dir);
                        interimline.EndPoint = proPoint;
                    }
                } else {
                    Point tVector = lineDir * offset;
                    Point movePoint = crosPoint + tVector;
                    Point proPoint = plane.Project(movePoint, obj2Dir);
                    interimline.StartPoint = proPoint;
                    interimline.IsBoth = false;
                }
            } else {
                if (isCrossEnd) {
                    Point tVector = lineDir * offset;
                    Point movePoint = crosPoint - tVector;
                    Point proPoint = plane.Project(movePoint, obj2Dir);
                    interimline.EndPoint = proPoint;
                } else {
                    Point tVector = lineDir * offset;
                    Point movePoint = crosPoint + tVector;
                    Point proPoint = plane.Project(movePoint, obj2Dir);
                    interimline.StartPoint = proPoint;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ポリラインの始点側のトリミング処理
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="viewport"></param>
        /// <param name="crossPoint"></param>
        /// <param name="isCrossEnd"></param>
        /// <param name="isOtherStartLine"></param>
        /// <param name="trimmingOffset"></param>
        protected void TrimmingStartOfLines(Polyline polyline, Viewport viewport, Point crossPoint, bool isCrossEnd, bool isOtherStartLine, double trimmingOffset) {
            Point lineVector = Point.ZVector;
            Point obj2Dir = ValleLia.Math.Point.ZVector;
            Point crosPoint = crossPoint;
            Point passPoint;
            // lineDir runs in paper space from a reference vertex toward the crossing: the start
            // vertex when the tail is cut, vertex 1 when the start moves. Subtracting
            // lineDir*offset then pulls the new point back toward that vertex.
            if (isCrossEnd) {
                passPoint = polyline.StartPoint;
            } else {
                passPoint = polyline.get_PassPoint(1);
            }
            Point pasPoint = passPoint;
            if (viewport != null) {
                pasPoint = viewport.PointToPaper(passPoint);
            }
            Point diffVector = crossPoint - pasPoint;
            Point lineDir = diffVector.UnitVectorXY();
            double offset = trimmingOffset;
            if (viewport != null) {
                // The projection plane is built from the first segment, vertex 0 to vertex 1;
                // TrimmingEntities already required at least two vertices.
                Point end = polyline.Points[1];
                Point start = polyline.StartPoint;
                ValleLia.Math.Line line = new ValleLia.Math.Line(start, end);
                Point obj1Dir = line.Vector;
                Point viewVector = viewport.Vector;
                if (obj1Dir.IsParallel(viewVector)) {
                    Point viewYVector = viewport.YVector;
                    lineVector = Point.Cross(line.Vector, viewYVector);
                } else {
                    Point viewVecter = viewport.Vector;
                    lineVector = Point.Cross(line.Vector,viewVecter);
                }
                obj2Dir = viewport.Normal;
                crosPoint = viewport.PointToModel(crossPoint);
                offset = trimmingOffset / viewport.TransformScale;
                lineDir = viewport.VectorToModel(lineDir);
            }
            Plane plane = new Plane();
            Point plPoint = polyline.StartPoint;
            plane.Point = plPoint;
            plane.Normal = lineVector;
            // Keeping the start side discards everything after the first segment, so the polyline
            // is rebuilt as its first vertex and the trimmed point. Example: (0,0),(10,0),(10,10)
            // crossing at (4,0) becomes (0,0),(4,0).
            if (isCrossEnd) {
                Point firstPoint = polyline.StartPoint;
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint - tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                polyline.ClearPoints();
                polyline.Add(firstPoint);
                polyline.Add(proPoint);
            } else {
                // Keeping the rest moves only vertex 0; every other vertex stays.
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint - tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                polyline.StartPoint = proPoint;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ポリラインの終点側のトリミング処理
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="viewport"></param>
        /// <param name="crossPoint"></param>
        /// <param name="isCrossEnd"></param>
        /// <param name="isOtherStartLine"></param>
        /// <param name="trimmingOffset"></param>
        protected void TrimmingEndOfLines(Polyline polyline, Viewport viewport, Point crossPoint, bool isCrossEnd, bool isOtherStartLine, double trimmingOffset) {
            Point lineVector = Point.ZVector;
            Point obj2Dir = ValleLia.Math.Point.ZVector;
            Point crosPoint = crossPoint;
            Point passPoint;
            // Mirror of TrimmingStartOfLines on the last segment. The reference vertex is the
            // second to last when the end moves, and the last vertex when the head is cut.
            if (isCrossEnd) {
                passPoint = polyline.get_PassPoint(polyline.Count - 2);
            } else {
                passPoint = polyline.EndPoint;
            }
            Point pasPoint = passPoint;
            if (viewport != null) {
                pasPoint = viewport.PointToPaper(passPoint);
            }
            Point diffVector = crossPoint - pasPoint;
            Point lineDir = diffVector.UnitVectorXY();
            double offset = trimmingOffset;
            if (viewport != null) {
                // The plane uses the last segment, from the last vertex to the second to last.
                int lastIndex = polyline.Count - 2;
                Point end = polyline.Points[lastIndex];
                Point start = polyline.EndPoint;
                ValleLia.Math.Line line = new ValleLia.Math.Line(start, end);
                Point obj1Dir = line.Vector;
                Point viewVector = viewport.Vector;
                if (obj1Dir.IsParallel(viewVector)) {
                    Point viewYVector = viewport.YVector;
                    lineVector = Point.Cross(line.Vector, viewYVector);
                } else {
                    Point viewVecter = viewport.Vector;
                    lineVector = Point.Cross(line.Vector,viewVecter);
                }
                obj2Dir = viewport.Normal;
                crosPoint = viewport.PointToModel(crossPoint);
                offset = trimmingOffset / viewport.TransformScale;
                lineDir = viewport.VectorToModel(lineDir);
            }
            Plane plane = new Plane();
            Point plPoint = polyline.EndPoint;
            plane.Point = plPoint;
            plane.Normal = lineVector;
            // Keeping the head of the polyline moves only the last vertex.
            if (isCrossEnd) {
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint - tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                polyline.EndPoint = proPoint;
            } else {
                // Keeping only the last segment rebuilds the polyline as the trimmed point
                // followed by the original last vertex.
                Point tVector = lineDir * offset;
                Point movePoint = crosPoint - tVector;
                Point proPoint = plane.Project(movePoint, obj2Dir);
                Point lastPoint = polyline.EndPoint;
                polyline.ClearPoints();
                polyline.Add(proPoint);
                polyline.Add(lastPoint);
            }
            GC.KeepAlive(this);
        }
        #endregion
    }
}
