/*
 * Builds RGF family mappings from a mapping workbook. The overload without a file path first picks
 * the newest RGFMapping*.xlsx across the shared parts folder, the program-default folder and an
 * optional temporary folder. It keeps only that file in the shared folder and passes its path to
 * the file loader. The file loader reads an optional Settings sheet into a category-name to
 * BuiltInCategory table, then scans the first worksheet for family blocks located through named
 * header cells. Each block's parameter, point, axis and connector cells fill one settings object,
 * and every item row of the block becomes a mapping marked UseRGF. Cell problems are collected as
 * debug error cells instead of failing the load, and FamilyMappingsCopyTo later swaps these
 * mappings into another mapping set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;

using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;

using ValleLia.Commands.RebroLink.RevitEnum;
using SpreadsheetGear;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.RebroLink
{
	public class RevitMEPRGFMappings : RevitMEPMappings
	{
		/// <summary>
		/// 丸でくくった数字１～20
		/// </summary>
		const string chainNumbers = "０①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";

		/// <summary>
		/// The sheet loader maps each member to the column index of its header. The row-range scan
		/// checks every member except category and group, so a value in any other column, Note
		/// included, keeps a block and the empty-row counter alive.
		/// </summary>
		private enum SettingColumn
		{
			FamilyCategory,		// カテゴリー
			FamilyGroup,		// グループ
			FamilyName,			// ファミリ名
			PartsFolderFullID,	// パーツフォルダ
			FamilyType,			// タイプ名
			PropertyKeyName,	// 内部管理用プロパティキー名
			PropertyKeyValue,   // 内部管理用プロパティキー値
			PartsItemID,        // アイテムID
			MappingAxisName,	// 軸の項目名
			MappingAxisData,	// 軸の設定値
			MappingPointName,	// 点の項目名
			MappingPointData,	// 点の設定値
			MappingParamName,	// 変形パラメータ名
			MappingParamData,	// 変形パラメータ値
			MappingConnectRectDuctName,	// 角ダクト接続口項目名
			MappingConnectRectDuctData,	// 角ダクト接続口設定値
			MappingConnectCircleDuctName,	// 丸ダクト接続口項目名
			MappingConnectCircleDuctData,	// 丸ダクト接続口設定値
			MappingConnectPipeName,		// 配管接続口項目名
			MappingConnectPipeData,		// 配管接続口設定値
			AccessoryMachineFoundationHeader,   // 架台使用有無
			Note
		}

		/// <summary>
		/// The database and parts cache go to the base; both are used later to resolve parts
		/// folders and to construct each mapping.
		/// </summary>
		public RevitMEPRGFMappings(Database database, LoadPartsCache partsCache) : base(database, partsCache)
		{
		}

		/// <summary>
		/// Raised twice by the file loader, once before opening the workbook and once after it
		/// opens, each time with null event args.
		/// </summary>
		public event EventHandler PerformStep;

		# region 内部処理でのデバッにグクラス

		/// <summary>
		/// Keys are "family ⇒ folder ID", with " (2)", " (3)" and so on appended for repeats. X and
		/// Width cover columns from the family-name column through the pipe connector value column,
		/// while Y and Height give the block's first row and row count.
		/// </summary>
		public Dictionary<string, Rectangle> DebugLoadedMappingRects
		{
			get => debugLoadedMappingRects;
		}	// 解析解析したマッピング情報のExcelシート内の座標と矩形範囲
		private Dictionary<string, Rectangle> debugLoadedMappingRects = new Dictionary<string, Rectangle>();

		/// <summary>
		/// Each entry is a cell position, with X the column and Y the row, plus a message; the
		/// offending rows are skipped but the load still succeeds.
		/// </summary>
		public List<Tuple<Point, string>> DebugLoadedErrorCells
		{
			get => debugLoadedErrorCells;
		}
		private List<Tuple<Point, string>> debugLoadedErrorCells = new List<Tuple<Point, string>>();
		#endregion

		/// <summary>
		/// Filled from the Settings sheet; a category cell with no entry here gives
		/// BuiltInCategory.INVALID on the resulting mappings.
		/// </summary>
		private Dictionary<string, BuiltInCategory> nameToBuiltInCategories = new Dictionary<string, BuiltInCategory>();

		/// <summary>構築したファミリ＋タイプをロードしたExcelファイル名</summary>
		public string LoadExcelFileName { get => loadExcelFileName; }
		/// <summary>
		/// Reset to empty at the start of each file load and set only after success, so it stays
		/// empty after a failed load.
		/// </summary>
		private string loadExcelFileName;
		public string ExcelContentsLastUpdate { get => excelContentsLastUpdate; }

		/// <summary>
		/// Write time of the workbook chosen by the folder-scanning overload; a difference from it
		/// is what sets the updated flag.
		/// </summary>
		private DateTime loadExcelLastUpdate;
		/// <summary>
		/// Text of cell A1 of the mapping sheet, reordered from a/b/c to c/a/b when it has exactly
		/// three slash-separated parts, or "Unkown" when A1 is empty.
		/// </summary>
		private string excelContentsLastUpdate;

		#region 解析処理

		/// <summary>
		/// A name absent from the Settings table returns INVALID rather than throwing.
		/// </summary>
		private BuiltInCategory LoadXlsx_GetBuiltInCategory(string categoryName)
		{
			BuiltInCategory builtInCategory = 0;
			if (!nameToBuiltInCategories.TryGetValue(categoryName, out builtInCategory))
			{
				return BuiltInCategory.INVALID;
			}
			return builtInCategory;
		}

		/// <summary>
		/// Returns the trimmed cell text, or an empty string when the value is null or only
		/// whitespace, so callers can test every cell with string.IsNullOrEmpty.
		/// </summary>
		private string LoadXlsx_ReadSheet_GetCellString(IWorksheet workSheet, int row, int column)
		{
			string text;
			object value = workSheet.Cells[row, column].Value;
			if (value == null)
			{
				return "";
			}
			text = value.ToString();
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			text = text.Trim();
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			if (text.Length < 1)
			{
				return "";
			}
			return text;
		}

		/// <summary>
		/// Finds how many rows from dataStart belong to one family block, returning false if none
		/// do. The block ends before the first row whose family name or folder ID is filled and
		/// differs from the block's values, or whose type name is filled after a row with a blank
		/// type. Typed rows followed by blank-type rows therefore form one block. Example: with
		/// types in rows 10 and 11, a blank type in 12 and a new type in 13 (no new family or
		/// folder), dataCount is 3.
		/// </summary>
		private bool LoadXlsx_ReadSheet_NextMappingRowRange(IWorksheet workSheet, Dictionary<SettingColumn, int> columns, int dataStart, ref int dataCount, string familyName, string partsFolderID)
		{
			dataCount = 0;
			SettingColumn settingColumn;
			int row;
			

			string text;
			int emptyRowCount = 0;
			// Once a row has no type name this stays true across rows; it is cleared only by a
			// filled type while it is still false, and a filled type seen while it is true ends
			// the block.
			bool isTypeEmpty = false;
			row = dataStart;
			// emptyRowCount counts rows in a row with no non-empty checked cell, and any filled cell resets
			// it. After 100 such rows the scan stops and the trailing blank rows are left out of
			// dataCount. For example, if the scan starts at row 10 and stops at 110 after the last
			// filled row 9 + 1, the count is 110 - 100 - 10 = 0 and the method returns false.
			while (emptyRowCount < 100)
			{
				emptyRowCount++;
				// Enum.GetValues yields the members in declaration order, and each continue inside
				// the switch moves to the next column without clearing isTypeEmpty.
				foreach (object value in Enum.GetValues(typeof(SettingColumn)))
				{
					settingColumn = (SettingColumn)value;
					switch (settingColumn)
					{
						case SettingColumn.FamilyCategory:
						case SettingColumn.FamilyGroup:
							// カテゴリーとグループは調べない
							continue;
						default:
							text = LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[settingColumn]);
							if (string.IsNullOrEmpty(text))
							{
								if (settingColumn == SettingColumn.FamilyType)
								{
									isTypeEmpty = true;
								}
								continue;
							}
							// Any non-empty checked cell, matching or not, gives the scan another
							// 100 rows.
							emptyRowCount = 0;
							if (settingColumn == SettingColumn.FamilyName)
							{
								if (familyName == text)
								{
									continue;
								}
							}
							else if (settingColumn == SettingColumn.PartsFolderFullID)
							{
								if (partsFolderID == text)
								{
									continue;
								}
							}
							else
							{
								if (settingColumn != SettingColumn.FamilyType)
								{
									continue;
								}
								if (!isTypeEmpty)
								{
									// This break leaves only the switch, so the flag reset after
									// it runs before the next column is checked.
									break;
								}
							}
							// The block stops before the current row. At dataStart itself the
							// family name and folder ID match the caller's values and the type
							// flag starts false, so a return here yields at least 1.
							dataCount = row - dataStart;
							return true;	// 終了
					}
					isTypeEmpty = false;
				}
				row++;
			}
			// At exit, row sits 100 rows past the last row with any checked value, so subtracting
			// the empty rows counts through that row. Example: with dataStart 10 and last filled
			// row 14, row ends at 115, giving 115 - 100 - 10 = 5.
			dataCount = row - emptyRowCount - dataStart;
			return dataCount >= 1;
		}

		/// <summary>
		/// Reads one connector kind's label/value column pair over the block rows and stores each
		/// accepted row as Connector.&lt;type&gt;.&lt;label&gt; in the shared settings. A label
		/// must start with a circled number, then give a purpose name, optionally followed by an
		/// option after its last ASCII space. The purpose must exist in the application's purpose
		/// list under ダクト or 配管. Example: pipe label "①冷媒 液" gives purpose 冷媒 and option 液, stored
		/// under the key Connector.Pipe.①冷媒 液.
		/// </summary>
		private void LoadXlsx_ReadSheet_ReadMappingData_GetConnectorMapping(IWorksheet workSheet, Dictionary<SettingColumn, int> columns, SettingsProvider mappingSettings, string connectorType, int dataStart, int dataCount)
		{
			int dataEnd, row;
			int connectorIDColumn = 0, connectorNameColumn = 0;
			string purpose = "";
			if (connectorType== "RectDuct")
			{
				purpose = "ダクト";
				connectorIDColumn = columns[SettingColumn.MappingConnectRectDuctName];
				connectorNameColumn = columns[SettingColumn.MappingConnectRectDuctData];
			}
			else if (connectorType == "CircleDuct")
			{
				purpose = "ダクト";
				connectorIDColumn = columns[SettingColumn.MappingConnectCircleDuctName];
				connectorNameColumn = columns[SettingColumn.MappingConnectCircleDuctData];
			}
			else if (connectorType == "Pipe")
			{
				purpose = "配管";
				connectorIDColumn = columns[SettingColumn.MappingConnectPipeName];
				connectorNameColumn = columns[SettingColumn.MappingConnectPipeData];
			}

			string connectorID;
			string connectorName;
			// Holds the last stored connector value so that a 〃 cell repeats it; before any row is
			// stored it is empty, so a leading 〃 stores an empty value.
			string text = "";
			string connectorDiameter;
			string purposeStr;
			Point point;
			dataEnd = dataStart + dataCount;
			text = "";
			for (row = dataStart; row < dataEnd; row++)
			{
				connectorID = LoadXlsx_ReadSheet_GetCellString(workSheet, row, connectorIDColumn);
				if (!string.IsNullOrEmpty(connectorID))
				{
					int result;
					// Labels that parse as whole numbers are skipped without an error entry.
					if (!int.TryParse(connectorID, out result))
					{
						connectorName = LoadXlsx_ReadSheet_GetCellString(workSheet, row, connectorNameColumn);
						if (!string.IsNullOrEmpty(connectorName))
						{
							if (connectorName == "〃")
							{
								connectorName = text;
							}
							// Only the first UTF-16 character is taken; each circled number in the
							// table is a single character.
							var chainNumber = connectorID.Substring(0, 1);
							if (chainNumbers.IndexOf(chainNumber) <= 0)
							{
								point = new Point(connectorIDColumn, row);
								debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "接続口番号が入力されていない"));
								continue;
							}
							// 先頭の丸付数字を除去する
							purposeStr = connectorID.Substring(1);
							connectorDiameter = "";
							// 「用途 」の後ろの文字列がオプションかを調べる
							int spaceIndex = connectorID.LastIndexOf(' ');
							if (spaceIndex >= 0)
							{
								// スペース以降をオプションとして解析
								connectorDiameter = connectorID.Substring(spaceIndex + 1);
								// スペース以前を用途名称として解析
								purposeStr = connectorID.Substring(1, spaceIndex - 1);
							}
							// 用途名称は登録済みかを確認
							if (ValleLia.Application.PurposeList.GetPurposeItem(purpose, purposeStr) == null)
							{
								if (purposeStr.IndexOf('　') >= 0)
								{
									point = new Point(connectorIDColumn, row);
									debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "全角スペースが指定されている"));
								}
								else
								{
									point = new Point(connectorIDColumn, row);
									debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "未定義の用途"));
								}
								continue;
							}
							// オプションを確認、ガス・液は配管の冷媒以外には設定できない
							if (!(connectorDiameter == "Ｗ" || connectorDiameter == "Ｈ" || connectorDiameter == "液" || connectorDiameter == "ガス" || connectorDiameter == "吸入ガス" || connectorDiameter == "吹出ガス"))
							{
								// An empty option is allowed for every connector kind; any other
								// value outside the known list is an error.
								if (!string.IsNullOrEmpty(connectorDiameter))
								{ // 未定義
									point = new Point(connectorIDColumn, row);
									var option = "\"";
									debugLoadedErrorCells.Add(new Tuple<Point, string>(point, $"未定義のオプション \"{connectorDiameter}{option}"));
									continue;
								}
							}
							else if (connectorDiameter == "Ｗ" || connectorDiameter == "Ｈ")
							{
								if (connectorType != "RectDuct")
								{ // 角ダクト接続口以外
									point = new Point(connectorIDColumn, row);
									debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "ＷＨは角ダクト以外の接続口には設定できない"));
									continue;
								}
							}
							else if (connectorDiameter == "液" || connectorDiameter == "ガス" || connectorDiameter == "吸入ガス" || connectorDiameter == "吹出ガス")
							{
								if (connectorType != "Pipe" || purposeStr != "冷媒")
								{ // 配管の冷媒以外
									point = new Point(connectorIDColumn, row);
									debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "ガス・液は冷媒管以外の接続口には設定できない"));
									continue;
								}
							}
							// The key keeps the whole label, circled number and option included,
							// so two rows that differ only in option produce separate keys.
							mappingSettings["Connector." + connectorType + "." + connectorID] = connectorName;
							text = connectorName;
						}
					}
				}
			}
		}

		/// <summary>
		/// シートから一行情報を読み込む
		/// </summary>
		/// <param name="workSheet"></param>
		/// <param name="dataStart"></param>
		/// <param name="dataCount"></param>
		/// <param name="categoryName"></param>
		/// <param name="familyName"></param>
		/// <param name="partsFolder"></param>
		private void LoadXlsx_ReadSheet_ReadMappingData(
				IWorksheet workSheet, 
				Dictionary<SettingColumn, int> columns,
				int dataStart, int dataCount,
				string categoryName, string familyName,
				PartsFolder partsFolder)
		{
			RevitMEPFamilyMapping mapping;
			int dataEnd, row;
			// One settings object collects the parameter, point, axis, connector and foundation
			// values of all block rows, and the same object is passed to every mapping built
			// below.
			SettingsProvider mappingSettings = new SettingsProvider();
			int familyTypeColumn = columns[SettingColumn.FamilyType];
			int propertyKeyNameColumn = columns[SettingColumn.PropertyKeyName];
			int propertyKeyValueColumn = columns[SettingColumn.PropertyKeyValue];
			int partsItemIDColumn = columns[SettingColumn.PartsItemID];

			dataEnd = dataStart + dataCount;
			string paramName;
			string paramValue;
			// Every row with both a parameter name and a value adds Parametric.<name>; the names
			// are not validated here.
			for(row = dataStart; row < dataEnd; row++)
			{
				paramName = LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[SettingColumn.MappingParamName]);
				if (!string.IsNullOrEmpty(paramName))
				{
					paramValue = LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[SettingColumn.MappingParamData]);
					if ( !string.IsNullOrEmpty(paramValue))
					{
						mappingSettings["Parametric." + paramName] = paramValue;
					}
				}
			}

			string pointName;
			string pointData;
			for (row = dataStart; row < dataEnd; row++)
			{
				pointName = LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[SettingColumn.MappingPointName]);
				if (!string.IsNullOrEmpty(pointName))
				{
					// Point items must be exactly X, Y or Z; any other name is recorded as an
					// error cell and its value is ignored.
					if (pointName != "X" && pointName != "Y" && pointName != "Z")
					{
						Point point = new Point(columns[SettingColumn.MappingPointName], row);
						debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "未定義の設定項目"));
						continue;
					}
					pointData = LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[SettingColumn.MappingPointData]);
					if (!string.IsNullOrEmpty(pointData))
					{
						mappingSettings["Point." + pointName] = pointData;
					}
				}
			}
			string axisName;
			string axisData;
			for (row = dataStart; row < dataEnd; row++)
			{
				axisName = LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[SettingColumn.MappingAxisName]);
				if (!string.IsNullOrEmpty(axisName))
				{
					// Axis items accept only the X, Y and Z axis labels, stored as Axis.<label>.
					if (axisName != "Z軸" && axisName != "X軸" && axisName != "Y軸")
					{
						Point point = new Point(columns[SettingColumn.MappingAxisName], row);
						debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "未定義の設定項目"));
						continue;
					}
					axisData = LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[SettingColumn.MappingAxisData]);
					if (!string.IsNullOrEmpty(axisData))
					{
						mappingSettings["Axis." + axisName] = axisData;
					}
				}
			}

			// The three connector kinds are read separately over the same rows, each from its own
			// column pair, all into the same settings.
			LoadXlsx_ReadSheet_ReadMappingData_GetConnectorMapping(workSheet, columns, mappingSettings,
																"RectDuct", dataStart, dataCount);
			LoadXlsx_ReadSheet_ReadMappingData_GetConnectorMapping(workSheet, columns, mappingSettings,
																"CircleDuct", dataStart, dataCount);
			LoadXlsx_ReadSheet_ReadMappingData_GetConnectorMapping(workSheet, columns, mappingSettings,
																"Pipe", dataStart, dataCount);

			// Foundation use is read from the block's first row only. Only the value 無 writes a
			// false flag; any other value leaves the key unset.
			var accessoryMachineFoundation = LoadXlsx_ReadSheet_GetCellString(workSheet, dataStart, 
				columns[SettingColumn.AccessoryMachineFoundationHeader]);
			if (!string.IsNullOrEmpty(accessoryMachineFoundation))
			{
				if (accessoryMachineFoundation == "無")
				{
					mappingSettings.set_Boolean("Accessory.MachineFoundation", false);
				}
			}

			// Resolved once per block from the category carried forward by the sheet loader and
			// stored as the enum's name string.
			BuiltInCategory builtIn = LoadXlsx_GetBuiltInCategory(categoryName);
			var partsFolderIDFullPath = partsFolder.FolderFullID;
			// A row with a blank type name reuses the last type name seen in this block, but only
			// when it has both a property key name and a value; before any named type this stays
			// empty.
			string lastTypeName = "";
			for (row = dataStart; row < dataEnd; row++)
			{
				var partsItemID = LoadXlsx_ReadSheet_GetCellString(workSheet, row, partsItemIDColumn);
				if (string.IsNullOrEmpty(partsItemID))
				{
					continue;
				}
				var typeName = LoadXlsx_ReadSheet_GetCellString(workSheet, row, familyTypeColumn);
				var propertyKeyName = LoadXlsx_ReadSheet_GetCellString(workSheet, row, propertyKeyNameColumn);
				var propertyKeyValue = LoadXlsx_ReadSheet_GetCellString(workSheet, row, propertyKeyValueColumn);
				if (string.IsNullOrEmpty(typeName))
				{
					if (string.IsNullOrEmpty(propertyKeyName) || string.IsNullOrEmpty(propertyKeyValue))
					{
						continue;
					}
					typeName = lastTypeName;
				}
				else
				{
					lastTypeName = typeName;
				}
				// パーツアイテムID検索
				int i = partsFolder.ItemNames.IndexOf(partsItemID);
				// The cell is matched against item names first and, when not found or past the end
				// of ItemIDs, against the IDs themselves. Because the name index is then used as
				// an index into ItemIDs, the two lists are read as parallel.
				if (i < 0 || i >= partsFolder.ItemIDs.Count)
				{
					i = partsFolder.ItemIDs.IndexOf(partsItemID);
					if (i < 0)
					{
						Point point = new Point(partsItemIDColumn, row);
						debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "ItemIDが見つからない"));
						continue;
					}
				}
				var itemID = partsFolder.ItemIDs[i];
				var partsItem = partsFolder.GetPartsItem(itemID);
				if (partsItem == null)
				{
					Point point = new Point(partsItemIDColumn, row);
					debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "パーツアイテムが見つからない"));
					continue;
				}
				// The item's parts ID is the folder's full ID, a backslash and the item ID.
				var folderFullID = $"{partsFolderIDFullPath}\\{itemID}";

				// One mapping is created per item row; UseRGF marks it as coming from this
				// workbook, which FamilyMappingsCopyTo relies on to replace earlier RGF mappings.
				mapping = new RevitMEPFamilyMapping(database, partsCache);
				mapping.BuiltInCategory = builtIn.ToString();
				mapping.FamilyName = familyName;
				mapping.TypeName = typeName;
				if (!string.IsNullOrEmpty(propertyKeyName))
				{
					mapping.PropertyKeys[propertyKeyName] = propertyKeyValue;
				}
				mapping.PartsInfo.PartsID = folderFullID;
				mapping.ReviseAngle = false;
				mapping.RevisePoint = false;
				mapping.Mirrored = false;
				mapping.UseRGF = true;
				mapping.PartsInfo.Parameters.AddByNewly(mappingSettings);
				this.AddFamilyMappingInfo(mapping);
			}
		}

		/// <summary>
		/// ExcelデータからRevit配置ルール設定情報マッピング情報データを作成する
		/// </summary>
		/// <param name="workSheet"></param>
		/// <returns></returns>
		private bool LoadXlsx_ReadSheet(IWorksheet workSheet)
		{
			// Every header is found through a defined name on the sheet; if any lookup yields
			// null, the sheet is rejected with false before any mapping is built. Otherwise, rows
			// below the category header are scanned until 100 consecutive rows have neither family
			// name nor folder ID. Each row that resolves a parts folder starts a block, and the
			// method returns true even when blocks had errors.
			IRange headerNote;
			Dictionary<SettingColumn, int> columns;
			int beginDataRow;
			string sheetName = "";
			PartsFolder partsFolder;
			int rowNo;
			IRange headerCategory;
			IRange headerGroup;
			IRange headerFamilyName;
			IRange headerPartsFolderID;
			IRange headerType;
			IRange headerPropertyKeyName;
			IRange headerPropertyKeyValue;
			IRange headerItemName;
			IRange headerRotateAxis;
			IRange headerRotateAngle;
			IRange headerPointType;
			IRange headerPointValue;
			IRange headerParametricName;
			IRange headerValue;
			IRange headerRectDuctConnectorName;
			IRange headerRectDuctConnectorValue;
			IRange headerCircleDuctConnectorName;
			IRange headerCircleDuctConnectorValue;
			IRange headerConnectorPipeName;
			IRange headerConnectorPipeValue;
			IRange headerAccessoryMachineFoundation;

			// シート上の最終更新表示、日付などが入っている
			IRange l1r1 = workSheet.Cells[0, 0];
			if (!string.IsNullOrEmpty(l1r1.Text))
			{
				excelContentsLastUpdate = l1r1.Text;
				var splited = excelContentsLastUpdate.Split('/');
				if (splited.Count() == 3)
				{
					excelContentsLastUpdate = $"{splited[2]}/{splited[0]}/{splited[1]}";
				}
			}
			else
			{
				excelContentsLastUpdate = "Unkown";
			}
			headerCategory = workSheet.Cells["CategoryNameHeader"];
			headerGroup = workSheet.Cells["GroupNameHeader"];
			headerFamilyName = workSheet.Cells["FamilyNameHeader"];
			headerPartsFolderID = workSheet.Cells["PartsFolderIDHeader"];
			headerType = workSheet.Cells["TypeNameHeader"];
			headerPropertyKeyName = workSheet.Cells["PropertyKeyNameHeader"];
			headerPropertyKeyValue = workSheet.Cells["PropertyKeyValueHeader"];
			headerItemName = workSheet.Cells["ItemNameHeader"];
			headerRotateAxis = workSheet.Cells["RotateAxisHeader"];
			headerRotateAngle = workSheet.Cells["RotateAngleHeader"];
			headerPointType = workSheet.Cells["PointTypeHeader"];
			headerPointValue = workSheet.Cells["PointValueHeader"];
			headerParametricName = workSheet.Cells["ParametricNameHeader"];
			headerValue = workSheet.Cells["ParametricValueHeader"];
			headerRectDuctConnectorName = workSheet.Cells["ConnectorRectDuctNameHeader"];
			headerRectDuctConnectorValue = workSheet.Cells["ConnectorRectDuctValueHeader"];
			headerCircleDuctConnectorName = workSheet.Cells["ConnectorCircleDuctNameHeader"];
			headerCircleDuctConnectorValue = workSheet.Cells["ConnectorCircleDuctValueHeader"];
			headerConnectorPipeName = workSheet.Cells["ConnectorPipeNameHeader"];
			headerConnectorPipeValue = workSheet.Cells["ConnectorPipeValueHeader"];
			headerAccessoryMachineFoundation = workSheet.Cells["AccessoryMachineFoundationHeader"];
			headerNote = workSheet.Cells["NoteHeader"];

			if (headerCategory is null)
			{
				return false;
			}
			if (headerGroup is null)
			{
				return false;
			}
			if (headerFamilyName is null)
			{
				return false;
			}
			if (headerPartsFolderID is null)
			{
				return false;
			}
			if (headerType is null)
			{
				return false;
			}
			if (headerPropertyKeyName is null)
			{
				return false;
			}
			if (headerPropertyKeyValue is null)
			{
				return false;
			}
			if (headerItemName is null)
			{
				return false;
			}
			if (headerRotateAxis is null)
			{
				return false;
			}
			if (headerRotateAngle is null)
			{
				return false;
			}
			if (headerPointType is null)
			{
				return false;
			}
			if (headerPointValue is null)
			{
				return false;
			}
			if (headerParametricName is null)
			{
				return false;
			}
			if (headerValue is null)
			{
				return false;
			}
			if (headerRectDuctConnectorName is null)
			{
				return false;
			}
			if (headerRectDuctConnectorValue is null)
			{
				return false;
			}
			if (headerCircleDuctConnectorName is null)
			{
				return false;
			}
			if (headerCircleDuctConnectorValue is null)
			{
				return false;
			}
			if (headerConnectorPipeName is null)
			{
				return false;
			}
			if (headerConnectorPipeValue is null)
			{
				return false;
			}
			if (headerAccessoryMachineFoundation is null)
			{
				return false;
			}
			if (headerNote is null)
			{
				return false;
			}
			columns = new Dictionary<SettingColumn, int>
			{
				{ SettingColumn.FamilyCategory, headerCategory.Column },
				{ SettingColumn.FamilyGroup, headerGroup.Column },
				{ SettingColumn.FamilyName, headerFamilyName.Column },
				{ SettingColumn.PartsFolderFullID, headerPartsFolderID.Column },
				{ SettingColumn.FamilyType, headerType.Column },
				{ SettingColumn.PropertyKeyName, headerPropertyKeyName.Column },
				{ SettingColumn.PropertyKeyValue, headerPropertyKeyValue.Column },
				{ SettingColumn.PartsItemID, headerItemName.Column },
				{ SettingColumn.MappingAxisName, headerRotateAxis.Column },
				{ SettingColumn.MappingAxisData, headerRotateAngle.Column },
				{ SettingColumn.MappingPointName, headerPointType.Column },
				{ SettingColumn.MappingPointData, headerPointValue.Column },
				{ SettingColumn.MappingParamName, headerParametricName.Column },
				{ SettingColumn.MappingParamData, headerValue.Column },
				{ SettingColumn.MappingConnectRectDuctName, headerRectDuctConnectorName.Column },
				{ SettingColumn.MappingConnectRectDuctData, headerRectDuctConnectorValue.Column },
				{ SettingColumn.MappingConnectCircleDuctName, headerCircleDuctConnectorName.Column },
				{ SettingColumn.MappingConnectCircleDuctData, headerCircleDuctConnectorValue.Column },
				{ SettingColumn.MappingConnectPipeName, headerConnectorPipeName.Column },
				{ SettingColumn.MappingConnectPipeData, headerConnectorPipeValue.Column },
				{ SettingColumn.AccessoryMachineFoundationHeader, headerAccessoryMachineFoundation.Column },
				{ SettingColumn.Note, headerNote.Column }
			};
			// Only the category header's row decides where data starts; the other headers
			// contribute just their columns.
			beginDataRow = headerCategory.Row + 1;
			_ = columns[SettingColumn.PartsFolderFullID];
			int emptyRowCount = 0;

			string familyName;
			string familyIDFull;
			// Category and family name carry forward: a blank cell keeps the value from the last
			// row that had one.
			string category = "";
			rowNo = beginDataRow;
			// emptyRowCount counts consecutive rows without a family name or parts folder ID. It is reset
			// after any row that has one, so parsing stops after 100 blank rows.
			do
			{
				partsFolder = null;
				familyIDFull = "";
				emptyRowCount++;
				var cat = LoadXlsx_ReadSheet_GetCellString(workSheet, rowNo, columns[SettingColumn.FamilyCategory]);
				// カテゴリーは省略されることが多いので、空でない場合にだけ保管しておく
				if (!string.IsNullOrEmpty(cat))
				{
					category = cat;
				}
				familyName = LoadXlsx_ReadSheet_GetCellString(workSheet, rowNo, columns[SettingColumn.FamilyName]);
				var partsFolderID = LoadXlsx_ReadSheet_GetCellString(workSheet, rowNo, columns[SettingColumn.PartsFolderFullID]);

				// continue goes straight to the loop condition, so such rows are counted without
				// resetting, and 100 of them in a row end the scan.
				if (string.IsNullOrEmpty(familyName) && string.IsNullOrEmpty(partsFolderID))
				{
					rowNo++;
					continue;
				}
				if (!string.IsNullOrEmpty(familyName))
				{
					sheetName = familyName;
				}
				if (!string.IsNullOrEmpty(partsFolderID))
				{
					familyIDFull = partsFolderID;

					Database db = database;
					// The folder is looked up with a GUID\\ prefix added to the cell text. A miss
					// is recorded as an error and still resets the empty-row count, but the row is
					// not parsed as a block.
					partsFolder = partsCache.GetPartsFolder(db, "GUID\\" + partsFolderID);
					if (partsFolder == null)
					{
						Point point = new Point(columns[SettingColumn.PartsFolderFullID], rowNo);
						debugLoadedErrorCells.Add(new Tuple<Point, string>(point, "パーツフォルダが見つからない"));
					}
				}

				// 解析開始
				emptyRowCount = 0;
				if (partsFolder != null)
				{
					int dataCount = 0;
					// sheetName may come from an earlier row when this row's family name is blank.
					if (LoadXlsx_ReadSheet_NextMappingRowRange(workSheet, columns, rowNo, ref dataCount, sheetName, familyIDFull))
					{
						var tmpDebugKey = $"{sheetName} ⇒ {familyIDFull}";
						var debugKey = tmpDebugKey;
						int duplicateNumber = 2;
						// Repeated family/folder pairs get a numeric suffix starting at 2, so each
						// block keeps its own debug rectangle.
						if (debugLoadedMappingRects.ContainsKey(tmpDebugKey))
						{
							do
							{
								debugKey = tmpDebugKey + $" ({duplicateNumber})";
								duplicateNumber++;
							}
							while (debugLoadedMappingRects.ContainsKey(debugKey));
						}

						// Width spans the family-name column through the pipe value column
						// inclusive; for example, columns 2 to 19 give a width of 18.
						int width = 1 - columns[SettingColumn.FamilyName];
						width += columns[SettingColumn.MappingConnectPipeData];
						Rectangle debugRect = new Rectangle(columns[SettingColumn.FamilyName], rowNo, width, dataCount);
						debugLoadedMappingRects[debugKey] = debugRect;
						LoadXlsx_ReadSheet_ReadMappingData(workSheet, columns, rowNo, dataCount, category, sheetName, partsFolder);
						// 行スキップ
						rowNo += dataCount - 1;
					}
				}
				// Together with the skip above, this moves to the first row after the block; since
				// dataCount is at least 1 when the range call succeeds, the scan never moves
				// backward. Without a block it advances one row.
				rowNo += 1;
			}
			while (emptyRowCount < 100);

			return true;
		}


		/// <summary>
		/// Excelファイルを読み込む
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool LoadXlsx(string filename)
		{
			// Clearing happens before opening, so a failed load leaves an empty mapping set and no
			// file name.
			loadExcelFileName = "";
			FamilyMappings.Clear();
			IWorkbook workbook;
			
			bool success;
			this.PerformStep?.Invoke(this, null);
			workbook = null;
			try
			{
				// Any exception while opening becomes a false result.
				workbook = Factory.GetWorkbook(filename);
			}
			catch (Exception)
			{
				workbook = null;
			}
			if (workbook == null)
			{
				return false;
			}
			this.PerformStep?.Invoke(this, null);
			try
			{
				success = true;
				// A sheet named Settings is read first, so the category table is ready before the
				// mapping sheet looks up categories.
				for (int i = 0; i < workbook.Worksheets.Count; ++i)
				{
					string settingsName = "Settings";
					if ( workbook.Worksheets[i].Name == settingsName)
					{
						LoadXlsx_ReadSettings(workbook.Worksheets[i]);
					}
				}

				// Mapping rules are taken from the first worksheet, whatever its name.
				if (workbook.Worksheets.Count >= 1)
				{
					success = LoadXlsx_ReadSheet(workbook.Worksheets[0]);
				}
			}
			catch (Exception)
			{
				success = false;
			}
			finally
			{
				// The workbook is closed in finally, so it is released whether parsing succeeds or
				// throws; a null workbook has already returned above.
				workbook.Close();
			}
			if (success)
			{
				loadExcelFileName = filename;
			}
			return success;
		}


		/// <summary>
		/// Excelから設定情報を読みこむ
		/// </summary>
		/// <param name="workSheet"></param>
		/// <returns></returns>
		private bool LoadXlsx_ReadSettings(IWorksheet workSheet)
		{
			// Reads category-name and built-in-category pairs from two named header columns,
			// starting on the row after the category header and stopping at the first row where
			// either cell is blank. Later duplicate names overwrite earlier ones. Unlike the
			// mapping sheet, the headers are not null-checked here; any exception reaches the try
			// in LoadXlsx and fails the load. The result is always true, and the caller ignores
			// it.
			IRange headerCategory;
			IRange headerBuiltInCategory;
			string cellHeaderText;
			int dataStartRowIndex;

			cellHeaderText = "CategoryNameHeader";
			headerCategory = workSheet.Cells[cellHeaderText];
			cellHeaderText = "BuiltInCategoryHeader";
			headerBuiltInCategory = workSheet.Cells[cellHeaderText];

			dataStartRowIndex = headerCategory.Row + 1;

			Dictionary<int, int> columnOrder = new Dictionary<int, int>
			{
				{ 0, headerCategory.Column },
				{ 1, headerBuiltInCategory.Column }
			};

			int rowCount = dataStartRowIndex;
			string categoryName = LoadXlsx_ReadSheet_GetCellString(workSheet, dataStartRowIndex, columnOrder[0]);
			string builtInCategory = LoadXlsx_ReadSheet_GetCellString(workSheet, dataStartRowIndex, columnOrder[1]);
			if (!string.IsNullOrEmpty(categoryName))
			{
				while (!string.IsNullOrEmpty(builtInCategory))
				{
					BuiltInCategory builtIn = StringConvert.ToEnum<BuiltInCategory>(builtInCategory);
					nameToBuiltInCategories[categoryName] = builtIn;
					rowCount += 1;
					categoryName = LoadXlsx_ReadSheet_GetCellString(workSheet, rowCount, columnOrder[0]);
					builtInCategory = LoadXlsx_ReadSheet_GetCellString(workSheet, rowCount, columnOrder[1]);
					if (string.IsNullOrEmpty(categoryName))
					{
						break;
					}
				}
			}
			return true;
		}

		#endregion

		/// <summary>
		/// 添え字に関連づけてマッピング情報資料が存在する、設定を読み込む
		/// </summary>
		public bool LoadXlsx()
		{
			// Uses only the shared and program-default folders and discards the updated flag.
			string tempDir = null;
			var updated = false;
			var result = LoadXlsx(tempDir, ref updated);
			return result;
		}

		/// <summary>
		/// 添え字に関連づけてマッピング情報資料が存在する、設定を読み込む
		/// </summary>
		public bool LoadXlsx(string tempDir, ref bool updated)
		{
			// The newest RGFMapping file already in the shared folder is chosen first, then
			// replaced by any strictly newer file from the program-default folder, then by any
			// strictly newer file from tempDir. Each replacement is copied into the shared folder
			// and the previous choice is deleted. A failure to create, delete or copy returns
			// false without loading.
			updated = false;
			// デフォルト、指定ディレクトリのすべてのファイルから最新の者を選ぶ
			FileInfo newest = null;

			// 共有部品の配置ルールマッピングExcelファイルが存在するか調べる
			// 存在しないならプログラミングデフォルト部品からマッピングExcelファイルをコピーしてくる
			// 最も更新が新しいものを選択しておく

			// まずフォルダがなければ作っておく
			// フォルダ名
			var partsDir = $"{Directories.Parts.Common}RGFMapping";

			// ディレクトリがないと作る
			if (!Directory.Exists(partsDir))
			{
				try
				{
					Directory.CreateDirectory(partsDir);
				}
				catch (Exception)
				{
					return false;
				}
			}
			// 共有部品フォルダのファイルの更新日を比較
			var filenames = Directory.EnumerateFiles(partsDir, "*.xlsx");

			// Every .xlsx file in the shared folder is collected, including ones whose names do
			// not start with RGFMapping, and all but the newest are deleted below.
			List<string> files = new List<string>();
			foreach (var filename in filenames)
			{
				var filter = new FileInfo(filename);
				if( filter.Name.StartsWith("RGFMapping"))
				{
					if (newest != null)
					{
						// The strict comparison keeps the first file found when write times are
						// equal.
						if (filter.LastWriteTime > newest.LastWriteTime)
						{
							newest = filter;
						}
					}
					else
					{
						newest = filter;
					}
				}
				files.Add(filename);
			}

			// 最も最終更新日が新しいコピーファイル以外を全て削除する
			foreach (var file in files)
			{
				if( newest != null)
				{
					if( file == newest.FullName)
					{
						continue;
					}
				}
				try
				{
					File.Delete(file);
				}
				catch (Exception)
				{
					return false;
				}
			}

			// プログラムディレクトリの更新日を比較

			var filenames2 = Directory.EnumerateFiles($"{Directories.Parts.ProgramDefault}RGFMapping", "*.xlsx");

			// This enumeration is not inside a try, so a missing program-default folder raises an
			// exception to the caller instead of returning false.
			foreach (var filename in filenames2)
			{
				var filter = new FileInfo(filename);
				if (filter.Name.StartsWith("RGFMapping"))
				{
					if (newest != null)
					{
						// A default file replaces the current choice only when strictly newer;
						// equal times keep the shared copy.
						if (filter.LastWriteTime <= newest.LastWriteTime)
						{
							// 比較先のExcelファイルが新しいので、何もしない
							continue;
						}
					}

					try
					{
						if (newest != null)
						{
							// The previous choice is deleted before the copy, so after each
							// replacement the shared folder holds just the new copy.
							File.Delete(newest.FullName);
						}
						var newFilename = $"{partsDir}\\{Path.GetFileName(filename)}";
						File.Copy(filename, newFilename, true);
						filter = new FileInfo(newFilename);
					}
					catch (Exception)
					{
						return false;
					}
					newest = filter;
				}
			}

			// Temporary files follow the same rule and are checked last, so a newer one there wins
			// over both folders.
			if (!string.IsNullOrEmpty(tempDir))
			{
				// テンポラリファイルを解析する
				var filesTemp = Directory.EnumerateFiles(tempDir, "*.xlsx");
				foreach (var filename in filesTemp)
				{
					var filter = new FileInfo(filename);
					if (filter.Name.StartsWith("RGFMapping"))
					{
						if (newest != null)
						{
							if (filter.LastWriteTime <= newest.LastWriteTime)
							{
								// 比較先のExcelファイルが新しいので、何もしない
								continue;
							}
						}

						try
						{
							if (newest != null)
							{
								File.Delete(newest.FullName);
							}
							var newFilename = $"{partsDir}\\{Path.GetFileName(filename)}";
							File.Copy(filename, newFilename, true);
							filter = new FileInfo(newFilename);
						}
						catch (Exception)
						{
							return false;
						}
						newest = filter;
					}
				}
			}

			// With no RGFMapping file in any folder, the method returns false and leaves the
			// loaded mappings untouched.
			if (newest == null)
			{
				return false;
			}

			// updated reports only whether the chosen file's write time differs from the one seen
			// on the previous call; the file is reloaded either way.
			if (loadExcelLastUpdate != newest.LastWriteTime)
			{
				loadExcelLastUpdate = newest.LastWriteTime;
				updated = true;
			}

			var resultFilename = newest.FullName;
			return LoadXlsx(resultFilename);
		}
		/// <summary>
		/// Every mapping with UseRGF is removed from each list, keys left empty are dropped, then
		/// all of this object's mappings are added through AddFamilyMappingInfo. Mappings without
		/// UseRGF stay in place.
		/// </summary>
		public void FamilyMappingsCopyTo(RevitMEPMappings mepMappings)
		{
			List<RevitMEPFamilyMapping> mappings;
			List<string> removes = new List<string>();
			int i;
			foreach (var keyName in mepMappings.FamilyMappings.Keys)
			{
				mappings = mepMappings.FamilyMappings[keyName];
				for (i = 0; i < mappings.Count; i++)
				{
					if (mappings[i].UseRGF == true)
					{
						mappings.RemoveAt(i);
						// Stepping back after RemoveAt makes the next pass read the element that
						// shifted into this index.
						i += -1;
					}
				}
				if (mappings.Count == 0)
				{
					removes.Add(keyName);
				}
			}
			// Keys are removed after the enumeration, because removing them during the foreach
			// would invalidate it; the list edits above do not change the dictionary itself.
			foreach (var item in removes)
			{
				mepMappings.FamilyMappings.Remove(item);
			}

			foreach (var f in this.FamilyMappings.Values)
			{
				foreach (var n in f)
				{
					mepMappings.AddFamilyMappingInfo(n);
				}
			}
		}
	}
}
