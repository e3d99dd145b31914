/*
 * Fills and reads back the layer settings dialog for one or more selected layer rows, decides
 * whether a building layer also uses a single-line pen, sets the create and delete buttons from
 * the current tab and selection, and paints the grid's name, group, purpose, parts subset, color
 * and width cells. SetLayerSettingDialog merges the selected items into common values, using -1,
 * null or Indeterminate where they differ. GetLayerSettingDialog copies back only fields the
 * dialog still holds as definite, so the two rely on the same markers. UseSingle is shared by the
 * dialog setup, the write-back and the width painting, and the cell painters record the widest
 * measured content per column in columnMaxWidths, keyed by ColumnIndex.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Tools;

using ControlPaint = ValleLia.Forms.ControlPaint;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// レイヤメンテ管理コンポーネント
    /// </summary>
    public partial class OptionLayersSettingPanel : UserControl, ILocalSettingsLayerCreateItemsPanel, ISharingSettingsPanel
    {
        #region enum

        /// <summary>
        /// Column positions of the grid; the values index DataGridRow.Cells and serve as keys into
        /// columnMaxWidths, so their order has to match the grid's column order.
        /// </summary>
        public enum ColumnIndex
        {
            Name = 0,
            GroupName,
            Purpose,
            PartsSubSet,
            Color,
            Width,
        }

        #endregion

        #region Methods

        /// <summary>
        /// Merges the selected items into the dialog: the first item seeds each value and any later
        /// item that differs turns it into its mixed marker (-1 for numbers, null for names,
        /// Indeterminate for check states, CGColorEmpty for the CG color). For example, pen widths
        /// 3, 3, 5 end as -1, so the dialog shows no common width. An empty list returns without
        /// touching the dialog.
        /// </summary>
        private void SetLayerSettingDialog(OptionLayerSettingDialog dlg, List<LayerItem> layerItems)
        {
            if (layerItems.Count <= 0)
                return;

            // The layer name is only shown for a single item; with several items the dialog's name
            // is left as it is and multiSelect is passed on instead.
            bool multiSelect = false;
            // name
            if (layerItems.Count == 1)
                dlg.LayerName = layerItems[0].Name;
            else
                multiSelect = true;

            // Edit mode turns true when any selected item has a nonzero ExternalID; the loop below
            // raises it for later items.
            bool editMode = layerItems[0].ExternalID != 0;
            bool categoryIsDifferent = false;
            // purposeType becomes -1 as soon as one item differs; only a shared value of 2 or more
            // lets the purpose and parts names reach the dialog further down.
            int purposeType = GetPurposeType(layerItems[0]);
            // isCategoryBuild and useSingle are OR-ed over all items: one building item, or one
            // item that qualifies for a single line, is enough to set them.
            var isCategoryBuild = layerItems[0].Category == LayerInfo.LayerCategory.Building;
            bool useSingle = UseSingle(layerItems[0]);

            // 違うかどうかだけで判断（値によって比較は不要・不可能）
            var category = layerItems[0].Category;
            var purposeName = layerItems[0].PurposeName;
            string partsSubSetName = layerItems[0].PartsSubSetName;
            var penColor = layerItems[0].PenColor;
            var penWidth = layerItems[0].PenWidth;
            var penPattern = layerItems[0].PenPattern;
            var singlePenWidth = layerItems[0].SinglePenWidth;
            var singlePenPattern = layerItems[0].SinglePenPattern;
            var groupName = layerItems[0].GroupName;
            // CGColorEmpty is a mismatch flag rather than a copy of an item's state: it turns true
            // when any item's CGColor differs from the first.
            var CGColorEmpty = false;
            var CGColor = layerItems[0].CGColor;

            // Check states are held as ints so they can be compared and set to Indeterminate (2)
            // when the items disagree; Unchecked is 0 and Checked is 1.
            int nCheckSearchPoint = layerItems[0].SearchPoint ? (int)CheckState.Checked : (int)CheckState.Unchecked;
            int nHideOfCreateLayout = layerItems[0].HideOfCreateLayout ? (int)CheckState.Checked : (int)CheckState.Unchecked;
            int nIsUseNonSearchColor = layerItems[0].UseNotSearchColor ? (int)CheckState.Checked : (int)CheckState.Unchecked;
            short nonSearchColor = layerItems[0].NotSearchColor;

            // 2以後がある場合で以下既定値
            // 値が違ったら -1 を設定せよ
            for (var i = 1; i < layerItems.Count; i++)
            {
                if (!editMode && layerItems[i].ExternalID != 0)
                    editMode = true;

                if (!categoryIsDifferent)
                {
                    if (category != layerItems[i].Category)
                        categoryIsDifferent = true;
                }

                // Only building items can raise isCategoryBuild or useSingle, and UseSingle is
                // called again only until one item qualifies.
                if (layerItems[i].Category == LayerInfo.LayerCategory.Building)
                {
                    if (!isCategoryBuild)
                        isCategoryBuild = true;
                    if (!useSingle)
                        useSingle = UseSingle(layerItems[i]);
                }

                // 値比較
                if (purposeType >= 0)
                    purposeType = purposeType == GetPurposeType(layerItems[i]) ? purposeType : -1;
                // Once a value has turned into its marker the guard skips further comparisons, so
                // the marker sticks; comparisons are always against the first item's value, so A,
                // B, A still ends as null.
                if (purposeName != null && purposeName != layerItems[i].PurposeName)
                    purposeName = null;
                if (partsSubSetName != null && partsSubSetName != layerItems[i].PartsSubSetName)
                    partsSubSetName = null;

                // Pen values are shorts with -1 as the mismatch marker; a first item that already
                // holds a negative value is kept as is and never compared.
                if (penColor >= 0)
                    penColor = penColor == layerItems[i].PenColor ? penColor : (short)-1;
                if (penWidth >= 0)
                    penWidth = penWidth == layerItems[i].PenWidth ? penWidth : (short)-1;
                if (penPattern >= 0)
                    penPattern = penPattern == layerItems[i].PenPattern ? penPattern : (short)-1;
                if (singlePenWidth >= 0)
                    singlePenWidth = singlePenWidth == layerItems[i].SinglePenWidth ? singlePenWidth : (short)-1;
                if (singlePenPattern >= 0)
                    singlePenPattern = singlePenPattern == layerItems[i].SinglePenPattern ? singlePenPattern : (short)-1;
                if (!CGColorEmpty)
                    CGColorEmpty = CGColor == layerItems[i].CGColor ? CGColorEmpty : true;
                if (groupName != null && groupName != layerItems[i].GroupName)
                    groupName = null;

                int nCheckSearchPoint2 = layerItems[i].SearchPoint ? (int)CheckState.Checked : (int)CheckState.Unchecked;
                nCheckSearchPoint = nCheckSearchPoint == nCheckSearchPoint2 ? nCheckSearchPoint : (int)CheckState.Indeterminate;

                int nHideOfCreateLayout2 = layerItems[i].HideOfCreateLayout ? (int)CheckState.Checked : (int)CheckState.Unchecked;
                nHideOfCreateLayout = nHideOfCreateLayout == nHideOfCreateLayout2 ? nHideOfCreateLayout : (int)CheckState.Indeterminate;

                int nIsUseNonSearchColor2 = layerItems[i].UseNotSearchColor ? (int)CheckState.Checked : (int)CheckState.Unchecked;
                nIsUseNonSearchColor = nIsUseNonSearchColor == nIsUseNonSearchColor2 ? nIsUseNonSearchColor : (int)CheckState.Indeterminate;

                // The non-search color has no guard: once it is -1, comparing against a later item
                // yields -1 whether or not that item matches.
                nonSearchColor = nonSearchColor == layerItems[i].NotSearchColor ? nonSearchColor : (short)-1;
            }

            // ダイアログの設定
            dlg.SetEditMode(editMode, multiSelect, purposeType, isCategoryBuild, useSingle, false);

            // レイヤのカテゴリ
            if (!categoryIsDifferent)
            {
                // The category is set only when all items share it; purpose and parts names
                // additionally need a shared purposeType of 2 or more, and are handed over as null
                // when the items disagree.
                dlg.Category = category;
                if (purposeType >= 2)
                {
                    // 不一致は nullのまま
                    // 都市設備用途名
                    dlg.PurposeName = purposeName;

                    // 部分名称
                    dlg.PartsSubSetName = partsSubSetName;
                }
            }

            // グループ名
            dlg.GroupName = groupName;

            // ペンカラー
            dlg.PenColor = penColor;

            // ペン幅（二重線）
            dlg.PenWidth = penWidth;

            // ペン線種（二重線）
            dlg.PenPattern = penPattern;

            // ペン線幅
            dlg.SinglePenWidth = singlePenWidth;

            // ペン線種
            dlg.SinglePenPattern = singlePenPattern;

            // CG Color
            if (!CGColorEmpty)
            {
                // With matching CG colors the shared color is set; otherwise only the empty flag
                // is set and the dialog's color value is left untouched.
                dlg.CGColor = CGColor;
            }
            else
            {
                dlg.CGColorEmpty = CGColorEmpty;
            }

            // まだ見た目だけの表示では、プレビュー更新無効なので、ここに書く
            if (nCheckSearchPoint == (int)CheckState.Indeterminate)
            {
                // The int states are mapped back to the WinForms CheckState values one to one; the
                // same mapping repeats for the two flags below.
                dlg.SearchPointCheckState = System.Windows.Forms.CheckState.Indeterminate;
            }
            else if (nCheckSearchPoint == (int)CheckState.Checked)
            {
                dlg.SearchPointCheckState = System.Windows.Forms.CheckState.Checked;
            }
            else
            {
                dlg.SearchPointCheckState = System.Windows.Forms.CheckState.Unchecked;
            }

            if (nHideOfCreateLayout == (int)CheckState.Indeterminate)
            {
                dlg.HideOfCreateLayoutCheckState = System.Windows.Forms.CheckState.Indeterminate;
            }
            else if (nHideOfCreateLayout == (int)CheckState.Checked)
            {
                dlg.HideOfCreateLayoutCheckState = System.Windows.Forms.CheckState.Checked;
            }
            else
            {
                dlg.HideOfCreateLayoutCheckState = System.Windows.Forms.CheckState.Unchecked;
            }

            if (nIsUseNonSearchColor == (int)CheckState.Indeterminate)
            {
                dlg.IsUseNonSearchColorState = System.Windows.Forms.CheckState.Indeterminate;
            }
            else if (nIsUseNonSearchColor == (int)CheckState.Checked)
            {
                dlg.IsUseNonSearchColorState = System.Windows.Forms.CheckState.Checked;
            }
            else
            {
                dlg.IsUseNonSearchColorState = System.Windows.Forms.CheckState.Unchecked;
            }

            // -1 reaches the dialog when the items' non-search colors differ;
            // GetLayerSettingDialog does not write a -1 back.
            dlg.NonSearchColor = nonSearchColor;
        }

        /// <summary>
        /// Writes the dialog values back into each item whose ExternalID is 0; items with a nonzero
        /// ExternalID are skipped. Each field is copied only when the dialog holds a definite
        /// value, so -1, null, empty strings or Indeterminate keep each item's own value, which
        /// lets one field of a multi-selection change without overwriting the others.
        /// </summary>
        void GetLayerSettingDialog(OptionLayerSettingDialog dlg, List<LayerItem> layerItems)
        {
            foreach (var layerItem in layerItems)
            {
                // UseSingle is evaluated before any field changes, so whether the single pen
                // values apply depends on the item's category and purpose as they were before this
                // edit.
                var useSingle = UseSingle(layerItem);

                // 新規レイヤのみ
                if (layerItem.ExternalID == 0)
                {
                    // 単独の場合は名前の設定ができる
                    if (layerItems.Count == 1)
                    {
                        // Renaming needs exactly one item in the list; the grid cell is updated as
                        // well so the row shows the new name.
                        layerItem.Name = dlg.LayerName;
                        if (layerItem.DataGridRow != null)
                        {
                            layerItem.DataGridRow.Cells[(int)ColumnIndex.Name].Value = layerItems[0].Name;
                        }
                    }
                    // Each pen field is copied only when the dialog value is not negative, so the
                    // -1 mismatch marker keeps the item's own value.
                    if (dlg.PenColor >= 0)
                        layerItem.PenColor = dlg.PenColor;
                    if (dlg.PenWidth >= 0)
                        layerItem.PenWidth = dlg.PenWidth;
                    if (dlg.PenPattern >= 0)
                        layerItem.PenPattern = dlg.PenPattern;
                    if (!dlg.CGColorEmpty)
                        layerItem.CGColor = dlg.CGColor;
                    // Single-line width and pattern are copied only for items that qualify for a
                    // single line, each only when it is not negative.
                    if (useSingle)
                    {
                        if (dlg.SinglePenWidth >= 0)
                            layerItem.SinglePenWidth = dlg.SinglePenWidth;
                        if (dlg.SinglePenPattern >= 0)
                            layerItem.SinglePenPattern = dlg.SinglePenPattern;
                    }
                    if (dlg.PurposeName != null)
                    {
                        // PurposeIndex becomes one more than the name's position in purposeOrder,
                        // so a name not in the list gives IndexOf -1 plus 1, that is 0;
                        // UpdateDivision runs after the name and index have changed.
                        var name = dlg.PurposeName;
                        layerItem.PurposeName = name;
                        if (name == null)
                        {
                            layerItem.PurposeIndex = 0;
                        }
                        else
                        {
                            layerItem.PurposeIndex = -1;
                            layerItem.PurposeIndex = purposeOrder.IndexOf(layerItem.PurposeName) + 1;
                        }
                        UpdateDivision(layerItem);
                    }
                    // 指定した値文字列が""か null
                    if (!string.IsNullOrEmpty(dlg.PartsSubSetName))
                    {
                        // An empty or null parts name keeps the item's value. PartsSubSetIndex is
                        // the name's position in partsSubSetOrder when partsSubSetInfos has the
                        // name as a key, otherwise -1.
                        var partsSubSetName = dlg.PartsSubSetName;
                        layerItem.PartsSubSetName = partsSubSetName;
                        if (partsSubSetName == null)
                        {
                            layerItem.PartsSubSetIndex = -1;
                        }
                        else
                        {
                            layerItem.PartsSubSetIndex = -1;
                            if (partsSubSetInfos.Infos.ContainsKey(layerItem.PartsSubSetName))
                            {
                                layerItem.PartsSubSetIndex = partsSubSetOrder.IndexOf(layerItem.PartsSubSetName);
                            }
                        }
                    }
                    // A null group name means the selection disagreed and is skipped; an empty
                    // string is stored as "Unset group", and GroupIndex is looked up from the name
                    // just stored.
                    if (dlg.GroupName != null)
                    {
                        // ""の場合は「未設定」を入れる
                        if (!string.IsNullOrEmpty(dlg.GroupName))
                            layerItem.GroupName = dlg.GroupName;
                        else
                            layerItem.GroupName = "Unset group";
                        layerItem.GroupIndex = GetGroupIndex(layerItem.GroupName);
                    }

                    // Each flag is copied only when its dialog check box is not Indeterminate;
                    // Checked gives true and Unchecked gives false.
                    if (dlg.SearchPointCheckState != CheckState.Indeterminate)
                    {
                        var check2 = (dlg.SearchPointCheckState == CheckState.Checked ?
                            (int)CheckState.Checked : (int)CheckState.Unchecked);
                        layerItem.SearchPoint = check2 == (int)CheckState.Checked;
                    }

                    if (dlg.HideOfCreateLayoutCheckState != CheckState.Indeterminate)
                    {
                        var check2 = (dlg.HideOfCreateLayoutCheckState == CheckState.Checked ?
                            (int)CheckState.Checked : (int)CheckState.Unchecked);
                        layerItem.HideOfCreateLayout = check2 == (int)CheckState.Checked;
                    }

                    // UseNotSearchColor is taken from the dialog, but the color itself only when
                    // the flag is on and the dialog color is not the -1 mismatch marker.
                    if (dlg.IsUseNonSearchColorState != CheckState.Indeterminate)
                    {
                        layerItem.UseNotSearchColor = dlg.IsUseNonSearchColor;
                        if (dlg.IsUseNonSearchColor && dlg.NonSearchColor != -1)
                        {
                            layerItem.NotSearchColor = dlg.NonSearchColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a layer also uses a single-line pen: it has to be a building layer with
        /// ExternalID 0 whose PurposeName is a key of purposeInfos. An electric purpose further
        /// needs its subset found in partsSubSetInfos and accepted by IsElPipe or IsElCablePipe
        /// against sheets; every other purpose that passes the first checks returns true.
        /// </summary>
        private bool UseSingle(LayerItem layerItem)
        {
            // 建物のみ
            if (layerItem.Category != LayerInfo.LayerCategory.Building)
            {
                return false;
            }
            // 新規のみ
            if (layerItem.ExternalID != 0)
            {
                return false;
            }
            // 都市設備用途がなければ
            if (this.purposeInfos == null)
            {
                return false;
            }
            if (!this.purposeInfos.Infos.ContainsKey(layerItem.PurposeName))
            {
                return false;
            }
            var purposeInfo = this.purposeInfos.Infos[layerItem.PurposeName];
            PartsSubSetInfo partsSubSetInfo = null;
            // A missing partsSubSetInfos or an unknown subset name leaves partsSubSetInfo null,
            // which only leads to false for electric purposes.
            if (this.partsSubSetInfos != null)
            {
                if (this.partsSubSetInfos.Infos.ContainsKey(purposeInfo.SubSetName))
                {
                    partsSubSetInfo = this.partsSubSetInfos.Infos[purposeInfo.SubSetName];
                }
            }
            if (purposeInfo.IsElectric())
            {
                if (partsSubSetInfo == null ||
                    !(PartsSubSetFunctions.IsElPipe(partsSubSetInfo, this.sheets) ||
                    PartsSubSetFunctions.IsElCablePipe(partsSubSetInfo, this.sheets)))
                {
                    return false;
                }
            }
            // 単線を使用する
            return true;
        }

        /// <summary>
        /// ボタン有効無効の設定
        /// </summary>
        private void SetButtonEnable()
        {
            // Both buttons start enabled and are then narrowed: an external tab disables both,
            // otherwise delete stays enabled only when at least one selected row is visible.
            createLayerButton.Enabled = true;
            flatButtonDel.Enabled = true;
            if (CurrentTabSetting.IsExternal())
            {
                flatButtonDel.Enabled = false;
                createLayerButton.Enabled = false;
            }
            else
            {
                // レイヤ＆フォルダの削除ボタン
                flatButtonDel.Enabled = false;
                foreach (DataGridViewRow row in dataGridView.SelectedRows)
                {
                    // 非表示の行は対象外
                    if (row.Visible == false)
                        continue;

                    // どれかが１つでも
                    flatButtonDel.Enabled = true;
                    // １つでも見つかったら、これ以上の捜査はいらない
                    break;
                }
            }

            // Second pass over the visible selected rows, which can only disable buttons: an item
            // with a nonzero ExternalID disables both, an item without a parent disables delete,
            // and an item with a parent disables delete only on a group tab when it is named
            // "Unset group".
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                // 表示している行の情報のみ参照する
                if (row.Visible == false)
                {
                    continue;
                }

                // Row tags hold the grid's Item; rows with a null tag are skipped.
                Item item = (Item)row.Tag;
                if (item != null)
                {
                    // 外部参照のものを含む場合、
                    if (item.ExternalID != 0)
                    {
                        // レイヤの新規と削除は無効
                        createLayerButton.Enabled = false;
                        flatButtonDel.Enabled = false;
                    }

                    // 親を持つ項目は、グループ用タブの未設定グループのみ削除を無効にします
                    if (item.Parent != null)
                    {
                        if (!CurrentTabSetting.IsGroup()) continue;
                        // This is the same text GetLayerSettingDialog stores for an empty group
                        // name, so the two have to stay equal.
                        string unsetGroup = "Unset group";
                        if (item.Name != unsetGroup) continue;
                    }
                    flatButtonDel.Enabled = false;
                }
            }
        }

        // 規定データから表示させる列の選択
        private void DispColumnChanged(ValleLia.Tools.SettingsProvider e)
        {
            // 列ごとの表示設定
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                // Each column's visibility is read from the settings under its header text, with
                // true passed as the fallback.
                col.Visible = e.GetBoolean(col.HeaderText, true);
            }
        }

        ///////////////////////
        // グリッドの描画

        // グループ名のセルを描画
        private void DrawGroupNameCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
        {
            // Layer items get their group name drawn and measured; any other item only gets its
            // background filled.
            var layerItem = item as LayerItem;
            if (layerItem != null)
            {
                var str = layerItem.GroupName;
                Rectangle cellBounds = e.CellBounds;
                ControlPaint.DrawTextItem(e.Graphics, str, e.CellStyle.Font, cellBounds, foreColor, backColor);

                // マウスホバー領域の最大値取得
                System.Drawing.Size widthTextSize = ControlPaint.MeasureTextItem(str, e.CellStyle.Font);
                int nWidth = widthTextSize.Width;

                // columnMaxWidths keeps the largest width measured per column: the first
                // measurement creates the entry and later ones only raise it, so 40 then 25 keeps
                // 40. The other cell painters follow the same rule.
                if (!columnMaxWidths.ContainsKey((int)ColumnIndex.GroupName))
                {
                    columnMaxWidths[(int)ColumnIndex.GroupName] = nWidth;
                }
                else if (columnMaxWidths[(int)ColumnIndex.GroupName] < nWidth)
                {
                    columnMaxWidths[(int)ColumnIndex.GroupName] = nWidth;
                }
            }
            else
            {
                Rectangle cellBounds = e.CellBounds;
                ControlPaint.FillRectangle(e.Graphics, cellBounds, backColor);
            }
        }
        // 建築用途のセルを描画
        private void DrawPurposeCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
        {
            var layerItem = item as LayerItem;
            // Purpose text is drawn and measured only for layers with ExternalID 0 and a non-empty
            // purpose name; other cases fill the background.
            if (layerItem != null && layerItem.ExternalID == 0 && !string.IsNullOrEmpty(layerItem.PurposeName))
            {
                Rectangle cellBounds = e.CellBounds;
                var str = layerItem.PurposeName;
                ControlPaint.DrawTextItem(e.Graphics, str, e.CellStyle.Font, cellBounds, foreColor, backColor);

                // マウスホバー領域の最大値取得
                System.Drawing.Size widthTextSize = ControlPaint.MeasureTextItem(layerItem.PurposeName, e.CellStyle.Font);
                int nWidth = widthTextSize.Width;

                if (!columnMaxWidths.ContainsKey((int)ColumnIndex.Purpose))
                {
                    columnMaxWidths[(int)ColumnIndex.Purpose] = nWidth;
                }
                else if (columnMaxWidths[(int)ColumnIndex.Purpose] < nWidth)
                {
                    columnMaxWidths[(int)ColumnIndex.Purpose] = nWidth;
                }
            }
            else
            {
                Rectangle cellBounds = e.CellBounds;
                ControlPaint.FillRectangle(e.Graphics, cellBounds, backColor);
            }
        }
        // 部分名称のセルを描画
        private void DrawPartsSubsetCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
        {
            var layerItem = item as LayerItem;
            // Only layer items with a non-empty parts name and ExternalID 0 get their text drawn
            // and measured; null items and empty names get the background filled.
            if (layerItem != null && !string.IsNullOrEmpty(layerItem.PartsSubSetName))
            {
                if (layerItem.ExternalID == 0)
                {
                    Rectangle cellBounds = e.CellBounds;
                    var str = layerItem.PartsSubSetName;
                    ControlPaint.DrawTextItem(e.Graphics, str, e.CellStyle.Font, cellBounds, foreColor, backColor);

                    // マウスホバー領域の最大値取得
                    System.Drawing.Size widthTextSize = ControlPaint.MeasureTextItem(layerItem.PartsSubSetName, e.CellStyle.Font);
                    int nWidth = widthTextSize.Width;

                    if (!columnMaxWidths.ContainsKey((int)ColumnIndex.PartsSubSet))
                    {
                        columnMaxWidths[(int)ColumnIndex.PartsSubSet] = nWidth;
                    }
                    else if (columnMaxWidths[(int)ColumnIndex.PartsSubSet] < nWidth)
                    {
                        columnMaxWidths[(int)ColumnIndex.PartsSubSet] = nWidth;
                    }
                }
            }
            else
            {
                Rectangle cellBounds = e.CellBounds;
                ControlPaint.FillRectangle(e.Graphics, cellBounds, backColor);
            }
        }

        /// <summary>
        /// Draws a layer name indented by its folder depth and records the indented width;
        /// DrawNameCell(Item) clears the background before this runs.
        /// </summary>
        private void DrawNameCell(LayerItem layerItem, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
        {
            if (layerItem != null)
            {
                var x0 = e.CellBounds.X;
                var x = x0;
                // One tree step is 20 logical units converted to device pixels by
                // DpiHelper.ToDevice.
                int nTreeL = (int)ValleLia.Application.DpiHelper.ToDevice(20);
                // フォルダで再帰的に調査
                var folder = layerItem.Parent;
                // A layer whose parent has an empty name gets no indent; otherwise one step is
                // added for each ancestor that itself has a parent, so a layer directly in a root
                // folder gets none and one in a folder below it gets one step.
                if (folder == null || !string.IsNullOrEmpty(folder.Name))
                {
                    folder = layerItem.Parent;
                    while (folder != null)
                    {
                        var parentFolder = folder.Parent;
                        if (parentFolder == null)
                        {
                            break;
                        }
                        x += nTreeL;
                        folder = parentFolder;
                    }
                }

                // The text rectangle starts at the indent and shrinks by the same amount, so its
                // right edge stays at the cell's right edge.
                var cellBounds = new Rectangle();
                cellBounds.X = x;
                cellBounds.Y = e.CellBounds.Y;
                cellBounds.Width = e.CellBounds.Width - (x - x0);
                cellBounds.Height = e.CellBounds.Height;

                // 文字列が表示位置以内であることを判断してから PaintText
                if (x < e.CellBounds.Right)
                {
                    // Text is drawn only while the indent starts left of the cell's right edge;
                    // past it the rectangle would have no width left.
                    ControlPaint.DrawTextItem(e.Graphics, layerItem.Name, e.CellStyle.Font, cellBounds, foreColor, backColor);
                }

                // マウスホバー領域の最大値取得
                System.Drawing.Size widthTextSize = ControlPaint.MeasureTextItem(layerItem.Name, e.CellStyle.Font);
                // The recorded width includes the indent, so deeper rows need more room: a
                // 60-pixel name at one 20-pixel step records 80.
                int nWidth = widthTextSize.Width + (x - e.CellBounds.X);
                if (!columnMaxWidths.ContainsKey((int)ColumnIndex.Name))
                {
                    columnMaxWidths[(int)ColumnIndex.Name] = nWidth;
                }
                else if (columnMaxWidths[(int)ColumnIndex.Name] < nWidth)
                {
                    columnMaxWidths[(int)ColumnIndex.Name] = nWidth;
                }
            }
        }
        /// <summary>
        /// Name cell entry point: when event data is given the background is cleared first, then a
        /// layer item is passed to the LayerItem overload, which draws on the cleared cell; a null
        /// item leaves the cell blank.
        /// </summary>
        private void DrawNameCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
        {
            if (e != null)
            {
                // 背景を消す
                Rectangle cellBounds = e.CellBounds;
                ControlPaint.FillRectangle(e.Graphics, cellBounds, backColor);

                if (item == null)
                {
                    return;
                }
                var layerItem = item as LayerItem;
                if (layerItem != null)
                {
                    DrawNameCell(layerItem, e, foreColor, backColor);
                    return;
                }
                else
                {
                    var folder = item as FolderItem;
                    if (folder != null)
                    {
                        DrawNameCell(folder, e, foreColor, backColor);
                    }
                }
            }
        }

        // 色のセルを描画
        private void DrawColorCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
        {
            // With an active mask that has a print design, the mask's pen color replaces the
            // layer's when it is above 0; otherwise the layer's own color is kept and Gray is
            // passed in place of foreColor.
            var layerItem = item as LayerItem;
            if (layerItem != null)
            {
                var color = layerItem.PenColor;
                var backColor2 = foreColor;
                // マスクがあればデフォルト値から自分を設定する
                if (activeMask != null)
                {
                    if (activeMask.PrintDesignItem != null)
                    {
                        // A fresh PrintDesign is filled by the mask for this layer on every paint.
                        var printDesign = new ValleLia.Drawing.PrintDesign();
                        activeMask.PrintDesignItem.GetPrintDesign(layerItem, printDesign);
                        var outColor = printDesign.PenColor;
                        if (outColor > 0)
                        {
                            color = outColor;
                        }
                        else
                        {
                            backColor2 = Color.Gray;
                        }
                    }
                }

                // An index that Colors.IsEnableIndex rejects falls back to 1, and the same index
                // is then used for measuring.
                if (!Colors.IsEnableIndex(color))
                    color = 1;

                ValleLia.Tools.Colors colors = this.Colors;
                ControlPaint.DrawColorItem(e.Graphics, colors, color, 0, e.CellStyle.Font, e.CellBounds, backColor2, backColor);

                // マウスホバー領域の最大値取得
                var colorTextSize = ControlPaint.MeasureColorItem(Colors, color, 0, e.CellStyle.Font);
                int nWidth = colorTextSize.Width;

                if (!columnMaxWidths.ContainsKey((int)ColumnIndex.Color))
                {
                    columnMaxWidths[(int)ColumnIndex.Color] = nWidth;
                }
                else if (columnMaxWidths[(int)ColumnIndex.Color] < nWidth)
                {
                    columnMaxWidths[(int)ColumnIndex.Color] = nWidth;
                }
            }
            else
            {
                Rectangle cellBounds = e.CellBounds;
                ControlPaint.FillRectangle(e.Graphics, cellBounds, backColor);
            }
        }

        // 幅のセルを描画
        private void DrawWidthCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
        {
            // Mask overrides are applied separately to the double and single widths: a positive
            // mask value replaces the layer's, and a missing one turns that part's draw color
            // Gray.
            var layerItem = item as LayerItem;
            if (layerItem != null)
            {
                int nWidth;
                var width = layerItem.PenWidth;
                var singleWidth = layerItem.SinglePenWidth;
                var backColor1 = foreColor;
                var backColor2 = foreColor;
                if (activeMask != null)
                {
                    // マスクがあればデフォルト値から自分を設定する
                    if (activeMask.PrintDesignItem != null)
                    {
                        var printDesign = new ValleLia.Drawing.PrintDesign();
                        activeMask.PrintDesignItem.GetPrintDesign(layerItem, printDesign);
                        var outWidth = printDesign.PenWidth;
                        if (outWidth > 0)
                        {
                            width = outWidth;
                        }
                        else
                        {
                            backColor1 = Color.Gray;
                        }

                        var outSingleWidth = printDesign.SinglePenWidth;
                        if (outSingleWidth > 0)
                        {
                            singleWidth = outSingleWidth;
                        }
                        else
                        {
                            backColor2 = Color.Gray;
                        }
                    }
                }

                // Widths rejected by Widths.IsEnableIndex fall back to 1 before drawing and
                // measuring.
                if (!Widths.IsEnableIndex(width))
                    width = 1;
                if (!Widths.IsEnableIndex(singleWidth))
                    singleWidth = 1;

                // Building layers that use a single line show "single / double" left to right:
                // each part is measured and the rectangle's X advanced and its width reduced by
                // that amount before the next part, so with a 30-pixel single width, a 6-pixel
                // slash and a 30-pixel double width the recorded width is 66.
                if (layerItem.Category == LayerInfo.LayerCategory.Building && UseSingle(layerItem))
                {
                    Rectangle cellBounds = e.CellBounds;
                    ControlPaint.DrawWidthItem(e.Graphics, Widths, singleWidth, 0, e.CellStyle.Font, cellBounds, backColor2, backColor);
                    {
                        var widthSize = ControlPaint.MeasureWidthItem(Widths, singleWidth, 0, e.CellStyle.Font);
                        var x0 = widthSize.Width;
                        cellBounds.X += x0;
                        cellBounds.Width -= x0;
                    }
                    // Later parts are drawn only while width remains, but measuring continues, so
                    // the recorded width is the full content width even when the cell clips it.
                    if (cellBounds.Width > 0)
                    {
                        var str = "/";
                        ControlPaint.DrawTextItem(e.Graphics, str, e.CellStyle.Font, cellBounds, foreColor, backColor);
                    }
                    {
                        var str = "/";
                        System.Drawing.Size widthSize = ControlPaint.MeasureTextItem(str, e.CellStyle.Font);
                        var x0 = widthSize.Width;
                        cellBounds.X += x0;
                        cellBounds.Width -= x0;
                    }
                    if (cellBounds.Width > 0)
                    {
                        ControlPaint.DrawWidthItem(e.Graphics, Widths, width, 0, e.CellStyle.Font, cellBounds, backColor1, backColor);
                    }
                    {
                        var widthSize = ControlPaint.MeasureWidthItem(Widths, width, 0, e.CellStyle.Font);
                        var x0 = widthSize.Width;
                        cellBounds.X += x0;
                        cellBounds.Width -= x0;
                    }

                    // マウスホバー領域の最大値取得
                    nWidth = cellBounds.X - e.CellBounds.X;
                }
                else
                {
                    // All other layers show only the double-line width across the whole cell.
                    ControlPaint.DrawWidthItem(e.Graphics, Widths, width, 0, e.CellStyle.Font, e.CellBounds, backColor1, backColor);

                    // マウスホバー領域の最大値取得
                    System.Drawing.Size widthTextSize = ControlPaint.MeasureWidthItem(Widths, width, 0, e.CellStyle.Font);
                    nWidth = widthTextSize.Width;
                }

                if (!columnMaxWidths.ContainsKey((int)ColumnIndex.Width))
                {
                    columnMaxWidths[(int)ColumnIndex.Width] = nWidth;
                }
                else if (columnMaxWidths[(int)ColumnIndex.Width] < nWidth)
                {
                    columnMaxWidths[(int)ColumnIndex.Width] = nWidth;
                }
            }
            else
            {
                Rectangle cellBounds = e.CellBounds;
                ControlPaint.FillRectangle(e.Graphics, cellBounds, backColor);
            }
        }

        #endregion
    }
}
