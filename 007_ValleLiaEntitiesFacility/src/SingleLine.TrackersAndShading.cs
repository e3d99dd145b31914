/*
 * Builds the editing handles for a single-line depiction and answers hidden-line, shading,
 * interference, aggregate, clipping, validation, fire-compartment and zone queries, mostly by
 * consulting the member entities whose IDs are held in OnLineIDs. That list is the shared state:
 * each ID is resolved with FindEntity, and a route member's chained items 1 and 2 are treated as
 * its two ends. Which end lies upstream is decided by the sign of the member's end-to-end
 * difference measured along this line's Vector. CreateTrackers first finds the two outer ends by
 * scanning the list from the front and from the back, then assembles rotate, end, move, height,
 * size, branch and purpose-mark trackers from them. Most members finish with GC.KeepAlive(this)
 * before returning.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Entities.Facility
{
    public partial class SingleLine : FacilityEntity, IRoute
    {
        /// <summary>
        /// Returns null for any surface that is not a model surface, and also when OnLineIDs is
        /// null. In center-line mode it returns an empty Trackers list. The picked point only
        /// affects where the move, height, size and branch trackers are anchored.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface, ValleLia.Math.Point point)
        {
            if (drawingSurface.Type == DrawingSurfaceType.Model)
            {
                if (OnLineIDs == null)
                {
                    return null;
                }

                Trackers list = new Trackers();

                // Everything below is skipped in center-line mode, so the list returned at the end
                // stays empty.
                if (!centerLineMode)
                {
                    //① 複数の配管を連結している場合で、その配管の端点で双方向Vより求めたトラッカー(＋▲)
                    bool createRouteTrackers = !IsNeckCreateTracker();

                    // ①returnの条件である 2つある単線配管の一方の単線端点のID
                    Int32 i;
                    // State for the upstream end. It keeps these defaults (StartPoint, end 1, no
                    // chained item, not connected) when no member of OnLineIDs qualifies in the
                    // front scan.
                    uint onLineID1 = 0;
                    // Starts false but is overwritten unconditionally once the tracker line has
                    // been built below.
                    bool AllVector3DVertical = false;
                    Point endPoint1 = StartPoint;
                    Point vector1;
                    short cpointSelect1 = 1;
                    ValleLia.Entities.FacilityItems.ChainedItem ci1 = null;//端点が接続しているOnLineIDが対象配管(単線)のChainedItem
                    bool connect1 = false;//双方向矢印の該当端点が対象になる場合

                    FacilityEntity dEntitiy1;
                    // Holds a pipe-create tracker taken from a non-route member. It is kept only
                    // when that member offers exactly one such tracker.
                    Tracker dTracker1 = null;

                    // Front-to-back scan. It stops at the first route member that can be drawn as
                    // a single line and has both chained items, or at the first non-route member
                    // that yields a unique pipe-create tracker.
                    if (0 < OnLineIDs.Count)
                    {
                        for (i = 0; i < OnLineIDs.Count; i++)
                        {
                            dEntitiy1 = FindEntity(OnLineIDs[i]) as FacilityEntity;
                            if (dEntitiy1 != null)
                            {
                                if (dEntitiy1.IsRoute() && dEntitiy1.canSingleDepiction(drawingSurface) &&
                                    dEntitiy1.get_ChainedItem(2) != null && dEntitiy1.get_ChainedItem(1) != null)
                                {
                                    cpointSelect1 = 1;
                                    // When both ends of the member coincide, direction cannot be
                                    // judged. End 1 is then preferred, and end 2 is used only if
                                    // end 1 is not a connecting end.
                                    if (dEntitiy1.get_ChainedItem(2).Point.IsNear(dEntitiy1.get_ChainedItem(1).Point))
                                    {
                                        cpointSelect1 = 1;

                                        if (!dEntitiy1.get_ChainedItem(1).ConnectEnd)
                                        {
                                            cpointSelect1 = 2;
                                        }
                                    }
                                    else
                                    {
                                        vector1 = Vector;
                                        // The member's item-1-to-item-2 difference is measured
                                        // along this line's Vector. For example, with Vector
                                        // (1,0,0), item 1 at (0,0,0) and item 2 at (5,0,0), the
                                        // component is 5 > 0, so end 1 is the upstream end.
                                        if ((dEntitiy1.get_ChainedItem(2).Point - dEntitiy1.get_ChainedItem(1).Point).ComponentsOfVector(vector1) > 0)
                                        {
                                            cpointSelect1 = 1;
                                        }
                                        else
                                        {
                                            cpointSelect1 = 2;
                                        }
                                    }

                                    // Records the chosen end's connect flag, center point and
                                    // owner ID. These feed the end tracker created further down.
                                    ci1 = dEntitiy1.get_ChainedItem(cpointSelect1);
                                    connect1 = ci1.ConnectEnd;
                                    endPoint1 = ci1.CenterPoint;
                                    onLineID1 = dEntitiy1.ID;

                                    // Only the chained item is dropped here. The endpoint, ID and
                                    // connect flag stay set, so a connecting end can still get a
                                    // pipe-create tracker through connect1.
                                    if (!dEntitiy1.IsCreatePipingTracker(cpointSelect1))
                                    {
                                        ci1 = null;
                                    }

                                    // Only the first qualifying route member from the front
                                    // decides the upstream end.
                                    break;
                                }
                                else if (dEntitiy1.canSingleDepiction(drawingSurface) && !dEntitiy1.IsShowSingleMark())
                                {
                                    //END-UNIT等はReturn処理しない
                                    Trackers dtrackers = dEntitiy1.CreateTrackers(drawingSurface);
                                    // For non-route members the search borrows a pipe-create
                                    // tracker instead, recognised by a command prefix of
                                    // "Cmd.Facility.PipingCreate".
                                    if (dtrackers != null)
                                    {
                                        if (dtrackers.Count > 0)
                                        {
                                            foreach (Tracker dtracker in dtrackers.List)
                                            {
                                                if (!string.IsNullOrEmpty(dtracker.Command) && dtracker.Command.StartsWith("Cmd.Facility.PipingCreate"))
                                                {
                                                    // A second matching tracker makes the choice
                                                    // ambiguous. The borrowed tracker is cleared and the
                                                    // inner loop stops, so nothing from this member is
                                                    // used.
                                                    if (dTracker1 != null)
                                                    {
                                                        dTracker1 = null;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        dTracker1 = dtracker;
                                                    }
                                                }
                                            }
                                            // The outer scan ends only when exactly one tracker
                                            // was found. After an ambiguous member, scanning
                                            // continues with the next ID.
                                            if (dTracker1 != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // State for the downstream end, filled by the same search run from the back of
                    // OnLineIDs. It defaults to EndPoint and end 2.
                    Point endPoint2 = EndPoint;
                    bool connect2 = false;
                    Tracker dTracker2 = null;
                    UInt32 onLineID2 = 0;
                    short cpointSelect2 = 1;
                    ValleLia.Entities.FacilityItems.ChainedItem ci2 = null;//端点が接続しているOnLineIDが対象配管(単線)のChainedItem
                    {
                        FacilityEntity dEntitiy2 = null;
                        for (i = OnLineIDs.Count - 1; i >= 0; i--)
                        {
                            dEntitiy2 = FindEntity(OnLineIDs[i]) as FacilityEntity;
                            if (dEntitiy2 != null)
                            {
                                if (dEntitiy2.IsRoute() && dEntitiy2.canSingleDepiction(drawingSurface) &&
                                    dEntitiy2.get_ChainedItem(2) != null && dEntitiy2.get_ChainedItem(1) != null)
                                {
                                    cpointSelect2 = 2;
                                    // Mirror of the front scan: for coincident ends, end 2 is
                                    // preferred unless it is not a connecting end, in which case
                                    // end 1 is taken.
                                    if (dEntitiy2.get_ChainedItem(2).Point.IsNear(dEntitiy2.get_ChainedItem(1).Point))
                                    {
                                        cpointSelect2 = 2;

                                        if (!dEntitiy2.get_ChainedItem(2).ConnectEnd)
                                        {
                                            cpointSelect2 = 1;
                                        }
                                    }
                                    else
                                    {
                                        vector1 = Vector;
                                        // A positive component along Vector means item 2 is the
                                        // downstream end; otherwise item 1 is.
                                        if ((dEntitiy2.get_ChainedItem(2).Point - dEntitiy2.get_ChainedItem(1).Point).ComponentsOfVector(vector1) > 0)
                                        {
                                            cpointSelect2 = 2;
                                        }
                                        else
                                        {
                                            cpointSelect2 = 1;
                                        }
                                    }

                                    ci2 = dEntitiy2.get_ChainedItem(cpointSelect2);
                                    connect2 = ci2.ConnectEnd;
                                    endPoint2 = ci2.CenterPoint;
                                    onLineID2 = dEntitiy2.ID;

                                    if (!dEntitiy2.IsCreatePipingTracker(cpointSelect2))
                                    {
                                        ci2 = null;
                                    }

                                    break;
                                }
                                else if (dEntitiy2.canSingleDepiction(drawingSurface) && !dEntitiy2.IsShowSingleMark())
                                {
                                    //END-UNIT等はReturn処理しない
                                    Trackers dtrackers = dEntitiy2.CreateTrackers(drawingSurface);
                                    if (dtrackers != null)
                                    {
                                        if (dtrackers.Count > 0)
                                        {
                                            foreach (Tracker dtracker in dtrackers.List)
                                            {
                                                if (!string.IsNullOrEmpty(dtracker.Command) && dtracker.Command.StartsWith("Cmd.Facility.PipingCreate"))
                                                {
                                                    if (dTracker2 != null)
                                                    {
                                                        dTracker2 = null;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        dTracker2 = dtracker;
                                                    }
                                                }
                                            }
                                            if (dTracker2 != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // 双方向矢印を表示する用の線を作る　
                    // その線がZ平面に垂直かどうかを判断し、双方向矢印を描画するかどうかを決める
                    Line line = new Line(endPoint1, endPoint2);
                    // The line between the two outer ends may be adjusted here before its
                    // direction is tested.
                    GetRotateTrackerLine(ref line);
                    var zMulArray = drawingSurface.TransformMatrix;
                    // The line direction is brought into surface coordinates so that verticality
                    // is judged as seen on this surface.
                    ValleLia.Math.Point Vector3D = line.Vector * zMulArray;
                    AllVector3DVertical = true;
                    ValleLia.Math.Point ZVector = ValleLia.Math.Point.ZVector;
                    // A direction parallel to Z means the line is seen end-on. In that case no
                    // bidirectional handles are shown, and end trackers are forced to Normal mode.
                    if (Vector3D.IsParallel(ZVector)) AllVector3DVertical = true;
                    else AllVector3DVertical = false;
                    if (createRouteTrackers)
                    {
                        if (AllVector3DVertical)
                        {
                            ;//双方向トラッカー非表示
                        }
                        else
                        {
                            //双方向トラッカー表示
                            double routeAngle = Vector3D.AngleXY();
                            // The rotate handle at the start points along routeAngle toward the
                            // end. The one at the end uses the opposite angle; for example,
                            // routeAngle 30 gives -150.
                            var ta = CreateRouteRotateTracker(drawingSurface, line.S, routeAngle, line.E);
                            if (ta != null) list.Add(ta);
                            double Angle13 = routeAngle - 180;

                            var tb = CreateRouteRotateTracker(drawingSurface, line.E, Angle13, line.S);
                            if (tb != null) list.Add(tb);

                            //双方向トラッカー表示＿DoubleClick対応
                            var tc = CreateRouteRotateTracker(drawingSurface, line.S, routeAngle, line.E);
                            if (tc != null)
                            {
                                tc.Mode = TrackerMode.DoubleClick;
                                list.Add(tc);
                            }
                            var td = CreateRouteRotateTracker(drawingSurface, line.E, Angle13, line.S);
                            if (td != null)
                            {
                                td.Mode = TrackerMode.DoubleClick;
                                list.Add(td);
                            }
                        }

                        {
                            int m;

                            // Each drawable route member adds its own hide-area move trackers to
                            // the shared list.
                            if (0 < OnLineIDs.Count)
                            {
                                for (m = 0; m < OnLineIDs.Count; m++)
                                {
                                    FacilityEntity dEntitiy = FindEntity(OnLineIDs[m]) as FacilityEntity;

                                    if (dEntitiy != null && dEntitiy.IsRoute() && dEntitiy.canSingleDepiction(drawingSurface))
                                    {
                                        dEntitiy.AddHideAreaMoveTrackers(list, drawingSurface);
                                    }
                                }
                            }
                        }
                    }

                    // Upstream end handle, in priority order: a borrowed tracker, then a
                    // pipe-create tracker at the end's center point when the end connects, then
                    // one at the chained item's point coloured dark blue. If none of these apply,
                    // no handle is added.
                    if (dTracker1 != null)
                    {
                        list.Add(dTracker1);
                    }
                    else if (connect1)
                    {
                        Tracker tracker1 = CreatePipeCreateTracker(drawingSurface, (UInt32)onLineID1, cpointSelect1, endPoint1);
                        if (tracker1 != null)
                        {
                            if (AllVector3DVertical)
                            {
                                tracker1.Mode = TrackerMode.Normal;
                            }
                            list.Add(tracker1);
                        }
                    }
                    else if (ci1 != null)
                    {
                        Tracker tracker1 = CreatePipeCreateTracker(drawingSurface, (UInt32)onLineID1, cpointSelect1, ci1.Point);
                        if (tracker1 != null)
                        {
                            tracker1.ClientColorNo = SystemColorNo.Setting_DarkBlue;
                            if (AllVector3DVertical)
                            {
                                tracker1.Mode = TrackerMode.Normal;
                            }
                            list.Add(tracker1);
                        }
                    }

                    // Same priority order for the downstream end, using the state found in the
                    // back-to-front scan.
                    if (dTracker2 != null)
                    {
                        list.Add(dTracker2);
                    }
                    else if (connect2)
                    {
                        Tracker tracker2 = CreatePipeCreateTracker(drawingSurface, onLineID2, cpointSelect2, endPoint2);
                        if (tracker2 != null)
                        {
                            if (AllVector3DVertical)
                            {
                                tracker2.Mode = TrackerMode.Normal;
                            }
                            list.Add(tracker2);
                        }
                    }
                    else if (ci2 != null)
                    {
                        Tracker tracker2 = CreatePipeCreateTracker(drawingSurface, onLineID2, cpointSelect2, ci2.Point);
                        if (tracker2 != null)
                        {
                            tracker2.ClientColorNo = SystemColorNo.Setting_DarkBlue;
                            if (AllVector3DVertical)
                            {
                                tracker2.Mode = TrackerMode.Normal;
                            }
                            list.Add(tracker2);
                        }
                    }

                    //②線の移動や属性編集トラッカー
                    FacilityEntity firstRoute = GetFirstRoute();
                    if (firstRoute != null)
                    {
                        if (createRouteTrackers)
                        {
                            String appendArgCommand = "";

                            //移動トラッカー
                            ValleLia.Math.Point endPoint = this.EndPoint;
                            ValleLia.Math.Point startPoint = this.StartPoint;

                            // l stays in model coordinates for the trackers, while segLine is its
                            // copy in surface coordinates, used to place the handle.
                            Line l = new Line(startPoint, endPoint);
                            Line segLine = l;
                            segLine *= drawingSurface.TransformMatrix;

                            ValleLia.Math.Point cp1 = point * drawingSurface.TransformMatrix;
                            // The picked point is projected in XY onto the segment. If the
                            // projection falls outside, the nearer end is used: with a segment
                            // from (0,0) to (10,0) and a pick at (14,3), the projection (14,0) is
                            // 14 from S and 4 from E, so offp becomes E.
                            ValleLia.Math.Point offp = segLine.ProjectXYOnSegment(cp1);
                            if (!segLine.IsOnLineXY(offp))
                            {
                                ValleLia.Math.Point vs = segLine.S - offp;
                                ValleLia.Math.Point ve = segLine.E - offp;
                                if (vs.LengthXY() < ve.LengthXY()) offp = segLine.S;
                                else offp = segLine.E;
                            }
                            // The anchor is converted back to 2D coordinates before any tracker is
                            // created at it.
                            offp *= drawingSurface.TransformReverseMatrix;//2D座標に戻す
                            Tracker vtracker;
                            // For an end-on line, a plain move tracker is created. Rectangular
                            // ducts and refrigerant pipes also get a rotate handle whose angle
                            // comes from chained item 1's normal in surface coordinates.
                            if (AllVector3DVertical)
                            {
                                if (firstRoute.get_ChainedItem(1) != null)
                                {

                                    if (firstRoute.IsRectDuct() || firstRoute.IsRefrigerantPipe()) //パイプ角度を作る
                                    {

                                        var drawingSurfaceTransformMatrix = drawingSurface.TransformMatrix;

                                        ValleLia.Math.Point tagpoint3d = firstRoute.get_ChainedItem(1).Normal * drawingSurfaceTransformMatrix;
                                        var angle = tagpoint3d.AngleXY();

                                        vtracker = base.CreateRotateTracker(drawingSurface, offp, angle);
                                        if (vtracker != null) list.Add(vtracker);
                                    }
                                }
                                //移動トラッカ作成
                                vtracker = base.CreateMoveTracker(drawingSurface, offp);
                            }
                            else
                            {
                                // For a visible line, the route move tracker also receives both
                                // connect flags. The "|AddPointToArg" suffix is appended to its
                                // command.
                                vtracker = CreateRouteMoveTracker(drawingSurface, l, offp, connect1, connect2);
                                appendArgCommand = "|AddPointToArg";
                            }
                            if (vtracker != null)
                            {
                                // Pipes and ducts supply an extra command suffix. Any other route
                                // type leaves the move command with only the optional argument
                                // suffix.
                                string moveTrackerCommand = "";
                                Boolean isElPipe = false;
                                Pipe piping = firstRoute as Pipe;
                                if (piping != null)
                                {
                                    moveTrackerCommand = piping.GetMoveTrackerCommand(drawingSurface);
                                    isElPipe = piping.IsElCablePipe();
                                }
                                else
                                {
                                    Duct duct = firstRoute as Duct;
                                    if (duct != null)
                                    {
                                        moveTrackerCommand = duct.GetMoveTrackerCommand(drawingSurface);
                                    }
                                }

                                vtracker.Command += moveTrackerCommand + appendArgCommand;
                                list.Add(vtracker);

                                // Height and size handles are oriented by the line's angle on the
                                // surface. They are skipped for end-on lines, and size change is
                                // also skipped for electric cable pipes.
                                if (!AllVector3DVertical)
                                {
                                    var dmatrix = drawingSurface.TransformMatrix;
                                    var segLine2 = l * dmatrix;

                                    var localAngle = segLine2.AngleXY();
                                    list.Add(CreateRouteAdjustHeightTrackers(drawingSurface, offp, localAngle));

                                    if (!isElPipe)
                                    {
                                        list.Add(CreateRouteSizeChangeTrackers(drawingSurface, offp, localAngle));
                                    }
                                }
                            }

                            //追加分岐トラッカー
                            Tracker tracker3 = null;
                            // Branch kind follows the pipe type: "Pipe" for plain pipes; "ElPipe"
                            // for electric pipes that are not flexible; "Duct3" for flexible
                            // ducts; "Duct2" for other non-circular, non-pipe ducts that are not
                            // cable pipes; "Duct1" for circular or pipe ducts and for Duct
                            // entities.
                            if (!AllVector3DVertical)
                            {
                                Pipe pipe = firstRoute as Pipe;
                                if (pipe != null)
                                {
                                    if (pipe.IsPipe())
                                    {
                                        tracker3 = CreateRouteAddBranchTracker(drawingSurface, "Pipe", l, offp, connect1, connect2);
                                    }
                                    else if (pipe.IsElPipe())
                                    {
                                        if (!pipe.IsElFlexibleFreeSizePipe() && !pipe.IsElFlexibleFixSizePipe())
                                        {
                                            tracker3 = CreateRouteAddBranchTracker(drawingSurface, "ElPipe", l, offp, connect1, connect2);
                                        }
                                    }
                                    else if (!pipe.IsCircleDuct() && !pipe.IsPipeDuct())
                                    {
                                        if (pipe.IsFlexibleDuct())
                                        {
                                            tracker3 = CreateRouteAddBranchTracker(drawingSurface, "Duct3", l, offp, connect1, connect2);
                                        }
                                        else if (!pipe.IsElCablePipe())
                                        {
                                            tracker3 = CreateRouteAddBranchTracker(drawingSurface, "Duct2", l, offp, connect1, connect2);
                                        }
                                    }
                                    else
                                    {
                                        tracker3 = CreateRouteAddBranchTracker(drawingSurface, "Duct1", l, offp, connect1, connect2);
                                    }
                                }
                                else if (firstRoute is Duct)
                                {
                                    tracker3 = CreateRouteAddBranchTracker(drawingSurface, "Duct1", l, offp, connect1, connect2);
                                }
                                if (tracker3 != null)
                                    list.Add(tracker3);
                            }
                        }

                        //目的区分設定部分のトラッキング
                        PointArray purposeMarkArray = GetPurposeMarkPoints(drawingSurface.ViewportID);
                        if (purposeMarkArray != null)
                        {
                            purposeMarkArray = purposeMarkArray.GetOnLineXYProjectPoints(StartPoint, EndPoint, drawingSurface.TransformMatrix);
                        }
                        else
                        {
                            purposeMarkArray = GetAutoPurposeMarkPoints(drawingSurface);
                        }
                        if (purposeMarkArray != null)
                        {
                            if (0 < purposeMarkArray.Count)
                            {
                                // Each mark gets a move tracker carrying its index in the array.
                                // That index identifies which mark the tracker moves.
                                for (i = 0; i < purposeMarkArray.Count; i++)
                                {
                                    ValleLia.Math.Point tp = purposeMarkArray[i];
                                    Tracker tracker = CreatePurposeMarkMoveTracker(drawingSurface, i, tp);
                                    list.Add(tracker);
                                }
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
                return list;
            }
            else
            {
                return null;
            }
        }//end CreateTrackers

        /// <summary>
        /// Center-line mode has no hidden-line entity. Otherwise the base implementation is used
        /// with the gap taken from GetGap(true).
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface,HiddenLineSettings hiddenLineSettings)
        {
            if (CenterLineMode)
            {
                return null;
            }

            HiddenEntity h = base.CreateHiddenEntity(drawingSurface, hiddenLineSettings.GetGap(true));

            GC.KeepAlive(this);
            return h;
        }
        /// <summary>
        /// 陰線対象かどうかのチェックを行います。
        /// </summary>
        /// <param name="viewport">表示対象となるビューポートです。</param>
        /// <remarks>この EntityOwner は <c>viewport</c> の描画対象に含まれている場合は true を返します。</remarks>
        public override bool IsShading(ValleLia.Drawing.Viewport viewport)
        {
            // Reports false for every viewport, whatever the summary above says.
            return false;
        }

        /// <summary>
        /// シェーディング オブジェクトを作成します。
        /// </summary>
        /// <param name="shadingDocument">シェーディング対象となるドキュメントです。</param>
        /// <remarks>作成されたシェーディング オブジェクトは Web ブラウザなどに描画可能な形式のシェーディング オブジェクトの集まりです。</remarks>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // Never produces a shading entity.
            return null;
        }

        public override InterferenceItem GetInterferenceItem(double[] clearances, Boolean insulation, Boolean resistCover)
        {
            //クリアランス判定はOnLinesで行う。よって、ここでInterferenceItemは返さない。(Nullを返す)
            return null;
        }

        /// <summary>
        /// GUIDに変更がない状態での←解除レイヤ変更と再実行の許可
        /// </summary>
        public override Boolean EnableAggregate
        {
            // Always allows aggregation.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// エンティティ(オブジェクト)の一般プロパティ
        /// </summary>
        public override Boolean NonAggregate
        {
            // Derived from the members. An empty or null list reads as true; otherwise the result
            // is false as soon as any resolvable member, edges excluded, reports false. For
            // example, members reporting true and false give false. Unresolvable IDs are ignored.
            get
            {
                //自身の中の配管要素の状態から求める
                if (OnLineIDs != null && OnLineIDs.Count != 0)
                {
                    foreach (UInt32 eid in GetOnLineIDsEliminateEdge())
                    {
                        FacilityEntity e = FindEntity(eid) as FacilityEntity;
                        if (e != null && !e.NonAggregate)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // Nothing is stored on the single line itself. The value is pushed to every resolvable
            // member other than the edges.
            set
            {
                if (OnLineIDs != null && OnLineIDs.Count != 0)
                {
                    foreach (UInt32 eid in GetOnLineIDsEliminateEdge())
                    {
                        FacilityEntity e = FindEntity(eid) as FacilityEntity;
                        if (e != null)
                        {
                            e.NonAggregate = value;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// このエンティティがビューポートのクリップ エリアにかかるかどうかのチェックを行います。
        /// </summary>
        /// <param name="viewport">クリッピング エリアを特定するオブジェクトです。</param>
        /// <remarks>ビューポートのクリップ エリアに描画対象エンティティがかかる場合は true を返します。</remarks>
        public override Boolean IntersectsViewportClipBox(ValleLia.Drawing.Viewport viewport)
        {
            // Approximates this line by a segment between the upstream end of the first route
            // member and the downstream end of the last one. That segment is then tested against
            // the viewport clip box.
            Int32 i;
            ValleLia.Math.Point p1 = default(ValleLia.Math.Point);

            if (0 < OnLineIDs.Count)
            {
                for (i = 0; i < OnLineIDs.Count; i++)
                {
                    FacilityEntity dEntitiy = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (dEntitiy != null && dEntitiy.IsRoute() && dEntitiy.get_ChainedItem(2) != null && dEntitiy.get_ChainedItem(1) != null)
                    {
                        Point vector = Vector;
                        if ((dEntitiy.get_ChainedItem(2).Point - dEntitiy.get_ChainedItem(1).Point).ComponentsOfVector(vector) > 0)
                        {
                            // Upstream end chosen by the same projection as in CreateTrackers.
                            // Chained-item points are used here rather than center points.
                            p1 = dEntitiy.get_ChainedItem(1).Point;
                        }
                        else
                        {
                            p1 = dEntitiy.get_ChainedItem(2).Point;
                        }
                        break;
                    }
                    else
                    {
                        // In debug mode, a missing entity or a route lacking a chained item is
                        // reported. Non-route members are passed over silently.
                        if (Application.Debug)
                        {
                            if (dEntitiy == null || dEntitiy.IsRoute() && (dEntitiy.get_ChainedItem(2) == null || dEntitiy.get_ChainedItem(1) == null))
                            {
                                Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。b(ID =" + OnLineIDs[i] + ")");
                            }
                        }
                    }
                }
            }
            // If no route member is found, p1 and p2 keep their default values and the test runs
            // on that degenerate segment.
            Point p2 = default(ValleLia.Math.Point);
            for (i = OnLineIDs.Count - 1; i >= 0; i--)
            {
                FacilityEntity dEntitiy = FindEntity(OnLineIDs[i]) as FacilityEntity;

                if (dEntitiy != null && dEntitiy.IsRoute() && dEntitiy.get_ChainedItem(2) != null && dEntitiy.get_ChainedItem(1) != null)
                {
                    Point vector = Vector;
                    if ((dEntitiy.get_ChainedItem(2).Point - dEntitiy.get_ChainedItem(1).Point).ComponentsOfVector(vector) > 0)
                    {
                        p2 = dEntitiy.get_ChainedItem(2).Point;
                    }
                    else
                    {
                        p2 = dEntitiy.get_ChainedItem(1).Point;
                    }
                    break;
                }
            }

            Line line = new Line(p1, p2);
            Boolean intersect = viewport.ClipBox.Intersects(line);
            GC.KeepAlive(this);
            return intersect;
        }

        /// <summary>
        /// エンティティ検索の優先順位
        /// </summary>
        public override int SearchPointRank
        {
            get
            {
                // Fixed search priority of 1.
                return 1;
            }
        }

        /// <summary>
        /// Appends up to four messages to errs, in this order: a null list, IDs that do not resolve
        /// to a FacilityEntity, members whose container node does not link back to this ID, and
        /// route members whose display attributes differ. Within a message, entries are joined with
        /// ", ".
        /// </summary>
        public override void DebugValidate(System.Collections.Specialized.StringCollection errs)
        {
            string nullErrstr = "";
            string errstr = "";
            string perrstr = "";
            string noconnectErrstr = "";
            if (OnLineIDs != null)
            {
                Int32 i;
                for (i = 0; i < OnLineIDs.Count; i++)
                {
                    FacilityEntity myent = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (myent == null)
                    {
                        if (errstr.Length > 0)
                        {
                            errstr += ", ";
                        }
                        errstr += OnLineIDs[i];
                    }
                    else
                    {
                        String tn = myent.EntityTypeName;
                        if (!string.IsNullOrEmpty(tn))
                        {
                            // Type names are shortened to their first two valvavan-separated parts for
                            // the report.
                            char[] delimiterChars = { '.' };
                            // For example, a type name "A.B.C" is reported as "A.B". A name
                            // without a dot is kept as is.
                            string[] words = tn.Split(delimiterChars);
                            if (words != null && words.Length > 1)
                            {
                                String last = words[1];
                                tn = words[0] + "." + last;
                            }
                        }

                        // An attribute mismatch counts only for route members, and only when this
                        // line is not a neck. Layer, purpose, pen color, CG color, pen width, pen
                        // pattern and base floor are all compared.
                        if (this.LayerID != myent.LayerID || this.PurposeID != myent.PurposeID ||
                            this.PenColor != myent.PenColor || this.CGColor != myent.CGColor || this.PenWidth != myent.PenWidth ||
                            this.PenPattern != myent.PenPattern || this.BaseFloorName != myent.BaseFloorName)
                        {
                            if (myent.IsRoute() && !IsNeck())
                            {
                                if (perrstr.Length > 0)
                                {
                                    perrstr += ", ";
                                }
                                perrstr += tn + "(" + myent.ID + ")";
                            }
                        }
                        ContainerNode n = myent.ContainerNode;
                        // A negative FindSingleID result means this line's ID is absent from the
                        // member's node.
                        if (n == null || n.FindSingleID(this.ID) < 0)
                        {
                            if (noconnectErrstr.Length > 0)
                            {
                                noconnectErrstr += ", ";
                            }
                            noconnectErrstr += tn + "(" + myent.ID + ")";
                        }
                    }

                }
            }
            else
            {
                nullErrstr = "OnLineIDsがNULLです";
            }

            if (nullErrstr.Length > 0)
            {
                errs.Add(nullErrstr);
            }
            if (errstr.Length > 0)
            {
                errs.Add("OnLineIDs[#]が0又は、FacilityEntity以外のIDを持っている\t:" + errstr);
            }
            if (noconnectErrstr.Length > 0)
            {
                errs.Add("OnLineIDs[#]の要素のノードからリンクされていない\t:" + noconnectErrstr);
            }
            if (perrstr.Length > 0)
            {
                errs.Add("OnLineIDs[#]の要素とレイヤー等の属性が異なる\t:" + perrstr);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The color starts as Empty. Members are resolved through the database with this entity's
        /// ExternalID, and the first member that reports a color decides the result.
        /// </summary>
        public override Boolean GetCheckModeFireCompartmentColor(ref System.Drawing.Color color)
        {
            color = System.Drawing.Color.Empty;
            foreach (UInt32 eid in OnLineIDs)
            {
                FacilityEntity dEntitiy = Database.FindEntity(this.ExternalID, eid) as FacilityEntity;
                if (dEntitiy != null)
                {
                    if (dEntitiy.GetCheckModeFireCompartmentColor(ref color))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ゾーン名取得処理
        /// </summary>
        public override List<string> GetDependOnZoneList(string categoryName, Boolean isContainExternal, ref Boolean existUnsetZone)
        {
            // Returns null when the list is null or contains no route member. Otherwise it
            // collects zone names from every resolvable member between the first and last route
            // members, inclusive.
            if (OnLineIDs == null)
            {
                return null;
            }
            Int32 i;
            Int32 startIndex = -1;
            Int32 endIndex = -1;
            // Finds the first and last route indices. For example, with [fitting, routeA, elbow,
            // routeB, unit], start is 1 and end is 3, so the elbow is included but the fitting and
            // unit are not.
            for (i = 0; i < OnLineIDs.Count; i++)
            {
                FacilityEntity dEntitiy = FindEntity(OnLineIDs[i]) as FacilityEntity;
                if (dEntitiy != null && dEntitiy.IsRoute())
                {
                    if (startIndex < 0)
                    {
                        startIndex = i;
                    }
                    endIndex = i;
                }
            }
            if (startIndex < 0)
            {
                GC.KeepAlive(this);
                return null;
            }
            //経由しているOnLineIDの要素をすべて含める
            List<string> names = new List<string>();
            Int32 jj;
            for (jj = startIndex; jj <= endIndex; jj++)
            {
                FacilityEntity dEntitiy = FindEntity(OnLineIDs[jj]) as FacilityEntity;
                if (dEntitiy != null)
                {
                    Boolean einexist = false;
                    List<string> ename = dEntitiy.GetDependOnZoneList(categoryName, isContainExternal, ref einexist);
                    if (ename != null)
                    {
                        Int32 j;
                        for (j = 0; j < ename.Count; j++)
                        {
                            // Duplicates are dropped, and names stay in the order first seen.
                            if (!names.Contains(ename[j]))
                            {
                                names.Add(ename[j]);
                            }
                        }
                    }
                    // Only ever turns the flag on. A true value passed in by the caller is never
                    // reset here.
                    existUnsetZone = existUnsetZone || einexist;
                }
            }

            //CheckModeで"出力条件で使われているゾーンが配管・ダクト属性で使われている",の不具合修正
            if (names.Count > 1)
            {
                // With two or more names, the list is reordered by the category's usage order,
                // taken from the setting that includes external zones when requested. If the
                // category is not found, first-seen order is kept.
                var zs = Database.ZoneSetting;
                if (isContainExternal)
                {
                    zs = Database.ZoneSettingWithExternal;
                }
                ZoneCategory zc = zs[categoryName];
                if (zc != null)
                {
                    names.Sort(new StringListComparer(zc.GetUsingNames()));
                }
            }
            GC.KeepAlive(this);
            return names;
        }

        #region Sidevector

        /// <summary>
        /// Status codes for side-vector checks. MultiVector and NoVector follow ErrorID and take
        /// the values 2 and 3 by implicit numbering.
        /// </summary>
        private enum SideVectorState : Int32
        {
            /// <summary>
            /// 適切
            /// </summary>
            Ok = 0,

            /// <summary>
            /// ダクト・配管IDのリストが空です。
            /// <para>  y SingleLine.OnLineIDs</para>
            /// </summary>
            ErrorID = 1,

            /// <summary>
            /// 飾り配管に垂直方向が複数指示されている
            /// </summary>
            MultiVector,

            /// <summary>
            /// 飾り配管に垂直方向の指示がされていない
            /// </summary>
            NoVector,
        }

        #endregion
    }
}
