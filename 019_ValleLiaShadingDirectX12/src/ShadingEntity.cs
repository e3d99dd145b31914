/*
 * Collects drawable geometry for a DirectX 12 shading view in separate lists by kind: shaded items
 * with normals, plain lines, plain faces, billboard lines and faces tied to an anchor point,
 * textured items and drill items. The geometry Add overloads store the caller's vertex and index
 * arrays as native buffers made by CreateHeap. Before that, they try a Combine or CombineBillboard
 * overload, which appends the new piece to an existing entry of the same color and alpha type, so
 * many small pieces end up in a few buffers. Text is first split into face items by
 * TextToFaceItems and then takes the same face or billboard path. Shaded items also widen
 * SimpleHitTestRange and record which triangle runs belong to which measure point, for
 * FindMeasurePointInfo to look up. Dispose(true) hands cleanup to ReleaseItems.
 */
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using FontStyle = System.Drawing.FontStyle;

namespace ValleLia.Shading.DirectX12
{
    public partial class ShadingEntity : Shading.ShadingEntity, IDisposable
    {
        /// <summary>
        /// Marks a run of triangles inside one Item that belongs to a single
        /// ShadingMeasurePointInfo. StartIndex and Count count triangles, not index-buffer slots,
        /// because Add and Combine set them from TriangleCount values.
        /// </summary>
        public class MeasurePointInfo
        {
            public int StartIndex;
            public int Count;
            public ShadingMeasurePointInfo ShadingMeasurePointInfo;
        }

        /// <summary>
        /// Shaded geometry of one color and alpha type: vertices with normals, triangle indices
        /// (three shorts per triangle) and line indices (two shorts per line), as Combine reads
        /// TriangleCount * 3 and LineCount * 2 entries. An index buffer is only created once a
        /// stored piece has that kind of primitive; until then it keeps its default null.
        /// </summary>
        public class Item
        {
            public uint Color;
            public ShadingSettings.AlphaTypes AlphaType;
            public unsafe POSITION_NORMAL* Vertices;
            public unsafe short* TriangleIndices;
            public unsafe short* LineIndices;
            public int VertexCount;
            public int TriangleCount;
            public int LineCount;
            /// <summary>
            /// Stays null until a piece that carries a measure point is stored. Entries are added
            /// in merge order, so their triangle runs do not overlap and their StartIndex values
            /// rise.
            /// </summary>
            public List<MeasurePointInfo> MeasurePointInfos;
        }

        /// <summary>
        /// Count is the number of line segments, and Indices holds two entries per segment,
        /// matching the Count * 2 read when merging.
        /// </summary>
        public class LineItem
        {
            public uint Color;
            public ShadingSettings.AlphaTypes AlphaType;
            public unsafe POSITION_ONLY* Vertices;
            public unsafe short* Indices;
            public int VertexCount;
            public int Count;
        }
        /// <summary>
        /// Count is the number of triangles, and Indices holds three entries per triangle, matching
        /// the Count * 3 read when merging.
        /// </summary>
        public class FaceItem
        {
            public uint Color;
            public ShadingSettings.AlphaTypes AlphaType;
            public unsafe POSITION_ONLY* Vertices;
            public unsafe short* Indices;
            public int VertexCount;
            public int Count;
        }
        /// <summary>
        /// Pairs textured vertices and their index buffer with a Direct3D 12 resource pointer.
        /// AlphaType is kept, but there is no color field.
        /// </summary>
        public class TextureItem
        {
            public ShadingSettings.AlphaTypes AlphaType;
            public unsafe POSITION_TEXTURE* Vertices;
            public unsafe short* Indices;
            public int VertexCount;
            public int Count;
            public unsafe ID3D12Resource* Resource;
        }
        /// <summary>
        /// CenterPoint is the point IsRenderPerforated measures against. The triangles are stored
        /// like those of Item, but without line indices.
        /// </summary>
        public class DrillItem
        {
            public PointF CenterPoint;
            public uint Color;
            public ShadingSettings.AlphaTypes AlphaType;
            public unsafe POSITION_NORMAL* Vertices;
            public unsafe short* TriangleIndices;
            public int VertexCount;
            public int TriangleCount;
        }
        /// <summary>
        /// A face entry drawn relative to the anchor Point. BillboardPlanes is set only by the
        /// overloads that take planes, and only entries whose planes are null accept merged pieces.
        /// </summary>
        public class BillboardFaceItem : FaceItem
        {
            public PointF Point;
            public List<BillboardPlane> BillboardPlanes;
        }
        /// <summary>
        /// The line counterpart of BillboardFaceItem, with the same merge rule: only entries
        /// without planes and with an equal anchor accept more lines.
        /// </summary>
        public class BillboardLineItem : LineItem
        {
            public PointF Point;
            public List<BillboardPlane> BillboardPlanes;
        }
        /// <summary>
        /// Source of ShadingPanel; the entity holds no panel of its own.
        /// </summary>
        private Device device;
        /// <summary>
        /// Each list below stays null until the first entry of its kind is stored, which is what
        /// the Has properties test.
        /// </summary>
        private List<Item> items;
        private List<LineItem> lineItems;
        private List<FaceItem> faceItems;
        private List<BillboardLineItem> billboardLineItems;
        private List<BillboardFaceItem> billboardFaceItems;
        private List<TextureItem> textureItems;
        private List<DrillItem> drillItems;
        /// <summary>
        /// Caps the vertices per merged buffer and per text face item. The cap keeps offset indices
        /// within short range, since 10000 is well below short.MaxValue of 32767.
        /// </summary>
        private const int MaxVertexCount = 10000;

        public ShadingEntity(Device device)
        {
            this.device = device;
        }
        public List<Item> Items => items;
        public List<LineItem> LineItems => lineItems;
        public List<FaceItem> FaceItems => faceItems;
        public List<BillboardLineItem> BillboardLineItems => billboardLineItems;
        public List<BillboardFaceItem> BillboardFaceItems => billboardFaceItems;
        public List<TextureItem> TextureItems => textureItems;
        public List<DrillItem> DrillItems => drillItems;
        /// <summary>
        /// Bounds every vertex passed to Add(ShadingItem), whether the piece became a new item or
        /// was merged. Faces, lines and billboards do not widen it.
        /// </summary>
        public RangeF SimpleHitTestRange;

        public override ShadingPanel ShadingPanel => device.ShadingPanel;

        /// <summary>
        /// These test only whether the list exists, not how many entries it holds.
        /// </summary>
        public override bool HasItem => items != null;
        public override bool HasTextureItem => textureItems != null;
        public override bool HasDrillItem => drillItems != null;

        /// <summary>
        /// Each face item produced from the text goes through Add, so it may be merged into an
        /// existing face entry with the same color and alpha type.
        /// </summary>
        public override void Add(ShadingTextItem shadingTextItem)
        {
            foreach (ShadingFaceItem shadingFaceItem in TextToFaceItems(shadingTextItem))
            {
                Add(shadingFaceItem);
            }
        }
        /// <summary>
        /// Pieces with no vertices or no triangles are dropped. Only when Combine finds no entry
        /// with room is a new FaceItem made with its own buffers.
        /// </summary>
        public override unsafe void Add(ShadingFaceItem shadingFaceItem)
        {
            if (shadingFaceItem.VertexCount > 0 && shadingFaceItem.Count > 0)
            {
                if (!Combine(shadingFaceItem))
                {
                    FaceItem faceItem = new FaceItem();

                    faceItem.Color = shadingFaceItem.Color;
                    faceItem.AlphaType = shadingFaceItem.AlphaType;
                    faceItem.Vertices = CreateHeap(shadingFaceItem.Vertices);
                    faceItem.VertexCount = shadingFaceItem.VertexCount;
                    // The second argument is the vertex offset added to every index, the same slot
                    // Combine fills with the old vertex count. A new entry's vertices start at
                    // position 0 of its own buffer, so the indices keep their values.
                    faceItem.Indices = CreateHeap(shadingFaceItem.Indices, 0);
                    faceItem.Count = shadingFaceItem.Count;

                    if (faceItems == null)
                    {
                        faceItems = new List<FaceItem>();
                    }

                    faceItems.Add(faceItem);
                }
            }
        }
        /// <summary>
        /// Same rules as the face overload, for line segments: empty pieces are dropped, and a new
        /// entry is made only when Combine cannot merge.
        /// </summary>
        public override unsafe void Add(ShadingLineItem shadingLineItem)
        {
            if (shadingLineItem.VertexCount > 0 && shadingLineItem.Count > 0)
            {
                if (!Combine(shadingLineItem))
                {
                    LineItem lineItem = new LineItem();

                    lineItem.Color = shadingLineItem.Color;
                    lineItem.AlphaType = shadingLineItem.AlphaType;
                    lineItem.Vertices = CreateHeap(shadingLineItem.Vertices);
                    lineItem.VertexCount = shadingLineItem.VertexCount;
                    // Offset 0 for the same reason as in the face overload: the entry's own vertex
                    // buffer starts with these vertices.
                    lineItem.Indices = CreateHeap(shadingLineItem.Indices, 0);
                    lineItem.Count = shadingLineItem.Count;

                    if (lineItems == null)
                    {
                        lineItems = new List<LineItem>();
                    }

                    lineItems.Add(lineItem);
                }
            }
        }
        /// <summary>
        /// Every face item made from the text becomes its own billboard entry that carries the
        /// planes, so none of them is merged.
        /// </summary>
        public override void AddBillboard(ShadingTextItem shadingTextItem, Point point, List<BillboardPlane> planes)
        {
            foreach (ShadingFaceItem shadingFaceItem in TextToFaceItems(shadingTextItem))
            {
                AddBillboard(shadingFaceItem, point, planes);
            }
        }
        /// <summary>
        /// Without planes, each face item from the text may merge into an existing billboard entry
        /// at the same anchor.
        /// </summary>
        public override void AddBillboard(ShadingTextItem shadingTextItem, Point point)
        {
            foreach (ShadingFaceItem shadingFaceItem in TextToFaceItems(shadingTextItem))
            {
                AddBillboard(shadingFaceItem, point);
            }
        }
        /// <summary>
        /// This overload never calls CombineBillboard. The planes list is stored as a reference, so
        /// all face items from one text share the same list object.
        /// </summary>
        public override unsafe void AddBillboard(ShadingFaceItem shadingFaceItem, Point point, List<BillboardPlane> planes)
        {
            if (shadingFaceItem.VertexCount > 0 && shadingFaceItem.Count > 0)
            {
                BillboardFaceItem faceItem = new BillboardFaceItem();

                faceItem.Color = shadingFaceItem.Color;
                faceItem.AlphaType = shadingFaceItem.AlphaType;
                faceItem.Vertices = CreateHeap(shadingFaceItem.Vertices);
                faceItem.VertexCount = shadingFaceItem.VertexCount;
                faceItem.Indices = CreateHeap(shadingFaceItem.Indices, 0);
                faceItem.Count = shadingFaceItem.Count;
                faceItem.Point = (PointF)point;
                faceItem.BillboardPlanes = planes;

                if (billboardFaceItems == null)
                {
                    billboardFaceItems = new List<BillboardFaceItem>();
                }

                billboardFaceItems.Add(faceItem);
            }
        }
        /// <summary>
        /// A piece may be merged only into an entry that has no planes, the same color and alpha
        /// type, and an anchor equal to point after conversion to float.
        /// </summary>
        public override unsafe void AddBillboard(ShadingFaceItem shadingFaceItem, Point point)
        {
            if (shadingFaceItem.VertexCount > 0 && shadingFaceItem.Count > 0)
            {
                if (!CombineBillboard(shadingFaceItem, point))
                {
                    BillboardFaceItem faceItem = new BillboardFaceItem();

                    faceItem.Color = shadingFaceItem.Color;
                    faceItem.AlphaType = shadingFaceItem.AlphaType;
                    faceItem.Vertices = CreateHeap(shadingFaceItem.Vertices);
                    faceItem.VertexCount = shadingFaceItem.VertexCount;
                    faceItem.Indices = CreateHeap(shadingFaceItem.Indices, 0);
                    faceItem.Count = shadingFaceItem.Count;
                    faceItem.Point = (PointF)point;

                    if (billboardFaceItems == null)
                    {
                        billboardFaceItems = new List<BillboardFaceItem>();
                    }

                    billboardFaceItems.Add(faceItem);
                }
            }
        }
        /// <summary>
        /// The line version of the planes overload: it always adds a separate entry and keeps a
        /// reference to planes.
        /// </summary>
        public override unsafe void AddBillboard(ShadingLineItem shadingLineItem, Point point, List<BillboardPlane> planes)
        {
            if (shadingLineItem.VertexCount > 0 && shadingLineItem.Count > 0)
            {
                BillboardLineItem lineItem = new BillboardLineItem();

                lineItem.Color = shadingLineItem.Color;
                lineItem.AlphaType = shadingLineItem.AlphaType;
                lineItem.Vertices = CreateHeap(shadingLineItem.Vertices);
                lineItem.VertexCount = shadingLineItem.VertexCount;
                lineItem.Indices = CreateHeap(shadingLineItem.Indices, 0);
                lineItem.Count = shadingLineItem.Count;
                lineItem.Point = (PointF)point;
                lineItem.BillboardPlanes = planes;

                if (billboardLineItems == null)
                {
                    billboardLineItems = new List<BillboardLineItem>();
                }

                billboardLineItems.Add(lineItem);
            }
        }
        /// <summary>
        /// Merges, like the face overload, only with a plane-less entry at the same float anchor.
        /// </summary>
        public override unsafe void AddBillboard(ShadingLineItem shadingLineItem, Point point)
        {
            if (shadingLineItem.VertexCount > 0 && shadingLineItem.Count > 0)
            {
                if (!CombineBillboard(shadingLineItem, point))
                {
                    BillboardLineItem lineItem = new BillboardLineItem();

                    lineItem.Color = shadingLineItem.Color;
                    lineItem.AlphaType = shadingLineItem.AlphaType;
                    lineItem.Vertices = CreateHeap(shadingLineItem.Vertices);
                    lineItem.VertexCount = shadingLineItem.VertexCount;
                    lineItem.Indices = CreateHeap(shadingLineItem.Indices, 0);
                    lineItem.Count = shadingLineItem.Count;
                    lineItem.Point = (PointF)point;

                    if (billboardLineItems == null)
                    {
                        billboardLineItems = new List<BillboardLineItem>();
                    }

                    billboardLineItems.Add(lineItem);
                }
            }
        }
        /// <summary>
        /// Needs vertices and at least one triangle or line, and it builds a new Item only when
        /// Combine did not absorb the piece. A measure point on a new item covers triangles 0 to
        /// TriangleCount - 1; with no triangles its run is empty.
        /// </summary>
        public override unsafe void Add(ShadingItem shadingItem)
        {
            if (shadingItem.VertexCount > 0 && (shadingItem.TriangleCount > 0 || shadingItem.LineCount > 0) && !Combine(shadingItem))
            {
                Item item = new Item();

                item.Color = shadingItem.Color;
                item.AlphaType = shadingItem.AlphaType;
                if (shadingItem.MeasurePointInfo != null)
                {
                    MeasurePointInfo measurePointInfo = new MeasurePointInfo();

                    measurePointInfo.ShadingMeasurePointInfo = shadingItem.MeasurePointInfo;
                    measurePointInfo.StartIndex = 0;
                    measurePointInfo.Count = shadingItem.TriangleCount;
                    item.MeasurePointInfos = new List<MeasurePointInfo>();
                    item.MeasurePointInfos.Add(measurePointInfo);
                }
                item.Vertices = CreateHeap(shadingItem.Vertices);
                item.VertexCount = shadingItem.VertexCount;
                // Only primitive kinds with a positive count get an index buffer, so an item built
                // from lines alone keeps null TriangleIndices until Combine adds triangles.
                if (shadingItem.TriangleCount > 0)
                {
                    item.TriangleIndices = CreateHeap(shadingItem.TriangleIndices, 0);
                    item.TriangleCount = shadingItem.TriangleCount;
                }
                if (shadingItem.LineCount > 0)
                {
                    item.LineIndices = CreateHeap(shadingItem.LineIndices, 0);
                    item.LineCount = shadingItem.LineCount;
                }
                // The first shaded item seeds SimpleHitTestRange with its first vertex, if the
                // range is still empty, so that the Include calls below widen from a real point.
                if (items == null)
                {
                    items = new List<Item>();

                    if (this.SimpleHitTestRange.IsEmpty)
                    {
                        this.SimpleHitTestRange.Reset(new PointF(shadingItem.Vertices[0].x, shadingItem.Vertices[0].y, shadingItem.Vertices[0].z));
                    }
                }

                // Every vertex of the new piece widens the range. Merged pieces do this inside
                // Combine instead, so on both paths each vertex is included exactly once.
                foreach (POSITION_NORMAL position in shadingItem.Vertices)
                {
                    PointF p = new PointF(position.x, position.y, position.z);

                    this.SimpleHitTestRange.Include(p);
                }

                items.Add(item);
            }
        }

        /// <summary>
        /// Returns true as soon as one drill item qualifies. The drill center is shifted by
        /// basePoint - position, d comes from Point.Valvavan of vector and that point, and d must
        /// be non-negative and at most distance. A distance of 0 removes the upper limit. With no
        /// drill items the result is false.
        /// </summary>
        public override unsafe bool IsRenderPerforated(Point basePoint, Point position, Point vector, double distance)
        {
            // Reads the field once, so the null test and the loop use the same list reference.
            List<DrillItem> drillItems = this.drillItems;
            Point p;
            double d;
            if (drillItems != null)
            {
                foreach (DrillItem drillItem in drillItems)
                {
                    p = drillItem.CenterPoint + basePoint - position;
                    d = Point.Valvavan(vector, p);
                    // Example with distance 5: d = 3 passes, while d = 6 and d = -1 fail. With
                    // distance 0, d = 6 also passes.
                    if (0 <= d && (d <= distance || distance == 0))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Merges the piece into the first face entry that has the same color and alpha type and
        /// still has room. The new vertices are appended after the old ones, and the new indices
        /// are shifted by the old vertex count so they still point at their own vertices. Returns
        /// false when there is no list, when the piece alone reaches MaxVertexCount, or when no
        /// matching entry has room.
        /// </summary>
        private unsafe bool Combine(ShadingFaceItem shadingFaceItem)
        {
            if (faceItems != null && shadingFaceItem.VertexCount < MaxVertexCount)
            {
                foreach (FaceItem faceItem in faceItems)
                {
                    if (faceItem.Color == shadingFaceItem.Color && faceItem.AlphaType == shadingFaceItem.AlphaType)
                    {
                        int basisTriangleVertexCount = faceItem.VertexCount;
                        // Example: an entry with 4000 vertices and 1200 triangles receives 500
                        // vertices and 100 triangles. 4500 ≤ 10000, so incoming index 0 becomes
                        // 4000, the first 3600 old indices are kept, and Count becomes 1300. An
                        // entry that is too full is skipped and the search goes on.
                        if (shadingFaceItem.VertexCount + basisTriangleVertexCount <= MaxVertexCount)
                        {
                            // The short cast cannot overflow, because this branch runs only when
                            // the combined count is at most 10000.
                            short basisTriangleVertexIndex = (short)faceItem.VertexCount;

                            // The old pointer is kept so it can be freed after CreateHeap has
                            // built the larger buffer from it. Freeing it first would leave
                            // CreateHeap reading released memory.
                            POSITION_ONLY* old1 = faceItem.Vertices;
                            faceItem.Vertices = CreateHeap(faceItem.Vertices, basisTriangleVertexCount, shadingFaceItem.Vertices);
                            int vertexCount1 = faceItem.VertexCount;

                            // VertexCount is raised only after the old value has served as both
                            // the copy length and the index offset.
                            faceItem.VertexCount = shadingFaceItem.VertexCount + vertexCount1;
                            free(old1);
                            short* old2 = faceItem.Indices;
                            // The old index count is Count * 3 because Count counts triangles.
                            int indexCount2 = faceItem.Count * 3;
                            short* indices2 = faceItem.Indices;
                            faceItem.Indices = CreateHeap(indices2, indexCount2, shadingFaceItem.Indices, basisTriangleVertexIndex);
                            int triangleCount2 = faceItem.Count;

                            faceItem.Count = shadingFaceItem.Count + triangleCount2;
                            free(old2);

                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// The line-segment version of the face merge, with the same matching rule and the same
        /// vertex cap.
        /// </summary>
        private unsafe bool Combine(ShadingLineItem shadingLineItem)
        {
            if (lineItems != null && shadingLineItem.VertexCount < MaxVertexCount)
            {
                foreach (LineItem lineItem in lineItems)
                {
                    if (lineItem.Color == shadingLineItem.Color && lineItem.AlphaType == shadingLineItem.AlphaType)
                    {
                        int basisTriangleVertexCount = lineItem.VertexCount;
                        if (shadingLineItem.VertexCount + basisTriangleVertexCount <= MaxVertexCount)
                        {
                            short basisTriangleVertexIndex = (short)lineItem.VertexCount;

                            POSITION_ONLY* old1 = lineItem.Vertices;
                            lineItem.Vertices = CreateHeap(lineItem.Vertices, basisTriangleVertexCount, shadingLineItem.Vertices);
                            int vertexCount1 = lineItem.VertexCount;

                            lineItem.VertexCount = shadingLineItem.VertexCount + vertexCount1;
                            free(old1);
                            short* old2 = lineItem.Indices;
                            // Two indices per segment, so the old index count is Count * 2.
                            int indexCount2 = lineItem.Count * 2;
                            short* indices2 = lineItem.Indices;
                            // The new segment indices are shifted by the old vertex count, just as
                            // triangle indices are in the face merge.
                            lineItem.Indices = CreateHeap(indices2, indexCount2, shadingLineItem.Indices, basisTriangleVertexIndex);
                            int triangleCount2 = lineItem.Count;

                            lineItem.Count = shadingLineItem.Count + triangleCount2;
                            free(old2);

                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Applies the same matching rule and cap as the face merge. It also widens
        /// SimpleHitTestRange, records the piece's measure point, and handles items that so far
        /// lack a triangle or line buffer.
        /// </summary>
        private unsafe bool Combine(ShadingItem shadingItem)
        {
            if (items != null && shadingItem.VertexCount < MaxVertexCount)
            {
                foreach (Item item in items)
                {
                    if (item.Color == shadingItem.Color && item.AlphaType == shadingItem.AlphaType)
                    {
                        int basisTriangleVertexCount = item.VertexCount;

                        if (shadingItem.VertexCount + basisTriangleVertexCount <= MaxVertexCount)
                        {
                            short basisTriangleVertexIndex = (short)item.VertexCount;

                            POSITION_NORMAL* old1 = item.Vertices;
                            item.Vertices = CreateHeap(item.Vertices, basisTriangleVertexCount, shadingItem.Vertices);
                            int vertexCount1 = item.VertexCount;

                            item.VertexCount = shadingItem.VertexCount + vertexCount1;
                            free(old1);

                            // Merged shaded pieces widen the hit-test range here, because Add
                            // returns without reaching its own Include loop when Combine succeeds.
                            foreach (POSITION_NORMAL position in shadingItem.Vertices)
                            {
                                PointF p = new PointF(position.x, position.y, position.z);

                                this.SimpleHitTestRange.Include(p);
                            }

                            if (shadingItem.TriangleCount > 0)
                            {
                                // A measure point is recorded only for pieces with triangles.
                                // Example: the item already holds 1200 triangles and the piece
                                // adds 100, so the new run is 1200 to 1299.
                                if (shadingItem.MeasurePointInfo != null)
                                {
                                    MeasurePointInfo measurePointInfo = new MeasurePointInfo();

                                    measurePointInfo.ShadingMeasurePointInfo = shadingItem.MeasurePointInfo;
                                    // Must read TriangleCount before it is raised further down;
                                    // otherwise the run would start after the piece's own
                                    // triangles.
                                    measurePointInfo.StartIndex = item.TriangleCount;
                                    measurePointInfo.Count = shadingItem.TriangleCount;
                                    if (item.MeasurePointInfos == null)
                                    {
                                        item.MeasurePointInfos = new List<MeasurePointInfo>();
                                    }
                                    item.MeasurePointInfos.Add(measurePointInfo);
                                }
                                // The existing item may hold only lines. In that case the piece's
                                // triangle indices become a fresh buffer, shifted by the old
                                // vertex count, with no old buffer to free.
                                if (item.TriangleIndices != null)
                                {
                                    short* old2 = item.TriangleIndices;
                                    int triangleIndexCount2 = item.TriangleCount * 3;
                                    short* triangleIndices2 = item.TriangleIndices;
                                    item.TriangleIndices = CreateHeap(triangleIndices2, triangleIndexCount2, shadingItem.TriangleIndices, basisTriangleVertexIndex);
                                    int triangleCount2 = item.TriangleCount;

                                    item.TriangleCount = shadingItem.TriangleCount + triangleCount2;
                                    free(old2);
                                }
                                else
                                {
                                    // Even though the item had no triangles, its vertices were not
                                    // empty, so the offset is still the old vertex count and not
                                    // 0.
                                    item.TriangleIndices = CreateHeap(shadingItem.TriangleIndices, basisTriangleVertexIndex);
                                    item.TriangleCount = shadingItem.TriangleCount;
                                }
                            }
                            // Line indices follow the same append-or-create pattern as the
                            // triangles, independently of whether the piece had triangles.
                            if (shadingItem.LineCount > 0)
                            {
                                if (item.LineIndices != null)
                                {
                                    short* old3 = item.LineIndices;
                                    // Two indices per line, so the old line buffer holds LineCount
                                    // * 2 entries.
                                    int lineIndexCount3 = item.LineCount * 2;
                                    short* lineIndices3 = item.LineIndices;

                                    item.LineIndices = CreateHeap(lineIndices3, lineIndexCount3, shadingItem.LineIndices, basisTriangleVertexIndex);
                                    int lineCount3 = item.LineCount;

                                    item.LineCount = shadingItem.LineCount + lineCount3;
                                    free(old3);
                                }
                                else
                                {
                                    // The offset rule is the same as for triangles: the line
                                    // indices are shifted past the item's earlier vertices.
                                    item.LineIndices = CreateHeap(shadingItem.LineIndices, basisTriangleVertexIndex);
                                    item.LineCount = shadingItem.LineCount;
                                }
                            }

                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Entries with planes are never merged into. Besides color and alpha type, the anchor must
        /// match in X, Y and Z after point is cast to float; otherwise the merge works as in
        /// Combine.
        /// </summary>
        private unsafe bool CombineBillboard(ShadingFaceItem shadingFaceItem, Point point)
        {
            if (billboardFaceItems != null && shadingFaceItem.VertexCount < MaxVertexCount)
            {
                foreach (BillboardFaceItem billboardFaceItem in billboardFaceItems)
                {
                    if (billboardFaceItem.BillboardPlanes == null && billboardFaceItem.Color == shadingFaceItem.Color && billboardFaceItem.AlphaType == shadingFaceItem.AlphaType)
                    {
                        int basisTriangleVertexCount = billboardFaceItem.VertexCount;

                        // The comparison is exact, so only anchors whose coordinates round to the
                        // same float values share an entry.
                        if (shadingFaceItem.VertexCount + basisTriangleVertexCount <= MaxVertexCount && billboardFaceItem.Point.X == (float)point.X && billboardFaceItem.Point.Y == (float)point.Y && billboardFaceItem.Point.Z == (float)point.Z)
                        {
                            short basisTriangleVertexIndex = (short)billboardFaceItem.VertexCount;

                            POSITION_ONLY* old1 = billboardFaceItem.Vertices;
                            billboardFaceItem.Vertices = CreateHeap(billboardFaceItem.Vertices, basisTriangleVertexCount, shadingFaceItem.Vertices);
                            int vertexCount1 = billboardFaceItem.VertexCount;

                            billboardFaceItem.VertexCount = shadingFaceItem.VertexCount + vertexCount1;
                            free(old1);
                            short* old2 = billboardFaceItem.Indices;
                            // The old index count is Count * 3, since billboard face entries count
                            // triangles.
                            int indexCount2 = billboardFaceItem.Count * 3;
                            short* indices2 = billboardFaceItem.Indices;
                            billboardFaceItem.Indices = CreateHeap(indices2, indexCount2, shadingFaceItem.Indices, basisTriangleVertexIndex);
                            int triangleCount2 = billboardFaceItem.Count;

                            billboardFaceItem.Count = shadingFaceItem.Count + triangleCount2;
                            free(old2);

                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// The line version of CombineBillboard: the same anchor, color and alpha matching, with
        /// two indices per segment.
        /// </summary>
        private unsafe bool CombineBillboard(ShadingLineItem shadingLineItem, Point point)
        {
            if (billboardLineItems != null && shadingLineItem.VertexCount < MaxVertexCount)
            {
                foreach (BillboardLineItem billboardLineItem in billboardLineItems)
                {
                    if (billboardLineItem.BillboardPlanes == null && billboardLineItem.Color == shadingLineItem.Color && billboardLineItem.AlphaType == shadingLineItem.AlphaType)
                    {
                        int basisTriangleVertexCount = billboardLineItem.VertexCount;

                        if (shadingLineItem.VertexCount + basisTriangleVertexCount <= MaxVertexCount && billboardLineItem.Point.X == (float)point.X && billboardLineItem.Point.Y == (float)point.Y && billboardLineItem.Point.Z == (float)point.Z)
                        {
                            short basisTriangleVertexIndex = (short)billboardLineItem.VertexCount;

                            POSITION_ONLY* old1 = billboardLineItem.Vertices;
                            billboardLineItem.Vertices = CreateHeap(billboardLineItem.Vertices, basisTriangleVertexCount, shadingLineItem.Vertices);
                            int vertexCount1 = billboardLineItem.VertexCount;

                            billboardLineItem.VertexCount = shadingLineItem.VertexCount + vertexCount1;
                            free(old1);
                            short* old2 = billboardLineItem.Indices;
                            int indexCount2 = billboardLineItem.Count * 2;
                            short* indices2 = billboardLineItem.Indices;
                            billboardLineItem.Indices = CreateHeap(indices2, indexCount2, shadingLineItem.Indices, basisTriangleVertexIndex);
                            int lineVertexCount2 = billboardLineItem.Count;

                            billboardLineItem.Count = shadingLineItem.Count + lineVertexCount2;
                            free(old2);

                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// index is a triangle number within the item. The method returns the first entry whose
        /// half-open run [StartIndex, StartIndex + Count) contains it, or null if the item has no
        /// entries or none covers the index. Example: StartIndex 1200 with Count 100 covers 1200 to
        /// 1299, but not 1300.
        /// </summary>
        private ShadingMeasurePointInfo FindMeasurePointInfo(Item item, int index)
        {
            List<MeasurePointInfo> measurePointInfos = item.MeasurePointInfos;
            if (measurePointInfos == null)
            {
                return null;
            }
            foreach (MeasurePointInfo measurePointInfo in measurePointInfos)
            {
                int startIndex = measurePointInfo.StartIndex;

                int count = measurePointInfo.Count + startIndex;
                if (index >= startIndex && index < count)
                {
                    return measurePointInfo.ShadingMeasurePointInfo;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds face geometry for text. Each visible character's glyph triangles come from
        /// Direct3D.GetFaceItem and are placed from Point along XVector and YVector. They are
        /// packed into ShadingFaceItems, and a new one is started whenever the next glyph would
        /// push the current one past MaxVertexCount. Two special code points are drawn as a single
        /// triangle instead. All returned items carry the text's color and alpha type, and a null
        /// DrawingData or an empty string gives an empty list.
        /// </summary>
        private List<ShadingFaceItem> TextToFaceItems(ShadingTextItem shadingTextItem)
        {
            List<ShadingFaceItem> shadingFaceItems = new List<ShadingFaceItem>();

            if (shadingTextItem.DrawingData == null)
            {
                return shadingFaceItems;
            }
            if (string.IsNullOrEmpty(shadingTextItem.DrawingData.String))
            {
                return shadingFaceItems;
            }

            DrawingData drawingData = shadingTextItem.DrawingData;
            // FontStyle is read as System.Drawing.FontStyle flags, and only Bold and Italic are
            // taken from it.
            FontStyle fontStyle = (FontStyle)drawingData.FontStyle;
            string familyName = drawingData.FamilyName;
            bool bold = fontStyle.HasFlag(FontStyle.Bold);
            bool italic = ((FontStyle)shadingTextItem.DrawingData.FontStyle).HasFlag(FontStyle.Italic);
            bool vertical = shadingTextItem.Vertical;
            DrawingData drawingData1 = shadingTextItem.DrawingData;
            float characterWidth;
            float characterHeight;

            // With Scaling, the character size is divided by Scale; for example, a width of 2 with
            // a Scale of 4 gives 0.5.
            if (drawingData1.Scaling)
            {
                float num = shadingTextItem.Scale;
                characterWidth = (float)((double)drawingData1.CharacterWidth / (double)num);
                characterHeight = (float)((double)drawingData1.CharacterHeight / (double)num);
            }
            else
            {
                characterWidth = drawingData1.CharacterWidth;
                characterHeight = drawingData1.CharacterHeight;
            }
            ShadingFaceItem shadingFaceItem = null;
            for (int i = 0; i < shadingTextItem.DrawingData.String.Length; i++)
            {
                // The two listed code points take the single-triangle path below. Every other
                // character takes the glyph path.
                if (shadingTextItem.DrawingData.String[i] != 63743 && shadingTextItem.DrawingData.String[i] != 63742)
                {
                    // Control and whitespace characters add no geometry. Later characters keep
                    // their place because each position is read from Points[i] by its own index.
                    if (!char.IsControl(shadingTextItem.DrawingData.String, i) && !char.IsWhiteSpace(shadingTextItem.DrawingData.String, i))
                    {
                        Direct3D.FaceItem faceItem = Direct3D.GetFaceItem(familyName, bold, italic, vertical, shadingTextItem.DrawingData.String[i]);

                        // A glyph is never split across containers: if its vertices would push the
                        // current one past MaxVertexCount, a fresh ShadingFaceItem takes the whole
                        // glyph.
                        if (shadingFaceItem == null || shadingFaceItem.VertexCount + faceItem.Vertices.Count > MaxVertexCount)
                        {
                            shadingFaceItem = new ShadingFaceItem();
                            shadingFaceItem.Color = shadingTextItem.Color;
                            shadingFaceItem.AlphaType = shadingTextItem.AlphaType;
                            shadingFaceItems.Add(shadingFaceItem);
                        }

                        // Points are in thousandths, and Y is negated. For example, X 2500 and Y
                        // 1000 become 2.5 and -1.0.
                        float textLinePositionX = (float)shadingTextItem.DrawingData.Points[i].X / 1000.0f;
                        float textLinePositionY = (float)shadingTextItem.DrawingData.Points[i].Y / -1000.0f;
                        // This is the vertex count before the glyph's vertices are appended, which
                        // is the offset for the glyph's indices.
                        int vertexIndexes = shadingFaceItem.VertexCount;

                        foreach (ValleLia.Math.Point vertex in faceItem.Vertices)
                        {
                            // Example: a glyph vertex (0.2, 0.3) with character width 2, height 3
                            // and the positions above gives x = (0.2 + 2.5) * 2 = 5.4 and y =
                            // (-1.0 - 0.3) * 3 = -3.9. The vertex lands at Point + XVector * 5.4 +
                            // YVector * -3.9.
                            double x = (vertex.X + textLinePositionX) * characterWidth;
                            double y = (textLinePositionY - vertex.Y) * characterHeight;
                            ValleLia.Math.Point offset;
                            ValleLia.Math.Point point = shadingTextItem.Point;

                            if (shadingTextItem.Vertical)
                            {
                                offset = shadingTextItem.XVector * x;
                                point += offset;
                                offset = shadingTextItem.YVector * y;
                                point += offset;
                            }
                            else
                            {
                                offset = shadingTextItem.XVector * x;
                                point += offset;
                                offset = shadingTextItem.YVector * y;
                                point += offset;
                            }
                            shadingFaceItem.AddVertex(point);
                        }

                        // Only complete triples are read. With 7 indices, triangles start at 0 and
                        // 3, and the last index is ignored.
                        for (int i1 = 0; i1 < faceItem.Indices.Count - 2; i1 += 3)
                        {
                            int index1 = faceItem.Indices[i1 + 0];
                            int index2 = faceItem.Indices[i1 + 1];
                            int index3 = faceItem.Indices[i1 + 2];

                            // The glyph's local indices are shifted by the container's earlier
                            // vertex count, so they address the vertices just appended.
                            shadingFaceItem.AddTriangle((short)(index1 + vertexIndexes), (short)(index2 + vertexIndexes), (short)(index3 + vertexIndexes));
                        }
                    }
                }
                else
                {
                    // The triangle needs three vertices, so a new container is started if those
                    // would pass MaxVertexCount.
                    if (shadingFaceItem == null || shadingFaceItem.VertexCount + 3 > MaxVertexCount)
                    {
                        shadingFaceItem = new ShadingFaceItem();
                        shadingFaceItem.Color = shadingTextItem.Color;
                        shadingFaceItem.AlphaType = shadingTextItem.AlphaType;
                        shadingFaceItems.Add(shadingFaceItem);
                    }

                    // The triangle is centered on the character's box: Points[i] plus half the
                    // width and half the height of Ranges[i], in the same thousandth units.
                    double width = shadingTextItem.DrawingData.Ranges[i].Width * 0.5;
                    float positionX = (float)(shadingTextItem.DrawingData.Points[i].X + width);
                    double height = shadingTextItem.DrawingData.Ranges[i].Height * 0.5;
                    float positionY = (float)(shadingTextItem.DrawingData.Points[i].Y + height);
                    // The triangle spans a 1600 by 600 box in those units. Italic moves one corner
                    // by a third of the height (200) to slant it.
                    System.Drawing.SizeF size = new System.Drawing.SizeF(1600.0f, 600.0f);
                    float d = 0;

                    if (((FontStyle)shadingTextItem.DrawingData.FontStyle).HasFlag(FontStyle.Italic))
                    {
                        d = size.Height / 3.0f;
                    }

                    System.Drawing.PointF[] offsets = new System.Drawing.PointF[3];

                    // Vertical swaps the box's sides, so the triangle spans 600 along X and 1600
                    // along Y. The two code points are mirror images of each other along Y.
                    if (shadingTextItem.Vertical)
                    {
                        if (shadingTextItem.DrawingData.String[i] == 63743)
                        {
                            offsets[0] = new System.Drawing.PointF(positionX + size.Height * 0.5f, positionY + size.Width * 0.5f + d);
                            offsets[1] = new System.Drawing.PointF(positionX - size.Height * 0.5f, positionY + size.Width * 0.5f);
                            offsets[2] = new System.Drawing.PointF(positionX - size.Height * 0.5f, positionY - size.Width * 0.5f);
                        }
                        else
                        {
                            offsets[0] = new System.Drawing.PointF(positionX + size.Height * 0.5f, positionY - size.Width * 0.5f + d);
                            offsets[1] = new System.Drawing.PointF(positionX - size.Height * 0.5f, positionY - size.Width * 0.5f);
                            offsets[2] = new System.Drawing.PointF(positionX - size.Height * 0.5f, positionY + size.Width * 0.5f);
                        }
                    }
                    else
                    {
                        // Horizontal, with center (cx, cy): the 63743 case gives (cx - 800, cy +
                        // 300), (cx + 800, cy + 300) and (cx + 800 + d, cy - 300). The other code
                        // point mirrors this in X.
                        if (shadingTextItem.DrawingData.String[i] == 63743)
                        {
                            offsets[0] = new System.Drawing.PointF(positionX - size.Width * 0.5f, positionY + size.Height * 0.5f);
                            offsets[1] = new System.Drawing.PointF(positionX + size.Width * 0.5f, positionY + size.Height * 0.5f);
                            offsets[2] = new System.Drawing.PointF(positionX + size.Width * 0.5f + d, positionY - size.Height * 0.5f);
                        }
                        else
                        {
                            offsets[0] = new System.Drawing.PointF(positionX + size.Width * 0.5f, positionY + size.Height * 0.5f);
                            offsets[1] = new System.Drawing.PointF(positionX - size.Width * 0.5f, positionY + size.Height * 0.5f);
                            offsets[2] = new System.Drawing.PointF(positionX - size.Width * 0.5f + d, positionY - size.Height * 0.5f);
                        }
                    }

                    // Index of the first of the three vertices added below.
                    short vertexIndex = (short)shadingFaceItem.VertexCount;

                    for (int i1 = 0; i1 < 3; i1++)
                    {
                        ValleLia.Math.Point point = shadingTextItem.Point;
                        // Uses the same conversion as glyph vertices: divide by 1000, negate Y,
                        // scale by the character size, then step from Point along XVector and
                        // YVector.
                        ValleLia.Math.Point offset = shadingTextItem.XVector * (offsets[i1].X / 1000.0 * characterWidth);

                        point += offset;
                        offset = shadingTextItem.YVector * (offsets[i1].Y / -1000.0 * characterHeight);
                        point += offset;
                        shadingFaceItem.AddVertex(point);
                    }
                    // C# evaluates arguments left to right, so the three post-increments pass n, n
                    // + 1 and n + 2, matching the three vertices just added.
                    shadingFaceItem.AddTriangle(vertexIndex++, vertexIndex++, vertexIndex++);
                }
            }

            return shadingFaceItems;
        }
        /// <summary>
        /// Only a call with disposing true reaches ReleaseItems; with false, this method does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseItems();
            }
        }
        /// <summary>
        /// Runs the full cleanup, then tells the runtime not to finalize this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
