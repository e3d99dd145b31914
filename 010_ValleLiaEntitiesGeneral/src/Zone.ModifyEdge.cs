/*
 * Moves one corner of a zone's outline and rebuilds the edges next to it, and reads the outline
 * points, taking them from the opening polyface when openings exist. ModifyEdgeEntity is the entry
 * point: it rejects a corner whose two edges are parallel, takes a backup and the opening status,
 * and may duplicate a neighbour vertex. It then lets CorrectionEdgePoint adjust the target and
 * picks one of the four ModifyEdgeProc variants from keepAngleFlag and editType. All steps read
 * the same Vertex list and write through primitive, and vertex insertions shift the caller's index
 * through ref parameters. Afterwards the openings are restored, outside ones removed, and the
 * range updated.
 */
using System;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;

namespace ValleLia.Entities.General
{
    public partial class Zone : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IDeleteRange, IBaseFloorName, IRouteInfomation, IZone, IOpeningEdit
    {
        #region ContributeEvents
        /// <summary>
        /// Returns the edge points of the primitive; GC.KeepAlive(this) keeps the zone reachable
        /// until the primitive call has returned.
        /// </summary>
        public PointArray GetPoints()
        {
            PointArray retval = primitive.GetEdgePoints();
            GC.KeepAlive(this);
            return retval;
        }
 

        /// <summary>
        /// Passes divideCount to both sources: when openings exist and GetOpeningPolyface yields at
        /// least one face, the first face's points are returned, otherwise the primitive's points.
        /// </summary>
        public PointArray GetZoneLinePoint(int divideCount)
        {
            if (ExistsOpening)
            {
                var retval = GetOpeningPolyface(divideCount);

                // An empty polyface list falls through to the primitive, so a zone whose openings
                // give no face still returns its plain outline.
                if (retval.Count > 0)
                {
                    PointArray pArray = retval[0].GetPoints();
                    GC.KeepAlive(this);
                    return pArray;
                }
            }

            var res = primitive.GetPoints(null, divideCount);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Same as the overload above, but null is passed to GetOpeningPolyface and only null to
        /// primitive.GetPoints.
        /// </summary>
        public PointArray GetZoneLinePoint()
        {
            if (ExistsOpening)
            {
                var retval = GetOpeningPolyface(null);

                if (retval.Count > 0)
                {
                    PointArray pArray = retval[0].GetPoints();
                    GC.KeepAlive(this);
                    return pArray;
                }
            }

            var res = primitive.GetPoints(null);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Moves the vertex at index by vector and rebuilds its neighbouring edges. Returns false,
        /// with nothing backed up or changed, when the two edges meeting at index are parallel, and
        /// true otherwise. index is ref because vertices inserted before it shift its position, so
        /// callers must use the updated value.
        /// </summary>
        public bool ModifyEdgeEntity(ref int index, Math.Point vector, bool keepAngleFlag, int editType)
        {
            // Indices of the two vertices on each side of index, each passed through CorrectIndex;
            // every later step reads Vertex through these four.
            int indexPrev = CorrectIndex(index - 1);
            int indexPrev2 = CorrectIndex(indexPrev - 1);
            int indexNext = CorrectIndex(index + 1);
            int indexNext2 = CorrectIndex(indexNext + 1);

            // Unit directions from the vertex toward its previous and next neighbours; if
            // IsParallel reports them parallel, the method leaves before Backup.
            Point2D vectorEdge1 = (Vertex[indexPrev] - Vertex[index]).UnitVector();
            Point2D vectorEdge2 = (Vertex[indexNext] - Vertex[index]).UnitVector();

            if (vectorEdge1.IsParallel(vectorEdge2))
            {
                GC.KeepAlive(this);
                return false;
            }

            // Backup and the opening status are taken before any vertex is inserted, so
            // RestoreOpeningsStatus at the end reapplies the state from before the edit.
            Backup();

            OpeningStatus openingStatus = BackupOpeningsStatus();

            // Directions of the outer edges, prev2 to prev and next2 to next. When an outer edge
            // is parallel to the adjacent edge at index, the shared vertex is duplicated below so
            // that the moved edge gets its own end point.
            Point2D vectorPrevEdge = (Vertex[indexPrev] - Vertex[indexPrev2]).UnitVector();
            Point2D vectorNextEdge = (Vertex[indexNext] - Vertex[indexNext2]).UnitVector();

            if (vectorEdge1.IsParallel(vectorPrevEdge))
            {
                primitive.InsertVertex(indexPrev, Vertex[indexPrev].op_Implicit(), 0);
                int tempIndex = index;

                // The duplicate goes in at indexPrev, so every vertex from that position on moves
                // up by one. Example: index 3, indexPrev 2; tempIndex 3 is greater than 2, so
                // index becomes CorrectIndex(4).
                if (tempIndex > indexPrev)
                {
                    index = tempIndex + 1;
                    index = CorrectIndex(tempIndex + 1);
                }

                // All four neighbour indices are recomputed, because the earlier ones refer to the
                // list as it was before the insertion.
                indexPrev = CorrectIndex(index - 1);
                indexPrev2 = CorrectIndex(indexPrev - 1);
                indexNext = CorrectIndex(index + 1);
                indexNext2 = CorrectIndex(indexNext + 1);
            }

            // Same duplication on the next side; the test still uses vectorEdge2 and
            // vectorNextEdge as computed before any insertion.
            if (vectorEdge2.IsParallel(vectorNextEdge))
            {
                primitive.InsertVertex(indexNext, Vertex[indexNext].op_Implicit(), 0);
                int tempIndex = index;

                // index only shifts when indexNext lies below it in the list; otherwise the
                // insertion is after index and index stays.
                if (tempIndex > indexNext)
                {
                    index = tempIndex + 1;
                    index = CorrectIndex(tempIndex + 1);
                }

                indexPrev = CorrectIndex(index - 1);
                indexPrev2 = CorrectIndex(indexPrev - 1);
                indexNext = CorrectIndex(index + 1);
                indexNext2 = CorrectIndex(indexNext + 1);
            }

            Point2D pointPrev1 = Vertex[indexPrev2];
            Point2D pointPrev2 = Vertex[indexPrev];

            // When prev coincides with prev2, or the prev side was found parallel above, the outer
            // direction is replaced by Vertical() of the vector from index to prev, so the line
            // crossing below has a direction that is not parallel.
            if (pointPrev2.IsNear(pointPrev1) || vectorEdge1.IsParallel(vectorPrevEdge))
            {
                Point2D indexPoint = Vertex[index];
                vectorPrevEdge = (Vertex[indexPrev] - indexPoint).Vertical();

            }

            Point2D pointNext1 = Vertex[indexNext2];
            Point2D pointNext2 = Vertex[indexNext];

            if (pointNext2.IsNear(pointNext1) || vectorEdge2.IsParallel(vectorNextEdge))
            {
                Point2D indexPoint = Vertex[index];
                vectorNextEdge = (Vertex[indexNext] - indexPoint).Vertical();
            }

            // Only X and Y of vector are used. Example: vector (2, -1) on vertex (10, 5) gives
            // movePoint (12, 4).
            Point2D vector2D = new Point2D(vector.X, vector.Y);

            Point2D movePoint = Vertex[index] + vector2D;

            // Line one runs through index and index plus vectorEdge1, that is along the index–prev
            // edge; line two runs through prev along vectorPrevEdge. Both pass through
            // Vertex[indexPrev].
            Math.Point connectPrevEdge1 = (Vertex[index] + vectorEdge1).op_Implicit();
            Math.Point connectPrevEdge2 = Vertex[index].op_Implicit();
            Math.Point connectPrevEdge3 = (Vertex[indexPrev] + vectorPrevEdge).op_Implicit();
            Math.Point connectPrevEdge4 = Vertex[indexPrev].op_Implicit();

            Math.Point crossPrevEdge1 = default(Math.Point);
            bool existsCrossPrevEdge = Math.Line.GetCrossPointXY(connectPrevEdge4, connectPrevEdge3, connectPrevEdge2, connectPrevEdge1, ref crossPrevEdge1);

            // Same pair of lines on the next side; both pass through Vertex[indexNext].
            Math.Point connectNextEdge1 = (Vertex[index] + vectorEdge2).op_Implicit();
            Math.Point connectNextEdge2 = Vertex[index].op_Implicit();
            Math.Point connectNextEdge3 = (Vertex[indexNext] + vectorNextEdge).op_Implicit();
            Math.Point connectNextEdge4 = Vertex[indexNext].op_Implicit();

            Math.Point crossNextEdge1 = default(Math.Point);
            bool existsCrossNextEdge = Math.Line.GetCrossPointXY(connectNextEdge4, connectNextEdge3, connectNextEdge2, connectNextEdge1, ref crossNextEdge1);

            // The edit procedures run only when both sides have a crossing and CorrectionEdgePoint
            // returns true. If only one side crosses, just that neighbour is set to its crossing
            // and the vertex at index is not moved; if neither does, no point is set here.
            if (existsCrossPrevEdge)
            {
                if (existsCrossNextEdge)
                {
                    if (CorrectionEdgePoint(index, ref movePoint))
                    {
                        // With keepAngleFlag, editType 0, 1 or 2 picks ModifyEdgeProc1 to 3, and
                        // any other editType moves nothing; without the flag ModifyEdgeProc4 runs
                        // whatever editType is.
                        if (keepAngleFlag)
                        {
                            if (editType == 0)
                            {
                                ModifyEdgeProc1(ref index, ref movePoint);

                            }
                            else if (editType == 1)
                            {
                                ModifyEdgeProc2(ref index, ref movePoint);
                            }
                            else if (editType == 2)
                            {
                                ModifyEdgeProc3(ref index, ref movePoint);
                            }
                        }
                        else
                        {
                            ModifyEdgeProc4(ref index, ref movePoint);
                        }
                    }
                }
                else
                {
                    primitive.SetPoint(indexPrev, crossPrevEdge1);
                }
            }
            else if (existsCrossNextEdge)
            {
                primitive.SetPoint(indexNext, crossNextEdge1);
            }

            // ChangeNextEdgeLine receives index after any shift made by the procedures above.
            ChangeNextEdgeLine(ref index);

            // Openings are restored from the status taken before the edit, then
            // RemoveOutsideOpenings drops those it finds outside the new outline.
            RestoreOpeningsStatus(openingStatus);
            RemoveOutsideOpenings();

            UpdateSimpleRange();

            return true;

        }

        /// <summary>
        /// Moves the vertex to movePoint while keeping the directions of both adjacent edges by
        /// inserting a step. The line through movePoint parallel to the next edge is crossed with
        /// the prev edge, and the line parallel to the prev edge with the next edge. If both
        /// crossings lie on their edges, two vertices are inserted; otherwise the neighbours are
        /// slid onto the outer edges, and as a last resort the vertex collapses onto the outer-edge
        /// crossing.
        /// </summary>
        public void ModifyEdgeProc1(ref int index, ref Point2D movePoint)
        {
            int indexPrev = CorrectIndex(index - 1);
            int indexPrev2 = CorrectIndex(indexPrev - 1);
            int indexNext = CorrectIndex(index + 1);
            int indexNext2 = CorrectIndex(indexNext + 1);

            bool existsPrevCrossPoint = false;
            Math.Point prevCrossPoint = default(Math.Point);

            // Direction from index to next, placed at movePoint; its crossing with the prev–index
            // line is kept only if IsOnLineXY puts it on that edge.
            Point2D vectorBeforeEdge = (Vertex[indexNext] - Vertex[index]).UnitVector();
            Math.Point edge = (movePoint + vectorBeforeEdge).op_Implicit();
            Math.Point move = movePoint.op_Implicit();
            Math.Point connect = Vertex[index].op_Implicit();

            if (Math.Line.GetCrossPointXY(Vertex[indexPrev].op_Implicit(), connect, move, edge, ref prevCrossPoint))
            {
                Math.Point indexPoint = Vertex[index].op_Implicit();
                if (Math.Line.IsOnLineXY(Vertex[indexPrev].op_Implicit(), indexPoint, prevCrossPoint))
                {
                    existsPrevCrossPoint = true;
                }
            }

            bool existsNextCrossPoint = false;
            Math.Point nextCrossPoint = default(Math.Point);

            // Direction from prev to index, placed at movePoint and crossed with the index–next
            // edge.
            Point2D vectorAfterEdge = (Vertex[index] - Vertex[indexPrev]).UnitVector();
            Math.Point edge2 = (movePoint + vectorAfterEdge).op_Implicit();
            Math.Point move2 = movePoint.op_Implicit();
            Math.Point connect2 = Vertex[indexNext].op_Implicit();

            if (Math.Line.GetCrossPointXY(Vertex[index].op_Implicit(), connect2, move2, edge2, ref nextCrossPoint))
            {
                Math.Point nextPoint = Vertex[indexNext].op_Implicit();
                if (Math.Line.IsOnLineXY(Vertex[index].op_Implicit(), nextPoint, nextCrossPoint))
                {
                    existsNextCrossPoint = true;
                }
            }

            if (existsPrevCrossPoint && existsNextCrossPoint)
            {
                // movePoint replaces the vertex first; nextCrossPoint is inserted after it before
                // prevCrossPoint is inserted before it, so index still points at the moved vertex
                // for the second insertion. Example: index 2 ends with prevCrossPoint at 2, the
                // moved vertex at 3 and nextCrossPoint at 4, and index becomes 3.
                primitive.SetPoint(index, movePoint);
                InsertPoint(index + 1, nextCrossPoint, 0);
                InsertPoint(index, prevCrossPoint, 0);
                index = index + 1;
            }
            else
            {
                // Projections of movePoint onto the outer edges prev2–prev and next–next2; only if
                // both lie on their edges does the vertex move to movePoint and prev and next move
                // to those projections.
                Math.Point move3 = movePoint.op_Implicit();
                Math.Point point = Math.Line.ProjectXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), move3);

                bool onPrevEdge = Math.Line.IsOnLineXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), point);
                Math.Point move4 = movePoint.op_Implicit();
                Math.Point point2 = Math.Line.ProjectXY(Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), move4);

                bool onNextEdge = Math.Line.IsOnLineXY(Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), point2);

                if (onPrevEdge && onNextEdge)
                {
                    primitive.SetPoint(index, movePoint);
                    primitive.SetPoint(indexPrev, point);
                    primitive.SetPoint(indexNext, point2);
                }
                else
                {
                    Math.Point move5 = movePoint.op_Implicit();
                    // As a last resort, for an inward target, the vertex collapses onto the point
                    // where the outer edges meet. This happens only if that point lies in the
                    // direction of the move, where the valvavan product is greater than 0.
                    bool isInside = IsInSidePoint(move5);

                    if (isInside)
                    {
                        Math.Point crossPoint = default(Math.Point);

                        if (Math.Line.GetCrossPointXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), ref crossPoint))
                        {
                            Math.Point vector = (movePoint - Vertex[index]).op_Implicit();

                            // A non-positive valvavan product means the crossing lies behind the move,
                            // and the vertex is left unchanged.
                            if (Math.Point.Valvavan(crossPoint - Vertex[index].op_Implicit(), vector) > 0)
                            {
                                primitive.SetPoint(index, crossPoint);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Variant that builds the step from the prev side only: the prev crossing comes from a
        /// line through movePoint parallel to the next edge, as in ModifyEdgeProc1, while the next
        /// side uses the projection of movePoint onto the index–next edge. Without a prev crossing
        /// there is no sliding of neighbours; only the inward collapse remains.
        /// </summary>
        public void ModifyEdgeProc2(ref int index, ref Point2D movePoint)
        {
            int indexPrev = CorrectIndex(index - 1);
            int indexNext = CorrectIndex(index + 1);
            int indexPrev2 = CorrectIndex(indexPrev - 1);
            int indexNext2 = CorrectIndex(indexNext + 1);

            bool exitsPrevCross = false;
            Math.Point prevCross = default(Math.Point);
            Point2D vectorBeforeEdge = (Vertex[indexNext] - Vertex[index]).UnitVector();
            Math.Point edge = (movePoint + vectorBeforeEdge).op_Implicit();
            Math.Point move = movePoint.op_Implicit();
            Math.Point connect = Vertex[index].op_Implicit();
            Math.Point temp = default(Math.Point);

            if (Math.Line.GetCrossPointXY(Vertex[indexPrev].op_Implicit(), connect, move, edge, ref temp))
            {
                Math.Point indexPoint = Vertex[index].op_Implicit();
                if (Math.Line.IsOnLineXY(Vertex[indexPrev].op_Implicit(), indexPoint, temp))
                {
                    prevCross = temp;
                    exitsPrevCross = true;
                }
            }
            Math.Point move2 = movePoint.op_Implicit();
            // The projection is computed before the branch and used only when the step is
            // inserted; it is not checked with IsOnLineXY.
            Math.Point point = Math.Line.ProjectXY(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), move2);

            if (exitsPrevCross)
            {
                // Same insertion order as in ModifyEdgeProc1, so index ends one higher and names
                // the moved vertex.
                primitive.SetPoint(index, movePoint);
                InsertPoint(index + 1, point, 0);
                InsertPoint(index, prevCross, 0);
                index = index + 1;
            }
            else
            {
                Math.Point move3 = movePoint.op_Implicit();
                bool isInside = IsInSidePoint(move3);

                // Same inward collapse as in ModifyEdgeProc1, under the same Valvavan test.
                if (isInside)
                {
                    temp = default(Math.Point);

                    if (Math.Line.GetCrossPointXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), ref temp))
                    {
                        Math.Point vector = (movePoint - Vertex[index]).op_Implicit();

                        if (Math.Point.Valvavan(temp - Vertex[index].op_Implicit(), vector) > 0)
                        {
                            primitive.SetPoint(index, temp);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirror of ModifyEdgeProc2: the crossing is found on the next side, from a line through
        /// movePoint parallel to the prev edge, and the prev side uses the projection of movePoint
        /// onto the prev–index edge without an on-edge check.
        /// </summary>
        public void ModifyEdgeProc3(ref int index, ref Point2D movePoint)
        {
            int indexPrev = CorrectIndex(index - 1);
            int indexNext = CorrectIndex(index + 1);

            int indexPrev2 = CorrectIndex(indexPrev - 1);
            int indexNext2 = CorrectIndex(indexNext + 1);

            Math.Point move1 = movePoint.op_Implicit();

            Math.Point connect = Math.Line.ProjectXY(Vertex[indexPrev].op_Implicit(), Vertex[index].op_Implicit(), move1);

            Math.Point crossPoint = default(Math.Point);

            Point2D vectorEdge = (Vertex[indexPrev] - Vertex[index]).UnitVector();

            Math.Point pointA = (movePoint + vectorEdge).op_Implicit();
            Math.Point move2 = movePoint.op_Implicit();

            // Only a crossing on the index–next edge leads to the step; that path returns early
            // and skips the fallback below.
            if (Math.Line.GetCrossPointXY(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), move2, pointA, ref crossPoint))
            {
                if (Math.Line.IsOnLineXY(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), crossPoint))
                {
                    primitive.SetPoint(index, movePoint);

                    InsertPoint(index + 1, crossPoint, 0);
                    InsertPoint(index, connect, 0);
                    index = index + 1;

                    GC.KeepAlive(this);
                    return;
                }
            }
            Math.Point move3 = movePoint.op_Implicit();

            // Same last-resort collapse onto the outer-edge crossing as in the other procedures.
            bool isInside = IsInSidePoint(move3);

            if (isInside)
            {
                Math.Point nextCorrect = default(Math.Point);

                if (Math.Line.GetCrossPointXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), ref nextCorrect))
                {
                    Math.Point vector = (movePoint - Vertex[index]).op_Implicit();

                    if (Math.Point.Valvavan(nextCorrect - Vertex[index].op_Implicit(), vector) > 0)
                    {
                        primitive.SetPoint(index, nextCorrect);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Variant used when angles need not be kept: projections of movePoint onto the two
        /// adjacent edges take the place of the step crossings. If both lie on their edges, a step
        /// is inserted as in the other procedures; otherwise prev and next move onto projections on
        /// the outer edges, and the inward collapse is the last resort.
        /// </summary>
        public void ModifyEdgeProc4(ref int index, ref Point2D movePoint)
        {
            int indexPrev = CorrectIndex(index - 1);
            int indexNext = CorrectIndex(index + 1);

            int indexPrev2 = CorrectIndex(indexPrev - 1);
            int indexNext2 = CorrectIndex(indexNext + 1);

            Math.Point move1 = movePoint.op_Implicit();

            Math.Point prevMove = Math.Line.ProjectXY(Vertex[indexPrev].op_Implicit(), Vertex[index].op_Implicit(), move1);
            bool existsPrevMovePoint = Math.Line.IsOnLineXY(Vertex[indexPrev].op_Implicit(), Vertex[index].op_Implicit(), prevMove);

            Math.Point move2 = movePoint.op_Implicit();

            Math.Point nextMove = Math.Line.ProjectXY(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), move2);
            bool existsNextMovePoint = Math.Line.IsOnLineXY(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), nextMove);

            if (existsPrevMovePoint && existsNextMovePoint)
            {
                primitive.SetPoint(index, movePoint);
                // Same insertion order as in ModifyEdgeProc1: next projection after the vertex,
                // prev projection before it, then index is raised by one.
                InsertPoint(index + 1, nextMove, 0);
                InsertPoint(index, prevMove, 0);
                index = index + 1;
            }
            else
            {
                Math.Point move3 = movePoint.op_Implicit();
                Math.Point currentPrev = Math.Line.ProjectXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), move3);

                Math.Point move4 = movePoint.op_Implicit();

                Math.Point currentNext = Math.Line.ProjectXY(Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), move4);

                Math.Point move5 = movePoint.op_Implicit();

                // If movePoint is counterclockwise of both prev→index and index→next, the outer
                // projections are applied without checking that they lie on the outer edges.
                bool counterClockPrev = IsCounterclockwise(Vertex[indexPrev].op_Implicit(), Vertex[index].op_Implicit(), move5);

                Math.Point move6 = movePoint.op_Implicit();

                bool counterClockNext = IsCounterclockwise(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), move6);

                if (counterClockPrev && counterClockNext)
                {
                    primitive.SetPoint(index, movePoint);
                    primitive.SetPoint(indexPrev, currentPrev);
                    primitive.SetPoint(indexNext, currentNext);
                }
                else
                {
                    // Otherwise the same assignment needs both outer projections to lie on their
                    // edges.
                    bool existsPrevMove = Math.Line.IsOnLineXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), currentPrev);

                    bool existsNextMove = Math.Line.IsOnLineXY(Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), currentNext);

                    if (existsPrevMove && existsNextMove)
                    {
                        primitive.SetPoint(index, movePoint);
                        primitive.SetPoint(indexPrev, currentPrev);
                        primitive.SetPoint(indexNext, currentNext);
                    }
                    else
                    {
                        Math.Point move7 = movePoint.op_Implicit();

                        bool isInside = IsInSidePoint(move7);

                        if (isInside)
                        {
                            Math.Point crossPoint = default(Math.Point);

                            if (Math.Line.GetCrossPointXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), ref crossPoint))
                            {
                                Math.Point vector = (movePoint - Vertex[index]).op_Implicit();

                                if (Math.Point.Valvavan(crossPoint - Vertex[index].op_Implicit(), vector) > 0)
                                {
                                    primitive.SetPoint(index, crossPoint);
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
 

        /// <summary>
        /// Adjusts movePoint before the edit procedures and returns true on every path. It only
        /// acts when the outer edges prev2–prev and next–next2 cross at a point that IsInSidePoint
        /// does not report inside. A movePoint inside the bounding box of the five vertices and
        /// that crossing, or counterclockwise of both adjacent edges, is kept. Otherwise movePoint
        /// is replaced by a projection onto one of the four nearby edges.
        /// </summary>
        public bool CorrectionEdgePoint(int index, ref Point2D movePoint)
        {
            int indexPrev = CorrectIndex(index - 1);
            int indexPrev2 = CorrectIndex(indexPrev - 1);
            int indexNext = CorrectIndex(index + 1);
            int indexNext2 = CorrectIndex(indexNext + 1);

            Math.Point crossPoint = default(Math.Point);

            // When the outer edges do not cross, or cross at an inside point, movePoint is
            // returned unchanged.
            if (Math.Line.GetCrossPointXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), ref crossPoint))
            {
                if (!IsInSidePoint(crossPoint))
                {
                    PointArray intersectionList = new PointArray();

                    intersectionList.Add(Vertex[indexPrev2].op_Implicit());
                    intersectionList.Add(Vertex[indexPrev].op_Implicit());
                    intersectionList.Add(Vertex[index].op_Implicit());
                    intersectionList.Add(Vertex[indexNext].op_Implicit());
                    intersectionList.Add(Vertex[indexNext2].op_Implicit());
                    intersectionList.Add(crossPoint);
                    Box boundingBox = intersectionList.GetBoundingBox();

                    Math.Point move1 = movePoint.op_Implicit();

                    // Example: if the six points span x 0 to 10 and y 0 to 12, a movePoint of (4,
                    // 11) is kept as is, while (4, 15) goes on to the tests below.
                    if (boundingBox.Contains(move1))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }

                    Math.Point move2 = movePoint.op_Implicit();
                    bool counterClock1 = IsCounterclockwise(Vertex[indexPrev].op_Implicit(), Vertex[index].op_Implicit(), move2);

                    Math.Point move3 = movePoint.op_Implicit();

                    bool counterClock2 = IsCounterclockwise(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), move3);

                    if (counterClock1 && counterClock2)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }

                    // Each projection of movePoint onto an edge is collected only if IsOnLineXY
                    // puts it on that edge, and the loop below reads them in the order they are
                    // added.
                    PointArray pointArray = new PointArray();
                    Math.Point move4 = movePoint.op_Implicit();
                    Math.Point vector1 = Math.Line.ProjectXY(Vertex[indexPrev].op_Implicit(), Vertex[index].op_Implicit(), move4);

                    if (Math.Line.IsOnLineXY(Vertex[indexPrev].op_Implicit(), Vertex[index].op_Implicit(), vector1))
                    {
                        pointArray.Add(vector1);
                    }

                    Math.Point move5 = movePoint.op_Implicit();
                    Math.Point vector2 = Math.Line.ProjectXY(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), move5);

                    if (Math.Line.IsOnLineXY(Vertex[index].op_Implicit(), Vertex[indexNext].op_Implicit(), vector2))
                    {
                        pointArray.Add(vector2);
                    }

                    Math.Point move6 = movePoint.op_Implicit();
                    Math.Point vector3 = Math.Line.ProjectXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), move6);

                    if (Math.Line.IsOnLineXY(Vertex[indexPrev2].op_Implicit(), Vertex[indexPrev].op_Implicit(), vector3))
                    {
                        pointArray.Add(vector3);
                    }

                    Math.Point move7 = movePoint.op_Implicit();
                    Math.Point vector4 = Math.Line.ProjectXY(Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), move7);

                    if (Math.Line.IsOnLineXY(Vertex[indexNext].op_Implicit(), Vertex[indexNext2].op_Implicit(), vector4))
                    {
                        pointArray.Add(vector4);
                    }

                    Point2D point2D = movePoint;

                    // When several projections qualify, movePoint ends up as the last one added,
                    // in the order prev edge, next edge, prevPrev edge, nextNext edge. If none
                    // qualifies, movePoint is left as it was.
                    for (int i = 0; pointArray.Count > i; i++)
                    {
                        Math.Point subPoint = pointArray[i];
                        Math.Point move8 = movePoint.op_Implicit();
                        Math.Point vectorLength = subPoint - move8;
                        vectorLength.Length();

                        Math.Point pointY = pointArray[i];

                        Math.Point pointX = pointArray[i];
                        // The Point2D is built from X and Y of the same array element, so only the
                        // plane coordinates carry over to movePoint.
                        Point2D vector = new Point2D(pointX.X, pointY.Y);

                        point2D = vector;
                    }

                    movePoint = point2D;
                }
            }

            GC.KeepAlive(this);

            return true;
        }
        #endregion
    }
}
