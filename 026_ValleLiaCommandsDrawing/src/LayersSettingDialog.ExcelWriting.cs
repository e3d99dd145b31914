/*
 * Builds and reads the layer-list workbook for the layer settings dialog with SpreadsheetGear.
 * GetLayerListText turns each named layer into a row of display strings, and
 * GetLayerListTextWithWriteCellData adds borders and readable text colours to those rows.
 * WriteOneLine and the WriteWorksheetCell overloads write the rows as text cells, and can register
 * workbook names and apply borders through ApplyBorder. AddDataValidation and
 * AddConditionalFormattingToColorColumn then add dropdown lists and colour highlighting to the
 * written columns. ImportLayersFromExcel goes the other way: it reads the "レイヤー一覧" sheet back into
 * layers and refreshes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using static ValleLia.Commands.Drawing.LayersSettingDialog;
using Color = System.Drawing.Color;
using Message = ValleLia.Application.Message;
using ValidationType = SpreadsheetGear.ValidationType;

namespace ValleLia.Commands.Drawing
{
    public partial class LayersSettingDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Adds list dropdowns to each known column whose title appears in columnTitles and skips
        /// titles that are absent. startColumnIndex is the one-based sheet column of the first
        /// title, so title position plus startColumnIndex - 1 gives SpreadsheetGear's zero-based
        /// column. For example, a title at list position 2 with startColumnIndex 1 maps to
        /// zero-based column 2, which is sheet column C. Returns false if any validation call
        /// throws; validations already added before the throw stay on the sheet.
        /// </summary>
        private bool AddDataValidation(IWorksheet targetWorkSheet, List<string> columnTitles, int startRowIndex, int lastRowIndex, int startColumnIndex)
        {
            try
            {
                var columnIndex = columnTitles.IndexOf("グループ");

                if (columnIndex != -1)
                {
                    columnIndex = columnIndex + (startColumnIndex - 1);
                    // The range runs 99 rows past lastRowIndex, so rows typed in under the written
                    // data within that span also get the dropdown.
                    var range = targetWorkSheet.Cells[startRowIndex, columnIndex, lastRowIndex + 99, columnIndex];
                    var validation = range.Validation;
                    // The list source is the workbook-level name GroupList. WriteWorksheetCell is
                    // the method in this class that registers such names, and the reference only
                    // resolves if the name exists in the workbook.
                    validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, "=GroupList", null);
                    // With error alerts off, a group that is not in the list can still be typed
                    // into the cell.
                    validation.ShowError = false;
                }

                string[] categorysName = new string[] { "汎用", "設備", "建築" };



                columnIndex = columnTitles.IndexOf("分類");

                if (columnIndex != -1)
                {
                    columnIndex = columnIndex + (startColumnIndex - 1);
                    var range = targetWorkSheet.Cells[startRowIndex, columnIndex, lastRowIndex + 99, columnIndex];
                    // Inline lists are given as one comma-joined string rather than a named range,
                    // so the three category words become the only dropdown choices.
                    range.Validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, String.Join(",", categorysName), null);
                }


                columnIndex = columnTitles.IndexOf("用途");

                if (columnIndex != -1)
                {
                    columnIndex = columnIndex + (startColumnIndex - 1);
                    var range = targetWorkSheet.Cells[startRowIndex, columnIndex, lastRowIndex + 99, columnIndex];
                    range.Validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, "=PurposeList", null);

                }

                columnIndex = columnTitles.IndexOf("材料");

                if (columnIndex != -1)
                {
                    columnIndex = columnIndex + (startColumnIndex - 1);
                    var range = targetWorkSheet.Cells[startRowIndex, columnIndex, lastRowIndex + 99, columnIndex];
                    range.Validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, "=PartsSubSetList", null);
                }

                // The width and single-line width columns share the WidthList source, so both are
                // gathered first and handled in one loop. The line-type and colour pairs below
                // follow the same pattern.
                var columnIndexs = new List<int>();
                if (columnTitles.IndexOf("太さ") != -1) columnIndexs.Add(columnTitles.IndexOf("太さ") + startColumnIndex - 1);
                if (columnTitles.IndexOf("太さ(単線)") != -1) columnIndexs.Add(columnTitles.IndexOf("太さ(単線)") + startColumnIndex - 1);

                foreach (var colNo in columnIndexs)
                {
                    var range = targetWorkSheet.Cells[startRowIndex, colNo, lastRowIndex + 99, colNo];
                    range.Validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, "=WidthList", null);
                }

                columnIndexs = new List<int>();
                if (columnTitles.IndexOf("線種") != -1) columnIndexs.Add(columnTitles.IndexOf("線種") + startColumnIndex - 1);
                if (columnTitles.IndexOf("線種(単線)") != -1) columnIndexs.Add(columnTitles.IndexOf("線種(単線)") + startColumnIndex - 1);
                foreach (var colNo in columnIndexs)
                {
                    var range = targetWorkSheet.Cells[startRowIndex, colNo, lastRowIndex + 99, colNo];
                    range.Validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, "=PatternList", null);
                }

                columnIndexs = new List<int>();
                if (columnTitles.IndexOf("色") != -1) columnIndexs.Add(columnTitles.IndexOf("色") + startColumnIndex - 1);
                if (columnTitles.IndexOf("非検索時の色") != -1) columnIndexs.Add(columnTitles.IndexOf("非検索時の色") + startColumnIndex - 1);

                foreach (var colNo in columnIndexs)
                {
                    var range = targetWorkSheet.Cells[startRowIndex, colNo, lastRowIndex + 99, colNo];
                    range.Validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, "=ColorList", null);
                }

                columnIndex = columnTitles.IndexOf("ＣＧ色");

                if (columnIndex != -1)
                {
                    columnIndex = columnIndex + (startColumnIndex - 1);
                    var range = targetWorkSheet.Cells[startRowIndex, columnIndex, lastRowIndex + 99, columnIndex];
                    var validation = range.Validation;
                    validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, "=CGColorList", null);
                    // Like the group column, the CG colour column accepts values outside
                    // CGColorList without an error alert.
                    validation.ShowError = false;
                }

                // These are the same yes/no strings that GetLayerListText writes for the two
                // boolean layer settings, so exported values match the dropdown choices.
                var selectableColumns = new string[] { "はい", "いいえ" };

                columnIndexs = new List<int>();
                if (columnTitles.IndexOf("レイヤーが非検索でも座標指定できるようにする") != -1)
                    columnIndexs.Add(columnTitles.IndexOf("レイヤーが非検索でも座標指定できるようにする") + startColumnIndex - 1);
                if (columnTitles.IndexOf("新しくレイアウトを作成したとき､レイヤーを非表示にする") != -1)
                    columnIndexs.Add(columnTitles.IndexOf("新しくレイアウトを作成したとき､レイヤーを非表示にする") + startColumnIndex - 1);
                foreach (var colNo in columnIndexs)
                {
                    var range = targetWorkSheet.Cells[startRowIndex, colNo, lastRowIndex + 99, colNo];
                    range.Validation.Add(ValidationType.List, ValidationAlertStyle.Information, ValidationOperator.Between, String.Join(",", selectableColumns), null);
                }
            }
            catch (Exception) { return false; }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Adds a "contains text" fill rule per colour to each listed column. Here
        /// colorsColumnNumbers are one-based column numbers, while the
        /// GetLayerListTextWithWriteCellData list holds zero-based ones. A null list adds nothing
        /// and the method still returns true.
        /// </summary>
        private bool AddConditionalFormattingToColorColumn(IWorksheet targetWorkSheet, List<int> colorsColumnNumbers, int lastRow)
        {
            if (colorsColumnNumbers != null)
            {
                List<Tuple<string, SpreadsheetGear.Color>> colors = new List<Tuple<string, SpreadsheetGear.Color>>();
                List<string> checklistFlg = new List<string>();
                // Colors is indexed from 1 to Count, so the loop walks down from Count to 1. For
                // Count 3, rules are built for "3" and colour 3's name, then "2", and so on.
                var colorIndex = Colors.Count;
                if (colorIndex >= 1)
                {
                    do
                    {
                        var Color = SpreadsheetGear.Color.FromArgb(Colors[colorIndex].Color.ToArgb());
                        colors.Add(new Tuple<string, SpreadsheetGear.Color>(colorIndex.ToString(), Color));
                        checklistFlg.Add(colorIndex.ToString());
                        // A colour's name is added only when that exact text is not already a key
                        // in the list, so a name equal to an earlier number or name gets no second
                        // rule.
                        if (!checklistFlg.Contains(Colors[colorIndex].Name))
                        {
                            var Color2 = SpreadsheetGear.Color.FromArgb(Colors[colorIndex].Color.ToArgb());
                            colors.Add(new Tuple<string, SpreadsheetGear.Color>(Colors[colorIndex].Name, Color2));
                            checklistFlg.Add(Colors[colorIndex].Name);
                        }
                        colorIndex--;
                    }
                    while (colorIndex >= 1);
                }

                foreach (var columnIndex in colorsColumnNumbers)
                {
                    // The one-based column is converted to zero-based. Zero-based rows 2 through
                    // lastRow - 1 are sheet rows 3 through lastRow.
                    var newColumnIndex = columnIndex - 1;
                    var fc = targetWorkSheet.Cells[2, newColumnIndex, lastRow - 1, newColumnIndex].FormatConditions;
                    foreach (var color in colors)
                    {
                        // Each rule matches any cell whose text contains Item1 and fills it with
                        // that colour. This supplies the coloured backgrounds that the data rows
                        // leave transparent.
                        var formatter = fc.Add(FormatConditionType.TextString, ContainsOperator.ContainsText, color.Item1);
                        var newColor = color.Item2;
                        formatter.Interior.Color = newColor;
                    }
                }
            }

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Returns the sheet whose name equals workSheetName exactly (an ordinal, case-sensitive
        /// comparison). Otherwise it adds a new sheet with that name. Invalid arguments and a null
        /// Worksheets collection throw instead of returning null.
        /// </summary>
        private IWorksheet GetOrCreateWorkSheet(IWorkbook targetWorkBook, string workSheetName)
        {
            if (targetWorkBook == null)
                throw new ArgumentNullException("targetWorkBookがnullです");

            if (string.IsNullOrEmpty(workSheetName))
                throw new ArgumentException("workSheetNameが不正です");

            var workSheets = targetWorkBook.Worksheets;

            if (workSheets == null)
                throw new AggregateException("workSheetsの取得に失敗しました");

            foreach (IWorksheet ws in workSheets)
            {
                if (ws.Name == workSheetName)
                {
                    GC.KeepAlive(this);
                    return ws;
                }
            }
            // The sheet is only created and named after the scan finds no match, so calling this
            // twice with the same name returns the same sheet.
            var newWs = workSheets.Add();
            newWs.Name = workSheetName;
            GC.KeepAlive(this);
            return newWs;
        }
        /// <summary>
        /// Writes one row of styled cells starting at one-based startCol on one-based startRow. The
        /// guard is true only when the list is non-empty, so an empty list writes nothing and
        /// returns true.
        /// </summary>
        private bool WriteOneLine(IWorksheet targetWorksheet, List<WriteCellData> writeTextsAndBorderStyle, int startRow, int startCol)
        {
            int currentColumn = startCol;
            int indexOffset;
            int lastColumn;

            if (startCol < writeTextsAndBorderStyle.Count + startCol)
            {
                // Because indexOffset is -startCol, indexOffset + currentColumn is the zero-based list index. For
                // example, startCol 3 reads item 0 into column 3 and item 1 into column 4.
                indexOffset = -startCol;
                do
                {
                    // Stops at the first cell that fails to write and returns false. Cells already
                    // written to the left stay on the sheet.
                    bool writeNG = WriteWorksheetCell(targetWorksheet, startRow, currentColumn, writeTextsAndBorderStyle[indexOffset + currentColumn]) == false;
                    if (writeNG) { return false; }
                    // The checked addition throws OverflowException instead of wrapping if the
                    // column number passes int.MaxValue.
                    currentColumn = checked(currentColumn + 1);
                    lastColumn = writeTextsAndBorderStyle.Count + startCol - 1;

                }
                while (currentColumn <= lastColumn);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Writes plain strings in the same way as the WriteCellData overload. Each cell goes
        /// through the short WriteWorksheetCell overload, which uses a transparent background,
        /// black text, no name and no border.
        /// </summary>
        private bool WriteOneLine(IWorksheet targetWorksheet, List<string> writeTexts, SpreadsheetGear.Color color, int startRow, int startCol)
        {
            int currentColumn = startCol;
            int indexOffset;
            int lastColumn;

            if (startCol < writeTexts.Count + startCol)
            {
                indexOffset = -startCol;
                do
                {
                    bool writeNG = WriteWorksheetCell(targetWorksheet, startRow, currentColumn, writeTexts[indexOffset + currentColumn]) == false;
                    if (writeNG) { return false; }
                    currentColumn = checked(currentColumn + 1);
                    lastColumn = writeTexts.Count + startCol - 1;

                }
                while (currentColumn <= lastColumn);
            }

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Writes one text cell at one-based row and column, and rejects anything below 1. If name
        /// is given, it also registers a workbook name pointing at the cell. The border is applied
        /// last, and its result becomes the return value.
        /// </summary>
        private bool WriteWorksheetCell(IWorksheet workSheet, int row, int column, string value, string name, SpreadsheetGear.Color backgroundColor, SpreadsheetGear.Color textColor, CellStyle borderStyle)
        {
            if (row < 1 || column < 1)
                return false;

            IRange range = workSheet.Cells;
            if (range == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            try
            {
                INames names = null;
                // Converts the one-based position to SpreadsheetGear's zero-based cell indexer.
                range = range[row - 1, column - 1];

                if (range == null)
                    return false;

                // The workbook's Names collection is fetched before the value is written, so a
                // null collection returns false without touching the cell.
                if (!string.IsNullOrEmpty(name))
                {
                    names = workSheet.Workbook.Names;
                    if (names == null)
                        return false;
                }
                // The "@" text format keeps values such as "01" or "1" as typed text instead of
                // converting them to numbers.
                range.NumberFormat = "@";
                range.Value = value;
                if (names != null)
                {
                    // The sheet name is wrapped in quotes so that sheet names with spaces or
                    // non-ASCII characters still form a valid reference, for example
                    // ='レイヤー一覧'!$C$4.
                    names.Add(name, "=" + "'" + workSheet.Name + "'!" + range.Address);
                }
                
                range.Interior.Color = backgroundColor;
                range.Font.Color = textColor;
            }
            catch (Exception) { return false; }
            // The border is applied outside the try block. A failed border makes the method return
            // false even though the value and colours are already written.
            if (borderStyle != null) { GC.KeepAlive(this); return ApplyBorder(workSheet, new BorderStyleTarget(row, column, borderStyle)); }

            return true;
        }
        private bool WriteWorksheetCell(IWorksheet workSheet, int row, int column, string value, CellStyle borderStyle)
        {
            return WriteWorksheetCell(workSheet, row, column, value, null, SpreadsheetGear.Colors.Transparent, SpreadsheetGear.Colors.Black, borderStyle);
        }

        private bool WriteWorksheetCell(IWorksheet workSheet, int row, int column, WriteCellData data)
        {
            return WriteWorksheetCell(workSheet, row, column, data.Value, data.Name, data.BackGroundColor, data.TextColor, data.Style);
        }

        private bool WriteWorksheetCell(IWorksheet workSheet, int row, int column, string value)
        {
            return WriteWorksheetCell(workSheet, row, column, value, null);
        }
      
        /// <summary>
        /// Sets one edge of one cell. applyRowIndex and applyColumnIndex are one-based and are
        /// shifted to zero-based here. Any exception returns false, and properties set before it
        /// stay applied.
        /// </summary>
        private bool ApplyBorder(IWorksheet targetWorksheet, int applyRowIndex, int applyColumnIndex, BordersIndex borderIndex, LineStyle lineStyle, BorderWeight borderWeight, SpreadsheetGear.Color color)
        {

            try
            {
                IBorder border = targetWorksheet.Cells[applyRowIndex - 1, applyColumnIndex - 1].Borders[borderIndex];


                border.LineStyle = lineStyle;
                border.Weight = borderWeight;
                border.Color = color;
            }
            catch (Exception) { return false; }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Wraps the single target in a one-item list so that the list-based ApplyBorders does all
        /// the work. A null target returns false.
        /// </summary>
        private bool ApplyBorder(IWorksheet targetWorksheet, BorderStyleTarget borderStyle)
        {
            if (borderStyle == null)
                return false;

            var borderStyleList = new List<BorderStyleTarget>();
            borderStyleList.Add(borderStyle);
            GC.KeepAlive(this);
            return ApplyBorders(targetWorksheet, borderStyleList);

        }
        /// <summary>
        /// Produces one string row per layer in the export column order: group, file, name,
        /// category, purpose, parts subset, colour, width, single width, line type, single line
        /// type, CG colour, non-search colour, search point and hide-on-new-layout. Unset or
        /// invalid values become "".
        /// </summary>
        private List<List<string>> GetLayerListText(List<LayerItem> layerList)
        {
            var resultWrap = new List<List<string>>();
            foreach (var layer in layerList)
            {

                var writeRow = new List<string>();
                Purpose purpose = null;
                // Purpose stays null when the ID is unknown. Purpose, single width and single line
                // type then all export as blank.
                if (PurposesDic.ContainsKey(layer.PurposeID)) { purpose = PurposesDic[layer.PurposeID]; }
                writeRow.Add(!string.IsNullOrEmpty(layer.GroupName) ? layer.GroupName : "");
                writeRow.Add(!string.IsNullOrEmpty(layer.Filename) ? layer.Filename : "");

                // Layers with an empty name are skipped entirely, so the group and file values
                // already added to writeRow are discarded and the output can have fewer rows than
                // layerList.
                if (!string.IsNullOrEmpty(layer.Name))
                {
                    writeRow.Add(layer.Name);
                    writeRow.Add(!string.IsNullOrEmpty(layer.CategoryString) ? layer.CategoryString : "");
                    writeRow.Add(purpose != null ? purpose.Name : "");
                    if (PartsSubSetDic != null && PartsSubSetDic.ContainsKey(layer.PartsSubSetID))
                    {
                        writeRow.Add(PartsSubSetDic[layer.PartsSubSetID].GetSubsetKey());
                    }
                    else { writeRow.Add(""); }
                    var color = layer.PenColor;
                    if (Colors.IsEnableIndex(color)) { writeRow.Add((Colors[color]).Name); }
                    else { writeRow.Add(""); }
                    var width = layer.PenWidth;
                    if (Widths.IsEnableIndex(width)) { writeRow.Add((Widths[width]).Name); }
                    else { writeRow.Add(""); }

                    // Single-line width and line type are exported only for non-electric purposes,
                    // or for the electric pipe and cable-pipe purposes. Other electric purposes
                    // export a blank cell to keep the column positions.
                    if (purpose != null && (!purpose.IsElectric() || purpose.IsElPipe() || purpose.IsElCablePipe()))
                    {
                        var singleWidth = layer.SinglePenWidth;
                        if (Widths.IsEnableIndex(singleWidth)) { writeRow.Add((Widths[singleWidth]).Name); }
                        else { writeRow.Add(""); }
                    }
                    else { writeRow.Add(""); }
                    var pattern = layer.PenPattern;
                    if (Patterns.Contains(pattern)) { writeRow.Add((Patterns[pattern]).Name); }
                    else { writeRow.Add(""); }
                    if (purpose != null && (!purpose.IsElectric() || purpose.IsElPipe() || purpose.IsElCablePipe()))
                    {
                        var singlePattern = layer.SinglePenPattern;
                        if (Patterns.Contains(singlePattern)) { writeRow.Add((Patterns[singlePattern]).Name); }
                        else { writeRow.Add(""); }
                    }
                    else { writeRow.Add(""); }
                    string cgColor = null;
                    uint holdCG = layer.CGColor;
                    // A CG colour of 0 is written as a fixed label instead of being looked up. Any
                    // other value is looked up in Application.RGBColorNames.
                    if (holdCG == 0u) { cgColor = cgColor + "レイヤー色"; } else { cgColor = cgColor + (Application.RGBColorNames[holdCG]); }
                    writeRow.Add(cgColor);

                    var notSearchColor = layer.NotSearchColor;
                    // When the non-search colour is on but its index is not valid, the row falls
                    // back to the name of StaticSettings.NonSearchColor. When the feature is off,
                    // the cell is blank.
                    if (layer.UseNotSearchColor)
                    {
                        if (Colors.IsEnableIndex(notSearchColor)) { writeRow.Add((Colors[notSearchColor]).Name); }
                        else
                        {
                            var colorNum = StaticSettings.NonSearchColor;
                            writeRow.Add((Colors[colorNum]).Name);
                        }


                    }
                    else { writeRow.Add(""); }
                    var searchPoint = layer.SearchPoint ? "はい" : "いいえ";
                    writeRow.Add(searchPoint);

                    var hide = layer.HideOfCreateLayout ? "はい" : "いいえ";
                    writeRow.Add(hide);

                    resultWrap.Add(writeRow);
                }
            }
            GC.KeepAlive(this);
            return resultWrap;
        }
        /// <summary>
        /// Wraps each text cell in WriteCellData with borders and a text colour. Column numbers in
        /// colorColomnNumber are zero-based positions within the row.
        /// </summary>
        private List<List<WriteCellData>> GetLayerListTextWithWriteCellData(List<List<string>> layerListText, List<int> colorColomnNumber)
        {
            List<List<WriteCellData>> results = new List<List<WriteCellData>>();

            BorderStyle drawingToListBold = new BorderStyle(LineStyle.Continuous, BorderWeight.Medium, SpreadsheetGear.Colors.Black);
            BorderStyle lastFileBold = new BorderStyle(LineStyle.Continuous, BorderWeight.Thick, SpreadsheetGear.Colors.Black);

            // Inner cells use medium borders. Outer edges use the thick style, so the written
            // table gets a heavier outline.
            CellStyle normalStyle = new CellStyle(null, drawingToListBold, drawingToListBold, drawingToListBold);
            var colorCodeDic = GetColorCodeDictionary();

            for (int rowCount = 0; rowCount < layerListText.Count; rowCount++)
            {
                List<WriteCellData> oneRowDatas = new List<WriteCellData>();
                for (int colCount = 0; colCount < layerListText[rowCount].Count; colCount++)
                {
                    var text = layerListText[rowCount][colCount];

                    CellStyle sellStyle;
                    // The first column passes the thick style as the third side argument, and the
                    // last column passes it as the fourth. In a one-column row only the
                    // first-column branch runs.
                    if (colCount == 0)
                        sellStyle = CellStyle.Create(null, drawingToListBold, lastFileBold, drawingToListBold);

                    else if (colCount == layerListText[rowCount].Count - 1)
                        sellStyle = CellStyle.Create(null, drawingToListBold, drawingToListBold, lastFileBold);
                    else
                        sellStyle = normalStyle.Clone();

                    // Inner cells get a clone of normalStyle, so setting Bottom on the last row
                    // does not change the shared normalStyle used by earlier rows.
                    if (rowCount == layerListText.Count - 1) sellStyle.Bottom = lastFileBold;

                    var textColor = Color.Black;
                    
                    // In colour columns the text colour is chosen for contrast against the named
                    // colour, because conditional formatting fills those cells with it. Text that
                    // matches no colour stays black.
                    if (colorColomnNumber.Contains(colCount))
                    {
                        var nextColor = GetColorFromText(text, colorCodeDic);
                        if (!nextColor.IsEmpty)
                        {
                            textColor = ColorUtils.GetReadableTextColor(nextColor);
                        }
                    }
                    SpreadsheetGear.Color spreadSheetColor = SpreadsheetGear.Color.FromArgb(textColor.ToArgb());

                    oneRowDatas.Add(WriteCellData.Create(text, null, SpreadsheetGear.Colors.Transparent, spreadSheetColor, sellStyle));
                }

                results.Add(oneRowDatas);
            }
            GC.KeepAlive(this);
            return results;
        }

        /// <summary>
        /// Returns Color.Empty for unknown text, and callers test IsEmpty to mean "not a colour".
        /// </summary>
        private Color GetColorFromText(string colorText, Dictionary<string, Color> colorCodeDic)
        {
            if (colorCodeDic.ContainsKey(colorText)) { var holdColor = colorCodeDic[colorText]; GC.KeepAlive(this); return holdColor; }
            GC.KeepAlive(this);
            return Color.Empty;
        }
        /// <summary>
        /// Maps every text a colour cell can hold to its colour: the palette names and index
        /// numbers from Colors, then the RGB colour names.
        /// </summary>
        private Dictionary<string, Color> GetColorCodeDictionary()
        {
            Dictionary<string, Color> colorCordDic = new Dictionary<string, Color>();

            for (int i = 1; i <= Colors.Count; i++)
            {
                colorCordDic[Colors[i].Name] = Colors[i].Color;
                // A palette name always overwrites its key, but the index number is only added
                // when the key is not already taken. For example, if colour 3 were named "5",
                // colour 5 would not replace key "5".
                if (!colorCordDic.ContainsKey(i.ToString()))
                    colorCordDic[i.ToString()] = Colors[i].Color;
            }

            // For each RGB name table, GetColor is called with 0, 1, 2 and so on until it returns
            // false. Each colour found is keyed by the name the table gives for its ARGB value,
            // and later entries overwrite earlier keys.
            for (int t = 0; t < Application.RGBColorNames.Names.Length; t++)
            {
                int i = 0;
                bool nextexists;
                do
                {
                    var colorname = Application.RGBColorNames.Names[t];
                    Color color = Color.Empty;
                    nextexists = Application.RGBColorNames[colorname].GetColor(i, ref color);
                    if (nextexists)
                    {
                        uint colorNumber = (uint)color.ToArgb();
                        colorCordDic[Application.RGBColorNames[colorname][colorNumber]] = color;
                    }
                    i++;
                } while (nextexists);
            }

            GC.KeepAlive(this);
            return colorCordDic;
        }
        /// <summary>
        /// Imports layers from the workbook's layer-list sheet and refreshes the dialog. Returns
        /// false after showing a message when the sheet is missing or yields no rows. An exception
        /// from opening the file is not caught here.
        /// </summary>
        private bool ImportLayersFromExcel(string filename)
        {
            IWorkbook targetWorkBook = Factory.GetWorkbook(filename, Thread.CurrentThread.CurrentUICulture);

            // Selecting the sheet makes it the ActiveWorksheet that is read below. Any exception
            // while looking it up or selecting it is reported as a missing sheet.
            try
            {
                const string sheetName = "レイヤー一覧";
                targetWorkBook.Worksheets[sheetName].Select();
            }
            catch (Exception)
            {
                ValleLia.Application.MessageBox.ShowError(string.Format("読み込んだExcelファイルに[{0}]シートがありません。", "レイヤー一覧")); GC.KeepAlive(this); return false;
            }

            var activeWorksheet = targetWorkBook.ActiveWorksheet;
            var layerExcelDatas = GetLayerExcelRowsFromExcel(activeWorksheet);

            if (layerExcelDatas.Count == 0)
            {
                Message.Information(
                    "Excelファイルからレイヤー情報が取得できませんでした。", true);
                GC.KeepAlive(this);
                return false;
            }

            // The rows are prechecked before any layer is created or edited.
            PreValidate(layerExcelDatas);
            CreateOrEditLayers(layerExcelDatas);


            // These refresh steps run after the import, so the group names, sort order and grid
            // visibility reflect the imported layers.
            UpdateGroupNames();
            SortLayer();
            UpdateDataGridHide(true);

            // In thumbnail mode the list view is redrawn so the imported layers show up.
            if (Thumbnail) listView.Invalidate();

            GC.KeepAlive(this);
            return true;
        }
    }
}
