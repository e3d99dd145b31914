/*
 * Builds the closed quad mesh of a beam piece whose two ends can each be cut at three levels: top,
 * centre and bottom. The static CreateMesh optionally grows all sizes by a clearance gap, rounds
 * them and takes the base corners from GetPoints. It then appends parallelogram corners, so that
 * every possible end shape has its vertices at fixed indices. For each end and each flange side it
 * picks which of those indices the lengthwise faces join. The four edge flags on every AddFace
 * decide which quad edges are drawn as outline, so that seams between faces lying in one plane
 * stay hidden.
 */
namespace ValleLia.Primitives
{
    using ValleLia.Math;

    public partial class SteelOfHType : Primitive
    {
        /// <summary>
        /// Builds the closed surface of one H-beam piece. GetPoints supplies the first 24 corner
        /// points, and this method derives 72 more (indices 24-95). It then adds quad faces whose
        /// four edge flags decide which outlines are drawn. Faces are emitted per end
        /// ("Lower"/"Upper") and per flange side ("Top"/"Bottom"). The branch taken depends on how
        /// each end's top, centre and bottom cut values compare.
        /// </summary>
        public static Math.Mesh CreateMesh(Math.Point basePoint, Math.Point normal, Math.Point vector, double heightA, double heightB, double thicknessA, double thicknessB, double depth, CutTypeFlag cutTypeOfLower, double cutAngleOfLower, double cutTopOfLower, double cutCenterOfLower, double cutBottomOfLower, CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper, double cutTopOfUpper, double cutCenterOfUpper, double cutBottomOfUpper, double gap = 0)
        {
            // A non-zero gap grows the whole section by the gap on every side. Each size gets
            // twice the gap added, and the base point moves by one gap along Cross(normal,
            // vector). For example, gap 5 turns heightA 200 into 210 and depth 1000 into 1010. A
            // negative gap shrinks the section the same way.
            if (gap != 0.0)
            {
                // The shift along the cross axis keeps the grown section centred on the ungrown
                // one, since its width grew by 2*gap.
                basePoint += Math.Point.Cross(normal, vector) * gap;
                // All three cut values of one end get the same 2*gap, so their differences are
                // kept. Before rounding, the cut comparisons below therefore pick the same
                // branches as with no gap. For example, top 120, centre 100 and bottom 80 with gap
                // 5 become 130, 110 and 90.
                double doubleGap = gap * 2.0;
                heightA = doubleGap + heightA;
                heightB = doubleGap + heightB;
                depth = doubleGap + depth;
                // Thicknesses also grow by twice the gap. With gap 5, thicknessA 10 becomes 20, so
                // the clearance appears on both faces of each plate.
                thicknessA = doubleGap + thicknessA;
                thicknessB = doubleGap + thicknessB;
                cutTopOfLower = doubleGap + cutTopOfLower;
                cutTopOfUpper = doubleGap + cutTopOfUpper;
                cutCenterOfLower = doubleGap + cutCenterOfLower;
                cutCenterOfUpper = doubleGap + cutCenterOfUpper;
                cutBottomOfLower = doubleGap + cutBottomOfLower;
                cutBottomOfUpper = doubleGap + cutBottomOfUpper;
            }
            // Rounding happens after the gap is applied, so the grown sizes are what get rounded.
            // The strict comparisons further down act on these rounded values. Without rounding,
            // two cut values meant to be equal could fall into the wrong "<" branch.
            heightA = Calc.Round(heightA);
            heightB = Calc.Round(heightB);
            depth = Calc.Round(depth);
            thicknessA = Calc.Round(thicknessA);
            thicknessB = Calc.Round(thicknessB);
            // Each cut value is rounded on its own. The exact == tests near the end compare these
            // rounded values, not the values that were passed in.
            cutTopOfLower = Calc.Round(cutTopOfLower);
            cutTopOfUpper = Calc.Round(cutTopOfUpper);
            cutCenterOfLower = Calc.Round(cutCenterOfLower);
            cutCenterOfUpper = Calc.Round(cutCenterOfUpper);
            cutBottomOfLower = Calc.Round(cutBottomOfLower);
            cutBottomOfUpper = Calc.Round(cutBottomOfUpper);
            // The rest of the method assumes this array holds at least indices 0-23 in GetPoints'
            // order. Every Add below appends at a fixed index, so the index numbers used in
            // AddFace depend on keeping this order exactly.
            PointArray points = GetPoints(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper);
            // Each derived vertex below copies an existing vertex and moves it by the edge vector
            // between two other vertices: vertex = points[c] + (points[a] - points[b]). That is
            // the fourth corner of a parallelogram. This one becomes index 24, and each later Add
            // takes the next index.
            Math.Point origin1 = points[2];
            // The section faces at the end treat 32-35 as the first four results of this block.
            // For example, face 0, 11, 10, 35 closes on vertex4 = points[10] + points[0] -
            // points[11]. So this Add is stored at index 32 and vertexN at 31 + N. Worked numbers:
            // points[2] = (0,0,0), points[1] = (0,10,0) and points[3] = (5,0,0) give offset1 =
            // (0,10,0) and vertex1 = (5,10,0).
            Math.Point offset1 = points[1] - origin1;
            Math.Point vertex1 = points[3] + offset1;
            points.Add(vertex1);
            Math.Point origin2 = points[5];
            Math.Point offset2 = points[6] - origin2;
            Math.Point vertex2 = points[4] + offset2;
            points.Add(vertex2);
            Math.Point origin3 = points[8];
            Math.Point offset3 = points[7] - origin3;
            Math.Point vertex3 = points[9] + offset3;
            points.Add(vertex3);
            Math.Point origin4 = points[11];
            Math.Point offset4 = points[0] - origin4;
            Math.Point vertex4 = points[10] + offset4;
            points.Add(vertex4);
            // Vertices 32-35 close four parallelograms on the lower end's corners 0-11, using the
            // edges (1 - 2), (6 - 5), (7 - 8) and (0 - 11). Vertices 36-39 do the same on the
            // upper end's corners 12-23, using (13 - 14), (18 - 17), (19 - 20) and (12 - 23).
            Math.Point origin5 = points[14];
            Math.Point offset5 = points[13] - origin5;
            Math.Point vertex5 = points[15] + offset5;
            points.Add(vertex5);
            Math.Point origin6 = points[17];
            Math.Point offset6 = points[18] - origin6;
            Math.Point vertex6 = points[16] + offset6;
            points.Add(vertex6);
            Math.Point origin7 = points[20];
            Math.Point offset7 = points[19] - origin7;
            Math.Point vertex7 = points[21] + offset7;
            points.Add(vertex7);
            Math.Point origin8 = points[23];
            Math.Point offset8 = points[12] - origin8;
            Math.Point vertex8 = points[22] + offset8;
            points.Add(vertex8);
            // Vertex9 to vertex24 (indices 40-55) start from one of the end points 24-31. For the
            // lower end, 40 = 25 + (5 - 4), 41 = 26 + (8 - 9), 44 = 24 + (2 - 3) and 45 = 27 + (11
            // - 10). Indices 42, 43, 46 and 47 follow the same pattern on 28-31 for the upper end.
            Math.Point origin9 = points[4];
            Math.Point offset9 = points[5] - origin9;
            Math.Point vertex9 = points[25] + offset9;
            points.Add(vertex9);
            Math.Point origin10 = points[9];
            Math.Point offset10 = points[8] - origin10;
            Math.Point vertex10 = points[26] + offset10;
            points.Add(vertex10);
            Math.Point origin11 = points[16];
            Math.Point offset11 = points[17] - origin11;
            Math.Point vertex11 = points[29] + offset11;
            points.Add(vertex11);
            Math.Point origin12 = points[21];
            Math.Point offset12 = points[20] - origin12;
            Math.Point vertex12 = points[30] + offset12;
            points.Add(vertex12);
            Math.Point origin13 = points[3];
            Math.Point offset13 = points[2] - origin13;
            Math.Point vertex13 = points[24] + offset13;
            points.Add(vertex13);
            Math.Point origin14 = points[10];
            Math.Point offset14 = points[11] - origin14;
            Math.Point vertex14 = points[27] + offset14;
            points.Add(vertex14);
            Math.Point origin15 = points[15];
            Math.Point offset15 = points[14] - origin15;
            Math.Point vertex15 = points[28] + offset15;
            points.Add(vertex15);
            Math.Point origin16 = points[22];
            Math.Point offset16 = points[23] - origin16;
            Math.Point vertex16 = points[31] + offset16;
            points.Add(vertex16);
            // Indices 48-55 move a section corner by an edge between two end points. For example,
            // 48 = 10 + (26 - 27), 49 = 3 + (25 - 24), 50 = 9 + (27 - 26) and 51 = 4 + (24 - 25).
            // Indices 52-55 do the same with 22, 15, 21 and 16 and the points 28-31. These are the
            // stepped corners the cut branches choose.
            Math.Point origin17 = points[27];
            Math.Point offset17 = points[26] - origin17;
            Math.Point vertex17 = points[10] + offset17;
            points.Add(vertex17);
            Math.Point origin18 = points[24];
            Math.Point offset18 = points[25] - origin18;
            Math.Point vertex18 = points[3] + offset18;
            points.Add(vertex18);
            Math.Point origin19 = points[26];
            Math.Point offset19 = points[27] - origin19;
            Math.Point vertex19 = points[9] + offset19;
            points.Add(vertex19);
            Math.Point origin20 = points[25];
            Math.Point offset20 = points[24] - origin20;
            Math.Point vertex20 = points[4] + offset20;
            points.Add(vertex20);
            Math.Point origin21 = points[31];
            Math.Point offset21 = points[30] - origin21;
            Math.Point vertex21 = points[22] + offset21;
            points.Add(vertex21);
            Math.Point origin22 = points[28];
            Math.Point offset22 = points[29] - origin22;
            Math.Point vertex22 = points[15] + offset22;
            points.Add(vertex22);
            Math.Point origin23 = points[30];
            Math.Point offset23 = points[31] - origin23;
            Math.Point vertex23 = points[21] + offset23;
            points.Add(vertex23);
            Math.Point origin24 = points[29];
            Math.Point offset24 = points[28] - origin24;
            Math.Point vertex24 = points[16] + offset24;
            points.Add(vertex24);
            // From here on, some vertices are built from vertices derived just above (for example
            // 45 and 44). Each Add must therefore stay after the Add that creates the index it
            // reads.
            Math.Point origin25 = points[11];
            // Indices 56-63 work out as section corners moved by one end edge. For the lower top
            // notch: 56 = 0 + (27 - 10), 57 = 35 + (27 - 10), 58 = 32 + (24 - 3) and 59 = 1 + (24
            // - 3). For the lower bottom notch: 60 = 7 + (26 - 9), 61 = 34 + (26 - 9), 62 = 33 +
            // (25 - 4) and 63 = 6 + (25 - 4). The notch faces rely on these being parallelograms.
            Math.Point offset25 = points[0] - origin25;
            Math.Point vertex25 = points[45] + offset25;
            points.Add(vertex25);
            Math.Point origin26 = points[11];
            Math.Point offset26 = points[0] - origin26;
            Math.Point vertex26 = points[27] + offset26;
            points.Add(vertex26);
            Math.Point origin27 = points[2];
            Math.Point offset27 = points[1] - origin27;
            Math.Point vertex27 = points[24] + offset27;
            points.Add(vertex27);
            Math.Point origin28 = points[2];
            Math.Point offset28 = points[1] - origin28;
            Math.Point vertex28 = points[44] + offset28;
            points.Add(vertex28);
            Math.Point origin29 = points[8];
            Math.Point offset29 = points[7] - origin29;
            Math.Point vertex29 = points[41] + offset29;
            points.Add(vertex29);
            Math.Point origin30 = points[8];
            Math.Point offset30 = points[7] - origin30;
            Math.Point vertex30 = points[26] + offset30;
            points.Add(vertex30);
            Math.Point origin31 = points[5];
            Math.Point offset31 = points[6] - origin31;
            Math.Point vertex31 = points[25] + offset31;
            points.Add(vertex31);
            Math.Point origin32 = points[5];
            Math.Point offset32 = points[6] - origin32;
            Math.Point vertex32 = points[40] + offset32;
            points.Add(vertex32);
            // The same scheme holds for the upper end. Top notch: 64 = 12 + (31 - 22), 65 = 39 +
            // (31 - 22), 66 = 36 + (28 - 15) and 67 = 13 + (28 - 15). Bottom notch, from the next
            // block: 68 = 19 + (30 - 21), 69 = 38 + (30 - 21), 70 = 37 + (29 - 16) and 71 = 18 +
            // (29 - 16).
            Math.Point origin33 = points[23];
            Math.Point offset33 = points[12] - origin33;
            Math.Point vertex33 = points[47] + offset33;
            points.Add(vertex33);
            Math.Point origin34 = points[23];
            Math.Point offset34 = points[12] - origin34;
            Math.Point vertex34 = points[31] + offset34;
            points.Add(vertex34);
            Math.Point origin35 = points[14];
            Math.Point offset35 = points[13] - origin35;
            Math.Point vertex35 = points[28] + offset35;
            points.Add(vertex35);
            Math.Point origin36 = points[14];
            Math.Point offset36 = points[13] - origin36;
            Math.Point vertex36 = points[46] + offset36;
            points.Add(vertex36);
            Math.Point origin37 = points[20];
            Math.Point offset37 = points[19] - origin37;
            Math.Point vertex37 = points[43] + offset37;
            points.Add(vertex37);
            Math.Point origin38 = points[20];
            Math.Point offset38 = points[19] - origin38;
            Math.Point vertex38 = points[30] + offset38;
            points.Add(vertex38);
            Math.Point origin39 = points[17];
            Math.Point offset39 = points[18] - origin39;
            Math.Point vertex39 = points[29] + offset39;
            points.Add(vertex39);
            Math.Point origin40 = points[17];
            Math.Point offset40 = points[18] - origin40;
            Math.Point vertex40 = points[42] + offset40;
            points.Add(vertex40);
            // Indices 72 and 73 start from the stepped corners 48 and 49 and add the section edges
            // (8 - 9) and (5 - 4). Indices 74-77 are built from 72 and 73, so this pair must be
            // added first.
            Math.Point origin41 = points[9];
            Math.Point offset41 = points[8] - origin41;
            Math.Point vertex41 = points[48] + offset41;
            points.Add(vertex41);
            Math.Point origin42 = points[4];
            Math.Point offset42 = points[5] - origin42;
            Math.Point vertex42 = points[49] + offset42;
            points.Add(vertex42);
            // These offsets reuse earlier derived points (72, 73, 78, 79, 84, 85, 90, 91) together
            // with section points 32-35. Reordering them would shift every index from here to 95.
            Math.Point origin43 = points[8];
            Math.Point offset43 = points[7] - origin43;
            Math.Point vertex43 = points[72] + offset43;
            points.Add(vertex43);
            Math.Point origin44 = points[9];
            // Since 34 was built as 9 + (7 - 8), the offset 34 - 9 equals 7 - 8. Likewise, 33 - 4
            // equals 6 - 5. So 75 and 76 move 73 and 48 by existing section edge directions.
            Math.Point offset44 = points[34] - origin44;
            Math.Point vertex44 = points[73] + offset44;
            points.Add(vertex44);
            Math.Point origin45 = points[4];
            Math.Point offset45 = points[33] - origin45;
            Math.Point vertex45 = points[48] + offset45;
            points.Add(vertex45);
            Math.Point origin46 = points[5];
            Math.Point offset46 = points[6] - origin46;
            Math.Point vertex46 = points[49] + offset46;
            points.Add(vertex46);
            Math.Point origin47 = points[21];
            // Indices 78-83 repeat the 72-77 pattern for the upper end's bottom side, starting
            // from 52 and 53. Indices 84-89 do it for the lower end's top side from 50 and 51, and
            // 90-95 for the upper end's top side from 54 and 55.
            Math.Point offset47 = points[20] - origin47;
            Math.Point vertex47 = points[52] + offset47;
            points.Add(vertex47);
            Math.Point origin48 = points[16];
            Math.Point offset48 = points[17] - origin48;
            Math.Point vertex48 = points[53] + offset48;
            points.Add(vertex48);
            Math.Point origin49 = points[20];
            Math.Point offset49 = points[19] - origin49;
            Math.Point vertex49 = points[78] + offset49;
            points.Add(vertex49);
            Math.Point origin50 = points[21];
            Math.Point offset50 = points[38] - origin50;
            Math.Point vertex50 = points[79] + offset50;
            points.Add(vertex50);
            Math.Point origin51 = points[16];
            Math.Point offset51 = points[37] - origin51;
            Math.Point vertex51 = points[52] + offset51;
            points.Add(vertex51);
            Math.Point origin52 = points[17];
            Math.Point offset52 = points[18] - origin52;
            Math.Point vertex52 = points[53] + offset52;
            points.Add(vertex52);
            Math.Point origin53 = points[10];
            Math.Point offset53 = points[11] - origin53;
            Math.Point vertex53 = points[50] + offset53;
            points.Add(vertex53);
            Math.Point origin54 = points[3];
            Math.Point offset54 = points[2] - origin54;
            Math.Point vertex54 = points[51] + offset54;
            points.Add(vertex54);
            Math.Point origin55 = points[11];
            Math.Point offset55 = points[0] - origin55;
            Math.Point vertex55 = points[84] + offset55;
            points.Add(vertex55);
            Math.Point origin56 = points[2];
            Math.Point offset56 = points[1] - origin56;
            Math.Point vertex56 = points[85] + offset56;
            points.Add(vertex56);
            Math.Point origin57 = points[10];
            Math.Point offset57 = points[35] - origin57;
            Math.Point vertex57 = points[50] + offset57;
            points.Add(vertex57);
            Math.Point origin58 = points[3];
            Math.Point offset58 = points[32] - origin58;
            Math.Point vertex58 = points[51] + offset58;
            points.Add(vertex58);
            Math.Point origin59 = points[22];
            Math.Point offset59 = points[23] - origin59;
            Math.Point vertex59 = points[54] + offset59;
            points.Add(vertex59);
            Math.Point origin60 = points[15];
            Math.Point offset60 = points[14] - origin60;
            Math.Point vertex60 = points[55] + offset60;
            points.Add(vertex60);
            Math.Point origin61 = points[23];
            Math.Point offset61 = points[12] - origin61;
            Math.Point vertex61 = points[90] + offset61;
            points.Add(vertex61);
            Math.Point origin62 = points[14];
            Math.Point offset62 = points[13] - origin62;
            Math.Point vertex62 = points[91] + offset62;
            points.Add(vertex62);
            Math.Point origin63 = points[23];
            Math.Point offset63 = points[12] - origin63;
            Math.Point vertex63 = points[54] + offset63;
            points.Add(vertex63);
            Math.Point origin64 = points[14];
            Math.Point offset64 = points[13] - origin64;
            Math.Point vertex64 = points[55] + offset64;
            // This is index 95, the highest index any AddFace below uses. Adding, removing or
            // swapping any Add above shifts every later index, and then faces join the wrong
            // corners.
            points.Add(vertex64);
            // AddVertex takes the whole array at once. Face indices below are positions in this
            // array, so 96 vertices are indexed 0-95 and stored as short.
            Math.Mesh mesh = new Math.Mesh();
            // All vertices are added once, before any face. From here on, every AddFace refers to
            // corners only by index.
            mesh.AddVertex(points);
            // The web faces start with their edge hidden. The Enabled setting for each end's web
            // edge can come from the nested cut branches or from the near-equal check further
            // down.
            Math.Mesh.FaceEdgeFlags lowerWebEdge = Math.Mesh.FaceEdgeFlags.Excluded;
            // After this, both web flags are only ever set to Enabled and never set back to
            // Excluded. So the order in which the branches enable them does not change the result.
            Math.Mesh.FaceEdgeFlags upperWebEdge = Math.Mesh.FaceEdgeFlags.Excluded;

            // The 16 slots name one end face's corners in a fixed role order that the shared
            // AddFace calls below rely on. Slots 0/1, 4/5, 10/11, 2/3, 6/7, 12/13 and 8/9 pair up
            // into the seven flange-side quads. Slots 14/15 feed the web faces, so every branch
            // must fill all 16.
            short lowerBottom0, lowerBottom1, lowerBottom2, lowerBottom3, lowerBottom4, lowerBottom5, lowerBottom6, lowerBottom7;
            short lowerBottom8, lowerBottom9, lowerBottom10, lowerBottom11, lowerBottom12, lowerBottom13, lowerBottom14, lowerBottom15;
            // Each branch assigns this flag. It is Enabled only in the plain branch, unless the
            // near-equal check further down forces it on.
            Math.Mesh.FaceEdgeFlags lowerBottomEdge;
            // Three cases for the lower end's bottom side. The bottom cut may be below the centre
            // cut (a notch), below the top cut only, or neither, which leaves the plain section
            // corners.
            if (cutBottomOfLower < cutCenterOfLower)
            {
                // Both cuts below the centre means this side reuses the notched corners
                // 25/26/40/41/60-63. In that case the web edge at this end is drawn.
                if (cutTopOfLower < cutCenterOfLower)
                {
                    // Example: bottom 80, top 90 and centre 100 put both cuts below the centre and
                    // land here. The bottom side then uses the notch chain, with 26 and 25 as its
                    // ends, and the lower web edge is drawn.
                    lowerBottom0 = 41;
                    lowerBottom1 = 26;
                    lowerBottom2 = 25;
                    lowerBottom3 = 40;
                    lowerBottom4 = 61;
                    lowerBottom5 = 60;
                    lowerBottom6 = 63;
                    lowerBottom7 = 62;
                    lowerBottom8 = 62;
                    lowerBottom9 = 61;
                    lowerBottom10 = 60;
                    lowerBottom11 = 41;
                    lowerBottom12 = 40;
                    lowerBottom13 = 63;
                    lowerBottom14 = 26;
                    lowerBottom15 = 25;
                    lowerWebEdge = Math.Mesh.FaceEdgeFlags.Enabled;
                }
                else
                {
                    // The top cut is at or above the centre here. The notch goes only partway, so
                    // extra faces join the notch corners (25/26/40/41/60-63) to the stepped
                    // corners 48/49/72-77.
                    lowerBottom0 = 72;
                    // Example: bottom 80, centre 100 and top 120 land here. The chain is
                    // 48-72-74-76-77-75-73-49, with ends 48 and 49.
                    lowerBottom1 = 48;
                    lowerBottom2 = 49;
                    lowerBottom3 = 73;
                    lowerBottom4 = 76;
                    lowerBottom5 = 74;
                    lowerBottom6 = 75;
                    lowerBottom7 = 77;
                    lowerBottom8 = 77;
                    lowerBottom9 = 76;
                    lowerBottom10 = 74;
                    lowerBottom11 = 72;
                    lowerBottom12 = 73;
                    lowerBottom13 = 75;
                    lowerBottom14 = 48;
                    lowerBottom15 = 49;
                    // The seam between the two cut levels is drawn only when bottom and centre are
                    // near-equal, in which case it is a real edge.
                    Math.Mesh.FaceEdgeFlags lowerBottomCutEdge = !Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
                    // These seven faces join each link of the notch chain to the matching link of
                    // the stepped chain. The first edge lies on the notch side and takes
                    // lowerBottomCutEdge. The third edge, on the stepped chain, is always Excluded
                    // here, which matches the Excluded lowerBottomEdge that the lengthwise faces
                    // get in this case.
                    mesh.AddFace(41, 26, 48, 72, lowerBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(25, 40, 73, 49, lowerBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(60, 41, 72, 74, lowerBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(40, 63, 75, 73, lowerBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(61, 60, 74, 76, lowerBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                    mesh.AddFace(62, 61, 76, 77, lowerBottomCutEdge, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                    mesh.AddFace(63, 62, 77, 75, lowerBottomCutEdge, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                }
                // A cut end shows its outline on the notch faces, so the shared flange quads keep
                // this edge hidden.
                lowerBottomEdge = Math.Mesh.FaceEdgeFlags.Excluded;
                // These faces run from the end's section corners 4-9, 33 and 34 to the notch
                // corners, and both nested cases add them. For example, 41, 8, 9, 26 is a
                // parallelogram because 41 = 8 + (26 - 9). Likewise 7, 8, 41, 60 is one because 60
                // = 7 + (26 - 9).
                mesh.AddFace(41, 8, 9, 26, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(26, 9, 4, 25, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(4, 5, 40, 25, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(7, 8, 41, 60, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(5, 6, 63, 40, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(34, 7, 60, 61, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(33, 34, 61, 62, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(63, 6, 33, 62, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
            }
            else if (cutBottomOfLower < cutTopOfLower)
            {
                // The bottom cut is not below the centre, but it is below the top cut. The side
                // ends at the stepped corners 48/49/72-77, with faces back to the section corners.
                lowerBottom0 = 72;
                lowerBottom1 = 48;
                lowerBottom2 = 49;
                lowerBottom3 = 73;
                lowerBottom4 = 76;
                lowerBottom5 = 74;
                lowerBottom6 = 75;
                lowerBottom7 = 77;
                lowerBottom8 = 77;
                lowerBottom9 = 76;
                lowerBottom10 = 74;
                lowerBottom11 = 72;
                lowerBottom12 = 73;
                lowerBottom13 = 75;
                lowerBottom14 = 48;
                lowerBottom15 = 49;
                lowerBottomEdge = Math.Mesh.FaceEdgeFlags.Excluded;
                // Seven faces step from this side's section corners (8, 9, 4, 5, 7, 6, 34, 33) to
                // the stepped chain 48, 49 and 72-77. The third edge of each face lies on the
                // stepped chain and is hidden, like lowerBottomEdge.
                mesh.AddFace(8, 9, 48, 72, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(4, 5, 73, 49, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(7, 8, 72, 74, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(5, 6, 75, 73, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(34, 7, 74, 76, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(33, 34, 76, 77, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(6, 33, 77, 75, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            }
            else
            {
                // No step on this side, so the flange quads close directly on the section corners.
                // Their end edge is drawn.
                lowerBottom0 = 8;
                lowerBottom1 = 9;
                lowerBottom2 = 4;
                lowerBottom3 = 5;
                lowerBottom4 = 34;
                lowerBottom5 = 7;
                lowerBottom6 = 6;
                lowerBottom7 = 33;
                lowerBottom8 = 33;
                lowerBottom9 = 34;
                lowerBottom10 = 7;
                lowerBottom11 = 8;
                lowerBottom12 = 5;
                lowerBottom13 = 6;
                lowerBottom14 = 9;
                lowerBottom15 = 4;
                lowerBottomEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }

            // The upper end mirrors the lower-end logic, with indices 16-21, 37, 38 and the upper
            // derived points.
            short upperBottom0, upperBottom1, upperBottom2, upperBottom3, upperBottom4, upperBottom5, upperBottom6, upperBottom7;
            short upperBottom8, upperBottom9, upperBottom10, upperBottom11, upperBottom12, upperBottom13, upperBottom14, upperBottom15;
            Math.Mesh.FaceEdgeFlags upperBottomEdge;
            if (cutBottomOfUpper < cutCenterOfUpper)
            {
                if (cutTopOfUpper < cutCenterOfUpper)
                {
                    // The upper bottom notch chain is 30-43-68-69-70-71-42-29, with ends 30 and 29
                    // in slots 14 and 15.
                    upperBottom0 = 30;
                    upperBottom1 = 43;
                    upperBottom2 = 42;
                    upperBottom3 = 29;
                    upperBottom4 = 68;
                    upperBottom5 = 69;
                    upperBottom6 = 70;
                    upperBottom7 = 71;
                    upperBottom8 = 69;
                    upperBottom9 = 70;
                    upperBottom10 = 43;
                    upperBottom11 = 68;
                    upperBottom12 = 71;
                    upperBottom13 = 42;
                    upperBottom14 = 30;
                    upperBottom15 = 29;
                    upperWebEdge = Math.Mesh.FaceEdgeFlags.Enabled;
                }
                else
                {
                    // The upper stepped bottom chain is 52-78-80-82-83-81-79-53, with ends 52 and
                    // 53.
                    upperBottom0 = 52;
                    upperBottom1 = 78;
                    upperBottom2 = 79;
                    upperBottom3 = 53;
                    upperBottom4 = 80;
                    upperBottom5 = 82;
                    upperBottom6 = 83;
                    upperBottom7 = 81;
                    upperBottom8 = 82;
                    upperBottom9 = 83;
                    upperBottom10 = 78;
                    upperBottom11 = 80;
                    upperBottom12 = 81;
                    upperBottom13 = 79;
                    upperBottom14 = 52;
                    upperBottom15 = 53;
                    // In these upper faces the near-check flag sits in the third position, on the
                    // edge toward the notch corners. That is because the faces list the stepped
                    // corners first, as in 78, 52, 30, 43.
                    Math.Mesh.FaceEdgeFlags upperBottomCutEdge = !Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
                    mesh.AddFace(78, 52, 30, 43, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(53, 79, 42, 29, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(80, 78, 43, 68, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(79, 81, 71, 42, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(82, 80, 68, 69, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomCutEdge, Math.Mesh.FaceEdgeFlags.Excluded);
                    mesh.AddFace(83, 82, 69, 70, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, upperBottomCutEdge, Math.Mesh.FaceEdgeFlags.Excluded);
                    mesh.AddFace(81, 83, 70, 71, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, upperBottomCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                }
                upperBottomEdge = Math.Mesh.FaceEdgeFlags.Excluded;
                // These mirror the lower notch faces. Corners 42, 43 and 68-71 are upper section
                // corners moved by (29 - 16) or (30 - 21), so 21, 20, 43, 30 is a parallelogram.
                mesh.AddFace(21, 20, 43, 30, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(21, 30, 29, 16, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(42, 17, 16, 29, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(68, 19, 38, 69, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(38, 37, 70, 69, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(37, 18, 71, 70, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(20, 19, 68, 43, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(18, 17, 42, 71, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            }
            else if (cutBottomOfUpper < cutTopOfUpper)
            {
                upperBottom0 = 52;
                upperBottom1 = 78;
                upperBottom2 = 79;
                upperBottom3 = 53;
                upperBottom4 = 80;
                upperBottom5 = 82;
                upperBottom6 = 83;
                upperBottom7 = 81;
                upperBottom8 = 82;
                upperBottom9 = 83;
                upperBottom10 = 78;
                upperBottom11 = 80;
                upperBottom12 = 81;
                upperBottom13 = 79;
                upperBottom14 = 52;
                upperBottom15 = 53;
                upperBottomEdge = Math.Mesh.FaceEdgeFlags.Excluded;
                // These step faces run from the upper stepped chain back to the section corners
                // 16-21, 37 and 38. Each face's first edge lies on the stepped chain and is
                // hidden, to match upperBottomEdge.
                mesh.AddFace(78, 52, 21, 20, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(53, 79, 17, 16, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(80, 78, 20, 19, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(79, 81, 18, 17, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(82, 80, 19, 38, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(83, 82, 38, 37, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(81, 83, 37, 18, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
            }
            else
            {
                // The plain upper bottom chain is 21-20-19-38-37-18-17-16, with ends 21 and 16.
                upperBottom0 = 21;
                upperBottom1 = 20;
                upperBottom2 = 17;
                upperBottom3 = 16;
                upperBottom4 = 19;
                upperBottom5 = 38;
                upperBottom6 = 37;
                upperBottom7 = 18;
                upperBottom8 = 38;
                upperBottom9 = 37;
                upperBottom10 = 20;
                upperBottom11 = 19;
                upperBottom12 = 18;
                upperBottom13 = 17;
                upperBottom14 = 21;
                upperBottom15 = 16;
                upperBottomEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }

            // When all three cut values nearly coincide, the end is effectively square. The
            // outline is forced on even if a strict "<" branch picked the stepped corners because
            // of a tiny difference.
            if (Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower) && Calc.IsNearValue(cutTopOfLower, cutCenterOfLower))
            {
                lowerBottomEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }
            if (Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper) && Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper))
            {
                upperBottomEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }
            // The seven faces run lengthwise along the bottom flange side, joining the lower end's
            // slots to the upper end's slots. The middle flags are the side seams that stay hidden
            // where faces meet flat.
            mesh.AddFace(lowerBottom0, lowerBottom1, upperBottom0, upperBottom1, lowerBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerBottom4, lowerBottom5, upperBottom4, upperBottom5, lowerBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomEdge, Math.Mesh.FaceEdgeFlags.Excluded);
            mesh.AddFace(lowerBottom10, lowerBottom11, upperBottom10, upperBottom11, lowerBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerBottom2, lowerBottom3, upperBottom2, upperBottom3, lowerBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerBottom6, lowerBottom7, upperBottom6, upperBottom7, lowerBottomEdge, Math.Mesh.FaceEdgeFlags.Excluded, upperBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerBottom12, lowerBottom13, upperBottom12, upperBottom13, lowerBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            // Slots 8 and 9 hold the two middle corners of the chain. Both side seams of this face
            // (the second and fourth flags) are hidden in every case.
            mesh.AddFace(lowerBottom8, lowerBottom9, upperBottom8, upperBottom9, lowerBottomEdge, Math.Mesh.FaceEdgeFlags.Excluded, upperBottomEdge, Math.Mesh.FaceEdgeFlags.Excluded);

            // The top side mirrors the bottom side. The roles of the top and bottom cuts are
            // swapped in every comparison.
            short lowerTop0, lowerTop1, lowerTop2, lowerTop3, lowerTop4, lowerTop5, lowerTop6, lowerTop7;
            short lowerTop8, lowerTop9, lowerTop10, lowerTop11, lowerTop12, lowerTop13, lowerTop14, lowerTop15;
            Math.Mesh.FaceEdgeFlags lowerTopEdge;
            // For the top side the tests read the top cut first. Both cuts below the centre use
            // the notch corners 24, 27, 44, 45 and 56-59. The top alone below the centre, or the
            // top below the bottom, uses the stepped corners 50, 51 and 84-89.
            if (cutTopOfLower < cutCenterOfLower)
            {
                if (cutBottomOfLower < cutCenterOfLower)
                {
                    // The lower top notch chain is 27-45-56-57-58-59-44-24, with ends 27 and 24.
                    // The condition matches the bottom-side notch branch, so both branches enable
                    // lowerWebEdge.
                    lowerTop0 = 27;
                    lowerTop1 = 45;
                    lowerTop2 = 44;
                    lowerTop3 = 24;
                    lowerTop4 = 56;
                    lowerTop5 = 57;
                    lowerTop6 = 58;
                    lowerTop7 = 59;
                    lowerTop8 = 57;
                    lowerTop9 = 58;
                    lowerTop10 = 45;
                    lowerTop11 = 56;
                    lowerTop12 = 59;
                    lowerTop13 = 44;
                    lowerTop14 = 27;
                    lowerTop15 = 24;
                    lowerWebEdge = Math.Mesh.FaceEdgeFlags.Enabled;
                }
                else
                {
                    // The stepped top chain is 50-84-86-88-89-87-85-51. Example: top 80, centre
                    // 100 and bottom 120 land here, and the bottom side then takes its plain
                    // corners.
                    lowerTop0 = 50;
                    lowerTop1 = 84;
                    lowerTop2 = 85;
                    lowerTop3 = 51;
                    lowerTop4 = 86;
                    lowerTop5 = 88;
                    lowerTop6 = 89;
                    lowerTop7 = 87;
                    lowerTop8 = 88;
                    lowerTop9 = 89;
                    lowerTop10 = 84;
                    lowerTop11 = 86;
                    lowerTop12 = 87;
                    lowerTop13 = 85;
                    lowerTop14 = 50;
                    lowerTop15 = 51;
                    // The flag goes on the third edge, toward the notch corners 27, 45, 56-59, 44
                    // and 24, because these faces list the stepped corners first.
                    Math.Mesh.FaceEdgeFlags lowerTopCutEdge = !Calc.IsNearValue(cutTopOfLower, cutCenterOfLower) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
                    mesh.AddFace(84, 50, 27, 45, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(51, 85, 44, 24, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(86, 84, 45, 56, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(85, 87, 59, 44, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(88, 86, 56, 57, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerTopCutEdge, Math.Mesh.FaceEdgeFlags.Excluded);
                    mesh.AddFace(89, 88, 57, 58, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, lowerTopCutEdge, Math.Mesh.FaceEdgeFlags.Excluded);
                    mesh.AddFace(87, 89, 58, 59, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, lowerTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                }
                lowerTopEdge = Math.Mesh.FaceEdgeFlags.Excluded;
                // These faces join the section corners 0-3, 10, 11, 32 and 35 to the top notch.
                // For example, 10, 11, 45, 27 is a parallelogram because 45 = 11 + (27 - 10).
                mesh.AddFace(10, 11, 45, 27, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(10, 27, 24, 3, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(44, 2, 3, 24, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(11, 0, 56, 45, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(1, 2, 44, 59, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(56, 0, 35, 57, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(35, 32, 58, 57, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(32, 1, 59, 58, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
            }
            else if (cutTopOfLower < cutBottomOfLower)
            {
                // This branch is reached when the top cut is below the bottom cut and neither is
                // below the centre, for example top 110, bottom 120 and centre 100.
                lowerTop0 = 50;
                lowerTop1 = 84;
                lowerTop2 = 85;
                lowerTop3 = 51;
                lowerTop4 = 86;
                lowerTop5 = 88;
                lowerTop6 = 89;
                lowerTop7 = 87;
                lowerTop8 = 88;
                lowerTop9 = 89;
                lowerTop10 = 84;
                lowerTop11 = 86;
                lowerTop12 = 87;
                lowerTop13 = 85;
                lowerTop14 = 50;
                lowerTop15 = 51;
                lowerTopEdge = Math.Mesh.FaceEdgeFlags.Excluded;
                // These faces step back to the section corners 0-3, 10, 11, 32 and 35. The edge of
                // each face that lies along the stepped chain stays hidden, matching lowerTopEdge.
                mesh.AddFace(10, 11, 84, 50, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(85, 2, 3, 51, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(11, 0, 86, 84, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(1, 2, 85, 87, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(86, 0, 35, 88, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(35, 32, 89, 88, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(32, 1, 87, 89, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
            }
            else
            {
                // The plain lower top chain is 10-11-0-35-32-1-2-3, with ends 10 and 3.
                lowerTop0 = 10;
                lowerTop1 = 11;
                lowerTop2 = 2;
                lowerTop3 = 3;
                lowerTop4 = 0;
                lowerTop5 = 35;
                lowerTop6 = 32;
                lowerTop7 = 1;
                lowerTop8 = 35;
                lowerTop9 = 32;
                lowerTop10 = 11;
                lowerTop11 = 0;
                lowerTop12 = 1;
                lowerTop13 = 2;
                lowerTop14 = 10;
                lowerTop15 = 3;
                lowerTopEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }

            // The upper top side uses the notch corners 28, 31, 46, 47 and 64-67 when both cuts
            // are below the centre. It uses the stepped corners 54, 55 and 90-95 when only the top
            // is below the centre, or when the top is below the bottom.
            short upperTop0, upperTop1, upperTop2, upperTop3, upperTop4, upperTop5, upperTop6, upperTop7;
            short upperTop8, upperTop9, upperTop10, upperTop11, upperTop12, upperTop13, upperTop14, upperTop15;
            Math.Mesh.FaceEdgeFlags upperTopEdge;
            if (cutTopOfUpper < cutCenterOfUpper)
            {
                if (cutBottomOfUpper < cutCenterOfUpper)
                {
                    // The upper top notch chain is 31-47-64-65-66-67-46-28, listed reversed like
                    // the other upper slots, with ends 31 and 28.
                    upperTop0 = 47;
                    upperTop1 = 31;
                    upperTop2 = 28;
                    upperTop3 = 46;
                    upperTop4 = 65;
                    upperTop5 = 64;
                    upperTop6 = 67;
                    upperTop7 = 66;
                    upperTop8 = 66;
                    upperTop9 = 65;
                    upperTop10 = 64;
                    upperTop11 = 47;
                    upperTop12 = 46;
                    upperTop13 = 67;
                    upperTop14 = 31;
                    upperTop15 = 28;
                    upperWebEdge = Math.Mesh.FaceEdgeFlags.Enabled;
                }
                else
                {
                    // The upper stepped top chain is 54-90-92-94-95-93-91-55, with ends 54 and 55.
                    upperTop0 = 90;
                    upperTop1 = 54;
                    upperTop2 = 55;
                    upperTop3 = 91;
                    upperTop4 = 94;
                    upperTop5 = 92;
                    upperTop6 = 93;
                    upperTop7 = 95;
                    upperTop8 = 95;
                    upperTop9 = 94;
                    upperTop10 = 92;
                    upperTop11 = 90;
                    upperTop12 = 91;
                    upperTop13 = 93;
                    upperTop14 = 54;
                    upperTop15 = 55;
                    // Here the flag is first, on the notch edge, because these faces list the
                    // notch corners first, as in 47, 31, 54, 90.
                    Math.Mesh.FaceEdgeFlags upperTopCutEdge = !Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
                    mesh.AddFace(47, 31, 54, 90, upperTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(28, 46, 91, 55, upperTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(64, 47, 90, 92, upperTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(46, 67, 93, 91, upperTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(65, 64, 92, 94, upperTopCutEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                    mesh.AddFace(66, 65, 94, 95, upperTopCutEdge, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                    mesh.AddFace(67, 66, 95, 93, upperTopCutEdge, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                }
                upperTopEdge = Math.Mesh.FaceEdgeFlags.Excluded;
                // These are the upper top notch faces. For example, 47, 23, 22, 31 is a
                // parallelogram because 47 = 23 + (31 - 22).
                mesh.AddFace(47, 23, 22, 31, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(31, 22, 15, 28, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(15, 14, 46, 28, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(39, 12, 64, 65, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(36, 39, 65, 66, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(67, 13, 36, 66, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(12, 23, 47, 64, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(14, 13, 67, 46, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            }
            else if (cutTopOfUpper < cutBottomOfUpper)
            {
                upperTop0 = 90;
                upperTop1 = 54;
                upperTop2 = 55;
                upperTop3 = 91;
                upperTop4 = 94;
                upperTop5 = 92;
                upperTop6 = 93;
                upperTop7 = 95;
                upperTop8 = 95;
                upperTop9 = 94;
                upperTop10 = 92;
                upperTop11 = 90;
                upperTop12 = 91;
                upperTop13 = 93;
                upperTop14 = 54;
                upperTop15 = 55;
                upperTopEdge = Math.Mesh.FaceEdgeFlags.Excluded;
                // These faces list the stepped corner first, so the hidden edge on the stepped
                // chain is the first flag.
                mesh.AddFace(54, 90, 23, 22, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(91, 55, 15, 14, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(90, 92, 12, 23, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(93, 91, 14, 13, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(92, 94, 39, 12, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(94, 95, 36, 39, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded);
                mesh.AddFace(95, 93, 13, 36, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded);
            }
            else
            {
                // The plain upper top chain is 22-23-12-39-36-13-14-15, with ends 22 and 15.
                upperTop0 = 23;
                upperTop1 = 22;
                upperTop2 = 15;
                upperTop3 = 14;
                upperTop4 = 39;
                upperTop5 = 12;
                upperTop6 = 13;
                upperTop7 = 36;
                upperTop8 = 36;
                upperTop9 = 39;
                upperTop10 = 12;
                upperTop11 = 23;
                upperTop12 = 14;
                upperTop13 = 13;
                upperTop14 = 22;
                upperTop15 = 15;
                upperTopEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }

            // This is the same override as on the bottom side with the two tests swapped. An end
            // whose three cuts are all near each other gets both its bottom and its top edge
            // drawn.
            if (Calc.IsNearValue(cutTopOfLower, cutCenterOfLower) && Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower))
            {
                lowerTopEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }
            if (Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper) && Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper))
            {
                upperTopEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }
            // These faces use the same layout as the bottom-side lengthwise faces. In the plain
            // case the first one is 10, 11, 23, 22, and 10 and 22 are the web ends.
            mesh.AddFace(lowerTop0, lowerTop1, upperTop0, upperTop1, lowerTopEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperTopEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerTop4, lowerTop5, upperTop4, upperTop5, lowerTopEdge, Math.Mesh.FaceEdgeFlags.Excluded, upperTopEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerTop10, lowerTop11, upperTop10, upperTop11, lowerTopEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperTopEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerTop2, lowerTop3, upperTop2, upperTop3, lowerTopEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperTopEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerTop6, lowerTop7, upperTop6, upperTop7, lowerTopEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperTopEdge, Math.Mesh.FaceEdgeFlags.Excluded);
            mesh.AddFace(lowerTop12, lowerTop13, upperTop12, upperTop13, lowerTopEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperTopEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(lowerTop8, lowerTop9, upperTop8, upperTop9, lowerTopEdge, Math.Mesh.FaceEdgeFlags.Excluded, upperTopEdge, Math.Mesh.FaceEdgeFlags.Excluded);

            // The web edge is drawn at an end when all cuts are equal, or when one cut equals the
            // centre and the other lies below it. This is in addition to the "both below centre"
            // case set above.
            if ((Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower) && Calc.IsNearValue(cutTopOfLower, cutCenterOfLower)) || (Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower) && (cutTopOfLower < cutCenterOfLower)) || (Calc.IsNearValue(cutTopOfLower, cutCenterOfLower) && (cutBottomOfLower < cutCenterOfLower)))
            {
                lowerWebEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }
            if ((Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper) && Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper)) || (Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper) && (cutTopOfUpper < cutCenterOfUpper)) || (Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper) && (cutBottomOfUpper < cutCenterOfUpper)))
            {
                upperWebEdge = Math.Mesh.FaceEdgeFlags.Enabled;
            }
            // The two web faces span the full length from the lower end to the upper end. Slots
            // 14/15 pick whichever corners the cut branches chose.
            mesh.AddFace(lowerBottom14, lowerTop14, upperTop14, upperBottom14, lowerWebEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperWebEdge, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(upperBottom15, upperTop15, lowerTop15, lowerBottom15, upperWebEdge, Math.Mesh.FaceEdgeFlags.Enabled, lowerWebEdge, Math.Mesh.FaceEdgeFlags.Enabled);

            // These faces close the lower end across the web. Which set is used depends on which
            // cut reaches below the centre. When both cuts are below the centre, nothing is added
            // here, because the notch faces already close it.
            if ((cutBottomOfLower < cutCenterOfLower) && (cutTopOfLower >= cutCenterOfLower))
            {
                // Example: bottom 80, centre 100 and top 100 take this set. It closes the web end
                // between the stepped corners 48 and 49 and the end points 24-27.
                mesh.AddFace(10, 48, 26, 27, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(49, 3, 24, 25, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(27, 24, 3, 10, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
            }
            else if (cutTopOfLower < cutCenterOfLower)
            {
                if (cutBottomOfLower >= cutCenterOfLower)
                {
                    // This branch is reached when only the top cut is below the centre. It is the
                    // mirror set, using the stepped corners 50 and 51 instead of 48 and 49.
                    mesh.AddFace(50, 9, 26, 27, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(4, 51, 24, 25, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(9, 4, 25, 26, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                }
            }
            else if ((cutBottomOfLower >= cutCenterOfLower) && (cutTopOfLower >= cutCenterOfLower))
            {
                // Both cuts are at or above the centre. A step face is added between the cut
                // levels, and its fold edge shows only when the lower of the two cuts is near the
                // centre. Equal cuts use the flat four-face closure.
                if (cutBottomOfLower < cutTopOfLower)
                {
                    // Example: with centre 100, bottom 100 and top 120, the step edges are drawn
                    // if Calc.IsNearValue accepts bottom against centre. With bottom 110 they stay
                    // hidden.
                    Math.Mesh.FaceEdgeFlags lowerStepEdge = !Calc.IsNearValue(cutBottomOfLower, cutCenterOfLower) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
                    mesh.AddFace(10, 48, 9, 50, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(50, 9, 26, 27, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(49, 3, 51, 4, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(4, 51, 24, 25, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(50, 51, 3, 10, lowerStepEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(27, 24, 51, 50, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(9, 4, 25, 26, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                }
                else if (cutBottomOfLower > cutTopOfLower)
                {
                    // This is the mirror case, with the top below the bottom, so the near-check
                    // uses the top cut.
                    Math.Mesh.FaceEdgeFlags lowerStepEdge = !Calc.IsNearValue(cutTopOfLower, cutCenterOfLower) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
                    mesh.AddFace(50, 9, 48, 10, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(10, 48, 26, 27, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(4, 51, 3, 49, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, lowerStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(49, 3, 24, 25, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(27, 24, 3, 10, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(9, 4, 49, 48, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, lowerStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(48, 49, 25, 26, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                }
                else
                {
                    // Bottom and top are exactly equal here, so there are no step corners. The web
                    // end closes with four faces on 3, 4, 9, 10 and 24-27.
                    mesh.AddFace(10, 9, 26, 27, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(4, 3, 24, 25, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(27, 24, 3, 10, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(9, 4, 25, 26, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                }
            }

            // The upper end mirrors the lower-end closure, using 21, 22, 15, 16 and derived points
            // 52-55.
            if ((cutBottomOfUpper < cutCenterOfUpper) && (cutTopOfUpper >= cutCenterOfUpper))
            {
                // This has the same condition structure as the lower end. Here 52 and 53 take the
                // place of 48 and 49, and 54 and 55 the place of 50 and 51.
                mesh.AddFace(52, 22, 31, 30, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(15, 53, 29, 28, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                mesh.AddFace(28, 31, 22, 15, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
            }
            else if (cutTopOfUpper < cutCenterOfUpper)
            {
                if (cutBottomOfUpper >= cutCenterOfUpper)
                {
                    // This is the upper counterpart for when only the top cut is below the centre.
                    mesh.AddFace(21, 54, 31, 30, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(55, 16, 29, 28, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(16, 21, 30, 29, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                }
            }
            else if ((cutBottomOfUpper >= cutCenterOfUpper) && (cutTopOfUpper >= cutCenterOfUpper))
            {
                if (cutBottomOfUpper < cutTopOfUpper)
                {
                    // The step edge shows only when Calc.IsNearValue accepts the bottom cut
                    // against the centre, as on the lower end.
                    Math.Mesh.FaceEdgeFlags upperStepEdge = !Calc.IsNearValue(cutBottomOfUpper, cutCenterOfUpper) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
                    mesh.AddFace(52, 22, 54, 21, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(21, 54, 31, 30, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(15, 53, 16, 55, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(55, 16, 29, 28, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(28, 31, 54, 55, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(55, 54, 22, 15, upperStepEdge, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(16, 21, 30, 29, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                }
                else if (cutBottomOfUpper > cutTopOfUpper)
                {
                    // This is the upper mirror case with the top below the bottom, so the
                    // near-check uses the top cut.
                    Math.Mesh.FaceEdgeFlags upperStepEdge = !Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
                    mesh.AddFace(21, 54, 22, 52, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(52, 22, 31, 30, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(55, 16, 53, 15, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, upperStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(15, 53, 29, 28, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(16, 21, 52, 53, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, upperStepEdge, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(53, 52, 30, 29, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(28, 31, 22, 15, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                }
                else
                {
                    // These are the upper flat closure faces for exactly equal cuts, on 15, 16,
                    // 21, 22 and 28-31.
                    mesh.AddFace(21, 22, 31, 30, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(15, 16, 29, 28, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(28, 31, 22, 15, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                    mesh.AddFace(16, 21, 30, 29, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
                }
            }

            // These are the end faces of the section outline that every branch needs, in both
            // flanges and at both ends.
            mesh.AddFace(0, 11, 10, 35, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            // Exact equality is used here, unlike the IsNearValue checks above. Values within the
            // near tolerance but not equal still draw this edge.
            Math.Mesh.FaceEdgeFlags lowerTopSideEdge = (cutTopOfLower == cutCenterOfLower) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
            // The switchable edge of this face is its second edge, 10-3. The exact test above
            // hides it when the top cut equals the centre.
            mesh.AddFace(35, 10, 3, 32, Math.Mesh.FaceEdgeFlags.Excluded, lowerTopSideEdge, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            // This face is the parallelogram closed by vertex 32 = 3 + (1 - 2).
            mesh.AddFace(32, 3, 2, 1, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
            // This face is the bottom-flange counterpart of 0, 11, 10, 35, with 34 = 9 + (7 - 8).
            mesh.AddFace(8, 7, 34, 9, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            Math.Mesh.FaceEdgeFlags lowerBottomSideEdge = (cutBottomOfLower == cutCenterOfLower) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
            // Here the switchable edge is the fourth edge, 4-9.
            mesh.AddFace(9, 34, 33, 4, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, lowerBottomSideEdge);
            mesh.AddFace(4, 33, 6, 5, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
            Math.Mesh.FaceEdgeFlags lowerEndTopEdge = (cutTopOfLower == cutCenterOfLower) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
            Math.Mesh.FaceEdgeFlags lowerEndBottomEdge = (cutBottomOfLower == cutCenterOfLower) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
            // This is the lower end face 27, 26, 25, 24. Edge 26-25 is hidden when the bottom cut
            // equals the centre, and edge 24-27 when the top cut does. For example, top 100,
            // centre 100 and bottom 80 hide only 24-27.
            mesh.AddFace(27, 26, 25, 24, Math.Mesh.FaceEdgeFlags.Enabled, lowerEndBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled, lowerEndTopEdge);
            // The upper section faces repeat the lower set with corners 12-23, 36-39 and 28-31.
            // For example, this face closes on 36 = 15 + (13 - 14).
            mesh.AddFace(13, 14, 15, 36, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            Math.Mesh.FaceEdgeFlags upperTopSideEdge = (cutTopOfUpper == cutCenterOfUpper) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
            mesh.AddFace(36, 15, 22, 39, Math.Mesh.FaceEdgeFlags.Excluded, upperTopSideEdge, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(39, 22, 23, 12, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
            mesh.AddFace(17, 18, 37, 16, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled);
            Math.Mesh.FaceEdgeFlags upperBottomSideEdge = (cutBottomOfUpper == cutCenterOfUpper) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
            mesh.AddFace(16, 37, 38, 21, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Excluded, upperBottomSideEdge);
            mesh.AddFace(21, 38, 19, 20, Math.Mesh.FaceEdgeFlags.Excluded, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled, Math.Mesh.FaceEdgeFlags.Enabled);
            Math.Mesh.FaceEdgeFlags upperEndTopEdge = (cutTopOfUpper == cutCenterOfUpper) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
            Math.Mesh.FaceEdgeFlags upperEndBottomEdge = (cutBottomOfUpper == cutCenterOfUpper) ? Math.Mesh.FaceEdgeFlags.Excluded : Math.Mesh.FaceEdgeFlags.Enabled;
            // The upper end face 28, 29, 30, 31 uses the same flag positions as the lower end face
            // 27, 26, 25, 24.
            mesh.AddFace(28, 29, 30, 31, Math.Mesh.FaceEdgeFlags.Enabled, upperEndBottomEdge, Math.Mesh.FaceEdgeFlags.Enabled, upperEndTopEdge);
            return mesh;
        }
    }
}
