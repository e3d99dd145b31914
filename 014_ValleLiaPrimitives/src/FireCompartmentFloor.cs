/*
 * Represents a floor compartment as a prism: GetEdgePoints lifts the 2D outline in vertexs to Z =
 * Height, and can also rotate and scale it into a drawing surface. A clone of that outline, moved
 * by Depth along the (transformed) +Z, forms the second ring. Drawing, hatching, painting,
 * shading, mesh building and 2D explosion all start from that pair of rings, make the outline
 * counter-clockwise, triangulate it in 2D and add side quads between the rings. Move, Rotate,
 * Scale and Reverse transform the lifted points and store only their X and Y back. Read/Write and
 * Get/SetParameter exchange the same fields under key-prefixed names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    /// <summary>
    /// 床（面積区画）
    /// </summary>
    [Serializable()]
    public class FireCompartmentFloor : Primitive
    {
        /// <summary>
        /// 頂点リスト
        /// </summary>
        private Point2DArray vertexs = new Point2DArray();

        /// <summary>
        /// ペンの色
        /// </summary>
        public Int16 PenColor = 0;

        /// <summary>
        /// ペンの太さ
        /// </summary>
        public Int16 PenWidth = 0;

        /// <summary>
        /// ペンのパターン
        /// </summary>
        public Int16 PenPattern = 0;

        /// <summary>
        /// ハッチング種類
        /// </summary>
        public Int16 HatchStyle = 0;

        /// <summary>
        /// ハッチング間隔
        /// </summary>
        public Single HatchPitch = 0f;

        /// <summary>
        /// ハッチングの太さ
        /// </summary>
        public Int16 HatchWidth = 0;

        /// <summary>
        /// 属性カラー
        /// </summary>
        public UInt32 CGColor = 0xffffffff;

        /// <summary>
        /// 奥行き
        /// </summary>
        public Double Depth = 0.0;

        /// <summary>
        /// 基準高さ
        /// </summary>
        public Double Height = 0.0;

        /// <summary>
        /// 取得頂点リスト
        /// </summary>
        public Point2DArray Vertexs
        {
            get
            {
                // The outline holds X and Y only; its Z comes from Height when GetEdgePoints lifts
                // it, and the other ring's offset comes from Depth.
                return this.vertexs;
            }
        }

        /// <summary>
        /// 二次元的な図形かどうか
        /// </summary>
        public override Boolean Is2D
        {
            get
            {
                // Always false: although the data is a 2D outline, the floor is handled as a solid
                // with a Depth extent in every output method.
                return false;
            }
        }

        /// <summary>
        /// 面の表示アイテムを DrawEntity に追加する
        /// </summary>
        /// <param name="showItem"></param>
        /// <param name="hideItem"></param>
        /// <param name="sideFaceMesh"></param>
        /// <param name="pointsOfLower"></param>
        /// <param name="pointsOfUpper"></param>
        /// <param name="entityNormal"></param>
        private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, ref ValleLia.Math.Mesh sideFaceMesh, ref PointArray pointsOfLower, ref PointArray pointsOfUpper, Math.Point entityNormal)
        {
            // Only the first outline array is drawn, as one closed polyline into showItem. Nothing
            // is added when showItem is null or that outline has fewer than two points. Callers
            // pass their Height-level face here, so the Depth-offset ring and the side edges get
            // no polyline from this method.
            if (showItem != null)
            {
                if (pointsOfLower.Count > 1)
                {
                    showItem.AddPolyline(pointsOfLower, true);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 面の表示アイテムを選択 DrawEntity に追加する
        /// </summary>
        /// <param name="showItem"></param>
        /// <param name="pointsOfLower"></param>
        private void AddDrawItemSelf(IAddDrawItem showItem, ref PointArray pointsOfLower)
        {
            // Same outline rule as AddDrawItemTo but without the null check, so showItem must be
            // non-null.
            if (pointsOfLower.Count > 1)
            {
                showItem.AddPolyline(pointsOfLower, true);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外形余白線を含むバウンディグボックスを取得する
        /// </summary>
        /// <returns></returns>
        public override Box GetBoundingBox()
        {
            // The polyface is built with world X as its in-plane direction, so this box is aligned
            // to X. GetBoundingBoxByLongSideReference runs the same computation with a direction
            // taken from the edge points instead.
            var pf = this.GetPolyface(true);
            var res = this.GetBoundingBox(pf);
            return res;
        }

        /// <summary>
        /// 外形余白線を含むバウンディグボックスを取得する
        /// </summary>
        /// <param name="pf"></param>
        /// <returns></returns>
        private Box GetBoundingBox(Polyface pf)
        {
            Math.Rectangle range;
            Box res;
            Matrix mtxToPlane;
            PointArray pointArray;
            Math.Point point;
            Math.Point point5;
            Math.Point offset;
            Math.Point point7;
            Plane plane2;
            Plane plane;
            Math.Point centerOnPlane;
            Math.Point firstPoint;
            Math.Point lastPoint;
            int index;

            // The polyface range supplies the box's orientation, width, height and center in the
            // outline plane. The rest of the method adds the extent along the normal, which the
            // flat range does not carry.
            range = pf.GetRange();
            res = new Box();
            res.Normal = range.Normal;
            res.Vector = range.Vector;
            res.Width = range.Width;
            res.Height = range.Height;
            res.Center = range.Center;
            // The code reads the Z of points multiplied by this matrix as their offset along
            // res.Normal, which is how the thickness is measured below.
            mtxToPlane = Matrix.ToPlane(res.Normal, res.Vector);
            pointArray = new PointArray();
            // plane2 is the horizontal plane through the base point at Z = Height. The plane built
            // next is the same plane shifted by Depth along +Z, the other face of the prism.
            plane2 = new Plane();
            plane2.Point = this.GetBasePoint();
            plane2.Normal = Math.Point.ZVector;
            plane = new Plane();
            point = Math.Point.ZVector * this.Depth;
            point5 = plane2.Point + point;
            plane.Point = point5;
            point7 = Math.Point.ZVector;
            plane.Normal = point7;
            index = 0;
            do
            {
                Math.Point edgePoint;
                Math.Point lowerPoint;
                Math.Point upperPoint;

                // Each of the four range corners is projected along the range normal onto both
                // face planes, giving eight points whose spread in the box frame spans the prism's
                // thickness.
                edgePoint = range.get_Edge(index);
                lowerPoint = plane2.Project(edgePoint, range.Normal) * mtxToPlane;
                // Points go in through AddZSort, and after the loop the code treats the first and
                // last entries as the lowest and highest Z.
                pointArray.AddZSort(lowerPoint);
                upperPoint = plane.Project(edgePoint, range.Normal) * mtxToPlane;
                pointArray.AddZSort(upperPoint);
                index = index + 1;
            }
            while (index < 4);
            centerOnPlane = res.Center * mtxToPlane;
            firstPoint = pointArray[0];
            lastPoint = pointArray[pointArray.Count - 1];
            // Depth is the distance between those two extremes. For example, with Height 0, Depth
            // 3 and a horizontal range, the projected points lie 3 apart in box Z, giving a box
            // Depth of 3.
            res.Depth = System.Math.Abs(firstPoint.Z - lastPoint.Z);
            firstPoint = pointArray[0];
            // The center is then shifted along the normal by the difference between the first
            // sorted point's Z and the center's Z, so its normal-direction coordinate matches that
            // first point.
            offset = res.Normal * (firstPoint.Z - centerOnPlane.Z);
            res.Center.op_AdditionAssignment(offset);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// ポリフェイスを取得すする
        /// </summary>
        /// <param name="isXVector"></param>
        /// <returns></returns>
        public Polyface GetPolyface([MarshalAs(UnmanagedType.U1)]Boolean isXVector)
        {
            Polyface polyface;
            PointArray edges;
            Math.Point basePoint;
            Math.Point normal;
            Math.Point vector;

            // The polyface is anchored at GetBasePoint (outline center at Height) with +Z as its
            // normal; only its in-plane direction depends on isXVector.
            polyface = new Polyface();
            edges = this.GetEdgePoints();
            basePoint = this.GetBasePoint();
            polyface.Point = basePoint;
            normal = Math.Point.ZVector;
            polyface.Normal = normal;
            if (isXVector)
            {
                vector = Math.Point.XVector;
                polyface.Vector = vector;
            }
            else
            {
                // With isXVector false the direction is taken from the edge points by
                // GetMaxLengthPointsVector, which is what GetBoundingBoxByLongSideReference relies
                // on.
                vector = edges.GetMaxLengthPointsVector(true);
                polyface.Vector = vector;
            }
            polyface.SetPoints(edges);
            GC.KeepAlive(this);
            return polyface;
        }

        /// <summary>
        /// ポリフェイスを設定する
        /// </summary>
        /// <param name="polyface"></param>
        public void SetPolyface(Polyface polyface)
        {
            Int32 istep;
            PointArray arrayOfPoints;

            // Only the X and Y of each polyface point are kept, through AddVertex. Height and
            // Depth are not touched, so a polyface at another Z still leaves the floor at its
            // current Height.
            arrayOfPoints = polyface.GetPoints();
            // The outline is cleared first, so an empty polyface leaves the floor with no
            // vertices.
            this.vertexs.Clear();
            istep = 0;
            if (0 < arrayOfPoints.Count)
            {
                do
                {
                    Math.Point point;

                    point = arrayOfPoints[istep];
                    this.AddVertex(point);
                    istep = (istep + 1);
                }
                while (istep < arrayOfPoints.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定された分割設定でメッシュを作成する
        /// </summary>
        /// <param name="divideSetting">分割設定</param>
        /// <returns>作成されたメッシュ</returns>
        public override ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            Math.Point entityNormal;
            PointArray edgeLoop, pointsOfLower;

            pointsOfLower = null;
            edgeLoop = null;

            // 面の法線は常に同じ
            entityNormal = Math.Point.ZVector;
            
            // edgeLoop is the outline at Z = Height, and its clone moved by Depth along +Z becomes
            // the second ring. With Height 2 and Depth 0.5 the rings lie at Z 2 and 2.5.
            edgeLoop = this.GetEdgePoints();

            pointsOfLower = edgeLoop.Clone();
            Math.Point point;
            point = entityNormal * this.Depth;
            // Nothing here restricts the sign of Depth; a negative value puts the moved ring below
            // Z = Height, so the array passed as upper is then the lower one.
            pointsOfLower.Move(point);

            // メッシュを作成する
            return this.CreateMesh(ref edgeLoop, ref pointsOfLower, entityNormal, 0.0);
        }

        /// <summary>
        /// インデックスリストからメッシュを作成する
        /// </summary>
        /// <param name="pointsOfLower">下面の頂点リスト</param>
        /// <param name="pointsOfUpper">上面の頂点リスト</param>
        /// <param name="faceIndices">底面と上面の頂点のインデックスリスト</param>
        /// <returns></returns>
        public ValleLia.Math.Mesh CreateMesh(PointArray pointsOfLower, PointArray pointsOfUpper, List<Int16> faceIndices)
        {
            ValleLia.Math.Mesh mesh;
            Int16 count, offset, sideIndex;
            Int32 istep;

            // The vertex layout is fixed: pointsOfLower take indices 0..count-1 and pointsOfUpper
            // take count and up. Both arrays must have the same length for the cap and side
            // indices to line up. If either array is null, an empty mesh is returned.
            mesh = new ValleLia.Math.Mesh();
            // 底面と頂点と面を作成する
            if (pointsOfLower != null && pointsOfUpper != null)
            {
                mesh.AddVertex(pointsOfLower);
                mesh.AddVertex(pointsOfUpper);

                // Indices are Int16, so twice the vertex count must stay within the Int16 range
                // for the upper-ring indices to be valid.
                count = (Int16)pointsOfLower.Count;

                // 上面と下面を作成する
                istep = 0;
                // faceIndices holds triangles as consecutive triples. The lower cap passes each
                // triple in reverse order (third, second, first) and repeats the first as a fourth
                // index, giving it the opposite winding of the upper cap. With six indices the
                // loop runs for istep 0 and 3.
                if (0 < (faceIndices.Count - 2))
                {
                    do
                    {
                        mesh.AddFace(faceIndices[istep + 2], faceIndices[(istep + 2) - 1], faceIndices[istep], faceIndices[istep]);
                        istep = (istep + 3);
                    }
                    while (istep < (faceIndices.Count - 2));
                }

                if (0 < (faceIndices.Count - 2))
                {
                    // The upper cap walks the same triples with istep pointing at each triple's
                    // last entry (2, 5, ...). It keeps their order and shifts every index by
                    // count; the test istep - 2 < Count - 2 is the same bound as the lower cap's.
                    istep = 2;
                    do
                    {
                        Int16 t, s;

                        t = (Int16)(faceIndices[istep] + count);
                        s = (Int16)(faceIndices[istep] + count);
                        offset = (Int16)(faceIndices[istep - 1] + count);
                        mesh.AddFace((Int16)(faceIndices[istep - 2] + count), offset, s, t);
                        istep = (istep + 3);
                    }
                    while (istep - 2 < faceIndices.Count - 2);
                }

                // 側面を作成する
                sideIndex = 0;
                // One quad per outline edge joins vertex i and its successor on the lower ring to
                // the same pair on the upper ring, and the successor wraps to 0 after the last
                // vertex. For count 4 the last quad is (3, 0, 4, 7).
                if (0 < count)
                {
                    Int16 next;
                    Int16 nextIndex;

                    do
                    {
                        next = (Int16)(sideIndex + 1);
                        nextIndex = next;
                        if (nextIndex != count)
                        {
                            offset = nextIndex;
                        }
                        else
                        {
                            offset = 0;
                        }
                        nextIndex = offset;
                        mesh.AddFace(sideIndex, nextIndex, (Int16)(nextIndex + count), (Int16)(sideIndex + count));
                        sideIndex = next;
                    }
                    while (sideIndex < count);
                }

                GC.KeepAlive(this);
                return mesh;
            }
            return mesh;
        }

        /// <summary>
        /// メッシュオブジェクトを作成する
        /// </summary>
        /// <param name="pointsOfLower">下面の頂点リスト</param>
        /// <param name="pointsOfUpper">上面の頂点リスト</param>
        /// <param name="entityNormal">面に垂直なベクトル（厚み方向を示します）</param>
        /// <param name="gap">隙間 (＋の場合、上下を広げ、－の場合狭める)</param>
        public ValleLia.Math.Mesh CreateMesh(ref PointArray pointsOfLower, ref PointArray pointsOfUpper, Math.Point entityNormal, Double gap)
        {
            Int32 istep, istep2;
            Point2DArray edgeLoop;
            List<Int16> faceIndices;

            // 余白付き
            if (gap != 0.0)
            {
                // A nonzero gap moves every lower point by -entityNormal*gap and every upper point
                // by +entityNormal*gap. With normal +Z, rings at 0 and 1 and a gap of 0.1, they
                // move to -0.1 and 1.1; a negative gap brings them together. The arrays are passed
                // by ref and changed in place, so the caller sees the moved points.
                istep2 = 0;
                if (0 < pointsOfLower.Count)
                {
                    do
                    {
                        Math.Point gapPoint;
                        Math.Point clone;
                        
                        gapPoint = -(entityNormal * gap);
                        clone = pointsOfLower[istep2] + gapPoint;
                        pointsOfLower[istep2] = clone;
                        istep2 = (istep2 + 1);
                    }
                    while (istep2 < pointsOfLower.Count);
                }
                istep = 0;
                if (0 < pointsOfUpper.Count)
                {
                    do
                    {
                        Math.Point point, point3;

                        point3 = entityNormal * gap;
                        point = pointsOfUpper[istep] + point3;
                        pointsOfUpper[istep] = point;
                        istep = (istep + 1);
                    }
                    while (istep < pointsOfUpper.Count);
                }
            }
            // Winding is decided from the stored 2D outline, not from the passed arrays. When it
            // is clockwise, all three are reversed together so the triangulation indices still
            // address matching positions in pointsOfLower and pointsOfUpper. This reversal also
            // changes the caller's arrays.
            edgeLoop = this.vertexs.Clone();
            if (edgeLoop.IsClockwise())
            {
                edgeLoop.Reverse();
                pointsOfLower.Reverse();
                pointsOfUpper.Reverse();
            }
            // Triangulation runs on the 2D outline. Its indices are valid for both 3D rings
            // because they come from the same vertex order.
            faceIndices = edgeLoop.DivideTriangle();
            GC.KeepAlive(this);
            return this.CreateMesh(pointsOfLower, pointsOfUpper, faceIndices); 
        }

        /// <summary>
        /// 側面メッシュを作成する（更新版）
        /// </summary>
        /// <param name="pointsOfLower">下面の頂点リスト</param>
        /// <param name="pointsOfUpper">上面の頂点リスト</param>
        /// <param name="entityNormal">面に垂直なベクトル（厚み方向を示します）</param>
        /// <returns></returns>
        public ValleLia.Math.Mesh CreateMeshSideFace(ref PointArray pointsOfLower, ref PointArray pointsOfUpper, Math.Point entityNormal)
        {
            ValleLia.Math.Mesh mesh;
            Int16 istep;
            Int32 pointCount;
            ValleLia.Math.Mesh.FaceEdgeFlags lowerEdgeFlags;
            ValleLia.Math.Mesh.FaceEdgeFlags upperEdgeFlags;

            // No cap faces are added here, only one side quad per edge. Lower-ring vertices take
            // indices 0..n-1 and upper-ring vertices take n..2n-1.
            mesh = new ValleLia.Math.Mesh();

            mesh.AddVertex(pointsOfLower);
            mesh.AddVertex(pointsOfUpper);

            // Edge flags depend on the direction of the face normal. The lower ring's edges get
            // FrameEdge5 when normal Z is at most -0.001, the upper ring's get FrameEdge5 when it
            // is at least 0.001, and each gets FrameEdge1 otherwise. These are the same thresholds
            // the callers use to pick which cap to hatch or paint; a normal with Z near 0 gives
            // FrameEdge1 on both rings.
            if (entityNormal.Z <= -0.001)
            {
                lowerEdgeFlags = ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge5;
            }
            else
            {
                lowerEdgeFlags = ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge1;
            }
            if (entityNormal.Z >= 0.001)
            {
                upperEdgeFlags = ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge5;
            }
            else
            {
                upperEdgeFlags = ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge1;
            }
            // Each quad runs lower i, lower next, upper next, upper i, and its vertical edges
            // always get FrameEdge1. With four points the closing quad is (3, 0, 4, 7).
            pointCount = pointsOfLower.Count;
            istep = 0;
            if (0 < pointCount)
            {
                Int16 next;
                Int32 lastIndex;
                Int16 nextIndex;

                lastIndex = (pointCount - 1);
                do
                {
                    if (istep == lastIndex)
                    {
                        next = 0;
                    }
                    else
                    {
                        next = (Int16)(istep + 1);
                    }
                    nextIndex = next;
                    mesh.AddFace(istep, nextIndex, (Int16)(nextIndex + pointCount), (Int16)(istep + pointCount), lowerEdgeFlags, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge1, upperEdgeFlags, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge1);
                    istep = (Int16)(istep + 1);
                }
                while (istep < pointCount);
            }
            GC.KeepAlive(this);
            return mesh;
        }

        /// <summary>
        /// 床の頂点リストを取得する
        /// </summary>
        /// <returns></returns>
        public PointArray GetEdgePoints(IDrawingSurface drawingSurface)
        {
            Int32 istep;
            PointArray pointsOfEdge;
            Point2D point2D;
            Math.Point point, point2;
            Matrix mtxTransform;

            // Each 2D vertex is lifted to Z = Height, so all returned points share one Z before
            // any surface transform.
            pointsOfEdge = new PointArray();
            istep = 0;
            if (0 < this.vertexs.Count)
            {
                do
                {
                    point = Math.Point.ZVector * this.Height;
                    point2D = this.vertexs[istep];
                    point2 = point2D.op_Implicit() + point;
                    pointsOfEdge.Add(point2);
                    istep = (istep + 1);
                }
                while (istep < this.vertexs.Count);
            }
            // With a surface, the points are rotated by TransformMatrix and then multiplied by
            // TransformScale. TransformOffset is not applied here, which is why Explode2D adds it
            // separately.
            if (drawingSurface != null)
            {
                mtxTransform = drawingSurface.TransformMatrix;
                pointsOfEdge.op_MultiplicationAssignment(mtxTransform);
                pointsOfEdge.op_MultiplicationAssignment(drawingSurface.TransformScale);
            }
            GC.KeepAlive(this);
            return pointsOfEdge;
        }

        /// <summary>
        /// 床の頂点リストを取得する
        /// </summary>
        /// <returns></returns>
        public PointArray GetEdgePoints()
        {
            // Returns plain world coordinates: the outline at Height with no surface transform.
            return this.GetEdgePoints(null);
        }

        /// <summary>
        /// 指定したインデックスの頂点を削除する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Boolean RemoveVertex(Int32 index)
        {
            // An index outside 0..Count-1 returns false and leaves the outline unchanged.
            if (index >= 0 && index < this.vertexs.Count)
            {
                this.vertexs.RemoveAt(index);
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 指定した頂点を終端に追加する
        /// </summary>
        /// <param name="point"></param>
        public void AddVertex(Math.Point point)
        {
            Point2D point2D;

            // The Z of the point is discarded; the vertex takes its level from Height.
            point2D = new Point2D(point.X, point.Y);
            this.vertexs.Add(point2D);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したインデックスの前に頂点を挿入する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public Boolean InsertVertex(Int32 index, Math.Point point)
        {
            // An index equal to Count appends. An index below 0 or above Count returns false and
            // changes nothing.
            if (index >= 0 && index <= this.vertexs.Count)
            {
                Point2D point2D;

                if (index == this.vertexs.Count)
                {
                    point2D = new Point2D(point.X, point.Y);
                    this.vertexs.Add(point2D);
                }
                else
                {
                    point2D = new Point2D(point.X, point.Y);
                    this.vertexs.Insert(index, point2D);
                }
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 指定したインデックスの頂点を設定する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point2D"></param>
        public void SetPoint(Int32 index, Point2D point2D)
        {
            // An index at or past Count leaves the outline unchanged, and nothing is returned to
            // report it.
            if (index < this.vertexs.Count)
            {
                this.vertexs[index] = point2D;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したインデックスの頂点を設定する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public void SetPoint(Int32 index, Math.Point point)
        {
            // Drops Z and forwards to the Point2D overload, which performs the index check.
            Point2D point2D = new Point2D(point.X, point.Y);
            this.SetPoint(index, point2D);
        }

        /// <summary>
        /// 外形余白線を含むバウンディグボックスを取得する
        /// （長辺沿いに配置された投影図のバウンディグボックス）
        /// </summary>
        /// <returns></returns>
        public Box GetBoundingBoxByLongSideReference()
        {
            Polyface pf;

            // Produces the same box as GetBoundingBox, except that the polyface's in-plane
            // direction comes from the edge points instead of world X.
            pf = this.GetPolyface(false);
            Box res = GetBoundingBox(pf);
            return res;
        }

        /// <summary>
        /// 床の複製を作成する
        /// </summary>
        /// <returns></returns>
        public override Primitive Clone()
        {
            FireCompartmentFloor clonedPrimitive;

            // A fresh floor is filled through Copy, so Clone picks up every field that Copy
            // handles.
            clonedPrimitive = new FireCompartmentFloor();
            clonedPrimitive.Copy(this);
            return clonedPrimitive;
        }

        /// <summary>
        /// ソースの値をコピーする
        /// </summary>
        /// <param name="sourcePrimitive"></param>
        public override void Copy(Primitive sourcePrimitive)
        {
            FireCompartmentFloor sourceQuadrangularPrism;

            // Base fields are copied for any primitive type. The floor-specific fields and the
            // outline are copied only when the source is a FireCompartmentFloor; otherwise they
            // keep their current values.
            base.Copy(sourcePrimitive);
            sourceQuadrangularPrism = sourcePrimitive as FireCompartmentFloor;
            if (sourceQuadrangularPrism != null)
            {
                this.PenColor = sourceQuadrangularPrism.PenColor;
                this.PenWidth = sourceQuadrangularPrism.PenWidth;
                this.PenPattern = sourceQuadrangularPrism.PenPattern;
                this.HatchStyle = sourceQuadrangularPrism.HatchStyle;
                this.HatchPitch = sourceQuadrangularPrism.HatchPitch;
                this.HatchWidth = sourceQuadrangularPrism.HatchWidth;
                this.Depth = sourceQuadrangularPrism.Depth;
                this.Height = sourceQuadrangularPrism.Height;
                this.CGColor = sourceQuadrangularPrism.CGColor;
                // The outline is cleared before the source vertices are added, so copying onto an
                // existing floor replaces its outline instead of appending to it.
                this.vertexs.Clear();
                this.vertexs.Add(sourceQuadrangularPrism.vertexs);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データベースから読み込む
        /// </summary>
        /// <param name="reader">データベース</param>
        /// <param name="key">キー文字列</param>
        public override void Read(DictionaryReader reader, string key)
        {
            String nameofX;
            String nameofY;
            Int32 istep;
            Int32 vertexCount;
            Point2D point2D;

            // Keys are key plus the field name. Vertices are stored as key + "X." + index and key
            // + "Y." + index, with their number under key + "Count", matching Write.
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            reader.ReadUInt32(key + "CGColor", ref this.CGColor);

            reader.ReadDouble(key + "Depth", ref this.Depth);
            reader.ReadDouble(key + "Height", ref this.Height);
            nameofX = string.Concat(new String[] { key, "X", "." });
            nameofY = string.Concat(new String[] { key, "Y", "." });
            vertexCount = 0;
            reader.ReadInt32(key + "Count", ref vertexCount);
            this.vertexs.Clear();
            // With a count of zero the loop is skipped and the outline ends up empty.
            this.vertexs.Capacity = vertexCount;
            point2D = new Point2D();
            istep = 0;
            if (0 < vertexCount)
            {
                do
                {
                    // For a count of 3 the keys read are X.0 and Y.0 through X.2 and Y.2 after the
                    // prefix, and each pair is added in index order.
                    reader.ReadDouble(nameofX + istep, ref point2D.X);
                    reader.ReadDouble(nameofY + istep, ref point2D.Y);
                    this.vertexs.Add(point2D);
                    istep = (istep + 1);
                }
                while (istep < vertexCount);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データベースに書き込む
        /// </summary>
        /// <param name="writer">データベース</param>
        /// <param name="key">キー文字列</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            Int32 istep;
            String countData;
            Point2DArray plist;
            String ykey, xkey;
            Double height;
            Double depth;
            UInt32 cgColor;
            Int16 hatchWidth;
            Single hatchPitch;
            Int16 hatchStyle;
            Int16 penPattern;
            Int16 penWidth;
            Int16 penColor;

            // Write order and key names must stay in step with Read: the attribute fields, then
            // Depth and Height, then Count and one X and Y entry per vertex.
            base.Write(writer, key);
            penColor = this.PenColor;
            writer.WriteInt16(key + "PenColor", penColor);
            penWidth = this.PenWidth;
            writer.WriteInt16(key + "PenWidth", penWidth);
            penPattern = this.PenPattern;
            writer.WriteInt16(key + "PenPattern", penPattern);
            hatchStyle = this.HatchStyle;
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            hatchPitch = this.HatchPitch;
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            hatchWidth = this.HatchWidth;
            writer.WriteInt16(key + "HatchWidth", hatchWidth);
            cgColor = this.CGColor;
            writer.WriteUInt32(key + "CGColor", cgColor);

            depth = this.Depth;
            writer.WriteDouble(key + "Depth", depth);
            height = this.Height;
            writer.WriteDouble(key + "Height", height);
            xkey = string.Concat(new String[] { key, "X", "." });
            ykey = string.Concat(new String[] { key, "Y", "." });
            plist = this.vertexs;
            countData = "Count";
            // The count is written before the coordinates, and Read uses it to know how many X.
            // and Y. keys to fetch.
            writer.WriteInt32(key + countData, plist.Count);
            istep = 0;
            if (0 < this.vertexs.Count)
            {
                do
                {
                    Point2D pointOfY;
                    Point2D item = this.vertexs[istep];
                    writer.WriteDouble(xkey + istep, item.X);
                    pointOfY = this.vertexs[istep];
                    writer.WriteDouble(ykey + istep, pointOfY.Y);
                    istep = (istep + 1);
                }
                while (istep < this.vertexs.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形作成に必要な図形アイテムを描画用オブジェクトに追加する
        /// </summary>
        /// <param name="drawEntity">表示用オブジェクト</param>
        /// <param name="drawingSurface">描画面</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            Int32 istep, istep2;
            PointArray topFace = null;
            PointArray bottomFace = null;
            PointArray clonedTopFacePoints;

            // The outline is taken in drawing-surface coordinates: rotated and scaled, at the
            // transformed Height level.
            topFace = this.GetEdgePoints(drawingSurface);
            GdiItem hiddenGdiItem;
            GdiItem showGdiItem;
            GdiItem gdiItem;
            FillItem fillItem;
            Double depth;
            ValleLia.Math.Mesh frameMesh;
            HatchStyle hatchingStyle;
            Math.Point entityNormal;

            entityNormal = Math.Point.ZVector;
            depth = this.Depth;
            // With a surface, entityNormal becomes the rotated +Z and depth is scaled by
            // TransformScale to match the scaled outline. Without a surface the normal stays +Z
            // and depth is Depth.
            if (drawingSurface != null)
            {
                Matrix mtxTransform;

                mtxTransform = drawingSurface.TransformMatrix;
                entityNormal.op_MultiplicationAssignment(mtxTransform);
                depth = ((Double)drawingSurface.TransformScale * depth);
            }
            // Winding is tested on the untransformed 2D outline but fixed on topFace. bottomFace
            // is cloned afterwards, so it shares the counter-clockwise order.
            if (this.vertexs.IsClockwise())
            {
                // 上面を反時計周りに変更
                topFace.Reverse();
            }
            // bottomFace is topFace moved by entityNormal * depth, the other ring of the prism in
            // surface coordinates.
            bottomFace = topFace.Clone();
            Math.Point point;
            point = entityNormal * depth;
            bottomFace.Move(point);
            frameMesh = null;
            showGdiItem = null;
            hiddenGdiItem = null;
            // 隠線表示フラグの設定
            if (!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
            {
                showGdiItem = new GdiItem();
                showGdiItem.Hide = this.HideShowPart;
                showGdiItem.PenWidth = this.PenWidth;
                showGdiItem.PenPattern = this.PenPattern;
                showGdiItem.PenColor = this.PenColor;
            }
            if (!this.NoneHidePart)
            {
                hiddenGdiItem = new GdiItem();
                hiddenGdiItem.Hide = true;
                hiddenGdiItem.PenWidth = this.PenWidth;
                hiddenGdiItem.PenPattern = this.PenPattern;
                hiddenGdiItem.PenColor = this.PenColor;
            }
            // Only topFace's outline goes into showGdiItem. frameMesh stays null, so it is built
            // later only if hatching or painting needs it.
            this.AddDrawItemTo(showGdiItem, hiddenGdiItem, ref frameMesh, ref topFace, ref bottomFace, entityNormal);
            if (showGdiItem != null)
            {
                drawEntity.AddGdiItem(showGdiItem);
            }
            if (hiddenGdiItem != null)
            {
                drawEntity.AddGdiItem(hiddenGdiItem);
            }
            // Hatching uses the same visibility rule as the show item plus a nonzero HatchStyle.
            // It is skipped when GetHatchStyle returns null for this style and pitch. Hatch lines
            // use pattern 1 and a pen width derived from the style and HatchWidth.
            if (!this.NoneShowPart && this.HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
            {
                Single fPitch;
                Int16 style;

                fPitch = this.HatchPitch;
                style = this.HatchStyle;
                hatchingStyle = Application.HatchStyles.GetHatchStyle(style, fPitch);
                if (hatchingStyle != null)
                {
                    gdiItem = new GdiItem();
                    gdiItem.Hide = this.HideShowPart;
                    gdiItem.PenColor = this.PenColor;
                    gdiItem.PenWidth = (Int16)Primitive.GetDrawingHatchPenWidth(hatchingStyle, this.HatchWidth);
                    gdiItem.PenPattern = 1;
                    // The cap to hatch depends on the transformed normal. A Z of at most -0.001
                    // hatches topFace, at least 0.001 hatches bottomFace, and a normal within
                    // 0.001 of the view plane hatches neither, so an edge-on floor shows only side
                    // hatching. Each triangle is passed as four points with its last corner
                    // repeated.
                    if (entityNormal.Z <= -0.001)
                    {
                        List<Int16> topFaceIndices;

                        // The 3D face is converted to a Point2DArray only to triangulate it; the
                        // resulting indices are then applied to the 3D points.
                        topFaceIndices = new Point2DArray(topFace).DivideTriangle();
                        if (0 < topFaceIndices.Count - 2)
                        {
                            istep = 2;
                            do
                            {
                                Math.Point point7 = topFace[topFaceIndices[istep]];
                                Math.Point point6 = topFace[topFaceIndices[istep]];
                                Math.Point point5 = topFace[topFaceIndices[istep - 1]];
                                Math.Point point4 = topFace[topFaceIndices[istep - 2]];
                                gdiItem.AddHatch(point4, point5, point6, point7, hatchingStyle);
                                istep = (istep + 3);
                            }
                            while (istep - 2 < topFaceIndices.Count - 2);
                        }
                    }
                    if (entityNormal.Z >= 0.001)
                    {
                        List<Int16> bottomFaceIndices;
                        
                        bottomFaceIndices = new Point2DArray(bottomFace).DivideTriangle();
                        if (0 < bottomFaceIndices.Count - 2)
                        {
                            istep2 = 2;
                            do
                            {
                                Math.Point point3 = bottomFace[bottomFaceIndices[istep2]];
                                Math.Point point2 = bottomFace[bottomFaceIndices[istep2]];
                                Math.Point point7 = bottomFace[bottomFaceIndices[istep2 - 1]];
                                Math.Point point6 = bottomFace[bottomFaceIndices[istep2 - 2]];
                                gdiItem.AddHatch(point6, point7, point2, point3, hatchingStyle);
                                istep2 = (istep2 + 3);
                            }
                            while (istep2 - 2 < bottomFaceIndices.Count - 2);
                        }
                    }
                    // The side mesh is created once and reused by the paint block below.
                    if (frameMesh == null)
                    {
                        frameMesh = this.CreateMeshSideFace(ref topFace, ref bottomFace, entityNormal);
                    }
                    gdiItem.AddHatch(frameMesh, hatchingStyle);
                    drawEntity.AddGdiItem(gdiItem);
                }
            }
            // Painting is skipped when the entity disables it or ShowPaint is off; it does not
            // depend on NoneShowPart or the hidden-line conditions.
            if (!drawEntity.NonePaint && this.ShowPaint)
            {
                fillItem = new FillItem();
                fillItem.PenColor = this.PenColor;
                fillItem.Alpha = this.AlphaPaint;
                fillItem.Always = this.AlwaysPaint;
                // For a negative-Z normal, the top ring is painted from a reversed clone, which
                // leaves topFace in order for the side mesh. For a positive-Z normal, bottomFace
                // is painted as it is.
                if (entityNormal.Z <= -0.001)
                {
                    clonedTopFacePoints = topFace.Clone();
                    clonedTopFacePoints.Reverse();
                    fillItem.AddPolyline(clonedTopFacePoints);
                }
                if (entityNormal.Z >= 0.001)
                {
                    fillItem.AddPolyline(bottomFace);
                }
                if (frameMesh == null)
                {
                    frameMesh = this.CreateMeshSideFace(ref topFace, ref bottomFace, entityNormal);
                }
                fillItem.AddMesh(frameMesh);
                drawEntity.AddFillItem(fillItem);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 材質シュリンク用の図形アイテムを隠線オブジェクトに追加する
        /// </summary>
        /// <param name="hiddenEntity">隠線オブジェクト</param>
        /// <param name="drawingSurface">描画面</param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
        }

        /// <summary>
        /// 3Dレンダリングの計算に必要な図形アイテムを影計算オブジェクトに追加する
        /// </summary>
        /// <param name="shadingEntity">影計算オブジェクト</param>
        /// <param name="createSettings">影計算オブジェクト作成用の設定</param>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            Int32 istep, istep2;
            Int32 sideCount;
            Int16 vertexIndex, pointCount;
            PointArray points;
            ShadingItem shadingItem;

            // Nothing is added when the show part is off or hidden.
            if (!this.NoneShowPart && !this.HideShowPart)
            {
                shadingItem = new ShadingItem();
                shadingItem.Color = this.CGColor;
                shadingItem.AlphaType = this.ShadingAlphaType;
                PointArray arrayOfPointsOfTopFace;
                points = this.GetEdgePoints();
                // An empty outline returns early, before any shading item is added to the entity.
                if (points.Count <= 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                List<Int16> faceIndices;

                // Winding is fixed on the Height-level points before the Depth ring is cloned from
                // them, so both rings share the counter-clockwise order.
                if (vertexs.IsClockwise())
                {
                    // 下面の領域が床の登録領域とならないため反時計まわりのデータに更新する
                    points.Reverse();
                }
                arrayOfPointsOfTopFace = points.Clone();
                Math.Point moveVector;
                moveVector = Math.Point.ZVector * this.Depth;
                arrayOfPointsOfTopFace.Move(moveVector);
                Math.Point normal, normal2;

                // Cap vertices carry explicit normals: the Height ring gets -Z at indices 0..n-1
                // and the Depth ring gets +Z at n..2n-1.
                normal2 = -Math.Point.ZVector;
                shadingItem.AddVertex(points, normal2);
                normal = Math.Point.ZVector;
                shadingItem.AddVertex(arrayOfPointsOfTopFace, normal);
                faceIndices = new Point2DArray(points).DivideTriangle();
                pointCount = (Int16)points.Count;
                istep = 0;
                // Height-cap triangles come from the triangulated outline with each triple
                // reversed (third, second, first), so this cap winds opposite to the Depth cap.
                if (0 < faceIndices.Count - 2)
                {
                    do
                    {
                        shadingItem.AddTriangle(faceIndices[istep + 2], faceIndices[(istep + 2) - 1], faceIndices[istep]);
                        istep = (istep + 3);
                    }
                    while (istep < faceIndices.Count - 2);
                }

                // The Depth cap uses the same triples in order with n added. For n = 4, the triple
                // (0, 1, 2) becomes (4, 5, 6).
                istep2 = 0;
                if (0 < faceIndices.Count - 2)
                {
                    do
                    {
                        Int16 index2, index1;

                        index2 = (Int16)(faceIndices[istep2 + 1 + 1] + pointCount);
                        index1 = (Int16)(faceIndices[istep2 + 1] + pointCount);
                        shadingItem.AddTriangle((Int16)(faceIndices[istep2] + pointCount), index1, index2);
                        istep2 = (istep2 + 3);
                    }
                    while (istep2 < faceIndices.Count - 2);
                }

                // 側面を作成する
                vertexIndex = (Int16)(pointCount * 2);
                // Side faces get their own vertices with Math.Point.Empty normals. vertexIndex
                // starts at 2n, this pair takes indices 2n and 2n+1, and each loop step first
                // advances vertexIndex by 2. So for n = 4 the first side quad uses indices 10 to
                // 13 and each later one the next four.
                shadingItem.AddVertex(points[0], Math.Point.Empty);
                shadingItem.AddVertex(arrayOfPointsOfTopFace[0], Math.Point.Empty);
                istep = 0;
                sideCount = pointCount;
                if (0 < sideCount)
                {
                    Int32 nextIndex;
                    Int32 lastIndex;

                    lastIndex = pointCount - 1;
                    do
                    {
                        // The next vertex wraps to 0 after the last one, closing the wall.
                        if (istep == lastIndex)
                        {
                            nextIndex = 0;
                        }
                        else
                        {
                            nextIndex = istep + 1;
                        }
                        // Each edge adds four vertices: lower and top at i, then lower and top at
                        // next. The face passes them as (i lower, next lower, next top, i top),
                        // and the optional edge line joins the pair at i, giving one vertical line
                        // per outline vertex.
                        shadingItem.AddVertex(points[istep], Math.Point.Empty);
                        shadingItem.AddVertex(arrayOfPointsOfTopFace[istep], Math.Point.Empty);
                        vertexIndex = (Int16)(vertexIndex + 2);
                        if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                        {
                            shadingItem.AddLine(vertexIndex, (Int16)(vertexIndex + 1));
                        }
                        shadingItem.AddVertex(points[nextIndex], Math.Point.Empty);
                        shadingItem.AddVertex(arrayOfPointsOfTopFace[nextIndex], Math.Point.Empty);
                        shadingItem.AddTriangle(vertexIndex, (Int16)(vertexIndex + 2), (Int16)(vertexIndex + 3), (Int16)(vertexIndex + 1));
                        vertexIndex = (Int16)(vertexIndex + 2);
                        istep = (istep + 1);
                    }
                    while (istep < sideCount);
                }
                // When edge lines are enabled, the two loops outline the cap blocks, which start
                // at index 0 and at n and are each n long.
                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    shadingItem.AddLineLoop(0, pointCount);
                    shadingItem.AddLineLoop(pointCount, pointCount);
                }
                // Normals are recalculated only after every vertex and face is in place.
                shadingItem.ReCalcNormal(true);
                shadingEntity.Add(shadingItem);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 分解図形リストを作成する。
        /// </summary>
        /// <param name="explode2DSettings"></param>
        /// <param name="drawingSurface"></param>
        /// <param name="envelopeData"></param>
        /// <returns></returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            PrimitiveList plist;
            PrimitiveCreator cprim;
            PrimitiveCreator cprim2;
            Math.Rectangle.ContainsRes contains;
            Box box;
            PointArray topFaceVertexs = null;
            Math.Point normal;
            Math.Point point;
            Math.Point point2;
            Math.Point point3;
            Math.Point point4;
            Math.Point normal2;
            Int32 istep, istep2;
            PointArray clonedBottomFace = null;
            Math.Point point6;
            Math.Point point7;
            Math.Point point8;
            List<Int16> topFaceIndices;
            List<Int16> bottomFaceIndices;
            Single fPitch;
            HatchStyle hatchingStyle;
            Double normalZ;

            // The clone is rotated, scaled and offset like the surface only to get a box for the
            // range test. An Outside result returns an empty list.
            plist = new PrimitiveList();
            Primitive clonedPrimitive = this.Clone();
            clonedPrimitive.Rotate(drawingSurface.TransformMatrix);
            clonedPrimitive.Scale(drawingSurface.TransformScale);
            clonedPrimitive.Move(drawingSurface.TransformOffset);
            box = clonedPrimitive.GetBoundingBox();
            contains = explode2DSettings.Range.Contains3D(box);
            if (contains != Math.Rectangle.ContainsRes.Outside)
            {
                // point is the surface's view of +Z. Unscaled, it is the normal for the cap choice
                // and the side-mesh flags; scaled by Depth and TransformScale, it places the
                // second ring.
                point = Math.Point.ZVector * drawingSurface.TransformMatrix;
                // 下面の頂点リスト
                topFaceVertexs = this.GetEdgePoints(drawingSurface);
                // GetEdgePoints applies rotation and scale only, so the offset is added here to
                // put the outline fully in surface coordinates.
                topFaceVertexs.Move(drawingSurface.TransformOffset);
                if (this.vertexs.IsClockwise())
                {
                    // 上面の反時計周りに変更
                    topFaceVertexs.Reverse();
                }
                // 上面側の頂点リスト
                clonedBottomFace = topFaceVertexs.Clone();
                normal = point * this.Depth * drawingSurface.TransformScale;
                clonedBottomFace.Move(normal);

                ValleLia.Math.Mesh sideFaceMesh;

                sideFaceMesh = null;
                // Lines and hatching need the show part visible and not hidden, no paint-only
                // mode, and either unfinished hidden lines or this floor's hidden-line opt-out.
                if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine))
                {
                    cprim = new PrimitiveCreator();
                    cprim.PenColor = this.PenColor;
                    cprim.PenWidth = this.PenWidth;
                    cprim.PenPattern = this.PenPattern;

                    // The collected primitives are already in surface coordinates, so each is
                    // exploded with a null surface and inherits this floor's hidden-line flag.
                    this.AddDrawItemTo(cprim, null, ref sideFaceMesh, ref topFaceVertexs, ref clonedBottomFace, point);

                    foreach (Primitive item in cprim.List)
                    {
                        item.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                        plist.AddRange(item.Explode2D(explode2DSettings, null));
                    }
                    // Hatching repeats the cap and side rules of AddDrawItemsToDrawEntity, using
                    // point.Z with the same ±0.001 thresholds.
                    Int16 hatchStyle = this.HatchStyle;
                    if (hatchStyle != 0)
                    {
                        fPitch = this.HatchPitch;
                        hatchingStyle = Application.HatchStyles.GetHatchStyle(hatchStyle, fPitch);
                        if (hatchingStyle != null)
                        {
                            cprim2 = new PrimitiveCreator();
                            cprim2.PenColor = this.PenColor;
                            cprim2.PenWidth = (Int16)Primitive.GetDrawingHatchPenWidth(hatchingStyle, this.HatchWidth);
                            cprim2.PenPattern = 1;
                            normalZ = point.Z;
                            if (normalZ <= -0.001)
                            {
                                topFaceIndices = new Point2DArray(topFaceVertexs).DivideTriangle();
                                if (0 < topFaceIndices.Count - 2)
                                {
                                    istep = 2;
                                    do
                                    {
                                        point3 = topFaceVertexs[topFaceIndices[istep]];
                                        point2 = topFaceVertexs[topFaceIndices[istep]];
                                        point4 = topFaceVertexs[topFaceIndices[istep - 1]];
                                        Math.Point point9 = topFaceVertexs[topFaceIndices[istep - 2]];
                                        cprim2.AddHatch(point9, point4, point2, point3, hatchingStyle);
                                        istep = (istep + 3);
                                    }
                                    while (istep - 2 < topFaceIndices.Count - 2);
                                }
                            }
                            if (normalZ >= 0.001)
                            {
                                bottomFaceIndices = new Point2DArray(clonedBottomFace).DivideTriangle();
                                if (0 < bottomFaceIndices.Count - 2)
                                {
                                    istep2 = 2;
                                    do
                                    {
                                        point8 = clonedBottomFace[bottomFaceIndices[istep2]];
                                        point7 = clonedBottomFace[bottomFaceIndices[istep2]];
                                        normal2 = clonedBottomFace[bottomFaceIndices[istep2 - 1]];
                                        point6 = clonedBottomFace[bottomFaceIndices[istep2 - 2]];
                                        cprim2.AddHatch(point6, normal2, point7, point8, hatchingStyle);
                                        istep2 = (istep2 + 3);
                                    }
                                    while (istep2 - 2 < bottomFaceIndices.Count - 2);
                                }
                            }

                            // 側面メッシュがなければ作成する
                            if (sideFaceMesh == null)
                            {
                                // The side mesh built here is kept for the paint block below.
                                sideFaceMesh = this.CreateMeshSideFace(ref topFaceVertexs, ref clonedBottomFace, point);
                            }
                            cprim2.AddHatch(sideFaceMesh, hatchingStyle);
                            foreach (Primitive item2 in cprim2.List)
                            {
                                item2.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                plist.AddRange(item2.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
                // Paint requires ShowPaint. NonePaint is overridden by AlwaysPaint, and in
                // paint-only mode floors with AlwaysPaint are skipped. This block runs regardless
                // of the line conditions above.
                if (this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint) && (!explode2DSettings.PaintOnly || !this.AlwaysPaint))
                {
                    cprim2 = new PrimitiveCreator();
                    cprim2.PenColor = this.PenColor;
                    cprim2.AlphaPaint = this.AlphaPaint;
                    cprim2.AlwaysPaint = this.AlwaysPaint;
                    normalZ = point.Z;
                    if (normalZ <= -0.001)
                    {
                        // Unlike the drawing path, topFaceVertexs itself is reversed here, so a
                        // side mesh created after this point uses the reversed order.
                        topFaceVertexs.Reverse();
                        cprim2.AddPaint(topFaceVertexs);
                    }
                    if (normalZ >= 0.001)
                    {
                        cprim2.AddPaint(clonedBottomFace);
                    }
                    // 側面メッシュがなければ作成する
                    if (sideFaceMesh == null)
                    {
                        sideFaceMesh = this.CreateMeshSideFace(ref topFaceVertexs, ref clonedBottomFace, point);
                    }
                    cprim2.AddPaint(sideFaceMesh);
                    foreach (Primitive item in cprim2.List)
                    {
                        PrimitiveList plist3 = item.Explode2D(explode2DSettings, null);
                        plist.AddRange(plist3);
                    }
                }
            }
            GC.KeepAlive(this);
            return plist;
        }
        
        /// <summary>
        /// ３次元図形として分解する（ポリゴンメッシュ）
        /// </summary>
        /// <param name="explode3DSettings">分解設定</param>
        /// <returns>分解された図形</returns>
        public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
        {
            Int32 vertexCount, bottomStep, topStep, istep;
            Mesh mesh;
            Int16 hatchIndex1, count;
            PointArray topFaceVertexs;
            PointArray bottomFaceVertexs;
            Math.PolygonMesh pm;
            ValleLia.Math.Mesh shape;
            PrimitiveList plist;

            // The 3D explosion builds only walls, between a ring at Height and a ring one unit
            // above at Height + 1.0; Depth is not used, and no cap faces are added.
            plist = new PrimitiveList();
            pm = new Math.PolygonMesh();
            bottomFaceVertexs = new PointArray();
            topFaceVertexs = new PointArray();
            istep = 0;
            if (0 < this.vertexs.Count)
            {
                do
                {
                    Point2D item = this.vertexs[istep];
                    Math.Point point = new Math.Point(item.X, item.Y, this.Height);
                    bottomFaceVertexs.Add(point);
                    Math.Point point2 = new Math.Point(item.X, item.Y, (this.Height + 1.0));
                    topFaceVertexs.Add(point2);
                    istep++;
                }
                while (istep < this.vertexs.Count);
            }
            // Winding is checked separately for each ring in the XY plane. Since both rings share
            // X and Y, they are reversed together.
            if (bottomFaceVertexs.IsClockwiseXY())
            {
                // 底面を反時計回りにする。
                bottomFaceVertexs.Reverse();
            }
            if (topFaceVertexs.IsClockwiseXY())
            {
                // 上面を反時計回りにする
                topFaceVertexs.Reverse();
            }
            vertexCount = this.vertexs.Count;
            istep = 0;
            // The rings are added twice: first as they are (bottom 0..n-1, top n..2n-1), then
            // reversed (bottom 2n..3n-1, top 3n..4n-1). The mesh therefore holds 4n vertices, each
            // cast to PointF.
            do
            {
                if (istep != 0)
                {
                    bottomFaceVertexs.Reverse();
                    topFaceVertexs.Reverse();
                }
                bottomStep = 0;
                if (0 < bottomFaceVertexs.Count)
                {
                    do
                    {
                        pm.AddVertex((PointF)bottomFaceVertexs[bottomStep], false);
                        bottomStep++;
                    }
                    while (bottomStep < bottomFaceVertexs.Count);
                }
                topStep = 0;
                if (0 < topFaceVertexs.Count)
                {
                    do
                    {
                        pm.AddVertex((PointF)topFaceVertexs[topStep], false);
                        topStep++;
                    }
                    while (topStep < topFaceVertexs.Count);
                }
                istep++;
            }
            while (istep < 2);
            Int16 hatchIndex0 = 0;
            // Each edge of the first copy becomes two triangles, with -1 as the fourth index,
            // spanning bottom i, bottom next, top next and top i. For n = 4 the wrapping edge
            // gives (0, 3, 4) and (7, 4, 3).
            if (0 < vertexCount)
            {
                Int16 nextIndex;
                Int32 lastIndex;

                // 下面を作成する
                lastIndex = (vertexCount - 1);
                do
                {
                    if (hatchIndex0 == lastIndex)
                    {
                        nextIndex = 0;
                    }
                    else
                    {
                        nextIndex = (Int16)(hatchIndex0 + 1);
                    }
                    hatchIndex1 = nextIndex;
                    count = (Int16)(hatchIndex1 + vertexCount);
                    pm.AddFace((Int32)hatchIndex1, (Int32)hatchIndex0, (Int32)count, -1, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge5, ValleLia.Math.Mesh.FaceEdgeFlags.None, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge5, ValleLia.Math.Mesh.FaceEdgeFlags.None);
                    pm.AddFace((Int32)(hatchIndex0 + vertexCount), (Int32)count, (Int32)hatchIndex0, -1, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge5, ValleLia.Math.Mesh.FaceEdgeFlags.None, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge5, ValleLia.Math.Mesh.FaceEdgeFlags.None);
                    hatchIndex0 = (Int16)(hatchIndex0 + 1);
                }
                while (hatchIndex0 < vertexCount);
            }
            // The reversed copy gets the same pair of triangles per edge, indexed from 2n and
            // wrapping back to 2n, with FrameEdge9 flags. For n = 4 the last edge gives (8, 11,
            // 15) and (15, 12, 8).
            hatchIndex0 = (Int16)(vertexCount * 2);
            Int32 endIndex = vertexCount * 3;
            if (hatchIndex0 < endIndex)
            {
                Int16 nextIndex;
                Int32 lastIndex;

                lastIndex = (endIndex - 1);
                do
                {
                    if (hatchIndex0 == lastIndex)
                    {
                        nextIndex = (Int16)(vertexCount * 2);
                    }
                    else
                    {
                        nextIndex = (Int16)(hatchIndex0 + 1);
                    }
                    hatchIndex1 = nextIndex;
                    count = (Int16)(hatchIndex0 + vertexCount);
                    pm.AddFace((Int32)hatchIndex1, (Int32)hatchIndex0, (Int32)count, -1, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge9, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge9, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge9, ValleLia.Math.Mesh.FaceEdgeFlags.None);
                    pm.AddFace((Int32)count, (Int32)(hatchIndex1 + vertexCount), (Int32)hatchIndex1, -1, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge9, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge9, ValleLia.Math.Mesh.FaceEdgeFlags.FrameEdge9, ValleLia.Math.Mesh.FaceEdgeFlags.None);
                    hatchIndex0 = (Int16)(hatchIndex0 + 1);
                }
                while (hatchIndex0 < endIndex);
            }
            // If the polygon mesh yields no shape, a clone of the floor is returned instead.
            // Otherwise a Mesh primitive carries the floor's pen, hatch and color attributes
            // through the getters.
            shape = pm.CreateMesh();
            if (shape != null)
            {
                mesh = new Mesh();
                mesh.Shape = shape;
                mesh.PenColor = this.GetPenColor();
                mesh.PenWidth = this.GetPenWidth();
                mesh.PenPattern = this.GetPenPattern();
                mesh.HatchStyle = this.GetHatchStyle();
                mesh.HatchPitch = this.GetHatchPitch();
                mesh.HatchWidth = this.GetHatchWidth();
                mesh.CGColor = this.GetCGColor();
                plist.Add(mesh);
            }
            else
            {
                plist.Add(this.Clone());
            }
            GC.KeepAlive(this);
            return plist;
        }

        /// <summary>
        /// 図形を移動する
        /// </summary>
        /// <param name="vector"></param>
        public override void Move(Math.Point vector)
        {
            Math.Point point;
            PointArray edges;
            Point2DArray newVertexs;

            // Translation is applied to the lifted outline: X and Y go back into vertexs, and
            // Height becomes the Z of the moved points' center. Moving a floor at Height 3 by (1,
            // 2, 5) puts every edge at Z 8, so Height becomes 8; Depth is unchanged.
            edges = this.GetEdgePoints();
            edges.op_AdditionAssignment(vector);
            newVertexs = new Point2DArray(edges);
            this.vertexs.Clear();
            this.vertexs.Add(newVertexs);
            point = edges.CenterPoint;
            this.Height = point.Z;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形を回転する
        /// </summary>
        /// <param name="mat"></param>
        public override void Rotate(Matrix mat)
        {
            PointArray edges;
            Point2DArray newVertexs;
            Math.Point point;
            Math.Point normalVector;

            // Only rotations that keep +Z near +Z are applied, so a turn about the vertical axis
            // changes the outline while a tilt leaves the floor as it was. Height and Depth are
            // kept either way.
            edges = this.GetEdgePoints();
            normalVector = Math.Point.ZVector * mat;
            point = Math.Point.ZVector;
            if (normalVector.IsNear(point))
            {
                edges.op_MultiplicationAssignment(mat);
                newVertexs = new Point2DArray(edges);
                this.vertexs.Clear();
                this.vertexs.Add(newVertexs);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形を拡大・縮小をする
        /// </summary>
        /// <param name="scale"></param>
        public override void Scale(Double scale)
        {
            PointArray edges;
            Point2DArray newVertexs;

            // Only X and Y of the scaled outline are kept, and Height and Depth keep their values.
            // A scale of 2 doubles the footprint but neither the level nor the thickness.
            edges = this.GetEdgePoints();
            edges.op_MultiplicationAssignment(scale);
            newVertexs = new Point2DArray(edges);
            this.vertexs.Clear();
            this.vertexs.Add(newVertexs);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形を指定軸で反転する
        /// </summary>
        /// <param name="x">x=True:X方向に反転</param>
        /// <param name="y">y=True:Y方向に反転</param>
        /// <param name="z">z=True:Z方向に反転</param>
        public override void Reverse(Boolean x, Boolean y, Boolean z)
        {
            PointArray edges;
            Point2DArray newVertexs;

            // Mirroring is done on the lifted points and only X and Y are stored back, so a Z flip
            // leaves Height and the outline unchanged. A single-axis mirror flips the winding,
            // which the drawing, shading and meshing code check again each time.
            edges = this.GetEdgePoints();
            edges.Reverse(x, y, z);
            newVertexs = new Point2DArray(edges);
            this.vertexs.Clear();
            this.vertexs.Add(newVertexs);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメトリック図法用パラメータを取得する
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="parameter"></param>
        public override void GetParameter(String targetName, SettingsProvider parameter)
        {
            Int32 istep;
            Double depth, height;
            String nameOfY, nameOfX;
            UInt32 cgColor;
            Int16 hatchWidth;
            Single hatchPitch;
            Int16 hatchStyle;
            Int16 penPattern;
            Int16 penWidth;
            Int16 penColor;

            // Parameters use the same key scheme as Write: targetName plus the field name, and
            // targetName + "X." or "Y." plus the index for each vertex; no vertex count is stored.
            penColor = this.PenColor;
            parameter.SetValue<Int16>(targetName + "PenColor", penColor);
            penWidth = this.PenWidth;
            parameter.SetValue<Int16>(targetName + "PenWidth", penWidth);
            penPattern = this.PenPattern;
            parameter.SetValue<Int16>(targetName + "PenPattern", penPattern);
            hatchStyle = this.HatchStyle;
            parameter.SetValue<Int16>(targetName + "HatchStyle", hatchStyle);
            hatchPitch = this.HatchPitch;
            parameter.SetValue<Single>(targetName + "HatchPitch", hatchPitch);
            hatchWidth = this.HatchWidth;
            parameter.SetValue<Int16>(targetName + "HatchWidth", hatchWidth);
            cgColor = this.CGColor;
            parameter.SetValue<UInt32>(targetName + "CGColor", cgColor);
            nameOfX = string.Concat(new String[] { targetName, "X", "." });
            nameOfY = string.Concat(new String[] { targetName, "Y", "." });
            istep = 0;
            if (0 < this.vertexs.Count)
            {
                do
                {
                    Point2D item;
                    Point2D point2D;
                    item = this.vertexs[istep];
                    parameter.SetValue<Double>(nameOfX + istep, item.X);
                    point2D = this.vertexs[istep];
                    parameter.SetValue<Double>(nameOfY + istep, point2D.Y);
                    istep = (istep + 1);
                }
                while (istep < this.vertexs.Count);
            }
            depth = this.Depth;
            parameter.SetValue<Double>(targetName + "Depth", depth);
            height = this.Height;
            parameter.SetValue<Double>(targetName + "Height", height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメトリック図法用パラメータを設定する
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="parameter"></param>
        public override void SetParameter(String targetName, SettingsProvider parameter)
        {
            Int32 istep;
            Point2D point2D;
            String nameOfX;
            String nameOfY;

            // Attribute fields are read first, then the vertices, then Depth and Height, in the
            // same key scheme as GetParameter.
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            nameOfX = string.Concat(new String[] { targetName, "X", "." });
            nameOfY = string.Concat(new String[] { targetName, "Y", "." });
            point2D = new Point2D();
            istep = 0;
            // Only vertices that already exist are updated, each read, changed and written back in
            // place. The parameter set cannot add or remove vertices, so the outline keeps its
            // current count.
            if (0 < this.vertexs.Count)
            {
                do
                {
                    point2D = this.vertexs[istep];
                    parameter.GetValue(nameOfX + istep, ref point2D.X);
                    parameter.GetValue(nameOfY + istep, ref point2D.Y);
                    this.vertexs[istep] = point2D;
                    istep = (istep + 1);
                }
                while (istep < this.vertexs.Count);
            }
            parameter.GetValue(targetName + "Depth", ref this.Depth);
            parameter.GetValue(targetName + "Height", ref this.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメトリック図法用ポイント情報を取得する
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="parameter"></param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// パラメトリック図法用主軸情報を取得する
        /// </summary>
        /// <param name="vectorBaseAxis"></param>
        /// <param name="axis"></param>
        /// <param name="targetName"></param>
        /// <param name="parameter"></param>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, String targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// ペン色を取得する
        /// </summary>
        /// <returns></returns>
        public override Int16 GetPenColor()
        {
            // The Get and Set accessors below read and write the public fields directly, and
            // Explode3D relies on these getters to carry attributes to the Mesh it creates.
            return this.PenColor;
        }

        /// <summary>
        /// ペン幅を取得する
        /// </summary>
        /// <returns></returns>
        public override Int16 GetPenWidth()
        {
            return this.PenWidth;
        }

        /// <summary>
        /// ペンパターンを取得する
        /// </summary>
        /// <returns></returns>
        public override Int16 GetPenPattern()
        {
            return this.PenPattern;
        }

        /// <summary>
        /// ハッチングスタイルを取得する
        /// </summary>
        /// <returns></returns>
        public override Int16 GetHatchStyle()
        {
            return this.HatchStyle;
        }

        /// <summary>
        /// ハッチングピッチを取得する
        /// </summary>
        /// <returns></returns>
        public override Single GetHatchPitch()
        {
            return this.HatchPitch;
        }

        /// <summary>
        /// ハッチング太さを取得する
        /// </summary>
        /// <returns></returns>
        public override Int16 GetHatchWidth()
        {
            return this.HatchWidth;
        }

        /// <summary>
        /// 属性カラーを取得する
        /// </summary>
        /// <returns></returns>
        public override UInt32 GetCGColor()
        {
            return this.CGColor;
        }

        /// <summary>
        /// ペン色を設定する
        /// </summary>
        /// <param name="penColor"></param>
        public override void SetPenColor(Int16 penColor)
        {
            this.PenColor = penColor;
        }

        /// <summary>
        /// ペン幅を設定する
        /// </summary>
        /// <param name="penWidth"></param>
        public override void SetPenWidth(Int16 penWidth)
        {
            this.PenWidth = penWidth;
        }

        /// <summary>
        /// ペンパターンを設定する
        /// </summary>
        /// <param name="penPattern"></param>
        public override void SetPenPattern(Int16 penPattern)
        {
            this.PenPattern = penPattern;
        }

        /// <summary>
        /// ハッチングスタイルを設定する
        /// </summary>
        /// <param name="hatchStyle"></param>
        public override void SetHatchStyle(Int16 hatchStyle)
        {
            this.HatchStyle = hatchStyle;
        }

        /// <summary>
        /// ハッチングピッチを設定する
        /// </summary>
        /// <param name="hatchPitch"></param>
        public override void SetHatchPitch(Single hatchPitch)
        {
            this.HatchPitch = hatchPitch;
        }

        /// <summary>
        /// ハッチング太さを設定する
        /// </summary>
        /// <param name="hatchWidth"></param>
        public override void SetHatchWidth(Int16 hatchWidth)
        {
            this.HatchWidth = hatchWidth;
        }

        /// <summary>
        /// 属性カラーを設定する
        /// </summary>
        /// <param name="cgColor"></param>
        public override void SetCGColor(UInt32 cgColor)
        {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// IFC用の２次元表面図形かどうか
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsIfcSurfaceModelShape()
        {
            return true;
        }

        /// <summary>
        /// 図形の基準となる点を取得する
        /// </summary>
        /// <returns>基準点</returns>
        public override Math.Point GetBasePoint()
        {
            Point2D pointsOfCenter;
            Math.Point cpoint;
            Math.Point verticalVector;

            // The base point is the 2D outline's center lifted to Height. GetPolyface anchors on
            // it, and GetBoundingBox uses it for the Height plane.
            verticalVector = Math.Point.ZVector * this.Height;
            pointsOfCenter = this.vertexs.CenterPoint;
            cpoint = pointsOfCenter.op_Implicit() + verticalVector;
            GC.KeepAlive(this);
            return cpoint;
        }

        /// <summary>
        /// 近似 Primitive か
        /// </summary>
        /// <param name="primitive">比較対象</param>
        /// <param name="epsilon">誤差</param>
        /// <returns>true:近似している</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsNear(Primitive primitive, Double epsilon)
        {
            PointArray edges;
            PointArray edges2;
            FireCompartmentFloor other;

            // A primitive of another type is never near. Depth and Height are compared within
            // epsilon first, and only then the lifted outlines, through PointArray.IsNear.
            other = primitive as FireCompartmentFloor;
            if (other == null)
            {
                return false;
            }
            else if (!Calc.IsNearValue(this.Depth, other.Depth, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            else if (!Calc.IsNearValue(this.Height, other.Height, epsilon))
            {
                GC.KeepAlive(this);
                return false;
            }
            else
            {
                edges = this.GetEdgePoints();
                edges2 = other.GetEdgePoints();
                if (!edges.IsNear(edges2, epsilon))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
        }
    }
}
