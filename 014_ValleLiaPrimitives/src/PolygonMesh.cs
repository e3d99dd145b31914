/*
 * Stores a polygon mesh primitive as flat per-vertex coordinate arrays plus per-face index and
 * edge-flag arrays, all held in one MeshData object. It converts that data on demand into the
 * Math.PolygonMesh, Math.Mesh or PointArray forms that the drawing, hidden-line, shading, 2D
 * explosion, snapping and bounding-box code work on. Geometry edits here go through a
 * get-modify-set round trip (GetPoints/SetPoints or GetShape/SetShape) that builds a new MeshData
 * and swaps the field reference, so a reader that first copies the reference to a local keeps one
 * consistent set of arrays. Read and Write move the same state through a dictionary reader or
 * writer, either as whole arrays when the format is above zero or as one key per point and face
 * otherwise. TryGetDividedBoxes counts how many bounding-box planes each vertex touches and uses
 * that to recover one box or a split into several.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
    [Serializable]
    public partial class PolygonMesh : Primitive
    {
        #region class private

        /// <summary>
        /// The Gouraud shading pass keeps a list of these per original vertex. Index is the
        /// vertex's position in the ShadingItem, and Normal is the face normal that created it, so
        /// a later face with a close enough normal can reuse the same shading vertex.
        /// </summary>
        private class IndexAndNormalForShading
        {
            public int Index;
            public Math.Point Normal;
        }

        // shapeを他スレッドから操作しないようするためにメッシュを再定義する
        // shapeは他のスレッドから読んだときにもアクセス違反等の例外が起きる可能性がゼロでは無いので、
        // コレクションは使わず参照型と他スレッドからの書き込みが起きない値型のみを組み合わせているデータ。
        private class MeshData
        {
            /// <summary>
            /// X, Y and Z are parallel arrays indexed by vertex. VertexCount is taken from
            /// X.Length, so all three are expected to have the same length, which Read checks
            /// before it accepts data.
            /// </summary>
            public float[] X;
            public float[] Y;
            public float[] Z;

            /// <summary>
            /// E1 to E4 hold, per face, the indexes of its four corners into X/Y/Z. SetShape stores
            /// a missing corner as uint.MaxValue (the unchecked cast of -1), which GetFacePoints
            /// skips because it fails the bounds test. FaceCount is E1.Length.
            /// </summary>
            public uint[] E1;
            public uint[] E2;
            public uint[] E3;
            public uint[] E4;

            /// <summary>
            /// ES packs the four edge flags of each face into one ushort, with edge k's flag
            /// shifted left by k bits. Unpacking masks with 0x1111, 0x2222, 0x4444 or 0x8888 and
            /// shifts back, so only flag bits at positions 0, 4, 8 and 12 survive the round trip.
            /// Example: flag 0x0001 on edge 0 and 0x0010 on edge 2 pack to 0x0001 | 0x0040 =
            /// 0x0041, and (0x0041 &amp; 0x4444) &gt;&gt; 2 gives back 0x0010.
            /// </summary>
            public ushort[] ES;

            /// <summary>
            /// Takes the arrays as given without copying them, so the caller must not change them
            /// afterwards. Read uses this constructor with freshly read arrays.
            /// </summary>
            public MeshData(float[] x, float[] y, float[] z,
                uint[] e1, uint[] e2, uint[] e3, uint[] e4,
                ushort[] es)
            {
                X = x;
                Y = y;
                Z = z;
                E1 = e1;
                E2 = e2;
                E3 = e3;
                E4 = e4;
                ES = es;
            }

            /// <summary>
            /// Used by SetPoints. It allocates new zero-filled coordinate arrays sized to the
            /// source's vertex count and shares the source's face and flag arrays. Topology is
            /// reused, and the caller must write every coordinate before it publishes the object.
            /// </summary>
            public MeshData(MeshData meshData)
            {
                X = new float[meshData.X.Length];
                Y = new float[meshData.X.Length];
                Z = new float[meshData.X.Length];
                E1 = meshData.E1;
                E2 = meshData.E2;
                E3 = meshData.E3;
                E4 = meshData.E4;
                ES = meshData.ES;
            }

            /// <summary>
            /// Allocates empty arrays for SetShape to fill. With zero counts it yields a mesh with
            /// no vertices or faces rather than null.
            /// </summary>
            public MeshData(int vertexCount, int faceCount)
            {
                X = new float[vertexCount];
                Y = new float[vertexCount];
                Z = new float[vertexCount];

                E1 = new uint[faceCount];
                E2 = new uint[faceCount];
                E3 = new uint[faceCount];
                E4 = new uint[faceCount];

                ES = new ushort[faceCount];
            }
        }

        #endregion class private


        /// <summary>
        /// Reports the mesh as a 3D primitive whatever its coordinates are.
        /// </summary>
        public override bool Is2D
        {
            get { return false; }
        }

        /// <summary>
        /// Holds the whole geometry; null means no mesh, and most methods then return empty results
        /// or do nothing. Writers replace this reference with a new MeshData instead of editing
        /// arrays in place, which is why methods copy it to a local before reading.
        /// </summary>
        private MeshData meshData = null;

        /// <summary>
        /// Pen color, width and pattern are copied onto every drawn, hidden and exploded line item.
        /// PenColor also colors fill items, and when a file lacks CGColor it picks the palette
        /// color used in its place.
        /// </summary>
        public short PenColor = 0;
        public short PenWidth = 0;
        public short PenPattern = 0;

        /// <summary>
        /// CGColor is the color given to shading items. BothCGPaint is only stored, copied,
        /// serialized and passed through parameters in this code.
        /// </summary>
        public uint CGColor = 0;
        public bool BothCGPaint = false;

        /// <summary>
        /// Both counts read the lengths of the current arrays and give 0 when there is no mesh.
        /// </summary>
        public int VertexCount => meshData?.X.Length ?? 0;

        public int FaceCount => meshData?.E1.Length ?? 0;

        /// <summary>
        /// The center comes from the PointArray built by GetPoints, so it reflects the current
        /// vertices; with no mesh that array is empty.
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                Math.Point centerPoint = GetPoints().CenterPoint;
                // GC.KeepAlive keeps this object reachable up to this point of the method; the
                // same call closes most methods here.
                GC.KeepAlive(this);
                return centerPoint;
            }
            set
            {
                // Setting the center moves every vertex by the new value minus the current center.
                // For example, center (1,2,3) and value (4,2,3) shift all points by (3,0,0). With
                // no mesh, SetPoints ignores the result.
                PointArray points = GetPoints();
                Math.Point vector;
                vector = value - points.CenterPoint;
                points.Move(vector);
                SetPoints(points);
            }
        }

        /// <summary>
        /// Builds a fresh Math.PolygonMesh: vertices in array order, then one face per entry of E1.
        /// Each face gets its four corner indexes cast to int (the stored uint.MaxValue becomes -1)
        /// and its four edge flags unpacked from ES. With no mesh it returns an empty PolygonMesh,
        /// never null.
        /// </summary>
        public Math.PolygonMesh GetShape()
        {
            int i = 0;
            MeshData shape_meshData = meshData;

            if (shape_meshData != null)
            {
                // Capacities come from the snapshot, so the result is sized for all vertices and
                // faces.
                Math.PolygonMesh shape = new Math.PolygonMesh(shape_meshData.X.Length, shape_meshData.E1.Length);

                for (int index = 0; index < meshData.X.Length; index++)
                {
                    PointF point = new PointF(meshData.X[index], meshData.Y[index], meshData.Z[index]);
                    shape.AddVertex(point, false);
                }

                // Faces are added only after every vertex, so their corner indexes refer to
                // vertices already present.
                uint[] e1 = shape_meshData.E1;
                for (i = 0; i < e1.Length; i++)
                {
                    ushort flags = shape_meshData.ES[i];
                    shape.AddSafeFace(
                        (int)e1[i],
                        (int)shape_meshData.E2[i],
                        (int)shape_meshData.E3[i],
                        (int)shape_meshData.E4[i],
                        (Math.Mesh.FaceEdgeFlags)(flags & 0x1111),
                        (Math.Mesh.FaceEdgeFlags)((flags & 0x2222) >> 1),
                        (Math.Mesh.FaceEdgeFlags)((flags & 0x4444) >> 2),
                        (Math.Mesh.FaceEdgeFlags)((flags & 0x8888) >> 3)
                        );
                }

                GC.KeepAlive(this);
                return shape;
            }

            return new Math.PolygonMesh();
        }

        /// <summary>
        /// Flattens a Math.PolygonMesh into a new MeshData and publishes it in one assignment; null
        /// clears the mesh. Each face corner stores its vertex's Index while coordinates are stored
        /// by list position, so the two must agree for faces to point at the right coordinates.
        /// </summary>
        public void SetShape(Math.PolygonMesh shape)
        {
            if (shape == null)
            {
                this.meshData = null;
                return;
            }

            MeshData meshData = new MeshData(shape.Vertexs.Count, shape.Faces.Count);

            for (int i = 0; i < shape.Vertexs.Count; i++)
            {
                Math.PolygonMesh.Vertex vertex = shape.Vertexs[i];
                meshData.X[i] = vertex.Point.X;
                meshData.Y[i] = vertex.Point.Y;
                meshData.Z[i] = vertex.Point.Z;
            }

            for (int i = 0; i < shape.Faces.Count; i++)
            {
                Math.PolygonMesh.Face Face = shape.Faces[i];
                // A null corner becomes uint.MaxValue. GetShape turns it back into -1, and the
                // legacy branch of Write writes -1 for the same case.
                meshData.E1[i] = Face.Vertexs[0] != null ? (uint)Face.Vertexs[0].Index : unchecked((uint)(-1));
                meshData.E2[i] = Face.Vertexs[1] != null ? (uint)Face.Vertexs[1].Index : unchecked((uint)(-1));
                meshData.E3[i] = Face.Vertexs[2] != null ? (uint)Face.Vertexs[2].Index : unchecked((uint)(-1));
                meshData.E4[i] = Face.Vertexs[3] != null ? (uint)Face.Vertexs[3].Index : unchecked((uint)(-1));
                Math.Mesh.FaceEdgeFlags[] flags = Face.Flags;
                // Packs edge k's flag shifted left by k bits; the ES field describes how GetShape
                // and GetMesh undo this.
                meshData.ES[i] =(ushort)(
                    ((ushort)flags[3] << 3) |
                    ((ushort)flags[2] << 2) |
                    ((ushort)flags[1] << 1) |
                     (ushort)flags[0]
                    );

            }

            // Assigning only after all arrays are filled keeps other readers from seeing a
            // half-built mesh.
            this.meshData = meshData;
        }

        /// <summary>
        /// Copies the vertex coordinates into a new PointArray in index order, so position i
        /// matches vertex i and the array can be edited and passed back to SetPoints. With no mesh
        /// it returns an empty PointArray.
        /// </summary>
        public PointArray GetPoints()
        {
            MeshData points_meshData = meshData;

            if (points_meshData != null)
            {
                PointArray points = new PointArray(points_meshData.X.Length);

                for (int i = 0; i < points_meshData.X.Length; i++)
                {
                    Math.Point point = new Math.Point(meshData.X[i], meshData.Y[i], meshData.Z[i]);
                    points.Add(point);
                }

                GC.KeepAlive(this);
                return points;
            }

            return new PointArray();
        }

        /// <summary>
        /// Replaces the coordinates only when the point count equals the vertex count. A different
        /// count, a null array or no mesh leaves the mesh unchanged without error. Faces and flags
        /// are shared with the old MeshData, so only positions change; Move, Rotate, Scale and the
        /// CenterPoint setter all rely on this.
        /// </summary>
        public void SetPoints(PointArray points)
        {
            MeshData points_meshData = meshData;

            if (points_meshData != null && points != null && points_meshData.X.Length == points.Count)
            {
                MeshData newMeshData = new MeshData(meshData);

                for (int i = 0; i < points.Count; i++)
                {
                    // Each point is narrowed to PointF because coordinates are stored as float.
                    PointF point = (PointF)points[i];
                    newMeshData.X[i] = point.X;
                    newMeshData.Y[i] = point.Y;
                    newMeshData.Z[i] = point.Z;
                }

                // Published in one assignment after every coordinate is written.
                meshData = newMeshData;
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Performs the same conversion as GetShape but into a Math.Mesh, which drawing,
        /// hidden-line, explosion and CreateMesh use. Corner indexes are cast to short, and under
        /// that cast the missing-corner value uint.MaxValue becomes -1.
        /// </summary>
        public Math.Mesh GetMesh()
        {
            int i = 0;
            MeshData mesh_meshData = meshData;

            if (mesh_meshData != null)
            {
                Math.Mesh mesh = new Math.Mesh(mesh_meshData.X.Length, mesh_meshData.E1.Length);

                for (int index = 0; index < meshData.X.Length; index++)
                {
                    PointF point = new PointF(meshData.X[index], meshData.Y[index], meshData.Z[index]);
                    mesh.AddVertex(point);
                }

                uint[] e1 = mesh_meshData.E1;
                for (i = 0; i < e1.Length; i++)
                {
                    ushort flags = mesh_meshData.ES[i];
                    mesh.AddFace(
                        (short)e1[i],
                        (short)mesh_meshData.E2[i],
                        (short)mesh_meshData.E3[i],
                        (short)mesh_meshData.E4[i],
                        (Math.Mesh.FaceEdgeFlags)(flags & 0x1111),
                        (Math.Mesh.FaceEdgeFlags)((flags & 0x2222) >> 1),
                        (Math.Mesh.FaceEdgeFlags)((flags & 0x4444) >> 2),
                        (Math.Mesh.FaceEdgeFlags)((flags & 0x8888) >> 3)
                        );
                }

                GC.KeepAlive(this);
                return mesh;
            }

            return new Math.Mesh();
        }

        /// <summary>
        /// Returns the vertex at index, read from a single snapshot. It returns Math.Point.Empty
        /// when there is no mesh or the index is outside 0 to VertexCount - 1.
        /// </summary>
        public Math.Point GetPoint(int index)
        {
            MeshData meshData_index = meshData;

            if (meshData_index != null && index >= 0 && index < meshData_index.X.Length)
            {
                Math.Point res = new Math.Point(meshData_index.X[index], meshData_index.Y[index], meshData_index.Z[index]);

                GC.KeepAlive(this);
                return res;
            }

            GC.KeepAlive(this);
            return Math.Point.Empty;
        }

        /// <summary>
        /// Returns the coordinates of one face's corners in E1 to E4 order, skipping any corner
        /// whose index is out of range, including the uint.MaxValue stored for a missing corner. A
        /// face stored with one missing corner therefore yields three points. An invalid faceIndex
        /// or no mesh gives an empty array.
        /// </summary>
        public PointArray GetFacePoints(int faceIndex)
        {
            if (meshData != null && faceIndex >= 0 && faceIndex < meshData.E1.Length)
            {
                PointArray faceVertexs = new PointArray(4);

                uint[] vertexs = new uint[]
                {
                    meshData.E1[faceIndex],
                    meshData.E2[faceIndex],
                    meshData.E3[faceIndex],
                    meshData.E4[faceIndex]
                };

                for (int i = 0; i < 4; i++)
                {
                    uint vertex = vertexs[i];
                    // Comparing as uint also rejects any index that would be negative as an int.
                    if (vertex >= (uint)meshData.X.Length || vertex >= (uint)meshData.Y.Length || vertex >= (uint)meshData.Z.Length)
                    {
                        continue;
                    }
                    Math.Point res = new Math.Point(
                        meshData.X[vertex],
                        meshData.Y[vertex],
                        meshData.Z[vertex]
                        );
                    faceVertexs.Add(res);
                }

                GC.KeepAlive(this);
                return faceVertexs;
            }

            return new PointArray();
        }

        /// <summary>
        /// Drops only the reference; the arrays are left untouched, so other PolygonMesh objects
        /// that share them through Copy keep their geometry.
        /// </summary>
        public void Clear()
        {
            meshData = null;
        }

        /// <summary>
        /// Returns false for any primitive that is not a PolygonMesh. Otherwise both sides are
        /// rebuilt as Math.PolygonMesh and compared by IsNearStrict, with epsilon narrowed to
        /// float.
        /// </summary>
        public bool IsNearStrict(Primitive primitive, double epsilon)
        {
            if (!(primitive is PolygonMesh))
                return false;

            bool isNear = GetShape().IsNearStrict(((PolygonMesh)primitive).GetShape(), (float)epsilon);
            GC.KeepAlive(this);
            return isNear;
        }

        /// <summary>
        /// The clone shares the source's MeshData arrays through Copy. This works because geometry
        /// edits here swap in a new MeshData rather than writing into shared arrays.
        /// </summary>
        public override Primitive Clone()
        {
            PolygonMesh polygonMesh = new PolygonMesh();

            polygonMesh.Copy(this);
            return polygonMesh;
        }

        /// <summary>
        /// Base properties are copied from any primitive. The mesh and pen fields are copied only
        /// when the source is also a PolygonMesh; otherwise this object keeps its own values.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            if (sourcePrimitive is PolygonMesh)
            {
                meshData = ((PolygonMesh)sourcePrimitive).meshData;
                PenColor = ((PolygonMesh)sourcePrimitive).PenColor;
                PenWidth = ((PolygonMesh)sourcePrimitive).PenWidth;
                PenPattern = ((PolygonMesh)sourcePrimitive).PenPattern;
                CGColor = ((PolygonMesh)sourcePrimitive).CGColor;
                BothCGPaint = ((PolygonMesh)sourcePrimitive).BothCGPaint;
            }
        }

        /// <summary>
        /// Reads base properties, then the pen and color fields, then the geometry in one of two
        /// layouts chosen by reader.Format. In the array layout, a missing or inconsistent set of
        /// arrays leaves the primitive with no mesh rather than the one it had before.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            float[] x = null;
            float[] y = null;
            float[] z = null;

            uint[] e1 = null;
            uint[] e2 = null;
            uint[] e3 = null;
            uint[] e4 = null;

            ushort[] es = null;

            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            // When the file has no CGColor entry, the value is taken from the palette color at
            // PenColor as ARGB, or set to 0 if that index is not valid.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
            {
                CGColor = Application.Colors.IsEnableIndex(PenColor) ? (uint)Application.Colors[PenColor].Color.ToArgb() : 0;
            }
            reader.ReadBoolean(key + "BothCGPaint", ref BothCGPaint);
            if (reader.Format > 0)
            {
                // Cleared first so that a failed or partial read ends with no mesh instead of the
                // previous geometry.
                meshData = null;

                // MeshDataはasciiでは書き込まないし、nullでも書き込んでいないので、
                // 配列をnullに初期化してから読み込む、nullだったら書き込みを無視する。

                reader.ReadSingleArray(key + "MeshData.X", ref x);
                reader.ReadSingleArray(key + "MeshData.Y", ref y);
                reader.ReadSingleArray(key + "MeshData.Z", ref z);

                reader.ReadUInt32Array(key + "MeshData.E1", ref e1);
                reader.ReadUInt32Array(key + "MeshData.E2", ref e2);
                reader.ReadUInt32Array(key + "MeshData.E3", ref e3);
                reader.ReadUInt32Array(key + "MeshData.E4", ref e4);

                reader.ReadUInt16Array(key + "MeshData.ES", ref es);

                // All eight arrays must be present, the three coordinate arrays equal in length
                // and the five face arrays equal in length; otherwise nothing is kept. Face
                // indexes are not checked against the vertex count here.
                if (x != null && y != null && z != null &&
                    e1 != null && e2 != null && e3 != null && e4 != null &&
                    es != null)
                {
                    int count = x.Length;
                    if (count == y.Length && count == z.Length)
                    {
                        int faceCount = e1.Length;
                        if (faceCount == e2.Length && faceCount == e3.Length && faceCount == e4.Length &&
                            faceCount == es.Length)
                        {

                            // The read arrays become the mesh directly, without copying.
                            meshData = new MeshData(x, y, z, e1, e2, e3, e4, es);
                        }
                    }
                }
            }
            else
            {
                //Point

                //# of Points
                int pointCount = 0;
                // In the legacy layout, the counts come first. Then comes one PointF per key such
                // as "Point.0", and for each face four corner indexes and four separate edge flags
                // under keys such as "Face.0.V0" and "Face.0.E0".
                reader.ReadInt32(key + "Point.Count", ref pointCount);

                // # of Faces
                int faceCount = 0;
                reader.ReadInt32(key + "Face.Count", ref faceCount);

                Math.PolygonMesh shape = new Math.PolygonMesh(pointCount, faceCount);

                string pointKey = key + "Point.";
                // Faces are read only when there is at least one point, so zero points yield an
                // empty mesh even if Face.Count is positive.
                if (pointCount > 0)
                {
                    PointF pointF = new PointF(0.0f, 0.0f, 0.0f);
                    for (int i = 0; i < pointCount; i++)
                    {
                        reader.ReadPointF(pointKey + i, ref pointF);
                        shape.AddVertex(pointF, false);
                    }

                    //Face

                    string faceKey = key + "Face.";

                    // These locals are declared outside the loop and passed by ref, so each read
                    // starts from the previous face's value.
                    int v0 = 0, v1 = 0, v2 = 0, v3 = 0;
                    ushort ef0 = 0, ef1 = 0, ef2 = 0, ef3 = 0;
                    for (int i = 0; i < faceCount; i++)
                    {
                        string faceKeys = faceKey + i + ".";
                        reader.ReadInt32(faceKeys + "V0", ref v0);
                        reader.ReadInt32(faceKeys + "V1", ref v1);
                        reader.ReadInt32(faceKeys + "V2", ref v2);
                        reader.ReadInt32(faceKeys + "V3", ref v3);

                        reader.ReadUInt16(faceKeys + "E0", ref ef0);
                        reader.ReadUInt16(faceKeys + "E1", ref ef1);
                        reader.ReadUInt16(faceKeys + "E2", ref ef2);
                        reader.ReadUInt16(faceKeys + "E3", ref ef3);

                        // In this layout each flag is stored unpacked, so it goes to AddFace
                        // exactly as read, without the ES bit shifting.
                        shape.AddFace(v0, v1, v2, v3,
                            (Math.Mesh.FaceEdgeFlags)ef0,
                            (Math.Mesh.FaceEdgeFlags)ef1,
                            (Math.Mesh.FaceEdgeFlags)ef2,
                            (Math.Mesh.FaceEdgeFlags)ef3
                        );
                    }
                }

                // SetShape packs the built shape into MeshData, including the per-face flag
                // packing.
                SetShape(shape);
            }
        }

        /// <summary>
        /// Mirrors Read: base properties, then pen and color fields, then geometry in the layout
        /// chosen by writer.Format. In the array layout nothing is written when there is no mesh,
        /// and Read turns that absence back into no mesh.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);

            {
                writer.WriteInt16(key + "PenColor", (short)PenColor);
                writer.WriteInt16(key + "PenWidth", (short)PenWidth);
                writer.WriteInt16(key + "PenPattern", (short)PenPattern);

                writer.WriteUInt32(key + "CGColor", CGColor);
                writer.WriteBoolean(key + "BothCGPaint", BothCGPaint);

                if (writer.Format > 0)
                {
                    // One snapshot is used for all eight arrays, so they all come from the same
                    // MeshData.
                    MeshData meshData_write = meshData;

                    if (meshData_write != null)
                    {
                        writer.WriteSingleArray(key + "MeshData.X", meshData_write.X);
                        writer.WriteSingleArray(key + "MeshData.Y", meshData_write.Y);
                        writer.WriteSingleArray(key + "MeshData.Z", meshData_write.Z);

                        writer.WriteUInt32Array(key + "MeshData.E1", meshData_write.E1);
                        writer.WriteUInt32Array(key + "MeshData.E2", meshData_write.E2);
                        writer.WriteUInt32Array(key + "MeshData.E3", meshData_write.E3);
                        writer.WriteUInt32Array(key + "MeshData.E4", meshData_write.E4);

                        writer.WriteUInt16Array(key + "MeshData.ES", meshData_write.ES);
                    }
                    // shapeは無視する。
                }
                else
                {
                    string pointKey = key + "Point.";
                    // The legacy layout goes through GetShape, which yields an empty shape rather
                    // than null when there is no mesh, so counts of 0 are written in that case.
                    Math.PolygonMesh shape = GetShape();

                    if (shape != null)
                    {
                        int pointCount = shape.Vertexs.Count;
                        writer.WriteInt32(pointKey + "Count", pointCount);
                        // The index is advanced inside the write call, so each pass writes vertex
                        // i under "Point.i" and then moves on; the loop body is empty.
                        for (int i = 0; i < pointCount; writer.WritePointF(pointKey + i, shape.Vertexs[i++].Point)) ;

                        string faceKey = key + "Face.";
                        int faceCount = shape.Faces.Count;
                        writer.WriteInt32(faceKey + "Count", faceCount);
                        for (int i = 0; i < faceCount; i++)
                        {
                            string faceKeys = faceKey + i + ".";
                            Math.PolygonMesh.Face face = shape.Faces[i];

                            // A null corner is written as -1, matching what SetShape stores as
                            // uint.MaxValue.
                            int v0 = -1, v1 = -1, v2 = -1, v3 = -1;
                            Math.PolygonMesh.Vertex[] vertexs = face.Vertexs;
                            Math.PolygonMesh.Vertex vertex;
                            vertex = vertexs[0];
                            if (vertex != null)
                            {
                                v0 = vertex.Index;
                            }
                            vertex = vertexs[1];
                            if (vertex != null)
                            {
                                v1 = vertex.Index;
                            }
                            vertex = vertexs[2];
                            if (vertex != null)
                            {
                                v2 = vertex.Index;
                            }
                            vertex = vertexs[3];
                            if (vertex != null)
                            {
                                v3 = vertex.Index;
                            }
                            writer.WriteInt32(faceKeys + "V0", v0);
                            writer.WriteInt32(faceKeys + "V1", v1);
                            writer.WriteInt32(faceKeys + "V2", v2);
                            writer.WriteInt32(faceKeys + "V3", v3);
                            writer.WriteUInt16(faceKeys + "E0", (ushort)face.Flags[0]);
                            writer.WriteUInt16(faceKeys + "E1", (ushort)face.Flags[1]);
                            writer.WriteUInt16(faceKeys + "E2", (ushort)face.Flags[2]);
                            writer.WriteUInt16(faceKeys + "E3", (ushort)face.Flags[3]);
                        }
                    }
                    else
                    {
                        // nullでも無視しない
                        writer.WriteInt32(pointKey + "Count", 0);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Emits draw items in the surface's coordinates: visible edge lines, hidden ridge lines
        /// and a fill. The mesh from GetMesh is transformed by TransformMatrix and then by
        /// TransformScale; without a surface it stays in model coordinates.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity,
            IDrawingSurface drawingSurface)
        {
            if (meshData != null)
            {
                Math.Mesh mesh = GetMesh();
                if (drawingSurface != null)
                {
                    mesh *= drawingSurface.TransformMatrix;
                    mesh *= drawingSurface.TransformScale;
                }

                // # 9664
                if (!NoneShowPart)
                {
                    // Visible lines are added unless hidden-line processing has already finished
                    // for the entity. They are still added if the primitive opts out of hidden
                    // lines or draws its visible part hidden.
                    if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                    {
                        GdiItem gdiItem = new GdiItem();
                        gdiItem.Hide = HideShowPart;
                        gdiItem.PenColor = PenColor;
                        gdiItem.PenWidth = PenWidth;
                        gdiItem.PenPattern = PenPattern;

                        List<PointFArray> drawLines = new List<PointFArray>();
                        // GetDrawLine collects the polylines to draw into drawLines, with null
                        // passed as the second argument.
                        mesh.GetDrawLine(drawLines, null);
                        gdiItem.AddPolyline(drawLines);

                        // When the Math.Mesh holds fewer faces than were stored, the last stored
                        // face is checked. If its corners reduce to exactly two distinct points
                        // after RemoveSamePoint, they are drawn as one segment. Only the last face
                        // is examined, and because its points come from MeshData they are
                        // transformed separately in the same way as the mesh.
                        if (mesh.Faces.Count < meshData.E1.Length)
                        {
                            {
                                PointArray faceVertexs = GetFacePoints(meshData.E1.Length - 1);
                                faceVertexs.RemoveSamePoint();
                                if (faceVertexs.Count == 2)
                                {
                                    if (drawingSurface != null)
                                    {
                                        faceVertexs *= drawingSurface.TransformMatrix;
                                        faceVertexs *= drawingSurface.TransformScale;
                                    }
                                    gdiItem.AddPolyline(faceVertexs, false);
                                }
                            }
                        }

                        drawEntity.AddGdiItem(gdiItem);
                    }
                }

                // The hidden part is added as a separate item marked Hide, built from the mesh's
                // hidden ridge lines.
                if (!NoneHidePart)
                {
                    GdiItem gdiItem = new GdiItem();
                    gdiItem.Hide = true;
                    gdiItem.PenColor = PenColor;
                    gdiItem.PenWidth = PenWidth;
                    gdiItem.PenPattern = PenPattern;
                    gdiItem.AddPolyline(mesh.GetHideRidgeLine());

                    drawEntity.AddGdiItem(gdiItem);
                }

                // Paint is added when the primitive shows paint and the entity does not suppress
                // painting. The fill carries the pen color, alpha, always-paint setting and the
                // transformed mesh.
                if (ShowPaint && !drawEntity.NonePaint)
                {
                    // # 7670
                    FillItem fillItem = new FillItem();
                    fillItem.PenColor = PenColor;
                    fillItem.Alpha = AlphaPaint;
                    fillItem.Always = AlwaysPaint;
                    fillItem.AddMesh(mesh);
                    drawEntity.AddFillItem(fillItem);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds one HiddenEntityItem that describes how this mesh takes part in hidden-line
        /// removal. It holds the mesh's visible lines, and registers the same mesh object as a
        /// hiding mesh, gap mesh, cross-line mesh and their in-entity variants according to the HL_
        /// flags. The mesh is transformed as in AddDrawItemsToDrawEntity.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            if (meshData != null)
            {
                Math.Mesh mesh = GetMesh();
                if (drawingSurface != null)
                {
                    mesh *= drawingSurface.TransformMatrix;
                    mesh *= drawingSurface.TransformScale;
                }

                HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();

                // HiddenLineInEntity is true unless HL_NotHiddenInEntity is set.
                hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity ? true : false;

                hiddenEntityItem.HiddenLineInItem = true;

                hiddenEntityItem.Insulation = InsulationMesh;

                hiddenEntityItem.CrossLinePenColor = PenColor;
                hiddenEntityItem.CrossLinePenWidth = PenWidth;
                hiddenEntityItem.CrossLinePenPattern = PenPattern;

                {
                    // # 9832
                    {
                        if (!NoneShowPart && !HideShowPart)
                        {
                            // Draw lines are taken before back faces are deleted below, so they
                            // still include the edges of back faces.
                            if (!HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
                            {
                                HiddenLine polyline = new HiddenLine();
                                polyline.PenColor = PenColor;
                                polyline.PenWidth = PenWidth;
                                polyline.PenPattern = PenPattern;

                                List<PointFArray> drawLines = new List<PointFArray>();
                                mesh.GetDrawLine(drawLines, null);
                                polyline.AddPolyline(drawLines);
                                hiddenEntityItem.HiddenLines.Add(polyline);
                            }
                        }
                    }

                    // From here the mesh is changed in place: back faces are removed and unused
                    // vertices purged. Every list below receives this same reduced instance.
                    mesh.DeleteBackFace();
                    mesh.PurgeVertex();

                    {
                        if (!HL_NoneHideMesh)
                        {
                            {
                                hiddenEntityItem.HideMeshes.Add(mesh);

                                // With a positive gap, each face edge from corner i to corner
                                // (i+1)%4 is passed to Line.GetGapRange. When that call succeeds,
                                // the four points it writes into pointsForAngle become one more
                                // face of gapEdgeMesh. The reduced mesh and gapEdgeMesh are both
                                // added as gap hiding meshes.
                                if (!HL_NoneGapHideMesh && hiddenEntity.Gap > 0)
                                {
                                    PointF[] pointsForAngle = new PointF[4];
                                    Math.Mesh gapEdgeMesh = new Math.Mesh();

                                    for (int j = 0; j < mesh.Faces.Count; j++)
                                    {
                                        Math.Mesh.Face f = mesh.Faces[j];
                                        for (int i = 0; i < 4; i++)
                                        {
                                            Math.Mesh.Vertex[] clSkirtGap = f.Vertexs;

                                            Math.Mesh.Vertex p1 = clSkirtGap[i];

                                            Math.Mesh.Vertex p2 = clSkirtGap[(i + 1) % 4];

                                            if (Line.GetGapRange(p1.Point, p2.Point, hiddenEntity.Gap, pointsForAngle))
                                            {
                                                gapEdgeMesh.AddVertexAndFace(pointsForAngle);
                                            }
                                        }
                                    }

                                    hiddenEntityItem.GapHideMeshes.Add(mesh);
                                    hiddenEntityItem.GapHideMeshes.Add(gapEdgeMesh);
                                }
                            }
                        }
                    }

                    {
                        if (!HL_NoneCrossLineMesh)
                        {
                            hiddenEntityItem.CrossLineMeshes.Add(mesh);
                        }
                    }

                    {
                        if (!HL_NoneHideMeshInEntity)
                        {
                            hiddenEntityItem.HideMeshesInEntity.Add(mesh);
                        }

                        if (!HL_NoneCrossLineMeshInEntity)
                        {
                            hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
                        }
                    }
                }

                hiddenEntity.Add(hiddenEntityItem);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shading is produced only when the visible part is shown and not drawn hidden. Meshes
        /// with at most 2000 faces use the smooth per-vertex-normal version and larger ones the
        /// flat version, which skips the per-vertex normal search; for example, 2000 faces go
        /// smooth and 2001 go flat.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity,
            ShadingCreateSettings createSettings)
        {
            if (meshData != null)
            {
                if (!NoneShowPart)
                {
                    if (!HideShowPart)
                    {
                        {
                            if (meshData.E1.Length <= 2000)
                            {
                                AddShadingItemsToShadingEntityForGouraud(shadingEntity, createSettings);
                            }
                            else
                            {
                                AddShadingItemsToShadingEntityForFlat(shadingEntity, createSettings);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds one ShadingItem in which a vertex is shared between faces whose normals are
        /// close, so shading is smooth across them, and split where they are not. faceVertex first
        /// holds a face's original vertex indexes. It is then overwritten in place with shading
        /// vertex indexes, which the triangle and edge-line steps use.
        /// </summary>
        public void AddShadingItemsToShadingEntityForGouraud(ShadingEntity shadingEntity,
            ShadingCreateSettings createSettings)
        {
            Math.PolygonMesh shape = GetShape();
            // Threshold for sharing a normal: cos 45°, about 0.7071.
            double cos = System.Math.Cos(Angle.ToRadian(45.0));

            ShadingItem shadingItem = new ShadingItem();
            shadingItem.Color = this.CGColor;
            shadingItem.AlphaType = ShadingAlphaType;

            //各頂点に関連する面の法線方向を記録する。
            Dictionary<int, List<IndexAndNormalForShading>> shadingNormals = new Dictionary<int, List<IndexAndNormalForShading>>();

            List<int> faceVertex = new List<int>(4);
            List<bool> isLines = new List<bool>(4);
            foreach (Math.PolygonMesh.Face face in shape.Faces)
            {
                // 適切な頂点がなければ面を作らない。
                faceVertex.Clear();
                isLines.Clear();
                // A corner is kept when its vertex is non-null and differs from the next corner's
                // vertex. Corners A, B, C, C therefore drop to A, B, C, with C's edge taken from
                // the fourth slot. isLines records whether the edge leaving each kept corner
                // counts as a line, which is true only for a flag equal to 0x0001 or 0x10.
                for (int i = 0; i < 4; i++)
                {
                    int j;
                    if (i == 3)
                    {
                        j = 0;
                    }
                    else
                    {
                        j = i + 1;
                    }

                    Math.PolygonMesh.Vertex[] vs = face.Vertexs;
                    Math.PolygonMesh.Vertex v = vs[i];
                    if (v != null)
                    {
                        if (v != vs[j])
                        {
                            faceVertex.Add(v.Index);

                            Math.Mesh.FaceEdgeFlags flags = face.Flags[i];
                            bool f = flags == (Math.Mesh.FaceEdgeFlags)0x0001 || flags == (Math.Mesh.FaceEdgeFlags)0x10;
                            isLines.Add(f);
                        }
                    }
                }

                // Faces left with fewer than three corners are skipped. The face normal is the
                // normalized cross product of (corner1 − corner0) and (corner2 − corner1), so it
                // follows the winding of the first three kept corners.
                if (faceVertex.Count >= 3)
                {
                    PointF edge = shape.Vertexs[faceVertex[2]].Point - shape.Vertexs[faceVertex[1]].Point;
                    PointF surfaceNormal = PointF.Cross(
                                                 shape.Vertexs[faceVertex[1]].Point - shape.Vertexs[faceVertex[0]].Point,
                                                 edge
                                             );
                    surfaceNormal.Normalize();

                    {
                        // ポリゴン頂点の数だけ以下を繰り返す。
                        for (int i = 0; i < faceVertex.Count; i++)
                        {
                            // vIndex is the previous corner, wrapping so that with three corners
                            // the previous corner of corner 0 is corner 2. Together with
                            // isLines[i], it tells whether both edges meeting at this corner are
                            // line edges.
                            int vIndex;
                            if (i == 0)
                            {
                                vIndex = faceVertex.Count - 1;
                            }
                            else
                            {
                                vIndex = i - 1;
                            }

                            // A corner between two line edges gets its own new shading vertex with
                            // an empty normal and is never shared with other faces.
                            if (isLines[i] && isLines[vIndex])
                            {
                                // 頂点のリストを作る。
                                Math.Point normal2 = Math.Point.Empty;
                                Math.Point vertex = shape.Vertexs[faceVertex[i]].Point.op_Implicit();
                                shadingItem.AddVertex(vertex, normal2);
                                faceVertex[i] = shadingItem.VertexCount - 1;
                            }
                            else
                            {
                                // Otherwise the list for the original vertex is searched for an
                                // entry whose stored normal gives a PointF.Valvavan value with
                                // this face's normal of at least the threshold, and the first such
                                // entry's shading vertex is reused. If none qualifies, a new
                                // shading vertex is added and recorded with this face's normal, so
                                // later faces compare against the normal of the face that created
                                // it.
                                List<IndexAndNormalForShading> indexAndNormals;
                                if (shadingNormals.ContainsKey(faceVertex[i]))
                                {
                                    indexAndNormals = shadingNormals[faceVertex[i]];
                                }
                                else
                                {
                                    indexAndNormals = new List<IndexAndNormalForShading>();
                                    shadingNormals[faceVertex[i]] = indexAndNormals;
                                }

                                int k = -1;
                                foreach (IndexAndNormalForShading nomalsInIndex in indexAndNormals)
                                {
                                    PointF vector = (PointF)nomalsInIndex.Normal;
                                    double valvavan = PointF.Valvavan(surfaceNormal, vector);
                                    if (valvavan >= cos)
                                    {
                                        k = nomalsInIndex.Index;
                                        break;
                                    }
                                }

                                if (k < 0)
                                {
                                    Math.Point normal = Math.Point.Empty;
                                    Math.Point vertex = shape.Vertexs[faceVertex[i]].Point.op_Implicit();
                                    shadingItem.AddVertex(vertex, normal);
                                    k = shadingItem.VertexCount - 1;
                                    IndexAndNormalForShading indexAndNormal = new IndexAndNormalForShading();
                                    indexAndNormal.Index = k;
                                    Math.Point n = surfaceNormal.op_Implicit();
                                    indexAndNormal.Normal = n;
                                    indexAndNormals.Add(indexAndNormal);
                                }

                                // From here on, faceVertex[i] holds a shading vertex index, not a
                                // mesh vertex index.
                                faceVertex[i] = k;
                            }
                        }

                        // Four corners go to AddTriangle with four indexes and three corners with
                        // three; the indexes are narrowed to short.
                        if (faceVertex.Count == 4)
                        {
                            short v3 = (short)faceVertex[3];
                            short v2 = (short)faceVertex[2];
                            short v1 = (short)faceVertex[1];
                            short v0 = (short)faceVertex[0];
                            shadingItem.AddTriangle(v0, v1, v2, v3);
                        }
                        else
                        {
                            short v2 = (short)faceVertex[2];
                            short v1 = (short)faceVertex[1];
                            short v0 = (short)faceVertex[0];
                            shadingItem.AddTriangle(v0, v1, v2);
                        }

                        // When the settings ask for edge lines for this material, each corner
                        // whose outgoing edge is a line adds a line to the next corner, wrapping
                        // from the last corner back to the first.
                        if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                        {
                            // 直線要素の追加
                            for (int i = 0; i < faceVertex.Count; i++)
                            {
                                if (isLines[i])
                                {
                                    int j;
                                    if (i == faceVertex.Count - 1)
                                    {
                                        j = 0;
                                    }
                                    else
                                    {
                                        j = i + 1;
                                    }

                                    short i0 = (short)faceVertex[i];
                                    short i1 = (short)faceVertex[j];
                                    shadingItem.AddLine(i0, i1);
                                }
                            }
                        }
                    }
                }
            }

            // Vertices were added with empty normals, and ReCalcNormal(true) is called before the
            // item is handed to the entity.
            shadingItem.ReCalcNormal(true);
            shadingEntity.Add(shadingItem);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Flat shading: each face gets its own copies of its corners carrying the face normal, so
        /// no normal search across faces is needed. Corners are kept by the same rules as in the
        /// smooth version, and edges flagged as lines become edge lines.
        /// </summary>
        public void AddShadingItemsToShadingEntityForFlat(ShadingEntity shadingEntity,
            ShadingCreateSettings createSettings)
        {
            Math.PolygonMesh shape = GetShape();

            ShadingItem shadingItem = new ShadingItem();
            shadingItem.Color = this.CGColor;
            shadingItem.AlphaType = ShadingAlphaType;
            // The edge-line setting is read once for the whole item instead of per face.
            bool edgeLine = createSettings.get_CreateEdgeLine(shadingEntity.MaterialType);

            List<int> faceVertex = new List<int>(4);
            List<bool> isLines = new List<bool>(4);
            foreach (Math.PolygonMesh.Face face in shape.Faces)
            {
                faceVertex.Clear();
                isLines.Clear();
                Math.PolygonMesh.Vertex[] vs = face.Vertexs;
                for (int i = 0; i < 4; i++)
                {
                    Math.PolygonMesh.Vertex v = vs[i];
                    // Uses the same corner rule as the smooth version: a corner is kept if it is
                    // non-null and differs from the next corner's vertex.
                    if (v != null && v != vs[i == 3 ? 0 : i + 1])
                    {
                        faceVertex.Add(v.Index);
                        Math.Mesh.FaceEdgeFlags flags = face.Flags[i];
                        isLines.Add(flags == (Math.Mesh.FaceEdgeFlags)0x0001 || flags == (Math.Mesh.FaceEdgeFlags)0x10);
                    }
                }
                if (faceVertex.Count < 3)
                {
                    continue;
                }

                PointF edge = shape.Vertexs[faceVertex[2]].Point - shape.Vertexs[faceVertex[1]].Point;
                PointF surfaceNormal = PointF.Cross(
                                             shape.Vertexs[faceVertex[1]].Point - shape.Vertexs[faceVertex[0]].Point,
                                             edge
                                         );
                surfaceNormal.Normalize();
                // One normal per face, computed as in the smooth version, is given to all of the
                // face's corners.
                Math.Point normal = surfaceNormal.op_Implicit();

                // first is the index of this face's first new vertex. Corners are appended in
                // order, so corner i is first + i; for example, after two triangles first is 6,
                // and a quad then uses 6, 7, 8 and 9.
                short first = (short)shadingItem.VertexCount;
                for (int i = 0; i < faceVertex.Count; i++)
                {
                    Math.Point vertex = shape.Vertexs[faceVertex[i]].Point.op_Implicit();
                    shadingItem.AddVertex(vertex, normal);
                }
                if (faceVertex.Count == 4)
                {
                    shadingItem.AddTriangle(first, (short)(first + 1), (short)(first + 2), (short)(first + 3));
                }
                else
                {
                    shadingItem.AddTriangle(first, (short)(first + 1), (short)(first + 2));
                }

                if (edgeLine)
                {
                    for (int i = 0; i < faceVertex.Count; i++)
                    {
                        if (isLines[i])
                        {
                            // The modulo closes the loop; with three corners, edge 2 joins first +
                            // 2 back to first.
                            shadingItem.AddLine((short)(first + i), (short)(first + (i + 1) % faceVertex.Count));
                        }
                    }
                }
            }

            // Unlike the smooth version, ReCalcNormal is not called here, so each vertex keeps the
            // face normal it was given.
            shadingEntity.Add(shadingItem);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Produces 2D primitives only when the mesh's bounding box is at least partly inside the
        /// explosion range; otherwise the list is empty. Lines become Polylines and paint becomes
        /// primitives from PrimitiveCreator, and each of those is exploded in turn with its results
        /// collected.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            Math.Mesh mesh = GetMesh();
            PrimitiveList primitiveList2D = new PrimitiveList();

            Box boundingBox = GetBoundingBox();

            if (explode2DSettings.Range.Contains3D(boundingBox) != Math.Rectangle.ContainsRes.Non)
            {
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
                {
                    // Follows the same rule as drawing: lines are skipped once hidden lines are
                    // finished, unless the primitive opts out of hidden lines.
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
                    {
                        List<PointFArray> drawLines = new List<PointFArray>();
                        mesh.GetDrawLine(drawLines, null);

                        foreach (PointFArray pointFs in drawLines)
                        {
                            Polyline line = new Polyline();
                            line.PenColor = PenColor;
                            line.PenWidth = PenWidth;
                            line.PenPattern = PenPattern;

                            for (int i = 0; i < pointFs.Count; i++)
                            {
                                PointF pointF = pointFs[i];
                                Math.Point point = pointF.op_Implicit();
                                line.Points.Add(point);
                            }

                            // The hidden-line opt-out is passed on, so the polyline's own
                            // explosion applies the same rule.
                            line.HL_NoneHiddenLine = HL_NoneHiddenLine;

                            primitiveList2D.AddRange(line.Explode2D(explode2DSettings, null));
                        }
                    }
                }

                if (ShowPaint)
                {
                    // Paint is produced when painting is not suppressed or the primitive always
                    // paints, but not when a paint-only explosion meets an always-paint primitive.
                    // For example, with NonePaint false, PaintOnly true and AlwaysPaint true, the
                    // first test passes and the second fails, so no paint is produced.
                    if (!explode2DSettings.NonePaint || AlwaysPaint)
                    {
                        if (!explode2DSettings.PaintOnly || !AlwaysPaint)
                        {
                            PrimitiveCreator primitiveCreator = new PrimitiveCreator();
                            primitiveCreator.PenColor = PenColor;
                            primitiveCreator.AlphaPaint = AlphaPaint;
                            primitiveCreator.AlwaysPaint = AlwaysPaint;

                            // ペイント生成
                            primitiveCreator.AddPaint(mesh);

                            foreach (Primitive primitive in primitiveCreator.List)
                            {
                                primitiveList2D.AddRange(primitive.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return primitiveList2D;
        }

        /// <summary>
        /// Registers snap points for every vertex and every face edge. points6 keeps model
        /// coordinates, and points3 holds the same points through the surface's TransformMatrix and
        /// TransformScale, so drawingSurface is required here. Both arrays are filled for every
        /// vertex before the search-range test, so their positions stay equal to vertex indexes for
        /// the edge pass.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            Math.PolygonMesh shape = GetShape();

            PointArray points6 = new PointArray(shape.VertexCount);
            PointArray points3 = new PointArray(shape.VertexCount);

            foreach (Math.PolygonMesh.Vertex vertex in shape.Vertexs)
            {
                Math.Point point6 = vertex.Point.op_Implicit();
                Math.Point point3 = point6;

                point3 *= drawingSurface.TransformMatrix;
                point3 *= drawingSurface.TransformScale;

                points6.Add(point6);
                points3.Add(point3);

                // A vertex whose transformed position lies outside the search range is not
                // registered as a point, but it stays in both arrays.
                if (drawingSurface.SearchPointInfo != null)
                {
                    System.Drawing.PointF pointF3_1 = (System.Drawing.PointF)point3;
                    if (!drawingSurface.SearchPointInfo.SearchRange.Contains(pointF3_1))
                    {
                        continue;
                    }
                }

                Math.Point pointFN = vertex.Point.op_Implicit();
                searchPoints.AddPrimitivePoint(pointFN, point3, drawingSurface);
            }

            foreach (Math.PolygonMesh.Face face in shape.Faces)
            {
                // Each face has four edges, from corner j to corner (j+1)%4. Edges with a null
                // end, with both ends on the same vertex, or with indexes outside the arrays are
                // skipped.
                for (int j = 0; j < 4; j++)
                {
                    int j1 = (j + 1) % 4;
                    Math.PolygonMesh.Vertex[] vs = face.Vertexs;
                    Math.PolygonMesh.Vertex v0 = vs[j];
                    if (v0 != null)
                    {
                        Math.PolygonMesh.Vertex v1 = vs[j1];
                        if (v1 != null)
                        {
                            if (v0 != v1)
                            {
                                int i1 = v1.Index;
                                int i0 = v0.Index;
                                {
                                    if (i1 >= 0 && i1 < points6.Count)
                                    {
                                        if (i0 >= 0 && i0 < points6.Count)
                                        {
                                            Math.Point p6_1 = points6[i0];
                                            Math.Point p6_2 = points6[i1];
                                            Math.Line line6 = new Math.Line(p6_1, p6_2);

                                            Math.Point p3_1 = points3[i0];
                                            Math.Point p3_2 = points3[i1];
                                            Math.Line line3 = new Math.Line(p3_1, p3_2);
                                            {
                                                // 座標絞り込み：　X
                                                if (drawingSurface.SearchPointInfo != null)
                                                {
                                                    // An edge is dropped only when both transformed ends
                                                    // lie beyond the same side of the search range. An
                                                    // edge that crosses the range with both ends outside
                                                    // is still registered.
                                                    if (line3.S.X < drawingSurface.SearchPointInfo.SearchRange.Left &&
                                                        line3.E.X < drawingSurface.SearchPointInfo.SearchRange.Left)
                                                    {
                                                        continue;
                                                    }

                                                    if (line3.S.X > drawingSurface.SearchPointInfo.SearchRange.Right &&
                                                        line3.E.X > drawingSurface.SearchPointInfo.SearchRange.Right)
                                                    {
                                                        continue;
                                                    }
                                                    // 座標絞り込み：　Y
                                                    if (line3.S.Y < drawingSurface.SearchPointInfo.SearchRange.Top &&
                                                        line3.E.Y < drawingSurface.SearchPointInfo.SearchRange.Top)
                                                    {
                                                        continue;
                                                    }

                                                    if (line3.S.Y > drawingSurface.SearchPointInfo.SearchRange.Bottom &&
                                                        line3.E.Y > drawingSurface.SearchPointInfo.SearchRange.Bottom)
                                                    {
                                                        continue;
                                                    }
                                                }
                                            }


                                            // The model-space line and the transformed line are
                                            // registered together.
                                            searchPoints.AddPrimitiveLine(line6, line3, drawingSurface);

                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Move, Rotate and both Scale overloads edit a copy of the vertex coordinates and write it
        /// back with SetPoints, so faces and flags are kept. With no mesh they do nothing.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            PointArray points = GetPoints();
            points.Move(vector);
            SetPoints(points);
        }

        public override void Rotate(Math.Matrix mat)
        {
            PointArray points = GetPoints();
            points.Rotate(mat);
            SetPoints(points);
        }

        public override void Scale(double xscale, double yscale, double zscale)
        {
            PointArray points = GetPoints();
            points.Scale(xscale, yscale, zscale);
            SetPoints(points);
        }

        public override void Scale(double scale)
        {
            PointArray points = GetPoints();
            points.Scale(scale);
            SetPoints(points);
        }

        /// <summary>
        /// Reverse goes through the full shape instead, so SetShape rebuilds the faces and flags as
        /// well as the positions from whatever shape.Reverse produces.
        /// </summary>
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            Math.PolygonMesh shape = GetShape();
            shape.Reverse(x, y, z);
            SetShape(shape);
        }

        /// <summary>
        /// Gives an oriented box. The points are rotated into the frame given by normal and vector,
        /// boxed along that frame's axes, and the box is then rotated back with the inverse frame.
        /// </summary>
        public override Box GetBoundingBox(Math.Point normal, Math.Point vector)
        {
            PointArray parrLocal = GetPoints();
            parrLocal.Rotate(Matrix.ToPlane(normal, vector));
            Box local = parrLocal.GetBoundingBox();
            Matrix inverse = Matrix.FromPlane(normal, vector);
            local.Rotate(inverse);

            GC.KeepAlive(this);

            return local;
        }

        /// <summary>
        /// The box frame comes from the first face whose first three corners are non-null, with
        /// normal = (v1 − v0) × (v2 − v1) and vector = v1 − v0, both normalized. If either comes
        /// out empty, the next face is tried. With no usable face, the frame falls back to
        /// Point.ZVector as normal and Point.XVector as direction.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Math.PolygonMesh shape = GetShape();
            for (int i = 0; i < shape.Faces.Count; i++)
            {
                Math.PolygonMesh.Face kmFace = shape.Faces[i];
                Math.PolygonMesh.Vertex[] vs = kmFace.Vertexs;
                if (vs[0] != null)
                {
                    Math.PolygonMesh.Vertex rbx = vs[1];
                    if (rbx != null)
                    {
                        Math.PolygonMesh.Vertex rcvert3 = vs[2];
                        if (rcvert3 != null)
                        {
                            Math.Point direction = ((PointF)(rcvert3.Point - rbx.Point)).op_Implicit();
                            Math.PolygonMesh.Vertex[] vs2 = kmFace.Vertexs;
                            PointF pointf = vs2[1].Point - vs2[0].Point;
                            Math.Point normal = Math.Point.Cross(pointf.op_Implicit(), direction);
                            Math.PolygonMesh.Vertex[] vs3 = kmFace.Vertexs;
                            PointF pointf2 = vs3[1].Point - vs3[0].Point;
                            Math.Point vector = pointf2.op_Implicit();
                            normal.Normalize();
                            vector.Normalize();
                            if (!normal.IsEmpty() && !vector.IsEmpty())
                                return GetBoundingBox(normal, vector);
                        }
                    }
                }
            }

            Math.Point vector2 = Math.Point.XVector;
            Math.Point normal2 = Math.Point.ZVector;

            Box boundingBox = GetBoundingBox(normal2, vector2);
            GC.KeepAlive(this);
            return boundingBox;
        }

        /// <summary>
        /// Returns true when every vertex lies in the box, and also when the mesh has no vertices.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsPolygonMeshPoints(Box box)
        {
            foreach (Math.Point item in (GetPoints()))
            {
                if (!box.Contains(item))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Uses the shape's own beam box when TryGetBeamBox succeeds, and the oriented bounding box
        /// otherwise.
        /// </summary>
        public Box GetBeamBox()
        {
            Math.PolygonMesh shape = GetShape();
            Box box = default(Box);
            if (shape.TryGetBeamBox(ref box))
            {
                GC.KeepAlive(this);
                return box;
            }
            return GetBoundingBox();
        }

        /// <summary>
        /// Tries to recover boxes from the mesh. Each vertex is tested against the six planes of
        /// the bounding box and counts a hit when it lies within 0.1 of its projection onto a
        /// plane. dic1 groups vertices by hit count, and dic2 collects those touching plane 3 or 5.
        /// A lone box goes to bigBoxes, and other layouts are split by how many vertices touch at
        /// most one plane. Returns false when no case matches or a needed box cannot be built.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetDividedBoxes(ref List<Box> bigBoxes, ref List<Box> smallBoxes)
        {
            Math.PolygonMesh mesh = GetShape();
            // 頂点が接するバウンディングボックスの面の数ごとの頂点
            Dictionary<uint, List<Math.Point>> dic1 = new Dictionary<uint, List<Math.Point>>();
            // 面3・5に接する頂点
            HashSet<Math.Point> dic2 = new HashSet<Math.Point>();

            // This is the oriented box from GetBoundingBox, so its planes follow the mesh's first
            // usable face.
            Box bb = GetBoundingBox();

            foreach (Math.PolygonMesh.Vertex vertex in mesh.Vertexs)
            {
                uint hit = 0;
                for (int i = 0; i <= 5; i++)
                {
                    Math.Point p6 = vertex.Point.op_Implicit();
                    Math.Point p3 = vertex.Point.op_Implicit();

                    Math.Rectangle rect = bb.get_Plane(i);
                    Math.Point p = rect.PlaneProject(p3);
                    // p6 and p3 hold the same point, so this test compares the vertex with its
                    // projection onto plane i.
                    if (p.IsNear(p6, 1E-1))
                    {
                        hit++;
                        if (i == 3 || i == 5)
                        {
                            Math.Point p2 = vertex.Point.op_Implicit();
                            // dic2 is a HashSet, so a vertex on both plane 3 and plane 5 is stored
                            // once, and points equal under Math.Point equality collapse into one.
                            dic2.Add(p2);
                        }
                    }
                }

                if (dic1.ContainsKey(hit))
                {
                    Math.Point point6 = vertex.Point.op_Implicit();
                    dic1[hit].Add(point6);
                }
                else
                {
                    dic1[hit] = new List<Math.Point>();
                    Math.Point point = vertex.Point.op_Implicit();
                    dic1[hit].Add(point);
                }
            }
            // Single-box case: every vertex has the same hit count, exactly 8 vertices touch three
            // planes, and 8 distinct points touch plane 3 or 5.
            if (dic1.Count == 1)
            {
                if (dic1.ContainsKey(3) && dic1[3].Count == 8 && dic2.Count == 8)
                {
                    Box bigBox = default(Box);
                    if (!Box.TryCreateBoxFrom8Vertex(dic1[3], ref bigBox))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    bigBoxes.Add(bigBox);
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // hitRangeCount counts the vertices touching no plane or one plane. Counts of 8 and 4
            // select the two split layouts below.
            int hitRangeCount = 0;
            if (dic1.ContainsKey(0))
            {
                hitRangeCount = dic1[0].Count;
            }
            if (dic1.ContainsKey(1))
            {
                hitRangeCount += dic1[1].Count;
            }
            // With 8 such vertices, the two-plane vertices not in dic2 build the big box. dic2's
            // points are then split by whether the segment from the first of them to each point
            // overlaps the big box, with overlapping points going to boxB. The 8 low-hit vertices
            // are sorted by distance from the centroid of boxA, the nearest four join boxA and the
            // rest join boxB, and each group that builds a box is added to smallBoxes.
            if (hitRangeCount == 8)
            {
                List<Math.Point> bigboxCont = new List<Math.Point>();

                if (dic1.ContainsKey(2))
                {
                    foreach (Math.Point vertex in dic1[2])
                    {
                        if (!(dic2.Contains(vertex)))
                        {
                            bigboxCont.Add(vertex);
                        }
                    }
                    Box bigBox = default(Box);
                    if (!Box.TryCreateBoxFrom8Vertex(bigboxCont, ref bigBox))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    bigBoxes.Add(bigBox);

                    List<Math.Point> boxA = new List<Math.Point>();
                    List<Math.Point> boxB = new List<Math.Point>();

                    foreach (Math.Point point in dic2)
                    {
                        if (boxA.Count == 0)
                        {
                            boxA.Add(point);
                        }
                        else
                        {
                            Math.Line test = new Math.Line(boxA[0], point);
                            if (bigBox.IsOverlap(test)) { boxB.Add(point); }
                            else { boxA.Add(point); }
                        }
                    }

                    List<Tuple<double, Math.Point>> distans = new List<Tuple<double, Math.Point>>();
                    for (int i = 0; i < 2; i++)
                    {
                        if (dic1.ContainsKey((uint)i))
                        {
                            Math.Point pCenter = new Math.Point();

                            foreach (Math.Point point in boxA)
                            {
                                pCenter += point;
                            }
                            pCenter /= boxA.Count;

                            foreach (Math.Point point in dic1[(uint)i])
                            {
                                distans.Add(new Tuple<double, Math.Point>(pCenter.Distance(point), point));
                            }
                        }
                    }



                    // The sort uses distance only, and List.Sort is not stable, so vertices at
                    // equal distances may land in either group.
                    distans.Sort(new DistancePointComparer());
                    // The four-and-four split happens only when exactly eight distances were
                    // collected; otherwise boxA and boxB keep only the dic2 points.
                    if (distans.Count == 8)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            var point = distans[i].Item2;
                            boxA.Add(point);
                        }

                        for (int i = 4; i < 8; i++)
                        {
                            var point = distans[i].Item2;
                            boxB.Add(point);
                        }
                    }


                    // A small box that fails to build is left out without making the method return
                    // false.
                    Box small1Box = default(Box);
                    if (Box.TryCreateBoxFrom8Vertex(boxA, ref small1Box))
                    {
                        smallBoxes.Add(small1Box);
                    }
                    Box small2Box = default(Box);
                    if (Box.TryCreateBoxFrom8Vertex(boxB, ref small2Box))
                    {
                        smallBoxes.Add(small2Box);
                    }
                    GC.KeepAlive(this);
                    return true;

                }
                GC.KeepAlive(this);
                return false;

            }
            else if (hitRangeCount == 4)
            {
                // With 4 low-hit vertices, the three-plane vertices plus the two-plane vertices
                // not in dic2 build the box added to bigBoxes. Every vertex not among them builds
                // the box added to smallBoxes, and if either box fails the method returns false.
                List<Math.Point> smallboxCont = new List<Math.Point>();
                if (dic1.ContainsKey(3))
                {
                    foreach (Math.Point vertex in dic1[3])
                    {
                        smallboxCont.Add(vertex);
                    }
                }
                if (dic1.ContainsKey(2))
                {
                    foreach (Math.Point vertex in dic1[2])
                    {
                        if (!(dic2.Contains(vertex)))
                        {
                            smallboxCont.Add(vertex);
                        }
                    }
                }
                Box bigBox = default(Box);
                if (!Box.TryCreateBoxFrom8Vertex(smallboxCont, ref bigBox))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                bigBoxes.Add(bigBox);

                List<Math.Point> bigboxCont = new List<Math.Point>();

                foreach (var x in dic1.Values)
                {
                    foreach (var v in x)
                    {
                        // List.Contains uses Math.Point equality, so a vertex is excluded when any
                        // equal point went into the first box.
                        if (!smallboxCont.Contains(v)) bigboxCont.Add(v);
                    }
                }


                Box bigBox2 = default(Box);
                if (!Box.TryCreateBoxFrom8Vertex(bigboxCont, ref bigBox2))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                smallBoxes.Add(bigBox2);
                GC.KeepAlive(this);
                return true;
            }
            // Any other count of low-hit vertices returns false.
            return false;
        }

        /// <summary>
        /// Orders distance-and-point pairs by the distance alone, ascending.
        /// </summary>
        private class DistancePointComparer : IComparer<Tuple<double, Math.Point>>
        {
            public virtual int Compare(Tuple<double, Math.Point> a, Tuple<double, Math.Point> b)
            {
                int result = a.Item1.CompareTo(b.Item1);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// The divide settings are not used; the stored mesh is returned as it is.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            return GetMesh();
        }

        /// <summary>
        /// Exports the pen and color fields, the center, and one key per vertex such as "Point0"
        /// and "Point1", all prefixed by targetName.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            Math.Point centerPoint;

            parameter.SetValue(targetName + "PenColor", (short)PenColor);
            parameter.SetValue(targetName + "PenWidth", (short)PenWidth);
            parameter.SetValue(targetName + "PenPattern", (short)PenPattern);
            parameter.SetValue(targetName + "CGColor", this.CGColor);
            parameter.SetValue(targetName + "BothCGPaint", this.BothCGPaint);

            {
                centerPoint = CenterPoint;
                parameter.SetValue(targetName + "Center", centerPoint);

                PointArray points = GetPoints();
                for (int i = 0; i < points.Count; i++)
                {
                    Math.Point point = points[i];
                    parameter.SetValue(targetName + "Point" + i.ToString(), point);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies values in a fixed order. First the pen and color fields; then Center moves the
        /// whole mesh; then the points are read after that move and "Point&lt;i&gt;" keys override
        /// them by index. After that, X_Scale, Y_Scale and Z_Scale scale the points about their
        /// center, and the result is written once with SetPoints. Keys past the vertex count are
        /// read but ignored, and reading stops at the first missing index.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "CGColor", ref CGColor);
            parameter.GetValue(targetName + "BothCGPaint", ref BothCGPaint);

            {
                {
                    Math.Point pCenter = new Math.Point();
                    if (parameter.GetValue(targetName + "Center", ref pCenter))
                    {
                        // The CenterPoint setter writes through SetPoints immediately, so the
                        // GetPoints call below already sees the moved mesh.
                        CenterPoint = pCenter;
                    }
                }


                {
                    PointArray points = GetPoints();

                    int pointIndex = 0;

                    {
                        Math.Point point = new Math.Point();
                        while ((parameter.GetValue(targetName + "Point" + pointIndex.ToString(), ref point)))
                        {
                            if (pointIndex < points.Count)
                            {
                                points[pointIndex] = point;
                            }
                            pointIndex++;
                        }
                    }

                    #region スケーリング

                    {
                        double x_Scale = 1.0;
                        double y_Scale = 1.0;
                        double z_Scale = 1.0;

                        bool bx, by, bz;

                        bx = parameter.GetValue(targetName + "X_Scale", ref x_Scale);
                        by = parameter.GetValue(targetName + "Y_Scale", ref y_Scale);
                        bz = parameter.GetValue(targetName + "Z_Scale", ref z_Scale);

                        // Example: with center (1,1,1) and X_Scale 2, the point (2,1,1) moves to
                        // (1,0,0), scales to (2,0,0) and returns to (3,1,1). An axis whose key is
                        // missing keeps a scale of 1.0.
                        if (bx || by || bz)
                        {
                            // 中心を原点に移して拡大縮小し、元の位置に戻す。
                            Math.Point centerPoint2 = points.CenterPoint;
                            Math.Point vector = -centerPoint2;
                            points.Move(vector);

                            points.Scale(x_Scale, y_Scale, z_Scale);

                            points.Move(centerPoint2);
                        }
                    }

                    #endregion
                    SetPoints(points);
                }
            }
        }

        /// <summary>
        /// Only the center is exported as a parametric point.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            Math.Point centerPoint = CenterPoint;
            parameter.SetValue(targetName + "Center", centerPoint);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Offers a neutral scale of 1.0 for the requested axis under the key that SetParameter
        /// reads. Any other axis value sets nothing.
        /// </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            switch (axis)
            {
                case ParameterAxis.X:
                    parameter.SetValue(targetName + "X_Scale", 1.0);
                    break;
                case ParameterAxis.Y:
                    parameter.SetValue(targetName + "Y_Scale", 1.0);
                    break;
                case ParameterAxis.Z:
                    parameter.SetValue(targetName + "Z_Scale", 1.0);
                    break;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The pen and color getters and setters read and write the public fields directly.
        /// </summary>
        public override short GetPenColor()
        {
            return (short)PenColor;
        }

        public override short GetPenWidth()
        {
            return (short)PenWidth;
        }

        public override short GetPenPattern()
        {
            return (short)PenPattern;
        }

        /// <summary>
        /// Hatch getters return 0, and the hatch setters below do nothing.
        /// </summary>
        public override short GetHatchStyle() { return 0; }

        public override float GetHatchPitch() { return 0; }

        public override short GetHatchWidth() { return 0; }

        public override uint GetCGColor()
        {
            return CGColor;
        }

        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }

        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        public override void SetHatchStyle(short hatchStyle) { }

        public override void SetHatchPitch(float hatchPitch) { }

        public override void SetHatchWidth(short hatchWidth) { }

        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }

        /// <summary>
        /// Always reports this primitive as an IFC surface model shape.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsIfcSurfaceModelShape()
        {
            return true;
        }

        /// <summary>
        /// The base point is the current center, so it moves with the vertices.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            {
                return CenterPoint;
            }
        }

        /// <summary>
        /// Works like IsNearStrict but uses the shape's IsNear, with the tolerance narrowed to
        /// float. Any other primitive type is never near.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            if (!(primitive is PolygonMesh))
                return false;
            bool isNear = GetShape().IsNear(((PolygonMesh)primitive).GetShape(), (float)epsilon);
            GC.KeepAlive(this);
            return isNear;
        }

        /// <summary>
        /// Overlap checks use a fixed tolerance of 0.001.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearPrimitiveForOverlapEntity(Primitive prim)
        {
            return this.IsNear(prim, 0.001);
        }
    }
}
