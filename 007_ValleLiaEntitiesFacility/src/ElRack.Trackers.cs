/*
 * Builds the plan-view edit handles (trackers) for one straight segment of a rack, duct, busduct
 * or raceway run, and supplies the segment's answers for axis editing, mirroring, paint decisions,
 * viewport clipping and support spacing. CreateTrackers reads the two chained end items (numbers 1
 * and 2), the container node's movement line and the surface's transform matrix, then adds rotate,
 * axis, hide-area, pipe-create, move, route-move, size and branch trackers in a fixed order.
 * ModifyOnAxis turns a requested length into a container move capped by drawing settings. Every
 * public entry point ends with GC.KeepAlive(this) so the object stays reachable until the call
 * returns.
 */
using System;
using System.Linq;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    public partial class ElRack : ElRackParts, IModifyOnAxis, IRoute, IMeasureWHNotation, IDordeNoExport
    {
        #region メソッド
        /// <summary>
        /// トラッカのリストを作成します
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
        {
            // The try/finally only keeps this object alive to the end of the method; every return
            // path, including the early nulls, goes through it.
            try
            {
                // Trackers are only offered on a 2D plan surface; any other surface type gets null
                // rather than an empty list.
                if (drawingSurface.Type != DrawingSurfaceType.Plan2D)
                {
                    return null;
                }
                Trackers ret = new Trackers();
                Point p1;
                Point p2;
                Matrix mat;
                double ang;
                double ang2;
                double rangDeg;
                double dist;
                Point bp1;
                Point bp2;
                double otDist;
                string moveCmd;
                Point movep1;
                Point movep2;
                Line otLine;
                Point p3;
                // Both end items must exist, because every tracker below is placed relative to the
                // line between them; without either end the method returns null at the bottom.
                if (GetChainedItem(1) != null && GetChainedItem(2) != null)
                {
                    p2 = GetChainedItem(2).CenterPoint;
                    p1 = GetChainedItem(1).CenterPoint;
                    Line rangeLine = new Line(p1, p2);
                    Tracker track;
                    // When the segment belongs to a container node, the node's movement line
                    // replaces the end-to-end line, so the rotate trackers sit on the node's range
                    // rather than on the item centres.
                    var container = GetContainerNode();
                    if (container != null)
                    {
                        rangeLine = container.Movement.GetLine();
                    }
                    mat = drawingSurface.TransformMatrix;
                    // The route direction is moved into surface coordinates first, so the parallel
                    // test and the angle below describe the segment as it appears on screen.
                    Point routeVector = rangeLine.Vector * mat;
                    // A route parallel to the surface Z axis runs straight into the drawing and is
                    // seen end-on; it gets a single rotate tracker and four side move trackers
                    // instead of route handles.
                    bool isVerticalRoute = routeVector.IsParallel(Point.ZVector);
                    // The screen angle in the XY plane is in degrees, as the minus 180 below
                    // shows, and aims the start-side rotate trackers along the route.
                    ang = routeVector.AngleXY();
                    if (!isVerticalRoute)
                    {
                        // Rotation stays allowed unless an end node of the container blocks it: a
                        // main node that can change parts but cannot turn, and whose parent plus
                        // branch count is not exactly one, is joined to more than the one segment
                        // and so fixes the route.
                        bool canRouteRotate = true;
                        if (container != null)
                        {
                            // All four nodes are null-checked before either end is tested, so a
                            // container missing an end node leaves rotation allowed.
                            if (container.GetNode(0) != null && container.GetNode(1) != null &&
                                container.GetNode(0).GetMainNode() != null && container.GetNode(1).GetMainNode() != null)
                            {
                                if (container.GetNode(0).GetMainNode().Movement.CanChangeParts() &&
                                    !container.GetNode(0).GetMainNode().Movement.CanTurn())
                                {
                                    var nd = container.GetNode(0).GetMainNode();
                                    // A count of exactly one means the node touches only this
                                    // segment and may still swing with it; zero or two or more
                                    // turns rotation off.
                                    if (nd.ParentNodeCount + nd.BranchNodeCount != 1)
                                    {
                                        canRouteRotate = false;
                                    }
                                }
                                // The end-1 check runs only while rotation is still allowed, so
                                // either end alone can turn it off.
                                if (canRouteRotate &&
                                    container.GetNode(1).GetMainNode().Movement.CanChangeParts() &&
                                    !container.GetNode(1).GetMainNode().Movement.CanTurn())
                                {
                                    var nd = container.GetNode(1).GetMainNode();
                                    if (nd.ParentNodeCount + nd.BranchNodeCount != 1)
                                    {
                                        canRouteRotate = false;
                                    }
                                }
                            }
                        }
                        if (canRouteRotate)
                        {
                            track = CreateRouteRotateTracker(drawingSurface, rangeLine.S, ang, rangeLine.E);
                            if (track != null)
                            {
                                ret.Add(track);
                            }
                            // The end-side trackers face the opposite way; for an angle of 30
                            // degrees the reverse angle is -150.
                            rangDeg = ang - 180;
                            track = CreateRouteRotateTracker(drawingSurface, rangeLine.E, rangDeg, rangeLine.S);
                            if (track != null)
                            {
                                ret.Add(track);
                            }
                            // The same two trackers are then built a second time and switched to
                            // Normal mode, so each end carries one tracker in the default mode and
                            // one in Normal mode.
                            track = CreateRouteRotateTracker(drawingSurface, rangeLine.S, ang, rangeLine.E);
                            if (track != null)
                            {
                                track.Mode = TrackerMode.Normal;
                                ret.Add(track);
                            }
                            track = CreateRouteRotateTracker(drawingSurface, rangeLine.E, rangDeg, rangeLine.S);
                            if (track != null)
                            {
                                track.Mode = TrackerMode.Normal;
                                ret.Add(track);
                            }
                        }
                    }
                    else
                    {
                        // For an end-on segment the rotate angle comes from end item 1's normal,
                        // since the route vector has no direction in the XY plane.
                        mat = drawingSurface.TransformMatrix;
                        ang2 = (GetChainedItem(1).Normal * mat).AngleXY();
                        track = CreateRotateTracker(drawingSurface, rangeLine.S, ang2);
                        if (track != null)
                        {
                            ret.Add(track);
                        }
                    }
                    // Axis and hide-area trackers are added on both paths, after the rotate
                    // trackers and before the pipe-create trackers.
                    AddModifyOnAxisTrackers(ret, drawingSurface, container);
                    AddHideAreaMoveTrackers(ret, drawingSurface);
                    track = null;
                    // track is cleared first so that the check below can tell whether a single
                    // pipe-create point was found; for a primitive display no lookup is made and
                    // the per-end fallback always runs.
                    if (!IsDisplayPrimitive())
                    {
                        short piping = 0;
                        Point pt = new Point();
                        if (GetPipeCreateTrackerPoint(ref piping, ref pt))
                        {
                            track = CreatePipeCreateTracker(drawingSurface, piping, pt);
                            if (track != null)
                            {
                                ret.Add(track);
                            }
                        }
                    }
                    // Fallback when no single pipe-create point was produced: each chained item
                    // gets its own tracker, looping from item 1 up to the count of chained items.
                    if (track == null)
                    {
                        // These two flags are read once, before the loop, and apply only to end
                        // items 1 and 2.
                        var isPipingM = IsCreatePipingTracker(1);
                        var isPipingF = IsCreatePipingTracker(2);
                        for (int i = 1; i < ChainedItems.Count + 1; i++)
                        {
                            short no = (short)i;
                            var ci = GetChainedItem(no);
                            if (ci != null)
                            {
                                // An end that is already connected always gets a pipe-create
                                // tracker at its point.
                                if (ci.ConnectEnd)
                                {
                                    track = CreatePipeCreateTracker(drawingSurface, no, ci.Point);
                                    if (track != null)
                                    {
                                        ret.Add(track);
                                    }
                                }
                                else
                                {
                                    // An unconnected end gets one only when its flag allows it;
                                    // item numbers above 2 never qualify here.
                                    if ((ci.No == 1 && isPipingM) || (ci.No == 2 && isPipingF))
                                    {
                                        track = CreatePipeCreateTracker(drawingSurface, no, ci.Point);
                                        if (track != null)
                                        {
                                            // This colour number sets the trackers on free,
                                            // unconnected ends apart from those on connected ends.
                                            track.ClientColorNo = SystemColorNo.ClientColorNo1;
                                            ret.Add(track);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The move command is read once here and appended to each route-move tracker's
                    // command below.
                    moveCmd = GetMoveTrackerCommand(drawingSurface);
                    // An end-on segment gets plain move trackers at the midpoints of its left,
                    // right, top and bottom outlines, at parameter 0.5, in that order.
                    if (isVerticalRoute)
                    {
                        movep1 = GetOnLineLeftCenter(0.5);
                        track = CreateMoveTracker(drawingSurface, movep1);
                        if (track != null)
                        {
                            ret.Add(track);
                        }
                        movep2 = GetOnLineRightCenter(0.5);
                        track = CreateMoveTracker(drawingSurface, movep2);
                        if (track != null)
                        {
                            ret.Add(track);
                        }
                        movep1 = GetOnLineTopCenter(0.5);
                        track = CreateMoveTracker(drawingSurface, movep1);
                        if (track != null)
                        {
                            ret.Add(track);
                        }
                        movep2 = GetOnLineBottomCenter(0.5);
                        track = CreateMoveTracker(drawingSurface, movep2);
                        if (track != null)
                        {
                            ret.Add(track);
                        }
                    }
                    else
                    {
                        // dist is the width of a side pair that counts as no size at all: zero in
                        // general, or the side cover size property for a fixed-size busduct that
                        // has a base cube.
                        dist = 0;
                        if (IsElFixSizeBusduct() && GetBusductBaseCube() != null)
                        {
                            // The property value is read as a string with a default of "100" and
                            // converted to a number.
                            dist = StringConvert.ToDouble(GetPropertyValue("サイドカバーサイズ", "100"));
                        }
                        // routeMoveAdded records whether any side-outline route-move tracker was
                        // made; when none was, a single centre-line tracker is made further down.
                        bool routeMoveAdded = false;
                        bool checkHorizontal = true;
                        mat = drawingSurface.TransformMatrix;
                        // 側面から
                        if (!((Normal * mat).IsParallel(Point.ZVector)))
                        {
                            // This branch covers a segment seen from the side, whose normal is not
                            // along the surface Z axis.
                            mat = drawingSurface.TransformMatrix;
                            // When the normal and the route vector are not parallel in screen XY,
                            // the top and bottom outlines are used and the left/right pass below
                            // is skipped.
                            if (!(Normal * mat).IsParallelXY(Vector * drawingSurface.TransformMatrix))
                            {
                                checkHorizontal = false;
                                // The top/bottom pair is used only when the normal also lies
                                // perpendicular to the surface Z axis.
                                if ((Normal * mat).IsVertical(Point.ZVector))
                                {
                                    Point bp = GetOnLineBottomCenter(0);
                                    Point tp = GetOnLineTopCenter(0);
                                    // If the top and bottom outlines are as far apart as dist, for
                                    // example 100 against a side cover size of 100, the pair is
                                    // treated as collapsed and no vertical handles are made.
                                    if (Calc.IsNearValue(tp.Distance(bp), dist) == false)
                                    {
                                        // 垂直方向
                                        bool connectS = GetChainedItem(1).ConnectEnd;
                                        // Each end's connection state is passed to the route-move
                                        // tracker, which receives the start and end flags in that
                                        // order.
                                        bool connectE = GetChainedItem(2).ConnectEnd;
                                        p1 = new Point();
                                        Point ap1 = GetOnLineTopCenter(1);
                                        Point ap2 = GetOnLineTopCenter(0);
                                        // The top outline runs from parameter 0 to 1, so its start
                                        // lies on the end-1 side.
                                        Line moveLine1 = new Line(ap2, ap1);
                                        Line moveLine1Ot = moveLine1;
                                        moveLine1Ot *= drawingSurface.TransformMatrix;
                                        mat = drawingSurface.TransformMatrix;
                                        // The picked point is mapped into surface coordinates so
                                        // it can be projected onto the screen-space outline.
                                        p1 = point * mat;
                                        // Projection snaps the picked point onto the outline; if
                                        // the result is still not on it, the nearer outline end in
                                        // XY is taken, so the handle never leaves the segment.
                                        p1 = moveLine1Ot.ProjectXYOnSegment(p1);
                                        if (!moveLine1Ot.IsOnLineXY(p1))
                                        {
                                            bp1 = moveLine1Ot.S - p1;
                                            bp2 = moveLine1Ot.E - p1;
                                            if (bp1.LengthXY() < bp2.LengthXY())
                                            {
                                                p1 = moveLine1Ot.S;
                                            }
                                            else
                                            {
                                                p1 = moveLine1Ot.E;
                                            }
                                        }
                                        // The snapped point goes back to model coordinates with
                                        // the reverse matrix before the tracker is built.
                                        mat = drawingSurface.TransformReverseMatrix;
                                        p1 *= mat;
                                        // The tracker moves the model-space top outline while its
                                        // handle sits at the snapped point.
                                        track = CreateRouteMoveTracker(drawingSurface, moveLine1, p1, connectS, connectE);
                                        if (track != null)
                                        {
                                            // The handle point is appended to the move command
                                            // through the AddPointToArg suffix.
                                            track.Command += moveCmd + "|AddPointToArg";
                                            ret.Add(track);
                                            // The outline's screen angle, folded into 0 to 360
                                            // degrees, decides which of the two extra trackers
                                            // sits on this outline.
                                            otDist = moveLine1Ot.AngleXY();
                                            otDist = Angle.Revise360(otDist);
                                            // Between 105 and 285 degrees the top outline gets the
                                            // height tracker and the bottom outline the size
                                            // tracker; outside that range they swap. At 180
                                            // degrees the top takes height, and at 0 degrees it
                                            // takes size.
                                            if (otDist > 105 && otDist <= 285)
                                            {
                                                ret.Add(CreateRouteAdjustHeightTrackers(drawingSurface, p1, otDist));
                                            }
                                            else
                                            {
                                                ret.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, p1, otDist));
                                            }
                                        }
                                        // The bottom outline is handled the same way, with the
                                        // size and height trackers in the reverse order.
                                        Point ap3 = GetOnLineBottomCenter(1);
                                        Point ap4 = GetOnLineBottomCenter(0);
                                        Line moveLine2 = new Line(ap4, ap3);
                                        Line moveLine2Ot = moveLine2;
                                        moveLine2Ot *= drawingSurface.TransformMatrix;
                                        mat = drawingSurface.TransformMatrix;
                                        p1 = point * mat;
                                        p1 = moveLine2Ot.ProjectXYOnSegment(p1);
                                        if (!moveLine2Ot.IsOnLineXY(p1))
                                        {
                                            bp1 = moveLine2Ot.S - p1;
                                            bp2 = moveLine2Ot.E - p1;
                                            if (bp1.LengthXY() < bp2.LengthXY())
                                            {
                                                p1 = moveLine2Ot.S;
                                            }
                                            else
                                            {
                                                p1 = moveLine2Ot.E;
                                            }
                                        }
                                        mat = drawingSurface.TransformReverseMatrix;
                                        p1 *= mat;
                                        track = CreateRouteMoveTracker(drawingSurface, moveLine2, p1, connectS, connectE);
                                        if (track != null)
                                        {
                                            track.Command += moveCmd + "|AddPointToArg";
                                            ret.Add(track);
                                            otDist = moveLine2Ot.AngleXY();
                                            otDist = Angle.Revise360(otDist);
                                            if (otDist > 105 && otDist <= 285)
                                            {
                                                ret.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, p1, otDist));
                                            }
                                            else
                                            {
                                                ret.Add(CreateRouteAdjustHeightTrackers(drawingSurface, p1, otDist));
                                            }
                                        }
                                        // Set even when a tracker came back null, so the
                                        // centre-line fallback below is skipped once this pair was
                                        // tried.
                                        routeMoveAdded = true;
                                    }
                                }
                            }
                        }
                        // The left/right pass runs unless the side-view test above switched it
                        // off; it also runs for a segment seen from above.
                        if (checkHorizontal)
                        {
                            Point bp3 = GetOnLineRightCenter(0);
                            Point tp2 = GetOnLineLeftCenter(0);
                            // As with top and bottom, a left/right gap equal to dist means no
                            // horizontal handles.
                            if (Calc.IsNearValue(tp2.Distance(bp3), dist) == false)
                            {
                                // 水平方向
                                bool connectS = GetChainedItem(1).ConnectEnd;
                                bool connectE = GetChainedItem(2).ConnectEnd;
                                p1 = new Point();
                                Point ap1 = GetOnLineLeftCenter(1);
                                Point ap2 = GetOnLineLeftCenter(0);
                                // The left outline is built from parameter 0 to 1, like the top
                                // outline above.
                                Line moveLine3 = new Line(ap2, ap1);
                                Line moveLine3Ot = moveLine3;
                                moveLine3Ot *= drawingSurface.TransformMatrix;
                                mat = drawingSurface.TransformMatrix;
                                p1 = point * mat;
                                p1 = moveLine3Ot.ProjectXYOnSegment(p1);
                                if (!moveLine3Ot.IsOnLineXY(p1))
                                {
                                    bp1 = moveLine3Ot.S - p1;
                                    bp2 = moveLine3Ot.E - p1;
                                    if (bp1.LengthXY() < bp2.LengthXY())
                                    {
                                        p1 = moveLine3Ot.S;
                                    }
                                    else
                                    {
                                        p1 = moveLine3Ot.E;
                                    }
                                }
                                mat = drawingSurface.TransformReverseMatrix;
                                p1 *= mat;
                                track = CreateRouteMoveTracker(drawingSurface, moveLine3, p1, connectS, connectE);
                                if (track != null)
                                {
                                    track.Command += moveCmd + "|AddPointToArg";
                                    ret.Add(track);
                                    otDist = moveLine3Ot.AngleXY();
                                    otDist = Angle.Revise360(otDist);
                                    // The same 105 to 285 degree rule applies: in that range the
                                    // left outline takes the height tracker and the right outline
                                    // the size tracker.
                                    if (otDist > 105 && otDist <= 285)
                                    {
                                        ret.Add(CreateRouteAdjustHeightTrackers(drawingSurface, p1, otDist));
                                    }
                                    else
                                    {
                                        ret.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, p1, otDist));
                                    }
                                }
                                // The right outline takes the opposite pair to the left, in the
                                // same way the bottom mirrors the top.
                                Point ap3 = GetOnLineRightCenter(1);
                                Point ap4 = GetOnLineRightCenter(0);
                                Line moveLine4 = new Line(ap4, ap3);
                                Line moveLine4Ot = moveLine4;
                                moveLine4Ot *= drawingSurface.TransformMatrix;
                                mat = drawingSurface.TransformMatrix;
                                p1 = point * mat;
                                p1 = moveLine4Ot.ProjectXYOnSegment(p1);
                                if (!moveLine4Ot.IsOnLineXY(p1))
                                {
                                    bp1 = moveLine4Ot.S - p1;
                                    bp2 = moveLine4Ot.E - p1;
                                    if (bp1.LengthXY() < bp2.LengthXY())
                                    {
                                        p1 = moveLine4Ot.S;
                                    }
                                    else
                                    {
                                        p1 = moveLine4Ot.E;
                                    }
                                }
                                mat = drawingSurface.TransformReverseMatrix;
                                p1 *= mat;
                                track = CreateRouteMoveTracker(drawingSurface, moveLine4, p1, connectS, connectE);
                                if (track != null)
                                {
                                    track.Command += moveCmd + "|AddPointToArg";
                                    ret.Add(track);
                                    otDist = moveLine4Ot.AngleXY();
                                    otDist = Angle.Revise360(otDist);
                                    if (otDist > 105 && otDist <= 285)
                                    {
                                        ret.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, p1, otDist));
                                    }
                                    else
                                    {
                                        ret.Add(CreateRouteAdjustHeightTrackers(drawingSurface, p1, otDist));
                                    }
                                }
                                // Marks the horizontal pair as tried, which also suppresses the
                                // centre-line fallback.
                                routeMoveAdded = true;
                            }
                        }
                        // With no outline pair tried, a single route-move tracker runs along the
                        // segment's centre line from parameter 0 to 1.
                        if (!routeMoveAdded)
                        {
                            p1 = new Point();
                            Point lp1 = GetOnLinePoint(1);
                            Point lp0 = GetOnLinePoint(0);
                            Line moveLine5 = new Line(lp0, lp1);
                            Line moveLine5Ot = moveLine5;
                            moveLine5Ot *= drawingSurface.TransformMatrix;
                            mat = drawingSurface.TransformMatrix;
                            p1 = point * mat;
                            p1 = moveLine5Ot.ProjectXYOnSegment(p1);
                            if (!moveLine5Ot.IsOnLineXY(p1))
                            {
                                bp1 = moveLine5Ot.S - p1;
                                bp2 = moveLine5Ot.E - p1;
                                if (bp1.LengthXY() < bp2.LengthXY())
                                {
                                    p1 = moveLine5Ot.S;
                                }
                                else
                                {
                                    p1 = moveLine5Ot.E;
                                }
                            }
                            mat = drawingSurface.TransformReverseMatrix;
                            p1 *= mat;
                            bool connectS = GetChainedItem(1).ConnectEnd;
                            bool connectE = GetChainedItem(2).ConnectEnd;
                            // The centre-line tracker gets the same start and end connection flags
                            // as the outline trackers.
                            track = CreateRouteMoveTracker(drawingSurface, moveLine5, p1, connectS, connectE);
                            if (track != null)
                            {
                                track.Command += moveCmd + "|AddPointToArg";
                                ret.Add(track);
                                otDist = moveLine5Ot.AngleXY();
                                // On the centre line both the height tracker and the size tracker
                                // are added at the same point, with the raw screen angle and no 0
                                // to 360 fold.
                                ret.Add(CreateRouteAdjustHeightTrackers(drawingSurface, p1, otDist));
                                ret.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, p1, otDist));
                            }
                        }
                        // The branch handle uses the line between the two end item points, not the
                        // container's movement line used for rotation.
                        p3 = new Point();
                        Point ap7 = GetChainedItem(2).Point;
                        Point ap5 = GetChainedItem(1).Point;
                        Line rangLine = new Line(ap5, ap7);
                        otLine = rangLine;
                        mat = drawingSurface.TransformMatrix;
                        otLine *= mat;
                        mat = drawingSurface.TransformMatrix;
                        p3 = point * mat;
                        p3 = otLine.ProjectXYOnSegment(p3);
                        // Same nearest-end snap as above, so the branch handle stays on the
                        // end-to-end segment.
                        if (!otLine.IsOnLineXY(p3))
                        {
                            Point vp1 = otLine.S - p3;
                            Point vp2 = otLine.E - p3;
                            if (vp1.LengthXY() < vp2.LengthXY())
                            {
                                p3 = otLine.S;
                            }
                            else
                            {
                                p3 = otLine.E;
                            }
                        }
                        // Back to model coordinates before the branch tracker is created.
                        mat = drawingSurface.TransformReverseMatrix;
                        p3 *= mat;
                        var isPipingS = GetChainedItem(1).ConnectEnd;
                        var isPipingE = GetChainedItem(2).ConnectEnd;
                        // The type name passed to the branch tracker is chosen from the segment's
                        // kind in this order; anything that is not a rack, duct or busduct falls
                        // through to "ElLaceway".
                        if (IsElRack())
                        {
                            track = CreateRouteAddBranchTracker(drawingSurface, "ElRack", rangLine, p3, isPipingS, isPipingE);
                        }
                        else if (IsElDuct())
                        {
                            track = CreateRouteAddBranchTracker(drawingSurface, "ElDuct", rangLine, p3, isPipingS, isPipingE);
                        }
                        else if (IsElBusduct())
                        {
                            track = CreateRouteAddBranchTracker(drawingSurface, "ElBusduct", rangLine, p3, isPipingS, isPipingE);
                        }
                        else
                        {
                            track = CreateRouteAddBranchTracker(drawingSurface, "ElLaceway", rangLine, p3, isPipingS, isPipingE);
                        }
                        if (track != null)
                        {
                            ret.Add(track);
                        }
                    }
                    // Returned list may be empty only if every tracker factory above returned
                    // null.
                    return ret;
                }
                // Reached only when either end item is missing.
                return null;
            }
            finally
            { GC.KeepAlive(this); }
        }
        /// <summary>
        /// 非表示エリアを持つことができるならTrueを返します。
        /// </summary>
        public override bool CanHideAreas()
        {
            // This segment always allows hide areas; HideAreas is later moved together with it in
            // Reverse.
            try { return true; }
            finally { GC.KeepAlive(this); }
        }
        /// <summary>
        /// 指定されたビューポートのクリッピングボックスがこのオブジェクトの点と当たり判定を行います。
        /// </summary>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            try
            {
                bool ret = false;
                Point p1;
                Point p2;
                // The test uses items at keys 2 and 1 directly, so both must exist; the clip box
                // is checked against the straight line between them.
                p2 = items[2].Point;
                p1 = items[1].Point;
                Line rangeLine = new Line(p1, p2);
                ret = viewport.ClipBox.Intersects(rangeLine);
                return ret;
            }
            finally
            { GC.KeepAlive(this); }
        }
        /// <summary>
        /// 探索点のランクを取得します。
        /// </summary>
        public override int SearchPointRank
        {
            // A constant rank of 1 for every search point of this segment.
            get { return 1; }
        }
        /// <summary>
        /// 指定した名前の ContainerNode ワークフラグを取得します。
        /// </summary>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // A change to any of the four height names asks the container node to rebuild its
            // points; every other name gets the base class's flag.
            switch (name)
            {
                case "Height1":
                case "Height2":
                case "Height1_Flow":
                case "Height2_Flow":
                    return ContainerNode.WorkFlag.RemakePoint;  // ラックの高さが変更された
            }
            return base.GetContainerNodeWorkFlag(name);
        }
        /// <summary>
        /// 座標軸状にオブジェクトのパラメータを変更または参照します。
        /// </summary>
        /// <param name="arg">引数</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Only the three start/end name pairs are handled; any other name returns at once.
            if (arg.Name != "EdgePointS" &&
                arg.Name != "EdgePointE" &&
                arg.Name != "SeparatePointS" &&
                arg.Name != "SeparatePointE" &&
                arg.Name != "DivideEdgePointS" &&
                arg.Name != "DivideEdgePointE")
            {
                GC.KeepAlive(this);
                return;
            }
            // baseCenter is forwarded to the container move and can be set only for the two
            // EdgePoint names.
            bool baseCenter = false;
            if (arg.Name == "EdgePointS" || arg.Name == "EdgePointE")
            {
                if (arg.basePointIsCenter) baseCenter = true;
            }
            // containerNodeFix is false for EdgePointS and EdgePointE and true for the Separate
            // and DivideEdge names; the 0 and 1 are converted to bool.
            bool containerNodeFix = System.Convert.ToBoolean(arg.Name == "EdgePointS" || arg.Name == "EdgePointE" ? 0 : 1);
            // A negative value beyond the -0.001 tolerance is rejected only for EdgePoint edits;
            // separate and divide edits pass through with any value.
            if (arg.Value < -0.001 && !containerNodeFix)
            {
                GC.KeepAlive(this);
                return;
            }
            // Electrical kinds (busduct, rack, duct, raceway) take their length limit from drawing
            // settings; all other kinds use the container's duct maximum length below.
            if (IsElBusduct() || IsElRack() || IsElDuct() || IsElLaceway())
            {
                PartsItem pi = GetPartsItem();
                // A parts item with no parts and empty property data is skipped, and nothing is
                // moved.
                if (pi != null && (pi.Parts.Count != 0 || !pi.IsEmptyPropertyDatas()))
                {
                    // dist starts as a length limit read from settings per kind, with the defaults
                    // shown used when a setting is absent; a busduct that matches none of its
                    // subtypes uses the NormalOthers setting.
                    double dist = 0;
                    if (IsElBusduct())
                    {
                        dist = DrawingSettings.GetDouble("StaticSettings.Facility.NormalOthers", 0);
                        if (IsElFixSizeBusduct())
                        {
                            if (IsElOutdoorBusduct())
                            {
                                dist = DrawingSettings.GetDouble("StaticSettings.Facility.NormalKyodokytecOutdoors", 3000);
                            }
                            else
                            {
                                dist = DrawingSettings.GetDouble("StaticSettings.Facility.NormalKyodokytec", 3000);
                            }
                        }
                        else if (IsElSchneiderBusduct())
                        {
                            dist = DrawingSettings.GetDouble("StaticSettings.Facility.NormalSchneider", 0);
                        }
                    }
                    else if (IsElRack())
                    {
                        dist = DrawingSettings.GetDouble("StaticSettings.Facility.NormalElRack", 3000);
                    }
                    else if (IsElDuct())
                    {
                        dist = DrawingSettings.GetDouble("StaticSettings.Facility.NormalElDuct", 4000);
                    }
                    else if (IsElLaceway())
                    {
                        dist = DrawingSettings.GetDouble("StaticSettings.Facility.NormalElRaceway", 4000);
                    }
                    // Without a container to move, nothing changes.
                    var r = FindEntity(ContainerID) as Container;
                    if (r != null)
                    {
                        // Whether automatic division applies is read per kind, and is false for
                        // any kind not listed.
                        bool doDiv;
                        if (IsElBusduct())
                        {
                            doDiv = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
                        }
                        else if (IsElRack())
                        {
                            doDiv = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
                        }
                        else if (IsElDuct())
                        {
                            doDiv = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
                        }
                        else if (IsElLaceway())
                        {
                            doDiv = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);
                        }
                        else
                        {
                            doDiv = false;
                        }
                        // With division on, an EdgePoint edit and a nonzero limit, the new length
                        // is the smaller of the limit and the request: a limit of 3000 with a
                        // request of 4500 gives 3000, and a request of 2000 gives 2000. Otherwise
                        // the request is used unchanged.
                        if (doDiv && !containerNodeFix && !Calc.IsNearZero(dist))
                        {
                            double ndist = arg.Value;
                            if (dist > ndist)
                            {
                                dist = ndist;
                            }
                        }
                        else
                        {
                            dist = arg.Value;
                        }
                        // A name ending in "S" moves the start side; names ending in "E" move the
                        // end side.
                        bool getStart = arg.Name.EndsWith("S");
                        // The move is the difference from the current length along the route
                        // vector: a length of 3000 against a rack length of 2500 moves 500, and
                        // 2000 moves -500.
                        double rngLen = dist - RackLength;
                        Point contPnt = Vector * rngLen;
                        // The start side extends opposite to the route vector, so its offset is
                        // negated.
                        if (getStart) contPnt = -contPnt;
                        // The container performs the actual move, identified by this segment's ID
                        // and the side chosen above.
                        r.ModifyOnAxisMoveContainer(ID, getStart, contPnt, baseCenter);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            else
            {
                // 1820 is the default limit when the container reports no duct maximum length for
                // this segment.
                double dist = 1820;
                //受け入れる距離
                var r = FindEntity(ContainerID) as Container;
                if (r != null)
                {
                    string nam = "StaticSettings.Facility.AutomaticDivisionDuct";
                    // Division on and an EdgePoint edit caps the request at the limit, as above;
                    // otherwise the requested value is used as is.
                    if (DrawingSettings.GetBoolean(nam, true) && !containerNodeFix)
                    {
                        double ddist = 0;
                        // The container can override the default limit through the ref argument
                        // when it returns true.
                        if (r.GetDuctMaximumLength(this, ref ddist))
                        {
                            dist = ddist;
                        }
                        double ndist = arg.Value;
                        if (dist > ndist)
                        {
                            dist = ndist;
                        }
                    }
                    else
                    {
                        dist = arg.Value;
                    }
                    // From here the move is computed and sent to the container exactly as in the
                    // electrical branch.
                    bool getStart = arg.Name.EndsWith("S");
                    double rngLen = dist - RackLength;
                    Point contPnt = Vector * rngLen;
                    if (getStart) contPnt = -contPnt;
                    r.ModifyOnAxisMoveContainer(ID, getStart, contPnt, baseCenter);
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 反転します。
        /// </summary>
        /// <param name="arg">反転の引数</param>
        public override void Reverse(ReverseArg arg)
        {
            // The state is backed up before any coordinate changes.
            Backup();
            Point p;
            // 基準点を図面の原点にして座標系を反転させるように変換します。
            p = BasePoint;
            // The base point is shifted by the mirror base point so that the alignment point,
            // normal and vector are mirrored about the origin on the chosen axes, then shifted
            // back.
            p -= arg.BasePoint;
            BasePoint = p;
            // The alignment info is read into a local, mirrored, and assigned back through the
            // property.
            var partsAlignmentInfo = PartsAlignmentInfo;
            partsAlignmentInfo.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            partsAlignmentInfo.Normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            partsAlignmentInfo.Vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            PartsAlignmentInfo = partsAlignmentInfo;
            p = BasePoint;
            p += arg.BasePoint;
            BasePoint = p;
            // Each hide area is moved so the mirror base point sits at the origin, mirrored on the
            // same axes, then moved back.
            if (HideAreas != null)
            {
                foreach (var hal in HideAreas.Values)
                {
                    p = -arg.BasePoint;
                    hal.Move(p);
                    hal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    hal.Move(arg.BasePoint);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 描画可能かどうかを返します。
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        protected override bool IsPaintable(IDrawingSurface drawingSurface)
        {
            // The try/finally only keeps this object alive through the paint check.
            try
            {
                // Anything the surface would not draw is never painted.
                if (IsDraw(drawingSurface) == false)
                {
                    return false;
                }
                ContainerNode node;
                ContainerNode node2;
                bool flg = false;
                // Only a segment running along the view direction, with the surface Z axis mapped
                // back into model space, needs the neighbour check; any other segment is painted.
                if (Vector.IsParallel(Point.ZVector * drawingSurface.TransformReverseMatrix))
                {
                    node2 = null;
                    // End item 1 is tested first, with the direction flag left false; a connected
                    // end is painted at once, otherwise the walk starts from the node's first
                    // branch.
                    if (GetChainedItem(1) != null && GetChainedItem(1).Vector.IsParallel(Point.ZVector * drawingSurface.TransformReverseMatrix, ref flg) && flg == false)
                    {
                        if (GetChainedItem(1).ConnectEnd == true)
                        {
                            return true;
                        }
                        // node is assigned on both branch paths that reach the loop; the else path
                        // returns before it.
                        node = ContainerNode;
                        if (node != null)
                        {
                            node2 = node.GetBranch(0);
                        }
                    }
                    else if (GetChainedItem(2) != null && GetChainedItem(2).Vector.IsParallel(Point.ZVector * drawingSurface.TransformReverseMatrix, ref flg) && flg == false)
                    {
                        // End item 2 is tested the same way, but the walk starts toward the parent
                        // node.
                        if (GetChainedItem(2).ConnectEnd == true)
                        {
                            return true;
                        }
                        node = ContainerNode;
                        if (node != null)
                        {
                            node2 = node.Parent;
                        }
                    }
                    else
                    {
                        return true;
                    }
                    // The walk moves node by node away from this segment until it finds an entity
                    // that settles the answer or the next node is null.
                    while (node != null && node2 != null)
                    {
                        // Each step remembers the node it came from so the next lookup continues
                        // on the far side.
                        ContainerNode retNode = node.GetNodeToBranchingNodeOfOtherNodeSide(node2);
                        if (retNode == null) break;
                        node2 = node;
                        node = retNode;
                        // Nodes with ID 0, and IDs with no entity, are passed over and the walk
                        // goes on.
                        if (retNode.ID != 0)
                        {
                            DbEntity ent = FindEntity(retNode.ID);
                            if (ent != null)
                            {
                                // A hidden neighbour lets this segment paint itself.
                                if (ent.IsDraw(drawingSurface) == false)
                                {
                                    return true;
                                }
                                var ce = ent as FacilityEntity;
                                if (ce != null)
                                {
                                    // A neighbouring route segment takes over, so this one is not
                                    // painted.
                                    if (ce.IsRoute())
                                    {
                                        return false;
                                    }
                                    // A non-route neighbour in design mode stops painting; a
                                    // neighbour in Normal mode stops it too unless this segment is
                                    // in design mode; any other neighbour mode allows it.
                                    if (ce.Paint != PaintFlags.Design)
                                    {
                                        if (ce.Paint != PaintFlags.Normal || Paint == PaintFlags.Design)
                                        {
                                            return true;
                                        }
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                    // Reached when the walk ends, or never starts because no start node was found,
                    // without a deciding entity.
                    return false;
                }
                // A segment not along the view direction is always paintable once drawn.
                return true;
            }
            finally
            { GC.KeepAlive(this); }
        }
        /// <summary>
        /// サポート間隔のパラメータを取得します。
        /// </summary>
        protected override Tuple<double, double, double> GetParameterForSupportInterval()
        {
            // Without end item 1, or without its size, no parameters are returned and the caller
            // gets null.
            if (GetChainedItem(1) != null)
            {
                double ws;
                if (GetChainedItem(1).Size != null)
                {
                    // The first value is always the size's largest dimension.
                    double hs = GetChainedItem(1).Size.MaxSize;
                    if (GetChainedItem(1).Size.IsElRackCategory())
                    {
                        // For rack-category sizes the third value is the largest dimension again.
                        ws = GetChainedItem(1).Size.MaxSize;
                    }
                    else
                    {
                        // Otherwise the third value is the perimeter: W 300 and H 100 give (300 +
                        // 100) * 2 = 800.
                        ws = (GetChainedItem(1).Size.W + GetChainedItem(1).Size.H) * 2;
                    }
                    GC.KeepAlive(this);
                    // The middle value is always 0.
                    return new Tuple<double, double, double>(hs, 0, ws);
                }
            }
            return null;
        }
        #endregion
    }
}
