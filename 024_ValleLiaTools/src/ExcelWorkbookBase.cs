/*
 * Owns one late-bound Excel workbook object. Disposing closes the workbook without saving through
 * ForceClose and then fully releases its COM reference. After that the field holds null, and later
 * calls on WorkbookInstance fail inside the derived wrappers' try blocks.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// ExcelWorkbookBase 
/// </summary>
namespace ValleLia.Tools
{
    #region Excelアプリケーション基底クラス
    //------------------
    // クラス
    //------------------
    public abstract class ExcelWorkbookBase : DynamicBindingBase, IDisposable
    {
        #region メンバー
        //------------------
        // メンバ
        //------------------
        object workbook;
        #endregion

        #region コンストラクタ
        protected ExcelWorkbookBase(object workbook)
        {
            this.workbook = workbook;
        }
        #endregion

        #region プロパティ                    
        //---------------------
        // Workbook IDISPATCH
        //---------------------
        protected object WorkbookInstance
        {
            get { return workbook; }
        }
        #endregion

        #region 関数
        public virtual void ForceClose()
        {
            try
            {
                // Arguments follow Excel's Workbook.Close order: SaveChanges false discards
                // unsaved changes, and the other two are left null.
                object[] pars = { false, null, null };
                CallMethod(workbook, "Close", pars);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The null check makes a second Release do nothing.
        /// </summary>
        void Release()
        {
            if (workbook != null)
            {
                ForceClose();

                if (System.Runtime.InteropServices.Marshal.IsComObject(workbook))
                {
                    // Skipped for non-COM objects, which FinalReleaseComObject would reject with
                    // an exception.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(workbook);
                }

                workbook = null;
            }
        }

        //---------------------
        // 関数
        //---------------------
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches release the same way, whether called from Dispose or with false.
            if (disposing)
            {
                Release();
            }
            else
            {
                Release();
            }
        }

        //---------
        // Dispose
        //---------
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion
    }
    #endregion
}
