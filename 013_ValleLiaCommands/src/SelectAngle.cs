/*
 * Lets the user pick an angle about a base point on a plane, as an interactive command step inside
 * a drawing panel. Mouse and panel events run a point through the inherited snap search and
 * project it onto the plane given by Normal and Vector. The point's angle from a start direction
 * is measured and folded to the range mode. The result is kept in tempItem, and changes are
 * reported through Command.OnMoveAngle, OnLeaveAngle and OnSelectAngle. Callers set the base
 * point, plane and range with SetViewport: the two-point form first asks for the start direction,
 * while the one-point form takes it as given. After a mouse drag, a DragValueBar lets the dragged
 * offset be edited, and the rubber methods draw the arc, projection lines and drag scale from the
 * same shared fields.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Matrix = ValleLia.Math.Matrix;
using PointF = ValleLia.Math.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    /// <summary>
    /// 角度取得クラスです。
    /// </summary>
    public partial class SelectAngle : SelectSearchPointItem
    {
        #region "Field"

        // マウスダウンの位置
        private System.Drawing.Point mouseDownPoint;
        // ドラックの開始
        private bool dragBegin;

        // 選択設定
        private SelectAngleSettings selectAngleSettings;

        // テンポラリ
        private bool enableTempItem;
        /// <summary>
        /// The angle being built from the current cursor. Its fields only count while
        /// enableTempItem is true; GetTempItem, Select, RepeatTemp and the rubber drawing all read
        /// it.
        /// </summary>
        private SelectedAngle tempItem;
        // 投影線
        private bool paperProject;
        /// <summary>
        /// Runs from the picked point (S) to its projection on the angle plane (E). The distance
        /// from basePoint to E is the radius used for both arcs and for the status-bar point.
        /// </summary>
        private Line projectLine;
        /// <summary>
        /// Viewport the picked point came from. When set, the rubber drawing maps model points to
        /// paper through it, and ViewportToSearch returns it while Shift is held on the angle step.
        /// </summary>
        private Viewport projectViewport;

        // 補正角度
        private double reviseAngle;

        // ドラッグ角度
        private double dragAngle;
        /// <summary>
        /// Previous total angle. It is handed to ReviseRange so that, in the full range, a new
        /// angle stays on the same side of zero as the last one instead of jumping by 360.
        /// </summary>
        private double lastAngle;
        // ラスト選択
        private bool enableLastTempItem;
        /// <summary>
        /// Snapshot of tempItem taken by SetLastTempItem before each update. IsChangedTempItem
        /// compares against it to decide whether an OnMoveAngle or OnLeaveAngle notice is due.
        /// </summary>
        private SelectedAngle lastTempItem;

        // 補助点追加
        private bool addAdditionalPointMode;
        /// <summary>
        /// Extra points, from add-point mode or from callers. GetAdditionalPoint hands them to the
        /// inherited search; Start and ModeChanged clear them.
        /// </summary>
        private PointArray additionalPoints;

        /// <summary>
        /// 角度の取得位置モード
        /// </summary>
        private enum SelectAngleMode
        {
            /// <summary>
            /// 基点から可変角度取得モード
            /// </summary>
            OnePoint,
            /// <summary>
            /// ２点指示によるモード
            /// </summary>
            TwoPoint
        };
        // 選択角度モード
        private SelectAngleMode selectAngleMode;

        // 基準投影面
        private Viewport baseViewport;
        // 基準位置
        private Point basePoint;
        // 角度範囲
        private AngleRangeMode angleRangeMode;

        /// <summary>
        /// 角度の範囲モード
        /// </summary>
        public enum AngleRangeMode
        {
            /// <summary>
            /// 全角度 -360度～360度
            /// </summary>
            Full,
            /// <summary>
            /// +-180度
            /// </summary>
            Range180,
            /// <summary>
            /// 0度～360度
            /// </summary>
            Range360,

            // The names other versions give the full range (any angle).
            None = Full,
            /// <summary>
            /// None and Free share Full's value, so every test on angleRangeMode in this class, in
            /// ReviseRange and SetTempItem, treats them exactly as Full.
            /// </summary>
            Free = Full,
            // 0 to 2π, 2π itself giving 0: the 0度～360度 range (Revise360 keeps 360 out).
            B2P_If_2P_zero_then_0_else_2P_Sandwiched = Range360
        };

        // 開始角度
        private double startAngle;

        // 開始角度位置の設定
        private bool enableSelectStartAngle;
        /// <summary>
        /// True while the two-point mode waits for the start direction. Select clears it once a
        /// start point is fixed, and sets it again after an angle has been sent.
        /// </summary>
        private bool selectStartAngleMode;
        /// <summary>
        /// Whether the start point came from a snap search. In that case SetStartAngle can drop it
        /// straight along the plane normal instead of along the view.
        /// </summary>
        private bool startProjectIsSearch;
        private bool startProjectIsRevise;
        /// <summary>
        /// Runs from the start point to its projection on the plane. startAngle is measured to its
        /// E end, and DrawStartProjectLine draws it dotted.
        /// </summary>
        private Line startProjectLine;
        private Viewport startProjectViewport;

        // ドラッグバー
        private DragValueBar dragValueBar;
        /// <summary>
        /// The value bar is given a non-negative value, so this remembers that the dragged offset
        /// was negative; DragValueBar_ValueChanged negates the bar value back.
        /// </summary>
        private bool dragValueSignChange;

        /// <summary>
        /// 検索方式
        /// </summary>
        private enum SearchMethod
        {
            /// <summary>
            /// 通常
            /// </summary>
            Normal,
            /// <summary>
            /// オブジェクトスナップ
            /// </summary>
            OSnap,
            /// <summary>
            /// 等分
            /// </summary>
            Divide,
            /// <summary>
            /// 仮想交点
            /// </summary>
            Cross
        };
        // サーチ方式
        private SearchMethod searchMethod;
        /// <summary>
        /// Snap type used while searchMethod is OSnap. The SearchMethod overload of
        /// StartSearchMethod sets it to 0, so no OSnap status check matches after leaving OSnap.
        /// </summary>
        private OSnapType osnapType;
        /// <summary>
        /// Entity type passed to the search calls to limit what is snapped. Null means no limit,
        /// and Select resets it to null unless the search mask is pinned.
        /// </summary>
        private string searchEntityType;
        /// <summary>
        /// First pick of a Divide or Cross search, copied in by Select. A null Layout means no
        /// first pick has been taken yet.
        /// </summary>
        private SelectedPoint searchMethodLastItem;
        /// <summary>
        /// Pick under the cursor for a Divide or Cross search, filled by SetSearchPointTempItem on
        /// each move.
        /// </summary>
        private SelectedPoint searchMethodTempItem;
        /// <summary>
        /// Final point the angle is taken from, whichever search method produced it. A null Layout
        /// means nothing usable is under the cursor.
        /// </summary>
        private SelectedPoint searchPointTempItem;

        /// <summary>
        /// カーソル
        /// </summary>
        public string CursorName;
        /// <summary>
        /// ツールチップ
        /// </summary>
        public string ToolTipText;

        #endregion

        #region "Constructor"

        /// <summary>
        /// インスタンスの初期化
        /// </summary>
        public SelectAngle()
        {
            // Every selection holder is created here, so the later Copy, Reset and Layout checks
            // always work on real objects.
            tempItem = new SelectedAngle();
            lastTempItem = new SelectedAngle();

            additionalPoints = new PointArray();

            selectAngleSettings = new SelectAngleSettings();
            searchMethodLastItem = new SelectedPoint();
            searchMethodTempItem = new SelectedPoint();
            searchPointTempItem = new SelectedPoint();
        }

        #endregion

        #region "Propety"

        private bool HoldMode
        {
            get
            {
                // Reads Shift at the moment of the call; nothing is stored between calls.
                bool ret = Application.ModifierKeys.Shift;
                // GC.KeepAlive(this) only keeps this instance reachable up to this point. It does
                // not change the value returned; the same call closes most methods here.
                GC.KeepAlive(this);
                return ret;
            }
        }

        private bool ReviseMode
        {
            get
            {
                bool ret;
                // Ctrl inverts the saved Revise setting for as long as it is held. With Revise on,
                // Ctrl gives free angles; with it off, Ctrl gives pitch-rounded ones.
                if (Application.ModifierKeys.Ctrl)
                {
                    ret = !selectAngleSettings.Revise;
                }
                else
                {
                    ret = selectAngleSettings.Revise;
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        private double ReviseAnglePitch
        {
            get
            {
                // Pitch used to round the start angle and the revise angle. DragAnglePitch reads
                // the same setting, so drag steps and picked angles share one pitch.
                double ret = selectAngleSettings.AnglePitch;
                GC.KeepAlive(this);
                return ret;
            }
        }

        private double DragAnglePitch
        {
            get
            {
                double ret = selectAngleSettings.AnglePitch;
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// スナップモードを示す値を取得します。
        /// </summary>
        protected override bool SnapMode
        {
            get
            {
                // Follows the panel's Search toggle, which the Search operation flips and
                // OperationStatus reports as checked.
                bool ret = selectAngleSettings.Search;
                GC.KeepAlive(this);
                return ret;
            }
        }

        #endregion

        #region "Property"

        /// <summary>
        /// 操作モードに応じた検索対象ビューポートを取得します。
        /// 例：浮きウィンドウ
        /// </summary>
        protected override Viewport ViewportToSearch
        {
            get
            {
                // With Shift held, the search is tied to the viewport of the current start
                // projection on the start step, or of the angle projection on the angle step.
                // Otherwise null is returned.
                bool hold = Application.ModifierKeys.Shift;
                GC.KeepAlive(this);

                if (hold)
                {
                    if (selectStartAngleMode)
                    {
                        return startProjectViewport;
                    }
                    else
                    {
                        return projectViewport;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// ラバークロス表示を取得します。
        /// </summary>
        protected override bool EnabledRubberCross
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// グリッド有効時の描画設定を取得します。
        /// </summary>
        protected override bool EnabledGrid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 法線ベクトルを取得します。
        /// </summary>
        protected Point Normal
        {
            get
            {
                Point ret = new Point();
                // With no base viewport the normal is the Z axis. When neither the viewport nor
                // ViewportReviseOnPaper asks for paper revision, the base-plane normal is used;
                // otherwise the viewport normal. Vector makes the same test, so both axes always
                // come from one plane.
                if (baseViewport != null)
                {
                    if (!baseViewport.PointReviseOnPaper && !ViewportReviseOnPaper)
                    {
                        ret = baseViewport.BasePlaneNormal;
                    }
                    else
                    {
                        ret = baseViewport.Normal;
                    }
                }
                else
                {
                    ret = Point.ZVector;
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// ベクトルを取得します。
        /// </summary>
        protected Point Vector
        {
            get
            {
                Point ret = new Point();
                if (baseViewport != null)
                {
                    // X axis of the angle plane. Angle 0 points along it, and the local Y axis is
                    // Point.Cross(Normal, Vector), so angles grow from this axis toward that one.
                    if (!baseViewport.PointReviseOnPaper && !ViewportReviseOnPaper)
                    {
                        ret = baseViewport.BasePlaneVector;
                    }
                    else
                    {
                        ret = baseViewport.Vector;
                    }
                }
                else
                {
                    ret = Point.XVector;
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 基準ビューポートを取得します。
        /// </summary>
        public Viewport BaseViewport
        {
            get
            {
                return baseViewport;
            }
        }

        /// <summary>
        /// 基準点を取得します。
        /// </summary>
        public Point BasePoint
        {
            get {
                return basePoint;
            }
        }

        /// <summary>
        /// 開始角度を取得します。
        /// </summary>
        public double StartAngle
        {
            get {
                return startAngle;
            }
        }

        /// <summary>
        /// 角度の範囲モードを取得します。
        /// </summary>
        public AngleRangeMode RangeMode
        {
            get {
                return angleRangeMode;
            }
        }

        /// <summary>
        /// パネルを取得します。
        /// </summary>
        public ISelectAnglePanel Panel
        {
            get
            {
                return selectAngleSettings;
            }
        }

        /// <summary>
        /// 補正角度を設定します。
        /// </summary>
        /// <param name="angle">補正角度（一連の操作で補正設定が変われば丸め処理も変えたい為）</param>
        public SelectedAngle GetTempItem(double angle)
        {
            // Builds tempItem from the given angle, folded by the range mode, and then clears
            // enableTempItem. The returned item is therefore not treated as a pending temporary by
            // Select, RepeatTemp or the rubber drawing.
            SetTempItem(angle);

            enableTempItem = false;

            return tempItem;
        }

        /// <summary>
        /// 開始角度を選択するモードか取得します。
        /// </summary>
        public bool IsSelectStartAngleMode()
        {
            return selectStartAngleMode;
        }

        #endregion

        #region "Event handler"

        private void DragValueBar_Closed(object sender, EventArgs e)
        {
            // DragCancel is read before the reference is dropped. dragValueBar is set to null
            // first because MouseLeave, Select's callers and the mouse handlers do nothing while a
            // bar is open.
            bool cancel = dragValueBar.DragCancel;

            dragBegin = false;
            dragValueBar = null;

            if (cancel)
            {
                // A cancelled bar resets the cursor state as if the mouse had left the panel, so
                // the temporary angle is recomputed from no active point.
                MouseLeave(null);
            }
            else
            {
                // 操作単位
                Select();
            }
        }

        private void DragValueBar_ValueChanged(object sender, EventArgs e)
        {
            DragValueBar valueBar = dragValueBar;
            if (valueBar != null)
            {
                // Example: a drag of -15 opened the bar at 15 with the sign flag set. Moving the
                // bar to 20 passes -20, which gives tempItem.Angle = reviseAngle - 20.
                double val = valueBar.Value;
                if (dragValueSignChange) val = -val;
                ChangedDragValue(val);
            }
        }

        #endregion

        #region "Override method"

        /// <summary>
        /// ラバークロスの線を取得します。
        /// </summary>
        protected override Line GetRubberCrossLine(Viewport viewport)
        {
            // An empty line, matching EnabledRubberCross being false here.
            Line ret = Line.Empty;
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 補助点を取得します。
        /// </summary>
        protected override PointArray GetAdditionalPoint()
        {
            return additionalPoints;
        }

        /// <summary>
        /// ドローイングモードの変更が可能か取得します。
        /// </summary>
        internal override bool IsEnableDrawingModeChange()
        {
            return false;
        }

        /// <summary>
        /// 操作メッセージを取得します。
        /// </summary>
        internal override string GetOperationMessage()
        {
            // Divide and Cross give their own prompts. Otherwise a prompt is only given in
            // add-point mode, and null means no message.
            string ret = null;
            switch (searchMethod)
            {
                case SearchMethod.Divide:
                    ret = "等分点を取得する２点を指定します";
                    break;

                case SearchMethod.Cross:
                    ret = "仮想交点を取得する２本の線を選択します";
                    break;
                default:
                    if (addAdditionalPointMode)
                    {
                        ret = "追加する補助点の位置を指定します";
                    }
                    break;
            }
            return ret;
        }


        /// <summary>
        /// 開始処理
        /// </summary>
        internal override void Start()
        {
            // Kept true while the command runs; End sets it back to false.
            Database.HideViewButtonOnlyCurrentViewport = true;

            // 角度
            reviseAngle = 0;
            dragAngle = 0;
            lastAngle = 0;

            // 補助点
            addAdditionalPointMode = false;
            additionalPoints.Clear();


            enableTempItem = false;
            enableLastTempItem = false;

            // 開始角度選択モード
            enableSelectStartAngle = false;
            // Two-point mode begins by asking for the start direction. One-point mode, whose start
            // angle came from SetViewport, goes straight to the angle step.
            selectStartAngleMode = (selectAngleMode == SelectAngleMode.TwoPoint);

            // 検索方式
            StartSearchMethod(SearchMethod.Normal);
            searchEntityType = null;

            // 選択設定
            selectAngleSettings.Load();

            Command.Document.ShowSelectPointPanel();
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        internal override void End()
        {
            // 操作フロー中、見えない境界線を表示する
            Database.HideViewButtonOnlyCurrentViewport = false;

            // Drops the temporary so no old angle stays marked as pending, then saves the panel
            // settings so the next Start loads them.
            enableTempItem = false;

            selectAngleSettings.Save();

            if (ActiveDrawingPanel != null)
            {
                // Forces the rubber to redraw without this command's lines, and clears the tooltip
                // and the status-bar point.
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// アクティブ開始
        /// </summary>
        internal override void Activated()
        {
            Command.Document.ShowSelectPointPanel();
        }

        /// <summary>
        /// モード変更の開始
        /// </summary>
        internal override void ModeChanged()
        {
            // Additional points are dropped whenever the drawing mode changes.
            additionalPoints.Clear();
        }

        /// <summary>
        /// マウスを押した
        /// </summary>
        internal override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // ドラッグバー
            if (dragValueBar == null)
            {
                // While a value bar is open, presses are ignored. Otherwise the press point is
                // kept for MouseDrag to measure the drag threshold, and any earlier drag state is
                // cleared.
                SetActiveMousePoint(drawingPanel, point);

                mouseDownPoint = point;
                dragBegin = false;
            }
        }

        /// <summary>
        /// マウスがドラックした
        /// </summary>
        internal override void MouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // ドラッグバーの表示
            if (dragValueBar == null && ActiveDrawingPanel == drawingPanel)
            {
                if (!addAdditionalPointMode)
                {
                    if (!dragBegin)
                    {
                        // A drag only starts when a search point is under the cursor and the
                        // cursor has left the range from SelectItem.GetDragBeginRange around the
                        // press point. Small jitters therefore remain a click.
                        if (SearchSearchPoint == null) return;
                        Rectangle range = SelectItem.GetDragBeginRange(mouseDownPoint);
                        if (range.Contains(point)) return;
                        dragBegin = true;
                    }
                    // Once dragging, moves change only the drag offset through
                    // DragActiveMousePoint instead of picking a new point. The snapped point stays
                    // fixed.
                    SetActiveMousePoint(drawingPanel, point);
                    DragActiveMousePoint();
                }
            }
        }

        /// <summary>
        /// マウスを離した
        /// </summary>
        internal override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // ドラッグバー
            if (dragValueBar == null)
            {
                // A drag that changed the angle opens the value bar for fine adjustment. A plain
                // click, or a drag with zero offset, selects at once through Select.
                if (dragBegin && dragAngle != 0)
                {
                    // ツールチップを消します。
                    drawingPanel.HideToolTip();

                    // ドラッグ値
                    double val = dragAngle;

                    // ドラッグ値のバーを生成
                    dragValueSignChange = false;
                    if (val < 0)
                    {
                        dragValueSignChange = true;
                        val = -val;
                    }

                    // The bar is shown with the absolute offset. Its Closed handler later commits
                    // or cancels, and until then the mouse handlers stay idle.
                    dragValueBar = new DragValueBar();
                    dragValueBar.Value = val;
                    dragValueBar.Closed += new EventHandler(this.DragValueBar_Closed);
                    dragValueBar.ValueChanged += new EventHandler(this.DragValueBar_ValueChanged);
                    dragValueBar.Show(Application.MainForm);
                }
                else
                {
                    // 操作単位
                    Select();
                }
            }
        }

        /// <summary>
        /// マウスが移動
        /// </summary>
        internal override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // ドラッグバー
            if (dragValueBar == null)
            {
                // Moving into another panel erases the previous panel's rubber and resets the
                // search point, so no snap from the old panel carries over.
                if (ActiveDrawingPanel != drawingPanel)
                {
                    // 前回の交差点線を消去
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.SetRedrawRubber();
                    }
                    // 交点リセット
                    ResetSearchPoint();
                }

                // Every move recomputes the search point and then either the start angle or the
                // temporary angle.
                SetActiveMousePoint(drawingPanel, point);
                ChangedActiveMousePoint();
            }
        }

        /// <summary>
        /// マウスが離れた
        /// </summary>
        internal override void MouseLeave(DrawingPanel drawingPanel)
        {
            // ドラッグバー
            if (dragValueBar == null)
            {
                // 前回の交差点線を消去
                if (ActiveDrawingPanel != null)
                {
                    ActiveDrawingPanel.SetRedrawRubber();
                    ActiveDrawingPanel.HideToolTip();
                    SetStatusBarPointText();
                }

                // ドラッグ
                dragBegin = false;

                // The active point is cleared first, then the search and temporary are recomputed
                // from that empty position so any notices follow from it.
                SetActiveMousePoint(null, System.Drawing.Point.Empty);
                ChangedActiveMousePoint();
            }
        }

        /// <summary>
        /// マウスの右ドラックを押した
        /// </summary>
        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // NOTE: 無しです
        }

        /// <summary>
        /// キーを押した
        /// </summary>
        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
            // NOTE: 無しです
        }

        /// <summary>
        /// カーソル設定
        /// </summary>
        internal override void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // Shows the No cursor when there is neither an active mouse point nor a drag. Cross
            // search shows the entity cursor because lines are picked. Otherwise CursorName
            // overrides the point cursor, except in add-point mode.
            if (!IsEnableActiveMousePoint() && !dragBegin)
            {
                string noCursor = "No";
                drawingPanel.Cursor = Application.Cursors[noCursor];
            }
            else
            {
                if (searchMethod == SearchMethod.Cross)
                {
                    string cur = "SelectEntity";
                    drawingPanel.Cursor = Application.Cursors[cur];
                }
                else
                {
                    if (!string.IsNullOrEmpty(CursorName) && !addAdditionalPointMode)
                    {
                        // オーバーライドしたカーソル
                        string cur = CursorName;
                        drawingPanel.Cursor = Application.Cursors[cur];
                    }
                    else
                    {
                        // ポイント選択
                        string cur = "SelectPoint";
                        drawingPanel.Cursor = Application.Cursors[cur];
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 操作パネルのコマンド
        /// </summary>
        internal override void Operation(string operation, string value)
        {
            // Each Search* operation toggles: choosing the snap type already active returns to the
            // normal search, any other switches to it. Either way StartSearchMethod drops the
            // Divide and Cross picks.
            if (operation == "Next")
            {
                NextOperation();
            }
            else if (operation == "Prev")
            {
                PrevOperation();
            }
            else if (operation == "SearchEdge")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchEdge)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchEdge);
                }
            }
            else if (operation == "SearchMiddle")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchMiddle)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchMiddle);
                }
            }
            else if (operation == "SearchCenter")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchCenter)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchCenter);
                }
            }
            else if (operation == "SearchCross")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchCross)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchCross);
                }
            }
            else if (operation == "SearchOnLine")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchOnLine)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchOnLine);
                }
            }
            else if (operation == "SearchRouteEdge")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Route)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Route);
                }
            }
            else if (operation == "SearchText")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Text)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Text);
                }
            }
            else if (operation == "SearchConnect")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Connect)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Connect);
                }
            }
            else if (operation == "SearchBase")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchBase)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchBase);
                }
            }
            else if (operation == "SearchArchLine")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchArchLine)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchArchLine);
                }
            }
            else if (operation == "SearchGrid")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Grid)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Grid);
                }
            }
            else if (operation == "SearchOrigin")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Origin)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Origin);
                }
            }
            else if (operation == "SearchDivide")
            {
                if (searchMethod == SearchMethod.Divide)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(SearchMethod.Divide);
                }
            }
            else if (operation == "SearchCross2")
            {
                if (searchMethod == SearchMethod.Cross)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(SearchMethod.Cross);
                }
            }
            else if (operation == "SearchEntity")
            {
                // An empty value clears the entity filter, so the search is unrestricted.
                if (string.IsNullOrEmpty(value))
                {
                    searchEntityType = null;
                }
                else
                {
                    searchEntityType = value;
                }
            }
            else if (operation == "AddAdditionalPoint")
            {
                // An existing temporary is first cleared as on leaving the panel, so the angle is
                // not left on screen while points are being added.
                if (enableTempItem)
                {
                    MouseLeave(null);
                }
                addAdditionalPointMode = !addAdditionalPointMode;
                StartSearchMethod(SearchMethod.Normal);
            }
            else if (operation == "RepeatTemp")
            {
                // Sends the current temporary again through OnMoveAngle, only when one exists.
                if (enableTempItem)
                {
                    SelectedAngle item = tempItem;
                    Command.OnMoveAngle(item);
                }
            }
            else if (operation == "Revise")
            {
                byte revise;
                // Flips the saved Revise setting; the byte is just the inverted flag, with 1
                // meaning on.
                revise = (byte)(!selectAngleSettings.Revise ? 1 : 0);
                selectAngleSettings.SetRevise(revise != 0);
            }
            else if (operation == "Search")
            {
                byte search;
                search = (byte)(!selectAngleSettings.Search ? 1 : 0);
                selectAngleSettings.SetSearch(search != 0);
            }
            else if (operation == "AnglePitch")
            {
                selectAngleSettings.SetAnglePitch(StringConvert.ToDouble(value));
            }
            else if (operation == "AnglePitchList")
            {
                // NOTE: 無しです
            }
        }

        /// <summary>
        /// 操作パネルコマンドのステータス取得
        /// </summary>
        internal override void OperationStatus(string operation, CommandStatus status)
        {
            // Mirrors Operation. Next and Prev are enabled only while a search point exists; the
            // toggles are checked for the active search or setting; AnglePitchList reports the
            // value ReviseAngle.
            if (operation == "Next")
            {
                status.Enabled = (SearchSearchPoint != null);
            }
            else if (operation == "Prev")
            {
                status.Enabled = (SearchSearchPoint != null);
            }
            else if (operation == "SearchEdge")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchEdge ? true : false);
            }
            else if (operation == "SearchMiddle")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchMiddle ? true : false);
            }
            else if (operation == "SearchCenter")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchCenter ? true : false);
            }
            else if (operation == "SearchCross")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchCross ? true : false);
            }
            else if (operation == "SearchOnLine")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchOnLine ? true : false);
            }
            else if (operation == "SearchRouteEdge")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Route ? true : false);
            }
            else if (operation == "SearchText")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Text ? true : false);
            }
            else if (operation == "SearchConnect")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Connect ? true : false);
            }
            else if (operation == "SearchBase")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchBase ? true : false);
            }
            else if (operation == "SearchArchLine")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchArchLine ? true : false);
            }
            else if (operation == "SearchGrid")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Grid ? true : false);
            }
            else if (operation == "SearchOrigin")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Origin ? true : false);
            }
            else if (operation == "SearchDivide")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.Divide ? true : false);
            }
            else if (operation == "SearchCross2")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.Cross ? true : false);
            }
            else if (operation == "SearchEntity")
            {
                status.Enabled = true;
                status.Checked = (searchEntityType != null);
                status.Value = (string)searchEntityType;
            }
            else if (operation == "AddAdditionalPoint")
            {
                status.Enabled = true;
                status.Checked = addAdditionalPointMode;
            }
            else if (operation == "RepeatTemp")
            {
                status.Enabled = enableTempItem;
            }
            else if (operation == "Revise")
            {
                status.Enabled = true;
                // Reports the effective state, so the check shows inverted while Ctrl is held.
                status.Checked = ReviseMode;
            }
            else if (operation == "Search")
            {
                status.Enabled = true;
                status.Checked = SnapMode;
            }
            else if (operation == "AnglePitch")
            {
                status.Enabled = true;
                double val = selectAngleSettings.AnglePitch;
                status.Value = val.ToString();
            }
            else if (operation == "AnglePitchList")
            {
                status.Enabled = true;
                status.Value = "ReviseAngle";
            }
        }

        /// <summary>
        /// 操作で次へ進みます。
        /// </summary>
        internal override bool Enter()
        {
            // Returns true while adding points or while a search other than Normal is active, and
            // false otherwise. EnterStatus disables the command in the same two cases.
            if (addAdditionalPointMode || searchMethod != SearchMethod.Normal)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 操作でステータスを持つ次へ進みます。
        /// </summary>
        internal override bool EnterStatus(CommandStatus status)
        {
            if (addAdditionalPointMode)
            {
                status.Enabled = false;
            }
            else if (searchMethod != SearchMethod.Normal)
            {
                status.Enabled = false;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作で戻ります。
        /// </summary>
        internal override bool Back(bool ctrl)
        {
            // Steps back one level. An OSnap search returns to normal; Divide and Cross first drop
            // their first pick, then return to normal. Otherwise add-point mode ends, or in
            // two-point mode the angle step goes back to choosing the start. False means there is
            // nothing left to undo here.
            switch (searchMethod)
            {
                case SearchMethod.OSnap:
                    StartSearchMethod(SearchMethod.Normal);
                    break;

                case SearchMethod.Divide:
                    {
                        SelectedPoint item = searchMethodLastItem;
                        // A first pick exists, so only it is cleared and the Divide or Cross
                        // search stays active.
                        if (item.Layout != null)
                        {
                            item.Reset();
                        }
                        else
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                    }
                    break;

                case SearchMethod.Cross:
                    {
                        SelectedPoint item = searchMethodLastItem;
                        if (item.Layout != null)
                        {
                            item.Reset();
                        }
                        else
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                    }
                    break;

                default:
                    if (addAdditionalPointMode)
                    {
                        addAdditionalPointMode = false;
                    }
                    else
                    {
                        if (selectAngleMode == SelectAngleMode.TwoPoint)
                        {
                            if (!selectStartAngleMode)
                            {
                                // 開始点モードに戻ります。
                                enableTempItem = false;
                                enableLastTempItem = false;

                                // 開始角度選択モード
                                enableSelectStartAngle = false;
                                selectStartAngleMode = true;

                                // Tells the command the temporary angle is gone, since the start
                                // direction is being chosen again.
                                Command.OnLeaveAngle();
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// 操作でステータスを持つ戻ります。
        /// </summary>
        internal override bool BackStatus(bool ctrl, CommandStatus status)
        {
            // Enables Back in exactly the cases where Back returns true, and returns false in the
            // two cases where Back has nothing to do.
            switch (searchMethod)
            {
                case SearchMethod.OSnap:
                    status.Enabled = true;
                    break;

                case SearchMethod.Divide:
                    status.Enabled = true;
                    break;

                case SearchMethod.Cross:
                    status.Enabled = true;
                    break;

                default:
                    if (addAdditionalPointMode)
                    {
                        status.Enabled = true;
                    }
                    else
                    {
                        if (selectAngleMode == SelectAngleMode.TwoPoint)
                        {
                            if (!selectStartAngleMode)
                            {
                                status.Enabled = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// レイアウトラバーを描画します。
        /// </summary>
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
            DrawSearchEntity(drawingPanel, drawingResource);
        }

        /// <summary>
        /// 作業ウィンドウラバーを描画します。
        /// </summary>
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            // 交点位置の描画
            DrawSearchPoint(drawingPanel, graphics);
            // 交点線位置の描画
            DrawSearchLine(drawingPanel, graphics);
            // 交点取得方法
            DrawSearchMethod(drawingPanel, graphics);

            // 開始選択線
            DrawStartProjectLine(drawingPanel, graphics);

            // 投影線
            DrawProjectLine(drawingPanel, graphics);

            // 補正角度線
            DrawReviseLine(drawingPanel, graphics);
            // ドラッグ角度線
            DrawDragLine(drawingPanel, graphics);
        }

        #endregion

        #region "Private method"

        /// <summary>
        /// 角度取得設定を行います。
        /// </summary>
        /// <param name="point"></param>
        /// <param name="viewport"></param>
        /// <param name="search">交点取得による取得位置か</param>
        /// <param name="revise">補正するか</param>
        private void SetStartAngle(Point point, Viewport viewport, bool search, bool revise)
        {
            // Stores how the start point was found, so DrawStartProjectLine and ViewportToSearch
            // can use the same viewport later.
            startProjectIsSearch = search;
            startProjectViewport = viewport;
            startProjectIsRevise = revise;

            // Plane axes: basePoint lies on the plane, and startAngle is measured from vector
            // about normal.
            Point normal = Normal;
            Point vector = Vector;

            // ポイントを法線に投影
            if (startProjectIsSearch && startProjectViewport != null && !(startProjectViewport.PointReviseOnPaper || ViewportReviseOnPaper))
            {
                // A snapped point from a model viewport without paper revision is dropped straight
                // onto the plane along its normal.
                startProjectLine.S = point;
                startProjectLine.E = Plane.Project(basePoint, normal, point);
            }
            else
            {
                // Otherwise the point is pushed along the viewing direction, which is the viewport
                // normal or Z on paper, so it lands where it appears on screen.
                Point vc = new Point();
                if (startProjectViewport != null)
                {
                    vc = startProjectViewport.Normal;
                }
                else
                {
                    vc = Point.ZVector;
                }
                // When the view direction is vertical to the plane normal, the projection along
                // the normal is used instead of one along the view.
                if (vc.IsVertical(normal))
                {
                    startProjectLine.S = point;
                    Point pf = Plane.Project(basePoint, normal, point);
                    startProjectLine.E = pf;
                }
                else
                {
                    startProjectLine.S = point;
                    Point p = Plane.Project(basePoint, normal, point, vc);
                    startProjectLine.E = p;
                }
            }

            // 法線ベクトルプロジェクトポイントを基準点正面ビューポイント座標に変換
            Point local = new Point();
            // Plane coordinates of the projected point: X is Point.Valvavan with the plane vector,
            // and Y with Cross(normal, vector). AngleXY then gives the angle from the plane's X
            // axis toward its Y axis.
            local.X = Point.Valvavan(vector, startProjectLine.E - basePoint);
            local.Y = Point.Valvavan(Point.Cross(normal, vector), startProjectLine.E - basePoint);
            local.Z = 0;

            startAngle = local.AngleXY();

            // 補正
            if (ReviseMode && revise)
            {
                // Rounded to the pitch only while ReviseMode is on and the caller asks for it.
                startAngle = Calc.Revise(startAngle, ReviseAnglePitch);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 角度取得への投影設定を行います。
        /// </summary>
        private void SetProjectLine(Point point, Viewport viewport, bool paper)
        {
            // SetTempItem passes true for a free cursor point and false for a snapped one. The
            // flag also hides the dotted guide in DrawProjectLine.
            paperProject = paper;
            projectViewport = viewport;
            Point normal = Normal;

            // ポイントを法線に投影
            if (paperProject)
            {
                Point vc = new Point();

                Viewport vp = projectViewport;
                if (vp != null)
                {
                    vc = vp.Normal;
                }
                else
                {
                    vc = Point.ZVector;
                }

                // As in SetStartAngle, a view direction vertical to the normal falls back to the
                // projection along the normal.
                if (vc.IsVertical(normal))
                {
                    projectLine.S = point;
                    Point p = Plane.Project(basePoint, normal, point);
                    projectLine.E = p;
                }
                else
                {
                    projectLine.S = point;
                    Point p = Plane.Project(basePoint, normal, point, vc);
                    projectLine.E = p;
                }
            }
            else
            {
                // A snapped point is projected along the plane normal, which keeps its true
                // position within the plane.
                projectLine.S = point;
                Point p = Plane.Project(basePoint, normal, point);
                projectLine.E = p;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 補正角度の設定を行います。
        /// </summary>
        private void SetReviseValue(Point point, bool revise, double lastAngle)
        {
            Point normal = Normal;
            Point vector = Vector;

            // 現状点をベースポイント座標に変換
            Point relativePos = new Point();
            // The point is put into plane coordinates the same way as in SetStartAngle, so the
            // start angle and this angle share one axis.
            relativePos.X = Point.Valvavan(vector, point - basePoint);
            relativePos.Y = Point.Valvavan(Point.Cross(normal, vector), point - basePoint);
            relativePos.Z = 0;

            // The angle from the start direction is first folded by Angle.Revise, the Range180
            // form. It is then fitted to the configured range by ReviseRange, and pitch rounding
            // is applied last.
            reviseAngle = Angle.Revise(relativePos.AngleXY() - startAngle);
            reviseAngle = ReviseRange(reviseAngle, angleRangeMode, lastAngle);

            // 補正
            if (ReviseMode && revise)
            {
                reviseAngle = Calc.Revise(reviseAngle, ReviseAnglePitch);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 角度の範囲を抑制します。
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private double ReviseRange(double angle, AngleRangeMode mode, double lastAngle)
        {
            // Range360 and Range180 fold with the matching Angle function. The full range starts
            // from the Angle.Revise360 form and subtracts 360 when lastAngle shows the sweep came
            // round through zero.
            if (mode == AngleRangeMode.Range360)
            {
                angle = Angle.Revise360(angle);
            }
            else if (mode == AngleRangeMode.Range180)
            {
                angle = Angle.Revise(angle);
            }
            else
            {
                angle = Angle.Revise360(angle);

                // Example: angle 350 with lastAngle 10 becomes -10, so sweeping back past zero
                // continues negative. With lastAngle 100 it stays 350.
                if (angle > 270)
                {
                    if (lastAngle < 90)
                    {
                        angle = angle - 360;
                    }
                }
                else if (angle > 180)
                {
                    // Example: angle 200 with lastAngle -150 becomes -160, continuing a negative
                    // sweep past -180.
                    if (lastAngle < 0)
                    {
                        angle = angle - 360;
                    }
                }
                else if (angle > 90)
                {
                    // Example: angle 100 with lastAngle -200 becomes -260.
                    if (lastAngle < 0)
                    {
                        angle = angle - 360;
                    }
                }
                else
                {
                    // Example: angle 45 with lastAngle -100 becomes -315; with lastAngle -50 it
                    // stays 45.
                    if (lastAngle < -90)
                    {
                        angle = angle - 360;
                    }
                }
            }
            GC.KeepAlive(this);
            return angle;
        }

        /// <summary>
        /// 開始角度選択中か判定します。
        /// </summary>
        private bool IsEnabledSelectStartAngle()
        {
            return enableSelectStartAngle;
        }

        /// <summary>
        /// ラスト値の設定を行います。
        /// </summary>
        private void SetLastTempItem()
        {
            // ラスト値
            enableLastTempItem = enableTempItem;
            // Copies both the flag and the item, so IsChangedTempItem compares against the state
            // from before this update.
            lastTempItem.Copy(tempItem);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// テンポラリが変更されているか判定します。
        /// </summary>
        private bool IsChangedTempItem()
        {
            // Add-point mode never reports a change, so no OnMoveAngle or OnLeaveAngle is sent
            // while points are being added.
            if (addAdditionalPointMode)
            {
                return false;
            }

            bool enable = enableTempItem;
            // 有無の判定
            if (enableLastTempItem != enable)
            {
                // A temporary appearing or disappearing counts as a change, even if the item
                // fields match.
                return true;
            }

            if (enable)
            {
                bool ret = (!lastTempItem.IsEqual(tempItem));
                GC.KeepAlive(this);
                return ret;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// テンポラリがあるか判定します。
        /// </summary>
        private bool IsEnabledTempItem()
        {
            return enableTempItem;
        }

        /// <summary>
        /// 角度は基準ビューポートのモデル空間、無い場合は紙面で取得します。
        /// </summary>
        internal override DrawingMode GetSelectDrawingMode()
        {
            return baseViewport != null ? DrawingMode.Model : DrawingMode.PaperSpace;
        }

        /// <summary>
        /// The point picked for the angle, by the search method: the snap point (or mouse point,
        /// taken to the depth of the base point), the divide point of the two picks, or the
        /// crossing once the first line is picked.
        /// </summary>
        private void SetSearchPointTempItem()
        {
            switch (searchMethod)
            {
                case SearchMethod.Divide:
                    GetSelectedPoint(searchMethodTempItem, basePoint);
                    // Divide needs the first pick in searchMethodLastItem. Until it is held there
                    // is no point to take the angle from, so the result is reset.
                    if (searchMethodLastItem.Layout != null)
                    {
                        GetSelectedDividePoint(searchPointTempItem, searchMethodLastItem, searchMethodTempItem);
                    }
                    else
                    {
                        searchPointTempItem.Reset();
                    }
                    break;
                case SearchMethod.Cross:
                    GetSelectedPoint(searchMethodTempItem, basePoint);
                    // Before the first line is held, the pick under the cursor only stands for a
                    // line, so no angle point is offered.
                    if (searchMethodLastItem.Layout != null)
                    {
                        searchPointTempItem.Copy(searchMethodTempItem);
                    }
                    else
                    {
                        searchPointTempItem.Reset();
                    }
                    break;
                default:
                    // Normal and OSnap searches write the picked point straight into
                    // searchPointTempItem.
                    GetSelectedPoint(searchPointTempItem, basePoint);
                    break;
            }
        }

        /// <summary>
        /// 開始角度を現在の取得点から設定します。
        /// </summary>
        private void SetStartAngle()
        {
            SetSearchPointTempItem();
            if (searchPointTempItem.Layout != null)
            {
                // A snap point is taken onto the plane along its normal, a free point along the
                // view direction; both are straightened by the angle pitch.
                SetStartAngle(searchPointTempItem.Point, searchPointTempItem.Viewport, SearchSearchPoint != null, true);
                // Select checks this flag to fix the start, and the start tooltip and dotted line
                // are drawn from it.
                enableSelectStartAngle = true;
            }
            else
            {
                enableSelectStartAngle = false;
            }
        }

        /// <summary>
        /// テンポラリ選択アイテムを現在の取得点から作成します。
        /// </summary>
        private void SetTempItem()
        {
            SetSearchPointTempItem();
            if (searchPointTempItem.Layout == null)
            {
                // With no point, the projection is cleared too, so the rubber and the status bar
                // show nothing old.
                enableTempItem = false;
                projectLine = Line.Empty;
                projectViewport = null;
                return;
            }
            // The point is taken onto the angle plane (a snap point along the plane normal, a
            // free point along the view), its angle from the start direction straightened, and
            // the projection kept for drawing.
            SetProjectLine(searchPointTempItem.Point, searchPointTempItem.Viewport, SearchSearchPoint == null);
            // SetTempItem(angle) empties projectLine and projectViewport, so they are saved here
            // and restored afterwards for the arc radius, the status-bar point and the drawing.
            Line line = projectLine;
            Viewport viewport = projectViewport;
            // lastAngle is read before this update, then replaced by the new total so the next
            // move continues from it.
            SetReviseValue(line.E, true, lastAngle);
            SetTempItem(reviseAngle);
            projectLine = line;
            projectViewport = viewport;
            lastAngle = tempItem.Angle;
        }

        /// <summary>
        /// テンポラリ選択アイテムの作成を行います。
        /// </summary>
        private void SetTempItem(double angle)
        {
            // Folds the angle to the range mode. Full keeps the sign: a negative angle becomes its
            // Angle.Revise360 form minus 360, so -30 with a 0–360 form of 330 comes back as -30.
            switch (angleRangeMode)
            {
                case AngleRangeMode.Range360:
                    angle = Angle.Revise360(angle);
                    break;
                case AngleRangeMode.Range180:
                    angle = Angle.Revise(angle);
                    break;
                default:
                    if (angle >= 0)
                    {
                        angle = Angle.Revise360(angle);
                    }
                    else
                    {
                        angle = Angle.Revise360(angle) - 360;
                    }
                    break;
            }
            // reviseAngle holds the folded value, so the tooltip, both arcs and later drag offsets
            // all start from it.
            reviseAngle = angle;

            // アイテム
            tempItem.Angle = angle;

            Point n;
            n = Normal;
            tempItem.Normal = n;
            Point v;
            v = Vector;
            tempItem.Vector = v;
            tempItem.BasePoint = basePoint;
            // The item's start angle is the start direction: the one chosen in two-point mode, or
            // the one given to SetViewport in one-point mode.
            tempItem.StartAngle = startAngle;

            tempItem.InputKey = true;

            // ドラッグ
            dragAngle = 0;

            // 投影線
            projectLine = Line.Empty;
            // A new base angle drops any drag offset and clears the projection; the parameterless
            // SetTempItem restores the projection afterwards.
            projectViewport = null;

            // From here the temporary counts as present for Select, RepeatTemp, the tooltip and
            // the drawings.
            enableTempItem = true;
        }

        /// <summary>
        /// テンポラリ選択アイテムを修正します。
        /// </summary>
        private void DragTempItem(double angle)
        {
            // Used by the value bar: the given offset is applied as it is, without pitch rounding
            // or range folding, on top of reviseAngle.
            dragAngle = angle;
            tempItem.Angle = reviseAngle + angle;

            tempItem.InputKey = true;

            // lastAngle follows the total, so a later mouse drag folds from it.
            lastAngle = tempItem.Angle;
        }

        /// <summary>
        /// テンポラリ選択アイテムをドラックで修正します。
        /// </summary>
        private void DragTempItem()
        {
            // 法線で射影したヒットポイントを基準オリジン座標で求める
            Point normal = Normal;
            Point vector = Vector;

            // ドラック中は紙面位置で取得
            Point local = ActivePaperPoint;
            Point vc = new Point();
            // The cursor is read as a paper point and, inside a viewport, turned into a model
            // point. The drag therefore measures where the cursor really is, not what it would
            // snap to.
            Viewport vp = projectViewport;
            if (vp != null)
            {
                local = vp.PointToModel(local);
                vc = projectViewport.Normal;
            }
            else
            {
                vc = Point.ZVector;
            }
            // If the view direction is vertical to the plane normal, no projection along it is
            // made and the offset is zero.
            if (vc.IsVertical(normal))
            {
                dragAngle = 0;
            }
            else
            {
                local = Plane.Project(basePoint, normal, local, vc);

                // ヒットポイントを基準点正面投影座標位置に変換
                Point localPoint = new Point();
                localPoint.X = Point.Valvavan(vector, local - basePoint);
                localPoint.Y = Point.Valvavan(Point.Cross(normal, vector), local - basePoint);
                localPoint.Z = 0;

                // Offset from the current total is the cursor's plane angle minus the start and
                // revise angles. Example: start 0, revise 30 and a cursor at 50 degrees in plane
                // coordinates give 20 before rounding.
                dragAngle = localPoint.AngleXY() - (startAngle + reviseAngle);

                // スナップ、補正角
                dragAngle = Calc.Revise(dragAngle, DragAnglePitch);
                // The rounded offset is added back to reviseAngle, folded by ReviseRange with
                // lastAngle, and then reviseAngle is subtracted again. The range rule thus applies
                // to the total, while dragAngle stays an offset.
                dragAngle = reviseAngle + dragAngle;
                dragAngle = ReviseRange(dragAngle, angleRangeMode, lastAngle);
                dragAngle = dragAngle - reviseAngle;
            }

            // アイテム
            tempItem.Angle = reviseAngle + dragAngle;

            tempItem.InputKey = true;

            lastAngle = tempItem.Angle;
        }

        /// <summary>
        /// 選択を行います。
        /// </summary>
        private void Select()
        {
            // Three cases. While choosing the start, a click adds a point, fixes the start, or
            // stores a Divide/Cross first pick. With a temporary angle it adds a point or sends
            // the angle. With neither, it can only store a first pick.
            if (selectStartAngleMode)
            {
                // 開始角度
                if (addAdditionalPointMode)
                {
                    // Add-point mode takes the picked point and leaves the mode, and the search is
                    // reset unless the search mask is pinned.
                    SelectedPoint item = searchPointTempItem;
                    if (item.Layout != null)
                    {
                        Point pt = item.Point;
                        additionalPoints.Add(pt);
                        GC.KeepAlive(this);
                    }

                    addAdditionalPointMode = false;

                    // 交点
                    if (!Application.SelectPointSettings.SearchPointMaskPinned)
                    {
                        StartSearchMethod(SearchMethod.Normal);
                        searchEntityType = null;
                    }

                    // ツールチップを消します。
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }

                    // Both temporary flags are cleared, so the next move rebuilds the angle and
                    // reports it afresh.
                    enableTempItem = false;
                    enableLastTempItem = false;
                }
                else
                {
                    // SetStartAngle() sets enableSelectStartAngle while a start point is under the
                    // cursor.
                    if (enableSelectStartAngle)
                    {
                        // 角度取得位置の確定
                        selectStartAngleMode = false;

                        // 交点
                        if (!Application.SelectPointSettings.SearchPointMaskPinned)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                            searchEntityType = null;
                        }
                    }
                    else
                    {
                        switch (searchMethod)
                        {
                            case SearchMethod.Divide:
                            case SearchMethod.Cross:
                                {
                                    // No start point yet: a Divide or Cross click records the
                                    // first pick and clears the temp pick, ready for the second.
                                    SelectedPoint item = searchMethodTempItem;
                                    if (item.Layout != null)
                                    {
                                        // 次に状態をリセットする
                                        searchMethodLastItem.Copy(item);
                                        searchMethodTempItem.Reset();
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            else if (enableTempItem)
            {
                if (addAdditionalPointMode)
                {
                    SelectedPoint item = searchPointTempItem;
                    if (item.Layout != null)
                    {
                        Point p = item.Point;
                        additionalPoints.Add(p);
                        GC.KeepAlive(this);
                    }

                    addAdditionalPointMode = false;

                    // 交点
                    if (!Application.SelectPointSettings.SearchPointMaskPinned)
                    {
                        StartSearchMethod(SearchMethod.Normal);
                        searchEntityType = null;
                    }

                    // ツールチップを消します。
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }

                    enableTempItem = false;
                    enableLastTempItem = false;
                }
                else
                {
                    // アイテム
                    SelectedAngle item = new SelectedAngle();
                    // A separate copy is sent, since tempItem is rewritten by the next move.
                    item.Copy(tempItem);

                    // 交点
                    if (!Application.SelectPointSettings.SearchPointMaskPinned)
                    {
                        StartSearchMethod(SearchMethod.Normal);
                        searchEntityType = null;
                    }

                    // ツールチップを消します。
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }

                    // アイテムイベント送信
                    Command.OnSelectAngle(item);

                    enableTempItem = false;
                    enableLastTempItem = false;

                    // NOTE: ２点モードなら開始角度の選択モードに戻ります。
                    if (selectAngleMode == SelectAngleMode.TwoPoint)
                    {
                        // In two-point mode each sent angle is followed by a new choice of start
                        // direction.
                        enableSelectStartAngle = false;
                        selectStartAngleMode = true;
                    }
                }
            }
            else
            {
                // No temporary and no start step: only a Divide or Cross first pick can be stored.
                switch (searchMethod)
                {
                    case SearchMethod.Divide:
                    case SearchMethod.Cross:
                        {
                            SelectedPoint item = searchMethodTempItem;
                            if (item.Layout != null)
                            {
                                // 次に状態をリセットする
                                searchMethodLastItem.Copy(item);
                                searchMethodTempItem.Reset();
                            }
                        }
                        break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// アクティブなマウスポイントが変更された時を制御します。
        /// </summary>
        private void ChangedActiveMousePoint()
        {
            // 交点の設定
            if (selectStartAngleMode)
            {
                // Searches by method: OSnap with its snap type and entity filter; Cross with the
                // held first line to find a crossing, or else a line search; every other method a
                // plain search with the entity filter.
                switch (searchMethod)
                {
                    case SearchMethod.OSnap:
                        SetSearchPoint(osnapType, null, searchEntityType);
                        break;

                    case SearchMethod.Cross:
                        {
                            SelectedPoint item = searchMethodLastItem;
                            if (item.Layout != null)
                            {
                                SetSearchCross(item);
                            }
                            else
                            {
                                SetSearchLine();
                            }
                        }
                        break;

                    default:
                        SetSearchPoint(searchEntityType);
                        break;
                }

                // テンポラリの開始角度の変更
                SetStartAngle();
            }
            else
            {
                // ラスト値を設定
                SetLastTempItem();

                // 交点の設定
                switch (searchMethod)
                {
                    case SearchMethod.OSnap:
                        SetSearchPoint(osnapType, null, searchEntityType);
                        break;

                    case SearchMethod.Cross:
                        {
                            SelectedPoint item = searchMethodLastItem;
                            if (item.Layout != null)
                            {
                                SetSearchCross(item);
                            }
                            else
                            {
                                SetSearchLine();
                            }
                        }
                        break;

                    default:
                        SetSearchPoint(searchEntityType);
                        break;
                }

                // テンポラリの設定
                SetTempItem();

                // テンポラリイベントを通知
                if (IsChangedTempItem())
                {
                    // Only a real change is reported: OnMoveAngle with the new item, or
                    // OnLeaveAngle when the temporary has gone.
                    if (enableTempItem)
                    {
                        SelectedAngle item = tempItem;
                        Command.OnMoveAngle(item);
                    }
                    else
                    {
                        Command.OnLeaveAngle();
                    }
                }
            }

            // The status bar, tooltip and rubber are refreshed on both the start and angle steps.
            UpdateStatusBarPoint();
            UpdateToolTip();

            // 再更新
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// アクティブなマウスポイントをドラッグで変更した時を制御します。
        /// </summary>
        private void DragActiveMousePoint()
        {
            // Dragging changes nothing on the start step. On the angle step it updates only the
            // drag offset and reports the change as a move.
            if (!selectStartAngleMode)
            {
                // ラスト値を設定
                SetLastTempItem();

                // テンポラリの設定
                DragTempItem();

                // テンポラリイベントを通知
                if (IsChangedTempItem())
                {
                    if (enableTempItem)
                    {
                        SelectedAngle item = tempItem;
                        Command.OnMoveAngle(item);
                    }
                    else
                    {
                        Command.OnLeaveAngle();
                    }
                }
            }

            UpdateStatusBarPoint();
            UpdateToolTip();

            // 再更新
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ドラッグ値を変更した時を制御します。
        /// </summary>
        private void ChangedDragValue(double value)
        {
            // Same update as a mouse drag, but the offset comes from the value bar.
            if (!selectStartAngleMode)
            {
                // ラスト値を設定
                SetLastTempItem();

                // テンポラリの設定
                DragTempItem(value);

                // テンポラリイベントを通知
                if (IsChangedTempItem())
                {
                    if (enableTempItem)
                    {
                        SelectedAngle item = tempItem;
                        Command.OnMoveAngle(item);
                    }
                    else
                    {
                        Command.OnLeaveAngle();
                    }
                }
            }

            UpdateStatusBarPoint();
            UpdateToolTip();

            // 再更新
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 次の処理を制御します。
        /// </summary>
        private void NextOperation()
        {
            // Cycles to the next search candidate under the cursor. It is skipped while dragging,
            // so the drag keeps its point; PrevOperation does the same in reverse.
            if (SearchSearchPoint != null && !dragBegin)
            {
                if (selectStartAngleMode)
                {
                    // 開始角度
                    NextSearchPoint();
                    // On the start step only the start angle is recomputed, and no notices are
                    // sent.
                    SetStartAngle();
                }
                else
                {
                    // ラスト値を設定
                    SetLastTempItem();

                    NextSearchPoint();

                    // テンポラリの変更
                    SetTempItem();

                    // テンポラリイベントを通知
                    if (IsChangedTempItem())
                    {
                        if (enableTempItem)
                        {
                            SelectedAngle item = tempItem;
                            Command.OnMoveAngle(item);
                        }
                        else
                        {
                            Command.OnLeaveAngle();
                        }
                    }
                }

                UpdateStatusBarPoint();
                UpdateToolTip();

                // 再更新
                if (ActiveDrawingPanel != null)
                {
                    ActiveDrawingPanel.SetRedrawRubber();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 戻す処理を行います。
        /// </summary>
        private void PrevOperation()
        {
            if (SearchSearchPoint != null && !dragBegin)
            {
                if (selectStartAngleMode)
                {
                    // 開始角度
                    PrevSearchPoint();
                    SetStartAngle();
                }
                else
                {
                    // ラスト値を設定
                    SetLastTempItem();

                    PrevSearchPoint();

                    // テンポラリの変更
                    SetTempItem();

                    // テンポラリイベントを通知
                    if (IsChangedTempItem())
                    {
                        if (enableTempItem)
                        {
                            SelectedAngle item = tempItem;
                            Command.OnMoveAngle(item);
                        }
                        else
                        {
                            Command.OnLeaveAngle();
                        }
                    }
                }

                UpdateStatusBarPoint();
                UpdateToolTip();

                // 再更新
                if (ActiveDrawingPanel != null)
                {
                    ActiveDrawingPanel.SetRedrawRubber();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ステータスバーの点の表示を更新します。
        /// </summary>
        private void UpdateStatusBarPoint()
        {
            if (selectStartAngleMode)
            {
                // 開始角度の設定
                if (enableSelectStartAngle)
                {
                    // NOTE: 開始角度を選んでいる時はポイントの投影線を表示します。
                    Viewport startViewport = projectViewport;
                    // Shows the start point's projection on the plane.
                    SetStatusBarPointText(GetSelectDrawingMode(), startViewport, startProjectLine.E);
                }
                else
                {
                    SetStatusBarPointText();
                }
            }
            else if (enableTempItem)
            {
                SelectedAngle item = tempItem;
                // The shown point is Vector rotated by the item angle about Normal, scaled to the
                // distance from basePoint to the projected point, and moved to basePoint.
                Matrix mat = Matrix.RotationV(item.Normal, item.Angle);
                Point p = tempItem.Vector * mat;
                p *= basePoint.Distance(projectLine.E);
                p += basePoint;

                Viewport vp = projectViewport;
                SetStatusBarPointText(GetSelectDrawingMode(), vp, p);
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// ツールチップを更新します。
        /// </summary>
        private void UpdateToolTip()
        {
            // No tooltip update is made while the value bar is open.
            if (ActiveDrawingPanel != null && dragValueBar == null)
            {
                string tip = string.Empty;

                if (selectStartAngleMode)
                {
                    if (enableSelectStartAngle)
                    {
                        // 開始位置
                        if (!addAdditionalPointMode)
                        {
                            if (!string.IsNullOrEmpty(tip))
                            {
                                tip += "\n";
                            }
                            // On the start step the first line reads 開始位置, followed by the search
                            // point name in brackets.
                            tip += "開始位置";
                        }

                        // 選択位置
                        string name = GetSearchPointName();
                        if (!string.IsNullOrEmpty(name))
                        {
                            // In add-point mode there is no leading text, so the name goes on its
                            // own line instead of in brackets.
                            if (!addAdditionalPointMode)
                            {
                                tip += " " + "〔" + name + "〕";
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(tip))
                                {
                                    tip += "\n";
                                }
                                tip += name;
                            }
                        }

                        // メッセージ
                        if (addAdditionalPointMode)
                        {
                            if (!string.IsNullOrEmpty(tip))
                            {
                                tip += "\n";
                            }
                            tip += "補助点の追加";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(ToolTipText))
                            {
                                if (!string.IsNullOrEmpty(tip))
                                {
                                    tip += "\n";
                                }
                                tip += ToolTipText;
                            }
                        }

                        // 次操作の説明
                        if (!dragBegin)
                        {
                            // Hints for the next search step are left out during a drag.
                            string message = GetNextSearchMessage();
                            if (!string.IsNullOrEmpty(message))
                            {
                                tip += "\n";
                                tip += message;
                            }
                        }
                    }
                    else
                    {
                        // With no start point, only Divide shows a tooltip: the pick's name and
                        // the next-step message.
                        switch (searchMethod)
                        {
                            case SearchMethod.Divide:
                                {
                                    string name = GetSearchPointName();
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        // 位置
                                        tip = name;

                                        // 次操作の説明
                                        string message = GetNextSearchMessage();
                                        if (!string.IsNullOrEmpty(message))
                                        {
                                            tip = name + "\n";
                                            tip += message;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
                else
                {
                    if (enableTempItem)
                    {
                        // 角度
                        if (!addAdditionalPointMode)
                        {
                            if (!string.IsNullOrEmpty(tip))
                            {
                                tip += "\n";
                            }
                            // Example: reviseAngle 30, a search point named A and dragAngle 12.5
                            // give 30 ° 〔A〕 +( 12.5 °). The format 0.## keeps at most two
                            // decimals.
                            tip += string.Format("{0:0.##}", reviseAngle) + " °";
                        }

                        // 選択位置
                        string name = GetSearchPointName();
                        if (!string.IsNullOrEmpty(name))
                        {
                            if (!addAdditionalPointMode)
                            {
                                tip += " " + "〔" + name + "〕";
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(tip))
                                {
                                    tip += "\n";
                                }
                                tip += name;
                            }
                        }

                        double val = dragAngle;
                        if (val != 0)
                        {
                            tip += string.Format(" +( {0:0.##}" + " °)", val);
                        }

                        if (addAdditionalPointMode)
                        {
                            if (!string.IsNullOrEmpty(tip))
                            {
                                tip += "\n";
                            }
                            tip += "補助点の追加";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(ToolTipText))
                            {
                                if (!string.IsNullOrEmpty(tip))
                                {
                                    tip += "\n";
                                }
                                tip += ToolTipText;
                            }
                        }

                        if (!dragBegin)
                        {
                            // 次操作の説明
                            string message = GetNextSearchMessage();
                            if (!string.IsNullOrEmpty(message))
                            {
                                tip += "\n";
                                tip += message;
                            }
                        }
                    }
                    else
                    {
                        switch (searchMethod)
                        {
                            case SearchMethod.Divide:
                                {
                                    string name = GetSearchPointName();
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        // 位置
                                        tip = name;

                                        // 次操作の説明
                                        string message = GetNextSearchMessage();
                                        if (!string.IsNullOrEmpty(message))
                                        {
                                            tip = name + "\n";
                                            tip += message;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }

                // An empty tip hides the tooltip rather than showing an empty box.
                if (!string.IsNullOrEmpty(tip))
                {
                    ActiveDrawingPanel.ShowToolTip(tip);
                }
                else
                {
                    ActiveDrawingPanel.HideToolTip();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 補正角度線を描画します。
        /// </summary>
        private void DrawReviseLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Drawn only on the active panel, while a temporary exists and points are not being
            // added.
            if (ActiveDrawingPanel == drawingPanel && enableTempItem && !addAdditionalPointMode)
            {
                SelectedAngle item = tempItem;

                // 描画する弧の線分を取得します。
                Arc arc = new Arc();
                // The arc starts at the start direction and sweeps the revise angle. Its radius
                // reaches the projected point, so the arc ends on the cursor's ray.
                arc.Center = item.BasePoint;
                arc.Normal = item.Normal;
                arc.Vector = item.Vector;
                arc.StartAngle = item.StartAngle;
                arc.SweepAngle = reviseAngle;
                arc.Radius = basePoint.Distance(projectLine.E);

                Viewport vp = projectViewport;
                // Inside a viewport the arc is mapped to paper: centre and axes through the
                // viewport, and radius times its scale.
                if (vp != null)
                {
                    Point p = vp.PointToPaper(arc.Center);
                    arc.Center = p;

                    Point n = vp.VectorToPaper(arc.Normal);
                    arc.Normal = n;

                    Point v = vp.VectorToPaper(arc.Vector);
                    arc.Vector = v;

                    arc.Radius = vp.Scale * arc.Radius;
                }

                double scale = drawingPanel.Scale;

                // 方向線
                Point side = Point.Cross(arc.Normal, arc.Vector);
                Matrix mat = Matrix.RotationV(arc.Normal, startAngle + reviseAngle);

                // Sizes are pixels divided by the panel scale, so the marks keep a fixed screen
                // size. 10 is the tick half-length and the arrows' sideways offset; 5 is the
                // arrows' spread along the radius.
                double height = 10 / scale;
                double bottom = 5 / scale;

                // All marks are built about the origin along arc.Vector, rotated about arc.Normal,
                // and then moved to the centre. dir is rotated by the start angle only; the tick
                // and arrows by start plus revise.
                Line dir = new Line();
                dir.S = Point.Empty;
                dir.E = arc.Vector * (arc.Radius + height);

                Line markLine = new Line();
                markLine.S = arc.Vector * (arc.Radius - height);
                markLine.E = arc.Vector * (arc.Radius + height);

                Line arrowLine1 = new Line();
                arrowLine1.S = arc.Vector * arc.Radius;
                arrowLine1.E = arc.Vector * (arc.Radius + bottom);

                Line arrowLine2 = new Line();
                arrowLine2.S = arc.Vector * arc.Radius;
                arrowLine2.E = arc.Vector * (arc.Radius - bottom);

                // Side is Cross(Normal, Vector), the growing-angle direction. The arrow ends are
                // pulled back against the sweep, so the head points the way the angle was swept.
                if (reviseAngle > 0)
                {
                    arrowLine1.E -= side * height;
                    arrowLine2.E -= side * height;
                }
                else
                {
                    arrowLine1.E += side * height;
                    arrowLine2.E += side * height;
                }

                dir.Transform(Matrix.RotationV(arc.Normal, startAngle));

                markLine.Transform(mat);
                arrowLine1.Transform(mat);
                arrowLine2.Transform(mat);

                dir.Move(arc.Center);

                markLine.Move(arc.Center);
                arrowLine1.Move(arc.Center);
                arrowLine2.Move(arc.Center);

                Pen pen = new Pen(Application.SystemColors.Rubber);

                // 弧線の表示
                if (!Calc.IsNearZero(arc.Radius))
                {
                    // A near-zero radius skips the arc. Otherwise a circle is added in the arc's
                    // own axes and then transformed: panel offset and scale, the centre with paper
                    // Y negated, and a rotation of arc.Vector onto X. The shear and scale from the
                    // rotated X and Y vectors then give the arc its shape on paper.
                    System.Drawing.Drawing2D.Matrix trans = new System.Drawing.Drawing2D.Matrix();

                    double angle = -arc.Vector.AngleXY();

                    Point xDir = arc.Vector;
                    Point yDir = arc.YVector;

                    xDir.RotateZ(angle);
                    yDir.RotateZ(angle);

                    PointF offset = drawingPanel.Offset;

                    trans.Translate(offset.X, offset.Y);
                    trans.Scale((float)(drawingPanel.Scale), (float)(drawingPanel.Scale));

                    trans.Translate((float)(arc.Center.X), (float)(-arc.Center.Y));
                    trans.Rotate((float)angle);
                    trans.Shear((float)(-(yDir.X / yDir.Y)), 0);
                    trans.Scale((float)(xDir.X), (float)(yDir.Y));

                    GraphicsPath path = new GraphicsPath();

                    double radius = arc.Radius;

                    float r2 = (float)(radius * 2);
                    float r = (float)(-radius);
                    // GDI+ measures arc angles clockwise, so the start and sweep are negated.
                    path.AddArc(r, r, r2, r2, (float)(-arc.StartAngle), (float)(-arc.SweepAngle));
                    path.Transform(trans);

                    graphics.DrawPath(pen, path);
                }

                // 方向線の表示
                System.Drawing.Point p0w = drawingPanel.PointToWindow((PointF)dir.S);
                System.Drawing.Point p1w = drawingPanel.PointToWindow((PointF)dir.E);
                graphics.DrawLine(pen, p0w, p1w);

                // With a zero angle only the start direction line is drawn.
                if (item.Angle != 0)
                {
                    p0w = drawingPanel.PointToWindow((PointF)markLine.S);
                    p1w = drawingPanel.PointToWindow((PointF)markLine.E);
                    graphics.DrawLine(pen, p0w, p1w);

                    p0w = drawingPanel.PointToWindow((PointF)arrowLine1.S);
                    p1w = drawingPanel.PointToWindow((PointF)arrowLine1.E);
                    graphics.DrawLine(pen, p0w, p1w);

                    p0w = drawingPanel.PointToWindow((PointF)arrowLine2.S);
                    p1w = drawingPanel.PointToWindow((PointF)arrowLine2.E);
                    graphics.DrawLine(pen, p0w, p1w);
                }

                if (pen != null)
                {
                    pen.Dispose();
                }
                pen = null;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 角度誘導のための投影線を描画します。
        /// </summary>
        private void DrawProjectLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // The dotted guide is drawn only for a snapped point, since a free point is projected
            // along the view. A zero-length line is skipped.
            if (ActiveDrawingPanel == drawingPanel && enableTempItem && !addAdditionalPointMode && !paperProject)
            {
                // 長さの無い投影線は描画しません。
                if (projectLine.S == projectLine.E)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // 全画面
                Point p0 = projectLine.S;
                Point p1 = projectLine.E;

                Viewport vp = projectViewport;
                if (vp != null)
                {
                    p0 = vp.PointToPaper(p0);
                    p1 = projectViewport.PointToPaper(p1);
                }

                System.Drawing.Point p0w = drawingPanel.PointToWindow((PointF)p0);
                System.Drawing.Point p1w = drawingPanel.PointToWindow((PointF)p1);

                Pen pen = new Pen(Application.SystemColors.AxisNone);
                pen.DashStyle = DashStyle.Dot;
                graphics.DrawLine(pen, p0w, p1w);
                if (pen != null)
                {
                    pen.Dispose();
                }
                pen = null;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ドラッグ角度線を描画します。
        /// </summary>
        private void DrawDragLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Drawn while a drag offset is present, as a scale starting at the end of the revise
            // angle and sweeping dragAngle.
            if (ActiveDrawingPanel == drawingPanel && enableTempItem && dragAngle != 0)
            {
                SelectedAngle item = tempItem;

                // 点
                double _scale = drawingPanel.Scale;
                // 3, 5 and 8 are pixels turned into paper units by the panel scale; a scale of
                // zero keeps them as given.
                double _h1 = 3d;
                if (_scale != 0) _h1 = 3.0 / _scale;
                double _h2 = 5d;
                if (_scale != 0) _h2 = 5.0 / _scale;
                double _h3 = 8d;
                if (_scale != 0) _h3 = 8.0 / _scale;
                double height1 = _h1;
                double height2 = _h2;
                double height3 = _h3;

                Arc arc = new Arc();
                arc.Center = item.BasePoint;
                arc.Normal = item.Normal;
                arc.Vector = item.Vector;
                arc.StartAngle = item.StartAngle + reviseAngle;
                arc.SweepAngle = dragAngle;
                arc.Radius = basePoint.Distance(projectLine.E);

                Viewport vp = projectViewport;
                if (vp != null)
                {
                    Point p = vp.PointToPaper(arc.Center);
                    arc.Center = p;

                    Point n = vp.VectorToPaper(arc.Normal);
                    arc.Normal = n;

                    Point v = vp.VectorToPaper(arc.Vector);
                    arc.Vector = v;

                    arc.Radius = vp.Scale * arc.Radius;
                }

                // arc.Divide gives the arc as a polyline; an empty result draws nothing.
                PointArray dvBegin = arc.Divide();

                if (dvBegin.Count > 0)
                {
                    // A second arc 8 pixels inside the first forms the inner edge of the scale,
                    // and the radius is restored afterwards.
                    arc.Radius = arc.Radius - height3;
                    PointArray dvEnd = arc.Divide();
                    arc.Radius = arc.Radius + height3;

                    // 描画
                    Pen pen = new Pen(Application.SystemColors.Measure, 1);
                    System.Drawing.Point bp = new System.Drawing.Point();
                    System.Drawing.Point dp = new System.Drawing.Point();

                    // 弧線の表示
                    dp = drawingPanel.PointToWindow((PointF)dvEnd[0]);
                    for (int i = 1; i < dvEnd.Count; i++)
                    {
                        bp = dp;
                        dp = drawingPanel.PointToWindow((PointF)dvEnd[i]);
                        graphics.DrawLine(pen, bp, dp);
                    }

                    // 円弧接続線
                    if (dvBegin.Count > 0 && dvEnd.Count > 0)
                    {
                        // The two arcs are joined at both ends to close the band.
                        System.Drawing.Point endW = drawingPanel.PointToWindow((PointF)dvEnd[0]);
                        System.Drawing.Point beginW = drawingPanel.PointToWindow((PointF)dvBegin[0]);
                        graphics.DrawLine(pen, beginW, endW);

                        endW = drawingPanel.PointToWindow((PointF)dvEnd[dvEnd.Count - 1]);
                        beginW = drawingPanel.PointToWindow((PointF)dvBegin[dvBegin.Count - 1]);
                        graphics.DrawLine(pen, beginW, endW);
                    }

                    // 目盛り
                    PointArray dvTick = arc.Divide(height2);
                    // Ticks come from arc.Divide(height2), and each runs 3 pixels from its point
                    // toward the centre.
                    for (int i = 0; i < dvTick.Count; i++)
                    {
                        System.Drawing.Point p0w = drawingPanel.PointToWindow((PointF)dvTick[i]);

                        Point p1 = dvTick[i] + (arc.Center - dvTick[i]).UnitVector() * height1;
                        System.Drawing.Point p1w = drawingPanel.PointToWindow((PointF)p1);
                        graphics.DrawLine(pen, p0w, p1w);
                    }

                    // The outer arc is drawn last, twice as wide and in the rubber colour, so it
                    // stands out over the scale.
                    pen.Width = 2f;
                    pen.Color = Application.SystemColors.Rubber;

                    dp = drawingPanel.PointToWindow((PointF)dvBegin[0]);
                    for (int i = 1; i < dvBegin.Count; i++)
                    {
                        bp = dp;
                        dp = drawingPanel.PointToWindow((PointF)dvBegin[i]);
                        graphics.DrawLine(pen, bp, dp);
                    }

                    if (pen != null)
                    {
                        pen.Dispose();
                    }
                    pen = null;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 開始角度選択の投影線を描画します。
        /// </summary>
        private void DrawStartProjectLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Drawn whenever enableSelectStartAngle is set. That flag stays true after the start
            // is fixed, until an angle is sent or Back returns to the start step.
            if (ActiveDrawingPanel == drawingPanel && enableSelectStartAngle)
            {
                // 全画面
                Point p0 = startProjectLine.S;
                Point p1 = startProjectLine.E;

                Viewport vp = startProjectViewport;
                if (vp != null)
                {
                    p0 = vp.PointToPaper(p0);
                    p1 = startProjectViewport.PointToPaper(p1);
                }

                System.Drawing.Point p0w = drawingPanel.PointToWindow((PointF)p0);
                System.Drawing.Point p1w = drawingPanel.PointToWindow((PointF)p1);
                // Endpoints that fall on the same pixel would draw a valvavan, so the line is skipped.
                if (p0w != p1w)
                {
                    Pen pen = new Pen(Application.SystemColors.AxisNone);
                    pen.DashStyle = DashStyle.Dot;
                    graphics.DrawLine(pen, p0w, p1w);
                    if (pen != null)
                    {
                        pen.Dispose();
                    }
                }

                // 下の線を描画する
                if (selectStartAngleMode)
                {
                    // On the start step a solid ray is drawn from basePoint along startAngle in
                    // plane coordinates, built from Vector and Cross(Normal, Vector), and taken to
                    // paper when there is a viewport.
                    Point dir = Point.XVector;
                    dir.RotateZ(startAngle);

                    Point end = Vector * dir.X;
                    end += Point.Cross(Normal, Vector) * dir.Y;
                    end += basePoint;

                    Point start = basePoint;

                    Viewport startVp = startProjectViewport;
                    if (startVp != null)
                    {
                        start = startVp.PointToPaper(start);
                        end = startProjectViewport.PointToPaper(end);
                    }
                    // NOTE: XY平面へ射影されます。
                    //       角度取得位置による射影のため垂直投影に対応しないので。
                    p1 = Line.ProjectXY(start, end, p1);

                    System.Drawing.Point startW = drawingPanel.PointToWindow((PointF)start);
                    System.Drawing.Point endW = drawingPanel.PointToWindow((PointF)p1);

                    Pen pen = new Pen(Application.SystemColors.Rubber);
                    graphics.DrawLine(pen, endW, startW);

                    if (pen != null)
                    {
                        pen.Dispose();
                    }
                    pen = null;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 検索方式を描画します。
        /// </summary>
        private void DrawSearchMethod(DrawingPanel drawingPanel, Graphics graphics)
        {
            // For Divide with both picks held, a line is drawn between them and a 2-pixel-wide 8×8
            // square is centred on the result's search point. All three are mapped to paper
            // through the second pick's viewport.
            if (ActiveDrawingPanel == drawingPanel && enableTempItem)
            {
                if (searchMethod == SearchMethod.Divide)
                {
                    SelectedPoint item = searchMethodLastItem;
                    if (item.Layout != null)
                    {
                        SelectedPoint current = searchMethodTempItem;
                        if (current.Layout != null)
                        {
                            Point p1 = item.Point;
                            Point p2 = current.Point;
                            Point p = searchPointTempItem.SearchPoint;

                            Viewport vp = current.Viewport;
                            if (vp != null)
                            {
                                p1 = vp.PointToPaper(p1);
                                p2 = current.Viewport.PointToPaper(p2);
                                p = current.Viewport.PointToPaper(p);
                            }

                            Pen pen = new Pen(Application.SystemColors.Rubber);

                            System.Drawing.Point p1w = drawingPanel.PointToWindow((PointF)p1);
                            System.Drawing.Point p2w = drawingPanel.PointToWindow((PointF)p2);
                            graphics.DrawLine(pen, p1w, p2w);

                            Rectangle rect = new Rectangle();
                            rect.Location = drawingPanel.PointToWindow((PointF)p);
                            rect.X = rect.X - 4;
                            rect.Y = rect.Y - 4;
                            rect.Width = 8;
                            rect.Height = 8;

                            pen.Width = 2f;
                            graphics.DrawRectangle(pen, rect);

                            if (pen != null)
                            {
                                pen.Dispose();
                            }
                            pen = null;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 交点位置取得を開始します。
        /// </summary>
        private void StartSearchMethod(OSnapType osnapType)
        {
            // Choosing a snap type drops any Divide or Cross picks, so they do not mix with the
            // new search.
            searchMethod = SearchMethod.OSnap;
            this.osnapType = osnapType;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 交点位置取得を開始します。
        /// </summary>
        private void StartSearchMethod(SearchMethod searchMethod)
        {
            this.searchMethod = searchMethod;
            osnapType = 0;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 交点検索のエンティティ指定を設定します。 
        /// </summary>
        private void SetSearchEntityType(string entityType)
        {
            searchEntityType = entityType;
        }

        /// <summary>
        /// 交点検索のエンティティ指定をリセットします。 
        /// </summary>
        private void ResetSearchEntityType()
        {
            searchEntityType = null;
        }

        #endregion

        #region "Public method"

        /// <summary>
        /// ビューポートを設定します。
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <param name="basePoint">角度の基点</param>
        /// <param name="mode">角度の範囲</param>
        public void SetViewport(Viewport viewport, Point basePoint, AngleRangeMode mode)
        {
            // Two-point setup: the start direction is picked first, so startAngle is left for
            // SetStartAngle. The temporaries are cleared, so nothing from an earlier use is sent.
            selectAngleMode = SelectAngleMode.TwoPoint;
            baseViewport = viewport;
            this.basePoint = basePoint;
            angleRangeMode = mode;

            enableTempItem = false;
            enableLastTempItem = false;

            // 開始角度選択モード
            enableSelectStartAngle = false;
            selectStartAngleMode = true;
        }

        /// <summary>
        /// ビューポート。
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <param name="basePoint">角度の基点</param>
        /// <param name="startAngle">開始角度</param>
        /// <param name="mode">角度の幅</param>
        public void SetViewport(Viewport viewport, Point basePoint, double startAngle, AngleRangeMode mode)
        {
            // One-point setup: the start angle is given in plane coordinates measured from Vector,
            // and the angle step begins at once.
            selectAngleMode = SelectAngleMode.OnePoint;
            baseViewport = viewport;
            this.basePoint = basePoint;
            this.startAngle = startAngle;
            angleRangeMode = mode;

            enableTempItem = false;
            enableLastTempItem = false;

            // 開始角度選択モード
            enableSelectStartAngle = false;
            selectStartAngleMode = false;
        }

        /// <summary>
        /// 紙面から見た角度に変換してビューポートを設定します。
        /// </summary>
        public void SetViewportByPaperAngle(Viewport viewport, Point basePoint, double paperStartAngle, AngleRangeMode mode)
        {
            // 紙空間の角度に見える角度をモデル空間の角度に変換
            if (viewport != null)
            {
                // The plane X axis is chosen by the viewport's own PointReviseOnPaper flag, mapped
                // by TransformMatrix, and its on-paper angle is subtracted. Example: a paper start
                // of 90 with the axis showing at 30 on paper gives a model start of 60. A null
                // viewport passes the angle unchanged.
                Point xDir = new Point();

                // 平面の向きの取得
                if (viewport.PointReviseOnPaper)
                {
                    // 紙面補正
                    xDir = viewport.Vector;
                }
                else
                {
                    // 基準面投影
                    xDir = viewport.BasePlaneVector;
                }
                Matrix mat = viewport.TransformMatrix;
                xDir *= mat;
                paperStartAngle = paperStartAngle - xDir.AngleXY();
            }

            SetViewport(viewport, basePoint, paperStartAngle, mode);
        }

        /// <summary>
        /// 補助点を含めるかを取得します。
        /// </summary>
        public bool ContainsAdditionalPoint(Point p)
        {
            bool ret = additionalPoints.Contains(p);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 補助点を追加します。
        /// </summary>
        public void AddAdditionalPoint(PointArray pts)
        {
            // Points added here join the ones picked in add-point mode and reach the search the
            // same way; Start and ModeChanged clear them.
            additionalPoints.Add(pts);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 補助点を追加します。
        /// </summary>
        public void AddAdditionalPoint(Point p)
        {
            additionalPoints.Add(p);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 補助点をクリアします。
        /// </summary>
        public void ClearAdditionalPoint()
        {
            additionalPoints.Clear();
            GC.KeepAlive(this);
        }

        #endregion
    }
}
