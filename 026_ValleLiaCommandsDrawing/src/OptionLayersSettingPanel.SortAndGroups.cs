/*
 * Paints and measures three owner-drawn layer-grid cells (pattern, CG colour, division) and
 * manages the grid's layer sorting, layer groups, selection, Excel column mapping and default tab
 * setup. Each Draw*Cell method records the widest content it has drawn in columnMaxWidths, keyed
 * by column index. SetCulumnMinWidths seeds that map from header widths, and GetCulumnMaxWidth
 * reads it back. Group edits, sorting and deletions change layerItems, the folder trees or
 * CurrentLayerGroups. They then rebuild the rows with the same sequence: SaveExpandFolder, then
 * InitDataGridView, then LoadExpandFolder, so folder expansion survives the rebuild.
 */
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ControlPaint = ValleLia.Forms.ControlPaint;

namespace ValleLia.Commands.Drawing
{
	public partial class OptionLayersSettingPanel : UserControl, ILocalSettingsLayerCreateItemsPanel, ISharingSettingsPanel
	{
		/// <summary>
		/// Uses the panel's Patterns unless the layer has a positive ExternalID that is present in
		/// externalItems; then that external item's patterns are used. Rows that are not layers,
		/// such as folders, only get the background fill.
		/// </summary>
		private void DrawPatternCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
		{
			PatternsEx ps = Patterns;
			LayerItem li = item as LayerItem;
			if (li != null) {
				if (0 < li.ExternalID) {
					if (externalItems != null && externalItems.ContainsKey(li.ExternalID)) {
						ps = externalItems[li.ExternalID].Patterns;
					}
				}
				short c1 = li.PenPattern;
				short c2 = li.SinglePenPattern;
				Color color1 = foreColor;
				Color color2 = foreColor;
				// When a print design is active, its positive pen values replace the layer's own
				// values. A zero or negative value keeps the layer value but draws it in gray.
				if (activeMask != null && activeMask.PrintDesignItem != null) {
                                        PrintDesign pe = new PrintDesign();
                                        activeMask.PrintDesignItem.GetPrintDesign(li, pe);
                                        short c = pe.PenPattern;
                                        if (0 < c) {
                                                c1 = c;
					} else {
						color1 = Color.Gray;
					}
					short s = pe.SinglePenPattern;
                                        if (0 < s) {
                                                c2 = s;
					} else {
						color2 = Color.Gray;
					}
				}
				// Pattern numbers that the chosen table does not contain fall back to pattern 1,
				// so drawing and measuring always have a valid entry.
				c1 = ps.Contains(c1) ? c1 : (short)1;
				c2 = ps.Contains(c2) ? c2 : (short)1;
				int width;
				// Facilities layers that use a single pen are drawn as "single / pen" from left to
				// right, and each piece moves the rectangle right by its measured width.
				if (li.Category == LayerInfo.LayerCategory.Facilities && UseSingle(li)) {
					Rectangle cellRect = e.CellBounds;
					ControlPaint.DrawPatternItem(e.Graphics, ps, c2, 0, e.CellStyle.Font, cellRect, color2, backColor);
					Size size = ControlPaint.MeasurePatternItem(ps, c2, 0, e.CellStyle.Font);
					int w = size.Width;
					cellRect.X += w;
					cellRect.Width -= w;
					// When no room is left, drawing is skipped, but measuring still goes on. For
					// example, widths of 30 + 6 + 40 give 76 even in a 50-pixel cell, so the
					// recorded width is the full content width, not the clipped width.
					if (0 < cellRect.Width) {
						string text = "/";
						ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, cellRect, foreColor, backColor);
					}
					size = ControlPaint.MeasureTextItem("/", e.CellStyle.Font);
					int s = size.Width;
					cellRect.X += s;
					cellRect.Width -= s;
					if (0 < cellRect.Width) {
						ControlPaint.DrawPatternItem(e.Graphics, ps, c1, 0, e.CellStyle.Font, cellRect, color1, backColor);
					}
					size = ControlPaint.MeasurePatternItem(ps, c1, 0, e.CellStyle.Font);
					int p = size.Width;
					cellRect.X += p;
					cellRect.Width -= p;
					Rectangle fullCellRect = e.CellBounds;
					width = cellRect.X - fullCellRect.X;
				} else {
					Rectangle cellRect = e.CellBounds;
					ControlPaint.DrawPatternItem(e.Graphics, ps, c1, 0, e.CellStyle.Font, cellRect, color1, backColor);
					Size size = ControlPaint.MeasurePatternItem(ps, c1, 0, e.CellStyle.Font);
					width = size.Width;
				}
                                // Keeps a running maximum for column 6. This is how
                                // GetCulumnMaxWidth learns the widest pattern drawn so far.
                                if (!columnMaxWidths.ContainsKey(6)) {
					columnMaxWidths[6] = width;
				} else if (columnMaxWidths[6] < width) {
					columnMaxWidths[6] = width;
				}
			} else {
				Rectangle cellRect = e.CellBounds;
				ControlPaint.FillRectangle(e.Graphics, cellRect, backColor);
			}
			GC.KeepAlive(this);
		}

		private void DrawCGColorCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
		{
			LayerItem li = item as LayerItem;
			if (li != null) {
				uint cgColor = li.CGColor;
				int width;
				// A CGColor of 0 means none is set. The pen colour's shading colour is shown
				// instead, using index 1 when the pen index is not enabled, and drawn through the
				// overload with the extra true flag.
				if (cgColor == 0) {
					short penColor = li.PenColor;
					penColor = Application.ColorSettings.ShadingColors.IsEnableIndex(penColor) ? penColor : (short)1;
					cgColor = (uint)Application.ColorSettings.ShadingColors[penColor].Color.ToArgb();
	                                Rectangle cellRect = e.CellBounds;
					ControlPaint.DrawCGColorItem(e.Graphics, true, cgColor, e.CellStyle.Font, cellRect, foreColor, backColor);
					Size size = ControlPaint.MeasureCGColorItem(true, cgColor, e.CellStyle.Font);
					width = size.Width;
				} else {
	                                Rectangle cellRect = e.CellBounds;
					ControlPaint.DrawCGColorItem(e.Graphics, cgColor, e.CellStyle.Font, cellRect, foreColor, backColor);
					Size size = ControlPaint.MeasureCGColorItem(cgColor, e.CellStyle.Font);
					width = size.Width;
				}
                                // Same running maximum as the pattern cell, kept under column 9.
                                if (!columnMaxWidths.ContainsKey(9)) {
					columnMaxWidths[9] = width;
				} else if (columnMaxWidths[9] < width) {
					columnMaxWidths[9] = width;
				}
			} else {
				Rectangle cellRect = e.CellBounds;
				ControlPaint.FillRectangle(e.Graphics, cellRect, backColor);
			}
			GC.KeepAlive(this);
		}

		private void DrawEntityDivisionCell(Item item, DataGridViewCellPaintingEventArgs e, Color foreColor, Color backColor)
		{
			LayerItem li = item as LayerItem;
			if (li != null) {
				// Looks up the display name for the division in the value list stored under this
				// key. An empty result falls back to the raw Division text.
				string key = "ChangeLayerDialog.Division";
				string name = Application.ValueLists[key].get_NameOfValue(li.Division);
				if (string.IsNullOrEmpty(name)) {
					name = li.Division;
				}
                                Rectangle cellRect = e.CellBounds;
				ControlPaint.DrawTextItem(e.Graphics, name, e.CellStyle.Font, cellRect, foreColor, backColor);
				Size size = ControlPaint.MeasureTextItem(name, e.CellStyle.Font);
				int width = size.Width;
				if (!columnMaxWidths.ContainsKey(8)) {
					columnMaxWidths[8] = width;
				} else if (columnMaxWidths[8] < width) {
					columnMaxWidths[8] = width;
				}
			} else {
				Rectangle cellRect = e.CellBounds;
				ControlPaint.FillRectangle(e.Graphics, cellRect, backColor);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns 0 for an index outside the grid. For a valid index it returns the recorded
		/// content width, or the column's current width when nothing has been recorded.
		/// </summary>
		private int GetCulumnMaxWidth(int columnIndex)
		{
			if (columnIndex < 0 || dataGridView.ColumnCount <= columnIndex) {
				GC.KeepAlive(this);
				return 0;
			}
			if (columnMaxWidths.ContainsKey(columnIndex)) {
				int width = columnMaxWidths[columnIndex];
				GC.KeepAlive(this);
				return width;
			} else {
				int width = dataGridView.Columns[columnIndex].Width;
				GC.KeepAlive(this);
				return width;
			}
		}

                /// <summary>
                /// Clears every recorded width and starts each column at its header text width plus
                /// 8. A 52-pixel header, for example, starts at 60, so later cell draws can only
                /// raise it.
                /// </summary>
                private void SetCulumnMinWidths()
                {
                        columnMaxWidths.Clear();
                        for (int columnIndex = 0; columnIndex < dataGridView.ColumnCount; columnIndex++) {
                                int width = ControlPaint.MeasureTextItem(dataGridView.Columns[columnIndex].HeaderText, dataGridView.Font).Width + 8;
                                columnMaxWidths[columnIndex] = width;
                        }
                        GC.KeepAlive(this);
                }

		/// <summary>
		/// Depth-first: sorts this folder's layers, then recurses into each subfolder. A null
		/// folder is ignored.
		/// </summary>
		private void SortLayer(FolderItem folder)
		{
			if (folder != null) {
				folder.Layers.Sort();
				foreach (FolderItem f in folder.Folders) {
					SortLayer(f);
				}
			}
		}

		/// <summary>
		/// Both the local and external trees are sorted, and then the rows are rebuilt, because
		/// InitDataGridView recreates them from the folder trees.
		/// </summary>
		private void SortLayer()
		{
			SortLayer(rootFolder);
			SortLayer(externalRootFolder);
			SaveExpandFolder(TabIndex);
			InitDataGridView();
			LoadExpandFolder(TabIndex);
		}

		private int GetGroupIndex(string groupName)
		{
			int index = GetLayerGroups().IndexOf(groupName);
			GC.KeepAlive(this);
			return index;
		}

		/// <summary>
		/// Collects the distinct, non-empty group names of local layers (ExternalID 0) in the order
		/// they are first seen. Null or empty layerItems does nothing.
		/// </summary>
		private void UpdateGroupNames()
		{
			if (layerItems != null && 0 < layerItems.Count) {
				List<string> names = new List<string>();
				foreach (LayerItem li in layerItems) {
					if (li.ExternalID == 0) {
						string n = li.GroupName;
						if (!string.IsNullOrEmpty(n) && !names.Contains(n)) {
							names.Add(n);
						}
					}
				}
				// On non-external tabs, names missing from CurrentLayerGroups are added in sorted
				// order. For example, missing "C" and "A" are added as A then C.
				if (!CurrentTabSetting.IsExternal()) {
					List<string> missingNames = new List<string>();
					foreach (string name in names) {
						if (!CurrentLayerGroups.Contains(name)) {
							missingNames.Add(name);
						}
					}
					missingNames.Sort();
					for (int i = 0; i < missingNames.Count; i++) {
                                                CurrentLayerGroups.Add(missingNames[i], true);
					}
				}
				GC.KeepAlive(this);
			} else {
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Searches this folder's layers first, then recurses into subfolders, and stops at the
		/// first layer whose group name matches.
		/// </summary>
		private bool IsGroupUsed(string groupName, FolderItem folder)
		{
			foreach (LayerItem layer in folder.Layers) {
				if (layer.GroupName == groupName) {
					GC.KeepAlive(this);
					return true;
				}
			}
			foreach (FolderItem f in folder.Folders) {
				if (IsGroupUsed(groupName, f)) {
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A null name is searched as an empty string. Only the local rootFolder tree is searched.
		/// </summary>
		private bool IsGroupUsed(string groupName)
		{
			if (groupName == null) {
				groupName = "";
			}
			GC.KeepAlive(this);
			return IsGroupUsed(groupName, rootFolder);
		}

		/// <summary>
		/// Works out where pasted items go from the visible selected rows. One selected folder
		/// returns that folder. Layers that all share one parent return that parent.
		/// </summary>
		private FolderItem GetPasteFolder()
		{
			FolderItem folder = null;
			FolderItem parent = null;
			foreach (DataGridViewRow row in dataGridView.SelectedRows) {
				if (!row.Visible) {
					continue;
				}
				Item item = (Item)row.Tag;
				if (item != null) {
					if (item.IsFolder) {
						// A second folder makes the target ambiguous, so null is returned.
						if (folder != null) {
							GC.KeepAlive(this);
							return null;
						}
						folder = (FolderItem)item;
					} else {
						// Layers with different parents also give null.
						if (parent != null) {
							if (parent == item.Parent) {
								continue;
							}
							GC.KeepAlive(this);
							return null;
						}
						parent = item.Parent;
					}
				}
			}
			if (folder != null) {
				// Selecting both a folder and layers gives null. An empty selection returns null
				// as well, because parent is still null.
				if (parent != null) {
					GC.KeepAlive(this);
					return null;
				}
				return folder;
			}
			return parent;
		}

		private List<ExcelColumnItem> GetExcelItems(ExcelReportCtrl excel, string[] titles, int[] listViewColumnNos, Dictionary<string, bool> flags)
		{
			// For each display position j, finds the model column whose DisplayIndex is j. Columns
			// at display positions 2, 0, 1 give oldColumnNos [1, 2, 0].
			List<int> oldColumnNos = new List<int>();
			for (int j = 0; j < dataGridView.ColumnCount; j++) {
				int i;
				for (i = 0; i < dataGridView.ColumnCount; i++) {
					if (dataGridView.Columns[i].DisplayIndex == j) {
						break;
					}
				}
				if (i < dataGridView.ColumnCount) {
					oldColumnNos.Add(i);
				}
			}
			List<ExcelColumnItem> items = new List<ExcelColumnItem>();
			int columnNo = 0;
			// Walks the columns in display order and creates one item per matching
			// listViewColumnNos entry. Display defaults to false when flags lacks the title. The
			// copy column comes from the Excel cell "**" + title, and paste columns are numbered
			// 0, 1, 2 in creation order.
			for (int k = 0; k < oldColumnNos.Count; k++) {
				for (int i = 0; i < listViewColumnNos.Length; i++) {
					int lvColumnNo = listViewColumnNos[i];
					if (oldColumnNos[k] == lvColumnNo) {
						ExcelColumnItem item = new ExcelColumnItem();
						item.Name = titles[i];
						item.DataGridColumnNo = listViewColumnNos[i];
						if (flags.ContainsKey(item.Name)) {
							item.Display = flags[item.Name];
						} else {
							item.Display = false;
						}
						Point pos = excel.GetCellPos("**" + titles[i]);
						item.CopyExcelColumnNo = pos.X;
						item.PasteExcelColumnNo = columnNo++;
						items.Add(item);
					}
				}
			}
			// Adds one more item for titles[1] after all the others. Here flags is read with the
			// dictionary indexer, so flags must contain titles[1].
			ExcelColumnItem li = new ExcelColumnItem();
			li.Name = titles[1];
			li.DataGridColumnNo = listViewColumnNos[1];
			li.Display = flags[li.Name];
			Point lPos = excel.GetCellPos("**" + titles[1]);
			li.CopyExcelColumnNo = lPos.X;
			li.PasteExcelColumnNo = columnNo;
			items.Add(li);
			GC.KeepAlive(this);
			return items;
		}

		private void SelectDivisionRows(string division)
		{
			// noSelectionEvent stays true while the selection is rebuilt and is cleared before
			// SetButtonEnable.
			noSelectionEvent = true;
			List<DataGridViewRow> rows = new List<DataGridViewRow>();
			// Without Ctrl or Shift, the new division replaces the current selection; with either
			// key held, the existing selection is kept as well.
			if (!(Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift)) {
				dataGridView.ClearSelection();
			}
			for (int i = 0; i < dataGridView.RowCount; i++) {
				LayerItem layer = dataGridView.Rows[i].Tag as LayerItem;
				// Matching layers are expanded so they can become visible. Rows that are already
				// visible and selected are carried along in the list.
				if (layer != null && layer.Division == division) {
					rows.Add(dataGridView.Rows[i]);
					layer.Expand();
				} else if (dataGridView.Rows[i].Visible && dataGridView.Rows[i].Selected) {
					rows.Add(dataGridView.Rows[i]);
				}
			}
			// Row visibility is recomputed after expanding, so the current cell goes to the first
			// collected row that is really visible.
			UpdateDataGridHide();
			if (1 <= rows.Count) {
				for (int i = 0; i < rows.Count; i++) {
					if (rows[i].Visible) {
						dataGridView.CurrentCell = rows[i].Cells[0];
						break;
					}
				}
				for (int i = 0; i < rows.Count; i++) {
					rows[i].Selected = true;
				}
			}
			noSelectionEvent = false;
			SetButtonEnable();
		}

		/// <summary>
		/// Builds seven tabs. Index 3 is the group tab and all the others are normal tabs.
		/// currentTabIndex -1 marks that no tab has been applied yet.
		/// </summary>
		private void InitializeTabDefault()
		{
			tabSettings = new List<TabSetting>();
			for (int i = 0; i < 7; i++) {
				tabSettings.Add(new TabSetting());
				if (i != 3) {
					tabSettings[i].InitializeNormalTab();
				} else {
					tabSettings[3].InitializeGroupTab();
				}
			}
			SyncFacilitySorter(2);
			tabSettings[0].Name = "General-purpose";
			tabSettings[0].Categories.Add(LayerInfo.LayerCategory.Architecture);
			tabSettings[0].HideColumns.Add("用途");
			tabSettings[0].HideColumns.Add("材料");
			tabSettings[0].HideColumns.Add("区分");
			// For the first two tabs, sort levels 1 to 3 are set, and level 0 is left as
			// InitializeNormalTab leaves it.
			tabSettings[0].SortKeys[1] = "レイヤー名";
			tabSettings[0].SortKeys[2] = TypeKey_CR;
			tabSettings[0].SortKeys[3] = AttachmentKey;

			tabSettings[1].Name = "Building";
			tabSettings[1].Categories.Add(LayerInfo.LayerCategory.Structure);
			tabSettings[1].HideColumns.Add("用途");
			tabSettings[1].HideColumns.Add("材料");
			tabSettings[1].HideColumns.Add("区分");
			tabSettings[1].SortKeys[1] = "レイヤー名";
			tabSettings[1].SortKeys[2] = TypeKey_CR;
			tabSettings[1].SortKeys[3] = AttachmentKey;

			tabSettings[2].Name = "Facilities";
			tabSettings[2].Categories.Add(LayerInfo.LayerCategory.Facilities);

			tabSettings[3].Name = "Group";
			tabSettings[3].FolderKey = "グループ";

			tabSettings[4].Name = "Air conditioning";
			tabSettings[4].Categories.Add(LayerInfo.LayerCategory.Facilities);
			tabSettings[4].Divisions.Add("空調－配管");
			tabSettings[4].Divisions.Add("空調－ダクト");

			tabSettings[5].Name = "Sanitary";
			tabSettings[5].Categories.Add(LayerInfo.LayerCategory.Facilities);
			tabSettings[5].Divisions.Add("衛生－給排水");
			tabSettings[5].Divisions.Add("衛生－消火");
			tabSettings[5].Divisions.Add("衛生－ガス");

			tabSettings[6].Name = "Electricity";
			tabSettings[6].Categories.Add(LayerInfo.LayerCategory.Facilities);
			tabSettings[6].Divisions.Add("電気");

			currentTabIndex = -1;
		}

		/// <summary>
		/// Returns the first layer whose Name equals layerName, or null when none matches.
		/// </summary>
		private LayerItem FindLayerItem(string filename, string layerName)
		{
			foreach (LayerItem li in layerItems) {
				if (li.Name == layerName) {
					GC.KeepAlive(this);
					return li;
				}
			}
			return null;
		}

		/// <summary>
		/// "Unset group" cannot be deleted. Any other group is removed, and local layers in it are
		/// moved to "Unset group"; external layers are not changed.
		/// </summary>
		private void DeleteGroup(string groupName)
		{
			if (groupName == "Unset group") {
				GC.KeepAlive(this);
				return;
			}
			CurrentLayerGroups.Remove(groupName);
			foreach (LayerItem li in layerItems) {
				if (li.ExternalID == 0) {
					if (!string.IsNullOrEmpty(li.GroupName) && li.GroupName == groupName) {
						li.GroupName = "Unset group";
					}
				}
			}
			GC.KeepAlive(this);
		}

		private void EditSelectedLayerGroup()
		{
			// Collects the local layers from the visible selected rows. On the group tab, a
			// selected folder adds itself and all its layers, with duplicates skipped.
			List<LayerItem>layers = new List<LayerItem>();
			List<FolderItem> folders = new List<FolderItem>();
			foreach (DataGridViewRow row in dataGridView.SelectedRows) {
				if (!row.Visible) {
					continue;
				}
				LayerItem layer = row.Tag as LayerItem;
				if (layer != null) {
					if (layer.ExternalID == 0) {
						layers.Add(layer);
					}
				} else if (CurrentTabSetting.IsGroup()) {
					FolderItem folder = row.Tag as FolderItem;
					if (folder != null) {
						folders.Add(folder);
						for (int i = 0; i < folder.Layers.Count; i++) {
							if (!layers.Contains(folder.Layers[i])) {
								layers.Add(folder.Layers[i]);
							}				
						}
					}
				}
			}
			if (folders.Count + layers.Count <= 0) {
				GC.KeepAlive(this);
				return;
			}
			// Nothing is done when nothing is selected or when the parent dialog refuses edit
			// mode.
			if (!parentDialog.EnterEditMode()) {
				GC.KeepAlive(this);
				return;
			}
			LayerGroupSettingDialog dlg = new LayerGroupSettingDialog();
			dlg.GroupNames = CurrentLayerGroups.GetGroupNameList();
			string name = "";
			// The dialog's starting name is the common group name of the layers, or null when they
			// differ.
			if (0 < layers.Count) {
				name = layers[0].GroupName;
				for (int i = 1; i < layers.Count; i++) {
					if (name != null && name != layers[i].GroupName) {
						name = null;
						break;
					}
				}
			}
			// Folder names must also match that name, or the first folder's name when no layers
			// were selected. Layers in "A" plus a folder "B" give null.
			if (0 < folders.Count) {
				int init = 0;
				if (layers.Count == 0) {
					name = folders[0].Name;
					init = 1;
				}
				for (int i = init; i < folders.Count; i++) {
					if (name != null) {
						string n = folders[i].Name;
						if (name != n) {
							name = null;
							break;
						}
					}
				}
			}
			dlg.GroupName = name;
			if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK) {
				name = dlg.GroupName;
				// An empty result from the dialog is stored as "Unset group".
				if (string.IsNullOrEmpty(name)) {
					name = "Unset group";
				}
				foreach (LayerItem layer in layers) {
					if (layer.ExternalID == 0) {
						if (name != null) {
							layer.GroupName = name;
							layer.GroupIndex = GetGroupIndex(name);
						}
						// The parent's layer list is sorted again after each change, because the
						// group affects sort order.
						layer.Parent.Layers.Sort();
					}
				}
				for (int i = 0; i < folders.Count; i++) {
                                        int index = CurrentLayerGroups.IndexOf(folders[i].Name);
					// A renamed group folder merges into an existing group of the new name by
					// removing its own entry. Otherwise the group entry is renamed in place.
					if (0 <= index && index != ushort.MaxValue && folders[i].Name != name) {
						if (CurrentLayerGroups.Contains(name)) {
                                                        CurrentLayerGroups.RemoveAt(index);
						} else {
                                                        CurrentLayerGroups[index].Name = name;
						}
					}
				}
                                // The scroll row is captured before the rows are rebuilt and
                                // restored afterwards, so the view does not jump.
                                int scrollRowIndex = dataGridView.FirstDisplayedScrollingRowIndex;
				UpdateGroupNames();
				SaveExpandFolder(TabIndex);
				InitDataGridView();
				LoadExpandFolder(TabIndex);
				SetFirstDisplayedScrollingRowIndex(scrollRowIndex);
				// Parents of layers that are still selected are expanded, and then visibility is
				// recomputed.
				foreach (DataGridViewRow row in dataGridView.SelectedRows) {
					LayerItem layer = row.Tag as LayerItem;
					if (layer != null) {
						layer.Parent.Expand = true;
					}
				}
				UpdateDataGridHide();
			}
		}

		/// <summary>
		/// A column is identified by its Tag text when it has one, otherwise by its header text.
		/// Only the column matching the primary sort key SortKeys[0] shows a glyph: Descending
		/// normally, and Ascending when SortReverse is set.
		/// </summary>
		private void SetColumnSortGlyph()
		{
			foreach (DataGridViewColumn column in dataGridView.Columns) {
				string columnName = column.HeaderText;
				if (column.Tag != null) {
					columnName = column.Tag.ToString();
				}
				if (SortKeys[0] == columnName) {
					if (CurrentTabSetting.SortReverse) {
						column.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
					} else {
						column.HeaderCell.SortGlyphDirection = SortOrder.Descending;
					}
				} else {
					column.HeaderCell.SortGlyphDirection = SortOrder.None;
				}
			}
			GC.KeepAlive(this);
		}

		private void DeleteEntityCountZeroLayers()
		{
			if (layerItems == null || layerItems.Count == 0) {
				GC.KeepAlive(this);
				return;
			}
			// Collects the local layers with no entities first and deletes them afterwards, so the
			// scan over layerItems does not depend on what DeleteLayer does to that list.
			List<LayerItem> items = new List<LayerItem>();
			for (int i = 0; i < layerItems.Count; i++) {
				if (layerItems[i].ExternalID == 0) {
					if (layerItems[i].EntityCount == 0) {
						items.Add(layerItems[i]);
					}
				}
			}
			for (int i = 0; i < items.Count; i++) {
				DeleteLayer(items[i]);
			}
			// Rows are rebuilt only when the current tab is not external.
			if (!CurrentTabSetting.IsExternal()) {
				SaveExpandFolder(TabIndex);
				InitDataGridView();
				LoadExpandFolder(TabIndex);
			}
		}
	}
}
