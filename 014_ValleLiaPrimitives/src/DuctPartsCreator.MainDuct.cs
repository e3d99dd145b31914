/*
 * Builds the mesh of a duct body that runs from a lower rectangular frame to an upper frame, with
 * optional right and left branch connections. It copies that mesh into a shading item and computes
 * T-joint branch corner sizes and the T-joint body box. AddMeshMainDuct gets both side point lists
 * from the S-curve or hopper builders and appends bottom vertices, then top vertices, left list
 * before right list in each. It then stitches four quad strips and returns the block starts and
 * list counts through ref. AddShadingItemsMainDuct must then be called with those values on the
 * same mesh, and all four at -1 routes it to hopper shading. The T-joint methods stand alone and
 * measure everything from shapeOfLower's axes.
 */
using System;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Shading;
using ValleLia.Tools;
using Vertex = ValleLia.Math.Mesh.Vertex;

//ダクトのプリミティブ作成
namespace ValleLia.Primitives
{
    public partial class DuctPartsCreator
    {
        /// <summary>
        /// 本体ダクト
        /// </summary>
        /// <param name="mesh">メッシュ</param> 
        /// <param name="divideSetting">分割設定</param> 
        /// <param name="shapeOfLower">本体下形状の矩形</param> 
        /// <param name="attachOfRight">右に枝管があるか</param> 
        /// <param name="widthOfLowerRight">本体下における右枝管の横幅</param> 
        /// <param name="straightOfLowerRight">本体下における右側面の直線部の長さ</param> 
        /// <param name="attachOfLeft">左に枝管があるか</param> 
        /// <param name="widthOfLowerLeft">本体下における左枝管の横幅</param> 
        /// <param name="straightOfLowerLeft">本体下における左側面の直線部の長さ</param> 
        /// <param name="centerOfUpper">本体上フレーム中心座標</param> 
        /// <param name="widthOfUpper">本体上横幅</param> 
        /// <param name="heightOfUpper">本体上縦幅</param> 
        /// <param name="straightOfUpper">本体上側面の直線部の長さ</param> 
        /// <param name="straightType">側面の形</param> 
        /// <param name="centerOfRight">右フレーム中心座標</param> 
        /// <param name="widthOfRight">右横幅</param> 
        /// <param name="heightOfRight">右縦幅</param> 
        /// <param name="angleOfRight">右フレームの回転角度</param> 
        /// <param name="radiusOfRight">右側面の曲がりの半径</param> 
        /// <param name="outRadiusOfRight">右側面のコーナーの半径</param> 
        /// <param name="straightOfRight">右側面の直線部の長さ</param> 
        /// <param name="centerOfLeft">左フレーム中心座標</param> 
        /// <param name="widthOfLeft">左横幅</param> 
        /// <param name="heightOfLeft">左縦幅</param> 
        /// <param name="angleOfLeft">左フレームの回転角度</param> 
        /// <param name="radiusOfLeft">左側面の曲がりの半径</param> 
        /// <param name="outRadiusOfLeft">左側面のコーナーの半径</param> 
        /// <param name="straightOfLeft">左側面の直線部の長さ</param> 
        /// <param name="baseVertexBottomIndex">下側頂点の開始インデックス</param> 
        /// <param name="baseVertexTopIndex">上側頂点の開始インデックス</param> 
        /// <param name="pointsLeftCount">左側の点数</param> 
        /// <param name="pointsRightCount">右側の点数</param> 
        /// <returns>左右の点列の作成結果</returns> 
        public static bool AddMeshMainDuct
        (
            Math.Mesh mesh,
            DivideSetting divideSetting,
            Math.Rectangle shapeOfLower,
            bool attachOfRight,
            double widthOfLowerRight,
            double straightOfLowerRight,
            bool attachOfLeft,
            double widthOfLowerLeft,
            double straightOfLowerLeft,
            Math.Point centerOfUpper,
            double widthOfUpper,
            double heightOfUpper,
            double straightOfUpper,
            StraightTypeFlag straightType,
            Math.Point centerOfRight,
            double widthOfRight,
            double heightOfRight,
            double angleOfRight,
            double radiusOfRight,
            double outRadiusOfRight,
            double straightOfRight,
            Math.Point centerOfLeft,
            double widthOfLeft,
            double heightOfLeft,
            double angleOfLeft,
            double radiusOfLeft,
            double outRadiusOfLeft,
            double straightOfLeft,
            ref int baseVertexBottomIndex,
            ref int baseVertexTopIndex,
            ref int pointsLeftCount,
            ref int pointsRightCount
        )
        {
            // The three axes of shapeOfLower are reused throughout: vector for left and right,
            // yVector for the up and down offsets of the edges, and normal for picking base points
            // and shifting the column.
            Math.Point vector = shapeOfLower.Vector;
            Math.Point yVector = shapeOfLower.YVector;
            Math.Point normal = shapeOfLower.Normal;
            double heightOfColumn = 0.0;
            // Returns the column center and writes the column width into heightOfColumn through
            // ref; both feed the hopper fallback and shapeOfColumn later, so this call must come
            // first.
            Math.Point pointOfLowerCenter = DuctPartsCreator.GetPointOfLowerCenter(shapeOfLower, attachOfRight, widthOfLowerRight, attachOfLeft, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref heightOfColumn);
            Math.Rectangle shapeOfLowerRight = shapeOfLower;
            // The right lower rectangle starts as a copy of shapeOfLower; its Width is overwritten
            // through ref here and its Center is set from the returned point on the next line.
            Math.Point pointOfLowerRight = DuctPartsCreator.GetPointOfLowerRight(shapeOfLower, widthOfLowerRight, attachOfLeft, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref shapeOfLowerRight.Width);
            shapeOfLowerRight.Center = pointOfLowerRight;
            Math.Rectangle shapeOfRight = DuctPartsCreator.GetShapeOfRight(shapeOfLower, centerOfRight, widthOfRight, heightOfRight, angleOfRight);
            PointArray pointsOfRightElbow = null;
            // Mesh is passed as null; the call is used for the returned arc and the elbow point
            // list it fills through ref, which the side point builders below take for the right
            // side.
            Math.Arc arcOfRight = DuctPartsCreator.AddMeshElbow(null, divideSetting, shapeOfLowerRight, shapeOfRight, radiusOfRight, outRadiusOfRight, ref pointsOfRightElbow);
            Math.Rectangle shapeOfLowerLeft = shapeOfLower;
            // Mirrors the right side: a copy of shapeOfLower gets its Width through ref and its
            // Center on the next line.
            Math.Point pointOfLowerLeft = DuctPartsCreator.GetPointOfLowerLeft(shapeOfLower, attachOfRight, widthOfLowerRight, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref shapeOfLowerLeft.Width);
            shapeOfLowerLeft.Center = pointOfLowerLeft;
            Math.Rectangle shapeOfLeft = DuctPartsCreator.GetShapeOfLeft(shapeOfLower, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft);
            PointArray pointsOfLeftElbow = null;
            Math.Arc arcOfLeft = DuctPartsCreator.AddMeshElbow(null, divideSetting, shapeOfLowerLeft, shapeOfLeft, radiusOfLeft, outRadiusOfLeft, ref pointsOfLeftElbow);
            // Falls back to a plain hopper when an attached branch frame does not lie past the
            // upper center on its own side: the right frame's Valvavan against Vector, or the left
            // frame's against the negated Vector, is zero or less. An unattached side never
            // triggers this.
            if ((attachOfRight && Math.Point.Valvavan(shapeOfRight.Center - centerOfUpper, shapeOfLower.Vector) <= 0.0) || (attachOfLeft && Math.Point.Valvavan(shapeOfLeft.Center - centerOfUpper, -shapeOfLower.Vector) <= 0.0))
            {
                // The lower rectangle is narrowed to the column before the hopper is built, so the
                // hopper spans only the column between the branch connections.
                shapeOfLower.Center = pointOfLowerCenter;
                shapeOfLower.Width = heightOfColumn;
                if (mesh != null)
                {
                    DuctPartsCreator.AddMeshHopper(mesh, divideSetting, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, 0.0, 0.0);
                }
                // All four outputs at -1 are the signal AddShadingItemsMainDuct tests to switch to
                // AddShadingItemsHopper; returning false reports that no main duct was built, even
                // when a hopper was added.
                baseVertexBottomIndex = -1;
                baseVertexTopIndex = -1;
                pointsLeftCount = -1;
                pointsRightCount = -1;
                return false;
            }
            Math.Point rightLowerPoint = default(Math.Point);
            Math.Point rightUpperPoint = default(Math.Point);
            bool rightFlag = false;
            bool rightSucceeded = true;
            PointArray mainDuctRightPointsHopper;
            // The right side's point list, lower and upper end points, flag and success value come
            // from the S-curve builder or the hopper builder; both take the same full argument
            // list, including both elbow results.
            if (straightType == DuctPartsCreator.StraightTypeFlag.Scurve)
            {
                mainDuctRightPointsHopper = DuctPartsCreator.GetMainDuctRightPointsScurve(divideSetting, shapeOfLower, attachOfRight, widthOfLowerRight, straightOfLowerRight, attachOfLeft, widthOfLowerLeft, straightOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, centerOfRight, widthOfRight, heightOfRight, angleOfRight, straightOfRight, arcOfRight, pointsOfRightElbow, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, straightOfLeft, arcOfLeft, pointsOfLeftElbow, ref rightLowerPoint, ref rightUpperPoint, ref rightFlag, ref rightSucceeded);
            }
            else
            {
                mainDuctRightPointsHopper = DuctPartsCreator.GetMainDuctRightPointsHopper(divideSetting, shapeOfLower, attachOfRight, widthOfLowerRight, straightOfLowerRight, attachOfLeft, widthOfLowerLeft, straightOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, centerOfRight, widthOfRight, heightOfRight, angleOfRight, straightOfRight, arcOfRight, pointsOfRightElbow, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, straightOfLeft, arcOfLeft, pointsOfLeftElbow, ref rightLowerPoint, ref rightUpperPoint, ref rightFlag, ref rightSucceeded);
            }
            Math.Point leftLowerPoint = default(Math.Point);
            Math.Point leftUpperPoint = default(Math.Point);
            bool leftFlag = false;
            bool leftSucceeded = true;
            PointArray mainDuctLeftPointsHopper;
            // The left list is built the same way; leftFlag and rightFlag later decide which side
            // supplies the base points.
            if (straightType == DuctPartsCreator.StraightTypeFlag.Scurve)
            {
                mainDuctLeftPointsHopper = DuctPartsCreator.GetMainDuctLeftPointsScurve(divideSetting, shapeOfLower, attachOfRight, widthOfLowerRight, straightOfLowerRight, attachOfLeft, widthOfLowerLeft, straightOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, centerOfRight, widthOfRight, heightOfRight, angleOfRight, straightOfRight, arcOfRight, pointsOfRightElbow, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, straightOfLeft, arcOfLeft, pointsOfLeftElbow, ref leftLowerPoint, ref leftUpperPoint, ref leftFlag, ref leftSucceeded);
            }
            else
            {
                mainDuctLeftPointsHopper = DuctPartsCreator.GetMainDuctLeftPointsHopper(divideSetting, shapeOfLower, attachOfRight, widthOfLowerRight, straightOfLowerRight, attachOfLeft, widthOfLowerLeft, straightOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, centerOfRight, widthOfRight, heightOfRight, angleOfRight, straightOfRight, arcOfRight, pointsOfRightElbow, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, straightOfLeft, arcOfLeft, pointsOfLeftElbow, ref leftLowerPoint, ref leftUpperPoint, ref leftFlag, ref leftSucceeded);
            }
            // With no mesh this is a dry run: only the builders' success is returned, and the ref
            // index and count outputs keep whatever values the caller passed in.
            if (mesh == null)
            {
                return leftSucceeded & rightSucceeded;
            }
            // RevisePointArray adjusts both lists together before their counts are taken, so
            // pointsLeftCount and pointsRightCount describe the revised lists that the vertex
            // loops walk.
            DuctPartsCreator.RevisePointArray(mainDuctLeftPointsHopper, mainDuctRightPointsHopper, shapeOfLower.Normal, shapeOfLower.Vector);
            pointsLeftCount = mainDuctLeftPointsHopper.Count;
            pointsRightCount = mainDuctRightPointsHopper.Count;
            // Offset of the column center from the upper center along yVector, used below to place
            // the upper ends of the top and bottom edges relative to the upper frame.
            double offsetOfLowerCenter = Math.Point.Valvavan(pointOfLowerCenter - centerOfUpper, yVector);
            Math.Point basePointOfLower;
            Math.Point basePointOfUpper;
            // A raised flag on one side makes the other side supply both base points. With neither
            // flag, the lower and upper base points are picked separately by the sign of the
            // left-minus-right Valvavan against normal, and the picks go opposite ways: positive
            // gives the right lower point but the left upper point.
            if (leftFlag)
            {
                basePointOfLower = rightLowerPoint;
                basePointOfUpper = rightUpperPoint;
            }
            else if (rightFlag)
            {
                basePointOfLower = leftLowerPoint;
                basePointOfUpper = leftUpperPoint;
            }
            else
            {
                basePointOfLower = ((Math.Point.Valvavan(leftLowerPoint - rightLowerPoint, normal) > 0.0) ? rightLowerPoint : leftLowerPoint);
                basePointOfUpper = ((Math.Point.Valvavan(leftUpperPoint - rightUpperPoint, normal) > 0.0) ? leftUpperPoint : rightUpperPoint);
            }
            // Lower edge points sit half the lower height either side of the base point along
            // yVector; upper ones use half the upper height shifted by offsetOfLowerCenter.
            // Example: Height 200, heightOfUpper 100 and offset 30 give lower offsets of -100 and
            // +100, an upper bottom offset of -(50+30) = -80 and an upper top offset of +(50-30) =
            // +20.
            Math.Point offsetOfLowerBottom = yVector * shapeOfLower.Height * 0.5;
            Math.Point lowerBottomPoint = basePointOfLower - offsetOfLowerBottom;
            double halfHeightOfUpper = heightOfUpper * 0.5;
            Math.Point offsetOfUpperBottom = yVector * (halfHeightOfUpper + offsetOfLowerCenter);
            Math.Point upperBottomPoint = basePointOfUpper - offsetOfUpperBottom;
            Math.Point offsetOfLowerTop = yVector * shapeOfLower.Height * 0.5;
            Math.Point lowerTopPoint = basePointOfLower + offsetOfLowerTop;
            Math.Point offsetOfUpperTop = yVector * (halfHeightOfUpper - offsetOfLowerCenter);
            Math.Point upperTopPoint = basePointOfUpper + offsetOfUpperTop;
            // The bottom plane passes through lowerBottomPoint, with its normal taken from Cross
            // of the lower-to-upper bottom slope and vector and made unit length; the middle
            // points of each side list are projected onto it along yVector.
            Plane bottomPlane = new Plane
            {
                Point = lowerBottomPoint,
                Normal = Math.Point.Cross(upperBottomPoint - lowerBottomPoint, vector).UnitVector()
            };
            // Built the same way for the top edge, from lowerTopPoint to upperTopPoint.
            Plane topPlane = new Plane
            {
                Point = lowerTopPoint,
                Normal = Math.Point.Cross(upperTopPoint - lowerTopPoint, vector).UnitVector()
            };
            // Vertex count on entry; both returned base indices are counted from here, so
            // baseVertexBottomIndex is 0 and absolute mesh indices add count.
            int count = mesh.Vertexs.Count;
            baseVertexBottomIndex = 0;
            // The column rectangle is the lower frame recentered on the column center and given
            // the column width, as in the hopper fallback.
            Math.Rectangle shapeOfColumn = shapeOfLower;
            shapeOfColumn.Center = pointOfLowerCenter;
            shapeOfColumn.Width = heightOfColumn;
            // The shifted column and shifted upper center move along normal by the Valvavan of the
            // base point offsets, so the S-curve arcs are computed at the depth of the chosen base
            // points rather than at the frame centers.
            Math.Rectangle shiftedShapeOfColumn = shapeOfColumn;
            Math.Point offsetToLower = basePointOfLower - shapeOfLower.Center;
            Math.Point normalOffsetOfLower = shapeOfLower.Normal * Math.Point.Valvavan(offsetToLower, shapeOfLower.Normal);
            shiftedShapeOfColumn.Center += normalOffsetOfLower;
            Math.Point offsetToUpper = centerOfUpper - basePointOfUpper;
            Math.Point normalOffsetOfUpper = shapeOfLower.Normal * Math.Point.Valvavan(offsetToUpper, shapeOfLower.Normal);
            Math.Point shiftedCenterOfUpper = centerOfUpper - normalOffsetOfUpper;
            bool scurveFlag = true;
            Math.Arc bottomFirstArc = default(Math.Arc);
            Math.Arc bottomSecondArc = default(Math.Arc);
            // The two calls differ only in the second flag: false for the bottom edge and true for
            // the top. scurveFlag is shared through ref, so the top call receives it as the bottom
            // call left it.
            bool hasBottomScurve = DuctPartsCreator.GetScurveParametersArcs(true, false, shiftedShapeOfColumn, shiftedCenterOfUpper, widthOfUpper, heightOfUpper, 0.0, 0.0, 0.0, ref bottomFirstArc, ref bottomSecondArc, ref scurveFlag);
            Math.Arc topFirstArc = default(Math.Arc);
            Math.Arc topSecondArc = default(Math.Arc);
            bool hasTopScurve = DuctPartsCreator.GetScurveParametersArcs(true, true, shiftedShapeOfColumn, shiftedCenterOfUpper, widthOfUpper, heightOfUpper, 0.0, 0.0, 0.0, ref topFirstArc, ref topSecondArc, ref scurveFlag);
            // S-curve vertices are used only when the arcs exist and the side type is Scurve;
            // otherwise the edge is the planar one from lowerBottomPoint to upperBottomPoint.
            if (hasBottomScurve && straightType == DuctPartsCreator.StraightTypeFlag.Scurve)
            {
                DuctPartsCreator.AddMeshMainDuct_AddScurveVertex(mesh, shapeOfColumn, centerOfUpper, heightOfUpper, bottomFirstArc, bottomSecondArc, mainDuctLeftPointsHopper, false);
                DuctPartsCreator.AddMeshMainDuct_AddScurveVertex(mesh, shapeOfColumn, centerOfUpper, heightOfUpper, bottomFirstArc, bottomSecondArc, mainDuctRightPointsHopper, false);
            }
            else
            {
                // The bottom block holds the whole left list, then the whole right list. The first
                // and last point of each list go through the static Plane.Project with
                // lowerBottomPoint or upperBottomPoint and yVector; only the points between use
                // bottomPlane. A one-point list still adds two vertices, as first and last both
                // read index 0.
                Math.Point leftFirst = mainDuctLeftPointsHopper[0];
                PointF leftFirstVertex = (PointF)Plane.Project(lowerBottomPoint, yVector, leftFirst);
                mesh.AddVertex(leftFirstVertex);
                for (int i = 1; i < mainDuctLeftPointsHopper.Count - 1; i++)
                {
                    Math.Point leftPoint = mainDuctLeftPointsHopper[i];
                    PointF leftVertex = (PointF)bottomPlane.Project(leftPoint, yVector);
                    mesh.AddVertex(leftVertex);
                }
                Math.Point leftLast = mainDuctLeftPointsHopper[mainDuctLeftPointsHopper.Count - 1];
                PointF leftLastVertex = (PointF)Plane.Project(upperBottomPoint, yVector, leftLast);
                mesh.AddVertex(leftLastVertex);
                Math.Point rightFirst = mainDuctRightPointsHopper[0];
                PointF rightFirstVertex = (PointF)Plane.Project(lowerBottomPoint, yVector, rightFirst);
                mesh.AddVertex(rightFirstVertex);
                for (int j = 1; j < mainDuctRightPointsHopper.Count - 1; j++)
                {
                    Math.Point rightPoint = mainDuctRightPointsHopper[j];
                    PointF rightVertex = (PointF)bottomPlane.Project(rightPoint, yVector);
                    mesh.AddVertex(rightVertex);
                }
                Math.Point rightLast = mainDuctRightPointsHopper[mainDuctRightPointsHopper.Count - 1];
                PointF rightLastVertex = (PointF)Plane.Project(upperBottomPoint, yVector, rightLast);
                mesh.AddVertex(rightLastVertex);
            }
            // Number of bottom vertices added, which is where the top block starts relative to
            // count. Example on the planar path: 5 left and 4 right points give 9 bottom vertices,
            // so baseVertexTopIndex is 9.
            baseVertexTopIndex = mesh.Vertexs.Count - count;
            if (hasTopScurve && straightType == DuctPartsCreator.StraightTypeFlag.Scurve)
            {
                DuctPartsCreator.AddMeshMainDuct_AddScurveVertex(mesh, shapeOfColumn, centerOfUpper, heightOfUpper, topFirstArc, topSecondArc, mainDuctLeftPointsHopper, true);
                DuctPartsCreator.AddMeshMainDuct_AddScurveVertex(mesh, shapeOfColumn, centerOfUpper, heightOfUpper, topFirstArc, topSecondArc, mainDuctRightPointsHopper, true);
            }
            else
            {
                // Same layout as the bottom block: left list then right list, ends placed with
                // lowerTopPoint and upperTopPoint, middle points projected onto topPlane.
                Math.Point leftFirst = mainDuctLeftPointsHopper[0];
                PointF leftFirstVertex = (PointF)Plane.Project(lowerTopPoint, yVector, leftFirst);
                mesh.AddVertex(leftFirstVertex);
                for (int k = 1; k < mainDuctLeftPointsHopper.Count - 1; k++)
                {
                    Math.Point leftPoint = mainDuctLeftPointsHopper[k];
                    PointF leftVertex = (PointF)topPlane.Project(leftPoint, yVector);
                    mesh.AddVertex(leftVertex);
                }
                Math.Point leftLast = mainDuctLeftPointsHopper[mainDuctLeftPointsHopper.Count - 1];
                PointF leftLastVertex = (PointF)Plane.Project(upperTopPoint, yVector, leftLast);
                mesh.AddVertex(leftLastVertex);
                Math.Point rightFirst = mainDuctRightPointsHopper[0];
                PointF rightFirstVertex = (PointF)Plane.Project(lowerTopPoint, yVector, rightFirst);
                mesh.AddVertex(rightFirstVertex);
                for (int l = 1; l < mainDuctRightPointsHopper.Count - 1; l++)
                {
                    Math.Point rightPoint = mainDuctRightPointsHopper[l];
                    PointF rightVertex = (PointF)topPlane.Project(rightPoint, yVector);
                    mesh.AddVertex(rightVertex);
                }
                Math.Point rightLast = mainDuctRightPointsHopper[mainDuctRightPointsHopper.Count - 1];
                PointF rightLastVertex = (PointF)Plane.Project(upperTopPoint, yVector, rightLast);
                mesh.AddVertex(rightLastVertex);
            }
            // Bottom faces join left point m with right point m, the right vertex lying
            // pointsLeftCount further on. Example with count 0 and 5 left points: m = 0 gives face
            // 0, 5, 6, 1. The loop runs on pointsLeftCount, so right points past that index get no
            // bottom face. Indices are cast to short, so count plus both blocks must stay within
            // short range.
            for (int m = 0; m < pointsLeftCount - 1; m++)
            {
                int firstIndex = baseVertexBottomIndex + m + count;
                int secondIndex = firstIndex + pointsLeftCount;
                mesh.AddFace((short)firstIndex, (short)secondIndex, (short)(secondIndex + 1), (short)(firstIndex + 1), Math.Mesh.FaceEdgeFlags.FaceEdgeAdd, Math.Mesh.FaceEdgeFlags.FaceEdgeNothing, Math.Mesh.FaceEdgeFlags.FaceEdgeAdd, Math.Mesh.FaceEdgeFlags.FaceEdgeNothing);
            }
            // Top faces pair the same vertices in the top block with the vertex order reversed, so
            // they wind opposite to the bottom faces.
            for (int i = 0; i < pointsLeftCount - 1; i++)
            {
                int firstIndex = i + baseVertexTopIndex + count;
                int secondIndex = firstIndex + pointsLeftCount;
                mesh.AddFace((short)(firstIndex + 1), (short)(secondIndex + 1), (short)secondIndex, (short)firstIndex, Math.Mesh.FaceEdgeFlags.FaceEdgeAdd, Math.Mesh.FaceEdgeFlags.FaceEdgeNothing, Math.Mesh.FaceEdgeFlags.FaceEdgeAdd, Math.Mesh.FaceEdgeFlags.FaceEdgeNothing);
            }
            // Left wall: each quad joins top left points i and i+1 to bottom left points i and
            // i+1.
            for (int i = 0; i < pointsLeftCount - 1; i++)
            {
                int firstIndex = i + baseVertexTopIndex + count;
                int secondIndex = baseVertexBottomIndex + i + count;
                mesh.AddFace((short)firstIndex, (short)secondIndex, (short)(secondIndex + 1), (short)(firstIndex + 1), Math.Mesh.FaceEdgeFlags.FaceEdgeAdd, Math.Mesh.FaceEdgeFlags.FaceEdgeNothing, Math.Mesh.FaceEdgeFlags.FaceEdgeAdd, Math.Mesh.FaceEdgeFlags.FaceEdgeNothing);
            }
            // Right wall: the same pairing shifted past the left list by pointsLeftCount, in
            // reversed order so it winds opposite to the left wall.
            for (int i = 0; i < pointsRightCount - 1; i++)
            {
                int offset = pointsLeftCount;
                int firstIndex = offset + i + baseVertexTopIndex + count;
                int secondIndex = offset + baseVertexBottomIndex + i + count;
                mesh.AddFace((short)(firstIndex + 1), (short)(secondIndex + 1), (short)secondIndex, (short)firstIndex, Math.Mesh.FaceEdgeFlags.FaceEdgeAdd, Math.Mesh.FaceEdgeFlags.FaceEdgeNothing, Math.Mesh.FaceEdgeFlags.FaceEdgeAdd, Math.Mesh.FaceEdgeFlags.FaceEdgeNothing);
            }
            return leftSucceeded & rightSucceeded;
        }

        /// <summary>
        /// 本体ダクトのシェイディングアイテムを追加
        /// </summary>
        /// <param name="shadingEntity">シェイディング エンティティ</param> 
        /// <param name="createSettings">作成の設定</param> 
        /// <param name="mesh">メッシュ</param> 
        /// <param name="baseVertexBottomIndex">下側頂点の開始インデックス</param> 
        /// <param name="baseVertexTopIndex">上側頂点の開始インデックス</param> 
        /// <param name="pointsLeftCount">左側の点数</param> 
        /// <param name="pointsRightCount">右側の点数</param> 
        /// <param name="item">アイテム</param> 
        public static void AddShadingItemsMainDuct
        (
            ShadingEntity shadingEntity,
            ShadingCreateSettings createSettings,
            Math.Mesh mesh,
            int baseVertexBottomIndex,
            int baseVertexTopIndex,
            int pointsLeftCount,
            int pointsRightCount,
            ShadingItem item
        )
        {
            DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
            // All four at -1 is exactly what AddMeshMainDuct writes when it built a hopper
            // instead, so only the hopper shading is added.
            if (baseVertexBottomIndex == -1 && baseVertexTopIndex == -1 && pointsLeftCount == -1 && pointsRightCount == -1)
            {
                DuctPartsCreator.AddShadingItemsHopper(shadingEntity, createSettings, mesh, item);
                return;
            }
            // The index arguments are used directly as positions in mesh.Vertexs, while
            // AddMeshMainDuct reports them relative to the vertex count it saw on entry, so they
            // line up when that call started on an empty mesh.
            int baseIndex = item.VertexCount;
            int bottomIndex = baseVertexBottomIndex;
            // Copies the bottom block, from baseVertexBottomIndex up to but not including
            // baseVertexTopIndex, into the item with empty normals; its item indices start at
            // baseIndex.
            while (baseVertexTopIndex > bottomIndex)
            {
                Vertex vertex = mesh.Vertexs[bottomIndex];
                Math.Point position = vertex.Point;
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(position, normal);
                bottomIndex++;
            }
            // Rebuilds the bottom cross quads: for step k the four indices are left k, right k,
            // right k+1 and left k+1, with the right list starting pointsLeftCount after
            // baseIndex. Example with baseIndex 0 and 5 left points: the first call is 0, 5, 6, 1.
            if (pointsLeftCount > 0)
            {
                int index = baseIndex + 1;
                int remain = pointsLeftCount - 1;
                while (remain-- > 0)
                {
                    item.AddTriangle((short)(index - 1), (short)(pointsLeftCount - 1 + index), (short)(index + pointsLeftCount), (short)index);
                    index++;
                }
            }
            // Edge lines are added only when the create settings enable them for the entity's
            // material type; each side list becomes a polyline of consecutive index pairs. Example
            // with 5 left and 4 right points: 0-1 through 3-4, then 5-6, 6-7 and 7-8.
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                if (pointsLeftCount > 0)
                {
                    int index = baseIndex;
                    int remain = pointsLeftCount - 1;
                    while (remain-- > 0)
                    {
                        item.AddLine((short)index, (short)(index + 1));
                        index++;
                    }
                }
                if (pointsRightCount > 0)
                {
                    int index = baseIndex + pointsLeftCount;
                    int remain = pointsRightCount - 1;
                    while (remain-- > 0)
                    {
                        item.AddLine((short)index, (short)(index + 1));
                        index++;
                    }
                }
            }
            // Read again after the bottom copy so the top block's item indices start after it.
            baseIndex = item.VertexCount;
            // Copies every vertex from baseVertexTopIndex to the end of mesh.Vertexs, so the top
            // block must be the last thing in the mesh.
            int topIndex = baseVertexTopIndex;
            while (mesh.Vertexs.Count > topIndex)
            {
                Vertex vertex = mesh.Vertexs[topIndex];
                Math.Point position = vertex.Point;
                Math.Point normal = Math.Point.Empty;
                item.AddVertex(position, normal);
                topIndex++;
            }
            // Top quads repeat the reversed order of AddMeshMainDuct's top faces. Example with
            // baseIndex 9 and 5 left points: the first call is 10, 15, 14, 9.
            if (pointsLeftCount > 0)
            {
                int index = baseIndex + pointsLeftCount;
                int remain = pointsLeftCount - 1;
                while (remain-- > 0)
                {
                    item.AddTriangle((short)(index + 1 - pointsLeftCount), (short)(index + 1), (short)index, (short)(index - pointsLeftCount));
                    index++;
                }
            }
            // The same two polylines as for the bottom, on the top block's item indices.
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                if (pointsLeftCount > 0)
                {
                    int index = baseIndex;
                    int remain = pointsLeftCount - 1;
                    while (remain-- > 0)
                    {
                        item.AddLine((short)index, (short)(index + 1));
                        index++;
                    }
                }
                if (pointsRightCount > 0)
                {
                    int index = baseIndex + pointsLeftCount;
                    int remain = pointsRightCount - 1;
                    while (remain-- > 0)
                    {
                        item.AddLine((short)index, (short)(index + 1));
                        index++;
                    }
                }
            }
            // Side walls get their own vertex copies: for each left point the bottom vertex and
            // then the top vertex are appended, so point i sits at baseIndex + 2i (bottom) and
            // baseIndex + 2i + 1 (top). offset turns a top index into its bottom counterpart.
            baseIndex = item.VertexCount;
            if (pointsLeftCount > 0)
            {
                int sideIndex = baseVertexTopIndex;
                int offset = baseVertexBottomIndex - baseVertexTopIndex;
                int remain = pointsLeftCount;
                while (remain-- > 0)
                {
                    Vertex lowerVertex = mesh.Vertexs[offset + sideIndex];
                    Math.Point lowerPosition = lowerVertex.Point;
                    Math.Point lowerNormal = Math.Point.Empty;
                    item.AddVertex(lowerPosition, lowerNormal);
                    Vertex upperVertex = mesh.Vertexs[sideIndex];
                    Math.Point upperPosition = upperVertex.Point;
                    Math.Point upperNormal = Math.Point.Empty;
                    item.AddVertex(upperPosition, upperNormal);
                    sideIndex++;
                }
            }
            // Each quad is top i, bottom i, bottom i+1, top i+1. Example with baseIndex 18: the
            // first call is 19, 18, 20, 21.
            if (pointsLeftCount > 0)
            {
                int index = baseIndex + 2;
                int remain = pointsLeftCount - 1;
                while (remain-- > 0)
                {
                    item.AddTriangle((short)(index - 1), (short)(index - 2), (short)index, (short)(index + 1));
                    index += 2;
                }
            }
            baseIndex = item.VertexCount;
            // The right wall reads the same bottom-top pairs, starting pointsLeftCount into each
            // block.
            if (pointsRightCount > 0)
            {
                int sideIndex = baseVertexTopIndex + pointsLeftCount;
                int offset = baseVertexBottomIndex - baseVertexTopIndex;
                int remain = pointsRightCount;
                while (remain-- > 0)
                {
                    Vertex lowerVertex = mesh.Vertexs[sideIndex + offset];
                    Math.Point lowerPosition = lowerVertex.Point;
                    Math.Point lowerNormal = Math.Point.Empty;
                    item.AddVertex(lowerPosition, lowerNormal);
                    Vertex upperVertex = mesh.Vertexs[sideIndex];
                    Math.Point upperPosition = upperVertex.Point;
                    Math.Point upperNormal = Math.Point.Empty;
                    item.AddVertex(upperPosition, upperNormal);
                    sideIndex++;
                }
            }
            // Right wall quads run bottom i, top i, top i+1, bottom i+1, the opposite order from
            // the left wall. Example with baseIndex 28: the first call is 28, 29, 31, 30. A single
            // right point gives no quad.
            int rightQuadCount = pointsRightCount - 1;
            if (rightQuadCount > 0)
            {
                int index = baseIndex + 3;
                int remain = rightQuadCount;
                while (remain-- > 0)
                {
                    item.AddTriangle((short)(index - 3), (short)(index - 2), (short)index, (short)(index - 1));
                    index += 2;
                }
            }
        }

        /// <summary>
        /// Ｔ分岐管
        /// </summary>
        /// <param name="right">true = 右 , false = 左</param> 
        /// <param name="shapeOfLower">本体下形状の矩形</param> 
        /// <param name="centerOfBranch">枝管中心座標</param> 
        /// <param name="widthOfBranch">枝管横幅</param> 
        /// <param name="typeOfBranch">枝管曲がり種類</param> 
        /// <param name="pointOfBranchLower">枝管下座標</param> 
        /// <param name="pointOfBranchUpper">枝管上座標</param> 
        /// <param name="radiusOfBranch">枝管側面接続部半径</param> 
        /// <param name="cutXOfBranch">枝管長</param> 
        /// <param name="cutZOfBranch">枝管高</param> 
        public static void CalcTjointCornerSize(bool right, Math.Rectangle shapeOfLower, Math.Point centerOfBranch, double widthOfBranch, DuctPartsCreator.ElbowTypeFlag typeOfBranch, ref Math.Point pointOfBranchLower, ref Math.Point pointOfBranchUpper, ref double radiusOfBranch, ref double cutXOfBranch, ref double cutZOfBranch)
        {
            Math.Point vector = shapeOfLower.Vector;
            Math.Point normal = shapeOfLower.Normal;
            double distanceX;
            double distanceZ;
            // distanceX is measured from the lower frame's right edge along vector, or from its
            // left edge along the negated vector; distanceZ runs from the lower center to the
            // branch's near face along normal. Both bound the sizes below.
            if (right)
            {
                distanceX = Math.Point.Valvavan(centerOfBranch - shapeOfLower.Right, vector);
                distanceZ = Math.Point.Valvavan(centerOfBranch - normal * widthOfBranch * 0.5 - shapeOfLower.Center, normal);
            }
            else
            {
                distanceX = Math.Point.Valvavan(centerOfBranch - shapeOfLower.Left, -vector);
                distanceZ = Math.Point.Valvavan(centerOfBranch - normal * widthOfBranch * 0.5 - shapeOfLower.Center, normal);
            }
            // Each size is replaced by its limit when it is zero, negative or over the limit, so 0
            // asks for the largest size. Example: distanceX 300 and distanceZ 120, with radius 0,
            // cutX 500 and cutZ 80, give radius 120 and cutX 300, and cutZ stays 80.
            double maxRadius = System.Math.Min(distanceX, distanceZ);
            double size = radiusOfBranch;
            if (size <= 0.0 || size > maxRadius)
            {
                radiusOfBranch = maxRadius;
            }
            size = cutXOfBranch;
            if (size <= 0.0 || size > distanceX)
            {
                cutXOfBranch = distanceX;
            }
            size = cutZOfBranch;
            if (size <= 0.0 || size > distanceZ)
            {
                cutZOfBranch = distanceZ;
            }
            // The lower point is set back along normal from the branch's near face by the clamped
            // radius (Elbow), by cutZ (Straight) or not at all (Corner); for these types the upper
            // point is the far face. Any other type leaves both points as the caller passed them.
            // Example Elbow with width 200 and radius 120: lower is 220 back along normal, upper
            // 100 forward.
            if (typeOfBranch == DuctPartsCreator.ElbowTypeFlag.Elbow)
            {
                pointOfBranchLower = centerOfBranch - normal * (widthOfBranch * 0.5 + radiusOfBranch);
                pointOfBranchUpper = centerOfBranch + normal * widthOfBranch * 0.5;
            }
            else if (typeOfBranch == DuctPartsCreator.ElbowTypeFlag.Straight)
            {
                pointOfBranchLower = centerOfBranch - normal * (widthOfBranch * 0.5 + cutZOfBranch);
                pointOfBranchUpper = centerOfBranch + normal * widthOfBranch * 0.5;
            }
            else if (typeOfBranch == DuctPartsCreator.ElbowTypeFlag.Corner)
            {
                pointOfBranchLower = centerOfBranch - normal * widthOfBranch * 0.5;
                pointOfBranchUpper = centerOfBranch + normal * widthOfBranch * 0.5;
            }
            // Each point is then moved along vector by its own Valvavan against vector, measured
            // from the frame's right edge, or from the left edge with the negated vector on the
            // left side.
            if (right)
            {
                pointOfBranchLower -= vector * Math.Point.Valvavan(pointOfBranchLower - shapeOfLower.Right, vector);
                pointOfBranchUpper -= vector * Math.Point.Valvavan(pointOfBranchUpper - shapeOfLower.Right, vector);
            }
            else
            {
                pointOfBranchLower += vector * Math.Point.Valvavan(pointOfBranchLower - shapeOfLower.Left, -vector);
                pointOfBranchUpper += vector * Math.Point.Valvavan(pointOfBranchUpper - shapeOfLower.Left, -vector);
            }
            // Finally both points are moved along YVector by the branch center's Valvavan offset
            // from the lower center.
            double offsetY = Math.Point.Valvavan(centerOfBranch - shapeOfLower.Center, shapeOfLower.YVector);
            pointOfBranchLower -= shapeOfLower.YVector * offsetY;
            pointOfBranchUpper -= shapeOfLower.YVector * offsetY;
        }

        /// <summary>
        /// Ｔ分岐管の本体箱域
        /// </summary>
        /// <param name="shapeOfLower">本体下形状の矩形</param> 
        /// <param name="centerOfUpper">本体上フレーム中心座標</param> 
        /// <param name="widthOfUpper">本体上横幅</param> 
        /// <param name="heightOfUpper">本体上縦幅</param> 
        /// <param name="centerOfBranch">枝管中心座標</param> 
        /// <param name="widthOfBranch">枝管横幅</param> 
        /// <param name="heightOfBranch">枝管縦幅</param> 
        public static Box GetTjointBoxOfMain(Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch)
        {
            Math.Point vector = shapeOfLower.Vector;
            Math.Point normal = shapeOfLower.Normal;
            // The third axis comes from Cross of normal and vector, made unit length; the box's
            // height is measured along it.
            Math.Point crossVector = Math.Point.Cross(normal, vector);
            Math.Point unitVector = crossVector.UnitVector();
            // The X extent takes the smaller and larger of the lower frame's and upper frame's
            // edges, each as a Valvavan against vector from the lower center; the upper edges are
            // its center plus or minus half widthOfUpper.
            Math.Point leftOffset = shapeOfLower.Left - shapeOfLower.Center;
            double leftOfLower = Math.Point.Valvavan(leftOffset, vector);
            Math.Point upperLeftPoint = centerOfUpper - vector * widthOfUpper * 0.5;
            double leftOfUpper = Math.Point.Valvavan(upperLeftPoint - shapeOfLower.Center, vector);
            double minX = System.Math.Min(leftOfLower, leftOfUpper);
            Math.Point rightOffset = shapeOfLower.Right - shapeOfLower.Center;
            double rightOfLower = Math.Point.Valvavan(rightOffset, vector);
            Math.Point upperRightPoint = centerOfUpper + vector * widthOfUpper * 0.5;
            double rightOfUpper = Math.Point.Valvavan(upperRightPoint - shapeOfLower.Center, vector);
            double maxX = System.Math.Max(rightOfLower, rightOfUpper);
            // The Y extent covers the lower frame, the upper frame and the branch along
            // unitVector, using half of heightOfUpper and half of heightOfBranch around their
            // centers.
            Math.Point bottomOffset = shapeOfLower.Bottom - shapeOfLower.Center;
            double bottomOfLower = Math.Point.Valvavan(bottomOffset, unitVector);
            Math.Point upperBottomPoint = centerOfUpper - unitVector * heightOfUpper * 0.5;
            double bottomOfUpper = Math.Point.Valvavan(upperBottomPoint - shapeOfLower.Center, unitVector);
            Math.Point branchBottomPoint = centerOfBranch - unitVector * heightOfBranch * 0.5;
            double bottomOfBranch = Math.Point.Valvavan(branchBottomPoint - shapeOfLower.Center, unitVector);
            double minY = System.Math.Min(System.Math.Min(bottomOfLower, bottomOfUpper), bottomOfBranch);
            Math.Point topOffset = shapeOfLower.Top - shapeOfLower.Center;
            double topOfLower = Math.Point.Valvavan(topOffset, unitVector);
            Math.Point upperTopPoint = centerOfUpper + unitVector * heightOfUpper * 0.5;
            double topOfUpper = Math.Point.Valvavan(upperTopPoint - shapeOfLower.Center, unitVector);
            Math.Point branchTopPoint = centerOfBranch + unitVector * heightOfBranch * 0.5;
            double topOfBranch = Math.Point.Valvavan(branchTopPoint - shapeOfLower.Center, unitVector);
            double maxY = System.Math.Max(System.Math.Max(topOfLower, topOfUpper), topOfBranch);
            // The front and back faces of the branch lie half widthOfBranch either side of its
            // center along normal, so Depth comes from the branch width alone.
            Math.Point frontOffset = normal * widthOfBranch * 0.5;
            Math.Point branchFront = centerOfBranch - frontOffset;
            Math.Point backOffset = normal * widthOfBranch * 0.5;
            Math.Point branchBack = centerOfBranch + backOffset;
            Box result = default(Box);
            result.Width = maxX - minX;
            result.Height = maxY - minY;
            Math.Point depthVector = branchBack - branchFront;
            result.Depth = Math.Point.Valvavan(depthVector, normal);
            Math.Point branchOffset = branchFront - shapeOfLower.Center;
            Math.Point depthOffset = normal * Math.Point.Valvavan(branchOffset, normal);
            // The center moves from the lower center to the midpoints of both extents. For
            // example, minX -400 and maxX 500 give Width 900 and a shift of 50 along vector. Along
            // normal the center moves to the branch front face's offset, not to the branch center.
            Math.Point heightOffset = unitVector * (maxY + minY) * 0.5;
            Math.Point widthOffset = vector * (maxX + minX) * 0.5;
            Math.Point centerAlongWidth = shapeOfLower.Center + widthOffset;
            Math.Point centerAlongHeight = centerAlongWidth + heightOffset;
            Math.Point center = centerAlongHeight + depthOffset;
            result.Center = center;
            result.Vector = shapeOfLower.Vector;
            result.Normal = shapeOfLower.Normal;
            return result;
        }
    }
}
