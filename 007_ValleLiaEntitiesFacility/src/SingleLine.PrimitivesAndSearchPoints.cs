/*
 * Keeps a single-line route entity consistent when entities and viewports are copied, and builds
 * its drawing and search output. ReplacedEntityID and CopyViewportInfo remap the shared OnLineIDs,
 * markHideViewIDs and singleMarkOffsets state. IsDraw and GetPrimitives read that state to decide
 * what to draw. GetPrimitives chooses between a neck-route mark, a view-aligned drawing and a
 * line-area drawing. The line-area drawing is trimmed or extended to the edge of an attached cell,
 * gets cut marks and flow marks, and falls back to a square-plus point at StartPoint. The private
 * helpers compute the cell-edge points and test them against the hide areas of the on-line
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Color = System.Drawing.Color;

namespace ValleLia.Entities.Facility;

/// <summary>
/// <para>
/// This entity represents a "route line", which is a centre line of a continuous route drawn as a single line, and is an implementation interface of <see cref="IRoute" />.
/// </para>
/// </summary>
public partial class SingleLine : FacilityEntity, IRoute
{
    /// <summary>
    /// Implements <see cref="M:ValleLia.Databases.DbEntity.ReplacedEntityID(ValleLia.Databases.ReplacedInformation)" />.
    /// </summary>
    /// <param name="info">The replaced information in copy-creating entity IDs / Viewport IDs.</param>
    /// <remarks>
    /// <para>
    /// In this class,  <paramref name="info" /> uses to copy <see cref="P:ValleLia.Entities.Facility.SingleLine.OnLineIDs" />, <see cref="F:ValleLia.Entities.Facility.SingleLine.markHideViewIDs" />, and <see cref="F:ValleLia.Entities.Facility.SingleLine.singleMarkOffsets" />.
    /// </para>
    /// <para>
    /// An implementation deletes it when a pair cannot be found from <paramref name="info" />.
    /// </para>
    /// </remarks>
    public override void ReplacedEntityID(ReplacedInformation info)
    {
        int i;
        int count;
        base.ReplacedEntityID(info);
        // Each ID in OnLineIDs is rewritten through info.Dictionary, and IDs with no entry are
        // removed. The decrement, count decrement and increment in the removal branch leave i
        // unchanged, so the element that shifts into slot i is checked next.
        if (OnLineIDs != null)
        {
            i = 0;
            count = OnLineIDs.Count;
            while (i < count)
            {
                if (info.Dictionary.ContainsKey(OnLineIDs[i]))
                {
                    OnLineIDs[i] = info.Dictionary[OnLineIDs[i]];
                    i++;
                    continue;
                }
                OnLineIDs.RemoveAt(i);
                i--;
                count--;
                i++;
            }
        }
        // Hidden-mark viewport IDs are remapped in the same way. A null list is left null, while
        // singleMarkOffsets below is always replaced with a new dictionary.
        if (markHideViewIDs != null)
        {
            bool sourceHidden = false;
            for (i = 0; i < markHideViewIDs.Count; i++)
            {
                // The source test uses the ID as it was before remapping, so a viewport that is
                // both copied and remapped is still seen as hidden.
                if (markHideViewIDs[i] == info.CopyViewportID)
                {
                    sourceHidden = true;
                }
                if (info.Dictionary.ContainsKey(markHideViewIDs[i]))
                {
                    markHideViewIDs[i] = info.Dictionary[markHideViewIDs[i]];
                    continue;
                }
                markHideViewIDs.RemoveAt(i);
                i--;
            }
            // A zero CopyViewportID means no viewport was copied, so the same-name viewports keep
            // whatever the remapping left.
            if (info.CopyViewportID != 0)
            {
                if (sourceHidden)
                {
                    // When the copied viewport hid the mark, every non-zero same-name viewport
                    // also hides it, and Contains keeps the list free of duplicates.
                    foreach (uint viewportSameNameID in info.ViewportSameNameIDs)
                    {
                        if (viewportSameNameID != 0 && !markHideViewIDs.Contains(viewportSameNameID))
                        {
                            markHideViewIDs.Add(viewportSameNameID);
                        }
                    }
                }
                else
                {
                    // When the copied viewport showed the mark, every occurrence of each same-name
                    // viewport is removed. The loop runs backwards so RemoveAt does not skip
                    // entries.
                    foreach (uint viewportSameNameID2 in info.ViewportSameNameIDs)
                    {
                        if (viewportSameNameID2 == 0)
                        {
                            continue;
                        }
                        for (i = markHideViewIDs.Count - 1; i >= 0; i--)
                        {
                            if (markHideViewIDs[i] == viewportSameNameID2)
                            {
                                markHideViewIDs.RemoveAt(i);
                            }
                        }
                    }
                }
            }
        }
        // A new dictionary is built instead of editing singleMarkOffsets, because keys change and
        // the collection is being enumerated. Offsets whose viewport has no mapping are dropped.
        Dictionary<uint, Point> dictionary = new Dictionary<uint, Point>();
        if (singleMarkOffsets != null && singleMarkOffsets.Count > 0)
        {
            bool hasCopiedOffset = false;
            Point point = default(Point);
            foreach (uint key in singleMarkOffsets.Keys)
            {
                // This lookup does not depend on the loop key; it only records the offset of the
                // copied viewport, if one exists, while the keys are walked.
                if (singleMarkOffsets.ContainsKey(info.CopyViewportID))
                {
                    point = singleMarkOffsets[info.CopyViewportID];
                    hasCopiedOffset = true;
                }
                if (info.Dictionary.ContainsKey(key))
                {
                    Point value = singleMarkOffsets[key];
                    dictionary.Add(info.Dictionary[key], value);
                }
            }
            // The offset found for the copied viewport is assigned to every non-zero same-name
            // viewport, overwriting any remapped value. Without such an offset, those viewports
            // lose their entries.
            if (info.CopyViewportID != 0)
            {
                if (hasCopiedOffset)
                {
                    foreach (uint viewportSameNameID3 in info.ViewportSameNameIDs)
                    {
                        if (viewportSameNameID3 != 0)
                        {
                            dictionary[viewportSameNameID3] = point;
                        }
                    }
                }
                else
                {
                    foreach (uint viewportSameNameID4 in info.ViewportSameNameIDs)
                    {
                        if (viewportSameNameID4 != 0 && dictionary.ContainsKey(viewportSameNameID4))
                        {
                            dictionary.Remove(viewportSameNameID4);
                        }
                    }
                }
            }
        }
        // After this line the field is never null, even when it started null or empty.
        singleMarkOffsets = dictionary;
    }

    /// <summary>
    /// Gets the gruop's search keyword sort key analogous to it of drawing.
    /// </summary>
    /// <returns>Gets the gruop's search keyword.</returns>
    public override string GetExpSelGroup() => EntityType;

    /// <summary>
    /// Gets the item's search keyword sort key analogous to it of drawing.
    /// </summary>
    /// <returns>Gets the item's search keyword.</returns>
    public override string GetExpSelItem()
    {
        string entityType = EntityType;
        // An item key from the first route takes priority. Without a route, the key is the entity
        // type followed by a backslash.
        FacilityEntity firstRoute = GetFirstRoute();
        if (firstRoute != null)
        {
            string expSelItem = firstRoute.GetExpSelItem();
            // GC.KeepAlive keeps this instance reachable until after the call it follows; the same
            // pattern closes most paths in this class.
            GC.KeepAlive(this);
            return expSelItem;
        }
        string result = entityType + "\\";
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// <para>
    /// It returns whether this entity is drawing target or not.
    /// </para>
    /// </summary>
    /// <param name="drawingSurface">The  interface of Drawing Action. It is necessary to consider a segment maker</param>
    /// <returns><c>true</c> if this entity is drawn; otherwise <c>false</c>.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsDraw(IDrawingSurface drawingSurface)
    {
        if (!base.IsDraw(drawingSurface))
        {
            return false;
        }
        // A line with no on-line entities is never drawn. In center-line mode any on-line entity
        // is enough.
        if (OnLineIDs != null && OnLineIDs.Count != 0)
        {
            if (CenterLineMode)
            {
                return true;
            }
            bool result = false;
            // Otherwise at least one on-line entity must be a route with more than one chained
            // item that can be drawn as a single line on this surface.
            for (int i = 0; i < OnLineIDs.Count; i++)
            {
                FacilityEntity facilityEntity = FindEntity(OnLineIDs[i]) as FacilityEntity;
                if (facilityEntity != null && facilityEntity.IsRoute() && facilityEntity.ChainedItems.Count > 1 && facilityEntity.canSingleDepiction(drawingSurface))
                {
                    result = true;
                    break;
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// <para>
    /// Returns the graphic primitives to represent this entity.
    /// </para>
    /// </summary>
    /// <param name="drawingSurface">The interface of Drawing Action.</param>
    /// <param name="thisNode">The container node of this entity.</param>
    /// <param name="clipCheck">Indicate an area outside the clip area to be removed. If <c>True</c>, removes it.</param>
    /// <param name="clipped">On return, indicate whether or not an area is removed by the clipping. If <c>True</c>, removed.</param>
    /// <returns>
    /// <para>
    /// The container of graphic primitives.
    /// </para>
    /// </returns>
    public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode, [MarshalAs(UnmanagedType.U1)] bool clipCheck,
        ref bool clipped)
    {
        List<LineArea> list = null;
        // Center-line mode yields no primitives here even though IsDraw returns true for it.
        if (CenterLineMode)
        {
            return null;
        }
        if (!canSingleDepiction(drawingSurface))
        {
            return null;
        }
        // Every path that draws something needs at least one on-line entity, and otherwise null is
        // returned.
        if (OnLineIDs != null && OnLineIDs.Count != 0)
        {
            bool flowHidden = false;
            if (drawingSurface != null)
            {
                // flowHidden is computed once and later applied to every flow-mark primitive added
                // on the paths below.
                flowHidden = IsFlowDispHide(drawingSurface);
            }
            // When there is a neck route, a Pipe or Duct supplies its own single-neck primitives.
            // An empty result from either, or a neck route of another type, falls back to one
            // square-plus point at StartPoint under the key "point".
            FacilityEntity neckRoute = GetNeckRoute();
            if (neckRoute != null)
            {
                Pipe pipe = neckRoute as Pipe;
                if (pipe != null)
                {
                    Primitives.Primitives primitives = pipe.GetPrimitivesSingleNeck(drawingSurface, clipCheck);
                    if (primitives != null && primitives.Count > 0)
                    {
                        GC.KeepAlive(this);
                        return primitives;
                    }
                }
                Duct duct = neckRoute as Duct;
                if (duct != null)
                {
                    Primitives.Primitives primitives = duct.GetPrimitivesSingleNeck(drawingSurface, clipCheck);
                    if (primitives != null && primitives.Count > 0)
                    {
                        GC.KeepAlive(this);
                        return primitives;
                    }
                }
                Primitives.Primitives primitives2 = new Primitives.Primitives();
                ValleLia.Primitives.Point point = new ValleLia.Primitives.Point();
                point.Location = StartPoint;
                point.Type = PointMark.Type.SquarePlus;
                point.PenWidth = 1;
                point.HideShowPart = true;
                primitives2.Add("point", point);
                GC.KeepAlive(this);
                return primitives2;
            }
            // The view direction in model space is the Z vector taken through the reverse
            // transform. A route parallel to it is seen end-on and gets the vertical drawing.
            Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
            Point zVector = Point.ZVector;
            Point vector = Vector;
            Point p = zVector * transformReverseMatrix;
            if (vector.IsParallel(p))
            {
                Primitives.Primitives primitivesVirtical = GetPrimitivesVirtical(drawingSurface);
                if (primitivesVirtical != null)
                {
                    // In the vertical case the flow mark uses the full StartPoint to EndPoint
                    // line. It is skipped when the two points are near each other, because that
                    // line would have no direction.
                    if (drawingSurface.IsNeedFlow && IsFlowDisp() && !CenterLineMode)
                    {
                        Point e = EndPoint;
                        Point s = StartPoint;
                        Line line = new Line(s, e);
                        if (!line.S.IsNear(line.E))
                        {
                            Primitives.Primitives flowDispPrimitive = GetFlowDispPrimitive(line, drawingSurface);
                            if (flowDispPrimitive != null)
                            {
                                // In zone check mode every flow primitive takes the check colour
                                // found at the middle of its line, both as pen colour and as CG
                                // colour.
                                if (CheckModeSetting.IsZoneCheckMode())
                                {
                                    Point middle = line.Middle;
                                    Color displayCheckColor = GetDisplayCheckColor(middle);
                                    foreach (ValleLia.Primitives.Primitive value in flowDispPrimitive.Values)
                                    {
                                        value.SetPenColor(displayCheckColor);
                                        value.SetCGColor(displayCheckColor);
                                    }
                                }
                                if (flowHidden)
                                {
                                    SetHideAreaMode(flowDispPrimitive);
                                }
                                foreach (string key in flowDispPrimitive.Keys)
                                {
                                    primitivesVirtical.Add(key, flowDispPrimitive[key]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null vertical result becomes an empty container, so cover areas can still
                    // be added. This path returns without cut marks, flow runs or the aperture
                    // cross mark.
                    primitivesVirtical = new Primitives.Primitives();
                }
                GetCoverAreaPrimitives(drawingSurface, clipCheck, primitivesVirtical);
                return primitivesVirtical;
            }
            // clippedResult is filled by GetAllLineAreas and is later used to find out whether
            // clipping split the line.
            ViewportClipBox.ClipLineResultList clippedResult = null;
            list = GetAllLineAreas(drawingSurface, clipCheck, ref clipped, ref clippedResult);
            Point p2 = Point.ZVector;
            Point vector2 = Vector;
            // Trimming is tested against the world Z vector, not the view direction used above.
            // This also ensures that the plane normal built in
            // GetPrimitives_GetCellExtraLinePoints is non-zero.
            if (!vector2.IsParallel(p2))
            {
                GetPrimitives_TrimmingCellExtraLine(isStartEdge: true, drawingSurface, ref list);
                GetPrimitives_TrimmingCellExtraLine(isStartEdge: false, drawingSurface, ref list);
            }
            bool isFlexible = IsFlexibleDuct();
            // Cut marks are computed from the trimmed area list and merged into the line
            // primitives after they are built.
            Primitives.Primitives primitivesCutMark = GetPrimitivesCutMark(drawingSurface, list);
            bool flowMarked = true;
            // The builders report through flowMarked whether they already placed a flow mark. It
            // starts true, so it only becomes false if the chosen builder sets it false.
            Primitives.Primitives primitives3 = (isFlexible ? GetPrimitivesSingleLineFlexible(base.ID, list, drawingSurface, clipCheck, ref flowMarked) : GetPrimitivesSingleLineNormal(list, drawingSurface, ref flowMarked));
            if (primitivesCutMark != null)
            {
                foreach (string key2 in primitivesCutMark.Keys)
                {
                    primitives3.Add(key2, primitivesCutMark[key2]);
                }
            }
            // The flow mark is added here only when the line primitives did not already report it,
            // shown by flowMarked staying false.
            if (!flowMarked && drawingSurface.IsNeedFlow && IsFlowDisp() && list.Count > 0)
            {
                ExpandRouteInfo expandRouteInfo = GetExpandRouteInfo();
                if (expandRouteInfo != null)
                {
                    // A near-zero length is replaced by 1.0. For example, with L = 0 and point P,
                    // the flow line runs from P - 0.5·UpperVector to P + 0.5·UpperVector.
                    if (Calc.IsNearZero(expandRouteInfo.L))
                    {
                        expandRouteInfo.L = 1.0;
                    }
                    Point point2 = expandRouteInfo.UpperVector * expandRouteInfo.L / 2.0;
                    Point point3 = expandRouteInfo.Point + point2;
                    Point point4 = expandRouteInfo.UpperVector * expandRouteInfo.L / 2.0;
                    Point point5 = expandRouteInfo.Point - point4;
                    Line line2 = new Line(point5, point3);
                    // With clipping active and clippedResult not reporting ContainsSW(0), the
                    // areas are split into runs and each run gets its own flow mark. Otherwise the
                    // single line from the expand-route info is used.
                    if (clipCheck && !clippedResult.ContainsSW(0))
                    {
                        int runNo = 0;
                        int i = 0;
                        if (0 < list.Count)
                        {
                            // Each outer pass walks one run. A run ends after the first area whose
                            // normalised clip flag is 2 or 3. For example, flags [0, 2, 0, 0] give
                            // the runs {0, 1} and {2, 3}.
                            do
                            {
                                int spanIndex = i;
                                int firstSpan = -1;
                                int lastSpan = -1;
                                if (i < list.Count)
                                {
                                    int clipFlag;
                                    do
                                    {
                                        // Flags above 10 are reduced by 10 before the test, so 12
                                        // ends a run just as 2 does.
                                        clipFlag = list[spanIndex].ClipFlag;
                                        if (clipFlag > 10)
                                        {
                                            clipFlag -= 10;
                                        }
                                        // A run's span covers SingleLine areas, and also Hide
                                        // areas with flag 0 that are neither the run's first area
                                        // nor the list's last area.
                                        if (list[spanIndex].Type == LineArea.LineType.SingleLine || (list[spanIndex].Type == LineArea.LineType.Hide && spanIndex != i && spanIndex != list.Count - 1 && clipFlag == 0))
                                        {
                                            firstSpan = ((firstSpan >= 0) ? firstSpan : spanIndex);
                                            lastSpan = spanIndex;
                                        }
                                        spanIndex++;
                                    }
                                    while (clipFlag != 2 && clipFlag != 3 && spanIndex < list.Count);
                                }
                                i = spanIndex;
                                // If a run has no span, a Hide area at either end of the whole
                                // list supplies one. When both ends are Hide, the span covers the
                                // whole list.
                                if (firstSpan < 0 && lastSpan < 0)
                                {
                                    if (list[0].Type == LineArea.LineType.Hide)
                                    {
                                        firstSpan = 0;
                                        lastSpan = (list[list.Count - 1].Type == LineArea.LineType.Hide) ? (list.Count - 1) : 0;
                                    }
                                    else if (list[list.Count - 1].Type == LineArea.LineType.Hide)
                                    {
                                        firstSpan = list.Count - 1;
                                        lastSpan = list.Count - 1;
                                    }
                                }
                                // Without any span, line2 keeps the endpoints it already has.
                                if (firstSpan >= 0 && lastSpan >= 0)
                                {
                                    line2.S = list[firstSpan].S;
                                    line2.E = list[lastSpan].E;
                                }
                                Primitives.Primitives flowDispPrimitive2 = GetFlowDispPrimitive(line2, drawingSurface);
                                if (flowDispPrimitive2 != null)
                                {
                                    if (CheckModeSetting.IsZoneCheckMode())
                                    {
                                        Point middle2 = line2.Middle;
                                        Color displayCheckColor2 = GetDisplayCheckColor(middle2);
                                        foreach (ValleLia.Primitives.Primitive value2 in flowDispPrimitive2.Values)
                                        {
                                            value2.SetPenColor(displayCheckColor2);
                                            value2.SetCGColor(displayCheckColor2);
                                        }
                                    }
                                    if (flowHidden)
                                    {
                                        SetHideAreaMode(flowDispPrimitive2);
                                    }
                                    foreach (string key3 in flowDispPrimitive2.Keys)
                                    {
                                        // The first run keeps the flow keys unchanged. Later runs
                                        // append their run number, so a key k becomes k + "1" for
                                        // the second run, which keeps keys from different runs
                                        // apart.
                                        if (runNo == 0)
                                        {
                                            primitives3.Add(key3, flowDispPrimitive2[key3]);
                                        }
                                        else
                                        {
                                            primitives3.Add(key3 + runNo, flowDispPrimitive2[key3]);
                                        }
                                    }
                                }
                                runNo++;
                            }
                            while (i < list.Count);
                        }
                    }
                    else
                    {
                        // Without run splitting, a single flow mark is placed on the line built
                        // from the expand-route info.
                        Primitives.Primitives flowDispPrimitive3 = GetFlowDispPrimitive(line2, drawingSurface);
                        if (flowDispPrimitive3 != null)
                        {
                            if (CheckModeSetting.IsZoneCheckMode())
                            {
                                Point middle3 = line2.Middle;
                                Color displayCheckColor3 = GetDisplayCheckColor(middle3);
                                foreach (ValleLia.Primitives.Primitive value3 in flowDispPrimitive3.Values)
                                {
                                    value3.SetPenColor(displayCheckColor3);
                                    value3.SetCGColor(displayCheckColor3);
                                }
                            }
                            if (flowHidden)
                            {
                                SetHideAreaMode(flowDispPrimitive3);
                            }
                            foreach (string key4 in flowDispPrimitive3.Keys)
                            {
                                primitives3.Add(key4, flowDispPrimitive3[key4]);
                            }
                        }
                    }
                }
            }
            // When nothing was produced, the line can be drawn singly and the surface has no hide
            // areas, a square-plus point at StartPoint is the placeholder.
            if (primitives3.Count == 0 && canSingleDepiction(drawingSurface) && !ContainsHideAreas(drawingSurface))
            {
                ValleLia.Primitives.Point point6 = new ValleLia.Primitives.Point();
                Point point7 = (point6.Location = StartPoint);
                point6.Type = PointMark.Type.SquarePlus;
                point6.PenWidth = 1;
                point6.HideShowPart = true;
                primitives3.Add("point", point6);
            }
            // Cover areas and aperture cross marks are added last, so they are drawn over every
            // primitive built above, and the clipped flag returned by GetAllLineAreas is passed
            // on.
            GetCoverAreaPrimitives(drawingSurface, clipCheck, primitives3);
            GetCheckApertureCrossMarkPrimitives(drawingSurface, clipped, primitives3);
            return primitives3;
        }
        GC.KeepAlive(this);
        return null;
    }

    /// <summary>
    /// Gets the container of graphic primitives to represent this entity.
    /// </summary>
    /// <param name="drawingSurface">The interface of Drawing Action.</param>
    /// <param name="thisNode">The container node of this entity.</param>
    /// <returns>The container of graphic primitives.</returns>
    public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode)
    {
        bool clipped = false;
        // Without a clipping argument, this overload does not clip and discards the clipped
        // result.
        return GetPrimitives(drawingSurface, ref thisNode, false, ref clipped);
    }

    /// <summary>
    /// Gets the container of graphic primitives to represent this entity.
    /// </summary>
    /// <param name="drawingSurface">The interface of Drawing Action.</param>
    /// <returns>The container of graphic primitives.</returns>
    public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
    {
        ContainerNode thisNode = null;
        // Without a container node, a null node is passed through the overloads.
        return GetPrimitives(drawingSurface, ref thisNode);
    }

    /// <summary>
    /// It copies information on display state of viewport from copy origin viewport to copy place viewport.
    /// </summary>
    /// <param name="sourceViewportID">The copy origin viewport ID.</param>
    /// <param name="copyViewportID">The copy place viewport ID.</param>
    public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
    {
        base.CopyViewportInfo(sourceViewportID, copyViewportID);
        // The hidden-line state is backed up before the mark-hiding list is changed.
        Backup(BackupHiddenLinesMode.Copyed);
        // The copy viewport takes over the hidden-mark state of the source viewport. It is added
        // if the source hides the mark, and removed if the source shows it. A null list leaves
        // everything unchanged.
        if (markHideViewIDs != null && markHideViewIDs.Contains(sourceViewportID))
        {
            if (!markHideViewIDs.Contains(copyViewportID))
            {
                AddHideMarkView(copyViewportID);
            }
        }
        else if (markHideViewIDs != null && markHideViewIDs.Contains(copyViewportID))
        {
            RemoveHideMarkView(copyViewportID);
        }
    }

    /// <summary>
    /// Gets the cells' searching points to create the graphic, so that begin the aiming gesture.
    /// </summary>
    /// <param name="drawingSurface">The interface of Drawing Action.</param>
    /// <returns>The search points, or <c>null</c> when there are none.</returns>
    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
    {
        // Search points exist only on plane surfaces.
        if (drawingSurface.Type != DrawingSurfaceType.Plane)
        {
            GC.KeepAlive(this);
            return null;
        }
        // An entity with on-line IDs returns an empty SearchPoints, not null, so callers can tell
        // it apart from one with no on-line entities.
        if (OnLineIDs != null && OnLineIDs.Count != 0)
        {
            return new SearchPoints();
        }
        GC.KeepAlive(this);
        return null;
    }

    /// <summary>
    /// Adjusts the first area (start edge) or last area (end edge) of areaList to the edge of an
    /// attached cell. Index 0 of the computed pair is the route edge point and index 1 is the cell
    /// crossing, both already projected. Any result other than two points leaves the list
    /// unchanged.
    /// </summary>
    private void GetPrimitives_TrimmingCellExtraLine([MarshalAs(UnmanagedType.U1)] bool isStartEdge, IDrawingSurface drawingSurface, ref List<LineArea> areaList)
    {
        if (areaList.Count == 0)
        {
            GC.KeepAlive(this);
            return;
        }
        bool isRev = false;
        ValleLia.Math.PointArray primitives_GetCellExtraLinePoints = GetPrimitives_GetCellExtraLinePoints(isStartEdge, areaList, drawingSurface, ref isRev);
        if (primitives_GetCellExtraLinePoints.Count != 2)
        {
            GC.KeepAlive(this);
            return;
        }
        // A reversed crossing lies against the outward direction, so the boundary between the edge
        // area and its neighbour moves onto the crossing, unless the crossing lies on a hide area.
        if (isRev)
        {
            Point p = primitives_GetCellExtraLinePoints[1];
            if (!IsOnLineXYHideArea(p, drawingSurface))
            {
                if (isStartEdge)
                {
                    List<LineArea> list = areaList;
                    list[0].E = p;
                    if (areaList.Count >= 2)
                    {
                        List<LineArea> list2 = areaList;
                        list2[1].S = p;
                    }
                }
                else
                {
                    List<LineArea> list3 = areaList;
                    int index = areaList.Count - 1;
                    list3[index].S = p;
                    if (areaList.Count >= 2)
                    {
                        List<LineArea> list4 = areaList;
                        int index2 = areaList.Count - 2;
                        list4[index2].E = p;
                    }
                }
            }
        }
        else
        {
            // Otherwise a new SingleLine area with ID 0 is added from the crossing to the edge
            // point (start) or from the edge point to the crossing (end). The loop stops before
            // the last area, so with a single area nothing is added.
            Point point2 = primitives_GetCellExtraLinePoints[0];
            int i = 0;
            for (int lastIndex = areaList.Count - 1; i < lastIndex; i++)
            {
                if (areaList[i].Type != LineArea.LineType.SingleLine)
                {
                    continue;
                }
                // The hide-area test here checks the edge point, unlike the reversed case, which
                // checks the crossing.
                if (!IsOnLineXYHideArea(point2, drawingSurface))
                {
                    LineArea lineArea = new LineArea();
                    lineArea.Type = LineArea.LineType.SingleLine;
                    lineArea.ID = 0u;
                    if (isStartEdge)
                    {
                        Point p2 = primitives_GetCellExtraLinePoints[1];
                        lineArea.S = p2;
                        Point p3 = primitives_GetCellExtraLinePoints[0];
                        lineArea.E = p3;
                        areaList.Insert(0, lineArea);
                    }
                    else
                    {
                        Point p4 = primitives_GetCellExtraLinePoints[0];
                        lineArea.S = p4;
                        Point p5 = primitives_GetCellExtraLinePoints[1];
                        lineArea.E = p5;
                        areaList.Add(lineArea);
                    }
                }
                break;
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns the projected route edge point and the nearest crossing with the attached cell's
    /// edge shape, or an empty array when any condition fails. isReverse is written only when two
    /// points are returned.
    /// </summary>
    private ValleLia.Math.PointArray GetPrimitives_GetCellExtraLinePoints([MarshalAs(UnmanagedType.U1)] bool isStartEdge, List<LineArea> areaList, IDrawingSurface drawingSurface, ref bool isReverse)
    {
        List<ContainerNode> doubleContainerNodes = GetDoubleContainerNodes();
        if (doubleContainerNodes.Count == 0)
        {
            GC.KeepAlive(this);
            return new ValleLia.Math.PointArray();
        }
        FacilityEntity facilityEntity = null;
        ContainerNode containerNode;
        // The start edge uses the parent of the first double container node. The end edge uses the
        // first branch of the last node that resolves to a FacilityEntity.
        if (isStartEdge)
        {
            containerNode = doubleContainerNodes[0];
            if (containerNode.Parent == null)
            {
                GC.KeepAlive(this);
                return new ValleLia.Math.PointArray();
            }
            facilityEntity = FindEntity(containerNode.Parent.ID) as FacilityEntity;
        }
        else
        {
            containerNode = doubleContainerNodes[doubleContainerNodes.Count - 1];
            if (containerNode.Parent == null)
            {
                GC.KeepAlive(this);
                return new ValleLia.Math.PointArray();
            }
            for (int i = 0; i < containerNode.BranchNodeCount; i++)
            {
                facilityEntity = FindEntity(containerNode.get_Branch(i).ID) as FacilityEntity;
                if (facilityEntity != null)
                {
                    break;
                }
            }
        }
        // The neighbour must be a drawable, single-depictable Cell that is not a design symbol.
        // Its primitives must contain "EdgeRectangle" or "EdgeCircle", and that shape is the one
        // intersected.
        if (containerNode != null && facilityEntity != null && !facilityEntity.IsDesignSymbol() && facilityEntity.IsDraw(drawingSurface) && facilityEntity.canSingleDepiction(drawingSurface) && typeof(Cell).IsInstanceOfType(facilityEntity))
        {
            Cell cell = (Cell)facilityEntity;
            if (cell.ChainedItems == null)
            {
                GC.KeepAlive(this);
                return new ValleLia.Math.PointArray();
            }
            Primitives.Primitives primitives = cell.GetPrimitives(drawingSurface);
            if (!primitives.Contains("EdgeRectangle") && !primitives.Contains("EdgeCircle"))
            {
                return new ValleLia.Math.PointArray();
            }
            Point point;
            Point p;
            // The reference point is the route end, or the outer end of a SingleLine area at that
            // end if there is one. p points outward: the reverse of Vector at the start and Vector
            // at the end.
            if (isStartEdge)
            {
                point = StartPoint;
                if (areaList.Count != 0 && areaList[0].Type == LineArea.LineType.SingleLine)
                {
                    point = areaList[0].S;
                }
                p = -Vector;
            }
            else
            {
                point = EndPoint;
                if (areaList.Count != 0 && areaList[areaList.Count - 1].Type == LineArea.LineType.SingleLine)
                {
                    point = areaList[areaList.Count - 1].E;
                }
                p = Vector;
            }
            Point a = p.UnitVectorXY();
            ValleLia.Math.PointArray pointArray;
            if (primitives.Contains("EdgeRectangle"))
            {
                Primitives.Rectangle rectangle = primitives["EdgeRectangle"] as Primitives.Rectangle;
                if (rectangle == null)
                {
                    GC.KeepAlive(this);
                    return new ValleLia.Math.PointArray();
                }
                ValleLia.Math.Rectangle rectangle2 = rectangle.Shape;
                Point p2 = point + p;
                // The intersection is taken on the line from the reference point one step along p.
                pointArray = rectangle2.GetCrossPointOnEdgeLineProlongationSegmentXY(point, p2);
                // If that line misses the shape, the line from the cell base point to the
                // reference point is tried, and the ranking direction a then points from the
                // reference point toward the base point.
                if (pointArray.Count == 0)
                {
                    Point p3 = cell.BasePoint;
                    pointArray = rectangle2.GetCrossPointOnEdgeLineProlongationSegmentXY(p3, point);
                    a = (cell.BasePoint - point).UnitVectorXY();
                }
            }
            else
            {
                Primitives.Circle circle = primitives["EdgeCircle"] as Primitives.Circle;
                if (circle == null)
                {
                    GC.KeepAlive(this);
                    return new ValleLia.Math.PointArray();
                }
                ValleLia.Math.Circle circle2 = circle.Shape;
                Point p4 = point + p;
                pointArray = circle2.GetCrossPointXY(point, p4);
                if (pointArray.Count == 0)
                {
                    Point p5 = cell.BasePoint;
                    pointArray = circle2.GetCrossPointXY(p5, point);
                    a = (cell.BasePoint - point).UnitVectorXY();
                }
            }
            if (pointArray != null && pointArray.Count >= 1)
            {
                Point point2 = pointArray[0];
                // Among several crossings, the one with the smallest Point.Valvavan value of its
                // offset from the reference point against a is kept.
                double minProjection = Point.Valvavan(point2 - point, a);
                int i = 1;
                if (1 < pointArray.Count)
                {
                    do
                    {
                        double candidateProjection = Point.Valvavan(pointArray[i] - point, a);
                        if (candidateProjection < minProjection)
                        {
                            minProjection = candidateProjection;
                            point2 = pointArray[i];
                        }
                        i++;
                    }
                    while (i < pointArray.Count);
                }
                ValleLia.Math.Plane plane = default(ValleLia.Math.Plane);
                plane.Point = point;
                Point vector = Point.ZVector;
                // p × Z is horizontal and perpendicular to p, and p × (p × Z) is perpendicular to
                // both. This gives a plane through the reference point that contains the route
                // direction.
                Point a2 = Point.Cross(p, vector);
                Point a3 = Point.Cross(p, a2);
                Point normal = a3.UnitVector();
                plane.Normal = normal;
                // isReverse is set when Point.Valvavan of the crossing offset against the outward
                // direction p is negative.
                int isBehind = ((Point.Valvavan(point2 - point, p) < 0.0) ? 1 : 0);
                isReverse = isBehind != 0;
                // Both points are projected onto that plane with the Z vector as the projection
                // direction, so the XY crossing is placed at the route's height.
                ValleLia.Math.PointArray pointArray2 = new ValleLia.Math.PointArray();
                Point zVector = Point.ZVector;
                Point p6 = plane.Project(point, zVector);
                pointArray2.Add(p6);
                Point zVector2 = Point.ZVector;
                Point p7 = plane.Project(point2, zVector2);
                pointArray2.Add(p7);
                GC.KeepAlive(this);
                return pointArray2;
            }
            return new ValleLia.Math.PointArray();
        }
        GC.KeepAlive(this);
        return new ValleLia.Math.PointArray();
    }

    /// <summary>
    /// Returns true when the point lies, in XY, on a hide-area segment of any on-line entity that
    /// can be drawn singly on this surface. OnLineIDs must not be null; the only caller reaches
    /// here after checking that it is non-empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool IsOnLineXYHideArea(Point routeBaseEdgePoint, IDrawingSurface drawingSurface)
    {
        bool result = false;
        foreach (uint onLineID in OnLineIDs)
        {
            Databases.DbEntity dbEntity = FindEntity(onLineID);
            if (dbEntity == null)
            {
                continue;
            }
            FacilityEntity facilityEntity = dbEntity as FacilityEntity;
            if (facilityEntity == null || !facilityEntity.canSingleDepiction(drawingSurface))
            {
                continue;
            }
            // Hide areas are read for the surface's base viewport. Entities that are missing, not
            // single-depictable, or without a hide list are skipped.
            HideAreaList hideAreaList = GetHideAreaList(facilityEntity, drawingSurface.BaseViewportID);
            if (hideAreaList == null)
            {
                continue;
            }
            foreach (HideArea hideArea in hideAreaList.Areas)
            {
                Point e = hideArea.E;
                // The break leaves only the inner loop. Later entities are still checked, but
                // result stays true once it has been set.
                if (Line.IsOnLineXY(hideArea.S, e, routeBaseEdgePoint))
                {
                    result = true;
                    break;
                }
            }
        }
        GC.KeepAlive(this);
        return result;
    }
}
