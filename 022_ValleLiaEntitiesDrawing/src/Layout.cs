/*
 * Keeps a layout sheet's settings as a database entity and mirrors each of them into a
 * ValleLia.Drawing.Layout record that the entity's Database holds in Layouts under the same ID.
 * Property setters follow one order: return early when the value is unchanged, pull the record's
 * current masks into the fields with UpdateMasks, call Backup, change the field, then copy it into
 * the record and ask the database to redraw the layout or refresh its tab panel. Mask getters read
 * the record first and fall back to the fields, so the record is the live copy while one exists.
 * ResetDatabaseLayout pushes every field into the record when the entity is added or restored.
 * Read and Write persist the fields under fixed keys, and GetParameter and SetParameter map string
 * names onto the same properties.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// Layoutクラスは、Databaseクラスに属する
    /// SystemEntityのインスタンスが持つDatabaseの約束により、
    /// LayoutクラスはSystemEntityを継承する
    /// </summary>
    [Serializable()]
    public class Layout : SystemEntity
    {
        /// <summary>
        /// レイアウト名
        /// </summary>
        private string name;
        /// <summary>
        /// 紙のサイズ (ミリ)
        /// </summary>
        private SizeF paperSize;
        /// <summary>
        /// レイヤーマスク
        /// </summary>
        private Mask layerMask;
        /// <summary>
        /// 外部参照レイヤーマスク
        /// </summary>
        private ExternalMask externalLayerMask;
        /// <summary>
        /// 外部参照グループマスク
        /// </summary>
        private Mask externalGroupMask;
        /// <summary>
        /// レイヤー印刷設定
        /// </summary>
        private PrintDesigns layerPrintDesigns;
        /// <summary>
        /// 外部参照レイヤー印刷設定
        /// </summary>
        private ExternalPrintDesigns externalLayerPrintDesigns;
        /// <summary>
        /// 印刷マーク
        /// </summary>
        private int printMark;
        /// <summary>
        /// タブの色
        /// </summary>
        private uint tabColor;
        /// <summary>
        /// タブのグループ名
        /// </summary>
        private string tabGroup;
        /// <summary>
        /// タブを表示しない場合はtrue,表示する場合はfalse
        /// </summary>
        private bool tabHide;
        /// <summary>
        /// 図面情報のプロパティ
        /// </summary>
        private CustomProperties drawingInfoProperties;

        /// <summary>
        /// Layoutクラスのコンストラクタ
        /// </summary>
        public Layout()
        {
        }

        /// <summary>
        /// The layout's name; besides the record, it also feeds the names of viewports that follow
        /// the layout and the tab panel.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // String == compares by value, so assigning an equal name returns at once, with no
                // Backup and no refresh.
                if (this.name == value)
                {
                    // GC.KeepAlive keeps this instance reachable up to the call; here and
                    // throughout it does not change any value returned or stored.
                    GC.KeepAlive(this);
                    return;
                }
                // UpdateMasks copies the record's masks into the fields before Backup, so the
                // state present when Backup runs includes mask changes made on the record
                // directly; the other setters keep the same UpdateMasks-then-Backup order.
                this.UpdateMasks();
                this.Backup();

                this.name = value;
                // The Layouts indexer gives null when this entity has no record; then only the
                // field changes and no viewport or tab work is done.
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if(layout != null)
                {
                    layout.Name = this.name;
                    // Each viewport on the record is looked up as an entity by its ID, and only
                    // those whose DependOnLayout is true rebuild their names from the new layout
                    // name.
                    for (int i = 0; i < layout.ViewportList.Count; i++)
                    {
                        ValleLia.Drawing.Viewport viewport = layout.ViewportList[i];
                        Entities.Drawing.Viewport entViewport = this.FindEntity(viewport.ID) as Entities.Drawing.Viewport;
                        if (entViewport.DependOnLayout == true)
                        {
                            entViewport.UpdateNameDependOnLayout();
                        }
                    }
                    // The tab panel is refreshed once, after the record and the viewports carry
                    // the new name.
                    this.Database.UpdateTabPanel();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The name is derived from the stored size each time it is read; there is no separate
        /// paper name field.
        /// </summary>
        public string PaperName
        {
            get
            {
                string ret = ValleLia.Drawing.Layout.SizeToPaperName(this.paperSize);
                GC.KeepAlive(this);
                return ret;
            }

            set
            {
                SizeF size = ValleLia.Drawing.Layout.PaperNameToSize(value);
                // A name that converts to SizeF.Empty is ignored and the size stays as it was; any
                // other result goes through PaperSize, which caps, backs up and redraws.
                if(size == SizeF.Empty)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.PaperSize = size;
            }
        }

        /// <summary>
        /// The setters and ResetDatabaseLayout write this full name into the record's PaperName, so
        /// the record's name follows the stored size.
        /// </summary>
        public string PaperFullName 
        {
            get
            {
                string ret = ValleLia.Drawing.Layout.SizeToPaperFullName(this.paperSize);
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// The paper size in millimetres, per the field's comment; the setter caps it, stores it,
        /// and copies both the size and the derived full paper name into the record.
        /// </summary>
        public SizeF PaperSize
        {
            get
            {
                return this.paperSize;
            }

            set
            {
                // Each side is capped at 4000 separately and there is no lower bound: assigning
                // 5000 x 3000 stores 4000 x 3000, while a zero or negative side is kept as given.
                if(value.Width > 4000f)
                {
                    value.Width = 4000f;
                }
                if(value.Height > 4000f)
                {
                    value.Height = 4000f;
                }
                // The equality test runs after capping, so assigning 5000 x 3000 when 4000 x 3000
                // is already stored changes nothing.
                if (this.paperSize == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.UpdateMasks();
                this.Backup();

                this.paperSize = value;
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if(layout != null)
                {
                    // The record receives the size and then the full name computed from that same
                    // size, keeping the two in step.
                    layout.Size = this.paperSize;
                    layout.PaperName = this.PaperFullName;
                }
                // The redraw request is made whether or not a record was found.
                this.Database.SetRedrawLayout(this.ID);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// One side of paperSize; the setter follows the same rules as PaperSize but touches only
        /// the width.
        /// </summary>
        public float PaperWidth
        {
            get
            {
                float ret = this.paperSize.Width;
                GC.KeepAlive(this);
                return ret;
            }

            set
            {
                // Same 4000 cap as PaperSize; the height is left as it is.
                if (value > 4000f)
                {
                    value = 4000f;
                }
                if (this.paperSize.Width == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.UpdateMasks();
                this.Backup();

                // Only the width of the struct field changes; the record's width is set and its
                // paper name recomputed from the whole new size, so a width change alone can
                // change the name.
                this.paperSize.Width = value;
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    layout.Size.Width = this.paperSize.Width;
                    layout.PaperName = this.PaperFullName;
                }
                this.Database.SetRedrawLayout(this.ID);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Mirrors PaperWidth for the height side of paperSize.
        /// </summary>
        public float PaperHeight
        {
            get
            {
                var ret = this.paperSize.Height;
                GC.KeepAlive(this);
                return ret;
            }

            set
            {
                // Same 4000 cap; the width is left as it is.
                if (value > 4000f)
                {
                    value = 4000f;
                }
                if (this.paperSize.Height == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.UpdateMasks();
                this.Backup();

                this.paperSize.Height = value;
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    // The record's height is set, then its paper name is recomputed from the full
                    // size.
                    layout.Size.Height = this.paperSize.Height;
                    layout.PaperName = this.PaperFullName;
                }
                this.Database.SetRedrawLayout(this.ID);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the flags one layer has in this layout's layer mask. The record's mask is used
        /// whenever the entity is in a database that holds its record; otherwise the field is read,
        /// and a null field gives Mask.Flags.None.
        /// </summary>
        public Mask.Flags get_LayerMaskFlags(uint layerID)
        {
            if(this.Database != null)
            {
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if(layout != null)
                {
                    Mask.Flags ret = layout.LayerMask[layerID];
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            Mask mask = this.layerMask;
            if(mask == null)
            {
                return Mask.Flags.None;
            }
            Mask.Flags ret2 = mask[layerID];
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// Sets the flags of a single layer and, when they differ from the current ones, pushes the
        /// whole local layer mask to the record.
        /// </summary>
        public void set_LayerMaskFlags(uint layerID, Mask.Flags value)
        {
            // Refreshing first brings the field up to date from the record, so copying the field
            // back below keeps the flags other layers have on the record.
            this.UpdateMasks();
            // Equal flags return before Backup, so no undo state or redraw is produced.
            if(this.get_LayerMaskFlags(layerID) == value)
            {
                return;
            }
            this.Backup();
            // A null field means no entries; it is created on the first change.
            if (this.layerMask == null)
            {
                this.layerMask = new Mask();
            }
            this.layerMask[layerID] = value;

            ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
            if(layout != null)
            {
                // After the copy, UpdateDrawEntityByLayer marks the layout's drawn entities for
                // re-evaluation by layer, and the database is asked to redraw and to update
                // shading for this layout; without a record the change stays in the field until
                // ResetDatabaseLayout copies it over.
                this.layerMask.CopyTo(layout.LayerMask);
                layout.UpdateDrawEntityByLayer = true;
                this.Database.SetRedrawLayout(this.ID);
                this.Database.SetUpdateShadingEntityByLayout(this.ID);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the result of Clone, taken from the record when there is one and from the field
        /// otherwise, or a new empty Mask when both are absent, so it never returns null. Callers
        /// change the mask by editing the returned object and assigning it back, as
        /// InitializeLayerMaskFromDatabase does.
        /// </summary>
        public Mask LayerMask
        {
            get
            {
                if(this.Database != null)
                {
                    ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                    if(layout != null)
                    {
                        Mask ret = layout.LayerMask.Clone();
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
                Mask var = this.layerMask;
                if(var == null)
                {
                    return new Mask();
                }
                Mask ret2 = var.Clone();
                GC.KeepAlive(this);
                return ret2;
            }

            set
            {
                // value must not be null, since both branches below dereference it. Refreshing
                // first makes the comparison run against the record's current mask.
                this.UpdateMasks();
                if(this.layerMask == null)
                {
                    // A null field counts as empty, so assigning an empty mask to it is a no-op
                    // and the field stays null.
                    if(value.IsEmpty == true)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                } else
                {
                    // When the masks are equal nothing is backed up or redrawn.
                    if(this.layerMask.Equals(value) == true)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                this.Backup();
                if(this.layerMask == null)
                {
                    this.layerMask = new Mask();
                }
                // The existing field object is kept and filled from value rather than replaced by
                // it.
                value.CopyTo(this.layerMask);

                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if(layout != null)
                {
                    // Same propagation as set_LayerMaskFlags: copy into the record, flag
                    // layer-based redraw, then request redraw and a shading update.
                    this.layerMask.CopyTo(layout.LayerMask);
                    layout.UpdateDrawEntityByLayer = true;
                    this.Database.SetRedrawLayout(this.ID);
                    this.Database.SetUpdateShadingEntityByLayout(this.ID);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same read order as LayerMask for an ExternalMask, from which
        /// InitializeLayerMaskFromDatabase takes one Mask per external reference database by its
        /// ExternalID.
        /// </summary>
        public ExternalMask ExternalLayerMask
        {
            get
            {
                if(this.Database != null)
                {
                    ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                    if(layout != null)
                    {
                        ExternalMask ret = layout.ExternalLayerMask.Clone();
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
                ExternalMask var = this.externalLayerMask;
                if(var == null)
                {
                    return new ExternalMask();
                }
                ExternalMask ret2 = var.Clone();
                GC.KeepAlive(this);
                return ret2;
            }
            
            set
            {
                // Same rules as the LayerMask setter: value must not be null, a null field counts
                // as empty, equal masks are a no-op.
                this.UpdateMasks();
                if (this.externalLayerMask == null)
                {
                    if (value.IsEmpty == true)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else
                {
                    if (this.externalLayerMask.Equals(value) == true)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                this.Backup();

                if (this.externalLayerMask == null)
                {
                    this.externalLayerMask = new ExternalMask();
                }
                // The field object is kept and filled from value.
                value.CopyTo(this.externalLayerMask);

                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    // Propagates to the record with the same redraw and shading requests as the
                    // layer mask.
                    this.externalLayerMask.CopyTo(layout.ExternalLayerMask);
                    layout.UpdateDrawEntityByLayer = true;
                    this.Database.SetRedrawLayout(this.ID);
                    this.Database.SetUpdateShadingEntityByLayout(this.ID);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same read order as LayerMask, returning a new empty Mask when neither record nor field
        /// exists.
        /// </summary>
        public Mask ExternalGroupMask
        {
            get
            {
                if (this.Database != null)
                {
                    ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                    if (layout != null)
                    {
                        Mask ret = layout.ExternalGroupMask.Clone();
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
                Mask var = this.externalGroupMask;
                if (var == null)
                {
                    return new Mask();
                }
                Mask ret2 = var.Clone();
                GC.KeepAlive(this);
                return ret2;
            }

            set
            {
                // Same no-op rules as the other mask setters; value must not be null.
                this.UpdateMasks();
                if (this.externalGroupMask == null)
                {
                    if (value.IsEmpty == true)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else
                {
                    if (this.externalGroupMask.Equals(value) == true)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                this.Backup();

                if (this.externalGroupMask == null)
                {
                    this.externalGroupMask = new Mask();
                }
                value.CopyTo(this.externalGroupMask);

                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    // This mask is copied into the record, but unlike the layer masks no update
                    // flag is set and no redraw or shading update is requested.
                    this.externalGroupMask.CopyTo(layout.ExternalGroupMask);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Read only from the field, never from the record, unlike the masks; a null field gives a
        /// new empty PrintDesigns.
        /// </summary>
        public PrintDesigns LayerPrintDesigns
        {
            get
            {
                PrintDesigns var = this.layerPrintDesigns;
                if (var == null)
                {
                    return new PrintDesigns();
                }
                PrintDesigns ret = var.Clone();
                GC.KeepAlive(this);
                return ret;
            }

            set
            {
                // Here the comparison comes before UpdateMasks and uses the static Equals with a
                // field that may be null.
                if (PrintDesigns.Equals(this.layerPrintDesigns, value) == true)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.UpdateMasks();
                this.Backup();

                // Null and empty values are both stored as null, so a null field stands for no
                // print designs; other values are stored as the result of value.Clone().
                if (value == null)
                {
                    this.layerPrintDesigns = null;
                } else if (value.Count == 0)
                {
                    this.layerPrintDesigns = null;
                } else
                {
                    this.layerPrintDesigns = value.Clone();
                }

                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if(layout != null)
                {
                    // A null field clears the record's collection, otherwise the field is copied
                    // into it; layer-based redraw is flagged and requested, but no shading update.
                    if(this.layerPrintDesigns == null )
                    {
                        layout.LayerPrintDesigns.Clear();
                    } else
                    {
                        this.layerPrintDesigns.CopyTo(layout.LayerPrintDesigns);
                    }
                    layout.UpdateDrawEntityByLayer = true;
                    this.Database.SetRedrawLayout(this.ID);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same read order as the masks: record first, then the field, then a new empty
        /// ExternalPrintDesigns.
        /// </summary>
        public ExternalPrintDesigns ExternalLayerPrintDesigns
        {
            get
            {
                if(this.Database != null)
                {
                    ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                    if(layout != null)
                    {
                        ExternalPrintDesigns ret = layout.ExternalLayerPrintDesigns.Clone();
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
                ExternalPrintDesigns var = this.externalLayerPrintDesigns;
                if(var == null)
                {
                    return new ExternalPrintDesigns();
                }
                ExternalPrintDesigns ret2 = var.Clone();
                GC.KeepAlive(this);
                return ret2;
            }

            set
            {
                // When a record exists, UpdateMasks fills this field from the record's external
                // print designs, so the Equals check compares against the record's current
                // designs.
                this.UpdateMasks();
                if(ExternalPrintDesigns.Equals(this.externalLayerPrintDesigns, value) == true)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                // Null and empty are both stored as null, the same rule as LayerPrintDesigns.
                if(value == null)
                {
                    this.externalLayerPrintDesigns = null;
                } else if(value.Count == 0)
                {
                    this.externalLayerPrintDesigns = null;
                } else
                {
                    this.externalLayerPrintDesigns = value.Clone();
                }

                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    // The record's collection is cleared or filled to match, then layer-based
                    // redraw is flagged and requested.
                    if (this.externalLayerPrintDesigns == null)
                    {
                        layout.ExternalLayerPrintDesigns.Clear();
                    }
                    else
                    {
                        this.externalLayerPrintDesigns.CopyTo(layout.ExternalLayerPrintDesigns);
                    }
                    layout.UpdateDrawEntityByLayer = true;
                    this.Database.SetRedrawLayout(this.ID);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// An integer passed straight to the record's PrintMark.
        /// </summary>
        public int PrintMark
        {
            get
            {
                return this.printMark;
            }

            set
            {
                // An unchanged value returns before UpdateMasks and Backup.
                if(this.printMark == value)
                {
                    return;
                }
                this.UpdateMasks();
                this.Backup();

                this.printMark = value;
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if(layout != null)
                {
                    // Only the record's value is set; no redraw or tab refresh is requested here.
                    layout.PrintMark = this.printMark;
                }
            }
        }

        /// <summary>
        /// A colour value for the layout's tab, kept as an unsigned integer and passed unchanged to
        /// the record.
        /// </summary>
        public uint TabColor
        {
            get
            {
                return this.tabColor;
            }

            set
            {
                if(this.tabColor == value)
                {
                    return;
                }
                this.UpdateMasks();
                this.Backup();

                this.tabColor = value;
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    // The record is updated and the tab panel refreshed only when a record exists.
                    layout.TabColor = this.tabColor;
                    this.Database.UpdateTabPanel();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The group name used for the layout's tab, also part of FullName and of the key for
        /// external drawing info values.
        /// </summary>
        public string TabGroup
        {
            get
            {
                return this.tabGroup;
            }

            set
            {
                // Strings compare by value, so null and "" differ here: switching between them
                // runs Backup and a tab refresh even though TabGroupText shows the same text for
                // both.
                if(this.tabGroup == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.UpdateMasks();
                this.Backup();

                this.tabGroup = value;
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    // The record gets the new group and the tab panel is refreshed.
                    layout.TabGroup = this.tabGroup;
                    this.Database.UpdateTabPanel();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// TabGroupText, a hyphen, then Name; for example group "A" and name "S1" give "A-S1", and
        /// with no group the placeholder text from TabGroupText comes first.
        /// </summary>
        public string FullName
        {
            get
            {
                string str = "-";
                string ret = this.TabGroupText + str + this.Name;
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// A null or empty group is shown as a fixed placeholder string; TabGroup itself still
        /// returns the null or empty value.
        /// </summary>
        public string TabGroupText
        {
            get
            {
                string ret;
                if(string.IsNullOrEmpty(this.TabGroup))
                {
                    ret = "未設定";
                } else
                {
                    ret = this.TabGroup;
                }
                return ret;
            }
        }

        /// <summary>
        /// True hides the layout's tab; the setter passes the value to the record and refreshes the
        /// tab panel.
        /// </summary>
        public bool TabHide
        {
            get
            {
                return this.tabHide;
            }

            set
            {
                if(this.tabHide == value)
                {
                    return;
                }
                // Same UpdateMasks-then-Backup order as the other setters.
                this.UpdateMasks();
                this.Backup();

                this.tabHide = value;
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    layout.TabHide = this.tabHide;
                    this.Database.UpdateTabPanel();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 図面情報の項目にアクセスするプロパティ
        /// </summary>
        /// <param name="name">項目名</param>
        [System.Runtime.CompilerServices.IndexerName("DrawingInfoProperty")]
        public string this[string name]
        {
            // Looks up a value in three places in order: the external document property data, then
            // the values stored on this layout, then the default from the matching setting; a name
            // found in none of them gives null.
            get
            {
                string value = null;

                // External values win and are keyed by tab group, layout name and item name, so
                // renaming the layout or changing its group changes which external value is found.
                if(this.ExternalDocumentPropertyData.HasDrawingInfoPropertyValues == true
                    && this.ExternalDocumentPropertyData.ContainsDrawingInfoProperty(this.TabGroup, this.Name, name) == true)
                {
                    value = this.ExternalDocumentPropertyData.get_DrawingInfoProperty(this.TabGroup, this.Name, name);
                } else
                {
                    // Otherwise only names that DrawingInfoPropertySettings defines under the
                    // category "UnCategorizedKey" can yield a value.
                    string categoryID = "UnCategorizedKey";
                    if(this.DrawingInfoPropertySettings.Contains(categoryID, name) == true)
                    {
                        // A value stored on this layout is preferred over the setting's default.
                        if(this.drawingInfoProperties != null && this.drawingInfoProperties.Contains("UnCategorizedKey", name) == true)
                        {
                            value = this.drawingInfoProperties.GetValue("UnCategorizedKey", name);
                        } else
                        {
                            // The default applies only when the setting is a
                            // CustomTextPropertySetting: its InitKey, or "" when InitKey is null;
                            // any other setting type leaves the result null.
                            var setting = this.DrawingInfoPropertySettings.Find("UnCategorizedKey", name) as CustomTextPropertySetting;
                            if (setting != null)
                            {
                                if (setting.InitKey != null)
                                {
                                    value = setting.InitKey;
                                } else
                                {
                                    value = "";
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return value;
            }

            set
            {
                // The comparison goes through the getter, so assigning the value already shown,
                // including an external value or a default, is a no-op.
                if(this[name] == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Only Backup runs here; the masks are not refreshed.
                this.Backup();

                string categoryID = "UnCategorizedKey";
                // Names not defined in the settings are not stored.
                if(this.DrawingInfoPropertySettings.Contains(categoryID, name) == true)
                {
                    // The collection is created on the first store, then the item is either
                    // replaced or added.
                    if(this.drawingInfoProperties == null)
                    {
                        this.drawingInfoProperties = new CustomProperties();
                    }
                    if(this.drawingInfoProperties.Contains("UnCategorizedKey", name) == true)
                    {
                        this.drawingInfoProperties.SetValue("UnCategorizedKey", name, value);
                    } else
                    {
                        this.drawingInfoProperties.Add("UnCategorizedKey", name, value);
                    }

                    // Only layouts that FrameExternalReferenceSetting reports as referenced need
                    // more work: UpdateDrawEntityOfFrameExternalReference is set on the record and
                    // a redraw is requested.
                    if (this.Database.FrameExternalReferenceSetting.IsReference(this.ID) == true)
                    {
                        var layout = this.Database.Layouts[this.ID];
                        if (layout != null)
                        {
                            layout.UpdateDrawEntityOfFrameExternalReference = true;
                            this.Database.SetRedrawLayout(this.ID);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 図面情報の項目を削除する
        /// </summary>
        /// <param name="name">削除する図面情報の項目</param>
        public void RemoveDrawingInfoProperty(string name)
        {
            // Only values stored on this layout can be removed; an absent name does nothing and
            // takes no Backup. After removal the getter falls back to the external value or the
            // setting's default.
            if(this.drawingInfoProperties != null && this.drawingInfoProperties.Contains("UnCategorizedKey", name) == true)
            {
                this.Backup();
                this.drawingInfoProperties.Remove("UnCategorizedKey", name);
                // Referenced layouts are flagged for frame redraw, as in the indexer's setter.
                if (this.Database.FrameExternalReferenceSetting.IsReference(this.ID) == true)
                {
                    var layout = this.Database.Layouts[this.ID];
                    if (layout != null)
                    {
                        layout.UpdateDrawEntityOfFrameExternalReference = true;
                        this.Database.SetRedrawLayout(this.ID);
                    }
                }
                GC.KeepAlive(this);
            } else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the result of Clone on the stored values, or null when none are stored; external
        /// values and setting defaults are not included.
        /// </summary>
        public CustomProperties GetDrawingInfoProperty()
        {
            if(this.drawingInfoProperties != null)
            {
                CustomProperties ret = this.drawingInfoProperties.Clone();
                GC.KeepAlive(this);
                return ret;
            } else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 図面情報のプロパティを設定する
        /// </summary>
        /// <param name="properties">図面情報のプロパティ</param>
        public void SetDrawingInfoProperty(CustomProperties properties)
        {
            // Backup runs on every call, even when the new properties equal the current ones.
            this.Backup();
            // Null clears every stored value; otherwise the stored collection becomes
            // properties.Clone().
            if(properties != null)
            {
                this.drawingInfoProperties = properties.Clone();
            } else
            {
                this.drawingInfoProperties = null;
            }
            // Referenced layouts are flagged for frame redraw, as in the indexer's setter.
            if (this.Database.FrameExternalReferenceSetting.IsReference(this.ID) == true)
            {
                var layout = this.Database.Layouts[this.ID];
                if (layout != null)
                {
                    layout.UpdateDrawEntityOfFrameExternalReference = true;
                    this.Database.SetRedrawLayout(this.ID);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 図面情報に指定した項目が存在するかどうかを確認する
        /// </summary>
        /// <param name="name">項目名</param>
        /// <returns>指定した項目が存在する場合はtrue,存在しない場合はfalse</returns>
        public bool ContainsDrawingInfoProperty(string name)
        {
            // Checks only values stored on this layout, so it can return false while the indexer
            // returns an external value or a setting default.
            if(this.drawingInfoProperties != null && this.drawingInfoProperties.Contains("UnCategorizedKey", name) == true)
            {
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Backup comes before UpdateMasks here, the reverse of the setters, so Backup runs before
        /// the fields are refreshed from the record.
        /// </summary>
        public void UpdateFromDatabase()
        {
            this.Backup();
            this.UpdateMasks();
        }

        /// <summary>
        /// Refreshes the fields from the record without taking a Backup.
        /// </summary>
        public void UpdateFromDatabaseNoBackup()
        {
            this.UpdateMasks();
        }

        /// <summary>
        /// Hides every layer flagged HideOfCreateLayout, in this database and in each external
        /// reference database, starting from the current masks and leaving other layers' flags as
        /// they are; without a database it does nothing.
        /// </summary>
        public void InitializeLayerMaskFromDatabase()
        {
            if (this.Database != null)
            {
                this.Backup();

                Mask layerMask = this.LayerMask;
                if(layerMask == null)
                {
                    layerMask = new Mask();
                }
                // set_Display only edits the local copy; nothing reaches the record until the copy
                // is assigned back below.
                foreach(ValleLia.Drawing.Layer layer in this.Database.Layers.LayerCollection)
                {
                    if(layer.HideOfCreateLayout == true)
                    {
                        layerMask.set_Display(layer.ID, false);
                    }
                }
                // Assigning through the setter compares with the current mask, and only when
                // something changed does it back up, copy to the record and request redraw and a
                // shading update.
                this.LayerMask = layerMask;

                ExternalMask externalLayerMask = this.ExternalLayerMask;
                foreach(ValleLia.Databases.ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
                {
                    // Edits go to the Mask that GetMask returns for the reference's ExternalID,
                    // and the whole external mask is assigned back once after the loop.
                    Mask externalMask = externalLayerMask.GetMask(item.Database.ExternalID);
                    foreach(ValleLia.Drawing.Layer layer in item.Database.Layers.LayerCollection)
                    {
                        if(layer.HideOfCreateLayout == true)
                        {
                            externalMask.set_Display(layer.ID, false);
                        }
                    }
                }
                this.ExternalLayerMask = externalLayerMask;
            }
        }

        /// <summary>
        /// Makes the record match every field, creating a record with this ID when none exists. For
        /// an existing record it first compares masks and print designs to decide which update
        /// flags to set, and only then overwrites them.
        /// </summary>
        protected void ResetDatabaseLayout()
        {
            ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
            if(layout == null)
            {
                layout = new ValleLia.Drawing.Layout();
                layout.ID = this.ID;
                this.Database.Layouts.Add(layout);
            } else
            {
                // A difference in either layer mask flags layer-based redraw and a shading update;
                // the static Equals compares the record's mask with a field that may be null.
                if (Mask.Equals(layout.LayerMask, this.layerMask) == false || ExternalMask.Equals(layout.ExternalLayerMask, this.externalLayerMask) == false)
                {
                    layout.UpdateDrawEntityByLayer = true;
                    this.Database.SetUpdateShadingEntityByLayout(this.ID);
                }
                // Print design differences are checked only while UpdateDrawEntity is false, and
                // they flag layer-based redraw without a shading update.
                if (layout.UpdateDrawEntity == false && (
                    PrintDesigns.Equals(layout.LayerPrintDesigns, this.layerPrintDesigns) == false
                    || ExternalPrintDesigns.Equals(layout.ExternalLayerPrintDesigns, this.externalLayerPrintDesigns) == false))
                {
                    layout.UpdateDrawEntityByLayer = true;
                }
            }
            // The four tab values are compared as a group; any difference copies all four and
            // invalidates the tab panel. A newly created record goes through the same comparison.
            if(layout.Name != this.name || layout.TabColor != this.tabColor || layout.TabGroup != this.tabGroup || layout.TabHide != this.tabHide)
            {
                layout.Name = this.name;
                layout.TabColor = this.tabColor;
                layout.TabGroup = this.tabGroup;
                layout.TabHide = this.tabHide;
                this.Database.InvalidateTabPanel();
            }

            // Size, full paper name and print mark are copied every time.
            layout.Size = this.paperSize;
            layout.PaperName = this.PaperFullName;
            layout.PrintMark = this.printMark;
            // Null fields clear the record's collections, so a null field means empty on the
            // record as well.
            if(this.layerMask == null)
            {
                layout.LayerMask.Clear();
            } else
            {
                this.layerMask.CopyTo(layout.LayerMask);
            }
            if(this.externalLayerMask == null)
            {
                layout.ExternalLayerMask.Clear();
            } else
            {
                this.externalLayerMask.CopyTo(layout.ExternalLayerMask);
            }
            if(this.externalGroupMask == null)
            {
                layout.ExternalGroupMask.Clear();
            } else
            {
                this.externalGroupMask.CopyTo(layout.ExternalGroupMask);
            }
            if(this.layerPrintDesigns == null)
            {
                layout.LayerPrintDesigns.Clear();
            } else
            {
                this.layerPrintDesigns.CopyTo(layout.LayerPrintDesigns);
            }
            if(this.externalLayerPrintDesigns == null)
            {
                layout.ExternalLayerPrintDesigns.Clear();
            }else
            {
                this.externalLayerPrintDesigns.CopyTo(layout.ExternalLayerPrintDesigns);
            }
            // One redraw request covers every change made above.
            this.Database.SetRedrawLayout(this.ID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies the layer mask, external layer mask, external group mask and external print
        /// designs from the record into the fields; layer print designs, the name, the size and the
        /// tab values are not touched. With no database or no record it does nothing; otherwise the
        /// missing field objects are created first, so all four are non-null afterwards.
        /// </summary>
        protected void UpdateMasks()
        {
            if(this.Database != null)
            {
                ValleLia.Drawing.Layout layout = this.Database.Layouts[this.ID];
                if(layout == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if(this.layerMask == null)
                {
                    this.layerMask = new Mask();
                }
                if(this.externalLayerMask == null)
                {
                    this.externalLayerMask = new ExternalMask();
                }
                if(this.externalGroupMask == null)
                {
                    this.externalGroupMask = new Mask();
                }
                // The direction is record to field, the reverse of the setters' copies.
                layout.LayerMask.CopyTo(this.layerMask);
                layout.ExternalLayerMask.CopyTo(this.externalLayerMask);
                layout.ExternalGroupMask.CopyTo(this.externalGroupMask);

                if(this.externalLayerPrintDesigns == null)
                {
                    this.externalLayerPrintDesigns = new ExternalPrintDesigns();
                }
                layout.ExternalLayerPrintDesigns.CopyTo(this.externalLayerPrintDesigns);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// EntityTypeプロパティ
        /// SystemEntityのインスタンスが持つきまり
        /// </summary>
        public override string EntityType
        {
            // The fixed type key for this entity.
            get
            {
                return "Drawing.Layout.Layout";
            }
        }

        /// <summary>
        /// インスタンスが持つきまり
        /// </summary>
        /// <returns>複製したインスタンス</returns>
        public override DbEntity Clone()
        {
            // A new Layout filled by Copy from this one.
            Layout layout = new Drawing.Layout();
            layout.Copy(this);
            return layout;
        }

        /// <summary>
        /// sourceEntityの内容を自身で複製する
        /// </summary>
        /// <param name="sourceEntity">複製する元のインスタンス</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base part is copied first; when sourceEntity is not a Layout only that part is
            // copied.
            base.Copy(sourceEntity);

            Layout layout = sourceEntity as Layout;
            if(layout != null)
            {
                // Name, size, print mark and tab values are assigned directly.
                this.name = layout.name;
                this.paperSize = layout.paperSize;
                this.printMark = layout.printMark;
                this.tabColor = layout.tabColor;
                this.tabGroup = layout.tabGroup;
                this.tabHide = layout.tabHide;

                // Each collection reuses this entity's object and is filled by CopyTo; a null
                // collection on the source becomes null here.
                if(layout.layerMask != null)
                {
                    if (this.layerMask == null)
                    {
                        this.layerMask = new Mask();
                    }
                    layout.layerMask.CopyTo(this.layerMask);
                } else
                {
                    this.layerMask = null;
                }

                if(layout.externalLayerMask != null)
                {
                    if(this.externalLayerMask == null)
                    {
                        this.externalLayerMask = new ExternalMask();
                    }
                    layout.externalLayerMask.CopyTo(this.externalLayerMask);
                } else
                {
                    this.externalLayerMask = null;
                }

                if(layout.externalGroupMask != null)
                {
                    if(this.externalGroupMask == null)
                    {
                        this.externalGroupMask = new Mask();
                    }
                    layout.externalGroupMask.CopyTo(this.externalGroupMask);
                } else
                {
                    this.externalGroupMask = null;
                }

                if(layout.layerPrintDesigns != null)
                {
                    if(this.layerPrintDesigns == null)
                    {
                        this.layerPrintDesigns = new PrintDesigns();
                    }
                    layout.layerPrintDesigns.CopyTo(this.layerPrintDesigns);
                } else
                {
                    this.layerPrintDesigns = null;
                }
                if(layout.externalLayerPrintDesigns != null)
                {
                    if(this.externalLayerPrintDesigns == null)
                    {
                        this.externalLayerPrintDesigns = new ExternalPrintDesigns();
                    }
                    layout.externalLayerPrintDesigns.CopyTo(this.externalLayerPrintDesigns);
                } else
                {
                    this.externalLayerPrintDesigns = null;
                }

                // Drawing info values are replaced by a Clone rather than filled in place.
                CustomProperties prop = layout.drawingInfoProperties;
                if(prop != null)
                {
                    this.drawingInfoProperties = prop.Clone();
                } else
                {
                    this.drawingInfoProperties = null;
                }
            }
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            reader.ReadString("Name", ref this.name);
            reader.ReadInt32("PrintMark", ref this.printMark);
            // tabColor is reset to 0 before its read; the other fields go to their reads with the
            // values they already hold.
            this.tabColor = 0;
            reader.ReadUInt32("TabColor", ref this.tabColor);
            reader.ReadString("TabGroup", ref this.tabGroup);
            reader.ReadBoolean("TabHide", ref this.tabHide);

            // Height and width are read into locals that start at 0 and are then stored into
            // paperSize.
            float height = 0;
            float width = 0;
            reader.ReadSingle("Height", ref height);
            reader.ReadSingle("Width", ref width);
            this.paperSize.Height = height;
            this.paperSize.Width = width;

            // Missing objects are created so each can read its entries under its key prefix; the
            // prefixes match those Write uses.
            if(this.layerMask == null)
            {
                this.layerMask = new Mask();
            }
            if(this.externalLayerMask == null)
            {
                this.externalLayerMask = new ExternalMask();
            }
            if(this.externalGroupMask == null)
            {
                this.externalGroupMask = new Mask();
            }
            if(this.layerPrintDesigns == null)
            {
                this.layerPrintDesigns = new PrintDesigns();
            }
            if(this.externalLayerPrintDesigns == null)
            {
                this.externalLayerPrintDesigns = new ExternalPrintDesigns();
            }

            this.layerMask.Read(reader, "LM.");
            this.externalLayerMask.Read(reader, "ELM.");
            this.externalGroupMask.Read(reader, "EGLM.");
            this.layerPrintDesigns.Read(reader, "LPD.");
            this.externalLayerPrintDesigns.Read(reader, "ELPD.");
            // Collections that read no entries become null again, keeping the rule that a null
            // field means empty; Write skips null fields, so empty collections write no keys.
            if(this.layerMask.Count <= 0)
            {
                this.layerMask = null;
            }
            if (this.externalLayerMask.Count <= 0)
            {
                this.externalLayerMask = null;
            }
            if (this.externalGroupMask.Count <= 0)
            {
                this.externalGroupMask = null;
            }
            if (this.layerPrintDesigns.Count <= 0)
            {
                this.layerPrintDesigns = null;
            }
            if (this.externalLayerPrintDesigns.Count <= 0)
            {
                this.externalLayerPrintDesigns = null;
            }

            CustomProperties prop;

            // The drawing info values are always replaced by a new collection read under the
            // "DrawingInfoProperties." prefix, and set to null when it reads no entries.
            prop = new CustomProperties();
            this.drawingInfoProperties = prop;

            prop.Read(reader, "DrawingInfoProperties.");
            
            if(this.drawingInfoProperties.Count == 0)
            {
                this.drawingInfoProperties = null;
            }
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            // Refreshing after base.Write and before the fields are written means the masks and
            // external print designs written are the record's current ones when a record exists.
            this.UpdateMasks();
            writer.WriteString("Name", this.name);
            writer.WriteInt32("PrintMark", this.printMark);
            writer.WriteUInt32("TabColor", this.tabColor);
            writer.WriteString("TabGroup", this.tabGroup);
            writer.WriteBoolean("TabHide", this.tabHide);
            writer.WriteSingle("Height", this.paperSize.Height);
            writer.WriteSingle("Width", this.paperSize.Width);
            // Null collections are skipped, so Read finds no entries for them and leaves them
            // null.
            if(this.layerMask != null)
            {
                this.layerMask.Write(writer, "LM.");
            }
            if (this.externalLayerMask != null)
            {
                this.externalLayerMask.Write(writer, "ELM.");
            }
            if (this.externalGroupMask != null)
            {
                this.externalGroupMask.Write(writer, "EGLM.");
            }
            if(this.layerPrintDesigns != null)
            {
                this.layerPrintDesigns.Write(writer, "LPD.");
            }
            if(this.externalLayerPrintDesigns != null)
            {
                this.externalLayerPrintDesigns.Write(writer, "ELPD.");
            }
            if(this.drawingInfoProperties != null)
            {
                this.drawingInfoProperties.Write(writer, "DrawingInfoProperties.");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The base class answers first; then known names are read through the properties, with
        /// numbers and booleans formatted by ToString. An unknown name returns false and leaves
        /// value unchanged.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if(base.GetParameter(name, ref value) == true)
            {
                return true;
            }

            bool ret = false;
            if(name == "Name")
            {
                ret = true;
                value = this.Name;
            } else if(name == "PaperName")
            {
                ret = true;
                value = this.PaperName;
            } else if(name == "PaperWidth")
            {
                ret = true;
                var val = this.PaperWidth;
                value = val.ToString();
            } else if(name == "PaperHeight")
            {
                ret = true;
                var val = this.PaperHeight;
                value = val.ToString();
            } else if(name == "PrintMark")
            {
                ret = true;
                var val = this.PrintMark;
                value = val.ToString();
            } else if(name == "TabColor")
            {
                ret = true;
                var val = this.TabColor;
                value = val.ToString();
            } else if(name == "TabGroup")
            {
                ret = true;
                value = this.TabGroup;
            } else if(name == "TabHide")
            {
                ret = true;
                var val = this.TabHide;
                value = val.ToString();
            } else if(name.StartsWith("DrawingInfoProperty_") == true)
            {
                // Substring(20) drops the 20 characters of "DrawingInfoProperty_", so
                // "DrawingInfoProperty_Title" reads the item "Title" through the indexer.
                string var = name.Substring(20);
                value = this[var];
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Mirrors GetParameter, assigning through the property setters so their capping, Backup
        /// and refresh rules apply; for example a PaperWidth that converts to 5000 is stored as
        /// 4000. An unknown name returns false.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if(base.SetParameter(name, value) == true)
            {
                return true;
            }

            bool ret = false;
            if(name == "Name")
            {
                ret = true;
                this.Name = value;
            } else if(name == "PaperName")
            {
                ret = true;
                this.PaperName = value;
            } else if(name == "PaperWidth")
            {
                ret = true;
                this.PaperWidth = StringConvert.ToSingle(value);
            } else if(name == "PaperHeight")
            {
                ret = true;
                this.PaperHeight = StringConvert.ToSingle(value);
            } else if(name == "PrintMark")
            {
                ret = true;
                this.PrintMark = StringConvert.ToInt32(value);
            } else if(name == "TabColor")
            {
                ret = true;
                this.TabColor = StringConvert.ToUInt32(value);
            } else if(name == "TabGroup")
            {
                ret = true;
                this.TabGroup = value;
            } else if(name == "TabHide")
            {
                ret = true;
                this.TabHide = StringConvert.ToBoolean(value);
            } else if(name.StartsWith("DrawingInfoProperty_") == true)
            {
                // The same 20-character prefix is dropped, and the indexer's setter stores the
                // value only for names the settings define.
                string var = name.Substring(20);
                this[var] = value;
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Fails when the name is null or empty, adding a message to errs when errs is not null.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            bool ret = true;
            if(string.IsNullOrEmpty(this.name) == true)
            {
                ret = false;
                if(errs != null)
                {
                    errs.Add("名前に空文字列は指定できません");
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Property IDs use a "Layout." prefix, unlike the parameter names; TabColor, TabGroup
            // and TabHide are not listed here although GetParameter and SetParameter accept them.
            StringCollection ret = base.GetPropertyIDs(arg);

            ret.Add("Layout.Name");
            ret.Add("Layout.PaperName");
            ret.Add("Layout.PaperWidth");
            ret.Add("Layout.PaperHeight");
            ret.Add("Layout.PrintMark");
            // One drawing info ID is added per setting, named after its PropertyName.
            foreach(CustomPropertySetting setting in this.DrawingInfoPropertySettings)
            {
                ret.Add("LayoutDrawingInfo.DrawingInfoProperty_" + setting.PropertyName);
            }

            GC.KeepAlive(this);
            return ret;
        }

        public override PropertyState GetPropertyState(string propertyID)
        {
            // Only IDs the base class reports as None are handled here.
            PropertyState ret = base.GetPropertyState(propertyID);
            
            if(ret == PropertyState.None)
            {
                if(propertyID == "Layout.Name")
                {
                    ret = PropertyState.Normal;
                } else if(propertyID == "Layout.PaperName")
                {
                    ret = PropertyState.Normal;
                } else if(propertyID == "Layout.PaperWidth")
                {
                    ret = PropertyState.Normal;
                } else if(propertyID == "Layout.PaperHeight")
                {
                    ret = PropertyState.Normal;
                } else if(propertyID == "Layout.PrintMark")
                {
                    ret = PropertyState.Normal;
                } else if(propertyID.StartsWith("LayoutDrawingInfo.") == true)
                {
                    ret = PropertyState.Normal;
                } else if(propertyID.StartsWith("DrawingInfo.") == true)
                {
                    ret = PropertyState.Normal;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        public override bool IsDraw(IDrawingSurface drawingSurface)
        {
            // The layout is drawn only on layout surfaces whose LayoutID equals this entity's ID.
            if(drawingSurface.Type != DrawingSurfaceType.Layout)
            {
                GC.KeepAlive(this);
                return false;
            }

            uint id = drawingSurface.LayoutID;

            return (id == this.ID ? true : false);
        }

        public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            // The paper rectangle from the origin; for example 297 x 210 gives (0, 0, 297, 210).
            RectangleF rect = new RectangleF(0, 0, this.paperSize.Width, this.paperSize.Height);
            RectangleF ret = rect;
            GC.KeepAlive(this);
            return ret;
        }

        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // External entities get no draw entity.
            if(this.IsExternal == true)
            {
                return null;
            }

            DrawEntity drawEntity = new DrawEntity();
            drawEntity.ID = this.ID;
            drawEntity.Entity = this;
            drawEntity.DrawLayer = DrawLayers.DefaultDrawLayer;

            // The search range is the same paper rectangle as GetDrawRange.
            RectangleF rect = new RectangleF(0, 0, this.paperSize.Width, this.paperSize.Height);
            drawEntity.AddSearchRange(rect);

            GC.KeepAlive(this);
            return drawEntity;
        }

        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // The four paper corners (0,0), (W,0), (0,H) and (W,H) are registered as snap points
            // and the four edges between them as on-line points, under the names given, which
            // treat y = 0 as the bottom edge.
            ValleLia.Math.Point lt = new ValleLia.Math.Point(0, 0, 0);
            ValleLia.Math.Point rt = new ValleLia.Math.Point(this.paperSize.Width, 0, 0);
            ValleLia.Math.Point lb = new ValleLia.Math.Point(0, this.paperSize.Height, 0);
            ValleLia.Math.Point rb = new ValleLia.Math.Point(this.paperSize.Width, this.paperSize.Height, 0);

            SearchPoints searchPoints = new SearchPoints();
            searchPoints.AddPoint("LeftBottomPoint", lt, drawingSurface);
            searchPoints.AddPoint("RightBottomPoint", rt, drawingSurface);
            searchPoints.AddPoint("LeftTopPoint", lb, drawingSurface);
            searchPoints.AddPoint("RightTopPoint", rb, drawingSurface);
            searchPoints.AddOnLine("OnLineTop", lb, rb, drawingSurface);
            searchPoints.AddOnLine("OnLineLeft", lt, lb, drawingSurface);
            searchPoints.AddOnLine("OnLineBottom", lt, rt, drawingSurface);
            searchPoints.AddOnLine("OnLineRight", rt, rb, drawingSurface);

            GC.KeepAlive(this);
            return searchPoints;
        }
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Adding the entity creates or updates its record from the fields.
            this.ResetDatabaseLayout();
        }

        public override void RemoveToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Only the record is removed; the fields stay on the entity, so a later restore can
            // rebuild the record from them.
            this.Database.Layouts.Remove(this.ID);
            GC.KeepAlive(this);
        }

        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Restoring rebuilds the record from the fields, the same as adding.
            this.ResetDatabaseLayout();
        }
    }
}
