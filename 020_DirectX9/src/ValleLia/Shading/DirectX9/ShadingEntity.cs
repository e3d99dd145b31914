/*
 * Collects shading geometry into per-kind lists of native vertex and index buffers for a Direct3D
 * 9 device, merging new geometry into stored items where it can. Each Add or AddBillboard overload
 * first drops input that has no vertices or no primitives. It then tries a Combine method, which
 * appends the vertices and offset indices to a stored item with the same colour and alpha type
 * while the total stays within MaxVertexCount, and allocates a new item, creating its list on
 * first use, only when no such item exists. Text is first turned into triangle face items by
 * TextToFaceItems, which triangulates glyphs through the device and lays them along the text
 * item's axis vectors. Add(ShadingItem) also widens SimpleHitTestRange and records which triangle
 * runs belong to which measure point info, for FindMeasurePointInfo to look up.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
namespace ValleLia.Shading.DirectX9
{
    public partial class ShadingEntity : ValleLia.Shading.ShadingEntity, IDisposable
    {
        /// <summary>
        /// Supplies the ShadingPanel and the glyph triangulation used by TextToFaceItems; it is set
        /// once in the constructor.
        /// </summary>
        private Device device;
        /// <summary>
        /// Each list below stays null until the first item of its kind is added, so the Has...
        /// properties and IsRenderPerforated treat null as "nothing of this kind".
        /// </summary>
        private System.Collections.Generic.List<ShadingEntity.Item> items;
        private System.Collections.Generic.List<ShadingEntity.LineItem> lineItems;
        private System.Collections.Generic.List<ShadingEntity.FaceItem> faceItems;
        private System.Collections.Generic.List<ShadingEntity.BillboardLineItem> billboardLineItems;
        private System.Collections.Generic.List<ShadingEntity.BillboardFaceItem> billboardFaceItems;
        private System.Collections.Generic.List<ShadingEntity.TextureItem> textureItems;
        private System.Collections.Generic.List<ShadingEntity.DrillItem> drillItems;
        /// <summary>
        /// Caps the vertices held by one item. Merges and text chunks stop at this limit, and since
        /// it is below the short range, a vertex count can be cast to short as an index offset
        /// without overflow.
        /// </summary>
        private const int MaxVertexCount = 10000;
        /// <summary>
        /// Widened by every vertex of each accepted ShadingItem, merged or not. It is seeded from a
        /// first vertex only when the items list is created while the range is empty, so a range
        /// set beforehand from outside is kept and extended.
        /// </summary>
        public RangeF SimpleHitTestRange;

        public ShadingEntity(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Exposes the live list rather than a copy; it is null until the first item has been
        /// added.
        /// </summary>
        public System.Collections.Generic.List<ShadingEntity.Item> Items => this.items;

        public System.Collections.Generic.List<ShadingEntity.LineItem> LineItems => this.lineItems;

        public System.Collections.Generic.List<ShadingEntity.FaceItem> FaceItems => this.faceItems;

        public System.Collections.Generic.List<ShadingEntity.BillboardLineItem> BillboardLineItems => this.billboardLineItems;

        public System.Collections.Generic.List<ShadingEntity.BillboardFaceItem> BillboardFaceItems => this.billboardFaceItems;

        public System.Collections.Generic.List<ShadingEntity.TextureItem> TextureItems => this.textureItems;

        public System.Collections.Generic.List<ShadingEntity.DrillItem> DrillItems => this.drillItems;

        /// <summary>
        /// True once any ShadingItem has been stored; the list is created lazily and nothing here
        /// clears it again.
        /// </summary>
        public override bool HasItem => this.items != null;

        public override bool HasTextureItem => this.textureItems != null;

        public override bool HasDrillItem => this.drillItems != null;

        public override ShadingPanel ShadingPanel => this.device.ShadingPanel;

        /// <summary>
        /// Text becomes face items first, so each resulting chunk goes through the same filtering
        /// and merging as a face item added directly.
        /// </summary>
        public override void Add(ShadingTextItem shadingTextItem)
        {
            foreach (ShadingFaceItem shadingFaceItem in this.TextToFaceItems(shadingTextItem))
                this.Add(shadingFaceItem);
        }

        /// <summary>
        /// Ignores items with no vertices or no triangles. Otherwise it tries to merge into a
        /// stored face item with the same colour and alpha type, and stores a new item only when
        /// that fails.
        /// </summary>
        public override unsafe void Add(ShadingFaceItem shadingFaceItem)
        {
            if (shadingFaceItem.VertexCount <= 0 || shadingFaceItem.Count <= 0)
                return;
            if (!this.Combine(shadingFaceItem))
            {
                ShadingEntity.FaceItem faceItem = new ShadingEntity.FaceItem();
                faceItem.Color = shadingFaceItem.Color;
                faceItem.AlphaType = shadingFaceItem.AlphaType;
                faceItem.Vertices = this.CreateHeap(shadingFaceItem.Vertices);
                faceItem.VertexCount = shadingFaceItem.VertexCount;
                // Zero is passed as the index offset because this item's vertices start its own
                // buffer; Combine passes the stored vertex count instead.
                faceItem.Indices = this.CreateHeap(shadingFaceItem.Indices, (short)0);
                faceItem.Count = shadingFaceItem.Count;
                if (this.faceItems == null)
                    this.faceItems = new System.Collections.Generic.List<ShadingEntity.FaceItem>();
                this.faceItems.Add(faceItem);
            }
        }

        /// <summary>
        /// Same pattern as the face overload, but for lines; Count is the number of lines, two
        /// indices each, as Combine relies on.
        /// </summary>
        public override unsafe void Add(ShadingLineItem shadingLineItem)
        {
            if (shadingLineItem.VertexCount <= 0 || shadingLineItem.Count <= 0)
                return;
            if (!this.Combine(shadingLineItem))
            {
                ShadingEntity.LineItem lineItem = new ShadingEntity.LineItem();
                lineItem.Color = shadingLineItem.Color;
                lineItem.AlphaType = shadingLineItem.AlphaType;
                lineItem.Vertices = this.CreateHeap(shadingLineItem.Vertices);
                lineItem.VertexCount = shadingLineItem.VertexCount;
                lineItem.Indices = this.CreateHeap(shadingLineItem.Indices, (short)0);
                lineItem.Count = shadingLineItem.Count;
                if (this.lineItems == null)
                    this.lineItems = new System.Collections.Generic.List<ShadingEntity.LineItem>();
                this.lineItems.Add(lineItem);
            }
        }

        public override unsafe void Add(ShadingItem shadingItem)
        {
            // && binds tighter than ||, so this returns when there are no vertices, when there are
            // neither triangles nor lines, or when Combine merged the item, in which case Combine
            // has already widened SimpleHitTestRange.
            if (shadingItem.VertexCount <= 0 || shadingItem.TriangleCount <= 0 && shadingItem.LineCount <= 0 || this.Combine(shadingItem))
                return;

            ShadingEntity.Item item = new ShadingEntity.Item();
            item.Color = shadingItem.Color;
            item.AlphaType = shadingItem.AlphaType;
            // The new info covers triangles 0 to TriangleCount - 1 of this item; later merges
            // append entries with higher start indices, which FindMeasurePointInfo searches.
            if (shadingItem.MeasurePointInfo != null)
            {
                ShadingEntity.MeasurePointInfo measurePointInfo = new ShadingEntity.MeasurePointInfo()
                {
                    ShadingMeasurePointInfo = shadingItem.MeasurePointInfo,
                    StartIndex = 0,
                    Count = shadingItem.TriangleCount
                };
                item.MeasurePointInfos = new System.Collections.Generic.List<ShadingEntity.MeasurePointInfo>();
                item.MeasurePointInfos.Add(measurePointInfo);
            }

            item.Vertices = this.CreateHeap(shadingItem.Vertices);
            item.VertexCount = shadingItem.VertexCount;
            // Index buffers are made only for the primitive kinds that are present, so an item
            // with only lines keeps a null TriangleIndices, which Combine checks before appending.
            if (shadingItem.TriangleCount > 0)
            {
                item.TriangleIndices = this.CreateHeap(shadingItem.TriangleIndices, (short)0);
                item.TriangleCount = shadingItem.TriangleCount;
            }

            if (shadingItem.LineCount > 0)
            {
                item.LineIndices = this.CreateHeap(shadingItem.LineIndices, (short)0);
                item.LineCount = shadingItem.LineCount;
            }

            if (this.items == null)
            {
                this.items = new System.Collections.Generic.List<ShadingEntity.Item>();
                // Seeding with the first vertex makes the range start at real geometry instead of
                // growing from an empty state; this happens only when the list is first created.
                if (this.SimpleHitTestRange.IsEmpty)
                {
                    POSITION_NORMAL vertex = shadingItem.Vertices[0];
                    this.SimpleHitTestRange.Reset(new PointF(vertex.x, vertex.y, vertex.z));
                }
            }

            // Runs even right after seeding; including the seed vertex again changes nothing.
            foreach (POSITION_NORMAL vertex in shadingItem.Vertices)
            {
                PointF point = new PointF(vertex.x, vertex.y, vertex.z);
                this.SimpleHitTestRange.Include(point);
            }

            this.items.Add(item);
        }

        /// <summary>
        /// Every chunk keeps the same anchor point and plane list, and because planes are given,
        /// none of the chunks is merged with other billboards.
        /// </summary>
        public override void AddBillboard(ShadingTextItem shadingTextItem, ValleLia.Math.Point point, System.Collections.Generic.List<BillboardPlane> planes)
        {
            foreach (ShadingFaceItem shadingFaceItem in this.TextToFaceItems(shadingTextItem))
                this.AddBillboard(shadingFaceItem, point, planes);
        }

        public override void AddBillboard(ShadingTextItem shadingTextItem, ValleLia.Math.Point point)
        {
            foreach (ShadingFaceItem shadingFaceItem in this.TextToFaceItems(shadingTextItem))
                this.AddBillboard(shadingFaceItem, point);
        }

        /// <summary>
        /// Billboards with a plane list are never combined: each call stores its own item. The list
        /// object itself is stored, so later changes the caller makes to it are seen by the item.
        /// </summary>
        public override unsafe void AddBillboard(ShadingFaceItem shadingFaceItem, ValleLia.Math.Point point, System.Collections.Generic.List<BillboardPlane> planes)
        {
            if (shadingFaceItem.VertexCount <= 0 || shadingFaceItem.Count <= 0)
                return;
            ShadingEntity.BillboardFaceItem billboardFaceItem = new ShadingEntity.BillboardFaceItem();
            billboardFaceItem.Color = shadingFaceItem.Color;
            billboardFaceItem.AlphaType = shadingFaceItem.AlphaType;
            billboardFaceItem.Vertices = this.CreateHeap(shadingFaceItem.Vertices);
            billboardFaceItem.VertexCount = shadingFaceItem.VertexCount;
            billboardFaceItem.Indices = this.CreateHeap(shadingFaceItem.Indices, (short)0);
            billboardFaceItem.Count = shadingFaceItem.Count;
            // The anchor is stored as PointF; CombineBillboard rounds later anchors to float the
            // same way before comparing, so equal anchors match.
            billboardFaceItem.Point = (ValleLia.Math.PointF)point;
            billboardFaceItem.BillboardPlanes = planes;
            if (this.billboardFaceItems == null)
                this.billboardFaceItems = new System.Collections.Generic.List<ShadingEntity.BillboardFaceItem>();
            this.billboardFaceItems.Add(billboardFaceItem);
        }

        /// <summary>
        /// Without planes, a face billboard can merge into an earlier plane-less one with the same
        /// colour, alpha type and anchor.
        /// </summary>
        public override unsafe void AddBillboard(ShadingFaceItem shadingFaceItem, ValleLia.Math.Point point)
        {
            if (shadingFaceItem.VertexCount <= 0 || shadingFaceItem.Count <= 0 || this.CombineBillboard(shadingFaceItem, point))
                return;
            ShadingEntity.BillboardFaceItem billboardFaceItem = new ShadingEntity.BillboardFaceItem();
            billboardFaceItem.Color = shadingFaceItem.Color;
            billboardFaceItem.AlphaType = shadingFaceItem.AlphaType;
            billboardFaceItem.Vertices = this.CreateHeap(shadingFaceItem.Vertices);
            billboardFaceItem.VertexCount = shadingFaceItem.VertexCount;
            billboardFaceItem.Indices = this.CreateHeap(shadingFaceItem.Indices, (short)0);
            billboardFaceItem.Count = shadingFaceItem.Count;
            billboardFaceItem.Point = (ValleLia.Math.PointF)point;
            if (this.billboardFaceItems == null)
                this.billboardFaceItems = new System.Collections.Generic.List<ShadingEntity.BillboardFaceItem>();
            this.billboardFaceItems.Add(billboardFaceItem);
        }

        /// <summary>
        /// Line counterpart of the face overload with planes: never merged, and it keeps the planes
        /// list.
        /// </summary>
        public override unsafe void AddBillboard(ShadingLineItem shadingLineItem, ValleLia.Math.Point point, System.Collections.Generic.List<BillboardPlane> planes)
        {
            if (shadingLineItem.VertexCount <= 0 || shadingLineItem.Count <= 0)
                return;
            ShadingEntity.BillboardLineItem billboardLineItem = new ShadingEntity.BillboardLineItem();
            billboardLineItem.Color = shadingLineItem.Color;
            billboardLineItem.AlphaType = shadingLineItem.AlphaType;
            billboardLineItem.Vertices = this.CreateHeap(shadingLineItem.Vertices);
            billboardLineItem.VertexCount = shadingLineItem.VertexCount;
            billboardLineItem.Indices = this.CreateHeap(shadingLineItem.Indices, (short)0);
            billboardLineItem.Count = shadingLineItem.Count;
            billboardLineItem.Point = (ValleLia.Math.PointF)point;
            billboardLineItem.BillboardPlanes = planes;
            if (this.billboardLineItems == null)
                this.billboardLineItems = new System.Collections.Generic.List<ShadingEntity.BillboardLineItem>();
            this.billboardLineItems.Add(billboardLineItem);
        }

        /// <summary>
        /// Line counterpart of the plane-less face overload: it merges through CombineBillboard
        /// when it can.
        /// </summary>
        public override unsafe void AddBillboard(ShadingLineItem shadingLineItem, ValleLia.Math.Point point)
        {
            if (shadingLineItem.VertexCount <= 0 || shadingLineItem.Count <= 0 || this.CombineBillboard(shadingLineItem, point))
                return;
            ShadingEntity.BillboardLineItem billboardLineItem = new ShadingEntity.BillboardLineItem();
            billboardLineItem.Color = shadingLineItem.Color;
            billboardLineItem.AlphaType = shadingLineItem.AlphaType;
            billboardLineItem.Vertices = this.CreateHeap(shadingLineItem.Vertices);
            billboardLineItem.VertexCount = shadingLineItem.VertexCount;
            billboardLineItem.Indices = this.CreateHeap(shadingLineItem.Indices, (short)0);
            billboardLineItem.Count = shadingLineItem.Count;
            billboardLineItem.Point = (ValleLia.Math.PointF)point;
            if (this.billboardLineItems == null)
                this.billboardLineItems = new System.Collections.Generic.List<ShadingEntity.BillboardLineItem>();
            this.billboardLineItems.Add(billboardLineItem);
        }

        /// <summary>
        /// Reports whether any drill item lies ahead along vector from position. For each drill,
        /// the offset CenterPoint + basePoint - position is passed with vector to Point.Valvavan. A
        /// result of zero or more counts as a hit when it is within distance, or at any size when
        /// distance is zero, which removes the upper limit. Example: with distance 5, results -1, 7
        /// and 3 return true at the third drill; with distance 0 the 7 would already hit.
        /// </summary>
        public override bool IsRenderPerforated(ValleLia.Math.Point basePoint, ValleLia.Math.Point position, ValleLia.Math.Point vector, double distance)
        {
            // The field is read once into a local so the null test and the loop use the same list.
            System.Collections.Generic.List<ShadingEntity.DrillItem> drillItems = this.drillItems;
            if (drillItems == null)
                return false;
            foreach (ShadingEntity.DrillItem drillItem in drillItems)
            {
                ValleLia.Math.Point point = drillItem.CenterPoint + basePoint - position;
                double projection = ValleLia.Math.Point.Valvavan(vector, point);
                if (projection >= 0.0 && (projection <= distance || distance == 0.0))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Appends the incoming face item to the first stored face item with the same colour and
        /// alpha type that still has room. Incoming items with MaxVertexCount or more vertices are
        /// never merged. Example: 6000 stored plus 3000 incoming gives 9000, so they merge with
        /// startIndex 6000; 5000 incoming would give 11000, and the next candidate is tried.
        /// </summary>
        private unsafe bool Combine(ShadingFaceItem shadingFaceItem)
        {
            if (this.faceItems != null && shadingFaceItem.VertexCount < ShadingEntity.MaxVertexCount)
            {
                foreach (ShadingEntity.FaceItem faceItem in this.faceItems)
                {
                    // The first match in list order absorbs the data; an item near the limit is
                    // skipped, and the incoming geometry is never split across items.
                    if (faceItem.Color == shadingFaceItem.Color && faceItem.AlphaType == shadingFaceItem.AlphaType && shadingFaceItem.VertexCount + faceItem.VertexCount <= ShadingEntity.MaxVertexCount)
                    {
                        // Read before VertexCount grows: the new vertices land after the existing
                        // ones, so the incoming indices must be offset by this value.
                        short startIndex = (short)faceItem.VertexCount;
                        // The old pointer is kept so it goes to Module1.free only after CreateHeap
                        // has built the replacement from it; freeing it first would hand
                        // CreateHeap a released buffer.
                        POSITION_ONLY* vertices1 = faceItem.Vertices;
                        // Built from the existing VertexCount entries and the incoming vertices;
                        // VertexCount is raised only afterwards, so the call sees the old count.
                        faceItem.Vertices = this.CreateHeap(faceItem.Vertices, faceItem.VertexCount, shadingFaceItem.Vertices);
                        faceItem.VertexCount += shadingFaceItem.VertexCount;
                        Module1.free((void*)vertices1);
                        // Three indices per triangle, computed before Count increases so that only
                        // the existing indices are counted.
                        int count1 = faceItem.Count * 3;
                        short* indices1 = faceItem.Indices;
                        faceItem.Indices = this.CreateHeap(faceItem.Indices, count1, shadingFaceItem.Indices, startIndex);
                        faceItem.Count += shadingFaceItem.Count;
                        Module1.free((void*)indices1);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same merge as the face version, for lines.
        /// </summary>
        private unsafe bool Combine(ShadingLineItem shadingLineItem)
        {
            if (this.lineItems != null && shadingLineItem.VertexCount < ShadingEntity.MaxVertexCount)
            {
                foreach (ShadingEntity.LineItem lineItem in this.lineItems)
                {
                    if (lineItem.Color == shadingLineItem.Color && lineItem.AlphaType == shadingLineItem.AlphaType && shadingLineItem.VertexCount + lineItem.VertexCount <= ShadingEntity.MaxVertexCount)
                    {
                        short startIndex = (short)lineItem.VertexCount;
                        POSITION_ONLY* vertices1 = lineItem.Vertices;
                        lineItem.Vertices = this.CreateHeap(lineItem.Vertices, lineItem.VertexCount, shadingLineItem.Vertices);
                        lineItem.VertexCount += shadingLineItem.VertexCount;
                        Module1.free((void*)vertices1);
                        // Two indices per line, computed before Count grows.
                        int count1 = lineItem.Count * 2;
                        short* indices1 = lineItem.Indices;
                        lineItem.Indices = this.CreateHeap(lineItem.Indices, count1, shadingLineItem.Indices, startIndex);
                        lineItem.Count += shadingLineItem.Count;
                        Module1.free((void*)indices1);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Merges a ShadingItem into the first stored item with the same colour and alpha type
        /// whose combined vertex count stays within MaxVertexCount. Vertices are appended and widen
        /// SimpleHitTestRange. Triangle and line indices are each appended, or created with the
        /// offset when the stored item had none of that kind.
        /// </summary>
        private unsafe bool Combine(ShadingItem shadingItem)
        {
            if (this.items != null && shadingItem.VertexCount < ShadingEntity.MaxVertexCount)
            {
                foreach (ShadingEntity.Item obj in this.items)
                {
                    if (obj.Color == shadingItem.Color && obj.AlphaType == shadingItem.AlphaType && shadingItem.VertexCount + obj.VertexCount <= ShadingEntity.MaxVertexCount)
                    {
                        short startIndex = (short)obj.VertexCount;
                        POSITION_NORMAL* vertices1 = obj.Vertices;
                        obj.Vertices = this.CreateHeap(obj.Vertices, obj.VertexCount, shadingItem.Vertices);
                        obj.VertexCount += shadingItem.VertexCount;
                        Module1.free((void*)vertices1);

                        // The range is widened here because Add returns straight after a
                        // successful merge and skips its own include loop.
                        foreach (POSITION_NORMAL vertex in shadingItem.Vertices)
                        {
                            PointF point = new PointF(vertex.x, vertex.y, vertex.z);
                            this.SimpleHitTestRange.Include(point);
                        }

                        if (shadingItem.TriangleCount > 0)
                        {
                            // StartIndex is the stored triangle count before this merge, so the
                            // new info covers exactly the appended triangles. Example: 4 stored
                            // triangles plus 6 incoming gives StartIndex 4, Count 6.
                            if (shadingItem.MeasurePointInfo != null)
                            {
                                ShadingEntity.MeasurePointInfo measurePointInfo = new ShadingEntity.MeasurePointInfo()
                                {
                                    ShadingMeasurePointInfo = shadingItem.MeasurePointInfo,
                                    StartIndex = obj.TriangleCount,
                                    Count = shadingItem.TriangleCount
                                };
                                if (obj.MeasurePointInfos == null)
                                    obj.MeasurePointInfos = new System.Collections.Generic.List<ShadingEntity.MeasurePointInfo>();
                                obj.MeasurePointInfos.Add(measurePointInfo);
                            }

                            // A stored item may hold only lines, so its triangle buffer can be
                            // null; then a buffer is made from the incoming indices alone, still
                            // offset by startIndex because the vertices were already appended.
                            short* triangleIndices = obj.TriangleIndices;
                            if (triangleIndices != null)
                            {
                                int count = obj.TriangleCount * 3;
                                short* indices1 = obj.TriangleIndices;
                                // triangleIndices and indices1 hold the same pointer, and it is
                                // freed only after the replacement exists.
                                obj.TriangleIndices = this.CreateHeap(indices1, count, shadingItem.TriangleIndices, startIndex);
                                obj.TriangleCount += shadingItem.TriangleCount;
                                Module1.free((void*)triangleIndices);
                            }
                            else
                            {
                                obj.TriangleIndices = this.CreateHeap(shadingItem.TriangleIndices, startIndex);
                                obj.TriangleCount = shadingItem.TriangleCount;
                            }
                        }

                        if (shadingItem.LineCount > 0)
                        {
                            // Same append-or-create logic for line indices, two per line.
                            short* lineIndices = obj.LineIndices;
                            if (lineIndices != null)
                            {
                                int count = obj.LineCount * 2;
                                short* lineIndices1 = obj.LineIndices;
                                obj.LineIndices = this.CreateHeap(lineIndices1, count, shadingItem.LineIndices, startIndex);
                                obj.LineCount += shadingItem.LineCount;
                                Module1.free((void*)lineIndices);
                            }
                            else
                            {
                                obj.LineIndices = this.CreateHeap(shadingItem.LineIndices, startIndex);
                                obj.LineCount = shadingItem.LineCount;
                            }
                        }

                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Merges a plane-less face billboard only into a stored billboard that has no planes, the
        /// same colour and alpha type, room for the vertices and an identical anchor. The incoming
        /// coordinates are rounded to float before comparing, because stored anchors were converted
        /// to PointF when added.
        /// </summary>
        private unsafe bool CombineBillboard(ShadingFaceItem shadingFaceItem, ValleLia.Math.Point point)
        {
            if (this.billboardFaceItems != null && shadingFaceItem.VertexCount < ShadingEntity.MaxVertexCount)
            {
                foreach (ShadingEntity.BillboardFaceItem billboardFaceItem in this.billboardFaceItems)
                {
                    if (billboardFaceItem.BillboardPlanes == null && billboardFaceItem.Color == shadingFaceItem.Color && billboardFaceItem.AlphaType == shadingFaceItem.AlphaType && shadingFaceItem.VertexCount + billboardFaceItem.VertexCount <= ShadingEntity.MaxVertexCount && (double)billboardFaceItem.Point.X == (double)(float)point.X && (double)billboardFaceItem.Point.Y == (double)(float)point.Y && (double)billboardFaceItem.Point.Z == (double)(float)point.Z)
                    {
                        short startIndex = (short)billboardFaceItem.VertexCount;
                        POSITION_ONLY* vertices1 = billboardFaceItem.Vertices;
                        billboardFaceItem.Vertices = this.CreateHeap(billboardFaceItem.Vertices, billboardFaceItem.VertexCount, shadingFaceItem.Vertices);
                        billboardFaceItem.VertexCount += shadingFaceItem.VertexCount;
                        Module1.free((void*)vertices1);
                        int count1 = billboardFaceItem.Count * 3;
                        short* indices1 = billboardFaceItem.Indices;
                        billboardFaceItem.Indices = this.CreateHeap(billboardFaceItem.Indices, count1, shadingFaceItem.Indices, startIndex);
                        billboardFaceItem.Count += shadingFaceItem.Count;
                        Module1.free((void*)indices1);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Line counterpart of the face billboard merge, with two indices per line.
        /// </summary>
        private unsafe bool CombineBillboard(ShadingLineItem shadingLineItem, ValleLia.Math.Point point)
        {
            if (this.billboardLineItems != null && shadingLineItem.VertexCount < ShadingEntity.MaxVertexCount)
            {
                foreach (ShadingEntity.BillboardLineItem billboardLineItem in this.billboardLineItems)
                {
                    if (billboardLineItem.BillboardPlanes == null && billboardLineItem.Color == shadingLineItem.Color && billboardLineItem.AlphaType == shadingLineItem.AlphaType && shadingLineItem.VertexCount + billboardLineItem.VertexCount <= ShadingEntity.MaxVertexCount && (double)billboardLineItem.Point.X == (double)(float)point.X && (double)billboardLineItem.Point.Y == (double)(float)point.Y && (double)billboardLineItem.Point.Z == (double)(float)point.Z)
                    {
                        short startIndex = (short)billboardLineItem.VertexCount;
                        POSITION_ONLY* vertices1 = billboardLineItem.Vertices;
                        billboardLineItem.Vertices = this.CreateHeap(billboardLineItem.Vertices, billboardLineItem.VertexCount, shadingLineItem.Vertices);
                        billboardLineItem.VertexCount += shadingLineItem.VertexCount;
                        Module1.free((void*)vertices1);
                        int count1 = billboardLineItem.Count * 2;
                        short* indices1 = billboardLineItem.Indices;
                        billboardLineItem.Indices = this.CreateHeap(billboardLineItem.Indices, count1, shadingLineItem.Indices, startIndex);
                        billboardLineItem.Count += shadingLineItem.Count;
                        Module1.free((void*)indices1);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the measure info whose triangle run contains index, or null when the item has
        /// none or no run matches. Runs are half-open: with StartIndex 4 and Count 6, indices 4 to
        /// 9 match and 10 does not. The first matching entry in list order wins.
        /// </summary>
        private ShadingMeasurePointInfo FindMeasurePointInfo(ShadingEntity.Item item, int index)
        {
            System.Collections.Generic.List<ShadingEntity.MeasurePointInfo> measurePointInfos = item.MeasurePointInfos;
            if (measurePointInfos == null)
                return null;
            foreach (ShadingEntity.MeasurePointInfo measurePointInfo in measurePointInfos)
            {
                int startIndex = measurePointInfo.StartIndex;
                if (index >= startIndex && index < measurePointInfo.Count + startIndex)
                    return measurePointInfo.ShadingMeasurePointInfo;
            }
            return null;
        }

        /// <summary>
        /// Turns a text item into triangle face items. Each printable character is triangulated by
        /// the device from a 1000-unit font, offset by its entry in DrawingData.Points, and mapped
        /// onto XVector and YVector scaled by the character size. The two characters tested first
        /// each become one computed triangle instead. Output is split into chunks so that no chunk
        /// grows past MaxVertexCount through merging glyphs, and null drawing data or an empty
        /// string gives an empty list.
        /// </summary>
        private System.Collections.Generic.List<ShadingFaceItem> TextToFaceItems(ShadingTextItem shadingTextItem)
        {
            System.Collections.Generic.List<ShadingFaceItem> shadingFaceItemList = new System.Collections.Generic.List<ShadingFaceItem>();
            DrawingData drawingData1 = shadingTextItem.DrawingData;
            if (drawingData1 == null)
                return shadingFaceItemList;
            if (string.IsNullOrEmpty(drawingData1.String))
            {
                return shadingFaceItemList;
            }
            string str = "";
            // The family name gets an "@" prefix for vertical text, and the fallback font keeps
            // the same prefix.
            if (shadingTextItem.Vertical)
                str = "@";
            System.Drawing.Font font = null;
            // If the requested family cannot be constructed, the exception is swallowed and a
            // fixed family is used with the same style.
            try
            {
                DrawingData drawingData2 = shadingTextItem.DrawingData;
                System.Drawing.FontStyle fontStyle = drawingData2.FontStyle;
                // Size 1000 in world units matches the division by 1000 applied to glyph offsets
                // and to the triangle corners below.
                font = new System.Drawing.Font(str + drawingData2.FamilyName, 1000f, fontStyle, System.Drawing.GraphicsUnit.World);
            }
            catch (Exception)
            {
                System.Drawing.FontStyle fontStyle = shadingTextItem.DrawingData.FontStyle;
                font = new System.Drawing.Font(str + "Microsoft Sans Serif", 1000f, fontStyle, System.Drawing.GraphicsUnit.World);
            }
            // Font metrics are in design units. baselineShift is half the gap between ascent plus
            // descent and the em height, as a fraction of the em height, and stays zero when the
            // two are equal. Example: ascent 1800, descent 400 and em 2000 give (400 - 2000 +
            // 1800) * 0.5 / 2000 = 0.05.
            int fontHeight = font.FontFamily.GetCellAscent(font.Style);
            int descent = font.FontFamily.GetCellDescent(font.Style);
            int emHeight = font.FontFamily.GetEmHeight(font.Style);
            float baselineShift = 0.0f;
            if (emHeight != descent + fontHeight)
                baselineShift = (float)((double)(descent - emHeight + fontHeight) * 0.5 / (double)emHeight);
            DrawingData drawingData3 = shadingTextItem.DrawingData;
            float charWidth;
            float charHeight;
            // With Scaling, the character size is divided by the text item's Scale; for example,
            // width 10 with Scale 2 becomes 5.
            if (drawingData3.Scaling)
            {
                float scale = shadingTextItem.Scale;
                charWidth = (float)((double)drawingData3.CharacterWidth / (double)scale);
                charHeight = (float)((double)drawingData3.CharacterHeight / (double)scale);
            }
            else
            {
                charWidth = drawingData3.CharacterWidth;
                charHeight = drawingData3.CharacterHeight;
            }
            // The current chunk. A new one is started when there is none yet or when the next
            // glyph would push it past MaxVertexCount.
            ShadingFaceItem shadingFaceItem = (ShadingFaceItem)null;
            for (int index = 0; index < shadingTextItem.DrawingData.String.Length; ++index)
            {
                if (shadingTextItem.DrawingData.String[index] != '\uF8FF' && shadingTextItem.DrawingData.String[index] != '\uF8FE')
                {
                    // Control and whitespace characters are skipped and add no geometry, though
                    // they still advance index into Points.
                    if (!char.IsControl(shadingTextItem.DrawingData.String, index) && !char.IsWhiteSpace(shadingTextItem.DrawingData.String, index))
                    {
                        ValleLia.Math.PointArray pointArray = new ValleLia.Math.PointArray();
                        System.Collections.Generic.List<short> shortList = new System.Collections.Generic.List<short>();
                        // Fills pointArray with the glyph's vertices and shortList with triangle
                        // indices into those vertices.
                        device.TextToFace(font, shadingTextItem.DrawingData.String[index], pointArray, shortList);
                        // Checked before adding, so a glyph is never split across chunks; a glyph
                        // larger than MaxVertexCount still goes whole into a fresh chunk.
                        if (shadingFaceItem == null || pointArray.Count + shadingFaceItem.VertexCount > ShadingEntity.MaxVertexCount)
                        {
                            shadingFaceItem = new ShadingFaceItem();
                            shadingFaceItem.Color = shadingTextItem.Color;
                            shadingFaceItem.AlphaType = shadingTextItem.AlphaType;
                            shadingFaceItemList.Add(shadingFaceItem);
                        }
                        // The layout offset is divided by 1000 to match the glyph geometry, and Y
                        // is negated because layout Y runs opposite to the text's Y axis.
                        float glyphX = shadingTextItem.DrawingData.Points[index].X / 1000f;
                        float glyphY = shadingTextItem.DrawingData.Points[index].Y / -1000f;
                        // Fixed offsets and baselineShift place the glyph within its cell;
                        // vertical text applies them to the swapped axes.
                        if (shadingTextItem.Vertical)
                        {
                            glyphX = (float)((double)baselineShift + 0.25999999046325684 + (double)glyphX);
                            glyphY -= 0.17f;
                        }
                        else
                        {
                            glyphX += 0.15f;
                            glyphY = (float)((double)glyphY - ((double)baselineShift + 0.8500000238418579));
                        }
                        // The chunk's vertex count before this glyph; it is added to every glyph
                        // index so the indices point at this glyph's vertices within the shared
                        // chunk.
                        int vertexCount = shadingFaceItem.VertexCount;
                        foreach (ValleLia.Math.Point point in pointArray)
                        {
                            ValleLia.Math.Point position = shadingTextItem.Point;
                            // Vertical text turns the glyph: its Y runs along XVector and its
                            // negated X runs along YVector.
                            if (shadingTextItem.Vertical)
                            {
                                ValleLia.Math.Point point1 = shadingTextItem.XVector * (((double)point.Y + (double)glyphX) * (double)charWidth);
                                position += point1;
                                ValleLia.Math.Point point2 = shadingTextItem.YVector * (((double)glyphY - (double)point.X) * (double)charHeight);
                                position += point2;
                            }
                            else
                            {
                                ValleLia.Math.Point point3 = shadingTextItem.XVector * (((double)point.X + (double)glyphX) * (double)charWidth);
                                position += point3;
                                ValleLia.Math.Point point4 = shadingTextItem.YVector * (((double)point.Y + (double)glyphY) * (double)charHeight);
                                position += point4;
                            }
                            shadingFaceItem.AddVertex(position);
                        }
                        // Steps over whole triples only; with 7 indices it builds triangles from
                        // entries 0-2 and 3-5 and ignores the last entry.
                        for (int index1 = 0; index1 < shortList.Count - 2; index1 += 3)
                        {
                            short v1 = (short)((int)shortList[index1] + vertexCount);
                            short v2 = (short)((int)shortList[index1 + 1] + vertexCount);
                            short v3 = (short)((int)shortList[index1 + 1 + 1] + vertexCount);
                            shadingFaceItem.AddTriangle(v1, v2, v3);
                        }
                    }
                }
                else
                {
                    // Each special character adds one triangle of three vertices, so a new chunk
                    // is needed when fewer than three vertex slots remain.
                    if (shadingFaceItem == null || shadingFaceItem.VertexCount + 3 > ShadingEntity.MaxVertexCount)
                    {
                        shadingFaceItem = new ShadingFaceItem();
                        shadingFaceItem.Color = shadingTextItem.Color;
                        shadingFaceItem.AlphaType = shadingTextItem.AlphaType;
                        shadingFaceItemList.Add(shadingFaceItem);
                    }
                    // The triangle spans a 1600 by 600 cell in the same 1000-unit space, centred
                    // on Points plus half of Ranges; italic moves one corner by a third of the
                    // height, 200 units.
                    System.Drawing.SizeF CellSize = new System.Drawing.SizeF(1600f, 600f);
                    float italicLean = 0.0f;
                    if (shadingTextItem.DrawingData.FontStyle.HasFlag(System.Drawing.FontStyle.Italic))
                        italicLean = CellSize.Height / 3f;
                    float centreX = (float)((double)shadingTextItem.DrawingData.Points[index].X + (double)shadingTextItem.DrawingData.Ranges[index].Width * 0.5);
                    float centreY = (float)((double)shadingTextItem.DrawingData.Points[index].Y + (double)shadingTextItem.DrawingData.Ranges[index].Height * 0.5);
                    System.Drawing.PointF[] pointFArray = new System.Drawing.PointF[3];
                    // Vertical text swaps which cell dimension runs along each axis. The two
                    // characters differ in which side holds the lone corner, giving mirrored
                    // triangles.
                    if (shadingTextItem.Vertical)
                    {
                        if (shadingTextItem.DrawingData.String[index] == '\uF8FF')
                        {
                            float corner0Y = (float)((double)CellSize.Width * 0.5 + (double)centreY + (double)italicLean);
                            pointFArray[0] = new System.Drawing.PointF((float)((double)CellSize.Height * 0.5 + (double)centreX), corner0Y);
                            float corner1Y = (float)((double)CellSize.Width * 0.5 + (double)centreY);
                            pointFArray[1] = new System.Drawing.PointF((float)((double)centreX - (double)CellSize.Height * 0.5), corner1Y);
                            float corner2Y = (float)((double)centreY - (double)CellSize.Width * 0.5);
                            pointFArray[2] = new System.Drawing.PointF((float)((double)centreX - (double)CellSize.Height * 0.5), corner2Y);
                        }
                        else
                        {
                            float corner0Y = (float)((double)centreY - (double)CellSize.Width * 0.5 + (double)italicLean);
                            pointFArray[0] = new System.Drawing.PointF((float)((double)CellSize.Height * 0.5 + (double)centreX), corner0Y);
                            float corner1Y = (float)((double)centreY - (double)CellSize.Width * 0.5);
                            pointFArray[1] = new System.Drawing.PointF((float)((double)centreX - (double)CellSize.Height * 0.5), corner1Y);
                            float corner2Y = (float)((double)CellSize.Width * 0.5 + (double)centreY);
                            pointFArray[2] = new System.Drawing.PointF((float)((double)centreX - (double)CellSize.Height * 0.5), corner2Y);
                        }
                    }
                    else if (shadingTextItem.DrawingData.String[index] == '\uF8FF')
                    {
                        // With centre (0,0) and no italic the corners are (-800,300), (800,300)
                        // and (800,-300), the last one shifted by italicLean.
                        float corner0Y = (float)((double)CellSize.Height * 0.5 + (double)centreY);
                        pointFArray[0] = new System.Drawing.PointF((float)((double)centreX - (double)CellSize.Width * 0.5), corner0Y);
                        float corner1Y = (float)((double)CellSize.Height * 0.5 + (double)centreY);
                        pointFArray[1] = new System.Drawing.PointF((float)((double)CellSize.Width * 0.5 + (double)centreX), corner1Y);
                        float corner2Y = (float)((double)centreY - (double)CellSize.Height * 0.5);
                        pointFArray[2] = new System.Drawing.PointF((float)((double)CellSize.Width * 0.5 + (double)centreX + (double)italicLean), corner2Y);
                    }
                    else
                    {
                        // The other character mirrors this: (800,300), (-800,300) and (-800,-300),
                        // with the last one shifted by italicLean.
                        float corner0Y = (float)((double)CellSize.Height * 0.5 + (double)centreY);
                        pointFArray[0] = new System.Drawing.PointF((float)((double)CellSize.Width * 0.5 + (double)centreX), corner0Y);
                        float corner1Y = (float)((double)CellSize.Height * 0.5 + (double)centreY);
                        pointFArray[1] = new System.Drawing.PointF((float)((double)centreX - (double)CellSize.Width * 0.5), corner1Y);
                        float corner2Y = (float)((double)centreY - (double)CellSize.Height * 0.5);
                        pointFArray[2] = new System.Drawing.PointF((float)((double)centreX - (double)CellSize.Width * 0.5 + (double)italicLean), corner2Y);
                    }
                    // Read before the three vertices are added, so the triangle refers to exactly
                    // those vertices.
                    short startIndex = (short)shadingFaceItem.VertexCount;
                    for (int index1 = 0; index1 < 3; ++index1)
                    {
                        ValleLia.Math.Point position = shadingTextItem.Point;
                        // Same mapping as the glyph path: X / 1000 times charWidth along XVector,
                        // Y / -1000 times charHeight along YVector. Example: corner (800,300) with
                        // both sizes 5 gives 4 along XVector and -1.5 along YVector.
                        ValleLia.Math.Point point1 = shadingTextItem.XVector * ((double)pointFArray[index1].X / 1000.0 * (double)charWidth);
                        position += point1;
                        ValleLia.Math.Point point2 = shadingTextItem.YVector * ((double)pointFArray[index1].Y / -1000.0 * (double)charHeight);
                        position += point2;
                        shadingFaceItem.AddVertex(position);
                    }
                    shadingFaceItem.AddTriangle(startIndex, (short)((int)startIndex + 1), (short)((int)startIndex + 2));
                }
            }
            return shadingFaceItemList;
        }

        /// <summary>
        /// ReleaseResources runs only when disposing is true; a call with false does nothing here.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.ReleaseResources();
        }

        /// <summary>
        /// Runs cleanup through the virtual overload with disposing true, then suppresses
        /// finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize((object)this);
        }

        /// <summary>
        /// Ties a measure point info to the half-open run of triangles from StartIndex to
        /// StartIndex + Count inside one Item.
        /// </summary>
        public class MeasurePointInfo
        {
            public int StartIndex;
            public int Count;
            public ShadingMeasurePointInfo ShadingMeasurePointInfo;
        }

        /// <summary>
        /// A merged batch of shaded geometry sharing one colour and alpha type. Vertices holds
        /// VertexCount entries; TriangleIndices holds three per triangle and LineIndices two per
        /// line, each null when that kind is absent.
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
            public System.Collections.Generic.List<ShadingEntity.MeasurePointInfo> MeasurePointInfos;
        }

        /// <summary>
        /// Line batch: Indices holds two entries for each of the Count lines.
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
        /// Triangle batch: Indices holds three entries for each of the Count triangles.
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
        /// Textured batch with its own texture pointer; unlike the other batches it carries no
        /// colour.
        /// </summary>
        public class TextureItem
        {
            public ShadingSettings.AlphaTypes AlphaType;
            public bool HideBack;
            public unsafe POSITION_TEXTURE* Vertices;
            public unsafe short* Indices;
            public int VertexCount;
            public int Count;
            public unsafe IDirect3DTexture9* Texture;
        }

        /// <summary>
        /// Drill geometry together with CenterPoint, the point that IsRenderPerforated measures
        /// from.
        /// </summary>
        public class DrillItem
        {
            public ValleLia.Math.PointF CenterPoint;
            public uint Color;
            public ShadingSettings.AlphaTypes AlphaType;
            public unsafe POSITION_NORMAL* Vertices;
            public unsafe short* TriangleIndices;
            public int VertexCount;
            public int TriangleCount;
        }

        /// <summary>
        /// A face batch tied to an anchor Point; a non-null BillboardPlanes keeps it out of merges.
        /// </summary>
        public class BillboardFaceItem : ShadingEntity.FaceItem
        {
            public ValleLia.Math.PointF Point;
            public System.Collections.Generic.List<BillboardPlane> BillboardPlanes;
        }

        /// <summary>
        /// Line batch tied to an anchor Point; a non-null BillboardPlanes keeps it out of merges.
        /// </summary>
        public class BillboardLineItem : ShadingEntity.LineItem
        {
            public ValleLia.Math.PointF Point;
            public System.Collections.Generic.List<BillboardPlane> BillboardPlanes;
        }
    }
}
