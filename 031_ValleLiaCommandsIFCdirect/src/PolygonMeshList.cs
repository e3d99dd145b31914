/*
 * Groups polygon meshes by a uint color key and caps the face count of each mesh, so one color can
 * hold several meshes. Whole meshes arrive through Add and AddRange. These merge into the color's
 * last mesh while the combined face count stays under MaxFaceCount. Single faces arrive through
 * AddFace, which only works between BeginCreate and EndCreate. BeginCreate builds a coordinate
 * index for each mesh, kept parallel to the mesh lists, so AddFace can reuse existing vertices;
 * EndCreate discards it. Bulk methods such as SetEdgeFlag and FaceDirectionFix run the same
 * operation on every stored mesh.
 */
using ValleLia.Math;
using static ValleLia.Math.PolygonMesh;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// 色をキーにしたポリゴンメッシュリスト
    /// </summary>
    /// <remarks>メッシュ保持の負荷を軽減するために、一つのメッシュが保持できる面の枚数に制限を設けている。</remarks>
    public class PolygonMeshList : IEnumerable
    {
        // 色をキーにした、色の同じポリゴンメッシュのリスト
        private Dictionary<uint, List<PolygonMesh>> dictionary = null;     // ポリゴンメッシュリスト
        /// <summary>
        /// Holds, for each color, one VertexIndexs per mesh at the same position as in dictionary.
        /// It exists only between BeginCreate and EndCreate and is null otherwise, and while it is
        /// null AddFace does nothing.
        /// </summary>
        private Dictionary<uint, List<VertexIndexs>> vertexIndexsDictionary = null;

        // メッシュの保持負荷を軽減するために、
        // 一つのメッシュが保持できる面の枚数に制限を設けている。
        public const int MaxFaceCount = 2000;   // 1メッシュあたりの面の最大値

        /// <summary>
        /// 初期状態のポリゴンメッシュリストを生成する
        /// </summary>
        public PolygonMeshList()
        {
            // 色をキーにした、色の同じポリゴンメッシュのリスト
            this.dictionary = new Dictionary<uint, List<PolygonMesh>>();
        }

        /// <summary>
        /// 色のコレクションの取得
        /// </summary>
        public Dictionary<uint,List<PolygonMesh>>.KeyCollection Keys
        {
            get
            {
                var result = this.dictionary.Keys;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// ポリゴンメッシュのコレクションの取得
        /// </summary>
        public Dictionary<uint, List<PolygonMesh>>.ValueCollection Values
        {
            get
            {
                var result = this.dictionary.Values;
                GC.KeepAlive(this);
                return result;
            }
        }

        
        /// <summary>
        /// ポリゴンメッシュリストの取得
        /// </summary>
        public List<PolygonMesh> this[uint color]
        {
            get
            {
                // Throws KeyNotFoundException for a color that has never been added, so check Keys
                // first.
                var result = this.dictionary[color];
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// メッシュの件数
        /// </summary>
        public int Count
        {
            // Counts meshes, not faces: a color holding 3 meshes adds 3 to the total. Use
            // FaceCount() for faces.
            get
            {
                int count = 0;

                foreach(var polygonMeshList in this.dictionary.Values)
                {
                    count += polygonMeshList.Count;
                }
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// 面の件数
        /// </summary>
        /// <returns></returns>
        public int FaceCount()
        {
            // Sums the face counts over every mesh of every color.
            int count = 0;
            foreach (var polygonMeshList in dictionary.Values)
            {
                foreach (var polygonMesh in polygonMeshList)
                {
                    count += polygonMesh.FaceCount;
                }
            }
            GC.KeepAlive(this);
            return count;
        }
        

        /// <summary>
        /// エッジの色を形状の色に合わせて有効にする
        /// </summary>
        public void SetEdgeFlag()
        {
            foreach (var polygonMeshList in dictionary.Values)
            {
                foreach (var polygonMesh in polygonMeshList)
                {
                    polygonMesh.SetEdgeFlag(45.0);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 面の向きを揃えて、面を接続したエッジを隠す
        /// </summary>
        public void FaceDirectionFix()
        {
            // Each mesh is processed on its own, calling CheckFaceEdge first and then
            // FaceDirectionFix.
            foreach (var polygonMeshList in dictionary.Values)
            {
                foreach (var polygonMesh in polygonMeshList)
                {
                    polygonMesh.CheckFaceEdge();
                    polygonMesh.FaceDirectionFix();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 同じ平面上の三角形面を連結する
        /// </summary>
        public void JointTriangleFaceOnSamePlane()
        {
            foreach (var polygonMeshList in this.dictionary.Values)
            {
                foreach (var polygonMesh in polygonMeshList)
                {
                    polygonMesh.JointTriangleFaceOnSamePlane(0.001);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ポリゴンメッシュリストの複製を返す
        /// </summary>
        /// <returns>ポリゴンメッシュリストの複製</returns>
        public PolygonMeshList Clone()
        {
            List<PolygonMesh> polygonMeshList;
            // Makes a deep copy by cloning each mesh. The vertex index is not copied, so the copy
            // starts outside a BeginCreate/EndCreate session.
            PolygonMeshList polygonMeshListList = new PolygonMeshList();
            foreach (uint color in this.dictionary.Keys)
            {
                polygonMeshList = new List<PolygonMesh>();
                foreach (PolygonMesh polygonMesh in this.dictionary[color])
                {
                    polygonMeshList.Add(polygonMesh.Clone());
                }
                polygonMeshListList.dictionary[color] = polygonMeshList;
            }
            GC.KeepAlive(this);
            return polygonMeshListList;
        }


        /// <summary>
        /// ポリゴンメッシュの追加
        /// </summary>
        /// <param name="color">ポリゴンメッシュの色</param>
        /// <param name="polygonMesh">ポリゴンメッシュ</param>
        public void Add(uint color, PolygonMesh polygonMesh)
        {
            List<PolygonMesh> polygonMeshList = null;
            // 同一色のポリゴンメッシュリストを取得する
            if (this.dictionary.TryGetValue(color, out polygonMeshList))
            {
                PolygonMesh lastPolygonMesh = null;
                // 最終位置のメッシュを取得する
                if (polygonMeshList.Count != 0)
                {
                    var count = polygonMeshList.Count - 1;
                    int currFaceCount = polygonMeshList[count].FaceCount;
                    // Merges only when the sum stays strictly below MaxFaceCount. With 1500 faces
                    // stored, an incoming 400 gives 1900 and is merged; an incoming 600 gives
                    // 2100, so a clone is appended as a new mesh instead. An existing but empty
                    // list also gets a clone appended.
                    if (polygonMesh.FaceCount + currFaceCount < MaxFaceCount)
                    {
                        count = polygonMeshList.Count - 1;
                        lastPolygonMesh = polygonMeshList[count];
                    }
                }
                // 最終位置のメッシュがすでに存在するならば
                if (lastPolygonMesh!=null)
                {
                    // ポリゴンメッシュを追加する
                    lastPolygonMesh.Add(polygonMesh);
                }
                else
                {
                    // ポリゴンメッシュを追加する
                    polygonMeshList.Add(polygonMesh.Clone());
                }
            }
            else
            {
                // A new color gets a list holding a clone, so the caller's mesh object is not
                // stored in this branch.
                polygonMeshList = new List<PolygonMesh>();
                polygonMeshList.Add(polygonMesh.Clone());
                this.dictionary[color] = polygonMeshList;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ポリゴンメッシュリストの追加
        /// </summary>
        /// <param name="polygonMeshList">追加するポリゴンメッシュリスト</param>
        public void AddRange(PolygonMeshList polygonMeshList)
        {
            // Every mesh goes through Add, so the face limit applies. Incoming meshes may be
            // merged into this list's last mesh of the same color rather than kept separate.
            var keys = polygonMeshList.dictionary.Keys;
            GC.KeepAlive(polygonMeshList);
            foreach (uint color in keys)
            {
                List<PolygonMesh> meshList = polygonMeshList.dictionary[color];
                GC.KeepAlive(polygonMeshList);
                foreach (PolygonMesh polygonMesh in meshList)
                {
                    this.Add(color, polygonMesh);
                }
            }
        }

        /// <summary>
        /// ポリゴンメッシュを作成する
        /// </summary>
        public void BeginCreate()
        {
            // Rebuilds the index from scratch and discards any earlier one. Creating one
            // VertexIndexs per existing mesh keeps vertexIndexsList aligned by position with the
            // mesh list.
            this.vertexIndexsDictionary = new Dictionary<uint, List<VertexIndexs>>();
            VertexIndexs vertexIndexs;
            List<VertexIndexs> vertexIndexsList;
            foreach (var color in this.dictionary.Keys)
            {
                // 色分のメッシュを走査する
                vertexIndexsList = new List<VertexIndexs>();
                foreach (PolygonMesh polygonMesh in this.dictionary[color])
                {
                    vertexIndexs = new VertexIndexs();
                    foreach (Vertex vertex in polygonMesh.Vertexs)
                    {
                        // If two vertices of a mesh share a point, the first one stays indexed,
                        // because VertexIndexs.Add does not overwrite an existing entry.
                        vertexIndexs.Add(vertex.Point, vertex);
                    }
                    vertexIndexsList.Add(vertexIndexs);
                }
                vertexIndexsDictionary[color] = vertexIndexsList;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 面の追加
        /// </summary>
        /// <param name="color">面の色</param>
        /// <param name="point0">面を構成する頂点0</param>
        /// <param name="point1">面を構成する頂点1</param>
        /// <param name="point2">面を構成する頂点2</param>
        /// <param name="point3">面を構成する頂点3</param>
        public void AddFace(uint color, PointF point0, PointF point1, PointF point2, PointF point3)
        {
            Vertex vertex0 = null, vertex1 = null, vertex2 = null, vertex3 = null;

            VertexIndexs vertexIndexs = null;
            List<VertexIndexs> vertexIndexsList = null;
            // If BeginCreate has not run, or EndCreate already has, the whole call is ignored and
            // the face is dropped.
            if (this.vertexIndexsDictionary != null)
            {
                // ポリゴンメッシュリストを取得する
                List<PolygonMesh> polygonMeshList = null;
                // A color seen for the first time gets empty lists in both dictionaries, so the
                // code below creates its first mesh.
                if (!this.dictionary.TryGetValue(color, out polygonMeshList))
                {
                    polygonMeshList = new List<PolygonMesh>();
                    this.dictionary[color] = polygonMeshList;
                }

                vertexIndexsList = null;
                if (!vertexIndexsDictionary.TryGetValue(color, out vertexIndexsList))
                {
                    vertexIndexsList = new List<VertexIndexs>();
                    vertexIndexsDictionary[color] = vertexIndexsList;
                }

                PolygonMesh polygonMesh = null;
                vertexIndexs = null;
                if (polygonMeshList.Count != 0)
                {
                    var count = polygonMeshList.Count - 1;
                    // The last mesh is reused while it holds fewer than 4000 faces. Its index is
                    // taken from the same position in vertexIndexsList, which needs both lists to
                    // have equal length, so Add must not be called during a session.
                    if (polygonMeshList[count].FaceCount < 4000)
                    {
                        count = polygonMeshList.Count - 1;
                        polygonMesh = polygonMeshList[count];
                        count = polygonMeshList.Count - 1;
                        vertexIndexs = vertexIndexsList[count];
                    }
                }

                // When the last mesh is full or missing, a new empty mesh and a matching empty
                // index are appended together, keeping the two lists parallel.
                if (polygonMesh == null)
                {
                    polygonMesh = new PolygonMesh();
                    polygonMeshList.Add(polygonMesh);
                    vertexIndexs = new VertexIndexs();
                    vertexIndexsList.Add(vertexIndexs);
                }

                // Each point is looked up by exact coordinates after the cast to Point. A match
                // reuses the mesh's vertex so adjacent faces share vertices; otherwise the vertex
                // is created and indexed. Two equal points give the same vertex for both corners.
                vertex0 = null;
                if (!vertexIndexs.TryGetValue((Point)point0, ref vertex0))
                {
                    vertex0 = polygonMesh.AddVertex(point0, false);
                    vertexIndexs.Add((Point)point0, vertex0);
                }

                vertex1 = null;
                if (!vertexIndexs.TryGetValue((Point)point1, ref vertex1))
                {
                    vertex1 = polygonMesh.AddVertex(point1, false);
                    vertexIndexs.Add((Point)point1, vertex1);
                }

                vertex2 = null;
                if (!vertexIndexs.TryGetValue((Point)point2, ref vertex2))
                {
                    vertex2 = polygonMesh.AddVertex(point2, false);
                    vertexIndexs.Add((Point)point2, vertex2);
                }

                vertex3 = null;
                if (!vertexIndexs.TryGetValue((Point)point3, ref vertex3))
                {
                    vertex3 = polygonMesh.AddVertex(point3, false);
                    vertexIndexs.Add((Point)point3, vertex3);
                }

                // All four sides of the face are marked Edge.
                polygonMesh.AddFace(vertex0, vertex1, vertex2, vertex3, Mesh.FaceEdgeFlags.Edge, Mesh.FaceEdgeFlags.Edge, Mesh.FaceEdgeFlags.Edge, Mesh.FaceEdgeFlags.Edge);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ポリゴンメッシュの作成を終了する
        /// </summary>
        public void EndCreate()
        {
            // Only drops the index. Meshes built so far stay in the dictionary, and later AddFace
            // calls are ignored until BeginCreate runs again.
            this.vertexIndexsDictionary = null;
        }

        /// <summary>
        /// ポリゴンメッシュリストの為の列挙子を返す
        /// </summary>
        /// <returns>ポリゴンメッシュリストの為の列挙子</returns>
        public virtual IEnumerator GetEnumerator()
        {
            List<PolygonMesh> polygonMeshList;
            // Enumerates a flattened copy of the mesh references. Adding or removing meshes after
            // this call does not affect a running enumeration, but changes inside a mesh do show.
            List<PolygonMesh> allPolygonMeshList = new List<PolygonMesh>();
            foreach (uint color in this.dictionary.Keys)
            {
                polygonMeshList = this.dictionary[color];
                allPolygonMeshList.AddRange(polygonMeshList);
            }
            IEnumerator result = allPolygonMeshList.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }
    }
}
