/*
 * Runs a shading command with three uses: editing layer opacities for the current view or for
 * named scenes, editing the layer mask of a cut plane in a dialog, or resetting a cut plane's mask
 * with no dialog. OnInitialize reads the command words and arguments into the cut mode, the plane
 * index and the selected scenes. For each selected scene it also counts entities per layer in the
 * main database and in every external reference. OnStart then calls either SetDeault or
 * SetInDialog, and ends the command after that call returns. SetInDialog fills the dialog and
 * merges the opacities of every scene and viewpoint into one item, where -1 marks a layer whose
 * values differ and -2 marks a disabled layer. When the dialog closes it writes the result back,
 * or on cancel it undoes the pending work.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using Layer = ValleLia.Drawing.Layer;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Entities.Drawing.Layout;

namespace ValleLia.Commands.Drawing
{
    public partial class ShadingLayersSetting : Command
    {
        /// <summary>
        /// None edits opacities. Normal edits the mask of an existing cut plane. Add also edits a
        /// mask, but the dialog starts with every layer in it, and a cancel removes the plane.
        /// DefaultSet skips the dialog and keeps only Structure and Furniture layers.
        /// </summary>
        public enum CutMode
        {
            None,
            Normal,
            Add,
            DefaultSet
        }

        /// <summary>
        /// Stays None unless cmd[3] is "Cut".
        /// </summary>
        private CutMode cutMode = CutMode.None;
        /// <summary>
        /// Index into ShadingDocument.CutPlanes; it stays 0 when no args[1] is given.
        /// </summary>
        private int cutPlaneIndex;
        /// <summary>
        /// Scenes named in args[2] onward. It is empty in cut mode and when fewer than three args
        /// are given; in both cases the dialog works on the current view instead of scenes.
        /// </summary>
        List<Scene> selScenes = null;
        /// <summary>
        /// Kept in step with selScenes: entry i holds, for scene i's viewport, the entity count per
        /// layer ID in the main database.
        /// </summary>
        List<UInt32Counter> entityScenes = null;
        /// <summary>
        /// Kept in step with selScenes as well: entry i maps each external reference's setting ID
        /// to its per-layer entity counts in scene i's viewport.
        /// </summary>
        List<Dictionary<uint, UInt32Counter>> entityExternalScenes = null;

        public ShadingLayersSetting()
        {
        }

        /// <summary>
        /// Always returns true, so a bad argument list does not stop the command from starting.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            ReSelectOnEnd = true;

            selScenes = new List<Scene>();

            // The cut branch returns early, so any scene names in args are ignored in this mode.
            if (cmd.Length >= 4 && cmd[3] == "Cut")
            {
                cutMode = CutMode.Normal;

                if (args.Length >= 2)
                {
                    cutPlaneIndex = StringConvert.ToInt32(args[1]);
                }

                if (args.Length >= 3)
                {
                    // args[2] replaces the Normal mode with DefaultSet or Add; any other word
                    // leaves it as Normal.
                    if (args[2] == "DefaultSet")
                    {
                        cutMode = CutMode.DefaultSet;
                    }
                    else if (args[2] == "Add")
                    {
                        cutMode = CutMode.Add;
                    }
                }
                return true;
            }

            // Scene form: args[1] is the head title and every later arg is a scene name. For
            // example, args {x, "T", "A", "B"} selects scenes A and B under title T.
            if (args.Length >= 3)
            {
                string headTitle = args[1];

                entityScenes = new List<UInt32Counter>();
                entityExternalScenes = new List<Dictionary<uint, UInt32Counter>>();

                for (int i = 2; i < args.Length; i++)
                {
                    string sceneName = args[i];
                    Scene scene = Scenes.Find(sceneName, headTitle);

                    selScenes.Add(scene);

                    UInt32 viewportID = scene.ViewportID;
                    Viewport viewport = Viewports[viewportID];

                    // Counts are taken here, once per scene, so that with two or more scenes
                    // SetInDialog can sum them and find layers that are empty in some scenes.
                    UInt32Counter entityCounter = GetShadingEntityCountEveryLayer(Database, viewport);

                    entityScenes.Add(entityCounter);

                    Dictionary<uint, UInt32Counter> entityExternals = new Dictionary<uint, UInt32Counter>();

                    // Each external reference is counted against the same scene viewport and
                    // stored under its setting ID.
                    foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
                    {
                        UInt32Counter externalEntityCounter = GetShadingEntityCountEveryLayer(item.Database, viewport);

                        entityExternals.Add(item.SettingItem.ID, externalEntityCounter);
                    }

                    entityExternalScenes.Add(entityExternals);
                }

                return true;
            }

            // Fewer than three args and no cut mode leave selScenes empty, so the dialog edits the
            // current layer opacities.
            return true;
        }

        public override void OnStart()
        {
            if (cutMode == CutMode.DefaultSet)
            {
                SetDeault();
            }
            else
            {
                SetInDialog();
            }

            // The dialog is shown modally inside SetInDialog, so the command ends only after the
            // user has closed it.
            CommandEnd();
        }

        /// <summary>
        /// Makes the base command's layer lookup callable from outside the class; the dialog gets
        /// this command through dialog.Command.
        /// </summary>
        public uint GetLayerID(string layerName)
        {
            return base.GetLayerID(layerName);
        }

        public ValleLia.Entities.Drawing.Layer FindLayerEntity(uint id)
        {
            return base.FindLayerEntity(id);
        }

        /// <summary>
        /// Returns the layer mask entity from the base GetLayerMaskEntity.
        /// </summary>
        public LayerMask FindLayerMaskEntity()
        {
            return GetLayerMaskEntity();
        }

        /// <summary>
        /// Returns null when the ID is not found or the entity is not a Layout.
        /// </summary>
        public Layout FindLayoutEntity(uint id)
        {
            return FindEntity(id) as Layout;
        }

        public ValleLia.Entities.Drawing.Viewport FindViewportEntity(uint id)
        {
            return FindEntity(id) as ValleLia.Entities.Drawing.Viewport;
        }

        /// <summary>
        /// Builds a purpose list, an ID-to-purpose map and an ID-to-parts-subset map for one
        /// external database; the three ref arguments are always replaced. Purposes are ordered in
        /// three passes. First come the names in that database's saved PurposeOrder. Next come
        /// purposes whose PurposeType equals an application purpose item name, in application
        /// order. Any remaining purposes come last, in the order they were found. For example, with
        /// the order ["B", "A"] and purposes A, B and C, where C's type matches an application
        /// item, the result is B, A, C.
        /// </summary>
        void GetExternalItemData(Database database, ref List<Purpose> purposes, ref Dictionary<uint, Purpose> purposesDic, ref Dictionary<uint, PartsSubSet> partsSubSetDic)
        {
            // Purpose order
            List<string> purposeNames = new List<string>();

            // The application purpose names are flattened in category order; they are used only by
            // the second ordering pass.
            foreach (PurposeCategory purposeCategory in Application.PurposeList)
            {
                foreach (PurposeItem purposeItem in purposeCategory)
                {
                    purposeNames.Add(purposeItem.Name);
                }
            }

            PurposeOrder purposeOrder = new PurposeOrder(Application.PurposeList);
            purposeOrder.Load(database.DocumentSettings);

            // DocumentSetting(A) -> add purpose
            purposes = new List<Purpose>();
            purposesDic = new Dictionary<uint, Purpose>();

            DbEntities purposeMap = database.FindEntities(typeof(Purpose));
            List<Purpose> purposeList = new List<Purpose>();

            foreach (DbEntity entity in purposeMap.Values)
            {
                Purpose purpose = entity as Purpose;

                // When two entities share an ID, the later one wins in the map, but both still go
                // into purposeList.
                purposesDic[purpose.ID] = purpose;

                purposeList.Add(purpose);
            }

            // ALL remove -> purpose list
            for (int i = 0; i < purposeOrder.Count; i++)
            {
                for (int k = 0; k < purposeList.Count; k++)
                {
                    // Every purpose with this name is taken, not just the first. The k-- after
                    // RemoveAt rechecks the element that moved into slot k, so it is not skipped.
                    if (purposeList[k].Name == purposeOrder[i])
                    {
                        purposes.Add(purposeList[k]);
                        purposeList.RemoveAt(k);
                        k--;
                    }
                }
            }

            // ALL remove -> purpose list
            if (purposeList.Count != 0)
            {
                foreach (string name in purposeNames)
                {
                    for (int k = 0; k < purposeList.Count; k++)
                    {
                        // The second pass compares PurposeType against the application item names,
                        // not Name.
                        if (purposeList[k].PurposeType == name)
                        {
                            purposes.Add(purposeList[k]);
                            purposeList.RemoveAt(k);
                            k--;
                        }
                    }
                }
            }

            // ALL remove -> purpose list
            for (int i = 0; i < purposeList.Count; i++)
            {
                purposes.Add(purposeList[i]);
            }

            // ALL PartsSubSet <- Add
            partsSubSetDic = new Dictionary<uint, PartsSubSet>();

            foreach (DbEntity item in database.FindEntities(typeof(PartsSubSet)).Values)
            {
                PartsSubSet partsSubSet = item as PartsSubSet;

                partsSubSetDic[partsSubSet.ID] = partsSubSet;
            }
        }

        /// <summary>
        /// Here cutMode is DefaultSet, so the mask holds only the Structure and Furniture layers of
        /// the main database and of each external reference. Nothing changes when there is no
        /// shading document or the plane slot is null.
        /// </summary>
        void SetDeault()
        {
            if (ShadingDocument != null)
            {
                int index = cutPlaneIndex;
                CutPlane cutPlane = ShadingDocument.CutPlanes[index];

                if (cutPlane != null)
                {
                    cutPlane.SetLayerMask(GetDefaultShadingCutLayerMask(cutMode));

                    // The cut plane flags are refreshed after the mask has been replaced.
                    ShadingDocument.UpdateCutPlaneFlag();
                }
            }
        }

        void SetInDialog()
        {
            // True for every cut mode (Normal, Add and DefaultSet), and false only for opacity
            // editing.
            bool firstCutMode = (cutMode != CutMode.None) ? true : false;
            ShadingLayersSettingDialog dialog = new ShadingLayersSettingDialog(firstCutMode);

            dialog.Colors = Application.ColorSettings.ShadingColors;
            dialog.Widths = Widths;
            dialog.Patterns = Patterns;

            dialog.Command = this;

            string sortByNameTag = "LayersSettingDialog.SortByName";
            // The sort-by-name choice comes from the application parameters and defaults to false.
            dialog.SortByName = Application.Parameters.GetBoolean(sortByNameTag, false);
            dialog.Purposes = GetSortedPurposes();
            dialog.LayerGroups = GetLayerGroups();

            Viewport viewport = null;

            // Choosing the viewport: with no scenes, the shading document's viewport is used; with
            // one scene, that scene's viewport. With two or more scenes, or with no scenes and no
            // shading document, viewport stays null. For two or more scenes the counts come from
            // the stored per-scene counts instead.
            if (selScenes.Count == 0 && ShadingDocument != null)
            {
                UInt32 viewportID = ShadingDocument.ViewportID;
                viewport = Viewports[viewportID];
            }
            else if (selScenes.Count == 1)
            {
                UInt32 viewportID = selScenes[0].ViewportID;
                viewport = Viewports[viewportID];
            }

            if (viewport != null)
            {
                string viewportName = viewport.Name;
                // The label has the form "layout name - viewport name".
                dialog.SetCurrentViewportName(viewport.Layout.Name + " - " + viewportName);
            }

            Dictionary<uint, Purpose> purposesDic = new Dictionary<uint, Purpose>();

            foreach (DbEntity item in FindEntities(typeof(Purpose)).Values)
            {
                Purpose purpose = item as Purpose;

                purposesDic[purpose.ID] = purpose;
            }

            dialog.PurposesDic = purposesDic;

            Dictionary<uint, PartsSubSet> partsSubSetDic = new Dictionary<uint, PartsSubSet>();

            foreach (DbEntity item in FindEntities(typeof(PartsSubSet)).Values)
            {
                PartsSubSet partsSubSet = item as PartsSubSet;

                partsSubSetDic[partsSubSet.ID] = partsSubSet;
            }

            dialog.PartsSubSetDic = partsSubSetDic;

            // The parts subset order is loaded from this document's settings.
            PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(DocumentSettings);

            dialog.PartsSubSetOrder = partsSubSetOrder;

            // External
            Dictionary<uint, UInt32Counter> entityExternalScenesCork = new Dictionary<uint, UInt32Counter>();

            foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
            {
                // external layer group
                LayerGroups layerGroups = new LayerGroups();
                layerGroups.Load(item.Database.DocumentSettings);

                // add purposes
                List<Purpose> purposes = null;

                Dictionary<uint, Purpose> purposesDicExt = null;
                Dictionary<uint, PartsSubSet> partsSubSetDicExt = null;

                GetExternalItemData(item.Database, ref purposes, ref purposesDicExt, ref partsSubSetDicExt);

                UInt32Counter entityCounter = null;

                // With two or more scenes the stored counts are summed. Otherwise the external
                // database is counted in the single viewport chosen above.
                if (selScenes.Count >= 2)
                {
                    entityCounter = GetEntityExternalList(item.SettingItem.ID, entityExternalScenes);

                    entityExternalScenesCork.Add(item.SettingItem.ID, entityCounter);
                }
                else
                {
                    entityCounter = GetShadingEntityCountEveryLayer(item.Database, viewport);
                }

                ExternalReferenceSetting.Item settingItem = item.SettingItem;
                string groupName = settingItem.GroupName;
                string name = settingItem.Name;
                uint id = settingItem.ID;

                dialog.AddExternalItem(id, name, groupName, item.Database.Layers, layerGroups, entityCounter, purposes, purposesDicExt, partsSubSetDicExt);
            }

            // Add
            UInt32Counter entityShaddingCounter = null;

            // The main database follows the same rule: summed per-scene counts for two or more
            // scenes, otherwise counts in the chosen viewport.
            if (selScenes.Count >= 2)
            {
                entityShaddingCounter = GetEntityList(entityScenes);
            }
            else
            {
                entityShaddingCounter = GetShadingEntityCountEveryLayer(viewport);
            }

            dialog.SetLayer(Layers, entityShaddingCounter);

            // Scene
            switch (cutMode)
            {
                case CutMode.None:
                    {
                        ShadingLayersSettingDialog.OpacitiesItem opacities = new ShadingLayersSettingDialog.OpacitiesItem();
                        ShadingLayersSettingDialog.ExternalOpacitiesItem externalOpacities = new ShadingLayersSettingDialog.ExternalOpacitiesItem();

                        // The first scene's default opacities are the starting values, and every
                        // viewpoint is then merged into them.
                        if (selScenes.Count != 0)
                        {
                            opacities.Copy(selScenes[0].DefaultLayerOpacities);
                            externalOpacities.Copy(selScenes[0].DefaultExternalLayerOpacities);

                            if (selScenes.Count >= 2)
                            {
                                // With two or more scenes, a layer that has entities overall but
                                // none in some scene is marked -1 before the merge.
                                SetOpacitiesItemForScenesWithoutLayers(opacities, entityScenes, entityShaddingCounter);
                                SetExternalOpacitiesItemForScenesWithoutLayers(externalOpacities, entityExternalScenes, entityExternalScenesCork);
                            }

                            // Every viewpoint of every selected scene is merged, so one differing
                            // value is enough to turn a layer into -1 or -2.
                            foreach (Scene scene in selScenes)
                            {
                                foreach (SceneViewpoint sceneViewPoint in scene.Viewpoints)
                                {
                                    Opacities sceneOpacities = sceneViewPoint.LayerOpacities;
                                    GetOpacitiesItem(opacities, sceneOpacities, Layers);

                                    GetExternalOpacitiesItem(externalOpacities, sceneViewPoint.ExternalLayerOpacities);
                                }
                            }
                        }
                        else
                        {
                            // With no scenes, the dialog starts from the command's current layer
                            // and external opacities.
                            opacities.Copy(LayerOpacities);
                            externalOpacities.Copy(ExternalLayerOpacities);
                        }

                        dialog.SetShadingOpacities(opacities, externalOpacities);
                    }
                    break;
                case CutMode.Add:
                    dialog.SetShadingCutMask(GetDefaultShadingCutLayerMask(CutMode.Add));
                    break;
                default:
                    if (ShadingDocument != null)
                    {
                        int index = cutPlaneIndex;
                        CutPlane cutPlane = ShadingDocument.CutPlanes[index];

                        if (cutPlane != null)
                        {
                            dialog.SetShadingCutMask(cutPlane.GetLayerMask());
                        }
                    }
                    break;
            }

            // Dialog
            if (Application.ModalDialog.Show(dialog, "ShadingLayersSettingDialog.") == DialogResult.OK)
            {
                switch (cutMode)
                {
                    case CutMode.None:
                        {
                            if (selScenes.Count != 0)
                            {
                                // Scenes are updated together with the per-scene counts gathered
                                // in OnInitialize.
                                dialog.UpdateScene(selScenes, entityScenes, entityExternalScenes);
                            }
                            else
                            {
                                dialog.UpdateEntitie();
                            }

                            // Pending entity changes are flushed before the shading scene is
                            // marked dirty.
                            FlushUpdateEntities();

                            ((ValleLia.Tools.Document)Document).SetDirtyOfShadingScene();

                            {
                                ShadingPanel panel = Database.ShadingPanel;

                                // The thumbnails of the edited scenes are refreshed. If the
                                // panel's current scene is one of them, its current viewpoint is
                                // applied again so the new opacities show.
                                if (selScenes.Count != 0 && panel != null)
                                {
                                    List<Scene> scenes = selScenes;
                                    panel.ShadingForm.ScenePanel.UpdateThumbnail(scenes);

                                    int currentViewpoint = -1;
                                    Scene currentScene = panel.ShadingForm.GetCurrentScene(ref currentViewpoint);

                                    if (currentScene != null)
                                    {
                                        foreach (Scene scene in selScenes)
                                        {
                                            if (currentScene == scene)
                                            {
                                                int index = panel.ShadingForm.ScenePanel.Scenes.IndexOf(scene);
                                                panel.ShadingForm.SuspendButtonSelect();

                                                // SelectMode is read before ChangeSceneViewpoint and
                                                // written back after it, so it keeps the same value
                                                // across the change.
                                                bool selectMode = panel.SelectMode;
                                                panel.ShadingForm.ChangeSceneViewpoint(panel.ShadingForm.ScenePanel.Scenes[index], currentViewpoint);
                                                panel.SelectMode = selectMode;

                                                panel.ShadingForm.ResumeButtonSelect(false);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        if (ShadingDocument != null)
                        {
                            int index = cutPlaneIndex;
                            CutPlane cutPlane = ShadingDocument.CutPlanes[index];

                            if (cutPlane != null)
                            {
                                cutPlane.SetLayerMask(dialog.GetShadingCutMask());

                                if (dialog.EnabledCutInfiPoints)
                                {
                                    // NotCutInfiPoints is the inverse of the dialog's
                                    // CutInfiPoints and is set only when that option is enabled.
                                    cutPlane.NotCutInfiPoints = (dialog.CutInfiPoints) ? false : true;
                                }

                                ShadingDocument.UpdateCutPlaneFlag();
                            }
                        }
                        break;
                }
            }
            else
            {
                switch (cutMode)
                {
                    case CutMode.None:
                        // Cancel in opacity mode throws away the pending entity updates.
                        CancelUpdateEntities();
                        break;
                    // Cancel after Add removes the plane at cutPlaneIndex. Cancel in Normal mode
                    // leaves the plane unchanged.
                    case CutMode.Add:
                        if (ShadingDocument != null)
                        {
                            int index = cutPlaneIndex;
                            ShadingDocument.CutPlanes.Remove(index);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Merges one set of opacities into the dialog item, layer by layer. A missing set counts
        /// as 100 for every layer. Items already at -2 are skipped. When the values differ, the
        /// result is -1 if both are nonzero and -2 if either is zero. For example, 50 against 80
        /// gives -1, 50 against 0 gives -2, and -1 against 0 gives -2. When opacitiesItem is null,
        /// nothing is stored.
        /// </summary>
        void GetOpacitiesItem(ShadingLayersSettingDialog.OpacitiesItem opacitiesItem, Opacities opacities, Layers layers)
        {
            foreach (Layer layer in layers.LayerCollection)
            {
                Int16 mergeOpacity = 100;

                if (opacitiesItem != null)
                {
                    mergeOpacity = opacitiesItem[layer.ID];

                    if (mergeOpacity == -2)
                    {
                        continue;
                    }
                }

                Int16 opacity = 100;

                if (opacities != null)
                {
                    opacity = opacities[layer.ID];
                }

                if (opacity != mergeOpacity && opacitiesItem != null)
                {
                    if (mergeOpacity != 0 && opacity != 0)
                    {
                        opacitiesItem[layer.ID] = -1; // multi value
                    }
                    else
                    {
                        opacitiesItem[layer.ID] = -2; // disable
                    }
                }
            }
        }

        /// <summary>
        /// Merges each external reference's opacities from one viewpoint into the item stored for
        /// that reference's ID. If the viewpoint has no external opacities, every layer of that
        /// reference is treated as 100.
        /// </summary>
        void GetExternalOpacitiesItem(ShadingLayersSettingDialog.ExternalOpacitiesItem externalOpacitiesItem, ExternalOpacities externalLayerOpacities)
        {
            foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
            {
                ShadingLayersSettingDialog.OpacitiesItem opacitiesItem = externalOpacitiesItem.GetOpacities(item.SettingItem.ID);

                Opacities opacities = null;

                if (externalLayerOpacities != null)
                {
                    opacities = externalLayerOpacities.GetOpacities(item.SettingItem.ID);
                }

                GetOpacitiesItem(opacitiesItem, opacities, item.Database.Layers);
            }
        }

        /// <summary>
        /// For each external ID that has summed counts, collects that ID's counts from every scene,
        /// in scene order, and applies the same rule as for the main layers.
        /// </summary>
        void SetExternalOpacitiesItemForScenesWithoutLayers(ShadingLayersSettingDialog.ExternalOpacitiesItem externalOpacitiesItem, List<Dictionary<uint, UInt32Counter>> entityExternalScenes, Dictionary<UInt32, UInt32Counter> entityExternalCounter)
        {
            foreach (uint ext in entityExternalCounter.Keys)
            {
                ShadingLayersSettingDialog.OpacitiesItem opacities = externalOpacitiesItem.GetOpacities(ext);

                List<UInt32Counter> entityScenesOpacities = new List<UInt32Counter>();

                for (int s = 0; s < entityExternalScenes.Count; s++)
                {
                    UInt32Counter entityScenesOpacity = entityExternalScenes[s][ext];

                    entityScenesOpacities.Add(entityScenesOpacity);
                }

                UInt32Counter entityCounter = entityExternalCounter[ext];
                SetOpacitiesItemForScenesWithoutLayers(opacities, entityScenesOpacities, entityCounter);
            }
        }

        /// <summary>
        /// Builds a cut mask keyed by database: key 0 holds main-database layer IDs, and each
        /// external setting ID holds that reference's layer IDs. Add takes every layer, DefaultSet
        /// takes only Structure and Furniture layers, and any other mode returns an empty mask.
        /// </summary>
        UInt32CollectionDictionary GetDefaultShadingCutLayerMask(CutMode mode)
        {
            UInt32CollectionDictionary cutLayerMask = new UInt32CollectionDictionary();

            switch (mode)
            {
                case CutMode.DefaultSet:
                case CutMode.Add:
                    {
                        foreach (Layer layer in Layers.LayerCollection)
                        {
                            if (mode != CutMode.Add)
                            {
                                switch (layer.Category)
                                {
                                    case Layer.LayerCategory.Structure:
                                    case Layer.LayerCategory.Furniture:
                                        break;
                                    default:
                                        continue;
                                }
                            }

                            cutLayerMask.Add(0, layer.ID);
                        }

                        foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
                        {
                            foreach (Layer layer in item.Database.Layers.LayerCollection)
                            {
                                if (mode != CutMode.Add)
                                {
                                    switch (layer.Category)
                                    {
                                        case Layer.LayerCategory.Structure:
                                        case Layer.LayerCategory.Furniture:
                                            break;
                                        default:
                                            continue;
                                    }
                                }

                                cutLayerMask.Add(item.SettingItem.ID, layer.ID);
                            }
                        }
                    }

                    break;
            }

            return cutLayerMask;
        }

        /// <summary>
        /// The layer entity counts of the selected scenes added up into one counter (layer ID to
        /// the number of entities over all scenes).
        /// </summary>
        UInt32Counter GetEntityList(List<UInt32Counter> entityScenes)
        {
            UInt32Counter result = new UInt32Counter();

            foreach (UInt32Counter entityCounter in entityScenes)
            {
                foreach (KeyValuePair<uint, int> pair in entityCounter)
                {
                    // Counts are added per layer ID. For example, scenes {5:2} and {5:3, 7:1} sum
                    // to {5:5, 7:1}.
                    result[pair.Key] = result.GetCount(pair.Key) + pair.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// The same sum for one external reference: its layer counts in every selected scene.
        /// </summary>
        UInt32Counter GetEntityExternalList(uint externalID, List<Dictionary<uint, UInt32Counter>> entityExternalScenes)
        {
            List<UInt32Counter> entityScenes = new List<UInt32Counter>();

            foreach (Dictionary<uint, UInt32Counter> entityExternals in entityExternalScenes)
            {
                UInt32Counter entityCounter;
                // Scenes with no entry for this reference are skipped instead of counting as zero.
                if (entityExternals.TryGetValue(externalID, out entityCounter))
                {
                    entityScenes.Add(entityCounter);
                }
            }

            return GetEntityList(entityScenes);
        }

        /// <summary>
        /// A layer that holds entities in some of the selected scenes but none in another has no
        /// single opacity over all of them, so it becomes multi value (-1); a disabled layer (-2)
        /// stays disabled.
        /// </summary>
        void SetOpacitiesItemForScenesWithoutLayers(ShadingLayersSettingDialog.OpacitiesItem opacities, List<UInt32Counter> entityScenes, UInt32Counter entityCounter)
        {
            foreach (uint layerID in entityCounter.Keys)
            {
                // Layers with no entities in any scene are left as they are. For example, with
                // totals {5:3}, scene A {5:3} and scene B {}, layer 5 becomes -1.
                if (entityCounter.GetCount(layerID) == 0 || opacities[layerID] == -2)
                {
                    continue;
                }

                foreach (UInt32Counter entityScene in entityScenes)
                {
                    if (entityScene.GetCount(layerID) == 0)
                    {
                        opacities[layerID] = -1; // multi value
                        break;
                    }
                }
            }
        }
    }
}
