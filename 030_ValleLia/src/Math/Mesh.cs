/*
 * Keeps a polygon mesh in which each face holds four vertex references, per-edge flag bits and a
 * unit normal, and each vertex lists the faces that use it, so FindFace can step from an edge to
 * the face across it. Vertices are appended first and faces then refer to them by list position;
 * AddFace drops collapsed corners and splits some quads into two triangles with a Hide diagonal,
 * and the loop, circle and strip helpers call it over ranges of indices. GetDrawLine and
 * GetHideRidgeLine sort each edge by its flags, by whether a face's normal Z reaches 0.001, and by
 * the neighbouring face, then chain the chosen edges into point lists through JointLine. Static
 * methods clip a segment to a face or find where two faces cross, while the rest move, rotate,
 * measure, prune and copy the mesh. PurgeVertex shifts list positions, so earlier indices go stale
 * and the index fields need SetupVertexIndex again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ValleLia.Math {
    [Serializable]
    public class Mesh {
        /// <summary>
        /// A corner shared by every face that uses it; Faces is the back-reference list that
        /// FindFace walks to reach the face across an edge, so the add and delete methods keep it
        /// in step with the mesh face list.
        /// </summary>
        [Serializable]
        public class Vertex {
			public PointF         Point;
            /// <summary>
            /// Filled by AddFace, AddSafeFace and Clone and emptied by DeleteBackFace and
            /// DeleteNanFace; PurgeVertex drops a vertex whose list is empty.
            /// </summary>
            public List<Face>   Faces;
            /// <summary>
            /// Position in the mesh vertex list, written only by SetupVertexIndex and Clone; as a
            /// non-serialized field it is not restored by serialization, and PurgeVertex leaves it
            /// stale, so it has to be set again before it is relied on.
            /// </summary>
            [NonSerialized]
            public int          index;
            public Vertex() {
                Faces = new List<Face>();
            }
        }
        /// <summary>
        /// Edge i runs from Vertexs[i] to Vertexs[(i+1)%4]. The triangles AddFace makes put in slot
        /// 3 either the vertex of slot 2 or a vertex equal to or within 0.001 of slot 0.
        /// </summary>
        [Serializable]
        public class Face {
            public Vertex[]     Vertexs;
            /// <summary>
            /// Four flag bits per edge: for edge i, bit i is FrontOnly, bit 4+i is Edge, bit 8+i is
            /// Hide and bit 12+i has no FaceEdgeFlags name; the indexer shifts them back down to
            /// edge-0 positions.
            /// </summary>
            public ushort       Edges;
			/// <summary>
			/// Set to unit length by AddFace; a Z of 0.001 or more marks the face as front-facing
			/// in the line, clip and delete methods, and anything lower counts as a back face.
			/// </summary>
			public PointF         Normal;
            /// <summary>
            /// Scratch bits used only during GetDrawLine: bit i means edge i went into the visible
            /// polylines, bit 4+i into the hidden ones; neighbours read them so a shared edge is
            /// emitted once.
            /// </summary>
            [NonSerialized]
            public byte         line_sw;

            public Face() {
                Vertexs = new Vertex[4];
            }
            public FaceEdgeFlags get_FaceEdgeFlag(int index) { return this[index]; }
            /// <summary>
            /// Example: Edges 0x0120 with index 1: the mask 0x2222 keeps 0x0020, and shifting right
            /// by one gives 0x0010, which is Edge.
            /// </summary>
            public FaceEdgeFlags this[int index] {
                get {
                    return (FaceEdgeFlags)(ushort)((Edges & (0x1111 << index)) >> index);
                }
            }
            /// <summary>
            /// True when at least one of the four corner points lies in the range; only corners are
            /// tested, so a face spanning the range with no corner inside it returns false.
            /// </summary>
            public bool Intersects(RangeF range) {
                if (range.Intersects(Vertexs[0].Point) == false &&
                    range.Intersects(Vertexs[1].Point) == false &&
                    range.Intersects(Vertexs[2].Point) == false &&
                    range.Intersects(Vertexs[3].Point) == false) return false;
                return true;
            }
        }
        /// <summary>
        /// Chains separate edge segments into polylines by joining on shared Vertex objects,
        /// compared by reference and not by position; each Item keeps its point list plus the
        /// vertices at its two ends.
        /// </summary>
        [Serializable]
        class JointLine {
            public class Item {
				public PointFArray		Points;
                public Vertex       HeadVertex;
                public Vertex       TailVertex;
                public Item() {
					Points = new PointFArray();
                }
            }
            List<Item>  items;
            public JointLine() {
                items = new List<Item>();
            }
            public List<Item> Items {
                get {
                    return items;
                }
            }
            /// <summary>
            /// Extends, merges or starts a chain so that consecutive calls with connected edges
            /// build one polyline; segments are accepted in either direction.
            /// </summary>
            public void AddLine(Vertex vertex1, Vertex vertex2) {
                int     sw       = 0;
                Item    findItem = null;
                Item    item;
                Vertex  fv;
                foreach(Item v_item in items) {
                    // Until a match is found, each item's head is tested first, then its tail; the
                    // first item with either end equal to vertex1 or vertex2 gets the other vertex
                    // added at that end, and sw records which end grew (1 head, 2 tail).
                    if(sw == 0) {
                        fv       = v_item.HeadVertex;
                        if(fv == vertex1) {
                            v_item.Points.Insert(0, vertex2.Point);
                            v_item.HeadVertex = vertex2;
                            findItem = v_item;
                            sw       = 1;
                        } else if(fv == vertex2) {
                            v_item.Points.Insert(0, vertex1.Point);
                            v_item.HeadVertex = vertex1;
                            findItem = v_item;
                            sw       = 1;
                        } else {
                            fv  = v_item.TailVertex;
                            if(fv == vertex1) {
                                v_item.Points.Add(vertex2.Point);
                                v_item.TailVertex = vertex2;
                                findItem = v_item;
                                sw       = 2;
                            } else if(fv == vertex2) {
                                v_item.Points.Add(vertex1.Point);
                                v_item.TailVertex = vertex1;
                                findItem = v_item;
                                sw       = 2;
                            }
                        }
                    } else if (sw == 1) {
                        fv = findItem.HeadVertex;
                        if(fv == v_item.HeadVertex) {
                            findItem.HeadVertex = v_item.TailVertex;
                            // Example: other item [A,B,C] whose head A equals the extended head;
                            // inserting B then C at index 0 gives [C,B,A,...], so the new head is
                            // C, the other item's tail.
                            for (int i = 1; i < v_item.Points.Count; ++i) {
								PointF point = v_item.Points[i];
                                findItem.Points.Insert(0, point);
                            }
                            items.Remove(v_item);
                            break;
                        } else if(fv == v_item.TailVertex) {
                            findItem.HeadVertex = v_item.HeadVertex;
                            // Example: other item [P,Q,A] ending at A: walking from Q back to P
                            // and inserting each at index 0 gives [P,Q,A,...], and P becomes the
                            // head.
                            for (int i = v_item.Points.Count - 2; i >= 0; --i) {
								PointF point = v_item.Points[i];
                                findItem.Points.Insert(0, point);
                            }
                            items.Remove(v_item);
                            break;
                        }
                    } else {
                        fv = findItem.TailVertex;
                        if(fv == v_item.HeadVertex) {
                            findItem.TailVertex = v_item.TailVertex;
                            // Appending from index 1 skips the shared point and keeps the other
                            // item's order, so its tail becomes the new tail.
                            for (int i = 1; i < v_item.Points.Count; ++i) {
								PointF point = v_item.Points[i];
                                findItem.Points.Add(point);
                            }
                            items.Remove(v_item);
                            break;
                        } else if(fv == v_item.TailVertex) {
                            findItem.TailVertex = v_item.HeadVertex;
                            // Walking back from the second-to-last point appends the other item
                            // reversed, so its head becomes the new tail.
                            for (int i = v_item.Points.Count - 2; i >= 0; --i) {
								PointF point = v_item.Points[i];
                                findItem.Points.Add(point);
                            }
                            items.Remove(v_item);
                            break;
                        }
                    }
                }
                // No chain touched either vertex, so the segment starts a new two-point item
                // running from vertex1 to vertex2.
                if(sw == 0) {
                    item  = new Item();
                    item.Points.Add(vertex1.Point);
                    item.Points.Add(vertex2.Point);
                    item.HeadVertex = vertex1;
                    item.TailVertex = vertex2;
                    items.Add(item);
                }
            }
        }
        /// <summary>
        /// Positions in this list are the short indices taken by AddFace, AddSafeFace and the loop,
        /// circle and strip helpers.
        /// </summary>
        List<Vertex>    vertexs;
        List<Face>      faces;
        public bool     Moved;
        public Mesh(int vertexsCapacity, int facesCapacity) {
            vertexs = new List<Vertex>(vertexsCapacity);
            faces   = new List<Face>(facesCapacity);
        }
        public Mesh() {
            vertexs = new List<Vertex>();
            faces   = new List<Face>();
        }
        public List<Vertex> Vertexs {
            get {
                return vertexs;
            }
        }
        public List<Face> Faces {
            get {
                return faces;
            }
        }
        /// <summary>
        /// True when no face other than face has an edge between v1 and v2 in either direction; a
        /// collapsed edge (v1 equal to v2) gives false.
        /// </summary>
        private bool CheckHideRidgeLineF(Face face, Vertex v1, Vertex v2) {
            if (v1 == v2) return false;
            int     index;
            long    sw;
            sw   = FindFace(face, v1, v2, out index) == null? 1L: 0L;
            return sw != 0L;
        }
        /// <summary>
        /// Used for back faces in GetHideRidgeLine: true when the edge is unshared or the face
        /// across it is front-facing, so an edge between two back faces is not emitted.
        /// </summary>
        private bool CheckHideRidgeLineB(Face face, Vertex v1, Vertex v2) {
            if (v1 == v2) return false;
            int sw;
            Face face3;
            int index;
            face3           = FindFace(face, v1, v2, out index);
            if(face3        == null) return true;
            sw              = (face3.Normal.Z >= 0.001f ? 1 : 0);
            return sw       != 0;
        }
        /// <summary>
        /// Decides whether an unflagged edge of a front face is drawn: only when a neighbour
        /// exists, has not drawn this edge yet, is not front-facing, and each of its four corners
        /// gives a PointF.Valvavan of at most 0.001 against this face's normal, measured from v1.
        /// The first failing test returns false.
        /// </summary>
        private bool CheckNoneLine(Face face, Vertex v1, Vertex v2) {
            if (v1 == v2) return false;
            int index;
            Face face3;
            face3   = FindFace(face, v1, v2, out index);
            if(face3 == null) return false;
            // index is the neighbour's own edge number from FindFace, so the neighbour's line_sw
            // bit for that edge is tested, not this face's.
            if((face3.line_sw & (1 << index)) != 0) return false;
            if(face3.Normal.Z >= 0.001f) return false;
            for(int i = 0; i < 4; ++i) {
                PointF v3   = face3.Vertexs[i].Point - v1.Point;
				float  a    = PointF.Valvavan(face.Normal, v3);
                if(a > 0.001f) {
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// True for an unshared edge or one the neighbour has not yet drawn visibly, the same rule
        /// GetDrawLine applies inline to Edge-flagged edges.
        /// </summary>
        private bool CheckEdgeLine(Face face, Vertex v1, Vertex v2) {
            if (v1 == v2) return false;
            long sw;
            Face face3;
            int index;
            face3       = FindFace(face, v1, v2, out index);
            if(face3    == null) return true;
            sw          = (face3.line_sw & (1 << index)) == 0? 1: 0;
            return sw   != 0;
        }
        /// <summary>
        /// Unlike CheckNoneLine, an unshared edge and an edge beside a front-facing neighbour both
        /// return true; only a back-facing neighbour goes through the corner test. A neighbour that
        /// already drew the edge still blocks it.
        /// </summary>
        private bool CheckFrontOnlyLine(Face face, Vertex v1, Vertex v2) {
            if (v1 == v2) return false;
            int index;
            Face face3;
            face3   = FindFace(face, v1, v2, out index);
            if(face3 == null) return true;
            if((face3.line_sw & (1 << index)) != 0) return false;
            if(face3.Normal.Z >= 0.001f) return true;
            for(int i = 0; i < 4; ++i) {
                PointF v3   = face3.Vertexs[i].Point - v1.Point;
				float  a    = PointF.Valvavan(face.Normal, v3);
                if(a > 0.001f) {
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// For back faces: true for an unshared edge, or for a back-facing neighbour that has put
        /// the edge into neither list (bits index and index+4 clear); a front-facing neighbour
        /// gives false.
        /// </summary>
        private bool CheckFrontOnlyHideLine(Face face, Vertex v1, Vertex v2) {
            if (v1 == v2) return false;
            int index;
            Face face3;
            face3 = FindFace(face, v1, v2, out index);
            if (face3 == null) return true;
            if ((face3.line_sw & ((1 << index) | (1 << (index + 4)))) != 0) return false;
            if (face3.Normal.Z >= 0.001f) return false;
            return true;
        }
        /// <summary>
        /// Searches v1.Faces, skipping face, for the first face holding v2 next to v1 in either
        /// direction; index is that face's edge number, the slot where the shared edge starts.
        /// Example: slots [A,B,C,D] with v1 = C and v2 = B: B is at 1, slot 0 holds A, slot 2 holds
        /// C, so index is 1 (edge B to C). Returns null with index 0 when nothing matches.
        /// </summary>
        private Face FindFace(Face face, Vertex v1, Vertex v2, out int index) {
            int pv;
            int nv;
            Vertex[] vs;
            index = 0;
            foreach (Face face2 in v1.Faces) {
                if (face2 == face) continue;
                vs  = face2.Vertexs;
                for (int i = 0; i < 4; ++i) {
                    if (vs[i] != v2) continue;
                    // pv and nv wrap around the four slots, so edge 3 (slot 3 back to slot 0) is
                    // found as well.
                    pv = (i == 0) ? 3 : i - 1;
                    nv = (i == 3) ? 0 : i + 1;
                    if(vs[pv] == v1) {
                        index = pv;
                        GC.KeepAlive(this);
                        return face2;
                    }
                    if(vs[nv] == v1) {
                        index = i;
                        GC.KeepAlive(this);
                        return face2;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Appends one vertex per point in order, converting each Point to PointF; a new vertex has
        /// an empty face list until a face refers to it.
        /// </summary>
        public void AddVertex(PointArray points) {
            for (int i = 0; i < points.Count; ++i) {
                {
                    Vertex  v = new Vertex();
					Point   p = points[i];
					PointF   q = new PointF(p);
					v.Point = q;
                    vertexs.Add(v);
                }
            }
            GC.KeepAlive(this);
        }
        public void AddVertex(PointFArray points) {
            for (int i = 0; i < points.Count; ++i) {
                {
                    Vertex  v = new Vertex();
					PointF   p = points[i];
					v.Point	= p;
                    vertexs.Add(v);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Appends a single vertex; its index is the vertex count before the call.
        /// </summary>
        public void AddVertex(PointF point) {
            Vertex  v = new Vertex();
            v.Point = point;
            vertexs.Add(v);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Builds a face straight from indices, packed edge bits and the given normal, without the
        /// collapse checks, splitting or normal computation of AddFace; an index outside the list
        /// makes the List indexer throw.
        /// </summary>
        public void AddSafeFace(  short index0, short index1, short index2, short index3
                                , ushort edges, PointF normal) {
            Face    f = new Face();

            f.Vertexs[0]     = vertexs[index0];
            f.Vertexs[1]     = vertexs[index1];
            f.Vertexs[2]     = vertexs[index2];
            f.Vertexs[3]     = vertexs[index3];
            f.Edges         = edges;
            f.Normal        = normal;
            faces.Add(f);
            // Each vertex lists the face; slot 3 is skipped when it is the same vertex as slot 0
            // or slot 2, so that vertex does not list the triangle twice.
            f.Vertexs[0].Faces.Add(f);
            f.Vertexs[1].Faces.Add(f);
            f.Vertexs[2].Faces.Add(f);
            Vertex  v = f.Vertexs[3];
            if(v != f.Vertexs[0] && v != f.Vertexs[2]) v.Faces.Add(f);
            GC.KeepAlive(this);
        }
        public void AddSafeFace(  short index0, short index1, short index2, short index3
                                , FaceEdgeFlags edge0, FaceEdgeFlags edge1, FaceEdgeFlags edge2, FaceEdgeFlags edge3
                                , PointF normal) {
            // Shifting flag k left by k moves each of its bits from edge 0 to edge k within every
            // group of four; for example edge1 = Edge (0x0010) becomes 0x0020 and edge3 = Hide
            // (0x0100) becomes 0x0800.
            AddSafeFace(  index0, index1, index2, index3
                        , (ushort)(((ushort)edge1 << 1) | ((ushort)edge2 << 2) | ((ushort)edge3 << 3) | (ushort)edge0)
                        , normal);
        }
        /// <summary>
        /// Adds a quad after dropping collapsed corners. Indices outside the vertex list are
        /// silently ignored. A fully coincident quad, or one where two corners collapse on opposite
        /// sides, produces no face. A non-planar or concave quad is split into two triangles. Edge
        /// flags are rotated to follow any reordering of the corners.
        /// </summary>
        /// <summary>The triangle form: index3 repeats index0, and the fourth edge is none.</summary>
        public void AddFace(short index0, short index1, short index2, short index3, FaceEdgeFlags edge0, FaceEdgeFlags edge1, FaceEdgeFlags edge2) {
            AddFace(index0, index1, index2, index3, edge0, edge1, edge2, FaceEdgeFlags.None);
        }
        public void AddFace(  short index0, short index1, short index2, short index3
                            , FaceEdgeFlags edge0, FaceEdgeFlags edge1, FaceEdgeFlags edge2, FaceEdgeFlags edge3) {
            // An index out of range returns without change and without an exception, unlike
            // AddSafeFace.
            if(0 <= index0 && index0 < vertexs.Count && 0 <= index1 && index1 < vertexs.Count &&  0 <= index2 && index2 < vertexs.Count && 0 <= index3 && index3 < vertexs.Count) {
                Face    f = null;
                int     sw = -1;
                PointF   e0, e1, e2, e3;
                int     sw0;
                int     sw1;
                // sw0 and sw1 record whether the first two edges are near zero within 0.001; only
                // when both are longer is the quad kept in its given corner order.
                sw0     = (vertexs[index0].Point - vertexs[index1].Point).IsNear(0.001f) ? 1 : 0;
                sw1     = (vertexs[index1].Point - vertexs[index2].Point).IsNear(0.001f) ? 1 : 0;
                if(sw0 == 0 && sw1 == 0) {
                    f    = new Face();
                    f.Vertexs[0]     = vertexs[index0];
                    f.Vertexs[1]     = vertexs[index1];
                    f.Vertexs[2]     = vertexs[index2];
                    f.Vertexs[3]     = vertexs[index3];
                    f.Edges         |= (ushort)(((ushort)edge1 << 1) | ((ushort)edge2 << 2) | ((ushort)edge3 << 3) | (ushort)edge0);
                    // Each corner gets the cross product of its incoming and outgoing edge: e1
                    // belongs to corner 0, e0 to corner 1, e2 to corner 2 and e3 to corner 3, so
                    // the names do not follow the corners.
                    e0              = f.Vertexs[1].Point - f.Vertexs[0].Point;
                    e1              = PointF.Cross(f.Vertexs[0].Point - f.Vertexs[3].Point, e0);
                    e2              = f.Vertexs[2].Point - f.Vertexs[1].Point;
                    e0              = PointF.Cross(f.Vertexs[1].Point - f.Vertexs[0].Point, e2);
                    e3              = f.Vertexs[3].Point - f.Vertexs[2].Point;
                    e2              = PointF.Cross(f.Vertexs[2].Point - f.Vertexs[1].Point, e3);
                    e3              = f.Vertexs[0].Point - f.Vertexs[3].Point;
                    e3              = PointF.Cross(f.Vertexs[3].Point - f.Vertexs[2].Point, e3);
                    // A corner whose cross product gives a negative PointF.Valvavan with both
                    // neighbouring corners' products is the odd one out; sw becomes 0 when that
                    // corner is 0 or 2 and 1 when it is 1 or 3, and stays -1 when no corner
                    // qualifies. sw later chooses the diagonal for a split.
                    if (PointF.Valvavan(e1, e0) < 0 && PointF.Valvavan(e1, e3) < 0f) {
                        sw  = 0;
                    } else if (PointF.Valvavan(e0, e2) < 0f && PointF.Valvavan(e0, e1) < 0f) {
                        sw  = 1;
                    } else if (PointF.Valvavan(e2, e3) < 0f && PointF.Valvavan(e2, e0) < 0f) {
                        sw  = 0;
                    } else if (PointF.Valvavan(e3, e1) < 0f && PointF.Valvavan(e3, e2) < 0f) {
                        sw  = 1;
                    }
                } else {
                    // Reached when edge 0 or edge 1 has collapsed; the quad is rotated so a
                    // collapsed edge becomes edge 3, closing slot 3 onto slot 0 in the triangle
                    // form. Two collapsed edges on opposite sides (0 and 2, or 1 and 3) and some
                    // other combinations leave f null, so no face is added.
                    int     sw2;
                    int     sw3;
                    sw2     = (vertexs[index2].Point - vertexs[index3].Point).IsNear(0.001f) ? 1 : 0;
                    sw3     = (vertexs[index3].Point - vertexs[index0].Point).IsNear(0.001f) ? 1 : 0;
                    if(sw0 != 0) {
                        if(sw1 == 0) {
                            if(sw2 == 0) {
                                // v0 and v1 coincide: starting at v1 turns the collapsed edge 0
                                // into edge 3, and each old edge k moves to position k-1, so edge1
                                // gets shift 0 and edge0 shift 3.
                                f    = new Face();
                                f.Vertexs[0]     = vertexs[index1];
                                f.Vertexs[1]     = vertexs[index2];
                                f.Vertexs[2]     = vertexs[index3];
                                f.Vertexs[3]     = vertexs[index0];
                                f.Edges |= (ushort)(((ushort)edge0 << 3) | ((ushort)edge2 << 1) | ((ushort)edge3 << 2) | (ushort)edge1);
                            }
                        } else if(sw2 == 0 && sw3 == 0) {
                            // Edges 0 and 1 both collapsed: the face starts at v2 and is built
                            // only when edges 2 and 3 are not collapsed too; old edge k moves to
                            // position k-2.
                            f    = new Face();
                            f.Vertexs[0]     = vertexs[index2];
                            f.Vertexs[1]     = vertexs[index3];
                            f.Vertexs[2]     = vertexs[index0];
                            f.Vertexs[3]     = vertexs[index1];
                            f.Edges |= (ushort)(((ushort)edge0 << 2) | ((ushort)edge1 << 3) | ((ushort)edge3 << 1) | (ushort)edge2);
                        }
                    } else if(sw2 == 0) {
                        // Only edge 1 collapsed, v1 on v2: starting at v2 makes that edge the
                        // closing edge 3, again moving old edge k to position k-2.
                        if(sw3 == 0) {
                            f    = new Face();
                            f.Vertexs[0]     = vertexs[index2];
                            f.Vertexs[1]     = vertexs[index3];
                            f.Vertexs[2]     = vertexs[index0];
                            f.Vertexs[3]     = vertexs[index1];
                            f.Edges |= (ushort)(((ushort)edge0 << 2) | ((ushort)edge1 << 3) | ((ushort)edge3 << 1) | (ushort)edge2);
                        }
                    } else if(sw3 == 0) {
                        // Edges 1 and 2 collapsed (v1, v2 and v3 together) but not edge 3:
                        // starting at v3 makes edge 2 the closing edge, and old edge k moves to
                        // position k+1 mod 4.
                        f    = new Face();
                        f.Vertexs[0]     = vertexs[index3];
                        f.Vertexs[1]     = vertexs[index0];
                        f.Vertexs[2]     = vertexs[index1];
                        f.Vertexs[3]     = vertexs[index2];
                        f.Edges |= (ushort)(((ushort)edge0 << 1) | ((ushort)edge1 << 2) | ((ushort)edge2 << 3) | (ushort)edge3);
                    }
                }
                if(f != null) {
                    // Normal from the first corner's cross product, falling back to the second
                    // corner when that is empty; if both are empty no face is added at all.
                    e0  = f.Vertexs[2].Point - f.Vertexs[1].Point;
                    e1  = PointF.Cross(f.Vertexs[1].Point - f.Vertexs[0].Point, e0);
                    f.Normal    = e1;
                    if(f.Normal.IsEmpty()) {
                        e0  = f.Vertexs[3].Point - f.Vertexs[2].Point;
                        e1  = PointF.Cross(f.Vertexs[2].Point - f.Vertexs[1].Point, e0);
                        f.Normal = e1;
                    }
                    if(f.Normal.IsEmpty() == false) {
                        f.Normal /= f.Normal.Length();
                        // sweight compares slot 3, taken from slot 0, against the unit normal of
                        // the first three corners, and with sw picks between one quad and a split.
                        e0              = f.Vertexs[3].Point - f.Vertexs[0].Point;
                        float   sweight = PointF.Valvavan(f.Normal, e0);
                        // If sweight is 0.001 or more, or sw is 0, the quad is split along slots 0
                        // and 2; otherwise sw = -1 with sweight above -0.001 keeps one quad, and
                        // the remaining cases split along slots 1 and 3.
                        if (sweight < 0.001f && sw != 0) {
                            if(sweight > -0.001f && sw != 1) {
                                faces.Add(f);
                                f.Vertexs[0].Faces.Add(f);
                                f.Vertexs[1].Faces.Add(f);
                                f.Vertexs[2].Faces.Add(f);
                                Vertex  v = f.Vertexs[3];
                                if(v != f.Vertexs[0] && v != f.Vertexs[2]) {
                                    v.Faces.Add(f);
                                }
                            } else {
                                // ff1 is triangle (v3, v0, v1) and f becomes (v1, v2, v3); ff1
                                // takes old edge 3 as edge 0 and old edge 0 as edge 1, and 0x6000
                                // >> 3 sets Hide on its edges 2 and 3, the repeated slot and the
                                // diagonal. Bits of the top group of four are not carried over.
                                Face    ff1 = new Face();
                                ff1.Vertexs[0]   = f.Vertexs[3];
                                ff1.Vertexs[1]   = f.Vertexs[0];
                                ff1.Vertexs[2]   = f.Vertexs[1];
                                ff1.Vertexs[3]   = f.Vertexs[1];
                                ushort  eg       = f.Edges;
                                ff1.Edges        = (ushort)(((eg << 1) & 0x222) | ((eg & 0x888 | 0x6000) >> 3));
                                f.Vertexs[0]     = f.Vertexs[1];
                                f.Vertexs[1]     = f.Vertexs[2];
                                f.Vertexs[2]     = f.Vertexs[3];
                                // f keeps old edges 1 and 2 as its edges 0 and 1, and 0x1800 >> 1
                                // = 0x0C00 sets Hide on its edges 2 and 3, the repeated slot and
                                // the diagonal back to v1.
                                f.Edges          = (ushort)(((f.Edges & 0x666 | 0x1800) >> 1));
                                // Both triangles get fresh unit normals here, and a triangle whose
                                // normal comes out empty is not added.
                                e0  = f.Vertexs[2].Point - f.Vertexs[1].Point;
                                e1  = PointF.Cross(f.Vertexs[1].Point - f.Vertexs[0].Point, e0);
                                f.Normal = e1;
                                if(f.Normal.IsEmpty() == false) {
                                    f.Normal /= f.Normal.Length();
                                    faces.Add(f);
                                    f.Vertexs[0].Faces.Add(f);
                                    f.Vertexs[1].Faces.Add(f);
                                    f.Vertexs[2].Faces.Add(f);
                                }
                                e0  = ff1.Vertexs[2].Point - ff1.Vertexs[1].Point;
                                e1  = PointF.Cross(ff1.Vertexs[1].Point - ff1.Vertexs[0].Point, e0);
                                ff1.Normal = e1;
                                if(ff1.Normal.IsEmpty() == false) {
                                    ff1.Normal /= ff1.Normal.Length();
                                    faces.Add(ff1);
                                    ff1.Vertexs[0].Faces.Add(ff1);
                                    ff1.Vertexs[1].Faces.Add(ff1);
                                    ff1.Vertexs[2].Faces.Add(ff1);
                                }
                            }
                        } else {
                            // ff0 is triangle (v2, v3, v0) and f keeps (v0, v1, v2) with slot 3
                            // repeating v2; ff0 takes old edges 2 and 3 as edges 0 and 1, and both
                            // get Hide on edges 2 and 3 (0x0C00), so the diagonal from v0 to v2 is
                            // flagged Hide on each side.
                            Face    ff0 = new Face();
                            ff0.Vertexs[0]     = f.Vertexs[2];
                            ff0.Vertexs[1]     = f.Vertexs[3];
                            ff0.Vertexs[2]     = f.Vertexs[0];
                            ff0.Vertexs[3]     = f.Vertexs[0];
                            ff0.Edges          = (ushort)(((f.Edges & 0xCCC | 0x3000) >> 2));
                            f.Vertexs[3]     = f.Vertexs[2];
                            f.Edges          = (ushort)((f.Edges & 0x333) | 0xC00);
                            // f is added with the quad's normal rather than a recomputed one; only
                            // ff0 gets a new normal and is dropped when that is empty.
                            faces.Add(f);
                            f.Vertexs[0].Faces.Add(f);
                            f.Vertexs[1].Faces.Add(f);
                            f.Vertexs[2].Faces.Add(f);
                            e0  = ff0.Vertexs[2].Point - ff0.Vertexs[1].Point;
                            e1  = PointF.Cross(ff0.Vertexs[1].Point - ff0.Vertexs[0].Point, e0);
                            ff0.Normal = e1;
                            if(ff0.Normal.IsEmpty() == false) {
                                ff0.Normal /= ff0.Normal.Length();
                                faces.Add(ff0);
                                ff0.Vertexs[0].Faces.Add(ff0);
                                ff0.Vertexs[1].Faces.Add(ff0);
                                ff0.Vertexs[2].Faces.Add(ff0);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Shorthand with every edge None, so only the Hide bits set by a split end up in Edges.
        /// </summary>
        public void AddFace(  short index0, short index1, short index2, short index3) {
            AddFace(  index0, index1, index2, index3,
                        FaceEdgeFlags.None, FaceEdgeFlags.None, FaceEdgeFlags.None, FaceEdgeFlags.None);
        }
        /// <summary>
        /// Joins two rings of count vertices each, starting at startIndex0 and startIndex1, with
        /// count quads; the last quad wraps back to each ring's first vertex. Quad i is (r0+i,
        /// r0+i1, r1+i1, r1+i): edge0 goes on the ring-0 side, edge2 on the rung r0+i1 to r1+i1,
        /// edge1 on the ring-1 side, and the other rung is None. Example: count 3, rings at 0 and
        /// 3: i = 2 gives (2, 0, 3, 5).
        /// </summary>
        public void AddLoopFace(  short startIndex0, short startIndex1, short count
                                , FaceEdgeFlags edge0, FaceEdgeFlags edge1, FaceEdgeFlags edge2) {
            short   i1;
            for (short i = 0; i < count; ++i) {
                {
                    i1      = (short)(i + 1);
                    i1      = i1 < count ? i1 : (short)0;
                    AddFace(  (short)(i + startIndex0), (short)(i1 + startIndex0), (short)(i1 + startIndex1), (short)(i + startIndex1), edge0, edge2, edge1, FaceEdgeFlags.None);
                }
            }
        }
        public void AddLoopFace(  short startIndex0, short startIndex1, short count
                                , FaceEdgeFlags edge0, FaceEdgeFlags edge1) {
            AddLoopFace(  startIndex0, startIndex1, count
                        , edge0, edge1, FaceEdgeFlags.None);
        }
        public void AddLoopFace(short startIndex0, short startIndex1, short count) {
            AddLoopFace(startIndex0, startIndex1, count, FaceEdgeFlags.None, FaceEdgeFlags.None, FaceEdgeFlags.None);
        }
        /// <summary>
        /// Fans a ring of count vertices from startIndex around centerIndex, two ring segments per
        /// quad: (centre, r[i-2], r[i-1], r[i]), with ring positions at count wrapped to 0, and
        /// flags only on the two ring segments. Example count 5: i = 2, 4, 6 gives (c, r0, r1, r2),
        /// (c, r2, r3, r4) and (c, r4, r0, r0), the last with slots 2 and 3 both r0.
        /// </summary>
        public void AddCircleFace(  short centerIndex, short startIndex, short count
                                  , bool backSide, FaceEdgeFlags edge) {
            if(backSide == false) {
                for(int i = 2; i < count + 2; i = unchecked(i + 2)) {
                    {
						short   index0;
						short   index1;
						short   index2;
						short   index3;
						index0   = centerIndex;
						index1   = (short)(startIndex + i - 2);
                        index2   = (short)(i - 1);
                        index2   = (index2 < count) ? index2 : (short)0;
                        index3   = (short)i;
                        index3   = (index3 < count) ? index3 : (short)0;
                        AddFace(  index0, index1, (short)(index2 + startIndex), (short)(index3 + startIndex),
                                  FaceEdgeFlags.None, edge, edge, FaceEdgeFlags.None);
                    }
                }
            } else {
                // The back side lists each quad's corners in reverse order starting at r[i-1]:
                // (r[i-1], r[i-2], centre, r[i]), so the flagged edges move to positions 0 and 3,
                // still the two ring segments.
                for (int i = 2; i < count + 2; i = unchecked(i + 2)) {
                    {
						short   index0;
						short   index1;
						short   index2;
						index0   = (short)(i - 1);
                        index0   = (index0 < count) ? index0 : (short)0;
                        index1   = (short)(startIndex + i - 2);
                        index2   = (short)i;
                        index2   = (index2 < count) ? index2 : (short)0;
                        AddFace(  (short)(index0 + startIndex), index1, centerIndex, (short)(index2 + startIndex),
                                  edge, FaceEdgeFlags.None, FaceEdgeFlags.None, edge);
                    }
                }
            }
        }
        public void AddCircleFace(  short centerIndex, short startIndex, short count
                                  , bool backSide) {
            AddCircleFace(centerIndex, startIndex, count, backSide, FaceEdgeFlags.None);
        }
        /// <summary>
        /// Joins two open rows of count vertices with count - 1 quads (s0+i, s0+i+1, s1+i+1, s1+i);
        /// edge0 and edge1 go on the row sides, startEdge on the first rung, endEdge on the last
        /// and passEdge on every rung between. With count 2 only the first branch runs, so the
        /// closing rung gets passEdge and endEdge is unused; a count below 2 adds nothing.
        /// </summary>
        public void AddStripFace(  short startIndex0, short startIndex1, short count
                                 , FaceEdgeFlags edge0, FaceEdgeFlags edge1
                                 , FaceEdgeFlags startEdge, FaceEdgeFlags passEdge, FaceEdgeFlags endEdge) {
            for (short i = 0; i < count - 1; ++i) {
                {
                    if(i == 0) {
                        AddFace(  startIndex0, (short)(startIndex0 + 1)
                                , (short)(startIndex1 + 1), startIndex1
                                , edge0, passEdge, edge1, startEdge);
                    } else if(i == count - 2) {
						int     index0;
						int     index1;
						index0   = i + startIndex1;
						index1   = i + startIndex0;
                        AddFace(  (short)index1, (short)(index1 + 1)
                                , (short)(index0 + 1), (short)index0
                                , edge0, endEdge, edge1, passEdge);
                    } else {
						int     index0;
						int     index1;
                        index0  = i + startIndex1;
                        index1  = i + startIndex0;
                        AddFace(  (short)index1, (short)(index1 + 1)
                                , (short)(index0 + 1), (short)index0
                                , edge0, passEdge, edge1, passEdge);
                    }
                }
            }
        }
		/// <summary>
		/// Appends four vertices and one quad over them; if AddFace adds no face, the four vertices
		/// stay in the list with empty face lists.
		/// </summary>
		public void AddVertexAndFace(PointF point0, PointF point1, PointF point2, PointF point3) {
			int index = vertexs.Count;
			AddVertex(point0);
			AddVertex(point1);
			AddVertex(point2);
			AddVertex(point3);
			AddFace((short)index, (short)(index + 1), (short)(index + 2), (short)(index + 3));
		}
		/// <summary>
		/// Needs at least four points; only the first four are used.
		/// </summary>
		public void AddVertexAndFace(PointF[] rangePoints) {
			AddVertexAndFace(rangePoints[0], rangePoints[1], rangePoints[2], rangePoints[3]);
		}
        /// <summary>
        /// Collects visible polylines into showPointsArray and hidden ones into hidePointsArray,
        /// where a null list switches that output off. Faces are handled in list order, and each
        /// emitted edge sets a line_sw bit that the neighbour's checks read, so an edge shared by
        /// two faces comes only from the first of them.
        /// </summary>
        public void GetDrawLine(List<PointFArray> showPointsArray, List<PointFArray> hidePointsArray) {
            JointLine   joint  = null;
            JointLine   jointB = null;
            if (showPointsArray != null) {
                joint  = new JointLine();
            }
            if (hidePointsArray != null) {
                jointB = new JointLine();
            }
            // line_sw is cleared first, since bits left from an earlier call would block edges in
            // this one.
            foreach(Face face in faces) {
                face.line_sw = 0;
            }
            foreach(Face face in faces) {
                // Front faces feed only the visible list, so they are skipped entirely when
                // showPointsArray is null.
                if(face.Normal.Z >= 0.001f) {
                    if(joint != null) {
                        // For edge i the masks pick Hide (0x0100 << i), Edge (0x0010 << i) and
                        // FrontOnly (1 << i) and shift together with bw0 after each pass. Edge is
                        // tested first, then FrontOnly, then Hide, so with several flags on one
                        // edge the earliest wins; an edge with none of them goes to CheckNoneLine.
                        byte        bw0 = 1;
                        ushort      rw0 = 0x0100;
                        ushort      rw1 = 16;
                        ushort      rw2 = 1;
                        for (int i = 0; i < 4; ++i) {
                            {
                                int         no;
                                long        sw;
                                ushort      edge;
                                no  = i + 1;
                                no  = (no <= 3) ? no : 0;
                                edge    = face.Edges;
                                // Edge-flagged: drawn unless collapsed, when no neighbour shares
                                // it or the neighbour has not drawn it yet.
                                if((edge & rw1) != 0) {
                                    Vertex  v1 = face.Vertexs[no];
                                    Vertex  v0 = face.Vertexs[i];
                                    if(v0 == v1) {
                                        sw  = 0;
                                    } else {
                                        int index;
                                        Face face3  = FindFace(face, v0, v1, out index);
                                        if(face3 == null) {
                                            sw  = 1;
                                        } else {
                                            sw  = (face3.line_sw & (1 << index)) == 0? 1: 0;
                                        }
                                    }
                                } else if((edge & rw2) != 0) {
                                    sw = CheckFrontOnlyLine(face
                                                            , face.Vertexs[i]
                                                            , face.Vertexs[no])? 1: 0;
                                } else if((edge & rw0) != 0) {
                                    sw = 0;
                                } else {
                                    sw = CheckNoneLine( face
                                                      , face.Vertexs[i]
                                                      , face.Vertexs[no])? 1: 0;
                                }
                                if(sw != 0) {
                                    joint.AddLine(face.Vertexs[i], face.Vertexs[no]);
                                    face.line_sw    |= bw0;
                                }
                            }
                            bw0  <<= 1;
                            rw0  <<= 1;
                            rw1  <<= 1;
                            rw2  <<= 1;
                        }
                    }
                } else {
                    // Back faces: an Edge-flagged edge can still go to the visible list by the
                    // same rule as on front faces; otherwise a FrontOnly edge may go to the hidden
                    // list and set bit 4+i. Hide and unflagged edges of back faces produce
                    // nothing.
                    byte        bw1 = 1;
                    byte        bw2 = 0x10;
                    ushort      rw3 = 0x0010;
                    ushort      rw4 = 1;
                    for (int i = 0; i < 4; ++i) {
                        {
                            int         no;
                            ushort      edge;
                            no  = i + 1;
                            no  = (no <= 3) ? no : 0;
                            edge    = face.Edges;
                            if((edge & rw3) != 0) {
                                if(joint != null) {
                                    Vertex  v1 = face.Vertexs[no];
                                    Vertex  v0 = face.Vertexs[i];
                                    if (v0 != v1) {
                                        int index;
                                        Face face3  = FindFace(face, v0, v1, out index);
                                        if(face3 == null || (face3.line_sw & (1 << index)) == 0) {
                                            joint.AddLine(face.Vertexs[i], face.Vertexs[no]);
                                            face.line_sw    |= bw1;
                                        }
                                    }
                                }
                            } else if((edge & rw4) != 0 && jointB != null) {
                                if(CheckFrontOnlyHideLine(face, face.Vertexs[i], face.Vertexs[no])) {
                                    jointB.AddLine(face.Vertexs[i], face.Vertexs[no]);
                                    face.line_sw    |= bw2;
                                }
                            }
                        }
                        bw1  <<= 1;
                        bw2  <<= 1;
                        rw3  <<= 1;
                        rw4  <<= 1;
                    }
                }
            }
            if (showPointsArray != null) {
                for(int i = 0; i < joint.Items.Count; ++i) {
					PointFArray items = joint.Items[i].Points;
                    showPointsArray.Add(items);
                }
            }
            if (hidePointsArray != null) {
                for (int i = 0; i < jointB.Items.Count; ++i) {
					PointFArray items = jointB.Items[i].Points;
                    hidePointsArray.Add(items);
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Chains into polylines, without using line_sw, the edges of front faces that carry
        /// neither FrontOnly nor Edge and have no neighbour, plus edges of back faces whose
        /// neighbour is missing or front-facing. An edge between a back face and a front face comes
        /// only from the back face, since the front face finds a neighbour there. Returns an empty
        /// array when nothing qualifies.
        /// </summary>
        public PointFArray[] GetHideRidgeLine() {
            Face    f;
            JointLine joint = new JointLine();
            foreach(Face face in faces) {
                f               = face;
                Vertex  self0   = f.Vertexs[0];
                Vertex  self1   = f.Vertexs[1];
                Vertex  self2   = f.Vertexs[2];
                Vertex  self3   = f.Vertexs[3];
                if (f.Normal.Z >= 0.001f) {
                    // 0x11 shifted by the edge number tests both the FrontOnly and Edge bits;
                    // 0x11, 0x22, 0x44 and 0x88 cover edges 0 to 3.
                    if((f.Edges & 0x11) == 0 && self0 != self1) {
                        int     index;
                        long    sw  = FindFace(f, self0, self1, out index) == null? 1: 0;
                        if(sw != 0) {
                            joint.AddLine(self0, self1);
                        }
                    }
                    if((f.Edges & 0x22) == 0 && self1 != self2) {
                        int     index;
                        long    sw  = FindFace(f, self1, self2, out index) == null? 1: 0;
                        if(sw != 0) {
                            joint.AddLine(self1, self2);
                        }
                    }
                    if((f.Edges & 0x44) == 0 && self2 != self3) {
                        int     index;
                        long    sw  = FindFace(f, self2, self3, out index) == null? 1: 0;
                        if(sw != 0) {
                            joint.AddLine(self2, self3);
                        }
                    }
                    if((f.Edges & 0x88) == 0 && self3 != self0) {
                        int     index;
                        long    sw  = FindFace(f, self3, self0, out index) == null? 1: 0;
                        if(sw != 0) {
                            joint.AddLine(self3, self0);
                        }
                    }
                } else {
                    if(CheckHideRidgeLineB(f, self0, self1)) {
                        joint.AddLine(self0, self1);
                    }
                    if(CheckHideRidgeLineB(f, self1, self2)) {
                        joint.AddLine(self1, self2);
                    }
                    if(CheckHideRidgeLineB(f, self2, self3)) {
                        joint.AddLine(self2, self3);
                    }
                    if(CheckHideRidgeLineB(f, self3, self0)) {
                        joint.AddLine(self3, self0);
                    }
                }
            }
			PointFArray[] pointFArray = new PointFArray[joint.Items.Count];
            for (int i = 0; i < joint.Items.Count; ++i) {
				PointFArray points = joint.Items[i].Points;
                pointFArray[i] = points;
            }

            GC.KeepAlive(this);
            return pointFArray;
        }
        /// <summary>
        /// Converts each vertex point to Point in list order, so entry i matches vertex position i.
        /// </summary>
        public PointArray GetVertexPoints() {
            PointArray  points = new PointArray();
            for (int i = 0; i < vertexs.Count; ++i) {
				Point   p = vertexs[i].Point;
                points.Add(p);
            }

            GC.KeepAlive(this);
            return points;
        }
        /// <summary>
        /// Drops faces whose normal Z is below 0.001, the threshold the line methods use, and
        /// removes them from their vertices with the same slot 3 rule used when adding; vertices
        /// left without faces stay until PurgeVertex.
        /// </summary>
        public void DeleteBackFace() {
            List<Face>  newFaces = new List<Face>(faces.Count);
            foreach(Face face in faces) {
				if (face.Normal.Z < 0.001f) {
					face.Vertexs[0].Faces.Remove(face);
					face.Vertexs[1].Faces.Remove(face);
					face.Vertexs[2].Faces.Remove(face);
					Vertex  v = face.Vertexs[3];
					if(v != face.Vertexs[0] && v != face.Vertexs[2]) {
						v.Faces.Remove(face);
					}
				} else {
                    newFaces.Add(face);
				}
			}
            faces = newFaces;
        }
        /// <summary>
        /// Same removal as DeleteBackFace, but for faces whose normal IsNaN reports true.
        /// </summary>
        public void DeleteNanFace() {
            List<Face>  newFaces = new List<Face>(faces.Count);
            foreach(Face face in faces) {
                if(face.Normal.IsNaN()) {
                    face.Vertexs[0].Faces.Remove(face);
                    face.Vertexs[1].Faces.Remove(face);
                    face.Vertexs[2].Faces.Remove(face);
                    Vertex  v = face.Vertexs[3];
                    if(v != face.Vertexs[0] && v != face.Vertexs[2]) {
                        v.Faces.Remove(face);
                    }
                } else {
                    newFaces.Add(face);
                }
            }
            faces = newFaces;
        }
        /// <summary>
        /// Keeps only vertices listed by at least one face, in their old order; later positions
        /// shift down, so indices taken before this call no longer match until SetupVertexIndex
        /// runs.
        /// </summary>
        public void PurgeVertex() {
            List<Vertex>    newVertexs = new List<Vertex>(vertexs.Count);
            foreach(Vertex vertex in vertexs) {
                if(vertex.Faces.Count > 0) {
                    newVertexs.Add(vertex);
                }
            }
            vertexs = newVertexs;
        }
        /// <summary>
        /// Writes each vertex's list position into its index field, as Clone relies on for its own
        /// copy.
        /// </summary>
        public void SetupVertexIndex() {
            for (int vi = 0; vi < vertexs.Count; ++vi) {
                {
                    vertexs[vi].index = vi;
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Result of the clip methods: OutSide means no part of the segment lies in the face,
        /// InSide leaves it whole, ClipS means the start point moved, ClipE the end point, and
        /// ClipBoth both.
        /// </summary>
        public enum ClipLineFlags: byte {
            OutSide,
            InSide,
            ClipS,
            ClipE,
            ClipBoth,
            // 他の呼び方
            InsideIn    = InSide,
            Outside     = OutSide,
            InsideItOut = ClipS,
            OutsideIn   = ClipE,
        }
        /// <summary>
        /// Values are written for edge 0; Face stores edge k's flags shifted left by k, so the four
        /// groups of four bits in Edges hold FrontOnly, Edge, Hide and an unnamed fourth group.
        /// Most of the extra names are aliases of the same few values.
        /// </summary>
        public enum FaceEdgeFlags: ushort {
            None        = 0x0000,
            FrontOnly   = 0x0001,
            Edge        = 0x0010,
            Line        = Edge,
            // 他の呼び方
            Visible     = Edge,
            VisibleEdge = Edge,
            LEdgeShown  = Edge,
            Invisible   = None,
            InvisibleEdgeFlag = None,
            none        = None,
            LineNone    = None,
            Front       = FrontOnly,
            Hide        = 0x0100,
            FACE_EDGE_FLAG_STRAIGHT_EDGE_01 = Edge,
            FACE_EDGE_FLAG_CURVED_EDGE_ON_C = None,
            Default     = Edge,
            Enabled     = Edge,
            Excluded    = None,
            LEdgeShownSmooth = Edge, EdgeInvisible = None,
            // the names that callers write for Edge, None, Hide and FrontOnly
            A = Edge, All = Edge, Bend = Edge, Borrow = Edge, Couple = Edge, Crossline = Edge, CrossLine = Edge, Drawing = Edge, DrawLine = Edge, DrawLoop = Edge, edge03 = Edge, Edge1Overlap = Edge, edge23 = Edge, Edge2Overlap = Edge, Edge3Overlap = Edge, EF = Edge, FaceEdgeAdd = Edge, FirstNext = Edge, FrameEdge1 = Edge, FrameEdge5 = Edge, FrameEdge9 = Edge, Groove = Edge, Outline = Edge, On = Edge, Show = Edge, Third = Edge, X_P = Edge, VisibleMesh = Edge, ND = Edge, Paint = Edge, LineWithoutShade = Edge, On_AllArcIsNotDrawPenPattern = Edge, BottomFaceHalf = Edge, Inside = Edge, Outside = Edge, TransLucent = Edge,
            FaceEdgeNothing = None, NONE = None, Off = None, Edge2DOff = None, Edge3DOff = None, ValleLiaNoneEdge = None,
            Hiding = Hide, lineHide = Hide, HiddenInternal = Hide,
            FrontEdge = FrontOnly, FrontPaint = FrontOnly, lineFront = FrontOnly, BackPaint = FrontOnly, lineBack = FrontOnly,
            BorderVisible = 257,
            BreaklineVisible = 258,
            EdgeFlag0 = 259,
            Ridge = 260,
            Shape = 261,
            VirtualShape = 262,
        }
        /// <summary>
        /// Clips the two points of linePoints in place to the face outline in XY, one edge at a
        /// time; a point counts as inside an edge when the 2D cross value w of the edge direction
        /// with the point's offset from the edge start is zero or positive, so the corner order
        /// must keep the interior on that side.
        /// </summary>
        public static ClipLineFlags ClipLine2D(Face face, PointF[] linePoints) {
            ClipLineFlags   type    = ClipLineFlags.InSide;
			PointF            point   = new PointF();
            int             sw      = 0;
            for(int i = 0; i < 4; ++i) {
                int     no          = i + 1;
                no              = (no < 4) ? no : 0;
                var     startPoint  = face.Vertexs[no].Point;
				PointF    vector      = face.Vertexs[i].Point - startPoint;
                {
                    // One collapsed edge, as in the triangle form, is skipped; a second one
                    // returns OutSide.
                    if (vector.IsNearXY(0.001f)) {
                        if (sw > 0) {
                            return ClipLineFlags.OutSide;
                        }
                        ++sw;
                        continue;
                    }
                    Vertex  v1          = face.Vertexs[no];
                    Vertex  v0          = face.Vertexs[i];
                    float   px          = v0.Point.X;
                    double  vy1         = v1.Point.X - px;
                    float   py          = v0.Point.Y;
                    double  vx1         = v1.Point.Y - py;
                    // Example: square (0,0),(1,0),(1,1),(0,1), edge 0, segment (0.5,-1) to
                    // (0.5,0.5): w0 = (-1)(1) - (0.5)(0) = -1 and w1 = 0.5, so only the start is
                    // outside; with a crossing at (0.5,0), len0 = 1.5 exceeds len1 = 0.5 and, if
                    // l2 is positive, the start moves there and type becomes ClipS.
                    float   w0          = (float)((linePoints[0].Y - py) * vy1 -
                                                  (linePoints[0].X - px) * vx1);
                    double  vx0         = linePoints[1].Y - py;
                    double  vy0         = linePoints[1].X - px;
                    float   w1          = (float)((vx0 * vy1) - (vy0 * vx1));
                    if(w0 < 0) {
                        // Both ends lie outside this one edge, so no part of the segment can be
                        // inside the face.
                        if(w1 < 0) return ClipLineFlags.OutSide;
                        // If GetCrossPointXY reports no crossing, the segment is left unchanged
                        // for this edge.
                        if(PointF.GetCrossPointXY(linePoints[0], linePoints[1], v0.Point, v1.Point, ref point)) {
                            vector      = point - linePoints[1];
                            // A crossing at the end point shrinks the segment to that single
                            // point.
                            if(vector.IsNearXY(0.001f)) {
                                linePoints[0]   = linePoints[1];
                                switch(type) {
                                    case ClipLineFlags.InSide:
                                        type    = ClipLineFlags.ClipS;
                                        break;
                                    case ClipLineFlags.ClipE:
                                        type    = ClipLineFlags.ClipBoth;
                                        break;
                                }
                            } else {
                                vector      = point - linePoints[0];
                                if(vector.IsNearXY(0.001f) == false) {
                                    vector  = linePoints[1] - linePoints[0];
                                    float   len0    = vector.LengthXY();
                                    vector  = linePoints[1] - point;
                                    float   len1    = vector.LengthXY();
                                    vector  = point - linePoints[1];
                                    // The crossing is refused, with OutSide returned, when it is
                                    // at least as far from the end as the start is, or when l2 is
                                    // not positive.
                                    float   l2      = PointF.Valvavan(linePoints[0] - linePoints[1], vector);
                                    if(len0 <= len1 || l2 <= 0) return ClipLineFlags.OutSide;
                                    linePoints[0]   = point;
                                    switch(type) {
                                        case ClipLineFlags.InSide:
                                            type    = ClipLineFlags.ClipS;
                                            break;
                                        case ClipLineFlags.ClipE:
                                            type    = ClipLineFlags.ClipBoth;
                                            break;
                                    }
                                }
                            }
                        }
                    } else if(w1 < 0 && PointF.GetCrossPointXY(linePoints[0], linePoints[1], v0.Point, v1.Point, ref point)){
                        // Mirror case: start inside, end outside, so the end moves to the crossing
                        // and ClipE or ClipBoth is recorded.
                        vector      = point - linePoints[0];
                        if (vector.IsNearXY(0.001f)) {
                            linePoints[1]   = linePoints[0];
                            switch(type) {
                                case ClipLineFlags.InSide:
                                    type    = ClipLineFlags.ClipE;
                                    break;
                                case ClipLineFlags.ClipS:
                                    type    = ClipLineFlags.ClipBoth;
                                    break;
                            }
                        } else {
                            vector      = point - linePoints[1];
                            if(vector.IsNearXY(0.001f) == false) {
                                vector  = linePoints[0] - linePoints[1];
                                float   len0    = vector.LengthXY();
                                vector  = linePoints[0] - point;
                                float   len1    = vector.LengthXY();
                                vector  = point - linePoints[0];
                                float   l2      = PointF.Valvavan(linePoints[1] - linePoints[0], vector);
                                if (len0 <= len1 || l2 <= 0f) return ClipLineFlags.OutSide;
                                linePoints[1]   = point;
                                switch(type) {
                                    case ClipLineFlags.InSide:
                                        type    = ClipLineFlags.ClipE;
                                        break;
                                    case ClipLineFlags.ClipS:
                                        type    = ClipLineFlags.ClipBoth;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return type;
        }
        /// <summary>
        /// After the 2D clip, unless onlyIn2D, both ends are compared with the face plane through
        /// slot 0 by PointF.Valvavan: both above -0.01 gives OutSide, both below 0.01 keeps the 2D
        /// result, and otherwise one end is at or below -0.01 and the other at or above 0.01, so
        /// the segment is cut at ProjectToPlane and the part on the negative side is kept.
        /// </summary>
        public static ClipLineFlags ClipLine(Face face, PointF[] linePoints, bool onlyIn2D) {
            ClipLineFlags   type    = ClipLine2D(face, linePoints);
            if(onlyIn2D == false && type != ClipLineFlags.OutSide) {
                PointF          p0;
                PointF            p1;
				PointF				v0, v1;
                float           w0, w1;
                v0      = linePoints[0] - face.Vertexs[0].Point;
                w0      = PointF.Valvavan(face.Normal, v0);
                v1      = linePoints[1] - face.Vertexs[0].Point;
                w1      = PointF.Valvavan(face.Normal, v1);
                if(w0 > -0.010000001f && w1 > -0.010000001f) return ClipLineFlags.OutSide;
                if(w0 < 0.010000001f && w1 < 0.010000001f) {
                    return type;
                }
                v0          = linePoints[1] - linePoints[0];
                p0          = PointF.ProjectToPlane(face.Vertexs[0].Point, face.Normal, linePoints[0], v0);
                // Start on the negative side: a cut at the start returns OutSide, a cut at the end
                // leaves the points as they are, and otherwise the end moves to the cut.
                if(w0 <= 0) {
                    p1          = linePoints[0];
					PointF		v   = p0 - p1;
                    if(v.IsNearXY(0.001f)) {
                        return ClipLineFlags.OutSide;
                    }
                    p1          = linePoints[1];
                    v           = p0 - p1;
                    if(v.IsNearXY(0.001f) == false) {
                        linePoints[1]   = p0;
                        switch(type) {
                            case ClipLineFlags.InSide:
                                type    = ClipLineFlags.ClipE;
                                break;
                            case ClipLineFlags.ClipS:
                                type    = ClipLineFlags.ClipBoth;
                                break;
                        }
                    }
                } else {
                    p1          = linePoints[1];
                    PointF  v   = p0 - p1;
                    if(v.IsNearXY(0.001f)) {
                        return ClipLineFlags.OutSide;
                    }
                    p1          = linePoints[0];
                    v           = p0 - p1;
                    if(v.IsNearXY(0.001f) == false) {
                        linePoints[0]   = p0;
                        switch(type) {
                            case ClipLineFlags.InSide:
                                type    = ClipLineFlags.ClipS;
                                break;
                            case ClipLineFlags.ClipE:
                                type    = ClipLineFlags.ClipBoth;
                                break;
                        }
                    }
                }
            }
            return type;
        }
        /// <summary>
        /// Finds where two faces meet: edges of face2 whose ends change sign against face1's plane
        /// are projected onto it and kept if inside face1 in XY, then the roles swap for a second
        /// pass. Returns true only when two points more than 0.001 apart in XY are found;
        /// linePoints[0] can be written even when false is returned.
        /// </summary>
        public static bool CrossLine(Face face1, Face face2, PointF[] linePoints) {
            Face face0;
            {
                // Normals are converted to Point for a double-precision valvavan product.
                Point p0    = face2.Normal;
                Point p1    = face1.Normal;
                double  d   = Point.Valvavan(p1, p0);
                // An absolute Point.Valvavan of the two normals at or above this threshold returns
                // false before any edge is tested.
                if(System.Math.Abs(d) >= 0.9999984769132877) return false;
            }
            int p = 0;
            for (int h = 0; p < 2; ) {
                for (int i = 0; i < 4 && p < 2; ++i) {
                    {
						PointF v0;
						PointF v1;
                        float py0, py1;
                        int             vi    = i + 1;
                        vi              = (vi < 4) ? vi : 0;
                        v0              = (face2.Vertexs[i].Point - face1.Vertexs[0].Point);
                        py0             = PointF.Valvavan(face1.Normal, v0);
                        v1              = (face2.Vertexs[vi].Point - face1.Vertexs[0].Point);
                        py1             = PointF.Valvavan(face1.Normal, v1);
                        // Sign change: one end below zero and the other at zero or above; a
                        // collapsed edge gives equal values and is skipped.
                        if(py0 < 0 && py1 >= 0 || py0 >= 0 && py1 < 0) {
                            v0              = face2.Vertexs[vi].Point - face2.Vertexs[i].Point;
							PointF	point;
                            point   = PointF.ProjectToPlane(face1.Vertexs[0].Point, face1.Normal, face2.Vertexs[i].Point, v0);
                            bool    inside  = true;
                            for(int t = 0; t < 4; ++t) {
                                {
                                    int     tv  = t + 1;
                                    tv      = (tv < 4) ? tv : 0;
                                    // Edges of face1 within 0.001 of the point are not tested, so
                                    // a point on or near an edge counts as inside; for the rest a
                                    // negative 2D cross value means outside.
                                    float   sweight = point.Distance(face1.Vertexs[t].Point, face1.Vertexs[tv].Point);
                                    if(sweight > 0.001f) {
                                        Vertex  v2  = face1.Vertexs[tv];
                                        Vertex  v3  = face1.Vertexs[t];
                                        float   px  = v3.Point.X;
                                        float   py  = v3.Point.Y;
                                        sweight = (float)((v2.Point.X - px) * (point.Y - py) - (v2.Point.Y - py) * (point.X - px));
                                        if(sweight < 0) {
                                            inside  = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if(inside) {
                                // The first inside point fills slot 0; a later one fills slot 1
                                // only when it differs from slot 0 in XY.
                                if(p == 0) {
                                    linePoints[0]    = point;
                                    p                = 1;
                                } else {
                                    v0                  = linePoints[0] - point;
                                    if(v0.IsNearXY(0.001f) == false) {
                                        linePoints[1]   = point;
                                        ++p;
                                    }
                                }
                            }
                        }
                    }
                }
                // The swap is local to this call and makes the second pass test face1's edges
                // against face2; the loop ends after two passes or once two points are found.
                face0   = face1;
                face1   = face2;
                face2   = face0;
                if(++h >= 2) break;
            }
            return p == 2? true: false;
        }
        /// <summary>
        /// Starts the range at the first vertex and includes the rest; with no vertices the result
        /// is the range from new RangeF().
        /// </summary>
        public RangeF GetRange() {
            RangeF      range;
            {
                Vertex  vertex;
                bool    sw      = false;
                range           = new RangeF();
                foreach (var v1 in vertexs) {
                    vertex  = v1;
                    if(sw) {
                        range.Include(vertex.Point);
                    } else {
                        range.Reset(vertex.Point);
                        sw      = true;
                    }
                }
            }
            GC.KeepAlive(this);
            return range;
        }
        /// <summary>
        /// X and Y span the smallest to largest vertex coordinates, and Z is ignored; with no
        /// vertices both corners keep their freshly constructed values.
        /// </summary>
        public RectangleF GetRangeXY() {
            RectangleF  range;
            {
                Vertex  vertex;
                bool    sw      = false;
                PointF     minimize, maximize;
                minimize        = new PointF();
                maximize        = new PointF();
                foreach (var v1 in vertexs) {
                    vertex  = v1;
                    if(sw) {
                        minimize.Minimize(vertex.Point);
                        maximize.Maximize(vertex.Point);
                    } else {
                        minimize    = vertex.Point;
                        maximize    = vertex.Point;
                        sw          = true;
                    }
                }
                range   = new RectangleF {
                    X      = minimize.X,
                    Y      = minimize.Y,
                    Width  = maximize.X - minimize.X,
                    Height = maximize.Y - minimize.Y
                };
            }
            GC.KeepAlive(this);
            return range;
        }
        /// <summary>
        /// Shifts only vertex points; a translation leaves directions unchanged, so normals are not
        /// touched.
        /// </summary>
        public void Move(PointF vector) {
            foreach (var v1 in vertexs) {
				v1.Point += vector;
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Multiplies both points and normals by mat; the normals are not rescaled to unit length
        /// afterwards.
        /// </summary>
        public void Rotate(Matrix mat) {
            foreach (var v1 in vertexs) {
				v1.Point *= mat;
            }
            foreach(Face f in faces) {
                f.Normal    *= mat;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Applies the same per-axis Reverse to every vertex point and every face normal.
        /// </summary>
        public void Reverse(bool x, bool y, bool z) {
            foreach (var v in vertexs) {
                v.Point.Reverse(x, y, z);
            }
            foreach (Face v in faces) {
                v.Normal.Reverse(x, y, z);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Scales vertex points only; normals and face lists are left as they are.
        /// </summary>
        public void Scale(double scale) {
            float   s;
            foreach (var v1 in vertexs) {
                s = (float)scale;
				v1.Point *= s;
            }

            GC.KeepAlive(this);
        }
        /// <summary>mesh *= m: the mesh itself is changed and returned.</summary>
        public static Mesh operator *(Mesh mesh, Matrix mat) { mesh.op_MultiplicationAssignment(mat); return mesh; }
        /// <summary>
        /// The scalar form calls Scale, so only vertex points change, and the same mesh is
        /// returned.
        /// </summary>
        public static Mesh operator *(Mesh mesh, double s) { mesh.op_MultiplicationAssignment(s); return mesh; }
        /// <summary>
        /// Compound operator methods, called by name (ordinary methods: with the special-name flag a
        /// current compiler reads them from the assembly as operators, which may not be called by name).
        /// </summary>
        public void op_MultiplicationAssignment(double s) {
            Scale(s);
        }
        public void op_MultiplicationAssignment(Matrix mat) {
            Rotate(mat);
        }
        public void op_AdditionAssignment(PointF p) {
            Move(p);
        }
        /// <summary>
        /// Copies vertices in order, writing each source vertex's index with its position so faces
        /// can be rebuilt by index through AddSafeFace; this overwrites the source's index fields,
        /// and line_sw is not carried over.
        /// </summary>
        public Mesh Clone() {
            Mesh    mesh    = new Mesh();
            int index = 0;
            foreach (var v in vertexs) {
                mesh.AddVertex(v.Point);
                v.index = index;
                ++index;
            }
            foreach (var v in faces) {
                var     n = v.Normal;
                ushort  flags = v.Edges;
                Vertex[]vs = v.Vertexs;
                // The masks 0x1111, 0x2222, 0x4444 and 0x8888 together cover all sixteen bits, and
                // each shift pair clears only bits outside its mask, so the edge flags reach the
                // copy unchanged.
                mesh.AddSafeFace((short)vs[0].index, (short)vs[1].index, (short)vs[2].index, (short)vs[3].index, (ushort)((((flags >> 2) << 2) & 0x4444) | (((flags >> 1) << 1) & 0x2222) | (((flags >> 3) << 3) & 0x8888) | (flags & 0x1111)), n);
            }
            GC.KeepAlive(this);
            return mesh;
        }
    }
}
