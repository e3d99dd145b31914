/*
 * Builds duct elbow and S-curve geometry, and all of its members are static and share no fields.
 * The public elbow entry points align the start section's axes with the end section, then pass the
 * work to AddMeshElbow_Detail. AddShadingItemsElbow turns an elbow mesh, stored as rings of eight
 * vertices, into shading vertices, optional edge lines and triangle strips, and links the rings in
 * the order 0, 1, 4, 5 … last, 3, 2. GetScurveParametersArcs solves a quadratic in the tangent of
 * half the sweep to place the lower and upper arcs of an S-curve. The remaining helpers pick a
 * division count, spread division points from one arc onto other arcs, lines or planes, and insert
 * an extra ridgeline point.
 */
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Ductファブリケーション作成用クラス
    /// </summary>
    public partial class DuctPartsCreator
    {
        /// <summary>
        /// 曲りのメッシュを作成します。
        /// </summary>
        /// <param name="mesh">メッシュ</param>
        /// <param name="divideSetting">分割設定</param>
        /// <param name="shapeOfStart">開始矩形</param>
        /// <param name="shapeOfEnd">終了矩形</param>
        /// <param name="radiusOfInside">曲りの内側のR</param>
        /// <param name="radiusOfOutside">曲りの外側のR</param>
        public static void AddMeshElbow(Math.Mesh mesh, DivideSetting divideSetting,
                                        Math.Rectangle shapeOfStart, Math.Rectangle shapeOfEnd,
                                        double radiusOfInside, double radiusOfOutside)
        {
            // The ref starts as null, and whatever the detailed overload stores into it is dropped
            // when this method returns.
            PointArray pointArray = null;
            AddMeshElbow(mesh, divideSetting, shapeOfStart, shapeOfEnd, radiusOfInside, radiusOfOutside, ref pointArray);
        }


        /// <summary>
        /// 曲りのメッシュを作成します。
        /// </summary>
        /// <param name="mesh">メッシュ</param>
        /// <param name="divideSetting">分割設定</param>
        /// <param name="shapeOfStart">開始矩形</param>
        /// <param name="shapeOfEnd">終了矩形</param>
        /// <param name="radiusOfInside">曲りの内側のR</param>
        /// <param name="radiusOfOutside">曲りの外側のR</param>
        /// <param name="ridgeArcOfOutSidePoints">外側線の分割点リスト</param>
        public static Math.Arc AddMeshElbow(Math.Mesh mesh, DivideSetting divideSetting,
                                       Math.Rectangle shapeOfStart, Math.Rectangle shapeOfEnd,
                                       double radiusOfInside, double radiusOfOutside, ref PointArray ridgeArcOfOutSidePoints)
        {
            bool swapAxes;
            Math.Point vectorY;
            Math.Point vectorYOfStart;
            double width;
            Math.Point vectorYOfEnd;
            Math.Arc arc;
            arc = new Math.Arc();
            vectorYOfEnd = shapeOfEnd.YVector;
            vectorYOfStart = shapeOfStart.YVector;
            // When the two sections' Y axes differ, the elbow turns about a different side of the
            // start section, so that section must be turned a quarter turn first.
            swapAxes = !vectorYOfStart.IsNear(vectorYOfEnd);
            if (swapAxes)
            {
                // Width and height are swapped, and the start section's X axis is set to its Y
                // vector read after the swap, so that section's orientation matches the end
                // section before meshing.
                width = shapeOfStart.Width;
                shapeOfStart.Width = shapeOfStart.Height;
                shapeOfStart.Height = width;
                vectorY = shapeOfStart.YVector;
                shapeOfStart.Vector = vectorY;
            }
            // The two zero arguments and the fresh Arc go to the detail routine, which fills arc
            // and the ridge point list through ref.
            AddMeshElbow_Detail(mesh, divideSetting, swapAxes, shapeOfStart, shapeOfEnd, radiusOfInside, radiusOfOutside, 0d, 0d, ref arc, ref ridgeArcOfOutSidePoints);
            return arc;
        }


        /// <summary>
        /// シェーディングを作成する
        /// </summary>
        /// <param name="shadingEntity">形状物</param>
        /// <param name="createSettings">シェーディング設定</param>
        /// <param name="mesh">メッシュ</param>
        /// <param name="item">シェーディングアイテム</param>
        public static void AddShadingItemsElbow(ShadingEntity shadingEntity, ShadingCreateSettings createSettings,
                                                Math.Mesh mesh, ShadingItem item)
        {
            DivideSetting divideSetting = ValleLia.Application.ShadingSettings.DivideSetting;
            int ringIndex, triangleOffset, ringStart;
            int vertexCount = item.VertexCount;
            // The mesh is read as consecutive rings of eight vertices, and any leftover vertices
            // past a multiple of eight are ignored. An empty mesh adds nothing.
            int ringCount = mesh.Vertexs.Count / 8;
            if (ringCount <= 0)
            {
                return;
            }
            ringIndex = 0;
            for (; ; )
            {
                // Each ring adds 12 item vertices (4 triangles × 3), so ring r starts at item
                // index vertexCount + r*12. Every strip and line index below relies on this.
                ringStart = ringIndex * 8;
                triangleOffset = 0;
                int step = 2;
                do
                {
                    // With step at 2, 4, 6 and 8, the triangles use ring vertices (0,1,2),
                    // (2,3,4), (4,5,6) and (6,7,0). The modulo wraps the last triangle back to
                    // vertex 0.
                    int firstVertex = (step - 2) % 8 + ringStart;
                    int midVertex = (step - 1) % 8 + ringStart;
                    int lastVertex = step % 8 + ringStart;
                    Math.Point normal = Math.Point.Empty;
                    // Only rings 0 and 2 get a normal. It points from the vertex four places past
                    // the middle vertex toward that middle vertex (for step 2, from vertex 5 to
                    // vertex 1). All other rings use Point.Empty.
                    if (ringIndex == 0 || ringIndex == 2)
                    {
                        PointF pointF = mesh.Vertexs[(step + 3) % 8 + ringStart].Point;
                        PointF vector = mesh.Vertexs[midVertex].Point - pointF;
                        normal = vector;
                        normal = normal.UnitVector();
                    }
                    Math.Point point = mesh.Vertexs[firstVertex].Point;
                    item.AddVertex(point, normal);
                    Math.Point point2 = mesh.Vertexs[midVertex].Point;
                    item.AddVertex(point2, normal);
                    Math.Point point3 = mesh.Vertexs[lastVertex].Point;
                    item.AddVertex(point3, normal);
                    // Edge lines are drawn only when the material asks for them, and never from
                    // the last ring, because it has no successor.
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && ringIndex + 1 < ringCount)
                    {
                        // lineStart is the item index of this triangle's first vertex, which is an
                        // even ring vertex. The line joins it to the same vertex in the linked
                        // ring.
                        int lineStart = ringIndex * 12 + triangleOffset + vertexCount;
                        int lineEnd;
                        // Ring 1 links to ring 4 (+36), ring 3 links to the last ring (ring
                        // ringCount-1), and every other ring links to the next one. This matches
                        // the strip order used below.
                        if (ringIndex == 1)
                        {
                            lineEnd = lineStart + 36;
                        }
                        else if (ringIndex == 3)
                        {
                            // Example: with ringCount 7, lineEnd = 3*12 + lineStart, which is 36
                            // items past ring 3, so ring 6, the last ring.
                            lineEnd = (ringCount - 4) * 12 + lineStart;
                        }
                        else
                        {
                            lineEnd = lineStart + 12;
                        }
                        // Indices are narrowed to short, so item vertex indices are assumed to
                        // stay within the short range.
                        item.AddLine((short)lineStart, (short)lineEnd);
                    }
                    step += 2;
                    triangleOffset += 3;
                } while (step < 10);
                if (++ringIndex >= ringCount)
                {
                    break;
                }
            }
            int secondRingStart = vertexCount + 12;
            // These four fixed strips join ring 0 to 1, ring 3 to 2, ring 1 to 4, and the last
            // ring to ring 3. Each pair uses 12 vertices with stride 3.
            item.AddTriangleStrip((short)vertexCount, (short)secondRingStart, 12, 3);
            int fourthRingStart = vertexCount + 36;
            item.AddTriangleStrip((short)fourthRingStart, (short)(vertexCount + 24), 12, 3);
            item.AddTriangleStrip((short)secondRingStart, (short)(vertexCount + 48), 12, 3);
            item.AddTriangleStrip((short)(ringCount * 12 + vertexCount - 12), (short)fourthRingStart, 12, 3);
            // Rings 0–4 are already joined, so ringCount-5 strips remain, chaining ring 4 to 5, 5
            // to 6, and so on up to the last ring. Example: ringCount 7 gives 2 strips (4→5, 5→6).
            // The loop runs only for six or more rings.
            int remainingStrips = mesh.Vertexs.Count / 8 - 1 - 4;
            if (0 >= remainingStrips)
            {
                return;
            }
            int stripStart = vertexCount + 48;
            uint stripsLeft = (uint)remainingStrips;
            do
            {
                int nextStripStart = stripStart + 12;
                item.AddTriangleStrip((short)stripStart, (short)nextStripStart, 12, 3);
                stripStart = nextStripStart;
                stripsLeft--;
            } while (stripsLeft > 0u);
        }


        /// <summary>
        /// S曲がりのパラメータを円弧の位置指定により演算します。
        /// </summary>
        /// <param name="vertical">垂直ならtrue</param>
        /// <param name="right">true:右 false:左</param>
        /// <param name="shapeOfLower">下側の断面</param>
        /// <param name="centerOfUpper">上側の断面の中心点</param>
        /// <param name="widthOfUpper">上の断面の幅</param>
        /// <param name="heightOfUpper">上の断面の高さ</param>
        /// <param name="curvature">曲率</param>
        /// <param name="straightOfLower">下の断面からの直線距離</param>
        /// <param name="straightOfUpper">上の断面からの直線距離</param>
        /// <param name="arcOfLower">求める下側のアーク</param>
        /// <param name="arcOfUpper">求める上側のアーク</param>
        /// <param name="okflag">演算に失敗したらfalseを格納する</param>
        /// <param name="autoCalcCurvature">曲率を自動で演算するフラグ(trueならば演算する)</param>
        /// <returns>true:成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool GetScurveParametersArcs([MarshalAs(UnmanagedType.U1)] bool vertical, [MarshalAs(UnmanagedType.U1)] bool right, Math.Rectangle shapeOfLower,
                                                    Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double curvature,
                                                    double straightOfLower, double straightOfUpper, ref Math.Arc arcOfLower, ref Math.Arc arcOfUpper, ref bool okflag, [MarshalAs(UnmanagedType.U1)] bool autoCalcCurvature)
        {
            // Valvavan of the offset between the centers and the lower section's normal. It is
            // later reduced by both straight lengths to give the span left for the two arcs.
            double axialDistance = Math.Point.Valvavan(centerOfUpper - shapeOfLower.Center, shapeOfLower.Normal);
            // Both working rectangles start as the lower section. The upper one takes the upper
            // center and size but keeps the lower section's axes.
            Math.Rectangle shapeOfLower1 = shapeOfLower;
            Math.Rectangle shapeOfUpper = shapeOfLower;
            shapeOfUpper.Center = centerOfUpper;
            shapeOfUpper.Width = widthOfUpper;
            shapeOfUpper.Height = heightOfUpper;
            // The larger section is cut down to the smaller size and its center shifted by half
            // the difference, toward + when right and toward − when left, so that both sections
            // share the edge on that side. Example: lower height 400 and upper 300 give lower1
            // height 300, shifted 50 along YVector.
            if (vertical)
            {
                double height = shapeOfLower1.Height;
                if (height > heightOfUpper)
                {
                    double height2 = (height - heightOfUpper) * 0.5;
                    shapeOfLower1.Height = heightOfUpper;
                    if (right)
                    {
                        Math.Point item1 = shapeOfLower1.YVector * height2;
                        shapeOfLower1.Center = shapeOfLower1.Center + item1;
                    }
                    else
                    {
                        Math.Point point2 = shapeOfLower1.YVector * height2;
                        shapeOfLower1.Center = shapeOfLower1.Center - point2;
                    }
                }
                else
                {
                    double width = (heightOfUpper - height) * 0.5;
                    shapeOfUpper.Height = height;
                    if (right)
                    {
                        Math.Point point1 = shapeOfUpper.YVector * width;
                        shapeOfUpper.Center = shapeOfUpper.Center + point1;
                    }
                    else
                    {
                        Math.Point point = shapeOfUpper.YVector * width;
                        shapeOfUpper.Center = shapeOfUpper.Center - point;
                    }
                }
            }
            else
            {
                // In the horizontal case the same equalizing is done on width along Vector instead
                // of height along YVector.
                double width2 = shapeOfLower1.Width;
                double upperWidth = shapeOfUpper.Width;
                if (width2 > upperWidth)
                {
                    double widthShift = (width2 - upperWidth) * 0.5;
                    shapeOfLower1.Width = upperWidth;
                    if (right)
                    {
                        Math.Point point8 = shapeOfLower1.Vector * widthShift;
                        shapeOfLower1.Center = shapeOfLower1.Center + point8;
                    }
                    else
                    {
                        Math.Point point7 = shapeOfLower1.Vector * widthShift;
                        shapeOfLower1.Center = shapeOfLower1.Center - point7;
                    }
                }
                else
                {
                    double widthShiftUpper = (upperWidth - width2) * 0.5;
                    shapeOfUpper.Width = width2;
                    if (right)
                    {
                        Math.Point point6 = shapeOfUpper.Vector * widthShiftUpper;
                        shapeOfUpper.Center = shapeOfUpper.Center + point6;
                    }
                    else
                    {
                        Math.Point point5 = shapeOfUpper.Vector * widthShiftUpper;
                        shapeOfUpper.Center = shapeOfUpper.Center - point5;
                    }
                }
            }
            // This is the span along the normal left after both straight runs. It becomes quadB =
            // 2*span in the tan-half-angle quadratic.
            double height3 = axialDistance - straightOfLower - straightOfUpper;
            double height4;
            double lowerSize;
            double upperSize;
            Math.Point item;
            // height4 is the equalized (smaller) section size across the bend plane, lowerSize and
            // upperSize are the original sizes, and item is the axis along which the two sections
            // are offset.
            if (vertical)
            {
                height4 = shapeOfLower1.Height;
                lowerSize = shapeOfLower.Height;
                upperSize = heightOfUpper;
                item = shapeOfLower.YVector;
            }
            else
            {
                height4 = shapeOfLower1.Width;
                lowerSize = shapeOfLower.Width;
                upperSize = widthOfUpper;
                item = shapeOfLower.Vector;
            }
            Math.Point point4;
            // point4 is the third axis, perpendicular to both item and the lower normal. The arcs
            // use it as their normal, and any center offset along it is removed at the end.
            if (vertical)
            {
                point4 = -shapeOfLower.Vector;
            }
            else
            {
                point4 = shapeOfLower.YVector;
            }
            Math.Point vectorX = shapeOfLower.Normal;
            Math.Point negativeItem = -item;
            Math.Point pointY = shapeOfUpper.Center - shapeOfLower1.Center;
            // tangentDistance is the lateral offset between the equalized centers along −item. Its
            // sign later chooses which way each arc opens.
            double tangentDistance = pointY.ComponentsOfVector(negativeItem);
            // With no lateral offset there is nothing to bend around, so the method returns false
            // and leaves okflag unchanged.
            if (Calc.IsNearZero(tangentDistance))
            {
                return false;
            }
            double rad = System.Math.Abs(tangentDistance);
            // The quadratic is quadA·t² + quadB·t + quadC = 0 with t = tan(sweep/2), quadB =
            // 2·span and quadC = −|offset|.
            double quadB = height3 * 2.0;
            double quadC = -rad;
            double curvatureFactor;
            // In auto mode the curvature argument is ignored and the factor starts at its 0.5
            // minimum.
            if (autoCalcCurvature)
            {
                curvatureFactor = 0.5;
            }
            else
            {
                curvatureFactor = curvature;
            }
            double quadBSquared = quadB * quadB;
            // The upper limit on the factor is ((quadB²/(4·rad) + rad)/(upperSize+lowerSize))/2 −
            // 0.001. Example: span 1000, offset 500, sizes 300+300 give (2000+500)/600/2 − 0.001 ≈
            // 2.0823.
            double maxCurvature = -((quadBSquared / (quadC * 4.0) - rad) / (upperSize + lowerSize)) * 0.5 - 0.001;
            // A zero factor, or one above the limit, is replaced by the limit.
            if (curvatureFactor == 0.0 || curvatureFactor > maxCurvature)
            {
                curvatureFactor = maxCurvature;
            }
            // The factor is never below 0.5. At 0.5 the centerline radius equals half the section
            // size, so the inner arc radius is zero.
            if (curvatureFactor < 0.5)
            {
                curvatureFactor = 0.5;
            }
            // Example: rad 500, factor 0.5, height4 300 give quadA = 500 − 600 = −100.
            double quadA = rad - curvatureFactor * 2.0 * height4 * 2.0;
            if (Calc.IsNearZero(quadA))
            {
                okflag = false;
                return false;
            }
            // Continuing the example: 2000² − 4·(−100)·(−500) = 3,800,000. A negative discriminant
            // means no real sweep exists, so the method fails and sets okflag false.
            double discriminant = quadBSquared - quadA * 4.0 * quadC;
            if (discriminant < 0.0)
            {
                okflag = false;
                return false;
            }
            // Root for tan(angle/2), so sweepRad is the full sweep angle in radians.
            double tanHalf = (System.Math.Sqrt(discriminant) - quadB) / (quadA * 2.0);
            double sweepRad = System.Math.Atan(tanHalf) * 2.0;
            // A sweep of zero or 180° is rejected, and so is one over 90°, unless the curvature
            // argument is zero. In that case the sweep is fixed at 90° and the factor is
            // recomputed.
            if (Calc.IsNearZero(System.Math.Sin(sweepRad)) || Angle.ToDegree(sweepRad) > 90.0)
            {
                if (curvature != 0.0 || !(Angle.ToDegree(sweepRad) > 90.0))
                {
                    okflag = false;
                    return false;
                }
                // Because quadC + rad is zero, this reduces to quadB/(4·height4). If that is still
                // below 0.5, the forced 90° solution also fails.
                curvatureFactor = (quadC + rad + quadB) / (height4 * 4.0);
                sweepRad = 1.5707963267948966;
                if (curvatureFactor < 0.5)
                {
                    okflag = false;
                    return false;
                }
            }
            // The centerline radius of each arc is the factor times that section's original size
            // in the bend direction.
            double lowerCenterRadius = curvatureFactor * lowerSize;
            double upperCenterRadius = curvatureFactor * upperSize;
            pointY = shapeOfUpper.Center - shapeOfLower1.Center;
            // planeOffset is the center offset along point4. It is subtracted from the upper
            // anchor so both arcs lie in the lower section's bend plane.
            double planeOffset = pointY.ComponentsOfVector(point4);
            // The lower arc opens toward the upper section. Its start vector and normal flip with
            // the sign of the lateral offset, and the upper arc below gets the opposite pair.
            if (tangentDistance >= 0.0)
            {
                arcOfLower.Vector = item;
                arcOfLower.Normal = -point4;
            }
            else
            {
                arcOfLower.Vector = -item;
                arcOfLower.Normal = point4;
            }
            // When the offset sign and the side agree, the lower arc follows the outer edge (half
            // size + centerline radius). Otherwise it follows the inner edge (centerline radius −
            // half size). The upper arc takes the opposite choice.
            if (tangentDistance >= 0.0 && right || tangentDistance < 0.0 && !right)
            {
                if (vertical)
                {
                    arcOfLower.Radius = shapeOfLower.Height * 0.5 + lowerCenterRadius;
                }
                else
                {
                    arcOfLower.Radius = shapeOfLower.Width * 0.5 + lowerCenterRadius;
                }
            }
            else if (vertical)
            {
                arcOfLower.Radius = lowerCenterRadius - shapeOfLower.Height * 0.5;
            }
            else
            {
                arcOfLower.Radius = lowerCenterRadius - shapeOfLower.Width * 0.5;
            }
            // In auto mode a negative radius is made positive and a near-zero one becomes 0.001,
            // so the arc never degenerates to a point. Example: size 400 at factor 0.5 gives 200 −
            // 200 = 0 → 0.001.
            if (autoCalcCurvature)
            {
                double lowerRadius = System.Math.Abs(arcOfLower.Radius);
                arcOfLower.Radius = lowerRadius;
                if (Calc.IsNearZero(lowerRadius))
                {
                    arcOfLower.Radius = 0.001;
                }
            }
            // The anchor is the lower section's edge on the chosen side: Top or Bottom when
            // vertical, Right or Left otherwise.
            Math.Point s = new Math.Point();
            if (right)
            {
                if (vertical)
                {
                    s = shapeOfLower.Top;
                }
                else
                {
                    s = shapeOfLower.Right;
                }
            }
            else if (vertical)
            {
                s = shapeOfLower.Bottom;
            }
            else
            {
                s = shapeOfLower.Left;
            }
            Math.Point radiusVector = arcOfLower.Vector * arcOfLower.Radius;
            Math.Point vector3 = vectorX * straightOfLower;
            // The lower center sits straightOfLower along the normal past that edge, then one
            // radius back along the arc's start vector, so that the arc starts on the edge line.
            Math.Point point10 = s + vector3 - radiusVector;
            arcOfLower.Center = point10;
            // The lower arc sweeps from 0 by the solved angle. The upper arc runs from −angle to
            // 0, so the two bends mirror each other.
            arcOfLower.StartAngle = 0.0;
            arcOfLower.SweepAngle = Angle.ToDegree(sweepRad);
            if (tangentDistance >= 0.0)
            {
                arcOfUpper.Vector = -item;
                arcOfUpper.Normal = point4;
            }
            else
            {
                arcOfUpper.Vector = item;
                arcOfUpper.Normal = -point4;
            }
            if (tangentDistance >= 0.0 && right || tangentDistance < 0.0 && !right)
            {
                if (vertical)
                {
                    arcOfUpper.Radius = upperCenterRadius - heightOfUpper * 0.5;
                }
                else
                {
                    arcOfUpper.Radius = upperCenterRadius - widthOfUpper * 0.5;
                }
            }
            else if (vertical)
            {
                arcOfUpper.Radius = heightOfUpper * 0.5 + upperCenterRadius;
            }
            else
            {
                arcOfUpper.Radius = widthOfUpper * 0.5 + upperCenterRadius;
            }
            if (autoCalcCurvature)
            {
                double upperRadius = System.Math.Abs(arcOfUpper.Radius);
                arcOfUpper.Radius = upperRadius;
                if (Calc.IsNearZero(upperRadius))
                {
                    arcOfUpper.Radius = 0.001;
                }
            }
            // The upper anchor is built from the original upper center and half the original upper
            // size, not from the equalized rectangle.
            Math.Point t = new Math.Point();
            if (right)
            {
                if (vertical)
                {
                    Math.Point offset = item * heightOfUpper * 0.5;
                    t = centerOfUpper + offset;
                }
                else
                {
                    Math.Point offset = item * widthOfUpper * 0.5;
                    t = centerOfUpper + offset;
                }
            }
            else if (vertical)
            {
                Math.Point offset = item * heightOfUpper * 0.5;
                t = centerOfUpper - offset;
            }
            else
            {
                Math.Point offset = item * widthOfUpper * 0.5;
                t = centerOfUpper - offset;
            }
            Math.Point shift = point4 * planeOffset;
            t = t - shift;
            Math.Point vector2 = arcOfUpper.Vector * arcOfUpper.Radius;
            vector3 = vectorX * straightOfUpper;
            // The upper center lies straightOfUpper back along the normal, then one radius back
            // along the upper arc's vector.
            Math.Point point11 = t - vector3 - vector2;
            arcOfUpper.Center = point11;
            arcOfUpper.StartAngle = -Angle.ToDegree(sweepRad);
            arcOfUpper.SweepAngle = Angle.ToDegree(sweepRad);
            // On success, okflag is never written, so the caller's value stays as it was.
            return true;
        }


        /// <summary>
        /// S曲がりのパラメータを円弧の位置指定により演算します。
        /// </summary>
        /// <param name="vertical">垂直ならtrue</param>
        /// <param name="right">true:右 false:左</param>
        /// <param name="shapeOfLower">下側の断面</param>
        /// <param name="centerOfUpper">上側の断面の中心点</param>
        /// <param name="widthOfUpper">上の断面の幅</param>
        /// <param name="heightOfUpper">上の断面の高さ</param>
        /// <param name="curvature">曲率</param>
        /// <param name="straightOfLower">下の断面からの直線距離</param>
        /// <param name="straightOfUpper">上の断面からの直線距離</param>
        /// <param name="arcOfLower">求める下側のアーク</param>
        /// <param name="arcOfUpper">求める上側のアーク</param>
        /// <param name="okflag">演算に失敗したらfalseを格納する</param>
        /// <returns>true:成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool GetScurveParametersArcs([MarshalAs(UnmanagedType.U1)] bool vertical, [MarshalAs(UnmanagedType.U1)] bool right, Math.Rectangle shapeOfLower,
                                                    Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double curvature,
                                                    double straightOfLower, double straightOfUpper, ref Math.Arc arcOfLower, ref Math.Arc arcOfUpper, ref bool okflag)
        {
            // Same as the full overload with automatic curvature off, so the curvature argument
            // and its 0.5 minimum and computed maximum apply.
            return GetScurveParametersArcs(vertical, right, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, curvature, straightOfLower, straightOfUpper,
                                           ref arcOfLower, ref arcOfUpper, ref okflag, false);
        }


        /// <summary>
        /// アークの演算設定での最大分割数を求める
        /// </summary>
        /// <param name="divideSetting">演算式設定</param>
        /// <param name="arcList">アークのリスト</param>
        /// <returns>最大分割数</returns>
        private static int GetMaxDivideCount(DivideSetting divideSetting, List<Math.Arc> arcList)
        {
            // Starts at 1, so an empty list, or arcs needing fewer divisions, still give one
            // division.
            int maxCount = 1;
            foreach (Math.Arc arc in arcList)
            {
                int divideCount = Calc.GetDivideCount(divideSetting, arc.SweepAngle, arc.Radius);
                // Keeps the largest count over all arcs, so every arc can be divided into the same
                // number of segments.
                maxCount = ((divideCount <= maxCount) ? maxCount : divideCount);
            }
            return maxCount;
        }


        /// <summary>
        /// 2つのArcから分割点を求める
        /// </summary>
        /// <param name="arc1">1つ目のアーク</param>
        /// <param name="arc2">2つ目のアーク</param>
        /// <param name="line">ライン</param>
        /// <param name="normal">法線方向</param>
        /// <param name="vector">ベクトル方向</param>
        /// <param name="divideCount">分割数</param>
        /// <returns>求めた点列</returns>
        private static PointArray DividePoints(Math.Arc arc1, Math.Arc arc2, Math.Line line, Math.Point normal, Math.Point vector, int divideCount)
        {
            Math.Point point;
            int projectStage = 0;
            PointArray pointArray2;
            PointArray pointArray = new PointArray();
            // point4 is the unit cross of normal and vector, the axis perpendicular to both.
            Math.Point v = Math.Point.Cross(normal, vector);
            Math.Point point4 = v.UnitVector();
            // The longer arc becomes the source that is divided, and the shorter one is the target
            // that points are projected onto.
            if (arc1.Length() < arc2.Length())
            {
                Math.Arc arc = arc1;
                arc1 = arc2;
                arc2 = arc;
            }
            // When the source arc's normal is not parallel to vector, points move along point4,
            // otherwise along vector.
            bool useCrossAxis = !arc1.Normal.IsParallel(vector);
            PointArray pointArray3 = new PointArray();
            pointArray3.Add(arc1.Divide(divideCount));
            point = useCrossAxis ? point4 : vector;
            foreach (Math.Point point5 in pointArray3)
            {
                Math.Point point6 = new Math.Point();
                Math.Point v2 = point5 + point;
                // Each division point is cast as a ray in the chosen direction against arc2. Only
                // the first crossing is used, and the point moves along that direction by the
                // Valvavan of the offset.
                pointArray2 = arc2.GetCrossPoint(point5, v2);
                // projectStage records whether arc2 has been hit. Before the first hit, points are
                // aligned with arc2's start, and after it, misses fall back to the line.
                if (pointArray2.Count != 0)
                {
                    Math.Point v3 = pointArray2[0] - point5;
                    Math.Point point7 = point * Math.Point.Valvavan(v3, point);
                    point6 = point5 + point7;
                    projectStage = 1;
                }
                else if (projectStage == 0)
                {
                    Math.Point v4 = arc2.S - point5;
                    Math.Point point8 = point * Math.Point.Valvavan(v4, point);
                    point6 = point5 + point8;
                    projectStage = 1;
                }
                else if (projectStage == 1)
                {
                    Math.Line line2 = new Math.Line();
                    Math.Point vector3 = point5 + point;
                    // If the ray does not cross the line either, point6 stays a default Point and
                    // is still added, so the output count always equals the source division count.
                    if (Math.Line.GetCrossPoint(line.S, line.E, point5, vector3, ref line2))
                    {
                        Math.Point v5 = line2.S - point5;
                        Math.Point point9 = point * Math.Point.Valvavan(v5, point);
                        point6 = point5 + point9;
                    }
                }
                pointArray.Add(point6);
            }
            return pointArray;
        }


        /// <summary>
        /// 4つのArcから分割点を求める
        /// </summary>
        /// <param name="arc1">1つ目のアーク</param>
        /// <param name="arc2">2つ目のアーク</param>
        /// <param name="arc3">3つ目のアーク</param>
        /// <param name="arc4">4つ目のアーク</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="vector">方向ベクトル</param>
        /// <param name="divideCount">分割数</param>
        /// <returns>求めた点列</returns>
        private static PointArray DividePoints(Math.Arc arc1, Math.Arc arc2, Math.Arc arc3, Math.Arc arc4, Math.Point normal, Math.Point vector, int divideCount)
        {
            Math.Point point;
            Math.Point v;
            PointArray pointArray2;
            PointArray pointArray3;
            int projectStage = 0;
            PointArray pointArray = new PointArray();
            // Same mapping as the two-arc overload, but the source is two arcs (arc1 then arc3)
            // and the targets are arc2, a bridge plane, then arc4.
            Math.Point v2 = Math.Point.Cross(normal, vector);
            Math.Point point4 = v2.UnitVector();
            // The pair with the greater total length becomes the source. Both pairs are swapped
            // together so that each source arc stays matched with its target.
            double firstPairLength = arc1.Length() + arc3.Length();
            if (firstPairLength < arc2.Length() + arc4.Length())
            {
                Math.Arc arc = arc1;
                arc1 = arc2;
                arc2 = arc;
                Math.Arc arc5 = arc3;
                arc3 = arc4;
                arc4 = arc5;
            }
            bool useCrossAxis = !arc1.Normal.IsParallel(vector);
            PointArray point3 = new PointArray();
            // Division points of arc1 come first and arc3's follow, giving one output point per
            // source point in that order.
            point3.Add(arc1.Divide(divideCount));
            point3.Add(arc3.Divide(divideCount));
            // point is the direction points move in, and v is the other in-plane axis, used to
            // build the bridge plane.
            if (useCrossAxis)
            {
                point = point4;
                v = vector;
            }
            else
            {
                point = vector;
                v = point4;
            }
            foreach (Math.Point point5 in point3)
            {
                Math.Point point6 = new Math.Point();
                Math.Point v3 = point5 + point;
                // A hit on arc2 sets projectStage to 1 at any time, even after arc4 has been
                // reached.
                pointArray2 = arc2.GetCrossPoint(point5, v3);
                if (pointArray2.Count != 0)
                {
                    Math.Point v4 = pointArray2[0] - point5;
                    Math.Point point7 = point * Math.Point.Valvavan(v4, point);
                    point6 = point5 + point7;
                    projectStage = 1;
                }
                else if (projectStage == 0)
                {
                    // Points before the first arc2 hit are aligned with arc2's start point.
                    Math.Point v5 = arc2.S - point5;
                    Math.Point point8 = point * Math.Point.Valvavan(v5, point);
                    point6 = point5 + point8;
                    projectStage = 1;
                }
                else
                {
                    // After the arc2 section, points project onto the plane bridging arc2's end
                    // and arc4's start until they pass arc4's start along normal; projectStage then becomes
                    // 2 and arc4 is used.
                    if (projectStage == 1)
                    {
                        Plane plane = new Plane();
                        Math.Point point9 = arc2.E;
                        plane.Point = point9;
                        // The bridge plane passes through arc2's end and holds both the bridge
                        // direction (arc4.S − arc2.E) and v.
                        Math.Point point10 = Math.Point.Cross(arc4.S - arc2.E, v);
                        Math.Point point11 = point10.UnitVector();
                        plane.Normal = point11;
                        point10 = plane.Project(point5, point);
                        // Depth along normal decides when a point has passed arc4's start. At that
                        // point stage 2 begins, and the same point falls through to the arc4 block
                        // in this iteration.
                        double bridgeDepth = Math.Point.Valvavan(arc4.S - arc2.E, normal);
                        double pointDepth = Math.Point.Valvavan(point10 - arc2.E, normal);
                        if (pointDepth < bridgeDepth)
                        {
                            Math.Point v6 = point10 - point5;
                            Math.Point point12 = point * Math.Point.Valvavan(v6, point);
                            point6 = point5 + point12;
                        }
                        else
                        {
                            projectStage = 2;
                        }
                    }
                    // Stage 2 means arc4 is near but not yet hit, so misses align with arc4's
                    // start. Stage 3 follows a hit, so misses align with arc4's end.
                    if (projectStage >= 2)
                    {
                        Math.Point vector3 = point5 + point;
                        pointArray3 = arc4.GetCrossPoint(point5, vector3);
                        if (pointArray3.Count != 0)
                        {
                            Math.Point v7 = pointArray3[0] - point5;
                            Math.Point point13 = point * Math.Point.Valvavan(v7, point);
                            point6 = point5 + point13;
                            projectStage = 3;
                        }
                        else if (projectStage == 2)
                        {
                            Math.Point v8 = arc4.S - point5;
                            Math.Point point14 = point * Math.Point.Valvavan(v8, point);
                            point6 = point5 + point14;
                        }
                        else
                        {
                            Math.Point v9 = arc4.E - point5;
                            Math.Point point15 = point * Math.Point.Valvavan(v9, point);
                            point6 = point5 + point15;
                        }
                    }
                }
                pointArray.Add(point6);
            }
            return pointArray;
        }


        /// <summary>
        /// 1つのArcから分割点を求める
        /// </summary>
        /// <param name="arc">基準弧</param>
        /// <param name="line">ライン</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="vector">方向ベクトル</param>
        /// <param name="divideCount">分割数</param>
        /// <returns>求めた点列</returns>
        private static PointArray DividePoints(Math.Arc arc, Math.Line line, Math.Point normal, Math.Point vector, int divideCount)
        {
            Math.Point v;
            Math.Point point;
            Math.Point item;
            // point4 is the unit cross of normal and vector, and one of the two is chosen as the
            // projection direction depending on the arc normal.
            Math.Point v2 = Math.Point.Cross(normal, vector);
            Math.Point point4 = v2.UnitVector();
            PointArray pointArray2 = new PointArray();
            // The choice is swapped compared with the arc overloads: v is the projection direction
            // and point lies in the plane.
            bool useCrossAxis = !arc.Normal.IsParallel(vector);
            PointArray pointArray = arc.Divide(divideCount);
            if (useCrossAxis)
            {
                v = point4;
                point = vector;
            }
            else
            {
                v = vector;
                point = point4;
            }
            // The plane passes through line.S with normal line.Vector × point, so it contains the
            // line and the in-plane axis.
            Plane plane = new Plane();
            plane.Point = line.S;
            Math.Point point3 = Math.Point.Cross(line.Vector, point);
            Math.Point point5 = point3.UnitVector();
            plane.Normal = point5;
            foreach (Math.Point point6 in pointArray)
            {
                // Each division point is projected onto that plane along v, giving one output
                // point per division point.
                item = plane.Project(point6, v);
                pointArray2.Add(item);
            }
            return pointArray2;
        }


        /// <summary>
        /// 2点間の分割点を求める
        /// </summary>
        /// <param name="line">2点間</param>
        /// <param name="divideCount">分割数</param>
        /// <returns>求めた点列</returns>
        private static PointArray DividePoints(Math.Line line, int divideCount)
        {
            PointArray pointArray = new PointArray();
            // Example: length 100 with divideCount 4 gives steps of 25 and 5 points. A divideCount
            // of 0 gives an infinite step, the loop does not run, and only S is returned.
            double stepLength = line.Length() / (double) divideCount;
            Math.Point point3 = line.S;
            pointArray.Add(point3);
            // Steps are taken along line.Vector, so the last point lands on E only when that
            // vector is a unit vector pointing from S to E.
            for (int i = divideCount; i > 0; i--)
            {
                Math.Point item = line.Vector * stepLength;
                point3 = point3 + item;
                pointArray.Add(point3);
            }
            return pointArray;
        }


        /// <summary>
        /// 点列を調整する
        /// </summary>
        /// <param name="isHead">始まりならtrue</param>
        /// <param name="pointArray">点列</param>
        /// <param name="vector">方向ベクトル</param>
        private static void AdjustPointsForRidgeline([MarshalAs(UnmanagedType.U1)] bool isHead, PointArray pointArray, Math.Point vector)
        {
            int count;
            Math.Point item;
            Math.Point item2;
            Math.Point pointInPlane;
            Math.Point point7;
            Math.Point intersectionPoint;
            // Null arrays and arrays with fewer than two points are left unchanged. Otherwise
            // exactly one point is inserted.
            if (pointArray != null && pointArray.Count >= 2)
            {
                if (isHead)
                {
                    // Head case: the midpoint of the first two points goes to Line.Project with
                    // the line from the first point along vector, and the result is inserted at
                    // index 1.
                    item = pointArray[1];
                    Math.Point v = pointArray[0];
                    v = v + item;
                    point7 = v / 2.0;
                    item2 = pointArray[0] + vector;
                    pointInPlane = Math.Line.Project(pointArray[0], item2, point7);
                    pointArray.Insert(1, pointInPlane);
                }
                else
                {
                    // Tail case: the midpoint of the last two points goes to Line.Project with the
                    // line from the last point along vector. The result is inserted just before
                    // the last point, so the last point stays at the end.
                    count = pointArray.Count;
                    Math.Point v2 = pointArray[count - 1] + pointArray[count - 2];
                    intersectionPoint = v2 / 2.0;
                    int index = count - 1;
                    v2 = pointArray[index] + vector;
                    pointInPlane = Math.Line.Project(pointArray[index], v2, intersectionPoint);
                    pointArray.Insert(index, pointInPlane);
                }
            }
        }
    }
}
