/*
 * Holds a pair of ids for a linked entity, plus a subtype that adds a board id. Copy and Clone are
 * virtual, so cloning through a DataLinkKeyEntity reference keeps the runtime type and its board
 * id.
 */
using System;
using SpreadsheetGear;

namespace ValleLia.Tools
{
    [Serializable]
    public class DataLinkKeyEntity
    {
        public uint ExternalID;
        public uint ID;

        public DataLinkKeyEntity()
        {
        }

        public virtual void Copy(DataLinkKeyEntity source)
        {
            this.ExternalID = source.ExternalID;
            this.ID = source.ID;
        }

        public virtual DataLinkKeyEntity Clone()
        {
            DataLinkKeyEntity dataLinkKeyEntity = new DataLinkKeyEntity();
            dataLinkKeyEntity.Copy(this);
            return dataLinkKeyEntity;
        }
    }

    [Serializable]
    public class DataLinkKeyBoapelreBexID : DataLinkKeyEntity
    {
        public uint BoardID;

        /// <summary>
        /// Copying from a plain DataLinkKeyEntity sets BoardID to 0 rather than keeping the old
        /// value.
        /// </summary>
        public override void Copy(DataLinkKeyEntity source)
        {
            base.Copy(source);
            DataLinkKeyBoapelreBexID boardSource = source as DataLinkKeyBoapelreBexID;
            if (boardSource != null)
                this.BoardID = boardSource.BoardID;
            else
                this.BoardID = 0U;
        }

        public override DataLinkKeyEntity Clone()
        {
            DataLinkKeyBoapelreBexID boapelreBexId = new DataLinkKeyBoapelreBexID();
            boapelreBexId.Copy(this);
            return boapelreBexId;
        }
    }
}
