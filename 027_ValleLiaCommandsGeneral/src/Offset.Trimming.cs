/*
 * Implements the offset step of the Offset command for figures picked on a working plane.
 * OffsetEntities collects the selected figures and rotates copies into the plane of the selected
 * point. CreateTrimmingFigures cuts neighbouring figures against each other into a chain of
 * pieces. CheckOffsetIsRight decides which side to offset toward and draws a rubber line. Each of
 * panel.Count copies is then moved by a multiple of panel.Interval and trimmed again against the
 * base chain. The resulting entities are rotated back, styled, grouped per copy, and deleted if
 * they fail their parameter check.
 */
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using ArchiBaseLine = ValleLia.Entities.Architecture.ArchiBaseLine;
using RegularPolygon = ValleLia.Entities.General.RegularPolygon;
using SteelOfCType = ValleLia.Entities.General.SteelOfCType;
using SteelOfLType = ValleLia.Entities.General.SteelOfLType;
using SteelOfOType = ValleLia.Entities.General.SteelOfOType;
using SteelOfTType = ValleLia.Entities.General.SteelOfTType;
using SteelOfHType = ValleLia.Entities.General.SteelOfHType;
using SteelOfIType = ValleLia.Entities.General.SteelOfIType;
using SteelOfLipType = ValleLia.Entities.General.SteelOfLipType;
using SteelOfDactorType = ValleLia.Entities.General.SteelOfDactorType;
using SteelOfFlatType = ValleLia.Entities.General.SteelOfFlatType;
using SteelOfCylinderType = ValleLia.Entities.General.SteelOfCylinderType;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    public partial class Offset : Command
    {
        /// <summary>
        /// Returns a new list of trimmed pieces and never edits the input list. Each figure is cut
        /// between a start parameter (inpBack) and an end parameter (inp) on its own curve, found
        /// against the next figure in the list. Called with baseTrimmedFigures null, it builds the
        /// base chain and creates TrimmingInfo from scratch. Called with the base chain, it trims
        /// offset copies and carries or remaps the TrimmingInfo they already hold. An empty list
        /// gives an empty result.
        /// </summary>
        List<TieFigure> CreateTrimmingFigures(List<TieFigure> figures, List<TieFigure> baseTrimmedFigures, SelectedPoint selectedPoint)
        {
            List<TieFigure> result = new List<TieFigure>();
            // first is true exactly when a base list is passed, which OffsetEntities does only for
            // the offset copies.
            bool first = (baseTrimmedFigures != null);

            // A lone figure has no neighbour to cut against, so it is returned whole as a clone.
            // Without a base list it gets a fresh TrimmingInfo; with one, no new TrimmingInfo is
            // assigned.
            if (figures.Count == 1)
            {
                TieFigure figure = figures[0].Clone();
                if (!first)
                {
                    figure.TrimmingInfo = new TrimmingInfo();
                }
                result.Add(figure);
            }
            else if (figures.Count >= 2)
            {
                TieFigure forwardFigure;
                double inp;
                bool overSelect;
                List<double> inpCrossList;
                TieFigure backFigure;
                double interpolatorOfSelectPoint;
                double crossInp;
                bool intersection;
                // Starts true, so figure 0 goes through CreateTrimmingFigures_GetCrossPointFirst,
                // which also sets the start parameter inpBack through its ref. After that it
                // records whether the previous junction was an intersection.
                bool isFirstCross = true;
                TieFigure prevFigure = null;
                // Gathers the end point of every piece in loop order and is handed to the helper
                // that builds the cross list.
                PointArray prevFigurePoints = new PointArray();
                int backIndex;
                // Start parameter of the current piece, carried over from the previous iteration's
                // junction.
                double inpBack = 0;
                for (int i = 0; i < figures.Count; i++)
                {
                    // The last figure pairs with figure 0, so three figures give the pairs (0,1),
                    // (1,2) and (2,0).
                    backIndex = i + 1;
                    if (backIndex == figures.Count)
                    {
                        backIndex = 0;
                    }
                    forwardFigure = figures[i];
                    backFigure = figures[backIndex];
                    List<double> inpsList;
                    List<double> inpcList;
                    interpolatorOfSelectPoint = forwardFigure.InterpolatorOfSelectPoint;
                    inp = 0;
                    crossInp = 0;
                    inpsList = new List<double>();
                    inpcList = new List<double>();
                    bool endIsCross = false;
                    bool overEndSelect = false;
                    // Crossings are computed for every figure except the last, and on the offset
                    // pass only when its mode is NatureFigure. Otherwise both lists stay empty.
                    // They are sorted ascending before the helpers read them.
                    if (i != figures.Count - 1 && (!first || forwardFigure.TrimmingInfo.Mode == TrimmingInfo.TrimmingMode.NatureFigure))
                    {
                        forwardFigure.GetCrossProjectInterpolatorXY(backFigure, inpsList, inpcList, ref endIsCross, ref overEndSelect,
                            selectedPoint.Viewport, first);
                        inpsList.Sort();
                        inpcList.Sort();
                    }
                    inpCrossList = CreateTrimmingFigures_GetInpCrossList(forwardFigure, backFigure, prevFigurePoints,
                        inpsList, inpcList, interpolatorOfSelectPoint, inpBack, isFirstCross, first);
                    overSelect = false;
                    // The helper is chosen by whether the previous junction was an intersection.
                    // Both get a flag telling them this is the last figure.
                    if (isFirstCross)
                    {
                        intersection = CreateTrimmingFigures_GetCrossPointFirst(forwardFigure, backFigure, inpCrossList, interpolatorOfSelectPoint, ref inp, ref inpBack, ref crossInp, ref overSelect, i == figures.Count - 1, first);
                    }
                    else
                    {
                        intersection = CreateTrimmingFigures_GetCrossPoint(forwardFigure, backFigure, inpCrossList, inpBack, interpolatorOfSelectPoint, ref inp, ref overSelect, i == figures.Count - 1, first);
                    }
                    // Taken before any clamping below, so the next start parameter is projected
                    // from the unclamped end point.
                    Point backCrossReferencePoint = forwardFigure.LerpXY(inp);
                    // over marks an end that runs past the figure, or any Infinite piece on the
                    // offset pass. Clamping happens only when the matching flag from
                    // GetCrossProjectInterpolatorXY is set. For example, inp = -0.2 with
                    // endIsCross becomes 0.
                    bool over = false;
                    if (first && forwardFigure.TrimmingInfo.Mode == TrimmingInfo.TrimmingMode.Infinite)
                    {
                        over = true;
                    }
                    else if (inp < 0 && endIsCross)
                    {
                        inp = 0;
                        over = true;
                    }
                    else if (inp > 1 && overEndSelect)
                    {
                        inp = 1;
                        over = true;
                    }
                    // Start and end points of the piece in plane coordinates, used by the arc
                    // direction test below.
                    Point interpolate0_0 = forwardFigure.LerpXY(inpBack);
                    Point interpolate1 = forwardFigure.LerpXY(inp);

                    prevFigurePoints.Add(interpolate1);

                    bool trimmingBackIsLine;
                    TieFigure baseTrimmedFigure;
                    // Base pieces are matched by index. The base list can be shorter than this
                    // list, and then there is no base piece.
                    if (baseTrimmedFigures != null && i < baseTrimmedFigures.Count)
                    {
                        baseTrimmedFigure = baseTrimmedFigures[i];
                    }
                    else
                    {
                        baseTrimmedFigure = null;
                    }
                    if (baseTrimmedFigure != null)
                    {
                        // For arc bases, a negative valvavan product means the offset piece now runs
                        // opposite to the base chord (e.g. an inner offset larger than the
                        // radius), so that piece is dropped.
                        if (baseTrimmedFigure is TieArc || baseTrimmedFigure is TieEllipseArc)
                        {
                            Point p0 = baseTrimmedFigure.StartPoint;
                            Point p1 = (baseTrimmedFigure.EndPoint - p0);
                            Point d = p1.UnitVectorXY();
                            Point v = interpolate1 - interpolate0_0;
                            trimmingBackIsLine = (Point.Valvavan(v, d) < 0);
                        }
                        else
                        {
                            trimmingBackIsLine = false;
                        }
                    }
                    else
                    {
                        trimmingBackIsLine = false;
                    }
                    // A piece is kept when there is no base list, or when the arc direction test
                    // did not reject it.
                    if (baseTrimmedFigures == null || !trimmingBackIsLine)
                    {
                        // Trimming can return null. Then nothing is added and prevFigure stays as
                        // it was.
                        TieFigure trimmingForwardFigure = forwardFigure.Trimming(inpBack, inp, overSelect);
                        if (trimmingForwardFigure != null)
                        {
                            TrimmingInfo trimmingInfo = null;
                            int n;
                            // Pass without a base list: pieces get new TrimmingInfo, and
                            // consecutive open polylines may be merged into one.
                            if (!first)
                            {
                                bool joined = false;
                                TiePolyline prevFigImpl = prevFigure as TiePolyline;
                                TiePolyline figImpl = trimmingForwardFigure as TiePolyline;
                                // A merge needs both pieces to be open polylines and the previous
                                // one to carry polyline info in NatureFigure mode. Example: if the
                                // previous polyline has 4 points and the new one has 3, a section
                                // is recorded at PointNo 3 and two points are appended, giving 6.
                                if (prevFigImpl != null && !prevFigImpl.Closed && figImpl != null && !figImpl.Closed)
                                {
                                    TrimmingInfo prevTrimmingInfo1 = prevFigImpl.TrimmingInfo;
                                    if (prevTrimmingInfo1 is TrimmingPolylineInfo && prevTrimmingInfo1.Mode == TrimmingInfo.TrimmingMode.NatureFigure)
                                    {
                                        TrimmingPolylineInfo.SectionItem s = new TrimmingPolylineInfo.SectionItem();
                                        s.EntityType = figImpl.EntityType;
                                        s.PointNo = prevFigImpl.Points.Count - 1;
                                        TrimmingPolylineInfo prevTrimmingInfo = (TrimmingPolylineInfo)prevTrimmingInfo1;
                                        prevTrimmingInfo.SectionItems.Add(s);
                                        // The new piece's first point is dropped, so the previous
                                        // polyline's last point serves as the joint vertex.
                                        PointArray p = figImpl.Points.Clone();
                                        if (p.Count > 0)
                                        {
                                            p.RemoveAt(0);
                                        }
                                        prevFigImpl.Points.Add(p);
                                        trimmingInfo = prevTrimmingInfo;
                                        joined = true;
                                    }
                                }
                                // Without a merge, the piece starts a new chain entry. The
                                // exact-type check gives only plain TiePolyline pieces a
                                // TrimmingPolylineInfo.
                                if (!joined)
                                {
                                    result.Add(trimmingForwardFigure);
                                    prevFigure = trimmingForwardFigure;
                                    if (trimmingForwardFigure.GetType() == typeof(TiePolyline))
                                    {
                                        trimmingInfo = new TrimmingPolylineInfo();
                                    }
                                    else
                                    {
                                        trimmingInfo = new TrimmingInfo();
                                    }
                                    trimmingForwardFigure.TrimmingInfo = trimmingInfo;
                                }
                                // When merged, this overwrites the shared info of the earlier
                                // polyline, so its mode follows the latest piece. Intersection
                                // takes priority over Infinite, and both over NatureFigure.
                                if (intersection)
                                {
                                    trimmingInfo.Mode = TrimmingInfo.TrimmingMode.Intersection;
                                }
                                else if (over)
                                {
                                    trimmingInfo.Mode = TrimmingInfo.TrimmingMode.Infinite;
                                }
                                else
                                {
                                    trimmingInfo.Mode = TrimmingInfo.TrimmingMode.NatureFigure;
                                }
                            }
                            else
                            {
                                // Offset pass: polyline section markers are carried over only
                                // where they fall inside the kept span, and re-indexed from its
                                // start.
                                TiePolyline forwardFigureImpl = forwardFigure as TiePolyline;
                                if (forwardFigureImpl != null && trimmingForwardFigure is TiePolyline)
                                {
                                    // The source info is read as a TrimmingPolylineInfo, the kind
                                    // the pass without a base list attaches to plain polylines.
                                    TrimmingPolylineInfo trimmingInfo1 = (TrimmingPolylineInfo)forwardFigure.TrimmingInfo;
                                    TrimmingPolylineInfo newTrimmingInfo = new TrimmingPolylineInfo();
                                    newTrimmingInfo.Mode = trimmingInfo1.Mode;
                                    // Example: begin 2 and end 5 keep a section at PointNo 3 as
                                    // PointNo 1, and drop one at PointNo 6. If either index is -1,
                                    // no sections are kept.
                                    int begin = forwardFigureImpl.Points.LineIndexOfXY(forwardFigureImpl.Closed, inpBack);
                                    int end = forwardFigureImpl.Points.LineIndexOfXY(forwardFigureImpl.Closed, inp);
                                    if (begin != -1 && end != -1)
                                    {
                                        foreach (TrimmingPolylineInfo.SectionItem curS in trimmingInfo1.SectionItems)
                                        {
                                            n = curS.PointNo;
                                            if (n >= begin && n <= end)
                                            {
                                                TrimmingPolylineInfo.SectionItem s = new TrimmingPolylineInfo.SectionItem();
                                                s.EntityType = curS.EntityType;
                                                s.PointNo = curS.PointNo - begin;
                                                newTrimmingInfo.SectionItems.Add(s);
                                            }
                                        }
                                    }
                                    trimmingForwardFigure.TrimmingInfo = newTrimmingInfo;
                                }
                                else
                                {
                                    // Non-polyline pieces keep a clone of the source info,
                                    // including its mode.
                                    trimmingForwardFigure.TrimmingInfo = forwardFigure.TrimmingInfo.Clone();
                                }
                                result.Add(trimmingForwardFigure);
                                prevFigure = trimmingForwardFigure;
                            }

                        }
                    }
                    // The next figure starts where this piece ended. At an intersection that is
                    // the crossing parameter on the next figure; otherwise the end point is
                    // projected onto it.
                    if (intersection)
                    {
                        inpBack = crossInp;
                    }
                    else
                    {
                        //	Backｎ番目のPointで最も近い線分するを求めて、線分の割合をinpとする。
                        inpBack = backFigure.GetProjectInterpolatorXY(backCrossReferencePoint, first);
                        //	overの場合は線分を超えてるのでinap調整
                        if (over)
                        {
                            if (inpBack < 0)
                            {
                                inpBack = 0;
                            }
                            else if (inpBack > 1)
                            {

                                inpBack = 1;
                            }
                        }
                    }
                    // Tells the next iteration which cross-point helper to use.
                    isFirstCross = intersection;
                }
            }
            // Keeps this command object reachable until the result is returned.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Decides the offset side. The selected point is compared with the last base piece at the
        /// position where the last figure was picked. Along the way it places a rubber line from
        /// that pick point toward the cursor. When figures is non-empty, baseTrimmedFigures must be
        /// non-empty too. An empty figures list returns true.
        /// </summary>
        bool CheckOffsetIsRight(List<TieFigure> figures, List<TieFigure> baseTrimmedFigures, SelectedPoint selectedPoint)
        {
            // The same ToPlane transform OffsetEntities applies to the figures, so p1 is in the
            // figures' plane coordinates.
            Matrix normalMatrix = Matrix.ToPlane(selectedPoint.Normal, selectedPoint.Vector);
            Point p1 = selectedPoint.Point * normalMatrix;
            if (figures.Count > 0)
            {
                Point vertical, v;
                // Uses the last entry of each list. The counts can differ because polylines may be
                // merged in the base chain.
                TieFigure figure = figures[figures.Count - 1];
                TieFigure baseTrimmedFigure = baseTrimmedFigures[baseTrimmedFigures.Count - 1];
                Point p0 = figure[figure.InterpolatorOfSelectPoint];

                vertical = p0.Vertical();
                Point backCrossReferencePoint;
                Matrix matrix1;
                backCrossReferencePoint = figure.LerpXY(figure.InterpolatorOfSelectPoint);
                // In steel mode the rubber line is hidden and the right side is always reported.
                if (isSteelMode)
                {
                    rubberItem.Visible = false;
                    return true;
                }
                // The rubber line starts at the pick point and ends moved by the component of d
                // along vertical. Example: vertical (0,1) and d (3,4) give d_para (0,4), so E = S
                // + (0,4).
                rubberLine.Shape.S = backCrossReferencePoint;
                Point d = p1 - rubberLine.Shape.S;
                Point d_para = vertical * Point.Valvavan(d, vertical);
                Point h = rubberLine.Shape.S + d_para;
                rubberLine.Shape.E = h;

                // The line is built in plane coordinates and moved back to world coordinates
                // before display.
                matrix1 = Matrix.FromPlane(selectedPoint.Normal, selectedPoint.Vector);
                rubberLine.Shape.op_MultiplicationAssignment(matrix1);
                // A viewport target uses layout ID 0 plus the viewport name. Otherwise the
                // selected layout's ID is used, if there is one.
                if (selectedPoint.Viewport != null)
                {
                    rubberItem.LayoutID = 0;
                    rubberItem.ViewportName = selectedPoint.Viewport.Name;
                }
                else
                {
                    ValleLia.Drawing.Layout layout = selectedPoint.Layout;
                    if (layout != null)
                    {
                        rubberItem.LayoutID = layout.ID;
                    }
                }
                rubberItem.Visible = true;

                // The reference point is projected onto the base piece. Whether the cursor vector
                // lies to its right sets the offset side.
                double inp = baseTrimmedFigure.GetProjectInterpolatorXY(backCrossReferencePoint, true);
                Point p = baseTrimmedFigure[inp];
                v = p1 - backCrossReferencePoint;
                bool result = p.IsRightVectorXY(v);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return true;
        }

        #region Misc
        /// <summary>
        /// Runs one offset operation for the current selection. The base chain is built once, and
        /// then each copy distance gets its own trimming pass and entity group.
        /// </summary>
        void OffsetEntities(SelectedPoint selectedPoint)
        {
            List<TieFigure> figures =  CollectSelectedFigures(selectedPoint);
            List<TieFigure> fixedFigures = new List<TieFigure>();
            foreach (TieFigure figure in figures)
            {
                TieFigure tfigure = figure.Clone();
                // Every figure is turned into the selected plane, so all XY-only geometry below
                // works in 2D.
                tfigure.Rotate(Matrix.ToPlane(selectedPoint.Normal, selectedPoint.Vector));
                fixedFigures.Add(tfigure);
            }
            // The base chain is trimmed without a base list, so it gets fresh TrimmingInfo.
            List<TieFigure> baseTrimmedFigures = CreateTrimmingFigures(fixedFigures, null, selectedPoint);

            // The debug overlay is hidden first. It is refilled and shown again only when the
            // panel's DebugRubber option is on.
            RubberOfPrimitive tRubberItem = this.debugRubberItem;
            if (tRubberItem != null)
            {
                tRubberItem.Visible = false;
                if (panel.DebugRubber)
                {
                    debugRubberItem.Clear();
                    for (int i = 0; i < baseTrimmedFigures.Count; i++)
                    {
                        // Each base piece is drawn after being moved back out of the plane.
                        Primitive p = CreatePrimitive(baseTrimmedFigures[i]);
                        // 作成できない図形もある、作成できた場合のみ、追加する。
                        if (p != null)
                        {
                            Matrix ReversenormalMatrix = Matrix.FromPlane(selectedPoint.Normal, selectedPoint.Vector);
                            p.Rotate(ReversenormalMatrix);

                            p.SetPenColor((short)7);
                            p.SetPenPattern((short)1);
                            p.SetPenWidth((short)15);
                            debugRubberItem.Add(p);
                        }
                    }
                    // A triangle marker is drawn at each figure's pick position.
                    for (int i = 0; i < fixedFigures.Count; i++)
                    {
                        ValleLia.Primitives.Point p = new ValleLia.Primitives.Point();
                        Point point = fixedFigures[i].LerpXY(fixedFigures[i].InterpolatorOfSelectPoint);
                        p.Location = point;
                        Matrix ReversenormalMatrix = Matrix.FromPlane(selectedPoint.Normal, selectedPoint.Vector);
                        p.Rotate(ReversenormalMatrix);
                        p.Type = ValleLia.Drawing.PointMark.Type.Triangle;

                        p.SetPenColor((short)7);
                        p.SetPenPattern((short)1);
                        p.SetPenWidth((short)15);
                        debugRubberItem.Add(p);
                    }
                    if (selectedPoint.Viewport != null)
                    {
                        debugRubberItem.LayoutID = 0;
                        debugRubberItem.ViewportName = selectedPoint.Viewport.Name;
                    }
                    else
                    {
                        ValleLia.Drawing.Layout layout = selectedPoint.Layout;
                        if (layout != null)
                        {
                            debugRubberItem.LayoutID = layout.ID;
                        }
                    }
                    debugRubberItem.Visible = true;
                }
            }

            // New entities are created in plane coordinates. This rotation returns them to the
            // world.
            RotateArg rotateArg = new RotateArg();
            Matrix normalMatrix = Matrix.FromPlane(selectedPoint.Normal, selectedPoint.Vector);
            rotateArg.RotateMatrix = normalMatrix;

            bool offsetIsRight = CheckOffsetIsRight(fixedFigures, baseTrimmedFigures, selectedPoint);
            // Copy j is offset by panel.Interval * j. For example, Interval 10 and Count 3 give
            // distances 10, 20 and 30.
            for (int j = 1; j <= panel.Count; j++)
            {
                List<TieFigure> offsetFigures = new List<TieFigure>();

                bool backIsLine = false;
                for (int i = 0; i < baseTrimmedFigures.Count; i++)
                {
                    TieFigure figure = baseTrimmedFigures[i].Clone();
                    figure.MoveOffset(offsetIsRight, panel.Interval * (double)j);
                    // NatureFigure pieces are treated as line ends for the end-point repair below.
                    bool curIsLine = (figure.TrimmingInfo.Mode == TrimmingInfo.TrimmingMode.NatureFigure);

                    {
                        // Repair applies only when both the base piece and its offset copy are
                        // plain TiePolylines with at least three points.
                        if (baseTrimmedFigures[i].GetType() == typeof(TiePolyline) && figure.GetType() == typeof(TiePolyline))
                        {
                            TiePolyline baseTrimmedFigureImpl = (TiePolyline)baseTrimmedFigures[i];
                            TiePolyline figureImpl = (TiePolyline)figure;
                            if (baseTrimmedFigureImpl.Points.Count >= 3 && figureImpl.Points.Count >= 3)
                            {
                                // If the previous piece was NatureFigure and the copy's first
                                // segment now points against the base's first-segment direction d,
                                // its first point is moved to Points[1] - d. For example, d (1,0)
                                // and Points[1] (5,2) give (4,2).
                                if (backIsLine)
                                {
                                    //	前の線分
                                    Point p0 = baseTrimmedFigureImpl.Points[0];
                                    Point p1 = baseTrimmedFigureImpl.Points[1] - p0;
                                    Point d = p1.UnitVectorXY();
                                    //	図面画の線分
                                    Point newP0 = figureImpl.Points[0];
                                    if (Point.Valvavan(figureImpl.Points[1] - newP0, d) < 0)
                                    {
                                        Point nP0 = figureImpl.Points[1] - d;
                                        figureImpl.Points[0] = nP0;
                                    }
                                }
                                // Same repair at the last segment when this piece is NatureFigure.
                                // Here d points from the base's last point toward its
                                // second-to-last point.
                                if (curIsLine)
                                {
                                    //	前の線分
                                    int curN = baseTrimmedFigureImpl.Points.Count - 1;
                                    Point p0 = baseTrimmedFigureImpl.Points[curN];
                                    int backN = baseTrimmedFigureImpl.Points.Count - 2;
                                    Point p1 = baseTrimmedFigureImpl.Points[backN] - p0;
                                    Point d = p1.UnitVectorXY();
                                    //	図面画の線分
                                    int curN1 = figureImpl.Points.Count - 1;
                                    Point newP0 = figureImpl.Points[curN1];
                                    int backN1 = figureImpl.Points.Count - 2;
                                    if (Point.Valvavan(figureImpl.Points[backN1] - newP0, d) < 0)
                                    {
                                        int backN2 = figureImpl.Points.Count - 2;
                                        Point nP0 = figureImpl.Points[backN2] - d;
                                        int curN2 = figureImpl.Points.Count - 1;
                                        figureImpl.Points[curN2] = nP0;
                                    }
                                }
                            }
                        }
                        offsetFigures.Add(figure);
                    }
                    // Updated for every piece, not only polylines, so the next piece's start check
                    // sees this piece's mode.
                    backIsLine = curIsLine;
                }

                // Offset pass: the copies are trimmed with the base chain, so their modes and arc
                // direction checks apply.
                List<TieFigure> offsetTrimmingFigures = CreateTrimmingFigures(offsetFigures, baseTrimmedFigures, selectedPoint);
                // All entities from one copy distance share a single new group ID.
                uint newGroupID = base.GetNewGroupID();

                foreach (TieFigure trimmingFigure in offsetTrimmingFigures)
                {
                    /// 図形毎にトリミング情報が異なるのでトリミング情報の引数を朝入れる
                    TrimmingInfo info = trimmingFigure.TrimmingInfo;

                    foreach (CommonEntity entity1 in CreateEntities(trimmingFigure, info).Values)
                    {
                        CommonEntity entity = entity1;
                        string InputSteelFloor = selectedPoint.BaseFloor;
                        ValleLia.Drawing.Viewport viewport = selectedPoint.Viewport;
                        ValleLia.Drawing.Layout layout = selectedPoint.Layout;
                        // Each entity takes the pick point's layout, viewport, floor and the
                        // panel's current pen and paint settings.
                        entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode, InputSteelFloor);
                        entity.LayerID = base.GetLayerID();
                        entity.PenColor = this.DesignPanel.Color;
                        entity.PenWidth = this.DesignPanel.Width;
                        entity.PenPattern = this.DesignPanel.Pattern;
                        entity.Paint = this.DesignPanel.Paint;
                        entity.GroupID = newGroupID;
                        ValleLia.Drawing.Viewport viewport1 = selectedPoint.Viewport;

                        // Height is taken from the pick point only when the viewport enables point
                        // height revision and a base floor is set.
                        if (viewport1 != null && viewport1.EnabledPointReviseHeight && !string.IsNullOrEmpty(selectedPoint.BaseFloor))
                        {
                            entity.HeightFromZero = selectedPoint.Point.Z;
                        }
                        // Entities that support rotation are moved back from plane to world
                        // coordinates.
                        IRotate iRotate = entity as IRotate;
                        if (iRotate != null)
                        {
                            iRotate.Rotate(rotateArg);
                        }
                        // An entity whose parameters fail the check is deleted.
                        StringCollection messages = new StringCollection();
                        if (!entity.CheckParameters(messages))
                        {
                            entity.Delete();
                            continue;
                        }
                    }

                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Reports whether an entity can be offset, and sets closed for accepted types. Matching
        /// uses the exact runtime type, so derived types are not accepted.
        /// </summary>
        bool IsEnabledSelectEntity(DbEntity entity, ref bool closed)
        {
            Type t = entity.GetType();
            if (t == typeof(ValleLia.Entities.General.Polyline))
            {
                var polyline = (ValleLia.Entities.General.Polyline)entity;
                // A polyline reports its own Closed flag. Every other accepted type sets a fixed
                // value.
                closed = polyline.Closed;
                GC.KeepAlive(this);
                return true;
            }
            else if (t == typeof(ValleLia.Entities.General.Line) ||
                     t == typeof(ValleLia.Entities.General.Arc) ||
                     t == typeof(ValleLia.Entities.General.EllipseArc) ||
                     t == typeof(ArchiBaseLine) ||
                     t == typeof(ValleLia.Entities.General.InterimLine) ||
                     t == typeof(ValleLia.Entities.General.Xline)
                    )
            {
                closed = false;
                GC.KeepAlive(this);
                return true;
            }
            else if (t == typeof(ValleLia.Entities.General.Rectangle) ||
                     t == typeof(RegularPolygon) ||
                     t == typeof(ValleLia.Entities.General.Circle) ||
                     t == typeof(ValleLia.Entities.General.Ellipse))
            {
                closed = true;
                GC.KeepAlive(this);
                return true;
            }
            else if (t == typeof(SteelOfHType) ||
                     t == typeof(SteelOfCType) ||
                     t == typeof(SteelOfLipType) ||
                     t == typeof(SteelOfDactorType) ||
                     t == typeof(SteelOfLType) ||
                     t == typeof(SteelOfIType) ||
                     t == typeof(SteelOfTType) ||
                     t == typeof(SteelOfOType) ||
                     t == typeof(SteelOfCubeType) ||
                     t == typeof(SteelOfCylinderType))
            {
                closed = true;
                GC.KeepAlive(this);
                return true;
            }
            else if (t == typeof(SteelOfFlatType))
            {
                closed = true;
                GC.KeepAlive(this);
                return true;
            }

            // For unsupported types closed is left unchanged.
            return false;
        }
        #endregion
    }
}
