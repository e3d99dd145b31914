using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    //===================================================
    // Electric wire(ElectricWire)
    //===================================================
    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        #region Member function (Calculation, read / write)
        //======================================================
        // Find the connection wire information of the specified size of the end of this entity.
        //======================================================
        public void GetWiresOfSameLinkPoint(
            bool start,
            ref List<ElectricWire> wires_S,
            ref List<ElectricWire> wires_E,
            bool isCheckSameVector)
        {
            // Gets the link item of the specified start / end.
            var item = GetLinkageItem(GetLinkageName(start));
            // With no link on that end, or no linked entity, or nothing linked to it, no wire is
            // added; the lists keep whatever they held.
            if (item == null)
            {
                return;
            }
            // Get the corresponding link entity.
            var enti = FindEntity(item.ID);
            if (enti == null)
            {
                return;
            }
            // Get the entity group linked to the linked entity.
            var list = enti.GetLinkedList();
            if (list == null)
            {
                return;
            }
            // get vector
            Point myVector = GetEdgeVector(start);
            // Acquire wire on the same side as the target link point.
            foreach (var id in list)
            {

                // Determine if the entity is a wire.
                if (!(FindEntity(id) is ElectricWire wire))
                {
                    continue;
                }

                // Is it the same link point?
                if (!wire.IsSameLinkPoint(item.ID, item.Parameter1))
                {
                    continue;
                }

                // Get V edge information.
                PointArray points = null;
                var bStart = false;
                var vector = new Point();
                if (!wire.GetLinkSide(enti, null, ref bStart, ref points, ref vector))
                {
                    continue;
                }

                // Check if the line directions at the linked points overlap
                if (isCheckSameVector)
                {
                    var ok = false;
                    if (!vector.IsParallelXY(myVector, ref ok))
                    {
                        continue;
                    }
                    if (!ok)
                    {
                        continue;
                    }
                }

                //-----------
                if (wires_S != null && bStart)
                {
                    wires_S.Add(wire);
                    continue;
                }

                //-----------
                if (wires_E != null && !bStart)
                {
                    wires_E.Add(wire);
                }
            }
        }

        //======================================================
        // It is assumed that the end of this wire is connected to the entity,
        // Set the equipment information to the connected entity.
        // If there is no equipment information in this wire, set the equipment information of the target entity to the way side.
        //
        // linkEntity      Connection entity
        // setAlways       true: Always set the line information to the targeted device
        //                 false: Setting information on devices that are not set. Also, set wire information for all wire instruments.
        //======================================================
        public void SetSameCircuitNumberToLinkedEntity(
            DbEntity linkEntity,
            bool setAlways)
        {
            if (!(linkEntity is FacilityEntity entity))
            {
                return;
            }

            // Determine if the device has circuit number.
            if (entity.IsCircuitNumberEntity() == false || entity.IsElSwitch())
            {
                return;
            }

            if (setAlways)
            {
                // Set the same circuit number as the wire.
                entity.ElParentBoardName = BoardName;
                entity.ElCircuitType = CircuitType;
                entity.ElCircuitNumberName = CircuitNumberName;
                entity.ElCircuitNumberSubScript = CircuitNumberSubScript;
                entity.ElCircuitNumberSubScript2 = CircuitNumberSubScript2;
                entity.ElCircuitNumberSubScript3 = CircuitNumberSubScript3;
            }
            else
            {
                // Set for undefined equipment.
                if (entity.IsUnsetCircuitNumber() && !IsUnsetCircuitNumber())
                {
                    // Set the same circuit number as the wire.
                    entity.ElParentBoardName = BoardName;
                    entity.ElCircuitType = CircuitType;
                    entity.ElCircuitNumberName = CircuitNumberName;
                    entity.ElCircuitNumberSubScript = CircuitNumberSubScript;
                    entity.ElCircuitNumberSubScript2 = CircuitNumberSubScript2;
                    entity.ElCircuitNumberSubScript3 = CircuitNumberSubScript3;
                }
            }
        }

        //======================================================
        // Set the wire shape and the same circuit number to the entity connected to the end of this wire.
        // It is assumed that this wire has set wire information.
        // Use this setting method if there is no wire information on the already functioning equipment.
        //
        // setAlways       true: Always set the line information to the targeted device
        //                 false: Setting information on devices that are not set. Also, set wire information for all wire instruments.
        //======================================================
        public void SetSameCircuitNumberToLinkedEntity(
            bool setAlways)
        {
            var en1 = GetLinkageEntity(true);
            var en2 = GetLinkageEntity(false);

            // Set for devices connected to the start of a wire.
            if (en1 != null)
            {
                SetSameCircuitNumberToLinkedEntity(en1, setAlways);
            }

            // Set for devices connected to the end of the wire.
            if (en2 != null)
            {
                SetSameCircuitNumberToLinkedEntity(en2, setAlways);
            }
        }

        //======================================================
        // Set the same wire information from the entity connected to the end of this wire.
        // It is assumed that this wire does not have wiring information.
        //
        // linkEntity      Connection entity
        //======================================================
        public void SetSameCircuitNumberFromLinkedEntity(
            DbEntity linkEntity)
        {
            if (!(linkEntity is FacilityEntity entity))
            {
                return;
            }

            // Determine if the device has circuit number.
            if (entity.IsCircuitNumberEntity() == false || entity.IsElSwitch())
            {
                return;
            }

            // Set the same circuit number as the wire.
            BoardName = entity.ElParentBoardName;
            CircuitType = entity.ElCircuitType;
            CircuitNumberName = entity.ElCircuitNumberName;
            CircuitNumberSubScript = entity.ElCircuitNumberSubScript;
            CircuitNumberSubScript2 = entity.ElCircuitNumberSubScript2;
            CircuitNumberSubScript3 = entity.ElCircuitNumberSubScript3;
        }

        //======================================================
        // Creates a point array with Lerp applied to an array of points.
        // unCurve true if curve is not allowed.
        //======================================================
        public Point RealPointsLerp(
            IDrawingSurface drawingSurface,
            double interpolater,
            bool unCurve,
            ref Point vector,
            ref int lineNo)
        {
            var points = Points;
            if (IsBezier && !unCurve)
            {
                // Intermediate bezier curve point array.
                points = GetBeziersPoints(GetBeziers(points));
            }

            var addFirstPoint = false;
            return PointsLerpToOtherOnLinePoint(points, points, interpolater, ref vector, ref lineNo, ref addFirstPoint);
        }

        public Point RealPointsLerp(
            IDrawingSurface drawingSurface,
            double interpolater,
            bool unCurve)
        {
            var intno = 0;
            var vector = new Point();
            return RealPointsLerp(
                            drawingSurface,
                            interpolater,
                            unCurve,
                            ref vector,
                            ref intno);
        }

        //======================================================
        // Creates a point array with Lerp applied to an array of points.
        // The point array has connection point gap correction.
        // unCurve true if curve is not allowed.
        //======================================================
        public Point PointsLerp(
            IDrawingSurface drawingSurface,
            double interpolater,
            bool unCurve,
            ref Point vector,
            ref int lineNo)
        {
            var points = Points;
            if (drawingSurface != null)
            {
                var ptS = GetStartGapVector(drawingSurface);
                var ptE = GetEndGapVector(drawingSurface);
                points = GetLinkPoints(
                                    drawingSurface,
                                    ptS,
                                    ptE);
            }
            if (IsBezier && !unCurve)
            {
                // Bezier curve point array of intermediate points.
                points = GetBeziersPoints(GetBeziers(points));
            }

            var addFirstPoint = false;
            return PointsLerpToOtherOnLinePoint(points, points, interpolater, ref vector, ref lineNo, ref addFirstPoint);
        }

        //======================================================
        // Obtains the linear complement for a given point to the point array.
        // unCurve true if curve is not allowed.
        // Even on error false interpolater Set to 0.5
        //======================================================
        public bool GetPointsProjectInterpolater(
            IDrawingSurface drawingSurface,
            Point point,
            bool unCurve,
            ref double interpolater,
            bool onLineCheck,
            bool isByDistance)
        {
            // The result is 0.5 whenever false is returned, so callers always get a usable
            // midpoint.
            interpolater = 0.5;

            var points2 = Points;

            if (drawingSurface == null)
            {
                return false;
            }

            var ptS = GetStartGapVector(drawingSurface);
            var ptE = GetEndGapVector(drawingSurface);
            // The projection is measured on the gap-corrected display points. The raw points are
            // passed along so the nearest segment can be matched to both.
            var points = GetLinkPoints(drawingSurface, ptS, ptE);
            if (IsBezier && !unCurve)
            {
                // Get bezier curve point array of intermediate points.
                // interporation Change the original point array to a displayed point array.
                points = GetBeziersPoints(GetBeziers(points));
                points2 = GetBeziersPoints(GetBeziers(points2));
            }

            var t = 0.5;
            var lt = 0.5;
            var ln = GetNearLineIndex(points, points2, point, ref t, ref lt, onLineCheck, isByDistance);
            if (ln == -1)
            {
                return false;
            }
            var len = 0.0;
            // This adds the full length of every segment before the hit one, then the fraction t
            // of the hit one, and divides by the total. For example, segments of 4 and 6 with t =
            // 0.5 on the second give (4 + 3) / 10 = 0.7.
            for (var n = 0; n < ln; n++)
            {
                len += GetLine(points, n).Length();
            }
            len += GetLine(points, ln).Length() * t;
            var rt = len / GetLength(points);
            // Rounding can push the ratio slightly outside 0 to 1, so it is clamped.
            if (rt < 0)
            {
                rt = 0;
            }
            else if (rt > 1)
            {
                rt = 1;
            }
            interpolater = rt;
            return true;
        }

        //======================================================
        // Obtains the linear complement for a given point to the point array.
        // unCurve true if curve is not allowed.
        // Even on error false interpolater Set to 0.5
        //======================================================
        public bool GetPointsProjectInterpolater(
            IDrawingSurface drawingSurface,
            Point point,
            bool unCurve,
            ref double interpolater,
            bool onLineCheck)
        {
            return GetPointsProjectInterpolater(
                    drawingSurface,
                    point,
                    unCurve,
                    ref interpolater,
                    onLineCheck,
                    false);
        }

        //======================================================
        // Obtains the linear complement of the real point corresponding to the point.
        // unCurve true if curve is not allowed.
        // Even on error false interpolater Set to 0.5
        //======================================================
        public bool GetRealPointsProjectInterpolater(
            IDrawingSurface drawingSurface,
            Point point,
            bool unCurve,
            ref double interpolater,
            bool onLineCheck)
        {
            interpolater = 0.5;

            var points = Points;
            if (IsBezier && !unCurve)
            {
                points = GetBeziersPoints(GetBeziers(points));
            }

            // The surface is checked after the curve points are built, but the method still
            // returns false with 0.5 when it is missing.
            if (drawingSurface == null)
            {
                return false;
            }

            var t = 0.5;
            var lt = 0.5;
            var ln = GetNearLineIndex(points, points, point, ref t, ref lt, onLineCheck);
            if (ln == -1)
            {
                return false;
            }
            var len = 0.0;
            for (var n = 0; n < ln; n++)
            {
                len += GetLine(points, n).Length();
            }
            // The raw points are used for both arrays here, so the ratio uses lt rather than the t
            // of the display version.
            len += GetLine(points, ln).Length() * lt;
            var rt = len / GetLength(points);
            if (rt < 0)
            {
                rt = 0;
            }
            else if (rt > 1)
            {
                rt = 1;
            }
            interpolater = rt;
            return true;
        }

        //======================================================
        // Gets the number of line segments.
        //======================================================
        public int GetLineCount()
        {
            // A curved wire counts the segments of its expanded bezier points, not of its control
            // points.
            if (IsBezier)
            {
                return GetBeziersPoints(GetBeziers(pointArray)).Count - 1;
            }
            return pointArray.Count - 1;
        }

        //======================================================
        // Get the position of the article mark item component.
        //======================================================
        public bool GetArticleMarkItemPosition(
            short id,
            ref double position)
        {
            var item = this.GetArticleMarkItem(id);
            if (item == null)
            {
                return false;
            }
            position = item.Position;
            return true;
        }

        //======================================================
        // Divide
        // If you cut the wire, if the gap line is turned in the opposite direction, the cleaning process of the gap line
        //======================================================
        public void Divide_ReviseTurnedOver(
            IDrawingSurface drawingSurface,
            PointArray backupPoints,
            bool start)
        {
            FacilityEntity ent1 = null, ent2 = null;
            ValleLia.Primitives.Primitives vPrimitives = null, wPrimitives = null;

            // Point list with adjusted gap
            var points = this.GetLinkPoints(
                                drawingSurface,
                                this.GetStartGapVector(drawingSurface),
                                this.GetEndGapVector(drawingSurface),
                                false,
                                ref vPrimitives,
                                ref wPrimitives,
                                ref ent1,
                                ref ent2);

            // Major cases 0 side
            if (start)
            {
                // Do not preprocess if 0 side cannot linked
                if (ent1 == null)
                {
                    return;
                }

                // Point list with underlined corrections removed at 1
                var lp1 = backupPoints[1];
                var v1 = backupPoints[2] - lp1;

                // Point list with 1 corrections
                var p1 = points[1];
                var v2 = points[2] - p1;
                // A negative valvavan product means gap correction flipped the segment to face
                // backwards. The start correction is then undone: the unadjusted points come back,
                // the start symbol link is removed and the start gaps are cleared.
                var valvavan = Point.Valvavan(v2, v1);
                if (valvavan < 0)
                {
                    // Reversal detected

                    // Remove corrections for 0
                    Points = backupPoints;
                    DeleteSymbolLinkageItem(true /* start point*/);

                    // gap 0 correction clear
                    this.gapSs.Clear();
                }
            }

            // Last case
            else
            {
                // Do not preprocess if E side cannot link
                if (ent2 == null)
                {
                    return;
                }

                // Remove the gap point from the Count -3 point
                var lp1 = backupPoints[backupPoints.Count - 2];
                var v1 = backupPoints[backupPoints.Count - 3] - lp1;

                // Get the gap correction point from the Count -3 point
                var p1 = points[points.Count - 2];
                var v2 = points[points.Count - 3] - p1;
                var valvavan = Point.Valvavan(v2, v1);
                if (valvavan < 0)
                {
                    // Reversal detected

                    // Remove corrections for E
                    Points = backupPoints;
                    DeleteSymbolLinkageItem(false /* end point*/);

                    // gap E correction clear
                    this.gapEs.Clear();
                }
            }
        }

        //======================================================
        // Gap conversion from automatic to manual
        //======================================================
        public void Divide_AutoToManualGap(
            IDrawingSurface drawingSurface,
            bool start,
            bool end)
        {
            // Only wires sharing the affected link point are converted. All gaps are computed
            // before any flag is set, so setting one wire's gap does not change another's result.
            if (start || end)
            {
                var wires_S = new List<ElectricWire>();
                var wires_E = new List<ElectricWire>();

                if (start)
                {
                    // Wire list of the same link point of start (including yourself)
                    GetWiresOfSameLinkPoint(true, ref wires_S, ref wires_E, false);
                }

                if (end)
                {
                    // Wire list of the same link point of end (including yourself)
                    GetWiresOfSameLinkPoint(false, ref wires_S, ref wires_E, false);
                }

                // Manual Gap Calculation
                var gapsS = new System.Collections.Generic.Dictionary<ElectricWire, double>();
                var gapsE = new System.Collections.Generic.Dictionary<ElectricWire, double>();

                // Gap S
                foreach (var wire in wires_S)
                {
                    // Manual gaps are not a subject of conversion from automatic to manual
                    if (wire.DisableAutoOffsetS)
                    {
                        continue;
                    }

                    // Calculate Manual gap
                    gapsS[wire] = wire.CalcManualGapS(drawingSurface);
                }

                // Gap E
                foreach (var wire in wires_E)
                {
                    // Manual gaps are not a subject of conversion from automatic to manual
                    if (wire.DisableAutoOffsetE)
                    {
                        continue;
                    }

                    // Calculate Manual gap
                    gapsE[wire] = wire.CalcManualGapE(drawingSurface);
                }

                // Gap S
                foreach (var wire in gapsS.Keys)
                {
                    // No more automatic adjustment
                    wire.DisableAutoOffsetS = true;

                    // Set Manual gap
                    wire.SetStartGap(0, gapsS[wire]);

                    // ------------
                    // For 1 line segment, also gap E
                    if (wire.GetLineCount() == 1)
                    {
                        // No more automatic adjustment
                        wire.DisableAutoOffsetE = true;

                        // Set Manual gap
                        wire.SetEndGap(0, gapsS[wire]);
                    }
                }

                // Gap E
                foreach (var wire in gapsE.Keys)
                {
                    // No more automatic adjustment
                    wire.DisableAutoOffsetE = true;

                    // Set Manual gap
                    wire.SetEndGap(0, gapsE[wire]);

                    // ------------
                    // For 1 line segment, also gap S
                    if (wire.GetLineCount() == 1)
                    {
                        // No more automatic adjustment
                        wire.DisableAutoOffsetS = true;

                        // Set Manual gap
                        wire.SetStartGap(0, gapsE[wire]);
                    }
                }
            }
        }

        //======================================================
        // divide
        // IsCurve is added to the tajo cutting wire.
        // ReplaceRouteInfomation is not executed.
        // DisableAutoOffsetE DisableAutoOffsetE is added to the tajo cutting wire.
        //
        // Multiple completions
        //======================================================
        public ElectricWire Divide(
            double interpolater,
            bool noAssignRouteText,
            bool autoToManualGap)
        {
            ElectricWire newOne;

            // Only a strictly interior position can split the wire; 0 or 1 (or beyond) would leave
            // one piece with no length, so no new wire is made and nothing is changed.
            if (interpolater <= 0.0 || interpolater >= 1.0)
            {
                return null;
            }

            Backup();

            var drawingSurface = OwnerDrawingSurface;

            // Backup unit information
            var backupHangPoints = BackupArticleMarkPoints();

            // Changed to point
            int lineIndex = 0;
            var dummy = new Point();
            bool addFirstPoint = false;
            // This first projection runs on the uncurved shape only to find which segment the cut
            // falls on, so the auto-to-manual gap decision can tell whether the cut touches the
            // first or last segment.
            var hangVector = PointsLerpToOtherOnLinePoint(drawingSurface, interpolater, true, false, ref dummy, ref lineIndex, ref addFirstPoint);

            // Automatic / Manual gap update when start and end points are overlapped
            if (autoToManualGap)
            {
                // A cut on segment 0 or on the last segment (Count - 2 for Count points) changes
                // an end that may share a link point with other wires, so those wires' gaps are
                // frozen as manual first.
                var bStart = lineIndex == 0;
                var bEnd = lineIndex == (Points.Count - 2);
                Divide_AutoToManualGap(drawingSurface, bStart, bEnd);
            }

            // Gap vectors before division
            var sgap = Point.Empty;
            var egap = Point.Empty;

            // The gap vectors are read before any points change, so they can be compared with the
            // new gaps at the end to detect a reversed gap.
            this.GetStartGapVector(OwnerDrawingSurface, ref sgap);
            this.GetEndGapVector(OwnerDrawingSurface, ref egap);

            // Interpolation on the real point array
            double hangInterpolate = 0;
            // The cut point is turned into a position along the raw points, without gap
            // correction, because the saved article marks are placed by that measure.
            GetRealPointsProjectInterpolater(drawingSurface, hangVector, false, ref hangInterpolate, false);

            // Gap vectors used for the adjustment after division
            var vgap = GetStartGapVector(drawingSurface);
            var ugap = GetEndGapVector(drawingSurface);

            // Coordinate information backup
            var backupTempPointArray = Points.Clone() as PointArray;

            // Apply Lerp to point
            Points = GetDisplayPoints(drawingSurface);

            // Changed to point
            hangVector = PointsLerpToOtherOnLinePoint(drawingSurface, interpolater, false, false, ref dummy, ref lineIndex, ref addFirstPoint);

            // Division of wire information
            var topPoint = Points[0];
            // A cut that falls on either end point would leave a zero-length piece, so the
            // original points are restored and no new wire is returned.
            if (topPoint.IsNear(hangVector))
            {
                Points = backupTempPointArray;
                return null;
            }
            var cnt = Points.Count - 1;
            var endPoint = Points[cnt];
            if (endPoint.IsNear(hangVector))
            {
                Points = backupTempPointArray;
                return null;
            }

            // ---------------
            // Creating a tajo cutting end
            newOne = CreateEntity(typeof(ElectricWire)) as ElectricWire;

            // Tajo info
            newOne.CopyCommonMember(this);
            newOne.ConstructDivisionID = this.ConstructDivisionID;
            newOne.ArticleMarkInfoID = ArticleMarkInfoID;
            newOne.ArticleMarkDetail = ArticleMarkDetail.Clone() as ArticleMarkDetail;
            newOne.subscriptAngleMode = subscriptAngleMode;
            newOne.ArticleMarkBackground = ArticleMarkBackground;
            newOne.ArticleMarkSubscriptBackground = ArticleMarkSubscriptBackground;

            // About tie-line common property
            newOne.IsCurve = IsCurve;
            newOne.BoardName = BoardName;
            newOne.CircuitType = CircuitType;
            newOne.CircuitNumberName = CircuitNumberName;
            newOne.CircuitNumberSubScript = CircuitNumberSubScript;
            newOne.CircuitNumberSubScript2 = CircuitNumberSubScript2;
            newOne.CircuitNumberSubScript3 = CircuitNumberSubScript3;
            newOne.BaseFloorName = BaseFloorName;

            var a = Normal;
            newOne.Normal = a;

            newOne.BendRadius = BendRadius;

            // Creating a tajo cutting point list
            var newPointArray = new PointArray();
            newPointArray.Add(hangVector);
            // The new wire starts at the cut point and takes every vertex after the cut segment.
            // For example, with 5 points and a cut on segment 1, it gets the cut point plus points
            // 2, 3 and 4.
            for (var iv = lineIndex + 1; iv < this.pointArray.Count; iv += 1)
            {
                var o = this.pointArray[iv];
                newPointArray.Add(o);
            }

            newOne.DisableAutoOffsetS = DisableAutoOffsetE;
            newOne.DisableAutoOffsetE = DisableAutoOffsetE;

            // division
            newOne.OmitMarkTypeS = ElectricWireMark.Type.None;
            newOne.OmitMarkTypeE = OmitMarkTypeE;

            // Tajo information
            newOne.BoardNameS = "";
            newOne.BoardNameE = BoardNameE;

            // End information
            newOne.EndGaps = EndGaps;

            // Number of all subscripts
            var cntLineSub = GetLineCount() - 1;

            // Start gaps are copied to the new wire only when the cut is on the last segment, or
            // when the wire has a single segment; otherwise its new start is a bare cut point.
            if (lineIndex == 0)
            {
                // #0046 0 line, if not shared, do not copy gap data.
                if (cntLineSub == 0)
                {
                    newOne.StartGaps = EndGaps;     // copy start information
                }
            }
            else if (lineIndex == cntLineSub)
            {
                // Copy gap data if a tajo cut is performed between contiguous parts
                newOne.StartGaps = EndGaps;     // copy start information
            }

            // Tajo shift coordinates
            newOne.Points = newPointArray;

            // Source article mark
            ArticleMarkPoints markB;

            // Connection information
            // << Destination of connection (E) >>
            // The end will also become the E point with the tajo cutting spot. Therefore, we recreate the link with two standing articles.
            var linkitem = GetLinkageItem(GetLinkageName(false));
            if (linkitem != null)
            {
                var oper1 = linkitem.Parameter2;
                var oper2 = linkitem.Parameter1;
                var name = linkitem.Name;

                newOne.AddLinkageItem(name, FindEntity(linkitem.ID), oper2 as string, oper1 as string);
            }

            // Cutting the original application to create a tajo
            markB = null;
            // The marks are shared out using the raw-point position, and markB receives the marks
            // that go to the new wire so they can be renewed on it later.
            Divide_ReplaceArticleMarks(hangInterpolate, lineIndex, backupHangPoints, newOne, ref markB);
            Divide_ReplaceHiddenLineMarks(interpolater, lineIndex, newOne);

            // Each manual range is cloned, so later edits on one wire do not show on the other.
            foreach(var key in manualHiddenLineRanges.Keys)
            {
                newOne.manualHiddenLineRanges[key] = manualHiddenLineRanges[key].Clone();
            }

            // depending on
            OmitMarkTypeE = ElectricWireMark.Type.None;
            BoardNameE = "";

            DisableAutoOffsetE = DisableAutoOffsetS;

            // end
            if (lineIndex == 0)
            {
                // On a single-segment remainder the start gaps are mirrored to the end; on longer
                // ones the end gaps are dropped because the cut end has no linked device.
                EndGaps = StartGaps;      // copy end point information
            }
            else
            {
                // Remove the end point to which the tajo is connected
                EndGaps = null;
            }

            GetLength();

            // originally Delete additional points
            while (pointArray.Count > lineIndex + 1)
            {
                pointArray.RemoveAt(pointArray.Count - 1);
            }

            // originally New end point. If not duplicated
            var endIndex = pointArray.Count - 1;
            var ePoint = pointArray[endIndex];
            if (ePoint.IsNear(hangVector) == false)
            {
                pointArray.Add(hangVector);
            }

            // Delete a link with the target until it changes
            if (linkitem != null)
            {
                DeleteLinkageItem(linkitem.Name);

                // Clear wiring information and symbol wiring information of automatic association
                ClearAutoWiringHiddenLine();
                ClearSymbolHiddenLine();
            }

            // ---------------------

            // old entity. Point update
            var backupPointArray = Points.Clone() as PointArray;
            // A two-point remainder gets explicit start and end gaps picked from which ends are
            // linked. Longer wires use the general manual adjustment.
            if (pointArray.Count == 2 && backupTempPointArray.Count >= 2)
            {
                // One point
                Point staGap, endGap;

                // Adjusted to backupTempPointArray.
                endGap = vgap;
                staGap = vgap;

                // When the original was a single segment and the start is unlinked, both gaps are
                // cleared so the short piece keeps its cut position exactly.
                if (backupTempPointArray.Count == 2)
                {
                    // Original is one point
                    if (IsLinkedSymbolS == false)
                    {
                        // Start point is not linked
                        StartGaps = null;
                        staGap = Point.Empty;

                        EndGaps = null;
                        endGap = Point.Empty;
                    }
                }
                else if (IsLinkedSymbolS)
                {
                    // Both sides are linked with the device
                    if (IsLinkedSymbolE == false)
                    {
                        endGap = vgap;
                    }
                }
                else if (IsLinkedSymbolE)
                {
                    // Start point is not linked
                    staGap = ugap;
                }

                ManualGapAdjustmentPoint(
                        drawingSurface,
                        staGap,
                        endGap);
            }
            else
            {
                // Two points or more
                ManualGapAdjustmentPoint(drawingSurface, true);
            }
            AdjustmentPointByLinkedEntity(true, false, true);

            // A segment reversal can only be judged with a third point, so wires with fewer than 3
            // points skip the check.
            if (Points.Count >= 3 && backupPointArray.Count >= 3)
            {
                // Turned over due to tie cutting
                Divide_ReviseTurnedOver(drawingSurface, backupPointArray, true /* start*/);

                // Turned over due to tie cutting
                Divide_ReviseTurnedOver(drawingSurface, backupPointArray, false /* end*/);
            }

            // ------------
            // New tiers
            backupPointArray = newOne.Points.Clone() as PointArray;

            // newOne. Point update
            if (newOne.Points.Count == 2 && backupTempPointArray.Count >= 2)
            {
                // One point
                Point staGap, endGap;

                // Adjusted to backupTempPointArray
                endGap = ugap;
                staGap = ugap;

                if (backupTempPointArray.Count == 2)
                {
                    // Original is one point
                    if (newOne.IsLinkedSymbolE == false)
                    {
                        // End point is not linked
                        newOne.StartGaps = null;
                        staGap = Point.Empty;

                        newOne.EndGaps = null;
                        endGap = Point.Empty;
                    }
                }
                else
                {
                    // Double-point origin
                    if (newOne.IsLinkedSymbolS)
                    {
                        // Both sides are linked with the device
                        if (newOne.IsLinkedSymbolE == false)
                        {
                            endGap = vgap;
                        }
                    }
                    else if (newOne.IsLinkedSymbolE)
                    {
                        // On the start point side, it is not linked with the device
                        staGap = ugap;
                    }
                    else
                    {
                        // Both sides are not linked devices

                        // Remove gap point
                        newOne.StartGaps = null;
                        staGap = Point.Empty;

                        // Remove the gap point
                        newOne.EndGaps = null;
                        endGap = Point.Empty;
                    }
                }

                // Manual gap adjustment (point only)
                newOne.ManualGapAdjustmentPoint(
                        drawingSurface,
                        staGap,
                        endGap);
            }
            else
            {
                // Two points or more
                newOne.ManualGapAdjustmentPoint(
                        drawingSurface,
                        true);
            }

            newOne.AdjustmentPointByLinkedEntity(false, false, true);

            if (newOne.Points.Count >= 3 && backupPointArray.Count >= 3)
            {
                // Turned over due to tie cutting
                newOne.Divide_ReviseTurnedOver(drawingSurface, backupPointArray, true);

                // Turned over due to tie cutting
                newOne.Divide_ReviseTurnedOver(drawingSurface, backupPointArray, false);
            }

            // Marks are renewed only after both wires have their final points, because mark
            // positions depend on the adjusted geometry.
            newOne.UpdateHiddenLineMarks();
            newOne.ReNewArticleMarkPoints(markB);
            //======================================================

            UpdateHiddenLineMarks();
            ReNewArticleMarkPoints(backupHangPoints);

            //--------------------------------------
            // Check wire reversal
            // If the S side is cut and the S side gap is reversed, reverse the gap.
            if (lineIndex == 0)
            {
                if (!sgap.IsEmpty())
                {
                    var gap1B = new Point();
                    this.GetStartGapVector(OwnerDrawingSurface, ref gap1B);
                    var dotp = gap1B.UnitVector();
                    if (sgap.ComponentsOfVector(dotp) < 0)
                    {
                        ReverseGap();
                    }
                }
            }

            // If the E side is cut and the E side gap is reversed, reverse the gap.
            if (lineIndex == cntLineSub)
            {
                if (!egap.IsEmpty())
                {
                    var gap1B = new Point();
                    newOne.GetEndGapVector(OwnerDrawingSurface, ref gap1B);
                    var dotp = gap1B.UnitVector();
                    if (egap.ComponentsOfVector(dotp) < 0)
                    {
                        newOne.ReverseGap();
                    }
                }
            }

            // wire information
            if (noAssignRouteText == false)
            {
                AssignRouteInfomationTexts(
                                        Database,
                                        drawingSurface,
                                        this,
                                        newOne);
            }
            return newOne;
        }

        public ElectricWire Divide(
            double interpolater,
            bool noAssignRouteText)
        {
            // Route texts are assigned and automatic gaps are left as they are.
            return this.Divide(interpolater, noAssignRouteText, false);
        }

        public ElectricWire Divide(
            double interpolater)
        {
            return this.Divide(interpolater, false, false);
        }
        #endregion
    }
}
