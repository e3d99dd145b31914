/*
 * Owns a late-bound Excel.Application instance and a lazily created wrapper of its Workbooks
 * collection, typed by the derived class as T. Begin creates Excel from its ProgID, releasing any
 * previous instance first, and GetWorkbooks builds T on first use. Release and Dispose dispose the
 * workbooks wrapper, switch off alerts, quit Excel and release the COM object, in that order. Most
 * calls swallow exceptions and report failure through a false or null result.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// ExcelApplicationBase 
/// </summary>
namespace ValleLia.Tools
{
    #region Excelアプリケーション基底クラス
    //------------------
    // クラス
    //------------------
    public abstract class ExcelApplicationBase<T> : DynamicBindingBase, IDisposable where T : ExcelWorkbooksBase
    {
        #region メンバー
        //------------------
        // メンバ
        //------------------
        object excel;
        /// <summary>
        /// Created on demand by GetWorkbooks and set back to null on quit or release.
        /// </summary>
        T excelWorkbooks;
        #endregion

        #region プロパティ                    
        //---------------------
        // Excel ITEM IDISPATCH
        //---------------------
        protected object ExcelInstance
        {
            get { return excel; }
        }
        #endregion

        #region 関数
        /// <summary>
        /// Disposing the wrapper first closes its registered workbooks without saving before Excel
        /// quits. DisplayAlerts set to false keeps Excel from prompting during Quit.
        /// </summary>
        public virtual void QuitNoAlert()
        {
            try
            {
                if (excelWorkbooks != null)
                {
                    excelWorkbooks.Dispose();
                }
                // Cleared even though Excel may still be running, so a later GetWorkbooks call
                // builds a new wrapper.
                excelWorkbooks = null;

                SetPropertySetter(excel, "DisplayAlerts", false);
                CallMethod(excel, "Quit");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Excel の Workbooks を包んだものを返す（初回に作る）。Excel が起動していなければ null。
        /// </summary>
        public T GetWorkbooks()
        {
            if (excelWorkbooks == null && excel != null)
            {
                object workbooks = GetPropertyGetter<object>(excel, "Workbooks");
                if (workbooks != null)
                {
                    // NonPublic is included because T's constructor may be protected, as in
                    // ExcelWorkBooks. T needs a constructor taking one object argument, otherwise
                    // Activator throws and the exception reaches the caller.
                    excelWorkbooks = (T)Activator.CreateInstance(typeof(T),
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        null, new object[] { workbooks }, null);
                }
            }
            return excelWorkbooks;
        }

        public virtual bool Begin()
        {
            if (excel != null)
            {
                // Calling Begin again quits and releases the earlier Excel before starting a new
                // one.
                Release();
            }

            try
            {
                // Returns null when no Excel is registered under this ProgID, leading to false.
                var excelType = Type.GetTypeFromProgID("Excel.Application");
                if (excelType != null)
                {
                    var excelInst = System.Activator.CreateInstance(excelType);
                    excel = excelInst;

                    if (excelInst != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        void Release()
        {
            // After this, QuitNoAlert finds no wrapper and only sets DisplayAlerts and quits.
            if (excelWorkbooks != null)
            {
                excelWorkbooks.Dispose();
                excelWorkbooks = null;
            }

            if (excel != null)
            {
                QuitNoAlert();
                if (System.Runtime.InteropServices.Marshal.IsComObject(excel))
                {
                    // FinalReleaseComObject drops every runtime-callable-wrapper reference at
                    // once, so the Excel process is no longer held by this object.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(excel);
                }

                excel = null;
            }
        }

        //---------------------
        // 関数
        //---------------------
        protected virtual void Dispose(bool disposing)
        {
            // Both branches do the same work, and the null checks in Release make repeated calls
            // harmless.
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
            // Called after Dispose(true), so the finalizer does not run again for an object
            // already released.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        #endregion
    }
    #endregion
}
