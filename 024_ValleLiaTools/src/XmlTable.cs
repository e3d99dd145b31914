/*
 * Holds a grid of doubles labelled by row and column header strings, with each header also parsed
 * into a number when its row or column flag is set. The grid is filled either from one named Sheet
 * of a workbook XML file or from a settings store under a key prefix, and Save writes back the
 * same keys that the settings Load reads. Lookups work on the numeric headers, which must be
 * ascending. Nearest-header picks return the larger cell when a value lies halfway between two
 * headers. A rounding threshold pick chooses one column, and linear interpolation uses the ratio
 * computed by GetListValueRetio. Subclasses set the flags in their constructors and wrap these
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
	public class XmlTable
	{
		protected string name;								//	機種名称
		protected string comment;							//	コメント
		protected string rowTitle;                          //	行タイトル
        /// <summary>
        /// When true, each row header is also parsed into rowHeaderNumbers. Nearest and
        /// interpolated row lookups read only those numbers, and GetValueWithRowRate returns false
        /// without this flag.
        /// </summary>
        protected bool   rowNumber;							//	行数字
		protected bool   columnNumber;						//	列数字
		protected List<string> rowHeaders;					//	行ヘッダーの項目
		/// <summary>
		/// The Excel path adds 0 for non-numeric headers so indices stay aligned with rowHeaders.
		/// The settings path adds nothing when the flag is off.
		/// </summary>
		protected List<double> rowHeaderNumbers;			//	行ヘッダーの数値
		protected List<string> columnHeaders;				//	列ヘッダー
		protected List<double> columnHeaderNumbers;			//	列テッダー数値
		/// <summary>
		/// Indexed as values[row][col], with row indices matching rowHeaders and column indices
		/// matching columnHeaders.
		/// </summary>
		protected List<List<double>> values;				//	値

		public XmlTable()
		{
			rowHeaders = new List<string>();
			rowHeaderNumbers = new List<double>();
			columnHeaders = new List<string>();
			columnHeaderNumbers = new List<double>();
			values = new List<List<double>>();
		}

		/// <summary>
		/// 設定ファイルからの読込み
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="baseKey"></param>
		public virtual void Load(SettingsProvider settings, string baseKey)
		{
			// Reads the prefixed keys Name, Comment, RowTitle, RowCount, RowNumber, Row.i,
			// ColCount, ColNumber, Col.i and Val.r.c, appending the results to the lists as they
			// stand.
			string strName = "";
			settings.GetValue(baseKey + "Name", ref strName);
			name = strName;
			{
				string strComment = "";
				settings.GetValue(baseKey + "Comment", ref strComment);
				comment = strComment;
			}
			{
				string strTitle = "";
				settings.GetValue(baseKey + "RowTitle", ref strTitle);
				rowTitle = strTitle;
			}
			int nRowCount = 0;
			settings.GetValue(baseKey + "RowCount", ref nRowCount);
			{
				// RowNumber is read before the row loop because it decides whether each header
				// string is also parsed as a number.
				bool bRowNumber = false;
				settings.GetValue(baseKey + "RowNumber", ref bRowNumber);
				rowNumber = bRowNumber;
			}
			for ( int row = 0; row < nRowCount; ++row)
			{
				string strRow = "";
				settings.GetValue(baseKey + "Row." + row, ref strRow);
				rowHeaders.Add(strRow);
				if ( rowNumber)
					rowHeaderNumbers.Add(ValleLia.Math.StringConvert.ToDouble(strRow));
			}
			int nColumnCount = 0;
			settings.GetValue(baseKey + "ColCount", ref nColumnCount);
			{
				// ColNumber is read before the column loop for the same reason.
				bool bColumnNumber = false;
				settings.GetValue(baseKey + "ColNumber", ref bColumnNumber);
				columnNumber = bColumnNumber;
			}
			for ( int col = 0; col < nColumnCount; ++col)
			{
				string strCol = "";
				settings.GetValue(baseKey + "Col." + col, ref strCol);
				columnHeaders.Add(strCol);
				if (columnNumber)
					columnHeaderNumbers.Add(ValleLia.Math.StringConvert.ToDouble(strCol));
			}
			// The grid is RowCount by ColCount; for example, row 2, column 3 comes from baseKey +
			// "Val.2.3".
			for ( int row = 0; row < nRowCount; ++row)
			{
				List<double> valueList = new List<double>();
				for (int col = 0; col < nColumnCount; ++col)
				{
					double value = 0;
					settings.GetValue(baseKey + "Val." + row + "." + col, ref value);
					valueList.Add(value);
				}
				values.Add(valueList);
			}
		}

        /// <summary>
        /// Excelから取り込む
        /// </summary>
        /// <param name="filename"></param>
		protected bool Load(string filename, string sheetName)
		{
			// Walks the top-level nodes and then their children named Sheet. The first Sheet whose
			// Name attribute equals sheetName is read and the method returns true. It returns
			// false if no sheet matches or the file cannot be opened.
			XmlDocument document = Xml.OpenXmlDocument(filename);
			if ( document == null)
				return false;
			foreach (XmlNode book in document.ChildNodes)
			{
				foreach( XmlNode sheet in book.ChildNodes)
				{
					if ( sheet.Name == "Sheet" && sheet.ChildNodes != null)
					{
						if ( sheet.Attributes["Name"].InnerXml == sheetName)
						{
							name = sheetName;
							foreach ( XmlNode node in sheet.ChildNodes)
							{
								if ( node.Name == "Comment")
								{
									comment = node.InnerXml;
								}
								else if ( node.Name == "ColumnHeader")
								{
									{
										// The attributes are applied before the text is split, so
										// Number already decides how these headers are parsed.
										// RowNumber affects only Row nodes that follow this node.
										if ( node.Attributes["RowTitle"] != null)
										{
											rowTitle = node.Attributes["RowTitle"].InnerXml;
										}
									}
									{
										if (node.Attributes["RowNumber"] != null)
										{
											rowNumber = ValleLia.Math.StringConvert.ToBoolean(node.Attributes["RowNumber"].InnerXml);
										}
									}
									{
										if (node.Attributes["Number"] != null)
										{
											columnNumber = ValleLia.Math.StringConvert.ToBoolean(node.Attributes["Number"].InnerXml);
										}
									}
									string[] splitings = node.InnerXml.Split(',');
									for (int col = 0; col < splitings.Length; ++ col)
									{
										string strContent = splitings[col];
										columnHeaders.Add(strContent);
										// Non-numeric columns get 0 so that columnHeaderNumbers
										// stays index-aligned with columnHeaders.
										if (columnNumber)
											columnHeaderNumbers.Add(ValleLia.Math.StringConvert.ToDouble(strContent));
										else
											columnHeaderNumbers.Add(0);
									}
								}
								else if (node.Name == "Row")
								{
									// A header is added only when the Header attribute exists, but
									// a value row is added in either case.
									if (node.Attributes["Header"] != null)
									{
										rowHeaders.Add(node.Attributes["Header"].InnerXml);
										if (rowNumber)
											rowHeaderNumbers.Add(ValleLia.Math.StringConvert.ToDouble(node.Attributes["Header"].InnerXml));
										else
											rowHeaderNumbers.Add(0);
									}
									List<double> valueList = new List<double>();
									// A row's length comes from its own comma-separated field
									// count, not from the number of column headers.
									string[] splitings = node.InnerXml.Split(',');
									for (int col = 0; col < splitings.Length; ++col)
									{
										string strContent = splitings[col];
										valueList.Add(ValleLia.Math.StringConvert.ToDouble(strContent));
									}
									values.Add(valueList);
								}
							}
							return true;
						}
					}
				}
			}
			return false;
		}

		public string Name { get { return name; } set { name = value; } }
		/// <summary>
		/// These getters return the table's own lists, so a caller's changes alter the table
		/// directly.
		/// </summary>
		public List<string> RowHeaders { get { return rowHeaders; }}
		public List<double> RowHeaderNumbers { get { return rowHeaderNumbers; } }
		public List<string> ColumnHeaders { get { return columnHeaders; } }
		public List<double> ColumnHeaderNumbers { get { return columnHeaderNumbers; } }
		public List<List<double>> Values { get { return values; } }
		public bool RowNumber { get { return rowNumber; } set { rowNumber = value; }}
		public bool ColumnNumber { get { return columnNumber; } set { columnNumber = value; } }
		/// <summary>
		/// 行のヘッダーから行番号を得る
		/// </summary>
		/// <param name="rowHeader"></param>
		/// <returns></returns>
		public int GetRowIndex( string rowHeader)
		{
			// Exact, case-sensitive match on the header text. Returns -1 when rowHeader is null or
			// not found.
			if ( rowHeader == null)
				return -1;
			int nIndex = rowHeaders.IndexOf( rowHeader);
			return nIndex;
		}

		/// <summary>
		/// 行値から近い行番号を得る
		/// </summary>
		/// <param name="rowValue"></param>
		/// <param name="subIndex">より近い値を持つ行番号</param>
		/// <returns></returns>
		public int GetNearRowIndex(double rowValue, ref int subIndex)
		{
			subIndex = -1;
			// Returns -1 when rowHeaderNumbers is empty, which happens when rows were loaded from
			// settings without the number flag.
			return GetNearIndex(rowHeaderNumbers, rowValue, ref subIndex);
		}

		/// <summary>
		/// 列値から近い列番号を得る
		/// </summary>
		/// <param name="colValue"></param>
		/// <param name="subIndex">より近い値を持つ列番号</param>
		/// <returns></returns>
		public int GetNearColumnIndex(double colValue, ref int subIndex)
		{
			subIndex = -1;
			return GetNearIndex(columnHeaderNumbers, colValue, ref subIndex);
		}

		/// <summary>
		/// Keeps the index closest to value and stops just after the first number above it, so this
		/// relies on ascending order. When a later entry is as close as the kept one by
		/// Calc.IsNearValue, subIndex is set to that later index. For [10, 20, 30], the value 15
		/// returns 0 with subIndex 1, 12 returns 0 with subIndex -1, and 35 returns 2. An empty
		/// list returns -1.
		/// </summary>
		public int GetNearIndex(List<double> numbers, double value, ref int subIndex)
		{
			subIndex = -1;
			if (numbers == null)
				return -1;
			int nIndex = -1;
			double fOffsetLast = 0;
            for (int n = 0; n < numbers.Count; ++n)
			{
				double fOffset = System.Math.Abs(numbers[n] - value);
				// The first entry always takes the else branch because nIndex is still -1. After
				// that, an entry replaces the kept one only if it is strictly closer and not
				// near-equal.
				if (nIndex != -1 && (fOffsetLast <= fOffset || ValleLia.Math.Calc.IsNearValue(fOffsetLast, fOffset)))
				{
					if (ValleLia.Math.Calc.IsNearValue(fOffsetLast, fOffset))
						subIndex = n;
				}
				else
				{
					nIndex = n;
					fOffsetLast = fOffset;
				}
				// In an ascending list, headers after the first one above value are only farther
				// away, so scanning can stop here.
				if (numbers[n] > value)
					break;
			}
			return nIndex;
		}

		/// <summary>
		/// 列値の近い位置の列番号を計算する。
		/// 【仕様】
		///		真ん中から、大きい方で最も近い値の列番号を返す。ただし小数点第３位を丸かった値とする
		/// </summary>
		/// <param name="colValue"></param>
		/// <returns></returns>
		public int GetNearColumnIndexThresholdByRounding(double colValue)
		{
			return GetNearIndexThresholdByRounding(columnHeaderNumbers, colValue);
		}

		/// <summary>
		/// Value is rounded to 3 decimals, and an exact header match wins. At the first header
		/// above it, the value goes to the lower neighbour if its 2-decimal rounding is at or below
		/// the neighbours' rounded midpoint, otherwise to the upper one. For [1.0, 2.0], 1.2 and
		/// 1.5 give 0 and 1.7 gives 1. A value below the first header gives 0, above the last gives
		/// the last index, and an empty list gives -1 through Count - 1.
		/// </summary>
		public int GetNearIndexThresholdByRounding(List<double> numbers, double value)
		{
			if (numbers == null)
				return -1;
			double valueRounding = ValleLia.Math.Calc.Round(value, 3);	//	小数点第３位で丸めた値
			for (int n = 0; n < numbers.Count; ++n)
			{
				if (numbers[n] == valueRounding)
				{
					return n;
				}
                //　数値配列中の最大値と最小値の間の場合、大きい方を返す
                if (numbers[n] > valueRounding)
				{
					if (n == 0)
                        return 0;
					double medium = (numbers[n - 1] + numbers[n]) * 0.5;	//	間にある数値を計算
					medium = ValleLia.Math.Calc.Round(medium, 3);				//	小数点第３位で丸める
					if (ValleLia.Math.Calc.Round(valueRounding, 2) <= medium)
						return n - 1;
					else
						return n;
				}
			}
			return numbers.Count - 1;
		}

		/// <summary>
		/// Finds the nearest numeric column in the given row. If columnValue lies halfway between
		/// two columns, the larger of the two cells wins; columns [10, 20] with row [3, 5] and
		/// columnValue 15 give 5.
		/// </summary>
		public bool GetNearValue(double columnValue, int rowIndex, ref double value)
		{
            int nSubColumnIndex = -1;
            int nColumnIndex = GetNearIndex(columnHeaderNumbers, columnValue, ref nSubColumnIndex);
            if (nColumnIndex < 0)
                return false;
            value = values[rowIndex][nColumnIndex];
            if (nSubColumnIndex >= 0)
            {
                //  近い２つの立ち上がり管径の流量能力の間なら、大きい方を返す
                double valueSub = values[rowIndex][nSubColumnIndex];
                if (value < valueSub)
                    value = valueSub;
            }
            return true;
        }
		public bool GetNearValue(double columnValue, ref double value)
		{
			// Treats the table as a single row by using row 0.
			return GetNearValue(columnValue, 0, ref value);
		}
		/// <summary>
		/// Finds the nearest row and column independently, and where either has no tie partner its
		/// own index stands in. The result is the largest of the up to four cells at the kept and
		/// tie indices. With rows [1, 2] and columns [10, 20], (1.5, 15) takes the maximum of the
		/// whole 2x2 block, while (1, 15) takes the larger of values[0][0] and values[0][1].
		/// </summary>
		public bool GetNearValue(double rowValue, double columnValue, ref double value)
		{
            {
                int nSubColumnIndex = -1;
                int nColumnIndex = GetNearIndex(columnHeaderNumbers, columnValue, ref nSubColumnIndex);
                if (nColumnIndex < 0)
                    return false;
                int nSubRowIndex = -1;
                int nRowIndex = GetNearIndex(rowHeaderNumbers, rowValue, ref nSubRowIndex);
                if (nRowIndex < 0)
                    return false;
                value = values[nRowIndex][nColumnIndex];
                //  片方が設計外の場合は近い方の値を返す。
                //  近い２つの管径の間なら、大きい方を返す
                if (nSubColumnIndex < 0)
                    nSubColumnIndex = nColumnIndex;
                if (nSubRowIndex < 0)
                    nSubRowIndex = nRowIndex;
                 // Without any tie these three entries repeat cells already considered, so value
                 // is unchanged.
                 double[] subValues = new double[3] {values[nSubRowIndex][nColumnIndex],
                                                values[nSubRowIndex][nSubColumnIndex],
                                                values[nRowIndex][nSubColumnIndex] };
                for ( int n = 0; n < subValues.Length; ++n)
                {
                    double subValue = subValues[n];
                    if (subValue > value)
                        value = subValue;
                }
            }

			return true;
		}
		/// <summary>
		/// 列値はExcelで指名したタイトルを使用する
		/// </summary>
		/// <param name="rowValue"></param>
		/// <param name="columnValue"></param>
		/// <returns></returns>
		public bool GetNearValue(double rowValue, string columnValue, ref double value )
		{
			// The column is chosen by exact header text and the row by the nearest numeric header.
			// A row value halfway between two headers takes the larger cell of the two rows.
			// Returns false if the text is absent or there are no row numbers.
			if (columnHeaders == null || columnHeaders.Contains(columnValue) == false)
				return false;

            int nSubRowIndex = -1;
            int nRowIndex = GetNearIndex(rowHeaderNumbers, rowValue, ref nSubRowIndex);
            if (nRowIndex < 0)
                return false;
			value = values[ nRowIndex][columnHeaders.IndexOf(columnValue)];
			if ( nSubRowIndex >= 0)
			{
				//  近い２つの管径の間なら、大きい方を返す
				{
					double valueSub = values[ nSubRowIndex][columnHeaders.IndexOf(columnValue)];
					if (value < valueSub)
						value = valueSub;
				}
			}
			return true;
		}
		/// <summary>
		/// 次の値に切り上げた列のデータがあるか確認する
		/// </summary>
		/// <param name="columnValue"></param>
		/// <returns></returns>
		public bool GetNearValueThresholdByRounding(double columnValue, ref double value)
		{
			// Picks the column with the rounding threshold and reads from row 0. This fails only
			// when there are no column numbers.
			int nIndex = GetNearIndexThresholdByRounding(columnHeaderNumbers, columnValue);
			if (nIndex < 0)
				return false;
			value = values[0][nIndex];
			return true;
		}

		/// <summary>
		/// 行の数字とのレートを考慮する
		/// </summary>
		/// <param name="rowValue">行ヘッダーの値</param>
		/// <param name="columnNo">列番号</param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool GetValueWithRowRate(double rowValue, int columnNo, ref double value)
		{
			// Linear interpolation down one column: an exact header hit returns that row's cell,
			// otherwise the two bracketing rows are blended by ratio. With rows [10, 20] holding
			// 1.0 and 2.0, rowValue 15 gives ratio 0.5 and result 1.5. Returns false outside the
			// header range, for rows too short for columnNo, or without row numbers.
			if (!rowNumber)
				return false;
			int nLowerNo = 0, nUpperNo = 0;
			double fRetio = 0;
			if (!GetListValueRetio(rowHeaderNumbers, rowValue, ref nLowerNo, ref nUpperNo, ref fRetio))
				return false;
			if (nLowerNo == nUpperNo)
			{
				if (values[nLowerNo] != null && columnNo < values[nLowerNo].Count)
				{
					value = values[nLowerNo][columnNo];
					return true;
				}
			}
			else
			{
				if (values[nLowerNo] != null && columnNo < values[nLowerNo].Count)
				{
					double fValueLower = values[nLowerNo][columnNo];
					if (values[nUpperNo] != null && columnNo < values[nUpperNo].Count)
					{
						double fValueUpper = values[nUpperNo][columnNo];
						value = (fValueUpper - fValueLower) * fRetio + fValueLower;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 列ヘッダーと行ヘッダーの両方の数字とのレートを考慮する
		/// </summary>
		/// <param name="rowValue">列ヘッダーから検索する値</param>
		/// <param name="columnValue">行ヘッダーから検索する値</param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool GetValueWithRate(double rowValue, double columnValue, ref double value)
		{
			// As the parameter notes say, rowValue is located among the column header numbers and
			// columnValue among the row header numbers. Both number flags are required.
			if (!rowNumber || !columnNumber)
				return false;
			int nLowerNo = 0, nUpperNo = 0;
			double fRetio = 0;
			if (!GetListValueRetio(columnHeaderNumbers, rowValue, ref nLowerNo, ref nUpperNo, ref fRetio))
			{
				//	範囲外なら近い列を使う
				int nSubIndex = -1;
				nLowerNo = GetNearIndex(columnHeaderNumbers, rowValue, ref nSubIndex);
				nUpperNo = nLowerNo;
			}
			int nLastRow = rowHeaderNumbers.Count - 1;
			// With a single column, a columnValue before the first row or after the last clamps to
			// that edge row instead of failing as GetValueWithRowRate alone would.
			if (nLowerNo == nUpperNo)
			{
				if (columnValue < rowHeaderNumbers[0])
				{
					value = values[0][nLowerNo];
					return true;
				}
				if (columnValue > rowHeaderNumbers[nLastRow])
				{
					value = values[nLastRow][nLowerNo];
					return true;
				}
				return GetValueWithRowRate(columnValue, nLowerNo, ref value);
			}
			double fValueLower = 0, fValueUpper = 0;
			// Interpolates each column down the rows, then blends across by the column ratio; a
			// column ratio of 0.25 between 4 and 8 gives 5.
			if (GetValueWithRowRate(columnValue, nLowerNo, ref fValueLower) && GetValueWithRowRate(columnValue, nUpperNo, ref fValueUpper))
			{
				value = (fValueUpper - fValueLower) * fRetio + fValueLower;
				return true;
			}
			// Row interpolation failed here. An out-of-range columnValue uses the first or last
			// row, still blended across the two columns, and anything else, such as duplicate row
			// headers, returns false.
			if (columnValue < rowHeaderNumbers[0])
			{
				fValueLower = values[0][nLowerNo];
				fValueUpper = values[0][nUpperNo];
				value = (fValueUpper - fValueLower) * fRetio + fValueLower;
				return true;
			}
			if (columnValue > rowHeaderNumbers[nLastRow])
			{
				fValueLower = values[nLastRow][nLowerNo];
				fValueUpper = values[nLastRow][nUpperNo];
				value = (fValueUpper - fValueLower) * fRetio + fValueLower;
				return true;
			}
			return false;
		}

		/// <summary>
		/// ヘッダーの数字とのレートを考慮する
		/// </summary>
		/// <param name="list">ヘッダー列</param>
		/// <param name="value">検索値</param>
		/// <param name="lowerNo">検索値を挟むひとつ手前の要素番号</param>
		/// <param name="upperNo">検索値を挟む１つ目の要素番号</param>
		/// <param name="ratio">手前と比例値</param>
		/// <returns>手前と最後の間なら真</returns>
		public static bool GetListValueRetio(List<double> list, double value, ref int lowerNo, ref int upperNo, ref double ratio)
		{
			// Walks the list, which must be ascending, to the first entry that is near-equal to
			// value or above it. A near-equal entry gives lower = upper = n with ratio 0. For an
			// entry above value, [0, 10, 20] with 15 gives lower 1, upper 2 and ratio (15 - 10) /
			// (20 - 10) = 0.5.
			for (int n = 0; n < list.Count; ++n)
			{
				if (ValleLia.Math.Calc.IsNearValue(value, list[n]))
				{
					lowerNo = n;
					upperNo = n;
					ratio = 0;
					return true;
				}
				if (value < list[n])
				{
					// These are written before the range check, so a call that fails below the
					// first entry still leaves lower at -1 and upper at 0.
					lowerNo = n - 1;
					upperNo = n;
					if ( n > 0)
					{
						double fTerm = list[n] - list[lowerNo];
						// Equal neighbouring headers would divide by zero, so that pair is
						// rejected.
						if (ValleLia.Math.Calc.IsNearZero(fTerm))
							return false;
						ratio = (value - list[lowerNo])/fTerm;
						return true;
					}
					return false;
				}
			}
			// Values above the last entry, and empty lists, return false.
			return false;
		}


		public void Copy(XmlTable source)
		{
			// Each list is cleared before refilling, so Copy replaces rather than appends. Each
			// value row is a new list, so later edits to either table leave the other unchanged.
			name = source.name;
			comment = source.comment;
			rowTitle = source.rowTitle;
			rowNumber = source.rowNumber;
			columnNumber = source.columnNumber;
			rowHeaders.Clear();
			foreach (string value in source.rowHeaders)
				rowHeaders.Add(value);
			rowHeaderNumbers.Clear();
			foreach (double value in source.rowHeaderNumbers)
				rowHeaderNumbers.Add(value);
			columnHeaders.Clear();
			foreach ( string value in source.columnHeaders)
				columnHeaders.Add(value);
			columnHeaderNumbers.Clear();
			foreach ( double value in source.columnHeaderNumbers)
				columnHeaderNumbers.Add( value);
			values.Clear();
			foreach ( List<double> valueList in source.values)
			{
				List<double> value = new List<double>();
				foreach ( double number in valueList)
					value.Add( number);
				values.Add( value);
			}
		}

		/// <summary>
		/// 設定ファイルに保存する
		/// </summary>
		/// <param name="settings"></param>
		public virtual void Save(SettingsProvider settings, string baseKey)
		{
			// Header numbers are not stored, because Load rebuilds them from the header strings
			// when RowNumber or ColNumber is set.
			settings.SetValue(baseKey + "Name", name);
			settings.SetValue(baseKey + "Comment", comment);
			settings.SetValue(baseKey + "RowTitle", rowTitle);
			settings.SetValue<int>(baseKey + "RowCount", rowHeaders.Count);
			settings.SetValue<bool>(baseKey + "RowNumber", rowNumber);
			for (int row = 0; row < rowHeaders.Count; ++row)
			{
				string strRow = rowHeaders[row];
				settings.SetValue(baseKey + "Row." + row, strRow);
			}

			settings.SetValue<int>(baseKey + "ColCount", columnHeaders.Count);
			settings.SetValue<bool>(baseKey + "ColNumber", columnNumber);
			for (int col = 0; col < columnHeaders.Count; ++col)
			{
				string strCol = columnHeaders[col];
				settings.SetValue(baseKey + "Col." + col, strCol);
			}

			// The grid size comes from the header counts, so values needs at least that many rows,
			// each with at least that many columns. Any extra cells are not saved.
			for (int row = 0; row < rowHeaders.Count; ++row)
			{
				for (int col = 0; col < columnHeaders.Count; ++col)
				{
					double fValue = values[row][col];
					settings.SetValue(baseKey + "Val." + row + "." + col, fValue);
				}
			}
		}
	}

}
