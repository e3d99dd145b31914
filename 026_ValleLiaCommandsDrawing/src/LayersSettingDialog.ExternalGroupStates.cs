/*
 * Keeps an external group's flags consistent on the layer masks, which form a hierarchy: the all
 * mask, then layout tab groups, then layouts, then views. The setters write print and paint flags
 * and push each change up and down that hierarchy. The update methods rebuild a group's display,
 * search, print, paint or floor state from its member layers and pass the result to those setters.
 * The group lookups map an external ID to its group ID, or a group ID to its member external IDs,
 * using externalItems and externalGroups. The rest of the code picks the toggle result for a
 * folder, refreshes which grid rows are visible, and shows an information dialog once.
 */
using System ;
using System.Collections.Generic ;
using System.Configuration.Assemblies ;
using System.Data ;
using System.Drawing.Printing ;
using System.Drawing.Text ;
using System.Windows.Forms ;
using System.Xml.Schema ;
using SpreadsheetGear ;
using static ValleLia.Application ;
using ValleLia.Commands ;
using ValleLia.Commands.IFCdirect ;
using ValleLia.Drawing ;
using ValleLia.Entities ;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
namespace ValleLia.Commands.Drawing
{
	public partial class LayersSettingDialog : Form, IMoveFocusByEnterKey
	{
		// -------------------------------------------------------------------
		void SetExternalGroupPrint(MaskItem maskItem, uint externalGroupID, bool state)
		{
			// Sets one external group's print flag on one mask. Ancestors change only when the
			// flag is being turned on; turning it off leaves them as they are. Trace: the all mask
			// is off, and view V, under layout L in tab group G, is turned on. The all mask is set
			// on and every tab group is cleared. Then G is set on and G's layouts are cleared,
			// then L is set on and L's views are cleared, and last V is set on. The path from the
			// all mask down to V is then on.
			if (state && !IsAllMask(maskItem)) {
				// オール以外を変更するとき、オールをリセットする
				if (!allMask.ExternalGroupMask.Print[externalGroupID]) {
					allMask.ExternalGroupMask.Print[externalGroupID]=true;
					foreach (MaskItem layoutTabGroupMask in layoutTabGroupMasks) {
						layoutTabGroupMask.ExternalGroupMask.Print[externalGroupID]=false;
					}
				}
				if (!IsLayoutTabGroupMask(maskItem)) {
					// 可視レイアウトを変更するとき、可視レイアウトグループをリセットする
					MaskItem parent;
					// A layout's Parent is its tab group. Any other item that reaches this point
					// is treated as a view, whose tab group is two levels up, so Parent and
					// Parent.Parent must both be set.
					if (IsLayoutMask(maskItem)) {
						parent=maskItem.Parent;
					}
					else {
						parent=maskItem.Parent.Parent;
					}
					if (!parent.ExternalGroupMask.Print[externalGroupID]) {
						parent.ExternalGroupMask.Print[externalGroupID]=true;
						foreach (MaskItem i in layoutMasks) {
							// Siblings are found by comparing the Parent object by reference, so
							// any Equals override on MaskItem has no effect here.
							if ((object)i.Parent==(object)parent)
								i.ExternalGroupMask.Print[externalGroupID]=false;
						}
					}
					// ビューを変更するとき、ビューのグループをリセットする
					if (IsViewMask(maskItem)) {
						// For a view, Parent is its layout. The same reset runs one level lower,
						// so among that layout's views only this one ends up on.
						MaskItem parent2=maskItem.Parent;
						if (!parent2.ExternalGroupMask.Print[externalGroupID]) {
							parent2.ExternalGroupMask.Print[externalGroupID]=true;
							foreach (MaskItem viewMask in viewMasks) {
								if ((object)viewMask.Parent==(object)parent2)
									viewMask.ExternalGroupMask.Print[externalGroupID]=false;
							}
						}
					}
				}
			}
			// 指定された印刷フラグを設定する
			maskItem.ExternalGroupMask.Print[externalGroupID]=state;
			// The new value overwrites the flag on every descendant. Turning a tab group off
			// therefore also turns off all its layouts and their views. Setting the all mask to
			// false clears every tab group, layout and view.
			if (IsAllMask(maskItem)) {
				// オールの印刷フラグを変更するとき、下位のすべての印刷フラグも同じ値に設定する
				foreach (MaskItem layoutTabGroupMask in layoutTabGroupMasks) {
					layoutTabGroupMask.ExternalGroupMask.Print[externalGroupID]=state;
				}
				foreach (MaskItem layoutMask in layoutMasks) {
					layoutMask.ExternalGroupMask.Print[externalGroupID]=state;
				}
				foreach (MaskItem viewMask in viewMasks) {
					viewMask.ExternalGroupMask.Print[externalGroupID]=state;
				}
			}
			else if (IsLayoutTabGroupMask(maskItem)) {
				foreach (MaskItem layoutMask in layoutMasks) {
					// Only layouts whose Parent is this tab group get the value, and for each of
					// them only its own views.
					if ((object)layoutMask.Parent==(object)maskItem) {
						layoutMask.ExternalGroupMask.Print[externalGroupID]=state;
						foreach (MaskItem viewMask in viewMasks) {
							if ((object)viewMask.Parent==(object)layoutMask) {
								viewMask.ExternalGroupMask.Print[externalGroupID]=state;
							}
						}
					}
				}
			}
			else if (IsLayoutMask(maskItem)) {
				foreach (MaskItem viewMask in viewMasks) {
					if ((object)viewMask.Parent==(object)maskItem) {
						viewMask.ExternalGroupMask.Print[externalGroupID]=state;
					}
				}
			}
			// GC.KeepAlive keeps this form reachable until this point; it does not change any
			// flag.
			GC.KeepAlive(this);
		}
		// -------------------------------------------------------------------
		void SetExternalGroupPrint(uint externalGroupID, bool state)
		{
			// Selected masks are handled in selection order. When state is true, each parent is
			// reset at most once, because the first call leaves that parent on and later calls
			// skip the reset.
			foreach (MaskItem maskItem in selectedMasks) {
				SetExternalGroupPrint(maskItem, externalGroupID, state);
			}
		}
		// -------------------------------------------------------------------
		void SetExternalGroupPaint(MaskItem maskItem, uint externalGroupID, bool state)
		{
			// Works the same way as the print setter but on the Paint array: the same hierarchy
			// rules, the same reset order and the same downward propagation.
			if (state && !IsAllMask(maskItem)) {
				// オール以外を変更するとき、オールをリセットする
				if (!allMask.ExternalGroupMask.Paint[externalGroupID]) {
					allMask.ExternalGroupMask.Paint[externalGroupID]=true;
					foreach (MaskItem layoutTabGroupMask in layoutTabGroupMasks) {
						layoutTabGroupMask.ExternalGroupMask.Paint[externalGroupID]=false;
					}
				}
				if (!IsLayoutTabGroupMask(maskItem)) {
					// 可視レイアウトを変更するとき、可視レイアウトグループをリセットする
					MaskItem parent;
					if (IsLayoutMask(maskItem)) {
						parent=maskItem.Parent;
					}
					else {
						parent=maskItem.Parent.Parent;
					}
					if (!parent.ExternalGroupMask.Paint[externalGroupID]) {
						parent.ExternalGroupMask.Paint[externalGroupID]=true;
						foreach (MaskItem i in layoutMasks) {
							if ((object)i.Parent==(object)parent)
								i.ExternalGroupMask.Paint[externalGroupID]=false;
						}
					}
					// ビューを変更するとき、ビューのグループをリセットする
					if (IsViewMask(maskItem)) {
						MaskItem parent2=maskItem.Parent;
						if (!parent2.ExternalGroupMask.Paint[externalGroupID]) {
							parent2.ExternalGroupMask.Paint[externalGroupID]=true;
							foreach (MaskItem viewMask in viewMasks) {
								if ((object)viewMask.Parent==(object)parent2)
									viewMask.ExternalGroupMask.Paint[externalGroupID]=false;
							}
						}
					}
				}
			}
			// 指定されたマスク要素を設定する
			maskItem.ExternalGroupMask.Paint[externalGroupID]=state;
			if (IsAllMask(maskItem)) {
				// オールのマスク要素を変更するとき、下位のすべてのマスク要素も同じ値に設定する
				foreach (MaskItem layoutTabGroupMask in layoutTabGroupMasks) {
					layoutTabGroupMask.ExternalGroupMask.Paint[externalGroupID]=state;
				}
				foreach (MaskItem layoutMask in layoutMasks) {
					layoutMask.ExternalGroupMask.Paint[externalGroupID]=state;
				}
				foreach (MaskItem viewMask in viewMasks) {
					viewMask.ExternalGroupMask.Paint[externalGroupID]=state;
				}
			}
			else if (IsLayoutTabGroupMask(maskItem)) {
				foreach (MaskItem layoutMask in layoutMasks) {
					if ((object)layoutMask.Parent==(object)maskItem) {
						layoutMask.ExternalGroupMask.Paint[externalGroupID]=state;
						foreach (MaskItem viewMask in viewMasks) {
							if ((object)viewMask.Parent==(object)layoutMask) {
								viewMask.ExternalGroupMask.Paint[externalGroupID]=state;
							}
						}
					}
				}
			}
			else if (IsLayoutMask(maskItem)) {
				foreach (MaskItem viewMask in viewMasks) {
					if ((object)viewMask.Parent==(object)maskItem) {
						viewMask.ExternalGroupMask.Paint[externalGroupID]=state;
					}
				}
			}
			GC.KeepAlive(this);
		}
		// -------------------------------------------------------------------
		void SetExternalGroupPaint(uint externalGroupID, bool state)
		{
			// Applies the paint change to each selected mask independently.
			foreach (MaskItem maskItem in selectedMasks) {
				SetExternalGroupPaint(maskItem, externalGroupID, state);
			}
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupDisplay(MaskItem maskItem, uint externalGroupID)
		{
			// Rebuilds one group's display flag on a mask from its member layers. The group is on
			// if any qualifying member layer is on. For member flags false, true, false, the loop
			// stops at the second layer and the group is set on. If all three are false, the group
			// is set off.
			HashSet<uint> externalIDs=GetExternalIDs(externalGroupID);
			if (externalIDs.Count==0) {
				return;
			}
			bool anyOn=false;
			bool anyCounted=false;
			foreach (LayerItem layerItem in layerItems) {
				// A layer qualifies only if it has a nonzero external ID, at least one entity, and
				// an external ID in this group. Other layers can neither turn the group on nor
				// count as members.
				if (layerItem.ExternalID!=0 && layerItem.EntityCount!=0 && externalIDs.Contains(layerItem.ExternalID)) {
					uint id=layerItem.ID;
					// The mask is looked up by the layer's external ID and then indexed by the
					// layer's own ID.
					anyOn|=maskItem.GetMask(layerItem.ExternalID).Display[id];
					anyCounted=true;
					if (anyOn) {
						break;
					}
				}
			}
			// If no member layer qualified, the group flag is left as it is rather than forced
			// off.
			if (anyCounted) {
				SetExternalGroupDisplay(maskItem, externalGroupID, anyOn);
			}
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupDisplay(uint externalGroupID)
		{
			foreach (MaskItem maskItem in selectedMasks) {
				UpdateExternalGroupDisplay(maskItem, externalGroupID);
			}
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupSearch(MaskItem maskItem, uint externalGroupID)
		{
			// Same rule as the display update, but it reads Search flags and passes the result to
			// SetExternalGroupSearch.
			HashSet<uint> externalIDs=GetExternalIDs(externalGroupID);
			if (externalIDs.Count==0) {
				return;
			}
			bool anyOn=false;
			bool anyCounted=false;
			foreach (LayerItem layerItem in layerItems) {
				if (layerItem.ExternalID!=0 && layerItem.EntityCount!=0 && externalIDs.Contains(layerItem.ExternalID)) {
					uint id=layerItem.ID;
					anyOn|=maskItem.GetMask(layerItem.ExternalID).Search[id];
					anyCounted=true;
					if (anyOn) {
						break;
					}
				}
			}
			if (anyCounted) {
				SetExternalGroupSearch(maskItem, externalGroupID, anyOn);
			}
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupSearch(uint externalGroupID)
		{
			foreach (MaskItem maskItem in selectedMasks) {
				UpdateExternalGroupSearch(maskItem, externalGroupID);
			}
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupPrint(MaskItem maskItem, uint externalGroupID)
		{
			// Same rule again for Print. The result goes through SetExternalGroupPrint, so turning
			// the group on can also reset ancestor and sibling flags as described there.
			HashSet<uint> externalIDs=GetExternalIDs(externalGroupID);
			if (externalIDs.Count==0) {
				return;
			}
			bool anyOn=false;
			bool anyCounted=false;
			foreach (LayerItem layerItem in layerItems) {
				if (layerItem.ExternalID!=0 && layerItem.EntityCount!=0 && externalIDs.Contains(layerItem.ExternalID)) {
					uint id=layerItem.ID;
					anyOn|=maskItem.GetMask(layerItem.ExternalID).Print[id];
					anyCounted=true;
					if (anyOn) {
						break;
					}
				}
			}
			if (anyCounted) {
				SetExternalGroupPrint(maskItem, externalGroupID, anyOn);
			}
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupPrint(uint externalGroupID)
		{
			foreach (MaskItem maskItem in selectedMasks) {
				UpdateExternalGroupPrint(maskItem, externalGroupID);
			}
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupPaint(MaskItem maskItem, uint externalGroupID)
		{
			// Paint version of the same rule. The result goes through SetExternalGroupPaint, with
			// its hierarchy resets.
			HashSet<uint> externalIDs=GetExternalIDs(externalGroupID);
			if (externalIDs.Count==0) {
				return;
			}
			bool anyOn=false;
			bool anyCounted=false;
			foreach (LayerItem layerItem in layerItems) {
				if (layerItem.ExternalID!=0 && layerItem.EntityCount!=0 && externalIDs.Contains(layerItem.ExternalID)) {
					uint id=layerItem.ID;
					anyOn|=maskItem.GetMask(layerItem.ExternalID).Paint[id];
					anyCounted=true;
					if (anyOn) {
						break;
					}
				}
			}
			if (anyCounted) {
				SetExternalGroupPaint(maskItem, externalGroupID, anyOn);
			}
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupPaint(uint externalGroupID)
		{
			foreach (MaskItem maskItem in selectedMasks) {
				UpdateExternalGroupPaint(maskItem, externalGroupID);
			}
		}
		// -------------------------------------------------------------------
		void SetExternalGroupFloorState(uint externalGroupID, string floor, bool state)
		{
			// Writes the same floor state to every selected floor mask. Unlike the mask setters,
			// no hierarchy propagation takes place.
			foreach (FloorMaskItem selectedFloorMask in selectedFloorMasks) {
				selectedFloorMask.SetExternalExternalGroupDisplayState(externalGroupID, floor, state);
			}
			GC.KeepAlive(this);
		}
		// -------------------------------------------------------------------
		void UpdateExternalGroupFloorState(uint externalGroupID, string floor)
		{
			// Combines one floor state for the group across all selected floor masks. The state is
			// on as soon as any qualifying member layer on any of those masks is not Unchecked, so
			// Indeterminate also counts as on.
			HashSet<uint> externalIDs=GetExternalIDs(externalGroupID);
			if (externalIDs.Count==0) {
				return;
			}
			bool state=false;
			bool anyCounted=false;
			foreach (FloorMaskItem selectedFloorMask in selectedFloorMasks) {
				foreach (LayerItem layerItem in layerItems) {
					if (layerItem.ExternalID!=0 && layerItem.EntityCount!=0 && externalIDs.Contains(layerItem.ExternalID)) {
						uint externalID=layerItem.ExternalID;
						// The external ID and the layer ID are passed.
						CheckState externalDisplayState=selectedFloorMask.GetExternalDisplayState(externalID, layerItem.ID, floor);
						state=(state || externalDisplayState!=CheckState.Unchecked);
						anyCounted=true;
						if (state) {
							break;
						}
					}
				}
				// The inner break leaves only the layer loop; this break also ends the scan over
				// floor masks.
				if (state) {
					break;
				}
			}
			// If no qualifying member layer exists, floor states stay untouched. Otherwise the
			// result is written to every selected floor mask, including any the scan skipped after
			// breaking early.
			if (anyCounted) {
				SetExternalGroupFloorState(externalGroupID, floor, state);
			}
		}
		// -------------------------------------------------------------------
		bool GetToggleDisplay(FolderItem folder)
		{
			// A null folder gives true. A folder whose value is not 1 decides on its own, at the
			// end. A value of 1 is resolved from the folder's layers and subfolders.
			if (folder==null) {
				return true;
			}
			int commonState=folder.Display;
			if (commonState==1) {
				// Only layers for which CanOutputExcel is true and whose value is not 3 take part.
				// The first such value replaces the common value, and a later differing value
				// returns true at once. Layer values 2, 3, 2 leave the common value at 2. Values
				// 2, 0 return true.
				foreach (LayerItem current in folder.Layers) {
					if (current.CanOutputExcel()) {
						int display=current.Display;
						if (display!=3) {
							if (commonState==1) {
								commonState=display;
							}
							else if (commonState!=display) {
								return true;
							}
						}
					}
				}
				// If the common value resolved to 0, the result is true without looking at
				// subfolders.
				if (commonState==0) {
					return true;
				}
				// Subfolders whose value is not 3 are checked recursively, and any of them
				// returning true makes this folder true. With all layers at 2 and no subfolders,
				// the result is false.
				foreach (FolderItem current2 in folder.Folders) {
					if (current2.Display!=3 && GetToggleDisplay(current2)) {
						return true;
					}
				}
				return false;
			}
			// For a folder not at 1, only the value 2 gives false; 0 and 3 give true.
			return commonState!=2;
		}
		// -------------------------------------------------------------------
		bool GetToggleSearch(FolderItem folder)
		{
			// Same procedure as GetToggleDisplay, but it reads the Search values of the folder,
			// its layers and its subfolders.
			if (folder==null) {
				return true;
			}
			int commonState=folder.Search;
			if (commonState==1) {
				foreach (LayerItem current in folder.Layers) {
					if (current.CanOutputExcel()) {
						int search=current.Search;
						if (search!=3) {
							if (commonState==1) {
								commonState=search;
							}
							else if (commonState!=search) {
								return true;
							}
						}
					}
				}
				if (commonState==0) {
					return true;
				}
				foreach (FolderItem current2 in folder.Folders) {
					if (current2.Search!=3 && GetToggleSearch(current2)) {
						return true;
					}
				}
				return false;
			}
			return commonState!=2;
		}
		// -------------------------------------------------------------------
		bool GetTogglePrint(FolderItem folder)
		{
			// Same procedure, applied to the Print values.
			if (folder==null) {
				return true;
			}
			int commonState=folder.Print;
			if (commonState==1) {
				foreach (LayerItem current in folder.Layers) {
					if (current.CanOutputExcel()) {
						int print=current.Print;
						if (print!=3) {
							if (commonState==1) {
								commonState=print;
							}
							else if (commonState!=print) {
								return true;
							}
						}
					}
				}
				if (commonState==0) {
					return true;
				}
				foreach (FolderItem current2 in folder.Folders) {
					if (current2.Print!=3 && GetTogglePrint(current2)) {
						return true;
					}
				}
				return false;
			}
			return commonState!=2;
		}
		// -------------------------------------------------------------------
		bool GetTogglePaint(FolderItem folder)
		{
			// Same procedure, applied to the Paint values.
			if (folder==null) {
				return true;
			}
			int commonState=folder.Paint;
			if (commonState==1) {
				foreach (LayerItem current in folder.Layers) {
					if (current.CanOutputExcel()) {
						int paint=current.Paint;
						if (paint!=3) {
							if (commonState==1) {
								commonState=paint;
							}
							else if (commonState!=paint) {
								return true;
							}
						}
					}
				}
				if (commonState==0) {
					return true;
				}
				foreach (FolderItem current2 in folder.Folders) {
					if (current2.Paint!=3 && GetTogglePaint(current2)) {
						return true;
					}
				}
				return false;
			}
			return commonState!=2;
		}
		// -------------------------------------------------------------------
		uint GetExternalGroupID(uint externalID)
		{
			// 0 is the no-group result in every failure case: external ID 0, an unknown external
			// item, a null or empty group name, or a name not found in externalGroups.
			if (externalID==0) {
				return 0u;
			}
			if (!externalItems.TryGetValue(externalID, out ExternalItem value)) {
				return 0u;
			}
			if (string.IsNullOrEmpty(value.GroupName)) {
				return 0u;
			}
			// externalGroups is keyed by group name, so the lookup goes through the item's
			// GroupName.
			if (!externalGroups.TryGetValue(value.GroupName, out ExternalGroupItem value2)) {
				return 0u;
			}
			return value2.ID;
		}
		// -------------------------------------------------------------------
		HashSet<uint> GetExternalIDs(uint externalGroupID)
		{
			ExternalGroupItem valItem=null;
			// The dictionary is keyed by name, so the group is found by a linear scan comparing
			// IDs, and the first match wins.
			foreach (ExternalGroupItem externalGroup in externalGroups.Values) {
				if (externalGroup.ID==externalGroupID) {
					valItem=externalGroup;
					break;
				}
			}
			if (valItem==null) {
				// An unknown group ID returns an empty set, and every caller here treats that as
				// nothing to update.
				return new HashSet<uint>();
			}
			HashSet<uint> hashSet=new HashSet<uint>();
			foreach (ExternalItem externalItem in externalItems.Values) {
				// Members are matched by equal group name, and each matching item adds its ID to
				// the set.
				if (externalItem.GroupName==valItem.Name) {
					hashSet.Add(externalItem.ID);
				}
			}
			return hashSet;
		}
		// -------------------------------------------------------------------
		void UpdateDataGridHide(bool initListView)
		{
			// Rebuilds the grid so that each row's visibility follows the text filter and its
			// item's Hide flag, while keeping the selection, current cell and scroll position.
			// Nothing happens while suspendDataGridHide is set.
			if (!suspendDataGridHide) {
				bool currentEvent=noSelectionEvent;
				// The previous value is saved and restored at the end, so an outer caller that had
				// already set it true keeps it true.
				noSelectionEvent=true;
				int horizontalScrollingOffset=dataGridView.HorizontalScrollingOffset;
				int firstDisplayedScrollingRowIndex=dataGridView.FirstDisplayedScrollingRowIndex;
				// Rows are copied out before Rows.Clear so the same row objects, with their Tag
				// items, can be added back after their Visible flags change.
				DataGridViewRow[] array=new DataGridViewRow[dataGridView.RowCount];
				dataGridView.Rows.CopyTo(array, 0);
				List<DataGridViewRow> list=new List<DataGridViewRow>();
				// Only selected rows that are visible now are remembered for reselection.
				foreach (DataGridViewRow selectedRow in dataGridView.SelectedRows) {
					if (selectedRow.Visible) {
						list.Add(selectedRow);
					}
				}
				DataGridViewCell currentCell=dataGridView.CurrentCell;
				dataGridView.Rows.Clear();
				for (int i=0; i < array.Length; i++) {
					Item item=array[i].Tag as Item;
					if (item!=null) {
						// A layer row that is not new is hidden when its name fails textFilter,
						// whatever its Hide flag says. All other rows with an Item follow Hide.
						// Rows without an Item tag keep their current visibility.
						if (item.IsLayer && textFilter!=null && !item.New && !textFilter.IsMatch(item.Name)) {
							array[i].Visible=false;
						}
						else if (array[i].Visible!=!item.Hide) {
							array[i].Visible=!item.Hide;
						}
					}
				}
				dataGridView.Rows.AddRange(array);
				dataGridView.ClearSelection();
				// The old current cell is reused only if it is still visible and its row was among
				// the remembered rows. Otherwise the first remembered row that is still visible
				// supplies its first cell.
				if (currentCell!=null && currentCell.Visible && list.Contains(currentCell.OwningRow)) {
					dataGridView.CurrentCell=currentCell;
				}
				else if (list.Count>=1) {
					for (int j=0; j < list.Count; j++) {
						if (list[j].Visible) {
							dataGridView.CurrentCell=list[j].Cells[0];
							break;
						}
					}
				}
				for (int k=0; k < list.Count; k++) {
					list[k].Selected=true;
				}
				dataGridView.HorizontalScrollingOffset=horizontalScrollingOffset;
				// The first displayed row is restored only when its old index is still in range
				// and that row is visible.
				if (firstDisplayedScrollingRowIndex >= 0 && firstDisplayedScrollingRowIndex < dataGridView.RowCount && dataGridView.Rows[firstDisplayedScrollingRowIndex].Visible) {
					dataGridView.FirstDisplayedScrollingRowIndex=firstDisplayedScrollingRowIndex;
				}
				noSelectionEvent=currentEvent;
				// The list view is rebuilt only when thumbnails are on and the caller asked for
				// it.
				if (Thumbnail && initListView) {
					InitListView();
				}
			}
		}
		// ===================================================================
		void ShowInformationDialog(LayersSettingInformationMessagePattern pattern)
		{
			string text="Cmd.Drawing.LayoutSettingInformationDialog.NotShow";
			// The stored opt-out flag is read with a default of false, so the dialog is shown when
			// the parameter has never been set.
			bool boolean=Parameters.GetBoolean(text, false);
			// The dialog appears at most once per form, through shownInformation, and never while
			// the stored flag is true.
			if (!boolean && !shownInformation) {
				LayersSettingInformationDialog layersSettingInformationDialog=new LayersSettingInformationDialog();
				layersSettingInformationDialog.IsNext=false;
				layersSettingInformationDialog.SetInformation(pattern);
				ModalDialog.Show(layersSettingInformationDialog);
				// IsNext starts as false, so the stored flag becomes true only if the dialog sets
				// IsNext while it is open. Later calls then read that value and skip the dialog.
				Parameters.set_Boolean(text, layersSettingInformationDialog.IsNext);
				shownInformation=true;
			}
		}
		// -------------------------------------------------------------------
	}
}
