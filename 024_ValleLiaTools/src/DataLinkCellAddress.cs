/*
 * Holds one spreadsheet cell position as a sheet name, a sheet index, a row and a column. It can
 * be built from a SpreadsheetGear range, copied, compared and saved. Read and Write use the same
 * four sub-keys under a key the caller gives, once through SettingsProvider and once through the
 * dictionary reader/writer pair, so the matching Read can load back what a Write stored. Equality
 * and hashing look only at sheet name, row and column.
 */
using System;

using SpreadsheetGear;

namespace ValleLia.Tools
{
	/// <summary>スプレッドシートのセルアドレスを取り扱うためのデータ型</summary>
	[Serializable]
	public class DataLinkCellAddress
	{
		public string SheetName;
		public int DefinedSheetIndex;
		public int Row;
		public int Column;

		/// <summary>
		/// -1 is the default for DefinedSheetIndex.
		/// </summary>
		public DataLinkCellAddress()
		{
			DefinedSheetIndex = -1;
		}

		/// <summary>
		/// Takes the sheet name from the cell's worksheet and Row/Column as the range reports them.
		/// DefinedSheetIndex is not set here, so it keeps the constructor's -1.
		/// </summary>
		public static DataLinkCellAddress Create(IRange cell)
		{
			DataLinkCellAddress result = new DataLinkCellAddress();
			result.SheetName = cell.Worksheet.Name;
			result.Row = cell.Row;
			result.Column = cell.Column;
			return result;
		}

		// ### 複製関連
		public void Copy(DataLinkCellAddress source)
		{
			// A null source leaves this instance unchanged instead of throwing.
			if (source == null) { GC.KeepAlive(this); return; }
			this.SheetName = source.SheetName;
			this.DefinedSheetIndex = source.DefinedSheetIndex;
			this.Row = source.Row;
			this.Column = source.Column;
		}

		/// <summary>
		/// Returns a new instance with all four fields copied, so changing the clone leaves this
		/// one untouched.
		/// </summary>
		public DataLinkCellAddress Clone()
		{
			DataLinkCellAddress source = this;
			DataLinkCellAddress result = new DataLinkCellAddress();
			result.Copy(source);
			return result;
		}

		// ### データ読込込/書込み関連
		public void Read(SettingsProvider settings, string key)
		{
			string subkey;
			int value;
			
			// Each ref target is preset before GetValue (empty name, -1 index, zero row and
			// column), which matches the constructor's defaults.
			string value2 = "";
			subkey = key + ".SheetName";
			settings.GetValue(subkey, ref value2);
			this.SheetName = value2;
			int value3 = -1;
			subkey = key + ".DefinedSheetIndex";
			settings.GetValue(subkey, ref value3);
			this.DefinedSheetIndex = value3;
			int value4 = 0;
			subkey = key + ".Row";
			settings.GetValue(subkey, ref value4);
			this.Row = value4;
			value = 0;
			subkey = key + ".Column";
			settings.GetValue(subkey, ref value);
			this.Column = value;
			GC.KeepAlive(this);
		}

		public void Read(string key, DictionaryReader reader)
		{
			reader.ReadString(key + ".SheetName", ref this.SheetName);
			// The index is reset to -1 before the read so it starts from the constructor default.
			// The other fields are passed by ref with whatever values this instance currently
			// holds.
			this.DefinedSheetIndex = -1;
			reader.ReadInt32(key + ".DefinedSheetIndex", ref this.DefinedSheetIndex);
			reader.ReadInt32(key + ".Row", ref this.Row);
			reader.ReadInt32(key + ".Column", ref this.Column);
			GC.KeepAlive(this);
		}

		public void Write(SettingsProvider settings, string key)
		{
			string subkey;

			string value = this.SheetName;
			subkey = key + ".SheetName";
			settings.SetValue(subkey, value);
			int value2 = this.DefinedSheetIndex;
			subkey = key + ".DefinedSheetIndex";
			settings.SetValue(subkey, value2);
			int value3 = this.Row;
			subkey = key + ".Row";
			settings.SetValue(subkey, value3);
			int value4 = this.Column;
			subkey = key + ".Column";
			settings.SetValue(subkey, value4);
			GC.KeepAlive(this);
		}

		public void Write(string key, DictionaryWriter writer)
		{
			string value = this.SheetName;
			writer.WriteString(key + ".SheetName", value);
			int value2 = this.DefinedSheetIndex;
			writer.WriteInt32(key + ".DefinedSheetIndex", value2);
			int value3 = this.Row;
			writer.WriteInt32(key + ".Row", value3);
			int value4 = this.Column;
			writer.WriteInt32(key + ".Column", value4);
			GC.KeepAlive(this);
		}

		// ### 判定関連
		public override int GetHashCode()
		{
			// Uses the same three fields as ==, so addresses that compare equal always hash equal.
			// DefinedSheetIndex is ignored in both.
			return (this.SheetName != null ? this.SheetName.GetHashCode() : 0)
					^ this.Row ^ this.Column;
		}

		public override bool Equals(object obj)
		{
			var other = obj as DataLinkCellAddress;
			if (other == null) { GC.KeepAlive(this); return false; }
			return (this == other);
		}

		public static bool operator ==(DataLinkCellAddress a, DataLinkCellAddress b)
		{
			// ReferenceEquals is used because writing a == null here would call this operator
			// again and recurse.
			bool lefternull = ReferenceEquals(a, null);
			bool righternull = ReferenceEquals(b, null);
			if (lefternull != righternull) return false;
			if (lefternull && righternull) return true;
			// Sheet names are compared with string ==, which is ordinal and case-sensitive.
			return (a.SheetName == b.SheetName && a.Row == b.Row && a.Column == b.Column);
		}
		public static bool operator !=(DataLinkCellAddress a, DataLinkCellAddress b)
		{
			return !(a == b);
		}
	}
}
