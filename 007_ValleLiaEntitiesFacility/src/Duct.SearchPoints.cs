/*
 * Supplies geometry that drawing and editing tools use for a duct: named snap points and lines on
 * plan surfaces, alignment points for spot creation, base points for a vertical duct in a top-down
 * viewport, and a copy of per-viewport display state. All the geometry comes from the chained
 * items keyed 1 and 2, which act as the duct's two ends, together with their rectangles, direction
 * vectors and outer sizes. The geometry methods return null when the surface or view does not fit
 * or an end item is missing. CopyViewportInfo works only on the per-viewport collections and
 * leaves the geometry alone.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility;

public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis,
                            IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness {
    /// <summary>
    /// Builds named search points only for Plan surfaces; any other surface type, or a duct missing
    /// either end item, gets null. The names act as keys, so flange points carry the chained item's
    /// number to stay unique per item.
    /// </summary>
    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface) {
        if (drawingSurface.Type == DrawingSurfaceType.Plan) {
            SearchPoints searchPoints = new SearchPoints();
            // Item 1 is taken as the inlet end and item 2 as the outlet end before any flow
            // reversal is applied.
            ChainedItem flowInItem = items[1];
            ChainedItem flowOutItem = items[2];
            if (flowInItem != null && flowOutItem != null) {
                Point flowIn = flowInItem.Point;
                Point flowOut = flowOutItem.Point;
                // A purpose that reverses flow swaps only the two FlowIn/FlowOut points; every
                // later rectangle and offset still reads flowInItem and flowOutItem in their
                // original roles.
                if (FindEntity(PurposeID) is Purpose purpose && purpose.IsFlowReverse()) {
                    flowIn = flowOutItem.Point;
                    flowOut = flowInItem.Point;
                }

                searchPoints.AddPoint("FlowInPoint", flowIn, drawingSurface);
                searchPoints.AddPoint("FlowOutPoint", flowOut, drawingSurface);

                // Flange corners are offered only when the duct is not drawn as a single line on
                // this surface and the flange property is enabled. Items that have no flange, or
                // whose flange rectangle cannot be computed, are skipped rather than failing the
                // whole set.
                if (!canSingleDepiction(drawingSurface) && EnablePropertyFlangeType) {
                    foreach (ChainedItem chainedItem in items.Dictionary.Values) {
                        if (Flange.IsNoFlange(this, chainedItem, drawingSurface)) {
                            continue;
                        }

                        Rectangle flangeRect = new Rectangle();
                        if (!Flange.GetFlangeRectangle(this, chainedItem, ref flangeRect)) {
                            continue;
                        }

                        searchPoints.AddPoint("RightTopFlangePoint(" + chainedItem.No + ")", flangeRect.get_Edge(0), drawingSurface, true);
                        searchPoints.AddPoint("LeftTopFlangePoint(" + chainedItem.No + ")", flangeRect.get_Edge(1), drawingSurface, true);
                        searchPoints.AddPoint("LeftBottomFlangePoint(" + chainedItem.No + ")", flangeRect.get_Edge(2), drawingSurface, true);
                        searchPoints.AddPoint("RightBottomFlangePoint(" + chainedItem.No + ")", flangeRect.get_Edge(3), drawingSurface, true);
                    }
                }

                // The inlet's direction is moved into surface coordinates, so IsNearXY below tests
                // it against the surface's XY plane rather than against world axes.
                Point upVec = flowInItem.Vector;
                if (drawingSurface != null) {
                    upVec *= drawingSurface.TransformMatrix;
                }

                // End-section outlines are added for a double-line drawing, or when the direction
                // lies near the surface plane. Both this block and the one further down run for a
                // double-line duct whose direction leaves the plane.
                if (!canSingleDepiction(drawingSurface) || upVec.IsNearXY()) {
                    Rectangle upperRect;
                    Rectangle lowerRect;

                    upperRect = flowInItem.GetRectangle();
                    lowerRect = flowOutItem.GetRectangle();

                    Point pt;

                    pt = upperRect.get_Edge(0);
                    searchPoints.AddPoint("UpperPoint1", pt, drawingSurface);
                    pt = upperRect.get_Edge(1);
                    searchPoints.AddPoint("UpperPoint2", pt, drawingSurface);
                    pt = upperRect.get_Edge(2);
                    searchPoints.AddPoint("UpperPoint3", pt, drawingSurface);
                    pt = upperRect.get_Edge(3);
                    searchPoints.AddPoint("UpperPoint4", pt, drawingSurface);

                    pt = lowerRect.get_Edge(0);
                    searchPoints.AddPoint("LowerPoint1", pt, drawingSurface);
                    pt = lowerRect.get_Edge(1);
                    searchPoints.AddPoint("LowerPoint2", pt, drawingSurface);
                    pt = lowerRect.get_Edge(2);
                    searchPoints.AddPoint("LowerPoint3", pt, drawingSurface);
                    pt = lowerRect.get_Edge(3);
                    searchPoints.AddPoint("LowerPoint4", pt, drawingSurface);

                    // The inlet-side rectangle is replaced by a copy of the outlet rectangle,
                    // recentred on the inlet point. From here on the Upper side points, edge lines
                    // and insulation use the outlet's size at the inlet position; for a 300x200
                    // outlet and a 400x250 inlet, the Upper mid-side points sit on a 300x200 box.
                    upperRect = lowerRect;
                    upperRect.Center = flowInItem.Point;
                    pt = upperRect.Right;
                    searchPoints.AddPoint("RightPointOfUpper", pt, drawingSurface);
                    pt = upperRect.Top;
                    searchPoints.AddPoint("TopPointOfUpper", pt, drawingSurface);
                    pt = upperRect.Left;
                    searchPoints.AddPoint("LeftPointOfUpper", pt, drawingSurface);
                    pt = upperRect.Bottom;
                    searchPoints.AddPoint("BottomPointOfUpper", pt, drawingSurface);

                    pt = lowerRect.Right;
                    searchPoints.AddPoint("RightPointOfLower", pt, drawingSurface);
                    pt = lowerRect.Top;
                    searchPoints.AddPoint("TopPointOfLower", pt, drawingSurface);
                    pt = lowerRect.Left;
                    searchPoints.AddPoint("LeftPointOfLower", pt, drawingSurface);
                    pt = lowerRect.Bottom;
                    searchPoints.AddPoint("BottomPointOfLower", pt, drawingSurface);

                    Line line;
                    // Each on-line point takes S from a fresh get_EdgeLine call with the same
                    // index and E from the stored line, so both ends belong to one edge. Indexes 0
                    // to 3 are paired with Top, Left, Bottom and Right in the names.
                    line = upperRect.get_EdgeLine(0);
                    searchPoints.AddOnLine("OnLineTopOfUpper", upperRect.get_EdgeLine(0).S, line.E, drawingSurface);
                    line = upperRect.get_EdgeLine(1);
                    searchPoints.AddOnLine("OnLineLeftOfUpper", upperRect.get_EdgeLine(1).S, line.E, drawingSurface);
                    line = upperRect.get_EdgeLine(2);
                    searchPoints.AddOnLine("OnLineBottomOfUpper", upperRect.get_EdgeLine(2).S, line.E, drawingSurface);
                    line = upperRect.get_EdgeLine(3);
                    searchPoints.AddOnLine("OnLineRightOfUpper", upperRect.get_EdgeLine(3).S, line.E, drawingSurface);

                    line = lowerRect.get_EdgeLine(0);
                    searchPoints.AddOnLine("OnLineTopOfLower", lowerRect.get_EdgeLine(0).S, line.E, drawingSurface);
                    line = lowerRect.get_EdgeLine(1);
                    searchPoints.AddOnLine("OnLineLeftOfLower", lowerRect.get_EdgeLine(1).S, line.E, drawingSurface);
                    line = lowerRect.get_EdgeLine(2);
                    searchPoints.AddOnLine("OnLineBottomOfLower", lowerRect.get_EdgeLine(2).S, line.E, drawingSurface);
                    line = lowerRect.get_EdgeLine(3);
                    searchPoints.AddOnLine("OnLineRightOfLower", lowerRect.get_EdgeLine(3).S, line.E, drawingSurface);

                    // Insulation outlines widen each rectangle by the thickness on every side, so
                    // 300x200 with thickness 50 becomes 400x300. Recentring on the end points
                    // keeps each outline on its own end whatever the resize does to the centre.
                    if (IsInsulationDisp(drawingSurface) && InsulationThickness > 0 && !canSingleDepiction(drawingSurface) &&
                        EnablePropertyInsulation) {
                        upperRect.Width += InsulationThickness * 2;
                        upperRect.Height += InsulationThickness * 2;
                        upperRect.Center = flowInItem.Point;
                        lowerRect.Width += InsulationThickness * 2;
                        lowerRect.Height += InsulationThickness * 2;
                        lowerRect.Center = flowOutItem.Point;

                        line = upperRect.get_EdgeLine(0);
                        searchPoints.AddOnLine("OnLineTopOfUpperInsulation", upperRect.get_EdgeLine(0).S, line.E, drawingSurface);
                        line = upperRect.get_EdgeLine(1);
                        searchPoints.AddOnLine("OnLineLeftOfUpperInsulation", upperRect.get_EdgeLine(1).S, line.E, drawingSurface);
                        line = upperRect.get_EdgeLine(2);
                        searchPoints.AddOnLine("OnLineBottomOfUpperInsulation", upperRect.get_EdgeLine(2).S, line.E, drawingSurface);
                        line = upperRect.get_EdgeLine(3);
                        searchPoints.AddOnLine("OnLineRightOfUpperInsulation", upperRect.get_EdgeLine(3).S, line.E, drawingSurface);

                        line = lowerRect.get_EdgeLine(0);
                        searchPoints.AddOnLine("OnLineTopOfLowerInsulation", lowerRect.get_EdgeLine(0).S, line.E, drawingSurface);
                        line = lowerRect.get_EdgeLine(1);
                        searchPoints.AddOnLine("OnLineLeftOfLowerInsulation", lowerRect.get_EdgeLine(1).S, line.E, drawingSurface);
                        line = lowerRect.get_EdgeLine(2);
                        searchPoints.AddOnLine("OnLineBottomOfLowerInsulation", lowerRect.get_EdgeLine(2).S, line.E, drawingSurface);
                        line = lowerRect.get_EdgeLine(3);
                        searchPoints.AddOnLine("OnLineRightOfLowerInsulation", lowerRect.get_EdgeLine(3).S, line.E, drawingSurface);
                    }
                }

                // This runs for a direction that leaves the surface plane, so the duct's length is
                // seen along the view and is snapped to as lines between the two ends.
                if (!upVec.IsNearXY()) {
                    Rectangle upperRect;
                    Rectangle lowerRect;

                    // Both rectangles start from the outlet; moving one to the inlet point makes
                    // their centres equal to the two end points, so the centre lines below join
                    // inlet and outlet.
                    upperRect = flowOutItem.GetRectangle();
                    lowerRect = flowOutItem.GetRectangle();
                    upperRect.Center = flowInItem.Point;

                    // A single-line duct gets a centre line. In plan mode with a container node,
                    // it also gets segments that extend each end to the expanded search line; a
                    // segment is skipped when its end already coincides, which avoids a
                    // zero-length line.
                    if (canSingleDepiction(drawingSurface)) {
                        searchPoints.AddOnLine("OnLine", upperRect.Center, lowerRect.Center, drawingSurface);
                        if (Application.PlanMode) {
                            ContainerNode containerNode = GetContainerNode();
                            if (containerNode != null) {
                                Line line = new Line();
                                GetExpandSearchLine(containerNode, ref line);

                                if (!flowInItem.Point.IsNear(line.S)) {
                                    searchPoints.AddOnLine("OnSingleLine1", flowInItem.Point, line.S, drawingSurface);
                                }

                                if (!flowOutItem.Point.IsNear(line.E)) {
                                    searchPoints.AddOnLine("OnSingleLine2", flowOutItem.Point, line.E, drawingSurface);
                                }
                            }
                        }
                    } else {
                        // Transformed normal and Y vectors decide which faces of the double-line
                        // drawing get their own snap lines.
                        Point normal = flowInItem.Normal;
                        Point yVec = flowInItem.YVector;

                        if (drawingSurface != null) {
                            normal *= drawingSurface.TransformMatrix;
                            yVec *= drawingSurface.TransformMatrix;
                        }

                        // When neither the normal nor the Y vector lies near the surface plane,
                        // only the centre line is offered.
                        if (!normal.IsNearXY() && !yVec.IsNearXY()) {
                            searchPoints.AddOnLine("OnLine", upperRect.Center, lowerRect.Center, drawingSurface);
                        } else {
                            if (!normal.IsNearXY()) {
                                // Top and bottom face lines sit half the outer height from the
                                // centre line along the untransformed normal. With HOutside 200
                                // the offset is 100, and insulation of 25 pushes it to 125.
                                Point downP = flowOutItem.Point + flowInItem.Normal * Size.HOutside * 0.5;
                                Point topP = flowInItem.Point + flowInItem.Normal * Size.HOutside * 0.5;
                                searchPoints.AddOnLine("OnLineTopCenter", topP, downP, drawingSurface);
                                Point downP2 = flowOutItem.Point - flowInItem.Normal * Size.HOutside * 0.5;
                                Point upP2 = flowInItem.Point - flowInItem.Normal * Size.HOutside * 0.5;
                                searchPoints.AddOnLine("OnLineBottomCenter", upP2, downP2, drawingSurface);

                                if (IsInsulationDisp(drawingSurface) && InsulationThickness > 0 && !canSingleDepiction(drawingSurface) &&
                                    EnablePropertyInsulation) {
                                    Point downPInsulation = flowOutItem.Point + flowInItem.Normal * (InsulationThickness + Size.HOutside * 0.5);
                                    Point topPInsulation = flowInItem.Point + flowInItem.Normal * (InsulationThickness + Size.HOutside * 0.5);
                                    searchPoints.AddOnLine("OnLineTopCenterInsulation", topPInsulation, downPInsulation, drawingSurface);
                                    Point downP2Insulation = flowOutItem.Point - flowInItem.Normal * (InsulationThickness + Size.HOutside * 0.5);
                                    Point upP2Insulation = flowInItem.Point - flowInItem.Normal * (InsulationThickness + Size.HOutside * 0.5);
                                    searchPoints.AddOnLine("OnLineBottomCenterInsulation", upP2Insulation, downP2Insulation, drawingSurface);
                                }
                            } else {
                                // With the normal near the plane there are no top or bottom face
                                // lines, so the centre line stands in for them.
                                searchPoints.AddOnLine("OnLine", upperRect.Center, lowerRect.Center, drawingSurface);
                            }

                            if (!yVec.IsNearXY()) {
                                // Side lines sit half the outer width from the centre line along
                                // the inlet's Y vector; insulation adds its thickness to that
                                // offset the same way as for height.
                                Point pt2RightSide = flowOutItem.Point + flowInItem.YVector * Size.WOutside * 0.5;
                                Point pt1RightSide = flowInItem.Point + flowInItem.YVector * Size.WOutside * 0.5;
                                searchPoints.AddOnLine("OnLineRightCenter", pt1RightSide, pt2RightSide, drawingSurface);

                                Point pt2LeftSide = flowOutItem.Point - flowInItem.YVector * Size.WOutside * 0.5;
                                Point pt1LeftSide = flowInItem.Point - flowInItem.YVector * Size.WOutside * 0.5;
                                searchPoints.AddOnLine("OnLineLeftCenter", pt1LeftSide, pt2LeftSide, drawingSurface);

                                if (IsInsulationDisp(drawingSurface) && InsulationThickness > 0 && !canSingleDepiction(drawingSurface) &&
                                    EnablePropertyInsulation) {
                                    Point pt2RightSidee = flowOutItem.Point + flowInItem.YVector * (InsulationThickness + Size.WOutside * 0.5);
                                    Point pt1RightSidee = flowInItem.Point + flowInItem.YVector * (InsulationThickness + Size.WOutside * 0.5);
                                    searchPoints.AddOnLine("OnLineRightCenterInsulation", pt1RightSidee, pt2RightSidee, drawingSurface);

                                    Point pt2LeftSidee = flowOutItem.Point - flowInItem.YVector * (InsulationThickness + Size.WOutside * 0.5);
                                    Point pt1LeftSidee = flowInItem.Point - flowInItem.YVector * (InsulationThickness + Size.WOutside * 0.5);
                                    searchPoints.AddOnLine("OnLineLeftCenterInsulation", pt1LeftSidee, pt2LeftSidee, drawingSurface);
                                }
                            } else {
                                // With the Y vector near the plane there are no side lines, so the
                                // centre line is added here instead.
                                searchPoints.AddOnLine("OnLine", upperRect.Center, lowerRect.Center, drawingSurface);
                            }
                        }
                    }
                }

                // KeepAlive keeps this duct reachable until the result is handed back.
                GC.KeepAlive(this);
                return searchPoints;
            }
        } else {
            GC.KeepAlive(this);
            return null;
        }

        // Reached on a Plan surface when either end item is missing.
        GC.KeepAlive(this);
        return null;
    }

    /// <summary>
    /// Alignment points use the two ends, shifted by half of each end's own outer height along the
    /// duct's Normal for Top or Bottom; any other alignment height leaves them at the centre. The
    /// ends get keys 1 and 2 and every other point key 0. Ends (0,0,0) and (1000,0,0) give a
    /// midpoint of (500,0,0). The side points are built from the shifted ends, so they follow the
    /// chosen height.
    /// </summary>
    public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey,
                                                                 SpotCreateAlignmentHeights alignmentHeight) {
        if (get_ChainedItem(1) != null && get_ChainedItem(2) != null) {
            Point pt11 = get_ChainedItem(1).Point;
            Point pt12 = get_ChainedItem(2).Point;

            if (alignmentHeight == SpotCreateAlignmentHeights.Top) {
                pt11 += Normal * get_ChainedItem(1).Size.HOutside * 0.5;
                pt12 += Normal * get_ChainedItem(2).Size.HOutside * 0.5;
            } else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom) {
                pt11 -= Normal * get_ChainedItem(1).Size.HOutside * 0.5;
                pt12 -= Normal * get_ChainedItem(2).Size.HOutside * 0.5;
            }

            // This local collection hides the items field for the rest of the method;
            // get_ChainedItem still reads the duct's chained items.
            SpotCreateAlignmentItems items = new SpotCreateAlignmentItems();

            items.AddItem(1, pt11);
            Point centerPt = (pt11 + pt12) / 2;
            items.AddItem(0, centerPt);
            items.AddItem(2, pt12);

            Point tempPt;

            tempPt = pt11 + get_ChainedItem(1).YVector * get_ChainedItem(1).Size.WOutside * 0.5;
            items.AddItem(0, tempPt);

            tempPt = pt11 - get_ChainedItem(1).YVector * get_ChainedItem(1).Size.WOutside * 0.5;
            items.AddItem(0, tempPt);

            tempPt = pt12 + get_ChainedItem(2).YVector * get_ChainedItem(2).Size.WOutside * 0.5;
            items.AddItem(0, tempPt);

            tempPt = pt12 - get_ChainedItem(2).YVector * get_ChainedItem(2).Size.WOutside * 0.5;
            items.AddItem(0, tempPt);

            SpotCreateAlignmentItem[] it = items.ToArray();

            GC.KeepAlive(this);
            return it;
        }

        // Returns null without KeepAlive when either end item is missing.
        return null;
    }

    /// <summary>
    /// Offers base points only for a view looking along Z whose inlet item also runs parallel to Z,
    /// meaning a vertical duct seen end-on from above. Any other case returns null. The result
    /// holds nine points: the centre, four side points, then four edge points.
    /// </summary>
    public override PointArray GetVerticalBasePoints(Viewport viewport) {
        Point viewVec = Point.ZVector;
        Point viewNormal = viewport.Normal;

        if (!viewNormal.IsParallel(viewVec)) {
            GC.KeepAlive(this);
            return null;
        }

        ChainedItem item = get_ChainedItem(1);

        if (item != null) {
            Point itemZVec = Point.ZVector;
            if (item.Vector.IsParallel(itemZVec)) {
                PointArray points = new PointArray();

                Point vec1 = item.YVector;
                Point vec2 = item.Normal;

                // The two cross-section axes are ordered so vec1 has the larger or equal share
                // along global Y. With YVector (1,0,0) and Normal (0,1,0), 0 < 1 swaps them and
                // vec1 becomes Normal. This keeps the side points in the same order however the
                // section is rotated.
                if (System.Math.Abs(Point.YVector.ComponentsOfVector(vec1)) < System.Math.Abs(Point.YVector.ComponentsOfVector(vec2))) {
                    vec2 = item.YVector;
                    vec1 = item.Normal;
                }

                points.Add(item.Point);

                Point pt = item.GetSidePoint(vec1);
                points.Add(pt);
                pt = item.GetSidePoint(vec2);
                points.Add(pt);

                // The opposite sides use the negated axes, so the four side points go vec1, vec2,
                // -vec1, -vec2.
                Point negVec1 = -vec1;
                Point negVec2 = -vec2;

                pt = item.GetSidePoint(negVec1);
                points.Add(pt);

                pt = item.GetSidePoint(negVec2);
                points.Add(pt);

                pt = item.GetEdgePoint(0);
                points.Add(pt);
                pt = item.GetEdgePoint(1);
                points.Add(pt);
                pt = item.GetEdgePoint(2);
                points.Add(pt);
                pt = item.GetEdgePoint(3);
                points.Add(pt);

                GC.KeepAlive(this);
                return points;
            }
        }

        GC.KeepAlive(this);
        return null;
    }

    /// <summary>
    /// Copies this duct's per-viewport state from the source viewport to the copy, after the base
    /// class has copied its own. Backup runs before any collection changes.
    /// </summary>
    public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID) {
        base.CopyViewportInfo(sourceViewportID, copyViewportID);

        Backup(BackupHiddenLinesMode.Backup);

        // HideArea
        if (hideAreas != null) {
            // Any existing entry for the copy is removed first, so the Add below never meets a key
            // already present. If the source has no entry, the copy ends up with none at all.
            if (hideAreas.ContainsKey(copyViewportID)) {
                hideAreas.Remove(copyViewportID);
            }

            if (hideAreas.ContainsKey(sourceViewportID)) {
                // The copy receives the Clone() result rather than the source's own instance.
                hideAreas.Add(copyViewportID, hideAreas[sourceViewportID].Clone());
            }
        }

        // PurposeMark
        if (purposeMarkPoints != null) {
            if (purposeMarkPoints.ContainsKey(copyViewportID)) {
                purposeMarkPoints.Remove(copyViewportID);
            }

            if (purposeMarkPoints.ContainsKey(sourceViewportID)) {
                // Purpose mark points follow the same rule: drop any stale target entry, then
                // clone the source's entry if it has one.
                purposeMarkPoints.Add(copyViewportID, purposeMarkPoints[sourceViewportID].Clone());
            }
        }

        // Section mark membership mirrors the source. The copy is added when the source shows the
        // mark and removed when it does not, with Contains checks so that an entry is never added
        // twice.
        if (ductSectionMarkViews != null) {
            if (ductSectionMarkViews.Contains(sourceViewportID)) {
                if (!ductSectionMarkViews.Contains(copyViewportID)) {
                    ductSectionMarkViews.Add(copyViewportID);
                }
            } else {
                if (ductSectionMarkViews.Contains(copyViewportID)) {
                    ductSectionMarkViews.Remove(copyViewportID);
                }
            }
        }

        GC.KeepAlive(this);
    }
}
