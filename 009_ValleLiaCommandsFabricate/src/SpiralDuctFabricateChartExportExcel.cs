/*
 * Exports a numbered spiral-duct fabrication chart to an Excel template and, if the user asks, to
 * a CSV file. ExecuteCommand collects the numbering, template and save settings from a modal
 * dialog and builds a chart document from the database. OutputToExcelReport then fills the opened
 * template. ExportExcelInfo records where each template keyword sits. TryGetReservedValue and
 * OutputToExcelReport_SetReservedValue turn each chart item into cell values or joint-mark images.
 * The control must be opened and filled before it is saved or previewed, then closed, and only
 * after that is the optional CSV written.
 */
using static ValleLia.Application;
using ValleLia.Commands.Common;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// Command that runs the whole export in one pass from OnStart; it holds no state of its own
    /// between calls.
    /// </summary>
    public class SpiralDuctFabricateChartExportExcel : Command
    {
        public SpiralDuctFabricateChartExportExcel()
        {
        }

        /// <summary>
        /// Accepts every invocation; the command and selection arguments are not used.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }
        /// <summary>
        /// Runs the export synchronously and always ends the command afterwards; the bool from
        /// ExecuteCommand is ignored here.
        /// </summary>
        public override void OnStart()
        {
            ExecuteCommand();
            CommandEnd();
        }
        public override void OnEnd()
        {
        }
        /// <summary>
        /// Returns false when the dialog is cancelled or no usable template is chosen, and true
        /// once the report has been saved or previewed. The CSV export and the auto-open step only
        /// run on the true path.
        /// </summary>
        private bool ExecuteCommand()
        {
            //製作集計表ダイアログ。
            NumberingDictionary numberingDictionary =
                NumberingUtility.CreateNumberingDictionary(Database, NumberingKind.SpiralDuct, NumberingClassification.Fabricate);
            // Without numbered routes the user is told to run the numbering command first.
            if (numberingDictionary.IsEmpty)
            {
                ValleLia.Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
            }
            SpiralDuctFabricateChartExportExcelDialog dialog =
                new SpiralDuctFabricateChartExportExcelDialog(
                    DocumentName, FabricateTemplateCommandType.SpiralDuctFabricateChartExcel, numberingDictionary);
            // AcquireParameters is called before the dialog is shown and UpdateParameters after it
            // closes, whatever the dialog result is.
            dialog.AcquireParameters();
            DialogResult dialogResult =
                ValleLia.Application.ModalDialog.Show(dialog, "Cmd.Fabricate.SpiralDuctFabricateChartExportExcelDialog");
            dialog.UpdateParameters();
            if (dialogResult != DialogResult.OK)
            {
                // Keeps the command object reachable up to this point; the same call ends every
                // return path.
                GC.KeepAlive(this);
                return false;
            }
            // Both a template and an Excel document description must be selected. The cast yields
            // null for any other document-info type, which also aborts the export.
            FabricateTemplateInfo templateInfo = dialog.TemplatePanel.SelectedTemplateInfo;
            if (templateInfo == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo =
                dialog.TemplatePanel.SelectedDocumentInfo as TemplateExcelFileDocumentInfo;
            if (templateExcelFileDocumentInfo == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            //製作集計表作成ドキュメント。
            NumberingDictionary useNumberingDictionary =
                numberingDictionary.GetFilteredDictionary(dialog.NumberAndAttributePanel.SelectedNumberingKeys);

            //ダイアログの設定項目。
            SpiralDuctFabricateChartCreateOption chartCreateOption =
                new SpiralDuctFabricateChartCreateOption();
            // False makes the name and number columns use the block key's Name and Number rather
            // than NameAndNumber and part numbers; the same flag is passed on to
            // OutputToExcelReport.
            chartCreateOption.IsUseUnitNumber = false;
            SpiralDuctFabricateChartCreateDocument chartCreateDocument =
                (SpiralDuctFabricateChartCreateDocument)new SpiralDuctFabricateChartCreateUtility().
                    NewChartCreateDocument(
                        Database, useNumberingDictionary, templateExcelFileDocumentInfo,
                        dialog.NumberAndAttributePanel.Attributes, chartCreateOption);
            //テンプレートExcelFile編集用。
            ExcelReportVarInsertMode excelReportVarInsertMode = ExcelReportVarInsertMode.Csharp;
            const string xls = ".xls";
            // The extension is compared in lower case, so both ".xls" and ".XLS" select VBA
            // insertion mode. Any other extension, such as ".xlsx", keeps the C# mode.
            if (templateInfo.Extension.ToLower() == xls)
            {
                excelReportVarInsertMode = ExcelReportVarInsertMode.Vba;
            }
            ExcelReportCtrl excelReportCtrl =
                ExcelReportCtrl.OpenFile(templateInfo.FilePath, excelReportVarInsertMode);
            //テンプレートをデータで埋めます。それをExcelReportControlに設定します。
            OutputToExcelReport(chartCreateOption.IsUseUnitNumber,
                                chartCreateDocument, templateExcelFileDocumentInfo, excelReportCtrl);

            // With Excel installed, the filled workbook is written to the chosen file. Without it,
            // the report is only previewed in the main window and nothing is saved, so isSaveExcel
            // stays false.
            bool isExcelInstall = ExcelReportCtrl.IsExcelInstall();
            bool isSaveExcel = false;
            if (isExcelInstall)
            {
                if (excelReportCtrl.Save(dialog.SaveFileName))
                {
                    isSaveExcel = true;
                }
                else
                {
                    // Appends the control's last error text on a new line after the save failure
                    // message.
                    ValleLia.Application.MessageBox.ShowError(
                        "ファイルの保存に失敗しました。" + string.Format("\n({0})", excelReportCtrl.GetLastErrorMessage()),
                        "加工集計");
                }
            }
            else
            {
                excelReportCtrl.Preview(ValleLia.Application.MainForm, false);
            }
            // The control is closed first, then disposed if it implements IDisposable; it is not
            // used after this point.
            excelReportCtrl.Close();
            IDisposable disposable = excelReportCtrl as IDisposable;
            disposable?.Dispose();
            // The CSV is built from the chart document, not from the Excel file, so it is written
            // even when the Excel save failed or only a preview was shown. It shares the folder
            // and base name of the Excel file, so folder\chart.xlsx becomes folder\chart.csv. It
            // uses the encoding named in the template panel.
            if (dialog.TemplatePanel.IsCsvExport)
            {
                const string backslash = "\\";
                const string csv = ".csv";
                chartCreateDocument.SaveToCsv(
                    Path.GetDirectoryName(dialog.SaveFileName) + backslash
                    + Path.GetFileNameWithoutExtension(dialog.SaveFileName) + csv,
                    Encoding.GetEncoding(dialog.TemplatePanel.CsvEncodeName),
                    templateExcelFileDocumentInfo.PropertyKeys,
                    false, false);
            }
            //Excelで開く。
            if (isExcelInstall && isSaveExcel && dialog.IsAutoOpenExcel)
            {
                // Opening is queued for idle time and only happens when Excel is installed, the
                // save succeeded, auto-open was requested and the file exists.
                if (File.Exists(dialog.SaveFileName))
                {
                    //シェルでファイルを開きます(Excelで開かれます)。
                    ValleLia.Application.Tools.AddOpenFileProcessByIdle(dialog.SaveFileName);
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Map of template keywords to sheet coordinates, built once per export by scanning the
        /// selected sheet. Point.X is the column and Point.Y the row. Keywords that repeat on every
        /// chart row keep only their column. Keywords written once keep their full position.
        /// </summary>
        private class ExportExcelInfo
        {
            /// <summary>
            /// Both row bounds come from the "**Start" and "**End" marker cells.
            /// </summary>
            private int chartFirstRowIndex;//表の開始行。
            private int chartLastRowIndex;//表の終端行。
            //予約語キーと列番号の辞書。
            private Dictionary<string, int> reservedKeywordColumnIndexs;
            //個別予約語キーと座標の辞書。
            private Dictionary<string, System.Drawing.Point> onceReservedKeywordPositions;
            //プロパティキーと列番号の辞書。
            private Dictionary<string, int> propertyKeyColumnIndexs;
            //個別プロパティキーと座標の辞書。
            private Dictionary<string, System.Drawing.Point> oncePropertyKeyPositions;
            //属性キーと座標の辞書。
            private Dictionary<string, System.Drawing.Point> attributeKeywordPositions;
            /// <summary>
            /// Looks up every keyword's cell through GetCellPos. Each dictionary is filled by
            /// indexer, so a keyword listed twice keeps the position from its last lookup.
            /// </summary>
            public ExportExcelInfo(TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo, ExcelReportCtrl excelReportCtrl)
            {
                this.reservedKeywordColumnIndexs = new Dictionary<string, int>();
                this.onceReservedKeywordPositions = new Dictionary<string, System.Drawing.Point>();
                this.propertyKeyColumnIndexs = new Dictionary<string, int>();
                this.oncePropertyKeyPositions = new Dictionary<string, System.Drawing.Point>();
                this.attributeKeywordPositions = new Dictionary<string, System.Drawing.Point>();

                foreach (var reservedKeyword in templateExcelFileDocumentInfo.ReservedKeywords)
                {
                    System.Drawing.Point position = excelReportCtrl.GetCellPos(reservedKeyword);
                    // The date keyword is the one reserved keyword written once. Every other
                    // reserved keyword becomes a per-row column.
                    if (reservedKeyword == "**日付")
                    {
                        this.onceReservedKeywordPositions[reservedKeyword] = position;
                    }
                    else
                    {
                        this.reservedKeywordColumnIndexs[reservedKeyword] = position.X;
                    }
                }
                foreach (var attributeKeyword in templateExcelFileDocumentInfo.AttributeKeywords)
                {
                    System.Drawing.Point position = excelReportCtrl.GetCellPos(attributeKeyword);
                    this.attributeKeywordPositions[attributeKeyword] = position;
                }
                foreach (var propertyKeyword in templateExcelFileDocumentInfo.PropertyKeys)
                {
                    System.Drawing.Point position = excelReportCtrl.GetCellPos(propertyKeyword);
                    // TemplateUtility decides which property keys are filled once and which repeat
                    // on each row.
                    if (TemplateUtility.IsOncePropertyForTemplate(propertyKeyword))
                    {
                        this.oncePropertyKeyPositions[propertyKeyword] = position;
                    }
                    else
                    {
                        this.propertyKeyColumnIndexs[propertyKeyword] = position.X;
                    }
                }
                System.Drawing.Point chartFirstPosition = excelReportCtrl.GetCellPos("**Start");
                this.chartFirstRowIndex = chartFirstPosition.Y;
                System.Drawing.Point chartLastPosition = excelReportCtrl.GetCellPos("**End");
                this.chartLastRowIndex = chartLastPosition.Y;

                GC.KeepAlive(this);
            }

            public int ChartFirstRowIndex
            {
                get
                {
                    return this.chartFirstRowIndex;
                }
            }
            public int ChartLastRowIndex
            {
                get
                {
                    return this.chartLastRowIndex;
                }
            }

            /// <summary>
            /// Each Try method wraps Dictionary.TryGetValue. On a miss the out argument resets the
            /// caller's variable to its default (0 or an empty Point), so callers must check the
            /// bool and not their starting value such as -1.
            /// </summary>
            public bool TryGetReservedKeywordColumnIndex(string keyword, ref int columnIndex)
            {
                bool result = this.reservedKeywordColumnIndexs.TryGetValue(keyword, out columnIndex);
                GC.KeepAlive(this);
                return result;
            }
            public bool TryGetOnceReservedKeywordPosition(string keyword, ref System.Drawing.Point position)
            {
                bool result = this.onceReservedKeywordPositions.TryGetValue(keyword, out position);
                GC.KeepAlive(this);
                return result;
            }
            public bool TryGetPropertyKeyColumnIndex(string keyword, ref int columnIndex)
            {
                bool result = this.propertyKeyColumnIndexs.TryGetValue(keyword, out columnIndex);
                GC.KeepAlive(this);
                return result;
            }
            public bool TryGetOncePropertyKeyPosition(string keyword, ref System.Drawing.Point position)
            {
                bool result = this.oncePropertyKeyPositions.TryGetValue(keyword, out position);
                GC.KeepAlive(this);
                return result;
            }
            public bool TryGetAttributeKeywordPosition(string keyword, ref System.Drawing.Point position)
            {
                bool result = this.attributeKeywordPositions.TryGetValue(keyword, out position);
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// Loads every .bmp in the "Fabricate" image subfolder into a 32x32 ImageList, keyed by
        /// file name without extension. Any exception during the scan or load makes it return null
        /// instead of a partial list.
        /// </summary>
        private ImageList CreateImageList(string subFolder)
        {
            try
            {
                ImageList imageList = new ImageList();
                imageList.ImageSize = new Size(32, 32);
                const string filter = "*.bmp";
                const string fabricateFolder = "Fabricate\\";
                var names =
                    Directory.GetFiles(
                        Application.Directories.OtherImages + fabricateFolder + subFolder, filter);
                for (int i = 0; i < names.Length; i++)
                {
                    var name = Path.GetFileNameWithoutExtension(names[i]);
                    this.AddImage(imageList, subFolder, name);
                }
                return imageList;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Builds the same folder path as CreateImageList and adds the bitmap under its bare name.
        /// That key is what OutputToExcelReport_SetReservedValue later looks up.
        /// </summary>
        private void AddImage(ImageList shapes, string subFolder, string name)
        {
            const string extension = ".bmp";
            const string fabricateFolder = "Fabricate\\";
            const string backslash = "\\";
            Bitmap bmp =
                new Bitmap(
                    Application.Directories.OtherImages + fabricateFolder + subFolder
                    + backslash + name + extension);
            if (bmp != null)
            {
                shapes.Images.Add(name, bmp);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the template sheet in a fixed order: attributes, then once-only properties, then
        /// one row per chart item, and finally the date. The chart rows start at the "**Start" row.
        /// When the fill reaches the row just above "**End", new formatted rows are inserted so the
        /// data never runs into the rows below.
        /// </summary>
        private void OutputToExcelReport(bool isUseUnitNumber,
            SpiralDuctFabricateChartCreateDocument pipeFabricateChartCreateDocument,
            TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo,
            ExcelReportCtrl excelReportCtrl)
        {
            const string rangeAddress = "1-999";
            // Selects the template's sheet before the keyword positions are read, because
            // ExportExcelInfo searches whatever the control has selected.
            excelReportCtrl.SelectSheet(templateExcelFileDocumentInfo.SheetName, rangeAddress);

            //Excel書込情報を生成する。
            ExportExcelInfo exportInfo
                = new ExportExcelInfo(templateExcelFileDocumentInfo, excelReportCtrl);
            //付属情報を設定。
            foreach (var attributeKeyword in templateExcelFileDocumentInfo.AttributeKeywords)
            {
                System.Drawing.Point position = new System.Drawing.Point();
                // An attribute cell is written only when the document holds a value for it;
                // otherwise the cell is left unchanged.
                if (exportInfo.TryGetAttributeKeywordPosition(attributeKeyword, ref position))
                {
                    string attributeValue = null;
                    if (pipeFabricateChartCreateDocument.TryGetAttributeValue(attributeKeyword, ref attributeValue))
                    {
                        excelReportCtrl.SetString(position.X, position.Y, attributeValue);
                    }
                }
            }
            //プロパティを設定。
            foreach (var propertyKey in templateExcelFileDocumentInfo.PropertyKeys)
            {
                System.Drawing.Point position = new System.Drawing.Point();//Excelでは1,1がA1。
                if (exportInfo.TryGetOncePropertyKeyPosition(propertyKey, ref position))
                {
                    string propertyValue = null;
                    // A once-only property with no value is written as an empty string, so the
                    // located cell is always overwritten.
                    if (pipeFabricateChartCreateDocument.TryGetPropertyValue(propertyKey, ref propertyValue))
                    {
                        excelReportCtrl.SetString(position.X, position.Y, propertyValue);
                    }
                    else
                    {
                        const string empty = "";
                        excelReportCtrl.SetString(position.X, position.Y, empty);
                    }
                }
            }
            //継手マークの画像。
            ImageList forwardJointMarkImages = this.CreateImageList("forward");
            ImageList backwardJointMarkImages = this.CreateImageList("backward");

            //チャートを登録
            NumberingKey previousBlockKey = null;
            const string emptyName = "";
            string spiralDuctAbbreviation = emptyName;
            int rowIndex = exportInfo.ChartFirstRowIndex;//Excelでは1,1がA1。
            // Blocks come in the document's sorted key order. An entry that is not a spiral-duct
            // block is skipped without advancing the row.
            foreach (NumberingKey blockKey in pipeFabricateChartCreateDocument.SortedKeys)
            {
                SpiralDuctFabricateChartCreateBlock spiralDuctBlock =
                    pipeFabricateChartCreateDocument[blockKey]
                    as SpiralDuctFabricateChartCreateBlock;
                if (spiralDuctBlock == null)
                {
                    continue;
                }
                if (previousBlockKey != null)
                {
                    // A change of key Name between consecutive blocks leaves one empty row as a
                    // separator. For keys A-1, A-2, B-1, the only gap is before B-1. The separator
                    // row is inserted the same way as a data row when space runs out.
                    if (previousBlockKey.Name != blockKey.Name)//違う系統の場合。
                    {
                        //系統の切れ目。
                        if (rowIndex >= exportInfo.ChartLastRowIndex - 1)
                        {
                            excelReportCtrl.RowInsert(rowIndex);
                            excelReportCtrl.RowCopy(rowIndex + 1, rowIndex);//一個下の行の書式をコピー(データはコピーされない)。
                        }
                        ++rowIndex;
                    }
                }
                previousBlockKey = blockKey;
                foreach (SpiralDuctFabricateChartCreateItem spiralDuctItem in spiralDuctBlock)
                {
                    // ChartLastRowIndex is never updated after an insert, so once the limit is
                    // reached every later row is inserted too. With Start 5 and End 10, rows 5 to
                    // 8 are written in place, and from row 9 onwards each row is inserted first.
                    if (rowIndex >= exportInfo.ChartLastRowIndex - 1)
                    {
                        excelReportCtrl.RowInsert(rowIndex);
                        excelReportCtrl.RowCopy(rowIndex + 1, rowIndex);//一個下の行の書式をコピー(データはコピーされない)
                    }
                    // Only reserved keywords mapped to a column and known to TryGetReservedValue
                    // are written; other cells in the row keep whatever the template or the row
                    // copy put there.
                    foreach (var reservedKeyword in templateExcelFileDocumentInfo.ReservedKeywords)
                    {
                        int columnIndex = -1;
                        if (exportInfo.TryGetReservedKeywordColumnIndex(reservedKeyword, ref columnIndex))
                        {
                            object value = null;
                            if (this.TryGetReservedValue(
                                    isUseUnitNumber, spiralDuctBlock, spiralDuctItem, reservedKeyword, ref value))
                            {
                                this.OutputToExcelReport_SetReservedValue(
                                    templateExcelFileDocumentInfo, columnIndex, rowIndex, reservedKeyword,
                                    value, forwardJointMarkImages, backwardJointMarkImages,
                                    excelReportCtrl);
                            }
                        }
                    }
                    foreach (var propertyKeyword in templateExcelFileDocumentInfo.PropertyKeys)
                    {
                        int columnIndex = -1;
                        if (exportInfo.TryGetPropertyKeyColumnIndex(propertyKeyword, ref columnIndex))
                        {
                            string propertyValue = null;
                            // A row property without a value is cleared with an empty string, just
                            // like the once-only properties above.
                            if (spiralDuctItem.TryGetPropertyValue(propertyKeyword, ref propertyValue))
                            {
                                excelReportCtrl.SetString(columnIndex, rowIndex, propertyValue);
                            }
                            else
                            {
                                excelReportCtrl.SetString(columnIndex, rowIndex, "");
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(spiralDuctAbbreviation))
                    {
                        spiralDuctAbbreviation = spiralDuctItem.SpiralDuctAbbreviation;
                    }
                    ++rowIndex;
                }
            }

            // The date is written after all rows are inserted. The cell position is looked up
            // again at that point, not taken from the value stored in ExportExcelInfo.
            foreach (var reservedKeyword in templateExcelFileDocumentInfo.ReservedKeywords)
            {
                System.Drawing.Point position = new System.Drawing.Point();
                if (exportInfo.TryGetOnceReservedKeywordPosition(reservedKeyword, ref position))
                {
                    if (reservedKeyword == "**日付")
                    {
                        DateTime date = pipeFabricateChartCreateDocument.CreateDateTime;
                        // Formats the creation time as year, month and day with Japanese unit
                        // characters; month and day have no leading zero.
                        const string yyyyMd = "yyyy年M月d日";
                        position = excelReportCtrl.GetCellPos(reservedKeyword);
                        excelReportCtrl.SetString(position.X, position.Y, date.ToString(yyyyMd));
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes one reserved value into a cell. For the front and rear joint-mark keywords, a
        /// non-empty value is treated as a mark name and drawn as an image at the template's mark
        /// offsets. Every other keyword, and a null or empty value, is written through SetValue.
        /// </summary>
        private void OutputToExcelReport_SetReservedValue(
            TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo,
            int columnIndex, int rowIndex, string reservedKeyword, object reservedValue,
            ImageList previousJointMarkImages, ImageList nextJointMarkImages,
            ExcelReportCtrl excelReportCtrl)
        {
            if (reservedValue != null && !string.IsNullOrEmpty(reservedValue.ToString()))
            {
                if (reservedKeyword == "**前継手マーク" || reservedKeyword == "**後継手マーク")
                {
                    ImageList jointMarkImages;
                    if (reservedKeyword == "**前継手マーク")
                    {
                        jointMarkImages = previousJointMarkImages;
                    }
                    else
                    {
                        jointMarkImages = nextJointMarkImages;
                    }
                    string jointMarkName = reservedValue.ToString();
                    // The first lookup uses the list for this side only; a name found there is
                    // drawn straight from the cache.
                    if (jointMarkImages.Images.ContainsKey(jointMarkName))
                    {
                        excelReportCtrl.SetImage(columnIndex, rowIndex,
                            jointMarkImages.Images[jointMarkName],
                            templateExcelFileDocumentInfo.MarkOffsetX,
                            templateExcelFileDocumentInfo.MarkOffsetY);
                    }
                    else
                    {
                        //マーク名からbitmapを生成して追加する。
                        Bitmap bitmap = this.CreateLargeIconBitmap(jointMarkName);
                        if (bitmap != null)
                        {
                            previousJointMarkImages.Images.Add(jointMarkName, bitmap);
                            nextJointMarkImages.Images.Add(jointMarkName, bitmap);
                            excelReportCtrl.SetImage(columnIndex, rowIndex,
                                bitmap, templateExcelFileDocumentInfo.MarkOffsetX,
                                templateExcelFileDocumentInfo.MarkOffsetY);
                        }
                        else
                        {
                            excelReportCtrl.SetValue(columnIndex, rowIndex, jointMarkName);
                        }
                    }
                }
                else
                {
                    excelReportCtrl.SetValue(columnIndex, rowIndex, reservedValue);
                }
            }
            else
            {
                excelReportCtrl.SetValue(columnIndex, rowIndex, reservedValue);
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Maps a reserved keyword to the value of the current block or item. It returns false and
        /// leaves value untouched for unknown keywords, so the caller skips that cell.
        /// </summary>
        private bool TryGetReservedValue(bool isUseUnitNumber,
            SpiralDuctFabricateChartCreateBlock block,
            SpiralDuctFabricateChartCreateItem item,
            string keyword, ref object value)
        {
            // Length rounding is read from the user settings on each call; both the digit count
            // and the rounding type default to 0.
            const string lengthDigitsUserKey = "Fabricate.SpiralDuct.Length.Digits";
            int spiralDuctLengthDigits =
                ValleLia.Application.Settings.GetInt32(lengthDigitsUserKey, 0);

            const string lengthRoundTypeUserKey = "Fabricate.SpiralDuct.Length.RoundType";
            int spiralDuctLengthRoundType =
                ValleLia.Application.Settings.GetInt32(lengthRoundTypeUserKey, 0);

            bool result = true;
            const string keySystemName = "**系統名";
            const string keyProductionName = "**加工名";
            const string keySystemNumber = "**系統番号";
            const string keyProductionNumber = "**加工番号";
            const string keyIndividualName = "**単品名";
            const string keyIndividualNumber = "**単品番号";
            const string keyPreviousJointName = "**前継手";
            const string keyPreviousJointAngle = "**前継手角度";
            const string keyPreviousJointThickness = "**前継手板厚";
            const string keyNextJointName = "**後継手";
            const string keyNextJointAngle = "**後継手角度";
            const string keyNextJointThickness = "**後継手板厚";
            const string keySpiralDuctSize = "**口径";
            const string keySpiralDuctLengthCenterLines = "**長さ(芯々)";
            const string keySpiralDuctLengthRealLines = "**長さ(実長)";
            const string keySpiralDuctAbbreviation = "**管材略号";
            const string keySpiralDuctThickness = "**板厚";
            const string keySpiralDuctCount = "**個数";
            // System name and fabrication name share one value, as do system number and
            // fabrication number. With unit numbers off, the name is the block key's Name and the
            // number is its Number as text.
            if (keyword == keySystemName || keyword == keyProductionName)
            {
                if (isUseUnitNumber)
                {
                    value = block.BlockKey.NameAndNumber;
                }
                else
                {
                    value = block.BlockKey.Name;
                }
            }
            else if (keyword == keySystemNumber || keyword == keyProductionNumber)
            {
                if (isUseUnitNumber)
                {
                    value = item.PartNumber;
                }
                else
                {
                    int trimNumber = block.BlockKey.Number;
                    value = trimNumber.ToString();
                }
            }
            else if (keyword == keyIndividualName)
            {
                value = item.IndividualName;
            }
            else if (keyword == keyIndividualNumber)
            {
                value = item.IndividualNumber;
            }
            else if (keyword == keyPreviousJointName)
            {
                value = item.PreviousJointName;
            }
            else if (keyword == keyPreviousJointAngle)
            {
                // Flexible pipes get an empty angle. An empty string still counts as found, so
                // OutputToExcelReport_SetReservedValue writes it and clears the cell.
                if (item.IsFlexiblePipe)
                {
                    value = "";
                }
                else
                {
                    value = item.PreviousJointAngle;
                }
            }
            else if (keyword == keyPreviousJointThickness)
            {
                value = item.PreviousJointThickness;
            }
            else if (keyword == keyNextJointName)
            {
                value = item.NextJointName;
            }
            else if (keyword == keyNextJointAngle)
            {
                if (item.IsFlexiblePipe)
                {
                    value = "";
                }
                else
                {
                    value = item.NextJointAngle;
                }
            }
            else if (keyword == keyNextJointThickness)
            {
                value = item.NextJointThickness;
            }
            else if (keyword == keySpiralDuctSize)
            {
                value = item.SpiralDuctSize;
            }
            else if (keyword == keySpiralDuctLengthCenterLines)
            {
                // Centre-line and real lengths are both rounded through
                // ChartCreateItem.RoundLength with the same digits and rounding type.
                value = ChartCreateItem.RoundLength(item.SpiralDuctLengthCenterLines, spiralDuctLengthDigits, spiralDuctLengthRoundType);
            }
            else if (keyword == keySpiralDuctLengthRealLines)
            {
                value = ChartCreateItem.RoundLength(item.SpiralDuctLengthRealLines, spiralDuctLengthDigits, spiralDuctLengthRoundType);
            }
            else if (keyword == keySpiralDuctAbbreviation)
            {
                value = item.SpiralDuctAbbreviation;
            }
            else if (keyword == keySpiralDuctThickness)
            {
                value = item.SpiralDuctThickness;
            }
            else if(keyword == keySpiralDuctCount)
            {
                value = item.Count;
            }
            else
            {
                // Any keyword not listed above, such as the joint-mark keywords, reaches this
                // branch and is reported as not found.
                result = false;
            }
            GC.KeepAlive(this);
            return result;
        }
    }
}
