/*
 * Measures distances and angles between points or between two lines picked in the drawing, and
 * shows each result as a temporary measure mark plus a row in a result panel. Point picks arrive
 * through OnSelectChangedPoint and OnMovePoint. They are turned into MeasureMark items by the
 * CreateRubber overloads and CreateRubberItem, then drawn by UpdateRubber from two lists:
 * committed marks and the marks still being picked. For each picked point the matching 2D and 3D
 * base matrices are kept in two parallel lists, which CreateRubber reads by the same index, so
 * selectPoint and those lists must be cleared or trimmed together. Line picks follow a separate
 * path through OnSelectChangedLine. The panel check boxes choose between two-point, chained-point
 * and two-line measuring.
 */
using System;
using System.Collections.Generic;

using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 距離の測定を行います。
    /// </summary>
    public class Measure : Command
    {
        public Measure()
        {
        }

        /// <summary>
        /// 他のコマンドで利用されるサブコマンドかどうか
        /// </summary>
        public override bool IsSubCommand => true;
        /// <summary>
        /// Point picker used in the point modes; its picked points drive every point-based mark and
        /// result.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Committed marks that stay drawn until reset or removed one at a time by OnBack.
        /// </summary>
        private List<RubberOfPrimitive> rubbers;
        /// <summary>
        /// Marks for the measurement still in progress, including the one that follows the cursor;
        /// rebuilt on every pick or move.
        /// </summary>
        private List<RubberOfPrimitive> selectingRubbers;
        /// <summary>
        /// One matrix per picked point, captured when the point is added, so entry i belongs to
        /// selectPoint[i]; the 3D list below is kept in step with it.
        /// </summary>
        private List<Matrix> selectingMatrixs2D;
        private List<Matrix> selectingMatrixs3D;
        MeasurePanel panel;
        MeasureResultPanel resultPanel;
        private SelectLine selectLine;
        /// <summary>
        /// Number of picked points seen by the previous OnSelectChangedPoint call; comparing
        /// against it tells an added point from a removed one.
        /// </summary>
        int lastPointCount = 0;
        /// <summary>
        /// Digits kept when rounding lengths and angles: 2 normally, 6 when the debug option is on.
        /// </summary>
        int roundDigits = 2;

        /// <summary>
        /// コマンドの初期化を行います
        /// </summary>
        /// <param name="cmd">コマンド名と引数</param>
        /// <param name="selectEntity">追加の選択を要求された図形</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any shapes handed in for extra selection are discarded, so measuring always starts
            // with nothing selected.
            if (selectEntity != null)
            { selectEntity.Clear(); }

            roundDigits = 2;
            if (Application.Debug && Application.get_Debug("詳細な測定を行う"))
            roundDigits = 6;

            // Correction rubbers and projection correction are turned off on the point picker, so
            // picked coordinates are measured as given.
            selectPoint = new SelectPoint
            {
                HideReviseRubber = true,
                NotProjectRevise = true,
                NotReviseOfSearchPointFix = true,
            };
            selectPoint.Panel.SetParameterKey("Cmd.Drawing.Measure", true, true, 0.1, 1, "15.0");
            this.selectLine = new SelectLine();

            // All lists start empty; OnSelectChangedPoint and CreateRubber rely on the matrix
            // lists growing in step with selectPoint from zero.
            this.rubbers = new List<RubberOfPrimitive>();
            this.selectingRubbers = new List<RubberOfPrimitive>();
            this.selectingMatrixs2D = new List<Matrix>();
            this.selectingMatrixs3D = new List<Matrix>();

            this.panel = new MeasurePanel();
            this.resultPanel = new MeasureResultPanel();

            this.AddPanel(this.panel, 20);
            this.AddPanel(this.resultPanel, 20);

            return true;
        }
        /// <summary>
        /// コマンド開始時の初期設定を行います
        /// </summary>
        public override void OnStart()
        {
            // The picker in use follows the two-line check box; CheckedChanged repeats this switch
            // when the box changes later.
            if (this.panel.IsTwoLine)
            {
                this.OperationMessage = "指定した２直線の距離または角度を測定します。平行な線では距離を、それ以外では角度を測定します";
                this.SelectItem = this.selectLine;
            }
            else
            {
                this.OperationMessage = "指定した２点間の距離を測定します。座標補正(Ctrl)をOFFにすると(3D)空間的な距離が測定できます";
                this.SelectItem = this.selectPoint;
            }
            // Handlers are attached here rather than in OnInitialize, so panel events reach the
            // command only once it has started.
            this.panel.CheckedChanged += this.CheckedChanged;
            this.resultPanel.ResetChanged += this.ResetChanged;
            this.resultPanel.ModeChanged += this.ModeChanged;
            this.resultPanel.SetTwoLineMode(this.panel.IsTwoLine);

            // No points are picked yet, so the next OnSelectChangedPoint call treats any point as
            // newly added.
            this.lastPointCount = 0;
        }

        /// <summary>
        /// コマンド終了時に処理を行います
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// 画面モードが変更されたら
        /// </summary>
        public override void OnModeChanged()
        {
            // A screen mode change drops every pick, mark and result row, because the stored
            // matrices and projections belong to the old mode.
            this.ResetChanged(this, null);
        }

        /// <summary>
        /// 線の次の指定に行った時
        /// </summary>
        public override void OnLeavePoint()
        {
            // Drops the last in-progress mark, which is the one drawn toward the cursor, when the
            // cursor leaves the picking area.
            if (this.selectingRubbers.Count >= 1)
            {
                selectingRubbers.RemoveAt(this.selectingRubbers.Count - 1);
            }
            this.UpdateRubber();
        }

        /// <summary>
        /// 一時的な図形があるときに線を更新する
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Cursor tracking applies only to the point modes. The marks are rebuilt with the
            // hovered point as a provisional end, so the last segment follows the mouse.
            if (!this.panel.IsTwoLine)
            {
                this.selectingRubbers.Clear();
                this.selectingRubbers.AddRange(this.CreateRubber(tempItem));
                this.UpdateRubber();
            }
        }

        /// <summary>
        /// 指定点が変わった時
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // 座標変換座標系の決定。２点 or ２直線のどちらかを指定した時。
            if (this.selectPoint.Count > 1)
            {
                // With two or more points the coordinate base moves to the last point, and the
                // direction from the previous point to it becomes the base direction for the next
                // pick.
                ValleLia.Math.Point pp = this.selectPoint[this.selectPoint.Count - 1].Point - this.selectPoint[this.selectPoint.Count - 2].Point;
                this.selectPoint.SetBasePoint(this.selectPoint[this.selectPoint.Count - 1].Point, pp);
            }
            else if (this.selectPoint.Count > 0)
            {
                this.selectPoint.SetBasePoint(this.selectPoint[this.selectPoint.Count - 1].Point);
            }
            else
            {
                this.selectPoint.SetBasePoint();
            }

            bool added = false;

            // 指定点が増減した場合の処理。
            if (this.selectPoint.Count < this.lastPointCount)
            {
                // One point was removed, so the last result row and the matrices of the removed
                // point are dropped to keep the lists aligned with selectPoint.
                bool isTwoAngle = !this.panel.IsTwoPoint;
                resultPanel.RemoveData(isTwoAngle);
                this.selectingMatrixs2D.RemoveAt(this.selectingMatrixs2D.Count - 1);
                this.selectingMatrixs3D.RemoveAt(this.selectingMatrixs3D.Count - 1);
            }
            else if (this.selectPoint.Count > this.lastPointCount)
            {
                // The new point's 2D and 3D base matrices are both captured now, so a later 2D/3D
                // switch can rebuild marks without re-reading the viewport.
                Matrix m = this.GetBaseMatrix(this.selectPoint[this.selectPoint.Count - 1], true);
                this.selectingMatrixs2D.Add(m);
                Matrix m2 = this.GetBaseMatrix(this.selectPoint[this.selectPoint.Count - 1], false);
                this.selectingMatrixs3D.Add(m2);

                added = true;
            }

            this.selectingRubbers.Clear();

            // In two-point mode a finished pair goes straight to the committed list; in chained
            // mode the marks stay in the in-progress list until OnEnter commits them.
            if (this.panel.IsTwoPoint)
            {
                if (this.selectPoint.Count > 1)
                {
                    this.rubbers.AddRange(this.CreateRubber(null));
                }
            }
            else
            {
                this.selectingRubbers.AddRange(this.CreateRubber(null));
            }

            this.UpdateRubber();

            // The result is added only after the rubbers are rebuilt, because AddResult reads the
            // newest mark from those lists.
            if (added)
            {
                this.AddResult();
            }

            // Once a pair is measured in two-point mode, the picks and matrices are reset so the
            // next click starts a new pair. This must come after CreateRubber, which reads
            // selectPoint and the matrices.
            if (this.panel.IsTwoPoint)
            {
                if (this.selectPoint.Count > 1)
                {
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    this.selectingMatrixs2D.Clear();
                    this.selectingMatrixs3D.Clear();
                }
            }

            // Recorded after any reset above, so after a finished pair this is 0 and the next pick
            // counts as an addition.
            this.lastPointCount = this.selectPoint.Count;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定線が変わった時
        /// </summary>
        public override void OnSelectChangedLine()
        {
            // With one line picked, only that line is highlighted. With two, a measure mark is
            // committed, its values are sent to the result panel, and the line picks are cleared
            // for the next pair.
            this.selectingRubbers.Clear();

            if (this.selectLine.Count == 1)
            {
                this.selectingRubbers.Add(this.CreateLineRubber(this.selectLine[0]));
            }

            if (this.selectLine.Count < 2)
            {
                this.UpdateRubber();
                return;
            }

            RubberOfPrimitive rubber = this.CreateRubber(this.selectLine[0], this.selectLine[1]);
            this.rubbers.Add(rubber);
            this.UpdateRubber();

            // The two-line CreateRubber always puts a MeasureMark as item 0, so the cast holds.
            MeasureMark mm = (MeasureMark)rubber[0];
            this.resultPanel.AddDataLine(mm.AngleSet, mm.Length2D, mm.Angle2D);
            this.selectLine.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 右クリック正メニューを表示する時
        /// </summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            MeasureContextPanel panel = new MeasureContextPanel(this.panel, this.resultPanel);
            contextForm.Panel = panel;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 到着時
        /// </summary>
        public override void OnEnter()
        {
            // Enter in chained mode with points picked commits the whole chain as permanent marks
            // and starts a new chain. With no points, or in the other modes, Enter ends the
            // command.
            if (!(this.panel.IsTwoPoint || this.panel.IsTwoLine))
            {
                if (this.selectPoint.Count > 0)
                {
                    this.rubbers.AddRange(this.CreateRubber(null));
                    this.selectingRubbers.Clear();
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    this.selectingMatrixs2D.Clear();
                    this.selectingMatrixs3D.Clear();

                    this.UpdateRubber();
                    this.lastPointCount = 0;
                }
                else
                {
                    this.CommandEnd();
                }
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// ステータスバーを更新する時
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            // Enter is enabled when nothing is picked, where it ends the command, or in chained
            // mode with at least two points, where it commits. Otherwise the status is left as it
            // was.
            if (this.panel.IsTwoLine)
            {
                if (this.selectLine.Count == 0)
                {
                    status.Enabled = true;
                }
            }
            else
            {
                if (this.selectPoint.Count == 0)
                {
                    status.Enabled = true;
                }
                if (!this.panel.IsTwoPoint && this.selectPoint.Count > 1)
                {
                    status.Enabled = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Back[<=]ボタンを押した時
        /// </summary>
        public override void OnBack()
        {
            // Back removes the newest committed mark and its result row; once none remain, Back
            // ends the command.
            if (this.rubbers.Count > 0)
            {
                this.rubbers.RemoveAt(this.rubbers.Count - 1);
                this.UpdateRubber();
                this.resultPanel.RemoveData(false);
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// ステータスバーを更新する時
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// [2点][2直線]チェックボックスが変更された
        /// </summary>
        public void CheckedChanged(object sender, EventArgs e)
        {
            // Switching modes first commits an in-progress chain of two or more points, so
            // measurements already made stay on screen.
            this.selectingRubbers.Clear();
            if (this.selectPoint.Count >= 2)
            {
                this.rubbers.AddRange(this.CreateRubber(null));
            }
            this.UpdateRubber();
            this.resultPanel.SetTwoLineMode(this.panel.IsTwoLine);

            if (this.panel.IsTwoLine)
            {
                // Entering two-line mode drops all point state, including lastPointCount, so the
                // matrix lists and the count restart together.
                this.selectPoint.Clear();
                this.selectLine.Clear();
                this.selectingMatrixs2D.Clear();
                this.selectingMatrixs3D.Clear();
                this.lastPointCount = 0;
                this.OperationMessage = "指定した２直線の距離または角度を測定します。平行な線では距離を、それ以外では角度を測定します";
                this.SelectItem = this.selectLine;
            }
            else
            {
                this.selectLine.Clear();

                this.OperationMessage = "指定した２点間の距離を測定します。座標補正(Ctrl)をOFFにすると(3D)空間的な距離が測定できます";
                this.SelectItem = this.selectPoint;

                // Returning to point mode keeps a single picked point but restarts from empty when
                // a measurement was already complete.
                if (this.selectPoint.Count >= 2)
                {
                    this.selectPoint.Clear();
                    this.selectingMatrixs2D.Clear();
                    this.selectingMatrixs3D.Clear();
                    this.lastPointCount = 0;
                }
                this.RepeatTemp();
            }
        }

        /// <summary>
        /// リセットボタンが押された時の処理
        /// </summary>
        public void ResetChanged(object sender, EventArgs e)
        {
            // Clears every pick, matrix, mark and result row and restarts the point count,
            // returning the command to its starting state.
            this.selectLine.Clear();
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            this.selectingMatrixs2D.Clear();
            this.selectingMatrixs3D.Clear();
            this.selectingRubbers.Clear();
            this.rubbers.Clear();
            this.UpdateRubber();

            this.resultPanel.ClearData();
            this.lastPointCount = 0;
        }

        /// <summary>
        /// 画面モードが変更された時の処理
        /// </summary>
        public void ModeChanged(object sender, EventArgs e)
        {
            // Existing marks get the new 2D/3D flag first. If RepeatTemp returns false, the marks
            // are rebuilt through OnSelectChangedPoint; because lastPointCount equals the current
            // count there, no matrices are added or removed.
            this.UpdateRubber2DMode();
            if (!this.RepeatTemp())
            this.OnSelectChangedPoint();
        }
        /// <summary>
        /// 指定点の距離を作成します。
        /// </summary>
        private MeasureMark CreateRubberItem(ValleLia.Math.Point point1, ValleLia.Math.Point point2, ValleLia.Math.Point pointAngle, ValleLia.Math.Point basePlaneNormal, ValleLia.Math.Point vector, ValleLia.Math.Point normal, bool showDetailLength)
        {
            // Builds one measure mark from point1 to point2, with pointAngle as the third point of
            // the angle. Length3D uses the raw points; Length2D and Angle2D use the same points
            // projected onto the plane through the origin with normal basePlaneNormal.
            MeasureMark markItem = new MeasureMark();
            markItem.PenPattern = 1;
            markItem.PenWidth = 1;

            // The shape keeps the unprojected points; only the local copies below are projected.
            markItem.Shape.S = point1;
            markItem.Shape.E = point2;
            markItem.AnglePoint = pointAngle;

            // 投影はここで行う
            point1 = Plane.Project(Point.Empty, basePlaneNormal, point1);
            point2 = Plane.Project(Point.Empty, basePlaneNormal, point2);
            pointAngle = Plane.Project(Point.Empty, basePlaneNormal, pointAngle);

            markItem.Is2DMode = this.resultPanel.Is2DMode;

            // Example: S (0,0,0) and E (3,4,12) with basePlaneNormal (0,0,1) give Length3D = 13
            // and, after dropping Z, Length2D = 5.
            markItem.Length3D = Calc.Round(markItem.Shape.S.Distance(markItem.Shape.E), this.roundDigits);
            markItem.Length2D = Calc.Round(point1.Distance(point2), this.roundDigits);

            markItem.Vector = vector;
            markItem.Normal = normal;
            markItem.ShowDetailLength = showDetailLength;

            // An angle is set only when the angle point differs from the start point; callers pass
            // the start point itself when no reference direction exists.
            if (markItem.Shape.S != markItem.AnglePoint)
            {
                markItem.AngleSet = true;
                ValleLia.Math.Point p = point2 - point1;
                ValleLia.Math.Point p1 = pointAngle - point1;
                // The angle is taken between the vector to the angle point and the measured
                // segment, both from point1, once on projected points for 2D and once on raw
                // points for 3D.
                markItem.Angle2D = Calc.Round(Point.Angle(p1, p), this.roundDigits);

                ValleLia.Math.Point p2 = markItem.Shape.E - markItem.Shape.S;
                ValleLia.Math.Point p3 = markItem.AnglePoint - markItem.Shape.S;
                markItem.Angle3D = Calc.Round(Point.Angle(p3, p2), this.roundDigits);
            }

            GC.KeepAlive(this);

            return markItem;
        }
        private RubberOfPrimitive CreateRubber(uint layoutID, ValleLia.Drawing.Viewport viewport, MeasureMark rubberItem)
        {
            RubberOfPrimitive rubber = new RubberOfPrimitive();
            // A rubber without a viewport is bound to the layout by ID; otherwise it is bound to
            // the viewport by name.
            if (viewport == null)
            {
                rubber.LayoutID = layoutID;
            }
            else
            {
                rubber.ViewportName = viewport.Name;
            }

            rubber.SetFixColor(Application.SystemColors.Rubber);
            rubber.Visible = true;

            rubber.Add(rubberItem);

            GC.KeepAlive(this);

            return rubber;
        }
        /// <summary>
        /// 指定点の距離を作成します。
        /// </summary>
        /// <param name="tempPoint"></param>
        private List<RubberOfPrimitive> CreateRubber(SelectedPoint tempPoint)
        {
            // Makes one mark per segment between consecutive picked points, plus a final segment
            // to tempPoint when it is given. Example: three picks give two marks, or three marks
            // with a hovered point.
            List<RubberOfPrimitive> list = new List<RubberOfPrimitive>();
            int i = 0;
            if ((0 < this.selectPoint.Count))
            {
                do
                {
                    ValleLia.Math.Point point1 = this.selectPoint[i].Point;
                    SelectedPoint sp;
                    Matrix mp = default;
                    bool showAngle;
                    if ((i < (this.selectPoint.Count - 1)))
                    {
                        sp = this.selectPoint[(i + 1)];
                        if (this.resultPanel.Is2DMode)
                        {
                            // The matrix stored for the segment's end point is used, taken from
                            // the 2D or 3D list according to the result panel's current mode.
                            mp = this.selectingMatrixs2D[(i + 1)];
                        }
                        else
                        {
                            mp = this.selectingMatrixs3D[(i + 1)];
                        }
                        showAngle = true;
                    }
                    else
                    {
                        // Without a provisional point the last picked point has no segment, so the
                        // loop stops here.
                        if (tempPoint == null)
                        {
                            break;
                        }
                        sp = tempPoint;
                        // For the provisional point a matrix is computed now, since it was never
                        // stored.
                        mp = this.GetBaseMatrix(tempPoint, this.resultPanel.Is2DMode);
                        showAngle = this.panel.RadioNo == 0;
                    }

                    ValleLia.Drawing.Viewport viewport = sp.Viewport;

                    ValleLia.Math.Point point3;
                    // From the second segment on, the previous picked point is the angle point, so
                    // the angle is measured at the joint between the two segments.
                    if (i > 0)
                    {
                        point1 = this.selectPoint[(i - 1)].Point;
                    }
                    else if (this.panel.IsTwoPoint)
                    {
                        // For the first segment in two-point mode, the angle point is placed one
                        // sp.Vector away from the start point. The sign is chosen by the segment
                        // direction's X component in the plane frame built from sp.Normal and
                        // sp.Vector; for example X = −0.6 uses −sp.Vector. When neither branch
                        // runs, point1 stays equal to the start point and no angle is set.
                        ValleLia.Math.Point o = this.selectPoint[i].Point;
                        ValleLia.Math.Point p = sp.Point - o;
                        ValleLia.Math.Point ppp = p.UnitVector();
                        Matrix m = Matrix.ToPlane(sp.Normal, sp.Vector);
                        ppp *= m;

                        point1 = this.selectPoint[i].Point;

                        if (ppp.X > 0)
                            point3 = sp.Vector;
                        else
                            point3 = -sp.Vector;

                        point1 += point3;
                    }

                    ValleLia.Math.Point normal, vector;
                    // The mark's frame axes come from the base matrix: its Z axis as normal and X
                    // axis as vector. With the identity matrix these are the plain Z and X unit
                    // vectors.
                    normal = Point.ZVector * mp;
                    vector = Point.XVector * mp;

                    var rubberItem = CreateRubberItem(this.selectPoint[i].Point, sp.Point, point1, sp.Normal, vector, normal, showAngle);
                    list.Add(this.CreateRubber(sp.Layout.ID, viewport, rubberItem));
                    i++;
                }
                while ((i < this.selectPoint.Count));
            }
            GC.KeepAlive(this);

            return list;
        }

        /// <summary>
        /// 二直線からラバーを作成します。
        /// </summary>
        private RubberOfPrimitive CreateRubber(SelectedLine line1, SelectedLine line2)
        {
            MeasureMark markItem;
            ValleLia.Drawing.Viewport viewport;
            RubberOfPrimitive rr;
            double a;

            // A mark between two picked lines. If the lines are parallel in XY it measures their
            // distance; otherwise it measures the angle at their XY crossing.
            ValleLia.Math.Line lineL1 = line1.Line;
            ValleLia.Math.Line lineL2 = line2.Line;
            ValleLia.Math.Point point2 = line2.SelectPoint;
            ValleLia.Math.Point point1 = line1.SelectPoint;

            viewport = line2.Viewport;
            // When the picks come from a viewport, all geometry is moved into its transformed
            // space for the calculation, and the resulting points are moved back with the reverse
            // matrix afterward.
            if (viewport != null)
            {
                point2 *= viewport.TransformMatrix;
                point1 *= viewport.TransformMatrix;
                lineL1 *= viewport.TransformMatrix;
                lineL2 *= viewport.TransformMatrix;
            }

            rr = new RubberOfPrimitive();
            if (viewport != null)
            {
                rr.ViewportName = viewport.Name;
            }
            else
            {
                rr.LayoutID = line2.Layout.ID;
            }

            rr.SetFixColor(Application.SystemColors.Rubber);
            markItem = new MeasureMark();
            markItem.PenPattern = 1;
            markItem.PenWidth = 1;
            // Line measurements are always planar, so the 2D flag is fixed regardless of the
            // result panel mode.
            markItem.Is2DMode = true;
            markItem.Length3D = 0;

            ValleLia.Math.Point v1 = lineL2.Vector;
            ValleLia.Math.Point v2 = lineL1.Vector;

            if (v2.IsParallelXY(v1))
            {
                var sp = lineL1.Project(point2);
                markItem.Shape.S = sp;
                var ep = lineL2.Project(point2);
                markItem.Shape.E = ep;

                ValleLia.Math.Point v = markItem.Shape.Vector;
                markItem.AnglePoint = v;

                double len = Calc.Round(markItem.Shape.LengthXY(), this.roundDigits);
                markItem.Length2D = len;
                markItem.Length3D = len;

                if (viewport != null)
                {
                    markItem.Shape.S *= viewport.TransformReverseMatrix;
                    markItem.Shape.E *= viewport.TransformReverseMatrix;
                    markItem.AnglePoint *= viewport.TransformReverseMatrix;
                }
            }
            else
            {
                ValleLia.Math.Point crossPoint = new ValleLia.Math.Point();
                // The crossing point found in XY becomes the vertex. The angle runs between the
                // first line's pick projected onto it and the second line's pick projected onto
                // its own line, so it depends on which side of the crossing each line was clicked.
                lineL1.GetCrossPointXY(lineL2.S, lineL2.E, ref crossPoint);
                markItem.Shape.S = crossPoint;

                var p3 = lineL1.Project(point1);
                markItem.Shape.E = p3;

                var p2 = lineL2.Project(point2);
                markItem.AnglePoint = p2;

                // A crossing pair has no distance to show, so only the angle is marked.
                markItem.LengthSet = false;
                markItem.AngleSet = true;
                ValleLia.Math.Point angleline1 = markItem.AnglePoint - crossPoint;
                ValleLia.Math.Point angleline2 = markItem.Shape.E - crossPoint;
                a = Calc.Round(Point.AngleXY(angleline2, angleline1), this.roundDigits);
                markItem.Angle2D = a;
                markItem.Angle3D = a;

                if (viewport != null)
                {
                    markItem.Shape.S *= viewport.TransformReverseMatrix;
                    markItem.Shape.E *= viewport.TransformReverseMatrix;
                    markItem.AnglePoint *= viewport.TransformReverseMatrix;
                }
            }

            rr.Add(markItem);
            rr.Visible = true;

            GC.KeepAlive(this);

            return rr;
        }


        /// <summary>
        /// 直線のラバーを作成する
        /// </summary>
        /// <param name="line1"></param>
        /// <returns></returns>
        private RubberOfPrimitive CreateLineRubber(SelectedLine line1)
        {
            // Highlights one picked line while the second is awaited, drawn in the rubber color on
            // its layout or viewport.
            RubberOfPrimitive rr = new RubberOfPrimitive();

            ValleLia.Drawing.Viewport viewport;
            ValleLia.Primitives.Line line;
            line = new ValleLia.Primitives.Line();
            ValleLia.Math.Line temp = line1.Line;
            line.Shape = temp;

            viewport = line1.Viewport;
            if (viewport == null)
            {
                rr.LayoutID = line1.Layout.ID;
            }
            else
            {
                rr.ViewportName = viewport.Name;
            }

            rr.SetFixColor(Application.SystemColors.Rubber);
            rr.Visible = true;

            rr.Add(line);

            GC.KeepAlive(this);

            return rr;
        }
        private MeasureMark GetLastMeasureMark()
        {
            // Two-point mode reads the newest committed mark; the other modes read the last
            // in-progress mark, which is where each mode keeps its fresh marks.
            if (this.panel.IsTwoPoint)
            {
                if (rubbers.Count == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                MeasureMark mm1 = rubbers[rubbers.Count - 1][0] as MeasureMark;
                GC.KeepAlive(this);
                return mm1;
            }
            else
            {
                if (selectingRubbers.Count == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                MeasureMark mm2 = selectingRubbers[selectingRubbers.Count - 1][0] as MeasureMark;
                GC.KeepAlive(this);
                return mm2;
            }
        }
        private void AddResult()
        {
            // A single point has no segment yet, so only its coordinate is recorded.
            if (selectPoint.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            MeasureMark mm = GetLastMeasureMark();
            if (selectPoint.Count == 1)
            {
                this.resultPanel.AddData(this.selectPoint[0].Point, true);
            }
            else if (mm != null)
            {
                // In chained mode, the first segment, with only two points picked, is reported
                // with false; every later segment and each two-point measurement is reported with
                // true.
                if (!this.panel.IsTwoPoint && this.selectPoint.Count <= 2)
                {
                    this.resultPanel.AddData(mm, false);
                }
                else
                {
                    this.resultPanel.AddData(mm, true);
                }
            }

            GC.KeepAlive(this);
        }
        private void SetRubber2DMode(RubberOfPrimitive rubber)
        {
            // Only item 0 is checked, since the point marks hold a single MeasureMark. Rubbers
            // whose item is a line are skipped by the as-cast.
            MeasureMark mm = rubber[0] as MeasureMark;
            if (mm != null)
            {
                mm.Is2DMode = this.resultPanel.Is2DMode;
            }

            GC.KeepAlive(this);
        }
        private void UpdateRubber2DMode()
        {
            // The drawn items are cleared and the flags updated; the marks are drawn again by a
            // later UpdateRubber.
            this.ClearRubberItem();

            if (this.rubbers.Count > 0)
            {
                foreach (RubberOfPrimitive rubber in this.rubbers)
                {
                    this.SetRubber2DMode(rubber);
                }
            }
            if (this.selectingRubbers.Count > 0)
            {
                foreach (RubberOfPrimitive rubber in this.selectingRubbers)
                {
                    this.SetRubber2DMode(rubber);
                }
            }
        }
        /// <summary>
        /// ラバーの更新処理
        /// </summary>
        private void UpdateRubber()
        {
            // All rubber items are cleared and re-added from both lists on every call, so the
            // screen always matches rubbers followed by selectingRubbers.
            this.ClearRubberItem();

            if (this.rubbers.Count > 0)
            {
                foreach (RubberOfPrimitive rubber in this.rubbers)
                {
                    AddRubberItem(rubber);
                }
            }
            if (this.selectingRubbers.Count > 0)
            {
                foreach (RubberOfPrimitive rubber in this.selectingRubbers)
                {
                    this.AddRubberItem(rubber);
                }
            }

            this.SetRedrawRubber();
        }

        /// <summary>
        /// 選択点から角度測定用の基準軸を取得する。
        /// </summary>
        /// <param name="point"></param>
        /// <param name="is2DMode"></param>
        private Matrix GetBaseMatrix(SelectedPoint point, bool is2DMode)
        {
            // Without a viewport the identity is returned, giving plain X/Z axes and an
            // untransformed frame.
            if ((point != null)
                && (point.Viewport != null))
            {
                ValleLia.Drawing.Viewport viewport = point.Viewport;
                ValleLia.Math.Point v = Point.XVector;

                ValleLia.Math.Point basePlaneNormal, vec2;
                // The base plane axes are used when paper point correction is available but
                // switched off; otherwise the viewport's own view axes are used.
                if (viewport.EnabledPointReviseOnPaper && !viewport.PointReviseOnPaper)
                {
                    v = viewport.BasePlaneVector;
                    vec2 = viewport.BasePlaneYVector;
                }
                else
                {
                    v = viewport.Vector;
                    vec2 = viewport.YVector;
                }

                // The plane normal is the unit cross product of the two axes, for example X
                // (1,0,0) and Y (0,1,0) give (0,0,1).
                ValleLia.Math.Point r = Point.Cross(v, vec2);
                basePlaneNormal = r.UnitVector();

                // When a correction base angle is enabled, the X axis is turned about the normal
                // by that angle, so angles are measured from the rotated direction.
                if (viewport.EnabledPointReviseBaseAngle)
                {
                    v.RotateV(basePlaneNormal, viewport.PointReviseBaseAngle);
                }

                Matrix m = Matrix.FromPlane(basePlaneNormal, v);
                GC.KeepAlive(this);
                return m;
            }
            else
            {
                Matrix m = Matrix.Identity;
                GC.KeepAlive(this);
                return m;
            }
        }
    }
}
