/*
 * Lets the user pick a two-dimensional vector on a plane fixed by SetPlane, whose base point is
 * the origin, vector the local X axis and normal × vector the local Y axis. Each mouse move runs a
 * point search by the current method (normal, point type, divide point or crossing), projects the
 * found point onto the plane, turns it into local X/Y and may revise it by angle and length pitch,
 * by X/Y pitch or by typed values; the result is kept in reviseXValue/reviseYValue. A drag adds a
 * separately revised offset kept in dragXValue/dragYValue, and tempItem always holds the sum of
 * the two. Releasing a drag opens a DragValuesBar, whose edits feed the offset back until the bar
 * closes. Every update snapshots tempItem with SetLastTempItem first, so that IsChangedTempItem
 * can decide whether to tell the command of a move or a leave. A click hands a copy of the item to
 * Command.OnSelectVectorOnPlane or, in auxiliary mode, stores the point instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = System.Drawing.Rectangle;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Commands
{
    /// <summary>
    /// 面上のベクトルを取得するコマンド
    /// </summary>
    public partial class SelectVectorOnPlane : SelectSearchPointItem
    {

        /// <summary>
        /// ドラッグ開始場所
        /// </summary>
        private System.Drawing.Point mouseDownPoint;

        /// <summary>
        /// ドラッグ開始時ture
        /// </summary>
        private bool dragBegin;


        /// <summary>
        /// 選択設定
        /// </summary>
        private SelectPointSettings selectPointSettings;

        /// <summary>
        /// 未仮選択ならfalse
        /// </summary>
        private bool enableTempItem;

        /// <summary>
        /// 仮選択アイテム
        /// </summary>
        private SelectedVectorOnPlane tempItem;

        /// <summary>
        /// 2D面に投影してあればture
        /// </summary>
        private bool paperProject;
       
        /// <summary>
        /// 投影線
        /// </summary>
        private Math.Line projectLine;

        /// <summary>
        /// 投影視点
        /// </summary>
        private Viewport projectViewport;

        /// <summary>
        /// 補正タイプ
        /// </summary>
        private enum ReviseType
        {
            /// <summary>
            /// なし
            /// </summary>
            None,

            /// <summary>
            /// 距離と角度
            /// </summary>
            Angle,

            /// <summary>
            /// X,Y
            /// </summary>
            XY
        }

        /// <summary>
        /// 検索方法
        /// </summary>
        private enum SearchMethod
        {
            /// <summary>
            /// 通常
            /// </summary>
            Normal,

            /// <summary>
            /// 点種指定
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
        /// 補正タイプ
        /// </summary>
        private ReviseType reviseType;

        /// <summary>
        /// 距離と角度補正時に使用
        /// </summary>
        private double reviseAngle;

        /// <summary>
        /// 補正X値
        /// </summary>
        private double reviseXValue;

        /// <summary>
        /// 補正Y値
        /// </summary>
        private double reviseYValue;

        /// <summary>
        /// 方向を固定してドラッグする場合true
        /// </summary>
        private bool dragHold;

        /// <summary>
        /// 固定するドラッグ方向
        /// </summary>
        private Math.Point dragHoldVector;

        /// <summary>
        /// ドラッグ値
        /// </summary>
        private double dragValue;

        /// <summary>
        /// ドラッグCAD X値
        /// </summary>
        private double dragXValue;

        /// <summary>
        /// ドラッグCAD Y値
        /// </summary>
        private double dragYValue;

        /// <summary>
        /// 未仮選択ならfalse
        /// </summary>
        private bool enableLastTempItem;

        /// <summary>
        /// 仮選択アイテム
        /// </summary>
        private SelectedVectorOnPlane lastTempItem;


        /// <summary>
        /// 1：ShiftKeyを押した場合の描画
        /// </summary>
        public bool ReviseAngleOnSearchPoint;

        /// <summary>
        /// 他コマンドにないカスタムカーソル
        /// </summary>
        public string CursorName;


        /// <summary>
        /// 補助点の追加
        /// </summary>
        private bool addAdditionalPointMode;

        /// <summary>
        /// 補助点
        /// </summary>
        private PointArray additionalPoints;

        /// <summary>
        /// 設定する図面の描画モード
        /// </summary>
        private DrawingMode drawingMode;

        /// <summary>
        /// 基準点
        /// </summary>
        private Math.Point basePoint;

        /// <summary>
        /// 法線
        /// </summary>
        private Math.Point normal;

        /// <summary>
        /// ベクトル
        /// </summary>
        private Math.Point vector;

        /// <summary>
        /// ドラッグ値入力バー
        /// </summary>
        private DragValuesBar dragValuesBar;

        /// <summary>
        /// 検索方法
        /// </summary>
        private SearchMethod searchMethod;

        /// <summary>
        /// 点種
        /// </summary>
        private OSnapType osnapType;

        /// <summary>
        /// 検索属性
        /// </summary>
        private string searchEntityType;

        /// <summary>
        /// 検索方法の最終選択アイテム
        /// </summary>
        private SelectedPoint searchMethodLastItem;

        /// <summary>
        /// 検索方法の仮選択アイテム
        /// </summary>
        private SelectedPoint searchMethodTempItem;

        /// <summary>
        /// 検索点の仮選択アイテム
        /// </summary>
        private SelectedPoint searchPointTempItem;


        /// <summary>
        /// ツールチップに追加表示するテキスト
        /// </summary>
        public string ToolTipText;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectVectorOnPlane()
        {
            // Both temp items are allocated once and reused: SetLastTempItem copies tempItem into
            // lastTempItem on every update, so they must be separate instances for
            // IsChangedTempItem to see any difference.
            tempItem = new SelectedVectorOnPlane();
            lastTempItem = new SelectedVectorOnPlane();
            // Auxiliary points live as long as this command object; Start, ModeChanged and
            // ClearAdditionalPoint empty the list, and GetAdditionalPoint hands this same instance
            // to the base class.
            additionalPoints = new PointArray();
            // This one settings object backs the revise, search and pitch values read by the
            // properties below and is also exposed as Panel; Start loads it and End saves it.
            selectPointSettings = new SelectPointSettings();
            // The three SelectedPoint holders are reused and emptied with Reset rather than
            // replaced; throughout the class a null Layout is how each of them is treated as
            // empty.
            searchMethodLastItem = new SelectedPoint();
            searchMethodTempItem = new SelectedPoint();
            searchPointTempItem = new SelectedPoint();
            // Starting from an empty string keeps Split, LastIndexOf and IndexOf in the fix-length
            // code from meeting null before any key has been typed.
            reviseFixLength = string.Empty;
        }

        /// <summary>
        /// ホールドモードならtrue
        /// </summary>
        private bool HoldMode
        {
            // Reads the live Shift state on each access, so two reads within the same event can
            // differ if the key changes in between.
            get
            {
                return Application.ModifierKeys.Shift;
            }
        }

        /// <summary>
        /// 補正モードならtrue
        /// </summary>
        private bool ReviseMode
        {
            get
            {
                // Ctrl inverts the stored revise setting while it is held: with Revise on, Ctrl
                // turns revision off for that moment, and with Revise off, Ctrl turns it on.
                if (Application.ModifierKeys.Ctrl)
                {
                    return !selectPointSettings.Revise;
                }
                return selectPointSettings.Revise;
            }
        }

        /// <summary>
        /// X,Y補正モードならtrue
        /// </summary>
        private bool XYReviseMode
        {
            get
            {
                // When true, SetReviseValue revises X and Y separately by the length pitch instead
                // of working with a distance and an angle.
                return selectPointSettings.AnglePitchIsXY;
            }
        }

        /// <summary>
        /// 補正角度ピッチ
        /// </summary>
        private double ReviseAnglePitch
        {
            get
            {
                // This pitch is the one handed to Calc.Revise for every angle revision, in
                // GetRubberCrossLine, IsEnableSearchPoint and SetReviseValue alike.
                return selectPointSettings.AnglePitchValue;
            }
        }

        /// <summary>
        /// 補正長さピッチ
        /// </summary>
        private double ReviseLengthPitch
        {
            get
            {
                // The length pitch is looked up by the drawing mode given to SetPlane, so paper
                // and model planes keep separate pitches.
                return selectPointSettings.GetLengthPitch(GetSelectDrawingMode());
            }
        }

        /// <summary>
        /// 点検索モードならtrue
        /// </summary>
        protected override bool SnapMode
        {
            get
            {
                // Mirrors the search toggle of the panel, which the Search operation flips.
                return selectPointSettings.Search;
            }
        }

        /// <summary>
        /// 検索する視点
        /// </summary>
        protected override Viewport ViewportToSearch
        {
            get
            {
                // While Shift is held the search is limited to the viewport of the current pick;
                // projectViewport can be null, and then the result is the same as without Shift.
                if (Application.ModifierKeys.Shift)
                {
                    return projectViewport;
                }
                return null;
            }
        }

        /// <summary>
        /// 補正十字線を表示するならtrue
        /// </summary>
        protected override bool EnabledRubberCross
        {
            get
            {
                // The rubber cross is shown only for distance-and-angle revision with revision
                // currently in effect, and never while auxiliary points are being added.
                if (!ReviseMode)
                {
                    return false;
                }
                if (selectPointSettings.AnglePitchIsXY)
                {
                    return false;
                }
                return !addAdditionalPointMode;
            }
        }

        /// <summary>
        /// グリッドを使用するならtrue
        /// </summary>
        protected override bool EnabledGrid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 選択パネル
        /// </summary>
        public ISelectPointPanel Panel
        {
            get
            {
                // The same settings object serves as the selection panel, so values set on the
                // panel and values set through Operation end up in one place.
                return selectPointSettings;
            }
        }

        /// <summary>
        /// 座標値を求める
        /// </summary>
        /// <param name="viewport"></param>
        /// <returns></returns>
        protected override Math.Line GetRubberCrossLine(Viewport viewport)
        {
            // Builds the snapped rubber line from basePoint; the plane X/Y of the mouse are kept
            // in locals, so the revised values of the current pick are left as they are.
            Math.Line line = new Math.Line();
            // The line starts at the plane base point; its end starts as the mouse and is replaced
            // step by step until it points along the revised angle.
            line.S = basePoint;

            // ActivePaperPoint is in paper coordinates; with a viewport it is mapped into model
            // space, where basePoint and normal are held.
            Point p = ActivePaperPoint;
            line.E = p;
            if (viewport != null)
            {
                Point mp = viewport.PointToModel(line.E);
                line.E = mp;
            }

            // The projection direction is the view normal, or the Z axis when drawing without a
            // viewport.
            Point vp;
            if (viewport != null)
            {
                vp = viewport.Normal;
            }
            else
            {
                vp = Point.ZVector;
            }
            // When IsVertical holds between the view normal and the plane normal, the point is
            // dropped onto the plane along the plane normal; only otherwise is it slid along the
            // view direction with the four-argument Project.
            if (vp.IsVertical(normal))
            {
                Math.Point fp = Plane.Project(basePoint, normal, line.E);
                line.E = fp;
            }
            else
            {
                Point fp = Plane.Project(basePoint, normal, line.E, vp);
                line.E = fp;
            }


            // Worked case: for normal (0,0,1), vector (1,0,0) and a point lying 3 along X and 4
            // along Y from the base, px is 3 and py is 4, because normal × vector is (0,1,0).
            Point v1 = line.E - basePoint;
            double px = Point.Dot(vector, v1);

            Point v2 = line.E - basePoint;
            double py = Point.Dot(Point.Cross(normal, vector), v2);

            Point rp = new Point(px, py, 0);

            // The previous revised angle is kept only while Shift is held and the last revision
            // was by angle; in every other case the angle is recomputed from the mouse.
            double angle = reviseAngle;
            bool shift = Application.ModifierKeys.Shift;
            if ((shift == false) || (reviseType != ReviseType.Angle))
            {
                // Angles past ±90 are revised relative to the ±180 direction, so the pitch grid is
                // anchored on both the positive and the negative X axis: for 150, Calc.Revise
                // receives 30 and the result is 180 minus its return; for -120, it receives -60
                // and the result is -180 minus its return.
                angle = rp.AngleXY();
                if (angle > 90)
                {
                    double length = selectPointSettings.AnglePitchValue;
                    angle = 180 - Calc.Revise(180 - angle, length);
                }
                else if (angle < -90)
                {
                    double anglendle = selectPointSettings.AnglePitchValue;
                    angle = -180 - Calc.Revise(-180 - angle, anglendle);
                }
                else
                {
                    double anglendle = selectPointSettings.AnglePitchValue;
                    angle = Calc.Revise(angle, anglendle);
                }
            }
            // The end point lies one length of vector from the base in the revised direction, so
            // the drawn length follows the length of vector and not the distance to the mouse.
            Point vv = vector;
            vv.RotateZ(angle);
            Math.Point ep = line.S + vv;
            line.E = ep;

            // 用紙に分離した場合は角度を回転し尺度で割る
            if (viewport != null)
            {
                Matrix matrix = viewport.ToPaperMatrix;
                line.Rotate(matrix);
                line.Scale(viewport.Scale);
            }
            return line;
        }

        /// <summary>
        /// Decides whether a search point may be offered. Points that are not lines are accepted,
        /// and so is every point outside angle revision or while auxiliary points are added; a line
        /// is refused only when it is parallel to the rubber line built from it.
        /// </summary>
        protected override bool IsEnableSearchPoint(Viewport viewport, SearchPoint searchPoint)
        {
            if (!searchPoint.IsLine)
            {
                return true;
            }

            if (!ReviseMode)
            {
                return true;
            }


            if (selectPointSettings.AnglePitchIsXY)
            {
                return true;
            }
            if (addAdditionalPointMode)
            {
                return true;
            }
            // The next steps repeat the rubber-line construction from GetRubberCrossLine with the
            // search point in place of the mouse, keeping its plane X/Y in locals as well.
            Math.Line line = new Math.Line();
            line.S = basePoint;
            line.E = searchPoint.Point;

            Point vp;
            if (viewport != null)
            {
                vp = viewport.Normal;
            }
            else
            {
                vp = Point.ZVector;
            }

            if (vp.IsVertical(normal))
            {
                Math.Point fp = Plane.Project(basePoint, normal, line.E);
                line.E = fp;
            }
            else
            {
                Point fp = Plane.Project(basePoint, normal, line.E, vp);
                line.E = fp;
            }


            Point v1 = line.E - basePoint;
            double px = Point.Dot(vector, v1);

            Point v2 = line.E - basePoint;
            double py = Point.Dot(Point.Cross(normal, vector), v2);

            Point rp = new Point(px, py, 0);

            double angle = reviseAngle;
            bool shift = Application.ModifierKeys.Shift;
            if ((shift == false) || (reviseType != ReviseType.Angle))
            {
                angle = rp.AngleXY();
                if (angle > 90)
                {
                    double length = selectPointSettings.AnglePitchValue;
                    angle = 180 - Calc.Revise(180 - angle, length);
                }
                else if (angle < -90)
                {
                    double anglendle = selectPointSettings.AnglePitchValue;
                    angle = -180 - Calc.Revise(-180 - angle, anglendle);
                }
                else
                {
                    double anglendle = selectPointSettings.AnglePitchValue;
                    angle = Calc.Revise(angle, anglendle);
                }
            }
            Point vv = vector;
            vv.RotateZ(angle);
            Math.Point ep = line.S + vv;
            line.E = ep;

            // 用紙に分離した場合は角度を回転し尺度で割る
            if (viewport != null)
            {
                Matrix matrix = viewport.ToPaperMatrix;
                line.Rotate(matrix);
                line.Scale(viewport.Scale);
            }

            // This is the only place that returns false: a line search point parallel to the
            // constructed line is excluded.
            if (searchPoint.IsParallel(line) == true)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 補助点を求める
        /// </summary>
        /// <returns></returns>
        protected override PointArray GetAdditionalPoint()
        {
            // The base class reads auxiliary points through this override; the list is filled by
            // Select in auxiliary mode and by the public AddAdditionalPoint overloads.
            return additionalPoints;
        }


        #region "投影線"

        /// <summary>
        /// 投影線を設定
        /// </summary>
        /// <param name="point"></param>
        /// <param name="viewport"></param>
        /// <param name="paper"></param>
        private void SetProjectLine(Math.Point point, Viewport viewport, bool paper)
        {
            // Records how the current pick reached the plane: projectLine runs from the picked
            // point to its landing point on the plane, and its end is what SetReviseValue turns
            // into X/Y.
            paperProject = paper;
            projectViewport = viewport;
            // paper is true when there is no snapped search point (SetTempItem passes
            // SearchSearchPoint == null); a free cursor point is then projected along the view
            // direction, while a snapped point is dropped along the plane normal.
            if (paper)
            {
                Math.Point vp = Point.ZVector;
                if (viewport != null)
                {
                    vp = viewport.Normal;
                }
                else
                {
                    vp = Point.ZVector;
                }

                if (vp.IsVertical(normal))
                {
                    projectLine.S = point;
                    Math.Point fp = (Math.Point)Plane.Project(basePoint, normal, point);
                    projectLine.E = fp;
                }
                else
                {
                    projectLine.S = point;
                    Math.Point fp = Plane.Project(basePoint, normal, point, vp);
                    projectLine.E = fp;
                }
            }
            else
            {
                projectLine.S = point;
                Math.Point fp = (Math.Point)Plane.Project(basePoint, normal, point);
                projectLine.E = fp;

            }
        }

        #endregion

        #region "補正"

        /// <summary>
        /// 補正を設定
        /// </summary>
        /// <param name="point"></param>
        /// <param name="revise"></param>
        /// <param name="reviseAngleLength"></param>
        private void SetReviseValue(Math.Point point, bool revise,bool reviseAngleLength)
        {
            // The previous revise type is saved in type before the reset, because Shift keeps the
            // last angle only when that last revision was by angle.
            ReviseType type = reviseType;
            reviseType = ReviseType.None;

            // These raw plane coordinates stay as the final values when revision is off, since the
            // whole branch below is then skipped.
            Point v = point - basePoint;
            reviseXValue = Point.Dot(vector, v);

            Point v1 = point - basePoint;
            Point v2 = Point.Cross(normal, vector);
            reviseYValue = Point.Dot(v2, v1);

            if (ReviseMode)
            {
                if (selectPointSettings.AnglePitchIsXY)
                {
                    reviseType = ReviseType.XY;

                    // Typed input overrides the mouse: the text "10,20" gives X 10 and Y 20, each
                    // taking the sign of the raw mouse coordinate, so with the mouse at X -3 the
                    // result is X -10. Each part may be an expression, evaluated by
                    // StringConvert.Calculate.
                    if (reviseFixLengthMode)
                    {
                        string[] s = reviseFixLength.Split(new char[] { ',' });
                        double[] vs = new double[s.Length];
                        for (int i = 0; i < s.Length; i++)
                        {
                            vs[i] = StringConvert.Calculate(s[i]);
                        }
                        if (vs.Length > 0)
                        {
                            if (reviseXValue < 0)
                            {
                                reviseXValue = -vs[0];
                            }
                            else
                            {
                                reviseXValue = vs[0];
                            }
                        }
                        else
                        {
                            reviseXValue = 0;
                        }

                        // A missing Y part, as in "10", gives Y 0.
                        if (vs.Length > 1)
                        {
                            if (reviseYValue < 0)
                            {
                                reviseYValue = -vs[1];
                            }
                            else
                            {
                                reviseYValue = vs[1];
                            }
                        }
                        else
                        {
                            reviseYValue = 0;
                        }
                    }
                    else if (revise == true)
                    {
                        // Without typed input, X and Y are revised independently against the same
                        // length pitch.
                        double xv = reviseXValue;
                        reviseXValue = Calc.Revise(xv, ReviseLengthPitch);
                        double yv = reviseYValue;
                        reviseYValue = Calc.Revise(yv, ReviseLengthPitch);
                    }
                    // XY revision never holds a drag direction, so later drags move X and Y
                    // freely.
                    dragHold = false;
                }
                else
                {
                    reviseType = ReviseType.Angle;
                    Point rp = new Point(reviseXValue, reviseYValue, 0);

                    double angle = reviseAngle;
                    bool shift = Application.ModifierKeys.Shift;
                    // Shift keeps reviseAngle from the previous call and turns on dragHold, which
                    // later limits drags to that direction.
                    if ((shift == true) && (type == ReviseType.Angle))
                    {
                        dragHold = true;
                    }
                    else
                    {
                        angle = rp.AngleXY();
                        // With reviseAngleLength false the raw mouse angle is used unrevised;
                        // SetTempItem always passes true.
                        if (reviseAngleLength == true)
                        {
                            if (angle > 90)
                            {
                                double length = selectPointSettings.AnglePitchValue;
                                angle = 180 - Calc.Revise(180 - angle, length);
                            }
                            else if (angle < -90)
                            {
                                double anglendle = selectPointSettings.AnglePitchValue;
                                angle = -180 - Calc.Revise(-180 - angle, anglendle);
                            }
                            else
                            {
                                double anglendle = selectPointSettings.AnglePitchValue;
                                angle = Calc.Revise(angle, anglendle);
                            }
                        }
                        dragHold = false;
                    }

                    // vv is the X axis turned by angle, in plane coordinates; value is the length
                    // of the mouse point projected onto it and is negative when the point lies
                    // behind that direction.
                    Point vv = Point.XVector;
                    vv.RotateZ(angle);

                    double value = Point.Dot(vv, rp);
                    // A typed distance replaces the projected length but keeps its sign: typing 25
                    // while value is -7 gives -25.
                    if (reviseFixLengthMode)
                    {
                        double length = StringConvert.Calculate(reviseFixLength);
                        if (value < 0)
                        {
                            value = -length;
                        }
                        else
                        {
                            value = length;
                        }
                    }
                    else if (revise == true)
                    {
                        double length = ReviseLengthPitch;
                        value = Calc.Revise(value, length);
                    }

                    // The result is written back as plane X/Y, so both revise types leave the same
                    // reviseXValue/reviseYValue form that drawing, the tooltip and tempItem rely
                    // on.
                    reviseXValue = vv.X * value;
                    reviseYValue = vv.Y * value;
                    reviseAngle = angle;
                    if (dragHold)
                    {
                        // Stored only while holding, for use by DragTempItem, DrawDragLine and the
                        // drag values bar.
                        dragHoldVector = vv;
                    }
                }
            }
        }

        #endregion

        #region "仮選択"

        /// <summary>
        /// 最終仮選択アイテムを設定
        /// </summary>
        private void SetLastTempItem()
        {
            // Must run before the temp item is recomputed: IsChangedTempItem compares against this
            // snapshot to decide whether the command is notified.
            enableLastTempItem = enableTempItem;
            lastTempItem.Copy(tempItem);
        }

        /// <summary>
        /// 最終仮選択アイテムが変更されていたらtrue
        /// </summary>
        /// <returns></returns>
        private bool IsChangedTempItem()
        {
            // Auxiliary-point mode never reports a change, so the command gets no move or leave
            // notices while auxiliary points are placed.
            if (addAdditionalPointMode == true)
            {
                return false;
            }

            // A switch between valid and invalid counts as a change; two invalid states count as
            // equal whatever the item holds.
            bool enable = enableTempItem;
            if (enableLastTempItem != enable)
            {
                return true;
            }
            if (!enable)
            {
                return false;
            }

            bool retv = !lastTempItem.IsEqual(tempItem);
            return retv;
        }

        /// <summary>
        /// 仮選択位置が有効ならtrue
        /// </summary>
        /// <returns></returns>
        private bool IsEnabledTempItem()
        {
            return enableTempItem;
        }

        /// <summary>
        /// 仮選択アイテムを現在の取得点から設定
        /// </summary>
        private void SetTempItem()
        {
            // The point is taken by the search method (the snap or mouse point, the divide point
            // of two picks, or the crossing once the first line is picked), projected onto the
            // plane (a snap point along the plane normal, a free point along the view) and
            // straightened; its plane X/Y become the item.
            switch (searchMethod)
            {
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
            // No point was found: the item becomes invalid and the projection is cleared, so
            // ViewportToSearch and the drawing helpers see no viewport.
            if (searchPointTempItem.Layout == null)
            {
                enableTempItem = false;
                projectLine = Line.Empty;
                projectViewport = null;
                return;
            }
            SetProjectLine(searchPointTempItem.Point, searchPointTempItem.Viewport, SearchSearchPoint == null);
            // revise and reviseAngleLength are both true here, so the length and angle pitches
            // apply whenever ReviseMode is in effect.
            SetReviseValue(projectLine.E, true, true);
            tempItem.XValue = reviseXValue;
            tempItem.YValue = reviseYValue;
            tempItem.InputKey = true;
            // A fresh pick discards any drag offset, so tempItem equals the revised value alone.
            dragValue = 0;
            dragXValue = 0;
            dragYValue = 0;
            enableTempItem = true;
        }

        /// <summary>
        /// 仮選択アイテム
        /// </summary>
        private void SetTempItem(double xValue, double yValue)
        {
            // Sets the item directly from plane X/Y, bypassing search and revision; with
            // reviseType None, DrawReviseLine draws nothing and the tooltip shows the X/Y form.
            tempItem.XValue = xValue;
            tempItem.YValue = yValue;
            tempItem.InputKey = true;

            reviseType = ReviseType.None;
            reviseXValue = xValue;
            reviseYValue = yValue;

            dragValue = 0;
            dragXValue = 0;
            dragYValue = 0;

            //投影
            projectLine = Line.Empty;
            projectViewport = null;


            //仮選択有効
            enableTempItem = true;
        }

        /// <summary>
        /// 仮選択アイテムをドラッグ
        /// </summary>
        /// <param name="value"></param>
        /// <param name="vector"></param>
        private void DragTempItem(double value, Point vector)
        {
            // The dragged distance runs along the given plane direction: value 10 with direction
            // (0.6,0.8) gives offsets 6 and 8, which are added to the revised base values.
            dragValue = value;

            double xValue = vector.X * value;
            dragXValue = xValue;

            double yValue = vector.Y * value;
            dragYValue = yValue;

            tempItem.XValue = reviseXValue + xValue;
            tempItem.YValue = reviseYValue + dragYValue;
            tempItem.InputKey = true;
        }

        /// <summary>
        /// 仮選択アイテムをドラッグ
        /// </summary>
        /// <param name="xValue"></param>
        /// <param name="yValue"></param>
        private void DragTempItem(double xValue, double yValue)
        {
            // The offsets are taken as given, without applying the drag pitch, and added to the
            // revised base values.
            dragXValue = xValue;
            dragYValue = yValue;
            tempItem.XValue = reviseXValue + xValue;
            tempItem.YValue = reviseYValue + dragYValue;
            tempItem.InputKey = true;
        }

        /// <summary>
        /// 仮選択アイテムのドラッグ算出
        /// </summary>
        private void DragTempItem()
        {
            // The mouse is brought into model space through projectViewport, the viewport of the
            // pick, not whichever viewport is under the cursor.
            Point p = ActivePaperPoint;

            Viewport vp = projectViewport;
            if (vp != null)
            {
                p = vp.PointToModel(p);
            }
            Point ep;
            if (vp != null)
            {
                ep = projectViewport.Normal;
            }
            else
            {
                ep = Point.ZVector;
            }
            // When the view normal and the plane normal test as vertical, no drag is derived: all
            // offsets are zeroed and the item stays at its revised value.
            if (ep.IsVertical(normal))
            {
                dragValue = 0;
                dragXValue = 0;
                dragYValue = 0;
            }
            else
            {
                // The plane used here passes through projectLine.S, the picked point, so offsets
                // are measured from the pick rather than from the plane base.
                Math.Point fp = Plane.Project(projectLine.S, normal, p, ep);
                p = fp;

                Point v1 = fp - projectLine.S;
                dragXValue = Point.Dot(vector, v1);

                Point v2 = fp - projectLine.S;
                double py = Point.Dot(Point.Cross(normal, vector), v2);
                dragYValue = py;

                // The drag pitch comes from the application-wide settings, not from
                // selectPointSettings, with one value for paper and one for model.
                double length;
                if (GetSelectDrawingMode() == DrawingMode.paper)
                {
                    length = Application.SelectPointSettings.DragPitchPaper;
                }
                else
                {
                    length = Application.SelectPointSettings.DragPitchModel;
                }

                // While holding, the offset is projected onto dragHoldVector, revised, then spread
                // back into X/Y: with direction (0.6,0.8) and offset (5,0) the projection is 3,
                // and after revision r the offsets become 0.6·r and 0.8·r.
                if (dragHold == true)
                {
                    Point fv = new Point(dragXValue, dragYValue, 0);

                    double value = Point.Dot(dragHoldVector, fv);
                    dragValue = value;
                    double rvalue = Calc.Revise(value, length);
                    dragValue = rvalue;
                    dragXValue = dragHoldVector.X * rvalue;
                    dragYValue = dragHoldVector.Y * rvalue;
                }
                else
                {
                    // Without a held direction, the X and Y offsets are revised separately.
                    dragXValue = Calc.Revise(dragXValue, length);
                    dragYValue = Calc.Revise(dragYValue, length);
                }
            }
            // The item is always the revised pick plus the drag offset; reviseXValue/reviseYValue
            // are left untouched so that each move recomputes the drag from scratch.
            tempItem.XValue = reviseXValue + dragXValue;
            tempItem.YValue = reviseYValue + dragYValue;
            tempItem.InputKey = true;
        }

        /// <summary>
        /// 選択アイテム
        /// </summary>
        private void Select()
        {
            // With a valid item, a click either stores an auxiliary point or reports the vector;
            // without one it only advances the two-pick search methods.
            if (enableTempItem == true)
            {
                if (addAdditionalPointMode == true)
                {
                    //追加点を追加
                    if (searchPointTempItem.Layout != null)
                    {
                        // The raw search point is stored, not its projection onto the plane.
                        Point p = searchPointTempItem.Point;
                        additionalPoints.Add(p);
                    }
                    addAdditionalPointMode = false;
                    // Unless the search mask is pinned, each finished pick returns to normal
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
                }
                else
                {
                    // A copy is passed, so the reported item does not follow later changes to
                    // tempItem.
                    SelectedVectorOnPlane item = new SelectedVectorOnPlane();
                    item.Copy(tempItem);

                    if (Application.SelectPointSettings.SearchPointMaskPinned == false)
                    {
                        StartSearchMethod(SearchMethod.Normal);
                        searchEntityType = null;
                    }
                    if (ActiveDrawingPanel != null)
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }
                    // enableTempItem is cleared only after this call returns, so during the
                    // callback this command still reports a valid item.
                    Command.OnSelectVectorOnPlane(item);
                    enableTempItem = false;
                    enableLastTempItem = false;
                }
            }
            else
            {
                switch (searchMethod)
                {
                    case SearchMethod.Divide:
                    case SearchMethod.Cross:
                        {
                            // The first pick of Divide or Cross is moved into
                            // searchMethodLastItem; on later moves SetTempItem combines it with
                            // the second pick.
                            if (searchMethodTempItem.Layout != null)
                            {
                                searchMethodLastItem.Copy(searchMethodTempItem);
                                searchMethodTempItem.Reset();
                            }
                            break;
                        }
                }
            }
        }


        #endregion

        #region "操作"

        /// <summary>
        /// マウスの移動座標が変更された
        /// </summary>
        private void ChangedActiveMousePoint()
        {
            // Per-move sequence: snapshot the old item, search by the current method, rebuild the
            // item, notify the command only on a change, then refresh the status bar, tooltip and
            // rubber.
            SetLastTempItem();

            switch (searchMethod)
            {
                case SearchMethod.OSnap:
                    // Point-type snapping passes the chosen OSnapType together with the entity
                    // filter.
                    SetSearchPoint(osnapType, null, searchEntityType);
                    break;
                case SearchMethod.Cross:
                    {
                        SelectedPoint item = searchMethodLastItem;
                        // Cross mode searches lines until the first line is kept, then searches
                        // for the crossing with it.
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
            SetTempItem();
            // A changed valid item is sent as a move and a lost item as a leave; an unchanged item
            // sends nothing.
            if (IsChangedTempItem() == true)
            {
                if (enableTempItem == true)
                {
                    SelectedVectorOnPlane item = tempItem;
                    Command.OnMoveVectorOnPlane(item);
                }
                else
                {
                    Command.OnLeaveVectorOnPlane();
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
        /// マウスの移動座標がドラッグ変更された
        /// </summary>
        private void DragActiveMousePoint()
        {
            // Same flow as a mouse move, but without a new search: only the drag offset is
            // recomputed from the cursor, so the pick stays fixed.
            SetLastTempItem();
            DragTempItem();
            if (IsChangedTempItem() == true)
            {
                if (enableTempItem == true)
                {
                    SelectedVectorOnPlane item = tempItem;
                    Command.OnMoveVectorOnPlane(item);
                }
                else
                {
                    Command.OnLeaveVectorOnPlane();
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
        /// ドラッグ値が変更された
        /// </summary>
        /// <param name="value"></param>
        /// <param name="vector"></param>
        private void ChangedDragValue(double value, Point vector)
        {
            // Called from the drag values bar for a held direction; the value from the bar
            // replaces the mouse drag.
            SetLastTempItem();
            DragTempItem(value, vector);
            if (IsChangedTempItem() == true)
            {
                if (enableTempItem == true)
                {
                    SelectedVectorOnPlane item = tempItem;
                    Command.OnMoveVectorOnPlane(item);
                }
                else
                {
                    Command.OnLeaveVectorOnPlane();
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
        /// ドラッグ値が変更された
        /// </summary>
        /// <param name="xValue"></param>
        /// <param name="yValue"></param>
        private void ChangedDragValue(double xValue, double yValue)
        {
            // Called from the drag values bar for free X/Y drags; the values from the bar replace
            // the mouse drag.
            SetLastTempItem();
            DragTempItem(xValue, yValue);
            if (IsChangedTempItem() == true)
            {
                if (enableTempItem == true)
                {
                    SelectedVectorOnPlane item = tempItem;
                    Command.OnMoveVectorOnPlane(item);
                }
                else
                {
                    Command.OnLeaveVectorOnPlane();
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
        /// 次を選択」操作
        /// </summary>
        private void NextOperation()
        {
            // Stepping through candidates happens only when a search point exists and no drag is
            // under way, since a drag keeps the pick fixed.
            if ((SearchSearchPoint != null) && (dragBegin == false))
            {
                SetLastTempItem();
                NextSearchPoint();
                SetTempItem();
                if (IsChangedTempItem() == true)
                {
                    if (enableTempItem == true)
                    {
                        SelectedVectorOnPlane item = tempItem;
                        Command.OnMoveVectorOnPlane(item);
                    }
                    else
                    {
                        Command.OnLeaveVectorOnPlane();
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
        /// 前を選択」操作
        /// </summary>
        private void PrevOperation()
        {
            // Mirror of NextOperation that steps to the previous candidate.
            if ((SearchSearchPoint != null) && (dragBegin == false))
            {
                SetLastTempItem();
                PrevSearchPoint();
                SetTempItem();
                if (IsChangedTempItem() == true)
                {
                    if (enableTempItem == true)
                    {
                        SelectedVectorOnPlane item = tempItem;
                        Command.OnMoveVectorOnPlane(item);
                    }
                    else
                    {
                        Command.OnLeaveVectorOnPlane();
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
        /// ステータスバーの座標を更新
        /// </summary>
        private void UpdateStatusBarPoint()
        {
            if (enableTempItem == true)
            {
                // The plane X/Y are turned back into a model point: base + vector·X + (normal ×
                // vector)·Y. With base (10,0,0), vector (1,0,0), normal (0,0,1), X 3 and Y 4 this
                // gives (13,4,0).
                Point yv = Point.Cross(normal, vector) * tempItem.YValue;
                Point xv = vector * tempItem.XValue;
                Math.Point p = basePoint + xv + yv;
                Viewport vp = projectViewport;
                // projectViewport lets the status bar convert the point for the viewport of the
                // pick; it is null after SetTempItem(x, y) or when there is no pick.
                SetStatusBarPointText(GetSelectDrawingMode(), vp, p);
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// Builds the tooltip from the revised value, the search point name, any drag offset, the
        /// mode hint and the next-search message; nothing is changed while the drag values bar is
        /// open.
        /// </summary>
        private void UpdateToolTip()
        {
            if (ActiveDrawingPanel != null)
            {
                if (dragValuesBar == null)
                {

                    string tooltip = string.Empty;
                    if (enableTempItem == true)
                    {
                        if (addAdditionalPointMode == false)
                        {
                            if (string.IsNullOrEmpty(tooltip) == false)
                            {
                                tooltip += "\n";
                            }
                            // In angle mode the tooltip shows the angle folded into ±90, plus the
                            // length: 150° shows as 30° and -120° as -60°, the same folding the
                            // revision uses.
                            if (reviseType == ReviseType.Angle)
                            {
                                Point rp = new Point(reviseXValue, reviseYValue, 0);

                                double angle = rp.AngleXY();
                                double length = rp.LengthXY();
                                if (angle > 90)
                                {
                                    angle = 180 - angle;
                                }
                                else if (angle < -90)
                                {
                                    angle = -180 - angle;
                                }
                                tooltip += string.Format("{0:0.##} °, {1:0.##} mm", angle, length);
                            }
                            else
                            {
                                tooltip += string.Format("X：{0:0.##} mm , Y：{1:0.##} mm", reviseXValue, reviseYValue);
                            }
                        }

                        string name = GetSearchPointName();
                        if (string.IsNullOrEmpty(name) == false)
                        {
                            // The search name follows the value in corner brackets, or stands on
                            // its own line in auxiliary mode, where no value is shown.
                            if (addAdditionalPointMode == false)
                            {
                                string end = "〕";
                                tooltip += " 〔" + name + end;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(tooltip) == false)
                                {
                                    tooltip += "\n";
                                }
                                tooltip += name;
                            }
                        }

                        // A held drag shows one signed distance and a free drag shows the X and Y
                        // offsets; a zero drag adds nothing.
                        if (dragHold)
                        {
                            double val = dragValue;
                            if (val != 0)
                            {
                                tooltip += string.Format(" +( {0:0.##} mm )", val);
                            }
                        }
                        else
                        {
                            double xval = dragXValue;
                            if ((xval != 0) || (dragYValue != 0))
                            {
                                tooltip += string.Format(" +( X：{0:0.##} mm , Y：{1:0.##} mm )", xval, dragYValue);
                            }
                        }

                        // The auxiliary-mode hint takes precedence over the caller's ToolTipText.
                        if (addAdditionalPointMode)
                        {
                            if (string.IsNullOrEmpty(tooltip) == false)
                            {
                                tooltip += "\n";
                            }
                            tooltip += "補助点の追加";
                        }
                        else if (string.IsNullOrEmpty(ToolTipText) == false)
                        {
                            if (string.IsNullOrEmpty(tooltip) == false)
                            {
                                tooltip += "\n";
                            }
                            tooltip += ToolTipText;
                        }

                        // The next-search hint is left out during a drag, when Next and Prev do
                        // nothing.
                        if (!dragBegin)
                        {
                            string next = GetNextSearchMessage();
                            if (string.IsNullOrEmpty(next) == false)
                            {
                                tooltip += "\n";
                                tooltip += next;
                            }
                        }
                    }
                    else
                    {
                        // With no valid item, only Divide mode shows a tooltip, naming the current
                        // search point and the next-search message.
                        if (searchMethod == SearchMethod.Divide)
                        {
                            string s = GetSearchPointName();
                            if (string.IsNullOrEmpty(s) == false)
                            {
                                tooltip = s;
                                string next = GetNextSearchMessage();
                                if (string.IsNullOrEmpty(next) == false)
                                {
                                    tooltip = s + "\n";
                                    tooltip += next;
                                }
                            }
                        }
                    }
                    // An empty result hides the tooltip rather than showing an empty one.
                    if (string.IsNullOrEmpty(tooltip) == false)
                    {
                        ActiveDrawingPanel.ShowToolTip(tooltip);
                    }
                    else
                    {
                        ActiveDrawingPanel.HideToolTip();
                    }
                }
            }
        }

        /// <summary>
        /// 補正線を描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        private void DrawReviseLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Only the active panel draws revision guides, and only for a valid item outside
            // auxiliary mode.
            if (ActiveDrawingPanel == drawingPanel)
            {
                if (enableTempItem == true)
                {
                    if (addAdditionalPointMode == false)
                    {
                        switch (reviseType)
                        {
                            case ReviseType.Angle:
                                {
                                    // Angle revision draws one line from the plane base to the
                                    // revised point.
                                    Math.Point bp = basePoint;
                                    Math.Point yv = Point.Cross(normal, vector) * reviseYValue;
                                    Math.Point xv = vector * reviseXValue;
                                    Math.Point p = basePoint + xv + yv;
                                    Viewport vp = projectViewport;
                                    // Model points are mapped to paper through the viewport of the
                                    // pick before being turned into window pixels.
                                    if (vp != null)
                                    {
                                        bp = vp.PointToPaper(bp);
                                        p = projectViewport.PointToPaper(p);
                                    }
                                    Pen pen = new Pen(Application.SystemColors.Rubber);
                                    // Any exception from drawing is caught and ignored; the pen is
                                    // disposed after either outcome.
                                    try
                                    {
                                        graphics.DrawLine(pen, drawingPanel.PointToWindow(bp.ToPointF()), drawingPanel.PointToWindow(p.ToPointF()));
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    pen?.Dispose();
                                    break;
                                }
                            case ReviseType.XY:
                                {
                                    // XY revision draws an L shape: first along vector to the X
                                    // value in the X-axis colour, then along normal × vector to
                                    // the Y value in the Y-axis colour.
                                    Math.Point bp = basePoint;

                                    Math.Point xv = vector * reviseXValue;
                                    Math.Point sp = basePoint + xv;

                                    Math.Point yv = Point.Cross(normal, vector) * reviseYValue;
                                    Math.Point p = sp + yv;
                                    Viewport vp = projectViewport;
                                    if (vp != null)
                                    {
                                        bp = vp.PointToPaper(bp);
                                        sp = projectViewport.PointToPaper(sp);
                                        p = projectViewport.PointToPaper(p);
                                    }
                                    Pen pen = new Pen(Application.SystemColors.AxisX);
                                    try
                                    {
                                        graphics.DrawLine(pen, drawingPanel.PointToWindow(bp.ToPointF()), drawingPanel.PointToWindow(sp.ToPointF()));
                                        pen.Color = Application.SystemColors.AxisY;
                                        graphics.DrawLine(pen, drawingPanel.PointToWindow(sp.ToPointF()), drawingPanel.PointToWindow(p.ToPointF()));
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    pen?.Dispose();
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// プロジェクシ線を描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        private void DrawProjectLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            if (ActiveDrawingPanel == drawingPanel)
            {
                if (enableTempItem == true)
                {
                    if (addAdditionalPointMode == false)
                    {
                        // The dotted projection line is drawn only for snapped points
                        // (paperProject false), and is skipped when the point already lies on the
                        // plane so that both ends coincide.
                        if (paperProject == false)
                        {
                            if (projectLine.S == projectLine.E)
                            {
                                return;
                            }

                            Math.Point sp = projectLine.S;
                            Math.Point ep = projectLine.E;
                            Viewport vp = projectViewport;
                            if (vp != null)
                            {
                                sp = vp.PointToPaper(sp);
                                ep = projectViewport.PointToPaper(ep);
                            }
                            Pen pen = new Pen(Application.SystemColors.AxisNone);
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            try
                            {
                                graphics.DrawLine(pen, drawingPanel.PointToWindow(sp.ToPointF()), drawingPanel.PointToWindow(ep.ToPointF()));
                            }
                            catch (Exception)
                            {
                            }
                            pen?.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ線を描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        private void DrawDragLine(DrawingPanel drawingPanel, Graphics graphics)
        {
            if (ActiveDrawingPanel == drawingPanel)
            {
                if (enableTempItem == true)
                {
                    // Dividing by drawingPanel.Scale keeps the tick length 3, tick spacing 5 and
                    // offset 8 in proportion to the panel scale; with scale 2 they become 1.5, 2.5
                    // and 4, and a zero scale keeps the raw numbers.
                    double xl = 3;
                    double al = 5;
                    double bl = 8;

                    try
                    {
                        double scale = drawingPanel.Scale;
                        if (scale != 0)
                        {
                            xl = 3 / scale;
                            al = 5 / scale;
                            bl = 8 / scale;
                        }

                        if (dragHold == true)
                        {
                            // Held drag: a dimension-style line is drawn beside the segment from
                            // the revised point to the dragged point, with ticks along the drag
                            // direction.
                            if (dragValue != 0)
                            {
                                double val;
                                // Only the sign of dragValue is used here, to make the unit
                                // direction point the way of the drag; the length comes from the
                                // end points.
                                if (dragValue < 0)
                                {
                                    val = -1;
                                }
                                else
                                {
                                    val = 1;
                                }
                                Math.Point vv = dragHoldVector * val;
                                Math.Point yv = vv;
                                Viewport vp = projectViewport;
                                if (vp != null)
                                {
                                    yv = vp.VectorToPaper(vv);
                                }
                                // The perpendicular of the paper direction gives the side on which
                                // the dimension line is offset.
                                Math.Point vertical = yv.Vertical();
                                Math.Point xv = vertical;

                                Math.Point xyv = Point.Cross(normal, vector) * reviseYValue;
                                Math.Point xxv = vector * reviseXValue;
                                // Start of the segment is the revised point rebuilt in model
                                // space, the same way UpdateStatusBarPoint does it.
                                Math.Point sp = basePoint + xxv + xyv;

                                Math.Point dirv = dragHoldVector * dragValue;
                                Math.Point ep = sp + dirv;

                                Viewport v = projectViewport;
                                if (v != null)
                                {
                                    sp = v.PointToPaper(sp);
                                    ep = projectViewport.PointToPaper(ep);
                                }

                                System.Drawing.Point dasp = drawingPanel.PointToWindow(sp.ToPointF());
                                System.Drawing.Point daep = drawingPanel.PointToWindow(ep.ToPointF());

                                Pen pen = new Pen(Application.SystemColors.Measure, 1);
                                Math.Point mp = xv * bl;

                                System.Drawing.Point fsp = drawingPanel.PointToWindow((sp - mp).ToPointF());
                                System.Drawing.Point fep = drawingPanel.PointToWindow((ep - mp).ToPointF());
                                graphics.DrawLine(pen, fsp, fep);
                                graphics.DrawLine(pen, dasp, fsp);
                                graphics.DrawLine(pen, daep, fep);

                                // One tick for each spacing step: a paper distance of 20 with
                                // spacing 5 gives 4 ticks, and a distance shorter than one step
                                // draws none.
                                int div = (int)(sp.Distance(ep) / al);
                              
                                for (int i = 0; i < div; i++)
                                {
                                    Math.Point mp4 = xv * xl;
                                    double d2 = i;
                                    Math.Point mp3f = yv * al * d2;

                                    System.Drawing.Point v6 = drawingPanel.PointToWindow((sp + mp3f - mp4).ToPointF());
                                    System.Drawing.Point v7 = drawingPanel.PointToWindow((sp + mp3f).ToPointF());

                                    graphics.DrawLine(pen, v7, v6);
                                }
                                // The drag segment itself is drawn last, wider and in the X-axis
                                // colour, over the dimension lines.
                                pen.Width = 2;
                                pen.Color = Application.SystemColors.AxisX;
                                graphics.DrawLine(pen, dasp, daep);
                                pen?.Dispose();
                            }
                        }
                        else
                        {
                            // Free drag: the X offset and the Y offset each get their own
                            // dimension, and the two meet at the corner mp.
                            if ((dragXValue != 0) || (dragYValue != 0))
                            {
                                double xval;
                                // Only the signs of the offsets set these unit directions; the
                                // lengths come from the points.
                                if (dragXValue < 0)
                                {
                                    xval = -1;
                                }
                                else
                                {
                                    xval = 1;
                                }
                                Math.Point xv = vector * xval;
                                Math.Point fxv = xv;

                                double yval;
                                if (dragYValue < 0)
                                {
                                    yval = -1;
                                }
                                else
                                {
                                    yval = 1;
                                }
                                Math.Point yv = Point.Cross(normal, vector) * yval;
                                Math.Point fyv = yv;
                                Viewport vp = projectViewport;
                                if (vp != null)
                                {
                                    fxv = vp.VectorToPaper(xv);
                                    fyv = vp.VectorToPaper(yv);
                                }

                                Math.Point reyv = Point.Cross(normal, vector) * reviseYValue;
                                Math.Point rexv = vector * reviseXValue;
                                Math.Point sp = basePoint + rexv + reyv;

                                Math.Point dtxv = vector * dragXValue;
                                Math.Point mp = sp + dtxv;

                                Math.Point dtyv = Point.Cross(normal, vector) * dragYValue;
                                Math.Point ep = mp + dtyv;

                                Viewport v = projectViewport;
                                if (v != null)
                                {
                                    sp = v.PointToPaper(sp);
                                    mp = projectViewport.PointToPaper(mp);
                                    ep = projectViewport.PointToPaper(ep);
                                }

                                Pen pen = new Pen(Application.SystemColors.Measure, 1);
                                System.Drawing.Point dasp = drawingPanel.PointToWindow(sp.ToPointF());
                                System.Drawing.Point damp = drawingPanel.PointToWindow(mp.ToPointF());
                                System.Drawing.Point daep = drawingPanel.PointToWindow(ep.ToPointF());

                                // X方向の寸法
                                Math.Point fmp = fyv * bl;
                                System.Drawing.Point fdasp = drawingPanel.PointToWindow((sp - fmp).ToPointF());
                                System.Drawing.Point fdamp = drawingPanel.PointToWindow((mp - fmp).ToPointF());
                                graphics.DrawLine(pen, fdasp, fdamp);
                                graphics.DrawLine(pen, dasp, fdasp);
                                graphics.DrawLine(pen, damp, fdamp);

                                // Ticks along the X leg, spaced by al and pointing away from the Y
                                // direction.
                                int div = (int)(sp.Distance(mp) / al);
                                for (int d = 0; d < div; d++)
                                {
                                    Math.Point fyd = fyv * xl;
                                    double l1 = d;
                                    Math.Point fxmd = fxv * al * l1;

                                    System.Drawing.Point v10 = drawingPanel.PointToWindow((sp + fxmd - fyd).ToPointF());
                                    System.Drawing.Point v11 = drawingPanel.PointToWindow((sp + fxmd).ToPointF());
                                    graphics.DrawLine(pen, v11, v10);
                                }

                                // Y方向の寸法
                                Math.Point fxp = fxv * bl;
                                System.Drawing.Point fdamp2 = drawingPanel.PointToWindow((mp + fxp).ToPointF());
                                System.Drawing.Point fdaep = drawingPanel.PointToWindow((ep + fxp).ToPointF());
                                graphics.DrawLine(pen, fdamp2, fdaep);
                                graphics.DrawLine(pen, damp, fdamp2);
                                graphics.DrawLine(pen, daep, fdaep);

                                // Ticks along the Y leg, spaced by al and offset toward the X
                                // direction.
                                div = (int)(mp.Distance(ep) / al);
                                for (int i = 0; i < div; i++)
                                {
                                    Math.Point fxd = fxv * xl;
                                    double l1 = i;
                                    Math.Point fymd = fyv * al * l1;

                                    System.Drawing.Point fb = drawingPanel.PointToWindow((mp + fymd + fxd).ToPointF());
                                    System.Drawing.Point fc = drawingPanel.PointToWindow((mp + fymd).ToPointF());
                                    graphics.DrawLine(pen, fc, fb);
                                }
                                pen.Width = 2;
                                pen.Color = Application.SystemColors.AxisY;
                                graphics.DrawLine(pen, damp, daep);

                                pen.Color = Application.SystemColors.AxisX;
                                graphics.DrawLine(pen, dasp, damp);
                                pen?.Dispose();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 補助線を表示
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        private void DrawSearchMethod(DrawingPanel drawingPanel, Graphics graphics)
        {
            if (ActiveDrawingPanel == drawingPanel)
            {
                if (enableTempItem == true)
                {
                    switch (searchMethod)
                    {
                        // In Divide mode, once the first pick is kept, a line joins the two picks
                        // and an 8-pixel square centred on the divide point marks it.
                        case SearchMethod.Divide:
                            {
                                SelectedPoint item = searchMethodLastItem;
                                if (item.Layout != null)
                                {
                                    SelectedPoint titem = searchMethodTempItem;
                                    if (titem.Layout != null)
                                    {
                                        Math.Point sp = item.Point;
                                        Math.Point ep = titem.Point;
                                        Math.Point p = searchPointTempItem.SearchPoint;
                                        Viewport vp = titem.Viewport;
                                        // The viewport of the second pick converts all three
                                        // points.
                                        if (vp != null)
                                        {
                                            sp = vp.PointToPaper(sp);
                                            ep = searchMethodTempItem.Viewport.PointToPaper(ep);
                                            p = searchMethodTempItem.Viewport.PointToPaper(p);
                                        }
                                        Pen pen = new Pen(Application.SystemColors.Rubber);
                                        try
                                        {
                                            graphics.DrawLine(pen, drawingPanel.PointToWindow(sp.ToPointF()), drawingPanel.PointToWindow(ep.ToPointF()));

                                            Rectangle r = new Rectangle();
                                            r.Location = drawingPanel.PointToWindow(p.ToPointF());
                                            r.X -= 4;
                                            r.Y -= 4;
                                            r.Width = 8;
                                            r.Height = 8;
                                            pen.Width = 2;
                                            graphics.DrawRectangle(pen, r);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        pen?.Dispose();
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// 操作方法を開始
        /// </summary>
        /// <param name="osnapType"></param>
        private void StartSearchMethod(OSnapType osnapType)
        {
            // Switching the method clears both picks of the two-step methods, so a half-finished
            // Divide or Cross is dropped.
            searchMethod = SearchMethod.OSnap;
            this.osnapType=osnapType;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();
        }

        /// <summary>
        /// 操作方法を開始
        /// </summary>
        /// <param name="searchMethod"></param>
        private void StartSearchMethod(SearchMethod searchMethod)
        {
            // osnapType is reset so that no point-type button shows as checked.
            this.searchMethod = searchMethod;
            osnapType = OSnapType.None;
            searchMethodLastItem.Reset();
            searchMethodTempItem.Reset();
        }

        #endregion

        #region "図形属性"

        /// <summary>
        /// 検索属性を設定
        /// </summary>
        /// <param name="entityType"></param>
        private void SetSearchEntityType(string entityType)
        {
            searchEntityType = entityType;
        }

        /// <summary>
        /// 検索属性を未設定
        /// </summary>
        private void ResetSearchEntityType()
        {
            searchEntityType = null;
        }

        #endregion

        #region "数値入力モード"

        /// <summary>
        /// 数値入力取消
        /// </summary>
        private void CancelFixLength()
        {
            // Leaves fix-length mode; MouseDown, the AddAdditionalPoint operation and Enter before
            // selecting call it.
            reviseFixLengthMode = false;
            reviseFixLength = string.Empty;
        }

        /// <summary>
        /// 数値入力を1文字後退
        /// </summary>
        private void BackFixLength()
        {
            // Back clears all typed input and leaves fix-length mode, then recomputes the item
            // from the current mouse point.
            if (reviseFixLengthMode == true)
            {
                reviseFixLengthMode = false;
                reviseFixLength = string.Empty;
                ChangedActiveMousePoint();
            }
        }


        /// <summary>
        /// 数値入力を加算
        /// </summary>
        /// <param name="keyChar"></param>
        private void AddFixLength(char keyChar)
        {
            // The first typed character starts a new input and discards any earlier text.
            if (reviseFixLengthMode == false)
            {
                reviseFixLength = string.Empty;
                reviseFixLengthMode = true;
            }

            // The 40-character limit counts only the part after the last comma, so X and Y each
            // have their own limit: for "12,345" only "345" is counted.
            string temp = reviseFixLength;
            int pos = temp.LastIndexOf(',');
            if (pos >= 0)
            {
                temp = temp.Remove(0, pos + 1);
            }

            // When the current part is full, the key is dropped with a beep.
            if (temp.Length >= 40)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }

            // Only digits and . + - * / are kept; the comma is added by Enter.
            if (((keyChar >= '0') && (keyChar <= '9')) ||
                (keyChar == '.') || (keyChar == '+') ||
                (keyChar == '-') || (keyChar == '*') ||
                (keyChar == '/'))
            {
                reviseFixLength += keyChar;
            }
        }

        #endregion




        /// <summary>
        /// 選択する平面を設定
        /// </summary>
        /// <param name="drawingMode"></param>
        /// <param name="basePoint"></param>
        /// <param name="normal"></param>
        /// <param name="vector"></param>
        public void SetPlane(DrawingMode drawingMode, Math.Point basePoint, Math.Point normal, Math.Point vector)
        {
            // Replacing the plane invalidates any item, since its X/Y were measured on the old
            // axes; enableLastTempItem is cleared too, so the next update reports a change only if
            // a new item appears.
            this.drawingMode = drawingMode;
            this.basePoint = basePoint;
            this.normal = normal;
            this.vector = vector;
            enableTempItem = false;
            enableLastTempItem = false;

        }

        /// <summary>
        /// 指定した位置が登録されていたらtrue
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool ContainsAdditionalPoint(Math.Point p)
        {
            // Lets callers check whether a point has already been added.
            bool retv = additionalPoints.Contains(p);
            return retv;
        }

        /// <summary>
        /// 補助点を追加
        /// </summary>
        /// <param name="pts"></param>
        public void AddAdditionalPoint(PointArray pts)
        {
            // Added points are offered through GetAdditionalPoint until Start, ModeChanged or
            // ClearAdditionalPoint empties the list.
            additionalPoints.Add(pts);
        }

        /// <summary>
        /// 補助点を追加
        /// </summary>
        /// <param name="p"></param>
        public void AddAdditionalPoint(Point p)
        {
            // Single-point form of the overload above, adding to the same list.
            additionalPoints.Add(p);
        }

        /// <summary>
        /// 補助点を全消去
        /// </summary>
        public void ClearAdditionalPoint()
        {
            additionalPoints.Clear();
        }

        /// <summary>
        /// Ends a drag: the DragCancel flag of the bar decides between dropping the item, as on a
        /// mouse leave, and selecting the value the bar last set.
        /// </summary>
        private void DragValuesBar_Closed(object sender, EventArgs e)
        {
            bool cancel = dragValuesBar.DragCancel;
            dragBegin = false;
            // dragValuesBar is cleared before MouseLeave or Select runs, because the mouse
            // handlers ignore events while it is set.
            dragValuesBar = null;
            if (cancel == true)
            {
                MouseLeave(null);
            }
            else
            {
                Select();
            }
        }

        /// <summary>
        /// The bar is given magnitudes only; this flag records that the held drag was negative at
        /// mouse-up, so ValueChanged restores the sign. A drag of -12.5 opens the bar with 12.5 and
        /// the flag true.
        /// </summary>
        private bool dragValueSignChange;
        /// <summary>
        /// Sign flags for the first and second values of an X/Y drag, set the same way in MouseUp.
        /// </summary>
        private bool dragValue1SignChange;
        private bool dragValue2SignChange;


        /// <summary>
        /// Feeds the values of the bar back as drag offsets: one value along dragHoldVector when
        /// holding, otherwise X and/or Y according to dragValuesBarMode.
        /// </summary>
        private void DragValuesBar_ValueChanged(object sender, EventArgs e)
        {
            if (dragHold == true)
            {
                DragValuesBar bar = dragValuesBar;
                if (bar != null)
                {
                    double dv = bar.Value1;
                    if (dragValueSignChange == true)
                    {
                        dv = -dv;
                    }
                    ChangedDragValue(dv, dragHoldVector);
                }
            }
            else
            {
                DragValuesBar bar = dragValuesBar;
                if (bar != null)
                {
                    double dv1 = bar.Value1;
                    double dv2 = bar.Value2;
                    if (dragValue1SignChange == true)
                    {
                        dv1 = -dv1;
                    }
                    if (dragValue2SignChange == true)
                    {
                        dv2 = -dv2;
                    }
                    switch (dragValuesBarMode)
                    {
                        // Mode 1 means only X was dragged and mode 2 only Y, so the single value
                        // goes to that axis and the other stays 0.
                        case 1:
                            ChangedDragValue(dv1, 0);
                            break;
                        case 2:
                            ChangedDragValue(0, dv1);
                            break;
                        default:
                            ChangedDragValue(dv1, dv2);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 0 when the bar shows both X and Y, 1 for X only, 2 for Y only; set in MouseUp.
        /// </summary>
        private int dragValuesBarMode;

        /// <summary>
        /// 数値入力モードならtrue
        /// </summary>
        private bool reviseFixLengthMode;

        /// <summary>
        /// 数値入力文字列
        /// </summary>
        private string reviseFixLength;

        #region ISelectCommand メンバ

        /// <summary>
        /// 図面の描画モード指定が可能ならfalse
        /// </summary>
        /// <returns></returns>
        internal override bool IsEnableDrawingModeChange()
        {
            // The drawing mode is fixed by SetPlane and cannot be changed while this command runs.
            return false;
        }

        /// <summary>
        /// 図面の描画モード取得
        /// </summary>
        /// <returns></returns>
        internal override DrawingMode GetSelectDrawingMode()
        {
            // Returns the mode given to SetPlane, which also selects the length and drag pitches.
            return drawingMode;
        }

        /// <summary>
        /// 操作メッセージ
        /// </summary>
        /// <returns></returns>
        internal override string GetOperationMessage()
        {
            // Normal or point-type search outside auxiliary mode gives null.
            string msg = null;
            switch (searchMethod)
            {
                case SearchMethod.Divide:
                    msg = "等分点を取得する２点を指定します";
                    break;
                case SearchMethod.Cross:
                    msg = "仮想交点を取得する２本の線を選択します";
                    break;
                default:
                    {
                        if (addAdditionalPointMode == true)
                        {
                            msg = "追加する補助点の位置を指定します";
                        }
                    }
                    break;
            }
            return msg;
        }

        /// <summary>
        /// コマンド開始時の処理
        /// </summary>
        internal override void Start()
        {
            // This database flag is set here and cleared in End, so the two stay paired.
            Database.HideViewButtonOnlyCurrentViewport = true;

            addAdditionalPointMode = false;
            // Each start drops the auxiliary points and any item left from an earlier run.
            additionalPoints.Clear();
            enableTempItem = false;
            enableLastTempItem = false;

            StartSearchMethod(SearchMethod.Normal);
            searchEntityType = null;

            //設定に依存しているので設定
            selectPointSettings.Load();
            ((Document)Command.Document).ShowSelectPointPanel();

        }


        /// <summary>
        /// コマンド終了時の処理
        /// </summary>
        internal override void End()
        {
            // Clears the item and the on-screen feedback, then stores the settings that Start
            // loaded.
            Database.HideViewButtonOnlyCurrentViewport = false;

            enableTempItem = false;
            if (ActiveDrawingPanel != null)
            {
                ActiveDrawingPanel.SetRedrawRubber();
                ActiveDrawingPanel.HideToolTip();
                SetStatusBarPointText();
            }
            selectPointSettings.Save();
        }

        /// <summary>
        /// コマンドが選択された後の処理
        /// </summary>
        internal override void Activated()
        {
            ((Document)Command.Document).ShowSelectPointPanel();
        }

        /// <summary>
        /// 座標モードが変更された際の処理
        /// </summary>
        internal override void ModeChanged()
        {
            // Auxiliary points are discarded whenever the coordinate mode changes.
            additionalPoints.Clear();
        }


        /// <summary>
        /// マウスダウン
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="point"></param>
        internal override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // Ignored while the drag values bar is open; a press cancels any typed length and
            // records where a possible drag starts.
            if (dragValuesBar == null)
            {
                CancelFixLength();
                SetActiveMousePoint(drawingPanel, point);
                mouseDownPoint = point;
                dragBegin = false;
            }
        }

        /// <summary>
        /// ドラッグ中の処理
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="point"></param>
        internal override void MouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // A drag needs the bar closed, the active panel, no auxiliary mode and a snapped
            // search point, and it starts only once the cursor leaves the range that
            // SelectItem.GetDragBeginRange gives around the press point.
            if ((dragValuesBar == null) && (ActiveDrawingPanel == drawingPanel) && (addAdditionalPointMode == false))
            {
                if (dragBegin == false)
                {
                    if (SearchSearchPoint == null)
                    {
                        return;
                    }
                    Rectangle r = SelectItem.GetDragBeginRange(mouseDownPoint);
                    if (r.Contains(point) == true)
                    {
                        return;
                    }
                    dragBegin = true;
                }
                // Once started, each move recomputes only the drag offset.
                SetActiveMousePoint(drawingPanel, point);
                DragActiveMousePoint();
            }
        }

        /// <summary>
        /// マウスを離した際の処理
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="point"></param>
        internal override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (dragValuesBar == null)
            {
                // A plain click selects at once.
                if (dragBegin == false)
                {
                    Select();
                }
                else
                {
                    // A non-zero drag opens the values bar for exact entry instead of selecting;
                    // Select then runs from DragValuesBar_Closed, and a zero drag just selects.
                    if ((dragXValue != 0) || (dragYValue != 0))
                    {
                        drawingPanel.HideToolTip();
                        if (dragHold)
                        {
                            double dsv = dragValue;
                            dragValueSignChange = false;
                            if (dsv < 0)
                            {
                                dragValueSignChange = true;
                                dsv = -dsv;
                            }
                            dragValuesBar = new DragValuesBar();
                            dragValuesBar.ValueCount = 1;
                            dragValuesBar.Title1Color = Application.SystemColors.AxisX;
                            dragValuesBar.Value1 = dsv;
                            dragValuesBar.Closed += new EventHandler(DragValuesBar_Closed);
                            dragValuesBar.ValueChanged += new EventHandler(DragValuesBar_ValueChanged);
                            dragValuesBar.Show(Application.MainForm);
                        }
                        else
                        {
                            double one;
                            double two;
                            dragValuesBar = new DragValuesBar();
                            // The bar shows one field when only one axis moved and two otherwise;
                            // dragValuesBarMode records which case was chosen.
                            if ((dragXValue != 0) && (dragYValue == 0))
                            {
                                dragValuesBarMode = 1;
                                dragValuesBar.ValueCount = 1;
                                dragValuesBar.Title1Color = Application.SystemColors.AxisX;
                                one = dragXValue;
                                two = 0;
                            }
                            else if ((dragXValue == 0) && (dragYValue != 0))
                            {
                                dragValuesBarMode = 2;
                                dragValuesBar.ValueCount = 1;
                                dragValuesBar.Title1Color = Application.SystemColors.AxisY;
                                one = dragYValue;
                                two = 0;
                            }
                            else
                            {
                                dragValuesBarMode = 0;
                                dragValuesBar.Title1Color = Application.SystemColors.AxisX;
                                dragValuesBar.Title2Color = Application.SystemColors.AxisY;
                                one = dragXValue;
                                two = dragYValue;
                            }
                            dragValue1SignChange = false;
                            dragValue2SignChange = false;
                            // Negative values are shown as magnitudes, with the sign kept in the
                            // flags: a Y drag of -4 shows 4 and sets dragValue1SignChange in mode
                            // 2.
                            if (one < 0)
                            {
                                dragValue1SignChange = true;
                                one = -one;
                            }
                            if (two < 0)
                            {
                                dragValue2SignChange = true;
                                two = -two;
                            }
                            dragValuesBar.Value1 = one;
                            dragValuesBar.Value2 = two;
                            dragValuesBar.Closed += new EventHandler(DragValuesBar_Closed);
                            dragValuesBar.ValueChanged += new EventHandler(DragValuesBar_ValueChanged);
                            dragValuesBar.Show(Application.MainForm);
                        }
                    }
                    else
                    {
                        Select();
                    }
                }
            }
        }

        /// <summary>
        /// マウスを動かした際の処理
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="point"></param>
        internal override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (dragValuesBar == null)
            {
                // On entering a different panel, the old panel's rubber is redrawn and the
                // previous search reset, so a candidate is not carried from one panel to another.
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
        /// マウスが離れた際の処理
        /// </summary>
        /// <param name="drawingPanel"></param>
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
                // A leave cancels any drag and rebuilds with no active point; if the search then
                // finds nothing, a valid item turns into a leave notice.
                dragBegin = false;
                SetActiveMousePoint(null, System.Drawing.Point.Empty);
                ChangedActiveMousePoint();
            }
        }

        /// <summary>
        /// マウスの右ボタンでドラッグ中にマウスの右ボタンを押した
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="point"></param>
        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
        }

        /// <summary>
        /// キーが押された際の処理
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="e"></param>
        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
        }

        /// <summary>
        /// キーが押された際の処理
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="e"></param>
        internal override void KeyPress(DrawingPanel drawingPanel, KeyPressEventArgs e)
        {
            // Typed digits and operators go to fix-length input only without a drag, with revision
            // in effect and outside auxiliary mode; each key rebuilds the item at once.
            if (((e.KeyChar >= '0') && (e.KeyChar <= '9')) ||
                (e.KeyChar == '.') || (e.KeyChar == '+') ||
                (e.KeyChar == '-') || (e.KeyChar == '*') ||
                (e.KeyChar == '/'))
            {
                if ((dragBegin == false) && (ReviseMode == true))
                {
                    if (addAdditionalPointMode == false)
                    {
                        AddFixLength(e.KeyChar);
                        ChangedActiveMousePoint();
                    }
                }
            }
        }

        /// <summary>
        /// マウスカーソルを設定
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="point"></param>
        internal override void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // The no-entry cursor shows when there is no active mouse point and no drag; Cross
            // uses the entity cursor, and other methods use CursorName unless auxiliary points are
            // being added.
            if ((IsEnableActiveMousePoint() == false) && (dragBegin == false))
            {
                drawingPanel.Cursor = Application.Cursors["No"];
            }
            else
            {
                switch (searchMethod)
                {
                    case SearchMethod.Cross:
                        drawingPanel.Cursor = Application.Cursors["SelectEntity"];
                        break;
                    default:
                        {
                            if ((string.IsNullOrEmpty(CursorName) == false) && (addAdditionalPointMode == false))
                            {
                                drawingPanel.Cursor = Application.Cursors[CursorName];
                            }
                            else
                            {
                                drawingPanel.Cursor = Application.Cursors["SelectPoint"];
                            }
                        }
                        break;
                }
            }
          
        }

        /// <summary>
        /// ボタンが押された
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="value"></param>
        internal override void Operation(string operation, string value)
        {
            // Next and Prev step through the search candidates.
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
                // Each point-type button toggles: pressing the active type returns to normal
                // search, and any other type switches to that one.
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.End))
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.End);
                }
            }
            else if (operation == "SearchMiddle")
            {
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Middle))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Center))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Cross))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.OnLine))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.RouteEdge))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Text))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Connect))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Base))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.ArchLine))
                {
                    StartSearchMethod(SearchMethod.Normal);
                }
                else
                {
                    StartSearchMethod(OSnapType.ArchLine);
                }
            }
            else if (operation == "SearchGrid")
            {
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Grid))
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
                if ((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Origin))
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
                // Divide and the two-line crossing toggle the same way, with their own search
                // methods.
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
                // An empty value clears the entity filter.
                if (string.IsNullOrEmpty(value) == true)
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
                // Toggling auxiliary mode first drops a valid item as on a mouse leave, then
                // clears typed input and returns to normal search.
                if (enableTempItem == true)
                {
                    MouseLeave(null);
                }
                addAdditionalPointMode = !addAdditionalPointMode;
                CancelFixLength();
                StartSearchMethod(SearchMethod.Normal);
            }
            else if (operation == "RepeatTemp")
            {
                // Sends the current item to the command again without changing it.
                if (enableTempItem == true)
                {
                    SelectedVectorOnPlane item = tempItem;
                    Command.OnMoveVectorOnPlane(item);
                }
            }

            else if (operation == "Revise")
            {
                // Flips the stored revise flag; the Ctrl inversion in ReviseMode is not part of
                // the stored value.
                byte revise = (byte)(selectPointSettings.Revise ? 0 : 1);
                selectPointSettings.SetRevise(revise != 0);
            }

            else if (operation == "Search")
            {
                byte search = (byte)(selectPointSettings.Search ? 0 : 1);
                selectPointSettings.SetSearch(search != 0);
            }
            else if (operation == "LengthPitch")
            {
                selectPointSettings.SetLengthPitch(GetSelectDrawingMode(), StringConvert.ToDouble(value));
            }
            else if (operation == "AnglePitch")
            {
                // An AnglePitch value of "X,Y" selects XY revision; any other value is passed on
                // as an angle pitch.
                string xykey = "X,Y";
                selectPointSettings.SetAnglePitch(value == xykey, StringConvert.ToDouble(value));
            }
        }

        /// <summary>
        /// ボタン状態
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="status"></param>
        internal override void OperationStatus(string operation, CommandStatus status)
        {
            if (operation == "Next")
            {
                // Next and Prev are enabled whenever a search point exists, including during a
                // drag.
                byte ok = (byte)((SearchSearchPoint == null) ? 0 : 1);
                status.Enabled = ok != 0;
            }
            else if (operation == "Prev")
            {
                byte ok = (byte)((SearchSearchPoint == null) ? 0 : 1);
                status.Enabled = (ok != 0);
            }
            else if (operation == "SearchEdge")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.End)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchMiddle")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Middle)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchCenter")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Center)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchCross")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Cross)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchOnLine")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.OnLine)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchRouteEdge")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.RouteEdge)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchText")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Text)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchConnect")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Connect)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchBase")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Base)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchArchLine")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.ArchLine)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchGrid")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Grid)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchOrigin")
            {
                status.Enabled = true;
                byte on = (byte)(((searchMethod == SearchMethod.OSnap) && (osnapType == OSnapType.Origin)) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchDivide")
            {
                status.Enabled = true;
                byte on = (byte)((searchMethod == SearchMethod.Divide) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchCross2")
            {
                status.Enabled = true;
                byte on = (byte)((searchMethod == SearchMethod.Cross) ? 1 : 0);
                status.Checked = (on != 0);
            }
            else if (operation == "SearchEntity")
            {
                status.Enabled = true;
                // The filter button shows as checked when a filter is set and reports its value.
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
                // RepeatTemp is available only with a valid item.
                status.Enabled = enableTempItem;
            }
            else if (operation == "Revise")
            {
                status.Enabled = true;
                // Shows the effective revise state, including the Ctrl inversion.
                status.Checked = ReviseMode;
            }
            else if (operation == "Search")
            {
                status.Enabled = true;
                status.Checked = SnapMode;
            }
            else if (operation == "LengthPitch")
            {
                status.Enabled = true;
                double length;
                length = selectPointSettings.GetLengthPitch(GetSelectDrawingMode());
                status.Value = length.ToString();
            }
            else if (operation == "AnglePitch")
            {
                status.Enabled = true;
                status.Value = selectPointSettings.AnglePitch;
            }
            else if (operation == "LengthPitchList")
            {
                status.Enabled = true;
                // Names the pitch list to offer, chosen by the drawing mode.
                if (GetSelectDrawingMode() == DrawingMode.paper)
                {
                    status.Value = "RevisePitchPaper";
                }
                else
                {
                    status.Value = "RevisePitchModel";
                }
            }
            else if (operation == "AnglePitchList")
            {
                status.Enabled = true;
                status.Value = "ReviseAngleXY";
            }
            else if (operation == "ReviseFixLength")
            {
                // Fix-length input is enabled only outside a drag and with revision in effect, the
                // same condition KeyPress uses.
                byte emd = (byte)((!dragBegin && ReviseMode) ? 1 : 0);
                status.Enabled = (emd != 0);
                if (string.IsNullOrEmpty(reviseFixLength) == false)
                {
                    // Shows the typed text as a distance in angle mode, or split into X and Y
                    // parts in XY mode: "10,20" shows X=10, Y=20.
                    if (reviseType == ReviseType.Angle)
                    {
                        status.Value = string.Format("距離={0}", reviseFixLength);
                    }
                    else
                    {
                        string[] s = reviseFixLength.Split(new char[] { ',' });
                        int length = s.Length;
                        if (length > 1)
                        {
                            status.Value = string.Format("X={0}, Y={1}", s[0], s[1]);
                        }
                        else if (length > 0)
                        {
                            status.Value = string.Format("X={0}", s[0]);
                        }
                    }
                }
                else
                {
                    // Empty input shows the bare prompt for the current mode.
                    if (reviseType == ReviseType.Angle)
                    {
                        status.Value = "距離=";
                    }
                    else
                    {
                        status.Value = "X=";
                    }
                }
            }
        }

        /// <summary>
        /// エンター押下時処理、強制コマンド終了なら true
        /// </summary>
        /// <returns></returns>
        internal override bool Enter()
        {

            // In XY mode the first Enter on typed input adds the comma, so further digits go to Y;
            // a later Enter, or any Enter in angle mode, selects the item if it is valid.
            if (reviseFixLengthMode == true)
            {
                if ((reviseType != ReviseType.Angle) && (reviseFixLength != null) && (reviseFixLength.IndexOf(',') < 0))
                {
                    reviseFixLength = reviseFixLength + ",";
                }
                else
                {
                    if (enableTempItem==true)
                    {
                        CancelFixLength();
                        Select();
                    }
                }
            }
            else
            {
                // Returns false only outside fix-length input, with normal search and no auxiliary
                // mode; every other path returns true.
                if ((addAdditionalPointMode == false) && (searchMethod == SearchMethod.Normal))
                {
                   return false;
                }
            }

            return true;
         
        }

        /// <summary>
        /// エンター処理中の状態
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        internal override bool EnterStatus(CommandStatus status)
        {
            // Mirrors Enter: enabled in fix-length mode when an item exists, disabled in auxiliary
            // mode or non-normal search, and false is returned for the plain state.
            if (reviseFixLengthMode == true)
            {
                status.Enabled = enableTempItem;
            }
            else if (addAdditionalPointMode == true)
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
        /// バック押下時処理、強制コマンド終了なら true
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        internal override bool Back(bool ctrl)
        {
            // Back first clears typed input; otherwise it steps back the search method: point-type
            // search returns to normal, Divide or Cross drop the first pick or, without one,
            // return to normal, and auxiliary mode is left.
            if (reviseFixLengthMode == true)
            {
                BackFixLength();
            }
            else
            {
                switch (searchMethod)
                {
                    case SearchMethod.OSnap:
                        {
                            StartSearchMethod(SearchMethod.Normal);
                        }
                        break;
                    case SearchMethod.Divide:
                        {
                            SelectedPoint item = searchMethodLastItem;
                            if (item.Layout == null)
                            {
                                StartSearchMethod(SearchMethod.Normal);
                            }
                            else
                            {
                                item.Reset();
                            }
                        }
                        break;
                    case SearchMethod.Cross:
                        {
                            SelectedPoint item = searchMethodLastItem;
                            if (item.Layout == null)
                            {
                                StartSearchMethod(SearchMethod.Normal);
                            }
                            else
                            {
                                item.Reset();
                            }
                        }
                        break;
                    default:
                        {
                            if (addAdditionalPointMode == false)
                            {
                                // Returns false only in normal search outside auxiliary mode with
                                // no typed input.
                                return false;
                            }
                            addAdditionalPointMode = false;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// バック押下時処理状態
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        internal override bool BackStatus(bool ctrl, CommandStatus status)
        {
            // Enabled in exactly the cases where Back acts, and returns false for the same plain
            // state.
            if (reviseFixLengthMode == true)
            {
                status.Enabled = true;
            }
            else
            {
                switch (searchMethod)
                {
                    case SearchMethod.OSnap:
                        {
                            status.Enabled = true;
                        }
                        break;
                    case SearchMethod.Divide:
                        {
                            status.Enabled = true;
                        }
                        break;
                    case SearchMethod.Cross:
                        {
                            status.Enabled = true;
                        }
                        break;
                    default:
                        {
                            if (addAdditionalPointMode == false)
                            {
                                return false;
                            }
                            status.Enabled = true;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// レイアウトに表示される仮線を描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="drawingResource"></param>
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
            // Layout drawing only highlights the search entity; all other guides go through
            // DrawWindowRubber.
            DrawSearchEntity(drawingPanel, drawingResource);
        }

        /// <summary>
        /// ウィンドウに表示される仮線を描画
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="graphics"></param>
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            // Drawn in this order, so later guides paint over earlier ones: search point, search
            // line, divide guide, projection, revision, and the drag dimensions last.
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
