/*
 * Holds one aggregate item's ID, symbol, symbol kind, row index and cube/parts flags for the
 * drawing management table. Set fills it from a database entity and reports whether both symbol
 * parameters were found. CompareTo orders items by symbol kind and then by symbol. Read and Write
 * persist the fields through a dictionary reader and writer under keys prefixed with "Cell" plus
 * an item number, so both must use the same key names.
 */
using System;
using System.IO.Compression;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// 集計項目
    /// </summary>
    [Serializable]
    public class CellData : IComparable
    {
        /// <summary>
        /// Set only produces None, Circle and Rectangle, because a mark other than the circle or
        /// square maps to None, so Other is never assigned in this file; the numeric values also
        /// decide the sort order in CompareTo.
        /// </summary>
        public enum CellNameType
        {
            None = 0,           // 名称なし
            Circle = 1,         // ○
            Rectangle = 2,      // 四角
            Other = 3,          // その他
        }

        /// <summary>
        /// 集計項目ID.ParameterIDの値
        /// </summary>
        public uint ID;
        /// <summary>
        /// 集計項目記号.CellNoの値
        /// </summary>
        public string CellNo;
        /// <summary>
        /// 集計項目記号の種別.CellNoMarkの値
        /// </summary>
        public CellNameType CellNameID = CellNameType.None;

        /// <summary>
        /// 行インデックス
        /// </summary>
        public int RowIndex;

        /// <summary>
        /// キューブセルか
        /// </summary>
        public bool IsCubeCell;
        /// <summary>
        /// パーツセルか
        /// </summary>
        public bool IsPartsCell;

        /// <summary>
        /// セル情報の取得
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Set(DbEntity entity)
        {
            // Starts true and is cleared if either CellNo or CellNoMark is missing, but the
            // remaining fields are still filled, so a false result can leave a partly updated
            // item.
            bool result = true;

            ID = entity.ID;

            if (!entity.GetParameter("CellNo", ref CellNo))
            {
                result = false;
            }

            string mark = null;
            // If CellNoMark is absent, CellNameID is not touched and keeps whatever value it had
            // before this call.
            if (entity.GetParameter("CellNoMark", ref mark))
            {
                if (mark == "○")
                {
                    CellNameID = CellNameType.Circle;
                }
                else if (mark == "□")
                {
                    CellNameID = CellNameType.Rectangle;
                }
                else
                {
                    CellNameID = CellNameType.None;
                }
            }
            else
            {
                result = false;
            }

            // Only a PartsEntity supplies the type name, and each flag needs an exact match of the
            // full type name string; any other entity resets both flags to false.
            PartsEntity partsEntity = entity as PartsEntity;
            if (partsEntity != null)
            {
                IsCubeCell = partsEntity.EntityTypeName == "Facility.Cell.CubeCell";
                IsPartsCell = partsEntity.EntityTypeName == "Facility.Cell.PartsCell";
            }
            else
            {
                IsCubeCell = false;
                IsPartsCell = false;
            }

            return result;
        }

        /// <summary>
        /// 番地順でソートする為の比較.図面管理表専用で使用する
        /// 
        /// CellNameIDの数値による比較　→　番号を数値に変換した結果　→　"CellNo"の文字列比較
        /// の順に比較する
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            // The exact type test means a subclass instance is rejected with ArgumentException
            // even though it is a CellData.
            if (obj.GetType() == typeof(CellData))
            {
                CellData target = obj as CellData;

                if (CellNameID == target.CellNameID)
                {
                    try
                    {
                        double numCellNo;
                        double targetNum;
                        // When both symbols parse as numbers they are compared numerically, e.g.
                        // "10" against "9" compares 10.0 with 9.0 and returns positive, where a
                        // plain string comparison would put "10" first.
                        if (double.TryParse(CellNo, out numCellNo) && double.TryParse(target.CellNo, out targetNum))
                        {
                            return numCellNo.CompareTo(targetNum);
                        }
                        else
                        {
                            return StringConvert.CompareIndexString(CellNo, target.CellNo);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Reached only when the try block throws; falls back to the culture-sensitive
                    // String.CompareTo on the raw symbols.
                    return CellNo.CompareTo(target.CellNo);
                }
                else
                {
                    // Different kinds sort by enum value, e.g. Circle (1) against Rectangle (2)
                    // returns negative, so None items come first, then circles, then squares.
                    return CellNameID.CompareTo(target.CellNameID);
                }
            }
            else
            {
                throw new ArgumentException("object is not a CellData");
            }
        }

        /// <summary>
        /// コピーを返す
        /// </summary>
        public CellData Clone()
        {
            CellData ret = new CellData();
            ret.ID = ID;
            ret.CellNo = CellNo;
            ret.CellNameID = CellNameID;
            ret.IsCubeCell = IsCubeCell;
            ret.IsPartsCell = IsPartsCell;
            return ret;
        }

        /// <summary>
        /// CSVファイルから読み込む
        /// </summary>
        /// <param name="no">ファイルに記録されているCell番号</param>
        /// <param name="reader">CSVファイル</param>
        public void Read(int no, DictionaryReader reader)
        {
            // Keys are built as "Cell" + no + "." + field name, e.g. no = 3 reads "Cell3.CellNo",
            // and they must match the keys used in Write.
            string path = "Cell" + no + ".";
            reader.ReadID(path + "ID", ref ID);
            reader.ReadString(path + "CellNo", ref CellNo);
            reader.ReadEnum(path + "CellNameID", ref CellNameID);
            reader.ReadInt32(path + "RowIndex", ref RowIndex);
            reader.ReadBoolean(path + "IsCubeCell", ref IsCubeCell);
            reader.ReadBoolean(path + "IsPartsCell", ref IsPartsCell);
        }

        /// <summary>
        /// CSVファイルに書き込む
        /// </summary>
        /// <param name="no">ファイルに記録するCell番号</param>
        /// <param name="writer">CSVファイル</param>
        public void Write(int no, DictionaryWriter writer)
        {
            // Uses the same prefix and field names as Read so an item written under a number can
            // be read back under that number.
            string path = "Cell" + no + ".";
            uint id = ID;
            writer.WriteID(path + "ID", id);
            string cellNo = CellNo;
            writer.WriteString(path + "CellNo", cellNo);
            CellNameType cellNameID = CellNameID;
            writer.WriteEnum(path + "CellNameID", cellNameID);
            int rowIndex = RowIndex;
            writer.WriteInt32(path + "RowIndex", rowIndex);
            bool isCubeCell = IsCubeCell;
            writer.WriteBoolean(path + "IsCubeCell", isCubeCell);
            bool IsPartsCell = this.IsPartsCell;
            writer.WriteBoolean(path + "IsPartsCell", IsPartsCell);
        }
    }
}
