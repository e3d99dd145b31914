/*
 * Moves and copies layer and folder items within the dialog's folder tree, keeps per-item
 * thumbnails in step, and saves and restores which folders are expanded and which layer rows are
 * selected. MoveItems and CopyItems are the batch entry points. They call the per-item MoveItem or
 * CopyItem, gather failures as bit flags and counts into one error message box, then rebuild the
 * grid once, restore the scroll position, reselect the affected rows and fill in missing
 * thumbnails. Thumbnails are cached on each item. ResetThumbnail clears the cache down a folder
 * subtree, and InitListView or UpdateThumbnail regenerate it through Command.CreateLayerThumbnail
 * with the IDs from GetLayerIDs. Expand and selection state go into Command.Settings as a count
 * key plus numbered string keys. They are restored by matching folder names or layer full paths
 * against the items tagged on grid rows.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Drawing;
using elco = ValleLia.Entities.Drawing;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using dwgdircomands = ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using Microsoft.Win32;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing {
	public partial class LayersSettingDialog : Form, IMoveFocusByEnterKey {

		#region メソッド
		#region 内部用メソッド
		#region 選択アイテムのアイコン化
		/// <summary>
		/// Rebuilds the thumbnail list from the grid in row order, but only in thumbnail mode;
		/// otherwise the list is just left cleared. Only layer rows passing CanOutputExcel are
		/// taken. Items flagged New bypass the text filter, so freshly copied layers appear even
		/// when their name does not match.
		/// </summary>
		void InitListView() {
			listView.Clear();
			if(this.Thumbnail == true) {
				LayerItem item;
				for(int ii = 0;ii < dataGridView.RowCount;ii++) {
					item = dataGridView.Rows[ii].Tag as LayerItem;
					if((item != null) && (item.CanOutputExcel() == true)) {
						if((this.textFilter == null) || (item.New == true) || (this.textFilter.IsMatch(item.Name) == true)) {
							// Thumbnails are created lazily and cached on the item. Without a
							// Layout none is created and Thumbnail stays null for a later pass.
							if(item.Thumbnail == null) {
								if(this.Layout != null) {
									item.Thumbnail = this.Command.CreateLayerThumbnail(this.Layout, item.ExternalID, GetLayerIDs(item), listView.ImageSize);
								}
							}
							// The list selection mirrors the grid selection; an item with no grid
							// row is added unselected.
							DataGridViewRow dataGridRow = item.DataGridRow;
							if(dataGridRow != null) {
								listView.Add(item, dataGridRow.Selected);
							}
							else {
								listView.Add(item, false);
							}
						}
					}
				}
				// GC.KeepAlive keeps the form reachable until this point; the same call recurs at
				// the exits of the methods below.
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region 各layerItem.IDを収集
		/// <summary>
		/// Adds the layer IDs an item stands for, skipping duplicates. A layer adds its own ID, and
		/// a folder adds the IDs of its direct Layers only, without visiting subfolders. A null
		/// item, or one that is neither layer nor folder, adds nothing.
		/// </summary>
		private void GetLayerIDs(Item item, UInt32Collection ids) {
			if(item != null) {
				if(item.IsLayer == true) {
					var layerItem = (LayerItem)item;
					if(ids.Contains(layerItem.ID) == false) {
						ids.Add(layerItem.ID);
					}
				}
				else if(item.IsFolder == true) {
					var folderItem = (FolderItem)item;
					foreach(var layerItem in folderItem.Layers) {
						if(ids.Contains(layerItem.ID) == false) {
							ids.Add(layerItem.ID);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns a fresh collection, which is the form CreateLayerThumbnail is given.
		/// </summary>
		private UInt32Collection GetLayerIDs(Item item) {
			UInt32Collection ids = new UInt32Collection();
			GetLayerIDs(item, ids);
			return ids;
		}
		#endregion

		#region 各layerItem.IDの外部ID毎の収集
		/// <summary>
		/// Like GetLayerIDs but keyed by ExternalID, and it recurses into child folders so the
		/// whole subtree is gathered. For example, a folder holding a layer (external 0, ID 5) and
		/// a subfolder holding a layer (external 3, ID 9) yields the pairs (0,5) and (3,9).
		/// </summary>
		private void GetExternalLayerIDs(Item item, UInt32CollectionDictionary ids) {
			if(item != null) {
				if(item.IsLayer == true) {
					var layerItem = (LayerItem)item;
					if(ids.Contains(layerItem.ExternalID, layerItem.ID) == false) {
						ids.Add(layerItem.ExternalID, layerItem.ID);
					}
				}
				else if(item.IsFolder == true) {
					var folderItem = (FolderItem)item;
					foreach(var layerItem in folderItem.Layers) {
						if(ids.Contains(layerItem.ExternalID, layerItem.ID) == false) {
							ids.Add(layerItem.ExternalID, layerItem.ID);
						}
					}
					foreach(var childFolderItem in folderItem.Folders) {
						GetExternalLayerIDs(childFolderItem, ids);
					}
				}
			}
		}
		#endregion

		#region 選択されたIndexの場所を取得
		/// <summary>
		/// Returns -1 for an empty grid, the index of SelectedRows[0] when any row is selected, and
		/// otherwise 0. A grid with rows therefore always yields a valid row index.
		/// </summary>
		int GetCurrentRow() {
			if(this.dataGridView.RowCount == 0) {
				GC.KeepAlive(this);
				return -1;
			}
			if((this.dataGridView.SelectedRows != null) && (this.dataGridView.SelectedRows.Count != 0)) {
				int index = this.dataGridView.SelectedRows[0].Index;
				GC.KeepAlive(this);
				return index;
			}
			GC.KeepAlive(this);
			return 0;
		}
		#endregion

		#region 移動処理
		#region 各サムネイルのリセット
		/// <summary>
		/// Clears the cached thumbnails of the folder, its direct layers and every descendant
		/// folder and layer. The next UpdateThumbnail or InitListView then regenerates them. The
		/// folder must not be null, because its Layers and Folders are read without a check.
		/// </summary>
		void ResetThumbnail(FolderItem folderItem) {
			folderItem.Thumbnail = null;
			foreach(LayerItem layerItem in folderItem.Layers) {
				layerItem.Thumbnail = null;
			}
			foreach(FolderItem childFolderItem in folderItem.Folders) {
				ResetThumbnail(childFolderItem);
			}
		}

		void ResetThumbnail() {
			ResetThumbnail(this.rootFolder);
		}
		#endregion

		#region 各サムネイルの更新
		/// <summary>
		/// Fills in only the missing thumbnails of items already in the list view, without
		/// rebuilding the list, then repaints it.
		/// </summary>
		void UpdateThumbnail() {
			if(this.Thumbnail == true) {
				Item item;
				foreach(ListViewItem listViewItem in listView.Items) {
					item = listViewItem.Tag as Item;
					if(item != null) {
						if(item.Thumbnail == null) {
							if(this.Layout != null) {
								item.Thumbnail = this.Command.CreateLayerThumbnail(this.Layout, item.ExternalID, GetLayerIDs(item), listView.ImageSize);
							}
						}
					}
				}
				listView.Invalidate();
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region アイテム(フォルダやレイヤー)の移動
		/// <summary>
		/// Layers already in the target folder are skipped silently and are not counted as
		/// failures. Each failure kind sets one bit, so its message line appears at most once
		/// however many items hit it.
		/// </summary>
		void MoveItems(FolderItem newParentFolderItem, List<Item> items) {
			string message;
			byte errorFlag = 0x00;
			const byte shiftedErrorFlag = 0x01;
			const byte existFlag = 0x02;
			const byte subFlag = 0x04;
			const byte sameFlag = 0x08;
			int moveLayerItemsErrorCount = 0;
			int moveFolderItemsErrorCount = 0;
			foreach(var item in items) {
				if(item.IsLayer == true) {
					var layerItem = (LayerItem)item;
					if(layerItem.Parent != newParentFolderItem) {
						if(this.MoveItem(newParentFolderItem, layerItem, false) == false) {
							errorFlag |= shiftedErrorFlag;
							moveLayerItemsErrorCount++;
						}
					}
				}
				else if(item.IsFolder == true) {
					var folderItem = (FolderItem)item;
					// A folder cannot be moved onto itself (sameFlag) or into one of its own
					// descendants (subFlag). IsSubFolder is given the target first, so it climbs
					// from the target looking for the folder being moved.
					if(newParentFolderItem != folderItem) {
						if(IsSubFolder(newParentFolderItem, folderItem) == false) {
							if(this.MoveItem(newParentFolderItem, folderItem, false) == false) {
								errorFlag |= existFlag;
								moveFolderItemsErrorCount++;
							}
						}
						else {
							errorFlag |= subFlag;
							moveFolderItemsErrorCount++;
						}
					}
					else {
						errorFlag |= sameFlag;
						moveFolderItemsErrorCount++;
					}
				}
			}
			if(errorFlag != 0) {
				message = "";
				if((errorFlag & shiftedErrorFlag) != 0) {
					message += "移動先に変更できない項目が含まれています。分類、区分、ファイル名等は変更できません。" + "\n";
				}
				if((errorFlag & existFlag) != 0) {
					message += "移動先のフォルダに同じ名前のフォルダが既に存在しています。" + "\n";
				}
				if((errorFlag & subFlag) != 0) {
					message += "移動先のフォルダは、選択されたフォルダのサブフォルダです。" + "\n";
				}
				if((errorFlag & sameFlag) != 0) {
					message += "移動先のフォルダと選択されたフォルダが同じです。" + "\n";
				}
				// When some items succeeded, the message ends with counts; for example, 3 items
				// with 1 failed layer reports one layer. When all failed, only the generic line is
				// added. Skipped same-folder layers count as neither.
				if(items.Count != (moveLayerItemsErrorCount + moveFolderItemsErrorCount)) {
					if(moveLayerItemsErrorCount > 0) {
						if(moveFolderItemsErrorCount > 0) {
							message += string.Format("\n{0}つのレイヤーと {1}つのフォルダが、移動できませんでした。", moveLayerItemsErrorCount, moveFolderItemsErrorCount);
						}
						else {
							message += string.Format("\n{0}つのレイヤーが、移動できませんでした。", moveLayerItemsErrorCount);
						}
					}
					else if(moveFolderItemsErrorCount > 0) {
						message += string.Format("\n{0}つのフォルダが、移動できませんでした。", moveFolderItemsErrorCount);
					}
				}
				else {
					message += "\n" + "移動できませんでした。";
				}
				ValleLia.Application.MessageBox.Show(message, "移動", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// The scroll position is read before RefreshDataGridView rebuilds the rows and
			// reapplied afterwards, so the view does not jump. Reselection goes through each
			// item's DataGridRow, which is null for items the refreshed grid does not show.
			int firstDisplayedScrollingRowIndex;
			firstDisplayedScrollingRowIndex = dataGridView.FirstDisplayedScrollingRowIndex;
			this.RefreshDataGridView();
			dataGridView.SetFirstDisplayedScrollingRowIndex(firstDisplayedScrollingRowIndex);
			foreach(Item item in items) {
				var dataGridRow = item.DataGridRow;
				if(dataGridRow != null) {
					dataGridRow.Selected = true;
				}
			}
			// Runs last because the per-item moves cleared the thumbnail caches they touched.
			this.UpdateThumbnail();
		}
		#endregion

		#region アイテム(フォルダやレイヤー)の移動
		#region フォルダの移動
		/// <summary>
		/// When the target already has a child folder with the same FolderName, nothing changes and
		/// false is returned. Otherwise the folder is relinked, and its Name is rebuilt as parent
		/// Name + FolderName + backslash. For example, parent "A\" and folder "B" give "A\B\".
		/// Afterwards only the target's row is selected, if it is shown.
		/// </summary>
		bool MoveItem(FolderItem newParentFolderItem, FolderItem folderItem, bool updateListview) {
			foreach(var folderisterItem in newParentFolderItem.Folders) {
				if(folderisterItem.FolderName == folderItem.FolderName) {
					GC.KeepAlive(this);
					return false;
				}
			}
			// The folder leaves its old parent's list before joining the new one. Parent must not
			// be null here, so a folder without a parent cannot be passed.
			folderItem.Parent.Folders.Remove(folderItem);
			newParentFolderItem.Folders.Add(folderItem);
			// Sorting keeps the target's child folders ordered after the insertion.
			newParentFolderItem.Folders.Sort();
			folderItem.Parent = newParentFolderItem;
			folderItem.Name = newParentFolderItem.Name + folderItem.FolderName + "\\";
			// Both subtrees lose their thumbnails because their contents or names changed.
			this.ResetThumbnail(newParentFolderItem);
			this.ResetThumbnail(folderItem);
			if(updateListview == true) {
				this.RefreshDataGridView();
			}
			dataGridView.ClearSelection();
			DataGridViewRow r = newParentFolderItem.DataGridRow;
			if(r != null) {
				r.Selected = true;
			}
			if(this.Thumbnail == true) {
				listView.Invalidate();
			}
			if(updateListview == true) {
				dataGridView.Invalidate();
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// The two-argument overload refreshes the grid straight away.
		/// </summary>
		bool MoveItem(FolderItem newParentFolderItem, FolderItem folderItem) {
			return this.MoveItem(newParentFolderItem, folderItem, true);
		}
		#endregion

		#region レイヤーの移動
		/// <summary>
		/// No folder list is edited here. A layer is moved by rewriting its parameters from a
		/// sample layer, which is the target's first layer when the target is at Level 2 or 3 and
		/// has layers. If the layer marks folderKey1 as immovable and its value differs from the
		/// sample's, false is returned and nothing changes. When the target is at Level 1, no
		/// sample is taken and no parameter is rewritten.
		/// </summary>
		bool MoveItem(FolderItem newParentFolderItem, LayerItem layerItem, bool updateListview) {
			LayerItem samparent = null;
			if((newParentFolderItem.Level == 2) && (newParentFolderItem.Layers.Count > 0)) {
				samparent = newParentFolderItem.Layers[0];
			}
			else if((newParentFolderItem.Level == 3) && (newParentFolderItem.Layers.Count > 0)) {
				samparent = newParentFolderItem.Layers[0];
			}
			if((layerItem.ImmovableParameter(this.folderKey1) == true) && (samparent != null)) {
				if(layerItem.GetParameter(this.folderKey1) != samparent.GetParameter(this.folderKey1)) {
					GC.KeepAlive(this);
					return false;
				}
			}
			string key;
			key = this.folderKey1;
			// For Level N the body runs N-1 times with the same key. Without a sample, only the
			// "グループ" key has an effect: GroupName is set to the target's Name.
			for(int level = 1;level < newParentFolderItem.Level;level++) {
				if(string.IsNullOrEmpty(key) == false) {
					if(samparent != null) {
						layerItem.Copy(key, samparent);
					}
					else {
						if(key == "グループ") {
							layerItem.GroupName = newParentFolderItem.Name;
						}
					}
				}
			}
			// When the grid is refreshed, only one view is invalidated: the list view in thumbnail
			// mode, otherwise the grid.
			if(updateListview == true) {
				this.RefreshDataGridView();
				if(this.Thumbnail == true) {
					listView.Invalidate();
				}
				else {
					dataGridView.Invalidate();
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// The two-argument overload refreshes the grid straight away.
		/// </summary>
		bool MoveItem(FolderItem newParentFolderItem, LayerItem layerItem) {
			return this.MoveItem(newParentFolderItem, layerItem, true);
		}
		#endregion

		#region サブフォルダかどうか
		/// <summary>
		/// Climbs from folderItem through Parent links and returns true if parentFolderItem is met,
		/// including when both are the same object. A null folderItem gives false. With root &gt; A
		/// &gt; B, IsSubFolder(B, A) is true and IsSubFolder(A, B) is false.
		/// </summary>
		bool IsSubFolder(FolderItem folderItem, FolderItem parentFolderItem) {
			if(folderItem != null) {
				FolderItem item = folderItem;
				do {
					if(object.ReferenceEquals(item, parentFolderItem) == true) {
						return true;
					}
					item = item.Parent;
				} while(item != null);
			}
			GC.KeepAlive(this);
			return false;
		}
		#endregion
		#endregion

		#region アイテム(フォルダやレイヤー)の複写
		/// <summary>
		/// Copies only layer items; folder items and items whose ID is in deleteIDs are passed
		/// over. Nothing happens unless the target exists and has a grid row. The selection is
		/// cleared first, so afterwards only the new copies are selected.
		/// </summary>
		void CopyItems(FolderItem newParentFolderItem, List<Item> items) {
			if((newParentFolderItem != null) && (newParentFolderItem.DataGridRow != null)) {
				if((dataGridView.SelectedRows != null) && (dataGridView.SelectedRows.Count > 0)) {
					dataGridView.ClearSelection();
				}
				string message;
				byte errorFlag = 0x00;
				const byte shiftedErrorFlag = 0x01;
				const byte existFlag = 0x02;
				const byte subFlag = 0x04;
				const byte sameFlag = 0x08;
				int moveLayerItemsErrorCount = 0;
				var copyLayerItems = new List<LayerItem>();
				foreach(var item in items) {
					if(deleteIDs.Contains(item.ID) == false) {
						if(item.IsLayer == true) {
							var layerItem = (LayerItem)item;
							LayerItem copyLayerItem = this.CopyItem(newParentFolderItem, layerItem);
							if(copyLayerItem == null) {
								errorFlag |= shiftedErrorFlag;
								moveLayerItemsErrorCount++;
							}
							else {
								copyLayerItems.Add(copyLayerItem);
							}
						}
					}
				}
				if(errorFlag != 0) {
					message = "";
					if((errorFlag & shiftedErrorFlag) != 0) {
						message += "複写先に変更できない項目が含まれています。分類、区分、ファイル名等は変更できません。" + "\n\n";
					}
					if((errorFlag & existFlag) != 0) {
						message += "複写先のフォルダに同じ名前のフォルダが既に存在しています。" + "\n";
					}
					if((errorFlag & subFlag) != 0) {
						message += "複写先のフォルダは、選択されたフォルダのサブフォルダです。" + "\n";
					}
					if((errorFlag & sameFlag) != 0) {
						message += "複写先のフォルダと選択されたフォルダが同じです。" + "\n";
					}
					// Folder items and deleted items still count in items.Count, so the generic
					// failure line is shown only when every item counts as a failed layer.
					if(items.Count != moveLayerItemsErrorCount) {
						if(moveLayerItemsErrorCount > 0) {
							message += string.Format("\n{0}つのレイヤーが、複写できませんでした。", moveLayerItemsErrorCount);
						}
					}
					else {
						message += "\n" + "複写できませんでした。";
					}
					ValleLia.Application.MessageBox.Show(message, "複写", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				int firstDisplayedScrollingRowIndex;
				firstDisplayedScrollingRowIndex = dataGridView.FirstDisplayedScrollingRowIndex;
				this.RefreshDataGridView();
				dataGridView.SetFirstDisplayedScrollingRowIndex(firstDisplayedScrollingRowIndex);
				foreach(var copyLayerItem in copyLayerItems) {
					var dataGridRow = copyLayerItem.DataGridRow;
					if(dataGridRow != null) {
						dataGridRow.Selected = true;
					}
				}
				this.UpdateThumbnail();
			}
		}
		#endregion

		#region アイテム(フォルダやレイヤー)の複写
		/// <summary>
		/// Returns the new layer, or null when folderKey1 is immovable and differs from the sample.
		/// The sample is the source itself if the target already contains its ID. Otherwise it is
		/// the first layer of the first child folder at Level 2, or the target's first layer at
		/// Level 3.
		/// </summary>
		LayerItem CopyItem(FolderItem newParentFolderItem, LayerItem layerItem) {
			LayerItem samparent = null;
			if(newParentFolderItem.ContainsLayer(layerItem.ID) == true) {
				samparent = layerItem;
			}
			else if((newParentFolderItem.Level == 2) && (newParentFolderItem.Folders.Count > 0) && (newParentFolderItem.Folders[0].Layers.Count > 0)) {
				samparent = newParentFolderItem.Folders[0].Layers[0];
			}
			else if((newParentFolderItem.Level == 3) && (newParentFolderItem.Layers.Count > 0)) {
				samparent = newParentFolderItem.Layers[0];
			}
			// Looks for a name unused among layers with ExternalID 0 by appending a counter. If
			// "Wall" and "Wall(2)" exist, it settles on "Wall(3)". The loop ends when c reaches
			// 1000, and the name built in its last pass, "(999)", is used without being checked.
			var copyName = layerItem.Name;
			int c = 2;
			while(c < 1000) {
				bool findExtensl0 = false;
				foreach(var extensl0 in this.layerItems) {
					if(extensl0.ExternalID == 0) {
						if(extensl0.Name == copyName) {
							findExtensl0 = true;
							break;
						}
					}
				}
				if(findExtensl0 == false) {
					break;
				}
				copyName = layerItem.Name + "(" + c + ")";
				c++;
			}
			// Name searching happens before this check, so a refused copy has created nothing yet.
			if((layerItem.ImmovableParameter(this.folderKey1) == true) && (samparent != null)) {
				if(layerItem.GetParameter(this.folderKey1) != samparent.GetParameter(this.folderKey1)) {
					GC.KeepAlive(this);
					return null;
				}
			}
			// The new layer gets an ID from Command for its name and copies the source's pen,
			// colour, purpose, group, category and search settings.
			this.UpdateEntities();
			uint copyID = this.Command.GetLayerID(copyName);
			LayerItem copyLayerItem = this.AddLayerItem(0, copyID, copyName,
				layerItem.PenColor, layerItem.PenWidth, layerItem.PenPattern,
				layerItem.SinglePenWidth, layerItem.SinglePenPattern,
				layerItem.CGColor, layerItem.PurposeID, layerItem.PartsSubSetID, layerItem.GroupName, 0,
				layerItem.Category, "", layerItem.SearchPoint, layerItem.HideOfCreateLayout,
				layerItem.UseNotSearchColor, layerItem.NotSearchColor);
			// New lets the copy pass the text filter in InitListView. Adding it to layerItems
			// makes later name searches see it, so copying the same layer twice in one batch gives
			// "(2)" and then "(3)".
			copyLayerItem.New = true;
			this.layerItems.Add(copyLayerItem);
			string key;
			key = this.folderKey1;
			// Unlike MoveItem, parameters are copied only when the target folder itself holds
			// layers.
			for(int level = 1;level < newParentFolderItem.Level;level++) {
				if((newParentFolderItem.Layers.Count != 0) && (string.IsNullOrEmpty(key) == false)) {
					if(samparent != null) {
						copyLayerItem.Copy(key, samparent);
					}
					else {
						if(key == "グループ") {
							copyLayerItem.GroupName = newParentFolderItem.Name;
						}
					}
				}
			}
			// One PrintDesign buffer is reused. GetPrintDesign fills it for the source ID and
			// SetPrintDesign stores it under the copy ID. The copy therefore starts with the
			// source's mask values and print designs in every mask set.
			PrintDesign pd = new PrintDesign();
			{
				this.allMask.Mask[copyID] = this.allMask.Mask[layerItem.ID];
				foreach(var mask in this.layoutTabGroupMasks) {
					mask.Mask[copyID] = mask.Mask[layerItem.ID];
				}
				foreach(var mask in this.layoutMasks) {
					mask.Mask[copyID] = mask.Mask[layerItem.ID];
					mask.PrintDesignItem.PrintDesigns.GetPrintDesign(layerItem.ID, pd);
					mask.PrintDesignItem.PrintDesigns.SetPrintDesign(copyID, pd);
				}
				foreach(var mask in this.viewMasks) {
					mask.Mask[copyID] = mask.Mask[layerItem.ID];
					mask.PrintDesignItem.PrintDesigns.GetPrintDesign(layerItem.ID, pd);
					mask.PrintDesignItem.PrintDesigns.SetPrintDesign(copyID, pd);
				}
				foreach(var floorMask in this.viewFloorMasks) {
					floorMask.Mask[copyID] = floorMask.Mask[layerItem.ID];
				}
			}
			// Records the source-to-copy ID mapping in copyData.
			copyData.LayerIDs[layerItem.ID] = copyID;
			// The target is expanded, so the copy's row can be shown and selected.
			Expand(newParentFolderItem);
			var r = copyLayerItem.DataGridRow;
			if(r != null) {
				r.Selected = true;
			}
			if(this.Thumbnail == true) {
				this.InitListView();
			}
			return copyLayerItem;
		}
		#endregion
		#endregion

		#region Expand等の保存、展開
		#region Expandの保存
		/// <summary>
		/// Does nothing while Initializing is true. Stores the names of expanded folder rows under
		/// per-tab keys. For example, tab 1 with "A\" and "A\B\" expanded writes
		/// "LayersSettingDialog.1.Expand.Count" = 2, ".1.Expand.0" = "A\" and ".1.Expand.1" =
		/// "A\B\".
		/// </summary>
		void SaveExpandFolder(int tabIndex) {
			if((this.Command != null) && (this.Initializing == false)) {
				StringCollection expands = new StringCollection();
				for(int ii = 0;ii < dataGridView.RowCount;ii++) {
					FolderItem folderItem = dataGridView.Rows[ii].Tag as FolderItem;
					if((folderItem != null) && (folderItem.Expand == true)) {
						expands.Add(folderItem.Name);
					}
				}
				this.Command.Settings.set_Int32("LayersSettingDialog." + tabIndex + ".Expand.Count", expands.Count);
				int index = 0;
				foreach(string folderName in expands) {
					this.Command.Settings.set_String("LayersSettingDialog." + tabIndex + ".Expand." + index, folderName);
					index++;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Expandの展開
		/// <summary>
		/// Returns early on an empty grid. Stored names go into a dictionary used as a set, so
		/// duplicates collapse and names with no matching folder row are ignored.
		/// UpdateDataGridHide(true) then applies the new expand flags to row visibility.
		/// </summary>
		void LoadExpandFolder(int tabIndex) {
			if(this.Command != null) {
				if(this.dataGridView.RowCount <= 0) {
					GC.KeepAlive(this);
					return;
				}
				Dictionary<string, int> folders = new Dictionary<string, int>();
				int number = this.Command.Settings.get_Int32("LayersSettingDialog." + tabIndex + ".Expand.Count");
				for(int ii = 0;ii < number;ii++) {
					string name = this.Command.Settings.get_String("LayersSettingDialog." + tabIndex + ".Expand." + ii);
					folders[name] = 1;
				}
				for(int ii = 0;ii < dataGridView.RowCount;ii++) {
					FolderItem folderItem = dataGridView.Rows[ii].Tag as FolderItem;
					if(folderItem != null) {
						if(folders.ContainsKey(folderItem.Name) == true) {
							folderItem.Expand = true;
						}
					}
				}
				UpdateDataGridHide(true);
			}
		}
		#endregion

		#region Selectionの保存
		/// <summary>
		/// Uses one key set shared by all tabs and holds the FullPath values from GetSelections.
		/// </summary>
		void SaveSelectionRows() {
			if(this.Command != null) {
				StringCollection values = this.GetSelections();
				this.Command.Settings.set_Int32("LayersSettingDialog.Selection.Count", values.Count);
				int index = 0;
				foreach(string path in values) {
					this.Command.Settings.set_String("LayersSettingDialog.Selection." + index, path);
					index++;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Selectionの展開
		void LoadSelectionRows() {
			if(this.Command != null) {
				if(this.dataGridView.RowCount <= 0) {
					GC.KeepAlive(this);
					return;
				}
				StringCollection values = new StringCollection();
				int number = this.Command.Settings.get_Int32("LayersSettingDialog.Selection.Count");
				for(var i = 0;i < number;i++) {
					string value = this.Command.Settings.get_String("LayersSettingDialog.Selection." + i);
					values.Add(value);
				}
				this.SetSelections(values, true);
			}
		}
		#endregion

		#region 選択内容の取得
		/// <summary>
		/// Hidden rows and rows that are not exportable layers are left out, even when selected.
		/// </summary>
		StringCollection GetSelections() {
			LayerItem item;
			StringCollection pathes = new StringCollection();
			foreach(DataGridViewRow row in this.dataGridView.SelectedRows) {
				if(row.Visible == false) {
					continue;
				}
				item = row.Tag as LayerItem;
				if((item != null) && (item.CanOutputExcel() == true)) {
					pathes.Add(item.FullPath);
				}
			}
			GC.KeepAlive(this);
			return pathes;
		}
		#endregion

		#region 選択内容の設定
		/// <summary>
		/// noSelectionEvent stays true while rows are changed and is reset at the end. With expand,
		/// the direct parent folder of each matched layer is expanded, and
		/// UpdateDataGridHide(false) runs before any row is selected.
		/// </summary>
		void SetSelections(StringCollection values, bool expand) {
			noSelectionEvent = true;

			List<DataGridViewRow> rows = new List<DataGridViewRow>();
			dataGridView.ClearSelection();
			LayerItem layerItem;
			for(var ii = 0;ii < dataGridView.RowCount;ii++) {
				layerItem = dataGridView.Rows[ii].Tag as LayerItem;
				if((layerItem != null) && (layerItem.CanOutputExcel() == true) && (values.Contains(layerItem.FullPath) == true)) {
					rows.Add(dataGridView.Rows[ii]);
					if(expand == true) {
						FolderItem folderItem = layerItem.Parent;
						if(folderItem != null) {
							if(folderItem.Expand == false) {
								folderItem.Expand = true;
							}
						}
					}
				}
			}
			if(expand == true) {
				this.UpdateDataGridHide(false);
			}
			// The current cell moves to the first visible match before the matches are selected,
			// because moving the current cell can change the grid's selection.
			if(rows.Count >= 1) {
				for(int ii = 0;ii < rows.Count;ii++) {
					if(rows[ii].Visible == true) {
						dataGridView.CurrentCell = rows[ii].Cells[0];
						break;
					}
				}
				for(int ii = 0;ii < rows.Count;ii++) {
					rows[ii].Selected = true;
				}
			}
			noSelectionEvent = false;
			// The list view and the button states are rebuilt to match the new selection.
			this.InitListView();
			this.SetButtonEnable();
		}
		#endregion
		#endregion
		#endregion
		#endregion
	}
}
