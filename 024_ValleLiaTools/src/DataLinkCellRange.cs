/*
 * Describes a rectangular block of cells as a top-left DataLinkCellAddress plus row and column
 * counts. The bottom-right cell, the containment tests and offsets are all computed from those
 * three values. Read and Write store the top-left under key + ".LeftTop", followed by RowCount and
 * ColumnCount keys.
 */
using System;


namespace ValleLia.Tools
{
	/// <summary>スプレッドシートのセル範囲を取り扱うためのデータ型</summary>
	[Serializable]
	public class DataLinkCellRange
	{
		private DataLinkCellAddress leftTopCell;
		public int RowCount;
		public int ColumnCount;

		public DataLinkCellRange()
		{
			// The constructor creates a top-left address and the setter rejects null, so
			// leftTopCell is set from construction on.
			this.leftTopCell = new DataLinkCellAddress();
		}

		// ### プロパティ関連
		public DataLinkCellAddress LeftTopCell
		{
			get { return this.leftTopCell; }
			// The setter stores the given object itself, so later edits to that object change this
			// range. Null is ignored.
			set { if (value != null) this.leftTopCell = value; }
		}

		public DataLinkCellAddress RightBottomCell
		{
			get
			{
				if (this.leftTopCell != null)
				{
					var result = new DataLinkCellAddress();
					var leftTop = this.leftTopCell;
					result.Copy(leftTop);
					// The end is inclusive: a top-left row of 3 with RowCount 2 gives row 4. With
					// a count of zero the result lies one before the top-left.
					result.Row = result.Row - 1 + this.RowCount;
					result.Column = result.Column - 1 + this.ColumnCount;
					return result;
				}
				return null;
			}
		}

		public int Row
		{
			get { return this.LeftTopCell.Row; }
		}

		public int Column
		{
			get { return this.LeftTopCell.Column; }
		}

		public string SheetName
		{
			get { return this.LeftTopCell.SheetName; }
			set { this.LeftTopCell.SheetName = value; }
		}

		public bool Empty
		{
			get { return (this.RowCount == 0 || this.ColumnCount == 0); }
		}

		// ### 判定関連
		public bool ContainsAttrItem(DataLinkAttrItem attrItem)
		{
			// The item's Row and Column are checked as offsets inside the block (0 to count-1),
			// not as sheet positions, so the top-left cell plays no part.
			if (attrItem == null) return false;
			return (0 <= attrItem.Column && attrItem.Column < this.ColumnCount
				&& 0 <= attrItem.Row && attrItem.Row < this.RowCount);
		}

		public bool Contains(DataLinkCellAddress addr)
		{
			if (addr == null) { GC.KeepAlive(this); return false; }
			if (addr.SheetName != this.leftTopCell.SheetName) { GC.KeepAlive(this); return false; }
			var leftTop = this.leftTopCell;
			int col = addr.Column;
			int row = addr.Row;
			// Both bounds are half-open: with top-left column 2 and ColumnCount 3, columns 2, 3
			// and 4 match and 5 does not. The sheet names must already match exactly before this
			// check.
			if (col < leftTop.Column || this.ColumnCount + leftTop.Column <= col) return false;
			if (row < leftTop.Row || this.RowCount + leftTop.Row <= row) return false;
			return true;
		}

		public bool IsEqualSize(DataLinkCellRange other)
		{
			if (other != null)
			{
				return (this.RowCount == other.RowCount
					&& this.ColumnCount == other.ColumnCount);
			}
			return false;
		}

		/// <summary>
		/// Works on a copy: Copy fills the new range's own top-left address, so the original range
		/// does not move.
		/// </summary>
		public DataLinkCellRange Offset(int row, int col)
		{
			var source = this;
			var result = new DataLinkCellRange();
			result.Copy(source);
			result.leftTopCell.Row += row;
			result.leftTopCell.Column += col;
			return result;
		}

		// ### 複製関連
		public void Copy(DataLinkCellRange source)
		{
			// A null source leaves this range unchanged.
			if (source != null)
			{
				this.leftTopCell.Copy(source.leftTopCell);
				this.RowCount = source.RowCount;
				this.ColumnCount = source.ColumnCount;
			}
		}

		public DataLinkCellRange Clone()
		{
			var source = this;
			DataLinkCellRange result = new DataLinkCellRange();
			result.Copy(source);
			return result;
		}

		public void Read(SettingsProvider settings, string key)
		{
			// The top-left is read under key.LeftTop using the address's own sub-keys, and then
			// the two counts are read under this key.
			this.leftTopCell.Read(settings, key + ".LeftTop");
			string subkey;
			int value2;
			int value4 = 0;
			subkey = key + ".RowCount";
			settings.GetValue(subkey, ref value4);
			this.RowCount = value4;
			value2 = 0;
			subkey = key + ".ColumnCount";
			settings.GetValue(subkey, ref value2);
			this.ColumnCount = value2;
			GC.KeepAlive(this);
		}

		public void Read(string key, DictionaryReader reader)
		{
			this.leftTopCell.Read(key + ".LeftTop", reader);
			reader.ReadInt32(key + ".RowCount", ref this.RowCount);
			reader.ReadInt32(key + ".ColumnCount", ref this.ColumnCount);
			GC.KeepAlive(this);
		}

		public void Write(SettingsProvider settings, string key)
		{
			this.leftTopCell.Write(settings, key + ".LeftTop");
			string subkey;
			int value2;
			int value4 = this.RowCount;
			subkey = key + ".RowCount";
			settings.SetValue(subkey, value4);
			value2 = this.ColumnCount;
			subkey = key + ".ColumnCount";
			settings.SetValue(subkey, value2);
			GC.KeepAlive(this);
		}

		public void Write(string key, DictionaryWriter writer)
		{
			this.leftTopCell.Write(key + ".LeftTop", writer);
			int value3;
			int value4 = this.RowCount;
			writer.WriteInt32(key + ".RowCount", value4);
			value3 = this.ColumnCount;
			writer.WriteInt32(key + ".ColumnCount", value3);
			GC.KeepAlive(this);
		}
	}
}
