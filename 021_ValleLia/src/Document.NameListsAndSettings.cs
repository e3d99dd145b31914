/*
 * Answers settings-window and command queries by reading the main database and, on request, its
 * external reference databases. The list and settings getters share one pattern. A nonzero
 * externalID selects the external database whose SettingItem.ID matches. Zero reads the main
 * database first and, when isExternal is true, adds every external database after it in
 * enumeration order. Other methods check interference avoidance, trigger automatic hidden-line
 * updates, read the property command's entities and build cached purpose data for sleeves; one
 * overload reuses the lazily built sleeveCreatePurposeDataArg field. Most paths call
 * GC.KeepAlive(this) just before returning, so the document stays reachable until its work is
 * done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using FloorHeightSetting = ValleLia.Tools.FloorHeightSetting;
using Layer = ValleLia.Drawing.Layer;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia
{
    /// <summary>
    /// 独自ドキュメントクラスです。
    /// </summary>
    public partial class Document : ValleLia.Databases.Document
    {
        /// <summary>
        /// 設定ウィンドウで使うカスタムプロパティの色判定設定のクローンを作成します。
        /// 外部参照の場合IDを指定して自身の設定を取得できる。
        /// </summary>
        /// <param name="isExternal">外部参照の設定を含める場合true。</param>
        /// <param name="externalID">外部参照IDです</param>
        /// <returns>色判定設定のクローン。</returns>
        public override CheckCustomPropertyColorSettings GetCustomPropertyColorSettings(bool isExternal, uint externalID)
        {
            // The empty settings object is what gets returned when a nonzero externalID matches no
            // external database.
            var setting = new CheckCustomPropertyColorSettings();

            // On the nonzero-ID path isExternal is ignored, and only the first external database
            // with a matching SettingItem.ID is read.
            if (externalID > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    if (externalID == item.SettingItem.ID)
                    {
                        setting = item.Database.CheckModeSetting.CheckCustomPropertyColorSettings.Clone();
                        break;
                    }
                }
            }
            else
            {
                // Main-database settings come first, then each external database's settings are
                // merged into that clone in turn through Marge.
                setting = database.CheckModeSetting.CheckCustomPropertyColorSettings.Clone();

                if (isExternal)
                {
                    foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                    {
                        setting.Marge(item.Database.CheckModeSetting.CheckCustomPropertyColorSettings, false);
                    }
                }
            }

            // Keeps this document reachable until the result is ready, the same pattern every
            // getter here ends with.
            GC.KeepAlive(this);

            return setting;
        }

        /// <summary>
        /// 階名リストを取得します。
        /// </summary>
        /// <param name="isExternal">外部参照の階名を含める場合true。</param>
        /// <param name="externalID">外部参照IDです</param>
        /// <returns>階名リスト。</returns>
        public override List<string> GetFloorNames(bool isExternal, uint externalID)
        {
            // Collects FloorData rather than names because the heights are needed to place merged
            // external floors in order.
            var tmp = new List<FloorHeightSetting.FloorData>();

            if (externalID > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    // There is no break here, so every external item whose ID matches appends its
                    // floors, in enumeration order.
                    if (externalID == item.SettingItem.ID)
                    {
                        tmp.AddRange(item.Database.FloorHeightSetting.GetList());
                    }
                }
            }
            else
            {
                // Main-database floors come first, in the order GetList returns them, and they set
                // the positions external floors are placed against.
                tmp.AddRange(database.FloorHeightSetting.GetList());

                if (isExternal)
                {
                    foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                    {
                        // A working copy per external database, so entries can be removed as they
                        // are matched or placed without touching the database's list.
                        var itemList = new List<FloorHeightSetting.FloorData>();
                        itemList.AddRange(item.Database.FloorHeightSetting.GetList());

                        // First pass drops any external floor whose name already appears in tmp,
                        // including names added from earlier external databases, so the first
                        // occurrence of a name wins; decrementing after RemoveAt re-examines the
                        // element that moved into the freed slot.
                        for (var itemIndex = 0; itemIndex < itemList.Count; itemIndex++)
                        {
                            for (var floorIndex = 0; floorIndex < tmp.Count; floorIndex++)
                            {
                                var name = tmp[floorIndex].Name;

                                if (itemList[itemIndex].Name == name)
                                {
                                    itemList.RemoveAt(itemIndex);
                                    itemIndex--;
                                    break;
                                }
                            }
                        }

                        // Second pass inserts each remaining floor before the first tmp entry with
                        // a strictly greater height, or appends it when none is greater. With
                        // heights 0, 3000, 6000, a floor at 4500 lands at index 2, a floor at 3000
                        // also lands at index 2 after the existing 3000, and a floor at 9000 is
                        // appended.
                        for (var itemIndex = 0; itemIndex < itemList.Count; itemIndex++)
                        {
                            var insert = true;
                            for (var floorIndex = 0; floorIndex < tmp.Count; floorIndex++)
                            {
                                if (itemList[itemIndex].Height < tmp[floorIndex].Height)
                                {
                                    tmp.Insert(floorIndex, itemList[itemIndex]);
                                    // After an insert the item is removed and the index stepped
                                    // back, so the loop stays on the next unplaced item; an
                                    // appended item stays in itemList and the loop simply
                                    // advances.
                                    itemList.RemoveAt(itemIndex);
                                    itemIndex--;
                                    insert = false;
                                    break;
                                }
                            }

                            if (insert)
                            {
                                tmp.Add(itemList[itemIndex]);
                            }
                        }
                    }
                }
            }

            // Only names are returned; heights were needed only for ordering during the merge.
            var ret = new List<string>();

            for (var floorIndex = 0; floorIndex < tmp.Count; floorIndex++)
            {
                ret.Add(tmp[floorIndex].Name);
            }

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// 図面レイヤ名リストを取得します。
        /// </summary>
        /// <param name="isExternal">外部参照の図面レイヤ名を含める場合true。</param>
        /// <param name="externalID">外部参照IDです</param>
        /// <returns>図面レイヤ名リスト。</returns>
        public override List<string> GetLayerNames(bool isExternal, uint externalID)
        {
            var ret = new List<string>();

            if (externalID > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    if (externalID == item.SettingItem.ID)
                    {
                        // comparer stays null when no ExternalReferenceSetting item carries the
                        // ID, and GetSortedLayers then receives null.
                        LayerComparer comparer = null;
                        var index = 0;

                        // index is the position of the matching entry in ExternalReferenceSetting,
                        // and the value passed is that position plus 8; the third entry, for
                        // example, gives 2 + 8 = 10.
                        foreach (ExternalReferenceSetting.Item setting in database.ExternalReferenceSetting)
                        {
                            if (setting.ID == externalID)
                            {
                                comparer = Command.GetLayerComparerOfExternal(index + 8, item.Database, null);
                                break;
                            }
                            index++;
                        }

                        // A layer with a Filename is listed as its name followed by the filename
                        // in parentheses, e.g. "Wall (plan)"; otherwise the name alone is listed.
                        foreach (Layer layer in GetSortedLayers(item.Database, comparer))
                        {
                            if (string.IsNullOrEmpty(layer.Filename))
                            {
                                ret.Add(layer.Name);
                            }
                            else
                            {
                                ret.Add(layer.Name + " (" + layer.Filename + ")");
                            }
                        }

                        // Stops after the first external database whose ID matches.
                        break;
                    }
                }
            }
            else
            {
                // Main-database layers are sorted with the comparer from
                // GetLayerComparer(database, 3) and listed without any external suffix.
                var layers = GetSortedLayers(database, Command.GetLayerComparer(database, 3));

                foreach (Layer layer in layers)
                {
                    if (string.IsNullOrEmpty(layer.Filename))
                    {
                        ret.Add(layer.Name);
                    }
                    else
                    {
                        ret.Add(layer.Name + " (" + layer.Filename + ")");
                    }
                }

                if (isExternal)
                {
                    // Unlike the single-ID path, index here advances only for settings whose
                    // database was found, so an entry missing from ExternalReferenceDatabases
                    // lowers the value passed for every later entry.
                    var index = 0;

                    foreach (ExternalReferenceSetting.Item item in database.ExternalReferenceSetting)
                    {
                        var externalItem = database.ExternalReferenceDatabases.Find(item.ID);

                        if (externalItem == null)
                        {
                            continue;
                        }

                        // The same position-plus-8 value as the single-ID path, taken from this
                        // loop's own index.
                        var comparer = Command.GetLayerComparerOfExternal(index + 8, externalItem.Database, null);
                        index++;

                        foreach (Layer layer in GetSortedLayers(externalItem.Database, comparer))
                        {
                            if (string.IsNullOrEmpty(layer.Filename))
                            {
                                // External layers carry the external reference name in 【】 after
                                // the name, e.g. "Wall 【Structure】" or "Wall (plan) 【Structure】",
                                // so they can be told apart from main layers.
                                ret.Add(layer.Name + " 【" + externalItem.Database.ExternalReferenceName + "】");
                            }
                            else
                            {
                                ret.Add(layer.Name + " (" + layer.Filename + ")" + " 【" + externalItem.Database.ExternalReferenceName + "】");
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// 目的名リストを取得します。
        /// </summary>
        /// <param name="isExternal">外部参照の目的名を含める場合true。</param>
        /// <param name="externalID">外部参照IDです</param>
        /// <param name="isSystem">かかわりALLの場合true。</param>
        /// <returns>目的名リスト。</returns>
        public override List<string> GetPurposeNames(bool isExternal, uint externalID, bool isSystem)
        {
            var ret = new List<string>();

            if (externalID > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    if (externalID == item.SettingItem.ID)
                    {
                        // The application-wide PurposeList is ordered by a PurposeOrder loaded
                        // from this external database's DocumentSettings, then matched against the
                        // Purpose entities the database holds.
                        var list = Application.PurposeList;
                        var order = new PurposeOrder(list);
                        order.Load(item.Database.DocumentSettings);
                        var purposeEntities = item.Database.FindEntities(typeof(Purpose));
                        var purposes = new List<Purpose>();

                        // Entries that do not cast to Purpose are skipped.
                        foreach (DbEntity e in purposeEntities.Values)
                        {
                            var p = e as Purpose;
                            if (p != null)
                            {
                                purposes.Add(p);
                            }
                        }

                        // isSystem picks AddSystemPurposeName, otherwise AddPurposeNames; both
                        // append into ret. There is no break, so every external item with a
                        // matching ID contributes.
                        if (isSystem)
                        {
                            AddSystemPurposeName(order, list, purposes, ret);
                        }
                        else
                        {
                            AddPurposeNames(order, list, purposes, ret);
                        }
                    }
                }
            }
            else
            {
                // Same steps for the main database: order from its DocumentSettings, then its
                // Purpose entities.
                var list = Application.PurposeList;
                var order = new PurposeOrder(Application.PurposeList);
                order.Load(database.DocumentSettings);
                var purposeEntities = database.FindEntities(typeof(Purpose));
                var purposes = new List<Purpose>();

                foreach (DbEntity e in purposeEntities.Values)
                {
                    var p = e as Purpose;
                    if (p != null)
                    {
                        purposes.Add(p);
                    }
                }

                if (isSystem)
                {
                    AddSystemPurposeName(order, list, purposes, ret);
                }
                else
                {
                    AddPurposeNames(order, list, purposes, ret);
                }

                // For each external database the order and purpose list are rebuilt from that
                // database, and its names are appended to the same ret after the main names.
                if (isExternal)
                {
                    foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                    {
                        order = new PurposeOrder(list);
                        order.Load(item.Database.DocumentSettings);
                        purposeEntities = item.Database.FindEntities(typeof(Purpose));
                        purposes = new List<Purpose>();

                        foreach (DbEntity e in purposeEntities.Values)
                        {
                            var p = e as Purpose;
                            if (p != null)
                            {
                                purposes.Add(p);
                            }
                        }

                        if (isSystem)
                        {
                            AddSystemPurposeName(order, list, purposes, ret);
                        }
                        else
                        {
                            AddPurposeNames(order, list, purposes, ret);
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// 元のチェックモード設定から、設定ウィンドウで使うカスタムプロパティの色判定設定のクローンを作成します。
        /// 外部参照の場合IDを指定して自身の設定を取得できる。
        /// </summary>
        /// <param name="isExternal">外部参照の設定を含める場合true。</param>
        /// <param name="externalID">外部参照IDです</param>
        /// <returns>色判定設定のクローン。</returns>
        public override CheckCustomPropertyColorSettings GetCustomPropertyColorSettingsOrg(bool isExternal, uint externalID)
        {
            // Follows GetCustomPropertyColorSettings step for step, but every path reads
            // CheckModeSettingOrg instead of CheckModeSetting.
            var setting = new CheckCustomPropertyColorSettings();

            if (externalID > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    if (externalID == item.SettingItem.ID)
                    {
                        setting = item.Database.CheckModeSettingOrg.CheckCustomPropertyColorSettings.Clone();
                        break;
                    }
                }
            }
            else
            {
                setting = database.CheckModeSettingOrg.CheckCustomPropertyColorSettings.Clone();

                if (isExternal)
                {
                    foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                    {
                        // External settings are merged into the main clone in enumeration order,
                        // as in the non-Org method.
                        setting.Marge(item.Database.CheckModeSettingOrg.CheckCustomPropertyColorSettings, false);
                    }
                }
            }

            GC.KeepAlive(this);

            return setting;
        }

        /// <summary>
        /// 外部参照でロードされたカスタムプロパティ名を取得します。
        /// </summary>
        /// <returns>外部参照でロードされたカスタムプロパティ名。</returns>
        public override LoadedExternalPropertyNames GetLoadedExternalCustomPropertyNames()
        {
            var list = new LoadedExternalPropertyNames();
            // The main database fills the list with UDC-category names first, then each external
            // database adds into the same list, all passing this document.
            database.ExternalPropertySettings.GetLoadedPropatyName(this, ExternalPropertyCategoryType.UDC, list);

            foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
            {
                item.Database.ExternalPropertySettings.GetLoadedPropatyName(this, ExternalPropertyCategoryType.UDC, list);
            }

            GC.KeepAlive(this);

            return list;
        }

        /// <summary>
        /// 図面レイヤ名から図面レイヤIDを判定するクラスの辞書群を取得します。
        /// </summary>
        /// <returns>図面レイヤ名から図面レイヤIDを判定するクラスの辞書群</returns>
        public override NameToIdConverterDictionary GetLayerNameToLayerIdConverters()
        {
            var dic = new NameToIdConverterDictionary();
            // Key 0 stands for the main database, matching the zero externalID convention used by
            // the getters above; the main converter always gets true.
            dic[0] = database.Layers.GetLayerNameToLayerIdConverter(true);

            foreach (ExternalReferenceDatabases.Item subDatabase in database.ExternalReferenceDatabases)
            {
                // useLayerId is true only when the external file's extension is .REB or .AREB,
                // compared case-insensitively. "plan.areb" gives true; any other extension or none
                // gives false.
                var useLayerId = ".REB".Equals(Path.GetExtension(subDatabase.SettingItem.FileName), StringComparison.OrdinalIgnoreCase) || ".AREB".Equals(Path.GetExtension(subDatabase.SettingItem.FileName), StringComparison.OrdinalIgnoreCase);
                // Each external converter is keyed by its SettingItem.ID; two items with the same
                // ID would leave only the later one.
                dic[subDatabase.SettingItem.ID] = subDatabase.Database.Layers.GetLayerNameToLayerIdConverter(useLayerId);
            }

            GC.KeepAlive(this);

            return dic;
        }

        /// <summary>
        /// 回避可能か判定します。
        /// </summary>
        /// <param name="ids">配置済みの干渉物まとめエンティティのID群。</param>
        /// <param name="arg">追加引数(回避ターゲット)</param>
        /// <returns>true:回避可能</returns>
        public override bool IsEnabledAvoidingInterference(UInt32Collection ids, string arg)
        {
            // An empty set can never be avoided, so the result is false.
            if (ids.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // A null or empty arg leaves the mode at None; otherwise the string is parsed into
            // TargetMode by StringConvert.ToEnum.
            var mode = InterferenceAvoiding.TargetMode.None;

            if (!string.IsNullOrEmpty(arg))
            {
                mode = StringConvert.ToEnum<InterferenceAvoiding.TargetMode>(arg);
            }

            var definedInterferenceObjectCount = 0;

            foreach (var id in ids)
            {
                // A single ID that is not an Interference entity, or that fails the per-entity
                // check for this mode, makes the whole result false.
                var interference = database.FindEntity(id) as Interference;

                if (interference == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (!InterferenceAvoiding.IsEnabledAvoidingInterference(interference, mode))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                definedInterferenceObjectCount++;
            }

            // Every ID has passed by this point, so the count equals ids.Count. Unless the named
            // debug flag is on, two or more entities give false, so normally only a single entity
            // can be avoided. {5} passing gives true; {5, 7} both passing gives false.
            if (!Application.get_Debug("回避デバッグ") && definedInterferenceObjectCount >= 2)
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 回避設定が更新された場合の更新処理を行います。
        /// </summary>
        public override void InterferenceSettingChanged()
        {
            // Only forwards the change to the active command; with no active command nothing
            // happens.
            Command c = this.activeCommand;

            if (c != null)
            {
                c.InterferenceSettingsChanged();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// パーツコードを登録可能なエンティティか判定します。
        /// </summary>
        /// <param name="info">エンティティ情報。</param>
        /// <returns>true:パーツコードを登録可能</returns>
        public override bool IsEnableParsCodeEntity(EntityInfo info)
        {
            // Decided only by the entity's ID through PartsEntity.IsPartsCodeEnabled; no document
            // state is consulted.
            var ret = PartsEntity.IsPartsCodeEnabled(info.ID);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// S+BIM拡張形状が有効か判定します。
        /// </summary>
        /// <returns>true:有効</returns>
        public override bool IsEnableCaltaNoBimProperties()
        {
            // A true result from any one drawing is enough, whether the main drawing or any
            // external. A null CaltaNoBimProperties counts as disabled.
            if (database.CaltaNoBimProperties != null && database.CaltaNoBimProperties.Enable())
            {
                GC.KeepAlive(this);
                return true;
            }

            foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
            {
                if (item.Database.CaltaNoBimProperties != null && item.Database.CaltaNoBimProperties.Enable())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);

            return false;
        }

        /// <summary>
        /// 文書設定エンティティを取得します。
        /// </summary>
        /// <returns>文書設定エンティティ。</returns>
        public override DbEntity FindDocumentSettingsEntity()
        {
            // Searches only the main database, by type, not the external databases.
            var ret = this.database.FindEntity(typeof(DocumentSettings));
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 選択エンティティを取得します。
        /// </summary>
        /// <returns>選択エンティティ。</returns>
        public override DbEntities GetPropertySelectedEntities()
        {
            // Reads the selection held by propertyCommand, which is used without a null check, so
            // it must be set before this is called.
            var ret = propertyCommand.SelectEntity.GetEntities();
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 対象エンティティを取得します。
        /// </summary>
        /// <returns>対象エンティティ。</returns>
        public override DbEntities GetPropertyTargetEntities()
        {
            // Returns the property command's target entities, which may differ from the selection
            // returned above.
            var ret = propertyCommand.GetTargetEntities();
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// ビューポートの自動陰線を更新します。
        /// </summary>
        /// <param name="viewportID">ビューポートID。</param>
        /// <param name="mode">移動モード。</param>
        public override void UpdateAutoHiddenLines(uint viewportID, UpdateAutoHiddenLinesMode mode)
        {
            var viewport = database.Viewports[viewportID];

            // An update is requested only when the viewport exists, has automatic hidden lines on
            // and not paused, clipped hidden entities are not shown, and the database is not in
            // check mode.
            if (viewport != null && viewport.AutoHiddenLine && !viewport.PauseAutoHiddenLine && !Application.StaticSettings.ShowClipHideEntity && !this.database.CheckMode)
            {
                // Runs as an interrupt command whose string carries the viewport and mode
                // separated by "|"; viewport 12 gives "Cmd.Drawing.HiddenLine.Auto|12|" followed
                // by the mode text.
                OnInterruptCommand("Cmd.Drawing.HiddenLine.Auto" + "|" + viewportID.ToString() + "|" + mode);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// スリーブに含まれる経路を取得します。
        /// </summary>
        /// <param name="entity">対象スリーブ。</param>
        /// <returns>経路配列。</returns>
        public override DbEntities FindRouteEntitiesBySleeve(DbEntity entity)
        {
            var list = new DbEntities();
            var sleeve = entity as ISleeve;

            // An entity that is not a sleeve yields an empty list.
            if (sleeve == null)
            {
                return list;
            }

            // Only Container entities of the main database are searched; external databases are
            // not.
            foreach (DbEntity e in this.database.FindEntities(typeof(Container)))
            {
                var container = e as Container;

                if (container == null)
                {
                    continue;
                }

                foreach (ContainerNode node in container.GetAllNodes())
                {
                    // Only route nodes are tested, each by the start S and end E of its movement
                    // line.
                    if (node.IsRoute())
                    {
                        var line = node.Movement.GetLine();

                        // The cast to IMoveSleeveWithRoute is unchecked, so a sleeve that does not
                        // also implement that interface throws InvalidCastException here.
                        if (((IMoveSleeveWithRoute)sleeve).SleeveContainsRoute(line.S, line.E))
                        {
                            // Nodes whose ID has no entity in the main database are left out of
                            // the result.
                            var target = this.database.FindEntity(node.ID);

                            if (target != null)
                            {
                                list.Add(target);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return list;
        }

        /// <summary>
        /// キャッシュされたスリーブ用の目的データを生成します。
        /// </summary>
        /// <param name="entity">対象エンティティ</param>
        public override void CreateCacheSleevePurposeData(DbEntity entity)
        {
            var sleeve = entity as ISleeve;

            if (sleeve != null)
            {
                // The argument is built on first use and reused by later calls while the field
                // stays set, so the cache is not rebuilt per sleeve.
                if (this.sleeveCreatePurposeDataArg == null)
                {
                    this.sleeveCreatePurposeDataArg = this.CreateSleeveCreatePurposeDataArg();
                }

                sleeve.CreateCachePurposeData(this.sleeveCreatePurposeDataArg);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// キャッシュされたスリーブ用の目的データを生成します。
        /// </summary>
        /// <param name="entity">対象エンティティ</param>
        /// <param name="targetViewport">対象ビューポート</param>
        /// <param name="targetEntityKeys">対象エンティティキー(複製や分割で要求されたもの)</param>
        /// <param name="checkExternal">外部参照チェックするか</param>
        public override void CreateCacheSleevePurposeData(DbEntity entity, Viewport targetViewport, EntityKeys targetEntityKeys, bool checkExternal)
        {
            var sleeve = entity as ISleeve;

            if (sleeve != null)
            {
                // Main-database containers come first; with checkExternal, containers from enabled
                // external databases follow, and disabled ones are skipped.
                var containers = new List<DbEntities>();
                containers.Add(this.database.FindEntities(typeof(Container)));

                if (checkExternal)
                {
                    foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
                    {
                        if (item.SettingItem.Enabled)
                        {
                            containers.Add(item.Database.FindEntities(typeof(Container)));
                        }
                    }
                }

                // A fresh argument for each call, unlike the cached one the single-parameter
                // overload reuses, because the content depends on the viewport and key filters.
                var arg = new SleeveCreatePurposeDataArg();

                foreach (DbEntities frame in containers)
                {
                    foreach (DbEntity e in frame)
                    {
                        var container = e as Container;

                        if (container == null)
                        {
                            continue;
                        }

                        foreach (ContainerNode node in container.GetAllNodes())
                        {
                            // Viewport filter: a node is skipped only when its entity exists and
                            // is not drawn in targetViewport. Nodes with ID 0 or no entity pass,
                            // and the lookup uses the container's own database so external nodes
                            // resolve there.
                            if (targetViewport != null && node.ID != 0)
                            {
                                var top = e.Database.FindEntity(node.ID);

                                if (top != null)
                                {
                                    if (!top.IsDraw(targetViewport))
                                    {
                                        continue;
                                    }
                                }
                            }

                            // Key filter: a route node passes if any of its single IDs is in
                            // targetEntityKeys under the container's ExternalID, otherwise only if
                            // its own ID is. With keys holding (0, 42), a node with single IDs 41
                            // and 42 passes, while a non-route node 11 is skipped.
                            if (targetEntityKeys != null)
                            {
                                var enabled = false;

                                if (node.Movement.IsRoute() && node.SingleIDCount > 0)
                                {
                                    for (var index = 0; index < node.SingleIDCount; index++)
                                    {
                                        var id = node.get_SingleID(index);

                                        if (targetEntityKeys.Contains(e.ExternalID, id))
                                        {
                                            enabled = true;
                                            break;
                                        }
                                    }
                                }

                                if (!enabled && !targetEntityKeys.Contains(e.ExternalID, node.ID))
                                {
                                    continue;
                                }
                            }

                            // Nodes that produce no data are skipped; every other node's data is
                            // added as a route item.
                            var item = node.CreateSleeveCreatePurposeData(e.Database);

                            if (item != null)
                            {
                                arg.AddRouteItem(item);
                            }
                        }
                    }
                }

                // The sleeve's cache is built from route data gathered across all containers that
                // passed both filters.
                sleeve.CreateCachePurposeData(arg);
                GC.KeepAlive(this);
            }
        }
    }
}
