/*
 * Draws one or more lines parallel to a picked segment by moving SelectItem through three
 * selectors: the segment, then a start point, then a length along an axis. OnSelectChangedLine
 * highlights the segment with a rubber line and stores its direction in axisVector.
 * OnSelectChangedPoint fixes the axis at the picked start. OnMoveVectorOnAxis rebuilds a preview
 * line on each move, and OnSelectVectorOnAxis commits it and returns to start-point picking, so
 * more parallels to the same segment can follow. lineCreteCount counts the commits for the current
 * segment, which lets OnBack choose between undoing a line and going back to segment selection.
 */
using System;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Entities.Facility;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General {
    /// <summary>
    /// 平行線作図コマンド
    /// </summary>
    public class ParallelLineCreate : Command {
        /// <summary>
        /// ラバー表示
        /// </summary>
        private RubberOfPrimitive rubberItem;

        /// <summary>
        /// 点選択
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 線分選択
        /// </summary>
        private SelectLine selectLine;

        /// <summary>
        /// 軸上のベクトル選択
        /// </summary>
        private SelectVectorOnAxis selectVectorOnAxis;

        /// <summary>
        /// 平行線の方向
        /// </summary>
        private ValleLia.Math.Point axisVector;

        /// <summary>
        /// 作図した線の数
        /// </summary>
        private int lineCreteCount;

        /// <summary>
        /// レイヤー初期値のキー
        /// </summary>
        private const string LayerInitialKey = @"図形\2D図形\";

        /// <summary>
        /// 平行線作図コマンド
        /// </summary>
        public ParallelLineCreate() {
        }

        /// <summary>
        /// 初期化
        /// 作図開始時、パネルを設定する
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択エンティティ</param>
        /// <returns>初期化できた場合はtrue、其れ以外はfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            // The count is read here, before selectEntity is cleared further down, so ObjectStart
            // shows whether entities were preselected when the command was invoked.
            this.ObjectStart = (selectEntity.Count > 0);
            this.AddLayerPanel(LayerPanelValueType.StructureCreate, LayerInitialKey);
            this.AddDesignPanel(DesignPanelValueType.Figure2D, true, true, true, false, true);
            this.AddHeightPanel("Figure2D");
            this.selectPoint = new SelectPoint() { CheckLayerAndBaseFloor = true };
            this.selectLine = new SelectLine();
            this.selectVectorOnAxis = new SelectVectorOnAxis();
            this.rubberItem = new RubberOfPrimitive();
            var color = ValleLia.Application.SystemColors.Rubber;
            this.rubberItem.SetFixColor(color);
            this.AddRubberItem(this.rubberItem);
            selectEntity.Clear();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 開始した時の挙動
        /// </summary>
        public override void OnStart() {
            this.OperationMessage = "線分を選択します";
            // Each start resets the counter and makes segment picking the first step; the initial
            // layer uses the same key as the layer panel.
            this.lineCreteCount = 0;
            this.SelectItem = this.selectLine;
            this.SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// 確定時の挙動
        /// </summary>
        public override void OnEnter() {
            // Enter while still picking a segment ends the command. In any later step it drops the
            // current segment, hides its highlight and resets the counter so a new segment can be
            // chosen, without undoing lines already committed.
            if (this.SelectItem == this.selectLine) {
                this.CommandEnd();
            } else {
                this.selectLine.Clear();
                this.rubberItem.Clear();
                this.rubberItem.Visible = false;
                this.lineCreteCount = 0;
                this.SelectItem = this.selectLine;
                this.OperationMessage = "線分を選択します";
            }
        }

        /// <summary>
        /// 確定ステータス
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnEnterStatus(CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一回戻る処理
        /// </summary>
        public override void OnBack() {
            if (this.SelectItem == this.selectLine) {
                // In the segment step, Back ends the command only when nothing has been committed
                // (FlushCount is zero); otherwise it undoes the last commit and stays in this
                // step.
                if (this.FlushCount == 0) {
                    this.CommandEnd();
                } else {
                    this.Undo();
                }
            } else if (this.SelectItem == this.selectPoint) {
                // If no line has been drawn for this segment yet, Back returns to segment
                // selection and clears the highlight. Otherwise it undoes the most recent line and
                // lowers the counter by one, for example from 2 to 1, and stays on start-point
                // picking.
                if (this.lineCreteCount == 0) {
                    this.selectLine.Clear();
                    this.selectPoint.Clear();
                    this.rubberItem.Clear();
                    this.rubberItem.Visible = false;
                    this.SelectItem = this.selectLine;
                    this.OperationMessage = "線分を選択します";
                } else {
                    this.Undo();
                    this.lineCreteCount -= 1;
                }
            } else if (this.SelectItem == this.selectVectorOnAxis) {
                // In the length step the preview is cancelled and the start point is dropped, so
                // the user picks the start again.
                this.CancelUpdateEntities();
                this.selectPoint.Clear();
                this.SelectItem = this.selectPoint;
                this.OperationMessage = "平行線の始点を指定します";
            }
        }

        /// <summary>
        /// 一回戻るステータス
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnBackStatus(CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 点が選択変更された時
        /// </summary>
        public override void OnSelectChangedPoint() {
            // Reacts only when a point is actually selected; the axis runs through that point
            // along axisVector, which OnSelectChangedLine must have set first.
            if (this.selectPoint.Count > 0) {
                var currentPoint = this.selectPoint[0].Point;
                this.selectVectorOnAxis.SetAxis(this.DrawingMode, currentPoint, axisVector);
                this.SelectItem = this.selectVectorOnAxis;
                this.OperationMessage = "平行線の終点を指定します";
            }
        }

        /// <summary>
        /// 軸上のベクトル移動時
        /// </summary>
        /// <param name="tempItem">テンポラリベクトル</param>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem) {
            // The previous preview is cancelled first, so each cursor move leaves one pending line
            // rather than an accumulation.
            this.CancelUpdateEntities();
            ValleLia.Entities.General.Line entity;
            var currentPoint = selectPoint[0].Point;
            // axisVector is the segment's S-to-E vector and is not normalised here, so the value
            // scales the segment length: for a segment from (0,0,0) to (10,0,0) and a value of
            // 0.5, the end lands 5 units from the start along X.
            var parallelVec = this.axisVector * tempItem.Value;
            var end = currentPoint + parallelVec;
            // Here "line" is the selected start point; the new line takes its layout, viewport and
            // base floor.
            var line = this.selectPoint[0];
            entity = (ValleLia.Entities.General.Line)this.CreateEntity(typeof(ValleLia.Entities.General.Line));
            // If no entity could be created, nothing is previewed for this move.
            if (entity ==  null) {
                GC.KeepAlive(this);
                return;
            }
            var baseFloor = line.BaseFloor;
            var viewport = line.Viewport;
            var layout = line.Layout;
            entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode, baseFloor);
            entity.StartPoint = currentPoint;
            entity.EndPoint = end;
            entity.LayerID = this.GetLayerID();
            entity.PenColor = this.DesignPanel.Color;
            entity.PenWidth = this.DesignPanel.Width;
            entity.PenPattern = this.DesignPanel.Pattern;
            var cadLayout = line.Viewport;
            // When the viewport enables height revision and the start point has a base floor, the
            // line's height from zero is taken from the start point's Z.
            if (cadLayout != null && cadLayout.EnabledPointReviseHeight && !String.IsNullOrEmpty(line.BaseFloor)) {
                entity.HeightFromZero = line.Point.Z;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 軸上のベクトル表示を抜けた時
        /// </summary>
        public override void OnLeaveVectorOnAxis() {
            this.CancelUpdateEntities();
        }

        /// <summary>
        /// 軸上のベクトルが選択された時
        /// </summary>
        /// <param name="item">選択項目</param>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item) {
            // Commits the current preview, counts it and clears the start point, so the next
            // parallel to the same segment can begin at once.
            this.FlushUpdateEntities();
            this.lineCreteCount += 1;
            this.selectPoint.Clear();
            this.SelectItem = this.selectPoint;
            this.OperationMessage = "平行線の始点を指定します";
        }

        /// <summary>
        /// 線分が選択変更された時
        /// </summary>
        public override void OnSelectChangedLine() {
            if (this.selectLine.Count > 0) {
                var line = new ValleLia.Primitives.Line();
                line.PenColor = 7;
                line.PenPattern = 1;
                line.PenWidth = 1;
                // The highlight copy uses fixed pen settings instead of the design panel. With a
                // viewport its ends are converted to paper coordinates; without one they are used
                // as given.
                if (this.selectLine[0].Viewport != null) {
                    var start = this.selectLine[0].Viewport.PointToPaper(
                        this.selectLine[0].Line.S);
                    line.Shape.S = start;
                    var end = this.selectLine[0].Viewport.PointToPaper(
                        this.selectLine[0].Line.E);
                    line.Shape.E = end;
                } else {
                    line.Shape.S = this.selectLine[0].Line.S;
                    line.Shape.E = this.selectLine[0].Line.E;
                }
                this.rubberItem.Add(line);
                // The highlight is shown on the layout of the picked segment.
                this.rubberItem.LayoutID = this.selectLine[0].Layout.ID;
                this.rubberItem.Visible = true;
                // The segment direction becomes the point selector's base vector; with a viewport
                // it is first converted to paper coordinates and then back to model coordinates.
                var vector = this.selectLine[0].Line.Vector;
                if (this.selectLine[0].Viewport != null) {
                    vector = this.selectLine[0].Viewport.VectorToPaper(vector);
                    vector = this.selectLine[0].Viewport.VectorToModel(vector);
                }
                this.selectPoint.SetBaseVector(vector);
                var normal = new ValleLia.Math.Line();
                var plane = new ValleLia.Math.Plane();
                // With a viewport, both ends are projected onto a plane whose normal is the
                // viewport normal, so axisVector lies in that plane; without one the raw ends are
                // used.
                if (this.selectLine[0].Viewport != null) {
                    var normalVex = this.selectLine[0].Viewport.Normal;
                    plane.Normal = normalVex;
                    var startVex = plane.Project(this.selectLine[0].Line.S);
                    normal.S = startVex;
                    var endVex = plane.Project(this.selectLine[0].Line.E);
                    normal.E = endVex;
                } else {
                    var zAxis = ValleLia.Math.Point.ZVector;
                    plane.Normal = zAxis;
                    normal.S = this.selectLine[0].Line.S;
                    normal.E = this.selectLine[0].Line.E;
                }
                var normalAxis = normal.Vector;
                // From here the command waits for a start point, and axisVector keeps this value
                // until another segment is picked.
                this.axisVector = normalAxis;
                this.SelectItem = this.selectPoint;
                this.OperationMessage = "平行線の始点を指定します";
            }
        }

        /// <summary>
        /// コンテキストフォーム表示時
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm) {
            var panel = new ContextPanel();
            this.AddHeightPanelToContextPanel(panel);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }

    }
}
