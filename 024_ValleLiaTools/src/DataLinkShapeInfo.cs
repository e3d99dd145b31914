/*
 * Holds one shape record: a shape ID, an entity ID, a picture entity ID and a cell address. Copy
 * and Clone fill a record from another one, taking the address through its own Clone instead of
 * sharing the reference. Read and Write move the four values through a key-value store, building
 * each key by appending a fixed field suffix to a caller-supplied prefix; the address nests under
 * the prefix plus "Address".
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// DataLink 帳票図形情報クラス
    /// </summary>
    [Serializable]
    public class DataLinkShapeInfo
    {
        #region Constractor

        /// <summary>
        /// 帳票図形情報のコンストラクタ
        /// </summary>
        public DataLinkShapeInfo()
        {
            ShapeID = 0;
            EntityID = 0;
            PictEntityID = 0;
            // Address starts as a fresh object, so a newly built record can be copied or written
            // without meeting a null Address.
            Address = new DataLinkCellAddress();
        }
        #endregion Constractor

        #region public methods

        /// <summary>
        /// 帳票図形情報のコピー
        /// </summary>
        /// <param name="source">コピー元帳票図形情報</param>
        public void Copy(DataLinkShapeInfo source)
        {
            ShapeID = source.ShapeID;
            EntityID = source.EntityID;
            PictEntityID = source.PictEntityID;
            // Address goes through Clone instead of reference assignment. A null source, or a
            // source with a null Address, throws NullReferenceException.
            Address = source.Address.Clone();
        }

        /// <summary>
        /// 帳票図形情報のクローン
        /// </summary>
        /// <returns>作成した帳票図形情報</returns>
        public DataLinkShapeInfo Clone()
        {
            DataLinkShapeInfo clone = new DataLinkShapeInfo();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// 帳票図形情報の読込み
        /// </summary>
        /// <param name="reader">データ読込み用ディクショナリクラス</param>
        /// <param name="key">データ検索用キー</param>
        public void Read(string key, DictionaryReader reader)
        {
            // Each field is zeroed before its read, so a value left from an earlier state does not
            // survive if the reader leaves the ref argument unchanged. Keys are the prefix plus
            // the field name: with the prefix "DL.ShapeSheet0.ShapeInfo1." the first key is
            // "DL.ShapeSheet0.ShapeInfo1.ShapeID".
            ShapeID = 0;
            reader.ReadInt32(key + "ShapeID", ref ShapeID);

            EntityID = 0;
            reader.ReadUInt32(key + "EntityID", ref EntityID);

            PictEntityID = 0;
            reader.ReadUInt32(key + "PictEntityID", ref PictEntityID);

            Address = new DataLinkCellAddress();
            Address.Read(key + "Address", reader);
        }

        /// <summary>
        /// 帳票図形情報の書込み
        /// </summary>
        /// <param name="writer">データ書込み用ディクショナリクラス</param>
        /// <param name="key">データ検索用キー</param>
        public void Write(string key, DictionaryWriter writer)
        {
            // Writes the same four keys that Read looks up, so the suffixes here and in Read must
            // stay identical or saved records will not load back. Address must be non-null here.
            int dataInt = ShapeID;
            writer.WriteInt32(key + "ShapeID", dataInt);

            uint dataUInt32 = EntityID;
            writer.WriteUInt32(key + "EntityID", dataUInt32);

            dataUInt32 = PictEntityID;
            writer.WriteUInt32(key + "PictEntityID", dataUInt32);

            Address.Write(key + "Address", writer);
        }

        #endregion public methods
        #region public field

        /// <summary>
        /// 帳票図形ID
        /// </summary>
        public int ShapeID;

        /// <summary>
        /// ダミー図形ID
        /// </summary>
        public uint EntityID;

        /// <summary>
        /// ピクチャエンティティID
        /// </summary>
        public uint PictEntityID;

        /// <summary>
        /// 帳票セル座標情報クラス
        /// </summary>
        public DataLinkCellAddress Address;

        #endregion public field
    }
}
