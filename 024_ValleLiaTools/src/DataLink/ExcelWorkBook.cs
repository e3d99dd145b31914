/*
 * Wraps one open Excel workbook and tracks whether its file has been written since it was opened.
 * The constructor records a starting last-write time. When given DateTime.MinValue, it borrows
 * that time from the workbook of the same FullName registered in the parent collection. Written
 * compares the stored time with the file's current timestamp. Saved, FullName and Save use
 * late-bound calls and fall back to false, an empty string or no action when the call fails.
 */
using System;
using System.IO;

/// <summary>
/// ExcelWorkBook
/// </summary>
namespace ValleLia.Tools.DataLink
{
    #region Excelアプリケーションクラス
    //------------------
    // クラス
    //------------------
    public class ExcelWorkBook : ExcelWorkbookBase
    {
        #region 親クラス
        /// <summary>
        /// The collection searched by FullName when no starting write time is supplied.
        /// </summary>
        ExcelWorkBooks parent;
        #endregion
        //--------
        // Saved
        //--------
        public bool Saved
        {
            get
            {
                try
                {
                    string propName = "Saved";

                    return GetPropertyGetter<bool>(WorkbookInstance, propName);
                }
                catch (Exception)
                {
                }

                // Also the result when the wrapped workbook has already been released and the call
                // throws.
                return false;
            }

        }

        //--------
        // FullName
        //--------
        public string FullName
        {
            get
            {
                try
                {
                    string propName = "FullName";

                    return GetPropertyGetter<string>(WorkbookInstance, propName);
                }
                catch (Exception)
                {
                }

                return "";
            }
        }

        //--------
        // Written
        //--------
        DateTime beginLastWriteTime;

        public bool Written
        {
            get
            {
                string filename = FullName;
                if (!String.IsNullOrEmpty(filename))
                {
                    // Example: the file stamp was 10:00 when the workbook was opened and becomes
                    // 10:05 after a save, so the result is true. If no registered match supplied a
                    // time, the stored value stays MinValue, and any existing file compares as
                    // written.
                    bool result = this.beginLastWriteTime != File.GetLastWriteTime(filename);

                    // Keeps this instance reachable until the comparison has finished using its
                    // fields.
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);

                return false;
            }
        }

        public ExcelWorkBook(ExcelWorkBooks parent, object workbook, DateTime lastWriteTime) : base(workbook)
        {
            this.parent = parent;
            this.beginLastWriteTime = lastWriteTime;

            bool done = false;
            try
            {
                // MinValue means the caller had no time of its own, as in the before-close
                // handler.
                if (this.beginLastWriteTime == DateTime.MinValue)
                {
                    // Dictionary keys are the exact strings passed to Open, so a match needs
                    // FullName to equal that string character for character.
                    var sameWorkbook = parent.FindWorkBook(FullName);
                    if (sameWorkbook != null)
                    {
                        this.beginLastWriteTime = sameWorkbook.beginLastWriteTime;
                    }
                }
                done = true;
            }
            finally
            {
                // If the lookup throws, the wrapped workbook is closed without saving and its COM
                // reference released before the exception propagates.
                if (!done)
                {
                    base.Dispose(true);
                }
            }
        }

        public void Save()
        {
            try
            {
                string funcName = "Save";
                // Errors are swallowed. A successful save changes the file stamp, so Written turns
                // true afterwards.
                CallMethod(WorkbookInstance, funcName);
            }
            catch (Exception)
            {
            }
        }
    }

    #endregion
}
