/*
 * Lists the anti-seismic classes a support part allows, and builds the drag trackers used to edit
 * the sizes of several kinds of support. The anti-seismic list is read from a comma-separated item
 * property, and the yes/no check reuses that list. Each tracker builder reads size values with
 * GetParameterDouble and places points by offsetting BasePoint along the part's Normal, YVector
 * and Vector axes. It adds the resulting trackers to the Trackers collection passed in and returns
 * nothing. Each method here except the debug property ends with GC.KeepAlive(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport
    {
        /// <summary>
        /// 対応する耐震種別を取得する
        /// </summary>
        /// <param name="antiseismicOnly">耐震種別のみ</param>
        public List<SupportSelectionAntiseismicClass> GetCompatibleSupportSelectionAntiseismicClasses(
            bool antiseismicOnly)
        {
            // The 耐震種別 property holds a comma-separated list of class names. A null or empty value
            // returns a new empty list, so callers get an empty list rather than null.
            var text = GetPartsItem().GetPropertyValue("耐震種別");
            if (string.IsNullOrEmpty(text))
            {
                // GC.KeepAlive keeps this instance reachable up to this call, so it cannot be
                // collected while the work above is still running.
                GC.KeepAlive(this);
                return new List<SupportSelectionAntiseismicClass>();
            }

            var retList = new List<SupportSelectionAntiseismicClass>();

            // Entries are split on commas only and are not trimmed. Each entry is converted in
            // turn, so listing order and duplicates carry into the result.
            var arr = text.Split(new char[] { ',' });
            foreach (var item in arr)
            {
                var enm = item.ToEnum<SupportSelectionAntiseismicClass>();
                // With antiseismicOnly false every converted entry is kept. With true, なし entries
                // are dropped. For example, a value listing なし and one other class gives both
                // classes in order when false, and only the other class when true.
                if (!antiseismicOnly || enm != SupportSelectionAntiseismicClass.なし)
                {
                    retList.Add(enm);
                }
            }

            GC.KeepAlive(this);
            return retList;
        }

        /// <summary>
        /// 指定の耐震種別がこの部材で選べるか（「耐震種別」に挙がっているか。なしも含めて見る）
        /// </summary>
        /// <param name="antiseismicClass">耐震種別</param>
        public bool IsEnabledSupportSelectionAntiseismicClass(SupportSelectionAntiseismicClass antiseismicClass)
        {
            // Passing false keeps なし in the list, so なし counts as selectable whenever the property
            // names it.
            return GetCompatibleSupportSelectionAntiseismicClasses(false).Contains(antiseismicClass);
        }

        /// <summary>
        /// 支持経路プリミティブ
        /// </summary>
        public XYZAxisAndSize DebugSupportRoutePrimitive
        {
            get
            {
                // Forwards to GetSupportRoutePrimitive on every read, so the value is recomputed
                // each time rather than cached.
                return GetSupportRoutePrimitive();
            }
        }

        /// <summary>
        /// 変更用トラッカー追加：吊りバンド
        /// </summary>
        /// <param name="partsID">LocalID</param>
        /// <param name="drawingSurface">画面</param>
        private void AddModifyLengthTrackersForHangingBand(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            /////////////////////////////////////////////////////
            // 高さ変更用トラッカー追加

            string key = null;
            // The length parameter depends on the band kind. A standing band uses パラメータ①, a floor
            // band or all-screw bolt uses パラメータＸ, and every other band uses パラメータＺ.
            if (partsID.IsStandingBand())
            {
                key = "パラメータ①";
            }
            else if (partsID.IsFloorBand() || partsID.IsAllScrewBolt())
            {
                key = "パラメータＸ";
            }
            else
            {
                key = "パラメータＺ";
            }

            double length = GetParameterDouble(key);

            // A standing band runs along YVector, and every other kind runs along Normal. Only for
            // a standing band is Reverse applied to v before it is scaled.
            var v = partsID.IsStandingBand() ? YVector : Normal;

            if (partsID.IsStandingBand()) v.Reverse();

            // The far end is BasePoint moved by length along v. For example, BasePoint (0,0,0),
            // Normal (0,0,1) and パラメータＺ 500 give endPt (0,0,500).
            var end = v * length;
            var endPt = BasePoint + end;
            var start = BasePoint;

            {
                // The two trackers form a pair. The EdgePoint tracker sits at the far end, takes
                // BasePoint as its other point and points along v. The BasePoint tracker sits at
                // BasePoint, takes the far end and points along -v, so either end can be dragged
                // away from the other.
                var tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "EdgePoint", endPt, start, v);
                trackers.Insert(tracker);
                var v2 = v * -1;
                var tracker2 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "BasePoint", start, endPt, v2);
                trackers.Insert(tracker2);
            }

            if (partsID.IsStandingBand())
            {
                // key is reset because GetParameter fills it by reference. The pass-point tracker
                // is added only when the PassPoint(1) parameter is returned.
                key = null;
                if (GetParameter("PassPoint(1)", ref key))
                {
                    var normal = -YVector;
                    var begin = BasePoint;
                    // The stored text is parsed into a point, and the tracker runs from there back
                    // toward BasePoint along -YVector.
                    var end2 = Point.Parse(key);
                    var tracker = CreateModifyNoMenuOnAxisTracker(
                        drawingSurface, "PassPoint(1)", end2, begin, normal);

                    trackers.Insert(tracker);
                }
            }

            // Keeps this part reachable until every tracker above has been built and inserted.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更用トラッカー追加：振れ止め付き吊りバンド
        /// </summary>
        /// <param name="partsID">LocalID</param>
        /// <param name="drawingSurface">画面</param>
        /// <remarks>
        /// 位置合わせ付吊りバンドの支持には以下３つのトラッカーを使用する
        ///  　軸(Normal)に対して平行に移動するトラッカー
        ///  　平面(法線=Vector)に対して平行に移動するトラッカー(左)
        ///  　平面(法線=Vector)に対して平行に移動するトラッカー(右)
        /// </remarks>
        private void AddModifyLengthTrackersForHangingBandWithSteadyRest(
            PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            /////////////////////////////////////////////////////
            // 高さ変更用トラッカー追加

            var length = GetParameterDouble("パラメータＺ");
            // allPt is the far end of the band, パラメータＺ along Normal from BasePoint. The overall,
            // centre, left and right trackers are all placed from it.
            var end = Normal * length;
            var allPt = BasePoint + end;

            {
                var normal = Normal;
                // Two trackers share allPt and Normal. The one below uses Size mode, for changing
                // the length, and the centre one uses Move mode. Either tracker is added only when
                // the create call returns non-null.
                var tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "AllHangBandPoint", allPt, allPt, normal);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Size;
                    trackers.Add(tracker);
                }
            }
            // 中心のトラッカーを追加
            {
                var normal = Normal;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "CenterHangBandPoint", allPt, allPt, normal);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Move;
                    trackers.Add(tracker);
                }
            }
            // 吊りボルトの接続点のトラッカー追加
            {
                // The base tracker sits at BasePoint with BasePoint as both of its points, and
                // points along -Normal, opposite the far-end trackers.
                var v2 = -Normal;
                var start = BasePoint;
                var begin = BasePoint;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "BaseHangBandPoint", begin, start, v2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Move;
                    trackers.Add(tracker);
                }
            }

            // 位置合わせ金具用                              
            double horsShoeExpansion = GetParameterDouble("パラメータ②");
            double horsShoeSpace = GetParameterDouble("パラメータ④");

            // The left alignment fitting sits パラメータ④ toward -YVector and パラメータ② back toward
            // BasePoint from allPt. For example, allPt (0,0,500), YVector (0,1,0), Normal (0,0,1),
            // ② 100 and ④ 50 give leftPt (0,-50,400).
            var endFar = Normal * horsShoeExpansion;
            var endNear = YVector * horsShoeSpace;
            // 左トラッカー座標
            var leftPt = allPt - endNear - endFar;
            {
                Point leftHorsShoeNormal = -YVector;
                // An on-plane tracker with Vector as the plane normal and -YVector as its own
                // direction. It is drawn in GreenPivot colour with Type None.
                var tracker = CreateModifyOnPlaneTracker(
                    drawingSurface, "LeftHangBandPoint", leftPt, leftPt, Vector, leftHorsShoeNormal);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Move;
                    tracker.ClientColorNo = SystemColorNo.GreenPivot;
                    tracker.Type = TrackerType.None;
                    trackers.Add(tracker);
                }
            }

            double horsShoeExpansion2 = GetParameterDouble("パラメータ③");
            double horsShoeSpace2 = GetParameterDouble("パラメータ⑤");

            var endFar2 = Normal * horsShoeExpansion2;
            var endNear2 = YVector * horsShoeSpace2;

            // 右トラッカー座標
            var rightPt = allPt + endNear2 - endFar2;
            {
                // This mirrors the left side, using パラメータ⑤ toward +YVector, パラメータ③ back along
                // Normal, and -Vector as the plane normal.
                Point rightHorsShoeNormal = YVector;
                var tracker = CreateModifyOnPlaneTracker(
                    drawingSurface, "RightHangBandPoint", rightPt, rightPt, -Vector, rightHorsShoeNormal);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Move;
                    tracker.ClientColorNo = SystemColorNo.GreenPivot;
                    tracker.Type = TrackerType.None;
                    trackers.Add(tracker);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更用トラッカー追加：２点吊り
        /// </summary>
        /// <param name="partsID">LocalID</param>
        /// <param name="drawingSurface">画面</param>
        private void AddModifyLengthTrackersForHangingBandTwoPointHanger(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            /////////////////////////////////////////////////////
            // 高さ変更用トラッカー追加
            var length = GetParameterDouble("パラメータＺ");
            // As in the steady-rest band, the overall Size tracker sits パラメータＺ along Normal from
            // BasePoint.
            var end = Normal * length;
            var allPt = BasePoint + end;

            {
                var normal = Normal;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "AllHangerPoint", allPt, allPt, normal);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Size;
                    trackers.Add(tracker);
                }
            }

            Point leftPt = default(Point);
            Point rightPt = default(Point);

            // The left and right points come from the insert items named A and B rather than from
            // parameters. If a name is missing, its point stays default(Point). If a name repeats,
            // the last matching item wins.
            foreach (SupportInsertItem item in GetSupportInsertItems())
            {
                var key = "A";
                if (item.Name == key)
                {
                    leftPt = item.Point;
                }
                else
                {
                    var key2 = "B";
                    if (item.Name == key2)
                    {
                        rightPt = item.Point;
                    }
                }
            }
            // The left hanger tracker points along -Normal and the right one along Normal. Both
            // use Move mode and use their own point as both ends.
            var normal2 = -Normal;
            var tracker2 = CreateModifyNoMenuOnAxisTracker(
                drawingSurface, "LeftHangerPoint", leftPt, leftPt, normal2);

            if (tracker2 != null)
            {
                tracker2.Mode = TrackerMode.Move;
                trackers.Add(tracker2);
            }

            var normal3 = Normal;

            var tracker3 = CreateModifyNoMenuOnAxisTracker(
                drawingSurface, "RightHangerPoint", rightPt, rightPt, normal3);

            if (tracker3 != null)
            {
                tracker3.Mode = TrackerMode.Move;
                trackers.Add(tracker3);
            }

            {
                // The base tracker at BasePoint points along -Normal. It is built the same way as
                // the one in the hanging-band builders.
                var v2 = -Normal;
                var start = BasePoint;
                var begin = BasePoint;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "BaseHangerPoint", begin, start, v2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Move;
                    trackers.Add(tracker);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更用トラッカー追加：吊り
        /// </summary>
        /// <param name="partsID">LocalID</param>
        /// <param name="drawingSurface">画面</param>
        private void AddModifyLengthTrackersForHanger(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            /////////////////////////////////////////////////////
            // 高さ変更用トラッカー追加

            double length = GetParameterDouble("パラメータＸ");

            double preLength;

            // The length to subtract depends on the steel type. Double, C and flat steel use
            // パラメータ⑮. Lip and dactor steel use パラメータ⑯. Every other type uses パラメータ⑱. The checks
            // run in that order, so a part matching both groups takes ⑮.
            if (!IsSteelDouble && !IsSteelOfCType && !IsSteelOfFlatType)
            {
                if (!IsSteelOfLipType && !IsSteelOfDactorType)
                {
                    preLength = GetParameterDouble("パラメータ⑱");
                }
                else
                {
                    preLength = GetParameterDouble("パラメータ⑯");
                }
            }
            else
            {
                preLength = GetParameterDouble("パラメータ⑮");
            }
            Point normal = Normal;

            // allPt is the hanger length minus the chosen length, measured along Normal. For
            // example, パラメータＸ 600 and ⑱ 100 give dLength 500, so allPt is 500 along Normal from
            // BasePoint.
            var dLength = length - preLength;
            var dEnd = normal * dLength;
            var allPt = BasePoint + dEnd;

            {
                var tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "AllHangerPoint", allPt, allPt, Normal);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Size;
                    trackers.Add(tracker);
                }
            }

            double dstanceX = GetParameterDouble("パラメータＹ");
            double length2 = GetParameterDouble("パラメータ①");
            // hYNormal is half of パラメータＹ along YVector, and end is パラメータ① along Normal.
            var hYNormal = YVector * dstanceX * 0.5;
            var end = Normal * length2;
            {
                // The left point is offset both sideways and back by パラメータ①. With the numbers
                // above, Y 400 and ① 50, it sits at (0,-200,450).
                var left = allPt - hYNormal - end;

                {
                    var normal2 = -Normal;

                    var tracker2 = CreateModifyNoMenuOnAxisTracker(
                        drawingSurface, "LeftHangerPoint", left, left, normal2);

                    if (tracker2 != null)
                    {
                        tracker2.Mode = TrackerMode.Move;
                        trackers.Add(tracker2);
                    }
                }
            }

            {
                // The right point is offset sideways only, with no ① offset. With the same numbers
                // it sits at (0,200,500).
                var right = allPt + hYNormal;
                {
                    var normal2 = Normal;

                    var tracker2 = CreateModifyNoMenuOnAxisTracker(
                        drawingSurface, "RightHangerPoint", right, right, normal2);

                    if (tracker2 != null)
                    {
                        tracker2.Mode = TrackerMode.Move;
                        trackers.Add(tracker2);
                    }
                }
            }

            {
                var v2 = -Normal;
                var start = BasePoint;
                var begin = BasePoint;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "BaseHangerPoint", begin, start, v2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Move;
                    trackers.Add(tracker);
                }
            }

            // 位置合わせ金具用
            if (partsID.IsHangerWithSteadyRest())
            {
                // Clamp trackers are built only for hangers with a steady rest. Each sits half of
                // パラメータＹ plus its own gap (④ left, ⑤ right) out along YVector, and its own
                // expansion (⑥ left, ⑦ right) back along Normal from allPt. For example, Y 400, ④
                // 30 and ⑥ 80 give a left point 230 toward -YVector and 80 back from allPt.
                double clamperExpansion = GetParameterDouble("パラメータ⑥");
                double clamperSpace = GetParameterDouble("パラメータ④");

                var endFar = Normal * clamperExpansion;
                var halfDistance = dstanceX * 0.5;
                var endNear = YVector * (halfDistance + clamperSpace);
                // 左トラッカー座標
                var leftPt = allPt - endNear - endFar;
                {
                    Point leftClamperNormal = -YVector;
                    var tracker = CreateModifyOnPlaneTracker(
                        drawingSurface, "LeftClamperHangerPoint", leftPt, leftPt, Vector, leftClamperNormal);

                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.Move;
                        tracker.ClientColorNo = SystemColorNo.GreenPivot;
                        tracker.Type = TrackerType.None;
                        trackers.Add(tracker);
                    }
                }

                double clamperExpansion2 = GetParameterDouble("パラメータ⑦");
                double clamperSpace2 = GetParameterDouble("パラメータ⑤");

                var endFar2 = Normal * clamperExpansion2;
                var endNear2 = YVector * (halfDistance + clamperSpace2);
                // 右トラッカー座標
                var rightPt = allPt + endNear2 - endFar2;
                {
                    Point rightClamperNormal = YVector;
                    var tracker = CreateModifyOnPlaneTracker(
                        drawingSurface, "RightClamperHangerPoint", rightPt, rightPt, -Vector, rightClamperNormal);

                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.Move;
                        tracker.ClientColorNo = SystemColorNo.GreenPivot;
                        tracker.Type = TrackerType.None;
                        trackers.Add(tracker);
                    }
                }
            }

            // 吊り金具用サイズ変更トラッカー
            {
                // Builds the mid-side points of the two hanger legs. middlePt lies half of (X − ①
                // − preLength) along Normal and half of Y toward -YVector. middlePt2 lies half of
                // dLength along Normal and half of Y toward +YVector. For example, X 600, ① 50, ⑱
                // 100 and Y 400 give (0,-200,225) and (0,200,250), and sizeCenterPt (0,0,237.5).
                var start01 = YVector * dstanceX * 0.5;
                var start02 = Normal * (length - length2 - preLength) * 0.5;
                var middlePt = BasePoint + start02 - start01;
                var start03 = YVector * dstanceX * 0.5;
                var start04 = Normal * dLength * 0.5;
                var middlePt2 = BasePoint + start04 + start03;
                var sizeCenterPt = (middlePt + middlePt2) * 0.5;
                var normal1 = -YVector;
                {
                    // The two size trackers pass each other's point as their second point and
                    // point outward, -YVector on the left and +YVector on the right. Both share
                    // sizeCenterPt and use mode None.
                    var tracker = CreateModifyOnAxisTrackerForHanger(drawingSurface
                        , "HangerLeftPoint", middlePt, middlePt2, normal1
                        , visible: true, length: true, mode: TrackerMode.None
                        , sizeCenterPoint: sizeCenterPt);

                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }

                {
                    var normal2 = YVector;

                    var tracker = CreateModifyOnAxisTrackerForHanger(drawingSurface
                        , "HangerRightPoint", middlePt2, middlePt, normal2
                        , visible: true, length: true, mode: TrackerMode.None
                        , sizeCenterPoint: sizeCenterPt);

                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更用トラッカー追加：空調設備用振止め
        /// </summary>
        /// <param name="partsID">LocalID</param>
        /// <param name="drawingSurface">画面</param>
        private void AddModifyLengthTrackersForSteadyRestForAirConditioningEquipment(
            PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            /////////////////////////////////////////////////////
            // 高さ変更用トラッカー追加

            var length = GetParameterDouble("パラメータＸ");
            var width = GetParameterDouble("パラメータＹ");
            var height = GetParameterDouble("パラメータＺ");
            var normal = Normal;
            {
                // normal is transformed into screen space only when a drawing surface is given;
                // otherwise the part's own Normal is tested. This copy is used only for the Z
                // checks below, and the trackers themselves still use the untransformed axes.
                if (drawingSurface != null) normal *= drawingSurface.TransformMatrix;
            }

            // The four corners of the bracket outline lie in the Vector/YVector plane through
            // BasePoint. For example, width 200, height 100, Vector (1,0,0) and YVector (0,1,0)
            // give r_pt_end (-100,50), l_pt_end (100,50), l_pt_start (-100,-50) and r_pt_start
            // (100,-50).
            var start = BasePoint;
            var end = YVector * height / 2;
            var end2 = Vector * width / 2;
            var r_pt_end = start - end2 + end;

            var end3 = YVector * height / 2;
            var end4 = Vector * width / 2;
            var l_pt_end = start + end4 + end3;

            var end5 = YVector * height / 2;
            var end6 = Vector * width / 2;
            var l_pt_start = start - end6 - end5;

            var end7 = YVector * height / 2;
            var end8 = Vector * width / 2;
            var r_pt_start = start + end8 - end7;

            // トラッカー追加
            if (!Calc.IsNearZero(normal.Z))
            {
                {
                    // Each rectangle-edge tracker is given one corner and the corner diagonally
                    // opposite it. With the example above, LeftTopPointOfLower takes (-100,50) and
                    // (100,-50).
                    var vr1 = r_pt_end;
                    var v = r_pt_start;
                    var normal2 = Normal;
                    var vector = Vector;
                    var tracker = CreateModifyRectangleEdgeTracker
                        (drawingSurface, "LeftTopPointOfLower", vr1, v, normal2, vector);
                    trackers.Add(tracker);
                }

                {
                    var vr1 = l_pt_start;
                    var vr2 = l_pt_end;
                    var normal2 = Normal;
                    var vector = Vector;
                    var tracker = CreateModifyRectangleEdgeTracker
                        (drawingSurface, "LeftBottomPointOfLower", vr1, vr2, normal2, vector);
                    trackers.Add(tracker);
                }

                {
                    var v = l_pt_end;
                    var v2 = l_pt_start;
                    var normal2 = Normal;
                    var vector = Vector;
                    var tracker = CreateModifyRectangleEdgeTracker(
                        drawingSurface, "RightTopPointOfLower", v, v2, normal2, vector);

                    trackers.Add(tracker);
                }

                {
                    var v = r_pt_end;
                    var v2 = r_pt_start;
                    var normal2 = Normal;
                    var vector = Vector;
                    var tracker = CreateModifyRectangleEdgeTracker(
                        drawingSurface, "RightBottomPointOfLower", v2, v, normal2, vector);

                    trackers.Add(tracker);
                }
            }

            // 補助桁のトラッカー
            // 座標
            var dLength = length;
            var dEnd = Normal * dLength;
            var allPt = BasePoint + dEnd;

            // These are the midpoints of the outline's sides at BasePoint. The first two are half
            // the height along ±YVector, and the last two are half the width along ±Vector.
            var middle1 = YVector * height * 0.5;
            var startPt0UpperLong = start + middle1;
            var middle2 = YVector * height * 0.5;
            var startPt1UpperLong = start - middle2;
            var middle3 = Vector * width * 0.5;
            var startPt2UpperShot = start - middle3;
            var middle4 = Vector * width * 0.5;
            var startPt3UpperShot = start + middle4;
            var mode = ValleLia.Drawing.TrackerMode.Size;
            // The side trackers use Size mode unless the same Z test that adds the corner trackers
            // passes, in which case their mode is None.
            if (!Calc.IsNearZero(normal.Z))
            {
                mode = TrackerMode.None;
            }

            {   // 短辺
                // トラッカー種類 短辺上
                var normal3 = YVector;
                var tracker = CreateModifyOnAxisTrackerForForAirConAntiSwayBracket(
                    drawingSurface, "TopPointOfLower", startPt0UpperLong, startPt1UpperLong, normal3,
                    visible: false,
                    length: false,
                    mode: mode);
                trackers.Add(tracker);
                // トラッカー種類 短辺下
                var v3 = YVector * -1;
                var tracker2 = CreateModifyOnAxisTrackerForForAirConAntiSwayBracket(
                    drawingSurface, "BottomPointOfLower", startPt1UpperLong, startPt0UpperLong, v3
                    , visible: false
                    , length: false
                    , mode: mode);
                trackers.Add(tracker2);
            }

            {   // 長辺
                // トラッカー種類 長辺左
                var v2 = Vector * -1;
                var tracker = CreateModifyOnAxisTrackerForForAirConAntiSwayBracket
                    (drawingSurface, "LeftPointOfLower", startPt2UpperShot, startPt3UpperShot, v2
                    , visible: false
                    , length: false
                    , mode: mode);
                trackers.Add(tracker);
                // トラッカー種類 長辺右
                var v3 = Vector;
                var tracker2 = CreateModifyOnAxisTrackerForForAirConAntiSwayBracket
                    (drawingSurface, "RightPointOfLower", startPt3UpperShot, startPt2UpperShot, v3
                    , visible: false
                    , length: false
                    , mode: mode);
                trackers.Add(tracker2);
            }

            {
                // 上端の中心
                var v2 = Normal;
                // The upper centre tracker sits at allPt, パラメータＸ along Normal, and resizes with
                // Size mode. The lower centre tracker at BasePoint moves the whole part with Move
                // mode. Each takes the other's point as its second point.
                var tracker = CreateModifyOnAxisTrackerForForAirConAntiSwayBracket
                    (drawingSurface, "CenterPointOfUpper", allPt, start, v2
                    , visible: false
                    , length: false
                    , mode: TrackerMode.Size);

                trackers.Add(tracker);
            }
            {
                // 下端の中心
                var v2 = Normal * -1;
                var tracker = CreateModifyOnAxisTrackerForForAirConAntiSwayBracket
                    (drawingSurface, "CenterPointOfLower", start, allPt, v2
                    , visible: false
                    , length: false
                    , mode: TrackerMode.Move);

                trackers.Add(tracker);
            }

            // 防振基礎作成用トラッカーを追加
            double parameter0 = GetParameterDouble("パラメータ①");
            double parameter1 = GetParameterDouble("パラメータ②");

            // 上端の四隅
            var end20 = YVector * height * 0.5;
            // The upper corners repeat the lower corner layout, shifted to allPt.
            var end21 = Vector * width * 0.5;
            var r_pt_upper_end = allPt - end21 + end20;

            var end22 = YVector * height * 0.5;
            var end23 = Vector * width * 0.5;
            var l_pt_upper_end = allPt + end23 + end22;

            var end24 = YVector * height * 0.5;
            var end25 = Vector * width * 0.5;
            var l_pt_upper_start = allPt - end25 - end24;

            var end26 = YVector * height * 0.5;
            var end27 = Vector * width * 0.5;
            var r_pt_upper_start = allPt + end27 - end26;

            // 高さ（サイズ）方向
            var end12 = Normal * parameter0;
            // Each AntiSwayInterval1 tracker sits パラメータ① below its upper corner and points along
            // -Normal toward BasePoint. For example, X 800 and ① 100 put the four trackers 700
            // along Normal. All four share one name.
            var dst = r_pt_upper_end - end12;
            var end13 = Normal * parameter0;
            var dst2 = l_pt_upper_end - end13;
            var end14 = Normal * parameter0;
            var dst3 = l_pt_upper_start - end14;
            var end15 = Normal * parameter0;
            var dst4 = r_pt_upper_start - end15;
            var v4 = Normal * -1;
            var tracker3 = CreateMachineParamChangeTracker
                (drawingSurface, "AntiSwayInterval1", dst, r_pt_upper_end, v4, TrackerMode.Move);
            trackers.Add(tracker3);
            var v5 = Normal * -1;
            var tracker4 = CreateMachineParamChangeTracker
                (drawingSurface, "AntiSwayInterval1", dst3, l_pt_upper_start, v5, TrackerMode.Move);
            trackers.Add(tracker4);
            var v6 = Normal * -1;
            var tracker5 = CreateMachineParamChangeTracker
                (drawingSurface, "AntiSwayInterval1", dst2, l_pt_upper_end, v6, TrackerMode.Move);
            trackers.Add(tracker5);
            var v7 = Normal * -1;
            var tracker6 = CreateMachineParamChangeTracker
                (drawingSurface, "AntiSwayInterval1", dst4, r_pt_upper_start, v7, TrackerMode.Move);
            trackers.Add(tracker6);

            // 左右移動方向
            var end16 = Normal * parameter1;
            // Each AntiSwayInterval2 tracker sits パラメータ② above its lower corner and points along
            // Normal. For example, ② 150 puts them 150 along Normal from BasePoint.
            var dst5 = r_pt_end + end16;
            var end17 = Normal * parameter1;
            var dst6 = l_pt_end + end17;
            var end18 = Normal * parameter1;
            var dst7 = l_pt_start + end18;
            var end19 = Normal * parameter1;
            var dst8 = r_pt_start + end19;
            var v8 = Normal;

            var tracker7 = CreateMachineParamChangeTracker
                (drawingSurface, "AntiSwayInterval2", dst5, r_pt_end, v8, TrackerMode.Move);

            trackers.Add(tracker7);
            var v9 = Normal;
            var tracker8 = CreateMachineParamChangeTracker
                (drawingSurface, "AntiSwayInterval2", dst7, l_pt_start, v9, TrackerMode.Move);
            trackers.Add(tracker8);

            var v10 = Normal;
            var tracker9 = CreateMachineParamChangeTracker
                (drawingSurface, "AntiSwayInterval2", dst6, l_pt_end, v10, TrackerMode.Move);

            trackers.Add(tracker9);

            var v11 = Normal;
            var tracker10 = CreateMachineParamChangeTracker
                (drawingSurface, "AntiSwayInterval2", dst8, r_pt_start, v11, TrackerMode.Move);

            trackers.Add(tracker10);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更用トラッカー追加：つなぎ金物
        /// </summary>
        private void AddModifyLengthTrackersForSupportSteelBracket(
            PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            /////////////////////////////////////////////////////
            // 高さ変更用トラッカー追加

            double ＬenHeight = GetParameterDouble("パラメータＹ");    // ｻﾎﾟｰﾄ高さ
            double length2 = GetParameterDouble("パラメータＸ");    // 厚み

            // 幅方向
            Point normal;
            // The width direction flips with the bracket kind. It is YVector when
            // IsSupportSteelBracket is true and -YVector otherwise, so every width-related point
            // below is mirrored between the two kinds.
            if (IsSupportSteelBracket)
            {
                normal = YVector;
            }
            else
            {
                normal = -YVector;
            }
            var hYNormal = normal * ＬenHeight;
            // The first width handle sits パラメータＹ against normal and points back along -normal, and
            // the second sits at BasePoint. For example, Y 300 with IsSupportSteelBracket true
            // puts the first at 300 toward -YVector.
            var start = BasePoint - hYNormal;
            {
                var normal2 = -normal;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "RightPointOfUpper", start, start, normal2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.None;
                    trackers.Add(tracker);
                }
            }
            {
                var start2 = BasePoint;
                // This handle points along normal, away from the opposite width handle.
                var normal2 = normal;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "LeftPointOfUpper", start2, start2, normal2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.None;
                    trackers.Add(tracker);
                }
            }

            // 厚み方向
            var hXNormal = Normal * length2;
            // The thickness handle sits パラメータＸ along -Normal from BasePoint and points further
            // along -Normal.
            var start3 = BasePoint - hXNormal;
            {
                var normal2 = -Normal;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "CenterPointOfLower", start3, start3, normal2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.None;
                    trackers.Add(tracker);
                }
            }

            // 幅方向
            var hCenterYNormal = normal * ＬenHeight * 0.5;
            // The upper centre handle sits halfway across the width, at half of パラメータＹ against
            // normal, and points along Normal.
            var center1 = BasePoint - hCenterYNormal;
            {
                var normal2 = Normal;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "CenterPointOfUpper", center1, center1, normal2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.None;
                    trackers.Add(tracker);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更用トラッカー追加：支持鋼材カウンター付き
        /// </summary>
        /// <param name="partsID">LocalID</param>
        /// <param name="drawingSurface">画面</param>
        private void AddModifyLengthTrackersForSupportSteelCounter(
            PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            /////////////////////////////////////////////////////
            // 高さ変更用トラッカー追加

            double thickness = GetParameterDouble("パラメータＸ");    // 厚さ
            double supportSteelWidth = GetParameterDouble("パラメータＹ");    // 支持鋼材幅

            // 厚さ方向
            var normalL = Normal * thickness;

            // Both width handles are raised パラメータＸ along Normal and spread half of パラメータＹ each way
            // along YVector. For example, thickness 20 and width 100 give right (0,50,20) and left
            // (0,-50,20).
            var normalR = YVector * supportSteelWidth * 0.5;
            var center1 = BasePoint + normalR + normalL;
            {
                var normal2 = YVector;
                var tracker = CreateModifyNoMenuOnAxisTracker(
                    drawingSurface, "RightPointOfUpper", center1, center1, normal2);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.None;
                    trackers.Add(tracker);
                }
            }

            {
                var normalL2 = Normal * thickness;

                var normalR2 = YVector * supportSteelWidth * 0.5;

                var end14 = BasePoint - normalR2 + normalL2;
                {
                    var normal2 = -YVector;
                    var tracker = CreateModifyNoMenuOnAxisTracker(
                        drawingSurface, "LeftPointOfUpper", end14, end14, normal2);

                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.None;
                        trackers.Add(tracker);
                    }
                }

            }

            {
                // The lower centre handle stays at BasePoint pointing along -Normal, and the upper
                // one sits at the thickness along Normal. These two frame the thickness.
                var center2 = BasePoint;

                {
                    var normal2 = -Normal;
                    var tracker = CreateModifyNoMenuOnAxisTracker(
                        drawingSurface, "CenterPointOfLower", center2, center2, normal2);

                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.None;
                        trackers.Add(tracker);
                    }
                }
            }

            {
                var start = Normal * thickness;
                var start18 = BasePoint + start;
                {
                    var normal2 = Normal;
                    var tracker = CreateModifyNoMenuOnAxisTracker(
                        drawingSurface, "CenterPointOfUpper", start18, start18, normal2);

                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.None;
                        trackers.Add(tracker);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更用トラッカー追加：支持鋼材吊りボルトセットタイプ
        /// </summary>
        /// <param name="partsID">LocalID</param>
        /// <param name="drawingSurface">画面</param>
        private void AddModifyLengthTrackersForSupportSteelHangingBracket(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            /////////////////////////////////////////////////////
            // 高さ変更用トラッカー追加

            double length = GetParameterDouble("パラメータＸ");    // 長さ
            double spaceHeight = GetParameterDouble("パラメータＹ");    // つなぎ金具間高さ
            double contactParameter = GetParameterDouble("パラメータ⑮");     // 支持鋼材接触長さ
            double contactLength;   // 支持鋼材接触長さ

            // 幅方向
            var hYNormal = YVector * spaceHeight * 0.5;
            // The width handles sit half of パラメータＹ each way along YVector from BasePoint and point
            // outward.
            var start = BasePoint - hYNormal;
            {
                var normal2 = -YVector;
                var tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfUpper", start, start, normal2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.None;
                    trackers.Add(tracker);
                }
            }
            {
                var middle = YVector * spaceHeight * 0.5;
                var startPt = BasePoint + middle;
                var normal2 = YVector;
                var tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfUpper", startPt, startPt, normal2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.None;  // 横幅
                    trackers.Add(tracker);
                }
            }

            // 厚み方向
            if (IsSupportSteelHangingBracket2)
            {
                contactLength = contactParameter;
            }
            else
            {
                contactLength = 0;
            }
            var hXNormal = Normal * (length - contactLength);   // 吊りボルト入隅の交差部から底までの寸法を引いている
            // contactLength is パラメータ⑮ only for IsSupportSteelHangingBracket2 and 0 otherwise. For
            // example, X 250 and ⑮ 40 put the lower handle 210 along -Normal, while other kinds
            // put it at the full 250.
            var start3 = BasePoint - hXNormal;

            {
                var normal2 = -Normal;
                var tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower", start3, start3, normal2);

                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.None;  // 高さ
                    trackers.Add(tracker);
                }
            }

            // 補足
            {
                var end14 = BasePoint;
                var normal2 = Normal;
                // This is the only handle in this builder with Move mode; the width and height
                // handles use None.
                var tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfUpper", end14, end14, normal2);

                if (tracker != null)
                {
                    // 立ち上がり片が上下するトラッカー
                    tracker.Mode = TrackerMode.Move;
                    trackers.Add(tracker);
                }
            }

            GC.KeepAlive(this);
        }
    }
}
