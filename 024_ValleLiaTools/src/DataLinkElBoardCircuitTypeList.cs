/*
 * Maps spreadsheet row numbers to electric circuit types for a single column, where the column
 * stays unset until it is assigned or read. A row lookup succeeds only while the column is set,
 * and TryGetType also needs the requested column to equal it. Offset moves the column and every
 * row key together, and Copy and Clone duplicate the table. Write stores the entries, their count
 * and, only when set, the column under a key prefix that Read walks back.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// データリンク機能における分電盤の回路種類リスト
    /// </summary>
    [Serializable]
    public class DataLinkElBoardCircuitTypeList
    {
        public DataLinkElBoardCircuitTypeList()
        {
            this.table = new SortedList<int, ElectricCircuitType>();
        }

        /// <summary>
        /// Sorted by row, so Write emits the entries in ascending row order.
        /// </summary>
        SortedList<int, ElectricCircuitType> table;
        /// <summary>
        /// Null means no column has been set; Column reports -1 in that case and Empty treats it as
        /// empty.
        /// </summary>
        int? column;

        /// <summary>
        /// 列番号を設定します。
        /// </summary>
        public int Column { get => column.GetValueOrDefault(-1);  set => column = value; }

        /// <summary>
        /// Reading a row that is not in the table throws KeyNotFoundException, as SortedList does,
        /// so check Contains or use TryGetType first; setting a row adds it or replaces it.
        /// </summary>
        public ElectricCircuitType this[int row] { get => table[row]; set => table[row] = value; }

        /// <summary>
        /// 空かどうか
        /// </summary>
        public bool Empty => (column.HasValue == false) || (table.Count == 0);

        /// <summary>
        /// 指定行の回路が含まれているかどうかを戻します。
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool Contains(int row)
        {
            return (this.column.HasValue && this.table.ContainsKey(row));
        }

        /// <summary>
        /// 移設処理
        /// </summary>
        /// <param name="rowOffset"></param>
        /// <param name="columnOffset"></param>
        public void Offset(int rowOffset, int columnOffset)
        {
            // Does nothing while the column is unset, even if rows exist. Example: column 3 with
            // rows 1 and 4 and an offset of (2, -1) gives column 2 with rows 3 and 6; distinct
            // keys stay distinct because they all move by the same amount.
            if(this.column.HasValue)
            {
                this.column = column.Value + columnOffset;
                var newTable = new SortedList<int, ElectricCircuitType>();
                foreach(var row in this.table.Keys)
                {
                    newTable[row + rowOffset] = this.table[row];
                }
                this.table = newTable;
            }
        }

        /// <summary>
        /// 指定行番号と指定列番号の回路種類を取得します。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool TryGetType(int row, int column, ref ElectricCircuitType type)
        {
            if(this.column.HasValue && this.column.Value == column)
            {
                if (table.ContainsKey(row))
                {
                    type = table[row];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 複製します。
        /// </summary>
        /// <param name="source"></param>
        public void Copy(DataLinkElBoardCircuitTypeList source)
        {
            // Copies the entries into a new SortedList so the two tables are independent; source
            // must not be null.
            this.table = new SortedList<int, ElectricCircuitType>(source.table);
            this.column = source.column;
        }

        /// <summary>
        /// 複製します。
        /// </summary>
        /// <returns></returns>
        public DataLinkElBoardCircuitTypeList Clone()
        {
            var res=new DataLinkElBoardCircuitTypeList();
            res.Copy(this);
            return res;
        }

        // data persistence

        /// <summary>
        /// 辞書リーダーから読み込みます。
        /// </summary>
        /// <param name="key"></param>
        /// <param name="reader"></param>
        public void Read(string key, DictionaryReader reader)
        {
            // 列
            int column = -1;
            reader.ReadInt32($"{key}.Column", ref column);

            // A stored value below 0, or a local left at -1, keeps the current column as it was,
            // which pairs with Write omitting the key when the column is unset.
            if(column >= 0)
            {
                this.column = column;
            }

            // テーブル
            this.table.Clear();
            int count = 0;
            reader.ReadInt32($"{key}.Count", ref count);
            for (int index = 0; index < count; index++)
            {
                string subKey = $"{key}.Item{index}";
                int subRow = -1;
                reader.ReadInt32($"{subKey}.Row", ref subRow);
                ElectricCircuitType subType = ElectricCircuitType.Empty;
                reader.ReadEnum<ElectricCircuitType>($"{subKey}.Type", ref subType);
                // Entries with a row below 0 are skipped, and a repeated row keeps the later type.
                if (subRow >= 0)
                {
                    table[subRow] = subType;
                }
            }
        }

        /// <summary>
        /// 辞書ライターに書き込みます。
        /// </summary>
        /// <param name="key"></param>
        /// <param name="writer"></param>
        public void Write(string key, DictionaryWriter writer)
        {
            // テーブル
            int count = 0;
            // Items are numbered from 0 in row order, and Count is written after them.
            foreach(var row in this.table.Keys)
            {
                string subKey = $"{key}.Item{count}";
                writer.WriteInt32($"{subKey}.Row", row);
                writer.WriteEnum<ElectricCircuitType>($"{subKey}.Type", this.table[row]);
                count++;
            }
            writer.WriteInt32($"{key}.Count", count);

            // 列
            if (this.column.HasValue)
            {
                writer.WriteInt32($"{key}.Column", this.column.Value);
            }
        }
    }
}
