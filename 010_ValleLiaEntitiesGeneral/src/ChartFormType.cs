/*
 * Writes link string formats into the ChartForm data link cells, and supplies helper structures
 * for the chart report. SetDataLinkStringFormatOverWrite walks each data link cell range. It reads
 * the key cells from the workbook, matches them against the search results, and gives each plain
 * attribute cell a link format. Along the way RegistElboardRowRange records which rows of the
 * electric board range each board occupies, carrying startRow from one range to the next. Other
 * ChartForm members pick a free sheet name, list the cell range scopes that include the displayed
 * sheet, and decide whether a cell may be edited, while the helper lists keep addresses in step
 * with row and column edits and DrawingMarkerPinSorter orders pins by their parsed coordinates.
 */
using System;
using System.Collections.Generic;

using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;

using SpreadsheetGear;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 帳票 - CHART
	/// </summary>
	public partial class ChartForm
	{
		#region メソッド(その他)
		private void SetDataLinkStringFormatOverWrite(Database database, DataLinkKeyCategorize searchResults)
		{
			string keyPorpertyID = this.dataLinkSetting.RebroSearch.KeyPropertyID;
			DataLinkTargetCellRange dataLinkRanges = this.dataLinkSetting.ExcelSetting.CellRange;

			// 分電盤一覧用情報
			this.elBoardsInfoList = null;

			UInt32Collection boardIDCollection = null;
			// -1 means there is no electric board range, and RegistElboardRowRange is then never
			// called. The row count comes from the first electric board range (index 0) only and
			// serves as the row capacity for every cell range.
			int elBoardRangeRowCount = -1;
			DataLinkCellRange range = this.dataLinkSetting.ExcelSetting.GetElBoardRange(0);
			if (range != null)
			{
				elBoardRangeRowCount = Chart.GetRowCountForMergeCell(this.workBook, range, range.RowCount);
			}
			// startRow is shared across loop passes: RegistElboardRowRange leaves it non-zero when
			// a board did not fit into the previous range, so the next range resumes that board.
			int startRow = 0;

			for (int rangeDataIndex = 0; rangeDataIndex < dataLinkRanges.Count; rangeDataIndex++)
			{
				Dictionary<string, DataLinkCellAddress> exItems = this.dataLinkSetting.ExcelSetting.GetAttrItemsInRange(rangeDataIndex);
				if (exItems.ContainsKey(keyPorpertyID))
				{
					#region キー値取得
					// One text per key property, read from the cell at its address. A key whose
					// cell read throws is left out, so the list is then shorter than
					// KeyPropertyIDs.
					List<string> idKeys = new List<string>();
					for (int index = 0; index < this.dataLinkSetting.RebroSearch.KeyPropertyIDs.Count; ++index)
					{
						DataLinkCellAddress wbAddrKeyID = exItems[this.dataLinkSetting.RebroSearch.KeyPropertyIDs[index]];
						try
						{
							int col = wbAddrKeyID.Column;
							int row = wbAddrKeyID.Row;
							string sheetName = wbAddrKeyID.SheetName;
							idKeys.Add(workBook.Worksheets[sheetName].Cells[row, col].Text);
						}
						catch (Exception) { }
					}
					#endregion

					if (searchResults.ContainsKeyWord(idKeys))
					{
						List<DataLinkKeyEntity> resultEnts = searchResults[idKeys];
						string tableIDString = "";
						// Reset for each matching range so that board IDs from an earlier range
						// are not registered again; GetEntitiesByDataLinkKeyEntities fills it and
						// tableIDString by ref.
						boardIDCollection = null;
						DbEntitiesDictionary entitiesDic = Chart.GetEntitiesByDataLinkKeyEntities(database, this.dataLinkSetting.ExcelSetting,
							resultEnts, ref boardIDCollection, ref tableIDString);

						// 分電盤一覧用情報とシートの行範囲登録
						if ((boardIDCollection != null) && (elBoardRangeRowCount >= 0))
						{

							RegistElboardRowRange(database, rangeDataIndex, boardIDCollection, elBoardRangeRowCount, ref startRow);
						}

						DbEntities ents;
						// Only the entity set under key 0 feeds the format. With none, the empty
						// set still lets UpdateCellStringFormat write a format using the original
						// propertyID.
						if (entitiesDic.Contains(0))
						{
							ents = entitiesDic[0];
						}
						else
						{
							ents = new DbEntities();
						}
						// The same range's attribute items as exItems, so every attribute cell in
						// the range, keys included, is considered.
						Dictionary<string, DataLinkCellAddress> exDataItems = this.dataLinkSetting.ExcelSetting.GetAttrItemsInRange(rangeDataIndex);
						foreach (string key in exDataItems.Keys)
						{
							DataLinkCellAddress wbAddr = exDataItems[key];
							int row = wbAddr.Row;
							int col = wbAddr.Column;
							ChartCell cell = GetCellByWorkBookAddress(wbAddr.SheetName, row, col);
							if (cell != null)
							{
								// 新の集計対象かどうかを確認する
								int commonKeyCount = 0;
								string refineDataLinkCountKey = null;
								// Cells that these Chart helpers treat as count-refine items or as
								// non-property connection items are skipped; every other cell gets
								// a link format. Both ref outputs are discarded here.
								if (!Chart.TryCountRefineDataLinkCountEntities(key, entitiesDic, ref commonKeyCount) &&
									!Chart.TryNonPropertyItemConnectionInformation(key, entitiesDic, ref refineDataLinkCountKey))
								{
									UpdateCellStringFormat(cell, ents, tableIDString, rangeDataIndex, key);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the link string format for one cell. The format joins the text link parameter
		/// name for the range index, the table ID string, the resolved property ID, the fixed state
		/// "a" and the cell's current text. Image-type properties get no format at all.
		/// </summary>
		private void UpdateCellStringFormat(ChartCell cell, DbEntities ents, string ids, int index, string propertyID)
		{
			string propertyKey = null; ;
			foreach (DbEntity ent in ents)
			{
				if (ent.EntityType == "Facility.ElectricBoardManagementInfo.ElectricBoardManagementInfo")
					continue;
				string pKey = ent.GetDataLinkPropertyIDPerEntity(propertyID, true);
				// Because the break only runs once a non-empty key has been stored, this loop
				// takes the first non-empty pKey among entities other than electric board
				// management info. If no entity yields one, the passed propertyID is kept.
				if (string.IsNullOrEmpty(propertyKey))
				{
					propertyKey = pKey;
					if (!string.IsNullOrEmpty(pKey))
						break;
				}
			}
			if (!string.IsNullOrEmpty(propertyKey))
			{
				propertyID = propertyKey;
			}

			// 連結描画対象は保存対象としない
			if (Chart.IsImageTypePropertyID(propertyID))
				return;

			string stateIdOfStaticText = "a";
			cell.StringFormat = StringConvert.JoinStringFormat(
				PrmName.get_TextLinks(index), ids, propertyID, stateIdOfStaticText, cell.Text);
		}

		/// <summary>
		/// Same as UpdateCellStringFormat, but run against the marker target entities of ents (key
		/// 0 only). When there are none, the cell is left unchanged.
		/// </summary>
		private void UpdateCellStringFormatForDrawingMarkerTarget(Database database, ChartCell cell, DbEntities ents,
			string ids, int index, string propertyID)
		{
			DbEntitiesDictionary markerEntitiesDic = Chart.GetMarkersTargetEntities(database, ents);
			if (markerEntitiesDic.Contains(0))
			{
				UpdateCellStringFormat(cell, markerEntitiesDic[0], ids, index, propertyID);
			}
		}

		/// <summary>
		/// Builds a sheet name not yet used in the workbook from the sheet of the last data link
		/// range, numbering it in parentheses. A base already ending in "(n)" with an integer n
		/// above 1 continues from n+1 on the part before the parenthesis, so "Sheet(3)" tries
		/// "Sheet(4)", "Sheet(5)" and so on. "Sheet" or "Sheet(1)" start at 2, giving "Sheet(2)" or
		/// "Sheet(1)(2)".
		/// </summary>
		private string GetDataLinkNewSheetName()
		{
			#region 新開始シート名の取得
			int index;
			DataLinkTargetCellRange dataLinkRanges = this.dataLinkSetting.ExcelSetting.CellRange;
			string baseName = dataLinkRanges.GetRange(dataLinkRanges.Count - 1).SheetName;
			string newBaseName = baseName;
			StringCollection findCndSheets = new StringCollection();
			// 既に指定シート名が使われているかどうかを調べる
			const string indexBegin = "(";
			const string indexEnd = ")";
			const int firstCndIndex = 2;
			int candidateIndex = firstCndIndex;
			if (workBook.Worksheets.Count > 0)
			{
				for (int i = 0; i < workBook.Worksheets.Count; i++)
				{
					if (!findCndSheets.Contains(workBook.Worksheets[i].Name))
						findCndSheets.Add(workBook.Worksheets[i].Name);
				}
			}
			// The closing parenthesis must be the last character. Content that is not a number,
			// such as "(a)", makes int.Parse throw; the exception is caught and the defaults are
			// kept.
			if (baseName.Contains(indexBegin) && (baseName.LastIndexOf(indexEnd) == (baseName.Length - 1)))
			{
				int head = baseName.LastIndexOf(indexBegin) + 1;
				int wc = baseName.Length - head - 1;
				if (head > 0 && wc > 0)
				{
					string beforeIndex = baseName.Substring(head, wc);
					try
					{
						int no = int.Parse(beforeIndex);
						if (no > 1)
						{
							candidateIndex = no + 1;
							newBaseName = baseName.Substring(0, head - 1);
						}
					}
					catch (Exception) { }
				}
			}

			// This name is returned unchecked when candidateIndex is already 1000 or more, e.g.
			// "Sheet(999)" yields "Sheet(999)(2)". If every number up to 999 is taken, the last
			// name tried, ending in (999), is returned.
			string sheetName = baseName + "(" + firstCndIndex + ")";
			index = candidateIndex;
			if (index < 1000)
			{
				for (; index < 1000; index++)
				{
					sheetName = newBaseName + "(" + index + ")";
					if (!findCndSheets.Contains(sheetName))
					{
						break;
					}
				}
			}
			#endregion

			return sheetName;
		}

		/// <returns>全ての分電盤範囲を登録できた場合はtrue</returns>
		private bool RegistElboardRowRange(Database database, int dataLinkCellRangeIndex, UInt32Collection boardIDCollection, int elBoardRangeRowCount, ref int startRow)
		{
			uint classificationID = this.elBoardClassificationID;
			ChartDataLinkElBoardsInfo info;
			int sumCount = 0;
			List<DataLinkElBoardRange> elBoardRangeList = Chart.GetElBoardRangeList(database, this.dataLinkSetting.ExcelSetting,
				classificationID, boardIDCollection, startRow, ref sumCount);
			int pasteSum = 0;
			foreach (DataLinkElBoardRange elBoardRange in elBoardRangeList)
			{
				int startIndex = pasteSum;
				int fromRow = elBoardRange.StartIndex;
				// Rows taken by this board: what remains of it after StartIndex, capped by the
				// space left. With capacity 10, a first board of 6 rows and a second of 8 (both
				// StartIndex 0) take 6 and then min(8, 4) = 4, which fills the range.
				int addCount = System.Math.Min(elBoardRange.RowCountWithEmptyRows - fromRow, elBoardRangeRowCount - pasteSum);
				pasteSum += addCount;
				sumCount += addCount;

				info = new ChartDataLinkElBoardsInfo();
				info.ParentMainLineID = elBoardRange.BoardItem.ParentMainLineID;
				info.CellRangeIndex = dataLinkCellRangeIndex;
				info.StartRow = startIndex;
				info.Rows = pasteSum - startIndex;
				// Only the first board of a call can be marked as continued, because startRow is
				// zeroed after each board that fits.
				info.Continue = (startRow != 0);

				if (this.elBoardsInfoList == null)
				{
					this.elBoardsInfoList = new List<ChartDataLinkElBoardsInfo>();
				}
				this.elBoardsInfoList.Add(info);

				// The range is full. startRow takes the running sumCount so that the next range
				// resumes the cut board, or 0 when the last board ended exactly at the range end.
				// In the example above the second board has only 4 of its 8 rows placed, so
				// startRow keeps sumCount.
				if (pasteSum >= elBoardRangeRowCount)
				{
					startRow = sumCount;
					if (addCount >= (elBoardRange.RowCountWithEmptyRows - fromRow))
					{
						startRow = 0;
					}
					return false;
				}
				startRow = 0;
			}
			return true;
		}

		/// <summary>
		/// 表示中のシートを含むデータリンク範囲のスコープ一覧を取得する。
		/// </summary>
		private List<ChartDataLinkCellRangeScope> GetCellRangeScopeList(DataLinkTargetCellRange dataLinkRanges, DataLinkKeyCategorize searchResults)
		{
			List<ChartDataLinkCellRangeScope> cellRangeScopeList = new List<ChartDataLinkCellRangeScope>();
			//
			int showSheetNameMaxCount = 0;

			int searchResultCellRangeIndexListCount = searchResults.Count;
			for (int i = 0; i < searchResultCellRangeIndexListCount; ++i)
			{
				List<int> cndCellRangeIndexList = searchResults.GetCellRangeIndexFromIndex(i);
				showSheetNameMaxCount = System.Math.Max(showSheetNameMaxCount, cndCellRangeIndexList.Count);
			}

			// No result has any candidate index, so there is nothing to scope.
			if (showSheetNameMaxCount == 0)
			{
				return cellRangeScopeList;
			}

			List<string>[] detectSheetNameActionMaxTable = new List<string>[showSheetNameMaxCount];
			for (int i = 0; i < showSheetNameMaxCount; ++i)
			{
				detectSheetNameActionMaxTable[i] = new List<string>();
			}

			// ユニーク数を集計する一覧表データを作成
			for (int i = 0; i < searchResultCellRangeIndexListCount; ++i)
			{
				List<int> cndSheetNameList = searchResults.GetCellRangeIndexFromIndex(i);
				int sheetNameCandidateCount = cndSheetNameList.Count;
				for (int j = 0; j < sheetNameCandidateCount; ++j)
				{
					string sheetName = dataLinkRanges.GetRange(cndSheetNameList[j]).SheetName;
					if (!detectSheetNameActionMaxTable[j].Contains(sheetName))
					{
						detectSheetNameActionMaxTable[j].Add(sheetName);
					}
				}
			}

			// 表示中のシート名を含む一覧を取得
			List<string> sheetNameListOnMxIndex = null;
			int detectSheetNameActionMaxTableLen = detectSheetNameActionMaxTable.Length;
			for (int i = 0; i < detectSheetNameActionMaxTableLen; ++i)
			{
				if (detectSheetNameActionMaxTable[i].Contains(this.displayWorkBookRange.SheetName))
				{
					sheetNameListOnMxIndex = detectSheetNameActionMaxTable[i];
					break;
				}
			}

			// 該当がない
			if (sheetNameListOnMxIndex == null)
			{
				return cellRangeScopeList;
			}

			List<string> usedSheetNameList = this.GetDataLinkUsedSheetNames();
			int sumCellRangeIndex = 0;
			foreach (string sheetName in usedSheetNameList)
			{
				int cndSheetNameCount = dataLinkRanges.GetRangeCount(sheetName);
				if (sheetNameListOnMxIndex.Contains(sheetName))
				{
					ChartDataLinkCellRangeScope scp = new ChartDataLinkCellRangeScope();
					scp.StartIndex = sumCellRangeIndex;
					scp.Count = cndSheetNameCount;
					cellRangeScopeList.Add(scp);

					// Stops once every sheet in the set has a scope.
					if (cellRangeScopeList.Count == sheetNameListOnMxIndex.Count)
					{
						break;
					}
				}
				sumCellRangeIndex += cndSheetNameCount;
			}
			return cellRangeScopeList;
		}

		/// <summary>
		/// True only when the cell at address carries an editable property and cellAddress is one
		/// of the cells reached from it in requestCount steps. Editable means a linked entity
		/// property, or an electric board property that the cell allows editing.
		/// </summary>
		private bool CanEditPropertyCell(Database database, string propertyID, DataLinkCellAddress address, ChartCellAddress cellAddress, bool isDirLeftRight)
		{
			ChartCell cell = this.GetCellByWorkBookAddress(address);

			if (cell != null)
			{
				#region 必須編集する属性判定

				if (Chart.IsEditablePropertyID(propertyID))
				{
					if (!cell.IsLinkedPropertyInEntity())
					{
						return false;
					}

				}
				else if (Chart.IsEditableElBoardPropertyID(propertyID))
				{
					if (!cell.CanEditElBoardManagement(database, propertyID))
					{
						return false;
					}
				}
				else
				{
					return false;
				}
				#endregion

				// Starting at the cell's own address, each step moves down rows when
				// isDirLeftRight is set and across columns otherwise. The step is the joined
				// cell's row or column count, or 1. E.g. start row 5, request count 3 and a joint
				// of 2 rows match rows 5, 7 and 9.
				ChartCellAddress checkAddress = cell.Address;
				string commonKey = Chart.GetDataLinkPropertyIDCommonKey(propertyID);
				int requestCount = this.dataLinkSetting.ExcelSetting.GetRequestCountExcelValues(commonKey);
				// A common key with no requested values still checks the starting cell.
				if (requestCount == 0)
				{
					requestCount = 1;
				}
				for (int i = 0; i < requestCount; i++)
				{
					if (ChartCellAddress.Equals(checkAddress, cellAddress))
					{
						return true;
					}
					ChartCellJoint joint = cell.Joint;
					if (isDirLeftRight)
					{
						checkAddress.RowIndex += (joint != null) ? joint.RowCount : 1;
					}
					else
					{
						checkAddress.ColumnIndex += (joint != null) ? joint.ColumnCount : 1;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Decides whether a cell in an electric board range holds an editable board item. The
		/// column offset from the range's left edge selects the ColumnTypeItems entry. Parent main
		/// line and combined system diagram items are refused, as are secondary items of those
		/// types; any other item is editable, including one whose type or secondary info is not
		/// found. Addresses outside every board range give false.
		/// </summary>
		private bool CanEditElboardManagementSecondaryInfo(Database database, DataLinkCellAddress workBookAddr)
		{
			//早期リターン
			{
				ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
				ElectricBoardTypeSettingTypeInfo typeInfo = null;
				DataLinkElBoardLink boardObj = this.dataLinkSetting.ExcelSetting.ElBoardLink;

				for (int rangeIndex = 0; rangeIndex < this.dataLinkSetting.ExcelSetting.CellRange.Count; ++rangeIndex)
				{
					DataLinkCellRange range = this.dataLinkSetting.ExcelSetting.GetElBoardRange(rangeIndex);
					if (range != null)
					{
						if (range.Contains(workBookAddr))
						{
							// 分電盤種類ごとの処理。
							int index = workBookAddr.Column - range.Column;
							// An offset outside ColumnTypeItems falls through to the next range
							// instead of returning.
							if (index >= 0 &&
								index < this.dataLinkSetting.ExcelSetting.ElBoardLink.ColumnTypeItems.Count)
							{
								DataLinkElBoardLinkItem eboardItem = boardObj.ColumnTypeItems[index];

								if (eboardItem.ParentMainLine)
								{
									return false;
								}
								if (eboardItem.CombinedSystemDiagram)
								{
									return false;
								}
								uint elBoardTypeItemId = eboardItem.ItemId;

								uint boardTypeID = boardObj.BoardTypeID;
								// 小分類
								if (database.ElectricBoardTypeSetting.TryGetTypeInfo(boardTypeID, ref typeInfo))
								{
									if (typeInfo.TryGetSecondaryItemInfo(elBoardTypeItemId, ref secondaryItemInfo))
									{
										if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.ParentMainLine)
										{
											return false;
										}
										if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CombinedSystemDiagramType)
										{
											return false;
										}
										if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CombinedSystemDiagram)
										{
											return false;
										}
									}
								}
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only DrawingMarker settings produce text; other types, or ents without any
		/// ISystemMarker, give an empty string. System marker IDs come first, without repeats.
		/// Then, if some attribute item is neither static text nor a "Marker." property and has a
		/// Widen setting, the marker target entities under key 0 are appended. E.g. markers 12 and
		/// 15 with target 40 give "12,15,40".
		/// </summary>
		private string GetMarkerLinkEntityIDText(Database database, DbEntities ents)
		{
			if (this.dataLinkSetting.Type != DataLinkSetting.TypeFlag.DrawingMarker)
			{
				return "";
			}

			UInt32Collection markerIDCollection = new UInt32Collection();
			foreach (DbEntity ent in ents)
			{
				if (ent is ISystemMarker)
				{
					if (!markerIDCollection.Contains(ent.ID))
						markerIDCollection.Add(ent.ID);
				}
			}
			if (markerIDCollection.Count == 0)
			{
				return "";
			}
			foreach (DataLinkAttrItem attrItem in dataLinkSetting.ExcelSetting.AttrItemList)
			{
				if (attrItem.IsValidStaticText)
				{
					continue;
				}
				if (attrItem.PropertyID.StartsWith("Marker."))
				{
					continue;
				}
				if (attrItem.Widen == null)
				{
					continue;
				}

				//エクセルの CELL項目１つに対し、一つの物が繋がってる前提
				DbEntitiesDictionary entitiesDic = Chart.GetMarkersTargetEntities(database, ents);
				if (entitiesDic.Contains(0))
				{
					markerIDCollection.AddRange(entitiesDic[0].GetIDs());
				}
				break;
			}
			return String.Join(",", markerIDCollection);
		}
		#endregion
	}
	#region ソート用クラス
	/// <summary>
	/// A symbol list cell entry. Deleted is set by the list's delete methods instead of removing
	/// the entry.
	/// </summary>
	public class SymbolListEditCellData
	{
		public ChartCellAddress Address;
		public Math.Point BaseCenterPoint;
		public DbEntities SymbolEntities;
		public bool Deleted;
	}

	/// <summary>
	/// シンボルリストのデータリスト
	/// </summary>
	public class SymbolListEditCellDataList : List<SymbolListEditCellData>
	{
		/// <summary>
		/// Makes room for a new row at rowIndex: every entry at or below it moves down one.
		/// </summary>
		public void InsertRow(int rowIndex)
		{
			foreach (SymbolListEditCellData item in this)
			{
				if (item.Address.RowIndex >= rowIndex)
				{
					item.Address.RowIndex++;
				}
			}
		}

		public void InsertColumn(int colIndex)
		{
			foreach (SymbolListEditCellData item in this)
			{
				if (item.Address.ColumnIndex >= colIndex)
				{
					item.Address.ColumnIndex++;
				}
			}
		}

		/// <summary>
		/// Entries on the deleted row stay in the list with Deleted set and keep their row index;
		/// entries below it move up one.
		/// </summary>
		public void DeleteRow(int rowIndex)
		{
			foreach (SymbolListEditCellData item in this)
			{
				if (item.Address.RowIndex == rowIndex)
				{
					item.Deleted = true;
				}
				else if (item.Address.RowIndex > rowIndex)
				{
					item.Address.RowIndex--;
				}
			}
		}

		public void DeleteColumn(int colIndex)
		{
			foreach (SymbolListEditCellData item in this)
			{
				if (item.Address.ColumnIndex == colIndex)
				{
					item.Deleted = true;
				}
				else if (item.Address.ColumnIndex > colIndex)
				{
					item.Address.ColumnIndex--;
				}
			}
		}

		/// <summary>
		/// Moves the row at fromRowIndex so it sits before the row that was at toRowIndex. A gap is
		/// opened at toRowIndex, both indices are adjusted for that insert, then the from row moves
		/// into the gap and its old slot is closed. From 2 to 5, old rows 2, 3, 4, 5 end at 4, 2,
		/// 3, 5; from 5 to 2, they end at 3, 4, 5, 2.
		/// </summary>
		public void MoveRow(int fromRowIndex, int toRowIndex)
		{
			if (fromRowIndex != toRowIndex)
			{
				//挿入
				InsertRow(toRowIndex);
				//フラグ修正
				if (toRowIndex > fromRowIndex) toRowIndex--;
				else fromRowIndex++;
				//削除
				foreach (SymbolListEditCellData item in this)
				{
					if (item.Address.RowIndex == fromRowIndex)
					{
						item.Address.RowIndex = toRowIndex;
					}
					else if (item.Address.RowIndex > fromRowIndex)
					{
						item.Address.RowIndex--;
					}
				}
			}
		}

		/// <summary>
		/// Column counterpart of MoveRow, with the same index adjustment.
		/// </summary>
		public void MoveColumn(int fromColIndex, int toColIndex)
		{
			if (fromColIndex != toColIndex)
			{
				//挿入
				InsertColumn(toColIndex);
				//フラグ修正
				if (toColIndex > fromColIndex) toColIndex--;
				else fromColIndex++;
				//削除
				foreach (SymbolListEditCellData item in this)
				{
					if (item.Address.ColumnIndex == fromColIndex)
					{
						item.Address.ColumnIndex = toColIndex;
					}
					else if (item.Address.ColumnIndex > fromColIndex)
					{
						item.Address.ColumnIndex--;
					}
				}
			}
		}
	}

	public class DataLinkCellData
	{
		public DataLinkCellAddress Address;
		public Math.Point Center;
	}

	public class DataLinkCellDataList : List<DataLinkCellData>
	{
		/// <summary>
		/// アドレスから検索する
		/// </summary>
		public DataLinkCellData Find(DataLinkCellAddress addr)
		{
			foreach (DataLinkCellData data in this)
			{
				if (data.Address == addr)
				{
					return data;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// 帳票 - DrawingMarkerのPIN文字を、
	/// 接続座標から配置図の位置と番号に応じてソートする
	/// </summary>
	public partial class DrawingMarkerPinSorter : IComparer<MarkerPinPropertyItem>
	{
		/// <summary>
		/// Corner the pin order starts from; drives UpperSide and LeftSide.
		/// </summary>
		public DataLinkDrawingMarkerOrder.PinOrder PinPosOrder;
		public bool IsPinVertical;
		/// <summary>
		/// 上側から並べるか: the pin order starts at the top (LeftTop, RightTop).
		/// </summary>
		public bool UpperSide
		{
			get { return this.PinPosOrder == DataLinkDrawingMarkerOrder.PinOrder.LeftTop || this.PinPosOrder == DataLinkDrawingMarkerOrder.PinOrder.RightTop; }
		}
		/// <summary>
		/// 左側から並べるか: the pin order starts at the left (LeftTop, LeftBottom).
		/// </summary>
		public bool LeftSide
		{
			get { return this.PinPosOrder == DataLinkDrawingMarkerOrder.PinOrder.LeftTop || this.PinPosOrder == DataLinkDrawingMarkerOrder.PinOrder.LeftBottom; }
		}
		/// <summary>
		/// FlowTopToBottom or FlowBottomToTop holds exactly when IsPinVertical is false, so Compare
		/// then orders by Y first. With IsPinVertical set, it orders by X first.
		/// </summary>
		public bool FlowTopToBottom
		{
			// 縦配線用
			get { return this.UpperSide && !this.IsPinVertical; }
		}
		public bool FlowBottomToTop
		{
			// 縦配線用
			get { return (!this.UpperSide && !this.IsPinVertical); }
		}

		/// <summary>
		/// Pins with a parsable point sort before those without, and two pins without points
		/// compare equal.
		/// </summary>
		public virtual int Compare(MarkerPinPropertyItem itemA, MarkerPinPropertyItem itemB)
		{
			bool res;
			Math.Point pointA = new Math.Point();
			res = itemA.TryParsePoint(ref pointA);
			Math.Point pointB = new Math.Point();
			if (res != itemB.TryParsePoint(ref pointB))
			{
				int result = -1;
				if (!res)
				{
					result = -result;
				}
				return result;
			}

			if (res)
			{
				if (this.FlowTopToBottom || this.FlowBottomToTop)
				{
					return CompareYtoX(pointA, pointB);
				}
				return CompareXtoY(pointA, pointB);
			}

			return 0;
		}

		/// <summary>
		/// 縦方向の時の判定。Y座標を優先し、次にX座標で比較する。
		/// </summary>
		/// <returns></returns>
		private int CompareYtoX(Math.Point pointA, Math.Point pointB)
		{
			if (Calc.IsNearValue(pointA.Y, pointB.Y))
			{
				// Yが同じ場合はXで判定
				if (Calc.IsNearValue(pointA.X, pointB.X))
				{
					// 子機と同じ座標に挿入
					return CompareHeightOrder(pointA, pointB);
				}
				int sign = 1;
				if (!this.LeftSide)
				{
					sign = -sign;
				}
				return this.CompareDouble(pointA.X, pointB.X) * sign;
			}
			// Differing Y: with UpperSide the larger Y comes first, otherwise the smaller. Equal Y
			// falls back to X, ascending when LeftSide and descending otherwise.
			int sign2 = -1;
			if (!this.UpperSide)
			{
				sign2 = -sign2;
			}
			return this.CompareDouble(pointA.Y, pointB.Y) * sign2;
		}

		/// <summary>
		/// 横方向の時の判定。X座標を優先し、次にY座標で比較する。
		/// </summary>
		private int CompareXtoY(Math.Point pointA, Math.Point pointB)
		{
			// Same rules as CompareYtoX with the axis priority swapped: X is ascending when
			// LeftSide, and on equal X the larger Y comes first when UpperSide.
			if (Calc.IsNearValue(pointA.X, pointB.X))
			{
				// Xが同じ場合はYで判定
				if (Calc.IsNearValue(pointA.Y, pointB.Y))
				{
					// 子機と同じ座標に挿入
					return CompareHeightOrder(pointA, pointB);
				}
				int sign = -1;
				if (!this.UpperSide)
				{
					sign = -sign;
				}
				return this.CompareDouble(pointA.Y, pointB.Y) * sign;
			}
			// 縦並びの左右判定
			int sign2 = 1;
			if (!this.LeftSide)
			{
				sign2 = -sign2;
			}
			return this.CompareDouble(pointA.X, pointB.X) * sign2;
		}

		// 子機と親機の上下
		private int CompareHeightOrder(Math.Point pointA, Math.Point pointB)
		{
			// Points at the same X and Y sort by Z ascending, and equal Z compares equal.
			if (Calc.IsNearValue(pointA.Z, pointB.Z))
			{
				// 子機と同じ座標に挿入
				return 0;
			}
			int order = 1;
			if (pointB.Z > pointA.Z)
			{
				order = -order;
			}
			return order;
		}

		/// <summary>
		/// Values within Calc.IsNearValue's tolerance count as equal; otherwise the sign of a minus
		/// b is returned.
		/// </summary>
		private int CompareDouble(double a, double b)
		{
			if (Calc.IsNearValue(a, b))
			{
				return 0;
			}
			if (a >= b)
			{
				return 1;
			}
			return -1;
		}
	}
	#endregion
}
