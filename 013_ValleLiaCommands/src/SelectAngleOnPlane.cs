/*
 * Reads an angle on a plane as the pointer moves over drawing panels. The plane comes from
 * SetPlane as a base point, normal, zero-degree vector and start angle. Mouse events find a point
 * through the base class's point search (plain, object snap, divide of two picks, or crossing of
 * two lines), project it onto the plane, turn it into an angle from the start angle, fit it to the
 * range mode and optional pitch, and store it in tempItem. Each recomputation is compared with a
 * snapshot, so the command hears OnMoveAngleOnPlane or OnLeaveAngleOnPlane only when the result
 * changes, and a click passes a copy to OnSelectAngleOnPlane. Dragging from a found point adds an
 * offset that a value bar, opened on mouse up, can edit before selection.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Matrix = ValleLia.Math.Matrix;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands
{
    /// <summary>
    /// 平面上の角度読み込みクラス
    /// </summary>
    public partial class SelectAngleOnPlane : SelectSearchPointItem
    {
        #region 角度範囲モード
        /// <summary>
        /// 角度範囲モード
        /// </summary>
        public enum AngleRangeMode
        {
            /// <summary>
            /// 全ての角度
            /// </summary>
            Full,

            /// <summary>
            /// －１８０～＋１８０
            /// </summary>
            Range180,

            /// <summary>
            /// ０～３６０
            /// </summary>
            Range360,

            // The names other versions give the same ranges.
            None = Full,
            /// <summary>
            /// The Full aliases reach the final else branch of ReviseRange, which keeps the sign
            /// and follows the previous angle instead of wrapping to a fixed span.
            /// </summary>
            FullAngle = Full,
            All = Full,
            Unlimited = Full,
            Current = Full,
            /// <summary>
            /// The Range180 aliases are sent through Angle.Revise by ReviseRange, the same as
            /// Range180 itself.
            /// </summary>
            M180To180 = Range180,
            MinusPiToPi = Range180,
            SigneedOrNone = Range180,
            /// <summary>
            /// The Range360 aliases are sent through Angle.Revise360 by ReviseRange.
            /// </summary>
            C0To360 = Range360,
            Max360 = Range360
        }
        #endregion

        #region 検索方法
        /// <summary>
        /// Chooses how ChangedActiveMousePoint searches and how SetTempItem builds the point.
        /// Normal and OSnap use one search result directly. Divide combines a stored first pick
        /// with the current one. Cross searches for a line until one is stored, then searches for
        /// crossings with it.
        /// </summary>
        private enum SearchMethod
        {
            Normal,         // 通常
            OSnap,          // 物体の座標
            Divide,         // ２点から等分位置
            Cross,          // ２直線から仮想交点
        }
        #endregion

        #region ローカル変数
        /// <summary>
        /// Compared with SelectItem.GetDragBeginRange in MouseDrag, so small movements after a
        /// press do not start a drag.
        /// </summary>
        private System.Drawing.Point mouseDownPoint;    // マウスを押した時の座標
        /// <summary>
        /// Set only once the pointer leaves that range. It blocks Next and Prev and changes the
        /// cursor and tooltip, and it is cleared by MouseDown, MouseLeave and the closing of the
        /// value bar.
        /// </summary>
        private bool dragBegin;						// ドラッグ開始状態

        /// <summary>
        /// Loaded in Start and saved in End. It supplies the revise flag, the search flag and the
        /// one angle pitch that both revise and drag use.
        /// </summary>
        private SelectAngleSettings selectAngleSettings;    // 角度設定
        /// <summary>
        /// True while tempItem holds a usable angle. Select, the draw methods, UpdateToolTip and
        /// the status bar act on the item only while it is set.
        /// </summary>
        private bool enableTempItem;                        // 一時項目有効
        /// <summary>
        /// The live result. Its Angle equals reviseAngle plus dragAngle whenever a drag offset has
        /// been applied.
        /// </summary>
        private SelectedAngleOnPlane tempItem;              // 選択した項目
        /// <summary>
        /// True when the point came without a snap hit and was therefore projected along the view.
        /// DrawProjectLine draws nothing in that case.
        /// </summary>
        private bool paperProject;
        /// <summary>
        /// S is the searched point and E its projection onto the plane. The distance from basePoint
        /// to E sets the radius of both drawn arcs and of the status-bar point.
        /// </summary>
        private Line projectLine;                       // 登録距離ラインのために渡された点と基点の平面線の線
        /// <summary>
        /// The viewport the searched point belonged to, or null. It maps model coordinates to paper
        /// when drawing, and with Shift held it is the viewport to search.
        /// </summary>
        private Viewport projectViewport;
        /// <summary>
        /// Angle from startAngle to the projected point, after range fitting and the optional pitch
        /// step. A drag adds to it rather than replacing it.
        /// </summary>
        private double reviseAngle;                         // 修正角度

        /// <summary>
        /// Offset added to reviseAngle by dragging or by the value bar. SetTempItem(double) resets
        /// it to zero. A non-zero value draws the drag arc and adds the offset part to the tooltip.
        /// </summary>
        private double dragAngle;                       // ドラッグ開始角度

        /// <summary>
        /// The previous result, fed to ReviseRange so Full mode can continue past ±180 without
        /// jumping. Zero is read there as no previous angle, and SetPlane resets it to zero.
        /// </summary>
        private double lastAngle;                       // ラストの角度

        /// <summary>
        /// Snapshot taken by SetLastTempItem before each recomputation. IsChangedTempItem compares
        /// the new item against it to decide whether the command is notified.
        /// </summary>
        private bool enableLastTempItem;                    // 前回の一時項目有効
        private SelectedAngleOnPlane lastTempItem;          // 前回の一時保存した項目情報

        /// <summary>
        /// While set, a click adds the searched point to additionalPoints instead of selecting an
        /// angle. Move and leave events are not sent to the command in this state.
        /// </summary>
        private bool addAdditionalPointMode;            // 補助点追加モード
        /// <summary>
        /// Handed to the base class by GetAdditionalPoint. Select in additional-point mode and the
        /// public AddAdditionalPoint methods fill it; Start, ModeChanged and ClearAdditionalPoint
        /// empty it.
        /// </summary>
        private PointArray additionalPoints;            // 補助点位置

        private DrawingMode drawingMode;                // 作図モード
        /// <summary>
        /// Plane definition written only by SetPlane. Angles are measured about normal around
        /// basePoint, counted from vector turned by startAngle.
        /// </summary>
        private Point basePoint;                        // 基点
        private Point normal;                           // 法線
        private Point vector;                           // 角度０度ベクトル
        private double startAngle;                      // 開始角度
        /// <summary>
        /// Selects which branch of ReviseRange fits every computed angle.
        /// </summary>
        private AngleRangeMode angleRangeMode;          // 角度範囲モード

        /// <summary>
        /// Non-null while the value bar is open. MouseDown, MouseDrag, MouseUp, MouseMove and
        /// MouseLeave all return early in that state.
        /// </summary>
        private DragValueBar dragValueBar;              // ドラッグ値入力バー
        /// <summary>
        /// The bar edits only a magnitude. This flag restores a negative drag angle each time the
        /// bar's value changes.
        /// </summary>
        private bool dragValueSignChange;               // 符号が変更された

        /// <summary>
        /// Returned to Normal after each click unless the search mask is pinned.
        /// </summary>
        private SearchMethod searchMethod;              // 検索方法

        /// <summary>
        /// Read only while searchMethod is OSnap.
        /// </summary>
        private OSnapType osnapType;                    // 検索方法が物体スナップの時の検索物体
        /// <summary>
        /// Null means no entity filter. It is set by the SearchEntity operation and passed to every
        /// point search.
        /// </summary>
        private string searchEntityType;                // SearchPointからの登録タイプ

        /// <summary>
        /// A null Layout here means the first pick has not been made yet. Select fills it and Back
        /// clears it.
        /// </summary>
        private SelectedPoint searchMethodLastItem;     // 検索方法の２点等分点・２線仮想交点の１個目の選択済み
        /// <summary>
        /// Holds the current pick in Divide and Cross modes. The first click copies it into
        /// searchMethodLastItem.
        /// </summary>
        private SelectedPoint searchMethodTempItem;     // 検索方法の２点等分点・２線仮想交点の一時項目

        /// <summary>
        /// The point actually used for the angle, whatever the method. A null Layout means nothing
        /// was found, and SetTempItem then disables the item.
        /// </summary>
        private SelectedPoint searchPointTempItem;      // SearchPointからの一時項目情報
        #endregion

        /// <summary>
        /// カーソル名
        /// </summary>
        public string CursorName;

        /// <summary>
        /// ツールチップ文字列
        /// </summary>
        public string ToolTipText;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectAngleOnPlane()
        {
            // Every helper object is created once here. Later code only calls Copy, Reset, Add or
            // Clear on them, so none of these members is checked for null.
            tempItem = new SelectedAngleOnPlane();
            lastTempItem = new SelectedAngleOnPlane();
            additionalPoints = new PointArray();
            selectAngleSettings = new SelectAngleSettings();
            searchMethodLastItem = new SelectedPoint();
            searchMethodTempItem = new SelectedPoint();
            searchPointTempItem = new SelectedPoint();
        }

        #region 各種プロパティ
        /// <summary>
        /// Reads Shift from the application's modifier keys each time it is asked. ViewportToSearch
        /// reads the same key on its own.
        /// </summary>
        private bool HoldMode
        {
            get
            {
                bool bResult = Application.ModifierKeys.Shift;

                // GC.KeepAlive(this) keeps this instance reachable up to this point. The same call
                // ends most members of the class.
                GC.KeepAlive(this);
                return bResult;
            }
        }

        /// <summary>
        /// Ctrl inverts the stored revise setting for as long as it is held. For example, with
        /// Revise on, holding Ctrl yields false, and SetReviseValue then leaves the angle off the
        /// pitch.
        /// </summary>
        private bool ReviseMode
        {
            get
            {
                bool bResult;

                if (Application.ModifierKeys.Ctrl)
                {
                    bResult = !selectAngleSettings.Revise;
                }
                else
                {
                    bResult = selectAngleSettings.Revise;
                }

                GC.KeepAlive(this);
                return bResult;
            }
        }

        /// <summary>
        /// Revise and drag both read the single AnglePitch setting, so changing it through the
        /// AnglePitch operation changes both steps.
        /// </summary>
        private double ReviseAnglePitch
        {
            get
            {
                double dResult = selectAngleSettings.AnglePitch;

                GC.KeepAlive(this);
                return dResult;
            }
        }

        /// <summary>
        /// Read by DragTempItem to step the drag offset.
        /// </summary>
        private double DragAnglePitch
        {
            get
            {
                double dResult = selectAngleSettings.AnglePitch;

                GC.KeepAlive(this);
                return dResult;
            }
        }

        /// <summary>
        /// スナップ状態
        /// </summary>
        protected override bool SnapMode
        {
            // Reports the Search setting to the base class. The Search operation toggles that
            // setting.
            get
            {
                bool bResult = selectAngleSettings.Search;

                GC.KeepAlive(this);
                return bResult;
            }
        }

        /// <summary>
        /// 問合せ対象ビューポート
        /// </summary>
        protected override Viewport ViewportToSearch
        {
            get
            {
                // With Shift held, the search is limited to the viewport of the last projected
                // point; without Shift this returns null.
                bool bHold = Application.ModifierKeys.Shift;

                GC.KeepAlive(this);

                if (bHold)
                {
                    return projectViewport;
                }
                return null;
            }
        }

        /// <summary>
        /// 交線表示の有無
        /// </summary>
        protected override bool EnabledRubberCross
        {
            // Always false, so the base class gets no crossing guide line. GetRubberCrossLine
            // returns an empty line to match.
            get
            {
                bool bResult = false;

                GC.KeepAlive(this);
                return bResult;
            }
        }

        /// <summary>
        /// グリッド表示の有無
        /// </summary>
        protected override bool EnabledGrid
        {
            get
            {
                // Always true, so the grid stays shown while an angle is read.
                bool bResult = true;

                GC.KeepAlive(this);
                return bResult;
            }
        }

        /// <summary>
        /// 座標系を求める作図モード
        /// </summary>
        public DrawingMode DrawingMode
        {
            get
            {
                return drawingMode;
            }
        }

        /// <summary>
        /// 基点
        /// </summary>
        public Point BasePoint
        {
            get
            {
                return basePoint;
            }
        }

        /// <summary>
        /// 法線
        /// </summary>
        public Point Normal
        {
            get
            {
                return normal;
            }
        }

        /// <summary>
        /// 角度０度ベクトル
        /// </summary>
        public Point Vector
        {
            get
            {
                return vector;
            }
        }

        /// <summary>
        /// 開始角度
        /// </summary>
        public double StartAngle
        {
            get
            {
                return startAngle;
            }
        }

        /// <summary>
        /// 角度範囲モード
        /// </summary>
        public AngleRangeMode RangeMode
        {
            get
            {
                return angleRangeMode;
            }
        }

        /// <summary>
        /// 角度設定パネル
        /// </summary>
        public ISelectAnglePanel Panel
        {
            // Hands out the same settings object this class reads, so panel changes take effect on
            // the next computation.
            get
            {
                return selectAngleSettings;
            }
        }
        #endregion

        #region 各種メソッド
        /// <summary>
        /// 補助線を求める処理
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <returns>補助線。距離点を表示しない場合は線の始点と終点が同じ。</returns>
        protected override Line GetRubberCrossLine(Viewport viewport)
        {
            // An empty line, whose start and end are equal, means no guide line is drawn.
            Line lineResult = Line.Empty;

            GC.KeepAlive(this);
            return lineResult;
        }

        /// <summary>
        /// 補助点を求める処理
        /// </summary>
        /// <returns>ＮＵＬＬは無しと判断する。最低１点以上</returns>
        protected override PointArray GetAdditionalPoint()
        {
            // Returns the list that Select and AddAdditionalPoint fill, and that Start and
            // ModeChanged empty.
            return additionalPoints;
        }

        /// <summary>
        /// Records how the searched point reaches the plane. projectLine.S is the point and
        /// projectLine.E its projection through basePoint; the viewport and the paper flag are kept
        /// for drawing.
        /// </summary>
        private void SetProjectLine(Point point, Viewport viewport, bool paper)
        {
            paperProject = paper;
            projectViewport = viewport;
            if (paper)
            {
                // This local shadows the field. Inside this branch, normal is the view direction
                // and the plane normal is reached as this.normal.
                Point normal;

                normal = Point.Empty;
                // The view direction is the viewport's normal, or the Z axis when the point was
                // found outside any viewport.
                if (viewport != null)
                {
                    normal = viewport.Normal;
                }
                else
                {
                    normal = Point.ZVector;
                }

                // When IsVertical holds between the view direction and the plane normal, the point
                // is projected along the plane normal. Otherwise it is moved along the view
                // direction until it meets the plane, so the plane point stays on the cursor's
                // line of sight.
                if (normal.IsVertical(this.normal))
                {
                    projectLine.S = point;
                    Point ptResult = Plane.Project(basePoint, this.normal, point);
                    projectLine.E = ptResult;
                }
                else
                {
                    projectLine.S = point;
                    Point ptResult = Plane.Project(basePoint, this.normal, point, normal);
                    projectLine.E = ptResult;
                }
            }
            else
            {
                // Snap hits are projected along the plane normal. Here normal is the field again,
                // because the local exists only in the branch above.
                projectLine.S = point;
                Point ptResult = Plane.Project(basePoint, normal, point);
                projectLine.E = ptResult;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Turns a plane point into reviseAngle. The offset from basePoint gives X through
        /// Point.Valvavan with vector and Y through Point.Valvavan with normal × vector. AngleXY of
        /// (X, Y) minus startAngle is wrapped by Angle.Revise, then fitted by ReviseRange against
        /// lastAngle. Last, Calc.Revise applies the pitch when revise is requested and ReviseMode
        /// holds.
        /// </summary>
        private void SetReviseValue(Point point, bool revise, double lastAngle)
        {
            double dAngle, dValue;
            Point matWorld;
            Point ptVector, ptY, pt2;

            matWorld = Point.Empty;
            pt2 = point - basePoint;
            matWorld.X = Point.Valvavan(vector, pt2);
            ptY = point - basePoint;
            // normal × vector is the in-plane axis perpendicular to the zero-degree vector, so X
            // and Y are the point's coordinates in the plane's own axes.
            ptVector = Point.Cross(normal, vector);
            matWorld.Y = Point.Valvavan(ptVector, ptY);
            matWorld.Z = 0;
            dValue = startAngle;
            // Angle.Revise is the call ReviseRange uses for Range180, so the raw difference is
            // first brought into that span before the mode is applied.
            dAngle = Angle.Revise(matWorld.AngleXY() - dValue);
            reviseAngle = dAngle;

            // lastAngle is passed on so Full mode can keep following the previous direction across
            // ±180.
            reviseAngle = ReviseRange(dAngle, angleRangeMode, lastAngle);

            // SetTempItem passes revise as true. Ctrl can still flip the stored setting through
            // ReviseMode.
            if (ReviseMode && revise)
            {
                dValue = reviseAngle;
                reviseAngle = Calc.Revise(dValue, ReviseAnglePitch);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fits an angle to the mode: Range360 uses Angle.Revise360, Range180 uses Angle.Revise,
        /// and Full keeps values between about −360 and 360, taking the branch nearest the previous
        /// angle. Example in Full with lastAngle −170 and a raw 185: Revise360 keeps 185, which
        /// falls in the 180–270 band; since lastAngle is negative, the result is −175 rather than
        /// 185.
        /// </summary>
        private double ReviseRange(double angle, AngleRangeMode mode, double lastAngle)
        {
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
                // A non-zero lastAngle means there is a previous result to follow; zero counts as
                // a fresh start.
                if (lastAngle != 0)
                {
                    // Taking Revise360 as the 0 to 360 wrap that Range360 documents, the bands
                    // below decide whether to subtract 360. For example, 350 after lastAngle 10
                    // becomes −10, while 350 after lastAngle 120 stays 350.
                    angle = Angle.Revise360(angle);
                    if (angle > 270)
                    {
                        if (lastAngle < 90)
                        {
                            angle -= 360;
                        }
                    }
                    else if (angle > 180)
                    {
                        if (lastAngle < 0)
                        {
                            angle -= 360;
                        }
                    }
                    else if (angle > 90)
                    {
                        if (lastAngle < 0)
                        {
                            angle -= 360;
                        }
                    }
                    else
                    {
                        // In the 0–90 band, only a previous angle below −90 pulls the result down.
                        // For example, 60 after −120 becomes −300.
                        if (lastAngle < -90)
                        {
                            angle -= 360;
                        }
                    }
                }
                else
                {
                    // Without a previous angle, the sign of the input is kept. For example, 30
                    // stays 30, and −30 is wrapped to 330 and brought back to −30.
                    if (angle >= 0)
                    {
                        angle = Angle.Revise360(angle);
                    }
                    else
                    {
                        angle = Angle.Revise360(angle) - 360;
                    }
                }
            }

            GC.KeepAlive(this);
            return angle;
        }

        /// <summary>
        /// Must run before tempItem is recomputed in the same pass, because IsChangedTempItem
        /// compares against this copy.
        /// </summary>
        private void SetLastTempItem()
        {
            enableLastTempItem = enableTempItem;
            lastTempItem.Copy(tempItem);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reports a change when the enabled flag flipped, or when both are enabled and IsEqual
        /// finds the items differ. Additional-point mode always reports no change, so no move or
        /// leave events reach the command then.
        /// </summary>
        private bool IsChangedTempItem()
        {
            if (addAdditionalPointMode)
            {
                return false;
            }

            bool bEnable = enableTempItem;

            if (enableLastTempItem != bEnable)
            {
                return true;
            }

            if (!bEnable)
            {
                return false;
            }

            bool bResult = !lastTempItem.IsEqual(tempItem);
            GC.KeepAlive(this);
            return bResult;
        }

        private bool IsEnabledTempItem()
        {
            return enableTempItem;
        }

        /// <summary>
        /// Takes the point for the angle by the search method (the snap or mouse point, the divide
        /// point of two picks, or the crossing once the first line is picked), projects it onto
        /// the plane (a snap point along the plane normal, a free point along the view) and sets
        /// the straightened angle; with no point there is no temporary item.
        /// </summary>
        private void SetTempItem()
        {
            switch (searchMethod)
            {
                // Divide: the current pick goes to searchMethodTempItem. Once a first pick exists,
                // the divide point of the two picks becomes the point used for the angle.
                case SearchMethod.Divide:
                    GetSelectedPoint(searchMethodTempItem, basePoint);
                    if (searchMethodLastItem.Layout != null)
                    {
                        GetSelectedDividePoint(searchPointTempItem, searchMethodLastItem, searchMethodTempItem);
                    }
                    else
                    {
                        searchPointTempItem.Reset();
                    }
                    break;
                // Cross: once the first line is stored, the search yields the crossing, which is
                // copied as the point. Before that there is no point and so no angle.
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
                // Normal and OSnap use the search result directly.
                default:
                    GetSelectedPoint(searchPointTempItem, basePoint);
                    break;
            }
            // Nothing was found, so the item is disabled and the projection is cleared. The draw
            // methods and status bar then stop using the old point.
            if (searchPointTempItem.Layout == null)
            {
                enableTempItem = false;
                projectLine = Line.Empty;
                projectViewport = null;
                return;
            }
            // A null SearchSearchPoint means there was no snap hit, so the point is projected
            // along the view.
            SetProjectLine(searchPointTempItem.Point, searchPointTempItem.Viewport, SearchSearchPoint == null);
            // SetTempItem(double) clears projectLine and projectViewport, so they are saved here
            // and restored afterwards. The arc radius and the paper mapping in the draw methods
            // depend on them.
            Line line = projectLine;
            Viewport viewport = projectViewport;
            SetReviseValue(line.E, true, lastAngle);
            SetTempItem(reviseAngle);
            projectLine = line;
            projectViewport = viewport;
            // Remembering the result lets the next ReviseRange in Full mode continue from it.
            lastAngle = tempItem.Angle;
        }

        /// <summary>
        /// Starts a fresh item at the given angle. It fits the angle again with no previous angle,
        /// clears dragAngle and the projection, and enables the item. Callers that need the
        /// projection must restore it afterwards, as SetTempItem() does.
        /// </summary>
        private void SetTempItem(double angle)
        {
            // Passing 0 as lastAngle makes Full mode keep the sign, so an input of −10 stays −10.
            reviseAngle = ReviseRange(angle, angleRangeMode, 0);

            tempItem.BasePoint = this.basePoint;
            tempItem.Normal = this.normal;
            tempItem.Angle = reviseAngle;
            tempItem.InputKey = true;

            this.dragAngle = 0;

            this.projectLine = Line.Empty;
            this.projectViewport = null;

            this.enableTempItem = true;
        }

        /// <summary>
        /// Applies a value from the drag value bar directly as the offset, with no pitch step or
        /// range fitting. The item angle becomes reviseAngle plus the typed value.
        /// </summary>
        private void DragTempItem(double angle)
        {
            dragAngle = angle;

            tempItem.BasePoint = this.basePoint;
            tempItem.Normal = this.normal;
            tempItem.Angle = reviseAngle + dragAngle;
            tempItem.InputKey = true;
            lastAngle = tempItem.Angle;
        }

        /// <summary>
        /// Measures a drag from the current pointer. The paper point is mapped into the model
        /// through the saved viewport and moved along the view direction onto the plane. Its plane
        /// angle beyond startAngle + reviseAngle becomes the offset, after the pitch step and range
        /// fitting. reviseAngle is not recomputed, so the angle found at the press stays the base.
        /// </summary>
        private void DragTempItem()
        {
            Point pt = ActivePaperPoint, normal;

            normal = Point.Empty;

            Viewport viewport = this.projectViewport;
            if (viewport != null)
            {
                pt = viewport.PointToModel(pt);
                normal = projectViewport.Normal;
            }
            else
            {
                normal = Point.ZVector;
            }

            // When IsVertical holds, the view direction cannot reach the plane, so the offset is
            // zero and the item keeps reviseAngle.
            if (normal.IsVertical(this.normal))
            {
                dragAngle = 0;
            }
            else
            {
                pt = Plane.Project(basePoint, this.normal, pt, normal);

                double dValue;
                double dPitch;
                Point pt2, ptY, ptVector;
                Point matWorld;

                matWorld = Point.Empty;

                pt2 = pt - basePoint;

                matWorld.X = Point.Valvavan(vector, pt2);

                ptY = pt - basePoint;

                ptVector = Point.Cross(this.normal, this.vector);

                matWorld.Y = Point.Valvavan(ptVector, ptY);
                matWorld.Z = 0;

                double dValue2 = this.startAngle + reviseAngle;

                // Example: startAngle 0, reviseAngle 30 and the pointer at 75 degrees on the plane
                // give a raw offset of 45 before the pitch step.
                dragAngle = matWorld.AngleXY() - dValue2;
                dValue = dragAngle;
                // Only the offset, not the absolute angle, goes through Calc.Revise with the
                // pitch, so the step is counted from reviseAngle.
                dPitch = Calc.Revise(dValue, DragAnglePitch);

                dValue = this.reviseAngle + dPitch;
                dragAngle = dValue;

                // The full angle is fitted against lastAngle and reviseAngle is then taken back
                // out. This keeps reviseAngle + dragAngle equal to the fitted angle.
                double dAngle = ReviseRange(dValue, this.angleRangeMode, lastAngle);

                dragAngle = dAngle - this.reviseAngle;
            }

            // The item is written even when the offset was forced to zero, so a drag on an edge-on
            // view falls back to the base angle.
            tempItem.BasePoint = this.basePoint;
            tempItem.Normal = this.normal;
            tempItem.Angle = this.reviseAngle + dragAngle;
            tempItem.InputKey = true;
            lastAngle = tempItem.Angle;
        }

        /// <summary>
        /// 選択コマンドに選択を知らせる処理
        /// </summary>
        private void Select()
        {
            if (enableTempItem)
            {
                // In additional-point mode, a click stores the searched point, if one exists, and
                // leaves the mode without sending any angle to the command.
                if (addAdditionalPointMode)
                {
                    if (searchPointTempItem.Layout != null)
                    {
                        Point point = searchPointTempItem.Point;

                        additionalPoints.Add(point);
                        GC.KeepAlive(this);
                    }
                    addAdditionalPointMode = false;
                    // Unless the search mask is pinned, every completed click returns the search
                    // to Normal and drops the entity filter.
                    if (!Application.SelectPointSettings.SearchPointMaskPinned)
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
                }
                else
                {
                    // The command receives a new object filled from tempItem by Copy, rather than
                    // tempItem itself.
                    SelectedAngleOnPlane selectAngle = new SelectedAngleOnPlane();

                    selectAngle.Copy(tempItem);
                    if (!Application.SelectPointSettings.SearchPointMaskPinned)
                    {
                        StartSearchMethod(SearchMethod.Normal);
                        searchEntityType = null;
                    }
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }
                    Command.OnSelectAngleOnPlane(selectAngle);
                    // Clearing both flags makes the next pointer move count as a change, so the
                    // command is notified again.
                    enableTempItem = false;
                    enableLastTempItem = false;
                }
            }
            else
            {
                // Without an item in Divide or Cross mode, a click stores the current pick as the
                // first of the two and clears the current one. The next move then searches against
                // it.
                if (searchMethod == SearchMethod.Divide ||
                    searchMethod == SearchMethod.Cross)
                {
                    SelectedPoint selectPoint = searchMethodTempItem;

                    if (selectPoint.Layout != null)
                    {
                        searchMethodLastItem.Copy(selectPoint);
                        searchMethodTempItem.Reset();
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs the search chosen by searchMethod for the new pointer position and rebuilds
        /// tempItem. It notifies the command only on a change, then refreshes the status bar,
        /// tooltip and rubber drawing. MouseMove and MouseLeave use it.
        /// </summary>
        private void ChangedActiveMousePoint()
        {
            SelectedPoint point;

            SetLastTempItem();

            switch (this.searchMethod)
            {
                case SearchMethod.OSnap:
                    SetSearchPoint(osnapType, null, searchEntityType);
                    break;
                // Cross searches for a line until the first line is stored, then for crossings
                // with that line.
                case SearchMethod.Cross:
                    point = searchMethodLastItem;
                    if (point.Layout != null)
                    {
                        SetSearchCross(point);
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
                    SelectedAngleOnPlane selectAngle = tempItem;

                    this.Command.OnMoveAngleOnPlane(selectAngle);
                }
                else
                {
                    Command.OnLeaveAngleOnPlane();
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
        /// Follows the same notify and refresh sequence as ChangedActiveMousePoint, but recomputes
        /// only the drag offset. The searched point and reviseAngle stay as they were at the press.
        /// </summary>
        private void DragActiveMousePoint()
        {
            SetLastTempItem();
            DragTempItem();
            if (IsChangedTempItem())
            {
                if (enableTempItem)
                {
                    SelectedAngleOnPlane selectAngle = tempItem;

                    Command.OnMoveAngleOnPlane(selectAngle);
                }
                else
                {
                    Command.OnLeaveAngleOnPlane();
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
        /// Handles an edited value from the drag value bar, with the sign already restored by the
        /// caller.
        /// </summary>
        private void ChangedDragValue(double value)
        {
            SetLastTempItem();
            DragTempItem(value);
            if (IsChangedTempItem())
            {
                if (enableTempItem)
                {
                    SelectedAngleOnPlane selectAngle = tempItem;

                    Command.OnMoveAngleOnPlane(selectAngle);
                }
                else
                {
                    Command.OnLeaveAngleOnPlane();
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
        /// Steps to the next candidate of the current search and rebuilds the item. It is ignored
        /// without a search hit or during a drag, where the base angle must stay fixed.
        /// </summary>
        private void NextOperation()
        {
            if (SearchSearchPoint != null && !dragBegin)
            {
                SetLastTempItem();

                NextSearchPoint();

                SetTempItem();
                if (IsChangedTempItem())
                {
                    if (enableTempItem)
                    {
                        SelectedAngleOnPlane selectAngle = tempItem;

                        Command.OnMoveAngleOnPlane(selectAngle);
                    }
                    else
                    {
                        Command.OnLeaveAngleOnPlane();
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

        /// <summary>
        /// Mirror of NextOperation that steps to the previous candidate.
        /// </summary>
        private void PrevOperation()
        {
            if (SearchSearchPoint != null && !dragBegin)
            {
                SetLastTempItem();

                PrevSearchPoint();

                SetTempItem();
                if (IsChangedTempItem())
                {
                    if (enableTempItem)
                    {
                        SelectedAngleOnPlane selectAngle = tempItem;

                        Command.OnMoveAngleOnPlane(selectAngle);
                    }
                    else
                    {
                        Command.OnLeaveAngleOnPlane();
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

        /// <summary>
        /// ステータスバーの座標名を更新する処理
        /// </summary>
        private void UpdateStatusBarPoint()
        {
            // Shows the point at the chosen angle: vector rotated about normal by tempItem.Angle,
            // scaled by the distance from basePoint to the projected point, and moved to
            // basePoint. Without an item, the status text is cleared.
            if (enableTempItem)
            {
                Matrix matrix;
                Point matR;
                Viewport viewport;

                matrix = Matrix.RotationV(normal, tempItem.Angle);

                matR = vector * matrix;

                matR *= basePoint.Distance(projectLine.E);
                matR += basePoint;
                viewport = projectViewport;
                // The point is reported with the drawing mode from SetPlane and the viewport of
                // the projection.
                SetStatusBarPointText(GetSelectDrawingMode(), viewport, matR);
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// ツールチップを更新する処理
        /// </summary>
        private void UpdateToolTip()
        {
            // Does nothing while the value bar is open. With an item, the text is the angle to two
            // decimals (30 gives "30 °", 12.5 gives "12.5 °"), the search point name in brackets,
            // any drag offset, then the additional-point label or ToolTipText, and the next-search
            // hint unless dragging. In Divide mode without an item, only the point name and the
            // hint appear.
            if (ActiveDrawingPanel != null && dragValueBar == null)
            {
                string strResult, strPoint;
                string strDelim;

                strResult = string.Empty;
                if (enableTempItem)
                {
                    if (!addAdditionalPointMode)
                    {
                        if (!string.IsNullOrEmpty(strResult))
                        {
                            strResult += "\n";
                        }
                        strResult += string.Format("{0:0.##} °", reviseAngle);
                    }

                    // In additional-point mode the angle is left out, and the point name goes on
                    // its own line.
                    strPoint = this.GetSearchPointName();

                    if (!string.IsNullOrEmpty(strPoint))
                    {
                        if (!addAdditionalPointMode)
                        {
                            strDelim = "〕";
                            strResult += " 〔" + strPoint + strDelim;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(strResult))
                            {
                                strResult += "\n";
                            }
                            strResult += strPoint;
                        }
                    }

                    // A non-zero offset is appended; for example, dragAngle 15 adds " +( 15 °)".
                    double dDrag = dragAngle;
                    
                    if (dDrag != 0)
                    {
                        strResult += string.Format(" +( {0:0.##} °)", dDrag);
                    }

                    if (addAdditionalPointMode)
                    {
                        if (!string.IsNullOrEmpty(strResult))
                        {
                            strResult += "\n";
                        }

                        strResult += "補助点の追加";
                    }
                    else if (!string.IsNullOrEmpty(ToolTipText))
                    {
                        if (!string.IsNullOrEmpty(strResult))
                        {
                            strResult += "\n";
                        }
                        strResult += this.ToolTipText;
                    }
                    if (!dragBegin)
                    {
                        string strMessage;

                        strMessage = this.GetNextSearchMessage();
                        if (!string.IsNullOrEmpty(strMessage))
                        {
                            strResult += "\n";
                            strResult += strMessage;
                        }
                    }
                }
                else if (searchMethod == SearchMethod.Divide)
                {
                    strPoint = this.GetSearchPointName();
                    if (!string.IsNullOrEmpty(strPoint))
                    {
                        strResult = strPoint;

                        string strMessage;

                        strMessage = this.GetNextSearchMessage();
                        if (!string.IsNullOrEmpty(strMessage))
                        {
                            strResult = strPoint + "\n";
                            strResult += strMessage;
                        }
                    }
                }
                // An empty text hides the tooltip instead of showing a blank one.
                if (!string.IsNullOrEmpty(strResult))
                {
                    ActiveDrawingPanel.ShowToolTip(strResult);
                }
                else
                {
                    ActiveDrawingPanel.HideToolTip();
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 補正線を描画する処理
        /// </summary>
        /// <param name="drawingPanel">描画する作図パネル</param>
        /// <param name="graphics">描画するグラフィックス</param>
        private void DrawReviseLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Draws the measured angle as an arc from startAngle sweeping reviseAngle around
            // basePoint, with its radius taken from the projected point. It adds a reference line
            // along the start direction, a tick across the arc end and an arrowhead showing the
            // sweep direction. Nothing is drawn on other panels or in additional-point mode.
            if (ActiveDrawingPanel == drawingPanel && enableTempItem && !addAdditionalPointMode)
            {
                Pen pen;
                float fValue;
                double dValue;
                Point ptWork;
                GraphicsPath path;
                Matrix matTemp;
                Arc currentArc;
                Matrix matOriginArc;
                Point ptY;
                Viewport viewport;
                System.Drawing.Point point;

                currentArc = new Arc();
                currentArc.Center = basePoint;
                currentArc.Normal = normal;
                currentArc.Vector = vector;
                currentArc.StartAngle = startAngle;
                currentArc.SweepAngle = reviseAngle;

                currentArc.Radius = basePoint.Distance(projectLine.E);

                viewport = projectViewport;
                // For a point found through a viewport, the arc is mapped into paper space, and
                // the radius is multiplied by the viewport scale.
                if (viewport != null)
                {
                    currentArc.Center = viewport.PointToPaper(currentArc.Center);
                    currentArc.Normal = viewport.VectorToPaper(currentArc.Normal);
                    currentArc.Vector = viewport.VectorToPaper(currentArc.Vector);
                    currentArc.Radius = viewport.Scale * currentArc.Radius;
                }

                double dScale = drawingPanel.Scale;
                ptY = Point.Cross(currentArc.Normal, currentArc.Vector);
                matOriginArc = Matrix.RotationV(currentArc.Normal, reviseAngle + startAngle);
                Line line2 = new Line();
                Line line1 = new Line();
                Line line0 = new Line();
                Line lineCenter = new Line();
                lineCenter.S = Point.Empty;
                // Lengths divided by the panel scale keep the marks a fixed size on screen once
                // the panel scale is applied. The tick reaches 10 units either side of the arc,
                // and the arrowhead 5 units in and out.
                dValue = 10.0 / dScale;
                ptWork = currentArc.Vector * (currentArc.Radius + dValue);
                lineCenter.E = ptWork;

                ptWork = currentArc.Vector * (currentArc.Radius - dValue);
                line2.S = ptWork;

                ptWork = currentArc.Vector * (currentArc.Radius + dValue);
                line2.E = ptWork;

                ptWork = currentArc.Vector * currentArc.Radius;
                line1.S = ptWork;

                dValue = 5.0 / dScale;
                ptWork = currentArc.Vector * (currentArc.Radius + dValue);
                line1.E = ptWork;

                ptWork = currentArc.Vector * currentArc.Radius;
                line0.S = ptWork;

                ptWork = currentArc.Vector * (currentArc.Radius - dValue);
                line0.E = ptWork;

                dValue = 10.0 / dScale;
                // The arrowhead ends are pulled back along the plane's perpendicular axis for a
                // positive angle and forward for a negative one, so the head points the way the
                // arc was swept.
                if (reviseAngle > 0)
                {
                    ptWork = ptY * dValue;
                    line1.E -= ptWork;
                    ptWork = ptY * dValue;
                    line0.E -= ptWork;
                }
                else
                {
                    ptWork = ptY * dValue;
                    line1.E += ptWork;
                    ptWork = ptY * dValue;
                    line0.E += ptWork;
                }
                // The reference line is turned to startAngle only, while the tick and arrowhead
                // are turned to the arc end at startAngle + reviseAngle. All of them are then
                // moved to the centre.
                matTemp = Matrix.RotationV(currentArc.Normal, startAngle);
                lineCenter.Transform(matTemp);
                line2.Transform(matOriginArc);
                line1.Transform(matOriginArc);
                line0.Transform(matOriginArc);
                lineCenter.Move(currentArc.Center);
                line2.Move(currentArc.Center);
                line1.Move(currentArc.Center);
                line0.Move(currentArc.Center);

                pen = new Pen(Application.SystemColors.Rubber);
                // A near-zero radius skips the arc, because the circle would collapse to a point.
                if (!Calc.IsNearZero(currentArc.Radius))
                {
                    System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                    double dAngle;

                    // The GDI+ matrix maps a circle of the arc radius onto the arc's on-screen
                    // ellipse. It applies the panel offset and scale and the centre with Y
                    // negated. Then come a rotation, shear and scale built from the arc's X and Y
                    // vectors, both turned so the X vector lies along the screen X axis.
                    dAngle = currentArc.Vector.AngleXY();

                    Point pt1, pt2;

                    pt1 = currentArc.Vector;
                    pt2 = currentArc.YVector;

                    dValue = -dAngle;

                    pt1.RotateZ(dValue);
                    pt2.RotateZ(dValue);

                    System.Drawing.PointF pointOffset = drawingPanel.Offset;

                    System.Drawing.PointF ptF = drawingPanel.Offset;
                    matrix.Translate(ptF.X, pointOffset.Y);
                    matrix.Scale(drawingPanel.Scale, drawingPanel.Scale);
                    matrix.Translate((float)currentArc.Center.X, (float)(-currentArc.Center.Y));
                    matrix.Rotate((float)dValue);
                    matrix.Shear((float)(-(pt2.X / pt2.Y)), 0f);
                    matrix.Scale((float)pt1.X, (float)pt2.Y);

                    path = new GraphicsPath();
                    dValue = currentArc.Radius;
                    fValue = (float)(dValue * 2);

                    // Start and sweep are negated to match the Y axis flipped by the centre
                    // translation above.
                    path.AddArc((float)(-dValue), (float)(-dValue), fValue, fValue, (float)(-currentArc.StartAngle), (float)(-currentArc.SweepAngle));
                    path.Transform(matrix);
                    graphics.DrawPath(pen, path);
                }

                point = drawingPanel.PointToWindow((PointF)lineCenter.E);
                graphics.DrawLine(pen, drawingPanel.PointToWindow((PointF)lineCenter.S), point);
                // The reference line is always drawn; the tick and arrowhead are drawn only for a
                // non-zero angle.
                if (this.tempItem.Angle != 0)
                {
                    System.Drawing.Point pointEnd2 = drawingPanel.PointToWindow((PointF)line2.E);
                    graphics.DrawLine(pen, drawingPanel.PointToWindow((PointF)line2.S), pointEnd2);

                    System.Drawing.Point pointEnd1 = drawingPanel.PointToWindow((PointF)line1.E);
                    graphics.DrawLine(pen, drawingPanel.PointToWindow((PointF)line1.S), pointEnd1);

                    System.Drawing.Point pointEnd0 = drawingPanel.PointToWindow((PointF)line0.E);
                    graphics.DrawLine(pen, drawingPanel.PointToWindow((PointF)line0.S), pointEnd0);
                }
                if (pen != null)
                {
                    pen.Dispose();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 投影線を描画する処理
        /// </summary>
        /// <param name="drawingPanel">描画する作図パネル</param>
        /// <param name="graphics">描画するグラフィックス</param>
        private void DrawProjectLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Draws a dotted line from the searched point to its projection on the plane. It does
            // so only for snap hits, not paper projection, and only when the two points differ.
            if (ActiveDrawingPanel == drawingPanel &&
                enableTempItem && !addAdditionalPointMode &&
                !paperProject)
            {
                if (projectLine.S == projectLine.E)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Pen pen;
                Viewport viewport;
                Point pt1, pt2;

                pt1 = projectLine.S;
                pt2 = projectLine.E;

                viewport = projectViewport;
                if (viewport != null)
                {
                    // Both ends are mapped through the same viewport, so the line matches the arcs
                    // drawn for that viewport.
                    pt1 = viewport.PointToPaper(pt1);
                    pt2 = projectViewport.PointToPaper(pt2);
                }

                PointF ptF = pt1;
                System.Drawing.Point point1 = drawingPanel.PointToWindow(ptF);

                ptF = pt2;
                System.Drawing.Point point2 = drawingPanel.PointToWindow(ptF);

                pen = new Pen(Application.SystemColors.AxisNone);
                pen.DashStyle = DashStyle.Dot;
                graphics.DrawLine(pen, point1, point2);

                if (pen != null)
                {
                    pen.Dispose();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ドラッグの線を描画する処理
        /// </summary>
        /// <param name="drawingPanel">描画する作図パネル</param>
        /// <param name="graphics">描画するグラフィックス</param>
        private void DrawDragLine(DrawingPanel drawingPanel, Graphics graphics)
        {

            // Draws the drag offset as a thicker arc from startAngle + reviseAngle sweeping
            // dragAngle. The arc is a polyline through the points from Arc.Divide, with an
            // arrowhead at its end. Nothing is drawn while dragAngle is zero.
            if (ActiveDrawingPanel == drawingPanel && enableTempItem)
            {
                if (dragAngle != 0)
                {
                    Pen pen;
                    double dValue;
                    PointArray points;
                    int nPoint;
                    Point ptWork;
                    System.Drawing.Point point, point2;
                    double dScale;
                    Matrix matTemp;
                    Arc currentArc;
                    Viewport viewport;

                    currentArc = new Arc();
                    currentArc.Center = basePoint;
                    currentArc.Normal = normal;
                    currentArc.Vector = vector;
                    currentArc.StartAngle = reviseAngle + startAngle;
                    currentArc.SweepAngle = dragAngle;

                    currentArc.Radius = basePoint.Distance(projectLine.E);

                    viewport = projectViewport;
                    if (viewport != null)
                    {
                        currentArc.Center = viewport.PointToPaper(currentArc.Center);
                        currentArc.Normal = viewport.VectorToPaper(currentArc.Normal);
                        currentArc.Vector = viewport.VectorToPaper(currentArc.Vector);
                        currentArc.Radius = viewport.Scale * currentArc.Radius;
                    }

                    points = currentArc.Divide();
                    // With no division points there is nothing to draw.
                    if (points.Count <= 0)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    dScale = drawingPanel.Scale;
                    Point ptY = Point.Cross(currentArc.Normal, currentArc.Vector);
                    // The arrowhead is turned to the end of the drag arc at startAngle +
                    // reviseAngle + dragAngle.
                    matTemp = Matrix.RotationV(currentArc.Normal, reviseAngle + startAngle + dragAngle);
                    Line lineH1, lineH2;

                    lineH1 = new Line();
                    lineH2 = new Line();
                    ptWork = currentArc.Vector * currentArc.Radius;
                    lineH1.S = ptWork;

                    dValue = 5.0 / dScale;
                    ptWork = currentArc.Vector * (currentArc.Radius + dValue);
                    lineH1.E = ptWork;

                    ptWork = currentArc.Vector * currentArc.Radius;
                    lineH2.S = ptWork;

                    ptWork = currentArc.Vector * (currentArc.Radius - dValue);
                    lineH2.E = ptWork;

                    // The arrowhead direction follows the sign of dragAngle, as in DrawReviseLine.
                    if (dragAngle > 0)
                    {
                        dValue = 10.0 / dScale;
                        ptWork = ptY * dValue;
                        lineH1.E -= ptWork;
                        ptWork = ptY * dValue;
                        lineH2.E -= ptWork;
                    }
                    else
                    {
                        dValue = 10.0 / dScale;
                        ptWork = ptY * dValue;
                        lineH1.E += ptWork;
                        ptWork = ptY * dValue;
                        lineH2.E += ptWork;
                    }

                    lineH1.Transform(matTemp);
                    lineH2.Transform(matTemp);
                    lineH1.Move(currentArc.Center);
                    lineH2.Move(currentArc.Center);

                    pen = new Pen(Application.SystemColors.Rubber, 2f);
                    point2 = new System.Drawing.Point();
                    ptWork = points[0];
                    PointF ptF = ptWork;
                    point = drawingPanel.PointToWindow(ptF);
                    // Consecutive division points are joined, so n points draw n − 1 segments.
                    nPoint = 1;
                    if (nPoint < points.Count)
                    {
                        do
                        {
                            point2 = point;
                            ptWork = points[nPoint];
                            ptF = ptWork;
                            point = drawingPanel.PointToWindow(ptF);

                            graphics.DrawLine(pen, point2, point);
                            nPoint = (nPoint + 1);
                        } while (nPoint < points.Count);
                    }

                    ptF = lineH1.E;
                    System.Drawing.Point point3 = drawingPanel.PointToWindow(ptF);

                    ptF = lineH1.S;
                    System.Drawing.Point point4 = drawingPanel.PointToWindow(ptF);
                    graphics.DrawLine(pen, point4, point3);

                    ptF = lineH2.E;
                    System.Drawing.Point point5 = drawingPanel.PointToWindow(ptF);

                    ptF = lineH2.S;
                    System.Drawing.Point point6 = drawingPanel.PointToWindow(ptF);

                    graphics.DrawLine(pen, point6, point5);

                    if (pen != null)
                    {
                        pen.Dispose();
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 検索方法を表示する処理
        /// </summary>
        /// <param name="drawingPanel">描画する作図パネル</param>
        /// <param name="graphics">描画するグラフィックス</param>
        private void DrawSearchMethod(DrawingPanel drawingPanel, Graphics graphics)
        {
            // In Divide mode with both picks present, draws the line between them and an 8 by 8
            // square with a 2-wide pen, centred on the divide point.
            if (ActiveDrawingPanel == drawingPanel && enableTempItem)
            {
                if (searchMethod == SearchMethod.Divide)
                {
                    SelectedPoint lastPoint = searchMethodLastItem;

                    if (lastPoint.Layout != null)
                    {
                        SelectedPoint tempPoint = searchMethodTempItem;

                        if (tempPoint.Layout != null)
                        {
                            Point pt1, pt2, pt3;
                            Viewport viewport;
                            Pen pen;

                            pt1 = lastPoint.Point;
                            pt2 = tempPoint.Point;
                            pt3 = searchPointTempItem.SearchPoint;

                            // The viewport of the current pick maps all three points to paper.
                            viewport = tempPoint.Viewport;
                            if (viewport != null)
                            {
                                pt1 = viewport.PointToPaper(pt1);
                                pt2 = searchMethodTempItem.Viewport.PointToPaper(pt2);
                                pt3 = searchMethodTempItem.Viewport.PointToPaper(pt3);
                            }

                            pen = new Pen(Application.SystemColors.Rubber);

                            PointF ptF = pt2;
                            System.Drawing.Point point1 = drawingPanel.PointToWindow(ptF);

                            ptF = pt1;
                            System.Drawing.Point point2 = drawingPanel.PointToWindow(ptF);

                            graphics.DrawLine(pen, point2, point1);

                            System.Drawing.Rectangle ptRect = new System.Drawing.Rectangle();

                            ptF = pt3;
                            System.Drawing.Point pointSearch = drawingPanel.PointToWindow(ptF);

                            ptRect.Location = pointSearch;
                            // Shifting by half the size centres the square on the point.
                            ptRect.X -= 4;
                            ptRect.Y -= 4;
                            ptRect.Width = 8;
                            ptRect.Height = 8;
                            pen.Width = 2;

                            graphics.DrawRectangle(pen, ptRect);

                            if (pen != null)
                            {
                                pen.Dispose();
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Switching to an object snap discards any pending first pick from Divide or Cross.
        /// </summary>
        private void StartSearchMethod(OSnapType osnapType)
        {
            searchMethod = SearchMethod.OSnap;
            this.osnapType = osnapType;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Any change of method also discards the pending first pick and current pick.
        /// </summary>
        private void StartSearchMethod(SearchMethod searchMethod)
        {
            this.searchMethod = searchMethod;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();

            GC.KeepAlive(this);
        }

        private void SetSearchEntityType(string entityType)
        {
            this.searchEntityType = entityType;
        }

        private void ResetSearchEntityType()
        {
            this.searchEntityType = null;
        }

        /// <summary>
        /// 平面情報をセットする処理
        /// </summary>
        /// <param name="drawingMode">作図モード</param>
        /// <param name="basePoint">基点</param>
        /// <param name="normal">法線</param>
        /// <param name="vector">角度０度ベクトル</param>
        /// <param name="startAngle">開始角度</param>
        public void SetPlane(DrawingMode drawingMode, Point basePoint, Point normal, Point vector, double startAngle, AngleRangeMode mode)
        {
            // The angle computations read these fields, so a plane must be set before pointer
            // events arrive. Resetting lastAngle and both enabled flags makes the next search
            // start afresh and be reported as a change.
            this.drawingMode = drawingMode;
            this.basePoint = basePoint;
            this.normal = normal;
            this.vector = vector;
            this.startAngle = startAngle;
            this.angleRangeMode = mode;
            this.lastAngle = 0;
            this.enableTempItem = false;
            this.enableLastTempItem = false;
        }

        /// <summary>
        /// 追加された付加点が指定の付加点を含んでいるか判定する処理
        /// </summary>
        /// <param name="p">付加点</param>
        /// <returns>含んでいればTrue</returns>
        public bool ContainsAdditionalPoint(Point p)
        {
            bool bResult = additionalPoints.Contains(p);

            GC.KeepAlive(this);
            return bResult;
        }

        /// <summary>
        /// 付加点位置を追加する処理
        /// </summary>
        /// <param name="pts">付加点の配列</param>
        public void AddAdditionalPoint(PointArray pts)
        {
            additionalPoints.Add(pts);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 付加点位置を追加する処理
        /// </summary>
        /// <param name="p">付加点</param>
        public void AddAdditionalPoint(Point p)
        {
            additionalPoints.Add(p);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 付加点位置をクリアする処理
        /// </summary>
        public void ClearAdditionalPoint()
        {
            additionalPoints.Clear();

            GC.KeepAlive(this);
        }
        #endregion

        #region 割り込みハンドラ
        private void DragValueBar_Closed(object sender, EventArgs e)
        {
            // Closing the bar ends the drag. A cancel clears the item through MouseLeave(null);
            // otherwise the current angle is selected. dragValueBar is cleared first, because
            // MouseLeave returns early while it is set.
            bool bCancel = dragValueBar.DragCancel;

            dragBegin = false;
            dragValueBar = null;
            
            if (bCancel)
            {
                MouseLeave(null);
                return;
            }
            
            Select();
        }

        private void DragValueBar_ValueChanged(object sender, EventArgs e)
        {
            double dValue;
            DragValueBar valueBar;

            valueBar = dragValueBar;
            if (valueBar != null)
            {
                // The bar holds only a magnitude, so the sign saved in MouseUp is reapplied before
                // the value is used.
                dValue = valueBar.Value;

                if (dragValueSignChange)
                {
                    dValue = -dValue;
                }

                ChangedDragValue(dValue);
            }
        }
        #endregion

        #region 抽象メソッド
        internal override bool IsEnableDrawingModeChange()
        {
            // The drawing mode cannot change while an angle is read; the one from SetPlane is
            // used.
            return false;
        }

        internal override DrawingMode GetSelectDrawingMode()
        {
            return drawingMode;
        }

        internal override string GetOperationMessage()
        {
            // Hint for the current state. Divide and Cross take precedence over additional-point
            // mode, and null means no hint.
            string strResult = null;
            SearchMethod eSnapType = searchMethod;

            if (eSnapType == SearchMethod.Divide)
            {
                strResult = "等分点を取得する２点を指定します";
            }
            else if (eSnapType == SearchMethod.Cross)
            {
                strResult = "仮想交点を取得する２本の線を選択します";
            }
            else if (addAdditionalPointMode)
            {
                strResult = "追加する補助点の位置を指定します";
            }
            return strResult;
        }

        internal override void Start()
        {
            // Set here and cleared in End, for the duration of the angle input.
            Database.HideViewButtonOnlyCurrentViewport = true;
            addAdditionalPointMode = false;

            additionalPoints.Clear();
            GC.KeepAlive(this);

            enableTempItem = false;
            enableLastTempItem = false;

            StartSearchMethod(SearchMethod.Normal);
            searchEntityType = null;

            // Settings are loaded before the panel is shown, so the panel reflects the stored
            // revise, search and pitch values.
            selectAngleSettings.Load();

            this.Command.Document.ShowSelectPointPanel();
            GC.KeepAlive(this);
        }

        internal override void End()
        {
            // Settings saved here are the ones the next Start loads.
            Database.HideViewButtonOnlyCurrentViewport = false;
            this.enableTempItem = false;

            selectAngleSettings.Save();

            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }
        }

        internal override void Activated()
        {
            this.Command.Document.ShowSelectPointPanel();
            GC.KeepAlive(this);
        }

        internal override void ModeChanged()
        {
            // Additional points are dropped whenever the mode changes.
            additionalPoints.Clear();
            GC.KeepAlive(this);
        }

        internal override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // Presses are ignored while the value bar is open. Otherwise the press position is
            // recorded for the drag threshold.
            if (dragValueBar == null)
            {
                SetActiveMousePoint(drawingPanel, point);

                mouseDownPoint = point;
                dragBegin = false;
            }
        }

        internal override void MouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (dragValueBar != null)
            {
                return;
            }
            
            // A drag starts only on the active panel and outside additional-point mode.
            if (ActiveDrawingPanel != drawingPanel || addAdditionalPointMode)
            {
                return;
            }

            if (!dragBegin)
            {
                // A drag also needs a found search point, which supplies the base angle the offset
                // is added to.
                if (SearchSearchPoint == null)
                {
                    return;
                }

                System.Drawing.Rectangle rect;

                rect = SelectItem.GetDragBeginRange(mouseDownPoint);
                if (rect.Contains(point))
                {
                    return;
                }
                
                dragBegin = true;
            }
            // After the threshold is passed, every move updates only the drag offset.
            SetActiveMousePoint(drawingPanel, point);

            DragActiveMousePoint();
        }

        internal override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (dragValueBar != null)
            {
                return;
            }

            // After a drag with a non-zero offset, the value bar opens for editing and selection
            // waits for it to close. Otherwise the release selects at once.
            if (dragBegin && dragAngle != 0)
            {
                drawingPanel.HideToolTip();

                double dValue = dragAngle;

                dragValueSignChange = false;
                // Example: a drag of −15 opens the bar at 15 with the sign flag set, and an edit
                // to 20 is then applied as −20.
                if (dValue < 0)
                {
                    dragValueSignChange = true;
                    dValue = -dValue;
                }

                DragValueBar valueBar = new DragValueBar();

                dragValueBar = valueBar;
                valueBar.Value = dValue;

                dragValueBar.Closed += DragValueBar_Closed;
                dragValueBar.ValueChanged += DragValueBar_ValueChanged;

                // Shown with the main form as owner. From here, the bar's Closed and ValueChanged
                // handlers drive the input.
                dragValueBar.Show(Application.MainForm);
            }
            else
            {
                Select();
            }
        }

        internal override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (dragValueBar != null)
            {
                return;
            }
            
            // Moving onto another panel first redraws the old one and resets the search, so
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

        internal override void MouseLeave(DrawingPanel drawingPanel)
        {
            if (dragValueBar != null)
            {
                return;
            }

            // Clears panel feedback, then runs the search with no active point, so the command is
            // notified if that changes the item.
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }

            dragBegin = false;
            SetActiveMousePoint(null, System.Drawing.Point.Empty);

            ChangedActiveMousePoint();
        }

        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
        }

        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
        }

        internal override void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            string strName;

            // Cursor priority: No when there is no active point and no drag, SelectEntity for line
            // picks in Cross mode, CursorName when set outside additional-point mode, and
            // SelectPoint otherwise.
            if (!IsEnableActiveMousePoint() && !dragBegin)
            {
                strName = "No";
                drawingPanel.Cursor = Application.Cursors[strName];
            }
            else if (searchMethod == SearchMethod.Cross)
            {
                strName = "SelectEntity";
                drawingPanel.Cursor = Application.Cursors[strName];
            }
            else if (!string.IsNullOrEmpty(this.CursorName) && !addAdditionalPointMode)
            {
                strName = this.CursorName;
                drawingPanel.Cursor = Application.Cursors[strName];
            }
            else
            {
                strName = "SelectPoint";
                drawingPanel.Cursor = Application.Cursors[strName];
            }

            GC.KeepAlive(this);
        }

        internal override void Operation(string operation, string value)
        {
            // Each Search entry toggles: choosing the active snap again returns to Normal. For
            // example, SearchEdge twice goes from Endpoint back to Normal.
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
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Endpoint)
                {
                    StartSearchMethod(SearchMethod.Normal);
                } else {
                    StartSearchMethod(OSnapType.Endpoint);
                }
            }
            else if (operation == "SearchMiddle")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Midpoint)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Midpoint);
                }
            }
            else if (operation == "SearchCenter")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Center)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Center);
                }
            }
            else if (operation == "SearchCross")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Intersection)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Intersection);
                }
            }
            else if (operation == "SearchOnLine")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.OnLine)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.OnLine);
                }
            }
            else if (operation == "SearchRouteEdge")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.RouteNode)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.RouteNode);
                }
            }
            else if (operation == "SearchText")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.TextInsert)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.TextInsert);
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
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.BasePoint)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.BasePoint);
                }
            }
            else if (operation == "SearchArchLine")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchColumn)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchColumn);
                }
            }
            else if (operation == "SearchGrid")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.GridCenter)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.GridCenter);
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
                // An empty or null value clears the entity filter.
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
                // An active item is cleared through MouseLeave before the mode flips, so the
                // command hears a leave rather than keeping a stale angle.
                if (this.enableTempItem)
                {
                    MouseLeave(null);
                }
                addAdditionalPointMode = !addAdditionalPointMode ? true : false;
                StartSearchMethod(SearchMethod.Normal);
            }
            else if (operation == "RepeatTemp")
            {
                // Sends the current item to the command again without recomputing it.
                if (enableTempItem)
                {
                    SelectedAngleOnPlane selectAngle = tempItem;

                    Command.OnMoveAngleOnPlane(selectAngle);
                }
            }
            else if (operation == "Revise")
            {
                byte bRevise;

                // Revise and Search flip the stored settings; ReviseMode and SnapMode read them on
                // the next computation.
                bRevise = (byte)(!selectAngleSettings.Revise ? 1 : 0);

                selectAngleSettings.SetRevise(bRevise != 0);
            }
            else if (operation == "Search")
            {
                byte bSearch;

                bSearch = (byte)(!selectAngleSettings.Search ? 1 : 0);

                selectAngleSettings.SetSearch(bSearch != 0);
            }
            else if (operation == "AnglePitch")
            {
                double dAnglePitch;

                dAnglePitch = StringConvert.ToDouble(value); 

                selectAngleSettings.SetAnglePitch(dAnglePitch);
            }
            GC.KeepAlive(this);
        }

        internal override void OperationStatus(string operation, CommandStatus status)
        {
            // Mirrors Operation for menus and buttons. Next and Prev need a search hit, each snap
            // entry is checked while it is the active method, and SearchEntity reports the current
            // filter in Value.
            if (operation == "Next")
            {
                byte bValue;

                bValue = (byte)(SearchSearchPoint != null ? 1 : 0);

                status.Enabled = bValue != 0;
            }
            else if (operation == "Prev")
            {
                byte bValue;

                bValue = (byte)(SearchSearchPoint != null ? 1 : 0);

                status.Enabled = bValue != 0;
            }
            else if (operation == "SearchEdge")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Endpoint) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchMiddle")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Midpoint) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchCenter")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Center) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchCross")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Intersection) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchOnLine")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.OnLine) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchRouteEdge")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.RouteNode) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchText")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.TextInsert) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchConnect")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Connect) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchBase")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.BasePoint) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchArchLine")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.ArchColumn) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchGrid")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.GridCenter) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchOrigin")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Origin) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchDivide")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.Divide) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchCross2")
            {
                status.Enabled = true;

                byte bCheck;

                bCheck = (byte)((searchMethod == SearchMethod.Cross) ? 1 : 0);

                status.Checked = bCheck != 0;
            }
            else if (operation == "SearchEntity")
            {
                status.Enabled = true;
                status.Checked = searchEntityType != null;
                status.Value = searchEntityType;
            }
            else if (operation == "AddAdditionalPoint")
            {
                status.Enabled = true;
                status.Checked = addAdditionalPointMode;
            }
            else if (operation == "RepeatTemp")
            {
                // RepeatTemp is enabled only while an item exists, matching the check in
                // Operation.
                status.Enabled = enableTempItem;
            }
            else if (operation == "Revise")
            {
                status.Enabled = true;
                status.Checked = ReviseMode;
            }
            else if (operation == "Search")
            {
                status.Enabled = true;
                status.Checked = SnapMode;
            }
            else if (operation == "AnglePitch")
            {
                double dAnglePitch;

                status.Enabled = true;
                dAnglePitch = selectAngleSettings.AnglePitch;
                status.Value = dAnglePitch.ToString();
            }
            else if (operation == "AnglePitchList")
            {
                status.Enabled = true;
                // Always reports the fixed value ReviseAngle.
                status.Value = "ReviseAngle";
            }
            GC.KeepAlive(this);
        }

        internal override bool Enter()
        {
            // Returns true while additional-point mode or a non-Normal search method is active,
            // and false otherwise.
            if (this.addAdditionalPointMode)
            {
                return true;
            }

            if (this.searchMethod != SearchMethod.Normal)
            {
                return true;
            }
            return false;
        }

        internal override bool EnterStatus(CommandStatus status)
        {
            // In the same states that Enter returns true, the Enter status is disabled and true is
            // returned. In the Normal state it returns false without touching status.
            if (this.addAdditionalPointMode)
            {
                status.Enabled = false;
            }
            else
            {
                if (this.searchMethod != SearchMethod.Normal)
                {
                    status.Enabled = false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool Back(bool ctrl)
        {
            // Steps back one level. An object snap returns to Normal; Divide or Cross first drop a
            // stored first pick and then return to Normal; additional-point mode is left. False
            // means there was nothing to step back from here.
            switch (searchMethod)
            {
                case SearchMethod.OSnap:
                    StartSearchMethod(SearchMethod.Normal);
                    break;
                case SearchMethod.Divide:
                    {
                        SelectedPoint lastPoint = searchMethodLastItem;

                        if (lastPoint.Layout != null)
                        {
                            lastPoint.Reset();
                        }
                        else
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                    }
                    break;
                case SearchMethod.Cross:
                    {
                        SelectedPoint lastPoint = searchMethodLastItem;

                        if (lastPoint.Layout != null)
                        {
                            lastPoint.Reset();
                        }
                        else
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                    }
                    break;
                default:
                    {
                        if (this.addAdditionalPointMode)
                        {
                            addAdditionalPointMode = false;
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

        internal override bool BackStatus(bool ctrl, CommandStatus status)
        {
            // Enables Back in exactly the states where Back returns true.
            SearchMethod searchMethod = this.searchMethod;

            if (searchMethod == SearchMethod.OSnap)
            {
                status.Enabled = true;
            }
            else if (searchMethod == SearchMethod.Divide)
            {
                status.Enabled = true;
            }
            else if (searchMethod == SearchMethod.Cross)
            {
                status.Enabled = true;
            }
            else
            {
                if (this.addAdditionalPointMode)
                {
                    status.Enabled = true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
            DrawSearchEntity(drawingPanel, drawingResource);
        }

        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Later calls paint over earlier ones, so the drag arc sits on top of the angle arc
            // and the projection line.
            DrawSearchPoint(drawingPanel, graphics);
            DrawSearchLine(drawingPanel, graphics);
            DrawSearchMethod(drawingPanel, graphics);
            DrawProjectLine(drawingPanel, graphics);
            DrawReviseLine(drawingPanel, graphics);
            DrawDragLine(drawingPanel, graphics);
        }
        #endregion
    }
}
