/*
 * Builds the mesh of a T-shaped duct joint from a lower rectangular section and up to three
 * connectors: upper, right and left. It first resets each side's connection type where needed,
 * then calls AddMeshTjointBox with a null mesh. That call produces the two branch rectangles and
 * the zero-length flags that the branch pieces need. Next it adds the right piece and then the
 * left piece with the matching hopper builder, and combines the vertex bases and point counts they
 * return through ref parameters. Last, it calls AddMeshTjointBox again with the real mesh and the
 * edge flags the hopper calls reported.
 */
using System;

using RealT = System.Double;
namespace ValleLia.Primitives
{
	public partial class DuctPartsCreator
	{
        /// <summary>
        /// T字管メッシュ作成
        /// </summary>
        /// <param name="mesh">頂点を追加するメッシュ</param>
        /// <param name="divideSetting">分割処理の設定</param>
        /// <param name="shapeOfLower">基準となる形状</param>
        /// <param name="attachOfUpper">上部への外部接続の有無</param>
        /// <param name="attachOfRight">右側への外部接続の有無</param>
        /// <param name="attachOfLeft">左側への外部接続の有無</param>
        /// <param name="centerOfUpper">上部接続口の中心座標</param>
        /// <param name="widthOfUpper">上部接続口の横幅</param>
        /// <param name="heightOfUpper">上部接続口の高さ</param>
        /// <param name="centerOfRight">右側接続口の中心座標</param>
        /// <param name="widthOfRight">右側接続口の横幅</param>
        /// <param name="heightOfRight">右側接続口の高さ</param>
        /// <param name="typeOfRight">右側の接続方法</param>
        /// <param name="radiusOfRight">右側の接続がコーナーの場合の曲率半径</param>
        /// <param name="cutXOfRight">右側の接続がストレートの場合のX切り込み</param>
        /// <param name="cutZOfRight">右側の接続がストレートの場合のZ切り込み</param>
        /// <param name="centerOfLeft">左側接続口の中心座標</param>
        /// <param name="widthOfLeft">左側接続口の横幅</param>
        /// <param name="heightOfLeft">左側接続口の高さ</param>
        /// <param name="typeOfLeft">左側の接続方法</param>
        /// <param name="radiusOfLeft">左側の接続がコーナーの場合の曲率半径</param>
        /// <param name="cutXOfLeft">左側の接続がストレートの場合のX切り込み</param>
        /// <param name="cutZOfLeft">左側の接続がストレートの場合のZ切り込み</param>
        /// <param name="shapeOfBranchLeft">左側の分岐の形状</param>
        /// <param name="shapeOfBranchRight">右側の分岐の形状</param>
        /// <param name="baseVertexRightHopperBottomIndex">右側のホッパーの底の頂点インデックス</param>
        /// <param name="baseVertexRightHopperTopIndex">右側のホッパーの上部の頂点インデックス</param>
        /// <param name="pointsRightHopperLeftCount">右側のホッパーの左側の頂点の点数</param>
        /// <param name="pointsRightHopperRightCount">右側のホッパーの右側の頂点の点数</param>
        /// <param name="baseVertexLeftHopperBottomIndex">左側のホッパーの底の頂点インデックス</param>
        /// <param name="baseVertexLeftHopperTopIndex">左側のホッパーの上部の頂点インデックス</param>
        /// <param name="pointsLeftHopperLeftCount">左側のホッパーの左側の頂点の点数</param>
        /// <param name="pointsLeftHopperRightCount">左側のホッパーの右側の頂点の点数</param>
        /// <param name="baseVertexStraightIndex">分岐側の接続がストレートの場合の外形の頂点インデックス</param>
        public static void AddMeshTjoint(
            Math.Mesh mesh, Math.DivideSetting divideSetting, Math.Rectangle shapeOfLower,
            bool attachOfUpper, bool attachOfRight, bool attachOfLeft, 
                        Math.Point centerOfUpper, RealT widthOfUpper, RealT heightOfUpper,
            Math.Point centerOfRight, RealT widthOfRight, RealT heightOfRight,
                      ElbowTypeFlag typeOfRight, RealT radiusOfRight, RealT cutXOfRight, RealT cutZOfRight,
            Math.Point centerOfLeft, RealT widthOfLeft, RealT heightOfLeft,
                      ElbowTypeFlag typeOfLeft, RealT radiusOfLeft, RealT cutXOfLeft, RealT cutZOfLeft,
            ref int baseVertexRightHopperBottomIndex, ref int baseVertexRightHopperTopIndex,
            ref int pointsRightHopperLeftCount, ref int pointsRightHopperRightCount,
            ref int baseVertexLeftHopperBottomIndex, ref int baseVertexLeftHopperTopIndex,
            ref int pointsLeftHopperLeftCount, ref int pointsLeftHopperRightCount,
            ref int baseVertexStraightIndex,
            ref bool zeroLengthOfLowerRight, ref bool zeroLengthOfUpperRight,
            ref bool zeroLengthOfLowerLeft, ref bool zeroLengthOfUpperLeft)
        {

            #region 必要に応じて接続部の種類を変更
            // Only an attached, non-Corner right side is checked. typeOfRight is a by-value
            // parameter, so a forced Corner changes both AddMeshTjointBox calls and the hopper
            // choice below, but not the caller's value.
            if (attachOfRight)
            {
                if (typeOfRight != ElbowTypeFlag.Corner)
                {
                    // This is half the connector width along the lower section's Normal.
                    // Subtracted from centerOfRight, it gives the point half a width back from the
                    // connector centre.
                    var offsetXYRight = shapeOfLower.Normal * widthOfRight * 0.5f;
                    // If that point, measured from the lower centre with Valvavan along Normal, is
                    // under 0.001, the connector begins at or before the lower section's centre
                    // plane, and the side is switched to Corner.
                    if (Math.Point.Valvavan(centerOfRight- offsetXYRight - shapeOfLower.Center, shapeOfLower.Normal) < 0.001)
                    {
                        typeOfRight = ElbowTypeFlag.Corner;
                    }
                    else
                    {
                        var bottomRight = shapeOfLower.Right;
                        // Second test: a Valvavan value under 0.001 for the connector centre
                        // relative to shapeOfLower.Right, taken along Vector, also forces Corner.
                        if (Math.Point.Valvavan(centerOfRight - bottomRight, shapeOfLower.Vector) < 0.001)
                        {
                            typeOfRight = ElbowTypeFlag.Corner;
                        }
                    }
                }
            }
            // The left side repeats the right-hand checks, using shapeOfLower.Left in the second
            // test.
            if (attachOfLeft)
            {
                if (typeOfLeft != ElbowTypeFlag.Corner)
                {
                    var offsetXYLeft = shapeOfLower.Normal * widthOfLeft * 0.5f;
                    if (Math.Point.Valvavan(centerOfLeft - offsetXYLeft - shapeOfLower.Center, shapeOfLower.Normal) < 0.001)
                    {
                        typeOfLeft = ElbowTypeFlag.Corner;
                    }
                    else
                    {
                        // Vector is negated to match the left branch rectangle, whose Normal
                        // AddMeshTjointBox sets to the negated Vector, so the same under-0.001
                        // rule applies.
                        var vector = -shapeOfLower.Vector;

                        // 左下の座標
                        var bottomLeft = shapeOfLower.Left;
                        if (Math.Point.Valvavan(centerOfLeft - bottomLeft, vector) < 0.001)
                        {
                            typeOfLeft = ElbowTypeFlag.Corner;
                        }
                    }
                }
            }
            #endregion

            // Both rectangles need a value before they are passed by ref. The first
            // AddMeshTjointBox call then overwrites their Center, Width, Height, Vector and
            // Normal.
            var shapeOfBranchLeftBox = default(Math.Rectangle);
            var shapeOfBranchRightBox = default(Math.Rectangle);
			// With a null mesh, AddMeshTjointBox adds no vertices or faces; it only fills the
			// branch rectangles and the four zeroLength flags that the hopper calls below depend
			// on. All four edge flags are false because no branch piece has reported them yet. The
			// box does not assign the index and count refs, so they pass through unchanged.
			DuctPartsCreator.AddMeshTjointBox(null, divideSetting, shapeOfLower,
                attachOfUpper, attachOfRight, attachOfLeft, centerOfUpper, widthOfUpper, heightOfUpper,
				   centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight,
				   centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft,
                false,false, false, false,
               ref shapeOfBranchLeftBox, ref shapeOfBranchRightBox,
                ref baseVertexRightHopperBottomIndex, ref baseVertexRightHopperTopIndex, 
                ref pointsRightHopperLeftCount, ref pointsRightHopperRightCount,
                ref baseVertexLeftHopperBottomIndex, ref baseVertexLeftHopperTopIndex,
                ref pointsLeftHopperLeftCount, ref pointsLeftHopperRightCount, 
                 ref zeroLengthOfLowerRight, ref zeroLengthOfUpperRight, 
                 ref zeroLengthOfLowerLeft, ref zeroLengthOfUpperLeft);

            // Edge flags stay false unless the hopper call of an attached side sets them. For an
            // unattached side, the box relies on the attachOf flags instead.
            bool edgeOfRightTop = false;
            bool edgeOfRightBottom = false;
            bool edgeOfLeftTop= false;
            bool edgeOfLeftBottom = false;
            baseVertexStraightIndex = 0;
            if (attachOfRight)
            {
                // At most one right piece is added, chosen by the possibly forced type. A type
                // other than Curve, Straight or Corner adds nothing and leaves the right ref
                // outputs as they were.
                if (typeOfRight == ElbowTypeFlag.Curve)
                {
					// The second flag is also true when there is no upper connector, so a missing
					// upper outlet is passed the same way as a zero-length upper segment on this
					// side.
					DuctPartsCreator.AddMeshCurveThopper(mesh, divideSetting, shapeOfBranchRightBox, centerOfRight, widthOfRight, heightOfRight, radiusOfRight,
                        (zeroLengthOfLowerRight), (zeroLengthOfUpperRight || !attachOfUpper), ref edgeOfRightTop, ref edgeOfRightBottom,
                        ref baseVertexRightHopperBottomIndex, ref baseVertexRightHopperTopIndex,
                        ref pointsRightHopperLeftCount, ref pointsRightHopperRightCount);
                }
                else if (typeOfRight == ElbowTypeFlag.Straight)
                {
					// Straight pieces receive cutXOfRight; cutZOfRight reaches only
					// AddMeshTjointBox.
					DuctPartsCreator.AddMeshStraightThopper(mesh, divideSetting, shapeOfBranchRightBox, centerOfRight, widthOfRight, heightOfRight, cutXOfRight,
						(zeroLengthOfLowerRight), (zeroLengthOfUpperRight || !attachOfUpper), ref edgeOfRightTop, ref edgeOfRightBottom,
                        ref baseVertexRightHopperBottomIndex, ref baseVertexRightHopperTopIndex,
                        ref pointsRightHopperLeftCount, ref pointsRightHopperRightCount);
                }
                else if (typeOfRight == ElbowTypeFlag.Corner)
                {
					// Corner pieces get neither a radius nor a cut.
					DuctPartsCreator.AddMeshCornerThopper(mesh, divideSetting, shapeOfBranchRightBox, centerOfRight, widthOfRight, heightOfRight,
						   zeroLengthOfLowerRight, (zeroLengthOfUpperRight || !attachOfUpper), ref edgeOfRightTop, ref edgeOfRightBottom,
                       ref baseVertexRightHopperBottomIndex, ref baseVertexRightHopperTopIndex,
                       ref pointsRightHopperLeftCount, ref pointsRightHopperRightCount);
                }
            }
            else
            {
                // Without a right connector, its bases and counts are zeroed, so the sums below
                // add nothing for that side.
                baseVertexRightHopperBottomIndex = 0;
                baseVertexRightHopperTopIndex = 0;
                pointsRightHopperLeftCount = 0;
                pointsRightHopperRightCount = 0;
            }
            // baseVertexStraightIndex counts two vertices per hopper point: the right hopper's
            // left count, then its right count, then the same two counts for the left hopper.
            // Example: right counts 3 and 4 give 6 and then 14; left counts 2 and 5 then give 18
            // and 28, which is twice the sum of all four counts.
            baseVertexStraightIndex = baseVertexStraightIndex+ pointsRightHopperLeftCount*2;
            var baseVertexRight = baseVertexStraightIndex;
            baseVertexStraightIndex = pointsRightHopperRightCount*2 + baseVertexRight;
            
            if (attachOfLeft)
            {
                if (typeOfLeft == ElbowTypeFlag.Curve)
                {
					// The left call passes its upper-side flag first and its lower-side flag
					// second, the reverse of the right-hand call.
					AddMeshCurveThopper(mesh, divideSetting, shapeOfBranchLeftBox, centerOfLeft, widthOfLeft, heightOfLeft, radiusOfLeft,
                       (zeroLengthOfUpperLeft || !attachOfUpper), zeroLengthOfLowerLeft, ref edgeOfLeftTop, ref edgeOfLeftBottom,
                       ref baseVertexLeftHopperBottomIndex, ref baseVertexLeftHopperTopIndex,
                       ref pointsLeftHopperLeftCount, ref pointsLeftHopperRightCount);
                }
                else if (typeOfLeft == ElbowTypeFlag.Straight)
                {
					AddMeshStraightThopper(mesh, divideSetting, shapeOfBranchLeftBox, centerOfLeft, widthOfLeft, heightOfLeft, cutXOfLeft,
						   (zeroLengthOfUpperLeft || !attachOfUpper), zeroLengthOfLowerLeft, ref edgeOfLeftTop, ref edgeOfLeftBottom,
                       ref baseVertexLeftHopperBottomIndex, ref baseVertexLeftHopperTopIndex,
                       ref pointsLeftHopperLeftCount, ref pointsLeftHopperRightCount);
                }
                else if (typeOfLeft == ElbowTypeFlag.Corner)
                {
					AddMeshCornerThopper(mesh, divideSetting, shapeOfBranchLeftBox, centerOfLeft, widthOfLeft, heightOfLeft,
                        (zeroLengthOfUpperLeft || !attachOfUpper), zeroLengthOfLowerLeft, ref edgeOfLeftTop, ref edgeOfLeftBottom,
                       ref baseVertexLeftHopperBottomIndex, ref baseVertexLeftHopperTopIndex,
                       ref pointsLeftHopperLeftCount, ref pointsLeftHopperRightCount);
                }
            }
            else
            {
                // Same zeroing for a missing left connector.
                baseVertexLeftHopperBottomIndex = 0;
                baseVertexLeftHopperTopIndex = 0;
                pointsLeftHopperLeftCount = 0;
                pointsLeftHopperRightCount = 0;
            }

            if (attachOfRight)
            {
                // The left hopper's returned bases are shifted past the right hopper's block by
                // twice the right point total plus the right bottom base. Example: right counts 3
                // and 4 with a bottom base of 0 move a left bottom base of 0 to 14 and a left top
                // base of 8 to 22.
                baseVertexLeftHopperBottomIndex = baseVertexLeftHopperBottomIndex+ ((pointsRightHopperLeftCount+ pointsRightHopperRightCount)*2 + baseVertexRightHopperBottomIndex);
                baseVertexLeftHopperTopIndex = baseVertexLeftHopperTopIndex + ((pointsRightHopperLeftCount + pointsRightHopperRightCount) * 2 + baseVertexRightHopperBottomIndex);
            }

            // The left hopper's points continue the same running total after the right hopper's.
            baseVertexStraightIndex = baseVertexStraightIndex+ pointsLeftHopperLeftCount * 2;
            var baseVertexLeft = baseVertexStraightIndex;
            baseVertexStraightIndex = pointsLeftHopperRightCount*2 + baseVertexLeft;

            // The real box is built last, after both hopper calls, so its junction faces can use
            // the edge flags those calls reported. This call also rewrites the branch rectangles
            // and zeroLength flags returned to the caller.
            AddMeshTjointBox(mesh, divideSetting, shapeOfLower, 
                attachOfUpper, attachOfRight, attachOfLeft, centerOfUpper, widthOfUpper, heightOfUpper,
                   centerOfRight, widthOfRight, heightOfRight, typeOfRight, radiusOfRight, cutXOfRight, cutZOfRight,
                   centerOfLeft, widthOfLeft, heightOfLeft, typeOfLeft, radiusOfLeft, cutXOfLeft, cutZOfLeft,
                   edgeOfRightTop, edgeOfRightBottom, edgeOfLeftTop, edgeOfLeftBottom,
                ref shapeOfBranchLeftBox, ref shapeOfBranchRightBox,
                ref baseVertexRightHopperBottomIndex, ref baseVertexRightHopperTopIndex, 
                ref pointsRightHopperLeftCount, ref pointsRightHopperRightCount,
                ref baseVertexLeftHopperBottomIndex, ref baseVertexLeftHopperTopIndex,
                ref pointsLeftHopperLeftCount, ref pointsLeftHopperRightCount, 
                ref zeroLengthOfLowerRight, ref zeroLengthOfUpperRight, 
                ref zeroLengthOfLowerLeft, ref zeroLengthOfUpperLeft);
        }
	}
}
