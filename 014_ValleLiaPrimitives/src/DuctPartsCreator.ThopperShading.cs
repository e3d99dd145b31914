/*
 * Adds the shaded geometry of duct thopper and T-joint pieces to a ShadingItem by copying points
 * out of a prebuilt Mesh, passing four indices per face to AddTriangle and optionally adding edge
 * lines. Each method expects a fixed mesh layout: a bottom block and a top block of points, each a
 * left row followed by a right row (for the T-joint box, two faces each holding two rows of
 * sidePointsCount points). Every method works in the same order: bottom face, top face, left side
 * wall, right side wall. Before each block it reads item.VertexCount, so face indices are offsets
 * from the vertices it has just appended. Every vertex is added with Math.Point.Empty as its
 * normal, and all indices are cast to short.
 */
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Tools;
using Vertex = ValleLia.Math.Mesh.Vertex;
using ShadingDivideSetting = ValleLia.Math.DivideSetting;

namespace ValleLia.Primitives
{
    public partial class DuctPartsCreator
    {
        /// <summary>
        /// Builds a curved thopper piece in which each point is appended once per block, so
        /// neighbouring faces in a block share vertices. The mesh must hold the bottom points in
        /// [baseVertexBottomIndex, baseVertexTopIndex) and the top points from baseVertexTopIndex
        /// to the end of mesh.Vertexs. Each block is pointsLeftCount left points followed by
        /// pointsRightCount right points.
        /// </summary>
        public static void AddShadingItemsCurveThopper(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, Math.Mesh mesh, int baseVertexBottomIndex, int baseVertexTopIndex, int pointsLeftCount, int pointsRightCount, ShadingItem item)
        {
            ShadingDivideSetting shadingDivideSetting = Application.ShadingSettings.DivideSetting;
            // Start of the bottom block in item. Every bottom face and edge index is an offset
            // from it, so it must be read before the first AddVertex.
            int shadingVertexCount1 = item.VertexCount;

            int vertexIndex;

            // Copies the whole bottom block in mesh order, so item index shadingVertexCount1 + k
            // holds mesh vertex baseVertexBottomIndex + k.
            for (vertexIndex = baseVertexBottomIndex; vertexIndex < baseVertexTopIndex; ++vertexIndex)
            {
                Vertex meshVertex = mesh.Vertexs[vertexIndex];
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(meshVertex.Point, normal);
            }

            // In the bottom face, quad q joins left points q-1 and q with the points
            // pointsLeftCount positions later. With pointsLeftCount 3 and the block at 0 it emits
            // (0,3,4,1) and (1,4,5,2). Only pointsLeftCount sizes the strip, and a count of 0 or 1
            // emits no quad.
            if (pointsLeftCount - 1 > 0)
                for (int quadIndex = shadingVertexCount1 + 1; quadIndex <= shadingVertexCount1 + pointsLeftCount - 1; ++quadIndex)
                    item.AddTriangle((short)(quadIndex - 1), (short)(pointsLeftCount - 1 + quadIndex), (short)(pointsLeftCount + quadIndex), (short)quadIndex);

            // The left row and the right row are traced separately, so no line joins the last left
            // point to the first right point.
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                if (pointsLeftCount - 1 > 0)
                    for (int vertexIndex1 = shadingVertexCount1; vertexIndex1 < shadingVertexCount1 + pointsLeftCount - 1; ++vertexIndex1)
                        item.AddLine((short)vertexIndex1, (short)(vertexIndex1 + 1));
                if (pointsRightCount - 1 > 0)
                    for (int vertexIndex1 = shadingVertexCount1 + pointsLeftCount; vertexIndex1 < shadingVertexCount1 + pointsLeftCount + pointsRightCount - 1; ++vertexIndex1)
                        item.AddLine((short)vertexIndex1, (short)(vertexIndex1 + 1));
            }

            // The top block runs from baseVertexTopIndex to the end of the mesh, so it must be the
            // last block of mesh.Vertexs.
            int shadingVertexCount2 = item.VertexCount;
            for (vertexIndex = baseVertexTopIndex; vertexIndex < mesh.Vertexs.Count; ++vertexIndex)
            {
                Vertex meshVertex = mesh.Vertexs[vertexIndex];
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(meshVertex.Point, normal);
            }

            // The top face pairs points like the bottom face but in reversed order, so it faces
            // the other way. With pointsLeftCount 3 and the block at 0 the first quad is
            // (1,4,3,0), the reverse of the bottom's (0,3,4,1).
            if (pointsLeftCount - 1 > 0)
                for (int vertexIndex1 = shadingVertexCount2 + pointsLeftCount; vertexIndex1 < shadingVertexCount2 + pointsLeftCount + pointsLeftCount - 1; ++vertexIndex1)
                    item.AddTriangle((short)(1 - pointsLeftCount + vertexIndex1), (short)(vertexIndex1 + 1), (short)vertexIndex1, (short)(-pointsLeftCount + vertexIndex1));

            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                if (pointsLeftCount - 1 > 0)
                    for (int vertexIndex1 = shadingVertexCount2; vertexIndex1 < shadingVertexCount2 + pointsLeftCount - 1; ++vertexIndex1)
                        item.AddLine((short)vertexIndex1, (short)(vertexIndex1 + 1));
                if (pointsRightCount - 1 > 0)
                    for (int vertexIndex1 = shadingVertexCount2 + pointsLeftCount; vertexIndex1 < shadingVertexCount2 + pointsLeftCount + pointsRightCount - 1; ++vertexIndex1)
                        item.AddLine((short)vertexIndex1, (short)(vertexIndex1 + 1));
            }

            // Side walls get fresh vertices instead of reusing face vertices, so the corners of
            // faces and walls are separate item vertices.
            int shadingVertexCount3 = item.VertexCount;

            // For left point i this appends bottom point i, then top point i; vertexIndex +
            // (baseVertexBottomIndex - baseVertexTopIndex) equals baseVertexBottomIndex + i. Pair
            // i therefore sits at shadingVertexCount3 + 2i and + 2i + 1.
            if (pointsLeftCount > 0)
            {
                for (vertexIndex = baseVertexTopIndex; vertexIndex < baseVertexTopIndex + pointsLeftCount; ++vertexIndex)
                {
                    Vertex meshVertex1 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                    Math.Point normal1 = Math.Point.Empty;
                    item.AddVertex(meshVertex1.Point, normal1);
                    Vertex meshVertex2 = mesh.Vertexs[vertexIndex];
                    Math.Point normal2 = Math.Point.Empty;
                    item.AddVertex(meshVertex2.Point, normal2);
                }
            }

            // Left wall quad i is (top i-1, bottom i-1, bottom i, top i); with the block at 0 the
            // first is (1,0,2,3).
            if (pointsLeftCount - 1 > 0)
                for (int vertexIndex1 = shadingVertexCount3 + 2; vertexIndex1 < shadingVertexCount3 + pointsLeftCount * 2; vertexIndex1 += 2)
                    item.AddTriangle((short)(vertexIndex1 - 1), (short)(vertexIndex1 - 2), (short)vertexIndex1, (short)(vertexIndex1 + 1));

            // The right wall pairs come from the points that follow the left row in each block,
            // laid out bottom then top like the left pairs.
            int shadingVertexCount4 = item.VertexCount;
            if (pointsRightCount > 0)
            {
                for (vertexIndex = baseVertexTopIndex + pointsLeftCount; vertexIndex < baseVertexTopIndex + pointsLeftCount + pointsRightCount; ++vertexIndex)
                {
                    Vertex meshVertex1 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                    Math.Point normal1 = Math.Point.Empty;
                    item.AddVertex(meshVertex1.Point, normal1);
                    Vertex meshVertex2 = mesh.Vertexs[vertexIndex];
                    Math.Point normal2 = Math.Point.Empty;
                    item.AddVertex(meshVertex2.Point, normal2);
                }
            }

            // Right wall quads run (bottom i-1, top i-1, top i, bottom i), the reverse turn of the
            // left wall, so the two walls face opposite ways; with the block at 0 the first is
            // (0,1,3,2).
            int rightQuadCount = pointsRightCount - 1;
            if (0 < rightQuadCount)
                for (int vertexIndex1 = shadingVertexCount4 + 3; vertexIndex1 < shadingVertexCount4 + pointsRightCount * 2; vertexIndex1 += 2)
                    item.AddTriangle((short)(vertexIndex1 - 3), (short)(vertexIndex1 - 2), (short)vertexIndex1, (short)(vertexIndex1 - 1));

        }

        /// <summary>
        /// Builds a cornered thopper piece with the same block layout as the curved one. Here every
        /// interior row point is appended twice, so each segment of a row owns its two end vertices
        /// and neighbouring faces never share an index. A row of n points becomes 2n - 2 item
        /// vertices.
        /// </summary>
        public static void AddShadingItemsCornerThopper(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, Math.Mesh mesh, int baseVertexBottomIndex, int baseVertexTopIndex, int pointsLeftCount, int pointsRightCount, ShadingItem item)
        {
            ShadingDivideSetting shadingDivideSetting = Application.ShadingSettings.DivideSetting;
            int shadingVertexCount1 = item.VertexCount;

            int vertexIndex;

            for (vertexIndex = baseVertexBottomIndex; vertexIndex < baseVertexTopIndex; ++vertexIndex)
            {
                // Interior points are offsets 1..pointsLeftCount-2 of the left row and
                // pointsLeftCount+1..pointsLeftCount+pointsRightCount-2 of the right row; the row
                // ends are copied once. For pointsLeftCount 3 the left row yields point offsets
                // 0,1,1,2.
                if ((vertexIndex > baseVertexBottomIndex && vertexIndex < baseVertexBottomIndex + pointsLeftCount - 1)
                    || (vertexIndex > baseVertexBottomIndex + pointsLeftCount && vertexIndex < baseVertexBottomIndex + pointsLeftCount + pointsRightCount - 1))
                {
                    Vertex meshVertex1 = mesh.Vertexs[vertexIndex];
                    Math.Point normal1 = Math.Point.Empty;
                    item.AddVertex(meshVertex1.Point, normal1);
                }
                Vertex meshVertex = mesh.Vertexs[vertexIndex];
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(meshVertex.Point, normal);
            }

            // The left row fills 2*pointsLeftCount - 2 entries, so the loop variable starts at the
            // right row. Quad k is (left 2k, right 2k, right 2k+1, left 2k+1); with
            // pointsLeftCount 3 and the block at 0 this gives (0,4,5,1) and (2,6,7,3).
            if (pointsLeftCount - 1 > 0)
                for (int vertexIndex1 = pointsLeftCount * 2 + shadingVertexCount1 - 2; vertexIndex1 < pointsLeftCount * 2 + shadingVertexCount1 - 2 + (pointsLeftCount - 1) * 2; vertexIndex1 += 2)
                    item.AddTriangle((short)(2 - pointsLeftCount * 2 + vertexIndex1), (short)vertexIndex1, (short)(vertexIndex1 + 1), (short)(3 - pointsLeftCount * 2 + vertexIndex1));

            // Entries 2k and 2k+1 are the two ends of segment k, so stepping by two draws each
            // segment exactly once.
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                if (pointsLeftCount - 1 > 0)
                    for (int vertexIndex1 = shadingVertexCount1; vertexIndex1 < shadingVertexCount1 + (pointsLeftCount - 1) * 2; vertexIndex1 += 2)
                        item.AddLine((short)vertexIndex1, (short)(vertexIndex1 + 1));
                if (pointsRightCount - 1 > 0)
                    for (int vertexIndex1 = shadingVertexCount1 + pointsLeftCount * 2 - 2; vertexIndex1 < shadingVertexCount1 + pointsLeftCount * 2 - 2 + (pointsRightCount - 1) * 2; vertexIndex1 += 2)
                        item.AddLine((short)vertexIndex1, (short)(vertexIndex1 + 1));
            }

            // The top block is appended with the same duplication, up to the end of the mesh.
            int shadingVertexCount2 = item.VertexCount;
            for (vertexIndex = baseVertexTopIndex; vertexIndex < mesh.Vertexs.Count; ++vertexIndex)
            {
                if ((vertexIndex > baseVertexTopIndex && vertexIndex < baseVertexTopIndex + pointsLeftCount - 1)
                    || (vertexIndex > baseVertexTopIndex + pointsLeftCount && vertexIndex < baseVertexTopIndex + pointsLeftCount + pointsRightCount - 1))
                {
                    Vertex meshVertex1 = mesh.Vertexs[vertexIndex];
                    Math.Point normal1 = Math.Point.Empty;
                    item.AddVertex(meshVertex1.Point, normal1);
                }
                Vertex meshVertex = mesh.Vertexs[vertexIndex];
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(meshVertex.Point, normal);
            }

            // This loop starts one entry later than the bottom one, so quad k is (left 2k+1, right
            // 2k+1, right 2k, left 2k), e.g. (1,5,4,0) for pointsLeftCount 3. That is the bottom
            // order reversed.
            if (pointsLeftCount - 1 > 0)
                for (int vertexIndex1 = pointsLeftCount * 2 + shadingVertexCount2 - 1; vertexIndex1 < pointsLeftCount * 2 + shadingVertexCount2 - 1 + (pointsLeftCount - 1) * 2; vertexIndex1 += 2)
                    item.AddTriangle((short)(2 - pointsLeftCount * 2 + vertexIndex1), (short)vertexIndex1, (short)(vertexIndex1 - 1), (short)(1 - pointsLeftCount * 2 + vertexIndex1));

            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                if (pointsLeftCount - 1 > 0)
                    for (int vertexIndex1 = shadingVertexCount2; vertexIndex1 < shadingVertexCount2 + (pointsLeftCount - 1) * 2; vertexIndex1 += 2)
                        item.AddLine((short)vertexIndex1, (short)(vertexIndex1 + 1));
                if (pointsRightCount - 1 > 0)
                    for (int vertexIndex1 = shadingVertexCount2 + pointsLeftCount * 2 - 2; vertexIndex1 < shadingVertexCount2 + pointsLeftCount * 2 - 2 + (pointsRightCount - 1) * 2; vertexIndex1 += 2)
                        item.AddLine((short)vertexIndex1, (short)(vertexIndex1 + 1));
            }

            // An interior point gets two bottom/top pairs, so each wall quad owns its own pair at
            // each end.
            int shadingVertexCount3 = item.VertexCount;

            if (pointsLeftCount > 0)
            {
                for (vertexIndex = baseVertexTopIndex; vertexIndex < baseVertexTopIndex + pointsLeftCount; ++vertexIndex)
                {
                    int pointIndex = vertexIndex - baseVertexTopIndex;
                    if (pointIndex > 0 && pointIndex < pointsLeftCount - 1)
                    {
                        Vertex meshVertex1 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                        Math.Point normal1 = Math.Point.Empty;
                        item.AddVertex(meshVertex1.Point, normal1);
                        Vertex meshVertex2 = mesh.Vertexs[vertexIndex];
                        Math.Point normal2 = Math.Point.Empty;
                        item.AddVertex(meshVertex2.Point, normal2);
                    }
                    Vertex meshVertex3 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                    Math.Point normal3 = Math.Point.Empty;
                    item.AddVertex(meshVertex3.Point, normal3);
                    Vertex meshVertex4 = mesh.Vertexs[vertexIndex];
                    Math.Point normal4 = Math.Point.Empty;
                    item.AddVertex(meshVertex4.Point, normal4);
                }
            }

            // Each quad uses four entries, hence the step of four. With pointsLeftCount 3, point 0
            // is at 0-1, point 1 at 2-3 and 4-5, and point 2 at 6-7, giving quads (1,0,2,3) and
            // (5,4,6,7).
            if (pointsLeftCount - 1 > 0)
                for (int vertexIndex1 = shadingVertexCount3 + 2; vertexIndex1 < shadingVertexCount3 + 2 + (pointsLeftCount - 1) * 4; vertexIndex1 += 4)
                    item.AddTriangle((short)(vertexIndex1 - 1), (short)(vertexIndex1 - 2), (short)vertexIndex1, (short)(vertexIndex1 + 1));

            int shadingVertexCount4 = item.VertexCount;

            if (pointsRightCount > 0)
            {
                for (vertexIndex = baseVertexTopIndex + pointsLeftCount; vertexIndex < baseVertexTopIndex + pointsLeftCount + pointsRightCount; ++vertexIndex)
                {
                    int pointIndex = vertexIndex - (baseVertexTopIndex + pointsLeftCount);
                    if (pointIndex > 0 && pointIndex < pointsRightCount - 1)
                    {
                        Vertex meshVertex1 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                        Math.Point normal1 = Math.Point.Empty;
                        item.AddVertex(meshVertex1.Point, normal1);
                        Vertex meshVertex2 = mesh.Vertexs[vertexIndex];
                        Math.Point normal2 = Math.Point.Empty;
                        item.AddVertex(meshVertex2.Point, normal2);
                    }
                    Vertex meshVertex3 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                    Math.Point normal3 = Math.Point.Empty;
                    item.AddVertex(meshVertex3.Point, normal3);
                    Vertex meshVertex4 = mesh.Vertexs[vertexIndex];
                    Math.Point normal4 = Math.Point.Empty;
                    item.AddVertex(meshVertex4.Point, normal4);
                }
            }

            // The right wall uses the same four-entry step with the reversed turn, e.g. (0,1,3,2)
            // first.
            int rightQuadCount = pointsRightCount - 1;
            if (0 < rightQuadCount)
                for (int vertexIndex1 = shadingVertexCount4 + 3; vertexIndex1 < shadingVertexCount4 + 3 + (pointsRightCount - 1) * 4; vertexIndex1 += 4)
                    item.AddTriangle((short)(vertexIndex1 - 3), (short)(vertexIndex1 - 2), (short)vertexIndex1, (short)(vertexIndex1 - 1));

        }

        /// <summary>
        /// Builds a T-joint box from two faces of the mesh, each made of two rows of
        /// sidePointsCount points. It leaves out the wall quad where a branch attaches on the left
        /// or right.
        /// </summary>
        public static void AddShadingItemsTjointBox(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, Math.Mesh mesh, [MarshalAs(UnmanagedType.U1)] bool attachOfUpper, [MarshalAs(UnmanagedType.U1)] bool attachOfRight, [MarshalAs(UnmanagedType.U1)] bool attachOfLeft, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfLowerRight, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfUpperRight, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfLowerLeft, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfUpperLeft, ShadingItem item)
        {
            ShadingDivideSetting shadingDivideSetting = Application.ShadingSettings.DivideSetting;
            // Rows have 2 to 4 points: 2 base points, a third if either lower part has length, and
            // a fourth if either upper part has length. With all four zero-length flags false a
            // row has 4 points and a face 8.
            int sidePointsCount = 2;
            if (!zeroLengthOfLowerRight || !zeroLengthOfLowerLeft)
                sidePointsCount = 3;
            if (!zeroLengthOfUpperRight || !zeroLengthOfUpperLeft)
                ++sidePointsCount;
            // The first face is mesh vertices 0..facePointsCount-1 and the second is
            // facePointsCount..2*facePointsCount-1, with no base offset.
            int facePointsCount = sidePointsCount * 2;

            int shadingVertexCount1 = item.VertexCount;
            for (int vertexIndex = 0; vertexIndex < facePointsCount; ++vertexIndex)
            {
                Vertex meshVertex = mesh.Vertexs[vertexIndex];
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(meshVertex.Point, normal);
            }

            // Quads join points i-1 and i of the first row with the same points of the second row.
            // With sidePointsCount 4 and the block at 0 they are (0,4,5,1), (1,5,6,2) and
            // (2,6,7,3).
            if (sidePointsCount - 1 > 0)
                for (int vertexIndex1 = shadingVertexCount1 + 1; vertexIndex1 <= shadingVertexCount1 + sidePointsCount - 1; ++vertexIndex1)
                    item.AddTriangle((short)(vertexIndex1 - 1), (short)(vertexIndex1 + sidePointsCount - 1), (short)(vertexIndex1 + sidePointsCount), (short)vertexIndex1);

            int shadingVertexCount2 = item.VertexCount;
            for (int vertexIndex = 0; vertexIndex < facePointsCount; ++vertexIndex)
            {
                Vertex meshVertex = mesh.Vertexs[vertexIndex + facePointsCount];
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(meshVertex.Point, normal);
            }

            // The second face uses the same corners in reverse cyclic order, starting with
            // (4,0,1,5), so it faces the other way.
            if (sidePointsCount - 1 > 0)
                for (int vertexIndex1 = shadingVertexCount2 + 1; vertexIndex1 <= shadingVertexCount2 + sidePointsCount - 1; ++vertexIndex1)
                    item.AddTriangle((short)(vertexIndex1 + sidePointsCount - 1), (short)(vertexIndex1 - 1), (short)vertexIndex1, (short)(vertexIndex1 + sidePointsCount));

            // The left opening is quad 1 when the lower-left part has length, otherwise quad 0.
            int attachQuadOfLeft = zeroLengthOfLowerLeft ? 0 : 1;
            int shadingVertexCount3 = item.VertexCount;
            // Left wall pairs are point i of the first face followed by point i of the second
            // face, at shadingVertexCount3 + 2i.
            for (int vertexIndex = 0; vertexIndex < sidePointsCount; ++vertexIndex)
            {
                Vertex meshVertex1 = mesh.Vertexs[vertexIndex];
                Math.Point normal1 = Math.Point.Empty;
                item.AddVertex(meshVertex1.Point, normal1);
                Vertex meshVertex2 = mesh.Vertexs[vertexIndex + facePointsCount];
                Math.Point normal2 = Math.Point.Empty;
                item.AddVertex(meshVertex2.Point, normal2);
            }

            // A quad is skipped only when attachOfLeft is set and its index equals
            // attachQuadOfLeft. For example, with sidePointsCount 4, attachOfLeft set and a
            // nonzero lower-left part, quads 0 and 2 are emitted and quad 1 is left open.
            for (int quadIndex = 0; quadIndex < sidePointsCount - 1; ++quadIndex)
            {
                int vertexIndex1 = shadingVertexCount3 + 2 + quadIndex * 2;
                if (!attachOfLeft || quadIndex != attachQuadOfLeft)
                    item.AddTriangle((short)(vertexIndex1 - 1), (short)(vertexIndex1 - 2), (short)vertexIndex1, (short)(vertexIndex1 + 1));
            }

            int attachQuadOfRight = zeroLengthOfLowerRight ? 0 : 1;
            int shadingVertexCount4 = item.VertexCount;
            // The right wall pairs come from the second row of each face.
            for (int vertexIndex = sidePointsCount; vertexIndex < sidePointsCount * 2; ++vertexIndex)
            {
                Vertex meshVertex1 = mesh.Vertexs[vertexIndex];
                Math.Point normal1 = Math.Point.Empty;
                item.AddVertex(meshVertex1.Point, normal1);
                Vertex meshVertex2 = mesh.Vertexs[vertexIndex + facePointsCount];
                Math.Point normal2 = Math.Point.Empty;
                item.AddVertex(meshVertex2.Point, normal2);
            }

            // Right wall quads are (first i-1, second i-1, second i, first i), the reverse turn of
            // the left wall, and attachQuadOfRight is skipped when attachOfRight is set.
            for (int quadIndex = 0; quadIndex < sidePointsCount - 1; ++quadIndex)
            {
                int vertexIndex1 = shadingVertexCount4 + 3 + quadIndex * 2;
                if (!attachOfRight || quadIndex != attachQuadOfRight)
                    item.AddTriangle((short)(vertexIndex1 - 3), (short)(vertexIndex1 - 2), (short)vertexIndex1, (short)(vertexIndex1 - 1));
            }
        }

        /// <summary>
        /// Builds a thopper piece whose first bottom and top face quads are stitched to vertices
        /// already in item: their indices come in as shadingVertexOfBottom and shadingVertexOfTop,
        /// each plus one. For Straight pieces one side wall is stitched the same way through
        /// shadingVertexOfSideBottom and shadingVertexOfSideTop. Straight duplicates interior row
        /// points as the corner version does; any other elbow type appends each point once.
        /// </summary>
        public static void AddShadingItemsThopper(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, Math.Mesh mesh, ElbowTypeFlag elbowType, [MarshalAs(UnmanagedType.U1)] bool rightBranch, int baseVertexBottomIndex, int baseVertexTopIndex, int pointsLeftCount, int pointsRightCount, int shadingVertexOfBottom, int shadingVertexOfTop, int shadingVertexOfSideBottom, int shadingVertexOfSideTop, ShadingItem item)
        {
            // Straight turns a row of n points into 2n - 2 entries, while other types keep n.
            // vertexStep is the gap between the starts of neighbouring quads in a row. With
            // pointsLeftCount 4, Straight gives 6 and 2, and other types give 4 and 1.
            int rowVertexCount = (elbowType == ElbowTypeFlag.Straight) ? (pointsLeftCount * 2 - 2) : pointsLeftCount;
            int vertexStep = (elbowType == ElbowTypeFlag.Straight) ? 2 : 1;
            // The faces read two rows of pointsLeftCount points each; pointsRightCount only sizes
            // the right side wall.
            int pointsCount = pointsLeftCount * 2;

            int shadingVertexCount1 = item.VertexCount;
            for (int pointIndex = 0; pointIndex < pointsCount; ++pointIndex)
            {
                // Interior points are offsets 1..pointsLeftCount-2 and
                // pointsLeftCount+1..pointsCount-2, and only Straight duplicates them.
                if (elbowType == ElbowTypeFlag.Straight
                    && ((pointIndex > 0 && pointIndex < pointsLeftCount - 1) || (pointIndex > pointsLeftCount && pointIndex < pointsCount - 1)))
                {
                    Vertex meshVertex1 = mesh.Vertexs[pointIndex + baseVertexBottomIndex];
                    Math.Point normal1 = Math.Point.Empty;
                    item.AddVertex(meshVertex1.Point, normal1);
                }
                Vertex meshVertex = mesh.Vertexs[pointIndex + baseVertexBottomIndex];
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(meshVertex.Point, normal);
            }

            for (int quadIndex = 0; quadIndex < pointsLeftCount - 1; ++quadIndex)
            {
                // Every quad after the first joins left entries v and v+1 with right entries
                // v+rowVertexCount and v+rowVertexCount+1.
                if (quadIndex != 0)
                {
                    int vertexIndex = quadIndex * vertexStep + shadingVertexCount1;
                    item.AddTriangle((short)vertexIndex, (short)(vertexIndex + rowVertexCount), (short)(vertexIndex + rowVertexCount + 1), (short)(vertexIndex + 1));
                }
                else if (rightBranch)
                {
                    // Quad 0 replaces entries 0 and rowVertexCount with the caller's pair. With
                    // rightBranch, shadingVertexOfBottom takes the right-row corner and
                    // shadingVertexOfBottom + 1 the left-row corner; without it the roles swap.
                    short secondVertex = (short)shadingVertexOfBottom;
                    short firstVertex = (short)(shadingVertexOfBottom + 1);
                    item.AddTriangle(firstVertex, secondVertex, (short)(shadingVertexCount1 + rowVertexCount + 1), (short)(shadingVertexCount1 + 1));
                }
                else
                {
                    short secondVertex = (short)(shadingVertexOfBottom + 1);
                    short firstVertex = (short)shadingVertexOfBottom;
                    item.AddTriangle(firstVertex, secondVertex, (short)(shadingVertexCount1 + rowVertexCount + 1), (short)(shadingVertexCount1 + 1));
                }
            }

            // Lines need at least two entries per row. The left row loop steps by vertexStep, so
            // Straight draws each segment once between its two copies, while the right row loop
            // advances one entry at a time.
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && 1 < rowVertexCount)
            {
                for (int vertexIndex = shadingVertexCount1 + 1; vertexIndex - shadingVertexCount1 < rowVertexCount; vertexIndex += vertexStep)
                    item.AddLine((short)(vertexIndex - 1), (short)vertexIndex);
                for (int vertexIndex = shadingVertexCount1 + rowVertexCount + 1; vertexIndex < shadingVertexCount1 + rowVertexCount * 2; ++vertexIndex)
                    item.AddLine((short)(vertexIndex - 1), (short)vertexIndex);
            }

            // The top block is appended with the same layout and duplication as the bottom.
            int shadingVertexCount2 = item.VertexCount;
            for (int pointIndex = 0; pointIndex < pointsCount; ++pointIndex)
            {
                if (elbowType == ElbowTypeFlag.Straight
                    && ((pointIndex > 0 && pointIndex < pointsLeftCount - 1) || (pointIndex > pointsLeftCount && pointIndex < pointsCount - 1)))
                {
                    Vertex meshVertex1 = mesh.Vertexs[pointIndex + baseVertexTopIndex];
                    Math.Point normal1 = Math.Point.Empty;
                    item.AddVertex(meshVertex1.Point, normal1);
                }
                Vertex meshVertex = mesh.Vertexs[pointIndex + baseVertexTopIndex];
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(meshVertex.Point, normal);
            }

            // Top quads reverse the bottom order to (v+1, v+row+1, v+row, v), so this face points
            // the other way. Quad 0 again swaps in shadingVertexOfTop and shadingVertexOfTop + 1.
            for (int quadIndex = 0; quadIndex < pointsLeftCount - 1; ++quadIndex)
            {
                if (quadIndex != 0)
                {
                    int vertexIndex = quadIndex * vertexStep + shadingVertexCount2;
                    item.AddTriangle((short)(vertexIndex + 1), (short)(vertexIndex + rowVertexCount + 1), (short)(vertexIndex + rowVertexCount), (short)vertexIndex);
                }
                else if (rightBranch)
                {
                    // As on the bottom, rightBranch puts shadingVertexOfTop in the right-row
                    // corner and shadingVertexOfTop + 1 in the left-row corner.
                    int lastVertex = shadingVertexOfTop + 1;
                    int thirdVertex = shadingVertexOfTop;
                    item.AddTriangle((short)(shadingVertexCount2 + 1), (short)(shadingVertexCount2 + rowVertexCount + 1), (short)thirdVertex, (short)lastVertex);
                }
                else
                {
                    int lastVertex = shadingVertexOfTop;
                    int thirdVertex = shadingVertexOfTop + 1;
                    item.AddTriangle((short)(shadingVertexCount2 + 1), (short)(shadingVertexCount2 + rowVertexCount + 1), (short)thirdVertex, (short)lastVertex);
                }
            }

            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && 1 < rowVertexCount)
            {
                for (int vertexIndex = shadingVertexCount2 + 1; vertexIndex - shadingVertexCount2 < rowVertexCount; vertexIndex += vertexStep)
                    item.AddLine((short)(vertexIndex - 1), (short)vertexIndex);
                for (int vertexIndex = shadingVertexCount2 + rowVertexCount + 1; vertexIndex < shadingVertexCount2 + rowVertexCount * 2; ++vertexIndex)
                    item.AddLine((short)(vertexIndex - 1), (short)vertexIndex);
            }

            // Left wall pairs are bottom point i then top point i, and Straight appends an
            // interior pair twice.
            int shadingVertexCount3 = item.VertexCount;
            for (int vertexIndex = baseVertexTopIndex; vertexIndex - baseVertexTopIndex < pointsLeftCount; ++vertexIndex)
            {
                int pointIndex = vertexIndex - baseVertexTopIndex;
                if (elbowType == ElbowTypeFlag.Straight && pointIndex > 0 && pointIndex < pointsLeftCount - 1)
                {
                    Vertex meshVertex1 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                    Math.Point normal1 = Math.Point.Empty;
                    item.AddVertex(meshVertex1.Point, normal1);
                    Vertex meshVertex2 = mesh.Vertexs[vertexIndex];
                    Math.Point normal2 = Math.Point.Empty;
                    item.AddVertex(meshVertex2.Point, normal2);
                }
                Vertex meshVertex3 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                Math.Point normal3 = Math.Point.Empty;
                item.AddVertex(meshVertex3.Point, normal3);
                Vertex meshVertex4 = mesh.Vertexs[vertexIndex];
                Math.Point normal4 = Math.Point.Empty;
                item.AddVertex(meshVertex4.Point, normal4);
            }

            // Quad q starts at entry q*vertexStep*2, that is every 4 entries for Straight and
            // every 2 otherwise, and runs (top, bottom, next bottom, next top).
            for (int quadIndex = 0; quadIndex < pointsLeftCount - 1; ++quadIndex)
            {
                // For a Straight piece without rightBranch, the first left wall quad uses the
                // caller's side pair in place of entries 1 and 0.
                if (quadIndex == 0 && elbowType == ElbowTypeFlag.Straight && !rightBranch)
                {
                    item.AddTriangle((short)shadingVertexOfSideTop, (short)shadingVertexOfSideBottom, (short)(shadingVertexCount3 + 2), (short)(shadingVertexCount3 + 3));
                }
                else
                {
                    int vertexIndex = quadIndex * vertexStep * 2 + shadingVertexCount3;
                    item.AddTriangle((short)(vertexIndex + 1), (short)vertexIndex, (short)(vertexIndex + 2), (short)(vertexIndex + 3));
                }
            }

            // The right wall pairs come from the pointsRightCount points that follow the left row
            // in each block.
            int shadingVertexCount4 = item.VertexCount;
            for (int vertexIndex = baseVertexTopIndex + pointsLeftCount; vertexIndex - (baseVertexTopIndex + pointsLeftCount) < pointsRightCount; ++vertexIndex)
            {
                int pointIndex = vertexIndex - (baseVertexTopIndex + pointsLeftCount);
                if (elbowType == ElbowTypeFlag.Straight && pointIndex > 0 && pointIndex < pointsRightCount - 1)
                {
                    Vertex meshVertex1 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                    Math.Point normal1 = Math.Point.Empty;
                    item.AddVertex(meshVertex1.Point, normal1);
                    Vertex meshVertex2 = mesh.Vertexs[vertexIndex];
                    Math.Point normal2 = Math.Point.Empty;
                    item.AddVertex(meshVertex2.Point, normal2);
                }
                Vertex meshVertex3 = mesh.Vertexs[vertexIndex + (baseVertexBottomIndex - baseVertexTopIndex)];
                Math.Point normal3 = Math.Point.Empty;
                item.AddVertex(meshVertex3.Point, normal3);
                Vertex meshVertex4 = mesh.Vertexs[vertexIndex];
                Math.Point normal4 = Math.Point.Empty;
                item.AddVertex(meshVertex4.Point, normal4);
            }

            for (int quadIndex = 0; quadIndex < pointsRightCount - 1; ++quadIndex)
            {
                // With rightBranch, a Straight piece stitches its first right wall quad to the
                // caller's side pair instead. A Straight piece therefore stitches exactly one side
                // wall, and rightBranch chooses which.
                if (quadIndex == 0 && elbowType == ElbowTypeFlag.Straight && rightBranch)
                {
                    item.AddTriangle((short)shadingVertexOfSideBottom, (short)shadingVertexOfSideTop, (short)(shadingVertexCount4 + 3), (short)(shadingVertexCount4 + 2));
                }
                else
                {
                    // Right wall quads run (v, v+1, v+3, v+2), the reverse turn of the left wall.
                    int vertexIndex = quadIndex * vertexStep * 2 + shadingVertexCount4;
                    item.AddTriangle((short)vertexIndex, (short)(vertexIndex + 1), (short)(vertexIndex + 3), (short)(vertexIndex + 2));
                }
            }

            // Only Corner pieces get this single line between the caller's side vertices; Straight
            // and other types get none.
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && elbowType == ElbowTypeFlag.Corner)
            {
                item.AddLine((short)shadingVertexOfSideBottom, (short)shadingVertexOfSideTop);
            }
        }
    }
}
