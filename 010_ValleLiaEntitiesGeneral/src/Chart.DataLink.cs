/*
 * Static helpers let Chart link drawing entities, electric board management tables and drawing
 * markers to Excel sheets read through SpreadsheetGear. Key entities are first resolved into
 * database entities plus a set of board IDs. The board IDs pick the board items whose row blocks
 * are laid out from a start row. Marker comments, pin data and target properties are not written
 * to sheets directly. They are gathered into a caller-supplied DataLinkMarkerValueDictionary keyed
 * by cell address, where repeated calls add only distinct values. The write position advances by
 * the size of each merged cell.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using ValleLia.Databases;
using ValleLia.Tools;
using SSG = SpreadsheetGear;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 各エンティティを Excel で表計算できる機能を提供します。
	/// </summary>
	public partial class Chart : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyOnAxis, IDeleteRange, IModifyRectangleVertex, ICopyToClipboard, IChart
	{
		#region ChartEntity

		#region データリンク用

		/// <summary>
		/// Keys of type DataLinkKeyBoapelreBexID do not resolve to entities; they only add their
		/// BoardID to boardIDCollection. The other keys are looked up with FindEntity, and keys
		/// that are not found are dropped. ids receives the comma-joined IDs of found entities
		/// whose ExternalID is 0; for example, IDs 5 and 9 give "5,9". When entIDs is null, ids
		/// keeps whatever the caller passed in.
		/// </summary>
		public static DbEntitiesDictionary GetEntitiesByDataLinkKeyEntities(Database database, DataLinkExcelSetting excelSetting, List<DataLinkKeyEntity> entIDs, ref UInt32Collection boardIDCollection, ref string ids)
		{
			DbEntity ent;
			DataLinkKeyEntity buf;
			DataLinkKeyBoapelreBexID selBrd;
			string type = null;
			// Left null unless a board key is seen, so a caller can tell "no board keys" from an
			// empty set.
			boardIDCollection = null;
			DbEntitiesDictionary list = new DbEntitiesDictionary();
			if (entIDs != null)
			{
				List<string> idList = new List<string>();
				foreach (DataLinkKeyEntity o in entIDs)
				{
					buf = o;
					selBrd = buf as DataLinkKeyBoapelreBexID;
					if (selBrd != null)
					{
						// The collection is created only on first use, and the Contains check
						// keeps each board ID once.
						if (boardIDCollection == null) boardIDCollection = new UInt32Collection();
						if (!boardIDCollection.Contains(selBrd.BoardID))
						{
							boardIDCollection.Add(selBrd.BoardID);
						}
						continue;
					}
					ent = database.FindEntity(buf.ExternalID, buf.ID);
					if (ent != null)
					{
						//配管幹線
						if (excelSetting.ElBoardLink != null && ent.GetPropertyState("ElParentBoard.ConnectMainLine") != DbEntity.PropertyState.None)
						{
							// Reset before each read, since GetParameter fills a ref argument and
							// a value from an earlier entity must not leak through.
							type = "";
							ent.GetParameter("ConnectMainLine", ref type);
							if (!string.IsNullOrEmpty(type) && type.ToLower() == "false")
							{
								continue;
							}
						}

						list.Add(ent.ExternalID, ent);
						if (buf.ExternalID == 0)
						{
							idList.Add(buf.ID.ToString());
						}
					}
				}
				ids = string.Join(",", idList);
			}
			return list;
		}


		/// <summary>
		/// 分電盤管理情報から指定分類の指定した物を返す
		/// </summary>
		/// <param name="database"></param>
		/// <param name="boardClassificationID"></param>
		/// <param name="boardIDCollection"></param>
		/// <returns></returns>
		public static List<ElectricBoardManagementInfoBoardItem> GetOutputBoardItem(Database database, uint boardClassificationID, UInt32Collection boardIDCollection)
		{
			// 指定IDの物だけ集計
			OrderedDictionary dic = new OrderedDictionary();
			// Board items of the classification are filtered by boardIDCollection, which must not
			// be null. They are grouped by (classification ID, name) in first-seen order. Only the
			// last group is returned; for example, A named X, B named Y and C named X give groups
			// X:[A,C] and Y:[B], and the method returns [B].
			foreach (ElectricBoardManagementInfoBoardItem item in database.ElectricBoardManagementInfo.get_BoardItems(boardClassificationID))
			{
				if (boardIDCollection.Contains(item.ID))
				{
					// Tuple compares by value, so items with the same classification and name fall
					// into one OrderedDictionary entry.
					Tuple<uint, string> pt = new Tuple<uint, string>(item.BoardClassificationID, item.Name);
					if (!dic.Contains(pt))
					{
						dic.Add(pt, new List<ElectricBoardManagementInfoBoardItem>());
					}
					((List<ElectricBoardManagementInfoBoardItem>)dic[pt]).Add(item);
				}
			}

			int i = dic.Count;
			// Null means no item matched the board IDs, and GetElBoardRangeList passes this
			// through as null.
			if (i <= 0) return null;

			return (List<ElectricBoardManagementInfoBoardItem>)dic[i - 1];
		}

		/// <summary>
		/// 分電盤管理情報から取得出来る行数を返す(配管幹線除く)
		/// </summary>
		/// <param name="excelSetting"></param>
		/// <param name="boardItem"></param>
		/// <returns></returns>
		public static int GetRequestDataLinkBoardRowsWithSum(DataLinkExcelSetting excelSetting, ElectricBoardManagementInfoBoardItem boardItem, ref int rowOffsetForSum)
		{
			// rowOffsetForSum is the index of the sum row inside the board's block, or -1 when
			// sums are off. For example, 10 table rows with SumBrankRowCount 2 give 10+2+1 = 13
			// rows and offset 12. ElBoardLink must be non-null.
			rowOffsetForSum = -1;
			int rowCount = boardItem.BoardManagementSecondaryTable.Rows.Count;
			if (excelSetting.ElBoardLink.Sum)
			{
				rowCount += excelSetting.ElBoardLink.SumBrankRowCount + 1;
				rowOffsetForSum = rowCount - 1;
			}
			return rowCount;
		}

		/// <summary>
		/// 各分電盤情報に対する起点行と行数を返す
		/// </summary>
		/// <param name="database"></param>
		/// <param name="excelSetting"></param>
		/// <param name="boardClassificationID"></param>
		/// <param name="boardIDCollection"></param>
		/// <param name="startRow"></param>
		/// <returns></returns>
		public static List<DataLinkElBoardRange> GetElBoardRangeList(Database database, DataLinkExcelSetting excelSetting, uint boardClassificationID, UInt32Collection boardIDCollection, int startRow, ref int doneBoardRowCount)
		{
			// 指定IDの物だけ集計
			List<ElectricBoardManagementInfoBoardItem> items = GetOutputBoardItem(database, boardClassificationID, boardIDCollection);
			if (items == null) return null;

			// With a parent main-line column, each block includes blank and sum rows. cnt counts
			// down from Count-1, so every board except the last also gets MainLineBrankRowCount
			// separator rows. Without that column, a block is just the secondary table's rows, and
			// cnt is never read.
			bool isConvertMarkerUnitNumber = excelSetting.ElBoardLink.IsDefinedParentMainLineColumn();

			// doneBoardRowCount adds up the rows of blocks that end before startRow, so a caller
			// can resume output part way through the boards.
			doneBoardRowCount = 0;
			int cnt;
			if (isConvertMarkerUnitNumber)
			{
				cnt = items.Count - 1;
			}
			else
			{
				cnt = 1;
			}
			List<DataLinkElBoardRange> rangeList = new List<DataLinkElBoardRange>();
			DataLinkElBoardRange sumRange = null;
			foreach (ElectricBoardManagementInfoBoardItem brd in items)
			{
				int rowCount;
				int rowOffsetForSum = -1;
				if (isConvertMarkerUnitNumber)
				{
					rowCount = GetRequestDataLinkBoardRowsWithSum(excelSetting, brd, ref rowOffsetForSum);
					if (cnt > 0)
					{
						rowCount += excelSetting.ElBoardLink.MainLineBrankRowCount;
					}
				}
				else
				{
					rowCount = brd.BoardManagementSecondaryTable.Rows.Count;
				}
				int NowLastRow = doneBoardRowCount + rowCount;
				// A block that ends before startRow is skipped. sumRange remembers the most recent
				// skipped board in case nothing else remains to output.
				if (NowLastRow < startRow)
				{
					doneBoardRowCount = NowLastRow;
					if (sumRange == null)
					{
						sumRange = new DataLinkElBoardRange();
					}
					sumRange.BoardItem = brd;
					sumRange.RowCountWithEmptyRows = rowCount;
					sumRange.RowOffsetForSum = rowOffsetForSum;
					sumRange.StartIndex = startRow;
				}
				else
				{
					DataLinkElBoardRange range = new DataLinkElBoardRange();
					range.BoardItem = brd;
					range.RowCountWithEmptyRows = rowCount;
					range.RowOffsetForSum = rowOffsetForSum;
					// Only the first kept range gets an offset into its own block. For example,
					// blocks of 13 and 13 rows with startRow 20 skip the first block (done=13);
					// the second gets StartIndex 7 and done becomes 20. Later ranges start at
					// index 0.
					if (rangeList.Count == 0)
					{
						// 開始
						int df = startRow - doneBoardRowCount;
						range.StartIndex = df;
						doneBoardRowCount += df;
					}
					else
					{
						range.StartIndex = 0;
					}
					rangeList.Add(range);
				}
				cnt--;
			}

			// When every block ended before startRow and sums are on, the last skipped board is
			// still returned so its sum can be output. Its StartIndex holds startRow itself, not
			// an offset.
			if (sumRange != null && excelSetting.ElBoardLink.Sum && rangeList.Count <= 0)
			{
				// 最終行が合計で足りない
				rangeList.Add(sumRange);
			}

			// In the plain layout no block includes sum rows. Here only the final range is
			// re-measured with blank and sum rows, so the total appears once, after the last
			// board.
			if (rangeList.Count > 0 && !isConvertMarkerUnitNumber && excelSetting.ElBoardLink.Sum)
			{
				//配管幹線出力なしの場合、合計行を再計算
				DataLinkElBoardRange lastRange = rangeList[rangeList.Count - 1];
				int rowOffsetForSum = -1;
				lastRange.RowCountWithEmptyRows = GetRequestDataLinkBoardRowsWithSum(excelSetting, lastRange.BoardItem, ref rowOffsetForSum);
				lastRange.RowOffsetForSum = rowOffsetForSum;
			}

			return rangeList;
		}

		/// <summary>
		/// Excelセルの幅を取得
		/// </summary>
		/// <param name="worksheet"></param>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <returns></returns>
		public static int GetExcelSheetCellWidth(SSG.IWorksheet worksheet, int row, int col)
		{
			int cellWidth;
			try
			{
				// The merge area's column count is the step callers use to move to the next cell
				// to the right. Any exception from SpreadsheetGear falls back to a step of 1.
				cellWidth = worksheet.Cells[row, col].MergeArea.ColumnCount;
			}
			catch (System.Exception)
			{
				return 1;
			}
			return cellWidth;
		}

		/// <summary>
		/// Excelセルの高さを取得
		/// </summary>
		/// <param name="worksheet"></param>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <returns></returns>
		public static int GetExcelSheetCellHeight(SSG.IWorksheet worksheet, int row, int col)
		{
			int cellHeight;
			try
			{
				// Same as the width helper but counts rows; callers use it as the step to the next
				// cell downward.
				cellHeight = worksheet.Cells[row, col].MergeArea.RowCount;
			}
			catch (System.Exception)
			{
				return 1;
			}
			return cellHeight;
		}

		/// <summary>
		/// 結合セルを考慮して必要な行数を取得
		/// </summary>
		/// <param name="cellRange"></param>
		/// <param name="rowCount"></param>
		/// <returns></returns>
		public int GetRowCountForMergeCell(DataLinkCellRange cellRange, int rowCount)
		{
			// Delegates to the static overload using the chart form's workbook. GC.KeepAlive keeps
			// this Chart reachable until the call has returned.
			int mergedRowCount = GetRowCountForMergeCell(chartForm.WorkBook, cellRange, rowCount);
			GC.KeepAlive(this);
			return mergedRowCount;
		}

		/// <summary>
		/// 結合セルを考慮して必要な行数を取得
		/// </summary>
		/// <param name="workBook"></param>
		/// <param name="cellRange"></param>
		/// <param name="rowCount"></param>
		/// <returns></returns>
		public static int GetRowCountForMergeCell(SSG.IWorkbook workBook, DataLinkCellRange cellRange, int rowCount)
		{
			// Walks down from the range's top-left cell across rowCount sheet rows, stepping by
			// each merged height, and counts the steps. For example, rowCount 6 with cells merged
			// in pairs visits rows 0, 2 and 4 and returns 3. An unknown sheet name returns
			// rowCount unchanged.
			SSG.IWorksheet worksheet = workBook.Worksheets[cellRange.SheetName];
			if (worksheet != null)
			{
				int rowIndex0 = cellRange.LeftTopCell.Row;
				int rowIndex1 = cellRange.LeftTopCell.Row + rowCount;
				int colIndex = cellRange.LeftTopCell.Column;
				int retRowCount = 0;
				while (rowIndex0 < rowIndex1)
				{
					rowIndex0 += GetExcelSheetCellHeight(worksheet, rowIndex0, colIndex);
					retRowCount++;
				}
				return retRowCount;
			}
			return rowCount;
		}

		/// <summary>
		/// 居室のみ、指定した階のみの居室名を取得
		/// </summary>
		/// <param name="database"></param>
		/// <param name="setting"></param>
		/// <param name="searchResults"></param>
		/// <returns></returns>
		public static DataLinkFloorRooms GetAllRoomsOfFloors(Database database, DataLinkSetting setting, DataLinkKeyCategorize searchResults)
		{
			//条件検索に必要な情報が何も定義されていない場合は、何もしない
			if (!setting.ExcelSetting.IsDefinedRefineKeys()) return null;

			// For each keyword category, entities are resolved and the room zone name of each
			// zone-enabled entity is collected. With floors in use, names go under BaseFloor,
			// falling back to BaseFloorName, and otherwise into the ungrouped list. The result is
			// then sorted by floor order and the room zone category.
			bool isUseFloor = setting.ExcelSetting.IsUseFloor;
			DataLinkFloorRooms floorRooms = new DataLinkFloorRooms();
			string romDefName = null;
			UInt32Collection boardIDCollection = null;
			string ids = null;
			foreach (DataLinkKeyCategory categories in searchResults.DataLinkKeyWord)
			{
				List<string> keys = categories.KeyCategories;
				List<DataLinkKeyEntity> entIDs = searchResults[keys];
				// Both ref outputs are reset for each category. The board IDs are not used by this
				// method.
				ids = "";
				boardIDCollection = null;
				DbEntitiesDictionary list = GetEntitiesByDataLinkKeyEntities(database, setting.ExcelSetting, entIDs, ref boardIDCollection, ref ids);
				foreach (uint extID in list.Keys)
				{
					foreach (DbEntity de in list[extID])
					{
						Entity ent = de as Entity;
						if (ent != null && ent.EnableZoneProperty)
						{
							//居室名
							romDefName = "";
							if (ent.GetParameter("DependZoneProperty_" + "___ROOM___", ref romDefName))
							{
								if (isUseFloor)
								{
									string floor = "";
									// Short-circuit order means BaseFloorName is read only when
									// BaseFloor is not available.
									if (!ent.GetParameter("BaseFloor", ref floor) && !ent.GetParameter("BaseFloorName", ref floor))
									{
										floorRooms.Add(romDefName);
									}
									else
									{
										floorRooms.Add(floor, romDefName);
									}
								}
								else
								{
									floorRooms.Add(romDefName);
								}
							}
						}
					}
				}
			}

			//並べ替え
			//階名を取得
			bool isPmr = setting.RebroSearch.Target.IsExternal;
			List<string> floorNames;
			if (isUseFloor)
			{
				// The external-target flag chooses which floor list and zone setting the document
				// returns; floor names are fetched only when rooms are grouped by floor.
				floorNames = ((ValleLia.Drawing.Document)database.Document).GetFloorNames(isPmr, 0);
			}
			else
			{
				floorNames = null;
			}
			ZoneCategory room = ((ValleLia.Drawing.Document)database.Document).GetZoneSetting(isPmr, 0)["___ROOM___"];
			floorRooms.Sort(floorNames, room);
			return floorRooms;
		}

		#region キーが編集可能かを判定
		/// <summary>
		/// キーが編集可能かを判定
		/// </summary>
		/// <param name="propertyID"></param>
		/// <returns></returns>
		public static bool IsEditablePropertyID(string propertyID)
		{
			// Editable keys are a fixed set of exact IDs and prefixes, and any other ID returns
			// false. A null propertyID passes the equality tests and then throws at the first
			// StartsWith call.
			if (propertyID == "Calculation.AirVolume"
				|| propertyID == "Calculation.FlowVolume"
				|| propertyID.StartsWith("HyperLink.")
				|| propertyID.StartsWith("Custom.")
				|| propertyID.StartsWith("Parts.")
				|| propertyID.StartsWith("PartsStemValue.")
				|| propertyID.StartsWith("PartsStemItem.")
				|| propertyID == "BeamNumber.BeamNumberCode"
				|| propertyID == "BeamNumber.BeamNumberSubCode"
				|| propertyID.StartsWith("Parametric.")
				|| propertyID.StartsWith("LightDistributionData.")
				|| propertyID == "Aggregate.AggregateGroupKeyName"
				|| propertyID == "Aggregate.NonAggregate"
				|| propertyID == "Aggregate.AggregateGroup1"
				|| propertyID == "Aggregate.AggregateGroup2"
				|| propertyID == "Aggregate.AggregateGroup3"
				|| propertyID.StartsWith("ElParentBoard.") //配管幹線
				|| propertyID == "ElWire.ArticleMarkInfoID" //導体
				|| propertyID == "ElWire.ConstructDivisionID" //施工区分
				|| propertyID.StartsWith("ElAppliances.") //SSXML
				)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 分電盤管理情報の行で編集可能なキーかを判定
		/// </summary>
		/// <param name="propertyID"></param>
		/// <returns></returns>
		public static bool IsEditableElBoardPropertyID(string propertyID)
		{
			string title = null;
			// Only IDs under ElBoardManagementPrimaryTable can be editable. They qualify either by
			// having a primary-table item title or by being one of the three parent power-supply
			// keys.
			if (propertyID.StartsWith("ElBoardManagementPrimaryTable."))
			{
				title = null;
				if (ElectricBoardManagementInfo.TryGetPrimaryTableItemTitle(propertyID, ref title))
				{
					return true;
				}
				else if (propertyID == "ElBoardManagementPrimaryTable.ElParentPowerSupplyType"
					|| propertyID == "ElBoardManagementPrimaryTable.ElParentPhase"
					|| propertyID == "ElBoardManagementPrimaryTable.ElParentVoltage")
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region 図面マーカー
		/// <summary>
		/// 図面マーカーコメント作成内容毎
		/// </summary>
		/// <param name="workBook"></param>
		/// <param name="markerOrder"></param>
		/// <param name="marker"></param>
		/// <param name="comments"></param>
		/// <param name="addr0"></param>
		/// <param name="cells"></param>
		public static void SetExcelValueForMarkerComments(SSG.IWorkbook workBook, DataLinkDrawingMarkerOrder markerOrder, ISystemMarker marker, DataLinkMarkerComments comments, DataLinkCellAddress addr0, DataLinkMarkerValueDictionary cells)
		{
			object value;
			MarkerComment comment;
			DataLinkCellAddress addr;
			DataLinkCellAddress commentAddr;
			DataLinkMarkerAddr markerAddr;
			string strValue;
			string masterName = "MarkerConditionTypes";

			//列挙型と表示文字が不一致のため、こちらを使用
			ValueList cT = Application.ValueLists[masterName];

			//並べ替えて出力数件に絞る
			MarkerCommentList cmnts = marker.Comments.Clone();
			cmnts.SortByDate(markerOrder.IsCommentByLatest);
			commentAddr = addr0.Clone();
			// Output stops at the smaller of the configured count and the number of comments.
			int cnt = System.Math.Min(comments.OutputCount, cmnts.Count);
			// With IsDirLeftRight, a comment's items go down rows and each further comment moves
			// one cell right; otherwise items go across and comments move down. For example, two
			// comments with Author and Text starting at B2 on unmerged cells fill B2 and B3, then
			// C2 and C3.
			for (int j = 0; j < cnt; j++)
			{
				//１件毎
				addr = commentAddr.Clone();
				comment = cmnts[j];
				foreach (DataLinkMarkerComments.Item item in comments.ItemList)
				{
					//項目毎
					switch (item)
					{
						case DataLinkMarkerComments.Item.Condition:
							//和名称に変換
							if (cT != null && cT.ContainsValue(comment.Condition.ToString()))
							{
								value = cT.get_NameOfValue(comment.Condition.ToString());
							}
							else
							{
								value = comment.EnumToDisplayText();
							}
							break;
						case DataLinkMarkerComments.Item.Author:
							value = comment.Author;
							break;
						case DataLinkMarkerComments.Item.DateTime:
							value = comment.DateTime;
							break;
						case DataLinkMarkerComments.Item.Guid:
							value = comment.Guid;
							break;
						case DataLinkMarkerComments.Item.CommentText:
							value = comment.CommentText;
							break;
						default:
							value = "";
							break;
					}

					//Value設定
					markerAddr = new DataLinkMarkerAddr { Item = item }; markerAddr.Copy(addr);
					if (!cells.ContainsKey(markerAddr))
					{
						cells[markerAddr] = new DataLinkMarkerValue();
					}
					// DateTime values are stored in their own list and all other values as
					// strings. Both lists skip duplicates, so several markers sharing a cell
					// collect only distinct values.
					if (value is DateTime)
					{
						DateTime dateValue = (DateTime)value;
						if (!cells[markerAddr].DateTimeList.Contains(dateValue))
						{
							cells[markerAddr].DateTimeList.Add(dateValue);
						}
					}
					else
					{
						//セルへ
						if (value != null)
						{
							strValue = value.ToString();
						}
						else
						{
							strValue = "";
						}
						if (!cells[markerAddr].ValueList.Contains(strValue))
						{
							cells[markerAddr].ValueList.Add(strValue);
						}
					}
					if (comments.IsDirLeftRight)
					{
						// Merged sizes are measured on the workbook's active worksheet.
						addr.Row += GetExcelSheetCellHeight(workBook.ActiveWorksheet, addr.Row, addr.Column);
					}
					else
					{
						addr.Column += GetExcelSheetCellWidth(workBook.ActiveWorksheet, addr.Row, addr.Column);
					}
				}
				if (comments.IsDirLeftRight)
				{
					commentAddr.Column += GetExcelSheetCellWidth(workBook.ActiveWorksheet, commentAddr.Row, commentAddr.Column);
				}
				else
				{
					commentAddr.Row += GetExcelSheetCellHeight(workBook.ActiveWorksheet, commentAddr.Row, commentAddr.Column);
				}
			}
		}

		/// <summary>
		/// 図面マーカーピン情報
		/// </summary>
		/// <param name="database"></param>
		/// <param name="workBook"></param>
		/// <param name="markerOrder"></param>
		/// <param name="marker"></param>
		/// <param name="propertyID"></param>
		/// <param name="widen"></param>
		/// <param name="addr0"></param>
		/// <param name="cells"></param>
		public static void SetExcelValueForMarkerPinInfo(Database database, SSG.IWorkbook workBook, DataLinkDrawingMarkerOrder markerOrder, ISystemMarker marker, string propertyID, DataLinkWidenAttrItem widen, DataLinkCellAddress addr0, DataLinkMarkerValueDictionary cells)
		{
			string value;
			uint markerID = ((DbEntity)marker).ID;
			// Pins are sorted only when a pin order is set; otherwise the document's order is
			// kept.
			List<MarkerPinPropertyItem> items = ((ValleLia.Drawing.Document)database.Document).GetMarkerPinPropertyItems(markerID);
			if (markerOrder.PinPosOrder != DataLinkDrawingMarkerOrder.PinOrder.Unspecified)
			{
				DrawingMarkerPinSorter sorter = new DrawingMarkerPinSorter();
				sorter.PinPosOrder = markerOrder.PinPosOrder;
				sorter.IsPinVertical = markerOrder.IsPinVertical;
				items.Sort(sorter);
			}

			DataLinkCellAddress addr = addr0.Clone();
			int out_cnt = widen.CellCount;
			// At most widen.CellCount pins are written, stepping right when IsColumn is set and
			// down otherwise.
			int cnt = System.Math.Min(items.Count, out_cnt);
			for (int i = 0; i < cnt; i++)
			{
				MarkerPinPropertyItem item = items[i];
				if (propertyID == "Marker.PinPosition")
				{
					value = item.BasePoint;
				}
				else if (propertyID == "Marker.PinFloor")
				{
					value = item.BaseFloor;
				}
				else if (propertyID == "Marker.PinHeight")
				{
					value = item.Height;
				}
				else
				{
					// Any property ID other than the three pin IDs breaks on the first pin, so
					// nothing is written.
					break;
				}

				DataLinkCellAddress addr2 = addr.Clone();
				if (!cells.ContainsKey(addr2))
				{
					cells[addr2] = new DataLinkMarkerValue();
				}
				//セルへ
				string strValue;
				if (value != null)
				{
					strValue = value.ToString();
				}
				else
				{
					strValue = "";
				}
				if (!cells[addr2].ValueList.Contains(strValue))
				{
					cells[addr2].ValueList.Add(strValue);
				}
				if (widen.IsColumn)
				{
					addr.Column += GetExcelSheetCellWidth(workBook.ActiveWorksheet, addr.Row, addr.Column);
				}
				else
				{
					addr.Row += GetExcelSheetCellHeight(workBook.ActiveWorksheet, addr.Row, addr.Column);
				}
			}
			return;
		}


		/// <summary>
		/// 指定属性値を列挙して大きく出力
		/// ・図面マーカーに紐付く属性を使用する前提
		/// </summary>
		/// <param name="database"></param>
		/// <param name="workBook"></param>
		/// <param name="excelSetting"></param>
		/// <param name="markerOrder"></param>
		/// <param name="marker"></param>
		/// <param name="propertyID"></param>
		/// <param name="widen"></param>
		/// <param name="addr0"></param>
		/// <param name="cells"></param>
		public static void SetExcelValueForMarkerTarget(Database database, SSG.IWorkbook workBook, DataLinkExcelSetting excelSetting, DataLinkDrawingMarkerOrder markerOrder, ISystemMarker marker, string propertyID, DataLinkWidenAttrItem widen, DataLinkCellAddress addr0, DataLinkMarkerValueDictionary cells)
		{
			string[] values = null;
			// GetSameIDs gives property IDs treated as equivalent to propertyID; when it returns
			// null, nothing is written.
			Tools.StringCollection sids = ValleLia.Application.PropertyInfos.GetSameIDs(propertyID);
			if (sids != null)
			{
				string restrictItemID = null;
				// The first equivalent ID that has requested Excel values becomes the key for
				// value mapping; with none, raw property text is written.
				foreach (string sid in sids)
				{
					if (excelSetting.GetRequestCountExcelValues(sid) >= 1)
					{
						restrictItemID = sid;
						break;
					}
				}

				//リンクしている図面マーカー以外の単独ターゲットを取得
				DbEntity ent = (DbEntity)marker;
				DbEntities ets = new DbEntities();
				ets.Add(ent);
				DbEntitiesDictionary enties = GetMarkersTargetEntities(database, ets);

				EntityKeyDictionary<StringCollection> dictionary = new EntityKeyDictionary<StringCollection>();
				DbEntityList entList = new DbEntityList();
				foreach (uint extID in enties.Keys)
				{
					foreach (DbEntity entity in enties[extID])
					{
						// Each target's property ID list is cached by (external ID, ID). The
						// sorter reads it, and so does the value loop below.
						dictionary[extID, entity.ID] = entity.GetPropertyIDs();
						entList.Add(entity);
					}
				}

				DrawingMarkerTargetSorter sorter = new DrawingMarkerTargetSorter();
				sorter.PropertyIDsDict = dictionary;
				// Targets are ordered either by the configured category and property, or by the
				// order in which the document lists the marker's linked entities.
				if (markerOrder.IsEntityOrderByProperty)
				{
					sorter.SameIDs = ValleLia.Application.PropertyInfos.GetIDs(markerOrder.Category, markerOrder.PropertyName);
				}
				else
				{
					sorter.Keys = ((ValleLia.Drawing.Document)database.Document).GetMarkerLinkedEntities(ent.ID, false, true);
				}

				entList.Sort(sorter);
				DataLinkCellAddress addr = addr0.Clone();
				int out_cnt = widen.CellCount;
				int cnt = System.Math.Min(entList.Count, out_cnt);
				for (int i = 0; i < cnt; i++)
				{
					ent = entList[i];
					string vals1 = "";
					// The first equivalent ID the entity actually has supplies the text. A
					// successful mapping replaces it with the first mapped value; a failed mapping
					// keeps the raw text, and an entity with none of the IDs writes an empty
					// string.
					foreach (string ref_sid in sids)
					{
						//補助情報を持っていれば取得
						if (dictionary[ent.ExternalID, ent.ID].Contains(ref_sid))
						{
							vals1 = ent.GetPropertyText(ref_sid);

							//値マッピング
							if (string.IsNullOrEmpty(restrictItemID)) break;

							//取得できなかったら何もしない
							values = null;
							if (!excelSetting.TryGetValuesForExcel(restrictItemID, vals1, ref values)) break;

							vals1 = values[0];
							break;
						}
					}

					DataLinkCellAddress addr2 = addr.Clone();
					if (!cells.ContainsKey(addr2))
					{
						cells[addr2] = new DataLinkMarkerValue();
					}
					//セルへ
					string vals;
					if (vals1 != null)
					{
						vals = vals1.ToString();
					}
					else
					{
						vals = "";
					}
					if (!cells[addr2].ValueList.Contains(vals))
					{
						cells[addr2].ValueList.Add(vals);
					}
					if (widen.IsColumn)
					{
						addr.Column += GetExcelSheetCellWidth(workBook.ActiveWorksheet, addr.Row, addr.Column);
					}
					else
					{
						addr.Row += GetExcelSheetCellHeight(workBook.ActiveWorksheet, addr.Row, addr.Column);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// 値マッピングを行う
		/// </summary>
		/// <param name="addr"></param>
		/// <param name="value"></param>
		/// <param name="multiValues"></param>
		/// <param name="attrItem"></param>
		/// <returns></returns>
		public static string GetValueMappingForMarker(DataLinkCellAddress addr, string value, bool multiValues, DataLinkAttrItem attrItem)
		{
			string[] strs = null;
			// Mapping applies only to a single value in a Condition comment cell, which is
			// recognized through DataLinkMarkerAddr. It uses the first mapped string when the
			// mapping succeeds; every other case, null included, returns the value unchanged.
			if (value != null && !multiValues)
			{
				DataLinkMarkerAddr markerAddr = addr as DataLinkMarkerAddr;
				if (markerAddr != null && markerAddr.Item == DataLinkMarkerComments.Item.Condition)
				{
					strs = null;
					if (attrItem.TryGetValuesForExcel(value, ref strs) && strs.Length > 0)
					{
						value = strs[0];
					}
				}
			}
			return value;
		}
		#endregion

		#endregion
	}
}
