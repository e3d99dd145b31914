/*
 * Builds the dialog. The constructor creates the designer controls and adds the number, item and
 * order columns. It then fills itemValueList from the type's secondary items, with the title as
 * name and the item id as value. It fills orderValueList with Ascending at index 0 and Descending
 * at index 1. Every row is created through AddRow or InsertRow, which pass it to SetRow to receive
 * the first unused item, Ascending, and its paint and drop-down handlers. SetButtonEnable keeps
 * rows from outnumbering items.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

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
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public partial class BoardManagementSecondaryTableRowSortDialog : Form
	{
		private Command command;
		private ElectricBoardTypeSettingTypeInfo typeInfo;
		private uint boardClassificationID;
		/// <summary>
		/// Each entry's value is the item id as a string; rows store, compare and save these
		/// values.
		/// </summary>
		private ValueList itemValueList;
		/// <summary>
		/// Holds the list last shown by the item drop-down, so a selected index can be mapped back
		/// to an item.
		/// </summary>
		private ValueList dropDownItemValueList;
		private ValueList orderValueList;
		
		public BoardManagementSecondaryTableRowSortDialog( Command command, ElectricBoardTypeSettingTypeInfo typeInfo, uint boardClassificationID )
		{
			try
			{
				InitializeComponent();

				// Columns are added once the designer has created the grid and before any row
				// exists.
				this.InitializeDataGridView();

				DpiHelper.SetupDefaultFont( this );
				
				// The designer sets no border; switching to Sizable lets the user resize, while
				// MinimumSize keeps the dialog from shrinking below its designed size.
				this.FormBorderStyle = FormBorderStyle.Sizable;

				this.MinimumSize = this.Size;

				this.command = command;

				this.typeInfo = typeInfo;

				this.boardClassificationID = boardClassificationID;

				this.itemValueList = new ValueList();
				foreach( var secondaryItemInfo in this.typeInfo.SecondaryItemList )
				{
					var itemID = secondaryItemInfo.ItemId;
					var valueListItem = new ValueListItem( secondaryItemInfo.ItemTitle, itemID.ToString() );
					this.itemValueList.Add( valueListItem );
				}

				this.orderValueList = new ValueList();
				{
					var value = SortOrder.Ascending.ToString();
					this.orderValueList.Add( "Ascending order", value );
				}
				{
					var value = SortOrder.Descending.ToString();
					this.orderValueList.Add( "Descending order", value );
				}
			}
			catch
			{
				// If construction fails the form is disposed before the exception is rethrown with
				// its original stack.
				base.Dispose( true );
				throw;
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Component disposal runs in a try so base.Dispose still runs in finally even if
				// it throws.
				try
				{
					Dispose2();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else		// if
			{
				base.Dispose( false );
			}		// if
		}

		private void Dispose2()
		{
			// components may be null, so it is checked before disposal.
			if ( components != null )
			{
				components.Dispose();
			}
		}
		
		#region Windows Form Designer generated code
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( BoardManagementSecondaryTableRowSortDialog ) );
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.downButton = new FlatButton();
			this.upButton = new FlatButton();
			this.label1 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.deleteButton = new FlatButton();
			this.addButton = new FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[0];
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.SelectionChanged += new System.EventHandler( this.DataGridView_SelectionChanged );
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.FlatStyle = false;
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.deleteButton.ButtonClick += new System.EventHandler( this.DeleteButton_ButtonClick );
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addButton.ButtonClick += new System.EventHandler( this.AddButton_ButtonClick );
			// 
			// BoardManagementSecondaryTableRowSortDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add( this.deleteButton );
			this.Controls.Add( this.addButton );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.okButton );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.downButton );
			this.Controls.Add( this.upButton );
			this.Controls.Add( this.dataGridView );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BoardManagementSecondaryTableRowSortDialog";
			this.ShowIcon = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout( false );
		}

		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private FlatButton upButton;
		private FlatButton downButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private FlatButton deleteButton;
		private FlatButton addButton;
		private System.ComponentModel.IContainer components;
		
		#endregion

		#region 特殊用
		private void InitializeDataGridView()
		{
			// Columns are added only once; a grid that already has columns is left as it is.
			if (this.dataGridView.Columns.Count >= 1)
				return;

			{
				// 盤一覧No列
				var headerText = "";
				var name = "numberColumn";

				var column = new DataGridViewCustomTextColumn();
				column.HeaderText = headerText;
				column.Name = name;
				column.ReadOnly = true;
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
				// NotSortable stops header clicks from reordering rows, since row order is the
				// order GetSortInfos returns.
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				this.dataGridView.Columns.Add( column );
			}

			{
				// 属性項目の名称
				var headerText = "Name of item";
				var name = "itemColumn";

				var column = new DataGridViewCustomComboBoxColumn();
				column.HeaderText = headerText;
				column.Name = name;
				column.ReadOnly = false;
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				this.dataGridView.Columns.Add( column );
			}

			{
				// 順序
				var headerText = "Order";
				var name = "orderColumn";

				var column = new DataGridViewCustomComboBoxColumn();
				column.HeaderText = headerText;
				column.Name = name;
				column.ReadOnly = false;
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				this.dataGridView.Columns.Add( column );
			}
		}

		private int AddRow()
		{
			var index = this.dataGridView.Rows.Add();
			this.SetRow( this.dataGridView.Rows[ index ] );
			return index;
		}

		private void InsertRow( int index )
		{
			this.dataGridView.Rows.Insert( index, 1 );
			this.SetRow( this.dataGridView.Rows[ index ] );
		}

		private void SetRow( DataGridViewRow row )
		{
			foreach (DataGridViewCell cell in row.Cells) 
			{
				if (cell.ColumnIndex == ColumnIndexNumber)
				{
					// 盤一覧No列
					cell.Value = "";
					
					// The number cell holds an empty value and gets its text when painted, so
					// numbering follows row moves and deletes.
					var numberCell = cell as DataGridViewCustomTextCell;
					if (numberCell != null)
					{
						numberCell.CellContentPainting += new EventHandler<DataGridViewCellContentPaintingEventArgs>( NumberCell_CellContentPainting );
					}
				}
				else if (cell.ColumnIndex == ColumnIndexItem)
				{
					// 属性項目の名称
					var itemCell = ( DataGridViewCustomComboBoxCell ) cell;
					// The new row is already in the grid but its item cell is still empty, so it
					// is not counted; e.g. with items 10, 20, 30 and rows holding 10 and 30 the
					// new row gets 20, and if every item is used the cell gets no value.
					var usedItemIDs = this.GetUsedItemIDs();
					for ( var i = 0; i < this.itemValueList.Count; ++i )
					{
						if ( !usedItemIDs.Contains( this.itemValueList[ i ].Value ) )
						{
							cell.Value = this.itemValueList[ i ];
							break;
						}
					}
					
					itemCell.DrawItem += new DataGridViewCellPaintingEventHandler( ItemCell_DrawItem );
					itemCell.DropDown += new EventHandler( ItemCell_DropDown );
				}
				else if (cell.ColumnIndex == ColumnIndexOrder)
				{
					// 順序
					cell.Value = this.orderValueList[ 0 ];
					// The cast expects the custom combo box column added in
					// InitializeDataGridView; the order defaults to index 0, Ascending.
					var orderCell = ( DataGridViewCustomComboBoxCell ) cell;
					orderCell.DrawItem += new DataGridViewCellPaintingEventHandler( OrderCell_DrawItem );
					orderCell.DropDown += new EventHandler( OrderCell_DropDown );
				}
			}

			this.SetButtonEnable();
		}

		private void SetButtonEnable()
		{
			// Adding needs at most one selected row and fewer rows than items, so each new row can
			// still get an unused item; e.g. with 3 items and 3 rows the add button is disabled.
			this.addButton.Enabled = 1 >= this.dataGridView.SelectedRows.Count && this.dataGridView.Rows.Count < this.itemValueList.Count;
			this.deleteButton.Enabled = this.dataGridView.SelectedRows.Count > 0;
		}

		private StringCollection GetUsedItemIDs()
		{
			// Collects the item value of every row, skipping rows without one; a value held by two
			// rows is added twice.
			var usedItemIDs = new StringCollection();
			foreach ( DataGridViewRow row in this.dataGridView.Rows )
			{
				var itemValueListItem = row.Cells[ ColumnIndexItem ].Value as ValueListItem;
				if(itemValueListItem != null)
				{
					usedItemIDs.Add( itemValueListItem.Value );
				}
			}

			return usedItemIDs;
		}
		#endregion

		/// <summary>
		/// These indices follow the order the columns are added in InitializeDataGridView: number,
		/// item, order.
		/// </summary>
		private const int ColumnIndexNumber = 0;
		private const int ColumnIndexItem = 1;
		private const int ColumnIndexOrder = 2;
	}
}
