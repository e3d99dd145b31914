/*
 * Three point-picking commands built on SelectPointBase that each sample a value from picked
 * points and pass it to the owning command. SpuitHeight sends the Z of one picked point.
 * SpuitDistance sends the rounded distance between two picks. SpuitAngleByPoints sends the rounded
 * XY angle from the first pick to the second, measured in a plane built from the second point's
 * normal and vector. All three turn off the base's revise, hold and crosshair options, show the
 * select-point panel on Start and Activated, and clear SelectedPoints after reporting so the next
 * pick starts over. The distance and angle commands also keep preview state: OnMovePoint stores
 * the hovered point and recomputes the value, DrawWindowRubber draws a rubber line from the first
 * pick to it, and the tooltip shows the value.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using Point = ValleLia.Math.Point;


namespace ValleLia.Commands
{
    /// <summary>
    /// 高さスポイトコマンド
    /// </summary>
    public class SpuitHeight : SelectPointBase
    {
        /// <summary>
        /// 種類
        /// </summary>
        public string Type;

        /// <summary>
        /// キー
        /// </summary>
        public string Key;

        /// <summary>
        /// 操作メッセージ
        /// </summary>
        public string OperationMessage;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpuitHeight()
        {
        }

        /// <summary>
        /// 検索する場合のビューポート ビューポート外無視の場合設定 
        /// </summary>
        protected override Viewport ViewportToSearch
        {
            // Null names no viewport to limit the point search to.
            get { return null; }
        }

        /// <summary>
        /// 点参照の場合十字線ありsセットする場合オーバーライド
        /// </summary>
        protected override bool EnabledRubberCross
        {
            // No crosshair rubber is drawn while picking.
            get { return false; }
        }

        /// <summary>
        /// ビューポートモードを固定化する
        /// </summary>
        protected override bool HoldViewportMode
        {
            get { return false; }
        }

        /// <summary>
        /// サブモード(修正変形等)モードを使用
        /// </summary>
        protected override bool ReviseMode
        {
            // Revise mode is off. With IsEnableDrawingModeChange also false, the base's documented
            // rule takes the drawing mode from GetSelectDrawingMode. The revise base point,
            // vector, pitches and angle below return empty or zero values.
            get { return false; }
        }

        /// <summary>
        /// 各モードを固定化
        /// </summary>
        protected override bool HoldMode
        {
            get { return false; }
        }

        /// <summary>
        /// XY限定モードを使用
        /// </summary>
        protected override bool XYReviseMode
        {
            get { return false; }
        }

        /// <summary>
        /// 修正モードでの長さ・距離・角度の計算に基準となる点
        /// </summary>
        protected override Point ReviseBasePoint
        {
            get { return Point.Empty; }
        }

        /// <summary>
        /// 修正モードでの長さ・距離・角度の計算に基準となるベクトル
        /// </summary>
        protected override Point ReviseBaseVector
        {
            get { return Point.Empty; }
        }

        /// <summary>
        /// 修正モードでA(寸法)ボタン 表示用の固定角度遊動間隔 単位[度]
        /// </summary>
        protected override double ReviseAnglePitch
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 修正モードでL(寸法)ボタン 表示用の固定寸法遊動間隔 単位[mm]
        /// </summary>
        protected override double ReviseLengthPitch
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 修正モードでθBボタン押して入力する基準角度を有効にする
        /// </summary>
        protected override bool EnabledReviseBaseAngle
        {
            get { return true; }
        }

        /// <summary>
        /// 修正モードでの基準角度
        /// </summary>
        protected override double ReviseBaseAngle
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 点を選択した場合
        /// </summary>
        protected override void OnSelectChangedPoint()
        {
            // Guards the empty list: one point is enough here, because the height comes only from
            // the first selected point.
            if (SelectedPoints.Count < 1)
                return;

            /////

            double height = SelectedPoints[0].Point.Z;

            // Sends the Z coordinate as the sampled height; picking (10, 20, 350) sends 350. The
            // list is cleared afterwards, so every later pick reports a new height on its own.
            this.Command.SpuitedHeight(height);

            /////

            this.SelectedPoints.Clear();
        }

        /// <summary>
        /// 移動する場合
        /// </summary>
        /// <param name="tempItem"></param>
        protected override void OnMovePoint(SelectedPoint tempItem)
        {
        }

        /// <summary>
        /// 移動が終了した場合
        /// </summary>
        protected override void OnLeavePoint()
        {
        }

        /// <summary>
        /// 描画系モードの変更を可能にする場合 オーバーライド必要
        /// </summary>
        /// <returns></returns>
        internal override bool IsEnableDrawingModeChange()
        {
            // Drawing-mode changes are refused, so the mode comes from GetSelectDrawingMode.
            return false;
        }

        /// <summary>
        /// モードでDrawingModeを取得
        /// ReviseMode=false　かつ　IsEnableDrawingModeChange=false場合取得 
        /// </summary>
        /// <returns></returns>
        internal override DrawingMode GetSelectDrawingMode()
        {
            // Height mode is fixed for this command, unlike the other two commands, which return
            // their public DrawingMode field.
            return DrawingMode.HeightMode;
        }

        /// <summary>
        /// 現在の操作を指示メッセージで取得 オーバーライド推奨
        /// </summary>
        /// <returns></returns>
        internal override string GetOperationMessage()
        {
            // Returns the public field as set by whoever creates the command; it is null if never
            // assigned.
            return this.OperationMessage;
        }

        /// <summary>
        /// 始動 オーバーライドで親メソッド必須
        /// </summary>
        internal override void Start()
        {
            // The parent Start runs first, as the base requires of overrides, before the panel is
            // shown.
            base.Start();

            // The select-point panel is shown here and again in Activated, so it comes back when
            // the command is reactivated.
            this.Command.Document.ShowSelectPointPanel();
        }

        /// <summary>
        /// 終端 オーバーライドで親メソッド必須
        /// </summary>
        internal override void End()
        {
            base.End();
        }

        /// <summary>
        /// アクティベイト オーバーライドで親メソッド必須
        /// </summary>
        internal override void Activated()
        {
            base.Activated();

            // Same panel call as in Start, for the case where the command becomes active again.
            this.Command.Document.ShowSelectPointPanel();
        }

        /// <summary>
        /// モード変更 オーバーライド推奨
        /// UI操作により描画系モードが変更した際に実行される
        /// </summary>
        internal override void ModeChanged()
        {
            base.ModeChanged();
        }

        /// <summary>
        /// ENTER処理 オーバーライドが必要な場合
        /// ENTERで完了の場合 return false
        /// </summary>
        /// <returns></returns>
        internal override bool Enter()
        {
            // The base treats false as "ENTER completes", so returning true means ENTER does not
            // finish this command.
            return true;
        }

        /// <summary>
        /// ステータス変更 オーバーライド推奨
        /// UI操作によりステータスの状態が変更した際に実行される
        /// </summary>
        /// <param name="status"></param>
        internal override bool EnterStatus(CommandStatus status)
        {
            // The status is disabled, and true is returned to the caller.
            status.Enabled = false;

            return true;
        }
    }

    /// <summary>
    /// 距離スポイトコマンド
    /// </summary>
    public class SpuitDistance : SelectPointBase
    {
        /// <summary>
        /// True only while tempDistance holds a value for the current hover or the last second
        /// pick; it gates both the rubber line and the distance in the tooltip.
        /// </summary>
        private bool enabledTempDistance;
        /// <summary>
        /// Last computed distance from the first selected point, already rounded by Calc.Round.
        /// </summary>
        private double tempDistance;
        private DrawingMode drawingMode;
        /// <summary>
        /// Copy of the last hovered point. It is allocated once and overwritten with Copy, and
        /// DrawLine reads its Point and Viewport.
        /// </summary>
        private SelectedPoint lastTempPoint;

        /// <summary>
        /// 種類
        /// </summary>
        public string Type;

        /// <summary>
        /// キー
        /// </summary>
        public string Key;

        /// <summary>
        /// 描画モード
        /// </summary>
        public DrawingMode DrawingMode;

        /// <summary>
        /// ツールチップテキスト
        /// </summary>
        public string ToolTipText;

        /// <summary>
        /// 操作メッセージ
        /// </summary>
        public string OperationMessage;

        /// <summary>
        /// 検索するビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpuitDistance()
        {
            // Allocated up front, so the Copy in OnMovePoint has a target and DrawLine never reads
            // a null point.
            lastTempPoint = new SelectedPoint();
        }

        /// <summary>
        /// 検索する場合のビューポート ビューポート外無視の場合設定 
        /// </summary>
        protected override Viewport ViewportToSearch
        {
            get { return null; }
        }

        /// <summary>
        /// 点参照の場合十字線ありsセットする場合オーバーライド
        /// </summary>
        protected override bool EnabledRubberCross
        {
            get { return false; }
        }

        /// <summary>
        /// ビューポートモードを固定化する
        /// </summary>
        protected override bool HoldViewportMode
        {
            get { return false; }
        }

        /// <summary>
        /// サブモード(修正変形等)モードを使用
        /// </summary>
        protected override bool ReviseMode
        {
            get { return false; }
        }

        /// <summary>
        /// 各モードを固定化
        /// </summary>
        protected override bool HoldMode
        {
            get { return false; }
        }

        /// <summary>
        /// XY限定モードを使用
        /// </summary>
        protected override bool XYReviseMode
        {
            get { return false; }
        }

        /// <summary>
        /// 修正モードでの長さ・距離・角度の計算に基準となる点
        /// </summary>
        protected override Point ReviseBasePoint
        {
            get { return Point.Empty; }
        }

        /// <summary>
        /// 修正モードでの長さ・距離・角度の計算に基準となるベクトル
        /// </summary>
        protected override Point ReviseBaseVector
        {
            get { return Point.Empty; }
        }

        /// <summary>
        /// 修正モードでA(寸法)ボタン 表示用の固定角度遊動間隔 単位[度]
        /// </summary>
        protected override double ReviseAnglePitch
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 修正モードでL(寸法)ボタン 表示用の固定寸法遊動間隔 単位[mm]
        /// </summary>
        protected override double ReviseLengthPitch
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 修正モードでθBボタン押して入力する基準角度を有効にする
        /// </summary>
        protected override bool EnabledReviseBaseAngle
        {
            get { return true; }
        }

        /// <summary>
        /// 修正モードでの基準角度
        /// </summary>
        protected override double ReviseBaseAngle
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 一時アイテムを作成
        /// </summary>
        /// <param name="selectedPoint"></param>
        /// <returns></returns>
        bool SetTempItem(SelectedPoint selectedPoint)
        {
            // With no first point yet there is no base to measure from, so the preview stays off
            // while the first point is being chosen.
            if (SelectedPoints.Count < 1)
                return false;

            // The first selected point is always the base of the measurement.
            var basePoint = SelectedPoints[0].Point;

            // The distance from the base to the given point, rounded with Calc.Round's default
            // precision; base (0,0,0) and point (300,400,0) give 500.
            tempDistance = Calc.Round(selectedPoint.Point.Distance(basePoint));

            return true;
        }

        /// <summary>
        /// 一時アイテム描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        void DrawLine(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
        {
            // Only the active drawing panel gets the rubber line; other panels return early.
            if (ActiveDrawingPanel != drawingPanel)
                return;

            // Without a valid temporary distance there is nothing to draw, for example after
            // OnLeavePoint or before the first pick.
            if (!enabledTempDistance)
                return;

            // The line needs a base point, so an empty selection draws nothing.
            if (SelectedPoints.Count < 1)
                return;

            // The pen uses the application's rubber color and is disposed at the end of the
            // method.
            var pen = new System.Drawing.Pen(Application.SystemColors.Rubber);

            var basePoint = SelectedPoints[0].Point;
            var targetPoint = lastTempPoint.Point;
            // When the hovered point came through a viewport, both points are mapped to paper
            // coordinates with that same viewport. The base point is converted with the hovered
            // point's viewport, not with its own.
            var viewport = lastTempPoint.Viewport;
            if (viewport != null)
            {
                basePoint = viewport.PointToPaper(basePoint);
                targetPoint = lastTempPoint.Viewport.PointToPaper(targetPoint);
            }

            // Model or paper coordinates are cast to PointF and converted to panel window
            // coordinates for GDI+ drawing.
            var p1 = drawingPanel.PointToWindow((System.Drawing.PointF)basePoint);
            var p2 = drawingPanel.PointToWindow((System.Drawing.PointF)targetPoint);

            graphics.DrawLine(pen, p1, p2);

            // Releases the GDI+ pen created above.
            if (pen != null) pen.Dispose();
        }

        /// <summary>
        /// 点を選択した場合
        /// </summary>
        protected override void OnSelectChangedPoint()
        {
            // The first pick only stores the base point; the measurement is sent once a second
            // point exists.
            if (SelectedPoints.Count < 2)
                return;

            /////

            enabledTempDistance = SetTempItem(SelectedPoints[1]);

            // With at least two points selected, SetTempItem always succeeds, so the distance is
            // always sent here. enabledTempDistance stays true after the clear until the next move
            // or leave.
            if (enabledTempDistance)
            {
                double distance = tempDistance;

                // Reports the rounded distance between the first and second picks to the owning
                // command.
                this.Command.SpuitedDistance(distance);
            }

            /////

            this.SelectedPoints.Clear();
        }

        /// <summary>
        /// 移動する場合
        /// </summary>
        /// <param name="tempItem"></param>
        protected override void OnMovePoint(SelectedPoint tempItem)
        {
            // The hovered point is copied before recomputing, so DrawLine draws to the same point
            // the tooltip value was computed from.
            lastTempPoint.Copy(tempItem);
            enabledTempDistance = SetTempItem(tempItem);
        }

        /// <summary>
        /// 移動が終了した場合
        /// </summary>
        protected override void OnLeavePoint()
        {
            // When the cursor leaves a point, the rubber line and the value in the tooltip are
            // hidden until the next move.
            enabledTempDistance = false;
        }

        /// <summary>
        /// ツールチップテキストのカスタマイズ可能
        /// ターゲットをに交点、直交、端点、中央等のスナップ分類を追加
        /// </summary>
        /// <returns></returns>
        protected override string GetToolTipText()
        {
            // The text starts from the configured tooltip and gets the distance and the snap name
            // appended.
            string text = this.ToolTipText;

            if (enabledTempDistance)
            {
                // Up to three decimals; a tempDistance of 500.1234 shows as "500.123 mm" on a new
                // line.
                text += string.Format("\n{0:0.###} mm", tempDistance);

                // With a value shown, the snap-point name follows it on the same line in 〔〕
                // brackets.
                string s = this.GetSearchPointName();
                if (!string.IsNullOrEmpty(s))
                {
                    string s1 = "〕";
                    text += "〔" + s + s1;
                }
                return text;
            }
            else
            {
                // Without a value, the snap-point name goes on its own line, with a leading space.
                string s = this.GetSearchPointName();
                if (!string.IsNullOrEmpty(s))
                {
                    string s1 = "〕";
                    text += "\n 〔" + s + s1;
                }
                return text;
            }
        }

        /// <summary>
        /// 描画系モードの変更を可能にする場合 オーバーライド必要
        /// </summary>
        /// <returns></returns>
        internal override bool IsEnableDrawingModeChange()
        {
            return false;
        }

        /// <summary>
        /// モードでDrawingModeを取得
        /// ReviseMode=false　かつ　IsEnableDrawingModeChange=false場合取得 
        /// </summary>
        /// <returns></returns>
        internal override DrawingMode GetSelectDrawingMode()
        {
            // Returns the public DrawingMode field that the creator sets, because mode changes are
            // refused above.
            return this.DrawingMode;
        }

        /// <summary>
        /// 現在の操作を指示メッセージで取得 オーバーライド推奨
        /// </summary>
        /// <returns></returns>
        internal override string GetOperationMessage()
        {
            return this.OperationMessage;
        }

        /// <summary>
        /// 始動 オーバーライドで親メソッド必須
        /// </summary>
        internal override void Start()
        {
            base.Start();

            // Clears any preview left from an earlier run, so no stale distance is drawn or shown.
            enabledTempDistance = false;

            this.Command.Document.ShowSelectPointPanel();
        }

        /// <summary>
        /// 終端 オーバーライドで親メソッド必須
        /// </summary>
        internal override void End()
        {
            base.End();

            // The preview flag is reset on end as well, after the parent End has run.
            enabledTempDistance = false;
        }

        /// <summary>
        /// アクティベイト オーバーライドで親メソッド必須
        /// </summary>
        internal override void Activated()
        {
            base.Activated();

            this.Command.Document.ShowSelectPointPanel();
        }

        /// <summary>
        /// モード変更 オーバーライド推奨
        /// UI操作により描画系モードが変更した際に実行される
        /// </summary>
        internal override void ModeChanged()
        {
            base.ModeChanged();
        }

        /// <summary>
        /// ENTER処理 オーバーライドが必要な場合
        /// ENTERで完了の場合 return false
        /// </summary>
        /// <returns></returns>
        internal override bool Enter()
        {
            return true;
        }

        /// <summary>
        /// ステータス変更 オーバーライド推奨
        /// UI操作によりステータスの状態が変更した際に実行される
        /// </summary>
        /// <param name="status"></param>
        internal override bool EnterStatus(CommandStatus status)
        {
            // The status is disabled, and true is returned to the caller.
            status.Enabled = false;


            return true;
        }

        /// <summary>
        /// ウィンドウラバー描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
        {
            // The base rubber is drawn first, then the distance line on top of it.
            base.DrawWindowRubber(drawingPanel, graphics);

            this.DrawLine(drawingPanel, graphics);
        }
    }

    /// <summary>
    /// 角度スポイトコマンド
    /// </summary>
    public class SpuitAngleByPoints : SelectPointBase
    {
        /// <summary>
        /// True only while tempAngle holds a value for the current hover or the last second pick;
        /// it gates the rubber line and the tooltip angle.
        /// </summary>
        private bool enabledTempAngle;
        /// <summary>
        /// Last computed angle, rounded to four decimals.
        /// </summary>
        private double tempAngle;
        private DrawingMode drawingMode;
        /// <summary>
        /// Copy of the last hovered point, allocated once and overwritten with Copy; DrawLine reads
        /// it.
        /// </summary>
        private SelectedPoint lastTempPoint;

        /// <summary>
        /// 描画モード
        /// </summary>
        public DrawingMode DrawingMode;

        /// <summary>
        /// ツールチップテキスト
        /// </summary>
        public string ToolTipText;

        /// <summary>
        /// 操作メッセージ
        /// </summary>
        public string OperationMessage;

        /// <summary>
        /// 検索するビューポート
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpuitAngleByPoints()
        {
            // Allocated up front, so OnMovePoint can Copy into it and DrawLine never reads null.
            lastTempPoint = new SelectedPoint();
        }

        /// <summary>
        /// 検索する場合のビューポート ビューポート外無視の場合設定 
        /// </summary>
        protected override Viewport ViewportToSearch
        {
            get { return null; }
        }

        /// <summary>
        /// 点参照の場合十字線ありsセットする場合オーバーライド
        /// </summary>
        protected override bool EnabledRubberCross
        {
            get { return false; }
        }

        /// <summary>
        /// ビューポートモードを固定化する
        /// </summary>
        protected override bool HoldViewportMode
        {
            get { return false; }
        }

        /// <summary>
        /// サブモード(修正変形等)モードを使用
        /// </summary>
        protected override bool ReviseMode
        {
            get { return false; }
        }

        /// <summary>
        /// 各モードを固定化
        /// </summary>
        protected override bool HoldMode
        {
            get { return false; }
        }

        /// <summary>
        /// XY限定モードを使用
        /// </summary>
        protected override bool XYReviseMode
        {
            get { return false; }
        }

        /// <summary>
        /// 修正モードでの長さ・距離・角度の計算に基準となる点
        /// </summary>
        protected override Point ReviseBasePoint
        {
            get { return Point.Empty; }
        }

        /// <summary>
        /// 修正モードでの長さ・距離・角度の計算に基準となるベクトル
        /// </summary>
        protected override Point ReviseBaseVector
        {
            get { return Point.Empty; }
        }

        /// <summary>
        /// 修正モードでA(寸法)ボタン 表示用の固定角度遊動間隔 単位[度]
        /// </summary>
        protected override double ReviseAnglePitch
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 修正モードでL(寸法)ボタン 表示用の固定寸法遊動間隔 単位[mm]
        /// </summary>
        protected override double ReviseLengthPitch
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 修正モードでθBボタン押して入力する基準角度を有効にする
        /// </summary>
        protected override bool EnabledReviseBaseAngle
        {
            get { return true; }
        }

        /// <summary>
        /// 修正モードでの基準角度
        /// </summary>
        protected override double ReviseBaseAngle
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 一時アイテムを作成
        /// </summary>
        /// <param name="selectedPoint"></param>
        /// <returns></returns>
        bool SetTempItem(SelectedPoint selectedPoint)
        {
            // Without a first point there is no base, so the angle preview stays off until the
            // first pick.
            if (SelectedPoints.Count < 1)
                return false;

            // The first selected point is always the base of the angle.
            var basePoint = SelectedPoints[0].Point;

            // The plane matrix is built from the second or hovered point's Normal and Vector, not
            // from the base point's. Both points are transformed by it, and the XY angle of their
            // difference is taken. With a matrix that leaves coordinates unchanged, base (5,5,0)
            // and point (15,5,0) give the vector (10,0,0).
            var m = Matrix.ToPlane(selectedPoint.Normal, selectedPoint.Vector);
            var vector = selectedPoint.Point * m - basePoint * m;
            // Rounded to four decimals, matching the 0.#### tooltip format.
            tempAngle = Calc.Round(vector.AngleXY(), 4);

            return true;
        }

        /// <summary>
        /// 一時アイテム描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        void DrawLine(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
        {
            // Only the active drawing panel gets the rubber line.
            if (ActiveDrawingPanel != drawingPanel)
                return;

            // Nothing is drawn while there is no valid temporary angle.
            if (!enabledTempAngle)
                return;

            if (SelectedPoints.Count < 1)
                return;

            // The pen uses the application's rubber color and is disposed after drawing.
            var pen = new System.Drawing.Pen(Application.SystemColors.Rubber);

            var basePoint = SelectedPoints[0].Point;
            var targetPoint = lastTempPoint.Point;
            // As in the distance command, both points are mapped to paper coordinates with the
            // hovered point's viewport when it has one.
            var viewport = lastTempPoint.Viewport;
            if (viewport != null)
            {
                basePoint = viewport.PointToPaper(basePoint);
                targetPoint = lastTempPoint.Viewport.PointToPaper(targetPoint);
            }

            // Points are cast to PointF and converted to panel window coordinates.
            var p1 = drawingPanel.PointToWindow((System.Drawing.PointF)basePoint);
            var p2 = drawingPanel.PointToWindow((System.Drawing.PointF)targetPoint);

            graphics.DrawLine(pen, p1, p2);

            // Releases the GDI+ pen created above.
            if (pen != null) pen.Dispose();
        }

        /// <summary>
        /// 点を選択した場合
        /// </summary>
        protected override void OnSelectChangedPoint()
        {
            // The first pick stores the base; the angle is sent once a second point is selected.
            if (SelectedPoints.Count < 2)
                return;

            /////

            enabledTempAngle = SetTempItem(SelectedPoints[1]);

            // With two points present, SetTempItem always returns true, so the angle is always
            // reported here.
            if (enabledTempAngle)
            {
                double angle = tempAngle;

                // Sends the rounded angle to the owning command before the selection is cleared.
                this.Command.SpuitedAngleByPoints(angle);
            }

            /////

            this.SelectedPoints.Clear();
        }

        /// <summary>
        /// 移動する場合
        /// </summary>
        /// <param name="tempItem"></param>
        protected override void OnMovePoint(SelectedPoint tempItem)
        {
            // The hovered point is copied first, so the rubber line and the angle refer to the
            // same point.
            lastTempPoint.Copy(tempItem);

            enabledTempAngle = SetTempItem(tempItem);
        }

        /// <summary>
        /// 移動が終了した場合
        /// </summary>
        protected override void OnLeavePoint()
        {
            // Leaving the point hides the rubber line and the tooltip angle.
            enabledTempAngle = false;
        }

        /// <summary>
        /// ツールチップテキストのカスタマイズ可能
        /// ターゲットをに交点、直交、端点、中央等のスナップ分類を追加
        /// </summary>
        /// <returns></returns>
        protected override string GetToolTipText()
        {
            // The configured tooltip text is extended with the angle and the snap name.
            string text = this.ToolTipText;

            if (this.enabledTempAngle)
            {
                // Shows up to four decimals with a degree sign; 30.12345 has already been rounded
                // to 30.1235 in SetTempItem.
                text += string.Format("\n{0:0.####} °", this.tempAngle);

                // With an angle shown, the snap-point name follows it on the same line in 〔〕
                // brackets.
                string s = this.GetSearchPointName();
                if (!string.IsNullOrEmpty(s))
                {
                    string s1 = "〕";
                    text += "〔" + s + s1;
                }
                return text;
            }
            else
            {
                // Without an angle, the snap-point name goes on a new line, with a leading space.
                string s = this.GetSearchPointName();
                if (!string.IsNullOrEmpty(s))
                {
                    string s1 = "〕";
                    text += "\n 〔" + s + s1;
                }
                return text;
            }
        }

        /// <summary>
        /// 描画系モードの変更を可能にする場合 オーバーライド必要
        /// </summary>
        /// <returns></returns>
        internal override bool IsEnableDrawingModeChange()
        {
            return false;
        }

        /// <summary>
        /// モードでDrawingModeを取得
        /// ReviseMode=false　かつ　IsEnableDrawingModeChange=false場合取得 
        /// </summary>
        /// <returns></returns>
        internal override DrawingMode GetSelectDrawingMode()
        {
            // Returns the public DrawingMode field, because drawing-mode changes are refused
            // above.
            return this.DrawingMode;
        }

        /// <summary>
        /// 現在の操作を指示メッセージで取得 オーバーライド推奨
        /// </summary>
        /// <returns></returns>
        internal override string GetOperationMessage()
        {
            return this.OperationMessage;
        }

        /// <summary>
        /// 始動 オーバーライドで親メソッド必須
        /// </summary>
        internal override void Start()
        {
            base.Start();

            // Resets the preview, so no angle from an earlier run is drawn or shown.
            enabledTempAngle = false;

            this.Command.Document.ShowSelectPointPanel();
        }

        /// <summary>
        /// 終端 オーバーライドで親メソッド必須
        /// </summary>
        internal override void End()
        {
            base.End();

            // The preview flag is cleared after the parent End has run.
            enabledTempAngle = false;
        }

        /// <summary>
        /// アクティベイト オーバーライドで親メソッド必須
        /// </summary>
        internal override void Activated()
        {
            base.Activated();

            this.Command.Document.ShowSelectPointPanel();
        }

        /// <summary>
        /// モード変更 オーバーライド推奨
        /// UI操作により描画系モードが変更した際に実行される
        /// </summary>
        internal override void ModeChanged()
        {
            base.ModeChanged();
        }

        /// <summary>
        /// ENTER処理 オーバーライドが必要な場合
        /// ENTERで完了の場合 return false
        /// </summary>
        /// <returns></returns>
        internal override bool Enter()
        {
            return true;
        }

        /// <summary>
        /// ステータス変更 オーバーライド推奨
        /// UI操作によりステータスの状態が変更した際に実行される
        /// </summary>
        /// <param name="status"></param>
        internal override bool EnterStatus(CommandStatus status)
        {
            // The status is disabled, and true is returned to the caller.
            status.Enabled = false;

            return true;
        }

        /// <summary>
        /// ウィンドウラバー描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
        {
            // The base rubber is drawn first, then the angle's base-to-target line on top of it.
            base.DrawWindowRubber(drawingPanel, graphics);

            this.DrawLine(drawingPanel, graphics);
        }
    }

}
