using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// Orders groups by where the board of their first entity sits in BoardOrder.
    /// </summary>
    [Serializable]
    public class DataLinkKeyCategoryElSortInfo : IComparer<DataLinkKeyCategory>
    {
        public List<uint> BoardOrder;
        public bool SortFailed;

        #region IComparer<DataLinkKeyCategory>

        public virtual int Compare(DataLinkKeyCategory x, DataLinkKeyCategory y)
        {
            DataLinkKeyBoapelreBexID firstBoapelreBexID1 = this.GetFirstBoapelreBexID(x.DataLinkEntities);
            DataLinkKeyBoapelreBexID firstBoapelreBexID2 = this.GetFirstBoapelreBexID(y.DataLinkEntities);
            List<uint> boardOrder = this.BoardOrder;
            // With no order list or no board entity first, the pair counts as equal and SortFailed
            // is raised so the caller can tell the sort result is not meaningful.
            if (boardOrder != null && firstBoapelreBexID1 != null && firstBoapelreBexID2 != null)
            {
                int num1 = boardOrder.IndexOf(firstBoapelreBexID1.BoardID);
                int num2 = this.BoardOrder.IndexOf(firstBoapelreBexID2.BoardID);
                // Boards absent from BoardOrder go after listed ones, by board ID; 10000 assumes
                // fewer listed boards than that, e.g. board 7 unlisted gives 10007.
                if (num1 < 0)
                    num1 = (int)firstBoapelreBexID1.BoardID + 10000;
                if (num2 < 0)
                    num2 = (int)firstBoapelreBexID2.BoardID + 10000;
                return num1 - num2;
            }
            this.SortFailed = true;
            return 0;
        }

        #endregion

        private DataLinkKeyBoapelreBexID GetFirstBoapelreBexID(List<DataLinkKeyEntity> keyEntitiyList)
        {
            if (keyEntitiyList != null && keyEntitiyList.Count > 0)
                return keyEntitiyList[0] as DataLinkKeyBoapelreBexID;
            return null;
        }
    }
}
