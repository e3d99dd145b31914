/*
 * Holds everything needed to render one drawing entity: line-type GDI items, text, back and front
 * images, fills and marks, plus a cached bounding rectangle built as items are added. The Add
 * methods grow drawRange or searchRange as items arrive. The search, intersection and containment
 * tests read those rectangles after mirroring the query rectangle's Y. Every draw or export path
 * calls BeginDraw or BeginExport first, and calls the matching EndDraw or EndExport only when
 * Begin returned true, because Begin may start a fixed colour that only End releases. One packed
 * flags word holds all boolean state, and next/prev chain entities into a doubly linked list.
 */
using System.Drawing;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Each item collection field stays null until the first item of its kind is added. Throughout
    /// the class, null means "no items of this kind", and every draw, export and test method simply
    /// skips a null collection.
    /// </summary>
    public class DrawEntity
    {
        /// <summary>
        /// Line-type items. GdiItems.Add returns the bounds of each added item, and the AddGdiItem
        /// overloads merge those bounds into drawRange.
        /// </summary>
        private GdiItems gdiItems;
        private TextItems textItems;
        /// <summary>
        /// Images drawn after text, above everything except marks. The backImageItems list below is
        /// drawn first, under fills and lines.
        /// </summary>
        private ImageItems frontImageItems;
        private ImageItems backImageItems;
        /// <summary>
        /// Fills are composed into this collection rather than appended, and their bounds are never
        /// merged into drawRange.
        /// </summary>
        private FillItems fillItems;
        /// <summary>
        /// Mark bounds depend on the display scale, so they are not folded into drawRange when
        /// added. GetDrawRange and the search tests ask the marks for their bounds at the scale in
        /// use.
        /// </summary>
        private MarkItems markItems;
        /// <summary>
        /// Union of the bounds of all GDI, text and image items. It is meaningful only while the
        /// enableDrawRange bit is set. Clear turns that bit off without resetting this rectangle,
        /// and the next Add then overwrites it instead of unioning with it.
        /// </summary>
        private RectangleF drawRange;
        /// <summary>
        /// Bounding box of the points and rectangles given to AddSearchRange. It is valid only
        /// while the enableSearchRange bit is set, and IsSearchPoint compares it with the caller's
        /// range without any Y mirroring.
        /// </summary>
        private RectangleF searchRange;
        /// <summary>
        /// Bit set behind every bool property of this class. Each constant below is a single
        /// distinct bit, so a property setter changes only its own bit. The values 16, 32, 64 and
        /// 128 are not assigned to any constant here.
        /// </summary>
        private uint flags;
        private const uint enableDrawRange = 1;
        private const uint enableSearchRange = 2;
        private const uint nonePaint = 4;
        private const uint finishedHiddenLine = 8;
        /// <summary>
        /// Bit 8 of flags. Draw and the DrawGdiItems/DrawTextItems methods read it directly as
        /// (flags &gt;&gt; 8 &amp; 1). For example, flags = 257 (256 + 1) gives 257 &gt;&gt; 8 = 1,
        /// then 1 &amp; 1 = 1, so hidden items are drawn.
        /// </summary>
        private const uint drawHideItems = 256;
        /// <summary>
        /// Records that BeginDraw or BeginExport started a fixed colour on the resource, so that
        /// EndDraw or EndExport knows it must call EndFixColor. Because this bit lives on the
        /// entity, each Begin must be paired with its own End before the entity is begun again.
        /// </summary>
        private const uint beginFixColor = 512;
        private const uint singleLayerStyle = 1024;
        private const uint marginClip = 2048;
        private const uint symbolDraw = 4096;
        private const uint disableMinimumCheck = 8192;
        private const uint temporaryColor = 16384;
        private const uint archiBaseLine = 32768;
        private const uint frontDraw = 65536;
        private const uint notSearch = 131072;
        private const uint behindExternal = 262144;
        private const uint electricWireDraw = 524288;
        /// <summary>
        /// Links for the enclosing doubly linked list; they are null at either end. Only Remove,
        /// InsertNext and InsertPrev in this class change them, while the Next and Prev properties
        /// expose them read-only.
        /// </summary>
        internal DrawEntity next;
        internal DrawEntity prev;
        public uint ID;
        /// <summary>
        /// The owning entity. The search tests return false when it is null, and Normal and Print
        /// drawing decline without it. Its FixColor, ForceFixColor, IsExternal, EditingModule and
        /// search-status members decide colours and hit-test eligibility.
        /// </summary>
        public IEntity Entity;
        /// <summary>
        /// A layer that is present but not displayed blocks searching, drawing and GetDrawRange.
        /// The layer's pen settings become the defaults pushed in BeginDraw and BeginExport. With a
        /// null layer, the search tests fail, while BeginDraw can still succeed in Rubber and Blink
        /// modes using built-in pen defaults.
        /// </summary>
        public DrawLayer DrawLayer;
        public DrawEntity()
        {
        }
        /// <summary>
        /// Private, like the enableSearchRange, drawHideItems and beginFixColor properties below,
        /// because only this class sets these bits. The MarshalAs U1 attributes on these bools
        /// marshal each one as a single byte.
        /// </summary>
        private bool EnableDrawRange
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & enableDrawRange) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                // Setting true ORs the bit in; setting false ANDs with its complement and leaves
                // the other bits untouched. For example, flags 0x101 with this bit (0x1) cleared
                // becomes 0x100.
                if (value)
                {
                    flags |= enableDrawRange;
                }
                else
                {
                    flags &= ~enableDrawRange;
                }
            }
        }
        private bool EnableSearchRange
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & enableSearchRange) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= enableSearchRange;
                }
                else
                {
                    flags &= ~enableSearchRange;
                }
            }
        }
        private bool DrawHideItems
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & drawHideItems) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= drawHideItems;
                }
                else
                {
                    flags &= ~drawHideItems;
                }
            }
        }
        private bool BeginFixColor
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & beginFixColor) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= beginFixColor;
                }
                else
                {
                    flags &= ~beginFixColor;
                }
            }
        }
        public bool NonePaint
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & nonePaint) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= nonePaint;
                }
                else
                {
                    flags &= ~nonePaint;
                }
            }
        }
        public bool FinishedHiddenLine
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & finishedHiddenLine) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= finishedHiddenLine;
                }
                else
                {
                    flags &= ~finishedHiddenLine;
                }
            }
        }
        /// <summary>
        /// When set and the layer has EnabledSinglePen, BeginDraw and BeginExport replace the pen
        /// width and pattern numbers with the layer's single-pen values wherever those are
        /// positive.
        /// </summary>
        public bool SingleLayerStyle
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & singleLayerStyle) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= singleLayerStyle;
                }
                else
                {
                    flags &= ~singleLayerStyle;
                }
            }
        }
        /// <summary>
        /// Selects MarginClipBounds instead of NormalClipBounds for BeginDraw's visibility test,
        /// and is passed on through SetMarginClip. In BeginExport it makes the exporter intersect
        /// its clip with the margin bounds.
        /// </summary>
        public bool MarginClip
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & marginClip) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= marginClip;
                }
                else
                {
                    flags &= ~marginClip;
                }
            }
        }
        /// <summary>
        /// Either this bit or ElectricWireDraw sends fills through FillSymbol or ExportSymbol
        /// instead of Fill or Export. Only when both bits are clear is the plain fill path used.
        /// </summary>
        public bool SymbolDraw
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & symbolDraw) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= symbolDraw;
                }
                else
                {
                    flags &= ~symbolDraw;
                }
            }
        }
        /// <summary>
        /// When set, BeginDraw skips the DrawMinimumSize test, so even entities smaller than that
        /// size on both axes are drawn.
        /// </summary>
        public bool DisableMinimumCheck
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & disableMinimumCheck) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= disableMinimumCheck;
                }
                else
                {
                    flags &= ~disableMinimumCheck;
                }
            }
        }
        /// <summary>
        /// Asks for the Temporary system colour. BeginDraw applies it in Normal mode and
        /// BeginExport applies it always, but only when no other fixed colour has begun and the
        /// layer's not-search colour did not apply.
        /// </summary>
        public bool TemporaryColor
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & temporaryColor) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= temporaryColor;
                }
                else
                {
                    flags &= ~temporaryColor;
                }
            }
        }
        public bool ArchiBaseLine
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & archiBaseLine) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= archiBaseLine;
                }
                else
                {
                    flags &= ~archiBaseLine;
                }
            }
        }
        public bool FrontDraw
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & frontDraw) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= frontDraw;
                }
                else
                {
                    flags &= ~frontDraw;
                }
            }
        }
        /// <summary>
        /// When set, IsSearchEntity and IsSearchPoint both return false, whatever the entity's and
        /// layer's own search settings are.
        /// </summary>
        public bool NotSearch
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & notSearch) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= notSearch;
                }
                else
                {
                    flags &= ~notSearch;
                }
            }
        }
        public bool BehindExternal
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & behindExternal) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= behindExternal;
                }
                else
                {
                    flags &= ~behindExternal;
                }
            }
        }
        public bool ElectricWireDraw
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (flags & electricWireDraw) != 0;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    flags |= electricWireDraw;
                }
                else
                {
                    flags &= ~electricWireDraw;
                }
            }
        }
        /// <summary>
        /// Read-only views of the list links. External code can walk the list this way but cannot
        /// relink it.
        /// </summary>
        public DrawEntity Next
        {
            get
            {
                return this.next;
            }
        }
        public DrawEntity Prev
        {
            get
            {
                return this.prev;
            }
        }
        /// <summary>
        /// Area-search test. Passing it requires an entity, a displayed layer and a clear notSearch
        /// bit. When notUseLayer is true, only the entity's NotSearch and IsStatusSearch decide
        /// eligibility; otherwise the layer's Search must also be true. An eligible entity is hit
        /// if its enabled drawRange intersects the Y-mirrored range, or if any mark intersects it
        /// at the given scale.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsSearchEntity(RectangleF range, float scale, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool notUseLayer)
        {
            var entity = this.Entity;
            if (entity != null)
            {
                if (this.DrawLayer is DrawLayer drawLayer && drawLayer.Display && (flags & notSearch) == 0)
                {
                    if (notUseLayer)
                    {
                        if (entity.NotSearch || !this.Entity.IsStatusSearch)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // This branch is intentionally empty. All three conditions must hold to
                        // carry on to the geometric test, and failing any one of them returns
                        // false.
                        if (!entity.NotSearch && this.Entity.IsStatusSearch && this.DrawLayer.Search)
                        {
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // Mirrors the query across the X axis so it uses the same Y sense as
                    // drawRange. For example, Y = 10 with Height = 5 (spanning 10 to 15) becomes Y
                    // = -15, spanning -15 to -10. The struct is a copy, so the caller's rectangle
                    // is unaffected.
                    float originalY = range.Y;
                    range.Y = -(range.Height + originalY);
                    // drawRange counts only when enabled. An entity whose geometry comes only from
                    // fills or marks has no drawRange and depends on the mark test below.
                    if ((flags & enableDrawRange) != 0 && range.IntersectsWith(this.drawRange))
                    {
                        return true;
                    }
                    else if (this.markItems is MarkItems markItems && markItems.Intersects(range, scale))
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Point-search test. It differs from IsSearchEntity in three ways: it uses
        /// IsStatusSearchPoint; the entity's NotUseLayerBySearchPoint acts like notUseLayer; and
        /// the layer passes if either Search or SearchPoint is true. It also checks searchRange
        /// first and can confirm a drawRange hit with a per-item intersection test.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsSearchPoint(RectangleF range, float scale, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool notUseLayer)
        {
            var entity = this.Entity;
            if (entity != null)
            {
                if (this.DrawLayer is DrawLayer drawLayer && drawLayer.Display && (flags & notSearch) == 0)
                {
                    if (notUseLayer || entity.NotUseLayerBySearchPoint)
                    {
                        if (entity.NotSearch || !this.Entity.IsStatusSearchPoint)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Eligibility needs the entity to be searchable for points and then the
                        // layer to allow either kind of search. Any failure returns false before
                        // the geometric tests.
                        if (!entity.NotSearch && this.Entity.IsStatusSearchPoint)
                        {
                            if (this.DrawLayer.Search || this.DrawLayer.SearchPoint)
                            {
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // searchRange is compared with the range exactly as the caller passed it, so
                    // points added through AddSearchRange must be in the query's own coordinates.
                    // A hit here returns true without looking at drawRange.
                    if ((flags & enableSearchRange) != 0 && range.IntersectsWith(this.searchRange))
                    {
                        return true;
                    }
                    // A copy of the unmirrored range is kept for Intersects, which mirrors Y
                    // itself. Passing the already mirrored copy would mirror it twice and bring it
                    // back to the original: -(H + -(H + Y)) = Y.
                    var orgRange = range;
                    float originalY = range.Y;
                    range.Y = -(range.Height + originalY);
                    if ((flags & enableDrawRange) != 0 && range.IntersectsWith(this.drawRange))
                    {
                        // When the entity asks for it, a drawRange hit is only a candidate. The
                        // per-item Intersects test must confirm it, and if that test fails, the
                        // mark test below still gets a chance.
                        if (this.Entity.UseIntersectsInIsSearchPoint)
                        {
                            if (this.Intersects(orgRange, scale))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                    // Marks receive the mirrored range and the scale, because their size on screen
                    // depends on the scale.
                    if (this.markItems is MarkItems markItems && markItems.Intersects(range, scale))
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Null is ignored. The first item's bounds become drawRange and set enableDrawRange; later
        /// items are unioned in. For example, a first range (0,0,10,10) followed by (5,5,10,10)
        /// gives (0,0,15,15).
        /// </summary>
        public void AddGdiItem(GdiXlineItem item)
        {
            if (item is null)
            {
                return;
            }
            if (this.gdiItems is null)
            {
                this.gdiItems = new GdiItems();
            }
            var range = this.gdiItems.Add(item);
            if ((flags & enableDrawRange) == 0)
            {
                this.drawRange = range;
                this.EnableDrawRange = true;
            }
            else
            {
                var drawRange = RectangleF.Union(range, this.drawRange);
                this.drawRange = drawRange;
            }
        }
        /// <summary>
        /// Same creation and bounds accumulation as the GdiXlineItem overload, applied to axis
        /// items; the overload below does the same for point items.
        /// </summary>
        public void AddGdiItem(GdiAxisItem item)
        {
            if (item is null)
            {
                return;
            }
            if (this.gdiItems is null)
            {
                this.gdiItems = new GdiItems();
            }
            var range = this.gdiItems.Add(item);
            if ((flags & enableDrawRange) == 0)
            {
                this.drawRange = range;
                this.EnableDrawRange = true;
            }
            else
            {
                var drawRange = RectangleF.Union(range, this.drawRange);
                this.drawRange = drawRange;
            }
        }
        public void AddGdiItem(GdiPointItem item)
        {
            if (item is null)
            {
                return;
            }
            if (this.gdiItems is null)
            {
                this.gdiItems = new GdiItems();
            }
            var range = this.gdiItems.Add(item);
            if ((flags & enableDrawRange) == 0)
            {
                this.drawRange = range;
                this.EnableDrawRange = true;
            }
            else
            {
                var drawRange = RectangleF.Union(range, this.drawRange);
                this.drawRange = drawRange;
            }
        }
        /// <summary>
        /// The general GdiItem overload also drops items that report Empty. That check runs before
        /// the collection is created, so an empty item never allocates gdiItems or touches
        /// drawRange.
        /// </summary>
        public void AddGdiItem(GdiItem item)
        {
            if (item is null)
            {
                return;
            }
            if (item.Empty)
            {
                return;
            }
            if (this.gdiItems is null)
            {
                this.gdiItems = new GdiItems();
            }
            var range = this.gdiItems.Add(item);
            if ((flags & enableDrawRange) == 0)
            {
                this.drawRange = range;
                this.EnableDrawRange = true;
            }
            else
            {
                var drawRange = RectangleF.Union(range, this.drawRange);
                this.drawRange = drawRange;
            }
        }
        /// <summary>
        /// Null and Empty items are ignored. UpdateDrawRange must run before DrawRange is read;
        /// otherwise drawRange would absorb whatever bounds the item held before. The first text
        /// item, like the first GDI item, replaces the disabled drawRange instead of unioning with
        /// it.
        /// </summary>
        public void AddTextItem(TextItem item)
        {
            if (item is null)
            {
                return;
            }
            if (item.Empty)
            {
                return;
            }
            item.UpdateDrawRange();
            if ((flags & enableDrawRange) == 0)
            {
                this.drawRange = item.DrawRange;
                this.EnableDrawRange = true;
            }
            else
            {
                var drawRange = RectangleF.Union(item.DrawRange, this.drawRange);
                this.drawRange = drawRange;
            }
            if (this.textItems is null)
            {
                this.textItems = new TextItems();
            }
            this.textItems.Add(item);
        }
        /// <summary>
        /// The front argument chooses which list receives the image: true puts it above text, false
        /// puts it under fills and lines. Either way, the image's freshly updated bounds are merged
        /// into drawRange.
        /// </summary>
        public void AddImageItem(ImageItem item, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool front)
        {
            if (item is null)
            {
                return;
            }
            if (item.Empty)
            {
                return;
            }
            item.UpdateDrawRange();
            if ((flags & enableDrawRange) == 0)
            {
                this.drawRange = item.DrawRange;
                this.EnableDrawRange = true;
            }
            else
            {
                var drawRange = RectangleF.Union(item.DrawRange, this.drawRange);
                this.drawRange = drawRange;
            }
            if (front)
            {
                if (this.frontImageItems is null)
                {
                    this.frontImageItems = new ImageItems();
                }
                this.frontImageItems.Add(item);
            }
            else
            {
                if (this.backImageItems is null)
                {
                    this.backImageItems = new ImageItems();
                }
                this.backImageItems.Add(item);
            }
        }
        /// <summary>
        /// Null and Empty fills are dropped. UpdateFillRange runs before Compose so the collection
        /// sees current bounds. Fill bounds do not extend drawRange, so drawing depends on other
        /// items or marks supplying a range.
        /// </summary>
        public void AddFillItem(FillItem item)
        {
            if (item is null)
            {
                return;
            }
            if (item.Empty)
            {
                return;
            }
            item.UpdateFillRange();
            if (this.fillItems is null)
            {
                this.fillItems = new FillItems();
            }
            this.fillItems.Compose(item);
        }
        /// <summary>
        /// Marks skip the Empty check and any range update here. Their bounds are asked for at draw
        /// or search time with the current scale.
        /// </summary>
        public void AddMarkItem(MarkItem item)
        {
            if (item is null)
            {
                return;
            }
            if (this.markItems is null)
            {
                this.markItems = new MarkItems();
            }
            this.markItems.Add(item);
        }
        /// <summary>
        /// A point becomes a zero-size rectangle, so repeated points union into their bounding box.
        /// For example, (1,2) followed by (4,6) gives a searchRange of (1,2,3,4).
        /// </summary>
        public void AddSearchRange(PointF point)
        {
            var range = new RectangleF(point.X, point.Y, 0, 0);
            this.AddSearchRange(range);
        }
        /// <summary>
        /// The first call replaces the disabled rectangle and enables it; later calls union into
        /// it. Only Clear disables it again.
        /// </summary>
        public void AddSearchRange(RectangleF range)
        {
            if ((flags & enableSearchRange) == 0)
            {
                this.searchRange = range;
                this.EnableSearchRange = true;
            }
            else
            {
                var searchRange = RectangleF.Union(range, this.searchRange);
                this.searchRange = searchRange;
            }
        }
        /// <summary>
        /// Hands all GDI items to the last text item, together with this entity's whole drawRange,
        /// then drops them here. After this, this entity no longer draws, exports or hit-tests
        /// those items itself. When there are no GDI items or no text items, nothing changes.
        /// </summary>
        public void GdiItemIntoTextItem()
        {
            if (this.gdiItems is GdiItems gdiItems)
            {
                if (this.textItems is null || this.textItems.Count <= 0)
                {
                    return;
                }
                this.textItems.List[this.textItems.Count - 1].SetGdiItems(gdiItems, this.drawRange);
                this.gdiItems = null;
            }
        }
        /// <summary>
        /// Clears each collection's contents, then drops the references so the Is*Empty methods
        /// report true. Turning off both range bits makes the next Add start fresh bounds. All
        /// other flags, including the style bits, survive.
        /// </summary>
        public void Clear()
        {
            if (this.gdiItems is GdiItems gdiItems)
            {
                gdiItems.Clear();
            }
            if (this.fillItems is FillItems fillItems)
            {
                fillItems.Clear();
            }
            if (this.textItems is TextItems textItems)
            {
                textItems.Clear();
            }
            if (this.frontImageItems is ImageItems frontImageItems)
            {
                frontImageItems.Clear();
            }
            if (this.backImageItems is ImageItems backImageItems)
            {
                backImageItems.Clear();
            }
            if (this.markItems is MarkItems markItems)
            {
                markItems.Clear();
            }
            this.gdiItems = null;
            this.fillItems = null;
            this.textItems = null;
            this.frontImageItems = null;
            this.backImageItems = null;
            this.markItems = null;
            this.EnableDrawRange = false;
            this.EnableSearchRange = false;
        }
        /// <summary>
        /// These checks look only at whether a collection exists, not at how many items it holds. A
        /// collection counts as present once created, and only Clear and GdiItemIntoTextItem set
        /// them back to null.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsGdiItemsEmpty()
        {
            return this.gdiItems is null;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsTextItemsEmpty()
        {
            return this.textItems is null;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsFrontImageItemsEmpty()
        {
            return this.frontImageItems is null;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsBackImageItemsEmpty()
        {
            return this.backImageItems is null;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsFillItemsEmpty()
        {
            return this.fillItems is null;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsMarkItemsEmpty()
        {
            return this.markItems is null;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsEmpty()
        {
            return gdiItems is null && textItems is null && this.frontImageItems is null && this.backImageItems is null && this.markItems is null;
        }
        /// <summary>
        /// Rotated hit test. It mirrors Y, then asks each collection in turn (GDI, text, front
        /// images, back images, marks) and returns at the first one that intersects. Absent
        /// collections are skipped, so an entity with nothing returns false.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Intersects(double angle, RectangleF range, float scale)
        {
            float originalY = range.Y;
            range.Y = -(range.Height + originalY);
            if (this.gdiItems is GdiItems gdiItems && gdiItems.Intersects(angle, range))
            {
                return true;
            }
            else if (this.textItems is TextItems textItems && textItems.Intersects(angle, range))
            {
                return true;
            }
            else if (this.frontImageItems is ImageItems frontImageItems && frontImageItems.Intersects(angle, range))
            {
                return true;
            }
            else if (this.backImageItems is ImageItems backImageItems && backImageItems.Intersects(angle, range))
            {
                return true;
            }
            else if (this.markItems is MarkItems markItems && markItems.Intersects(angle, range, scale))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unrotated form of the same any-collection test. IsSearchPoint calls it with its
        /// unmirrored copy, because the mirroring happens here.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Intersects(RectangleF range, float scale)
        {
            float originalY = range.Y;
            range.Y = -(range.Height + originalY);
            if (this.gdiItems is GdiItems gdiItems && gdiItems.Intersects(range))
            {
                return true;
            }
            else if (this.textItems is TextItems textItems && textItems.Intersects(range))
            {
                return true;
            }
            else if (this.frontImageItems is ImageItems frontImageItems && frontImageItems.Intersects(range))
            {
                return true;
            }
            else if (this.backImageItems is ImageItems backImageItems && backImageItems.Intersects(range))
            {
                return true;
            }
            else if (this.markItems is MarkItems markItems && markItems.Intersects(range, scale))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Containment needs every present collection to contain the mirrored range; the first
        /// refusal returns false. For example, with GDI and text present and text refusing, the
        /// result is false even though GDI passed.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Contains(double angle, RectangleF range, float scale)
        {
            float originalY = range.Y;
            range.Y = -(range.Height + originalY);
            bool anyItems = false;
            if (this.gdiItems is GdiItems gdiItems)
            {
                anyItems = true;
                if (!gdiItems.Contains(angle, range))
                {
                    return false;
                }
            }
            if (this.textItems is TextItems textItems)
            {
                anyItems = true;
                if (!textItems.Contains(angle, range))
                {
                    return false;
                }
            }
            if (this.frontImageItems is ImageItems frontImageItems)
            {
                anyItems = true;
                if (!frontImageItems.Contains(angle, range))
                {
                    return false;
                }
            }
            if (this.backImageItems is ImageItems backImageItems)
            {
                anyItems = true;
                if (!backImageItems.Contains(angle, range))
                {
                    return false;
                }
            }
            if (this.markItems is MarkItems markItems)
            {
                anyItems = true;
                if (!markItems.Contains(angle, range, scale))
                {
                    return false;
                }
            }
            // Without this flag, an entity with no collections would be contained vacuously. It
            // returns false instead.
            return anyItems;
        }
        /// <summary>
        /// Unrotated form of the same all-collections containment rule, with the same false result
        /// when no collection exists.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Contains(RectangleF range, float scale)
        {
            float originalY = range.Y;
            range.Y = -(range.Height + originalY);
            bool anyItems = false;
            if (this.gdiItems is GdiItems gdiItems)
            {
                anyItems = true;
                if (!gdiItems.Contains(range))
                {
                    return false;
                }
            }
            if (this.textItems is TextItems textItems)
            {
                anyItems = true;
                if (!textItems.Contains(range))
                {
                    return false;
                }
            }
            if (this.frontImageItems is ImageItems frontImageItems)
            {
                anyItems = true;
                if (!frontImageItems.Contains(range))
                {
                    return false;
                }
            }
            if (this.backImageItems is ImageItems backImageItems)
            {
                anyItems = true;
                if (!backImageItems.Contains(range))
                {
                    return false;
                }
            }
            if (this.markItems is MarkItems markItems)
            {
                anyItems = true;
                if (!markItems.Contains(range, scale))
                {
                    return false;
                }
            }
            return anyItems;
        }
        /// <summary>
        /// Draws in a fixed stacking order: back images, then fills and lines, then text, then
        /// front images, then marks on top. Nothing is drawn when BeginDraw declines, and EndDraw
        /// runs only on the path where BeginDraw succeeded.
        /// </summary>
        public void Draw(DrawingResource drawingResource)
        {
            if (this.BeginDraw(drawingResource))
            {
                if (this.backImageItems is ImageItems backImageItems)
                {
                    backImageItems.Draw(drawingResource);
                }
                // Fills and lines share one BeginGdi/EndGdi bracket, opened only when at least one
                // of the two collections exists. Fills are drawn first, so lines appear over them.
                if (this.fillItems != null || this.gdiItems != null)
                {
                    drawingResource.BeginGdi();
                    if (this.fillItems is FillItems fillItems)
                    {
                        var localFlags = this.flags;
                        // Copies the flags word once and chooses the symbol fill when either the
                        // symbol or the electric-wire bit is set.
                        if ((localFlags & symbolDraw) == 0 && (localFlags & electricWireDraw) == 0)
                        {
                            fillItems.Fill(drawingResource);
                        }
                        else
                        {
                            fillItems.FillSymbol(drawingResource);
                        }
                    }
                    if (this.gdiItems is GdiItems gdiItems)
                    {
                        // Reads the drawHideItems bit that BeginDraw just set for the current
                        // mode; for example, it is always 1 after a Blink-mode BeginDraw.
                        int drawHideItems = (int)(this.flags >> 8 & 1u);
                        gdiItems.Draw(drawingResource, drawHideItems != 0);
                    }
                    drawingResource.EndGdi();
                }
                if (this.textItems is TextItems textItems)
                {
                    int drawHideItems = (int)(this.flags >> 8 & 1u);
                    textItems.Draw(drawingResource, drawHideItems != 0);
                }
                if (this.frontImageItems is ImageItems frontImageItems)
                {
                    frontImageItems.Draw(drawingResource);
                }
                if (this.markItems is MarkItems markItems)
                {
                    markItems.Draw(drawingResource);
                }
                this.EndDraw(drawingResource);
            }
        }
        /// <summary>
        /// The collection is checked before BeginDraw because BeginDraw may start a fixed colour
        /// that only EndDraw ends. This way BeginDraw runs only when there is something to draw.
        /// </summary>
        public void DrawGdiItems(DrawingResource drawingResource)
        {
            if (this.gdiItems is GdiItems gdiItems && this.BeginDraw(drawingResource))
            {
                int drawHideItems = (int)(this.flags >> 8 & 1u);
                gdiItems.Draw(drawingResource, drawHideItems != 0);
                this.EndDraw(drawingResource);
            }
        }
        public void DrawTextItems(DrawingResource drawingResource)
        {
            if (this.textItems is TextItems textItems && this.BeginDraw(drawingResource))
            {
                int drawHideItems = (int)(this.flags >> 8 & 1u);
                textItems.Draw(drawingResource, drawHideItems != 0);
                this.EndDraw(drawingResource);
            }
        }
        /// <summary>
        /// The selected list is checked for null before BeginDraw for the same pairing reason, and
        /// again after it so that only that one list is drawn.
        /// </summary>
        public void DrawImageItems(DrawingResource drawingResource, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool front)
        {
            if (front)
            {
                if (this.frontImageItems is null)
                {
                    return;
                }
            }
            else
            {
                if (this.backImageItems is null)
                {
                    return;
                }
            }
            if (this.BeginDraw(drawingResource))
            {
                if (front)
                {
                    this.frontImageItems.Draw(drawingResource);
                }
                else
                {
                    this.backImageItems.Draw(drawingResource);
                }
                this.EndDraw(drawingResource);
            }
        }
        /// <summary>
        /// Draws the fills alone, choosing the symbol path by the same two flag bits that Draw
        /// uses.
        /// </summary>
        public void DrawFillItems(DrawingResource drawingResource)
        {
            if (this.fillItems is FillItems fillItems && this.BeginDraw(drawingResource))
            {
                var localFlags = this.flags;
                if ((localFlags & symbolDraw) == 0 && (localFlags & electricWireDraw) == 0)
                {
                    fillItems.Fill(drawingResource);
                }
                else
                {
                    fillItems.FillSymbol(drawingResource);
                }
                this.EndDraw(drawingResource);
            }
        }
        /// <summary>
        /// Draws the marks alone inside a Begin/End pair, skipped when the entity has none.
        /// </summary>
        public void DrawMarkItems(DrawingResource drawingResource)
        {
            if (this.markItems is MarkItems markItems && this.BeginDraw(drawingResource))
            {
                markItems.Draw(drawingResource);
                this.EndDraw(drawingResource);
            }
        }
        /// <summary>
        /// Decides whether the entity is visible and prepares the resource for it. The steps run in
        /// order: hide-in-command check, layer display, range, clip, minimum size, fixed colour by
        /// priority, mode-specific colour, external colour, then the layer's pen defaults. A true
        /// result obliges the caller to call EndDraw.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool BeginDraw(DrawingResource drawingResource)
        {
            // The entity itself decides whether the resource's current command hides it.
            if (this.Entity is IEntity entity2 && entity2.IsHideEntityInCommand(drawingResource.HideEntityInCommand))
            {
                return false;
            }
            if (this.DrawLayer is DrawLayer drawLayer && !drawLayer.Display)
            {
                return false;
            }
            RectangleF range = default;
            // Uses the resource's scale so that scale-dependent mark bounds are included. With no
            // range at all there is nothing to place, so the entity is not drawn.
            if (!this.GetDrawRange(drawingResource.Scale, ref range))
            {
                return false;
            }
            // With margin clipping on, entities flagged marginClip are tested against the margin
            // bounds and all others against the normal bounds. Otherwise the plain ClipBounds
            // apply.
            if (drawingResource.EnableMarginClip)
            {
                if ((flags & marginClip) != 0)
                {
                    if (!drawingResource.MarginClipBounds.IntersectsWith(range))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!drawingResource.NormalClipBounds.IntersectsWith(range))
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (!drawingResource.ClipBounds.IntersectsWith(range))
                {
                    return false;
                }
            }
            // An entity is skipped only when both its width and its height are below
            // DrawMinimumSize. For example, with a minimum of 2, a 1 x 5 range is still drawn,
            // while a 1 x 1 range is not.
            if ((flags & disableMinimumCheck) == 0)
            {
                float width = range.Width;
                if (width < drawingResource.DrawMinimumSize)
                {
                    float height = range.Height;
                    if (height < drawingResource.DrawMinimumSize)
                    {
                        return false;
                    }
                }
            }
            // These bits persist on the entity from the previous draw, so they are reset before
            // each pass decides them again.
            this.DrawHideItems = false;
            this.BeginFixColor = false;
            // A non-zero entity colour index is resolved in this order: document colour table,
            // then the background marker 999, then system colours, then custom colours. The first
            // source that accepts the index wins, and an index accepted by none starts no fixed
            // colour.
            if (this.Entity is IEntity entity && entity.FixColor is short fixColor && fixColor != 0)
            {
                // ForceFixColor selects the NormalByForce mask instead of Normal; the chosen mask
                // goes with the colour to BeginFixColor.
                DrawingResource.FixColorFlags mask;
                if (!entity.ForceFixColor)
                {
                    mask = DrawingResource.FixColorFlags.Normal;
                }
                else
                {
                    mask = DrawingResource.FixColorFlags.NormalByForce;
                }
                if (drawingResource.Colors.IsEnableIndex(fixColor))
                {
                    var color = drawingResource.Colors[fixColor].Color;
                    drawingResource.BeginFixColor(color, mask);
                    this.BeginFixColor = true;
                }
                else
                {
                    if (fixColor == 999)
                    {
                        drawingResource.BeginFixColor(drawingResource.BackgroundColor, mask);
                        this.BeginFixColor = true;
                    }
                    else if (Application.SystemColors.IsEnableIndex(fixColor))
                    {
                        drawingResource.BeginFixColor(Application.SystemColors[fixColor], mask);
                        this.BeginFixColor = true;
                    }
                    else if (Application.CustomColors.IsEnableIndex(fixColor))
                    {
                        Color fixCustomColor = default;
                        Color color2 = Application.CustomColors[fixColor];
                        // A custom colour identical to the background would be invisible, so its
                        // RGB bits are inverted while alpha is kept. For example, 0xFFFFFFFF XOR
                        // 0xFFFFFF gives 0xFF000000.
                        if (color2.ToArgb() == drawingResource.BackgroundColor.ToArgb())
                        {
                            var color = Application.CustomColors[fixColor];
                            fixCustomColor = Color.FromArgb(color.ToArgb() ^ 0xffffff);
                        }
                        else
                        {
                            fixCustomColor = Application.CustomColors[fixColor];
                        }
                        drawingResource.BeginFixColor(fixCustomColor, mask);
                        this.BeginFixColor = true;
                    }
                }
            }
            // Each mode adds its own colouring, and every branch respects a fixed colour already
            // begun by checking the beginFixColor bit first.
            DrawingResource.ModeFlags mode = drawingResource.Mode;
            if (mode == DrawingResource.ModeFlags.Normal)
            {
                // Normal mode needs both an entity and a layer. Before declining, it ends any
                // fixed colour started above, because EndDraw will not be called after a false
                // result.
                if (!(this.Entity is IEntity entity3) || !(this.DrawLayer is DrawLayer drawLayer2))
                {
                    if ((flags & beginFixColor) != 0)
                    {
                        drawingResource.EndFixColor();
                        this.BeginFixColor = false;
                    }
                    return false;
                }
                // Layers that are not searchable can tint their entities. An index the document
                // table rejects falls back to index 8. This applies only when the entity has no
                // fixed colour of its own.
                if (!drawLayer2.Search && drawLayer2.UseNotSearchColor)
                {
                    if ((flags & beginFixColor) == 0)
                    {
                        short notSearchLayerColor = drawLayer2.NotSearchColor;
                        if (!drawingResource.Colors.IsEnableIndex(notSearchLayerColor))
                        {
                            notSearchLayerColor = 8;
                        }
                        var color = drawingResource.Colors[notSearchLayerColor].Color;
                        drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.NotSearchByLayer);
                        this.BeginFixColor = true;
                    }
                }
                else if (((flags & temporaryColor) != 0 || (drawingResource.EditingModule && !entity3.EditingModule)) && (flags & beginFixColor) == 0)
                {
                    // Reached when the temporary bit is set, or when the resource is in an editing
                    // module the entity does not belong to, and no colour has begun yet.
                    var color = Application.SystemColors.Temporary;
                    drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Temporary);
                    this.BeginFixColor = true;
                }
            }
            else if (mode == DrawingResource.ModeFlags.Print || mode == DrawingResource.ModeFlags.PrintPreview)
            {
                if (this.Entity == null || !(this.DrawLayer is DrawLayer))
                {
                    return false;
                }
                // Printing applies the non-search layer tint too, unless the resource opts out
                // through NotUseNonSearchLayerColor. The same fallback to index 8 applies.
                if (!drawingResource.NotUseNonSearchLayerColor && !this.DrawLayer.Search && this.DrawLayer.UseNotSearchColor && (flags & beginFixColor) == 0)
                {
                    short notSearchLayerColor = this.DrawLayer.NotSearchColor;
                    if (!drawingResource.Colors.IsEnableIndex(notSearchLayerColor))
                    {
                        notSearchLayerColor = 8;
                    }
                    var color = drawingResource.Colors[notSearchLayerColor].Color;
                    drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.NotSearchByLayer);
                    this.BeginFixColor = true;
                }
            }
            else if (mode == DrawingResource.ModeFlags.Rubber)
            {
                // Rubber mode draws hidden items according to the resource's setting. Selected
                // entities get the selected or selected-external system colour unless a colour is
                // already fixed.
                this.DrawHideItems = drawingResource.DrawHideItemsInRubber;
                if (this.Entity is IEntity selectedEntity && selectedEntity.IsDrawSelectColor && (flags & beginFixColor) == 0)
                {
                    if (this.Entity.IsExternal)
                    {
                        var color = Application.SystemColors.SelectedExternalEntity;
                        drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                    }
                    else
                    {
                        var color = Application.SystemColors.SelectedEntity;
                        drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Selected);
                    }
                    this.BeginFixColor = true;
                }
            }
            else if (mode == DrawingResource.ModeFlags.Blink)
            {
                // Blink mode always draws hidden items.
                this.DrawHideItems = true;
            }
            // The external-entity colour has the lowest priority. It applies in any mode, but only
            // when nothing earlier fixed a colour and the resource enables it.
            if ((flags & beginFixColor) == 0 && this.Entity is IEntity entity4 && entity4.IsExternal && drawingResource.EnabledExternalColor)
            {
                drawingResource.BeginFixColor(drawingResource.ExternalColor, DrawingResource.FixColorFlags.External);
                this.BeginFixColor = true;
            }
            // Defaults used when there is no layer: painting on, colour, width and pattern numbers
            // 1, and no overrides (0).
            bool paint = true;
            short defaultColorNo = 1;
            short widthNo = 1;
            short patternNo = 1;
            short overrideColorNo = 0;
            short overrideWidthNo = 0;
            short overridePatternNo = 0;
            drawLayer = this.DrawLayer;
            if (drawLayer != null)
            {
                paint = drawLayer.Paint;
                defaultColorNo = drawLayer.PenColor;
                widthNo = drawLayer.PenWidth;
                patternNo = drawLayer.PenPattern;
                overrideColorNo = drawLayer.OverridePenColor;
                overrideWidthNo = drawLayer.OverridePenWidth;
                overridePatternNo = drawLayer.OverridePenPattern;
                // Single-pen values of 0 or less keep the normal value. For example,
                // SinglePenWidth 0 with PenWidth 3 leaves the width at 3, while SinglePenPattern 2
                // replaces the pattern.
                if ((flags & singleLayerStyle) != 0)
                {
                    if (drawLayer.EnabledSinglePen)
                    {
                        var singlePenWidth = drawLayer.SinglePenWidth;
                        if (singlePenWidth <= 0)
                        {
                            singlePenWidth = widthNo;
                        }
                        widthNo = singlePenWidth;
                        var singlePenPattern = drawLayer.SinglePenPattern;
                        if (singlePenPattern <= 0)
                        {
                            singlePenPattern = patternNo;
                        }
                        patternNo = singlePenPattern;
                        var overrideSinglePenWidth = drawLayer.OverrideSinglePenWidth;
                        if (overrideSinglePenWidth <= 0)
                        {
                            overrideSinglePenWidth = overrideWidthNo;
                        }
                        overrideWidthNo = overrideSinglePenWidth;
                        var overrideSinglePenPattern = drawLayer.OverrideSinglePenPattern;
                        if (overrideSinglePenPattern <= 0)
                        {
                            overrideSinglePenPattern = overridePatternNo;
                        }
                        overridePatternNo = overrideSinglePenPattern;
                    }
                }
            }
            // These defaults are written into the shared resource on every call, so each entity's
            // Begin overwrites the previous entity's pen state before its items draw.
            drawingResource.Paint = paint;
            drawingResource.DefaultColorNo = defaultColorNo;
            drawingResource.DefaultWidthNo = widthNo;
            drawingResource.DefaultPatternNo = patternNo;
            drawingResource.OverrideColorNo = overrideColorNo;
            drawingResource.OverrideWidthNo = overrideWidthNo;
            drawingResource.OverridePatternNo = overridePatternNo;
            // Tells the resource whether this entity's items clip to the margin, matching the
            // bounds test used above.
            drawingResource.SetMarginClip((flags & marginClip) != 0);
            return true;
        }
        /// <summary>
        /// Ends the fixed colour only if this entity's Begin started one, then flushes the
        /// resource's pending output.
        /// </summary>
        public void EndDraw(DrawingResource drawingResource)
        {
            if ((flags & beginFixColor) != 0)
            {
                drawingResource.EndFixColor();
            }
            drawingResource.Flush();
        }
        /// <summary>
        /// Exports in the same stacking order as Draw: back images, fills, lines, text, front
        /// images, marks. No GDI bracket is needed around fills and lines here.
        /// </summary>
        public void Export(ExportResource exportResource)
        {
            if (this.BeginExport(exportResource))
            {
                if (this.backImageItems is ImageItems backImageItems)
                {
                    backImageItems.Export(exportResource);
                }
                var fillItems = this.fillItems;
                if (fillItems != null || this.gdiItems != null)
                {
                    if (fillItems != null)
                    {
                        var localFlags = this.flags;
                        if ((localFlags & symbolDraw) == 0 && (localFlags & electricWireDraw) == 0)
                        {
                            fillItems.Export(exportResource);
                        }
                        else
                        {
                            fillItems.ExportSymbol(exportResource);
                        }
                    }
                    if (this.gdiItems is GdiItems gdiItems)
                    {
                        gdiItems.Export(exportResource);
                    }
                }
                if (this.textItems is TextItems textItems)
                {
                    textItems.Export(exportResource);
                }
                if (this.frontImageItems is ImageItems frontImageItems)
                {
                    frontImageItems.Export(exportResource);
                }
                if (this.markItems is MarkItems markItems)
                {
                    markItems.Export(exportResource);
                }
                this.EndExport(exportResource);
            }
        }
        /// <summary>
        /// As with the draw variants, the collection is checked before BeginExport so that its
        /// fixed colour and the exporter's SaveState are always matched by EndExport.
        /// </summary>
        public void ExportGdiItems(ExportResource exportResource)
        {
            if (this.gdiItems is GdiItems gdiItems && this.BeginExport(exportResource))
            {
                gdiItems.Export(exportResource);
                this.EndExport(exportResource);
            }
        }
        public void ExportTextItems(ExportResource exportResource)
        {
            if (this.textItems is TextItems textItems && this.BeginExport(exportResource))
            {
                textItems.Export(exportResource);
                this.EndExport(exportResource);
            }
        }
        public void ExportImageItems(ExportResource exportResource, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool front)
        {
            if (front)
            {
                if (this.frontImageItems is null)
                {
                    return;
                }
            }
            else
            {
                if (this.backImageItems is null)
                {
                    return;
                }
            }
            if (this.BeginExport(exportResource))
            {
                if (front)
                {
                    this.frontImageItems.Export(exportResource);
                }
                else
                {
                    this.backImageItems.Export(exportResource);
                }
                this.EndExport(exportResource);
            }
        }
        public void ExportFillItems(ExportResource exportResource)
        {
            if (this.fillItems is FillItems fillItems && this.BeginExport(exportResource))
            {
                var localFlags = this.flags;
                if ((localFlags & symbolDraw) == 0 && (localFlags & electricWireDraw) == 0)
                {
                    fillItems.Export(exportResource);
                }
                else
                {
                    fillItems.ExportSymbol(exportResource);
                }
                this.EndExport(exportResource);
            }
        }
        public void ExportMarkItems(ExportResource exportResource)
        {
            if (this.markItems is MarkItems markItems && this.BeginExport(exportResource))
            {
                markItems.Export(exportResource);
                this.EndExport(exportResource);
            }
        }
        /// <summary>
        /// Prepares export of this entity. It uses scale 1 for mark bounds, tests visibility
        /// against the exporter's clip bounds, and resolves the fixed colour with the same priority
        /// chain as BeginDraw. Layer-based colours and pen defaults are applied only when both an
        /// entity and a layer exist. A true result leaves an exporter state saved, which EndExport
        /// restores.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool BeginExport(ExportResource exportResource)
        {
            RectangleF range = default;
            // Export measures marks at scale 1 rather than at a display scale.
            if (!this.GetDrawRange(1, ref range))
            {
                return false;
            }
            if (!exportResource.Exporter.IntersectsWithClipBounds(range))
            {
                return false;
            }
            this.DrawHideItems = false;
            this.BeginFixColor = false;
            if (this.Entity is IEntity entity && entity.FixColor is short fixColor && fixColor != 0)
            {
                ExportResource.FixColorFlags mask;
                if (!entity.ForceFixColor)
                {
                    mask = ExportResource.FixColorFlags.Normal;
                }
                else
                {
                    mask = ExportResource.FixColorFlags.NormalByForce;
                }
                if (exportResource.Colors.IsEnableIndex(fixColor))
                {
                    var color = exportResource.Colors[fixColor].Color;
                    exportResource.BeginFixColor(color, mask);
                    this.BeginFixColor = true;
                }
                else
                {
                    if (fixColor == 999)
                    {
                        exportResource.BeginFixColor(exportResource.BackgroundColor, mask);
                        this.BeginFixColor = true;
                    }
                    else if (Application.SystemColors.IsEnableIndex(fixColor))
                    {
                        exportResource.BeginFixColor(Application.SystemColors[fixColor], mask);
                        this.BeginFixColor = true;
                    }
                    else if (Application.CustomColors.IsEnableIndex(fixColor))
                    {
                        Color fixCustomColor = default;
                        Color color2 = Application.CustomColors[fixColor];
                        if (color2.ToArgb() == exportResource.BackgroundColor.ToArgb())
                        {
                            var color = Application.CustomColors[fixColor];
                            fixCustomColor = Color.FromArgb(color.ToArgb() ^ 0xffffff);
                        }
                        else
                        {
                            fixCustomColor = Application.CustomColors[fixColor];
                        }
                        exportResource.BeginFixColor(fixCustomColor, mask);
                        this.BeginFixColor = true;
                    }
                }
            }
            // There is no mode split here. The non-search tint has its own opt-out, and the
            // temporary colour comes only from the entity's temporaryColor bit.
            if (this.Entity is IEntity entity2 && this.DrawLayer is DrawLayer drawLayer)
            {
                if (!exportResource.NotUseNonSearchLayerColor && !drawLayer.Search && drawLayer.UseNotSearchColor)
                {
                    if ((flags & beginFixColor) == 0)
                    {
                        int notSearchLayerColor = drawLayer.NotSearchColor;
                        var color = Application.Colors[notSearchLayerColor].Color;
                        exportResource.BeginFixColor(color, ExportResource.FixColorFlags.NotSearchByLayer);
                        this.BeginFixColor = true;
                    }
                }
                else
                {
                    if ((flags & temporaryColor) != 0 && (flags & beginFixColor) == 0)
                    {
                        var color = Application.SystemColors.Temporary;
                        exportResource.BeginFixColor(color, ExportResource.FixColorFlags.Temporary);
                        this.BeginFixColor = true;
                    }
                }
                // As in BeginDraw, the external colour applies last and only when no colour has
                // been fixed.
                if ((flags & beginFixColor) == 0 && entity2.IsExternal && exportResource.EnabledExternalColor)
                {
                    exportResource.BeginFixColor(exportResource.ExternalColor, ExportResource.FixColorFlags.External);
                    this.BeginFixColor = true;
                }
                bool paint = true;
                short defaultColorNo = 1;
                short widthNo = 1;
                short patternNo = 1;
                short overrideColorNo = 0;
                short overrideWidthNo = 0;
                short overridePatternNo = 0;
                drawLayer = this.DrawLayer;
                if (drawLayer != null)
                {
                    paint = drawLayer.Paint;
                    defaultColorNo = drawLayer.PenColor;
                    widthNo = drawLayer.PenWidth;
                    patternNo = drawLayer.PenPattern;
                    overrideColorNo = drawLayer.OverridePenColor;
                    overrideWidthNo = drawLayer.OverridePenWidth;
                    overridePatternNo = drawLayer.OverridePenPattern;
                    // Same single-pen substitution as BeginDraw: values of 0 or less keep the
                    // normal width or pattern.
                    if ((flags & singleLayerStyle) != 0)
                    {
                        if (drawLayer.EnabledSinglePen)
                        {
                            var singlePenWidth = drawLayer.SinglePenWidth;
                            if (singlePenWidth <= 0)
                            {
                                singlePenWidth = widthNo;
                            }
                            widthNo = singlePenWidth;
                            var singlePenPattern = drawLayer.SinglePenPattern;
                            if (singlePenPattern <= 0)
                            {
                                singlePenPattern = patternNo;
                            }
                            patternNo = singlePenPattern;
                            var overrideSinglePenWidth = drawLayer.OverrideSinglePenWidth;
                            if (overrideSinglePenWidth <= 0)
                            {
                                overrideSinglePenWidth = overrideWidthNo;
                            }
                            overrideWidthNo = overrideSinglePenWidth;
                            var overrideSinglePenPattern = drawLayer.OverrideSinglePenPattern;
                            if (overrideSinglePenPattern <= 0)
                            {
                                overrideSinglePenPattern = overridePatternNo;
                            }
                            overridePatternNo = overrideSinglePenPattern;
                        }
                    }
                }
                exportResource.Paint = paint;
                exportResource.DefaultColorNo = defaultColorNo;
                exportResource.DefaultWidthNo = widthNo;
                exportResource.DefaultPatternNo = patternNo;
                exportResource.OverrideColorNo = overrideColorNo;
                exportResource.OverrideWidthNo = overrideWidthNo;
                exportResource.OverridePatternNo = overridePatternNo;
                // The state is saved before any clip change, so EndExport's RestoreState undoes
                // the margin clip as well.
                exportResource.Exporter.SaveState();
                if ((flags & marginClip) != 0)
                {
                    // The margin clip is added only when the resource has margin bounds and has
                    // not already clipped to them.
                    if (exportResource.EnableMarginClipBounds && !exportResource.MarginClipped)
                    {
                        exportResource.Exporter.IntersectClip(exportResource.MarginClipBounds);
                    }
                }
                return true;
            }
            // Without both an IEntity and a layer, nothing is exported, and a fix colour started
            // above is ended here.
            if ((flags & beginFixColor) != 0)
            {
                exportResource.EndFixColor();
                this.BeginFixColor = false;
            }
            return false;
        }
        /// <summary>
        /// Releases the fixed colour if one was begun, then restores the exporter state saved by
        /// BeginExport. It must therefore follow only a successful BeginExport.
        /// </summary>
        public void EndExport(ExportResource exportResource)
        {
            if ((flags & beginFixColor) != 0)
            {
                exportResource.EndFixColor();
            }
            exportResource.Exporter.RestoreState();
        }
        /// <summary>
        /// Returns false for an entity on a hidden layer. Otherwise it starts from drawRange when
        /// that is enabled and unions in every mark that reports EnableDrawRange, measured at the
        /// given scale. When neither source exists, it returns false and leaves range as passed.
        /// For example, drawRange (0,0,10,10) plus a mark at (8,8,4,4) gives (0,0,12,12).
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool GetDrawRange(float scale, ref RectangleF range)
        {
            if (this.DrawLayer is DrawLayer drawLayer)
            {
                if (!drawLayer.Display)
                {
                    return false;
                }
            }
            if ((flags & enableDrawRange) != 0)
            {
                range = this.drawRange;
            }
            bool hasRange = (flags & enableDrawRange) != 0;
            if (this.markItems is MarkItems markItems)
            {
                foreach (var item in markItems.List)
                {
                    if (item.EnableDrawRange)
                    {
                        if (hasRange)
                        {
                            var r = item.GetDrawRange(scale);
                            var range2 = RectangleF.Union(range, r);
                            range = range2;
                        }
                        else
                        {
                            var range2 = item.GetDrawRange(scale);
                            range = range2;
                            hasRange = true;
                        }
                    }
                }
            }
            return hasRange;
        }
        /// <summary>
        /// Only GDI items contribute snap points and lines; text, image, fill and mark items add
        /// none.
        /// </summary>
        public void GetSearchPoint(IDrawingSurface drawingSurface, SearchPoints searchPoints)
        {
            if (this.gdiItems is GdiItems gdiItems)
            {
                gdiItems.GetSearchPoint(drawingSurface, searchPoints);
            }
        }
        public void GetSearchLine(IDrawingSurface drawingSurface, SearchPoints searchPoints)
        {
            if (this.gdiItems is GdiItems gdiItems)
            {
                gdiItems.GetSearchLine(drawingSurface, searchPoints);
            }
        }
        /// <summary>
        /// Joins the neighbours to each other, then clears this entity's own links. On an entity
        /// that is already detached, it changes nothing.
        /// </summary>
        internal void Remove()
        {
            if (this.next is DrawEntity next)
            {
                next.prev = this.prev;
            }
            if (this.prev is DrawEntity prev)
            {
                prev.next = this.next;
            }
            this.next = null;
            this.prev = null;
        }
        /// <summary>
        /// The inserted entity's links are set first, because entity.next must read this.next
        /// before it is overwritten. The inserted entity's former neighbours are not updated, so it
        /// should be detached with Remove beforehand.
        /// </summary>
        internal void InsertNext(DrawEntity entity)
        {
            entity.prev = this;
            entity.next = this.next;
            if (this.next is DrawEntity next)
            {
                next.prev = entity;
            }
            this.next = entity;
        }
        /// <summary>
        /// Mirror of InsertNext on the prev side: the new entity's links are set before this.prev
        /// changes. The same requirement applies that the entity be detached first.
        /// </summary>
        internal void InsertPrev(DrawEntity entity)
        {
            entity.next = this;
            entity.prev = this.prev;
            if (this.prev is DrawEntity prev)
            {
                prev.next = entity;
            }
            this.prev = entity;
        }
    }
}
