/*
 * Carries the inputs and outputs of one data-link batch step: a batch item, a collection of class
 * IDs, a save-info dictionary keyed by ID, and a Result flag. The collections are created in the
 * constructor and exposed read-only, so callers fill them in place rather than replace them.
 * GetExcelFilename prefers the batch item's file path and falls back to the buffer Excel path
 * given at construction.
 */
using System.IO;

namespace ValleLia.Tools
{
    #region DataLinkBatchArgs
    public class DataLinkBatchArgs
    {
        #region メンバ変数
        /// <summary>
        /// A public field set by whoever processes the arguments; it starts as false.
        /// </summary>
        public bool Result;

        DataLinkBatchItem   batchItem;
        string              bufferExcelPath;
        UInt32Collection    elClassIDs;
        DataLinkBatchSaveInfoDict    saveInfoDict;

        #endregion

        #region 構築と消滅
        public DataLinkBatchArgs(string bufferExcelPath)
        {
            batchItem       = new DataLinkBatchItem();
            elClassIDs      = new UInt32Collection();
            saveInfoDict    = new DataLinkBatchSaveInfoDict();
            // Stored as given, so a null here becomes a null result from GetExcelFilename when the
            // batch item has no path.
            this.bufferExcelPath = bufferExcelPath;
        }
        #endregion

        #region プロパティ
        public DataLinkBatchItem BatchItem
        {
            get { return batchItem; }
        }

        public UInt32Collection ElClassIDs
        {
            get { return elClassIDs; }
        }

        public DataLinkBatchSaveInfoDict SaveInfoDict
        {
            get { return saveInfoDict; }
        }
        #endregion

        #region 関数
        //----------------
        // GetExcelFilename
        // Excelファイル名取得
        //----------------
        public string GetExcelFilename()
        {
            // The fallback applies only when FilePath itself is null. A non-null FilePath with a
            // null Path still returns null.
            var filePath = batchItem.FilePath;
            if (filePath != null)
            {
                return filePath.Path;
            }

            return bufferExcelPath;
        }
        #endregion
    }
    #endregion
}
