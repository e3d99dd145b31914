/*
 * Builds the drawing primitives for a flexible pipe, either as a solid body with insulation
 * collars and a centre line or, on views that allow a single-line depiction of a duct, as wavy
 * single lines with vertical markers. For ducts on such views, GetPrimitivesNewHopePipe does not
 * draw immediately: it appends each run through AddFlexibleSingleLine to linesBuff and
 * linesHiddenBuff, two lists kept index-aligned. The drawing-surface overload of
 * GetPrimitivesFlexibleSingleLines later consumes that buffer in a set order: JointLinesBuff
 * merges runs, AddVirticalMark adds markers and shortens runs, then each run becomes wave
 * primitives. GetFlexibleSingleSize supplies the wave pitch and amplitude from the view scale.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// フレキ管のプロパティを表すクラスです
    /// </summary>
    public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
    {
        #region Private Methods

        /// <summary>
        /// Produces the primitives for one straight pipe run from s along the unit direction normal
        /// over length. On surfaces without single-line depiction it adds a solid body whose shape
        /// depends on which end is hidden. It then adds a centre line, except for ducts on
        /// single-line surfaces, where the run is only buffered for later assembly. Keys are fixed
        /// strings, so one call yields at most one of each.
        /// </summary>
        private Primitives.Primitives GetPrimitivesNewHopePipe(double radius, Point s, double length, Point normal, Point vector, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper, IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool hidden)
        {
            Primitives.Line line;
            CylinderSwell cylinderSwell;
            CylinderSwell cylinderSwell1;
            Primitives.Primitives primitives = new Primitives.Primitives();
            // Solid geometry is built only when the surface cannot show the single-line form. Only
            // the third branch uses length; the two hidden-end branches draw just a collar and a
            // taper at s.
            if (!canSingleDepiction(drawingSurface))
            {
                // Lower end hidden: a bare-radius collar from s over NewHopeCollarLength, then a
                // swell whose wide base sits InsulationThickness beyond the collar end. The swell
                // faces back along -normal and narrows over InsulationThickness to the bare
                // radius, closing exactly at the collar end.
                if (hideShapeOfLower)
                {
                    Primitive pipe = GetPipe(s, NewHopeCollarLength, radius, normal, false, false, hidden);
                    primitives.Add("collarS", pipe);
                    cylinderSwell = new CylinderSwell();
                    cylinderSwell.ShapeOfLower.Radius = (InsulationThickness + radius);
                    // Example: collar 50 and insulation 20 put the swell base at s + normal*70,
                    // and its narrow end at s + normal*50.
                    Point point = s + (normal * (InsulationThickness + NewHopeCollarLength));
                    cylinderSwell.ShapeOfLower.Center = point;
                    Point nVector = -normal;
                    cylinderSwell.ShapeOfLower.Normal = nVector;
                    cylinderSwell.ShapeOfLower.Vector = vector;
                    cylinderSwell.Depth = InsulationThickness;
                    cylinderSwell.RadiusOfUpper = radius;
                    cylinderSwell.HideShapeOfLower = true;
                    cylinderSwell.HideShapeOfUpper = false;
                    cylinderSwell.HL_NoneCrossLineMeshInEntity = true;
                    primitives.Add("swellS", cylinderSwell);
                }
                else if (hideShapeOfUpper)
                {
                    // Upper end hidden: the layout mirrors the lower case. The taper starts at s
                    // with the insulated radius and faces along normal, and the collar follows
                    // after InsulationThickness.
                    cylinderSwell1 = new CylinderSwell();
                    cylinderSwell1.ShapeOfLower.Radius = (InsulationThickness + radius);
                    cylinderSwell1.ShapeOfLower.Center = s;
                    cylinderSwell1.ShapeOfLower.Normal = normal;
                    cylinderSwell1.ShapeOfLower.Vector = vector;
                    cylinderSwell1.Depth = InsulationThickness;
                    cylinderSwell1.RadiusOfUpper = radius;
                    cylinderSwell1.HideShapeOfLower = true;
                    cylinderSwell1.HideShapeOfUpper = false;
                    cylinderSwell1.HL_NoneCrossLineMeshInEntity = true;
                    primitives.Add("swellE", cylinderSwell1);
                    Point insulationOffset = normal * InsulationThickness;
                    Point point1 = s + insulationOffset;
                    Primitive primitive = GetPipe(point1, NewHopeCollarLength, radius, normal, false, false, hidden);
                    primitives.Add("collarE", primitive);
                }
                else
                {
                    // Neither end hidden: one cylinder over the full length with the insulated
                    // outer radius and both end faces shown.
                    Primitive pipe1 = GetPipe(s, length, (InsulationThickness + radius), normal, true, true, hidden);
                    primitives.Add("pipe", pipe1);
                }
            }
            // Ducts on single-line surfaces only record the run here. Their wave primitives are
            // produced later from linesBuff, so no centre line is added for them.
            if (IsDuct() && canSingleDepiction(drawingSurface))
            {
                AddFlexibleSingleLine(s, length, normal, hidden);
            }
            else
            {
                // The centre line takes its pen width, pattern and colour from the database's pipe
                // centre line settings.
                short penWidth = Database.PipeCenterLine.PenWidth;
                short penPattern = Database.PipeCenterLine.PenPattern;
                short penColor = Database.PipeCenterLine.PenColor;
                line = new Primitives.Line();
                line.PenPattern = penPattern;
                line.PenWidth = penWidth;
                line.PenColor = penColor;
                // Each end comes from s or s + normal*length unless that end is hidden. A hidden
                // end takes the point of chained item 1 at the start or item 2 at the end.
                if (!hideShapeOfLower)
                {
                    line.Shape.S = s;
                }
                else
                {
                    line.Shape.S = get_ChainedItem(1).Point;
                }
                if (!hideShapeOfUpper)
                {
                    Point point2 = normal * length;
                    Point point3 = s + point2;
                    line.Shape.E = point3;
                }
                else
                {
                    line.Shape.E = get_ChainedItem(2).Point;
                }
                line.HL_NoneHiddenLine = true;
                // For hidden runs, painting is turned off and the hidden-line flags are set, so
                // the line is treated as a hidden part.
                if (hidden)
                {
                    line.Paint = PaintFlags.None;
                    line.NoneShowPart = false;
                    line.NoneHidePart = true;
                    line.HideShowPart = true;
                    line.HL_NoneHiddenLine = true;
                    line.HL_NoneHideMesh = true;
                    line.HL_NoneGapHideMesh = true;
                    line.HL_NoneCrossLineMesh = true;
                    line.HL_NoneHideMeshInEntity = true;
                    line.HL_NotHiddenInEntity = true;
                }
                primitives.Add("centerline", line);
            }
            return primitives;
        }

        /// <summary>
        /// Appends the run from s to s + normal*length to linesBuff and its hidden flag to
        /// linesHiddenBuff at the same index. Runs of near-zero length or with an empty direction
        /// are skipped, so the two lists stay the same length. Both lists are created lazily on
        /// first use.
        /// </summary>
        private void AddFlexibleSingleLine(Point s, double length, Point normal, [MarshalAs(UnmanagedType.U1)] bool hidden)
        {
            if (!Calc.IsNearZero(length) && !normal.IsEmpty())
            {
                Line line;
                Point point;
                if (this.linesBuff == null)
                {
                    this.linesBuff = new List<Line>();
                }
                Point point1 = normal * length;
                point = s + point1;
                line = new Line(s, point);
                this.linesBuff.Add(line);
                if (this.linesHiddenBuff == null)
                {
                    this.linesHiddenBuff = new List<bool>();
                }
                this.linesHiddenBuff.Add(hidden);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Draws one merged duct or pipe run from s along normal as wave segments, leaving gaps
        /// where purpose marks sit. It returns an empty collection when the view's depth axis is
        /// parallel to the run.
        /// </summary>
        private Primitives.Primitives GetPrimitivesFlexibleSingleLines(Point s, double length, Point normal, IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool hidden)
        {
            PointArray pointArray = null;
            Primitives.Primitives primitives = new Primitives.Primitives();
            Point origin = new Point();
            // The view's Z axis is taken into model space; the run's sideways direction is found
            // by rotating around it.
            Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
            Point zVector = Point.ZVector * reverseMatrix;
            if (!zVector.IsParallel(normal))
            {
                // A depth axis that is parallel to none of the model axes is replaced by model Z.
                if (!zVector.IsParallel(Point.XVector))
                {
                    if (!zVector.IsParallel(Point.YVector))
                    {
                        if (!zVector.IsParallel(Point.ZVector))
                        {
                            zVector = Point.ZVector;
                        }
                    }
                }
                // Rotating normal by 90 degrees about the depth axis gives the in-view
                // perpendicular. It is passed on as the offset direction for the wave's control
                // points.
                Matrix rotationMatrix = Matrix.RotationV(zVector, 90);
                origin = normal * rotationMatrix;
                pointArray = new PointArray();
                // length1 is the gap left around each purpose mark; it stays 0 when there is no
                // Code.
                double length1 = 0;
                if (!string.IsNullOrEmpty(Code))
                {
                    if (!CodePartsPathMode)
                    {
                        double codeCount = code.Length;
                        // Example: a paper mark size of 2 and a two-character code give 2*2+1 = 5
                        // paper units; at TransformScale 0.01 the gap is 500 model units.
                        double codeSize = GetPaperMarkSize(drawingSurface) * codeCount + 1;
                        length1 = codeSize / drawingSurface.TransformScale;
                    }
                    else
                    {
                        double purposeMarkRatio = GetPurposeMarkRatio(drawingSurface);
                        PartsItem symbolPartsItem = GetSymbolPartsItem();
                        if (symbolPartsItem != null)
                        {
                            string symbolPropertyName = "単線距離②";
                            string str = "単線距離①";
                            // In parts-path mode the gap is the sum of two distance properties of
                            // the symbol parts item, scaled by the purpose mark ratio. Without a
                            // symbol item the gap stays 0.
                            double summery = (StringConvert.ToDouble(symbolPartsItem.GetPropertyValue(str)) + StringConvert.ToDouble(symbolPartsItem.GetPropertyValue(symbolPropertyName))) * purposeMarkRatio;
                            length1 = summery / drawingSurface.TransformScale;
                        }
                    }
                }
                // Purpose marks are laid out only for non-duct runs; ducts are always drawn as one
                // unbroken segment.
                if (!IsDuct())
                {
                    // Stored mark points for this viewport take precedence. Only the ones lying on
                    // this run are kept, de-duplicated and ordered along normal, so the walk below
                    // moves forward.
                    PointArray pointArray1 = get_PurposeMarkPoints(drawingSurface.ViewportID);
                    if (pointArray1 != null)
                    {
                        Point point3 = normal * length;
                        Point point1 = s + point3;
                        pointArray = pointArray1.GetOnLinePoints(s, point1);
                        if (pointArray != null)
                        {
                            if (pointArray.Count > 0)
                            {
                                pointArray.RemoveSamePoint();
                                pointArray.Sort(normal);
                            }
                        }
                    }
                    else
                    {
                        Point point4 = normal * length;
                        Point point = s + point4;
                        // Without stored points, IsMarkDivide computes the division points; when
                        // it reports no division, the array is emptied.
                        if (!IsMarkDivide(s, point, drawingSurface, ref pointArray))
                        {
                            pointArray.Clear();
                        }
                    }
                    if (pointArray != null && pointArray.Count > 0)
                    {
                        // Mark points found here are also collected in purposePointsBuff when that
                        // buffer exists.
                        PointArray purposePointsBuff = this.purposePointsBuff;
                        if (purposePointsBuff != null)
                        {
                            purposePointsBuff.Add(pointArray);
                        }
                        int mark = 0;
                        // pPoro walks along the run. Each segment ends half a gap before a mark,
                        // and the next one starts half a gap after it.
                        Point pPoro = s;
                        foreach (Point item in pointArray)
                        {
                            // Example: s at 0, marks at 100 and 300, gap 20, length 400 gives
                            // segments 0–90 and 110–290, marks at 100 and 300, and a remainder
                            // 310–400.
                            double item1 = pPoro.Distance(item) - (length1 * 0.5);
                            Primitives.Primitives flexibleSingleLines = GetPrimitivesFlexibleSingleLine(pPoro, item1, normal, origin, drawingSurface, hidden);
                            if (flexibleSingleLines != null)
                            {
                                foreach (string key in flexibleSingleLines.Keys)
                                {
                                    // One counter suffixes every key across segments and marks, so
                                    // repeated keys such as singleline stay unique in the result.
                                    primitives.Add(string.Concat(key, mark), flexibleSingleLines[key]);
                                    mark = mark + 1;
                                }
                            }
                            Primitives.Primitives purposePoints = GetPrimitivesMark(item, normal, drawingSurface, hidden);
                            if (purposePoints != null)
                            {
                                foreach (string key in purposePoints.Keys)
                                {
                                    primitives.Add(string.Concat(key, mark), purposePoints[key]);
                                    mark = mark + 1;
                                }
                            }
                            Point vertexPoint = normal * length1 * 0.5;
                            pPoro = item + vertexPoint;
                        }
                        // The remainder after the last mark is drawn unless it is near zero.
                        Point endPoint = s + normal * length;
                        double restLength = pPoro.Distance(endPoint);
                        if (!Calc.IsNearZero(restLength))
                        {
                            Primitives.Primitives flexibleSingleLine = GetPrimitivesFlexibleSingleLine(pPoro, restLength, normal, origin, drawingSurface, hidden);
                            if (flexibleSingleLine != null)
                            {
                                foreach (string key in flexibleSingleLine.Keys)
                                {
                                    primitives.Add(string.Concat(key, mark), flexibleSingleLine[key]);
                                    mark = mark + 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no marks, the whole run is one segment with keys suffixed from 0.
                        int count = 0;
                        Primitives.Primitives flexibleSingleLines = GetPrimitivesFlexibleSingleLine(s, length, normal, origin, drawingSurface, hidden);
                        if (flexibleSingleLines != null)
                        {
                            foreach (string str1 in flexibleSingleLines.Keys)
                            {
                                primitives.Add(string.Concat(str1, count), flexibleSingleLines[str1]);
                                count = count + 1;
                            }
                        }
                    }
                }
                else
                {
                    int keyNo = 0;
                    Primitives.Primitives flexibleSingleLine = GetPrimitivesFlexibleSingleLine(s, length, normal, origin, drawingSurface, hidden);
                    if (flexibleSingleLine != null)
                    {
                        foreach (string key in flexibleSingleLine.Keys)
                        {
                            primitives.Add(string.Concat(key, keyNo), flexibleSingleLine[key]);
                            keyNo = keyNo + 1;
                        }
                    }
                }
                GC.KeepAlive(this);
                return primitives;
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Turns the buffered single-line runs into primitives added to the caller's collection;
        /// nothing happens when the buffer is empty. JointLinesBuff must run first so merged runs
        /// are measured as one. AddVirticalMark must come next, because it shortens runs in
        /// linesBuff that the loop then draws.
        /// </summary>
        private void GetPrimitivesFlexibleSingleLines(IDrawingSurface drawingSurface, ref Primitives.Primitives primitives)
        {
            List<Line> lines = linesBuff;
            if (lines != null && lines.Count > 0)
            {
                JointLinesBuff();
                AddVirticalMark(drawingSurface, ref primitives);
                // Each run's primitive keys are suffixed with the run index, so primitives from
                // different runs do not collide.
                for (int runIndex = 0; runIndex < linesBuff.Count; runIndex++)
                {
                    Line line = linesBuff[runIndex];
                    if (!line.S.IsNear(line.E))
                    {
                        Point unitVector = line.Vector.UnitVector();
                        // linesHiddenBuff is read at the same index as linesBuff; this relies on
                        // both lists having been kept in step by AddFlexibleSingleLine and
                        // JointLinesBuff.
                        Primitives.Primitives singleLines = GetPrimitivesFlexibleSingleLines(line.S, line.Length(), unitVector, drawingSurface, linesHiddenBuff[runIndex]);
                        if (singleLines != null)
                        {
                            foreach (string str1 in singleLines.Keys)
                            {
                                primitives.Add(string.Concat(str1, runIndex), singleLines[str1]);
                            }
                        }
                    }
                }
                // A single run that yielded nothing still gets a dummy point at its midpoint, so
                // the entity is never left with an empty drawing.
                if (primitives.Count == 0 && linesBuff.Count == 1)
                {
                    Line item2 = linesBuff[0];
                    Point middle = item2.Middle;
                    string str = "point";
                    primitives.Add(str, GetDummyPointPrimitive(middle));
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Merges neighbouring runs that are parallel, touch end to end and share the same hidden
        /// flag. Zero-length runs are removed along the way. b always indexes the entry right after
        /// index.
        /// </summary>
        private void JointLinesBuff()
        {
            List<Line> lines = linesBuff;
            if (lines != null && lines.Count > 0)
            {
                Line item;
                bool isOpposite = false;
                int b = 1;
                // The loop stops two short of the end, so the last entry is never examined as index
                // and the last pair is never merged.
                for (int index = 0; index < linesBuff.Count - 2; index++, b++)
                {
                    // A run whose ends coincide is dropped from both lists together, which keeps
                    // them aligned.
                    Line line = linesBuff[index];
                    if (line.S.IsNear(line.E))
                    {
                        linesBuff.RemoveAt(index);
                        linesHiddenBuff.RemoveAt(index);
                        // After a removal, both indices step back so that the entry now at index is
                        // examined again.
                        index = index - 1;
                        b = b - 1;
                    }
                    else if (linesHiddenBuff[index] == linesHiddenBuff[b])
                    {
                        Line next = linesBuff[b];
                        // Runs are merged only if their hidden flags match and their vectors are
                        // parallel. The ends are then tested in four combinations, so both same
                        // and reversed orientations can join.
                        if (line.Vector.IsParallel(next.Vector, ref isOpposite))
                        {
                            item = line;
                            bool joined = true;
                            if (item.E.IsNear(next.S))
                            {
                                // The end meets the next start: the run extends to the next end.
                                item.E = next.E;
                            }
                            else if (item.E.IsNear(next.E))
                            {
                                // The end meets the next end, so the next run is reversed.
                                // Example: (0,0)-(5,0) and (8,0)-(5,0) become (0,0)-(8,0).
                                item.E = next.S;
                            }
                            else if (item.S.IsNear(next.E))
                            {
                                // The start meets the next end: the run now starts where the next
                                // run starts.
                                item.S = next.S;
                            }
                            else if (item.S.IsNear(next.S))
                            {
                                // The start meets the next start: the run now starts at the next
                                // run's far end.
                                item.S = next.E;
                            }
                            else
                            {
                                joined = false;
                            }
                            if (joined)
                            {
                                // The merged run replaces the current entry and the neighbour is
                                // removed from both lists. Stepping back makes the merged run be
                                // compared with its new neighbour.
                                linesBuff[index] = item;
                                linesBuff.RemoveAt(b);
                                linesHiddenBuff.RemoveAt(b);
                                index = index - 1;
                                b = b - 1;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Adds a small circle or arc at each bend where the pipe runs along the viewing depth, and
        /// trims buffered runs that pass behind such a marker. It does nothing on surfaces without
        /// single-line depiction.
        /// </summary>
        private void AddVirticalMark(IDrawingSurface drawingSurface, ref Primitives.Primitives primitives)
        {
            if (!canSingleDepiction(drawingSurface))
            {
                return;
            }
            // vRadius is the marker radius, obtained from GetSingleLength for a size of 0.8 on
            // this surface; it is also the length trimmed from runs.
            double vRadius = GetSingleLength(0.8, drawingSurface);
            Point xVector = Point.XVector * drawingSurface.TransformReverseMatrix;
            Point zVector = Point.ZVector * drawingSurface.TransformReverseMatrix;
            PointArray centerPoints = new PointArray();
            PointArray centerActualPoints = new PointArray();
            List<bool> lBreaks = new List<bool>();
            Point firstVector = new Point();
            PointArray vertexPoints = new PointArray();
            for (int vertexIndex = 0; vertexIndex < VertexCount; vertexIndex++)
            {
                vertexPoints.Add(get_VertexPoint(vertexIndex));
            }
            // Interior vertices lying between two parallel segments are removed, so a straight
            // stretch counts as one segment. The index steps back to re-test the new neighbour.
            for (int interiorIndex = 1; interiorIndex < vertexPoints.Count - 1; interiorIndex++)
            {
                Point nextVector = vertexPoints[interiorIndex] - vertexPoints[interiorIndex + 1];
                Point prevVector = vertexPoints[interiorIndex - 1] - vertexPoints[interiorIndex];
                if (prevVector.IsParallel(nextVector))
                {
                    vertexPoints.RemoveAt(interiorIndex);
                    interiorIndex = interiorIndex - 1;
                }
            }
            // Only segments whose transformed direction is not near zero but passes IsNearXY get a
            // marker; these run along the viewing depth and show as a single point.
            for (int segmentIndex = 0; segmentIndex < vertexPoints.Count - 1; segmentIndex++)
            {
                bool lLeader = false;
                Point vector = vertexPoints[segmentIndex + 1] - vertexPoints[segmentIndex];
                if (vector.IsNear())
                {
                    continue;
                }
                // The first segment's vector is remembered; a later segment with exactly the same
                // vector is skipped and gets no marker of its own.
                if (segmentIndex == 0)
                {
                    firstVector = vector;
                }
                else if (firstVector == vector)
                {
                    continue;
                }
                Point actualVector = vector * drawingSurface.TransformMatrix;
                if (!actualVector.IsNear() && actualVector.IsNearXY())
                {
                    Point centerPoint;
                    // The marker sits on the segment end with the higher transformed Z. A negative
                    // Z step means the segment's start is the higher end.
                    if (actualVector.Z < 0)
                    {
                        // A marker at a free pipe end with no single-edge chained item is flagged
                        // in lBreaks, and no circle or arc is drawn for it.
                        if (segmentIndex == 0 && GetSingleEdgeChainedItem(1, drawingSurface) == null)
                        {
                            lLeader = true;
                        }
                        centerPoint = vertexPoints[segmentIndex];
                    }
                    else
                    {
                        if (segmentIndex == vertexPoints.Count - 2 && GetSingleEdgeChainedItem(2, drawingSurface) == null)
                        {
                            lLeader = true;
                        }
                        centerPoint = vertexPoints[segmentIndex + 1];
                    }
                    centerPoints.Add(centerPoint);
                    Point centerActualPoint = centerPoint * drawingSurface.TransformMatrix;
                    centerActualPoints.Add(centerActualPoint);
                    lBreaks.Add(lLeader);
                }
            }
            if (centerPoints.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // NaN marks a marker that no visible run leaves from; such markers are drawn as full
            // circles.
            double[] angles = new double[centerPoints.Count];
            for (int angleIndex = 0; angleIndex < angles.Length; angleIndex++)
            {
                angles[angleIndex] = double.NaN;
            }
            for (int runIndex = 0; runIndex < linesBuff.Count; runIndex++)
            {
                Point startPoint = linesBuff[runIndex].S * drawingSurface.TransformMatrix;
                Point endPoint = linesBuff[runIndex].E * drawingSurface.TransformMatrix;
                // Runs that themselves project to a point are skipped.
                if (startPoint.IsNearXY(endPoint))
                {
                    continue;
                }
                bool lBreakS = false;
                bool lBreakE = false;
                for (int markerIndex = 0; markerIndex < centerActualPoints.Count; markerIndex++)
                {
                    Point centerActualPoint = centerActualPoints[markerIndex];
                    if (centerActualPoint.IsNearXY(startPoint))
                    {
                        // A marker more than 0.001 above the run's start means the run passes
                        // behind it. The run is trimmed once from that end so it stops at the
                        // marker's edge.
                        if (centerActualPoint.Z - 0.001 > startPoint.Z)
                        {
                            if (!lBreakS)
                            {
                                Line line = linesBuff[runIndex];
                                Point unitVector = line.Vector.UnitVector();
                                // The 3D length is reduced in the same proportion as the projected
                                // length. Example: a projected length of 10 with vRadius 2 keeps
                                // 80 percent, measured back from the run's far end.
                                double ratio = 1 - vRadius / startPoint.DistanceXY(endPoint);
                                Point offset = unitVector * (line.Length() * ratio);
                                linesBuff[runIndex] = new Line(line.E - offset, line.E);
                                lBreakS = true;
                            }
                        }
                        else
                        {
                            // A run leaving the marker in front records its projected direction.
                            // The marker's arc leaves its gap there.
                            Point direction = endPoint - startPoint;
                            angles[markerIndex] = direction.AngleXY();
                        }
                    }
                    else if (centerActualPoint.IsNearXY(endPoint))
                    {
                        if (centerActualPoint.Z - 0.001 > endPoint.Z)
                        {
                            if (!lBreakE)
                            {
                                Line line = linesBuff[runIndex];
                                Point unitVector = line.Vector.UnitVector();
                                double ratio = 1 - vRadius / startPoint.DistanceXY(endPoint);
                                Point offset = unitVector * (line.Length() * ratio);
                                // The same trimming applies at the end: the run keeps its start
                                // and is cut short of the marker.
                                linesBuff[runIndex] = new Line(line.S, line.S + offset);
                                lBreakE = true;
                            }
                        }
                        else
                        {
                            Point direction = startPoint - endPoint;
                            angles[markerIndex] = direction.AngleXY();
                        }
                    }
                }
            }
            // Markers flagged in lBreaks are not drawn; the others become a circle or an arc
            // centred on the model point.
            for (int drawIndex = 0; drawIndex < centerActualPoints.Count; drawIndex++)
            {
                if (!lBreaks[drawIndex])
                {
                    if (double.IsNaN(angles[drawIndex]))
                    {
                        Primitives.Circle circle = new Primitives.Circle();
                        circle.Shape.Center = centerPoints[drawIndex];
                        circle.Shape.Radius = vRadius;
                        circle.Shape.Normal = zVector;
                        circle.Shape.Vector = xVector;
                        primitives.Add("vcircle" + drawIndex, circle);
                    }
                    else
                    {
                        Primitives.Arc arc = new Primitives.Arc();
                        arc.Shape.Center = centerPoints[drawIndex];
                        arc.Shape.Radius = vRadius;
                        arc.Shape.Normal = zVector;
                        arc.Shape.Vector = xVector;
                        // A 300-degree sweep starting 30 degrees past the run's angle leaves a
                        // 60-degree gap centred on the run. Example: a run at 90 degrees gives an
                        // arc from 120 around to 60.
                        arc.Shape.SweepAngle = 300;
                        arc.Shape.StartAngle = Angle.Revise(angles[drawIndex] + 30);
                        primitives.Add("varc" + drawIndex, arc);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws one segment from s along normal over length. Ducts get a wavy Bezier offset
        /// sideways along vector; other pipes get a straight line. Both are keyed singleline.
        /// </summary>
        private Primitives.Primitives GetPrimitivesFlexibleSingleLine(Point s, double length, Point normal, Point vector, IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool hidden)
        {
            Primitives.Bezier bezier;
            Primitives.Line line;
            int waveCount;
            double waveLength = 0;
            int waveIndex;
            Primitives.Primitives primitives = new Primitives.Primitives();
            double counts = 0;
            Point point;
            Point point1;
            Point point2;
            Point point3;
            Point point4;
            Point vertexPoint1;
            Point point5;
            Point point6;
            Point point7;
            Point vertexPoint;
            if (IsDuct())
            {
                // waveLength receives the wave pitch and counts the sideways amplitude, both in
                // model units from the view scale.
                GetFlexibleSingleSize(drawingSurface.TransformScale, ref waveLength, ref counts);
                bezier = new Primitives.Bezier();
                // The number of waves is the whole number that fits, at least 1 and rounded up to
                // an even count. The pitch is then stretched so the waves fill the length exactly.
                waveCount = (int)(length / waveLength);
                int nonZeroCount;
                if (waveCount != 0)
                {
                    nonZeroCount = waveCount;
                }
                else
                {
                    nonZeroCount = 1;
                }
                waveCount = nonZeroCount;
                // Example: length 50 with pitch 8 gives 6 waves of about 8.33. Length 25 gives 3,
                // rounded up to 4 waves of 6.25.
                if (waveCount % 2 != 0)
                {
                    waveCount = waveCount + 1;
                }
                waveLength = length / waveCount;
                // point5 is the sideways amplitude vector and point is one third of the pitch
                // along the run.
                point5 = vector * counts;
                point = normal * (waveLength / 3);
                bezier.Points.Add(s);
                waveIndex = 0;
                if (0 < waveCount)
                {
                    // Each wave adds two control points, at one third and two thirds of the wave
                    // and pushed sideways by the amplitude, then the on-line end point of the
                    // wave.
                    do
                    {
                        // direction is a field, so its sign persists between calls.
                        point4 = point5 * direction;
                        double num4 = waveIndex;
                        point2 = normal * (num4 * waveLength);
                        point7 = s + point2 + point + point4;
                        bezier.Points.Add(point7);
                        point6 = point5 * direction;
                        point3 = point * 2;
                        point1 = normal * (num4 * waveLength);
                        point7 = s + point1 + point3 + point6;
                        bezier.Points.Add(point7);
                        vertexPoint = normal * ((waveIndex + 1) * waveLength);
                        vertexPoint1 = s + vertexPoint;
                        bezier.Points.Add(vertexPoint1);
                        // Flipping the sign alternates the bulge side from wave to wave. With an
                        // even count, direction is back to its starting sign after the loop.
                        direction = direction * -1;
                        waveIndex = waveIndex + 1;
                    }
                    while (waveIndex < waveCount);
                }
                // The run's end point is appended after the loop; after the last wave it coincides
                // with the last end point.
                point2 = normal * length;
                point1 = s + point2;
                bezier.Points.Add(point1);
                bezier.SetPenPattern(SinglePenPattern);
                if (hidden)
                {
                    bezier.Paint = PaintFlags.None;
                    bezier.NoneShowPart = false;
                    bezier.NoneHidePart = true;
                    bezier.HideShowPart = true;
                    bezier.HL_NoneHiddenLine = true;
                    bezier.HL_NoneHideMesh = true;
                    bezier.HL_NoneGapHideMesh = true;
                    bezier.HL_NoneCrossLineMesh = true;
                    bezier.HL_NoneHideMeshInEntity = true;
                    bezier.HL_NoneCrossLineMeshInEntity = true;
                    bezier.HL_NotHiddenInEntity = true;
                }
                primitives.Add("singleline", bezier);
            }
            else
            {
                line = new Primitives.Line();
                line.Shape.S = s;
                point3 = normal * length;
                point = s + point3;
                line.Shape.E = point;
                // Hidden flags are applied to a non-duct line only when its ends are apart.
                if (hidden)
                {
                    if (!line.Shape.S.IsNear(line.Shape.E))
                    {
                        line.Paint = PaintFlags.None;
                        line.NoneShowPart = false;
                        line.NoneHidePart = true;
                        line.HideShowPart = true;
                        line.HL_NoneHiddenLine = true;
                        line.HL_NoneHideMesh = true;
                        line.HL_NoneGapHideMesh = true;
                        line.HL_NoneCrossLineMesh = true;
                        line.HL_NoneHideMeshInEntity = true;
                        line.HL_NoneCrossLineMeshInEntity = true;
                        line.HL_NotHiddenInEntity = true;
                    }
                }
                primitives.Add("singleline", line);
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Picks the wave pitch and width for single-line ducts from one of three scale bands, then
        /// converts them to model units by dividing by the scale. Returns false and leaves both
        /// references unchanged when the scale is 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetFlexibleSingleSize(double scale, ref double length, ref double width)
        {
            if (scale == 0)
            {
                return false;
            }
            // Below the lower threshold the smaller 0.8 by 0.64 size is used; above the upper one
            // the larger 1.25 by 1.0 size is used.
            if (scale < 0.006666666666666667)
            {
                length = 0.800000;
                width = 0.6400000000000001;
            }
            else if (scale > 0.013333333333333334)
            {
                length = 1.250000;
                width = 1.000000;
            }
            else
            {
                length = 1.000000;
                width = 0.800000;
            }
            // Example: scale 0.01 falls in the middle band and gives a pitch of 100 and a width of
            // 80.
            length = length / scale;
            width = width / scale;
            return true;
        }

        #endregion Private Methods
    }
}
