/*
 * Shows linked drawing entities as rows of a chart, reading each column's value from a parameter
 * of the row's entity and writing edits back to it. Row 0 is the header, and chart row r is backed
 * by cells[r-1], which stores the entity ID. columnFormats maps each chart column to a parameter
 * ID, a number format, a read-only flag and a meter mode. AddCell records entities, creates rows
 * and registers linkages. UpdateRowText pulls values into the chart, the indexer pushes edited
 * text to the entity, and linkage notifications refresh the rows and re-sort them. Most mutating
 * paths call Backup before changing state.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// CellList の個別のデータを表します。
	/// </summary>
	[Serializable()]
	public class CellList : Chart
	{
		#region メンバ フィールド

		/// <summary>
		/// リンケージ用の名前を表します。
		/// </summary>
		public const string LinkageName = "CellListLink";

		/// <summary>
		/// GetUnitFormat compares a column's Format against these exact strings to recover a unit
		/// name, so a column with any other format reports an empty unit.
		/// </summary>
		public const string UnitFormatMM       = "{0:#,##0}";
		public const string UnitFormatM_1      = "{0:#,##0.0}";
		public const string UnitFormatM_2      = "{0:#,##0.00}";
		public const string UnitFormatNameMM   = "mm";

		/// <summary>
		/// cells[i] backs chart row i+1, because row 0 is the header; Sort keeps this list and the
		/// chart rows in the same order.
		/// </summary>
		private List<CellData>   cells;
		/// <summary>
		/// Indexed by chart column; it can be shorter than ColumnCount and can hold null gaps left
		/// by SetColumnFormat padding.
		/// </summary>
		private List<ColumnFormat> columnFormats;

		#endregion

		#region コンストラクタ
		/// <summary>
		/// 必要なメモリを確保し、インスタンスを作成します。
		/// </summary>
		public CellList() : base()
		{
			cells = new List<CellData>();
			columnFormats = new List<ColumnFormat>();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// After writing the text, a data-row edit in a column bound to a parameter is pushed to
		/// the linked entity, and the row is then re-read through UpdateRowText so the chart shows
		/// what the entity now reports. Header-row writes only store the text.
		/// </summary>
		public override string this[int row, int column]{
		    set{
				// テキストが変化していなければ何もしない。
				if(this[row, column] == value){
					System.GC.KeepAlive(this);
					return;
				}

				// テキストを書き込む。
				base[row, column] = value;

				// 図形のパラメータを更新する。
				if(row!=0 &&
				   column>=0 && column<columnFormats.Count &&
				   !(string.IsNullOrEmpty(columnFormats[column].ParameterID)))
				{
					DbEntity findEntity = FindEntity(cells[row-1].ID);
					if(findEntity!=null){
						// In meter mode the text is in metres and the entity holds millimetres:
						// "1.5" becomes 1500 and is sent as "1500". Text that StringConvert cannot
						// parse is sent unchanged.
						if(columnFormats[column].MeterMode){
							try{
								findEntity.SetParameter(columnFormats[column].ParameterID,
								                        (StringConvert.ToDouble(value)*1000.0).ToString());
							}
							catch(Exception){
								findEntity.SetParameter(columnFormats[column].ParameterID, value);
							}
						}
						else{
							findEntity.SetParameter(columnFormats[column].ParameterID, value);
						}
					}

					// 行をアップデートする。
					UpdateRowText(row, true);
				}
				else{
					System.GC.KeepAlive(this);
				}
		    }
	    }

		/// <summary>
		/// 円盤高さの表示単位を文字列で取得または設定します。
		/// </summary>
		public string CellListHeightUnit
		{
			// Reads the unit from the first column bound to "CellListHeight"; it is empty when
			// there is no such column.
			get{
				return GetUnitFormat("CellListHeight");
			}
			set{
				// The setter only acts on a real change; SetUnitFormat then reformats the column
				// and refreshes every row. The next four unit properties follow the same pattern
				// with their own parameter keys.
				if(CellListHeightUnit!=value){
					Backup();
					SetUnitFormat("CellListHeight", value);
				}
				else{System.GC.KeepAlive(this);}
			}
		}

		/// <summary>
		/// 継手管延長単位を文字列で取得または設定します。
		/// </summary>
		public string CellListPipeHeightUnit
		{
			get{
				return GetUnitFormat("CellListPipeHeight");
			}
			set{
				if(CellListPipeHeightUnit!=value){
					Backup();
					SetUnitFormat("CellListPipeHeight", value);
				}
				else{System.GC.KeepAlive(this);}
			}
		}

		/// <summary>
		/// 内法高さの表示単位を文字列で取得または設定します。
		/// </summary>
		public string CellListCellDepthUnit
		{
			get{
				return GetUnitFormat("CellListCellDepth");
			}
			set{
				if(CellListCellDepthUnit!=value){
					Backup();
					SetUnitFormat("CellListCellDepth", value);
				}
				else{System.GC.KeepAlive(this);}
			}
		}

		/// <summary>
		/// 嵩上高さの表示単位を文字列で取得または設定します。
		/// </summary>
		public string CellListCellBottomHeightUnit
		{
			get{
				return GetUnitFormat("CellListCellBottomHeight");
			}
			set{
				if(CellListCellBottomHeightUnit!=value){
					Backup();
					SetUnitFormat("CellListCellBottomHeight", value);
				}
				else{System.GC.KeepAlive(this);}
			}
		}

		/// <summary>
		/// 管路延長の表示単位を文字列で取得または設定します。
		/// </summary>
		public string PipeLengthUnit
		{
			get{
				return GetUnitFormat("PipeLength");
			}
			set{
				if(PipeLengthUnit!=value){
					Backup();
					SetUnitFormat("PipeLength", value);
				}
				else{System.GC.KeepAlive(this);}
			}
		}

		/// <summary>
		/// Lets ConvertToChartEntity be used on this entity.
		/// </summary>
		public override bool CanToChart
		{
			get{return true;}
		}

		#endregion

		#region メンバ関数

		/// <summary>
		/// 一覧表のデータをクリアします。
		/// </summary>
		public void ClearCellList()
		{
			Backup();

			// Only the backing lists are cleared; rows and columns already in chartForm are left
			// as they are.
			cells.Clear();
			columnFormats.Clear();

			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 列の書式を設定します。
		/// </summary>
		public void SetColumnFormat(int columnIndex,                        // 列番号
		                            string HeaderText,                      // 見出し名
		                            string ParameterID,
		                            string Format,
		                            bool readOnly,
		                            bool meterMode,
		                            double width,                           // 列の幅
		                            ValleLia.Drawing.Text.Alignment alignment     // 配置方法
		){
			Backup();

			// HeaderText is not stored in the format; it goes into row 0 through the indexer at
			// the end.
			ColumnFormat newFormat = new ColumnFormat();
			newFormat.ParameterID = ParameterID;
			newFormat.Format = Format;
			newFormat.ReadOnly = readOnly;
			newFormat.MeterMode = meterMode;
			newFormat.Alignment = alignment;
			// Pads the list with nulls up to columnIndex. Example: Count 2 and columnIndex 4 adds
			// entries 2, 3 and 4, then 4 is overwritten and 2 and 3 stay null.
			if(columnIndex>=columnFormats.Count){
				do{
					columnFormats.Add(null);
				}while(columnIndex>=columnFormats.Count);

			}
			columnFormats[columnIndex] = newFormat;

			chartForm.Columns.set_Width(columnIndex, width);

			// Row 0 takes the indexer's header path, so no entity parameter is written.
			this[0, columnIndex] = HeaderText;
		}

		/// <summary>
		/// 行を追加します。
		/// </summary>
		public void AddCell(double rowHeight, DbEntities entities){
			Backup();

			// New rows start after the existing ones; the first new chart row is startRow+1.
			int startRow = cells.Count;
			foreach(DbEntity dbEntity in entities.Values){
				CellData newCell = new CellData();
				newCell.Set(dbEntity);
				cells.Add(newCell);
				// The linkage name "CellListLink(<ID>)" is what later routes NotifyLinkage and
				// NotifyDeletedLinkage back to this list.
				AddLinkageItem(LinkageName + "(" + dbEntity.ID + ")", dbEntity, null, null);
			}

			if(entities.Count>0){
				int rowIndex = startRow+1;
				// The loop stops when rowIndex-startRow-1, the number of rows added so far,
				// reaches entities.Count. Example: startRow 3 with 2 entities adds chart rows 4
				// and 5, matching cells[3] and cells[4].
				int r = -1 - startRow;
				do{
					chartForm.AddRow();
					if(rowHeight>0){
						chartForm.Rows.set_Height(chartForm.Rows.Count-1, rowHeight);
					}

					for(int columnIndex=0; columnIndex<columnFormats.Count; ++columnIndex){
						// A style is created for cells still on the default style before their
						// flags and text setting are changed.
						if(chartForm[rowIndex, columnIndex].Style.IsDefaultStyle()){
							chartForm[rowIndex, columnIndex].CreateStyle();
						}
						ValleLia.Drawing.Text.Setting ts = chartForm[rowIndex, columnIndex].Style.TextSetting;
						if(columnFormats[columnIndex].ParameterID=="CellNo"){
							chartForm[rowIndex, columnIndex].Style.AutoBreak = false;
							chartForm[rowIndex, columnIndex].Style.ShrinkToFit = false;
							chartForm[rowIndex, columnIndex].Style.DecorationToFit = true;
							// Only chart row 1, the first data row, has its number text scaled to
							// 80%; this happens only when the list was empty before the call.
							if(rowIndex-1==0){
								ts.Size = ts.Size * 0.8;
							}
						}
						ts.Position = columnFormats[columnIndex].Alignment;
						// The adjusted setting only takes effect once it is assigned back through
						// TextSetting.
						chartForm[rowIndex, columnIndex].Style.TextSetting = ts;
					}
					UpdateRowText(rowIndex, false);
					++rowIndex;
				}while(r+rowIndex<entities.Count);
			}

			// The flag passed is true only when no positive row height was given.
			if(rowHeight>0){
				chartForm.UpdateRowsHeight(false);
			}
			else{
				chartForm.UpdateRowsHeight(true);
			}

			// New rows are sorted in with the others, so they do not necessarily stay at the end.
			Sort();
		}

		/// <summary>
		/// Cell を格納したリストが指定した図形を含んでいる場合は true を返します。
		/// </summary>
		public bool ContainsCell(uint cellID)
		{
			for(int i=0; i<cells.Count; ++i){
				if(cells[i].ID==cellID){
					return true;
				}
			}

			System.GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Ver.01.05.01 のデータを変換するとき、行番号を格納した列があった場合は true を返します。
		/// </summary>
		public bool Convert01050100()
		{
			// Empty lists report false without refreshing anything.
			if(cells==null || cells.Count==0){
				System.GC.KeepAlive(this);
				return false;
			}

			// 表示テキストを置き換える。
			Backup();
			// Every row's text is refreshed first, whatever the ordering result turns out to be.
			for(int rowIndex=1; rowIndex<RowCount; ++rowIndex){
				UpdateRowText(rowIndex, true);
			}

			List<CellData> sortedList = new List<CellData>();
			sortedList.AddRange(cells);
			// Compares the current order with a sorted copy; at the first position where the IDs
			// differ the rows are re-sorted and true is returned. Rows already in sorted order
			// return false.
			sortedList.Sort();
			for(int i=0; i<cells.Count; ++i){
				if(cells[i].ID==sortedList[i].ID){
				}
				else{
					Sort();
					System.GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Ver.02.00.00 のデータを変換します。
		/// </summary>
		public void Convert02000002()
		{
			bool changed = false;
			foreach(ColumnFormat columnFormat in columnFormats){
				#region 孔口径の列の書式を解除
				// Clears the format of every "CellManholeSize" column that has one, calling Backup
				// for each column changed.
				if(columnFormat.ParameterID == "CellManholeSize" && !string.IsNullOrEmpty(columnFormat.Format)){
					Backup();
					columnFormat.Format = "";
					changed = true;
				}
				#endregion
			}

			// Rows are redrawn only when a format was actually cleared.
			if(changed){
				// 表示を更新
				for(int rowIndex=1; rowIndex<RowCount; ++rowIndex){
					UpdateRowText(rowIndex, true);
				}
			}
		}

		/// <summary>
		/// 番号列の図形パラメータ名を変換します。
		/// 変換した場合は true を返します。
		/// </summary>
		public bool Convert03000100(){
			bool containsSymbol = false;
			foreach(ColumnFormat columnFormat in columnFormats){
				#region 番号行の図形パラメータを変更
				// Renames the "CellName" parameter binding to "CellNameText"; the return value
				// reports whether any column was renamed.
				if(columnFormat.ParameterID == "CellName"){
					Backup();
					columnFormat.ParameterID = "CellNameText";
					containsSymbol = true;
				}
				#endregion
			}

			if(containsSymbol){
				// 表示を更新
				for(int rowIndex=1; rowIndex<RowCount; ++rowIndex){
					UpdateRowText(rowIndex, true);
				}
			}
			return containsSymbol;
		}

		/// <summary>
		/// 以前のデータを変換し、全行の表示テキストを更新します。
		/// </summary>
		public void Convert0800000E()
		{
			int rowIndex=1;
			// A chart with only the header row skips the do-while; otherwise rows 1 through
			// RowCount-1 are refreshed without recomputing row heights.
			if(1<RowCount){
				do{
					UpdateRowText(rowIndex, false);
					++rowIndex;
				}while(rowIndex<RowCount);
			}
		}

		/// <summary>
		/// 2010/1/27 から 2010/2/4 の対応前のデータを変換します。
		/// </summary>
		public void Convert09010000()
		{
			foreach(ColumnFormat columnFormat in columnFormats){
				#region 番号行の図形パラメータを変更
				// Makes every "CellNameText" column editable again; the display is not refreshed.
				if(columnFormat.ParameterID == "CellNameText"){
					Backup();
					columnFormat.ReadOnly = false;
				}
				#endregion
			}
		}

		/// <summary>
		/// 行を更新します。
		/// </summary>
		private void UpdateRowText(int rowIndex, bool updateDisplayText){
			// Returns silently for the header row, for rows past the end of cells, for null
			// entries and for entities FindEntity cannot find.
			if(rowIndex<1 || rowIndex>cells.Count){
				System.GC.KeepAlive(this);
				return;
			}

			if(cells[rowIndex-1]==null){
				System.GC.KeepAlive(this);
				return;
			}

			DbEntity findEntity = FindEntity(cells[rowIndex-1].ID);
			if(findEntity==null){
				System.GC.KeepAlive(this);
				return;
			}
			Backup();

			bool changed=false;

			// Refreshes the stored CellData from the entity before the texts are read.
			cells[rowIndex-1].Set(findEntity);

			string value=null;
			for(int cellIndex=0; cellIndex<ColumnCount; ++cellIndex){
				if(cellIndex<columnFormats.Count && columnFormats[cellIndex]!=null &&
				   !(string.IsNullOrEmpty(columnFormats[cellIndex].ParameterID)))
				{
					value=null;
					// Parameters the entity does not report leave the cell's text and format
					// unchanged.
					if(findEntity.GetParameter(columnFormats[cellIndex].ParameterID, ref value)){
						string newFormat = columnFormats[cellIndex].Format;
						if(chartForm[rowIndex, cellIndex].Format!=newFormat){
							chartForm[rowIndex, cellIndex].Format = columnFormats[cellIndex].Format;
							changed = true;
						}
						string oldTxt = chartForm[rowIndex, cellIndex].Text;
						// Meter mode shows the entity's millimetres as metres: "1500" becomes 1.5
						// and is shown as "1.5". Null or empty values and unparsable text are
						// shown as they are.
						if(columnFormats[cellIndex].MeterMode){
							if(string.IsNullOrEmpty(value)){
								chartForm[rowIndex, cellIndex].Text = value;
							}
							else{
								try{
									double d = StringConvert.ToDouble(value)*0.001;
									chartForm[rowIndex, cellIndex].Text = d.ToString();
								}
								catch(Exception){
									chartForm[rowIndex, cellIndex].Text = value;
								}
							}
						}
						else{
							chartForm[rowIndex, cellIndex].Text = value;
						}
						if(columnFormats[cellIndex].ParameterID=="CellNo"){
							// The "CellNoMark" value picks the decoration: "なし" gives none and "○"
							// a circle, both with zero margins. "□" gives a box with margins of
							// 10% of the text size, so size 3.0 gives 0.3. Any other value keeps
							// the current decoration.
							if(findEntity.GetParameter("CellNoMark", ref value)){
								ValleLia.Drawing.Text.Setting ts;
								ValleLia.Primitives.Text.DecorationType oldDecorationType = chartForm[rowIndex, cellIndex].Style.Decoration;
								if(chartForm[rowIndex, cellIndex].Style.IsDefaultStyle()){
									chartForm[rowIndex, cellIndex].CreateStyle();
								}
								ts = chartForm[rowIndex, cellIndex].Style.TextSetting;
								if(value=="なし"){
									chartForm[rowIndex, cellIndex].Style.Decoration = ValleLia.Primitives.Text.DecorationType.None;
									ts.TopBottomMargin = 0;
									ts.LeftRightMargin = 0;
								}
								else if(value=="○"){
									chartForm[rowIndex, cellIndex].Style.Decoration = ValleLia.Primitives.Text.DecorationType.Circle;
									ts.TopBottomMargin = 0;
									ts.LeftRightMargin = 0;
								}
								else if(value=="□"){
									chartForm[rowIndex, cellIndex].Style.Decoration = ValleLia.Primitives.Text.DecorationType.Box;
									ts.TopBottomMargin = ts.Size * 0.1;
									ts.LeftRightMargin = ts.Size * 0.1;
								}
								chartForm[rowIndex, cellIndex].Style.TextSetting = ts;
								if(oldDecorationType!=chartForm[rowIndex, cellIndex].Style.Decoration){
									changed = true;
								}
							}
						}
						// Size text gets "□" for cube cells and "φ" otherwise; the suffix is added
						// after the unit conversion above.
						if(columnFormats[cellIndex].ParameterID=="CellSize"){
							if(cells[rowIndex-1].IsCubeCell){
								chartForm[rowIndex, cellIndex].Text = chartForm[rowIndex, cellIndex].Text + "□";
							}
							else{
								chartForm[rowIndex, cellIndex].Text = chartForm[rowIndex, cellIndex].Text + "φ";
							}
						}
						// The manhole size gets "φ" except for parts cells.
						if(columnFormats[cellIndex].ParameterID=="CellManholeSize"){
							if(!(cells[rowIndex-1].IsPartsCell)){
								chartForm[rowIndex, cellIndex].Text = chartForm[rowIndex, cellIndex].Text + "φ";
							}
						}
						// changed tracks changes to format, text or decoration; the comparison
						// uses the text before this column was rewritten.
						if(oldTxt!=chartForm[rowIndex, cellIndex].Text){
							changed = true;
						}
					}
				}
			}
			// Only a changed row is redrawn, and row heights are recomputed only when
			// updateDisplayText is set.
			if(changed){
				chartForm.UpdateDisplayTextRow(rowIndex);
				if(updateDisplayText){
					chartForm.UpdateRowsHeight(false);
				}
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// cells の行番号を更新します。
		/// </summary>
		private void UpdateCellsRowIndex(){
			// Stamps each entry with its current chart row (i+1), so that after cells.Sort each
			// entry still knows where its row came from.
			for(int i=0; i<cells.Count; ++i){
				if(cells[i]!=null){
					cells[i].RowIndex = i + 1;
				}
			}

			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 行を並び替えます。
		/// </summary>
		private void Sort(){
			// Null entries are removed together with their chart rows; --i rechecks the index that
			// the next entry has moved into.
			for(int i=0; i<cells.Count; ++i){
				if(null==cells[i]){
					cells.RemoveAt(i);
					chartForm.RemoveRow(i+1);
					--i;
				}
			}

			#region 行の移動
			// 行のチェック
			UpdateCellsRowIndex();

			// 行の並び替え
			cells.Sort();

			// keys[k] is the old chart row that should now appear at row k, and keys[0]=0 keeps
			// the header first. Example: entries at rows 1, 2, 3 that sort as the third, first,
			// second give [0,3,1,2].
			List<int> keys = new List<int>();
			keys.Add(0);
			for(int index=0; index<cells.Count; ++index){
				keys.Add(cells[index].RowIndex);
			}
			chartForm.SetRowNewOrder(keys);

			// 行のチェック
			UpdateCellsRowIndex();
			#endregion
		}

		/// <summary>
		/// 表示単位を文字列で設定します。
		/// </summary>
		private void SetUnitFormat(string propertyID,          // プロパティ ID
		                           string unitFormat           // 表示単位の文字列
		){
			// Only the first column bound to propertyID is changed. "m(小数一位)" and "m(小数二位)" switch
			// it to metres with one or two decimals; any other text, including "mm" or empty,
			// switches it back to millimetres with no decimals.
			for(int i=0; i<columnFormats.Count; ++i){
				if(columnFormats[i].ParameterID==propertyID){
					if(unitFormat=="m(小数一位)"){
						Backup();
						columnFormats[i].MeterMode = true;
						columnFormats[i].Format = UnitFormatM_1;
					}
					else if(unitFormat=="m(小数二位)"){
						Backup();
						columnFormats[i].MeterMode = true;
						columnFormats[i].Format = UnitFormatM_2;
					}
					else{
						Backup();
						columnFormats[i].MeterMode = false;
						columnFormats[i].Format = UnitFormatMM;
					}

					// 表示テキストを置き換える
					for(int rowIndex=1; rowIndex<RowCount; ++rowIndex){
						UpdateRowText(rowIndex, false);
					}
					break;
				}
			}
		}

		/// <summary>
		/// 表示単位を文字列で取得します。
		/// </summary>
		private string GetUnitFormat(string propertyID){
			for(int i=0; i<columnFormats.Count; ++i){
				if(columnFormats[i].ParameterID==propertyID){
					// In meter mode any format other than one decimal is reported as two decimals;
					// in millimetre mode any format other than UnitFormatMM is reported as empty.
					if(columnFormats[i].MeterMode){
						if(columnFormats[i].Format==UnitFormatM_1){
							return "m(小数一位)";
						}
						return "m(小数二位)";
					}
					if(columnFormats[i].Format==UnitFormatMM){
						return UnitFormatNameMM;
					}

					System.GC.KeepAlive(this);
					return "";
				}
			}

			System.GC.KeepAlive(this);
			return "";
		}

		/// <summary>
		/// 指定したアドレスのセルが編集できる場合は true を返します。
		/// </summary>
		public override bool CanEdit(ChartCellAddress address){
			// The header row is always editable. Data cells follow their column's ReadOnly flag,
			// and columns without a format are editable.
			if(address.RowIndex==0){
				System.GC.KeepAlive(this);
				return true;
			}

			if(address.ColumnIndex>=0){
				int colum = columnFormats.Count;
				if(address.ColumnIndex<colum){
					bool can = !(columnFormats[address.ColumnIndex].ReadOnly);

					System.GC.KeepAlive(this);
					return can;
				}
			}
			
			System.GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 指定した行を削除できる場合は true を返します。
		/// </summary>
		public override bool CanDeleteRow(int rowIndex){
			// Only the header row is refused.
			bool result = (rowIndex!=0);
			return result;
		}

		/// <summary>
		/// 行を削除します。
		/// </summary>
		public override void DeleteRow(int rowIndex){
			if(rowIndex>0 && rowIndex<RowCount){
				Backup();
				// The CellData is captured before it is removed so that its ID can still name the
				// linkage being deleted.
				chartForm.RemoveRow(rowIndex);
				CellData cellData;
				cellData = cells[rowIndex-1];
				cells.RemoveAt(rowIndex-1);
				DeleteLinkageItem(cellData.ID, LinkageName + "(" + cellData.ID + ")");
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 列を削除します。
		/// </summary>
		public override void DeleteColumn(int columnIndex){
			if(columnIndex>=0 && columnIndex<ColumnCount){
				Backup();
				chartForm.RemoveColumn(columnIndex);
				// Removing the matching format shifts later formats left so they stay aligned with
				// the chart columns.
				if(columnIndex<columnFormats.Count){
					columnFormats.RemoveAt(columnIndex);
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// CellList オブジェクトから Chart オブジェクトを作成して返します。
		/// </summary>
		public override Chart ConvertToChartEntity(List<DbEntities> groupEntitiesList)
		{
			// Builds a plain Chart with the same placement and common members.
			Chart newEntity = (Chart)CreateEntity(typeof(Chart));
			newEntity.CopyCommonMember(this);
			newEntity.Vector = Vector;
			newEntity.Normal = Normal;
			newEntity.BasePoint = BasePoint;
			newEntity.Background = Background;

			ChartForm cF = ChartForm;
			List<ChartCell> cells = cF.GetAllCells();
			if(cells!=null && cells.Count>0){
				foreach(ChartCell cell in cells){
					// Each formatted cell's shown text is stored as plain Text and its Format is
					// cleared, so the plain chart shows the same strings without needing the
					// formats. The local cells variable hides the field.
					if(!string.IsNullOrEmpty(cell.Format)){
						cell.Text = cell.DisplayText;
						cell.Format = "";
					}
				}
			}
			cF.UpdateDisplayText();
			newEntity.ChartForm = cF;

			System.GC.KeepAlive(this);
			return newEntity;
		}
		#endregion

		#region private メンバ

		#region メンバ関数

		public override string EntityType {
			get {
				return "General.CellList.CellList";
			}
		}
		
		public override DbEntity Clone()
		{
			CellList cellList = new CellList();
			cellList.Copy(this);
			return cellList;
		}
		
		/// <summary>
		/// Element-wise Clone copies both lists; a source that is not a CellList only gets the base
		/// copy.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			CellList sourceCellList = sourceEntity as CellList;
			if(sourceCellList!=null){
				cells.Clear();
				for(int i=0; i<sourceCellList.cells.Count; ++i){
					cells.Add(sourceCellList.cells[i].Clone());
				}

				columnFormats.Clear();
				for(int i=0; i<sourceCellList.columnFormats.Count; ++i){
					columnFormats.Add(sourceCellList.columnFormats[i].Clone());
				}
			}
		}

		/// <summary>
		/// ファイルから読み込みます。
		/// </summary>
		public override void Read(DictionaryReader reader){
			base.Read(reader);

			#region cell 行の番号の列
			// Items are appended to the existing lists. n starts at 0, so if the reader leaves it
			// unchanged no items are read.
			int n=0;
			reader.ReadInt32("CellsCount", ref n);
			for(int i=0; i<n; ++i){
				CellData cellData=new CellData();
				cellData.Read(i, reader);
				cells.Add(cellData);
			}
			#endregion

			#region 各列の書式データ
			n=0;
			reader.ReadInt32("ColumnFormatsCount", ref n);
			for(int i=0; i<n; ++i){
				ColumnFormat newFormat = new ColumnFormat();
				newFormat.Read(i, reader);
				columnFormats.Add(newFormat);
			}
			#endregion

		}

		/// <summary>
		/// ファイルに書き込みます。
		/// </summary>
		public override void Write(DictionaryWriter writer){
			base.Write(writer);

			#region cell 行の番号の列
			// Writes counts and items under the same keys and index order that Read expects.
			writer.WriteInt32("CellsCount", cells.Count);
			for(int i=0; i<cells.Count; ++i){
				cells[i].Write(i, writer);
			}
			#endregion

			#region 各列の書式データ
			writer.WriteInt32("ColumnFormatsCount", columnFormats.Count);
			for(int i=0; i<columnFormats.Count; ++i){
				columnFormats[i].Write(i, writer);
			}
			#endregion

		}

		/// <summary>
		/// リンケージアイテムの通知処理を行います。
		/// </summary>
		public override bool NotifyLinkage(string linkageName, ValleLia.Databases.DbEntity senderEntity, string parameter1, string parameter2){
			if(base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2)){
				return true;
			}

			// Handles every name starting with "CellListLink". Each non-null row is re-read, and
			// the list is then re-sorted because the new values can change the order. It returns
			// true even when there are no rows.
			if(linkageName.StartsWith(CellList.LinkageName)){
				bool changed = false;
				for(int i=0; i<cells.Count; ++i){
					if(cells[i]!=null){
						UpdateRowText(i+1, true);
						changed = true;
					}
				}

				if(changed){
					Backup();
					Sort();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// リンケージしている図形が削除されたときの通知処理を行います。
		/// </summary>
		public override bool NotifyDeletedLinkage(string linkageName, ValleLia.Databases.DbEntity senderEntity, string parameter1, string parameter2){
			if(base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2)){
				return true;
			}

			if(linkageName.StartsWith(CellList.LinkageName)){
				bool changed = false;
				for(int i=0; i<cells.Count; ++i){
					// Removes every entry for the deleted entity along with its chart row; --i
					// rechecks the shifted index.
					if(cells[i]!=null && cells[i].ID==senderEntity.ID){
						Backup();
						cells.RemoveAt(i);
						chartForm.RemoveRow(i+1);
						--i;
						changed = true;
					}
				}

				// Remaining rows are refreshed only when something was removed.
				if(changed){
					for(int i=0; i<cells.Count; ++i){
						if(cells[i]!=null){
							UpdateRowText(i+1, true);
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 返送情報に基づいて内部のIDを置き換えます。
		/// </summary>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);

			if(cells!=null && cells.Count>0){
				Backup();
				foreach(CellData cellData in cells){
					// IDs found in the replacement map are remapped, and IDs missing from it
					// become 0.
					if(info.Dictionary.ContainsKey(cellData.ID)){
						cellData.ID = info.Dictionary[cellData.ID];
					}
					else{
						cellData.ID = 0;
					}
				}
			}

			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// コマンドで指定された図形パラメータの値を返します。
		/// </summary>
		/// <param name="name">取得したいパラメータ名を指定します。</param>
		/// <param name="value">指定された図形パラメータが見つかった場合は、パラメータの値がこの引数で返ります。</param>
		/// <returns>指定されたパラメータが見つかった場合は true、見つからない場合は false を返します。</returns>
		public override bool GetParameter(string name, ref string value){
			if(base.GetParameter(name, ref value)){
				return true;
			}

			// Each unit name maps to its property, so reads go through GetUnitFormat.
			if(name=="CellListHeightUnit"){
				value = CellListHeightUnit;
				return true;
			}
			if(name=="CellListPipeHeightUnit"){
				value = CellListPipeHeightUnit;
				return true;
			}
			if(name=="CellListCellDepthUnit"){
				value = CellListCellDepthUnit;
				return true;
			}
			if(name=="CellListCellBottomHeightUnit"){
				value = CellListCellBottomHeightUnit;
				return true;
			}
			if(name=="PipeLengthUnit"){
				value = PipeLengthUnit;
				return true;
			}

			return false;
		}

		/// <summary>
		/// コマンドで図形パラメータを設定します。
		/// </summary>
		/// <param name="name">パラメータの名前を指定します。</param>
		/// <param name="value">設定したいパラメータの値を指定します。</param>
		/// <returns>指定された図形パラメータ名が見つかった場合は true 、見つからなかった場合は false を返します。</returns>
		public override bool SetParameter(string name, string value){
			if(base.SetParameter(name, value)){
				return true;
			}

			// Writes go through the property setters, so Backup and the row refresh apply as for
			// direct assignment.
			if(name=="CellListHeightUnit"){
				CellListHeightUnit = value;
				return true;
			}
			if(name=="CellListPipeHeightUnit"){
				CellListPipeHeightUnit = value;
				return true;
			}
			if(name=="CellListCellDepthUnit"){
				CellListCellDepthUnit = value;
				return true;
			}
			if(name=="CellListCellBottomHeightUnit"){
				CellListCellBottomHeightUnit = value;
				return true;
			}
			if(name=="PipeLengthUnit"){
				PipeLengthUnit = value;
				return true;
			}

			return false;
		}

		/// <summary>
		/// コマンドで指定した図形パラメータ情報を返します。
		/// </summary>
		/// <param name="arg"></param>
		/// <returns>図形外見属性パラメータ名をStringCollectionにつめて返します。</returns>
		public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			System.Collections.Specialized.StringCollection propertys = base.GetPropertyIDs(arg);

			// A unit property is listed only when its column exists with a recognised format,
			// because GetUnitFormat returns an empty string otherwise.
			if(!string.IsNullOrEmpty(CellListHeightUnit)){
				propertys.Add("Chart.CellListHeightUnit");
			}
			if(!string.IsNullOrEmpty(CellListPipeHeightUnit)){
				propertys.Add("Chart.CellListPipeHeightUnit");
			}
			if(!string.IsNullOrEmpty(CellListCellDepthUnit)){
				propertys.Add("Chart.CellListCellDepthUnit");
			}
			if(!string.IsNullOrEmpty(CellListCellBottomHeightUnit)){
				propertys.Add("Chart.CellListCellBottomHeightUnit");
			}
			if(!string.IsNullOrEmpty(PipeLengthUnit)){
				propertys.Add("Chart.PipeLengthUnit");
			}

			System.GC.KeepAlive(this);
			return propertys;
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState ps = base.GetPropertyState(propertyID);

			// The five "Chart."-prefixed unit IDs are marked Normal only when the base class left
			// the state as None.
			if(ps==DbEntity.PropertyState.None){
				if(propertyID=="Chart.CellListHeightUnit"){
					ps = DbEntity.PropertyState.Normal;
				}
				else if(propertyID=="Chart.CellListPipeHeightUnit"){
					ps = DbEntity.PropertyState.Normal;
				}
				else if(propertyID=="Chart.CellListCellDepthUnit"){
					ps = DbEntity.PropertyState.Normal;
				}
				else if(propertyID=="Chart.CellListCellBottomHeightUnit"){
					ps = DbEntity.PropertyState.Normal;
				}
				else if(propertyID=="Chart.PipeLengthUnit"){
					ps = DbEntity.PropertyState.Normal;
				}
			}

			System.GC.KeepAlive(this);
			return ps;
		}

		/// <summary>
		/// 部材ベースの管渠がある場合は true を返します。
		/// </summary>
		public bool HavePartsCell(){
			if(cells!=null && 0<cells.Count){
				foreach(CellData cell in cells){
					DbEntity findEntity = FindEntity(cell.ID);
					// IDs that FindEntity cannot resolve are skipped; the first linked entity of
					// type "Facility.Cell.PartsCell" returns true.
					if(findEntity!=null && findEntity.EntityType=="Facility.Cell.PartsCell"){
						System.GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			System.GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 指定した図形が CellList の場合は、基底クラスの判定結果を返します。
		/// CellList 以外の図形の場合は false を返します。
		/// </summary>
		/// <param name="dbEntity"></param>
		public override bool IsNearShapeForOverlapEntity(ValleLia.Databases.DbEntity dbEntity)
		{
			// Any entity that is not a CellList is never treated as near for overlap.
			if(dbEntity as CellList==null){
				return false;
			}

			return base.IsNearShapeForOverlapEntity(dbEntity);
		}
		#endregion

		#endregion

	}
}
