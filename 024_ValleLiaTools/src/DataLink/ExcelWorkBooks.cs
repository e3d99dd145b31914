/*
 * Wraps Excel's Workbooks collection and keeps a dictionary of the ExcelWorkBook objects it
 * opened, keyed by the filename string passed to Open. Open records the file's last-write time at
 * opening, so each workbook can later report Written. FindWorkBook lets a wrapper built elsewhere,
 * such as in the before-close handler, inherit that time. Disposing closes and releases every
 * registered workbook before the collection object itself is released. The protected constructor
 * is reached through reflection from ExcelApplicationBase.GetWorkbooks.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// ExcelWorkBooks
/// </summary>
namespace ValleLia.Tools.DataLink
{
    #region Excelアプリケーションクラス
    //------------------
    // クラス
    //------------------
    public class ExcelWorkBooks : ExcelWorkbooksBase
    {
        #region メンバ
        /// <summary>
        /// Uses the default ordinal string comparer, so two spellings of one path that differ in
        /// case or form are separate entries.
        /// </summary>
        Dictionary<string, ExcelWorkBook> workbookDict;
        #endregion

        #region コンストラクタ
        protected ExcelWorkBooks(object workbooks) : base(workbooks)
        {
            bool done = false;
            try
            {
                // If this throws, the finally block releases the Workbooks COM object held by the
                // base class.
                this.workbookDict = new Dictionary<string, ExcelWorkBook>();
                done = true;
            }
            finally
            {
                if (!done)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region メソッド
        //-------------
        // Release
        // ※登録中のワークブックを全てdisponse
        //-------------
        void Release()
        {
            // Each Dispose closes its workbook without saving and releases its COM object.
            foreach (var workbook in workbookDict.Values)
            {
                if (workbook != null)
                {
                    workbook.Dispose();
                }
            }

            // Clearing the dictionary makes a second Release a no-op.
            workbookDict.Clear();

            GC.KeepAlive(this);
        }
        #endregion

        #region 関数
        //-------
        // Open
        //-------
        public bool Open(string filename)
        {
            try
            {
                // The filename is the only argument given to Workbooks.Open, so Excel applies its
                // defaults for every other option.
                object[] funcArgs = { filename };
                string funcName = "Open";

                var workbook = CallMethod<object>(WorkbooksInstance, funcName, funcArgs);
                if (workbook != null)
                {
                    // Read after Excel has opened the file. Written compares later stamps against
                    // this value.
                    var lastWriteTime = File.GetLastWriteTime(filename);
                    // Opening the same filename string again replaces the earlier dictionary
                    // entry.
                    this.workbookDict[filename] = new ExcelWorkBook(this, workbook, lastWriteTime);

                    return true;
                }
            }
            catch (Exception)
            {
            }

            // Reached when Excel returns null or throws, for example for a missing file.
            GC.KeepAlive(this);

            return false;
        }

        //-------
        // FindWorkBook
        // ファイル名からワークブックを探す
        //-------
        public ExcelWorkBook FindWorkBook(string filename)
        {
            // Returns null when the name is not registered. A null filename makes ContainsKey
            // throw ArgumentNullException.
            if (workbookDict.ContainsKey(filename))
            {
                var workbook = workbookDict[filename];

                GC.KeepAlive(this);

                return workbook;
            }

            GC.KeepAlive(this);
                
            return null;
        }

        //-------
        // Remove
        //-------
        public void Remove(ExcelWorkBook workbook)
        {
            // Compares each key with the workbook's current FullName, so removal only works when
            // Open was given the same full path string Excel reports. Breaking after the first
            // removal also avoids changing the dictionary while enumerating it. The removed
            // workbook is not disposed here.
            foreach (var filename in workbookDict.Keys)
            {
                if (filename == workbook.FullName)
                {
                    workbookDict.Remove(filename);

                    GC.KeepAlive(this);
                    break;
                }
            }
        }

        //-------------
        // Dispose(bool disposing)
        // @param[in] disposing trueの場合、Dispose(), falseの場合、ファイナライズ経由
        //-------------
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches do the same work. The finally block ensures the Workbooks COM object
            // is released even if disposing a registered workbook throws.
            if (disposing)
            {
                try
                {
                    this.Release();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                     this.Release();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion
    }

    #endregion
}
