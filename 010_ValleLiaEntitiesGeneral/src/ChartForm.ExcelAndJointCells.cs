/*
 * Builds a ChartForm table from a SpreadsheetGear workbook range and then maintains its merged
 * cells, scale and rows. CreateChartByExcel takes the range bounds and either refills existing
 * cells in place or rebuilds sizes, cells and merges in that order. It then stores the workbook,
 * cloned data link settings and the source range, and finishes by refreshing display text and row
 * heights. UpdateChartByExcel clears the stored workbook field and passes that workbook, the
 * stored settings and a sheet name to a sheet-specific creation call. A merge is a ChartCellJoint
 * whose separate clone sits in every covered cell; JointCells, DivideJointCells, InsertRow and
 * CenterAcrossSelectionToJointCells read and rewrite those clones.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Shapes;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	public partial class ChartForm
	{
		/// <summary>
		/// Excelﾌｧｲﾙの指定範囲のﾃﾞｰﾀから、表の行、列、ｾﾙを作成します。
		/// </summary>
		/// <param name="database">所属するﾃﾞｰﾀﾍﾞｰｽ</param>
		/// <param name="workBook">Excelﾌｧｲﾙを読み取ったWorkBook</param>
		/// <param name="range">作成に使用するﾃﾞｰﾀの範囲</param>
		/// <param name="dataLinkSetting">Excelﾌｧｲﾙへのﾃﾞｰﾀﾘﾝｸ設定</param>
		/// <param name="searchResults">データリンクキーを使ってだ数の図形を検索した際に作成したタグ値のキャッシュ</param>
		/// <param name="overwriteMode">上書きﾓｰﾄﾞにする場合はtrue</param>
		/// <param name="elBoardClsID">回路図ブロックの分類の図形ID</param>
		/// <param name="orgDataLinkSetting">データリンク元のデータリンク設定（Clone済み、他で使い回す）</param>
		/// <param name="isNoCreate">行列数が同じだったら, 再作成しない</param>
		/// <returns>生成に成功した場合はtrue、失敗した場合はfalse</returns>
		public Boolean CreateChartByExcel(Database database, IWorkbook workBook, IRange range,
			DataLinkSetting dataLinkSetting, DataLinkKeyCategorize searchResults, bool overwriteMode, uint elBoardClsID,
			DataLinkSetting orgDataLinkSetting, bool isNoCreate)
		{
			// A null workbook fails before any field of the form is changed.
			if (workBook == null)
			{
				return false;
			}

			// GetExcelRange fills these bounds, and the sizes are inclusive: rows 3 to 7 give 7 -
			// 3 + 1 = 5 table rows.
			int topRow = 0, bottomRow = 0, leftColumn = 0, rightColumn = 0;

			// 範囲を取得
			GetExcelRange(range, ref topRow, ref bottomRow, ref leftColumn, ref rightColumn);

			// 再作成しない場合は行、列数が同じだったら、Excelセルのデータを上書きする
			bool isReused = false;
			// The reuse path runs only when isNoCreate is set and both the row count and the
			// column count match the range. Existing widths, heights, merges and display scale are
			// kept, and only cell contents are read again.
			if (isNoCreate)
			{
				ChartRows curRows = this.rows;
				if (curRows.Count == bottomRow - topRow + 1)
				{
					ChartColumns curCols = this.columns;
					if (curCols.Count == rightColumn - leftColumn + 1)
					{
						// 再作成しない
						for (int h = 0; h < range.AreaCount; h++)
						{
							// Each area is walked from its own origin, so area cell (i, j) is
							// written to table cell (i, j).
							IRange area = range.GetArea(h);
							for (int i = 0; i < area.RowCount; i++)
							{
								for (int j = 0; j < area.ColumnCount; j++)
								{
									IRange subRng = area[i, j];
									ChartCell cell = this[i, j];
									// Text and format are emptied before the refill, so the cell
									// starts blank rather than keeping what the previous read left
									// there.
									cell.Text = "";
									cell.StringFormat = "";
									SetCellByExcel(subRng, cell);

									// ｾﾙの文字ｻｲｽﾞを表示倍率で拡大する
									// 規定値の文字ｻｲｽﾞをExcel文字ｻｲｽﾞから割り出しているので、表示倍率から計算したほうが正確になる

									cell.Style.ScaleFontSize(this.displayScaleY);
								}
							}
						}

						// Setting this flag skips the full rebuild below; the data link steps
						// after it run on both paths.
						isReused = true;
					}
				}
			}

			// In a full rebuild the default style is set first and the table is then created at
			// the range size. Widths and heights follow, then every cell's content, and merges run
			// last as a separate pass after every cell has been filled.
			if (isReused == false)
			{
				// 既定のｾﾙｽﾀｲﾙを設定する
				if (this.SetDefaultCellStyleByExcel(workBook) == false)
				{
					// This return happens before CreateChart, so a failure here leaves the
					// existing rows, columns and cells as they were.
					return false;
				}

				// 倍率などを初期化する
				this.scaling = true;
				// The scale goes back to 1.0 because the sizes below are taken straight from
				// Excel.
				this.displayScaleX = 1.0;
				this.displayScaleY = 1.0;

				// 表を作成する
				this.CreateChart(bottomRow - topRow + 1, rightColumn - leftColumn + 1);

				// まず行と列の高さと幅を変更する（Excelでの幅に0.35を掛ける）
				for (int i = 0; i < range.ColumnCount; i++)
				{
					// Each width is read from the cell in the range's first row and multiplied by
					// 0.35, so an Excel width of 64 becomes 22.4. The column's hidden flag is
					// copied through the indexer.
					this.columns.set_Width(i, range[0, i].Width * 0.35);
					this.columns[i] = range[0, i].Columns.Hidden;
				}

				for (int i = 0; i < range.RowCount; i++)
				{
					// Heights are read from the first column in the same way: 15 becomes 5.25.
					// Each row also takes its hidden flag from Excel.
					this.rows.set_Height(i, range[i, 0].Height * 0.35);
					this.rows[i] = range[i, 0].Rows.Hidden;
				}

				//次に表ｾﾙを作成する
				for (int h = 0; h < range.AreaCount; h++)
				{
					IRange area = range.GetArea(h);
					for (int i = 0; i < area.RowCount; i++)
					{
						for (int j = 0; j < area.ColumnCount; j++)
						{
							IRange subRng = area[i, j];
							ChartCell cell = this[i, j];
							this.SetCellByExcel(subRng, cell);
						}
					}
				}

				//最後にｾﾙ結合を行う
				for (int h = 0; h < range.AreaCount; h++)
				{
					IRange area = range.GetArea(h);
					for (int i = 0; i < area.RowCount; i++)
					{
						for (int j = 0; j < area.ColumnCount; j++)
						{
							IRange subRng = area[i, j];
							ChartCell cell = this[i, j];
							this.SetCellJointByExcel(subRng, cell);
						}
					}
				}
			}

			// ﾃﾞｰﾀﾘﾝｸ設定
			this.workBook = workBook;
			// The form keeps the object returned by Clone instead of the caller's setting.
			this.dataLinkSetting = dataLinkSetting.Clone();

			// ﾘﾝｸ元のﾃﾞｰﾀﾘﾝｸ設定
			if (orgDataLinkSetting != null)
			{
				// A null argument clears the stored origin setting, so a value from an earlier
				// call does not stay.
				this.orgDataLinkSetting = orgDataLinkSetting.Clone();
			}
			else
			{
				this.orgDataLinkSetting = null;
			}

			// 表示元の範囲
			this.displayWorkBookRange = new DataLinkCellRange();
			// Records the sheet, top-left row and column and the size of the source range.
			// UpdateChartByExcel reads this range's SheetName when it is given no sheet.
			this.displayWorkBookRange.LeftTopCell.SheetName = range.Worksheet.Name;
			this.displayWorkBookRange.LeftTopCell.Row = range.Row;
			this.displayWorkBookRange.LeftTopCell.Column = range.Column;
			this.displayWorkBookRange.RowCount = range.RowCount;
			this.displayWorkBookRange.ColumnCount = range.ColumnCount;

			// 上書きﾓｰﾄﾞ
			this.workBookOverwriteMode = overwriteMode;

			// 回路図ブロックの分類の図形ID
			this.elBoardClassificationID = elBoardClsID;

			// 回路図記号に使用する回路の種類の指定がある場合はセットする
			this.circuitTypes = null;
			// Circuit types are taken only when every level of the setting exists and the buffer
			// has an entry for this worksheet's name. Otherwise circuitTypes stays null.
			if (this.dataLinkSetting.ExcelSetting != null
				&& this.dataLinkSetting.ExcelSetting.ElBoardLink != null
				&& this.dataLinkSetting.ExcelSetting.ElBoardLink.CircuitTypeBuffer != null)
			{
				if (this.dataLinkSetting.ExcelSetting.ElBoardLink.CircuitTypeBuffer.Contains(range.Worksheet.Name))
				{
					DataLinkElBoardCircuitTypeListMultiCols buffCircuit =
						this.dataLinkSetting.ExcelSetting.ElBoardLink.CircuitTypeBuffer[range.Worksheet.Name].Clone();
					if (buffCircuit.Count > 0)
					{
						// Offset receives the negated range origin, which moves stored positions
						// toward the range's start. IsCurcuitWithSymbolColumn compares table
						// column indices against the result.
						int colOffset = -range.Column;
						buffCircuit.Offset(-range.Row, colOffset);
						this.circuitTypes = buffCircuit;
					}
				}
			}
						
			// 上書きﾓｰﾄﾞの場合、ﾀﾞｲｱﾛｸﾞ表示で書式が適用されているかどうかが判別できないため、先に上書きﾃﾞｰﾀ入力枠の作成のみ行う
			if (overwriteMode)
			{
				// Overwrite mode and normal mode use different routines to apply data link string
				// formats; both receive the database and the key cache.
				this.SetDataLinkStringFormatOverWrite(database, searchResults);
			}
			else
			{
				this.SetDataLinkStringFormat(database, searchResults);
			}

			// 表内の出力文字を更新する
			this.UpdateDisplayText();

			// 行高さを文字に合わせる
			this.UpdateRowsHeight(false);

			// This point is reached on both the reuse path and the rebuild path.
			return true;
		}

		/// <summary>
		/// 既存の表の場合のﾃﾞｰﾀの更新を行います。（元ｼｰﾄにﾘﾝｸした表を最新のﾊﾞｰｼﾞｮﾝに更新する。ExcelをDataLinkSetting.ExcelSettingから再読込、読込時にﾎﾞﾃﾞｨのValidationを行う。また、上書きﾓｰﾄﾞであれば上書き枠の表示、削除の処理も行う）
		/// </summary>
		/// <param name="database">図面ﾃﾞｰﾀﾍﾞｰｽ</param>
		/// <param name="searchResults">ﾃﾞｰﾀﾘﾝｸｷｰと一致する図形ｷｬｯｼｭ</param>
		/// <param name="sheetName">指定の場合は対象のsheet。指定なしは表示元のsheet。</param>
		/// <param name="boardClassificationID">回路記号ブロックに関連するブロック分類の図形ID</param>
		/// <returns>生成に成功した場合はtrue、失敗した場合はfalse</returns>
		public Boolean UpdateChartByExcel(Database database, DataLinkKeyCategorize searchResults, string sheetName, uint boardClassificationID)
		{
			// The stored workbook is kept in a local variable and the field is cleared before the
			// rebuild call, which receives the workbook as a parameter.
			IWorkbook orgWorkBook = this.workBook;

			if (orgWorkBook == null)
			{
				return false;
			}
			
			IWorkbook book = orgWorkBook;
			this.workBook = null;

			// A null or empty sheet name falls back to the sheet recorded in displayWorkBookRange
			// by the last creation.
			if (String.IsNullOrEmpty(sheetName))
			{
				sheetName = this.displayWorkBookRange.SheetName;
			}

			// GC.KeepAlive keeps this instance reachable up to this point; the same call appears
			// before most returns in this class.
			GC.KeepAlive(this);
			//表をもう一回つくる
			return this.CreateChartByExcelSpecifySheet(database,
				book,
				this.dataLinkSetting,
				searchResults,
				this.workBookOverwriteMode,
				sheetName,
				boardClassificationID,
				this.orgDataLinkSetting,
				true);
		}
		
		/// <summary>
		/// データリンクキーの図面プロパティIDであるかを判定する
		/// </summary>
		/// <param name="propertyID">図面プロパティID</param>
		/// <returns>設定されている場合はtrue、設定されていない場合はfalse</returns>
		public bool IsDataLinkKeyProperty(string propertyID)
		{
			// With no workbook attached, no property counts as a data link key.
			if (workBook == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(propertyID))
			{
				GC.KeepAlive(this);
				return false;
			}

			// 図面プロパティからDotCADの設定値を引く
			Tools.StringCollection sameIDs = Application.PropertyInfos.GetSameIDs(propertyID);
			if (sameIDs != null)
			{
				// 図面プロパティが存在する場合
				foreach (string id in sameIDs)
				{
					if (dataLinkSetting.RebroSearch.KeyPropertyIDs.Contains(id) == true)
					{
						GC.KeepAlive(this);
						return true;
					}
				}

				GC.KeepAlive(this);
				return false;
			}
			else
			{	// 図面プロパティが存在しない場合
				bool isIt = dataLinkSetting.RebroSearch.KeyPropertyIDs.Contains(propertyID);
				GC.KeepAlive(this);
				return isIt;
			}
		}

		/// <summary>
		/// シンボルが記載される列の回路種類が設定されているかを判定する
		/// </summary>
		/// <param name="addr">アドレス</param>
		/// <returns>設定されている場合はtrue、設定されていない場合はfalse</returns>
		public bool IsCurcuitWithSymbolColumn(ChartCellAddress addr)
		{
			// Only the column index of the address is checked, so every row in a listed column
			// matches. A null circuitTypes gives false.
			if (this.circuitTypes != null)
			{
				bool ret = this.circuitTypes.Contains(addr.ColumnIndex);
				GC.KeepAlive(this);
				return ret;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		/// <summary>
		/// 指定のセルに連携した貼り付け画像の図形を削除する。
		/// </summary>
		/// <param name="cell">指定のChartCell</param>
		/// <returns>削除した図形の情報</returns>
		public DataLinkShapeInfo DeleteDataLinkPicrureShape(ChartCell cell)
		{
			ChartCellAddress cAddr = cell.Address;
			// Without a data link address for the cell, nothing is deleted and null is returned.
			DataLinkCellAddress dAddr = this.GetDataLinkCellAddress(cAddr);		// データリンクに相対的なｾﾙのｱﾄﾞﾚｽを取得する
			if (dAddr != null)
			{
				// 貼り付け画像の図形の削除
				IWorksheet sheet = null;
				// Any exception from the worksheet lookup is treated as a missing sheet and
				// returns null without deleting anything.
				try
				{
					string sheetName = dAddr.SheetName;
					sheet = this.workBook.Worksheets[sheetName];
				}
				catch (Exception)
				{		// 指定シート名のシートが存在しない場合
					GC.KeepAlive(this);
					return null;
				}

				DataLinkShapeInfo info = Chart.DeleteDataLinkPicrureShape(sheet, dAddr, ShapeManager);
				GC.KeepAlive(this);
				return info;
			}
			else
			{
				GC.KeepAlive(this);
				return null;
			}
		}
		
		/// <summary>
		/// 指定のシート名のﾃﾞｰﾀﾘﾝｸ用図形をすべて削除する。
		/// 貼り付けられた画像はPictureEntityのIDと位置を返す。
		/// </summary>
		/// <param name="sheetName">指定のシート名</param>
		/// <returns>削除したﾃﾞｰﾀﾘﾝｸ用図形の画像情報</returns>
		public DataLinkPictureInfos ClearDataLinkPicrureShapes(string sheetName)
		{
			// The result is never null: with no workbook or no matching sheet, an empty collection
			// comes back.
			DataLinkPictureInfos infos = new DataLinkPictureInfos();
	  
			// ﾜｰｸﾌﾞｯｸ未設定
			if (workBook == null)
			{
				return infos;
			}

			// 指定シートの取得
			IWorksheet sheet = null;
			// Lookup exceptions are swallowed here, and the null check below handles a missing
			// sheet.
			try
			{
				sheet = this.workBook.Worksheets[sheetName];
			}
			catch (Exception)
			{
			}

			if (sheet == null)
			{
				GC.KeepAlive(this);
				return infos;
			}
			
			// 指定シートのデータリンク用図形を削除する
			UInt32Collection pictIDs = new UInt32Collection();
			DataLinkSheetShapes shapes = this.ShapeManager[sheetName];
			// Shapes are first copied into a list, so the deletions below do not change the
			// collection being enumerated.
			List<IShape> sheetShapes = new List<IShape>();
			foreach (IShape s in sheet.Shapes)
			{
				sheetShapes.Add(s);
			}
			foreach (IShape shape in sheetShapes)
			{
				if (shapes.Contains(shape.ID) == true)
				{
					DataLinkShapeInfo dataLinkForm = shapes[shape.ID];

					// 削除前に、その図形が持っている画像の図形IDを取得
					uint pictID = dataLinkForm.PictEntityID;
					// A picture ID of 0 means no picture. Each non-zero ID is reported once,
					// together with a clone of its address, even if several shapes carry it.
					if ( (pictID > 0) && (pictIDs.Contains(pictID) == false) )
					{
						pictIDs.Add(dataLinkForm.PictEntityID);

						DataLinkPictureInfo info = new DataLinkPictureInfo();
						info.PictEntityID = dataLinkForm.PictEntityID;
						info.Address = dataLinkForm.Address.Clone();
						infos.Add(info);
					}
					
					// 削除する
					shapes.Remove(shape.ID);
					shape.Delete();
					// When the last tracked shape on the sheet is removed, the sheet's entry is
					// dropped from ShapeManager and the scan ends, because no further shapes on
					// that sheet are tracked.
					if (shapes.Count == 0)
					{
						ShapeManager.Remove(sheetName);		// 0になったら削除しておく
						break;
					}
				}
			}

			GC.KeepAlive(this);
			return infos;
		}
		
		/// <summary>
		/// ﾃﾞｰﾀﾘﾝｸ対象の各ｼｰﾄのﾃﾞｰﾀﾘﾝｸ用図形をすべて削除する。
		/// 貼り付けられた画像はPictureEntityのIDと位置をシートごとに返す。
		/// </summary>
		/// <returns>削除したﾃﾞｰﾀﾘﾝｸ用図形の画像情報</returns>
		public DataLinkPictureDictionary ClearDataLinkPicrureShapes()
		{
			DataLinkPictureDictionary dic = new DataLinkPictureDictionary();

			// ﾃﾞｰﾀﾘﾝｸ対象の各ｼｰﾄの指定シートの取得
			List<String> sheetNames = this.GetDataLinkUsedSheetNames();
			foreach (string sheetName in sheetNames)
			{
				DataLinkPictureInfos infos = ClearDataLinkPicrureShapes(sheetName);
				if (dic.ContainsKey(sheetName) == false)
				{		// ｷｰがない場合は
					dic[sheetName] = infos;
				}
				else
				{
					dic[sheetName].AddRange(infos);
				}
			}
			
			GC.KeepAlive(this);
			return dic;
		}
		
		/// <summary>
		/// ﾌｫｰﾑの範囲における全ﾃﾞｰﾀを保有するｾﾙのﾘｽﾄを返す。
		/// </summary>
		public List<ChartCell> GetAllCells()
		{
			List<ChartCell> allCells = new List<ChartCell>();
			// cells is a list of rows, so the result is in row-major order: all of row 0, then all
			// of row 1, and so on.
			foreach (List<ChartCell> subList in this.cells)
			{
				allCells.AddRange(subList);
			}

			GC.KeepAlive(this);
			return allCells;
		}
		
		/// <summary>
		/// 指定した範囲の表を結合する
		/// </summary>
		/// <param name="topRow">結合範囲の最上行の行番号（表データの何行目）</param>
		/// <param name="leftColumn">結合範囲の最左列の列番号(表データの何列目）</param>
		/// <param name="rowCount">行数</param>
		/// <param name="columnCount">列数</param>
		public bool JointCells(int topRow, int leftColumn, int rowCount, int columnCount)
		{
			bool result;
			// This overload never sets borders; it builds the address and passes setBorder as
			// false.
			ChartCellAddress topLeftAddr = new ChartCellAddress(topRow, leftColumn);
			result = this.JointCells(topLeftAddr, rowCount, columnCount, false);

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 指定した範囲の表を結合する
		/// </summary>
		/// <param name="topLeftAddr">結合範囲の左上のセルのアドレス</param>
		/// <param name="rowCount">行数</param>
		/// <param name="columnCount">列数</param>
		/// <param name="setBorder">外枠線を結合範囲のセルに設定する場合はtrue</param>
		public bool JointCells(ChartCellAddress topLeftAddr, int rowCount, int columnCount, bool setBorder)
		{
			// The span is clipped to the table. With 10 rows, a merge starting at row 8 with
			// rowCount 5 reaches row 12, so rowCount becomes 10 - 8 = 2.
			if ( (topLeftAddr.RowIndex + rowCount -1) >= this.rows.Count)
			{
				rowCount = this.rows.Count - topLeftAddr.RowIndex;
			}
			if ( (topLeftAddr.ColumnIndex + columnCount - 1) >= this.columns.Count)
			{
				columnCount = this.columns.Count - topLeftAddr.ColumnIndex;
			}
			// If the count is 0 or less after clipping, as happens when the start lies outside the
			// table, nothing changes and the result is false.
			if ( (rowCount >= 1) && (columnCount >= 1) )
			{	// 結合処理が可能な場合
				ChartCellJoint joint = new ChartCellJoint(topLeftAddr, rowCount, columnCount);
				
				// jointに指示する
				for (int i = 0; i < rowCount; i++)
				{
					for (int j = 0; j < columnCount; j++)
					{
						int column = topLeftAddr.ColumnIndex + j;		// colは操作しない

						ChartCell cell = this[topLeftAddr.RowIndex + i, column];
						if (cell != null)
						{
							// An existing merge is divided as a whole, so cells it covered outside
							// the new range are unmerged too.
							if (cell.Joint != null)
							{	// すでに含まれているセルが新たに結合させるセルの中に存在する場合は
								// 含まれていたセルの結合状態は解除する
								this.DivideJointCells(cell.Joint, setBorder);
							}

							// クローンは結合範囲が同じでも同じコレクションにしない
							cell.Joint = joint.Clone();
						}
					}
				}

				// Each outer edge is checked on its own. If every cell along an edge has a
				// non-null style on that side, the first cell's style goes to the top-left cell.
				// If any cell has null, that side of the top-left cell is set to null. The styles
				// are not compared with each other.
				if (setBorder)
				{
					// 結合範囲の外周の枠線が揃っている場合、その枠線を左上のセルに反映する
					ChartCell topLeftCell = this[topLeftAddr.RowIndex, topLeftAddr.ColumnIndex];
					GC.KeepAlive(this);

					int topIndex = topLeftAddr.RowIndex;
					int leftIndex = topLeftAddr.ColumnIndex;
					int bottomIndex = topIndex + rowCount - 1;
					int rightIndex = leftIndex + columnCount - 1;

					// 結合範囲の左列における表線左
					ChartLineStyle leftBorderLeft = null;
					for (int i = topIndex; i <= bottomIndex; i++)
					{
						ChartLineStyle style = this[i, leftIndex].Style[ChartBorderType.Left];
						if (style != null)
						{
							if (leftBorderLeft == null)
							{
								leftBorderLeft = style;
							}
						}
						else
						{
							leftBorderLeft = null;
							break;
						}
					}
					
					// 結合範囲の右列における表線右
					ChartLineStyle rightBorderRight = null;
					for (int i = topIndex; i <= bottomIndex; i++)
					{
						ChartLineStyle style = this[i, rightIndex].Style[ChartBorderType.Right];
						if (style != null)
						{
							if (rightBorderRight == null)
							{
								rightBorderRight = style;
							}
						}
						else
						{
							rightBorderRight = null;
							break;
						}
					}

					// 結合範囲の上行における表線上
					ChartLineStyle topBorderTop = null;
					for (int i = leftIndex; i <= rightIndex; i++)
					{
						ChartLineStyle style = this[topIndex, i].Style[ChartBorderType.Top];
						if (style != null)
						{
							if (topBorderTop == null)
							{
								topBorderTop = style;
							}
						}
						else
						{
							topBorderTop = null;
							break;
						}
					}

					// 結合範囲の下行における表線下
					ChartLineStyle bottomBorderBottom = null;
					for (int i = leftIndex; i <= rightIndex; i++)
					{
						ChartLineStyle style = this[bottomIndex, i].Style[ChartBorderType.Bottom];
						if (style != null)
						{
							if (bottomBorderBottom == null)
							{
								bottomBorderBottom = style;
							}
						}
						else
						{
							bottomBorderBottom = null;
							break;
						}
					}

					// 左上のセルの外枠を再設定する
					topLeftCell.SetBorder(ChartBorderType.Left, leftBorderLeft);
					topLeftCell.SetBorder(ChartBorderType.Right, rightBorderRight);
					topLeftCell.SetBorder(ChartBorderType.Top, topBorderTop);
					topLeftCell.SetBorder(ChartBorderType.Bottom, bottomBorderBottom);
				}

				GC.KeepAlive(this);
				return true;
			}
			else
			{	// 結合不可能な場合（行、列的に）

				GC.KeepAlive(this);
				return false;
			}
		}

		/// <summary>
		/// 指定のﾙｰﾄﾌﾟﾛｯﾊﾟﾃｨで結合されているすべて表のセル（文字がないセルも含む）の結合状態を解除する
		/// </summary>
		/// <param name="joint">ﾙｰﾄﾌﾟﾛｯﾊﾟﾃｨ</param>
		/// <param name="setBorder">外枠線を結合範囲のセルに設定する場合はtrue</param>
		public void DivideJointCells(ChartCellJoint joint, bool setBorder)
		{
			// A null joint is ignored.
			if (joint != null)
			{
				ChartCell cell;
				for (int i = 0; i < joint.RowCount; i++)
				{
					for (int j = 0; j < joint.ColumnCount; j++)
					{
						int column = joint.Address.ColumnIndex + j;		// 列は変更しない

						cell = this[joint.Address.RowIndex + i, column];
						if (cell != null)
						{
							// With setBorder set, each side of each covered cell is cleared unless
							// the joint reports that border as displayed at that cell's address.
							// The cell's Joint is cleared in every case.
							if (setBorder)
							{
								ChartCellAddress addr = cell.Address;
								if (joint.IsDisplayBorder(ChartBorderType.Left, addr) == false)
								{
									cell.SetBorder(ChartBorderType.Left, null);
								}
								
								addr = cell.Address;
								if (joint.IsDisplayBorder(ChartBorderType.Right, addr) == false)
								{
									cell.SetBorder(ChartBorderType.Right, null);
								}
								
								addr = cell.Address;
								if (joint.IsDisplayBorder(ChartBorderType.Top, addr) == false)
								{
									cell.SetBorder(ChartBorderType.Top, null);
								}
								
								addr = cell.Address;
								if (joint.IsDisplayBorder(ChartBorderType.Bottom, addr) == false)
								{
									cell.SetBorder(ChartBorderType.Bottom, null);
								}
							}
							cell.Joint = null;
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 表の中身の書式情報とデータから出力される文字列を作成する
		/// </summary>
		public void UpdateDisplayText()
		{
			// While updates are suspended, the call only records that an update was asked for and
			// returns.
			if (this.isSuspendUpdateDisplayText)
			{    // UpdateDisplayTextが中断中
				this.isUpdateDisplayTextInSuspend = true;
				return;
			}
			
			// 外部からの再更新状態をリセット
			this.isUpdateDisplayTextInSuspend = false;

			// メイン処理
			int rowIndex;
			int columnIndex;
			// Every cell rebuilds its display text from its data and format.
			for (rowIndex = 0; rowIndex < this.rows.Count; rowIndex++)
			{
				for (columnIndex = 0; columnIndex < this.columns.Count; columnIndex++)
				{
					this[rowIndex, columnIndex].CreateDisplayText();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定の行における表の中身の書式情報とデータから出力される文字列を作成する
		/// </summary>
		public void UpdateDisplayTextRow(int rowIndex)
		{
			// rowIndex is not checked here and is used directly with the cell indexer.
			int columnIndex;
			for (columnIndex = 0; columnIndex < this.columns.Count; columnIndex++)
			{
				this[rowIndex, columnIndex].CreateDisplayText();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定の列における表の中身の書式情報とデータから出力される文字列を作成する
		/// </summary>
		public void UpdateDisplayTextColumn(int colIndex)
		{
			int rowIndex;
			for (rowIndex = 0; rowIndex < this.rows.Count; rowIndex++)
			{
				this[rowIndex, colIndex].CreateDisplayText();
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 行高さを文字に合わせる
		/// </summary>
		public void UpdateRowsHeight(bool fit)
		{
			int rowIndex;
			// The fit flag is passed unchanged to every row.
			for (rowIndex = 0; rowIndex < this.rows.Count; rowIndex++)
			{
				this.rows.UpdateRowHight(rowIndex, fit);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択範囲で中心に表示する設定になっているかつ空文字のセルを、その設定のセルと結合する
		/// </summary>
		public void CenterAcrossSelectionToJointCells()
		{
			// Each row is scanned from left to right. A CenterAcrossSelection cell with text
			// starts a run, and following empty CenterAcrossSelection cells extend it. Example: A
			// has text, B is empty and C is plain; at C the span is 2 - 0 = 2, so A and B are
			// merged.
			ChartCell selectionCell = null;		// 最初にSelectionCenter属性をもつセル
			int columnIndex;
			ChartCell cell;
			for (int i = 0; i < this.rows.Count; i++)
			{
				// The run is reset at the start of each row, so a run never continues into the
				// next row.
				selectionCell = null;
				for (columnIndex = 0; columnIndex < this.columns.Count; columnIndex++)
				{
					cell = this[i, columnIndex];

					// 1つ前がSelectionCenter属性をもっていて空文字だったら
					if (selectionCell != null)
					{
						if (cell.Style.AlignmentHorizontal == ChartAlignmentType.CenterAcrossSelection
							&& String.IsNullOrEmpty(cell.Text) )
						{
							// A run that reaches the last column includes that column, so its span
							// adds 1. A run ended by a non-matching cell does not include that
							// cell.
							if (columnIndex == this.columns.Count - 1)
							{	// 最右列まで空文字かつSelectionCenter属性
								int colSpan = columnIndex - selectionCell.ColumnIndex + 1;
								this.JointCells(selectionCell.RowIndex, selectionCell.ColumnIndex, 1, colSpan);
								GC.KeepAlive(this);

								selectionCell = null;
							}
						}
						else
						{
							int colSpan = columnIndex - selectionCell.ColumnIndex;
							// A text cell followed directly by a non-matching cell gives a span of
							// 1, and it still receives a one-cell joint.
							this.JointCells(selectionCell.RowIndex, selectionCell.ColumnIndex, 1, colSpan);
							GC.KeepAlive(this);

							selectionCell = null;
						}
					}

					if (cell.Style.AlignmentHorizontal == ChartAlignmentType.CenterAcrossSelection)
					{
						if (!String.IsNullOrEmpty(cell.Text))
						{
							selectionCell = cell;
						}
						// The alignment of every CenterAcrossSelection cell becomes None, whether
						// or not it has text.
						cell.Style.AlignmentHorizontal = ChartAlignmentType.None;
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 表を指定した倍率で拡大縮小する
		/// </summary>
		/// <param name="scale">拡大率</param>
		public void Scale(double scale)
		{
			// The position, rows, columns and the default style are each scaled once.
			BasePoint = basePoint * scale;

			// 行と列
			this.rows.Scale(scale);
			this.columns.Scale(scale);

			this.defaultCellStyle.Scale(scale);

			// ｾﾙのﾃﾞｰﾀ
			for (int j = 0; j < this.rows.Count; j++)
			{
				for (int i = 0; i < this.columns.Count; i++)
				{
					ChartCellStyle style = this[j, i].Style;
					// Cells that use the default style are skipped, since that style was already
					// scaled above.
					if (style != null && style.IsDefaultStyle() == false)
					{
						style.Scale(scale);
					}
				}
			}

			// 倍率を記録する
			this.scaleByCommand = this.scaleByCommand * scale;

			// 置換文字を再設定する
			this.UpdateDisplayText();
		}

		/// <summary>
		/// 列幅を指定した値で拡大縮小する
		/// </summary>
		/// <param name="scale">拡大率</param>
		public void ScaleX(double scale)
		{
			// Only widths change here, with a factor of 1.0 for the vertical direction of styles.
			this.columns.Scale(scale);
			this.defaultCellStyle.Scale(scale, 1.0, true);

			for (int j = 0; j < this.rows.Count; j++)
			{
				for (int i = 0; i < this.columns.Count; i++)
				{
					ChartCellStyle style = this[j, i].Style;
					if (style != null && style.IsDefaultStyle() == false)
					{
						style.Scale(scale, 1.0, true);
					}
				}
			}

			// 置換文字を再設定する
			this.UpdateDisplayText();
		}

		/// <summary>
		/// 行高さを指定した値で拡大縮小する
		/// </summary>
		/// <param name="scale">拡大率</param>
		public void ScaleY(double scale)
		{
			// Only heights change here, with a factor of 1.0 for the horizontal direction of
			// styles.
			this.rows.Scale(scale);
			this.defaultCellStyle.Scale(1.0, scale, true);

			for (int j = 0; j < this.rows.Count; j++)
			{
				for (int i = 0; i < this.columns.Count; i++)
				{
					ChartCellStyle style = this[j, i].Style;
					if (style != null && style.IsDefaultStyle() == false)
					{
						style.Scale(1.0, scale, true);
					}
				}
			}

			// 置換文字を再設定する
			this.UpdateDisplayText();
		}

		/// <summary>
		/// 行を挿入する
		/// </summary>
		/// <param name="rowIndex">挿入位置</param>
		/// <returns>挿入に成功した場合は挿入した行のｲﾝﾃﾞｯｸｽ</returns>
		public int InsertRow(int rowIndex)
		{
			// The index returned by rows.Insert is the one used from here on.
			rowIndex = this.rows.Insert(rowIndex);

			// 新しい行用のｾﾙﾘｽﾄを作成
			List<ChartCell> newCells = new List<ChartCell>();
			for (int colIndex = 0; colIndex < this.columns.Count; colIndex++)
			{
				newCells.Add(new ChartCell(this, rowIndex, colIndex));
			}
			// An index at or past the end of cells appends the new row.
			if (rowIndex < cells.Count)
			{
				cells.Insert(rowIndex, newCells);
			}
			else
			{
				cells.Add(newCells);
			}

			// 後ろの行の行番を振りなおす
			for (int i = rowIndex + 1; i < this.rows.Count; i++)
			{
				for (int colIndex = 0; colIndex < this.columns.Count; colIndex++)
				{
					this[i, colIndex].RowIndex = i;
				}
			}

			// 結合部分の修正
			ChartCellJoint joint;
			bool isInsertRowIsFirstRow = false;
			bool hasDefaultStyleRow = true;
			// The template row is the row above. Inserting at 0 uses the row below instead, which
			// is now at index 1. If the table has only this row, there is no template and the new
			// cells stay as first built.
			int defaultStylerrowIndex = rowIndex - 1;
			if (defaultStylerrowIndex < 0)
			{
				if (this.rows.Count > 1)
				{
					defaultStylerrowIndex = rowIndex + 1;
					isInsertRowIsFirstRow = true;
				}
				else
				{
					hasDefaultStyleRow = false;
				}
			}

			if (hasDefaultStyleRow)
			{
				// 隣の行のセルの書式をコピーして初期化する
				for (int colIndex = 0; colIndex < this.columns.Count; colIndex++)
				{
					this[rowIndex, colIndex].Copy(this[defaultStylerrowIndex, colIndex]);
					this[rowIndex, colIndex].Text = "";
					this[rowIndex, colIndex].StringFormat = "";
				}

				for (int colIndex = 0; colIndex < this.columns.Count; colIndex++)
				{
					joint = this[defaultStylerrowIndex, colIndex].Joint;
					if (joint != null)
					{
						if (isInsertRowIsFirstRow == false)
						{
							// If the template's merge covers rows 2 to 4 and the new row is at 4,
							// then 4 <= (2 - 1) + 3 and the merge grows to four rows. If the new
							// row is at 5 instead, it is left unmerged.
							int currentJointRowIndex = joint.Address.RowIndex - 1;
							if (rowIndex <= (currentJointRowIndex + joint.RowCount) )
							{	// 挿入した行が結合範囲の間にあるなら、挿入した行が埋め込まれる
								ChartCellJoint newJoint = new ChartCellJoint(joint.Address, joint.RowCount + 1, joint.ColumnCount);
								for (int j = 0; j < newJoint.RowCount; j++)
								{
									for (int k = 0; k < newJoint.ColumnCount; k++)
									{
										int column = joint.Address.ColumnIndex + k;
										ChartCell cell = this[joint.Address.RowIndex + j, column];
										if (cell != null)
										{
											cell.Joint = newJoint.Clone();
										}
									}
								}
								// Skips the remaining columns of this merge. Subtract 1 because
								// the loop adds 1: a merge of 3 columns starting at column 2 sets
								// colIndex to 4, and the loop then moves to 5.
								colIndex += joint.ColumnCount - 1;		// 1つ引いておくこと
								continue;
							}
						}
						// 挿入した行が結合範囲の外であれば、挿入した行の結合を解除する
						this[rowIndex, colIndex].Joint = null;
					}
				}
			}
			
			// 結合状態を見直す
			this.ReviceJoint();

			// The table's merges have been rechecked by ReviceJoint before the index is returned.
			return rowIndex;
		}

		/// <summary>
		/// 行の後ろに挿入する
		/// </summary>
		/// <returns>挿入に成功した場合は挿入した行のｲﾝﾃﾞｯｸｽ</returns>
		public int AddRow()
		{
			// Inserting at cells.Count appends the row after the last one.
			int rowIndex = this.InsertRow(this.cells.Count);
			GC.KeepAlive(this);
			return rowIndex;
		}
	}
}
