/*
 * Shows a support selection table workbook in a SpreadsheetGear view and lets the user add, edit
 * and delete its data rows through OptionSupportSelectionAddDialog. ImportSettings loads the
 * workbook from the settings stream and builds a three-level class map from the settings3 sheet.
 * That map feeds three cascading boxes. Choosing the third class switches to the worksheet the map
 * names, and this also sets the Header row index, the primary key count and the key titles that
 * the other methods read. Each row change unprotects the sheet under the view lock, unmerges the
 * key columns, writes, sorts and merges equal key runs again before protecting the sheet.
 * ExportSettings writes the workbook back to the stream.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using MyApplication = ValleLia.Application;

namespace ValleLia.Commands.Parts
{
    public class OptionSupportSelectionTablePanel : System.Windows.Forms.UserControl, ValleLia.Forms.ILocalSettingsPanel
    {
        /// <summary>
        /// File name used for the temporary copy on import and export, and inside the workbook
        /// reference shown in the view.
        /// </summary>
        const string selectionTableFileName = "SupportSelectionTable.xlsx";

        /// <summary>
        /// Counts worksheets, in order, whose lookup of the Header name throws before one lookup
        /// returns a range; it is reset to 0 at each import.
        /// </summary>
        int skipSheetCount = 0;
        /// <summary>
        /// Row index of the cell named Header on the active sheet. Only
        /// SetSpreadSheetGearDisplayReference writes it, so it stays 0 until a sheet has been
        /// chosen. Every row layout property below is derived from it.
        /// </summary>
        int headerCellRowIndex;
        /// <summary>
        /// Number of leading key columns, set by GetPrimaryKeyTitleList from the comma count in the
        /// key row. It sets how many columns are sorted and searched for duplicates; one fewer
        /// columns are merged.
        /// </summary>
        int primaryKeyCount;
        /// <summary>
        /// Titles of the leading key columns, handed to the dialog by CreateAddDialog; its Count
        /// also tells SetAddDialogFromSpreadSheetGear how many key fields to read.
        /// </summary>
        List<string> primaryKeyTitleList;
        /// <summary>
        /// Built in ImportSettings: it maps three class keys to a pair of worksheet name and image
        /// suffix, and supplies the items of the three class boxes.
        /// </summary>
        SupportSelectionClassList supportClassList;

        public OptionSupportSelectionTablePanel()
        {
            InitializeComponent();
            MyApplication.DpiHelper.SetupDefaultFont(this);
            // Setting ContextMenuStrip to null removes the view's right-click menu.
            this.selectionTableSpreadsheetGearView.ContextMenuStrip = null;
        }

        /// <summary>
        /// Setting this replaces the workbook shown in the view; ImportSettings sets it after
        /// loading the file.
        /// </summary>
        SpreadsheetGear.IWorkbook ActiveWorkBook
        {
            get { return this.selectionTableSpreadsheetGearView.ActiveWorkbook; }
            set { this.selectionTableSpreadsheetGearView.ActiveWorkbook = value; }
        }

        SpreadsheetGear.IWorksheet ActiveWorkSheet
        {
            get { return this.ActiveWorkBook.ActiveWorksheet; }
        }

        /// <summary>
        /// These counts come from UsedRange. The row checks in this class compare absolute row
        /// indices with UsedRowCount - 1.
        /// </summary>
        int UsedColumnCount
        {
            get { return this.ActiveWorkSheet.UsedRange.ColumnCount; }
        }

        int UsedRowCount
        {
            get { return this.ActiveWorkSheet.UsedRange.RowCount; }
        }

        /// <summary>
        /// Sup. Class1 title and & Sup. Class2 title
        /// 部材機種・補助Ａ・補助Ｂ・部材機種・補助Ａ・補助Ｂ
        /// </summary>
        int ColumnKeyRowIndex
        {
            get { return headerCellRowIndex; }
        }

        /// <summary>
        /// The four key rows start at the Header row and lie above the two title rows.
        /// </summary>
        int ColumnKeyRowCount
        {
            get { return 4; }
        }

        /// <summary>
        /// Sup. Class1 title and Sup. Class2 title
        /// 部材機種・補助Ａ・補助Ｂ・部材機種・補助Ａ・補助Ｂ
        /// 1-1060 |38   ・"φ13mm”・"φ165mm/38L"・"決定ナット付”
        /// </summary>
        int HiddenRowCount
        {
            get { return ColumnKeyRowIndex + ColumnKeyRowCount; }
        }

        int FirstHeaderRowIndex
        {
            get { return HiddenRowCount; }
        }
        int HeaderRowCount
        {
            get { return 2; }
        }

        int FirstEditableRowIndex
        {
            // Example: Header in row 3 gives key rows 3 to 6, title rows 7 and 8, and first data
            // row 9.
            get { return FirstHeaderRowIndex + HeaderRowCount; }
        }

        /// <summary>
        /// Produces a prefix such as '[SupportSelectionTable.xlsx]Sheet1'! for the view's display
        /// reference.
        /// </summary>
        string GetBookSheetNameForReference()
        {
            return "'[" + OptionSupportSelectionTablePanel.selectionTableFileName + "]" + this.ActiveWorkSheet.Name + "'!";
        }

        /// <summary>
        /// Freezes the key and title rows above the first data row, hides the row and column
        /// headings, and puts the cursor on the first data cell. Sheet tabs are shown only when
        /// MyApplication.get_Debug returns true for its key.
        /// </summary>
        void SetSpreadSheetGearDisplayInfo()
        {
            SpreadsheetGear.IWorksheetWindowInfo windowInfo = this.ActiveWorkSheet.WindowInfo;
            windowInfo.DisplayHeadings = false;
            // SplitRows counts the rows above the split, so a first data row of 9 freezes rows 0
            // to 8.
            windowInfo.SplitRows = this.FirstEditableRowIndex;
            windowInfo.FreezePanes = true;
            this.ActiveWorkSheet.Cells[this.FirstEditableRowIndex, 0].Select();
            this.ActiveWorkBook.WindowInfo.DisplayWorkbookTabs = MyApplication.get_Debug("選定表");
        }

        /// <summary>
        /// Builds the range text shown in the view from the used range. It swaps the first row for
        /// the first title row, so the four key rows are not shown. As a side effect it stores the
        /// Header row index. After a sheet switch it must run before any row layout property is
        /// read.
        /// </summary>
        void SetSpreadSheetGearDisplayReference() 
        {
            // Example: a used range of $A$1:$K$40 with Header at row index 3 splits into A1 and
            // K40. The first part gets row 4 + 3 + 1 = 8, the one-based number of row index 7,
            // which gives $A$8:$K$40.
            string[] rcAddress = this.ActiveWorkSheet.UsedRange.Address.Split(':');
            string rcText = "";
            for (int i = 0; i < rcAddress.Length; i++)
            {
                // The first character of each part is taken as the column, and the rest is taken
                // as the one-based row number.
                string sCR = rcAddress[i].Replace("$", "");
                int sR = StringConvert.ToInt32(sCR.Substring(1));
                if (i == 0)
                {
                    string keyCell = "Header";
                    this.headerCellRowIndex = this.ActiveWorkSheet.Cells[keyCell].Row;
                    int keyRow = this.headerCellRowIndex;
                    sR = this.ColumnKeyRowCount + keyRow + 1;
                }
                else
                    rcText += ":";
                rcText += "$" + sCR.Substring(0, 1) + "$" + sR;
            }
            this.selectionTableSpreadsheetGearView.DisplayReference =
                this.GetBookSheetNameForReference() + rcText;

            // After a delete the active cell can lie past the used rows, so it is moved up one
            // row.
            SpreadsheetGear.IRange activeCell = this.ActiveWorkSheet.WindowInfo.ActiveCell;
            if (activeCell.Row > this.UsedRowCount - 1)
            {int row = activeCell.Row - 1;
                this.ActiveWorkSheet.Cells[row, activeCell.Column].Activate();
            }
        }

        /// <summary>
        /// Joins the two title rows of a column with a space. In the first title row a merged cell
        /// gives the top-left value of its merge area, so a title spanning several columns prefixes
        /// each of them. Empty cells add nothing, and line breaks become spaces: a merged A over a
        /// cell 1 gives A 1.
        /// </summary>
        string GetColumnTitle(int column) 
        {
            string columnTitle = "";
            for(int i = 0; i < this.HeaderRowCount; i++)
            { int row = this.FirstHeaderRowIndex + i;
                SpreadsheetGear.IRange cell = this.ActiveWorkSheet.Cells[row, column];

                object value = null;
                if(i == 0 && cell.MergeCells) 
                { value = cell.MergeArea.Cells[0, 0].Value; }
                else { value = cell.Value; }
                if (value != null)
                {
                    if (columnTitle.Length > 0) { columnTitle += " "; }
                    columnTitle += value.ToString();
                }
            }
            return columnTitle.Replace("\n", " ");
        }

        /// <summary>
        /// Reads the first non-empty cell in the row after the Header row and counts its
        /// comma-separated parts to set primaryKeyCount; a,b,c gives 3. It then returns the titles
        /// of that many leading columns. If the row is empty, primaryKeyCount keeps its earlier
        /// value.
        /// </summary>
        List<string> GetPrimaryKeyTitleList()
        {
            int row = this.ColumnKeyRowIndex + 1;
            foreach(SpreadsheetGear.IRange cell in this.ActiveWorkSheet.Cells[row, 0].EntireRow.Cells)
            {if(cell.Value == null) { continue; }
                this.primaryKeyCount = cell.Value.ToString().Split(',').Length ;
                break;}
            List<string> value = new List<string>();
            for (int i = 0; i < this.primaryKeyCount; i++)
            {
                value.Add(this.GetColumnTitle(i));
            }
            return value;
        }

        /// <summary>
        /// Returns, in column order, the titles of every used column whose Header-row cell contains
        /// columnTitleKey as a substring. The list lengths tell the dialog and
        /// SetAddDialogFromSpreadSheetGear how many material, insert and anchor columns the sheet
        /// has.
        /// </summary>
        List<string> GetColumnTitleList(string columnTitleKey)
        {
            List<string> value = new List<string>();
            for(int i = 0; i < this.UsedColumnCount; i++)
            {  object item = this.ActiveWorkSheet.Cells[ColumnKeyRowIndex, i].Value;
                if(item == null) { continue; }
                if (item.ToString().Contains(columnTitleKey)) 
                {
                    value.Add(GetColumnTitle(i));
                }
            }
            return value;
        }

        /// <summary>
        /// For a merged cell it returns the top-left value of the merge area, so every row in a
        /// merged key block reads the same value. An empty cell gives an empty string, never null.
        /// </summary>
        string GetCellValue(SpreadsheetGear.IRange cell)
        {
            object value = null;
            if (cell.MergeCells) { value = cell.MergeArea.Cells[0, 0].Value; }
            else { value = cell.Value; }
            if (value != null) 
            { return value.ToString(); }
            else { return ""; }
        }

        /// <summary>
        /// Collects the values down the column of a named cell on the settings3 sheet. An empty
        /// cell that is part of a merge is skipped, and an empty unmerged cell ends the list. The
        /// scan stops at row RowCount + firstRow - 2 at the latest.
        /// </summary>
        List<string> GetContinuousColumnValues(string namedCell)
        {
            string settingsSheetName = "settings" + 3;
            SpreadsheetGear.IWorksheet settingsSheet = this.ActiveWorkBook.Worksheets[settingsSheetName];

            SpreadsheetGear.IRange firstCell = settingsSheet.Cells[namedCell];
            int firstRow = firstCell.Row;
            int lastRow = settingsSheet.UsedRange.RowCount + firstRow - 1;
            int column = firstCell.Column;
            List<string> columnValues = new List<string>();
            for (int row = firstRow; row < lastRow; row++)
            {
                if (settingsSheet.Cells[row, column].Value == null)
                {
                    if (!settingsSheet.Cells[row, column].MergeCells) { break; }
                    continue;
                }
                columnValues.Add(settingsSheet.Cells[row, column].Value.ToString());
            }
            return columnValues;
        }

        /// <summary>
        /// Finds the first cell in the Header row whose value contains Material_a and returns the
        /// text two rows below it; the dialog constructor receives that text. If nothing matches,
        /// firstCell is null and the next line throws inside the button handlers' try blocks.
        /// </summary>
        string GetSelectableSteelTypeKeys() 
        {
            string hideRow = "Header";
            SpreadsheetGear.IRange firstCell = this.ActiveWorkSheet.Cells[hideRow ].EntireRow.Find(
                 "Material_a", null, SpreadsheetGear.FindLookIn.Values,
                 SpreadsheetGear.LookAt.Part, SpreadsheetGear.SearchOrder.ByRows,
                 SpreadsheetGear.SearchDirection.Next, false);
            int row = firstCell.Row + 2;
            string value = GetCellValue(this.ActiveWorkSheet.Cells[row, firstCell.Column]);
            return value;
        }

        /// <summary>
        /// Builds the add or edit dialog. Its combo lists come from named columns of the settings3
        /// sheet, its field layout from the key and column title lists, and its closing check from
        /// OptionSupportSelectionAddDialogClosing. primaryKeyTitleList must already be set by a
        /// third-class selection.
        /// </summary>
        OptionSupportSelectionAddDialog CreateAddDialog(
            string text,
            List<string> materialTitleList, List<string> insertTitleList, List<string> anchorTitleList)
        {
            string allowableWeightKey = this.GetSelectableSteelTypeKeys();
            OptionSupportSelectionAddDialog dlg = new OptionSupportSelectionAddDialog(allowableWeightKey);
            dlg.Text = text;
            dlg.SetMaterialBComboBox(this.GetContinuousColumnValues("MaterialBComboBoxValue"));
            dlg.SetMaterialCComboBox(this.GetContinuousColumnValues("MaterialCComboBoxValue"));
            string insertComboBoxValueKey = "InsertComboBoxValue";
            string insertComboBoxSizeKey = "InsertComboBoxSize";
            // Each insert and anchor combo gets two parallel lists read from separate named
            // columns, the sizes first and then the values.
            dlg.SetInsertComboBox(
                this.GetContinuousColumnValues(insertComboBoxSizeKey),
                this.GetContinuousColumnValues(insertComboBoxValueKey)
                );
            string anchorComboBoxValueKey = "AnchorComboBoxValue";
            string anchorComboBoxSizeKey = "AnchorComboBoxSize";
            dlg.SetAnchorComboBox(
                this.GetContinuousColumnValues(anchorComboBoxSizeKey),
                this.GetContinuousColumnValues(anchorComboBoxValueKey)
                );
            dlg.SetPanelType(
                this.primaryKeyTitleList,
                materialTitleList, insertTitleList, anchorTitleList
                );
            dlg.DialogClosing += this.OptionSupportSelectionAddDialogClosing;
            return dlg;
        }

        /// <summary>
        /// Reads a data row into the dialog by position. Fields are taken left to right in the
        /// order weight, L, H, material A to C, insert, anchor 1 and anchor 2, each only if its
        /// count reaches it. Example: 2 keys, 1 material, 0 inserts and 2 anchors map columns 0 to
        /// 4 to weight, L, material A, anchor 1 and anchor 2.
        /// </summary>
        void SetAddDialogFromSpreadSheetGear(
            OptionSupportSelectionAddDialog dlg, SpreadsheetGear.IRange row,
            int primaryKeyCount, int materialCount, int insertCount, int anchorCount)
        {
            int column = 0;
            // Weight is always read from column 0; the increment moves the cursor to column 1 for
            // the next field.
            if (primaryKeyCount >= 1)
            {++column;
                dlg.Weight = StringConvert.ToDouble(
                    GetCellValue(row[0, 0]));
            }
            if (primaryKeyCount >= 2)
            {
                dlg.LengthL = StringConvert.ToDouble(
                    GetCellValue(row[0, column++]));
            }
            if (primaryKeyCount >= 3)
            {
                dlg.LengthH = StringConvert.ToDouble(
                    GetCellValue(row[0, column++]));
            }
            if (materialCount >= 1)
            {
                dlg.MaterialA = GetCellValue(row[0, column++]);
            }
            if (materialCount >= 2)
            {
                dlg.MaterialB = GetCellValue(row[0, column++]);
            }
            if (materialCount >= 3)
            {
                dlg.MaterialC = GetCellValue(row[0, column++]);
            }
            if (insertCount >= 1)
            {
                dlg.Insert = GetCellValue(row[0, column++]);
            }
            if (anchorCount >= 1)
            {
                dlg.Anchor1 = GetCellValue(row[0, column++]);
            }
            if (anchorCount >= 2)
            {
                dlg.Anchor2 = GetCellValue(row[0, column]);
            }
        }

        /// <summary>
        /// Writes the dialog back in the same field order, packing values from column 0. A field
        /// that is zero or less, or empty, is skipped and takes no column, so later values move
        /// left. The row is cleared first so that no old value remains past the last column
        /// written.
        /// </summary>
        void SetSpreadSheetGearFromAddDialog(SpreadsheetGear.IRange row, OptionSupportSelectionAddDialog dlg)
        {
            row.ClearContents();
            int column = 0;
            if (dlg.Weight > 0)
            {++column;
                row[0, 0].Value = dlg.Weight;
            }
            if (dlg.LengthL > 0)
            {
                row[0, column++].Value = dlg.LengthL;
            }
            if (dlg.LengthH > 0)
            {
                row[0, column++].Value = dlg.LengthH;
            }
            if (!string.IsNullOrEmpty(dlg.MaterialA))
            {
                row[0, column++].Value = dlg.MaterialA;
            }
            if (!string.IsNullOrEmpty(dlg.MaterialB))
            {
                row[0, column++].Value = dlg.MaterialB;
            }
            if (!string.IsNullOrEmpty(dlg.MaterialC))
            {
                row[0, column++].Value = dlg.MaterialC;
            }
            if (!string.IsNullOrEmpty(dlg.Insert))
            {
                row[0, column++].Value = dlg.Insert;
            }
            if (!string.IsNullOrEmpty(dlg.Anchor1))
            {
                row[0, column++].Value = dlg.Anchor1;
            }
            if (!string.IsNullOrEmpty(dlg.Anchor2))
            {
                row[0, column].Value = dlg.Anchor2;
            }
        }

        /// <summary>
        /// Splits every merged block in one column of the data rows. It then copies the block's top
        /// value into the cells below it that are now empty, so each row carries its own key before
        /// sorting or deleting. Example: rows 9 to 11 merged with 100 become three cells holding
        /// 100.
        /// </summary>
        void UnMergeRow(int columnIndex)
        {
            int firstRowIndex = this.FirstEditableRowIndex;
            int lastRowIndex = this.UsedRowCount - 1;
            // With no data rows the first data row index is past the last used row, and nothing is
            // done.
            if (firstRowIndex <= lastRowIndex)
            {
                string oldValue = null;
                foreach (SpreadsheetGear.IRange cell in
                    this.ActiveWorkSheet.Cells[firstRowIndex, columnIndex, lastRowIndex, columnIndex].Cells)
                {
                    if (cell.MergeCells)
                    {
                        cell.MergeArea.UnMerge();
                        if (cell.Value != null)
                        {
                            oldValue = cell.Value.ToString();
                        }
                    }
                    else if (cell.Value == null)
                    {
                        cell.Value = oldValue;
                    }
                }
            }
        }

        /// <summary>
        /// Merges runs of equal values in one column of the data rows. Each run gets the first
        /// cell's left border weight on all four edges. In columns after the first, a run only
        /// grows while the cell to its left lies in a merged block that started on an earlier row,
        /// so a run never crosses a block boundary of the column to its left.
        /// </summary>
        void MergeRowWithSameValue(int columnIndex)
        { 
            int firstRowIndex = this.FirstEditableRowIndex;
            int lastRowIndex = this.UsedRowCount - 1;
            if (firstRowIndex <= lastRowIndex)
            {
                SpreadsheetGear.IRange cells = 
                    this.ActiveWorkSheet.Cells[firstRowIndex, columnIndex, lastRowIndex, columnIndex].Cells;
                SpreadsheetGear.IRange mergeArea = null;
                string firstValue = null;

                // The border weight is read before any merging and is reused for every run, so all
                // runs share the first cell's left border weight.
                SpreadsheetGear.BorderWeight borderWeight = cells[0, 0].Borders[SpreadsheetGear.BordersIndex.EdgeLeft].Weight;

                foreach (SpreadsheetGear.IRange cell in cells)
                {
                    if (mergeArea == null)
                    {
                        mergeArea = cell;
                        firstValue = cell.Value != null ? cell.Value.ToString() : "";
                    }
                    else if (cell.Value != null)
                    {
                        SpreadsheetGear.IRange backCell = null;
                        if (columnIndex > 0)
                        { backCell = this.ActiveWorkSheet.Cells[cell.Row, columnIndex - 1]; }

                        // Example: column 0 holds 100 merged over rows 9 to 11 and an unmerged 200
                        // at row 12. In column 1 a 50 at row 10 joins a 50 at row 9. A 50 at row
                        // 12 starts a new run, because the cell to its left is not merged.
                        if (firstValue == cell.Value.ToString() &&
                            (backCell == null ||
                            (backCell.MergeCells && cell.Row != backCell.MergeArea[0, 0].Row)))
                        {
                            mergeArea = mergeArea.Union(cell);
                        }
                        else
                        {
                            if(mergeArea.Count > 1){mergeArea.Merge();}
                            SetBorder(mergeArea, borderWeight);
                            mergeArea = cell;
                            firstValue = cell.Value.ToString();
                        }
                    }
                }
                // The last run is closed after the loop; a single-cell run is not merged but still
                // gets its borders.
                if(mergeArea.Count > 1){mergeArea.Merge();}
                SetBorder(mergeArea, borderWeight);
            }
        }

        /// <summary>
        /// Sorts all data rows across the used columns, with one ascending key for each primary key
        /// index in index order. Callers unmerge the key columns first, because merged blocks
        /// cannot be reordered row by row.
        /// </summary>
        void Sort()
        {
            SpreadsheetGear.SortKey[] sortKeyList = new SpreadsheetGear.SortKey[this.primaryKeyCount];
            for (int i = 0; i < sortKeyList.Length; i++)
            {
                SpreadsheetGear.SortKey sortKey = new SpreadsheetGear.SortKey(
                    i,
                    SpreadsheetGear.SortOrder.Ascending,
                    SpreadsheetGear.SortDataOption.Normal);
                sortKeyList[i] = sortKey;
            }
            int lastColumn = this.UsedColumnCount - 1;
            int lastRow = this.UsedRowCount - 1;
            this.ActiveWorkSheet.Cells[this.FirstEditableRowIndex, 0, lastRow, lastColumn].Sort(
                SpreadsheetGear.SortOrientation.Columns, false, sortKeyList);
        }

        void SetBorder(SpreadsheetGear.IRange cells, SpreadsheetGear.BorderWeight borderWeight)
        {
            cells.Borders[SpreadsheetGear.BordersIndex.EdgeTop].Weight = borderWeight;
            cells.Borders[SpreadsheetGear.BordersIndex.EdgeBottom].Weight = borderWeight;
            cells.Borders[SpreadsheetGear.BordersIndex.EdgeLeft].Weight = borderWeight;
            cells.Borders[SpreadsheetGear.BordersIndex.EdgeRight].Weight = borderWeight;
        }

        /// <summary>
        /// ValleLia.Forms.ILocalSettingsPanel members.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            this.skipSheetCount = 0;
            try
            {
                this.selectionTableSpreadsheetGearView.GetLock();
                string temporaryFile = MyApplication.Temporary.CreateFolder();
                string temporaryPath = temporaryFile + @"\" + OptionSupportSelectionTablePanel.selectionTableFileName;
                // The stream is rewound so the whole table is read from its start.
                data.SupportSelectionTableStream.Position = 0;
                SectionFileReader.ReadFile(data.SupportSelectionTableStream, temporaryPath);
                // Convert06010000 works on the temporary file, with the default table in the local
                // data folder as its second argument, before the workbook is opened from that
                // file; the temporary folder is then removed.
                ValleLia.Tools.SupportSelectionTable.Convert06010000(
                    temporaryPath,
                    MyApplication.Directories.DefaultLocalDataFiles + OptionSupportSelectionTablePanel.selectionTableFileName);
                this.ActiveWorkBook = Factory.GetWorkbook(temporaryPath);
                MyApplication.Temporary.DeleteFolder(temporaryFile);
                foreach (SpreadsheetGear.IWorksheet sheet in this.ActiveWorkBook.Sheets)
                {
                    try
                    { string keyCell = "Header";
                        // A lookup that throws adds one to the count, the first lookup that
                        // returns a range ends the loop, and a lookup that returns null does
                        // neither.
                        if (sheet.Cells[keyCell] != null) { break; }
                    }
                    catch (Exception) { ++this.skipSheetCount; }
                }
                // From the SupportClass1ComboBoxValue cell down, each settings3 row gives class
                // keys in its first three columns. Columns 3 and 4 hold the worksheet name and the
                // image suffix, and a row missing either of these two is skipped.
                this.supportClassList = new SupportSelectionClassList();
                string settingsSheetName = "settings" + 3;
                SpreadsheetGear.IWorksheet settingsSheet = this.ActiveWorkBook.Worksheets[settingsSheetName];
                SpreadsheetGear.IRange firstCell = settingsSheet.Cells["SupportClass1ComboBoxValue"];
                int firstRow = firstCell.Row;
                int lastRow = settingsSheet.UsedRange.RowCount + firstRow - 1;
                int column = firstCell.Column;
                for (int row = firstRow; row < lastRow; row++)
                {
                    // This visits RowCount - 1 rows from the named cell. Example: named cell at
                    // row 2 with RowCount 10 gives rows 2 to 10.
                    object supportValue = settingsSheet.Cells[row, column + 3].Value;
                    if (supportValue == null) { continue; }
                    SpreadsheetGear.IRange colCell = settingsSheet.Cells[row, column + 4];
                    // A merged image suffix cell is read from the top of its merge area, so one
                    // suffix covers every row the merge spans.
                    if (colCell.MergeCells) { colCell = colCell.MergeArea[0, 0]; }
                    object colValue = colCell.Value;
                    if (colValue == null) { continue; }
                    string supportClass1 = null, supportClass2 = null, supportClass3 = null;
                    object value1 = settingsSheet.Cells[row, column].Value;
                    // An empty first or second class cell takes its value from the top of its
                    // merge area, so a merged class name applies to every row it spans. An empty
                    // third class becomes the empty string.
                    if (value1 != null)
                    { supportClass1 = value1.ToString(); }
                    else
                    { supportClass1 = settingsSheet.Cells[row, column].MergeArea[0, 0].Value.ToString(); }
                    //For Value2.
                    int column1 = column + 1;
                    object value2 = settingsSheet.Cells[row, column1].Value;
                    if (value2 != null)
                    { supportClass2 = value2.ToString(); }
                    else
                    { supportClass2 = settingsSheet.Cells[row, column1].MergeArea[0, 0].Value.ToString(); }
                    //For Value3.
                    object value3 = settingsSheet.Cells[row, column + 2].Value;
                    if (value3 != null) { supportClass3 = value3.ToString(); }
                    else { supportClass3 = ""; }
                    this.supportClassList.SetValue(supportClass1, supportClass2, supportClass3, 
                        System.Tuple.Create(supportValue.ToString(), colValue.ToString()));
                }
                // The first box is refilled with the first-level keys, and its first entry is
                // selected.
                this.supportClass1ValueBox.Items.Clear();
                this.supportClass1ValueBox.Items.AddRange(this.supportClassList.GetKeys1());
                this.supportClass1ValueBox.SelectedIndex = 0;
            }
            catch (Exception)
            { this.ActiveWorkBook.Close(); }
            finally
            { this.selectionTableSpreadsheetGearView.ReleaseLock(); }
        }

        /// <summary>
        /// Saves the workbook as OpenXML to a temporary file while holding the view lock, which is
        /// held only for the save. It then copies the file into the stream from position 0, marks
        /// the table as exported in status and removes the temporary folder.
        /// </summary>
        public virtual void ExportSettings(LocalSettingsData data, ValleLia.Forms.LocalSettingsStatus status)
        {
            string temporaryFile = MyApplication.Temporary.CreateFolder();
            string temporaryPath = temporaryFile + @"\" + OptionSupportSelectionTablePanel.selectionTableFileName;
            this.selectionTableSpreadsheetGearView.GetLock();
            this.ActiveWorkBook.SaveAs(temporaryPath, SpreadsheetGear.FileFormat.OpenXMLWorkbook);
            this.selectionTableSpreadsheetGearView.ReleaseLock();
            data.SupportSelectionTableStream.Position = 0;
            SectionFileWriter.WriteFile(data.SupportSelectionTableStream, temporaryPath);
            status.ExportSupportSelectionTable = true;
            MyApplication.Temporary.DeleteFolder(temporaryFile);
        }

        /// <summary>
        /// Applies a class selection left in application parameters, then clears the three
        /// parameters so it is applied only once. Nothing happens unless the first and second
        /// values are both non-empty. The third value is set only when its box is visible.
        /// </summary>
        public virtual void UpdatePanel(ValleLia.Forms.ILocalSettingsDialog dialog)
        {
            string path1 = "OptionPanel.OptionSupportSelectionTablePanel.SupportClass1";
            string path2 = "OptionPanel.OptionSupportSelectionTablePanel.SupportClass2";
            string path3 = "OptionPanel.OptionSupportSelectionTablePanel.SupportClass3";
            string value1 = MyApplication.Parameters.GetString(path1, "");
            string value2 = MyApplication.Parameters.GetString(path2, "");
            string value3 = MyApplication.Parameters.GetString(path3, "");
            if (!string.IsNullOrEmpty(value1) && !string.IsNullOrEmpty(value2))
            {
                this.supportClass1ValueBox.Value = value1;
                this.supportClass2ValueBox.Value = value2;
                if (this.supportClass3ValueBox.Visible && !string.IsNullOrEmpty(value3))
                {this.supportClass3ValueBox.Value = value3;}
                MyApplication.Parameters.set_String(path1, "");
                MyApplication.Parameters.set_String(path2, "");
                MyApplication.Parameters.set_String(path3, "");
            }
        }

        /// <summary>
        /// No action messages are handled by this panel.
        /// </summary>
        public virtual void OnActionMessage(ValleLia.Forms.LocalSettingsPanelActionMessageArgs args)
        {
        }

        #region On Panels Event Handler.

        /// <summary>
        /// Refills the second box with the keys found under the chosen first key, then selects its
        /// first entry.
        /// </summary>
        private void SupportClass1ValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.supportClass1ValueBox.SelectedItem == null) { return; }
            string value = this.supportClass1ValueBox.SelectedItem.ToString();
            this.supportClass2ValueBox.Items.Clear();
            this.supportClass2ValueBox.Items.AddRange(this.supportClassList.GetKeys2(value));
            this.supportClass2ValueBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Refills the third box with the keys under the chosen first and second keys. When its
        /// single item is the empty string the box is hidden, which matches rows that had no third
        /// class in ImportSettings.
        /// </summary>
        private void SupportClass2ValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.supportClass1ValueBox.SelectedItem == null) { return; }
            if (this.supportClass2ValueBox.SelectedItem == null) { return; }
            string value1 = this.supportClass1ValueBox.SelectedItem.ToString();
            string value2 = this.supportClass2ValueBox.SelectedItem.ToString();
            this.supportClass3ValueBox.Items.Clear();
            this.supportClass3ValueBox.Items.AddRange(this.supportClassList.GetKeys3(value1, value2));
            this.supportClass3ValueBox.SelectedIndex = 0;
            if (this.supportClass3ValueBox.Items.Count == 1)
            {
                string emptyItem = "";
                if ((string)this.supportClass3ValueBox.Items[0] == emptyItem)
                {
                    this.supportClass3ValueBox.Visible = false;
                    return;
                }
            }
            this.supportClass3ValueBox.Visible = true;
            return;
        }

        /// <summary>
        /// Resolves the three keys to a worksheet name and an image suffix, shows that sheet and
        /// its image, and rebuilds the view layout. The order matters:
        /// SetSpreadSheetGearDisplayReference sets the Header row index, and
        /// SetSpreadSheetGearDisplayInfo and GetPrimaryKeyTitleList then read it through the row
        /// properties. Protection is lifted only for this work and restored in finally.
        /// </summary>
        private void SupportClass3ValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.supportClass1ValueBox.SelectedItem == null) { return; }
            if (this.supportClass2ValueBox.SelectedItem == null) { return; }
            if (this.supportClass3ValueBox.SelectedItem == null) { return; }
            string value1 = this.supportClass1ValueBox.SelectedItem.ToString();
            string value2 = this.supportClass2ValueBox.SelectedItem.ToString();
            string value3 = this.supportClass3ValueBox.SelectedItem.ToString();
            Tuple<string, string> tuples = this.supportClassList.GetValue(value1, value2, value3);
            // A key combination missing from the map leaves the current sheet shown.
            if (tuples == null) { return; };
            string tableValue = tuples.Item1;
            string colValue = tuples.Item2;
            SpreadsheetGear.IWorksheet selectionSheet = null;
            try
            {
                this.selectionTableSpreadsheetGearView.GetLock();
                selectionSheet = this.ActiveWorkBook.Worksheets[tableValue];
                selectionSheet.ProtectContents = false;
                selectionSheet.Select();
                this.partsPictureBox.Image = MyApplication.Images.GetOtherLanguage(
                    "Cmd.Parts.SupportParts.Parameter." + colValue);
                this.SetSpreadSheetGearDisplayReference();
                this.SetSpreadSheetGearDisplayInfo();
                this.primaryKeyTitleList = this.GetPrimaryKeyTitleList();
            }
            catch (Exception)
            { }
            finally
            {
                if (selectionSheet != null) { selectionSheet.ProtectContents = true; }
                this.selectionTableSpreadsheetGearView.ReleaseLock();
            }
        }

        /// <summary>
        /// Checks the dialog's key values against the data rows before the dialog closes. The
        /// search narrows column by column: weight is searched in column 0, L in the rows of the
        /// block found there, then H in the block found for L. If any key is missing, the
        /// combination is new and closing proceeds. If all keys match, closing is cancelled unless
        /// this is an edit and the match is the row being edited.
        /// </summary>
        void OptionSupportSelectionAddDialogClosing(
            object sender, OptionSupportSelectionAddDialogClosingEventArgs e)
        {
            if (sender is OptionSupportSelectionAddDialog dlg)
            {
                int firstRow = this.FirstEditableRowIndex;
                int lastRow = this.UsedRowCount - 1;
                if (firstRow <= lastRow)
                { SpreadsheetGear.IRange editCancelCell = null;
                    List<string> valueList = new List<string>();
                    // Keys are compared as the text double.ToString produces, against cell
                    // formulas, with whole-cell matching.
                    valueList.Add(dlg.Weight.ToString());
                    valueList.Add(dlg.LengthL.ToString());
                    valueList.Add(dlg.LengthH.ToString());

                    for (int i = 0; i < this.primaryKeyCount; i++)
                    {
                        SpreadsheetGear.IRange cell = 
                            this.ActiveWorkSheet.Cells[firstRow, i, lastRow, i].Find(valueList[i],
                            null, SpreadsheetGear.FindLookIn.Formulas, 
                            SpreadsheetGear.LookAt.Whole, 
                            SpreadsheetGear.SearchOrder.ByColumns, 
                            SpreadsheetGear.SearchDirection.Next, 
                            false);
                        // This key is not found within the narrowed rows, so the combination is
                        // new and the dialog is allowed to close.
                        if (cell == null) { return; }
                        SpreadsheetGear.IRange cells;
                        if (cell.MergeCells)
                        { cells = cell.MergeArea; }
                        else
                        { cells = cell.Cells; }
                        editCancelCell = cells;
                        // Example: weight 100 found merged over rows 9 to 11 gives firstRow 9 and
                        // lastRow 3 + 9 - 1 = 11 for the L search.
                        firstRow = cells.Row;
                        int num = cells.Row - 1;
                        lastRow = cells.RowCount + num;
                    }
                    string addText = "選定表の追加";
                    // Text other than the title AddButton_Click passes marks an edit. An edit
                    // whose match lies on the active row finds only its own row, so closing goes
                    // on.
                    if (dlg.Text != addText &&
                        editCancelCell.Row == this.ActiveWorkSheet.WindowInfo.ActiveCell.Row)
                    {}
                    else
                    { e.Cancel = true; }
                }
            }
        }

        /// <summary>
        /// Opens the dialog, pre-filled from the active row when that row lies in the data rows. On
        /// OK it appends a row below the last used row, writes the values, then sorts and merges
        /// again. Errors are ignored, and the sheet is protected again in finally.
        /// </summary>
        void AddButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.selectionTableSpreadsheetGearView.GetLock();
                this.ActiveWorkSheet.ProtectContents = false;
                List<string> materialTitleList = this.GetColumnTitleList("Material");
                List<string> insertTitleList = this.GetColumnTitleList("Insert");
                List<string> anchorTitleList = this.GetColumnTitleList("Anchor");
                OptionSupportSelectionAddDialog dlg = this.CreateAddDialog(
                    "選定表の追加",
                    materialTitleList, insertTitleList, anchorTitleList);
                SpreadsheetGear.IRange row = this.ActiveWorkSheet.WindowInfo.ActiveCell;
                if (row != null && row.Row >= this.FirstEditableRowIndex)
                {
                    if (row.Row <= this.UsedRowCount - 1)
                    {
                        SpreadsheetGear.IRange activeCells =
                            this.ActiveWorkSheet.Cells[row.Row, 0, row.Row, this.UsedColumnCount - 1];
                        this.SetAddDialogFromSpreadSheetGear(
                            dlg, activeCells,
                            this.primaryKeyTitleList.Count,
                            materialTitleList.Count, insertTitleList.Count, anchorTitleList.Count);
                    }
                }
                if (MyApplication.ModalDialog.Show(dlg) == DialogResult.OK)
                {
                    // Copying the last row onto the next row first gives the new row the same
                    // formatting; its contents are then cleared and rewritten. Example: with 20
                    // used rows, row 19 is copied to row 20, and row 20 receives the values.
                    int lastRowIndex = this.UsedRowCount;
                    int rowIndex = this.UsedRowCount;
                    int firstColumnIndex = 0;
                    int lastColumnIndex = this.UsedColumnCount - 1;
                    this.ActiveWorkSheet.Cells[rowIndex - 1, firstColumnIndex].EntireRow.Copy(
                            this.ActiveWorkSheet.Cells[rowIndex, firstColumnIndex].EntireRow);
                    SpreadsheetGear.IRange addCells =
                        this.ActiveWorkSheet.Cells[lastRowIndex, firstColumnIndex, rowIndex, lastColumnIndex];
                    this.SetSpreadSheetGearFromAddDialog(addCells, dlg);
                    // Refreshing the display reference widens the shown range to include the new
                    // row.
                    this.SetSpreadSheetGearDisplayReference();
                    // Only the first primaryKeyCount - 1 columns are unmerged and merged, so the
                    // last key column stays as single cells. Unmerging before Sort gives every row
                    // its own key values.
                    for (int columnIndex = 0; columnIndex < this.primaryKeyCount - 1; columnIndex++)
                    { this.UnMergeRow(columnIndex); }
                    this.Sort();
                    for (int columnIndex = 0; columnIndex < this.primaryKeyCount - 1; columnIndex++)
                    { this.MergeRowWithSameValue(columnIndex); }
                }
            }
            catch (Exception)
            { }
            finally
            {
                this.ActiveWorkSheet.ProtectContents = true;
                this.selectionTableSpreadsheetGearView.ReleaseLock();
            }
        }

        /// <summary>
        /// Rewrites the active data row from the dialog. Unmerging comes before writing so that the
        /// row's key cells belong to it alone and not to a block shared with its neighbours; the
        /// table is then sorted and merged again.
        /// </summary>
        void EditButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.selectionTableSpreadsheetGearView.GetLock();
                this.ActiveWorkSheet.ProtectContents = false;
                SpreadsheetGear.IRange row = this.ActiveWorkSheet.WindowInfo.ActiveCell;
                if (row != null && row.Row >= this.FirstEditableRowIndex)
                {
                    if (row.Row <= this.UsedRowCount - 1)
                    {
                        List<string> materialTitleList = this.GetColumnTitleList("Material");
                        List<string> insertTitleList = this.GetColumnTitleList("Insert");
                        List<string> anchorTitleList = this.GetColumnTitleList("Anchor");
                        OptionSupportSelectionAddDialog dlg = this.CreateAddDialog(
                            "選定表の編集",
                            materialTitleList, insertTitleList, anchorTitleList);
                        SpreadsheetGear.IRange targetCells = this.ActiveWorkSheet.Cells[row.Row, 0, row.Row, this.UsedColumnCount - 1];
                        this.SetAddDialogFromSpreadSheetGear(dlg, targetCells,
                            this.primaryKeyTitleList.Count,
                            materialTitleList.Count, insertTitleList.Count, anchorTitleList.Count);
                        if (MyApplication.ModalDialog.Show(dlg) == DialogResult.OK)
                        {
                            for (int columnIndex = 0; columnIndex < this.primaryKeyCount - 1; columnIndex++)
                            { this.UnMergeRow(columnIndex); }
                            this.SetSpreadSheetGearFromAddDialog(targetCells, dlg);
                            this.Sort();
                            for (int columnIndex = 0; columnIndex < this.primaryKeyCount - 1; columnIndex++)
                            { this.MergeRowWithSameValue(columnIndex); }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            finally
            {
                this.ActiveWorkSheet.ProtectContents = true;
                this.selectionTableSpreadsheetGearView.ReleaseLock();
            }
        }

        /// <summary>
        /// Deletes the whole active row after unmerging, so a merged key block loses only that
        /// row's cell. It then merges again and refreshes the display reference, which also moves
        /// the active cell up when it now lies past the data.
        /// </summary>
        void DelButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.selectionTableSpreadsheetGearView.GetLock();
                this.ActiveWorkSheet.ProtectContents = false;
                SpreadsheetGear.IRange row = this.ActiveWorkSheet.WindowInfo.ActiveCell;
                if (row != null && row.Row >= this.FirstEditableRowIndex)
                {
                    if (row.Row <= this.UsedRowCount - 1)
                    {
                        for (int columnIndex = 0; columnIndex < this.primaryKeyCount - 1; columnIndex++)
                        { this.UnMergeRow(columnIndex); }
                        row.EntireRow.Delete();
                        for (int columnIndex = 0; columnIndex < this.primaryKeyCount - 1; columnIndex++)
                        { this.MergeRowWithSameValue(columnIndex); }
                        this.SetSpreadSheetGearDisplayReference();
                    }
                }
            }
            catch (Exception)
            { }
            finally
            {
                this.ActiveWorkSheet.ProtectContents = true;
                this.selectionTableSpreadsheetGearView.ReleaseLock();
            }
        }

        void SelectionTableSpreadsheetGearView_RangeSelectionChanged(object sender, SpreadsheetGear.Windows.Forms.RangeSelectionChangedEventArgs e)
        {
            try
            {
                this.selectionTableSpreadsheetGearView.GetLock();

                SpreadsheetGear.IRange row = this.ActiveWorkSheet.WindowInfo.ActiveCell;
                if (row == null) { return; }
                SpreadsheetGear.IRange range = this.ActiveWorkSheet.WindowInfo.RangeSelection;
                if (range == null) { return; }
                // Edit and delete are enabled only when the active cell is in the data rows and
                // the selection covers a single row.
                bool showButton =
                    !(row.Row < this.FirstEditableRowIndex || row.Row > this.UsedRowCount - 1 ||
                    range.RowCount > 1);
                this.editButton.Enabled = showButton;
                this.delButton.Enabled = showButton;
            }
            catch (Exception)
            { }
            finally
            {
                this.selectionTableSpreadsheetGearView.ReleaseLock();
            }
        }

        void SelectionTableSpreadsheetGearView_ShowError(object sender, SpreadsheetGear.Windows.Forms.ShowErrorEventArgs e)
        {
            // View errors are marked handled and passed to the debug message output.
            e.Handled = true;
            MyApplication.Message.Debug(e.Message);
        }

        #endregion

        #region Component Designer generated code

        private ValleLia.Forms.Controls.WorkbookView selectionTableSpreadsheetGearView;
        private ValleLia.Forms.Controls.ValueBox supportClass1ValueBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button delButton;
        private System.Windows.Forms.PictureBox partsPictureBox;
        private ValleLia.Forms.Controls.ValueBox supportClass2ValueBox;
        private ValleLia.Forms.Controls.ValueBox supportClass3ValueBox;

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed first; base.Dispose still runs in finally if that
            // throws.
            if (disposing)
            {try
                {if (components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally { base.Dispose(disposing); }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionSupportSelectionTablePanel));
            this.selectionTableSpreadsheetGearView = new ValleLia.Forms.Controls.WorkbookView();
            this.supportClass1ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.delButton = new System.Windows.Forms.Button();
            this.partsPictureBox = new System.Windows.Forms.PictureBox();
            this.supportClass2ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.supportClass3ValueBox = new ValleLia.Forms.Controls.ValueBox();
            ((System.ComponentModel.ISupportInitialize)(this.partsPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // selectionTableSpreadsheetGearView
            // 
            this.selectionTableSpreadsheetGearView.AllowChartExplorer = false;
            this.selectionTableSpreadsheetGearView.AllowEditCommands = false;
            this.selectionTableSpreadsheetGearView.AllowRangeExplorer = false;
            this.selectionTableSpreadsheetGearView.AllowShapeExplorer = false;
            this.selectionTableSpreadsheetGearView.AllowWorkbookDesigner = false;
            this.selectionTableSpreadsheetGearView.AllowWorkbookExplorer = false;
            resources.ApplyResources(this.selectionTableSpreadsheetGearView, "selectionTableSpreadsheetGearView");
            this.selectionTableSpreadsheetGearView.FormulaBar = null;
            this.selectionTableSpreadsheetGearView.HollowSelection = true;
            this.selectionTableSpreadsheetGearView.Name = "selectionTableSpreadsheetGearView";
            this.selectionTableSpreadsheetGearView.WorkbookSetState = resources.GetString("selectionTableSpreadsheetGearView.WorkbookSetState");
            this.selectionTableSpreadsheetGearView.RangeSelectionChanged += new SpreadsheetGear.Windows.Forms.RangeSelectionChangedEventHandler(this.SelectionTableSpreadsheetGearView_RangeSelectionChanged);
            this.selectionTableSpreadsheetGearView.ShowError += new SpreadsheetGear.Windows.Forms.ShowErrorEventHandler(this.SelectionTableSpreadsheetGearView_ShowError);
            // 
            // supportClass1ValueBox
            // 
            resources.ApplyResources(this.supportClass1ValueBox, "supportClass1ValueBox");
            this.supportClass1ValueBox.Name = "supportClass1ValueBox";
            this.supportClass1ValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.supportClass1ValueBox.SelectedIndexChanged += new System.EventHandler(this.SupportClass1ValueBox_SelectedIndexChanged);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // delButton
            // 
            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.Name = "delButton";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.DelButton_Click);
            // 
            // partsPictureBox
            // 
            resources.ApplyResources(this.partsPictureBox, "partsPictureBox");
            this.partsPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.partsPictureBox.Name = "partsPictureBox";
            this.partsPictureBox.TabStop = false;
            // 
            // supportClass2ValueBox
            // 
            resources.ApplyResources(this.supportClass2ValueBox, "supportClass2ValueBox");
            this.supportClass2ValueBox.Name = "supportClass2ValueBox";
            this.supportClass2ValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.supportClass2ValueBox.SelectedIndexChanged += new System.EventHandler(this.SupportClass2ValueBox_SelectedIndexChanged);
            // 
            // supportClass3ValueBox
            // 
            resources.ApplyResources(this.supportClass3ValueBox, "supportClass3ValueBox");
            this.supportClass3ValueBox.Name = "supportClass3ValueBox";
            this.supportClass3ValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.supportClass3ValueBox.SelectedIndexChanged += new System.EventHandler(this.SupportClass3ValueBox_SelectedIndexChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.supportClass3ValueBox);
            this.Controls.Add(this.supportClass2ValueBox);
            this.Controls.Add(this.partsPictureBox);
            this.Controls.Add(this.delButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.supportClass1ValueBox);
            this.Controls.Add(this.selectionTableSpreadsheetGearView);
            this.Name = "OptionSupportSelectionTablePanel";
            ((System.ComponentModel.ISupportInitialize)(this.partsPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
