/*
 * Builds the drawable primitives for one pipe or duct run between chained items 1 and 2 on a given
 * drawing surface. Control passes through a series of early exits: single depiction, a missing or
 * undefined parts item, a vertical neck, a segment with nothing visible, and a welded joint. After
 * those, the area-division call supplies clip pieces, zone colours and hide areas. End flanges or
 * parts, then flexible-duct marks and collars, move the two ends of realLine inward in that order,
 * and the body pieces and centre lines are drawn from the trimmed line. Section marks, the
 * single-depiction circle or the flow arrow, and the cover pipe are added last. All blocks write
 * into one primitives collection, so each block builds its own key prefix, and the caller's
 * thisNode may be replaced through the ref argument.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    using Circle = ValleLia.Primitives.Circle;
    using Color = System.Drawing.Color;
    using Line = ValleLia.Math.Line;
    using LinePrimitive = ValleLia.Primitives.Line;
    using Point = ValleLia.Math.Point;
    using Primitives = ValleLia.Primitives.Primitives;

    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        /// <summary>
        /// Builds the primitives for one pipe or duct segment between its two chained items
        /// (items[1] is the start, items[2] the end). When the parts item is missing, or has
        /// neither parts nor property data, the question-mark primitives are returned instead.
        /// </summary>
        public Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode, bool clipCheck, ref bool clipped, bool alwaysDouble)
        {
            // The collection returned on every path except the question-mark fallback. Blocks add
            // entries under their own key schemes, such as "S", "E_Hide0", "pipeS", "linemarkE2"
            // and "SectionMark1", so that entries from different steps keep apart.
            Primitives primitives = new Primitives();
            // When single depiction applies and a double drawing is not forced, nothing is drawn.
            // The only exception is a neck in a section view, which gets a dummy point so it can
            // still be picked.
            bool isSingle = canSingleDepiction(drawingSurface);
            // The method returns here whenever single depiction applies and alwaysDouble is false.
            // So whenever isSingle is true further down, alwaysDouble was true, and that is the
            // only case in which the single-depiction block near the end can run. The dummy
            // circles of the vertical-neck branch, by contrast, are added only when isSingle is
            // false.
            if (isSingle && !alwaysDouble)
            {
                ChainedItem itemSW1 = items[1];
                // itemSW1 is checked for null before its Point is read. A section neck without a
                // start item returns the empty collection.
                if (drawingSurface.Type == DrawingSurfaceType.Section && IsNeck() && itemSW1 != null)
                {
                    primitives.Add("point", GetDummyPointPrimitive(itemSW1.Point));
                }
                return primitives;
            }
            // GetPartsItem may give null. In that case, and when either end item is missing,
            // control reaches the question-mark primitives at the very end of the method.
            PartsItem partsItem = GetPartsItem();
            // A parts item with no parts and only empty property data counts as undefined and
            // falls through to the question-mark primitives at the end.
            if (partsItem != null && (partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas()))
            {
                ChainedItem itemSW1 = items[1];
                ChainedItem itemSW2 = items[2];
                if (itemSW1 != null && itemSW2 != null)
                {
                    // The reverse transform maps screen directions into model space. Applied to
                    // the Z vector, it gives the viewing direction in model coordinates.
                    // reverseCross keeps that direction and is used only as an argument to
                    // AddPrimitivesClipMarks in both body loops.
                    Matrix transformMatrix = drawingSurface.TransformReverseMatrix;
                    Point reverseCross = Point.ZVector * transformMatrix;
                    // A neck running vertically to the view is drawn as a dummy point and, in
                    // double depiction, a dummy circle. The point sits on the end that is not the
                    // connected one.
                    if (IsVerticalNeck(drawingSurface, itemSW1, itemSW2))
                    {
                        // Here primitives is still empty, so replacing it with the overlap cross
                        // loses nothing. The dummy point and circle below are then added on top of
                        // the cross set.
                        if (IsInversionRoute(itemSW1, itemSW2))
                        {
                            if (!IsWeldConnect())
                            {
                                primitives = GetOverLapCrossPrimitives(drawingSurface);
                            }
                        }

                        // The rule depends only on the start item. If the start is connected, the
                        // mark goes on the end point. Otherwise it goes on the start point,
                        // whether or not the end is connected.
                        if (itemSW1.ConnectEnd)
                        {
                            primitives.Add("point", GetDummyPointPrimitive(itemSW2.Point));
                            if (!isSingle)
                            {
                                primitives.Add("circle", GetDummyCirclePrimitive(itemSW2));
                            }
                        }
                        else
                        {
                            primitives.Add("point", GetDummyPointPrimitive(itemSW1.Point));
                            if (!isSingle)
                            {
                                primitives.Add("circle", GetDummyCirclePrimitive(itemSW1));
                            }
                        }
                        // Returning here means a vertical neck never gets flanges, a body, centre
                        // lines, section marks, a flow arrow or a cover pipe.
                        return primitives;
                    }
                    // realLine is trimmed later by flanges, parts and collars. line keeps the
                    // original end points so centre lines can be drawn to the true ends. areaLine
                    // is used only for the zone and clip split.
                    Line realLine = new Line(itemSW1.Point, itemSW2.Point);
                    // Three separate Line values are built from the same points. Moving realLine's
                    // ends later therefore leaves line and areaLine where they were.
                    Line line = new Line(itemSW1.Point, itemSW2.Point);
                    Line areaLine = new Line(itemSW1.Point, itemSW2.Point);
                    // All these outputs may stay null after the division call, and each later use
                    // of zoneLines, hideAreaList and cgColors checks for null first. cgColors is
                    // read by clip-piece index, for example cgColors[clipNo], so it is relied on
                    // to hold one colour per entry of clipLines. list is handed on unchanged to
                    // AddPrimitivesClipMarks.
                    ZoneLines zoneLines = null;
                    HideAreaList hideAreaList = null;
                    ViewportClipBox.ClipLineResultList clipLines = null;
                    bool isDivHideArea = false;
                    List<Color> cgColors = null;
                    List<int> list = null;

                    // Fills clipLines, zone lines, hide areas and per-segment colours. A false
                    // result means nothing of this segment is visible, so the empty collection is
                    // returned.
                    bool getPrimitives_RouteAreaDivisionInformation = this.GetPrimitives_RouteAreaDivisionInformation(drawingSurface, areaLine, clipCheck, ref clipLines, ref isDivHideArea, ref clipped, ref zoneLines, ref hideAreaList, ref cgColors, ref list);
                    // Code after this point calls clipLines.ContainsSW and indexes clipLines
                    // without a null check. A true result is therefore relied on to leave
                    // clipLines filled.
                    if (!getPrimitives_RouteAreaDivisionInformation)
                    {
                        return primitives;
                    }

                    // Each end colour comes from the zone its end point lies in. It stays
                    // Color.Empty when there are no zone lines, and an empty colour is never
                    // applied to a primitive below.
                    Color colorSW1 = default(Color);

                    if (zoneLines != null)
                    {
                        // The check-mode unset-entity system colour is passed to GetColor together
                        // with the start point.
                        Color checkModeUnsetEntity = Application.SystemColors.CheckModeUnsetEntity;
                        colorSW1 = zoneLines.GetColor(itemSW1.Point, checkModeUnsetEntity);
                    }

                    // color is the end-side counterpart of colorSW1. It colours the end flange or
                    // part, the end flex marks, collarE and swellE, and the end section mark, just
                    // as colorSW1 colours the start side.
                    Color color = default(Color);
                    if (zoneLines != null)
                    {
                        Color checkModeUnsetEntity2 = Application.SystemColors.CheckModeUnsetEntity;
                        color = zoneLines.GetColor(itemSW2.Point, checkModeUnsetEntity2);
                    }

                    // isDegenerate marks a degenerate segment: either zero length, or an inverted route
                    // where only one end is connected. Such a segment gets no flanges, body or
                    // flow arrow, only a dummy point when nothing else was drawn.
                    bool isDegenerate = false;
                    // && binds tighter than ||, so zero length alone is enough. An inverted route
                    // counts only when exactly one end is connected. For example, start connected
                    // and end free gives true. Both connected, or neither connected, gives false,
                    // and such a segment goes to the overlap-cross branch below.
                    if (Calc.IsNearZero(line.Length()) || IsInversionRoute(itemSW1, itemSW2) && itemSW1.ConnectEnd != itemSW2.ConnectEnd)
                    {
                        isDegenerate = true;
                    }

                    // These branches run in order, and the weld case returns early. An overlap
                    // cross replaces the current primitives, so anything added before this point
                    // would be lost.
                    if (IsInversionRoute(itemSW1, itemSW2) && !isDegenerate && !IsWeldConnect())
                    {
                        // This case covers an inverted, non-degenerate route that is not welded,
                        // which means both ends are connected or both are free.
                        primitives = GetOverLapCrossPrimitives(drawingSurface);
                    }
                    else if (IsWeldConnect())
                    {
                        // A welded joint draws only a dummy point. The point is placed by the same
                        // start-connected rule as for the vertical neck. Because of the return, a
                        // weld has no body, flange, mark or cover pipe.
                        if (itemSW1.ConnectEnd)
                        {
                            primitives.Add("point", GetDummyPointPrimitive(itemSW2.Point));
                        }
                        else
                        {
                            primitives.Add("point", GetDummyPointPrimitive(itemSW1.Point));
                        }
                        return primitives;
                    }
                    else if (IsDispCrossInnnerMale() && !IsInversionRoute(itemSW1, itemSW2) && !Application.PlanMode && DrawingSettings.GetBoolean("StaticSettings.Facility.CheckPlugCost", true))
                    {
                        primitives = GetOverLapCrossPrimitives(drawingSurface);
                    }
                    else if (!isDegenerate && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Single && !IsNeck() && (IsMinimumLengthCircleDuct(itemSW1, itemSW2) || IsMinimumLengthSpiralDuct(itemSW1, itemSW2)))
                    {
                        primitives = GetOverLapCrossPrimitives(drawingSurface);
                    }
                    // This block runs whichever of the branches above was taken. Where an overlap
                    // cross replaced primitives, the aperture cross marks are added to that cross
                    // set rather than to an empty collection.
                    if (IsDuct())
                    {
                        // SW3 and SW4 are passed as enable flags: the start side is enabled when a
                        // piece is SW0 or SW2, the end side when a piece is SW0 or SW1.
                        bool enableSW3 = clipLines.ContainsSW(ViewportClipBox.SWCrossPoint.SW0) || clipLines.ContainsSW(ViewportClipBox.SWCrossPoint.SW2);
                        bool enableSW4 = clipLines.ContainsSW(ViewportClipBox.SWCrossPoint.SW0) || clipLines.ContainsSW(ViewportClipBox.SWCrossPoint.SW1);
                        // The untrimmed line is passed here, because realLine has not been
                        // shortened yet. Both end zone colours go with it, and either may be
                        // Color.Empty.
                        Primitives checkApertureCrossMarkPrimitives = GetCheckApertureCrossMarkPrimitives(drawingSurface, enableSW3, enableSW4, line, colorSW1, color);
                        foreach (string key in checkApertureCrossMarkPrimitives.Keys)
                        {
                            primitives.Add(key, checkApertureCrossMarkPrimitives[key]);
                        }
                    }

                    // Whether the run is a circle duct depends only on the start item's size. A
                    // neck is never treated as a circle duct, even with a circular size. The
                    // polygon-cardboard test also looks only at the start size.
                    bool isCircleDuct = itemSW1.Size.IsCircleDuctCategory() && !IsNeck();
                    bool isPolygonCardboard = itemSW1.Size.IsPolygonCardboardDuctCategory();
                    bool drawFlangeSW1 = false;
                    bool drawFlangeSW2 = false;
                    double flangeWidth = 0.0;
                    bool edgeHideSW1 = false;
                    bool edgeHideSW2 = false;
                    // Polygon cardboard ducts skip the whole flange decision, so both flags stay
                    // false. With both flags false, no flange or part is ever drawn for them and
                    // realLine is not trimmed at the ends.
                    if (!isPolygonCardboard)
                    {
                        if (isCircleDuct)
                        {
                            // A circle duct starts with a flange at both ends. Flange0 below can
                            // change only the edge-hide flags and the width.
                            drawFlangeSW1 = (drawFlangeSW2 = true);
                            // The flange height is read and then discarded; only the width is
                            // used.
                            flangeWidth = StringConvert.ToDouble(partsItem.GetPropertyValue("フランジ幅"));
                            StringConvert.ToDouble(partsItem.GetPropertyValue("フランジ高さ"));
                            // With flange type Flange0 the width is zero. Only unconnected ends
                            // keep a flange mark, and those ends are also marked edge-hidden.
                            if (get_FlangeType(drawingSurface.ViewportID) == FlangeTypeFlag.Flange0)
                            {
                                flangeWidth = 0.0;
                                if (!itemSW1.ConnectEnd)
                                {
                                    drawFlangeSW1 = true;
                                    edgeHideSW1 = true;
                                }
                                if (!itemSW2.ConnectEnd)
                                {
                                    drawFlangeSW2 = true;
                                    edgeHideSW2 = true;
                                }
                            }
                        }
                        else
                        {
                            // Each end-figure property counts as true only when it is non-empty
                            // and converts to true. A null or empty value gives false without
                            // calling the converter.
                            string propertyValue = partsItem.GetPropertyValue("管端図形①");

                            drawFlangeSW1 = (!string.IsNullOrEmpty(propertyValue)) && StringConvert.ToBoolean(propertyValue);
                            propertyValue = partsItem.GetPropertyValue("管端図形②");

                            drawFlangeSW2 = (!string.IsNullOrEmpty(propertyValue)) && StringConvert.ToBoolean(propertyValue);
                            // When the two end-figure properties disagree, the insert type
                            // decides. An "オス" end loses its figure and a "メス" end gains one. If
                            // the ends still match after that, exactly one end is forced to carry
                            // the figure.
                            if (drawFlangeSW1 != drawFlangeSW2)
                            {
                                // A worked case: property ① true, property ② false, start insert
                                // "オス", end insert empty. The first pair of lines gives false and
                                // false, and the second pair leaves them false. The two flags
                                // match and are false, and the start is "オス", so the end gets the
                                // figure. Another case: ① true, ② false, start insert empty, end
                                // insert "メス". This gives true and true, and because the end is
                                // "メス", the start loses its figure.
                                drawFlangeSW1 = (itemSW1.InsertTypeName != "オス" && drawFlangeSW1);
                                drawFlangeSW2 = (itemSW2.InsertTypeName != "オス" && drawFlangeSW2);
                                drawFlangeSW1 = (itemSW1.InsertTypeName == "メス" || drawFlangeSW1);
                                drawFlangeSW2 = (itemSW2.InsertTypeName == "メス" || drawFlangeSW2);
                                if (drawFlangeSW1 == drawFlangeSW2)
                                {
                                    if (drawFlangeSW1)
                                    {
                                        if (itemSW2.InsertTypeName == "メス")
                                        {
                                            drawFlangeSW1 = false;
                                        }
                                        else
                                        {
                                            drawFlangeSW2 = false;
                                        }
                                    }
                                    else
                                    {
                                        if (itemSW1.InsertTypeName == "オス")
                                        {
                                            drawFlangeSW2 = true;
                                        }
                                        else
                                        {
                                            drawFlangeSW1 = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A separate-point-connect end that is not connected never gets a flange or a
                    // hidden edge, whatever was decided above.
                    if (itemSW1.IsSeparatePointConnectType() && !itemSW1.ConnectEnd)
                    {
                        drawFlangeSW1 = false;
                        edgeHideSW1 = false;
                    }
                    if (itemSW2.IsSeparatePointConnectType() && !itemSW2.ConnectEnd)
                    {
                        drawFlangeSW2 = false;
                        edgeHideSW2 = false;
                    }
                    // point and point2 have two uses. They are the connection points ① and ② in
                    // the part's own frame, used to anchor non-circle parts. They are also the gap
                    // whose length the hit tests compare with the length of an SW2 or SW1 piece.
                    Point point = Point.Empty;
                    Point point2 = Point.Empty;
                    if (drawFlangeSW1 || drawFlangeSW2)
                    {
                        if (isCircleDuct)
                        {
                            // For circle ducts only point is set, as the start vector times the
                            // flange width. point2 stays Point.Empty, so the length comparisons
                            // below measure the distance from the origin to point.
                            point = itemSW1.Vector * flangeWidth;
                        }
                        else
                        {
                            // Both connection points are parsed from part properties as given.
                            // They are rotated into the run's frame later, through the alignment
                            // matrix of each end.
                            point = Point.Parse(partsItem.GetPropertyValue("接続口座標①"));
                            point2 = Point.Parse(partsItem.GetPropertyValue("接続口座標②"));
                        }
                    }
                    bool flangeDoneSW1 = false;
                    bool flangeDoneSW2 = false;
                    // A degenerate segment skips both ends here. flangeDoneSW1 and flangeDoneSW2
                    // stay false and realLine keeps its full length.
                    if (!isDegenerate)
                    {
                        if (drawFlangeSW1)
                        {
                            bool hitSW1 = false;
                            // The start end needs a visible piece. That is either a full SW0
                            // piece, or an SW2 piece longer than the gap between the two
                            // connection points. The || binds looser than &&, so an SW0 piece
                            // always qualifies. A zone-boundary piece that passes through the
                            // start point also qualifies.
                            foreach (ViewportClipBox.ClipLineResult r in clipLines)
                            {
                                ViewportClipBox.SWCrossPoint sw = r.SW;
                                if (sw == ViewportClipBox.SWCrossPoint.SW0 || sw == ViewportClipBox.SWCrossPoint.SW2 && r.S.Distance(r.E) > point.Distance(point2))
                                {
                                    hitSW1 = true;
                                    break;
                                }
                                // This catches a piece that begins or ends on a zone boundary. It
                                // must be an SW2 or SW3 zone piece with SW2 or SW3 crossing, and
                                // it must pass through the start point. Such a piece counts even
                                // when it is shorter than the connection gap.
                                if ((r.IsZoneLineSW() == ViewportClipBox.ZoneLineSW.SW2 || r.IsZoneLineSW() == ViewportClipBox.ZoneLineSW.SW3)
                                    && (sw == ViewportClipBox.SWCrossPoint.SW2 || sw == ViewportClipBox.SWCrossPoint.SW3)
                                    && Line.IsOnLine(r.S, r.E, itemSW1.Point))
                                {
                                    hitSW1 = true;
                                    break;
                                }
                            }
                            if (hitSW1)
                            {
                                if (isCircleDuct)
                                {
                                    Color flangeColor = colorSW1;
                                    // The colour is looked for only when a zone colour exists and
                                    // per-piece colours were produced. The index test clipIndexSW1
                                    // < Count - 1 keeps the read of clipLines[clipIndexSW1 + 1]
                                    // inside the list.
                                    if (!flangeColor.IsEmpty && cgColors != null)
                                    {
                                        // The colour is taken from the piece after the first SW2
                                        // zone boundary whose line holds the start point.
                                        // Otherwise the zone colour of the start point is kept.
                                        for (int clipIndexSW1 = 0; clipIndexSW1 < clipLines.Count; clipIndexSW1++)
                                        {
                                            if (clipLines[clipIndexSW1].IsZoneLineSW() == ViewportClipBox.ZoneLineSW.SW2 && clipIndexSW1 < clipLines.Count - 1 && Line.IsOnLine(clipLines[clipIndexSW1 + 1].S, clipLines[clipIndexSW1 + 1].E, itemSW1.Point))
                                            {
                                                flangeColor = cgColors[clipIndexSW1 + 1];
                                                break;
                                            }
                                        }
                                    }

                                    Primitives primitives2 = new Primitives();
                                    // Flange.Create is given the tag "S" and the start item, and
                                    // fills the temporary collection primitives2. In the visible
                                    // case its keys are copied into primitives unchanged.
                                    Flange.Create(primitives2, "S", this, itemSW1, drawingSurface);
                                    // A start flange inside a hide area is keyed
                                    // "S_Hide0".."S_HideN" and left out of flangeDoneSW1, so the
                                    // hide marks still treat that end as open.
                                    if (hideAreaList != null && hideAreaList.IsHide(itemSW1.Point))
                                    {
                                        // Hidden flange pieces are renumbered from 0 in value
                                        // order. The keys become "S_Hide0", "S_Hide1" and so on,
                                        // and each piece is switched to hide-area mode.
                                        int hideKeyNoSW1 = 0;
                                        foreach (Primitive primitive in primitives2.Values)
                                        {
                                            if (!flangeColor.IsEmpty)
                                            {
                                                primitive.SetPenColor(flangeColor);
                                                primitive.SetCGColor(flangeColor);
                                            }
                                            primitives.Add("S_Hide" + hideKeyNoSW1.ToString(), primitive);
                                            SetHideAreaMode(primitive);
                                            hideKeyNoSW1++;
                                        }
                                    }
                                    else
                                    {
                                        foreach (string text in primitives2.Keys)
                                        {
                                            if (!flangeColor.IsEmpty)
                                            {
                                                primitives2[text].SetPenColor(flangeColor);
                                                primitives2[text].SetCGColor(flangeColor);
                                            }
                                            primitives.Add(text, primitives2[text]);
                                        }
                                        flangeDoneSW1 = true;
                                    }
                                }
                                else
                                {
                                    // Vector and Normal are set before RotateMatrix is read,
                                    // because the matrix is taken from those two fields. If the
                                    // order changed, the rotation would come from default values.
                                    PartsAlignmentInfo partsAlignmentInfo = default(PartsAlignmentInfo);
                                    // The start part faces against the end vector. It is placed so
                                    // that its connection point ② lands on the start of the line,
                                    // and realLine.S then moves to its connection point ①. This
                                    // shortens the body by the part length.
                                    Point vector = -itemSW2.Vector;
                                    partsAlignmentInfo.Vector = vector;
                                    Point vector2 = partsAlignmentInfo.Vector.Vertical();
                                    partsAlignmentInfo.Normal = vector2;
                                    Matrix rotateMatrix = partsAlignmentInfo.RotateMatrix;
                                    Point point3 = point2 * rotateMatrix;
                                    // A worked case: if connection point ② rotates to (50, 0, 0)
                                    // and realLine.S is the origin, the part origin becomes (-50,
                                    // 0, 0). The rotated ② then sits exactly on the start of the
                                    // line.
                                    Point point4 = realLine.S - point3;
                                    partsAlignmentInfo.Point = point4;
                                    // The part may yield null primitives. In that case nothing is
                                    // added, flangeDoneSW1 stays false and realLine.S is not
                                    // moved.
                                    Primitives primitives3 = partsItem.GetPrimitives(partsAlignmentInfo, base.ValueParameter, drawingSurface);
                                    if (primitives3 != null)
                                    {
                                        Color partsColor = colorSW1;
                                        if (!partsColor.IsEmpty && cgColors != null)
                                        {
                                            // For a part, the colour lookup tests the part origin
                                            // against the piece after the SW2 zone boundary. For a
                                            // circle flange it tests the item point.
                                            for (int partsClipIndexSW1 = 0; partsClipIndexSW1 < clipLines.Count; partsClipIndexSW1++)
                                            {
                                                if (clipLines[partsClipIndexSW1].IsZoneLineSW() == ViewportClipBox.ZoneLineSW.SW2 && partsClipIndexSW1 < clipLines.Count - 1 && Line.IsOnLine(clipLines[partsClipIndexSW1 + 1].S, clipLines[partsClipIndexSW1 + 1].E, partsAlignmentInfo.Point))
                                                {
                                                    partsColor = cgColors[partsClipIndexSW1 + 1];
                                                    break;
                                                }
                                            }
                                        }

                                        // The hide test also uses the part origin, not the start
                                        // item's point.
                                        if (hideAreaList != null && hideAreaList.IsHide(partsAlignmentInfo.Point))
                                        {
                                            int partsHideKeyNoSW1 = 0;
                                            foreach (Primitive primitive2 in primitives3.Values)
                                            {
                                                if (!partsColor.IsEmpty)
                                                {
                                                    primitive2.SetPenColor(partsColor);
                                                    primitive2.SetCGColor(partsColor);
                                                }
                                                primitives.Add("S_Hide" + partsHideKeyNoSW1.ToString(), primitive2);
                                                SetHideAreaMode(primitive2);
                                                partsHideKeyNoSW1++;
                                            }
                                        }
                                        else
                                        {
                                            // Visible part pieces are keyed "S0", "S1" and so on.
                                            // A circle flange uses the keys that Flange.Create
                                            // returned instead.
                                            int partsKeyNoSW1 = 0;
                                            foreach (Primitive primitive3 in primitives3.Values)
                                            {
                                                if (!partsColor.IsEmpty)
                                                {
                                                    primitive3.SetPenColor(partsColor);
                                                    primitive3.SetCGColor(partsColor);
                                                }
                                                primitives.Add("S" + partsKeyNoSW1.ToString(), primitive3);
                                                partsKeyNoSW1++;
                                            }
                                            flangeDoneSW1 = true;
                                        }

                                        // The trimming uses the same rotation as the placement.
                                        // Continuing the case above, with origin (-50, 0, 0) and
                                        // connection point ① rotating to (250, 0, 0), realLine.S
                                        // moves to (200, 0, 0). The trim happens whether the part
                                        // ended up visible or hidden.
                                        Matrix rotateMatrix2 = partsAlignmentInfo.RotateMatrix;
                                        Point point5 = point * rotateMatrix2;
                                        Point point6 = partsAlignmentInfo.Point + point5;
                                        realLine.S = point6;
                                    }
                                }
                            }
                        }

                        if (drawFlangeSW2)
                        {
                            // This mirrors the start-side hit test. Here SW0 or SW1 pieces
                            // qualify, the zone-boundary case uses ZoneLineSW SW1 or SW3, and the
                            // piece must pass through the end point.
                            bool hitSW2 = false;
                            foreach (ViewportClipBox.ClipLineResult r2 in clipLines)
                            {
                                ViewportClipBox.SWCrossPoint sw2 = r2.SW;
                                // As on the start side, && binds tighter than ||. An SW0 piece
                                // qualifies at once, while an SW1 piece must be longer than the
                                // gap between connection points ① and ②.
                                if (sw2 == ViewportClipBox.SWCrossPoint.SW0 || sw2 == ViewportClipBox.SWCrossPoint.SW1 && r2.S.Distance(r2.E) > point.Distance(point2))
                                {
                                    hitSW2 = true;
                                    break;
                                }
                                if ((r2.IsZoneLineSW() == ViewportClipBox.ZoneLineSW.SW1 || r2.IsZoneLineSW() == ViewportClipBox.ZoneLineSW.SW3)
                                    && (sw2 == ViewportClipBox.SWCrossPoint.SW1 || sw2 == ViewportClipBox.SWCrossPoint.SW3)
                                    && Line.IsOnLine(r2.S, r2.E, itemSW2.Point))
                                {
                                    hitSW2 = true;
                                    break;
                                }
                            }
                            if (hitSW2)
                            {
                                if (isCircleDuct)
                                {
                                    Color flangeColor2 = color;
                                    if (!flangeColor2.IsEmpty && cgColors != null)
                                    {
                                        // This mirrors the start side. The end colour is taken
                                        // from the piece before an SW1 zone boundary that holds
                                        // the end point, which is why the index must be greater
                                        // than 0.
                                        for (int clipIndexSW2 = 0; clipIndexSW2 < clipLines.Count; clipIndexSW2++)
                                        {
                                            if (clipLines[clipIndexSW2].IsZoneLineSW() == ViewportClipBox.ZoneLineSW.SW1 && clipIndexSW2 > 0 && Line.IsOnLine(clipLines[clipIndexSW2 - 1].S, clipLines[clipIndexSW2 - 1].E, itemSW2.Point))
                                            {
                                                flangeColor2 = cgColors[clipIndexSW2 - 1];
                                                break;
                                            }
                                        }
                                    }

                                    Primitives primitives4 = new Primitives();
                                    // The end flange is built with the tag "E" and the end item.
                                    // Its keys are copied as they are in the visible case, and
                                    // hidden pieces become "E_Hide0" and onward.
                                    Flange.Create(primitives4, "E", this, itemSW2, drawingSurface);
                                    if (hideAreaList != null && hideAreaList.IsHide(itemSW2.Point))
                                    {
                                        int hideKeyNoSW2 = 0;
                                        foreach (Primitive primitive4 in primitives4.Values)
                                        {
                                            if (!flangeColor2.IsEmpty)
                                            {
                                                primitive4.SetPenColor(flangeColor2);
                                                primitive4.SetCGColor(flangeColor2);
                                            }
                                            primitives.Add("E_Hide" + hideKeyNoSW2.ToString(), primitive4);
                                            SetHideAreaMode(primitive4);
                                            hideKeyNoSW2++;
                                        }
                                    }
                                    else
                                    {
                                        foreach (string flangeKeySW2 in primitives4.Keys)
                                        {
                                            if (!flangeColor2.IsEmpty)
                                            {
                                                primitives4[flangeKeySW2].SetPenColor(flangeColor2);
                                                primitives4[flangeKeySW2].SetCGColor(flangeColor2);
                                            }
                                            primitives.Add(flangeKeySW2, primitives4[flangeKeySW2]);
                                        }
                                        flangeDoneSW2 = true;
                                    }
                                }
                                else
                                {
                                    PartsAlignmentInfo partsAlignmentInfo2 = default(PartsAlignmentInfo);
                                    // Unlike the start part, the end part's vector is not negated.
                                    partsAlignmentInfo2.Vector = itemSW2.Vector;
                                    Point vector3 = partsAlignmentInfo2.Vector.Vertical();
                                    partsAlignmentInfo2.Normal = vector3;
                                    Matrix rotateMatrix3 = partsAlignmentInfo2.RotateMatrix;
                                    Point point7 = point2 * rotateMatrix3;
                                    // The end part faces along the end vector and is anchored the
                                    // same way at realLine.E.
                                    Point point8 = realLine.E - point7;
                                    partsAlignmentInfo2.Point = point8;
                                    Primitives primitives5 = partsItem.GetPrimitives(partsAlignmentInfo2, base.ValueParameter, drawingSurface);
                                    if (primitives5 != null)
                                    {
                                        Color partsColor2 = color;
                                        if (!partsColor2.IsEmpty && cgColors != null)
                                        {
                                            for (int partsClipIndexSW2 = 0; partsClipIndexSW2 < clipLines.Count; partsClipIndexSW2++)
                                            {
                                                // The index > 0 test keeps the read of
                                                // clipLines[partsClipIndexSW2 - 1] inside the list.
                                                // The lookup tests the part origin, not the end
                                                // item's point.
                                                if (clipLines[partsClipIndexSW2].IsZoneLineSW() == ViewportClipBox.ZoneLineSW.SW1 && partsClipIndexSW2 > 0 && Line.IsOnLine(clipLines[partsClipIndexSW2 - 1].S, clipLines[partsClipIndexSW2 - 1].E, partsAlignmentInfo2.Point))
                                                {
                                                    partsColor2 = cgColors[partsClipIndexSW2 - 1];
                                                    break;
                                                }
                                            }
                                        }
                                        if (hideAreaList != null && hideAreaList.IsHide(partsAlignmentInfo2.Point))
                                        {
                                            int partsHideKeyNoSW2 = 0;
                                            foreach (Primitive primitive5 in primitives5.Values)
                                            {
                                                if (!partsColor2.IsEmpty)
                                                {
                                                    primitive5.SetPenColor(partsColor2);
                                                    primitive5.SetCGColor(partsColor2);
                                                }
                                                primitives.Add("E_Hide" + partsHideKeyNoSW2.ToString(), primitive5);
                                                SetHideAreaMode(primitive5);
                                                partsHideKeyNoSW2++;
                                            }
                                        }
                                        else
                                        {
                                            int partsKeyNoSW2 = 0;
                                            foreach (Primitive primitive6 in primitives5.Values)
                                            {
                                                if (!partsColor2.IsEmpty)
                                                {
                                                    primitive6.SetPenColor(partsColor2);
                                                    primitive6.SetCGColor(partsColor2);
                                                }
                                                // Visible end-part pieces are keyed "E0", "E1" and
                                                // so on, matching the "S" numbering of the start
                                                // side.
                                                primitives.Add("E" + partsKeyNoSW2.ToString(), primitive6);
                                                partsKeyNoSW2++;
                                            }
                                            flangeDoneSW2 = true;
                                        }
                                        Matrix rotateMatrix4 = partsAlignmentInfo2.RotateMatrix;
                                        Point point9 = point * rotateMatrix4;
                                        Point point10 = partsAlignmentInfo2.Point + point9;
                                        // realLine.E moves to the part origin plus the rotated
                                        // connection point ①. This shortens the body from the end
                                        // side, and it happens even when the part was drawn in
                                        // hide mode.
                                        realLine.E = point10;
                                    }
                                }
                            }
                        }
                    }

                    // Centre lines are drawn only on section, both and plan surfaces, and never
                    // for necks.
                    bool drawCenterLine = true;
                    // The three != tests are joined by && and bind before ||. So any surface type
                    // other than section, both or plan turns centre lines off, and a neck turns
                    // them off on every surface.
                    if (drawingSurface.Type != DrawingSurfaceType.Section && drawingSurface.Type != DrawingSurfaceType.Both && drawingSurface.Type != DrawingSurfaceType.Plan || IsNeck())
                    {
                        drawCenterLine = false;
                    }
                    short penWidth = base.Database.PipeCenterLine.PenWidth;
                    short penPattern = base.Database.PipeCenterLine.PenPattern;
                    short penColor = base.Database.PipeCenterLine.PenColor;
                    // length is taken from the centre-line settings for this pipe's draw size. It
                    // serves as the overrun at connected ends, as the overrun at both ends of
                    // middle pieces, and as the arm length on each side of the section-mark
                    // crosses.
                    double length = base.Database.PipeCenterLine.GetLength(this.GetDrawPipeSize());
                    // The centre-line overrun is applied only at connected ends. sideLength1 and
                    // sideLength2 are 0 at free ends.
                    double sideLength1 = itemSW1.ConnectEnd ? length : 0.0;
                    double sideLength2 = itemSW2.ConnectEnd ? length : 0.0;
                    // The local copy is used only for the ID comparison. containerNode2 below
                    // reads thisNode again, so it is the refreshed node when a refresh happened.
                    ContainerNode containerNode = thisNode;
                    // The caller's cached node is reused only when it belongs to this entity.
                    // Otherwise it is refreshed, and the refreshed node is passed back through the
                    // ref argument.
                    if (containerNode == null || containerNode.ID != base.ID)
                    {
                        thisNode = GetContainerNode();
                    }
                    ContainerNode containerNode2 = thisNode;
                    // Circle ducts keep the edge-hide flags from the Flange0 and separate-point
                    // blocks. Every other run takes them from the container node and this surface,
                    // and whatever was set earlier is discarded.
                    if (!isCircleDuct)
                    {
                        // For non-circle ducts, edge hiding is recomputed from the container node,
                        // which overrides the flags set above.
                        edgeHideSW1 = IsEdgeHide(1, containerNode2, drawingSurface);
                        edgeHideSW2 = IsEdgeHide(2, containerNode2, drawingSurface);
                    }
                    // outerRadius is the drawn outer radius, half the outer size. insulationWidth adds the
                    // insulation thickness only when IsNewhope holds, so a 200 outer size gives
                    // outerRadius = 100.
                    double outerRadius = GetDrawOutSize() * 0.5;
                    double insulationWidth = 0.0;
                    bool isNewhope = base.IsNewhope();
                    if (isNewhope)
                    {
                        // insulationWidth stays 0 unless IsNewhope holds. It is added to the body
                        // radius and also passed to the hide marks and clip marks. For example, an
                        // outer radius of 100 and an insulation thickness of 25 give body pipes of
                        // radius 125.
                        insulationWidth = InsulationThickness;
                    }
                    // The whole flexible-duct block is skipped only when both ends are
                    // edge-hidden.
                    if (!edgeHideSW1 || !edgeHideSW2)
                    {
                        // A degenerate flexible duct still enters the block when exactly one end
                        // is edge-hidden. For example, edgeHideSW1 true with edgeHideSW2 false
                        // gets in, but true with true does not, because the outer test has already
                        // excluded it.
                        if (IsDuct() && IsShapeFlexible() && (!isDegenerate || !(edgeHideSW1 == edgeHideSW2)))
                        {
                            bool noMarkS = false;
                            bool noMarkE = false;
                            bool noCollarS = false;
                            bool noCollarE = false;
                            // Flex marks are suppressed at an end (noMarkS to noCollarE true) unless
                            // some clipped piece reaching that end is longer than 0.6 × size, plus
                            // the collar length when IsNewhope. For example, a size of 250 needs a
                            // piece over 150.
                            if (!clipLines.ContainsSW(ViewportClipBox.SWCrossPoint.SW0))
                            {
                                double minPieceLength = itemSW2.Size.Value1 * 0.6;
                                if (isNewhope)
                                {
                                    minPieceLength += NewHopeCollarLength;
                                }
                                noMarkS = (noMarkE = (noCollarS = (noCollarE = true)));
                                foreach (ViewportClipBox.ClipLineResult r4 in clipLines)
                                {
                                    Line line2 = r4.Line;
                                    if (line2.Length() > minPieceLength)
                                    {
                                        ViewportClipBox.SWCrossPoint swcrossPoint = r4.SW;
                                        // Only long enough pieces count. An SW2 piece clears both
                                        // start flags and an SW1 piece clears both end flags,
                                        // while an SW3 piece clears neither. The loop stops once
                                        // both sides are cleared. SW0 never appears here, because
                                        // the outer test excludes it.
                                        if (swcrossPoint != ViewportClipBox.SWCrossPoint.SW1)
                                        {
                                            if (swcrossPoint == ViewportClipBox.SWCrossPoint.SW2)
                                            {
                                                noMarkS = false;
                                                noCollarS = false;
                                                if (!noMarkE && !noCollarE)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            noMarkE = false;
                                            noCollarE = false;
                                            if (!noMarkS && !noCollarS)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (hideAreaList != null)
                            {
                                // An end lying in a hide area suppresses the marks there. noMarkS
                                // and noMarkE are set for a real hide span; noCollarS and noCollarE are set
                                // for a point-sized hide area.
                                if (hideAreaList.IsHide(realLine.S))
                                {
                                    // The first hide area is checked for the start and the last
                                    // one for the end. The list is therefore relied on to run in
                                    // order from start to end. A hide area whose start and end
                                    // points coincide counts as point-sized.
                                    Point end = hideAreaList[0].E;
                                    Point start = hideAreaList[0].S;
                                    if (!start.IsNear(end))
                                    {
                                        noMarkS = true;
                                    }
                                    else
                                    {
                                        noCollarS = true;
                                    }
                                }
                                if (hideAreaList.IsHide(realLine.E))
                                {
                                    Point end2 = hideAreaList[hideAreaList.Count - 1].E;
                                    Point start2 = hideAreaList[hideAreaList.Count - 1].S;
                                    if (!start2.IsNear(end2))
                                    {
                                        noMarkE = true;
                                    }
                                    else
                                    {
                                        noCollarE = true;
                                    }
                                }
                            }
                            // At a separate-point-connect end that is not connected, the flex mark
                            // is always suppressed. Otherwise the earlier decision stands.
                            if (IsDuct() && IsShapeFlexible())
                            {
                                if (itemSW1.IsSeparatePointConnectType())
                                {
                                    noMarkS = (!itemSW1.ConnectEnd || noMarkS);
                                }
                                if (itemSW2.IsSeparatePointConnectType())
                                {
                                    noMarkE = (!itemSW2.ConnectEnd || noMarkE);
                                }
                            }

                            if (!edgeHideSW1 && !noMarkS)
                            {
                                Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
                                Point point15 = Point.ZVector * reverseMatrix;
                                // The stroke direction is the cross product of the view direction
                                // and the run direction. This gives a line across the run in the
                                // view plane. The start side also takes its run direction from the
                                // end item's vector, itemSW2.Vector.
                                Point point16 = Point.Cross(point15, itemSW2.Vector);
                                double halfWidthS = itemSW1.Size.Value1 * 0.5;
                                Point point17 = itemSW2.Vector * halfWidthS * 0.4;
                                Point point18 = realLine.S;
                                // Three short cross strokes are stepped in from the start, each
                                // 0.4 × radius further along and each 0.8 times the previous
                                // half-width. For a size of 200 the half-widths are 80, 64 and
                                // 51.2, at offsets of 40, 80 and 120. When IsNewhope applies they
                                // start past the collar.
                                if (isNewhope && !noCollarS)
                                {
                                    Point point19 = itemSW2.Vector * NewHopeCollarLength;
                                    point18 = realLine.S + point19;
                                }
                                int markNoS = 0;
                                // The do-while loop draws exactly three strokes. Each stroke is
                                // shortened before it is placed, so the first one already uses 0.8
                                // of the half-size. The strokes are keyed "linemarkS0" to
                                // "linemarkS2".
                                do
                                {
                                    halfWidthS *= 0.8;
                                    point18 += point17;
                                    LinePrimitive line3 = new LinePrimitive();
                                    Point point20 = point16 * halfWidthS;
                                    Point point21 = point18 + point20;
                                    line3.Shape.S = point21;
                                    Point point22 = point16 * halfWidthS;
                                    Point point23 = point18 - point22;
                                    line3.Shape.E = point23;
                                    line3.HL_NotHiddenInEntity = true;
                                    if (!colorSW1.IsEmpty)
                                    {
                                        line3.SetPenColor(colorSW1);
                                        line3.SetCGColor(colorSW1);
                                    }
                                    primitives.Add("linemarkS" + markNoS, line3);
                                    markNoS++;
                                }
                                while (markNoS < 3);
                            }
                            if (!edgeHideSW2 && !noMarkE)
                            {
                                Matrix reverseMatrix2 = drawingSurface.TransformReverseMatrix;
                                Point point24 = Point.ZVector * reverseMatrix2;
                                // The end side reverses the run direction, so the step vector
                                // point26 moves inward from realLine.E. When IsNewhope applies,
                                // the strokes start a collar length inside the end, and they are
                                // keyed "linemarkE0" to "linemarkE2".
                                Point rePoint = -itemSW2.Vector;
                                Point point25 = Point.Cross(point24, rePoint);
                                double halfWidthE = itemSW2.Size.Value1 * 0.5;
                                Point point26 = -itemSW2.Vector * halfWidthE * 0.4;
                                Point point27 = realLine.E;
                                if (isNewhope && !noCollarE)
                                {
                                    Point point28 = itemSW2.Vector * NewHopeCollarLength;
                                    point27 = realLine.E - point28;
                                }
                                int markNoE = 0;
                                do
                                {
                                    halfWidthE *= 0.8;
                                    point27 += point26;
                                    LinePrimitive line4 = new LinePrimitive();
                                    Point point29 = point25 * halfWidthE;
                                    Point point30 = point27 + point29;
                                    line4.Shape.S = point30;
                                    Point point31 = point25 * halfWidthE;
                                    Point point32 = point27 - point31;
                                    line4.Shape.E = point32;
                                    line4.HL_NotHiddenInEntity = true;
                                    if (!color.IsEmpty)
                                    {
                                        line4.SetPenColor(color);
                                        line4.SetCGColor(color);
                                    }
                                    primitives.Add("linemarkE" + markNoE, line4);
                                    markNoE++;
                                }
                                while (markNoE < 3);
                            }
                            // These end checks ignore the drawing surface, unlike the ones above.
                            // A collar and a swell are added only at ends that are neither hidden
                            // nor suppressed. realLine is then pulled inward by
                            // InsulationThickness + NewHopeCollarLength, and the end is marked
                            // edge-hidden so the body is not capped there again.
                            if (isNewhope)
                            {
                                // These calls use the two-argument IsEdgeHide, without the drawing
                                // surface. The collar can therefore appear at an end whose body
                                // cap the surface-based check hid.
                                bool nodeEdgeHideSW1 = IsEdgeHide(1, containerNode2);
                                bool nodeEdgeHideSW2 = IsEdgeHide(2, containerNode2);
                                if (!nodeEdgeHideSW1 && !noMarkS && !noCollarS)
                                {
                                    if (hideAreaList != null && hideAreaList.IsHide(realLine.S))
                                    {
                                        // The collar is a short pipe of NewHopeCollarLength with
                                        // the outer radius, running from realLine.S along the end
                                        // vector. The fifth argument is true only when realLine.S
                                        // lies in a hide area.
                                        primitives.Add("collarS", GetPrimitivesPipe(realLine.S, NewHopeCollarLength, outerRadius, itemSW2.Vector, true, false, drawingSurface));
                                    }
                                    else
                                    {
                                        primitives.Add("collarS", GetPrimitivesPipe(realLine.S, NewHopeCollarLength, outerRadius, itemSW2.Vector, false, false, drawingSurface));
                                    }
                                    CylinderSwell cylinderSwell = new CylinderSwell();
                                    // A worked case: outer radius 100, insulation 25 and collar
                                    // 50. The swell's lower circle then has radius 125 and is
                                    // centred 75 along the run from realLine.S. It has depth 25
                                    // and an upper radius of 100, and only its upper face is
                                    // shown.
                                    cylinderSwell.ShapeOfLower.Radius = InsulationThickness + outerRadius;
                                    double len = InsulationThickness + NewHopeCollarLength;
                                    Point point33 = itemSW2.Vector * len;
                                    Point point34 = realLine.S + point33;
                                    cylinderSwell.ShapeOfLower.Center = point34;
                                    Point point35 = -itemSW2.Vector;
                                    cylinderSwell.ShapeOfLower.Normal = point35;
                                    Point point36 = -itemSW2.Vector.Vertical();
                                    cylinderSwell.ShapeOfLower.Vector = point36;
                                    cylinderSwell.Depth = InsulationThickness;
                                    cylinderSwell.RadiusOfUpper = outerRadius;
                                    cylinderSwell.HideShapeOfLower = true;
                                    cylinderSwell.HideShapeOfUpper = false;
                                    cylinderSwell.HL_NoneCrossLineMeshInEntity = true;
                                    if (!colorSW1.IsEmpty)
                                    {
                                        primitives["collarS"].SetPenColor(colorSW1);
                                        primitives["collarS"].SetCGColor(colorSW1);
                                        cylinderSwell.SetPenColor(colorSW1);
                                        cylinderSwell.SetCGColor(colorSW1);
                                    }
                                    primitives.Add("swellS", cylinderSwell);
                                    // The swell centre is computed from realLine.S before
                                    // realLine.S is moved to it. Reversing these steps would place
                                    // the swell 75 further inward in the case above.
                                    realLine.S = cylinderSwell.ShapeOfLower.Center;
                                    edgeHideSW1 = true;
                                }
                                if (!nodeEdgeHideSW2 && !noMarkE && !noCollarE)
                                {
                                    if (hideAreaList != null && hideAreaList.IsHide(realLine.E))
                                    {
                                        Point rePoint2 = -itemSW2.Vector;
                                        primitives.Add("collarE", GetPrimitivesPipe(realLine.E, NewHopeCollarLength, outerRadius, rePoint2, true, false, drawingSurface));
                                    }
                                    else
                                    {
                                        Point rePoint3 = -itemSW2.Vector;
                                        primitives.Add("collarE", GetPrimitivesPipe(realLine.E, NewHopeCollarLength, outerRadius, rePoint3, false, false, drawingSurface));
                                    }
                                    // The end swell mirrors the start. Its lower circle is centred
                                    // InsulationThickness plus NewHopeCollarLength back from
                                    // realLine.E, and its normal points along the end vector
                                    // rather than against it.
                                    CylinderSwell cylinderSwell2 = new CylinderSwell();
                                    cylinderSwell2.ShapeOfLower.Radius = InsulationThickness + outerRadius;
                                    double len2 = InsulationThickness + NewHopeCollarLength;
                                    Point point37 = itemSW2.Vector * len2;
                                    Point point38 = realLine.E - point37;
                                    cylinderSwell2.ShapeOfLower.Center = point38;
                                    cylinderSwell2.ShapeOfLower.Normal = itemSW2.Vector;
                                    Point point39 = itemSW2.Vector.Vertical();
                                    cylinderSwell2.ShapeOfLower.Vector = point39;
                                    cylinderSwell2.Depth = InsulationThickness;
                                    cylinderSwell2.RadiusOfUpper = outerRadius;
                                    cylinderSwell2.HideShapeOfLower = true;
                                    cylinderSwell2.HideShapeOfUpper = false;
                                    cylinderSwell2.HL_NoneCrossLineMeshInEntity = true;
                                    if (!color.IsEmpty)
                                    {
                                        primitives["collarE"].SetPenColor(color);
                                        primitives["collarE"].SetCGColor(color);
                                        cylinderSwell2.SetPenColor(color);
                                        cylinderSwell2.SetCGColor(color);
                                    }
                                    primitives.Add("swellE", cylinderSwell2);
                                    realLine.E = cylinderSwell2.ShapeOfLower.Center;
                                    edgeHideSW2 = true;
                                }
                            }
                        }
                    }
                    // A degenerate segment gets no hide marks, body or centre lines. The dummy
                    // point is added only when no earlier step, such as an aperture cross mark or
                    // a collar, produced anything. It follows the same start-connected rule as
                    // before.
                    if (isDegenerate)
                    {
                        if (primitives.Count == 0)
                        {
                            if (itemSW1.ConnectEnd)
                            {
                                primitives.Add("point", GetDummyPointPrimitive(itemSW2.Point));
                            }
                            else
                            {
                                primitives.Add("point", GetDummyPointPrimitive(itemSW1.Point));
                            }
                        }
                    }
                    else
                    {
                        Primitives primitivesHideMarks;
                        // With a full SW0 piece, and when not in check mode, the hide marks use
                        // the trimmed line alone. Otherwise the clip, colour and hide data are
                        // passed on.
                        if (clipLines.ContainsSW(ViewportClipBox.SWCrossPoint.SW0) && !this.CheckMode)
                        {
                            Line line5 = new Line(realLine.S, realLine.E);
                            // The flangeDone flags tell GetPrimitivesHideMarks which ends already
                            // carry a visible flange or part. Ends drawn in hide mode keep false.
                            primitivesHideMarks = GetPrimitivesHideMarks(outerRadius, insulationWidth, drawingSurface, flangeDoneSW1, flangeDoneSW2, line5);
                        }
                        else
                        {
                            Line line6 = new Line(realLine.S, realLine.E);
                            primitivesHideMarks = GetPrimitivesHideMarks(outerRadius, insulationWidth, drawingSurface, clipLines, cgColors, hideAreaList, flangeDoneSW1, flangeDoneSW2, line6);
                        }
                        if (primitivesHideMarks != null)
                        {
                            foreach (string key2 in primitivesHideMarks.Keys)
                            {
                                primitives.Add(key2, primitivesHideMarks[key2]);
                            }
                        }
                        // line7 is a working line that is reset from realLine at the start of each
                        // piece. AddPrimitivesClipMarks may shorten it, and the centre-line step
                        // may stretch it back to the untrimmed ends.
                        Line line7 = new Line(realLine.S, realLine.E);
                        int clipSW = 0;
                        // When flanges have collapsed the line to a point, the end vector stands
                        // in for the body direction.
                        Point vector6 = line7.Vector;
                        // vector6 is shared by every body piece, and it is also the direction used
                        // to clamp and reject the hide gaps further down.
                        if (vector6.IsEmpty())
                        {
                            vector6 = itemSW2.Vector;
                        }
                        int middleNo = 0;
                        for (int clipNo = 0; clipNo < clipLines.Count; clipNo++)
                        {
                            ViewportClipBox.ClipLineResult clipLineResult = clipLines[clipNo];
                            // An SW0 piece counts as touching both ends, SW2 touches only the
                            // start and SW1 touches only the end. A piece with any other crossing
                            // touches neither and is treated as a middle piece.
                            bool touchesStart = clipLineResult.SW == ViewportClipBox.SWCrossPoint.SW0 || clipLineResult.SW == ViewportClipBox.SWCrossPoint.SW2;
                            bool drawSmallterCenterlineSW = clipLineResult.SW == ViewportClipBox.SWCrossPoint.SW0 || clipLineResult.SW == ViewportClipBox.SWCrossPoint.SW1;
                            bool sEdge = touchesStart && edgeHideSW1;
                            bool eEdge = drawSmallterCenterlineSW && edgeHideSW2;
                            // When there is a hide area, caps are drawn per hide gap in the later
                            // loop. Here they are turned off so they are not drawn twice.
                            if (hideAreaList != null)
                            {
                                sEdge = false;
                                eEdge = false;
                            }
                            // Clearing sEdge here does not take the cap away at a division. DivS
                            // and DivE are ORed back into the cap arguments of GetPrimitivesPipe,
                            // so a divided end is always capped.
                            if (clipLineResult.DivS)
                            {
                                sEdge = false;
                            }
                            if (clipLineResult.DivE)
                            {
                                eEdge = false;
                            }
                            Line line8 = new Line(realLine.S, realLine.E);
                            line7 = line8;
                            if (clipLineResult.SW != ViewportClipBox.SWCrossPoint.SW0)
                            {
                                // Clip marks for the division are requested only when there is no
                                // hide list and the area was divided by hide areas. An SW0 piece
                                // skips AddPrimitivesClipMarks entirely and keeps the trimmed line
                                // as it is.
                                bool clipMark = hideAreaList == null && isDivHideArea;
                                Line line9 = clipLineResult.Line;
                                // AddPrimitivesClipMarks may trim line7, change the cap flags and
                                // set clipSW. A false result skips this piece entirely.
                                if (!AddPrimitivesClipMarks(primitives, outerRadius, insulationWidth, ref line7, line9, itemSW1, itemSW2, ref sEdge, ref eEdge, clipMark, ref clipSW, clipNo, drawingSurface, reverseCross, cgColors, list))
                                {
                                    continue;
                                }
                            }
                            // Keys are "S" for a piece touching only the start, "E" for one
                            // touching only the end, and a running number for middle pieces. A
                            // piece touching both ends keeps its index, so the keys stay unique
                            // across pieces.
                            string arg = clipNo.ToString();
                            if (touchesStart)
                            {
                                if (!drawSmallterCenterlineSW)
                                {
                                    arg = "S";
                                }
                            }
                            else if (drawSmallterCenterlineSW)
                            {
                                arg = "E";
                            }
                            else
                            {
                                middleNo++;
                                arg = middleNo.ToString();
                            }
                            // Each body piece starts at line7.S and extends for its length along
                            // vector6. Its radius is the insulation width plus the outer radius.
                            Primitive primitivesPipe = base.GetPrimitivesPipe(line7.S, line7.Length(), insulationWidth + outerRadius, vector6, clipLineResult.DivS || sEdge, clipLineResult.DivE || eEdge, drawingSurface);
                            if (cgColors != null)
                            {
                                Color color2 = cgColors[clipNo];
                                primitivesPipe.SetPenColor(color2);
                                Color color3 = cgColors[clipNo];
                                primitivesPipe.SetCGColor(color3);
                            }
                            // With a hide list, the clipped piece is drawn as a "pipeHide" body in
                            // hide mode. The visible parts are then drawn as plain "pipe" bodies
                            // by the gap loop below.
                            if (hideAreaList != null)
                            {
                                primitives.Add("pipeHide" + arg, primitivesPipe);
                                SetHideAreaMode(primitivesPipe);
                            }
                            else
                            {
                                primitives.Add("pipe" + arg, primitivesPipe);
                            }

                            if (drawCenterLine)
                            {
                                // A worked case: an SW2 piece touches only the start. Its start
                                // overrun is sideLength1, which is length if the start is
                                // connected and 0 if not, and its end overrun is the full length.
                                // A middle piece gets length at both ends.
                                double sidelength;
                                if (touchesStart)
                                {
                                    sidelength = sideLength1;
                                }
                                else
                                {
                                    sidelength = length;
                                }
                                double sidelength2;
                                if (drawSmallterCenterlineSW)
                                {
                                    sidelength2 = sideLength2;
                                }
                                else
                                {
                                    sidelength2 = length;
                                }
                                // clipSW values 1 and 3 drop the start overrun, and values 2 and 3
                                // drop the end overrun. The overrun is dropped wherever a clip
                                // mark cuts that end.
                                if (clipSW == 1 || clipSW == 3)
                                {
                                    sidelength = 0.0;
                                }
                                if (clipSW == 2 || clipSW == 3)
                                {
                                    sidelength2 = 0.0;
                                }
                                // Centre lines that reach a trimmed end are stretched back to the
                                // original end point, so they pass through any flanges.
                                if (realLine.S.IsNear(line7.S))
                                {
                                    line7.S = line.S;
                                }
                                if (realLine.E.IsNear(line7.E))
                                {
                                    line7.E = line.E;
                                }
                                // The centre line uses the same colour index and key suffix as the
                                // body piece it belongs to. With a hide list it is keyed
                                // "centerlineHide" and put in hide mode.
                                Primitive primitivesPipeCenterline = base.GetPrimitivesPipeCenterline(line7.S, line7.E, sidelength, sidelength2, penColor, penWidth, penPattern);
                                if (cgColors != null)
                                {
                                    Color color4 = cgColors[clipNo];
                                    primitivesPipeCenterline.SetPenColor(color4);
                                    Color color5 = cgColors[clipNo];
                                    primitivesPipeCenterline.SetCGColor(color5);
                                }
                                if (hideAreaList != null)
                                {
                                    primitives.Add("centerlineHide" + arg, primitivesPipeCenterline);
                                    SetHideAreaMode(primitivesPipeCenterline);
                                }
                                else
                                {
                                    primitives.Add("centerline" + arg, primitivesPipeCenterline);
                                }
                            }
                        }
                        // With hide areas, the body is split into the gaps between the areas:
                        // start to the first area, between consecutive areas, and the last area to
                        // the end. Each gap is clamped to realLine, and gaps that are empty or
                        // reversed are skipped.
                        if (hideAreaList != null)
                        {
                            bool parallelMarkSW1 = true;
                            bool parallelMarkSW2 = true;
                            Matrix reverseMatrix3 = drawingSurface.TransformReverseMatrix;
                            Point point40 = Point.ZVector * reverseMatrix3;
                            // size is checked for null before the refrigerant tests. The second
                            // test reads itemSW1.Size again, and that read is reached only when
                            // size is not null.
                            FacilityItems.Size size = itemSW1.Size;
                            // Refrigerant pipes of type 2 or 3 get no parallel hide marks when the
                            // check for this view direction says not to show them.
                            if (size != null && (size.IsRefrigerantPipe2Type() || itemSW1.Size.IsRefrigerantPipe3Type()) && !IsDispParallelHideMarksForRefrigerantPipeType(point40))
                            {
                                parallelMarkSW1 = false;
                                parallelMarkSW2 = false;
                            }
                            int hideMiddleNo = 0;
                            for (int hideClipNo = 0; hideClipNo < clipLines.Count; hideClipNo++)
                            {
                                ViewportClipBox.ClipLineResult clipLineResult2 = clipLines[hideClipNo];
                                Point start3 = hideAreaList[0].S;
                                // When the first hide area begins at the trimmed start, the start
                                // cap follows the parallel-mark flag. Otherwise it follows the
                                // start edge-hide flag. endEdgeMark applies the same rule to the
                                // last hide area and the trimmed end.
                                bool startEdgeMark = start3.IsNear(realLine.S) ? parallelMarkSW1 : edgeHideSW1;
                                int index = hideAreaList.Count - 1;
                                Point end3 = hideAreaList[index].E;
                                bool endEdgeMark = end3.IsNear(realLine.E) ? parallelMarkSW2 : edgeHideSW2;
                                // i runs up to Count inclusive, which gives Count + 1 gaps. For
                                // example, two hide areas [a, b] and [c, d] give the gaps from S
                                // to a, from b to c, and from d to E.
                                for (int i = 0; i <= hideAreaList.Count; i++)
                                {
                                    if (i == hideAreaList.Count)
                                    {
                                        Point start4 = hideAreaList[i - 1].E;
                                        Line line10 = new Line(start4, realLine.E);
                                        line7 = line10;
                                    }
                                    else if (i == 0)
                                    {
                                        Point start5 = hideAreaList[0].S;
                                        Line line11 = new Line(realLine.S, start5);
                                        line7 = line11;
                                    }
                                    else
                                    {
                                        Point end4 = hideAreaList[i].S;
                                        Point start6 = hideAreaList[i - 1].E;
                                        Line line12 = new Line(start6, end4);
                                        line7 = line12;
                                    }
                                    // Clamping is measured along vector6. A gap start at or behind
                                    // realLine.S moves to realLine.S, and a gap end at or past
                                    // realLine.E moves to realLine.E. For example, a hide area
                                    // that starts before a flange-trimmed start gives a gap
                                    // reaching back past S, and the clamp removes that part.
                                    Point point41 = line7.S - realLine.S;
                                    if (point41.ComponentsOfVector(vector6) <= 0.0)
                                    {
                                        line7.S = realLine.S;
                                    }
                                    Point vector8 = -vector6;
                                    Point point42 = line7.E - realLine.E;
                                    if (point42.ComponentsOfVector(vector8) <= 0.0)
                                    {
                                        line7.E = realLine.E;
                                    }
                                    if (Calc.IsNearZero(line7.Length()))
                                    {
                                        continue;
                                    }
                                    Point point43 = line7.E - line7.S;
                                    // A gap whose end lies at or behind its start along vector6 is
                                    // skipped. This happens when hide areas overlap or reach
                                    // beyond the trimmed line.
                                    if (point43.ComponentsOfVector(vector6) <= 0.0)
                                    {
                                        continue;
                                    }
                                    ViewportClipBox.SWCrossPoint swcrossPoint2 = clipLineResult2.SW;
                                    bool gapAtStart;
                                    // A gap touches the start only when it begins at realLine.S
                                    // and its clip piece reaches the start. That holds for an SW0
                                    // piece or an SW2 piece. The end side needs SW0 or SW1 in the
                                    // same way.
                                    if (swcrossPoint2 != ViewportClipBox.SWCrossPoint.SW0)
                                    {
                                        gapAtStart = (swcrossPoint2 == ViewportClipBox.SWCrossPoint.SW2 && line7.S.IsNear(realLine.S));
                                    }
                                    else
                                    {
                                        gapAtStart = line7.S.IsNear(realLine.S);
                                    }
                                    bool gapTouchesStart = gapAtStart;
                                    ViewportClipBox.SWCrossPoint swcrossPoint3 = clipLineResult2.SW;
                                    bool gapAtEnd;
                                    if (swcrossPoint3 != ViewportClipBox.SWCrossPoint.SW0)
                                    {
                                        gapAtEnd = (swcrossPoint3 == ViewportClipBox.SWCrossPoint.SW1 && line7.E.IsNear(realLine.E));
                                    }
                                    else
                                    {
                                        gapAtEnd = line7.E.IsNear(realLine.E);
                                    }
                                    bool gapTouchesEnd = gapAtEnd;
                                    // Gap ends at realLine take the edge marks chosen above. Gap
                                    // ends next to a hide area take the parallel-mark flags, and
                                    // those flags are false for refrigerant pipes when the view
                                    // check fails.
                                    bool gapSEdge = gapTouchesStart ? startEdgeMark : parallelMarkSW1;
                                    bool gapEEdge = gapTouchesEnd ? endEdgeMark : parallelMarkSW2;
                                    if (clipLineResult2.SW != ViewportClipBox.SWCrossPoint.SW0)
                                    {
                                        Line line13 = clipLineResult2.Line;
                                        // Unlike the first loop, this call passes isDivHideArea
                                        // directly. It is also given the gap's cap flags, which it
                                        // may change before they are used for the body.
                                        if (!AddPrimitivesClipMarks(primitives, outerRadius, insulationWidth, ref line7, line13, itemSW1, itemSW2, ref gapSEdge, ref gapEEdge, isDivHideArea, ref clipSW, hideClipNo, drawingSurface, reverseCross, cgColors, list))
                                        {
                                            continue;
                                        }
                                    }
                                    // A gap touching both ends gets an empty suffix, so its keys
                                    // are "pipe" and "centerline". These plain keys are not used
                                    // by the first loop when a hide list exists, because there it
                                    // used the "pipeHide" and "centerlineHide" prefixes.
                                    string argNumber = "";
                                    if (gapTouchesStart)
                                    {
                                        if (!gapTouchesEnd)
                                        {
                                            argNumber = "S";
                                        }
                                    }
                                    else if (gapTouchesEnd)
                                    {
                                        argNumber = "E";
                                    }
                                    else
                                    {
                                        hideMiddleNo++;
                                        argNumber = hideMiddleNo.ToString();
                                    }
                                    Primitive primitivesPipe2 = base.GetPrimitivesPipe(line7.S, line7.Length(), insulationWidth + outerRadius, vector6, clipLineResult2.DivS || gapSEdge, clipLineResult2.DivE || gapEEdge, drawingSurface);
                                    if (cgColors != null)
                                    {
                                        Color color6 = cgColors[hideClipNo];
                                        primitivesPipe2.SetPenColor(color6);
                                        Color color7 = cgColors[hideClipNo];
                                        primitivesPipe2.SetCGColor(color7);
                                    }
                                    primitives.Add("pipe" + argNumber, primitivesPipe2);

                                    if (drawCenterLine)
                                    {
                                        double sidelength3;
                                        if (gapTouchesStart)
                                        {
                                            sidelength3 = sideLength1;
                                        }
                                        else
                                        {
                                            sidelength3 = length;
                                        }
                                        double sidelength4;
                                        if (gapTouchesEnd)
                                        {
                                            sidelength4 = sideLength2;
                                        }
                                        else
                                        {
                                            sidelength4 = length;
                                        }
                                        // clipSW holds the value set by the last
                                        // AddPrimitivesClipMarks call. For an SW0 piece, that may
                                        // be a call made for an earlier gap or for the first loop.
                                        if (clipSW == 1 || clipSW == 3)
                                        {
                                            sidelength3 = 0.0;
                                        }
                                        if (clipSW == 2 || clipSW == 3)
                                        {
                                            sidelength4 = 0.0;
                                        }
                                        if (realLine.S.IsNear(line7.S))
                                        {
                                            line7.S = line.S;
                                        }
                                        if (realLine.E.IsNear(line7.E))
                                        {
                                            line7.E = line.E;
                                        }
                                        Primitive primitivesPipeCenterline2 = base.GetPrimitivesPipeCenterline(line7.S, line7.E, sidelength3, sidelength4, penColor, penWidth, penPattern);
                                        if (cgColors != null)
                                        {
                                            Color color8 = cgColors[hideClipNo];
                                            primitivesPipeCenterline2.SetPenColor(color8);
                                            Color color9 = cgColors[hideClipNo];
                                            primitivesPipeCenterline2.SetCGColor(color9);
                                        }
                                        primitives.Add("centerline" + argNumber, primitivesPipeCenterline2);
                                    }
                                }
                            }
                        }
                    }
                    // The screen Z, X and Y axes are mapped into model space and normalised.
                    // vector7 is the viewing direction that each end vector is compared with,
                    // while point44 and point45 give the arms of the section crosses.
                    Point vector7 = Point.ZVector;
                    Matrix reverseMatrix4 = drawingSurface.TransformReverseMatrix;
                    vector7 *= reverseMatrix4;
                    vector7 = vector7.UnitVector();
                    Point point44 = Point.XVector;
                    Matrix reverseMatrix5 = drawingSurface.TransformReverseMatrix;
                    point44 *= reverseMatrix5;
                    point44 = point44.UnitVector();
                    Point point45 = Point.YVector;
                    Matrix reverseMatrix6 = drawingSurface.TransformReverseMatrix;
                    point45 *= reverseMatrix6;
                    point45 = point45.UnitVector();
                    // Necks never get section marks, and nothing at all is drawn here on a flow
                    // surface.
                    if (!IsNeck() && drawingSurface.Type != DrawingSurfaceType.Flow)
                    {
                        if (IsDuct())
                        {
                            foreach (ChainedItem chainedItem in items.Dictionary.Values)
                            {
                                Color color10 = default(Color);
                                if (cgColors != null)
                                {
                                    // Section marks are coloured only when per-piece colours
                                    // exist. Otherwise color10 stays empty and the marks keep
                                    // their own colours.
                                    color10 = ((chainedItem.No == 1) ? colorSW1 : color);
                                }
                                bool leaveSizeDispError = false;
                                // A duct section mark is drawn only at an end whose vector equals
                                // the view direction, meaning the duct points into the screen. The
                                // mark sits on the clipped end point when the view box cuts that
                                // end.
                                if (Calc.IsNearZero(chainedItem.Vector.Distance(vector7)) && IsDispDuctSectionMark(drawingSurface, chainedItem, thisNode, ref leaveSizeDispError))
                                {
                                    Point point46 = chainedItem.Point;
                                    if (clipLines != null && clipLines.Count > 0)
                                    {
                                        // The crossing is tested as a bit flag. At the start, the
                                        // first piece's S is used when its flag includes SW1. At
                                        // the end, the last piece's E is used when its flag
                                        // includes SW2.
                                        if (chainedItem.No == 1 && (clipLines[0].SW & ViewportClipBox.SWCrossPoint.SW1) != 0)
                                        {
                                            point46 = clipLines[0].S;
                                        }
                                        else if (chainedItem.No == 2)
                                        {
                                            int index2 = clipLines.Count - 1;
                                            if ((clipLines[index2].SW & ViewportClipBox.SWCrossPoint.SW2) != 0)
                                            {
                                                int index3 = clipLines.Count - 1;
                                                point46 = clipLines[index3].E;
                                            }
                                        }
                                    }
                                    // Whether the mark shows the open-end form depends on two
                                    // things: the end must be unconnected, and
                                    // IsDispDuctSectionMark must not have set leaveSizeDispError.
                                    Primitives primitives8 = GetPrimitivesSectionMark(GetSectionMarkType(), outerRadius, point46, !chainedItem.ConnectEnd && !leaveSizeDispError, drawingSurface);
                                    if (primitives8 != null)
                                    {
                                        foreach (string sectionKey in primitives8.Keys)
                                        {
                                            if (!color10.IsEmpty)
                                            {
                                                primitives8[sectionKey].SetPenColor(color10);
                                                primitives8[sectionKey].SetCGColor(color10);
                                            }
                                            primitives.Add("SectionMark" + chainedItem.No + sectionKey, primitives8[sectionKey]);
                                        }
                                    }
                                    // The cross is made of two centre lines through the mark
                                    // point. Each extends by length on both sides along the screen
                                    // X and Y axes, with no extra overrun, and both are flagged
                                    // NotSearch.
                                    if (drawCenterLine)
                                    {
                                        Point point47 = point44 * length;
                                        Point start7 = point46 + point47;
                                        Point point48 = point44 * length;
                                        Point start8 = point46 - point48;
                                        Primitive primitivesPipeCenterline3 = GetPrimitivesPipeCenterline(start8, start7, 0.0, 0.0, penColor, penWidth, penPattern);
                                        Point point49 = point45 * length;
                                        Point start9 = point46 + point49;
                                        Point point50 = point45 * length;
                                        Point start10 = point46 - point50;
                                        Primitive primitivesPipeCenterline4 = GetPrimitivesPipeCenterline(start10, start9, 0.0, 0.0, penColor, penWidth, penPattern);
                                        primitivesPipeCenterline3.NotSearch = true;
                                        primitivesPipeCenterline4.NotSearch = true;
                                        if (!color10.IsEmpty)
                                        {
                                            primitivesPipeCenterline3.SetPenColor(color10);
                                            primitivesPipeCenterline4.SetPenColor(color10);
                                            primitivesPipeCenterline3.SetCGColor(color10);
                                            primitivesPipeCenterline4.SetCGColor(color10);
                                        }
                                        primitives.Add("cross1", primitivesPipeCenterline3);
                                        primitives.Add("cross2", primitivesPipeCenterline4);
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (ChainedItem chainedItem2 in items.Dictionary.Values)
                            {
                                // For pipes, the view direction is matched within an angle of 3.
                                // Marks are drawn once per distinct screen position, so clip
                                // pieces that share an end do not stack duplicate marks.
                                if (chainedItem2.Vector.Angle(vector7) < 3.0)
                                {
                                    if (IsDispPipeSectionMark(drawingSurface, chainedItem2, thisNode))
                                    {
                                        PointArray pointArray = new PointArray();
                                        // Every clip piece is tried in turn. The start mark moves
                                        // to a piece's S when that piece has SW1 or SW3, and the
                                        // end mark moves to its E when it has SW2 or SW3.
                                        for (int index4 = 0; index4 < clipLines.Count; index4++)
                                        {
                                            ViewportClipBox.ClipLineResult clipLineResult3 = clipLines[index4];
                                            Point point51 = chainedItem2.Point;
                                            if (chainedItem2.No == 1)
                                            {
                                                ViewportClipBox.SWCrossPoint swcrossPoint4 = clipLineResult3.SW;
                                                if (swcrossPoint4 == ViewportClipBox.SWCrossPoint.SW1 || swcrossPoint4 == ViewportClipBox.SWCrossPoint.SW3)
                                                {
                                                    point51 = clipLineResult3.S;
                                                }
                                            }
                                            if (chainedItem2.No == 2)
                                            {
                                                ViewportClipBox.SWCrossPoint swcrossPoint5 = clipLineResult3.SW;
                                                if (swcrossPoint5 == ViewportClipBox.SWCrossPoint.SW2 || swcrossPoint5 == ViewportClipBox.SWCrossPoint.SW3)
                                                {
                                                    point51 = clipLineResult3.E;
                                                }
                                            }
                                            bool alreadyMarked = false;
                                            foreach (Point rhs in pointArray)
                                            {
                                                // Both points are mapped to screen space before they
                                                // are compared, and IsNearXY ignores depth. Two
                                                // pieces whose ends coincide on screen therefore
                                                // produce a single mark, even at different depths.
                                                Point lhs = rhs;
                                                Point point52 = point51;
                                                if (drawingSurface != null)
                                                {
                                                    Matrix transformMatrix2 = drawingSurface.TransformMatrix;
                                                    lhs *= transformMatrix2;
                                                    Matrix transformMatrix3 = drawingSurface.TransformMatrix;
                                                    point52 *= transformMatrix3;
                                                }
                                                if (point52.IsNearXY(lhs))
                                                {
                                                    alreadyMarked = true;
                                                    break;
                                                }
                                            }
                                            if (!alreadyMarked)
                                            {
                                                bool leaveSizeDispError2 = !chainedItem2.ConnectEnd;
                                                Primitives primitives9 = GetPrimitivesSectionMark(GetSectionMarkType(), outerRadius, point51, leaveSizeDispError2, drawingSurface);
                                                if (primitives9 != null)
                                                {
                                                    foreach (string clipSectionKey in primitives9.Keys)
                                                    {
                                                        if (cgColors != null)
                                                        {
                                                            Color color11 = cgColors[index4];
                                                            primitives9[clipSectionKey].SetPenColor(color11);
                                                            Color color12 = cgColors[index4];
                                                            primitives9[clipSectionKey].SetCGColor(color12);
                                                        }
                                                        string delimiter = ".";
                                                        // The key joins "SectionMark", the item number, a
                                                        // dot, the clip index and the mark's own key, for
                                                        // example "SectionMark2.0" plus that key. This keeps
                                                        // the marks of each end and each piece apart.
                                                        string value = string.Concat(new object[]
                                                        {
                                                            "SectionMark",
                                                            chainedItem2.No,
                                                            delimiter,
                                                            index4,
                                                            clipSectionKey
                                                        });
                                                        primitives.Add(value, primitives9[clipSectionKey]);
                                                    }
                                                }
                                                pointArray.Add(point51);
                                            }
                                        }
                                        if (drawCenterLine)
                                        {
                                            // The cross for a pipe is placed by the same
                                            // first-piece and last-piece rule as the duct section
                                            // mark, not by the per-piece positions used for the
                                            // marks. Its colour is the end's zone colour, applied
                                            // only when per-piece colours exist.
                                            Point point54 = chainedItem2.Point;
                                            if (clipLines != null && clipLines.Count > 0)
                                            {
                                                if (chainedItem2.No == 1 && (clipLines[0].SW & ViewportClipBox.SWCrossPoint.SW1) != 0)
                                                {
                                                    point54 = clipLines[0].S;
                                                }
                                                else if (chainedItem2.No == 2)
                                                {
                                                    int index5 = clipLines.Count - 1;
                                                    if ((clipLines[index5].SW & ViewportClipBox.SWCrossPoint.SW2) != 0)
                                                    {
                                                        int index6 = clipLines.Count - 1;
                                                        point54 = clipLines[index6].E;
                                                    }
                                                }
                                            }
                                            Point point55 = point44 * length;
                                            Point start11 = point54 + point55;
                                            Point point56 = point44 * length;
                                            Point start12 = point54 - point56;
                                            Primitive primitivesPipeCenterline5 = GetPrimitivesPipeCenterline(start12, start11, 0.0, 0.0, penColor, penWidth, penPattern);
                                            Point point57 = point45 * length;
                                            Point start13 = point54 + point57;
                                            Point point58 = point45 * length;
                                            Point start14 = point54 - point58;
                                            Primitive primitivesPipeCenterline6 = GetPrimitivesPipeCenterline(start14, start13, 0.0, 0.0, penColor, penWidth, penPattern);
                                            primitivesPipeCenterline5.NotSearch = true;
                                            primitivesPipeCenterline6.NotSearch = true;
                                            if (cgColors != null)
                                            {
                                                Color crossColor = (chainedItem2.No == 1) ? colorSW1 : color;
                                                primitivesPipeCenterline5.SetPenColor(crossColor);
                                                primitivesPipeCenterline6.SetPenColor(crossColor);
                                                primitivesPipeCenterline5.SetCGColor(crossColor);
                                                primitivesPipeCenterline6.SetCGColor(crossColor);
                                            }
                                            primitives.Add("cross1", primitivesPipeCenterline5);
                                            primitives.Add("cross2", primitivesPipeCenterline6);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // In single depiction a run seen end-on becomes a section mark and a circle of
                    // the outer radius at its connected end. When the run is reversed relative to
                    // the view only the start is tried, and the method returns early.
                    if (isSingle)
                    {
                        Point point59 = Point.ZVector;
                        Matrix reverseMatrix7 = drawingSurface.TransformReverseMatrix;
                        point59 *= reverseMatrix7;
                        Point vector9 = realLine.Vector;
                        bool isReversed = false;
                        // The test uses the trimmed realLine. isReversed reports whether the run
                        // points against the viewing direction or along it.
                        if (vector9.IsParallel(point59, ref isReversed))
                        {
                            // The circle's normal is the viewing direction. Its reference vector
                            // comes from this entity's alignment YVector.
                            PartsAlignmentInfo partsAlignmentInfo4 = base.PartsAlignmentInfo;
                            Point yvector = partsAlignmentInfo4.YVector;
                            if (isReversed)
                            {
                                // For a reversed run, only the start is considered, and only if it
                                // is connected. The method then returns at once, so no cover pipe
                                // is added in that case.
                                if (items[1].ConnectEnd)
                                {
                                    Point point60 = items[1].Point;
                                    Primitives primitivesSectionMark = GetPrimitivesSectionMark(GetSectionMarkType(), outerRadius, point60, false, drawingSurface);
                                    if (primitivesSectionMark != null)
                                    {
                                        foreach (string startMarkKey in primitivesSectionMark.Keys)
                                        {
                                            if (!colorSW1.IsEmpty)
                                            {
                                                primitivesSectionMark[startMarkKey].SetPenColor(colorSW1);
                                                primitivesSectionMark[startMarkKey].SetCGColor(colorSW1);
                                            }
                                            string arg2 = string.Concat("SectionMark", startMarkKey);
                                            primitives.Add(arg2, primitivesSectionMark[startMarkKey]);
                                        }
                                    }
                                    Circle circle = new Circle();
                                    Point point62 = items[1].Point;
                                    circle.Shape.Center = point62;
                                    circle.Shape.Radius = outerRadius;
                                    circle.Shape.Normal = vector7;
                                    circle.Shape.Vector = yvector;
                                    if (!colorSW1.IsEmpty)
                                    {
                                        circle.SetPenColor(colorSW1);
                                        circle.SetCGColor(colorSW1);
                                    }
                                    // Both the start case and the end case use the key
                                    // "Barb2_Pipe", and only one of them runs per call.
                                    primitives.Add("Barb2_Pipe", circle);
                                }
                                return primitives;
                            }
                            // For a run that points along the view, the end item gets the mark and
                            // the circle when it is connected. Control then reaches the final
                            // return without a flow arrow or a cover pipe, because those belong to
                            // the else branch.
                            if (items[2].ConnectEnd)
                            {
                                Point point63 = items[2].Point;
                                Primitives primitivesSectionMark2 = GetPrimitivesSectionMark(GetSectionMarkType(), outerRadius, point63, false, drawingSurface);
                                if (primitivesSectionMark2 != null)
                                {
                                    foreach (string endMarkKey in primitivesSectionMark2.Keys)
                                    {
                                        if (!color.IsEmpty)
                                        {
                                            primitivesSectionMark2[endMarkKey].SetPenColor(color);
                                            primitivesSectionMark2[endMarkKey].SetCGColor(color);
                                        }
                                        string arg3 = string.Concat("SectionMark", endMarkKey);
                                        primitives.Add(arg3, primitivesSectionMark2[endMarkKey]);
                                    }
                                }
                                Circle circle2 = new Circle();
                                Point point65 = items[2].Point;
                                circle2.Shape.Center = point65;
                                circle2.Shape.Radius = outerRadius;
                                circle2.Shape.Normal = vector7;
                                circle2.Shape.Vector = yvector;
                                if (!color.IsEmpty)
                                {
                                    circle2.SetPenColor(color);
                                    circle2.SetCGColor(color);
                                }
                                primitives.Add("Barb2_Pipe", circle2);
                            }
                        }
                    }
                    else
                    {
                        // Flow arrows are not drawn on flow, plan or facility surfaces. They are
                        // drawn only when the midpoint is visible, meaning it is not hidden and
                        // lies on a clipped piece.
                        if (drawingSurface.IsNeedFlow && drawingSurface.Type != DrawingSurfaceType.Flow && drawingSurface.Type != DrawingSurfaceType.Plan && drawingSurface.Type != DrawingSurfaceType.Facility && IsFlowDisp() && !isDegenerate)
                        {
                            bool flowVisible = true;
                            if (hideAreaList != null)
                            {
                                Point vector10 = realLine.Middle;
                                if (hideAreaList.IsHide(vector10))
                                {
                                    flowVisible = false;
                                }
                            }
                            if (flowVisible && !clipLines.ContainsSW(ViewportClipBox.SWCrossPoint.SW0))
                            {
                                Point middle = realLine.Middle;
                                // When no piece is a full SW0 piece, the midpoint must lie on one
                                // of the clipped pieces for the arrow to be drawn.
                                flowVisible = clipLines.IsOnLine(middle);
                            }
                            if (flowVisible)
                            {
                                ExpandRouteInfo expandRouteInfo = GetExpandRouteInfo();
                                if (expandRouteInfo != null)
                                {
                                    // A near-zero expand length is raised to 1.0, which keeps the
                                    // arrow from degenerating.
                                    if (Calc.IsNearZero(expandRouteInfo.L))
                                    {
                                        expandRouteInfo.L = 1.0;
                                    }
                                    // The arrow is built from the trimmed realLine. Its colour
                                    // comes from the zone at the expand route's point, not from
                                    // the midpoint.
                                    Primitives flowDispPrimitive = GetFlowDispPrimitive(realLine, drawingSurface);
                                    if (flowDispPrimitive != null)
                                    {
                                        Color empty = Color.Empty;
                                        if (zoneLines != null)
                                        {
                                            Color checkModeUnsetEntity3 = Application.SystemColors.CheckModeUnsetEntity;
                                            empty = zoneLines.GetColor(expandRouteInfo.Point, checkModeUnsetEntity3);
                                        }
                                        foreach (string flowKey in flowDispPrimitive.Keys)
                                        {
                                            if (!empty.IsEmpty)
                                            {
                                                flowDispPrimitive[flowKey].SetPenColor(empty);
                                                flowDispPrimitive[flowKey].SetCGColor(empty);
                                            }
                                            primitives.Add(flowKey, flowDispPrimitive[flowKey]);
                                        }
                                    }
                                }
                            }
                        }
                        // The cover pipe is added after everything else, and only on the
                        // non-single path. -1 and clipCheck are passed on unchanged.
                        Primitives primitivesCoverPipe = GetPrimitivesCoverPipe(drawingSurface, -1, clipCheck);
                        if (primitivesCoverPipe != null)
                        {
                            foreach (string key3 in primitivesCoverPipe.Keys)
                            {
                                primitives.Add(key3, primitivesCoverPipe[key3]);
                            }
                        }
                    }
                    return primitives;
                }
            }
            // This is reached when the parts item is null, when it has no parts and only empty
            // property data, or when either end item is missing.
            return GetQuestionPrimitives(drawingSurface);
        }
    }
}
