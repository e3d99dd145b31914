/*
 * Exports numbered spiral-duct, joint or flexible-duct routes to an Excel report built from a
 * template the user picks in a dialog. The command word passed in at initialization sets the mode.
 * The mode decides three things: which numbering blocks are kept, which template command type the
 * dialog offers, and which chart utility builds the rows. OutputToExcelReport first records where
 * each template keyword sits through ExportExcelInfo. It then fills the one-off cells and writes
 * one row per chart item from the **Start row down, inserting rows near **End as needed. The
 * workbook is saved (or shown as a preview when Excel is absent), then closed and disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// Command that runs once: OnStart does all the work and ends the command at once, so mode is
    /// the only state carried between OnInitialize and the export.
    /// </summary>
    public class SpiralDuctExportList : Command
    {
        /// <summary>
        /// Set only in OnInitialize from the fourth command word. The export, the row output and
        /// the reserved-value dispatch all read it afterwards.
        /// </summary>
        private ModeType mode;

        /// <summary>
        /// The numeric values match the text that StringConvert.ToEnum reads from the command line,
        /// so they must stay stable if members are added.
        /// </summary>
        public enum ModeType
        {
            None = 0,
            SpiralDuct = 1,
            Joint = 2,
            FlexibleDuct = 3,
        }


        public SpiralDuctExportList()
        {
        }
        /// <summary>
        /// Rejects any command line that does not have exactly four words, because the mode is read
        /// from the fourth word (index 3).
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (cmd.Length != 4)
            {
                return (false);
            }

            mode = StringConvert.ToEnum<ModeType>(cmd[3]);

            GC.KeepAlive(this);
            return (true);
        }

        /// <summary>
        /// The command ends right after ExecuteCommand whatever that returns, so a cancel or a
        /// missing template simply finishes the command.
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
        /// Builds the fabricate numbering for spiral ducts, keeps the blocks that fit the mode, and
        /// lets the user pick a template, keys and attributes. It then builds the chart and writes
        /// it into the template workbook. Returns false when the dialog is cancelled, no template
        /// is selected, or the selected document is not an Excel-file document.
        /// </summary>
        private bool ExecuteCommand()
        {
            // All spiral-duct numbering of the database. The mode-specific filters below narrow it
            // to blocks containing at least one matching item.
            NumberingDictionary numberings =
                NumberingUtility.CreateNumberingDictionary(Database, NumberingKind.SpiralDuct, NumberingClassification.Fabricate);

            // The Joint case keeps blocks with joint items, and the default case keeps blocks with
            // flexible-duct route items.
            NumberingDictionary filteredNumberings;
            switch (mode)
            {
                case ModeType.SpiralDuct:
                    filteredNumberings = GetCircleDuctNumberingDictionary(numberings);
                    break;
                case ModeType.Joint:
                    filteredNumberings = GetJointNumberingDictionary(numberings);
                    break;
                default:
                    filteredNumberings = GetFlexibleDuctNumberingDictionary(numberings);
                    break;
            }
            if (filteredNumberings.IsEmpty)
            {
                ValleLia.Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
            }

            // The template command type mirrors the filter choice above, so the dialog lists only
            // templates meant for the chosen kind of list.
            var spiralDuctExportListDialog = new SpiralDuctExportListDialog(
                DocumentName,
                mode switch
                {
                    ModeType.SpiralDuct => FabricateTemplateCommandType.SpiralDuctExportList,
                    ModeType.Joint => FabricateTemplateCommandType.SpiralDuctJointExportList,
                    _ => FabricateTemplateCommandType.FlexibleDuctExportList,
                },
                filteredNumberings
            );
            // Parameters are acquired before the dialog is shown, and CSV export is turned off, so
            // only Excel output is offered.
            spiralDuctExportListDialog.AcquireParameters();
            spiralDuctExportListDialog.NotUseCSVExport();

            //出力形式選択 表示
            DialogResult result = ModalDialog.Show(
                spiralDuctExportListDialog,
                "Cmd.Fabricate.SpiralDuctExportListDialog"
            );
            // Runs whether the user confirmed or cancelled, before the result is checked.
            spiralDuctExportListDialog.UpdateParameters();

            if (result != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return (false);
            }

            // The template info supplies the file path and extension, while the document info
            // below supplies sheet name, keywords and mark offsets. Both must be present to go on.
            FabricateTemplateInfo fabricateTemplateInfo =
                spiralDuctExportListDialog.TemplatePanel.SelectedTemplateInfo;
            if (fabricateTemplateInfo == null)
            {
                GC.KeepAlive(this);
                return (false);
            }
            TemplateDocumentInfo documentInfo =
                spiralDuctExportListDialog.TemplatePanel.SelectedDocumentInfo;
            var excelFileDocumentInfo =
                documentInfo as TemplateExcelFileDocumentInfo;
            if (excelFileDocumentInfo == null)
            {
                GC.KeepAlive(this);
                return (false);
            }

            // The same option object is handed to the chart utility and its IsUseUnitNumber is
            // read again for output, so both see one setting.
            var chartCreateOptionSpiralDuct = new SpiralDuctFabricateChartCreateOption();

            // Narrows the mode-filtered numbering to the keys the user ticked in the number panel.
            // Only those blocks become chart blocks.
            NumberingDictionary filteredNumberingsBySelectedKeys =
                filteredNumberings.GetFilteredDictionary(
                    spiralDuctExportListDialog.NumberAndAttributePanel.SelectedNumberingKeys);


            // With unit numbers off, the name and number columns are filled from the block key
            // rather than from per-item part numbers (see TryGetReservedValue).
            chartCreateOptionSpiralDuct.IsUseUnitNumber = false;
            // SpiralDuct and FlexibleDuct both use the fabricate chart utility, whose blocks and
            // items are later cast to the SpiralDuctFabricate types. Joint uses the joint utility,
            // whose blocks and items are cast to the joint types.
            ChartCreateUtility chartCreateUtility =
                mode switch
                {
                    ModeType.SpiralDuct => (ChartCreateUtility)new SpiralDuctFabricateChartCreateUtility(),
                    ModeType.FlexibleDuct => new SpiralDuctFabricateChartCreateUtility(),
                    _ => new SpiralDuctExportListJointChartCreateUtility()
                };
            ChartCreateDocument chartCreateDocument =
                chartCreateUtility.NewChartCreateDocument(
                    Database,
                    filteredNumberingsBySelectedKeys,
                    excelFileDocumentInfo,
                    spiralDuctExportListDialog.NumberAndAttributePanel.Attributes,
                    chartCreateOptionSpiralDuct
                );
            // Templates with the extension .xls (checked case-insensitively, e.g. ".XLS") are
            // opened with insert mode None. Every other extension uses Decimal.
            var insertMode = ExcelReportVarInsertMode.Decimal;
            if (fabricateTemplateInfo.Extension.ToLower() == ".xls")
            {
                insertMode = ExcelReportVarInsertMode.None;
            }
            ExcelReportCtrl excelReportCtrl =
                ExcelReportCtrl.OpenFile(fabricateTemplateInfo.FilePath, insertMode);
            // Fills the opened workbook in memory. Nothing is written to disk until Save below.
            OutputToExcelReport(
                chartCreateOptionSpiralDuct.IsUseUnitNumber,
                chartCreateDocument,
                excelFileDocumentInfo,
                excelReportCtrl
            );

            // With Excel installed the report is saved to the dialog's file name. Without it, only
            // a preview is shown and nothing is saved.
            bool isExcelInstall = ExcelReportCtrl.IsExcelInstall();
            bool isSaved = false;
            if (isExcelInstall)
            {
                if (excelReportCtrl.Save(spiralDuctExportListDialog.SaveFileName))
                {
                    isSaved = true;
                }
                else
                {
                    // The last error text from the report control is appended on a new line in
                    // parentheses after the failure message.
                    string format = "\n({0})";
                    ValleLia.Application.MessageBox.ShowError(
                        "ファイルの保存に失敗しました。" +
                        string.Format(format, excelReportCtrl.GetLastErrorMessage())
                        , spiralDuctExportListDialog.Text
                    );
                }
            }
            else
            {
                excelReportCtrl.Preview(ValleLia.Application.MainForm, false);
            }
            // Close and Dispose run on both the save and the preview path, so the workbook handle
            // is released before any file is opened.
            excelReportCtrl.Close();
            (excelReportCtrl as IDisposable)?.Dispose();

            // Auto-open is queued only after a successful save to a file that exists, and only
            // when the user asked for it. The open runs later at idle time.
            if (isExcelInstall && isSaved && spiralDuctExportListDialog.IsAutoOpenExcel && File.Exists(spiralDuctExportListDialog.SaveFileName))
            {
                ValleLia.Application.Tools.AddOpenFileProcessByIdle(spiralDuctExportListDialog.SaveFileName);
            }

            GC.KeepAlive(this);
            return (true);
        }

        //イメージリストの作成
        private ImageList CreateImageList(string subFolder)
        {
            // Builds a 32x32 image list from every .bmp file in the Fabricate subfolder under the
            // other-images directory, keyed by file name without extension. Any exception while
            // listing or loading ends with a null result instead of a partial list.
            try
            {
                ImageList imageList = new ImageList();
                imageList.ImageSize = new Size(32, 32);

                var files = Directory.GetFiles(
                    Directories.OtherImages + @"Fabricate\" + subFolder, "*.bmp");
                for (int i = 0; i < files.Length; ++i)
                {
                    string name = Path.GetFileNameWithoutExtension(files[i]);
                    AddImage(imageList, subFolder, name);
                }
                return (imageList);
            }
            catch (Exception)
            {
            }
            return null;
        }
        //形状リストに画像を追加 
        private void AddImage(ImageList shapes, string subFolder, string name)
        {
            // Loads the bitmap for one name and adds it under that name, so later lookups by
            // joint-mark value can find it with ContainsKey.
            var image = new Bitmap(
                Directories.OtherImages + @"Fabricate\" + subFolder + @"\" + name + ".bmp");

            if (image != null)
            {
                shapes.Images.Add(name, image);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes a filled chart document into the template sheet. One-off attribute and property
        /// cells are filled first, then the item rows from the **Start row downward, then the
        /// one-off reserved keywords such as the date.
        /// </summary>
        private void OutputToExcelReport(
            bool isUseUnitNumber,
            ChartCreateDocument chartCreateDocument,
            TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo,
            ExcelReportCtrl excelReportCtrl
        )
        {
            // The selected sheet must be active before ExportExcelInfo looks up keyword cells,
            // since all positions are read from it.
            excelReportCtrl.SelectSheet(templateExcelFileDocumentInfo.SheetName, "1-999");

            // Caches the cell of every template keyword before any row is inserted, so the cached
            // columns stay valid while rows are added below.
            var exportExcelInfo = new ExportExcelInfo(templateExcelFileDocumentInfo, excelReportCtrl);

            // Attribute cells are written only when the chart document has a value, so a template
            // keyword without a value keeps whatever text the cell had.
            foreach (string attributeKeyword in templateExcelFileDocumentInfo.AttributeKeywords)
            {
                if (exportExcelInfo.TryGetAttributeKeywordPosition(attributeKeyword, out Point position))
                {
                    string value = null;
                    if (chartCreateDocument.TryGetAttributeValue(attributeKeyword, ref value))
                    {
                        excelReportCtrl.SetString(position.X, position.Y, value);
                    }
                }
            }
            // Only property keys classed as once-only are found here. Unlike attributes, a
            // once-only property with no value is blanked with an empty string.
            foreach (string oncePropertyKeyword in templateExcelFileDocumentInfo.PropertyKeys)
            {
                if (exportExcelInfo.TryGetOncePropertyKeyPosition(oncePropertyKeyword, out Point position))
                {
                    string value = null;
                    if (chartCreateDocument.TryGetPropertyValue(oncePropertyKeyword, ref value))
                    {
                        excelReportCtrl.SetString(position.X, position.Y, value);
                    }
                    else
                    {
                        excelReportCtrl.SetString(position.X, position.Y, "");
                    }
                }
            }

            // Mark images for the previous joint come from the forward folder and those for the
            // next joint from the backward folder.
            var imageListForward = CreateImageList("forward");
            var imageListBackward = CreateImageList("backward");

            int currentRowIndex;
            NumberingKey lastNumberingKey = null;
            const string emptyName = "";
            string spiralDuctAbbreviation = emptyName;

            // Rows are written from the **Start row. The blank-row and row-insert logic below uses
            // the **End row as the limit.
            currentRowIndex = exportExcelInfo.ChartFirstRowIndex;
            foreach (NumberingKey key in chartCreateDocument.SortedKeys)
            {
                // Keys with no chart block are skipped. They neither write a row nor change
                // lastNumberingKey.
                ChartCreateBlock chartCreateBlock = chartCreateDocument[key];
                if (chartCreateBlock == null)
                {
                    continue;
                }

                // A blank separator row is left only when the block key name changes. Consecutive
                // blocks with the same name but different numbers follow each other with no gap.
                if (lastNumberingKey != null && lastNumberingKey.Name != key.Name)
                {
                    //ブロック間に空行を挿入
                    if (currentRowIndex >= exportExcelInfo.ChartLastRowIndex - 1)
                    {
                        // Near the **End row a new row is inserted at the current index and the
                        // shifted template row below is copied into it, so the end marker keeps
                        // moving down. For example, with **Start at 5 and **End at 10, rows 5 to 8
                        // are written in place. From row 9 on, each row is inserted first.
                        excelReportCtrl.RowInsert(currentRowIndex);
                        excelReportCtrl.RowCopy(currentRowIndex + 1, currentRowIndex);
                    }
                    // The separator row is skipped over and left empty. The same insert check as
                    // for item rows keeps it above **End.
                    currentRowIndex++;
                }
                // Updated only for blocks that exist, so the separator check compares the names of
                // consecutive written blocks.
                lastNumberingKey = key;
                foreach (ChartCreateItem chartCreateItem in chartCreateBlock)
                {
                    // Same check as above: ChartLastRowIndex is never updated, so once the limit
                    // is reached every further item inserts a new row before writing.
                    if (currentRowIndex >= exportExcelInfo.ChartLastRowIndex - 1)
                    {
                        excelReportCtrl.RowInsert(currentRowIndex);
                        excelReportCtrl.RowCopy(currentRowIndex + 1, currentRowIndex);
                    }
                    // Only reserved keywords with a stored column are written per row. The date
                    // keyword is kept as a one-off position and is handled after the loop.
                    foreach (string keyword in templateExcelFileDocumentInfo.ReservedKeywords)
                    {
                        if (exportExcelInfo.TryGetReservedKeywordColumnIndex(
                                keyword, out int columnIndex))
                        {
                            // This call uses the overload taking the base block and item types,
                            // which casts them according to mode.
                            var reservedValue = (object)null;
                            if (TryGetReservedValue(
                                    isUseUnitNumber,
                                    chartCreateBlock,
                                    chartCreateItem,
                                    keyword,
                                    out reservedValue))
                            {

                                //出力するシートで変更
                                switch (mode)
                                {
                                    // Spiral and flexible duct lists go through
                                    // OutputToExcelReport_SetReservedValue, which can place
                                    // joint-mark images. Other modes write the raw value.
                                    case ModeType.SpiralDuct:
                                    case ModeType.FlexibleDuct:
                                        OutputToExcelReport_SetReservedValue(
                                            templateExcelFileDocumentInfo,
                                            columnIndex,
                                            currentRowIndex,
                                            keyword,
                                            reservedValue,
                                            imageListForward, imageListBackward,
                                            excelReportCtrl
                                        );
                                        break;
                                    default:
                                        excelReportCtrl.SetValue(columnIndex, currentRowIndex, reservedValue);
                                        break;
                                }



                            }
                        }
                    }
                    // Per-row properties are written, or blanked when the item has no value, only
                    // when the key has a per-row column, that is when it is not a once-only
                    // property.
                    foreach (string propertyKey in templateExcelFileDocumentInfo.PropertyKeys)
                    {
                        if (exportExcelInfo.TryGetPropertyKeyColumnIndex(
                                propertyKey, out int columnIndex))
                        {
                            string value = null;
                            if (chartCreateItem.TryGetPropertyValue(propertyKey, ref value))
                            {
                                excelReportCtrl.SetString(columnIndex, currentRowIndex, value);
                            }
                            else
                            {
                                excelReportCtrl.SetString(columnIndex, currentRowIndex, "");
                            }
                        }
                    }
                    // Only the first non-empty abbreviation seen across all items is kept in the
                    // local variable.
                    if (mode == ModeType.SpiralDuct)
                    {
                        var chartCreateItem2 = (SpiralDuctFabricateChartCreateItem)chartCreateItem;
                        if (string.IsNullOrEmpty(spiralDuctAbbreviation))
                        {
                            spiralDuctAbbreviation = chartCreateItem2.SpiralDuctAbbreviation;
                        }
                    }
                    // Advances one row per item whether or not any keyword matched, so each item
                    // gets its own row.
                    currentRowIndex++;
                }
            }

            // Runs after all rows are written. The date cell is looked up again here because row
            // inserts may have moved it down from the position cached at start.
            foreach (string keyword in templateExcelFileDocumentInfo.ReservedKeywords)
            {
                if (exportExcelInfo.TryGetOnceReservedKeywordPosition(
                        keyword, out Point position))
                {
                    if (keyword == "**日付")
                    {
                        DateTime dateTime = chartCreateDocument.CreateDateTime;
                        string format = "yyyy年M月d日";
                        // The cell is found again by the keyword text still in the sheet, so the
                        // date lands where the marker now is after row inserts.
                        position = excelReportCtrl.GetCellPos(keyword);
                        excelReportCtrl.SetString(position.X, position.Y, dateTime.ToString(format));
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes one reserved value into a cell. For the previous and next joint-mark keywords it
        /// puts an image in place of the text when one can be found or made.
        /// </summary>
        private void OutputToExcelReport_SetReservedValue(
            TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo,
            int columnIndex,
            int rowIndex,
            string reservedKeyword,
            object reservedValue,
            ImageList previousJointMarkImages,
            ImageList nextJointMarkImages,
            ExcelReportCtrl excelReportCtrl
        )
        {
            // Null or empty values go straight to SetValue with no image lookup.
            if (reservedValue != null && !string.IsNullOrEmpty(reservedValue.ToString()))
            {
                if (reservedKeyword == "**前継手マーク" || reservedKeyword == "**後継手マーク")
                {

                    // The value text is used as the key into the image list, the same key under
                    // which file-name images were added in AddImage.
                    string key = reservedValue.ToString();
                    ImageList imageList;
                    if (reservedKeyword == "**前継手マーク")
                    {
                        imageList = previousJointMarkImages;
                    }
                    else
                    {
                        imageList = nextJointMarkImages;
                    }
                    // The previous-joint mark looks in the forward list and the next-joint mark in
                    // the backward list. On a hit, the stored image is placed at the template's
                    // mark offsets.
                    if (imageList.Images.ContainsKey(key))
                    {
                        //パターンファイルに登録されている画像を使用
                        excelReportCtrl.SetImage(
                            col: columnIndex,
                            row: rowIndex,
                            value: imageList.Images[key],
                            offsetX: templateExcelFileDocumentInfo.MarkOffsetX,
                            offsetY: templateExcelFileDocumentInfo.MarkOffsetY
                        );
                    }
                    else
                    {
                        //CDからビットマップを作成
                        Bitmap bitmap = CreateLargeIconBitmap(key);
                        // A newly made bitmap is added to both lists under the same key, so a
                        // later row with that key, for either mark, takes the ContainsKey path.
                        if (bitmap != null)
                        {
                            //イメージリストにCDを追加
                            previousJointMarkImages.Images.Add(key, bitmap);
                            nextJointMarkImages.Images.Add(key, bitmap);
                            excelReportCtrl.SetImage(
                                col: columnIndex,
                                row: rowIndex,
                                value: bitmap,
                                offsetX: templateExcelFileDocumentInfo.MarkOffsetX,
                                offsetY: templateExcelFileDocumentInfo.MarkOffsetY);
                        }
                        else
                        {
                            //ビットマップ作成出来ない場合、文字を出力
                            excelReportCtrl.SetValue(columnIndex, rowIndex, key.ToString());
                        }
                    }
                }
                else
                {
                    // Every keyword other than the two joint marks is written as its value.
                    excelReportCtrl.SetValue(columnIndex, rowIndex, reservedValue);
                }
            }
            else
            {
                // Writes the null or empty value to the cell.
                excelReportCtrl.SetValue(columnIndex, rowIndex, reservedValue);
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Maps a template keyword to the value for one fabricate item. Names and numbers come from
        /// the block key unless unit numbers are on. Returns false with a null value for keywords
        /// it does not know, and the caller then leaves that cell alone.
        /// </summary>
        private bool TryGetReservedValue(
            bool isUseUnitNumber,
            SpiralDuctFabricateChartCreateBlock block,
            SpiralDuctFabricateChartCreateItem item,
            string keyword,
            out object value)
        {
            //小数点以下桁数を取得
            string keyDigits = "Fabricate.SpiralDuct.Length.Digits";
            // Both settings default to 0 when absent. They are passed to
            // ChartCreateItem.RoundLength for the two length keywords only.
            int digits = Settings.GetInt32(keyDigits, 0);

            string key = "Fabricate.SpiralDuct.Length.RoundType";
            int type = Settings.GetInt32(key, 0);

            bool isTrue = true;
            // The pairs of keywords for route name and number share a branch, so a template may
            // use either spelling.
            switch (keyword)
            {
                case "**系統名":
                case "**加工名":
                    // With unit numbers on, the name includes the number, and the number keyword
                    // takes the item's part number instead of the block number.
                    if (isUseUnitNumber)
                    {
                        value = block.BlockKey.NameAndNumber;
                    }
                    else
                    {
                        value = block.BlockKey.Name;
                    }
                    break;
                case "**系統番号":
                case "**加工番号":
                    if (isUseUnitNumber)
                    {
                        value = item.PartNumber;
                    }
                    else
                    {
                        int number = block.BlockKey.Number;
                        value = number.ToString();
                    }
                    break;
                case "**単品名":
                    value = item.IndividualName;
                    break;
                case "**単品番号":
                    value = item.IndividualNumber;
                    break;
                case "**前継手":
                    value = item.PreviousJointName;
                    break;
                case "**前継手角度":
                    // Flexible pipes get an empty angle for both the previous and the next joint,
                    // while their joint names and thicknesses are still written.
                    if (item.IsFlexiblePipe)
                    {
                        value = "";
                    }
                    else
                    {
                        value = item.PreviousJointAngle;
                    }
                    break;
                case "**前継手板厚":
                    value = item.PreviousJointThickness;
                    break;
                case "**後継手":
                    value = item.NextJointName;
                    break;
                case "**後継手角度":
                    if (item.IsFlexiblePipe)
                    {
                        value = "";
                    }
                    else
                    {
                        value = item.NextJointAngle;
                    }
                    break;
                case "**後継手板厚":
                    value = item.NextJointThickness;
                    break;
                case "**口径":
                    value = item.SpiralDuctSize;
                    break;
                case "**長さ(芯々)":
                    // The centre-line length and the real length are rounded with the same digits
                    // and type settings.
                    value = ChartCreateItem.RoundLength(item.SpiralDuctLengthCenterLines, digits, type);
                    break;
                case "**長さ(実長)":
                    value = ChartCreateItem.RoundLength(item.SpiralDuctLengthRealLines, digits, type);
                    break;
                case "**管材略号":
                    value = item.SpiralDuctAbbreviation;
                    break;
                case "**板厚":
                    value = item.SpiralDuctThickness;
                    break;
                case "**個数":
                    value = item.Count;
                    break;
                // Any other keyword, including keywords that belong only to the joint list, is
                // reported as not found.
                default:
                    isTrue = false;
                    value = null;
                    break;
            }
            GC.KeepAlive(this);
            return (isTrue);
        }


        /// <summary>
        /// Joint-list counterpart of the fabricate overload. It shares the name and number rules
        /// but knows only the item name, item number, thickness and joint abbreviation keywords.
        /// </summary>
        private bool TryGetReservedValue(
            bool isUseUnitNumber,
            SpiralDuctExportListJointChartCreateBlock block,
            SpiralDuctExportListJointChartCreateItem item,
            string keyword,
            out object value
        )
        {
            bool isTrue = true;

            switch (keyword)
            {
                case "**系統名":
                case "**加工名":
                    if (isUseUnitNumber)
                    {
                        value = block.BlockKey.NameAndNumber;
                    }
                    else
                    {
                        value = block.BlockKey.Name;
                    }
                    break;
                case "**系統番号":
                case "**加工番号":
                    if (isUseUnitNumber)
                    {
                        value = item.PartNumber;
                    }
                    else
                    {
                        int number = block.BlockKey.Number;
                        value = number.ToString();
                    }
                    break;
                case "**単品名":
                    value = item.IndividualName;
                    break;
                case "**単品番号":
                    value = item.IndividualNumber;
                    break;
                case "**板厚":
                    value = item.Thickness;
                    break;
                case "**継手":
                    value = item.JointAbbreviation;
                    break;
                default:
                    isTrue = false;
                    value = null;
                    break;
            }
            GC.KeepAlive(this);
            return (isTrue);
        }

        /// <summary>
        /// Casts the base block and item to the types the mode's chart utility creates. SpiralDuct
        /// and FlexibleDuct use the fabricate types and the rest use the joint types, so this must
        /// match the utility chosen in ExecuteCommand or the cast throws.
        /// </summary>
        private bool TryGetReservedValue(
            bool isUseUnitNumber,
            ChartCreateBlock block,
            ChartCreateItem item,
            string keyword,
            out object value)
        {
            bool isTrue;
            switch (mode)
            {
                case ModeType.SpiralDuct:
                case ModeType.FlexibleDuct:
                    var block1 = (SpiralDuctFabricateChartCreateBlock)block;
                    var item1 = (SpiralDuctFabricateChartCreateItem)item;
                    isTrue = TryGetReservedValue(isUseUnitNumber, block1, item1, keyword, out value);
                    break;
                default:
                    var block2 = (SpiralDuctExportListJointChartCreateBlock)block;
                    var item2 = (SpiralDuctExportListJointChartCreateItem)item;
                    isTrue = TryGetReservedValue(isUseUnitNumber, block2, item2, keyword, out value);
                    break;
            }
            return (isTrue);
        }

        /// <summary>
        /// Keeps every block with at least one item that is neither a joint-base item nor a
        /// flexible route item. Each block is added at most once per key.
        /// </summary>
        private NumberingDictionary GetCircleDuctNumberingDictionary(NumberingDictionary numberingDictionary)
        {
            var filteredDictionary = new NumberingDictionary();
            foreach (NumberingKey key in numberingDictionary.Keys)
            {
                foreach (NumberingBlock numberingBlock in numberingDictionary.get_BlockList(key))
                {
                    foreach (NumberingItem sortedNumberingItem in numberingBlock.GetSortedNumberingItems())
                    {
                        // One qualifying item is enough. A block mixing straight ducts and joints
                        // therefore lands in both this list and the joint list.
                        if (!(sortedNumberingItem is NumberingSpiralDuctJointBaseItem)
                            && !(sortedNumberingItem is NumberingFlexSpiralDuctRouteItem))
                        {
                            filteredDictionary.AddBlock(key, numberingBlock);
                            // Stops scanning the block's items after it is added, so the same
                            // block is not added again.
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return filteredDictionary;
        }
        /// <summary>
        /// Keeps every block with at least one joint-base item, stopping at the first match so each
        /// block is added once.
        /// </summary>
        private NumberingDictionary GetJointNumberingDictionary(NumberingDictionary numberingDictionary)
        {
            var filteredDictionary = new NumberingDictionary();
            foreach (NumberingKey key in numberingDictionary.Keys)
            {
                foreach (NumberingBlock numberingBlock in numberingDictionary.get_BlockList(key))
                {
                    foreach (NumberingItem sortedNumberingItem in numberingBlock.GetSortedNumberingItems())
                    {
                        if (sortedNumberingItem is NumberingSpiralDuctJointBaseItem)
                        {
                            filteredDictionary.AddBlock(key, numberingBlock);
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return filteredDictionary;
        }

        /// <summary>
        /// Keeps every block with at least one flexible spiral-duct route item, stopping at the
        /// first match so each block is added once.
        /// </summary>
        private NumberingDictionary GetFlexibleDuctNumberingDictionary(NumberingDictionary numberingDictionary)
        {
            var filteredDictionary = new NumberingDictionary();
            foreach (NumberingKey key in numberingDictionary.Keys)
            {
                foreach (NumberingBlock numberingBlock in numberingDictionary.get_BlockList(key))
                {
                    foreach (NumberingItem sortedNumberingItem in numberingBlock.GetSortedNumberingItems())
                    {
                        if (sortedNumberingItem is NumberingFlexSpiralDuctRouteItem)
                        {
                            filteredDictionary.AddBlock(key, numberingBlock);
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return filteredDictionary;
        }

        /// <summary>
        /// Cache of where each template keyword sits in the sheet, built once before any rows are
        /// written. Per-row keywords keep only their column (X), and one-off keywords keep their
        /// full cell.
        /// </summary>
        private class ExportExcelInfo
        {
            /// <summary>
            /// Row (Y) of the **Start marker. The first chart item is written here.
            /// </summary>
            private int chartFirstRowIndex;
            /// <summary>
            /// Row (Y) of the **End marker. Rows are inserted once writing reaches the row just
            /// above it.
            /// </summary>
            private int chartLastRowIndex;
            private Dictionary<string, int> reservedKeywordColumnIndexs;
            private Dictionary<string, Point> onceReservedKeywordPositions;
            private Dictionary<string, int> propertyKeyColumnIndexs;
            private Dictionary<string, Point> oncePropertyKeyPositions;
            private Dictionary<string, Point> attributeKeywordPositions;

            /// <summary>
            /// The sheet must already be selected, since every position comes from GetCellPos on
            /// the active workbook. A keyword that appears more than once in the template list
            /// overwrites its earlier entry.
            /// </summary>
            public ExportExcelInfo(
                TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo,
                ExcelReportCtrl excelReportCtrl
            )
            {
                reservedKeywordColumnIndexs = new Dictionary<string, int>();
                onceReservedKeywordPositions = new Dictionary<string, Point>();
                propertyKeyColumnIndexs = new Dictionary<string, int>();
                oncePropertyKeyPositions = new Dictionary<string, Point>();
                attributeKeywordPositions = new Dictionary<string, Point>();

                foreach (string keyword in templateExcelFileDocumentInfo.ReservedKeywords)
                {
                    // The date keyword is kept as a full position and written once after the rows.
                    // Every other reserved keyword keeps only its column, because its row changes
                    // per item.
                    Point position = excelReportCtrl.GetCellPos(keyword);
                    if (keyword == "**日付")
                    {
                        onceReservedKeywordPositions[keyword] = position;
                    }
                    else
                    {
                        reservedKeywordColumnIndexs[keyword] = position.X;
                    }
                }

                foreach (string attributeKeyword in templateExcelFileDocumentInfo.AttributeKeywords)
                {
                    Point position = excelReportCtrl.GetCellPos(attributeKeyword);
                    attributeKeywordPositions[attributeKeyword] = position;
                }
                foreach (string propertyKey in templateExcelFileDocumentInfo.PropertyKeys)
                {
                    Point position = excelReportCtrl.GetCellPos(propertyKey);
                    // TemplateUtility decides whether a property is written once at its own cell
                    // or repeated in its column on every item row.
                    if (TemplateUtility.IsOncePropertyForTemplate(propertyKey))
                    {
                        oncePropertyKeyPositions[propertyKey] = position;
                    }
                    else
                    {
                        propertyKeyColumnIndexs[propertyKey] = position.X;
                    }
                }
                // The **Start and **End markers give the row range of the chart. Only their Y
                // values are kept.
                Point chartFirstRow = excelReportCtrl.GetCellPos("**Start");
                chartFirstRowIndex = chartFirstRow.Y;
                Point chartLastRow = excelReportCtrl.GetCellPos("**End");
                chartLastRowIndex = chartLastRow.Y;
                GC.KeepAlive(this);
            }

            /// <summary>
            /// These properties and lookups only read the dictionaries filled in the constructor.
            /// Positions are never updated after row inserts.
            /// </summary>
            public int ChartFirstRowIndex { get => chartFirstRowIndex; }
            public int ChartLastRowIndex { get => chartLastRowIndex; }
            /// <summary>
            /// Each lookup returns false with a default value when the key was not stored, for
            /// example a reserved keyword looked up in the column table when it is a one-off.
            /// </summary>
            public bool TryGetReservedKeywordColumnIndex(string keyword, out int columnIndex)
            {
                bool isTrue = reservedKeywordColumnIndexs.TryGetValue(keyword, out columnIndex);
                GC.KeepAlive(this);
                return (isTrue);
            }
            public bool TryGetOnceReservedKeywordPosition(string keyword, out Point position)
            {
                bool isTrue = onceReservedKeywordPositions.TryGetValue(keyword, out position);
                GC.KeepAlive(this);
                return (isTrue);
            }
            public bool TryGetPropertyKeyColumnIndex(string keyword, out int columnIndex)
            {
                bool isTrue = propertyKeyColumnIndexs.TryGetValue(keyword, out columnIndex);
                GC.KeepAlive(this);
                return (isTrue);
            }
            public bool TryGetOncePropertyKeyPosition(string keyword, out Point position)
            {
                bool isTrue = oncePropertyKeyPositions.TryGetValue(keyword, out position);
                GC.KeepAlive(this);
                return (isTrue);
            }
            public bool TryGetAttributeKeywordPosition(string keyword, out Point position)
            {
                bool isTrue = attributeKeywordPositions.TryGetValue(keyword, out position);
                GC.KeepAlive(this);
                return (isTrue);
            }
        }
    }
}
