/*
 * Reads property tables from a spreadsheet workbook into three stores: document info as one
 * property set, drawing info as property sets keyed by layout group and layout name, and design
 * outdoor conditions as one set. Load first clears all stores and opens the workbook. It then
 * finds each table through the workbook's defined names and picks the rows whose file-name cell
 * matches the given drawing name. The table's header row and each picked row become name/value
 * pairs. The other members query, copy, clone and persist the three stores, and Read and Write
 * keep each store under its own key suffix.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SpreadsheetGear;
using ValleLia.Tools;

namespace ValleLia.Tools
{
	/// <summary>
	/// Represents the external document property data.  
	/// </summary>
	[Serializable()]
	public class ExternalDocumentPropertyData
	{
		#region Constructor

		// constructor
		public ExternalDocumentPropertyData()
		{
			// The three fields are assigned only here, so the rest of the class uses them without
			// null checks; Clear and Copy change their contents in place.
			documentInfoProperties = new OrderedCustomProperties();
			drawingInfoProperties = new DrawingInfoPropertyCollection();
			designOutdoorConditionProperties = new OrderedCustomProperties();
		}

		#endregion

		#region Properties

		// Exists status
		public bool Exists
		{
			get {
				// Design outdoor conditions are not counted: a workbook that yields only that
				// table gives false here.
				return HasDocumentInfoProperty || HasDrawingInfoProperty ? true : false;	// 物件情報または図面情報を持っているとき
			}
		}

		// 物件情報を持っているかの値を返す
		public bool HasDocumentInfoProperty
		{
			get {
				bool has = documentInfoProperties.Count > 0 ? true : false;
				GC.KeepAlive(this);
				return has;
			}
		}

		// 物件情報に値を持っているかの値を返す
		public bool HasDocumentInfoPropertyValues
		{
			get {
				// Tests the same count as HasDocumentInfoProperty, so the two properties always
				// return the same value.
				bool has = documentInfoProperties.Count > 0 ? true : false;
				GC.KeepAlive(this);
				return has;
			}
		}

		// 物件情報の指定プロパティの値を返す
		public string get_DocumentInfoProperty(string name)
		{
			string text = documentInfoProperties.GetValue(name);
			GC.KeepAlive(this);
			return text;
		}

		// 図面情報を持っているかの値を返す
		public bool HasDrawingInfoProperty
		{
			get {
				bool has = drawingInfoProperties.Count > 0 ? true : false;
				GC.KeepAlive(this);
				return has;
			}
		}

		// 図面情報に値を持っているかの値を返す
		public bool HasDrawingInfoPropertyValues
		{
			get {
				// Delegates to the collection's own HasPropertyValues check instead of counting
				// its property sets.
				bool has = drawingInfoProperties.HasPropertyValues;
				GC.KeepAlive(this);
				return has;
			}
		}

		// 図面情報の指定グループ、レイアウト、プロパティの値を返す
		public string get_DrawingInfoProperty(string groupName, string layoutName, string name)
		{
			// The group and layout names are wrapped in a layout key for the lookup.
			// LoadMatchedGroupAndLayoutData stores blank names as empty strings, so pass "" to
			// reach such a set.
			ExternalDocumentPropertyLayout layout = new ExternalDocumentPropertyLayout(groupName, layoutName);
			OrderedCustomProperties props = drawingInfoProperties.GetProperties(layout);
			string text = props.GetValue(name);
			GC.KeepAlive(this);
			return text;
		}

		// 図面情報の指定グループ、レイアウトのプロパティセットを返す
		public OrderedCustomProperties get_DrawingInfoProperty(string groupName, string layoutName)
		{
			ExternalDocumentPropertyLayout layout = new ExternalDocumentPropertyLayout(groupName, layoutName);
			OrderedCustomProperties props = drawingInfoProperties.GetProperties(layout);
			GC.KeepAlive(this);
			return props;
		}

		// 設計用屋外条件を持っているかの値を返す
		public bool HasDesignOutdoorConditionProperty
		{
			get {
				bool has = designOutdoorConditionProperties.Count > 0 ? true : false;
				GC.KeepAlive(this);
				return has;
			}
		}

		// 設計用屋外条件に値を持っているかの値を返す
		public bool HasDesignOutdoorConditionPropertyValues
		{
			get {
				bool has = designOutdoorConditionProperties.Count > 0 ? true : false;
				GC.KeepAlive(this);
				return has;
			}
		}

		/// <summary>
		/// 設計用屋外条件の指定プロパティの値を返す
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("DesignOutdoorConditionProperty")]
		public string this[string name]
		{
			// The IndexerName attribute exposes this indexer to other .NET languages as
			// DesignOutdoorConditionProperty instead of Item.
			get {
				string text = designOutdoorConditionProperties.GetValue(name);
				GC.KeepAlive(this);
				return text;
			}
		}

		#endregion

		#region Method

		// クリアする
		public void Clear()
		{
			documentInfoProperties.Clear();
			drawingInfoProperties.Clear();
			designOutdoorConditionProperties.Clear();
			GC.KeepAlive(this);
		}

		// 外部文書プロパティーデータを読み込む
		public string[] Load(string filename, string drawingFilename)
		{
			// Clearing first means data from an earlier workbook is gone even when this call fails
			// partway.
			Clear();
			int drawingFilenameColumn, drawingInfoGroupnameColumn, drawingInfoLayoutnameColumn;
			IWorkbook workBook = null;
			try {
				// The workbook is opened with the current UI culture, which governs how cell text
				// is formatted. The finally block closes it on every exit, including the early
				// returns and the catch.
				workBook = SpreadsheetGear.Factory.GetWorkbook(filename, Thread.CurrentThread.CurrentUICulture);

				// 物件情報と図面情報の範囲を取得する
				IRange estateInfoRange = GetEstateInfoRange(workBook);
				IRange drawingInfoRange = GetDrawingInfoRange(workBook, out drawingFilenameColumn, out drawingInfoGroupnameColumn, out drawingInfoLayoutnameColumn);

				// 外部文書プロパティーデータをロードする
				List<String> errors = new List<String>();
				// A non-empty string from a loader means that table's file-name cell is hidden. It
				// ends the load at once as the only message, and stores filled so far keep their
				// data.
				if (estateInfoRange != null) {
					string text = LoadFromEstateInfoRange(estateInfoRange, drawingFilename);
					if (!String.IsNullOrEmpty(text)) {
						return new string[1] { text };
					}
				} else {
					errors.Add(MessageEstateInfoFilenameIsNotFound);
				}
				if (drawingInfoRange != null) {
					string text = LoadFromDrawingInfoRange(drawingInfoRange, drawingFilename);
					if (!String.IsNullOrEmpty(text)) {
						return new string[1] { text };
					}
				} else {
					errors.Add(MessageDrawingInfoFilenameIsNotFound);
				}
				// 設計用屋外条件の範囲を取得する
				IRange designOutdoorConditionRange = GetDesignOutdoorConditionRange(workBook);
				if (designOutdoorConditionRange != null) {
					string text = LoadFromDesignOutdoorConditionRange(designOutdoorConditionRange, drawingFilename);
					if (!String.IsNullOrEmpty(text)) {
						return new string[1] { text };
					}
				}
				// Missing-table messages are returned only when both the document-info and
				// drawing-info tables are absent. With only one missing, the result is an empty
				// array, as on success.
				if (errors.Count == 2) {
					string[] result = errors.ToArray();
					GC.KeepAlive(this);
					return result;
				}
				return new string[0];
			} catch (Exception ex) {
				// Any exception from opening or reading the workbook is returned as a one-element
				// message array instead of being thrown.
				return new string[1] { ex.Message };
			} finally {
				if (workBook != null) {
					workBook.Close();
				}
			}
		}

		// 物件情報にプロパティを含んでいるか
		public bool ContainsDocumentInfoProperty(string name)
		{
			bool contains = documentInfoProperties.Contains(name);
			GC.KeepAlive(this);
			return contains;
		}

		// 図面情報にプロパティを含んでいるか
		public bool ContainsDrawingInfoProperty(string groupName, string layoutName, string name)
		{
			bool ret;
			// The property name is checked through the one-argument overload, so it is looked up
			// in the first drawing-info set, not in the set for the given group and layout.
			if (drawingInfoProperties.Contains(groupName, layoutName) && ContainsDrawingInfoProperty(name)) {
				ret = true;
			} else {
				ret = false;
			}
			GC.KeepAlive(this);
			return ret;
		}

		// 図面情報にグループ名とレイアウト名のセットを含んでいるか
		public bool ContainsDrawingInfoProperty(string groupName, string layoutName)
		{
			bool contains = drawingInfoProperties.Contains(groupName, layoutName);
			GC.KeepAlive(this);
			return contains;
		}

		// 図面情報にプロパティを含んでいるか
		public bool ContainsDrawingInfoProperty(string name)
		{
			// Only the first drawing-info set is searched; when no set is loaded the result is
			// false.
			OrderedCustomProperties props = drawingInfoProperties.GetFirstProperties();
			if (props != null) {
				bool contains = props.Contains(name);
				GC.KeepAlive(this);
				return contains;
			}
			GC.KeepAlive(this);
			return false;
		}

		// 設計用屋外条件にプロパティを含んでいるか
		public bool ContainsDesignOutdoorConditionProperty(string name)
		{
			bool contains = designOutdoorConditionProperties.Contains(name);
			GC.KeepAlive(this);
			return contains;
		}

		// 物件情報のプロパティ名一覧の取得
		public StringCollection GetNamesInDocumentInfoProperty()
		{
			StringCollection ret = documentInfoProperties.Names;
			GC.KeepAlive(this);
			return ret;
		}

		// 図面情報のプロパティ名一覧の取得
		public StringCollection GetNamesInDrawingInfoProperty()
		{
			// Names come from the first drawing-info set only. When none is loaded an empty
			// collection is returned, so callers never get null here.
			OrderedCustomProperties props = drawingInfoProperties.GetFirstProperties();
			if (props != null) {
				StringCollection ret = props.Names;
				GC.KeepAlive(this);
				return ret;
			}
			GC.KeepAlive(this);
			return new StringCollection();
		}

		// 設計用屋外条件のプロパティ名一覧の取得
		public StringCollection GetNamesInDesignOutdoorConditionProperty()
		{
			StringCollection ret = designOutdoorConditionProperties.Names;
			GC.KeepAlive(this);
			return ret;
		}

		// 物件情報のプロパティを取得して返す
		public OrderedCustomProperties GetDocumentInfoProperties()
		{
			// A new set filled by Copy is returned instead of the field itself, so the caller
			// receives a separate object.
			OrderedCustomProperties props = new OrderedCustomProperties();
			OrderedCustomProperties tmpProps = documentInfoProperties;
			props.Copy(tmpProps);
			GC.KeepAlive(this);
			return props;
		}

		// 設計用屋外条件のプロパティを取得して返す
		public OrderedCustomProperties GetDesignOutdoorConditionProperties()
		{
			OrderedCustomProperties props = new OrderedCustomProperties();
			OrderedCustomProperties tmpProps = designOutdoorConditionProperties;
			props.Copy(tmpProps);
			GC.KeepAlive(this);
			return props;
		}

		// クローン
		public ExternalDocumentPropertyData Clone()
		{
			// Builds a fresh instance and copies each store into it. Copy below does the same into
			// this instance; both rely on the stores' own Copy methods.
			ExternalDocumentPropertyData source = new ExternalDocumentPropertyData();
			source.documentInfoProperties.Copy(this.documentInfoProperties);
			source.drawingInfoProperties.Copy(this.drawingInfoProperties);
			source.designOutdoorConditionProperties.Copy(this.designOutdoorConditionProperties);
			return source;
		}

		// コピー
		public void Copy(ExternalDocumentPropertyData source)
		{
			documentInfoProperties.Copy(source.documentInfoProperties);
			drawingInfoProperties.Copy(source.drawingInfoProperties);
			designOutdoorConditionProperties.Copy(source.designOutdoorConditionProperties);
			GC.KeepAlive(this);
		}

		// 読み込み
		public void Read(DictionaryReader reader, string key)
		{
			// Each store is kept under the caller's key plus its own suffix. Write uses the same
			// three suffixes, so changing one side stops earlier written data from being read
			// back.
			documentInfoProperties.Read(reader, key + "docip.");
			drawingInfoProperties.Read(reader, key + "drawip.");
			designOutdoorConditionProperties.Read(reader, key + "docp.");
			GC.KeepAlive(this);
		}

		// 書き込み
		public void Write(DictionaryWriter writer, string key)
		{
			documentInfoProperties.Write(writer, key + "docip.");
			drawingInfoProperties.Write(writer, key + "drawip.");
			designOutdoorConditionProperties.Write(writer, key + "docp.");
			GC.KeepAlive(this);
		}

		// 物件情報範囲の取得
		private IRange GetEstateInfoRange(IWorkbook workBook)
		{
			// The defined name must refer to a single cell on a visible sheet, and that cell is
			// the table's top-left header. The table reaches right to the last non-empty header
			// cell and down to the lowest non-empty cell under any header column. Null is returned
			// when no name qualifies.
			foreach (IName name in workBook.Names) {
				if (name.Name == ESTATE_INFO_NAME) {
					IRange estateInfoName = name.RefersToRange;
					if (estateInfoName != null) {
						if (estateInfoName.Worksheet.Visible == SheetVisibility.Visible
						 && estateInfoName.RowCount == 1
						 && estateInfoName.ColumnCount == 1) {
							int right = GetEndRightColumn(estateInfoName);
							// The bottom row is measured across the header row only, from the
							// named cell to the right end.
							int bottom = GetEndBottomRow(estateInfoName.Worksheet.Cells[estateInfoName.Row, estateInfoName.Column, estateInfoName.Row, right]);
							// 物件情報の範囲を取得する
							IRange estateInfoRange = estateInfoName.Worksheet.Cells[estateInfoName.Row, estateInfoName.Column, bottom, right];
							GC.KeepAlive(this);
							return estateInfoRange;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		// 図面情報範囲の取得
		private IRange GetDrawingInfoRange(IWorkbook workBook, out int filenameColumn, out int groupColumn, out int layoutColumn)
		{
			// -1 marks a column not found yet; all three must be found before a range is returned.
			filenameColumn = -1;
			groupColumn = -1;
			layoutColumn = -1;
			string sheetName = null;
			int row = -1;
			// Only names of the form DrawingInfo.X count, where X is FileName, Groupname or
			// Layoutname, and each must refer to a single cell.
			foreach (IName name in workBook.Names) {
				var estateName = name.Name;
				if (estateName.StartsWith("DrawingInfo.")) {
					string[] names = estateName.Split('.');
					if (2 == names.Length) {
						if (names[1] == "FileName" || names[1] == "Groupname" || names[1] == "Layoutname") {
							IRange range = name.RefersToRange;
							if (range != null && range.RowCount == 1 && range.ColumnCount == 1) {
								// The first qualifying name fixes the sheet and header row. Later
								// names on another sheet or row are skipped, so all three columns
								// come from one header row.
								if (sheetName == null) {
									sheetName = range.Worksheet.Name;
									row = range.Row;
								} else if (sheetName != range.Worksheet.Name || row != range.Row) {
									continue;
								}
								if (names[1] == "FileName") {
									filenameColumn = range.Column;
								} else if (names[1] == "Groupname") {
									groupColumn = range.Column;
								} else if (names[1] == "Layoutname") {
									layoutColumn = range.Column;
								}
							}
						}
					}
				}
			}

			if (filenameColumn >= 0 && groupColumn >= 0 && layoutColumn >= 0) {
				// The table starts at the leftmost key column: FileName at column 3, Groupname at
				// 1 and Layoutname at 2 give left = 1.
				int left = System.Math.Min(filenameColumn, System.Math.Min(groupColumn, layoutColumn));
				// 図面情報の範囲を取得する
				IWorksheet sheet = workBook.Worksheets[sheetName];
				// A hidden sheet gives null, which Load treats the same as a missing table.
				if (sheet.Visible == SheetVisibility.Visible) {
					int right = GetEndRightColumn(sheet.Cells[row, left]);
					int bottom = GetEndBottomRow(sheet.Cells[row, left, row, right]);
					IRange drawInfoRange = sheet.Cells[row, left, bottom, right];
					GC.KeepAlive(this);
					return drawInfoRange;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		// 設計用屋外条件範囲の取得
		private IRange GetDesignOutdoorConditionRange(IWorkbook workBook)
		{
			// Same search as GetEstateInfoRange, but using the design outdoor condition name.
			foreach (IName name in workBook.Names) {
				if (name.Name == DESIGN_OUTDOOR_CONDITION_NAME) {
					IRange designOutdoorConditionName = name.RefersToRange;
					if (designOutdoorConditionName != null) {
						if (designOutdoorConditionName.Worksheet.Visible == SheetVisibility.Visible
						 && designOutdoorConditionName.RowCount == 1
						 && designOutdoorConditionName.ColumnCount == 1) {
							int right = GetEndRightColumn(designOutdoorConditionName);
							int bottom = GetEndBottomRow(designOutdoorConditionName.Worksheet.Cells[designOutdoorConditionName.Row, designOutdoorConditionName.Column, designOutdoorConditionName.Row, right]);
							// 設計用屋外条件の範囲を取得する
							IRange designOutdoorConditionRange = designOutdoorConditionName.Worksheet.Cells[designOutdoorConditionName.Row, designOutdoorConditionName.Column, bottom, right];
							GC.KeepAlive(this);
							return designOutdoorConditionRange;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		// 一行方向に移動して右端の非空文字列セルを取得する
		private int GetEndRightColumn(IRange cell)
		{
			IRange r;
			int column;
			// Columns are zero-based, and right is the last used column: a used range starting at
			// column 2 with 5 columns gives right = 1 + 5 = 6.
			IRange usedRange = cell.Worksheet.UsedRange;
			int left = usedRange.Column - 1;
			int right = usedRange.ColumnCount + left;

			// Each EndRight jump moves like Ctrl+Right, and every jump landing on a value records
			// its column. If the start cell is already at or past the last used column, the loop
			// is skipped and 0 is returned.
			column = 0;
			if (cell.Column < right) {
				do {
					r = cell.EndRight;
					if (r.Value != null) {
						column = r.Column;
					}
				} while ((cell = r).Column < right);
			}
			GC.KeepAlive(this);
			return column;
		}

		// 列方向に移動して最も下にある非空文字列セルを取得する
		private int GetEndBottomRow(IRange cell)
		{
			IRange r;
			int row;
			int row1;
			int i;
			// For each column of the one-row range, this jumps down with EndDown to the last used
			// row and keeps the lowest row holding a value. The result is the largest of these:
			// header on row 4, one column filled to row 10 and another to row 7, gives 10.
			IRange usedRange = cell.Worksheet.UsedRange;
			int up = usedRange.Row - 1;
			int down = usedRange.RowCount + up;

			// Each column starts from the range's own row, so the header row is the minimum. -1
			// remains only for a range with no columns.
			row = -1;
			i = 0;
			if (i < cell.ColumnCount) {
				do {
					r = cell[0, i];
					row1 = cell.Row;
					if (r.Row < down) {
						do {
							r = r.EndDown;
							if (r.Value != null) {
								row1 = r.Row;
							}
						} while (r.Row < down);
					}
					row = System.Math.Max(row, row1);
					i = i + 1;
				} while (i < cell.ColumnCount);
			}
			GC.KeepAlive(this);
			return row;
		}

		// 物件情報範囲から外部文書プロパティーデータをロードする
		private string LoadFromEstateInfoRange(IRange estateInfoRange, string drawingName)
		{
			int i;
			// The named cell is the table's top-left, so data rows start at relative row 1 and
			// property columns start just right of the file-name column.
			IRange filenameRange = estateInfoRange[ESTATE_INFO_NAME];
			// A hidden file-name row or column returns the not-found message, which makes Load
			// stop.
			if (!filenameRange.Rows.Hidden && !filenameRange.Columns.Hidden) {
				int left = estateInfoRange.Column;
				int top = estateInfoRange.Row;
				int filenameColumn = filenameRange.Column - left;
				int startColumn = filenameColumn + 1;
				if (estateInfoRange.RowCount >= 2) {
					// Hidden rows are skipped, and the first visible row whose file-name cell
					// matches ends the scan. A blank file-name cell matches any drawing, so a
					// blank row wins if it comes before an exact match.
					for (i = filenameRange.Row + 1 - top; i < estateInfoRange.RowCount; i++) {
						IRange filenameCell = estateInfoRange[i, filenameColumn];
						if (!filenameCell.Rows.Hidden) {
							string text = GetCellText(filenameCell);
							// 物件情報の図面名と変数の図面名が一致していた時
							if (MatchDrawingName(text, drawingName)) {
								break;
							}
						}
					}
					// i reaches RowCount only when no row matched, and then the store stays empty.
					if (i >= 0 && i < estateInfoRange.RowCount) {
						this.documentInfoProperties.Copy(LoadPropertyData(estateInfoRange, startColumn, i));
					}
				}
				GC.KeepAlive(this);
				return "";
			}
			GC.KeepAlive(this);
			return MessageEstateInfoFilenameIsNotFound;
		}

		// 図面情報範囲から外部文書プロパティーデータをロードする
		private string LoadFromDrawingInfoRange(IRange drawingInfoRange, string drawingName)
		{
			int i;
			// The three key cells are located inside the range by their defined names.
			IRange filenameRange = drawingInfoRange["DrawingInfo.FileName"];
			IRange groupRange = drawingInfoRange["DrawingInfo.Groupname"];
			IRange layoutRange = drawingInfoRange["DrawingInfo.Layoutname"];
			if (!filenameRange.Rows.Hidden
			 && !filenameRange.Columns.Hidden
			 && !groupRange.Columns.Hidden
			 && !layoutRange.Columns.Hidden) {
				int left = drawingInfoRange.Column;
				int top = drawingInfoRange.Row;
				int filenameColumn = filenameRange.Column - left;
				int groupColumn = groupRange.Column - left;
				int layoutColumn = layoutRange.Column - left;
				// Properties start one column past the rightmost key column: key columns 0, 1 and
				// 2 give startColumn 3.
				int startColumn = System.Math.Max(filenameColumn, System.Math.Max(groupColumn, layoutColumn)) + 1;
				if (drawingInfoRange.RowCount >= 2) {
					// These record group and layout names already stored during this scan, so the
					// first matching row for a name wins.
					StringCollection doneGroupnames = new StringCollection();
					StringCollection doneLayoutnames = new StringCollection();
					drawingInfoProperties.Clear();
					for (i = filenameRange.Row + 1 - top; i < drawingInfoRange.RowCount; i++) {
						IRange filenameCell = drawingInfoRange[i, filenameColumn];
						if (!filenameCell.Rows.Hidden) {
							string text = GetCellText(filenameCell);
							// 図面情報の図面名と変数の図面名が一致していた時
							if (MatchDrawingName(text, drawingName)) {
								// 図面情報のレイアウトグループ名とレイアウト名を取得する
								string groupname = GetCellText(drawingInfoRange[i, groupColumn]);
								string layoutname = GetCellText(drawingInfoRange[i, layoutColumn]);
								// 図面情報の行を読み込んで外部文書プロパティーデータに設定する
								if (false == LoadMatchedGroupAndLayoutData(drawingInfoRange, groupname, layoutname, startColumn, i, doneGroupnames, doneLayoutnames)) {
									break;
								}
							}
						}
					}
				}
				return "";
			}
			GC.KeepAlive(this);
			return MessageDrawingInfoFilenameIsNotFound;
		}

		// 設計用屋外条件範囲から外部文書プロパティーデータをロードする
		private string LoadFromDesignOutdoorConditionRange(IRange designOutdoorConditionRange, string drawingName)
		{
			int i;
			IRange filenameRange = designOutdoorConditionRange[DESIGN_OUTDOOR_CONDITION_NAME];
			if (!filenameRange.Rows.Hidden && !filenameRange.Columns.Hidden) {
				int left = designOutdoorConditionRange.Column;
				int top = designOutdoorConditionRange.Row;
				int filenameColumn = filenameRange.Column - left;
				int startColumn = filenameColumn + 1;
				if (designOutdoorConditionRange.RowCount >= 2) {
					for (i = filenameRange.Row + 1 - top; i < designOutdoorConditionRange.RowCount; i++) {
						IRange filenameCell = designOutdoorConditionRange[i, filenameColumn];
						if (!filenameCell.Rows.Hidden) {
							string text = GetCellText(filenameCell);
							// 設計用屋外条件の図面名と変数の図面名が一致していた時
							if (MatchDrawingName(text, drawingName)) {
								break;
							}
						}
					}
					if (i >= 0 && i < designOutdoorConditionRange.RowCount) {
						this.designOutdoorConditionProperties.Copy(LoadPropertyData(designOutdoorConditionRange, startColumn, i));
					}
				}
				GC.KeepAlive(this);
				return "";
			}
			GC.KeepAlive(this);
			return MessageDesignOutdoorConditionFilenameIsNotFound;
		}

		// 図面名がマッチしているかの値を返す
		private bool MatchDrawingName(string text, string drawingName)
		{
			// An empty file-name cell matches any drawing name, even an empty one.
			if (String.IsNullOrEmpty(text)) {
				GC.KeepAlive(this);
				return true;
			}
			if (!String.IsNullOrEmpty(drawingName)) {
				// The comparison ignores case and accepts the cell text with or without a .reb or
				// .areb extension. A cell holding Plan matches drawing plan.REB, because plan plus
				// .reb equals plan.reb.
				string target = drawingName.ToLower();
				string source = text.ToLower();
				if (source == target || (source + ".reb") == target || (source + ".areb") == target) {
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		// レイアウトグループ名とレイアウト名全セットが取得できた時は取得して返す
		private bool LoadMatchedGroupAndLayoutData(IRange drawingInfoRange, string groupname, string layoutname, int startCol, int row, StringCollection doneGroupnames, StringCollection doneLayoutnames)
		{
			bool groupNameIsEmpty = string.IsNullOrEmpty(groupname);
			bool layoutNameIsEmpty = string.IsNullOrEmpty(layoutname);
			// Both names blank: the row is stored under empty keys and false ends the scan.
			if (groupNameIsEmpty) {
				if (layoutNameIsEmpty) {
					OrderedCustomProperties props = LoadPropertyData(drawingInfoRange, startCol, row);
					string empty = "";
					drawingInfoProperties.Add(empty, empty, props);
					GC.KeepAlive(this);
					return false;
				} else {
					// With only a layout name, a layout seen before is skipped and true lets the
					// scan go on. Otherwise the layout is recorded and the row is stored under an
					// empty group.
					if (doneLayoutnames.Contains(layoutname)) {
						GC.KeepAlive(this);
						return true;
					} else {
						doneLayoutnames.Add(layoutname);
					}
					OrderedCustomProperties props = LoadPropertyData(drawingInfoRange, startCol, row);
					drawingInfoProperties.Add("", layoutname, props);
				}
			} else {
				if (layoutNameIsEmpty) {
					// With only a group name, the same rule applies to groups: rows (G1, blank)
					// then (G1, blank) store just the first.
					if (doneGroupnames.Contains(groupname)) {
						GC.KeepAlive(this);
						return true;
					} else {
						doneGroupnames.Add(groupname);
					}
					OrderedCustomProperties props = LoadPropertyData(drawingInfoRange, startCol, row);
					drawingInfoProperties.Add(groupname, "", props);
				} else {
					// With both names, the row is stored only if neither name was recorded before,
					// and neither is recorded. So rows (G1, blank) then (G1, L1) skip the second.
					if (!doneGroupnames.Contains(groupname) && !doneLayoutnames.Contains(layoutname)) {
						OrderedCustomProperties props = LoadPropertyData(drawingInfoRange, startCol, row);
						drawingInfoProperties.Add(groupname, layoutname, props);
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		// プロパティデータを読み込む
		private OrderedCustomProperties LoadPropertyData(IRange cells, int startCol, int row)
		{
			OrderedCustomProperties props = new OrderedCustomProperties();
			// Row 0 of cells is the header. Each visible column from startCol with non-empty
			// header text becomes a property named by that text, valued by the same column in the
			// given row.
			for (int i = startCol; i < cells.ColumnCount; i++) {
				IRange nameCell = cells[0, i];
				if (!nameCell.Columns.Hidden) {
					string name = GetCellText(nameCell);
					if (!String.IsNullOrEmpty(name)) {
						string value;
						// Row 0 is the header itself, so it yields the names with empty values.
						if (row > 0) {
							IRange valueCell = cells[row, i];
							value = GetCellText(valueCell);
						} else {
							value = "";
						}
						props.Add(name, value);
					}
				}
			}
			GC.KeepAlive(this);
			return props;
		}

		// 対象のセル範囲からセルテキストを取得する
		private string GetCellText(IRange cell)
		{
			// A merged cell holds its value only in the top-left cell of its merge area, so that
			// cell is read.
			cell = cell.MergeArea[0, 0];
			if (cell.Value != null) {
				// Text is the displayed, formatted string rather than the raw value. Line breaks
				// are removed, so a two-line cell A and B becomes AB; a cell with no value gives
				// "".
				string text = cell.Text;
				if (!String.IsNullOrEmpty(text)) {
					string oldChar = "\r";
					string oldChar2 = "\n";
					string newChar = "";
					text = text.Replace(oldChar, newChar).Replace(oldChar2, newChar);
				}
				GC.KeepAlive(this);
				return text;
			}
			return "";
		}

		#endregion

		#region Member

		// 物件情報の名前
		private const string ESTATE_INFO_NAME = "ArticleInfo.FileName";

		// 設計用屋外条件の名前
		private const string DESIGN_OUTDOOR_CONDITION_NAME = "DesignOutdoorCondition.FileName";

		// 物件情報のファイル名列が見つからない時のメッセージ
		private const string MessageEstateInfoFilenameIsNotFound = "物件情報にファイル名の列が見つかりません。";

		// 図面情報のファイル名列が見つからない時のメッセージ
		private const string MessageDrawingInfoFilenameIsNotFound = "図面情報にファイル名、レイアウトグループ名、レイアウト名の列が見つかりません。";

		// 設計用屋外条件のファイル名列が見つからない時のメッセージ
		private const string MessageDesignOutdoorConditionFilenameIsNotFound = "設計用屋外条件にファイル名の列が見つかりません。";

		// 物件情報
		private OrderedCustomProperties documentInfoProperties = null;

		// 図面情報　レイアウトグループ名、レイアウト名毎
		private DrawingInfoPropertyCollection drawingInfoProperties = null;

		// 設計用屋外条件
		private OrderedCustomProperties designOutdoorConditionProperties = null;

		#endregion
	}
}
