/*
 * Shows a grid that maps each floor/room key pair from a B-LOOP list to a target floor/room pair
 * picked from the pairs found in the drawing. The constructor stores the drawing list, and the
 * caller then calls Initialize with the B-LOOP list. Initialize builds the columns and adds one
 * checked row per source pair, marking in red on pink any row whose pair is not in the drawing
 * list. Editing a target cell recolours its row, and editing a check cell enables OK only while at
 * least one row is checked. On OK, closing is cancelled if two checked rows share a target pair;
 * otherwise GetKeyPairMapDict gives the source-to-target mapping.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Runtime.ExceptionServices;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	public class RoomSpecificationFromBLoopFloorAndRoomMappingDialog : Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.DataGridView itemDataGridView;
		private System.Windows.Forms.Button allUnselectButton;
		private System.Windows.Forms.Button allSelectButton;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Pairs taken from the drawing. They supply the target drop-down values and decide the red
		/// highlighting, and Initialize builds nothing while this is null.
		/// </summary>
		private List<FloorAndRoomKeyPair> floorAndRoomListFromDrawing;

		/// <summary>
		/// Cell positions within a row. These values must match the order in which
		/// InitializeItemDataGridViewColumns adds the columns, because every cell lookup goes
		/// through them.
		/// </summary>
		private enum ColumnIndex : int
		{
			Check = 0,
			FloorBLoop = 1,
			RoomBLoop = 2,
			Dummy = 3,
			FloorRebro = 4,
			RoomRebro = 5,
		}

		public RoomSpecificationFromBLoopFloorAndRoomMappingDialog(List<FloorAndRoomKeyPair> floorAndRoomListFromDrawing)
		{
			// Stays false until every setup step has finished, so the finally block can tell that
			// an exception escaped.
			bool bFormInitialized = false;

			try
			{
				// Must run first, because the steps below read and override what it applies from
				// resources: Sizable replaces its None border, and MinimumSize copies the size it
				// sets.
				InitializeComponent();

				// コントロールボックスの表示
				this.FormBorderStyle = FormBorderStyle.Sizable;

				// フォームの最小化サイズを初期化
				this.MinimumSize = this.Size;

				// DPI依存のフォントを設定する
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.floorAndRoomListFromDrawing = floorAndRoomListFromDrawing;

				bFormInitialized = true;
			}
			finally
			{
				// If a step above threw, the half-built form is disposed here and the exception
				// still reaches the caller.
				if (!bFormInitialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// With disposing true, base.Dispose still runs in the finally block even if disposing
		/// components throws. The finalizer path only calls the base.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// フォームの状態が壊れている可能性があるnullチェックを付ける
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationFromBLoopFloorAndRoomMappingDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.itemDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.allUnselectButton = new System.Windows.Forms.Button();
			this.allSelectButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.itemDataGridView)).BeginInit();
			this.SuspendLayout();
			this.cancelButton.CausesValidation = false;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.itemDataGridView.AllowDrop = true;
			this.itemDataGridView.AllowUserToAddRows = false;
			this.itemDataGridView.AllowUserToDeleteRows = false;
			this.itemDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.itemDataGridView, "itemDataGridView");
			this.itemDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.itemDataGridView.DisplayDisabled = false;
			this.itemDataGridView.Name = "itemDataGridView";
			this.itemDataGridView.RowHeadersVisible = false;
			this.itemDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.itemDataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.ItemDataGridView_NotSelectColumnCellClick);
			this.itemDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ItemDataGridView_CellValueChanged);
			resources.ApplyResources(this.allUnselectButton, "allUnselectButton");
			this.allUnselectButton.Name = "allUnselectButton";
			this.allUnselectButton.UseVisualStyleBackColor = true;
			this.allUnselectButton.Click += new System.EventHandler(this.AllUnselectButton_Click);
			resources.ApplyResources(this.allSelectButton, "allSelectButton");
			this.allSelectButton.Name = "allSelectButton";
			this.allSelectButton.UseVisualStyleBackColor = true;
			this.allSelectButton.Click += new System.EventHandler(this.AllSelectButton_Click);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.allUnselectButton);
			this.Controls.Add(this.allSelectButton);
			this.Controls.Add(this.itemDataGridView);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoomSpecificationFromBLoopFloorAndRoomMappingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoomSpecificationFromBLoopFloorAndRoomMappingDialog_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.itemDataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Call this after the constructor and before showing the dialog. If either list is null,
		/// the grid gets no columns and no rows.
		/// </summary>
		public void Initialize(List<FloorAndRoomKeyPair> floorAndRoomListFromBLoop)
		{
			if ((floorAndRoomListFromBLoop != null) && (floorAndRoomListFromDrawing != null))
			{
				// DataGridViewのカラム置き入れ
				InitializeItemDataGridViewColumns();

				// データを元に行を作って入れていく
				AddItemDataGridViewRows(floorAndRoomListFromBLoop);

				// フォーカスを最初に入れておく
				if (itemDataGridView.Rows.Count > 0)
				{
					// Starts focus on the B-LOOP floor cell of the first row rather than on its
					// check box.
					itemDataGridView.CurrentCell = itemDataGridView.Rows[0].Cells[(int)ColumnIndex.FloorBLoop];
				}
			}
		}

		/// <summary>
		/// Collects every checked row into a source-to-target map. Each cell value is cast
		/// directly, so the check cell must hold a bool. An empty target cell falls back to the
		/// source value: for a source of (1F, A) with an empty target floor and target room B, the
		/// entry is (1F, A) -&gt; (1F, B).
		/// </summary>
		public Dictionary<FloorAndRoomKeyPair, FloorAndRoomKeyPair> GetKeyPairMapDict()
		{
			// Dictionaryの作成
			Dictionary<FloorAndRoomKeyPair, FloorAndRoomKeyPair> dictFloorAndRoomKeyPair = new Dictionary<FloorAndRoomKeyPair, FloorAndRoomKeyPair>();

			foreach (DataGridViewRow dataGridViewRow in itemDataGridView.Rows)
			{
				bool bIsChecked = (bool)dataGridViewRow.Cells[(int)ColumnIndex.Check].Value;

				// 未チェックはスキップ
				if (bIsChecked == false)
				{
					continue;
				}

				string strSourceFloor = (string)dataGridViewRow.Cells[(int)ColumnIndex.FloorBLoop].Value;

				string strSourceRoom = (string)dataGridViewRow.Cells[(int)ColumnIndex.RoomBLoop].Value;

				string strTargetFloor = (string)dataGridViewRow.Cells[(int)ColumnIndex.FloorRebro].Value;

				string strTargetRoom = (string)dataGridViewRow.Cells[(int)ColumnIndex.RoomRebro].Value;

				if (string.IsNullOrEmpty(strTargetFloor))
				{
					strTargetFloor = strSourceFloor;
				}

				if (string.IsNullOrEmpty(strTargetRoom))
				{
					strTargetRoom = strSourceRoom;
				}

				// Assigning through the indexer means a later row with the same source pair
				// replaces the earlier entry instead of throwing.
				dictFloorAndRoomKeyPair[new FloorAndRoomKeyPair(strSourceFloor, strSourceRoom)] = new FloorAndRoomKeyPair(strTargetFloor, strTargetRoom);
			}

			return dictFloorAndRoomKeyPair;
		}

		#region private

		/// <summary>
		/// Adds six columns in the exact order of ColumnIndex.
		/// </summary>
		void InitializeItemDataGridViewColumns()
		{
			// カラム作成
			DataGridViewCheckBoxColumn checkboxColumn = new DataGridViewCheckBoxColumn();
			checkboxColumn.Name = "checkColumn";
			checkboxColumn.HeaderText = "";
			checkboxColumn.Width = ValleLia.Application.DpiHelper.ToDevice(20);
			checkboxColumn.MinimumWidth = ValleLia.Application.DpiHelper.ToDevice(60);
			checkboxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;

			itemDataGridView.Columns.Add(checkboxColumn);

			// Registers the check column as a not-select column of the custom grid. Clicks on its
			// cells are handled by ItemDataGridView_NotSelectColumnCellClick.
			itemDataGridView.NotSelectColumns = new int[] { (int)ColumnIndex.Check };

			// フロア(B-LOOP)
			DataGridViewCustomTextColumn floorBLoopColumn = new DataGridViewCustomTextColumn();
			floorBLoopColumn.Name = "floorBLoopColumn";
			floorBLoopColumn.HeaderText = "フロア(B-LOOP)";
			floorBLoopColumn.Width = ValleLia.Application.DpiHelper.ToDevice(100);
			floorBLoopColumn.MinimumWidth = ValleLia.Application.DpiHelper.ToDevice(60);
			floorBLoopColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			floorBLoopColumn.ReadOnly = true;

			itemDataGridView.Columns.Add(floorBLoopColumn);

			// 部屋(B-LOOP)
			DataGridViewCustomTextColumn roomBLoopColumn = new DataGridViewCustomTextColumn();
			roomBLoopColumn.Name = "roomBLoopColumn";
			roomBLoopColumn.HeaderText = "部屋(B-LOOP)";
			roomBLoopColumn.Width = ValleLia.Application.DpiHelper.ToDevice(100);
			roomBLoopColumn.MinimumWidth = ValleLia.Application.DpiHelper.ToDevice(60);
			roomBLoopColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			roomBLoopColumn.ReadOnly = true;

			itemDataGridView.Columns.Add(roomBLoopColumn);

			// Read-only spacer column between the source and target sides; every row shows "->"
			// here.
			DataGridViewCustomTextColumn dummyColumn = new DataGridViewCustomTextColumn();
			dummyColumn.Name = "dummyColumn";
			dummyColumn.HeaderText = "";
			dummyColumn.Width = ValleLia.Application.DpiHelper.ToDevice(20);
			dummyColumn.MinimumWidth = ValleLia.Application.DpiHelper.ToDevice(20);
			dummyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			dummyColumn.ReadOnly = true;

			itemDataGridView.Columns.Add(dummyColumn);

			// Drop-down choices come from the drawing pairs, de-duplicated and sorted, with each
			// string used as both key and text.
			ValueList floorValueList = new ValueList();

			foreach (string strFloor in GetSortedFloorsFromDrawing())
			{
				floorValueList.Add(strFloor, strFloor);
			}

			ValueList roomValueList = new ValueList();

			foreach (string strRoom in GetSortedRoomsFromDrawing())
			{
				roomValueList.Add(strRoom, strRoom);
			}

			// フロア(レブロ)
			DataGridViewCustomTextColumn floorRebroColumn = new DataGridViewCustomTextColumn();
			floorRebroColumn.Name = "floorRebroColumn";
			floorRebroColumn.HeaderText = "フロア(レブロ)";
			floorRebroColumn.Width = ValleLia.Application.DpiHelper.ToDevice(100);
			floorRebroColumn.MinimumWidth = ValleLia.Application.DpiHelper.ToDevice(60);
			floorRebroColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			floorRebroColumn.ShowDropDownButton = true;
			floorRebroColumn.ValueList = floorValueList;

			itemDataGridView.Columns.Add(floorRebroColumn);

			// 部屋(レブロ)
			DataGridViewCustomTextColumn roomRebroColumn = new DataGridViewCustomTextColumn();
			roomRebroColumn.Name = "roomRebroColumn";
			roomRebroColumn.HeaderText = "部屋(レブロ)";
			roomRebroColumn.Width = ValleLia.Application.DpiHelper.ToDevice(100);
			roomRebroColumn.MinimumWidth = ValleLia.Application.DpiHelper.ToDevice(60);
			roomRebroColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// Fill lets this last column take up the remaining width when the form is resized.
			roomRebroColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			roomRebroColumn.ShowDropDownButton = true;
			roomRebroColumn.ValueList = roomValueList;

			itemDataGridView.Columns.Add(roomRebroColumn);
		}

		/// <summary>
		/// Each row starts checked, with a target equal to its source, so a row left unchanged maps
		/// the pair to itself.
		/// </summary>
		void AddItemDataGridViewRows(List<FloorAndRoomKeyPair> floorAndRoomListFromBLoop)
		{
			foreach (FloorAndRoomKeyPair floorAndRoomKeyPair in floorAndRoomListFromBLoop)
			{
				bool bKeyPairExistInDrawing = floorAndRoomListFromDrawing.Contains(floorAndRoomKeyPair);

				// The values are in ColumnIndex order: check, source floor, source room, spacer,
				// target floor, target room.
				int nNewRowIndex = itemDataGridView.Rows.Add(new object[]{ true,
					floorAndRoomKeyPair.Floor, floorAndRoomKeyPair.Room,
					"->", floorAndRoomKeyPair.Floor, floorAndRoomKeyPair.Room });

				// 図面中にキーペアが存在しない場合はレブロフロア、レブロ部屋を赤くしておく
				if (bKeyPairExistInDrawing == false)
				{
					ColumnIndex[] columnIndexArray = new ColumnIndex[] { ColumnIndex.FloorRebro, ColumnIndex.RoomRebro };

					foreach (ColumnIndex columnIndex in columnIndexArray)
					{
						DataGridViewCustomTextCell dataGridViewCustomTextCell = (DataGridViewCustomTextCell)itemDataGridView[(int)columnIndex, nNewRowIndex];

						dataGridViewCustomTextCell.Style.ForeColor = Color.Red;

						dataGridViewCustomTextCell.Style.SelectionForeColor = Color.Red;

						dataGridViewCustomTextCell.Style.BackColor = Color.LightPink;
					}
				}
			}
		}

		/// <summary>
		/// Sets the check cell of every row. Each value set raises CellValueChanged, which keeps
		/// the OK button's state current.
		/// </summary>
		void SetCheckState([MarshalAs(UnmanagedType.U1)] bool @checked)
		{
			foreach (DataGridViewRow dataGridViewRow in itemDataGridView.Rows)
			{
				dataGridViewRow.Cells[0].Value = @checked;
			}
		}

		/// <summary>
		/// Gathers distinct floors with List.Contains and sorts them with the default string
		/// comparer. For example, drawing floors 2F, 1F, 2F give { 1F, 2F }. A null drawing list
		/// gives an empty array.
		/// </summary>
		string[] GetSortedFloorsFromDrawing()
		{
			List<string> strList = new List<string>();

			if (floorAndRoomListFromDrawing == null)
			{
				return strList.ToArray();
			}

			foreach (FloorAndRoomKeyPair floorAndRoomKeyPair in floorAndRoomListFromDrawing)
			{
				if (strList.Contains(floorAndRoomKeyPair.Floor) == false)
				{
					strList.Add(floorAndRoomKeyPair.Floor);
				}
			}

			strList.Sort();

			return strList.ToArray();
		}

		/// <summary>
		/// Rooms are pooled across all floors, so the room drop-down is not narrowed by the floor
		/// chosen in the row.
		/// </summary>
		string[] GetSortedRoomsFromDrawing()
		{
			List<string> strList = new List<string>();

			if (floorAndRoomListFromDrawing == null)
			{
				return strList.ToArray();
			}

			foreach (FloorAndRoomKeyPair floorAndRoomKeyPair in floorAndRoomListFromDrawing)
			{
				if (strList.Contains(floorAndRoomKeyPair.Room) == false)
				{
					strList.Add(floorAndRoomKeyPair.Room);
				}
			}

			strList.Sort();

			return strList.ToArray();
		}

		#endregion private

		#region event

		/// <summary>
		/// Ignores header clicks (row -1) and any button other than the left one. The new value is
		/// the opposite of the clicked cell's current value.
		/// </summary>
		void ItemDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex < 0)
			{
				return;
			}

			// 枠外クリック時の対応
			if (e.RowIndex < itemDataGridView.Rows.Count)
			{
				if (e.Button == MouseButtons.Left)
				{
					// クリックされたセル
					DataGridViewCell dataGridViewCell = itemDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

					// 変更したいチェックの状態(現在の反対値)
					bool bChecked = !(bool)dataGridViewCell.Value;

					// クリックされたセルが複数選択の中に含まれている時はまとめて変更適応
					if ((itemDataGridView.SelectedRows.Count >= 2) && itemDataGridView.SelectedRows.Contains(dataGridViewCell.OwningRow))
					{
						// When the clicked row belongs to a multi-row selection, every selected
						// row gets that same value. For example, clicking an unchecked box among
						// three selected rows of mixed state checks all three.
						foreach (DataGridViewRow dataGridViewRow in itemDataGridView.SelectedRows)
						{
							dataGridViewRow.Cells[0].Value = bChecked;
						}
					}
					else
					{
						// 選択状態の解除
						itemDataGridView.ClearSelection();

						// マウスイベント発生のセルのCheckBoxは次状態で上書きしておく(チェックの消去作業防止のため)
						dataGridViewCell.Value = bChecked;

						// マウスイベント発生の行を選択
						dataGridViewCell.OwningRow.Selected = true;

						// 強制描写
						itemDataGridView.InvalidateColumn(e.ColumnIndex);
					}
				}
			}
		}

		/// <summary>
		/// A change in the check column sets OK enabled only while some row is checked. The scan
		/// stops at the first checked row.
		/// </summary>
		void ItemDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// checkColumnが選択を切り替えた場合
			if (e.ColumnIndex == 0)
			{
				bool bChanged = false;

				foreach (DataGridViewRow dataGridViewRow in itemDataGridView.Rows)
				{
					if ((bool)dataGridViewRow.Cells[0].Value)
					{
						bChanged = true;

						break;
					}
				}

				okButton.Enabled = bChanged;
			}
			// レブロフロア、レブロ部屋変更時の対応
			else if ((e.ColumnIndex == (int)ColumnIndex.FloorRebro) || (e.ColumnIndex == (int)ColumnIndex.RoomRebro))
			{
				// After either target cell changes, the full target pair is tested against the
				// drawing list again. A match restores the grid's default colours; otherwise both
				// target cells turn red on pink.
				string strRebroFloor = (string)itemDataGridView[(int)ColumnIndex.FloorRebro, e.RowIndex].Value;

				string strRebroRoom = (string)itemDataGridView[(int)ColumnIndex.RoomRebro, e.RowIndex].Value;

				bool bKeyPairExistInDrawing = floorAndRoomListFromDrawing.Contains(new FloorAndRoomKeyPair(strRebroFloor, strRebroRoom));

				ColumnIndex[] columnIndexArray = new ColumnIndex[] { ColumnIndex.FloorRebro, ColumnIndex.RoomRebro };

				foreach (ColumnIndex columnIndex in columnIndexArray)
				{
					DataGridViewCustomTextCell dataGridViewCustomTextCell = (DataGridViewCustomTextCell)itemDataGridView[(int)columnIndex, e.RowIndex];

					dataGridViewCustomTextCell.Style.ForeColor = bKeyPairExistInDrawing ? itemDataGridView.DefaultCellStyle.ForeColor : Color.Red;

					dataGridViewCustomTextCell.Style.SelectionForeColor = bKeyPairExistInDrawing ? itemDataGridView.DefaultCellStyle.SelectionForeColor : Color.Red;

					dataGridViewCustomTextCell.Style.BackColor = bKeyPairExistInDrawing ? itemDataGridView.DefaultCellStyle.BackColor : Color.LightPink;
				}
			}
		}

		void AllSelectButton_Click(object sender, EventArgs e)
		{
			SetCheckState(true);
		}

		void AllUnselectButton_Click(object sender, EventArgs e)
		{
			SetCheckState(false);
		}

		/// <summary>
		/// Checks only closes with OK. Cancel closes with no validation.
		/// </summary>
		void RoomSpecificationFromBLoopFloorAndRoomMappingDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				Dictionary<FloorAndRoomKeyPair, FloorAndRoomKeyPair> dictFloorAndRoomKeyPair = GetKeyPairMapDict();

				List<FloorAndRoomKeyPair> floorAndRoomKeyPairList = new List<FloorAndRoomKeyPair>();

				// Rejects two checked rows that map to the same target pair. For example, (1F, A)
				// -> (2F, X) and (1F, B) -> (2F, X) shows an error naming 2F and X.
				foreach (FloorAndRoomKeyPair floorAndRoomKeyPair in dictFloorAndRoomKeyPair.Values)
				{
					if (floorAndRoomKeyPairList.Contains(floorAndRoomKeyPair))
					{
						ValleLia.Application.MessageBox.ShowError(string.Format("フロア(レブロ)、部屋(レブロ)の組み合わせが重複しています。({0}、{1})",
							floorAndRoomKeyPair.Floor, floorAndRoomKeyPair.Room));

						// Keeps the dialog open so the user can change the mapping or uncheck a
						// row.
						e.Cancel = true;

						return;
					}

					floorAndRoomKeyPairList.Add(floorAndRoomKeyPair);
				}
			}
		}
		#endregion event
	}
}
