/*
 * Supplies the layers panel with its tree of folder and layer items and applies the panel's
 * display and search toggles to the drawing's layer masks. Panel state such as the active tab,
 * chosen division, group, external reference and expanded folders is read from and written to
 * database settings and application parameters, with the stored tab index tying them together.
 * Item builders gather layers from the host or an external reference database, sort them with a
 * layer comparer and wrap them in folders. Change methods write masks at database, layout and
 * viewport level, mark touched entities for saving, then push recomputed states back to the panel.
 */
namespace ValleLia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValleLia.Commands;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Tools;

    /// <summary>
    /// Overrides the ValleLia.Drawing base class of the same name and answers every panel query
    /// from the one Document and Database given to the constructor. In the layer and mask methods
    /// an external ID of 0 selects the host database's own layers and LayerMask. Any other ID
    /// selects an entry of database.ExternalReferenceDatabases and that reference's mask in
    /// ExternalLayerMask.
    /// </summary>
    public class LayersPanelDatabase : ValleLia.Drawing.LayersPanelDatabase
    {
        /// <summary>
        /// Codes returned and accepted by BackupDivisionType: a category tab, the group tab, or an
        /// external reference tab.
        /// </summary>
        private const int DivisionTypeCategory = 0;
        private const int DivisionTypeGroup = 1;
        private const int DivisionTypeExternal = 2;

        /// <summary>
        /// Division numbers. Values 0 to DivisionLastLayerCategory are matched directly against
        /// Layer.CategoryNo. Values from DivisionAirConditioning up select layers by the category
        /// label of their purpose entity. The parent numbers 3 and 6 take in all of their
        /// sub-labels, while 4, 5 and 7 to 9 each take a single label.
        /// </summary>
        private const int DivisionLastLayerCategory = 2;
        private const int DivisionAirConditioning = 3;
        private const int DivisionAirConditioningPipe = 4;
        private const int DivisionAirConditioningDuct = 5;
        private const int DivisionSanitation = 6;
        private const int DivisionWaterSupply = 7;
        private const int DivisionFireFighting = 8;
        private const int DivisionHouseGas = 9;
        private const int DivisionElectric = 10;

        /// <summary>
        /// Purpose-based divisions only look at layers whose CategoryNo equals this value, which is
        /// the same number as the last plain category division.
        /// </summary>
        private const int PurposeLayerCategoryNo = 2;

        /// <summary>
        /// Tab indices stored under LayersSettingDialog.TabIndex. Indices 0 to 2 equal the plain
        /// category division numbers and 4 to 6 hold the purpose-based divisions. Index 7 lists all
        /// external references, and each loaded external reference database gets 8 plus its
        /// position in ExternalReferenceDatabases.
        /// </summary>
        private const int TabIndexGroup = 3;
        private const int TabIndexAirConditioning = 4;
        private const int TabIndexSanitation = 5;
        private const int TabIndexElectric = 6;
        private const int TabIndexAllExternal = 7;
        private const int TabIndexFirstExternal = 8;

        /// <summary>
        /// Mask state codes reported to the panel. MaskStateNoState marks that nothing could be
        /// evaluated, for example a null drawing surface or no layer with entities. The aggregation
        /// code skips that value when combining states.
        /// </summary>
        private const int MaskStateDisable = 0;
        private const int MaskStateIrregular = 1;
        private const int MaskStateSome = 2;
        private const int MaskStateAll = 3;
        private const int MaskStateNoState = 4;

        /// <summary>
        /// Document whose layers panel, main form and selection are updated after each change.
        /// </summary>
        private Document document;
        /// <summary>
        /// Host database that supplies the layers, masks, layouts, settings and the external
        /// reference databases it has loaded.
        /// </summary>
        private Database database;

        /// <summary>
        /// Only stores the two references. No setting is cached: every property below reads or
        /// writes its store on each access.
        /// </summary>
        public LayersPanelDatabase(Document document, Database database)
            : base()
        {
            this.document = document;
            this.database = database;
        }

        /// <summary>
        /// Kept in Application.Parameters rather than database.Settings, so the value is not stored
        /// per database. It defaults to 0.
        /// </summary>
        public override int BackupTarget
        {
            get
            {
                const string TargetSetting = "LayersPanelDatabase.BackupTarget";
                int result = Application.Parameters.GetInt32(TargetSetting, 0);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                const string TargetSetting = "LayersPanelDatabase.BackupTarget";
                Application.Parameters.set_Int32(TargetSetting, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The getter derives the type from the stored tab index when one exists and falls back to
        /// the application parameter only when the tab index is missing. Example: tab index 5 gives
        /// DivisionTypeCategory, 3 gives DivisionTypeGroup and 9 gives DivisionTypeExternal.
        /// </summary>
        public override int BackupDivisionType
        {
            get
            {
                const string TabIndexSettingName = "LayersSettingDialog.TabIndex";
                // -1 is the sentinel meaning no tab has been saved for this database.
                int tabIndex = this.database.Settings.GetInt32(TabIndexSettingName, -1);
                if (tabIndex > -1)
                {
                    if (tabIndex == TabIndexGroup)
                    {
                        GC.KeepAlive(this);
                        return DivisionTypeGroup;
                    }
                    else if (tabIndex < TabIndexAllExternal)
                    {
                        // Indices 0 to 2 and 4 to 6 are all category tabs.
                        return DivisionTypeCategory;
                    }
                    else
                    {
                        return DivisionTypeExternal;
                    }
                }

                // Fallback used only when the database has no saved tab index.
                const string TargetSetting = "LayersPanelDatabase.BackupDivisionType";
                int result = Application.Parameters.GetInt32(TargetSetting, 0);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Nothing is written when the type is unchanged. On a change the tab index is
                // reset to the first tab of the new type: 0 for categories, TabIndexGroup for
                // groups, or TabIndexAllExternal for external references. A previously chosen
                // purpose tab or single external tab is therefore not kept.
                if (this.BackupDivisionType != value)
                {
                    int tabIndex = 0;
                    if (value == DivisionTypeGroup)
                    {
                        tabIndex = TabIndexGroup;
                    }
                    else if (value == DivisionTypeExternal)
                    {
                        tabIndex = TabIndexAllExternal;
                    }
                    const string TabIndexSettingName = "LayersSettingDialog.TabIndex";
                    this.database.Settings.set_Int32(TabIndexSettingName, tabIndex);

                    const string TargetSetting = "LayersPanelDatabase.BackupDivisionType";
                    Application.Parameters.set_Int32(TargetSetting, value);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Combines the stored tab index with the last saved division number, so a saved
        /// sub-division survives only while its parent tab is selected.
        /// </summary>
        public override int BackupDivisionNumber
        {
            get
            {
                int result;
                const string TabIndexSettingName = "LayersSettingDialog.TabIndex";
                int tabIndex = this.database.Settings.GetInt32(TabIndexSettingName, -1);
                const string DivisionNumberSettingName = "LayersPanelDatabase.BackupDivisionNumber";
                result = this.database.Settings.GetInt32(DivisionNumberSettingName, -1);
                // Plain category tabs force the division to equal the tab index. On the
                // air-conditioning tab a saved pipe or duct division is kept and anything else
                // becomes the parent division. Sanitation works the same way with its three
                // sub-divisions, and the electric tab has only one division. Example: tab 4 with
                // saved 5 returns 5, while tab 4 with saved 8 returns 3. For tab 3, tab 7 and
                // above, or a missing tab, the saved number passes through unchanged.
                switch (tabIndex)
                {
                    case 0:
                    case 1:
                    case 2:
                        result = tabIndex;
                        break;
                    case TabIndexAirConditioning:
                        switch (result)
                        {
                            case DivisionAirConditioningPipe:
                            case DivisionAirConditioningDuct:
                                break;
                            default:
                                result = DivisionAirConditioning;
                                break;
                        }
                        break;
                    case TabIndexSanitation:
                        switch (result)
                        {
                            case DivisionWaterSupply:
                            case DivisionFireFighting:
                            case DivisionHouseGas:
                                break;
                            default:
                                result = DivisionSanitation;
                                break;
                        }
                        break;
                    case TabIndexElectric:
                        result = DivisionElectric;
                        break;
                }
                // A missing database setting (-1) falls back to the application parameter, whose
                // default of 0 is the first category division.
                if (result <= -1)
                {
                    const string BackupSettingName = "LayersPanelDatabase.BackupDivisionNumber";
                    result = Application.Parameters.GetInt32(BackupSettingName, 0);
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // The number is written to both stores, so the getter's fallback sees the same
                // value as the database setting.
                const string BackupSettingName = "LayersPanelDatabase.BackupDivisionNumber";
                this.database.Settings.set_Int32(BackupSettingName, value);
                const string ParameterName = "LayersPanelDatabase.BackupDivisionNumber";
                Application.Parameters.set_Int32(ParameterName, value);
                // Division numbers outside 0 to 10 map to -1. In that case the current tab index,
                // default 0, is written back unchanged instead of storing a negative index.
                int tabIndex = this.DivisionNumberToTabIndex(value);
                if (tabIndex < 0)
                {
                    const string TabIndexSettingName = "LayersSettingDialog.TabIndex";
                    tabIndex = this.database.Settings.GetInt32(TabIndexSettingName, 0);
                }
                const string TabIndexSettingName2 = "LayersSettingDialog.TabIndex";
                this.database.Settings.set_Int32(TabIndexSettingName2, tabIndex);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Stored per database only. An empty string is returned when nothing was saved.
        /// </summary>
        public override string BackupGroupName
        {
            get
            {
                const string DefaultValue = "";
                const string BackupSettingName = "LayersPanelDatabase.BackupGroupName";
                string result = this.database.Settings.GetString(BackupSettingName, DefaultValue);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                const string BackupSettingName = "LayersPanelDatabase.BackupGroupName";
                this.database.Settings.set_String(BackupSettingName, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Below TabIndexAllExternal the saved ID is returned as is. On external tabs the ID comes
        /// from the database at position tabIndex - 8, so the tab wins over the saved value.
        /// Example: tab 9 returns the ID of the second loaded external reference.
        /// </summary>
        public override uint BackupExternalID
        {
            get
            {
                // A missing tab index is read as 0 here, which is a category tab, so the saved ID
                // is returned.
                const string TabIndexSettingName = "LayersSettingDialog.TabIndex";
                int tabIndex = this.database.Settings.GetInt32(TabIndexSettingName, 0);
                if (tabIndex < TabIndexAllExternal)
                {
                    const string BackupSettingName = "LayersPanelDatabase.BackupExternalID";
                    uint defaultResult = 0;
                    uint result = this.database.Settings.GetUInt32(BackupSettingName, defaultResult);
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    int index = tabIndex - TabIndexFirstExternal;
                    // Tab 7 gives index -1 and returns 0, as does a tab index past the loaded
                    // count.
                    if ((index >= 0) && (index < this.database.ExternalReferenceDatabases.Count))
                    {
                        uint result = this.database.ExternalReferenceDatabases.get_Item(index).SettingItem.ID;
                        GC.KeepAlive(this);
                        return result;
                    }

                    GC.KeepAlive(this);
                    return 0;
                }
            }
            set
            {
                const string BackupSettingName = "LayersPanelDatabase.BackupExternalID";
                this.database.Settings.set_UInt32(BackupSettingName, value);
                // ID 0 maps to TabIndexAllExternal inside ExternalIDToTabIndex. An ID not found
                // among the loaded databases returns -1 and is also sent to that tab.
                int tabIndex = this.ExternalIDToTabIndex(value);
                if (tabIndex < 0)
                {
                    tabIndex = TabIndexAllExternal;
                }
                const string TabIndexSettingName = "LayersSettingDialog.TabIndex";
                this.database.Settings.set_Int32(TabIndexSettingName, tabIndex);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Application parameter with default false. The setter skips the write when the value is
        /// unchanged.
        /// </summary>
        public override bool HideNoEntity
        {
            get
            {
                const string HideNoEntitySettingName = "LayersSettingDialog.HideNoEntity";
                bool result = Application.Parameters.GetBoolean(HideNoEntitySettingName, false);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (value != this.HideNoEntity)
                {
                    const string HideNoEntitySettingName = "LayersSettingDialog.HideNoEntity";
                    Application.Parameters.set_Boolean(HideNoEntitySettingName, value);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Read-only. Reports whether the host database has changed entities, according to
        /// IsEntityChanged.
        /// </summary>
        public override bool EditingDatabase
        {
            get
            {
                bool result = this.database.IsEntityChanged();
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Builds the tree for one division tab of the host database. Matching layers are grouped
        /// into folder items by their Filename: each distinct non-empty file name gives one folder,
        /// and layers without a file name sit at the top level. Entity counts come from the host
        /// database (external ID 0).
        /// </summary>
        public override Items GetItemsOfDivision(bool isCurrentLayout, int divisionNumber)
        {
            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);

            // Counts for every host layer. The comparer and every layer item share them, so they
            // are computed once per call.
            UInt32Counter entityCount = this.GetEntityCount(0);
            // These stay null for plain category divisions. The comparer then loads purpose data
            // itself, and only if it needs it.
            DbEntities purposeEntities = null;
            Dictionary<uint, string> purposeCategories = null;
            List<Layer> layers = new List<Layer>();
            List<string> fileNames = new List<string>();
            // Plain categories keep the layers whose CategoryNo equals the division number,
            // collecting each file name once in first-seen order.
            if ((divisionNumber >= 0) && (divisionNumber <= DivisionLastLayerCategory))
            {
                foreach (Layer layer in this.database.Layers.LayerCollection)
                {
                    if (layer.CategoryNo != divisionNumber)
                    {
                        continue;
                    }

                    layers.Add(layer);
                    // File names are kept unique so each file gets exactly one folder.
                    if (!string.IsNullOrEmpty(layer.Filename) && !fileNames.Contains(layer.Filename))
                    {
                        fileNames.Add(layer.Filename);
                    }
                }
            }
            else
            {
                // Purpose-based divisions map each purpose entity ID to its category label, then
                // build the set of labels the division accepts.
                purposeEntities = this.database.FindEntities(typeof(Purpose));
                purposeCategories = Command.GetPurposeCategories(purposeEntities);

                StringCollection purposeCategoryValues = new StringCollection();
                // Each label is added both for its own sub-division and for its parent division.
                // So division 3 accepts both air-conditioning labels, 6 accepts all three
                // sanitation labels, and 4 accepts only one. A number that matches no branch
                // leaves the set empty, and no layer is selected.
                if ((divisionNumber == DivisionAirConditioning) || (divisionNumber == DivisionAirConditioningPipe))
                {
                    purposeCategoryValues.Add("空調－配管");
                }
                if ((divisionNumber == DivisionAirConditioning) || (divisionNumber == DivisionAirConditioningDuct))
                {
                    purposeCategoryValues.Add("空調－ダクト");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionWaterSupply))
                {
                    purposeCategoryValues.Add("衛生－給排水");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionFireFighting))
                {
                    purposeCategoryValues.Add("衛生－消火");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionHouseGas))
                {
                    purposeCategoryValues.Add("衛生－ガス");
                }
                if (divisionNumber == DivisionElectric)
                {
                    purposeCategoryValues.Add("電気");
                }

                // Only layers in the purpose category are candidates. A PurposeID of 0, or one
                // missing from the map, is skipped, so a layer without a known purpose never
                // appears in a purpose division.
                foreach (Layer layer in this.database.Layers.LayerCollection)
                {
                    if (layer.CategoryNo != PurposeLayerCategoryNo)
                    {
                        continue;
                    }

                    uint purposeID = layer.PurposeID;
                    if (purposeID != 0 && purposeCategories.ContainsKey(purposeID))
                    {
                        if (purposeCategoryValues.Contains(purposeCategories[layer.PurposeID]))
                        {
                            layers.Add(layer);
                            if (!string.IsNullOrEmpty(layer.Filename) && !fileNames.Contains(layer.Filename))
                            {
                                fileNames.Add(layer.Filename);
                            }
                        }
                    }
                }
            }

            // The comparer depends on the tab. Its SortReverse flag is reused so folder names
            // follow the same direction as the layers. File names are sorted with
            // StringNameComparer and then reversed, rather than sorted descending.
            int tabIndex = this.DivisionNumberToTabIndex(divisionNumber);
            LayerComparer comparer = this.GetLayerComparer(tabIndex, purposeEntities, purposeCategories, entityCount);
            layers.Sort(comparer);
            fileNames.Sort(new StringNameComparer());
            if (comparer.SortReverse)
            {
                fileNames.Reverse();
            }

            List<Item> folderItems = new List<Item>();

            // Folder expansion is restored from the names that SaveExpand stored for this tab.
            StringCollection expandNames = this.GetExpandNames(tabIndex);
            FolderItem folderItem;
            foreach (string fileName in fileNames)
            {
                folderItem = this.CreateFolderItem(fileName, expandNames.Contains(fileName));
                folderItems.Add(folderItem);
            }

            Items children = new Items();
            // Layers are visited in sorted order, so each folder receives its children already
            // sorted. The parent folder is found by exact match against the collected file names.
            foreach (Layer layer in layers)
            {
                FolderItem parent = null;
                // Layers without a file name keep a null parent and become top-level children.
                if (!string.IsNullOrEmpty(layer.Filename))
                {
                    foreach (FolderItem item in folderItems)
                    {
                        if (item.Name == layer.Filename)
                        {
                            parent = item;
                            break;
                        }
                    }
                }

                // External ID 0 makes item states evaluate against the host masks.
                LayerItem layerItem = this.CreateLayerItem(0, layer, entityCount, drawingSurface);
                // The parent is set on the item and the item is added to the folder, so the link
                // exists in both directions.
                layerItem.Parent = parent;
                if (parent != null)
                {
                    parent.Add(layerItem);
                }
                else
                {
                    children.Add(layerItem);
                }
            }

            // Runs only after every layer has been attached, so each folder is updated from its
            // complete set of children.
            foreach (FolderItem folderItem2 in folderItems)
            {
                folderItem2.UpdateDisplayAndSearch();
            }

            // Folders go before the loose layers when sorting is reversed and after them
            // otherwise. Their relative order already reflects the direction from the earlier
            // reverse.
            if (comparer.SortReverse)
            {
                children.InsertRange(0, folderItems);
            }
            else
            {
                children.AddRange(folderItems);
            }

            GC.KeepAlive(this);
            return children;
        }

        /// <summary>
        /// Builds one folder per layer group defined in the host database, in the order
        /// Command.GetLayerGroups returns. A folder for the unspecified-group name is added when
        /// any layer carries that name. Group folders are created even when no layer belongs to
        /// them. Layers whose group name matches neither a listed group nor the unspecified name
        /// get no item.
        /// </summary>
        public override Items GetItemsOfAllGroup(bool isCurrentLayout)
        {
            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);

            const string FolderNameGroupUnspecified = "グループ未設定";

            UInt32Counter entityCount = this.GetEntityCount(0);
            // Buckets every host layer by GroupName in a single pass. Each bucket is sorted before
            // the folders are filled.
            Dictionary<string, List<Layer>> groupLayers = new Dictionary<string, List<Layer>>();
            string groupName;
            List<Layer> layers;
            foreach (Layer layer in this.database.Layers.LayerCollection)
            {
                groupName = layer.GroupName;
                if (groupLayers.ContainsKey(groupName))
                {
                    layers = groupLayers[groupName];
                }
                else
                {
                    layers = new List<Layer>();
                    groupLayers[groupName] = layers;
                }
                layers.Add(layer);
            }

            // The group tab comparer is created without purpose data; GetLayerComparer loads that
            // data only if this comparer needs it.
            LayerComparer layerComparer = this.GetLayerComparer(TabIndexGroup, null, null, entityCount);
            foreach (List<Layer> item in groupLayers.Values)
            {
                item.Sort(layerComparer);
            }

            // Folder order follows the defined groups, not the order in which layers were found.
            LayerGroups layerGroups = Command.GetLayerGroups(this.database);

            Items allItems = new Items();

            StringCollection expandNames = this.GetExpandNames(TabIndexGroup);
            FolderItem folderItem;
            // Expansion state is read from the names saved for TabIndexGroup.
            foreach (LayerGroup layerGroup in layerGroups)
            {
                string name = layerGroup.Name;
                folderItem = this.CreateFolderItem(name, expandNames.Contains(layerGroup.Name));
                allItems.Add(folderItem);
                // A group that no layer uses still gets an empty folder.
                if (groupLayers.ContainsKey(layerGroup.Name))
                {
                    foreach (Layer layer in groupLayers[layerGroup.Name])
                    {
                        LayerItem layerItem = this.CreateLayerItem(0, layer, entityCount, drawingSurface);
                        layerItem.Parent = folderItem;
                        folderItem.Add(layerItem);
                    }
                }
                folderItem.UpdateDisplayAndSearch();
            }

            // The unspecified folder is appended after all defined groups, so before any reversal
            // it is last.
            const string UnspecifiedGroupName = FolderNameGroupUnspecified;
            if (groupLayers.ContainsKey(UnspecifiedGroupName))
            {
                folderItem = this.CreateFolderItem(UnspecifiedGroupName, expandNames.Contains(UnspecifiedGroupName));
                allItems.Add(folderItem);
                foreach (Layer layer in groupLayers[UnspecifiedGroupName])
                {
                    LayerItem layerItem = this.CreateLayerItem(0, layer, entityCount, drawingSurface);
                    layerItem.Parent = folderItem;
                    folderItem.Add(layerItem);
                }
                folderItem.UpdateDisplayAndSearch();
            }

            // Reversing the finished top-level list flips folder order only. The layers inside
            // each folder were already sorted by the same comparer.
            if (layerComparer.SortReverse)
            {
                allItems.Reverse();
            }

            GC.KeepAlive(this);
            return allItems;
        }

        /// <summary>
        /// Returns a flat, sorted list of the host layers whose GroupName equals groupName exactly.
        /// No folders are built, and an unknown name yields an empty list.
        /// </summary>
        public override Items GetItemsOfGroup(bool isCurrentLayout, string groupName)
        {
            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);

            UInt32Counter entityCount = this.GetEntityCount(0);
            List<Layer> layers = new List<Layer>();
            foreach (Layer layer in this.database.Layers.LayerCollection)
            {
                if (groupName != layer.GroupName)
                {
                    continue;
                }

                layers.Add(layer);
            }
            // Uses the same group tab comparer as the all-groups view.
            LayerComparer layerComparer = this.GetLayerComparer(TabIndexGroup, null, null, entityCount);
            layers.Sort(layerComparer);

            Items children = new Items();
            foreach (Layer layer in layers)
            {
                LayerItem layerItem = this.CreateLayerItem(0, layer, entityCount, drawingSurface);
                children.Add(layerItem);
            }

            GC.KeepAlive(this);
            return children;
        }

        /// <summary>
        /// Builds the all-external tab. It creates one folder per configured external group, then a
        /// folder for the unspecified group with ID 0, and under them one folder per loaded
        /// external reference database. The per-database folders carry the external ID and
        /// aggregate states but no layer children.
        /// </summary>
        public override Items GetItemsOfAllExternal(bool isCurrentLayout)
        {
            FolderItem folderItem;
            FolderItem folderItem2 = null;

            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);
            // Entity counts are computed for every external ID known to the settings. Each
            // per-database lookup below indexes this dictionary directly.
            Dictionary<uint, UInt32Counter> entityCountDictionary = this.GetEntityCountDictionary(this.database.ExternalReferenceSetting.GetExternalIDs());

            Items allItems = new Items();
            StringCollection expandNames = this.GetExpandNames(TabIndexAllExternal);
            Dictionary<string, FolderItem> groupFolderItems = new Dictionary<string, FolderItem>();
            // Configured groups are taken in setting order. Folder IDs are the group IDs, so later
            // state lookups and toggles can use them.
            for (int groupIndex = 0; groupIndex < this.database.ExternalReferenceSetting.GroupCount; groupIndex++)
            {
                ExternalReferenceSetting.GroupItem group = this.database.ExternalReferenceSetting.get_Group(groupIndex);
                folderItem = this.CreateFolderItem(group.Name, expandNames.Contains(group.Name));
                folderItem.ID = group.ID;
                // Group folders take their states with the group mask applied, so a group with no
                // counted members still shows its mask setting.
                folderItem.Display = this.GetExternalGroupDisplayState(drawingSurface, group.ID, entityCountDictionary, true);
                folderItem.Search = this.GetExternalGroupSearchState(drawingSurface, group.ID, entityCountDictionary, true);
                // Keyed by group name so that references can be attached through their GroupName
                // below.
                groupFolderItems.Add(group.Name, folderItem);
                allItems.Add(folderItem);
            }

            // The unspecified folder uses group ID 0 and is added after the configured groups.
            const string UnspecifiedGroupName = "グループ未設定";
            folderItem = this.CreateFolderItem(UnspecifiedGroupName, expandNames.Contains(UnspecifiedGroupName));
            folderItem.ID = 0;
            folderItem.Display = this.GetExternalGroupDisplayState(drawingSurface, 0, entityCountDictionary, true);
            folderItem.Search = this.GetExternalGroupSearchState(drawingSurface, 0, entityCountDictionary, true);
            groupFolderItems.Add(UnspecifiedGroupName, folderItem);
            allItems.Add(folderItem);

            // Only references with a loaded database are listed.
            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                ExternalReferenceSetting.Item settingItem = item.SettingItem;
                uint externalID = settingItem.ID;
                // Per-database folders start collapsed; saved expansion names are not consulted
                // for them.
                folderItem2 = this.CreateFolderItem(settingItem.Name, false);
                folderItem2.ID = externalID;
                folderItem2.Display = this.GetDisplayState(drawingSurface, externalID, entityCountDictionary[externalID]);
                folderItem2.Search = this.GetSearchState(drawingSurface, externalID, entityCountDictionary[externalID]);
                FolderItem parentFolderItem = null;
                // A reference whose group name matches no configured group is placed under the
                // unspecified folder.
                if (!groupFolderItems.TryGetValue(item.SettingItem.GroupName, out parentFolderItem))
                {
                    parentFolderItem = folderItem;
                }
                folderItem2.Parent = parentFolderItem;
                parentFolderItem.Add(folderItem2);
            }

            GC.KeepAlive(this);
            return allItems;
        }

        /// <summary>
        /// Builds the tree for one external reference tab. Only layers that hold at least one model
        /// entity in the external database are listed, grouped by that database's own layer groups.
        /// A missing external ID gives an empty list.
        /// </summary>
        public override Items GetItemsOfExternal(bool isCurrentLayout, uint externalID)
        {
            FolderItem folderItem;
            FolderItem folderItem2;

            ExternalReferenceDatabases.Item externalDatabase = this.database.ExternalReferenceDatabases.Find(externalID);
            if (externalDatabase == null)
            {
                GC.KeepAlive(this);
                return new Items();
            }

            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);
            UInt32Counter entityCount = this.GetEntityCount(externalID);
            Dictionary<string, List<Layer>> groupLayers = new Dictionary<string, List<Layer>>();
            string groupName;
            List<Layer> layers;
            foreach (Layer layer in externalDatabase.Database.Layers.LayerCollection)
            {
                // Layers with a zero count are left out, so groups left empty produce no folder
                // below.
                if (entityCount.GetCount(layer.ID) == 0)
                {
                    continue;
                }

                groupName = layer.GroupName;
                if (groupLayers.ContainsKey(groupName))
                {
                    layers = groupLayers[groupName];
                }
                else
                {
                    layers = new List<Layer>();
                    groupLayers[groupName] = layers;
                }
                layers.Add(layer);
            }

            // The tab index (8 plus the database position) selects both the comparer and the saved
            // expansion names.
            int tabIndex = this.ExternalIDToTabIndex(externalID);
            // External tabs use Command.GetLayerComparerOfExternal, fed with the external database
            // and its counts.
            LayerComparer layerComparer = this.GetLayerComparerOfExternal(tabIndex, externalDatabase.Database, entityCount);
            foreach (List<Layer> item in groupLayers.Values)
            {
                item.Sort(layerComparer);
            }

            // Group definitions come from the external database, not the host.
            LayerGroups layerGroups = Command.GetLayerGroups(externalDatabase.Database);

            Items allItems = new Items();

            StringCollection expandNames = this.GetExpandNames(tabIndex);
            foreach (LayerGroup layerGroup in layerGroups)
            {
                // Unlike the host group tab, groups without listed layers are skipped.
                if (!groupLayers.ContainsKey(layerGroup.Name))
                {
                    continue;
                }

                string name = layerGroup.Name;
                folderItem = this.CreateFolderItem(name, expandNames.Contains(layerGroup.Name));
                allItems.Add(folderItem);
                foreach (Layer layer in groupLayers[layerGroup.Name])
                {
                    // Layer items carry the external ID, so their states come from that
                    // reference's masks.
                    LayerItem layerItem = this.CreateLayerItem(externalID, layer, entityCount, drawingSurface);
                    layerItem.Parent = folderItem;
                    folderItem.Add(layerItem);
                }
                folderItem.UpdateDisplayAndSearch();
            }

            // Appended after the defined groups and before any reversal.
            const string UnspecifiedGroupName = "グループ未設定";
            if (groupLayers.ContainsKey(UnspecifiedGroupName))
            {
                folderItem2 = this.CreateFolderItem(UnspecifiedGroupName, expandNames.Contains(UnspecifiedGroupName));
                allItems.Add(folderItem2);
                foreach (Layer layer in groupLayers[UnspecifiedGroupName])
                {
                    LayerItem layerItem = this.CreateLayerItem(externalID, layer, entityCount, drawingSurface);
                    layerItem.Parent = folderItem2;
                    folderItem2.Add(layerItem);
                }
                folderItem2.UpdateDisplayAndSearch();
            }

            if (layerComparer.SortReverse)
            {
                allItems.Reverse();
            }

            GC.KeepAlive(this);
            return allItems;
        }

        /// <summary>
        /// Division numbers without a tab (-1) are ignored, so nothing is saved for them.
        /// </summary>
        public override void SaveExpandOfDivision(int divisionNumber, string name, bool expand)
        {
            int tabIndex = this.DivisionNumberToTabIndex(divisionNumber);
            if (tabIndex >= 0)
            {
                this.SaveExpand(tabIndex, name, expand);
            }
        }

        /// <summary>
        /// All group folders share the single TabIndexGroup list of expanded names.
        /// </summary>
        public override void SaveExpandOfGroup(string name, bool expand)
        {
            this.SaveExpand(TabIndexGroup, name, expand);
        }

        public override void SaveExpandOfAllExternal(string name, bool expand)
        {
            this.SaveExpand(TabIndexAllExternal, name, expand);
        }

        /// <summary>
        /// Only loaded external references have a tab, and an unknown ID is ignored. ID 0 is saved
        /// under TabIndexAllExternal.
        /// </summary>
        public override void SaveExpandOfExternal(uint externalID, string name, bool expand)
        {
            int tabIndex = this.ExternalIDToTabIndex(externalID);
            if (tabIndex >= 0)
            {
                this.SaveExpand(tabIndex, name, expand);
            }
        }

        /// <summary>
        /// Fills the callers' dictionaries in place. Each key is a layer ID of the given external
        /// reference, and its value is replaced with the current display or search state.
        /// </summary>
        public override void GetLayerMaskState(bool isCurrentLayout, uint externalID, Dictionary<uint, int> display, Dictionary<uint, int> search)
        {
            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);

            // Keys are copied to an array first, so the dictionary is written only after its key
            // collection is no longer being enumerated.
            uint[] layerIDs = display.Keys.ToArray();
            for (int index = 0; index < layerIDs.Length; index++)
            {
                uint layerID = layerIDs[index];
                display[layerID] = this.GetDisplayState(drawingSurface, externalID, layerID);
            }
            layerIDs = search.Keys.ToArray();
            for (int index = 0; index < layerIDs.Length; index++)
            {
                uint layerID = layerIDs[index];
                search[layerID] = this.GetSearchState(drawingSurface, externalID, layerID);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Here the display and search keys are external reference IDs, and the group keys are
        /// external group IDs. All external IDs involved, including every member of the requested
        /// groups, are gathered first. One count dictionary then covers every lookup that follows.
        /// </summary>
        public override void GetLayerMaskStateOfAllExternal(bool isCurrentLayout, Dictionary<uint, int> display, Dictionary<uint, int> search, Dictionary<uint, int> groupDisplay, Dictionary<uint, int> groupSearch)
        {
            HashSet<uint> externalIDs = new HashSet<uint>();
            // Individual external IDs are included so their own aggregate states can be computed.
            externalIDs.UnionWith(display.Keys);
            externalIDs.UnionWith(search.Keys);
            foreach (uint groupID in groupDisplay.Keys)
            {
                externalIDs.UnionWith(this.database.ExternalReferenceSetting.GetExternalIDs(groupID));
            }
            foreach (uint groupID in groupSearch.Keys)
            {
                externalIDs.UnionWith(this.database.ExternalReferenceSetting.GetExternalIDs(groupID));
            }

            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);
            Dictionary<uint, UInt32Counter> entityCountDictionary = this.GetEntityCountDictionary(externalIDs);

            uint[] layerIDs = display.Keys.ToArray();
            for (int index = 0; index < layerIDs.Length; index++)
            {
                uint externalID = layerIDs[index];
                // The state aggregates over every layer of that reference that holds entities.
                display[externalID] = this.GetDisplayState(drawingSurface, externalID, entityCountDictionary[externalID]);
            }
            layerIDs = search.Keys.ToArray();
            for (int index = 0; index < layerIDs.Length; index++)
            {
                uint externalID = layerIDs[index];
                search[externalID] = this.GetSearchState(drawingSurface, externalID, entityCountDictionary[externalID]);
            }
            layerIDs = groupDisplay.Keys.ToArray();
            for (int index = 0; index < layerIDs.Length; index++)
            {
                uint externalID = layerIDs[index];
                // The group masks are consulted when no member has entities to evaluate.
                groupDisplay[externalID] = this.GetExternalGroupDisplayState(drawingSurface, externalID, entityCountDictionary, true);
            }
            layerIDs = groupSearch.Keys.ToArray();
            for (int index = 0; index < layerIDs.Length; index++)
            {
                uint externalID = layerIDs[index];
                groupSearch[externalID] = this.GetExternalGroupSearchState(drawingSurface, externalID, entityCountDictionary, true);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Turns the given layers on or off for the current layout, or for the current viewport
        /// when isCurrentLayout is false. A layer hidden at database level is first hidden
        /// everywhere and then re-enabled at database level, so switching it on here does not show
        /// it in other layouts. Example: layer 12 is off in the database mask, with layouts A and
        /// B. All masks clear it, the database mask turns it on, then only A and its viewports set
        /// it on.
        /// </summary>
        public override void ChangeDisplay(bool isCurrentLayout, uint externalID, UInt32Collection layerIDs, bool display)
        {
            bool isTargetedViewportLayerDisplayOn = false;
            Mask externalMask;
            // The database-level mask for the host (ID 0) or for the external reference.
            if (externalID == 0)
            {
                externalMask = this.database.LayerMask;
            }
            else
            {
                externalMask = this.database.ExternalLayerMask.GetMask(externalID);
            }
            Dictionary<uint, int> states = new Dictionary<uint, int>();

            // Limits the information dialog to at most one showing per call, whatever the number
            // of layers or which case triggers it.
            bool informationShown = false;

            if (isCurrentLayout)
            {
                // With no current layout nothing changes, though the panel is still sent an empty
                // state map.
                Layout layout = this.database.CurrentLayout;
                if (layout != null)
                {
                    foreach (uint layerID in layerIDs)
                    {
                        // Only switching on needs the database-level check; switching off leaves
                        // the database mask as it is.
                        if (display && !externalMask.get_Display(layerID))
                        {
                            if (!informationShown)
                            {
                                this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplay);
                                informationShown = true;
                            }

                            // SetDisplayOfAll also writes the database mask. The layer is
                            // therefore set back on there only after every layout and viewport has
                            // been cleared; swapping the two steps would leave it off at database
                            // level.
                            this.SetDisplayOfAll(externalID, layerID, false);
                            externalMask.set_Display(layerID, true);
                            // Records that the database-level mask changed. After the loop this
                            // marks the LayerMask entity for saving.
                            isTargetedViewportLayerDisplayOn = true;
                        }

                        // Writes the current layout and all of its viewports, marking each changed
                        // one through AddSaveTemporaryID.
                        this.SetDisplayOfLayout(layout, externalID, layerID, display);
                        states[layerID] = this.GetDisplayState(layout, externalID, layerID);
                    }
                    // Refreshes the drawing layers and entities for the changed IDs, then flags
                    // the layout for redraw.
                    this.database.UpdateDisplayOfDrawLayer(externalID, layerIDs, layout);
                    this.database.UpdateDrawEntityByLayersPanel(layout, externalID, layerIDs, display);
                    this.database.SetRedrawLayout(layout.ID);
                }
            }
            else
            {
                Viewport viewport = this.database.CurrentViewport;
                // Without a current viewport attached to a layout nothing is changed, and the
                // panel is still sent an empty state map.
                if ((viewport != null) && (viewport.Layout != null))
                {
                    // Viewport and parent-layout masks for the host or for this external
                    // reference.
                    Mask viewportMask;
                    Mask layoutMask;
                    if (externalID == 0)
                    {
                        viewportMask = viewport.LayerMask;
                        layoutMask = viewport.Layout.LayerMask;
                    }
                    else
                    {
                        viewportMask = viewport.ExternalLayerMask.GetMask(externalID);
                        layoutMask = viewport.Layout.ExternalLayerMask.GetMask(externalID);
                    }

                    foreach (uint layerID in layerIDs)
                    {
                        if (display)
                        {
                            if (!externalMask.get_Display(layerID))
                            {
                                if (!informationShown)
                                {
                                    this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewport);
                                    informationShown = true;
                                }
                                this.SetDisplayOfAll(externalID, layerID, false);
                                externalMask.set_Display(layerID, true);
                                isTargetedViewportLayerDisplayOn = true;
                            }

                            // A layer hidden in the parent layout is hidden in that layout and its
                            // viewports, then re-enabled on the layout alone. Only the current
                            // viewport shows it once its own mask is set below.
                            if (!layoutMask.get_Display(layerID))
                            {
                                if (!informationShown)
                                {
                                    this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewportLayout);
                                    informationShown = true;
                                }
                                this.SetDisplayOfLayout(viewport.Layout, externalID, layerID, false);
                                layoutMask.set_Display(layerID, true);
                                // The parent layout is marked for saving because its mask was
                                // rewritten.
                                this.database.AddSaveTemporaryID(viewport.Layout.ID);
                            }
                        }

                        // The viewport mask is written, and the viewport marked for saving, only
                        // when the value actually changes.
                        if (viewportMask.get_Display(layerID) != display)
                        {
                            viewportMask.set_Display(layerID, display);
                            this.database.AddSaveTemporaryID(viewport.ID);
                        }

                        // The state is evaluated against the viewport, so it takes the layout and
                        // database masks into account.
                        states[layerID] = this.GetDisplayState(viewport, externalID, layerID);
                    }
                    this.database.UpdateDisplayOfDrawLayer(externalID, layerIDs, viewport.Layout);
                    this.database.UpdateDrawEntityByLayersPanel(viewport, externalID, layerIDs, display);
                    this.database.SetRedrawLayout(viewport.Layout.ID);
                }
            }
            // A database-level change is persisted through the LayerMask entity, when one exists,
            // and the viewport bars are told to refresh.
            if (isTargetedViewportLayerDisplayOn)
            {
                DbEntity mask = this.database.FindEntity(typeof(ValleLia.Entities.Drawing.LayerMask));
                if (mask != null)
                {
                    this.database.AddSaveTemporaryID(mask.ID);
                }

                this.database.SetUpdateDrawEntityByLayerOfViewportBars();
            }

            // For an external reference, the reference's group is re-evaluated as well, and its
            // group mask is updated to match.
            if (externalID == 0)
            {
                this.document.LayersPanel.UpdateState(states, null);
            }
            else
            {
                // A one-element list lets the shared group update be reused; no explicit group IDs
                // are passed.
                UInt32Collection externalIDs = new UInt32Collection();
                externalIDs.Add(externalID);
                Dictionary<uint, int> externalGroupState = this.UpdateExternalGroupDisplay(isCurrentLayout, externalIDs, null, display);
                this.document.LayersPanel.UpdateState(states, null, externalGroupState, null);
            }
            // The panel refresh comes after all masks are final and is followed by clearing the
            // selection made from the panel.
            this.document.UpdateLayerMaskOfLayerPanel();
            this.document.ClearSelectedEntityFromLayersPanel();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the ChangeDisplay rules to every layer of each listed external reference at
        /// once, and skips unknown external IDs. The panel state is keyed by external ID and
        /// reports the aggregate over layers that hold entities.
        /// </summary>
        public override void ChangeDisplayOfAllExternal(bool isCurrentLayout, UInt32Collection externalIDs, UInt32Collection externalGroupIDs, bool display)
        {
            Dictionary<uint, int> states = new Dictionary<uint, int>();

            bool informationShown = false;
            bool isTargetedViewportLayerDisplayOn = false;
            foreach (uint externalID in externalIDs)
            {
                // References without a loaded database are skipped without notice.
                ExternalReferenceDatabases.Item item = this.database.ExternalReferenceDatabases.Find(externalID);
                if (item == null)
                {
                    continue;
                }

                Mask externalMask = this.database.ExternalLayerMask.GetMask(externalID);

                if (isCurrentLayout)
                {
                    Layout layout = this.database.CurrentLayout;
                    if (layout != null)
                    {
                        // Counts are taken per external database and feed only the aggregated
                        // state.
                        UInt32Counter entityCount = this.GetEntityCount(externalID);
                        foreach (Layer layer in item.Database.Layers.LayerCollection)
                        {
                            if (display && !externalMask.get_Display(layer.ID))
                            {
                                if (!informationShown)
                                {
                                    this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplay);
                                    informationShown = true;
                                }
                                this.SetDisplayOfAll(externalID, layer.ID, false);
                                externalMask.set_Display(layer.ID, true);
                                isTargetedViewportLayerDisplayOn = true;
                            }

                            this.SetDisplayOfLayout(layout, externalID, layer.ID, display);
                            // Recomputed after each layer; the value left after the last layer is
                            // the one sent to the panel.
                            states[externalID] = this.GetDisplayState(layout, externalID, entityCount);
                        }
                        // Called without a layer list so that it covers every layer of the
                        // reference; the null layer list passed to UpdateDrawEntityByLayersPanel
                        // does the same.
                        this.database.UpdateDisplayOfDrawLayer(externalID, layout);
                        this.database.UpdateDrawEntityByLayersPanel(layout, externalID, null, display);
                        this.database.SetRedrawLayout(layout.ID);
                    }
                }
                else
                {
                    Viewport viewport = this.database.CurrentViewport;
                    if ((viewport != null) && (viewport.Layout != null))
                    {
                        // Viewport and parent-layout masks of this reference, used for the same
                        // isolation steps as in ChangeDisplay.
                        Mask viewportMask = viewport.ExternalLayerMask.GetMask(externalID);
                        Mask layoutMask = viewport.Layout.ExternalLayerMask.GetMask(externalID);
                        UInt32Counter entityCount = this.GetEntityCount(externalID);

                        foreach (Layer layer in item.Database.Layers.LayerCollection)
                        {
                            if (display)
                            {
                                if (!externalMask.get_Display(layer.ID))
                                {
                                    if (!informationShown)
                                    {
                                        this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewport);
                                        informationShown = true;
                                    }
                                    this.SetDisplayOfAll(externalID, layer.ID, false);
                                    externalMask.set_Display(layer.ID, true);
                                    isTargetedViewportLayerDisplayOn = true;
                                }

                                if (!layoutMask.get_Display(layer.ID))
                                {
                                    if (!informationShown)
                                    {
                                        this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewportLayout);
                                        informationShown = true;
                                    }
                                    this.SetDisplayOfLayout(viewport.Layout, externalID, layer.ID, false);
                                    layoutMask.set_Display(layer.ID, true);
                                    this.database.AddSaveTemporaryID(viewport.Layout.ID);
                                }
                            }

                            if (viewportMask.get_Display(layer.ID) != display)
                            {
                                viewportMask.set_Display(layer.ID, display);
                                this.database.AddSaveTemporaryID(viewport.ID);
                            }

                            // Overwritten per layer, so the panel sees the aggregate after the
                            // final layer.
                            states[externalID] = this.GetDisplayState(viewport, externalID, entityCount);
                        }

                        this.database.UpdateDisplayOfDrawLayer(externalID, viewport.Layout);
                        this.database.UpdateDrawEntityByLayersPanel(viewport, externalID, null, display);
                        this.database.SetRedrawLayout(viewport.Layout.ID);
                    }
                }
            }

            // Runs once after all references, however many of them changed the database-level
            // mask.
            if (isTargetedViewportLayerDisplayOn)
            {
                DbEntity mask = this.database.FindEntity(typeof(ValleLia.Entities.Drawing.LayerMask));
                if (mask != null)
                {
                    this.database.AddSaveTemporaryID(mask.ID);
                }
                this.database.SetUpdateDrawEntityByLayerOfViewportBars();
            }

            // Groups of the listed references and the explicitly listed groups are updated
            // together. The panel then receives both the reference map and the group map.
            Dictionary<uint, int> externalGroupState = this.UpdateExternalGroupDisplay(isCurrentLayout, externalIDs, externalGroupIDs, display);
            this.document.LayersPanel.UpdateState(states, null, externalGroupState, null);
            this.document.UpdateLayerMaskOfLayerPanel();
            this.document.ClearSelectedEntityFromLayersPanel();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Search counterpart of ChangeDisplay: the same database, layout and viewport steps run on
        /// the search bits of the masks. The information dialog patterns and the flag that triggers
        /// saving the LayerMask entity are shared with the display path. No entity display update
        /// is requested; only the search state of draw layers is refreshed.
        /// </summary>
        public override void ChangeSearch(bool isCurrentLayout, uint externalID, UInt32Collection layerIDs, bool search)
        {
            bool isTargetedViewportLayerDisplayOn = false;
            Mask externalMask;
            if (externalID == 0)
            {
                externalMask = this.database.LayerMask;
            }
            else
            {
                externalMask = this.database.ExternalLayerMask.GetMask(externalID);
            }
            Dictionary<uint, int> states = new Dictionary<uint, int>();

            bool informationShown = false;

            if (isCurrentLayout)
            {
                Layout layout = database.CurrentLayout;
                if (layout != null)
                {
                    foreach (uint layerID in layerIDs)
                    {
                        // A layer that is unsearchable at database level is cleared everywhere and
                        // re-enabled only at database level before the current layout is set.
                        if (search && !externalMask.get_Search(layerID))
                        {
                            if (!informationShown)
                            {
                                this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplay);
                                informationShown = true;
                            }
                            this.SetSearchOfAll(externalID, layerID, false);
                            externalMask.set_Search(layerID, true);
                            isTargetedViewportLayerDisplayOn = true;
                        }

                        this.SetSearchOfLayout(layout, externalID, layerID, search);
                        states[layerID] = this.GetSearchState(layout, externalID, layerID);
                    }
                    // Search changes refresh only the search state of draw layers and the redraw
                    // flag.
                    this.database.UpdateSearchOfDrawLayer(externalID, layerIDs, layout);
                    this.database.SetRedrawLayout(layout.ID);
                }
            }
            else
            {
                Viewport viewport = this.database.CurrentViewport;
                if ((viewport != null) && (viewport.Layout != null))
                {
                    Mask viewportMask;
                    Mask layoutMask;
                    if (externalID == 0)
                    {
                        viewportMask = viewport.LayerMask;
                        layoutMask = viewport.Layout.LayerMask;
                    }
                    else
                    {
                        viewportMask = viewport.ExternalLayerMask.GetMask(externalID);
                        layoutMask = viewport.Layout.ExternalLayerMask.GetMask(externalID);
                    }

                    foreach (uint layerID in layerIDs)
                    {
                        if (search)
                        {
                            if (!externalMask.get_Search(layerID))
                            {
                                if (!informationShown)
                                {
                                    this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewport);
                                    informationShown = true;
                                }
                                this.SetSearchOfAll(externalID, layerID, false);
                                externalMask.set_Search(layerID, true);
                                isTargetedViewportLayerDisplayOn = true;
                            }

                            // Same viewport isolation as for display: the parent layout is cleared
                            // together with its viewports, then re-enabled alone.
                            if (!layoutMask.get_Search(layerID))
                            {
                                if (!informationShown)
                                {
                                    this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewportLayout);
                                    informationShown = true;
                                }
                                this.SetSearchOfLayout(viewport.Layout, externalID, layerID, false);
                                layoutMask.set_Search(layerID, true);
                                this.database.AddSaveTemporaryID(viewport.Layout.ID);
                            }
                        }

                        // The viewport search bit is written, and the viewport marked for saving,
                        // only when the value differs.
                        if (viewportMask.get_Search(layerID) != search)
                        {
                            viewportMask.set_Search(layerID, search);
                            this.database.AddSaveTemporaryID(viewport.ID);
                        }

                        states[layerID] = this.GetSearchState(viewport, externalID, layerID);
                    }

                    this.database.UpdateSearchOfDrawLayer(externalID, layerIDs, viewport.Layout);
                    this.database.SetRedrawLayout(viewport.Layout.ID);
                }
            }
            if (isTargetedViewportLayerDisplayOn)
            {
                DbEntity mask = this.database.FindEntity(typeof(ValleLia.Entities.Drawing.LayerMask));
                if (mask != null)
                {
                    this.database.AddSaveTemporaryID(mask.ID);
                }

                this.database.SetUpdateDrawEntityByLayerOfViewportBars();
            }

            // Host changes send only a search map. External changes also send the recomputed
            // external group search states.
            if (externalID == 0)
            {
                this.document.LayersPanel.UpdateState(null, states);
            }
            else
            {
                UInt32Collection externalIDs = new UInt32Collection();
                externalIDs.Add(externalID);
                Dictionary<uint, int> externalGroupState = this.UpdateExternalGroupSearch(isCurrentLayout, externalIDs, null, search);
                this.document.LayersPanel.UpdateState(null, states, null, externalGroupState);
            }
            this.document.UpdateLayerMaskOfLayerPanel();
            this.document.ClearSelectedEntityFromLayersPanel();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Search counterpart of ChangeDisplayOfAllExternal. Every layer of each listed loaded
        /// reference is switched, and the panel gets one aggregate state per external ID.
        /// </summary>
        public override void ChangeSearchOfAllExternal(bool isCurrentLayout, UInt32Collection externalIDs, UInt32Collection externalGroupIDs, bool search)
        {
            Dictionary<uint, int> states = new Dictionary<uint, int>();

            bool informationShown = false;
            bool isTargetedViewportLayerDisplayOn = false;
            foreach (uint externalID in externalIDs)
            {
                ExternalReferenceDatabases.Item item = this.database.ExternalReferenceDatabases.Find(externalID);
                if (item == null)
                {
                    continue;
                }

                Mask externalMask = this.database.ExternalLayerMask.GetMask(externalID);

                if (isCurrentLayout)
                {
                    Layout layout = this.database.CurrentLayout;
                    if (layout != null)
                    {
                        UInt32Counter entityCount = this.GetEntityCount(externalID);
                        foreach (Layer layer in item.Database.Layers.LayerCollection)
                        {
                            if (search && !externalMask.get_Search(layer.ID))
                            {
                                if (!informationShown)
                                {
                                    this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplay);
                                    informationShown = true;
                                }
                                this.SetSearchOfAll(externalID, layer.ID, false);
                                externalMask.set_Search(layer.ID, true);
                                isTargetedViewportLayerDisplayOn = true;
                            }

                            this.SetSearchOfLayout(layout, externalID, layer.ID, search);
                            // Overwritten per layer, so the final aggregate is what the panel
                            // sees.
                            states[externalID] = this.GetSearchState(layout, externalID, entityCount);
                        }
                        this.database.UpdateSearchOfDrawLayer(externalID, layout);
                        this.database.SetRedrawLayout(layout.ID);
                    }
                }
                else
                {
                    Viewport viewport = this.database.CurrentViewport;
                    if ((viewport != null) && (viewport.Layout != null))
                    {
                        Mask viewportMask = viewport.ExternalLayerMask.GetMask(externalID);
                        Mask layoutMask = viewport.Layout.ExternalLayerMask.GetMask(externalID);
                        UInt32Counter entityCount = this.GetEntityCount(externalID);

                        foreach (Layer layer in item.Database.Layers.LayerCollection)
                        {
                            if (search)
                            {
                                if (!externalMask.get_Search(layer.ID))
                                {
                                    if (!informationShown)
                                    {
                                        this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewport);
                                        informationShown = true;
                                    }
                                    this.SetSearchOfAll(externalID, layer.ID, false);
                                    externalMask.set_Search(layer.ID, true);
                                    isTargetedViewportLayerDisplayOn = true;
                                }

                                if (!layoutMask.get_Search(layer.ID))
                                {
                                    if (!informationShown)
                                    {
                                        this.ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewportLayout);
                                        informationShown = true;
                                    }
                                    this.SetSearchOfLayout(viewport.Layout, externalID, layer.ID, false);
                                    layoutMask.set_Search(layer.ID, true);
                                    this.database.AddSaveTemporaryID(viewport.Layout.ID);
                                }
                            }

                            if (viewportMask.get_Search(layer.ID) != search)
                            {
                                viewportMask.set_Search(layer.ID, search);
                                this.database.AddSaveTemporaryID(viewport.ID);
                            }

                            states[externalID] = this.GetSearchState(viewport, externalID, entityCount);
                        }

                        this.database.UpdateSearchOfDrawLayer(externalID, viewport.Layout);
                        this.database.SetRedrawLayout(viewport.Layout.ID);
                    }
                }
            }

            // The LayerMask entity is marked once for all references whose database-level search
            // bits changed.
            if (isTargetedViewportLayerDisplayOn)
            {
                DbEntity mask = this.database.FindEntity(typeof(ValleLia.Entities.Drawing.LayerMask));
                if (mask != null)
                {
                    this.database.AddSaveTemporaryID(mask.ID);
                }
                this.database.SetUpdateDrawEntityByLayerOfViewportBars();
            }

            // The listed references' groups and the explicit groups are reconciled in one pass,
            // and their states go to the panel as the group search map.
            Dictionary<uint, int> externalGroupState = this.UpdateExternalGroupSearch(isCurrentLayout, externalIDs, externalGroupIDs, search);
            this.document.LayersPanel.UpdateState(null, states, null, externalGroupState);
            this.document.UpdateLayerMaskOfLayerPanel();
            this.document.ClearSelectedEntityFromLayersPanel();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lists defined group names in Command.GetLayerGroups order, then appends the
        /// unspecified-group name once if at least one host layer uses it.
        /// </summary>
        public override StringCollection GetLayerGroups()
        {
            StringCollection layerGroups = new StringCollection();

            const string FolderNameGroupUnspecified = "グループ未設定";
            foreach (LayerGroup item in Command.GetLayerGroups(this.database))
            {
                layerGroups.Add(item.Name);
            }
            // Stops at the first layer using the unspecified name, so that name is added at most
            // once.
            foreach (Layer layer in this.database.Layers.LayerCollection)
            {
                const string UnspecifiedName = FolderNameGroupUnspecified;
                if (layer.GroupName == UnspecifiedName)
                {
                    layerGroups.Add(FolderNameGroupUnspecified);
                    break;
                }
            }

            GC.KeepAlive(this);
            return layerGroups;
        }

        /// <summary>
        /// Returns setting items only for references whose database is loaded. The capacity comes
        /// from the setting count, which may list more references.
        /// </summary>
        public override List<ExternalReferenceSetting.Item> GetExternalItems()
        {
            List<ExternalReferenceSetting.Item> items = new List<ExternalReferenceSetting.Item>(this.database.ExternalReferenceSetting.Count);
            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                items.Add(item.SettingItem);
            }

            GC.KeepAlive(this);
            return items;
        }

        /// <summary>
        /// ID 0 reads the host database. An ID without a loaded database returns an empty
        /// collection.
        /// </summary>
        public override UInt32Collection GetLayerIDs(uint externalID)
        {
            UInt32Collection layerIDs;

            if (externalID == 0)
            {
                layerIDs = this.database.Layers.GetLayerIDs();
            }
            else
            {
                ExternalReferenceDatabases.Item item = this.database.ExternalReferenceDatabases.Find(externalID);
                if (item != null)
                {
                    layerIDs = item.Database.Layers.GetLayerIDs();
                }
                else
                {
                    layerIDs = new UInt32Collection();
                }
            }

            GC.KeepAlive(this);
            return layerIDs;
        }

        /// <summary>
        /// Keeps, in input order, the given layer IDs that belong to the division within the chosen
        /// database. IDs with no layer in that database are dropped, as are purpose layers without
        /// a known purpose. An unloaded external ID yields an empty result.
        /// </summary>
        public override UInt32Collection ExtractLayerIDsByDivision(uint externalID, UInt32Collection layerIDs, int divisionNumber)
        {
            UInt32Collection result = new UInt32Collection();
            Database database;
            if (externalID == 0)
            {
                database = this.database;
            }
            else
            {
                ExternalReferenceDatabases.Item item = this.database.ExternalReferenceDatabases.Find(externalID);
                if (item == null)
                {
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    database = item.Database;
                }
            }

            // Plain categories compare CategoryNo directly, and each layer is looked up by ID in
            // the selected database.
            if ((divisionNumber >= 0) && (divisionNumber <= DivisionLastLayerCategory))
            {
                foreach (uint layerID in layerIDs)
                {
                    Layer layer = database.Layers.FindLayer(layerID);
                    if (layer == null)
                    {
                        continue;
                    }
                    if (layer.CategoryNo != divisionNumber)
                    {
                        continue;
                    }
                    result.Add(layerID);
                }
            }
            else
            {
                // Purpose categories come from the selected database, so an external reference is
                // matched against its own purpose entities.
                Dictionary<uint, string> purposeCategories = Command.GetPurposeCategories(database.FindEntities(typeof(Purpose)));

                StringCollection purposeCategoryValues = new StringCollection();
                // Same label selection as GetItemsOfDivision: a parent division accepts all of its
                // sub-labels.
                if ((divisionNumber == DivisionAirConditioning) || (divisionNumber == DivisionAirConditioningPipe))
                {
                    purposeCategoryValues.Add("空調－配管");
                }
                if ((divisionNumber == DivisionAirConditioning) || (divisionNumber == DivisionAirConditioningDuct))
                {
                    purposeCategoryValues.Add("空調－ダクト");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionWaterSupply))
                {
                    purposeCategoryValues.Add("衛生－給排水");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionFireFighting))
                {
                    purposeCategoryValues.Add("衛生－消火");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionHouseGas))
                {
                    purposeCategoryValues.Add("衛生－ガス");
                }
                if (divisionNumber == DivisionElectric)
                {
                    purposeCategoryValues.Add("電気");
                }

                // Only purpose-category layers with a known purpose whose label is accepted are
                // kept.
                foreach (uint layerID in layerIDs)
                {
                    Layer layer = database.Layers.FindLayer(layerID);
                    if (layer == null)
                    {
                        continue;
                    }
                    if (layer.CategoryNo != PurposeLayerCategoryNo)
                    {
                        continue;
                    }

                    uint purposeID = layer.PurposeID;
                    if (purposeID != 0 && purposeCategories.ContainsKey(purposeID))
                    {
                        if (!purposeCategoryValues.Contains(purposeCategories[layer.PurposeID]))
                        {
                            continue;
                        }
                        result.Add(layerID);
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns true as soon as one given host layer falls in the division. It returns false
        /// otherwise, including for an empty list or a division number that selects nothing.
        /// Lookups use only the host database.
        /// </summary>
        public override bool DivisionContainsPartOfLayers(int divisionNumber, UInt32Collection layerIDs)
        {
            if ((divisionNumber >= 0) && (divisionNumber <= DivisionLastLayerCategory))
            {
                foreach (uint layerID in layerIDs)
                {
                    Layer layer = this.database.Layers.FindLayer(layerID);
                    if (layer == null)
                    {
                        continue;
                    }
                    if (layer.CategoryNo == divisionNumber)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            else
            {
                Dictionary<uint, string> purposeCategories = Command.GetPurposeCategories(this.database.FindEntities(typeof(Purpose)));

                StringCollection purposeCategoryValues = new StringCollection();
                // Same parent and sub-label selection as in GetItemsOfDivision.
                if ((divisionNumber == DivisionAirConditioning) || (divisionNumber == DivisionAirConditioningPipe))
                {
                    purposeCategoryValues.Add("空調－配管");
                }
                if ((divisionNumber == DivisionAirConditioning) || (divisionNumber == DivisionAirConditioningDuct))
                {
                    purposeCategoryValues.Add("空調－ダクト");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionWaterSupply))
                {
                    purposeCategoryValues.Add("衛生－給排水");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionFireFighting))
                {
                    purposeCategoryValues.Add("衛生－消火");
                }
                if ((divisionNumber == DivisionSanitation) || (divisionNumber == DivisionHouseGas))
                {
                    purposeCategoryValues.Add("衛生－ガス");
                }
                if (divisionNumber == DivisionElectric)
                {
                    purposeCategoryValues.Add("電気");
                }

                // The first purpose layer with an accepted label ends the search with true.
                foreach (uint layerID in layerIDs)
                {
                    Layer layer = this.database.Layers.FindLayer(layerID);
                    if (layer == null)
                    {
                        continue;
                    }
                    if (layer.CategoryNo != PurposeLayerCategoryNo)
                    {
                        continue;
                    }

                    uint purposeID = layer.PurposeID;
                    if (purposeID != 0 && purposeCategories.ContainsKey(purposeID))
                    {
                        if (purposeCategoryValues.Contains(purposeCategories[layer.PurposeID]))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Asks the main form for the status of the select-from-layers-panel command through a
        /// fresh CommandStatus and reports its Enabled flag.
        /// </summary>
        public override bool IsSelectFromLayersPanelEnabled()
        {
            CommandStatus status = new CommandStatus();
            const string LayersPanelCommandName = "Cmd.Operation.SelectFromLayersPanel";
            this.document.MainForm.OnCommandStatus(LayersPanelCommandName, status);
            bool result = status.Enabled;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Runs that same command, then moves focus back to the active drawing panel.
        /// </summary>
        public override void SelectFromLayersPanel()
        {
            const string LayersPanelCommandName = "Cmd.Operation.SelectFromLayersPanel";
            this.document.MainForm.OnCommand(LayersPanelCommandName);
            this.document.MainForm.FocusToActiveDrawingPanel(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Forwards to the document's method of the same name.
        /// </summary>
        public override void UpdateSelectedItemsOfLayersPanel()
        {
            this.document.UpdateSelectedItemsOfLayersPanel();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns either the current layout or the current viewport. The result can be null, and
        /// the state getters return MaskStateNoState for a null surface.
        /// </summary>
        private IDrawingSurface GetCurrentDrawingSurface(bool isCurrentLayout)
        {
            IDrawingSurface returnValue;

            if (isCurrentLayout)
            {
                returnValue = this.database.CurrentLayout;
            }
            else
            {
                returnValue = this.database.CurrentViewport;
            }

            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// Copies the name, ID, pen color and entity count from the layer and evaluates display and
        /// search states on the given surface. For external layers, the Disable flags are set when
        /// the database reports that the layer cannot be displayed or searched through the
        /// reference viewport.
        /// </summary>
        private LayerItem CreateLayerItem(uint externalID, Layer layer, UInt32Counter counter, IDrawingSurface drawingSurface)
        {
            LayerItem returnValue = new LayerItem(this);
            returnValue.Name = layer.Name;
            returnValue.ID = layer.ID;
            returnValue.PenColor = layer.PenColor;
            returnValue.EntityCount = counter.GetCount(layer.ID);
            returnValue.Display = this.GetDisplayState(drawingSurface, externalID, layer.ID);
            returnValue.Search = this.GetSearchState(drawingSurface, externalID, layer.ID);
            if (externalID != 0)
            {
                int disable;

                // 0 means allowed and 1 means disabled; the flag is then the comparison against 0.
                disable = (this.database.IsReferenceViewportLayerDisplay(externalID, layer.ID)) ? 0 : 1;
                returnValue.DisableDisplay = disable != 0;
                disable = (this.database.IsReferenceViewportLayerSearch(externalID, layer.ID)) ? 0 : 1;
                returnValue.DisableSearch = disable != 0;
            }

            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// Creates a folder with its expansion flag; callers fill in the ID, states and children.
        /// </summary>
        private FolderItem CreateFolderItem(string name, bool expand)
        {
            FolderItem returnValue = new FolderItem(this);
            returnValue.Name = name;
            returnValue.Expand = expand;
            return returnValue;
        }

        /// <summary>
        /// Aggregates the per-layer display state over every layer with a positive entity count.
        /// The first such layer sets the state, and any later layer that differs returns
        /// MaskStateIrregular at once. Example: counts {5:3, 6:0, 7:2}, with layer 5 Some and layer
        /// 7 Disable, give Irregular; layer 6 is ignored. No counted layer leaves MaskStateNoState.
        /// </summary>
        private int GetDisplayState(IDrawingSurface drawingSurface, uint externalID, UInt32Counter entityCounter)
        {
            int state = MaskStateNoState;
            foreach (KeyValuePair<uint, int> item in entityCounter)
            {
                if (item.Value > 0)
                {
                    if (state != MaskStateNoState)
                    {
                        if (this.GetDisplayState(drawingSurface, externalID, item.Key) != state)
                        {
                            GC.KeepAlive(this);
                            return MaskStateIrregular;
                        }
                    }
                    else
                    {
                        state = this.GetDisplayState(drawingSurface, externalID, item.Key);
                    }
                }
            }
            GC.KeepAlive(this);
            return state;
        }

        /// <summary>
        /// Evaluates one layer in precedence order. Off in the database-level mask gives
        /// MaskStateAll on any surface. On a layout, off in the layout mask gives MaskStateDisable,
        /// off in any of its viewports gives MaskStateIrregular, and otherwise MaskStateSome. On a
        /// viewport, off in its layout gives MaskStateAll, off in the viewport gives
        /// MaskStateDisable, and otherwise MaskStateSome.
        /// </summary>
        private int GetDisplayState(IDrawingSurface drawingSurface, uint externalID, uint layerID)
        {
            if (drawingSurface == null)
            {
                return MaskStateNoState;
            }

            int state;
            Mask externalMask;
            if (externalID == 0)
            {
                // Host layers use the database LayerMask. External ones look the reference mask up
                // with FindMask, and a mask that is not found counts as on.
                externalMask = this.database.LayerMask;
            }
            else
            {
                externalMask = this.database.ExternalLayerMask.FindMask(externalID);
            }
            if (externalMask != null && !externalMask.get_Display(layerID))
            {
                state = MaskStateAll;
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Layout)
            {
                // The state starts as MaskStateSome and is lowered only if the layout or a
                // viewport hides the layer.
                state = MaskStateSome;
                Layout layout = (Layout)drawingSurface;
                Mask layoutMask;
                if (externalID == 0)
                {
                    layoutMask = layout.LayerMask;
                }
                else
                {
                    layoutMask = layout.ExternalLayerMask.FindMask(externalID);
                }
                if (layoutMask != null && !layoutMask.get_Display(layerID))
                {
                    state = MaskStateDisable;
                }
                else
                {
                    // The first viewport that hides the layer decides; the remaining viewports are
                    // not checked.
                    foreach (Viewport viewport in layout.ViewportList.List)
                    {
                        Mask viewportMask;
                        if (externalID == 0)
                        {
                            viewportMask = viewport.LayerMask;
                        }
                        else
                        {
                            viewportMask = viewport.ExternalLayerMask.FindMask(externalID);
                        }
                        if (viewportMask != null && !viewportMask.get_Display(layerID))
                        {
                            state = MaskStateIrregular;
                            break;
                        }
                    }
                }
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                Viewport viewport = (Viewport)drawingSurface;
                Mask layoutMask;
                if (externalID == 0)
                {
                    layoutMask = viewport.Layout.LayerMask;
                }
                else
                {
                    layoutMask = viewport.Layout.ExternalLayerMask.FindMask(externalID);
                }
                if (layoutMask != null && !layoutMask.get_Display(layerID))
                {
                    state = MaskStateAll;
                }
                else
                {
                    Mask viewportMask;
                    if (externalID == 0)
                    {
                        viewportMask = viewport.LayerMask;
                    }
                    else
                    {
                        viewportMask = viewport.ExternalLayerMask.FindMask(externalID);
                    }
                    if (viewportMask != null && !viewportMask.get_Display(layerID))
                    {
                        state = MaskStateDisable;
                    }
                    else
                    {
                        state = MaskStateSome;
                    }
                }
            }
            else
            {
                // Any other surface type reports MaskStateDisable.
                state = MaskStateDisable;
            }

            GC.KeepAlive(this);
            return state;
        }

        /// <summary>
        /// Same aggregation as the display overload, using the search bits: layers with no entities
        /// are ignored, and two differing states give MaskStateIrregular.
        /// </summary>
        private int GetSearchState(IDrawingSurface drawingSurface, uint externalID, UInt32Counter entityCounter)
        {
            int state = MaskStateNoState;
            foreach (KeyValuePair<uint, int> item in entityCounter)
            {
                if (item.Value > 0)
                {
                    if (state != MaskStateNoState)
                    {
                        if (this.GetSearchState(drawingSurface, externalID, item.Key) != state)
                        {
                            GC.KeepAlive(this);
                            return MaskStateIrregular;
                        }
                    }
                    else
                    {
                        state = this.GetSearchState(drawingSurface, externalID, item.Key);
                    }
                }
            }
            GC.KeepAlive(this);
            return state;
        }

        /// <summary>
        /// Search counterpart of the per-layer display state, with the same precedence, the same
        /// FindMask handling and the same return codes.
        /// </summary>
        private int GetSearchState(IDrawingSurface drawingSurface, uint externalID, uint layerID)
        {
            if (drawingSurface == null)
            {
                return MaskStateNoState;
            }

            int state;
            Mask externalMask;
            if (externalID == 0)
            {
                externalMask = this.database.LayerMask;
            }
            else
            {
                externalMask = this.database.ExternalLayerMask.FindMask(externalID);
            }
            if (externalMask != null && !externalMask.get_Search(layerID))
            {
                state = MaskStateAll;
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Layout)
            {
                state = MaskStateSome;
                Layout layout = (Layout)drawingSurface;
                Mask layoutMask;
                if (externalID == 0)
                {
                    layoutMask = layout.LayerMask;
                }
                else
                {
                    layoutMask = layout.ExternalLayerMask.FindMask(externalID);
                }
                if (layoutMask != null && !layoutMask.get_Search(layerID))
                {
                    state = MaskStateDisable;
                }
                else
                {
                    foreach (Viewport viewport in layout.ViewportList.List)
                    {
                        Mask viewportMask;
                        if (externalID == 0)
                        {
                            viewportMask = viewport.LayerMask;
                        }
                        else
                        {
                            viewportMask = viewport.ExternalLayerMask.FindMask(externalID);
                        }
                        if (viewportMask != null && !viewportMask.get_Search(layerID))
                        {
                            state = MaskStateIrregular;
                            break;
                        }
                    }
                }
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                Viewport viewport = (Viewport)drawingSurface;
                Mask layoutMask;
                if (externalID == 0)
                {
                    layoutMask = viewport.Layout.LayerMask;
                }
                else
                {
                    layoutMask = viewport.Layout.ExternalLayerMask.FindMask(externalID);
                }
                if (layoutMask != null && !layoutMask.get_Search(layerID))
                {
                    state = MaskStateAll;
                }
                else
                {
                    Mask viewportMask;
                    if (externalID == 0)
                    {
                        viewportMask = viewport.LayerMask;
                    }
                    else
                    {
                        viewportMask = viewport.ExternalLayerMask.FindMask(externalID);
                    }
                    if (viewportMask != null && !viewportMask.get_Search(layerID))
                    {
                        state = MaskStateDisable;
                    }
                    else
                    {
                        state = MaskStateSome;
                    }
                }
            }
            else
            {
                state = MaskStateDisable;
            }

            GC.KeepAlive(this);
            return state;
        }

        /// <summary>
        /// First combines the aggregate states of every external reference in the group, skipping
        /// those with MaskStateNoState; two different remaining states give MaskStateIrregular.
        /// When useExternalGroupMask is false, that combined value is returned as is, possibly
        /// MaskStateNoState. Otherwise a known combined state wins, and only a group with nothing
        /// to evaluate falls back to the group masks.
        /// </summary>
        private int GetExternalGroupDisplayState(IDrawingSurface drawingSurface, uint externalGroupID, Dictionary<uint, UInt32Counter> entityCountDictionary, bool useExternalGroupMask)
        {
            if (drawingSurface == null)
            {
                return MaskStateNoState;
            }

            int groupState = MaskStateNoState;
            foreach (uint externalID in this.database.ExternalReferenceSetting.GetExternalIDs(externalGroupID))
            {
                // Indexes the count dictionary directly, so the dictionary must hold an entry for
                // every member of the group.
                int state = this.GetDisplayState(drawingSurface, externalID, entityCountDictionary[externalID]);
                if ((state == MaskStateNoState) || (state == groupState))
                {
                    continue;
                }

                if (groupState != MaskStateNoState)
                {
                    GC.KeepAlive(this);
                    return MaskStateIrregular;
                }

                groupState = state;
            }
            if (!useExternalGroupMask)
            {
                return groupState;
            }
            if (groupState != MaskStateNoState)
            {
                return groupState;
            }
            // The group-mask fallback follows the same precedence as the per-layer states:
            // database mask first, then layout or viewport.
            if (!this.database.ExternalGroupMask.get_Display(externalGroupID))
            {
                GC.KeepAlive(this);
                return MaskStateAll;
            }
            if (drawingSurface.Type == DrawingSurfaceType.Layout)
            {
                Layout layout = (Layout)drawingSurface;
                if (!layout.ExternalGroupMask.get_Display(externalGroupID))
                {
                    GC.KeepAlive(this);
                    return MaskStateDisable;
                }
                // On a layout, any viewport that hides the group makes the result
                // MaskStateIrregular.
                foreach (Viewport viewport in layout.ViewportList.List)
                {
                    if (viewport.ExternalGroupMask.get_Display(externalGroupID))
                    {
                        continue;
                    }

                    GC.KeepAlive(this);
                    return MaskStateIrregular;
                }
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                Viewport viewport = (Viewport)drawingSurface;
                if (!viewport.Layout.ExternalGroupMask.get_Display(externalGroupID))
                {
                    GC.KeepAlive(this);
                    return MaskStateAll;
                }
                if (!viewport.ExternalGroupMask.get_Display(externalGroupID))
                {
                    GC.KeepAlive(this);
                    return MaskStateDisable;
                }
            }
            // Reached when no mask hides the group, and also for a surface type that is neither a
            // layout nor a viewport.
            return MaskStateSome;
        }

        /// <summary>
        /// Search counterpart of GetExternalGroupDisplayState, with the same member aggregation and
        /// the same group-mask fallback order.
        /// </summary>
        private int GetExternalGroupSearchState(IDrawingSurface drawingSurface, uint externalGroupID, Dictionary<uint, UInt32Counter> entityCountDictionary, bool useExternalGroupMask)
        {
            if (drawingSurface == null)
            {
                return MaskStateNoState;
            }

            int groupState = MaskStateNoState;
            foreach (uint externalID in this.database.ExternalReferenceSetting.GetExternalIDs(externalGroupID))
            {
                int state = this.GetSearchState(drawingSurface, externalID, entityCountDictionary[externalID]);
                if ((state == MaskStateNoState) || (state == groupState))
                {
                    continue;
                }

                if (groupState != MaskStateNoState)
                {
                    GC.KeepAlive(this);
                    return MaskStateIrregular;
                }

                groupState = state;
            }
            if (!useExternalGroupMask)
            {
                return groupState;
            }
            if (groupState != MaskStateNoState)
            {
                return groupState;
            }
            if (!this.database.ExternalGroupMask.get_Search(externalGroupID))
            {
                GC.KeepAlive(this);
                return MaskStateAll;
            }
            if (drawingSurface.Type == DrawingSurfaceType.Layout)
            {
                Layout layout = (Layout)drawingSurface;
                if (!layout.ExternalGroupMask.get_Search(externalGroupID))
                {
                    GC.KeepAlive(this);
                    return MaskStateDisable;
                }
                foreach (Viewport viewport in layout.ViewportList.List)
                {
                    if (viewport.ExternalGroupMask.get_Search(externalGroupID))
                    {
                        continue;
                    }

                    GC.KeepAlive(this);
                    return MaskStateIrregular;
                }
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                Viewport viewport = (Viewport)drawingSurface;
                if (!viewport.Layout.ExternalGroupMask.get_Search(externalGroupID))
                {
                    GC.KeepAlive(this);
                    return MaskStateAll;
                }
                if (!viewport.ExternalGroupMask.get_Search(externalGroupID))
                {
                    GC.KeepAlive(this);
                    return MaskStateDisable;
                }
            }
            return MaskStateSome;
        }

        /// <summary>
        /// Sets the database-level bit, then every layout listed in LayoutOrder together with all
        /// of its viewports. IDs without a layout are skipped.
        /// </summary>
        private void SetDisplayOfAll(uint externalID, uint layerID, bool display)
        {
            if (externalID == 0)
            {
                this.database.LayerMask.set_Display(layerID, display);
            }
            else
            {
                this.database.ExternalLayerMask.GetMask(externalID).set_Display(layerID, display);
            }

            uint[] layoutIDs = this.database.LayoutOrder;
            for (int index = 0; index < layoutIDs.Length; index++)
            {
                uint layoutID = layoutIDs[index];
                Layout layout = this.database.Layouts[layoutID];
                if (layout != null)
                {
                    this.SetDisplayOfLayout(layout, externalID, layerID, display);
                }
            }
        }

        /// <summary>
        /// Writes the layout and each of its viewports. Only masks whose value differs are written,
        /// and each changed layout or viewport is recorded with AddSaveTemporaryID, so untouched
        /// entities are not marked.
        /// </summary>
        private void SetDisplayOfLayout(Layout layout, uint externalID, uint layerID, bool display)
        {
            Mask externalMask;
            if (externalID == 0)
            {
                externalMask = layout.LayerMask;
            }
            else
            {
                externalMask = layout.ExternalLayerMask.GetMask(externalID);
            }
            if (externalMask.get_Display(layerID) != display)
            {
                externalMask.set_Display(layerID, display);
                this.database.AddSaveTemporaryID(layout.ID);
            }

            foreach (Viewport viewport in layout.ViewportList.List)
            {
                if (externalID == 0)
                {
                    externalMask = viewport.LayerMask;
                }
                else
                {
                    externalMask = viewport.ExternalLayerMask.GetMask(externalID);
                }
                if (externalMask.get_Display(layerID) != display)
                {
                    externalMask.set_Display(layerID, display);
                    this.database.AddSaveTemporaryID(viewport.ID);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Search counterpart of SetDisplayOfAll: the database-level bit first, then every ordered
        /// layout and its viewports.
        /// </summary>
        private void SetSearchOfAll(uint externalID, uint layerID, bool search)
        {
            if (externalID == 0)
            {
                this.database.LayerMask.set_Search(layerID, search);
            }
            else
            {
                this.database.ExternalLayerMask.GetMask(externalID).set_Search(layerID, search);
            }

            uint[] layoutIDs = this.database.LayoutOrder;
            for (int index = 0; index < layoutIDs.Length; index++)
            {
                uint layoutID = layoutIDs[index];
                Layout layout = this.database.Layouts[layoutID];
                if (layout != null)
                {
                    this.SetSearchOfLayout(layout, externalID, layerID, search);
                }
            }
        }

        /// <summary>
        /// Search counterpart of SetDisplayOfLayout. It marks for saving only the layout and
        /// viewports whose search bit actually changed.
        /// </summary>
        private void SetSearchOfLayout(Layout layout, uint externalID, uint layerID, bool search)
        {
            Mask externalMask;
            if (externalID == 0)
            {
                externalMask = layout.LayerMask;
            }
            else
            {
                externalMask = layout.ExternalLayerMask.GetMask(externalID);
            }
            if (externalMask.get_Search(layerID) != search)
            {
                externalMask.set_Search(layerID, search);
                this.database.AddSaveTemporaryID(layout.ID);
            }

            foreach (Viewport viewport in layout.ViewportList.List)
            {
                if (externalID == 0)
                {
                    externalMask = viewport.LayerMask;
                }
                else
                {
                    externalMask = viewport.ExternalLayerMask.GetMask(externalID);
                }
                if (externalMask.get_Search(layerID) != search)
                {
                    externalMask.set_Search(layerID, search);
                    this.database.AddSaveTemporaryID(viewport.ID);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Brings the external group display masks in line with their member references after a
        /// change and returns the new state per group ID. Groups come from the listed references
        /// and from the explicit group list, and each group is processed once. Counts cover every
        /// member of every touched group.
        /// </summary>
        private Dictionary<uint, int> UpdateExternalGroupDisplay(bool isCurrentLayout, UInt32Collection externalIDs, UInt32Collection externalGroupIDs, bool display)
        {
            Dictionary<uint, int> states = new Dictionary<uint, int>();
            bool isTargetedViewportLayerDisplayOn = false;

            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);

            HashSet<uint> externalGroupIDs2 = new HashSet<uint>();
            HashSet<uint> targetExternalGroupIDs = new HashSet<uint>();
            if (externalIDs != null)
            {
                foreach (uint externalID in externalIDs)
                {
                    // The reference itself is added to the count set before its group's members,
                    // so it has counts even if the group listing omits it.
                    targetExternalGroupIDs.Add(externalID);
                    uint externalGroupID = this.database.ExternalReferenceSetting.GetExternalGroupID(externalID);
                    if (externalGroupIDs2.Add(externalGroupID))
                    {
                        targetExternalGroupIDs.UnionWith(this.database.ExternalReferenceSetting.GetExternalIDs(externalGroupID));
                    }
                }
            }
            if (externalGroupIDs != null)
            {
                foreach (uint externalGroupID in externalGroupIDs)
                {
                    if (externalGroupIDs2.Add(externalGroupID))
                    {
                        targetExternalGroupIDs.UnionWith(this.database.ExternalReferenceSetting.GetExternalIDs(externalGroupID));
                    }
                }
            }
            // One counter per external ID in the combined member set, as
            // GetExternalGroupDisplayState indexes it for each member.
            Dictionary<uint, UInt32Counter> entityCountDictionary = this.GetEntityCountDictionary(targetExternalGroupIDs);

            uint[] ids = externalGroupIDs2.ToArray();
            for (int index = 0; index < ids.Length; index++)
            {
                uint externalGroupID = ids[index];
                // Evaluated without the group mask, so the result reflects the members only.
                int state = this.GetExternalGroupDisplayState(drawingSurface, externalGroupID, entityCountDictionary, false);
                // With no member holding entities, the requested value decides: Some for on and
                // Disable for off.
                if (state == MaskStateNoState)
                {
                    state = (display) ? MaskStateSome : MaskStateDisable;
                }
                // Some or Irregular means at least partly visible, so the group is switched on;
                // All and Disable switch it off. Example: members in Some and Disable give
                // Irregular, and the group is turned on.
                bool groupDisplay = (state == MaskStateSome) || (state == MaskStateIrregular);
                if (groupDisplay)
                {
                    // A group hidden at database level is hidden in every layout and viewport of
                    // the database first, then re-enabled at database level, mirroring the
                    // per-layer isolation.
                    if (!this.database.ExternalGroupMask.get_Display(externalGroupID))
                    {
                        foreach (Layout layout in this.database.Layouts.Values)
                        {
                            layout.ExternalGroupMask.set_Display(externalGroupID, false);
                            this.database.AddSaveTemporaryID(layout.ID);
                        }
                        foreach (Viewport viewport in this.database.Viewports.Values)
                        {
                            viewport.ExternalGroupMask.set_Display(externalGroupID, false);
                            this.database.AddSaveTemporaryID(viewport.ID);
                        }
                        this.database.ExternalGroupMask.set_Display(externalGroupID, true);
                        isTargetedViewportLayerDisplayOn = true;
                    }

                    // On the current layout, the layout and all of its viewports get the new
                    // value.
                    if (isCurrentLayout)
                    {
                        Layout layout = (Layout)drawingSurface;
                        layout.ExternalGroupMask.set_Display(externalGroupID, groupDisplay);
                        this.database.AddSaveTemporaryID(layout.ID);
                        foreach (Viewport viewport in layout.ViewportList.List)
                        {
                            viewport.ExternalGroupMask.set_Display(externalGroupID, groupDisplay);
                            this.database.AddSaveTemporaryID(viewport.ID);
                        }
                    }
                    else
                    {
                        Viewport viewport = (Viewport)drawingSurface;
                        Layout layout = viewport.Layout;
                        // A group hidden in the parent layout is hidden in every viewport in the
                        // database, then enabled on the layout. Only this viewport is turned on
                        // next.
                        if ((layout != null) && (!layout.ExternalGroupMask.get_Display(externalGroupID)))
                        {
                            foreach (Viewport checkViewport in this.database.Viewports.Values)
                            {
                                checkViewport.ExternalGroupMask.set_Display(externalGroupID, false);
                                this.database.AddSaveTemporaryID(checkViewport.ID);
                            }
                            viewport.Layout.ExternalGroupMask.set_Display(externalGroupID, true);
                            this.database.AddSaveTemporaryID(viewport.Layout.ID);
                        }
                        viewport.ExternalGroupMask.set_Display(externalGroupID, groupDisplay);
                        this.database.AddSaveTemporaryID(viewport.ID);
                    }
                }
                else
                {
                    // Switching off touches only the current layout with its viewports, or only
                    // the current viewport.
                    if (isCurrentLayout)
                    {
                        Layout layout = (Layout)drawingSurface;
                        layout.ExternalGroupMask.set_Display(externalGroupID, groupDisplay);
                        this.database.AddSaveTemporaryID(layout.ID);
                        foreach (Viewport viewport in layout.ViewportList.List)
                        {
                            viewport.ExternalGroupMask.set_Display(externalGroupID, groupDisplay);
                            this.database.AddSaveTemporaryID(viewport.ID);
                        }
                    }
                    else
                    {
                        Viewport viewport = (Viewport)drawingSurface;
                        viewport.ExternalGroupMask.set_Display(externalGroupID, groupDisplay);
                        this.database.AddSaveTemporaryID(viewport.ID);
                    }
                }

                // The reported state is the member-derived one, or the substitute chosen for a
                // group with nothing to evaluate.
                states[externalGroupID] = state;
            }
            // The LayerMask entity is marked for saving after a database-level group change.
            // Unlike the layer paths, the viewport bars are not refreshed here.
            if (isTargetedViewportLayerDisplayOn)
            {
                DbEntity mask = database.FindEntity(typeof(ValleLia.Entities.Drawing.LayerMask));
                if (mask != null)
                {
                    this.database.AddSaveTemporaryID(mask.ID);
                }
            }

            GC.KeepAlive(this);
            return states;
        }

        /// <summary>
        /// Search counterpart of UpdateExternalGroupDisplay, with the same group collection, the
        /// same fallback for groups with nothing to evaluate, and the same isolation steps applied
        /// to the search bits of the group masks.
        /// </summary>
        private Dictionary<uint, int> UpdateExternalGroupSearch(bool isCurrentLayout, UInt32Collection externalIDs, UInt32Collection externalGroupIDs, bool search)
        {
            Dictionary<uint, int> states = new Dictionary<uint, int>();
            bool isTargetedViewportLayerDisplayOn = false;

            IDrawingSurface drawingSurface = this.GetCurrentDrawingSurface(isCurrentLayout);

            HashSet<uint> externalGroupIDs2 = new HashSet<uint>();
            HashSet<uint> targetExternalGroupIDs = new HashSet<uint>();
            if (externalIDs != null)
            {
                foreach (uint externalID in externalIDs)
                {
                    targetExternalGroupIDs.Add(externalID);
                    uint externalGroupID = this.database.ExternalReferenceSetting.GetExternalGroupID(externalID);
                    if (externalGroupIDs2.Add(externalGroupID))
                    {
                        targetExternalGroupIDs.UnionWith(this.database.ExternalReferenceSetting.GetExternalIDs(externalGroupID));
                    }
                }
            }
            if (externalGroupIDs != null)
            {
                foreach (uint externalGroupID in externalGroupIDs)
                {
                    if (externalGroupIDs2.Add(externalGroupID))
                    {
                        targetExternalGroupIDs.UnionWith(this.database.ExternalReferenceSetting.GetExternalIDs(externalGroupID));
                    }
                }
            }
            Dictionary<uint, UInt32Counter> entityCountDictionary = this.GetEntityCountDictionary(targetExternalGroupIDs);

            uint[] ids = externalGroupIDs2.ToArray();
            for (int index = 0; index < ids.Length; index++)
            {
                uint externalGroupID = ids[index];
                int state = this.GetExternalGroupSearchState(drawingSurface, externalGroupID, entityCountDictionary, false);
                if (state == MaskStateNoState)
                {
                    state = (search) ? MaskStateSome : MaskStateDisable;
                }
                // Some or Irregular switches the group's search on; All and Disable switch it off.
                bool groupSearch = (state == MaskStateSome) || (state == MaskStateIrregular);
                if (groupSearch)
                {
                    if (!this.database.ExternalGroupMask.get_Search(externalGroupID))
                    {
                        foreach (Layout layout in this.database.Layouts.Values)
                        {
                            layout.ExternalGroupMask.set_Search(externalGroupID, false);
                            this.database.AddSaveTemporaryID(layout.ID);
                        }
                        foreach (Viewport viewport in this.database.Viewports.Values)
                        {
                            viewport.ExternalGroupMask.set_Search(externalGroupID, false);
                            this.database.AddSaveTemporaryID(viewport.ID);
                        }
                        this.database.ExternalGroupMask.set_Search(externalGroupID, true);
                        isTargetedViewportLayerDisplayOn = true;
                    }

                    if (isCurrentLayout)
                    {
                        Layout layout = (Layout)drawingSurface;
                        layout.ExternalGroupMask.set_Search(externalGroupID, groupSearch);
                        this.database.AddSaveTemporaryID(layout.ID);
                        foreach (Viewport viewport in layout.ViewportList.List)
                        {
                            viewport.ExternalGroupMask.set_Search(externalGroupID, groupSearch);
                            this.database.AddSaveTemporaryID(viewport.ID);
                        }
                    }
                    else
                    {
                        Viewport viewport = (Viewport)drawingSurface;
                        Layout layout = viewport.Layout;
                        // A group unsearchable in the parent layout is cleared in every viewport
                        // of the database, then enabled on that layout alone.
                        if ((layout != null) && (!layout.ExternalGroupMask.get_Search(externalGroupID)))
                        {
                            foreach (Viewport checkViewport in this.database.Viewports.Values)
                            {
                                checkViewport.ExternalGroupMask.set_Search(externalGroupID, false);
                                this.database.AddSaveTemporaryID(checkViewport.ID);
                            }
                            viewport.Layout.ExternalGroupMask.set_Search(externalGroupID, true);
                            this.database.AddSaveTemporaryID(viewport.Layout.ID);
                        }
                        viewport.ExternalGroupMask.set_Search(externalGroupID, groupSearch);
                        this.database.AddSaveTemporaryID(viewport.ID);
                    }
                }
                else
                {
                    if (isCurrentLayout)
                    {
                        Layout layout = (Layout)drawingSurface;
                        layout.ExternalGroupMask.set_Search(externalGroupID, groupSearch);
                        this.database.AddSaveTemporaryID(layout.ID);
                        foreach (Viewport viewport in layout.ViewportList.List)
                        {
                            viewport.ExternalGroupMask.set_Search(externalGroupID, groupSearch);
                            this.database.AddSaveTemporaryID(viewport.ID);
                        }
                    }
                    else
                    {
                        Viewport viewport = (Viewport)drawingSurface;
                        viewport.ExternalGroupMask.set_Search(externalGroupID, groupSearch);
                        this.database.AddSaveTemporaryID(viewport.ID);
                    }
                }

                states[externalGroupID] = state;
            }
            if (isTargetedViewportLayerDisplayOn)
            {
                DbEntity mask = database.FindEntity(typeof(ValleLia.Entities.Drawing.LayerMask));
                if (mask != null)
                {
                    this.database.AddSaveTemporaryID(mask.ID);
                }
            }

            GC.KeepAlive(this);
            return states;
        }

        /// <summary>
        /// Reads the expanded folder names saved for a tab. Keys are built as
        /// LayersSettingDialog.&lt;tab&gt;.Expand.Count and
        /// LayersSettingDialog.&lt;tab&gt;.Expand.&lt;n&gt;; for tab 4 the first name is under
        /// LayersSettingDialog.4.Expand.0. Duplicate names are returned once.
        /// </summary>
        private StringCollection GetExpandNames(int tabIndex)
        {
            const string Getting = ".Expand.";
            StringCollection expandNames = new StringCollection();
            string settingHead = "LayersSettingDialog.";
            string countName = settingHead + tabIndex + Getting + "Count";
            int count = this.database.Settings.get_Int32(countName);
            for (int index = 0; index < count; index++)
            {
                string nameName = settingHead + tabIndex + Getting + index.ToString();
                string name = this.database.Settings.get_String(nameName);
                // Skipping repeats keeps one entry per folder name, even if the stored list holds
                // a name twice.
                if (!expandNames.Contains(name))
                {
                    expandNames.Add(name);
                }
            }
            GC.KeepAlive(this);
            return expandNames;
        }

        /// <summary>
        /// Writes the count first, then the names at indices 0 to Count-1. Entries above the new
        /// count stay in the settings but are never read, because reading stops at the stored
        /// count.
        /// </summary>
        private void SetExpandNames(int tabIndex, StringCollection names)
        {
            const string Setting = ".Expand.";
            string settingHead = "LayersSettingDialog.";
            string countName = settingHead + tabIndex + Setting + "Count";
            this.database.Settings.set_Int32(countName, names.Count);
            int index = 0;
            foreach (string name in names)
            {
                string nameName = settingHead + tabIndex + Setting + index.ToString();
                this.database.Settings.set_String(nameName, name);
                index++;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A read, modify, write of the whole list: adding a name that is already present or
        /// removing one that is absent still rewrites the same list.
        /// </summary>
        private void SaveExpand(int tabIndex, string name, bool expand)
        {
            StringCollection expandNames = this.GetExpandNames(tabIndex);
            if (expand)
            {
                if (!expandNames.Contains(name))
                {
                    expandNames.Add(name);
                }
            }
            else if (expandNames.Contains(name))
            {
                expandNames.Remove(name);
            }
            this.SetExpandNames(tabIndex, expandNames);
        }

        /// <summary>
        /// Maps 0 to 2 to themselves, 3 to 5 to TabIndexAirConditioning, 6 to 9 to
        /// TabIndexSanitation and 10 to TabIndexElectric. Anything else gives -1. Example: division
        /// 8 gives tab 5.
        /// </summary>
        private int DivisionNumberToTabIndex(int divisionNumber)
        {
            int tabIndex = -1;
            if ((divisionNumber >= 0) && (divisionNumber <= DivisionLastLayerCategory))
            {
                tabIndex = divisionNumber;
            }
            else if ((divisionNumber >= DivisionAirConditioning) && (divisionNumber <= DivisionAirConditioningDuct))
            {
                tabIndex = TabIndexAirConditioning;
            }
            else if ((divisionNumber >= DivisionSanitation) && (divisionNumber <= DivisionHouseGas))
            {
                tabIndex = TabIndexSanitation;
            }
            else if (divisionNumber == DivisionElectric)
            {
                tabIndex = TabIndexElectric;
            }

            GC.KeepAlive(this);
            return tabIndex;
        }

        /// <summary>
        /// ID 0 stands for the all-external tab. Other IDs are searched in load order, so the
        /// database at position 2 gives tab 10. An ID that is not loaded gives -1.
        /// </summary>
        private int ExternalIDToTabIndex(uint externalID)
        {
            if (externalID == 0)
            {
                return TabIndexAllExternal;
            }

            int tabIndex = -1;
            for (int index = 0; index < this.database.ExternalReferenceDatabases.Count; index++)
            {
                if (this.database.ExternalReferenceDatabases.get_Item(index).SettingItem.ID == externalID)
                {
                    tabIndex = index + TabIndexFirstExternal;
                    break;
                }
            }

            GC.KeepAlive(this);
            return tabIndex;
        }

        /// <summary>
        /// Shows the information dialog unless the not-show parameter is set. IsNext is set to
        /// false before showing, and whatever the dialog leaves in it is stored as the not-show
        /// flag. The dialog is therefore shown again next time unless it sets IsNext to true.
        /// </summary>
        private void ShowInfomationMessageDialog(ValleLia.Commands.Drawing.LayersSettingDialog.LayersSettingInformationMessagePattern messagePattern)
        {
            const string InfomationMessageDialogSettingName = "Cmd.Drawing.LayoutSettingInformationDialog.NotShow";
            bool notShow = Application.Parameters.GetBoolean(InfomationMessageDialogSettingName, false);
            if (notShow)
            {
                GC.KeepAlive(this);
                return;
            }
            ValleLia.Commands.Drawing.LayersSettingInformationDialog dialog = new ValleLia.Commands.Drawing.LayersSettingInformationDialog();
            dialog.IsNext = false;
            dialog.SetInformation(messagePattern);
            Application.ModalDialog.Show(dialog);
            Application.Parameters.set_Boolean(InfomationMessageDialogSettingName, dialog.IsNext);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Host counts come from GetEntityCountEveryLayer, and external ones from
        /// GetModelEntityCountEveryLayer on the reference's database. An unloaded reference gives
        /// an empty counter, so its aggregate states come out as MaskStateNoState.
        /// </summary>
        private UInt32Counter GetEntityCount(uint externalID)
        {
            if (externalID == 0)
            {
                UInt32Counter counter = Command.GetEntityCountEveryLayer(this.database);
                GC.KeepAlive(this);
                return counter;
            }

            ExternalReferenceDatabases.Item item = this.database.ExternalReferenceDatabases.Find(externalID);
            if (item == null)
            {
                GC.KeepAlive(this);
                return new UInt32Counter();
            }

            UInt32Counter newCounter = Command.GetModelEntityCountEveryLayer(item.Database);
            GC.KeepAlive(this);
            return newCounter;
        }

        /// <summary>
        /// Builds one counter per external ID. Dictionary.Add throws ArgumentException on a
        /// repeated ID; the HashSet inputs used by the group updates cannot repeat one.
        /// </summary>
        private Dictionary<uint, UInt32Counter> GetEntityCountDictionary(IEnumerable<uint> externalIDs)
        {
            Dictionary<uint, UInt32Counter> countDictionary = new Dictionary<uint, UInt32Counter>();
            foreach (uint externalID in externalIDs)
            {
                countDictionary.Add(externalID, this.GetEntityCount(externalID));
            }

            GC.KeepAlive(this);
            return countDictionary;
        }

        /// <summary>
        /// Creates a comparer for the tab and supplies only the data it reports needing. Purpose
        /// categories are reused from the caller when given, and the purpose entities are looked up
        /// only if neither was passed. Likewise, a passed entity count avoids recounting. Example:
        /// GetItemsOfAllGroup passes null purpose data, so a comparer that needs categories
        /// triggers FindEntities here.
        /// </summary>
        private LayerComparer GetLayerComparer(int tabIndex, DbEntities purposeEntitiies, Dictionary<uint, string> purposeCategories, UInt32Counter entityCount)
        {
            LayerComparer comparer = new LayerComparer(tabIndex);

            if (comparer.IsNeedPurposeCategories())
            {
                if (purposeCategories == null)
                {
                    if (purposeEntitiies == null)
                    {
                        purposeEntitiies = this.database.FindEntities(typeof(Purpose));
                    }
                    purposeCategories = Command.GetPurposeCategories(purposeEntitiies);
                }

                comparer.PurposeCategories = purposeCategories;
            }

            if (comparer.IsNeedPurposeOrder())
            {
                comparer.PurposeOrder = Command.GetPurposeOrders(this.database);
            }

            if (comparer.IsNeedPartsSubSetOrder())
            {
                comparer.PartsSubSetOrder = Command.GetPartsSubSetOrders(this.database);
            }

            // A passed count is reused; only a null count makes the host counts be computed here.
            if (comparer.IsNeedLayerCounts())
            {
                if (entityCount == null)
                {
                    entityCount = Command.GetEntityCountEveryLayer(this.database);
                }

                comparer.LayerCounts = entityCount;
            }

            if (comparer.IsNeedLayerGroup())
            {
                comparer.LayerGroup = Command.GetLayerGroups(this.database);
            }

            GC.KeepAlive(this);
            return comparer;
        }

        /// <summary>
        /// Delegates to Command.GetLayerComparerOfExternal, which receives the external database
        /// and its counts rather than the host's.
        /// </summary>
        private LayerComparer GetLayerComparerOfExternal(int tabIndex, Database externalDatabase, UInt32Counter entityCount)
        {
            LayerComparer comparer = Command.GetLayerComparerOfExternal(tabIndex, externalDatabase, entityCount);
            GC.KeepAlive(this);
            return comparer;
        }

        /// <summary>
        /// Culture-sensitive comparison of item names through string.Compare; a null name sorts
        /// before any string.
        /// </summary>
        private int CompareItemName(Item item1, Item item2)
        {
            int returnValue = string.Compare(item1.Name, item2.Name);
            GC.KeepAlive(this);
            return returnValue;
        }
    }
}
