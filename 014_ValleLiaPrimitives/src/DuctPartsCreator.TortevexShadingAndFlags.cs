/*
 * Turns a duct mesh into shading geometry and defines two type enums for duct parts.
 * AddShadingItemsTortevex reads the mesh in two blocks: bottom vertices from baseVertexBottomIndex
 * up to baseVertexTopIndex, and top vertices from baseVertexTopIndex to the end of the mesh.
 * Within each block the left row of pointsLeftCount points comes first, then the right row. The
 * method appends both blocks to the item and joins the two rows of each block with four-index
 * faces. It then builds the left and right side walls from matching bottom/top pairs, with
 * optional corner pieces whose normals are -vector or vector.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;

namespace ValleLia.Primitives
{
    public partial class DuctPartsCreator
    {
        /// <summary>
        /// Every index passed to the item is an offset from the vertex count captured before each
        /// block, so the method appends to whatever the item already holds. Corner flags read
        /// points k and k+1 on their side, so that side needs at least two points.
        /// </summary>
        public static void AddShadingItemsTortevex(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, ValleLia.Math.Mesh mesh, ValleLia.Math.Point normal, ValleLia.Math.Point vector, int baseVertexBottomIndex, int baseVertexTopIndex, int pointsLeftCount, int pointsRightCount, bool edgeOfRightLower, bool edgeOfLeftLower, bool edgeOfRightUpper, bool edgeOfLeftUpper, ShadingItem item)
        {
            var divideCount = Application.ShadingSettings.DivideSetting;
            // Bottom faces and lines are indexed from here. For example, if the item already holds
            // 10 vertices, the first bottom-left point is item vertex 10.
            int bottomStart = item.VertexCount;
            int index;
            int remaining;
            // Each copy and face loop is a do-while, so an if guards it. Without the guard, an
            // empty range would still run once.
            if (baseVertexBottomIndex < baseVertexTopIndex)
            {
                index = baseVertexBottomIndex;
                do
                {
                    ValleLia.Math.Point position = mesh.Vertexs[index].Point;
                    item.AddVertex(position, ValleLia.Math.Point.Empty);
                    index++;
                }
                while (index < baseVertexTopIndex);
            }
            // The loop joins consecutive left-row points to the right-row points pointsLeftCount
            // further on. With pointsLeftCount=3 and bottomStart=0, index 1 gives (0,3,4,1) and
            // index 2 gives (1,4,5,2). Every index is narrowed to short, so the item must stay
            // within the short range.
            if (0 < pointsLeftCount - 1)
            {
                index = bottomStart + 1;
                remaining = pointsLeftCount - 1;
                do
                {
                    item.AddTriangle((short)(index - 1), (short)(index + (pointsLeftCount - 1)), (short)(index + pointsLeftCount), (short)index);
                    index++;
                    remaining--;
                }
                while (remaining != 0);
            }
            // Outline lines are added only when the settings enable edge lines for this entity's
            // material type.
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                if (0 < pointsLeftCount - 1)
                {
                    index = bottomStart;
                    remaining = pointsLeftCount - 1;
                    do
                    {
                        item.AddLine((short)index, (short)(index + 1));
                        index++;
                        remaining--;
                    }
                    while (remaining != 0);
                }
                // The right row starts immediately after the pointsLeftCount left-row vertices.
                if (0 < pointsRightCount - 1)
                {
                    index = bottomStart + pointsLeftCount;
                    remaining = pointsRightCount - 1;
                    do
                    {
                        item.AddLine((short)index, (short)(index + 1));
                        index++;
                        remaining--;
                    }
                    while (remaining != 0);
                }
            }
            // The top block is indexed from here, after all bottom vertices and after any bottom
            // lines (lines add no vertices).
            int topStart = item.VertexCount;
            index = baseVertexTopIndex;
            // Copying runs to the last mesh vertex, so the top rows must be the final vertices in
            // the mesh.
            if (baseVertexTopIndex < mesh.Vertexs.Count)
            {
                do
                {
                    ValleLia.Math.Point position = mesh.Vertexs[index].Point;
                    item.AddVertex(position, ValleLia.Math.Point.Empty);
                    index++;
                }
                while (index < mesh.Vertexs.Count);
            }
            // With pointsLeftCount=3 and topStart=10, index starts at 13 and gives (11,14,13,10),
            // then (12,15,14,11). These are the bottom faces' corners listed in reverse order.
            if (0 < pointsLeftCount - 1)
            {
                index = topStart + pointsLeftCount;
                int nextOffset = 1 - pointsLeftCount;
                int previousOffset = -pointsLeftCount;
                remaining = pointsLeftCount - 1;
                do
                {
                    item.AddTriangle((short)(nextOffset + index), (short)(index + 1), (short)index, (short)(previousOffset + index));
                    index++;
                    remaining--;
                }
                while (remaining != 0);
            }
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                if (0 < pointsLeftCount - 1)
                {
                    index = topStart;
                    remaining = pointsLeftCount - 1;
                    do
                    {
                        item.AddLine((short)index, (short)(index + 1));
                        index++;
                        remaining--;
                    }
                    while (remaining != 0);
                }
                if (0 < pointsRightCount - 1)
                {
                    index = topStart + pointsLeftCount;
                    remaining = pointsRightCount - 1;
                    do
                    {
                        item.AddLine((short)index, (short)(index + 1));
                        index++;
                        remaining--;
                    }
                    while (remaining != 0);
                }
            }
            // The left wall is built from new vertices, not the ones copied above, so it can carry
            // its own normals.
            int leftSideStart = item.VertexCount;
            // A lower corner consumes point 0, so the plain pairs start at 1. An upper corner
            // consumes the last point, so the pairs stop one earlier.
            int leftFirst = ((!edgeOfLeftLower) ? 0 : 1);
            int leftLast = (edgeOfLeftUpper ? (pointsLeftCount - 1) : pointsLeftCount);
            int leftLowerOffset;
            if (edgeOfLeftLower)
            {
                leftLowerOffset = 2;
            }
            else
            {
                leftLowerOffset = 0;
            }
            // Points 0 and 1 are added as bottom, top, bottom, top with normal -vector. Point 1 is
            // added again by the pair loop with an empty normal, so the same position appears
            // twice with different normals.
            if (edgeOfLeftLower)
            {
                item.AddVertex(mesh.Vertexs[baseVertexBottomIndex].Point, -vector);
                item.AddVertex(mesh.Vertexs[baseVertexTopIndex].Point, -vector);
                item.AddVertex(mesh.Vertexs[baseVertexBottomIndex + 1].Point, -vector);
                item.AddVertex(mesh.Vertexs[baseVertexTopIndex + 1].Point, -vector);
            }
            // leftBottomOffset maps a top-row mesh index to the bottom-row point at the same
            // position, because both blocks share one layout.
            if (leftFirst < leftLast)
            {
                index = leftFirst + baseVertexTopIndex;
                int leftBottomOffset = baseVertexBottomIndex - baseVertexTopIndex;
                remaining = leftLast - leftFirst;
                do
                {
                    ValleLia.Math.Point bottomPosition = mesh.Vertexs[leftBottomOffset + index].Point;
                    item.AddVertex(bottomPosition, ValleLia.Math.Point.Empty);
                    ValleLia.Math.Point topPosition = mesh.Vertexs[index].Point;
                    item.AddVertex(topPosition, ValleLia.Math.Point.Empty);
                    index++;
                    remaining--;
                }
                while (remaining != 0);
            }
            // With the flag set, leftLast is pointsLeftCount-1, so this adds the last two left
            // points in bottom, top, bottom, top order.
            if (edgeOfLeftUpper)
            {
                item.AddVertex(mesh.Vertexs[leftLast + baseVertexBottomIndex - 1].Point, -vector);
                item.AddVertex(mesh.Vertexs[leftLast + baseVertexTopIndex - 1].Point, -vector);
                item.AddVertex(mesh.Vertexs[leftLast + baseVertexBottomIndex].Point, -vector);
                item.AddVertex(mesh.Vertexs[leftLast + baseVertexTopIndex].Point, -vector);
            }
            // The face uses top0, bottom0, bottom1, top1. The line runs along the bottom1-top1
            // edge, where the corner meets the plain strip.
            if (edgeOfLeftLower)
            {
                int cornerTop = leftSideStart + 3;
                int cornerBottom = leftSideStart + 2;
                item.AddTriangle((short)(leftSideStart + 1), (short)leftSideStart, (short)cornerBottom, (short)cornerTop);
                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    item.AddLine((short)cornerBottom, (short)cornerTop);
                }
            }
            // Each face joins two consecutive (bottom, top) pairs. With no lower corner,
            // leftFirst=0 and index starts at leftSideStart+2, giving (s+1, s, s+2, s+3). With a
            // lower corner, leftFirst=1 and offset 2 give s+6, giving (s+5, s+4, s+6, s+7) over
            // the first two pairs after the four corner vertices.
            if (leftFirst < leftLast - 1)
            {
                index = (leftFirst + 1) * 2 + leftLowerOffset + leftSideStart;
                remaining = leftLast - 1 - leftFirst;
                do
                {
                    item.AddTriangle((short)(index - 1), (short)(index - 2), (short)index, (short)(index + 1));
                    index += 2;
                    remaining--;
                }
                while (remaining != 0);
            }
            // The face's first index is leftLast*2 + leftSideStart. The line joins the face's
            // first two vertices.
            if (edgeOfLeftUpper)
            {
                index = leftLast * 2 + leftSideStart;
                short cornerIndex = (short)index;
                int cornerNext = index + 1;
                item.AddTriangle((short)cornerNext, cornerIndex, (short)(index + 2), (short)(index + 3));
                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    item.AddLine((short)cornerNext, cornerIndex);
                }
            }
            // The right wall mirrors the left one, using normal vector instead of -vector. Its
            // mesh indices are shifted by pointsLeftCount to reach the right rows.
            int rightSideStart = item.VertexCount;
            int rightLowerOffset;
            if (edgeOfRightLower)
            {
                rightLowerOffset = 2;
            }
            else
            {
                rightLowerOffset = 0;
            }
            int rightFirst = ((!edgeOfRightLower) ? 0 : 1);
            int rightLast = (edgeOfRightUpper ? (pointsRightCount - 1) : pointsRightCount);
            if (edgeOfRightLower)
            {
                item.AddVertex(mesh.Vertexs[baseVertexBottomIndex + pointsLeftCount].Point, vector);
                item.AddVertex(mesh.Vertexs[baseVertexTopIndex + pointsLeftCount].Point, vector);
                item.AddVertex(mesh.Vertexs[baseVertexBottomIndex + pointsLeftCount + 1].Point, vector);
                item.AddVertex(mesh.Vertexs[baseVertexTopIndex + pointsLeftCount + 1].Point, vector);
            }
            if (rightFirst < rightLast)
            {
                index = rightFirst + baseVertexTopIndex + pointsLeftCount;
                int rightBottomOffset = baseVertexBottomIndex - baseVertexTopIndex;
                remaining = rightLast - rightFirst;
                do
                {
                    ValleLia.Math.Point bottomPosition = mesh.Vertexs[rightBottomOffset + index].Point;
                    item.AddVertex(bottomPosition, ValleLia.Math.Point.Empty);
                    ValleLia.Math.Point topPosition = mesh.Vertexs[index].Point;
                    item.AddVertex(topPosition, ValleLia.Math.Point.Empty);
                    index++;
                    remaining--;
                }
                while (remaining != 0);
            }
            if (edgeOfRightUpper)
            {
                int bottomCorner = rightLast + baseVertexBottomIndex + pointsLeftCount;
                item.AddVertex(mesh.Vertexs[bottomCorner - 1].Point, vector);
                int topCorner = rightLast + baseVertexTopIndex + pointsLeftCount;
                item.AddVertex(mesh.Vertexs[topCorner - 1].Point, vector);
                item.AddVertex(mesh.Vertexs[bottomCorner].Point, vector);
                item.AddVertex(mesh.Vertexs[topCorner].Point, vector);
            }
            // The corners are listed as bottom0, top0, top1, bottom1, the reverse of the left
            // wall's lower corner.
            if (edgeOfRightLower)
            {
                int cornerBottom = rightSideStart + 2;
                int cornerTop = rightSideStart + 3;
                item.AddTriangle((short)rightSideStart, (short)(rightSideStart + 1), (short)cornerTop, (short)cornerBottom);
                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    item.AddLine((short)cornerTop, (short)cornerBottom);
                }
            }
            // The loop advances rightFirst itself, producing rightLast-1-rightFirst faces. Without
            // a lower corner, index starts at s+3 and gives (s, s+1, s+3, s+2). With one, it
            // starts at s+7 and gives (s+4, s+5, s+7, s+6).
            if (rightFirst < rightLast - 1)
            {
                for (index = rightFirst * 2 + rightLowerOffset + rightSideStart + 3; rightFirst < rightLast - 1; index += 2)
                {
                    item.AddTriangle((short)(index - 3), (short)(index - 2), (short)index, (short)(index - 1));
                    rightFirst++;
                }
            }
            // The corners are listed as first, second, fourth, third, the reverse of the left
            // upper corner. The line joins the first two.
            if (edgeOfRightUpper)
            {
                index = rightLast * 2 + rightSideStart;
                int cornerNext = index + 1;
                short cornerIndex = (short)index;
                item.AddTriangle(cornerIndex, (short)cornerNext, (short)(index + 3), (short)(index + 2));
                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    item.AddLine(cornerIndex, (short)cornerNext);
                }
            }
        }
        /// <summary>
        /// There are only three distinct values. The extra names are aliases, so Elbow, ConstR and
        /// Common compare equal to Curve, and Squared compares equal to Corner. When several names
        /// share a value, Enum.ToString may return any of them.
        /// </summary>
        public enum ElbowTypeFlag : short
        {
            Curve = 0,
            Straight = 1,
            Corner = 2,
            // other names the callers use
            Common = Curve,
            Elbow = Curve,
            ConstR = Curve,
            WithoutElbow = Straight,
            Squared = Corner,
        }
        /// <summary>
        /// The values are sequential rather than separate bits. NoneThickness (3) equals
        /// Scurve|Straight bitwise, so these members should not be combined with bitwise OR.
        /// </summary>
        public enum StraightTypeFlag
        {
            Hopper,
            Scurve,
            Straight,
            NoneThickness = 3,
            SideOrCenter = 4,
        }
    }
}
