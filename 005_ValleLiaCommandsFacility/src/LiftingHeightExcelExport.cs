/*
 * Exports lifting-height simulation results to an Excel workbook built from a template.
 * OnInitialize records whether the command was called for a group, and OnStart checks the selected
 * document and group, asks for a file name and calls ExportLiftingHeightExcel.
 * ExportLiftingHeightExcel opens the template, copies its template sheet once per exported system
 * and fills each copy through CreateLiftingHeightSheet. CreateInterval writes one block per
 * interval and hands the result rows to CreateLiftingHeightResultSum; both move a shared row
 * cursor by reference through AddRowsFromRange. The template sheet is deleted before the workbook
 * is saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia;
using ValleLia.Tools;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using static ValleLia.Application;
using SpreadsheetGear;

namespace ValleLia.Commands.Facility
{
    public class LiftingHeightExcelExport : Command
    {
        /// <summary>
        /// Template workbook file, opened by joining this name directly onto Directories.Templates.
        /// </summary>
        private const string bookName = "LiftingHeightTemplate.xlsx";
        /// <summary>
        /// Name of the template sheet in the workbook. It is copied once per system, read for row
        /// and column positions, and then deleted before saving.
        /// </summary>
        private const string sheetName = "LiftingHeightTemplate";

        /// <summary>
        /// Set by OnInitialize. When true, ExportLiftingHeightExcel exports the systems from
        /// GetSelectedSystems(true); otherwise it exports only the document's selected system.
        /// </summary>
        private bool calledGroup = false;

        public LiftingHeightExcelExport()
        {
        }

        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {

        }

        /// <summary>
        /// Initialization fails with fewer than two arguments. Only the exact text "Group" in the
        /// second argument sets calledGroup; any other value exports the single selected system.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (args.Length < 2)
                return false;

            calledGroup = (args[1] == "Group");

            return true;
        }

        public override void OnStart()
        {
            SimulationSystemGroup group = null;
            bool error = false;

            // If there is no selected document or system group, the command ends at once with no
            // message, before group is used below.
            if (Database.SimulationPanel.SelectedSimulationDocument == null
                || Database.SimulationPanel.SelectedSimulationDocument.SelectedSystemGroup == null)
                error = true;

            if (error)
            {
                CommandEnd();
                return;
            }

            group = Database.SimulationPanel.SelectedSimulationDocument.SelectedSystemGroup;
            // A group of another type is only flagged here. GetSystemsInGroup still runs, and the
            // flag then makes the command end without showing a dialog.
            if (!(group is SimulationSystemGroupLiftingHeight))
                error = true;

            List<SimulationSystem> systems = Database.SimulationPanel.SelectedSimulationDocument.GetSystemsInGroup(group.ID);
            if (systems.Count == 0 || error)
                CommandEnd();
            else
            {
                // 出力するファイル名を決める。
                DateTime date = DateTime.Today;
                // The default name joins the document name, the group name and today's date in
                // six-digit yyMMdd form.
                string defaultFileName = String.Format("配管抵抗計算（{0} - {1}）- ", DocumentName, group.Name);
                defaultFileName += date.ToString("yyMMdd");

                // ファイル保存ダイアログを表示する。
                SaveFileDialog dialog = new SaveFileDialog();
                // Two FileOk handlers are attached, this one and CheckExcelFileName below. Either
                // can cancel the OK through its CancelEventArgs, which keeps the dialog open.
                dialog.FileOk += new System.ComponentModel.CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);

                string guid = "Cmd.SimulationPanel.LiftingHeightExcelExport";
                // The same key stores the export directory after a successful export, so the
                // dialog reopens where the last file was saved.
                dialog.InitialDirectory = Parameters.GetDirectory(guid);
                dialog.DefaultExt = "xlsx";
                dialog.Filter = "Microsoft Ofiice Excel ブック (*.xlsx)|*.xlsx";
                dialog.RestoreDirectory = true;
                dialog.FilterIndex = 0;
                dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, defaultFileName, dialog.DefaultExt);
                dialog.FileOk += new System.ComponentModel.CancelEventHandler(ValleLia.Application.Tools.CheckExcelFileName);

                DialogResult res = ModalDialog.Show(dialog);
                if (res != DialogResult.OK)
                    CommandEnd();
                else
                {
                    // 帳票を出力する
                    string exportFileName = dialog.FileName;
                    // The directory is stored and the file opened only when the export reports
                    // success; CommandEnd runs either way.
                    if (ExportLiftingHeightExcel(exportFileName, group, systems))
                    {
                        guid = "Cmd.SimulationPanel.LiftingHeightExcelExport";
                        Parameters.set_String(guid, System.IO.Path.GetDirectoryName(exportFileName));
                        ValleLia.Application.Tools.OpenFile(exportFileName);
                    }

                    CommandEnd();
                }
            }
        }

        public override void OnEnd()
        {

        }

        /// <summary>
        /// Returns true only when the workbook was built and saved. Any exception shows an error
        /// message, sends its text to debug output and returns false. The workbook is closed in
        /// every case. The exported systems are chosen here from the panel selection, according to
        /// calledGroup.
        /// </summary>
        private bool ExportLiftingHeightExcel(string exportFileName, SimulationSystemGroup group, List<SimulationSystem> systems)
        {
            bool status = false;
            IWorkbook workbook = null;

            try
            {
                string fileName = bookName;

                // テンプレートエクセルを開く。
                workbook = SpreadsheetGear.Factory.GetWorkbook(Directories.Templates + fileName);

                // 出力するシステム群を決める。
                List<SimulationSystem> exportSystems = new List<SimulationSystem>();
                if (calledGroup)
                    exportSystems = Database.SimulationPanel.GetSelectedSystems(true);
                else
                    exportSystems.Add(Database.SimulationPanel.SelectedSimulationDocument.SelectedSystem);

                // シート名を変更してデータを入力する。
                if (0 < exportSystems.Count)
                {
                    fileName = sheetName;
                    // The copies are made from the template sheet, which still holds its original
                    // layout at this point.
                    CreateLiftingHeightSheet(workbook.Worksheets[fileName], group, exportSystems);
                }

                // 雛形シートは削除する。
                fileName = sheetName;
                // The template sheet is removed even when no system was exported, so it is not
                // part of the saved output.
                workbook.Worksheets[fileName].Delete();

                // 最初のシートを選択する。
                workbook.Worksheets[0].Select();

                // シートを保存する。
                workbook.SaveAs(exportFileName, FileFormat.OpenXMLWorkbook);
                status = true;
            }
            catch (Exception exc)
            {
                ValleLia.Application.Message.Error("帳票の出力に失敗しました。");
                ValleLia.Application.Message.Debug(exc.Message);
                status = false;
            }
            finally
            {
                // ハンドルを開放する
                if (workbook != null)
                    workbook.Close();
            }

            return status;
        }

        /// <summary>
        /// Works in two passes. First, every system gets a copy of the template named after it,
        /// each placed after the previous copy so the sheets follow list order. Then each
        /// lifting-height system's copy is found by that name and filled. A system of another type
        /// still gets a copied sheet, but nothing is written to it.
        /// </summary>
        private void CreateLiftingHeightSheet(IWorksheet worksheet, SimulationSystemGroup group, List<SimulationSystem> systems)
        {
            ISheet sheet = null;

            foreach (SimulationSystem system in systems)
            {
                if (sheet == null)
                    sheet = worksheet.CopyAfter(worksheet);
                else
                    sheet = worksheet.CopyAfter(sheet);

                sheet.Name = system.Name;
            }

            // テンプレートの行位置を取得する
            LiftingHeightTemplateIndex index = new LiftingHeightTemplateIndex(worksheet);
            // Positions are read once from the template and reused for every copy, because each
            // copy starts with the same layout. The cursor for each sheet starts at the same
            // master row.
            int row = index.rowIndexMaster;
            int rowEnd = index.rowIndexEnd;

            // 相当長を合算表示するか、取得する。
            bool sumSameParts = Database.SimulationPanel.IsSumSameParts;

            foreach (SimulationSystem system in systems)
            {
                int rowFrom = row + 1;
                int rowTo = rowEnd;

                SimulationSystemLiftingHeight liftingheight = system as SimulationSystemLiftingHeight;
                if (liftingheight != null)
                {
                    // 雛形シートのデータ入力先
                    IWorksheet target = worksheet.Workbook.Worksheets[system.Name];
                    if (target != null)
                    {
                        IRange targetCells = target.Cells;
                        // rangeFrom is the copy's master row. It is copied into the first data row
                        // here, and AddRowsFromRange copies it into every later row, so each
                        // written row starts from the master row's content and formatting.
                        IRange rangeFrom = targetCells[row, 2].EntireRow;
                        IRange rangeTo = targetCells[rowFrom, 2].EntireRow;
                        rangeFrom.Copy(rangeTo);

                        // 配管抵抗
                        LiftingHeightSet set = liftingheight.GetLiftingHeightSet();

                        // 配管後名を出力する
                        string pipeName = CreateInterval(targetCells, ref rowFrom, rowTo, index, rangeFrom, set, sumSameParts);

                        // システム名を出力する
                        targetCells[index.rowIndexSystemName, index.columnSystemName].Value = set.Name;

                        // 配管名を出力する
                        targetCells[index.rowIndexSystemName, index.columnPipeName].Value = pipeName;

                        // 許容圧力損失を出力する
                        int rowAllowance = target.Cells["Allowance"].Row;
                        // The Allowance and MachineDrag rows come from named ranges on the filled
                        // sheet and are read only after the interval rows have been written.
                        targetCells[rowAllowance, index.columnAllowance].Value = set.Allowance;

                        // 機器及び部分抵抗を出力する
                        int rowMachine = target.Cells["MachineDrag"].Row;
                        // Five machine slots map to five consecutive rows starting at the
                        // MachineDrag row. The row moves before the empty-name check, so an empty
                        // slot leaves its row blank and later slots keep their own rows. For
                        // example, if slot 1 is empty, slot 2 still goes to the MachineDrag row +
                        // 2.
                        for (int slot = 0; slot < 5; slot++)
                        {
                            if (0 < slot)
                                rowMachine += 1;

                            if (string.IsNullOrEmpty(set.get_Machine(slot).Name))
                                continue;

                            // 機器名を出力する
                            targetCells[rowMachine, index.columnMachineName].Value = set.get_Machine(slot).Name;

                            // 部分抵抗を出力する
                            targetCells[rowMachine, index.columnMachineDrag].Value = set.get_Machine(slot).Drag;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one block per interval that has results, starting at row and leaving row just
        /// past the block. It returns the first non-empty PipeName among those intervals, or an
        /// empty string. The extra AddRowsFromRange call at the end of each block leaves one
        /// prepared but unwritten row before the next interval.
        /// </summary>
        private string CreateInterval(
            IRange cells,
            ref int row, int rowEnd,
            LiftingHeightTemplateIndex index,
            IRange rangeFrom,
            LiftingHeightSet set,
            bool isSumSameParts
            )
        {
            string pipeName = string.Empty;

            for (int intervalIndex = 0; intervalIndex < set.IntervalCount; ++intervalIndex)
            {
                LiftingHeightInterval interval = set.get_Interval(intervalIndex);
                if (interval.GetAllResultList().Count == 0)
                    continue;

                if (string.IsNullOrEmpty(pipeName))
                    pipeName = interval.PipeName;

                // 名称
                cells[row, index.columnInterval].Value = interval.Name;
                // Flow volume, velocity and pipe size are written as ToString text, while the
                // pressure-loss unit is written as a value. Blue marks an overwritten friction
                // value.
                cells[row, index.columnFlowVolume].Value = interval.FlowVolume.ToString();
                cells[row, index.columnFlowVelocity].Value = interval.Velocity.ToString();
                cells[row, index.columnPipeSize].Value = interval.PipeSize.ToString();
                cells[row, index.columnFrictionResistance].Value = interval.PressureLossUnit;
                if (interval.OverwritedPressureLossUnit)
                    cells[row, index.columnFrictionResistance].Font.Color = SpreadsheetGear.Colors.Blue;

                // 通過流量区間当たりの摩擦抵抗の合計
                cells[row, index.columnResistancePerInterval].Value
                    = string.Format("=ROUND(L{0}*K{1}, 2 )", (row + 1), (row + 1));

                // 相当長確定〜
                int rowBegin = row;
                // A1 formulas are one-based while cell indexes are zero-based, hence row + 1
                // throughout. For example, row 10 gives the friction total =ROUND(L11*K11, 2 ) on
                // that same row.
                bool outputLength = false;
                int sumsCount = 0;
                // The result rows start on the interval's own row, and row is moved past them. The
                // call returns false when any entry is not a pipe, and sumsCount is the number of
                // rows it wrote.
                bool status = CreateLiftingHeightResultSum(cells, ref row, rowEnd, index, rangeFrom, interval, isSumSameParts, out sumsCount);
                if (status == false)
                {
                    if (isSumSameParts)
                    {
                        // 全長
                        cells[rowBegin + 1, index.columnTotalLength].Value
                            = string.Format("=SUM(I{0}:I{1})", (rowBegin + 2), (rowBegin + sumsCount));

                        // 換算長
                        cells[rowBegin, index.columnConversionLength].Value
                            = string.Format("=SUM(J{0}:J{1})", (rowBegin + 1), (rowBegin + 2));
                    }
                    else
                    {
                        // 換算長
                        int lastRow = sumsCount + rowBegin;
                        // Without summing, the conversion length sums column J over exactly the
                        // result rows. For example, rowBegin 10 and sumsCount 3 give
                        // =SUM(J11:J13), which covers zero-based rows 10 to 12.
                        cells[rowBegin, index.columnConversionLength].Value
                            = string.Format("=SUM(J{0}:J{1})", (rowBegin + 1), lastRow);
                    }

                    // Setting this flag skips the single-cell =J formula below. That formula is
                    // used only when every entry was a pipe and points at the interval's first
                    // row.
                    outputLength = true;
                }

                // 相当長は上で出力済みの場合は出力しない
                if (outputLength == false)
                {
                    // 換算長
                    cells[rowBegin, index.columnConversionLength].Value
                        = string.Format("=J{0}", (rowBegin + 1));
                }
                // 相当長確定〜

                // 帳票の帳票欄を増やす
                AddRowsFromRange(1, ref row, rowEnd, cells, rangeFrom);
            }

            return pipeName;
        }

        /// <summary>
        /// Writes one row per entry of GetResultSum and moves row forward after each. It returns
        /// true only when every entry is a pipe, which includes an empty list, and sumsCount
        /// receives the entry count.
        /// </summary>
        private bool CreateLiftingHeightResultSum(
            IRange cells,
            ref int row, int rowEnd,
            LiftingHeightTemplateIndex index,
            IRange rangeFrom,
            LiftingHeightInterval interval,
            bool isSumSameParts,
            out int sumsCount
            )
        {
            bool status = true;

            // 等価長を取得
            List<LiftingHeightResultSum> collection = interval.GetResultSum(isSumSameParts);

            foreach (LiftingHeightResultSum sum in collection)
            {
                // 配管の場合
                if (sum.IsPipe())
                {
                    // For pipes, the size cell written by CreateInterval is overwritten with the
                    // entry's name, or with a fixed red text when the interval's size is unfixed.
                    if (interval.UnfixedSize)
                    {
                        // サイズ
                        cells[row, index.columnPipeSize].Value = "サイズ未定";
                        cells[row, index.columnPipeSize].Font.Color = SpreadsheetGear.Colors.Red;
                    }
                    else
                    {
                        // 呼び径
                        cells[row, index.columnPipeSize].Value = sum.ObjectName;
                    }

                    // 全長
                    cells[row, index.columnTotalLength].Value = sum.GetAllLength();
                }
                else
                {
                    // 配管以外の場合

                    status = false;

                    // 区分
                    cells[row, index.columnKind].Value = sum.DisplayName;

                    // 個当り相当長
                    cells[row, index.columnEquivalentLengthPerPiece].Value = sum.Length;

                    // 個数
                    cells[row, index.columnQuantity].Value = sum.Count;

                    // 相当長
                    cells[row, index.columnEquivalentLength].Value
                        = string.Format("=G{0}*H{1}", (row + 1), (row + 1));

                    // 全長
                    if (isSumSameParts == false)
                    {
                        // Without summing, the total length repeats the same-row G*H formula; with
                        // summing, this cell is left alone here.
                        cells[row, index.columnTotalLength].Value
                            = string.Format("=G{0}*H{1}", (row + 1), (row + 1));
                    }
                }

                // 設定した値は青字で表示
                SpreadsheetGear.Color color = SpreadsheetGear.Colors.Black;
                // Red marks a zero length and takes priority over blue for an overwritten length.
                // Both colors apply to the per-piece and total length cells, pipe rows included.
                if (sum.Length == 0d) color = SpreadsheetGear.Colors.Red;
                else if (sum.IsOverwritedLength()) color = SpreadsheetGear.Colors.Blue;
                cells[row, index.columnEquivalentLengthPerPiece].Font.Color = color;
                cells[row, index.columnTotalLength].Font.Color = color;

                // 帳票の帳票欄を増やす
                AddRowsFromRange(1, ref row, rowEnd, cells, rangeFrom);
            }

            sumsCount = collection.Count;
            return status;
        }

        /// <summary>
        /// Moves row forward by addRows and copies the master row rangeFrom onto the new row. When
        /// the new row reaches rowEnd - addRows, addRows rows are first inserted below the old
        /// position, pushing the form's trailing rows down. rowEnd is passed by value and never
        /// updated, so once this threshold is reached every later call inserts. For example, with
        /// rowEnd 40 and addRows 1, moving from 38 to 39 triggers the first insertion.
        /// </summary>
        private void AddRowsFromRange(
        int addRows, ref int row, int rowEnd,
        IRange cells, IRange rangeFrom
            )
        {
            int currentRow = row;

            row += addRows;

            // 行が足りなくなりそうな場合
            if (row >= rowEnd - addRows)
            {
                IRange rangeNext = cells[currentRow + 1, 2].EntireRow;
                if (0 < addRows)
                {
                    for (int remaining = addRows; remaining > 0; remaining--)
                        rangeNext.Insert();
                }

                IRange rangeTo = cells[row, 2].EntireRow;
                rangeFrom.Copy(rangeTo);
            }
            // 行が足りる場合
            else
            {
                IRange rangeTo = cells[row, 2].EntireRow;
                rangeFrom.Copy(rangeTo);
            }
        }
    }
}
