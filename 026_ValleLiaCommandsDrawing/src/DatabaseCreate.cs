/*
 * Builds the contents of a new document when the command starts, from template data chosen by
 * whether shared or local document settings are in use. For most settings it finds the document's
 * entity of that type, or creates one, and loads it from the template. Parts subsets must be
 * created before purposes, and purposes before layers, because later steps look up earlier
 * entities by name through the two dictionaries; an item whose reference is missing is skipped
 * with an error message. Several steps also write ordering data into the one DocumentSettings
 * entity. The start ends by giving the document a new GUID, marking it dirty, ending the command
 * and sending a follow-up command string to the main form.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Shading;
using ArticleMarkSetting = ValleLia.Entities.Facility.ArticleMarkSetting;
using ConstructDivisionSetting = ValleLia.Entities.Facility.ConstructDivisionSetting;
using CustomPropertySettings = ValleLia.Entities.Drawing.CustomPropertySettings;
using Layer = ValleLia.Entities.Drawing.Layer;
using RefrigerantSizeSetting = ValleLia.Entities.Facility.RefrigerantSizeSetting;
using SingleLineSetting = ValleLia.Entities.Facility.SingleLineSetting;
using WiringHiddenLineSetting = ValleLia.Entities.Facility.WiringHiddenLineSetting;
using WiringMarkSetting = ValleLia.Entities.Facility.WiringMarkSetting;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.Drawing
{
    public partial class DatabaseCreate : Command
    {
        /// <summary>
        /// Parts subset entities made in CreatePartsSubSet, keyed by their info name; CreatePurpose
        /// and CreateLayer turn subset names into entity IDs through it.
        /// </summary>
        private Dictionary<string, PartsSubSet> partsSubSetEntities;
        /// <summary>
        /// Purpose entities keyed by info name, filled by CreatePurpose and read by CreateLayer to
        /// find a layer's purpose ID.
        /// </summary>
        private Dictionary<string, Purpose> purposeEntities;
        /// <summary>
        /// Name of the layout set to create, taken from the second argument; it stays null with
        /// fewer than two arguments, and CreateLayouts then falls back to the selected set.
        /// </summary>
        private string layoutCreateItemName;

        public DatabaseCreate()
            : base()
        {
        }

        /// <summary>
        /// Clears the selection and records args[1] as the layout set name when given; args[0] is
        /// not read, and the method always returns true.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            if (2 <= args.Length)
            {
                layoutCreateItemName = args[1];
            }
            return true;
        }

        public override void OnStart()
        {
            // New dictionaries on each start, so names resolve only to entities created in this
            // run.
            partsSubSetEntities = new Dictionary<string, PartsSubSet>();
            purposeEntities = new Dictionary<string, Purpose>();

            // Shared mode was requested but its document folder is unavailable: the user is told,
            // and the mode is switched off so the template read below comes from local settings.
            if (Application.SharingSettings.SharingModeDocument &&
                !Application.SharingSettings.EnabledSharingDocument)
            {
                Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "新規図面");
                Application.SharingSettings.SharingModeDocument = false;
            }
            if (Application.SharingSettings.SharingModeDocument)
            {
                // In shared mode the shared read must start before any template data is read; if
                // it fails the command ends with nothing created, and ReadEndDocument is not
                // reached.
                if (!Application.SharingSettings.ReadStartDocument())
                {
                    CommandEnd();
                    return;
                }
            }

            // The flag passed here already reflects the fallback above, so a missing shared folder
            // yields local template data.
            NewDocumentData data = Application.LocalSettingsData.GetNewDocumentData(Application.SharingSettings.SharingModeDocument);

            SettingsProvider setting = data.DatabaseSettings;
            Settings.Copy(setting);
            // AutoEnvelope defaults to true only when the copied template lacks the key, so a
            // stored false is kept.
            if (!Settings.ContainsKey("AutoEnvelope"))
            {
                Settings.set_Boolean("AutoEnvelope", true);
            }

            // The floor height setting is applied only to an existing entity; none is created
            // here.
            FloorHeight floorHeight = GetFloorHeightEntity();
            if (floorHeight != null)
            {
                floorHeight.SetSetting(data.FloorHeightSetting);
            }

            // Must run before the parts subset, purpose and layer steps: it replaces the
            // DocumentSettings contents wholesale, which would wipe the orders those steps save
            // into the same entity.
            CreateDocumentSettings(data);

            CreateCustomPatterns(data);

            CreateSingleLineSetting(data);
            CreateRefrigerantSetting(data);
            CreateArticleMarkSetting(data);
            CreateWiringMarkSetting(data);
            CreateWiringHiddenLineSetting(data);
            CreateConstructDivisionSetting(data);

            // Fixed order: purposes need subset IDs, layers need purpose and subset IDs, and
            // layouts initialise their layer masks from the layers already in the database.
            CreatePartsSubSet(data);
            CreatePurpose(data);
            CreateLayer(data);
            CreateLayouts(data);

            CreateCustomPropertySettings(data);

            CreateZoneSetting(data);

            CreateElectricBoardTypeSetting(data);
            CreateElectricBoardManagementInfo();

            CreateEntityTreePropertySettings(data);

            CreateCheckModeSettingsFireCompartmentColors();

            CreateMarkerManagementInfos();

            CreateRoomSpecification();

            // Closes the shared read opened above; it is reached only when ReadStartDocument
            // succeeded, since a failure returns early.
            if (Application.SharingSettings.SharingModeDocument)
            {
                Application.SharingSettings.ReadEndDocument();
            }

            Database.GenerateDocumentGUID();

            // The return value is discarded; the call's effect is in the base class.
            GetLayerMaskEntity();
            // Marks the document dirty and then flushes pending entity updates before the command
            // ends.
            SetDirty(true, false);

            FlushUpdateEntities();
            CommandEnd();

            // Sent only after CommandEnd, so the main form runs it as a separate command on the
            // finished document.
            string command = "Doc.Purge|ResetDirty";
            Application.MainForm.OnCommand(command);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Looks up the display name for a secondary item type in the value list of that name,
        /// using the enum member name as the value; e.g. SubBoard is looked up as "SubBoard", and
        /// if that gives null or empty text the name "SubBoard" itself is the title. The cast to
        /// uint and back yields the same member.
        /// </summary>
        private string CreateElectricBoardTypeSetting_GetTitle(ElectricBoardTypeSettingSecondaryItemType itemType)
        {
            string title;

            uint id = (uint)itemType;
            string key = "ElectricBoardTypeSettingSecondaryItemType";
            title = Application.ValueLists[key].get_NameOfValue(((ElectricBoardTypeSettingSecondaryItemType)id).ToString());
            if (string.IsNullOrEmpty(title))
            {
                title = itemType.ToString();
            }

            GC.KeepAlive(this);
            return title;
        }

        private void CreateDocumentSettings(NewDocumentData data)
        {
            // Reuses an existing DocumentSettings entity or creates one; its settings are then
            // replaced by the template's, not merged.
            var entity = (DocumentSettings)FindEntity(typeof(DocumentSettings));
            if (entity == null)
            {
                entity = (DocumentSettings)CreateEntity(typeof(DocumentSettings));
            }

            entity.Settings = data.DocumentSettings;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same find-or-create pattern as the other setting steps, loading the template's custom
        /// patterns through Set.
        /// </summary>
        private void CreateCustomPatterns(NewDocumentData data)
        {
            var entity = (ValleLia.Entities.Drawing.CustomPatterns)FindEntity(typeof(ValleLia.Entities.Drawing.CustomPatterns));
            if (entity == null)
            {
                entity = (ValleLia.Entities.Drawing.CustomPatterns)CreateEntity(typeof(ValleLia.Entities.Drawing.CustomPatterns));
            }

            entity.Set(data.CustomPatterns);
            GC.KeepAlive(this);
        }

        private void CreateSingleLineSetting(NewDocumentData data)
        {
            // Find-or-create, then the single-line setting is copied from the template.
            var entity = (SingleLineSetting)FindEntity(typeof(SingleLineSetting));
            if (entity == null)
            {
                entity = (SingleLineSetting)CreateEntity(typeof(SingleLineSetting));
            }

            entity.Set(data.SingleLineSetting);

            GC.KeepAlive(this);
        }

        private void CreateRefrigerantSetting(NewDocumentData data)
        {
            // This entity type is loaded with SetSetting rather than Set.
            var entity = (RefrigerantSizeSetting)FindEntity(typeof(RefrigerantSizeSetting));
            if (entity == null)
            {
                entity = (RefrigerantSizeSetting)CreateEntity(typeof(RefrigerantSizeSetting));
            }
            entity.SetSetting(data.RefrigerantSizeSetting);
            GC.KeepAlive(this);
        }

        private void CreateArticleMarkSetting(NewDocumentData data)
        {
            // Find-or-create, then the article mark setting is loaded from the template.
            var entity = (ArticleMarkSetting)FindEntity(typeof(ArticleMarkSetting));
            if (entity == null)
            {
                entity = (ArticleMarkSetting)CreateEntity(typeof(ArticleMarkSetting));
            }
            entity.Set(data.ArticleMarkSetting);
            GC.KeepAlive(this);
        }

        private void CreateWiringMarkSetting(NewDocumentData data)
        {
            // Find-or-create, then the wiring mark setting is loaded from the template.
            var entity = (WiringMarkSetting)FindEntity(typeof(WiringMarkSetting));
            if (entity == null)
            {
                entity = (WiringMarkSetting)CreateEntity(typeof(WiringMarkSetting));
            }
            entity.Set(data.WiringMarkSetting);
            GC.KeepAlive(this);
        }

        private void CreateWiringHiddenLineSetting(NewDocumentData data)
        {
            // Find-or-create, then the wiring hidden line setting is loaded from the template.
            var entity = (WiringHiddenLineSetting)FindEntity(typeof(WiringHiddenLineSetting));
            if (entity == null)
            {
                entity = (WiringHiddenLineSetting)CreateEntity(typeof(WiringHiddenLineSetting));
            }
            entity.Set(data.WiringHiddenLineSetting);
            GC.KeepAlive(this);
        }

        private void CreateConstructDivisionSetting(NewDocumentData data)
        {
            // Find-or-create, then the construct division setting is loaded from the template.
            var entity = (ConstructDivisionSetting)FindEntity(typeof(ConstructDivisionSetting));
            if (entity == null)
            {
                entity = (ConstructDivisionSetting)CreateEntity(typeof(ConstructDivisionSetting));
            }
            entity.Set(data.ConstructDivisionSetting);
            GC.KeepAlive(this);
        }

        private void CreatePartsSubSet(NewDocumentData data)
        {
            // Creates one PartsSubSet entity per info and records it under the info's key, which
            // is the name purposes and layers refer to.
            foreach (string name in data.PartsSubSetCreateItem.PartsSubSetInfos.Infos.Keys)
            {
                var entity = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
                entity.SetPartsSubSetInfo(data.PartsSubSetCreateItem.PartsSubSetInfos.Infos[name]);
                partsSubSetEntities[name] = entity;
            }

            PartsSubSetCreateItem item = data.PartsSubSetCreateItem;
            PartsSubSetOrder order = item.PartsSubSetOrder;
            SettingsProvider differentConnections = item.DifferentConnections;
            // Subset order and different-connection settings are optional; DocumentSettings is
            // touched only when at least one is present.
            if (order != null || differentConnections != null)
            {
                var entity = (DocumentSettings)FindEntity(typeof(DocumentSettings));
                if (entity == null)
                {
                    entity = (DocumentSettings)CreateEntity(typeof(DocumentSettings));
                }
                SettingsProvider setting = entity.Settings;
                if (order != null)
                {
                    // The order is saved into the settings first; the connection settings then
                    // overwrite any keys they share with it.
                    order.Save(setting);
                }
                if (differentConnections != null)
                {
                    setting.AddByOverwrite(differentConnections);
                }
                // The changed settings are assigned back through the property, so the entity
                // receives them whether or not the getter returned a copy.
                entity.Settings = setting;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// A purpose is created only when its subset name matches a subset made in
        /// CreatePartsSubSet, and that subset's ID is stored with it; otherwise an error is
        /// reported and the purpose is left out of purposeEntities, so layers naming it are skipped
        /// as well.
        /// </summary>
        private void CreatePurpose(NewDocumentData data)
        {
            foreach (string name in data.PurposeCreateItem.PurposeInfos.Infos.Keys)
            {
                PurposeInfo info = data.PurposeCreateItem.PurposeInfos.Infos[name];
                if (partsSubSetEntities.ContainsKey(info.SubSetName))
                {
                    uint id = partsSubSetEntities[info.SubSetName].ID;
                    var entity = (Purpose)CreateEntity(typeof(Purpose));
                    entity.SetPurposeInfo(data.PurposeCreateItem.PurposeInfos.Infos[name], id);
                    purposeEntities[name] = entity;
                }
                else
                {
                    Application.Message.Error(string.Format("用途「{0}」に設定されている、材料サブセット「{1}」がないため、この用途は作成されません。",
                                                            info.Name, info.SubSetName));
                }
            }

            // The purpose order, when present, is saved into DocumentSettings by the same read,
            // save and assign-back steps as the subset order.
            PurposeOrder order = data.PurposeCreateItem.PurposeOrder;
            if (order != null)
            {
                var entity = (DocumentSettings)FindEntity(typeof(DocumentSettings));
                if (entity == null)
                {
                    entity = (DocumentSettings)CreateEntity(typeof(DocumentSettings));
                }
                SettingsProvider setting = entity.Settings;
                order.Save(setting);
                entity.Settings = setting;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the layers of the selected layer set. Only parts layers need references: the
        /// purpose ID goes into idPartsSubSet and the subset ID into id, passed in that order to
        /// SetLayerInfo, and an ID of 0 is taken to mean not found. A missing purpose is reported
        /// first even when the subset exists. Other categories are created with both IDs 0.
        /// </summary>
        private void CreateLayer(NewDocumentData data)
        {
            LayerCreateItems items = data.LayerCreateItems;
            // SelectedIndex is used directly as an index, so it must be in range for Items.
            LayerInfos infos = items.Items[items.SelectedIndex].LayerInfos;
            uint id;
            uint idPartsSubSet;
            foreach (string name in infos.Infos.Keys)
            {
                LayerInfo info = infos.Infos[name];
                // Both IDs are reset for each layer so one layer's lookups never carry over to the
                // next.
                idPartsSubSet = 0;
                id = 0;
                if (info.Category == LayerInfo.LayerCategory.PartsLayer)
                {
                    if (purposeEntities.ContainsKey(info.PurposeName))
                    {
                        idPartsSubSet = purposeEntities[info.PurposeName].ID;
                    }
                    if (partsSubSetEntities.ContainsKey(info.PartsSubSetName))
                    {
                        id = partsSubSetEntities[info.PartsSubSetName].ID;
                    }
                    if (idPartsSubSet == 0)
                    {
                        Application.Message.Error(string.Format("レイヤー「{0}」に設定されている、用途「{1}」がないため、このレイヤーは作成されません。",
                                                                info.Name, info.PurposeName));
                        continue;
                    }
                    else if (id == 0)
                    {
                        Application.Message.Error(string.Format("レイヤー「{0}」に設定されている、材料サブセット「{1}」がないため、このレイヤーは作成されません。",
                                                                info.Name, info.PartsSubSetName));
                        continue;
                    }
                }
                var entity = (Layer)CreateEntity(typeof(Layer));
                entity.SetLayerInfo(idPartsSubSet, id, info);
            }

            LayerCreateItems layerCreateItem = data.LayerCreateItems;
            // The layer groups of the same selected set are saved into DocumentSettings when
            // present.
            LayerGroups order = layerCreateItem.Items[layerCreateItem.SelectedIndex].LayerGroups;
            if (order != null)
            {
                var entity = (DocumentSettings)FindEntity(typeof(DocumentSettings));
                if (entity == null)
                {
                    entity = (DocumentSettings)CreateEntity(typeof(DocumentSettings));
                }
                SettingsProvider setting = entity.Settings;
                order.Save(setting);
                entity.Settings = setting;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Creates the layouts of the layout set named by the command's argument (the selected set
        /// when none is named or the name is not found): each with its paper, print mark and tab,
        /// and, where the set says so, a plan viewport over the whole paper at the set's scale
        /// (a denominator). Layouts whose name is already used are skipped.
        /// </summary>
        private void CreateLayouts(NewDocumentData data)
        {
            LayoutCreateItems items = data.LayoutCreateItems;
            if (items == null || items.Items.Count == 0)
            {
                return;
            }
            LayoutCreateItem item = null;
            // A named set is tried first; Find returns null when no name matches, and the selected
            // set is used only when its index is in range.
            if (!string.IsNullOrEmpty(layoutCreateItemName))
            {
                item = items.Items.Find(x => x.Name == layoutCreateItemName);
            }
            if (item == null && 0 <= items.SelectedIndex && items.SelectedIndex < items.Items.Count)
            {
                item = items.Items[items.SelectedIndex];
            }
            if (item == null || item.LayoutCreateInfos == null)
            {
                return;
            }

            foreach (LayoutCreateInfo info in item.LayoutCreateInfos.Infos)
            {
                // Layouts with an empty name, or with a name the document already has, are
                // skipped.
                if (string.IsNullOrEmpty(info.LayoutName) || Layouts.Contains(info.LayoutName))
                {
                    continue;
                }
                ValleLia.Entities.Drawing.Layout layout = (ValleLia.Entities.Drawing.Layout)CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
                layout.Name = info.LayoutName;
                layout.PaperSize = info.Size;
                layout.PrintMark = info.PrintMark;
                layout.TabColor = info.TabColor;
                layout.TabGroup = info.TabGroup;
                // Relies on the layers made by CreateLayer already being in the database.
                layout.InitializeLayerMaskFromDatabase();
                // Each new layout is inserted at position 0 of the layout order, so infos A, B, C
                // end up ordered C, B, A.
                InsertLayoutOrder(0, layout.ID);
                if (info.Viewport)
                {
                    ValleLia.Entities.Drawing.Viewport viewport = (ValleLia.Entities.Drawing.Viewport)CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport));
                    viewport.LayoutID = layout.ID;
                    // The viewport range spans the whole paper from its origin.
                    viewport.Range = new System.Drawing.RectangleF(0f, 0f, layout.PaperWidth, layout.PaperHeight);
                    // A viewport that depends on its layout is left unnamed.
                    viewport.Name = info.DependOnLayout ? "" : info.ViewportName;
                    // The set gives the scale as a denominator: 100 becomes 0.01, and 0 or a
                    // negative value becomes 1.0.
                    viewport.Scale = info.ViewportScale > 0 ? 1.0 / info.ViewportScale : 1.0;
                    viewport.SortNo = 1;
                    viewport.GridPitch = 1000;
                    viewport.SetAutoHiddenLineFromSettings();
                }
            }
            // The window was opened before the layouts were made: its tabs show them now.
            UpdateTabPanel();
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Find-or-create, then the custom, document info and drawing info property settings are
        /// loaded from the template.
        /// </summary>
        private void CreateCustomPropertySettings(NewDocumentData data)
        {
            var entity = (CustomPropertySettings)FindEntity(typeof(CustomPropertySettings));
            if (entity == null)
            {
                entity = (CustomPropertySettings)CreateEntity(typeof(CustomPropertySettings));
            }
            entity.SetCustomPropertySettings(data.CustomPropertySettings);
            entity.SetDocumentInfoPropertySettings(data.DocumentInfoPropertySettings);
            entity.SetDrawingInfoPropertySettings(data.DrawingInfoPropertySettings);
            GC.KeepAlive(this);
        }

        private void CreateZoneSetting(NewDocumentData data)
        {
            // Works on a clone, so the added categories do not change the template's zone setting.
            ZoneSetting setting = data.ZoneSetting.Clone();
            if (setting.GetRoomCategory() == null)
            {
                setting.AddRoomCategory();
            }
            if (setting.GetBoardTerritoryCategory() == null)
            {
                setting.AddBoardTerritoryCategory();
            }
            GetZoneSettingsEntity().Set(setting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Before storing the board type setting, each type gets a SubBoard secondary item if it
        /// has DistributingBoard, otherwise an Option item, each added only when absent. The type
        /// infos changed are those of data.ElectricBoardTypeSetting itself, not copies.
        /// </summary>
        private void CreateElectricBoardTypeSetting(NewDocumentData data)
        {
            var entity = (ValleLia.Entities.Facility.ElectricBoardTypeSetting)FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting));
            if (entity == null)
            {
                entity = (ValleLia.Entities.Facility.ElectricBoardTypeSetting)CreateEntity(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting));
            }
            ValleLia.Tools.ElectricBoardTypeSetting setting = data.ElectricBoardTypeSetting;
            foreach (ElectricBoardTypeSettingTypeInfo typeInfo in setting.TypeList)
            {
                bool containsModule = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.DistributingBoard);
                bool containsOption = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.Option);
                bool containsSubBoard = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.SubBoard);
                if (containsModule)
                {
                    if (!containsSubBoard)
                    {
                        typeInfo.AddSecondaryItemInfo(CreateElectricBoardTypeSetting_GetTitle(ElectricBoardTypeSettingSecondaryItemType.SubBoard),
                                                      ElectricBoardTypeSettingSecondaryItemType.SubBoard);
                    }
                }
                else
                {
                    if (!containsOption)
                    {
                        typeInfo.AddSecondaryItemInfo(CreateElectricBoardTypeSetting_GetTitle(ElectricBoardTypeSettingSecondaryItemType.Option),
                                                      ElectricBoardTypeSettingSecondaryItemType.Option);
                    }
                }
            }
            entity.Set(setting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds board management info against the document's board type setting, which in OnStart
        /// is loaded just before this call: one classification item per board type, named and
        /// identified as the type, and one main line item on the root board.
        /// </summary>
        private void CreateElectricBoardManagementInfo()
        {
            var entity = (ValleLia.Entities.Facility.ElectricBoardManagementInfo)FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo));
            if (entity == null)
            {
                entity = (ValleLia.Entities.Facility.ElectricBoardManagementInfo)CreateEntity(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo));
            }
            ValleLia.Tools.ElectricBoardManagementInfo info = new ValleLia.Tools.ElectricBoardManagementInfo();
            info.SetReferenceBoardTypeSetting(ElectricBoardTypeSetting);
            foreach (ElectricBoardTypeSettingTypeInfo typeInfo in ElectricBoardTypeSetting.TypeList)
            {
                info.AddBoardClassificationItem(typeInfo.TypeName, typeInfo.TypeId);
            }
            string mainVoltage = "6,600V";
            info.RootBoardItem.AddMainLineItem(mainVoltage);
            entity.SetElectricBoardManagementInfo(info);
            GC.KeepAlive(this);
        }

        private void CreateEntityTreePropertySettings(NewDocumentData data)
        {
            // Adds the default entries to the entity tree panel settings and saves them into the
            // document settings.
            EntityTreeSettings settings = EntityTreePanel.Settings;
            settings.AddDefSetting();
            settings.Save(Document.Settings);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the fire compartment check-mode colours from a value list whose values are hex
        /// ARGB text, e.g. "FFFF0000" parsed as 0xFFFF0000 gives opaque red. Without the list
        /// nothing changes; with it, the list must hold at least 13 entries.
        /// </summary>
        private void CreateCheckModeSettingsFireCompartmentColors()
        {
            string key = "FireCompartmentCheckModeColors";
            ValueList list;
            list = Application.ValueLists[key];
            if (list == null)
            {
                GC.KeepAlive(this);
                return;
            }
            for (int i = 0; i < 13; ++i)
            {
                Color color = Color.FromArgb(Math.StringConvert.ToInt32Hex(list[i].Value.ToString()));
                CheckModeSetting.CheckFireCompartmentColors[i] = color;
            }
            CheckModeSetting.Save(Settings);

            GC.KeepAlive(this);
        }

        private void CreateMarkerManagementInfos()
        {
            // Default marker infos replace any infos the entity already had.
            MarkerManagementInfos infos = new MarkerManagementInfos();
            infos.AddDefSetting();
            var entity = (MarkerManagement)FindEntity(typeof(MarkerManagement));
            if (entity == null)
            {
                entity = (MarkerManagement)CreateEntity(typeof(MarkerManagement));
            }
            entity.Infos = infos;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates room specification defaults from the document settings, then adds one empty
        /// floor-and-room key list and one empty parts code lookup per setting, so all three stay
        /// aligned by index.
        /// </summary>
        private void CreateRoomSpecification()
        {
            var entity = (RoomSpecification)FindEntity(typeof(RoomSpecification));
            if (entity == null)
            {
                entity = (RoomSpecification)CreateEntity(typeof(RoomSpecification));
            }
            RoomSpecificationSettings settings = new RoomSpecificationSettings();
            settings.AddDefSetting(Document.Settings);
            entity.SetRoomSpecificationSettings(settings);
            for (int i = 0; i < settings.Count; ++i)
            {
                entity.AddFloorAndRoomKeyList(new List<FloorAndRoomKeyPair>());
                entity.AddPartsCodes(new Lookup<FloorAndRoomKeyPair, string>());
            }
            GC.KeepAlive(this);
        }
    }
}
