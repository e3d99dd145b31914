/*
 * Fills the dialog from the drawing and writes its result back. InitializeMember must run first,
 * because it creates every collection and the tab settings. SetLayer and AddExternalItem then add
 * layer items, and SetAllMask comes before AddLayout, because AddLayout hangs tab groups under the
 * first tree node and allMask. SetActiveMask may then choose the starting mask. Layout and
 * viewport masks are edited as clones, with maskSources mapping each clone to its original.
 * UpdateEntities copies the clones into the originals and writes the layer items to the database
 * layers. The caller then reads ReplaceIDs, DeleteIDs and UpdatePurposeIDs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    // What the LayersSetting command calls to fill the dialog (layers, external references,
    // masks of the layouts and viewports) and to read its result back.
    public partial class LayersSettingDialog
    {
        // Original masks of each mask item, written back by UpdateEntities.
        class MaskSource
        {
            public ValleLia.Drawing.Mask Mask;
            public ValleLia.Drawing.ExternalMask ExternalMask;
            public ValleLia.Drawing.Mask ExternalGroupMask;
        }

        /// <summary>
        /// Filled only by CreateMaskItem. Tab-group masks made with a plain new MaskItem have no
        /// entry and are never written back.
        /// </summary>
        Dictionary<MaskItem, MaskSource> maskSources = null;

        /// <summary>
        /// Replaces all state with empty collections, so it must run before any other setup call. A
        /// second call discards everything added before it.
        /// </summary>
        public void InitializeMember()
        {
            externalItems = new Dictionary<uint, ExternalItem>();
            externalGroups = new Dictionary<string, ExternalGroupItem>();
            layerItems = new List<LayerItem>();
            rootFolder = new FolderItem(this);
            rootFolder.Name = "";
            externalRootFolder = new FolderItem(this);
            externalRootFolder.Name = "";
            allMask = new MaskItem();
            layoutTabGroupMasks = new List<MaskItem>();
            layoutMasks = new List<MaskItem>();
            viewMasks = new List<MaskItem>();
            layoutTabGroupFloorMasks = new List<LayoutTabGroupFloorMaskItem>();
            layoutFloorMasks = new List<LayoutFloorMaskItem>();
            viewFloorMasks = new List<ViewportFloorMaskItem>();
            maskSources = new Dictionary<MaskItem, MaskSource>();
            replaceIDs = new UInt32Dictionary();
            deleteIDs = new UInt32Collection();
            updatePurposeIDs = new UInt32Collection();
            columnMaxWidths = new Dictionary<int, int>();
            // The default folder key. The group tab and the reference tab are given their own key
            // in InitializeTabSettings.
            folderKey1 = "ファイル名";
            copyMask = null;
            activeMask = null;
            InitializeTabSettings();
        }

        // The tabs follow the radio buttons: general, architecture, facility, group, air
        // conditioning, sanitary, electric, and all external references.
        void InitializeTabSettings()
        {
            tabSettings = new List<TabSetting>();
            // Creates AllExternalTabIndex + 1 settings, one for each index from 0 up to the
            // reference tab.
            for (int i = 0; i <= AllExternalTabIndex; i++)
            {
                tabSettings.Add(new TabSetting());
            }
            tabSettings[0].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.General);
            tabSettings[1].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Architecture);
            tabSettings[2].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);
            // The group tab folders by group and takes all three categories.
            tabSettings[GroupTabIndex].FolderKey = "グループ";
            tabSettings[GroupTabIndex].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.General);
            tabSettings[GroupTabIndex].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);
            tabSettings[GroupTabIndex].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Architecture);
            // Tabs 4 to 6 share the Facility category and differ only by the divisions they list.
            tabSettings[4].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);
            tabSettings[4].Divisions.Add("空調－配管");
            tabSettings[4].Divisions.Add("空調－ダクト");
            tabSettings[5].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);
            tabSettings[5].Divisions.Add("衛生－給排水");
            tabSettings[5].Divisions.Add("衛生－消火");
            tabSettings[5].Divisions.Add("衛生－ガス");
            tabSettings[6].Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);
            tabSettings[6].Divisions.Add("電気");
            // The reference tab starts on all references. The combo box handler can later narrow
            // it to one.
            TabSetting external = tabSettings[AllExternalTabIndex];
            external.AllExternal = true;
            external.FolderKey = "グループ";
            external.Categories.Add(ValleLia.Drawing.Layer.LayerCategory.General);
            external.Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Facility);
            external.Categories.Add(ValleLia.Drawing.Layer.LayerCategory.Architecture);
        }

        public LayerGroups LayerGroups
        {
            get { return layerGroups; }
            set { layerGroups = value; }
        }

        public UInt32Dictionary ReplaceIDs
        {
            get { return replaceIDs; }
        }

        public UInt32Collection DeleteIDs
        {
            get { return deleteIDs; }
        }

        public UInt32Collection UpdatePurposeIDs
        {
            get { return updatePurposeIDs; }
        }

        public bool SelectLayerEntity
        {
            get { return selectLayerEntity; }
        }

        public bool UpdatedDrawEntityByLayerThumbnail
        {
            get { return updatedDrawEntityByLayerThumbnail; }
        }

        // Entities of a merged layer go to the layer it was merged into; an earlier mapping to
        // the merged layer is pointed on as well.
        void SetReplaceID(uint id, uint newID)
        {
            // The keys are copied first so that values can be rewritten while looping. Example:
            // with {5→7}, SetReplaceID(7, 9) gives {5→9, 7→9}, so no entry is left pointing at the
            // merged layer.
            List<uint> keys = new List<uint>(replaceIDs.Keys);
            foreach (uint key in keys)
            {
                if (replaceIDs[key] == id)
                {
                    replaceIDs[key] = newID;
                }
            }
            replaceIDs[id] = newID;
        }

        public void AddExternalGroup(uint id, string name)
        {
            ExternalGroupItem item = new ExternalGroupItem();
            item.ID = id;
            item.Name = name;
            // Groups are keyed by name, with null treated as empty. A second group of the same
            // name replaces the first.
            externalGroups[name ?? ""] = item;
        }

        public void AddExternalItem(uint id, string name, string groupName, Layers layers, LayerGroups layerGroups, PatternsEx patterns, UInt32Counter entityCounter, List<Purpose> purposes, Dictionary<uint, Purpose> purposesDic, Dictionary<uint, PartsSubSet> partsSubSetDic, PartsSubSetOrder partsSubSetOrder, ValleLia.Drawing.Mask referenceViewportMask)
        {
            ExternalItem externalItem = new ExternalItem();
            externalItem.ID = id;
            externalItem.Name = name;
            externalItem.GroupName = groupName;
            externalItem.Layers = layers;
            externalItem.LayerGroups = layerGroups;
            externalItem.Patterns = patterns;
            externalItem.EntityCounter = entityCounter;
            externalItem.Purposes = purposes;
            externalItem.PurposesDic = purposesDic;
            externalItem.PartsSubSetDic = partsSubSetDic;
            externalItem.PartsSubSetOrder = partsSubSetOrder;
            externalItem.ReferenceViewportMask = referenceViewportMask;
            // An item with the same ID replaces the earlier one. The reference's layers are then
            // added with the reference ID as their ExternalID.
            externalItems[id] = externalItem;
            foreach (ValleLia.Drawing.Layer layer in layers.LayerCollection)
            {
                AddLayer(id, layer, entityCounter);
            }
        }

        public void SetFloors(string[] floors, List<string> unusedFloors)
        {
            this.floors = floors;
            List<string> used = new List<string>();
            // Example: floors {1F, 2F, RF} with unusedFloors {2F} give used {1F, RF}, and a null
            // list makes every floor used.
            foreach (string floor in floors)
            {
                if (unusedFloors == null || !unusedFloors.Contains(floor))
                {
                    used.Add(floor);
                }
            }
            this.usedFloors = used.ToArray();
        }

        public void SetLayer(Layers layers, UInt32Counter entityCounter)
        {
            // The drawing's own layers are added with ExternalID 0.
            this.layers = layers;
            this.entityCounter = entityCounter;
            foreach (ValleLia.Drawing.Layer layer in layers.LayerCollection)
            {
                AddLayer(0, layer, entityCounter);
            }
        }

        void AddLayer(uint externalID, ValleLia.Drawing.Layer layer, UInt32Counter entityCounter)
        {
            // With no counter the entity count is 0.
            int entityCount = entityCounter != null ? entityCounter.GetCount(layer.ID) : 0;
            LayerItem layerItem = AddLayerItem(externalID, layer.ID, layer.Name, layer.PenColor, layer.PenWidth, layer.PenPattern, layer.SinglePenWidth, layer.SinglePenPattern, layer.CGColor, layer.PurposeID, layer.PartsSubSetID, layer.GroupName, entityCount, layer.Category, layer.Filename, layer.SearchPoint, layer.HideOfCreateLayout, layer.UseNotSearchColor, layer.NotSearchColor);
            layerItems.Add(layerItem);
        }

        MaskItem CreateMaskItem(string name, ValleLia.Drawing.Mask mask, ValleLia.Drawing.ExternalMask externalMask, ValleLia.Drawing.Mask externalGroupMask)
        {
            // The dialog edits copies; UpdateEntities writes them back on OK.
            MaskItem maskItem = new MaskItem(mask.Clone(), externalMask.Clone(), externalGroupMask.Clone());
            maskItem.Name = name;
            MaskSource source = new MaskSource();
            source.Mask = mask;
            source.ExternalMask = externalMask;
            source.ExternalGroupMask = externalGroupMask;
            // The item itself is the key, so each mask item maps to exactly one set of originals.
            maskSources[maskItem] = source;
            return maskItem;
        }

        public void SetAllMask(ValleLia.Drawing.Mask layerMask, ValleLia.Drawing.ExternalMask externalLayerMask, ValleLia.Drawing.Mask externalGroupMask)
        {
            // The all mask's node is added as the first root node, and AddLayout looks for it at
            // Nodes[0].
            allMask = CreateMaskItem("全体", layerMask, externalLayerMask, externalGroupMask);
            TreeNode node = treeViewMask.Nodes.Add("全体");
            node.ImageIndex = node.SelectedImageIndex = 0;
            // The dialog opens on the all mask unless a layout or viewport is made active.
            allFloorMask = new AllFloorMaskItem();
            // Checked is true so that the all mask starts out as the only selected mask.
            node.Tag = new TreeNodeTag { Mask = allMask, FloorMask = allFloorMask, Checked = true };
            activeMask = allMask;
            selectedMasks.Clear();
            selectedMasks.Add(allMask);
        }

        // A layout goes under its tab group's node (made on first use), its viewports under it.
        public void AddLayout(Layout layout)
        {
            // If SetAllMask has not run yet, a bare root node without a tag is made.
            TreeNode allNode = treeViewMask.Nodes.Count > 0 ? treeViewMask.Nodes[0] : treeViewMask.Nodes.Add("全体");
            string groupName = layout.TabGroup ?? "";
            MaskItem groupMask = null;
            TreeNode groupNode = null;
            // The tab group node is found by LayoutGroupName among the root's children. A null
            // TabGroup counts as empty, so all layouts without a group share one node.
            foreach (TreeNode node in allNode.Nodes)
            {
                TreeNodeTag tag = node.Tag as TreeNodeTag;
                if (tag != null && tag.Mask != null && tag.Mask.LayoutGroupName == groupName)
                {
                    groupMask = tag.Mask;
                    groupNode = node;
                    break;
                }
            }
            if (groupMask == null)
            {
                // A tab group keeps no mask of its own in the drawing; its mask lives in the dialog.
                groupMask = new MaskItem();
                groupMask.Name = groupName;
                groupMask.LayoutGroupName = groupName;
                groupMask.Parent = allMask;
                layoutTabGroupMasks.Add(groupMask);
                groupNode = allNode.Nodes.Add(groupName);
                groupNode.ImageIndex = groupNode.SelectedImageIndex = 1;
                groupNode.Tag = new TreeNodeTag { Mask = groupMask, FloorMask = NewLayoutTabGroupFloorMask() };
            }
            // The floor masks follow the same tree: a viewport's floor mask is its own, the
            // layout's and tab group's ones gather those below them.
            LayoutTabGroupFloorMaskItem groupFloorMask = ((TreeNodeTag)groupNode.Tag).FloorMask as LayoutTabGroupFloorMaskItem;
            LayoutFloorMaskItem layoutFloorMask = new LayoutFloorMaskItem(layout.ID);
            layoutFloorMasks.Add(layoutFloorMask);
            // The layout floor mask is linked under its tab group only when the group node carries
            // a tab-group floor mask.
            if (groupFloorMask != null)
            {
                groupFloorMask.Add(layoutFloorMask);
            }

            MaskItem layoutMask = CreateMaskItem(layout.Name, layout.LayerMask, layout.ExternalLayerMask, layout.ExternalGroupMask);
            layoutMask.ID = layout.ID;
            layoutMask.LayoutName = layout.Name;
            layoutMask.LayoutGroupName = groupName;
            layoutMask.Parent = groupMask;
            // Only layout and viewport masks get a PrintDesignItem. The grid menu's edit rule for
            // reference rows depends on this.
            layoutMask.PrintDesignItem = new PrintDesignItem(layout.LayerPrintDesigns, layout.ExternalLayerPrintDesigns);
            layoutMasks.Add(layoutMask);
            TreeNode layoutNode = groupNode.Nodes.Add(layout.Name);
            // Image indexes follow the depth of the tree: 0 for all, 1 for tab group, 2 for
            // layout, 3 for viewport.
            layoutNode.ImageIndex = layoutNode.SelectedImageIndex = 2;
            layoutNode.Tag = new TreeNodeTag { Mask = layoutMask, FloorMask = layoutFloorMask };

            if (layout.ViewportList != null)
            {
                for (int i = 0; i < layout.ViewportList.Count; i++)
                {
                    Viewport viewport = layout.ViewportList[i];
                    MaskItem viewMask = CreateMaskItem(viewport.Name, viewport.LayerMask, viewport.ExternalLayerMask, viewport.ExternalGroupMask);
                    viewMask.ID = viewport.ID;
                    viewMask.LayoutName = layout.Name;
                    viewMask.LayoutGroupName = groupName;
                    viewMask.Parent = layoutMask;
                    viewMask.PrintDesignItem = new PrintDesignItem(viewport.LayerPrintDesigns, viewport.ExternalLayerPrintDesigns);
                    viewMasks.Add(viewMask);
                    TreeNode viewNode = layoutNode.Nodes.Add(viewport.Name);
                    viewNode.ImageIndex = viewNode.SelectedImageIndex = 3;
                    // Each viewport's floor mask wraps its own floor masks and is also added under
                    // the layout's floor mask.
                    ViewportFloorMaskItem viewFloorMask = new ViewportFloorMaskItem(viewport.ID, viewport.FloorMask, viewport.ExternalFloorMask, viewport.ExternalGroupFloorMask);
                    viewFloorMasks.Add(viewFloorMask);
                    layoutFloorMask.Add(viewFloorMask);
                    viewNode.Tag = new TreeNodeTag { Mask = viewMask, FloorMask = viewFloorMask };
                }
            }
        }

        LayoutTabGroupFloorMaskItem NewLayoutTabGroupFloorMask()
        {
            // The new mask is always listed, but is linked under allFloorMask only when SetAllMask
            // has already created it.
            LayoutTabGroupFloorMaskItem floorMask = new LayoutTabGroupFloorMaskItem();
            layoutTabGroupFloorMasks.Add(floorMask);
            if (allFloorMask != null)
            {
                allFloorMask.Add(floorMask);
            }
            return floorMask;
        }

        // Selects the layout or viewport mask of that ID, as the one the dialog opens on.
        public void SetActiveMask(uint id)
        {
            // Viewports are searched before layouts, so a viewport wins if the two share an ID. An
            // unknown ID changes nothing.
            MaskItem found = null;
            foreach (MaskItem maskItem in viewMasks)
            {
                if (maskItem.ID == id)
                {
                    found = maskItem;
                    break;
                }
            }
            if (found == null)
            {
                foreach (MaskItem maskItem in layoutMasks)
                {
                    if (maskItem.ID == id)
                    {
                        found = maskItem;
                        break;
                    }
                }
            }
            if (found == null)
            {
                return;
            }
            activeMask = found;
            selectedMasks.Clear();
            selectedMasks.Add(found);
            // Every check mark is cleared before the found node is checked, so exactly one mask
            // starts selected.
            ClearTreeNodeChecked(treeViewMask.Nodes);
            CheckMaskNode(treeViewMask.Nodes, found);
        }

        // Checks and selects the tree node of the mask.
        void CheckMaskNode(TreeNodeCollection nodes, MaskItem maskItem)
        {
            // Searches depth first and checks and selects the first node whose tag holds the mask.
            foreach (TreeNode node in nodes)
            {
                TreeNodeTag tag = node.Tag as TreeNodeTag;
                if (tag != null && tag.Mask == maskItem)
                {
                    tag.Checked = true;
                    treeViewMask.SelectedNode = node;
                    return;
                }
                CheckMaskNode(node.Nodes, maskItem);
            }
        }

        // Writes the edited masks and the edited layers back to the drawing.
        public void UpdateEntities()
        {
            // Each clone is compared with its original, and any difference sets IsSetDirty.
            foreach (KeyValuePair<MaskItem, MaskSource> pair in maskSources)
            {
                // A changed mask marks the drawing as changed.
                if (!pair.Value.Mask.Equals(pair.Key.Mask) || !ValleLia.Drawing.ExternalMask.Equals(pair.Value.ExternalMask, pair.Key.ExternalMask) || !pair.Value.ExternalGroupMask.Equals(pair.Key.ExternalGroupMask))
                {
                    IsSetDirty = true;
                }
                // The originals are cleared and filled in place, so the layouts and viewports that
                // hold them see the edits without their masks being replaced.
                pair.Value.Mask.Clear();
                pair.Value.Mask.Or(pair.Key.Mask);
                pair.Value.ExternalMask.Clear();
                pair.Key.ExternalMask.CopyTo(pair.Value.ExternalMask);
                pair.Value.ExternalGroupMask.Clear();
                pair.Value.ExternalGroupMask.Or(pair.Key.ExternalGroupMask);
            }
            // Without a Command only the masks are written back.
            if (Command == null)
            {
                return;
            }
            foreach (LayerItem layerItem in layerItems)
            {
                // Reference layers and layers marked for deletion are left alone.
                if (layerItem.ExternalID != 0 || deleteIDs.Contains(layerItem.ID))
                {
                    continue;
                }
                // An ID that does not resolve to a layer entity is skipped.
                ValleLia.Entities.Drawing.Layer layer = Command.Database.FindEntity(layerItem.ID) as ValleLia.Entities.Drawing.Layer;
                if (layer == null)
                {
                    continue;
                }
                // A changed purpose is recorded once per layer for the caller to act on.
                if (layer.PurposeID != layerItem.PurposeID && !updatePurposeIDs.Contains(layer.ID))
                {
                    updatePurposeIDs.Add(layer.ID);
                }
                layer.Name = layerItem.Name;
                layer.Filename = layerItem.Filename;
                // A layer with no group reads as "グループ未設定"; it is only written when changed.
                if (layer.GroupName != layerItem.GroupName)
                {
                    layer.GroupName = layerItem.GroupName;
                }
                layer.PenColor = layerItem.PenColor;
                layer.PenWidth = layerItem.PenWidth;
                layer.PenPattern = layerItem.PenPattern;
                layer.SinglePenWidth = layerItem.SinglePenWidth;
                layer.SinglePenPattern = layerItem.SinglePenPattern;
                layer.CGColor = layerItem.CGColor;
                layer.PurposeID = layerItem.PurposeID;
                layer.PartsSubSetID = layerItem.PartsSubSetID;
                layer.Category = layerItem.Category;
                layer.SearchPoint = layerItem.SearchPoint;
                layer.HideOfCreateLayout = layerItem.HideOfCreateLayout;
                layer.UseNotSearchColor = layerItem.UseNotSearchColor;
                layer.NotSearchColor = layerItem.NotSearchColor;
            }
        }
    }
}
