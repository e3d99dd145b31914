/*
 * Holds the items behind the layer grid's rows and the panel methods that act on them. FolderItems
 * form a tree through Folders, Layers and each item's Parent. Row visibility (Hide) comes from the
 * current TabSetting's categories, divisions and external ID, and from whether the named folders
 * above are expanded. LayerItem.CompareTo orders rows by the panel's SortKeys and SortReverse. The
 * panel methods toggle folders on double click, edit local layers, move or paste layers by setting
 * the tab's folder key, build the items from the layer infos, restore the selection by file and
 * layer name, and keep each tab's expanded folder paths while the grid is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;
using ValleLia.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    // The row items of the panel's layer grid (layer create items and their folders), its masks,
    // tab settings, drag data and Excel column entries. The panel's files use them under these
    // names; their members are the ones those files call.
    public partial class OptionLayersSettingPanel
    {
        public class Item
        {
            /// <summary>
            /// The owning panel. Its CurrentTabSetting, SortKeys and SortReverse decide Hide and
            /// the sort order of every item.
            /// </summary>
            OptionLayersSettingPanel panel;
            public FolderItem Parent;
            /// <summary>
            /// 0 marks a local layer. Editing and moving take only items with 0, and pasted copies
            /// are always created with 0.
            /// </summary>
            public uint ExternalID;
            /// <summary>
            /// Number of the item within the panel. SetTreeData numbers from 1 and NextLayerID
            /// hands out max + 1; GetLayerIDs and PrintDesignItem look items up by it.
            /// </summary>
            public uint ID;
            public DataGridViewRow DataGridRow;

            public Item(OptionLayersSettingPanel panel)
            {
                this.panel = panel;
            }

            public OptionLayersSettingPanel Panel
            {
                get { return panel; }
            }

            public virtual string Name
            {
                get { return ""; }
                set { }
            }

            public virtual bool IsLayer
            {
                get { return false; }
            }

            public virtual bool IsFolder
            {
                get { return false; }
            }

            public virtual bool Hide
            {
                get { return false; }
            }

            public virtual int Level
            {
                // A parentless item is level 1. A layer in a folder under the root folder is level
                // 3: root 1, folder 2, layer 3.
                get { return this.Parent == null ? 1 : this.Parent.Level + 1; }
            }

            // Opens every named folder above the item, so that its row can be shown.
            public void Expand()
            {
                // Walks up to the top, unnamed folders included, and opens each one. It does not
                // rebuild the rows itself.
                for (FolderItem folder = this.Parent; folder != null; folder = folder.Parent)
                {
                    folder.Expand = true;
                }
            }
        }

        public class LayerItem : Item, IComparable
        {
            string name;

            public short PenColor;
            public short PenWidth;
            public short PenPattern;
            public short SinglePenWidth;
            public short SinglePenPattern;
            public uint CGColor;
            public string PurposeName;
            public string PartsSubSetName;
            public int PurposeIndex;
            public int PartsSubSetIndex;
            public int GroupIndex;
            public string GroupName;
            public string Filename;
            public string Division;
            public LayerInfo.LayerCategory Category;
            public int EntityCount;
            public bool SearchPoint;
            public bool HideOfCreateLayout;
            public bool UseNotSearchColor;
            public short NotSearchColor;
            /// <summary>
            /// Set on layers created by CopyItems.
            /// </summary>
            public bool New;

            public LayerItem(OptionLayersSettingPanel panel)
                : base(panel)
            {
            }

            public override string Name
            {
                get { return name; }
                set { name = value; }
            }

            public override bool IsLayer
            {
                get { return true; }
            }

            // A layer of the current tab (its category and division, and an external tab's own
            // reference) can be used as a template and written out.
            public bool OutputExcel
            {
                get
                {
                    TabSetting tab = this.Panel.CurrentTabSetting;
                    // Both the category and the division must be among the tab's. A layer missing
                    // either is neither shown nor written out.
                    if (!tab.ContainsCategory(this.Category) || !tab.ContainsDivision(this.Division))
                    {
                        return false;
                    }
                    // On an external tab only that external's layers pass. On a local tab the
                    // external ID is not checked here.
                    if (tab.IsExternal() && this.ExternalID != tab.ExternalID)
                    {
                        return false;
                    }
                    return true;
                }
            }

            public override bool Hide
            {
                get
                {
                    if (!this.OutputExcel)
                    {
                        return true;
                    }
                    // A layer under a named folder is hidden while that folder is collapsed or hidden.
                    FolderItem parent = this.Parent;
                    // An unnamed parent never hides its children, since it has no row. parent.Hide
                    // recurses, so a collapsed grandparent hides the layer too.
                    if (parent != null && !string.IsNullOrEmpty(parent.Name) && (!parent.Expand || parent.Hide))
                    {
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Maps a column key to the text shown for this layer; an unknown key gives "". The
            /// keys with and without "(単線/複線)" return the same field.
            /// </summary>
            public string GetParameter(string keyName)
            {
                switch (keyName)
                {
                    case "区分":
                        return this.Division;
                    case "分類":
                        return this.Category.ToString();
                    case "用途":
                        return this.PurposeName;
                    case "材料":
                        return this.PartsSubSetName;
                    case "レイヤー名":
                        return this.Name;
                    case "ファイル名":
                        return this.Filename;
                    case "グループ":
                        return this.GroupName;
                    case "色":
                        return this.PenColor.ToString();
                    case "太さ(単線/複線)":
                    case "太さ":
                        return this.PenWidth.ToString();
                    case "線種(単線/複線)":
                    case "線種":
                        return this.PenPattern.ToString();
                }
                return "";
            }

            // Sort value of one key; isInt tells that it compares as a number.
            string GetSortKey(string keyName, ref bool isInt)
            {
                // Reset on every call, so the flag always matches the last key asked for.
                isInt = false;
                switch (keyName)
                {
                    case "用途":
                        // "用途", "材料" and "グループ" sort by their list index rather than their text,
                        // so rows follow the order of those lists.
                        isInt = true;
                        return this.PurposeIndex.ToString();
                    case "材料":
                        isInt = true;
                        return this.PartsSubSetIndex.ToString();
                    case "グループ":
                        isInt = true;
                        return this.GroupIndex.ToString();
                    case "色":
                    case "太さ(単線/複線)":
                    case "太さ":
                    case "線種(単線/複線)":
                    case "線種":
                        isInt = true;
                        return GetParameter(keyName);
                }
                // Every other key, such as "レイヤー名", "ファイル名" or "区分", compares as text; a null
                // value becomes "".
                return GetParameter(keyName) ?? "";
            }

            int SortForKey(LayerItem data, string keyName)
            {
                if (string.IsNullOrEmpty(keyName))
                {
                    return 0;
                }
                bool isInt = false;
                string value1 = GetSortKey(keyName, ref isInt);
                // The second call sets isInt from the same key, so both values are compared the
                // same way.
                string value2 = data.GetSortKey(keyName, ref isInt);
                int result;
                if (isInt)
                {
                    // Numeric keys compare as numbers: colours "12" and "5" give 12 > 5, where a
                    // plain text comparison would put "12" first.
                    int int1 = ValleLia.Math.StringConvert.ToInt32(value1);
                    int int2 = ValleLia.Math.StringConvert.ToInt32(value2);
                    result = int1.CompareTo(int2);
                }
                else
                {
                    // Text keys go through CompareDivideNumber rather than a plain string
                    // comparison.
                    result = ValleLia.Math.StringConvert.CompareDivideNumber(value1, value2);
                }
                // SortReverse flips every key, the layer-name tie-break included.
                return this.Panel.SortReverse ? -result : result;
            }

            // The tab's sort keys decide in order; ties go by layer name.
            public int CompareTo(object obj)
            {
                LayerItem data = (LayerItem)obj;
                // The four slots are tried in order, and empty ones return 0 and are passed over.
                // With the default "", "用途", "レイヤー名", "": slot 0 gives 0, then the purpose index
                // decides, then the name.
                foreach (string key in this.Panel.SortKeys)
                {
                    int result = SortForKey(data, key);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                // Still 0 when the names are equal too, so such layers count as equal.
                return SortForKey(data, "レイヤー名");
            }
        }

        public class FolderItem : Item, IComparable
        {
            string name;
            public List<FolderItem> Folders;
            public List<LayerItem> Layers;
            /// <summary>
            /// Starts false. Setting an empty Name forces it to true.
            /// </summary>
            public bool Expand;

            public FolderItem(OptionLayersSettingPanel panel)
                : base(panel)
            {
                Folders = new List<FolderItem>();
                Layers = new List<LayerItem>();
                Expand = false;
            }

            public override string Name
            {
                get { return name; }
                set
                {
                    name = value;
                    // An unnamed folder has no row to collapse it by, so it stays expanded.
                    if (string.IsNullOrEmpty(value))
                    {
                        this.Expand = true;
                    }
                }
            }

            public override bool IsFolder
            {
                get { return true; }
            }

            public override bool Hide
            {
                get
                {
                    FolderItem parent = this.Parent;
                    // Same rule as for layers: a collapsed or hidden named parent hides this
                    // folder.
                    if (parent != null && !string.IsNullOrEmpty(parent.Name) && (!parent.Expand || parent.Hide))
                    {
                        return true;
                    }
                    // Empty group folders stay on the group tab, so that they can be deleted.
                    if (this.Layers.Count == 0 && this.Folders.Count == 0)
                    {
                        // An empty folder shows only on the group tab.
                        return !this.Panel.CurrentTabSetting.IsGroup();
                    }
                    // Checks OutputExcel rather than Hide. That keeps a collapsed folder visible,
                    // because its own collapse hides its layers but not the folder itself.
                    foreach (LayerItem layer in this.Layers)
                    {
                        if (layer.OutputExcel)
                        {
                            return false;
                        }
                    }
                    // Otherwise the folder shows if any sub folder shows.
                    foreach (FolderItem folder in this.Folders)
                    {
                        if (!folder.Hide)
                        {
                            return false;
                        }
                    }
                    // Reached when no layer belongs to the tab and every sub folder is hidden; for
                    // example, a folder whose layers all have other categories.
                    return true;
                }
            }

            public int CompareTo(object obj)
            {
                FolderItem data = (FolderItem)obj;
                // Null names compare as "". Folders sort by name only, and SortReverse also flips
                // them.
                int result = ValleLia.Math.StringConvert.CompareDivideNumber(this.Name ?? "", data.Name ?? "");
                return this.Panel.SortReverse ? -result : result;
            }
        }

        public class MaskItem
        {
            /// <summary>
            /// The local mask. The one below holds a mask per external ID.
            /// </summary>
            ValleLia.Drawing.Mask mask = new ValleLia.Drawing.Mask();
            ValleLia.Drawing.ExternalMask externalMask = new ValleLia.Drawing.ExternalMask();

            public uint ID;
            public string Name;
            public System.Drawing.Color BackColor;
            public PrintDesignItem PrintDesignItem;

            public ValleLia.Drawing.Mask Mask
            {
                get { return mask; }
            }

            public ValleLia.Drawing.Mask GetMask(uint externalID)
            {
                // 0 asks for the local mask; any other ID goes to the external masks.
                return externalID == 0 ? mask : externalMask.GetMask(externalID);
            }
        }

        // The per-layer print designs of the mask's layout or viewport.
        public class PrintDesignItem
        {
            PrintDesigns printDesigns;

            public PrintDesignItem(PrintDesigns printDesigns)
            {
                this.printDesigns = printDesigns;
            }

            // Copies the item's stored design into printDesign; an item with none leaves it as it is.
            public void GetPrintDesign(Item item, PrintDesign printDesign)
            {
                // The design is looked up by the item's ID.
                PrintDesign pd = printDesigns[item.ID];
                if (pd != null)
                {
                    pd.CopyTo(printDesign);
                }
            }
        }

        public class ExternalItem
        {
            public uint ID;
            public string Name;
            public PatternsEx Patterns;
        }

        public partial class TabSetting
        {
            public string Name;
            public string FolderKey;
            public uint ExternalID;
            public string ExternalFilename;
            public List<string> SortKeys;
            public bool SortReverse;
            public bool AllExternal;
            public List<LayerInfo.LayerCategory> Categories;
            public List<string> Divisions;
            public List<string> HideColumns;
            public List<bool> ColumnDisplay;
            public List<int> ColumnDisplayIndex;
            public List<int> ColumnWidth;

            public TabSetting()
            {
                // By default layers are foldered by file; InitializeGroupTab switches to groups.
                FolderKey = "ファイル名";
                // Four slots; empty ones are skipped when comparing.
                SortKeys = new List<string> { "", "用途", "レイヤー名", "" };
                Categories = new List<LayerInfo.LayerCategory>();
                Divisions = new List<string>();
                HideColumns = new List<string>();
                ColumnDisplay = new List<bool>();
                ColumnDisplayIndex = new List<int>();
                ColumnWidth = new List<int>();
            }

            public void InitializeNormalTab()
            {
                FolderKey = "ファイル名";
            }

            public void InitializeGroupTab()
            {
                FolderKey = "グループ";
            }

            // Reads back what Save wrote under the same keys; missing keys keep the current values.
            public void Load(int no, DataGridViewColumnCollection columns, SettingsProvider settings)
            {
                // Every all-external tab reads the shared number 9999 instead of its own.
                if (AllExternal) no = 9999;
                string prefix = nameof(OptionLayersSettingPanel);
                // At most SortKeys.Count (4) keys are read. A stored count of 2 leaves slots 2 and
                // 3 as they were; a count of 6 reads only the first four.
                int count = settings.GetInt32($"{prefix}.{no}.{nameof(SortKeys)}Count", 0);
                for (int i = 0; i < count && i < SortKeys.Count; i++)
                    SortKeys[i] = settings.GetString($"{prefix}.{no}.{nameof(SortKeys)}.{i}", SortKeys[i]);
                SortReverse = settings.GetBoolean($"{prefix}.{no}.{nameof(SortReverse)}", SortReverse);

                if (columns != null)
                {
                    ColumnDisplay.Clear();
                    ColumnDisplayIndex.Clear();
                    ColumnWidth.Clear();
                    foreach (DataGridViewColumn column in columns)
                    {
                        // Stored values are keyed by header text, so they follow a column even if
                        // its position changes.
                        var key = column.HeaderText;
                        // Each list gets one entry per column in collection order. The column's
                        // current Visible, DisplayIndex and Width serve as defaults.
                        ColumnDisplay.Add(settings.GetBoolean($"{prefix}.{nameof(ColumnDisplay)}{no}.{key}", column.Visible));
                        ColumnDisplayIndex.Add(settings.GetInt32($"{prefix}.{nameof(ColumnDisplayIndex)}{no}.{key}", column.DisplayIndex));
                        ColumnWidth.Add(settings.GetDots($"{prefix}.{nameof(ColumnWidth)}{no}.{key}", column.Width, false));
                    }
                }
            }
        }

        // What a drag of grid rows carries: the dragged items, and whether a single folder was
        // dragged (its sub folders go with it).
        public class DropData
        {
            public List<Item> Items = new List<Item>();
            /// <summary>
            /// True when a single folder was dragged, so its sub folders move with it.
            /// </summary>
            public bool SubFolderCheck;
        }

        // The items copied in the grid, pasted by CopyItems.
        class CopyData
        {
            public List<Item> Items = new List<Item>();
        }

        // One grid column's place in the Excel layer sheet.
        public class ExcelColumnItem
        {
            public string Name;
            public bool Display;
            public int DataGridColumnNo;
            public int CopyExcelColumnNo;
            public int PasteExcelColumnNo;
        }

        // The panel takes no action messages of the settings dialog.
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        // The layer's own ID, or the IDs of every layer in the folder and its sub folders.
        UInt32Collection GetLayerIDs(Item item)
        {
            UInt32Collection ids = new UInt32Collection();
            FolderItem folderItem = item as FolderItem;
            if (folderItem != null)
            {
                // The folder overload fills ids from the folder's contents.
                GetLayerIDs(folderItem, ids);
            }
            else if (item.IsLayer)
            {
                // An item that is neither a folder nor a layer gives an empty list.
                ids.Add(item.ID);
            }
            return ids;
        }

        // A folder opens or closes; a layer is edited.
        void ItemDoubleClick(Item item)
        {
            FolderItem folder = item as FolderItem;
            if (folder != null)
            {
                // Toggles the folder. Layer rows go on to the edit below.
                if (folder.Expand)
                {
                    Collapse(folder);
                }
                else
                {
                    Expand(folder);
                }
                return;
            }
            if (item.IsLayer)
            {
                EditSelectedLayer();
            }
        }

        // Edits the selected local layers together in the layer setting dialog.
        void EditSelectedLayer()
        {
            // Nothing happens on an external tab or when the parent dialog does not enter edit
            // mode.
            if (CurrentTabSetting.IsExternal() || !parentDialog.EnterEditMode())
            {
                return;
            }
            List<LayerItem> items = new List<LayerItem>();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                LayerItem layerItem = row.Tag as LayerItem;
                // Only visible local layers are edited; hidden and external rows are skipped even
                // when selected.
                if (row.Visible && layerItem != null && layerItem.ExternalID == 0)
                {
                    items.Add(layerItem);
                }
            }
            if (items.Count == 0)
            {
                return;
            }
            // Names of all other local layers, passed as UsedNames. The edited layers are left out
            // so they may keep their own names.
            StringCollection usedNames = new StringCollection();
            foreach (LayerItem layerItem in layerItems)
            {
                if (layerItem.ExternalID == 0 && !items.Contains(layerItem))
                {
                    usedNames.Add(layerItem.Name);
                }
            }
            OptionLayerSettingDialog dialog = new OptionLayerSettingDialog(sheets);
            dialog.Colors = Colors;
            dialog.Widths = Widths;
            dialog.Patterns = Patterns;
            dialog.SetPurposes(purposeInfos, purposeOrder);
            dialog.PartsSubSetInfos = partsSubSetInfos;
            dialog.GroupNames = CurrentLayerGroups.GetGroupNameList();
            dialog.UsedNames = usedNames;
            dialog.NonSearchColors = Colors;
            dialog.SetPartsSubSetSorter(new Entities.Facility.PartsSubSet.TreeComboBoxSorter(partsSubSetOrder));
            // The dialog is filled from the items. Values are written back only after OK; Cancel
            // leaves the items untouched.
            SetLayerSettingDialog(dialog, items);
            if (ModalDialog.Show(dialog, this) != DialogResult.OK)
            {
                return;
            }
            GetLayerSettingDialog(dialog, items);
            foreach (LayerItem layerItem in items)
            {
                // Divisions are updated first, then group names, then the rows are sorted, so the
                // sort sees the new values.
                UpdateDivision(layerItem);
            }
            UpdateGroupNames();
            SortLayer();
        }

        // Gives the layer the folder's value of the tab's folder key (its group or its file);
        // a key that a folder cannot set leaves the layer where it is.
        bool SetFolderKey(LayerItem layerItem, FolderItem folder)
        {
            // Only "グループ" and "ファイル名" can be set from a folder's name; any other folder key
            // returns false.
            switch (folderKey1)
            {
                case "グループ":
                    layerItem.GroupName = folder.Name;
                    layerItem.GroupIndex = GetGroupIndex(folder.Name);
                    return true;
                case "ファイル名":
                    layerItem.Filename = folder.Name;
                    return true;
            }
            return false;
        }

        // Dropped layers go into the target folder.
        void MoveItems(FolderItem targetFolder, List<Item> items)
        {
            if (targetFolder == null)
            {
                return;
            }
            bool moved = false;
            foreach (Item item in items)
            {
                LayerItem layerItem = item as LayerItem;
                // A layer moves only if it is local, is not already in the target folder, and the
                // tab's folder key can be set.
                if (layerItem != null && layerItem.ExternalID == 0 && layerItem.Parent != targetFolder && SetFolderKey(layerItem, targetFolder))
                {
                    moved = true;
                }
            }
            // When nothing moved, the groups are not updated and the grid is not re-sorted.
            if (moved)
            {
                UpdateGroupNames();
                SortLayer();
            }
        }

        // Pasted layers are new layers in the target folder, named after their source with a
        // number where the name is taken: "Wall", "Wall(2)", "Wall(3)".
        void CopyItems(FolderItem targetFolder, List<Item> items)
        {
            if (targetFolder == null)
            {
                return;
            }
            // Names of local layers only, so a copy may share a name with an external layer.
            List<string> names = new List<string>();
            foreach (LayerItem layerItem in layerItems)
            {
                if (layerItem.ExternalID == 0)
                {
                    names.Add(layerItem.Name);
                }
            }
            foreach (Item item in items)
            {
                LayerItem source = item as LayerItem;
                if (source == null)
                {
                    continue;
                }
                string name = source.Name;
                // Numbers always build on the source name. If "Wall" and "Wall(2)" are taken, the
                // copy is "Wall(3)".
                for (int number = 2; names.Contains(name); number++)
                {
                    name = source.Name + "(" + number + ")";
                }
                // The new name is recorded at once, so two copies of one source in the same paste
                // get different names.
                names.Add(name);
                // NextLayerID scans layerItems, and the copy is added to it below. The next copy
                // in this loop therefore gets a higher ID.
                LayerItem copy = AddLayerItem(0, NextLayerID(), name, source.PenColor, source.PenWidth, source.PenPattern, source.SinglePenWidth, source.SinglePenPattern, source.CGColor,
                    source.PurposeName, source.PartsSubSetName, source.GroupName, 0, source.Category, source.Filename, source.Division,
                    source.SearchPoint, source.HideOfCreateLayout, source.UseNotSearchColor, source.NotSearchColor);
                // The return value is ignored. Under a folder key that cannot be set, the copy
                // keeps the source's group and file.
                SetFolderKey(copy, targetFolder);
                copy.New = true;
                layerItems.Add(copy);
            }
            UpdateGroupNames();
            SortLayer();
        }

        // The kind of a facility layer's purpose, as the layer dialog takes it: 0 none or
        // unknown, 2 pipe, 3 duct, 10 electric (the purpose infos tell no electric sub kinds).
        int GetPurposeType(LayerItem layerItem)
        {
            // Only the Facilities and FacilityEquipment categories have a purpose type.
            if (layerItem.Category != LayerInfo.LayerCategory.Facilities && layerItem.Category != LayerInfo.LayerCategory.FacilityEquipment)
            {
                return 0;
            }
            // No purpose infos, an empty purpose name or an unknown purpose all give 0.
            if (purposeInfos == null || string.IsNullOrEmpty(layerItem.PurposeName) || !purposeInfos.Infos.ContainsKey(layerItem.PurposeName))
            {
                return 0;
            }
            PurposeInfo purposeInfo = purposeInfos.Infos[layerItem.PurposeName];
            // Tested in order pipe, duct, electric; the first match wins.
            if (purposeInfo.IsPipe())
            {
                return 2;
            }
            if (purposeInfo.IsDuct())
            {
                return 3;
            }
            if (purposeInfo.IsElectric())
            {
                return 10;
            }
            return 0;
        }

        // Builds the rows' items from the layer infos of the chosen layer set (the reverse of
        // UpdateLayerInfos). The items are numbered, so that each has an ID of its own.
        void SetTreeData()
        {
            // Both root folders and the item list are replaced even when there are no infos, so
            // the panel is left empty rather than stale.
            layerItems = new List<LayerItem>();
            rootFolder = new FolderItem(this);
            rootFolder.Name = "";
            externalRootFolder = new FolderItem(this);
            externalRootFolder.Name = "";
            LayerInfos infos = CurrentLayerInfos;
            if (infos == null)
            {
                return;
            }
            // Set only while the items are added, and cleared before the group names are updated.
            initializing = true;
            uint id = 0;
            foreach (LayerInfo info in infos.Infos.Values)
            {
                // IDs run 1, 2, 3… in the order of infos.Infos.
                id++;
                LayerItem item = AddLayerItem(0, id, info.Name, info.PenColor, info.PenWidth, info.PenPattern, info.SinglePenWidth, info.SinglePenPattern, info.CgColor,
                    info.PurposeName, info.PartsSubSetName, info.GroupName, 0, info.Category, info.Filename, info.Division,
                    info.SearchPoint, info.HideOfCreateLayout, info.UseNotSearchColor, info.NotSearchColor);
                layerItems.Add(item);
            }
            initializing = false;
            // GroupIndex is set only after UpdateGroupNames has run, since AddLayerItem was given
            // 0.
            UpdateGroupNames();
            foreach (LayerItem item in layerItems)
            {
                item.GroupIndex = GetGroupIndex(item.GroupName);
            }
        }

        // The items of the panel are numbered from 1; a new one takes the next number.
        uint NextLayerID()
        {
            // An empty list gives 1. IDs 1, 2 and 5 give 6, so gaps are never reused.
            uint id = 0;
            foreach (LayerItem layerItem in layerItems)
            {
                id = System.Math.Max(id, layerItem.ID);
            }
            return id + 1;
        }

        // The category column shows the layer's category, measured like the division column.
        void DrawEntityCategoryCell(Item item, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            LayerItem li = item as LayerItem;
            System.Drawing.Rectangle cellRect = e.CellBounds;
            if (li == null)
            {
                // Folder rows get a blank category cell.
                ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, cellRect, backColor);
                return;
            }
            string name;
            switch (li.Category)
            {
                case LayerInfo.LayerCategory.General: name = "汎用"; break;
                case LayerInfo.LayerCategory.Architecture: name = "建築"; break;
                case LayerInfo.LayerCategory.Facility: name = "設備"; break;
                default: name = li.Category.ToString(); break;
            }
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, name, e.CellStyle.Font, cellRect, foreColor, backColor);
            int width = ValleLia.Forms.ControlPaint.MeasureTextItem(name, e.CellStyle.Font).Width;
            // Keeps the widest category text drawn so far as entry 7 of columnMaxWidths.
            if (!columnMaxWidths.ContainsKey(7) || columnMaxWidths[7] < width)
            {
                columnMaxWidths[7] = width;
            }
        }

        // True when the folder or one of its sub folders holds a layer.
        bool HaveFolderChild(FolderItem folderItem)
        {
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

        // A folder counts as its own sub folder.
        bool IsSubFolder(FolderItem folderItem, FolderItem parentFolderItem)
        {
            // Starts at the folder itself, so passing the same folder twice returns true.
            for (FolderItem item = folderItem; item != null; item = item.Parent)
            {
                if (ReferenceEquals(item, parentFolderItem))
                {
                    return true;
                }
            }
            return false;
        }

        static string GetSelectionKey(LayerItem item)
        {
            // File name and layer name joined by "\"; file "A" and layer "B" give "A\B", and a
            // null file gives "\B".
            return (item.Filename ?? "") + "\\" + item.Name;
        }

        // The file and layer names of the visible selected layer rows of the tab.
        StringCollection GetSelections()
        {
            StringCollection names = new StringCollection();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                LayerItem item = row.Tag as LayerItem;
                // Only visible layer rows of the current tab count.
                if (row.Visible && item != null && item.OutputExcel)
                {
                    names.Add(GetSelectionKey(item));
                }
            }
            return names;
        }

        // Selects the layer rows named in values; with expand, their folders are opened first.
        void SetSelections(StringCollection values, bool expand)
        {
            // Selection events are held off while rows are selected one by one, and
            // SetButtonEnable runs once at the end.
            noSelectionEvent = true;
            dataGridView.ClearSelection();
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayerItem item = row.Tag as LayerItem;
                if (item != null && item.OutputExcel && values.Contains(GetSelectionKey(item)))
                {
                    rows.Add(row);
                    // Only the direct parent folder is opened. UpdateDataGridHide then applies it
                    // to the rows.
                    if (expand && item.Parent != null)
                    {
                        item.Parent.Expand = true;
                    }
                }
            }
            if (expand)
            {
                UpdateDataGridHide();
            }
            // The current cell is moved to the first visible match before the rows are marked
            // selected, since moving the current cell can change the selection.
            foreach (DataGridViewRow row in rows)
            {
                if (row.Visible)
                {
                    dataGridView.CurrentCell = row.Cells[0];
                    break;
                }
            }
            foreach (DataGridViewRow row in rows)
            {
                row.Selected = true;
            }
            noSelectionEvent = false;
            SetButtonEnable();
        }

        // Names of the expanded folders of each tab, kept while the grid is rebuilt.
        Dictionary<int, HashSet<string>> expandFolders = new Dictionary<int, HashSet<string>>();

        void SaveExpandFolder(int tabIndex)
        {
            HashSet<string> names = new HashSet<string>();
            if (rootFolder != null)
            {
                SaveExpandFolder(rootFolder, "", names);
            }
            expandFolders[tabIndex] = names;
        }

        void SaveExpandFolder(FolderItem folder, string path, HashSet<string> names)
        {
            foreach (FolderItem child in folder.Folders)
            {
                // Paths start at the root's children: folder B inside A is "/A/B".
                string childPath = path + "/" + child.Name;
                if (child.Expand)
                {
                    names.Add(childPath);
                }
                SaveExpandFolder(child, childPath, names);
            }
        }

        void LoadExpandFolder(int tabIndex)
        {
            HashSet<string> names;
            // A tab that was never saved keeps its folders' current Expand values.
            if (rootFolder != null && expandFolders.TryGetValue(tabIndex, out names))
            {
                LoadExpandFolder(rootFolder, "", names);
            }
        }

        void LoadExpandFolder(FolderItem folder, string path, HashSet<string> names)
        {
            foreach (FolderItem child in folder.Folders)
            {
                string childPath = path + "/" + child.Name;
                // Unnamed folders keep the Expand value their Name setter forced.
                if (!string.IsNullOrEmpty(child.Name))
                {
                    // A named folder missing from the saved set is closed.
                    child.Expand = names.Contains(childPath);
                }
                LoadExpandFolder(child, childPath, names);
            }
        }
    }
}
