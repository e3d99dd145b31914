/*
 * Reads a layer list sheet back into the dialog and applies it to the layers.
 * GetLayerExcelRowsFromExcel maps header titles to column types and collects one LayerExcelRow per
 * data row. CreateOrEditLayers then walks those rows in sheet order and either edits a local layer
 * found by file and layer name, or adds a new local layer. The FindColorIndex, FindWidthIndex and
 * FindPatternIndex helpers turn cell text into the indices the layers store. For all of them, 0
 * means "not found", so an unmatched cell leaves the value unchanged.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using EF = ValleLia.Entities.Facility;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    // Reading back the layer list sheet that the Excel output writes (header on row 2 from
    // column 2, one layer a row below it).
    public partial class LayersSettingDialog
    {
        /// <summary>
        /// Header text, after Trim, is matched exactly against these keys; a header not listed here
        /// is ignored.
        /// </summary>
        static readonly Dictionary<string, LayerExcelRow.ColumnType> layerExcelColumnTitles = new Dictionary<string, LayerExcelRow.ColumnType>
        {
            { "グループ", LayerExcelRow.ColumnType.Group },
            { "ファイル名", LayerExcelRow.ColumnType.FileName },
            { "レイヤー名", LayerExcelRow.ColumnType.LayerName },
            { "分類", LayerExcelRow.ColumnType.Category },
            { "用途", LayerExcelRow.ColumnType.Purpose },
            { "材料", LayerExcelRow.ColumnType.PartsSubSet },
            { "色", LayerExcelRow.ColumnType.Color },
            { "太さ", LayerExcelRow.ColumnType.Width },
            { "太さ(単線)", LayerExcelRow.ColumnType.WidthSingle },
            { "線種", LayerExcelRow.ColumnType.Pattern },
            { "線種(単線)", LayerExcelRow.ColumnType.PatternSingle },
            { "ＣＧ色", LayerExcelRow.ColumnType.CGColor },
            { "非検索時の色", LayerExcelRow.ColumnType.NonSearchColor },
            { "レイヤーが非検索でも座標指定できるようにする", LayerExcelRow.ColumnType.NonSearch },
            { "新しくレイアウトを作成したとき､レイヤーを非表示にする", LayerExcelRow.ColumnType.NonIndication },
        };

        // Rows are read until the first row with every known column empty. A second row with the
        // same file and layer name is reported and left out. RowIndex is the sheet's row number.
        LayerExcelRows GetLayerExcelRowsFromExcel(IWorksheet worksheet)
        {
            LayerExcelRows rows = new LayerExcelRows();
            if (worksheet == null)
            {
                return rows;
            }
            // SpreadsheetGear's Cells is indexed from zero, so headerRow 1 and firstColumn 1 are
            // the sheet's row 2 and column 2.
            IRange cells = worksheet.Cells;
            const int headerRow = 1;
            const int firstColumn = 1;
            Dictionary<int, LayerExcelRow.ColumnType> columns = new Dictionary<int, LayerExcelRow.ColumnType>();
            // The header scan stops at the first empty title. If two headers map to the same type,
            // the leftmost one is used.
            for (int column = firstColumn; ; column++)
            {
                string title = cells[headerRow, column].Text;
                if (string.IsNullOrEmpty(title))
                {
                    break;
                }
                LayerExcelRow.ColumnType type;
                if (layerExcelColumnTitles.TryGetValue(title.Trim(), out type) && !columns.ContainsValue(type))
                {
                    columns[column] = type;
                }
            }
            // Without a layer name column no row could name a layer, so nothing is read.
            if (!columns.ContainsValue(LayerExcelRow.ColumnType.LayerName))
            {
                return rows;
            }
            for (int row = headerRow + 1; ; row++)
            {
                // row is zero-based, so row + 1 is the number shown in the sheet. The first data
                // row, index 2, becomes RowIndex 3.
                LayerExcelRow excelRow = new LayerExcelRow(row + 1);
                bool empty = true;
                foreach (KeyValuePair<int, LayerExcelRow.ColumnType> column in columns)
                {
                    string text = cells[row, column.Key].Text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        empty = false;
                    }
                    // Every mapped column gets an entry, even an empty one, so TryGetData later
                    // finds the column and sees empty text.
                    excelRow.AddData(column.Value, text ?? "");
                }
                if (empty)
                {
                    break;
                }
                if (!rows.TryAdd(excelRow))
                {
                    Message.Information(string.Format("{0}行目: 同じファイル名とレイヤー名の行があるため読み込みません。", row + 1), true);
                }
            }
            return rows;
        }

        /// <summary>
        /// Searches indices 1 to count inclusive and returns the first index whose name equals
        /// name. Returns 0 when none matches, which callers read as "leave unchanged". A null name
        /// from nameOf never matches the non-empty names the callers pass.
        /// </summary>
        static short FindByName(int count, Func<int, string> nameOf, string name)
        {
            for (int i = 1; i <= count; i++)
            {
                if (nameOf(i) == name)
                {
                    return (short)i;
                }
            }
            return 0;
        }

        // Applies the rows PreValidate left valid: a row naming a layer of the drawing edits it,
        // any other row (without a file name) creates a local layer. Empty cells leave a value as
        // it is.
        void CreateOrEditLayers(LayerExcelRows sourceLayers)
        {
            // Only local layers (ExternalID 0) can be matched, so a row naming an external
            // reference layer is never applied.
            Dictionary<LayerFileNameAndName, LayerItem> existing = new Dictionary<LayerFileNameAndName, LayerItem>();
            foreach (LayerItem layer in layerItems)
            {
                if (layer.ExternalID == 0)
                {
                    existing[LayerFileNameAndName.Create(layer.Filename, layer.Name)] = layer;
                }
            }
            // When two purposes share a name, the first one in PurposesDic wins. Subsets below are
            // keyed the same way by their subset key.
            Dictionary<string, EF.Purpose> purposes = new Dictionary<string, EF.Purpose>();
            foreach (EF.Purpose purpose in PurposesDic.Values)
            {
                if (!purposes.ContainsKey(purpose.Name))
                {
                    purposes[purpose.Name] = purpose;
                }
            }
            Dictionary<string, EF.PartsSubSet> subSets = new Dictionary<string, EF.PartsSubSet>();
            foreach (EF.PartsSubSet subSet in PartsSubSetDic.Values)
            {
                if (!subSets.ContainsKey(subSet.GetSubsetKey()))
                {
                    subSets[subSet.GetSubsetKey()] = subSet;
                }
            }
            // Captures the first run of digits and dots in a width cell. For example, "0.35mm"
            // gives "0.35".
            System.Text.RegularExpressions.Regex number = new System.Text.RegularExpressions.Regex(@"[\d.]+");
            List<LayerExcelRow> rows = new List<LayerExcelRow>();
            foreach (LayerExcelRow row in sourceLayers)
            {
                rows.Add(row);
            }
            // The rows are sorted by sheet row, so new layers are created in the order they appear
            // in the sheet.
            rows.Sort((a, b) => a.RowIndex.CompareTo(b.RowIndex));
            foreach (LayerExcelRow row in rows)
            {
                string layerName = row.GetData(LayerExcelRow.ColumnType.LayerName);
                if (row.IsInValid || string.IsNullOrEmpty(layerName))
                {
                    continue;
                }
                string filename = row.GetData(LayerExcelRow.ColumnType.FileName);
                LayerItem layerItem;
                if (!existing.TryGetValue(LayerFileNameAndName.Create(filename, layerName), out layerItem))
                {
                    // A row with a file name that matches no layer is skipped, because only layers
                    // without a file name can be created.
                    if (!string.IsNullOrEmpty(filename))
                    {
                        continue;
                    }
                    string categoryText = row.GetData(LayerExcelRow.ColumnType.Category);
                    // Any other category text, including an empty cell, gives General.
                    ValleLia.Drawing.Layer.LayerCategory category = categoryText == "建築" ? ValleLia.Drawing.Layer.LayerCategory.Architecture
                        : categoryText == "設備" ? ValleLia.Drawing.Layer.LayerCategory.Facility : ValleLia.Drawing.Layer.LayerCategory.General;
                    ValleLia.Drawing.Layer defaults = new ValleLia.Drawing.Layer();
                    // Runs before GetLayerID takes the ID for the new layer name.
                    UpdateEntities();
                    uint id = Command.GetLayerID(layerName);
                    layerItem = AddLayerItem(0, id, layerName, defaults.PenColor, defaults.PenWidth, defaults.PenPattern, defaults.SinglePenWidth,
                        defaults.SinglePenPattern, 0u, 0u, 0u, NotGroupName, 0, category, "", defaults.SearchPoint, defaults.HideOfCreateLayout,
                        defaults.UseNotSearchColor, defaults.NotSearchColor);
                    layerItem.New = true;
                    layerItems.Add(layerItem);
                    // Registered under the new item's own file name, so the lookup also knows the
                    // new layer.
                    existing[LayerFileNameAndName.Create(layerItem.Filename, layerName)] = layerItem;
                }
                string text = null;
                if (row.TryGetData(LayerExcelRow.ColumnType.Group, ref text) && !string.IsNullOrEmpty(text))
                {
                    layerItem.GroupName = text;
                }
                if (row.TryGetData(LayerExcelRow.ColumnType.Purpose, ref text) && !string.IsNullOrEmpty(text) && purposes.ContainsKey(text))
                {
                    layerItem.PurposeID = purposes[text].ID;
                    // PurposeIndex is the 1-based position in Purposes, or -1 if the ID is not
                    // listed. For example, a purpose at Purposes[2] gets 3.
                    layerItem.PurposeIndex = -1;
                    for (int i = 0; i < Purposes.Count; i++)
                    {
                        if (Purposes[i].ID == layerItem.PurposeID)
                        {
                            layerItem.PurposeIndex = i + 1;
                            break;
                        }
                    }
                }
                if (row.TryGetData(LayerExcelRow.ColumnType.PartsSubSet, ref text) && !string.IsNullOrEmpty(text) && subSets.ContainsKey(text))
                {
                    layerItem.PartsSubSetID = subSets[text].ID;
                    // The subset is matched by its subset key, but its position is looked up by
                    // Name in PartsSubSetOrder. Without an order the position is -1.
                    layerItem.PartsSubSetIndex = PartsSubSetOrder != null ? PartsSubSetOrder.IndexOf(subSets[text].Name) : -1;
                }
                // Each index below is applied only when it is nonzero, so empty or unknown text
                // keeps the current value.
                short index = FindColorIndex(row.GetData(LayerExcelRow.ColumnType.Color));
                if (index != 0)
                {
                    layerItem.PenColor = index;
                }
                index = FindWidthIndex(row.GetData(LayerExcelRow.ColumnType.Width), number);
                if (index != 0)
                {
                    layerItem.PenWidth = index;
                }
                index = FindWidthIndex(row.GetData(LayerExcelRow.ColumnType.WidthSingle), number);
                if (index != 0)
                {
                    layerItem.SinglePenWidth = index;
                }
                index = FindPatternIndex(row.GetData(LayerExcelRow.ColumnType.Pattern));
                if (index != 0)
                {
                    layerItem.PenPattern = index;
                }
                index = FindPatternIndex(row.GetData(LayerExcelRow.ColumnType.PatternSingle));
                if (index != 0)
                {
                    layerItem.SinglePenPattern = index;
                }
                // Only this exact text changes CGColor, resetting it to 0. Other text leaves it as
                // it is.
                if (row.GetData(LayerExcelRow.ColumnType.CGColor) == "レイヤー色")
                {
                    layerItem.CGColor = 0u;
                }
                // Unlike the other columns, an empty cell here still counts: it turns
                // UseNotSearchColor off and keeps NotSearchColor.
                if (row.TryGetData(LayerExcelRow.ColumnType.NonSearchColor, ref text))
                {
                    index = FindColorIndex(text);
                    layerItem.UseNotSearchColor = index != 0;
                    if (index != 0)
                    {
                        layerItem.NotSearchColor = index;
                    }
                }
                if (row.TryGetData(LayerExcelRow.ColumnType.NonSearch, ref text) && !string.IsNullOrEmpty(text))
                {
                    // Any non-empty text other than the exact yes value sets the flag to false;
                    // the same holds for the next column.
                    layerItem.SearchPoint = text == "はい";
                }
                if (row.TryGetData(LayerExcelRow.ColumnType.NonIndication, ref text) && !string.IsNullOrEmpty(text))
                {
                    layerItem.HideOfCreateLayout = text == "はい";
                }
                // Runs for edited and new layers alike, so a category set on creation also sets
                // the division.
                UpdateDivision(layerItem);
            }
        }

        short FindColorIndex(string name)
        {
            // Disabled color indices yield a null name and are never matched.
            return string.IsNullOrEmpty(name) ? (short)0 : FindByName(Colors.Count, i => Colors.IsEnableIndex(i) ? Colors[i].Name : null, name);
        }

        // A width is written by its name; the number in it is matched when the name is not.
        short FindWidthIndex(string text, System.Text.RegularExpressions.Regex number)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            short index = FindByName(Widths.Count, i => Widths[i].Name, text);
            float width;
            // If the text names no width, the number in it is matched against the width values.
            // Text like "1.2.3" does not parse, and the index stays 0.
            if (index == 0 && float.TryParse(number.Match(text).Value, out width))
            {
                index = (short)Widths.IndexOf(width);
            }
            return index;
        }

        short FindPatternIndex(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            // The built-in patterns are looked up at indices 1 to 29, skipping empty slots. Only
            // when none matches are custom patterns searched, and the custom item's ID is
            // returned.
            short index = FindByName(29, i => Patterns[i] != null ? Patterns[i].Name : null, name);
            if (index == 0)
            {
                foreach (ValleLia.Tools.CustomPatterns.Item item in Patterns.CustomPatterns.Values)
                {
                    if (item.Name == name)
                    {
                        return item.ID;
                    }
                }
            }
            return index;
        }
    }
}
