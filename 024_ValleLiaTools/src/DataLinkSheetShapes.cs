/*
 * Holds the shape records of one worksheet together with the worksheet name, keyed by each
 * record's ShapeID at the time it was added. Lookups by picture entity ID or by cell address scan
 * all records and return the ShapeID of the first match, with 0 as the not-found result. Copy and
 * Clone create a new DataLinkShapeInfo for every record. Read and Write store the sheet name, a
 * record count and one numbered prefix per record, which DataLinkShapeInfo then extends with its
 * own field names.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 帳票ワークシート別図形情報クラス
    /// </summary>
    [Serializable]
    public class DataLinkSheetShapes
    {
        #region Constractor

        /// <summary>
        /// 帳票ワークシート別図形情報のコンストラクタ
        /// </summary>
        public DataLinkSheetShapes()
        {
            sheetName = "";
            shapeDict = new Dictionary<int, DataLinkShapeInfo>();
        }
        #endregion Constractor

        #region public properties

        /// <summary>
        /// ワークシート内図形情報数
        /// </summary>
        public int Count
        {
            get { return shapeDict.Count; }
        }

        /// <summary>
        /// ワークシート内の指定図形情報
        /// </summary>
        /// <param name="shapeID">図形ID</param>
        /// <returns>取得した帳票図形情報</returns>
        public DataLinkShapeInfo this[int shapeID]
        {
            // Throws KeyNotFoundException for an unknown shapeID; Contains can check for it first.
            get { return shapeDict[shapeID]; }

        }

        /// <summary>
        /// ワークシート名
        /// </summary>
        public String SheetName
        {
            // A null name, whether assigned here or left in the field by Read, is returned as an
            // empty string, so callers and Write never get null.
            get { return this.sheetName != null ? this.sheetName : ""; }
            set { this.sheetName = value != null ? value : ""; }
        }

        /// <summary>
        /// 図形IDリスト
        /// </summary>
        public IEnumerable<int> Keys
        {
            get { return shapeDict.Keys; }
        }

        /// <summary>
        /// 図形情報リスト
        /// </summary>
        public IEnumerable<DataLinkShapeInfo> Values
        {
            get { return shapeDict.Values; }
        }
        #endregion public properties

        #region public methods

        /// <summary>
        /// 指定の図形IDが存在するか確認する
        /// </summary>
        /// <param name="shapeID">図形ID</param>
        public bool Contains(int shapeID)
        {
            return shapeDict.ContainsKey(shapeID);
        }

        /// <summary>
        /// ワークシート内図形情報の追加
        /// </summary>
        /// <param name="info">追加対象の図形情報</param>
        public void Add(DataLinkShapeInfo info)
        {
            // The key is the ShapeID at the moment of adding. A second record with the same
            // ShapeID throws ArgumentException, and changing ShapeID afterwards does not re-key
            // the entry.
            shapeDict.Add(info.ShapeID, info);
        }

        /// <summary>
        /// 指定ピクチャエンティティIDに対する図形IDを取得
        /// </summary>
        /// <param name="pictEntityID">ピクチャエンティティID</param>
        /// <returns>図形ID</returns>
        public int GetShapeID(uint pictEntityID)
        {
            // A pictEntityID of 0 is treated as no picture and answered without scanning. Because
            // 0 is also the not-found value, a match on a shape whose ShapeID is 0 cannot be told
            // apart from no match. When several shapes share a picture ID, dictionary enumeration
            // order decides which one is returned.
            if (0 == pictEntityID)
            {
                return 0;
            }
            foreach (DataLinkShapeInfo info in shapeDict.Values)
            {
                if (info.PictEntityID == pictEntityID)
                {
                    return info.ShapeID;
                }
            }
            return 0;
        }

        /// <summary>
        /// 指定セル座標に対する図形を取得
        /// </summary>
        /// <param name="addr">セル座標</param>
        /// <returns>図形ID</returns>
        public int GetShapeID(DataLinkCellAddress addr)
        {
            // Unlike the picture overload, this one has no early exit for any address value;
            // equality is whatever the == operator of DataLinkCellAddress defines. A match on
            // ShapeID 0 again looks like no match.
            foreach (DataLinkShapeInfo info in shapeDict.Values)
            {
                if (info.Address == addr)
                {
                    return info.ShapeID;
                }
            }
            return 0;
        }

        /// <summary>
        /// 図形情報を削除する
        /// </summary>
        /// <param name="shapeID">削除対象の図形ID</param>
        public void Remove(int shapeID)
        {
            // An unknown shapeID is ignored without an exception.
            shapeDict.Remove(shapeID);
        }

        /// <summary>
        /// 指定ピクチャエンティティIDが存在するか確認する
        /// </summary>
        /// <param name="pictEntityID">ピクチャエンティティID</param>
        /// <returns>true:対象図形あり, false:対象図形なし</returns>
        public bool ContainsPictEntityID(uint pictEntityID)
        {
            // Follows GetShapeID's rule, so an ID of 0, or a match on a shape whose ShapeID is 0,
            // yields false.
            return (GetShapeID(pictEntityID) != 0);
        }

        /// <summary>
        /// ワークシート別図形情報のコピー
        /// </summary>
        /// <param name="source">コピー元図形情報</param>
        public void Copy(DataLinkSheetShapes source)
        {
            // Clears first, then rebuilds the records under the source's keys using new record
            // objects, so later edits to one side's records do not reach the other.
            shapeDict.Clear();
            this.SheetName = source.SheetName;
            foreach (int shapeID in source.shapeDict.Keys)
            {
                DataLinkShapeInfo orgInfo = source.shapeDict[shapeID];
                DataLinkShapeInfo newInfo = new DataLinkShapeInfo();
                newInfo.Copy(orgInfo);
                shapeDict[shapeID] = newInfo;
            }
        }

        /// <summary>
        /// ワークシート別図形情報のクローン
        /// </summary>
        /// <returns>作成されたワークシート別図形情報</returns>
        public DataLinkSheetShapes Clone()
        {
            DataLinkSheetShapes clone = new DataLinkSheetShapes();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// ワークシート単位の図形情報の読込み
        /// </summary>
        /// <param name="reader">データ読込み用ディクショナリクラス</param>
        /// <param name="key">データ検索用キー</param>
        public void Read(string key, DictionaryReader reader)
        {
            // The field is reset and read directly; the SheetName getter maps a null result to an
            // empty string. Records are then read from "{key}ShapeInfo{i}." for each i below
            // ShapeInfoCount (for example "DL.ShapeSheet0.ShapeInfo0."). Because they are added
            // under their stored ShapeID, duplicate IDs in the data throw ArgumentException.
            sheetName = "";
            reader.ReadString(key + "ShapeSheetName", ref sheetName);

            shapeDict.Clear();
            int cnt = 0;
            reader.ReadInt32(key + "ShapeInfoCount", ref cnt);
            for (int i = 0; i < cnt; i++)
            {
                string subkey = string.Format("{0}ShapeInfo{1}.", key, i);
                DataLinkShapeInfo info = new DataLinkShapeInfo();
                info.Read(subkey, reader);
                Add(info);
            }
        }

        /// <summary>
        /// ワークシート単位の図形情報の書込み
        /// </summary>
        /// <param name="writer">データ書込み用ディクショナリクラス</param>
        /// <param name="key">データ検索用キー</param>
        public void Write(string key, DictionaryWriter writer)
        {
            // Numbers the records from 0 in enumeration order, so the indices in the stored keys
            // need not match ShapeIDs. ShapeInfoCount is written last, once the number is known.
            // An empty sheet written directly through this method still gets a count of 0.
            writer.WriteString(key + "ShapeSheetName", this.SheetName);
            int cnt = 0;
            foreach (DataLinkShapeInfo info in shapeDict.Values)
            {
                string subkey = string.Format("{0}ShapeInfo{1}.", key, cnt);
                info.Write(subkey, writer);
                cnt += 1;
            }
            writer.WriteInt32(key + "ShapeInfoCount", cnt);
        }
        #endregion public methods

        #region private variables

        /// <summary>
        /// 帳票ワークシート名
        /// </summary>
        private string sheetName;

        /// <summary>
        /// 帳票セルアドレス管理辞書 ＜シート別＞
        /// </summary>
        private Dictionary<int, DataLinkShapeInfo> shapeDict;
        #endregion private variables
    }
}
