/*
 * Builds the interactive handles (trackers) a duct offers on a layout surface, and the primitives
 * for the mark drawn on a duct end's cross-section. CreateTrackers reads the two chained end items
 * and maps the route line into surface coordinates with the surface transform. From that direction
 * it decides which rotate, direction, modify-on-axis, pipe-create, move, height, size and branch
 * trackers to add. Each edge-based tracker point is the caller's point projected onto an edge line
 * in surface XY, then mapped back with the reverse matrix. IsSingleEdgeSymbol decides from a
 * neighbouring node whether an end is drawn as a single edge, and GetPrimitivesSectionMark sizes,
 * orients and fills a rectangle at a chained item by mark type.
 */
namespace ValleLia.Entities.Facility;

using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using ShapeLine = ValleLia.Primitives.Line;

public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
{
    /// <summary>
    /// Returns default for any surface that is not a layout, and null when either of the first two
    /// chained items is missing; otherwise it returns the collection, which may be empty. Trackers
    /// are added in a fixed order: rotate and direction ones, then axis and hide-area ones, then
    /// pipe-create ones, then move, height, size and branch ones.
    /// </summary>
    public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
    {
        if (drawingSurface.Type != DrawingSurfaceType.Layout)
        {
            return default;
        }
        Tracker? tracker;
        var trackers = new Trackers();
        // Items 1 and 2 are the duct's two ends; everything below reads them, so both must exist
        // before any tracker is built.
        if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
        {
            var endPoint = get_ChainedItem(2).CenterPoint;
            var startPoint = get_ChainedItem(1).CenterPoint;
            var line = new Line(startPoint, endPoint);
            // When the duct sits in a container node, the node's movement line replaces the line
            // between the two end centers, so the rotate trackers and the direction test follow
            // the node's route.
            var containerNode = GetContainerNode();
            if (containerNode != null)
            {
                line = containerNode.Movement.GetLine();
            }
            // isMove is true when IsNeckCreateTracker is false; it gates the rotate, axis,
            // hide-area, move, height, size and branch trackers, while the pipe-create trackers
            // below are built either way.
            var isMove = !IsNeckCreateTracker();
            var isDisturbing = IsDisplayPrimitive();
            var transformMatrix = drawingSurface.TransformMatrix;
            // The route direction is taken into surface coordinates; its XY angle sets the rotate
            // trackers' orientation, and being parallel to the surface Z axis marks a duct seen
            // end-on.
            var vector = line.Vector * transformMatrix;
            var angle = vector.AngleXY();
            var isAlongViewDirection = false;
            if (vector.IsParallel(Point.ZVector))
            {
                isAlongViewDirection = true;
            }

            if (isMove)
            {
                if (!isAlongViewDirection)
                {
                    var canRotate = true;
                    // Rotation is blocked when either end's main node can change parts but cannot
                    // turn and does not have exactly one parent-plus-branch link; for example a
                    // main node with one parent and one branch (sum 2) blocks it, while one with a
                    // single parent does not. Node 1 is only checked while rotation is still
                    // allowed.
                    if (containerNode != null
                        && containerNode.get_Node(0) != null
                        && containerNode.get_Node(1) != null
                        && containerNode.get_Node(0).GetMainNode() != null
                        && containerNode.get_Node(1).GetMainNode() != null)
                    {
                        if (containerNode.get_Node(0).GetMainNode().Movement.CanChangeParts() && !containerNode.get_Node(0).GetMainNode().Movement.CanTurn())
                        {
                            var mainNode = containerNode.get_Node(0).GetMainNode();
                            if (mainNode.ParentNodeCount + mainNode.BranchNodeCount != 1)
                            {
                                canRotate = false;
                            }
                        }
                        if (canRotate && containerNode.get_Node(1).GetMainNode().Movement.CanChangeParts() && !containerNode.get_Node(1).GetMainNode().Movement.CanTurn())
                        {
                            var mainNode = containerNode.get_Node(1).GetMainNode();
                            if (mainNode.ParentNodeCount + mainNode.BranchNodeCount != 1)
                            {
                                canRotate = false;
                            }
                        }
                    }
                    if (canRotate)
                    {
                        // One rotate tracker at each end, each aimed at the other end: with angle
                        // 30 the start tracker uses 30 and the end tracker 30 - 180 = -150.
                        tracker = CreateRouteRotateTracker(drawingSurface, line.S, angle, line.E);
                        if (tracker != null)
                        {
                            trackers.Add(tracker);
                        }
                        var reverseAngle = angle - 180.0;
                        tracker = CreateRouteRotateTracker(drawingSurface, line.E, reverseAngle, line.S);
                        if (tracker != null)
                        {
                            trackers.Add(tracker);
                        }
                        // The same pair is built a second time and switched to Direction mode, so
                        // each end carries both a rotate handle and a direction handle.
                        tracker = CreateRouteRotateTracker(drawingSurface, line.S, angle, line.E);
                        if (tracker != null)
                        {
                            tracker.Mode = TrackerMode.Direction;
                            trackers.Add(tracker);
                        }
                        tracker = CreateRouteRotateTracker(drawingSurface, line.E, reverseAngle, line.S);
                        if (tracker != null)
                        {
                            tracker.Mode = TrackerMode.Direction;
                            trackers.Add(tracker);
                        }
                    }
                }
                else
                {
                    // An end-on duct has no usable XY route angle, so a single rotate tracker at
                    // the start takes its angle from item 1's normal on the surface.
                    var normal = get_ChainedItem(1).Normal * drawingSurface.TransformMatrix;
                    angle = normal.AngleXY();
                    tracker = base.CreateRotateTracker(drawingSurface, line.S, angle);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }
                // Axis-modify trackers are added only when IsDisplayPrimitive is true; the single
                // pipe-create point below is only tried when it is false.
                if (isDisturbing)
                {
                    AddModifyOnAxisTrackers(trackers, drawingSurface, containerNode);
                }
                // Hide-area move trackers are added for every moving duct, whatever its direction.
                AddHideAreaMoveTrackers(trackers, drawingSurface);
            }
            // tracker is cleared so the check below can tell whether GetPipeCreateTrackerPoint
            // produced a tracker; when it did, the per-end pipe-create trackers are skipped.
            tracker = null;
            if (!isDisturbing)
            {
                // pipeNo and pipePoint are passed by ref to GetPipeCreateTrackerPoint, and the
                // tracker uses their values only when that call returns true.
                short pipeNo = 0;
                var pipePoint = default(Point);
                if (GetPipeCreateTrackerPoint(ref pipeNo, ref pipePoint))
                {
                    tracker = CreatePipeCreateTracker(drawingSurface, pipeNo, pipePoint);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }
            }
            if (tracker == null)
            {
                var isCreatePipingTracker1 = IsCreatePipingTracker(1);
                var isCreatePipingTracker2 = IsCreatePipingTracker(2);
                // get_ChainedItem is indexed from 1, so the loop runs 1 through
                // ChainedItems.Count. A connected end is offered a pipe-create tracker; an
                // unconnected one gets it only if its No is 1 or 2 and IsCreatePipingTracker
                // allowed that number, and it is then recoloured.
                for (var n = 1; n < ChainedItems.Count + 1; n++)
                {
                    var itemNo = (short)n;
                    var chainedItem = get_ChainedItem(itemNo);
                    if (chainedItem != null)
                    {
                        if (chainedItem.ConnectEnd)
                        {
                            tracker = CreatePipeCreateTracker(drawingSurface, itemNo, chainedItem.Point);
                            if (tracker != null)
                            {
                                trackers.Add(tracker);
                            }
                        }
                        else
                        {
                            var no = chainedItem.No;
                            // && binds tighter than ||, so this reads (No is 1 and tracker 1
                            // allowed) or (No is 2 and tracker 2 allowed).
                            if (no == 1 && isCreatePipingTracker1 || no == 2 && isCreatePipingTracker2)
                            {
                                tracker = CreatePipeCreateTracker(drawingSurface, itemNo, chainedItem.Point);
                                if (tracker != null)
                                {
                                    tracker.ClientColorNo = SystemColorNo.EV14LineLayerColor;
                                    trackers.Add(tracker);
                                }
                            }
                        }
                    }
                }
            }
            if (isMove)
            {
                var moveTrackerCommand = GetMoveTrackerCommand(drawingSurface);
                // Seen end-on, the duct gets four move trackers at the midpoints (parameter 0.5)
                // of its left, right, top and bottom edge lines.
                if (isAlongViewDirection)
                {
                    var onLineLeftCenter = get_OnLineLeftCenter(0.5);
                    tracker = base.CreateMoveTracker(drawingSurface, onLineLeftCenter);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                    var onLineRightCenter = get_OnLineRightCenter(0.5);
                    tracker = base.CreateMoveTracker(drawingSurface, onLineRightCenter);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                    var onLineTopCenter = get_OnLineTopCenter(0.5);
                    tracker = base.CreateMoveTracker(drawingSurface, onLineTopCenter);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                    var onLineBottomCenter = get_OnLineBottomCenter(0.5);
                    tracker = base.CreateMoveTracker(drawingSurface, onLineBottomCenter);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }
                else
                {
                    // The duct normal in surface coordinates picks which edges carry handles. If
                    // it is neither parallel to Z nor parallel in XY to the route, a normal
                    // perpendicular to Z gives the top and bottom edges and any other gives the
                    // center line. A normal parallel to Z, or to the route in XY, gives the left
                    // and right edges.
                    var surfaceNormal = base.Normal * drawingSurface.TransformMatrix;
                    if (!surfaceNormal.IsParallel(Point.ZVector)
                        && !surfaceNormal.IsParallelXY(base.Vector * drawingSurface.TransformMatrix))
                    {
                        if (surfaceNormal.IsVertical(Point.ZVector))
                        {
                            var connectEnd1 = get_ChainedItem(1).ConnectEnd;
                            var connectEnd2 = get_ChainedItem(2).ConnectEnd;
                            // The top edge runs from parameter 0.0 to 1.0. The caller's point
                            // moves to the surface and is projected onto that edge in XY; when
                            // IsOnLineXY rejects the result it is replaced by the nearer end, a
                            // tie going to E, so 12 from S and 2 from E gives E. The reverse
                            // matrix then returns it to model coordinates.
                            var topEnd = get_OnLineTopCenter(1.0);
                            var topStart = get_OnLineTopCenter(0.0);
                            var topLine = new Line(topStart, topEnd);
                            var surfaceTopLine = topLine;
                            surfaceTopLine *= drawingSurface.TransformMatrix;
                            var trackerPoint = point * drawingSurface.TransformMatrix;
                            trackerPoint = surfaceTopLine.ProjectXYOnSegment(trackerPoint);
                            if (!surfaceTopLine.IsOnLineXY(trackerPoint))
                            {
                                var toStart = surfaceTopLine.S - trackerPoint;
                                var toEnd = surfaceTopLine.E - trackerPoint;
                                if (toStart.LengthXY() < toEnd.LengthXY()) { trackerPoint = surfaceTopLine.S; } else { trackerPoint = surfaceTopLine.E; }
                            }
                            trackerPoint *= drawingSurface.TransformReverseMatrix;
                            tracker = CreateRouteMoveTracker(drawingSurface, topLine, trackerPoint, connectEnd1, connectEnd2);
                            if (tracker != null)
                            {
                                var command = tracker.Command;
                                // The tracker's own command is extended with the surface's move
                                // command and the AddPointToArg suffix, in that order.
                                tracker.Command = command + moveTrackerCommand + "|AddPointToArg";
                                trackers.Add(tracker);
                                var lineAngle = surfaceTopLine.AngleXY();
                                lineAngle = Angle.Revise360(lineAngle);
                                // The direction band picks the extra handle. With a normalized
                                // angle above 105 and up to 285, the top edge gets height trackers
                                // and the bottom edge size trackers; otherwise the two are
                                // reversed. So 180 puts height on top and 0 puts size on top, and
                                // each edge of the pair carries one kind.
                                if (lineAngle > 105.0 && lineAngle <= 285.0)
                                {
                                    trackers.Add(CreateRouteAdjustHeightTrackers(drawingSurface, trackerPoint, lineAngle));
                                }
                                else
                                {
                                    trackers.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, trackerPoint, lineAngle));
                                }
                            }
                            // The bottom edge repeats the top-edge steps, reusing the connection
                            // flags and starting again from the caller's point, not from the top
                            // result.
                            var bottomEnd = get_OnLineBottomCenter(1.0);
                            var bottomStart = get_OnLineBottomCenter(0.0);
                            var bottomLine = new Line(bottomStart, bottomEnd);
                            var surfaceBottomLine = bottomLine;
                            surfaceBottomLine *= drawingSurface.TransformMatrix;
                            trackerPoint = point * drawingSurface.TransformMatrix;
                            trackerPoint = surfaceBottomLine.ProjectXYOnSegment(trackerPoint);
                            if (!surfaceBottomLine.IsOnLineXY(trackerPoint))
                            {
                                var toStart = surfaceBottomLine.S - trackerPoint;
                                var toEnd = surfaceBottomLine.E - trackerPoint;
                                if (toStart.LengthXY() < toEnd.LengthXY()) { trackerPoint = surfaceBottomLine.S; } else { trackerPoint = surfaceBottomLine.E; }
                            }
                            trackerPoint *= drawingSurface.TransformReverseMatrix;
                            tracker = CreateRouteMoveTracker(drawingSurface, bottomLine, trackerPoint, connectEnd1, connectEnd2);
                            if (tracker != null)
                            {
                                var command = tracker.Command;
                                tracker.Command = command + moveTrackerCommand + "|AddPointToArg";
                                trackers.Add(tracker);
                                var lineAngle = surfaceBottomLine.AngleXY();
                                lineAngle = Angle.Revise360(lineAngle);
                                if (lineAngle > 105.0 && lineAngle <= 285.0)
                                {
                                    trackers.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, trackerPoint, lineAngle));
                                }
                                else
                                {
                                    trackers.Add(CreateRouteAdjustHeightTrackers(drawingSurface, trackerPoint, lineAngle));
                                }
                            }
                        }
                        else
                        {
                            // On the center line both a height and a size tracker sit at the same
                            // projected point, and the angle is used without Revise360.
                            var centerEnd = get_OnLinePoint(1.0);
                            var centerStart = get_OnLinePoint(0.0);
                            var centerLine = new Line(centerStart, centerEnd);
                            var surfaceCenterLine = centerLine;
                            surfaceCenterLine *= drawingSurface.TransformMatrix;
                            var trackerPoint = point * drawingSurface.TransformMatrix;
                            trackerPoint = surfaceCenterLine.ProjectXYOnSegment(trackerPoint);
                            if (!surfaceCenterLine.IsOnLineXY(trackerPoint))
                            {
                                var toStart = surfaceCenterLine.S - trackerPoint;
                                var toEnd = surfaceCenterLine.E - trackerPoint;
                                if (toStart.LengthXY() < toEnd.LengthXY()) { trackerPoint = surfaceCenterLine.S; } else { trackerPoint = surfaceCenterLine.E; }
                            }
                            trackerPoint *= drawingSurface.TransformReverseMatrix;
                            var connectEnd1 = get_ChainedItem(1).ConnectEnd;
                            var connectEnd2 = get_ChainedItem(2).ConnectEnd;
                            tracker = CreateRouteMoveTracker(drawingSurface, centerLine, trackerPoint, connectEnd1, connectEnd2);
                            if (tracker != null)
                            {
                                var command = tracker.Command;
                                tracker.Command = command + moveTrackerCommand + "|AddPointToArg";
                                trackers.Add(tracker);
                                var lineAngle = surfaceCenterLine.AngleXY();
                                trackers.Add(CreateRouteAdjustHeightTrackers(drawingSurface, trackerPoint, lineAngle));
                                trackers.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, trackerPoint, lineAngle));
                            }
                        }
                    }
                    else
                    {
                        // The left and right edges follow the same projection, command and band
                        // rule as top and bottom, with the left edge taking the top edge's role.
                        var connectEnd1 = get_ChainedItem(1).ConnectEnd;
                        var connectEnd2 = get_ChainedItem(2).ConnectEnd;
                        var leftEnd = get_OnLineLeftCenter(1.0);
                        var leftStart = get_OnLineLeftCenter(0.0);
                        var leftLine = new Line(leftStart, leftEnd);
                        var surfaceLeftLine = leftLine;
                        surfaceLeftLine *= drawingSurface.TransformMatrix;
                        var trackerPoint = point * drawingSurface.TransformMatrix;
                        trackerPoint = surfaceLeftLine.ProjectXYOnSegment(trackerPoint);
                        if (!surfaceLeftLine.IsOnLineXY(trackerPoint))
                        {
                            var toStart = surfaceLeftLine.S - trackerPoint;
                            var toEnd = surfaceLeftLine.E - trackerPoint;
                            if (toStart.LengthXY() < toEnd.LengthXY()) { trackerPoint = surfaceLeftLine.S; } else { trackerPoint = surfaceLeftLine.E; }
                        }
                        trackerPoint *= drawingSurface.TransformReverseMatrix;
                        tracker = CreateRouteMoveTracker(drawingSurface, leftLine, trackerPoint, connectEnd1, connectEnd2);
                        if (tracker != null)
                        {
                            var command = tracker.Command;
                            tracker.Command = command + moveTrackerCommand + "|AddPointToArg";
                            trackers.Add(tracker);
                            var lineAngle = surfaceLeftLine.AngleXY();
                            lineAngle = Angle.Revise360(lineAngle);
                            if (lineAngle > 105.0 && lineAngle <= 285.0)
                            {
                                trackers.Add(CreateRouteAdjustHeightTrackers(drawingSurface, trackerPoint, lineAngle));
                            }
                            else
                            {
                                trackers.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, trackerPoint, lineAngle));
                            }
                        }
                        var rightEnd = get_OnLineRightCenter(1.0);
                        var rightStart = get_OnLineRightCenter(0.0);
                        var rightLine = new Line(rightStart, rightEnd);
                        var surfaceRightLine = rightLine;
                        surfaceRightLine *= drawingSurface.TransformMatrix;
                        trackerPoint = point * drawingSurface.TransformMatrix;
                        trackerPoint = surfaceRightLine.ProjectXYOnSegment(trackerPoint);
                        if (!surfaceRightLine.IsOnLineXY(trackerPoint))
                        {
                            var toStart = surfaceRightLine.S - trackerPoint;
                            var toEnd = surfaceRightLine.E - trackerPoint;
                            if (toStart.LengthXY() < toEnd.LengthXY()) { trackerPoint = surfaceRightLine.S; } else { trackerPoint = surfaceRightLine.E; }
                        }
                        trackerPoint *= drawingSurface.TransformReverseMatrix;
                        tracker = CreateRouteMoveTracker(drawingSurface, rightLine, trackerPoint, connectEnd1, connectEnd2);
                        if (tracker != null)
                        {
                            var command = tracker.Command;
                            tracker.Command = command + moveTrackerCommand + "|AddPointToArg";
                            trackers.Add(tracker);
                            var lineAngle = surfaceRightLine.AngleXY();
                            lineAngle = Angle.Revise360(lineAngle);
                            if (lineAngle > 105.0 && lineAngle <= 285.0)
                            {
                                trackers.Add(CreateRectRouteSizeChangeTrackers(drawingSurface, trackerPoint, lineAngle));
                            }
                            else
                            {
                                trackers.Add(CreateRouteAdjustHeightTrackers(drawingSurface, trackerPoint, lineAngle));
                            }
                        }
                    }
                    // The branch tracker is built on the line between the two end Points, not
                    // their centers, at the caller's point projected and clamped the same way, and
                    // is tagged "Duct1".
                    var branchLine = new Line(get_ChainedItem(1).Point, get_ChainedItem(2).Point);
                    var surfaceBranchLine = branchLine;
                    surfaceBranchLine *= drawingSurface.TransformMatrix;
                    var branchPoint = point * drawingSurface.TransformMatrix;
                    branchPoint = surfaceBranchLine.ProjectXYOnSegment(branchPoint);
                    if (!surfaceBranchLine.IsOnLineXY(branchPoint))
                    {
                        var toStart = surfaceBranchLine.S - branchPoint;
                        var toEnd = surfaceBranchLine.E - branchPoint;
                        if (toStart.LengthXY() < toEnd.LengthXY()) { branchPoint = surfaceBranchLine.S; } else { branchPoint = surfaceBranchLine.E; }
                    }
                    branchPoint *= drawingSurface.TransformReverseMatrix;
                    var startConnected = get_ChainedItem(1).ConnectEnd;
                    var endConnected = get_ChainedItem(2).ConnectEnd;
                    tracker = CreateRouteAddBranchTracker(drawingSurface, "Duct1", branchLine, branchPoint, startConnected, endConnected);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }
            }
            return trackers;
        }
        // Reached only when item 1 or 2 is missing; the non-layout case above returns default
        // instead.
        return null;
    }

    /// <summary>
    /// The size buttons on an edge of a rectangular duct: the duct's size change buttons, set at
    /// that edge and turned with it.
    /// </summary>
    private Trackers CreateRectRouteSizeChangeTrackers(IDrawingSurface drawingSurface, Point point, double angle)
    {
        // Passes its arguments through unchanged, so the top, bottom, left, right and center edges
        // all share one size-change implementation.
        return CreateRouteSizeChangeTrackers(drawingSurface, point, angle);
    }

    /// <summary>
    /// Sets hide to false, then returns true with hide true when the neighbour is unusable. That
    /// happens for a node with a nonzero ID whose entity is missing, not drawn or contains hide
    /// areas. Only when node has no usable ID, it also happens for a route node whose entity is
    /// missing, or is parallel to this duct and not drawn or hidden. Otherwise the result is the
    /// single-edge decision below and hide stays false.
    /// </summary>
    public bool IsSingleEdgeSymbol(ContainerNode node, ContainerNode routenode, IDrawingSurface drawingSurface, ref bool hide)
    {
        hide = false;
        FacilityEntity? facilityEntity = null;
        var isSingleEdge = false;
        if (node != null && node.ID != 0U)
        {
            facilityEntity = base.FindEntity(node.ID) as FacilityEntity;
            if (facilityEntity == null || !facilityEntity.IsDraw(drawingSurface) || facilityEntity.ContainsHideAreas(drawingSurface))
            {
                hide = true;
                return true;
            }
        }
        else if (routenode != null && routenode.ID != 0U)
        {
            var routeEntity = base.FindEntity(routenode.ID) as FacilityEntity;
            var vector = base.Vector;
            var routeVector = routeEntity != null ? routeEntity.Vector : vector;
            if (routeEntity == null || routeVector.IsParallel(vector) && (!routeEntity.IsDraw(drawingSurface) || routeEntity.ContainsHideAreas(drawingSurface)))
            {
                hide = true;
                return true;
            }
        }
        // This repeats the route-node test; it can only come out true when node had a nonzero ID,
        // because without a usable node a true result would already have returned above.
        var isDiversionPart = false;
        if (routenode != null && routenode.ID != 0U)
        {
            var routeEntity = base.FindEntity(routenode.ID) as FacilityEntity;
            var vector = base.Vector;
            var routeVector = routeEntity != null ? routeEntity.Vector : vector;
            if (routeEntity == null || routeVector.IsParallel(vector)
                && (!routeEntity.IsDraw(drawingSurface) || routeEntity.ContainsHideAreas(drawingSurface)))
            {
                isDiversionPart = true;
            }
        }
        // An end is a single edge when the node has exactly one parent-plus-branch link, is a
        // junction, or sits next to a hidden parallel route; a node with ID zero never qualifies.
        if (node != null
            && (node.ParentNodeCount + node.BranchNodeCount == 1 || node.Movement.IsJunction() || isDiversionPart)
            && node.ID != 0U)
        {
            isSingleEdge = true;
            // A non-junction neighbour that draws its own symbol cancels the single edge: a
            // DuctParts showing a vertical single mark, or any other entity whose symbol parts
            // item yields at least one primitive. Those primitives are built from this duct's
            // alignment info and value parameter.
            if (!node.Movement.IsJunction() && facilityEntity != null)
            {
                if (facilityEntity is DuctParts ductParts)
                {
                    if (ductParts.IsShowSingleMark() && ductParts.IsVerticalSingleDisp())
                    {
                        isSingleEdge = false;
                    }
                }
                else
                {
                    var symbolPartsItem = facilityEntity.GetSymbolPartsItem();
                    if (symbolPartsItem != null)
                    {
                        var partsAlignmentInfo = base.PartsAlignmentInfo;
                        var primitives = symbolPartsItem.GetPrimitives(partsAlignmentInfo, base.ValueParameter, drawingSurface);
                        if (primitives != null && primitives.Count > 0)
                        {
                            isSingleEdge = false;
                        }
                    }
                }
            }
        }
        return isSingleEdge;
    }

    /// <summary>
    /// Returns null for type outside 0 to 4. Type 1 draws both diagonals, 2 one diagonal, 3 that
    /// diagonal plus a half diagonal from the center, 4 two lines a fixed gap either side of that
    /// diagonal, and 0 no lines; the face primitives are still considered for every valid type.
    /// </summary>
    private Primitives GetPrimitivesSectionMark(int type, ChainedItem item, IDrawingSurface drawingSurface)
    {
        if (type >= 0 && type <= 4)
        {
            // isShow is read once here for the main face; the mark lines check the same setting
            // again below.
            var isShow = get_ShowSectionMark(drawingSurface.BaseViewportID);
            var primitives = new Primitives();
            // A near-zero size falls back to twice GetSingleLength(1.4). In single depiction a
            // real size becomes either the vertical-duct paper size divided by the surface scale,
            // or the size times the viewport's single scale, so width 400 at single scale 0.5
            // gives 200.
            var width = item.Size.WOutside;
            if (Calc.IsNearZero(width))
            {
                width = GetSingleLength(1.4, drawingSurface) * 2.0;
            }
            else if (canSingleDepiction(drawingSurface))
            {
                if (base.SingleLineSetting.VertialDuctPaperSize)
                {
                    width = GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
                }
                else
                {
                    width = get_SingleScale(drawingSurface.ViewportID) * width;
                }
            }
            var height = item.Size.HOutside;
            if (Calc.IsNearZero(height))
            {
                height = GetSingleLength(1.4, drawingSurface) * 2.0;
            }
            else if (canSingleDepiction(drawingSurface))
            {
                if (base.SingleLineSetting.VertialDuctPaperSize)
                {
                    height = GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
                }
                else
                {
                    height = get_SingleScale(drawingSurface.ViewportID) * height;
                }
            }
            // With paper sizing, the W and H sizes are swapped when the item's Y axis is not
            // horizontal on the surface.
            if (canSingleDepiction(drawingSurface) && base.SingleLineSetting.VertialDuctPaperSize
                && !IsHorizontalVector(item.YVector, drawingSurface))
            {
                Calc.Swap(ref width, ref height);
            }
            // Width runs along -YVector and height along the normal, banded by the angle from the
            // surface X axis to -YVector. Up to 45 keeps this pair, and up to 135 uses the normal
            // and Y axis, signed by whether -YVector points down on the surface, and swaps sizes.
            // Up to 225 flips both, up to 315 uses -normal and -Y with a swap, and anything larger
            // keeps the first pair.
            var widthVector = -item.YVector;
            var heightVector = item.Normal;
            var surfaceXVector = Point.XVector * drawingSurface.TransformReverseMatrix;
            var angle = Angle.Revise(Point.Angle(surfaceXVector, -item.YVector));
            if (angle > 45.0)
            {
                if (angle <= 135.0)
                {
                    var surfaceDirection = widthVector * drawingSurface.TransformMatrix;
                    if (surfaceDirection.Y < 0.0)
                    {
                        widthVector = -item.Normal;
                        heightVector = -item.YVector;
                    }
                    else
                    {
                        widthVector = item.Normal;
                        heightVector = item.YVector;
                    }
                    Calc.Swap(ref width, ref height);
                }
                else if (angle <= 225.0)
                {
                    widthVector *= -1.0;
                    heightVector *= -1.0;
                }
                else if (angle <= 315.0)
                {
                    widthVector = -item.Normal;
                    heightVector = -item.YVector;
                    Calc.Swap(ref width, ref height);
                }
            }
            if (get_ShowSectionMark(drawingSurface.BaseViewportID))
            {
                switch (type)
                {
                    case 1:
                        {
                            // Corners are the item point plus or minus half the width and height
                            // along the chosen vectors; line2 joins the (-,-) and (+,+) corners
                            // and line1 joins the (-,+) and (+,-) corners.
                            var diagonalStart = item.Point - widthVector * width * 0.5 - heightVector * height * 0.5;
                            var diagonalEnd = item.Point + widthVector * width * 0.5 + heightVector * height * 0.5;
                            primitives.Add("line2", GetPrimitiveSectionMarkLine(diagonalStart, diagonalEnd));
                            var crossStart = item.Point - widthVector * width * 0.5 + heightVector * height * 0.5;
                            var crossEnd = item.Point + widthVector * width * 0.5 - heightVector * height * 0.5;
                            primitives.Add("line1", GetPrimitiveSectionMarkLine(crossStart, crossEnd));
                            break;
                        }
                    case 2:
                        {
                            var crossStart = item.Point - widthVector * width * 0.5 + heightVector * height * 0.5;
                            var crossEnd = item.Point + widthVector * width * 0.5 - heightVector * height * 0.5;
                            primitives.Add("line1", GetPrimitiveSectionMarkLine(crossStart, crossEnd));
                            break;
                        }
                    case 3:
                        {
                            var crossStart = item.Point - widthVector * width * 0.5 + heightVector * height * 0.5;
                            var crossEnd = item.Point + widthVector * width * 0.5 - heightVector * height * 0.5;
                            primitives.Add("line1", GetPrimitiveSectionMarkLine(crossStart, crossEnd));
                            var halfDiagonalEnd = item.Point + widthVector * width * 0.5 + heightVector * height * 0.5;
                            // Here line2 starts at the item point, so it covers only half of the
                            // (-,-) to (+,+) diagonal.
                            primitives.Add("line2", GetPrimitiveSectionMarkLine(item.Point, halfDiagonalEnd));
                            break;
                        }
                    case 4:
                        {
                            // The gap is 0.5 divided by the surface scale, or 0.5 when the scale
                            // is zero.
                            var gap = 0.5;
                            if (drawingSurface.TransformScale != 0.0)
                            {
                                gap = 0.5 / drawingSurface.TransformScale;
                            }
                            if (!Calc.IsNearZero(width) && !Calc.IsNearZero(height))
                            {
                                // With θ = atan2(height, width), shifting a diagonal end by
                                // gap/sinθ along width or gap/cosθ along height puts each line gap
                                // away from the (-,+) to (+,-) diagonal, one on each side. For
                                // example, 100 by 100 with gap 0.5 gives θ = 45° and offsets of
                                // about 0.707. No lines are added when an offset exceeds its side.
                                var diagonalAngle = Math.Atan2(height, width);
                                var widthOffset = gap / Math.Sin(diagonalAngle);
                                var heightOffset = gap / Math.Cos(diagonalAngle);
                                if (widthOffset <= width && heightOffset <= height)
                                {
                                    var line1End = item.Point + widthVector * width * 0.5 - heightVector * height * 0.5 - widthVector * widthOffset;
                                    var line1Start = item.Point - widthVector * width * 0.5 + heightVector * height * 0.5 - heightVector * heightOffset;
                                    primitives.Add("line1", GetPrimitiveSectionMarkLine(line1Start, line1End));
                                    var line2End = item.Point + widthVector * width * 0.5 - heightVector * height * 0.5 + heightVector * heightOffset;
                                    var line2Start = item.Point - widthVector * width * 0.5 + heightVector * height * 0.5 + widthVector * widthOffset;
                                    primitives.Add("line2", GetPrimitiveSectionMarkLine(line2Start, line2End));
                                }
                            }
                            break;
                        }
                }
            }

            // Unconnected ends use the section-mark pen pattern and connected ends pattern 1; the
            // width is the section-mark width in both cases.
            if (item != null && !item.ConnectEnd)
            {
                SetSectionMarkDesign(primitives, GetSectionMarkPenPattern(), GetSectionMarkPenWidth());
            }
            else
            {
                SetSectionMarkDesign(primitives, 1, GetSectionMarkPenWidth());
            }
            var primitiveFace = GetPrimitiveFace(item, drawingSurface);
            if (primitiveFace != null)
            {
                // The face gets the same hidden-line flags that GetPrimitiveSectionMarkLine sets
                // on each mark line, so face and lines are treated alike.
                primitiveFace.NoneShowPart = false;
                primitiveFace.NoneHidePart = true;
                primitiveFace.HideShowPart = false;
                primitiveFace.HL_NoneHiddenLine = true;
                primitiveFace.HL_NoneHideMesh = false;
                primitiveFace.HL_NoneGapHideMesh = false;
                primitiveFace.HL_NoneCrossLineMesh = false;
                primitiveFace.HL_NoneHideMeshInEntity = true;
                primitiveFace.HL_NoneCrossLineMeshInEntity = true;
                primitiveFace.HL_NotHiddenInEntity = true;
                if (item != null && !item.ConnectEnd)
                {
                    primitiveFace.SetPenPattern(GetSectionMarkPenPattern());
                }
                else
                {
                    primitiveFace.SetPenPattern(1);
                }
                primitiveFace.SetPenWidth(GetSectionMarkPenWidth());
                // Single depiction adds a second face, rect2, whose pattern copies the first face
                // after any solid-line override. Its width comes from the purpose symbol setting
                // at 1/scale, or at 100 when the scale is zero, and rect2 is added whatever the
                // show setting.
                if (canSingleDepiction(drawingSurface))
                {
                    if (base.SingleLineSetting.UseSolidLineJointBarb)
                    {
                        primitiveFace.SetPenPattern(1);
                    }
                    var singleFace = GetPrimitiveFace(item, drawingSurface);
                    singleFace.SetPenPattern(primitiveFace.GetPenPattern());
                    var scale = 100.0;
                    if (drawingSurface.TransformScale != 0.0)
                    {
                        scale = 1.0 / drawingSurface.TransformScale;
                    }
                    var penWidth = base.SingleLineSetting.PurposeSymbolPenWidthGeneralR.GetPenWidth(scale);
                    singleFace.SetPenWidth(penWidth);
                    primitives.Add("rect2", singleFace);
                }
                // The main face, rect, is added only when the section mark is shown for the base
                // viewport; the mark lines follow the same setting, so a hidden mark can still
                // return rect2.
                if (isShow)
                {
                    primitives.Add("rect", primitiveFace);
                }
            }
            // In zone check mode every collected primitive, lines and faces alike, takes the check
            // colour for the item point as both pen and CG colour.
            if (CheckModeSetting.IsZoneCheckMode())
            {
                var displayCheckColor = base.GetDisplayCheckColor(item.Point);
                foreach (var primitive in primitives.Values)
                {
                    primitive.SetPenColor(displayCheckColor);
                    primitive.SetCGColor(displayCheckColor);
                }
            }
            return primitives;
        }
        return null;
    }

    /// <summary>
    /// A plain line with only HL_NotHiddenInEntity set, unlike the section-mark line below.
    /// </summary>
    private Primitive GetPrimitiveLine(Point s, Point e)
    {
        var line = new ShapeLine();
        line.Shape.S = s;
        line.Shape.E = e;
        line.HL_NotHiddenInEntity = true;
        return line;
    }

    /// <summary>
    /// Mark line with pen width 1 and the hidden-line flags also set on the section-mark face;
    /// GetPrimitivesSectionMark then passes the whole collection to SetSectionMarkDesign with the
    /// section-mark pattern and width.
    /// </summary>
    private Primitive GetPrimitiveSectionMarkLine(Point s, Point e)
    {
        var line = new ShapeLine();
        line.Shape.S = s;
        line.Shape.E = e;
        line.PenWidth = 1;
        line.NoneShowPart = false;
        line.NoneHidePart = true;
        line.HideShowPart = false;
        line.HL_NoneHiddenLine = true;
        line.HL_NoneHideMesh = false;
        line.HL_NoneGapHideMesh = false;
        line.HL_NoneCrossLineMesh = false;
        line.HL_NoneHideMeshInEntity = true;
        line.HL_NoneCrossLineMeshInEntity = true;
        line.HL_NotHiddenInEntity = true;
        return line;
    }
}
