/*
 * Lets the user pick a signed value along an axis that SetAxis gives as a base point and a
 * direction vector, by hovering or snapping onto a point and projecting it onto that axis. Mouse,
 * key and bar events lead into ChangedActiveMousePoint, DragActiveMousePoint or ChangedDragValue.
 * Each of these snapshots tempItem into lastTempItem, rebuilds it, and calls
 * Command.OnMoveVectorOnAxis or OnLeaveVectorOnAxis only when it changed. The value is
 * reviseValue, the revised projection, plus dragValue, an offset from dragging or from the
 * DragValuesBar. Select hands a copy to Command.OnSelectVectorOnAxis, or in additional-point mode
 * stores the point instead.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Matrix = ValleLia.Math.Matrix;
using PointF = ValleLia.Math.PointF;
using Rectangle = System.Drawing.Rectangle;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Commands
{
    /// <summary>
    /// 軸上のベクトルを選択する
    /// </summary>
    public class SelectVectorOnAxis : SelectSearchPointItem
    {
        /// <summary>
        /// 取得方法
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
            /// 等分点
            /// </summary>
            Divide,
            /// <summary>
            /// 仮想交点
            /// </summary>
            Cross
        }

        /// <summary>
        /// マウスの押した位置
        /// </summary>
        private System.Drawing.Point mouseDownPoint;
        /// <summary>
        /// ドラッグ開始状態
        /// </summary>
        private bool dragBegin;
        /// <summary>
        /// 図形選択の設定
        /// </summary>
        private SelectPointSettings selectPointSettings;

        /// <summary>
        /// 一時動作が有効か
        /// </summary>
        private bool enableTempItem;
        /// <summary>
        /// 一時動作
        /// </summary>
        private SelectedVectorOnAxis tempItem;

        /// <summary>
        /// 通紙面投影中か
        /// </summary>
        private bool paperProject;
        /// <summary>
        /// ベクトルを投影した線分
        /// </summary>
        private Line projectLine;
        /// <summary>
        /// 投影中のビューポート
        /// </summary>
        private Viewport projectViewport;
        /// <summary>
        /// 補正値
        /// </summary>
        private double reviseValue;
        /// <summary>
        /// ドラッグ値
        /// </summary>
        private double dragValue;

        /// <summary>
        /// 前回の動作が有効か
        /// </summary>
        private bool enableLastTempItem;
        /// <summary>
        /// 前回の動作
        /// </summary>
        private SelectedVectorOnAxis lastTempItem;

        /// <summary>
        /// 補助点を追加するモード
        /// </summary>
        private bool addAdditionalPointMode;
        /// <summary>
        /// 補助点
        /// </summary>
        private PointArray additionalPoints;

        /// <summary>
        /// 図面モード
        /// </summary>
        private DrawingMode drawingMode;

        /// <summary>
        /// 軸の基準点
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// 軸のベクトル
        /// </summary>
        private Point vector;

        /// <summary>
        /// ドラッグ値の入力バー
        /// </summary>
        private DragValuesBar dragValuesBar;
        /// <summary>
        /// ドラッグ値の符号を反転したか
        /// </summary>
        private bool dragValueSignChange;

        /// <summary>
        /// 長さ、座標値を固定する状態
        /// </summary>
        private bool reviseFixLengthMode;
        /// <summary>
        /// 長さ、座標値を固定値
        /// </summary>
        private string reviseFixLength;

        /// <summary>
        /// 取得方法
        /// </summary>
        private SearchMethod searchMethod;
        /// <summary>
        /// オブジェクトスナップの取得方法
        /// </summary>
        private OSnapType osnapType;
        /// <summary>
        /// 探索エンティティタイプ
        /// </summary>
        private string searchEntityType;
        /// <summary>
        /// 取得方法の前回アイテム
        /// </summary>
        private SelectedPoint searchMethodLastItem;
        /// <summary>
        /// 取得方法の有効アイテム
        /// </summary>
        private SelectedPoint searchMethodTempItem;
        /// <summary>
        /// 取得中のアイテム
        /// </summary>
        private SelectedPoint searchPointTempItem;

        /// <summary>
        /// マウスカーソル名
        /// </summary>
        public string CursorName;
        /// <summary>
        /// ツールチップテキスト
        /// </summary>
        public string ToolTipText;
        /// <summary>
        /// 中央モード
        /// </summary>
        public bool MiddleMode;

        /// <summary>
        /// インスタンスの初期化
        /// </summary>
        public SelectVectorOnAxis()
            : base()
        {
            // Every reference field is created here, so later code can call Copy, Reset, Add and
            // Clear on them without null checks.
            tempItem = new SelectedVectorOnAxis();
            lastTempItem = new SelectedVectorOnAxis();
            additionalPoints = new PointArray();
            selectPointSettings = new SelectPointSettings();
            searchMethodLastItem = new SelectedPoint();
            searchMethodTempItem = new SelectedPoint();
            searchPointTempItem = new SelectedPoint();
            // An empty string rather than null lets AddFixLength read reviseFixLength.Length and
            // append keys before fixed-length mode has ever been entered.
            reviseFixLength = string.Empty;
        }

        /// <summary>
        /// 保持モードか
        /// </summary>
        private bool HoldMode
        {
            get
            {
                bool result = Application.ModifierKeys.Shift;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 補正モードか
        /// </summary>
        private bool ReviseMode
        {
            // Holding Ctrl inverts the stored setting for as long as the key is down. For example,
            // Revise set to true with Ctrl held reads as false, and Revise set to false with Ctrl
            // held reads as true.
            get
            {
                bool result;
                if (Application.ModifierKeys.Ctrl)
                {
                    result = !selectPointSettings.Revise;
                }
                else
                {
                    result = selectPointSettings.Revise;
                }
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 補正する長さのピッチ
        /// </summary>
        private double ReviseLengthPitch
        {
            get
            {
                // The pitch is looked up for the drawing mode that SetAxis stored, so paper and
                // model axes each use their own setting. The "LengthPitch" operation writes this
                // same setting.
                double result = selectPointSettings.GetLengthPitch(GetSelectDrawingMode());
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 探索モード
        /// </summary>
        protected override bool SnapMode
        {
            // The base class reads this flag. It comes from the panel settings and is flipped by
            // the "Search" operation.
            get
            {
                bool result = selectPointSettings.Search;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 探索ビューポート
        /// </summary>
        protected override Viewport ViewportToSearch
        {
            // While Shift is held, the viewport recorded by the last SetProjectLine is handed to
            // the base search. Otherwise null is returned. The value is read live on each call, so
            // releasing Shift takes effect on the next search.
            get
            {
                if (Application.ModifierKeys.Shift)
                {
                    return projectViewport;
                }
                return null;
            }
        }

        /// <summary>
        /// カーソルにつける十字線が有効か
        /// </summary>
        protected override bool EnabledRubberCross => addAdditionalPointMode == false;

        /// <summary>
        /// グリッドの表示が有効か
        /// </summary>
        protected override bool EnabledGrid => true;

        /// <summary>
        /// 操作パネル
        /// </summary>
        public ISelectPointPanel Panel
        {
            get
            {
                return selectPointSettings;
            }
        }

        /// <summary>
        /// カーソルにつける十字線の表示対象要素
        /// </summary>
        /// <param name="viewport">探索中のビューポート</param>
        /// <returns>線分</returns>
        protected override Line GetRubberCrossLine(Viewport viewport)
        {
            // Builds the axis as a segment from basePoint to basePoint + vector. When a viewport
            // is given, the segment is rotated by its ToPaperMatrix and scaled by its Scale, so
            // the cross lines up with the axis as drawn on paper. With a null viewport the
            // model-space segment is returned unchanged.
            Line line = new Line();
            line.S = basePoint;
            Point b = basePoint + vector;
            line.E = b;
            if (viewport != null)
            {
                Matrix m = viewport.ToPaperMatrix;
                line.Rotate(m);
                line.Scale(viewport.Scale);
            }
            GC.KeepAlive(this);
            return line;
        }

        /// <summary>
        /// 探索キーポイントが有効か
        /// </summary>
        /// <param name="viewport">探索中のビューポート</param>
        /// <param name="searchPoint">探索キーポイント</param>
        /// <returns>有効か</returns>
        protected override bool IsEnableSearchPoint(Viewport viewport, SearchPoint searchPoint)
        {
            // Non-line candidates are always accepted. Line candidates are also accepted in
            // additional-point mode.
            if (!searchPoint.IsLine)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (addAdditionalPointMode)
            {
                return true;
            }
            // In the remaining case, a line candidate is compared with the axis, in paper terms
            // when a viewport is given. It is rejected when IsParallel reports it parallel to that
            // axis.
            Line line = new Line();
            line.S = basePoint;
            Point b = basePoint + vector;
            line.E = b;
            if (viewport != null)
            {
                Matrix m = viewport.ToPaperMatrix;
                line.Rotate(m);
                line.Scale(viewport.Scale);
            }
            bool result = !searchPoint.IsParallel(line);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 追加で表示する点を取得
        /// </summary>
        /// <returns>取得点集合</returns>
        protected override PointArray GetAdditionalPoint()
        {
            // The stored array itself is returned, so points added later by Select or
            // AddAdditionalPoint show up on the next call.
            return additionalPoints;
        }

        /// <summary>
        /// 射影線分を設定する
        /// </summary>
        /// <param name="point">射影する点</param>
        /// <param name="viewport">点のビューポート</param>
        /// <param name="paper">通紙面か</param>
        private void SetProjectLine(Point point, Viewport viewport, bool paper)
        {
            // The paper flag and viewport are kept so that DrawProjectLine, DragTempItem,
            // UpdateStatusBarPoint and the drawing routines work in the same space as this
            // projection.
            paperProject = paper;
            projectViewport = viewport;
            // Paper projection works in XY on the axis as seen on the sheet. With no viewport,
            // basePoint (0,0,0), vector (1,0,0) and point (3,4,0), the projection is (3,0,0), and
            // projectLine runs from (3,4,0) to (3,0,0).
            if (paper)
            {
                Point projectPoint = new Point();
                Line viewLine = new Line();
                if (viewport != null)
                {
                    projectPoint = viewport.PointToPaper(point);
                    Point a = projectViewport.PointToPaper(basePoint);
                    viewLine.S = a;
                    Point c = projectViewport.VectorToPaper(vector);
                    Point b = viewLine.S + c;
                    viewLine.E = b;
                }
                else
                {
                    projectPoint = point;
                    viewLine.S = basePoint;
                    Point a = viewLine.S + vector;
                    viewLine.E = a;
                }
                // When the axis ends coincide in XY, as with vector (0,0,1) and no viewport,
                // ProjectXY has no direction to project along. In that case the full Project is
                // used instead.
                if (viewLine.S.IsNearXY(viewLine.E))
                {
                    projectPoint = viewLine.Project(projectPoint);
                }
                else
                {
                    projectPoint = viewLine.ProjectXY(projectPoint);
                }
                // The projection was computed in paper coordinates, so it is mapped back to model
                // coordinates here. SetReviseValue then measures it against the model basePoint.
                Viewport viewport2 = projectViewport;
                if (viewport2 != null)
                {
                    projectPoint = viewport2.PointToModel(projectPoint);
                }
                // S keeps the original hovered point. DrawProjectLine draws from it, and
                // DragTempItem measures drag offsets from it rather than from the projected end.
                projectLine.S = point;
                projectLine.E = projectPoint;
            }
            else
            {
                // Model projection uses the static Line.Project on the axis from basePoint to
                // basePoint + vector, with no viewport conversion.
                projectLine.S = point;
                Point b = basePoint + vector;
                Point a = Line.Project(basePoint, b, point);
                projectLine.E = a;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 補正後の値を設定する
        /// </summary>
        /// <param name="point">ベクトルに射影した点</param>
        /// <param name="revise">補正を行うか</param>
        private void SetReviseValue(Point point, bool revise)
        {
            // reviseValue is the valvavan product of the axis vector with the offset from basePoint.
            // The target point is basePoint + vector * value, so this is a length only when vector
            // has unit length. Example: basePoint (0,0), vector (1,0), projected point (12.3, 0)
            // gives 12.3.
            Point a = point - basePoint;
            reviseValue = Point.Valvavan(vector, a);
            // A typed fixed length overrides the measured value but keeps its sign. If the typed
            // text evaluates to 100, MiddleMode halves it to 50, and a raw value of -37.2 then
            // becomes -50. Pitch revision is skipped entirely in this case.
            if (ReviseMode)
            {
                if (reviseFixLengthMode)
                {
                    double length = StringConvert.Calculate(reviseFixLength);
                    if (MiddleMode)
                    {
                        length *= 0.5;
                    }
                    if (reviseValue < 0.0)
                    {
                        reviseValue = -length;
                    }
                    else
                    {
                        reviseValue = length;
                    }
                }
                else if (revise)
                {
                    // In MiddleMode the value is half of the length shown, since UpdateToolTip
                    // prints reviseValue * 2. The pitch is halved to match. A pitch of 10 becomes
                    // 5, so a multiple of 5 here is shown as a multiple of 10.
                    if (MiddleMode)
                    {
                        double pitch = ReviseLengthPitch * 0.5;
                        reviseValue = Calc.Revise(reviseValue, pitch);
                    }
                    else
                    {
                        var rv = reviseValue;
                        reviseValue = Calc.Revise(rv, ReviseLengthPitch);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 前回の一時動作を設定する
        /// </summary>
        private void SetLastTempItem()
        {
            // This must run before each rebuild of tempItem. IsChangedTempItem compares the
            // rebuilt item against this snapshot, and would report no change if the snapshot were
            // taken afterwards.
            enableLastTempItem = enableTempItem;
            lastTempItem.Copy(tempItem);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一時動作が変わったか
        /// </summary>
        /// <returns>一時動作が変わったか</returns>
        private bool IsChangedTempItem()
        {
            // In additional-point mode this always reports no change, so hovering sends neither
            // move nor leave notifications to Command.
            if (addAdditionalPointMode)
            {
                return false;
            }
            // A flip of the enabled state counts as a change. When both the old and new items are
            // disabled there is nothing to report. Otherwise the contents are compared with
            // IsEqual.
            bool b = enableTempItem;
            if (enableLastTempItem != b)
            {
                return true;
            }
            if (b == false)
            {
                return false;
            }
            bool result = lastTempItem.IsEqual(tempItem) == false;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 一時動作が有効か
        /// </summary>
        /// <returns>一時動作が有効か</returns>
        private bool IsEnabledTempItem()
        {
            return enableTempItem;
        }

        /// <summary>
        /// 一時動作の更新
        /// </summary>
        private void SetTempItem()
        {
            // The item is disabled first. Any return before the end leaves it disabled, which the
            // change check then reports as a leave.
            enableTempItem = false;
            bool paper;
            switch (searchMethod)
            {
                // In Divide, the hovered point is the second point and searchMethodLastItem is the
                // first point, fixed earlier by Select. Until a first point exists, nothing can be
                // derived, so searchPointTempItem is reset.
                case SearchMethod.Divide:
                    GetSelectedPoint(searchMethodTempItem, basePoint);
                    SelectedPoint a = searchMethodLastItem;
                    if (a.Layout != null)
                    {
                        GetSelectedDividePoint(searchPointTempItem, a, searchMethodTempItem);
                    }
                    else
                    {
                        searchPointTempItem.Reset();
                    }
                    break;
                // In Cross, the hovered result is used only after the first line has been fixed in
                // searchMethodLastItem. Before that, hovering only finds the first line and yields
                // no point.
                case SearchMethod.Cross:
                    GetSelectedPoint(searchMethodTempItem, basePoint);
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
                    GetSelectedPoint(searchPointTempItem, basePoint);
                    break;
            }
            SelectedPoint searchPointTempItem2 = searchPointTempItem;
            // A null Layout is how an empty pick is marked here. The tooltip and drawing then see
            // enableTempItem as false.
            if (searchPointTempItem2.Layout == null)
            {
                GC.KeepAlive(this);
                return;
            }
            Point point = searchPointTempItem2.Point;
            Viewport viewport = searchPointTempItem2.Viewport;
            // A snapped search point keeps its exact value, so revise is cleared, and paper
            // projection follows the viewport's or the base class's setting. A free point is
            // always projected on paper and revised by the pitch. With no viewport, paper is
            // always true.
            bool revise = true;
            if (viewport != null)
            {
                paper = (viewport.PointReviseOnPaper || ViewportReviseOnPaper);
            }
            else
            {
                paper = true;
            }
            if (searchPointTempItem.SearchPointType != SearchPointType.None)
            {
                revise = false;
            }
            else
            {
                paper = true;
            }
            SetProjectLine(point, viewport, paper);
            // The projected end of projectLine, now in model coordinates, is what gets measured
            // along the axis and revised.
            SetReviseValue(projectLine.E, revise);
            tempItem.DrawingPanel = searchPointTempItem.DrawingPanel;
            tempItem.Layout = searchPointTempItem.Layout;
            tempItem.Viewport = searchPointTempItem.Viewport;
            tempItem.Value = reviseValue;
            tempItem.InputKey = false;
            // Any earlier drag offset is dropped whenever the hover result is rebuilt, so the
            // value restarts from the new projection.
            dragValue = 0.0;
            enableTempItem = true;
        }

        /// <summary>
        /// ドラッグ値を一時動作に設定する
        /// </summary>
        /// <param name="value">ドラッグ値</param>
        private void DragTempItem(double value)
        {
            // The value typed in the DragValuesBar is used as given, with the sign already
            // restored by DragValuesBar_ValueChanged, and is added to the unchanged reviseValue.
            // InputKey is set to true here, whereas SetTempItem sets it to false.
            dragValue = value;
            tempItem.Value = reviseValue + value;
            tempItem.InputKey = true;
        }

        /// <summary>
        /// 射影線分と垂直に交わる線分を選択し、ドラッグ値を一時動作に設定する
        /// </summary>
        private void DragTempItem()
        {
            // The cursor's paper point is projected in XY onto the axis as drawn for
            // projectViewport, then mapped back to model. It is measured from projectLine.S, the
            // originally hovered point, along vector with Valvavan.
            Point p = ActivePaperPoint;
            Line projectViewLine = new Line();
            if (projectViewport != null)
            {
                Point a = projectViewport.PointToPaper(basePoint);
                projectViewLine.S = a;
                Point c = projectViewport.VectorToPaper(vector);
                Point b = projectViewLine.S + c;
                projectViewLine.E = b;
            }
            else
            {
                projectViewLine.S = basePoint;
                Point b = projectViewLine.S + vector;
                projectViewLine.E = b;
            }
            // When the axis shows no XY direction, the offset is zero. The value then stays at
            // reviseValue, and MouseUp will select directly instead of opening the bar.
            if (projectViewLine.S.IsNearXY(projectViewLine.E))
            {
                dragValue = 0.0;
            }
            else
            {
                p = projectViewLine.ProjectXY(p);
                Viewport viewport2 = projectViewport;
                if (viewport2 != null)
                {
                    p = viewport2.PointToModel(p);
                }
                Point pp = p - projectLine.S;
                dragValue = Point.Valvavan(vector, pp);
                // The drag result is passed through Calc.Revise with its own drag pitch. That
                // pitch comes from the application-wide settings for paper or model, not from the
                // panel's length pitch used by SetReviseValue.
                double pitch;
                if (GetSelectDrawingMode() == DrawingMode.Paper)
                {
                    pitch = Application.SelectPointSettings.DragPitchPaper;
                }
                else
                {
                    pitch = Application.SelectPointSettings.DragPitchModel;
                }
                dragValue = Calc.Revise(dragValue, pitch);
            }
            tempItem.Value = reviseValue + dragValue;
            tempItem.InputKey = true;
        }

        /// <summary>
        /// 選択を行う
        /// </summary>
        private void Select()
        {
            // A click with no valid hover result does not select. In Divide and Cross it may still
            // fix the first point or line, as handled in the else branch.
            if (enableTempItem)
            {
                if (addAdditionalPointMode)
                {
                    // The raw hovered point is stored, not its projection on the axis. The mode
                    // ends after one point.
                    SelectedPoint a = searchPointTempItem;
                    if (a.Layout != null)
                    {
                        Point point = a.Point;
                        additionalPoints.Add(point);
                    }
                    addAdditionalPointMode = false;
                    // Unless the search mask is pinned, each completed pick returns to Normal
                    // search and clears the entity filter.
                    if (Application.SelectPointSettings.SearchPointMaskPinned == false)
                    {
                        StartSearchMethod(SearchMethod.Normal);
                        searchEntityType = null;
                    }
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }
                    enableTempItem = false;
                    enableLastTempItem = false;
                    return;
                }
                // A new SelectedVectorOnAxis filled by Copy is handed to Command rather than
                // tempItem itself. Later hovering keeps rewriting tempItem.
                SelectedVectorOnAxis x = new SelectedVectorOnAxis();
                x.Copy(tempItem);
                if (Application.SelectPointSettings.SearchPointMaskPinned == false)
                {
                    StartSearchMethod(SearchMethod.Normal);
                    searchEntityType = null;
                }
                if (ActiveDrawingPanel != null)
                {
                    ActiveDrawingPanel.HideToolTip();
                }
                Command.OnSelectVectorOnAxis(x);
                // Both flags are cleared, so the next valid hover counts as a change and produces
                // a fresh move notification.
                enableTempItem = false;
                enableLastTempItem = false;
            }
            else
            {
                switch (searchMethod)
                {
                    case SearchMethod.Divide:
                    case SearchMethod.Cross:
                        // This is the first click of a two-step method. The current hover result
                        // becomes searchMethodLastItem, which SetTempItem and
                        // ChangedActiveMousePoint then use for the second step.
                        SelectedPoint methodItem = searchMethodTempItem;
                        if (methodItem.Layout != null)
                        {
                            searchMethodLastItem.Copy(methodItem);
                            searchMethodTempItem.Reset();
                        }
                        break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// マウスの位置が変わった際の処理
        /// </summary>
        private void ChangedActiveMousePoint()
        {
            // The order is fixed: snapshot, rerun the search, rebuild, notify on change, then
            // refresh the status bar, tooltip and rubber. Each step reads state that the step
            // before it set.
            SetLastTempItem();
            switch (searchMethod)
            {
                case SearchMethod.OSnap:
                    SetSearchPoint(osnapType, null, searchEntityType);
                    break;
                // For a virtual cross, the first step searches for a line. Once a line is fixed,
                // the search looks for its crossing with the hovered entity through
                // SetSearchCross.
                case SearchMethod.Cross:
                    SelectedPoint searchMethodLastItem = this.searchMethodLastItem;
                    if (searchMethodLastItem.Layout != null)
                    {
                        SetSearchCross(searchMethodLastItem);
                    }
                    else
                    {
                        SetSearchLine();
                    }
                    break;
                default:
                    SetSearchPoint(searchEntityType);
                    break;
            }
            SetTempItem();
            if (IsChangedTempItem())
            {
                if (enableTempItem)
                {
                    SelectedVectorOnAxis args2 = tempItem;
                    Command.OnMoveVectorOnAxis(args2);
                }
                else
                {
                    Command.OnLeaveVectorOnAxis();
                }
            }
            UpdateStatusBarPoint();
            UpdateToolTip();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// マウスをドラッグした際の処理
        /// </summary>
        private void DragActiveMousePoint()
        {
            // The search is not rerun while dragging. The snapped point and reviseValue stay
            // fixed, and only the drag offset is recomputed from the cursor.
            SetLastTempItem();
            DragTempItem();
            if (IsChangedTempItem())
            {
                if (enableTempItem)
                {
                    SelectedVectorOnAxis args = tempItem;
                    Command.OnMoveVectorOnAxis(args);
                }
                else
                {
                    Command.OnLeaveVectorOnAxis();
                }
            }
            UpdateStatusBarPoint();
            UpdateToolTip();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ドラッグ値が変わった際の処理
        /// </summary>
        /// <param name="value">ドラッグの値</param>
        private void ChangedDragValue(double value)
        {
            // Driven by the DragValuesBar instead of the mouse. Like DragActiveMousePoint, it
            // keeps the point and changes only the offset.
            SetLastTempItem();
            DragTempItem(value);
            if (IsChangedTempItem())
            {
                if (enableTempItem)
                {
                    SelectedVectorOnAxis args = tempItem;
                    Command.OnMoveVectorOnAxis(args);
                }
                else
                {
                    Command.OnLeaveVectorOnAxis();
                }
            }
            UpdateStatusBarPoint();
            UpdateToolTip();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 次の操作
        /// </summary>
        private void NextOperation()
        {
            // Steps to the next search candidate under the cursor. It does nothing while dragging,
            // because that would change the point the drag is measured from.
            if (SearchSearchPoint != null)
            {
                if (dragBegin == false)
                {
                    SetLastTempItem();
                    NextSearchPoint();
                    SetTempItem();
                    if (IsChangedTempItem())
                    {
                        if (enableTempItem)
                        {
                            SelectedVectorOnAxis args = tempItem;
                            Command.OnMoveVectorOnAxis(args);
                        }
                        else
                        {
                            Command.OnLeaveVectorOnAxis();
                        }
                    }
                    UpdateStatusBarPoint();
                    UpdateToolTip();
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.SetRedrawRubber();
                    }
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// 前の操作
        /// </summary>
        private void PrevOperation()
        {
            // Mirror of NextOperation, stepping back through the candidates with PrevSearchPoint.
            if (SearchSearchPoint != null)
            {
                if (dragBegin == false)
                {
                    SetLastTempItem();
                    PrevSearchPoint();
                    SetTempItem();
                    if (IsChangedTempItem())
                    {
                        if (enableTempItem)
                        {
                            SelectedVectorOnAxis args = tempItem;
                            Command.OnMoveVectorOnAxis(args);
                        }
                        else
                        {
                            Command.OnLeaveVectorOnAxis();
                        }
                    }
                    UpdateStatusBarPoint();
                    UpdateToolTip();
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.SetRedrawRubber();
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 状態バーの座標を更新する
        /// </summary>
        private void UpdateStatusBarPoint()
        {
            // The status bar shows the picked point, not the value. With basePoint (10,0), vector
            // (1,0) and Value 25, it shows (35,0), converted through projectViewport.
            if (enableTempItem)
            {
                Point targetPoint = vector * tempItem.Value + basePoint;
                var viewport = projectViewport;
                SetStatusBarPointText(GetSelectDrawingMode(), viewport, targetPoint);
            }
            else
            {
                SetStatusBarPointText();
            }
        }
        /// <summary>
        /// ツールチップを更新する
        /// </summary>
        private void UpdateToolTip()
        {
            // The tooltip is left alone while the DragValuesBar is open. Otherwise lines are
            // appended in this order: the length, the snap name, the drag offset, the mode or
            // caller text, and the next-search hint.
            if (ActiveDrawingPanel != null)
            {
                if (dragValuesBar == null)
                {
                    string text = string.Empty;
                    if (enableTempItem)
                    {
                        if (addAdditionalPointMode == false)
                        {
                            if (!string.IsNullOrEmpty(text))
                            {
                                text += "\n";
                            }
                            // The length is printed as an absolute value, doubled in MiddleMode. A
                            // reviseValue of -12.5 in MiddleMode prints "25 mm".
                            if (MiddleMode)
                            {
                                string format = "{0:0.##} mm";
                                text += string.Format(format, System.Math.Abs(reviseValue * 2.0));
                            }
                            else
                            {
                                string format = "{0:0.##} mm";
                                text += string.Format(format, System.Math.Abs(reviseValue));
                            }
                        }
                        string searchPointName = GetSearchPointName();
                        if (!string.IsNullOrEmpty(searchPointName))
                        {
                            if (!addAdditionalPointMode)
                            {
                                string str = "〕";
                                text += " 〔" + searchPointName + str;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(text))
                                {
                                    text += "\n";
                                }
                                text += searchPointName;
                            }
                        }
                        double dv = dragValue;
                        // When the base value is negative, the offset's sign is flipped so that it
                        // reads relative to the printed absolute length. With reviseValue -20 and
                        // dv -5, the text is "20 mm +( 5 mm )", matching |Value| = 25.
                        if (dv != 0.0)
                        {
                            if (MiddleMode)
                            {
                                if (reviseValue < 0.0)
                                {
                                    text += string.Format(" +( {0:0.##} mm * 2 )", -dv);
                                }
                                else
                                {
                                    text += string.Format(" +( {0:0.##} mm * 2 )", dv);
                                }
                            }
                            else
                            {
                                if (reviseValue < 0.0)
                                {
                                    text += string.Format(" +( {0:0.##} mm )", -dv);
                                }
                                else
                                {
                                    text += string.Format(" +( {0:0.##} mm )", dv);
                                }
                            }
                        }
                        if (addAdditionalPointMode)
                        {
                            if (!string.IsNullOrEmpty(text))
                            {
                                text += "\n";
                            }
                            text += "補助点の追加";
                        }
                        else if (!string.IsNullOrEmpty(ToolTipText))
                        {
                            if (!string.IsNullOrEmpty(text))
                            {
                                text += "\n";
                            }
                            text += ToolTipText;
                        }
                        // The next-search hint is left out during a drag, since NextOperation and
                        // PrevOperation are disabled then.
                        if (dragBegin == false)
                        {
                            string tipMessage = GetNextSearchMessage();
                            if (!string.IsNullOrEmpty(tipMessage))
                            {
                                text += "\n";
                                text += tipMessage;
                            }
                        }
                    }
                    else if (searchMethod == SearchMethod.Divide)
                    {
                        string searchPointName = GetSearchPointName();
                        if (!string.IsNullOrEmpty(searchPointName))
                        {
                            text = searchPointName;
                            string tipMessage = GetNextSearchMessage();
                            if (!string.IsNullOrEmpty(tipMessage))
                            {
                                text = searchPointName + "\n";
                                text += tipMessage;
                            }
                        }
                    }
                    // An empty result hides the tooltip, so stale text from an earlier hover does
                    // not remain.
                    if (!string.IsNullOrEmpty(text))
                    {
                        ActiveDrawingPanel.ShowToolTip(text);
                    }
                    else
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 補正線分を描画する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="graphics">描画領域</param>
        private void DrawReviseLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Draws the chosen span only on the active panel and outside additional-point mode.
            if (ActiveDrawingPanel == drawingPanel)
            {
                if (enableTempItem)
                {
                    if (addAdditionalPointMode == false)
                    {
                        Point bp = basePoint;
                        // In MiddleMode the line runs symmetrically about basePoint. With vector
                        // (1,0) and Value 5, it runs from (-5,0) to (5,0), twice the value.
                        // Otherwise it runs from basePoint to the target.
                        if (MiddleMode)
                        {
                            Point t = vector * tempItem.Value;
                            bp -= t;
                        }
                        Point tp = vector * tempItem.Value;
                        Point p = basePoint + tp;
                        Viewport viewport = projectViewport;
                        // Both ends are converted with projectViewport so the line matches the
                        // projection space used by SetProjectLine. With no viewport they are used
                        // as they are.
                        if (viewport != null)
                        {
                            bp = viewport.PointToPaper(bp);
                            p = projectViewport.PointToPaper(p);
                        }
                        Pen pen = new Pen(Application.SystemColors.Rubber);
                        PointF pbp = bp;
                        PointF pp = p;
                        System.Drawing.Point win1 = drawingPanel.PointToWindow(pbp);
                        System.Drawing.Point win2 = drawingPanel.PointToWindow(pp);
                        try
                        {
                            graphics.DrawLine(pen, win1, win2);
                        }
                        catch (Exception)
                        {
                        }
                        if (pen != null)
                        {
                            pen.Dispose();
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 射影線分を描画する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="graphics">描画領域</param>
        private void DrawProjectLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // The dotted projection line is drawn only for model-space projection. Paper
            // projections are skipped, as is a zero-length line where the point already lies on
            // the axis.
            if ((ActiveDrawingPanel == drawingPanel) && enableTempItem)
            {
                if (addAdditionalPointMode == false)
                {
                    if (paperProject == false)
                    {
                        if (!(projectLine.S == projectLine.E))
                        {
                            Point ps = projectLine.S;
                            Point pe = projectLine.E;
                            Viewport viewport = projectViewport;
                            if (viewport != null)
                            {
                                ps = viewport.PointToPaper(ps);
                                pe = projectViewport.PointToPaper(pe);
                            }
                            PointF pps = ps;
                            PointF ppe = pe;
                            System.Drawing.Point win1 = drawingPanel.PointToWindow(pps);
                            System.Drawing.Point win2 = drawingPanel.PointToWindow(ppe);
                            Pen pen = new Pen(Application.SystemColors.AxisNone);
                            pen.DashStyle = DashStyle.Dot;
                            try
                            {
                                graphics.DrawLine(pen, win1, win2);
                            }
                            catch (Exception)
                            {
                            }
                            if (pen != null)
                            {
                                pen.Dispose();
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ドラッグ線分を描画する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="graphics">描画領域</param>
        private void DrawDragLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            if ((ActiveDrawingPanel == drawingPanel) && enableTempItem)
            {
                // Nothing is drawn until a non-zero drag offset exists.
                if (dragValue != 0.0)
                {
                    double length = 3.0;
                    double span = 5.0;
                    double abp = 8.0;
                    try
                    {
                        // The 3, 5 and 8 constants for tick length, tick spacing and offset are
                        // divided by the panel scale. At Scale 2 they become 1.5, 2.5 and 4. A
                        // zero scale keeps the constants.
                        double scale = drawingPanel.Scale;
                        if (scale != 0.0)
                        {
                            length = 3.0 / scale;
                            span = 5.0 / scale;
                            abp = 8.0 / scale;
                        }
                        // bp1 is where the drag started (Value - dragValue, which equals
                        // reviseValue), and bp2 is where it ends.
                        Point b1 = vector * (tempItem.Value - dragValue);
                        Point bp1 = basePoint + b1;
                        Point b2 = vector * tempItem.Value;
                        Point bp2 = basePoint + b2;
                        double d;
                        if (dragValue < 0.0)
                        {
                            d = -1.0;
                        }
                        else
                        {
                            d = 1.0;
                        }
                        // a0 points along the axis in the drag direction, and a1 is perpendicular
                        // to it. Both are in paper terms when a viewport is set, so the marks
                        // follow the axis as drawn.
                        Point a0 = vector * d;
                        Point a1 = new Point();
                        Viewport viewport = projectViewport;
                        if (viewport != null)
                        {
                            bp1 = viewport.PointToPaper(bp1);
                            bp2 = projectViewport.PointToPaper(bp2);
                            a0 = projectViewport.VectorToPaper(a0);
                        }
                        a1 = a0.Vertical();
                        Pen pen = new Pen(Application.SystemColors.Measure, 1f);
                        PointF pp1 = bp1;
                        System.Drawing.Point w1 = drawingPanel.PointToWindow(pp1);
                        PointF pp2 = bp2;
                        System.Drawing.Point w2 = drawingPanel.PointToWindow(pp2);
                        // A baseline is drawn parallel to the drag, shifted by abp along a1, with
                        // short lines joining each drag end to it.
                        Point v1 = a1 * abp;
                        Point b21 = bp2 - v1;
                        PointF b2p = b21;
                        System.Drawing.Point b2pp = drawingPanel.PointToWindow(b2p);
                        Point v2 = a1 * abp;
                        Point b11 = bp1 - v2;
                        PointF b1p = b11;
                        System.Drawing.Point b1pp = drawingPanel.PointToWindow(b1p);
                        graphics.DrawLine(pen, b1pp, b2pp);
                        Point v3 = a1 * abp;
                        Point b12 = bp1 - v3;
                        PointF b1e = b12;
                        System.Drawing.Point b1ep = drawingPanel.PointToWindow(b1e);
                        graphics.DrawLine(pen, w1, b1ep);
                        Point v4 = a1 * abp;
                        Point b22 = bp2 - v4;
                        PointF b2e = b22;
                        System.Drawing.Point b2ep = drawingPanel.PointToWindow(b2e);
                        graphics.DrawLine(pen, w2, b2ep);
                        // Ticks are counted by dividing the distance by the span. A distance of 20
                        // with a span of 5 gives 4 ticks, at steps 0 to 3 from bp1 along a0.
                        int count = (int)(bp1.Distance(bp2) / span);
                        int i;
                        for (i = 0; i < count; i++)
                        {
                            Point tick = a1 * length;
                            Point c = a0 * span;
                            double offset = i;
                            Point c8 = c * offset;
                            Point s = bp1 + c8 - tick;
                            PointF ss = s;
                            System.Drawing.Point h = drawingPanel.PointToWindow(ss);
                            Point c6 = a0 * span;
                            Point c7 = c6 * offset;
                            Point e = bp1 + c7;
                            PointF ee = e;
                            System.Drawing.Point t = drawingPanel.PointToWindow(ee);
                            graphics.DrawLine(pen, t, h);
                        }
                        // The drag segment is drawn last, wider and in the axis color, so it lies
                        // over the ticks.
                        pen.Width = 2f;
                        Color color = Application.SystemColors.AxisX;
                        pen.Color = color;
                        graphics.DrawLine(pen, w1, w2);
                        if (pen != null)
                        {
                            pen.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 探索方法を描画する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="graphics">描画領域</param>
        private void DrawSearchMethod(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Only Divide draws anything here: a rubber line from the first fixed point to the
            // hovered second point, plus an 8 by 8 square around the derived point.
            if (ActiveDrawingPanel == drawingPanel)
            {
                if (enableTempItem)
                {
                    if (searchMethod == SearchMethod.Divide)
                    {
                        SelectedPoint a = searchMethodLastItem;
                        if (a.Layout != null)
                        {
                            SelectedPoint b = searchMethodTempItem;
                            if (b.Layout != null)
                            {
                                Point ap = a.Point;
                                Point bp = b.Point;
                                Point posp = searchPointTempItem.SearchPoint;
                                // All three points are converted with the hovered item's viewport,
                                // including the first point, which may have been picked in another
                                // viewport.
                                Viewport viewport = b.Viewport;
                                if (viewport != null)
                                {
                                    ap = viewport.PointToPaper(ap);
                                    bp = searchMethodTempItem.Viewport.PointToPaper(bp);
                                    posp = searchMethodTempItem.Viewport.PointToPaper(posp);
                                }
                                Pen pen = new Pen(Application.SystemColors.Rubber);
                                try
                                {
                                    PointF pbp = bp;
                                    System.Drawing.Point bppw = drawingPanel.PointToWindow(pbp);
                                    PointF pap = ap;
                                    System.Drawing.Point appw = drawingPanel.PointToWindow(pap);
                                    graphics.DrawLine(pen, appw, bppw);
                                    // The rectangle's corner is moved by 4 so that the 8-pixel
                                    // square is centred on the derived point.
                                    Rectangle rect = new Rectangle();
                                    PointF pposp = posp;
                                    System.Drawing.Point posppw = drawingPanel.PointToWindow(pposp);
                                    rect.Location = posppw;
                                    rect.X -= 4;
                                    rect.Y -= 4;
                                    rect.Width = 8;
                                    rect.Height = 8;
                                    pen.Width = 2f;
                                    graphics.DrawRectangle(pen, rect);
                                }
                                catch (Exception)
                                {
                                }
                                if (pen != null)
                                {
                                    pen.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 探索方法を開始する
        /// </summary>
        /// <param name="osnapType">探索方法</param>
        private void StartSearchMethod(OSnapType osnapType)
        {
            // Switching the method clears any half-finished first point or line, so a Divide or
            // Cross step cannot carry over into another method.
            searchMethod = SearchMethod.OSnap;
            this.osnapType = osnapType;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 探索方法を開始する
        /// </summary>
        /// <param name="searchMethod">探索方法</param>
        private void StartSearchMethod(SearchMethod searchMethod)
        {
            // Any non-snap method, Normal included, clears osnapType so OperationStatus shows no
            // snap as checked.
            this.searchMethod = searchMethod;
            osnapType = OSnapType.None;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 探索エンティティタイプを開始する
        /// </summary>
        /// <param name="entityType">エンティティタイプ</param>
        private void SetSearchEntityType(string entityType)
        {
            searchEntityType = entityType;
        }
        /// <summary>
        /// 探索エンティティタイプをリセットする
        /// </summary>
        private void ResetSearchEntityType()
        {
            searchEntityType = null;
        }

        /// <summary>
        /// 長さ、座標を固定モードをキャンセルする
        /// </summary>
        private void CancelFixLength()
        {
            // Called on mouse down, on toggling additional-point mode, and just before Enter
            // selects, so a typed length applies only to the current hover.
            reviseFixLengthMode = false;
            reviseFixLength = string.Empty;
        }

        /// <summary>
        /// 長さ、座標を固定モードでバックスペースキー
        /// </summary>
        private void BackFixLength()
        {
            // Backspace clears the whole typed length at once rather than its last character, then
            // rebuilds the hover result without it.
            if (reviseFixLengthMode)
            {
                reviseFixLengthMode = false;
                reviseFixLength = string.Empty;
                ChangedActiveMousePoint();
            }
        }

        /// <summary>
        /// 長さ、座標を固定モードでキー入力
        /// </summary>
        /// <param name="keyChar">押下したキー</param>
        private void AddFixLength(char keyChar)
        {
            // The first accepted key starts a new entry from empty. Keys beyond 40 characters beep
            // and are dropped, and characters other than digits, '.', '+', '-', '*' and '/' are
            // ignored.
            if (reviseFixLengthMode == false)
            {
                reviseFixLength = string.Empty;
                reviseFixLengthMode = true;
            }
            if (reviseFixLength.Length >= 40)
            {
                System.Media.SystemSounds.Beep.Play();
            }
            else
            {
                if ((('0' <= keyChar && keyChar <= '9') || keyChar == '.' || keyChar == '+' || keyChar == '-' || keyChar == '*' || keyChar == '/'))
                {
                    reviseFixLength += keyChar;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 仮想軸を設定する
        /// </summary>
        /// <param name="drawingMode">図面モード</param>
        /// <param name="basePoint">基準点</param>
        /// <param name="vector">仮想軸</param>
        public void SetAxis(DrawingMode drawingMode, Point basePoint, Point vector)
        {
            // Every projection, status point and drawing reads basePoint and vector. Clearing both
            // flags makes the next valid hover count as a change, so Command receives a move
            // notification for the new axis.
            this.drawingMode = drawingMode;
            this.basePoint = basePoint;
            this.vector = vector;
            enableTempItem = false;
            enableLastTempItem = false;
        }

        /// <summary>
        /// 補助点を含むかを判定する
        /// </summary>
        /// <param name="p">判定する点</param>
        /// <returns>補助点に含まれるか</returns>
        public bool ContainsAdditionalPoint(Point p)
        {
            // Matching is done by PointArray.Contains on the stored additional points, including
            // those added by Select.
            bool result = additionalPoints.Contains(p);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 補助点を追加する
        /// </summary>
        /// <param name="pts">追加する補助点</param>
        public void AddAdditionalPoint(PointArray pts)
        {
            additionalPoints.Add(pts);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 補助点を追加する
        /// </summary>
        /// <param name="p">追加する補助点</param>
        public void AddAdditionalPoint(Point p)
        {
            additionalPoints.Add(p);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 補助点をクリアする
        /// </summary>
        public void ClearAdditionalPoint()
        {
            additionalPoints.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ドラッグ値のバーに閉じられた際に呼ぶ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void DragValuesBar_Closed(object sender, EventArgs e)
        {
            // DragCancel is read before the bar reference is dropped. dragValuesBar must be null
            // before MouseLeave or Select, because MouseLeave does nothing while it is set.
            bool dragCancel = dragValuesBar.DragCancel;
            dragBegin = false;
            dragValuesBar = null;
            // Cancelling clears the hover as if the mouse had left. Otherwise the item, with the
            // bar's value already applied through ValueChanged, is committed.
            if (dragCancel)
            {
                MouseLeave(null);
            }
            else
            {
                Select();
            }
        }
        /// <summary>
        /// ドラッグ値のバーに値が変わった際に呼ぶ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void DragValuesBar_ValueChanged(object sender, EventArgs e)
        {
            // The bar holds only the magnitude, and the sign is restored from MouseUp's flag.
            // After a drag of -15 the bar shows 15, and typing 20 applies -20.
            DragValuesBar dvb = dragValuesBar;
            if (dvb != null)
            {
                double value;
                value = dvb.Value1;
                if (dragValueSignChange)
                {
                    value = -value;
                }
                ChangedDragValue(value);
            }
        }

        /// <summary>
        /// モードの変更が有効か
        /// </summary>
        /// <returns>モードの変更が有効か</returns>
        internal override bool IsEnableDrawingModeChange()
        {
            // The drawing mode stays the one fixed by SetAxis for the whole operation.
            return false;
        }

        /// <summary>
        /// 構造家別の操作で選択する図面モード
        /// </summary>
        /// <returns>選択する図面モード</returns>
        internal override DrawingMode GetSelectDrawingMode()
        {
            return drawingMode;
        }

        /// <summary>
        /// 操作の状態によって変わる操作メッセージ
        /// </summary>
        /// <returns>操作メッセージ</returns>
        internal override string GetOperationMessage()
        {
            // Returns null in Normal search and in object snap outside additional-point mode.
            string message = null;
            switch (searchMethod)
            {
                case SearchMethod.Divide:
                    message = "等分点を取得する２点を指定します";
                    break;
                case SearchMethod.Cross:
                    message = "仮想交点を取得する２本の線を選択します";
                    break;
                default:
                    if (addAdditionalPointMode)
                    {
                        message = "追加する補助点の位置を指定します";
                    }
                    break;
            }
            return message;
        }

        /// <summary>
        /// 動作を開始する
        /// </summary>
        internal override void Start()
        {
            // Paired with End, which sets this back to false.
            Database.HideViewButtonOnlyCurrentViewport = true;

            addAdditionalPointMode = false;
            additionalPoints.Clear();
            GC.KeepAlive(this);

            // The hover state, search method and entity filter are reset, and the panel settings
            // are loaded before the panel is shown, so it displays the stored values.
            enableTempItem = false;
            enableLastTempItem = false;
            StartSearchMethod(SearchMethod.Normal);
            searchEntityType = null;
            selectPointSettings.Load();
            ((Document)Command.Document).ShowSelectPointPanel();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 動作を終了する
        /// </summary>
        internal override void End()
        {
            // Hides the rubber and tooltip and saves the panel settings, including pitch and
            // toggle changes made through Operation.
            Database.HideViewButtonOnlyCurrentViewport = false;

            enableTempItem = false;
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }
            selectPointSettings.Save();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 動作が再開される
        /// </summary>
        internal override void Activated()
        {
            ((Document)Command.Document).ShowSelectPointPanel();
            // Shows the select point panel again whenever this operation becomes current again.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面モードが変わった際に呼ぶ
        /// </summary>
        internal override void ModeChanged()
        {
            // Additional points are dropped whenever the drawing mode changes.
            additionalPoints.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// マウスの左ボタンが押された際に呼ぶ
        /// </summary>
        /// <param name="drawingPanel">選択中の描画パネル</param>
        /// <param name="point">マウスの位置</param>
        internal override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // Presses are ignored while the bar is open. The press point is kept as the reference
            // for the drag threshold in MouseDrag.
            if (dragValuesBar == null)
            {
                CancelFixLength();
                SetActiveMousePoint(drawingPanel, point);
                mouseDownPoint = point;
                dragBegin = false;
            }
        }
        /// <summary>
        /// マウスがドラッグ中に呼ぶ
        /// </summary>
        /// <param name="drawingPanel">選択中の描画パネル</param>
        /// <param name="point">マウスの位置</param>
        internal override void MouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // A drag starts only when a search point was snapped and the cursor has left
            // GetDragBeginRange around the press point. Before that, moves are ignored so a small
            // jitter still counts as a click.
            if (dragValuesBar == null)
            {
                if (ActiveDrawingPanel == drawingPanel)
                {
                    if (addAdditionalPointMode == false)
                    {
                        if (dragBegin == false)
                        {
                            if (SearchSearchPoint == null)
                            {
                                return;
                            }
                            Rectangle range = SelectItem.GetDragBeginRange(mouseDownPoint);
                            if (range.Contains(point))
                            {
                                return;
                            }
                            dragBegin = true;
                        }
                        SetActiveMousePoint(drawingPanel, point);
                        DragActiveMousePoint();
                    }
                }
            }
        }
        /// <summary>
        /// マウスの左ボタンが離された際に呼ぶ
        /// </summary>
        /// <param name="drawingPanel">選択中の描画パネル</param>
        /// <param name="point">マウスの位置</param>
        internal override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (dragValuesBar == null)
            {
                // A real drag with a non-zero offset opens the bar instead of selecting. A zero
                // offset, for example on a degenerate axis, selects directly.
                if (dragBegin && (dragValue != 0.0))
                {
                    drawingPanel.HideToolTip();
                    // The bar is given a positive magnitude. dragValueSignChange remembers the
                    // sign so DragValuesBar_ValueChanged can restore it.
                    double value = dragValue;
                    dragValueSignChange = false;
                    if (value < 0.0)
                    {
                        dragValueSignChange = true;
                        value = -value;
                    }
                    dragValuesBar = new DragValuesBar();
                    dragValuesBar.ValueCount = 1;
                    Color color = Application.SystemColors.AxisX;
                    dragValuesBar.Title1Color = color;
                    dragValuesBar.Value1 = value;
                    // These handlers are how the bar returns control. Closed clears dragValuesBar
                    // and either cancels or selects.
                    dragValuesBar.Closed += new EventHandler(DragValuesBar_Closed);
                    dragValuesBar.ValueChanged += new EventHandler(DragValuesBar_ValueChanged);
                    dragValuesBar.Show(Application.MainForm);
                }
                else
                {
                    Select();
                }
            }
        }
        /// <summary>
        /// マウスの左ボタンが押されていない際の移動に呼ぶ
        /// </summary>
        /// <param name="drawingPanel">選択中の描画パネル</param>
        /// <param name="point">マウスの位置</param>
        internal override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (dragValuesBar == null)
            {
                // Moving to another panel redraws the old panel's rubber and resets the search, so
                // results from that panel are not reused.
                if (ActiveDrawingPanel != drawingPanel)
                {
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.SetRedrawRubber();
                    }
                    ResetSearchPoint();
                }
                SetActiveMousePoint(drawingPanel, point);
                ChangedActiveMousePoint();
            }
        }
        /// <summary>
        /// 図面パネルからマウスが離れた際に呼ぶ
        /// </summary>
        /// <param name="drawingPanel">マウスが離れた描画パネル</param>
        internal override void MouseLeave(DrawingPanel drawingPanel)
        {
            if (dragValuesBar == null)
            {
                if (ActiveDrawingPanel != null)
                {
                    ActiveDrawingPanel.SetRedrawRubber();
                    ActiveDrawingPanel.HideToolTip();
                    SetStatusBarPointText();
                }
                dragBegin = false;
                // Clearing the active point before the rebuild lets the search run without a
                // panel. The pipeline then notifies Command if the item was previously enabled.
                SetActiveMousePoint(null, System.Drawing.Point.Empty);
                ChangedActiveMousePoint();
            }
        }
        /// <summary>
        /// マウスの右ボタンが押されてドラッグ中に呼ぶ
        /// </summary>
        /// <param name="drawingPanel">選択中の描画パネル</param>
        /// <param name="point">マウスの位置</param>
        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
        }

        /// <summary>
        /// コントロールキーが押された際に呼ぶ
        /// </summary>
        /// <param name="drawingPanel">選択中の描画パネル</param>
        /// <param name="e">キー押下データ</param>
        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
        }
        /// <summary>
        /// キーが押された際に呼ぶ
        /// </summary>
        /// <param name="drawingPanel">選択中の描画パネル</param>
        /// <param name="e">キー押下データ</param>
        internal override void KeyPress(DrawingPanel drawingPanel, KeyPressEventArgs e)
        {
            // Only digits and arithmetic characters are taken, and only when not dragging, in
            // revise mode, and outside additional-point mode. The rebuild right after shows the
            // fixed length at once.
            if ((('0' <= e.KeyChar && e.KeyChar <= '9') || e.KeyChar == '.' || e.KeyChar == '+' || e.KeyChar == '-' || e.KeyChar == '*' || e.KeyChar == '/'))
            {
                if (dragBegin == false)
                {
                    if (ReviseMode)
                    {
                        if (addAdditionalPointMode == false)
                        {
                            AddFixLength(e.KeyChar);
                            ChangedActiveMousePoint();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// マウスカーソルの形状を設定する
        /// </summary>
        /// <param name="drawingPanel">選択中の描画パネル</param>
        /// <param name="point">マウスの位置</param>
        internal override void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // The cursor is chosen in priority order: blocked, virtual cross, caller-supplied name
            // (outside additional-point mode), then the default point cursor.
            if ((IsEnableActiveMousePoint() == false) && (dragBegin == false))
            {
                string cursorName = "No";
                drawingPanel.Cursor = Application.Cursors[cursorName];
            }
            else if (searchMethod == SearchMethod.Cross)
            {
                string cursorName = "SelectEntity";
                drawingPanel.Cursor = Application.Cursors[cursorName];
            }
            else if ((string.IsNullOrEmpty(CursorName) == false) && (addAdditionalPointMode == false))
            {
                string cursorName = CursorName;
                drawingPanel.Cursor = Application.Cursors[cursorName];
            }
            else
            {
                string cursorName = "SelectPoint";
                drawingPanel.Cursor = Application.Cursors[cursorName];
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// オペレーションを実行する
        /// </summary>
        /// <param name="operation">オペレーション</param>
        /// <param name="value">入力値</param>
        internal override void Operation(string operation, string value)
        {
            // Each snap operation is a toggle. Choosing the snap already active returns to Normal,
            // and any other choice switches to that snap. Pressing "SearchEdge" twice gives Edge,
            // then Normal.
            switch (operation)
            {
                case "Next":
                    NextOperation();
                    break;
                case "Prev":
                    PrevOperation();
                    break;
                case "SearchEdge":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Edge)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Edge);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Edge);
                    }
                    break;
                case "SearchMiddle":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Middle)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Middle);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Middle);
                    }
                    break;
                case "SearchCenter":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Center)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Center);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Center);
                    }
                    break;
                case "SearchCross":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Cross)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Cross);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Cross);
                    }
                    break;
                case "SearchOnLine":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.OnLine)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.OnLine);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.OnLine);
                    }
                    break;
                case "SearchRouteEdge":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.RouteEdge)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.RouteEdge);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.RouteEdge);
                    }
                    break;
                case "SearchText":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Text)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Text);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Text);
                    }
                    break;
                case "SearchConnect":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Connect)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Connect);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Connect);
                    }
                    break;
                case "SearchBase":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Base)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Base);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Base);
                    }
                    break;
                case "SearchArchLine":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.ArchLine)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.ArchLine);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.ArchLine);
                    }
                    break;
                case "SearchGrid":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Grid)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Grid);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Grid);
                    }
                    break;
                case "SearchOrigin":
                    if (searchMethod == SearchMethod.OSnap)
                    {
                        if (osnapType == OSnapType.Origin)
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        else
                        {
                            StartSearchMethod(OSnapType.Origin);
                        }
                    }
                    else
                    {
                        StartSearchMethod(OSnapType.Origin);
                    }
                    break;
                case "SearchDivide":
                    if (searchMethod == SearchMethod.Divide)
                    {
                        StartSearchMethod(SearchMethod.Normal);
                    }
                    else
                    {
                        StartSearchMethod(SearchMethod.Divide);
                    }
                    break;
                case "SearchCross2":
                    if (searchMethod == SearchMethod.Cross)
                    {
                        StartSearchMethod(SearchMethod.Normal);
                    }
                    else
                    {
                        StartSearchMethod(SearchMethod.Cross);
                    }
                    break;
                // An empty value is stored as null, which OperationStatus reports as unchecked.
                case "SearchEntity":
                    if (string.IsNullOrEmpty(value))
                    {
                        searchEntityType = null;
                    }
                    else
                    {
                        searchEntityType = value;
                    }
                    break;

                case "AddAdditionalPoint":
                    // If a hover is active, it is ended through MouseLeave first so Command
                    // receives a leave before the mode flips.
                    if (enableTempItem)
                    {
                        MouseLeave(null);
                    }
                    addAdditionalPointMode = (addAdditionalPointMode == false);
                    CancelFixLength();
                    StartSearchMethod(SearchMethod.Normal);
                    break;
                // Sends the current item to Command again without changing it. OperationStatus
                // enables this only while a hover is valid.
                case "RepeatTemp":
                    if (enableTempItem)
                    {
                        SelectedVectorOnAxis args = tempItem;
                        Command.OnMoveVectorOnAxis(args);
                    }
                    break;
                // Flips only the stored setting. ReviseMode still inverts it while Ctrl is held.
                case "Revise":
                    {
                        bool value1 = selectPointSettings.Revise == false;
                        selectPointSettings.SetRevise(value1);
                    }
                    break;
                case "Search":
                    {
                        bool value1 = selectPointSettings.Search == false;
                        selectPointSettings.SetSearch(value1);
                    }
                    break;
                case "LengthPitch":
                    selectPointSettings.SetLengthPitch(GetSelectDrawingMode(), StringConvert.ToDouble(value));
                    break;
                case "AnglePitch":
                    break;
                case "LengthPitchList":
                    break;
                case "AnglePitchList":
                    break;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// オペレーションの表示状態を設定する
        /// </summary>
        /// <param name="operation">オペレーション</param>
        /// <param name="status">オペレーションの表示状態</param>
        internal override void OperationStatus(string operation, CommandStatus status)
        {
            // Each status reflects the current fields, so Checked turns on exactly for the active
            // method or snap type.
            switch (operation)
            {
                case "Next":
                    status.Enabled = (SearchSearchPoint != null);
                    break;
                case "Prev":
                    status.Enabled = (SearchSearchPoint != null);
                    break;
                case "SearchEdge":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Edge));
                    break;
                case "SearchMiddle":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Middle));
                    break;
                case "SearchCenter":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Center));
                    break;
                case "SearchCross":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Cross));
                    break;
                case "SearchOnLine":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.OnLine));
                    break;
                case "SearchRouteEdge":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.RouteEdge));
                    break;
                case "SearchText":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Text));
                    break;
                case "SearchConnect":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Connect));
                    break;
                case "SearchBase":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Base));
                    break;
                case "SearchArchLine":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.ArchLine));
                    break;
                case "SearchGrid":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Grid));
                    break;
                case "SearchOrigin":
                    status.Enabled = true;
                    status.Checked = ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Origin));
                    break;
                case "SearchDivide":
                    status.Enabled = true;
                    status.Checked = (searchMethod == SearchMethod.Divide);
                    break;
                case "SearchCross2":
                    status.Enabled = true;
                    status.Checked = (searchMethod == SearchMethod.Cross);
                    break;
                case "SearchEntity":
                    status.Enabled = true;
                    status.Checked = (searchEntityType != null);
                    status.Value = searchEntityType;
                    break;

                case "AddAdditionalPoint":
                    status.Enabled = true;
                    status.Checked = addAdditionalPointMode;
                    break;
                case "RepeatTemp":
                    status.Enabled = enableTempItem;
                    break;
                case "Revise":
                    status.Enabled = true;
                    status.Checked = ReviseMode;
                    break;
                case "Search":
                    status.Enabled = true;
                    status.Checked = SnapMode;
                    break;
                case "LengthPitch":
                    status.Enabled = true;
                    double pitch = selectPointSettings.GetLengthPitch(GetSelectDrawingMode());
                    status.Value = pitch.ToString();
                    break;
                case "AnglePitch":
                    break;
                case "LengthPitchList":
                    status.Enabled = true;
                    if (GetSelectDrawingMode() == DrawingMode.Paper)
                    {
                        status.Value = "RevisePitchPaper";
                    }
                    else
                    {
                        status.Value = "RevisePitchModel";
                    }
                    break;
                case "AnglePitchList":
                    break;
                // Enabled only when not dragging and in revise mode, the same conditions under
                // which KeyPress accepts length keys.
                case "ReviseFixLength":
                    status.Enabled = ((dragBegin == false) && ReviseMode);
                    if (!string.IsNullOrEmpty(reviseFixLength))
                    {
                        status.Value = string.Format("距離={0}", reviseFixLength);
                    }
                    else
                    {
                        status.Value = "距離=";
                    }
                    break;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リターンキーが押された際に退避する
        /// </summary>
        /// <returns>動作が行われたか</returns>
        internal override bool Enter()
        {
            // With a typed length, Enter selects when a hover is valid and is always reported as
            // handled.
            if (reviseFixLengthMode)
            {
                if (enableTempItem)
                {
                    CancelFixLength();
                    Select();
                }
                return true;
            }
            else
            {
                // Outside fixed-length mode, Enter is passed on only in Normal search without
                // additional-point mode. Every other mode consumes it without acting.
                if (addAdditionalPointMode == false)
                {
                    if (searchMethod == SearchMethod.Normal)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// リターンキーのオペレーションの表示状態を設定する
        /// </summary>
        /// <param name="status">オペレーションの表示状態</param>
        /// <returns>動作が行われたか</returns>
        internal override bool EnterStatus(CommandStatus status)
        {
            // Mirrors Enter. It is enabled only when a typed length can be committed, and disabled
            // but claimed in the modes where Enter is consumed.
            if (reviseFixLengthMode)
            {
                status.Enabled = enableTempItem;
                return true;
            }
            else if (addAdditionalPointMode)
            {
                status.Enabled = false;
                return true;
            }
            else if (searchMethod != SearchMethod.Normal)
            {
                status.Enabled = false;
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// バックスペースキーが押された際に退避する
        /// </summary>
        /// <param name="ctrl">コントロールキーが押された状態か</param>
        /// <returns>動作が行われたか</returns>
        internal override bool Back(bool ctrl)
        {
            // Backspace undoes the most recent level: first the typed length, then a fixed first
            // point or line, then the search method, and last additional-point mode.
            if (reviseFixLengthMode)
            {
                BackFixLength();
                return true;
            }
            else
            {
                switch (searchMethod)
                {
                    case SearchMethod.OSnap:
                        StartSearchMethod(SearchMethod.Normal);
                        return true;
                    // In Divide or Cross, a fixed first item is cleared while the method stays
                    // active. A second Backspace returns to Normal.
                    case SearchMethod.Divide:
                        SelectedPoint a = searchMethodLastItem;
                        if (a.Layout != null)
                        {
                            a.Reset();
                        }
                        else
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        return true;
                    case SearchMethod.Cross:
                        a = searchMethodLastItem;
                        if (a.Layout != null)
                        {
                            a.Reset();
                        }
                        else
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        return true;
                    default:
                        if (addAdditionalPointMode)
                        {
                            addAdditionalPointMode = false;
                            return true;
                        }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// バックスペースキーのオペレーションの表示状態を設定する
        /// </summary>
        /// <param name="ctrl">コントロールキーが押された状態か</param>
        /// <param name="status">オペレーションの表示状態</param>
        /// <returns>動作が行われたか</returns>
        internal override bool BackStatus(bool ctrl, CommandStatus status)
        {
            // Mirrors Back, enabling the key in exactly the states where Back reports that it
            // acted.
            if (reviseFixLengthMode)
            {
                status.Enabled = true;
                return true;
            }
            switch (searchMethod)
            {
                case SearchMethod.OSnap:
                    status.Enabled = true;
                    return true;
                case SearchMethod.Divide:
                    status.Enabled = true;
                    return true;
                case SearchMethod.Cross:
                    status.Enabled = true;
                    return true;
                default:
                    if (addAdditionalPointMode)
                    {
                        status.Enabled = true;
                        return true;
                    }
                    break;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 構造家別の仮線の図形を描画する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="drawingResource">描画リソース</param>
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
            // Layout rubber shows only the search entity highlight from the base class.
            DrawSearchEntity(drawingPanel, drawingResource);
        }

        /// <summary>
        /// 構造家別の仮線のウィンドウを描画する
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="graphics">描画領域</param>
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Later calls paint over earlier ones, so the projection, span and drag marks appear
            // on top of the search markers.
            DrawSearchPoint(drawingPanel, graphics);
            DrawSearchLine(drawingPanel, graphics);
            DrawSearchMethod(drawingPanel, graphics);
            DrawProjectLine(drawingPanel, graphics);
            DrawReviseLine(drawingPanel, graphics);
            DrawDragLine(drawingPanel, graphics);
        }
    }
}
