/*
 * Loads a spreadsheet workbook of diffuser sizes and open-area ratios, fills in its calculated
 * cells, and picks an opening size for a required flow. The constructor opens the workbook and at
 * once runs UpdateSelectionTable. That method rewrites values into the source sheet, then copies
 * them with the ratios into a selection sheet. GetSelectionDiffuser reads the source sheet, builds
 * width, height and ratio candidates, and returns the one that meets the flow with the least
 * surplus. Both static methods change or read the passed workbook in place.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using SpreadsheetGear;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 自動選定対応表情報を保持するクラス。
    /// </summary>
    public class SmokeExhaustAreaDiffuserSelectionTable
    {
        /// <summary>
        /// The workbook the constructor loaded and updated, shared by WorkBook and the instance
        /// GetSelectionDiffuser.
        /// </summary>
        private IWorkbook workBook;
        private const string selectionTableFileName = "SmokeExhaustDiffuserSelectionTable.xlsx";

        // コンストラクタ
        public SmokeExhaustAreaDiffuserSelectionTable(double passingAirSpeed, int diffuserCount)
        {
            IWorkbook book = SpreadsheetGear.Factory.GetWorkbook(Application.Directories.LocalDataFiles + selectionTableFileName);
            this.workBook = book;

            // The table is recalculated for this speed and count right after loading.
            UpdateSelectionTable(book, passingAirSpeed, diffuserCount);
        }

        /// <summary>
        /// 対応表を更新する。
        /// </summary>
        public static void UpdateSelectionTable(IWorkbook workBook, double passingAirSpeed, int diffuserCount)
        {
            const string sorceSheetName = "DiffuserSizeTableSource";
            IWorksheet sourceSheet = workBook.Worksheets[sorceSheetName];

            bool hasHeight = false;
            // Rows come in 15 pairs: the even rows 2, 4, ..., 30 hold a height in column 1 and
            // receive computed values, and the odd row below each holds the ratios; columns 2 to
            // 16 take their width from row 1.
            for (int row = 2; row < 15 * 2 + 2; row += 2)
            {
                if (sourceSheet.Cells[row, 1].ValueType == SpreadsheetGear.ValueType.Number)
                {
                    hasHeight = true;
                    double heigth = (double)sourceSheet.Cells[row, 1].Value;

                    for (int col = 2; col < 15 + 2; col++)
                    {
                        if (sourceSheet.Cells[1, col].ValueType == SpreadsheetGear.ValueType.Number)
                        {
                            double width = (double)sourceSheet.Cells[1, col].Value;
                            if (sourceSheet.Cells[row + 1, col].ValueType == SpreadsheetGear.ValueType.Number)
                            {
                                double voidArea = (double)sourceSheet.Cells[row + 1, col].Value;
                                // Example: width 300, height 300, ratio 0.5 and count 2 give
                                // 300*300/1000000*0.5*2 = 0.09; with speed 10, the next line gives
                                // 0.09*10*60 = 54.
                                double airArea = Calc.RoundDown((width * heigth / 1000000 * voidArea) * diffuserCount, 3);
                                double area = Calc.RoundDown(airArea * passingAirSpeed * 60, 2);
                                // Cells without a numeric width or ratio keep their old content.
                                sourceSheet.Cells[row, col].Value = area;
                            }
                        }
                    }
                }
            }

            // If no even row has a numeric height, the selection sheet is left unchanged.
            if (!hasHeight)
            {
                return;
            }

            const string sorceSheetName2 = "DiffuserSizeTableSource";
            IWorksheet sourceSheet2 = workBook.Worksheets[sorceSheetName2];
            const string selectSheetName = "DiffuserSizeTableSelection";
            IWorksheet selectSheet = workBook.Worksheets[selectSheetName];

            // row walks the ratio rows 3, 5, ..., 31 while rr counts the pairs from 0, so pair n
            // lands on selection-sheet row n+2.
            for (int row = 3, rr = 0; row < 2 * 15 + 3; row += 2, rr++)
            {
                for (int col = 2; col < 15 + 2; col++)
                {
                    // Despite the name, this is the even-row cell that the first pass fills with
                    // the computed value.
                    IRange heighCell = sourceSheet2.Cells[row - 1, col];
                    IRange val = sourceSheet2.Cells[row, col];
                    if (heighCell.ValueType == SpreadsheetGear.ValueType.Number && val.ValueType == SpreadsheetGear.ValueType.Number)
                    {
                        double height = (double)heighCell.Value;
                        double value = (double)val.Value;
                        selectSheet.Cells[rr + 2,col].Value = String.Format("{0:F2}", height) + "\r\n" + String .Format ("{0:F2}",value );
                    }
                }
            }
        }

        /// <summary>
        /// 自動選定対応表から必要な開口寸法を求める。
        /// </summary>
        public static bool GetSelectionDiffuser(IWorkbook workBook, double areaSize, double passingAirSpeed, int diffuserCount, int selectionRange, ref double diffuserWidth, ref double diffuserHeight, ref double apertureRatio)
        {
            // Example: areaSize 54 and speed 10 give 54/600 = 0.09.
            double selectAirAmt = Calc.RoundUp(areaSize / (passingAirSpeed * 60), 3);

            const string sorceSheetName = "DiffuserSizeTableSource";

            IWorksheet sourceSheet = workBook.Worksheets[sorceSheetName];

            List<Tuple<double, double, double>> selectItems = new List<Tuple<double, double, double>>();
            // Height is col*50+300 and the ratios come from row 3+col*2; cnt = 15-col limits the
            // width offsets, so col 15 adds nothing.
            for (int col = 0, cnt = 15; cnt >= 0; col++, cnt--)
            {
                // Width is height plus 0 to selectionRange steps of 50, never reaching cnt; e.g.
                // col 1 and index 2 give 450 x 350, with the ratio at row 5, column 5.
                for (int index = 0; index <= selectionRange && index < cnt; index++)
                {
                    double voidArea = (double)sourceSheet.Cells[3 + col * 2, index + col + 2].Value;
                    selectItems.Add(new Tuple<double, double, double>((index + col) * 50 + 300, col * 50 + 300, voidArea));
                }
            }

            Tuple<double, double, double> selectItem = null;
            double aroundValue = 0;
            foreach (var item in selectItems)
            {
                // Speed is not applied here because selectAirAmt has already divided it out.
                double area = item.Item1 * item.Item2 / 1000000;
                double selectFlow = item.Item3 * area * diffuserCount;
                selectFlow = Calc.RoundDown(selectFlow, 3);
                // Only candidates that reach the required flow count; the strict < keeps the
                // earlier candidate on a tie.
                if (selectAirAmt <= selectFlow)
                {
                    // 判定条件検査用変数を求める。
                    double value = selectFlow - selectAirAmt;
                    // ratioが未設定か判定条件値の方が小さい場合。
                    if (selectItem == null || value < aroundValue)
                    {
                        selectItem = item;
                        aroundValue = value;
                    }
                }
            }

            // With no candidate, false is returned and the ref arguments keep their passed values.
            if (selectItem != null)
            {
                diffuserWidth = selectItem.Item1;
                diffuserHeight = selectItem.Item2;
                apertureRatio = selectItem.Item3;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 自動選定対応表から必要な開口寸法を求める。
        /// </summary>
        public bool GetSelectionDiffuser(double areaSize, double passingAirSpeed, int diffuserCount, int selectionRange, ref double diffuserWidth, ref double diffuserHeight, ref double apertureRatio)
        {
            return GetSelectionDiffuser(workBook, areaSize, passingAirSpeed, diffuserCount, selectionRange, ref diffuserWidth, ref diffuserHeight, ref apertureRatio);
        }

        // プロパティ
        public IWorkbook WorkBook
        {
            get
            {
                return workBook;
            }
        }

    }
}
