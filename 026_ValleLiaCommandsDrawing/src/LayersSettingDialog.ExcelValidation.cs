/*
 * Checks rows read from a layer-settings spreadsheet before they are applied, and opens the
 * single-layer settings dialog for the rows selected in the grid. PreValidate first builds lookup
 * sets of known purposes, materials, line patterns and current local layers. It then walks every
 * row, reports each problem as an information message with the row number and marks the row
 * invalid, so one row can collect several messages. EditSelectedLayer fills the settings dialog
 * with either this document's lists or those of the external file the first selected layer belongs
 * to. It writes the results back only on OK, then re-sorts the grid and restores folder selection,
 * scroll position and group expansion.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;

using GridCell = System.Windows.Forms.DataGridViewTextBoxCell;
using GridRow = System.Windows.Forms.DataGridViewRow;
using Message = ValleLia.Application.Message;


// ダイアログ

namespace ValleLia.Commands.Drawing
{
    public partial class LayersSettingDialog : Form, Forms.IMoveFocusByEnterKey
    {
        /// <summary>
        /// 入力内容のプレチェック
        /// </summary>
        void PreValidate(LayerExcelRows sourceLayers)
        {
            // 既存用途名一覧
            var existPurposeNames = new HashSet<string>();									// 全用途名
            // All purpose names go into a set so each row's purpose column can be checked for
            // existence without searching PurposesDic.
            foreach (var p in PurposesDic.Values)
                existPurposeNames.Add(p.Name);

            // 既存部材名辞書
            var existPurposes = new Dictionary<string, Purpose>();							// 用途名,用途
            // Keyed by name; when two purposes share a name the first one met is kept, because the
            // ContainsKey guard skips later ones. It holds the same names as existPurposeNames, so
            // a name that passed the set check is a valid key here later.
            foreach (var p in PurposesDic.Values)
                if (!existPurposes.ContainsKey(p.Name))
                    existPurposes[p.Name] = p;

            // Materials are keyed by GetSubsetKey(), and as with purposes the first entry wins on
            // a duplicate key. The row's material column is looked up against these keys exactly
            // as it is read.
            var existPurposeAndSubSets = new Dictionary<string, PartsSubSet>();				// 用途名+材料名,材料
            foreach (var s in PartsSubSetDic.Values)
                if (!existPurposeAndSubSets.ContainsKey(s.GetSubsetKey()))
                    existPurposeAndSubSets[s.GetSubsetKey()] = s;

            // 存在する線種
            var existPatterns = new HashSet<string>();
            // Built-in patterns are read by index from 1 through Count inclusive, then custom
            // patterns are added; only names are kept, so a built-in and a custom pattern with the
            // same name count once.
            for (short i = 1; i <= Patterns.Patterns.Count; i++)
                existPatterns.Add(Patterns.Patterns[i].Name);
            foreach (var item in Patterns.CustomPatterns.Values)
                existPatterns.Add(item.Name);

            // ファイル順レイヤー名辞書(外部ファイルも含める)
            var beforeLayerFileNames = new Dictionary<LayerFileNameAndName, LayerItem>();
            // Only layers with ExternalID 0 are indexed, keyed by file name plus layer name, and a
            // later layer with the same key overwrites an earlier one. A row that matches a key
            // here is treated as an edit of that layer, anything else as a new layer.
            foreach (var layer in this.layerItems)
                if (layer.ExternalID == 0)
                    beforeLayerFileNames[LayerFileNameAndName.Create(layer.Filename, layer.Name)] = layer;


            // 数値部分の抽出
            var notLayerChars = new System.Text.RegularExpressions.Regex(@"[\d.]+");

            // Declared outside the loop but reset to null before each TryGetData call, so a value
            // read for one row is not carried into the next.
            String layerName = null;
            String filename = null;
            String categoryString = null;
            String purposeName = null;
            String subsetName = null;
            String widthString = null;
            String widthSingleString = null;
            String patternName = null;
            String patternSingleName = null;

            // Most checks only mark the row invalid and carry on. The loop moves to the next row
            // early only where later steps need what a failed check guarantees: an unknown layer
            // in another file, a changed category, or a missing or unknown purpose or material.
            foreach (LayerExcelRow row in sourceLayers)
            {
                // 改行チェック(レイアウト設定にレイヤーの内容を転記するので)
                layerName = null;
                // A missing or empty layer name skips every other check for the row and falls
                // through to the message at the end of this if.
                if (row.TryGetData(LayerExcelRow.ColumnType.LayerName, ref layerName) && !String.IsNullOrEmpty(layerName))
                {
                    // 使用不可文字チェック
                    if (String.IsNullOrEmpty(layerName) || layerName.IndexOfAny(Layers.NotUseChars) >= 0)
                    {
                        // Lists the forbidden characters separated by spaces for the message text.
                        var invalidChars = String.Join(" ", Layers.NotUseChars).Trim(' ');

                        Message.Information(string.Format("{0}に｢{1}｣は使用できません。({2}行目)", "レイヤー名", invalidChars, row.RowIndex), true);
                        row.SetInValid();
                    }
                    // Line breaks are checked separately from NotUseChars, so one name can produce
                    // both messages.
                    if (HasNewLine(layerName))
                    {
                        Message.Information(string.Format("{0}に｢{1}｣は使用できません。({2}行目)", "レイヤー名", "改行文字", row.RowIndex), true);
                        row.SetInValid();
                    }

                    // グループ名改行チェック(レイアウト設定にレイヤーの内容を転記するので)
                    String groupName = null;
                    // The group column is optional; only a non-empty group name is checked, with
                    // the same two rules as the layer name.
                    if (row.TryGetData(LayerExcelRow.ColumnType.Group, ref groupName) && !String.IsNullOrEmpty(groupName))
                    {
                        // 使用不可文字チェック
                        if (String.IsNullOrEmpty(groupName) || groupName.IndexOfAny(Layers.NotUseChars) >= 0)
                        {
                            var invalidChars = String.Join(" ", Layers.NotUseChars).Trim(' ');

                            Message.Information(string.Format("{0}に｢{1}｣は使用できません。({2}行目)", "グループ", invalidChars, row.RowIndex), true);
                            row.SetInValid();
                        }
                        if (HasNewLine(groupName))
                        {
                            Message.Information(string.Format("{0}に｢{1}｣は使用できません。({2}行目)", "グループ", "改行文字", row.RowIndex), true);
                            row.SetInValid();
                        }
                    }

                    // An empty file name means the row targets the current file; a non-empty one
                    // refers to a layer listed from another file.
                    filename = row.GetData(LayerExcelRow.ColumnType.FileName);
                    var name = LayerFileNameAndName.Create(filename, layerName);		// 既存レイヤーならある

                    bool fromExternal = !String.IsNullOrEmpty(filename);
                    // Example: file "" with name "Wall" matches only a local layer "Wall" in the
                    // current file, not a layer of the same name in another file.
                    bool existBeforeLayer = beforeLayerFileNames.ContainsKey(name);	// 既存レイヤー

                    LayerItem beforeLayer = null;
                    if (existBeforeLayer)
                    {
                        beforeLayer = beforeLayerFileNames[name];

                    }
                    // ファイルから取込んだ行だが存在しない(既存データにレイヤー名を変えた)
                    else if (fromExternal)
                    {
                        // A row naming another file must match a layer that already exists there;
                        // new layers can only be added to the current file, so the row is rejected
                        // and nothing else in it is checked.
                        Message.Information(string.Format("現在のファイル以外へのレイヤー追加はできません。({0}行目)", row.RowIndex), true);
                        row.SetInValid();
                        continue;
                    }


                    // 分類チェック
                    categoryString = null;
                    // The category must be one of the three fixed strings; anything else,
                    // including an empty cell, is reported as an invalid category.
                    if (row.TryGetData(LayerExcelRow.ColumnType.Category, ref categoryString) && !String.IsNullOrEmpty(categoryString))
                    {
                        if (categoryString == "建築" || categoryString == "設備" || categoryString == "汎用")
                        {
                            // 分類の変更はさせない
                            if (existBeforeLayer && categoryString != beforeLayer.CategoryString)
                            {
                                // An existing layer keeps its category; the row is abandoned
                                // because every following check depends on which category applies.
                                Message.Information(string.Format("既存レイヤーの分類は変更できません。({0}行目)", row.RowIndex), true);
                                row.SetInValid();
                                continue;
                            }

                            // 設備分類
                            if (categoryString == "設備")
                            {
                                // Collects the results of the four purpose and material checks so
                                // all of them are reported before the row is abandoned.
                                bool hasError = false;

                                // 用途チェック
                                purposeName = null;
                                // This first pair rejects names that are present but unknown; the
                                // pair below rejects empty ones, so an empty purpose gets only the
                                // "empty" message.
                                if (row.TryGetData(LayerExcelRow.ColumnType.Purpose, ref purposeName) && !String.IsNullOrEmpty(purposeName) && !existPurposeNames.Contains(purposeName))
                                {
                                    Message.Information(string.Format("指定された用途は存在しません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                    hasError = true;
                                }

                                // 材料チェック
                                subsetName = null;
                                if (row.TryGetData(LayerExcelRow.ColumnType.PartsSubSet, ref subsetName) && !String.IsNullOrEmpty(subsetName) && !existPurposeAndSubSets.ContainsKey(subsetName))
                                {
                                    Message.Information(string.Format("指定された材料は存在しません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                    hasError = true;
                                }

                                // Reads the purpose column again; a non-empty unknown name was
                                // already reported above and does not trigger this message.
                                if (!row.TryGetData(LayerExcelRow.ColumnType.Purpose, ref purposeName) || String.IsNullOrEmpty(purposeName))
                                {
                                    Message.Information(string.Format("分類が設備のレイヤーの用途は空に設定できません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                    hasError = true;
                                }
                                if (!row.TryGetData(LayerExcelRow.ColumnType.PartsSubSet, ref subsetName) || String.IsNullOrEmpty(subsetName))
                                {
                                    Message.Information(string.Format("分類が設備のレイヤーの材料は空に設定できません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                    hasError = true;
                                }
                                // Leaving here guarantees that purposeName and subsetName are
                                // non-empty and present in the lookups, which the dictionary
                                // indexers below rely on; otherwise they would throw
                                // KeyNotFoundException.
                                if (hasError)
                                    continue;

                                var purpose = existPurposes[purposeName];

                                // 既存レイヤーの用途の種類は変更させない
                                if (existBeforeLayer)
                                {
                                    // Each kind flag set on the new purpose must also be set on
                                    // the layer's current purpose. Example: current purpose is a
                                    // pipe and the row names a duct purpose, so IsDuct is true for
                                    // the new one and false for the old one, and the row is marked
                                    // invalid. This check does not stop the row.
                                    if ((purpose.IsPipe() && !PurposesDic[beforeLayer.PurposeID].IsPipe()) ||
                                        (purpose.IsDuct() && !PurposesDic[beforeLayer.PurposeID].IsDuct()) ||
                                        (purpose.IsElectric() && !PurposesDic[beforeLayer.PurposeID].IsElectric()) ||
                                        (purpose.IsElRack() && !PurposesDic[beforeLayer.PurposeID].IsElRack()) ||
                                        (purpose.IsElDuct() && !PurposesDic[beforeLayer.PurposeID].IsElDuct()) ||
                                        (purpose.IsElLaceway() && !PurposesDic[beforeLayer.PurposeID].IsElLaceway()) ||
                                        (purpose.IsElBusduct() && !PurposesDic[beforeLayer.PurposeID].IsElBusduct()) ||
                                        (purpose.IsElPipe() && !PurposesDic[beforeLayer.PurposeID].IsElPipe()) ||
                                        (purpose.IsElCablePipe() && !PurposesDic[beforeLayer.PurposeID].IsElCablePipe()))
                                    {
                                        // The message names the current purpose first and the
                                        // requested one second.
                                        Message.Information(string.Format("用途を{0}から{1}に変更することはできません。({2}行目)", PurposesDic[beforeLayer.PurposeID].Name, purpose.Name, row.RowIndex), true);
                                        row.SetInValid();
                                    }
                                }

                                // 用途と材料の組み合わせ
                                var subset = existPurposeAndSubSets[subsetName];
                                // True for an electric purpose that has none of the six more
                                // specific electric kinds; such a purpose accepts only wire or
                                // machine materials.
                                bool isElectricOnly = purpose.IsElectric() && !purpose.IsElRack() && !purpose.IsElDuct() && !purpose.IsElLaceway() &&
                                    !purpose.IsElBusduct() && !purpose.IsElPipe() && !purpose.IsElCablePipe();
                                // Each purpose kind needs a material of the same kind. Example: a
                                // rack purpose with a wire material fails the IsElRack line, while
                                // a plain electric purpose with a wire material passes through the
                                // last line.
                                if ((purpose.IsPipe() && !subset.IsPipe()) ||
                                    (purpose.IsDuct() && !subset.IsDuct()) ||
                                    (purpose.IsElRack() && !subset.IsElRack()) ||
                                    (purpose.IsElDuct() && !subset.IsElDuct()) ||
                                    (purpose.IsElLaceway() && !subset.IsElLaceway()) ||
                                    (purpose.IsElBusduct() && !subset.IsElBusduct()) ||
                                    (purpose.IsElPipe() && !subset.IsElPipe()) ||
                                    (purpose.IsElCablePipe() && !subset.IsElCablePipe()) ||
                                    (isElectricOnly && !subset.IsElWire() && !subset.IsElMachine()))
                                {
                                    Message.Information(string.Format("用途が{0}のレイヤーの材料を{1}に設定することはできません。({2}行目)", purpose.Name, subset.Name, row.RowIndex), true);
                                    row.SetInValid();
                                }

                                // 太さ
                                widthString = null;
                                // Width is required in this category; an empty or missing cell
                                // goes to the else branch.
                                float width = 0.0f;
                                if (row.TryGetData(LayerExcelRow.ColumnType.Width, ref widthString) && !String.IsNullOrEmpty(widthString))
                                {
                                    var str = notLayerChars.Match(widthString).Value;	// 末尾にある文字以外削除
                                    // A value that does not parse, or whose IndexOf in Widths
                                    // returns 0, is reported as an unknown width. Example: "0.5
                                    // mm" becomes "0.5", parses to 0.5f and is then looked up in
                                    // Widths.
                                    if (!float.TryParse(str, out width) || Widths.IndexOf(width) == 0)
                                    {
                                        Message.Information(string.Format("指定された太さは存在しません。({0}行目)", row.RowIndex), true);
                                        row.SetInValid();
                                    }
                                }
                                else
                                {
                                    Message.Information(string.Format("太さは空に設定できません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                }

                                // 太さ(単線)
                                widthSingleString = null;
                                // Single-line width is forbidden for electric purposes other than
                                // ElPipe and ElCablePipe, and required for all other purposes.
                                // Example: an electric rack purpose with a value is an error, and
                                // a pipe purpose with an empty cell is an error.
                                if (row.TryGetData(LayerExcelRow.ColumnType.WidthSingle, ref widthSingleString) && !String.IsNullOrEmpty(widthSingleString))
                                {
                                    if (purpose.IsElectric() && !purpose.IsElPipe() && !purpose.IsElCablePipe())
                                    {
                                        Message.Information(string.Format("用途が{0}のレイヤーに太さ(単線)は設定できません。({1}行目)", purpose.Name, row.RowIndex), true);
                                        row.SetInValid();
                                    }
                                }
                                else if (!purpose.IsElectric() || purpose.IsElPipe() || purpose.IsElCablePipe())
                                {
                                    Message.Information(string.Format("用途が{0}のレイヤーの太さ(単線)は空に設定できません。({1}行目)", purpose.Name, row.RowIndex), true);
                                    row.SetInValid();
                                }
                                // Parsed whenever a value was read, even if the row was just
                                // flagged for having one, so a forbidden and malformed value gives
                                // two messages.
                                float widthSingle = 0.0f;
                                if (!String.IsNullOrEmpty(widthSingleString))
                                {
                                    var str = notLayerChars.Match(widthSingleString).Value;
                                    if (!float.TryParse(str, out widthSingle) || Widths.IndexOf(widthSingle) == 0)
                                    {
                                        Message.Information(string.Format("指定された太さ(単線)は存在しません。({0}行目)", row.RowIndex), true);
                                        row.SetInValid();
                                    }
                                }

                                // 線種
                                patternName = null;
                                // An empty pattern is accepted; only a given name must be in
                                // existPatterns.
                                if (row.TryGetData(LayerExcelRow.ColumnType.Pattern, ref patternName) && !String.IsNullOrEmpty(patternName))
                                {
                                    if (!existPatterns.Contains(patternName))
                                    {
                                        Message.Information(string.Format("指定された線種は存在しません。({0}行目)", row.RowIndex), true);
                                        row.SetInValid();
                                    }
                                }

                                // 線種(単線)
                                patternSingleName = null;
                                // Same presence rules as the single-line width: forbidden for
                                // electric purposes other than ElPipe and ElCablePipe, required
                                // for the rest.
                                if (row.TryGetData(LayerExcelRow.ColumnType.PatternSingle, ref patternSingleName) && !String.IsNullOrEmpty(patternSingleName))
                                {
                                    if (purpose.IsElectric() && !purpose.IsElPipe() && !purpose.IsElCablePipe())
                                    {
                                        Message.Information(string.Format("用途が{0}のレイヤーに線種(単線)は設定できません。({1}行目)", purpose.Name, row.RowIndex), true);
                                        row.SetInValid();
                                    }
                                }
                                else if (!purpose.IsElectric() || purpose.IsElPipe() || purpose.IsElCablePipe())
                                {
                                    Message.Information(string.Format("用途が{0}のレイヤーの線種(単線)は空に設定できません。({1}行目)", purpose.Name, row.RowIndex), true);
                                    row.SetInValid();
                                }
                                // Existence is checked apart from the presence rule, so one cell
                                // can produce both messages.
                                if (!String.IsNullOrEmpty(patternSingleName) && !existPatterns.Contains(patternSingleName))
                                {
                                    Message.Information(string.Format("指定された線種(単線)は存在しません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                }
                            }
                            else
                            {
                                // 設備以外の分類の場合は用途、部材が空であることをチェック
                                purposeName = null;
                                // For the two non-設備 categories the purpose and material columns
                                // must be empty; any value is an error, and the row is still
                                // checked further.
                                if (row.TryGetData(LayerExcelRow.ColumnType.Purpose, ref purposeName) && !String.IsNullOrEmpty(purposeName))
                                {
                                    Message.Information(string.Format("設備以外の分類のレイヤーに用途は設定できません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                }
                                subsetName = null;
                                if (row.TryGetData(LayerExcelRow.ColumnType.PartsSubSet, ref subsetName) && !String.IsNullOrEmpty(subsetName))
                                {
                                    Message.Information(string.Format("設備以外の分類のレイヤーに材料は設定できません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                }


                                // 太さ
                                widthString = null;
                                float width = 0.0f;
                                // Width is required and parsed exactly as in the 設備 branch.
                                if (row.TryGetData(LayerExcelRow.ColumnType.Width, ref widthString) && !String.IsNullOrEmpty(widthString))
                                {
                                    var str = notLayerChars.Match(widthString).Value;	// 末尾にある文字以外削除
                                    if (!float.TryParse(str, out width) || Widths.IndexOf(width) == 0)
                                    {
                                        Message.Information(string.Format("指定された太さは存在しません。({0}行目)", row.RowIndex), true);
                                        row.SetInValid();
                                    }
                                }
                                else
                                {
                                    Message.Information(string.Format("太さは空に設定できません。({0}行目)", row.RowIndex), true);
                                    row.SetInValid();
                                }

                                // 太さ(単線)
                                widthSingleString = null;
                                // Single-line width and single-line pattern apply only to 設備
                                // layers, so any value here is an error; the message includes the
                                // category.
                                if (row.TryGetData(LayerExcelRow.ColumnType.WidthSingle, ref widthSingleString) && !String.IsNullOrEmpty(widthSingleString))
                                {
                                    Message.Information(string.Format("分類が{0}のレイヤーに太さ(単線)は設定できません。({1}行目)", categoryString, row.RowIndex), true);
                                    row.SetInValid();
                                }

                                // 線種
                                patternName = null;
                                // Only a given pattern name is checked, against the same set as in
                                // the 設備 branch.
                                if (row.TryGetData(LayerExcelRow.ColumnType.Pattern, ref patternName) && !String.IsNullOrEmpty(patternName))
                                {
                                    if (!existPatterns.Contains(patternName))
                                    {
                                        Message.Information(string.Format("指定された線種は存在しません。({0}行目)", row.RowIndex), true);
                                        row.SetInValid();
                                    }
                                }

                                // 線種(単線)
                                patternSingleName = null;
                                if (row.TryGetData(LayerExcelRow.ColumnType.PatternSingle, ref patternSingleName) && !String.IsNullOrEmpty(patternSingleName))
                                {
                                    Message.Information(string.Format("分類が{0}のレイヤーに線種(単線)は設定できません。({1}行目)", categoryString, row.RowIndex), true);
                                    row.SetInValid();
                                }
                            }
                        }
                        else
                        {
                            // Reached for a non-empty category that is not one of the three
                            // accepted strings.
                            Message.Information(string.Format("分類が不正です。({0}行目)", row.RowIndex), true);
                            row.SetInValid();
                        }

                    }
                    else
                    {
                        // Reached when the category cell is missing or empty; it gets the same
                        // message as an unknown value.
                        Message.Information(string.Format("分類が不正です。({0}行目)", row.RowIndex), true);
                        row.SetInValid();
                    }
                }
                else
                {
                    // Reached when the layer name cell is missing or empty; no other column of the
                    // row is checked.
                    Message.Information(string.Format("レイヤー名が不正です。({0}行目)", row.RowIndex), true);
                    row.SetInValid();
                }
            }
        }
        /// <summary>
        /// Returns true if text contains a carriage return or a line feed anywhere; the callers
        /// pass only non-empty strings.
        /// </summary>
        static bool HasNewLine(string text)
        {
            int pos = text.IndexOfAny(new char[] { '\r', '\n' });
            if (pos != -1)
                return true;
            return false;
        }
        #region イベント処理

        void ItemDoubleClick(Item item)
        {
        }

        #endregion

        #region レイヤーを編集

        /// <summary>
        /// 選択行のレイヤーを編集
        /// </summary>
        void EditSelectedLayer()
        {
            // Nothing happens when no editable layer is selected.
            List<LayerItem> items = GetSelectedLayerItems(true);         // 一括編集可能
            if (items.Count <= 0)
            {
                return;
            }

            // フォルダ選択状態を記憶(削除を行うとフォルダ選択が解除される)
            var folderNameList = new System.Collections.Specialized.StringCollection();
            var externalIDList = new HashSet<uint>();
            // Hidden rows are skipped so only visible selected folders are remembered; local
            // folders are recorded by name and external ones by ExternalID, the two keys
            // SetFolderSelections receives later.
            foreach (GridRow row in this.dataGridView.SelectedRows)
            {
                if (!row.Visible)
                    continue;

                var item = row.Tag as FolderItem;
                if (item != null)
                {
                    var folderExternalID = item.ExternalID;
                    if (folderExternalID == 0)
                        folderNameList.Add(item.Name);
                    else
                        externalIDList.Add(folderExternalID);
                }
            }

            // あまり正しい方法ではないが、先に情報量の多い外部ファイルのレイヤー情報を初期化しておく
            // 建築、設備では設定されていない項目があるので
            var externalID = items[0].ExternalID;
            ExternalItem externalItem = null;
            if (externalID != 0)
                if (externalItems != null)
                    if (externalItems.ContainsKey(externalID))
                        externalItem = externalItems[externalID];

            LayerSettingDialog dialog = new LayerSettingDialog();

            var activeMask = this.activeMask;
            // ViewportPrintDesign is set only when there is an active mask and IsViewMask accepts
            // it.
            if (activeMask != null && this.IsViewMask(activeMask))
            {
                dialog.ViewportPrintDesign = true;
            }

            // Colors and Widths come from this dialog in both cases; only patterns, materials and
            // purposes switch to the external file's lists below.
            dialog.Colors = this.Colors;
            dialog.Widths = this.Widths;									// 太さ
            dialog.PrintDesignColors = this.Colors;
            dialog.PrintDesignWidths = this.Widths;
            dialog.GroupNames = layerGroups.GetGroupNameList();				// レイヤーグループ名

            dialog.NonSearchColors = Colors;

            if (externalItem == null)
            {
                dialog.Patterns = Patterns;
                dialog.PrintDesignPatterns = Patterns;		// 線種
                dialog.PartsSubSetDic = PartsSubSetDic;
                dialog.Purposes = Purposes;
                dialog.SetPartsSubSetSorter(new PartsSubSet.TreeComboBoxSorter(PartsSubSetOrder));

                // 変更不可の名前を求める
                if (items.Count == 1)
                {
                    // 変更されるレイヤーと変更されない(外部ファイルではない)レイヤーもチェックする
                    var usedNames = new System.Collections.Specialized.StringCollection();
                    // Names are collected only for a single-layer edit; with several layers
                    // UsedNames is not set. Example: editing a layer of the current file collects
                    // every other layer with ExternalID 0 and an empty Filename.
                    foreach (var layer in this.layerItems)
                    {
                        // The edited layer is excluded so keeping its own name is not reported as
                        // taken.
                        if (layer != items[0] &&					// 対象外
                            layer.ExternalID == 0)					// ローカルファイルのレイヤー
                        {
                            if (String.IsNullOrEmpty(items[0].Filename))	// ローカルファイル
                            {
                                if (String.IsNullOrEmpty(layer.Filename))
                                    usedNames.Add(layer.Name);
                            }
                            else
                            {
                                // For a layer that belongs to another file, only layers with the
                                // same Filename are collected.
                                var filename = layer.Filename;
                                if (items[0].Filename == filename)
                                    usedNames.Add(layer.Name);
                            }
                        }
                    }
                    dialog.UsedNames = usedNames;
                }
            }
            else
            {
                // 外部ファイルの場合はその情報を使う
                dialog.Patterns = externalItem.Patterns;
                dialog.PrintDesignPatterns = externalItem.Patterns;		// 線種
                dialog.PartsSubSetDic = externalItem.PartsSubSetDic;		// 部材名
                dialog.Purposes = externalItem.Purposes;
                dialog.SetPartsSubSetSorter(new PartsSubSet.TreeComboBoxSorter(externalItem.PartsSubSetOrder));

                // 属性とサブセット情報と資産マスターリストを紐付けする
                // XML情報には設定されていない
                dialog.ChangeExternalLayerDialog();
            }
            // The external flag tells SetLayerSettingDialog which source the lists came from; the
            // same flag is passed to GetLayerSettingDialog so reading back matches filling in.
            SetLayerSettingDialog(dialog, items, externalItem != null);


            // On any result other than OK the layers, grid and selection are left unchanged.
            if (ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                GetLayerSettingDialog(dialog, items, externalItem != null);		// ダイアログのから設定を得る

                // The scroll position is saved before the re-sort, which can reorder rows, and is
                // restored only after folder selection is restored.
                int moveY = this.dataGridView.FirstDisplayedScrollingRowIndex;

                // Group names are refreshed before SortLayer so the sort works with the group
                // names as edited in the dialog.
                UpdateGroupNames();						// レイヤーグループ名を更新する
                SortLayer();							// 再ソート

                // Reselects the folders recorded before the dialog opened, using local names and
                // external IDs.
                SetFolderSelections(folderNameList, externalIDList);				// 選択状態を復元
                this.dataGridView.SetFirstDisplayedScrollingRowIndex(moveY);

                // 外部レイヤーはグループに属さないので、グループが展開していなければ表示されない問題を解決
                foreach (GridRow row in this.dataGridView.SelectedRows)
                {
                    // Each selected row holding a LayerItem gets its parent expanded so the row
                    // can be shown; folder rows fail the cast and are skipped.
                    var item = row.Tag as LayerItem;
                    if (item != null)
                        item.Parent.Expand = true;	// このグループを展開状態にする
                }
                // Visibility is recomputed after the expansions above so newly expanded groups
                // show their rows.
                UpdateDataGridHide(true);
                // In thumbnail mode the list view is only invalidated so it redraws with the new
                // settings.
                if (Thumbnail)
                {
                    this.listView.Invalidate();
                }
            }
        }

        #endregion
    }
}
