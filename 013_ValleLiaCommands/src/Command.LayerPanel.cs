/*
 * Builds and drives the layer panel that a command shows, and turns the panel's selection into
 * database layer IDs. The AddLayerPanel and AddFacilityLayerPanel overloads create the panel from
 * the shared database field, insert it, and only then enable its events. AddFacilityLayerPanel can
 * also rebuild an existing panel on reset, and it sets purposeLayerPanelMode and a purpose mask
 * chosen by material mode. The SetDefaultLayerInfo and SetLayer families then choose which layer
 * the panel shows, and purposeLayerPanelMode makes SetDefaultLayerInfo accept only keys of layers
 * that already exist. GetLayerID and its overloads look a layer up by name and file name and
 * create a database layer when none matches; the methods that read the panel's selection return 0
 * until a panel has been added.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using static ValleLia.Drawing.Layer;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Full form of the plain layer panel setup, to which the shorter overloads forward.
        /// Nothing happens when a panel already exists, so a second call with other arguments is
        /// ignored. There is no reset flag, and purposeLayerPanelMode is left as it is.
        /// </summary>
        protected void AddLayerPanel(LayerPanelValueType valueType, string layerKey, int defaultPenColor, int defaultPenWidth, int defaultPenPattern, bool manualMode, int insertIndex)
        {
            // layerPanel is the shared field that every other method here reads, so this check
            // also means a facility panel built earlier blocks this setup.
            if (layerPanel == null)
            {
                layerPanel = new LayerPanel(valueType);
                layerPanel.Colors = database.Colors;
                layerPanel.Widths = database.Widths;
                layerPanel.Patterns = database.Patterns;
                layerPanel.Purposes = GetSortedPurposes();
                layerPanel.PurposeEntities = database.FindEntities(typeof(ValleLia.Entities.Facility.Purpose));
                layerPanel.Comparer = GetLayerComparer(database, 3);
                layerPanel.LayerGroups = GetLayerGroups();
                layerPanel.Command = this;
                layerPanel.Layers = database.Layers;
                layerPanel.LayerKey = layerKey;
                layerPanel.SetDefaultDesign(defaultPenColor, defaultPenWidth, defaultPenPattern);
                layerPanel.ManualMode = manualMode;

                // Index every PartsSubSet entity by its ID for the panel; if two entities share an
                // ID, the one enumerated last wins.
                Dictionary<uint, ValleLia.Entities.Facility.PartsSubSet> partsSubSetDic = new Dictionary<uint, ValleLia.Entities.Facility.PartsSubSet>();
                var entities = database.FindEntities(typeof(ValleLia.Entities.Facility.PartsSubSet));
                foreach (ValleLia.Entities.Facility.PartsSubSet p in entities.Values)
                {
                    partsSubSetDic[p.ID] = p;
                }
                layerPanel.PartsSubSetDic = partsSubSetDic;

                // Masks are added in a fixed order: the whole-drawing mask at index 0 from
                // database.LayerMask, then one mask per layout in LayoutOrder sequence, skipping
                // slots whose layout is null, and finally the current layout is marked when there
                // is one.
                layerPanel.SetAllMask(0, "全体", database.LayerMask);
                for (int i = 0; i < database.LayoutOrder.Length; i++)
                {
                    ValleLia.Drawing.Layout l = database.Layouts[database.LayoutOrder[i]];
                    if (l != null)
                    {
                        layerPanel.AddLayoutMask(l);
                    }
                }
                if (database.CurrentLayout != null)
                {
                    layerPanel.SetCurrentLayoutMask(database.CurrentLayout.ID);
                }
                // Events are switched on only after the panel is filled and inserted, and
                // OnLayerChanged is then raised once by hand so listeners see the starting layer.
                InsertPanel(insertIndex, layerPanel, false, true);
                layerPanel.EnabledEvent = true;
                OnLayerChanged();
            }
        }

        /// <summary>
        /// Inserts the panel at index 0.
        /// </summary>
        protected void AddLayerPanel(LayerPanelValueType valueType, string layerKey, int defaultPenColor, int defaultPenWidth, int defaultPenPattern, bool manualMode)
        {
            AddLayerPanel(valueType, layerKey, defaultPenColor, defaultPenWidth, defaultPenPattern, manualMode, 0);
        }

        /// <summary>
        /// Manual mode off, inserted at index 0.
        /// </summary>
        protected void AddLayerPanel(LayerPanelValueType valueType, string layerKey, int defaultPenColor, int defaultPenWidth, int defaultPenPattern)
        {
            AddLayerPanel(valueType, layerKey, defaultPenColor, defaultPenWidth, defaultPenPattern, false, 0);
        }

        /// <summary>
        /// Uses pen color 7, width 1 and pattern 1 as the default design, with manual mode off.
        /// </summary>
        protected void AddLayerPanel(LayerPanelValueType valueType, string layerKey, int insertIndex)
        {
            AddLayerPanel(valueType, layerKey, 7, 1, 1, false, insertIndex);
        }

        /// <summary>
        /// Same defaults as above (7, 1, 1, manual mode off), inserted at index 0.
        /// </summary>
        protected void AddLayerPanel(LayerPanelValueType valueType, string layerKey)
        {
            AddLayerPanel(valueType, layerKey, 7, 1, 1, false, 0);
        }

        /// <summary>
        /// Builds a purpose-filtered layer panel for a facility material mode. With isReset true, a
        /// new panel is built and assigned even when one exists, and it is always inserted at index
        /// 0. Without isReset, an existing panel is kept untouched.
        /// </summary>
        protected void AddFacilityLayerPanel(int materialMode, SubMaterialMode subMaterialMode, string subKey, bool manualMode , bool isReset)
        {
            if (layerPanel == null || isReset)
            {
                LayerPanelValueType layerPanelValueType;
                // Value type: 0 gives Pipe, 1 gives Duct, 21 gives AutomaticConnection, and every other
                // value, including 22 and 23, gives Electric (conduits).
                if (materialMode == 0)
                {
                    layerPanelValueType = LayerPanelValueType.Pipe;
                }
                else if (materialMode == 1)
                {
                    layerPanelValueType = LayerPanelValueType.Duct;
                }
                else if (materialMode == 21)
                {
                    layerPanelValueType = LayerPanelValueType.AutomaticConnection;
                }
                else
                {
                    layerPanelValueType = LayerPanelValueType.Electric;
                }
                string layerKey = "";

                // The plan-mode prefix is added only for modes below 2. With Application.PlanMode
                // on, mode 0 yields the prefix plus its own fragment, while mode 6 gets its
                // fragment alone.
                if (materialMode < 2 && Application.PlanMode)
                {
                    layerKey = "設計";
                }
                // Modes 9 to 17 and any mode above 23 add nothing, so their key stays empty. A
                // negative mode is below 2, so it can get the plan prefix alone.
                switch (materialMode)
                {
                    case 0:
                        layerKey += "配管";
                        break;
                    case 1:
                        layerKey += "ダクト";
                        break;
                    case 2:
                        layerKey += "ケーブルラック";
                        break;
                    case 3:
                        layerKey += "ケーブルダクト";
                        break;
                    case 4:
                        layerKey += "レースウェイ";
                        break;
                    case 5:
                        layerKey += "バスダクト";
                        break;
                    case 6:
                        layerKey += "電線管";
                        break;
                    case 7:
                        layerKey += "電気";
                        break;
                    case 8:
                        layerKey += "ケーブル";
                        break;
                    case 9:
                        break;
                    case 10:
                        break;
                    case 11:
                        break;
                    case 12:
                        break;
                    case 13:
                        break;
                    case 14:
                        break;
                    case 15:
                        break;
                    case 16:
                        break;
                    case 17:
                        break;
                    case 18:
                        layerKey += "配線";
                        break;
                    case 19:
                        layerKey += "器具";
                        break;
                    case 20:
                        layerKey += "エンド伏せ";
                        break;
                    case 21:
                        layerKey += "自動接続";
                        break;
                    case 22:
                        layerKey += "自動接続(排煙)";
                        break;
                    case 23:
                        layerKey += "自動接続(一般配管)";
                        break;
                }

                // Collect the purposes this mode may use; the panel receives this list as
                // PurposeMask.
                ValleLia.Databases.DbEntities purposeMask = new ValleLia.Databases.DbEntities();
                foreach (ValleLia.Databases.DbEntity e in database.FindEntities(typeof(ValleLia.Entities.Facility.Purpose)).Values)
                {
                    ValleLia.Entities.Facility.Purpose purpose = (ValleLia.Entities.Facility.Purpose)e;
                    bool purposeMatches;
                    // Mode 7 is the only case that looks at subMaterialMode: ElBox narrows it to
                    // IsEl3D, and anything else uses IsElectric. Modes 9 to 17, 21, 23 and any
                    // unlisted mode fall back to IsPipe, so mode 22 is the only
                    // automatic-connection mode with its own test.
                    switch (materialMode)
                    {
                        case 0:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 1:
                            purposeMatches = purpose.IsDuct();
                            break;
                        case 2:
                            purposeMatches = purpose.IsElRack();
                            break;
                        case 3:
                            purposeMatches = purpose.IsElDuct();
                            break;
                        case 4:
                            purposeMatches = purpose.IsElLaceway();
                            break;
                        case 5:
                            purposeMatches = purpose.IsElBusduct();
                            break;
                        case 6:
                            purposeMatches = purpose.IsElPipe();
                            break;
                        case 7:
                            if (subMaterialMode == SubMaterialMode.ElBox)
                            {
                                purposeMatches = purpose.IsEl3D();
                            }
                            else
                            {
                                purposeMatches = purpose.IsElectric();
                            }
                            break;
                        case 8:
                            purposeMatches = purpose.IsElCablePipe();
                            break;
                        case 9:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 10:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 11:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 12:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 13:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 14:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 15:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 16:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 17:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 18:
                            purposeMatches = purpose.IsElWire();
                            break;
                        case 19:
                            purposeMatches = purpose.IsElMachine();
                            break;
                        case 20:
                            purposeMatches = purpose.IsElectric();
                            break;
                        case 21:
                            purposeMatches = purpose.IsPipe();
                            break;
                        case 22:
                            purposeMatches = purpose.IsSmokeExhaust();
                            break;
                        case 23:
                            purposeMatches =  purpose.IsPipe();
                            break;
                        default:
                            purposeMatches = purpose.IsPipe();
                            break;
                    }
                    if (purposeMatches)
                    {
                        purposeMask.Add(e);
                    }
                }
                // Same ID index of PartsSubSet entities as in AddLayerPanel, with later duplicates
                // overwriting earlier ones.
                Dictionary<uint, ValleLia.Entities.Facility.PartsSubSet> partsSubSetDic = new Dictionary<uint, PartsSubSet>();
                var entities = database.FindEntities(typeof(ValleLia.Entities.Facility.PartsSubSet));
                foreach (ValleLia.Entities.Facility.PartsSubSet p in entities.Values)
                {
                    partsSubSetDic[p.ID] = p;
                }

                // Unlike AddLayerPanel, no default pen design is set here. PurposeMode, SubKey and
                // PurposeMask are set instead, and SpuitCommandCustomized is called after all
                // other properties are assigned.
                layerPanel = new LayerPanel(layerPanelValueType);
                layerPanel.Colors = database.Colors;
                layerPanel.Widths = database.Widths;
                layerPanel.Patterns = database.Patterns;
                layerPanel.Purposes = GetSortedPurposes();
                layerPanel.PurposeEntities = database.FindEntities(typeof(ValleLia.Entities.Facility.Purpose));
                layerPanel.PartsSubSetDic = partsSubSetDic;
                layerPanel.LayerGroups = GetLayerGroups();
                layerPanel.PurposeMode = true;
                layerPanel.SubKey = subKey;
                layerPanel.PurposeMask = purposeMask;
                layerPanel.Comparer = GetLayerComparer(database, 3);
                layerPanel.Command = this;
                layerPanel.Layers = database.Layers;
                layerPanel.LayerKey = layerKey;
                layerPanel.ManualMode = manualMode;
                layerPanel.SpuitCommandCustomized();

                // Same mask order as AddLayerPanel: the whole mask at 0, then layouts in
                // LayoutOrder, then the current layout.
                layerPanel.SetAllMask(0, "全体", database.LayerMask);
                for (int i = 0; i < database.LayoutOrder.Length; i++)
                {
                    ValleLia.Drawing.Layout layout = database.Layouts[database.LayoutOrder[i]];
                    if (layout != null)
                    {
                        layerPanel.AddLayoutMask(layout);
                    }
                }
                if (database.CurrentLayout != null)
                {
                    layerPanel.SetCurrentLayoutMask(database.CurrentLayout.ID);
                }
                // Set before OnLayerChanged runs, so that later SetDefaultLayerInfo calls treat
                // this panel as purpose-filtered and accept only keys of existing layers.
                purposeLayerPanelMode = true;
                InsertPanel(0, layerPanel, false, true);
                layerPanel.EnabledEvent = true;
                OnLayerChanged();
            }
        }

        /// <summary>
        /// No reset, so an existing panel is kept.
        /// </summary>
        protected void AddFacilityLayerPanel(int materialMode, SubMaterialMode subMaterialMode, string subKey, bool manualMode)
        {
            AddFacilityLayerPanel(materialMode, subMaterialMode, subKey, manualMode, false);
        }

        /// <summary>
        /// Manual mode off and no reset.
        /// </summary>
        protected void AddFacilityLayerPanel(int materialMode, SubMaterialMode subMaterialMode, string subKey)
        {
            AddFacilityLayerPanel(materialMode, subMaterialMode, subKey, false, false);
        }

        /// <summary>
        /// No sub material mode, so mode 7 filters with IsElectric; manual mode off, no reset.
        /// </summary>
        protected void AddFacilityLayerPanel(int materialMode, string subKey)
        {
            AddFacilityLayerPanel(materialMode, SubMaterialMode.None, subKey, false, false);
        }

        /// <summary>
        /// Applies a default design and default layer to an existing panel and does nothing without
        /// one. CreateLayerInSetLayerKey holds createLayer only during the SetDefaultLayer call and
        /// is cleared afterwards, so it never carries over to later key changes.
        /// </summary>
        protected void SetDefaultLayerInfo(LayerPanelValueType valueType, string layerKey, int defaultPenColor, int defaultPenWidth, int defaultPenPattern, bool createLayer, bool noChangeDefaultLayerName)
        {
            LayerPanel lp = layerPanel;
            if (lp != null)
            {
                lp.SetDefaultDesign(defaultPenColor, defaultPenWidth, defaultPenPattern);
                lp.CreateLayerInSetLayerKey = createLayer;
                if(!purposeLayerPanelMode)
                {
                    lp.SetDefaultLayer(valueType, layerKey, noChangeDefaultLayerName);
                }
                else
                {
                    // In purpose mode, a key is passed only if a layer with that name already
                    // exists. For example, a key that names no layer results in
                    // SetDefaultLayer(valueType, "", noChangeDefaultLayerName).
                    if(database.Layers.FindLayer(layerKey) != null)
                    {
                        lp.SetDefaultLayer(valueType, layerKey, noChangeDefaultLayerName);
                    }
                    else
                    {
                        lp.SetDefaultLayer(valueType, "", noChangeDefaultLayerName);
                    }
                }
                lp.CreateLayerInSetLayerKey = false;

            }
        }

        /// <summary>
        /// Keeps the default layer name changeable (noChangeDefaultLayerName false).
        /// </summary>
        protected void SetDefaultLayerInfo(LayerPanelValueType valueType, string layerKey, int defaultPenColor, int defaultPenWidth, int defaultPenPattern, bool createLayer)
        {
            SetDefaultLayerInfo(valueType, layerKey, defaultPenColor, defaultPenWidth, defaultPenPattern, createLayer, false);
        }

        /// <summary>
        /// Sets the design, then the key through SetDefaultLayerInfo(string, bool); both steps are
        /// skipped when there is no panel.
        /// </summary>
        protected void SetDefaultLayerInfo(string layerKey, int defaultPenColor, int defaultPenWidth, int defaultPenPattern, bool createLayer)
        {
            LayerPanel lp = layerPanel;
            if (lp != null)
            {
                lp.SetDefaultDesign(defaultPenColor, defaultPenWidth, defaultPenPattern);
                SetDefaultLayerInfo(layerKey, createLayer);
            }
        }

        /// <summary>
        /// As above, with createLayer false.
        /// </summary>
        protected void SetDefaultLayerInfo(string layerKey, int defaultPenColor, int defaultPenWidth, int defaultPenPattern)
        {
            LayerPanel lp = layerPanel;
            if (lp != null)
            {
                lp.SetDefaultDesign(defaultPenColor, defaultPenWidth, defaultPenPattern);
                SetDefaultLayerInfo(layerKey, false);
            }
        }

        /// <summary>
        /// Assigns LayerKey with CreateLayerInSetLayerKey raised only for this one assignment. In
        /// purpose mode, a key that matches no existing layer becomes an empty string instead.
        /// </summary>
        protected void SetDefaultLayerInfo(string layerKey, bool createLayer)
        {
            LayerPanel lp = layerPanel;
            if (lp != null)
            {
                lp.CreateLayerInSetLayerKey = createLayer;
                if(!purposeLayerPanelMode)
                {
                    lp.LayerKey = layerKey;
                }
                else
                {
                    if(database.Layers.FindLayer(layerKey)!=null)
                    {
                        lp.LayerKey = layerKey;
                    }
                    else
                    {
                        lp.LayerKey = "";
                    }
                }
                lp.CreateLayerInSetLayerKey = false;
            }
        }

        /// <summary>
        /// No layer creation while setting the key.
        /// </summary>
        protected void SetDefaultLayerInfo(string layerKey)
        {
            SetDefaultLayerInfo(layerKey, false);
        }

        /// <summary>
        /// Needs a panel to have been added first, since layerPanel is used directly here.
        /// </summary>
        protected void SetDefaultSingleLayerInfo(int defaultPenWidth, int defaultPenPattern)
        {
            layerPanel.SetDefaultSingleDesign(defaultPenWidth, defaultPenPattern);
        }

        /// <summary>
        /// Rebinds the panel to database.Layers and re-resolves its selection by name and file
        /// name, since the selected object may belong to the old collection. If no layer matches,
        /// the panel gets a copy with ID 0, which GetSelectedLayerID reports as 0 and which
        /// GetLayerID(Layer) will later create in the database.
        /// </summary>
        protected void UpdateLayersOfLayerPanel()
        {
            if (layerPanel != null)
            {
                layerPanel.Layers = database.Layers;
                ValleLia.Drawing.Layer l = layerPanel.SelectedLayer;
                if (l != null)
                {
                    ValleLia.Drawing.Layer lnew = database.Layers.FindLayer(l.Name, l.Filename);
                    // Events are off during the swap so the reselection does not raise the panel's
                    // change events; they are turned back on after either branch.
                    layerPanel.EnabledEvent = false;
                    if (lnew != null)
                    {
                        layerPanel.SelectedLayer = lnew;
                    }
                    else
                    {
                        ValleLia.Drawing.Layer l0 = new ValleLia.Drawing.Layer();
                        l0.Copy(l);
                        l0.ID = 0;
                        layerPanel.SelectedLayer = l0;
                    }
                    layerPanel.EnabledEvent = true;
                }
            }
        }
        /// <summary>
        /// Tries the named layer first, and treats it as accepted when the panel's LayerName reads
        /// back the same value. Otherwise, provided the panel has layers, the first layer in
        /// database.Layers whose purpose has a PurposeType equal to systemPurpose is chosen. If
        /// none matches, the panel keeps whatever the failed assignment left.
        /// </summary>
        protected void SetLayer(string layerName, string systemPurpose)
        {
            LayerPanel lp = layerPanel;
            if (lp != null)
            {
                lp.LayerName = layerName;
                if (layerPanel.LayerName == layerName)
                {
                    return;
                }
                if (layerPanel.Layers == null)
                {
                    return;
                }
                foreach (ValleLia.Drawing.Layer l in database.Layers.LayerCollection)
                {
                    uint purposeID = l.PurposeID;
                    // Layers with no purpose, or whose PurposeID finds no Purpose entity, yield
                    // null here and are skipped.
                    ValleLia.Entities.Facility.Purpose p = database.FindEntity(purposeID) as ValleLia.Entities.Facility.Purpose;
                    if (p != null && p.PurposeType == systemPurpose)
                    {
                        layerPanel.LayerName = l.Name;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Plain name assignment, with no fallback and no effect when there is no panel.
        /// </summary>
        protected void SetLayer(string layerName)
        {
            LayerPanel lp = layerPanel;
            if (lp != null)
            {
                lp.LayerName = layerName;
            }
        }

        /// <summary>
        /// Selects by database ID; an unknown ID or a missing panel leaves the selection as it is.
        /// </summary>
        protected void SetLayer(uint id)
        {
            ValleLia.Drawing.Layer layer = database.Layers.FindLayer(id);
            if(layer != null)
            {
                LayerPanel lp = layerPanel;
                if (lp != null)
                {
                    lp.SelectedLayer = layer;
                }
            }
        }

        /// <summary>
        /// Same lookup as SetLayer(uint), but hands the layer to the panel's SetLayerForRebroScript
        /// instead of assigning SelectedLayer.
        /// </summary>
        protected void SetLayerForRebroScript(uint id)
        {
            ValleLia.Drawing.Layer layer = database.Layers.FindLayer(id);
            if (layer != null)
            {
                LayerPanel lp = layerPanel;
                if (lp != null)
                {
                    lp.SetLayerForRebroScript(layer);
                }
            }
        }
        /// <summary>
        /// Returns true only when the fallback path selects a layer. The result is false if there
        /// is no panel or no layer list, and also if the panel accepts layerName directly. The
        /// fallback selects the found layer through SetLayerForRebroScript when it has no purpose,
        /// or when its purpose's category is in Application.PurposeList and kind is empty or equals
        /// that category's Kind.
        /// </summary>
        protected bool SetLayerInConsiderationOfKubun(string layerName , string kind)
        {
            LayerPanel lp = layerPanel;
            if (lp == null)
            {
                return false;
            }
            lp.LayerName = layerName;
            if (layerPanel.LayerName == layerName)
            {
                return false;
            }
            if (layerPanel.Layers == null)
            {
                return false;
            }
            // The empty file name is tried first, so a layer without a file name is preferred over
            // any other layer of that name that the name-only lookup would return.
            ValleLia.Drawing.Layer l = database.Layers.FindLayer(layerName, "");
            if(l == null)
            {
                l = database.Layers.FindLayer(layerName);
            }
            if(l != null)
            {
                // A layer with PurposeID 0 has no purpose and is selected without any kind check.
                if (l.PurposeID != 0)
                {
                    foreach (ValleLia.Databases.DbEntity p in database.FindEntities(typeof(ValleLia.Entities.Facility.Purpose)).Values)
                    {
                        ValleLia.Entities.Facility.Purpose temp = p as ValleLia.Entities.Facility.Purpose;
                        if(l.PurposeID == temp.ID)
                        {
                            // Example: the layer has PurposeID 5, and purpose 5's category maps to
                            // a PurposeCategory whose Kind is "X". A kind of "X" or an empty kind
                            // selects the layer and returns true, while a kind of "Y" falls
                            // through to false.
                            PurposeCategory pc = Application.PurposeList[temp.Category];
                            if(pc != null)
                            {
                                if(string.IsNullOrEmpty(kind))
                                {
                                    SetLayerForRebroScript(l.ID);
                                    return true;
                                }
                                else
                                {
                                    if(pc.Kind == kind)
                                    {
                                        SetLayerForRebroScript(l.ID);
                                        return true;
                                    }
                                }
                            }
                           
                        }
                    }
                }
                else
                {
                    SetLayerForRebroScript(l.ID);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Empty kind, so any purpose whose category is listed is accepted.
        /// </summary>
        protected bool SetLayerInConsiderationOfKubun(string layerName)
        {
            return SetLayerInConsiderationOfKubun(layerName, "");
        }

        /// <summary>
        /// Turns a panel layer into a database layer ID. A null layer gives 0, and a layer already
        /// present by name and file name gives its ID after CheckLayerDisplay. Otherwise a new
        /// database layer entity is created and given the selected layer's design, search point,
        /// purpose, parts subset, category, non-search color, layout-hiding flag, file name and
        /// group names.
        /// </summary>
        protected uint GetLayerID(ValleLia.Drawing.Layer selectedLayer)
        {
            if (selectedLayer == null)
            {
                return 0;
            }
            ValleLia.Drawing.Layer l = database.Layers.FindLayer(selectedLayer.Name, selectedLayer.Filename);
            if (l != null)
            {
                CheckLayerDisplay(l.ID);
                return l.ID;
            }
            ValleLia.Entities.Drawing.Layer layer = (ValleLia.Entities.Drawing.Layer)database.CreateEntity(typeof(ValleLia.Entities.Drawing.Layer));
            layer.Name = selectedLayer.Name;
            layer.InitDesign(selectedLayer.PenColor, selectedLayer.PenWidth, selectedLayer.PenPattern, selectedLayer.SinglePenWidth, selectedLayer.SinglePenPattern, selectedLayer.CGColor);
            layer.InitSearchPoint(selectedLayer.SearchPoint);
            layer.PurposeID = selectedLayer.PurposeID;
            layer.PartsSubSetID = selectedLayer.PartsSubSetID;
            layer.Category = selectedLayer.Category;
            layer.SetNotSearchColorInfo(selectedLayer.UseNotSearchColor, selectedLayer.NotSearchColor, false);
            layer.HideOfCreateLayout = selectedLayer.HideOfCreateLayout;
            layer.Filename = selectedLayer.Filename;
            // Copy every group key through the layer indexer so the new layer keeps the same group
            // assignments.
            foreach (string groupKey in selectedLayer.GroupNames.Keys)
            {
                layer[groupKey] = selectedLayer.GroupNames[groupKey];
            }
           
            // The mask is initialised only when the new entity's ID differs from the source's ID,
            // as it does for a copy with ID 0. With HideOfCreateLayout set,
            // SetLayoutMaskHideWithoutCurrent is also called for the new layer.
            if (selectedLayer.ID != layer.ID)
            {
                InitLayerMask(layer.ID, layer.GroupName);

                if (selectedLayer.HideOfCreateLayout)
                {
                    SetLayoutMaskHideWithoutCurrent(layer);
                }
            }
            CheckLayerDisplay(layer.ID);
            // The panel is re-selected by name and file name with events off, so its selection
            // becomes whatever layer object database.Layers now returns for that pair.
            LayerPanel lp = layerPanel;
            if (lp != null)
            {
                lp.EnabledEvent = false;
                layerPanel.SelectedLayer = database.Layers.FindLayer(selectedLayer.Name, selectedLayer.Filename);
                layerPanel.EnabledEvent = true;
            }

            return layer.ID;
        }

        /// <summary>
        /// Finds or creates a layer by name and file name from explicit values. An empty or null
        /// name gives 0, and an existing layer is returned as is, so the design arguments apply
        /// only to a layer created here. A newly created layer always gets InitLayerMask and
        /// CheckLayerDisplay.
        /// </summary>
        protected uint GetLayerID(
            ValleLia.Drawing.Layer.LayerCategory category,
            string layerName,
            string groupName,
            short defaultColorNo,
            short defaultWidthNo,
            short defaultPatternNo,
            short defaultSingleWidthNo,
            short defaultSinglePatternNo,
            uint cgColor,
            string filename,
            bool isUseNotSearchColor, short notSearchColorNo)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return 0;
            }
            ValleLia.Drawing.Layer l = database.Layers.FindLayer(layerName, filename);
            if (l != null)
            {
                CheckLayerDisplay(l.ID);
                return l.ID;
            }
            ValleLia.Entities.Drawing.Layer layer = (ValleLia.Entities.Drawing.Layer)database.CreateEntity(typeof(ValleLia.Entities.Drawing.Layer));
            layer.Category = category;
            layer.Name = layerName;
            layer.InitDesign(defaultColorNo, defaultWidthNo, defaultPatternNo, defaultSingleWidthNo, defaultSinglePatternNo, cgColor);
            layer.SetNotSearchColorInfo(isUseNotSearchColor, notSearchColorNo, false);
            layer.GroupName = groupName;
            layer.Filename = filename;
            InitLayerMask(layer.ID, layer.GroupName);
            CheckLayerDisplay(layer.ID);

            return layer.ID;
        }

        /// <summary>
        /// Takes the non-search color settings from Application.StaticSettings.
        /// </summary>
        protected uint GetLayerID(
            ValleLia.Drawing.Layer.LayerCategory category,
            string layerName,
            string groupName,
            short defaultColorNo,
            short defaultWidthNo,
            short defaultPatternNo,
            short defaultSingleWidthNo,
            short defaultSinglePatternNo,
            uint cgColor,
            string filename)
        {
            return GetLayerID(
            category,
            layerName,
            groupName,
            defaultColorNo,
            defaultWidthNo,
            defaultPatternNo,
            defaultSingleWidthNo,
            defaultSinglePatternNo,
            cgColor,
            filename,
            Application.StaticSettings.IsUseNonSearchColor,
            Application.StaticSettings.NonSearchColor);
        }

        /// <summary>
        /// CG color 0, with the non-search color taken from the static settings.
        /// </summary>
        protected uint GetLayerID(
            ValleLia.Drawing.Layer.LayerCategory category,
            string layerName,
            string groupName,
            short defaultColorNo,
            short defaultWidthNo,
            short defaultPatternNo,
            short defaultSingleWidthNo,
            short defaultSinglePatternNo,
            string filename)
        {
            return GetLayerID(
            category,
            layerName,
            groupName,
            defaultColorNo,
            defaultWidthNo,
            defaultPatternNo,
            defaultSingleWidthNo,
            defaultSinglePatternNo,
            0,
            filename,
            Application.StaticSettings.IsUseNonSearchColor,
            Application.StaticSettings.NonSearchColor);
        }

        /// <summary>
        /// User-defined category, with single pen width and pattern 0 and CG color 0.
        /// </summary>
        protected uint GetLayerID(
            string layerName,
            string GroupName,
            short defaultColorNo,
            short defaultWidthNo,
            short defaultPatternNo,
            string filename)
        {
            return GetLayerID(
                LayerCategory.UserDef,
                layerName,
                GroupName,
                defaultColorNo,
                defaultWidthNo,
                defaultPatternNo,
                0,
                0,
                0,
                filename,
                Application.StaticSettings.IsUseNonSearchColor,
                Application.StaticSettings.NonSearchColor);
        }

        /// <summary>
        /// Same as above, with an empty file name.
        /// </summary>
        protected uint GetLayerID(
            string layerName,
            string GroupName,
            short defaultColorNo,
            short defaultWidthNo,
            short defaultPatternNo)
        {
            string filename = "";
            return GetLayerID(
                LayerCategory.UserDef,
                layerName,
                GroupName,
                defaultColorNo,
                defaultWidthNo,
                defaultPatternNo,
                0,
                0,
                0,
                filename,
                Application.StaticSettings.IsUseNonSearchColor,
                Application.StaticSettings.NonSearchColor);
        }

        /// <summary>
        /// Empty group name.
        /// </summary>
        protected uint GetLayerID(
            string layerName,
            short defaultColorNo,
            short defaultWidthNo,
            short defaultPatternNo)
        {
            return GetLayerID(layerName, "", defaultColorNo, defaultWidthNo, defaultPatternNo);
        }

        /// <summary>
        /// Default design 7, 1, 1 with empty group and file name. For example, GetLayerID("A") ends
        /// up calling the full overload with LayerCategory.UserDef, "A", "", 7, 1, 1, 0, 0, 0, ""
        /// and the static non-search settings.
        /// </summary>
        protected uint GetLayerID(
            string layerName)
        {
            return GetLayerID(layerName, "", 7, 1, 1);
        }

        /// <summary>
        /// Uses the current panel selection without a floor name.
        /// </summary>
        protected uint GetLayerID()
        {
            return GetLayerIDAndFloorCheck(null);
        }

        /// <summary>
        /// Returns 0 when there is no panel or no selection. Otherwise the selection is resolved or
        /// created through GetLayerID(Layer), and CheckLayerDisplayFloor is then called with that
        /// ID and floorName, which may be null.
        /// </summary>
        protected uint GetLayerIDAndFloorCheck(string floorName)
        {
            LayerPanel lp = layerPanel;
            if (lp == null)
            {
                return 0;
            }
            uint layerID = 0;
            ValleLia.Drawing.Layer l = lp.SelectedLayer;
            if (l != null)
            {
                layerID = GetLayerID(l);
                CheckLayerDisplayFloor(layerID, floorName);
            }
            return layerID;
        }

        /// <summary>
        /// Reads the selection's ID without looking up or creating anything. A selection not yet
        /// stored, such as the ID 0 copy from UpdateLayersOfLayerPanel, therefore reports 0, the
        /// same value as having no panel or no selection.
        /// </summary>
        protected uint GetSelectedLayerID()
        {
            LayerPanel lp = layerPanel;
            if (lp == null)
            {
                return 0;
            }
            ValleLia.Drawing.Layer l = lp.SelectedLayer;
            if (l != null)
            {
                return l.ID;
            }
            return 0;
        }

    }
}
