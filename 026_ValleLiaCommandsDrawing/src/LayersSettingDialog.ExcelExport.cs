/*
 * Exports the dialog's layer settings to an Excel workbook with SpreadsheetGear, and also handles
 * selecting folder rows in the grid. OutputLayerList drives the export: it fills the layer sheet,
 * then builds the purpose, parts, group, width, pattern and colour sheets one after another, and
 * each step runs only if the one before it succeeded. Each list sheet writes its values down
 * column 2 and registers a workbook name (PurposeList, ColorList and so on) over the cells it
 * wrote. AddLayerListSheet passes the layer sheet's column names to AddDataValidation, so the list
 * names need to be in place before the file is saved. The file is saved only when every sheet
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Specialized;
using ValleLia.Commands;
using ValleLia.Forms;
using ValleLia.Tools;
using SpreadsheetGear;
using Color = SpreadsheetGear.Color;
using Forms = ValleLia.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Commands.Drawing
{
	public partial class LayersSettingDialog : Form, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Selects every grid row whose FolderItem tag matches one of the given names or IDs, then
		/// refreshes the list view and the button states.
		/// </summary>
		private void SetFolderSelections(StringCollection names, HashSet<uint> ids)
		{
			// The flag is raised while rows are selected from code, so handlers that check it can
			// skip the burst of selection events; it is cleared before the refresh calls below.
			this.noSelectionEvent = true;
			
			var rows = new List<DataGridViewRow>();
			
			int rowNo = 0;
			
			// Scans the whole grid once. Rows whose Tag is not a FolderItem are never selected,
			// and a folder matches by name or by ID.
			if (0 < this.dataGridView.RowCount)
			{
				do
				{
					if (this.dataGridView.Rows[rowNo].Tag is FolderItem folderItem)
					{
						if (names.Contains(folderItem.Name) || ids.Contains(folderItem.ID))
						{
							rows.Add(this.dataGridView.Rows[rowNo]);
						}
					}
					rowNo = rowNo + 1;
				}
				while (rowNo < this.dataGridView.RowCount);
			}
			
			if (rows.Count >= 1)
			{
				// The current cell is set only when none exists, and only on a visible row,
				// because DataGridView will not make a cell in a hidden row current. If every
				// match is hidden, the current cell stays null but the rows are still selected.
				if (this.dataGridView.CurrentCell == null)
				{
					int idx = 0;
					while (idx < rows.Count)
					{
						if (rows[idx].Visible)
						{
							this.dataGridView.CurrentCell = rows[idx].Cells[0];
							break;
						}
						idx = idx + 1;
					}
				}
				foreach (var row in rows)
				{
					row.Selected = true;
				}
			}
			this.noSelectionEvent = false;
			// Runs after the flag is cleared, so the list view and buttons reflect the final
			// selection only once.
			this.InitListView();
			this.SetButtonEnable();
		}
		
		#region ファイル書き込み

		/// <summary>
		/// Excelにレイヤー情報を出力する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool OutputLayerList(string saveFilename, List<LayerItem> layerList)
		{
			// The workbook is created with the UI culture of the current thread, and all the
			// sheets below are added to it.
			var factory = SpreadsheetGear.Factory.GetWorkbook(System.Threading.Thread.CurrentThread.CurrentUICulture);
			var sheets = factory.Worksheets;
			if (sheets == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Reuses the workbook's first sheet for the layer list when one exists, so that list
			// becomes the first tab.
			var workSheet = default(IWorksheet);
			if (sheets.Count > 0)
			{
				workSheet = sheets[0];
			}
			else
			{
				workSheet = sheets.Add();
			}

			workSheet.Name = "レイヤー一覧";
			int layerSheetDone;
			if (this.AddLayerListSheet(workSheet, layerList))
			{
				layerSheetDone = 1;
			}
			else
			{
				layerSheetDone = 0;
			}

			int purposeSheetDone;
			// Each later sheet runs only when every earlier one succeeded, so one failure skips
			// all the rest. GetOrCreateWorkSheet supplies the named sheet.
			if (layerSheetDone != 0 && this.AddPurposeListSheet(factory, this.GetOrCreateWorkSheet(factory, "用途一覧")))
			{
				purposeSheetDone = 1;
			}
			else
			{
				purposeSheetDone = 0;
			}

			int partsSheetDone;
			if (purposeSheetDone != 0 && this.AddPartsSubSetListSheet(factory, this.GetOrCreateWorkSheet(factory, "材料一覧")))
			{
				partsSheetDone = 1;
			}
			else
			{
				partsSheetDone = 0;
			}

			int groupSheetDone;
			if (partsSheetDone != 0 && this.AddGroupListSheet(factory, this.GetOrCreateWorkSheet(factory, "グループ一覧")))
			{
				groupSheetDone = 1;
			}
			else
			{
				groupSheetDone = 0;
			}

			int widthSheetDone;
			if (groupSheetDone != 0 && this.AddWidthListSheet(factory, this.GetOrCreateWorkSheet(factory, "太さ一覧")))
			{
				widthSheetDone = 1;
			}
			else
			{
				widthSheetDone = 0;
			}

			int patternSheetDone;
			if (widthSheetDone != 0 && this.AddPatternListSheet(factory, this.GetOrCreateWorkSheet(factory, "線種一覧")))
			{
				patternSheetDone = 1;
			}
			else
			{
				patternSheetDone = 0;
			}

			int colorsSheetDone;
			if (patternSheetDone != 0 && this.AddColorsLegendSheet(factory, this.GetOrCreateWorkSheet(factory, "色の凡例")))
			{
				colorsSheetDone = 1;
			}
			else
			{
				colorsSheetDone = 0;
			}

			// The layer sheet is reselected whether or not the export succeeded, so it is the
			// active tab when the workbook opens.
			this.GetOrCreateWorkSheet(factory, "レイヤー一覧").Select();
			if (colorsSheetDone == 0)
			{
				// On failure the workbook is closed without saving, so no partial file is written.
				factory.Close();
				GC.KeepAlive(this);
				return false;
			}


			factory.SaveAs(saveFilename, FileFormat.OpenXMLWorkbook);
			factory.Close();

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 対象ワークシートにレイヤー一覧を書き込む
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool AddLayerListSheet(IWorksheet targetWorkSheet, List<LayerItem> layerList)
		{
			// Holds the header cells in column order. The position of each entry plus 2 gives its
			// sheet column, because the header starts at column 2.
			var result = new List<WriteCellData>();

			#region セルの罫線スタイル

			var dottedBorderStyle =
				new BorderStyle(LineStyle.Valvavan, BorderWeight.Thin, SpreadsheetGear.Colors.Black);

			var thickBorderStyle =
				new BorderStyle(LineStyle.Valvavan, BorderWeight.Thick, SpreadsheetGear.Colors.Black);


			var mergeBorderStyle = new CellStyle(
				thickBorderStyle,
				thickBorderStyle,
				dottedBorderStyle,
				dottedBorderStyle);

			#endregion

			#region 列タイプ

			// The first and last headers use their own border sets and the middle ones share
			// mergeBorderStyle, so only the outer sides of the header row get the thick border
			// there.
			result.Add(WriteCellData.Create("グループ",
				LayerExcelRow.ColumnType.Group.ToString(),
				CellStyle.Create(thickBorderStyle, thickBorderStyle, thickBorderStyle, dottedBorderStyle)));
			result.Add(WriteCellData.Create("ファイル名",
				LayerExcelRow.ColumnType.FileName.ToString(),
				mergeBorderStyle));
			result.Add(WriteCellData.Create("レイヤー名",
				LayerExcelRow.ColumnType.LayerName.ToString(), mergeBorderStyle));
			result.Add(WriteCellData.Create("分類", LayerExcelRow.ColumnType.Category.ToString(),
				mergeBorderStyle));
			result.Add(WriteCellData.Create("用途", LayerExcelRow.ColumnType.Purpose.ToString(),
				mergeBorderStyle));
			result.Add(WriteCellData.Create("材料",
				LayerExcelRow.ColumnType.PartsSubSet.ToString(), mergeBorderStyle));
			result.Add(WriteCellData.Create("色", LayerExcelRow.ColumnType.Color.ToString(),
				mergeBorderStyle));
			result.Add(WriteCellData.Create("太さ", LayerExcelRow.ColumnType.Width.ToString(),
				mergeBorderStyle));
			result.Add(WriteCellData.Create("太さ(単線)",
				LayerExcelRow.ColumnType.WidthSingle.ToString(), mergeBorderStyle));
			result.Add(WriteCellData.Create("線種", LayerExcelRow.ColumnType.Pattern.ToString(),
				mergeBorderStyle));
			result.Add(WriteCellData.Create("線種(単線)",
				LayerExcelRow.ColumnType.PatternSingle.ToString(), mergeBorderStyle));
			result.Add(WriteCellData.Create("ＣＧ色", LayerExcelRow.ColumnType.CGColor.ToString(),
				mergeBorderStyle));
			result.Add(WriteCellData.Create("非検索時の色",
				LayerExcelRow.ColumnType.NonSearchColor.ToString(), mergeBorderStyle));
			result.Add(WriteCellData.Create("レイヤーが非検索でも座標指定できるようにする",
				LayerExcelRow.ColumnType.NonSearch.ToString(), mergeBorderStyle));

			result.Add(WriteCellData.Create("新しくレイアウトを作成したとき､レイヤーを非表示にする",
				LayerExcelRow.ColumnType.NonIndication.ToString(),
				CellStyle.Create(thickBorderStyle, thickBorderStyle, dottedBorderStyle, thickBorderStyle)));

			#endregion

			// ヘッダをウィンドウ枠で固定する
			var workSheetWindowInfo = targetWorkSheet.WindowInfo;
			// Freezes the top two rows, the blank top row and the header at row 2, so the header
			// stays visible while the data scrolls.
			workSheetWindowInfo.SplitRows = 2;
			workSheetWindowInfo.FreezePanes = true;

			if (!WriteOneLine(targetWorkSheet, result, 2, 2))
			{
				return false;
			}

			// データ
			int rowNo = 3;

			// Names the columns that hold colours. Their list positions are passed on so those
			// cells get colour handling when the data lines are built.
			var colorColumnIndex = new List<string>() {"色", "非検索時の色"};

			var writeColorColumnIndex = new List<int>();
			// Positions are zero-based indexes into result, not sheet columns. Names not in the
			// header add nothing.
			foreach (int colNo in GetIndexFromWriteCellData(result, colorColumnIndex))
			{
				if (colNo != -1)
				{
					writeColorColumnIndex.Add(colNo);
				}
			}

			// GetLayerListText turns the layers into text, and the next call wraps each line into
			// cell data. Each line goes on its own row from row 3, so layer k lands on row k+2.
			foreach (var oneLineData in GetLayerListTextWithWriteCellData(GetLayerListText(layerList),
				         writeColorColumnIndex))
			{
				if (!WriteOneLine(targetWorkSheet, oneLineData, rowNo, 2))
				{
					GC.KeepAlive(this);
					return false;
				}

				rowNo = rowNo + 1;
			}

			// The last data row. With no layers it is 2, the header row itself.
			var lastRow = rowNo - 1;

			// 列ごとのセルのデータ検査
			var columnNameList = new List<string>();
			foreach (var cellData in result)
			{
				columnNameList.Add(cellData.Value);
			}

			// Adds per-column validation from header row 2 to lastRow, starting at column 2, using
			// the header names to choose each column's rule.
			if (!AddDataValidation(targetWorkSheet, columnNameList, 2, lastRow, 2))
			{
				return false;
			}

			var colorsList = new List<int>();

			// Turns list positions into sheet columns. 色 is the 7th header (index 6), so it is
			// column 8; 非検索時の色 is index 12, so column 14.
			if (columnNameList.IndexOf("色") != -1)
			{
				colorsList.Add(columnNameList.IndexOf("色") + 2);
			}

			if (columnNameList.IndexOf("非検索時の色") != -1)
			{
				colorsList.Add(columnNameList.IndexOf("非検索時の色") + 2);
			}

			if (!AddConditionalFormattingToColorColumn(targetWorkSheet, colorsList, lastRow))
			{
				return false;
			}

			// 列幅調整は終わりに実行しないとカラーバーが空白になるので
			targetWorkSheet.Cells.Columns.EntireColumn.AutoFit();
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 対象ワークシートに用途一覧を書き込む
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool AddPurposeListSheet(IWorkbook parentWorkBook, IWorksheet targetWorkSheet)
		{
			// Purpose names are written in the order of this.Purposes, one per row from row 2.
			var dataList = new List<string>();

			foreach (var p in this.Purposes)
			{
				dataList.Add(p.Name);
			}

			var allBorderStyle = CellStyle.Create(
				new BorderStyle(LineStyle.Valvavan, BorderWeight.Thin, SpreadsheetGear.Colors.Black));

			int colNo = 2;

			int i;
			// The loop leaves i one past the last row written. With 3 names it writes rows 2 to 4
			// and ends with i = 5.
			for (i = 2; i <= dataList.Count + 1; i++)
			{
				if (!WriteWorksheetCell(targetWorkSheet, i, colNo, dataList[i - 2], allBorderStyle))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			// The range uses zero-based row and column indexes: rows 1 to i-2 of column index 1.
			// With 3 names that is rows 1 to 3, three cells, one for each name written.
			var targetRange = targetWorkSheet.Cells[1, 1, i - 2, 1];
			// The sheet name is quoted in the formula so that names with spaces or non-ASCII
			// characters still resolve in the reference.
			parentWorkBook.Names.Add("PurposeList",
				"=" + "'" + targetWorkSheet.Name + "'!" + targetRange.Address);

			// ワークシート書式調整
			targetWorkSheet.Cells.Columns.EntireColumn.AutoFit();
			
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 対象ワークシートに材料一覧を書き込む
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool AddPartsSubSetListSheet(IWorkbook parentWorkBook, IWorksheet targetWorkSheet)
		{
			var allBorderStyle = CellStyle.Create(
				new BorderStyle(LineStyle.Valvavan, BorderWeight.Thin, SpreadsheetGear.Colors.Black));


			var dataList = new List<string>();
			// Subset keys can repeat across dictionary entries. A repeat gets the first free
			// suffix "(0)", "(1)" and so on. If "(0)" to "(99)" are all taken, that entry is not
			// added.
			foreach (var tmpPartsSubSet in this.PartsSubSetDic.Values)
			{
				string tmpKey = tmpPartsSubSet.GetSubsetKey();
				if (!dataList.Contains(tmpKey))
				{
					dataList.Add(tmpKey);
				}
				else
				{
					int suffixNo = 0;
					do
					{
						if (!dataList.Contains(tmpKey + "(" + suffixNo + ")"))
						{
							dataList.Add(tmpKey + "(" + suffixNo + ")");
							break;
						}

						suffixNo = suffixNo + 1;
					} while (suffixNo < 100);
				}
			}

			// Sorts by the configured parts order after the de-duplication, so a suffixed key is
			// placed by the sorter, not by insertion order.
			dataList.Sort(new ValleLia.Entities.Facility.PartsSubSet.KeySorter(this.PartsSubSetOrder));

			int colNo = 2;

			int i;
			for (i = 2; i <= dataList.Count + 1; i++)
			{
				if (!WriteWorksheetCell(targetWorkSheet, i, colNo, dataList[i - 2], allBorderStyle))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			var targetRange = targetWorkSheet.Cells[1, 1, i - 2, 1];
			parentWorkBook.Names.Add("PartsSubSetList",
				"=" + "'" + targetWorkSheet.Name + "'!" + targetRange.Address);
			// ワークシート書式調整
			targetWorkSheet.Cells.Columns.EntireColumn.AutoFit();
			
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 対象ワークシートに太さ一覧を書き込む
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool AddWidthListSheet(IWorkbook parentWorkBook, IWorksheet targetWorkSheet)
		{
			var allBorderStyle = CellStyle.Create(
				new BorderStyle(LineStyle.Valvavan, BorderWeight.Thin, SpreadsheetGear.Colors.Black));

			var dataList = new List<string>();
			// 太さデータを読み込む

			int widthNo = 1;

			// Widths is read with indexes 1 to Count. With 3 widths it reads Widths[1], Widths[2]
			// and Widths[3].
			if (1 <= this.Widths.Count)
			{
				do
				{
					dataList.Add(this.Widths[widthNo].Name);
					widthNo = widthNo + 1;
				}
				while (widthNo <= this.Widths.Count);
			}

			int colNo = 2;


			int i;
			for (i = 2; i <= dataList.Count + 1; i++)
			{
				if (!WriteWorksheetCell(targetWorkSheet, i, colNo, dataList[i - 2], allBorderStyle))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			// Same zero-based range rule as the purpose sheet, giving one named cell per width
			// name.
			var targetRange = targetWorkSheet.Cells[1, 1, i - 2, 1];
			parentWorkBook.Names.Add("WidthList", "=" + "'" + targetWorkSheet.Name + "'!" + targetRange.Address);
			// ワークシート書式調整
			targetWorkSheet.Cells.Columns.EntireColumn.AutoFit();
			
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 対象ワークシートに線種一覧を書き込む
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool AddPatternListSheet(IWorkbook parentWorkBook, IWorksheet targetWorkSheet)
		{
			var allBorderStyle = CellStyle.Create(
				new BorderStyle(LineStyle.Valvavan, BorderWeight.Thin, SpreadsheetGear.Colors.Black));

			var dataList = new List<string>();
			// Built-in patterns come first, in the order of GetSortedNumbers, skipping numbers
			// that IsEnableIndex rejects. Custom patterns follow in dictionary order.
			foreach (var number in this.Patterns.Patterns.GetSortedNumbers())
			{
				if (this.Patterns.Patterns.IsEnableIndex(number))
				{
					dataList.Add(this.Patterns.Patterns[number].Name);
				}
			}

			foreach (var target_Pattern in this.Patterns.CustomPatterns.Values)
			{
				dataList.Add(target_Pattern.Name);
			}

			int colNo = 2;


			int i;
			for (i = 2; i <= dataList.Count + 1; i++)
			{
				if (!WriteWorksheetCell(targetWorkSheet, i, colNo, dataList[i - 2], allBorderStyle))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			// The PatternList name covers the built-in and custom names together, as one range.
			var targetRange = targetWorkSheet.Cells[1, 1, i - 2, 1];
			parentWorkBook.Names.Add("PatternList", "=" + "'" + targetWorkSheet.Name + "'!" + targetRange.Address);

			targetWorkSheet.Cells.Columns.EntireColumn.AutoFit();
			
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 対象ワークシートにグループ一覧を書き込む
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool AddGroupListSheet(IWorkbook parentWorkBook, IWorksheet targetWorkSheet)
		{
			// ファイル分類一覧が存在しないのなら
			if (this.layerGroups.GetGroupNameList().Count == 0)
			{
				// 書き込み成功として処理継続
				GC.KeepAlive(this);
				// With no groups the sheet stays blank and no GroupList name is added, but the
				// export goes on because success is returned.
				return true;
			}

			var allBorderStyle = CellStyle.Create(
				new BorderStyle(LineStyle.Valvavan, BorderWeight.Thin, SpreadsheetGear.Colors.Black));

			int colNo = 2;

			int i;
			// The group list is fetched again on each pass and each write, so it is assumed to
			// hold the same names throughout.
			for (i = 2; i <= this.layerGroups.GetGroupNameList().Count + 1; i++)
			{
				if (!WriteWorksheetCell(targetWorkSheet, i, colNo, this.layerGroups.GetGroupNameList()[i - 2],
					    allBorderStyle))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			var targetRange = targetWorkSheet.Cells[1, 1, i - 2, 1];
			parentWorkBook.Names.Add("GroupList", "=" + "'" + targetWorkSheet.Name + "'!" + targetRange.Address);
			// ワークシート書式調整
			targetWorkSheet.Cells.Columns.EntireColumn.AutoFit();
			
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 色一覧を書き込む
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool AddColorsLegendSheet(IWorkbook parentWorkBook, IWorksheet targetWorkSheet)
		{
			// Collects every colour in every named RGB palette, paired with the name that palette
			// gives its ARGB value.
			List<Tuple<string, Color>> AccessColorList = new List<Tuple<string, Color>>();

			for (var colorNameIndex = 0; colorNameIndex < ValleLia.Application.RGBColorNames.Names.Length; colorNameIndex++)
			{
				var colorindex = 0;
				bool found;
				// Asks for colour indexes 0, 1, 2 and so on until GetColor reports none. A palette
				// whose first lookup fails adds nothing.
				do
				{
					var colorName = ValleLia.Application.RGBColorNames.Names[colorNameIndex];
					var clr = default(System.Drawing.Color);
					found = ValleLia.Application.RGBColorNames[colorName].GetColor(colorindex, ref clr);

					if (found)
					{
						string tmp_ColorName = ValleLia.Application.RGBColorNames[colorName][(uint)clr.ToArgb()];
						Color tmpcolor = Color.FromArgb(clr.ToArgb());
						AccessColorList.Add(new Tuple<string, Color>(tmp_ColorName, tmpcolor));
					}

					colorindex = colorindex + 1;
				} while (found);
			}

			// Freezes the top two rows, as on the layer sheet, so the header at row 2 stays
			// visible.
			var workSheetWindowInfo = targetWorkSheet.WindowInfo;
			// ヘッダをウィンドウ枠で固定する
			workSheetWindowInfo.SplitRows = 2;
			workSheetWindowInfo.FreezePanes = true;

			// 罫線
			var DottedBorderStyle = new BorderStyle(LineStyle.Valvavan, BorderWeight.Thin, SpreadsheetGear.Colors.Black);
			var ThickBorderStyle = new BorderStyle(LineStyle.Valvavan, BorderWeight.Thick, SpreadsheetGear.Colors.Black);

			// 色番号テーブル
			if (!WriteWorksheetCell(targetWorkSheet, 2, 2, "色番号",
				    new CellStyle(ThickBorderStyle, ThickBorderStyle, ThickBorderStyle, DottedBorderStyle)))
			{
				return false;
			}

			if (!WriteWorksheetCell(targetWorkSheet, 2, 3, "色名",
				    new CellStyle(ThickBorderStyle, ThickBorderStyle, DottedBorderStyle, DottedBorderStyle)))
			{
				return false;
			}

			if (!WriteWorksheetCell(targetWorkSheet, 2, 4, "色",
				    new CellStyle(ThickBorderStyle, ThickBorderStyle, DottedBorderStyle, ThickBorderStyle)))
			{
				return false;
			}
			
			// this.Colors is indexed from 1. Colour n goes on row n+2, with its number in column
			// 2, its name in column 3 and a colour swatch in column 4.
			for (var index = 1; index <= this.Colors.Count; index++)
			{
				if (!WriteWorksheetCell(targetWorkSheet, index + 2, 2, index.ToString(),
					    new CellStyle(null, DottedBorderStyle, ThickBorderStyle, DottedBorderStyle)))
				{
					return false;
				}

				string tmpcolorName = this.Colors[index].Name;
				if (!WriteWorksheetCell(targetWorkSheet, index + 2, 3, tmpcolorName,
					    new CellStyle(null, DottedBorderStyle, DottedBorderStyle, DottedBorderStyle)))
				{
					return false;
				}

				Color tmpColor = Color.FromArgb(this.Colors[index].Color.ToArgb());
				// The swatch cell is empty text filled with the colour itself.
				if (!WriteWorksheetCell(targetWorkSheet, index + 2, 4, "", null, tmpColor, SpreadsheetGear.Colors.Black,
					    new CellStyle(null, DottedBorderStyle, DottedBorderStyle, ThickBorderStyle)))
				{
					return false;
				}
			}

			// Each column of the last colour row (Count+2) is given a thick border target, applied
			// later by ApplyBorders. With 16 colours that is row 18.
			var thickBorderTargetList = new List<BorderStyleTarget>();
			for (var columnNo = 2; columnNo <= 4; columnNo++)
			{
				thickBorderTargetList.Add(new BorderStyleTarget(
					this.Colors.Count + 2, columnNo, false, true, false, false,
					LineStyle.Valvavan, BorderWeight.Thick, SpreadsheetGear.Colors.Black));
			}


			// The range spans zero-based rows 2 to Count+1 of column index 1, which is Count
			// cells, one for each colour number.
			var targetRange = targetWorkSheet.Cells[2, 1, this.Colors.Count + 1, 1];
			parentWorkBook.Names.Add("ColorList", "=" + "'" + targetWorkSheet.Name + "'!" + targetRange.Address);


			// レイヤ色テーブル
			if (!WriteWorksheetCell(targetWorkSheet, 2, 6, "色名",
				    new CellStyle(ThickBorderStyle, ThickBorderStyle, ThickBorderStyle, DottedBorderStyle)))
			{
				return false;
			}

			if (!WriteWorksheetCell(targetWorkSheet, 2, 7, "色",
				    new CellStyle(ThickBorderStyle, ThickBorderStyle, DottedBorderStyle, ThickBorderStyle)))
			{
				return false;
			}

			// A fixed レイヤー色 entry sits on row 3, above the palette colours.
			if (!WriteWorksheetCell(targetWorkSheet, 3, 6, "レイヤー色",
				    new CellStyle(null, DottedBorderStyle, ThickBorderStyle, DottedBorderStyle)))
			{
				return false;
			}

			if (!WriteWorksheetCell(targetWorkSheet, 3, 7, "レイヤー色",
				    new CellStyle(null, DottedBorderStyle, DottedBorderStyle, ThickBorderStyle)))
			{
				return false;
			}

			// Palette colours start on row 4, one row per collected entry, with the name in column
			// 6 and a swatch in column 7.
			for (var index = 0; index < AccessColorList.Count; index++)
			{
				if (!WriteWorksheetCell(
					    targetWorkSheet, index + 4, 6, AccessColorList[index].Item1,
					    new CellStyle(null, DottedBorderStyle, ThickBorderStyle, DottedBorderStyle)))
				{
					return false;
				}

				Color tmpColor = Color.FromArgb(AccessColorList[index].Item2.ToArgb());
				if (!WriteWorksheetCell(targetWorkSheet, index + 4, 7, "", null, tmpColor, SpreadsheetGear.Colors.Black,
					    new CellStyle(null, DottedBorderStyle, DottedBorderStyle, ThickBorderStyle)))
				{
					return false;
				}
			}

			// The last row of this table is Count+3: the row of the fixed entry plus one row per
			// palette colour.
			for (var columnNo = 6; columnNo <= 7; columnNo++)
			{
				thickBorderTargetList.Add(new BorderStyleTarget(
					AccessColorList.Count + 3, columnNo, false, true, false, false,
					LineStyle.Valvavan, BorderWeight.Thick, SpreadsheetGear.Colors.Black));
			}

			// The range spans zero-based rows 2 to Count+2 of column index 5. That is Count+1
			// cells, one for the fixed entry plus one for each palette colour.
			var rngList = targetWorkSheet.Cells[2, 5, AccessColorList.Count + 2, 5];
			parentWorkBook.Names.Add("CGColorList", "=" + "'" + targetWorkSheet.Name + "'!" + rngList.Address);

			// Borders are applied once all the cells are written, so the thick bottom edges are
			// laid over the borders each cell already has.
			if (!ApplyBorders(targetWorkSheet, thickBorderTargetList))
			{
				return false;
			}

			targetWorkSheet.Cells.Columns.EntireColumn.AutoFit();
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// searchSource要素からsearchTarget名の列Noのリストを返す
		/// </summary>
		private List<int> GetIndexFromWriteCellData(List<WriteCellData> searchSource, List<string> searchTarget)
		{
			List<int> resultList = new List<int>();


			foreach (var target_name in searchTarget)
			{
				foreach (var item in searchSource)
				{
					if (item.Value == target_name)
					{
						resultList.Add(searchSource.IndexOf(item));
						break;
					}
				}
			}

			GC.KeepAlive(this);
			return resultList;
		}

		#endregion
	}
}
