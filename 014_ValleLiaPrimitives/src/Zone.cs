/*
 * A Zone is stored as a closed 2D outline (vertexs) with a parallel list of corner radii
 * (maxRadius). The outline sits at Z = Height and is extruded upward by Depth.
 * GetDisplayRadiusList shrinks any radii that would overlap on short edges. GetPoints then
 * replaces rounded corners with divided arcs and returns the outline with a matching list of arc
 * flags. The mesh, drawing, shading and Explode2D paths each build a lower and an upper copy of
 * that outline and join them with side walls that follow the end indices from GetEndIndexOfLine.
 * Edit operations rebuild vertexs from transformed corner points and must keep maxRadius the same
 * length.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Color = System.Drawing.Color;

namespace ValleLia.Primitives
{
    /// <summary>
    /// モデルで使用するゾーン
    /// </summary>
    [Serializable]
    public class Zone : Primitive
    {
        /// <summary>
        /// Pen width and pattern are copied onto every outline, wall and boundary line item that
        /// the drawing and Explode2D paths create.
        /// </summary>
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// A value of 0 means no hatch. Any other value is looked up together with HatchPitch
        /// through Application.HatchStyles, and the hatch is skipped if that lookup returns null.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        /// <summary>
        /// Passed to GetDrawingHatchPenWidth to get the pen width of the hatch lines, separate from
        /// PenWidth.
        /// </summary>
        public short HatchWidth;
        /// <summary>
        /// The drawing and Explode2D paths get their pen color from this through
        /// CustomColors.GetPenColor. The shading path uses its ARGB value directly.
        /// </summary>
        public Color ZoneColor;
        /// <summary>
        /// The distance the upper outline is moved from the lower one along Z, or along the
        /// transformed Z axis in views. GetRange also uses it as the top of the range.
        /// </summary>
        public double Depth;
        /// <summary>
        /// The Z of the lower outline. The vertices hold only X and Y, so every 3D point gets its Z
        /// from this field.
        /// </summary>
        public double Height;
        /// <summary>
        /// Passed negated to Polyface.GetEndIndexOfLine, so false here passes true.
        /// </summary>
        public bool HideConnection;

        /// <summary>
        /// バウンダリ情報を返す
        /// </summary>        
        public override Box GetBoundingBox()
        {
            // Built from the corner points only, with arcs not divided, and the X axis as the
            // reference direction.
            return GetBoundingBox(GetPolyface(true));
        }


        /// <summary>
        /// 水平面としてのポリフェイスより座標境界線オブジェクトを取得する。
        /// </summary>
        /// <returns></returns>
        private Box GetBoundingBox(Polyface pf)
        {
            // 水平面であること
            Math.Rectangle rect = pf.GetRange();
            // Copies the plane, orientation, size and center of the polyface's range rectangle.
            // Depth is worked out below from the projected corners.
            Box loBox = new Box();
            loBox.Normal = rect.Normal;
            loBox.Vector = rect.Vector;
            loBox.Width = rect.Width;
            loBox.Height = rect.Height;
            loBox.Center = rect.Center;

            // ポリ面から天面、地面ラインの 4 頂点の境界BOXを作成し、作成したBOXの厚みをポリ面の厚みとして BOXを作成する
            Matrix mat = Matrix.ToPlane(loBox.Normal, loBox.Vector);
            // Each of the rectangle's four get_Edge points is projected along the rectangle normal
            // onto two planes: the plane through the base point (Z = Height) and the plane Depth
            // above it. The projections are then moved into the rectangle's plane coordinates by
            // mat, giving eight points.
            PointArray pointArray = new PointArray();
            Plane lowerFace = new Plane();
            Plane upperFace = new Plane();
            lowerFace.Point = GetBasePoint();
            lowerFace.Normal = Math.Point.ZVector;
            upperFace.Point = GetBasePoint() + (Math.Point.ZVector * Depth);
            upperFace.Normal = Math.Point.ZVector;
            for (int i = 0; i < 4; ++i)
            {
                Math.Point basePoint = rect.get_Edge(i);
                Math.Point lowerPoint = lowerFace.Project(basePoint, rect.Normal) * mat;
                pointArray.AddZSort(lowerPoint);
                Math.Point upperPoint = upperFace.Project(basePoint, rect.Normal) * mat;
                pointArray.AddZSort(upperPoint);
            }

            Math.Point bottomCenter = loBox.Center * mat;
            // The first and last entries of the Z-sorted array are taken as the lowest and highest
            // of the eight points, so Depth is their spread. Example: plane Z values of 0 for the
            // lower corners and 3 for the upper ones give Depth 3.
            Math.Point bottom = pointArray[0];
            Math.Point top = pointArray[pointArray.Count - 1];
            loBox.Depth = System.Math.Abs(bottom.Z - top.Z);
            Math.Point start = pointArray[0];
            // Shifts the center along the box normal by the plane-Z distance from the transformed
            // center to the lowest point, so the box starts at the lowest point. Example: a center
            // at plane Z 0 with the lowest point at -1 shifts the center one unit against the
            // normal.
            Math.Point shitft = loBox.Normal * (start.Z - bottomCenter.Z);
            loBox.Center += shitft;

            return loBox;
        }

        /// <summary>
		/// ポリフェイスより平面座標を取得する
        /// 凹凸平面・平板（押し出し）共用メソッド（平面ポリフェイス）
		/// </summary>
		/// <returns></returns>
		public Polyface GetPolyface(double divideScale)
        {
            // Builds a horizontal polyface at the base point from the full outline, with arcs
            // divided. A positive divideScale picks a model divide setting for that scale. Zero or
            // a negative value falls back to the application's shading divide setting.
            Polyface poly = new Polyface();
            DivideSetting divideSetting;
            if (divideScale > 0)
            {
                divideSetting = Calc.GetModelDivideSetting(divideScale);
            }
            else
            {
                divideSetting = Application.ShadingSettings.DivideSetting;
            }

            // A count of -1 leaves arc division to divideSetting. The arc flags are not needed
            // here, so null is passed.
            PointArray pointArray = GetPoints(null, null, divideSetting, -1);
            poly.Point = GetBasePoint();
            poly.Normal = Math.Point.ZVector;
            poly.Vector = Math.Point.XVector;
            poly.SetPoints(pointArray);
            return poly;
        }

        /// <summary>
        /// Builds a polyface from the corner points only, with arcs not divided. With isXVector the
        /// reference direction is the X axis; otherwise it comes from GetMaxLengthPointsVector on
        /// the corners. GetBoundingBoxByLongSideReference uses that second form to orient the box.
        /// </summary>
        private Polyface GetPolyface(bool isXVector)
        {
            Polyface poly = new Polyface();
            PointArray pointArray = GetEdgePoints(null);
            poly.Point = GetBasePoint();
            poly.Normal = Math.Point.ZVector;
            if (isXVector)
            {
                poly.Vector = Math.Point.XVector;
            }
            else
            {
                poly.Vector = pointArray.GetMaxLengthPointsVector(true);
            }

            poly.SetPoints(pointArray);
            return poly;
        }

        /// <summary>
        /// 線分の終了インデックスを取得する
        /// </summary>
        /// <returns></returns>
        private List<short> GetEndIndexOfLine(IDrawingSurface drawingSurface, PointArray points)
        {
            // Builds a polyface at the base point with a Z normal and X reference so the polyface
            // can give, for each point, the index where its segment ends. Every caller here treats
            // a negative entry as a point where no segment starts.
            Polyface poly = new Polyface();

            Math.Point base_ = GetBasePoint();
            poly.Point = base_;

            Math.Point normal = Math.Point.ZVector;
            poly.Normal = normal;

            Math.Point vector = Math.Point.XVector;
            poly.Vector = vector;

            // With a surface, the normal and the reference direction are turned into view space to
            // match points that GetPoints already transformed. The base point is left
            // untransformed.
            if (drawingSurface != null)
            {
                Matrix matrix = drawingSurface.TransformMatrix;
                poly.Normal *= matrix;
                matrix = drawingSurface.TransformMatrix;
                poly.Vector *= matrix;
            }

            poly.SetPoints(points, false);
            bool v = !HideConnection;
            List<short> faceIndices = poly.GetEndIndexOfLine(v);
            return faceIndices;
        }

        /// <summary>
        /// The corner radius for each vertex, index-aligned with vertexs, where 0 means a sharp
        /// corner. RemoveVertex, InsertVertex, CopyVertexs, Copy and Read all update both lists
        /// together so the indices stay aligned. Write and GetDisplayRadiusList index this list by
        /// vertex number.
        /// </summary>
        private List<double> maxRadius = null;

        /// <summary>
        /// ゾーンの表示用の半径リストを取得する。
        /// </summary>
        /// <returns></returns>
        public List<double> GetDisplayRadiusList()
        {
            // 表示用の半径
            List<double> displayMaxRadiusList = new List<double>();

            // 頂点から接点までの距離
            List<double> tangentLengthList = new List<double>();

            // 頂点の角度
            List<double> angleList = new List<double>();

            // コピー
            for (int i = 0; i < maxRadius.Count; ++i)
            {
                // The stored radii are copied first, so the clamping below never changes maxRadius
                // itself.
                displayMaxRadiusList.Add(maxRadius[i]);
            }

            // 計算用の距離と角度を取得する
            for (int index = 0; index < vertexs.Count; ++index)
            {
                // For each rounded corner, the angle between the edges to its neighbours (wrapping
                // at both ends) gives the tangent length r / tan(angle/2), the distance from the
                // corner to where the arc touches each edge. Example: a 90-degree corner with r =
                // 2 gives 2 / tan 45° = 2. A 60-degree corner with r = 1 gives about 1.732. Sharp
                // corners store 0 for both the tangent length and the angle.
                if (maxRadius[index] > 0)
                {
                    int prevIndex = 0;

                    if (index == 0)
                    {
                        prevIndex = vertexs.Count - 1;
                    }
                    else
                    {
                        prevIndex = index - 1;
                    }

                    int nextIndex = 0;
                    if (index == vertexs.Count - 1)
                    {
                        nextIndex = 0;
                    }
                    else
                    {
                        nextIndex = index + 1;
                    }
                    Point2D prevVector = vertexs[prevIndex] - vertexs[index];
                    Point2D nextVector = vertexs[nextIndex] - vertexs[index];
                    double angle = prevVector.Angle(nextVector);
                    // 始点から接線までの距離
                    double lenS = 0;
                    double angleHalf = angle * 0.5;
                    // The first test is near zero only when the half angle is near 90, a straight
                    // 180-degree corner. Because of the OR, the formula is still used whenever the
                    // radius is nonzero.
                    if (!Calc.IsNearZero(180 - (angleHalf + 90)) || !Calc.IsNearZero(displayMaxRadiusList[index]))
                    {
                        // 初期値
                        lenS = displayMaxRadiusList[index] / System.Math.Tan(Angle.ToRadian(angleHalf));
                    }
                    tangentLengthList.Add(lenS);
                    angleList.Add(angle);
                }
                else
                {
                    tangentLengthList.Add(0.0);
                    angleList.Add(0.0);
                }
            }

            // 半径の調整処理
            for (int index = 0; index < vertexs.Count; ++index)
            {
                // Each edge from a vertex to the next one is checked once, with the last edge
                // closing back to vertex 0. The tangent lengths are not updated inside this loop,
                // so a corner can be clamped by both of its edges and keeps the smaller of the two
                // results.
                int nextIndex = 0;

                if (index == vertexs.Count - 1)
                {
                    nextIndex = 0;
                }
                else
                {
                    nextIndex = index + 1;
                }

                Point2D nextVector = vertexs[nextIndex];
                Point2D currentVector = vertexs[index] - nextVector;
                double currentVectorLength = currentVector.Length();
                double nextRadius = tangentLengthList[nextIndex];

                // The sum of the two tangent lengths on this edge. If it exceeds the edge length,
                // the two arcs would overlap, and the branches below clamp them.
                double maxRadius1 = tangentLengthList[index] + nextRadius;

                // c点に到達するもの
                if (currentVectorLength < maxRadius1)
                {
                    // c点の半径が1/2以下の時
                    double maxRadius2 = currentVectorLength * 0.5;
                    // Both tangents pass the midpoint, so each radius is capped at tan(angle/2) ×
                    // half the edge, the inverse of the tangent formula, which makes both arcs end
                    // at the midpoint. Example: a square of side 4 with 90-degree corners of
                    // radius 3 has tangents 3 and 3, sum 6 > 4, half 2, so both radii become tan
                    // 45° × 2 = 2.
                    if (maxRadius2 < tangentLengthList[index] && maxRadius2 < tangentLengthList[nextIndex])
                    {
                        // c点で半径がかち合った場合
                        // 計算で半径を決めちゃう
                        double radius2 = maxRadius2;
                        // The values named angle and nextAngle hold capped radii, not angles. A
                        // tangent length of 2 at a 90-degree corner gives radius 2.
                        double angle = System.Math.Tan(Angle.ToRadian(angleList[index] * 0.5)) * radius2;
                        double nextAngle = System.Math.Tan(Angle.ToRadian(angleList[nextIndex] * 0.5)) * radius2;

                        // 修正値がすくなったら制御点がかち合う状態じゃーないのでスルーする
                        if (displayMaxRadiusList[index] > angle)
                        {
                            displayMaxRadiusList[index] = angle;
                        }
                        if (displayMaxRadiusList[nextIndex] > nextAngle)
                        {
                            displayMaxRadiusList[nextIndex] = nextAngle;
                        }
                    }
                    else if (maxRadius2 < tangentLengthList[index] && maxRadius2 >= tangentLengthList[nextIndex])
                    {
                        // b点で制御影響がかち合うやつ
                        double len1 = tangentLengthList[index] - (maxRadius1 - currentVectorLength);
                        double angle = System.Math.Tan(Angle.ToRadian(angleList[index] * 0.5)) * len1;
                        // If the product comes out negative, the radius is clamped to 0, leaving a
                        // sharp corner.
                        if (angle < 0)
                        {
                            angle = 0;
                        }
                        if (displayMaxRadiusList[index] > angle)
                        {
                            displayMaxRadiusList[index] = angle;
                        }
                    }
                    else if (maxRadius2 < tangentLengthList[nextIndex] && maxRadius2 >= tangentLengthList[index])
                    {
                        // a点で制御影響がかち合うやつ
                        double len1 = tangentLengthList[nextIndex] - (maxRadius1 - currentVectorLength);
                        double angle = System.Math.Tan(Angle.ToRadian(angleList[nextIndex] * 0.5)) * len1;
                        if (angle < 0)
                        {
                            angle = 0;
                        }
                        if (displayMaxRadiusList[nextIndex] > angle)
                        {
                            displayMaxRadiusList[nextIndex] = angle;
                        }
                    }
                }
            }
            // The returned list has one entry per stored radius. GetPoints and GetArea index it by
            // vertex number alongside the corner points.
            return displayMaxRadiusList;
        }

        /// <summary>
        ///  他ジャンルの機能含めて使用するメッシュ作成(３Dモデリングオブジェクトのみ)
        /// </summary>
        /// <param name="divideSetting"></param>
        /// <returns></returns>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            // 分割設定を使用するするようになっていないので、divideSettingは引数で必要ない可能性
            Math.Point normal = Math.Point.ZVector;
            // The lower outline sits at Z = Height with arcs divided, and the upper copy is moved
            // up by Depth along world Z. No view transform applies here.
            PointArray pointsOfLower = null;
            PointArray pointsOfUpper = null;
            pointsOfLower = GetPoints(null, null, null, -1);
            pointsOfUpper = pointsOfLower.Clone();
            Math.Point vector = normal * Depth;
            pointsOfUpper.Move(vector);
            // A gap of 0 leaves both outlines in place. The overload below then fixes the winding
            // and triangulates the outline.
            return CreateMesh(ref pointsOfLower, ref pointsOfUpper, normal, 0);
        }

        /// <summary>
        /// ゾーンの３Dメッシュ作成
        ///　左ねじで辺を繋げている前提のロジック
        /// </summary>
        /// <returns></returns>
        private Math.Mesh CreateMesh(PointArray pointsOfLower, PointArray pointsOfUpper, List<short> faceIndices)
        {
            // Vertices 0..n−1 are the lower outline and n..2n−1 the upper one, so an upper
            // vertex's index is its lower index plus n.
            Math.Mesh mesh = new Math.Mesh();

            // If either outline is null, an empty mesh is returned.
            if (pointsOfLower != null && pointsOfUpper != null)
            {
                mesh.AddVertex(pointsOfLower);
                mesh.AddVertex(pointsOfUpper);
                // 下面の頂点数
                int pointOfLowerCount = pointsOfLower.Count;

                // ポリ面内面

                // 裏向き
                for (int index = 2; index < faceIndices.Count; index += 3)
                {
                    // faceIndices holds triangles as index triples. The bottom face adds each
                    // triangle in reverse order (third, second, first), so it faces opposite the
                    // top. The fourth index repeats the third, and the edge from it back to itself
                    // is flagged Off.
                    int vertexCount = pointsOfLower.Count;

                    // Edge flags are On only for outline edges, so the triangulation's diagonals
                    // stay hidden (see CreateMesh_GetEdgeFlag). The flags use unshifted indices,
                    // which works for both caps.
                    Math.Mesh.FaceEdgeFlags firstEdge = CreateMesh_GetEdgeFlag(vertexCount, faceIndices[index], faceIndices[index - 1]);
                    Math.Mesh.FaceEdgeFlags secondEdge = CreateMesh_GetEdgeFlag(vertexCount, faceIndices[index - 1], faceIndices[index - 2]);
                    Math.Mesh.FaceEdgeFlags thirdEdge = CreateMesh_GetEdgeFlag(vertexCount, faceIndices[index - 2], faceIndices[index]);
                    mesh.AddFace(faceIndices[index], faceIndices[index - 1], faceIndices[index - 2],
                                       faceIndices[index - 2], firstEdge, secondEdge, Math.Mesh.FaceEdgeFlags.Off, thirdEdge);
                }

                // 表向き
                for (int index = 2; index < faceIndices.Count; index += 3)
                {
                    int vertexCount = pointsOfLower.Count;
                    Math.Mesh.FaceEdgeFlags firstEdge = CreateMesh_GetEdgeFlag(vertexCount, faceIndices[index - 2], faceIndices[index - 1]);
                    Math.Mesh.FaceEdgeFlags secondEdge = CreateMesh_GetEdgeFlag(vertexCount, faceIndices[index - 1], faceIndices[index]);
                    Math.Mesh.FaceEdgeFlags thirdEdge = CreateMesh_GetEdgeFlag(vertexCount, faceIndices[index], faceIndices[index - 2]);

                    // The top face uses the same triangle in forward order, with each index
                    // shifted by n into the upper copy.
                    short index3 = (short)(faceIndices[index - 2] + pointOfLowerCount);
                    short index4 = (short)(faceIndices[index] + pointOfLowerCount);
                    short index5 = (short)(faceIndices[index - 1] + pointOfLowerCount);
                    mesh.AddFace(index3, index5, index4, index4, firstEdge, secondEdge, Math.Mesh.FaceEdgeFlags.Off, thirdEdge);
                }

                // 側面
                for (short index3 = 0; index3 < pointOfLowerCount; index3++)
                {
                    // Side walls: one quad per outline edge i→i+1, with the last edge wrapping to
                    // 0, and all four edges drawn. Example for n = 4: (0,1,5,4), (1,2,6,5),
                    // (2,3,7,6), (3,0,4,7).
                    short index4b = (short)(index3 + 1);
                    short index4;
                    if (index4b != pointOfLowerCount)
                    {
                        index4 = index4b;
                    }
                    else
                    {
                        index4 = 0;
                    }

                    mesh.AddFace(index3, index4, (short)(index4 + pointOfLowerCount), (short)(index3 + pointOfLowerCount),
                                 Math.Mesh.FaceEdgeFlags.On, Math.Mesh.FaceEdgeFlags.On, Math.Mesh.FaceEdgeFlags.On, Math.Mesh.FaceEdgeFlags.On);
                }


                return mesh;
            }

            return mesh;
        }

        /// <summary>
        ///  メッシュ作成
        /// </summary>
        /// <returns></returns>
        private Math.Mesh CreateMesh(ref PointArray pointsOfLower, ref PointArray pointsOfUpper, Math.Point entityNormal, double gap)
        {
            // A nonzero gap pushes the lower outline gap units against entityNormal and the upper
            // one gap units along it, writing straight into the caller's arrays.
            // CreateMesh(DivideSetting) passes 0.
            if (gap != 0)
            {
                for (int i = 0; i < pointsOfLower.Count; ++i)
                {
                    Math.Point vector = -(entityNormal * gap);
                    pointsOfLower[i] = pointsOfLower[i] + vector;
                }

                for (int i = 0; i < pointsOfUpper.Count; ++i)
                {
                    Math.Point vector = entityNormal * gap;
                    pointsOfUpper[i] = pointsOfUpper[i] + vector;
                }
            }

            // Triangulation works on the XY projection. When that projection runs clockwise, it
            // and both outlines (the caller's arrays) are reversed together, so the indices stay
            // aligned and the face order above sees the winding it expects.
            var copyVecs = new Point2DArray(pointsOfLower);
            if (copyVecs.IsClockwise())
            {
                copyVecs.Reverse();
                pointsOfLower.Reverse();
                pointsOfUpper.Reverse();
            }
            // DivideTriangle returns triangle vertex indices in triples, which the loops above
            // read by stepping three at a time from index 2.
            List<short> faceIndices = copyVecs.DivideTriangle();

            return CreateMesh(pointsOfLower, pointsOfUpper, faceIndices);
        }

        /// <summary>
        /// Returns On when the two indices are neighbours on the outline, including the wrap
        /// between n−1 and 0, and Off for chords. Example with n = 5: (4,0) and (2,3) are On; (1,3)
        /// is Off.
        /// </summary>
        private Math.Mesh.FaceEdgeFlags CreateMesh_GetEdgeFlag(int vertexCount, int index1, int index2)
        {
            if ((index1 == 0 && index2 == vertexCount - 1) ||
                (index1 == vertexCount - 1 && index2 == 0) ||
                (System.Math.Abs(index1 - index2) == 1))
            {
                return Math.Mesh.FaceEdgeFlags.On;
            }
            return Math.Mesh.FaceEdgeFlags.Off;
        }

        /// <summary>
        /// ゾーンの側面メッシュ作成
        /// 左ねじで辺を繋げている前提のロジック
        /// </summary>
        /// <returns></returns>
        private Math.Mesh CreateMeshSideFace(ref PointArray pointsOfLower, ref PointArray pointsOfUpper, List<short> endIndexes, Math.Point entityNormal, List<bool> arcFlag)
        {
            // Uses the same vertex layout as the solid mesh: the lower outline first, then the
            // upper outline offset by n.
            Math.Mesh mesh = new Math.Mesh();
            mesh.AddVertex(pointsOfLower);
            mesh.AddVertex(pointsOfUpper);

            Math.Mesh.FaceEdgeFlags upperEdgeFlags;
            Math.Mesh.FaceEdgeFlags lowerEdgeFlags;

            // GetRidgelineParameter fills one flag per lower point into bools. A set flag turns
            // that point's vertical edge Off below.
            bool[] bools = new bool[pointsOfLower.Count];
            PolyfaceSolid.GetRidgelineParameter(pointsOfLower, null, null, endIndexes, null, true, bools, null);

            // On_AllArcIsNotDrawPenPattern goes on the horizontal rim of the face toward the view:
            // the lower rim when the transformed Z is at or below -0.001, the upper rim when at or
            // above 0.001. When the zone is seen edge-on, both rims stay On.
            double normalZ = entityNormal.Z;
            if (normalZ <= -0.001)
            {
                lowerEdgeFlags = Math.Mesh.FaceEdgeFlags.On_AllArcIsNotDrawPenPattern;

            }
            else
            {
                lowerEdgeFlags = Math.Mesh.FaceEdgeFlags.On;

            }

            if (normalZ >= 0.001)
            {
                upperEdgeFlags = Math.Mesh.FaceEdgeFlags.On_AllArcIsNotDrawPenPattern;
            }
            else
            {
                upperEdgeFlags = Math.Mesh.FaceEdgeFlags.On;
            }

            int vertexCount = pointsOfLower.Count;
            for (short index4 = 0; index4 < vertexCount; index4 = (short)(index4 + 1))
            {
                // Only points with a non-negative end index start a wall. The quad (i, j, j+n,
                // i+n) runs from the point to its segment end on both levels, with edges in the
                // order lower rim, vertical at j, upper rim, vertical at i.
                short index4b = endIndexes[index4];
                if (index4b >= 0)
                {
                    // a：１つ目のポリフェイスを構成する頂点の index
                    // b：２つ目のポリフェイスを構成する頂点の index
                    if (!arcFlag[index4] && !arcFlag[index4b])
                    {
                        // When both ends are straight points, each vertical edge is drawn unless
                        // that point's ridgeline flag is set.
                        Math.Mesh.FaceEdgeFlags edgeFlag4 = bools[index4] ? Math.Mesh.FaceEdgeFlags.Off : Math.Mesh.FaceEdgeFlags.On;
                        Math.Mesh.FaceEdgeFlags edgeFlag3 = bools[index4b] ? Math.Mesh.FaceEdgeFlags.Off : Math.Mesh.FaceEdgeFlags.On;
                        mesh.AddFace(index4, index4b, (short)(index4b + vertexCount), (short)(index4 + vertexCount), lowerEdgeFlags, edgeFlag3, upperEdgeFlags, edgeFlag4);
                    }
                    else if (!arcFlag[index4] && arcFlag[index4b])
                    {
                        // Where one end lies on an arc, its vertical edge is Off and the straight
                        // end's edge is On, so divided arcs show no seam lines between their
                        // facets. When both ends lie on arcs, both vertical edges are Off.
                        mesh.AddFace(index4, index4b, (short)(index4b + vertexCount), (short)(index4 + vertexCount), lowerEdgeFlags, Math.Mesh.FaceEdgeFlags.Off, upperEdgeFlags, Math.Mesh.FaceEdgeFlags.On);
                    }
                    else if (arcFlag[index4] && !arcFlag[index4b])
                    {
                        mesh.AddFace(index4, index4b, (short)(index4b + vertexCount), (short)(index4 + vertexCount), lowerEdgeFlags, Math.Mesh.FaceEdgeFlags.On, upperEdgeFlags, Math.Mesh.FaceEdgeFlags.Off);
                    }
                    else if (arcFlag[index4] && arcFlag[index4b])
                    {
                        mesh.AddFace(index4, index4b, (short)(index4b + vertexCount), (short)(index4 + vertexCount), lowerEdgeFlags, Math.Mesh.FaceEdgeFlags.Off, upperEdgeFlags, Math.Mesh.FaceEdgeFlags.Off);
                    }
                }
            }

            return mesh;
        }

        /// <summary>
        /// ゾーンの線分座標情報を取得する
        /// </summary>
        /// <returns></returns>
        public PointArray GetEdgePoints(IDrawingSurface drawingSurface)
        {
            // Returns the corner points only, lifted to Z = Height, with no arcs applied. With a
            // surface, the points are transformed by its matrix and then scaled by TransformScale.
            PointArray pointArray = new PointArray();
            for (int i = 0; i < vertexs.Count; ++i)
            {
                Math.Point vector = Math.Point.ZVector * Height;
                Math.Point v = vertexs[i].op_Implicit() + vector;
                pointArray.Add(v);
            }

            if (drawingSurface != null)
            {
                Matrix matrix = drawingSurface.TransformMatrix;
                pointArray *= matrix;
                pointArray *= drawingSurface.TransformScale;
            }

            return pointArray;
        }

        /// <summary>
        /// ゾーンの線分座標情報を取得する
        /// </summary>
        /// <returns></returns>
        public PointArray GetEdgePoints()
        {
            return GetEdgePoints(null);
        }

        /// <summary>
        /// メッシュ作成用のポイントを取得する
        /// </summary>
        /// <returns></returns>
        private PointArray GetPoints(IDrawingSurface drawingSurface, List<bool> arcFlag, DivideSetting divideSetting, int divideCount)
        {
            // Returns the outline with each rounded corner replaced by divided arc points. arcFlag
            // is cleared and then filled with one entry per returned point, true for arc points. A
            // null arcFlag gets a local list, so that caller receives no flags.
            PointArray drawingPoints = new PointArray();

            if (arcFlag == null)
            {
                arcFlag = new List<bool>();
            }

            if (arcFlag.Count > 0)
            {
                arcFlag.Clear();
            }

            // The corner points and the clamped display radii. With a surface, the radii are
            // scaled by TransformScale to match the scaled points.
            PointArray pointArray = GetEdgePoints(drawingSurface);
            List<double> maxradius = GetDisplayRadiusList();

            // 環境倍率を取得(角度は倍率情報がかかわらないので今のところ)
            if (drawingSurface != null)
            {
                for (int i = 0; i < maxradius.Count; ++i)
                {
                    maxradius[i] = maxradius[i] * drawingSurface.TransformScale;
                }
            }

            // 頂点毎のループ
            for (int i = 0; i < pointArray.Count; ++i)
            {
                // Each step handles the edge i→next and emits what comes before the next corner. A
                // corner's arc is added while handling the edge that leads into it, so a rounded
                // vertex 0 has its arc appended at the end of the list. Branches are chosen from
                // the stored radii in the field maxRadius, while the arc sizes come from the
                // clamped list maxradius.
                int nextIndex;
                if (i == pointArray.Count - 1)
                {
                    nextIndex = 0;
                }
                else
                {
                    nextIndex = i + 1;
                }

                //---曲線部でかつ次の角度もかかわる化どうか
                if (maxRadius[i] == 0 && maxRadius[nextIndex] == 0)
                {
                    // 二重登録チェック
                    if (drawingPoints.Count != 0)
                    {
                        // Both corners are sharp, so point i is added unless it repeats the last
                        // point. Example: in a square with only vertex 1 rounded, i = 0 adds p0
                        // and the arc at p1, and i = 1 adds p2. At i = 2 this check skips p2 a
                        // second time, and i = 3 adds p3.
                        Math.Point point = pointArray[i];
                        if (drawingPoints[drawingPoints.Count - 1].IsNear(point))
                        {
                            // 同じだったらスルー
                            continue;
                        }
                    }

                    Math.Point pt = pointArray[i];
                    drawingPoints.Add(pt);
                    arcFlag.Add(false);
                }
                else if (maxRadius[i] == 0 && maxRadius[nextIndex] > 0)
                {
                    // A sharp corner followed by a rounded one: the arc at next is fitted to the
                    // edges i→next and next→nextnext using next's clamped radius.
                    int nextnextIndex;
                    if (nextIndex == pointArray.Count - 1)
                    {
                        nextnextIndex = 0;
                    }
                    else
                    {
                        nextnextIndex = nextIndex + 1;
                    }

                    double radius = maxradius[nextIndex];
                    Math.Arc arc = new Math.Arc();
                    Math.Point pointNextNext = pointArray[nextnextIndex];
                    Math.Point pointNext = pointArray[nextIndex];
                    Math.Point point = pointArray[i];

                    // On success, point i is added and then the divided arc. If the arc's first
                    // point coincides with the last point, that point and its flag are removed, so
                    // no point repeats.
                    if (arc.SetArc(point, pointNext, pointNextNext, radius))
                    {
                        Math.Point pt = pointArray[i];
                        drawingPoints.Add(pt);
                        arcFlag.Add(false);
                        PointArray arcPoints = null;
                        // A positive divideCount splits the arc into that count; otherwise
                        // divideSetting decides the division.
                        if (divideCount > 0)
                        {
                            arcPoints = arc.Divide(divideCount);
                        }
                        else
                        {
                            arcPoints = arc.Divide(divideSetting);
                        }

                        // 連続したら前回と同じ座標の場合除外する
                        if (drawingPoints.Count > 0 && drawingPoints[drawingPoints.Count - 1].IsNear(arcPoints[0]))
                        {
                            drawingPoints.RemoveAt(drawingPoints.Count - 1);
                            arcFlag.RemoveAt(arcFlag.Count - 1);
                        }

                        drawingPoints.Add(arcPoints);
                        for (int j = 0; j < arcPoints.Count; ++j)
                        {
                            arcFlag.Add(true);
                        }
                    }
                    else
                    {
                        // If SetArc fails, the corner stays sharp: point i and the next corner
                        // point are both added as straight points.
                        Math.Point pt = pointArray[i];
                        drawingPoints.Add(pt);
                        arcFlag.Add(false);
                        Math.Point pt2 = pointArray[nextIndex];
                        drawingPoints.Add(pt2);
                        arcFlag.Add(false);
                    }
                }
                else if (maxRadius[i] > 0 && maxRadius[nextIndex] == 0)
                {
                    // A rounded corner followed by a sharp one: the arc at i was added in the
                    // previous step, so only the next corner point is added here.
                    Math.Point pt2 = pointArray[nextIndex];
                    drawingPoints.Add(pt2);
                    arcFlag.Add(false);
                }
                else if (maxRadius[i] > 0 && maxRadius[nextIndex] > 0)
                {
                    // Two rounded corners in a row: only the arc at next is added, after the arc
                    // at i from the previous step. A start point matching the last point is
                    // removed first.
                    int nextnextIndex;
                    if (nextIndex == pointArray.Count - 1)
                    {
                        nextnextIndex = 0;
                    }
                    else
                    {
                        nextnextIndex = nextIndex + 1;
                    }

                    double radius = maxradius[nextIndex];
                    Math.Arc arc = new Math.Arc();
                    Math.Point pointNextNext = pointArray[nextnextIndex];
                    Math.Point pointNext = pointArray[nextIndex];
                    Math.Point point = pointArray[i];

                    if (arc.SetArc(point, pointNext, pointNextNext, radius))
                    {
                        PointArray arcPoints = null;
                        if (divideCount > 0)
                        {
                            arcPoints = arc.Divide(divideCount);
                        }
                        else
                        {
                            arcPoints = arc.Divide(divideSetting);
                        }

                        if (drawingPoints.Count > 0 && drawingPoints[drawingPoints.Count - 1].IsNear(arcPoints[0]))
                        {
                            drawingPoints.RemoveAt(drawingPoints.Count - 1);
                            arcFlag.RemoveAt(arcFlag.Count - 1);
                        }
                        drawingPoints.Add(arcPoints);
                        for (int j = 0; j < arcPoints.Count; ++j)
                        {
                            arcFlag.Add(true);
                        }
                    }
                    else
                    {
                        // If the arc cannot be fitted, the next corner point is added as a
                        // straight point.
                        Math.Point pt2 = pointArray[nextIndex];
                        drawingPoints.Add(pt2);
                        arcFlag.Add(false);
                    }
                }
            }
            return drawingPoints;
        }

        /// <summary>
        /// ゾーンの座標情報を取得する
        /// </summary>
        /// <returns></returns>
        private PointArray GetPoints(IDrawingSurface drawingSurface, List<bool> arcFlag, DivideSetting divideSetting)
        {
            // A count of -1 leaves arc division to divideSetting.
            return GetPoints(drawingSurface, arcFlag, divideSetting, -1);
        }

        private PointArray GetPoints(IDrawingSurface drawingSurface, List<bool> arcFlag)
        {
            // Passes neither a divide setting nor a fixed count.
            return GetPoints(drawingSurface, arcFlag, null);
        }

        private PointArray GetPoints(List<bool> arcFlag, DivideSetting divideSetting)
        {
            return GetPoints(null, arcFlag, divideSetting);
        }

        /// <summary>
        /// ゾーンの座標情報を取得する２
        /// </summary>
        /// <returns></returns>
        public PointArray GetPoints(DivideSetting divideSetting, IDrawingSurface drawingSurface)
        {
            // A throwaway flag list is passed, so the arc flags are discarded.
            List<bool> arcFlag = new List<bool>();
            return GetPoints(drawingSurface, arcFlag, divideSetting);
        }

        public PointArray GetPoints(IDrawingSurface drawingSurface, int divideCount)
        {
            // Uses fixed division: each arc is split by divideCount, and the flags are discarded.
            return GetPoints(drawingSurface, null, null, divideCount);
        }

        /// <summary>
        /// ゾーンの座標情報を取得する
        /// </summary>
        /// <returns></returns>
        public PointArray GetPoints(IDrawingSurface drawingSurface)
        {
            return GetPoints(drawingSurface, null, null);
        }

        /// <summary>
        /// 重力方向が回転出来るか判定」
        /// </summary>
        /// <param name="mat"></param>
        /// <returns></returns>
        public bool CanRotate(Matrix mat)
        {
            // Returns true only when the matrix leaves +Z pointing at +Z. Rotate applies the same
            // test, because the vertices store only X and Y.
            Math.Point changedNormal = Math.Point.ZVector * mat;
            Math.Point normal = Math.Point.ZVector;

            // 回転行列の処理前が上を向いていなかったら回転出来ない
            // 面積が定義されていないので
            if (changedNormal.IsNear(normal))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 頂点を削除する。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool RemoveVertex(int index)
        {
            // Removes the vertex and its radius together so the two lists stay index-aligned. An
            // out-of-range index returns false and changes nothing.
            if (index >= 0 && index < vertexs.Count)
            {
                vertexs.RemoveAt(index);
                maxRadius.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 頂点を挿入する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public bool InsertVertex(int index, Math.Point point, double radius)
        {
            // index may equal the count, which appends. Only X and Y of point are kept; Z is
            // dropped. Example: with 3 vertices, index 3 appends and index 4 returns false.
            if (index >= 0 && index <= vertexs.Count)
            {
                if (index == vertexs.Count)
                {
                    Point2D p = new Point2D(point.X, point.Y);
                    vertexs.Add(p);
                    maxRadius.Add(radius);
                }
                else
                {
                    Point2D p = new Point2D(point.X, point.Y);
                    vertexs.Insert(index, p);
                    maxRadius.Insert(index, radius);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指定した番号の頂点をセットする
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point2D"></param>
        public void SetPoint(int index, Point2D point2D)
        {
            // Indices at or above the count are ignored, and the radius list is not touched.
            if (index < vertexs.Count)
            {
                vertexs[index] = point2D;
            }
        }

        public void SetPoint(int index, Math.Point point)
        {
            // The Z of point is dropped.
            Point2D point2D = new Point2D(point.X, point.Y);
            SetPoint(index, point2D);
        }

        /// <summary>
        /// ゾーンの線分による面積。
        /// </summary>
        /// <returns></returns>
        public double GetArea()
        {
            // Computes the area of the outline in XY using the clamped display radii.
            PointArray edgePoints = GetEdgePoints(null);
            List<double> radiusList = GetDisplayRadiusList();
            PointArray pointList = new PointArray();
            List<bool> arcFlag = new List<bool>();

            for (int i = 0; i < edgePoints.Count; ++i)
            {
                int preIndex;
                int nextIndex;
                // For a rounded corner whose arc can be fitted to its neighbours, the corner is
                // replaced by the arc's start, middle and end points, flagged false, true, true.
                // Otherwise the corner point itself is used. Here the arc is fitted at vertex i
                // from its previous and next points, unlike GetPoints, which fits it at the next
                // vertex.
                if (radiusList[i] != 0)
                {
                    if (i != 0)
                    {
                        preIndex = i - 1;
                    }
                    else
                    {
                        preIndex = edgePoints.Count - 1;
                    }

                    if (i != edgePoints.Count - 1)
                    {
                        nextIndex = i + 1;
                    }
                    else
                    {
                        nextIndex = 0;
                    }

                    Math.Arc arc = new Math.Arc();

                    Math.Point point = edgePoints[nextIndex];
                    Math.Point currentPoint = edgePoints[i];
                    Math.Point prePoint = edgePoints[preIndex];
                    bool b = arc.SetArc(prePoint, currentPoint, point, radiusList[i]);

                    if (b)
                    {
                        Math.Point pt1 = arc.S;
                        pointList.Add(pt1);
                        Math.Point pt2 = arc.Middle;
                        pointList.Add(pt2);
                        Math.Point pt3 = arc.E;
                        pointList.Add(pt3);
                        arcFlag.Add(false);
                        arcFlag.Add(true);
                        arcFlag.Add(true);
                    }
                    else
                    {
                        Math.Point pt = edgePoints[i];
                        pointList.Add(pt);
                        arcFlag.Add(false);
                    }
                }
                else
                {
                    Math.Point pt = edgePoints[i];
                    pointList.Add(pt);
                    arcFlag.Add(false);
                }
            }

            // The flags tell AreaXY which points came from an arc, with one flag per point in
            // pointList.
            double area = pointList.AreaXY(arcFlag);
            return area;
        }

        /// <summary>
        /// Returns a bounding box whose in-plane direction comes from the corner outline's
        /// GetMaxLengthPointsVector instead of the X axis.
        /// </summary>
        public Box GetBoundingBoxByLongSideReference()
        {
            return GetBoundingBox(GetPolyface(false));
        }

        /// <summary>
        /// 範囲を計算する
        /// </summary>
        public ValleLia.Drawing.Zone.Range GetRange()
        {
            // With no vertices, a default range is returned.
            if (vertexs.Count == 0)
            {
                return new ValleLia.Drawing.Zone.Range();
            }

            Point2D p1 = vertexs[0];
            Math.Point v = new Math.Point(vertexs[0].X, p1.Y, Height);
            ValleLia.Drawing.Zone.Range range = new ValleLia.Drawing.Zone.Range();
            // The range starts at the first vertex at Z = Height. Every vertex is then included at
            // Z = Height + Depth, so the range covers the whole extrusion. Example: Height 2 and
            // Depth 3 span Z 2 to 5.
            range.Reset(v);
            v.Z = Depth + v.Z;

            //
            // 移動を含めたバウンダリ情報を作成する
            //
            foreach (Point2D p2 in vertexs)
            {
                v.X = p2.X;
                v.Y = p2.Y;
                range.Include(v);
            }

            return range;
        }

        /// <summary>
        /// ゾーン情報を複製する
        /// </summary>
        /// <param name="newVertexs"></param>
        /// <param name="newMaxRadius"></param>
        public void CopyVertexs(Point2DArray newVertexs, IEnumerable<double> newMaxRadius)
        {
            // Both lists are emptied first. A null newVertexs leaves the zone with no vertices and
            // no radii.
            vertexs.Clear();
            maxRadius.Clear();
            if (newVertexs != null)
            {
                vertexs.Copy(newVertexs);
                List<double> newMaxRadiusList = new List<double>();
                if(newMaxRadius != null)
                {
                    newMaxRadiusList.AddRange(newMaxRadius);
                }

                // The radius list is padded with zeros or cut to the vertex count so it stays
                // index-aligned. Example: 5 vertices with 3 radii gets two 0.0 values added; 2
                // vertices with 4 radii has the last two dropped.
                int extendedCount = newVertexs.Count - newMaxRadiusList.Count;
                if (extendedCount > 0)
                {
                    newMaxRadiusList.AddRange(Enumerable.Repeat(0.0, extendedCount));
                }
                else if (extendedCount < 0)
                {
                    newMaxRadiusList.RemoveRange(newVertexs.Count, -extendedCount);
                }

                this.maxRadius.AddRange(newMaxRadiusList);
            }
        }

        /// <summary>
        /// プリミティブをクローンする
        /// </summary>
        /// <returns></returns>
        public override Primitive Clone()
        {
            // The clone is filled through Copy, so it has its own vertex and radius lists.
            Zone clone = new Zone();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// プリミティブをコピーする
        /// </summary>
        /// <param name="sourcePrimitive"></param>
        public override void Copy(Primitive sourcePrimitive)
        {
            // Base data is copied first. The zone fields are copied only when the source is a
            // Zone; otherwise they keep their current values.
            base.Copy(sourcePrimitive);
            Zone sourceZone = sourcePrimitive as Zone;
            if (sourceZone != null)
            {
                PenWidth = sourceZone.PenWidth;
                PenPattern = sourceZone.PenPattern;
                HatchStyle = sourceZone.HatchStyle;
                HatchPitch = sourceZone.HatchPitch;
                HatchWidth = sourceZone.HatchWidth;
                ZoneColor = sourceZone.ZoneColor;

                Depth = sourceZone.Depth;
                Height = sourceZone.Height;
                HideConnection = sourceZone.HideConnection;
                vertexs.Clear();
                // The vertices are replaced with the source's, and the radii are copied value by
                // value into this zone's own list.
                vertexs.Add(sourceZone.vertexs);
                maxRadius.Clear();
                foreach (double d in sourceZone.maxRadius)
                {
                    maxRadius.Add(d);
                }
            }
        }

        /// <summary>
        /// ゾーン情報を読み込む
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="key"></param>
        public override void Read(DictionaryReader reader, string key)
        {
            // Keys are the prefix plus a field name, read under the same names Write uses.
            // Vertices and radii follow under indexed keys: with prefix "Z", vertex 0 is read from
            // "ZX.0", "ZY.0" and "ZmaxRadius.0".
            base.Read(reader, key);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            uint zoneColor = 0;
            // The color is stored as an ARGB uint and cast back to int for Color.FromArgb, the
            // reverse of Write.
            reader.ReadUInt32(key + "ZoneColor", ref zoneColor);
            ZoneColor = Color.FromArgb((int)zoneColor);
            reader.ReadDouble(key + "Depth", ref Depth);
            reader.ReadDouble(key + "Height", ref Height);
            reader.ReadBoolean(key + "HideConnection", ref HideConnection);

            string xKey = key + "X.";
            string yKey = key + "Y.";
            int count = 0;
            // The stored count decides how many vertex/radius pairs are read, so both lists end up
            // the same length.
            reader.ReadInt32(key + "Count", ref count);
            vertexs.Clear();
            maxRadius.Clear();
            vertexs.Capacity = count;
            maxRadius.Capacity = count;
            Point2D p = new Point2D();
            for (int index = 0; index < count; ++index)
            {
                reader.ReadDouble(xKey + index, ref p.X);
                reader.ReadDouble(yKey + index, ref p.Y);
                vertexs.Add(p);

                double radius = 0;
                reader.ReadDouble(key + "maxRadius." + index, ref radius);
                this.maxRadius.Add(radius);

            }
        }

        /// <summary>
        /// ゾーン情報を書き出す
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="key"></param>
        public override void Write(DictionaryWriter writer, string key)
        {
            // Mirrors Read, using the same keys. Each vertex writes X, Y and its radius under the
            // same index, so maxRadius must have at least vertexs.Count entries.
            base.Write(writer, key);
            short penWidth = PenWidth;
            writer.WriteInt16(key + "PenWidth", penWidth);
            short penPattern = PenPattern;
            writer.WriteInt16(key + "PenPattern", penPattern);
            short hatchStyle = HatchStyle;
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            float hatchPitch = HatchPitch;
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            short hatchWidth = HatchWidth;
            writer.WriteInt16(key + "HatchWidth", hatchWidth);
            // The ARGB value is written as a uint.
            uint value = (uint)ZoneColor.ToArgb();
            writer.WriteUInt32(key + "ZoneColor", value);
            double depth = Depth;
            writer.WriteDouble(key + "Depth", depth);
            double height = Height;
            writer.WriteDouble(key + "Height", height);
            bool hideConnection = HideConnection;
            writer.WriteBoolean(key + "HideConnection", hideConnection);

            string xKey = key + "X.";
            string yKey = key + "Y.";
            writer.WriteInt32(key + "Count", vertexs.Count);
            for (int index = 0; index < vertexs.Count; ++index)
            {
                Point2D vertex = vertexs[index];
                writer.WriteDouble(xKey + index, vertex.X);
                vertex = vertexs[index];
                writer.WriteDouble(yKey + index, vertex.Y);
                List<double> mainMaxRadius = maxRadius;
                string key1="maxRadius.";
                writer.WriteDouble(key + key1 + index, mainMaxRadius[index]);
            }
        }

        /// <summary>
        /// ゾーン情報をパラメータに設定する
        /// </summary>
        /// <param name="parameter"></param>

        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // Publishes the settings, every vertex and every radius under keys prefixed with
            // targetName, using the same suffixes as Write.
            short penWidth = PenWidth;
            parameter.SetValue<short>(targetName + "PenWidth", penWidth);
            short penPattern = PenPattern;
            parameter.SetValue<short>(targetName + "PenPattern", penPattern);
            short hatchStyle = HatchStyle;
            parameter.SetValue<short>(targetName + "HatchStyle", hatchStyle);
            float hatchPitch = HatchPitch;
            parameter.SetValue<float>(targetName + "HatchPitch", hatchPitch);
            short hatchWidth = HatchWidth;
            parameter.SetValue<short>(targetName + "HatchWidth", hatchWidth);

            string xKey = targetName + "X.";
            string yKey = targetName + "Y.";
            for (int i = 0; i < vertexs.Count; i++)
            {
                var pt = this.vertexs[i];
                parameter.SetValue(xKey + i, pt.X);
                parameter.SetValue(yKey + i, pt.Y);
            }

            // Here the color goes out as a signed ARGB int, while Write stores a uint.
            int zoneColor = ZoneColor.ToArgb();
            parameter.SetValue<int>(targetName + "ZoneColor", zoneColor);
            double depth = Depth;
            parameter.SetValue<double>(targetName + "Depth", depth);
            double height = Height;
            parameter.SetValue<double>(targetName + "Height", height);
            bool hideConnection = HideConnection;
            parameter.SetValue<bool>(targetName + "HideConnection", hideConnection);
            string radiusKey = targetName + "maxRadius.";
            for (int i = 0; i < maxRadius.Count; i++)
            {
                double radius = maxRadius[i];
                parameter.SetValue(radiusKey + i, radius);
                maxRadius[i] = radius;
            }

        }


        /// <summary>
        /// パラメータからゾーン情報を設定する
        /// </summary>
        /// <param name="parameter"></param>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            // Reads back the keys that GetParameter sets, with values coming in by ref.
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);


            //-------------------
            // 頂点リスト
            //-------------------
            string xKey = targetName + "X.";
            string yKey = targetName + "Y.";
            Point2D point2D = new Point2D();
            // Only existing vertices are updated; keys beyond the current vertex or radius count
            // are not read, and neither count changes here.
            for (int i = 0; i < vertexs.Count; i++)
            {
                point2D = vertexs[i];
                parameter.GetValue(xKey + i, ref point2D.X);
                parameter.GetValue(yKey + i, ref point2D.Y);
                vertexs[i] = point2D;
            }

            int zoneColor = 0;
            parameter.GetValue(targetName + "ZoneColor", ref zoneColor);
            // The color is read as a signed ARGB int.
            ZoneColor = Color.FromArgb(zoneColor);
            parameter.GetValue(targetName + "Depth", ref Depth);
            parameter.GetValue(targetName + "Height", ref Height);
            parameter.GetValue(targetName + "HideConnection", ref HideConnection);
            string radiusKey = targetName + "maxRadius.";
            for (int i = 0; i < maxRadius.Count; i++)
            {
                double radius = maxRadius[i];
                parameter.GetValue(radiusKey + i, ref radius);
                maxRadius[i] = radius;
            }
        }


        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }

        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// The drawing paths in this class take their pen color from ZoneColor through
        /// CustomColors.GetPenColor, not from this value.
        /// </summary>
        public override short GetPenColor()
        {
            return 0;
        }
        public override short GetPenWidth()
        {
            return PenWidth;
        }
        public override short GetPenPattern()
        {
            return PenPattern;
        }
        public override short GetHatchStyle()
        {
            return HatchStyle;
        }
        public override float GetHatchPitch()
        {
            return HatchPitch;
        }
        public override short GetHatchWidth()
        {
            return HatchWidth;
        }
        public override uint GetCGColor()
        {
            return 0;
        }
        /// <summary>
        /// The color setters store nothing; the zone's color lives only in ZoneColor.
        /// </summary>
        public override void SetPenColor(short penColor)
        {
        }
        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }
        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }
        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }
        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }
        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }
        public override void SetCGColor(uint cgColor)
        {
        }
        /// <summary>
        /// ＩＦＣスイープドソリッドとして作成するものか判定する
        /// </summary>
        /// <returns></returns>
        public override bool IsIfcSweptShape()
        {
            return true;
        }
        /// <summary>
        /// 図形自体が保持する原点を返します。
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            // The center point of the 2D vertices, lifted to Z = Height. It is the origin of every
            // polyface here and the lower plane in GetBoundingBox.
            Math.Point normal = Math.Point.ZVector * Height;
            Point2D center = vertexs.CenterPoint;
            Math.Point basePoint = center.op_Implicit() + normal;
            return basePoint;
        }
        /// <summary>
        /// プリミティブが近しいかどうか判定する
        /// </summary>
        /// <param name="primitive"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // Non-zones are never near. Depth and Height are compared within epsilon, then the
            // full outlines with arcs divided, so a different corner radius can make two zones
            // differ.
            Zone zone = primitive as Zone;
            if (zone == null)
            {
                return false;
            }
            if (!Calc.IsNearValue(Depth, zone.Depth, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(Height, zone.Height, epsilon))
            {
                return false;
            }
            PointArray points = GetPoints(null, null, null);
            PointArray points2 = zone.GetPoints(null, null, null);
            if (!points.IsNear(points2, epsilon))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 最後のポイントと最初のポイントで垂直に線を引いて閉じていない
        /// </summary>
        private Point2DArray vertexs = null;

        /// <summary>
        /// Returns the live list. Changes made through it bypass maxRadius, so callers must keep
        /// the radius list aligned themselves.
        /// </summary>
        public Point2DArray Vertexs
        {
            get
            {
                return vertexs;
            }
        }
        /// <summary>
        /// Returns the live radius list, index-aligned with Vertexs.
        /// </summary>
        public List<double> MaxRadius
        {
            get
            {
                return maxRadius;
            }
        }

        /// <summary>
        /// インデックスの頂点の角度
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("Angle")]
        public double this[int index]
        {
            // The angle at a vertex between the edges to its previous and next neighbours,
            // wrapping at both ends. GetDisplayRadiusList converts the same kind of angle with
            // Angle.ToRadian, so it is in degrees. Example: any corner of an axis-aligned
            // rectangle gives 90.
            get
            {
                int preIndex;
                if (index == 0)
                {
                    preIndex = vertexs.Count - 1;
                }
                else
                {
                    preIndex = index - 1;
                }

                int nextIndex;
                if (index == vertexs.Count - 1)
                {
                    nextIndex = 0;
                }
                else
                {
                    nextIndex = index + 1;
                }
                Point2D currentPoint = vertexs[index];
                Point2D prePoint = vertexs[preIndex] - currentPoint;
                Point2D currentPoint2 = vertexs[index];
                Point2D nextPoint = vertexs[nextIndex] - currentPoint2;
                double angle = prePoint.Angle(nextPoint);
                return angle;
            }
        }

        /// <summary>
        /// True as soon as any stored radius is nonzero. An empty list gives false.
        /// </summary>
        public bool HasArc
        {
            get
            {
                List<double> list = maxRadius;
                using (List<double>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current != 0)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
        }

        public override bool Is2D
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// ShowItem（非ポリゴンはこちら）
        /// HideItem（正面視はこちら）
        /// どっちのアイテムにも追加することがあるので、引数を渡す形で処理している
        /// </summary>
        /// <param name="showItem"></param>
        /// <param name="hideItem"></param>		
        private bool AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem,
                                   ref Math.Mesh sideFaceMesh, ref PointArray pointsOfLower, ref PointArray pointsOfUpper,
                                   List<short> endIndexes, Math.Point entityNormal, List<bool> arcFlag)
        {
            // Side walls are drawn only when the zone has depth and the view's Z axis is not
            // parallel to world Z. In that case the side mesh is built or reused, its lines go to
            // both items, and true is returned. Otherwise the outline alone goes to the show item
            // and the hide item gets nothing.
            bool hasSideFace = false;
            if (!Calc.IsNearZero(Depth))
            {
                Math.Point zVector = Math.Point.ZVector;
                if (!Math.Point.IsParallel(entityNormal, zVector))
                {
                    hasSideFace = true;

                    AddDrawItemToByMesh(showItem, hideItem, ref sideFaceMesh, ref pointsOfLower, ref pointsOfUpper, endIndexes, entityNormal, arcFlag);
                    return hasSideFace;
                }
            }
            if (showItem != null)
            {
                AddDrawItemSelf(showItem, ref pointsOfLower, endIndexes);
            }

            return hasSideFace;
        }

        private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem,
                                   ref Math.Mesh sideFaceMesh, ref PointArray pointsOfLower, ref PointArray pointsOfUpper,
                                   List<short> endIndexes, Math.Point entityNormal, List<bool> arcFlag)
        {
            // The mesh is handed back through the ref parameter, so the hatch and paint steps of
            // the same call reuse it instead of building it again.
            if (sideFaceMesh == null)
            {
                sideFaceMesh = CreateMeshSideFace(ref pointsOfLower, ref pointsOfUpper, endIndexes, entityNormal, arcFlag);
            }


            // Lists are created only for the items that were passed, and only those items receive
            // polylines.
            List<PointFArray> showArray = null;
            List<PointFArray> hideArray = null;

            if (showItem != null)
            {
                showArray = new List<PointFArray>();
            }
            if (hideItem != null)
            {
                hideArray = new List<PointFArray>();
            }

            sideFaceMesh.GetDrawLine(showArray, hideArray);
            if (showItem != null)
            {
                showItem.AddPolyline(showArray);
            }
            if (hideItem != null)
            {
                hideItem.AddPolyline(hideArray);
            }
        }
        // この処理はシェーディングを非ポリゴンと見せる機能で正面から見える非ポリゴンはこっちを使用
        private void AddDrawItemSelf(IAddDrawItem showItem, ref PointArray pointsOfLower, List<short> endIndexes)
        {
            // Fewer than two points draw nothing.
            if (pointsOfLower.Count > 1)
            {
                PointArray pointArray = new PointArray();
                HashSet<int> hashSet = new HashSet<int>();
                // Each unvisited point with a segment starts a chain that follows endIndexes until
                // it returns to a point already in the chain or reaches a negative entry. Each
                // chain becomes one closed polyline. Example: end indices {1,2,3,0} give one loop
                // 0-1-2-3; {1,0,3,2} give two loops, 0-1 and 2-3.
                for (int i = 0; i < endIndexes.Count; i++)
                {
                    if (!hashSet.Contains(i) && endIndexes[i] >= 0)
                    {
                        List<int> list = new List<int>();
                        list.Add(i);
                        short endIndex = endIndexes[i];
                        if (endIndex >= 0)
                        {
                            while (!list.Contains((int)endIndex))
                            {
                                list.Add((int)endIndex);
                                endIndex = endIndexes[(int)endIndex];
                                if (endIndex < 0)
                                {
                                    break;
                                }
                            }
                        }
                        // Visited points are remembered, so later starts inside a chain that was
                        // already drawn are skipped.
                        hashSet.UnionWith(list);
                        pointArray = new PointArray();
                        foreach (int x in list)
                        {
                            Math.Point point = pointsOfLower[x];
                            pointArray.Add(point);
                        }
                        showItem.AddPolyline(pointArray, true);
                    }
                }
            }
        }

        /// <summary>
        /// |重力の反対が＋Zの場合には、置き換えは必要ありません
        /// |重力の反対が-Zの場合には、-Zから＋Zに＋Zから-Zに置き換えが必要になります
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            GdiItem showItem = null;
            PointArray pointsOfLower = null;

            GdiItem hideItem = null;
            PointArray pointsOfUpper = null;

            FillItem showItemFill = null;
            Math.Mesh sideFaceMesh = null;
            List<short> endIndexes;
            HatchStyle drawingHatchStyle;
            // 描画対象の形状
            short penColor = Application.CustomColors.GetPenColor(ZoneColor);

            // --- PointList --- xTran ---
            List<bool> arcFlag = new List<bool>();
            // The outline in view space, with its arc flags. zVector and depth are brought into
            // the same space below, so the upper outline is offset along the viewed Z.
            pointsOfLower = GetPoints(drawingSurface, arcFlag);
            // ------ zVector ---
            Math.Point zVector = Math.Point.ZVector;

            // ---- Depth ---
            double depth = Depth;
            if (drawingSurface != null)
            {
                Matrix matrix = drawingSurface.TransformMatrix;
                zVector *= matrix;
                double transformScale = drawingSurface.TransformScale;
                depth = transformScale * depth;
            }

            // Winding is judged from the stored corners, and the points and flags are reversed
            // together so they stay aligned.
            if (vertexs.IsClockwise())
            {
                pointsOfLower.Reverse();
                arcFlag.Reverse();
            }

            //上下
            pointsOfUpper = pointsOfLower.Clone();
            Math.Point vector = zVector * depth;
            pointsOfUpper.Move(vector);

            //線分の終了インデックスを取り出す
            endIndexes = GetEndIndexOfLine(drawingSurface, pointsOfLower);

            // sideFaceMesh starts out null and is built at most once, by the first of the line,
            // hatch or paint steps that needs it.
            sideFaceMesh = null;

            showItem = null;
            // A visible-line item is made unless NoneShowPart is set. Even then, it is made only
            // if hidden-line processing has not finished, the zone opts out of it, or the part is
            // shown hidden.
            if (!NoneShowPart)
            {
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    showItem = new GdiItem();
                    showItem.Hide = HideShowPart;
                    showItem.PenWidth = PenWidth;
                    showItem.PenPattern = PenPattern;
                    showItem.PenColor = penColor;
                }
            }

            hideItem = null;
            // A hidden-line item, always marked Hide, is made unless NoneHidePart is set.
            if (!NoneHidePart)
            {
                hideItem = new GdiItem();
                hideItem.Hide = true;
                hideItem.PenWidth = PenWidth;
                hideItem.PenPattern = PenPattern;
                hideItem.PenColor = penColor;
            }

            if (showItem != null || hideItem != null)
            {
                Math.Point entityNormal = zVector;
                AddDrawItemTo(showItem, hideItem, ref sideFaceMesh, ref pointsOfLower, ref pointsOfUpper, endIndexes, entityNormal, arcFlag);

                if (showItem != null)
                {
                    drawEntity.AddGdiItem(showItem);
                }

                if (hideItem != null)
                {
                    drawEntity.AddGdiItem(hideItem);
                }
            }

            // メッシュ作成
            GdiItem showItemHatchStly;
            // A hatch needs a nonzero HatchStyle that maps to a style for HatchPitch, under the
            // same visibility rule as the show item.
            if (!NoneShowPart && HatchStyle != 0)
            {
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    float hatchPitch = HatchPitch;
                    short hatchStyle = HatchStyle;
                    drawingHatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                    if (drawingHatchStyle != null)
                    {
                        showItemHatchStly = new GdiItem();
                        showItemHatchStly.Hide = HideShowPart;
                        showItemHatchStly.PenColor = penColor;
                        showItemHatchStly.PenWidth = (short)GetDrawingHatchPenWidth(drawingHatchStyle, HatchWidth);
                        showItemHatchStly.PenPattern = 1;
                        // Only the face toward the view is hatched: the lower outline when the
                        // viewed Z is at or below -0.001, the upper one when at or above 0.001,
                        // and neither when seen edge-on. Each triangle is passed as four points
                        // with its last vertex repeated. The side walls are hatched from the mesh.
                        double value = zVector.Z;
                        if (value <= -0.001)
                        {
                            List<short> sortedIntVerts = new Point2DArray(pointsOfLower).DivideTriangle();
                            for (int index = 2; index < sortedIntVerts.Count; index += 3)
                            {
                                Math.Point point1 = pointsOfLower[sortedIntVerts[index]];
                                Math.Point point2 = pointsOfLower[sortedIntVerts[index]];
                                Math.Point point3 = pointsOfLower[sortedIntVerts[index - 1]];
                                Math.Point point4 = pointsOfLower[sortedIntVerts[index - 2]];
                                showItemHatchStly.AddHatch(point4, point3, point2, point1, drawingHatchStyle);
                            }
                        }
                        if (value >= 0.001)
                        {
                            List<short> sortedIntVerts = new Point2DArray(pointsOfUpper).DivideTriangle();
                            for (int index = 2; index < sortedIntVerts.Count; index += 3)
                            {
                                Math.Point point1 = pointsOfUpper[sortedIntVerts[index]];
                                Math.Point point2 = pointsOfUpper[sortedIntVerts[index]];
                                Math.Point point3 = pointsOfUpper[sortedIntVerts[index - 1]];
                                Math.Point point4 = pointsOfUpper[sortedIntVerts[index - 2]];
                                showItemHatchStly.AddHatch(point4, point3, point2, point1, drawingHatchStyle);
                            }
                        }
                        if (sideFaceMesh == null)
                        {
                            sideFaceMesh = CreateMeshSideFace(ref pointsOfLower, ref pointsOfUpper, endIndexes, zVector, arcFlag);
                        }
                        showItemHatchStly.AddHatch(sideFaceMesh, drawingHatchStyle);
                        drawEntity.AddGdiItem(showItemHatchStly);
                    }
                }
            }

            // Paint is added when the entity allows painting and ShowPaint is set.
            if (!drawEntity.NonePaint && ShowPaint)
            {
                showItemFill = new FillItem();
                showItemFill.PenColor = penColor;
                showItemFill.Alpha = AlphaPaint;
                showItemFill.Always = AlwaysPaint;
                // The lower face is filled from a reversed copy, so pointsOfLower keeps the order
                // the side mesh uses. The upper face is filled as is.
                if (zVector.Z <= -0.001)
                {
                    PointArray pointList = pointsOfLower.Clone();
                    pointList.Reverse();
                    showItemFill.AddPolyline(pointList);
                }
                if (zVector.Z >= 0.001)
                {
                    showItemFill.AddPolyline(pointsOfUpper);
                }
                if (sideFaceMesh == null)
                {
                    sideFaceMesh = CreateMeshSideFace(ref pointsOfLower, ref pointsOfUpper, endIndexes, zVector, arcFlag);
                }
                showItemFill.AddMesh(sideFaceMesh);
                drawEntity.AddFillItem(showItemFill);
            }
        }

        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
        }

        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // Shading is made only for zones that are shown and not hidden. Arcs are divided by
            // the application's shading divide setting, with no view transform.
            if (!NoneShowPart && !HideShowPart)
            {
                ShadingItem shadingItem = new ShadingItem();
                shadingItem.Color = (uint)ZoneColor.ToArgb();

                List<bool> arcFlag = new List<bool>();
                PointArray pointsOfLower = GetPoints(null, arcFlag, Application.ShadingSettings.DivideSetting);

                // An empty outline adds nothing.
                if (pointsOfLower.Count > 0)
                {
                    if (vertexs.IsClockwise())
                    {
                        pointsOfLower.Reverse();
                        arcFlag.Reverse();
                    }
                    PointArray pointsOfUpper = pointsOfLower.Clone();

                    Math.Point vector = Math.Point.ZVector * Depth;
                    pointsOfUpper.Move(vector);

                    Math.Point normal = -Math.Point.ZVector;
                    // Vertices 0..n−1 form the bottom ring with a -Z normal; n..2n−1 form the top
                    // ring with +Z.
                    shadingItem.AddVertex(pointsOfLower, normal);

                    normal = Math.Point.ZVector;
                    shadingItem.AddVertex(pointsOfUpper, normal);

                    List<short> tris = new Point2DArray(pointsOfLower).DivideTriangle();
                    short vertexCount = (short)pointsOfLower.Count;
                    // Bottom triangles go in reverse order (third, second, first), and top
                    // triangles in forward order shifted by n, so the two caps face opposite ways.
                    for (int i = 0; i < tris.Count - 2; i += 3)
                    {
                        shadingItem.AddTriangle(tris[i + 2], tris[i + 2 - 1], tris[i]);
                    }
                    for (int i = 0; i < tris.Count - 2; i += 3)
                    {
                        int index3 = tris[i + 1 + 1] + vertexCount;
                        int index2 = tris[i + 1] + vertexCount;
                        int index1 = tris[i] + vertexCount;
                        shadingItem.AddTriangle((short)index1, (short)index2, (short)index3);
                    }

                    // GetRidgelineParameter fills the ridgeline flags and a wall direction for
                    // each point. The directions become the normals of the wall vertices.
                    bool[] ridgeFlags = new bool[pointsOfLower.Count];
                    Math.Point[] directions = new Math.Point[pointsOfLower.Count];
                    List<short> pointList = GetEndIndexOfLine(null, pointsOfLower);
                    PolyfaceSolid.GetRidgelineParameter(pointsOfLower, pointsOfLower, pointsOfUpper, pointList, null, true, ridgeFlags, directions);

                    // Wall vertices are appended after both rings, starting at 2n, as lower/upper
                    // pairs.
                    int vertexIndex = vertexCount * 2;
                    bool isFirst = true;
                    int i2 = 0;
                    int count = vertexCount;
                    while (i2 < count)
                    {
                        int endIndex = pointList[i2];
                        if (endIndex >= 0)
                        {
                            // The first wall adds one extra start pair before the rest of the loop
                            // logic.
                            if (isFirst)
                            {
                                Math.Point point = pointsOfLower[i2];
                                shadingItem.AddVertex(point, directions[i2]);
                                Math.Point point2 = pointsOfUpper[i2];
                                shadingItem.AddVertex(point2, directions[i2]);
                            }
                            // At a straight start, a fresh pair is added so the wall gets its own
                            // normals at a sharp corner, plus a vertical edge line unless the
                            // point is a ridgeline. At an arc start, the previous wall's end pair
                            // is reused, so curved walls share vertices. Example: if the first
                            // start is straight, the pair at 2n is the extra one, 2n+2 starts the
                            // quad and 2n+4 ends it.
                            if (!arcFlag[i2])
                            {
                                Math.Point point = pointsOfLower[i2];
                                shadingItem.AddVertex(point, directions[i2]);
                                Math.Point point2 = pointsOfUpper[i2];
                                shadingItem.AddVertex(point2, directions[i2]);
                                vertexIndex += 2;
                                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                                {
                                    if (!ridgeFlags[i2])
                                    {
                                        shadingItem.AddLine((short)vertexIndex, (short)(vertexIndex + 1));
                                    }
                                }
                            }
                            Math.Point point3 = pointsOfLower[endIndex];
                            shadingItem.AddVertex(point3, directions[endIndex]);
                            Math.Point point4 = pointsOfUpper[endIndex];
                            shadingItem.AddVertex(point4, directions[endIndex]);
                            // The quad (v, v+2, v+3, v+1) joins the start pair to the end pair
                            // just added. vertexIndex then moves to the end pair, so the next wall
                            // can start there.
                            short index = (short)(vertexIndex + 2);
                            shadingItem.AddTriangle((short)vertexIndex, index, (short)(vertexIndex + 3), (short)(vertexIndex + 1));
                            vertexIndex = index;
                            isFirst = false;
                        }
                        i2++;
                    }
                    // Edge lines run along the bottom and top rims for every segment, using the
                    // ring vertices.
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                    {
                        for (int i3 = 0; i3 < vertexCount; i3++)
                        {
                            int endIndex = pointList[i3];
                            if (endIndex >= 0)
                            {
                                shadingItem.AddLine((short)i3, (short)endIndex);
                                shadingItem.AddLine((short)(vertexCount + i3), (short)(vertexCount + endIndex));
                            }
                        }
                    }
                    shadingItem.ReCalcNormal(true);
                    shadingEntity.Add(shadingItem);
                }
            }
        }


        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            // 面作成用ポイント
            PointArray pointsOfLower = null;
            PointArray pointsOfUpper = null;

            // ------ PointList --- xTran ---
            List<bool> arcFlag = new List<bool>();
            // Prepares the outline the same way as the draw path, but the lower outline is also
            // moved by TransformOffset. drawingSurface is used without a null check, so one must
            // be given.
            PointArray pointArray = GetPoints(drawingSurface, arcFlag);

            // ------- zVector -------
            Math.Point zVector = Math.Point.ZVector;
            Matrix matrix = drawingSurface.TransformMatrix;
            zVector *= matrix;

            // -------- Depth --------
            double depth = Depth;
            depth *= drawingSurface.TransformScale;

            pointsOfLower = pointArray.Clone();
            pointsOfLower.Move(drawingSurface.TransformOffset);
            if (vertexs.IsClockwise())
            {
                pointsOfLower.Reverse();
                arcFlag.Reverse();
            }

            pointsOfUpper = pointsOfLower.Clone();
            Math.Point vector = zVector * depth;
            pointsOfUpper.Move(vector);

            //線分の終了インデックスを取り出す	
            List<short> endIndexes = GetEndIndexOfLine(drawingSurface, pointsOfLower);

            //-------------
            //面作成
            //-------------
            short penColor = Application.CustomColors.GetPenColor(ZoneColor);
            PrimitiveList primitives = new PrimitiveList();
            Math.Mesh sideFaceMesh = null;

            // The corner-based box is transformed the same way and tested against the export
            // range. A zone fully outside gets an empty list.
            Box box = GetBoundingBox();

            box.Rotate(drawingSurface.TransformMatrix);
            box.Scale(drawingSurface.TransformScale);
            box.Move(drawingSurface.TransformOffset);

            Math.Rectangle.ContainsRes contains = explode2DSettings.Range.Contains3D(box);
            if (contains != Math.Rectangle.ContainsRes.Outside)
            {
                sideFaceMesh = null;
                // Boundary lines need the zone to be shown, not hidden and not PaintOnly, with
                // hidden lines unfinished or skipped for this zone. The hatch is produced only
                // inside this block.
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
                {
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
                    {
                        PrimitiveCreator bounderyLineCreator = new PrimitiveCreator();
                        bounderyLineCreator.PenColor = penColor;
                        bounderyLineCreator.PenWidth = PenWidth;
                        bounderyLineCreator.PenPattern = PenPattern;

                        // No hide item is passed, so only visible lines are created. Each line is
                        // exploded again without a surface and carries HL_NoneHiddenLine.
                        AddDrawItemTo(bounderyLineCreator, null, ref sideFaceMesh, ref pointsOfLower, ref pointsOfUpper, endIndexes, zVector, arcFlag);

                        using (List<Primitive>.Enumerator enumerator = bounderyLineCreator.List.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                Primitive current = enumerator.Current;
                                current.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                primitives.AddRange(current.Explode2D(explode2DSettings, null));
                            }
                        }
                        short hatchStyle = HatchStyle;
                        if (hatchStyle != 0)
                        {
                            float hatchPitch = HatchPitch;
                            HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                            if (hatchStyle2 != null)
                            {
                                PrimitiveCreator hatchCreator = new PrimitiveCreator();
                                hatchCreator.PenColor = penColor;
                                hatchCreator.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                                hatchCreator.PenPattern = 1;
                                // Uses the same face choice as the draw path: the lower face when
                                // the viewed Z is at or below -0.001, the upper face when at or
                                // above 0.001. Triangles are passed with their last vertex
                                // repeated, and empty triangulations are skipped.
                                double z = zVector.Z;
                                if (z <= -0.001)
                                {
                                    List<short> list = new Point2DArray(pointsOfLower)
                                       .DivideTriangle();
                                    if (list.Count > 2)
                                    {
                                        for (int i = 2; i < list.Count; i += 3)
                                        {
                                            Math.Point point3 = pointsOfLower[list[i]];
                                            Math.Point point4 = pointsOfLower[list[i]];
                                            Math.Point point5 = pointsOfLower[list[i - 1]];
                                            Math.Point point6 = pointsOfLower[list[i - 2]];
                                            hatchCreator.AddHatch(point6, point5, point4, point3, hatchStyle2);
                                        }
                                    }
                                }
                                if (z >= 0.001)
                                {
                                    List<short> upperTriangles = new Point2DArray(pointsOfUpper).DivideTriangle();
                                    if (upperTriangles.Count > 2)
                                    {
                                        for (int j = 2; j < upperTriangles.Count; j += 3)
                                        {
                                            Math.Point point7 = pointsOfUpper[upperTriangles[j]];
                                            Math.Point point8 = pointsOfUpper[upperTriangles[j]];
                                            Math.Point point9 = pointsOfUpper[upperTriangles[j - 1]];
                                            Math.Point point10 = pointsOfUpper[upperTriangles[j - 2]];
                                            hatchCreator.AddHatch(point10, point9, point8, point7, hatchStyle2);
                                        }
                                    }
                                }
                                if (sideFaceMesh == null)
                                {
                                    sideFaceMesh = CreateMeshSideFace(ref pointsOfLower, ref pointsOfUpper, endIndexes, zVector, arcFlag);
                                }
                                hatchCreator.AddHatch(sideFaceMesh, hatchStyle2);
                                using (List<Primitive>.Enumerator enumerator = hatchCreator.List.GetEnumerator())
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        Primitive current2 = enumerator.Current;
                                        current2.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                        primitives.AddRange(current2.Explode2D(explode2DSettings, null));
                                    }
                                }
                            }
                        }
                    }
                }
                if (ShowPaint)
                {
                    // Paint needs ShowPaint, then either NonePaint unset or AlwaysPaint set, then
                    // either PaintOnly or AlwaysPaint unset. Example: PaintOnly together with
                    // AlwaysPaint skips the paint here.
                    if (!explode2DSettings.NonePaint || AlwaysPaint)
                    {
                        if (!explode2DSettings.PaintOnly || !AlwaysPaint)
                        {
                            PrimitiveCreator paintCreator = new PrimitiveCreator();
                            paintCreator.PenColor = penColor;
                            paintCreator.AlphaPaint = AlphaPaint;
                            paintCreator.AlwaysPaint = AlwaysPaint;
                            double z = zVector.Z;
                            if (z <= -0.001)
                            {
                                // The bottom paint uses a reversed copy, so pointsOfLower keeps
                                // the order that the side mesh needs.
                                PointArray pointList = pointsOfLower.Clone();
                                pointList.Reverse();
                                paintCreator.AddPaint(pointList);
                            }
                            if (z >= 0.001)
                            {
                                paintCreator.AddPaint(pointsOfUpper);
                            }
                            if (sideFaceMesh == null)
                            {
                                sideFaceMesh = CreateMeshSideFace(ref pointsOfLower, ref pointsOfUpper, endIndexes, zVector, arcFlag);
                            }
                            paintCreator.AddPaint(sideFaceMesh);
                            using (List<Primitive>.Enumerator enumerator = paintCreator.List.GetEnumerator())
                            {
                                while (enumerator.MoveNext())
                                {
                                    Primitive current3 = enumerator.Current;
                                    primitives.AddRange(current3.Explode2D(explode2DSettings, null));
                                }

                            }
                        }
                    }
                }
            }
            return primitives;
        }

        /// <summary>
        /// Zoneは3D分割しないため、nullを返す。
        /// </summary>
        /// <param name="explode3DSettings"></param>
        /// <returns></returns>
        public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
        {
            // Callers get null rather than an empty list.
            return null;
        }

        /// <summary>
        /// プリミティブを移動する
        /// </summary>
        /// <param name="vector"></param>
        public override void Move(Math.Point vector)
        {
            // The corners, lifted to Height, are moved; their X and Y become the new vertices, and
            // their shared Z becomes the new Height. Example: Height 2 moved by (1, 0, 3) gives
            // Height 5.
            PointArray edgePts = GetEdgePoints(null);
            edgePts.op_AdditionAssignment(vector);
            Point2DArray vtx = new Point2DArray(edgePts);
            vertexs.Clear();
            vertexs.Add(vtx);
            Math.Point cPoint = edgePts.CenterPoint;
            Height = cPoint.Z;
        }

        /// <summary>
		/// プリミティブを回転する
		/// </summary>
		/// <param name="mat"></param>
		public override void Rotate(Matrix mat)
        {
            // Applied only when +Z maps to +Z (the same test as CanRotate); otherwise nothing
            // changes. Only the new X and Y are kept, and Height and the radii are not changed
            // here.
            PointArray pointArray = GetEdgePoints(null);

            // 重力方向が高さ方向と一致しないものは回転処理を行わない
            Math.Point normalTarget = Math.Point.ZVector * mat;
            Math.Point normal = Math.Point.ZVector;
            if (normalTarget.IsNear(normal))
            {
                pointArray *= mat;

                Point2DArray vtx = new Point2DArray(pointArray);
                vertexs.Clear();
                vertexs.Add(vtx);
            }
        }

        /// <summary>
        /// 図形を反転させる3D
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public override void Reverse(bool x, bool y, bool z)
        {
            // Mirrors the lifted corners on the chosen axes and keeps only X and Y. Height and the
            // radius order are unchanged, and a flipped winding is undone later by the IsClockwise
            // checks in the mesh and drawing paths.
            PointArray pointArray = GetEdgePoints(null);
            pointArray.Reverse(x, y, z);

            Point2DArray vtx = new Point2DArray(pointArray);
            vertexs.Clear();
            vertexs.Add(vtx);
        }

        /// <summary>
        /// プリミティブを拡大・縮小する
        /// </summary>
        /// <param name="scale"></param>
        public override void Scale(double scale)
        {
            // Scales the lifted corners and keeps only X and Y. Height, Depth and the radii are
            // not scaled here.
            PointArray pointArray = GetEdgePoints(null);
            pointArray *= scale;

            Point2DArray vtx = new Point2DArray(pointArray);
            vertexs.Clear();
            vertexs.Add(vtx);
        }
    }
}
