/*
 * Runs the data-link search for the dialog and pushes its results into the result grid.
 * SearchEntities searches the drawing and, when the target includes them, each external reference.
 * SearchDrawingMarkerEntities instead searches the markers picked in the marker panel and the
 * entities they link to. Both record the hits through SetDataLinkSearchResult into searchResults
 * under dataLinkTypeName, rebuild searchEntities and searchResultsPropertyIDs, and clear
 * isDirtySearchResult. ShowFirstSearchResultsToDataGridViewResult then reads these shared fields
 * to fill the grid with the first hit, using GetPropertyValue to resolve each column value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SearchItem = ValleLia.Drawing.PartsSearchPanel.SearchItem;

namespace ValleLia.Commands
{
    /// <summary>
    /// データリンク読込ダイアログクラスです。
    /// </summary>
    public partial class DataLinkDefineExcelDialog : Form, IHelpTopic, IMoveFocusByEnterKey
    {
        #region private メソッド
        /// <summary>
        /// 図面対象の図形をデータリンク用の検索条件で検索します。
        /// </summary>
        /// <returns>検索結果の有無</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SearchEntities()
        {
            // Without a setting or a command there is nothing to search, so false is returned and
            // the previous results and dirty flag stay as they were.
            if (this.dataLinkSetting == null || this.Command == null)
            {
                return false;
            }
            DataLinkRebro rebro = this.dataLinkSetting.RebroSearch;
            // The first argument false is the same flag the external loop passes, so the drawing
            // and the external databases are narrowed with the same target options.
            DbEntities targetEntities = this.Command.GetSearchTargetEntities(false, rebro.Target);

            #region 検索する文字列の取得
            // The search words are computed once from the text box and search-method combo, then
            // reused for the drawing and for every external reference below.
            DataLinkSearchWords dataLinkSearchWords = this.GetSearchWordSQL();

            List<string> whereTypes = dataLinkSearchWords.WhereTypes;
            List<string> whereKeys = dataLinkSearchWords.WhereKeys;
            #endregion

            // Progress is split into one slot for the drawing plus one per external reference
            // setting. For example, with 3 settings maxProgress is 4: the drawing reports as slot
            // 0 and the externals as slots 1, 2 and 3.
            int maxProgress = this.Command.PartsSearchPanel.Document.ExternalReferenceSetting.Count + 1;
            List<SearchItem> searchItems = new List<SearchItem>(
                this.Command.SearchEntities(0, maxProgress, targetEntities, whereKeys, whereTypes, rebro.SearchProperty));

            // Both caches are reset so that entities and property columns from an earlier search
            // do not mix with this one.
            this.searchEntities.Clear();
            this.searchResultsPropertyIDs.Clear();
            // The column set is reseeded with the reserved property names before any union call
            // runs against the new hits.
            this.searchResultsPropertyIDs.UnionWith(this.GetReservedPropertiesNoInnerProperty().GetNameArray());
            // One propertyIDs collection is shared by the drawing union and every external union,
            // so it accumulates across all databases searched.
            StringCollection propertyIDs = new StringCollection();
            DbEntities foundEntities = this.UnionPropertyIDs(targetEntities, searchItems.ToArray(), propertyIDs);
            // Drawing hits are cached under key 0. ReflectSearchResultsToDataGridViewResult later
            // looks entities up here by the external ID of the selected result.
            this.searchEntities.Add(0, foundEntities);

            if (rebro.Target.IsExternal == true)
            {
                //外部参照検索
                int index = 1;
                // The loop covers every external reference database of the command, in its own
                // order.
                foreach (ExternalReferenceDatabases.Item item in this.Command.ExternalReferenceDatabases)
                {
                    // A stop request ends the loop early. Hits gathered so far are still
                    // registered below and the method still returns true.
                    if (this.Command.SearchStop == true)
                    {
                        break;
                    }
                    Database database = item.Database;
                    DbEntities externalTargetEntities = this.Command.GetSearchTargetEntities(database.FindEntities(), false, rebro.Target);

                    // index increases once per visited database, giving each its own progress slot
                    // after the drawing's slot 0.
                    int progressIndex = index++;
                    Database externalDb = item.Database;
                    List<string> externalIDs = dataLinkSearchWords.WhereTypes;
                    List<string> externalWords = dataLinkSearchWords.WhereKeys;
                    // Unlike the drawing search, this call also passes the external database's own
                    // CustomPropertySettings, so property matching follows that database's
                    // definitions.
                    SearchItem[] exSearchItems = this.Command.SearchEntities(progressIndex, maxProgress, externalTargetEntities, externalWords,
                        externalIDs, externalDb.CustomPropertySettings, rebro.SearchProperty);
                    // External hits are appended to the drawing hits, so SetDataLinkSearchResult
                    // receives one combined list and groups it by ExternalID.
                    searchItems.AddRange(exSearchItems);
                    DbEntities exFoundEntities = this.UnionPropertyIDs(externalTargetEntities, exSearchItems, propertyIDs);
                    // External hits are cached under the reference setting's ID rather than the
                    // progress index.
                    this.searchEntities.Add(item.SettingItem.ID, exFoundEntities);
                }
            }

            //部分表番号検索
            UInt32Collection elBoardIDCollection = new UInt32Collection();
            // Board numbers are only collected when a board link is set, the target includes
            // switchboards, and the search covers appellation or parts name. In every other case
            // an empty collection is passed on.
            if (this.elBoardLink != null)
            {
                if (rebro.Target.IsSwitchboardTarget(Application.EntityInfos) == true)
                {
                    if (rebro.SearchProperty.KeyAppellation == true || rebro.SearchProperty.KeyPartsName == true)
                    {
                        this.GetElBoardIDsFromElectricBoardManagement(elBoardIDCollection, rebro.Target.IsExternal);
                    }
                }
            }

            //データリンク属性に検索結果をセットする
            this.SetDataLinkSearchResult(searchItems, elBoardIDCollection);

            // The results now match the current search conditions.
            this.isDirtySearchResult = false;

            // Keeps the form reachable until this point, so it is not collected while the calls
            // above are still running.
            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 検索対象ダイアログの表示設定を見てデータリンクの図面対象の図形一覧から検索対象を抽出します。
        /// </summary>
        /// <returns>検索結果の有無</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SearchDrawingMarkerEntities()
        {
            // Same guard as SearchEntities: without a setting or a command, nothing changes and
            // false is returned.
            if (this.dataLinkSetting == null || this.Command == null)
            {
                return false;
            }
            #region 検索対象のマーカーを抽出する
            MarkerPanel.ItemCollection itemCollection = this.Command.MarkerPanel.GetFullItemCollection();
            // The filter texts chosen in the marker target settings are turned, through the
            // panel's full item list, into the set of marker entity keys to search.
            string[] filterTexts = this.dataLinkSetting.RebroSearch.MarkerTarget.GetFilterTexts();
            EntityKeySet filterIDs = itemCollection.GetEntityIDs(filterTexts);
            DbEntities targetEntities = new DbEntities();
            // With no matching keys, targetEntities stays empty, so the marker search below runs
            // on nothing and the results are cleared.
            if (filterIDs.Count > 0)
            {
                foreach (DbEntity dbentity in this.Command.get_Entities(typeof(Marker)))
                {
                    // Only keys with external ID 0 are tested, so only markers of the drawing
                    // itself can become targets.
                    if (filterIDs.Contains(0, dbentity.ID) == true)
                    {
                        targetEntities.Add(dbentity);
                        // Each matched key is removed, and the scan stops as soon as all requested
                        // markers have been found instead of walking every remaining marker.
                        filterIDs.Remove(0, dbentity.ID);
                        if (filterIDs.Count == 0)
                        {
                            break;
                        }
                    }
                }
            }
            #endregion

            #region 検索する文字列の取得
            DataLinkSearchWords dataLinkSearchWords = this.GetSearchWordSQL();
            #endregion

            // The marker search uses the dialog's search words together with the marker-specific
            // searching settings.
            UInt32Collection foundIDCollection = this.Command.SearchMarkerEntities(targetEntities, dataLinkSearchWords, this.dataLinkSetting.RebroSearch.MarkerSearchingSettings);
            List<SearchItem> searchItems = new List<SearchItem>();
            foreach (uint id in foundIDCollection)
            {
                // Only the ID is set on each item, so these items carry whatever ExternalID a new
                // SearchItem starts with.
                SearchItem searchItem = new SearchItem();
                searchItem.ID = id;
                searchItems.Add(searchItem);
            }

            //データリンク属性に検索結果をセットする
            this.SetDataLinkSearchResult(searchItems, new UInt32Collection());
            searchEntities.Clear();
            this.searchResultsPropertyIDs.Clear();
            this.searchResultsPropertyIDs.UnionWith(this.GetReservedPropertiesNoInnerProperty().GetNameArray());
            // Snapshot of the reserved-name set taken before the marker union call.
            HashSet<string> temp = new HashSet<string>(this.searchResultsPropertyIDs);
            StringCollection propertyIDs = new StringCollection();
            DbEntities markers = this.UnionPropertyIDs(targetEntities, searchItems.ToArray(), propertyIDs);

            this.searchEntities.Add(0, markers);

            // The shared collection is emptied so the union calls for linked entities below start
            // from nothing.
            propertyIDs.Clear();
            // Restoring the snapshot drops any change the marker union call made to the column
            // set. Only changes from the per-entity union calls below are kept.
            this.searchResultsPropertyIDs = temp;
            // The dictionary is created on first use and reused afterwards.
            // GetDrawingMarkerTargetEntities clears it as well before refilling it.
            if (this.markerTargetEntitiesDict == null)
            {
                this.markerTargetEntitiesDict = new DbEntitiesDictionary();
            }
            else
            {
                this.markerTargetEntitiesDict.Clear();
            }
            // Each entity linked to a found marker contributes its property IDs, and
            // markerTargetEntitiesDict is filled with marker-to-entity links for the grid.
            foreach (DbEntity item in this.GetDrawingMarkerTargetEntities(markers, this.markerTargetEntitiesDict))
            {
                this.UnionPropertyIDs(item, propertyIDs);
            }
            this.isDirtySearchResult = false;
            return true;
        }
        /// <summary>
        /// 検索結果から連動する図形のコレクションを生成します。
        /// </summary>
        /// <param name="markers">検索した図形</param>
        /// <param name="dict">生成元のマーカーと連動する図形を辞書に登録するDbEntitiesDictionary</param>
        /// <returns>連動する図形のコレクション</returns>
        private DbEntities GetDrawingMarkerTargetEntities(DbEntities markers, DbEntitiesDictionary dict)
        {
            // Resolves the entities linked to the given markers, grouping them by database so each
            // database is scanned at most once. dict receives, for each marker ID, every entity
            // linked to it. For example, if marker 7 links to (0,10) and (2,5), and marker 8 links
            // to (0,10), then entity 10 of the drawing is added once and dict maps both 7 and 8 to
            // it.
            DbEntities dbentities = new DbEntities();
            dict.Clear();
            if (this.Command == null)
            {
                return dbentities;
            }
            // dic holds the still-unresolved entity IDs per external ID. markerkeys records, for
            // each linked entity key, which markers point to it.
            UInt32CollectionDictionary dic = new UInt32CollectionDictionary();
            EntityKeyDictionary<UInt32Collection> markerkeys = new EntityKeyDictionary<UInt32Collection>();
            foreach (var item in markers)
            {
                // Non-marker entities in the input are skipped.
                Marker marker = item as Marker;
                if (marker == null)
                {
                    continue;
                }
                foreach (EntityKey key in this.Command.Document.GetMarkerLinkedEntities(marker.ID, false, true))
                {
                    dic.Add(key.ExternalID, key.EntityID);
                    if (markerkeys.ContainsKey(key) == false)
                    {
                        markerkeys[key] = new UInt32Collection();
                    }
                    markerkeys[key].Add(marker.ID);
                }
            }
            // The keys are copied into a list because dic is modified inside this loop.
            foreach (uint externalid in new List<uint>(dic.Keys))
            {
                // External IDs whose database cannot be obtained are skipped, and their linked
                // entities are left out of the result.
                Database db = this.Command.GetDatabase(externalid);
                if (db == null)
                {
                    continue;
                }
                foreach (DbEntity dbentity in db.get_Entities(typeof(Entity)))
                {
                    if (dic[externalid].Contains(dbentity.ID))
                    {
                        dbentities.Add(dbentity);
                        if (markerkeys.ContainsKey(externalid, dbentity.ID))
                        {
                            foreach (uint markerid in markerkeys[externalid, dbentity.ID])
                            {
                                dict.Add(markerid, dbentity);
                            }
                        }
                        // Each found ID is removed. The break relies on the external ID's key
                        // disappearing once its last pending ID is gone, which ends the scan of
                        // that database early.
                        dic.Remove(externalid, dbentity.ID);
                        if (dic.ContainsKey(externalid) == false)
                        {
                            break;
                        }
                    }
                }
                // The external ID is dropped even if some linked IDs were not found, and the outer
                // loop ends once nothing is pending.
                dic.Remove(externalid);
                if (dic.Count == 0)
                {
                    break;
                }
            }
            System.GC.KeepAlive(this);
            return dbentities;
        }
        /// <summary>
        /// 表示文字列の入力に応じて探索する検索結果の文字列を返します。
        /// </summary>
        /// <returns>データリンクの検索文字列</returns>
        private DataLinkSearchWords GetSearchWordSQL()
        {
            // With no command, an empty word set is returned and the searches above match against
            // it.
            if (this.Command == null)
            {
                return new DataLinkSearchWords();
            }
            // The combo's selected index is converted to a search type, which the command combines
            // with the typed text to build the search words.
            DataLinkRebro.SearchTypes searchType = DataLinkRebro.GetTypeFromIndexExactly(this.comboBoxSearchMethod.SelectedIndex);
            DataLinkSearchWords words = this.Command.DataLinkGetSearchWordSQL(this.textBoxSearchWord.Text, searchType);
            System.GC.KeepAlive(this);
            return words;
        }
        /// <summary>
        /// 最初の検索結果をデータグリッドビューに表示します。
        /// </summary>
        private void ShowFirstSearchResultsToDataGridViewResult()
        {
            // Column settings are loaded first so that the property checks below see the saved
            // columns.
            this.LoadItemSettingParameter();

            // Property items handed over from marker creation are applied only once. The field is
            // nulled afterwards, and the settings are saved only when a column was actually added.
            if (this.addPropertyIDItems != null)
            {
                //マーカー作成と図形のリンク時に使用した連動属性を復元
                bool isChange = false;
                foreach (var item in this.addPropertyIDItems)
                {
                    if (this.dgvResultManager.ContainsProperty(item.ID) == false)
                    {
                        //未設定の連動属性を設定
                        this.dgvResultManager.AddPropertyInfo(item, "");
                        isChange = true;
                    }
                }
                if (isChange == true)
                {
                    this.SaveItemSettingParameter();
                }
                this.addPropertyIDItems = null;
            }

            int partsCount;

            //データリンク検索結果
            this.displayPartsInfoIndex = 0;

            // The first hit is shown only when this data link has a non-empty result dictionary.
            // Otherwise the count shown is 0 and the result columns keep their current values.
            if (this.searchResults.Contains(this.dataLinkTypeName) == true
                &&
                this.searchResults[this.dataLinkTypeName].Count > 0)
            {

                //検索結果を表示
                this.ReflectSearchResultsToDataGridViewResult(this.displayPartsInfoIndex);
                partsCount = this.GetPartsCount();
            }
            else
            {
                partsCount = 0;
            }

            //積算属性として書き込んだ属性を表示
            this.ReflectAttrItemPropertyIDsToDataGridViewResult();

            //データグリッドビューに検索した部材数を表示
            this.ShowPartsCount(partsCount);
        }
        /// <summary>
        /// 背景から表番号の一覧を取得しコレクションを返します。
        /// </summary>
        /// <param name="elBoardIDs">背景の部分表番号を格納するUInt32Collection</param>
        /// <param name="isIncludeExternal">外部参照を含むかどうか</param>
        private void GetElBoardIDsFromElectricBoardManagement(UInt32Collection elBoardIDs, [MarshalAs(UnmanagedType.U1)] bool isIncludeExternal)
        {
            // Fills elBoardIDs with board numbers from the board management info, skipping numbers
            // already present. When externals are excluded, a board is dropped if it has no board
            // item, or if its entity key is valid and names a nonzero external ID registered among
            // the command's external references. For example, a board keyed to external 3, with 3
            // registered, is skipped, while a board with an invalid key or external ID 0 is kept.
            Command command = this.Command;
            if (command == null)
            {
                return;
            }
            ElectricBoardManagementInfo electricBoardManagementInfo = command.ElectricBoardManagementInfo;
            foreach (var elBoardID in electricBoardManagementInfo.BoardIDs)
            {
                if (elBoardIDs.Contains(elBoardID))
                {
                    continue;
                }
                if (isIncludeExternal == false)
                {
                    ElectricBoardManagementInfoBoardItem boardItem = null;
                    if (electricBoardManagementInfo.TryGetBoardItem(elBoardID, ref boardItem) == false)
                    {
                        continue;
                    }
                    if (boardItem.EntityKey.IsInvalid == false)
                    {
                        //エンティティキーが見つからない表番号は背景の可能性が高い。
                        uint externalID = boardItem.EntityKey.ExternalID;
                        if (externalID != 0 && this.Command.ExternalReferenceDatabases.Contains(externalID) == true)
                        {
                            //エンティティキー:{外部参照:部分表}が登録されている場合は、外部参照を含まない場合は検索対象から除外。
                            //外部参照の可能性 または 背景に表番号を持つ図形がある場合
                            continue;
                        }
                    }
                }
                elBoardIDs.Add(elBoardID);
            }
            System.GC.KeepAlive(this);
        }

        private DataLinkPropertyLibrary GetElBoardPropertyIDsFromElectricBoardManagement()
        {
            // Builds the property list for the linked board type, or returns an empty library when
            // there is no command, no board link, no reference type setting, or no matching type.
            Command command = this.Command;
            if (command == null || this.elBoardLink == null)
            {
                return new DataLinkPropertyLibrary();
            }
            ElectricBoardManagementInfo electricBoardManagementInfo = command.ElectricBoardManagementInfo;

            ElectricBoardTypeSetting typeSetting = electricBoardManagementInfo.ReferenceBoardTypeSetting;
            if (typeSetting == null)
            {
                return new DataLinkPropertyLibrary();
            }
            ElectricBoardTypeSettingTypeInfo typeInfo = null;
            // A non-empty board type name takes priority over the board type ID when looking up
            // the type information.
            if (string.IsNullOrEmpty(this.elBoardLink.BoardType) == false)
            {//部分表タイプ(名称)でタイプ設定を検索し見つからない場合は処理無し
                typeSetting.TryGetTypeInfo(this.elBoardLink.BoardType, ref typeInfo);
            }
            else
            {//部分表タイプ区分コードでタイプ設定を検索し見つからない場合は処理無し
                typeSetting.TryGetTypeInfo(this.elBoardLink.BoardTypeID, ref typeInfo);
            }
            if (typeInfo == null)
            {
                return new DataLinkPropertyLibrary();
            }

            DataLinkPropertyLibrary propertyLibrary = new DataLinkPropertyLibrary();

            //分電盤管理の属性情報を取得
            StringCollection internalIDs = new StringCollection();
            // Secondary properties are taken only from boards whose type ID equals the resolved
            // type.
            foreach (var boardItem in electricBoardManagementInfo.BoardItems)
            {
                if (boardItem.BoardTypeID != typeInfo.TypeId)
                {//タイプが異なる場合は取得しない
                    continue;
                }

                foreach (string id in this.Command.GetElParentBoardSecondaryPropertyIDs(boardItem))
                {
                    // Each ID is reduced to its common key before lookup. Entries are
                    // de-duplicated by display name, not by key, so two keys sharing a name
                    // produce one entry.
                    string commonKey = this.Command.GetDataLinkPropertyIDCommonKey(id);
                    PropertyInfo pInfo = Application.PropertyInfos[commonKey];
                    if (internalIDs.Contains(pInfo.Name) == false)
                    {
                        propertyLibrary.Add(pInfo.Category, commonKey, pInfo.Name);
                        internalIDs.Add(pInfo.Name);
                    }
                }
            }

            //テーブル情報の属性情報を取得
            System.Collections.Specialized.StringCollection tablePropertyIDs = new System.Collections.Specialized.StringCollection();
            tablePropertyIDs.Add("ElBoardManagementPrimaryTable.ElParentPowerSupplyType");  //ElParentPowerSupplyTypeはテーブルにこの固定名でよびだされる。
            tablePropertyIDs.Add("ElBoardManagementPrimaryTable.ElParentPhase");            //ElParentPhaseはテーブルにこの固定名でよびだされる。
            tablePropertyIDs.Add("ElBoardManagementPrimaryTable.ElParentVoltage");          //ElParentVoltageはテーブルにこの固定名でよびだされる。
            tablePropertyIDs.Add("ElBoardManagementPrimaryTable.ElParentPhaseVoltage");     //ElParentPhaseVoltageはテーブルにこの固定名でよびだされる。
            // Besides the four fixed table properties, one property ID is added per primary item
            // of the type, built from the type ID and the item.
            if (typeInfo != null)
            {
                foreach (ElectricBoardTypeSettingPrimaryItemInfo primaryItem in typeInfo.PrimaryItemList)
                {
                    string id = ElectricBoardManagementInfo.CreatePrimaryTablePropertyID(typeInfo.TypeId, primaryItem);
                    tablePropertyIDs.Add(id);
                }
            }
            // The name check is reset, so table properties are de-duplicated only among
            // themselves. A name already added from the board properties can appear again here.
            internalIDs.Clear();
            foreach (string id in tablePropertyIDs)
            {
                string commonKey = this.Command.GetDataLinkPropertyIDCommonKey(id);
                PropertyInfo pInfo = Application.PropertyInfos[commonKey];
                if (internalIDs.Contains(pInfo.Name) == false)
                {
                    propertyLibrary.Add(pInfo.Category, commonKey, pInfo.Name);
                    internalIDs.Add(pInfo.Name);
                }
            }

            System.GC.KeepAlive(this);
            return propertyLibrary;
        }

        /// <summary>
        /// 検索結果をデータリンクの検索結果に登録します。
        /// </summary>
        /// <param name="searchItems">検索結果の図形</param>
        /// <param name="elBoardIDCollection">部分表番号のUInt32Collection</param>
        private void SetDataLinkSearchResult(List<SearchItem> searchItems, UInt32Collection elBoardIDCollection)
        {
            // Nothing is recorded without a results store, a data-link name and a command.
            if (this.searchResults != null
                 && string.IsNullOrEmpty(this.dataLinkTypeName) == false
                 && this.Command != null)
            {
                // For an existing entry, the same dictionary object is cleared and refilled in
                // place, so it is not replaced with a new one.
                if (this.searchResults.Contains(this.dataLinkTypeName) == true)
                {
                    //検索結果のみをクリアしデータリンクの属性情報(UInt32Collection)はそのまま
                    UInt32CollectionDictionary eachDataLink = this.searchResults[this.dataLinkTypeName];
                    eachDataLink.Clear();
                    // Hits are grouped by ExternalID with duplicate IDs dropped. For example,
                    // (0,5), (0,5) and (2,9) become {0:[5], 2:[9]}.
                    for (int i = 0; i < searchItems.Count; i++)
                    {
                        if (eachDataLink.ContainsKey(searchItems[i].ExternalID) == true)
                        {
                            UInt32Collection inCollection = eachDataLink[searchItems[i].ExternalID];
                            if (inCollection.Contains(searchItems[i].ID) == false)
                            {
                                inCollection.Add(searchItems[i].ID);
                            }
                        }
                        else
                        {
                            UInt32Collection idCollection = new UInt32Collection();
                            idCollection.Add(searchItems[i].ID);
                            eachDataLink[searchItems[i].ExternalID] = idCollection;
                        }
                    }

                    // When board numbers were collected, the command's RemoveBoapelreBexID is
                    // applied to the grouped hits with them. It is skipped entirely for an empty
                    // collection.
                    if (elBoardIDCollection.Count > 0)
                    {
                        this.Command.RemoveBoapelreBexID(eachDataLink, elBoardIDCollection);
                    }

                    // The stored board numbers are replaced by copying into the existing
                    // collection. The new-entry branch below stores the passed collection instead.
                    UInt32Collection current = this.searchResults.get_ElBoardIDs(this.dataLinkTypeName);
                    current.Clear();
                    current.AddRange(elBoardIDCollection);
                }
                else
                {
                    //検索結果を新規登録
                    UInt32CollectionDictionary eachDataLink = new UInt32CollectionDictionary();
                    // Same grouping and de-duplication as the branch above, but into a new
                    // dictionary that is then registered under the data-link name.
                    for (int i = 0; i < searchItems.Count; i++)
                    {
                        if (eachDataLink.ContainsKey(searchItems[i].ExternalID) == true)
                        {
                            UInt32Collection inCollection = eachDataLink[searchItems[i].ExternalID];
                            if (inCollection.Contains(searchItems[i].ID) == false)
                            {
                                inCollection.Add(searchItems[i].ID);
                            }
                        }
                        else
                        {
                            UInt32Collection idCollection = new UInt32Collection();
                            idCollection.Add(searchItems[i].ID);
                            eachDataLink[searchItems[i].ExternalID] = idCollection;
                        }
                    }

                    if (elBoardIDCollection.Count > 0)
                    {
                        this.Command.RemoveBoapelreBexID(eachDataLink, elBoardIDCollection);
                    }

                    this.searchResults[this.dataLinkTypeName] = eachDataLink;
                    this.searchResults.set_ElBoardIDs(this.dataLinkTypeName, elBoardIDCollection);
                }
            }

            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// データリンク検索結果をデータグリッドビューに反映
        /// </summary>
        /// <param name="index">検索部材番号になる表示の部材順番号</param>
        private void ReflectSearchResultsToDataGridViewResult(int index)
        {
            #region データが存在していなければ終了
            // Callers check that this data link has results before calling. The index counts hits
            // across all external IDs in the dictionary's key order. For example, with {0:[5,6],
            // 2:[9]}, index 2 selects (2,9).
            UInt32CollectionDictionary eachDataLink = this.searchResults[this.dataLinkTypeName];
            int i = 0;
            EntityKey eKey = EntityKey.Empty;
            foreach (uint exID in eachDataLink.Keys)
            {
                foreach (uint id in eachDataLink[exID])
                {
                    // The inner break only leaves the current external ID's list. The validity
                    // check below then stops the outer loop once a key was found.
                    if (i == index)
                    {
                        eKey = new EntityKey(exID, id);
                        break;
                    }
                    ++i;
                }

                if (eKey.IsInvalid == false)
                {
                    break;
                }
            }

            // An index beyond the number of hits leaves eKey invalid, so the grid is left
            // unchanged.
            if (eKey.IsInvalid == true)
            {
                System.GC.KeepAlive(this);
                return;
            }

            uint externalID = eKey.ExternalID;
            uint entityID = eKey.EntityID;

            DbEntity dbentity = null;
            // The entity object comes from the cache built by the search, so a hit whose database
            // or entity is not cached is not shown.
            DbEntities dbentities = this.searchEntities.Find(externalID);
            if (dbentities != null)
            {
                dbentity = dbentities.Find(entityID);
            }
            if (dbentity == null)
            {
                System.GC.KeepAlive(this);
                return;
            }
            #endregion
            #region 検索結果を新規登録
            ValueList fixedProperties = null;
            // In marker design mode, properties named in the fixed value list are read from the
            // marker itself. Other properties are read from the first entity linked to that
            // marker, or stay empty when it has no linked entity.
            if (this.isDrawingMarkerDesignMode == true)
            {
                string fixedPropertiesName = "DataLinkFixedProperties";
                fixedProperties = Application.ValueLists[fixedPropertiesName];
            }
            foreach (string id in this.searchResultsPropertyIDs)
            {
                // Only properties that already exist as grid columns are updated. Other searched
                // property IDs are ignored here.
                if (this.dgvResultManager.ContainsProperty(id) == false)
                {
                    continue;
                }
                string propertyText = "";
                if (this.isDrawingMarkerDesignMode == true)
                {//図面配置物によるデータリンク対象の定型文の場合は
                    if (fixedProperties != null && fixedProperties.ContainsName(id))
                    {
                        propertyText = this.GetPropertyValue(dbentity, id);
                    }
                    else if (this.markerTargetEntitiesDict != null
                        && this.markerTargetEntitiesDict.Count > 0
                        && this.markerTargetEntitiesDict.Contains(dbentity.ID))
                    {
                        foreach (DbEntity item in this.markerTargetEntitiesDict[dbentity.ID])
                        {
                            propertyText = this.GetPropertyValue(item, id);
                            break;
                        }
                    }
                }
                else
                {
                    propertyText = this.GetPropertyValue(dbentity, id);
                }
                this.dgvResultManager.UpdatePropertyValue(id, propertyText);
            }
            #endregion
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// dbentity PropertyIDより図形の属性値を返す
        /// </summary>
        /// <param name="dbentity">対象の図形</param>
        /// <param name="propertyID">属性ID</param>
        /// <returns>図形の属性値</returns>
        private string GetPropertyValue(DbEntity dbentity, string propertyID)
        {
            // The property ID is widened to all IDs registered as the same property. The first of
            // these, in the order GetSameIDs returns, that the entity actually has is the one
            // used.
            System.Collections.Specialized.StringCollection commonIDs = Application.PropertyInfos.GetSameIDs(propertyID);
            System.Collections.Specialized.StringCollection targetIDs = dbentity.GetPropertyIDs();
            string targetPropertyID = "";
            foreach (string id in commonIDs)
            {
                if (targetIDs.Contains(id))
                {
                    targetPropertyID = id;
                    break;
                }
            }

            //検索する属性値
            string result;
            if (string.IsNullOrEmpty(targetPropertyID) == false)
            {
                // A property the entity lists but whose state is 0 yields an empty string, just
                // like a property it lacks.
                if (dbentity.GetPropertyState(targetPropertyID) != 0)
                {
                    result = dbentity.GetPropertyText(targetPropertyID);
                }
                else
                {//プロパティの作りが不完全の場合
                    result = "";
                }
            }
            else
            {
                result = "";
            }

            System.GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 積算属性の属性値をデータグリッドビューに列登録されたものを反映
        /// </summary>
        private void ReflectAttrItemPropertyIDsToDataGridViewResult()
        {
            #region コレクション列を探して追加する。
            // Outside marker design mode, the value list named by the spreadsheet view decides
            // which IDs are material items and supplies their display names.
            ValueList material = null;
            if (this.isDrawingMarkerDesignMode == false)
            {//マーカー設計画面以外の場合は、一覧を参照
                string valueListID = this.spreadsheetGearView.ValueListID;
                material = Application.ValueLists[valueListID];
            }
            // Only attribute properties without an existing column are added, each with an empty
            // value and its key flag taken from keyPropertyIDs.
            foreach (string id in this.spreadsheetGearView.AttrItemPropertyIDs.Keys)
            {
                if (this.dgvResultManager.ContainsProperty(id) == true)
                {
                    continue;
                }
                if (material != null && material.ContainsName(id))
                {
                    // ElBoardLink is skipped here because board-management values come from the
                    // sheet, and adding it would duplicate that column.
                    if (id == "ElBoardLink")
                    {
                        //分電盤管理はシートのみから取得するので、積算属性と重複する。
                        continue;
                    }
                    string category = this.GetDataLinkCategory(id);
                    PropertyIDItem item = new PropertyIDItem();
                    item.IsKey = this.keyPropertyIDs.Contains(id);
                    item.ID = id;
                    item.Category = category;
                    item.Name = material.get_ValueOfName(id);
                    this.dgvResultManager.AddPropertyInfo(item, "");
                }
                else
                {
                    // IDs not in the material list are looked up as registered properties. Unknown
                    // IDs are skipped without adding a column.
                    PropertyInfo pInfo = Application.PropertyInfos[id];
                    if (pInfo != null)
                    {
                        PropertyIDItem item = new PropertyIDItem();
                        item.IsKey = this.keyPropertyIDs.Contains(pInfo.ID);
                        item.ID = pInfo.ID;
                        item.Category = pInfo.Category;
                        item.Name = pInfo.Name;
                        this.dgvResultManager.AddPropertyInfo(item, "");
                    }
                }
            }
            #endregion

            System.GC.KeepAlive(this);
        }
        #endregion
    }
}
