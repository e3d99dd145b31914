/*
 * Orders categories by the board id of their first entity, following the position of that id in
 * BoardOrder.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    [Serializable]
    public class DataLinkKeyCategoryElSortInfo : IComparer<DataLinkKeyCategory>
    {
        public List<uint> BoardOrder;
        public bool SortFailed;

        #region IComparer<DataLinkKeyCategory>

        /// <summary>
        /// Ids missing from BoardOrder get id + 10000 so that they fall after the listed ones.
        /// Example: with BoardOrder [7, 3], board 3 has order 1 and board 5 has order 10005. If
        /// BoardOrder is null or either first entity is not a DataLinkKeyBoapelreBexID, the pair
        /// counts as equal and SortFailed is set. Nothing here resets SortFailed, so it stays true
        /// for later sorts with this instance.
        /// </summary>
        public virtual int Compare(DataLinkKeyCategory x, DataLinkKeyCategory y)
        {
            DataLinkKeyBoapelreBexID firstBoapelreBexID1 = this.GetFirstBoapelreBexID(x.DataLinkEntities);
            DataLinkKeyBoapelreBexID firstBoapelreBexID2 = this.GetFirstBoapelreBexID(y.DataLinkEntities);
            List<uint> boardOrder = this.BoardOrder;
            if (boardOrder != null && firstBoapelreBexID1 != null && firstBoapelreBexID2 != null)
            {
                int xOrder = boardOrder.IndexOf(firstBoapelreBexID1.BoardID);
                int yOrder = this.BoardOrder.IndexOf(firstBoapelreBexID2.BoardID);
                if (xOrder < 0)
                    xOrder = (int)firstBoapelreBexID1.BoardID + 10000;
                if (yOrder < 0)
                    yOrder = (int)firstBoapelreBexID2.BoardID + 10000;
                return xOrder - yOrder;
            }
            this.SortFailed = true;
            return 0;
        }

        #endregion

        /// <summary>
        /// Only the first entity is inspected; a null or empty list, or a plain DataLinkKeyEntity
        /// in first place, gives null.
        /// </summary>
        private DataLinkKeyBoapelreBexID GetFirstBoapelreBexID(List<DataLinkKeyEntity> keyEntitiyList)
        {
            if (keyEntitiyList != null && keyEntitiyList.Count > 0)
                return keyEntitiyList[0] as DataLinkKeyBoapelreBexID;
            return null;
        }
    }
}
