using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
    /// <summary>
    /// This class is a class for DXShadingEntity buffer.
    /// </summary>
    public unsafe partial class ShadingEntityBuffer : Shading.ShadingEntityBuffer, IDisposable
    {
        /// <summary>
        /// This class is a class for ShadingEntityItem buffer.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// The color of the item.
            /// </summary>
            public uint Color;
            /// <summary>
            /// The alpha type of the item.
            /// </summary>
            public Tools.ShadingSettings.AlphaTypes AlphaType;
            /// <summary>
            /// The vertex buffer of the item.
            /// </summary>
            public ID3D12Resource* VertexBuffer;
            /// <summary>
            /// The triangle index buffer of the item.
            /// </summary>
            public ID3D12Resource* TriangleIndexBuffer;
            /// <summary>
            /// The line index buffer of the item.
            /// </summary>
            public ID3D12Resource* LineIndexBuffer;
            /// <summary>
            /// The vertex count of the item.
            /// </summary>
            public int VertexCount;
            /// <summary>
            /// The triangle count of the item.
            /// </summary>
            public int TriangleCount;
            /// <summary>
            /// The line count of the item.
            /// </summary>
            public int LineCount;
            /// <summary>
            /// The item to add.
            /// </summary>
            public List<ShadingEntity.Item> ToAdd;
        }

        /// <summary>
        /// This class is a class for DXShadingEntityLineItem buffer.
        /// </summary>
        public class LineItem
        {
            /// <summary>
            /// The color of the item.
            /// </summary>
            public uint Color;
            /// <summary>
            /// The alpha type of the item.
            /// </summary>
            public Tools.ShadingSettings.AlphaTypes AlphaType;
            /// <summary>
            /// The vertex buffer of the item.
            /// </summary>
            public ID3D12Resource* VertexBuffer;
            /// <summary>
            /// The index buffer of the item.
            /// </summary>
            public ID3D12Resource* IndexBuffer;
            /// <summary>
            /// The vertex count of the item.
            /// </summary>
            public int VertexCount;
            /// <summary>
            /// The count of the item.
            /// </summary>
            public int Count;
            /// <summary>
            /// The item to add.
            /// </summary>
            public List<ShadingEntity.LineItem> ToAdd;
        }

        /// <summary>
        /// This class is a class for DXShadingEntityFaceItem buffer.
        /// </summary>
        public class FaceItem
        {
            /// <summary>
            /// The color of the item.
            /// </summary>
            public uint Color;
            /// <summary>
            /// The alpha type of the item.
            /// </summary>
            public Tools.ShadingSettings.AlphaTypes AlphaType;
            /// <summary>
            /// The vertex buffer of the item.
            /// </summary>
            public ID3D12Resource* VertexBuffer;
            /// <summary>
            /// The triangle index buffer of the item.
            /// </summary>
            public ID3D12Resource* IndexBuffer;
            /// <summary>
            /// The vertex count of the item.
            /// </summary>
            public int VertexCount;
            /// <summary>
            /// The count of the item.
            /// </summary>
            public int Count;
            /// <summary>
            /// The item to add.
            /// </summary>
            public List<ShadingEntity.FaceItem> ToAdd;
        }

        /// <summary>
        /// This class is a class for DXShadingEntityFaceItem buffer.
        /// </summary>
        public class BillboardFaceItem : FaceItem
        {
            /// <summary>
            /// The point of the billboard.
            /// </summary>
            public PointF Point;
            /// <summary>
            /// The plane of the billboard.
            /// </summary>
            public List<BillboardPlane> BillboardPlanes;
            /// <summary>
            /// The item to add.
            /// </summary>
            public List<ShadingEntity.BillboardFaceItem> ToAdd;
        }

        /// <summary>
        /// This class is a class for DXShadingEntityLineItem buffer.
        /// </summary>
        public class BillboardLineItem : LineItem
        {
            /// <summary>
            /// The point of the billboard.
            /// </summary>
            public PointF Point;
            /// <summary>
            /// The plane of the billboard.
            /// </summary>
            public List<BillboardPlane> BillboardPlanes;
            /// <summary>
            /// The item to add.
            /// </summary>
            public List<ShadingEntity.BillboardLineItem> ToAdd;
        }

        /// <summary>
        /// Device used by the Create*Buffer steps of this partial class to upload the grouped
        /// geometry.
        /// </summary>
        private Device device;
        /// <summary>
        /// Each list stays null until its Setup step meets a source item with vertices, so readers
        /// must allow null.
        /// </summary>
        private List<Item> items;
        private List<LineItem> lineItems;
        private List<FaceItem> faceItems;
        private List<BillboardLineItem> billboardLineItems;
        private List<BillboardFaceItem> billboardFaceItems;
        /// <summary>
        /// Upper bound on vertices merged into one shared buffer. A group takes no more source
        /// items once their vertex sum would pass it, so one color can end up in several groups.
        /// </summary>
        private const int MaxVertexCount = 30000;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device">The device.</param>
        public ShadingEntityBuffer(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Returns the items.
        /// </summary>
        public List<Item> Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Returns the line items.
        /// </summary>
        public List<LineItem> LineItems
        {
            get
            {
                return lineItems;
            }
        }

        /// <summary>
        /// Returns the face items.
        /// </summary>
        public List<FaceItem> FaceItems
        {
            get
            {
                return faceItems;
            }
        }

        /// <summary>
        /// Returns the billboard line items.
        /// </summary>
        public List<BillboardLineItem> BillboardLineItems
        {
            get
            {
                return billboardLineItems;
            }
        }

        /// <summary>
        /// Returns the billboard face items.
        /// </summary>
        public List<BillboardFaceItem> BillboardFaceItems
        {
            get
            {
                return billboardFaceItems;
            }
        }

        /// <summary>
        /// Sets up the buffers.
        /// </summary>
        /// <param name="shadingEntity">The shading entity.</param>
        public override void SetupBuffer(Shading.ShadingEntity shadingEntity)
        {
            // The cast throws InvalidCastException if the entity was not built by this DirectX12
            // back end.
            ShadingEntity shadingEntityDX = (ShadingEntity)shadingEntity;
            // Each Setup call only groups the items into the lists and adds up counts. GPU buffers
            // are made later by CreateBuffer.
            this.SetupItemBuffer(shadingEntityDX);
            this.SetupLineItemBuffer(shadingEntityDX);
            this.SetupFaceItemBuffer(shadingEntityDX);
            this.SetupBillboardLineItemBuffer(shadingEntityDX);
            this.SetupBillboardFaceItemBuffer(shadingEntityDX);
        }

        /// <summary>
        /// Creates the buffers.
        /// </summary>
        public override void CreateBuffer()
        {
            // Must run after SetupBuffer, which fills the ToAdd lists and totals these calls read.
            this.CreateItemBuffer();
            this.CreateLineItemBuffer();
            this.CreateFaceItemBuffer();
            this.CreateBillboardLineItemBuffer();
            this.CreateBillboardFaceItemBuffer();
        }

        /// <summary>
        /// Sets up the item buffer.
        /// </summary>
        /// <param name="shadingEntity">The shading entity.</param>
        private void SetupItemBuffer(ShadingEntity shadingEntity)
        {
            // An entity with no items of this kind leaves the list as it was, which may still be
            // null.
            if (shadingEntity.Items == null)
            {
                return;
            }
            foreach (var itemShading in shadingEntity.Items)
            {
                // Items without vertices are skipped, so they never create an empty group.
                if (itemShading.VertexCount == 0)
                {
                    continue;
                }
                Item item = null;
                if (this.items != null)
                {
                    foreach (var itemSearch in this.items)
                    {
                        // First fit: the first group with the same color and alpha type that still
                        // has room takes the item. For example, with groups of 20000 and 5000
                        // vertices, an item of 12000 goes into the second (17000), because the
                        // first would reach 32000.
                        if (itemSearch.Color != itemShading.Color
                            || itemSearch.AlphaType != itemShading.AlphaType
                            || itemSearch.VertexCount + itemShading.VertexCount > MaxVertexCount)
                        {
                            continue;
                        }
                        item = itemSearch;
                        break;
                    }
                }
                else
                {
                    // The list is created on first use, so the later Add always has a list to go
                    // to.
                    this.items = new List<Item>();
                }
                if (item == null)
                {
                    item = new Item();
                    item.ToAdd = new List<ShadingEntity.Item>();
                    item.Color = itemShading.Color;
                    item.AlphaType = itemShading.AlphaType;
                    this.items.Add(item);
                }
                // Totals add up across every SetupBuffer call, so buffer sizes cover all entities
                // merged into this group.
                item.VertexCount += itemShading.VertexCount;
                item.TriangleCount += itemShading.TriangleCount;
                item.LineCount += itemShading.LineCount;
                item.ToAdd.Add(itemShading);
            }
        }

        /// <summary>
        /// Sets up the line item buffer.
        /// </summary>
        /// <param name="shadingEntity">The shading entity.</param>
        private void SetupLineItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.LineItems == null)
            {
                return;
            }
            foreach (var itemShading in shadingEntity.LineItems)
            {
                if (itemShading.VertexCount == 0)
                {
                    continue;
                }
                LineItem item = null;
                if (this.lineItems != null)
                {
                    foreach (var itemSearch in this.lineItems)
                    {
                        if (itemSearch.Color != itemShading.Color
                            || itemSearch.AlphaType != itemShading.AlphaType
                            || itemSearch.VertexCount + itemShading.VertexCount > MaxVertexCount)
                        {
                            continue;
                        }
                        item = itemSearch;
                        break;
                    }
                }
                else
                {
                    this.lineItems = new List<LineItem>();
                }
                if (item == null)
                {
                    item = new LineItem();
                    item.ToAdd = new List<ShadingEntity.LineItem>();
                    item.Color = itemShading.Color;
                    item.AlphaType = itemShading.AlphaType;
                    this.lineItems.Add(item);
                }
                item.VertexCount += itemShading.VertexCount;
                item.Count += itemShading.Count;
                item.ToAdd.Add(itemShading);
            }
        }

        /// <summary>
        /// Sets up the face item buffer.
        /// </summary>
        /// <param name="shadingEntity">The shading entity.</param>
        private void SetupFaceItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.FaceItems == null)
            {
                return;
            }
            foreach (var itemShading in shadingEntity.FaceItems)
            {
                if (itemShading.VertexCount == 0)
                {
                    continue;
                }
                FaceItem item = null;
                if (this.faceItems != null)
                {
                    foreach (var itemSearch in this.faceItems)
                    {
                        if (itemSearch.Color != itemShading.Color
                            || itemSearch.AlphaType != itemShading.AlphaType
                            || itemSearch.VertexCount + itemShading.VertexCount > MaxVertexCount)
                        {
                            continue;
                        }
                        item = itemSearch;
                        break;
                    }
                }
                else
                {
                    this.faceItems = new List<FaceItem>();
                }
                if (item == null)
                {
                    item = new FaceItem();
                    item.ToAdd = new List<ShadingEntity.FaceItem>();
                    item.Color = itemShading.Color;
                    item.AlphaType = itemShading.AlphaType;
                    this.faceItems.Add(item);
                }
                item.VertexCount += itemShading.VertexCount;
                item.Count += itemShading.Count;
                item.ToAdd.Add(itemShading);
            }
        }

        /// <summary>
        /// Sets up the billboard line item buffer.
        /// </summary>
        /// <param name="shadingEntity">The shading entity.</param>
        private void SetupBillboardLineItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.BillboardLineItems == null)
            {
                return;
            }
            foreach (var itemShading in shadingEntity.BillboardLineItems)
            {
                if (itemShading.VertexCount == 0)
                {
                    continue;
                }
                BillboardLineItem item = null;
                if (this.billboardLineItems != null)
                {
                    foreach (var itemSearch in this.billboardLineItems)
                    {
                        // A group that has its own billboard planes is never shared. Only groups
                        // with null planes take more items.
                        if (itemSearch.BillboardPlanes != null
                            || itemShading.BillboardPlanes != null
                            || itemSearch.Color != itemShading.Color
                            || itemSearch.AlphaType != itemShading.AlphaType
                            || itemSearch.Point != itemShading.Point
                            || itemSearch.VertexCount + itemShading.VertexCount > MaxVertexCount)
                        {
                            continue;
                        }
                        item = itemSearch;
                        break;
                    }
                }
                else
                {
                    this.billboardLineItems = new List<BillboardLineItem>();
                }
                if (item == null)
                {
                    item = new BillboardLineItem();
                    item.ToAdd = new List<ShadingEntity.BillboardLineItem>();
                    item.Color = itemShading.Color;
                    item.AlphaType = itemShading.AlphaType;
                    item.Point = itemShading.Point;
                    // The new group keeps the planes list of its first item. If that list is
                    // non-null, the group gets no more items.
                    item.BillboardPlanes = itemShading.BillboardPlanes;
                    this.billboardLineItems.Add(item);
                }
                item.VertexCount += itemShading.VertexCount;
                item.Count += itemShading.Count;
                item.ToAdd.Add(itemShading);
            }
        }

        /// <summary>
        /// Sets up the billboard face item buffer.
        /// </summary>
        /// <param name="shadingEntity">The shading entity.</param>
        private void SetupBillboardFaceItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.BillboardFaceItems == null)
            {
                return;
            }
            foreach (var itemShading in shadingEntity.BillboardFaceItems)
            {
                if (itemShading.VertexCount == 0)
                {
                    continue;
                }
                BillboardFaceItem item = null;
                if (this.billboardFaceItems != null)
                {
                    foreach (var itemSearch in this.billboardFaceItems)
                    {
                        // Same rule as billboard lines: groups with planes hold a single source
                        // item, and the others merge by color, alpha type, point and room left.
                        if (itemSearch.BillboardPlanes != null
                            || itemShading.BillboardPlanes != null
                            || itemSearch.Color != itemShading.Color
                            || itemSearch.AlphaType != itemShading.AlphaType
                            || itemSearch.Point != itemShading.Point
                            || itemSearch.VertexCount + itemShading.VertexCount > MaxVertexCount)
                        {
                            continue;
                        }
                        item = itemSearch;
                        break;
                    }
                }
                else
                {
                    this.billboardFaceItems = new List<BillboardFaceItem>();
                }
                if (item == null)
                {
                    item = new BillboardFaceItem();
                    item.ToAdd = new List<ShadingEntity.BillboardFaceItem>();
                    item.Color = itemShading.Color;
                    item.AlphaType = itemShading.AlphaType;
                    item.Point = itemShading.Point;
                    item.BillboardPlanes = itemShading.BillboardPlanes;
                    this.billboardFaceItems.Add(item);
                }
                item.VertexCount += itemShading.VertexCount;
                item.Count += itemShading.Count;
                item.ToAdd.Add(itemShading);
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">The disposing flag.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Native buffers are freed only on an explicit Dispose. No finalizer path releases
                // them.
                this.Dispose_Implement();
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            // Keeps this object reachable until the release above finishes, so its native pointers
            // are not collected mid-call.
            GC.KeepAlive(this);
        }
    }
}
