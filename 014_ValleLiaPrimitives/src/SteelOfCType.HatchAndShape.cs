/*
 * Builds the geometry of a C-shaped section extruded along Normal. GetPoints lays out an 8-point
 * outline on one end face and copies it depth along the normal. It then adds web helper points and
 * slants and offsets both ends by their cut settings. GetDirectionFlag turns the Z components of
 * normal, normal × vector and vector into a bitmask. The three Add*ItemTo overloads use that mask
 * to pick which quads of the first 16 points go to a hatch, paint or fill target. GetLowerEdges
 * rebuilds the uncut lower outline from the properties, and CreateMesh forwards every shape
 * property to a mesh overload.
 */
using System;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    public partial class SteelOfCType : Primitive
    {
        #region CreateLine/Paint/Hatch Items
        /// <summary>
        /// Adds one hatch quad per face of the extruded C outline whose outward side points toward
        /// +Z. It uses the bitmask from GetDirectionFlag and the index layout from GetPoints: 0..7
        /// is the lower end outline, and 8..15 is the same outline moved depth along the normal.
        /// Bits are tested independently, so a tilted member can emit end, side and tip faces in
        /// one call, and a zero mask adds nothing.
        /// </summary>
        private void AddHatchItemTo(IAddDrawItem item, HatchStyle hatchStyle, PointArray points, byte direction)
        {
            // Bit 1 means normal.Z is negative, so the end face at base - normal*depth/2 faces +Z.
            if ((direction & 1) != 0)
            {
                // That end face is split into three quads: the flange on the +y side (0,7,6,1),
                // the web (1,6,5,2) and the flange on the -y side (2,5,4,3), where y = normal ×
                // vector.
                item.AddHatch(points[0], points[7], points[6], points[1], hatchStyle);
                item.AddHatch(points[1], points[6], points[5], points[2], hatchStyle);
                item.AddHatch(points[2], points[5], points[4], points[3], hatchStyle);
            }

            if ((direction & 2) != 0)
            {
                // Bit 2 (normal.Z positive) selects the extruded end face 8..15. Its corners turn
                // the other way round (8,9,14,15 against 0,7,6,1) because this face looks the
                // opposite way.
                item.AddHatch(points[8], points[9], points[14], points[15], hatchStyle);
                item.AddHatch(points[9], points[10], points[13], points[14], hatchStyle);
                item.AddHatch(points[10], points[11], points[12], points[13], hatchStyle);
            }

            if ((direction & 8) != 0)
            {
                // Bit 8 means y has positive Z, so the outer face of the +y flange (edge 0-1 swept
                // to 8-9) faces +Z.
                item.AddHatch(points[0], points[1], points[9], points[8], hatchStyle);
                // The inner face of the -y flange (edge 4-5) also faces +y. It is skipped when 8
                // is the only bit, that is, when normal and vector both have near-zero Z and the
                // member is seen straight along y, where that face sits behind the +y flange.
                if (direction != 8)
                    item.AddHatch(points[4], points[5], points[13], points[12], hatchStyle);
            }

            if ((direction & 16) != 0)
            {
                // Bit 16 means vector.Z is negative, so the outer web face (edge 1-2), which faces
                // -vector, faces +Z.
                item.AddHatch(points[1], points[2], points[10], points[9], hatchStyle);
            }

            if ((direction & 4) != 0)
            {
                // Bit 4 mirrors bit 8 for y.Z negative: it adds the outer face of the -y flange
                // (edge 2-3), plus the inner face of the +y flange (edge 6-7) unless 4 is the only
                // bit.
                item.AddHatch(points[2], points[3], points[11], points[10], hatchStyle);
                if (direction != 4)
                    item.AddHatch(points[6], points[7], points[15], points[14], hatchStyle);
            }

            if ((direction & 32) != 0)
            {
                // Bit 32 (vector.Z positive) adds the three faces that look along +vector: the -y
                // flange tip (3-4), the inner web face (5-6) and the +y flange tip (7-0).
                item.AddHatch(points[3], points[4], points[12], points[11], hatchStyle);
                item.AddHatch(points[5], points[6], points[14], points[13], hatchStyle);
                item.AddHatch(points[7], points[0], points[8], points[15], hatchStyle);
            }
        }

        /// <summary>
        /// Emits the same faces as AddHatchItemTo for the same bitmask and point layout, but as
        /// paint quads added to a PrimitiveCreator. It keeps the same corner order and the same
        /// single-bit exceptions for 8 and 4.
        /// </summary>
        private void AddPaintItemTo(PrimitiveCreator items, PointArray points, byte direction)
        {
            if ((direction & 1) != 0)
            {
                items.AddPaint(points[0], points[7], points[6], points[1]);
                items.AddPaint(points[1], points[6], points[5], points[2]);
                items.AddPaint(points[2], points[5], points[4], points[3]);
            }
            if ((direction & 2) != 0)
            {
                items.AddPaint(points[8], points[9], points[14], points[15]);
                items.AddPaint(points[9], points[10], points[13], points[14]);
                items.AddPaint(points[10], points[11], points[12], points[13]);
            }

            if ((direction & 8) != 0)
            {
                items.AddPaint(points[0], points[1], points[9], points[8]);
                if (direction != 8)
                    items.AddPaint(points[4], points[5], points[13], points[12]);
            }

            if ((direction & 16) != 0)
            {
                items.AddPaint(points[1], points[2], points[10], points[9]);
            }

            if ((direction & 4) != 0)
            {
                items.AddPaint(points[2], points[3], points[11], points[10]);
                if (direction != 4)
                    items.AddPaint(points[6], points[7], points[15], points[14]);
            }

            // Flange tips and the inner web face, as for bit 32 in the hatch overload.
            if ((direction & 32) != 0)
            {
                items.AddPaint(points[3], points[4], points[12], points[11]);
                items.AddPaint(points[5], points[6], points[14], points[13]);
                items.AddPaint(points[7], points[0], points[8], points[15]);
            }
        }

        /// <summary>
        /// Same face selection again, but each face is added to a FillItem as a four-point polyline
        /// in the same corner order. Each polyline therefore traces the quad that AddHatchItemTo
        /// would hatch.
        /// </summary>
        private void AddPaintItemTo(FillItem item, PointArray points, byte direction)
        {
            if ((direction & 1) != 0)
            {
                item.AddPolyline(points[0], points[7], points[6], points[1]);
                item.AddPolyline(points[1], points[6], points[5], points[2]);
                item.AddPolyline(points[2], points[5], points[4], points[3]);
            }
            if ((direction & 2) != 0)
            {
                item.AddPolyline(points[8], points[9], points[14], points[15]);
                item.AddPolyline(points[9], points[10], points[13], points[14]);
                item.AddPolyline(points[10], points[11], points[12], points[13]);
            }

            if ((direction & 8) != 0)
            {
                item.AddPolyline(points[0], points[1], points[9], points[8]);
                if (direction != 8)
                    item.AddPolyline(points[4], points[5], points[13], points[12]);
            }

            if ((direction & 16) != 0)
            {
                item.AddPolyline(points[1], points[2], points[10], points[9]);
            }

            if ((direction & 4) != 0)
            {
                item.AddPolyline(points[2], points[3], points[11], points[10]);
                if (direction != 4)
                    item.AddPolyline(points[6], points[7], points[15], points[14]);
            }

            if ((direction & 32) != 0)
            {
                item.AddPolyline(points[3], points[4], points[12], points[11]);
                item.AddPolyline(points[5], points[6], points[14], points[13]);
                item.AddPolyline(points[7], points[0], points[8], points[15]);
            }
        }
        #endregion //CreateLine/Paint/Hatch Items

        #region Create Shape
        /// <summary>
        /// Encodes how the member's frame leans in Z as a bitmask read by the Add*ItemTo methods.
        /// Bits 1/2 mean negative/positive normal.Z, 4/8 negative/positive Z of normal × vector,
        /// and 16/32 negative/positive vector.Z. Example: normal (0,0,1) with vector (1,0,0) gives
        /// cross (0,1,0), so only bit 2 is set.
        /// </summary>
        private byte GetDirectionFlag(Math.Point normal, Math.Point vector)
        {
            byte result = 0;

            double z = normal.Z;
            // A component strictly between -0.001 and 0.001 sets neither bit of its pair, so
            // round-off near zero does not select a face. If all three Z components are that
            // small, the result is 0.
            if (z <= -0.001)
                result = 1; //-
            else if (z >= 0.001)
                result = 2; //+

            // Same cross order as yVector in GetPoints, so bits 4 and 8 refer to the y direction
            // the outline was built with.
            Math.Point cross = Math.Point.Cross(normal, vector);
            z = cross.Z;
            if (z <= -0.001)
                result |= 4; //-
            else if (z >= 0.001)
                result |= 8; //+

            z = vector.Z;
            if (z <= -0.001)
                result |= 16; //-
            else if (z >= 0.001)
                result |= 32; //+

            return result;
        }

        /// <summary>
        /// Returns 28 points for a C section extruded along normal, with ends that may be cut.
        /// Indices 0..7 are the outline on the lower end face, centred depth/2 behind basePoint
        /// along normal, and 8..15 the same outline moved depth along normal. Indices 16..19 are
        /// web helper points, and 20..27 are web points moved to a separate centre level. The lower
        /// end is shaped by the *OfLower values and the upper end by the *OfUpper values.
        /// </summary>
        private static PointArray GetPoints(Math.Point basePoint, Math.Point normal, Math.Point vector, double heightA, double heightB
            , double thicknessA, double thicknessB, double depth
            , CutTypeFlag cutTypeOfLower, double cutAngleOfLower, double cutTopOfLower, double cutCenterOfLower, double cutBottomOfLower
            , CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper, double cutTopOfUpper, double cutCenterOfUpper, double cutBottomOfUpper)
        {
            PointArray points = new PointArray();
            // y axis of the section. heightA and thicknessA are measured along it and subtracted,
            // so the section extends toward -y; heightB and thicknessB are measured along vector.
            Math.Point yVector = Math.Point.Cross(normal, vector);
            //heightB
            Math.Point heightVectorB = vector * heightB;
            //heightA
            Math.Point heightVectorA = yVector * heightA;

            //projection(height)
            Math.Point p0 = (basePoint - normal * (depth * 0.5)) + heightVectorB;
            // Outer corners: 1 is the web corner at the shifted base and 0 the +y flange tip,
            // heightB along vector. 2 is the web corner heightA toward -y, and 3 is the -y flange
            // tip.
            points.Add(p0);
            Math.Point p1 = (basePoint - normal * (depth * 0.5));
            points.Add(p1);
            Math.Point p2 = (basePoint - normal * (depth * 0.5) - heightVectorA);
            points.Add(p2);
            Math.Point p3 = (basePoint - normal * (depth * 0.5)) + heightVectorB - heightVectorA;
            points.Add(p3);

            //thicknessB
            heightVectorB = vector * thicknessB;
            //thicknessA
            heightVectorA = yVector * thicknessA;

            // Inner corners are appended as indices 4,5,6,7 although the locals are named
            // p5,p6,p7,p4. Index 4 is corner 3 moved thicknessA toward +y, 5 the inner corner over
            // 2, 6 the inner corner under 1, and 7 is corner 0 moved thicknessA toward -y.
            // Example: thicknessA 8 and thicknessB 6 put 5 at corner 2 plus 6 along vector plus 8
            // along y.
            Math.Point p5 = points[3] + heightVectorA;
            points.Add(p5);
            Math.Point p6 = points[2] + heightVectorB + heightVectorA;
            points.Add(p6);
            Math.Point p7 = points[1] + heightVectorB - heightVectorA;
            points.Add(p7);
            Math.Point p4 = points[0] - heightVectorA;
            points.Add(p4);

            //extrude
            Math.Point extrudeVector = normal * depth;
            // Indices 8..15 copy 0..7 moved depth along normal, so before cutting, i and i+8 are
            // the same corner on the two end faces.
            for (int i = 0; i < 8; i++)
            {
                Math.Point p = points[i] + extrudeVector;
                points.Add(p);
            }

            // 16 is the outer web point level with the inner face of the +y flange: it is corner 1
            // plus (7 - 0), which is -thicknessA along y. 17 is level with the -y flange inner
            // face, and 18 and 19 do the same on the extruded face.
            Math.Point vectorToCutPoint = points[7] - points[0];
            Math.Point p16 = points[1] + vectorToCutPoint;
            points.Add(p16);
            vectorToCutPoint = points[4] - points[3];
            Math.Point p17 = points[2] + vectorToCutPoint;
            points.Add(p17);
            vectorToCutPoint = points[15] - points[8];
            Math.Point p18 = points[9] + vectorToCutPoint;
            points.Add(p18);
            vectorToCutPoint = points[12] - points[11];
            Math.Point p19 = points[10] + vectorToCutPoint;
            points.Add(p19);

            // 20..27 start as copies of 16, 17, 5, 6 and 18, 19, 13, 14. Each pass below reassigns
            // its four before using them, so these adds only create the slots.
            points.Add(points[16]);
            points.Add(points[17]);
            points.Add(points[5]);
            points.Add(points[6]);

            points.Add(points[18]);
            points.Add(points[19]);
            points.Add(points[13]);
            points.Add(points[14]);

            // Pass 0 shapes the lower face (0..7, 16, 17, 20..23), and pass 1 the upper face
            // (8..15, 18, 19, 24..27).
            for (int i = 0; i < 2; i++)
            {
                double angle, bottomEdge, topEdge, topCenter;
                CutTypeFlag cutType;
                Math.Point cut;

                int baseIndex = i * 8;

                if (i == 0)
                {
                    // cut points into the member from each end (normal at the lower face, -normal
                    // at the upper one). Positive angles and edge values therefore trim both ends
                    // toward the middle.
                    cut = normal;
                    cutType = cutTypeOfLower;
                    angle = cutAngleOfLower;
                    bottomEdge = cutBottomOfLower;
                    topEdge = cutTopOfLower;
                    topCenter = cutCenterOfLower;
                }
                else
                {
                    cut = -normal;
                    cutType = cutTypeOfUpper;
                    angle = cutAngleOfUpper;
                    bottomEdge = cutBottomOfUpper;
                    topEdge = cutTopOfUpper;
                    topCenter = cutCenterOfUpper;
                }

                // Left slant: the outer web line (1, 2, 16, 17) stays put. Every other point moves
                // along cut by its in-plane distance from that line times tan(angle).
                if (cutType == CutTypeFlag.Left)
                {
                    Math.Point arc0, arc1;
                    if (i == 0)
                    {
                        arc0 = points[16];
                        arc1 = points[17];
                    }
                    else
                    {
                        arc0 = points[18];
                        arc1 = points[19];
                    }
                    // Each point is measured from the pivot point at its own y level: 0 from 1, 7
                    // and 6 from 16, 4 and 5 from 17, and 3 from 2.
                    Math.Point p = points[baseIndex + 1];
                    Math.Point vector2 = points[baseIndex];
                    // Example with a unit vector: heightB 50 and tan(angle) 0.2 move flange tip 0
                    // by 10 along cut, while the web corners stay put.
                    points[baseIndex] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = arc0;
                    vector2 = points[baseIndex + 7];
                    points[baseIndex + 7] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = arc1;
                    vector2 = points[baseIndex + 4];
                    points[baseIndex + 4] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex + 2];
                    vector2 = points[baseIndex + 3];
                    points[baseIndex + 3] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = arc0;
                    vector2 = points[baseIndex + 6];
                    points[baseIndex + 6] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = arc1;
                    vector2 = points[baseIndex + 5];
                    points[baseIndex + 5] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));
                }
                else if (cutType == CutTypeFlag.Right)
                {
                    // Right slant pivots on the flange tips instead. Tips 0, 3, 4 and 7 stay, and
                    // the web-side points move by their distance from the tip at the same y level
                    // (1 from 0, 2 from 3, 6 from 7, 5 from 4), so the web end moves most.
                    Math.Point p = points[baseIndex];
                    Math.Point vector2 = points[baseIndex + 1];
                    points[baseIndex + 1] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex + 3];
                    vector2 = points[baseIndex + 2];
                    points[baseIndex + 2] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex + 7];
                    vector2 = points[baseIndex + 6];
                    points[baseIndex + 6] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex + 4];
                    vector2 = points[baseIndex + 5];
                    points[baseIndex + 5] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    // The web helper points are slanted from the same tips, 16 from 7 and 17 from
                    // 4 (15 and 12 on the upper face), so they stay on the slanted end.
                    if (i == 0)
                    {
                        p = points[7];
                        vector2 = points[16];
                        points[16] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                        p = points[4];
                        vector2 = points[17];
                        points[17] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));
                    }
                    else
                    {
                        p = points[15];
                        vector2 = points[18];
                        points[18] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                        p = points[12];
                        vector2 = points[19];
                        points[19] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));
                    }
                }
                else if (cutType == CutTypeFlag.Top)
                {
                    Math.Point p = points[baseIndex + 3];
                    Math.Point vector1 = points[baseIndex + 4];
                    Math.Point vector2 = points[baseIndex + 5];

                    Math.Point vectorToCutPoint0 = p - vector1 + vector2;

                    p = points[baseIndex + 3];
                    vector2 = points[baseIndex];
                    points[baseIndex] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex + 2];
                    vector2 = points[baseIndex + 1];
                    points[baseIndex + 1] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex + 3];
                    vector2 = points[baseIndex + 7];
                    points[baseIndex + 7] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = vectorToCutPoint0;
                    vector2 = points[baseIndex + 6];
                    points[baseIndex + 6] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex + 3];
                    vector2 = points[baseIndex + 4];
                    points[baseIndex + 4] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = vectorToCutPoint0;
                    vector2 = points[baseIndex + 5];
                    points[baseIndex + 5] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    // 16 and 17 lie on the web's outer face, so both are measured from corner 2
                    // (10 on the upper face).
                    if (i == 0)
                    {
                        p = points[2];
                        vector2 = points[16];
                        points[16] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                        p = points[2];
                        vector2 = points[17];
                        points[17] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));
                    }
                    else
                    {
                        p = points[10];
                        vector2 = points[18];
                        points[18] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                        p = points[10];
                        vector2 = points[19];
                        points[19] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));
                    }
                }
                else if (cutType == CutTypeFlag.Bottom)
                {
                    Math.Point p = points[baseIndex + 7];
                    Math.Point vector1 = points[baseIndex];
                    Math.Point vector2 = points[baseIndex + 6];

                    Math.Point vectorToCutPoint0 = vector1 - p + vector2;

                    p = points[baseIndex];
                    vector2 = points[baseIndex + 3];
                    points[baseIndex + 3] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex + 1];
                    vector2 = points[baseIndex + 2];
                    points[baseIndex + 2] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex];
                    vector2 = points[baseIndex + 4];
                    points[baseIndex + 4] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = vectorToCutPoint0;
                    vector2 = points[baseIndex + 5];
                    points[baseIndex + 5] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = points[baseIndex];
                    vector2 = points[baseIndex + 7];
                    points[baseIndex + 7] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    p = vectorToCutPoint0;
                    vector2 = points[baseIndex + 6];
                    points[baseIndex + 6] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                    // Here the helpers are measured from corner 1 (9 on the upper face).
                    if (i == 0)
                    {
                        p = points[1];
                        vector2 = points[16];
                        points[16] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                        p = points[1];
                        vector2 = points[17];
                        points[17] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));
                    }
                    else
                    {
                        p = points[9];
                        vector2 = points[18];
                        points[18] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));

                        p = points[9];
                        vector2 = points[19];
                        points[19] = vector2 + (cut * p.Distance(vector2) * System.Math.Tan(Angle.ToRadian(angle)));
                    }
                }

                // The centre copies are refreshed from the slanted web points before the edge
                // offsets below. They then receive topCenter instead of topEdge or bottomEdge.
                if (i == 0)
                {
                    points[20] = points[16];
                    points[21] = points[17];
                    points[22] = points[5];
                    points[23] = points[6];
                }
                else
                {
                    points[24] = points[18];
                    points[25] = points[19];
                    points[26] = points[13];
                    points[27] = points[14];
                }

                bool up = false;
                // Half the slant across the web thickness. Example: thicknessB 6 with tan(angle)
                // 0.5 gives 1.5, so the outer and inner centre points end up 3 apart along cut,
                // the same step a Left slant gives between 16 and 6.
                double offset = System.Math.Tan(Angle.ToRadian(angle)) * thicknessB * 0.5;
                Math.Point cut2;
                // For Left, the outer centre points move along cut and the inner ones against it;
                // every other type reverses that.
                if (cutType == CutTypeFlag.Left)
                {
                    cut2 = cut;
                }
                else
                {
                    cut2 = -cut;
                }

                // The split centre applies only to Left and Right, and only when topCenter is more
                // than offset away from both topEdge and bottomEdge. A difference near-equal to
                // offset by Calc.IsNearZero does not count as more. Example: edges 0, topCenter 5
                // and offset 1.5 set up, but topCenter 1 does not.
                if (cutType == CutTypeFlag.Left || cutType == CutTypeFlag.Right)
                {
                    double d0 = System.Math.Abs(topEdge - topCenter);
                    double d1 = System.Math.Abs(bottomEdge - topCenter);
                    if (d0 > offset && !Calc.IsNearZero(d0 - offset))
                    {
                        if (d1 > offset && !Calc.IsNearZero(d1 - offset))
                        {
                            up = true;
                        }
                    }
                }

                // Edge offsets shift the end along cut after the slant: 0, 1, 6 and 7 on the +y
                // side by topEdge, and 2, 3, 4 and 5 on the -y side by bottomEdge.
                points[baseIndex] = points[baseIndex] + (cut * topEdge);
                points[baseIndex + 1] = points[baseIndex + 1] + (cut * topEdge);
                points[baseIndex + 6] = points[baseIndex + 6] + (cut * topEdge);
                points[baseIndex + 7] = points[baseIndex + 7] + (cut * topEdge);

                points[baseIndex + 2] = points[baseIndex + 2] + (cut * bottomEdge);
                points[baseIndex + 3] = points[baseIndex + 3] + (cut * bottomEdge);
                points[baseIndex + 4] = points[baseIndex + 4] + (cut * bottomEdge);
                points[baseIndex + 5] = points[baseIndex + 5] + (cut * bottomEdge);

                // 16 follows the +y side and 17 the -y side. The centre copies all move by
                // topCenter instead, so the middle of the web can sit at its own depth.
                if (i == 0)
                {
                    points[16] = points[16] + (cut * topEdge);
                    points[17] = points[17] + (cut * bottomEdge);

                    points[20] = points[20] + (cut * topCenter);
                    points[21] = points[21] + (cut * topCenter);
                    points[22] = points[22] + (cut * topCenter);
                    points[23] = points[23] + (cut * topCenter);

                    // Opposite shifts of the outer (20, 21) and inner (22, 23) centre points by
                    // offset.
                    if (up)
                    {
                        points[20] = points[20] + (cut2 * offset);
                        points[21] = points[21] + (cut2 * offset);
                        points[22] = points[22] - (cut2 * offset);
                        points[23] = points[23] - (cut2 * offset);
                    }
                }
                else
                {
                    // Same offsets for the upper face, using 18, 19 and 24..27.
                    points[18] = points[18] + (cut * topEdge);
                    points[19] = points[19] + (cut * bottomEdge);

                    points[24] = points[24] + (cut * topCenter);
                    points[25] = points[25] + (cut * topCenter);
                    points[26] = points[26] + (cut * topCenter);
                    points[27] = points[27] + (cut * topCenter);
                    if (up)
                    {
                        points[24] = points[24] + (cut2 * offset);
                        points[25] = points[25] + (cut2 * offset);
                        points[26] = points[26] - (cut2 * offset);
                        points[27] = points[27] - (cut2 * offset);
                    }
                }
            }

            // The Add*ItemTo methods read only indices 0..15 of this layout.
            return points;
        }

        /// <summary>
        /// Rebuilds the uncut 8-point outline of the lower end face from the current properties, in
        /// the same index order as the first stage of GetPoints. It applies no extrusion, slant or
        /// edge offset.
        /// </summary>
        public PointArray GetLowerEdges()
        {
            PointArray points = new PointArray();

            // Half the depth vector, so basePoint becomes the lower end face position GetPoints
            // starts from. YVector stands in for the normal × vector used there.
            Math.Point normal = Normal * (Depth * 0.5);
            Math.Point basePoint = BasePoint - normal;
            Math.Point vector = Vector * HeightB;
            Math.Point vectorYHeight = YVector * HeightA;
            Math.Point p0 = basePoint + vector;
            Math.Point p1 = basePoint;
            Math.Point p2 = basePoint - vectorYHeight;
            Math.Point p3 = basePoint + vector - vectorYHeight;

            points.Add(p0);
            points.Add(p1);
            points.Add(p2);
            points.Add(p3);

            // As in GetPoints, the locals p5, p6, p7 and p4 are stored at indices 4, 5, 6 and 7.
            vector = Vector * ThicknessB;
            vectorYHeight = YVector * ThicknessA;
            Math.Point p5 = points[3] + vectorYHeight;
            Math.Point p6 = points[2] + vector + vectorYHeight;
            Math.Point p7 = points[1] + vector - vectorYHeight;
            Math.Point p4 = points[0] - vectorYHeight;

            points.Add(p5);
            points.Add(p6);
            points.Add(p7);
            points.Add(p4);

            return points;
        }
        #endregion //Create Shape

        #region Mesh
        /// <summary>
        /// Passes every shape and end-cut property to the CreateMesh overload, with 0 as its last
        /// argument.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            return CreateMesh(this.BasePoint, this.Normal, this.Vector, this.HeightA, this.HeightB, this.ThicknessA
                , this.ThicknessB, this.Depth
                , this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower, this.CutBottomOfLower
                , this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, this.CutBottomOfUpper, 0);
        }
        #endregion //Mesh
    }
}
