/*
 * Extends the layout tab settings dialog with the logic behind its grid. Every dataGridView row
 * carries an ItemData in its Tag: a group, a layout or a viewport. Row order encodes the tree,
 * with layouts following their group and viewports following their layout. Collapsing works only
 * by toggling row visibility, so the scroll and index helpers translate between raw row indexes
 * and positions among visible rows. The getters read the Tags back after UpdateDataGridItemDatas
 * refreshes them, and GetChangedViewNames compares those with database entities to find renamed
 * viewports. Window size, column widths and per-item collapse states go to and from Parameters and
 * cmd.Settings, and OnShown stores a clone of each row's data in backupItems.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	// コマンド「レイアウトタブ設定」のダイアログクラス.
	public partial class LayoutTabSettingDialog : Form
	{
		#region ビュー数の管理.

		// レイアウトのビューポートの名前を変えたデータがあるかどうかを調べる.
		private Dictionary<string, string> GetChangedViewNames()
		{
			// Maps each viewport's current entity name to its new name taken from the grid.
			var names = new Dictionary<string, string>();
			foreach (var viewportData in GetViewportDatas()) {
				// Viewports under a layout whose data is marked Copied are skipped; a layout that
				// GetLayoutData can't find counts as not copied.
				if (IsCopyViewportData(viewportData.LayoutID)) continue;

				// An ID that no longer resolves, or that resolves to an entity that isn't a
				// Viewport, is skipped.
				var entity_tmp = cmd.Database.FindEntity(viewportData.ID);
				if (entity_tmp == null) continue;
				var viewport = entity_tmp as ValleLia.Entities.Drawing.Viewport;
				if (viewport == null) continue;
				var ename = viewport.Name;

				var nname = viewportData.Name;
				//「DependOnLayout」のときは、レイアウト名で「(レイアウト名と同じ)」を置き換える.
				if (nname == "(レイアウト名と同じ)") {
					// The placeholder is replaced by the layout's current name so it compares
					// against the entity's real name. For example, a viewport named "A1" under
					// layout "A1" that holds the placeholder is treated as unchanged. An unknown
					// layout yields an empty string.
					nname = GetViewNameDependOnLayout(viewportData.LayoutID);
				}
				if (ename == nname) continue;

				// Only names with a positive count in privateViewportEntity_Counter are reported;
				// a missing key counts as 0.
				var count = privateViewportEntity_Counter.ContainsKey(ename) ? privateViewportEntity_Counter[ename] : 0;
				if (count <= 0) continue;

				var find = false;
				// Scans Viewports for the entry with the same ID, and excludes the viewport if
				// that entry's ViewportNames contains its own Name. A null ViewportNames stops the
				// scan with find still false.
				foreach (var layoutViewport in Viewports.Values) {
					if (layoutViewport.ID != viewportData.ID) continue;
					if (layoutViewport.ViewportNames == null) break;
					foreach (var nm in layoutViewport.ViewportNames) {
						if (nm == layoutViewport.Name) {
							find = true; break;
						}
					}
				}
				if (find) continue;

				// Only the first renaming recorded for each old name is kept; later ones for the
				// same old name are dropped.
				if (!names.ContainsKey(ename)) {
					names.Add(ename, nname);
				}
			}
			return names;
		}

		// 指定のレイアウトのビューポートがレイアウトのコピーデータかどうかを取得する.
		// レイアウトのコピーデータならtrueを返す.
		private bool IsCopyViewportData(uint layoutID)
		{
			var layoutData = GetLayoutData(layoutID);
			if (layoutData != null) {
				return layoutData.Copied;
			}
			return false;
		}

		// 指定のレイアウトの「レイアウト名と同じ」の場合のビューポートの名前を取得する.
		private string GetViewNameDependOnLayout(uint layoutID)
		{
			var layoutData = GetLayoutData(layoutID);
			if (layoutData != null) {
				return layoutData.Name;
			}
			return "";
		}

		#endregion
		#region 行制御・表示制御.

		// 最初に選択しているアイテムを取得する.
		private int GetFirstSelectedIndex()
		{
			// Returns the lowest selected row index, whether or not the row is visible, or -1 when
			// nothing is selected.
			for (int ix = 0; ix < dataGridView.Rows.Count; ix++) {
				if (dataGridView.Rows[ix].Selected) {
					return ix;
				}
			}
			return -1;
		}

		// 指定位置の次の行を取得する.
		private int GetNextVisibleIndex(int index)
		{
			// Hidden rows are skipped. An out-of-range index, or no later visible row, gives -1.
			// For example, with rows 0..4 and row 2 hidden, GetNextVisibleIndex(1) returns 3.
			if (index >= 0 && index < dataGridView.Rows.Count) {
				for (int ix = index + 1; ix < dataGridView.Rows.Count; ix++) {
					if (dataGridView.Rows[ix].Visible) return ix;
				}
			}
			return -1;
		}

		// 指定位置の前の行を取得する.
		private int GetPrevVisibleIndex(int index)
		{
			// Mirrors GetNextVisibleIndex, walking upward. With row 2 hidden,
			// GetPrevVisibleIndex(3) returns 1, and index 0 always gives -1.
			if (index >= 0 && index < dataGridView.Rows.Count) {
				for (int ix = index - 1; ix >= 0; ix--) {
					if (dataGridView.Rows[ix].Visible) return ix;
				}
			}
			return -1;
		}

		// 指定のインデックスから表示位置を求める.
		// 表示位置は0からはじまり、非表示項目があればその分を詰めた行数となる.
		private int IndexToVisiblePos(int index)
		{
			if (index >= 0 && index < dataGridView.Rows.Count) {
				//指定のインデックスが非表示なら非表示項目なので-1を返す. 
				if (!dataGridView.Rows[index].Visible) return -1;
				// Counts the visible rows before index. For example, with rows 0 and 2 hidden,
				// index 3 gives position 1.
				int visPos = 0;
				for (int ix = 0; ix < index; ix++) {
					//表示項目ならカウントアップ.
					if (dataGridView.Rows[ix].Visible) visPos++;
				}
				return visPos;
			}
			return -1;
}

		// 指定の表示位置からインデックスを求める.
		// 表示位置は0からはじまり、非表示項目があればその分を詰めた行数となる.
		private int VisiblePosToIndex(int pos)
		{
			// Inverse of IndexToVisiblePos: with rows 0 and 2 hidden, position 1 maps to index 3.
			// A negative position, or one past the last visible row, returns -1.
			int visPos = 0;
			int index = -1;
			for (int ix = 0; ix < dataGridView.Rows.Count; ix++) {
				if (dataGridView.Rows[ix].Visible) {
					if (visPos == pos) { index = ix; break; }
					visPos++;
				}
			}
			return index;
		}

		// 指定のインデックスの項目が表示されるように位置合わせをする.
		private void DisplayItem(int index)
		{
			if (index >= 0 && index < dataGridView.Rows.Count) {
				if (!dataGridView.Rows[index].Visible) return;
				// DisplayedRowCount(false) counts only fully shown rows; when none fit there is
				// nothing to align.
				var displayedRows = dataGridView.DisplayedRowCount(false);
				if (displayedRows <= 0) return;

				//一行の場合は指定の項目を表示するように設定.
				if (displayedRows == 1) {
					// With room for only one row, the target simply becomes the first displayed
					// row.
					dataGridView.FirstDisplayedScrollingRowIndex = index;
					return;
				}

				//最初に表示されている表示行のインデックスを取得.
				int firstRowIndex = dataGridView.FirstDisplayedScrollingRowIndex;

				//最後に表示されている表示行のインデックスを取得.
				int lastRowIndex = firstRowIndex;
				// Steps forward displayedRows-1 visible rows from the first displayed row to find
				// the last fully shown one, stopping early at the end of the grid.
				for (int ix = 1; ix < displayedRows; ix++) {
					var nextIndex = GetNextVisibleIndex(lastRowIndex);
					if (nextIndex < 0) break;
					lastRowIndex = nextIndex;
				}

				//表示項目が先頭表示位置より前にある場合.
				if (index <= firstRowIndex) {
					// When the target is at or above the top, one extra visible row above it is
					// brought into view as context. For example, target 5 with row 4 visible
					// scrolls so that row 4 is first. Targets strictly between the first and last
					// displayed rows cause no scrolling.
					var prevIndex = GetPrevVisibleIndex(index);
					index = prevIndex < 0 ? index : prevIndex;
					dataGridView.FirstDisplayedScrollingRowIndex = index;
				} else if (index >= lastRowIndex) {
					//表示項目が最終表示位置より後にある場合.
					var nextIndex = GetNextVisibleIndex(index);
					// When the target is at or below the bottom, the window is placed so the next
					// visible row after the target ends up last: step forward once, then back
					// displayedRows-1 visible rows. For example, with 5 rows fitting, target 10
					// and all rows visible, this gives 11, then back 4 to first row 7, showing
					// 7..11.
					index = nextIndex < 0 ? index : nextIndex;
					for (int ix = 1; ix < displayedRows; ix++) {
						var prevIndex = GetPrevVisibleIndex(index);
						if (prevIndex < 0) break;
						index = prevIndex;
					}
					dataGridView.FirstDisplayedScrollingRowIndex = index;
				}
			}
		}

		#endregion
		#region データテーブル操作.
		
		// テーブルのデータの行を作成する.
		//【引数】
		//	layoutData		レイアウトのデータ.
		// 【戻り値】
		//	作成した行.
		private DataGridViewRow CreateLayoutRow(LayoutData layoutData)
		{
			// Builds nine cells to match the grid's columns. Only the fourth cell gets a value,
			// the paper size; the rest of the dialog reads the LayoutData stored in Tag.
			var row = new DataGridViewRow();

			var cell0 = new DataGridViewTextBoxCell();
			cell0.Value = "";
			row.Cells.Add(cell0);

			var cell1 = new DataGridViewTextBoxCell();
			cell1.Value = "";
			row.Cells.Add(cell1);

			var cell2 = new DataGridViewTextBoxCell();
			cell2.Value = "";
			row.Cells.Add(cell2);

			var cell3 = new DataGridViewTextBoxCell();
			cell3.Value = layoutData.PaperSize;
			row.Cells.Add(cell3);

			var cell4 = new DataGridViewTextBoxCell();
			cell4.Value = "";
			row.Cells.Add(cell4);

			var cell5 = new DataGridViewTextBoxCell();
			cell5.Value = "";
			row.Cells.Add(cell5);

			var cell6 = new DataGridViewTextBoxCell();
			cell6.Value = "";
			row.Cells.Add(cell6);

			var cell7 = new DataGridViewTextBoxCell();
			cell7.Value = "";
			row.Cells.Add(cell7);

			var cell8 = new DataGridViewTextBoxCell();
			cell8.Value = "";
			row.Cells.Add(cell8);

			row.Tag = layoutData;
			return row;
		}

		// 指定のレイアウトにビューポートのデータ追加する.
		public void AddViewport(ValleLia.Drawing.Viewport viewport, bool dependOnLayout, bool @lock)
		{
			// Nothing is added when the viewport is null or its layout has no row in the grid.
			if (viewport == null) return;
			var insertIndex = GetViewportInsertIndex(viewport.Layout.ID);
			if (insertIndex < 0) return;

			//「DependOnLayout」のレイアウトはレイアウト名で置き換える.
			var viewName = viewport.Name;
			if (dependOnLayout) {
				// Stores the placeholder instead of the actual name; GetChangedViewNames later
				// resolves it to the layout name.
				viewName = "(レイアウト名と同じ)";
			}

			//ビューポートのデータ.
			var viewportData = new ViewportData();
			viewportData.ID = viewport.ID;
			viewportData.Name = viewName;
			viewportData.LayoutID = viewport.Layout.ID;
			viewportData.CenterPoint = viewport.Center;
			// PrintSetting is exported only when the ID resolves to a Viewport entity in the
			// database; otherwise it keeps ViewportData's default.
			var viewportEntity = cmd.Database.FindEntity(viewport.ID) as ValleLia.Entities.Drawing.Viewport;
			if (viewportEntity != null) {
				viewportData.PrintSetting = viewportEntity.ExportPrintSetting();
			}
			viewportData.CommonTopPlane = viewport.CommonTopPlane;
			viewportData.Lock = @lock;

			//行に設定する.
			var newRow = CreateViewportRow(viewportData);
			// Inserting at this index places the new viewport after all existing rows of its
			// layout.
			dataGridView.Rows.Insert(insertIndex, newRow);
		}

		// 指定のレイアウトのビューポートを追加する位置を取得する.(グループ対応).
		private int GetViewportInsertIndex(uint layoutID)
		{
			// Finds the layout's row, then the next layout or group row after it; that row's index
			// is where the viewport goes. For example, rows [G, L1, V, L2] with L1's ID give 3. If
			// the layout is the last header, the row count is returned; if the layout isn't found,
			// the result is -1.
			int insertIndex = -1;
			bool find = false;
			for (int ix = 0; ix < dataGridView.Rows.Count; ix++) {
				var itemData = (ItemData)dataGridView.Rows[ix].Tag;
				if (itemData is LayoutData || itemData is LayoutGroupData) {
					if (find) {
						insertIndex = ix;
						break;
					} else {
						if (itemData is LayoutData) {
							if (((LayoutData)itemData).ID == layoutID) {
								find = true;
							}
						}
					}
				}
			}
			if (find) {
				if (insertIndex < 0) insertIndex = dataGridView.Rows.Count;
				return insertIndex;
			}
			return insertIndex;
		}

		// テーブルのデータの行を作成する.
		//【引数】
		//	viewportData		ビューポートのデータ.
		// 【戻り値】
		//	作成した行.
		private DataGridViewRow CreateViewportRow(ViewportData viewportData)
		{
			// Same nine empty cells as a layout row; the ViewportData is kept only in Tag.
			var row = new DataGridViewRow();

			var cell0 = new DataGridViewTextBoxCell();
			cell0.Value = "";
			row.Cells.Add(cell0);

			var cell1 = new DataGridViewTextBoxCell();
			cell1.Value = "";
			row.Cells.Add(cell1);

			var cell2 = new DataGridViewTextBoxCell();
			cell2.Value = "";
			row.Cells.Add(cell2);

			var cell3 = new DataGridViewTextBoxCell();
			cell3.Value = "";
			row.Cells.Add(cell3);

			var cell4 = new DataGridViewTextBoxCell();
			cell4.Value = "";
			row.Cells.Add(cell4);

			var cell5 = new DataGridViewTextBoxCell();
			cell5.Value = "";
			row.Cells.Add(cell5);

			var cell6 = new DataGridViewTextBoxCell();
			cell6.Value = "";
			row.Cells.Add(cell6);

			var cell7 = new DataGridViewTextBoxCell();
			cell7.Value = "";
			row.Cells.Add(cell7);

			var cell8 = new DataGridViewTextBoxCell();
			cell8.Value = "";
			row.Cells.Add(cell8);

			row.Tag = viewportData;
			return row;
		}

		#endregion
		#region 取得.
		// 現在のグループ名を取得する.
		public List<string> GetGroups()
		{
			// Collects group names in row order straight from the Tags, without first calling
			// UpdateDataGridItemDatas as the other getters do. Duplicate names are kept.
			var groups = new List<string>();

			for (int ix = 0; ix < dataGridView.Rows.Count; ix++) {
				var itemData = (ItemData)dataGridView.Rows[ix].Tag;
				if (itemData is LayoutGroupData) {
					groups.Add(itemData.Name);
				}
			}

			return groups;
		}

		// レイアウトのデータを取得する.
		public List<LayoutData> GetLayoutDatas()
		{
			// UpdateDataGridItemDatas runs first so the Tags reflect the grid's current edits. The
			// list holds the Tag objects themselves, in row order.
			UpdateDataGridItemDatas();

			//現在のグリッドの設定でデータを作り直して取得する(アクセス用).
			List<LayoutData> layoutDatas = new List<LayoutData>();
			for (int ix = 0; ix < dataGridView.Rows.Count; ix++) {
				var layoutData = dataGridView.Rows[ix].Tag as LayoutData;
				if (layoutData != null) {
					layoutDatas.Add(layoutData);
				}
			}
			return layoutDatas;
		}

		// ビューポートのデータを取得する.
		public List<ViewportData> GetViewportDatas()
		{
			// Same refresh-then-collect pattern as GetLayoutDatas, keeping only ViewportData rows
			// in row order.
			UpdateDataGridItemDatas();

			//現在のグリッドの設定でデータを作り直して取得する(アクセス用).
			List<ViewportData> viewportDatas = new List<ViewportData>();
			for (int ix = 0; ix < dataGridView.Rows.Count; ix++) {
				var viewportData = dataGridView.Rows[ix].Tag as ViewportData;
				if (viewportData != null) {
					viewportDatas.Add(viewportData);
				}
			}
			return viewportDatas;
		}

		#endregion
		#region パラメータ.

		// ダイアログのパラメータを取得する.
		public void RestoreDialogState()
		{
			// Each column width is read under a fixed key, falling back to the column's current
			// width. These keys must match the ones SaveDialogState writes.
			string id = "Cmd.Drawing.LayoutTabSettingDialog.DialogSize2";
			Parameters.GetWindowSize(id, this);
			var w = this.nameColumn;
			nameColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.Name", w.Width, false);
			w = colorColumn;
			colorColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.Color", w.Width, false);
			w = visibleColumn;
			visibleColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.Visible", w.Width, false);
			w = paperSizeColumn;
			paperSizeColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.PaperSize", w.Width, false);
			w = scaleColumn;
			scaleColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.Scale", w.Width, false);
			w = viewOnlyColumn;
			viewOnlyColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.ViewOnly", w.Width, false);
			w = centerPosColumn;
			centerPosColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.CenterPos", w.Width, false);
			w = framePrintColumn;
			framePrintColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.FramePrint", w.Width, false);
			w = viewportNamePrintColumn;
			viewportNamePrintColumn.Width = Parameters.GetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.ViewportNamePrint", w.Width, false);
		}

		// ダイアログのパラメータを保存する.
		public void SaveDialogState()
		{
			// Writes the same keys that RestoreDialogState reads, so a new column has to be added
			// to both.
			string id = "Cmd.Drawing.LayoutTabSettingDialog.DialogSize2";
			Parameters.SetWindowSize(id, this);
			var w = this.nameColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.Name", w.Width);
			w = colorColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.Color", w.Width);
			w = visibleColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.Visible", w.Width);
			w = paperSizeColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.PaperSize", w.Width);
			w = scaleColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.Scale", w.Width);
			w = viewOnlyColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.ViewOnly", w.Width);
			w = centerPosColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.CenterPos", w.Width);
			w = framePrintColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.FramePrint", w.Width);
			w = viewportNamePrintColumn;
			Parameters.SetDots("Cmd.Drawing.LayoutTabSettingDialog.ColW.ViewportNamePrint", w.Width);
		}

		// コマンドパラメータを取得する.
		public void AcquireParameters()
		{
			// Walks bottom-up so each layout's collapse state is applied before its group's.
			// GroupExpand on the group then sees each layout's Collapse flag and keeps a collapsed
			// layout's viewports hidden. With no stored setting, groups default to expanded and
			// layouts to collapsed.
			for (int ix = dataGridView.Rows.Count - 1; ix >= 0; ix--) {
				var itemData = (ItemData)dataGridView.Rows[ix].Tag;
				if (itemData is LayoutGroupData) {
					//折り畳み状態を設定.
					var key = "Commands.Drawing.LayoutTabSettingDialog.LayoutGroup.Collapse." + itemData.Name;
					var collapse = cmd.Settings.ContainsKey(key) ? cmd.Settings.get_Boolean(key) : false;
					GroupExpand(ix, collapse ? false : true);
				} else if (itemData is LayoutData) {
					var key = "Commands.Drawing.LayoutTabSettingDialog.Layout.Collapse." + ((LayoutData)itemData).ID.ToString();
					var collapse = cmd.Settings.ContainsKey(key) ? cmd.Settings.get_Boolean(key) : true;
					GroupExpand(ix, collapse ? false : true);
				}
			}
		}

		// コマンドパラメータを更新する.
		public void UpdateParameters()
		{
			var prefix = "Commands.Drawing.LayoutTabSettingDialog.";
			// All keys under the prefix are removed first, so entries for removed groups or
			// layouts don't linger. Then each group's state is stored by name and each layout's by
			// ID, which are the keys AcquireParameters reads.
			cmd.Settings.RemoveStartsWith(prefix);

			for (int ix = 0; ix < dataGridView.Rows.Count; ix++) {
				var itemData = (ItemData)dataGridView.Rows[ix].Tag;
				if (itemData is LayoutGroupData) {
					var groupData = (LayoutGroupData)itemData;
					var key = "Commands.Drawing.LayoutTabSettingDialog.LayoutGroup.Collapse." + itemData.Name;
					var value = groupData.Collapse;
					cmd.Settings.set_Boolean(key, value);
				} else if (itemData is LayoutData) {
					var layoutData = (LayoutData)itemData;
					var key = "Commands.Drawing.LayoutTabSettingDialog.Layout.Collapse." + layoutData.ID.ToString();
					var value = layoutData.Collapse;
					cmd.Settings.set_Boolean(key, value);
				}
			}
		}

		// 折り畳み・展開.
		//【引数】
		//	index		項目のインデックス.
		//	expand		展開状態にするならtrue.
		private void GroupExpand(int index, bool expand)
		{
			// Out-of-range indexes and viewport rows are ignored, since only group and layout rows
			// carry a Collapse flag.
			if (index < 0 || index >= dataGridView.Rows.Count) return;
			var itemData = (ItemData)dataGridView.Rows[index].Tag;
			bool isGroup = (itemData is LayoutGroupData);
			bool isLayout = (itemData is LayoutData);

			if (isGroup) {
				((LayoutGroupData)itemData).Collapse = expand ? false : true;
			} else if (isLayout) {
				((LayoutData)itemData).Collapse = expand ? false : true;
			} else {
				return;
			}

			// While a group expands, prevCollapse holds the Collapse flag of the last layout
			// passed, so that layout's viewports stay hidden if it is collapsed. Collapsing a
			// group hides everything up to the next group row.
			bool prevCollapse = false;
			for (int ix = index + 1; ix < dataGridView.Rows.Count; ix++) {
				var nextItemData = (ItemData)dataGridView.Rows[ix].Tag;
				if (isGroup) {
					// A group's range ends at the next group row.
					if (nextItemData is LayoutGroupData) break;
					if (nextItemData is LayoutData) {
						prevCollapse = ((LayoutData)nextItemData).Collapse;
						dataGridView.Rows[ix].Visible = expand;
					} else {
						if (prevCollapse && expand) {
						} else {
							dataGridView.Rows[ix].Visible = expand;
						}
					}
				} else if (isLayout) {
					// A layout's range ends at the next layout or group row, so only its own
					// viewports are toggled.
					if (nextItemData is LayoutData) break;
					if (nextItemData is LayoutGroupData) break;
					dataGridView.Rows[ix].Visible = expand;
				}
			}
		}

		#endregion

		// 項目のデータをバックアップする.
		protected override void OnShown(EventArgs e)
		{
			// Once the form is shown, a Clone of each row's ItemData is stored in backupItems in
			// row order, before any editing in the grid.
			base.OnShown(e);

			backupItems = new List<ItemData>();
			for (int ix = 0; ix < dataGridView.Rows.Count; ix++) {
				var itemData = (ItemData)dataGridView.Rows[ix].Tag;
				backupItems.Add(itemData.Clone());
			}
		}
	}
}
