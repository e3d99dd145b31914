/*
 * Lets a user reshape the current entity selection through this command's submenu. The filter
 * dialog removes entities from the internal and external selection lists. Append and cancel mode
 * flags and the group-select setting are toggled. The expand dialog turns the selected entities
 * into match criteria and finds similar unselected entities in the current or every database.
 * Route expansion follows a facility's route. Every operation keeps module members with their
 * module: module children are skipped when matching and are added or removed in a second pass
 * based on their parent module's ID. Each status method reads the same `items`, `externalItems`,
 * `cancelMode` and `expandSelectInfos` state that the actions change.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands
{
    /// <summary>
    /// エンティティ選択クラス
    /// </summary>
    public partial class SelectEntity : SelectItem
    {
        #region 図面モード
        /// <summary>
        /// 【サブメニュー】選択エンティティを絞り込む
        /// </summary>
        /// <param name="value">開始TabPage</param>
        private void NarrowDown(string value)
        {
            // The dialog is filled from the current selection's viewport, custom, floor, room,
            // zone, tree and layer data, plus the external reference databases, before it is
            // shown. On OK, each checked filter is read back and used to prune the selection.
            NarrowDownDialog dialog = new NarrowDownDialog();

            DrawingMode mode = GetSelectDrawingMode();
            dialog.SetDrawingMode(mode);
            dialog.SetViewportNameItems(GetViewportNameInfos(), this.Database.ExternalReferenceDatabases);
            dialog.SetSharedViewportNameItems(GetSharedViewportNameInfos(), this.Database.ExternalReferenceDatabases);

            dialog.SetCustomItems(GetCustomInfos());

            dialog.SetFloorItems(GetFloorInfos());

            dialog.SetRoomItems(GetRoomInfos());

            dialog.SetZoneItems(GetZoneInfos());

            dialog.SetEntityTreeItems(GetEntityTreeInfos());

            dialog.SetLayerItems(this.Database.Layers, GetLayerCounts(), this.Database.ExternalReferenceDatabases);

            // When opened from the property command, the type list starts at that command's stored
            // type index and the dialog opens on tab 1. Otherwise it reopens on the tab saved
            // under the same parameter key that is written after OK.
            if (value == "Property")
            {
                PropertyCommand command = this.Command as PropertyCommand;
                dialog.SetTypeItems(GetEntityTypeInfosAndCategory(false), command.EntityTypeInfosIndex);
                dialog.TabPage = 1;
            }
            else
            {
                dialog.SetTypeItems(GetEntityTypeInfosAndCategory(false), 0);
                string value2 = "NarrowDownDialog.TabPage";
                dialog.TabPage = Application.Parameters.GetInt32(value2, 0);
            }

            // A cancelled dialog leaves the selection and the saved tab untouched.
            if (Application.ModalDialog.Show(dialog) != System.Windows.Forms.DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            string key = "NarrowDownDialog.TabPage";
            Application.Parameters.set_Int32(key, dialog.TabPage);

            // External type and layer filters are keyed by each entity's ExternalID, so each
            // reference database gets its own checked list.
            StringCollection entityTypes = new StringCollection();
            Dictionary<uint, StringCollection> externalEntityTypes = new Dictionary<uint, StringCollection>();
            dialog.GetCheckedTypeItems(entityTypes, externalEntityTypes);

            UInt32Collection layers = new UInt32Collection();
            UInt32CollectionDictionary externalLayers = new UInt32CollectionDictionary();
            dialog.GetCheckedLayerItems(layers, externalLayers);

            Dictionary<uint, StringCollection> viewportNames = dialog.GetCheckedViewportNameItems();

            Dictionary<uint, List<string>> sharedViewports = dialog.GetCheckedSharedViewportNameItems();

            CustomInfos custom = dialog.GetCustomItems();

            List<string> floor = dialog.GetCheckedFloorItems();

            List<string> room = dialog.GetCheckedRoomItems();

            Dictionary<string, List<string>> zone = dialog.GetCheckedZoneItems();

            List<string> entityTree = new List<string>();
            dialog.GetCheckedEntityTreeItems(entityTree);

            List<SelectedEntity> internalItems = new List<SelectedEntity>();
            List<SelectedEntity> externalItems = new List<SelectedEntity>();

            UInt32Collection moduleIDs = new UInt32Collection();
            UInt32CollectionDictionary externalModuleIDs = new UInt32CollectionDictionary();

            bool internalEnableNarrowDown = false;
            bool externalEnableNarrowDown = false;

            // First pass over internal items, skipping module children. An item is deselected if
            // any filter check returns true, and only later items are tested against the next
            // filter because of short-circuit evaluation. A deselected module records its ModuleID
            // so its children can follow it in the second pass.
            foreach (SelectedEntity item in this.items)
            {
                if (IsModuleChild(item.Entity))
                {
                    continue;
                }

                if (IsNarrowDownEntityType(item, entityTypes) ||
                    IsNarrowDownLayer(item, layers) ||
                    IsNarrowDownViewportName(item, viewportNames) ||
                    IsNarrowDownSharedViewportName(item, sharedViewports) ||
                    IsNarrowDownCustomProperty(item, custom) ||
                    IsNarrowDownFloor(item, floor) ||
                    IsNarrowDownRoom(item, room) ||
                    IsNarrowDownZone(item, zone) ||
                    IsNarrowDownEntityTree(item, entityTree))
                {
                    DbEntity entity = item.Entity;
                    this.Database.ResetSelected(entity);
                    internalEnableNarrowDown = true;

                    // Only modules contribute IDs. A deselected plain entity leaves no trace for
                    // the second pass.
                    if (IsModule(item.Entity))
                    {
                        moduleIDs.Add(item.Entity.ModuleID);
                    }
                    continue;
                }
                internalItems.Add(item);
            }

            // Second pass handles only module children. A child whose parent module was removed in
            // the first pass is deselected too. Otherwise it is kept, and appended after all kept
            // non-children, so the rebuilt list order differs from the original.
            foreach (SelectedEntity item in this.items)
            {
                if (!IsModuleChild(item.Entity))
                {
                    continue;
                }
                if (moduleIDs.Contains(item.Entity.ModuleID))
                {
                    DbEntity entity = item.Entity;
                    this.Database.ResetSelected(entity);
                    continue;
                }
                internalItems.Add(item);
            }

            // External items follow the same two-pass scheme, with the external module IDs tracked
            // per ExternalID.
            foreach (SelectedEntity item in this.externalItems)
            {
                if (IsModuleChild(item.Entity))
                {
                    continue;
                }

                // An external entity whose ExternalID has no entry in the checked type or layer
                // dictionaries is removed outright. For example, a reference database with no
                // types checked has no key, so every entity from it is deselected.
                if (!externalEntityTypes.ContainsKey(item.Entity.ExternalID) ||
                    IsNarrowDownEntityType(item, externalEntityTypes[item.Entity.ExternalID]) ||
                    !externalLayers.ContainsKey(item.Entity.ExternalID) ||
                    IsNarrowDownLayer(item, externalLayers[item.Entity.ExternalID]) ||
                    IsNarrowDownViewportName(item, viewportNames) ||
                    IsNarrowDownCustomProperty(item, custom) ||
                    IsNarrowDownSharedViewportName(item, sharedViewports) ||
                    IsNarrowDownFloor(item, floor) ||
                    IsNarrowDownRoom(item, room) ||
                    IsNarrowDownZone(item, zone) ||
                    IsNarrowDownEntityTree(item, entityTree))
                {
                    DbEntity entity = item.Entity;
                    this.Database.ResetSelected(entity);
                    externalEnableNarrowDown = true;

                    if (IsModule(item.Entity))
                    {
                        DbEntity reference = item.Entity;
                        DbEntity db = item.Entity;
                        externalModuleIDs.Add(db.ExternalID, reference.ModuleID);
                    }
                    continue;
                }

                // This adds to the local `externalItems` list declared above, not to the field
                // being iterated.
                externalItems.Add(item);
            }

            // External module children are matched on the pair of ExternalID and ModuleID, because
            // module IDs from different reference databases may coincide.
            foreach (SelectedEntity item in this.externalItems)
            {
                if (!IsModuleChild(item.Entity))
                {
                    continue;
                }
                DbEntity reference = item.Entity;
                DbEntity db = item.Entity;

                if (externalModuleIDs.Contains(db.ExternalID, reference.ModuleID))
                {
                    DbEntity entity = item.Entity;
                    this.Database.ResetSelected(entity);
                    continue;
                }
                externalItems.Add(item);
            }

            // The lists are rebuilt only when something was removed. If nothing matched, the
            // original lists and their order stay as they were.
            if (internalEnableNarrowDown)
            {
                this.items.Clear();
                this.items.AddRange(internalItems);
            }

            if (externalEnableNarrowDown)
            {
                this.externalItems.Clear();
                this.externalItems.AddRange(externalItems);
            }

            // After any removal, the search state, status bar, tooltip and selection-change
            // notification are refreshed once, not per entity.
            if (internalEnableNarrowDown || externalEnableNarrowDown)
            {
                this.ResetSearch();
                UpdateStatusBarPoint();
                UpdateToolTip();
                this.OnSelectChangedEntity(true);
            }

            Application.MainForm.ReActivateSubForm();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 【サブメニュー】絞り込み状態設定
        /// </summary>
        /// <param name="status">実行状態</param>
        private void NarrowDownStatus(CommandStatus status)
        {
            int externalItemCount = this.externalItems.Count;
            // Filtering needs at least one selected entity, internal or external, and is
            // unavailable while cancel mode is on.
            status.Enabled = ((this.items.Count + externalItemCount) > 0) && (!this.cancelMode);
            GC.KeepAlive(this);
        }
        #endregion

        #region 複数選択モード

        /// <summary>
        /// 複数選択モード切替
        /// </summary>
        private void ChangeAppendMode()
        {
            // Nothing changes when append mode is fixed. A negative `appendMode` means the global
            // setting is used, while 0 or 1 is a per-command override.
            if (!IsFixApendMode())
            {
                // Global path: leaving cancel mode forces the global append setting on. Otherwise
                // the global flag is toggled.
                if (appendMode < 0)
                {
                    if (cancelMode)
                    {
                        cancelMode = false;
                        Application.SelectEntitySettings.AppendMode = true;
                    }
                    else
                    {
                        Application.SelectEntitySettings.AppendMode = !Application.SelectEntitySettings.AppendMode;
                    }
                }
                else
                {
                    // Override path: leaving cancel mode sets the override to 1. Otherwise it
                    // flips between 0 and 1 according to the current `AppendMode` value.
                    if (cancelMode)
                    {
                        cancelMode = false;
                        appendMode = 1;
                    }
                    else
                    {
                        if (AppendMode)
                        {
                            appendMode = 0;
                        }
                        else
                        {
                            appendMode = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 複数選択モード状態設定
        /// </summary>
        /// <param name="status">実行状態</param>
        private void ChangeAppendModeStatus(CommandStatus status)
        {
            status.Enabled = true;
            // The append check is shown off while cancel mode is on, so the two toggles never both
            // appear checked, even if the underlying append setting is true.
            if (IsCancelMode())
            {
                status.Checked = false;
            }
            else
            {
                status.Checked = this.IsAppendMode();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択解除モード切替
        /// </summary>
        private void ChangeCancelMode()
        {
            // This only flips the flag. It is ChangeAppendMode that clears cancel mode when
            // switching back.
            this.cancelMode = !this.cancelMode;
        }

        /// <summary>
        /// 選択解除モード状態設定
        /// </summary>
        /// <param name="status">実行状態</param>
        private void ChangeCancelModeStatus(CommandStatus status)
        {
            int externalItemCount = this.externalItems.Count;
            // Cancel mode is offered only when something is selected and append mode is not fixed.
            // With an empty selection it shows as disabled and unchecked.
            if ((this.items.Count + externalItemCount) > 0)
            {
                status.Enabled = !IsFixApendMode();
                status.Checked = this.IsCancelMode();
            }
            else
            {
                status.Enabled = false;
                status.Checked = false;
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// グループ一括選択モード切替
        /// </summary>
        private void ChangeSelectGroup()
        {
            // This toggles the application-wide setting, so the change also applies outside this
            // command instance.
            Application.SelectEntitySettings.SelectGroup = !Application.SelectEntitySettings.SelectGroup;
        }

        /// <summary>
        /// グループ一括選択モード状態設定
        /// </summary>
        /// <param name="status">実行状態</param>
        private void ChangeSelectGroupStatus(CommandStatus status)
        {
            // Enabled state comes from `EnabledSelectGroup`, while checked state comes from
            // `IsSelectGroup()`, which may differ from the raw setting.
            status.Enabled = this.EnabledSelectGroup;
            status.Checked = this.IsSelectGroup();
            GC.KeepAlive(this);
        }
        #endregion

        #region 一括追加情報

        /// <summary>
        /// 取得エンティティを基準に拡張選択情報を生成する
        /// </summary>
        /// <param name="dialog">ダイアログ</param>
        /// <returns>拡張選択情報</returns>
        private ExpandSelectInfos CreateExpandSelectInfos(ExpandDialog dialog)
        {
            // One criteria entry is built per selected non-child entity, copying every dialog
            // flag. The entity then fills in its own values through SetExpandSelectInfo.
            ExpandSelectInfos infos = new ExpandSelectInfos();
            infos.AllDatabase = dialog.AllDatabase;
            foreach (List<SelectedEntity> items in TotalItems)
            {
                foreach (SelectedEntity baseItem in items)
                {
                    if (IsModuleChild(baseItem.Entity))
                    {
                        continue;
                    }
                    // Zone flags are widened. Choosing the room name or zone name also enables
                    // zone name and zone category matching. For example, room name alone yields
                    // EnableZoneName = true and EnableZoneCategory = true.
                    ExpandSelectInfo info = new ExpandSelectInfo
                    {
                        EnableViewportName = dialog.EnableViewportName,
                        EnableSharedViewportNames = dialog.EnableSharedViewportNames,
                        EnableLayer = dialog.EnableLayer,
                        EnableColor = dialog.EnableColor,
                        EnableCGColor = dialog.EnableCGColor,
                        EnablePattern = dialog.EnablePattern,
                        EnableWidth = dialog.EnableWidth,
                        EnableEntityType = dialog.EnableEntityType,
                        EnableNearColor = dialog.EnableNearColor,
                        EnableNearCGColor = dialog.EnableNearCGColor,
                        EnableFloor = dialog.EnableFloor,
                        EnableHeight = dialog.EnableHeight,
                        IsDistinctionByLayer = dialog.IsDistinctionByLayer,
                        EnableRoom = dialog.EnableRoom,
                        EnableZone = dialog.EnableZone,
                        EnableEntityTree = dialog.EnableEntityTree,
                        EnableCustomProperty = dialog.EnableCustomProperty,
                        EnableTextSize = dialog.EnableTextSize,
                        EnableTextSizeUp = dialog.EnableTextSizeUp,
                        EnableTextSizeDown = dialog.EnableTextSizeDown,
                        EnableGroup = dialog.EnableGroup,
                        EnableItem = dialog.EnableItem,
                        EnableCircuitNumInfo = dialog.EnableCircuitNumInfo,
                        EnableCircuitNumSubscript = dialog.EnableCircuitNumSubscript,
                        EnableCircuitNumSubscript2 = dialog.EnableCircuitNumSubscript2,
                        EnableCircuitNumSubscript3 = dialog.EnableCircuitNumSubscript3,
                        EnableBlinkPartition = dialog.EnableBlinkPartition,
                        EnableSubscript = dialog.EnableSubscript,
                        EnableItemThickness = dialog.EnableItemThickness,
                        EnableItemPurposeKind = dialog.EnableItemPurposeKind,
                        EnableItemPurposeGroupName = dialog.EnableItemPurposeGroupName,
                        EnableItemPurposeName = dialog.EnableItemPurposeName,
                        EnableItemSize = dialog.EnableItemSize,
                        EnableZoneCategory = dialog.EnableZoneCategory || dialog.EnableZoneName || dialog.EnableRoomName,
                        EnableZoneName = dialog.EnableZoneName || dialog.EnableRoomName,
                        EnableArticleMarkMaterial = dialog.EnableArticleMarkMaterial,
                        EnableArticleMark = dialog.EnableArticleMark,
                        EnableConstruct = dialog.EnableConstruct,
                        EnableElCableWiringMaterialGroup = dialog.EnableElCableWiringMaterialGroup,
                        EnableElCableWiringMaterial = dialog.EnableElCableWiringMaterial,
                        EnableFireCompartmentType = dialog.EnableFireCompartmentType,
                        EnableFireCompartmentArea = dialog.EnableFireCompartmentArea,
                        EnableFireProof = dialog.EnableFireProof,
                        EnableArchitectureInfoMaterialName = dialog.EnableArchitectureInfoMaterialName,
                        EnableFireCompartmentPartsType = dialog.EnableFireCompartmentPartsType,
                        EnableFireCompartmentPartsShape = dialog.EnableFireCompartmentPartsShape,
                        EnableFireCompartmentPartsCertificationNumber = dialog.EnableFireCompartmentPartsCertificationNumber,
                        EnabledSelectModule = dialog.EnabledSelectModule
                    };
                    // The zone type and custom parameter are copied only when their option is
                    // enabled. Otherwise they keep the info's defaults.
                    if (dialog.EnableZone)
                    {
                        info.ZoneType = dialog.ZoneName;
                    }
                    if (dialog.EnableCustomProperty)
                    {
                        info.CustomPropertyParameter = dialog.CustomPropertyParameter;
                    }
                    DbEntity entity = baseItem.Entity;
                    // Entities that cannot supply criteria are dropped. Entries equal to one
                    // already collected are skipped, so ten identical symbols on one layer give a
                    // single criterion when only the layer is compared, with equality decided by
                    // `Contains`.
                    if (entity.SetExpandSelectInfo(info) && !infos.Contains(info))
                    {
                        infos.Add(info);
                    }
                }
            }

            GC.KeepAlive(this);
            return infos;
        }

        /// <summary>
        /// 一括選択データベースの配列を取得する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="infos">拡張選択情報</param>
        /// <returns>一括選択エンティティ</returns>
        private DbEntities GetExpandEntitiesAll(Database database, ExpandSelectInfos infos)
        {
            // `tempItems` gathers the result. `expandItems` gathers the members of matched modules
            // so they can be added in a second loop.
            DbEntities expandItems = new DbEntities();
            DbEntities tempItems = new DbEntities();
            DrawingMode mode = GetSelectDrawingMode();
            // The filters run in order from cheapest to most specific. The command's
            // OnSelectingEntity veto is asked last, only for entities that already match the
            // criteria and drawing mode.
            foreach (DbEntity expand in database.Entities)
            {
                if (IsModuleChild(expand))
                {
                    continue;
                }
                // Already selected entities are skipped, because expansion only adds new entities.
                if (tempItems.Contains(expand.ID))
                {
                    continue;
                }
                if (expand.Selected)
                {
                    continue;
                }
                if (!expand.IsStatusSearch)
                {
                    continue;
                }
                if (expand.NotSearch)
                {
                    continue;
                }
                if (!expand.IsSelectDrawingMode(mode))
                {
                    continue;
                }
                if (!expand.IsExpandSelect(infos))
                {
                    continue;
                }
                if (!this.Command.OnSelectingEntity(expand))
                {
                    continue;
                }
                // A matched module is kept, and its member entities are collected so the whole
                // module is selected together.
                tempItems.Add(expand);
                if (!IsModule(expand))
                {
                    continue;
                }
                // `expandItems` holds member entities, so this test only catches a module that was
                // itself collected as a member of another module.
                if (expandItems.Contains(expand.ID))
                {
                    continue;
                }
                expandItems.Add(expand.GetModuleEntities());
            }

            // Module members bypass the criteria. They are kept if not already present and if
            // `IsSelect` accepts them for the current drawing mode.
            foreach (DbEntity element in expandItems)
            {
                if (tempItems.Contains(element.ID))
                {
                    continue;
                }
                if (!IsSelect(element, mode, true))
                {
                    continue;
                }
                tempItems.Add(element);
            }
            GC.KeepAlive(this);
            return tempItems;
        }

        /// <summary>
        /// 現在選択されているレイアウトからデータベースの一括選択配列を取得する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="infos">拡張選択情報</param>
        /// <returns>一括選択エンティティ</returns>
        private DbEntities GetExpandEntitiesCurrent(Database database, ExpandSelectInfos infos)
        {
            // Like the all-database search, but an entity must lie within the current drawing
            // surface instead of passing a drawing-mode check.
            DbEntities expandItems = new DbEntities();
            DbEntities tempItems = new DbEntities();
            Layout layout = this.Command.CurrentLayout;
            Viewport viewport = null;
            IDrawingSurface surface = null;
            DrawingMode mode = GetSelectDrawingMode();
            // The surface is the current viewport in model mode and the layout itself otherwise.
            // With no layout, or model mode with no viewport, the result is empty.
            if (layout != null)
            {
                if (mode == DrawingMode.Model)
                {
                    viewport = this.Command.CurrentViewport;
                    if (viewport != null)
                    {
                        surface = viewport;
                    }
                }
                else
                {
                    surface = layout;
                }
            }

            // An early exit returns the empty result without scanning entities.
            if (surface == null)
            {
                GC.KeepAlive(this);
                return tempItems;
            }

            foreach (DbEntity expand in database.Entities)
            {
                if (IsModuleChild(expand))
                {
                    continue;
                }
                if (tempItems.Contains(expand.ID))
                {
                    continue;
                }
                if (expand.Selected)
                {
                    continue;
                }
                if (!expand.IsStatusSearch)
                {
                    continue;
                }
                if (expand.NotSearch)
                {
                    continue;
                }
                // In model mode, containment is tested with the entity placed in the viewport's
                // external context. Begin and End bracket the test so the entity is restored
                // afterwards.
                bool inside = true;
                if (viewport != null)
                {
                    expand.BeginExternalViewport(viewport);
                    inside = expand.CanSelectAll(viewport);
                    expand.EndExternalViewport(viewport);
                }
                else
                {
                    inside = expand.CanSelectAll(surface);
                }
                if (!inside)
                {
                    continue;
                }
                if (!expand.IsExpandSelect(infos))
                {
                    continue;
                }
                if (!this.Command.OnSelectingEntity(expand))
                {
                    continue;
                }
                tempItems.Add(expand);
                if (!IsModule(expand))
                {
                    continue;
                }
                if (expandItems.Contains(expand.ID))
                {
                    continue;
                }
                expandItems.Add(expand.GetModuleEntities());
            }

            // Module members get the same second pass as in GetExpandEntitiesAll, checked with
            // `IsSelect` for the current mode.
            foreach (DbEntity expand in expandItems)
            {
                if (tempItems.Contains(expand.ID))
                {
                    continue;
                }
                if (!IsSelect(expand, mode, true))
                {
                    continue;
                }
                tempItems.Add(expand);
            }

            GC.KeepAlive(this);
            return tempItems;
        }
        #endregion

        #region 一括選択
        /// <summary>
        /// 拡張選択コマンド
        /// </summary>
        private void Expand()
        {
            // 一括選択コマンドが実行中
            if (this.expandSelectInfos != null)
            {
                // A second invocation while criteria are pending acts as an off switch: it clears
                // them and returns without opening the dialog.
                this.expandSelectInfos = null;
                return;
            }


            // Expansion needs a base entity, and a module child cannot serve as the base.
            SelectedEntity baseItem = GetExpandBaseItem();
            if (baseItem == null)
            {
                return;
            }

            if (IsModuleChild(baseItem.Entity))
            {
                return;
            }

            ExpandDialog dialog = CreateExpandDialog(baseItem);
            if (Application.ModalDialog.Show(dialog) != System.Windows.Forms.DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }
            // An OK with SelectCheck off is treated like a cancel, and no criteria are built.
            if (!dialog.SelectCheck)
            {
                GC.KeepAlive(this);
                return;
            }

            // The sleeve purpose cache is created only for sleeve expansion with a purpose option
            // on, and before the criteria are built from the selected entities.
            if (dialog.IsExpandSleeveType())
            {
                if (dialog.EnableItemPurposeKind || dialog.EnableItemPurposeGroupName || dialog.EnableItemPurposeName)
                {
                    this.Database.Document.CreateCacheSleevePurposeDatas();
                }
            }

            // If no selected entity produced criteria, nothing is searched.
            ExpandSelectInfos infos = CreateExpandSelectInfos(dialog);
            if (infos.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // Target 0 stores the criteria for later picks and does not search now. ExpandStatus
            // then shows the command as checked, and route expansion filters with them.
            if (dialog.Target == 0)
            {
                this.expandSelectInfos = infos;
                return;
            }

            // One entity list per database is collected, and databases with no matches are left
            // out. Target 1 searches whole databases. Any other target searches only what lies
            // within the current layout or viewport.
            List<DbEntities> selectEntities = new List<DbEntities>();

            DbEntities all = new DbEntities();
            DbEntities current = new DbEntities();
            Database[] databaseArray = this.Database.GetDatabaseArray();

            // The initial `all` and `current` instances are replaced on every loop iteration.
            if (dialog.Target == 1)
            {
                //全データベースの一括選択
                foreach (Database database in databaseArray)
                {
                    all = GetExpandEntitiesAll(database, infos);
                    if (all.Count <= 0)
                    {
                        continue;
                    }
                    selectEntities.Add(all);
                }
            }
            else
            {
                //選択データベースの一括選択
                foreach (Database database in databaseArray)
                {
                    current = GetExpandEntitiesCurrent(database, infos);
                    if (current.Count <= 0)
                    {
                        continue;
                    }
                    selectEntities.Add(current);
                }
            }
            // SelectExpand receives the per-database lists together with the base item, even when
            // no database matched.
            SelectExpand(selectEntities, baseItem);
        }

        /// <summary>
        /// 一括選択ダイアログを生成する
        /// </summary>
        /// <param name="baseItem">取得エンティティ</param>
        /// <returns>一括選択ダイアログ</returns>
        private ExpandDialog CreateExpandDialog(SelectedEntity baseItem)
        {
            // The selection-wide flags are set before the per-item categories and the drawing
            // mode. UpdateControls runs last so the controls reflect every setter.
            ExpandDialog dialog = new ExpandDialog();
            dialog.EnabledSelectModule = this.EnabledSelectModule;

            dialog.SetSameSymbolSubscript(HasSymbolSubscript());
            dialog.SetSameFacilityElParentBoardProperty(HasFacilityElParentBoardProperty());
            dialog.SetSameBlinkPartition(HasBlinkPartitionProperty());

            // The zone-name setter's return value feeds straight into the space and entity-tree
            // group box setup, so their order is fixed.
            dialog.SetGroupBoxSpaceAndEntityTree(HasRoomProperty(), dialog.SetZoneName(GetZonePropertyNameList()), HasEntityTreeProperty());

            dialog.SetCustomInfos(GetCustomInfos(baseItem));

            // Every selected non-child entity, not only the base item, registers its category so
            // that the dialog offers options for all selected types.
            foreach (List<SelectedEntity> items in TotalItems)
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                    {
                        continue;
                    }
                    dialog.SetEntityCategory(item);
                }
            }

            dialog.SetDrawingMode(GetSelectDrawingMode());

            dialog.UpdateControls();

            GC.KeepAlive(this);
            return dialog;
        }

        /// <summary>
        /// 一括選択ステータスを設定する
        /// </summary>
        /// <param name="status">実行状態</param>
        private void ExpandStatus(CommandStatus status)
        {
            // The command stays enabled while criteria are pending, so it can be switched off even
            // without a base item. Cancel mode disables it either way.
            status.Enabled = (this.expandSelectInfos != null || GetExpandBaseItem() != null) && !this.cancelMode;
            status.Checked = (this.expandSelectInfos != null);
            GC.KeepAlive(this);
        }
        #endregion

        #region ルート一括選択

        /// <summary>
        /// 上下一括選択ルート拡張選択
        /// </summary>
        /// <param name="expandRouteMode">ルート拡張選択</param>
        private void ExpandRouteBoth(ExpandRouteMode expandRouteMode)
        {
            // The stored mode maps Both to Floor, but the parameter itself still tells Both apart
            // below. The tracker direction and arrow are cleared even when no base item exists.
            this.expandRouteMode = expandRouteMode == ExpandRouteMode.Both ? ExpandRouteMode.Floor : expandRouteMode;
            this.ClearTrackerDirection();
            this.ClearTrackerArrow();

            SelectedEntity baseItem = GetExpandBaseItem();
            if (baseItem != null)
            {
                // Both mode additionally runs the same-circuit-number selection before the route
                // is walked.
                if (expandRouteMode == ExpandRouteMode.Both)
                {
                    this.SameCircuitNumber(false);
                }
                // Route expansion starts only from a non-module facility entity. A module base or
                // any other entity type leaves the selection unchanged.
                if (!IsModule(baseItem.Entity))
                {
                    if (!(baseItem.Entity is FacilityEntity facility))
                    {
                        return;
                    }
                    ExpandRouteArg arg = new ExpandRouteArg
                    {
                        Mode = this.expandRouteMode,
                        Upper = true,
                        Lower = true,
                        Viewport = baseItem.Viewport
                    };
                    // The route is requested in both directions, upstream and downstream, from the
                    // base item's viewport. A null result ends the command without selecting
                    // anything.
                    DbEntities items = facility.GetExpandRoute(arg);
                    if (items == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    // When same-base-floor information exists for the base entity, route entities
                    // on other base floors are dropped.
                    SameBaseFloorSelectInfo sameBaseFloor = GetSameBaseFloorSelectInfo(baseItem.Entity);

                    DbEntities expandItems = new DbEntities();
                    DbEntities tempItems = new DbEntities();
                    foreach (DbEntity expand in items.Values)
                    {
                        if (expand.Selected)
                        {
                            continue;
                        }
                        // Criteria stored by Expand with target 0 also restrict route results.
                        // Without pending criteria, every unselected route entity is a candidate.
                        ExpandSelectInfos infos = this.expandSelectInfos;
                        if (infos != null && !expand.IsExpandSelect(infos))
                        {
                            continue;
                        }

                        if (sameBaseFloor != null && !IsSameBaseFloorSelectInfo(sameBaseFloor, expand))
                        {
                            continue;
                        }

                        if (!this.Command.OnSelectingEntity(expand))
                        {
                            continue;
                        }
                        tempItems.Add(expand);

                        if (!IsModule(expand))
                        {
                            continue;
                        }
                        if (expandItems.Contains(expand.ID))
                        {
                            continue;
                        }
                        expandItems.Add(expand.GetModuleEntities());
                    }

                    // Module members are checked in model mode here, whatever the current drawing
                    // mode is.
                    foreach (DbEntity element in expandItems)
                    {
                        if (tempItems.Contains(element.ID))
                        {
                            continue;
                        }
                        if (!IsSelect(element, DrawingMode.Model, true))
                        {
                            continue;
                        }
                        tempItems.Add(element);
                    }

                    // Command is checked again after SelectExpand before the bar is shown.
                    SelectExpand(tempItems, baseItem);
                    if (this.Command != null)
                    {
                        this.ShowBar();
                    }
                }
            }
        }
        #endregion
    }
}
