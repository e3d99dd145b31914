/*
 * Loads and saves the rows of a sort-setting grid, where each row pairs an item from itemValueList
 * with an order from orderValueList, and turns the grid into a list of item id and SortOrder
 * pairs. AcquireParameters fills the grid from the command's settings. If no row count is stored,
 * it seeds a single default row instead. UpdateParameters writes the grid back under the same key
 * prefix. The remaining handlers paint cell text, open drop-down lists for the item and order
 * cells, and add or remove rows; the item drop-down hides items already taken by other rows.
 * Button states are refreshed through SetButtonEnable after loading and on every selection change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValleLia.Commands.Electric
{
	// メソッド、プロパティ、フィールド、定数
	// MembersMustHaveAccessModifier
	// ElementMustHaveAccessModifier
	// Complete comment for member that is visible outside of a type

	// 判定条件とメソッド名
	// ・Validate~ : 矛盾なし
	// ・Check~    : 数値範囲外チェック
	// ・Equals    : 等価性チェック
	// ・Is~       : 特定の属性であるか否か

	// ローカル変数とパラメータ
	// ローカル変数は st
	// 	  from では f
	// 	  select では s
	// 	  with では w
	// パラメータは A_0, A_1, ...
	
	// フィールド
	// private は _ をつけない
	// protected,public は先頭大文字
	
	
	// プロパティとメソッド
	// メソッドの処理中に設定前の値を退避する必要がある場合、メソッドの中で宣言した退避用のローカル変数から設定する
	// メソッドの処理途中で例外となった場合にはプロパティが設定されていない状態となる
	// ダイアログの場合はOKで閉じた場合に設定される挙動が期待されるのでOK時の最終段で退避用のローカル変数からプロパティを設定する
	// このダイアログに関してはフィールド値の退避をしていないので_をつけて宣言したフィールドを直接設定しておく

	// 未使用警告
	// result 変数への代入アラートは #pragma warning disable CS1591 ～ #pragma warning restore CS1591 を使用しています

	using static ValleLia.Application;
	using ValleLia.Forms;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Tools;
	using System.Drawing;
	using System.Windows.Forms;
	using Point = System.Drawing.Point;

	public partial class BoardManagementSecondaryTableRowSortDialog : Form
	{
		#region パラメータ取得・設定
		/// <summary>
		/// パラメータ取得
		/// 使用場所：BoardManagementCommand.Execute
		/// </summary>
		public void AcquireParameters()
		{
			// 保存したカラム情報があればそれを詰める
			var keyBase = $"Cmd.Electric.BoardManagement.{this.boardClassificationID}.SortRowInfo";
			// Keys are built from the board classification id, so each classification keeps its
			// own rows; e.g. id 5 reads Cmd.Electric.BoardManagement.5.SortRowInfoCount, then
			// Cmd.Electric.BoardManagement.5.SortRowInfo0, SortRowInfo1 and so on.
			var settings = this.command.Settings;

			// A stored Count key means the data was written by UpdateParameters in this format;
			// without it the grid gets a default row instead of reading indexed entries.
			if (settings.ContainsKey($"{keyBase}Count"))
			{
				// 保存データが2.1.Xまでと違いCount記録を追加する
				// 2.2.0以上の保存データがある場合でのパス

				var count = settings.get_Int32( $"{keyBase}Count" );
				for ( var index = 0; index < count; ++index )
				{
					// AddRow already gives the row the first unused item and Ascending, so an
					// entry that does not parse or match keeps those defaults rather than being
					// dropped; e.g. text with no '|' splits into one part and is skipped after its
					// row was added.
					var currentIndex = this.AddRow();
					var itemOrderInfo = settings.get_String( $"{keyBase}{index}" ).Split( '|' );
					if ( itemOrderInfo.Length < 2 )
						continue;

					// 属性項目
					{
						// Stored parts are matched by value (the item id string and the SortOrder
						// name), not by display name; e.g. "12|Descending" selects the item whose
						// value is "12" and the Descending entry.
						var itemValueListIndex = this.itemValueList.get_IndexOfValue( itemOrderInfo[ 0 ] );
						if ( itemValueListIndex >= 0 )
						{
							this.dataGridView.Rows[ currentIndex ].Cells[ ColumnIndexItem ].Value = this.itemValueList[ itemValueListIndex ];
						}
					}

					// 順序
					{
						var orderValueListIndex = this.orderValueList.get_IndexOfValue( itemOrderInfo[ 1 ] );
						if ( orderValueListIndex >= 0 )
						{
							this.dataGridView.Rows[ currentIndex ].Cells[ ColumnIndexOrder ].Value = this.orderValueList[ orderValueListIndex ];
						}
					}
				}
			}
			else
			{
				// 初期値を詰める
				// 2.1.Xまでのデータが保存されている場合でのパス(Countが記録されていないため初期化する)

				var borderType = this.typeInfo.IsSwitchBoardType ? ElectricBoardTypeSettingSecondaryItemType.SwitchBoardType : ElectricBoardTypeSettingSecondaryItemType.MainCircuitInTerminalBlockGroup;
				
				ElectricBoardTypeSettingSecondaryItemInfo secondaryTableRowInfo = null;
				// Without saved rows, one row is seeded from the type's secondary item, either the
				// switch board type or the main circuit terminal block group as chosen by
				// IsSwitchBoardType; if TryGetSecondaryItemInfo fails the grid stays empty.
				if ( this.typeInfo.TryGetSecondaryItemInfo( borderType, ref secondaryTableRowInfo ) )
				{
					var currentIndex = this.AddRow();

					// 属性項目
					for ( var i = 0; i < this.itemValueList.Count; ++i )
					{
						// The matching item is found by comparing its value with the item id as a
						// string; its order cell is set to index 0, which is Ascending.
						if(this.itemValueList[i].Value != secondaryTableRowInfo.ItemId.ToString()) continue;

						this.dataGridView.Rows[ currentIndex ].Cells[ ColumnIndexItem ].Value = this.itemValueList[ i ];
						this.dataGridView.Rows[ currentIndex ].Cells[ ColumnIndexOrder ].Value = this.orderValueList[ 0 ];

					}
				}
			}

			// The row count now limits whether more rows may be added, so button states are
			// recomputed.
			this.SetButtonEnable();
		}
		
		/// <summary>
		/// パラメータ更新
		/// 使用場所：BoardManagementCommand.WriteSaveItems
		/// </summary>
		public void UpdateParameters()
		{
			// カラム情報を保存する
			var keyBase = $"Cmd.Electric.BoardManagement.{this.boardClassificationID}.SortRowInfo";
			var settings = command.Settings;

			var count = 0;
			// Only rows with both an item and an order are written, with the grid row index as key
			// suffix; e.g. two complete rows write SortRowInfo0 = "12|Ascending", SortRowInfo1 =
			// "7|Descending" and Count = 2, the format AcquireParameters splits on '|'.
			for ( var index = 0; index < this.dataGridView.Rows.Count; ++index )
			{
				var itemValueListItem = this.dataGridView.Rows[ index ].Cells[ ColumnIndexItem ].Value as ValueListItem;
				var orderValueListItem = this.dataGridView.Rows[ index ].Cells[ ColumnIndexOrder ].Value as ValueListItem;
				if ( null != itemValueListItem && null != orderValueListItem )
				{
					var delimiter = "|";
					settings.set_String( $"{keyBase}{index}", $"{itemValueListItem.Value}{delimiter}{orderValueListItem.Value}" );

					++count;
				}
			}

			settings.set_Int32( $"{keyBase}Count", count );
		}

		#endregion

		#region 取得

		/// <summary>
		/// 並び順情報取得
		/// 使用場所：
		///		BoardSecondaryTableRowSortingModel.SortRows
		/// </summary>
		public List<Tuple<uint, SortOrder>> GetSortInfos()
		{
			// Pairs come out in grid row order, skipping rows missing either value; the item value
			// becomes the uint id and the order value, stored as a SortOrder name, is converted
			// back to the enum.
			var sortInfos = new List<Tuple<uint, SortOrder>>();

			for ( var i = 0; i < this.dataGridView.Rows.Count; ++i )
			{
				var valueListItem = this.dataGridView.Rows[ i ].Cells[ ColumnIndexItem ].Value as ValueListItem;
				var sortOrderValueListItem = this.dataGridView.Rows[ i ].Cells[ ColumnIndexOrder ].Value as ValueListItem;
				if ( null != valueListItem && null != sortOrderValueListItem )
				{
					var itemID = StringConvert.ToUInt32( valueListItem.Value );
					var sortOrder = StringConvert.ToEnum<SortOrder>( sortOrderValueListItem.Value );

					sortInfos.Add( new Tuple<uint, SortOrder>( itemID, sortOrder ) );
				}
			}

			return sortInfos;
		}
		#endregion
		/// <summary>
		/// Both buttons depend on the selected rows, so their state is recomputed whenever the
		/// selection changes.
		/// </summary>
		private void DataGridView_SelectionChanged( object sender, EventArgs e ) => this.SetButtonEnable();

		private void NumberCell_CellContentPainting( object sender, DataGridViewCellContentPaintingEventArgs e )
		{
			var numberCell = sender as DataGridViewCell;
			if ( null != numberCell )
			{
				Color foreColor;
				Color backColor;
				// Selected cells use the selection colors so the painted text matches the
				// highlighted row.
				if ((e.State & DataGridViewElementStates.Selected) != 0 )
				{
					foreColor = e.Style.SelectionForeColor;
					backColor = e.Style.SelectionBackColor;
				}
				else		// if
				{
					foreColor = e.Style.ForeColor;
					backColor = e.Style.BackColor;
				}		// if
				
				// The number comes from the owning row's index at paint time, so after inserts,
				// deletes or moves the column reads 1, 2, 3 without stored values; a cell with no
				// row draws an empty string.
				var number = null == numberCell.OwningRow ? "" : ( numberCell.OwningRow.Index + 1 ).ToString();
				var bounds = e.Bounds;
				ValleLia.Forms.ControlPaint.DrawTextItem( e.Graphics, number, e.Style.Font, bounds, foreColor, backColor );
			}
		}

		private void ItemCell_DrawItem( object sender, DataGridViewCellPaintingEventArgs e )
		{
			var orderCell = sender as DataGridViewCell;
			if ( null != orderCell )
			{
				Color foreColor;
				Color backColor;
				if ((e.State & DataGridViewElementStates.Selected) != 0 )
				{
					foreColor = e.CellStyle.SelectionForeColor;
					backColor = e.CellStyle.SelectionBackColor;
				}
				else		// if
				{
					foreColor = e.CellStyle.ForeColor;
					backColor = e.CellStyle.BackColor;
				}		// if

				// The item cell is painted as the plain text of its value rather than as a combo
				// box.
				var value = orderCell.Value.ToString();
				var bounds = e.CellBounds;
				ValleLia.Forms.ControlPaint.DrawTextItem( e.Graphics, value, e.CellStyle.Font, bounds, foreColor, backColor );
			}
		}

		private void ItemCell_DropDown( object sender, EventArgs e )
		{
			// EndEdit commits any pending edit before the cell value is read and then replaced
			// from the drop-down.
			this.dataGridView.EndEdit();

			var cell = sender as DataGridViewCell;
			if ( null == cell )
				return;

			// The cell rectangle is relative to the grid, so it is shifted by the grid's screen
			// origin to place the drop-down form under the cell on screen.
			var cellRect = this.dataGridView.GetCellDisplayRectangle( cell.ColumnIndex, cell.RowIndex, true );
			var localPoint = new Point( 0, 0 );
			var screenPoint = this.dataGridView.PointToScreen( localPoint );
			cellRect.Offset( screenPoint );

			var form = new DropDownFormListBox();
			// The filtered list is kept in a field because ItemCell_DropDownSelected maps the
			// chosen index back through this same list.
			this.dropDownItemValueList = new ValueList();

			var usedItemIDs = this.GetUsedItemIDs();
			var itemValue = cell.Value as ValueListItem;
			if ( null != itemValue )
			{
				// The cell's own item is removed from the used set so it stays selectable; e.g.
				// with items A, B, C and rows holding A and B, opening row B's list offers B and
				// C.
				usedItemIDs.Remove( itemValue.Value );
			}

			foreach ( var item in this.itemValueList )
			{
				if ( !usedItemIDs.Contains( item.Value ) )
				{
					this.dropDownItemValueList.Add( item );
				}
			}

			form.SetDropDownItems( this.dropDownItemValueList );
			// The current value is looked up by its text among the entry names, so the list opens
			// with it highlighted.
			form.SelectedIndex = this.dropDownItemValueList.get_IndexOfName( cell.Value.ToString() );
			form.CalcBounds( cellRect );
			form.Selected += new SelectedIndexEventHandler( ItemCell_DropDownSelected );
			form.Show( this.dataGridView );
		}

		private void ItemCell_DropDownSelected( object sender, SelectedIndexEventArgs e )
		{
			// The value goes to the grid's current cell rather than to the event sender, and only
			// custom combo box cells accept it.
			var cell = this.dataGridView.CurrentCell;
			if ( null == cell )
				return;

			if ( null != cell as DataGridViewCustomComboBoxCell)
			{
				var newValue = this.dropDownItemValueList[ e.Index ];
				if ( null == newValue )
					return;

				cell.Value = newValue;
			}
		}

		private void OrderCell_DrawItem( object sender, DataGridViewCellPaintingEventArgs e )
		{
			var orderCell = sender as DataGridViewCell;
			if ( null != orderCell )
			{
				Color foreColor;
				Color backColor;
				if ((e.State & DataGridViewElementStates.Selected) != 0 )
				{
					foreColor = e.CellStyle.SelectionForeColor;
					backColor = e.CellStyle.SelectionBackColor;
				}
				else		// if
				{
					foreColor = e.CellStyle.ForeColor;
					backColor = e.CellStyle.BackColor;
				}		// if

				var value = orderCell.Value.ToString();
				var bounds = e.CellBounds;
				ValleLia.Forms.ControlPaint.DrawTextItem( e.Graphics, value, e.CellStyle.Font, bounds, foreColor, backColor );
			}
		}

		// Index = 0(Ascending) 1(Descending)
		private void OrderCell_DropDown( object sender, EventArgs e )
		{
			this.dataGridView.EndEdit();

			var cell = sender as DataGridViewCell;
			if ( null == cell )
				return;

			var cellRect = this.dataGridView.GetCellDisplayRectangle( cell.ColumnIndex, cell.RowIndex, true );
			var localPoint = new Point( 0, 0 );
			var screenPoint = this.dataGridView.PointToScreen( localPoint );
			cellRect.Offset( screenPoint );

			var form = new DropDownFormListBox();
			// The order list is not filtered, since several rows may share the same order.
			form.SetDropDownItems( this.orderValueList );
			form.SelectedIndex = this.orderValueList.get_IndexOfName( cell.Value.ToString() );
			form.CalcBounds( cellRect );
			form.Selected += new SelectedIndexEventHandler( OrderCell_DropDownSelected );
			form.Show( this.dataGridView );
		}

		// Index = 0(Ascending) 1(Descending)
		private void OrderCell_DropDownSelected( object sender, SelectedIndexEventArgs e )
		{
			var cell = this.dataGridView.CurrentCell;
			if ( null == cell )
				return;

			if ( null != cell as DataGridViewCustomComboBoxCell)
			{
				var newValue = this.orderValueList[ e.Index ];
				if ( null == newValue )
					return;

				cell.Value = newValue;
			}
		}

		private void AddButton_ButtonClick( object sender, EventArgs e )
		{
			this.dataGridView.EndEdit();

			// Inserting needs a single anchor row, so nothing happens when several rows are
			// selected.
			if ( this.dataGridView.SelectedRows.Count > 1 )
				return;

			var currentIndex = 0;
			if( this.dataGridView.SelectedRows.Count == 1 )
			{
				// With one row selected the new row goes directly below it, e.g. selected index 2
				// inserts at 3; with none selected it is appended at the end.
				currentIndex = this.dataGridView.SelectedRows[ 0 ].Index + 1;
				this.InsertRow( currentIndex );
			}
			else
			{
				currentIndex = this.AddRow();
			}

			// Making the new row's number cell current moves the selection onto the new row.
			this.dataGridView.CurrentCell = this.dataGridView.Rows[ currentIndex ].Cells[ ColumnIndexNumber ];
		}

		private void DeleteButton_ButtonClick( object sender, EventArgs e )
		{
			if ( this.dataGridView.SelectedRows.Count <= 0 )
				return;

			// Selected rows are copied first because removing rows while enumerating SelectedRows
			// would change that collection mid-loop; Contains skips a row listed twice.
			var deleteRows = new List<DataGridViewRow>();
			foreach ( DataGridViewRow row in this.dataGridView.SelectedRows )
			{
				if ( deleteRows.Contains( row ) )
					continue;
				
				deleteRows.Add( row );
			}
			foreach ( var row in deleteRows )
			{
				this.dataGridView.Rows.Remove( row );
			}
		}
	}
}
