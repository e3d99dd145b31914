/*
 * Holds Excel's Workbooks collection object for derived wrappers. On Dispose it releases the
 * object with Marshal.FinalReleaseComObject and clears the field, so a second Dispose does
 * nothing. It closes no workbook itself; derived classes such as ExcelWorkBooks dispose their own
 * workbook wrappers before calling this.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// ExcelWorkbooksBase 
/// </summary>
namespace ValleLia.Tools
{
    #region Excelアプリケーション基底クラス
    //------------------
    // クラス
    //------------------
    public abstract class ExcelWorkbooksBase : DynamicBindingBase, IDisposable
    {
        #region メンバー
        //------------------
        // メンバ
        //------------------
        object workbooks;
        #endregion

        #region コンストラクタ
        protected ExcelWorkbooksBase(object workbooks)
        {
            this.workbooks = workbooks;
        }
        #endregion

        #region プロパティ
        //---------------------
        // Workbooks IDISPATCH
        //---------------------
        protected object WorkbooksInstance
        {
            get
            {
                return workbooks;
            }
        }
        #endregion

        #region 関数

        void Release()
        {
            if (workbooks != null)
            {
                // The check avoids the exception FinalReleaseComObject throws for a non-COM
                // object.
                if (System.Runtime.InteropServices.Marshal.IsComObject(workbooks))
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(workbooks);
                }

                workbooks = null;
            }
        }

        //--------
        // Dispose
        //--------
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches are identical, and Release's null check makes repeated calls harmless.
            if (disposing)
            {
                Release();
            }
            else
            {
                Release();
            }
        }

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
