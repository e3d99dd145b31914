/*
 * Defines the objects behind the layers dialog's grid and thumbnail list, and the helpers they
 * read back through the dialog. Folder and layer items form a tree through Parent, Folders and
 * Layers. Level, Hide and entity counts are computed by walking that tree on every read, while the
 * Display, Search, Print and Paint states are asked of the dialog each time. Layer items filter
 * and sort themselves by the dialog's current tab setting, using the same text keys that
 * GetParameter, Copy and SortForKey switch on. Mask and print design items wrap the drawing's
 * masks and per-layer designs, where external ID 0 always means the current drawing and any other
 * ID selects an external reference's table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    // The row items of the layers grid (layers and their folders), the masks of the tree
    // (all, layout tab group, layout, viewport) and the external reference entries. The dialog's
    // files use them under these names; their members are the ones those files call.
    public partial class LayersSettingDialog
    {
        // An item is also what the thumbnail list shows.
        public class Item : ValleLia.Forms.Controls.LayerThumbnailListViewItem
        {
            /// <summary>
            /// Set once by the constructor; every state, mask colour, tab setting and lookup table
            /// the item reads comes through this dialog.
            /// </summary>
            LayersSettingDialog dialog;
            /// <summary>
            /// Null for a top-level item; Level and Hide follow this chain upward, so it must not
            /// loop back on itself.
            /// </summary>
            public FolderItem Parent;
            /// <summary>
            /// 0 for the current drawing's own layers; any other value names the external reference
            /// the layer comes from and picks which mask, purpose, parts and print design tables
            /// are used.
            /// </summary>
            public uint ExternalID;
            /// <summary>
            /// The layer's ID within its drawing or reference; it is the key of the print design
            /// tables and the value ContainsLayer looks for.
            /// </summary>
            public uint ID;
            public DataGridViewRow DataGridRow;
            public Image Thumbnail;
            /// <summary>
            /// Shared by the read-only Disabled overrides here and the settable ones LayerItem
            /// adds, so a value set through a LayerItem is what the base properties report.
            /// </summary>
            protected bool disabledDisplay;
            protected bool disabledSearch;
            protected bool disabledPrint;
            protected bool disabledPaint;

            public Item(LayersSettingDialog dialog)
            {
                this.dialog = dialog;
            }

            public LayersSettingDialog Dialog
            {
                get { return dialog; }
            }

            /// <summary>
            /// Routes the base Name through GetName so code holding only an Item still gets the
            /// subclass's name; the base item gives an empty string.
            /// </summary>
            public override string Name
            {
                get { return GetName(); }
            }

            protected virtual string GetName()
            {
                return "";
            }

            /// <summary>
            /// Likewise routed through GetEntityCount: a layer reports its stored count, a folder
            /// the sum of its tree, and the base item 0.
            /// </summary>
            public override int EntityCount
            {
                get { return GetEntityCount(); }
            }

            protected virtual int GetEntityCount()
            {
                return 0;
            }

            public override Image ThumbnailImage
            {
                get { return Thumbnail; }
            }

            public override string ImageKey
            {
                // Picks the image-list key by kind only, never by the item's name.
                get { return IsFolder ? "Folder" : "Layer"; }
            }

            public virtual bool IsLayer
            {
                get { return false; }
            }

            public virtual bool IsFolder
            {
                get { return false; }
            }

            // A new row (made in this session) stays visible whatever the text filter says.
            public virtual bool New
            {
                get { return false; }
                // The base item ignores writes, so only layers record New.
                set { }
            }

            public virtual bool Hide
            {
                get { return false; }
            }

            /// <summary>
            /// Depth in the folder tree, 1 for top-level items; the base item returns 0.
            /// </summary>
            public virtual int Level
            {
                get { return 0; }
            }

            // Display, search, print and paint states under the selected masks: 0 off, 1 mixed,
            // 2 on, 3 blocked by a parent mask.
            public override int Display
            {
                // Not cached: each read asks the dialog again, so the value follows mask selection
                // changes without the item being refreshed.
                get { return dialog.Display(this); }
            }

            public override int Search
            {
                get { return dialog.Search(this); }
            }

            public override int Print
            {
                get { return dialog.Print(this); }
            }

            public override int Paint
            {
                get { return dialog.Paint(this); }
            }

            // The parent masks let the state through (it is not blocked, 3).
            public override bool ParentDisplay
            {
                get { return Display != 3; }
            }

            public override bool ParentSearch
            {
                get { return Search != 3; }
            }

            public override bool ParentPrint
            {
                get { return Print != 3; }
            }

            public override bool ParentPaint
            {
                get { return Paint != 3; }
            }

            public override bool DisabledDisplay
            {
                get { return disabledDisplay; }
            }

            public override bool DisabledSearch
            {
                get { return disabledSearch; }
            }

            public override bool DisabledPrint
            {
                get { return disabledPrint; }
            }

            public override bool DisabledPaint
            {
                get { return disabledPaint; }
            }

            public override System.Drawing.Color MaskBackColor
            {
                // With no active mask the colour is Color.Empty, leaving the list to its default
                // background.
                get { return dialog.activeMask != null ? dialog.activeMask.BackColor : System.Drawing.Color.Empty; }
            }
        }

        public class LayerItem : Item, IComparable
        {
            /// <summary>
            /// Backing field for both the hiding Name property and GetName, so base-typed and
            /// LayerItem-typed reads give the same text.
            /// </summary>
            string name;
            int entityCount;
            /// <summary>
            /// Set through the New property; it exempts the layer from the hide-no-entity filter in
            /// Hide and in FolderItem.Hide.
            /// </summary>
            bool isNew;

            /// <summary>
            /// Pen values are compared as numbers when sorting, and the width and pattern keys copy
            /// them together with their Single counterparts.
            /// </summary>
            public short PenColor;
            public short PenWidth;
            public short PenPattern;
            public short SinglePenWidth;
            public short SinglePenPattern;
            public uint CGColor;
            /// <summary>
            /// Key into the purpose table of the layer's drawing or reference (see GetPurposesDic);
            /// PurposeIndex is the separate order value used for sorting.
            /// </summary>
            public uint PurposeID;
            public uint PartsSubSetID;
            public int PurposeIndex;
            public int PartsSubSetIndex;
            /// <summary>
            /// Used only when sorting by the "グループ" key; GroupName is what GetParameter returns and
            /// Copy copies.
            /// </summary>
            public int GroupIndex;
            public string GroupName;
            public string Filename;
            public string Division;
            /// <summary>
            /// Drives the tab's category filter in CanOutputExcel and the fixed category text in
            /// GetParameter.
            /// </summary>
            public ValleLia.Drawing.Layer.LayerCategory Category;
            public bool SearchPoint;
            public bool HideOfCreateLayout;
            public bool UseNotSearchColor;
            public short NotSearchColor;

            // Flags of an external reference's layer that its reference viewport hides.
            public new bool DisabledDisplay
            {
                get { return disabledDisplay; }
                set { disabledDisplay = value; }
            }

            public new bool DisabledSearch
            {
                get { return disabledSearch; }
                set { disabledSearch = value; }
            }

            public new bool DisabledPrint
            {
                get { return disabledPrint; }
                set { disabledPrint = value; }
            }

            public new bool DisabledPaint
            {
                get { return disabledPaint; }
                set { disabledPaint = value; }
            }

            public LayerItem(LayersSettingDialog dialog)
                : base(dialog)
            {
            }

            /// <summary>
            /// Hides the read-only base Name to add a setter; the same field backs GetName, so the
            /// base property stays in step.
            /// </summary>
            public new string Name
            {
                get { return name; }
                set { name = value; }
            }

            protected override string GetName()
            {
                return name;
            }

            /// <summary>
            /// Same pattern as Name; setting it also changes the sums that every enclosing folder
            /// reports.
            /// </summary>
            public new int EntityCount
            {
                get { return entityCount; }
                set { entityCount = value; }
            }

            protected override int GetEntityCount()
            {
                return entityCount;
            }

            public override bool New
            {
                get { return isNew; }
                set { isNew = value; }
            }

            public override bool IsLayer
            {
                get { return true; }
            }

            public override int Level
            {
                // Example: a layer in a top-level folder gets 1 + 1 = 2; a layer with no folder
                // gets 1.
                get { return this.Parent == null ? 1 : this.Parent.Level + 1; }
            }

            // An external reference's layer with no entities has nothing to show or store.
            public bool IsExternalWithoutEntity
            {
                get { return this.ExternalID != 0 && this.EntityCount == 0; }
            }

            public string CategoryString
            {
                // Goes through GetParameter, so Architecture and Facility each give their own
                // fixed text and every other category the third.
                get { return GetParameter("分類"); }
            }

            // File name and layer name, the way the layer is named in a layer list file.
            public string FullPath
            {
                // An empty or null file name gives the bare layer name; otherwise the two are
                // joined with a backslash.
                get { return string.IsNullOrEmpty(this.Filename) ? this.Name : this.Filename + "\\" + this.Name; }
            }

            // True when the layer belongs to the current tab (category, division, external
            // reference). Without includeEmptyExternal, external layers with no entities are left
            // out too.
            public bool CanOutputExcel(bool includeEmptyExternal = false)
            {
                // With no valid tab selected, the category, division and external filters are all
                // skipped.
                TabSetting tab = this.Dialog.CurrentTabSetting;
                if (tab != null)
                {
                    if (!tab.ContainsCategory(this.Category) || !tab.ContainsDivision(this.Division))
                    {
                        return false;
                    }
                    // When the tab's IsExternal is true and IsAllExternal false, only layers whose
                    // ExternalID equals the tab's pass; a tab covering all references lets every
                    // external ID through.
                    if (tab.IsExternal() && !tab.IsAllExternal() && this.ExternalID != tab.ExternalID)
                    {
                        return false;
                    }
                }
                // Applied last, so it holds whether or not a tab is selected.
                if (!includeEmptyExternal && this.IsExternalWithoutEntity)
                {
                    return false;
                }
                return true;
            }

            public override bool Hide
            {
                get
                {
                    // Checks run in order: tab filter, hide-no-entity box, then parent folder; the
                    // first that applies hides the row.
                    if (!CanOutputExcel())
                    {
                        return true;
                    }
                    // Before the checkbox exists the filter is off. Example: with the box checked,
                    // a layer with EntityCount 0 is hidden unless New is true.
                    if (this.Dialog.checkBoxHideNoEntity != null && this.Dialog.checkBoxHideNoEntity.Checked && this.EntityCount == 0 && !this.New)
                    {
                        return true;
                    }
                    // A layer under a named folder is hidden while that folder is collapsed or hidden.
                    FolderItem parent = this.Parent;
                    // Unnamed folders never hide their layers; parent.Hide recurses up the chain,
                    // so a collapse anywhere above also hides the layer.
                    if (parent != null && !string.IsNullOrEmpty(parent.Name) && (!parent.Expand || parent.Hide))
                    {
                        return true;
                    }
                    return false;
                }
            }

            // The folder keys that a layer keeps when it is moved to another folder: its category
            // and its file (and everything of an external reference's layer) cannot change there.
            public bool ImmovableParameter(string keyName)
            {
                // Every key counts as immovable for an external reference's layer, whatever
                // keyName is.
                if (this.ExternalID != 0)
                {
                    return true;
                }
                return keyName == "分類" || keyName == "ファイル名";
            }

            // Takes the value of one folder key from another layer (used when a layer is moved
            // into the folder that layer stands in).
            public void Copy(string keyName, LayerItem source)
            {
                // Keys not listed here (layer name, entity count or any other text) change
                // nothing; the width and pattern keys copy both the main and the single-line
                // values.
                switch (keyName)
                {
                    case "グループ": this.GroupName = source.GroupName; break;
                    case "用途": this.PurposeID = source.PurposeID; this.PurposeIndex = source.PurposeIndex; break;
                    case "材料": this.PartsSubSetID = source.PartsSubSetID; this.PartsSubSetIndex = source.PartsSubSetIndex; break;
                    case "区分": this.Division = source.Division; break;
                    case "分類": this.Category = source.Category; break;
                    case "ファイル名": this.Filename = source.Filename; break;
                    case "色": this.PenColor = source.PenColor; break;
                    case "太さ(単線/複線)": this.PenWidth = source.PenWidth; this.SinglePenWidth = source.SinglePenWidth; break;
                    case "線種(単線/複線)": this.PenPattern = source.PenPattern; this.SinglePenPattern = source.SinglePenPattern; break;
                }
            }

            // The tab's sort keys decide in order (numbers for indexes and pens, text otherwise);
            // ties go by layer name and then file name.
            public int CompareTo(object obj)
            {
                // obj must be a LayerItem; any other type makes the cast throw.
                LayerItem data = (LayerItem)obj;
                TabSetting tab = this.Dialog.CurrentTabSetting;
                if (tab != null)
                {
                    // With the default keys "", "用途", "レイヤー名", "", the empty slots return 0, so
                    // two layers are compared by PurposeIndex and, if equal, by name.
                    foreach (string key in tab.SortKeys)
                    {
                        int result = SortForKey(data, key, tab.SortReverse);
                        if (result != 0)
                        {
                            return result;
                        }
                    }
                }
                // The name and file name tie-breaks follow the same reverse flag; with reverse
                // set, layers equal on every key come out in descending name order.
                bool reverse = tab != null && tab.SortReverse;
                int byName = SortForKey(data, "レイヤー名", reverse);
                return byName != 0 ? byName : SortForKey(data, "ファイル名", reverse);
            }

            int SortForKey(LayerItem data, string keyName, bool reverse)
            {
                // An empty slot gives 0, so the caller moves on to the next key.
                if (string.IsNullOrEmpty(keyName))
                {
                    return 0;
                }
                int result;
                switch (keyName)
                {
                    // Index, count and pen keys compare their numeric fields, not the text
                    // GetParameter would give; the division key compares the numbers
                    // Layer.GetDivisionNo returns for the two texts.
                    case "用途": result = this.PurposeIndex.CompareTo(data.PurposeIndex); break;
                    case "材料": result = this.PartsSubSetIndex.CompareTo(data.PartsSubSetIndex); break;
                    case "グループ": result = this.GroupIndex.CompareTo(data.GroupIndex); break;
                    case "要素数": result = this.EntityCount.CompareTo(data.EntityCount); break;
                    case "区分": result = ValleLia.Drawing.Layer.GetDivisionNo(this.Division).CompareTo(ValleLia.Drawing.Layer.GetDivisionNo(data.Division)); break;
                    case "色": result = this.PenColor.CompareTo(data.PenColor); break;
                    case "太さ(単線/複線)": result = this.PenWidth.CompareTo(data.PenWidth); break;
                    case "線種(単線/複線)": result = this.PenPattern.CompareTo(data.PenPattern); break;
                    default:
                        // Every other key, including layer name and file name, compares the
                        // GetParameter texts with CompareDivideNumber; null becomes an empty
                        // string first.
                        result = ValleLia.Math.StringConvert.CompareDivideNumber(GetParameter(keyName) ?? "", data.GetParameter(keyName) ?? "");
                        break;
                }
                // Reverse flips the sign of this key's result only, so the keys still break ties
                // in the same order.
                return reverse ? -result : result;
            }

            /// <summary>
            /// Gives the text for one column key, or an empty string for an unknown key. Division,
            /// Filename and GroupName are returned as stored and may be null.
            /// </summary>
            public string GetParameter(string keyName)
            {
                switch (keyName)
                {
                    case "区分":
                        return this.Division;
                    case "分類":
                        switch (this.Category)
                        {
                            case ValleLia.Drawing.Layer.LayerCategory.Architecture: return "建築";
                            case ValleLia.Drawing.Layer.LayerCategory.Facility: return "設備";
                            default: return "汎用";
                        }
                    case "用途":
                        {
                            // The purpose table comes from the layer's own drawing or reference;
                            // an unknown reference or purpose ID gives an empty string rather than
                            // an error.
                            var dic = this.Dialog.GetPurposesDic(this.ExternalID);
                            if (dic != null && dic.ContainsKey(this.PurposeID))
                            {
                                return dic[this.PurposeID].Name;
                            }
                            return "";
                        }
                    case "材料":
                        {
                            // Same lookup against the parts table of the layer's drawing or
                            // reference.
                            var dic = this.Dialog.GetPartsSubSetDic(this.ExternalID);
                            if (dic != null && dic.ContainsKey(this.PartsSubSetID))
                            {
                                return dic[this.PartsSubSetID].Name;
                            }
                            return "";
                        }
                    case "レイヤー名":
                        return this.Name;
                    case "ファイル名":
                        return this.Filename;
                    case "グループ":
                        return this.GroupName;
                    case "色":
                        // Pen values come back as their numbers in text; the width and pattern
                        // keys give only PenWidth and PenPattern, not the single-line values.
                        return this.PenColor.ToString();
                    case "太さ(単線/複線)":
                        return this.PenWidth.ToString();
                    case "線種(単線/複線)":
                        return this.PenPattern.ToString();
                }
                return "";
            }
        }

        public class FolderItem : Item
        {
            /// <summary>
            /// Backing field of Name, GetName and FolderName alike.
            /// </summary>
            string name;
            /// <summary>
            /// Child folders and layers; each child's Parent is expected to point back here, since
            /// Level and Hide walk upward while counts and searches walk downward.
            /// </summary>
            public List<FolderItem> Folders;
            public List<LayerItem> Layers;
            /// <summary>
            /// Starts false, so a named folder is collapsed until it is expanded.
            /// </summary>
            public bool Expand;

            public FolderItem(LayersSettingDialog dialog)
                : base(dialog)
            {
                Folders = new List<FolderItem>();
                Layers = new List<LayerItem>();
                Expand = false;
            }

            public new string Name
            {
                get { return name; }
                set
                {
                    // Naming a folder later does not collapse it again; Expand keeps whatever
                    // value it had.
                    name = value;
                    // An unnamed folder has no row to collapse it by, so it stays expanded.
                    if (string.IsNullOrEmpty(value))
                    {
                        this.Expand = true;
                    }
                }
            }

            protected override string GetName()
            {
                return name;
            }

            // The entities of all layers in the folder and its sub folders.
            protected override int GetEntityCount()
            {
                // Example: layers with 3 and 5 entities plus a sub folder whose layers hold 2 give
                // 10; an empty folder gives 0.
                int count = 0;
                foreach (LayerItem layer in this.Layers)
                {
                    count += layer.EntityCount;
                }
                foreach (FolderItem folder in this.Folders)
                {
                    count += folder.EntityCount;
                }
                return count;
            }

            public string FolderName
            {
                get { return name; }
            }

            public override bool IsFolder
            {
                get { return true; }
            }

            public override int Level
            {
                // Same rule as for layers: 1 at the top, and each enclosing folder adds one.
                get { return this.Parent == null ? 1 : this.Parent.Level + 1; }
            }

            // A folder is hidden when it holds nothing shown, or when a named parent is collapsed
            // or hidden.
            public override bool Hide
            {
                get
                {
                    // Checked first, so a collapsed ancestor hides the folder even when it holds
                    // shown layers.
                    FolderItem parent = this.Parent;
                    if (parent != null && !string.IsNullOrEmpty(parent.Name) && (!parent.Expand || parent.Hide))
                    {
                        return true;
                    }
                    foreach (LayerItem layer in this.Layers)
                    {
                        // A direct layer keeps the folder shown when it passes the tab filter and
                        // is not removed by the hide-no-entity box, mirroring the first two checks
                        // of LayerItem.Hide.
                        if (layer.CanOutputExcel() && !(this.Dialog.checkBoxHideNoEntity != null && this.Dialog.checkBoxHideNoEntity.Checked && layer.EntityCount == 0 && !layer.New))
                        {
                            return false;
                        }
                    }
                    // Sub folders are asked only whether they hold a layer that passes the tab
                    // filter, at any depth.
                    foreach (FolderItem folder in this.Folders)
                    {
                        if (folder.ContainsShownLayer())
                        {
                            return false;
                        }
                    }
                    // Also reached for a folder with no layers and no sub folders.
                    return true;
                }
            }

            /// <summary>
            /// Depth-first search that stops at the first layer CanOutputExcel accepts; empty
            /// external layers do not count, and the hide-no-entity box is not consulted.
            /// </summary>
            bool ContainsShownLayer()
            {
                foreach (LayerItem layer in this.Layers)
                {
                    if (layer.CanOutputExcel())
                    {
                        return true;
                    }
                }
                foreach (FolderItem folder in this.Folders)
                {
                    if (folder.ContainsShownLayer())
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Matches on ID alone at any depth; ExternalID is not compared.
            /// </summary>
            public bool ContainsLayer(uint layerID)
            {
                foreach (LayerItem layer in this.Layers)
                {
                    if (layer.ID == layerID)
                    {
                        return true;
                    }
                }
                foreach (FolderItem folder in this.Folders)
                {
                    if (folder.ContainsLayer(layerID))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public class MaskItem
        {
            /// <summary>
            /// The current drawing's mask, returned by GetMask for external ID 0.
            /// </summary>
            ValleLia.Drawing.Mask mask;
            ValleLia.Drawing.ExternalMask externalMask;
            ValleLia.Drawing.Mask externalGroupMask;

            public uint ID;
            public string Name;
            public string LayoutName;
            public string LayoutGroupName;
            /// <summary>
            /// Read through Item.MaskBackColor while this mask is the dialog's active one.
            /// </summary>
            public System.Drawing.Color BackColor;
            // The layout mask of a viewport mask, the layout tab group mask of a layout mask.
            public MaskItem Parent;
            /// <summary>
            /// Print designs edited for this mask; null until it is set.
            /// </summary>
            public PrintDesignItem PrintDesignItem;

            /// <summary>
            /// Builds fresh empty masks, so edits go to masks owned by this item alone.
            /// </summary>
            public MaskItem()
                : this(new ValleLia.Drawing.Mask(), new ValleLia.Drawing.ExternalMask(), new ValleLia.Drawing.Mask())
            {
            }

            // Works on the masks it is given (a layout's or viewport's own), so edits go to them.
            public MaskItem(ValleLia.Drawing.Mask mask, ValleLia.Drawing.ExternalMask externalMask, ValleLia.Drawing.Mask externalGroupMask)
            {
                this.mask = mask;
                this.externalMask = externalMask;
                this.externalGroupMask = externalGroupMask;
            }

            public ValleLia.Drawing.Mask Mask
            {
                get { return mask; }
            }

            public ValleLia.Drawing.ExternalMask ExternalMask
            {
                get { return externalMask; }
            }

            // Display flags of the external reference groups, by group ID.
            public ValleLia.Drawing.Mask ExternalGroupMask
            {
                get { return externalGroupMask; }
            }

            // External ID 0 stands for the current drawing; any other value selects that
            // reference's mask.
            public ValleLia.Drawing.Mask GetMask(uint externalID)
            {
                // Example: GetMask(0) returns the drawing's mask; GetMask(5) returns what
                // externalMask holds for reference 5.
                if (externalID == 0)
                {
                    return mask;
                }
                return externalMask.GetMask(externalID);
            }
        }

        // The per-layer print designs of a layout or viewport: the current drawing's layers in
        // one table, each external reference's in its own.
        public class PrintDesignItem
        {
            PrintDesigns printDesigns;
            ExternalPrintDesigns externalPrintDesigns;

            public PrintDesignItem(PrintDesigns printDesigns, ExternalPrintDesigns externalPrintDesigns)
            {
                this.printDesigns = printDesigns;
                this.externalPrintDesigns = externalPrintDesigns;
            }

            // The designs of the current drawing's layers.
            public PrintDesigns PrintDesigns
            {
                get { return printDesigns; }
            }

            /// <summary>
            /// ID 0 always gives the drawing's table. For any other ID, a missing table is made
            /// only when create is true; otherwise null comes back.
            /// </summary>
            PrintDesigns GetPrintDesigns(uint externalID, bool create)
            {
                if (externalID == 0)
                {
                    return printDesigns;
                }
                PrintDesigns pds = externalPrintDesigns.FindPrintDesigns(externalID);
                if (pds == null && create)
                {
                    // The table is fetched again after adding, so the returned object is the one
                    // externalPrintDesigns holds.
                    externalPrintDesigns.Add(externalID, new PrintDesigns());
                    pds = externalPrintDesigns.FindPrintDesigns(externalID);
                }
                return pds;
            }

            // Copies the layer's stored design into printDesign; a layer with none leaves it as it is.
            public void GetPrintDesign(LayerItem layerItem, PrintDesign printDesign)
            {
                // create is false, so reading alone never adds an empty table for a reference.
                PrintDesigns pds = GetPrintDesigns(layerItem.ExternalID, false);
                PrintDesign pd = pds == null ? null : pds[layerItem.ID];
                if (pd != null)
                {
                    pd.CopyTo(printDesign);
                }
            }

            // Stores a copy of printDesign for the layer; an empty design removes the entry.
            public void SetPrintDesign(LayerItem layerItem, PrintDesign printDesign)
            {
                // A table is created only when there is something to store; clearing a design for
                // a reference with no table returns without effect.
                PrintDesigns pds = GetPrintDesigns(layerItem.ExternalID, !printDesign.IsEmpty);
                if (pds == null)
                {
                    return;
                }
                // The old entry goes first in every case; for an empty design this removal is all
                // that happens.
                if (pds.Contains(layerItem.ID))
                {
                    pds.Remove(layerItem.ID);
                }
                if (!printDesign.IsEmpty)
                {
                    pds.Add(layerItem.ID, printDesign.Clone());
                }
            }
        }

        // A mask standing for several layouts or viewports at once carries all their designs.
        public class PrintDesignItemEx : PrintDesignItem
        {
            /// <summary>
            /// The items of the layouts or viewports this mask stands for; starts empty.
            /// </summary>
            public List<PrintDesignItem> PrintDesignItems = new List<PrintDesignItem>();

            /// <summary>
            /// Starts with its own empty tables for the combined designs.
            /// </summary>
            public PrintDesignItemEx()
                : base(new PrintDesigns(), new ExternalPrintDesigns())
            {
            }
        }

        /// <summary>
        /// Data held for one external reference; the dialog's externalItems holds these by ID, and
        /// GetPurposesDic and GetPartsSubSetDic read their tables.
        /// </summary>
        public class ExternalItem
        {
            public uint ID;
            public string Name;
            public string GroupName;
            public ValleLia.Drawing.Layers Layers;
            public LayerGroups LayerGroups;
            public UInt32Counter EntityCounter;
            public PatternsEx Patterns;
            public ValleLia.Drawing.Mask ReferenceViewportMask;
            public List<ValleLia.Entities.Facility.Purpose> Purposes;
            public Dictionary<uint, ValleLia.Entities.Facility.Purpose> PurposesDic;
            public Dictionary<uint, ValleLia.Entities.Facility.PartsSubSet> PartsSubSetDic;
            public PartsSubSetOrder PartsSubSetOrder;
        }

        public class ExternalGroupItem
        {
            public uint ID;
            public string Name;
        }

        public partial class TabSetting
        {
            public string Name;
            /// <summary>
            /// Key whose values group layers into folders; it defaults to the file-name key.
            /// </summary>
            public string FolderKey;
            /// <summary>
            /// The reference a single-reference tab shows; CanOutputExcel compares it with each
            /// layer's ExternalID.
            /// </summary>
            public uint ExternalID;
            public string ExternalFilename;
            public List<string> SortKeys;
            /// <summary>
            /// Applies to every sort key and to both tie-breaks in CompareTo.
            /// </summary>
            public bool SortReverse;
            public bool AllExternal;
            /// <summary>
            /// Category and division filters, read through ContainsCategory and ContainsDivision in
            /// CanOutputExcel.
            /// </summary>
            public List<ValleLia.Drawing.Layer.LayerCategory> Categories;
            public List<string> Divisions;
            public List<string> HideColumns;
            /// <summary>
            /// The column layout lists start empty.
            /// </summary>
            public List<bool> ColumnDisplay;
            public List<int> ColumnDisplayIndex;
            public List<int> ColumnWidth;

            public TabSetting()
            {
                FolderKey = "ファイル名";
                // Four slots; empty ones are skipped when comparing.
                SortKeys = new List<string> { "", "用途", "レイヤー名", "" };
                Categories = new List<ValleLia.Drawing.Layer.LayerCategory>();
                Divisions = new List<string>();
                HideColumns = new List<string>();
                ColumnDisplay = new List<bool>();
                ColumnDisplayIndex = new List<int>();
                ColumnWidth = new List<int>();
            }
        }

        TabSetting CurrentTabSetting
        {
            get
            {
                // Null when no tab list exists or the index is out of range, for example -1;
                // callers then apply no tab filter and no tab sort keys.
                if (tabSettings == null || currentTabIndex < 0 || currentTabIndex >= tabSettings.Count)
                {
                    return null;
                }
                return tabSettings[currentTabIndex];
            }
        }

        /// <summary>
        /// Example: ID 0 returns the dialog's own table; an ID missing from externalItems, or a
        /// null externalItems, returns null.
        /// </summary>
        Dictionary<uint, ValleLia.Entities.Facility.Purpose> GetPurposesDic(uint externalID)
        {
            if (externalID == 0)
            {
                return this.PurposesDic;
            }
            ExternalItem externalItem;
            return externalItems != null && externalItems.TryGetValue(externalID, out externalItem) ? externalItem.PurposesDic : null;
        }

        Dictionary<uint, ValleLia.Entities.Facility.PartsSubSet> GetPartsSubSetDic(uint externalID)
        {
            if (externalID == 0)
            {
                return this.PartsSubSetDic;
            }
            ExternalItem externalItem;
            return externalItems != null && externalItems.TryGetValue(externalID, out externalItem) ? externalItem.PartsSubSetDic : null;
        }

        // The thumbnail list is shown in place of the grid.
        bool Thumbnail
        {
            // False while the list view does not exist yet.
            get { return listView != null && listView.Visible; }
        }

        // True when the folder or one of its sub folders holds a layer.
        bool HaveFolderChild(FolderItem folderItem)
        {
            // Only layers count, so a tree of folders that are all empty returns false.
            if (folderItem.Layers.Count > 0)
            {
                return true;
            }
            foreach (FolderItem child in folderItem.Folders)
            {
                if (HaveFolderChild(child))
                {
                    return true;
                }
            }
            return false;
        }

        bool IsAllMask(MaskItem mask)
        {
            // Compares references; null is never the all mask.
            return mask != null && mask == this.allMask;
        }

        bool IsLayoutTabGroupMask(MaskItem mask)
        {
            // Each of these checks the mask's reference against one of the dialog's lists; a null
            // mask or missing list gives false. MaskItem shows no Equals override, so Contains
            // compares references.
            return mask != null && this.layoutTabGroupMasks != null && this.layoutTabGroupMasks.Contains(mask);
        }

        bool IsLayoutMask(MaskItem mask)
        {
            return mask != null && this.layoutMasks != null && this.layoutMasks.Contains(mask);
        }

        bool IsViewMask(MaskItem mask)
        {
            return mask != null && this.viewMasks != null && this.viewMasks.Contains(mask);
        }
    }
}
