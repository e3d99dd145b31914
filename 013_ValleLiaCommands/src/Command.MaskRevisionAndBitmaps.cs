/*
 * Keeps the floor and layer masks for external references in step with the referenced drawing's
 * current layers, fills in route layers' purpose and pen style from the entities on them,
 * recomputes single lines, re-registers entities with their containers, extends a selection with
 * neighbouring route elements, and renders capture, icon and preview bitmaps. The members share
 * the `database` and `document` fields of the command. Remapping works through a dictionary from
 * each saved layer ID to its current ID, built by matching layer names. Layers that match no saved
 * ID take their flags from a used layer in the same group, or otherwise from the group-level mask.
 * Every bitmap request ends in a database or document render call, and the preview paths
 * temporarily change the curve division maximum during that call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Layer = ValleLia.Drawing.Layer;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region プロテクトメソッド

        /// <summary>
        /// 外部マスクの初期化
        /// </summary>
        private void InitExternalFloorMask(ExternalReferenceDatabases.Item item, bool rebroFile, UInt32Counter counter)
        {
            // For every viewport, fills the reference's floor mask from scratch: each used layer
            // of the reference gets, for each floor of this drawing, the display flag that the
            // viewport's group-level floor mask holds for the reference's group.
            ExternalReferenceSetting externalSetting = database.ExternalReferenceSetting;
            GC.KeepAlive(this);
            ExternalReferenceSetting.GroupItem group = externalSetting.FindGroup(item.SettingItem.GroupName);
            // A reference whose group name matches no group is keyed under group ID 0.
            uint groupID = group?.ID ?? 0;
            uint groupKey = groupID;
            Viewports viewports = database.Viewports;
            GC.KeepAlive(this);
            foreach (Viewport viewport in viewports.Values)
            {
                uint externalWindowID = item.SettingItem.ID;
                // GetMask is used here without a null check, whereas the revise methods null-check
                // FindMask, so it is relied on to return a mask to write into.
                FloorMask externalFloorMask = viewport.ExternalFloorMask.GetMask(externalWindowID);
                foreach (Layer layer in item.Database.Layers.LayerCollection)
                {
                    // Only layers with a positive count in counter, that is layers some entity
                    // uses, receive floor flags; layers with a count of zero are left untouched.
                    if (0 < counter.GetCount(layer.ID))
                    {
                        string floorName;
                        FloorHeightSetting.FloorData floorData;
                        FloorHeightSetting floorHeightSetting = database.FloorHeightSetting;
                        GC.KeepAlive(this);
                        foreach (FloorHeightSetting.FloorData item1 in floorHeightSetting)
                        {
                            floorData = item1;
                            floorName = floorData.Name;
                            {
                                uint layerID = layer.ID;
                                bool isDisplay;
                                // Every used layer gets the same value per floor, so after this
                                // loop the per-layer mask simply mirrors the group's floor flag
                                // for each floor.
                                isDisplay = viewport.ExternalGroupFloorMask.IsDisplay(groupKey, floorName);
                                externalFloorMask.SetDisplay(layerID, floorName, isDisplay);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外部マスクの修正
        /// </summary>
        private void ReviseExternalFloorMask(ExternalReferenceDatabases.Item item, bool rebroFile, UInt32Counter counter)
        {
            // Brings the reference's saved floor masks up to date after its layer IDs have
            // changed. Saved flags are moved to the current IDs by layer name; then each newly
            // appearing, used layer takes its per-floor flag from used siblings in its layer
            // group, or from the group floor mask.
            ExternalReferenceSetting externalSetting = database.ExternalReferenceSetting;
            GC.KeepAlive(this);
            ExternalReferenceSetting.GroupItem group = externalSetting.FindGroup(item.SettingItem.GroupName);
            uint groupID = group?.ID ?? 0;
            NameToIdConverter converter = item.Database.Layers.GetLayerNameToLayerIdConverter(rebroFile);

            // Maps saved layer ID to current layer ID through the layer name. Example: saved names
            // {5:"A", 7:"B"} and current layers {"A":12, "C":13} give {5:12}; "B" no longer
            // exists, so ID 7 has no entry.
            Dictionary<uint, uint> idConverter = new Dictionary<uint, uint>();
            {
                Dictionary<uint, string> layerNames = item.SettingItem.LayerNames;
                // With no saved names, idConverter stays empty, so every current layer is treated
                // as added in the next step.
                if (layerNames != null)
                {
                    foreach (var pair in layerNames)
                    {
                        uint newID = default;
                        if (converter.TryGetValue(pair.Value, out newID))
                        {
                            idConverter[pair.Key] = newID;
                        }
                    }
                }
            }

            UInt32Collection addLayerIdCollection;
            {
                addLayerIdCollection = new UInt32Collection();
                // Current IDs that no saved ID maps to are the added layers; in the example above
                // this is {13}. Except also drops duplicate IDs.
                addLayerIdCollection.AddRange(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Except(converter.Values, idConverter.Values)));
            }

            Viewports viewports = database.Viewports;
            GC.KeepAlive(this);
            foreach (Viewport viewport in viewports.Values)
            {
                uint externalWindowID = item.SettingItem.ID;
                // Only masks that already exist are remapped; FindMask can yield null for a
                // viewport that has none, which the null-conditional call skips.
                FloorMask externalFloorMask = viewport.ExternalFloorMask.FindMask(externalWindowID);
                externalFloorMask?.ReplaceIDs(idConverter);
            }
            {
                // The added layers are filled in a second pass, after every viewport's mask has
                // been remapped, so that sibling lookups read flags stored under current IDs.
                Viewports viewports2 = database.Viewports;
                GC.KeepAlive(this);
                foreach (Viewport viewport in viewports2.Values)
                {
                    uint externalWindowID = item.SettingItem.ID;
                    FloorMask externalFloorMask = viewport.ExternalFloorMask.GetMask(externalWindowID);
                    foreach (uint addLayerID in addLayerIdCollection)
                    {
                        Layer addLayer;
                        // An added ID whose layer can no longer be found, or that no entity uses,
                        // is skipped and gets no floor flags.
                        addLayer = item.Database.Layers.FindLayer(addLayerID);
                        if (addLayer == null)
                        {
                            continue;
                        }

                        if (0 == counter.GetCount(addLayerID))
                        {
                            continue;
                        }

                        UInt32Collection layerIdCollection;
                        // Siblings are the layers that share the added layer's group name in the
                        // reference; the added layer itself is among them.
                        layerIdCollection = item.Database.Layers.GetLayerIDs(addLayer.GroupName);
                        {
                            foreach (FloorHeightSetting.FloorData item1 in FloorHeightSetting)
                            {
                                string floorName = item1.Name;
                                bool isDisplay;
                                // This group-level floor flag is the fallback when the group has
                                // no usable sibling.
                                isDisplay = viewport.ExternalGroupFloorMask.IsDisplay(groupID, floorName);
                                // Siblings that were also added, or that are unused, are skipped.
                                // The first usable sibling replaces the fallback, and the loop
                                // stops at the first sibling that shows the floor. The flag is
                                // therefore true if any usable sibling shows the floor; for
                                // example, siblings hidden then shown give true.
                                foreach (uint checkLayerID in layerIdCollection)
                                {
                                    if (addLayerIdCollection.Contains(checkLayerID))
                                    {
                                        continue;
                                    }

                                    if (0 == counter.GetCount(checkLayerID))
                                    {
                                        continue;
                                    }

                                    isDisplay = externalFloorMask.IsDisplay(checkLayerID, floorName);
                                    if (isDisplay)
                                    {
                                        break;
                                    }
                                }
                                // When usable siblings exist but all hide the floor, isDisplay
                                // holds the last one's false, so the added layer is hidden on that
                                // floor too.
                                externalFloorMask.SetDisplay(addLayerID, floorName, isDisplay);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外部参照の図層の状態の見直し（Ver.2017未満で読み込まれた参照）
        /// <para>The layer masks of such a reference are revised as for a later one.</para>
        /// </summary>
        private void ReviseExternalLayerMaskBefor2017(ExternalReferenceDatabases.Item item, bool rebroFile, UInt32Counter counter)
        {
            ReviseExternalLayerMask(item, rebroFile, counter);
        }

        /// <summary>
        /// 外部参照の図層の状態の見直し
        /// <para>
        /// As ReviseExternalFloorMask does for floors: the layer IDs saved with the reference are
        /// remapped by layer name to the current IDs in the drawing's, each layout's and each
        /// viewport's mask of the reference; a layer added since (and used by an entity) takes the
        /// flags of the first used sibling of its layer group, or, with none, the reference's own
        /// layer state where the group's mask allows it (the rule of InitExternalLayerMask).
        /// </para>
        /// </summary>
        private void ReviseExternalLayerMask(ExternalReferenceDatabases.Item item, bool rebroFile, UInt32Counter counter)
        {
            ExternalReferenceSetting externalSetting = database.ExternalReferenceSetting;
            GC.KeepAlive(this);
            ExternalReferenceSetting.GroupItem group = externalSetting.FindGroup(item.SettingItem.GroupName);
            uint groupID = group?.ID ?? 0;
            NameToIdConverter converter = item.Database.Layers.GetLayerNameToLayerIdConverter(rebroFile);

            // Same saved-to-current ID map as in the floor revision: saved IDs whose layer name no
            // longer exists are dropped.
            Dictionary<uint, uint> idConverter = new Dictionary<uint, uint>();
            Dictionary<uint, string> layerNames = item.SettingItem.LayerNames;
            if (layerNames != null)
            {
                foreach (var pair in layerNames)
                {
                    uint newID = default;
                    if (converter.TryGetValue(pair.Value, out newID))
                    {
                        idConverter[pair.Key] = newID;
                    }
                }
            }
            UInt32Collection addLayerIdCollection = new UInt32Collection();
            // Current layer IDs that no saved ID maps to, i.e. the layers that have no saved
            // state.
            addLayerIdCollection.AddRange(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Except(converter.Values, idConverter.Values)));

            uint externalID = item.SettingItem.ID;
            // The drawing-level masks are revised first, then each layout's, then each viewport's.
            // All of them share one idConverter and one set of added IDs, and these are only read.
            ReviseExternalLayerMask(item, database.ExternalLayerMask, database.ExternalGroupMask, externalID, groupID, idConverter, addLayerIdCollection, counter);
            foreach (Layout layout in database.Layouts.Values)
            {
                ReviseExternalLayerMask(item, layout.ExternalLayerMask, layout.ExternalGroupMask, externalID, groupID, idConverter, addLayerIdCollection, counter);
            }
            foreach (Viewport viewport in database.Viewports.Values)
            {
                ReviseExternalLayerMask(item, viewport.ExternalLayerMask, viewport.ExternalGroupMask, externalID, groupID, idConverter, addLayerIdCollection, counter);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Revises one owner's mask for one reference: saved IDs are remapped, then each added
        /// layer that an entity uses gets all four flags. An owner with no external layer mask is
        /// left as it is.
        /// </summary>
        private static void ReviseExternalLayerMask(ExternalReferenceDatabases.Item item, ExternalMask externalLayerMask, Mask externalGroupMask,
            uint externalID, uint groupID, Dictionary<uint, uint> idConverter, UInt32Collection addLayerIdCollection, UInt32Counter counter)
        {
            if (externalLayerMask == null)
            {
                return;
            }
            // Remapping happens only when a mask was saved; GetMask then supplies the mask that
            // the added layers are written into.
            externalLayerMask.FindMask(externalID)?.ReplaceIDs(idConverter);
            Mask mask = externalLayerMask.GetMask(externalID);
            foreach (uint addLayerID in addLayerIdCollection)
            {
                Layer addLayer = item.Database.Layers.FindLayer(addLayerID);
                if (addLayer == null || 0 == counter.GetCount(addLayerID))
                {
                    continue;
                }
                // Zero stands for "no sibling found", so a sibling whose layer ID is 0 would be
                // treated as none.
                uint siblingID = 0;
                foreach (uint checkLayerID in item.Database.Layers.GetLayerIDs(addLayer.GroupName))
                {
                    // Added layers and unused layers can't serve as a source. Unlike the floor
                    // revision, the first usable sibling in group order is taken outright,
                    // whatever its flags.
                    if (addLayerIdCollection.Contains(checkLayerID) || 0 == counter.GetCount(checkLayerID))
                    {
                        continue;
                    }
                    siblingID = checkLayerID;
                    break;
                }
                if (siblingID != 0)
                {
                    // The display, search, print and paint flags all come from that one sibling,
                    // so the added layer starts with exactly its state.
                    mask.set_Display(addLayerID, mask.get_Display(siblingID));
                    mask.set_Search(addLayerID, mask.get_Search(siblingID));
                    mask.set_Print(addLayerID, mask.get_Print(siblingID));
                    mask.set_Paint(addLayerID, mask.get_Paint(siblingID));
                }
                else
                {
                    // `own` is the referenced drawing's own layer mask. Each flag is on only if
                    // the group mask exists, allows that flag for the group, and the layer has it
                    // on in the reference. Example: group display on but the layer hidden in the
                    // reference gives display off.
                    Mask own = item.Database.LayerMask;
                    mask.set_Display(addLayerID, externalGroupMask != null && externalGroupMask.get_Display(groupID) && own.get_Display(addLayerID));
                    mask.set_Search(addLayerID, externalGroupMask != null && externalGroupMask.get_Search(groupID) && own.get_Search(addLayerID));
                    mask.set_Print(addLayerID, externalGroupMask != null && externalGroupMask.get_Print(groupID) && own.get_Print(addLayerID));
                    mask.set_Paint(addLayerID, externalGroupMask != null && externalGroupMask.get_Paint(groupID) && own.get_Paint(addLayerID));
                }
            }
        }

        /// <summary>
        /// 管路の種類プロパティがコンテナに適用されているなら、
        /// 目的プロパティを新規作成してレイヤーに適用する。
        /// </summary>
        /// <param name="entities">新規作成した図形群</param>
        /// <param name="layers">追加したレイヤー群</param>
        protected void AddLayerPurpose(DbEntities entities, DbEntities layers)
        {
            // flag is used as a set of layer IDs already handled: only the first route entity that
            // has a purpose is considered for each layer, and later entities on that layer are
            // ignored.
            ValleLia.Entities.Drawing.Layer layer;
            Dictionary<uint, uint> flag = new Dictionary<uint, uint>();
            foreach (DbEntity dbEntity in entities.Values)
            {
                FacilityEntity tree;
                tree = dbEntity as FacilityEntity;
                if (
                    (tree != null)
                    && (tree.PurposeID != 0)
                    && tree.IsRoute()
                    && (!flag.ContainsKey(tree.LayerID))
                    )
                {
                    // The layer is looked up only among the layers passed in, so entities on
                    // layers outside that set are not changed.
                    layer = layers.Find(tree.LayerID) as ValleLia.Entities.Drawing.Layer;
                    if (layer != null)
                    {
                        // A layer that already has a purpose keeps it and its category; only a
                        // layer without one takes the entity's purpose and becomes a Sheet layer.
                        if (layer.PurposeID == 0)
                        {
                            layer.PurposeID = tree.PurposeID;
                            layer.Category = Drawing.Layer.LayerCategory.Sheet;
                        }
                        flag[tree.LayerID] = tree.LayerID;
                        uint purposeID;
                        purposeID = tree.PurposeID;
                        Purpose purpose;
                        // The purpose that is looked up is the entity's, even when the layer kept
                        // an earlier purpose of its own.
                        purpose = database.FindEntity(purposeID) as Purpose;
                        GC.KeepAlive(this);
                        if (purpose != null)
                        {
                            // Zero marks an unset pen pattern, width or subset. Only unset fields
                            // are filled from the purpose, so values already set on the layer are
                            // kept.
                            if (layer.SinglePenPattern == 0)
                            {
                                layer.SinglePenPattern = purpose.SinglePenPattern;
                            }
                            if (layer.SinglePenWidth == 0)
                            {
                                layer.SinglePenWidth = purpose.SinglePenWidth;
                            }
                            if (layer.PartsSubSetID == 0)
                            {
                                layer.PartsSubSetID = purpose.SubSetID;
                            }
                        }
                    }
                }
            }
            // The pen styles are reset only after all layer styles are filled, because
            // SingleStyleToByLayer compares each entity with its layer's now final values. Both
            // every SingleLine in the database and the new entities are covered.
            Type singleLineType;
            singleLineType = typeof(SingleLine);
            DbEntities singleLineEntities = database.FindEntities(singleLineType);
            GC.KeepAlive(this);
            SingleStyleToByLayer(layers, singleLineEntities);
            SingleStyleToByLayer(layers, entities);
        }

        /// <summary>
        /// 図形の単線種別を色々ＢＹレイヤー単線種別に変更する。
        /// </summary>
        /// <param name="layers">レイヤー群</param>
        /// <param name="entities">図形群</param>
        protected void SingleStyleToByLayer(DbEntities layers, DbEntities entities)
        {
            // Zero means "by layer". An entity value equal to its layer's value is cleared so that
            // it follows the layer from now on. Example: layer width 3 and entity width 3 gives 0;
            // entity width 5 keeps 5. Pattern and width are handled independently.
            foreach (DbEntity dbEntity in entities.Values)
            {
                FacilityEntity item = dbEntity as FacilityEntity;
                if (item != null)
                {
                    ValleLia.Entities.Drawing.Layer layer = layers.Find(item.LayerID) as ValleLia.Entities.Drawing.Layer;
                    if (layer != null)
                    {
                        if (layer.SinglePenPattern == item.SinglePenPattern)
                        {
                            item.SinglePenPattern = 0;
                        }
                        if (layer.SinglePenWidth == item.SinglePenWidth)
                        {
                            item.SinglePenWidth = 0;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 修正要素群から単線の始点・終点を計算する。
        /// </summary>
        /// <param name="entities">修正要素群</param>
        protected void SetSingleLineSetting(DbEntities entities)
        {
            // Passes every setting as changed, so every facility entity in the set has its
            // single-line length recomputed and redrawn.
            SetSingleLineSetting(entities, true, true, true, true, true);
        }

        /// <summary>
        /// 修正要素群から単線の始点・終点を計算する（変更された単線設定の項目のみ）。
        /// <para>
        /// The single-line settings (reducer and duct reducer drawing, flanges, sockets, canvases)
        /// are read by the entities as they draw: an entity whose drawing one of the changed
        /// items touches (a canvas for the canvas item, any other facility entity for the others)
        /// gets its single-line length set again and its single lines redrawn.
        /// </para>
        /// </summary>
        protected void SetSingleLineSetting(DbEntities entities, bool reducerChanged, bool ductReducerChanged, bool flangeChanged, bool socketChanged, bool canvasChanged)
        {
            bool jointChanged = reducerChanged || ductReducerChanged || flangeChanged || socketChanged;
            // A null set, or a call in which nothing changed, does no work.
            if (entities == null || !(jointChanged || canvasChanged))
            {
                return;
            }
            foreach (DbEntity dbEntity in entities.Values)
            {
                FacilityEntity item = dbEntity as FacilityEntity;
                if (item == null)
                {
                    continue;
                }
                // Canvases depend only on the canvas setting and all other facility entities only
                // on the joint settings. Example: with only canvasChanged set, only canvases are
                // redrawn.
                if (item is Canvas ? !canvasChanged : !jointChanged)
                {
                    continue;
                }
                item.SetSingleLength();
                item.RedrawSingleLine();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 入力された図形集合から
        /// 単線コンテナを生成する。
        /// バルブやフレックスは
        /// 単線コンテナに含まれない。
        /// </summary>
        /// <param name="replaceEntities">入力される図形集合</param>
        protected void SingleLineResettingContainer(DbEntities replaceEntities)
        {
            // Groups the given entities by the container they belong to. Each container found in
            // the database is then updated with OnlyAddEntity. A null or empty input, or a
            // container ID with no container in the database, changes nothing.
            Dictionary<uint, DbEntities> updateDictionary;
            if (replaceEntities != null && 0 < replaceEntities.Count)
            {
                updateDictionary = Container.GetContainerEntities(replaceEntities);
                foreach (uint containerID in updateDictionary.Keys)
                {
                    Container container;
                    container = database.FindEntity(containerID) as Container;
                    GC.KeepAlive(this);
                    container?.ReplaceContainer(updateDictionary[containerID], ContainerNode.WorkFlag.OnlyAddEntity, false);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 継手を欠損している部分を要素で補う。
        /// </summary>
        /// <param name="dbEntities">選択された要素</param>
        /// <param name="externalID">要素のプロパティ参照</param>
        protected void CheckEntities(DbEntities dbEntities, uint externalID)
        {
            // Adds to the selection the route elements (for example bends and fittings) that sit
            // next to selected duct, pipe or electric elements in a container. This keeps their
            // joints from being left out. Facility entities that aren't display primitives are
            // removed from the selection first.
            FacilityEntity entity;
            FacilityEntity next;
            ContainerNode oldNode = null;
            List<ContainerNode> nodes;
            int nodesCount;

            // The IDs to remove are collected first and removed afterwards, so the collection
            // isn't changed while its values are enumerated.
            UInt32Collection deleteKeys = new UInt32Collection();
            foreach (DbEntity dbEntity in dbEntities.Values)
            {
                FacilityEntity temp;
                temp = dbEntity as FacilityEntity;
                if (temp != null && !temp.IsDisplayPrimitive())
                {
                    deleteKeys.Add(temp.ID);
                }
            }
            foreach (uint key in deleteKeys)
            {
                dbEntities.Remove(key);
            }

            DbEntities addEntities;
            Dictionary<uint, ContainerNode> checkedDictionary;
            addEntities = new DbEntities();
            checkedDictionary = new Dictionary<uint, ContainerNode>();
            foreach (DbEntity dbEntity in dbEntities.Values)
            {
                entity = dbEntity as FacilityEntity;
                // Only selected non-route duct, pipe or electric entities that belong to a
                // container are examined.
                if (entity != null && (entity.IsDuct() || entity.IsPipe() || entity.IsElectric()) && (!entity.IsRoute() && entity.ContainerID != 0))
                {
                    oldNode = null;
                    // checkedDictionary caches every node of each container already walked, keyed
                    // by node ID. Each container is therefore walked at most once, and later
                    // entities of the same container find their node here. Where IDs repeat, the
                    // first node is kept.
                    if (!checkedDictionary.TryGetValue(entity.ID, out oldNode))
                    {
                        Container container;
                        container = entity.GetContainer();
                        if (container != null)
                        {
                            nodes = container.Nodes.GetAllNodes();
                            nodesCount = 0;
                            if (0 < nodes.Count)
                            {
                                // The do-while runs only after Count has been checked as positive,
                                // so nodes[0] exists.
                                do
                                {
                                    if (!checkedDictionary.ContainsKey(nodes[nodesCount].ID))
                                    {
                                        checkedDictionary.Add(nodes[nodesCount].ID, nodes[nodesCount]);
                                    }
                                    if (entity.ID == nodes[nodesCount].ID)
                                    {
                                        oldNode = nodes[nodesCount];
                                    }
                                    nodesCount++;
                                }
                                while (nodesCount < nodes.Count);
                            }
                        }
                    }

                    if (oldNode != null)
                    {
                        // Indices 0 through NodeCount inclusive are tried, and any index for which
                        // get_Node returns null is skipped.
                        for (int loop = 0; loop <= oldNode.NodeCount; loop++)
                        {
                            ContainerNode child = oldNode.get_Node(loop);
                            if (child == null)
                            {
                                continue;
                            }

                            uint id;
                            id = child.ID;
                            // The child is looked up in the database chosen by externalID; zero is
                            // passed when there is no external database.
                            next = database.FindEntity(externalID, id) as FacilityEntity;
                            GC.KeepAlive(this);
                            // Only children that are route entities and not display primitives are
                            // candidates for adding.
                            if (next != null && next.IsRoute() && !next.IsDisplayPrimitive())
                            {
                                ContainerNode node1;
                                node1 = oldNode;
                                ContainerNode oldNextNode;
                                oldNextNode = child.GetNodeToBranchingNodeOfOtherNodeSide(node1);
                                // If the node beyond the child, on the side away from the current
                                // node, is already selected, the child joins two selected parts
                                // and is added. The empty branch exists only to fall through to
                                // the add.
                                if (oldNextNode != null && dbEntities.Contains(oldNextNode.ID))
                                {
                                    GC.KeepAlive(this);
                                }
                                else if (!IsBendEdgeNode(externalID, child) && !IsNeighborWedgeNode(dbEntities, child))
                                {
                                    continue;
                                }
                                if (!addEntities.Contains(next.ID) && next.IsRoute())
                                {
                                    addEntities.Add(next);
                                }
                            }
                        }
                    }
                }//選択された中のパイプ又はダクトの場合
            }
            // Additions are merged only after the loop, so entities added here are not examined as
            // sources themselves.
            dbEntities.Add(addEntities);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 継手を欠損している部分を要素で補う。
        /// </summary>
        /// <param name="dbEntities">選択された要素</param>
        /// <param name="externalDatabase">要素のプロパティ参照</param>
        protected void CheckEntities(DbEntities dbEntities, Database externalDatabase)
        {
            if (externalDatabase != null)
            {
                // A null external database gives external ID 0, so the lookups use that ID.
                CheckEntities(dbEntities, externalDatabase.ExternalID);
            }
            else
            {
                CheckEntities(dbEntities, 0);
            }
        }

        /// <summary>
        /// 隣のノードが選択された要素に含まれているか調べる。
        /// </summary>
        /// <param name="dbEntities">選択された要素</param>
        /// <param name="node">現在の継手ノード</param>
        /// <param name="nodeNext">隣の継手ノード</param>
        /// <returns>中に含まれているかどうか</returns>
        bool IsSelectedNext(DbEntities dbEntities, ContainerNode node, ContainerNode nodeNext)
        {
            // True when the node reached from nodeNext on the side away from `node` is in the
            // selection; false when there is no such node.
            ContainerNode nextNode = nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node);
            if (nextNode != null && dbEntities.Contains(nextNode.ID))
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 現在の継手ノードに隣接する本体ノードがベンドノードかどうか調べる。
        /// </summary>
        /// <param name="node">現在の継手ノード</param>
        /// <returns>ベンドノードかどうか</returns>
        bool IsBendEdgeNode(uint externalID, ContainerNode node)
        {
            // Needs main nodes on both the parent side and the branch side; if either is missing
            // the result is false. The parent side is checked first, and if it is a pipe bend it
            // alone decides the result. Example: the parent side is a bend and the branch side is
            // an edge node with ID 0, giving true.
            ContainerNode nodeMain1 = node.GetMainNodeOfParentSide();
            ContainerNode nodeMain2 = node.GetMainNodeOfBranchSide();
            if (nodeMain1 != null && nodeMain2 != null)
            {
                uint id1;
                id1 = nodeMain1.ID;
                FacilityEntity temp1;
                temp1 = database.FindEntity(externalID, id1) as FacilityEntity;
                GC.KeepAlive(this);
                if (temp1 != null && temp1.IsPipeBend())
                {
                    // Besides being an edge node, the other side's main node must have ID 0.
                    if (nodeMain2.IsEdgeNode() && nodeMain2.ID == 0)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    return false;
                }

                uint id2;
                id2 = nodeMain2.ID;
                FacilityEntity temp2;
                temp2 = database.FindEntity(externalID, id2) as FacilityEntity;
                GC.KeepAlive(this);
                if (temp2 != null && temp2.IsPipeBend())
                {
                    if (nodeMain1.IsEdgeNode() && nodeMain1.ID == 0)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    return false;
                }

                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 現在の継手ノードに隣接する本体ノードがウエッジノードかどうか調べる。
        /// </summary>
        /// <param name="node">現在の継手ノード</param>
        /// <returns>ウエッジノードかどうか</returns>
        bool IsNeighborWedgeNode(DbEntities dbEntities, ContainerNode node)
        {
            // True when either main node is a wedge node with ID 0 and the node across it, on the
            // far side from `node`, is selected. Both main nodes must exist.
            ContainerNode nodeMain1 = node.GetMainNodeOfParentSide();
            ContainerNode nodeMain2 = node.GetMainNodeOfBranchSide();
            if (nodeMain1 != null && nodeMain2 != null)
            {
                if (nodeMain1.IsWedgeNode() && 0 == nodeMain1.ID)
                {
                    ContainerNode nextNodeReverse = nodeMain1.GetNodeToBranchingNodeOfOtherNodeSide(node);
                    if (nextNodeReverse != null && dbEntities.Contains(nextNodeReverse.ID))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                if (nodeMain2.IsWedgeNode() && 0 == nodeMain2.ID)
                {
                    ContainerNode nextNodeReverse = nodeMain2.GetNodeToBranchingNodeOfOtherNodeSide(node);
                    if (nextNodeReverse != null && dbEntities.Contains(nextNodeReverse.ID))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion プロテクトメソッド

        #region パブリックメソッド

        /// <summary>
        /// キャプチャーイメージを作成します
        /// </summary>
        public Bitmap CreateCaptureBitmap(Size bitmapSize, RectangleF paperRange)
        {
            // Uses the zoom panel when its drawing panel has focus, otherwise the active panel;
            // with no active panel the result is null.
            DrawingPanel panel = document.ActiveDrawingPanel;
            if (document.ZoomPanel.DrawingPanel.Focused)
            {
                panel = document.ZoomPanel.DrawingPanel;
            }
            if (panel == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            Bitmap returnValue = document.Capture(panel, paperRange, bitmapSize);
            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// 部品図形から小アイコン用のビットマップを作成します。
        /// </summary>
        public Bitmap CreateSmallIconBitmap(PartsItem partsItem, bool isSingle, Matrix matrix, double viewScale, SettingsProvider @params)
        {
            PartsEntity partsEntity;
            // Renders a temporary parts entity built from the parts item; if none can be built, no
            // bitmap is made and the result is null.
            partsEntity = CreateDummyPartsEntity(partsItem, isSingle, @params, matrix);
            if (partsEntity == null)
            {
                return null;
            }

            CreateBitmapArg arg;
            // 16×16 logical pixels, scaled to the device DPI, on a transparent background, with
            // chain numbers and base points hidden. The view angles are all zero.
            arg = new CreateBitmapArg
            {
                View = new View(0.0, 0.0, 0.0),
                ViewScale = viewScale,
                MinSize = 0,
                BitmapSize = Application.DpiHelper.ToDevice(new Size(16, 16)),
                BackColor = Color.Transparent,
                Hidden = false,
                ShowChainNo = false,
                ShowBasepoint = false
            };
            var returnValue = database.CreateBitmap(partsEntity, arg);
            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// 部品図形から小アイコン用のビットマップを作成します。
        /// </summary>
        public Bitmap CreateSmallIconBitmap(PartsItem partsItem, bool isSingle, Matrix matrix, SettingsProvider @params)
        {
            // Passes a view scale of 0.0 and keeps the settings provider.
            return CreateSmallIconBitmap(partsItem, isSingle, matrix, 0.0, @params);
        }

        /// <summary>
        /// 図形群から大アイコン用のビットマップを作成します。
        /// </summary>
        /// <param name="bitmapSize">bitmapSize is pixel size.</param>
        public Bitmap CreateLargeIconBitmap(DbEntities entities, Layout layout, Viewport viewport, Size bitmapSize)
        {
            Color color;
            color = Color.Transparent;
            // Renders the given entities for the layout and viewport on a transparent background.
            var returnValue = database.CreateBitmap(entities, layout, viewport, bitmapSize, color);
            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// 部品図形から大アイコン用のビットマップを作成します。
        /// </summary>
        public Bitmap CreateLargeIconBitmap(PartsItem partsItem, bool isSingle, Matrix matrix, double viewScale, SettingsProvider @params = null)
        {
            PartsEntity partsEntity;
            partsEntity = CreateDummyPartsEntity(partsItem, isSingle, @params, matrix);
            if (partsEntity == null)
            {
                return null;
            }
            CreateBitmapArg arg;
            // Same settings as the small icon, except for the 32×32 logical size.
            arg = new CreateBitmapArg
            {
                View = new View(0.0, 0.0, 0.0),
                ViewScale = viewScale,
                MinSize = 0,
                BitmapSize = Application.DpiHelper.ToDevice(new Size(32, 32)),
                BackColor = Color.Transparent,
                Hidden = false,
                ShowChainNo = false,
                ShowBasepoint = false
            };
            var returnValue = database.CreateBitmap(partsEntity, arg);
            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// 部品図形から大アイコン用のビットマップを作成します。
        /// </summary>
        public Bitmap CreateLargeIconBitmap(PartsItem partsItem, bool isSingle, Matrix matrix, SettingsProvider @params)
        {
            return CreateLargeIconBitmap(partsItem, isSingle, matrix, 0.0, null);
        }
        public Bitmap CreateLargeIconBitmap(PartsItem partsItem, bool isSingle, Matrix matrix)
        {
            return CreateLargeIconBitmap(partsItem, isSingle, matrix, 0.0, null);
        }

        /// <summary>
        /// 部品図形から大アイコン用のビットマップを作成します。
        /// </summary>
        public Bitmap CreateLargeIconBitmap(PartsItem partsItem)
        {
            Matrix matrix;
            matrix = Matrix.Identity;
            // Uses the identity matrix and the non-single form with view scale 0.0.
            var bitmap = CreateLargeIconBitmap(partsItem, false, matrix, 0.0, null);
            GC.KeepAlive(this);
            return bitmap;
        }

        /// <summary>
        /// 部品図形から大アイコン用のビットマップを作成します。
        /// </summary>
        public Bitmap CreateLargeIconBitmap(string partsFullID)
        {
            var sheet = database.CachePartsSheets;
            GC.KeepAlive(this);
            // The item from the cached parts sheets is passed on without a null check here.
            var item = sheet.GetPartsItem(partsFullID);
            GC.KeepAlive(this);
            return CreateLargeIconBitmap(item);
        }

        /// <summary>
        /// プレビュー用ビットマップ作成メソッドを呼び出します。
        /// </summary>
        public Bitmap CreatePreviewBitmap(DbEntities entities, PreviewBitmapArg arg, PreviewBitmapEntitiesArg entitiesArg)
        {
            // Returns null for a non-positive bitmap size or for no entities.
            if (arg.BitmapSize.Width <= 0 || arg.BitmapSize.Height <= 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            // Unites the entities' bounding boxes. The first non-empty box is taken as it is, and
            // later boxes expand it by their edge points; entities with empty boxes are passed
            // over while the union is still empty.
            Box box;
            box = new Box();
            foreach (DbEntity item in entities)
            {
                if (box.IsEmpty())
                {
                    box = item.GetBoundingBox();
                }
                else
                {
                    var boundingBox = item.GetBoundingBox();
                    foreach (global::ValleLia.Math.Point p in boundingBox.GetEdges())
                    {
                        box.ExpandArea(p);
                    }
                }
            }

            // wHDP becomes the largest of width, height and depth, and stays 0 when all of them
            // are non-positive.
            double wHDP;
            wHDP = 0.0;
            double width = box.Width;
            if (0.0 < width)
            {
                wHDP = width;
            }
            double height = box.Height;
            if (wHDP < height)
            {
                wHDP = height;
            }
            double depth = box.Depth;
            if (wHDP < depth)
            {
                wHDP = depth;
            }
            double viewScale;
            viewScale = arg.ViewScale;
            // The view scale is derived only when none was given. The size is clamped to at least
            // 50, then the scale is 10 divided by it. Example: a 200×80×0 box gives 0.05, and a
            // 20×10×0 box clamps to 50 and gives 0.2.
            if (viewScale <= 0 && 0 < wHDP)
            {
                if (wHDP < 50)
                { wHDP = 50; }
                viewScale = 10.0 / wHDP;
            }

            // Turning off the minimum size zeroes MinSize but does not touch the scale already
            // derived from it.
            if (!entitiesArg.EnabledMinWH)
            {
                wHDP = 0;
            }

            // Curve division is capped at 24 for this render only; the previous maximum is put
            // back once CreateBitmap returns.
            int prev = Calc.DefaultDivideSetting.Maximum;
            Calc.DefaultDivideSetting.Maximum = 24;
            CreateBitmapArg createBitmapArg;
            createBitmapArg = new CreateBitmapArg
            {
                View = arg.View,
                ViewScale = viewScale,
                MinSize = wHDP,
                BitmapSize = arg.BitmapSize,
                BackColor = arg.BackColor,
                Hidden = arg.Hidden,
                ShowChainNo = false,
                ShowBasepoint = arg.ShowBasepoint
            };
            var returnValue = database.CreateBitmap(entities, createBitmapArg);
            Calc.DefaultDivideSetting.Maximum = prev;
            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// プレビュー用ビットマップ作成メソッドを呼び出します。
        /// </summary>
        public Bitmap CreatePreviewBitmap(Entity entity, PreviewBitmapArg arg, PreviewBitmapEntityArg entityArg)
        {
            if (arg.BitmapSize.Width <= 0 || arg.BitmapSize.Height <= 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (entity == null)
            {
                return null;
            }

            // PreviewPaint is set on the entity itself and is not reset by this method.
            if (entityArg.Paint)
            {
                entity.Paint = ValleLia.Drawing.PaintFlags.PreviewPaint;
            }
            Box box;
            box = entity.GetBoundingBox();
            double wHDP;
            wHDP = 0.0;
            double width = box.Width;
            if (0.0 < width)
            {
                wHDP = width;
            }
            double height = box.Height;
            if (wHDP < height)
            {
                wHDP = height;
            }
            double depth = box.Depth;
            if (wHDP < depth)
            {
                wHDP = depth;
            }

            // Same scaling as the entity-set overload, but there is no minimum-size switch here,
            // so MinSize is always the clamped largest dimension (or 0 for an empty extent).
            double viewScale = arg.ViewScale;
            if (viewScale <= 0 && 0 < wHDP)
            {
                if (wHDP < 50)
                { wHDP = 50; }
                viewScale = 10.0 / wHDP;
            }

            int prev = Calc.DefaultDivideSetting.Maximum;
            Calc.DefaultDivideSetting.Maximum = 24;
            CreateBitmapArg createBitmapArg;
            createBitmapArg = new CreateBitmapArg
            {
                View = arg.View,
                ViewScale = viewScale,
                MinSize = wHDP,
                BitmapSize = arg.BitmapSize,
                BackColor = arg.BackColor,
                Hidden = arg.Hidden,
                ShowChainNo = false,
                ShowBasepoint = arg.ShowBasepoint
            };
            var returnValue = database.CreateBitmap(entity, createBitmapArg);
            Calc.DefaultDivideSetting.Maximum = prev;
            GC.KeepAlive(this);
            return returnValue;
        }

        #endregion パブリックメソッド

        //end of class Command
    }
}
