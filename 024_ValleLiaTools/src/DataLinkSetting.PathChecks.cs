/*
 * Path helpers for data-link settings: one gives the folder of a document's file, the other opens
 * an Excel workbook with SpreadsheetGear to check whether it has any sheet that is not a
 * worksheet.
 */
using System;
using System.IO;
using SpreadsheetGear;

namespace ValleLia.Tools
{
    public partial class DataLinkSetting
    {
        /// <summary>文書のあるフォルダ（末尾に区切り）。文書がファイルを持たなければ null。</summary>
        public static string GetDocumentPath(Document document)
        {
            if (document == null || string.IsNullOrEmpty(document.FileName)) return null;
            string directory = Path.GetDirectoryName(document.FileName);
            // For "C:\work\plan.x" this gives "C:\work\"; a bare file name has no directory and
            // gives null.
            return string.IsNullOrEmpty(directory) ? null : directory + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Excelファイルにワークシートでないシート（グラフシートなど）が含まれているかどうか（ファイルが開けなければ false）。
        /// </summary>
        public static bool ExistsNotWorksheetInExcel(string excelPath)
        {
            IWorkbook workbook;
            try
            {
                workbook = Factory.GetWorkbook(excelPath);
            }
            catch (Exception)
            {
                return false;
            }
            try
            {
                foreach (ISheet sheet in workbook.Sheets)
                {
                    // Returns at the first non-worksheet sheet; the finally block still closes the
                    // workbook.
                    if (!(sheet is IWorksheet)) return true;
                }
                return false;
            }
            finally
            {
                workbook.Close();
            }
        }
    }
}
