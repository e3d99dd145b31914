/*
 * Holds what to save for each entry of a batch: a filename, an updated data-link setting and
 * categorized search infos, collected in a dictionary keyed by an unsigned ID. Copy and Clone make
 * deep copies by cloning the setting and the search infos, so a copy can be changed without
 * touching its source. GetFilenameList gathers the filenames in dictionary enumeration order.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    #region DataLinkBatchSaveInfo
    public class DataLinkBatchSaveInfo
    {
        public string Filename;
        public DataLinkSetting UpdatedDataLinkSetting;
        public DataLinkKeyCategorize CategorizedSearchInfos;

        #region 更新処理
        //-------------
        // Copy
        // 累計結果情報を複製して取得
        //-------------
        public void Copy(DataLinkBatchSaveInfo source)
        {
            Filename = source.Filename;
            // Both the setting and the search infos of the source must be non-null, or these Clone
            // calls throw. The filename string is shared, which is harmless because strings are
            // immutable.
            UpdatedDataLinkSetting = source.UpdatedDataLinkSetting.Clone();
            CategorizedSearchInfos = source.CategorizedSearchInfos.Clone();
        }

        //--------------
        // Clone
        // インスタンスを複製して取得
        //--------------
        public DataLinkBatchSaveInfo Clone()
        {
            var clone = new DataLinkBatchSaveInfo();
            clone.Copy(this);

            return clone;
        }
        #endregion
    }
    #endregion

    #region DataLinkBatchSaveInfoDict
    public class DataLinkBatchSaveInfoDict : Dictionary<UInt32, DataLinkBatchSaveInfo>
    {
        #region 更新処理
        //-------------
        // Copy
        // 累計結果情報を複製して取得
        //-------------
        public void Copy(DataLinkBatchSaveInfoDict source)
        {
            // Clearing first keeps keys that are absent from the source from surviving. Because of
            // this, passing this same dictionary as the source leaves it empty.
            Clear();

            foreach (var id in source.Keys)
            {
                var saveInfo = source[id];

                // A fresh object per entry, so no save info is shared between the two
                // dictionaries.
                var copySaveInfo = new DataLinkBatchSaveInfo();
                copySaveInfo.Copy(saveInfo);

                this[id] = copySaveInfo;
            }
        }

        //--------------
        // Clone
        // インスタンスを複製して取得
        //--------------
        public DataLinkBatchSaveInfoDict Clone()
        {
            var clone = new DataLinkBatchSaveInfoDict();
            clone.Copy(this);

            return clone;
        }
        #endregion

        #region 一覧取得
        public List<string> GetFilenameList()
        {
            List<string> filenameList = new List<string>();

            foreach (var saveInfo in Values)
            {
                // Null and duplicate filenames are kept as they are.
                filenameList.Add(saveInfo.Filename);
            }

            return filenameList;
        }
        #endregion
    }
    #endregion
}
