/*
 * Fills, clears and refreshes the panel's parts search grid, whose rows live in dataTable and are
 * shown in dataGridViewParts through bindingSource. Each row holds eleven values: a check flag,
 * the SearchItem itself in column 1, a status text, then the item's names, layer and base point,
 * and most methods read the item back from column 1. SetList and ClearList switch the panel's mode
 * flags (drawings comparison, sleeve check, fire compartment, connect inspect) to match the item
 * types added, and ClearList resets the filters and check boxes of modes it does not keep. The
 * sleeve and fire compartment refresh methods put new result objects into existing rows and
 * reapply their filters. Several methods end by updating the rubber item the document draws for
 * the shown results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    public partial class PartsSearchPanel : UserControl
    {
        /// <summary>
        /// Loads search results into the grid and holds init true for the whole fill. With isClear
        /// set, the list is first emptied through ClearList(selectedReversion). The layout is
        /// redrawn only if ClearList returns a non-null set, and entity draw data is refreshed only
        /// when that set holds IDs. The progress range is the item count plus one. The loop stops
        /// early when PerformStep returns true or the user cancels, so only part of the list may be
        /// added.
        /// </summary>
        public void SetList(List<SearchItem> searchItems, bool sortOff, bool selectedReversion, bool isClear) {
            this.init = true;
            if (isClear) {
                UInt32CollectionDictionary idss = ClearList(selectedReversion);
                if (idss != null) {
                    if (idss.Count > 0) {
                        Document.SetUpdateDrawEntityByModelEntity(idss);
                    }
                    Document.SetRedrawLayout();
                    Document.RedrawShading();
                }
            }
            dataGridViewParts.SuspendLayout();
            this.labelMsg1.Visible = false;
            this.labelMsg2.Visible = false;
            int count = searchItems.Count + 1;
            Application.ProgressBar.Start(true, "部材検索結果の表示", 0, count, 1, 10);
            foreach (SearchItem item in searchItems) {
                if (Application.ProgressBar.PerformStep() || Application.ProgressBar.IsCancel()) {
                    break;
                }
                // The status text starts as the name of the None comparison type. Each matching
                // subtype below overwrites it and turns on its mode flag, so an item that matches
                // several of the checks ends with the text of the last one.
                string text = SearchItemOfDrawingsComparison.ComparisonTypes.None.ToString();
                if (typeof(SearchItemOfDrawingsComparison).IsInstanceOfType(item)) {
                    SearchItemOfDrawingsComparison searchItemOfDrawingsComparison = (SearchItemOfDrawingsComparison)item;
                    SearchItemOfDrawingsComparison.ComparisonTypes comparisonType = searchItemOfDrawingsComparison.ComparisonType;
                    this.DrawingsComperisonMode = true;
                    text = comparisonType.ToString();
                }
                if (typeof(SearchItemOfSleeveCheck).IsInstanceOfType(item)) {
                    SearchItemOfSleeveCheck searchItemOfSleeveCheck = (SearchItemOfSleeveCheck)item;
                    SearchItemOfSleeveCheck.FilterTypes filterType = searchItemOfSleeveCheck.FilterType;
                    this.SleeveCheckMode = true;
                    text = filterType.ToString();
                }
                if (typeof(SearchItemOfFireCompartmentCheck).IsInstanceOfType(item)) {
                    SearchItemOfFireCompartmentCheck searchItemOfFireCompartmentCheck = (SearchItemOfFireCompartmentCheck)item;
                    SearchItemOfFireCompartmentCheck.FilterTypes fireFilterType = searchItemOfFireCompartmentCheck.FilterType;
                    this.FireCompartmentMode = true;
                    text = fireFilterType.ToString();
                }
                if (typeof(SearchItemOfConnectInspect).IsInstanceOfType(item))
                {
                    SearchItemOfConnectInspect searchItemOfConnectInspect = (SearchItemOfConnectInspect)item;
                    this.ConnectInspectMode = true;
                    // A connect inspect row shows Unconnected when its target ID is zero, and
                    // otherwise the name of its error value.
                    text = ((searchItemOfConnectInspect.ConnectTargetID == 0u) ? "Unconnected" : searchItemOfConnectInspect.Error.ToString());
                }
                // Column order must match the other row builders in this class. Index 0 is the
                // check flag, index 1 is the item that later code reads back by index, and index 2
                // is the status text.
                object[] values = new object[11]
                {
                false,
                item,
                text,
                item.EntityName,
                item.Name1,
                item.Name2,
                item.LayerName,
                item.BasePoint.Z,
                item.PositionText,
                item.BasePoint.X,
                item.BasePoint.Y
                };
                this.dataTable.Rows.Add(values);
            }
            Application.ProgressBar.End();
            // The count covers the whole table, so rows kept from earlier calls with isClear false
            // are included. With zero rows, the two empty-result labels are shown.
            int rowCount = this.dataTable.Rows.Count;
            this.labelTotal.Text = rowCount + " 件";
            if (rowCount <= 0) {
                this.labelMsg1.Visible = true;
                this.labelMsg2.Visible = true;
            }
            // Unless sortOff is set, the view is sorted ascending by entity name, the two names,
            // layer, height, position text and then X and Y, using the table's column names.
            if (!sortOff) {
                this.bindingSource.Sort = "EntityName, Name1, Name2, LayerName, BasePointZ, PositionText, BasePointX, BasePointY " + "ASC";
            }
            // Any selection made while rows were added is dropped before the optional reselection
            // below.
            foreach (DataGridViewRow selectedRow in this.dataGridViewParts.SelectedRows) {
                selectedRow.Selected = false;
            }
            // With selectedReversion, rows are scanned in grid order after sorting. Sleeve check
            // items flagged IsCreate and every fire compartment item are selected, and the
            // resulting selection is stored in cacheSelectedRows.
            if (selectedReversion) {
                for (int i = 0; i < this.dataGridViewParts.RowCount; i++) {
                    SearchItemOfSleeveCheck sleeveCheckItem = this.dataGridViewParts.Rows[i].Cells[1].Value as SearchItemOfSleeveCheck;
                    if (sleeveCheckItem != null && sleeveCheckItem.IsCreate) {
                        this.dataGridViewParts.Rows[i].Selected = true;
                    }
                    if (this.dataGridViewParts.Rows[i].Cells[1].Value is SearchItemOfFireCompartmentCheck) {
                        this.dataGridViewParts.Rows[i].Selected = true;
                    }
                }
                this.cacheSelectedRows.Clear();
                foreach (DataGridViewRow row in this.dataGridViewParts.SelectedRows) {
                    this.cacheSelectedRows.Add(row);
                }
            }
            this.dataGridViewParts.ResumeLayout();
            this.init = false;
        }
        /// <summary>
        /// Always clears the list before loading.
        /// </summary>
        public void SetList(List<SearchItem> searchItems, bool sortOff, bool selectedReversion) {
            SetList(searchItems, sortOff, selectedReversion, true);
        }
        /// <summary>
        /// Loads without reselecting rows.
        /// </summary>
        public void SetList(List<SearchItem> searchItems, bool sortOff) {
            SetList(searchItems, sortOff, false);
        }
        /// <summary>
        /// Loads sorted, with no reselection.
        /// </summary>
        public void SetList(List<SearchItem> searchItems) {
            SetList(searchItems, false, false);
        }
        /// <summary>
        /// Empties the grid and returns the entity IDs that need a draw refresh, or null when no
        /// selected row held a SearchItem. Every selected item first loses its fixed color. Only
        /// drawings comparison items add their IDs. With addItemMode, the sleeve, fire compartment
        /// and connect inspect modes are kept with their filter and check boxes if they are already
        /// on. The comparison mode is always turned off.
        /// </summary>
        public UInt32CollectionDictionary ClearList(bool addItemMode) {
            this.labelTotal.Text = "0 件";
            this.labelMsg1.Visible = true;
            this.labelMsg2.Visible = true;
            UInt32CollectionDictionary entityIDs = null;
            foreach (DataGridViewRow selectedRow in this.dataGridViewParts.SelectedRows) {
                SearchItem searchItem = selectedRow.Cells[1].Value as SearchItem;
                if (searchItem == null) {
                    continue;
                }
                // The dictionary is created at the first selected search item, so the result is
                // non-null but empty when no comparison item was selected, a case SetList tells
                // apart.
                entityIDs = ((entityIDs != null) ? entityIDs : (entityIDs = new UInt32CollectionDictionary()));
                SetEntityFixColor(searchItem, false);
                if (!(searchItem is SearchItemOfDrawingsComparison searchItemOfDrawingsComparison)) {
                    continue;
                }
                entityIDs.AddRange(searchItemOfDrawingsComparison.GetAllEntityIDs());
            }
            // The drawn rubber, rows, cached selection, sort and sleeve check area settings are
            // reset before the mode flags are examined.
            SetRubber(null);
            this.dataTable.Rows.Clear();
            this.cacheSelectedRows.Clear();
            this.bindingSource.Sort = null;
            this.beamPenetrationAreaSetting = null;
            this.isBeamBaseBoxsDisp = false;
            // The search key is blanked while any check mode is still set, before the flags below
            // are cleared.
            if (this.SleeveCheckMode || this.DrawingsComperisonMode || this.FireCompartmentMode || this.ConnectInspectMode) {
                this.SearchKey = "";
            }
            if (this.DrawingsComperisonMode) {
                this.DrawingsComperisonMode = false;
            }
            // The row filter survives only when items are being added in one of the three check
            // modes. For example, addItemMode true with SleeveCheckMode on keeps it, while
            // addItemMode false always drops it.
            if (!addItemMode || (!this.SleeveCheckMode && !this.FireCompartmentMode && !this.ConnectInspectMode)) {
                this.bindingSource.Filter = null;
            }
            // Each block below resets its mode unless the mode was on and addItemMode is set, and
            // restores that mode's check boxes to their defaults. For sleeve checks, beam and
            // polymesh go on and unconfirmed and NG go off.
            if (!this.SleeveCheckMode || !addItemMode) {
                this.SleeveCheckMode = false;
                this.checkBoxBeam.Checked = true;
                this.checkBoxPolymesh.Checked = true;
                this.checkBoxUnconfirmed.Checked = false;
                this.checkBoxNg.Checked = false;
            }
            if (!this.FireCompartmentMode || !addItemMode) {
                this.FireCompartmentMode = false;
                this.checkBoxPenetrationNg.Checked = false;
                this.checkBoxPenetrationUnconfirmed.Checked = false;
            }
            // The connect inspect reset turns all seven result check boxes back on.
            if (!this.ConnectInspectMode || !addItemMode)
            {
                this.ConnectInspectMode = false;
                this.checkBoxConnectInspectOk.Checked = true;
                this.checkBoxConnectInspectNg.Checked = true;
                this.checkBoxConnectInspectWarning.Checked = true;
                this.checkBoxConnectInspectPosition.Checked = true;
                this.checkBoxConnectInspectPurpuse.Checked = true;
                this.checkBoxConnectInspectSize.Checked = true;
                this.checkBoxConnectInspectParts.Checked = true;
            }
            // GC.KeepAlive keeps this control reachable up to this point in the method.
            GC.KeepAlive(this);
            return entityIDs;
        }
        /// <summary>
        /// Full reset that keeps no mode, filter or check box state.
        /// </summary>
        public UInt32CollectionDictionary ClearList() {
            return ClearList(false);
        }
        /// <summary>
        /// Returns the selected items in the grid's SelectedRows order and skips rows whose column
        /// 1 holds no SearchItem.
        /// </summary>
        public SearchItem[] GetSelectedItems() {
            List<SearchItem> list = new List<SearchItem>();
            foreach (DataGridViewRow selectedRow in this.dataGridViewParts.SelectedRows) {
                if (selectedRow.Cells[1].Value is SearchItem item) {
                    list.Add(item);
                }
            }
            SearchItem[] result = list.ToArray();
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Hands the document a rubber item for the given results, or clears it when the array is
        /// null or empty. The font family comes from the document's measure text format settings.
        /// When those fail to load, the application's default format at the stored index (0 if
        /// unset) is loaded instead.
        /// </summary>
        public void SetRubber(SearchItem[] items) {
            if (items != null && items.Length != 0) {
                TextFormatSetting textFormatSetting = new TextFormatSetting();
                if (!textFormatSetting.Load("Cmd.TextCreatePanelFormat.Measure.", this.Document.Settings)) {
                    int index = Application.Settings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
                    textFormatSetting.Load("Default.TextFormatSettings." + index + ".", Application.Settings);
                }
                this.Document.SetPartsSearchRubberItem(new RubberOfPartsSearch(items, textFormatSetting.FamilyName));
            }
            else {
                this.Document.SetPartsSearchRubberItem(null);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Puts the key in the key box, runs the search button handler directly, and selects the
        /// first row if the search produced any rows.
        /// </summary>
        public void Search(string key) {
            this.valueBoxKey.Value = key;
            this.ButtonSearch_ButtonClick(this, EventArgs.Empty);
            if (this.dataGridViewParts.RowCount > 0) {
                this.dataGridViewParts.Rows[0].Selected = true;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Order matters here. Comparison data is acquired before SetList clears and refills the
        /// grid, and the comparison check box handler runs on the new rows before the layout and
        /// shading are redrawn.
        /// </summary>
        public void SetDrawingsComparison(List<SearchItem> searchItems) {
            AcquireDrawingsComparison();
            SetList(searchItems);
            checkBoxDrawingsComparison_CheckedChanged(this, null);
            Document.SetRedrawLayout();
            Document.RedrawShading();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Marks the panel as showing drawings comparison results under a fixed bracketed search
        /// key.
        /// </summary>
        public void SetComparisonSearchKey() {
            this.SearchKey = "[Comparison]";
            this.DrawingsComperisonMode = true;
        }
        /// <summary>
        /// Selects or deselects every grid row with init held true, then makes one explicit
        /// PartsSearchPanelSelectionChanged call after init is cleared.
        /// </summary>
        public void SetCheckedAll(bool @checked) {
            this.init = true;
            for (int i = 0; i < dataGridViewParts.Rows.Count; ++i) {
                dataGridViewParts.Rows[i].Selected = @checked;
            }
            this.init = false;
            PartsSearchPanelSelectionChanged();
        }
        /// <summary>
        /// Flags sleeve check items for refresh when any given external ID is the item's own
        /// ExternalID or one of its displayed entities. Items already flagged are skipped, and a
        /// null or empty list changes nothing. The flag is only set here;
        /// ClearUpdateSearchItemOfSleeveChecksInIdle resets it.
        /// </summary>
        public void SetUpdateSearchItemOfSleeveChecksInIdleByExternalID(List<uint> removeExternalIDs) {
            if (removeExternalIDs != null && removeExternalIDs.Count != 0) {
                // All table rows are scanned, including rows hidden by the current filter.
                for (int i = 0; i < this.dataTable.Rows.Count; ++i) {
                    DataRow dataRow = this.dataTable.Rows[i];
                    if (dataRow == null) {
                        continue;
                    }
                    if (dataRow[1] is SearchItemOfSleeveCheck searchItemOfSleeveCheck && !searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle) {
                        foreach (uint removeExternalID in removeExternalIDs) {
                            if (searchItemOfSleeveCheck.ExternalID == removeExternalID) {
                                searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle = true;
                            }
                            else if (searchItemOfSleeveCheck.ContainsDispEntityExternalID(removeExternalID)) {
                                searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle = true;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Flags sleeve check items affected by the changed IDs, testing in order: an internal item
        /// (ExternalID 0) whose own ID changed, then an item that displays any changed entity, then
        /// an external item whose confirmed state in the database differs from its own. The last
        /// test runs only when the IDs include a document settings entity.
        /// </summary>
        public void SetUpdateSearchItemOfSleeveChecksInIdle(UInt32Collection ids) {
            bool includingSettings = this.PartsSearchPanelDatabase.IncludingDocumentSettingsEntity(ids);
            for (int i = 0; i < this.dataTable.Rows.Count; ++i) {
                DataRow dataRow = this.dataTable.Rows[i];
                if (dataRow == null) {
                    continue;
                }
                if (dataRow[1] is SearchItemOfSleeveCheck searchItemOfSleeveCheck && !searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle) {
                    if (searchItemOfSleeveCheck.ExternalID == 0 && ids.Contains(searchItemOfSleeveCheck.ID)) {
                        searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle = true;
                        continue;
                    }
                    if (searchItemOfSleeveCheck.ContainsDispEntityIDs(ids)) {
                        searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle = true;
                        continue;
                    }
                    uint externalID = searchItemOfSleeveCheck.ExternalID;
                    if (externalID != 0 && includingSettings) {
                        EntityKey id = new EntityKey(externalID, searchItemOfSleeveCheck.ID);
                        bool comfirmed = this.PartsSearchPanelDatabase.InIdleByExternalBeamComfirmed(id);
                        // This line is reached only for unflagged items, so it flags an item
                        // exactly when the states differ. For example, an item with Comfirmed
                        // false and a database value of true is set to true.
                        searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle = (searchItemOfSleeveCheck.Comfirmed != comfirmed);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Clears the refresh flag on every sleeve check row in the table, whether filtered out or
        /// not.
        /// </summary>
        public void ClearUpdateSearchItemOfSleeveChecksInIdle() {
            for (int i = 0; i < this.dataTable.Rows.Count; ++i) {
                DataRow dataRow = this.dataTable.Rows[i];
                if (dataRow != null && dataRow[1] is SearchItemOfSleeveCheck searchItemOfSleeveCheck) {
                    searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle = false;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Recalculates through the database with layout suspended, then clears all refresh flags.
        /// With no database, nothing happens and the flags stay set.
        /// </summary>
        public void UpdateSearchItemOfSleeveChecks() {
            if (this.PartsSearchPanelDatabase != null) {
                this.dataGridViewParts.SuspendLayout();
                this.PartsSearchPanelDatabase.Recalculate();
                this.dataGridViewParts.ResumeLayout();
                ClearUpdateSearchItemOfSleeveChecksInIdle();
            }
        }
        /// <summary>
        /// With offFilter true, items come from every table row in insertion order, whatever the
        /// filter. Otherwise they come from the grid rows, which are only the rows the current
        /// filter lets through, in sorted display order.
        /// </summary>
        public List<SearchItem> GetSearchItems(bool offFilter) {
            List<SearchItem> list = new List<SearchItem>();
            if (offFilter) {
                DataTable dataTable = this.dataTable;
                if (dataTable != null) {
                    for (int i = 0; i < dataTable.Rows.Count; ++i) {
                        DataRow dataRow = this.dataTable.Rows[i];
                        if (dataRow != null && dataRow[1] is SearchItem item) {
                            list.Add(item);
                        }
                    }
                }
            }
            else {
                for (int j = 0; j < this.dataGridViewParts.Rows.Count; ++j) {
                    if (this.dataGridViewParts.Rows[j].Cells[1].Value is SearchItem rowItem) {
                        list.Add(rowItem);
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }
        /// <summary>
        /// Returns the items visible in the grid.
        /// </summary>
        public List<SearchItem> GetSearchItems() {
            return GetSearchItems(false);
        }
        /// <summary>
        /// Puts recalculated sleeve check items into existing rows and reapplies the sleeve check
        /// filter, with init held true. Selected sleeve rows are first deselected and lose their
        /// fixed color. Their ExternalID.ID keys are saved, for example "12.345" for external 12
        /// and ID 345, and passed to SetSleeveCheckFilter.
        /// </summary>
        public void SetListSearchItemOfSleeveChecks(List<SearchItem> items) {
            init = true;
            List<string> selectedKeys = new List<string>();
            foreach (DataGridViewRow selectedRow in dataGridViewParts.SelectedRows) {
                if (selectedRow.Cells[1].Value is SearchItemOfSleeveCheck searchItemOfSleeveCheck) {
                    selectedRow.Selected = false;
                    SetEntityFixColor(searchItemOfSleeveCheck, false);
                    selectedKeys.Add(searchItemOfSleeveCheck.ExternalID + "." + searchItemOfSleeveCheck.ID);
                }
            }
            List<SearchItemOfSleeveCheck> matchedItems = new List<SearchItemOfSleeveCheck>();
            List<bool> checkedValues = new List<bool>();
            for (int i = 0; i < dataTable.Rows.Count; ++i) {
                DataRow dataRow = dataTable.Rows[i];
                if (dataRow == null) {
                    continue;
                }
                // For each row, the new list is searched linearly from the start for the same
                // ExternalID and ID. The first match replaces the item in column 1, updates the
                // status text when it is a sleeve item, and is recorded together with the row's
                // check value.
                if (dataRow[1] is SearchItem searchItem) {
                    bool found = false;
                    int itemIndex = 0;
                    if (itemIndex < items.Count) {
                        while (!found) {
                            if (items[itemIndex].ExternalID == searchItem.ExternalID && items[itemIndex].ID == searchItem.ID) {
                                dataRow[1] = items[itemIndex];
                                SearchItemOfSleeveCheck newItem = items[itemIndex] as SearchItemOfSleeveCheck;
                                if (newItem != null) {
                                    dataRow[2] = newItem.FilterType.ToString();
                                }
                                matchedItems.Add(newItem);
                                checkedValues.Add((bool)dataRow[0]);
                                found = true;
                            }
                            itemIndex++;
                            if (itemIndex >= items.Count) {
                                break;
                            }
                        }
                    }
                }
            }
            // When the counts differ, the table is rebuilt from matched items only, keeping each
            // row's check flag and table order. Unmatched rows are dropped, and new items without
            // a row are not added; for example, 10 rows and 9 items with 9 matches gives 9 rows.
            // With equal counts, rows stay in place and a row without a match keeps its old item.
            if (items.Count != dataTable.Rows.Count) {
                dataTable.Rows.Clear();
                for (int j = 0; j < matchedItems.Count; ++j) {
                    SearchItemOfSleeveCheck sleeveCheckItem = matchedItems[j];
                    object[] values = new object[11]
                    {
                        checkedValues[j],
                        sleeveCheckItem,
                        sleeveCheckItem.FilterType.ToString(),
                        sleeveCheckItem.EntityName,
                        sleeveCheckItem.Name1,
                        sleeveCheckItem.Name2,
                        sleeveCheckItem.LayerName,
                        sleeveCheckItem.BasePoint.Z,
                        sleeveCheckItem.PositionText,
                        sleeveCheckItem.BasePoint.X,
                        sleeveCheckItem.BasePoint.Y
                    };
                    dataTable.Rows.Add(values);
                }
            }
            // The filter runs on the refreshed rows, and the items it returns become the rubber
            // shown on the drawing.
            List<SearchItem> searchItems = SetSleeveCheckFilter(selectedKeys);
            dataGridViewParts.Update();
            dataGridViewParts.Invalidate();
            SetRubber(searchItems.ToArray());
            init = false;
        }
        /// <summary>
        /// Stores the beam penetration area and the display choice in fields, then recalculates
        /// through the database with grid layout suspended. ClearList resets both fields.
        /// </summary>
        public void SetRubberItemOfSleeveCheck(BeamPenetrationArea beamPenetrationAreaSetting, bool isDisp) {
            this.beamPenetrationAreaSetting = beamPenetrationAreaSetting;
            this.isBeamBaseBoxsDisp = isDisp;
            this.dataGridViewParts.SuspendLayout();
            this.PartsSearchPanelDatabase.Recalculate();
            this.dataGridViewParts.ResumeLayout();
            GC.KeepAlive(this);
        }
        public int GetSelectRowsCount() {
            int count = this.dataGridViewParts.SelectedRows.Count;
            GC.KeepAlive(this);
            return count;
        }
        /// <summary>
        /// Enters sleeve check mode under a fixed bracketed search key. ClearList blanks the key
        /// again while the mode is on.
        /// </summary>
        public void SetSleeveCheckSearchKey() {
            this.SearchKey = "[梁貫通の確認]";
            this.SleeveCheckMode = true;
        }
        /// <summary>
        /// Keeps the selection in view after an outside selection change. If no selected row is
        /// displayed, the grid scrolls to the first selected row, and then the panel's selection
        /// change runs with true.
        /// </summary>
        public void OnCommandSelectionChanged() {
            int firstSelected = -1;
            bool isDisplayed = false;
            // The scan stops at the first selected row that is on screen. For example, with rows 3
            // and 40 selected, the scroll is left alone if only row 40 is visible, and the grid
            // scrolls to row 3 if neither is visible.
            for (int i = 0; i < this.dataGridViewParts.RowCount; i++) {
                if (this.dataGridViewParts.Rows[i].Selected) {
                    firstSelected = ((firstSelected < 0) ? i : firstSelected);
                    if (this.dataGridViewParts.Rows[i].Displayed) {
                        isDisplayed = true;
                        break;
                    }
                }
            }
            // Scrolling is skipped when nothing is selected or the grid has no height.
            if (!isDisplayed && firstSelected >= 0 && this.dataGridViewParts.Height > 0) {
                this.dataGridViewParts.FirstDisplayedScrollingRowIndex = firstSelected;
            }
            PartsSearchPanelSelectionChanged(true);
        }
        /// <summary>
        /// Enters fire compartment mode under a fixed bracketed search key.
        /// </summary>
        public void SetFireCompartmentCheckSearchKey() {
            this.SearchKey = "[防火区画貫通部の確認]";
            this.FireCompartmentMode = true;
        }
        /// <summary>
        /// Performs the same refresh as SetListSearchItemOfSleeveChecks for fire compartment
        /// results. The selection is saved as pairs of compartment ID and crossing entity ID and
        /// passed to SetFireCompartmentCheckFilter.
        /// </summary>
        public void SetListSearchItemOfFireCompartmentChecks(List<SearchItem> items) {
            init = true;
            List<Tuple<EntityKey, EntityKey>> selectedKeys = new List<Tuple<EntityKey, EntityKey>>();
            foreach (DataGridViewRow selectedRow in dataGridViewParts.SelectedRows) {
                if (selectedRow.Cells[1].Value is SearchItemOfFireCompartmentCheck searchItemOfFireCompartmentCheck) {
                    selectedRow.Selected = false;
                    SetEntityFixColor(searchItemOfFireCompartmentCheck, false);
                    selectedKeys.Add(new Tuple<EntityKey, EntityKey>(searchItemOfFireCompartmentCheck.FireCompartmentID, searchItemOfFireCompartmentCheck.CrossEntityID));
                }
            }
            List<SearchItemOfFireCompartmentCheck> matchedItems = new List<SearchItemOfFireCompartmentCheck>();
            List<bool> checkedValues = new List<bool>();
            for (int i = 0; i < dataTable.Rows.Count; ++i) {
                DataRow dataRow = dataTable.Rows[i];
                if (dataRow == null || !(dataRow[1] is SearchItem searchItem)) {
                    continue;
                }
                bool found = false;
                // Only fire compartment rows are matched. A new item must have the same
                // compartment ID, ExternalID and ID and a base point near the row's, so the base
                // point separates items that share all three IDs.
                if (searchItem is SearchItemOfFireCompartmentCheck currentItem) {
                    int itemIndex = 0;
                    if (itemIndex < items.Count) {
                        while (!found) {
                            if (items[itemIndex] is SearchItemOfFireCompartmentCheck newItem && newItem.FireCompartmentID == currentItem.FireCompartmentID && items[itemIndex].ExternalID == searchItem.ExternalID && items[itemIndex].ID == searchItem.ID && items[itemIndex].BasePoint.IsNear(searchItem.BasePoint)) {
                                dataRow[1] = items[itemIndex];
                                dataRow[2] = newItem.FilterType.ToString();
                                matchedItems.Add(newItem);
                                checkedValues.Add((bool)dataRow[0]);
                                found = true;
                            }
                            itemIndex++;
                            if (itemIndex >= items.Count) {
                                break;
                            }
                        }
                    }
                }
            }
            // The table is rebuilt as in the sleeve variant: only matched rows remain, keeping
            // their check flags and order.
            if (items.Count != dataTable.Rows.Count) {
                dataTable.Rows.Clear();
                for (int j = 0; j < matchedItems.Count; ++j) {
                    SearchItemOfFireCompartmentCheck fireCompartmentItem = matchedItems[j];
                    object[] values = new object[11]
                    {
                        checkedValues[j],
                        fireCompartmentItem,
                        fireCompartmentItem.FilterType.ToString(),
                        fireCompartmentItem.EntityName,
                        fireCompartmentItem.Name1,
                        fireCompartmentItem.Name2,
                        fireCompartmentItem.LayerName,
                        fireCompartmentItem.BasePoint.Z,
                        fireCompartmentItem.PositionText,
                        fireCompartmentItem.BasePoint.X,
                        fireCompartmentItem.BasePoint.Y
                    };
                    dataTable.Rows.Add(values);
                }
            }
            // The filter's returned items become the rubber, as for sleeve checks.
            List<SearchItem> searchItems = SetFireCompartmentCheckFilter(selectedKeys);
            dataGridViewParts.Update();
            dataGridViewParts.Invalidate();
            SetRubber(searchItems.ToArray());
            init = false;
        }
    }
}
