/*
 * Toggles per-layer display, search, print and paint flags and per-floor display states for the
 * layers and folders shown in the dialog, and writes the results into the selected masks.
 * ChangeDisplay, ChangeSearch, ChangePrint, ChangePaint and ChangeFloorSelectedItem work out the
 * new value from the current state. They then call the recursive *State methods, which walk a
 * folder's layers and subfolders and call Set*State once per selected mask. Set*State either hands
 * off to the parent-mask path or writes the value downward through Set*StateToChild, which
 * cascades by mask kind. Afterwards the external group aggregates are recomputed and the grid or
 * thumbnail list is repainted.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

using SpreadsheetGear.Windows.Forms;
using SpreadsheetGear;

using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Commands;
using ValleLia.Commands.DWGdirect;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	public partial class LayersSettingDialog : System.Windows.Forms.Form, ValleLia.Forms.IMoveFocusByEnterKey
	{
#region General


		/// <summary>
		/// Toggles one floor state. If the clicked item's grid row exists and is not selected, only
		/// that item changes, through the two-argument ChangeFloorState. Otherwise one new value is
		/// derived from the clicked item and applied to every selected layer and folder.
		/// </summary>
		private void ChangeFloorSelectedItem(Item item, string floor)
		{
			if (item != null)
			{
				var row = item.DataGridRow;
				if (row != null && !row.Selected)
				{
					this.ChangeFloorState(item, floor);
					return;
				}
			}

			// Nothing to apply when the grid has no selected rows.
			if (this.dataGridView.SelectedRows == null)
				return;

			if (this.dataGridView.SelectedRows.Count == 0)
				return;

			var layers = this.GetSelectedLayerItems(false);
			var folders = this.GetSelectedFolderItems();

			// The clicked item decides the value for the whole selection: Unchecked gives true,
			// while Checked and Indeterminate both give false. A partly set selection therefore
			// clears on the first click.
			var state = (this.FloorCheckState(item, floor) == CheckState.Unchecked ? true : false);
			for (var i = 0; i < layers.Count; ++i)
			{
				this.ChangeFloorState(layers[i], floor, state);
			}

			for (int i = 0; i < folders.Count; ++i)
			{
				this.ChangeFloorState(folders[i], floor, state);
			}

			// In all-external mode, a folder with ExternalID 0 has its group floor state set
			// directly by its own ID. A folder with a nonzero ExternalID only has its owning
			// external group recomputed from its members.
			if (this.CurrentTabSetting.AllExternal)
			{
				for (int i = 0; i < folders.Count; ++i)
				{
					if (folders[i].ExternalID == 0)
					{
						this.SetExternalGroupFloorState(folders[i].ID, floor, state);
					}
					else
					{
						this.UpdateExternalGroupFloorState(this.GetExternalGroupID(folders[i].ExternalID), floor);
					}
				}
			}
			else if (this.CurrentTabSetting.IsExternal())
			{
				this.UpdateExternalGroupFloorState(this.GetExternalGroupID(this.CurrentTabSetting.ExternalID), floor);
			}

			// Only grid column 16 is invalidated after a floor change; the two-argument
			// ChangeFloorState does the same.
			this.dataGridView.InvalidateColumn(16);

			// GC.KeepAlive keeps the form reachable until this point; the same call ends most
			// paths in this file.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Inverts the display flag of a clicked layer or folder across the selected masks, then
		/// refreshes external group state and the division image. For a layer the new value is true
		/// if any selected mask hides it. For example, with masks showing [true, false] it becomes
		/// true and both end up shown; with [true, true] it becomes false.
		/// </summary>
		private void ChangeDisplay(Item item)
		{
			// An item with no grid row is handled only in all-external mode. A row with a negative
			// index is rejected unless the thumbnail view is active.
			if (item.DataGridRow == null && this.CurrentTabSetting.AllExternal == false)
			{
				GC.KeepAlive(this);
				return;
			}

			if (this.Thumbnail == false && item.DataGridRow != null && item.DataGridRow.Index < 0)
			{
				GC.KeepAlive(this);
				return;
			}
			
			this.shownInformation = false;
			if (item.IsLayer)
			{
				// With no selected mask there is nothing to read the current flag from, so the
				// click is ignored.
				if (this.selectedMasks.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				var state = false;
				// Stops at the first mask that hides the layer, so state stays false only when
				// every selected mask already shows it.
				foreach (var mask in this.selectedMasks)
				{
					state = (mask.GetMask(item.ExternalID).get_Display(item.ID) == false);
					if (state)
						break;
				}

				this.ChangeDisplayState(item, state);
				
				if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupDisplay(this.GetExternalGroupID(item.ExternalID));
				}
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
					return;
				
				// A folder takes its new value from GetToggleDisplay rather than from the masks,
				// because a folder has no flag of its own in them.
				var state = Convert.ToBoolean(this.GetToggleDisplay(folder));
				this.ChangeDisplayState(folder, state);
				// Same external-group handling as for floors: folders with ExternalID 0 are set
				// directly by ID, and the rest refresh their owning group.
				if (this.CurrentTabSetting.AllExternal)
				{
					var externalID = folder.ExternalID;
					if (externalID == 0)
					{
						this.SetExternalGroupDisplay(folder.ID, state);
					}
					else
					{
						this.UpdateExternalGroupDisplay(this.GetExternalGroupID(externalID));
					}
				}
				else if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupDisplay(this.GetExternalGroupID(item.ExternalID));
				}
			}

			this.UpdateDivisionDisplayImage();
			this.UpdateDataGridUpperButtons();
		}

		/// <summary>
		/// Same flow as ChangeDisplay, applied to the search flag. In thumbnail mode it also
		/// repaints the list view before refreshing the division search image.
		/// </summary>
		private void ChangeSearch(Item item)
		{
			if (item.DataGridRow == null && this.CurrentTabSetting.AllExternal == false)
			{
				GC.KeepAlive(this);
				return;
			}

			if (this.Thumbnail == false && item.DataGridRow != null && item.DataGridRow.Index < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			this.shownInformation = false;
			if (item.IsLayer)
			{
				if (this.selectedMasks.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				var state = false;
				foreach (var mask in this.selectedMasks)
				{
					state = (mask.GetMask(item.ExternalID).get_Search(item.ID) == false);
					if (state)
						break;
				}

				this.ChangeSearchState(item, state);

				if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupSearch(this.GetExternalGroupID(item.ExternalID));
				}
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
					return;

				var state = Convert.ToBoolean(this.GetToggleSearch(folder));
				this.ChangeSearchState(folder, state);
				if (this.CurrentTabSetting.AllExternal)
				{
					var externalID = folder.ExternalID;
					if (externalID == 0)
					{
						this.SetExternalGroupSearch(folder.ID, state);
					}
					else
					{
						this.UpdateExternalGroupSearch(this.GetExternalGroupID(externalID));
					}
				}
				else if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupSearch(this.GetExternalGroupID(item.ExternalID));
				}
			}

			if (this.Thumbnail)
			{
				this.listView.Invalidate();
			}

			this.UpdateDivisionSearchImage();
			this.UpdateDataGridUpperButtons();
		}

		/// <summary>
		/// Same flow as ChangeDisplay, applied to the print flag, with a list view repaint in
		/// thumbnail mode and a refresh of the division print image.
		/// </summary>
		private void ChangePrint(Item item)
		{
			if (item.DataGridRow == null && this.CurrentTabSetting.AllExternal == false)
			{
				GC.KeepAlive(this);
				return;
			}

			if (this.Thumbnail == false && item.DataGridRow != null && item.DataGridRow.Index < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			this.shownInformation = false;
			if (item.IsLayer)
			{
				if (this.selectedMasks.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				var state = false;
				foreach (var mask in this.selectedMasks)
				{
					state = (mask.GetMask(item.ExternalID).get_Print(item.ID) == false);
					if (state)
						break;
				}

				this.ChangePrintState(item, state);

				if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupPrint(this.GetExternalGroupID(item.ExternalID));
				}
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
					return;

				var state = Convert.ToBoolean(this.GetTogglePrint(folder));
				this.ChangePrintState(folder, state);
				if (this.CurrentTabSetting.AllExternal)
				{
					var externalID = folder.ExternalID;
					if (externalID == 0)
					{
						this.SetExternalGroupPrint(folder.ID, state);
					}
					else
					{
						this.UpdateExternalGroupPrint(this.GetExternalGroupID(externalID));
					}
				}
				else if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupPrint(this.GetExternalGroupID(item.ExternalID));
				}
			}

			if (this.Thumbnail)
			{
				this.listView.Invalidate();
			}

			this.UpdateDivisionPrintImage();
			this.UpdateDataGridUpperButtons();
		}

		/// <summary>
		/// Same flow as ChangeDisplay, applied to the paint flag, with a list view repaint in
		/// thumbnail mode and a refresh of the division paint image.
		/// </summary>
		private void ChangePaint(Item item)
		{
			if (item.DataGridRow == null && this.CurrentTabSetting.AllExternal == false)
			{
				GC.KeepAlive(this);
				return;
			}

			if (this.Thumbnail == false && item.DataGridRow != null && item.DataGridRow.Index < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			this.shownInformation = false;
			if (item.IsLayer)
			{
				if (this.selectedMasks.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				var state = false;
				foreach (var mask in this.selectedMasks)
				{
					state = (mask.GetMask(item.ExternalID).get_Paint(item.ID) == false);
					if (state)
						break;
				}

				this.ChangePaintState(item, state);

				if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupPaint(this.GetExternalGroupID(item.ExternalID));
				}
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
					return;

				var state = Convert.ToBoolean(this.GetTogglePaint(folder));
				this.ChangePaintState(folder, state);
				if (this.CurrentTabSetting.AllExternal)
				{
					var externalID = folder.ExternalID;
					if (externalID == 0)
					{
						this.SetExternalGroupPaint(folder.ID, state);
					}
					else
					{
						this.UpdateExternalGroupPaint(this.GetExternalGroupID(externalID));
					}
				}
				else if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupPaint(this.GetExternalGroupID(item.ExternalID));
				}
			}

			if (this.Thumbnail)
			{
				this.listView.Invalidate();
			}

			this.UpdateDivisionPaintImage();
			this.UpdateDataGridUpperButtons();
		}


		/// <summary>
		/// Writes an explicit floor state into every selected floor mask and recurses through
		/// folders, first their layers and then their subfolders. It does not touch external group
		/// aggregates; its callers recompute those afterwards.
		/// </summary>
		private void ChangeFloorState(Item item, string floor, bool state)
		{
			if (item.IsLayer)
			{
				var layer = (LayerItem)item;
				if (layer.ExternalID != 0)
				{
					// A layer with a nonzero ExternalID and no entities is skipped, so empty
					// layers from an external source keep their floor state.
					if (layer.EntityCount == 0)
					{
						GC.KeepAlive(this);
						return;
					}

					foreach (var mask in this.selectedFloorMasks)
					{
						// Layers from an external source are addressed by external ID plus layer
						// ID; layers with ExternalID 0 go through SetDisplayState by layer ID
						// alone.
						mask.SetExternalDisplayState(layer.ExternalID, layer.ID, floor, state);
					}
				}
				else
				{
					foreach (var mask in this.selectedFloorMasks)
					{
						mask.SetDisplayState(layer.ID, floor, state);
					}
				}
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
				{
					GC.KeepAlive(this);
					return;
				}

				for (var i = 0; i < folder.Layers.Count; ++i)
				{
					this.ChangeFloorState(folder.Layers[i], floor, state);
				}

				for (var i = 0; i < folder.Folders.Count; ++i)
				{
					this.ChangeFloorState(folder.Folders[i], floor, state);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Toggles a single item: the value is the inverse of its own floor check state, and
		/// Unchecked gives true. The item is updated recursively, and then the matching external
		/// group aggregate is refreshed.
		/// </summary>
		private void ChangeFloorState(Item item, string floor)
		{
			var state = (this.FloorCheckState(item, floor) == CheckState.Unchecked ? true : false);

			this.ChangeFloorState(item, floor, state);

			if (item.IsLayer)
			{
				if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupFloorState(this.GetExternalGroupID(item.ExternalID), floor);
				}
				
			}
			else
			{
				// For folders in all-external mode, ExternalID 0 means the group state is set
				// directly from state. Otherwise the owning external group is recomputed.
				if (this.CurrentTabSetting.AllExternal)
				{
					var externalID = item.ExternalID;
					if (externalID == 0)
					{
						this.SetExternalGroupFloorState(item.ID, floor, state);
					}
					else
					{
						this.UpdateExternalGroupFloorState(this.GetExternalGroupID(externalID), floor);
					}
				}
				else if (this.CurrentTabSetting.IsExternal())
				{
					this.UpdateExternalGroupFloorState(this.GetExternalGroupID(item.ExternalID), floor);
				}
			}

			this.dataGridView.InvalidateColumn(16);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies an explicit display value to a layer or, recursively, to a folder's contents.
		/// The row guard runs again for each child, so in normal mode a child without a grid row is
		/// skipped.
		/// </summary>
		private void ChangeDisplayState(Item item, bool state)
		{
			if (item.DataGridRow != null && item != null)
			{
				if (this.Thumbnail == false && item.DataGridRow.Index < 0)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			else if (this.CurrentTabSetting.AllExternal == false)
			{
				GC.KeepAlive(this);
				return;
			}

			if (item.IsLayer)
			{
				if (this.selectedMasks.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				var layer = (LayerItem)item;
				// Layers for which CanOutputExcel(true) is false are left unchanged. The folder
				// loop below applies the same filter before recursing.
				if (!layer.CanOutputExcel(true))
				{
					GC.KeepAlive(this);
					return;
				}

				// Each selected mask is updated separately, so one click can change several masks
				// at once.
				foreach (var mask in this.selectedMasks)
				{
					this.SetDisplayState(mask, item, state);
				}

				this.dataGridView.Invalidate();
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
				{
					GC.KeepAlive(this);
					return;
				}

				// Layers are handled before subfolders; both recurse into this method, so nested
				// folders are covered to any depth.
				for (var i = 0; i < folder.Layers.Count; ++i)
				{
					if (folder.Layers[i].CanOutputExcel(true))
					{
						this.ChangeDisplayState(folder.Layers[i], state);
					}
				}
				
				for (var i = 0; i < folder.Folders.Count; ++i)
				{
					this.ChangeDisplayState(folder.Folders[i], state);
				}
			}

			if (this.Thumbnail)
			{
				this.listView.Invalidate();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same as ChangeDisplayState, applied to the search flag through SetSearchState.
		/// </summary>
		private void ChangeSearchState(Item item, bool state)
		{
			if (item.DataGridRow != null && item != null)
			{
				if (this.Thumbnail == false && item.DataGridRow.Index < 0)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			else if (this.CurrentTabSetting.AllExternal == false)
			{
				GC.KeepAlive(this);
				return;
			}

			if (item.IsLayer)
			{
				if (this.selectedMasks.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				var layer = (LayerItem)item;
				if (!layer.CanOutputExcel(true))
				{
					GC.KeepAlive(this);
					return;
				}

				foreach (var mask in this.selectedMasks)
				{
					this.SetSearchState(mask, item, state);
				}

				this.dataGridView.Invalidate();
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
				{
					GC.KeepAlive(this);
					return;
				}

				for (var i = 0; i < folder.Layers.Count; ++i)
				{
					if (folder.Layers[i].CanOutputExcel(true))
					{
						this.ChangeSearchState(folder.Layers[i], state);
					}
				}

				for (var i = 0; i < folder.Folders.Count; ++i)
				{
					this.ChangeSearchState(folder.Folders[i], state);
				}
			}

			if (this.Thumbnail)
			{
				this.listView.Invalidate();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same as ChangeDisplayState, applied to the print flag through SetPrintState.
		/// </summary>
		private void ChangePrintState(Item item, bool state)
		{
			if (item.DataGridRow != null && item != null)
			{
				if (this.Thumbnail == false && item.DataGridRow.Index < 0)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			else if (this.CurrentTabSetting.AllExternal == false)
			{
				GC.KeepAlive(this);
				return;
			}

			if (item.IsLayer)
			{
				if (this.selectedMasks.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				var layer = (LayerItem)item;
				if (!layer.CanOutputExcel(true))
				{
					GC.KeepAlive(this);
					return;
				}

				foreach (var mask in this.selectedMasks)
				{
					this.SetPrintState(mask, item, state);
				}

				this.dataGridView.Invalidate();
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
				{
					GC.KeepAlive(this);
					return;
				}

				for (var i = 0; i < folder.Layers.Count; ++i)
				{
					if (folder.Layers[i].CanOutputExcel(true))
					{
						this.ChangePrintState(folder.Layers[i], state);
					}
				}

				for (var i = 0; i < folder.Folders.Count; ++i)
				{
					this.ChangePrintState(folder.Folders[i], state);
				}
			}

			if (this.Thumbnail)
			{
				this.listView.Invalidate();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same as ChangeDisplayState, applied to the paint flag through SetPaintState.
		/// </summary>
		private void ChangePaintState(Item item, bool state)
		{
			if (item.DataGridRow != null && item != null)
			{
				if (this.Thumbnail == false && item.DataGridRow.Index < 0)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			else if (this.CurrentTabSetting.AllExternal == false)
			{
				GC.KeepAlive(this);
				return;
			}

			if (item.IsLayer)
			{
				if (this.selectedMasks.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}

				var layer = (LayerItem)item;
				if(!layer.CanOutputExcel(true))
				{
					GC.KeepAlive(this);
					return;
				}

				foreach (var mask in this.selectedMasks)
				{
					this.SetPaintState(mask, item, state);
				}

				this.dataGridView.Invalidate();
			}
			else
			{
				var folder = item as FolderItem;
				if (folder == null)
				{
					GC.KeepAlive(this);
					return;
				}

				for (var i = 0; i < folder.Layers.Count; ++i)
				{
					if (folder.Layers[i].CanOutputExcel(true))
					{
						this.ChangePaintState(folder.Layers[i], state);
					}
				}

				for (var i = 0; i < folder.Folders.Count; ++i)
				{
					this.ChangePaintState(folder.Folders[i], state);
				}
			}

			if (this.Thumbnail)
			{
				this.listView.Invalidate();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns true when the display flag for the item is off in the all-mask or in any
		/// ancestor of maskItem, which means a higher mask is hiding it. The all-mask itself never
		/// reports a parent setting. Example: layout L under group G, with display on in the
		/// all-mask and off in G, gives true.
		/// </summary>
		public bool IsParentDisplayMaskSetting(MaskItem maskItem, Item item)
		{
			if (this.IsAllMask(maskItem))
				return false;

			var allMask = this.allMask.GetMask(item.ExternalID);
			if (allMask.get_Display(item.ID) == false)
			{
				GC.KeepAlive(this);
				return true;
			}

			// Walks the parent chain until it reaches null, checking each ancestor's mask for the
			// item's external source.
			for (var parent = maskItem.Parent; parent != null; parent = parent.Parent)
			{
				var mask = parent.GetMask(item.ExternalID);
				if (mask.get_Display(item.ID) == false)
					return true;
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Same check as IsParentDisplayMaskSetting, applied to the search flag.
		/// </summary>
		public bool IsParentSearchMaskSetting(MaskItem maskItem, Item item)
		{
			if (this.IsAllMask(maskItem))
				return false;

			var allMask = this.allMask.GetMask(item.ExternalID);
			if (allMask.get_Search(item.ID) == false)
			{
				GC.KeepAlive(this);
				return true;
			}

			for (var parent = maskItem.Parent; parent != null; parent = parent.Parent)
			{
				var mask = parent.GetMask(item.ExternalID);
				if (mask.get_Search(item.ID) == false)
					return true;
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Same check as IsParentDisplayMaskSetting, applied to the print flag.
		/// </summary>
		public bool IsParentPrintMaskSetting(MaskItem maskItem, Item item)
		{
			if (this.IsAllMask(maskItem))
				return false;

			var allMask = this.allMask.GetMask(item.ExternalID);
			if (allMask.get_Print(item.ID) == false)
			{
				GC.KeepAlive(this);
				return true;
			}

			for (var parent = maskItem.Parent; parent != null; parent = parent.Parent)
			{
				var mask = parent.GetMask(item.ExternalID);
				if (mask.get_Print(item.ID) == false)
					return true;
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Same check as IsParentDisplayMaskSetting, applied to the paint flag.
		/// </summary>
		public bool IsParentPaintMaskSetting(MaskItem maskItem, Item item)
		{
			if (this.IsAllMask(maskItem))
				return false;

			var allMask = this.allMask.GetMask(item.ExternalID);
			if (allMask.get_Paint(item.ID) == false)
			{
				GC.KeepAlive(this);
				return true;
			}

			for (var parent = maskItem.Parent; parent != null; parent = parent.Parent)
			{
				var mask = parent.GetMask(item.ExternalID);
				if (mask.get_Paint(item.ID) == false)
					return true;
			}

			GC.KeepAlive(this);
			return false;
		}


		/// <summary>
		/// Writes one display value for one mask. When turning the flag on, it hands off to
		/// SetDisplayStateToParent if a higher mask hides the item; otherwise it writes here and
		/// cascades down. Turning it off is written here and cascaded down as well.
		/// </summary>
		private void SetDisplayState(MaskItem maskItem, Item item, bool state)
		{
			if (state)
			{
				if (this.IsParentDisplayMaskSetting(maskItem, item))
				{
					this.SetDisplayStateToParent(maskItem, item);
				}
				else
				{
					this.SetDisplayStateToChild(maskItem, item, state);
				}
			}
			else
			{
				// When turning off a layout mask, the parent mask may also need clearing. Example:
				// layouts A and B under group G. Hiding A while B still shows the item clears only
				// A. Hiding A while B already hides it also clears G.
				if (this.IsLayoutMask(maskItem))
				{
					foreach (var mask in this.layoutMasks)
					{
						if (mask == maskItem)
							continue;
						// Only sibling layouts, meaning those with the same parent, are
						// considered.
						if (mask.Parent != maskItem.Parent)
							continue;

						var parentMask = mask.GetMask(item.ExternalID);
						if (parentMask != null && parentMask.get_Display(item.ID))
						{
							this.SetDisplayStateToChild(maskItem, item, state);
							GC.KeepAlive(this);
							return;
						}
					}

					// Reached only when no sibling shows the item. This relies on a layout mask
					// having a non-null Parent.
					var parentMask2 = maskItem.Parent.GetMask(item.ExternalID);
					if (parentMask2 != null)
						parentMask2.set_Display(item.ID, false);
				}

				// The mask itself and its descendants are always cleared, whether or not the
				// parent was cleared above.
				this.SetDisplayStateToChild(maskItem, item, state);
			}
		}

		/// <summary>
		/// Same logic as SetDisplayState, applied to the search flag.
		/// </summary>
		private void SetSearchState(MaskItem maskItem, Item item, bool state)
		{
			if (state)
			{
				if (this.IsParentSearchMaskSetting(maskItem, item))
				{
					this.SetSearchStateToParent(maskItem, item);
				}
				else
				{
					this.SetSearchStateToChild(maskItem, item, state);
				}
			}
			else
			{
				if (this.IsLayoutMask(maskItem))
				{
					foreach (var mask in this.layoutMasks)
					{
						if (mask == maskItem)
							continue;
						if (mask.Parent != maskItem.Parent)
							continue;

						var parentMask = mask.GetMask(item.ExternalID);
						if (parentMask != null && parentMask.get_Search(item.ID))
						{
							this.SetSearchStateToChild(maskItem, item, state);
							GC.KeepAlive(this);
							return;
						}
					}

					var parentMask2 = maskItem.Parent.GetMask(item.ExternalID);
					if (parentMask2 != null)
						parentMask2.set_Search(item.ID, false);
				}

				this.SetSearchStateToChild(maskItem, item, state);
			}
		}

		/// <summary>
		/// Same logic as SetDisplayState, applied to the print flag.
		/// </summary>
		private void SetPrintState(MaskItem maskItem, Item item, bool state)
		{
			if (state)
			{
				if (this.IsParentPrintMaskSetting(maskItem, item))
				{
					this.SetPrintStateToParent(maskItem, item);
				}
				else
				{
					this.SetPrintStateToChild(maskItem, item, state);
				}
			}
			else
			{
				if (this.IsLayoutMask(maskItem))
				{
					foreach (var mask in this.layoutMasks)
					{
						if (mask == maskItem)
							continue;
						if (mask.Parent != maskItem.Parent)
							continue;

						var parentMask = mask.GetMask(item.ExternalID);
						if (parentMask != null && parentMask.get_Print(item.ID))
						{
							this.SetPrintStateToChild(maskItem, item, state);
							GC.KeepAlive(this);
							return;
						}
					}

					var parentMask2 = maskItem.Parent.GetMask(item.ExternalID);
					if (parentMask2 != null)
						parentMask2.set_Print(item.ID, false);
				}
	
				this.SetPrintStateToChild(maskItem, item, state);
			}
		}

		/// <summary>
		/// Same logic as SetDisplayState, applied to the paint flag.
		/// </summary>
		private void SetPaintState(MaskItem maskItem, Item item, bool state)
		{
			if (state)
			{
				if (this.IsParentPaintMaskSetting(maskItem, item))
				{
					this.SetPaintStateToParent(maskItem, item);
				}
				else
				{
					this.SetPaintStateToChild(maskItem, item, state);
				}
			}
			else
			{
				if (this.IsLayoutMask(maskItem))
				{
					foreach (var mask in this.layoutMasks)
					{
						if (mask == maskItem)
							continue;
						if (mask.Parent != maskItem.Parent)
							continue;

						var parentMask = mask.GetMask(item.ExternalID);
						if (parentMask != null && parentMask.get_Paint(item.ID))
						{
							this.SetPaintStateToChild(maskItem, item, state);
							GC.KeepAlive(this);
							return;
						}
					}

					var parentMask2 = maskItem.Parent.GetMask(item.ExternalID);
					if (parentMask2 != null)
						parentMask2.set_Paint(item.ID, false);
				}
				this.SetPaintStateToChild(maskItem, item, state);
			}
		}


		/// <summary>
		/// Sets the flag on this mask and then pushes it one level down by mask kind. The all-mask
		/// updates every layout tab group, a layout tab group updates its layouts, and a layout
		/// updates its views. The first matching kind wins, so the order of these checks matters.
		/// </summary>
		private void SetDisplayStateToChild(MaskItem maskItem, Item item, bool state)
		{
			var currMask = maskItem.GetMask(item.ExternalID);
			currMask.set_Display(item.ID, state);

			if (this.IsAllMask(maskItem))
			{
				this.ChangeDisplayStateOfAllLayoutTabGroup(item, state);
			}
			else if (this.IsLayoutTabGroupMask(maskItem))
			{
				this.ChangeDisplayStateOfAllLayout(maskItem, item, state);
			}
			else if (this.IsLayoutMask(maskItem))
			{
				this.ChangeDisplayStateOfAllView(maskItem, item, state);
			}
		}

		/// <summary>
		/// Same cascade as SetDisplayStateToChild, applied to the search flag.
		/// </summary>
		private void SetSearchStateToChild(MaskItem maskItem, Item item, bool state)
		{
			var currMask = maskItem.GetMask(item.ExternalID);
			currMask.set_Search(item.ID, state);

			if (this.IsAllMask(maskItem))
			{
				this.ChangeSearchStateOfAllLayoutTabGroup(item, state);
			}
			else if (this.IsLayoutTabGroupMask(maskItem))
			{
				this.ChangeSearchStateOfAllLayout(maskItem, item, state);
			}
			else if(this.IsLayoutMask(maskItem))
			{
				this.ChangeSearchStateOfAllView(maskItem, item, state);
			}
		}

#endregion
	}
}
