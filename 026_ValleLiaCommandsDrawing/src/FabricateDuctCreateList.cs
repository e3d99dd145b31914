/*
 * Builds a straight-duct list, or a flange, reinforcement and flat-iron list, from fabricated duct
 * data and writes it into an Excel template sheet, with an optional CSV copy. OnInitialize picks
 * the mode from the command arguments. OnStart calls the base class's CreateXml and ParseXml to
 * get the records, asks where to save, then runs ExportExcel and CreateCSV. The WriteFile override
 * saves an XML document built from the template's "**[" keywords. Records become row items per
 * mode; equal rows merge into one with a count, and ExportRowItemComparer orders them. The
 * template supplies the input items on its "设置" sheet, the keyword cells, and the "**Start" and
 * "**End" marker cells around the list rows.
 */
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Drawing
{
    public partial class FabricateDuctCreateList : FabricateDuctFPCExport
    {
        /// <summary>
        /// Set only by OnInitialize from cmd[3]. Every mode-dependent choice reads it through
        /// ExportMode: the sheet name, the title, the row builder and the Settings key prefix.
        /// </summary>
        private FabricateDuctCommonCommand.ExportModes exportMode;
        /// <summary>
        /// Maps input item names from the template's "设置" sheet to their values. InputData fills
        /// it, the dialog grid shows it, and it is written into each sheet's "***name" cells and
        /// into each CSV line.
        /// </summary>
        private Dictionary<string, string> inputData;
        /// <summary>
        /// Keyword cell names above the "**Start" row, in template column-then-row order. A group's
        /// first record supplies their values, and their values also decide how records are split
        /// into sheets.
        /// </summary>
        private List<string> headerKeywordList;
        /// <summary>
        /// Keyword cell names on or below the "**Start" row. Each one is a list column, written at
        /// its cell's column on every output row.
        /// </summary>
        private List<string> keywordList;
        /// <summary>
        /// Records parsed from the XML in OnStart; both the Excel and the CSV output read from this
        /// list.
        /// </summary>
        private List<FabricateDuctCommonCommand.FabricateDuctExportValue> xmlList;

        public FabricateDuctCreateList()
        {
            // The keyword lists and input data start empty; xmlList stays null until OnStart
            // parses the XML.
            this.inputData = new Dictionary<string, string>();
            this.headerKeywordList = new List<string>();
            this.keywordList = new List<string>();
        }

        #region プロパティー

        public override FabricateDuctCommonCommand.ExportModes ExportMode
        {
            get { return this.exportMode; }
        }

        #endregion プロパティー

        #region イベント

        /// <summary>
        /// Needs at least four command tokens, and returns false with fewer so the command does not
        /// start. cmd[3] is parsed by name into ExportModes. The passed selection is cleared before
        /// returning true.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (cmd.Length < 4)
                return false;

            this.exportMode = StringConvert.ToEnum<FabricateDuctCommonCommand.ExportModes>(cmd[3]);

            selectEntity.Clear();

            return true;
        }

        public override void OnStart()
        {
            // CreateXml comes from the base class. On failure the command ends before any Settings
            // are written.
            if (!CreateXml())
            {
                this.CommandEnd();
                return;
            }

            // Stores each current input value under "FabricateDuctCreateList.<mode>.<name>".
            // InputData reads the same key back as an override for the template default, so these
            // values replace the defaults the next time a template is read in this mode.
            foreach (string key in this.inputData.Keys)
            {
                this.Settings.set_String("FabricateDuctCreateList." + this.ExportMode + "." + key, this.inputData[key]);
            }

            List<FabricateDuctCommonCommand.FabricateDuctExportValue> parseXml = this.ParseXml();

            this.xmlList = parseXml;

            // With no records nothing is exported: an error is shown and the command ends without
            // opening a dialog.
            if (parseXml.Count < 1)
            {
                Application.Message.Error("不存在可输出的对象。");
                this.CommandEnd();
                return;
            }

            // These paths stay empty when Excel is not installed, because only the dialog branch
            // fills them; CreateCSV then returns false for the empty path.
            string saveFilename = "";
            string exportFilePath = saveFilename;
            string csvFilePath = saveFilename;

            if (ExcelReportCtrl.IsExcelInstall())
            {
                string filter = null;
                string title = null;

                // Modes other than these two leave filter and title null.
                if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList)
                {
                    filter = "直管清单文件 (*.xlsx)|*.xlsx";
                    title = "直管清单";
                }
                else if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.FlangeList)
                {
                    filter = "法兰、加固、扁铁清单文件 (*.xlsx)|*.xlsx";
                    title = "法兰、加固、扁铁清单";
                }

                SaveFileDialog dlgSaveFile = new SaveFileDialog();
                // The folder is remembered per mode under the "SaveFolder" key in Parameters, and
                // is written back after a file is chosen.
                dlgSaveFile.InitialDirectory = Parameters.GetDirectory("FabricateDuctCreateList." + this.ExportMode + ".SaveFolder");
                dlgSaveFile.Filter = filter;
                dlgSaveFile.RestoreDirectory = true;
                dlgSaveFile.DefaultExt = "xlsx";
                // The default name is the list title, then the document name in full-width
                // brackets, then today's date as yyMMdd. It is passed with the folder and
                // extension to GetUniqueFileName.
                dlgSaveFile.FileName = title + "（" + this.DocumentName + "）- " + DateTime.Today.ToString("yyMMdd");
                dlgSaveFile.FileName = StringConvert.GetUniqueFileName(dlgSaveFile.InitialDirectory, dlgSaveFile.FileName, dlgSaveFile.DefaultExt);
                dlgSaveFile.FileOk += new CancelEventHandler(Application.Tools.CheckExcelFileName);

                // The dialog repeats only when all of these hold: CSV output is on, the CSV beside
                // the chosen name already exists, the workbook itself does not exist yet, and the
                // user declines to overwrite. Cancel on any pass ends the command. When the
                // workbook also exists, the loop does not ask about the CSV.
                do
                {
                    if (ModalDialog.Show(dlgSaveFile) != System.Windows.Forms.DialogResult.OK)
                    {
                        this.CommandEnd();
                        return;
                    }
                    // The CSV path comes from the chosen workbook name through GetCSVFilename and
                    // is reused for CreateCSV below.
                    csvFilePath = StringConvert.GetCSVFilename(dlgSaveFile.FileName);
                } while (dlg.OutputCSV && File.Exists(csvFilePath) && !File.Exists(dlgSaveFile.FileName) && Application.MessageBox.ShowWarningYesNo(string.Format("{0}已经存在。要覆盖吗？", csvFilePath), title) != DialogResult.Yes);

                Parameters.set_String("FabricateDuctCreateList." + this.ExportMode + ".SaveFolder", Path.GetDirectoryName(dlgSaveFile.FileName));
                exportFilePath = dlgSaveFile.FileName;
            }

            // Runs even without the save dialog. ExportExcel previews instead of saving when the
            // OpenXml format is not available.
            bool exported = ExportExcel(exportFilePath);

            // The workbook is opened later through an idle handler only when the dialog asks for
            // display and the file was actually saved.
            if (dlg.DispExcel && exported && ExcelReportCtrl.IsExcelInstall() && File.Exists(exportFilePath))
            {
                Application.Tools.AddOpenFileProcessByIdle(exportFilePath);
            }

            // The CSV is written after the workbook, from all records at once rather than one
            // sheet per group. A failure only shows an error; the command still ends normally.
            if (dlg.OutputCSV)
            {
                string strCmdName = this.GetCommandName();
                if (!CreateCSV(csvFilePath))
                {
                    Application.MessageBox.ShowError("CSV文件保存失败。", strCmdName);
                }
            }

            this.CommandEnd();
            return;
        }

        public override void OnEnd()
        {
        }

        #endregion イベント

        #region publicメソッド

        /// <summary>
        /// The temporary folder joined with the base class's FPC XML file name.
        /// </summary>
        protected override String GetFileName()
        {
            return Directories.Temporary + FPCXmlFileName;
        }

        /// <summary>
        /// Reloads the keywords from the current template, so the XML requests only "**[" property
        /// keywords, header ones first. Other keywords, such as "**编号" and "**数量", are filled in by
        /// this class. Returns false when there is no dialog or template, or when the document
        /// cannot be built.
        /// </summary>
        protected override bool WriteFile(String fileName)
        {
            if (!this.GetKeywordListFromTemplate())
                return false;

            List<string> keywordList = new List<string>();
            foreach (string keyword in this.headerKeywordList)
            {
                if (keyword.StartsWith("**["))
                    keywordList.Add(keyword);
            }
            foreach (string keyword in this.keywordList)
            {
                if (keyword.StartsWith("**["))
                    keywordList.Add(keyword);
            }

            XmlDocument doc = this.CreateXmlDocument(keywordList);
            if (doc == null)
                return false;

            return SaveXml(fileName, doc);
        }

        /// <summary>
        /// When the dialog switches template, the input items are reread from the new file and
        /// pushed to the grid. With no template, or no input-name cell, the grid is left as it was.
        /// </summary>
        protected override void TemplateChanged(object sender, EventArgs e)
        {
            FabricateTemplate template = dlg?.CurrentTemplate;

            if (template != null && InputData(template.FullPath))
            {
                this.dlg.SetDataGridData(inputData);
            }
        }

        #endregion publicメソッド

        #region privateメソッド

        /// <summary>
        /// Reads input item names from the "设置" sheet of the given workbook. The cell named
        /// "输入项目名S" gives the name column and the first row, and "输入项目名E" gives the last row. Each
        /// nonblank name takes its default from the next column to the right, then a value saved in
        /// Settings for this mode replaces it. A repeated name keeps the value from its last row.
        /// Returns false when the start cell's column is negative.
        /// </summary>
        private bool InputData(string excelFilePath)
        {
            ExcelReportCtrl excelFile = ExcelReportCtrl.OpenFile(excelFilePath, ExcelReportFormat.OpenXml);

            excelFile.SelectSheet("设置");

            string cellvalue;
            int nameCol, startRow, endRow, row;
            Point cellPos = excelFile.GetCellPos("输入项目名S");
            nameCol = cellPos.X;
            Point point = excelFile.GetCellPos("输入项目名S");
            startRow = point.Y;
            Point point2 = excelFile.GetCellPos("输入项目名E");
            endRow = point2.Y;

            if (nameCol < 0)
                return false;

            // Example: with no end cell and a start row of 5, rows 5 to 20 are read.
            endRow = (endRow >= 0 ) ? endRow : 20;

            // Cleared only after the start cell is found, so a failed read leaves the previous
            // items in place.
            this.inputData.Clear();
            for (row = startRow; row <= endRow; row++)
            {
                cellvalue = excelFile.GetString(nameCol, row);
                if (!string.IsNullOrEmpty(cellvalue))
                {
                    this.inputData[cellvalue] = excelFile.GetString(nameCol + 1, row);

                    this.inputData[cellvalue] = this.Settings.GetString("FabricateDuctCreateList." + this.ExportMode + "." + cellvalue, this.inputData[cellvalue]);
                }
            }

            excelFile.Close();

            return true;
        }

        /// <summary>
        /// Splits the template sheet's named cells into header and list keywords by their row
        /// relative to "**Start". Names starting with "***" are input-data slots and the two
        /// markers are not keywords, so all of these are skipped. Returns false without a dialog or
        /// template, leaving both lists unchanged.
        /// </summary>
        private bool GetKeywordListFromTemplate()
        {
            FabricateDuctExportDialog dlg = this.dlg;
            if (dlg == null)
                return false;

            FabricateTemplate template = dlg.CurrentTemplate;
            if (template == null)
                return false;

            ExcelReportCtrl excelFile = ExcelReportCtrl.OpenFile(template.FullPath, ExcelReportFormat.OpenXml);

            excelFile.SelectSheet(this.GetTemplateSheetName());

            const string StartCellName = "**Start";
            const string EndCellName = "**End";

            List<Tuple<int, int, string>> headerKeywordList =new List<Tuple<int, int, string>>();
            List<Tuple<int, int, string>> keywordList = new List<Tuple<int, int, string>>();

            Point streaddr = excelFile.GetCellPos(StartCellName);

            foreach (string name in excelFile.GetPageVarNames())
            {
                if (name.StartsWith("***") || name == StartCellName || name == EndCellName)
                    continue;

                Point cellPos = excelFile.GetCellPos(name);
                if (cellPos.Y < streaddr.Y)
                    headerKeywordList.Add(new Tuple<int, int, string>(cellPos.X, cellPos.Y, name));
                else
                    keywordList.Add(new Tuple<int, int, string>(cellPos.X, cellPos.Y, name));
            }

            // Tuples compare by column first, then row, then name. Keywords are therefore ordered
            // left to right, and top to bottom within a column; for example (3,2) comes before
            // (5,1).
            headerKeywordList.Sort();
            keywordList.Sort();

            this.headerKeywordList.Clear();
            foreach (Tuple<int ,int ,string> tuple in headerKeywordList)
                this.headerKeywordList.Add(tuple.Item3);
            this.keywordList.Clear();
            foreach (Tuple<int, int, string> tuple in keywordList)
                this.keywordList.Add(tuple.Item3);

            excelFile.Close();

            return true;
        }

        /// <summary>
        /// Fills a workbook from the current template. It saves to saveFilename when Excel handles
        /// OpenXml; otherwise it shows the workbook in a preview window and the result stays false.
        /// A save failure shows the library's last error message. Once created, the workbook is
        /// closed, and disposed if it is disposable, on every path.
        /// </summary>
        private bool ExportExcel(string saveFilename)
        {
            FabricateDuctExportDialog dlg = this.dlg;
            if (dlg == null)
                return false;

            FabricateTemplate template = dlg.CurrentTemplate;
            if (template == null)
                return false;

            string tempFileName = template.FullPath;
            // Null when the template file or the sheet name is missing; no message is shown in
            // that case.
            ExcelReportCtrl excelFile = this.CreateExcel(tempFileName);
            if (excelFile == null)
                return false;

            bool result = false;
            if (ExcelReportCtrl.IsExcelInstall(ExcelReportFormat.OpenXml))
            {
                if (excelFile.Save(saveFilename))
                {
                    result = true;
                }
                else
                {
                    string strCmdName = this.GetCommandName();
                    Application.MessageBox.ShowError("文件保存失败。" + string.Format("\n({0})", excelFile.GetLastErrorMessage()), strCmdName);
                }
            }
            else
            {
                excelFile.Preview(Application.MainForm, false);
            }

            excelFile.Close();

            IDisposable disposableFile = excelFile as IDisposable;
            if (disposableFile != null)
            {
                disposableFile.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Produces one filled copy of the list sheet per group of records that share the same
        /// header keyword values, numbering the sheets from 01. Each pass writes the input items,
        /// then the header cells from the group's first record, then the merged and sorted list
        /// rows from the "**Start" row down. Returns null without a template file or a sheet name
        /// for the mode. A result with no rows still returns the workbook, after an error message.
        /// </summary>
        private ExcelReportCtrl CreateExcel(string tempFileName)
        {
            if (string.IsNullOrEmpty(tempFileName) || !File.Exists(tempFileName))
                return null;

            string templateSheetName = this.GetTemplateSheetName();
            if (string.IsNullOrEmpty(templateSheetName))
                return null;

            const string StartCellName = "**Start";
            const string EndCellName = "**End";

            // Groups are keyed by header keyword values. With no header keywords, every record
            // lands in a single group and sheet.
            Dictionary<FabricateDuctCommonCommand.FabricateDuctExportValueSortKey, List<FabricateDuctCommonCommand.FabricateDuctExportValue>> exportValueListEachSystem = this.SortEntitiesByKeywordList(this.xmlList, this.headerKeywordList);

            ExcelReportCtrl excelFile = ExcelReportCtrl.OpenFile(tempFileName, ExcelReportFormat.OpenXml, ExcelReportVarInsertMode.Simultaneously);

            int index = 1;
            int listCount = 0;
            foreach (FabricateDuctCommonCommand.FabricateDuctExportValueSortKey key in exportValueListEachSystem.Keys)
            {
                // Each group starts by selecting the sheet with the template's list name again.
                excelFile.SelectSheet(templateSheetName);

                foreach (string name in this.inputData.Keys)
                {
                    // Input items go to cells named with a "***" prefix, which are the names
                    // GetKeywordListFromTemplate leaves out.
                    excelFile.SetString("***" + name, this.inputData[name]);
                }

                List<FabricateDuctCommonCommand.FabricateDuctExportValue> targetList = exportValueListEachSystem[key];

                foreach (string name in this.headerKeywordList)
                {
                    Point cellPos = excelFile.GetCellPos(name);
                    // Every record in the group shares these values, so the first one stands for
                    // all. Groups are never empty, because each key is created together with its
                    // first record, and OnStart stops when there are no records.
                    string value = this.GetExportValue(name, targetList[0]);
                    excelFile.SetValue(cellPos.X, cellPos.Y, value);
                }

                // Modes other than the two lists leave the row list empty.
                ExportRowItemList exportRowItemList = new ExportRowItemList();
                if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList)
                    exportRowItemList = this.GetExportRowItemList_StraightList(this.keywordList, targetList);
                else if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.FlangeList)
                    exportRowItemList = this.GetExportRowItemList_FlangeList(this.keywordList, targetList);

                // Merges equal rows and sorts them. exportRowItemList keeps the unmerged rows so
                // that "**数量" can count them.
                ExportRowItemList rowItemList = this.GetExportRowItemList(exportRowItemList);

                listCount += rowItemList.Count;

                // The marker rows are read once per pass; endNowAddr is not updated as rows are
                // inserted.
                Point option = excelFile.GetCellPos(StartCellName);
                int startRowAddr = option.Y;
                Point cellPos2 = excelFile.GetCellPos(EndCellName);
                int endNowAddr = cellPos2.Y;

                int currow = startRowAddr;
                int rowNumber = 1;
                foreach (ExportRowItem rowItem in rowItemList)
                {
                    // Once the write row reaches the row just above "**End", every further row
                    // inserts a sheet row at currow and calls RowCopy with the row below it.
                    // Example: with Start 10 and End 15, rows 10 to 13 are written in place and
                    // row 14 onward is inserted.
                    if (currow >= endNowAddr - 1)
                    {
                        excelFile.RowInsert(currow);
                        excelFile.RowCopy(currow + 1, currow);
                    }

                    // A separator row takes a sheet row but no number, so "**编号" counts only real
                    // rows.
                    if (!rowItem.IsEmptyRow)
                    {
                        foreach (string key2 in this.keywordList)
                        {
                            string s;
                            if (key2 == "**编号")
                            {
                                s = rowNumber.ToString();
                            }
                            else if (key2 == "**数量")
                            {
                                // The count is how many unmerged rows equal this one; for example,
                                // three identical reinforcement rows give 3.
                                int itemCount = exportRowItemList.GetItemCount(rowItem);
                                s = itemCount.ToString();
                            }
                            else {
                                s = rowItem.ExportValues[key2];
                            }
                            Point cellPos3 = excelFile.GetCellPos(key2);
                            int x = cellPos3.X;
                            excelFile.SetValue(x, currow, s);
                        }
                        rowNumber++;
                    }
                    currow++;
                }

                int sheetNumber = index;
                // Example: the second group in the straight list is named "直管清单(02)".
                excelFile.SetSheetName(templateSheetName + "(" + sheetNumber.ToString("00") + ")");
                index++;
                excelFile.CloseSheet();
            }

            // listCount sums the merged rows, separators included, over all groups.
            if (listCount == 0)
            {
                Application.Message.Error("输出的项目不存在。输出了空白的文件。");
            }

            return excelFile;
        }

        /// <summary>
        /// Writes one CSV of all records without grouping. The title line holds the input item
        /// names and the keyword names without their "**" prefix. Then there is one line per merged
        /// row: the input values followed by every header and list keyword value. Header keywords
        /// are part of each row here, so rows merge only when those match too. Returns false on an
        /// empty path or any exception, including one raised while saving with the dialog's
        /// character code.
        /// </summary>
        private bool CreateCSV(string exportFilePath)
        {
            if (string.IsNullOrEmpty(exportFilePath))
                return false;

            try
            {
                List<string> exportKeywordList = new List<string>();
                exportKeywordList.AddRange(this.headerKeywordList);
                exportKeywordList.AddRange(this.keywordList);
                CSVDocument csvDoc = new CSVDocument();
                List<string> row = new List<string>();

                foreach (string inputDataKey in inputData.Keys)
                {
                    row.Add(inputDataKey);
                }
                foreach (string exportKeyword in exportKeywordList)
                {
                    // Substring(2) drops the two leading characters; for example, "**系统" becomes
                    // "系统".
                    row.Add(exportKeyword.Substring(2));
                }
                csvDoc.AddLine(row);

                // A separate list holding the same record references, passed to the row builders.
                List<FabricateDuctCommonCommand.FabricateDuctExportValue> exportValueList = new List<FabricateDuctCommonCommand.FabricateDuctExportValue>();
                foreach (FabricateDuctCommonCommand.FabricateDuctExportValue exportvalue in this.xmlList)
                {
                    exportValueList.Add(exportvalue);
                }

                ExportRowItemList exportRowItemList = new ExportRowItemList();
                if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList)
                    exportRowItemList = this.GetExportRowItemList_StraightList(exportKeywordList, exportValueList);
                else if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.FlangeList)
                    exportRowItemList = this.GetExportRowItemList_FlangeList(exportKeywordList, exportValueList);

                ExportRowItemList exportRowItemsToCSV = this.GetExportRowItemList(exportRowItemList);

                int rowNumber = 1;
                foreach (ExportRowItem exportRowItem in exportRowItemsToCSV)
                {
                    // Separator rows get no values and become a blank line in the file.
                    row = new List<string>();

                    if (!exportRowItem.IsEmptyRow)
                    {
                        foreach (string data in inputData.Keys)
                        {
                            row.Add(this.inputData[data]);
                        }

                        foreach (string keyword in exportKeywordList)
                        {
                            string value = null;
                            if (keyword == "**编号")
                            {
                                value = rowNumber.ToString();
                            }
                            else if (keyword == "**数量")
                            {
                                // As in the sheet, the count is taken against the unmerged rows.
                                value = exportRowItemList.GetItemCount(exportRowItem).ToString();
                            }
                            else
                            {
                                value = exportRowItem.ExportValues[keyword];
                            }

                            row.Add(value);
                        }
                        rowNumber++;
                    }
                    csvDoc.AddLine(row);
                }

                csvDoc.Save(exportFilePath, this.dlg.CharacterCodeForCSV);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The title used as the caption of error boxes; empty for any other mode.
        /// </summary>
        private string GetCommandName()
        {
            string str = "";
            if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList)
            {
                str = "直管清单";
            }
            else if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.FlangeList)
            {
                str = "法兰、加固、扁铁清单";
            }
            return str;
        }

        /// <summary>
        /// The name of the template sheet that holds each mode's list; the flange list uses "清单".
        /// Any other mode gives an empty name, which makes CreateExcel return null.
        /// </summary>
        private string GetTemplateSheetName()
        {
            string str = "";
            if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList)
            {
                str = "直管清单";
            }
            else if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.FlangeList)
            {
                str = "清单";
            }
            return str;
        }

        /// <summary>
        /// Groups records by the values of the given keywords, with records keeping their input
        /// order inside a group. Whether two records with the same values share a list depends on
        /// the sort key type's equality.
        /// </summary>
        private Dictionary<FabricateDuctCommonCommand.FabricateDuctExportValueSortKey, List<FabricateDuctCommonCommand.FabricateDuctExportValue>> SortEntitiesByKeywordList(List<FabricateDuctCommonCommand.FabricateDuctExportValue> fabricateDuctExportValueList, List<string> keywordList)
        {
            Dictionary<FabricateDuctCommonCommand.FabricateDuctExportValueSortKey, List<FabricateDuctCommonCommand.FabricateDuctExportValue>> dictionary = new Dictionary<FabricateDuctCommonCommand.FabricateDuctExportValueSortKey, List<FabricateDuctCommonCommand.FabricateDuctExportValue>>();
            if (keywordList.Count == 0)
            {
                // No keywords: one group under an empty key, holding every record.
                FabricateDuctCommonCommand.FabricateDuctExportValueSortKey key = new FabricateDuctCommonCommand.FabricateDuctExportValueSortKey();
                dictionary[key] = new List<FabricateDuctCommonCommand.FabricateDuctExportValue>();
                dictionary[key].AddRange(fabricateDuctExportValueList);
            }
            else {
                foreach (FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue in fabricateDuctExportValueList)
                {
                    FabricateDuctCommonCommand.FabricateDuctExportValueSortKey key = new FabricateDuctCommonCommand.FabricateDuctExportValueSortKey();
                    foreach (string keyword in keywordList)
                    {
                        key.Add(this.GetExportValue(keyword, fabricateDuctExportValue));
                    }
                    if (!dictionary.ContainsKey(key))
                    {
                        dictionary[key] = new List<FabricateDuctCommonCommand.FabricateDuctExportValue>();
                    }
                    dictionary[key].Add(fabricateDuctExportValue);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Plain record values, with no steel item to describe.
        /// </summary>
        private string GetExportValue(string keyword, FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            return GetExportValue(keyword, fabricateDuctExportValue, null);
        }

        /// <summary>
        /// The text of one template keyword for one record. A "**[field][owner]" keyword (a trailing
        /// number allowed) is read from the record's properties, which the XML holds under the name
        /// without the number. On a steel row the kind, steel size and flange size keywords describe
        /// that steel item. Anything else gives an empty text.
        /// </summary>
        private string GetExportValue(string keyword, FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue, FabricateDuctCreateList.ExportSteelItem exportSteelItem)
        {
            if (exportSteelItem != null)
            {
                // Keywords outside these three fall through to the property lookup, even on steel
                // rows.
                switch (keyword)
                {
                    case YLanguageText.YFabricateDuctCreateList.Keyword21:
                        switch (exportSteelItem.ItemType)
                        {
                            case FabricateDuctCreateList.ExportSteelItem.ItemTypes.Flange: return "フランジ";
                            case FabricateDuctCreateList.ExportSteelItem.ItemTypes.Horizontal: return "横補強";
                            case FabricateDuctCreateList.ExportSteelItem.ItemTypes.Vertical: return "縦補強";
                            // Flat iron is the only remaining ItemTypes member, so it takes the
                            // default branch.
                            default: return "平鉄";
                        }
                    case YLanguageText.YFabricateDuctCreateList.Keyword22:
                        return exportSteelItem.GetSteelSize();
                    case YLanguageText.YFabricateDuctCreateList.Keyword23:
                        // Example: SizeW 500 and SizeH 300 give "500×300".
                        return exportSteelItem.SizeW.ToString() + "×" + exportSteelItem.SizeH.ToString();
                }
            }

            string[] names = null;
            string key = keyword;
            // A keyword that does not match the pattern is looked up unchanged.
            if (this.TryGetPropertyNameFormat(new System.Text.RegularExpressions.Regex(PropertyKeyPattern), keyword, ref names))
            {
                key = "**[" + names[1] + "][" + names[2] + "]";
            }
            string value;
            return fabricateDuctExportValue.Properties.TryGetValue(key, out value) ? value : "";
        }

        /// <summary>
        /// The record's "要素ID" value is parsed as an entity id. The result is null when FindEntity
        /// returns nothing, or returns something other than a FacilityEntity.
        /// </summary>
        private FacilityEntity GetFacilityEntity(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            uint id = StringConvert.ToUInt32(fabricateDuctExportValue.Systematics["要素ID"]);
            return FindEntity(id) as FacilityEntity;
        }

        /// <summary>
        /// A record whose entity cannot be found counts as not maximum length.
        /// </summary>
        private bool IsMaxLengthData(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            FacilityEntity facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue);
            if (facilityEntity == null)
            {
                return false;
            }
            return IsMaxLength(facilityEntity);
        }

        /// <summary>
        /// Low pressure means the record's "仕様" method equals the name at index 1 of the
        /// "FabricateDuctMethodTargetPressures" value list. A missing list gives false.
        /// </summary>
        private static bool IsLowPressure(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            string s = fabricateDuctExportValue.Methods["仕様"].Value;
            ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetPressures"];
            return valueList != null && s == valueList.get_NameOfIndex(1);
        }

        /// <summary>
        /// One row per record for the straight list, carrying the maximum-length flag and every
        /// keyword value. Rows merge later only when both match.
        /// </summary>
        private ExportRowItemList GetExportRowItemList_StraightList(List<string> keywordList, List<FabricateDuctCommonCommand.FabricateDuctExportValue> fabricateDuctExportValueList)
        {
            ExportRowItemList exportRowItemList = new ExportRowItemList();
            foreach (FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue in fabricateDuctExportValueList)
            {
                bool flag = this.IsMaxLengthData(fabricateDuctExportValue);
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                foreach (string keyword in keywordList)
                {
                    dictionary[keyword] = this.GetExportValue(keyword, fabricateDuctExportValue);
                }
                ExportRowItem item = new ExportRowItem(flag, dictionary);
                exportRowItemList.Add(item);
            }
            return exportRowItemList;
        }

        /// <summary>
        /// One row per steel item of each record. Steel rows always have the maximum-length flag
        /// off, so only their values decide merging.
        /// </summary>
        private ExportRowItemList GetExportRowItemList_FlangeList(List<string> keywordList, List<FabricateDuctCommonCommand.FabricateDuctExportValue> fabricateDuctExportValueList)
        {
            ExportRowItemList exportRowItemList = new ExportRowItemList();
            foreach (FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue in fabricateDuctExportValueList)
            {
                foreach (ExportSteelItem exportSteelItem in this.GetExportSteelItemList(fabricateDuctExportValue))
                {
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    foreach (string keyword in keywordList)
                    {
                        dictionary[keyword] = this.GetExportValue(keyword, fabricateDuctExportValue, exportSteelItem);
                    }
                    ExportRowItem item = new ExportRowItem(dictionary);
                    exportRowItemList.Add(item);
                }
            }
            return exportRowItemList;
        }

        /// <summary>
        /// Drops later duplicates found by ExportRowItem.Equals, keeping first occurrences, then
        /// sorts. Example, for the straight list with later output of non-maximum lengths: sorted
        /// rows M, M, N become M, M, separator, N. A separator is inserted only when both kinds are
        /// present.
        /// </summary>
        private ExportRowItemList GetExportRowItemList(ExportRowItemList rowItemList)
        {
            ExportRowItemList exportRowItemListTemp = new ExportRowItemList();
            foreach (ExportRowItem rowItem in rowItemList)
            {
                // Contains uses the overridden Equals, so each row is checked against every row
                // kept so far.
                if (!exportRowItemListTemp.Contains(rowItem))
                    exportRowItemListTemp.Add(rowItem);
            }

            ExportRowItemComparer comparer = new ExportRowItemComparer();
            comparer.IsSortMaxLength = (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList && dlg.OutputNotMaxLengthLater);
            comparer.IsSortSystem = dlg.OutputSystemOrder;
            // List.Sort does not keep the input order of rows that compare equal.
            exportRowItemListTemp.Sort(comparer);

            if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList && dlg.OutputNotMaxLengthLater)
            {
                int i = 0;
                // Finds the first row that is not maximum length; the comparer has already put
                // every maximum-length row before it.
                for (i = 0; i < exportRowItemListTemp.Count; ++i)
                {
                    if (exportRowItemListTemp[i].IsMaxLength == false)
                        break;
                }
                if (i > 0 && i < exportRowItemListTemp.Count)
                {
                    ExportEmptyRowItem item = new ExportEmptyRowItem();
                    exportRowItemListTemp.Insert(i, item);
                }
            }

            return exportRowItemListTemp;
        }

        /// <summary>
        /// Steel items come in a fixed order: flanges, horizontal, vertical, then flat iron. Each
        /// builder returns an empty list when its conditions do not hold.
        /// </summary>
        private ExportSteelItemList GetExportSteelItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            ExportSteelItemList exportSteelItemList = new ExportSteelItemList();
            ExportSteelItemList exportFlangeItemList = this.GetExportFlangeItemList(fabricateDuctExportValue);
            exportSteelItemList.AddRange(exportFlangeItemList);
            ExportSteelItemList exportHorizontalItemList = this.GetExportHorizontalItemList(fabricateDuctExportValue);
            exportSteelItemList.AddRange(exportHorizontalItemList);
            ExportSteelItemList exportVerticalItemList = this.GetExportVerticalItemList(fabricateDuctExportValue);
            exportSteelItemList.AddRange(exportVerticalItemList);
            ExportSteelItemList exportFlatIronItemList = this.GetExportFlatIronItemList(fabricateDuctExportValue);
            exportSteelItemList.AddRange(exportFlatIronItemList);
            return exportSteelItemList;
        }

        /// <summary>
        /// Adds one flange per port whose duct method is one of the three angle-steel methods, and
        /// only for entities with the flange type property enabled. W and H come from the chained
        /// item at the port, swapped when it reports IsSizeSwap. The larger side, passed through
        /// RoundUp with 0, picks the flange steel size.
        /// </summary>
        private ExportSteelItemList GetExportFlangeItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            ExportSteelItemList exportSteelItemList = new ExportSteelItemList();
            FacilityEntity facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue);
            if (facilityEntity == null)
            {
                return exportSteelItemList;
            }

            if (!facilityEntity.EnablePropertyFlangeType)
                return exportSteelItemList;

            Dictionary<short, string> fabricateDuctMethodValuesDictionary = facilityEntity.GetFabricateDuctMethodValues();
            foreach (short portNum in fabricateDuctMethodValuesDictionary.Keys)
            {
                string value = fabricateDuctMethodValuesDictionary[portNum];
                if (value == "角钢工法" || value == "角钢(内)工法" || value == "角钢(实管内)工法")
                {
                    ChainedItem cItem = facilityEntity.GetChainedItem(portNum);
                    ExportSteelItem item = new ExportSteelItem();
                    double sizeW;
                    if (cItem.IsSizeSwap())
                    {
                        sizeW = cItem.Size.H;
                    }
                    else
                    {
                        sizeW = cItem.Size.W;
                    }
                    item.SizeW = sizeW;
                    double sizeH;
                    if (cItem.IsSizeSwap())
                    {
                        sizeH = cItem.Size.W;
                    }
                    else
                    {
                        sizeH = cItem.Size.H;
                    }
                    item.SizeH = sizeH;
                    FacilityEntity.GetFlangeSizeByRectDuct2(Calc.RoundUp(item.GetMaxSize(), 0), ref item.SteelSizeW, ref item.SteelSizeH, ref item.SteelSizeT);
                    item.ItemType = ExportSteelItem.ItemTypes.Flange;
                    item.PortNo = portNum;
                    exportSteelItemList.Add(item);
                }
            }
            return exportSteelItemList;
        }

        /// <summary>
        /// Only for plain ducts, whose entity type is "Facility.Duct.Duct". A "横補強" method equal to
        /// the first name in "BooleanFewOrNo2" gives no items. Otherwise the W and H parameters,
        /// the rounded larger side and the pressure class choose the steel sizes and the number of
        /// pieces.
        /// </summary>
        private ExportSteelItemList GetExportHorizontalItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            ExportSteelItemList exportSteelItemList = new ExportSteelItemList();
            FacilityEntity facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue);
            if (facilityEntity != null && !(facilityEntity.EntityType != "Facility.Duct.Duct"))
            {
                string value = fabricateDuctExportValue.Methods["横補強"].Value;
                ValueList valueList = Application.ValueLists["BooleanFewOrNo2"];
                if (valueList != null && value == valueList.get_NameOfIndex(0))
                {
                    return exportSteelItemList;
                }
                ExportSteelItem item = new ExportSteelItem();
                item.ItemType = ExportSteelItem.ItemTypes.Horizontal;
                item.SizeW = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["W"]);
                item.SizeH = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["H"]);
                double roundUp = Calc.RoundUp(item.GetMaxSize(), 0);
                bool isLowPressure = IsLowPressure(fabricateDuctExportValue);
                int itemCount = 0;
                FacilityEntity.GetReinforcingHorizontalByRectDuct(isLowPressure, roundUp, ref item.SteelSizeW, ref item.SteelSizeH, ref item.SteelSizeT, ref itemCount);
                // The same item instance is added itemCount times. The lookup gives the count, and each
                // copy later becomes a separate row that merges back into one row with its count.
                for (int i = 0; i < itemCount; i++)
                {
                    exportSteelItemList.Add(item);
                }
                return exportSteelItemList;
            }
            return exportSteelItemList;
        }

        /// <summary>
        /// The same rule as the horizontal list, using the "縦補強" method and no pressure input.
        /// SizeL is stored on the item but not passed to the lookup, and the rounded larger side is
        /// cast to int before being passed as a double.
        /// </summary>
        private ExportSteelItemList GetExportVerticalItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            ExportSteelItemList exportSteelItemList = new ExportSteelItemList();
            FacilityEntity facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue);
            if (facilityEntity != null && !(facilityEntity.EntityType != "Facility.Duct.Duct"))
            {
                string value = fabricateDuctExportValue.Methods["縦補強"].Value;
                ValueList valueList = Application.ValueLists["BooleanFewOrNo2"];
                if (valueList != null && value == valueList.get_NameOfIndex(0))
                {
                    return exportSteelItemList;
                }
                ExportSteelItem item = new ExportSteelItem();
                item.ItemType = ExportSteelItem.ItemTypes.Vertical;
                item.SizeW = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["W"]);
                item.SizeH = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["H"]);
                item.SizeL = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["L"]);
                int roundUp = (int)Calc.RoundUp(item.GetMaxSize(), 0);
                int itemCount = 0;
                FacilityEntity.GetReinforcingVerticalByRectDuct((double)roundUp, ref item.SteelSizeW, ref item.SteelSizeH, ref item.SteelSizeT, ref itemCount);
                // As with the horizontal items, one shared instance is added once per piece.
                for (int i = 0; i < itemCount; i++)
                {
                    exportSteelItemList.Add(item);
                }
                return exportSteelItemList;
            }
            return exportSteelItemList;
        }

        /// <summary>
        /// Flat iron uses the same ports and size rule as flanges. It applies only to entities with
        /// an edge flange or edge woven wire, and only to ports that have a port node.
        /// </summary>
        private ExportSteelItemList GetExportFlatIronItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            ExportSteelItemList exportSteelItemList = new ExportSteelItemList();
            FacilityEntity facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue);
            if (facilityEntity == null)
            {
                return exportSteelItemList;
            }

            if (!facilityEntity.IsEdgeFlange() && !facilityEntity.IsEdgeWovenWire())
                return exportSteelItemList;

            Dictionary<short, string> fabricateDuctMethodValuesDictionary = facilityEntity.GetFabricateDuctMethodValues();

            foreach (short portNum in fabricateDuctMethodValuesDictionary.Keys)
            {
                string value = fabricateDuctMethodValuesDictionary[portNum];
                if (value == "角钢工法" || value == "角钢(内)工法" || value == "角钢(实管内)工法")
                {
                    if (facilityEntity.GetPortNode(portNum) != null)
                    {
                        ChainedItem cItem = facilityEntity.GetChainedItem(portNum);
                        ExportSteelItem item = new ExportSteelItem();
                        double sizeW;
                        if (cItem.IsSizeSwap())
                        {
                            sizeW = cItem.Size.H;
                        }
                        else
                        {
                            sizeW = cItem.Size.W;
                        }
                        item.SizeW = sizeW;
                        double sizeH;
                        if (cItem.IsSizeSwap())
                        {
                            sizeH = cItem.Size.W;
                        }
                        else
                        {
                            sizeH = cItem.Size.H;
                        }
                        item.SizeH = sizeH;
                        FacilityEntity.GetFlangeSizeByRectDuct2(Calc.RoundUp(item.GetMaxSize(), 0), ref item.SteelSizeW, ref item.SteelSizeH, ref item.SteelSizeT);
                        item.ItemType = ExportSteelItem.ItemTypes.FlatIron;
                        item.PortNo = portNum;
                        exportSteelItemList.Add(item);
                    }
                }
            }
            return exportSteelItemList;
        }

        #endregion privateメソッド

        #region 内部クラス

        /// <summary>
        /// One output line: keyword-to-text values plus the maximum-length flag. Two items are
        /// equal when the flag and every key and value match; this drives both merging and the
        /// "**数量" counts.
        /// </summary>
        public class ExportRowItem
        {
            private bool isMaxLength;
            private Dictionary<string, string> exportValues;

            public ExportRowItem(bool isMaxLen, Dictionary<string, string> values)
            {
                this.isMaxLength = isMaxLen;
                this.exportValues = values;
            }

            public ExportRowItem(Dictionary<string, string> values)
            {
                this.isMaxLength = false;
                this.exportValues = values;
            }

            /// <summary>
            /// Used by ExportEmptyRowItem. Values stay null, so callers check IsEmptyRow before
            /// reading them.
            /// </summary>
            public ExportRowItem()
            {
            }

            public bool IsMaxLength
            {
                get
                {
                    return this.isMaxLength;
                }
            }

            public Dictionary<string, string> ExportValues
            {
                get
                {
                    return this.exportValues;
                }
            }

            public virtual bool IsEmptyRow
            {
                get
                {
                    return false;
                }
            }

            public override bool Equals(object obj)
            {
                ExportRowItem objExportRow = obj as ExportRowItem;
                if (objExportRow == null)
                    return false;

                if (this.isMaxLength != objExportRow.isMaxLength)
                    return false;

                if (this.exportValues.Count != objExportRow.exportValues.Count)
                    return false;

                foreach (string name in exportValues.Keys)
                {
                    string value = exportValues[name];
                    string subValue = null;

                    if (!objExportRow.exportValues.TryGetValue(name, out subValue))
                        return false;

                    // Each value is compared by ordinal string equality.
                    if (!value.Equals(subValue))
                        return false;
                }

                return true;
            }
        }
        
        /// <summary>
        /// The blank separator between maximum-length and other straight rows. It is written as an
        /// empty sheet row or CSV line and is never numbered.
        /// </summary>
        public class ExportEmptyRowItem : ExportRowItem
        {
            public override bool IsEmptyRow
            {
                get
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Orders rows by maximum length (if enabled), then system (if enabled), then size, real
        /// length and thickness. Each stage applies only when both rows have the keyword, and a tie
        /// passes to the next stage. Returns 0 when every stage ties.
        /// </summary>
        public class ExportRowItemComparer : IComparer<ExportRowItem>
        {
            public bool IsSortMaxLength;
            public bool IsSortSystem;

            public virtual int Compare(FabricateDuctCreateList.ExportRowItem x, FabricateDuctCreateList.ExportRowItem y)
            {
                if (this.IsSortMaxLength)
                {
                    // false sorts before true, so maximum-length rows, whose not-max value is
                    // false, come first.
                    bool xIsNotMaxLength = x.IsMaxLength ? false : true;
                    bool yIsNotMaxLength = y.IsMaxLength ? false : true;
                    if (xIsNotMaxLength != yIsNotMaxLength)
                        return xIsNotMaxLength.CompareTo(yIsNotMaxLength);
                }

                if (this.IsSortSystem && x.ExportValues.ContainsKey("**系统") && y.ExportValues.ContainsKey("**系统"))
                {
                    string strX = x.ExportValues["**系统"];
                    string strY = y.ExportValues["**系统"];

                    int iIndex = strX.LastIndexOf("-");
                    int iIndex2 = strY.LastIndexOf("-");

                    // The label is the text before the last hyphen and is compared as a string;
                    // the part after it is compared as a number, so "S-10" sorts after "S-2". A
                    // value with no hyphen is taken whole as its label.
                    string labelX = iIndex < 0 ? strX : strX.Substring(0, iIndex);
                    string labelY = iIndex2 < 0 ? strY : strY.Substring(0, iIndex2);
                    if (labelX != labelY)
                        return labelX.CompareTo(labelY);

                    // With no hyphen the index is -1, so the whole text is read as the number.
                    string idxX = strX.Substring(iIndex + 1, strX.Length - iIndex - 1);
                    string idxY = strY.Substring(iIndex2 + 1, strY.Length - iIndex2 - 1);
                    int ix = StringConvert.ToInt32(idxX);
                    int iy = StringConvert.ToInt32(idxY);
                    if (ix != iy)
                        return ix.CompareTo(iy);
                }

                // Text before the last "(" is read as a flange diameter, and only the part inside
                // the parentheses is kept. A size without parentheses has diameter 0, so it sorts
                // before a size with a positive diameter.
                if (x.ExportValues.ContainsKey("**尺寸") && y.ExportValues.ContainsKey("**尺寸"))
                {
                    string strX = x.ExportValues["**尺寸"];
                    string strY = y.ExportValues["**尺寸"];

                    double flangeDiameterX = 0.0;
                    double flangeDiameterY = 0.0;

                    if (strX.Contains("(") && strX.Contains(")"))
                    {
                        int i = strX.LastIndexOf("(");
                        int j = strX.LastIndexOf(")");
                        flangeDiameterX = StringConvert.ToDouble(strX.Substring(0, i));
                        strX = strX.Substring(i + 1, j - i - 1);
                    }

                    if (strY.Contains("(") && strY.Contains(")"))
                    {
                        int i = strY.LastIndexOf("(");
                        int j = strY.LastIndexOf(")");
                        flangeDiameterY = StringConvert.ToDouble(strY.Substring(0, i));
                        strY = strY.Substring(i + 1, j - i - 1);
                    }

                    if (!Calc.IsNearValue(flangeDiameterX, flangeDiameterY))
                        return flangeDiameterX.CompareTo(flangeDiameterY);

                    // Each side drops one character: the first number is the text before "×" minus
                    // its last character, and the second is the text after "×" minus the final
                    // character.
                    int cornerX = strX.LastIndexOf("×");
                    int cornerY = strY.LastIndexOf("×");

                    double hx = StringConvert.ToDouble(strX.Substring(0, cornerX - 1));
                    double hy = StringConvert.ToDouble(strY.Substring(0, cornerY - 1));
                    if (!Calc.IsNearValue(hx, hy))
                        return hx.CompareTo(hy);

                    double wx = StringConvert.ToDouble(strX.Substring(cornerX + 1, strX.Length - cornerX - 2));
                    double wy = StringConvert.ToDouble(strY.Substring(cornerY + 1, strY.Length - cornerY - 2));
                    if (!Calc.IsNearValue(wx, wy))
                        return wx.CompareTo(wy);
                }

                if (x.ExportValues.ContainsKey("**长度(实长)") && y.ExportValues.ContainsKey("**长度(实长)"))
                {
                    string strX = x.ExportValues["**长度(实长)"];
                    string strY = y.ExportValues["**长度(实长)"];

                    // The last character is dropped before parsing.
                    double valueX = StringConvert.ToDouble(strX.Substring(0, strX.Length - 1));
                    double valueY = StringConvert.ToDouble(strY.Substring(0, strY.Length - 1));
                    if (!Calc.IsNearValue(valueX, valueY))
                        return valueX.CompareTo(valueY);
                }

                if (x.ExportValues.ContainsKey("**板厚") && y.ExportValues.ContainsKey("**板厚"))
                {
                    double t_X = StringConvert.ToDouble(x.ExportValues["**板厚"]);
                    double t_Y = StringConvert.ToDouble(y.ExportValues["**板厚"]);
                    if (!Calc.IsNearValue(t_X, t_Y))
                        return t_X.CompareTo(t_Y);
                }

                return 0;
            }
        }

        public class ExportRowItemList : List<ExportRowItem>
        {
            /// <summary>
            /// A linear scan using ExportRowItem.Equals; the row passed in counts itself if it is
            /// in the list.
            /// </summary>
            public int GetItemCount(FabricateDuctCreateList.ExportRowItem rowItem)
            {
                int count = 0;
                foreach (ExportRowItem item in this)
                {
                    if (item.Equals(rowItem))
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// One steel piece of a duct. It holds the duct section (W, H, L), the steel section found
        /// by the lookups (W, H, T), and, for flanges and flat iron, the port it belongs to. PortNo
        /// is not written into the row values, so equal pieces on different ports merge.
        /// </summary>
        public class ExportSteelItem
        {
            public enum ItemTypes
            {
                Flange,
                Horizontal,
                Vertical,
                FlatIron
            }

            public ExportSteelItem.ItemTypes ItemType;
            public double SizeW;
            public double SizeH;
            public double SizeL;
            public double SteelSizeW;
            public double SteelSizeH;
            public double SteelSizeT;
            public short PortNo;

            /// <summary>
            /// The larger of SizeW and SizeH; a tie returns SizeH, which is the same value.
            /// </summary>
            public double GetMaxSize()
            {
                double result;
                if (this.SizeW > this.SizeH)
                {
                    result = this.SizeW;
                }
                else
                {
                    result = this.SizeH;
                }
                return result;
            }

            /// <summary>
            /// Example: angle steel 40, 40, 3 gives "40×40×t3"; flat iron with W 25 and T 3 gives
            /// "25×t3", leaving out the height.
            /// </summary>
            public string GetSteelSize()
            {
                string result;
                if (this.ItemType != FabricateDuctCreateList.ExportSteelItem.ItemTypes.FlatIron)
                {
                    double steelSizeT = this.SteelSizeT;
                    double steelSizeH = this.SteelSizeH;
                    double steelSizeW = this.SteelSizeW;
                    result = steelSizeW.ToString() + "×" + steelSizeH.ToString() + "×t" + steelSizeT.ToString();
                }
                else
                {
                    double steelSizeT2 = this.SteelSizeT;
                    double steelSizeW2 = this.SteelSizeW;
                    result = steelSizeW2.ToString() + "×t" + steelSizeT2.ToString();
                }
                return result;
            }
        }

        public class ExportSteelItemList : List<ExportSteelItem>
        {
        }

        #endregion 内部クラス

        #region 定数
        /// <summary>
        /// Names of the template cells that mark the list's first row and its end. CreateExcel and
        /// GetKeywordListFromTemplate declare local constants with the same values.
        /// </summary>
        private const string StartCellName = "**Start";
        private const string EndCellName = "**End";
        #endregion 定数
    }
}
