/*
 * Keeps an ordered list of cell ranges, in which the first entry is the main range and the rest
 * are sub ranges, plus optional cell-size information. Most accessors hand out copies rather than
 * the stored objects. Ranges are grouped into pages by the sheet name of their top-left cell, and
 * several queries return the ranges or index runs for one sheet or for the last sheet. The list
 * can be built from an XML element or from a start cell and a repeat count. It can be saved to and
 * loaded from two kinds of key-value store, and turned into per-row and per-column measurements
 * for one sheet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


namespace ValleLia.Tools
{
	/// <summary>
	/// データの対応に使用するセルの範囲を返すクラスです。
	/// </summary>
	[Serializable]
	public class DataLinkTargetCellRange : IEnumerable
	{
		#region メンバーフィールド
		/// <summary>
		/// データの対応に使用するセルの範囲を保持します。
		/// </summary>
		private List<DataLinkCellRange> rangeList;

		/// <summary>
		/// データの対応に使用するセル寸法の情報を保持します。
		/// </summary>
		private DataLinkCellLength cellLength;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public DataLinkTargetCellRange()
		{
			// データの対応に使用するセルの範囲を初期化します。
			rangeList = new List<DataLinkCellRange>();

			// データの対応に使用するセル寸法の情報を初期化します。
			cellLength = null;
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// データの対応に使用するセルの範囲の数へのアクセサです。
		/// </summary>
		public int Count
		{
			get { return rangeList.Count; }
		}

		/// <summary>
		/// データの対応に使用する一つめのセルの範囲へのアクセサです。
		/// </summary>
		public DataLinkCellRange MainRange
		{
			// Returns a copy of the first range, or a new blank range when the list is empty, so
			// the getter never gives null and editing the result never changes the stored range.
			get
			{
				if (0 < this.Count)
				{
					// データの対応に使用する一つめのセルの範囲を返却します。
					DataLinkCellRange mainRange = this.rangeList[0];
					DataLinkCellRange returnMainRange = new DataLinkCellRange();
					returnMainRange.Copy(mainRange);
					return returnMainRange;
				}
				else
				{
					return new DataLinkCellRange();
				}
			}
			// A null value is ignored. Otherwise the value's contents are copied into the existing
			// first range, or into a new range appended when the list is empty, so the caller's
			// object is never stored.
			set
			{
				if (value != null)
				{
					if (0 < this.Count)
					{
						this.rangeList[0].Copy(value);
					}
					else
					{
						DataLinkCellRange mainRange = new DataLinkCellRange();
						mainRange.Copy(value);
						this.rangeList.Add(mainRange);
					}
				}
			}
		}

		/// <summary>
		/// データの対応に使用する二つめ以降のセルの範囲を返却します。
		/// </summary>
		public List<DataLinkCellRange> SubRange
		{
			// Copies every range after the first, in list order; with zero or one range the result
			// is an empty list.
			get
			{
				List<DataLinkCellRange> newSubRangeList = new List<DataLinkCellRange>();
				bool isFirst = true;
				foreach (DataLinkCellRange rng in this.rangeList)
				{
					if (isFirst)
					{
						isFirst = false;
					}
					else
					{
						DataLinkCellRange newRange = new DataLinkCellRange();
						newRange.Copy(rng);
						newSubRangeList.Add(newRange);
					}
				}
				return newSubRangeList;
			}
			// Replaces everything after the first range: a copy of the current main range, or a
			// blank range when the list is empty, goes back at index 0, and a copy of each given
			// range follows. For example, [A, B, C] set to [D] becomes [A, D]. A null value
			// changes nothing.
			set
			{
				if (value != null)
				{
					DataLinkCellRange newMainRange = null;
					if (0 < this.Count)
					{
						DataLinkCellRange oldMainRange = this.rangeList[0];
						newMainRange = new DataLinkCellRange();
						newMainRange.Copy(oldMainRange);
					}
					else
					{
						newMainRange = new DataLinkCellRange();
					}

					this.rangeList.Clear();

					this.rangeList.Add(newMainRange);

					foreach (DataLinkCellRange rng in value)
					{
						DataLinkCellRange newRange = new DataLinkCellRange();
						newRange.Copy(rng);
						this.rangeList.Add(newRange);
					}
				}
			}
		}

		/// <summary>
		/// データの対応に使用するセル寸法の情報へのアクセサです。
		/// </summary>
		public DataLinkCellLength CellLength
		{
			// Returns a copy, so the stored cell-size information can't be changed through the
			// result; null means none is set.
			get
			{
				if (this.cellLength != null)
				{
					// データの対応に使用するセル寸法の情報を返却します。
					DataLinkCellLength cellLng = this.cellLength;
					DataLinkCellLength returnCellLng = new DataLinkCellLength();
					returnCellLng.Copy(cellLng);
					return returnCellLng;
				}
				else
				{
					return null;
				}
			}
			// The setter stores the given object itself, not a copy, so later changes the caller
			// makes to it show up here.
			set
			{
				this.cellLength = value;
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// データの対応に使用するセルの範囲を取得します。
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public DataLinkCellRange GetRange(int index)
		{
			// An index outside 0 to Count-1 gives null rather than throwing; a valid index gives a
			// copy.
			if (0 <= index && index < this.rangeList.Count)
			{
				DataLinkCellRange rng = this.rangeList[index];
				DataLinkCellRange returnRange = new DataLinkCellRange();
				returnRange.Copy(rng);
				return returnRange;
			}

			return null;
		}

		/// <summary>
		/// 列挙子を返却します。
		/// </summary>
		/// <returns></returns>
		public virtual IEnumerator GetEnumerator()
		{
			// Enumerates the stored range objects themselves rather than copies, so changes made
			// through them change this instance.
			return this.rangeList.GetEnumerator();
		}

		/// <summary>
		/// コピーします。
		/// </summary>
		/// <param name="source"></param>
		public void Copy(DataLinkTargetCellRange source)
		{
			// Deep copy: each range and the cell-size information are copied into new objects. A
			// null source leaves this instance unchanged.
			if (source != null)
			{
				this.rangeList.Clear();

				// データの対応に使用するセルの範囲。
				foreach (DataLinkCellRange rng in source.rangeList)
				{
					DataLinkCellRange newRange = new DataLinkCellRange();
					newRange.Copy(rng);
					this.rangeList.Add(newRange);
				}

				// データの対応に使用するセル寸法の情報。
				DataLinkCellLength cellLng = source.cellLength;
				if (cellLng != null)
				{
					DataLinkCellLength newCellLng = new DataLinkCellLength();
					newCellLng.Copy(cellLng);
					this.cellLength = newCellLng;
				}
				else
				{
					this.cellLength = null;
				}
			}
		}

		/// <summary>
		/// クローンを作ります。
		/// </summary>
		/// <returns></returns>
		public DataLinkTargetCellRange Clone()
		{
			DataLinkTargetCellRange newInstance = new DataLinkTargetCellRange();
			newInstance.Copy(this);
			return newInstance;
		}

		/// <summary>
		/// Returns the distinct sheet names of the ranges' top-left cells, in the order each first
		/// appears; sheets [S1, S2, S1] give [S1, S2].
		/// </summary>
		public List<string> GetSheetNames()
		{
			List<string> sheetNames = new List<string>();
			foreach (DataLinkCellRange rng in this.rangeList)
			{
				if (!sheetNames.Contains(rng.LeftTopCell.SheetName))
				{
					sheetNames.Add(rng.LeftTopCell.SheetName);
				}
			}
			return sheetNames;
		}

		/// <summary>
		/// 末ページの範囲を返却する。
		/// </summary>
		/// <returns></returns>
		public List<DataLinkCellRange> GetLastPageRanges()
		{
			List<DataLinkCellRange> result = new List<DataLinkCellRange>();

			// 末ページにあるシートの名前
			string lastPageSheetName = null;
			// Walks backwards, and the sheet of the last range becomes the last page. Every range
			// on that sheet anywhere in the list is taken, not only the trailing run. Inserting at
			// index 0 restores list order, so [S1, S2, S1] yields copies of indexes 0 and 2. An
			// empty list gives an empty result.
			for (int rangeIndex = rangeList.Count - 1; rangeIndex >= 0; --rangeIndex)
			{
				if (lastPageSheetName == null)
				{
					lastPageSheetName = rangeList[rangeIndex].LeftTopCell.SheetName;
				}
				if (rangeList[rangeIndex].LeftTopCell.SheetName == lastPageSheetName)
				{
					DataLinkCellRange range = rangeList[rangeIndex];
					DataLinkCellRange newRange = new DataLinkCellRange();
					newRange.Copy(range);
					result.Insert(0, newRange);
				}
			}

			return result;
		}

		public List<DataLinkCellRange> GetPageRanges(string sheetName)
		{
			// Copies of all ranges on the given sheet, in list order; a sheet not in the list
			// gives an empty list.
			List<DataLinkCellRange> result = new List<DataLinkCellRange>();
			foreach (DataLinkCellRange rng in this.rangeList)
			{
				if (rng.LeftTopCell.SheetName == sheetName)
				{
					DataLinkCellRange eachRange = new DataLinkCellRange();
					eachRange.Copy(rng);
					result.Add(eachRange);
				}
			}
			return result;
		}

		public Int32RangeList GetPageRangeIndexList(string sheetName)
		{
			Int32RangeList pageRangeList = new Int32RangeList();
			// Collects each unbroken run of indexes on the given sheet as an inclusive start and
			// end pair. startIndex is -1 while outside a run, and a range on another sheet closes
			// the open run at the previous index. For sheets [A, A, B, A] and sheet A, the pairs
			// are (0, 1) and (3, 3).
			int startIndex = -1;
			int index = 0;
			while (index < this.rangeList.Count)
			{
				if (this.rangeList[index].LeftTopCell.SheetName == sheetName)
				{
					if (startIndex < 0)
					{
						startIndex = index;
					}
				}
				else
				{
					if (startIndex >= 0)
					{
						pageRangeList.Add(startIndex, index - 1);
					}
					startIndex = -1;
				}
				index++;
			}
			// Closes a run that reaches the end of the list, which the loop itself never closes.
			if (startIndex >= 0)
			{
				pageRangeList.Add(startIndex, this.rangeList.Count - 1);
			}
			return pageRangeList;
		}

		/// <summary>
		/// シートの数を返却する。
		/// </summary>
		/// <returns></returns>
		public int GetSheetCount()
		{
			// Built from GetSheetNames, so it counts distinct sheets, not ranges.
			return GetSheetNames().Count;
		}
		/// <summary>
		/// 引数で指定されたシートの範囲の数を返却する。
		/// </summary>
		/// <param name="sheetName"></param>
		/// <returns></returns>
		public int GetRangeCount(string sheetName)
		{
			int result = 0;
			foreach (DataLinkCellRange rng in this.rangeList)
			{
				if (rng.LeftTopCell.SheetName == sheetName)
				{
					result++;
				}
			}
			return result;
		}

		/// <summary>
		/// 最終シートの名前を返却する。
		/// </summary>
		/// <param name="lastSheetName"></param>
		/// <returns></returns>
		public bool TryGetLastSheetName(ref string lastSheetName)
		{
			int count = this.rangeList.Count;
			// An empty list gives an empty string and false. Otherwise the result is the sheet of
			// the very last range, whether or not that sheet also appears earlier.
			if (count == 0)
			{
				lastSheetName = "";
				return false;
			}
			DataLinkCellRange range = this.rangeList[count - 1];
			lastSheetName = range.LeftTopCell.SheetName;
			return true;
		}

		/// <summary>
		/// Rangesを追加する。
		/// </summary>
		/// <param name="ranges"></param>
		public void AddRanges(List<DataLinkCellRange> ranges)
		{
			// Appends the given range objects themselves, without copying, after every existing
			// range.
			this.rangeList.AddRange(ranges);
		}

		/// <summary>
		/// 指定したシートの最後の Range 位置に、RangeS を挿入する。
		/// </summary>
		/// <param name="sheetName"></param>
		/// <param name="ranges"></param>
		public void InsertAfterRanges(string sheetName, List<DataLinkCellRange> ranges)
		{
			//  最後のRangeを見つける
			int count = this.rangeList.Count;
			// Searches from the end for the last range on the given sheet; -1 means the sheet
			// isn't in the list.
			int lastRangeIndex = -1;
			for (int index = count - 1; index >= 0; index--)
			{
				if (this.rangeList[index].LeftTopCell.SheetName == sheetName)
				{
					lastRangeIndex = index;
					break;
				}
			}

			// 最後の Range 位置に、Range を挿入する。
			if (lastRangeIndex >= 0 && (lastRangeIndex + 1) >= 0 && (lastRangeIndex + 1) < count)
			{
				// Inserts right after the sheet's last range only when another range follows it.
				// When that range is already last, or the sheet isn't found, the ranges are
				// appended instead. For [A, B, A, C] and sheet A, the new ranges go in at index 3,
				// before C. The given objects are stored without copying.
				this.rangeList.InsertRange(lastRangeIndex + 1, ranges);
			}
			else
			{
				this.rangeList.AddRange(ranges);
			}
		}

		/// <summary>
		/// 範囲の計測情報を取得する。
		/// </summary>
		/// <param name="sheetName">シート名</param>
		/// <param name="isDirLeftRight">配置方向が左右かどうか</param>
		/// <returns></returns>
		public DataLinkCellMeasureInfo GetCellMeasureInfo(string sheetName, bool isDirLeftRight)
		{
			DataLinkCellMeasureInfo info = new DataLinkCellMeasureInfo();

			info.IsDirLeftRight = isDirLeftRight;

			// Measurements are only filled in when cell-size information is set and not in auto
			// mode; otherwise the result carries just the direction.
			if (cellLength != null && !cellLength.AutoMode)
			{
				// Groups the sheet's ranges by line: by row when laid out left-right, by column
				// otherwise, and within a line by the other coordinate. Both levels are sorted, so
				// lines are visited in ascending order and each line's first entry is its leftmost
				// or topmost range. Of two ranges with the same top-left cell, only the later one
				// is kept.
				SortedList<int, SortedList<int, DataLinkCellRange>> splitedRangeList = new SortedList<int, SortedList<int, DataLinkCellRange>>();
				foreach (DataLinkCellRange tgtRange in rangeList)
				{
					if (tgtRange.LeftTopCell.SheetName == sheetName)
					{
						int rangeIndex;
						int itmIndex;
						if (isDirLeftRight)
						{
							rangeIndex = tgtRange.LeftTopCell.Row;
							itmIndex = tgtRange.LeftTopCell.Column;
						}
						else
						{
							rangeIndex = tgtRange.LeftTopCell.Column;
							itmIndex = tgtRange.LeftTopCell.Row;
						}
						if (!splitedRangeList.ContainsKey(rangeIndex))
						{
							splitedRangeList[rangeIndex] = new SortedList<int, DataLinkCellRange>();
						}
						splitedRangeList[rangeIndex][itmIndex] = tgtRange;
					}
				}

				foreach (SortedList<int, DataLinkCellRange> splitedRange in splitedRangeList.Values)
				{
					if (splitedRange.Values.Count == 0)
					{
						continue;
					}
					// The line's first range supplies the starting address passed to the helper,
					// together with all ranges of that line.
					DataLinkCellAddress addr = splitedRange.Values[0].LeftTopCell;
					if (isDirLeftRight)
					{
						SetDirHorizontalMeasureInfo(info, addr, splitedRange.Values);
					}
					else
					{
						SetDirVerticalMeasureInfo(info, addr, splitedRange.Values);
					}
				}
			}

			return info;
		}

		/// <summary>
		/// 読込を行います。
		/// </summary>
		/// <param name="settings">設定情報のプロバイダ</param>
		/// <param name="key"></param>
		public void Read(SettingsProvider settings, string key)
		{
			// 既存のデータをクリアします。
			this.rangeList.Clear();

			// データの対応に使用するセルの範囲。
			int count = 0;
			// The list is cleared first, so no earlier ranges remain. Ranges are read from
			// key.Range0 up to key.Range{count-1}, matching Write; key T with two ranges uses
			// T.RangeCount, T.Range0 and T.Range1. The loop reads nothing when the count is 0 or
			// negative.
			string rangeCountKey = key + ".RangeCount";
			settings.GetValue(rangeCountKey, ref count);

			for (int i = 0; i < count; i++)
			{
				DataLinkCellRange rng = new DataLinkCellRange();
				rng.Read(settings, key + ".Range" + i);
				this.rangeList.Add(rng);
			}

			// データの対応に使用するセル寸法の情報。
			bool existsValue = false;
			string cellLengthKey = key + ".CellLength";
			// The boolean under key.CellLength decides whether cell-size information exists, and
			// the same key is the prefix for its own values. A false flag resets the information
			// to null.
			settings.GetValue(cellLengthKey, ref existsValue);
			if (existsValue)
			{
				this.cellLength = new DataLinkCellLength();
				this.cellLength.Read(settings, key + ".CellLength");
			}
			else
			{
				this.cellLength = null;
			}
		}

		/// <summary>
		/// 辞書データのすべて項目から読込を行います。
		/// </summary>
		/// <param name="key"></param>
		/// <param name="reader"></param>
		public void Read(string key, DictionaryReader reader)
		{
			this.rangeList.Clear();

			// データの対応に使用するセルの範囲。
			int count = 0;
			// Same keys and layout as the settings overload.
			reader.ReadInt32(key + ".RangeCount", ref count);
			for (int i = 0; i < count; i++)
			{
				DataLinkCellRange rng = new DataLinkCellRange();
				rng.Read(key + ".Range" + i, reader);
				this.rangeList.Add(rng);
			}

			// データの対応に使用するセル寸法の情報。
			bool existsValue = false;
			reader.ReadBoolean(key + ".CellLength", ref existsValue);
			if (existsValue)
			{
				this.cellLength = new DataLinkCellLength();
				this.cellLength.Read(key + ".CellLength", reader);
			}
			else
			{
				this.cellLength = null;
			}
		}
		/// <summary>
		/// Writes the count, then each range under key.Range{i}, which is the layout Read expects.
		/// Cell-size information is written only when it is set and ExistsValue is true; otherwise
		/// only a false flag is stored, so reading back gives null.
		/// </summary>
		public void Write(SettingsProvider settings, string key)
		{
			// データの対応に使用するセルの範囲。
			int count = this.rangeList.Count;
			settings.SetValue(key + ".RangeCount", count);
			for (int i = 0; i < count; i++)
			{
				this.rangeList[i].Write(settings, key + ".Range" + i);
			}

			// データの対応に使用するセル寸法の情報。
			DataLinkCellLength cellLng = this.cellLength;
			if (cellLng != null && cellLng.ExistsValue)
			{
				this.cellLength.Write(settings, key + ".CellLength");
				// The flag goes under the same key that prefixes the nested values and is written
				// after them.
				settings.SetValue(key + ".CellLength", true);
			}
			else
			{
				settings.SetValue(key + ".CellLength", false);
			}
		}
		/// <summary>
		/// Same layout as the settings overload, written through the dictionary writer.
		/// </summary>
		public void Write(string key, DictionaryWriter writer)
		{
			// データの対応に使用するセルの範囲。
			int count = this.rangeList.Count;
			writer.WriteInt32(key + ".RangeCount", count);
			for (int i = 0; i < count; i++)
			{
				this.rangeList[i].Write(key + ".Range" + i, writer);
			}

			// データの対応に使用するセル寸法の情報。
			DataLinkCellLength cellLng = this.cellLength;
			if (cellLng != null && cellLng.ExistsValue)
			{
				this.cellLength.Write(key + ".CellLength", writer);
				writer.WriteBoolean(key + ".CellLength", true);
			}
			else
			{
				writer.WriteBoolean(key + ".CellLength", false);
			}
		}

		/// <summary>
		/// データの対応に使用するセルの範囲をDKXMLのタグから生成します。
		/// </summary>
		/// <param name="sheetName">文書のシート名</param>
		/// <param name="xmlElement">vaF要素</param>
		/// <returns></returns>
		public static DataLinkTargetCellRange CreateInstanceFromDkXML(string sheetName, XmlElement xmlElement)
		{
			// A null element or an empty sheet name gives null.
			if (xmlElement != null && !string.IsNullOrEmpty(sheetName))
			{
				Dictionary<string, object> dic = new Dictionary<string, object>();
				foreach (XmlNode element in xmlElement.ChildNodes)
				{
					XmlElement member = element as XmlElement;
					// Only child elements whose single child node is text are read; anything else
					// is skipped.
					if (member != null && member.HasChildNodes && member.ChildNodes.Count == 1)
					{
						XmlText text = member.FirstChild as XmlText;
						if (text == null)
						{
							continue;
						}
						string key = member.Name;
						// A tag name already stored ends parsing with null. Tags that are unknown
						// or had an unusable value aren't stored, so they may repeat.
						if (!dic.ContainsKey(key))
						{
							if ((key == "ColS") || (key == "ColE") || (key == "RowS") || (key == "RowE"))
							{
								string wordOrMember1 = text.Value;
								int val;
								// Cell bounds must parse as positive integers; they are 1-based
								// here and converted to 0-based below. A value of 0 or non-numeric
								// text is dropped, which later makes the whole result null.
								if (int.TryParse(wordOrMember1, out val))
								{
									if ((0 < val))
									{
										dic[key] = val;
									}
								}
							}
							else if (key == "Repeat")
							{
								string wordOrMemberR = text.Value;
                                if (int.TryParse(wordOrMemberR, out int repeat))
								{
									// Repeat accepts 0, which yields a result with no ranges.
									if (0 <= repeat)
									{
										dic[key] = repeat;
									}
								}
							}
							else if (key == "Direction")
							{
								string dir = text.Value;
								if (dir == "V")
								{
									// 垂直方向（リピートするときに行が増える）
									dic[key] = true;
								}
								else if (dir == "H")
								{
									// 水平方向（リピートするときに列が増える）
									dic[key] = false;
								}
							}
						}
						else
						{
							return null;
						}
					}
				}

				DataLinkCellAddress leftTopCellAdd = new DataLinkCellAddress();
				// ColS, RowS, ColE, RowE, Repeat and Direction must all be present; if any is
				// missing, the result is null.
				if (dic.ContainsKey("ColS") && dic.ContainsKey("RowS"))
				{
					
					leftTopCellAdd.SheetName = sheetName;
					// Subtracting 1 turns the 1-based bounds into 0-based indexes, so RowS 3
					// becomes row 2.
					leftTopCellAdd.Row = ((int)dic["RowS"] - 1);
					leftTopCellAdd.Column = (int)dic["ColS"] - 1;

					DataLinkCellRange oneRange = new DataLinkCellRange();
					if (dic.ContainsKey("ColE") && dic.ContainsKey("RowE"))
					{
						// dk9998はColSとColE、RowSとRowEの大小関係を逆にしても配置される。
						int colE = (int)dic["ColE"] - 1;
						int rowE = (int)dic["RowE"] - 1;
						
						// The smaller bound becomes the top-left, and the count spans both ends
						// inclusively. For RowS 5 and RowE 3, the 0-based values 4 and 2 give row
						// 2 and RowCount 3; equal bounds give a count of 1.
						if (leftTopCellAdd.Row < rowE)
						{
							oneRange.RowCount = rowE - leftTopCellAdd.Row + 1;
						}
						else
						{
							oneRange.RowCount = leftTopCellAdd.Row - rowE + 1;
							leftTopCellAdd.Row = rowE;
						}
						if (leftTopCellAdd.Column < colE)
						{
							oneRange.ColumnCount = colE - leftTopCellAdd.Column + 1;
						}
						else
						{
							oneRange.ColumnCount = leftTopCellAdd.Column - colE + 1;
							leftTopCellAdd.Column = colE;
						}
						oneRange.LeftTopCell = leftTopCellAdd;

						if (dic.ContainsKey("Repeat"))
						{
							int repeat = (int)dic["Repeat"];
							if (dic.ContainsKey("Direction"))
							{
								bool isDirectionV = (bool)dic["Direction"];
								List<DataLinkCellRange> repeatedRange = new List<DataLinkCellRange>();
								// Each repetition records the current block, then moves the shared
								// address by one block height (V) or width (H) before the next.
								// With Repeat 2, V, and 0-based rows 2 to 3, RowCount is 2 and the
								// second copy is taken after the address has moved to row 4.
								for (int i = 0; i < repeat; i++)
								{
									DataLinkCellRange once = new DataLinkCellRange();
									once.Copy(oneRange);
									repeatedRange.Add(once);
									if (isDirectionV)
									{
										leftTopCellAdd.Row = oneRange.RowCount + leftTopCellAdd.Row;
									}
									else
									{
										leftTopCellAdd.Column = oneRange.ColumnCount + leftTopCellAdd.Column;
									}
									oneRange.LeftTopCell = leftTopCellAdd;
								}

								DataLinkTargetCellRange dfRange = new DataLinkTargetCellRange();
								dfRange.rangeList.AddRange(repeatedRange);
								return dfRange;
							}
							else
							{
								return null;
							}
						}
						else
						{
							return null;
						}
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		public static DataLinkTargetCellRange CreateInstance(
			string sheetName,
			int row,
			int column,
			int rowCount,
			int columnCount,
			int cellRangeCount)
		{
			// Builds cellRangeCount ranges of the same size stacked downward, each starting
			// rowCount rows below the previous one; the column never changes. A count of 0 or less
			// still yields the first range. For row 10, rowCount 4 and a count of 3, the ranges
			// start at rows 10, 14 and 18.
			DataLinkCellAddress addr = new DataLinkCellAddress();
			addr.SheetName = sheetName;
			addr.Row = row;
			addr.Column = column;
			DataLinkCellRange oneRange = new DataLinkCellRange();
			DataLinkCellAddress addrClone = new DataLinkCellAddress();
			addrClone.Copy(addr);
			oneRange.LeftTopCell = addrClone;
			oneRange.RowCount = rowCount;
			oneRange.ColumnCount = columnCount;
			List<DataLinkCellRange> repeatedRange = new List<DataLinkCellRange>();
			repeatedRange.Add(oneRange);
			for (int i = 1; i < cellRangeCount; i++)
			{
				DataLinkCellRange once = new DataLinkCellRange();
				once.Copy(oneRange);
                addr.Row = (once.RowCount + addr.Row);
				// Every range after the first is given its own copy of the moved address, so
				// each keeps the row it had when it was added.
				once.LeftTopCell = addr.Clone();
				repeatedRange.Add(once);
			}
			DataLinkTargetCellRange cellRange = new DataLinkTargetCellRange();
			cellRange.rangeList.AddRange(repeatedRange);

			return cellRange;
		}

		// 横方向にRangeを配置する場合の計測情報を取得する。
		private void SetDirHorizontalMeasureInfo(
			DataLinkCellMeasureInfo info,
			DataLinkCellAddress addr,
			IList<DataLinkCellRange> rangeList)
		{
			// Adds one row entry per row of the main range, which is the list's first range and
			// not necessarily one on this line. Heights come from the cell-size list by position,
			// and rows beyond its Count get 0; a 3-row main range with 2 stored lengths gives
			// heights L0, L1 and 0. This runs once per line, so each line adds its own row
			// entries.
			for (int rowIndex = 0; rowIndex < this.MainRange.RowCount; rowIndex++)
			{
				double height;
				if (rowIndex < cellLength.Count)
				{
					height = cellLength[rowIndex];
				}
				else
				{
					height = 0;
				}

				DataLinkCellMeasure rowInfo = new DataLinkCellMeasure();
				DataLinkCellAddress rowAddr = new DataLinkCellAddress();
				rowAddr.Copy(addr);
				rowInfo.Address = rowAddr;
				rowAddr.Row += rowIndex;
				rowInfo.Height = height;
				info.Rows.Add(rowInfo);
			}

			// Adds one column entry per distinct absolute column covered by the line's ranges, in
			// the order first met. The set lives only for this call, so a column can still appear
			// once for each line. These entries get an address but no width.
			HashSet<int> colIndexList = new HashSet<int>();
			foreach (DataLinkCellRange srcRange in rangeList)
			{
				for (int colCount = 0; colCount < srcRange.ColumnCount; colCount++)
				{
					if (!colIndexList.Contains(srcRange.LeftTopCell.Column + colCount))
					{
						DataLinkCellMeasure colInfo = new DataLinkCellMeasure();
						DataLinkCellAddress colAddr = srcRange.LeftTopCell.Clone();
						colInfo.Address = colAddr;
						colAddr.Column += colCount;
						info.Columns.Add(colInfo);
						colIndexList.Add(srcRange.LeftTopCell.Column + colCount);
					}
				}
			}

			// Horizontal layouts share one column width, taken from the cell-size information's
			// Length.
			info.ColumnWidth = cellLength.Length;
		}

		// 縦方向にRangeを配置する場合の計測情報を取得する。
		private void SetDirVerticalMeasureInfo(
			DataLinkCellMeasureInfo info,
			DataLinkCellAddress addr,
			IList<DataLinkCellRange> rangeList)
		{
			// Mirror of the horizontal case with rows and columns swapped: widths come from the
			// cell-size list by the main range's column position, with 0 past its Count.
			for (int colIndex = 0; colIndex < this.MainRange.ColumnCount; colIndex++)
			{
				double width;
				if (colIndex < cellLength.Count)
				{
					width = cellLength[colIndex];
				}
				else
				{
					width = 0;
				}

				DataLinkCellMeasure colInfo = new DataLinkCellMeasure();
				DataLinkCellAddress colAddr = new DataLinkCellAddress();
				colAddr.Copy(addr);
				colInfo.Address = colAddr;
				colAddr.Column += colIndex;
				colInfo.Width = width;
				info.Columns.Add(colInfo);
			}

			// Distinct rows covered by this line's ranges, each with an address but no height.
			HashSet<int> rowIndexList = new HashSet<int>();
			foreach (DataLinkCellRange srcRange in rangeList)
			{
				for (int rowCount = 0; rowCount < srcRange.RowCount; rowCount++)
				{
					if (!rowIndexList.Contains(srcRange.LeftTopCell.Row + rowCount))
					{
						DataLinkCellMeasure rowmInfo = new DataLinkCellMeasure();
						DataLinkCellAddress rowAddr = srcRange.LeftTopCell.Clone();
						rowmInfo.Address = rowAddr;
						rowAddr.Row += rowCount;
						info.Rows.Add(rowmInfo);
						rowIndexList.Add(srcRange.LeftTopCell.Row + rowCount);
					}
				}
			}

			// Vertical layouts share one row height, taken from Length.
			info.RowHeight = cellLength.Length;
		}
		#endregion
	}
}
