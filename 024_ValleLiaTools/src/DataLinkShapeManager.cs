/*
 * Keeps the per-worksheet shape collections in a dictionary keyed by worksheet name and provides
 * lookup, deep copy and key-value persistence over all of them. The string indexer creates and
 * registers an empty DataLinkSheetShapes for an unknown name, so merely reading through it changes
 * Count and Keys. Copy and Clone rebuild every sheet through DataLinkSheetShapes.Copy, so the copy
 * shares no sheet or shape-record objects with the source. Write stores only non-empty sheets
 * under numbered prefixes, and Read rebuilds the dictionary from those prefixes, so empty sheets
 * do not survive a save and load.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 帳票図形情報管理クラス
    /// </summary>
    [Serializable]
    public class DataLinkShapeManager
    {
        #region Constractor

        /// <summary>
        /// 帳票図形情報管理のコンストラクタ
        /// </summary>
        public DataLinkShapeManager()
        {
            shapeDict = new Dictionary<string, DataLinkSheetShapes>();
        }
        #endregion Constractor

        #region public properties

        /// <summary>
        /// ワークシート数
        /// </summary>
        public int Count
        {
            get { return shapeDict.Count; }
        }

        /// <summary>
        /// 指定ワークシートの帳票図形情報
        /// </summary>
        /// <param name="sheetName">ワークシート名</param>
        /// <returns>ワークシート別の帳票図形情報</returns>
        public DataLinkSheetShapes this[string sheetName]
        {
            // Adds an empty sheet named sheetName when none exists, so this getter does not throw
            // KeyNotFoundException. A null sheetName still throws ArgumentNullException from
            // ContainsKey.
            get
            {
                if (!shapeDict.ContainsKey(sheetName))
                {
                    DataLinkSheetShapes ss = new DataLinkSheetShapes();
                    ss.SheetName = sheetName;
                    Add(ss);
                }
                return shapeDict[sheetName];
            }
        }

        /// <summary>
        /// ワークシート名リスト
        /// </summary>
        public IEnumerable<string> Keys
        {
            get { return shapeDict.Keys; }
        }
        #endregion public properties

        #region public methods

        /// <summary>
        /// 指定ワークシートの帳票図形情報が存在するか確認する
        /// </summary>
        /// <param name="sheetName">ワークシート名</param>
        /// <returns>true:あり, false:なし</returns>
        public bool Contains(string sheetName)
        {
            return shapeDict.ContainsKey(sheetName);
        }

        /// <summary>
        /// ワークシート別帳票図形情報の追加
        /// </summary>
        /// <param name="sheetShapes">追加対象のワークシート別帳票図形情報</param>
        public void Add(DataLinkSheetShapes sheetShapes)
        {
            // Entries are keyed by the sheet's own SheetName. Dictionary.Add throws
            // ArgumentException when a sheet with that name is already present, so this never
            // replaces an existing sheet.
            shapeDict.Add(sheetShapes.SheetName, sheetShapes);
        }

        /// <summary>
        /// 指定ワークシートを削除
        /// </summary>
        /// <param name="sheetName">削除対象のワークシート名</param>
        public void Remove(string sheetName)
        {
            shapeDict.Remove(sheetName);
        }

        /// <summary>
        /// 指定ピクチャエンティティIDを含むかを確認
        /// </summary>
        /// <param name="pictEntityID">ピクチャエンティティID</param>
        /// <returns>true:あり, false:なし</returns>
        public bool ContainsPicture(uint pictEntityID)
        {
            // GetShapeID uses 0 to mean not found, so a picture held by a shape whose ShapeID is 0
            // is reported as absent. A pictEntityID of 0 always gives false.
            foreach (DataLinkSheetShapes shapes in shapeDict.Values)
            {
                if (shapes.GetShapeID(pictEntityID) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 帳票図形情報の複製
        /// </summary>
        /// <param name="source">複製元の帳票図形情報</param>
        public void Copy(DataLinkShapeManager source)
        {
            // Clears first so that sheets missing from source do not remain. Each sheet is stored
            // under the source's dictionary key, which can differ from that sheet's SheetName if
            // the name was changed after Add.
            shapeDict.Clear();
            foreach (string sheetName in source.shapeDict.Keys)
            {
                DataLinkSheetShapes orgSheet = source.shapeDict[sheetName];
                DataLinkSheetShapes newSheet = new DataLinkSheetShapes();
                newSheet.Copy(orgSheet);
                shapeDict[sheetName] = newSheet;
            }
        }

        /// <summary>
        /// 帳票図形情報のクローン
        /// </summary>
        /// <returns>作成した帳票図形情報</returns>
        public DataLinkShapeManager Clone()
        {
            DataLinkShapeManager clone = new DataLinkShapeManager();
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
            // Reads SheetCount, then reads sheet i under the prefix "{key}ShapeSheet{i}."; with
            // key "DL." and a count of 2, the prefixes are "DL.ShapeSheet0." and
            // "DL.ShapeSheet1.". Sheets are added under their stored names, so two stored sheets
            // with the same name throw ArgumentException.
            shapeDict.Clear();
            int cnt = 0;
            reader.ReadInt32(key + "SheetCount", ref cnt);
            for (int i = 0; i < cnt; i++)
            {
                string subkey = string.Format("{0}ShapeSheet{1}.", key, i);
                DataLinkSheetShapes sheet = new DataLinkSheetShapes();
                sheet.Read(subkey, reader);
                Add(sheet);
            }
        }

        /// <summary>
        /// 帳票図形情報の書込み
        /// </summary>
        /// <param name="writer">データ書込み用ディクショナリクラス</param>
        /// <param name="key">データ検索用キー</param>
        public void Write(string key, DictionaryWriter writer)
        {
            // cnt advances only for non-empty sheets, which keeps the written indices contiguous
            // from 0 so that Read's loop over 0 to SheetCount-1 finds every sheet. For example,
            // sheets holding 3, 0 and 1 shapes are written as ShapeSheet0 and ShapeSheet1 with
            // SheetCount 2. The count is written after the loop because it is only known then.
            int cnt = 0;
            foreach (DataLinkSheetShapes sheet in shapeDict.Values)
            {
                if (sheet.Count > 0)
                {
                    string subkey = string.Format("{0}ShapeSheet{1}.", key, cnt);
                    sheet.Write(subkey, writer);
                    cnt += 1;
                }
            }
            writer.WriteInt32(key + "SheetCount", cnt);
        }
        #endregion public methods

        #region private variables

        /// <summary>
        /// ワークシート間図形管理辞書
        /// </summary>
        private Dictionary<string, DataLinkSheetShapes> shapeDict;
        #endregion private variables
    }
}
