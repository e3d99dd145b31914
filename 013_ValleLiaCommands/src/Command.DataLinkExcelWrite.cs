/*
 * Fills a workbook with data-link output: each cell range's key cells are read, matched to an
 * entity group in the search results, and that group's property values, images, static texts and
 * board circuit data are written into the range. When floors and rooms come from the drawing, the
 * search results are first narrowed to keys already present in the ranges, and sheets are copied
 * so every floor/room group gets a page. Sheet copies are tracked in two shared objects: the
 * DataLinkTargetCellRange, which gains the renamed ranges, and the DataLinkWorksheetCopyManager,
 * which records clone links. Write errors on single cells are swallowed, and mapping and board
 * problems are collected and reported through Application.Message.Stock after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using System.IO;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// Excel差込の図面保存先と元図面の状態からExcelブック新規作成
		/// </summary>
		protected IWorkbook DataLinkCreateWorkbookOverWrite(
			DataLinkSetting dataLinkSetting, 
			DataLinkKeyCategorize searchResults,
			IWorkbook workBook,
			bool isCSV,
			uint boardClassificationID,
			DataLinkWorksheetCopyManager sheetCopyManager,
			DataLinkShapeManager shapeManager
		)
		{
			bool isClone;

			// Any exception in the whole run is reported as a workbook creation error, and the
			// caller then gets null instead of the workbook.
			try
			{
				// 出力する列のみを消去する
				this.ClearWorkBookDataInCellFrames(dataLinkSetting, workBook, dataLinkSetting.RebroSearch.KeyPropertyIDs);

				//これから計算するので回路系統のハウジングbufferはくりあしておく
				if (dataLinkSetting.ExcelSetting.ElBoardLink != null)
				{
					dataLinkSetting.ExcelSetting.ElBoardLink.CircuitTypeBuffer = null;
				}

				// This is the same object held in ExcelSetting.CellRange, and sheet copying
				// inserts ranges into it, so its Count can grow before the write loop starts.
				DataLinkTargetCellRange dataLinkRanges = dataLinkSetting.ExcelSetting.CellRange;

				//キー項目で存在しているものを出力できるように数を調整する
				string sheetNameWhole = dataLinkRanges.MainRange.SheetName;

				//キー項目の値が矛盾していたら警告する
				StringCollection alerts = new StringCollection();

				//盤の管理のアラート
				List<string> elAlerts = new List<string>();

				//フロアと部屋が図面から指定されていたら
				//存在しない組み合わせがでないようにする
				DataLinkFloorRooms floorRooms = null;
				// Only when refine keys are defined and floors/rooms come from the drawing are the
				// results narrowed and the sheets copied; otherwise floorRooms stays null and no
				// floor/room names are written.
				if(dataLinkSetting.ExcelSetting.IsDefinedRefineKeys()
						 && dataLinkSetting.ExcelSetting.IsRoomFloorFromDrawing)
				{
					// Holds each search-result index whose key values are already typed into some
					// range; an index found in several ranges is stored once.
					Int32Collection minIndexColl = new Int32Collection();
					for(int rangeIndex = 0; rangeIndex < dataLinkRanges.Count; rangeIndex++)
					{
						DataLinkCellRange checkRange = dataLinkRanges.GetRange(rangeIndex);
						workBook.Worksheets[checkRange.SheetName].Select();
						Dictionary<string, DataLinkCellAddress> checkKeyItems = dataLinkSetting.ExcelSetting.GetAttrItemsInRange(rangeIndex);
						List<string> checkKeyStrs = new List<string>();
						for(int keyIndex = 0; keyIndex < dataLinkSetting.RebroSearch.KeyPropertyIDs.Count; keyIndex++)
						{
							// Every key property must be mapped in each range, because a missing
							// key makes the dictionary indexer throw and the whole method returns
							// null.
							DataLinkCellAddress addr = checkKeyItems[dataLinkSetting.RebroSearch.KeyPropertyIDs[keyIndex]];
							string str = null;
							if(isCSV)
							{
								str = GetTextFromWorkBookForCSV(workBook, addr.Row, addr.Column, false);
							}
							else
							{
								str = GetTextFromWorkBook(workBook, addr.SheetName, addr.Row, addr.Column, false);
							}

							checkKeyStrs.Add(str);
						}
						// A negative index means the key cells match no search result, so that
						// range adds nothing.
						int index = searchResults.GetIndexByKeyWord(checkKeyStrs);
						if(index >= 0 && !minIndexColl.Contains(index))
						{
							minIndexColl.Add(index);
						}
					}
					// Entries are removed from the end so earlier indices stay valid; e.g. with 4
					// results and indices {1,3} collected, entries 3 and 1 remain in their order.
					DataLinkKeyCategorize refineKeys = searchResults.Clone();
					for(int i = refineKeys.Count - 1; i >= 0; i--)
					{
						if(!minIndexColl.Contains(i))
						{
							refineKeys.RemoveAt(i);
						}
					}
					// isKeyOnly is true here, so only the per-sheet clone phase runs; floorRooms
					// is created by this call.
					this.DataLinkPartsCountFromDrawingSetup(
						dataLinkSetting, dataLinkRanges, refineKeys, workBook, true, sheetCopyManager, ref floorRooms);
					// Stores the ranges, now including the ones added for copied sheets, back into
					// the setting.
					dataLinkSetting.ExcelSetting.CellRange = dataLinkRanges;
				}

				// 図形の管理用
				DataLinkPictureManager pictManager = new DataLinkPictureManager();

				// Passed by ref into every OverwriteRefineKeys call, so its value carries from one
				// range to the next.
				bool overwriteRefineKeys = false;
				StringCollection writeSheetCollection = new StringCollection();
				for(int currentInd = 0; currentInd < dataLinkRanges.Count; currentInd++)
				{
					DataLinkCellRange currentRange = dataLinkRanges.GetRange(currentInd);
					// Selecting the sheet matters because the single-cell and image writers below
					// write to workBook.ActiveWorksheet.
					workBook.Worksheets[currentRange.SheetName].Select();

					// Only the first range met on each sheet name counts as the first group, so
					// floor/room names are written once per sheet.
					bool isFirstGroup = false;
					if(!writeSheetCollection.Contains(currentRange.SheetName))
					{
						writeSheetCollection.Add(currentRange.SheetName);

						isFirstGroup = true;
					}

					if(isFirstGroup && floorRooms != null)
					{
						bool cellWriting = true;
						isClone = false;
						if(sheetCopyManager.TryGetForWideExpand(currentRange.SheetName, ref isClone) &&
							isClone)
						{
							// クローンワークシートは縦方向の拡大がなく、最初の１グループだけ
							// 入力セルに記入で、最後のグループまで出力した時点でキーが終了するようにする。
							cellWriting = cellWriting && floorRooms.IsIndexProgressing;
						}
						// Floor/room names go only on the main range's sheet or on sheets cloned
						// from it.
						if(currentRange.SheetName == sheetNameWhole ||
							sheetCopyManager.IsClone(currentRange.SheetName, sheetNameWhole))
						{

							if(cellWriting)
							{
								this.DataLinkWriteFloorRoomName(workBook, dataLinkSetting.ExcelSetting, floorRooms, currentRange);
							}
							else
							{
								this.DataLinkWriteEmptyFloorRoomName(workBook, dataLinkSetting.ExcelSetting, floorRooms, currentRange);
							}
						}

						// The second argument is simply the inverse of cellWriting.
						floorRooms.OverwriteRefineKeys(dataLinkSetting.ExcelSetting, (cellWriting ? false : true), ref overwriteRefineKeys);
					}

					// 列に割り当てられた属性を順に舐めて調査
					Dictionary<string, DataLinkCellAddress> attrItems = dataLinkSetting.ExcelSetting.GetAttrItemsInRange(currentInd);
					List<string> keyStrs = new List<string>();

					// The key cells are read again here because the floor/room step above may have
					// just rewritten them.
					for(int keyIndex = 0; keyIndex < dataLinkSetting.RebroSearch.KeyPropertyIDs.Count; keyIndex++)
					{
						DataLinkCellAddress addr = attrItems[dataLinkSetting.RebroSearch.KeyPropertyIDs[keyIndex]];
						string str = null;
						if(isCSV)
						{
							str = GetTextFromWorkBookForCSV(workBook, addr.Row, addr.Column, false);
						}
						else
						{
							str = GetTextFromWorkBook(workBook, addr.SheetName, addr.Row, addr.Column, false);
						}
						keyStrs.Add(str);
					}

					// A range whose key values match no search result is left as it is.
					if(!searchResults.ContainsKeyWord(keyStrs))
					{
						continue;
					}

					int index = searchResults.GetIndexByKeyWord(keyStrs);
					// Records which search result fills this range.
					searchResults.SetCellRangeIndexKeyIndex(currentInd, index);

					//キーに該当するエンティティのリストを抽出
					List<DataLinkKeyEntity> entityKeys = searchResults[keyStrs];

					UInt32Collection boardIDCollection = null;
					// boardIDCollection is set by ref; it stays null when there is no board data,
					// which skips the circuit output below.
					DbEntitiesDictionary ents = this.GetEntitiesByDataLinkKeyEntities(
						dataLinkSetting.ExcelSetting, entityKeys, ref boardIDCollection);

					string propertyID;
					// 集計型属性
					foreach(var popa in attrItems)
					{
						propertyID = (string)popa.Key;
						DataLinkCellAddress addr = (DataLinkCellAddress)popa.Value;
						// False means the property value could not be obtained; each failing
						// property ID is reported only once however many ranges it fails in.
						if(!this.DataLinkWriteExcelForSingleCell(
							workBook, ents, boardIDCollection, propertyID, dataLinkSetting.ExcelSetting, addr, pictManager, shapeManager
							))
						{
							if(!alerts.Contains(propertyID))
							{
								alerts.Add(propertyID);
							}
						}
					}

					//マーカーでデータベースに存在するならExcelに記録
					if(ents.EntitiesCount > 0)
					{
						// Static texts are written only when the key matched at least one entity,
						// and a failing cell is skipped silently.
						DataLinkStaticTextItem[] items = dataLinkSetting.ExcelSetting.GetStaticTextsInRange(currentInd);
						for(int itemIndex = 0; itemIndex < items.Length; itemIndex++)
						{
							DataLinkStaticTextItem item = items[itemIndex];
							DataLinkCellAddress addr = item.Addr;
							try
							{
								workBook.Worksheets[addr.SheetName].Select();

								string text = item.Text;
								int column = addr.Column, row = addr.Row;
								workBook.ActiveWorksheet.Cells[row, column].Value = text;
							}
							catch(Exception)
							{
							}
						}
					}

					//エクセルに計算した回路をペーストする
					if(boardIDCollection != null)
					{
						// The circuit cursor starts at zero for each range.
						int elCursor = 0;
						if(!this.SetElBoardDataToExcel(boardIDCollection, dataLinkSetting.ExcelSetting,
							currentRange, workBook, boardClassificationID, ref elCursor
							))
						{
							// The warning lists the range's key values joined by commas, e.g. keys
							// "1F" and "A" give "1F,A".
							string warning = string.Join(",", keyStrs.ToArray());
							elAlerts.Add(warning);
						}
					}
				}

				//図面は最初のシートを表示する
				this.SelectFirstSheet(workBook, dataLinkRanges);

				// More search results than ranges means some groups had no range to go into.
				if(dataLinkRanges.Count < searchResults.Count)
				{
					Application.Message.Stock.Error("記入する範囲が不足しているため、一部の項目が出力できませんでした。");
				}

				if(alerts.Count > 0)
				{
					Application.Message.Stock.Error(this.DataLinkCreateFailedMappingWarningText(alerts.ToArray(), true));
				}
				if(elAlerts.Count > 0)
				{
					string elText = "繰り返し範囲が足りないため、下記の「盤の管理」の情報がすべて出力できませんでした。";
					foreach(string str in elAlerts)
					{
						elText += "\r\n\t" + str;
					}
					Application.Message.Stock.Error(elText);
				}
			}
			catch(Exception ex)
			{
				Application.Message.Stock.Error(string.Format("Excelブックの作成に失敗しました({0})", ex.Message));
				return null;
			}
			// GC.KeepAlive keeps this command object reachable until this point.
			System.GC.KeepAlive(this);
			return workBook;
		}

		/// <summary>
		/// Excelブックのデータ範囲にエンティティの出力
		/// </summary>
		protected bool DataLinkWriteExcelForSingleCell(IWorkbook workBook, DbEntitiesDictionary ents,
			UInt32Collection boardIDCollection,
			string propertyID, DataLinkExcelSetting excelSetting, DataLinkCellAddress addr,
			DataLinkPictureManager pictManager,
			DataLinkShapeManager shapeManager
		)
		{
			string[] objs = null;
			// False is returned only when no value can be obtained; every later path returns true,
			// even if an image or cell write fails.
			if(!this.TryGetPropertyValueForExcel(ents, boardIDCollection, propertyID, excelSetting, ref objs))
			{
				return false;
			}

			// Image-type properties use only the first value and place it as a picture instead of
			// writing text.
			if(ValleLia.Entities.General.Chart.IsImageTypePropertyID(propertyID))
			{
				//フォーマット情報だけ取得するので、上のやり方を採用しない
				DataLinkAttrItem formatAttr = null;
				DataLinkImageSetting imageSetting = null;
				if(excelSetting.TryGetAttrItem(propertyID, ref formatAttr))
				{
					imageSetting = formatAttr.ImageSetting;
				}

				// A picture needs entities, a non-empty first value and an image setting; missing
				// any of them silently writes nothing.
				if(ents.EntitiesCount > 0 && !string.IsNullOrEmpty(objs[0]) && imageSetting != null)
				{
					DbEntities entities;

					//ID指定の図形があったらそれを取る
					if(ents.Contains(0))
					{
						entities = ents[0];
					}
					else
					{
						entities = ents.Values.FirstOrDefault();
					}

					//図形があったら一番最初のもののみを選択する
					if(entities != null && entities.Count > 0)
					{
						var idCollection = entities.ToIDArray();
						var ent = entities[idCollection[0]];

						DataLinkWriteImageToExcel( workBook,
							ent, propertyID, objs[0],imageSetting,
							addr, pictManager, shapeManager);
					}
				}
				// The image result is ignored, so image properties always report success.
				return true;
			}

			try
			{
				// シート指定をなくしたので、-> 編集対象をワークシートに変更する
				if(excelSetting.IsDirLeftRight)
				{
					// With IsDirLeftRight set, values run down the rows, each step being the
					// merged row count; e.g. from row 5 with a cell merged over 2 rows the next
					// value lands on row 7, and a failed write steps by 1.
					int row = addr.Row;
					foreach(string str in objs)
					{
						int mergeRows = 1, mergeColumns = 1;
						try
						{
							IRange cell = workBook.ActiveWorksheet.Cells[row, addr.Column];
							mergeColumns = cell.MergeArea.ColumnCount;
							mergeRows = cell.MergeArea.RowCount;
							cell.Value = str;
						}
						catch(Exception)
						{
						}
						row += mergeRows;
					}
				}
				else
				{
					// Otherwise values run across the columns, stepping by the merged column count
					// in the same way.
					int column = addr.Column;
					foreach(string str in objs)
					{
						int mergeRows = 1, mergeColumns = 1;
						try
						{
							IRange cell = workBook.ActiveWorksheet.Cells[addr.Row, column];
							mergeColumns = cell.MergeArea.ColumnCount;
							mergeRows = cell.MergeArea.RowCount;
							cell.Value = str;
						}
						catch(Exception)
						{
						}
						column += mergeColumns;
					}
				}
			}
			catch(Exception)
			{
			}
			System.GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Excelブックの指定した位置にマーカー情報を記入する
		/// </summary>
		protected bool DataLinkWriteExcelForMarkerMultiCell(IWorkbook workBook, DbEntitiesDictionary ents, string propertyID,
			DataLinkSetting dataLinkSetting, DataLinkCellAddress addr
		)
		{
			// Values from all markers are gathered per target cell first and written once
			// afterwards, so several markers reaching one cell end up as a single entry.
			DataLinkMarkerValueDictionary dic = new DataLinkMarkerValueDictionary();
			DataLinkExcelSetting excelSetting = dataLinkSetting.ExcelSetting;

			DataLinkAttrItem marker = null;
			if(!excelSetting.TryGetAttrItem(propertyID, ref marker))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			DataLinkMarkerComments markerComments = null;
			DataLinkWidenAttrItem widenSetting = null;

			// "Marker.Comments" needs the MarkerComments setting, and every other property needs
			// the Widen setting; without the one it needs, the method returns false and writes
			// nothing.
			if(propertyID == "Marker.Comments")
			{
				markerComments = marker.MarkerComments;
				if(markerComments == null)
				{
					System.GC.KeepAlive(this);
					return false;
				}
			}
			else
			{
				widenSetting = marker.Widen;
				if(widenSetting == null)
				{
					System.GC.KeepAlive(this);
					return false;
				}
			}

			// The pin position, floor and height properties take the pin-info path instead of the
			// target path.
			bool isPinSystem = (propertyID == "Marker.PinPosition" || propertyID == "Marker.PinFloor" || propertyID == "Marker.PinHeight");

			// マーカーを出力
			if(ents.Contains(0))
			{
				foreach(DbEntity ent in ents[0])
				{
					ValleLia.Entities.Drawing.Marker systemMarker = ent as ValleLia.Entities.Drawing.Marker;
					if(systemMarker == null)
					{
						continue;
					}

					// Each marker works on its own copy of addr, so what the helper does to
					// checkAddr does not carry over to the next marker.
					DataLinkCellAddress checkAddr = addr.Clone();
					if(markerComments != null)
					{
						// コメント関係
						ValleLia.Entities.General.Chart.SetExcelValueForMarkerComments(
							workBook, dataLinkSetting.DrawingMarkerOrder, systemMarker, markerComments, checkAddr, dic);
					}
					else if(widenSetting != null)
					{
						// ターゲット位置系
						if(isPinSystem)
						{
							ValleLia.Entities.General.Chart.SetExcelValueForMarkerPinInfo(
								this.database, workBook, dataLinkSetting.DrawingMarkerOrder, systemMarker, propertyID, widenSetting, checkAddr, dic);
						}
						else
						{
							ValleLia.Entities.General.Chart.SetExcelValueForMarkerTarget(
								this.database, workBook, excelSetting, dataLinkSetting.DrawingMarkerOrder, systemMarker, propertyID, widenSetting, checkAddr, dic);
						}
					}
				}
			}

			// 値の入力
			foreach(DataLinkCellAddress keyAddr in dic.Keys)
			{
				string format = "";
				string settingValue;
				// If any date values were gathered, the cell is given the yyyy/MM/dd format and
				// the date string is written; otherwise the value goes through the marker's value
				// mapping.
				if(dic[keyAddr].DateTimeList.Count > 0)
				{
					format = "yyyy/MM/dd";
					settingValue = dic[keyAddr].GetDateTimeValue(format);
				}
				else
				{
					settingValue = ValleLia.Entities.General.Chart.GetValueMappingForMarker(
						keyAddr, dic[keyAddr].GetValue(), dic[keyAddr].MultipleValues, marker);
				}

				// Only the row and column of the address are used, and the write goes to the
				// active worksheet; a failing cell is skipped.
				int row = keyAddr.Row, column = keyAddr.Column;
				try
				{
					IRange cell = workBook.ActiveWorksheet.Cells[row, column];
					if(!string.IsNullOrEmpty(format))
					{
						cell.NumberFormat = format;
					}
					cell.Value = settingValue;
				}
				catch(Exception)
				{
				}
			}
			System.GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Excelブックに図形文字データを記入
		/// </summary>
		protected bool DataLinkWriteImageToExcel(IWorkbook workBook, DbEntity ent,
			string propertyID, string value,
			DataLinkImageSetting imageSetting, DataLinkCellAddress addr,
			DataLinkPictureManager pictManager,
			DataLinkShapeManager shapeManager
		)
		{
			// セル位置情報を取得（ColumnStringを変更）
			int column = addr.Column;
			var row = addr.Row;
			// The picture is sized from the merged area that contains the target cell.
			IRange cell = workBook.ActiveWorksheet.Cells[row, column];
			IRange area = cell.MergeArea;

			// For ImageProperty.ImageProperty- properties, the value is replaced by the picture
			// path taken from the entity; an empty path returns false.
			if(propertyID.StartsWith("ImageProperty.ImageProperty-"))
			{
				value = GetImagePropertyPicturePath(propertyID, ent);
				if(string.IsNullOrEmpty(value))
				{
					System.GC.KeepAlive(this);
					return false;
				}
			}

			// Viewpoint and Expression images are produced only for FacilityDetail entities; any
			// other entity returns true with nothing pasted, so the caller sees no failure.
			if(propertyID.StartsWith("DataLink.Viewpoint") ||
				propertyID.StartsWith("DataLink.Expression")
				)
			{
				if(ent.EntityCategoryType != ValleLia.Tools.EntityInfo.CategoryTypes.FacilityDetail)
				{
					System.GC.KeepAlive(this);
					//施設以外で施設回路の平面図が出力されるのを防ぐ
					return true;
				}
				FacilityEntity fac = ent as FacilityEntity;
				if(fac == null)
				{
					// An entity whose category is FacilityDetail but that is not a FacilityEntity
					// counts as a failure.
					return false;
				}
				// A Viewpoint additionally needs a parts item whose PartsID is not a dummy.
				if(propertyID.StartsWith("DataLink.Viewpoint"))
				{
					PartsItem pi = fac.GetPartsItem();
					if(pi == null || pi.PartsID.IsDummy())
					{
						System.GC.KeepAlive(this);
						//施設以外で施設回路の平面図が出力されるのを防ぐ
						return true;
					}
				}
			}

			// 既に取得済み？
			if(!pictManager.Contains(propertyID, value))
			{
				// Pictures are cached by property ID and value, so the same image used in many
				// cells is created once; a creation failure shows an error and returns false.
				var pictureInstance = this.DataLinkCreateImageInstance(area, ent, propertyID, value, imageSetting);
				if(pictureInstance == null)
				{
					Application.Message.Error("イメージの貼り付けに失敗しました。ファイルのパス、対象のファイルであるかを確認してください。");
					System.GC.KeepAlive(this);
					return false;
				}
				pictManager.Add(propertyID, value, pictureInstance);
			}

			var dlPicture = pictManager[propertyID, value];

			//写真の保存
			if(Application.get_Debug("DataLinkPicture"))
			{
				try
				{
					string format = "png";
					string fileBaseName = "";
					if(propertyID.StartsWith("ImageProperty."))
					{
						fileBaseName = System.IO.Path.GetFileName(value);
					}
					else
					{
						var tmpChars = System.IO.Path.GetInvalidFileNameChars();
						for(int i = 0; i < tmpChars.Length; i++)
						{
							char ch = tmpChars[i];
							fileBaseName = fileBaseName.Replace(ch, '_');
						}
					}
					// The file is named DataLinkPicture[name] and then made unique within the
					// temporary directory.
					string fileRawName = string.Format("DataLinkPicture[{0}]", fileBaseName);
					fileRawName = StringConvert.GetUniqueFileName(Application.Directories.Temporary, fileRawName, format, false, false);
					var fullName = System.IO.Path.Combine(
						Application.Directories.Temporary, fileRawName + "." + format);
					dlPicture.Save(fullName);
				}
				catch(Exception)
				{
					//Debugモードで見ただけなので、エラーでも何もしない
				}
			}

			// The result reports whether the shape was pasted into the active worksheet.
			bool isShapeInsert = DataLinkPasteImageShapeToWorkSheet(
				workBook.ActiveWorksheet, addr, ent, propertyID, value, dlPicture, imageSetting, shapeManager);
			System.GC.KeepAlive(this);
			return isShapeInsert;
		}

		/// <summary>
		/// Excelブックの最後のシートをコピーして追加
		/// </summary>
		protected bool AddNewSheetInDataLinkWorkbookDefault(
			IWorkbook workBook,
			DataLinkTargetCellRange dataLinkRanges,
			DataLinkSheetnameManager sheetnameMgr
		)
		{
			string lastSheetname;
			string tmpSheetnameCopy = null;
			// With no last sheet name in the ranges, nothing is copied and false is returned.
			if(!dataLinkRanges.TryGetLastSheetName(ref tmpSheetnameCopy))
			{
				return false;
			}
			lastSheetname = tmpSheetnameCopy;
			return this.AddNewSheetInDataLinkWorkbookMain(workBook, dataLinkRanges, lastSheetname, sheetnameMgr);
		}

		/// <summary>
		/// Excelブックのシートをコピーして追加
		/// </summary>
		protected bool AddNewSheetInDataLinkWorkbookMain(
			IWorkbook workBook,
			DataLinkTargetCellRange dataLinkRanges,
			string copySheetName,
			DataLinkSheetnameManager sheetnameMgr
		)
		{
			return this.AddNewSheetInDataLinkWorkbookMain(
				workBook, dataLinkRanges, copySheetName, sheetnameMgr, null);
		}

		/// <summary>
		/// Excelブックのシートをコピーして追加
		/// </summary>
		protected bool AddNewSheetInDataLinkWorkbookMain(
			IWorkbook workBook,
			DataLinkTargetCellRange dataLinkRanges,
			string copySheetName,
			DataLinkSheetnameManager sheetnameMgr,
			ISheet moveAfterSheet
		)
		{
			int index;
			// Existing sheet names are gathered before copying so the generated name can be chosen
			// against them.
			StringCollection sheetnameCollection = new StringCollection();
			for(index = 0; index < workBook.Worksheets.Count; index++)
			{
				if(!sheetnameCollection.Contains(workBook.Worksheets[index].Name))
				{
					sheetnameCollection.Add(workBook.Worksheets[index].Name);
				}
			}

			//コピーする範囲を記録する
			List<DataLinkCellRange> srcRanges = dataLinkRanges.GetPageRanges(copySheetName);
			if(srcRanges.Count == 0)
			{
				return false;
			}

			// The copy is placed right after its source and is moved afterwards only when a target
			// sheet is given.
			var copyWorksheet = workBook.Worksheets[copySheetName].CopyAfter(workBook.Worksheets[copySheetName]) as IWorksheet;

			// 挿入先を指定する場合は移動する
			if(moveAfterSheet != null)
			{
				copyWorksheet.MoveAfter(moveAfterSheet);
			}

			//シート名称を生成
			string newSheetName = sheetnameMgr.GenerateSheetname(sheetnameCollection);
			copyWorksheet.Name = newSheetName;

			//挿入されるので、範囲にワークシートの名称を入力しておく
			foreach(DataLinkCellRange range in srcRanges)
			{
				range.SheetName = newSheetName;
			}

			//再び代入すると伝播しない
			if(moveAfterSheet != null)
			{
				// The renamed ranges are inserted after the ranges of the sheet the copy now
				// follows, so range order matches sheet order.
				dataLinkRanges.InsertAfterRanges(moveAfterSheet.Name, srcRanges);
			}
			else
			{
				dataLinkRanges.InsertAfterRanges(copySheetName, srcRanges);
			}
			System.GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Copies sheets so floor/room groups have pages: first each base sheet gets up to
		/// indexModCount - 1 chained clones after it, then, unless isKeyOnly, whole sets of
		/// indexModCount sheets are appended until there are enough ranges per group for all search
		/// results.
		/// </summary>
		protected void DataLinkPartsCountFromDrawingSetup(
			DataLinkSetting dataLinkSetting,
			DataLinkTargetCellRange dataLinkRangesNew,
			DataLinkKeyCategorize searchResults,
			IWorkbook workBook,
			bool isKeyOnly,
			DataLinkWorksheetCopyManager sheetCopyManager,
			ref DataLinkFloorRooms floorRooms
		)
		{
			floorRooms = ValleLia.Entities.General.Chart.GetAllRoomsOfFloors(this.Database, dataLinkSetting, searchResults);
			// E.g. an overwrite count of 3 means each base sheet should be followed by 2 clones.
			int indexModCount = floorRooms.GetOverwriteCount(dataLinkSetting.ExcelSetting);

			List<string> sheetNames = dataLinkRangesNew.GetSheetNames();
			int sheetNamesEnd = sheetNames.Count;
			for(int sheetIndex = 0; sheetIndex < sheetNamesEnd; sheetIndex++)
			{
				string sheetName = sheetNames[sheetIndex];
				List<string> sheetClones = sheetCopyManager.GetAfterNeighborhoodCloneSheets(sheetName, sheetNames);
				if(sheetClones.Count < (indexModCount - 1))
				{
					string copySheetName;
					if(sheetClones.Count > 0)
					{
						copySheetName = sheetClones[sheetClones.Count - 1];
					}
					else
					{
						copySheetName = sheetName;
					}

					// E.g. a count of 3 with 1 existing clone gives 3 - 1 - 1 = 1 new sheet,
					// copied from that last clone.
					int genLimit = (indexModCount - sheetClones.Count - 1);
					DataLinkSheetnameManager sheetNameMgr = new DataLinkSheetnameManager(sheetName);
					for(int j = 0; j < genLimit; j++)
					{
						if(this.AddNewSheetInDataLinkWorkbookMain(workBook, dataLinkRangesNew, copySheetName, sheetNameMgr))
						{
							// Each new sheet is registered as a clone of the sheet it was copied
							// from and becomes the source of the next copy, so the clones form a
							// chain.
							sheetCopyManager.Set(sheetNameMgr.GeneratedSheetName, copySheetName, true);
							copySheetName = sheetNameMgr.GeneratedSheetName;

							if(j + 1 >= genLimit)
							{
								break;
							}
						}
						else
						{
							break;
						}
					}
				}
				// スキャンした次のインデックスに移動させる。
				string lastSheetName;
				if(sheetClones.Count > 0)
				{
					lastSheetName = sheetClones[sheetClones.Count - 1];
				}
				else
				{
					lastSheetName = sheetName;
				}

				// The index is moved onto the last existing clone, and the for step then moves
				// past it, so existing clones are not handled as base sheets; sheetNames was taken
				// before copying, so new sheets are not in it.
				if(sheetIndex < sheetNamesEnd)
				{
					while(sheetNames[sheetIndex] != lastSheetName)
					{
						sheetIndex++;
						if(sheetIndex >= sheetNamesEnd)
						{
							break;
						}
					}
				}
			}

			if(!isKeyOnly && indexModCount > 0)
			{
				int sheetIndex = 0;
				while(true)
				{
					// Ranges per group; e.g. 12 ranges with a count of 3 gives 4, and copying
					// stops once the number of search results is at most that.
					int rows = dataLinkRangesNew.Count / indexModCount;
					// 最後に足りない列の数をコピー
					if(searchResults.Count <= rows)
					{
						break;
					}

					//シートのクローンは追加するので、将来的に拡張が入るかもしれない。そのため
					//クローンの存在を確認することにした。
					var sheetClones = sheetCopyManager.GetAfterNeighborhoodCloneSheets(
						sheetNames[sheetIndex], dataLinkRangesNew.GetSheetNames());
					string copySheetName;
					if(sheetClones.Count > 0)
					{
						copySheetName = sheetClones[sheetClones.Count - 1];
					}
					else
					{
						copySheetName = sheetNames[sheetIndex];
					}

					DataLinkSheetnameManager sheetNameMgr = new DataLinkSheetnameManager(copySheetName);

					string tmpSheetNameCopy = copySheetName;
					int tmpCopyIndex = dataLinkRangesNew.Count - 1;
					// The first copy of each set is moved after the sheet holding the last range,
					// so the set goes to the end; moveAfterSheet is then cleared so later copies
					// stay right after their source.
					ISheet moveAfterSheet = workBook.Worksheets[dataLinkRangesNew.GetRange(tmpCopyIndex).SheetName];
					for(int j = 0; j < indexModCount; j++)
					{
						if(this.AddNewSheetInDataLinkWorkbookMain(workBook, dataLinkRangesNew, tmpSheetNameCopy, sheetNameMgr, moveAfterSheet))
						{
							//最初のシートのシートコピー情報は次の情報にリンクするようにしたいので、
							//最初は含んでいないを設定する。
							bool isClone = (j != 0 ? true : false);
							sheetCopyManager.Set(sheetNameMgr.GeneratedSheetName, tmpSheetNameCopy, isClone);
							tmpSheetNameCopy = sheetNameMgr.GeneratedSheetName;

							moveAfterSheet = null;
							if(j + 1 >= indexModCount)
							{
								break;
							}
						}
						else
						{
							break;
						}
					}
					// Base sheets are used in turn and wrap back to the first, so sets are
					// appended round-robin.
					sheetIndex++;
					if(sheetIndex >= sheetNames.Count)
					{
						sheetIndex = 0;
					}
				}
			}
			System.GC.KeepAlive(this);
		}
	}
}
