/*
 * Runs a dialog where the user chooses which marker-comment items are written into consecutive
 * Excel cells from a start cell, either down a column or across a row. Each grid row pairs a
 * read-only position (a column letter, or a row number when horizontal) with a combo box item, and
 * ItemManager records which items are taken so each combo offers only free items plus its own
 * value. Positions are reassigned by RenumberExcelColumnName, which passes one shared
 * ExcelCountEventArg to ExcelCountRequest subscribers between rows. Callers set SheetIndex,
 * MarkerComments and the start cell before showing, because Initialize runs from OnShown. On an
 * OK-style close the grid is validated and turned into a new DataLinkMarkerComments stored in
 * MarkerComments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	using Math = System.Math;

	/// <summary>
	/// Excelデータ取込コマンド：図面出力Excelマーキングコメント用
	/// データリンク登録情報参照先（セル位置）指定ダイアログクラスです。
	/// </summary>
	public class DataLinkDefineMarkerCommentDialog : Form
	{
		/// <summary>
		/// Excel連番参照イベント引数オブジェクトを参照します。
		/// </summary>
		public class ExcelCountEventArg
		{
			#region フィールド

			/// <summary>
			/// Excelシート番号のフィールドを表します。
			/// </summary>
			public int SheetIndex;

			/// <summary>
			/// セル位置のフィールドを表します。
			/// </summary>
			public string CellName;
			
			/// <summary>
			/// 連番値を伝達するディレクションのフィールドを表します。
			/// </summary>
			public bool IsRowDir;

			/// <summary>
			/// エラー発生状態であるかのフィールドを表します。
			/// </summary>
			public bool Error;

			#endregion
		}


		/// <summary>
		/// 連番参照イベントハンドラを表します。
		/// </summary>
		public delegate void ExcelCountHandler(object sender,
			ExcelCountEventArg arg);


		#region クラス：項目管理

		/// <summary>
		/// データ値として使用する項目リストを管理するクラスです。
		/// </summary>
		private class ItemManager
		{
			#region フィールド

			/// <summary>
			/// 項目文字列リストのフィールドを表します。
			/// </summary>
			public List<string> Items;

			/// <summary>
			/// 使用済み項目のインデックス番号リストのフィールドを表します。
			/// </summary>
			private Int32Collection usedIndex;

			#endregion


			#region コンストラクタ

			/// <summary>
			/// ItemManagerオブジェクトを構築します。
			/// </summary>
			public ItemManager()
			{
				Items = new List<string>();
				// Used items are kept as indexes into Items, found with IndexOf, so if a string
				// appears twice in Items only its first index is ever marked used.
				usedIndex = new Int32Collection();
			}

			#endregion


			#region メソッド

			/// <summary>
			/// 使用されていない値リストと、設定値が未使用項目になかった場合は
			/// 設定値を付加した値リストを返します。
			/// </summary>
			/// <param name="addValue">
			/// 追加対象値が格納された文字列です。
			/// </param>
			/// <returns>項目文字列一覧が返ります。</returns>
			public string[] GetRange(string addValue)
			{
				// Builds one combo cell's choices in Items order: every unused item, plus the
				// cell's own value even if it is used. Example: Items [Status, Author, Date], used
				// {0,1}, addValue "Author": Status is skipped, Author is kept because it equals
				// addValue, Date is unused, so the result is [Author, Date].
				List<string> range = new List<string>();

				int n = Items.Count;
				for (int i = 0; i < n; ++i) {
					if (!usedIndex.Contains(i) ||
						Items[i] == addValue) {

						range.Add(Items[i]);
					}
				}

				// A value that is not in Items, such as the "なし(空)" placeholder, is appended last
				// so the cell's current value stays selectable; null or empty values are never
				// added.
				if (!String.IsNullOrEmpty(addValue) &&
					!range.Contains(addValue)) {

					range.Add(addValue);
				}

				string[] result = range.ToArray();

				return result;
			}

			/// <summary>
			/// 未使用の既定値を返します。
			/// </summary>
			/// <returns>項目文字列が返ります。</returns>
			public string GetDefaultItem()
			{
				// Returns the first unused item in Items order, so the order used in the
				// constructor sets the preference; when every item is taken the placeholder is
				// returned, and the placeholder is never marked used.
				int n = Items.Count;
				for (int i = 0; i < n; ++i) {
					if (!usedIndex.Contains(i)) {

						string item = Items[i];

						return item;
					}
				}

				return "なし(空)";
			}

			/// <summary>
			/// 使用された値を記帳します。
			/// </summary>
			/// <param name="item">
			/// 値が格納された文字列です。
			/// </param>
			public void AddUsedItem(string item)
			{
				// Strings not found in Items, including the placeholder, are ignored, and an index
				// already recorded is not added again.
				int i = Items.IndexOf(item);
				if (i >= 0) {
					if (!usedIndex.Contains(i)) {
						usedIndex.Add(i);
					}
				}
			}

			/// <summary>
			/// 使用された値を再記帳します。
			/// </summary>
			/// <param name="values">
			/// 値リストが格納された文字列リストです。
			/// </param>
			public void ResetUsedItem(List<string> values)
			{
				// Rebuilds the set from scratch, so items of rows that were removed or changed
				// become free again.
				usedIndex.Clear();

				foreach (string item in values) {
					if (item != "なし(空)") {
						AddUsedItem(item);
					}
				}
			}

			#endregion
		}

		#endregion



		#region フィールド (ウィンドウデザイン)

		/// <summary>
		/// Excel項目・位置一覧テーブルのフィールドを表します。
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridViewTable;

		/// <summary>
		/// 行を下げる移動ボタンのフィールドを表します。
		/// </summary>
		private FlatButton flatButtonDown;

		/// <summary>
		/// 行を上げる移動ボタンのフィールドを表します。
		/// </summary>
		private FlatButton flatButtonUp;

		/// <summary>
		/// 行を挿入ボタンのフィールドを表します。
		/// </summary>
		private FlatButton flatButtonInsert;

		/// <summary>
		/// 行を削除ボタンのフィールドを表します。
		/// </summary>
		private FlatButton flatButtonDelete;

		/// <summary>
		/// 記入数欄のフィールドを表します。
		/// </summary>
		private ValueBox valueBoxCount;

		/// <summary>
		/// 記入方向欄のフィールドを表します。
		/// </summary>
		private ValueBox valueBoxDir;

		/// <summary>
		/// 変換テーブルを設定ボタンのフィールドを表します。
		/// </summary>
		private FlatButton flatButtonMapping;

		/// <summary>
		/// OK ボタンのフィールドを表します。
		/// </summary>
		private Button buttonOK;

		/// <summary>
		/// Cancel ボタンのフィールドを表します。
		/// </summary>
		private Button buttonCancel;

		/// <summary>
		/// Excel項目欄のフィールドを表します。
		/// </summary>
		private DataGridViewTextBoxColumn ColumnName;

		/// <summary>
		/// Excel位置欄のフィールドを表します。
		/// </summary>
		private DataGridViewComboBoxColumn ColumnItem;

		/// <summary>
		/// 必要なデザイナ変数のフィールドを表します。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion



		#region フィールド

		/// <summary>
		/// Excelシート番号を格納するフィールドを表します。
		/// </summary>
		public int SheetIndex;

		/// <summary>
		/// マーキングコメント構成項目を格納するフィールドを表します。
		/// </summary>
		public DataLinkMarkerComments MarkerComments;


		/// <summary>
		/// ダイアログ開始時点でのEXCELセル開始位置の列名が
		/// 格納されたフィールドを表します。
		/// </summary>
		private string beginExcelColName;

		/// <summary>
		/// ダイアログ開始時点でのEXCELセル開始位置の行番号が
		/// 格納されたフィールドを表します。
		/// </summary>
		private int beginExcelRowNum;


		/// <summary>
		/// 項目値管理クラスのフィールドを表します。
		/// </summary>
		private ItemManager itemManager;

		/// <summary>
		/// 行移動用のExcel列名リストのフィールドを表します。
		/// </summary>
		private List<string> excelColNames;

		/// <summary>
		/// 値変換マッピング管理リストのフィールドを表します。
		/// </summary>
		private List<DataLinkValueMapping> mappingList;

		#endregion



		#region コンストラクタ

		/// <summary>
		/// DataLinkDefineMarkerCommentDialogオブジェクトを構築します。
		/// </summary>
		public DataLinkDefineMarkerCommentDialog()
		{
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			// This must come after InitializeComponent, which sets the border style to None.
			this.FormBorderStyle = FormBorderStyle.FixedDialog;

			// --------

			this.itemManager = new ItemManager();

			// The order of these additions is the order in which GetDefaultItem hands out
			// defaults; the display strings come from the same value list that Initialize and
			// OnFormClosing use to convert between enum names and shown text.
			ValueList list = Application.ValueLists["DataLinkMarkerCommentItems"];

			this.itemManager.Items.Add(list.get_ValueOfName("Status"));
			this.itemManager.Items.Add(list.get_ValueOfName("Author"));
			this.itemManager.Items.Add(list.get_ValueOfName("Date"));
			this.itemManager.Items.Add(list.get_ValueOfName("Comment"));
			this.itemManager.Items.Add(list.get_ValueOfName("Guid"));
			this.itemManager.Items.Add(list.get_ValueOfName("Void"));

			// 既定の値変換テーブルで初期化
			this.mappingList =
				DataLinkDefineMarkerCommentMappingDialog.CreateDefaultMapping();
		}

		#endregion



		#region プロパティ

		/// <summary>
		/// 方向ボックスが横方向 (-) であるかの指定値を取得または
		/// 設定します。
		/// </summary>
		private
		bool HorizontalDir
		{
			// Index 0 means vertical (rows show column letters) and any other index means
			// horizontal (rows show row numbers); the setter writes only 0 or 1.
			get {
				int n = (valueBoxDir.SelectedIndex == 0 ? 0 : 1);
				return n != 0;
			}
			set {
				int n = (!value ? 0 : 1);
				valueBoxDir.SelectedIndex = n;
			}
		}

		#endregion



		#region イベント

		/// <summary>
		/// 行指定Excel値の連番を参照する要求時に発生するイベントを提供します。
		/// </summary>
		public event ExcelCountHandler ExcelCountRequest;


		/// <summary>
		/// 値変換テーブルを設定ボタンが押されたときに発生するイベントを
		/// 提供します。
		/// </summary>
		public event EventHandler MappingButtonClicked;

		#endregion



		#region メソッド

		/// <summary>
		/// 指定セルをExcel A1形式に変更して保持します。
		/// </summary>
		/// <param name="cellName">
		/// 変更するセル名です。
		/// </param>
		public
		void SetBeginExcelCellByA1Format(string cellName)
		{
			int a1Row;
			string a1Col;

			// Example: " b12 " is stored as column "B" and row 12, and "C0" as "C" and row 1
			// because of the clamp in TryParseCellName.
			if (TryParseCellName(cellName,
				out a1Col, out a1Row)) {
				
				beginExcelColName = a1Col;
				beginExcelRowNum = a1Row;
			}
			else {
				// Empty or unparsable input falls back to cell A1.
				beginExcelColName = "A";
				beginExcelRowNum = 1;
			}
		}
		

		/// <summary>
		/// 値変換マッピング管理リストを取得します。
		/// </summary>
		/// <returns>List&lt;DataLinkValueMapping&gt;型の値が返ります。</returns>
		public
		List<DataLinkValueMapping> GetValueMappingList()
		{
			// Returns the dialog's own list object, so changes a caller makes to it change the
			// dialog's state.
			return this.mappingList;
		}

		/// <summary>
		/// 値変換マッピング管理リストを設定します。
		/// </summary>
		/// <param name="list">設定値が格納された値変換マッピング管理リストです。</param>
		public
		void SetValueMappingList(List<DataLinkValueMapping> list)
		{
			// A null argument leaves the current list as it is; otherwise the result of each
			// entry's Clone() is stored instead of the caller's object.
			if (list != null) {
				this.mappingList.Clear();

				foreach (DataLinkValueMapping mapping in list) {

					this.mappingList.Add(mapping.Clone());
				}
			}
		}

		#endregion



		#region メソッド (内部処理)

		#region 初期化処理

		/// <summary>
		/// ダイアログを初期化します。
		/// </summary>
		void
		Initialize()
		{
			// The direction is set first because it chooses the AddRow overload below and decides
			// what RenumberExcelColumnName writes.
			this.HorizontalDir =
				(MarkerComments != null ? MarkerComments.IsDirLeftRight : false);

			{
				ValueList list = Application.ValueLists["DataLinkMarkerCommentItems"];

				// テーブル初期化
				if (MarkerComments != null &&
					MarkerComments.ItemList != null &&
					MarkerComments.ItemList.Count > 0) {
					// データ指定がある場合

					foreach (DataLinkMarkerComments.Item item in
						MarkerComments.ItemList) {

						// Enum names that have no display string are skipped. A null literal binds
						// to the string overload of AddRow, so the position stays blank until
						// RenumberExcelColumnName fills every row.
						string itemName = list.get_ValueOfName(item.ToString());
						if (itemName != null) {

							AddRow(null, itemName);
						}
					}

					// 連番列の値を再割当
					RenumberExcelColumnName();

				}
				else {
					// データ指定がない場合

					string valueTitle = list.get_ValueOfName("Comment");

					// With no stored items a single Comment row is added, and its position is
					// taken straight from the start cell, so no ExcelCountRequest is raised here.
					if (this.HorizontalDir) {
						// 横（-）

						int rowNum = beginExcelRowNum;
						AddRow(rowNum, valueTitle);

					}
					else {
						// 縦（｜）

						string excelColName = beginExcelColName;
						AddRow(excelColName, valueTitle);
					}
				}
			}

			{
				// A stored OutputCount below 1, or no stored data at all, is shown as 1.
				this.valueBoxCount.ValueInteger = (MarkerComments != null ?
					Math.Max(MarkerComments.OutputCount, 1) : 1);

				// Delete needs at least two rows and a selection, so these buttons can never empty
				// the grid.
				this.flatButtonDelete.Enabled =
					(this.dataGridViewTable.Rows.Count >= 2 &&
					this.dataGridViewTable.SelectedRows.Count > 0 ? true : false);
			}
		}


		/// <summary>
		/// 声明による行指定値のセット代入
		/// </summary>
		/// <param name="excelRowNum">行番号値</param>
		/// <param name="itemName">項目名</param>
		/// <returns>行Indexが返ります</returns>
		private
		int AddRow(int excelRowNum, string itemName)
		{
			// The row is added empty and then filled; a row number below 1 leaves the position
			// cell blank.
			int index = this.dataGridViewTable.Rows.Add();
			DataGridViewRow row = this.dataGridViewTable.Rows[index];

			InitializeRow(row, excelRowNum, itemName);

			return index;
		}

		/// <summary>
		/// 宣言による列指定値のセット代入
		/// </summary>
		/// <param name="excelColName">列指定値</param>
		/// <param name="itemName">項目名</param>
		/// <returns>行Indexが返ります</returns>
		private
		int AddRow(string excelColName, string itemName)
		{
			int index = this.dataGridViewTable.Rows.Add();
			DataGridViewRow row = this.dataGridViewTable.Rows[index];

			InitializeRow(row, excelColName, itemName);

			return index;
		}


		/// <summary>
		/// 対象範囲へ行挿入を行う
		/// </summary>
		/// <param name="rowIndex">行Index</param>
		private
		void InsertRow(int rowIndex)
		{
			// The new row gets no item, so InitializeRow gives it the first free item or the
			// placeholder; all positions are then renumbered because the rows below have shifted.
			this.dataGridViewTable.Rows.Insert(rowIndex, 1);

			DataGridViewRow row = this.dataGridViewTable.Rows[rowIndex];

			InitializeRow(row, null, null);

			RenumberExcelColumnName();
		}
		
		
		/// <summary>
		/// 行描画イニシャライズ
		/// </summary>
		/// <param name="row">ロー</param>
		/// <param name="defaultValue">デフォルト値</param>
		private
		void InitializeRow(DataGridViewRow row,
			string defaultValue)
		{
			// At this point the combo cell gets only its chosen value as an item, so its value is
			// one of its items; the full choice list is built later in
			// DataGridViewTable_CellBeginEdit.
			DataGridViewComboBoxCell cellItem =
				(DataGridViewComboBoxCell) row.Cells["ColumnItem"];

			if (String.IsNullOrEmpty(defaultValue)) {
				defaultValue = this.itemManager.GetDefaultItem();
			}
			
			if (!String.IsNullOrEmpty(defaultValue)) {
				cellItem.Items.Add(defaultValue);
				cellItem.Value = defaultValue;

				if (defaultValue != "なし(空)") {
					this.itemManager.AddUsedItem(defaultValue);
				}
			}
		}

		/// <summary>
		/// 行指定行描画イニシャライズ
		/// </summary>
		/// <param name="row">ロー</param>
		/// <param name="rowNum">行指定レイ値</param>
		/// <param name="defaultValue">デフォルト値</param>
		private
		void InitializeRow(DataGridViewRow row, int rowNum,
			string defaultValue)
		{
			DataGridViewTextBoxCell cell =
				(DataGridViewTextBoxCell) row.Cells["ColumnName"];

			// Values below 1 leave the cell's existing content unchanged.
			if (rowNum >= 1) {
				cell.Value = rowNum.ToString();
			}
			
			InitializeRow(row, defaultValue);
		}

		/// <summary>
		/// 列指定行描画イニシャライズ
		/// </summary>
		/// <param name="row">ロー</param>
		/// <param name="excelColName">エクセル列名</param>
		/// <param name="defaultValue">デフォルト値</param>
		private
		void InitializeRow(DataGridViewRow row, string excelColName,
			string defaultValue)
		{
			DataGridViewTextBoxCell cell =
				(DataGridViewTextBoxCell) row.Cells["ColumnName"];

			// A null or empty column name leaves the cell unchanged, which is how AddRow(null,
			// ...) and InsertRow produce a blank position.
			if (!String.IsNullOrEmpty(excelColName)) {
				cell.Value = excelColName;
			}
			
			InitializeRow(row, defaultValue);
		}


		/// <summary>
		/// Excel列名を分析して （"行の場合は数値" , "列の場合はA1列名"）を返す
		/// </summary>
		/// <param name="cellName">一致条件</param>
		[return: System.Runtime.InteropServices.MarshalAs(
			 System.Runtime.InteropServices.UnmanagedType.U1)]
		private
		bool TryParseCellName(string cellName, out string colName, out int rowNum)
		{
			// Accepts letters followed by digits after trimming, in either case. Example: "ab07"
			// gives "AB" and 7, "A0" gives row 1, while "7A" or "A1:B2" fail with null and 0.
			if (String.IsNullOrEmpty(cellName)) {
				
				colName = null;
				rowNum = 0;
				
				return false;
			}

			string pattern = "^([a-zA-Z]+)([0-9]+)$";

			Match ma = Regex.Match(cellName.Trim(), pattern);
			if (ma.Success) {
				
				colName = ma.Groups[1].Value.ToUpper();

				{
					int rv = int.Parse(ma.Groups[2].Value);
					rowNum = (rv < 1 ? 1 : rv);
				}
				
				return true;
			}

			colName = null;
			rowNum = 0;
			
			return false;
		}


		/// <summary>
		/// Excel列名（連番・"セルの列名やセルが行の場合は数値"）を再割当
		/// </summary>
		private
		void RenumberExcelColumnName()
		{
			// One arg object serves all rows: after each row it goes to ExcelCountRequest, and the
			// next row parses whatever CellName it then holds. After a handler sets Error, no more
			// requests are raised and later rows repeat the last name; with no subscribers every
			// row gets the start position.
			ExcelCountEventArg arg = new ExcelCountEventArg();

			arg.SheetIndex = this.SheetIndex;
			// Example: a start cell of B3 gives "B" in vertical mode and "3" in horizontal mode
			// for the first row. If the start cell was never set, the name is "0", which does not
			// parse, so rows get an empty string.
			arg.CellName = this.beginExcelColName + this.beginExcelRowNum;
			arg.IsRowDir = this.HorizontalDir;
			arg.Error = false;

			foreach (DataGridViewRow row in this.dataGridViewTable.Rows) {
				string rv = "";

				string colValue = null;
				int rowValue = 0;

				if (TryParseCellName(arg.CellName,
					out colValue, out rowValue)) {

					if (this.HorizontalDir) {
						rv = rowValue.ToString();

					}
					else {
						rv = colValue;
					}
				}

				// An unparsable CellName writes an empty string, which keeps the cell non-null for
				// DataGridViewTable_RowsMoveInsert.
				row.Cells["ColumnName"].Value = rv;

				// 次 Excel列番号
				if (!arg.Error) {
					OnExcelCountRequest(this, arg);
				}
			}
		}


		/// <summary>
		/// 項目値一覧を返します。
		/// </summary>
		/// <param name="colName">対象列名</param>
		/// <returns>文字列リストが返ります。</returns>
		private
		List<string> CollectCellValues(string colName)
		{
			// Rows whose cell value is null are skipped, and an unknown column name gives an empty
			// list.
			List<string> list = new List<string>();

			if (this.dataGridViewTable.Columns.Contains(colName)) {

				foreach (DataGridViewRow row in this.dataGridViewTable.Rows) {

					object obj = row.Cells[colName].Value;

					if (obj != null) {
						string value = obj.ToString();
						list.Add(value);
					}
				}
			}

			return list;
		}

		#endregion


		#region 行移動（並べ替え）処理

		/// <summary>
		/// 行移動が発生した際に影響した行範囲を算出します。
		/// </summary>
		/// <param name="e">MoveInsertイベント引数オブジェクトを表します。</param>
		/// <returns>範囲値がTupleで返ります。</returns>
		private
		Tuple<int, int> GetDirtyRangeByRowMove(
			DataGridViewRowsMoveInsertEventArgs e)
		{
			// The dirty span runs from the smallest to the largest of the target index and the
			// moved indexes. Example: moving row 4 to target 1 gives (1, 4). The end is clamped
			// because a drop after the last row can give a target equal to Rows.Count.
			int a, z;

			a = e.TargetRowIndex;
			z = e.TargetRowIndex;

			for (int i = 0; i < e.RowIndexes.Length; ++i) {
				int rowIndex = e.RowIndexes[i];
				a = Math.Min(a, rowIndex);
				z = Math.Max(z, rowIndex);
			}

			z = Math.Min(z, this.dataGridViewTable.Rows.Count - 1);

			Tuple<int, int> tuple = Tuple.Create(a, z);

			return tuple;
		}

		#endregion


		#region 行選択処理

		/// <summary>
		/// 選択状態の行のインデックス値一覧を返します。
		/// </summary>
		/// <returns>整数リストが返ります。</returns>
		private
		List<int> GetSelectedRowIndex()
		{
			List<int> list = new List<int>();

			foreach (DataGridViewRow row in
				this.dataGridViewTable.SelectedRows) {
				
				list.Add(row.Index);
			}

			// Sorted ascending, whatever order the rows were selected in; both buttons depend on
			// this order.
			list.Sort();

			return list;
		}

		#endregion
		
		
		#region イベントハンドラ

		/// <summary>
		/// 窓が開いた時点で初期化を行います。
		/// </summary>
		/// <param name="e">EventArgsオブジェクトを表します。</param>
		protected
		override
		void OnShown(EventArgs e)
		{
			base.OnShown(e);
			
			// Runs at show time so that fields and event subscriptions set after construction are
			// already in place.
			Initialize();
		}
		
		
		/// <summary>
		/// 窓が閉じる時処理を行います。
		/// </summary>
		/// <param name="e">FormClosingイベント引数オブジェクトです。</param>
		protected
		override
		void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			
			// Only a Cancel result skips validation and result building; every other result is
			// checked.
			if (this.DialogResult != DialogResult.Cancel) {
				

				// テーブル行数チェック
				if (this.dataGridViewTable.Rows.Count == 0) {
					string text;
					
					if (this.HorizontalDir) {
						text = "行を指定してください。";
					}
					else {
						text = "列を指定してください。";
					}
					
					Application.MessageBox.ShowError(
						text,
						this.Text);
					
					// Setting Cancel keeps the dialog open and leaves MarkerComments unchanged.
					e.Cancel = true;
					
					return;
				}
				
				
				
				DataLinkMarkerComments markerItems = new DataLinkMarkerComments();
				markerItems.ItemList = new List<DataLinkMarkerComments.Item>();
				
				{
					ValueList list =
						Application.ValueLists["DataLinkMarkerCommentItems"];

					foreach (DataGridViewRow row in
						this.dataGridViewTable.Rows) {

						// The shown text is converted back to an enum name through the value list.
						// If that fails, TryParse leaves the default 0, and that value is still
						// added to the list.
						string itemName = row.Cells["ColumnItem"].Value.ToString();

						DataLinkMarkerComments.Item item = 0;
						Enum.TryParse<DataLinkMarkerComments.Item>(
							list.get_NameOfValue(itemName), out item);

						markerItems.ItemList.Add(item);
					}
				}
				
				// The count must parse as an unsigned integer of at least 1. "0", "-3" or "abc"
				// show an error and cancel the close, and MarkerComments is replaced only on
				// success.
				string numText = this.valueBoxCount.Value.ToString().Trim();
				
				uint num = 1;
				if (!String.IsNullOrEmpty(numText) &&
					 UInt32.TryParse(numText, out num) && num >= 1
				)
				{
				
					markerItems.OutputCount = (int) num;
					
					markerItems.IsDirLeftRight = this.HorizontalDir;

					this.MarkerComments = markerItems;
					
				} else {
					Application.MessageBox.ShowError(
						"1以上の数を指定してください。",
						this.Text);
					
					e.Cancel = true;
				}
				
			}
		}

		/// <summary>
		/// 一覧セルが編集される前に発生します。
		/// </summary>
		/// <param name="sender">
		/// イベントの発信元であるDataGridViewオブジェクトです。
		/// </param>
		/// <param name="e">DataGridViewCellCancelオブジェクトです。</param>
		private
		void DataGridViewTable_CellBeginEdit(object sender,
			DataGridViewCellCancelEventArgs e)
		{
			// Header cells have an index of -1 and are ignored. The used set is rebuilt from all
			// rows before the choices are set, so a dropdown never offers an item that another row
			// already holds.
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0) {

				DataGridViewComboBoxCell cell =
					this.dataGridViewTable[e.ColumnIndex, e.RowIndex] as
					DataGridViewComboBoxCell;

				if (cell != null) {
					
					this.itemManager.ResetUsedItem(
						CollectCellValues("ColumnItem"));

					string[] range =
						this.itemManager.GetRange(cell.Value.ToString());

					cell.Items.Clear();
					cell.Items.AddRange(range);

				}
			}
		}

		/// <summary>
		/// 現在のDataGridViewCellがダーティーの状態になったときに
		/// 発生します。
		/// </summary>
		/// <param name="sender">
		/// イベントの発信元であるDataGridViewオブジェクトです。
		/// </param>
		/// <param name="e">EventArgsオブジェクトを表します。</param>
		private
		void DataGridViewTable_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			if (!this.dataGridViewTable.IsCurrentCellDirty) {
				return;
			}
			
			// The edit is committed as soon as it becomes dirty, so a combo choice reaches the
			// cell value, and the used-item set, without waiting for the cell to lose focus.
			this.dataGridViewTable.CommitEdit(DataGridViewDataErrorContexts.Commit);
			
			if (this.dataGridViewTable.CurrentCell is
				DataGridViewComboBoxCell) {
				
				this.itemManager.ResetUsedItem(
					CollectCellValues("ColumnItem"));

			}
		}

		/// <summary>
		///選択範囲が変更された場合に発生
		/// </summary>
		private
		void DataGridViewTable_SelectionChanged(object sender, EventArgs e)
		{
			int rowCount = this.dataGridViewTable.SelectedRows.Count;

			// Insert works on the first selected row, so it is enabled only when at most one row
			// is selected.
			this.flatButtonInsert.Enabled = (rowCount <= 1 ? true : false);
			
			// 選択一行以上で使用可能です。
			this.flatButtonDelete.Enabled =
				(this.dataGridViewTable.Rows.Count >= 2 && rowCount > 0 ?
				true : false);
		}

		/// <summary>
		/// 行が削除された際に発生
		/// </summary>
		private
		void DataGridViewTable_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			// Keeps the rule from Initialize that the last remaining row cannot be deleted.
			if (this.dataGridViewTable.Rows.Count == 1) {
				
				this.flatButtonDelete.Enabled = false;
			}
		}
		
		
		// *** 行移動処理

		/// <summary>
		/// DataGridView行の範囲を挿入ドラッグ＆ドロップが発生する
		/// 直前に発生します。
		/// </summary>
		/// <param name="sender">イベントの発信元であるDataGridViewオブジェクトです。</param>
		/// <param name="e">DataGridViewオブジェクトを表します。</param>
		private
		void DataGridViewTable_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			// Saves the position texts of the affected span before the move, so the same positions
			// can be written back in grid order afterwards while the items travel with the moved
			// rows.
			Tuple<int, int> t = GetDirtyRangeByRowMove(e);
			
			int beginRowIndex = t.Item1;
			int endRowIndex = t.Item2;

			// ドラッグ＆ドロップて変更された列名を記録しておきます。
			this.excelColNames = new List<string>();
			for (int i = beginRowIndex; i <= endRowIndex; ++i) {
				this.excelColNames.Add(
					this.dataGridViewTable["ColumnName", i].Value.ToString());
			}
		}

		/// <summary>
		/// DataGridView行の範囲を挿入ドラッグ＆ドロップが発生した後に
		/// 発生します。
		/// </summary>
		/// <param name="sender">
		/// イベントの発信元であるDataGridViewオブジェクトです。
		/// </param>
		/// <param name="e">DataGridViewオブジェクトを表します。</param>
		private
		void DataGridViewTable_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			if (this.excelColNames != null) {
				Tuple<int, int> t = GetDirtyRangeByRowMove(e);

				int beginRowIndex = t.Item1;
				int endRowIndex = t.Item2;

				// 移動を行った後に新たな列名へ入れ替えます。
				int colCount = this.excelColNames.Count;

				// j starts at -beginRowIndex, so j + i is the offset into the saved list. Example:
				// for span (1, 4), rows 1 to 4 get saved entries 0 to 3; the loop also stops if
				// the list is shorter.
				for (int i = beginRowIndex, j = -beginRowIndex;
					j + i < colCount && i <= endRowIndex; ++i) {

					this.dataGridViewTable["ColumnName", i].Value =
						this.excelColNames[j + i];
				}

				// Cleared so that an Inserted event with no Insert before it does nothing.
				this.excelColNames = null;
			}
		}

		/// <summary>
		/// 一覧のデータエラーが発生した際に発生します。
		/// </summary>
		/// <param name="sender">
		/// イベントの発信元であるDataGridViewオブジェクトです。
		/// </param>
		/// <param name="e">DataGridViewDataErrorEventArgsオブジェクトを表します。</param>
		private
		void DataGridViewTable_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Having this handler attached keeps the grid from showing its default data-error
			// dialog.
			e.Cancel = false;
		}


		/// <summary>
		/// 挿入ボタンが押されたときに処理します。
		/// </summary>
		/// <param name="sender">イベントの発信元であるオブジェクトです。</param>
		/// <param name="e">EventArgsオブジェクトを表します。</param>
		private
		void FlatButtonInsert_ButtonClick(object sender, EventArgs e)
		{
			// The new row goes in at the first selected row and pushes it down, or is appended
			// when nothing is selected; nothing happens when the grid is empty.
			List<int> selectedList = GetSelectedRowIndex();

			if (this.dataGridViewTable.Rows.Count > 0) {
				// 行数存在した場合	

				int rowIndex;
				
				if (selectedList.Count > 0) {
					rowIndex = selectedList[0];
				}
				else {
					rowIndex = this.dataGridViewTable.Rows.Count;
				}
					
				InsertRow(rowIndex);
				
				if (rowIndex >= 0) {
					this.dataGridViewTable.ClearSelection();
					this.dataGridViewTable.Rows[rowIndex].Selected = true;
				}
			}
		}

		/// <summary>
		/// 行削除ボタンが押されたときに処理します。
		/// </summary>
		/// <param name="sender">
		/// イベントの発信元であるオブジェクトです。
		/// </param>
		/// <param name="e">EventArgsオブジェクトを表します。</param>
		private
		void FlatButtonDelete_ButtonClick(object sender, EventArgs e)
		{
			List<int> selectedList = GetSelectedRowIndex();
			// Removing the highest index first keeps the remaining indexes valid while rows are
			// deleted.
			selectedList.Reverse();
			
			int rowIndex;

			bool isPartial = (selectedList.Count != this.dataGridViewTable.Rows.Count ?
				true : false);

			// * 削除
			foreach (int rowIdx in selectedList) {
				// When every row is selected, row 0 is kept. Example: with 3 rows all selected,
				// the reversed list [2, 1, 0] removes rows 2 and 1 only.
				if (isPartial || rowIdx >= 1) {
					this.dataGridViewTable.Rows.RemoveAt(rowIdx);
				}
			}

			// Frees the items of the deleted rows, then closes the gaps in the positions.
			this.itemManager.ResetUsedItem(
				CollectCellValues("ColumnItem"));

			RenumberExcelColumnName();
			
			if (selectedList.Count > 0) {
				// * 次の選択行へ
				
				rowIndex = selectedList[selectedList.Count - 1];
				
				int rowCount = this.dataGridViewTable.Rows.Count;
			
				if (rowCount > 0) {
					if (rowIndex >= rowCount) {
						rowIndex = rowCount - 1;
					}
				
					this.dataGridViewTable.Rows[rowIndex].Selected = true;
				}
			}
		}

		/// <summary>
		/// 記入方向ボックスの値が変更された際に発生
		/// </summary>
		/// <param name="sender">
		/// イベントの発信元であるオブジェクトです。
		/// </param>
		/// <param name="e">EventArgsオブジェクトを表します。</param>
		private
		void ValueBoxDir_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The header switches between row and column wording, and every position is recomputed
			// because the kind of value it holds has changed.
			if (this.HorizontalDir) {
				this.dataGridViewTable.Columns["ColumnName"].HeaderText =
					"行";// @Label=行
				
			} else {
				this.dataGridViewTable.Columns["ColumnName"].HeaderText =
					"列";// @Label=列
			}
			
			RenumberExcelColumnName();
		}


		/// <summary>
		/// 変換テーブルを設定ボタンが押されたときに処理します。
		/// </summary>
		/// <param name="sender">イベントの発信元であるオブジェクトです。</param>
		/// <param name="e">EventArgsオブジェクトを表します。</param>
		private
		void FlatButtonMapping_ButtonClick(object sender, EventArgs e)
		{
			// The dialog does not edit the mapping itself; subscribers handle it through
			// GetValueMappingList and SetValueMappingList.
			OnMappingButtonClicked(this, e);
		}

		#endregion


		#region イベントレイズ

		/// <summary>
		/// 行指定Excel値の連番を参照する要求時に発生するイベントを
		/// 提供します。
		/// </summary>
		/// <param name="sender">イベントの発信元です。</param>
		/// <param name="arg">ExcelCountEventArg引数オブジェクトを表します。</param>
		protected
		internal
		void OnExcelCountRequest(object sender, ExcelCountEventArg arg)
		{
			// With no subscribers nothing happens and the arg is left unchanged, so
			// RenumberExcelColumnName gives every row the same position.
			if (this.ExcelCountRequest != null) {

				this.ExcelCountRequest(sender, arg);

			}
		}


		/// <summary>
		/// 値変換テーブルを設定ボタンが押されたときに発生するイベントを
		/// 提供します。
		/// </summary>
		/// <param name="sender">イベントの発信元です。</param>
		/// <param name="arg">EventArgsオブジェクトを表します。</param>
		protected
		internal
		void OnMappingButtonClicked(object sender, EventArgs arg)
		{
			// With no subscribers the mapping button has no effect.
			if (this.MappingButtonClicked != null) {

				this.MappingButtonClicked(sender, arg);

			}
		}
		
		#endregion



		#region ウィンドウデザイン

		/// <summary>
		/// デザイナーサポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(
				typeof(DataLinkDefineMarkerCommentDialog));

			this.dataGridViewTable = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnItem = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.flatButtonDown = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonUp = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonInsert = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonDelete = new ValleLia.Forms.Controls.FlatButton();
			this.valueBoxCount = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDir = new ValleLia.Forms.Controls.ValueBox();
			this.flatButtonMapping = new ValleLia.Forms.Controls.FlatButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewTable)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridViewTable
			// 
			this.dataGridViewTable.AllowDrop = true;
			this.dataGridViewTable.AllowUserToAddRows = false;
			this.dataGridViewTable.AllowUserToDeleteRows = false;
			this.dataGridViewTable.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridViewTable, "dataGridViewTable");
			this.dataGridViewTable.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.ColumnName,
			this.ColumnItem});
			this.dataGridViewTable.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridViewTable.Name = "dataGridViewTable";
			this.dataGridViewTable.RowHeadersVisible = false;
			this.dataGridViewTable.RowsDownButton = this.flatButtonDown;
			this.dataGridViewTable.RowsUpButton = this.flatButtonUp;
			this.dataGridViewTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewTable.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridViewTable_RowsMoveInserted);
			this.dataGridViewTable.RowsMoveInsert += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridViewTable_RowsMoveInsert);
			this.dataGridViewTable.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridViewTable_CellBeginEdit);
			this.dataGridViewTable.CurrentCellDirtyStateChanged += new System.EventHandler(this.DataGridViewTable_CurrentCellDirtyStateChanged);
			this.dataGridViewTable.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.DataGridViewTable_DataError);
			this.dataGridViewTable.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.DataGridViewTable_RowsRemoved);
			this.dataGridViewTable.SelectionChanged += new System.EventHandler(this.DataGridViewTable_SelectionChanged);
			// 
			// ColumnName
			// 
			this.ColumnName.FillWeight = 40F;
			resources.ApplyResources(this.ColumnName, "ColumnName");
			this.ColumnName.Name = "ColumnName";
			this.ColumnName.ReadOnly = true;
			this.ColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnItem
			// 
			this.ColumnItem.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnItem.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
			this.ColumnItem.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			resources.ApplyResources(this.ColumnItem, "ColumnItem");
			this.ColumnItem.Name = "ColumnItem";
			this.ColumnItem.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// flatButtonDown
			// 
			resources.ApplyResources(this.flatButtonDown, "flatButtonDown");
			this.flatButtonDown.ButtonImageKey = "ArrowDown";
			this.flatButtonDown.FlatStyle = false;
			this.flatButtonDown.Name = "flatButtonDown";
			this.flatButtonDown.ShowImage = true;
			this.flatButtonDown.ShowText = false;
			this.flatButtonDown.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BottomRight;
			this.flatButtonDown.TextSingleLine = true;
			// 
			// flatButtonUp
			// 
			resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
			this.flatButtonUp.ButtonImageKey = "ArrowUp";
			this.flatButtonUp.FlatStyle = false;
			this.flatButtonUp.Name = "flatButtonUp";
			this.flatButtonUp.ShowImage = true;
			this.flatButtonUp.ShowText = false;
			this.flatButtonUp.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BottomRight;
			this.flatButtonUp.TextSingleLine = true;
			// 
			// flatButtonInsert
			// 
			resources.ApplyResources(this.flatButtonInsert, "flatButtonInsert");
			this.flatButtonInsert.FlatStyle = false;
			this.flatButtonInsert.Name = "flatButtonInsert";
			this.flatButtonInsert.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BottomRight;
			this.flatButtonInsert.TextSingleLine = true;
			this.flatButtonInsert.ButtonClick += new System.EventHandler(this.FlatButtonInsert_ButtonClick);
			// 
			// flatButtonDelete
			// 
			resources.ApplyResources(this.flatButtonDelete, "flatButtonDelete");
			this.flatButtonDelete.FlatStyle = false;
			this.flatButtonDelete.Name = "flatButtonDelete";
			this.flatButtonDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BottomRight;
			this.flatButtonDelete.TextSingleLine = true;
			this.flatButtonDelete.ButtonClick += new System.EventHandler(this.FlatButtonDelete_ButtonClick);
			// 
			// valueBoxCount
			// 
			resources.ApplyResources(this.valueBoxCount, "valueBoxCount");
			this.valueBoxCount.Name = "valueBoxCount";
			this.valueBoxCount.TitleAlwaysEnabled = true;
			this.valueBoxCount.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// valueBoxDir
			// 
			resources.ApplyResources(this.valueBoxDir, "valueBoxDir");
			this.valueBoxDir.Items.Add(resources.GetString("valueBoxDir.Items"));
			this.valueBoxDir.Items.Add(resources.GetString("valueBoxDir.Items1"));
			this.valueBoxDir.Name = "valueBoxDir";
			this.valueBoxDir.SelectedIndex = 0;
			this.valueBoxDir.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueBoxDir.TitleAlwaysEnabled = true;
			this.valueBoxDir.SelectedIndexChanged += new System.EventHandler(this.ValueBoxDir_SelectedIndexChanged);
			// 
			// flatButtonMapping
			// 
			resources.ApplyResources(this.flatButtonMapping, "flatButtonMapping");
			this.flatButtonMapping.FlatStyle = false;
			this.flatButtonMapping.Name = "flatButtonMapping";
			this.flatButtonMapping.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BottomRight;
			this.flatButtonMapping.TextSingleLine = true;
			this.flatButtonMapping.ButtonClick += new System.EventHandler(this.FlatButtonMapping_ButtonClick);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// DataLinkDefineMarkerCommentDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.flatButtonMapping);
			this.Controls.Add(this.valueBoxDir);
			this.Controls.Add(this.valueBoxCount);
			this.Controls.Add(this.flatButtonDown);
			this.Controls.Add(this.flatButtonUp);
			this.Controls.Add(this.flatButtonDelete);
			this.Controls.Add(this.flatButtonInsert);
			this.Controls.Add(this.dataGridViewTable);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataLinkDefineMarkerCommentDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewTable)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
		
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true。
		/// 破棄しない場合は false です。</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected
		override
		void Dispose([System.Runtime.InteropServices.MarshalAs(
			 System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing
		)
		{
			// Designer components are disposed first; the finally block makes sure the base
			// Dispose still runs if that throws.
			if (disposing) {
				try {
					if( components != null )
						components.Dispose();
				} finally {
					base.Dispose( disposing );
				}
			} else {
				base.Dispose(false);
			}
		}

		#endregion
	}
}
