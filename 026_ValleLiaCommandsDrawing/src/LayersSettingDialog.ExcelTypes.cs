/*
 * Holds the helper types the layer settings dialog uses to move layer rows between the form and a
 * spreadsheet. WriteCellData describes one cell to write, with factory overloads that default to a
 * transparent background and black text. LayerExcelRow gathers the column strings read from one
 * sheet row and can be flagged invalid. LayerExcelRows collects such rows and indexes them by row
 * number and by a LayerFileNameAndName key, so neither a row number nor a file-and-layer pair is
 * taken twice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    public partial class LayersSettingDialog : Form
    {
        #region Private Types
        private partial class BorderStyleTarget
        {
            #region Public Constructors

            /// <summary>
            /// Stores the values as given; no range check is made on the row or column index.
            /// </summary>
            public BorderStyleTarget(int rowIndex, int columnIndex, CellStyle style)
            {
                this.RowIndex = rowIndex;
                this.ColumnIndex = columnIndex;
                this.Style = style;
            }

            #endregion Public Constructors
        }

        private class WriteCellData
        {
            #region Public Fields

            /// <summary>
            /// These are public mutable fields, so a caller may change an instance after Create.
            /// </summary>
            public string Value, Name;
            public SpreadsheetGear.Color BackGroundColor, TextColor;
            public CellStyle Style;

            #endregion Public Fields

            #region Public Constructors

            public WriteCellData(string value, string name, SpreadsheetGear.Color backgroundColor, SpreadsheetGear.Color textColor, CellStyle style)
            {
                this.Value = value;
                this.Name = name;
                this.BackGroundColor = backgroundColor;
                this.TextColor = textColor;
                this.Style = style;
            }

            #endregion Public Constructors

            #region Public Methods

            /// <summary>
            /// Transparent background and black text are the defaults when only value, name and
            /// style are known.
            /// </summary>
            public static WriteCellData Create(string value, string name, CellStyle style)
            {
                return new WriteCellData(value, name, SpreadsheetGear.Colors.Transparent, SpreadsheetGear.Colors.Black, style);
            }

            /// <summary>
            /// Text colour falls back to black when only the background is given.
            /// </summary>
            public static WriteCellData Create(string value, string name, SpreadsheetGear.Color backgroundColor, CellStyle style)
            {
                return new WriteCellData(value, name, backgroundColor, SpreadsheetGear.Colors.Black, style);
            }

            public static WriteCellData Create(string value, string name, SpreadsheetGear.Color backgroundColor, SpreadsheetGear.Color textColor, CellStyle style)
            {
                return new WriteCellData(value, name, backgroundColor, textColor, style);
            }

            #endregion Public Methods
        }

        private class LayerExcelRow
        {

            #region Public Enums

            /// <summary>
            /// Keys of a row's column data; the row collection's TryAdd requires LayerName to be
            /// present, while FileName may be absent.
            /// </summary>
            public enum ColumnType
            {
                Group, FileName, LayerName,
                Category, Purpose, PartsSubSet,
                Color, Width, WidthSingle, Pattern, PatternSingle,
                CGColor, NonSearchColor, NonSearch, NonIndication
            }

            #endregion Public Enums

            #region Private Fields

            // 行数.
            private int rowIndex;

            // 読み込んだ行データが不正だった場合に true.
            private bool InValid;

            // データ
            private Dictionary<ColumnType, string> columnData;

            #endregion Private Fields

            #region Public Properties

            public int RowIndex => this.rowIndex;
            public bool IsInValid => this.InValid;

            #endregion Public Properties

            #region Public Constructors

            public LayerExcelRow(int index)
            {
                // A new row starts valid and with no columns.
                this.InValid = false;
                this.rowIndex = index;
                this.columnData = new Dictionary<ColumnType, string>();
            }

            #endregion Public Constructors

            #region Public Methods

            /// <summary>
            /// The first value for a column wins: after AddData(LayerName, "A"), AddData(LayerName,
            /// "B") returns false and GetData still gives "A". A null string is accepted as a
            /// value.
            /// </summary>
            public bool AddData(ColumnType type, string data)
            {
                if (this.columnData.ContainsKey(type))
                    return false;

                this.columnData.Add(type, data);
                return true;
            }

            public void SetInValid()
            {
                // The flag is one-way; nothing here clears it again.
                this.InValid = true;
            }

            public string GetData(ColumnType type)
            {
                // Returns null both for a missing column and for a stored null; use TryGetData to
                // tell them apart.
                string data = null;
                if (this.TryGetData(type, ref data))
                    return data;
                else
                    return null;
            }

            public bool TryGetData(ColumnType type, ref string data)
            {
                // On a missing column, data keeps whatever the caller passed in.
                if (!this.columnData.ContainsKey(type))
                    return false;

                data = this.columnData[type];
                return true;
            }

            // 読み込んだデータの複製を取得する
            public Dictionary<ColumnType, string> GetAllData()
            {
                // Changing the returned dictionary does not alter the row's own column data.
                var dict = new Dictionary<ColumnType, string>();
                foreach (var key in this.columnData.Keys)
                {
                    dict[key] = columnData[key];
                }

                return dict;
            }

            #endregion Public Methods
        }
        /// <summary>
        /// Two keys are equal when both names match by string ==, which is ordinal and
        /// case-sensitive; null parts are allowed, and two nulls match.
        /// </summary>
        private class LayerFileNameAndName : IEquatable<LayerFileNameAndName>
        {
            #region Private Fields

            string fileName, layerName;

            #endregion Private Fields

            #region Public Properties

            public string FileName => this.fileName;
            public string LayerName => this.layerName;

            #endregion Public Properties

            #region Public Constructors

            public LayerFileNameAndName(string fileName, string layerName)
            {
                this.fileName = fileName;
                this.layerName = layerName;
            }

            #endregion Public Constructors

            #region Public Methods

            public override bool Equals(object obj)
            {
                // An object of another type becomes null through as, so the result is false.
                return this.Equals(obj as LayerFileNameAndName);
            }

            public virtual bool Equals(LayerFileNameAndName other)
            {
                if (other is null)
                    return false;

                return (this.fileName == other.fileName && this.layerName == other.layerName);
            }

            public override int GetHashCode()
            {
                // A null part hashes as 0. XOR makes swapped pairs hash alike, for example
                // ("a","b") and ("b","a"), and equal parts give 0; Equals still tells swapped
                // pairs apart.
                int hash1 = 0, hash2 = 0;
                if (this.fileName is string)
                    hash1 = this.fileName.GetHashCode();
                if (this.layerName is string)
                    hash2 = this.layerName.GetHashCode();

                return hash1 ^ hash2; // XOR
            }

            public static bool operator ==(LayerFileNameAndName lhs, LayerFileNameAndName rhs)
            {
                // object.Equals returns true for two nulls and false for one null, and otherwise
                // calls the overridden Equals.
                return object.Equals(lhs, rhs);
            }

            public static bool operator !=(LayerFileNameAndName lhs, LayerFileNameAndName rhs)
            {
                return !object.Equals(lhs, rhs);
            }
            #endregion Public Methods

            #region Public Methods

            public static LayerFileNameAndName Create(string fileName, string layerName)
            {
                return new LayerFileNameAndName(fileName, layerName);
            }

            #endregion Public Methods
        }
        /// <summary>
        /// The two dictionaries stay in step: rows maps row number to row, nameIndexDic maps each
        /// file-and-layer key to its row number, and only TryAdd writes to them.
        /// </summary>
        private class LayerExcelRows : System.Collections.IEnumerable
        {
            #region Private Fields

            // 検索用の辞書
            Dictionary<LayerFileNameAndName, int> nameIndexDic;
            // 行データ
            Dictionary<int, LayerExcelRow> rows;

            #endregion Private Fields

            #region Public Constructors

            public LayerExcelRows()
            {
                this.nameIndexDic = new Dictionary<LayerFileNameAndName, int>();
                this.rows = new Dictionary<int, LayerExcelRow>();
            }

            #endregion Public Constructors

            #region Public Methods

            // 列挙子を（rows の値の）列挙子で初期化する
            public virtual System.Collections.IEnumerator GetEnumerator()
            {
                // Yields LayerExcelRow objects from rows; no ordering by row number is applied.
                return this.rows.Values.GetEnumerator();
            }

            #endregion Public Methods

            #region Public Properties

            public int Count => this.rows.Count;
            /// <summary>
            /// Each read builds a new collection, so filling one Empty result never affects
            /// another.
            /// </summary>
            public static LayerExcelRows Empty => new LayerExcelRows();

            #endregion Public Properties

            #region Public Methods

            public bool TryAdd(LayerExcelRow row)
            {
                // 既にレイヤ名が登録されていたら失敗
                string layerName = null;
                // A row without a LayerName column is refused; a missing FileName becomes a null
                // file name in the key.
                if (!row.TryGetData(LayerExcelRow.ColumnType.LayerName, ref layerName))
                    return false;
                var obj = LayerFileNameAndName.Create(row.GetData(LayerExcelRow.ColumnType.FileName), layerName);
                if (this.nameIndexDic.ContainsKey(obj))
                    return false;
                // 既に同じ行が登録されていたら失敗
                if (this.rows.ContainsKey(row.RowIndex))
                    return false;
                // All checks run before either Add, so a refused row leaves both dictionaries
                // unchanged. Example: with row 5 ("a", "L") stored, row 7 ("a", "L") fails on the
                // key, and row 5 ("b", "M") fails on the row number.
                this.rows.Add(row.RowIndex, row);
                this.nameIndexDic.Add(obj, row.RowIndex);

                return true;
            }


            /// <summary>
            /// セルの行番号から読み込んだデータを取得する
            /// </summary>
            /// <param name="index"></param>
            /// <returns>読み込んだデータ</returns>
            public LayerExcelRow GetRowByIndex(int index)
            {
                // Returns null for a row number that was never added.
                return this.rows.ContainsKey(index) ? this.rows[index] : null;
            }
            #endregion Public Methods
        }
        #endregion
    }

    public partial class LayersSettingDialog : Form
    {

        #region Public Enums

        /// <summary>
        /// Members take the default values 0 through 6 in declared order, starting with
        /// AllOffViewOn.
        /// </summary>
        public enum LayersSettingInformationMessagePattern
        {
            AllOffViewOn,
            AllOffLayoutOn,
            AllOffLayoutTabGroupOn,
            LayoutOffViewOn,
            // The layers panel turns a layer on in the model, in a viewport, or in a viewport whose
            // layout hid it; each lifts the hiding masks above it first.
            ModelDisplay,
            ModelDisplayViewport,
            ModelDisplayViewportLayout,
        }
        #endregion

    }
}
