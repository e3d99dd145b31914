/*
 * Rotates pieces of the selected entities about a center on a plane. OnInitialize reads a
 * TrackerInfo record, builds the plane's reference vector and places two trackers: one at the
 * rotation center and one showing the start angle. While an angle is being chosen, each hover
 * cancels and reapplies Modify, and the final pick flushes the result. Clicking a tracker switches
 * the active selection to a point pick. A picked point moves the center or recomputes the start
 * angle, then re-arms the angle selection with the new plane, and Modify sends the angle plus the
 * center's displacement.
 */
#pragma warning disable 1591

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// 敷地回転クラス
    /// </summary>
    public class ModifyPieceRotate : Command
    {
        private SelectEntity selectEntity;
        private SelectPoint selectCenterPoint;
        private SelectPoint selectStartAnglePoint;
        private DbEntities entities;
        private SelectAngleOnPlane selectAngleOnPlane;
        private string name;
        private Point basePoint;
        /// <summary>
        /// Plane normal from the record; passed unchanged to every SetPlane call.
        /// </summary>
        private Point normal;
        /// <summary>
        /// After initialization, a unit vector perpendicular to both the normal and the record's
        /// vector; it is passed to SetPlane and rotated by startAngle to place the start-angle
        /// tracker.
        /// </summary>
        private Point vector;
        private double startAngle;
        /// <summary>
        /// The center as first read; Modify reports basePoint minus this, so the offset stays empty
        /// until the center is moved.
        /// </summary>
        private Point startBasePoint;
        private Tracker centerChangeTracker;
        private Tracker startAngleChangeTracker;
        /// <summary>
        /// Null when the record names viewport 0; otherwise the resolved viewport, later replaced
        /// by the viewport of each picked center or angle point.
        /// </summary>
        private Viewport viewport;

        public ModifyPieceRotate()
        {
            EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoEnvelopeInEdit = true;
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 複数のエンティティを処理する
            this.selectEntity = selectEntity;
            entities = selectEntity.GetEntities();
            if (entities.Count <= 0) {
                return false;
            }

            // 引数チェック
            if (args.Length < 9) {
                return false;
            }

            // トラッカー情報レコードかどうか
            if (args[1] != "TrackerInfo") {
                return false;
            }

            // レコードを処理する
            name = args[2];
            // Record layout: args[2] name, args[3] layout ID, args[4] viewport number, args[5]
            // center, args[6] normal, args[7] vector, args[8] start angle, so nine entries are
            // required; args[0] is not read.
            uint layoutID = StringConvert.ToUInt32(args[3]);
            uint viewportNo = StringConvert.ToUInt32(args[4]);
            basePoint = Point.Parse(args[5]);
            normal = Point.Parse(args[6]);
            vector = Point.Parse(args[7]);
            startAngle = StringConvert.ToDouble(args[8]);

            // Crossing the normal with the record's vector gives a direction perpendicular to the
            // normal, so it lies in the rotation plane even when the record's vector does not; it
            // is then scaled to unit length.
            var cross = Point.Cross(normal, vector);
            var u = cross.UnitVector();
            vector = u;
            startBasePoint = basePoint;

            // 回転の角度の点選択
            selectAngleOnPlane = new SelectAngleOnPlane();

            // ビューポートを取得
            if (viewportNo != 0) {
                // A nonzero number whose lookup yields null ends the command by returning false.
                var src = Viewports[viewportNo];
                viewport = src;
                if (viewport == null) {
                    return false;
                }
            } else {
                viewport = null;
            }

            // 回転の中心位置を変更するためのトラッカーを追加する
            var tracker = new Tracker();
            centerChangeTracker = tracker;
            tracker.ClientColorNo = SystemColorNo.TransientPointFirst;
            tracker.CursorName = "MoveBasePoint";
            tracker.ToolTipText = "回転の中心位置を変更します。";
            tracker.Clicked += CenterChangeTrackerClicked;
            tracker.LayoutID = layoutID;
            tracker.Viewport = viewport;
            tracker.Point = basePoint;
            AddTracker(tracker);

            // 中心位置の点選択
            selectCenterPoint = new SelectPoint();
            if (DrawingMode == DrawingMode.Layout) {
                selectCenterPoint.SelectMode = SelectPoint.SelectModeFlags.PaperSpace;
            } else {
                selectCenterPoint.SelectMode = SelectPoint.SelectModeFlags.ModelSpace;
            }

            // 角度変更用のトラッカーを追加する
            var tracker2 = new Tracker();
            startAngleChangeTracker = tracker2;
            tracker2.Type = TrackerType.Point;
            startAngleChangeTracker.ClientColorNo = SystemColorNo.TransientPointFirst;
            startAngleChangeTracker.CursorName = "MoveBasePoint";
            startAngleChangeTracker.ToolTipText = "回転の開始角度を変更します。";
            startAngleChangeTracker.Clicked += StartAngleChangeTrackerClicked;
            startAngleChangeTracker.LayoutID = layoutID;
            startAngleChangeTracker.Viewport = viewport;

            // The start-angle tracker sits away from the center along the reference vector turned
            // by startAngle; GetStartAngleChangeTrackerVector sets the distance.
            var vec = GetStartAngleChangeTrackerVector(viewport);
            var pt = basePoint + vec;
            startAngleChangeTracker.Point = pt;
            AddTracker(startAngleChangeTracker);

            // 回転の開始角度用の点選択
            selectStartAnglePoint = new SelectPoint();
            if (DrawingMode == DrawingMode.Layout) {
                selectStartAnglePoint.SelectMode = SelectPoint.SelectModeFlags.PaperSpace;
            } else {
                selectStartAnglePoint.SelectMode = SelectPoint.SelectModeFlags.ModelSpace;
            }

            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "回転角を指定します";

            var startAngle = this.startAngle;
            // Builds the plane from the current center, normal, reference vector and start angle;
            // OnSelectChangedPoint repeats this call after either the center or the start angle
            // changes.
            selectAngleOnPlane.SetPlane(DrawingMode, basePoint, normal, vector, startAngle, SelectAngleOnPlane.AngleRangeMode.Current);
            SelectItem = selectAngleOnPlane;

            // Only the center tracker is set visible here; the start-angle tracker's visibility is
            // first set at the end of OnSelectChangedPoint.
            centerChangeTracker.Visible = true;
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
        }

        public override void OnEnterStatus(CommandStatus status)
        {
        }

        public override void OnBack()
        {
            // 再選択して呼び出しもとへ戻す
            ReSelectOnEnd = true;
            CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            // 常にBackできる
            status.Enabled = true;
        }

        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
        {
            // CancelUpdateEntities is called here and in the other callers because this command's
            // Modify does not call it itself.
            CancelUpdateEntities();

            Modify(entities, tempItem);

            // 描画を更新する
            SetRedrawRubber();
        }

        public override void OnLeaveAngleOnPlane()
        {
            // Leaving only cancels and redraws; Modify is not called here.
            CancelUpdateEntities();

            // 描画を更新する
            SetRedrawRubber();
        }

        /// <summary>
        /// The item is not read; the flush commits whatever the most recent OnMoveAngleOnPlane
        /// applied through Modify.
        /// </summary>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
        {
            // セッション開始、終了を実施
            FlushUpdateEntities();

            // 終了して呼出し元へ戻す
            CommandEnd();
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The active SelectItem decides which tracker follows the cursor; if neither point
            // selection is active, nothing moves.
            if (SelectItem == selectCenterPoint) {
                centerChangeTracker.LayoutID = tempItem.Layout.ID;
                centerChangeTracker.Viewport = tempItem.Viewport;
                centerChangeTracker.Point = tempItem.Point;

            } else if (SelectItem == selectStartAnglePoint) {
                startAngleChangeTracker.LayoutID = tempItem.Layout.ID;
                startAngleChangeTracker.Viewport = tempItem.Viewport;
                startAngleChangeTracker.Point = tempItem.Point;
            } 
        }

        public override void OnLeavePoint()
        {
        }

        public override void OnSelectChangedPoint()
        {
            if (SelectItem == selectCenterPoint) {
                if (selectCenterPoint.Count == 0) {
                    return;
                }

                var tempItem = selectCenterPoint[0];
                centerChangeTracker.LayoutID = tempItem.Layout.ID;
                centerChangeTracker.Viewport = tempItem.Viewport;
                centerChangeTracker.Point = tempItem.Point;
                // The new center replaces basePoint, and the start-angle tracker is moved so it
                // keeps the same start angle around the new center.
                basePoint = tempItem.Point;
                var viewport = tempItem.Viewport;
                this.viewport = viewport;

                var vec = GetStartAngleChangeTrackerVector(viewport);
                var pt = basePoint + vec;
                startAngleChangeTracker.Point = pt;

                selectCenterPoint.Clear();

            } else if (SelectItem == selectStartAnglePoint) {
                if (selectStartAnglePoint.Count == 0) {
                    return;
                }
                var tempItem = selectStartAnglePoint[0];
                startAngleChangeTracker.LayoutID = tempItem.Layout.ID;
                startAngleChangeTracker.Viewport = tempItem.Viewport;
                startAngleChangeTracker.Point = tempItem.Point;
                // The center tracker is put on the picked point's layout and viewport, so both
                // PaperPoint values come from the same layout and viewport before they are
                // subtracted.
                centerChangeTracker.LayoutID = tempItem.Layout.ID;
                centerChangeTracker.Viewport = tempItem.Viewport;
                centerChangeTracker.Point = basePoint;

                {
                    // The start angle is the XY angle of the center-to-tracker vector less 90; for
                    // example, an AngleXY of 135 gives 45 before Angle.Revise is applied.
                    var t = (Point)startAngleChangeTracker.PaperPoint - (Point)centerChangeTracker.PaperPoint;
                    double baseAngle = (t.AngleXY() - 90.0);
                    startAngle = baseAngle;
                    startAngle = Angle.Revise(baseAngle);
                }

                viewport = tempItem.Viewport;

                selectStartAnglePoint.Clear();
            } else {
                // With no point selection active, the angle selection is not re-armed and the
                // trackers are left as they are.
                return;
            }

            // 表示を更新するためにもう一度処理を行う
            {
                // Re-arms the angle selection with the updated center or start angle, then both
                // trackers are shown again.
                var startAngle = this.startAngle;
                selectAngleOnPlane.SetPlane(DrawingMode, basePoint, normal, vector, startAngle, SelectAngleOnPlane.AngleRangeMode.Current);
                SelectItem = selectAngleOnPlane;
            }

            centerChangeTracker.Visible = true;
            startAngleChangeTracker.Visible = true;
        }

        /// <summary>
        /// 実体を修正
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="selectedItem"></param>
        private void Modify(DbEntities entities, SelectedAngleOnPlane selectedItem)
        {
            // The caller must pass a non-null item; OnMoveAngleOnPlane is the only caller.
            var arg = new ModifyPieceRotateArg();
            arg.Name = name;
            // For example, a center moved from (0,0) to (5,2) gives an offset of (5,2).
            arg.BasePointOffset = basePoint - startBasePoint;
            arg.Angle = selectedItem.Angle;

            // Entities without IModifyPieceRotate are skipped; one argument object is shared by
            // all the others.
            foreach (var entity in entities.Values) {
                // 回転可能なエンティティかをチェック
                var obj = entity as IModifyPieceRotate;
                if (obj != null) {
                    obj.ModifyPieceRotate(arg);
                }
            }
        }

        private void CenterChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // Both trackers are hidden while the new center is picked; OnSelectChangedPoint shows
            // them again.
            CancelUpdateEntities();

            selectCenterPoint.Clear();
            selectCenterPoint.CursorName = "SelectPointMoveBasePoint";
            SelectItem = selectCenterPoint;
            OperationMessage = "回転の中心位置を指定します";

            centerChangeTracker.Visible = false;
            startAngleChangeTracker.Visible = false;
        }

        private void StartAngleChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // Only the start-angle tracker is hidden, so the center tracker stays visible while
            // the angle point is picked.
            CancelUpdateEntities();

            selectStartAnglePoint.Clear();
            selectStartAnglePoint.CursorName = "SelectPointRotateBasePoint";
            SelectItem = selectStartAnglePoint;
            OperationMessage = "回転の開始角度を指定します";

            startAngleChangeTracker.Visible = false;
        }

        /// <summary>
        /// Returns the offset from the center to the start-angle tracker: the unit reference vector
        /// turned about Z by startAngle, scaled to length 20, then divided by the viewport scale
        /// when a viewport is set; with a scale of 2 the length becomes 10.
        /// </summary>
        private Point GetStartAngleChangeTrackerVector(Viewport viewport)
        {
            var vector = this.vector;
            vector.RotateZ(startAngle);
            vector *= 20.0;
            if (viewport != null) {
                vector /= viewport.Scale;
            }
            return vector;
        }

    }
}
