/*
 * Works out the category text used for custom properties from the entity type list. It also copies
 * the current selection in selectEntity (local Items and ExternalItems) to the entity tree, smoke
 * exhaust area, layers, parts search and support selection table panels. Static helpers build the
 * ValueList choices for property drop-downs from the database, application settings, parameters
 * and shared value lists. A last helper builds a joint's display name from a cap path. The
 * selection methods read selectEntity and Document at call time and keep no state of their own
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Viewport = ValleLia.Drawing.Viewport;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands;

public partial class PropertyCommand : Command, IMainFormSelectBarValueListCreator
{
    /// <summary>
    /// Returns the category for the entry at entityTypeInfosIndex, cut at its first dot. A category
    /// row with no text of its own gathers the first segments of its child rows instead, e.g.
    /// children "Pipe.Water", "Pipe.Gas" and "Duct" give "Pipe,Duct". An index outside the list, or
    /// an entry with a nonzero ExternalID, gives string.Empty.
    /// </summary>
    public string GetCategoryForCustomProperty()
    {
        if (entityTypeInfosIndex >= 0)
        {
            int index = entityTypeInfosIndex;
            if (index < entityTypeInfos.Count)
            {
                // Entries that carry an ExternalID get no category, even when they are category
                // rows.
                if (entityTypeInfos[index].ExternalID != 0)
                {
                    // GC.KeepAlive keeps this command object reachable up to the return, as at the
                    // method's other exits.
                    GC.KeepAlive(this);
                    return string.Empty;
                }
                string category;
                if (entityTypeInfos[entityTypeInfosIndex].IsCategory)
                {
                    category = entityTypeInfos[entityTypeInfosIndex].Category;
                    if (string.IsNullOrEmpty(category))
                    {
                        // Collects distinct first segments in the order the child rows are met;
                        // Contains matches exact, case-sensitive text.
                        StringCollection categories = new StringCollection();
                        index = entityTypeInfosIndex + 1;
                        if (index < entityTypeInfos.Count)
                        {
                            // Child rows are the rows right after the category row with a deeper
                            // Indent. The walk stops at the first row whose Indent is the same or
                            // shallower, or at the end of the list through the break below.
                            while (entityTypeInfos[entityTypeInfosIndex].Indent < entityTypeInfos[index].Indent)
                            {
                                // External child rows are skipped, but the walk still steps past
                                // them.
                                if (entityTypeInfos[index].ExternalID == 0)
                                {
                                    string childCategory = entityTypeInfos[index].Category;
                                    int valvavanIndex = childCategory.IndexOf(".");
                                    if (valvavanIndex >= 0)
                                    {
                                        childCategory = childCategory.Remove(valvavanIndex);
                                    }
                                    // An empty segment, e.g. from a category that starts with a
                                    // dot, is not added.
                                    if (!string.IsNullOrEmpty(childCategory) && !categories.Contains(childCategory))
                                    {
                                        categories.Add(childCategory);
                                    }
                                }
                                index++;
                                if (index >= entityTypeInfos.Count)
                                {
                                    break;
                                }
                            }
                        }
                        // Joins with commas and no spaces. With no usable children, the row's own
                        // empty or null Category is returned unchanged.
                        foreach (string item in categories)
                        {
                            if (!string.IsNullOrEmpty(category))
                            {
                                category += ",";
                            }
                            category += item;
                        }
                    }
                    else
                    {
                        // A category row with explicit text keeps only the part before the first
                        // dot, e.g. "Pipe.Water" gives "Pipe".
                        int valvavanIndex = category.IndexOf(".");
                        if (valvavanIndex >= 0)
                        {
                            category = category.Remove(valvavanIndex);
                        }
                    }
                }
                else
                {
                    // Ordinary rows use the same cut at the first dot.
                    category = entityTypeInfos[entityTypeInfosIndex].Category;
                    int valvavanIndex = category.IndexOf(".");
                    if (valvavanIndex >= 0)
                    {
                        category = category.Remove(valvavanIndex);
                    }
                }
                GC.KeepAlive(this);
                return category;
            }
        }
        GC.KeepAlive(this);
        return string.Empty;
    }

    /// <summary>
    /// Rebuilds the property panel only when the target really changes, so setting the same value
    /// again does nothing.
    /// </summary>
    public void SetDrawingInfoTarget(DocumentSettings.DrawingInfoTargets target)
    {
        if (DrawingInfoTarget != target)
        {
            DrawingInfoTarget = target;
            ResetPropertyPanel(false, ResetProperty);
        }
    }

    /// <summary>
    /// Sends the selection to the entity tree and the smoke exhaust area panel. The most recently
    /// selected entity is passed as the last key. Single lines are first swapped for the entities
    /// found through their IDs in the selection's viewport. If no such last entity can be found,
    /// every key is skipped and an empty selection is sent.
    /// </summary>
    public void UpdateSelectedItemsOfEntityTreePanelAndSmokeExhaustAreaSettingPanel()
    {
        EntityKeys entityKeys = new EntityKeys();
        SelectedEntity selectedEntity = null;
        // The last local item is the starting candidate for the most recent selection.
        if (selectEntity.Items.Count > 0)
        {
            selectedEntity = selectEntity.Items[selectEntity.Items.Count - 1];
        }
        // An external item wins only with a strictly higher SelectNo, so on a tie the local item
        // stays the last one.
        if (selectEntity.ExternalItems.Count > 0 && (selectedEntity == null || selectEntity.ExternalItems[selectEntity.ExternalItems.Count - 1].SelectNo > selectedEntity.SelectNo))
        {
            selectedEntity = selectEntity.ExternalItems[selectEntity.ExternalItems.Count - 1];
        }
        Entity entity = null;
        if (selectedEntity?.Entity is Entity lastEntity)
        {
            entity = lastEntity;
        }
        // A single line stands for per-viewport entities, and its first ID in the picked viewport
        // replaces it. If FindEntity returns nothing, entity becomes null.
        if (entity != null && selectedEntity.Viewport is Viewport viewport && entity is SingleLine singleLine)
        {
            List<uint> singleLineIDs = singleLine.GetSingleLineIDs(viewport.ID);
            if (singleLineIDs.Count > 0)
            {
                entity = FindEntity(singleLine.ExternalID, singleLineIDs[0]) as Entity;
            }
        }
        foreach (SelectedEntity item in selectEntity.Items)
        {
            if (item == null || !(item.Entity is Entity itemEntity))
            {
                continue;
            }
            // Each selected single line adds every entity it maps to in its own viewport. These
            // are checked against keys already added, because several lines can lead to the same
            // entity.
            if (itemEntity is SingleLine itemSingleLine && item.Viewport is Viewport itemViewport)
            {
                foreach (uint singleLineID in itemSingleLine.GetSingleLineIDs(itemViewport.ID))
                {
                    itemEntity = FindEntity(itemSingleLine.ExternalID, singleLineID) as Entity;
                    if (itemEntity == null)
                    {
                        continue;
                    }
                    EntityKey entityKey = new EntityKey(itemEntity.ExternalID, itemEntity.ID);
                    if (!entityKeys.Contains(entityKey) && entity != null && itemEntity != entity)
                    {
                        entityKeys.Add(itemEntity.ExternalID, itemEntity.ID);
                    }
                }
                continue;
            }
            // Plain entities are added without a Contains check. Only the key entity, compared by
            // reference, is left out here so that it can go last.
            if (entity != null && itemEntity != entity)
            {
                entityKeys.Add(itemEntity.ExternalID, itemEntity.ID);
            }
        }
        foreach (SelectedEntity externalItem in selectEntity.ExternalItems)
        {
            if (externalItem == null || !(externalItem.Entity is Entity externalEntity))
            {
                continue;
            }
            // External single lines are expanded the same way as local ones above.
            if (externalEntity is SingleLine externalSingleLine && externalItem.Viewport is Viewport externalViewport)
            {
                foreach (uint singleLineID in externalSingleLine.GetSingleLineIDs(externalViewport.ID))
                {
                    externalEntity = FindEntity(externalSingleLine.ExternalID, singleLineID) as Entity;
                    if (externalEntity == null)
                    {
                        continue;
                    }
                    EntityKey entityKey = new EntityKey(externalEntity.ExternalID, externalEntity.ID);
                    if (!entityKeys.Contains(entityKey) && entity != null && externalEntity != entity)
                    {
                        entityKeys.Add(externalEntity.ExternalID, externalEntity.ID);
                    }
                }
                continue;
            }
            if (entity != null && externalEntity != entity)
            {
                entityKeys.Add(externalEntity.ExternalID, externalEntity.ID);
            }
        }
        // The key entity is added after all others, unless it is already in the keys.
        if (entity != null)
        {
            EntityKey value = new EntityKey(entity.ExternalID, entity.ID);
            if (!entityKeys.Contains(value))
            {
                entityKeys.Add(value);
            }
        }
        Document.EntityTreePanel.SetSelectedNode(entityKeys);
        // SmokeExhaustAreaPanel may be null and is then skipped; EntityTreePanel is always called.
        Document.SmokeExhaustAreaPanel?.SetSelectedDiffusersNoRubber(entityKeys);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Sends the distinct layers of the selection to the layers panel, unless
    /// NotUpdateSelectedItemsOfLayersPanel is set. Layer IDs are grouped by the owning ExternalID,
    /// and local entities use 0. The bool is marshalled as one byte, and changeCombobox is passed
    /// through unchanged.
    /// </summary>
    public void UpdateSelectedItemsOfLayersPanel([MarshalAs(UnmanagedType.U1)] bool changeCombobox)
    {
        if (!NotUpdateSelectedItemsOfLayersPanel)
        {
            UInt32CollectionDictionary layerIDs = new UInt32CollectionDictionary();
            foreach (SelectedEntity item in selectEntity.Items)
            {
                // The Contains check keeps each (external ID, layer ID) pair once, even when many
                // selected entities share a layer.
                if (item.Entity is Entity entity && !layerIDs.Contains(0u, entity.LayerID))
                {
                    layerIDs.Add(0u, entity.LayerID);
                }
            }
            foreach (SelectedEntity externalItem in selectEntity.ExternalItems)
            {
                if (externalItem.Entity is Entity externalEntity && !layerIDs.Contains(externalEntity.ExternalID, externalEntity.LayerID))
                {
                    layerIDs.Add(externalEntity.ExternalID, externalEntity.LayerID);
                }
            }
            Document.LayersPanel.SetSelectedItems(layerIDs, changeCombobox);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Sends every selected entity to the parts search panel, external items first and then local
    /// items. Single lines are expanded into one key per ID in their viewport, keyed by the line's
    /// ExternalID. No duplicate check is made.
    /// </summary>
    public void UpdateSelectedItemsOfSearchPanel()
    {
        EntityKeys entityKeys = new EntityKeys();
        foreach (SelectedEntity externalItem in selectEntity.ExternalItems)
        {
            if (externalItem.Entity is Entity entity)
            {
                if (entity is SingleLine singleLine && externalItem.Viewport is Viewport viewport)
                {
                    foreach (uint singleLineID in singleLine.GetSingleLineIDs(viewport.ID))
                    {
                        entityKeys.Add(singleLine.ExternalID, singleLineID);
                    }
                }
                else
                {
                    entityKeys.Add(entity.ExternalID, entity.ID);
                }
            }
        }
        foreach (SelectedEntity item in selectEntity.Items)
        {
            if (item.Entity is Entity itemEntity)
            {
                if (itemEntity is SingleLine itemSingleLine && item.Viewport is Viewport itemViewport)
                {
                    foreach (uint singleLineID in itemSingleLine.GetSingleLineIDs(itemViewport.ID))
                    {
                        entityKeys.Add(itemSingleLine.ExternalID, singleLineID);
                    }
                }
                else
                {
                    entityKeys.Add(itemEntity.ExternalID, itemEntity.ID);
                }
            }
        }
        Document.PartsSearchPanel.UpdateSelectedEntities(entityKeys);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Selects a support table in the debug panel registered as "SupportSelectionTable", if that
    /// panel exists. Only Support entities with a non-empty table name count. One shared name, e.g.
    /// "A","A", selects "A". Two different names, e.g. "A","B", select "Multiple" and stop the
    /// loop. With no such support, nothing is selected.
    /// </summary>
    private void UpdateSupportSelectionTablePanel(DbEntities entities)
    {
        if (get_DebugPanel("SupportSelectionTable") is SupportSelectionTablePanel supportSelectionTablePanel)
        {
            string item = null;
            foreach (DbEntity entity in entities)
            {
                if (!(entity is Support { SupportSelectionTableName: var supportSelectionTableName }))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(supportSelectionTableName))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(item))
                {
                    item = supportSelectionTableName;
                }
                else if (item != supportSelectionTableName)
                {
                    item = "Multiple";
                    break;
                }
            }
            if (!string.IsNullOrEmpty(item))
            {
                supportSelectionTablePanel.SelectSupport(item);
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Lists the damper mark names from DuctCtrlDamperDataList, each as both name and value.
    /// </summary>
    private static ValueList CreateValueList_DamperMarkTexts(Database database)
    {
        ValueList valueList = new ValueList();
        DbEntities propertySelectedEntities = database.GetPropertySelectedEntities();
        SpotPartsTreeLanguage partsIDLanguage = default(SpotPartsTreeLanguage);
        if (propertySelectedEntities != null)
        {
            // There is no break, so the language comes from the last Damper among the
            // property-selected entities. With no damper, or no selection, the default language is
            // used.
            foreach (DbEntity value in propertySelectedEntities.Values)
            {
                if (value is Damper damper)
                {
                    partsIDLanguage = damper.GetPartsIDLanguage();
                }
            }
        }
        DuctCtrlDamperDataList ductCtrlDamperDataList = new DuctCtrlDamperDataList();
        ductCtrlDamperDataList.Load(partsIDLanguage);
        string[] nameList = ductCtrlDamperDataList.GetNameList();
        for (int i = 0; i < nameList.Length; i++)
        {
            string text = nameList[i];
            valueList.Add(text, text);
        }
        return valueList;
    }

    /// <summary>
    /// One entry per refrigerant size setting. The shown name is the setting's parenthesised name,
    /// a space and its size text, while the stored value is the separate property size text, so
    /// name and value differ.
    /// </summary>
    private static ValueList CreateValueList_RefrigerantSizeSetting(Database database)
    {
        ValueList valueList = new ValueList();
        for (int i = 0; i < database.RefrigerantSizeSetting.Count; i++)
        {
            string prefix = database.RefrigerantSizeSetting.get_NameTextWithParenthesis(i) + " ";
            ValueListItem valueListItem = new ValueListItem();
            valueListItem.Name = prefix + database.RefrigerantSizeSetting.get_SizeText(i);
            valueListItem.Value = database.RefrigerantSizeSetting.get_SizeTextOfProperty(i);
            valueList.Add(valueListItem);
        }
        // In plan mode a fixed undecidedSize entry is added last, with the same text as name and
        // value.
        if (Application.PlanMode)
        {
            string undecidedSize = "サイズ未定";
            valueList.Add(undecidedSize, undecidedSize);
        }
        return valueList;
    }

    /// <summary>
    /// Copies the shared value list for valueListID. For the two duct IDs, the list is swapped to
    /// the cardboard variant when the selection is a cardboard duct, e.g. "Duct_WH" becomes
    /// "CardboardRectDuct_WH".
    /// </summary>
    private static ValueList CreateValueList_PipeOrDuctSize(string valueListID, Database database)
    {
        string text = valueListID;
        if (valueListID == "Duct_WH" || valueListID == "Duct_Phi")
        {
            DbEntities propertySelectedEntities = database.GetPropertySelectedEntities();
            if (propertySelectedEntities != null)
            {
                foreach (DbEntity value in propertySelectedEntities.Values)
                {
                    // Only the first FacilityEntity in the selection decides; the break ends the
                    // loop whether or not it is cardboard.
                    if (value is FacilityEntity facilityEntity)
                    {
                        if (facilityEntity.IsCardboardDuct())
                        {
                            text = text.Replace("Duct", "CardboardRectDuct");
                        }
                        break;
                    }
                }
            }
        }
        ValueList valueList = new ValueList();
        valueList.AddRange(Application.ValueLists[text]);
        // The test uses the original valueListID, so the six listed electrical pipe IDs never get
        // the plan-mode undecided entry, and every other ID does in plan mode.
        if (Application.PlanMode && valueListID != "Pipe_ElThin" && valueListID != "Pipe_ElThick" && valueListID != "Pipe_ElMetal" && valueListID != "Pipe_ElSteel" && valueListID != "Pipe_ElPoly" && valueListID != "Pipe_ElFlexible")
        {
            string undecidedSize = "サイズ未定";
            valueList.Add(undecidedSize, undecidedSize);
        }
        return valueList;
    }

    /// <summary>
    /// Bus duct sizes come from the first selected facility entity that has a PartsSubSet. Failing
    /// that, the item names of the first one that has a PartsFolder are used. With neither, or no
    /// selection, the list is empty.
    /// </summary>
    private static ValueList CreateValueList_BusductSize(Database database)
    {
        ValueList valueList = new ValueList();
        DbEntities propertySelectedEntities = database.GetPropertySelectedEntities();
        if (propertySelectedEntities != null)
        {
            foreach (DbEntity value in propertySelectedEntities.Values)
            {
                if (value is FacilityEntity facilityEntity && facilityEntity.GetPartsSubSet() is PartsSubSet partsSubSet)
                {
                    foreach (BusductSizeInfo busductSize in partsSubSet.GetBusductSizeList())
                    {
                        valueList.Add(busductSize.Name, busductSize.Name);
                    }
                    return valueList;
                }
            }
            // This second pass runs only when no selected entity gave a PartsSubSet.
            foreach (DbEntity value in propertySelectedEntities.Values)
            {
                if (value is FacilityEntity facilityEntity && facilityEntity.GetPartsFolder() is PartsFolder partsFolder)
                {
                    valueList = new ValueList();
                    foreach (string itemName in partsFolder.ItemNames)
                    {
                        valueList.Add(itemName, itemName);
                    }
                    return valueList;
                }
            }
        }
        return valueList;
    }

    /// <summary>
    /// Starts with an empty entry, then adds each wall material name loaded from the settings in
    /// load order, without removing repeats.
    /// </summary>
    private static ValueList CreateValueList_WallMaterialName()
    {
        ValueList valueList = new ValueList();
        valueList.Add(string.Empty, string.Empty);
        WallInfos wallInfos = new WallInfos();
        wallInfos.Load(Application.Settings);
        foreach (WallInfo info in wallInfos.Infos)
        {
            valueList.Add(info.WallMaterialName, info.WallMaterialName);
        }
        return valueList;
    }

    /// <summary>
    /// Built the same way as the wall list, from the floor material infos.
    /// </summary>
    private static ValueList CreateValueList_FloorMaterialName()
    {
        ValueList valueList = new ValueList();
        valueList.Add(string.Empty, string.Empty);
        FloorMaterialInfos floorMaterialInfos = new FloorMaterialInfos();
        floorMaterialInfos.Load(Application.Settings);
        foreach (FloorMaterialInfo info in floorMaterialInfos.Infos)
        {
            valueList.Add(info.FloorMaterialName, info.FloorMaterialName);
        }
        return valueList;
    }

    /// <summary>
    /// Certification numbers from the fire compartment parts settings, each non-empty number once,
    /// in load order.
    /// </summary>
    private static ValueList CreateValueList_FireCompartmentPartsCertificationNumber()
    {
        ValueList valueList = new ValueList();
        FireCompartmentPartsInfos fireCompartmentPartsInfos = new FireCompartmentPartsInfos();
        fireCompartmentPartsInfos.Load(Application.Settings);
        foreach (FireCompartmentPartsInfo partsInfo in fireCompartmentPartsInfos.PartsInfos)
        {
            string certificationNumber = partsInfo.CertificationNumber;
            if (!string.IsNullOrEmpty(certificationNumber) && !valueList.ContainsName(certificationNumber))
            {
                valueList.Add(new ValueListItem(certificationNumber, certificationNumber));
            }
        }
        return valueList;
    }

    /// <summary>
    /// Shows each fire compartment type's name, and stores its type and name joined by a backslash,
    /// e.g. type T and name N store "T\N".
    /// </summary>
    private static ValueList CreateValueList_DivisionTypeValueName()
    {
        FireCompartmentTypes fireCompartmentTypes = new FireCompartmentTypes();
        fireCompartmentTypes.Load(Application.ValueLists["FireCompartmentDivisionType"], Application.Settings);
        ValueList valueList = new ValueList();
        foreach (FireCompartmentType type in fireCompartmentTypes.Types)
        {
            string name = type.Name;
            string separator = "\\";
            valueList.Add(name, type.Type.ToString() + separator + name);
        }
        return valueList;
    }

    /// <summary>
    /// The nominal diameters of the round sleeves in the outer-diameter settings, each once and
    /// in increasing order.
    /// </summary>
    private static ValueList CreateValueList_SleeveOuterDiameterSettingsNominalDiameter(Database database)
    {
        SleeveOuterDiameterSettings settings = Application.SleeveOuterDiameterSettings;
        List<double> diameters = new List<double>();
        // The five cylinder setting lists are merged. A diameter is kept once when values compare
        // exactly equal as doubles, and List.Sort then puts them in increasing order.
        foreach (SleeveOuterDiameterCylinderSettingList list in new SleeveOuterDiameterCylinderSettingList[] { settings.GetCylinderKamiList(), settings.GetCylinderZituList(), settings.GetCylinderZituTubaList(), settings.GetCylinderTetuList(), settings.GetCylinderVUList() })
        {
            foreach (SleeveOuterDiameterCylinderSetting setting in list.List)
            {
                if (!diameters.Contains(setting.SleeveNominalDiameter))
                {
                    diameters.Add(setting.SleeveNominalDiameter);
                }
            }
        }
        diameters.Sort();
        ValueList valueList = new ValueList();
        foreach (double diameter in diameters)
        {
            // StringConvert formats each diameter, and that text serves as both name and value.
            string text = StringConvert.ToString(diameter);
            valueList.Add(text, text);
        }
        return valueList;
    }

    /// <summary>
    /// Turns the parameter list stored under key into entries that use each text as both name and
    /// value, keeping its order.
    /// </summary>
    private static ValueList CreateValueList_SleeveNumberPrefixSuffix(string key)
    {
        List<string> list = Application.Parameters.GetList(key);
        ValueList valueList = new ValueList();
        for (int i = 0; i < list.Count; i++)
        {
            string text = list[i];
            valueList.Add(text, text);
        }
        return valueList;
    }

    /// <summary>
    /// Starts with a fixed undecided entry, then adds the database Purpose entities in the order
    /// set by PurposeOrder, loaded from the document settings. For each ordered name, the first
    /// Purpose with that name is added and the search stops. Purposes whose names are not in the
    /// order are left out.
    /// </summary>
    private static ValueList CreateValueList_FreePurposeNameProperty(Database database, string key)
    {
        ValueList valueList = new ValueList();
        string text = "未定";
        valueList.Add(text, text);
        PurposeOrder purposeOrder = new PurposeOrder(Application.PurposeList);
        purposeOrder.Load(database.DocumentSettings);
        for (int i = 0; i < purposeOrder.Count; i++)
        {
            foreach (Purpose purpose in database.get_Entities(typeof(Purpose)))
            {
                if (purpose.Name == purposeOrder[i])
                {
                    valueList.Add(purpose.Name, purpose.Name);
                    break;
                }
            }
        }
        return valueList;
    }

    /// <summary>
    /// The part of valueListID after the fixed prefix picks the purpose kind, e.g.
    /// "Command.Facility.SystemPurposeDuct" gives "Duct". The bare prefix gives "" and takes every
    /// purpose. An ID without the prefix returns an empty list.
    /// </summary>
    private static ValueList CreateValueList_SystemPurpose(string valueListID, Database database)
    {
        string kind = valueListID.Replace("Command.Facility.SystemPurpose", "");
        ValueList valueList = new ValueList();
        if (kind == valueListID)
        {
            return valueList;
        }
        // Keeps the item names of each PurposeList category as one group, in category order, so
        // the output follows that grouping.
        List<List<string>> purposeNameLists = new List<List<string>>();
        foreach (PurposeCategory purposeCategory in Application.PurposeList)
        {
            List<string> purposeNames = new List<string>();
            foreach (PurposeItem item in purposeCategory)
            {
                purposeNames.Add(item.Name);
            }
            purposeNameLists.Add(purposeNames);
        }
        List<Purpose> purposes = new List<Purpose>();
        foreach (Purpose purpose in database.get_Entities(typeof(Purpose)))
        {
            if ((kind == "Pipe" && purpose.IsPipe()) || (kind == "Duct" && purpose.IsDuct()) || (kind == "ElRack" && purpose.IsElRack()) || (kind == "ElDuct" && purpose.IsElDuct()) || (kind == "ElLaceway" && purpose.IsElLaceway()) || (kind == "ElBusduct" && purpose.IsElBusduct()) || (kind == "ElCablePipe" && purpose.IsElCablePipe()) || (kind == "ElPipe" && purpose.IsElPipe()) || kind == "")
            {
                purposes.Add(purpose);
            }
        }
        // Purposes are listed category by category, and inside a category by the order of its item
        // names. Each purpose is removed once matched, so it appears only once. Purposes whose
        // PurposeType matches no item are left out.
        if (purposes.Count > 0)
        {
            foreach (List<string> names in purposeNameLists)
            {
                List<Purpose> matchedPurposes = new List<Purpose>();
                foreach (string key in names)
                {
                    for (int i = 0; i < purposes.Count; i++)
                    {
                        if (purposes[i].PurposeType == key)
                        {
                            matchedPurposes.Add(purposes[i]);
                            // Stepping i back re-checks the element that RemoveAt shifted into
                            // slot i.
                            purposes.RemoveAt(i);
                            i--;
                        }
                    }
                }
                for (int j = 0; j < matchedPurposes.Count; j++)
                {
                    string displayNameOfPurposeType = Application.PurposeList.GetDisplayNameOfPurposeType(matchedPurposes[j].PurposeType);
                    uint id = matchedPurposes[j].ID;
                    // The shown text is the purpose type's display name, and the value is the
                    // entity ID as decimal text.
                    valueList.Add(displayNameOfPurposeType, id.ToString());
                }
            }
        }
        return valueList;
    }

    /// <summary>
    /// Refills the editor's viewport names from its own database each time it is shown, so the
    /// names stay current.
    /// </summary>
    private static void DropDownViewportNamesEditor_Shown(object sender, EventArgs e)
    {
        DropDownViewportNamesEditor obj = (DropDownViewportNamesEditor)sender;
        obj.Items = GetViewportNames(obj.Database, false);
    }

    /// <summary>
    /// SplitCapPath splits path into a folder path, a cap path, L45 text and ID text. With no cap
    /// path, the result is the folder's name property. With a cap, the cap name is added from the
    /// first character where it differs from the base name, e.g. base "ABC" and cap "ABD" give
    /// "ABC+D", with "+" and the L45 text placed before it when present. Either folder missing
    /// gives null.
    /// </summary>
    private static string GetJointName(Database database, string path)
    {
        string text = null;
        string capPath = null;
        string l45Text = null;
        string idText = null;
        PartsSubSet.SplitCapPath(path, ref text, ref capPath, ref l45Text, ref idText);
        PartsFolder partsFolder = database.CachePartsSheets.GetPartsFolder(text);
        if (partsFolder == null)
        {
            return null;
        }
        string propertyValue = partsFolder.GetPropertyValue("名称");
        if (string.IsNullOrEmpty(capPath))
        {
            return propertyValue;
        }
        PartsFolder partsFolder2 = database.CachePartsSheets.GetPartsFolder(capPath);
        if (partsFolder2 == null)
        {
            return null;
        }
        string propertyValue2 = partsFolder2.GetPropertyValue("名称");
        // Only positions inside both names are compared. If the cap name matches the base name
        // over their shared length, the plain base name is returned and the L45 text is dropped.
        int i;
        for (i = 0; i < propertyValue2.Length; i++)
        {
            if (i < propertyValue.Length && propertyValue2[i] != propertyValue[i])
            {
                if (!string.IsNullOrEmpty(l45Text))
                {
                    propertyValue = propertyValue + "+" + l45Text;
                }
                return propertyValue + "+" + propertyValue2.Substring(i);
            }
        }
        return propertyValue;
    }
}
