/*
 * Builds a ValleLia.Math.Mesh for a SteelOfCType solid from a base point, a normal, a direction
 * vector, section sizes and cut values for its lower and upper ends. An optional gap first moves
 * the base point and enlarges every length by twice the gap. All lengths are then rounded and
 * passed to GetPoints, whose point list is extended with derived points and loaded into the mesh
 * as vertices. Faces are then added by vertex index in groups: end rings for each cut, bridge
 * faces between the lower and upper rings, two side faces, the faces between the cut rings and the
 * corner points, and a final set added in every case. Each group picks its indices and
 * FaceEdgeFlags by comparing the bottom, top and center cut values of the same end.
 */
using System;
using FaceEdgeFlags = ValleLia.Math.Mesh.FaceEdgeFlags;

namespace ValleLia.Primitives
{
    public partial class SteelOfCType : Primitive
    {
        /// <summary>
        /// The double parameters are copies, so the gap and rounding changes below alter only the
        /// values this method works with. cutTypeOfLower, cutTypeOfUpper, cutAngleOfLower and
        /// cutAngleOfUpper are read only when they are passed to GetPoints. Every face decision
        /// below depends only on the top, center and bottom cut lengths.
        /// </summary>
        public static ValleLia.Math.Mesh CreateMesh(ValleLia.Math.Point basePoint, ValleLia.Math.Point normal, ValleLia.Math.Point vector, double heightA, double heightB, double thicknessA, double thicknessB, double depth, SteelOfCType.CutTypeFlag cutTypeOfLower, double cutAngleOfLower, double cutTopOfLower, double cutCenterOfLower, double cutBottomOfLower, SteelOfCType.CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper, double cutTopOfUpper, double cutCenterOfUpper, double cutBottomOfUpper, double gap)
        {
            // A zero gap skips the adjustment, so the sizes reach rounding exactly as passed. A
            // negative gap runs the same arithmetic and shrinks every size by twice its magnitude.
            if (gap != 0)
            {
                // The base point moves back along vector by gap and then along Cross(normal,
                // vector) by gap. With gap 2 the net shift is -2·vector + 2·Cross(normal, vector).
                ValleLia.Math.Point multiply = vector * gap;
                basePoint.op_SubtractionAssignment(multiply);
                multiply = ValleLia.Math.Point.Cross(normal, vector) * gap;
                basePoint.op_AdditionAssignment(multiply);
                // Each length grows by the gap on both sides, hence the doubled value. With gap
                // 1.5, heightA 100 becomes 103 and thicknessA 6 becomes 9. Cut angles are not
                // lengths and stay unchanged.
                double doubleGap = gap * 2;
                heightA = doubleGap + heightA;
                heightB = doubleGap + heightB;
                depth = doubleGap + depth;
                thicknessA = doubleGap + thicknessA;
                thicknessB = doubleGap + thicknessB;
                // Top, center and bottom cut values of each end all gain the same offset, so the
                // offset alone does not change which of them is larger, and the branches below are
                // chosen as they would be without a gap.
                cutTopOfLower = doubleGap + cutTopOfLower;
                cutTopOfUpper = doubleGap + cutTopOfUpper;
                cutCenterOfLower = doubleGap + cutCenterOfLower;
                cutCenterOfUpper = doubleGap + cutCenterOfUpper;
                cutBottomOfLower = doubleGap + cutBottomOfLower;
                cutBottomOfUpper = doubleGap + cutBottomOfUpper;
            }
            // Rounding comes after the gap, so the padded values are the ones rounded. Every later
            // comparison uses these rounded values, including the exact == tests that set the last
            // edge flags.
            heightA = ValleLia.Math.Calc.Round(heightA);
            heightB = ValleLia.Math.Calc.Round(heightB);
            depth = ValleLia.Math.Calc.Round(depth);
            thicknessA = ValleLia.Math.Calc.Round(thicknessA);
            thicknessB = ValleLia.Math.Calc.Round(thicknessB);
            cutTopOfLower = ValleLia.Math.Calc.Round(cutTopOfLower);
            cutTopOfUpper = ValleLia.Math.Calc.Round(cutTopOfUpper);
            cutCenterOfLower = ValleLia.Math.Calc.Round(cutCenterOfLower);
            cutCenterOfUpper = ValleLia.Math.Calc.Round(cutCenterOfUpper);
            cutBottomOfLower = ValleLia.Math.Calc.Round(cutBottomOfLower);
            cutBottomOfUpper = ValleLia.Math.Calc.Round(cutBottomOfUpper);
            // GetPoints receives the rounded lengths together with the cut types and angles. Every
            // vertex index used below is a position in the array it returns or in the points
            // appended to it next.
            ValleLia.Math.PointArray points = SteelOfCType.GetPoints(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper);
            // Each appended point has the form p[a] + (p[b] - p[c]): point a moved by the vector
            // from c to b. This is the corner opposite c in the parallelogram spanned from c to a
            // and from c to b. With c = (0,0,0), b = (5,0,0) and a = (0,10,0) the result is
            // (5,10,0). Faces address vertices only by position, so adding, removing or reordering
            // any of these Add calls shifts every later index and scrambles the faces below.
            points.Add(points[6] + (points[0] - points[7]));
            points.Add(points[5] + (points[3] - points[4]));
            points.Add(points[14] + (points[8] - points[15]));
            points.Add(points[13] + (points[11] - points[12]));
            points.Add(points[22] + (points[4] - points[5]));
            points.Add(points[26] + (points[12] - points[13]));
            points.Add(points[16] + (points[21] - points[20]));
            points.Add(points[6] + (points[22] - points[23]));
            points.Add(points[18] + (points[25] - points[24]));
            points.Add(points[14] + (points[26] - points[27]));
            points.Add(points[35] + (points[4] - points[5]));
            points.Add(points[37] + (points[12] - points[13]));
            points.Add(points[32] + (points[3] - points[4]));
            points.Add(points[22] + (points[29] - points[5]));
            points.Add(points[21] + (points[2] - points[17]));
            points.Add(points[38] + (points[3] - points[4]));
            points.Add(points[35] + (points[29] - points[5]));
            points.Add(points[34] + (points[2] - points[17]));
            points.Add(points[33] + (points[11] - points[12]));
            points.Add(points[26] + (points[31] - points[13]));
            points.Add(points[25] + (points[10] - points[19]));
            points.Add(points[39] + (points[11] - points[12]));
            points.Add(points[37] + (points[31] - points[13]));
            points.Add(points[36] + (points[10] - points[19]));
            points.Add(points[23] + (points[7] - points[6]));
            points.Add(points[27] + (points[15] - points[14]));
            points.Add(points[17] + (points[20] - points[21]));
            points.Add(points[5] + (points[23] - points[22]));
            points.Add(points[19] + (points[24] - points[25]));
            points.Add(points[13] + (points[27] - points[26]));
            points.Add(points[55] + (points[7] - points[6]));
            points.Add(points[57] + (points[15] - points[14]));
            points.Add(points[52] + (points[0] - points[7]));
            points.Add(points[23] + (points[28] - points[6]));
            points.Add(points[20] + (points[1] - points[16]));
            points.Add(points[58] + (points[0] - points[7]));
            points.Add(points[55] + (points[28] - points[6]));
            points.Add(points[54] + (points[1] - points[16]));
            points.Add(points[53] + (points[8] - points[15]));
            points.Add(points[27] + (points[30] - points[14]));
            points.Add(points[24] + (points[9] - points[18]));
            points.Add(points[59] + (points[8] - points[15]));
            points.Add(points[57] + (points[30] - points[14]));
            points.Add(points[56] + (points[9] - points[18]));
            // The whole point list goes into a new mesh in one AddVertex call before any face is
            // added, so each face index below refers to a point in this list.
            ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
            mesh.AddVertex(points);

            // All four flags start Invisible. lowerBottomEdge and upperBottomEdge become Visible
            // when that end's bottom is uncut, or when its bottom and top both sit at the center.
            // The side flags become Visible under the cut conditions tested in the branches and
            // again before the side faces.
            FaceEdgeFlags lowerBottomEdge = FaceEdgeFlags.Invisible;
            FaceEdgeFlags upperBottomEdge = FaceEdgeFlags.Invisible;
            FaceEdgeFlags lowerSideEdge = FaceEdgeFlags.Invisible;
            FaceEdgeFlags upperSideEdge = FaceEdgeFlags.Invisible;
            // flags is a scratch value that is reassigned right before each group that reads it,
            // so no group depends on a value left by another.
            FaceEdgeFlags flags;
            // Each assignment below gives these arrays twelve vertex indices. Entries 0–9 form
            // five pairs that are matched slot by slot with the other end's array to make five
            // bridge quads. Entries 10 and 11 feed the two side faces.
            short[] lowerBottom;
            short[] upperBottom;
            short[] lowerTop;
            short[] upperTop;

            // The lower bottom has three cases. When the bottom is below center, six faces join
            // ring 4,5,29,3,2,17 to ring 32,22,41,40,42,21. When the bottom is at or above center
            // but below the top, ring 38,35,44,43,45,34 becomes the end directly. Otherwise the
            // uncut ring is the end. Example: bottom 20, center 50 and top 80 take the first case
            // with its second step.
            if (cutBottomOfLower < cutCenterOfLower)
            {
                // With the top also below center the end stops at ring 32,22,41,40,42,21 and
                // lowerSideEdge turns Visible. Otherwise five more faces step on to ring
                // 38,35,44,43,45,34, and that ring becomes the end.
                if (cutTopOfLower < cutCenterOfLower)
                {
                    lowerBottom = new short[] { 32, 22, 41, 40, 40, 32, 42, 41, 21, 42, 22, 21 };
                    lowerSideEdge = FaceEdgeFlags.Visible;
                }
                else
                {
                    lowerBottom = new short[] { 38, 35, 44, 43, 43, 38, 45, 44, 34, 45, 35, 34 };
                    // The five step faces take Visible as their first flag only when the bottom
                    // sits at the center. Bottom 50 against center 50 gives Visible, and bottom 20
                    // against center 50 gives Invisible.
                    flags = !ValleLia.Math.Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
                    mesh.AddFace((short)32, (short)22, (short)35, (short)38, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)41, (short)40, (short)43, (short)44, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                    mesh.AddFace((short)42, (short)41, (short)44, (short)45, flags, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)40, (short)32, (short)38, (short)43, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)21, (short)42, (short)45, (short)34, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                }
                // These six quads run slot by slot from ring 4,5,29,3,2,17 to ring
                // 32,22,41,40,42,21: 4→32, 5→22, 29→41, 3→40, 2→42, 17→21. They are added whether
                // or not the second step above was added.
                mesh.AddFace((short)4, (short)5, (short)22, (short)32, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)5, (short)17, (short)21, (short)22, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)29, (short)3, (short)40, (short)41, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)2, (short)29, (short)41, (short)42, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)3, (short)4, (short)32, (short)40, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)17, (short)2, (short)42, (short)21, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
            }
            else if (cutBottomOfLower < cutTopOfLower)
            {
                lowerBottom = new short[] { 38, 35, 44, 43, 43, 38, 45, 44, 34, 45, 35, 34 };
                // When the bottom and top are nearly equal, the five faces to ring
                // 38,35,44,43,45,34 are not added. lowerBottom names that ring in both cases.
                if (!ValleLia.Math.Calc.IsNearValue(cutBottomOfLower, cutTopOfLower))
                {
                    mesh.AddFace((short)4, (short)5, (short)35, (short)38, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)29, (short)3, (short)43, (short)44, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                    mesh.AddFace((short)2, (short)29, (short)44, (short)45, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)3, (short)4, (short)38, (short)43, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)17, (short)2, (short)45, (short)34, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                }
            }
            else
            {
                // The uncut ring serves as the end, and its bridge edge is set Visible. Its first
                // pair 4,5 meets the uncut upper pair 13,12, which gives the bridge face
                // 4,5,13,12.
                lowerBottom = new short[] { 4, 5, 29, 3, 3, 4, 2, 29, 17, 2, 5, 17 };
                lowerBottomEdge = FaceEdgeFlags.Visible;
            }

            // The upper bottom mirrors the lower one. Ring 13,12,11,31,10,19 steps to
            // 26,33,46,47,48,25 and then to 37,39,49,50,51,36, keeping the same slot order so the
            // bridge faces line up with the lower rings.
            if (cutBottomOfUpper < cutCenterOfUpper)
            {
                if (cutTopOfUpper < cutCenterOfUpper)
                {
                    upperBottom = new short[] { 26, 33, 46, 47, 33, 46, 47, 48, 48, 25, 26, 25 };
                    upperSideEdge = FaceEdgeFlags.Visible;
                }
                else
                {
                    upperBottom = new short[] { 37, 39, 49, 50, 39, 49, 50, 51, 51, 36, 37, 36 };
                    // As on the lower end, the first flag of each step face is Visible only when
                    // the upper bottom sits at the center.
                    flags = !ValleLia.Math.Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
                    mesh.AddFace((short)26, (short)33, (short)39, (short)37, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)46, (short)47, (short)50, (short)49, flags, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)47, (short)48, (short)51, (short)50, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                    mesh.AddFace((short)33, (short)46, (short)49, (short)39, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)48, (short)25, (short)36, (short)51, flags, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                }
                mesh.AddFace((short)13, (short)12, (short)33, (short)26, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)19, (short)13, (short)26, (short)25, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)11, (short)31, (short)47, (short)46, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)31, (short)10, (short)48, (short)47, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)12, (short)11, (short)46, (short)33, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)10, (short)19, (short)25, (short)48, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
            }
            else if (cutBottomOfUpper < cutTopOfUpper)
            {
                upperBottom = new short[] { 37, 39, 49, 50, 39, 49, 50, 51, 51, 36, 37, 36 };
                mesh.AddFace((short)13, (short)12, (short)39, (short)37, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)11, (short)31, (short)50, (short)49, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)31, (short)10, (short)51, (short)50, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)12, (short)11, (short)49, (short)39, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)10, (short)19, (short)36, (short)51, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
            }
            else
            {
                upperBottom = new short[] { 13, 12, 11, 31, 12, 11, 31, 10, 10, 19, 13, 19 };
                upperBottomEdge = FaceEdgeFlags.Visible;
            }

            // When the bottom sits at the center, the bridge edge turns Visible only if the top
            // does too. With bottom at center and top above it, the value chosen earlier stays.
            if (ValleLia.Math.Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower))
            {
                lowerBottomEdge = !ValleLia.Math.Calc.IsNearValue(cutTopOfLower, cutCenterOfLower) ? lowerBottomEdge : FaceEdgeFlags.Visible;
            }
            if (ValleLia.Math.Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper))
            {
                upperBottomEdge = !ValleLia.Math.Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper) ? upperBottomEdge : FaceEdgeFlags.Visible;
            }
            // These five bridge faces pair the lower-bottom and upper-bottom rings slot by slot.
            // Vertices 0–1 come from the lower ring and 2–3 from the upper ring. lowerBottomEdge
            // and upperBottomEdge fill the first and third flag positions, and the other two flags
            // are fixed per slot.
            mesh.AddFace(lowerBottom[0], lowerBottom[1], upperBottom[0], upperBottom[1], lowerBottomEdge, FaceEdgeFlags.Visible, upperBottomEdge, FaceEdgeFlags.Visible);
            mesh.AddFace(lowerBottom[2], lowerBottom[3], upperBottom[2], upperBottom[3], lowerBottomEdge, FaceEdgeFlags.Visible, upperBottomEdge, FaceEdgeFlags.Invisible);
            mesh.AddFace(lowerBottom[4], lowerBottom[5], upperBottom[4], upperBottom[5], lowerBottomEdge, FaceEdgeFlags.Visible, upperBottomEdge, FaceEdgeFlags.Visible);
            mesh.AddFace(lowerBottom[6], lowerBottom[7], upperBottom[6], upperBottom[7], lowerBottomEdge, FaceEdgeFlags.Invisible, upperBottomEdge, FaceEdgeFlags.Visible);
            mesh.AddFace(lowerBottom[8], lowerBottom[9], upperBottom[8], upperBottom[9], lowerBottomEdge, FaceEdgeFlags.Visible, upperBottomEdge, FaceEdgeFlags.Invisible);

            // Both flags start Invisible. The uncut cases turn them Visible, and so does the case
            // where top and bottom both sit at the center.
            FaceEdgeFlags lowerTopEdge = FaceEdgeFlags.Invisible;
            FaceEdgeFlags upperTopEdge = FaceEdgeFlags.Invisible;
            // The lower top mirrors the bottom logic with top and bottom swapped. Ring
            // 6,7,0,28,1,16 steps to 23,52,60,61,62,20 when the top is below center. It steps on
            // to 55,58,63,64,65,54 when the bottom is not also below center. A top below the
            // bottom but not below center uses the last ring directly.
            if (cutTopOfLower < cutCenterOfLower)
            {
                if (cutBottomOfLower < cutCenterOfLower)
                {
                    lowerTop = new short[] { 23, 52, 60, 61, 52, 60, 61, 62, 62, 20, 23, 20 };
                    lowerSideEdge = FaceEdgeFlags.Visible;
                }
                else
                {
                    lowerTop = new short[] { 55, 58, 63, 64, 58, 63, 64, 65, 65, 54, 55, 54 };
                    // The first flag of each step face is Visible only when the top sits at the
                    // center. Top 30 against center 50 gives Invisible.
                    flags = !ValleLia.Math.Calc.IsNearValue(cutTopOfLower, cutCenterOfLower) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
                    mesh.AddFace((short)23, (short)52, (short)58, (short)55, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)60, (short)61, (short)64, (short)63, flags, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)61, (short)62, (short)65, (short)64, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                    mesh.AddFace((short)52, (short)60, (short)63, (short)58, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)62, (short)20, (short)54, (short)65, flags, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                }
                // These six quads join ring 6,7,0,28,1,16 to ring 23,52,60,61,62,20 slot by slot:
                // 6→23, 7→52, 0→60, 28→61, 1→62, 16→20.
                mesh.AddFace((short)6, (short)7, (short)52, (short)23, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)16, (short)6, (short)23, (short)20, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)0, (short)28, (short)61, (short)60, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)28, (short)1, (short)62, (short)61, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)7, (short)0, (short)60, (short)52, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)1, (short)16, (short)20, (short)62, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
            }
            else if (cutTopOfLower < cutBottomOfLower)
            {
                lowerTop = new short[] { 55, 58, 63, 64, 58, 63, 64, 65, 65, 54, 55, 54 };
                mesh.AddFace((short)6, (short)7, (short)58, (short)55, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)0, (short)28, (short)64, (short)63, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)28, (short)1, (short)65, (short)64, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)7, (short)0, (short)63, (short)58, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)1, (short)16, (short)54, (short)65, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
            }
            else
            {
                lowerTop = new short[] { 6, 7, 0, 28, 7, 0, 28, 1, 1, 16, 6, 16 };
                lowerTopEdge = FaceEdgeFlags.Visible;
            }

            // The upper top mirrors the lower top. Ring 15,14,30,8,9,18 steps to 53,27,66,67,68,24
            // and then to 59,57,69,70,71,56.
            if (cutTopOfUpper < cutCenterOfUpper)
            {
                if (cutBottomOfUpper < cutCenterOfUpper)
                {
                    upperTop = new short[] { 53, 27, 67, 66, 66, 53, 68, 67, 24, 68, 27, 24 };
                    upperSideEdge = FaceEdgeFlags.Visible;
                }
                else
                {
                    upperTop = new short[] { 59, 57, 70, 69, 69, 59, 71, 70, 56, 71, 57, 56 };
                    flags = !ValleLia.Math.Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
                    mesh.AddFace((short)53, (short)27, (short)57, (short)59, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)67, (short)66, (short)69, (short)70, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                    mesh.AddFace((short)68, (short)67, (short)70, (short)71, flags, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)66, (short)53, (short)59, (short)69, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)24, (short)68, (short)71, (short)56, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                }
                mesh.AddFace((short)15, (short)14, (short)27, (short)53, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)14, (short)18, (short)24, (short)27, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)30, (short)8, (short)66, (short)67, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)9, (short)30, (short)67, (short)68, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)8, (short)15, (short)53, (short)66, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)18, (short)9, (short)68, (short)24, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
            }
            else if (cutTopOfUpper < cutBottomOfUpper)
            {
                upperTop = new short[] { 59, 57, 70, 69, 69, 59, 71, 70, 56, 71, 57, 56 };
                mesh.AddFace((short)15, (short)14, (short)57, (short)59, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)30, (short)8, (short)69, (short)70, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)9, (short)30, (short)70, (short)71, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)8, (short)15, (short)59, (short)69, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)18, (short)9, (short)71, (short)56, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
            }
            else
            {
                upperTop = new short[] { 15, 14, 30, 8, 8, 15, 9, 30, 18, 9, 14, 18 };
                upperTopEdge = FaceEdgeFlags.Visible;
            }

            // Same rule as for the bottom edges. The top edge turns Visible when the top sits at
            // the center and the bottom does as well.
            if (ValleLia.Math.Calc.IsNearValue(cutTopOfLower, cutCenterOfLower))
            {
                lowerTopEdge = !ValleLia.Math.Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower) ? lowerTopEdge : FaceEdgeFlags.Visible;
            }
            if (ValleLia.Math.Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper))
            {
                upperTopEdge = !ValleLia.Math.Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper) ? upperTopEdge : FaceEdgeFlags.Visible;
            }
            // These five faces bridge the lower-top and upper-top rings slot by slot. With both
            // ends uncut, the first face is 6,7,15,14.
            mesh.AddFace(lowerTop[0], lowerTop[1], upperTop[0], upperTop[1], lowerTopEdge, FaceEdgeFlags.Visible, upperTopEdge, FaceEdgeFlags.Visible);
            mesh.AddFace(lowerTop[2], lowerTop[3], upperTop[2], upperTop[3], lowerTopEdge, FaceEdgeFlags.Invisible, upperTopEdge, FaceEdgeFlags.Visible);
            mesh.AddFace(lowerTop[4], lowerTop[5], upperTop[4], upperTop[5], lowerTopEdge, FaceEdgeFlags.Visible, upperTopEdge, FaceEdgeFlags.Visible);
            mesh.AddFace(lowerTop[6], lowerTop[7], upperTop[6], upperTop[7], lowerTopEdge, FaceEdgeFlags.Visible, upperTopEdge, FaceEdgeFlags.Invisible);
            mesh.AddFace(lowerTop[8], lowerTop[9], upperTop[8], upperTop[9], lowerTopEdge, FaceEdgeFlags.Invisible, upperTopEdge, FaceEdgeFlags.Visible);

            // The lower side edge turns Visible when bottom and top both sit at the center, or
            // when one sits at the center and the other is below it. Example: bottom 50, center 50
            // and top 30 give Visible. Bottom 50, center 50 and top 70 leave the earlier value,
            // which is Invisible there.
            bool lowerBottomAtCenter = ValleLia.Math.Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower);
            bool lowerTopAtCenter = ValleLia.Math.Calc.IsNearValue(cutTopOfLower, cutCenterOfLower);
            if (lowerBottomAtCenter && lowerTopAtCenter || (lowerBottomAtCenter && cutTopOfLower < cutCenterOfLower || lowerTopAtCenter && cutBottomOfLower < cutCenterOfLower))
            {
                lowerSideEdge = FaceEdgeFlags.Visible;
            }
            bool upperBottomAtCenter = ValleLia.Math.Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper);
            bool upperTopAtCenter = ValleLia.Math.Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper);
            if (upperBottomAtCenter && upperTopAtCenter || (upperBottomAtCenter && cutTopOfUpper < cutCenterOfUpper || upperTopAtCenter && cutBottomOfUpper < cutCenterOfUpper))
            {
                upperSideEdge = FaceEdgeFlags.Visible;
            }
            // The side faces take entries 10 and 11 from all four arrays. With every end uncut
            // this gives faces 5,6,14,13 and 19,18,16,17.
            mesh.AddFace(lowerBottom[10], lowerTop[10], upperTop[10], upperBottom[10], lowerSideEdge, FaceEdgeFlags.Visible, upperSideEdge, FaceEdgeFlags.Visible);
            mesh.AddFace(upperBottom[11], upperTop[11], lowerTop[11], lowerBottom[11], upperSideEdge, FaceEdgeFlags.Invisible, lowerSideEdge, FaceEdgeFlags.Invisible);

            // These faces fill between the cut rings and the corner points 5,6,16,17. Bottom below
            // center with top at or above it adds three faces through 35,34. Top below center with
            // bottom at or above it adds three faces through 55,54. When both are below center, no
            // face is added here.
            if (cutBottomOfLower < cutCenterOfLower && cutTopOfLower >= cutCenterOfLower)
            {
                mesh.AddFace((short)22, (short)23, (short)6, (short)35, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)20, (short)21, (short)34, (short)16, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)23, (short)20, (short)16, (short)6, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
            }
            else if (cutTopOfLower < cutCenterOfLower)
            {
                if (cutBottomOfLower >= cutCenterOfLower)
                {
                    mesh.AddFace((short)22, (short)23, (short)55, (short)5, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)20, (short)21, (short)17, (short)54, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                    mesh.AddFace((short)21, (short)22, (short)5, (short)17, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                }
            }
            else if (cutBottomOfLower >= cutCenterOfLower && cutTopOfLower >= cutCenterOfLower)
            {
                // Both values are at or above center here. Bottom below top adds seven faces, with
                // the first flags keyed to the bottom sitting at the center. Bottom above top adds
                // seven faces keyed to the top. Equal values add four faces that go straight to
                // 5,6,16,17.
                if (cutBottomOfLower < cutTopOfLower)
                {
                    flags = !ValleLia.Math.Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
                    mesh.AddFace((short)5, (short)55, (short)6, (short)35, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)54, (short)17, (short)34, (short)16, flags, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)55, (short)54, (short)16, (short)6, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)22, (short)23, (short)55, (short)5, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)20, (short)21, (short)17, (short)54, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)23, (short)20, (short)54, (short)55, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)21, (short)22, (short)5, (short)17, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                }
                else if (cutBottomOfLower > cutTopOfLower)
                {
                    flags = !ValleLia.Math.Calc.IsNearValue(cutTopOfLower, cutCenterOfLower) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
                    mesh.AddFace((short)35, (short)6, (short)55, (short)5, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)16, (short)34, (short)17, (short)54, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                    mesh.AddFace((short)34, (short)35, (short)5, (short)17, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)22, (short)23, (short)6, (short)35, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)20, (short)21, (short)34, (short)16, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)23, (short)20, (short)16, (short)6, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)21, (short)22, (short)35, (short)34, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                }
                else
                {
                    mesh.AddFace((short)22, (short)23, (short)6, (short)5, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)20, (short)21, (short)17, (short)16, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)23, (short)20, (short)16, (short)6, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)21, (short)22, (short)5, (short)17, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                }
            }
            // Mirrors the lower cases for the upper end, with 26,27,24,25 as the cut points, 37,36
            // and 57,56 as the step points, and 13,14,18,19 as the corner points.
            if (cutBottomOfUpper < cutCenterOfUpper && cutTopOfUpper >= cutCenterOfUpper)
            {
                mesh.AddFace((short)27, (short)26, (short)37, (short)14, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                mesh.AddFace((short)25, (short)24, (short)18, (short)36, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                mesh.AddFace((short)24, (short)27, (short)14, (short)18, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
            }
            else if (cutTopOfUpper < cutCenterOfUpper)
            {
                if (cutBottomOfUpper >= cutCenterOfUpper)
                {
                    mesh.AddFace((short)27, (short)26, (short)13, (short)57, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)25, (short)24, (short)56, (short)19, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)26, (short)25, (short)19, (short)13, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                }
            }
            else if (cutBottomOfUpper >= cutCenterOfUpper && cutTopOfUpper >= cutCenterOfUpper)
            {
                if (cutBottomOfUpper < cutTopOfUpper)
                {
                    flags = !ValleLia.Math.Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
                    mesh.AddFace((short)57, (short)13, (short)37, (short)14, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)19, (short)56, (short)18, (short)36, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible);
                    mesh.AddFace((short)56, (short)57, (short)14, (short)18, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)27, (short)26, (short)13, (short)57, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)25, (short)24, (short)56, (short)19, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)24, (short)27, (short)57, (short)56, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)26, (short)25, (short)19, (short)13, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                }
                else if (cutBottomOfUpper > cutTopOfUpper)
                {
                    flags = !ValleLia.Math.Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
                    mesh.AddFace((short)14, (short)37, (short)13, (short)57, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)36, (short)18, (short)56, (short)19, flags, FaceEdgeFlags.Invisible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)37, (short)36, (short)19, (short)13, flags, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)27, (short)26, (short)37, (short)14, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)25, (short)24, (short)18, (short)36, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)24, (short)27, (short)14, (short)18, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)26, (short)25, (short)36, (short)37, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                }
                else
                {
                    mesh.AddFace((short)27, (short)26, (short)13, (short)14, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)25, (short)24, (short)18, (short)19, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)24, (short)27, (short)14, (short)18, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                    mesh.AddFace((short)26, (short)25, (short)19, (short)13, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
                }
            }

            // The remaining ten faces are added in every case, five on lower-end indices and five
            // on upper-end indices.
            mesh.AddFace((short)7, (short)6, (short)28, (short)0, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
            // The exact == compares the rounded values. Top 50 against center 50 hides this edge,
            // and any difference left after rounding shows it.
            FaceEdgeFlags topOfLowerEdge = (cutTopOfLower == cutCenterOfLower) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
            mesh.AddFace((short)6, (short)16, (short)1, (short)28, topOfLowerEdge, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible);
            mesh.AddFace((short)3, (short)29, (short)5, (short)4, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
            FaceEdgeFlags bottomOfLowerEdge = (cutBottomOfLower == cutCenterOfLower) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
            mesh.AddFace((short)29, (short)2, (short)17, (short)5, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, bottomOfLowerEdge, FaceEdgeFlags.Invisible);
            // This face on the lower cut points takes the bottom flag first and the top flag
            // third, so it hides the edge on whichever side equals the center.
            mesh.AddFace((short)22, (short)21, (short)20, (short)23, bottomOfLowerEdge, FaceEdgeFlags.Visible, topOfLowerEdge, FaceEdgeFlags.Visible);
            mesh.AddFace((short)8, (short)30, (short)14, (short)15, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
            FaceEdgeFlags topOfUpperEdge = (cutTopOfUpper == cutCenterOfUpper) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
            mesh.AddFace((short)30, (short)9, (short)18, (short)14, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, topOfUpperEdge, FaceEdgeFlags.Invisible);
            mesh.AddFace((short)12, (short)13, (short)31, (short)11, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible);
            // As for the lower end, an exact match between the rounded upper bottom and center
            // hides this edge on the next face and on the closing upper face.
            FaceEdgeFlags bottomOfUpperEdge = (cutBottomOfUpper == cutCenterOfUpper) ? FaceEdgeFlags.Invisible : FaceEdgeFlags.Visible;
            mesh.AddFace((short)13, (short)19, (short)10, (short)31, bottomOfUpperEdge, FaceEdgeFlags.Visible, FaceEdgeFlags.Visible, FaceEdgeFlags.Invisible);
            mesh.AddFace((short)27, (short)24, (short)25, (short)26, topOfUpperEdge, FaceEdgeFlags.Visible, bottomOfUpperEdge, FaceEdgeFlags.Visible);
            // The mesh is created inside this call and returned. The method keeps no reference to
            // it.
            return mesh;
        }
    }
}
