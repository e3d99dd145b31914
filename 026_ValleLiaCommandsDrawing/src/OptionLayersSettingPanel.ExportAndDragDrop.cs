/*
 * Exports a layer set to a sectioned file, keeps the grid's scroll position on visible rows, moves
 * settings between the panel and local or shared settings, and runs the grid's painting, mouse
 * clicks and drag-and-drop. The export and several methods read the purpose, parts subset and
 * custom pattern tables supplied by parentDialog, which UpdatePanel replaces. Drag and drop runs
 * in a fixed order: CellDrag builds a DropData and calls DoDragDrop, then DragOver scrolls the
 * grid and records dropTargetCell, and finally DragDrop or DragLeave clears it. CellPainting reads
 * dropTargetCell to draw the highlight frame in the Name column of the target folder row.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public partial class OptionLayersSettingPanel : UserControl, ILocalSettingsLayerCreateItemsPanel, ISharingSettingsPanel
    {
        #region レイヤセットファイル出力

        /// <summary>
        /// Writes only the purposes, parts subsets and custom patterns that the given layers use,
        /// not the dialog's whole tables. Custom pattern numbers are renumbered into a fresh
        /// pattern table, and the layers' own pattern fields are set through item.LayerInfos before
        /// layerCreateItems is written. The four sections are written in a fixed order: LayerInfos,
        /// PurposeInfos, PartsSubSetInfos, CustomPatterns.
        /// </summary>
        private void ExportLayerSetFile(SectionFileWriter writer, LayerCreateItems layerCreateItems)
        {
            // The complete source tables come from the parent dialog. They are read with the
            // indexer, so every name a layer or purpose refers to must exist in them.
            PurposeInfos purposeInfos = parentDialog.GetPurposeInfos();
            PartsSubSetInfos partsSubSetInfos = parentDialog.GetPartsSubSetInfos();
            ValleLia.Tools.CustomPatterns customPatterns = parentDialog.GetCustomPatterns();
            // The output tables start empty and take entries only as layers reach them, so an
            // entry shared by many layers is stored once.
            PurposeInfos output_purposeInfos = new PurposeInfos();
            PartsSubSetInfos output_partsSubSetInfos = new PartsSubSetInfos();
            ValleLia.Tools.CustomPatterns output_customPatterns = new ValleLia.Tools.CustomPatterns();

            //フラグに応じてコピー
            //COPY according to flag
            foreach (LayerCreateItem item in layerCreateItems.Items)
            {
                LayerInfos layerInfos = item.LayerInfos;

                foreach (LayerInfo layer in layerInfos.Infos.Values)
                {
                    // A purpose is copied and its pattern renumbered only the first time any layer
                    // names it. Later layers with the same purpose skip this whole block.
                    if (!string.IsNullOrEmpty(layer.PurposeName) && !output_purposeInfos.Infos.ContainsKey(layer.PurposeName))
                    {
                        PurposeInfo purpose = purposeInfos.Infos[layer.PurposeName];
                        output_purposeInfos.Infos[layer.PurposeName] = purpose;
                        // A subset is added when a purpose refers to it, as well as when a layer
                        // names one directly further down. Both paths feed the same output table,
                        // and the ContainsKey guard keeps duplicates out.
                        if (!string.IsNullOrEmpty(purpose.SubSetName) && !output_partsSubSetInfos.Infos.ContainsKey(purpose.SubSetName))
                        {
                            PartsSubSetInfo purposeSubSet = partsSubSetInfos.Infos[purpose.SubSetName];
                            output_partsSubSetInfos.Infos[purpose.SubSetName] = purposeSubSet;
                        }
                        // Only custom pattern numbers point into the custom pattern table and need
                        // renumbering. Other pattern values are written unchanged.
                        if (ValleLia.Tools.CustomPatterns.IsCustomPattern(purpose.SinglePenPattern))
                        {
                            if (customPatterns.Contains(purpose.SinglePenPattern))
                            {
                                // Patterns are matched by name in the output table, and Find
                                // returning 0 means the name is not there yet. In that case Add
                                // appends the name and its dash array and returns the new index.
                                // Later references whose source pattern has the same name get the
                                // same index back from Find.
                                short index = output_customPatterns.Find(((Patterns.Item)customPatterns[purpose.SinglePenPattern]).Name);
                                if (index == 0)
                                {
                                    float[] pattern = ((Patterns.Item)customPatterns[purpose.SinglePenPattern]).Pattern;
                                    index = output_customPatterns.Add(((Patterns.Item)customPatterns[purpose.SinglePenPattern]).Name, pattern);
                                }
                                output_purposeInfos.Infos[purpose.Name].SinglePenPattern = index;
                            }
                            else
                            {
                                // A custom pattern number that the source table does not contain
                                // is written as 0.
                                output_purposeInfos.Infos[purpose.Name].SinglePenPattern = 0;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(layer.PartsSubSetName) && !output_partsSubSetInfos.Infos.ContainsKey(layer.PartsSubSetName))
                    {
                        PartsSubSetInfo partsSubSet = partsSubSetInfos.Infos[layer.PartsSubSetName];
                        output_partsSubSetInfos.Infos[layer.PartsSubSetName] = partsSubSet;
                    }
                    // The layer's PenPattern goes through the same name-based renumbering as the
                    // purpose pattern above, sharing output_customPatterns.
                    if (ValleLia.Tools.CustomPatterns.IsCustomPattern(layer.PenPattern))
                    {
                        if (customPatterns.Contains(layer.PenPattern))
                        {
                            short index = output_customPatterns.Find(((Patterns.Item)customPatterns[layer.PenPattern]).Name);
                            if (index == 0)
                            {
                                float[] pattern = ((Patterns.Item)customPatterns[layer.PenPattern]).Pattern;
                                index = output_customPatterns.Add(((Patterns.Item)customPatterns[layer.PenPattern]).Name, pattern);
                            }
                            layerInfos.Infos[layer.Name].PenPattern = index;
                        }
                        else
                        {
                            layerInfos.Infos[layer.Name].PenPattern = 0;
                        }
                    }
                    // SinglePenPattern is renumbered separately from PenPattern, so one layer can
                    // add up to two entries to the output table.
                    if (ValleLia.Tools.CustomPatterns.IsCustomPattern(layer.SinglePenPattern))
                    {
                        if (customPatterns.Contains(layer.SinglePenPattern))
                        {
                            short index = output_customPatterns.Find(((Patterns.Item)customPatterns[layer.SinglePenPattern]).Name);
                            if (index == 0)
                            {
                                float[] pattern = ((Patterns.Item)customPatterns[layer.SinglePenPattern]).Pattern;
                                index = output_customPatterns.Add(((Patterns.Item)customPatterns[layer.SinglePenPattern]).Name, pattern);
                            }
                            layerInfos.Infos[layer.Name].SinglePenPattern = index;
                        }
                        else
                        {
                            layerInfos.Infos[layer.Name].SinglePenPattern = 0;
                        }
                    }
                }
            }
            // All renumbering is finished before writing starts, so the LayerInfos section already
            // carries the new pattern indices that match the CustomPatterns section written last.
            try
            {
                // Each table is enclosed in its own named BeginSection/EndSection pair on the same
                // stream.
                writer.BeginSection("LayerInfos");
                layerCreateItems.Write(writer.Stream);
                writer.EndSection();

                writer.BeginSection("PurposeInfos");
                output_purposeInfos.Write(writer.Stream);
                writer.EndSection();

                writer.BeginSection("PartsSubSetInfos");
                output_partsSubSetInfos.Write(writer.Stream);
                writer.EndSection();

                writer.BeginSection("CustomPatterns");
                output_customPatterns.Write(writer.Stream);
                writer.EndSection();
            }
            catch (Exception)
            {
                // Any exception while writing is passed on to the caller, so a partly written
                // file is reported as an error.
                GC.KeepAlive(this);
                throw;
            }
        }

        #endregion 

        #region スクロールしたり選択を維持するための処理


        /// <summary>
        /// 指定した行から表示されている行を探し、最初に表示される行に設定します。
        /// 
        /// Sets the first displayed row, starting from the given index and
        /// moving to the nearest visible row (forward first, then backward).
        /// </summary>
        /// <param name="firstIndex">The zero-based index of the row that you want to be the first visible row in the control.</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetFirstDisplayedScrollingRowIndex(int firstIndex)
        {
            // Clamps the index into 0..RowCount-1 and then looks for a visible row, first forward
            // from that index and then backward. Example: with 10 rows and firstIndex 12, the
            // index becomes 9; if rows 8 and 9 are hidden and row 7 is visible, the forward search
            // finds nothing, the backward walk stops at 7, row 7 is scrolled to the top and the
            // method returns true. An empty grid gives -1 after clamping and returns false, as
            // does a grid with no visible row.
            if (firstIndex < 0)
            { 
                firstIndex = 0;
            }

            if (firstIndex >= dataGridView.RowCount)
            {
                firstIndex = dataGridView.RowCount - 1;
            }
            if (firstIndex >= 0)
            {
                int visibleIndex = -1;
                // The forward search starts at firstIndex itself, so a visible requested row is
                // used as it is.
                for (int i = firstIndex; i < dataGridView.RowCount; i++)
                {
                    if (dataGridView.Rows[i].Visible)
                    {
                        visibleIndex = i;
                        break;
                    }
                }
                if (visibleIndex < 0)
                {
                    int tempFirstIndex = firstIndex;
                    // The backward walk starts at firstIndex, which the forward search has already
                    // found hidden, and fails once it passes row 0.
                    while (!dataGridView.Rows[tempFirstIndex].Visible)
                    {
                        tempFirstIndex--;
                        if (tempFirstIndex < 0)
                        {
                            return false;
                        }
                    }
                    visibleIndex = tempFirstIndex;
                }
                // Setting FirstDisplayedScrollingRowIndex is only reached with a visible row
                // index.
                dataGridView.FirstDisplayedScrollingRowIndex = visibleIndex;
                GC.KeepAlive(this);
                return true;
            }
            
            return false;
        }

        //
        // 要約:
        //     Scrolls to the first selected row, if any, in the System.Windows.Forms.DataGridView.
        // 解説:
        //     This method will override the previously explicitly set System.Windows.Forms.DataGridView.FirstDisplayedScrollingRowIndex.
        private void ScrollToFirstSelectedRow()
        {
            // Only the first row in grid order that is both selected and visible counts. If that
            // row is already on screen nothing scrolls; otherwise it becomes the top row. Selected
            // rows that are hidden are skipped.
            if (dataGridView.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    if (row.Selected && row.Visible)
                    {
                        if (row.Displayed)
                        {
                            break;
                        }
                        dataGridView.FirstDisplayedScrollingRowIndex = row.Index;
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        #endregion


        #region ILocalSettingsLayerCreateItemsPanel

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // The incoming items are copied into the panel's own layerCreateItems, so the editing
            // below works on the panel's instance.
            layerCreateItems.Copy(data.LayerCreateItems);
            //数が1で、LayerGroupsがnullならデフォルトセットかもしれない
            //数が1で、LayerGroupsがあればデフォルトセットでない
            //もしデフォルトセットならば、ドキュメント設定にセットする
            //Number is 1 and LayerGroups is null may be the default set
            //Number is 1 and there is LayerGroups is not the default set
            //If there is the default set in the document settings
            if (layerCreateItems.Items.Count == 1 && layerCreateItems.Items[0].LayerGroups == null)
            {
                // A lone set without groups gets a new LayerGroups filled from the database
                // settings provider before it is shown.
                layerCreateItems.Items[0].LayerGroups = new LayerGroups();
                var provider = data.DatabaseSettings;
                layerCreateItems.Items[0].LayerGroups.Load(provider);
            }

            // The saved selection is read before the combo box is refilled, then applied at the
            // end.
            SelectedLayerSetIndex = layerCreateItems.SelectedIndex;


            // The combo box is rebuilt with one entry per set in list order, so a combo index
            // equals a set index in layerCreateItems.Items.
            comboBoxWithHeadline1.Items.Clear();
            for (int i = 0; i < layerCreateItems.Items.Count; i++)
            {
                string name = layerCreateItems.Items[i].Name;
                comboBoxWithHeadline1.Items.Add(name);
            }

            // InitializeTabDefault runs before the loop below, in which tab i loads its settings
            // for the grid's columns from the local settings under its own index.
            InitializeTabDefault();

            for (int i = 0; i < tabSettings.Count; i++)
            {
                var localSettings = data.LocalSettings;
                DataGridView grid = dataGridView;
                tabSettings[i].Load(i, grid.Columns, localSettings);
            }

            // layerItems is cleared before the set is selected again.
            layerItems = null;

            // initializing is true only while the combo box index is set, so a selection-change
            // handler fired by this assignment can tell it apart from a user choice.
            initializing = true;
            comboBoxWithHeadline1.SelectedIndex = SelectedLayerSetIndex;
            initializing = false;
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            //値を更新
            //Update value
            UpdateLayerInfos();
            // Both update calls run before the copy, so data receives what the panel holds at this
            // moment.
            UpdateGroupNames();

            data.LayerCreateItems.Copy(layerCreateItems);
            // Each tab saves its column settings under its index i, the same index ImportSettings
            // passes to Load.
            for (int i = 0; i < tabSettings.Count; i++)
            {
                var localSettings = data.LocalSettings;
                DataGridView grid = dataGridView;
                tabSettings[i].Save(i, grid.Columns, localSettings);
            }

            // Tells the caller that this panel wrote layer create items into data.
            status.ExportLayerCreateItems = true;
            GC.KeepAlive(this);
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            //値を更新
            //Update value
            UpdateLayerInfos();
            // The update calls run before parentDialog and the tables are replaced, so they still
            // work against the previous dialog's data.
            UpdateGroupNames();

            //変更前の値を入力しておく
            //Input the value before the change
            parentDialog = dialog;

            // Each table is replaced only when the dialog returns a non-null value; a null keeps
            // the one the panel already had.
            PurposeInfos new_purposeInfos = dialog.GetPurposeInfos();
            if (new_purposeInfos != null)
            {
                purposeInfos = new_purposeInfos;
            }
            PurposeOrder new_purposeOrder = dialog.GetPurposeOrder();
            if (new_purposeOrder != null)
            {
                purposeOrder = new_purposeOrder;
            }
            ValleLia.Tools.CustomPatterns new_customPatterns = dialog.GetCustomPatterns();
            if (new_customPatterns != null)
            {
                // Custom patterns are not stored in a field; they are handed to the static
                // Patterns.SetCustomPatterns.
                Patterns.SetCustomPatterns(new_customPatterns);
            }
            PartsSubSetInfos new_partsSubSetInfos = dialog.GetPartsSubSetInfos();
            if (new_partsSubSetInfos != null)
            {
                partsSubSetInfos = new_partsSubSetInfos;
            }
            PartsSubSetOrder new_partsSubSetOrder = dialog.GetPartsSubSetOrder();
            if (new_partsSubSetOrder != null)
            {
                partsSubSetOrder = new_partsSubSetOrder;
            }

            // Runs after every table has been refreshed, so it sees the new purposes, orders and
            // subsets.
            SelectChangedLayerSetIndex();
        }
        #endregion ILocalSettingsLayerCreateItemsPanel

        #region ISharingSettingsPanel

        public virtual LayerCreateItems GetLayerCreateItems()
        {
            // The same two update calls as in ExportSettings run first, so the clone reflects the
            // panel's current state.
            UpdateLayerInfos();
            UpdateGroupNames();

            // The caller receives the result of Clone, not the panel's own field.
            LayerCreateItems layerCreateItems = this.layerCreateItems.Clone();

            GC.KeepAlive(this);

            return layerCreateItems;
        }

        public virtual void UpdateLayerCreateItems(LayerCreateItems layerCreateItems)
        {
            // The new items are copied into the existing instance instead of replacing the
            // reference.
            this.layerCreateItems.Copy(layerCreateItems);

            // The shown set is refreshed only while the combo box selection still matches
            // SelectedLayerSetIndex.
            if (comboBoxWithHeadline1.SelectedIndex == SelectedLayerSetIndex)
            {
                SelectChangedLayerSetIndex();
            }
        }
        #endregion ISharingSettingsPanel

        #region DataGridView

        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells (RowIndex -1) return without setting Handled, so the grid paints them
            // itself.
            if (e.RowIndex < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The row's Tag may be a folder, a layer or not an Item at all; in the last case item
            // is null and is passed on to the draw methods as null.
            Item item = dataGridView.Rows[e.RowIndex].Tag as Item;

            Color foreColor;
            Color backColor;
            // A selected cell always uses the selection colours, even on folder rows.
            if ((e.State & DataGridViewElementStates.Selected) != 0)
            {
                foreColor = e.CellStyle.SelectionForeColor;
                backColor = e.CellStyle.SelectionBackColor;
            }
            else
            {
                foreColor = e.CellStyle.ForeColor;
                // Folder rows get a tinted background that depends on the tab. When AllExternal is
                // set it is always AliceBlue. On a tab that is neither a group tab nor an external
                // tab, level 2 folders are AliceBlue and other levels Honeydew. On the remaining
                // tabs the two colours are swapped, so a level 2 folder is Honeydew.
                if (item != null && item.IsFolder)
                {
                    if (CurrentTabSetting.AllExternal)
                    {
                        backColor = System.Drawing.Color.AliceBlue;
                    }
                    else if (!CurrentTabSetting.IsGroup() && !CurrentTabSetting.IsExternal())
                    {
                        if (item.Level == 2)
                        {
                            backColor = System.Drawing.Color.AliceBlue;
                        }
                        else
                        {
                            backColor = System.Drawing.Color.Honeydew;
                        }
                    }
                    else
                    {
                        if (item.Level == 2)
                        {
                            backColor = System.Drawing.Color.Honeydew;
                        }
                        else
                        {
                            backColor = System.Drawing.Color.AliceBlue;
                        }
                    }
                }
                else
                {
                    backColor = e.CellStyle.BackColor;
                }
            }

            // Columns 0 to 9 are drawn by the panel's own draw methods; any other column falls to
            // the default case and is painted by the grid.
            switch (e.ColumnIndex)
            {
                case 0:
                    //名前
                    //Name
                    DrawNameCell(item, e, foreColor, backColor);
                    // The drop highlight is drawn only in the Name cell, matching DragOver, which
                    // only ever stores Cells[0] of a folder row in dropTargetCell.
                    if (dropTargetCell == dataGridView.Rows[e.RowIndex].Cells[0])
                    {
                        Rectangle r = e.CellBounds;
                        ValleLia.Forms.ControlPaint.DrawRectangleInner(e.Graphics, r, foreColor);
                    }
                    break;
                case 1:
                    //グループ名
                    //Group name
                    DrawGroupNameCell(item, e, foreColor, backColor);
                    break;
                case 2:
                    //目的
                    //Purpose
                    DrawPurposeCell(item, e, foreColor, backColor);
                    break;
                case 3:
                    //部位サブセット
                    //Part of the subset
                    DrawPartsSubsetCell(item, e, foreColor, backColor);
                    break;
                case 4:
                    //色
                    //Color
                    DrawColorCell(item, e, foreColor, backColor);
                    break;
                case 5:
                    //太さ
                    //Width
                    DrawWidthCell(item, e, foreColor, backColor);
                    break;
                case 6:
                    //パターン
                    //Pattern
                    DrawPatternCell(item, e, foreColor, backColor);
                    break;
                case 7:
                    //エンティティー種別
                    //Entity category
                    DrawEntityCategoryCell(item, e, foreColor, backColor);
                    break;
                case 8:
                    //エンティティー区分
                    //Entity division
                    DrawEntityDivisionCell(item, e, foreColor, backColor);
                    break;
                case 9:
                    //点群色
                    //Point cloud color
                    DrawCGColorCell(item, e, foreColor, backColor);
                    break;
                default:
                    e.Handled = false;
                    GC.KeepAlive(this);
                    return;
            }
            // Handled is set to true so the grid does not paint over the custom drawing.
            e.Handled = true;
            GC.KeepAlive(this);
        }

        #region 表示設定、並び順を変えるContext Menu
        private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right-click on the column header (RowIndex -1) opens the display and sort dialog.
            // A right-click anywhere else opens the layer context menu.
            if (e.Button == MouseButtons.Right)
            {
                //ヘッダ上で右クリックした場合
                //ここは対象DataGridViewが異なるので注意
                //If you right-click on the header
                //Please note that the target DataGridView is different
                if (e.RowIndex == -1)
                {
                    //この後に開くダイアログの設定を準備
                    var settingDialog = new OptionLayersSettingDisplaySettingDialog();

                    // Sets the display setting
                    CurrentTabSetting.Set(dataGridView.Columns);
                    // The dialog is filled from the current tab after CurrentTabSetting.Set has
                    // read the live column state, with sort keys 1 to 3 taken from SortKeys.
                    settingDialog.ColumnDisplay = CurrentTabSetting.ColumnDisplay;
                    settingDialog.SetDisableColumns(CurrentTabSetting.HideColumns);
                    settingDialog.Keyword1 = SortKeys[1];
                    settingDialog.Keyword2 = SortKeys[2];
                    settingDialog.Keyword3 = SortKeys[3];

                    // DialogResult = OK
                    if (ModalDialog.Show(settingDialog, this) == DialogResult.OK)
                    {
                        // 表示する項目を更新
                        CurrentTabSetting.ColumnDisplay = settingDialog.ColumnDisplay;
                        var columns = dataGridView.Columns;
                        // The columns are passed by ref to Apply.
                        CurrentTabSetting.Apply(ref columns);

                        // 表示する項目の設定を更新
                        CurrentTabSetting.SortReverse = false;
                        // Confirming the dialog turns off reverse sorting, clears sort key 0 and
                        // takes keys 1 to 3 from the dialog. SyncFacilitySorter then passes the
                        // order on to the other tabs before the glyphs are drawn and the rows
                        // sorted.
                        CurrentTabSetting.SortKeys[0] = "";
                        CurrentTabSetting.SortKeys[1] = settingDialog.Keyword1;
                        CurrentTabSetting.SortKeys[2] = settingDialog.Keyword2;
                        CurrentTabSetting.SortKeys[3] = settingDialog.Keyword3;

                        // 設備分類の並びを他に反映
                        SyncFacilitySorter(currentTabIndex);

                        // 表示を反映
                        SetColumnSortGlyph();
                        // SortLayer runs after SetColumnSortGlyph, so the rows are sorted with the
                        // keys just stored.
                        SortLayer();
                    }
                }
                else
                {
                    //レイヤ、レイヤグループ上での右クリックは、メニューを呼び出す
                    //Right-click on the layer or layer group to call the menu

                    ValueList divisionValues = Application.ValueLists["ChangeLayerDialog.Division"];

                    // The screen mouse position is turned into grid client coordinates because the
                    // menu is shown relative to dataGridView.
                    Point p = Control.MousePosition;
                    p = dataGridView.PointToClient(p);
                    // Menu items are matched by their display text. Items with an empty Name and
                    // items whose text matches none of the branches keep their current visibility.
                    foreach (ToolStripItem item in dataGridViewContextMenuStrip.Items)
                    {
                        if (string.IsNullOrEmpty(item.Name))
                        {
                            continue;
                        }
                        if (item.Text == "General-purpose")
                        {
                            item.Visible = CurrentTabSetting.ContainsCategory(LayerInfo.LayerCategory.General);
                        }
                        else if (item.Text == "Building")
                        {
                            item.Visible = CurrentTabSetting.ContainsCategory(LayerInfo.LayerCategory.Architecture);
                        }
                        else if (item.Text == "      -  Duct")
                        {
                            // The facility sub-items are shown only when the tab contains the
                            // FacilitySet category and also the named division.
                            item.Visible = CurrentTabSetting.ContainsCategory(LayerInfo.LayerCategory.FacilitySet) && CurrentTabSetting.ContainsDivision("空調－ダクト");
                        }
                        else if (item.Text == "      -  Fire extinguishing")
                        {
                            item.Visible = CurrentTabSetting.ContainsCategory(LayerInfo.LayerCategory.FacilitySet) && CurrentTabSetting.ContainsDivision("衛生－消火");
                        }
                        else if (item.Text == "      -  Gas")
                        {
                            item.Visible = CurrentTabSetting.ContainsCategory(LayerInfo.LayerCategory.FacilitySet) && CurrentTabSetting.ContainsDivision("衛生－ガス");
                        }
                        else if (item.Text == "Air conditioning - pipe" || item.Text == "Sanitary - water supply and drainage" || item.Text == "Electricity")
                        {
                            // For these three items the division name is looked up in the value
                            // list by the item's text, rather than written out as for the three
                            // items above.
                            item.Visible = CurrentTabSetting.ContainsCategory(LayerInfo.LayerCategory.FacilitySet) && CurrentTabSetting.ContainsDivision(divisionValues.get_ValueOfName(item.Text));
                        }
                        else
                        {
                            continue;
                        }
                    }
                    dataGridViewContextMenuStrip.Show(dataGridView, p);
                    GC.KeepAlive(this);
                }
            }
            else
            {
                //クリックされたセルが範囲内
                //The clicked cell is within
                if (e.RowIndex >= 0 && e.RowIndex < dataGridView.Rows.Count)
                {
                    //グループを開くか閉じるかの矢印記号をクリックした
                    //Click the arrow symbol to open or close the group
                    if (e.Button == MouseButtons.Left && e.ColumnIndex == 0)
                    {
                        // A left click in the Name column of a folder row toggles the folder when
                        // it lands in the arrow zone. Clicks on layer rows do nothing here.
                        FolderItem item = dataGridView.Rows[e.RowIndex].Tag as FolderItem;
                        if (item != null)
                        {
                            // The arrow zone is one indent wide and ends at the folder's indent.
                            // For example, if ToDevice(20) returns 20, a level 2 folder has
                            // indentX 20 and reacts to X from 0 to 20, while a level 3 folder
                            // reacts to X from 20 to 40.
                            int startX = DpiHelper.ToDevice(20);
                            int indentX = (item.Level - 1) * startX;
                            if (e.X >= indentX - startX && e.X <= indentX)
                            {
                                // The flag is flipped and the row repainted before Expand or
                                // Collapse shows or hides the child rows.
                                item.Expand = !item.Expand;
                                dataGridView.InvalidateRow(e.RowIndex);
                                if (item.Expand)
                                {
                                    Expand(item);
                                }
                                else
                                {
                                    Collapse(item);
                                }
                                return;
                            }
                        }
                        else
                        {
                            GC.KeepAlive(this);
                        }
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
        #endregion

        #region レイヤ作成
        private void createLayerButton_Click(object sender, EventArgs e)
        {
            CreateLayer();
        }
        #endregion 

        #region レイヤグループの表示設定の解析、描画
        private void checkBoxGroupName_CheckedChanged(object sender, EventArgs e)
        {
            // The hidden rows are recalculated first, then the whole grid is repainted and the
            // button states updated for the new visible rows.
            UpdateDataGridHide();
            dataGridView.Invalidate();
            // If the item's parent group is read-only, disable editing
            // 選択行の親が書込許可でないなら編集ボタンを無効化
            SetButtonEnable();
        }
        #endregion

        #region ドラッグアンドドロップ
        private void dataGridView_DragDrop(object sender, DragEventArgs e)
        {
            // The highlight is cleared first, so it disappears whether or not the drop goes ahead.
            if (dropTargetCell != null)
            {
                dataGridView.InvalidateCell(dropTargetCell);
                dropTargetCell = null;
            }

            FolderItem dropTargetFolder = null;

            Point p = new Point(e.X, e.Y);
            Point c = dataGridView.PointToClient(p);
            // The drop point is hit-tested in client coordinates. A folder row is the target
            // itself, a layer row makes its parent folder the target, and any other cell leaves
            // the target null. A hit that is not a cell, such as a header, cancels the drop, while
            // a hit of type None carries on with a null target.
            DataGridView.HitTestInfo info = dataGridView.HitTest(c.X, c.Y);
            if (info.Type != DataGridViewHitTestType.None)
            {
                if (info.Type == DataGridViewHitTestType.Cell)
                {
                    if (info.ColumnIndex >= 0 && info.RowIndex >= 0)
                    {
                        FolderItem folder = dataGridView.Rows[info.RowIndex].Tag as FolderItem;
                        if (folder != null)
                        {
                            dropTargetFolder = folder;
                        }
                        else
                        {
                            LayerItem layerItem = dataGridView.Rows[info.RowIndex].Tag as LayerItem;
                            if (layerItem != null)
                            {
                                dropTargetFolder = layerItem.Parent;
                            }
                        }
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // Edit mode is entered before the data is read; if that fails, nothing is moved.
            if (!parentDialog.EnterEditMode())
            {
                GC.KeepAlive(this);
                return;
            }

            // Only data carrying a DropData object, as built by CellDrag, is accepted.
            if (!e.Data.GetDataPresent(typeof(DropData)))
            {
                return;
            }

            DropData dropData = e.Data.GetData(typeof(DropData)) as DropData;
            if (dropData == null)
            {
                return;
            }

            // Expand is called on the target before MoveItems, and this happens even when
            // dropTargetFolder is null.
            Expand(dropTargetFolder);

            MoveItems(dropTargetFolder, dropData.Items);
        }

        private void dataGridView_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void dataGridView_DragLeave(object sender, EventArgs e)
        {
            // Leaving from the drop area.
            // ドロップ対象の領域から出た時
            if (dropTargetCell != null)
            {
                // Leaving the grid repaints and forgets the highlighted cell, so CellPainting
                // stops drawing the frame.
                dataGridView.InvalidateCell(dropTargetCell);
                dropTargetCell = null;
            }
        }

        // Called every time the DragDrop event is repeatedly generated when the mouse button is moved by dragging.
        // ドラッグしてマウスボタン移動中にDragDropイベントが繰り返し発生するとき、ドラッグ対象の基準セルを移動する
        private void dataGridView_DragOver(object sender, DragEventArgs e)
        {
            // The effect stays None unless the code further down finds DropData and allows a move.
            // The early returns that scroll the grid also leave it None for that event.
            e.Effect = DragDropEffects.None;

            // Index of target writing location for dragging UP
            // ドラッグUP対象の書き込み位置のインデックス
            int targetIndex = 0;

            DataGridViewCell newTarget = null;
            FolderItem targetFolder = null;
            Point p = new Point(e.X, e.Y);
            // Point t is converted to the coordinates of the DataGridView control.
            Point t = dataGridView.PointToClient(p);
            DataGridView.HitTestInfo info = dataGridView.HitTest(t.X, t.Y);
            if (info.Type != DataGridViewHitTestType.None)
            {

                if (info.Type == DataGridViewHitTestType.Cell)
                {
                    // Count for the distance to scroll
                    // スクロールする距離を調べる

                    // At the top
                    // 上の場合
                    if (dataGridView.FirstDisplayedScrollingRowIndex != 0 && t.Y < 32)
                    {
                        // Move and search one line by one line where there is a display row
                        // 一行づつ動かして、表示行がある場所を探す
                        targetIndex = 1;
                        // When the pointer is within 32 pixels of the top, the code walks upward
                        // from the first displayed row to the nearest visible row, scrolls there
                        // and returns. Example: with the first displayed row at 10, rows 9 and 8
                        // hidden and row 7 visible, targetIndex reaches 3 and row 7 becomes the
                        // top row.
                        while (targetIndex < dataGridView.FirstDisplayedScrollingRowIndex)
                        {
                            if (dataGridView.Rows[dataGridView.FirstDisplayedScrollingRowIndex - targetIndex].Visible)
                            {
                                // Scroll to the display row
                                // 表示行の場所にスクロールさせる
                                dataGridView.FirstDisplayedScrollingRowIndex = dataGridView.FirstDisplayedScrollingRowIndex - targetIndex;
                                GC.KeepAlive(this);
                                return;
                            }
                            targetIndex++;
                        }
                    }
                    // In case of bottom
                    // 下の場合
                    if ((dataGridView.FirstDisplayedScrollingRowIndex + dataGridView.DisplayedRowCount(false)) < dataGridView.RowCount
                        && (dataGridView.Height - 32) < t.Y)
                    {
                        // Move one line by one line
                        // 一行づつ動かす
                        targetIndex = dataGridView.FirstDisplayedScrollingRowIndex + 1;
                        // When rows remain below the view and the pointer is within 32 pixels of
                        // the bottom, the view scrolls to the next visible row after the current
                        // top row.
                        while (targetIndex < dataGridView.RowCount)
                        {
                            // blankRow keeps the top row from moving so far down that the view
                            // would end below the last row. For example, with 50 rows and 8
                            // displayed, blankRow is -7 and the search stops once targetIndex
                            // reaches 43.
                            int blankRow = 1 - dataGridView.DisplayedRowCount(false);
                            if (targetIndex >= dataGridView.RowCount + blankRow)
                            {
                                break;
                            }
                            if (dataGridView.Rows[targetIndex].Visible)
                            {
                                dataGridView.FirstDisplayedScrollingRowIndex = targetIndex;
                                GC.KeepAlive(this);
                                return;
                            }
                            targetIndex++;
                        }
                    }

                    // Get drag target mouse
                    // ドラッグ対象マウスの取得
                    if (info.ColumnIndex >= 0 && info.RowIndex >= 0)
                    {
                        // Only folder rows become drop targets while dragging; over a layer row
                        // both newTarget and targetFolder stay null.
                        FolderItem folder = dataGridView.Rows[info.RowIndex].Tag as FolderItem;
                        if (folder != null)
                        {
                            targetFolder = folder;
                            newTarget = dataGridView.Rows[info.RowIndex].Cells[0];
                        }
                    }
                }
                // If not cell
                // Cellで無い場合
                else
                {
                    // Over a non-cell area, such as a header, the highlight is removed and the
                    // effect stays None.
                    if (dropTargetCell != null)
                    {
                        // Erase highlight
                        // ハイライトの消去
                        dataGridView.InvalidateCell(dropTargetCell);
                        dropTargetCell = null;
                    }
                    return;
                }
            }

            // Redraw DataGrid
            // DataGridの再描画
            DataGridViewCell oldTarget = dropTargetCell;
            // Cells are repainted only when the target changes, not on every DragOver event, which
            // fires repeatedly during a drag.
            if (oldTarget != newTarget)
            {
                if (oldTarget != null)
                {
                    dataGridView.InvalidateCell(oldTarget);
                }
                dropTargetCell = newTarget;
                if (newTarget != null)
                {
                    dataGridView.InvalidateCell(newTarget);
                }
            }

            // A move is allowed whenever DropData is present, even with a null target folder,
            // unless the sub-folder check below rejects it.
            if (e.Data.GetDataPresent(typeof(DropData)))
            {
                DropData dropData = (DropData)e.Data.GetData(typeof(DropData));
                e.Effect = DragDropEffects.Move;
                // When SubFolderCheck is set, dropping a folder where IsSubFolder reports the
                // target as lying inside that folder turns the effect back to None.
                if (dropData.SubFolderCheck)
                {
                    foreach (var item in dropData.Items)
                    {
                        if (item.IsFolder)
                        {
                            FolderItem folder = (FolderItem)item;
                            if (IsSubFolder(targetFolder, folder))
                            {
                                e.Effect = DragDropEffects.None;
                                break;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        // Execute when the drag proceeds by the certain distance from the cell selected by MouseDown
        // MouseDownにより選択されたセルから一定距離分ドラッグが進んだ時に実行
        private void dataGridView_CellDrag(object sender, DataGridViewCellEventArgs e)
        {
            // Dragging starts only while the tab at index 3 is current.
            if (currentTabIndex != 3)
            {
                return;
            }

            DropData data = new DropData();

            // Selected rows that are hidden are skipped. Any selected folder or any item without a
            // parent cancels the whole drag, while items with a non-zero ExternalID are quietly
            // left out.
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                if (!row.Visible)
                {
                    continue;
                }
                Item item = (Item)row.Tag;
                if (item.IsFolder)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (item.Parent == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // External item can not move
                if (item.ExternalID == 0)
                {
                    data.Items.Add(item);
                }
            }
            // Return if the document is not editable
            // 編集許可無ければ編集できないので、処理を戻す
            if (!parentDialog.EnterEditMode())
            {
                GC.KeepAlive(this);
                return;
            }

            // Check drag target row
            // ドラッグ対象の行を確認
            if (data.Items.Count == 1)
            {
                // SubFolderCheck is set only when exactly one item is dragged, and takes that
                // item's IsFolder value.
                data.SubFolderCheck = data.Items[0].IsFolder;
            }

            // Execute drag and drop
            // ドラッグ＆ドロップを実行する
            if (data.Items.Count > 0)
            {
                // DoDragDrop is called on the panel with the Move effect only, and only when at
                // least one item was collected.
                DoDragDrop(data, DragDropEffects.Move);
            }
            return;
        }
        #endregion

        #endregion
    }
}
