/*
 * Holds a set of drawable figures as a singly linked list and runs drawing, export, hit tests and
 * search-data collection over it. The Add overloads turn each Gdi* description into one or more
 * internal items, append them at the tail through AddItem, and return the bounding rectangle of
 * what was added. Loose points from a GdiItem go instead into one shared DummyItem. Only the
 * Contains and Intersects tests consult it, and it is never drawn or exported. Draw, Export,
 * GetSearchPoint and GetSearchLine walk the list from head to tail in insertion order, and Clear
 * disposes the items that own native buffers before resetting the list.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing
{
    public partial class GdiItems
    {
        /// <summary>
        /// Shared holder for the loose points of every GdiItem added. It is created on first need,
        /// kept outside the linked list, and reset to null by Clear.
        /// </summary>
        DummyItem dummyItem;
        /// <summary>
        /// First item of the singly linked list, null while nothing is in it. Every walk over the
        /// items starts here.
        /// </summary>
        Item headItems;
        /// <summary>
        /// Last item, kept so AddItem can append without walking the list. It is null exactly when
        /// headItems is null.
        /// </summary>
        Item tailItems;

        public GdiItems()
        {
        }

        /// <summary>
        /// Copies the line's point, direction, one- or two-sided mode and pen settings into a new
        /// XlineItem and appends it. The returned range stretches the direction a million times
        /// (see XlineItem.GetDrawRange).
        /// </summary>
        public RectangleF Add(GdiXlineItem item)
        {
            XlineItem drawXlineItem = new XlineItem(item.Point, item.Vector, item.IsBoth);
            drawXlineItem.Hide = item.Hide;
            drawXlineItem.PenColor = item.PenColor;
            drawXlineItem.PenWidth = item.PenWidth;
            drawXlineItem.PenPattern = item.PenPattern;
            AddItem(drawXlineItem);
            RectangleF range = drawXlineItem.GetDrawRange();
            // GC.KeepAlive keeps this collection reachable until this point, so it cannot be
            // collected or finalized while the method is still using it; most methods below end
            // the same way.
            GC.KeepAlive(this);
            return range;
        }

        /// <summary>
        /// Builds an AxisItem from the description's origin and direction, copying length, colour,
        /// label character and hide state. The range it returns is a zero-size rectangle at the
        /// origin, so the arrow's length is not included.
        /// </summary>
        public RectangleF Add(GdiAxisItem item)
        {
            AxisItem drawAxisItem = new AxisItem(item.Point, item.Vector);
            drawAxisItem.Hide = item.Hide;
            drawAxisItem.Length = item.Length;
            drawAxisItem.Color = item.Color;
            drawAxisItem.Character = item.Character;
            AddItem(drawAxisItem);
            RectangleF range = drawAxisItem.GetDrawRange();
            GC.KeepAlive(this);
            return range;
        }

        /// <summary>
        /// Appends a point marker. The returned range is the zero-size rectangle at the point,
        /// whatever size the mark is drawn at.
        /// </summary>
        public RectangleF Add(GdiPointItem item)
        {
            PointItem drawPointItem = new PointItem(item.Point, item.Type);
            drawPointItem.PenColor = item.PenColor;
            drawPointItem.Hide = item.Hide;
            AddItem(drawPointItem);
            RectangleF range = drawPointItem.GetDrawRange();
            GC.KeepAlive(this);
            return range;
        }

        /// <summary>
        /// Splits one GdiItem into up to four pieces, one for each non-empty point list, in this
        /// fixed order: loose points, polylines, polygons, fills, then splines. All pieces share
        /// the GdiItem's pen settings. Each piece's range is merged into drawRange with
        /// RectangleF.Union. If every list is null or empty, nothing is added and an empty
        /// rectangle at the origin is returned.
        /// </summary>
        public RectangleF Add(GdiItem item)
        {
            RectangleF drawRange = new RectangleF();
            // Stays true until some piece has set drawRange. The first piece must replace the
            // default rectangle rather than join it, because Union with the empty rectangle at (0,
            // 0) would pull the range out to the origin.
            bool isFirst = true;
            // points is reused as a scratch reference so that each list can be tested for null or
            // empty in turn.
            List<PointF> points = item.dummyPoints;
            if (points != null && points.Count > 0)
            {
                // Loose points from all GdiItems pile into one DummyItem. The range returned here
                // covers only this call's points, not those added earlier.
                if (dummyItem == null)
                {
                    dummyItem = new DummyItem();
                }
                drawRange = dummyItem.Add(item.dummyPoints);
                isFirst = false;
            }
            points = item.polylinePoints;
            if (points != null && points.Count > 0)
            {
                // Open polylines start with Flags 0, and each true property ORs in one bit: Hide
                // 4, NotSearch 8, EndCapRoundPen 16, NoneDrawPoint 32, EraseBackground 64,
                // SearchLineOnly 128. Example: a hidden line with round caps ends with Flags 4 |
                // 16 = 20.
                PolylinesItem drawPolylinesItem = new PolylinesItem(item.polylinePoints, item.polylineCounts);
                drawPolylinesItem.Flags = 0;
                drawPolylinesItem.PenColor = item.PenColor;
                drawPolylinesItem.PenWidth = item.PenWidth;
                drawPolylinesItem.PenPattern = item.PenPattern;
                if (item.Hide)
                {
                    drawPolylinesItem.Flags |= 4;
                }
                if (item.NotSearch)
                {
                    drawPolylinesItem.Flags |= 8;
                }
                if (item.EndCapRoundPen)
                {
                    drawPolylinesItem.Flags |= 16;
                }
                if (item.NoneDrawPoint)
                {
                    drawPolylinesItem.Flags |= 32;
                }
                if (item.EraseBackground)
                {
                    drawPolylinesItem.Flags |= 64;
                }
                if (item.SearchLineOnly)
                {
                    drawPolylinesItem.Flags |= 128;
                }
                AddItem(drawPolylinesItem);
                // The first piece to get here sets the range outright, and later pieces only widen
                // it.
                if (isFirst)
                {
                    drawRange = drawPolylinesItem.GetDrawRange();
                    isFirst = false;
                }
                else
                {
                    drawRange = RectangleF.Union(drawPolylinesItem.GetDrawRange(), drawRange);
                }
            }
            points = item.polygonPoints;
            if (points != null && points.Count > 0)
            {
                // Polygons start with bit 1, which Draw and Export read to close each ring with
                // PolyPolygon instead of PolyPolyline. EndCapRoundPen is not carried into this
                // branch.
                PolylinesItem drawPolylinesItem = new PolylinesItem(item.polygonPoints, item.polygonCounts);
                drawPolylinesItem.Flags = 1;
                drawPolylinesItem.PenColor = item.PenColor;
                drawPolylinesItem.PenWidth = item.PenWidth;
                drawPolylinesItem.PenPattern = item.PenPattern;
                if (item.Hide)
                {
                    drawPolylinesItem.Flags |= 4;
                }
                if (item.NotSearch)
                {
                    drawPolylinesItem.Flags |= 8;
                }
                if (item.NoneDrawPoint)
                {
                    drawPolylinesItem.Flags |= 32;
                }
                if (item.EraseBackground)
                {
                    drawPolylinesItem.Flags |= 64;
                }
                if (item.SearchLineOnly)
                {
                    drawPolylinesItem.Flags |= 128;
                }
                AddItem(drawPolylinesItem);
                if (isFirst)
                {
                    drawRange = drawPolylinesItem.GetDrawRange();
                    isFirst = false;
                }
                else
                {
                    drawRange = RectangleF.Union(drawPolylinesItem.GetDrawRange(), drawRange);
                }
            }
            points = item.fillPoints;
            if (points != null && points.Count > 0)
            {
                // Fills start with bits 1 and 2 (value 3). Bit 2 sends Draw and Export down the
                // brush path, which paints the interior in PenColor and uses neither pen width,
                // pattern nor a background pass.
                PolylinesItem drawPolylinesItem = new PolylinesItem(item.fillPoints, item.fillCounts);
                drawPolylinesItem.Flags = 3;
                drawPolylinesItem.PenColor = item.PenColor;
                drawPolylinesItem.PenWidth = item.PenWidth;
                drawPolylinesItem.PenPattern = item.PenPattern;
                if (item.Hide)
                {
                    drawPolylinesItem.Flags |= 4;
                }
                if (item.NotSearch)
                {
                    drawPolylinesItem.Flags |= 8;
                }
                if (item.NoneDrawPoint)
                {
                    drawPolylinesItem.Flags |= 64;
                }
                if (item.SearchLineOnly)
                {
                    drawPolylinesItem.Flags |= 128;
                }
                AddItem(drawPolylinesItem);
                if (isFirst)
                {
                    drawRange = drawPolylinesItem.GetDrawRange();
                    isFirst = false;
                }
                else
                {
                    drawRange = RectangleF.Union(drawPolylinesItem.GetDrawRange(), drawRange);
                }
            }
            points = item.splinePoints;
            if (points != null && points.Count > 0)
            {
                // Spline points go to a PolyBezierItem. The property bits are ORed onto whatever
                // Flags the constructor left, and SearchLineOnly and EndCapRoundPen are not passed
                // on.
                PolyBezierItem drawPolyBezierItem = new PolyBezierItem(item.splinePoints, item.splineCounts);
                drawPolyBezierItem.PenColor = item.PenColor;
                drawPolyBezierItem.PenWidth = item.PenWidth;
                drawPolyBezierItem.PenPattern = item.PenPattern;
                if (item.Hide)
                {
                    drawPolyBezierItem.Flags |= 4;
                }
                if (item.NotSearch)
                {
                    drawPolyBezierItem.Flags |= 8;
                }
                if (item.NoneDrawPoint)
                {
                    drawPolyBezierItem.Flags |= 32;
                }
                if (item.EraseBackground)
                {
                    drawPolyBezierItem.Flags |= 64;
                }
                AddItem(drawPolyBezierItem);
                if (isFirst)
                {
                    drawRange = drawPolyBezierItem.GetDrawRange();
                }
                else
                {
                    drawRange = RectangleF.Union(drawPolyBezierItem.GetDrawRange(), drawRange);
                }
            }
            GC.KeepAlive(this);
            return drawRange;
        }

        /// <summary>
        /// Walks the list once and disposes every item that implements IDisposable, so the polyline
        /// and Bézier items free their native buffers, then drops all references. On an empty list
        /// only the fields are reset. Afterwards both Contains overloads and both Intersects
        /// overloads return false until something is added again.
        /// </summary>
        public void Clear()
        {
            Item item = headItems;
            if (item != null)
            {
                IDisposable disposable;
                Item next;
                do
                {
                    // Next is read before Dispose, so moving to the following item never depends
                    // on a disposed one.
                    next = item.Next;
                    disposable = item as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    item = next;
                } while (next != null);
            }
            // Dropping dummyItem discards all loose points along with the list.
            dummyItem = null;
            headItems = null;
            tailItems = null;
        }

        /// <summary>
        /// Each item draws itself in insertion order, so later items are drawn after, and over,
        /// earlier ones. drawHide is passed through unchanged, and each item decides from its own
        /// hidden state whether to draw and with which pen.
        /// </summary>
        public void Draw(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool drawHide)
        {
            Item item = headItems;
            if (item != null)
            {
                do
                {
                    item.Draw(drawingResource, drawHide);
                    item = item.Next;
                }
                while (item != null);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Exports items in insertion order. There is no drawHide switch here, because every item
        /// type below skips itself on export when hidden.
        /// </summary>
        public void Export(ExportResource exportResource)
        {
            Item item = headItems;
            if (item != null)
            {
                do
                {
                    item.Export(exportResource);
                    item = item.Next;
                } while (item != null);
            }
            GC.KeepAlive(this);
        }

       /// <summary>
       /// True only when the collection is non-empty and every part lies inside range after
       /// rotation by angle. The loose points are checked first, then each item in turn, stopping
       /// at the first part that falls outside.
       /// </summary>
       [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(double angle, RectangleF range)
        {
            Item item;
            // Read once into a local, so the null test and the call below use the same reference.
            DummyItem dummyItem = this.dummyItem;
            if (dummyItem == null && headItems == null)
            {
                return false;
            }
            // A non-null DummyItem always holds at least one point here, because it is created
            // only just before points are added to it.
            if (dummyItem != null && !dummyItem.Contains(angle, range))
            {
                GC.KeepAlive(this);
                return false;
            }
            item = headItems;
            if (item != null)
            {
                do
                {
                    if (!item.Contains(angle, range))
                    {
                        return false;
                    }
                    item = item.Next;
                }
                while (item != null);
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Same all-parts test as above without rotation, comparing stored coordinates directly
        /// with range.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(RectangleF range)
        {
            Item item;
            DummyItem dummyItem = this.dummyItem;
            if (dummyItem == null && headItems == null)
            {
                return false;
            }
            if (dummyItem != null && !dummyItem.Contains(range))
            {
                GC.KeepAlive(this);
                return false;
            }
            item = headItems;
            if (item != null)
            {
                do
                {
                    if (!item.Contains(range))
                    {
                        return false;
                    }
                    item = item.Next;
                }
                while (item != null);
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// True as soon as any part reaches into range after rotation by angle, checking loose
        /// points first and then list items in order. An empty collection falls through to false,
        /// so unlike Contains no separate empty check is needed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(double angle, RectangleF range)
        {
            Item item;
            DummyItem dummyItem = this.dummyItem;
            if (dummyItem != null && dummyItem.Intersects(angle, range))
            {
                GC.KeepAlive(this);
                return true;
            }
            item = headItems;
            if (item != null)
            {
                do
                {
                    if (item.Intersects(angle, range))
                    {
                        return true;
                    }
                    item = item.Next;
                }
                while (item != null);
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Unrotated form of the any-part test above.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(RectangleF range)
        {
            Item item;
            DummyItem dummyItem = this.dummyItem;
            if (dummyItem != null && dummyItem.Intersects(range))
            {
                GC.KeepAlive(this);
                return true;
            }
            item = headItems;
            if (item != null)
            {
                do
                {
                    if (item.Intersects(range))
                    {
                        return true;
                    }
                    item = item.Next;
                }
                while (item != null);
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Lets each item add snap points to searchPoints. The base Item method does nothing, so
        /// only item types that override it contribute, and the loose points in dummyItem are never
        /// offered.
        /// </summary>
        public void GetSearchPoint(IDrawingSurface drawingSurface, SearchPoints searchPoints)
        {
            Item item = headItems;
            if (item != null)
            {
                do
                {
                    item.GetSearchPoint(drawingSurface, searchPoints);
                    item = item.Next;
                }
                while (item != null);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Collects search lines the same way. XlineItem overrides this and passes its line with
        /// the Y axis flipped.
        /// </summary>
        public void GetSearchLine(IDrawingSurface drawingSurface, SearchPoints searchPoints)
        {
            Item item = headItems;
            if (item != null)
            {
                do
                {
                    item.GetSearchLine(drawingSurface, searchPoints);
                    item = item.Next;
                }
                while (item != null);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends at the tail, which keeps insertion order and so fixes drawing and export order.
        /// The new item's Next is not reset, so it must be a fresh item that is not already linked
        /// elsewhere.
        /// </summary>
        private void AddItem(Item item)
        {
            if (headItems == null)
            {
                headItems = item;
                tailItems = item;
            }
            else
            {
                tailItems.Next = item;
                tailItems = item;
            }
        }

        /// <summary>
        /// Collects loose points that take part only in hit tests. Points are stored with Y
        /// negated, and GetRange applies the same flip to its rectangle, so the range returned from
        /// Add lies in the same coordinates as the stored points.
        /// </summary>
        class DummyItem
        {
            List<PointF> points;

            public DummyItem()
            {
                points = new List<PointF>();
            }

            /// <summary>
            /// The range is computed from the caller's unflipped points, and then every point is
            /// appended with Y negated. Example: (3, 4) is stored as (3, -4). Points from earlier
            /// calls are kept but are not part of the returned range.
            /// </summary>
            public RectangleF Add(List<PointF> points)
            {
                RectangleF drawRange = GetRange(points);
                foreach (PointF source in points)
                {
                    PointF point = source;
                    point.Y = -point.Y;
                    this.points.Add(point);
                }
                GC.KeepAlive(this);
                return drawRange;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool Contains(double angle, RectangleF range)
            {
                if (points.Count == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                foreach (PointF source in points)
                {
                    // Converted to ValleLia.Math.Point so a copy is rotated, and the stored PointF
                    // stays unchanged.
                    Point point = (Point)source;
                    point.RotateZ(angle);
                    PointF rotated = (PointF)point;
                    // RectangleF.Contains counts the left and top edges as inside and the right
                    // and bottom edges as outside. A point exactly on the right or bottom border
                    // therefore fails, and a zero-width or zero-height range contains nothing.
                    if (!range.Contains(rotated))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                return true;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool Contains(RectangleF range)
            {
                if (points.Count == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                foreach (PointF point in points)
                {
                    if (!range.Contains(point))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                return true;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool Intersects(double angle, RectangleF range)
            {
                if (points.Count == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                foreach (PointF source in points)
                {
                    Point point = (Point)source;
                    point.RotateZ(angle);
                    PointF rotated = (PointF)point;
                    if (range.Contains(rotated))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool Intersects(RectangleF range)
            {
                if (points.Count == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                foreach (PointF point in points)
                {
                    if (range.Contains(point))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Bounding rectangle of the caller's points, mirrored in Y afterwards. The first point
            /// seeds both corners and later points widen them. Example: (0, 1) and (2, 5) give
            /// leftTop (0, 1) and rightBottom (2, 5), so width 2 and height 4. The flip sets Y to
            /// -(4 + 1) = -5, so the rectangle spans Y -5 to -1, matching the stored points (0, -1)
            /// and (2, -5). An empty list yields an empty rectangle at the origin.
            /// </summary>
            public static RectangleF GetRange(List<PointF> points)
            {
                PointF leftTop = new PointF();
                PointF rightBottom = new PointF();
                bool isFirst = true;
                foreach (PointF point in points)
                {
                    if (!isFirst)
                    {
                        if (point.X < leftTop.X)
                        {
                            leftTop.X = point.X;
                        }
                        if (point.Y < leftTop.Y)
                        {
                            leftTop.Y = point.Y;
                        }
                        if (point.X > rightBottom.X)
                        {
                            rightBottom.X = point.X;
                        }
                        if (point.Y > rightBottom.Y)
                        {
                            rightBottom.Y = point.Y;
                        }
                    }
                    else
                    {
                        leftTop = point;
                        rightBottom = point;
                        isFirst = false;
                    }
                }
                float height = (float)(rightBottom.Y - leftTop.Y);
                float width = (float)(rightBottom.X - leftTop.X);
                RectangleF range = new RectangleF(leftTop.X, leftTop.Y, width, height);
                RectangleF result = range;
                // Mirroring in Y turns the old bottom edge, top + height, into the new top once it
                // is negated.
                double top = result.Y;
                result.Y = (float)(-(result.Height + top));
                return result;
            }
        }

        /// <summary>
        /// Base of the linked-list entries. Each subclass keeps its own geometry and answers
        /// drawing, export, hit tests and a size check used during export.
        /// </summary>
        abstract class Item
        {
            /// <summary>
            /// Link to the following item, null on the tail. Only GdiItems.AddItem sets it.
            /// </summary>
            public Item Next;
            public abstract RectangleF GetDrawRange();
            [return: MarshalAs(UnmanagedType.U1)]
            public abstract bool IsMicrofigure(float microfigureSize);
            [return: MarshalAs(UnmanagedType.U1)]
            public abstract bool Contains(double angle, RectangleF range);
            [return: MarshalAs(UnmanagedType.U1)]
            public abstract bool Contains(RectangleF range);
            [return: MarshalAs(UnmanagedType.U1)]
            public abstract bool Intersects(double angle, RectangleF range);
            [return: MarshalAs(UnmanagedType.U1)]
            public abstract bool Intersects(RectangleF range);
            public abstract void Draw(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool drawHide);
            public abstract void Export(ExportResource exportResource);
            /// <summary>
            /// The default adds nothing, so an item without an override contributes no snap points.
            /// GetSearchLine below works the same way for lines.
            /// </summary>
            public virtual void GetSearchPoint(IDrawingSurface drawingSurface, SearchPoints searchPoints)
            {
            }

            public virtual void GetSearchLine(IDrawingSurface drawingSurface, SearchPoints searchPoints)
            {
            }
        }

        partial class PolylinesItem : Item, IDisposable
        {
            /// <summary>
            /// Native vertex buffer, passed with PointCount to every drawing and export call and
            /// released in FreeBuffers.
            /// </summary>
            unsafe void* Points;
            int PointCount;
            /// <summary>
            /// Second native buffer, passed with Count after Points and PointCount to the same
            /// calls. It is released together with Points.
            /// </summary>
            unsafe void* Counts;
            int Count;
            /// <summary>
            /// Bit set: 1 closed rings, 2 filled, 4 hidden, 16 round end caps, 64 background pass,
            /// 128 neither drawn nor exported. Bits 8 and 32 come from NotSearch and NoneDrawPoint.
            /// </summary>
            public byte Flags;
            public short PenColor;
            public short PenWidth;
            public short PenPattern;

            private void ReleaseItem()
            {
                FreeBuffers();
            }

            /// <summary>
            /// Frees each buffer that is set, then clears both pointers. A second call therefore
            /// finds null and frees nothing twice.
            /// </summary>
            private unsafe void FreeBuffers()
            {
                void* points = Points;
                if (points != null)
                {
                    Module1.free(points);
                }
                void* counts = Counts;
                if (counts != null)
                {
                    Module1.free(counts);
                }
                Points = null;
                Counts = null;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool IsMicrofigure(float microfigureSize)
            {
                // Counts as small when both width and height of the drawing range are at most
                // microfigureSize. Example: with size 0.5, a 0.3 by 0.2 range gives true, while a
                // 0.3 by 0.6 range gives false. A long thin line is therefore never small.
                RectangleF drawRange = GetDrawRange();
                bool isMicrofigure = drawRange.Width <= microfigureSize && drawRange.Height <= microfigureSize;
                GC.KeepAlive(this);
                return isMicrofigure;
            }

            /// <summary>
            /// Draws nothing unless both buffers are set. It also skips items with bit 128, and
            /// hidden items (bit 4) when drawHide is false.
            /// </summary>
            public override unsafe void Draw(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool drawHide)
            {
                if (!(Points == null || Counts == null))
                {
                    if ((Flags & 128) == 0)
                    {
                        if (drawHide || (Flags & 4) == 0)
                        {
                            byte flags = Flags;
                            // Fill path: the interior is painted with PenColor as the brush
                            // colour, and the brush is reset straight afterwards so later items do
                            // not inherit it. No pen or background pass is applied.
                            if ((Flags & 2) != 0)
                            {
                                drawingResource.GdiGraphics.SetBrush(PenColor);
                                drawingResource.GdiGraphics.PolyPolygon(Points, PointCount, Counts, Count);
                                drawingResource.GdiGraphics.ResetBrush();
                            }
                            else
                            {
                                // A hidden item gets here only when drawHide is true, and it then
                                // uses the hide pen instead of its own width and pattern. Bit 16
                                // tells SetPen to use round end caps.
                                if ((flags & 4) == 0)
                                {
                                    drawingResource.GdiGraphics.SetPen(PenColor, PenWidth, PenPattern, (flags & 16) >> 4 != 0);
                                }
                                else
                                {
                                    drawingResource.GdiGraphics.SetHidePen(PenColor);
                                }
                                // With bit 64 and a pen that is not solid, the figure is drawn
                                // twice. The first pass uses the pen set up by BeginBackgroundPen
                                // and closed by EndBackgroundPen, and the second pass below uses
                                // the current pen. A solid pen skips the first pass.
                                if ((Flags & 64) != 0 && !drawingResource.GdiGraphics.IsUsingSolidPen())
                                {
                                    drawingResource.GdiGraphics.BeginBackgroundPen(PenWidth, 1, (Flags & 16) >> 4 != 0);
                                    if ((Flags & 1) != 0)
                                    {
                                        drawingResource.GdiGraphics.PolyPolygon(Points, PointCount, Counts, Count);
                                    }
                                    else
                                    {
                                        drawingResource.GdiGraphics.PolyPolyline(Points, PointCount, Counts, Count);
                                    }
                                    drawingResource.GdiGraphics.EndBackgroundPen();
                                }
                                // Bit 1 draws closed rings; without it the figures stay open.
                                if ((Flags & 1) != 0)
                                {
                                    drawingResource.GdiGraphics.PolyPolygon(Points, PointCount, Counts, Count);
                                }
                                else
                                {
                                    drawingResource.GdiGraphics.PolyPolyline(Points, PointCount, Counts, Count);
                                }
                            }
                            GC.KeepAlive(this);
                        }
                    }
                }
            }

            /// <summary>
            /// Hidden items (bit 4) and bit 128 items are never exported, whatever Draw was told.
            /// With a positive MicrofigureSize, items whose range fits within it are dropped,
            /// except items with round end caps (bit 16), which are always kept.
            /// </summary>
            public override unsafe void Export(ExportResource exportResource)
            {
                if (!(Points == null || Counts == null))
                {
                    byte flags = Flags;
                    if ((flags & 128) == 0 && (flags & 4) == 0)
                    {
                        float microfigureSize = exportResource.MicrofigureSize;
                        if (!(microfigureSize > 0f) || (flags & 16) != 0 || !IsMicrofigure(microfigureSize))
                        {
                            flags = Flags;
                            // Filled figures are exported as one filled poly-polygon in PenColor.
                            if ((flags & 2) != 0)
                            {
                                exportResource.SetBrush(PenColor, false);
                                exportResource.Exporter.ExportFillPolyPolygon(Points, PointCount, Counts, Count);
                            }
                            else
                            {
                                // Unlike Draw, the background pass here runs for bit 64 whatever
                                // the pen pattern. It comes before the normal SetPen, so the
                                // exporter ends up with the item's own pen for the main pass.
                                if ((flags & 64) != 0)
                                {
                                    exportResource.SetPenWithBackgroundColor(PenWidth, 1, (flags & 16) >> 4 != 0);
                                    if ((Flags & 1) != 0)
                                    {
                                        exportResource.Exporter.ExportPolyPolygon(Points, PointCount, Counts, Count);
                                    }
                                    else
                                    {
                                        exportResource.Exporter.ExportPolyPolyline(Points, PointCount, Counts, Count);
                                    }
                                }
                                exportResource.SetPen(PenColor, PenWidth, PenPattern, (flags & 16) >> 4 != 0);
                                if ((Flags & 1) != 0)
                                {
                                    exportResource.Exporter.ExportPolyPolygon(Points, PointCount, Counts, Count);
                                }
                                else
                                {
                                    exportResource.Exporter.ExportPolyPolyline(Points, PointCount, Counts, Count);
                                }
                            }
                            GC.KeepAlive(this);
                        }
                    }
                }
            }

            /// <summary>
            /// Both branches release the same native buffers, so the disposing flag does not change
            /// what is freed.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseItem();
                }
                else
                {
                    FreeBuffers();
                }
            }

            /// <summary>
            /// Frees the buffers and suppresses finalization. GdiItems.Clear reaches this for every
            /// item of this type.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                GC.KeepAlive(this);
            }
        }

        partial class PolyBezierItem : Item, IDisposable
        {
            /// <summary>
            /// Native vertex buffer and its companion buffer below, handled exactly as in
            /// PolylinesItem and freed by FreeBuffers.
            /// </summary>
            unsafe void* Points;
            int PointCount;
            unsafe void* Counts;
            int Count;
            /// <summary>
            /// Draw and Export here read bits 4, 16 and 64 with the same meanings as in
            /// PolylinesItem. Bits 1, 2 and 128 are not consulted.
            /// </summary>
            public byte Flags;
            public short PenColor;
            public short PenWidth;
            public short PenPattern;

            private void ReleaseItem()
            {
                FreeBuffers();
            }

            private unsafe void FreeBuffers()
            {
                void* points = Points;
                if (points != null)
                {
                    Module1.free(points);
                }
                void* counts = Counts;
                if (counts != null)
                {
                    Module1.free(counts);
                }
                Points = null;
                Counts = null;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool IsMicrofigure(float microfigureSize)
            {
                RectangleF drawRange = GetDrawRange();
                bool isMicrofigure = drawRange.Width <= microfigureSize && drawRange.Height <= microfigureSize;
                GC.KeepAlive(this);
                return isMicrofigure;
            }

            /// <summary>
            /// Unlike polylines, SetPen gets no round-cap argument, and there is no fill or bit 128
            /// check. The background pass runs only for bit 64 with a pen that is not solid, and is
            /// followed by the normal pass.
            /// </summary>
            public override unsafe void Draw(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool drawHide)
            {
                if (!(Points == null || Counts == null))
                {
                    if (drawHide || (Flags & 4) == 0)
                    {
                        if ((Flags & 4) == 0)
                        {
                            drawingResource.GdiGraphics.SetPen(PenColor, PenWidth, PenPattern);
                        }
                        else
                        {
                            drawingResource.GdiGraphics.SetHidePen(PenColor);
                        }
                        if ((Flags & 64) != 0 && !drawingResource.GdiGraphics.IsUsingSolidPen())
                        {
                            drawingResource.GdiGraphics.BeginBackgroundPen(PenWidth, 1, (Flags & 16) >> 4 != 0);
                            drawingResource.GdiGraphics.PolyBezier(Points, PointCount, Counts, Count);
                            drawingResource.GdiGraphics.EndBackgroundPen();
                        }
                        drawingResource.GdiGraphics.PolyBezier(Points, PointCount, Counts, Count);
                        GC.KeepAlive(this);
                    }
                }
            }

            /// <summary>
            /// Hidden curves are never exported. With a positive MicrofigureSize, small curves are
            /// dropped too, without the round-cap exception that polylines have.
            /// </summary>
            public override unsafe void Export(ExportResource exportResource)
            {
                if (!(Points == null || Counts == null || (Flags & 4) != 0))
                {
                    float microfigureSize = exportResource.MicrofigureSize;
                    if (!(microfigureSize > 0f) || !IsMicrofigure(microfigureSize))
                    {
                        // With bit 64, a background pass using the item's width and pattern comes
                        // first, and the normal pen follows.
                        if ((Flags & 64) != 0)
                        {
                            exportResource.SetPenWithBackgroundColor(PenWidth, PenPattern, false);
                            exportResource.Exporter.ExportPolyBezier(Points, PointCount, Counts, Count);
                        }
                        exportResource.SetPen(PenColor, PenWidth, PenPattern);
                        exportResource.Exporter.ExportPolyBezier(Points, PointCount, Counts, Count);
                        GC.KeepAlive(this);
                    }
                }
            }

            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseItem();
                }
                else
                {
                    FreeBuffers();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                GC.KeepAlive(this);
            }
        }

        partial class PointItem : Item
        {
            /// <summary>
            /// Marker position, used as stored by the range, the hit tests, drawing and export.
            /// </summary>
            PointF point;
            PointMark.Type type;
            public short PenColor;
            public bool Hide;

            /// <summary>
            /// Zero-size rectangle at the point. Merged with RectangleF.Union, it still extends a
            /// combined range to include the point.
            /// </summary>
            public override RectangleF GetDrawRange()
            {
                RectangleF range = new RectangleF(point.X, point.Y, 0f, 0f);
                RectangleF result = range;
                GC.KeepAlive(this);
                return result;
            }

            /// <summary>
            /// Markers are never dropped from export for being small.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool IsMicrofigure(float microfigureSize)
            {
                return false;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Contains(double angle, RectangleF range)
            {
                // Point is ValleLia.Math.Point, taken as a copy of the field, so the rotation does
                // not move the stored position.
                Point point = (Point)this.point;
                point.RotateZ(angle);
                PointF rotated = (PointF)point;
                bool result = range.Contains(rotated);
                GC.KeepAlive(this);
                return result;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Contains(RectangleF range)
            {
                bool result = range.Contains(point);
                GC.KeepAlive(this);
                return result;
            }

            /// <summary>
            /// A point has no extent, so intersecting the range is the same test as containment.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Intersects(double angle, RectangleF range)
            {
                Point point = (Point)this.point;
                point.RotateZ(angle);
                PointF rotated = (PointF)point;
                bool result = range.Contains(rotated);
                GC.KeepAlive(this);
                return result;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Intersects(RectangleF range)
            {
                bool result = range.Contains(point);
                GC.KeepAlive(this);
                return result;
            }

            /// <summary>
            /// The marker is drawn with a pen in PenColor whose width and pattern arguments are
            /// both 1. A hidden marker is drawn only when drawHide is true.
            /// </summary>
            public override void Draw(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool drawHide)
            {
                if (drawHide || !Hide)
                {
                    drawingResource.GdiGraphics.SetPen(PenColor, 1, 1);
                    drawingResource.GdiGraphics.PointMark(point, type);
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Hidden markers are skipped whatever drawHide is. The drawing-side PointMark.Type is
            /// mapped to the exporter's own enum, and any value without a case falls back to
            /// ExporterPointType.Point.
            /// </summary>
            public override void Export(ExportResource exportResource)
            {
                if (!Hide)
                {
                    exportResource.SetPen(PenColor, 1, 1);
                    ExporterPointType exporterPointType;
                    switch (type)
                    {
                        case PointMark.Type.Rectangle:
                            exporterPointType = ExporterPointType.Rectangle;
                            break;
                        case PointMark.Type.Circle:
                            exporterPointType = ExporterPointType.Circle;
                            break;
                        case PointMark.Type.Plus:
                            exporterPointType = ExporterPointType.Plus;
                            break;
                        case PointMark.Type.Cross:
                            exporterPointType = ExporterPointType.Cross;
                            break;
                        case PointMark.Type.Mark:
                            exporterPointType = ExporterPointType.Mark;
                            break;
                        default:
                            exporterPointType = ExporterPointType.Point;
                            break;
                    }
                    exportResource.Exporter.ExportPoint(point, exporterPointType);
                    GC.KeepAlive(this);
                }
            }
        }

        partial class AxisItem : Item
        {
            /// <summary>
            /// Origin and direction of the arrow. Only the origin counts for the range and the hit
            /// tests.
            /// </summary>
            PointF point;
            PointF vector;
            public bool Hide;
            public float Length;
            public Color Color;
            public char Character;

            /// <summary>
            /// Zero-size rectangle at the origin, so the arrow's length and label play no part in
            /// ranges or hit tests.
            /// </summary>
            public override RectangleF GetDrawRange()
            {
                RectangleF range = new RectangleF(point.X, point.Y, 0f, 0f);
                RectangleF result = range;
                GC.KeepAlive(this);
                return result;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool IsMicrofigure(float microfigureSize)
            {
                return false;
            }

            /// <summary>
            /// Only the origin is tested, after rotation by angle. The shaft and label are ignored.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Contains(double angle, RectangleF range)
            {
                Point point = (Point)this.point;
                point.RotateZ(angle);
                PointF rotated = (PointF)point;
                bool result = range.Contains(rotated);
                GC.KeepAlive(this);
                return result;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Contains(RectangleF range)
            {
                bool result = range.Contains(point);
                GC.KeepAlive(this);
                return result;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Intersects(double angle, RectangleF range)
            {
                Point point = (Point)this.point;
                point.RotateZ(angle);
                PointF rotated = (PointF)point;
                bool result = range.Contains(rotated);
                GC.KeepAlive(this);
                return result;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Intersects(RectangleF range)
            {
                bool result = range.Contains(point);
                GC.KeepAlive(this);
                return result;
            }

            /// <summary>
            /// DrawArrow takes the colour directly, so no pen is set here. A hidden axis is drawn
            /// only when drawHide is true, and then in its normal colour.
            /// </summary>
            public override void Draw(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool drawHide)
            {
                if (drawHide || !Hide)
                {
                    drawingResource.GdiGraphics.DrawArrow(point, vector, Length, Color, Character);
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// SetPen gives the exporter a base pen first. The pen and brush colours are then
            /// overridden with Color before the arrow is written.
            /// </summary>
            public override void Export(ExportResource exportResource)
            {
                if (!Hide)
                {
                    exportResource.SetPen(1, 1, 1);
                    exportResource.Exporter.SetPenColor(Color);
                    exportResource.Exporter.SetBrushColor(Color, 1d);
                    exportResource.Exporter.ExportArrow(point, vector, Length, Character);
                    GC.KeepAlive(this);
                }
            }
        }

        partial class XlineItem : Item
        {
            /// <summary>
            /// Start point and direction. isBoth chooses between an infinite line through point
            /// (DrawXline, ExportXline) and a ray from point along vector (DrawRay, ExportRay).
            /// </summary>
            PointF point;
            PointF vector;
            bool isBoth;
            public short PenColor;
            public short PenWidth;
            public short PenPattern;
            public bool Hide;

            /// <summary>
            /// Approximates the unbounded line by stretching vector a million times from point, on
            /// both sides when isBoth is true. Example: point (1, 2), vector (0.5, -1) and isBoth
            /// false widen X to the right by 500000 and Y downward to 2 - 1000000. The result is a
            /// rectangle at (1, -999998) with width 500000 and height 1000000. A zero vector yields
            /// a zero-size rectangle at point.
            /// </summary>
            public override RectangleF GetDrawRange()
            {
                PointF leftTop = this.point;
                PointF rightBottom = this.point;
                if (this.isBoth)
                {
                    // Each axis is widened on the side its component points to. Handling the sign
                    // this way keeps width and height non-negative.
                    if (vector.X >= 0f)
                    {
                        leftTop.X -= vector.X * 1000000f;
                        rightBottom.X += vector.X * 1000000f;
                    }
                    else
                    {
                        leftTop.X += vector.X * 1000000f;
                        rightBottom.X -= vector.X * 1000000f;
                    }
                    if (vector.Y >= 0f)
                    {
                        leftTop.Y -= vector.Y * 1000000f;
                        rightBottom.Y += vector.Y * 1000000f;
                    }
                    else
                    {
                        leftTop.Y += vector.Y * 1000000f;
                        rightBottom.Y -= vector.Y * 1000000f;
                    }
                }
                else
                {
                    if (vector.X >= 0f)
                    {
                        rightBottom.X += vector.X * 1000000f;
                    }
                    else
                    {
                        leftTop.X += vector.X * 1000000f;
                    }
                    if (vector.Y >= 0f)
                    {
                        rightBottom.Y += vector.Y * 1000000f;
                    }
                    else
                    {
                        leftTop.Y += vector.Y * 1000000f;
                    }
                }
                float height = (float)(rightBottom.Y - leftTop.Y);
                float width = (float)(rightBottom.X - leftTop.X);
                RectangleF range = new RectangleF(leftTop.X, leftTop.Y, width, height);
                RectangleF result = range;
                GC.KeepAlive(this);
                return result;
            }

            /// <summary>
            /// Construction lines are never dropped from export for being small.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool IsMicrofigure(float microfigureSize)
            {
                return false;
            }

            /// <summary>
            /// An unbounded line never fits in a finite range. Only the degenerate case, where a
            /// near-zero vector reduces the line to a point, can be contained.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Contains(double angle, RectangleF range)
            {
                if (Calc.IsNearZero(vector.X) && Calc.IsNearZero(vector.Y))
                {
                    Point point = (Point)this.point;
                    point.RotateZ(angle);
                    PointF rotated = (PointF)point;
                    bool result = range.Contains(rotated);
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return false;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Contains(RectangleF range)
            {
                if (Calc.IsNearZero(vector.X) && Calc.IsNearZero(vector.Y))
                {
                    bool result = range.Contains(point);
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return false;
            }

            /// <summary>
            /// A hit when the rotated start point is inside range. Otherwise a degenerate line
            /// misses, and a real one is tested as a ray or a full line.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Intersects(double angle, RectangleF range)
            {
                Point point = (Point)this.point;
                point.RotateZ(angle);
                PointF rotatedPoint = (PointF)point;
                if (range.Contains(rotatedPoint))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                if (Calc.IsNearZero(vector.X) && Calc.IsNearZero(vector.Y))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // The direction is rotated by the same angle, so the line keeps its orientation
                // relative to the rotated point.
                Point direction = (Point)vector;
                direction.RotateZ(angle);
                if (!isBoth)
                {
                    PointF rayVector = (PointF)direction;
                    PointF rayPoint = (PointF)point;
                    bool result = Calc.IntersectsRay(range, rayPoint, rayVector);
                    GC.KeepAlive(this);
                    return result;
                }
                PointF xlineVector = (PointF)direction;
                PointF xlinePoint = (PointF)point;
                bool intersects = Calc.IntersectsXline(range, xlinePoint, xlineVector);
                GC.KeepAlive(this);
                return intersects;
            }

            /// <summary>
            /// Same test without rotation, using the stored point and vector.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool Intersects(RectangleF range)
            {
                if (range.Contains(point))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                if (Calc.IsNearZero(vector.X) && Calc.IsNearZero(vector.Y))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!isBoth)
                {
                    bool result = Calc.IntersectsRay(range, point, vector);
                    GC.KeepAlive(this);
                    return result;
                }
                bool intersects = Calc.IntersectsXline(range, point, vector);
                GC.KeepAlive(this);
                return intersects;
            }

            /// <summary>
            /// A line with a near-zero vector draws nothing. A hidden line reaches the drawing
            /// calls only when drawHide is true, and then uses the hide pen.
            /// </summary>
            public override void Draw(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool drawHide)
            {
                if (drawHide || !Hide)
                {
                    if (Calc.IsNearZero(vector.X) && Calc.IsNearZero(vector.Y))
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    if (!Hide)
                    {
                        drawingResource.GdiGraphics.SetPen(PenColor, PenWidth, PenPattern);
                    }
                    else
                    {
                        drawingResource.GdiGraphics.SetHidePen(PenColor);
                    }
                    if (!isBoth)
                    {
                        drawingResource.GdiGraphics.DrawRay(point, vector);
                    }
                    else
                    {
                        drawingResource.GdiGraphics.DrawXline(point, vector);
                    }
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Hidden and degenerate lines are left out. Any other line reaches the exporter with
            /// its point and direction as stored.
            /// </summary>
            public override void Export(ExportResource exportResource)
            {
                if (!Hide)
                {
                    if (Calc.IsNearZero(vector.X) && Calc.IsNearZero(vector.Y))
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    exportResource.SetPen(PenColor, PenWidth, PenPattern);
                    if (!isBoth)
                    {
                        exportResource.Exporter.ExportRay(point, vector);
                    }
                    else
                    {
                        exportResource.Exporter.ExportXline(point, vector);
                    }
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Only visible, non-degenerate lines are offered to search.
            /// </summary>
            public override void GetSearchLine(IDrawingSurface drawingSurface, SearchPoints searchPoints)
            {
                if (!Hide)
                {
                    if (Calc.IsNearZero(vector.X) && Calc.IsNearZero(vector.Y))
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    // The Y of both vector and point is negated, the same flip DummyItem applies
                    // to its stored points, before AddDrawLine receives them together with isBoth
                    // and the surface.
                    float y = -vector.Y;
                    PointF searchVector = new PointF(this.vector.X, y);
                    float y2 = -point.Y;
                    PointF searchPoint = new PointF(this.point.X, y2);
                    searchPoints.AddDrawLine(searchPoint, searchVector, isBoth, drawingSurface);
                    GC.KeepAlive(this);
                }
            }
        }
    }
}
