/*
 * Wraps a late-bound Excel application and re-raises Excel's WorkbookBeforeClose event as a typed
 * event. Begin starts Excel through the base class and, only when that succeeds, binds the private
 * IssueWorkbookBeforeCloseEvent to the COM event by name. That handler wraps the raw workbook in
 * an ExcelWorkBook tied to the workbooks collection and passes the cancel flag on by ref, so
 * subscribers can veto the close. Visible reads and writes Excel's property by name and swallows
 * any failure.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// ExcelApp
/// </summary>
namespace ValleLia.Tools.DataLink
{
    #region Excelアプリケーションクラス
    //------------------
    // クラス
    //------------------
    public class ExcelApp : ExcelApplicationBase<ExcelWorkBooks>
    {
        #region WorkbookBeforeCloseEvent
        //--------------------
        // イベント
        //--------------------
        public event WorkbookBeforeCloseEventHandler WorkbookBeforeClose;

        //--------------------------
        // WorkbookBeforeCloseイベント
        //--------------------------
        protected void raise_WorkbookBeforeClose(ExcelWorkBook value0, ref bool value1)
        {
            // Copying to a local is not done here, so the null check and the call both read the
            // field.
            if (WorkbookBeforeClose != null)
            {
                // The flag is passed by ref, so a handler that sets it to true hands that value
                // back to the caller.
                WorkbookBeforeClose(value0, ref value1);
            }
        }
        #endregion

        #region コンストラクタ
        public ExcelApp()
        {
        }
        #endregion 

        #region プロパティ                    
        public bool Useable
        {
            get
            {
                // True from a successful Begin until the base class releases Excel and clears the
                // instance.
                return (ExcelInstance != null);
            }
        }

        //-------
        // Visible
        //-------
        public bool Visible
        {
            get
            {
                try
                {
                    string funcName = "Visible";

                    return GetPropertyGetter<bool>(ExcelInstance, funcName);
                }
                catch (Exception)
                {
                }

                // Reached when Excel was never started (the null target makes the reflective call
                // throw) or the property call failed.
                return false;
            }
            set
            {
                try
                {
                    string funcName = "Visible";

                    // Failures, including calls before Begin, are ignored and leave Excel
                    // unchanged.
                    SetPropertySetter(ExcelInstance, funcName, value);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion 

        #region メソッド
        public override bool Begin()
        {
            if (base.Begin())
            {
                // This string must match the handler method's name exactly. The lookup is by name,
                // and its boolean result is not checked, so Begin still reports true if binding
                // fails.
                string funcName = "IssueWorkbookBeforeCloseEvent";
                string eventName = "WorkbookBeforeClose";

                BindMethodToAppEvent(ExcelInstance, eventName, funcName);

                return true;
            }

            return false;
        }

        void IssueWorkbookBeforeCloseEvent(object workBook, ref bool cancel)
        {
            // DateTime.MinValue tells the ExcelWorkBook constructor to take its starting write
            // time from a workbook of the same FullName already registered by Open. GetWorkbooks
            // creates the collection wrapper on its first call.
            var excelWb = new ExcelWorkBook(GetWorkbooks(), workBook, DateTime.MinValue);

            if (WorkbookBeforeClose != null)
            {
                WorkbookBeforeClose(excelWb, ref cancel);
            }
        }
        #endregion
    }
    #endregion
}
