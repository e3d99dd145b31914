/*
 * Builds the interactive handles (trackers) for a flexible pipe or duct in plan view, applies
 * geometric transforms to its vertex list, and applies point-drag edits to that list.
 * CreateTrackers groups consecutive parallel segments into runs and adds handles for pass points,
 * bend radii, hidden areas, whole runs and connected ends. Move, Rotate, Scale and Reverse first
 * call the base transform and then apply the same change to each FlexibleVertex in vertexs.
 * ModifyPoint edits one pass point or shifts a whole straight run sideways. It calls Backup before
 * changing anything and usually ends with RemoveSamePoints and ReviceChainedItemVector. Chained
 * item 1 belongs to vertex 0 and chained item 2 to the last vertex, and both tracker building and
 * editing rely on this.
 */
namespace ValleLia.Entities.Facility
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ValleLia.Drawing;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using Line = ValleLia.Math.Line;
    using Point = ValleLia.Math.Point;

    public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
    {
        /// <summary>
        /// Returns null for any surface other than plan view. Trackers are added in this order:
        /// pass points, bend radii, hidden-area moves, non-duct end creators, one or two per run,
        /// then duct end creators.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
        {
            if (drawingSurface.Type != DrawingSurfaceType.PlanView)
            {
                GC.KeepAlive(this);
                return null;
            }

            Trackers trackers = new Trackers();
            // -1 means that end is not free. Only the sign is read later, as startRun >= 0 or
            // endRun >= 0, to decide whether the first or last run can move its container node.
            int startRunIndex = -1;
            int endRunIndex = -1;
            Matrix transformMatrix = drawingSurface.TransformMatrix;
            // Vertex index near the cursor. Runs are compared against it below to decide which
            // runs put their handle at the cursor's projection instead of the run's middle.
            int nearLine = GetConnectNearLine(point, transformMatrix);
            List<Line> list = new List<Line>();
            List<int> runStartVertices = new List<int>();
            if (VertexCount > 1)
            {
                if (get_ChainedItem(1) != null)
                {
                    // A connected start leaves -1 in place. An unconnected start marks the first
                    // run as free with 0.
                    startRunIndex = get_ChainedItem(1).ConnectEnd ? startRunIndex : 0;
                }

                if (get_ChainedItem(2) != null && !get_ChainedItem(2).ConnectEnd)
                {
                    // An unconnected end marks the last run as free, using the index of the last
                    // segment's start vertex.
                    endRunIndex = VertexCount - 2;
                }

                Point point9 = get_VertexPoint(1);
                Point vertexPoint = get_VertexPoint(0);
                // The current run starts as the first segment, and the loop extends its end while
                // the following segments stay parallel.
                Line line = new Line(vertexPoint, point9);
                // Start vertex index of the run being gathered. Runs of parallel segments are
                // merged into one Line, so runStartVertices[i] holds the first vertex index of list[i].
                int item = 0;
                // A single pass both closes runs into list and adds the pass-point trackers for
                // vertex k. Example: for vertices A, B, C, D where AB and BC test parallel but CD
                // does not, k=1 extends the run to A..C, k=2 stores A..C with start 0 and starts
                // C..D, and k=3 stores C..D with start 2.
                for (int k = 0; k < VertexCount; k++)
                {
                    if (k < VertexCount - 1)
                    {
                        Point vector2 = line.Vector;
                        Point point12 = get_VertexPoint(k + 1);
                        Point vector4 = get_VertexPoint(k) - point12;
                        Point vector = vector4;
                        // At k=0 the first segment is compared with the run built from itself.
                        // Each parallel segment only moves the run's end.
                        if (vector.IsParallel(vector2))
                        {
                            Point point2 = get_VertexPoint(k + 1);
                            line.E = point2;
                        }
                        else
                        {
                            // The finished run is stored with the start vertex of its first
                            // segment. The new run then begins at segment k..k+1.
                            runStartVertices.Add(item);
                            list.Add(line);
                            item = k;
                            Point point1 = get_VertexPoint(k);
                            line.S = point1;
                            Point point2 = get_VertexPoint(k + 1);
                            line.E = point2;
                        }
                    }
                    else
                    {
                        // The last vertex has no following segment, so the open run is stored as
                        // the final entry.
                        runStartVertices.Add(item);
                        list.Add(line);
                    }

                    Point point3;
                    Tracker tracker7;
                    // Only interior vertices get a normal pass-point tracker, and the second and
                    // second-to-last vertices are left out. For 5 vertices only k=2 qualifies, and
                    // for 4 vertices none do.
                    if (k >= 1 && k <= VertexCount - 2 && (k != 1 || VertexCount <= 2) && (k != VertexCount - 2 || VertexCount <= 2))
                    {
                        point3 = get_VertexPoint(k);
                        Point point4 = get_VertexPoint(k);
                        tracker7 = CreateModifyPointTracker(drawingSurface, PrmName.get_PassPoints(k), point4, point3);
                        if (tracker7 != null)
                        {
                            tracker7.Type = TrackerType.Normal;
                            if (IsDuct())
                            {
                                tracker7.Mode = TrackerMode.Normal;
                            }
                            else
                            {
                                tracker7.Mode = TrackerMode.Cmd2;
                            }

                            trackers.Add(tracker7);
                        }
                    }
                    else if (Application.Debug && (k == 1 || k == VertexCount - 2))
                    {
                        point3 = get_VertexPoint(k);
                        Point point8 = get_VertexPoint(k);
                        tracker7 = CreateModifyPointTracker(drawingSurface, PrmName.get_PassPoints(k), point8, point3);
                        if (tracker7 != null)
                        {
                            tracker7.Type = TrackerType.Normal;
                            if (IsDuct())
                            {
                                tracker7.Mode = TrackerMode.ModifyPoint;
                            }
                            else
                            {
                                tracker7.Mode = TrackerMode.Cmd2;
                            }

                            tracker7.ClientColorNo = SystemColorNo.TrackerPipeCommon;
                            trackers.Add(tracker7);
                        }
                    }
                }

                // One radius handle is placed per interior vertex, on the bisector of the bend on
                // its inner side.
                for (int j = 1; j < VertexCount - 1; j++)
                {
                    Point point14 = get_VertexPoint(j);
                    // j + 1 - 2 is j - 1, so unitVector points from the bend back to the previous
                    // vertex and point10 points forward to the next one.
                    Point point13 = get_VertexPoint(j + 1 - 2) - point14;
                    Point unitVector = point13.UnitVector();
                    Point point17 = get_VertexPoint(j);
                    Point point16 = get_VertexPoint(j + 1) - point17;
                    Point point10 = point16.UnitVector();
                    Point point11 = unitVector * drawingSurface.TransformMatrix;
                    Point point15 = point10 * drawingSurface.TransformMatrix;
                    // The legs are compared after the view transform, so a bend that looks
                    // straight on screen gets no radius handle.
                    if (!point11.IsParallelXY(point15))
                    {
                        Point point6;
                        double handleRadius;
                        double singleRadius;
                        // The radius read depends on whether the surface draws the pipe in single
                        // depiction or not.
                        if (canSingleDepiction(drawingSurface))
                        {
                            singleRadius = vertexs[j].SingleRadius;
                        }
                        else
                        {
                            singleRadius = vertexs[j].Radius;
                        }

                        handleRadius = singleRadius;
                        // A zero or negative radius is replaced by 0.01, so the handle distance
                        // below is worked out from a positive radius.
                        if (singleRadius <= 0.0)
                        {
                            handleRadius = 0.01;
                        }

                        // The sum of the two leg unit vectors points along the bisector into the
                        // bend.
                        Point point7 = unitVector + point10;
                        point6 = point7.UnitVector();
                        Point point18 = point6 * drawingSurface.TransformMatrix;
                        // Skipped when the bisector is seen end-on, because the handle would land
                        // on the vertex on screen.
                        if (!point18.IsNearXY())
                        {
                            double halfAngleCos;
                            // r / cos(half) - r is the distance from the vertex to the arc's
                            // midpoint along the bisector. If the revised angle between the legs
                            // is 90, cos(45) is about 0.7071, and r = 100 gives about 41.4.
                            halfAngleCos = Math.Cos(Angle.ToRadian(180.0 - Angle.ReviseHalf180(Point.Angle(unitVector, point10))) * 0.5);
                            // A zero cosine would divide by zero, so the offset is set to
                            // Point.Empty instead.
                            if (halfAngleCos == 0.0)
                            {
                                point6 = Point.Empty;
                            }
                            else
                            {
                                point6.op_MultiplicationAssignment((handleRadius / halfAngleCos) - handleRadius);
                            }

                            Point point21 = point6.UnitVector();
                            Point point20 = get_VertexPoint(j) + point6;
                            int bendIndex = j;
                            // The command data is bend index, handle position, bisector direction,
                            // depiction flag and offset distance, joined by '|'.
                            Tracker tracker5 = CreateBasicTracker(
                                drawingSurface,
                                get_VertexPoint(j) + point6,
                                "Cmd.Common.ModifyRadius",
                                bendIndex + "|" + point20 + "|" + point21 + "|" + canSingleDepiction(drawingSurface) + "|" + (handleRadius / halfAngleCos - handleRadius));
                            if (tracker5 != null)
                            {
                                tracker5.ClientColorNo = SystemColorNo.TrackerPipeDiameter;
                                tracker5.Type = TrackerType.Default;
                                tracker5.CursorName = "ModifyPoint";
                                tracker5.Mode = TrackerMode.ModifyPoint;
                                trackers.Add(tracker5);
                            }
                        }
                    }
                }
            }

            AddHideAreaMoveTrackers(trackers, drawingSurface);
            int index;
            Tracker tracker3;
            // Pipes that are not ducts get a pipe-create tracker at each connected end. The
            // chained item numbers are 1-based, from 1 to ChainedItems.Count.
            if (!IsDuct())
            {
                index = 1;
                while (index < ChainedItems.Count + 1)
                {
                    short itemNo = (short)index;
                    ChainedItem item2 = get_ChainedItem(itemNo);
                    Point point19 = item2.Point;
                    if ((item2 != null) && (item2.ConnectEnd))
                    {
                        tracker3 = CreatePipeCreateTracker(drawingSurface, itemNo, item2.Point, point19);
                        if (tracker3 != null)
                        {
                            Point point20 = item2.Vector * drawingSurface.TransformMatrix;
                            Point zVector = Point.ZVector;
                            // An end whose direction, after the view transform, lies along Z
                            // points at the viewer, and its tracker is switched to Normal mode.
                            if (point20.IsParallel(zVector))
                            {
                                tracker3.Mode = TrackerMode.Normal;
                            }

                            trackers.Add(tracker3);
                        }
                    }

                    index++;
                }
            }

            // Each run gets either a move tracker, when a container node can be moved, or a
            // modify-point tracker.
            if (list.Count > 0)
            {
                long startRun = startRunIndex;
                long endRun = endRunIndex;
                for (int runIndex = 0; runIndex < list.Count; runIndex++)
                {
                    Tracker tracker4;
                    uint moveNodeId = 0;
                    Line line2 = list[runIndex];
                    Point middle = line2.Middle;
                    Point pointOffset = new Point(0.0, 0.0, 0.0);
                    // True for each non-last run whose next run starts at or after nearLine, and
                    // for the last run when it starts before nearLine. Those runs place their
                    // handle at the cursor's projection onto the run.
                    if (((runIndex + 1 < runStartVertices.Count) && (runStartVertices[runIndex + 1] >= nearLine)) || ((runIndex + 1 >= runStartVertices.Count) && (runIndex < runStartVertices.Count) && (runStartVertices[runIndex] < nearLine)))
                    {
                        Point point29 = list[runIndex].Vector * drawingSurface.TransformMatrix;
                        Point zVector = Point.ZVector;
                        // A run seen end-on keeps its middle point and zero offset.
                        if (!point29.IsParallel(zVector))
                        {
                            Line line;
                            double screenAngle = point29.AngleXY();
                            line = list[runIndex];
                            line.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                            // The cursor is projected onto the run in screen space. A projection
                            // outside the segment snaps to the nearer end.
                            Point point23 = line.ProjectXYOnSegment(point * drawingSurface.TransformMatrix);
                            middle = point23;
                            if (!line.IsOnLineXY(middle))
                            {
                                if ((line.S - middle).LengthXY() < (line.E - middle).LengthXY())
                                {
                                    middle = line.S;
                                }
                                else
                                {
                                    middle = line.E;
                                }
                            }

                            // point24 is the handle in scaled screen units for the distance tests,
                            // and middle is turned back into model coordinates for the tracker.
                            Point point24 = middle * drawingSurface.TransformScale;
                            middle.op_MultiplicationAssignment(drawingSurface.TransformReverseMatrix);
                            line.op_MultiplicationAssignment(drawingSurface.TransformScale);
                            // A handle within 1 unit of a connected start is offset by 10 along
                            // the run's screen angle. At a connected end the angle is turned
                            // another 180 degrees, so the offset points back along the run.
                            if (((line.S - point24).LengthXY() < 1.0) && get_ChainedItem(1).ConnectEnd)
                            {
                                pointOffset.X = 10.0;
                                pointOffset.RotateZ(-screenAngle);
                            }

                            if (((line.E - point24).LengthXY() < 1.0) && get_ChainedItem(2).ConnectEnd)
                            {
                                pointOffset.X = 10.0;
                                pointOffset.RotateZ(-screenAngle - 180.0);
                            }

                            // The offset is rounded because it is stored below as integer Width
                            // and Height.
                            pointOffset.Round(0);
                        }
                    }

                    // moveNodeId decides the tracker kind. A pipe with one run moves itself. The
                    // first run, when its start is free, moves the parallel route node of the
                    // parent container's main node. The last run, when its end is free, does the
                    // same through branch 0.
                    if (list.Count - 1 == 0)
                    {
                        moveNodeId = this.ID;
                    }
                    else if ((runIndex == 0) && (startRun >= 0L))
                    {
                        ContainerNode containerNode = GetContainerNode();
                        if (containerNode != null)
                        {
                            containerNode = containerNode.Parent;
                        }

                        ContainerNode mainNode = null;
                        if (containerNode != null)
                        {
                            mainNode = containerNode.GetMainNode();
                        }

                        // Junction or separate main nodes are not moved, so moveNodeId stays 0 and
                        // a modify-point tracker is made instead.
                        if ((mainNode != null) && !mainNode.Movement.IsJunction() && !mainNode.IsSeparate())
                        {
                            Line line3 = list[0];
                            mainNode = mainNode.GetParallelRouteNode(line3.Vector);
                            if (mainNode != null)
                            {
                                moveNodeId = mainNode.ID;
                            }
                        }
                    }
                    else if ((runIndex == list.Count - 1) && (endRun >= 0L))
                    {
                        ContainerNode containerNode2 = GetContainerNode();
                        if (containerNode2 != null)
                        {
                            containerNode2 = containerNode2.get_Branch(0);
                        }

                        if (containerNode2 != null)
                        {
                            containerNode2 = containerNode2.GetMainNode();
                        }

                        if ((containerNode2 != null) && !containerNode2.Movement.IsJunction() && !containerNode2.IsSeparate())
                        {
                            Line line4 = list[runIndex];
                            containerNode2 = containerNode2.GetParallelRouteNode(line4.Vector);
                            if (containerNode2 != null)
                            {
                                moveNodeId = containerNode2.ID;
                            }
                        }
                    }

                    if (moveNodeId != 0)
                    {
                        tracker4 = CreateMoveTracker(drawingSurface, middle);
                        if (tracker4 == null)
                        {
                            continue;
                        }

                        tracker4.Offset.Width = (int)pointOffset.X;
                        tracker4.Offset.Height = (int)pointOffset.Y;
                        // The suffix is "|||" plus the node id for an end-on run. Otherwise it is
                        // "|||" + range + "|" + direction, then "|" + node id.
                        string str2 = "|||";
                        Point point25 = list[runIndex].Vector * drawingSurface.TransformMatrix;
                        double runAngle = point25.AngleXY();
                        Point zVector2 = Point.ZVector;
                        if (!point25.IsParallel(zVector2))
                        {
                            Point pointDirection;
                            double angleRange = 180.0;
                            Line line5 = list[runIndex];
                            Point vector = line5.Vector;
                            // When the view transform changes the run's direction, the angle is
                            // forced to -90 and the range to 90.
                            if (!vector.IsNear(point25))
                            {
                                runAngle = -90.0;
                                angleRange = 90.0;
                            }

                            // The screen X axis is taken back into model space and turned about
                            // the screen Z axis by angle + 90, giving the screen perpendicular of
                            // the run. For a run at 0 degrees this is screen Y.
                            pointDirection = Point.XVector * drawingSurface.TransformReverseMatrix;
                            Point zVector3 = Point.ZVector;
                            pointDirection.RotateV(zVector3 * drawingSurface.TransformReverseMatrix, runAngle + 90.0);
                            string str3 = "|";
                            str2 = "||" + "|" + angleRange + str3 + pointDirection;
                        }

                        uint nodeId = moveNodeId;
                        string str4 = "|";
                        str2 = str2 + str4 + nodeId;
                        // Ducts get two move trackers: one at the handle point in Cmd2 mode, and
                        // one at the run's start in the main pipe colour. Both get the same
                        // command suffix.
                        if (IsDuct())
                        {
                            tracker4.Command = tracker4.Command + str2;
                            tracker4.Mode = TrackerMode.Cmd2;
                            trackers.Add(tracker4);
                            Line line = list[runIndex];
                            tracker4 = CreateMoveTracker(drawingSurface, line.S);
                            if (tracker4 == null)
                            {
                                continue;
                            }

                            tracker4.Type = TrackerType.Normal;
                            tracker4.ClientColorNo = SystemColorNo.TrackerPipeMain;
                        }

                        // For pipes that are not ducts, this single tracker at the handle point is
                        // added in ModifyPoint mode.
                        tracker4.Command = tracker4.Command + str2;
                        tracker4.Mode = TrackerMode.ModifyPoint;
                        trackers.Add(tracker4);
                        continue;
                    }

                    // The tracker data names the pass-center-point parameter of the run's first
                    // vertex, followed by the handle point and the same direction suffix as the
                    // move trackers.
                    string name = string.Format("TrackerInfo|{0}", PrmName.get_PassCenterPoints(runStartVertices[runIndex]));
                    string str = string.Format("|{0}", middle);
                    string str6 = "";
                    Point point26 = list[runIndex].Vector * drawingSurface.TransformMatrix;
                    double modifyAngle = point26.AngleXY();
                    Point zVector4 = Point.ZVector;
                    if (!point26.IsParallel(zVector4))
                    {
                        Point point27;
                        double modifyRange = 180.0;
                        Line line6 = list[runIndex];
                        Point point28 = line6.Vector;
                        // As for the move trackers, a direction changed by the view transform
                        // forces the angle to -90 and the range to 90.
                        if (!point28.IsNear(point26))
                        {
                            modifyAngle = -90.0;
                            modifyRange = 90.0;
                        }

                        point27 = Point.XVector * drawingSurface.TransformReverseMatrix;
                        Point zVector5 = Point.ZVector;
                        point27.RotateV(zVector5 * drawingSurface.TransformReverseMatrix, modifyAngle + 90.0);
                        double num18 = modifyRange;
                        string str5 = "|";
                        str6 = "||" + "|" + num18 + str5 + point27;
                    }

                    string command = "Cmd.Common.ModifyPoint";
                    tracker4 = CreateBasicTracker(drawingSurface, middle, command, name + str + str6);
                    if (tracker4 == null)
                    {
                        continue;
                    }

                    tracker4.Offset.Width = (int)pointOffset.X;
                    tracker4.Offset.Height = (int)pointOffset.Y;
                    tracker4.ClientColorNo = SystemColorNo.TrackerPointModify;
                    tracker4.CursorName = "ModifyPoint";
                    if (IsDuct())
                    {
                        // A duct run with a free start, when it is the first run, or a free end,
                        // when it is the last run, gets a second modify tracker. It is placed at
                        // the free end: S for run 0 and E for the last run.
                        if (((runIndex == 0) && (startRun >= 0L)) || ((runIndex == (list.Count - 1)) && (endRun >= 0L)))
                        {
                            tracker4.Mode = TrackerMode.Cmd2;
                            // The first tracker is finished and added here. tracker4 is then
                            // reused for the end tracker, which gets its own tooltip formatting
                            // below.
                            tracker4.ToolTipText = string.Format(tracker4.ToolTipText, Application.get_Names(PrmName.get_PassCenterPoints(runStartVertices[runIndex])));
                            trackers.Add(tracker4);
                            if (runIndex == 0)
                            {
                                Line line7 = list[0];
                                str = string.Format("|{0}", line7.S);
                                Line line8 = list[0];
                                command = "Cmd.Common.ModifyPoint";
                                tracker4 = CreateBasicTracker(drawingSurface, line8.S, command, name + str + str6);
                            }
                            else
                            {
                                Line line9 = list[runIndex];
                                str = string.Format("|{0}", line9.E);
                                Line line10 = list[runIndex];
                                command = "Cmd.Common.ModifyPoint";
                                tracker4 = CreateBasicTracker(drawingSurface, line10.E, command, name + str + str6);
                            }

                            if (tracker4 == null)
                            {
                                continue;
                            }

                            tracker4.CursorName = "ModifyPoint";
                            tracker4.Mode = TrackerMode.ModifyPoint;
                            tracker4.Type = TrackerType.Normal;
                            tracker4.ClientColorNo = SystemColorNo.TrackerPipeMain;
                        }
                        else
                        {
                            // A duct run with no free end keeps one tracker, in Cmd2 mode.
                            tracker4.Mode = TrackerMode.Cmd2;
                        }
                    }
                    else
                    {
                        tracker4.Mode = TrackerMode.ModifyPoint;
                    }

                    tracker4.ToolTipText = string.Format(tracker4.ToolTipText, Application.get_Names(PrmName.get_PassCenterPoints(runStartVertices[runIndex])));
                    trackers.Add(tracker4);
                }
            }

            // Ducts add their end creators last. With more than 3 vertices, the point passed for
            // end 1 is vertex 2 and for end 2 is vertex VertexCount - 3, and otherwise it is the
            // end's own point.
            if (IsDuct())
            {
                index = 1;
                while (index < ChainedItems.Count + 1)
                {
                    short ductItemNo = (short)index;
                    ChainedItem item3 = get_ChainedItem(ductItemNo);
                    Point point30 = item3.Point;
                    if (index == 1)
                    {
                        if (VertexCount > 3)
                        {
                            point30 = get_VertexPoint(2);
                        }
                    }
                    else if ((index == 2) && (VertexCount > 3))
                    {
                        point30 = get_VertexPoint(VertexCount - 3);
                    }

                    if ((item3 != null) && (item3.ConnectEnd))
                    {
                        tracker3 = CreatePipeCreateTracker(drawingSurface, ductItemNo, item3.Point, point30);
                        if (tracker3 != null)
                        {
                            trackers.Add(tracker3);
                        }
                    }

                    index++;
                }
            }

            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// The base entity is moved first, and then each vertex is shifted by the same vector.
        /// </summary>
        public override void Move(MoveArg arg)
        {
            base.Move(arg);
            if (vertexs != null)
            {
                using (List<FlexibleVertex>.Enumerator enumerator = vertexs.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        FlexibleVertex current = enumerator.Current;
                        current.Move(arg.MoveVector);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each vertex is moved so the base point sits at the origin, rotated, and moved back, so
        /// the rotation turns about the base point.
        /// </summary>
        public override void Rotate(RotateArg arg)
        {
            base.Rotate(arg);
            if (vertexs != null)
            {
                using (List<FlexibleVertex>.Enumerator enumerator = vertexs.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        FlexibleVertex current = enumerator.Current;
                        Point vector = -arg.BasePoint;
                        current.Move(vector);
                        current.Rotate(arg.RotateMatrix);
                        current.Move(arg.BasePoint);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Scaling uses the same move, transform, move-back pattern, so the base point stays fixed.
        /// </summary>
        public override void Scale(ScaleArg arg)
        {
            base.Scale(arg);
            if (vertexs != null)
            {
                using (List<FlexibleVertex>.Enumerator enumerator = vertexs.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        FlexibleVertex current = enumerator.Current;
                        Point vector = -arg.BasePoint;
                        current.Move(vector);
                        current.Scale(arg.Scale);
                        current.Move(arg.BasePoint);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirroring per axis uses the same pattern about the base point.
        /// </summary>
        public override void Reverse(ReverseArg arg)
        {
            base.Reverse(arg);
            if (vertexs != null)
            {
                using (List<FlexibleVertex>.Enumerator enumerator = vertexs.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        FlexibleVertex current = enumerator.Current;
                        Point vector = -arg.BasePoint;
                        current.Move(vector);
                        current.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                        current.Move(arg.BasePoint);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true at the first segment between consecutive vertices that crosses the clip
        /// box. With fewer than two vertices there is no segment, so the result is false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            for (int i = 1; i < VertexCount; i++)
            {
                Line line;
                Point point = get_VertexPoint(i);
                Point point2 = get_VertexPoint(i - 1);
                line = new Line(point2, point);
                if (viewport.ClipBox.Intersects(line))
                {
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// An empty drag vector changes nothing and makes no backup. Otherwise Backup runs first,
        /// and the parameter name selects a pass-point move or a run shift. Any other name returns
        /// after the backup.
        /// </summary>
        public virtual void ModifyPoint(ModifyPointArg arg)
        {
            Matrix transformMatrix;
            if (!arg.Vector.IsEmpty())
            {
                base.Backup();
                string parameterName = StringConvert.GetParameterName(arg.Name);
                if (parameterName == "PassPoint")
                {
                    List<int> moveIndexRange = new List<int>();
                    Point point;
                    int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                    bool skipCleanUp = false;
                    // A negative index in the parameter name stands for the same vertex, but it
                    // also turns off the cleanup at the end.
                    if (parameterParenthesisToInt < 0)
                    {
                        parameterParenthesisToInt = -parameterParenthesisToInt;
                        skipCleanUp = true;
                    }

                    int j = parameterParenthesisToInt;
                    int indexE = parameterParenthesisToInt;
                    // ExpandVertical may widen the range, and every index from j to indexE is then
                    // moved by the same vector.
                    ExpandVertical(ref j, ref indexE, arg.Viewport, arg.Vector);
                    int from = j;
                    while (from <= indexE)
                    {
                        moveIndexRange.Add(from++);
                    }

                    using (List<int>.Enumerator enumerator = moveIndexRange.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            from = enumerator.Current;
                            MoveVertexPoint(from, arg.Vector);
                        }
                    }

                    // The ends are trimmed only after all moves. Vertex 0 trims chained item 1,
                    // and the last vertex trims chained item 2, each to the item's point plus the
                    // drag.
                    using (List<int>.Enumerator enumerator2 = moveIndexRange.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            from = enumerator2.Current;
                            if (from == 0)
                            {
                                Point point3 = get_ChainedItem(1).Point + arg.Vector;
                                point = point3;
                                Trim(1, point);
                                continue;
                            }

                            if (from == (VertexCount - 1))
                            {
                                Point point5 = get_ChainedItem(2).Point + arg.Vector;
                                point = point5;
                                Trim(2, point);
                            }
                        }
                    }

                    // RemoveSamePoints drops coincident points, and then the end directions are
                    // recomputed.
                    if (!skipCleanUp)
                    {
                        RemoveSamePoints();
                        ReviceChainedItemVector();
                    }

                    return;
                }

                if (parameterName != "PassCenterPoint")
                {
                    return;
                }

                // The index names a segment start, so the segment runs from index to index + 1. A
                // zero-length segment gives no direction, and the method returns.
                int index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                int endIndex = index + 1;
                if (get_VertexPoint(index).IsNear(get_VertexPoint(endIndex)))
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Widens index..endIndex to cover the whole straight run before the run is shifted
                // sideways.
                if (StraightPointIndex(ref index, ref endIndex))
                {
                    ExpandVertical(ref index, ref endIndex, arg.Viewport, arg.Vector);
                    // After expansion the range must still name a valid segment start and end, or
                    // nothing is moved.
                    if ((index < 0) || (index >= (VertexCount - 1)) || (endIndex >= VertexCount) || (endIndex <= 0))
                    {
                        return;
                    }

                    // The drag is judged in the arg's viewport, falling back to the current
                    // viewport, and then to identity.
                    transformMatrix = Matrix.Identity;
                    Viewport viewport = arg.Viewport;
                    if (viewport != null)
                    {
                        transformMatrix = viewport.TransformMatrix;
                    }
                    else if (base.CurrentViewport != null)
                    {
                        transformMatrix = base.CurrentViewport.TransformMatrix;
                    }

                    Point point6 = get_VertexPoint(index + 1);
                    Point point7 = get_VertexPoint(index) - point6;
                    Point point8 = point7.UnitVector();
                    Point point9 = arg.Vector * transformMatrix;
                    Point point10 = point8 * transformMatrix;
                    // A drag parallel to the run on screen has no sideways part, so nothing moves.
                    if (point10.IsParallel(point9))
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    Point point = arg.Vector.UnitVector();
                    // vector2 is the direction in the drag plane perpendicular to the run, and
                    // sideOffset is the part of the drag along it.
                    Matrix matrix2 = Matrix.RotationV(Point.Cross(point8, point), 90.0);
                    Point vector2 = point8 * matrix2;
                    vector2 = vector2.UnitVector();
                    double sideOffset = arg.Vector.ComponentsOfVector(vector2);
                    ModifyPointArg arg2 = new ModifyPointArg();
                    Point unitVector = new Point();
                    Point point13 = new Point();
                    bool startBordered = false;
                    bool endBordered = false;
                    // On the start side, when an earlier run borders the range, unitVector becomes
                    // the direction of the segment leading into startRunStart. Otherwise it is the
                    // plain sideways direction.
                    if (index > 0)
                    {
                        int startRunStart = index;
                        int startRunEnd = index;
                        ExpandVertical(ref startRunStart, ref startRunEnd, arg.Viewport, arg.Vector);
                        if ((startRunStart > 0) && ((startRunStart != index) || (startRunStart == startRunEnd)))
                        {
                            int indexS = startRunStart - 1;
                            int prevRunEnd = startRunStart;
                            StraightPointIndex(ref indexS, ref prevRunEnd);
                            Point point16 = get_VertexPoint(startRunStart - 1);
                            Point point17 = get_VertexPoint(startRunStart) - point16;
                            unitVector = point17.UnitVector();
                            startBordered = true;
                        }
                        else
                        {
                            unitVector = vector2;
                        }
                    }
                    else
                    {
                        unitVector = vector2;
                    }

                    // The end side is handled the same way. point13 becomes the direction of the
                    // segment leaving endRunEnd, or the sideways direction when no run borders
                    // that side.
                    if (endIndex < (VertexCount - 1))
                    {
                        int endRunStart = endIndex;
                        int endRunEnd = endIndex;
                        ExpandVertical(ref endRunStart, ref endRunEnd, arg.Viewport, arg.Vector);
                        if ((endRunEnd < (VertexCount - 1)) && ((endRunEnd != endIndex) || (endRunStart == endRunEnd)))
                        {
                            int nextRunStart = endRunEnd;
                            int nextRunEnd = endRunEnd + 1;
                            StraightPointIndex(ref nextRunStart, ref nextRunEnd);
                            Point point20 = get_VertexPoint(endRunEnd);
                            Point point21 = get_VertexPoint(endRunEnd + 1) - point20;
                            point13 = point21.UnitVector();
                            endBordered = true;
                        }
                        else
                        {
                            point13 = vector2;
                        }
                    }
                    else
                    {
                        point13 = vector2;
                    }

                    if (!startBordered && !endBordered)
                    {
                        Point point22 = get_VertexPoint(endIndex);
                        Point point23 = get_VertexPoint(index) - point22;
                        // Dividing by 1.0 leaves these vectors unchanged.
                        Point point24 = (point13 * sideOffset) / 1.0;
                        Point point25 = (unitVector * sideOffset) / 1.0;
                        Point point26 = get_VertexPoint(index) + point25 - get_VertexPoint(endIndex) - point24;
                        // When the two ends slide in different directions, the offset is limited
                        // so the run's ends do not cross. sideOffset is set to half the projection of
                        // the run's length onto the difference of the two slide directions.
                        if (point26.ComponentsOfVector(point23) < 0.0)
                        {
                            if (sideOffset < 0.0)
                            {
                                point = point13 / 1.0;
                                Point point28 = (unitVector / 1.0) - point;
                                Point point29 = get_VertexPoint(index);
                                Point point30 = get_VertexPoint(endIndex) - point29;
                                sideOffset = -point30.ComponentsOfVector(point28) * 0.5;
                            }
                            else
                            {
                                Point point32 = point13 / 1.0;
                                Point point33 = (unitVector / 1.0) - point32;
                                Point point34 = get_VertexPoint(index);
                                Point point35 = get_VertexPoint(endIndex) - point34;
                                sideOffset = point35.ComponentsOfVector(point33) * 0.5;
                            }
                        }
                    }

                    // The run moves along the start-side slide direction when a neighbouring run
                    // borders its start side, and straight sideways otherwise. Along the slide
                    // direction it goes as far as it takes to move sideOffset sideways, so a drag the
                    // other way than that direction moves it back along it.
                    double slide = unitVector.ComponentsOfVector(vector2);
                    // slide is the sideways part of the start-side slide direction. When it is
                    // near zero the division is skipped. Example: at 45 degrees slide is about
                    // 0.7071, so sideOffset 10 moves about 14.14 along unitVector.
                    if (startBordered && !Calc.IsNearZero(slide))
                    {
                        Point point42 = (unitVector * (sideOffset / slide)) / 1.0;
                        arg2.Vector = point42;
                    }
                    else
                    {
                        Point point43 = vector2 * sideOffset;
                        arg2.Vector = point43;
                    }

                    // Vertices index through endIndex all move by the same vector, and then
                    // coincident points and end directions are cleaned up.
                    MoveVertexPoint(index, endIndex, arg2.Vector);
                    RemoveSamePoints();
                    ReviceChainedItemVector();
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Every instance reports rank 1.
        /// </summary>
        public override int SearchPointRank
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Backup runs first, and then the refrigerant pipe size conversion is applied to the
        /// chained items and to Size, each only when present.
        /// </summary>
        public void EntityConvert2()
        {
            base.Backup();
            if (ChainedItems != null)
            {
                ChainedItems.RefrigerantPipeSizeConvert();
            }

            if (Size != null)
            {
                Size.RefrigerantPipeSizeConvert();
            }

            GC.KeepAlive(this);
        }

        private partial class Area
        {
            public Point S;
            public Point E;
            public bool Hidden;
            public bool HideEdgeS;
            public bool HideEdgeE;

            public Area(Point s, Point e, [MarshalAs(UnmanagedType.U1)] bool hidden, [MarshalAs(UnmanagedType.U1)] bool hideEdgeS, [MarshalAs(UnmanagedType.U1)] bool hideEdgeE)
            {
                this.S = s;
                this.E = e;
                this.Hidden = hidden;
                this.HideEdgeS = hideEdgeS;
                this.HideEdgeE = hideEdgeE;
            }
        }
    }
}
