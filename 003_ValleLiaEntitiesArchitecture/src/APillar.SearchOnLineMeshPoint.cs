/*
 * Maps an edge name and a ratio on an H or O pillar to a point returned as text. When resistCover
 * is clear, the method first tries the steel outline edges or the get_OnLine helpers. It then
 * falls back to the vertex ring of the cover mesh at primitive index 1, choosing the index layout
 * by vertex count: 52 or 20 for H, 20 for O. Each edge is a fixed pair of indices, and the ratio
 * taken from name is applied between them with Line.Lerp. An unsupported type, a missing
 * primitive, an unhandled layout or a name found on no path all end in an empty string.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Mesh = ValleLia.Primitives.Mesh;

namespace ValleLia.Entities.Architecture
{
    public partial class APillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
    {
        /// <summary>
        /// Returns the point at a ratio along a named edge of the pillar section or its cover, as
        /// the text of a Point. The ratio is read from a bracketed parameter in name. Any
        /// unsupported pillar type, missing geometry or unknown prmName gives an empty string
        /// rather than an exception, so callers must treat "" as "no point".
        /// </summary>
        private string GetParameterOfSerchOnLineMeshPoint(string name, string prmName)
        {
            // Only H and O sections have named edges. Every other pillar type exits before any
            // primitives are built.
            if (Type != APillar.PillarType.HType && Type != APillar.PillarType.OType)
            {
                // Returning before GetPrimitives means other pillar types build no geometry. The
                // caller gets the same empty string as for an unknown name, so the result alone
                // cannot tell the two cases apart.
                return "";
            }
            // The code relies on the primitive order. Index 0 is cast to the steel section type,
            // and index 1 is read as the cover mesh further down. Changing the order in
            // GetPrimitives breaks both lookups.
            PrimitiveList primitives = GetPrimitives(null);
            // A null list ends the call at once. This exit and the one above return without
            // GC.KeepAlive, since no geometry has been read at that point.
            if (primitives == null)
            {
                // Any null result from GetPrimitives becomes the empty string, so callers need no
                // separate failure check.
                return "";
            }
            // The ratio along the chosen edge comes from the bracketed part of name. 0 is passed
            // as the second argument. Every branch below reuses this one value, so all edges share
            // the same parameter.
            double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
            // Without the cover flag, points come from the steel outline or from the get_OnLine
            // helpers. A name not matched in this block does not return here. It falls through to
            // the mesh lookup below, which then needs a second primitive.
            if (!resistCover && primitives.Count > 0)
            {
                // With resistCover set, the whole steel block is skipped and only the cover mesh
                // below can yield a point. For example, a name whose bracket holds 0.3 makes every
                // edge reached below return the point 30 percent of the way from its first index
                // to its second.
                if (Type == APillar.PillarType.HType)
                {
                    // The as cast yields null if the first primitive is not a SteelOfHType, so
                    // reading Edges assumes that GetPrimitives places the H steel first for HType.
                    PointArray edges = (primitives[0] as SteelOfHType).Edges;
                    // The Simple cover shape follows the H outline edge by edge. The other shapes
                    // use a reduced set of names: four sides per level plus four vertical edges.
                    if (ResistCoverShape == ResistCoverSetting.Shape.HShape)
                    {
                        // Names are tested in a fixed order and the first match returns. A name
                        // added to this branch is only found if its test sits inside the branch;
                        // otherwise the name drops to the mesh lookup.
                        if (prmName == "OnLineCoverTopOfLower")
                        {
                            // Some names go through the get_OnLine helpers instead of indexing
                            // edges directly. Those helpers own their own point choice. This
                            // method only forwards the ratio.
                            Point point = get_OnLineTopOfLowerPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            // Keeps this pillar reachable until its geometry has been read and
                            // formatted. Every return path repeats the call, so any new branch
                            // should do the same.
                            GC.KeepAlive(this);
                            return result;
                        }
                        // LeftTopFlangeOfLower and LeftBottomFlangeOfLower both forward to
                        // get_OnLineLeftOfLowerPoint, so they return the same point for the same
                        // ratio.
                        if (prmName == "OnLineCoverLeftTopFlangeOfLower")
                        {
                            Point point = get_OnLineLeftOfLowerPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftTopWebOfLower")
                        {
                            // For this name the ratio is measured from edges[11] toward edges[2].
                            // Following the interpolation described below, a ratio of 0 gives
                            // edges[11] and a ratio of 1 gives edges[2].
                            Point end = edges[2];
                            // Line.Lerp interpolates from its first argument toward its second.
                            // The first argument is the start of the edge. For example, with a
                            // ratio of 0.5 between (0,0) and (100,0), the result is (50,0).
                            // Swapping the two indices reverses the direction in which the ratio
                            // is measured.
                            Point point = Line.Lerp(edges[11], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftOfLower")
                        {
                            // The left and right outer sides use edge indices 24 to 31, which lie
                            // beyond the 0 to 23 range used by the other named edges. The H edge
                            // array must therefore hold at least 32 points in the Simple case.
                            Point end = edges[25];
                            // For example, with edges[24] at (0,0) and edges[25] at (0,200), a
                            // ratio of 0.25 gives (0,50).
                            Point point = Line.Lerp(edges[24], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftBottomWebOfLower")
                        {
                            // This edge runs from edges[5] to edges[8]; the RightTopWeb name
                            // further down reads the same pair in the same direction.
                            Point end = edges[8];
                            Point point = Line.Lerp(edges[5], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftBottomFlangeOfLower")
                        {
                            // Forwards to get_OnLineLeftOfLowerPoint, the helper that
                            // LeftTopFlangeOfLower also uses.
                            Point point = get_OnLineLeftOfLowerPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverBottomOfLower")
                        {
                            // The bottom side of the lower level comes from
                            // get_OnLineBottomOfLowerPoint, not from the edge array.
                            Point point = get_OnLineBottomOfLowerPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightTopFlangeOfLower")
                        {
                            // RightTopFlangeOfLower and RightBottomFlangeOfLower both forward to
                            // get_OnLineRightOfLowerPoint, so one ratio gives one point for either
                            // name.
                            Point point = get_OnLineRightOfLowerPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightTopWebOfLower")
                        {
                            // Reads edges[5] to edges[8], the same pair and direction as
                            // OnLineCoverLeftBottomWebOfLower, so both names return identical
                            // points.
                            Point end = edges[8];
                            Point point = Line.Lerp(edges[5], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightOfLower")
                        {
                            // The right outer side of the lower level runs from edges[26] to
                            // edges[27], the pair that follows the left outer side at 24 and 25.
                            Point end = edges[27];
                            Point point = Line.Lerp(edges[26], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightBottomWebOfLower")
                        {
                            // Reads edges[11] to edges[2], the same pair and direction as
                            // OnLineCoverLeftTopWebOfLower above.
                            Point end = edges[2];
                            Point point = Line.Lerp(edges[11], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightBottomFlangeOfLower")
                        {
                            // Uses the same right-side helper as RightTopFlangeOfLower.
                            Point point = get_OnLineRightOfLowerPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverTopOfUpper")
                        {
                            // From here the upper-level names repeat the lower list. The
                            // helper-based ones call the OfUpper counterpart of each lower helper
                            // with the same ratio.
                            Point point = get_OnLineTopOfUpperPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftTopFlangeOfUpper")
                        {
                            // As on the lower level, both left flange names of the upper level
                            // forward to get_OnLineLeftOfUpperPoint.
                            Point point = get_OnLineLeftOfUpperPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftTopWebOfUpper")
                        {
                            Point end = edges[23];
                            // Upper-level edges use indices 12 to 23. These mirror the lower-level
                            // indices 0 to 11, shifted by 12.
                            Point point = Line.Lerp(edges[14], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftOfUpper")
                        {
                            // The left outer side of the upper level runs from edges[28] to
                            // edges[29], four indices past the lower-level left side at 24 and 25.
                            Point end = edges[29];
                            Point point = Line.Lerp(edges[28], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftBottomWebOfUpper")
                        {
                            // This edge is measured from edges[20] toward edges[17].
                            Point end = edges[17];
                            Point point = Line.Lerp(edges[20], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftBottomFlangeOfUpper")
                        {
                            Point point = get_OnLineLeftOfUpperPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverBottomOfUpper")
                        {
                            // The upper bottom side comes from get_OnLineBottomOfUpperPoint,
                            // mirroring the lower bottom side.
                            Point point = get_OnLineBottomOfUpperPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightBottomFlangeOfUpper")
                        {
                            // RightBottomFlangeOfUpper and RightTopFlangeOfUpper both forward to
                            // get_OnLineRightOfUpperPoint.
                            Point point = get_OnLineRightOfUpperPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightBottomWebOfUpper")
                        {
                            Point end = edges[20];
                            // This is the edge of OnLineCoverLeftBottomWebOfUpper with its ends
                            // swapped. A ratio r here gives the point that 1 - r gives there; for
                            // example, 0.25 here equals 0.75 there.
                            Point point = Line.Lerp(edges[17], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightOfUpper")
                        {
                            // The right outer side of the upper level uses edges[30] to edges[31],
                            // the last two of the 32 points that this branch reads.
                            Point end = edges[31];
                            Point point = Line.Lerp(edges[30], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightTopWebOfUpper")
                        {
                            // edges[23] to edges[14] reverses the LeftTopWebOfUpper edge, so here
                            // too a ratio r matches 1 - r on that edge.
                            Point end = edges[14];
                            Point point = Line.Lerp(edges[23], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightTopFlangeOfUpper")
                        {
                            Point point = get_OnLineRightOfUpperPoint(parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        // Names without Of Lower or Of Upper are vertical edges. Each one joins
                        // point i of the lower ring to point i+12 of the upper ring. For example,
                        // OnLineCoverRightTop runs from edges[0] to edges[12].
                        if (prmName == "OnLineCoverRightTop")
                        {
                            Point end = edges[12];
                            Point point = Line.Lerp(edges[0], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftTop")
                        {
                            // LeftTop runs from edges[1] to edges[13], the second vertical edge
                            // under the i to i+12 rule.
                            Point end = edges[13];
                            Point point = Line.Lerp(edges[1], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftTopFlange")
                        {
                            // The vertical names continue with i from 2 to 11 in ring order, each
                            // ending at i+12; this one joins edges[2] and edges[14].
                            Point end = edges[14];
                            Point point = Line.Lerp(edges[2], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftTopWeb")
                        {
                            Point end = edges[15];
                            Point point = Line.Lerp(edges[3], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftBottomWeb")
                        {
                            Point end = edges[16];
                            Point point = Line.Lerp(edges[4], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftBottomFlange")
                        {
                            Point end = edges[17];
                            Point point = Line.Lerp(edges[5], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftBottom")
                        {
                            Point end = edges[18];
                            Point point = Line.Lerp(edges[6], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        // RightBottom, edges[7] to edges[19], starts the right-hand vertical
                        // names, which then run on up to edges[11].
                        if (prmName == "OnLineCoverRightBottom")
                        {
                            Point end = edges[19];
                            Point point = Line.Lerp(edges[7], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightBottomFlange")
                        {
                            Point end = edges[20];
                            Point point = Line.Lerp(edges[8], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightBottomWeb")
                        {
                            Point end = edges[21];
                            Point point = Line.Lerp(edges[9], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightTopWeb")
                        {
                            Point end = edges[22];
                            Point point = Line.Lerp(edges[10], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightTopFlange")
                        {
                            Point end = edges[23];
                            // The last vertical edge, edges[11] to edges[23], uses the highest
                            // index of each ring. Indices 24 to 31 appear only in the outer side
                            // names above.
                            Point point = Line.Lerp(edges[11], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                    }
                    else
                    {
                        // The non-Simple cover is treated as a box. Lower sides run between points
                        // 0, 1, 2, 6, 7 and 11, and upper sides run between the same points plus
                        // 12.
                        if (prmName == "OnLineCoverTopOfLower")
                        {
                            // This branch reads only indices below 24: the lower points 0, 1, 2,
                            // 6, 7 and 11 and their upper copies. The outer points 24 to 31 of the
                            // HShape branch are not used here.
                            Point end = edges[1];
                            Point point = Line.Lerp(edges[0], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftOfLower")
                        {
                            // Left side of the lower level, from edges[1] to edges[2].
                            Point end = edges[2];
                            Point point = Line.Lerp(edges[1], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightOfLower")
                        {
                            // Right side of the lower level, from edges[6] to edges[7].
                            Point end = edges[7];
                            Point point = Line.Lerp(edges[6], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverBottomOfLower")
                        {
                            Point end = edges[0];
                            // The bottom side runs from edges[11] back to edges[0], closing the
                            // lower box at the start of the array.
                            Point point = Line.Lerp(edges[11], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverTopOfUpper")
                        {
                            // The upper top side, edges[12] to edges[13], is the lower top pair
                            // shifted by 12.
                            Point end = edges[13];
                            Point point = Line.Lerp(edges[12], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeftOfUpper")
                        {
                            Point end = edges[14];
                            Point point = Line.Lerp(edges[13], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRightOfUpper")
                        {
                            Point end = edges[19];
                            Point point = Line.Lerp(edges[18], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverBottomOfUpper")
                        {
                            // The upper bottom side runs from edges[23] to edges[12], which is the
                            // lower bottom pair 11 to 0 shifted by 12.
                            Point end = edges[12];
                            Point point = Line.Lerp(edges[23], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        // These vertical edges again pair point i with point i+12. For example,
                        // OnLineCoverTop runs from edges[0] to edges[12].
                        if (prmName == "OnLineCoverTop")
                        {
                            Point end = edges[12];
                            Point point = Line.Lerp(edges[0], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverLeft")
                        {
                            // Left vertical edge, from edges[1] to edges[13].
                            Point end = edges[13];
                            Point point = Line.Lerp(edges[1], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverRight")
                        {
                            // The right vertical edge joins edges[6] and edges[18], the start of
                            // the lower right side and its upper copy.
                            Point end = edges[18];
                            Point point = Line.Lerp(edges[6], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                        if (prmName == "OnLineCoverBottom")
                        {
                            // The bottom vertical edge joins edges[7] and edges[19], the end of
                            // the lower right side and its upper copy. edges[11] has no vertical
                            // name in this branch.
                            Point end = edges[19];
                            Point point = Line.Lerp(edges[7], end, parameterBracketToDouble);
                            string result = point.ToString();
                            GC.KeepAlive(this);
                            return result;
                        }
                    }
                }
                else if (Type == APillar.PillarType.OType)
                {
                    // The box section is read as SteelOfOType. The cast assumes that GetPrimitives
                    // puts this type first for OType.
                    PointArray edges2 = (primitives[0] as SteelOfOType).Edges;
                    if (prmName == "OnLineCoverTopOfLower")
                    {
                        // The lower top and left sides map to the helpers whose names match.
                        Point point = get_OnLineTopOfLowerPoint(parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftOfLower")
                    {
                        Point point = get_OnLineLeftOfLowerPoint(parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // The lower and upper side names in this block are mapped to helpers as
                    // written. Editing a name or a helper changes which side callers snap to.
                    if (prmName == "OnLineCoverRightOfLower")
                    {
                        // For example, OnLineCoverRightOfLower with a ratio of 0.5 returns
                        // get_OnLineBottomOfLowerPoint(0.5).
                        Point point = get_OnLineBottomOfLowerPoint(parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverBottomOfLower")
                    {
                        Point point = get_OnLineRightOfLowerPoint(parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverTopOfUpper")
                    {
                        // The upper names repeat the lower mapping with the OfUpper helpers: the
                        // right side goes to the bottom helper and the bottom side goes to the
                        // right helper.
                        Point point = get_OnLineTopOfUpperPoint(parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftOfUpper")
                    {
                        Point point = get_OnLineLeftOfUpperPoint(parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightOfUpper")
                    {
                        Point point = get_OnLineBottomOfUpperPoint(parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverBottomOfUpper")
                    {
                        Point point = get_OnLineRightOfUpperPoint(parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // Vertical edges of the box run from outline point i to point i+8. For
                    // example, OnLineCoverTop runs from edges2[3] to edges2[11].
                    if (prmName == "OnLineCoverTop")
                    {
                        Point end = edges2[11];
                        Point point = Line.Lerp(edges2[3], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeft")
                    {
                        // Left vertical edge, from edges2[2] to edges2[10].
                        Point end = edges2[10];
                        Point point = Line.Lerp(edges2[2], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRight")
                    {
                        // Right vertical edge, from edges2[1] to edges2[9].
                        Point end = edges2[9];
                        Point point = Line.Lerp(edges2[1], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverBottom")
                    {
                        // Bottom vertical edge, from edges2[0] to edges2[8]. Together the four
                        // vertical edges read outline points 0 to 3 and 8 to 11, so the outline
                        // must hold at least 12 points.
                        Point end = edges2[8];
                        Point point = Line.Lerp(edges2[0], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                }
            }
            // The mesh path needs the cover as a second primitive. With only the steel present, no
            // point can be given.
            if (primitives.Count <= 1)
            {
                // A count of 0 or 1 ends here whatever name was asked for. This covers an empty
                // list as well as a list that holds only the steel section.
                GC.KeepAlive(this);
                return "";
            }
            // If the second primitive is not a Mesh, the as cast gives null and the method returns
            // an empty string.
            Mesh mesh = primitives[1] as Mesh;
            if (mesh == null)
            {
                // The second primitive exists but is not a Mesh, so no vertex layout can be read.
                GC.KeepAlive(this);
                return "";
            }
            // The vertex count of the cover mesh decides the layout below. Any count other than 52
            // or 20 yields an empty string.
            PointArray vertexPoints = mesh.Shape.GetVertexPoints();
            // For HType the vertex count picks one of two index layouts, and any other count falls
            // to the final empty return. In the 52-vertex layout, vertices 0 to 12 and 26 to 38
            // are never read.
            if (Type == APillar.PillarType.HType)
            {
                // 52 vertices correspond to the layout indexed here. The lower ring of named
                // points is at 13 to 25, and the upper ring is at 39 to 51, offset by 26.
                if (vertexPoints.Count == 52)
                {
                    // Each side joins two consecutive ring vertices. For example,
                    // OnLineCoverTopOfLower runs from vertex 13 to vertex 14.
                    if (prmName == "OnLineCoverTopOfLower")
                    {
                        Point end = vertexPoints[14];
                        Point point = Line.Lerp(vertexPoints[13], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // The lower sides step one vertex at a time through the ring in name order.
                    // The first side runs from 13 to 14, and the twelfth runs from 24 to 25.
                    if (prmName == "OnLineCoverLeftTopFlangeOfLower")
                    {
                        Point end = vertexPoints[15];
                        Point point = Line.Lerp(vertexPoints[14], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftTopWebOfLower")
                    {
                        Point end = vertexPoints[16];
                        Point point = Line.Lerp(vertexPoints[15], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftOfLower")
                    {
                        Point end = vertexPoints[17];
                        Point point = Line.Lerp(vertexPoints[16], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftBottomWebOfLower")
                    {
                        Point end = vertexPoints[18];
                        Point point = Line.Lerp(vertexPoints[17], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftBottomFlangeOfLower")
                    {
                        Point end = vertexPoints[19];
                        Point point = Line.Lerp(vertexPoints[18], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // The bottom side, 19 to 20, sits in the middle of the lower ring, between the
                    // six names with Left before it and the names with Right after it.
                    if (prmName == "OnLineCoverBottomOfLower")
                    {
                        Point end = vertexPoints[20];
                        Point point = Line.Lerp(vertexPoints[19], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightTopFlangeOfLower")
                    {
                        Point end = vertexPoints[21];
                        Point point = Line.Lerp(vertexPoints[20], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightTopWebOfLower")
                    {
                        Point end = vertexPoints[22];
                        Point point = Line.Lerp(vertexPoints[21], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightOfLower")
                    {
                        Point end = vertexPoints[23];
                        Point point = Line.Lerp(vertexPoints[22], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightBottomWebOfLower")
                    {
                        Point end = vertexPoints[24];
                        Point point = Line.Lerp(vertexPoints[23], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightBottomFlangeOfLower")
                    {
                        Point end = vertexPoints[25];
                        Point point = Line.Lerp(vertexPoints[24], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // Upper sides use the lower indices plus 26. For example,
                    // OnLineCoverTopOfUpper runs from 39 to 40, against 13 to 14 for the lower
                    // side.
                    if (prmName == "OnLineCoverTopOfUpper")
                    {
                        Point end = vertexPoints[40];
                        Point point = Line.Lerp(vertexPoints[39], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftTopFlangeOfUpper")
                    {
                        Point end = vertexPoints[41];
                        Point point = Line.Lerp(vertexPoints[40], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftTopWebOfUpper")
                    {
                        Point end = vertexPoints[42];
                        Point point = Line.Lerp(vertexPoints[41], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftOfUpper")
                    {
                        Point end = vertexPoints[43];
                        Point point = Line.Lerp(vertexPoints[42], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftBottomWebOfUpper")
                    {
                        Point end = vertexPoints[44];
                        Point point = Line.Lerp(vertexPoints[43], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftBottomFlangeOfUpper")
                    {
                        Point end = vertexPoints[45];
                        Point point = Line.Lerp(vertexPoints[44], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverBottomOfUpper")
                    {
                        Point end = vertexPoints[46];
                        Point point = Line.Lerp(vertexPoints[45], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightBottomFlangeOfUpper")
                    {
                        Point end = vertexPoints[47];
                        Point point = Line.Lerp(vertexPoints[46], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightBottomWebOfUpper")
                    {
                        Point end = vertexPoints[48];
                        Point point = Line.Lerp(vertexPoints[47], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightOfUpper")
                    {
                        Point end = vertexPoints[49];
                        Point point = Line.Lerp(vertexPoints[48], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightTopWebOfUpper")
                    {
                        Point end = vertexPoints[50];
                        Point point = Line.Lerp(vertexPoints[49], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // The last upper side, 50 to 51, ends at the final vertex, which is why the
                    // count check above asks for exactly 52.
                    if (prmName == "OnLineCoverRightTopFlangeOfUpper")
                    {
                        Point end = vertexPoints[51];
                        Point point = Line.Lerp(vertexPoints[50], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // Vertical edges join lower vertex i to upper vertex i+26. For example,
                    // OnLineCoverRightTop runs from 13 to 39.
                    if (prmName == "OnLineCoverRightTop")
                    {
                        Point end = vertexPoints[39];
                        Point point = Line.Lerp(vertexPoints[13], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // LeftTop joins 14 and 40. Each following vertical name moves both ends one
                    // vertex further.
                    if (prmName == "OnLineCoverLeftTop")
                    {
                        Point end = vertexPoints[40];
                        Point point = Line.Lerp(vertexPoints[14], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftTopFlange")
                    {
                        Point end = vertexPoints[41];
                        Point point = Line.Lerp(vertexPoints[15], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftTopWeb")
                    {
                        Point end = vertexPoints[42];
                        Point point = Line.Lerp(vertexPoints[16], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftBottomWeb")
                    {
                        Point end = vertexPoints[43];
                        Point point = Line.Lerp(vertexPoints[17], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftBottomFlange")
                    {
                        Point end = vertexPoints[44];
                        Point point = Line.Lerp(vertexPoints[18], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftBottom")
                    {
                        Point end = vertexPoints[45];
                        Point point = Line.Lerp(vertexPoints[19], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightBottom")
                    {
                        Point end = vertexPoints[46];
                        Point point = Line.Lerp(vertexPoints[20], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightBottomFlange")
                    {
                        Point end = vertexPoints[47];
                        Point point = Line.Lerp(vertexPoints[21], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightBottomWeb")
                    {
                        Point end = vertexPoints[48];
                        Point point = Line.Lerp(vertexPoints[22], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightTopWeb")
                    {
                        Point end = vertexPoints[49];
                        Point point = Line.Lerp(vertexPoints[23], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // The last vertical edge joins 24 and 50. Vertices 25 and 51 are read only by
                    // the side names RightBottomFlangeOfLower and RightTopFlangeOfUpper.
                    if (prmName == "OnLineCoverRightTopFlange")
                    {
                        Point end = vertexPoints[50];
                        Point point = Line.Lerp(vertexPoints[24], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                else if (vertexPoints.Count == 20)
                {
                    // The lower sides run between consecutive vertices 5 to 9. For example,
                    // OnLineCoverTopOfLower runs from 5 to 6.
                    if (prmName == "OnLineCoverTopOfLower")
                    {
                        Point end = vertexPoints[6];
                        Point point = Line.Lerp(vertexPoints[5], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftOfLower")
                    {
                        // Left side of the lower level, from vertex 6 to vertex 7.
                        Point end = vertexPoints[7];
                        Point point = Line.Lerp(vertexPoints[6], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightOfLower")
                    {
                        Point end = vertexPoints[8];
                        Point point = Line.Lerp(vertexPoints[7], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverBottomOfLower")
                    {
                        // The bottom side, 8 to 9, ends at the last lower vertex. In this layout
                        // vertices 0 to 4 and 10 to 14 are never read.
                        Point end = vertexPoints[9];
                        Point point = Line.Lerp(vertexPoints[8], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // The upper sides repeat the lower pattern shifted by 10. For example,
                    // OnLineCoverTopOfUpper runs from 15 to 16.
                    if (prmName == "OnLineCoverTopOfUpper")
                    {
                        Point end = vertexPoints[16];
                        Point point = Line.Lerp(vertexPoints[15], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeftOfUpper")
                    {
                        // Upper left side, from vertex 16 to vertex 17.
                        Point end = vertexPoints[17];
                        Point point = Line.Lerp(vertexPoints[16], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRightOfUpper")
                    {
                        Point end = vertexPoints[18];
                        Point point = Line.Lerp(vertexPoints[17], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverBottomOfUpper")
                    {
                        Point end = vertexPoints[19];
                        Point point = Line.Lerp(vertexPoints[18], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    // Vertical edges join vertex i to vertex i+10. For example, OnLineCoverTop
                    // runs from 5 to 15.
                    if (prmName == "OnLineCoverTop")
                    {
                        Point end = vertexPoints[15];
                        Point point = Line.Lerp(vertexPoints[5], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverLeft")
                    {
                        // The left vertical edge runs from 6 to 16. Vertices 9 and 19 are read
                        // only by the two bottom sides.
                        Point end = vertexPoints[16];
                        Point point = Line.Lerp(vertexPoints[6], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverRight")
                    {
                        Point end = vertexPoints[17];
                        Point point = Line.Lerp(vertexPoints[7], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                    if (prmName == "OnLineCoverBottom")
                    {
                        // Bottom vertical edge, from vertex 8 to vertex 18.
                        Point end = vertexPoints[18];
                        Point point = Line.Lerp(vertexPoints[8], end, parameterBracketToDouble);
                        string result = point.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                }
            }
            else if (Type == APillar.PillarType.OType && vertexPoints.Count == 20)
            {
                // The same index layout as the 20-vertex H cover applies here: the lower ring is
                // at 5 to 9 and the upper ring at 15 to 19.
                if (prmName == "OnLineCoverTopOfLower")
                {
                    Point end = vertexPoints[6];
                    Point point = Line.Lerp(vertexPoints[5], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                // Left side of the lower level, 6 to 7, as in the 20-vertex H layout.
                if (prmName == "OnLineCoverLeftOfLower")
                {
                    Point end = vertexPoints[7];
                    Point point = Line.Lerp(vertexPoints[6], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                if (prmName == "OnLineCoverRightOfLower")
                {
                    Point end = vertexPoints[8];
                    Point point = Line.Lerp(vertexPoints[7], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                if (prmName == "OnLineCoverBottomOfLower")
                {
                    Point end = vertexPoints[9];
                    Point point = Line.Lerp(vertexPoints[8], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                // The upper top side, 15 to 16, is the lower top side shifted by 10.
                if (prmName == "OnLineCoverTopOfUpper")
                {
                    Point end = vertexPoints[16];
                    Point point = Line.Lerp(vertexPoints[15], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                if (prmName == "OnLineCoverLeftOfUpper")
                {
                    Point end = vertexPoints[17];
                    Point point = Line.Lerp(vertexPoints[16], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                if (prmName == "OnLineCoverRightOfUpper")
                {
                    Point end = vertexPoints[18];
                    Point point = Line.Lerp(vertexPoints[17], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                if (prmName == "OnLineCoverBottomOfUpper")
                {
                    Point end = vertexPoints[19];
                    Point point = Line.Lerp(vertexPoints[18], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                // The vertical edges are 5 to 15, 6 to 16, 7 to 17 and 8 to 18, matching the
                // 20-vertex H cover.
                if (prmName == "OnLineCoverTop")
                {
                    Point end = vertexPoints[15];
                    Point point = Line.Lerp(vertexPoints[5], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                if (prmName == "OnLineCoverLeft")
                {
                    Point end = vertexPoints[16];
                    Point point = Line.Lerp(vertexPoints[6], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                if (prmName == "OnLineCoverRight")
                {
                    Point end = vertexPoints[17];
                    Point point = Line.Lerp(vertexPoints[7], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                if (prmName == "OnLineCoverBottom")
                {
                    Point end = vertexPoints[18];
                    Point point = Line.Lerp(vertexPoints[8], end, parameterBracketToDouble);
                    string result = point.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
            }
            // This is reached for an unknown prmName, or for a mesh whose vertex count is not
            // handled. Both cases return an empty string.
            GC.KeepAlive(this);
            return "";
        }
    }
}
