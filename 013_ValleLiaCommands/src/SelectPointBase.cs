/*
 * Tracks the cursor over drawing panels to find, straighten and pick points for derived commands,
 * which supply their settings through the virtual properties and react through the three abstract
 * callbacks. On each mouse move, ChangedActiveMousePoint asks the base class to search for a
 * point. SetTempItem then copies the detected point into tempItem, and ReviseTempItem moves it by
 * projection, angle, XY or Z straightening around ReviseBasePoint and by the height panel.
 * OnMovePoint or OnLeavePoint fires when the result differs from lastTempItem, which is saved
 * before each update. Select copies tempItem into the selected list and calls
 * OnSelectChangedPoint. A drag from a snapped point offsets it under the same constraint, and
 * releasing opens a DragValuesBar whose values can be edited before the point is picked or
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    /// <summary>
    /// Two integer fields record which constraint was applied last and drive most later branching.
    /// lastReviseFlag is 0 when no straightening was applied, 1 after angle or hold-angle
    /// straightening, 2 after XY straightening and 3 after Z straightening. lastDragFlag uses the
    /// same numbers for the drag methods. The fields ending in X, Y or Z are filled by the XY and Z
    /// variants, and MouseUp and the slider handlers read them back.
    /// </summary>
    public abstract class SelectPointBase : SelectSearchPointItem
    {
        #region フィールド

        /// <summary>
        /// 選択した頂点リスト
        /// </summary>
        List<SelectedPoint> items;
        /// <summary>
        /// テンポラリ点情報
        /// </summary>
        SelectedPoint tempItem;
        /// <summary>
        /// 最終更新したテンポラリ点情報
        /// </summary>
        SelectedPoint lastTempItem;

        /// <summary>
        /// 追加の参照点を追加するモードかどうか
        /// </summary>
        bool addAdditionalPointMode;
        /// <summary>
        /// 追加の参照点
        /// </summary>
        PointArray additionalPoints;

        /// <summary>
        /// ドラッグ開始時のマウスの座標
        /// </summary>
        System.Drawing.Point mouseDownPoint;
        /// <summary>
        /// ドラッグ中の場合にはtrueを示す
        /// </summary>
        bool dragBegin = false;

        /// <summary>
        /// 選択頂点の検出に使った表示領域情報
        /// </summary>
        Viewport lastSearchViewport;

        /// <summary>
        /// 最終編集点情報
        /// </summary>
        int lastReviseFlag = 0;

        /// <summary>
        /// 真横に直線化のホールド角度情報
        /// </summary>
        double holdAngle;
        /// <summary>
        /// XY直線化の基準位置からのベクトル情報
        /// </summary>
        Point reviseVectorX;
        /// <summary>
        /// XY直線化の基準位置からのベクトル情報
        /// </summary>
        Point reviseVectorY;
        /// <summary>
        /// XY直線化の対象軸情報
        /// </summary>
        ValleLia.Math.View.Axis reviseAxis;
        /// <summary>
        /// ツールチップに表示する編集情報
        /// </summary>
        string reviseInfoText;

        /// <summary>
        /// 交点の情報が直線化されて求められたかどうかを示す
        /// </summary>
        bool reviseProject = false;
        /// <summary>
        /// 直線化が投影の場合、作業平面の軸を示す
        /// </summary>
        ValleLia.Math.View.Axis projectAxis;
        /// <summary>
        /// 投影直線化での変更前座標
        /// </summary>
        Point projectBeforePoint;
        /// <summary>
        /// 投影直線化での変更後座標
        /// </summary>
        Point projectAfterPoint;

        /// <summary>
        /// ドラッグ時の真横状態ホールド状態を示す
        /// </summary>
        bool dragHold = false;
        /// <summary>
        /// ドラッグ中の場合のホールド角度情報
        /// </summary>
        double dragHoldAngle;
        /// <summary>
        /// ドラッグ中の場合のオフセット量ベクトル情報
        /// </summary>
        Point dragMoveVector;
        /// <summary>
        /// ドラッグ中の場合の角度方向単位ベクトル情報
        /// </summary>
        Point dragUnitVector;
        /// <summary>
        /// 最終ドラッグ編集点情報
        /// </summary>
        int lastDragFlag = 0;
        /// <summary>
        /// XY直線化ドラッグの場合のオフセット量ベクトル情報
        /// </summary>
        Point dragMoveVectorX;
        /// <summary>
        /// XY直線化ドラッグの場合のオフセット量ベクトル情報
        /// </summary>
        Point dragMoveVectorY;
        /// <summary>
        /// FZベクトル直線化ドラッグの場合のオフセット量ベクトル情報
        /// </summary>
        Point dragMoveVectorZ;
        /// <summary>
        /// XY直線化ドラッグの場合の単位ベクトル情報
        /// </summary>
        Point dragUnitVectorX;
        /// <summary>
        /// XY直線化ドラッグの場合の単位ベクトル情報
        /// </summary>
        Point dragUnitVectorY;
        /// <summary>
        /// ベクトル直線化ドラッグの場合の単位ベクトル情報
        /// </summary>
        Point dragUnitVectorZ;
        /// <summary>
        /// XY直線化ドラッグの場合の対象軸情報
        /// </summary>
        ValleLia.Math.View.Axis dragAxis;
        /// <summary>
        /// ツールチップに表示するドラッグ情報
        /// </summary>
        string dragMoveInfoText;
        /// <summary>
        /// 修正点情報
        /// </summary>
        RevisePointInfo revisePointInfo;
        /// <summary>
        /// 数値入力ドラックのスライダ情報
        /// </summary>
        DragValuesBar dragValuesBar;

        /// <summary>
        /// 長さ固定直線化モード
        /// </summary>
        bool reviseFixLengthMode;
        /// <summary>
        /// 長さ固定の値（文字列を保持する。解析は別に行う）
        /// </summary>
        string reviseFixLength;

        /// <summary>
        /// 頂点検出媒体
        /// </summary>
        SearchMethod searchMethod;
        /// <summary>
        /// オブジェクトスナップの対象種別
        /// </summary>
        OSnapType osnapType;
        /// <summary>
        /// 外部検出情報参照の制限対象種別
        /// </summary>
        string searchEntityType;
        /// <summary>
        /// 最終查定点情報（等分の場合は等分開始点の情報になる）
        /// </summary>
        SelectedPoint searchMethodLastItem;
        /// <summary>
        /// 等分の場合の等分終了点の情報
        /// </summary>
        SelectedPoint searchMethodTempItem;

        /// <summary>
        /// 作業平面基準の直線化で回転角度を使用しない場合にはtrueを示す
        /// </summary>
        public bool NotUseViewportReviseBaseAngle;
        /// <summary>
        /// 基準,参照点は現在のワーキング平面上に強制するモードかどうか
        /// </summary>
        public bool PointOnWorldMode = false;
        /// <summary>
        /// 直線化による目印線を非表示とする場合にはtrueを示す
        /// </summary>
        public bool HideReviseRubber = false;
        /// <summary>
        /// From入力などの直線化中の場合に、直線化ゴムバンド線を
        /// 表示するのは良いが、直線化による角度を表示しない
        /// （常に真横になってしまうので）場合にはtrue
        /// </summary>
        public bool ReviseAngleOnSearchPoint = false;

        /// <summary>
        /// 投影直線化を行わない場合にはtrueを示す
        /// </summary>
        public bool NotProjectRevise;
        /// <summary>
        /// 抽出点が固定位置（Division,Measureで使用しているが、Divide点が特別な扱い）の場合は修正不能
        /// </summary>
        public bool NotReviseOfSearchPointFix;
        /// <summary>
        /// 直線化線を消す場合にはtrueを示す
        /// </summary>
        public bool ShowNoReviseRubber;
        /// <summary>
        /// 検出線を描画しない場合にはtrueを示す
        /// </summary>
        public bool NotDrawSearchEntity;
        /// <summary>
        /// ツールチップに高さを表示しない場合にはtrueを示す
        /// </summary>
        public bool HideHeightOfToolTip = false;

        /// <summary>
        /// エンターで点選択を行う場合にはtrueを示す
        /// </summary>
        public bool SelectByEnter;

        /// <summary>
        /// 基準高さパネルによる高さ修正を行わない場合にはtrue
        /// </summary>
        public bool NotReviseByHeightPanel;

        /// <summary>
        /// 選択点のレイヤー、基準階をチェックを行う場合にはtrueを示す
        /// </summary>
        public bool CheckLayerAndBaseFloor = false;

        /// <summary>
        /// コマンド間で情報交換をする場合等に指定をする
        /// </summary>
        public string PriorityPurpose;

        /// <summary>
        /// 点選択中に表示するカーソル名
        /// </summary>
        public string CursorName;

        /// <summary>
        /// ツールチップに追加表示する文字列
        /// </summary>
        public string ToolTipText;

        #endregion
        #region 抽象メソッド

        /// <summary>
        /// 選択した点が変化した場合の処理を行う
        /// </summary>
        protected abstract void OnSelectChangedPoint();

        /// <summary>
        /// テンポラリ点が移動した場合の処理を行う
        /// </summary>
        /// <param name="tempItem">テンポラリの頂点情報</param>
        protected abstract void OnMovePoint(SelectedPoint tempItem);

        /// <summary>
        /// テンポラリ点が無効になった場合の処理を行う
        /// </summary>
        protected abstract void OnLeavePoint();

        #endregion
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectPointBase()
        {
            // Every SelectedPoint field is created once here and later only reset or copied into.
            // Code such as searchMethodLastItem.Layout can therefore test the point's state
            // without a null check on the field itself.
            items = new List<SelectedPoint>();
            tempItem = new SelectedPoint();
            lastTempItem = new SelectedPoint();
            additionalPoints = new PointArray();
            searchMethodLastItem = new SelectedPoint();
            searchMethodTempItem = new SelectedPoint();
            // Starting the fixed-length text as empty makes ReviseFixLength and ReviseFixLengthY
            // return 0 until a key is typed.
            reviseFixLength = string.Empty;
        }

        #endregion
        #region 公開プロパティ

        /// <summary>
        /// 選択した点情報のリストを取得する
        /// </summary>
        protected List<SelectedPoint> SelectedPoints
        {
            // Returns the live list rather than a copy, so a subclass that edits it changes what
            // BackItem, ClearItem and RemoveSelectedPoint see.
            get { return items; }
        }

        /// <summary>
        /// 選択した点情報を取得する
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SelectedPoint")]
        protected SelectedPoint this[int index]
        {
            get
            {
                // An out-of-range index yields null instead of throwing; with two selected points,
                // this[2] and this[-1] both return null.
                if (index >= 0 && index < items.Count)
                {
                    return items[index];
                }
                return null;
            }
        }

        /// <summary>
        /// 直線化に使う表示領域情報を参照する表示領域情報を取得する
        /// </summary>
        protected override Viewport ViewportToSearch
        {
            get
            {
                // lastSearchViewport is recorded at the end of every MouseMove, but it is handed
                // to the search only when a subclass turns HoldViewportMode on; otherwise null is
                // returned.
                if (HoldViewportMode)
                {
                    return lastSearchViewport;
                }
                return null;
            }
        }

        /// <summary>
        /// 共線直線化のゴムバンドを描画する場合にはtrueを返す
        /// </summary>
        protected override bool EnabledRubberCross
        {
            get
            {
                // The rubber cross needs a base point and must not be shown while an additional
                // point is being placed; otherwise the property is false.
                if (EnabledReviseBasePoint && !addAdditionalPointMode)
                {
                    if (HoldMode)
                    {
                        // In hold mode the last straightening kind decides: flag 1 (angle) keeps
                        // the cross, flag 2 or 3 hides it, and flag 0 falls through to the same
                        // checks as the non-hold branch.
                        switch (lastReviseFlag)
                        {
                            // No straightening has been applied yet, so the cross is hidden when
                            // the cursor is near the Z line through the base point or XY mode is
                            // active.
                            case 0:
                                {
                                    Point revisePoint = ReviseBasePoint;
                                    if (IsZVectorRevise(revisePoint, false))
                                    {
                                        return false;
                                    }
                                    if (XYReviseMode)
                                    {
                                        return false;
                                    }
                                }
                                break;
                            // An angle or hold-angle result already exists, so the cross is drawn
                            // without further checks.
                            case 1:
                                break;
                            default:
                                return false;
                        }
                    }
                    else
                    {
                        // Outside hold mode the cross is dropped for Z or XY straightening,
                        // because those do not produce a single angled line from the base point.
                        Point revisePoint = ReviseBasePoint;
                        if (IsZVectorRevise(revisePoint, false))
                        {
                            return false;
                        }
                        if (XYReviseMode)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 平面図上にグリッドを表示する場合にはtrueを返す
        /// </summary>
        protected override bool EnabledGrid
        {
            get
            {
                // Grid display is switched on for every point-selecting command built on this
                // class.
                return true;
            }
        }

        /// <summary>
        /// 基準点の作業平面外の部分を非表示とする位置検出を行う場合にはtrueを返す
        /// </summary>
        protected virtual bool HoldViewportMode
        {
            get
            {
                // This default and the following virtual defaults turn straightening off; a
                // subclass overrides the ones it needs.
                return false;
            }
        }

        /// <summary>
        /// 直線化を行うモードの場合にはtrueを返す
        /// </summary>
        protected virtual bool ReviseMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 角度志向モードの場合にはtrueを返す
        /// </summary>
        protected virtual bool HoldMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// XY直線化点選択モードの場合にはtrueを返す
        /// </summary>
        protected virtual bool XYReviseMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 直線化の基準位置を利用可能な場合にはtrueを返す
        /// </summary>
        protected virtual bool EnabledReviseBasePoint
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 直線化の基準位置を指定する
        /// </summary>
        protected virtual Point ReviseBasePoint
        {
            get
            {
                // Point.Empty is returned when no subclass supplies a base point;
                // EnabledReviseBasePoint, not this value, decides whether the base point is used.
                return Point.Empty;
            }
        }

        /// <summary>
        /// 外部から指定する直線化基準ベクトルの取得のための内部プロパティ
        /// </summary>
        protected virtual Point ReviseBaseVector
        {
            get
            {
                return Point.Empty;
            }
        }

        /// <summary>
        /// 外部から指定する角度単位の取得のための内部プロパティ
        /// </summary>
        protected virtual double ReviseAnglePitch
        {
            get
            {
                return 0d;
            }
        }

        /// <summary>
        /// 外部から指定する長さ単位の取得のための内部プロパティ
        /// </summary>
        protected virtual double ReviseLengthPitch
        {
            get
            {
                return 0d;
            }
        }

        /// <summary>
        /// 外部から指定するX方向長さ単位の取得のための内部プロパティ
        /// </summary>
        protected virtual double ReviseLengthPitchX
        {
            get
            {
                // The X pitch falls back to the common length pitch, so a subclass only overrides
                // this when X and Y steps differ.
                return this.ReviseLengthPitch;
            }
        }

        /// <summary>
        /// 外部から指定するY方向長さ単位の取得のための内部プロパティ
        /// </summary>
        protected virtual double ReviseLengthPitchY
        {
            get
            {
                return this.ReviseLengthPitch;
            }
        }

        /// <summary>
        /// 長さ固定書き直線化モードに切り替えている場合にはtrueを返す
        /// </summary>
        protected virtual bool ReviseFixLengthMode
        {
            get { return this.reviseFixLengthMode; }
        }

        /// <summary>
        /// 長さ固定値の取得の為の内部プロパティ
        /// </summary>
        protected virtual double ReviseFixLength
        {
            get
            {
                // The typed fixed-length text can hold two comma-separated parts for XY
                // straightening; this property uses only the first part.
                if (string.IsNullOrEmpty(this.reviseFixLength))
                {
                    return 0d;
                }
                try
                {
                    // For the text "1200,300" the split gives two parts, and "1200" is passed to
                    // StringConvert.Calculate.
                    string[] values = this.reviseFixLength.Split(',');
                    if (values.Length > 0)
                    {
                        return StringConvert.Calculate(values[0]);
                    }
                }
                catch (Exception)
                {
                }
                // Any exception from Calculate is swallowed, so malformed input behaves as a
                // length of 0 instead of stopping the mouse update.
                return 0d;
            }
        }

        /// <summary>
        /// 外部から指定するX方向長さ固定値取得のための内部プロパティ
        /// </summary>
        protected virtual double ReviseFixLengthX
        {
            get
            {
                // Angle and Z straightening share the first part with the X direction of XY
                // straightening.
                return this.ReviseFixLength;
            }
        }

        /// <summary>
        /// 外部から指定するY方向長さ固定値取得のための内部プロパティ
        /// </summary>
        protected virtual double ReviseFixLengthY
        {
            get
            {
                if (string.IsNullOrEmpty(this.reviseFixLength))
                {
                    return 0d;
                }
                try
                {
                    string[] values = this.reviseFixLength.Split(',');
                    // The Y value needs a second part; for the text "1200" only one part exists
                    // and 0 is returned.
                    if (values.Length > 1)
                    {
                        return StringConvert.Calculate(values[1]);
                    }
                }
                catch (Exception)
                {
                }
                return 0d;
            }
        }

        /// <summary>
        /// 直線化の基本角度を利用可能な場合にはtrueを返す
        /// </summary>
        protected virtual bool EnabledReviseBaseAngle
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 外部から指定する基本角度取得のための内部プロパティ
        /// </summary>
        protected virtual double ReviseBaseAngle
        {
            get
            {
                return 0d;
            }
        }

        #endregion
        #region 非公開メソッド

        /// <summary>
        /// 直線化を行うモードかを取得する
        /// </summary>
        /// <returns>直線化を行うモードの場合にはtrue</returns>
        bool GetReviseMode()
        {
            // All three conditions must hold: the subclass asks for straightening, a base point
            // exists, and no additional point is being placed.
            if (ReviseMode && EnabledReviseBasePoint && !addAdditionalPointMode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// XY直線化点選択モードかを取得する
        /// </summary>
        /// <returns>XY直線化点選択モードの場合にはtrue</returns>
        bool GetXYReviseMode()
        {
            return XYReviseMode;
        }

        /// <summary>
        /// ZベクトルでZ直線化を行うモードかを取得する
        /// </summary>
        /// <returns>ZベクトルでZ直線化を行うモードの場合にはtrue</returns>
        bool GetZVectorReviseMode()
        {
            // The Z straightening switch is a global application setting, not a per-command one.
            return Application.SelectPointSettings.ZRevise;
        }

        /// <summary>
        /// 外部から指定する直線化基準位置の取得
        /// </summary>
        /// <returns>直線化基準位置の座標情報</returns>
        Point GetReviseBasePoint()
        {
            return ReviseBasePoint;
        }

        /// <summary>
        /// 外部から指定する直線化基準ベクトルの取得
        /// </summary>
        /// <returns>直線化基準ベクトル情報</returns>
        Point GetReviseBaseVector()
        {
            return ReviseBaseVector;
        }

        /// <summary>
        /// 外部から指定する直線化角度単位の取得
        /// </summary>
        /// <returns>直線化角度単位情報</returns>
        double GetReviseAnglePitch()
        {
            return ReviseAnglePitch;
        }

        /// <summary>
        /// 外部から指定する直線化長さ単位の取得
        /// </summary>
        /// <returns>直線化長さ単位情報</returns>
        double GetReviseLengthPitch()
        {
            return ReviseLengthPitch;
        }

        /// <summary>
        /// 直線化角度の取得
        /// </summary>
        /// <param name="viewport">表示領域情報</param>
        /// <returns>直線化外部基本角度情報</returns>
        private double GetReviseBaseAngle(Viewport viewport)
        {
            // The angle comes first from the subclass, then from the viewport unless
            // NotUseViewportReviseBaseAngle is set, and is left at 0 when neither applies.
            double angle = 0d;
            if (this.EnabledReviseBaseAngle)
            {
                angle = ReviseBaseAngle;
            }
            else if (viewport != null && viewport.EnabledPointReviseBaseAngle && !this.NotUseViewportReviseBaseAngle)
            {
                angle = viewport.PointReviseBaseAngle;
            }
            // A non-empty ReviseBaseVector takes precedence over both angle sources, because its
            // XY direction replaces the angle below.
            Point vector = ReviseBaseVector;
            if (!vector.IsEmpty())
            {
                Point v;
                if (viewport != null)
                {
                    // With a work plane, the vector is expressed in plane coordinates by valvavan
                    // products with the plane's X and Y axes, and Z is dropped. Otherwise it is
                    // transformed to paper coordinates.
                    if (!viewport.PointReviseOnPaper && !ViewportReviseOnPaper)
                    {
                        ValleLia.Math.View.Plane plane = viewport.BasePlane;
                        Point Xv = ValleLia.Math.View.GetXVector(plane);
                        Point Yv = ValleLia.Math.View.GetYVector(plane);
                        v = vector;
                        vector.X = Point.Valvavan(Xv, v);
                        vector.Y = Point.Valvavan(Yv, v);
                        vector.Z = 0d;
                    }
                    else
                    {
                        // When points are straightened on paper, the vector is turned into paper
                        // coordinates with the viewport's paper matrix instead.
                        Matrix mat = viewport.ToPaperMatrix;
                        vector *= mat;
                    }
                }
                // The angle is taken from the vector only when IsNearXY reports false; otherwise
                // the earlier angle is kept.
                if (!vector.IsNearXY())
                {
                    angle = vector.AngleXY();
                }
            }
            return angle;
        }

        /// <summary>
        /// ドラッグの距離単位を取得する
        /// </summary>
        /// <returns>ドラッグの距離単位情報</returns>
        double GetDragLengthPitch()
        {
            // Layouts and model space use separate drag step settings, picked by the current
            // drawing mode.
            if (GetSelectDrawingMode() == DrawingMode.Layout)
            {
                return Application.SelectPointSettings.DragPitchPaper;
            }
            return Application.SelectPointSettings.DragPitchModel;
        }

        /// <summary>
        /// 直線化長さ固定書き直線化モードかを取得する
        /// </summary>
        /// <returns>直線化長さ固定書き直線化モードの場合にはtrue</returns>
        bool GetReviseFixLengthMode()
        {
            return ReviseFixLengthMode;
        }

        /// <summary>
        /// 最終テンポラリ点情報を空にする
        /// </summary>
        void ResetLastTempItem()
        {
            // Clearing the saved point makes the next IsChangedTempItem report a change whenever
            // the new temporary point is valid.
            lastTempItem.Reset();
        }

        /// <summary>
        /// 最終テンポラリ点情報にテンポラリ点の情報を代入する
        /// </summary>
        void SetLastTempItem()
        {
            // Called before each update, so IsChangedTempItem compares against the state from
            // before the update.
            lastTempItem.Copy(tempItem);
        }

        /// <summary>
        /// テンポラリ点情報が変化したかどうかを判定する
        /// </summary>
        /// <returns>テンポラリ点情報が変化した場合にはtrueを返す</returns>
        bool IsChangedTempItem()
        {
            // In additional-point mode no change is reported, so OnMovePoint and OnLeavePoint are
            // not called for points that are only helpers.
            if (addAdditionalPointMode)
            {
                return false;
            }
            return !(lastTempItem.IsEqual(tempItem));
        }

        /// <summary>
        /// テンポラリ点情報が有効かどうかを判定する
        /// </summary>
        /// <returns>テンポラリ点情報が有効な場合にはtrueを返す</returns>
        bool IsEnabledTempItem()
        {
            // A temporary point counts as present only while it has a layout; Reset clears it, and
            // every validity test in this class depends on that.
            return (tempItem.Layout != null);
        }

        /// <summary>
        /// テンポラリ点情報に検出された点情報を代入する
        /// </summary>
        void SetTempItem()
        {
            // The search method decides where the detected point is stored. Divide and Cross keep
            // the raw detection in searchMethodTempItem and derive tempItem from it.
            switch (searchMethod)
            {
                case SearchMethod.Divide: // 等分法の場合
                    {
                        // The detected point nearest the base point is written into
                        // searchMethodTempItem, and tempItem becomes the divide point between the
                        // first pick and this detection.
                        Point p2 = ReviseBasePoint;
                        GetSelectedPoint(searchMethodTempItem, p2);
                        SelectedPoint lastItem = searchMethodLastItem;
                        if (lastItem.Layout != null)
                        {
                            GetSelectedDividePoint(tempItem, lastItem, searchMethodTempItem);
                        }
                        else
                        {
                            // Until the first endpoint of a division is picked, no temporary point
                            // is offered.
                            tempItem.Reset();
                        }
                    }
                    break;
                case SearchMethod.Cross: // 共線法の場合
                    {
                        // For a crossing, tempItem mirrors the current detection only once the
                        // first line has been picked.
                        Point p2 = ReviseBasePoint;
                        GetSelectedPoint(searchMethodTempItem, p2);
                        if (searchMethodLastItem.Layout != null)
                        {
                            tempItem.Copy(searchMethodTempItem);
                        }
                        else
                        {
                            tempItem.Reset();
                        }
                    }
                    break;
                default:
                    {
                        // Normal and object-snap searches write the detection straight into
                        // tempItem.
                        Point p2 = ReviseBasePoint;
                        GetSelectedPoint(tempItem, p2);
                    }
                    break;
            }
            if (tempItem.Layout == null)
            {
                // Without a point there is no viewport to read, so normal and vector are left as
                // they were.
                return;
            }
            // Normal and vector are set from the viewport and rotated by the base angle, as
            // described at GetViewportNormalAndVector.
            GetViewportNormalAndVector(tempItem.Viewport, ref tempItem.Normal, ref tempItem.Vector);
        }

        /// <summary>
        /// テンポラリ点情報に直線化を適応する
        /// </summary>
        void ReviseTempItem()
        {
            if (IsEnabledTempItem())
            {
                // The previous flag is kept before the reset, so hold mode can repeat the last
                // constraint while each revise method sets the flag again.
                int lastFlag = this.lastReviseFlag;
                this.lastReviseFlag = 0;
                this.reviseInfoText = string.Empty;
                this.reviseProject = false;
                // dragHold is cleared here and set again only by the hold-angle branch, so a drag
                // keeps a fixed angle only when the latest revise used one.
                dragHold = false;
                if (!GetReviseMode())
                {
                    // Divide points flagged with NotReviseOfSearchPointFix stay where they are,
                    // even when no straightening is active.
                    if (!(NotReviseOfSearchPointFix && tempItem.SearchPointType == SearchPointType.Divide))
                    {
                        ReviseTempItemByNone();
                    }
                }
                else if (HoldMode && lastFlag != 0)
                {
                    // Flag 1 repeats the saved angle. It also arms dragHold with that angle, so a
                    // drag from this point moves along the same direction.
                    if (lastFlag == 1)
                    {
                        ReviseTempItemByFixAngle(holdAngle);
                        dragHold = true;
                        dragHoldAngle = holdAngle;
                        tempItem.Hold = true;
                    }
                    else if (lastFlag == 2)
                    {
                        ReviseTempItemByXY();
                    }
                    else if (lastFlag == 3)
                    {
                        // Repeating Z straightening marks the point as held, as the hold-angle
                        // branch does.
                        ReviseTempItemByZ();
                        tempItem.Hold = true;
                    }
                }
                else
                {
                    // The first straightening in hold mode, or any straightening outside it, tests
                    // Z first, then XY mode, then the angle.
                    Point revisePoint = ReviseBasePoint;
                    if (IsZVectorRevise(revisePoint, false))
                    {
                        ReviseTempItemByZ();
                    }
                    else if (XYReviseMode)
                    {
                        ReviseTempItemByXY();
                    }
                    else if (!(NotReviseOfSearchPointFix && tempItem.SearchPointType == SearchPointType.Divide))
                    {
                        ReviseTempItemByAngle();
                    }
                }
                // The height panel applies after straightening: the base floor is always copied,
                // but Z is replaced by the panel height only when the viewport allows height
                // changes.
                if (!this.NotReviseByHeightPanel)
                {
                    if (this.Command.HeightPanel != null)
                    {
                        if (this.Command.HeightPanel.IsEnabledHeight)
                        {
                            if (tempItem.Viewport != null)
                            {
                                tempItem.BaseFloor = this.Command.HeightPanel.BaseFloor;
                                if (tempItem.Viewport.EnabledPointReviseHeight)
                                {
                                    // The new Z also becomes RevisePoint, so a later drag starts
                                    // from the height-adjusted position.
                                    tempItem.Point.Z = this.Command.HeightPanel.HeightFromZero;
                                    tempItem.RevisePoint = tempItem.Point;
                                    tempItem.Revised = true;
                                }
                            }
                        }
                    }
                }
                // A moved point no longer lies on the detected entity, so the entity and property
                // references are cleared before callbacks read them.
                if (tempItem.Revised)
                {
                    tempItem.Entity = null;
                    tempItem.PropertyName = string.Empty;
                }
            }
        }

        /// <summary>
        /// テンポラリ点情報に角度直線化を適応する
        /// </summary>
        private void ReviseTempItemByAngle()
        {
            Point revisePoint = ReviseBasePoint;
            double baseAngle = GetReviseBaseAngle(tempItem.Viewport);
            double anglePitch = ReviseAnglePitch;
            double lengthPitch;
            lengthPitch = ReviseLengthPitch;
            bool fixLengthMode = ReviseFixLengthMode;

            // A snapped point is first projected onto the work plane, and its length pitch is
            // cleared so the snapped distance from the base point is kept.
            if (tempItem.SearchPointType != SearchPointType.None)
            {
                ProjectTempItem();
                if (!ReviseAngleOnSearchPoint)
                {
                    // Angle steps still apply to intersections, and to other snaps when
                    // ReviseAngleOnSearchPoint is set; other snaps keep their exact direction.
                    if (tempItem.SearchPointType != SearchPointType.Intersect)
                    {
                        anglePitch = 0d;
                    }
                }
                lengthPitch = 0;
            }
            // A typed length replaces the pitch, whether the point is snapped or free.
            if (fixLengthMode)
            {
                lengthPitch = ReviseFixLength;
            }
            lastReviseFlag = 1;
            RevisePointInfo info = RevisePoint.GetRevisePointInfo(tempItem.Viewport, revisePoint, tempItem.Point, baseAngle, anglePitch, lengthPitch, fixLengthMode, ViewportReviseOnPaper);
            // holdAngle is stored even when the point is not moved, so hold mode can lock onto the
            // direction just shown.
            holdAngle = info.HoldAngle;
            reviseInfoText = info.GetToolTipText();
            tempItem.InputKey = fixLengthMode;
            // With both pitches 0, for example a snapped endpoint whose angle pitch was cleared,
            // the tooltip text is updated but the computed point is not applied.
            if (anglePitch != 0d || lengthPitch != 0d)
            {
                tempItem.RevisePoint = info.Point;
                if (tempItem.Point != tempItem.RevisePoint)
                {
                    tempItem.Revised = true;
                    tempItem.Point = tempItem.RevisePoint;
                }
            }
        }

        /// <summary>
        /// テンポラリ点情報をホールド角度情報に基づいて修正する
        /// </summary>
        /// <param name="angle">ホールド角度</param>
        private void ReviseTempItemByFixAngle(double angle)
        {
            // The same inputs as angle straightening are used, except that the angle comes from
            // the argument instead of an angle pitch.
            Point revisePoint = ReviseBasePoint;
            double baseAngle = GetReviseBaseAngle(tempItem.Viewport);
            double lengthPitch = ReviseLengthPitch;
            bool fixLengthMode = ReviseFixLengthMode;
            if (tempItem.SearchPointType != SearchPointType.None)
            {
                ProjectTempItem();
                lengthPitch = 0;
            }
            if (fixLengthMode)
            {
                lengthPitch = ReviseFixLength;
            }
            lastReviseFlag = 1;
            RevisePointInfo info = RevisePoint.GetRevisePointInfoByHold(tempItem.Viewport, revisePoint, tempItem.Point, baseAngle, angle, lengthPitch, fixLengthMode, ViewportReviseOnPaper);
            reviseInfoText = info.GetToolTipText();
            // The hold-angle result is always applied, so the point is moved onto the held
            // direction even when both pitches are 0.
            tempItem.RevisePoint = info.Point;
            tempItem.InputKey = fixLengthMode;
            if (tempItem.Point != tempItem.RevisePoint)
            {
                tempItem.Revised = true;
                tempItem.Point = tempItem.RevisePoint;
            }
        }

        /// <summary>
        /// テンポラリ点情報にXY直線化を適応する
        /// </summary>
        private void ReviseTempItemByXY()
        {
            Point revisePoint = ReviseBasePoint;
            double baseAngle = GetReviseBaseAngle(tempItem.Viewport);
            double lengthPitchX = ReviseLengthPitchX;
            double lengthPitchY = ReviseLengthPitchY;
            bool fixLengthMode = ReviseFixLengthMode;
            // As with the angle, a snapped point is projected and keeps its exact X and Y
            // distances.
            if (tempItem.SearchPointType != SearchPointType.None)
            {
                ProjectTempItem();
                lengthPitchX = 0;
                lengthPitchY = 0;
            }
            if (fixLengthMode)
            {
                lengthPitchX = ReviseFixLengthX;
                lengthPitchY = ReviseFixLengthY;
            }
            lastReviseFlag = 2;
            RevisePointInfoByXY info = RevisePoint.GetRevisePointInfoByXY(tempItem.Viewport, revisePoint, tempItem.Point, baseAngle, lengthPitchX, lengthPitchY, fixLengthMode, ViewportReviseOnPaper);
            reviseInfoText = info.GetToolTipText();
            // The axis and the two component vectors are kept for drawing and for the first XY
            // drag.
            reviseAxis = info.Axis;
            reviseVectorX = info.VectorX;
            reviseVectorY = info.VectorY;
            tempItem.InputKey = fixLengthMode;
            // When both pitches are 0 the point is not moved, but the vectors and tooltip text
            // above are still updated.
            if (lengthPitchX != 0d || lengthPitchY != 0d)
            {
                tempItem.RevisePoint = info.Point;
                if (tempItem.Point != tempItem.RevisePoint)
                {
                    tempItem.Revised = true;
                    tempItem.Point = tempItem.RevisePoint;
                }
            }
        }

        /// <summary>
        /// テンポラリ点情報にZ直線化を適応する
        /// </summary>
        private void ReviseTempItemByZ()
        {
            if (tempItem.Viewport != null)
            {
                Point revisePoint = ReviseBasePoint;
                bool fixLengthMode = ReviseFixLengthMode;
                Point p;
                double length;
                p = new Point();
                // A snapped point keeps its own height: only the Z difference to the base point is
                // used, and the result sits straight above or below the base point.
                if (tempItem.SearchPointType != SearchPointType.None)
                {
                    if (fixLengthMode)
                    {
                        // A typed length takes its sign from the snapped height; with a base Z of
                        // 0, a snap below it and a typed 300, the point lands at Z -300.
                        if (tempItem.RevisePoint.Z >= revisePoint.Z)
                        {
                            length = ReviseFixLength;
                        }
                        else
                        {
                            length = -ReviseFixLength;
                        }
                    }
                    else
                    {
                        length = Calc.Round(tempItem.RevisePoint.Z - revisePoint.Z);
                    }
                    p = revisePoint;
                    p.Z += length;

                    // The snapped height is recorded as a projection result, with no plane axis.
                    reviseProject = true;
                    projectAxis = Math.View.Axis.None;
                    projectBeforePoint = tempItem.RevisePoint;
                    projectAfterPoint = p;
                }
                else
                {
                    // A free cursor is projected onto the vertical line through the base point,
                    // and the height difference is stepped by the length pitch.
                    double pitch = ReviseLengthPitch;
                    Point unitVector = Point.ZVector;
                    Point point = revisePoint + unitVector;
                    p = tempItem.Viewport.ProjectPointToLine(revisePoint, point, tempItem.RevisePoint);
                    if (fixLengthMode)
                    {
                        if (p.Z >= revisePoint.Z)
                        {
                            length = ReviseFixLength;
                        }
                        else
                        {
                            length = -ReviseFixLength;
                        }
                    }
                    else
                    {
                        length = Calc.Revise(p.Z - revisePoint.Z, pitch);
                    }
                    p = revisePoint;
                    p.Z += length;
                }
                // The "0.##" format shows at most two decimals; a length of 12.5 is shown as
                // "Z：12.5 mm".
                reviseInfoText = string.Format("Z：{0:0.##} mm", length);
                lastReviseFlag = 3;
                tempItem.RevisePoint = p;
                tempItem.InputKey = fixLengthMode;
                if (tempItem.Point != tempItem.RevisePoint)
                {
                    tempItem.Revised = true;
                    tempItem.Point = tempItem.RevisePoint;
                }
            }
        }

        /// <summary>
        /// テンポラリ点情報に直線化をしない設定を適応する
        /// </summary>
        void ReviseTempItemByNone()
        {
            if (!NotProjectRevise && Application.SelectPointSettings.ProjectRevise && EnabledReviseBasePoint && !addAdditionalPointMode && tempItem.SearchPointType != SearchPointType.None)
            {
                ProjectTempItem();
            }
        }

        /// <summary>
        /// テンポラリ点情報を投影する
        /// </summary>
        void ProjectTempItem()
        {
            Viewport viewport = tempItem.Viewport;
            if (viewport != null)
            {
                if (!viewport.PointReviseOnPaper && !ViewportReviseOnPaper)
                {
                    projectBeforePoint = tempItem.Point;

                    // 投影位置を作業平面に設定
                    Point revisePoint = ReviseBasePoint;
                    tempItem.ProjectPoint = tempItem.Viewport.ProjectPointToBasePlane(revisePoint, tempItem.ProjectPoint);

                    projectAfterPoint = tempItem.ProjectPoint;
                    projectAxis = tempItem.Viewport.BaseAxis;
                    reviseProject = true;
                }
                else // 作業平面が存在しない場合
                {
                    // 投影位置を図面平面に設定
                    Point revisePoint = ReviseBasePoint;
                    tempItem.ProjectPoint = tempItem.Viewport.ProjectPoint(revisePoint, tempItem.ProjectPoint);
                }
            }
            else // 図面平面の場合
            {
                // 投影位置を図面に高さに設定
                Point revisePoint = ReviseBasePoint;
                tempItem.ProjectPoint.Z = revisePoint.Z;
            }
            if (tempItem.Point != tempItem.ProjectPoint)
            {
                tempItem.Projected = true;
                tempItem.RevisePoint = tempItem.ProjectPoint;
                tempItem.Point = tempItem.RevisePoint;
            }
        }

        /// <summary>
        /// テンポラリ点情報に指定方向と距離をドラッグオフセットを適応する
        /// </summary>
        /// <param name="value">距離情報</param>
        /// <param name="vector">方向情報</param>
        void DragTempItem(double value, Point vector)
        {
            // The offset is always added to RevisePoint, the snapped or straightened position, so
            // repeated slider changes replace the offset instead of adding to it.
            Point offsetVector = vector * value;
            dragMoveVector = offsetVector;
            dragMoveInfoText = "";
            if (value == 0d)
            {
                // A value of 0 returns the point to its undragged position without marking it as
                // moved.
                tempItem.Point = tempItem.RevisePoint;
            }
            else
            {
                // For a value of 250 and a vector of (1,0,0), the point becomes RevisePoint plus
                // (250,0,0).
                Point point = tempItem.RevisePoint + dragMoveVector;
                tempItem.Point = point;
                tempItem.Moved = true;
                tempItem.InputKey = true;
            }
        }

        /// <summary>
        /// テンポラリ点情報にZベクトルを適用してドラッグオフセットを適応する
        /// </summary>
        /// <param name="zValue">Z距離情報</param>
        void DragTempItem(double zValue)
        {
            // dragUnitVectorZ already holds the sign from the last Z drag, so the slider value is
            // a distance along that direction; after a downward drag, 100 means 100 lower.
            Point offsetVector = dragUnitVectorZ * zValue;
            dragMoveVectorZ = offsetVector;
            dragMoveInfoText = "";
            if (zValue == 0)
            {
                tempItem.Point = tempItem.RevisePoint;
            }
            else
            {
                Point point = tempItem.RevisePoint + dragMoveVectorZ;
                tempItem.Point = point;
                tempItem.Moved = true;
                tempItem.InputKey = true;
            }
        }

        /// <summary>
        /// テンポラリ点情報にXY直線化ドラッグオフセットを適応する
        /// </summary>
        /// <param name="xValue">X直線の距離情報</param>
        /// <param name="yValue">Y直線の距離情報</param>
        void DragTempItem(double xValue, double yValue)
        {
            // Each slider value scales its own axis unit vector, and both offsets are added to
            // RevisePoint.
            Point offsetVectorX = dragUnitVectorX * xValue;
            dragMoveVectorX = offsetVectorX;
            Point offsetVectorY = dragUnitVectorY * yValue;
            dragMoveVectorY = offsetVectorY;
            dragMoveInfoText = "";
            // Only when both values are 0 is the point restored; one zero axis still moves along
            // the other.
            if (xValue == 0d && yValue == 0d)
            {
                tempItem.Point = tempItem.RevisePoint;
            }
            else
            {
                Point point = tempItem.RevisePoint + dragMoveVectorX + dragMoveVectorY;
                tempItem.Point = point;
                tempItem.Moved = true;
                tempItem.InputKey = true;
            }
        }

        /// <summary>
        /// テンポラリの頂点にドラッグの情報を適応する
        /// </summary>
        void DragTempItem()
        {
            // A drag needs an active panel and a valid temporary point.
            if (ActiveDrawingPanel != null && IsEnabledTempItem())
            {
                int lastFlag = this.lastDragFlag;
                this.lastDragFlag = 0;
                // A hold-angle revise limits the drag to that angle before any other rule is
                // checked.
                if (dragHold)
                {
                    DragTempItemByFixAngle(dragHoldAngle);
                }
                else
                {
                    // In hold mode, a new drag adopts an XY or Z revise so it keeps the same
                    // constraint; a plain angle revise is not adopted here.
                    if (HoldMode && lastFlag == 0)
                    {
                        switch (lastReviseFlag)
                        {
                            case 2:
                            case 3:
                                lastFlag = lastReviseFlag;
                                break;
                        }
                    }
                    // Without a hold, a drag near the Z line through the snapped point moves
                    // vertically, and any other drag moves in XY.
                    if (HoldMode && lastFlag != 0)
                    {
                        if (lastFlag == 2)
                        {
                            DragTempItemByXY();
                        }
                        else if (lastFlag == 3)
                        {
                            DragTempItemByZ();
                        }
                    }
                    else if (IsZVectorRevise(tempItem.SearchPoint, true))
                    {
                        DragTempItemByZ();
                    }
                    else
                    {
                        DragTempItemByXY();
                    }
                }
                // A dragged point no longer matches the snapped entity, so the entity references
                // are dropped, as in ReviseTempItem.
                if (tempItem.Moved)
                {
                    tempItem.Entity = null;
                    tempItem.PropertyName = string.Empty;
                }
            }
        }

        /// <summary>
        /// テンポラリの頂点に角度方向限定のドラッグ情報を適応する
        /// </summary>
        /// <param name="angle">方向限定の角度</param>
        void DragTempItemByFixAngle(double angle)
        {
            Point offset = Point.Empty;
            dragMoveVector = offset;
            double baseAngle = GetReviseBaseAngle(tempItem.Viewport);
            double pitch;
            if (GetSelectDrawingMode() == DrawingMode.Layout)
            {
                pitch = Application.SelectPointSettings.DragPitchPaper;
            }
            else
            {
                pitch = Application.SelectPointSettings.DragPitchModel;
            }
            Point revisePoint = ReviseBasePoint;
            // The offset from the base point to the revised point is passed in, so the drag info
            // can work from where the point already sits along the held direction.
            Point offsetVector = tempItem.RevisePoint - revisePoint;
            Point searchPoint = tempItem.SearchPoint;
            System.Drawing.Point mousePoint = ActiveMousePoint;
            // The cursor is converted from window to paper and then to model coordinates. It is
            // then placed on the work plane, or on the view plane when straightening on paper,
            // through the snapped point.
            Point point = ActiveDrawingPanel.PointToPaper(mousePoint);
            Viewport viewport = tempItem.Viewport;
            if (viewport != null)
            {
                point = viewport.PointToModel(point);
                if (!(tempItem.Viewport.PointReviseOnPaper || ViewportReviseOnPaper))
                {
                    point = tempItem.Viewport.ProjectPointToBasePlaneOnPaper(searchPoint, point);
                }
                else
                {
                    point = tempItem.Viewport.ProjectPoint(searchPoint, point);
                }
            }
            lastDragFlag = 1;
            HoldDragPointInfo info = RevisePoint.GetDragPointInfoByHold(tempItem.Viewport, searchPoint, point, offsetVector, baseAngle, angle, pitch, ViewportReviseOnPaper);
            dragMoveInfoText = info.GetToolTipText();
            dragMoveVector = info.Vector;
            dragUnitVector = info.UnitVector;
            // A zero drag length keeps the point at its revised position and leaves it unmarked as
            // moved.
            if (info.Length == 0)
            {
                tempItem.Point = tempItem.RevisePoint;
            }
            else
            {
                point = tempItem.RevisePoint + info.Vector;
                tempItem.Point = point;
                tempItem.Moved = true;
                tempItem.InputKey = true;
            }
        }

        /// <summary>
        /// テンポラリ点情報にXY直線化ドラッグオフセットを適応する
        /// </summary>
        private void DragTempItemByXY()
        {
            // Both offsets start empty, so the outcome of an earlier drag is not reused.
            Point offsetVectorX = Point.Empty;
            dragMoveVectorX = offsetVectorX;
            Point offsetVectorY = Point.Empty;
            dragMoveVectorY = offsetVectorY;
            double baseAngle = GetReviseBaseAngle(tempItem.Viewport);
            double pitch;
            if (GetSelectDrawingMode() == DrawingMode.Layout)
            {
                pitch = Application.SelectPointSettings.DragPitchPaper;
            }
            else
            {
                pitch = Application.SelectPointSettings.DragPitchModel;
            }
            // The tolerance starts as a 10-unit circle scaled by DpiHelper and becomes a paper
            // distance by dividing by the panel scale. If ToDevice returns 10 and the panel scale
            // is 2, the tolerance is 5 paper units.
            const float circleSize = 10;
            int size = Application.DpiHelper.ToDevice((int)circleSize);
            double toleranceLength = size / ActiveDrawingPanel.Scale;
            Point searchPoint = tempItem.SearchPoint;
            System.Drawing.Point mousePoint = ActiveMousePoint;
            Point point = ActiveDrawingPanel.PointToPaper(mousePoint);
            Viewport viewport = tempItem.Viewport;
            if (viewport != null)
            {
                point = viewport.PointToModel(point);
                viewport = tempItem.Viewport;
                // Inside a viewport the tolerance is divided again by the viewport scale to reach
                // model units; with a scale of 0.01, 5 paper units become 500.
                toleranceLength = toleranceLength / viewport.Scale;
                if (!(viewport.PointReviseOnPaper || ViewportReviseOnPaper))
                {
                    point = tempItem.Viewport.ProjectPointToBasePlaneOnPaper(searchPoint, point);
                }
                else
                {
                    point = tempItem.Viewport.ProjectPoint(searchPoint, point);
                }
            }
            lastDragFlag = 2;
            // The unit vectors stored from this result are what the slider later uses to apply
            // typed X and Y values.
            DragPointInfo info = RevisePoint.GetDragPointInfo(tempItem.Viewport, searchPoint, point, baseAngle, pitch, toleranceLength, ViewportReviseOnPaper);
            dragMoveInfoText = info.GetToolTipText();
            dragAxis = info.Axis;
            dragMoveVectorX = info.VectorX;
            dragMoveVectorY = info.VectorY;
            dragUnitVectorX = info.UnitVectorX;
            dragUnitVectorY = info.UnitVectorY;
            // When both lengths are 0, the point stays at RevisePoint.
            if (info.LengthX == 0 && info.LengthY == 0)
            {
                tempItem.Point = tempItem.RevisePoint;
            }
            else
            {
                point = tempItem.RevisePoint + info.VectorX + info.VectorY;
                tempItem.Point = point;
                tempItem.Moved = true;
                tempItem.InputKey = true;
            }
        }

        /// <summary>
        /// テンポラリ点情報にZベクトルのドラッグオフセットを適応する
        /// </summary>
        private void DragTempItemByZ()
        {
            Point offsetVectorZ = Point.Empty;
            dragMoveVectorZ = offsetVectorZ;
            double pitch;
            if (GetSelectDrawingMode() == DrawingMode.Layout)
            {
                pitch = Application.SelectPointSettings.DragPitchPaper;
            }
            else
            {
                pitch = Application.SelectPointSettings.DragPitchModel;
            }
            Point searchPoint = tempItem.SearchPoint;
            System.Drawing.Point mousePoint = ActiveMousePoint;
            Point point = ActiveDrawingPanel.PointToPaper(mousePoint);
            Viewport viewport = tempItem.Viewport;
            // Without a viewport nothing is computed, and dragMoveVectorZ stays empty, so the
            // point stays at RevisePoint.
            if (viewport != null)
            {
                point = viewport.PointToModel(point);
                Point unitVector = Point.ZVector;
                Point linePoint = searchPoint + unitVector;
                // The cursor is projected onto the vertical line through the snapped point, and
                // the height difference is stepped by the drag pitch.
                point = tempItem.Viewport.ProjectPointToLine(searchPoint, linePoint, point);
                double value = Calc.Revise(point.Z - searchPoint.Z, pitch);
                Point offsetVector = Point.ZVector * value;
                dragMoveVectorZ = offsetVector;
                // The unit vector takes the sign of the value, so the slider later shows a
                // positive distance; a zero value leaves dragUnitVectorZ as it was.
                if (value > 0)
                {
                    Point unitVectorZ;
                    unitVectorZ = Point.ZVector;
                    dragUnitVectorZ = unitVectorZ;
                }
                else if (value < 0)
                {
                    Point unitVectorZ;
                    unitVectorZ = Point.ZVector * -1d;
                    dragUnitVectorZ = unitVectorZ;
                }
                dragMoveInfoText = string.Format("Z：{0:0.##} mm", value);
            }
            lastDragFlag = 3;
            Point one = Point.Empty;
            // An empty offset means no vertical movement, so the point goes back to RevisePoint.
            if (dragMoveVectorZ == one)
            {
                tempItem.Point = tempItem.RevisePoint;
            }
            else
            {
                point = tempItem.RevisePoint + dragMoveVectorZ;
                tempItem.Point = point;
                tempItem.Moved = true;
                tempItem.InputKey = true;
            }
        }

        /// <summary>
        /// 指定距離がZベクトル直線化の位置かを判定する
        /// </summary>
        /// <param name="point">指定位置</param>
        /// <param name="drag">ドラッグ中の場合にはtrue</param>
        /// <returns>指定距離がZベクトル直線化の位置の場合にはtrue</returns>
        bool IsZVectorRevise(Point point, bool drag)
        {
            // Z straightening needs an active panel, a viewport that allows it, and work-plane
            // mode; in paper mode the result is false.
            if (this.ActiveDrawingPanel == null)
            {
                return false;
            }
            Point p1, p2;
            Viewport viewport = tempItem.Viewport;
            if (viewport == null)
            {
                return false;
            }
            if (!viewport.IsEnableZVectorRevise())
            {
                return false;
            }
            if (!tempItem.Viewport.PointReviseOnPaper && !ViewportReviseOnPaper)
            {
                // Picking and dragging have separate settings that enable the Z test.
                if (!drag)
                {
                    if (!Application.SelectPointSettings.ZRevise)
                    {
                        return false;
                    }
                }
                else
                {
                    if (!Application.SelectPointSettings.DragZRevise)
                    {
                        return false;
                    }
                }
                // The Z axis through the point is drawn on paper as the line from p1 to p2, and
                // the cursor is projected onto that line.
                p1 = tempItem.Viewport.PointToPaper(point);
                p2 = tempItem.Viewport.VectorToPaper(Point.ZVector) + p1;
                System.Drawing.Point mousePoint = ActiveMousePoint;
                Point mousePointInPaper = ActiveDrawingPanel.PointToPaper(mousePoint);
                Point linePoint = Line.ProjectXY(p1, p2, mousePointInPaper);
                double scale = ActiveDrawingPanel.Scale;
                // The paper distance is multiplied by the panel scale and cut to an integer before
                // being compared with 20. A distance of 15.7 gives 15 and counts as near the Z
                // line; 20.9 gives 20 and still counts.
                int value = (int)(mousePointInPaper.DistanceXY(linePoint) * scale);
                if (value > 20)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 点を選択した時の処理
        /// </summary>
        void Select()
        {
            // This local shadows the field and is used only when no valid temporary point exists;
            // the other branches use this.tempItem.
            SelectedPoint tempItem;
            if (IsEnabledTempItem())
            {
                // In additional-point mode, the point is stored as a helper instead of being
                // selected, and the mode ends after one point.
                if (addAdditionalPointMode)
                {
                    Point point = this.tempItem.Point;
                    this.additionalPoints.Add(point);
                    this.addAdditionalPointMode = false;
                    // Unless the snap mode is pinned, the search goes back to normal and the
                    // entity filter is cleared.
                    if (!Application.SelectPointSettings.SearchPointMaskPinned)
                    {
                        this.StartSearchMethod(SearchMethod.Normal);
                        this.searchEntityType = null;
                    }
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }
                    // The search is restarted and the saved point cleared, so the next update
                    // reports the point again.
                    ResetSearchPoint();
                    lastTempItem.Reset();
                    SetTempItem();
                    ReviseTempItem();
                }
                else if (CanSelect(this.tempItem) && OnSelectingPoint(this.tempItem))
                {
                    SelectedPoint item = new SelectedPoint();
                    // The stored item is a copy, because tempItem is overwritten on the next mouse
                    // update.
                    item.Copy(this.tempItem);
                    items.Add(item);
                    Point pointAdditional;
                    // When this setting is on, each picked point also becomes a helper point for
                    // later searches.
                    if (Application.SelectPointSettings.EnableAddAdditionalPointBySelect)
                    {
                        pointAdditional = item.Point;
                        additionalPoints.Add(pointAdditional);
                    }
                    // With a pinned snap mode, only a half-finished Divide or Cross pick is
                    // cleared, and the mode stays as it is.
                    if (Application.SelectPointSettings.SearchPointMaskPinned)
                    {
                        searchMethodLastItem.Reset();
                        searchMethodTempItem.Reset();
                    }
                    else
                    {
                        StartSearchMethod(SearchMethod.Normal);
                        searchEntityType = null;
                    }
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }
                    OnSelectChangedPoint();
                    // The temporary point is refreshed only while Command is still non-null after
                    // OnSelectChangedPoint.
                    if (Command != null)
                    {
                        ResetSearchPoint();
                        lastTempItem.Reset();
                        SetTempItem();
                        ReviseTempItem();
                    }
                }
            }
            else
            {
                // With no valid point, a click in Divide or Cross mode fixes the pending detection
                // as the first endpoint or line and clears the current detection.
                switch (searchMethod)
                {
                    case SearchMethod.Divide:
                    case SearchMethod.Cross:
                        tempItem = searchMethodTempItem;
                        if (tempItem.Layout != null)
                        {
                            searchMethodLastItem.Copy(tempItem);
                            searchMethodTempItem.Reset();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true unless CheckLayerAndBaseFloor is set and the command rejects the point's
        /// viewport, or its layout when there is no viewport. A point with neither is accepted.
        /// </summary>
        bool CanSelect(SelectedPoint tempItem)
        {
            if (CheckLayerAndBaseFloor)
            {
                Viewport viewport = tempItem.Viewport;
                if (viewport != null)
                {
                    if (!this.Command.CheckLayerAndBaseFloor(viewport))
                    {
                        return false;
                    }
                }
                else
                {
                    Layout layout = tempItem.Layout;
                    if (layout != null)
                    {
                        if (!this.Command.CheckLayerAndBaseFloor(layout))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// ドラッグの状況に応じて位置情報を更新し、関連情報を更新する
        /// </summary>
        void DragActiveMousePoint()
        {
            // Dragging uses the drag offset only: no new search is run, so the snapped point stays
            // the same while the mouse moves.
            DragTempItem();
            // The change test compares with the point saved by MouseDrag just before this call.
            if (IsChangedTempItem())
            {
                if (IsEnabledTempItem())
                {
                    OnMovePoint(tempItem);
                }
                else
                {
                    OnLeavePoint();
                }
            }
            // The status bar, tooltip and rubber band are refreshed even when the point did not
            // change, because the drag text may have changed.
            UpdateStatusBarPoint();
            UpdateToolTip();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
        }

        /// <summary>
        /// ドラッグ方向を変更して、ドラッグ位置を更新する
        /// </summary>
        /// <param name="value">距離情報</param>
        /// <param name="vector">方向情報</param>
        void ChangedDragValue(double value, Point vector)
        {
            // Applies a value typed into the slider for a direction-limited drag, then notifies
            // and redraws in the same order as a mouse update.
            DragTempItem(value, vector);
            if (IsChangedTempItem())
            {
                if (IsEnabledTempItem())
                {
                    OnMovePoint(tempItem);
                }
                else
                {
                    OnLeavePoint();
                }
            }
            UpdateStatusBarPoint();
            UpdateToolTip();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
        }

        /// <summary>
        /// Zベクトルの方向で、ドラッグ位置を更新する
        /// </summary>
        /// <param name="zValue">Z距離情報</param>
        void ChangedDragValue(double zValue)
        {
            // Applies a typed vertical distance along the last Z drag direction, then notifies and
            // redraws.
            DragTempItem(zValue);
            if (IsChangedTempItem())
            {
                if (IsEnabledTempItem())
                {
                    OnMovePoint(tempItem);
                }
                else
                {
                    OnLeavePoint();
                }
            }
            UpdateStatusBarPoint();
            UpdateToolTip();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
        }

        /// <summary>
        /// XY直線，ドラッグ方向を変更して、ドラッグ位置を更新する
        /// </summary>
        /// <param name="xValue">X直線の距離情報</param>
        /// <param name="yValue">Y直線の距離情報</param>
        void ChangedDragValue(double xValue, double yValue)
        {
            // Applies typed X and Y distances along the last XY drag axes, then notifies and
            // redraws.
            DragTempItem(xValue, yValue);
            if (IsChangedTempItem())
            {
                if (IsEnabledTempItem())
                {
                    OnMovePoint(tempItem);
                }
                else
                {
                    OnLeavePoint();
                }
            }
            UpdateStatusBarPoint();
            UpdateToolTip();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
        }

        /// <summary>
        /// テンポラリ点を次の参照点に変更する
        /// </summary>
        void NextTempItem()
        {
            // Cycling to another detected point is blocked during a drag, because the drag offset
            // is tied to the current snapped point.
            if (SearchSearchPoint != null && !dragBegin)
            {
                // The next candidate is chosen, then set and straightened exactly as on a mouse
                // move.
                NextSearchPoint();
                SetTempItem();
                ReviseTempItem();
                if (IsChangedTempItem())
                {
                    if (IsEnabledTempItem())
                    {
                        OnMovePoint(tempItem);
                    }
                    else
                    {
                        OnLeavePoint();
                    }
                }
                UpdateStatusBarPoint();
                UpdateToolTip();
                if (ActiveDrawingPanel != null)
                {
                    ActiveDrawingPanel.SetRedrawRubber();
                }
            }
        }

        /// <summary>
        /// テンポラリ点を前の参照点に変更する
        /// </summary>
        void PrevTempItem()
        {
            if (SearchSearchPoint != null && !dragBegin)
            {
                // Same as NextTempItem, but moving to the previous candidate.
                PrevSearchPoint();
                SetTempItem();
                ReviseTempItem();
                if (IsChangedTempItem())
                {
                    if (IsEnabledTempItem())
                    {
                        OnMovePoint(tempItem);
                    }
                    else
                    {
                        OnLeavePoint();
                    }
                }
                UpdateStatusBarPoint();
                UpdateToolTip();
                if (ActiveDrawingPanel != null)
                {
                    ActiveDrawingPanel.SetRedrawRubber();
                }
            }
        }

        /// <summary>
        /// 前の選択点を戻す
        /// </summary>
        void BackItem()
        {
            // Only the last selected point is removed, and the subclass is told that the selection
            // changed.
            if (items.Count > 0)
            {
                int index = items.Count - 1;
                items.RemoveAt(index);
                OnSelectChangedPoint();
            }
        }

        /// <summary>
        /// 選択点を解除する
        /// </summary>
        void ClearItem()
        {
            // The subclass is notified only when something was actually cleared.
            if (items.Count > 0)
            {
                items.Clear();
                OnSelectChangedPoint();
            }
        }

        /// <summary>
        /// ステータスバーの位置情報を更新する
        /// </summary>
        void UpdateStatusBarPoint()
        {
            // The status bar shows the straightened point when one exists; otherwise
            // SetStatusBarPointText is called with no arguments.
            if (IsEnabledTempItem())
            {
                SelectedPoint item = tempItem;
                Viewport viewport = item.Viewport;
                SetStatusBarPointText(GetSelectDrawingMode(), viewport, item.Point);
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// 情報表示領域情報を更新する
        /// </summary>
        void UpdateToolTip()
        {
            // The tooltip is not touched while the slider is open.
            if (ActiveDrawingPanel != null && dragValuesBar == null)
            {
                string toolTip = string.Empty;
                if (IsEnabledTempItem())
                {
                    if (!string.IsNullOrEmpty(toolTip))
                    {
                        toolTip = toolTip + "\n";
                    }
                    // Straightening and search text come first. Below it goes one mode line: the
                    // helper-point label, the subclass text, or the height.
                    toolTip = toolTip + GetToolTipText();
                    if (addAdditionalPointMode)
                    {
                        if (!string.IsNullOrEmpty(toolTip))
                        {
                            toolTip = toolTip + "\n";
                        }
                        toolTip = toolTip + "補助点の追加";
                    }
                    else if (!string.IsNullOrEmpty(ToolTipText))
                    {
                        if (!string.IsNullOrEmpty(toolTip))
                        {
                            toolTip = toolTip + "\n";
                        }
                        toolTip = toolTip + ToolTipText;
                    }
                    else if (!HideHeightOfToolTip && GetSelectDrawingMode() == DrawingMode.Model)
                    {
                        if (!string.IsNullOrEmpty(toolTip))
                        {
                            toolTip = toolTip + "\n";
                        }
                        // With the height panel in use, the height is shown relative to the
                        // point's base floor; otherwise the plain Z position text is shown.
                        if (!NotReviseByHeightPanel && this.Command.HeightPanel != null)
                        {
                            SelectedPoint item1 = tempItem;
                            string baseFloor;
                            double value = item1.Point.Z;
                            baseFloor = item1.BaseFloor;
                            toolTip = toolTip + Database.FloorHeightSetting.GetHeightText(baseFloor, value);
                        }
                        else
                        {
                            SelectedPoint item = tempItem;
                            toolTip = toolTip + Database.FloorHeightSetting.GetZPositionText(item.Point);
                        }
                    }
                    // The hint for cycling to another detection is left out during a drag, when
                    // cycling is blocked.
                    if (!dragBegin)
                    {
                        string message = GetNextSearchMessage();
                        if (!string.IsNullOrEmpty(message))
                        {
                            toolTip = toolTip + "\n";
                            toolTip = toolTip + message;
                        }
                    }
                }
                else if (searchMethod == SearchMethod.Divide)
                {
                    string pointName = GetSearchPointName();
                    if (!string.IsNullOrEmpty(pointName))
                    {
                        toolTip = pointName;
                        string message = GetNextSearchMessage();
                        if (!string.IsNullOrEmpty(message))
                        {
                            toolTip = pointName + "\n";
                            toolTip = toolTip + message;
                        }
                    }
                }
                // The command's own text is appended after a blank line, even when there is no
                // point.
                string commandTextText = Command.GetToolTipText();
                if (!string.IsNullOrEmpty(commandTextText))
                {
                    if (!string.IsNullOrEmpty(toolTip))
                    {
                        toolTip = toolTip + "\n\n";
                    }
                    toolTip = toolTip + commandTextText;
                }
                if (!string.IsNullOrEmpty(toolTip))
                {
                    // The tooltip is not shown while the command reports IsShowContext, but it is
                    // not hidden either.
                    if (!this.Command.IsShowContext)
                    {
                        ActiveDrawingPanel.ShowToolTip(toolTip);
                    }
                }
                else
                {
                    // An empty text hides any tooltip left from the previous update.
                    ActiveDrawingPanel.HideToolTip();
                }
            }
        }

        /// <summary>
        /// 等分の情報を表示する
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="graphics">グラフィックス</param>
        private void DrawSearchMethod(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Draws only on the active panel, and only for Divide mode once both endpoints are
            // known.
            if (this.ActiveDrawingPanel == drawingPanel && IsEnabledTempItem())
            {
                if (searchMethod == SearchMethod.Divide)
                {
                    SelectedPoint lastItem = searchMethodLastItem;
                    if (lastItem.Layout != null)
                    {
                        SelectedPoint tempItem = searchMethodTempItem;
                        if (tempItem.Layout != null)
                        {
                            Point p1 = lastItem.Point;
                            Point p2 = tempItem.Point;
                            Point p3 = this.tempItem.SearchPoint;
                            Viewport viewport = tempItem.Viewport;
                            if (viewport != null)
                            {
                                // All three points are converted to paper through viewports, so
                                // they can share the window conversion below.
                                p1 = viewport.PointToPaper(p1);
                                p2 = searchMethodTempItem.Viewport.PointToPaper(p2);
                                p3 = searchMethodTempItem.Viewport.PointToPaper(p3);
                            }
                            using (Pen pen = new Pen(Application.SystemColors.Rubber))
                            {
                                // Any exception during conversion or drawing is swallowed, so a
                                // failure only skips this drawing.
                                try
                                {
                                    System.Drawing.Point tempPoint2 = drawingPanel.PointToWindow((Math.PointF)p2);
                                    System.Drawing.Point tempPoint1 = drawingPanel.PointToWindow((Math.PointF)p1);
                                    graphics.DrawLine(pen, tempPoint1, tempPoint2);
                                    Rectangle rect = new Rectangle();
                                    System.Drawing.Point p = drawingPanel.PointToWindow((Math.PointF)p3);
                                    // The 8 by 8 square is centered on the detected point by
                                    // moving its corner 4 units up and left.
                                    rect.Location = p;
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
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region 非公開メソッド（長さ固定入力）

        /// <summary>
        /// 長さ固定直線化モードをキャンセルにする
        /// </summary>
        void CancelFixLength()
        {
            // Leaves the straightened point as is; the next mouse update recomputes it without the
            // typed length.
            this.reviseFixLengthMode = false;
            this.reviseFixLength = string.Empty;
        }

        /// <summary>
        /// 長さ固定直線化モードをBackに従い解除する
        /// </summary>
        void BackFixLength()
        {
            if (this.reviseFixLengthMode)
            {
                this.reviseFixLengthMode = false;
                this.reviseFixLength = string.Empty;
                // The point is recomputed at once with search false, so the detection stays and
                // only the straightening changes.
                ChangedActiveMousePoint(false);
            }
        }

        /// <summary>
        /// 長さ固定直線化モードの入力値にキー入力文字を追加する
        /// </summary>
        /// <param name="key">キー入力文字</param>
        void AddFixLength(char key)
        {
            // The first typed key switches fixed-length mode on with empty text.
            if (!this.reviseFixLengthMode)
            {
                this.reviseFixLengthMode = true;
                this.reviseFixLength = string.Empty;
            }
            string lastValue = this.reviseFixLength;
            // Only the part after the last comma is counted. For "1200,3" the checked part is "3",
            // so each of the X and Y values can grow to 40 characters.
            int index = lastValue.LastIndexOf(',');
            if (index >= 0)
            {
                lastValue = lastValue.Remove(0, index + 1);
            }
            // Once the current part holds 40 characters, further keys beep and are dropped.
            if (lastValue.Length >= 40)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }
            this.reviseFixLength = this.reviseFixLength + key;
        }

        #endregion
        #region 非公開メソッド（等分点、共線点の処理）

        /// <summary>
        /// オブジェクトスナップモードに切り替える
        /// </summary>
        /// <param name="osnapType">対象情報</param>
        void StartSearchMethod(OSnapType osnapType)
        {
            // Changing the snap type drops any half-finished Divide or Cross pick.
            this.searchMethod = SearchMethod.OSnap;
            this.osnapType = osnapType;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();
        }

        /// <summary>
        /// 指定モードに切り替える
        /// </summary>
        /// <param name="searchMethod">抽出方法情報</param>
        void StartSearchMethod(SearchMethod searchMethod)
        {
            // Setting a method clears the snap type, so OSnap is meaningful only when entered
            // through the other overload.
            this.searchMethod = searchMethod;
            this.osnapType = OSnapType.None;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();
        }

        #endregion
        #region 非公開メソッド（外部検出線対象）

        /// <summary>
        /// 外部検出線対象指定をする
        /// </summary>
        /// <param name="entityType">外部検出線対象情報</param>
        void SetSearchEntityType(string entityType)
        {
            // A null value means no entity filter; Operation and Select use null for that case.
            searchEntityType = entityType;
        }

        /// <summary>
        /// 外部検出線対象指定だけをリセットする
        /// </summary>
        void ResetSearchEntityType()
        {
            searchEntityType = null;
        }

        #endregion
        #region 基底クラスのメソッドのオーバーライド

        /// <summary>
        /// 共線直線化ゴムバンド線を取得する（不要の場合には空を返す）
        /// </summary>
        /// <param name="viewport">表示領域情報</param>
        /// <returns>共線直線化ゴムバンド線情報</returns>
        protected override Line GetRubberCrossLine(Viewport viewport)
        {
            // The same hold and pitch rules as point straightening are applied, so the cross
            // previews the line the point will follow. Z and XY straightening give an empty line.
            if (!EnabledRubberCross)
            {
                return Line.Empty;
            }
            Line line;
            line = new Line();
            Point revisePoint = ReviseBasePoint;
            line.S = revisePoint;
            // The line runs from the base point to the cursor in paper coordinates. Inside a
            // viewport the cursor goes to model space and onto the work plane, or the view plane,
            // through the base point.
            Point point = ActivePaperPoint;
            line.E = point;
            if (viewport != null)
            {
                if (!viewport.PointReviseOnPaper && !ViewportReviseOnPaper)
                {
                    Point modelPoint = viewport.PointToModel(line.E);
                    Point projectPoint = viewport.ProjectPointToBasePlaneOnPaper(line.S, modelPoint);
                    line.E = projectPoint;
                }
                else
                {
                    Point modelPoint = viewport.PointToModel(line.E);
                    Point projectPoint = viewport.ProjectPoint(line.S, modelPoint);
                    line.E = projectPoint;
                }
            }
            bool holdRevised = false;
            if (HoldMode)
            {
                switch (lastReviseFlag)
                {
                    case 0:
                        break;
                    case 1:
                        {
                            bool viewportReviseOnPaper = ViewportReviseOnPaper;
                            double angle = holdAngle;
                            // A held angle is applied with no length pitch, so only the direction
                            // is fixed and the line ends at the cursor's projection.
                            RevisePointInfo info = RevisePoint.GetRevisePointInfoByHold(viewport, line.S, line.E, GetReviseBaseAngle(viewport), angle, 0d, false, viewportReviseOnPaper);
                            line.E = info.Point;
                        }
                        holdRevised = true;
                        break;
                    default:
                        // A held XY or Z constraint has no single direction, so no cross is drawn.
                        return Line.Empty;
                }
            }
            if (!holdRevised)
            {
                if (IsZVectorRevise(line.S, false))
                {
                    return Line.Empty;
                }
                if (XYReviseMode)
                {
                    return Line.Empty;
                }
                double anglePitch;
                anglePitch = ReviseAnglePitch;
                bool viewportReviseOnPaper2 = ViewportReviseOnPaper;
                // Outside hold mode, only the angle pitch is applied, to show the snapped
                // direction from the base point.
                RevisePointInfo info2 = RevisePoint.GetRevisePointInfo(viewport, line.S, line.E, GetReviseBaseAngle(viewport), anglePitch, 0d, false, viewportReviseOnPaper2);
                line.E = info2.Point;
            }
            if (viewport != null)
            {
                // The model-space line is rotated and scaled into paper coordinates for drawing.
                Matrix mat = viewport.ToPaperMatrix;
                line.Rotate(mat);
                line.Scale(viewport.Scale);
            }
            return line;
        }

        /// <summary>
        /// 基準点から見て参照点が水平垂直の制限指定での使用可能かを判定する
        /// </summary>
        /// <param name="viewport">参照点が所属する表示領域情報</param>
        /// <param name="searchPoint">参照点情報</param>
        /// <returns>使用可能な場合にはtrue</returns>
        protected override bool IsEnableSearchPoint(Viewport viewport, SearchPoint searchPoint)
        {
            // Snap points that cannot be parallel, and commands that do not straighten, are always
            // accepted.
            if (!searchPoint.EnableIsParallel)
            {
                return true;
            }
            if (!GetReviseMode())
            {
                return true;
            }
            Line line;
            line = new Line();
            Point revisePoint = ReviseBasePoint;
            line.S = revisePoint;
            line.E = searchPoint.Point;
            // In a layout, the base point is converted into the viewport's model space, so it
            // matches the search point.
            if (SearchDrawingMode == DrawingMode.Layout)
            {
                if (viewport != null)
                {
                    Point b = viewport.PointToModel(line.S);
                    line.S = b;
                }
            }
            bool holdRevised = false;
            if (HoldMode)
            {
                switch (lastReviseFlag)
                {
                    case 0:
                        break;
                    case 1:
                        {
                            // For a held angle, the search point is projected as in
                            // GetRubberCrossLine before the held direction is applied.
                            if (viewport != null)
                            {
                                if (!viewport.PointReviseOnPaper && !ViewportReviseOnPaper)
                                {
                                    Point projectPoint = viewport.ProjectPointToBasePlaneOnPaper(line.S, line.E);
                                    line.E = projectPoint;
                                }
                                else
                                {
                                    Point projectPoint = viewport.ProjectPoint(line.S, line.E);
                                    line.E = projectPoint;
                                }
                            }
                            bool viewportReviseOnPaper = ViewportReviseOnPaper;
                            double angle = holdAngle;
                            RevisePointInfo info = RevisePoint.GetRevisePointInfoByHold(viewport, line.S, line.E, GetReviseBaseAngle(viewport), angle, 0d, false, viewportReviseOnPaper);
                            line.E = info.Point;
                        }
                        holdRevised = true;
                        break;
                    case 2:
                        // An XY hold has no single direction to compare with, so the point is
                        // accepted.
                        return true;
                    case 3:
                        {
                            // A Z hold is tested against a unit line straight up from the base
                            // point.
                            line.E = line.S;
                            line.E.Z += 1;
                        }
                        holdRevised = true;
                        break;
                    default:
                        // Any other flag leaves the line from the base point to the search point
                        // unchanged.
                        holdRevised = true;
                        break;
                }
            }
            if (!holdRevised)
            {
                if (IsZVectorRevise(line.S, false))
                {
                    // Near the Z line, the vertical direction is used, as for a Z hold.
                    line.E = line.S;
                    line.E.Z += 1;
                }
                else
                {
                    if (XYReviseMode)
                    {
                        return true;
                    }
                    if (viewport != null)
                    {
                        if (!viewport.PointReviseOnPaper && !ViewportReviseOnPaper)
                        {
                            Point projectPoint = viewport.ProjectPointToBasePlaneOnPaper(line.S, line.E);
                            line.E = projectPoint;
                        }
                        else
                        {
                            Point projectPoint = viewport.ProjectPoint(line.S, line.E);
                            line.E = projectPoint;
                        }
                    }
                    double anglePitch;
                    anglePitch = ReviseAnglePitch;
                    bool viewportReviseOnPaper2 = ViewportReviseOnPaper;
                    RevisePointInfo info2 = RevisePoint.GetRevisePointInfo(viewport, line.S, line.E, GetReviseBaseAngle(viewport), anglePitch, 0d, false, viewportReviseOnPaper2);
                    line.E = info2.Point;
                }
            }
            if (viewport != null)
            {
                Matrix mat = viewport.ToPaperMatrix;
                line.Rotate(mat);
                line.Scale(viewport.Scale);
            }
            // The point is rejected when IsParallel reports the search point as parallel to the
            // straightening line.
            return (!searchPoint.IsParallel(line));
        }

        /// <summary>
        /// 参照点として扱う補助点情報を取得する
        /// </summary>
        /// <returns>補助点情報</returns>
        protected override PointArray GetAdditionalPoint()
        {
            // The live array is returned, so the base class search sees helper points as soon as
            // they are added.
            return additionalPoints;
        }

        /// <summary>
        /// 指定した位置が選択可能かどうかを判定する
        /// </summary>
        /// <param name="tempItem">テンポラリの頂点情報</param>
        /// <returns>指定した位置が選択可能な場合にはtrue</returns>
        protected virtual bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // Accepts every point by default; a subclass can refuse a point before it is added to
            // the list.
            return true;
        }

        /// <summary>
        /// ツールチップ情報を取得する
        /// </summary>
        /// <returns>ツールチップ情報</returns>
        protected virtual string GetToolTipText()
        {
            // Straightening text comes first and the detection name follows in brackets; with
            // texts A and B the result is "A 〔B〕". When the straightening text is empty, only the
            // name is used.
            StringBuilder sb = new StringBuilder();
            sb.Append(reviseInfoText);
            string searchName = GetSearchPointName();
            if (!string.IsNullOrEmpty(searchName))
            {
                if (sb.Length == 0)
                {
                    sb.Append(searchName);
                }
                else
                {
                    string rightText;
                    rightText = "〕";
                    sb.Append(" 〔" + searchName + rightText);
                }
            }
            // During a drag with a known constraint, the drag text is appended, giving "A 〔B〕 +( C
            // )".
            if (dragBegin)
            {
                if (lastDragFlag != 0)
                {
                    sb.Append(" +( ");
                    sb.Append(dragMoveInfoText);
                    sb.Append(" )");
                }
            }
            return sb.ToString();
        }

        #endregion
        #region 各種メソッド

        /// <summary>
        /// 直線化を再初期化する
        /// </summary>
        protected void ResetRevise()
        {
            // Only the display is cleared; the temporary point and the flags keep their values.
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// 指定インデックスの選択領域を削除する
        /// </summary>
        /// <param name="index">対象インデックスを指定する</param>
        protected void RemoveSelectedPoint(int index)
        {
            if (index < 0)
            {
                // A negative index means the last point; -1 with three points removes index 2, and
                // with no points nothing is removed.
                index = items.Count - 1;
            }
            if (index >= 0 && index < items.Count)
            {
                items.RemoveAt(index);
            }
            // The search method is reset unless pinned, even when nothing was removed, and
            // OnSelectChangedPoint is not called here.
            if (!Application.SelectPointSettings.SearchPointMaskPinned)
            {
                StartSearchMethod(SearchMethod.Normal);
                searchEntityType = null;
            }
        }

        /// <summary>
        /// 選択領域をクリアする
        /// </summary>
        /// <param name="resetSearchMethod">検出方法を初期化する場合にはtrueを指定する</param>
        protected void ClearSelectedPoint(bool resetSearchMethod)
        {
            // The subclass is not notified; callers that need a refresh call it themselves.
            items.Clear();
            if (resetSearchMethod)
            {
                StartSearchMethod(SearchMethod.Normal);
                searchEntityType = null;
            }
        }

        /// <summary>
        /// 選択領域をクリアする
        /// </summary>
        protected void ClearSelectedPoint()
        {
            // The search is reset only when the snap mode is not pinned, as with other selection
            // removals.
            bool resetSearchMethod = (!Application.SelectPointSettings.SearchPointMaskPinned);
            ClearSelectedPoint(resetSearchMethod);
        }

        #endregion
        #region ドラッグサイズ入力系処理

        /// <summary>
        /// ドラッグサイズ入力のスライダを閉じた場合の処理を行う
        /// </summary>
        /// <param name="sender">イベント発生者情報</param>
        /// <param name="e">イベント情報</param>
        private void DragValuesBar_Closed(object sender, EventArgs e)
        {
            // DragCancel is read before the field is cleared. The field must be null before
            // MouseLeave or Select runs, because both check it to accept input.
            bool cancel = dragValuesBar.DragCancel;
            dragBegin = false;
            lastDragFlag = 0;
            dragValuesBar = null;
            if (cancel)
            {
                // A cancelled slider drops the temporary point as if the mouse had left the panel.
                MouseLeave(null);
            }
            else
            {
                // A confirmed slider picks the point with the values typed into it.
                Select();
            }
        }

        /// <summary>
        /// ドラッグサイズ入力のスライダの値が変更された場合の処理を行う
        /// </summary>
        /// <param name="sender">イベント発生者情報</param>
        /// <param name="e">イベント情報</param>
        private void DragValuesBar_ValueChanged(object sender, EventArgs e)
        {
            // Each slider change is routed by the constraint of the finished drag; the null checks
            // guard against a change arriving after the slider has closed.
            switch (lastDragFlag)
            {
                case 1:
                    if (dragValuesBar == null)
                    {
                        break;
                    }
                    ChangedDragValue(dragValuesBar.Value1, dragUnitVector);
                    break;
                case 2:
                    if (dragValuesBar == null)
                    {
                        break;
                    }
                    // A single-value XY slider goes to whichever axis has a unit vector; with no Y
                    // vector, Value1 becomes the X distance.
                    if (dragUnitVectorY == Point.Empty)
                    {
                        ChangedDragValue(dragValuesBar.Value1, 0);
                    }
                    else if (dragUnitVectorX == Point.Empty)
                    {
                        ChangedDragValue(0, dragValuesBar.Value1);
                    }
                    else
                    {
                        DragValuesBar value2 = dragValuesBar;
                        DragValuesBar value1 = dragValuesBar;
                        ChangedDragValue(value1.Value1, value2.Value2);
                    }
                    break;
                case 3:
                    if (dragValuesBar == null)
                    {
                        break;
                    }
                    ChangedDragValue(dragValuesBar.Value1);
                    break;
            }
        }

        #endregion

        #region 図面から抽出した点や線の情報を取得する

        /// <summary>
        /// テンポラリ点情報を取得する
        /// </summary>
        /// <returns>テンポラリ点情報</returns>
        public SelectedPoint GetTempItem()
        {
            // Callers get a copy, so they cannot change the live temporary point, and they get
            // null when no point is present.
            SelectedPoint item = tempItem;
            if (item.Layout != null)
            {
                SelectedPoint tempItem = new SelectedPoint();
                tempItem.Copy(item);
                return tempItem;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// 指定された点が補助点かどうかを取得する
        /// 入力によって指定された位置が補助点の場合、補助点として認識させる
        /// </summary>
        public bool ContainsAdditionalPoint(Point p)
        {
            // Tests membership in the same helper array the search uses.
            return additionalPoints.Contains(p);
        }

        /// <summary>
        /// 選択時の補助線を追加する
        /// </summary>
        public void AddAdditionalPoint(PointArray pts)
        {
            additionalPoints.Add(pts);
        }

        /// <summary>
        /// 選択時の補助線を追加する
        /// </summary>
        public void AddAdditionalPoint(Point p)
        {
            additionalPoints.Add(p);
        }

        /// <summary>
        /// 補助点の消去を行う
        /// </summary>
        public void ClearAdditionalPoint()
        {
            // Helper points also disappear at Start and ModeChanged.
            additionalPoints.Clear();
        }

        #region 点の指定を内部的に行う

        /// <summary>
        /// 点をプログラムから点を指定する
        /// </summary>
        /// <param name="point">作業平面基準で指定する</param>
        /// <returns>点指定が成功した場合にはtrue</returns>
        public bool SetPoint(Point point)
        {
            // A point given in code is accepted only when a current panel, layout and viewport
            // exist.
            if (Database.CurrentDrawingPanel != null && Database.CurrentLayout != null && Database.CurrentViewport != null)
            {
                SelectedPoint item = new SelectedPoint();
                item.DrawingPanel = Database.CurrentDrawingPanel;
                item.Layout = Database.CurrentLayout;
                item.Viewport = Database.CurrentViewport;
                item.SearchEntity = null;
                item.SearchPropertyName = string.Empty;
                item.SearchPointType = SearchPointType.None;
                item.SearchOSnapType = OSnapType.None;
                item.Entity = null;
                item.PropertyName = string.Empty;
                // The same point is stored as search, projected, revised and final position, so no
                // straightening is applied to it.
                item.SearchPoint = point;
                item.ProjectPoint = point;
                item.RevisePoint = point;
                item.Point = point;
                if (item.Viewport != null)
                {
                    // Fixed world Z and X directions are used as normal and vector, not the
                    // viewport plane.
                    item.Normal = Point.ZVector;
                    item.Vector = Point.XVector;
                }
                // The point goes through the same path as a click, including the OnMovePoint
                // notice. Select can still refuse it, but true is returned once the item is built.
                tempItem.Copy(item);
                OnMovePoint(tempItem);
                Select();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 点の法線・接線ベクトルを取得する
        /// </summary>
        public void GetViewportNormalAndVector(Viewport viewport, ref Point normal, ref Point vector)
        {
            // On the work plane, the plane's normal and vector are used, or world Z and X when
            // PointOnWorldMode is set. Otherwise the viewport's own normal and vector are used.
            if (viewport != null)
            {
                if (!viewport.PointReviseOnPaper && !ViewportReviseOnPaper)
                {
                    if (!this.PointOnWorldMode)
                    {
                        normal = viewport.BasePlaneNormal;
                        vector = viewport.BasePlaneVector;
                    }
                    else
                    {
                        normal = Point.ZVector;
                        vector = Point.XVector;
                    }
                }
                else
                {
                    normal = viewport.Normal;
                    vector = viewport.Vector;
                }
            }
            // A non-zero base angle rotates the vector about the normal, so the point's direction
            // follows the straightening angle. Without a viewport, the incoming values are
            // rotated.
            double angle = GetReviseBaseAngle(viewport);
            if (angle != 0)
            {
                Matrix mat = Matrix.RotationV(normal, angle);
                vector *= mat;
            }
        }

        #endregion

        #region Commandの実装メソッド（仮想メソッドのオーバーライド）

        /// <summary>
        /// コマンドの操作説明を取得する
        /// </summary>
        /// <returns>コマンドの操作説明</returns>
        internal override string GetOperationMessage()
        {
            // Returns a guide message for Divide, Cross and helper-point placement; in any other
            // state null is returned.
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
        /// コマンドに制御が移った際の初期化処理を行う
        /// </summary>
        internal override void Start()
        {
            // Each start clears the helper points and any half-finished pick, and returns the
            // search to normal with no entity filter.
            Database.HideViewButtonOnlyCurrentViewport = true;
            addAdditionalPointMode = false;
            additionalPoints.Clear();
            lastTempItem.Reset();
            StartSearchMethod(SearchMethod.Normal);
            searchEntityType = null;
        }

        /// <summary>
        /// コマンドから制御が移った際の終了処理を行う
        /// </summary>
        internal override void End()
        {
            // The temporary point is reset here, but the selected points are kept.
            Database.HideViewButtonOnlyCurrentViewport = false;
            ResetSearchPoint();
            tempItem.Reset();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// コマンドがアクティブになった場合の処理を行う
        /// </summary>
        internal override void Activated()
        {
        }

        /// <summary>
        /// 図面操作パネルのマウスモードが変化した場合の処理を行う
        /// </summary>
        internal override void ModeChanged()
        {
            // Helper points are cleared whenever the panel's mouse mode changes.
            additionalPoints.Clear();
        }

        /// <summary>
        /// マウスの左ボタンを押した場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="point">図面操作パネル上の座標</param>
        internal override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // While the slider is open, presses are ignored. Otherwise a press cancels any typed
            // length and records where a drag would start.
            if (dragValuesBar == null)
            {
                CancelFixLength();
                SetActiveMousePoint(drawingPanel, point);
                mouseDownPoint = point;
                dragBegin = false;
            }
        }

        /// <summary>
        /// マウスの左ボタンを押した状態でドラッグをする場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="point">図面操作パネル上の座標</param>
        internal override void MouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // A drag is ignored while the slider is open, on another panel, or while a helper
            // point is being placed.
            if (dragValuesBar != null)
            {
                return;
            }
            if (ActiveDrawingPanel != drawingPanel)
            {
                return;
            }
            if (addAdditionalPointMode)
            {
                return;
            }
            if (!dragBegin)
            {
                // A drag can start only from a snapped point; a free cursor point cannot be
                // dragged.
                if (!IsEnabledTempItem() || tempItem.SearchPointType == SearchPointType.None)
                {
                    return;
                }
                // The drag begins only after the mouse leaves a square of 32 DPI-scaled units on
                // each side of the press point. From (100,100) with 32, the square spans 68 to
                // 131, so (120,120) is still a click and (140,100) starts a drag.
                int toleranceSize = Application.DpiHelper.ToDevice(32);
                int x = mouseDownPoint.X - toleranceSize;
                int y = mouseDownPoint.Y - toleranceSize;
                int width = toleranceSize * 2;
                Rectangle rect = new Rectangle(x, y, width, width);
                if (rect.Contains(point))
                {
                    return;
                }
                dragBegin = true;
                lastDragFlag = 0;
            }
            // The point is saved before the move, so DragActiveMousePoint can tell whether the
            // drag changed it.
            SetLastTempItem();
            SetActiveMousePoint(drawingPanel, point);
            DragActiveMousePoint();
        }

        /// <summary>
        /// マウスの左ボタンを放した場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="point">図面操作パネル上の座標</param>
        internal override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // While the slider is open, mouse input is ignored.
            if (dragValuesBar != null || ActiveDrawingPanel != drawingPanel)
            {
                return;
            }
            if (dragBegin && lastDragFlag != 0 && IsEnabledTempItem())
            {
                // A drag ends in the value bar, holding the dragged distances, so they can be
                // typed exactly; Enter applies them and picks the point, Escape drops the point.
                dragValuesBar = new DragValuesBar();
                switch (lastDragFlag)
                {
                    case 1:
                        dragValuesBar.ValueCount = 1;
                        // Each slider value is the offset measured along its unit vector, so it
                        // shows as a signed distance. An offset of (0,0,-300) on the unit (0,0,-1)
                        // gives 300.
                        dragValuesBar.Value1 = Point.Dot(dragMoveVector, dragUnitVector);
                        break;
                    case 2:
                        // When one XY axis has no unit vector, the slider shows one value for the
                        // other axis.
                        if (dragUnitVectorX == Point.Empty || dragUnitVectorY == Point.Empty)
                        {
                            dragValuesBar.ValueCount = 1;
                            dragValuesBar.Value1 = dragUnitVectorX == Point.Empty ? Point.Dot(dragMoveVectorY, dragUnitVectorY) : Point.Dot(dragMoveVectorX, dragUnitVectorX);
                        }
                        else
                        {
                            dragValuesBar.ValueCount = 2;
                            dragValuesBar.Value1 = Point.Dot(dragMoveVectorX, dragUnitVectorX);
                            dragValuesBar.Value2 = Point.Dot(dragMoveVectorY, dragUnitVectorY);
                        }
                        break;
                    default:
                        dragValuesBar.ValueCount = 1;
                        dragValuesBar.Value1 = Point.Dot(dragMoveVectorZ, dragUnitVectorZ);
                        break;
                }
                // The handlers are attached before Show, so every edit and the closing reach this
                // class.
                dragValuesBar.ValueChanged += DragValuesBar_ValueChanged;
                dragValuesBar.Closed += DragValuesBar_Closed;
                dragValuesBar.Show(drawingPanel);
                return;
            }
            // A click (or a drag that moved nothing) picks the point under the cursor.
            dragBegin = false;
            // The drag state is cleared before Select, so the picked point is handled as a plain
            // click.
            lastDragFlag = 0;
            Select();
        }

        /// <summary>
        /// マウス位置が変化した場合に検出点と一時点を更新する
        /// </summary>
        /// <param name="search">検出点を探し直す場合にはtrueを指定する</param>
        void ChangedActiveMousePoint(bool search)
        {
            // The previous point is saved first, so IsChangedTempItem compares with the point
            // before this change.
            SetLastTempItem();
            if (search)
            {
                // The search used depends on the mode: a typed snap, a crossing of the first line,
                // or a normal search with the entity filter.
                switch (searchMethod)
                {
                    case SearchMethod.OSnap:
                        SetSearchPoint(osnapType, null, searchEntityType);
                        break;
                    case SearchMethod.Cross:
                        // The crossing needs the first line; until it is picked, only lines are
                        // searched.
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
            }
            // Setting and straightening run even without a new search, so changed settings such as
            // a typed length take effect.
            SetTempItem();
            ReviseTempItem();
            if (IsChangedTempItem())
            {
                if (IsEnabledTempItem())
                {
                    OnMovePoint(tempItem);
                }
                else
                {
                    OnLeavePoint();
                }
            }
            // The status bar, tooltip and rubber band are refreshed after each update, whether or
            // not the point changed.
            UpdateStatusBarPoint();
            UpdateToolTip();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
            }
        }

        /// <summary>
        /// マウスを動かした場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="point">図面操作パネル上の座標</param>
        internal override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // Mouse moves are ignored while the slider is open, so the dragged point stays put.
            if (dragValuesBar != null)
            {
                return;
            }
            SetLastTempItem();
            // Moving onto another panel redraws the old one to erase its rubber band, and restarts
            // the search.
            if (ActiveDrawingPanel != drawingPanel)
            {
                if (ActiveDrawingPanel != null)
                {
                    ActiveDrawingPanel.SetRedrawRubber();
                }
                ResetSearchPoint();
            }
            SetActiveMousePoint(drawingPanel, point);
            ChangedActiveMousePoint(true);
            // The viewport is recorded after the update, so HoldViewportMode searches use the
            // viewport of the latest point.
            lastSearchViewport = tempItem.Viewport;
        }

        /// <summary>
        /// マウスが描画平面から離れた場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        internal override void MouseLeave(DrawingPanel drawingPanel)
        {
            // Leaving while the slider is open is ignored; the slider's Closed handler calls this
            // only after clearing the field.
            if (dragValuesBar != null)
            {
                return;
            }
            SetLastTempItem();
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }
            dragBegin = false;
            // The update runs with no active panel, so OnMovePoint or OnLeavePoint reports the
            // point's state after the cursor has left.
            SetActiveMousePoint(null, System.Drawing.Point.Empty);
            ChangedActiveMousePoint(true);
        }

        /// <summary>
        /// 右クリックドラッグ時のマウスを下げたときの処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="point">図面操作パネル上の座標</param>
        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
        }

        /// <summary>
        /// キーフレスの場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="e">キーイベント情報</param>
        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
        }

        /// <summary>
        /// キー押下の場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="e">キーイベント情報</param>
        internal override void KeyPress(DrawingPanel drawingPanel, KeyPressEventArgs e)
        {
            // 数字キー（0～9）か、小数点か、演算子（+-*/）
            if ((e.KeyChar >= 0x30 && e.KeyChar <= 0x39) || e.KeyChar == '.' || e.KeyChar == '+' || e.KeyChar == '-' || e.KeyChar == '*' || e.KeyChar == '/')
            {
                // Typed characters count as a length only outside a drag and only while
                // straightening is active; otherwise they are ignored.
                bool dragMode = dragBegin;
                if (!dragMode)
                {
                    if (GetReviseMode())
                    {
                        AddFixLength(e.KeyChar);
                        // A new search runs after each key, so the straightened point shows the
                        // typed length at once.
                        ChangedActiveMousePoint(true);
                    }
                }
            }
        }

        /// <summary>
        /// マウスカーソルを指定した場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="point">図面操作パネル上の座標</param>
        internal override void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // The cursor is picked by priority: no valid position outside a drag, then Cross mode,
            // then the subclass cursor (not during helper placement), then the default.
            if (!IsEnableActiveMousePoint() && !dragBegin)
            {
                string name = "No";
                drawingPanel.Cursor = Application.Cursors[name];
            }
            else if (searchMethod == SearchMethod.Cross)
            {
                string name = "SelectEntity";
                drawingPanel.Cursor = Application.Cursors[name];
            }
            else if (!string.IsNullOrEmpty(this.CursorName) && !addAdditionalPointMode)
            {
                string name = this.CursorName;
                drawingPanel.Cursor = Application.Cursors[name];
            }
            else
            {
                string name = "SelectPoint";
                drawingPanel.Cursor = Application.Cursors[name];
            }
        }

        /// <summary>
        /// 機能（ボタン，メニュー）を実行する場合の処理を行う
        /// </summary>
        /// <param name="operation">制御名</param>
        /// <param name="value">制御の値</param>
        internal override void Operation(string operation, string value)
        {
            // Next and Prev save the point first and do nothing when there is no detection to
            // cycle through.
            if (operation == "Next")
            {
                if (SearchSearchPoint != null)
                {
                    SetLastTempItem();
                    NextTempItem();
                }
            }
            else if (operation == "Prev")
            {
                if (SearchSearchPoint != null)
                {
                    SetLastTempItem();
                    PrevTempItem();
                }
            }
            else if (operation == "SearchEdge")
            {
                // Each snap button toggles: choosing the active snap again returns to normal
                // search, and choosing another one switches to it.
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Edge)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Edge);
                }
            }
            else if (operation == "SearchMiddle")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Middle)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Middle);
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
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Cross)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Cross);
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
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.RouteEdge)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.RouteEdge);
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
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Joint)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Joint);
                }
            }
            else if (operation == "SearchBase")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Base)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Base);
                }
            }
            else if (operation == "SearchArchLine")
            {
                if (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Arch)
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.Arch);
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
                // Divide and Cross work the same way as snaps, but set the search method instead
                // of the snap type.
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
                // An empty value clears the entity filter by storing null; any other text becomes
                // the filter.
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
                // The current point is dropped before the mode flips, so no stale point stays on
                // screen; a typed length and the snap mode are reset too.
                if (IsEnabledTempItem())
                {
                    MouseLeave(null);
                }
                addAdditionalPointMode = !addAdditionalPointMode;
                CancelFixLength();
                StartSearchMethod(SearchMethod.Normal);
            }
            else if (operation == "RepeatTemp")
            {
                if (IsEnabledTempItem())
                {
                    // Sends the current point to the subclass again without searching.
                    OnMovePoint(tempItem);
                }
            }
            else if (operation == "RepeatMouseMove")
            {
                if (IsEnabledTempItem())
                {
                    // Reruns the full search and update at the current cursor position.
                    ChangedActiveMousePoint(true);
                }
            }
        }

        /// <summary>
        /// 機能（ボタン，メニュー）の状態を返す場合の処理を行う
        /// </summary>
        /// <param name="operation">制御名</param>
        /// <param name="status">制御の状態情報</param>
        internal override void OperationStatus(string operation, CommandStatus status)
        {
            if (operation == "Next")
            {
                // Next and Prev are offered only while a detection exists to cycle through.
                status.Enabled = (SearchSearchPoint != null);
            }
            else if (operation == "Prev")
            {
                status.Enabled = (SearchSearchPoint != null);
            }
            else if (operation == "SearchEdge")
            {
                status.Enabled = true;
                // Each snap button is shown checked only while that snap type is active.
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Edge);
            }
            else if (operation == "SearchMiddle")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Middle);
            }
            else if (operation == "SearchCenter")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Center);
            }
            else if (operation == "SearchCross")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Cross);
            }
            else if (operation == "SearchOnLine")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.OnLine);
            }
            else if (operation == "SearchRouteEdge")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.RouteEdge);
            }
            else if (operation == "SearchText")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Text);
            }
            else if (operation == "SearchConnect")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Joint);
            }
            else if (operation == "SearchBase")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Base);
            }
            else if (operation == "SearchArchLine")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Arch);
            }
            else if (operation == "SearchGrid")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Grid);
            }
            else if (operation == "SearchOrigin")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.OSnap && osnapType == OSnapType.Origin);
            }
            else if (operation == "SearchDivide")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.Divide);
            }
            else if (operation == "SearchCross2")
            {
                status.Enabled = true;
                status.Checked = (searchMethod == SearchMethod.Cross);
            }
            else if (operation == "SearchEntity")
            {
                status.Enabled = true;
                // The entity filter shows as checked while set, and its text is passed back as the
                // status value.
                status.Checked = (searchEntityType != null);
                status.Value = searchEntityType;
            }
            else if (operation == "AddAdditionalPoint")
            {
                status.Enabled = true;
                status.Checked = addAdditionalPointMode;
            }
            else if (operation == "RepeatTemp")
            {
                status.Enabled = IsEnabledTempItem();
            }
            else if (operation == "RepeatMouseMove")
            {
                status.Enabled = IsEnabledTempItem();
            }
            else if (operation == "ReviseFixLength")
            {
                // Length entry is offered only outside a drag while straightening is active.
                status.Enabled = (!dragBegin && GetReviseMode());
                if (!string.IsNullOrEmpty(reviseFixLength))
                {
                    // After an XY revise the typed text is shown split into labelled parts;
                    // "1200,300" shows as "X=1200, Y=300". Other revises show the whole text after
                    // a distance label.
                    if (lastReviseFlag == 2)
                    {
                        string[] values = this.reviseFixLength.Split(',');
                        int count = values.Length;
                        if (count > 1)
                        {
                            status.Value = string.Format("X={0}, Y={1}", values[0], values[1]);
                        }
                        else if (count > 0)
                        {
                            status.Value = string.Format("X={0}", values[0]);
                        }
                    }
                    else
                    {
                        status.Value = string.Format("距離={0}", reviseFixLength);
                    }
                }
                else
                {
                    // With nothing typed, only the label is shown, chosen in the same way.
                    if (lastReviseFlag == 2)
                    {
                        status.Value = "X=";
                    }
                    else
                    {
                        status.Value = "距離=";
                    }
                }
            }
        }

        /// <summary>
        /// 決定キーを押した場合の処理を行う
        /// </summary>
        internal override bool Enter()
        {
            // true means Enter was handled here; false lets the caller handle it.
            if (reviseFixLengthMode)
            {
                // In XY straightening, the first Enter ends the X value by adding a comma, so
                // "1200" becomes "1200,". The next Enter picks the point.
                if (lastReviseFlag == 2 && reviseFixLength != null && reviseFixLength.IndexOf(',') < 0)
                {
                    reviseFixLength += ",";
                }
                else if (IsEnabledTempItem())
                {
                    // The typed length is cleared before Select, so the next point starts without
                    // it.
                    CancelFixLength();
                    Select();
                }
            }
            else if (addAdditionalPointMode)
            {
            }
            else if (SelectByEnter && IsEnabledTempItem())
            {
                Select();
            }
            else if (searchMethod != SearchMethod.Normal && !Application.SelectPointSettings.SearchPointMaskPinned)
            {
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 決定キーを押した場合の処理を行う
        /// </summary>
        internal override bool EnterStatus(CommandStatus status)
        {
            // The same checks as Enter run in the same order, so the Enter control's state matches
            // what Enter would do.
            if (reviseFixLengthMode)
            {
                status.Enabled = IsEnabledTempItem();
            }
            else if (addAdditionalPointMode)
            {
                status.Enabled = false;
            }
            else if (SelectByEnter && IsEnabledTempItem())
            {
                status.Enabled = true;
            }
            else if (searchMethod != SearchMethod.Normal && !Application.SelectPointSettings.SearchPointMaskPinned)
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
        /// バックキーを押した場合の処理を行う
        /// </summary>
        /// <param name="ctrl">Ctrlキーが押されている場合にはtrue</param>
        internal override bool Back(bool ctrl)
        {
            // Back undoes the most recent layer of state first: typed length, then snap mode, then
            // half-finished Divide or Cross picks, then helper placement, then selected points.
            if (reviseFixLengthMode)
            {
                BackFixLength();
            }
            else if (searchMethod == SearchMethod.OSnap && !Application.SelectPointSettings.SearchPointMaskPinned)
            {
                StartSearchMethod(SearchMethod.Normal);
                searchEntityType = null;
            }
            else if (searchMethod == SearchMethod.Divide)
            {
                SelectedPoint item = searchMethodLastItem;
                // In Divide or Cross mode, Back first drops the first pick; a second Back leaves
                // the mode.
                if (item.Layout != null)
                {
                    item.Reset();
                }
                else
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
            }
            else if (searchMethod == SearchMethod.Cross)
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
            else if (addAdditionalPointMode)
            {
                addAdditionalPointMode = false;
            }
            else if (items.Count > 0)
            {
                // Ctrl+Back clears every selected point; plain Back removes the last one.
                if (!ctrl)
                {
                    BackItem();
                }
                else
                {
                    ClearItem();
                }
                tempItem.Reset();
            }
            else
            {
                // With nothing to undo, the temporary point is cleared and false lets the caller
                // handle Back.
                tempItem.Reset();
                return false;
            }
            return true;
        }

        /// <summary>
        /// バックキーを押した場合の処理を行う
        /// </summary>
        /// <param name="ctrl">Ctrlキーが押されている場合にはtrue</param>
        internal override bool BackStatus(bool ctrl, CommandStatus status)
        {
            // Mirrors the order in Back, so the Back control is enabled exactly when Back would
            // act here.
            if (reviseFixLengthMode)
            {
                status.Enabled = true;
            }
            else
            {
                switch (searchMethod)
                {
                    // These three modes are enabled without checking the pinned setting used by
                    // Back.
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
                        else if (items.Count > 0)
                        {
                            status.Enabled = true;
                        }
                        else
                        {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// レイアウトバンド線情報を描画する場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="drawingResource">描画リソース情報</param>
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
            // Search entities are drawn unless a subclass sets NotDrawSearchEntity.
            if (!NotDrawSearchEntity)
            {
                DrawSearchEntity(drawingPanel, drawingResource);
            }
        }

        /// <summary>
        /// Converts a picked point to window coordinates through its view, if any.
        /// </summary>
        System.Drawing.Point ToWindow(DrawingPanel drawingPanel, Viewport viewport, Point point)
        {
            // Without a viewport, the point is already in paper coordinates.
            if (viewport != null)
            {
                point = viewport.PointToPaper(point);
            }
            return drawingPanel.PointToWindow((Math.PointF)point);
        }

        /// <summary>
        /// 直線化の補助線を描画する
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="graphics">グラフィックス情報</param>
        void DrawRevisePoint(DrawingPanel drawingPanel, Graphics graphics)
        {
            // A dotted line runs from the base point to the straightened point while the point
            // is revised.
            if (ActiveDrawingPanel != drawingPanel || !IsEnabledTempItem() || !tempItem.Revised || !EnabledReviseBasePoint)
            {
                return;
            }
            using (Pen pen = new Pen(Application.SystemColors.Rubber))
            {
                // The line is dotted, so it can be told apart from the solid drag line.
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                graphics.DrawLine(pen, ToWindow(drawingPanel, tempItem.Viewport, ReviseBasePoint), ToWindow(drawingPanel, tempItem.Viewport, tempItem.RevisePoint));
            }
        }

        /// <summary>
        /// ドラッグ中の移動線を描画する
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="graphics">グラフィックス情報</param>
        void DrawDragPoint(DrawingPanel drawingPanel, Graphics graphics)
        {
            // While dragging, a line runs from the snapped point to the dragged one, with a
            // marker at the end.
            if (ActiveDrawingPanel != drawingPanel || !dragBegin || lastDragFlag == 0 || !IsEnabledTempItem())
            {
                return;
            }
            // The drag line starts at RevisePoint and ends at the dragged point, so it shows only
            // the drag offset.
            System.Drawing.Point start = ToWindow(drawingPanel, tempItem.Viewport, tempItem.RevisePoint);
            System.Drawing.Point end = ToWindow(drawingPanel, tempItem.Viewport, tempItem.Point);
            using (Pen pen = new Pen(Application.SystemColors.Rubber, 2f))
            {
                graphics.DrawLine(pen, start, end);
                graphics.DrawRectangle(pen, end.X - 4, end.Y - 4, 8, 8);
            }
        }

        /// <summary>
        /// ウィンドウバンド線情報を描画する場合の処理を行う
        /// </summary>
        /// <param name="drawingPanel">図面操作パネル</param>
        /// <param name="graphics">グラフィックス情報</param>
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Items drawn later appear on top, so the drag marker is drawn above the search marks.
            DrawSearchPoint(drawingPanel, graphics);
            DrawSearchLine(drawingPanel, graphics);
            DrawSearchMethod(drawingPanel, graphics);
            DrawRevisePoint(drawingPanel, graphics);
            DrawDragPoint(drawingPanel, graphics);
        }

        #endregion

        /// <summary>
        /// Normal is the plain search and OSnap a typed snap type. Divide and Cross use two picks,
        /// which are kept in searchMethodLastItem and searchMethodTempItem.
        /// </summary>
        enum SearchMethod
        {
            Normal,
            OSnap,
            Divide,
            Cross,
        }

    }
}
