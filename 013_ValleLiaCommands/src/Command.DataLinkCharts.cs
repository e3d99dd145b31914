/*
 * Keeps data-linked charts in step with the drawing and their Excel workbooks.
 * RebuildDataLinkCharts gathers each chart's grouped search results, reusing them between charts
 * that have an equal search and the same board classification. It then refreshes the chart form
 * from Excel, and only after every chart is processed deletes the old linked pictures and creates
 * new ones. Marker searches load marker properties into a DataTable, run each filter expression
 * against it, and fold the per-condition ID lists together by and, or and bracket rules.
 * DataLinkCreateWorkbook is the workbook side: it grows the sheet set to fit the results, then
 * walks results and cell ranges to write property values, static texts and board data, returning
 * null when anything throws.
 */
#pragma warning disable 109

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using ValleLia.Forms.Controls;
using ElectricBoardManagementInfo = ValleLia.Tools.ElectricBoardManagementInfo;
using ElectricBoardTypeSetting = ValleLia.Tools.ElectricBoardTypeSetting;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// Removes from entityIDs every entity whose linked board item, found through the board
		/// management info, has an ID in elBoardIDCollection. Entities without a linked board item
		/// stay.
		/// </summary>
		public void RemoveBoapelreBexID(UInt32CollectionDictionary entityIDs, UInt32Collection elBoardIDCollection)
		{
			// Matches are gathered here and removed in one step after the loops, so entityIDs is
			// not changed while its keys and collections are being enumerated.
			UInt32CollectionDictionary removeTargets = new UInt32CollectionDictionary();
			foreach (uint id in entityIDs.Keys)
			{
				foreach (EntityKey entityKey in new EntityKeys(id, entityIDs[id]))
				{
					ElectricBoardManagementInfoBoardItem boardItem = null;
					ElectricBoardManagementInfo elBopardManagementInfo = Database.ElectricBoardManagementInfo;
					if (elBopardManagementInfo.TryGetBoardItemFromLinkedBoapelreBex(entityKey, ref boardItem))
					{
						if (elBoardIDCollection.Contains(boardItem.ID))
						{
							if (!removeTargets.Contains(id, entityKey.EntityID))
								removeTargets.Add(id, entityKey.EntityID);
						}
					}
				}
			}

			entityIDs.RemoveRange(removeTargets);
		}

		#region Chart

		/// <summary>
		/// Rebuilds each chart that has a workbook and a DataLinkSetting; charts missing either are
		/// skipped. With notPictureUpdate false, each chart's picture shapes are cleared, and the
		/// old pictures are deleted before new ones are created. With notPictureUpdate true,
		/// image-type properties are kept out of the Excel update, nothing is cleared or deleted,
		/// and CreateDataLinkPictures receives an empty dictionary.
		/// </summary>
		public void RebuildDataLinkCharts(List<Chart> list, bool notPictureUpdate)
		{
			// Cache of grouped search results, keyed by an equal search (IsEqualSearch) plus the
			// board classification ID, so charts sharing a search compute it once per call.
			List<Tuple<DataLinkSetting, uint, DataLinkKeyCategorize>> keyCategorizeCache = new List<Tuple<DataLinkSetting, uint, DataLinkKeyCategorize>>();
			DataLinkChartBackUpList resultList = new DataLinkChartBackUpList();
			Dictionary<uint, DataLinkPictureDictionary> pictureDictionaryDictionary = new Dictionary<uint, DataLinkPictureDictionary>();
			foreach (Chart chart in list)
			{
				if (chart.HaveWorkBook())
				{
					ChartForm chartForm = chart.ChartForm;
					if (chartForm.DataLinkSetting == null)
						continue;

					// The display scales are read before the update and set back after
					// UpdateChartByExcel, so the rebuilt chart keeps the scale it had.
					double scaleX = chartForm.GetDisplayScaleX();
					double scaleY = chartForm.GetDisplayScaleY();
					var dataLinkSetting = chartForm.DataLinkSetting.Clone();
					DataLinkKeyCategorize keyCategorize = null;
					foreach (var cacheItem in keyCategorizeCache)
					{
						if (cacheItem.Item1.IsEqualSearch(dataLinkSetting) && cacheItem.Item2 == chartForm.ElBoardClassificationID)
						{
							// The cache stores a Clone() of the computed result and each hit takes
							// another Clone(), so the object a chart receives is not the one kept
							// in the cache.
							keyCategorize = cacheItem.Item3.Clone();
							break;
						}
					}

					if (keyCategorize == null)
					{
						uint boardClassificationID = chartForm.ElBoardClassificationID;
						DataLinkKeyCategorize resultKeyCategorize;
						// Marker-type links search drawing markers; every other type uses the
						// standard search scoped by the chart's board classification.
						if (dataLinkSetting.Type == DataLinkSetting.TypeFlag.Marker)
						{
							resultKeyCategorize = GetReNewDrawingMarkerDataLinkKeyCategorize(dataLinkSetting);
						}
						else
						{
							resultKeyCategorize = GetReNewStandardDataLinkKeyCategorize(dataLinkSetting, boardClassificationID);
						}

						keyCategorize = resultKeyCategorize;

						Tuple<DataLinkSetting, uint, DataLinkKeyCategorize> cacheItem = new Tuple<DataLinkSetting, uint, DataLinkKeyCategorize>(dataLinkSetting, chartForm.ElBoardClassificationID, resultKeyCategorize.Clone());
						keyCategorizeCache.Add(cacheItem);
					}

					// When IsSaveAll is set, the results are sorted using the setting and
					// classification before the chart form is updated.
					if (dataLinkSetting.IsSaveAll)
					{
						SortDataLinkKeyCategorize(keyCategorize, dataLinkSetting, chartForm.ElBoardClassificationID);
					}

					List<DataLinkAttrItem> attrItemList = null;
					// The attribute list is saved and image-type properties are removed from the
					// setting, so the Excel update does not handle them; the saved list is put
					// back after the update. If no image property was found, attrItemList is
					// nulled and nothing is restored.
					if (notPictureUpdate)
					{
						attrItemList = dataLinkSetting.ExcelSetting.CloneAttrItemList();
						StringCollection propertyIDs = dataLinkSetting.ExcelSetting.GetPropertyIDs();
						bool copyFlag = false;
						foreach (string propertyID in propertyIDs)
						{
							if (Chart.IsImageTypePropertyID(propertyID))
							{
								copyFlag = true;
								dataLinkSetting.ExcelSetting.RemoveAttrItem(propertyID);
							}
						}

						if (!copyFlag)
						{
							attrItemList = null;
						}
					}
					else
					{
						// The chart's picture shapes are cleared now and remembered by chart ID;
						// the pictures they list are deleted only after every chart has been
						// rebuilt.
						DataLinkPictureDictionary pictureDictionary = chartForm.ClearDataLinkPicrureShapes();
						pictureDictionaryDictionary[chart.ID] = pictureDictionary;
					}

					UpdateDataLinkChartFormByExcel(chartForm, dataLinkSetting, keyCategorize);

					if (attrItemList != null)
						dataLinkSetting.ExcelSetting.AttrItemList = attrItemList;

					chartForm.UpdateChartByExcel(chart.Database, keyCategorize, null, chartForm.ElBoardClassificationID);

					chartForm.SetDisplayScaleX(scaleX);
					chartForm.SetDisplayScaleY(scaleY);

					resultList.Add(new DataLinkChartBackUp(chart, chartForm, keyCategorize));
				}
			}

			// Old pictures are deleted before any new ones are created in the next loop.
			foreach (DataLinkPictureDictionary pictureDictionary in pictureDictionaryDictionary.Values)
			{
				DeleteDataLinkPictures(pictureDictionary.GetAllPictureInfos());
			}

			// Second pass: each rebuilt chart form is assigned back to its chart, and pictures are
			// created from the remembered dictionary, or from an empty one when none was cleared.
			// String-format linkages and board info are then refreshed from the chart's results.
			foreach (DataLinkChartBackUp dataLinkChartBackUp in resultList)
			{
				Chart chart = dataLinkChartBackUp.Chart;
				DataLinkKeyCategorize keyCategorize = dataLinkChartBackUp.KeyCategorize;
				chart.ChartForm = dataLinkChartBackUp.ChartForm;
				DataLinkPictureDictionary pictureDictionary;
				if (pictureDictionaryDictionary.ContainsKey(chart.ID))
				{
					pictureDictionary = pictureDictionaryDictionary[chart.ID];
				}
				else
				{
					pictureDictionary = new DataLinkPictureDictionary();
				}

				CreateDataLinkPictures(chart, pictureDictionary);
				
				chart.UpdateAllLinkageByStringFormat();

				chart.UpdateDaraLinkElboardInfo(keyCategorize);
			}
		}

		/// <summary>
		/// Rebuilds with picture updating, the same as passing notPictureUpdate false.
		/// </summary>
		public void RebuildDataLinkCharts(List<Chart> list)
		{
			RebuildDataLinkCharts(list, false);
		}

		/// <summary>
		/// 電気盤のみの接続チャートから一般のチャートに変換する。
		/// 分電盤システム追加に伴い、旧接続チャートと互換性を保つための処理。
		/// </summary>
		public Chart ConvertDataLinkElBoardChartToGeneralChart(Chart chart)
		{
			if (chart != null && chart.HaveWorkBook())
			{
				ChartForm chartForm = chart.ChartForm;

				if (chartForm.DataLinkSetting != null && chartForm.DataLinkSetting.ExcelSetting != null && chartForm.DataLinkSetting.ExcelSetting.ElBoardLink != null)
				{
					// Only links for which HasSettingFrom2020 returns true are converted; for
					// others null is returned and the chart is left as it is.
					if (!chartForm.DataLinkSetting.ExcelSetting.ElBoardLink.HasSettingFrom2020())
					{
						return null;
					}
					
					// ConvertToChartEntity fills this list with board user data entity
					// collections. Each non-null one is grouped, then the old chart is deleted so
					// only the returned entity remains.
					List<DbEntities> boardUserDataEntitiesList = new List<DbEntities>();
					Chart entity = chart.ConvertToChartEntity(boardUserDataEntitiesList);
					foreach (DbEntities dbEntities in boardUserDataEntitiesList)
					{
						if (dbEntities != null)
						{
							Grouping(dbEntities);
						}
					}
					chart.Delete();

					return entity;
				}

				return null;
			}

			return null;
		}

		/// <summary>
		/// Resolves each database/entity ID pair with FindEntity. IDs that resolve to nothing are
		/// skipped, so the result may hold fewer entities than idDict.
		/// </summary>
		public DbEntitiesDictionary GetEntities(UInt32CollectionDictionary idDict)
		{
			DbEntitiesDictionary entities = new DbEntitiesDictionary();
			foreach (uint databaseID in idDict.Keys)
			{
				UInt32Collection idCollection = idDict[databaseID];
				foreach (uint entityID in idCollection)
				{
					DbEntity entity = FindEntity(databaseID, entityID);
					if (entity != null)
					{
						entities.Add(databaseID, entity);
					}
				}
			}

			return entities;
		}

		#endregion

		#region DataLink

		/// <summary>
		/// Returns the IDs of markers matching the search words. Rows are made only when
		/// KeyDrawingMarker is set, only for properties in the drawing marker category whose name
		/// (分類, タブ名, タイトル or 内容) is switched on in setting, and only for non-empty texts. Returns
		/// an empty collection when combining the results throws.
		/// </summary>
		public UInt32Collection SearchMarkerEntities(DbEntities dbEntities, DataLinkSearchWords words, MarkerSearchSettings setting)
		{
			// One row per marker property: the entity ID, the property name in lower case, and its
			// text. Each WhereKeys entry is run as a DataTable.Select filter expression over these
			// columns.
			DataTable searchTable = new DataTable();
			string idColumnName = "EntityID";
			searchTable.Columns.Add(new DataColumn(idColumnName, typeof (uint)));
			string itemColumnName = "Item";
			searchTable.Columns.Add(new DataColumn(itemColumnName));
			string valueColumnName = "Value";
			searchTable.Columns.Add(new DataColumn(valueColumnName));

			foreach (DbEntity dbEntity in dbEntities.Values)
			{
				Marker marker = dbEntity as Marker;

				if (marker == null)
					continue;

				foreach (string propertyID in marker.GetPropertyIDs())
				{
					PropertyInfo propertyInfo = Application.PropertyInfos[propertyID];
					if (propertyInfo == null)
						continue;

					PropertyInfo setPropertyInfo = null;
					if (setting.KeyDrawingMarker)
					{
						if (propertyInfo.Category == "図面マーカー")
						{
							if ((setting.KeyClassification && propertyInfo.Name == "分類")
							    || (setting.KeyTabName && propertyInfo.Name == "タブ名")
							    || (setting.KeyTitle && propertyInfo.Name == "タイトル")
							    || (setting.KeyContent && propertyInfo.Name == "内容"))
							{
								setPropertyInfo = propertyInfo;
							}
						}
					}

					if (setPropertyInfo != null)
					{
						string text = marker.GetPropertyText(setPropertyInfo.ID);
						if (!String.IsNullOrEmpty(text))
						{
							string itemName = propertyInfo.Name.ToLower();

							object[] addValue = new object[] { marker.ID, itemName, text };
							searchTable.Rows.Add(addValue);
						}
					}
				}
			}

			List<UInt32Collection> entityIDList = new List<UInt32Collection>();

			//分類が含まれているかチェック
			foreach (string key in words.WhereKeys)
			{
				try
				{
					UInt32Collection entityID = new UInt32Collection();
					// An empty key still adds an empty list, so entityIDList stays aligned by
					// position with WhereTypes.
					if (!String.IsNullOrEmpty(key))
					{
						// Select throws on an invalid expression. The catch then ends the loop,
						// leaving later conditions without a list, and GetUnionIDs treats those as
						// matching nothing.
						DataRow[] rows = searchTable.Select(key);

						for (int i = 0; i < rows.Length; i++)
						{
							// A marker that matches through several rows is added once.
							uint entID = (uint)rows[i]["EntityID"];
							if (!entityID.Contains(entID))
								entityID.Add(entID);
						}
					}
					entityIDList.Add(entityID);
				}
				catch (Exception ex)
				{
					Application.Message.Debug(ex.Message);

					//該当なし
					break;
				}
			}

			try
			{
				// WhereTypes gives the condition structure, including "|", "(" and ")" entries,
				// which decides how the lists combine.
				List<string> filterTypeNames = new List<string>(words.WhereTypes);
				return GetUnionIDs(filterTypeNames, entityIDList);
			}
			catch (Exception ex)
			{
				Application.Message.Debug(ex.Message);

			}

			return new UInt32Collection();
		}

		/// <summary>
		/// Combines the IDs found for each condition as the condition lists say: conditions side by
		/// side must all hold (the IDs common to them), "|" joins alternatives (the IDs of either),
		/// and brackets group. idLists runs parallel to types (a structure entry's list is empty);
		/// a condition with no list (the search stopped at a bad filter) finds nothing.
		/// </summary>
		private UInt32Collection GetUnionIDs(List<string> types, List<UInt32Collection> idLists)
		{
			int index = 0;
			// Example: types A, B, |, C with idLists {1,2}, {2,3}, {}, {3}. A and B give {2}, and
			// the "|" adds C's {3}, so the result is {2,3}.
			UInt32Collection result = GetUnionIDsOr(types, idLists, ref index);
			while (index < types.Count)
			{
				// A ")" with no "(" before it is passed over; what follows is joined as one more
				// condition.
				index++;
				result = IntersectIDs(result, GetUnionIDsOr(types, idLists, ref index));
			}
			return result;
		}

		/// <summary>
		/// Parses one alternative group: the first and-group, then each further and-group after a
		/// "|" is unioned in. The first group's order is kept and only unseen IDs are appended.
		/// Stops at a ")" or at the end, leaving index on it.
		/// </summary>
		private static UInt32Collection GetUnionIDsOr(List<string> types, List<UInt32Collection> idLists, ref int index)
		{
			UInt32Collection result = GetUnionIDsAnd(types, idLists, ref index);
			while (index < types.Count && types[index] == "|")
			{
				index++;
				UInt32Collection other = GetUnionIDsAnd(types, idLists, ref index);
				foreach (uint id in other)
				{
					if (!result.Contains(id))
					{
						result.Add(id);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Intersects consecutive conditions until "|", ")" or the end. A "(" recurses into a full
		/// or-group and consumes its closing bracket when there is one. An index past idLists
		/// counts as an empty list. A group with no conditions, such as "()" or a leading "|",
		/// yields an empty collection.
		/// </summary>
		private static UInt32Collection GetUnionIDsAnd(List<string> types, List<UInt32Collection> idLists, ref int index)
		{
			UInt32Collection result = null;
			while (index < types.Count && types[index] != "|" && types[index] != ")")
			{
				UInt32Collection ids;
				if (types[index] == "(")
				{
					index++;
					ids = GetUnionIDsOr(types, idLists, ref index);
					if (index < types.Count && types[index] == ")")
					{
						index++;
					}
				}
				else
				{
					ids = index < idLists.Count ? idLists[index] : new UInt32Collection();
					index++;
				}
				// The first list is copied because GetUnionIDsOr adds to the returned collection;
				// returning the idLists entry itself would change it.
				result = result == null ? CopyIDs(ids) : IntersectIDs(result, ids);
			}
			return result ?? new UInt32Collection();
		}

		private static UInt32Collection CopyIDs(UInt32Collection ids)
		{
			UInt32Collection result = new UInt32Collection();
			result.AddRange(ids);
			return result;
		}

		/// <summary>
		/// Keeps the IDs of ids that also appear in others, in the order of ids; an empty side
		/// gives an empty result.
		/// </summary>
		private static UInt32Collection IntersectIDs(UInt32Collection ids, UInt32Collection others)
		{
			UInt32Collection result = new UInt32Collection();
			foreach (uint id in ids)
			{
				if (others.Contains(id))
				{
					result.Add(id);
				}
			}
			return result;
		}

		/// <summary>
		/// 条件に一致するか確認する
		/// </summary>
		/// <param name="setting">"search setting"</param>
		/// <param name="marker">"Marker entity"</param>
		/// <returns>"一致していた場合は真"</returns>
		public bool IsMatchMarkerEntity(DataLinkSetting setting, Marker marker)
		{
			// The marker must first be among the entity IDs the marker panel returns for the
			// target filter texts, checked under key 0. It is then run alone through
			// SearchMarkerEntities with words built from the keyword and match type, and it
			// matches when any ID comes back.
			var manager = this.database.MarkerPanel;

			// 1.レブロ指定マーカーチェック
			string[] attrValues = setting.RebroSearch.MarkerTarget.GetFilterTexts();
			if (!manager.GetFullItemCollection().GetEntityIDs(attrValues).Contains(0, marker.ID))
			{
				return false;
			}

			DbEntities temp = new DbEntities();
			temp.Add(marker);
			// 2.検索文字列取得
			DataLinkSearchWords words = DataLinkGetSearchWordSQL(
				setting.RebroSearch.SearchKeyWord,
				setting.RebroSearch.MatchType);
			// 3.SQL検索コード
			bool result = this.SearchMarkerEntities(temp, words, setting.RebroSearch.MarkerSearchingSettings).Count > 0;

			return result;
		}


	
		/// <summary>
		/// Lists the property IDs describing a board's parent. The parent classification property
		/// comes first, then one secondary table property for each secondary item of the parent's
		/// board type, skipping bottom panel list, custom dependent and panel circuit tables.
		/// Returns an empty collection when there is no parent, no reference type setting, or no
		/// type info for the parent's type.
		/// </summary>
		public System.Collections.Specialized.StringCollection GetElParentBoardSecondaryPropertyIDs(ElectricBoardManagementInfoBoardItem boardItem)
		{
			ElectricBoardManagementInfoBoardItem parentBoardItem = boardItem.ParentBoardItem;
			if (parentBoardItem == null)
			{
				return new System.Collections.Specialized.StringCollection();
			}
			ElectricBoardManagementInfo manager = Database.ElectricBoardManagementInfo;
			ElectricBoardTypeSetting typeSetting = manager.ReferenceBoardTypeSetting;
			if (typeSetting == null)
			{
				return new System.Collections.Specialized.StringCollection();
			}
			ElectricBoardTypeSettingTypeInfo typeInfo = null;
			typeSetting.TryGetTypeInfo(parentBoardItem.BoardTypeID, ref typeInfo);
			if (typeInfo != null)
			{
				System.Collections.Specialized.StringCollection propertyList = new System.Collections.Specialized.StringCollection();
				string propertyIDParentClassification = ElectricBoardManagementInfo.CreateParentClassificationPropertyID(parentBoardItem.BoardClassificationID);
				propertyList.Add(propertyIDParentClassification);

				foreach (ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo in typeInfo.SecondaryItemList)
				{
					if (secondaryItemInfo.ItemType != ElectricBoardTypeSettingSecondaryItemType.BottomPanelListTable && 
						secondaryItemInfo.ItemType != ElectricBoardTypeSettingSecondaryItemType.CustomDependentTable && 
						secondaryItemInfo.ItemType != ElectricBoardTypeSettingSecondaryItemType.ElectricBoardPanelCircuitTable)
					{
						string propID = ElectricBoardManagementInfo.CreateSecondaryTablePropertyID(typeInfo.TypeId, secondaryItemInfo);
						propertyList.Add(propID);
					}
				}
				return propertyList;
			}

			return new System.Collections.Specialized.StringCollection();
		}

		#endregion

		#region Excel

		/// <summary>
		/// Saves with a format chosen by the extension, compared in lower case. .xlsm uses
		/// macro-enabled Open XML and .xls the Excel 97-2003 binary format; any other extension
		/// gets plain Open XML under the given name.
		/// </summary>
		public void SaveWorkBookAsExcelFile(IWorkbook workBook, string saveFilePath)
		{
			Uri result;

			// A path that is not an absolute URI, such as a relative path, is rejected with
			// DirectoryNotFoundException before anything is written.
			if (!Uri.TryCreate(saveFilePath, UriKind.Absolute, out result))
			{
				throw new DirectoryNotFoundException();
			}
			
			string extensionName = Path.GetExtension(saveFilePath).ToLower();


			if (extensionName == ".xlsm")
			{
				workBook.SaveAs(saveFilePath, FileFormat.OpenXMLWorkbookMacroEnabled);
			}
			else if (extensionName == ".xls")
			{
				workBook.SaveAs(saveFilePath, FileFormat.Excel8);
			}
			else
			{
				workBook.SaveAs(saveFilePath, FileFormat.OpenXMLWorkbook);
			}
		}

		/// <summary>
		/// Resolves the board type text in this order: BoardType if set; otherwise, when
		/// BoardTypeID is non-zero, the name of the matching type in the database type setting
		/// (empty if none matches or there is no setting). BoardTypeName is used only when the ID
		/// is zero. Returns empty for a null link or when nothing applies.
		/// </summary>
		public string GetElBoardTypeText(DataLinkElBoardLink elBoardLink)
		{
			if (elBoardLink == null)
			{
				return "";
			}

			if (!String.IsNullOrEmpty(elBoardLink.BoardType))
			{
				return elBoardLink.BoardType;
			}

			if (elBoardLink.BoardTypeID != 0)
			{
				ElectricBoardTypeSetting setting = Database.ElectricBoardTypeSetting;
				if (setting == null)
				{
					return "";
				}

				foreach (ElectricBoardTypeSettingTypeInfo type in Database.ElectricBoardTypeSetting.TypeList)
				{
					if (type.TypeId == elBoardLink.BoardTypeID)
					{
						return type.TypeName;
					}
				}
			}
			else if (!String.IsNullOrEmpty(elBoardLink.BoardTypeName))
			{
				return elBoardLink.BoardTypeName;
			}

			return "";
		}


		/// <summary>
		/// Handler with the signature of a file dialog's CancelEventArgs event. When the chosen
		/// Excel file has a sheet that is not a worksheet, it shows an error and sets Cancel.
		/// </summary>
		public static void ExistsNotWorksheetInExcel(object sender, CancelEventArgs e)
		{
			FileDialog fileDialog = sender as FileDialog;
			if (fileDialog != null)
			{
				if (DataLinkSetting.ExistsNotWorksheetInExcel(fileDialog.FileName))
				{
					Application.MessageBox.ShowError("ワークシートでないシートが含まれているExcelファイルは指定できません。", fileDialog.Title);
					e.Cancel = true;
				}
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Fills workBook from searchResults and returns it, or stocks an error message and returns
		/// null when anything throws. The workbook passed in is changed in place: cell frames are
		/// cleared, sheets are added, and values, static texts and board data are written.
		/// </summary>
		protected IWorkbook DataLinkCreateWorkbook(DataLinkSetting dataLinkSetting, DataLinkKeyCategorize searchResults, IWorkbook workBook, uint boardClassificationID, int chartCurrentPageNo, DataLinkWorksheetCopyManager sheetCopyManager, DataLinkShapeManager shapeManager)
		{
			try
			{
				ClearWorkBookDataInCellFrames(dataLinkSetting, workBook, null);

				if (dataLinkSetting.ExcelSetting.ElBoardLink != null)
				{
					// CircuitTypeBuffer is reset so a buffer left from an earlier fill is not
					// reused.
					dataLinkSetting.ExcelSetting.ElBoardLink.CircuitTypeBuffer = null;
				}

				DataLinkTargetCellRange cellRanges = dataLinkSetting.ExcelSetting.CellRange;

				StringCollection errorPropertyIDs = new StringCollection();

				string firstSheetName = cellRanges.MainRange.SheetName;
				// Names for added sheets are produced from the last cell range's sheet name.
				DataLinkSheetnameManager sequenceCopySheetnameManager = new DataLinkSheetnameManager(cellRanges.GetRange(cellRanges.Count - 1).SheetName);

				DataLinkFloorRooms floorRooms = null;
				if (dataLinkSetting.ExcelSetting.IsDefinedRefineKeys() && dataLinkSetting.ExcelSetting.IsRoomFloorFromDrawing)
				{
					//エクセルファイルに「部屋床性」の項目がある場合、解析前に各シートの部屋床性種類数を取得し
					//コピーシート数を調整する。
					DataLinkPartsCountFromDrawingSetup(dataLinkSetting, cellRanges, searchResults, workBook, false, sheetCopyManager, ref floorRooms);
				}
				else
				{
					// Each sheet-adding loop stops when AddNewSheetInDataLinkWorkbookDefault
					// returns false, so a failed add cannot loop forever; the workbook may then
					// have fewer ranges than results.
					while (searchResults.Count > cellRanges.Count)
					{
						if (!AddNewSheetInDataLinkWorkbookDefault(workBook, cellRanges, sequenceCopySheetnameManager))
							break;
					}

					int requestCellRanges = Chart.GetRequestDataLinkCellRanges(Database, workBook, dataLinkSetting.ExcelSetting, searchResults, boardClassificationID);
					while (requestCellRanges > cellRanges.Count)
					{
						if (!AddNewSheetInDataLinkWorkbookDefault(workBook, cellRanges, sequenceCopySheetnameManager))
							break;
					}
				}

				// The zero-based page number must be a valid sheet index: page 2 needs at least 3
				// sheets.
				while (chartCurrentPageNo >= workBook.Sheets.Count)
				{
					if (!AddNewSheetInDataLinkWorkbookDefault(workBook, cellRanges, sequenceCopySheetnameManager))
						break;
				}

				dataLinkSetting.ExcelSetting.CellRange = cellRanges;


				DataLinkPictureManager pictureManager = new DataLinkPictureManager();
				StringCollection usedSheetNameList = new StringCollection();

				// isNotProgress carries the result of OverwriteRefineKeys from one first-visited
				// sheet to the next, where it becomes isFirst.
				bool isFirst = false;
				bool isNotProgress = false;
				int targetIndex = 0;
				// Each pass of this loop walks every cell range once and then advances targetIndex
				// by cellRanges.Count. With 3 ranges, passes start at 0, 3 and 6, and range rIndex
				// in a pass serves cell range index rIndex + targetIndex.
				while (targetIndex < searchResults.Count)
				{
					UInt32Collection elBoardIdCollection = null;
					// indexProgress starts at 0 in each pass. Once SetElBoardDataToExcel makes it
					// non-zero, the later ranges of the pass are fed board data instead of a new
					// search result.
					int indexProgress = 0;

					int rIndex = 0; // cell ranges index
					int offset = 0;

					while (rIndex < cellRanges.Count)
					{
						DataLinkCellRange range = cellRanges.GetRange(rIndex);
						var sheet = workBook.Worksheets[range.SheetName];

						// The range's sheet is made active; the static-text writes below likewise
						// select a sheet and then write through ActiveWorksheet.
						sheet.Select();

						if (indexProgress == 0)
						{
							string beforeSheetName = "";

							bool clone = false;
							// Floor and room handling runs only on the first visit to each sheet
							// name.
							if (!usedSheetNameList.Contains(range.SheetName))
							{
								usedSheetNameList.Add(range.SheetName);
								clone = true;
								if (rIndex > 0)
								{
									beforeSheetName = cellRanges.GetRange(rIndex - 1).SheetName;
								}

								if (floorRooms != null)
								{
									bool indexProgress2 = true;
									bool isForWideExpand = false;
									// On a sheet marked for wide expand, whether names are written
									// also depends on floorRooms.IsIndexProgressing.
									if (sheetCopyManager.TryGetForWideExpand(range.SheetName, ref isForWideExpand) && isForWideExpand)
									{
										indexProgress2 = floorRooms.IsIndexProgressing && indexProgress2;
									}
									// Floor/room names are written only on the first sheet or a
									// sheet cloned from it; the empty variant is written when
									// index progress is off.
									if (range.SheetName == firstSheetName || sheetCopyManager.IsClone(range.SheetName, firstSheetName))
									{
										if (indexProgress2)
										{
											DataLinkWriteFloorRoomName(workBook, dataLinkSetting.ExcelSetting, floorRooms, range);
										}
										else
										{
											DataLinkWriteEmptyFloorRoomName(workBook, dataLinkSetting.ExcelSetting, floorRooms, range);
										}
									}
									isFirst = isNotProgress;
									floorRooms.OverwriteRefineKeys(dataLinkSetting.ExcelSetting, !indexProgress2, ref isNotProgress);

									// When isFirst is set and the previous range's sheet is known,
									// offset grows by that sheet's range count, shifting later
									// cell ranges to lower key indexes.
									if (!String.IsNullOrEmpty(beforeSheetName) && isFirst)
									{
										offset += cellRanges.GetRangeCount(beforeSheetName);
									}
								}
							}

							Dictionary<string, DataLinkCellAddress> attrItems = dataLinkSetting.ExcelSetting.GetAttrItemsInRange(rIndex);
							List<DataLinkKeyEntity> keyEntities = null;
							int aindex = rIndex + targetIndex;
						
							// Maps this cell range index to a key index lowered by offset:
							// targetIndex 3, rIndex 1 and offset 1 map cell range 4 to key 3.
							searchResults.SetCellRangeIndexKeyIndex(aindex, aindex - offset);
							List<string> currentKeyCategories = null;
							int searchResultIndex = 0;
							// keyEntities stays null when the mapping gives no index or the index
							// is past the keyword list.
							if (searchResults.TryGetIndexFromCellRangeIndex(aindex, ref searchResultIndex))
							{
								if (searchResultIndex < searchResults.DataLinkKeyWord.Count)
								{
									currentKeyCategories = searchResults.DataLinkKeyWord[searchResultIndex].KeyCategories;
									keyEntities = searchResults[currentKeyCategories];
								}
							}


							// Cleared so board IDs from an earlier range are not reused here;
							// GetEntitiesByDataLinkKeyEntities sets it by ref.
							elBoardIdCollection = null;

							DbEntitiesDictionary dbEntitiesDictionary = GetEntitiesByDataLinkKeyEntities(dataLinkSetting.ExcelSetting, keyEntities, ref elBoardIdCollection);

							foreach (string propertyID in attrItems.Keys)
							{
								DataLinkCellAddress cellAddress = attrItems[propertyID];

								bool result;
								bool asMarkerMultiCell = false;
								// Marker links write multi-cell properties through their own
								// writer; every other property uses the single-cell writer.
								if (dataLinkSetting.Type == DataLinkSetting.TypeFlag.Marker)
								{
									asMarkerMultiCell = Chart.IsDataLinkMarkerMultiCellProperty(propertyID);
									if (asMarkerMultiCell)
									{
										result = DataLinkWriteExcelForMarkerMultiCell(workBook, dbEntitiesDictionary, propertyID, dataLinkSetting, cellAddress);
									}
									else
									{
										result = DataLinkWriteExcelForSingleCell(workBook, dbEntitiesDictionary, elBoardIdCollection, propertyID, dataLinkSetting.ExcelSetting, cellAddress, pictureManager, shapeManager);
									}
								}
								else
								{
									result = DataLinkWriteExcelForSingleCell(workBook, dbEntitiesDictionary, elBoardIdCollection, propertyID, dataLinkSetting.ExcelSetting, cellAddress, pictureManager, shapeManager);
								}

								// A property that fails to write is recorded once, and all
								// failures are reported together in one stocked error after the
								// passes end.
								if (!result)
								{
									if (!errorPropertyIDs.Contains(propertyID))
									{
										errorPropertyIDs.Add(propertyID);
									}
								}
							}

							// Static texts are written only when the range produced at least one
							// entity. A text whose write throws is skipped without stopping the
							// rest.
							if (dbEntitiesDictionary.EntitiesCount > 0)
							{
								DataLinkStaticTextItem[] staticTextItems = dataLinkSetting.ExcelSetting.GetStaticTextsInRange(rIndex);
								for (int i = 0; i < staticTextItems.Length; i++)
								{
									DataLinkStaticTextItem staticTextItem = staticTextItems[i];
									DataLinkCellAddress addr = staticTextItem.Addr;
									try
									{
										var sheetName2 = addr.SheetName;
										var sheet2 = workBook.Worksheets[sheetName2];
										sheet2.Select();
										string text = staticTextItem.Text;
										int column = addr.Column;
										int row = addr.Row;
										workBook.ActiveWorksheet.Cells[row, column].Value = text;
									}
									catch (Exception)
									{
									}
								}
							}
						}
						else
						{
							// While board data is progressing, this range gets no search result of
							// its own, so offset grows by one and the mapping skips it.
							// elBoardIdCollection still holds the previous range's boards and is
							// passed on below.
							offset++;
							searchResults.SetCellRangeIndexKeyIndex(rIndex + targetIndex, rIndex - offset + targetIndex);
						}

						if (elBoardIdCollection != null)
						{
							// Writes board data for the range; indexProgress comes back updated
							// and decides whether the next range continues with these boards.
							SetElBoardDataToExcel(elBoardIdCollection, dataLinkSetting.ExcelSetting, range, workBook, boardClassificationID, ref indexProgress);
						}

						rIndex++;
					}

					targetIndex += (cellRanges.Count - 1) + 1;
				}

				SelectFirstSheet(workBook, cellRanges);

				if(errorPropertyIDs.Count > 0)
				{
					Application.Message.Stock.Error(DataLinkCreateFailedMappingWarningText(errorPropertyIDs.ToArray(), true));
				}
			}
			catch (Exception ex)
			{
				Application.Message.Stock.Error(string.Format("Excelブックの作成に失敗しました({0})", ex.Message));
				return null;
			}
			return workBook;
		}

		#endregion
	}
}
