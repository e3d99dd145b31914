/*
 * Builds the rectangular core of a T-shaped duct. Each side wall of the lower section is split
 * along Normal into a lower segment, a junction segment where that side's branch attaches, and an
 * upper segment reaching the upper connector. Segment ends come from CalcTjointCornerSize and
 * Valvavan measurements. Lower and upper segments under 0.001 are flagged as zero length, and each
 * junction is returned as a branch rectangle. Only when a mesh is given does it add a bottom and a
 * top layer of wall points, plus quad faces per segment, with walls and caps left out where
 * connectors attach or segments vanish.
 */
using System;

using RealT = System.Double;
namespace ValleLia.Primitives
{
	public partial class DuctPartsCreator
	{

        /// <summary>
        /// T字ダクトの一番鉛直方向側のボックスを追加する
        /// </summary>
        /// <param name="mesh">メッシュ構造</param>
        /// <param name="divideSetting">分割モード</param>
        /// <param name="shapeOfLower">断面の形状</param>
        /// <param name="attachOfUpper">上部の外部接続子があるか</param>
        /// <param name="attachOfRight">右側の外部接続子があるか</param>
        /// <param name="attachOfLeft">左側の外部接続子があるか</param>
        /// <param name="centerOfUpper">上部側の接続子の中心位置</param>
        /// <param name="widthOfUpper">上部側の接続子のX方向の幅</param>
        /// <param name="heightOfUpper">上部側の接続子のY方向の高さ</param>
        /// <param name="centerOfRight">右側の接続子の中心位置</param>
        /// <param name="widthOfRight">右側の接続子のX方向の幅</param>
        /// <param name="heightOfRight">右側の接続子のY方向の高さ</param>
        /// <param name="typeOfRight">右側の曲線形状</param>
        /// <param name="radiusOfRight">typeがコーナーの場合の曲線の曲率半径</param>
        /// <param name="cutXOfRight">typeがストレートの場合の曲線の切り込み量</param>
        /// <param name="cutZOfRight">typeがストレートの場合の曲線の切り込み量</param>
        /// <param name="centerOfLeft">左側の接続子の中心位置</param>
        /// <param name="widthOfLeft">左側の接続子のX方向の幅</param>
        /// <param name="heightOfLeft">左側の接続子のY方向の高さ</param>
        /// <param name="typeOfLeft">左側の曲線形状</param>
        /// <param name="radiusOfLeft">typeがコーナーの場合の曲線の曲率半径</param>
        /// <param name="cutXOfLeft">typeがストレートの場合の曲線の切り込み量</param>
        /// <param name="cutZOfLeft">typeがストレートの場合の曲線の切り込み量</param>
        /// <param name="shapeOfBranchLeft">接続される左側の断面形状</param>
        /// <param name="shapeOfBranchRight">接続される右側の断面形状</param>
        public static void AddMeshTjointBox(
            Math.Mesh mesh, Math.DivideSetting divideSetting, Math.Rectangle shapeOfLower,
            bool attachOfUpper, bool attachOfRight, bool attachOfLeft,
            Math.Point centerOfUpper, RealT widthOfUpper, RealT heightOfUpper,
            Math.Point centerOfRight, RealT widthOfRight, RealT heightOfRight,
            ElbowTypeFlag typeOfRight, RealT radiusOfRight, RealT cutXOfRight, RealT cutZOfRight,
            Math.Point centerOfLeft, RealT widthOfLeft, RealT heightOfLeft,
            ElbowTypeFlag typeOfLeft, RealT radiusOfLeft, RealT cutXOfLeft, RealT cutZOfLeft,
            bool edgeOfRightBottom, bool edgeOfRightTop, bool edgeOfLeftBottom,
            bool edgeOfLeftTop, ref Math.Rectangle shapeOfBranchLeft, ref Math.Rectangle shapeOfBranchRight,
            ref int baseVertexRightHopperBottomIndex, ref int baseVertexRightHopperTopIndex,
            ref int pointsRightHopperLeftCount, ref int pointsRightHopperRightCount,
            ref int baseVertexLeftHopperBottomIndex, ref int baseVertexLeftHopperTopIndex,
            ref int pointsLeftHopperLeftCount, ref int pointsLeftHopperRightCount,
            ref bool zeroLengthOfLowerRight, ref bool zeroLengthOfUpperRight, ref bool zeroLengthOfLowerLeft, ref bool zeroLengthOfUpperLeft)
        {
            // Unit vectors of the lower section. Positions along the duct are measured by valvavan
            // products with normal, so every value below is a distance from the lower section's
            // centre plane.
            var vector = shapeOfLower.Vector;
            var normal = shapeOfLower.Normal;
            // 高さ方向
            var yvector = shapeOfLower.YVector;
            // 鉛直方向の中心の接続子からの派生量
            var vUpper = Math.Point.Valvavan(centerOfUpper - shapeOfLower.Center, normal);
            // 右側コネクタの底辺をローカルグリッドに変換
            var bottomRight = default(Math.Point);
            // CalcTjointCornerSize fills both points and also receives the radius and cut values
            // by ref; only the two points are read afterwards.
            var topRight = default(Math.Point);


            // The first argument is true for the right side and false for the left. Three lengths
            // follow from the points: lower segment from the lower centre to bottomRight, junction
            // from bottomRight to topRight, upper segment from topRight to centerOfUpper. Example:
            // lengths 0.2, 0.5 and 0.3 place the right-wall points at Right plus Normal times 0,
            // 0.2, 0.7 and 1.0.
            CalcTjointCornerSize(true,
              shapeOfLower, centerOfRight, widthOfRight,
              typeOfRight, ref bottomRight, ref topRight,
              ref radiusOfRight, ref cutXOfRight, ref cutZOfRight);

            // 上部のボックスの底面左側の座標
            var leftUpperRight = Math.Point.Valvavan(bottomRight - shapeOfLower.Center, normal);

            // 結合部の長さ
            var lengthRight = Math.Point.Valvavan(topRight - bottomRight, normal);

            // 上部のボックスの底面右側の座標
            var rightUpperRight = Math.Point.Valvavan(centerOfUpper - topRight, normal);

            // 左側コネクタの底辺をローカルグリッドに変換
            var bottomLeft = default(Math.Point);
            var topLeft = default(Math.Point);

            // The same three lengths are measured for the left side, against the same lower centre
            // and upper connector.
            CalcTjointCornerSize(false,
              shapeOfLower, centerOfLeft, widthOfLeft,
              typeOfLeft, ref bottomLeft, ref topLeft,
              ref radiusOfLeft, ref cutXOfLeft, ref cutZOfLeft);

            // 上部のボックスの底面左側の座標
            var leftUpperLeft = Math.Point.Valvavan(bottomLeft - shapeOfLower.Center, normal);

            // 結合部の長さ
            var lengthLeft = Math.Point.Valvavan(topLeft - bottomLeft, normal);

            // 上部のボックスの底面右側の座標
            var rightUpperLeft = Math.Point.Valvavan(centerOfUpper - topLeft, normal);


            // 結合部の左右の長さが、ほぼ０の場合は接続しない
            var offsetRight = normal * (lengthRight * 0.5f + leftUpperRight);
            // Any lower or upper segment below 0.001, including a negative one, is marked zero
            // length; the junction length itself is never tested.
            const RealT ignoreTerm = 0.001;
            zeroLengthOfLowerRight = (leftUpperRight < ignoreTerm);
            // The right branch rectangle is the right wall's junction segment. It is centred
            // halfway along the segment (0.2 + 0.5 × 0.5 = 0.45 with the numbers above), as long
            // as the junction and as tall as the lower section. Its Vector is the negated Normal
            // and its Normal is the lower section's Vector.
            shapeOfBranchRight.Center = shapeOfLower.Right +  offsetRight;
            shapeOfBranchRight.Width = lengthRight;
            shapeOfBranchRight.Height = shapeOfLower.Height;
            shapeOfBranchRight.Vector = -normal;
            shapeOfBranchRight.Normal = vector;
            zeroLengthOfUpperRight = (rightUpperRight < ignoreTerm);

            zeroLengthOfLowerLeft = (leftUpperLeft < ignoreTerm);
            var offsetLeft = normal * (lengthLeft * 0.5f + leftUpperLeft);
            // The left rectangle mirrors it: Vector is Normal and Normal is the negated Vector.
            shapeOfBranchLeft.Center = shapeOfLower.Left + offsetLeft;
            shapeOfBranchLeft.Width = lengthLeft;
            shapeOfBranchLeft.Height = shapeOfLower.Height;
            shapeOfBranchLeft.Vector = normal;
            shapeOfBranchLeft.Normal = -vector;
            zeroLengthOfUpperLeft = (rightUpperLeft < ignoreTerm);

            // With a null mesh nothing more happens, so the call only fills the rectangles and the
            // flags.
            if (mesh != null)
            {
                const int baseIndex = 0;
                var baseVertexIndex = new Math.PointArray();
                // vertexLowerIndex is the number of points per wall row and also the index of the
                // first right-wall point. It starts at 2 for the junction ends, plus one if either
                // side has a lower segment and one if either side has an upper segment. Both rows
                // are added under the same conditions, so they always match, e.g. 4 and 4 points
                // when every segment exists.
                var vertexLowerIndex = 2;
                if (!(zeroLengthOfLowerRight && zeroLengthOfLowerLeft))
                {
                    ++vertexLowerIndex;
                }
                if (!(zeroLengthOfUpperRight && zeroLengthOfUpperLeft))
                {
                    ++vertexLowerIndex;
                }

                // 頂点の追加
                if (!(zeroLengthOfLowerRight && zeroLengthOfLowerLeft))
                {
                    // The lower start point is added whenever either side has a lower segment. A
                    // zero-length side then gets a point that lies within 0.001 of its next one.
                    baseVertexIndex.Add(shapeOfLower.Left);
                }
                baseVertexIndex.Add(shapeOfLower.Left + normal * leftUpperLeft);
                var posLeft = leftUpperLeft + lengthLeft;
                baseVertexIndex.Add(shapeOfLower.Left + normal * posLeft);
                if (!(zeroLengthOfUpperRight && zeroLengthOfUpperLeft))
                {
                    baseVertexIndex.Add(shapeOfLower.Left + normal * (posLeft + rightUpperLeft));
                }
                if (!(zeroLengthOfLowerRight && zeroLengthOfLowerLeft))
                {
                    baseVertexIndex.Add(shapeOfLower.Right);
                }
                baseVertexIndex.Add(shapeOfLower.Right + normal * leftUpperRight);
                var posRight = lengthRight + leftUpperRight;
                baseVertexIndex.Add(shapeOfLower.Right + normal * posRight);
                if (!(zeroLengthOfUpperRight && zeroLengthOfUpperLeft))
                {
                    baseVertexIndex.Add(shapeOfLower.Right + normal * (posRight + rightUpperRight));
                }


                // Vertices are appended after what the mesh already holds. Every face index below
                // is this count plus an offset, cast to short, so it must stay within short range.
                var baseVertexCount = mesh.Vertexs.Count;
                foreach (Math.Point pos in baseVertexIndex)
                {
                    // Bottom layer: each wall point is moved half the lower height against
                    // YVector. The top layer follows in the same order, so each top vertex lies
                    // vertexUpperIndex after its bottom twin.
                    mesh.AddVertex((Math.PointF)(pos - yvector * (shapeOfLower.Height * 0.5f)));
                }
                foreach (Math.Point pos in baseVertexIndex)
                {
                    mesh.AddVertex((Math.PointF)(pos + yvector * (shapeOfLower.Height * 0.5f)));
                }

                // 次の頂点のインデックス開始位置
                int vertexUpperIndex = baseVertexIndex.Count;


                // 底面の追加
                var offset = baseIndex;
                // firstUpperIndex is the absolute index of the first top-layer vertex. offset is
                // the wall point where the next segment starts: 0 without a lower segment, and 1
                // after one.
                int firstUpperIndex = 0;
                if (!(zeroLengthOfLowerRight && zeroLengthOfLowerLeft))
                {
                    // Lower-segment floor from wall points 0 and 1 of both rows; with 4 points per
                    // row it uses base+1, base+0, base+4 and base+5. The top-layer quad after it
                    // is wound the other way.
                    mesh.AddFace((short)(baseVertexCount + 1), (short)(baseVertexCount + 0), (short)(baseVertexCount + vertexLowerIndex), (short)(baseVertexCount + vertexLowerIndex + 1), (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0);

                    firstUpperIndex = (baseVertexCount + vertexUpperIndex);
                    mesh.AddFace((short)(firstUpperIndex), (short)(firstUpperIndex + 1), (short)(firstUpperIndex + vertexLowerIndex + 1), (short)(firstUpperIndex + vertexLowerIndex), (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0);

                    if (!zeroLengthOfLowerLeft)
                    {
                        // The left wall of the lower segment joins bottom and top points 0 and 1.
                        // Its first flag is 1 only for an attached left branch of Corner type.
                        mesh.AddFace((short)(baseVertexCount + 1), (short)(firstUpperIndex + 1), (short)(firstUpperIndex), (short)(baseVertexCount + 0), (attachOfLeft && typeOfLeft == ElbowTypeFlag.Corner) ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1);
                    }
                    if (!zeroLengthOfLowerRight)
                    {
                        mesh.AddFace((short)(firstUpperIndex + vertexLowerIndex + 1), (short)(baseVertexCount + vertexLowerIndex + 1), (short)(baseVertexCount + vertexLowerIndex), (short)(firstUpperIndex + vertexLowerIndex), (attachOfRight && typeOfRight == ElbowTypeFlag.Corner) ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1);
                    }
                    // Faces from here on start at wall point 1, the junction start.
                    offset = 1;
                }
                Math.Mesh.FaceEdgeFlags edgeUpperLeft;
                Math.Mesh.FaceEdgeFlags edgeUpperRight;
                // Flags for the junction floor and ceiling. The upper-end flag is 0 when an upper
                // connector exists. A side flag is 0 only when that side is attached and its
                // hopper did not report the matching edge flag.
                Math.Mesh.FaceEdgeFlags edgeUpperFlags = (Math.Mesh.FaceEdgeFlags)(attachOfUpper ? 0 : 1);
                edgeUpperRight = (attachOfRight && !edgeOfRightBottom) ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1;
                edgeUpperLeft = (attachOfLeft && !edgeOfLeftBottom) ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1;
                // 上面と底面
                mesh.AddFace(
                    (short)(offset + baseVertexCount + 1),
                    (short)(offset + baseVertexCount),
                    (short)(offset + baseVertexCount + vertexLowerIndex),
                    (short)(offset + baseVertexCount + vertexLowerIndex + 1),
                    edgeUpperLeft,
                    (Math.Mesh.FaceEdgeFlags)0,
                    edgeUpperRight,
                    edgeUpperFlags);

                // The top-layer junction face uses the top edge flags the same way and is wound
                // opposite to the bottom one.
                Math.Mesh.FaceEdgeFlags edgeTopRight = (attachOfRight && !edgeOfRightTop) ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1;
                Math.Mesh.FaceEdgeFlags edgeTopLeft = (attachOfLeft && !edgeOfLeftTop) ? (Math.Mesh.FaceEdgeFlags)0 : (Math.Mesh.FaceEdgeFlags)1;
                mesh.AddFace(
                    (short)(offset + vertexUpperIndex + baseVertexCount),
                    (short)(offset + vertexUpperIndex + baseVertexCount + 1),
                    (short)(offset + vertexUpperIndex + baseVertexCount + vertexLowerIndex + 1),
                    (short)(offset + vertexUpperIndex + baseVertexCount + vertexLowerIndex),
                    edgeTopLeft,
                    edgeUpperFlags,
                    edgeTopRight,
                    (Math.Mesh.FaceEdgeFlags)0);

                // A junction side wall is added only where no branch is attached; otherwise that
                // side stays open.
                if (!attachOfLeft)
                {
                    // 結合部の左側の壁面 接続部無し
                    mesh.AddFace(
                        (short)((offset + baseVertexCount + 1)), 
                        (short)((offset + vertexUpperIndex + baseVertexCount + 1)), 
                        (short)((offset + vertexUpperIndex + baseVertexCount)), 
                        (short)((offset + baseVertexCount)),
                        (Math.Mesh.FaceEdgeFlags)0,
                        (Math.Mesh.FaceEdgeFlags)1,
                        (Math.Mesh.FaceEdgeFlags)0,
                        (Math.Mesh.FaceEdgeFlags)1);
                }
                if (!attachOfRight)
                {
                    // 結合部の右側の壁面 接続部無し
                    mesh.AddFace(
                        (short)((offset + vertexUpperIndex + baseVertexCount + vertexLowerIndex + 1)) ,
                        (short)((offset + baseVertexCount + vertexLowerIndex + 1)) ,
                        (short)((offset + baseVertexCount + vertexLowerIndex)) ,
                        (short)((offset + vertexUpperIndex + baseVertexCount + vertexLowerIndex)) ,
                        (Math.Mesh.FaceEdgeFlags)0,
                        (Math.Mesh.FaceEdgeFlags)1,
                        (Math.Mesh.FaceEdgeFlags)0,
                        (Math.Mesh.FaceEdgeFlags)1);
                }

                // Move to the junction end, where the upper segment begins. With all segments
                // present, offset becomes 2, so the faces below use base+2, base+3, base+6 and
                // base+7.
                offset = offset + 1;

                // Without an upper connector, one end wall across both rows at the junction end
                // closes the box, and the upper-segment points get no faces.
                if (!attachOfUpper)
                {
                    mesh.AddFace(
                            (short)(offset + vertexUpperIndex + baseVertexCount),
                            (short)(offset + baseVertexCount),
                            (short)(offset + baseVertexCount + vertexLowerIndex),
                            (short)(offset + vertexUpperIndex + baseVertexCount + vertexLowerIndex),
                            (Math.Mesh.FaceEdgeFlags)0,
                            (Math.Mesh.FaceEdgeFlags)1,
                            (Math.Mesh.FaceEdgeFlags)0,
                            (Math.Mesh.FaceEdgeFlags)1);
                }
                else if (!(zeroLengthOfUpperRight && zeroLengthOfUpperLeft))
                {
                    // With an upper connector, the upper segment gets a floor and a ceiling when
                    // either side has it, plus a side wall for each side whose upper segment is
                    // not zero length; its far end stays open.
                    mesh.AddFace(
                        (short)(offset + baseVertexCount + 1),
                        (short)(offset + baseVertexCount),
                        (short)(offset + baseVertexCount + vertexLowerIndex),
                        (short)(offset + baseVertexCount + vertexLowerIndex + 1),
                        (Math.Mesh.FaceEdgeFlags)1,
                        (Math.Mesh.FaceEdgeFlags)0,
                        (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0);

                    mesh.AddFace(
                        (short)(offset + (vertexUpperIndex) + baseVertexCount),
                        (short)(offset + (vertexUpperIndex) + baseVertexCount + 1),
                        (short)(offset + (vertexUpperIndex) + baseVertexCount + vertexLowerIndex + 1),
                        (short)(offset + (vertexUpperIndex) + baseVertexCount + vertexLowerIndex),
                        (Math.Mesh.FaceEdgeFlags)1,
                        (Math.Mesh.FaceEdgeFlags)0,
                        (Math.Mesh.FaceEdgeFlags)1,
                        (Math.Mesh.FaceEdgeFlags)0);

                    if (!zeroLengthOfUpperLeft)
                    {
                        // The third flag is 1 when a left branch is attached; the right wall below
                        // uses its first flag the same way for a right branch.
                        mesh.AddFace(
                            (short)(offset + baseVertexCount + 1),
                            (short)(offset + (vertexUpperIndex) + baseVertexCount + 1),
                            (short)(offset + (vertexUpperIndex) + baseVertexCount),
                            (short)(offset + baseVertexCount + 0),
                            (Math.Mesh.FaceEdgeFlags)0,
                            (Math.Mesh.FaceEdgeFlags)1,
                            (attachOfLeft) ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1);
                    }
                    if (!zeroLengthOfUpperRight)
                    {
                        mesh.AddFace(
                            (short)(offset + vertexUpperIndex + baseVertexCount + vertexLowerIndex + 1),
                            (short)(offset + baseVertexCount + vertexLowerIndex + 1),
                            (short)(offset + baseVertexCount + vertexLowerIndex + 0),
                            (short)(offset + vertexUpperIndex + baseVertexCount + vertexLowerIndex),
                            (attachOfRight) ? (Math.Mesh.FaceEdgeFlags)1 : (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1);
                    }

                }
            }

            
        }
	}
}
