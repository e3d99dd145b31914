/*
 * Groups the draw items of a shading entity into batches keyed by color and alpha type, for the
 * Direct3D 9 back end. SetupBuffer splits the entity into five categories: general items, lines,
 * faces, billboard lines and billboard faces. For each category it walks the source items and
 * skips empty ones. Each remaining item joins the first existing batch that matches and still has
 * room under MaxVertexCount, or opens a new batch. Each batch sums the counts of its source items,
 * keeps them in ToAdd and holds pointers to native buffers. CreateBuffer runs one create step per
 * category, and Dispose(true) hands off to DisposeBuffers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using static ValleLia.Application;
//using ValleLia.Application.Xml;
using ValleLia.Drawing;
//using ValleLia.Drawing.Utils;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;

namespace ValleLia.Shading.DirectX9
{
    public partial class ShadingEntityBuffer : ValleLia.Shading.ShadingEntityBuffer, IDisposable
    {
        private Device device;

        /// <summary>
        /// Batch lists stay null until the first non-empty source item of their category arrives,
        /// so each property below can return null. They are never cleared here, so repeated
        /// SetupBuffer calls keep merging into the same batches.
        /// </summary>
        private List<Item> items;
        private List<LineItem> lineItems;
        private List<FaceItem> faceItems;
        private List<BillboardLineItem> billboardLineItems;
        private List<BillboardFaceItem> billboardFaceItems;

        /// <summary>
        /// Upper bound on a batch's summed VertexCount: a source item joins a batch only if the two
        /// counts together stay at or below it. For example, a batch at 25000 vertices cannot take
        /// an item with 6000 (31000 in total), so a second batch with the same color and alpha type
        /// is opened. A single source item above the limit still gets a batch of its own, because a
        /// new batch does no size check.
        /// </summary>
        private const int MaxVertexCount = 30000;

        public ShadingEntityBuffer(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Returns the field itself, so callers that add or remove entries change the batches used
        /// afterwards.
        /// </summary>
        public List<Item> Items
        {
            get { return items; }
        }

        public List<LineItem> LineItems
        {
            get { return lineItems; }
        }

        public List<FaceItem> FaceItems
        {
            get { return faceItems; }
        }

        public List<BillboardLineItem> BillboardLineItems
        {
            get { return billboardLineItems; }
        }

        public List<BillboardFaceItem> BillboardFaceItems
        {
            get { return billboardFaceItems; }
        }

        /// <summary>
        /// The cast throws InvalidCastException for an entity of another type, and a null entity
        /// fails at the first member access inside SetupItemBuffer. The five categories are batched
        /// independently, so one entity's items may end up spread over several batches in each.
        /// </summary>
        public override void SetupBuffer(ValleLia.Shading.ShadingEntity shadingEntity)
        {
            ShadingEntity shadingEntity_ptr = (ShadingEntity)(shadingEntity);
            SetupItemBuffer(shadingEntity_ptr);
            SetupLineItemBuffer(shadingEntity_ptr);
            SetupFaceItemBuffer(shadingEntity_ptr);
            SetupBillboardLineItemBuffer(shadingEntity_ptr);
            SetupBillboardFaceItemBuffer(shadingEntity_ptr);
        }

        /// <summary>
        /// Runs one create step per category, in the same order as SetupBuffer.
        /// </summary>
        public override void CreateBuffer()
        {
            CreateItemBuffer();
            CreateLineItemBuffer();
            CreateFaceItemBuffer();
            CreateBillboardLineItemBuffer();
            CreateBillboardFaceItemBuffer();
        }

        /// <summary>
        /// First-fit batching: each source item is checked against the existing batches in list
        /// order. It joins the first batch with equal Color and AlphaType and enough vertex room;
        /// otherwise a new batch is appended. A null Items list on the entity returns at once and
        /// leaves the batches untouched.
        /// </summary>
        private void SetupItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.Items == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (ShadingEntity.Item item in shadingEntity.Items)
            {
                // Items with no vertices are skipped entirely, so their triangle and line counts
                // are never added and they never appear in ToAdd.
                if (item.VertexCount == 0)
                    continue;
                Item item1 = null;
                if (this.items != null)
                {
                    foreach (Item item2 in this.items)
                    {
                        unsafe
                        {
                            if (item2.Color == item.Color
                                && item2.AlphaType == item.AlphaType
                                && item2.VertexCount + item.VertexCount <= ShadingEntityBuffer.MaxVertexCount)
                            {
                                item1 = item2;
                                break;
                            }
                        }
                    }
                }
                else
                    this.items = new List<Item>();
                // A new batch starts with zero counts; the shared addition below then sets them to
                // the first item's values.
                if (item1 == null)
                {
                    item1 = new Item();
                    item1.ToAdd = new List<ShadingEntity.Item>();
                    item1.Color = item.Color;
                    item1.AlphaType = item.AlphaType;
                    this.items.Add(item1);
                }
                unsafe
                {
                    // Totals are plain sums over the items in ToAdd; with source items of 1000 and
                    // 2500 vertices, the batch holds 3500.
                    item1.VertexCount += item.VertexCount;
                    item1.TriangleCount += item.TriangleCount;
                    item1.LineCount += item.LineCount;
                    item1.ToAdd.Add(item);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same first-fit scheme as SetupItemBuffer, but a line batch carries a single Count in
        /// place of separate triangle and line counts.
        /// </summary>
        private void SetupLineItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.LineItems == null)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (ShadingEntity.LineItem lineItem in shadingEntity.LineItems)
            {
                if (lineItem.VertexCount == 0)
                    continue;
                LineItem item = null;
                if (this.lineItems != null)
                {
                    foreach (LineItem lineItem2 in this.lineItems)
                    {
                        unsafe
                        {
                            if (lineItem2.Color == lineItem.Color
                                && lineItem2.AlphaType == lineItem.AlphaType
                                && lineItem2.VertexCount + lineItem.VertexCount <= ShadingEntityBuffer.MaxVertexCount)
                            {
                                item = lineItem2;
                                break;
                            }
                        }
                    }
                }
                else
                    this.lineItems = new List<LineItem>();
                if (item == null)
                {
                    item = new LineItem();
                    item.ToAdd = new List<ShadingEntity.LineItem>();
                    item.Color = lineItem.Color;
                    item.AlphaType = lineItem.AlphaType;
                    this.lineItems.Add(item);
                }
                unsafe
                {
                    item.VertexCount += lineItem.VertexCount;
                    item.Count += lineItem.Count;
                    item.ToAdd.Add(lineItem);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same first-fit scheme for face items, summing VertexCount and Count.
        /// </summary>
        private void SetupFaceItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.FaceItems == null)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (ShadingEntity.FaceItem faceItem in shadingEntity.FaceItems)
            {
                if (faceItem.VertexCount == 0)
                    continue;
                FaceItem item = null;
                if (this.faceItems != null)
                {
                    foreach (FaceItem faceItem2 in this.faceItems)
                    {
                        unsafe
                        {
                            if (faceItem2.Color == faceItem.Color
                                && faceItem2.AlphaType == faceItem.AlphaType
                                && faceItem2.VertexCount + faceItem.VertexCount <= ShadingEntityBuffer.MaxVertexCount)
                            {
                                item = faceItem2;
                                break;
                            }
                        }
                    }
                }
                else
                    this.faceItems = new List<FaceItem>();
                if (item == null)
                {
                    item = new FaceItem();
                    item.ToAdd = new List<ShadingEntity.FaceItem>();
                    item.Color = faceItem.Color;
                    item.AlphaType = faceItem.AlphaType;
                    this.faceItems.Add(item);
                }
                unsafe
                {
                    item.VertexCount += faceItem.VertexCount;
                    item.Count += faceItem.Count;
                    item.ToAdd.Add(faceItem);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Billboard batches merge only when both the batch and the new item have null
        /// BillboardPlanes and they share Color, AlphaType and Point, within the vertex limit. An
        /// item that carries a plane list therefore always gets a batch of its own, and a batch
        /// opened by such an item never accepts later items.
        /// </summary>
        private void SetupBillboardLineItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.BillboardLineItems == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (ShadingEntity.BillboardLineItem billboardLineItem in shadingEntity.BillboardLineItems)
            {
                if (billboardLineItem.VertexCount == 0)
                    continue;
                BillboardLineItem item = null;
                if (this.billboardLineItems != null)
                {
                    foreach (BillboardLineItem billboardLineItem2 in this.billboardLineItems)
                    {
                        unsafe
                        {
                            if (billboardLineItem2.BillboardPlanes == null && billboardLineItem.BillboardPlanes == null
                                && billboardLineItem2.Color == billboardLineItem.Color
                                && billboardLineItem2.AlphaType == billboardLineItem.AlphaType
                                && billboardLineItem2.Point == billboardLineItem.Point
                                && billboardLineItem2.VertexCount + billboardLineItem.VertexCount <= ShadingEntityBuffer.MaxVertexCount)
                            {
                                item = billboardLineItem2;
                                break;
                            }
                        }
                    }
                }
                else
                    this.billboardLineItems = new List<BillboardLineItem>();
                if (item == null)
                {
                    // The new batch takes the item's plane list reference, so that list object is
                    // shared with the source item.
                    item = new BillboardLineItem();
                    // Assigned through a BillboardLineItem reference, so this sets the hiding
                    // ToAdd field; the inherited LineItem.ToAdd stays null for billboard batches.
                    item.ToAdd = new List<ShadingEntity.BillboardLineItem>();
                    item.Color = billboardLineItem.Color;
                    item.AlphaType = billboardLineItem.AlphaType;
                    item.Point = billboardLineItem.Point;
                    item.BillboardPlanes = billboardLineItem.BillboardPlanes;
                    this.billboardLineItems.Add(item);
                }
                unsafe
                {
                    item.VertexCount += billboardLineItem.VertexCount;
                    item.Count += billboardLineItem.Count;
                    item.ToAdd.Add(billboardLineItem);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Face counterpart of SetupBillboardLineItemBuffer, with the same plane and Point rules
        /// for merging.
        /// </summary>
        private void SetupBillboardFaceItemBuffer(ShadingEntity shadingEntity)
        {
            if (shadingEntity.BillboardFaceItems == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (ShadingEntity.BillboardFaceItem billboardFaceItem in shadingEntity.BillboardFaceItems)
            {
                if (billboardFaceItem.VertexCount == 0) continue;
                BillboardFaceItem item = null;
                if (this.billboardFaceItems != null)
                {
                    foreach (BillboardFaceItem billboardFaceItem2 in this.billboardFaceItems)
                    {
                        unsafe
                        {
                            if (billboardFaceItem2.BillboardPlanes == null && billboardFaceItem.BillboardPlanes == null
                                && billboardFaceItem2.Color == billboardFaceItem.Color
                                && billboardFaceItem2.AlphaType == billboardFaceItem.AlphaType
                                && billboardFaceItem2.Point == billboardFaceItem.Point
                                && billboardFaceItem2.VertexCount + billboardFaceItem.VertexCount <= ShadingEntityBuffer.MaxVertexCount)
                            {
                                item = billboardFaceItem2;
                                break;
                            }
                        }
                    }
                }
                else
                    this.billboardFaceItems = new List<BillboardFaceItem>();
                if (item == null)
                {
                    item = new BillboardFaceItem();
                    item.ToAdd = new List<ShadingEntity.BillboardFaceItem>();
                    item.Color = billboardFaceItem.Color;
                    item.AlphaType = billboardFaceItem.AlphaType;
                    item.Point = billboardFaceItem.Point;
                    item.BillboardPlanes = billboardFaceItem.BillboardPlanes;
                    this.billboardFaceItems.Add(item);
                }
                unsafe
                {
                    item.VertexCount += billboardFaceItem.VertexCount;
                    item.Count += billboardFaceItem.Count;
                    item.ToAdd.Add(billboardFaceItem);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// General batch with one vertex buffer pointer and separate triangle and line index buffer
        /// pointers. It keeps running totals of vertices, triangles and lines over the source items
        /// listed in ToAdd. The setup methods do not set the pointers.
        /// </summary>
        public class Item
        {
            public uint Color;
            public ValleLia.Tools.ShadingSettings.AlphaTypes AlphaType;
            public unsafe IDirect3DVertexBuffer9* VertexBuffer;
            public unsafe IDirect3DIndexBuffer9* TriangleIndexBuffer;
            public unsafe IDirect3DIndexBuffer9* LineIndexBuffer;
            public int VertexCount;
            public int TriangleCount;
            public int LineCount;
            public List<ShadingEntity.Item> ToAdd;
        }

        /// <summary>
        /// Line batch with one vertex and one index buffer pointer, plus summed VertexCount and
        /// Count.
        /// </summary>
        public class LineItem
        {
            public uint Color;
            public ValleLia.Tools.ShadingSettings.AlphaTypes AlphaType;
            public unsafe IDirect3DVertexBuffer9* VertexBuffer;
            public unsafe IDirect3DIndexBuffer9* IndexBuffer;
            public int VertexCount;
            public int Count;
            public List<ShadingEntity.LineItem> ToAdd;
        }

        /// <summary>
        /// Face batch, laid out like LineItem but filled from face source items.
        /// </summary>
        public class FaceItem
        {
            public uint Color;
            public ValleLia.Tools.ShadingSettings.AlphaTypes AlphaType;
            public unsafe IDirect3DVertexBuffer9* VertexBuffer;
            public unsafe IDirect3DIndexBuffer9* IndexBuffer;
            public int VertexCount;
            public int Count;
            public List<ShadingEntity.FaceItem> ToAdd;
        }

        /// <summary>
        /// Adds the billboard Point and plane list, which take part in merging. ToAdd hides the
        /// base field with a list of billboard source items, so reads through a FaceItem reference
        /// see the base field instead.
        /// </summary>
        public class BillboardFaceItem : FaceItem
        {
            public ValleLia.Math.PointF Point;
            public List<BillboardPlane> BillboardPlanes;
            public new List<ShadingEntity.BillboardFaceItem> ToAdd;
        }

        /// <summary>
        /// Line counterpart of BillboardFaceItem, with the same hiding ToAdd field.
        /// </summary>
        public class BillboardLineItem : LineItem
        {
            public ValleLia.Math.PointF Point;
            public List<BillboardPlane> BillboardPlanes;
            public new List<ShadingEntity.BillboardLineItem> ToAdd;
        }

        #region IDisposable

        /// <summary>
        /// Only the disposing path does work; a call with false releases nothing here.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool VarDisposing)
        {
            if (VarDisposing)
            {
                DisposeBuffers();
            }
        }

        /// <summary>
        /// Standard dispose pattern: releases through the virtual overload, then suppresses
        /// finalization. GC.KeepAlive keeps this object reachable until those calls finish.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
