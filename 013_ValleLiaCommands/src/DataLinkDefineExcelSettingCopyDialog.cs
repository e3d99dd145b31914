/*
 * Shows sheets in a grid with a check column and returns which ones the user marked for copying.
 * The caller sets Items before showing the dialog, and the grid is filled from that list when the
 * dialog is shown. Rows whose item has HasMainSetting are read-only, drawn grey and never marked.
 * Toggling one checkbox applies the same value to all selected rows. The skipCellValueChangedEvent
 * flag stops that from running while code writes cells. On OK, the list is rebuilt from the grid.
 * If a marked sheet already has a setting, the user must confirm before the dialog closes.
 */
namespace ValleLia.Commands {

	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	/// <summary>
	/// クラス：EXCELシート設定コピーダイアログ
	/// </summary>
	public partial class DataLinkDefineExcelSettingCopyDialog : Form {

		#region データ定義:Item

		/// <summary>
		/// アイテムデータ
		/// </summary>
		public class Item {
			/// <summary>コピー対象かどうかのフラグ</summary>
			public bool IsCopied;
			/// <summary>シートインデックス</summary>
			public int SheetIndex;
			/// <summary>シート名</summary>
			public string SheetName;
			/// <summary>基準範囲の設定を持つシートかどうかのフラグ</summary>
			public bool HasMainSetting;
			/// <summary>設定を持っているかどうかのフラグ</summary>
			public bool HasSetting;

			/// <summary>
			/// 他のデータからコピーする
			/// </summary>
			/// <param name="source">コピー元</param>
			public void Copy(Item source) {
				// Every field is copied, IsCopied included; GetItemsFromDataGridView then
				// overwrites IsCopied from the grid.
				this.IsCopied = source.IsCopied;
				this.SheetIndex = source.SheetIndex;
				this.SheetName = source.SheetName;
				this.HasMainSetting = source.HasMainSetting;
				this.HasSetting = source.HasSetting;
			}
		}

		#endregion

		#region メンバ変数:private

		/// <summary>アイテムリスト</summary>
		private List<Item> itemList;
		/// <summary>CellValueChangedイベントを処理しないかどうかのフラグ</summary>
		private bool skipCellValueChangedEvent;

		#endregion

		#region Property

		/// <summary>
		/// データリスト
		/// </summary>
		public List<Item> Items {
			get { return this.itemList; }
			set {
				// The dialog keeps its own list and copies the element references into it, so the
				// caller's list object is not held; assigning null leaves the list empty.
				this.itemList.Clear();
				if (value != null) {
					this.itemList.AddRange(value);
				}
			}
		}

		#endregion

		#region Method

		/// <summary>
		/// DataGridViewの初期化
		/// </summary>
		private void InitializeDataGridView() {
			this.dataGridView.Rows.Clear();

			DataGridViewRow row;
			var count = this.itemList.Count;
			// With no items the grid stays empty and the skip flag is never touched.
			if (0 == count) {
				return;
			}
			this.dataGridView.Rows.Add(count);

			// Suppresses propagation while the initial values are written, so setting each row's
			// checkbox does not spread to selected rows.
			this.skipCellValueChangedEvent = true;
			for (var loop = 0; loop < count; loop++) {
				var item = this.itemList[loop];
				row = this.dataGridView.Rows[loop];
				// Every row starts unchecked whatever the item's IsCopied holds.
				row.Cells["ColumnCheck"].Value = false;
				row.Cells["ColumnSheetName"].Value = item.SheetName;
				row.Cells["ColumnHasSetting"].Value = item.HasSetting ? "あり" : "なし";
				// Base-range rows are locked and relabelled, replacing the text set just above.
				if (item.HasMainSetting) {
					row.ReadOnly = true;
					row.Cells["ColumnHasSetting"].Value = "あり(基準範囲)";
					var style = row.DefaultCellStyle;
					style.ForeColor = System.Drawing.SystemColors.GrayText;
					style.BackColor = System.Drawing.SystemColors.Control;
				}
			}
			// Leaves no current cell when the dialog opens.
			this.dataGridView.CurrentCell = null;
			this.skipCellValueChangedEvent = false;
		}

		/// <summary>
		/// DataGridViewからItemリストを取得
		/// </summary>
		/// <returns>Itemリスト</returns>
		private List<Item> GetItemsFromDataGridView() {
			var itemList = new List<Item>();
			// Grid row n is assumed to match itemList[n]: InitializeDataGridView added one row per
			// item in order, and the columns cannot be sorted.
			var count = this.itemList.Count;
			for (var loop = 0; loop < count; loop++) {
				var row = this.dataGridView.Rows[loop];
				var item = new Item();
				item.Copy(this.itemList[loop]);
				// Base-range sheets are never marked, whatever their cell holds.
				if (item.HasMainSetting) {
					item.IsCopied = false;
				} else {
					item.IsCopied = (bool)row.Cells["ColumnCheck"].Value;
				}
				itemList.Add(item);
			}
			return itemList;
		}

		/// <summary>
		/// 全選択・全解除処理
		/// </summary>
		/// <param name="checked">選択フラグ</param>
		private void AllCheckedDataGridViewRow(bool @checked) {
			// Without the flag, each write would fire CellValueChanged and push the value onto the
			// selected rows again.
			this.skipCellValueChangedEvent = true;
			foreach (DataGridViewRow row0 in this.dataGridView.Rows) {
				if (this.itemList[row0.Index].HasMainSetting) {
					continue;
				}
				row0.Cells["ColumnCheck"].Value = @checked;
			}
			this.skipCellValueChangedEvent = false;
		}

		#endregion

		#region イベント

		/// <see cref="Form.OnShown"/>
		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			// The grid is built only here, so Items must be assigned before the dialog is shown.
			this.InitializeDataGridView();
		}

		/// <see cref="Form.OnFormClosing"/>
		protected override void OnFormClosing(FormClosingEventArgs e) {
			base.OnFormClosing(e);
			// Closing any other way leaves itemList unchanged.
			if (this.DialogResult == DialogResult.OK) {
				var itemList = this.GetItemsFromDataGridView();
				// The warning appears only for a sheet that is both marked and already has a
				// setting; marking only sheets without settings closes the dialog silently.
				if (itemList.Exists(itm => (itm.IsCopied && itm.HasSetting))) {
					var result = ValleLia.Application.MessageBox.ShowWarningYesNo("すでに設定のあるシートが選択されています。上書きしますか？", this.Text);
					if (DialogResult.Yes != result) {
						// Cancelling the close keeps the dialog open so the marks can be changed.
						e.Cancel = true;
						return;
					}
				}
				// From now on Items returns the new copies with IsCopied filled in.
				this.itemList = itemList;
			}
		}

		/// <summary>
		/// CellPaintingイベント
		/// </summary>
		/// <param name="sender">イベント発生元オブジェクト</param>
		/// <param name="e">セルの描画情報</param>
		/// <remarks>チェックボックス列を独自に描画する</remarks>
		private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
			// A header cell has a row index of -1 and is drawn normally.
			if (0 > e.RowIndex) {
				return;
			}
			if (e.ColumnIndex == this.dataGridView.Columns["ColumnCheck"].Index) {
				var rect = e.CellBounds;
				var selected = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
				e.PaintBackground(rect, selected);

				// Read-only rows are always drawn as a disabled, unchecked box; other rows follow
				// the cell's bool value.
				var state = this.dataGridView.Rows[e.RowIndex].ReadOnly ? System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled : (!(bool)e.Value ? System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);

				var size = System.Windows.Forms.CheckBoxRenderer.GetGlyphSize(e.Graphics, state);
				var point = new System.Drawing.Point();
				// Centres the box in the cell: with a cell width of 40 and a box width of 13, X =
				// rect.X + 27 / 2 = rect.X + 13.
				point.X = rect.X + ((rect.Width - size.Width) / 2);
				point.Y = rect.Y + ((rect.Height - size.Height) / 2);
				System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(e.Graphics, point, state);

				// Marking the event handled stops the default checkbox from being drawn over the
				// custom one.
				e.Handled = true;
			}
		}

		/// <summary>
		/// CellValueChangedイベント
		/// </summary>
		/// <param name="sender">イベント発生元オブジェクト</param>
		/// <param name="e">セルイベント引数</param>
		/// <remarks>選択された行の状態をチェックにあわせる。</remarks>
		private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
			if (this.skipCellValueChangedEvent) {
				return;
			}
			if (0 > e.RowIndex) {
				return;
			}
			if (e.ColumnIndex == this.dataGridView.Columns["ColumnCheck"].Index) {
				var cell = this.dataGridView["ColumnCheck", e.RowIndex];
				var @checked = (bool)cell.Value;
				// Propagation happens only when the changed row is part of the selection;
				// base-range rows in the selection are skipped.
				if (cell.Selected) {
					this.skipCellValueChangedEvent = true;
					foreach (DataGridViewRow row in this.dataGridView.SelectedRows) {
						if (this.itemList[row.Index].HasMainSetting) {
							continue;
						}
						row.Cells["ColumnCheck"].Value = @checked;
					}
					this.skipCellValueChangedEvent = false;
				}
			}
		}

		/// <summary>
		/// NotSelectColumnCellClickイベント
		/// </summary>
		/// <param name="sender">イベント発生元オブジェクト</param>
		/// <param name="e">セルイベント引数</param>
		/// <remarks>指定された行の状態を反転させる。</remarks>
		private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e) {
			if (0 > e.RowIndex) {
				return;
			}
			// Clicking a column listed in NotSelectColumns (column 0) toggles that row;
			// CellValueChanged then spreads the new value if the row is selected.
			var cell = this.dataGridView["ColumnCheck", e.RowIndex];
			cell.Value = !(bool)cell.Value;
		}

		/// <summary>
		/// CellBeforeSelectイベント
		/// </summary>
		/// <param name="sender">イベント発生元オブジェクト</param>
		/// <param name="e">セルイベント引数</param>
		/// <remarks>選択された行が複数あるときで、選択チェックボックスイベントの時は状態を反転させる。</remarks>
		private void DataGridView_CellBeforeSelect(object sender, ValleLia.Forms.Controls.DataGridViewBeforeSelectCancelEventArgs e) {
			// With one or no selected rows, selection proceeds as usual.
			if (1 >= this.dataGridView.SelectedRows.Count) {
				return;
			}
			if (e.ColumnIndex == this.dataGridView.Columns["ColumnCheck"].Index) {
				foreach (DataGridViewRow row in this.dataGridView.SelectedRows) {
					// Only a click inside the current multi-row selection toggles the row and
					// cancels the selection change, so the other rows stay selected and receive
					// the same value.
					if (e.RowIndex != row.Index) {
						continue;
					}
					var cell = this.dataGridView["ColumnCheck", e.RowIndex];
					cell.Value = !(bool)cell.Value;
					e.Cancel = true;
					break;
				}
			}
		}

		/// <summary>
		/// 全選択ボタンクリック
		/// </summary>
		/// <param name="sender">イベント発生元オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void FlatButtonAllCheck_ButtonClick(object sender, EventArgs e) {
			this.AllCheckedDataGridViewRow(true);
		}

		/// <summary>
		/// 全解除ボタンクリック
		/// </summary>
		/// <param name="sender">イベント発生元オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void FlatButtonAllUncheck_ButtonClick(object sender, EventArgs e) {
			this.AllCheckedDataGridViewRow(false);
		}

		#endregion

	}

}
