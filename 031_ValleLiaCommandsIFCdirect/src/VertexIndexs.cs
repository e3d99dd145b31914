/*
 * Maps exact 3D points to vertices through a three-level tree of dictionaries keyed by X, then Y,
 * then Z, with the vertex stored on the Z-level node.
 */
using ValleLia.Math;
using static ValleLia.Math.PolygonMesh;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.IFCdirect
{
    public class VertexIndexs
    {
        /// <summary>
        /// Children keyed by one coordinate: X at the root, Y one level down and Z on the next.
        /// Keys compare as exact doubles, so 1.0 and 1.0000001 are different points.
        /// </summary>
        private Dictionary<double, VertexIndexs> meshVertexs = null;
        /// <summary>
        /// Set only on Z-level nodes; it is null on the root and on the X and Y levels.
        /// </summary>
        private Vertex meshVertex = null;

        public VertexIndexs()
        {
            this.meshVertexs = new Dictionary<double, VertexIndexs>();
        }

        public void Add(Point pos, Vertex vertex)
        {
            VertexIndexs vertexIndexs0 = null, vertexIndexs1 = null, vertexIndexs2 = null;

            vertexIndexs0 = null;
            if (!this.meshVertexs.TryGetValue(pos.X, out vertexIndexs0))
            {
                vertexIndexs0 = new VertexIndexs();
                this.meshVertexs[pos.X] = vertexIndexs0;
            }

            vertexIndexs1 = null;
            if (!vertexIndexs0.meshVertexs.TryGetValue(pos.Y, out vertexIndexs1))
            {
                vertexIndexs1 = new VertexIndexs();
                vertexIndexs0.meshVertexs[pos.Y] = vertexIndexs1;
            }

            vertexIndexs2 = null;
            // An existing point keeps its first vertex; a second Add for the same coordinates does
            // not replace it.
            if (!vertexIndexs1.meshVertexs.TryGetValue(pos.Z, out vertexIndexs2))
            {
                vertexIndexs2 = new VertexIndexs();
                vertexIndexs2.meshVertex = vertex;
                vertexIndexs1.meshVertexs[pos.Z] = vertexIndexs2;
            }
            GC.KeepAlive(this);
        }

        public bool TryGetValue(Point pos, ref Vertex vertex)
        {
            VertexIndexs vertexIndexs0 = null, vertexIndexs1, vertexIndexs2;

            vertexIndexs0 = null;
            if (meshVertexs.TryGetValue(pos.X, out vertexIndexs0))
            {
                vertexIndexs1 = null;
                if (vertexIndexs0.meshVertexs.TryGetValue(pos.Y, out vertexIndexs1))
                {
                    vertexIndexs2 = null;
                    if (vertexIndexs1.meshVertexs.TryGetValue(pos.Z, out vertexIndexs2))
                    {
                        vertex = vertexIndexs2.meshVertex;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            // Any missing level gives false, with vertex set to null.
            vertex = null;
            return false;
        }

        public void Clear()
        {
            // Clearing the root alone empties the whole index.
            this.meshVertexs.Clear();

            GC.KeepAlive(this);
        }
    }
}
